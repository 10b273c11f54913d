/*
 * Shows the expression editor's completion list in a borderless window that does not take focus. A
 * PopupView fills the form and hosts a CompletionPopup, and the view shows a description tooltip
 * for the selected item after a short hover delay. Open closes any other open popup through a
 * static reference, turns off TopMost on the host form and subscribes to the editor form's move
 * and resize events, which close the popup again. Each time the form becomes visible it is placed
 * at the editor's popup position and sized to the laid-out list. WndProc keeps clicks from
 * activating the form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;

using Win32 = C1.Util.Win.Win32;
using C1.Framework;
using C1.Win.ExpressionEditor.UI;

internal class ExpressionPopupForm : Form
{
    #region Nested popup view

    /// <summary>
    /// Hosts the completion list. A change of selection restarts a one-shot timer, and when it
    /// fires the description of the selected item is shown in a tooltip to the right of the list.
    /// </summary>
    internal class PopupView : XView
    {
        #region Fields

        private ExpressionPopupForm form;
        private CompletionPopup popup;
        private System.Windows.Forms.Timer hoverTimer;
        private ExpressionEditorThemeProvider themeProvider;

        #endregion

        #region .ctor

        /// <summary>
        /// Registers for ItemChosen, creates the stopped hover timer and builds a region from the
        /// form's size at this moment; SetFormBounds rebuilds the region after later resizes.
        /// </summary>
        public PopupView(ExpressionPopupForm tooltipForm, ExpressionEditorThemeProvider root, CompletionPopup tooltipElement) : base()
        {
            this.themeProvider = root;
            this.SuperTooltip = new StyledTooltip();
            this.popup = tooltipElement;
            this.form = tooltipForm;
            this.AutoSizeElement = AutoSizeElement.Both;
            this.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.popup.ItemChosen += new EventHandler(OnItemChanged);
            this.hoverTimer = new System.Windows.Forms.Timer();
            // Delay in milliseconds between a selection change and the description tooltip.
            this.hoverTimer.Interval = 600;
            this.hoverTimer.Enabled = false;
            this.hoverTimer.Tick += new System.EventHandler(OnTick);
            this.form.FormBorderStyle = FormBorderStyle.None;
            ApplyRoundedRegion();
        }

        #endregion

        #region Public methods

        internal void ApplyRoundedRegion()
        {
            // Corners holds an int radius, cast to the Corners enum here; with no rounding the
            // form's region is left unchanged.
            if ((Corners)themeProvider.Theme.Popup.Corners != Corners.Empty)
            {
                Rectangle rect = new Rectangle(0, 0, form.Width, form.Height);
                // Width and height are reduced by one so the right and bottom arcs stay inside the
                // window; a 200 by 100 form gives Right 199 and Bottom 99.
                rect.Width--;
                rect.Height--;

                // Corners is a radius, so each arc is drawn in a square twice that size; a radius
                // of 4 gives 8 by 8.
                int diameter = 2 * themeProvider.Theme.Popup.Corners;

                Rectangle arcRect = new Rectangle(rect.X, rect.Y,
                    diameter, diameter);

                GraphicsPath gp = new GraphicsPath();

                gp.StartFigure();

                // The arcs go clockwise from the top-left corner. In the 200 by 100 example with
                // diameter 8, the top-right square starts at X 191 and the bottom squares at Y 91.
                // CloseFigure joins the arcs with straight edges.
                gp.AddArc(arcRect, 180, 90);
                arcRect.X = rect.Right - diameter;
                gp.AddArc(arcRect, 270, 90);
                arcRect.Y = rect.Bottom - diameter;
                gp.AddArc(arcRect, 0, 90);
                arcRect.X = rect.X;
                gp.AddArc(arcRect, 90, 90);

                gp.CloseFigure();

                form.Region = new Region(gp);
            }
        }

        #endregion

        #region Protected & internal methods

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removes both handlers so the popup and the timer stop calling into this view
                // after it is disposed.
                this.popup.ItemChosen -= new EventHandler(OnItemChanged);
                this.hoverTimer.Tick -= new System.EventHandler(OnTick);
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Event handlers

        private void OnTick(object sender, EventArgs e)
        {
            // The selection is scrolled into view first so that GetBounds returns its visible
            // position.
            form.PrepareElement();

            CompletionItemRow item = this.popup.SelectedItem;

            // We've the rect in the Tooltip's coordinates.
            Rectangle hoverRectangle = this.GetBounds((Element)item);

            // X is moved past the view's width so the tooltip appears beside the list. Y is then
            // clamped between Location.Y and Location.Y + Height minus the row height; with Y 0,
            // Height 200 and a 20 pixel row, that range is 0 to 180.
            Point pt = new Point(hoverRectangle.X + Width, hoverRectangle.Y);

            if (pt.Y < Location.Y)
                pt.Y = Location.Y;
            if (pt.Y > Location.Y + Height - hoverRectangle.Height)
                pt.Y = Location.Y + Height - hoverRectangle.Height;

            SuperTooltip.Show(SyntaxFormatter.BuildItemDescription(item.Item, Theme.SyntaxStyles), this, pt);

            // Stopping here makes the timer fire once for each selection change.
            this.hoverTimer.Stop();
        }

        private void OnItemChanged(object sender, EventArgs  e)
        {
            // Hides any tooltip and stops the timer first, so Start begins a full new delay; with
            // no selection no tooltip is scheduled.
            this.DismissTooltip();

            if (this.popup.SelectedItem != null)
                hoverTimer.Start();
        }

        #endregion

        #region Private properties

        private ExpressionEditorTheme Theme
        {
            get
            {
                return this.themeProvider.Theme;
            }
        }

        #endregion

        #region Private methods

        // Applies correct style
        public void ApplyTooltipStyle()
        {
            // Fills a new Style from the theme's tooltip settings and uses it only for the
            // tooltip's corners; the scroll bar style comes from the popup theme.
            Style style = new Style();

            Theme.Tooltip.ApplyToStyle(style);
            ((StyledTooltip)this.SuperTooltip).ApplyCornerStyle(style);

            Theme.Popup.ScrollBar.ApplyPanelStyle(this.popup);
        }

        public void DismissTooltip()
        {
            HideToolTip();
            hoverTimer.Stop();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Sends the click straight to the root element and skips the base handler.
            this.Element.OnMouseDown(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // Hides the tooltip on scrolling, since the rows move under it.
            this.SuperTooltip.Hide();
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            // Only a double-click on an item row commits the selection; anywhere else it is
            // ignored and the base handler is not called.
            Element landing = this.HitTest(e.Location);
            if (this.popup.IsItemElement(landing))
            {
                base.OnMouseDoubleClick(e);
                this.hoverTimer.Stop();
                form.RaiseSelected(EventArgs.Empty);
            }
        }

        #endregion
    }

    #endregion

    #region Constants

    /// <summary>
    /// Standard Win32 class styles, window styles, messages and flags used by CreateParams, WndProc
    /// and SetWindowPos.
    /// </summary>
    private const int CS_SAVEBITS = 0x0800;
    private const int CS_DROPSHADOW = 0x00020000;
    private const int WS_CLIPSIBLINGS = 0x04000000;
    private const int WS_EX_TOOLWINDOW = 0x00000080;
    private const int WM_CANCELMODE = 0x001F;
    private const int WM_MOUSEACTIVATE = 0x0021;
    private const int WM_NCHITTEST = 0x0084;
    private const int WM_SYSCOMMAND = 0x0112;
    private const int SC_CLOSE = 0xF060;
    private const int SC_KEYMENU = 0xF100;
    private const int MA_NOACTIVATE = 3;
    private const int HTCLIENT = 1;
    private const int SW_SHOWNOACTIVATE = 4;
    private const int HWND_TOPMOST = -1;
    private const uint SWP_NOACTIVATE = 0x0010;

    #endregion

    #region Fields

    /// <summary>
    /// The editor's form whose LocationChanged and SizeChanged handlers are attached while the
    /// popup is open.
    /// </summary>
    private Form owner;
    private CompletionPopup content;
    /// <summary>
    /// Host form whose TopMost flag Open turned off; RealClose turns it back on.
    /// </summary>
    private Form oldTopMost;
    private PopupView control;
    /// <summary>
    /// Shared by all popups: the one most recently opened, which the next Open closes first.
    /// </summary>
    private static ExpressionPopupForm instance;
    private EditorControl editor;
    private AutoCompleteController mode;
    private ExpressionEditorThemeProvider components;

    #endregion

    #region Events

    public event EventHandler Selected;

    #endregion

    #region .ctor

    /// <summary>
    /// Creates the list content with the current theme and places it in a PopupView that fills this
    /// borderless form, which has no taskbar button.
    /// </summary>
    public ExpressionPopupForm(EditorControl inputControl, ExpressionEditorThemeProvider rootComponents, AutoCompleteController mode)
        : base()
    {
        this.components = rootComponents;
        this.mode = mode;
        this.editor = inputControl;

        this.content = new CompletionPopup();
        this.content.Theme = this.Theme;

        this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        this.SetStyle(ControlStyles.ResizeRedraw, true);
        this.SetStyle(ControlStyles.Selectable, true);
        this.KeyPreview = true;
        this.StartPosition = FormStartPosition.Manual;
        this.FormBorderStyle = FormBorderStyle.None;
        this.ShowInTaskbar = false;

        this.control = new PopupView(this, rootComponents, content);
        this.control.BorderStyle = System.Windows.Forms.BorderStyle.None;
        this.control.Cursor = Cursors.Default;
        this.control.ScrollBars = System.Windows.Forms.ScrollBars.None;
        this.control.Element = this.content;
        this.control.Dock = DockStyle.Fill;
        this.control.Anchor = AnchorStyles.Left | AnchorStyles.Top;
        // When the content's host is an XView, its text rendering hint and font are copied so the
        // popup text looks the same.
        if ((((Element)this.content).HostControl) is XView hostView)
        {
            this.control.TextRenderingHint = hostView.TextRenderingHint;
            this.control.Font = hostView.Font;
        }
        this.Controls.Add(this.control);
    }

    #endregion

    #region Private properties

    private ExpressionEditorTheme Theme
    {
        get
        {
            return this.components.Theme;
        }
    }

    #endregion

    #region Public methods

    public void ApplyStyle()
    {
        this.control.ApplyTooltipStyle();
    }

    // Set current theme
    public void ApplyPopupStyle()
    {
        // The content's Style is created on first use and then updated in place from the popup
        // theme.
        if (this.content.Style == null)
            this.content.Style = new Style();
        this.Theme.Popup.ApplyToStyle(this.content.Style);
        this.Theme.Popup.ScrollBar.ApplyPanelStyle(this.content);
    }

    public void InvalidateElement()
    {
        this.content.ApplyItemStyles();
    }

    public void RaiseSelected(EventArgs e)
    {
        Selected?.Invoke(this, e);
    }

    public CompletionItemRow CurrentItem
    {
        get
        {
            return this.content.SelectedItem;
        }
    }

    /// <summary>
    /// Moves the selection forward one item with SelectNext.
    /// </summary>
    public void ResetElement()
    {
        this.content.SelectNext();
    }

    public void Dismiss()
    {
        // Moves the selection back one item with SelectPrevious; the form stays visible.
        this.content.SelectPrevious();
    }

    public void SetFilter(string input)
    {
        // Selects an item by the typed prefix; the item list itself is not filtered.
        this.content.SelectItemByPrefix(input);
    }

    public void PrepareElement()
    {
        this.content.ScrollSelectedIntoView();
    }

    public CompletionPopup ElementRoot
    {
        get
        {
            return this.content;
        }
    }

    public void SetItems(System.Collections.Generic.List<CompletionItemRow> items)
    {
        this.content.SetItems(items);
    }

    /// <summary>
    /// Does nothing when the content's host control has no form. TopMost is read from that host
    /// form, while the move and resize handlers go on the editor's form from GetForm.
    /// </summary>
    public void Open()
    {
        Form ownerForm = this.GetOwnerForm();

        if (ownerForm == null)
            return;

        // Only one popup stays open: the previous one is closed before this one becomes the shared
        // instance.
        if (instance != null)
            instance.RealClose();
        instance = this;

        if (ownerForm.TopMost == true)
        {
            oldTopMost = ownerForm;
            ownerForm.TopMost = false;
        }

        this.DialogResult = DialogResult.None;
        this.WindowState = FormWindowState.Normal;
        owner = this.editor.GetForm();

        if (owner != null)
        {
            owner.LocationChanged += new EventHandler(owner_LocationChanged);
            owner.SizeChanged += new EventHandler(owner_SizeChanged);
        }

        // Shows the window without activating it and moves it to the topmost band, so the active
        // window keeps focus.
        SetWindowPos(this);
    }

    public void UpdatePlacement()
    {
        // Recomputes the size at the current location after the content changes.
        SetFormBounds(Location);
    }

    #endregion

    #region Protected methods

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Clears the shared reference so a later Open does not try to close a disposed form.
            if (instance == this)
                instance = null;
            // Detaches the content from the view before the view is disposed.
            if (this.control != null && this.control.Element != null)
                this.control.Element = null;
        }
        base.Dispose(disposing);
    }

    //Update on RightToLeft change
    protected override void OnRightToLeftChanged(EventArgs e)
    {
        base.OnRightToLeftChanged(e);
        this.content.RightToLeft = this.RightToLeft == RightToLeft.Yes;
    }

    protected override System.Windows.Forms.CreateParams CreateParams
    {
        get
        {
            CreateParams cp = base.CreateParams;
            // Adds save-bits and a drop shadow where the OS check allows it; the tool-window style
            // keeps the popup out of the taskbar and Alt+Tab.
            cp.ClassStyle |= CS_SAVEBITS;
            if (DropShadowEnabled)
                cp.ClassStyle |= CS_DROPSHADOW;
            cp.Style |= WS_CLIPSIBLINGS;
            cp.ExStyle |= WS_EX_TOOLWINDOW;
            return cp;
        }
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
        base.OnVisibleChanged(e);

        // Hiding only dismisses the tooltip; positioning happens only when the form becomes
        // visible.
        if (this.Visible == false)
        {
            this.control.DismissTooltip();
            return;
        }

        int itemSize = 0;
        // The size measured from the editor's text and style is passed to GetPopupPosition. The
        // result is shifted by the editor's offset and converted to screen coordinates before the
        // form is sized there.
        itemSize = ExpressionText.GetItemSize(this.editor.Text, this.editor.Style);

        Point location;

        location = this.editor.GetPopupPosition(itemSize);

        location.Offset(this.editor.PopupPositionOffset.X, this.editor.PopupPositionOffset.Y);
        location = this.editor.ConvertToScreen(location);

        this.SetFormBounds(location);

        // In right-to-left mode the form moves left by its width, so its right edge sits at the
        // computed point.
        if (this.RightToLeft == RightToLeft.Yes)
            this.Location = new Point(this.Location.X - Width, Location.Y);
    }

    protected override void WndProc(ref Message m)
    {
        int msg = m.Msg;
        // The Close and KeyMenu system commands are answered with result zero before default
        // processing; Close is also sent on to the host form.
        if (msg != WM_CANCELMODE && msg == WM_SYSCOMMAND)
        {
            int sc = m.WParam.ToInt32();
            if (sc == SC_CLOSE || sc == SC_KEYMENU)
            {
                if (sc == SC_CLOSE)
                {
                    Form ownerForm = this.GetOwnerForm();
                    if (ownerForm != null)
                    {
                        Win32.SendMessage(ownerForm.Handle, m.Msg, m.WParam, IntPtr.Zero);
                    }
                }
                m.Result = IntPtr.Zero;
                return;
            }
        }

        // After default processing two results are replaced: mouse activation returns no-activate,
        // so clicks leave focus in the editor, and hit testing always reports the client area, so
        // no border or caption area is reported.
        base.WndProc(ref m);

        msg = m.Msg;
        switch (msg)
        {
            case WM_MOUSEACTIVATE:
                m.Result = (IntPtr)MA_NOACTIVATE;
                return;
            case WM_NCHITTEST:
                m.Result = (IntPtr)HTCLIENT;
                return;
        }
    }

    #endregion

    #region Event handlers

    /// <summary>
    /// Any move or resize of the editor's form closes the popup, whose screen position would no
    /// longer match.
    /// </summary>
    private void owner_SizeChanged(object sender, EventArgs  e)
    {
        this.RealClose();
    }

    private void owner_LocationChanged(object sender, EventArgs  e)
    {
        this.RealClose();
    }

    #endregion

    #region Private methods

    private void SetWindowPos(Form f)
    {
        Win32.ShowWindow(f.Handle, SW_SHOWNOACTIVATE);
        Win32.SetWindowPos(f.Handle, HWND_TOPMOST, f.Left, f.Top, f.Width, f.Height, SWP_NOACTIVATE);
    }

    private static bool DropShadowEnabled
    {
        get
        {
            Version version = Environment.OSVersion.Version;
            // Because && binds tighter than ||, this is true for any major version above 5, or for
            // 5.1 and later whose MajorRevision is at least 1; 6.0 gives true, and 5.1 with
            // MajorRevision 0 gives false.
            return version.Major > 5 ||
                (version.Major == 5 && version.Minor >= 1) &&
                !(version.MajorRevision < 1);        // XP
        }
    }

    /// <summary>
    /// Hides the popup instead of disposing it: detaches the owner's handlers, turns TopMost back
    /// on for the host form if its handle still exists, and clears both references.
    /// </summary>
    private void RealClose()
    {
        if (owner != null)
        {
            owner.LocationChanged -= new EventHandler(owner_LocationChanged);
            owner.SizeChanged -= new EventHandler(owner_SizeChanged);
        }
        owner = null;
        this.Visible = false;
        if (oldTopMost != null && oldTopMost.IsHandleCreated)
            oldTopMost.TopMost = true;
        oldTopMost = null;
    }

    private Form GetOwnerForm()
    {
        // Returns null while the content has no host control.
        Control te = ((Element)this.content).HostControl;
        if (te == null)
            return null;
        return te.FindForm();
    }

    private void SetFormBounds(Point location)
    {
        int width, height;
        // The content is laid out with the view's Graphics before it is measured, so the size
        // below reflects the current items.
        using (Graphics g = this.control.CreateGraphics())
        {
            ((Element)this.content).Layout(g);
        }

        width = this.content.MaxHeight;
        height = this.content.GetPreferredHeight();

        // The form is resized before ApplyRoundedRegion because that method reads the form's Width
        // and Height; the view then fills the form from its origin.
        this.SetBounds(location.X, location.Y,
            width,
            height);
        this.control.ApplyRoundedRegion();
        this.control.SetBounds(0, 0, width, height);

        this.UpdateBounds();
        this.control.CheckHover();
    }
    #endregion

}
