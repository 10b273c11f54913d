/*
 * Shows a date as a header label in a horizontal panel and lets the user pick another date from a
 * popup list of cells spaced a fixed number of months apart around it. CalendarPanel owns the cell
 * grid and rebuilds it from theme colours, format and culture whenever a relevant property
 * changes, unless rebuilding is suspended by BeginUpdate until EndUpdate. A left click on the
 * header toggles a borderless CalendarPopup form, which hosts the same grid element and is centred
 * over the header and kept on screen. Choosing a cell by mouse-up or Enter goes through
 * SetCurrentDateFromUser, which raises CurrentDateChanged. While shown, the popup installs an
 * application message filter, tracked by a static field, and closes itself on clicks or focus
 * outside itself, its owner and other popups.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Globalization;
using C1.Util.Win;
using C1.Util.Localization;
using C1.Util;
using C1.Win.Schedule;
using C1.Framework;

	internal class CalendarPanel : StackPanel, IDisposable
	{
		internal event EventHandler CurrentDateChanged;

		/// <summary>
		/// Unlike the CurrentDate setter, this neither compares dates nor rebuilds the cells. It
		/// raises CurrentDateChanged with null arguments even when the date is unchanged.
		/// </summary>
		internal void SetCurrentDateFromUser(DateTime newDate)
		{
			this._date = newDate;
			if(this.CurrentDateChanged!=null)
				this.CurrentDateChanged(this, null);
		}

		private HeaderLabel _title;
		private DayGrid _monthPanel;
		private CalendarPopup _popup;
		private object _selectedObject;
		private DateTime _date = DateTime.Today;
		/// <summary>
		/// Months between neighbouring cells.
		/// </summary>
		private int _monthOffset = 1;
		/// <summary>
		/// Number of cells built by UpdateChildren.
		/// </summary>
		private int _visibleMonths = 9;
		/// <summary>
		/// Number of cells placed before the current date; the ColumnCount setter keeps it at half
		/// the count.
		/// </summary>
		private int _visibleMonthOffset = 4;
		private string _format = "MMMM yyy";
		private CultureInfo _culture = CultureInfo.CurrentCulture;
        /// <summary>
        /// True between BeginUpdate and EndUpdate; while set, UpdateChildren returns without
        /// touching the cells.
        /// </summary>
        private bool _notSet = false;
		private MonthStripPanel _calendar;

		internal CalendarPanel(MonthStripPanel c, DateTime date, int monthOffset)
		{
			this._calendar = c;
			this._monthOffset = monthOffset;
			this._date = date;
			this.Orientation = Orientation.Horizontal;
			this.Focusable = true;
			this.ShowFocusRectangle = false;
			this.HitTestable = true;
			this._title = new HeaderLabel(this);
			// Only the title is added as a child. The grid is filled by the first UpdateChildren
			// call (a property change or EndUpdate) and is shown inside the popup rather than in
			// this panel.
			this._title.Text = date.ToString(this._format, this._culture);

			this._monthPanel = new DayGrid(this);
			this.Children.Add(this._title);
		}

		internal DateTime CurrentDate
		{
			get
			{
				return this._date;
			}
			set
			{
				if(this._date != value)
				{
					this._date = value;
					this.UpdateChildren();
				}
			}
		}
		
		internal string Format
		{
			get
			{
				return this._format;
			}
			set
			{
				if(this._format != value)
				{
					this._format = value;
					this.UpdateChildren();
				}
			}
		}
		
		internal CultureInfo Culture
		{
			get
			{
				return this._culture;
			}
			set
			{
				if(this._culture != value)
				{
					this._culture = value;
					this.UpdateChildren();
				}
			}
		}

		internal int MonthsPerStep
		{
			get
			{
				return this._monthOffset;
			}
			set
			{
				if(this._monthOffset != value)
				{
					this._monthOffset = value;
					this.UpdateChildren();
				}
			}
		}
		
		internal int ColumnCount
		{
			get	
			{
				return this._visibleMonths;
			}
			set
			{
				// Integer halving centres odd counts exactly: 9 gives offset 4, so there are four
				// cells before the current date and four after. 8 also gives 4, which leaves three
				// cells after.
				if(this._visibleMonths != value)
				{
					this._visibleMonths = value;
					this._visibleMonthOffset = value / 2;
					this.UpdateChildren();
				}
			}
		}
		private void UpdateChildren()
		{
            if(this._notSet)
				return;

			// color, font

			Style cs = this._calendar.Theme.Common;
			this._monthPanel.Style.Font = cs.Font;
			this._monthPanel.Style.BackColor = cs.BackColor;
			this._monthPanel.Style.ForeColor = cs.ForeColor;
            
            this._title.Text = this._date.ToString(this._format, this._culture);
			this._monthPanel.Children.Clear();
			// The first cell lies offset times step months before the current date. With offset 4
			// and MonthsPerStep 3, it starts 12 months back and each following cell adds 3 months.
			DateTime dt = this._date.AddMonths(-this._visibleMonthOffset * this._monthOffset);
			Style st = new Style();
			st.BackColor = this._calendar.Theme.Day.BackColor;
			st.ForeColor = this._calendar.Theme.Day.ForeColor;
			st.Padding = new Thickness(4, 0, 4, 0);

			// Hot is cloned from the normal cell style so it keeps the padding. Its colours come
			// from the theme's Day.Hot when present, otherwise from DaySelected.
			st.Hot = st.Clone();
			st.Hot.BackColor = 
				this._calendar.Theme.Day.Hot != null ? 
					this._calendar.Theme.Day.Hot.BackColor :
					this._calendar.Theme.DaySelected.BackColor;
			st.Hot.ForeColor = 
				this._calendar.Theme.Day.Hot != null ? 
					this._calendar.Theme.Day.Hot.ForeColor :
					this._calendar.Theme.DaySelected.ForeColor;
			
			// Every rebuild creates new cells, and they all share the one style object st.
			for(int i = 0; i < this._visibleMonths; i++)
			{
				this._monthPanel.Children.Add(
					new DayCell(st, dt.AddMonths(i * this._monthOffset), this._format, this._culture));
			}
		}

		/// <summary>
		/// Calls do not nest: a single EndUpdate clears the flag and rebuilds once, however many
		/// BeginUpdate calls came before.
		/// </summary>
		internal void BeginUpdate()
		{
			this._notSet = true;
		}
		internal void EndUpdate()
		{
			this._notSet = false;
			this.UpdateChildren();
		}

		internal DayGrid DayGrid
		{
			get
			{
				return this._monthPanel;
			}
		}

		/// <summary>
		/// The popup is created on first show and then reused. A disposed popup is not recreated,
		/// so after disposal showing does nothing. The header stays pressed until the popup's
		/// OnVisibleChanged releases it on hide.
		/// </summary>
		internal bool IsPopupVisible
		{
			get
			{
                return this._popup!=null && this._popup.Visible;
			}
			set
			{
                if (value == this.IsPopupVisible)
                    return;
                if (value)
                {
                    if (this._popup == null)
                    {
                        this._popup = new CalendarPopup(this);
                        if (this._popup == null)
                        {
                            return;
                        }
                    }
                    if (this._popup.IsDisposed)
                        return;

                    this._title.IsPressed = true;
                    this._popup.ShowPopup();
                }
                else if (this._popup != null)
	            {
		            this._popup.CloseWithFocus();
	            }
			}
		}

		internal int HeaderHeight
		{
			get
			{
				// -1 means the header sizes itself automatically.
				return this._title.AutoHeight ? -1 : this._title.Height;
			}
			set
			{
				this._title.Height = value;
			}
		}

		internal int HeaderWidth
		{
			get
			{
				return this._title.AutoWidth ? -1 : this._title.Width;
			}
			set
			{
				this._title.Width = value;
			}
		}

		internal Element Header
		{
			get	
			{
				return this._title;
			}
		}

		internal object Tag
		{
			get
			{
				return this._selectedObject;
			}
			set
			{
				this._selectedObject = value;
			}
		}

		internal void ReleaseHeader()
		{
			this._title.IsPressed = false;
		}

		internal virtual bool HandleMouseDown(MouseEventArgs e)
		{
			return false;
		}

		internal virtual bool ProcessKeyPress(char key)
		{
			return false;
		}

        internal virtual bool ProcessKeyChar(char key)
        {
            return false;
        }

	    #region IDisposable

	    void IDisposable.Dispose()
	    {
	        this.Dispose();
	    }

	    /// <summary>
	    /// Disposes the popup and drops the grid reference; the grid element itself is not disposed
	    /// here.
	    /// </summary>
	    internal virtual void Dispose()
		{
			if(this._popup != null)
			{
				((IDisposable) this._popup).Dispose();
				this._popup = null;
			}
			if(this._monthPanel != null)
			{
				this._monthPanel = null;
			}
		}
        #endregion
	}


	internal class HeaderLabel : TextElement
	{
		protected CalendarPanel calendar;
		internal HeaderLabel(CalendarPanel scrollBar)
		{
			this.HitTestable = true;
			this.calendar = scrollBar;
		}

		public override void OnMouseDown(MouseEventArgs e)
		{
            // Only the left button toggles; other buttons leave the popup as it is.
            if (e.Button == MouseButtons.Left)
			{
				this.calendar.IsPopupVisible = !this.calendar.IsPopupVisible;
			}
		}
	}

	internal class DayCell : RowPanel
	{
		DateTime _date;
		internal DayCell(Style style, DateTime date, string Format, CultureInfo Culture) : base(style)
		{
			this._date = date;
			this.HitTestable = true;
			// Formats the cell with the panel's format and culture, so a cell reads exactly like
			// the title would for that date.
			this.Children.Add(new TextElement(date.ToString(Format, Culture)));
		}

		internal DateTime Date
		{
			get {	return this._date;	}
		}
	}

	internal class DayGrid : ColumnPanel
	{
		private CalendarPanel _scroll;
		/// <summary>
		/// One Style instance assigned to every DayGrid, so a change made through any grid's Style
		/// reaches all of them.
		/// </summary>
		private static Style __DefaultStyle;
		static DayGrid()
		{
			__DefaultStyle = new Style();
			__DefaultStyle.Padding = new Thickness(0,3,0,3);
			__DefaultStyle.ChildSpacing = new System.Drawing.Size(2,2);
			__DefaultStyle.BackBrush = SystemBrushes.Window;
			__DefaultStyle.HorizontalAlignment = Alignment.Stretch;
		}
		internal DayGrid(CalendarPanel scroll)
		{
			this.SetFlags(ElementFlags.HitTestHostAware, true);
			this.Style = __DefaultStyle;
			this._scroll = scroll;
		}

		internal CalendarPanel Calendar
		{
			get
			{
				return this._scroll;
			}
		}

		internal static ElementList CreateElementList()
		{
			return new ElementList(null);
		}
	}

	internal class CalendarPopup : Form, IMessageFilter
	{
		CalendarPanel _scroll;
		Form _owner;
		XView _xview;
		bool _stealingFocus;

		/// <summary>
		/// The popup whose message filter is installed, if any. AddHooks sets it; RemoveHooks and
		/// Dispose clear it only when it still points to that popup.
		/// </summary>
		private static CalendarPopup __ActiveMonthPopup;

		public CalendarPopup(CalendarPanel scroll)
		{
			this._scroll = scroll;

			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			this.SetStyle(ControlStyles.ResizeRedraw, true);
			this.SetStyle(ControlStyles.Opaque, true);
			this.KeyPreview = true;

			this.StartPosition = FormStartPosition.Manual;
			this.FormBorderStyle = FormBorderStyle.None;
			this.ShowInTaskbar = false;
			this._xview = new PopupView(this);
			this._xview.BorderStyle = BorderStyle.None;
			this._xview.Cursor = Cursors.Default;
			this._xview.ScrollBars = ScrollBars.None;
			// The popup renders the panel's own DayGrid element; Dispose detaches it again from
			// the view.
			this._xview.Element = this._scroll.DayGrid;

			this._xview.Dock = DockStyle.None;
			this._xview.Anchor = AnchorStyles.Top | AnchorStyles.Left;

			// Forward all font and render settings
			XView oXV = this._scroll.HostControl as XView;
			// Font and text rendering are copied only when the panel is hosted in an XView.
			if(oXV!=null)
			{
				this._xview.TextRenderingHint = oXV.TextRenderingHint;
				this._xview.Font = oXV.Font;
			}

			this.Controls.Add(this._xview);
		}

		internal CalendarPanel Calendar
		{
			get
			{
				return this._scroll;
			}
		}

		private bool StealingFocus
		{
			get
			{
				return this._stealingFocus;
			}
			set
			{
				this._stealingFocus = value;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(CalendarPopup.__ActiveMonthPopup == this)
				{
					Application.RemoveMessageFilter(this);
					CalendarPopup.__ActiveMonthPopup = null;
				}
				if(this._xview != null)
				{
					if(this._xview.Element!=null)
						this._xview.Element = null;
				}
			}
			base.Dispose (disposing);
		}

		/// <summary>
		/// Adds 4 to each dimension for the 2-pixel frame, widens the popup to at least the owner's
		/// width, centres it over the owner bounds and then clamps it to the host control's screen.
		/// Example: owner x 100 and width 80 with content width 120 give width 124 and x = 100 -
		/// (44 &gt;&gt; 1) = 78.
		/// </summary>
		protected void PositionWithinScreen(ref int x, ref int y, ref int width, ref int height, Rectangle ownerBounds)
		{
			width += 4 ;
			height += 4;
			Rectangle screen = Screen.FromControl(this._scroll.HostControl).Bounds;
			if(width < ownerBounds.Width)
			{
				width = ownerBounds.Width;
			}
			x = ownerBounds.X - ((width - ownerBounds.Width) >> 1);
			y = ownerBounds.Top - height / 2 + ownerBounds.Height / 2;
			if(x < screen.Left)
			{
				x = screen.Left;
			}
			else if(x + width > screen.Right)
			{
				x = screen.Right - width;
			}
			if(y < screen.Top)
			{
				y = screen.Top;
			}
			else if(y + height > screen.Bottom)
			{
				y = screen.Bottom - height;
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if(!e.Handled)
			{
				// F4 or Alt+Up close the popup and return focus to the owner form.
				if(e.KeyData == Keys.F4 || (e.Modifiers == Keys.Alt && e.KeyCode == Keys.Up))
				{
					e.Handled = true;
					this.CloseWithFocus();
				}
			}
		}

		internal static bool IsWindowsXPOrLater
		{
			get
			{
				Version version = Environment.OSVersion.Version;
				return
					(version.Major > 5 || ((version.Major == 5 && version.Minor >= 1) && version.MajorRevision >= 1));
			}
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams createParams = base.CreateParams;
				// Class style, window style and extended style bits are added on top of the
				// defaults. The 131072 class bit is added only when IsWindowsXPOrLater is true.
				createParams.ClassStyle |= 2048;
				if (IsWindowsXPOrLater)
				{
					createParams.ClassStyle |= 131072;
				}
				createParams.Style |= 67108864;
				createParams.ExStyle |= 128;
				return createParams;
			}
		}

		protected override void CreateHandle()
		{
			base.CreateHandle();
			// After the handle exists, the window is detached from any parent and message 7 is
			// passed to the default window procedure with zero parameters.
			Win32.SetParent(this.Handle, IntPtr.Zero);
			Message msg = Message.Create(this.Handle, 7, IntPtr.Zero, IntPtr.Zero);
			this.DefWndProc(ref msg);
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
			// Draws an outer dark rectangle, an inner window-coloured rectangle one pixel in, and
			// tiny light squares at the four corners, matching the clipped corners set by
			// UpdateRegion.
			Rectangle clientRectangle = this.ClientRectangle;
			int left = clientRectangle.X;
			int top = clientRectangle.Y;
			int right = (left + clientRectangle.Width) - 1;
			int bottom = (top + clientRectangle.Height) - 1;
			Graphics graphics = e.Graphics;
			Pen pen = SystemPens.Window;
			graphics.DrawRectangle(pen, left + 1, top + 1, ((right - left) - 2), ((bottom - top) - 2));
			pen = SystemPens.ControlLight;
			graphics.DrawRectangle(pen, left, top, 1, 1);
			graphics.DrawRectangle(pen, right - 1, top, 1, 1);
			graphics.DrawRectangle(pen, left, bottom - 1, 1, 1);
			graphics.DrawRectangle(pen, right - 1, bottom - 1, 1, 1);
			pen = SystemPens.ControlDarkDark;
			graphics.DrawRectangle(pen, left, top, (right - left), (bottom - top));
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged (e);
			if(!this.Visible)
			{
				this._scroll.ReleaseHeader();
				return;
			}
			int x = 0;
			int y = 0;

			// Assumes the host is an XView, since oXV is used without a null check.
			XView oXV = this._scroll.HostControl as XView;
			Rectangle monthBounds = oXV.GetBounds(this._scroll.Header);
			
			monthBounds = oXV.RectangleToScreen(monthBounds);

			int width = 0;
			int height = 0;
			Element popupElement = this._xview.Element;
			// The grid is laid out first so its natural width and height can size the form.
			using(Graphics g = this._xview.CreateGraphics())
			{
				popupElement.Layout(g);
			}

			width = popupElement.Width ;
			height = popupElement.Height;
			this.PositionWithinScreen(ref x, ref y, ref width, ref height, monthBounds);
			this.SetBounds(x, y, width, height);
			// The view sits 2 pixels inside the form on every side, matching the 4 pixels
			// PositionWithinScreen added. The element is then stretched to the view's client
			// width.
			this._xview.SetBounds(2, 2, width-4, height - 4);
			this._xview.Element.Width=this._xview.ClientSize.Width;
			this.UpdateRegion();
			this._xview.CheckHover();
		}

		protected override void WndProc(ref Message m)
		{
			int msg = m.Msg;
			// Message 31 dismisses the popup and then goes on to the default processing. Message
			// 274 with WParam 61536 is forwarded to the owner form with a zero LParam and
			// swallowed; WParam 61696 is swallowed without forwarding.
			if (msg != 31)
			{
				if (msg == 274)
				{
					int num2 = m.WParam.ToInt32();
					if ((num2 == 61536) || (num2 == 61696))
					{
						if (num2 == 61536)
						{
							Form ownerForm = this.GetOwnerForm();
							if(ownerForm!=null)
								Win32.SendMessage(ownerForm.Handle, m.Msg, m.WParam, IntPtr.Zero);
						}

						m.Result = IntPtr.Zero;
						return;
					}
				}
			}
			else
			{
				this.Dismiss();
			}
			base.WndProc(ref m);
			// After default processing, the results of 0x21 and 0x84 are overridden with 3 and 1.
			switch (m.Msg)
			{
				case 0x0021:
					m.Result = (IntPtr) 3;
					return;

				case 0x0084:
					m.Result = (IntPtr) 1;
					return;

			}
		}

		protected override void OnDeactivate(EventArgs e)
		{
			base.OnDeactivate (e);
			// Closing is skipped while focus is being moved on purpose, or when the newly active
			// form is another CalendarPopup or the owner form.
			if(!this.StealingFocus)
			{
				Form oTest = Form.ActiveForm;
				Form ownerForm = this.GetOwnerForm();
				if(!(oTest is CalendarPopup) && oTest != ownerForm)
				{
					this.Dismiss();
				}
			}
		}

		internal void ShowPopup()
		{
			// Without an owner form the popup is not shown. Any other active popup is closed
			// first.
			Form ownerForm = this.GetOwnerForm();
			if(ownerForm == null)
				return;
			if(CalendarPopup.__ActiveMonthPopup != null)
			{
				CalendarPopup.__ActiveMonthPopup.CloseSubPopup(ownerForm);
			}
			// A topmost owner is stored in _owner and loses TopMost while the popup is open;
			// ClosePopupImpl restores it if the owner's handle still exists.
			if(ownerForm.TopMost)
			{
				this._owner = ownerForm;
				ownerForm.TopMost = false;
			}
			this.DialogResult = DialogResult.None;
			this.Visible = true;
			this.TakeFocus();
			this.TopMost = true;
		}

		internal void CloseWithFocus()
		{
			Form ownerForm = this.GetOwnerForm();
			if(ownerForm != null)
			{
				if(ownerForm.CanFocus)
					ownerForm.Focus();
			}
			// StealingFocus is held true around the close so the deactivation it causes does not
			// reach OnDeactivate's Dismiss. The previous value is restored afterwards, the same
			// pattern as in HideWithoutRefocus and Dismiss.
			bool stealingFocus = this.StealingFocus;
			this.StealingFocus = true;
			this.ClosePopupImpl();
			this.StealingFocus = stealingFocus;
			this.ReturnFocusToOwner(true);
		}

		internal void HideWithoutRefocus()
		{
			bool stealingFocus = this.StealingFocus;
			this.StealingFocus = true;
			this.ClosePopupImpl();
			this.StealingFocus = stealingFocus;
		}

		private void ClosePopupImpl()
		{
			// Only the popup registered as active removes the filter, so closing an inactive popup
			// never drops another popup's hooks.
			if(CalendarPopup.__ActiveMonthPopup == this)
			{
				this.RemoveHooks();
			}
			this.Visible = false;
			if(this._owner != null && this._owner.IsHandleCreated)
			{
				this._owner.TopMost = true;
			}
			this._owner = null;
		}

		internal void UpdateRegion()
		{
			int width;
			int height;
			// UpdateBounds runs first so ClientSize reflects the bounds just set. The path cuts
			// one pixel off the top corners and two off the bottom ones.
			this.UpdateBounds();
			width = this.ClientSize.Width;
			height = this.ClientSize.Height;
			GraphicsPath path = new GraphicsPath();
			path.AddLines(new System.Drawing.Point[] { new System.Drawing.Point(0, 1), new System.Drawing.Point(1, 0), new System.Drawing.Point(width - 1, 0), new System.Drawing.Point(width, 1), new System.Drawing.Point(width, height - 2), new System.Drawing.Point(width - 2, height), new System.Drawing.Point(2, height), new System.Drawing.Point(0, height - 2), new System.Drawing.Point(0, 1) });
			this.Region = new Region(path);
			path.Dispose();
		}

		internal void Dismiss()
		{
			bool stealingFocus = this.StealingFocus;
			this.StealingFocus = true;
			this.ClosePopupImpl();
			this.StealingFocus = stealingFocus;
		}

		private void CloseSubPopup(Form activeForm)
		{
			Form ownerForm = this.GetOwnerForm();
			if(ownerForm != null)
			{
				if(ownerForm.CanFocus)
					ownerForm.Focus();
			}
			bool stealingFocus = this.StealingFocus;
			this.StealingFocus = true;
			this.ClosePopupImpl();
			this.StealingFocus = stealingFocus;
			// The popup takes focus back only when the form passed in is itself a CalendarPopup.
			if(activeForm != null && (activeForm is CalendarPopup) == true)
				this.TakeFocus();
		}

		private void TakeFocus()
		{
			// Installs the filter and makes this the active popup, so a later close knows to
			// remove the hooks.
			this.AddHooks();
			this.BringToFront();
			this.ReturnFocusToOwner(false);
			if(this._xview.CanFocus)
				this._xview.Focus();
		}

		private void ReturnFocusToOwner(bool takeFocus)
		{
			Form ownerForm = this.GetOwnerForm();
			if(ownerForm != null)
			{
				// When the owner is not the active form, message 0x86 with WParam 1 is sent to it.
				// The owner is focused only when takeFocus is true.
				if(Form.ActiveForm!=ownerForm)
				{
					Win32.SendMessage(ownerForm.Handle, 0x86, new IntPtr(1), IntPtr.Zero);
				}
				if(takeFocus && ownerForm.CanFocus)
					ownerForm.Focus();
				if(ownerForm.AllowTransparency)
				{
					ownerForm.Invalidate();
				}
			}
		}

		internal Form GetOwnerForm()
		{
            // Returns null when the panel is not hosted in a control; every caller then skips the
            // owner handling.
            Control hostControl = this._scroll.HostControl;
            if (hostControl == null)
            {
                return null;
            }
			return hostControl.FindForm();
		}

		private void AddHooks()
		{
			Application.AddMessageFilter(this);
			CalendarPopup.__ActiveMonthPopup = this;
		}

		private void RemoveHooks()
		{
			Application.RemoveMessageFilter(this);
			CalendarPopup.__ActiveMonthPopup = null;
		}

		public bool PreFilterMessage(ref Message m)
		{
			// The filter only observes: it always returns false, so every message still reaches
			// its window.
			bool val = false;

			// For message 0xf, when keyboard focus is outside this popup, the focused window is
			// checked like a click target.
			if(m.Msg == 0xf)
			{
				IntPtr oFocusWindow = Win32.GetFocus();
				if(!Win32.IsChild(this.Handle, oFocusWindow))
				{
					this.HandleWindowMessageTarget(oFocusWindow);
				}
			}
			else if((m.Msg== 0x201) || (m.Msg == 0x203) || ((m.Msg == 0x204) || (m.Msg == 0xa1)) || (m.Msg == 0xa3))
			{
				// For the listed mouse messages, targets inside this popup, another popup or the
				// owner are handled by HandleWindowMessageTarget. For any other window, the popup
				// is dismissed unless the root window's extended style has both the 8 and 128
				// bits.
				val = this.HandleWindowMessageTarget(m.HWnd);
				if(!val)
				{
					int num2 = Win32.GetWindowLong(Win32.GetAncestor(m.HWnd, 2), -20);
					if(((num2 & 8) != 8) || ((num2 & 128) != 128))
					{
						this.Dismiss();
						val = true;
					}
				}
			}
			// When DialogResult is no longer None and the message was not handled, the owner is
			// focused, the popup closes, and TakeFocus then installs the hooks again.
			if(!val && (this.DialogResult != DialogResult.None))
			{
				Form oOwnerWnd = this.GetOwnerForm();
				if(oOwnerWnd != null && oOwnerWnd.CanFocus)
					oOwnerWnd.Focus();
				bool stealingFocus = this.StealingFocus;
				this.StealingFocus = true;
				this.ClosePopupImpl();
				this.StealingFocus = stealingFocus;
				this.TakeFocus();
			}
			return false;
		}

		private bool HandleWindowMessageTarget(IntPtr hwnd)
		{
			// Returns true for windows of this popup, another CalendarPopup or the owner form. In
			// the latter two cases this popup is closed through CloseSubPopup.
			bool val = false;
			if(hwnd != IntPtr.Zero)
			{
				Form oTarget = null;
				Control oCtrl = Control.FromChildHandle(hwnd);
				if(oCtrl != null)
				{
					oTarget = oCtrl.FindForm();
					if(oTarget == this)
					{
						val = true;
					}
					else if((oTarget is CalendarPopup) || oTarget == this.GetOwnerForm())
					{
						if( oTarget != this || oCtrl != this)
							this.CloseSubPopup(oTarget);
						val = true;
					}
				}
			}
			return val;
		}

		class PopupView : XView
		{
			CalendarPopup popup;
			public PopupView(CalendarPopup popup)
			{
				this.popup = popup;
			}
			protected override void OnMouseUp(MouseEventArgs e)
			{
				// The popup is hidden on every mouse-up. The date changes only when the captured
				// element is a DayCell, and the capture is cleared before base handling.
				this.popup.Calendar.IsPopupVisible = false;
				DayCell cell = (this.CapturedElement as DayCell);
				
				if(cell !=null)
				{
					this.popup.Calendar.SetCurrentDateFromUser(cell.Date);
					this.CapturedElement = null;
				}
				base.OnMouseUp (e);
			}

			protected override void OnKeyPress(KeyPressEventArgs e)
			{
				base.OnKeyPress (e);
				if(!e.Handled)
				{
					// Enter picks the hovered cell, not a clicked one, so with nothing hovered it
					// just closes. Esc (27) closes without changing the date.
					if(e.KeyChar == '\r')
					{
						this.popup.Calendar.IsPopupVisible = false;
						DayCell cell = this.HoveredElement as DayCell;
						if(cell != null)
							this.popup.Calendar.SetCurrentDateFromUser(cell.Date);
						e.Handled = true;
					}
					if(e.KeyChar == 27)
					{
						this.popup.Calendar.IsPopupVisible = false;
						e.Handled = true;
					}
				}
			}
		}
	}
