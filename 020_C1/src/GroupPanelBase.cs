/*
 * Lays out one schedule group as a grid, with optional side border columns and a header tab row,
 * for a `ScheduleGroupItem`. The constructor takes the control, theme and palette from the owning
 * view and builds the header style from `GroupTabStyle`. It then raises `BeforeGroupHeaderFormat`,
 * whose result decides the final style, tab style and cell placement. Derived classes supply
 * layout, content, hit testing and element creation through the abstract members. They fill
 * `AppointmentItems`, `LayerManager`, `DateCells` and `ContentArea`, which the helpers here read
 * for removal, clearing, lookup and placing the navigation buttons. Those buttons appear only when
 * the group shows no appointment elements, and they point to the nearest dates beyond the visible
 * range that hold this group's appointments.
 */
using System;
using System.Collections.Generic;
using C1.Framework;
using C1.Schedule;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using C1.Win.Schedule;
using C1.Win.Schedule.UI;
using C1.Win.Schedule.Localization;
using C1.Util;

//----------------------------------------------------------------------------
/// <summary>
/// Tool for rendering one or several appointments.
/// </summary>
internal abstract class GroupPanelBase : GridPanel
{
	//----------------------------------------------------------------------------
	protected C1Schedule ScheduleControl;
	/// <summary>
	/// Owning view; it supplies the control, theme, day collection, visible date range and scroll
	/// positions used below.
	/// </summary>
	internal AppointmentPanelBase ScheduleView;
	protected CalendarInfo CalendarSettings;
	internal bool HighlightDays;
	protected LeftRoundedDateLinkPanel PreviousButton;
	protected RightRoundedDateLinkPanel NextButton;
	/// <summary>
	/// Date cells keyed by date; `ClearCells` casts each value to `AppointmentGroupCell`, so
	/// derived classes must store only that type here.
	/// </summary>
	protected SortedList<DateTime, TimeRangePanel> DateCells;
	protected Palette ColorPalette;
	protected ScheduleTheme Theme;
	protected Style HeaderStyle;
	protected ScheduleGroupTabPanel HeaderElement;
	/// <summary>
	/// Appointment layer, not assigned in this class; `RemoveItem` and `ClearCells` require it to
	/// be set first.
	/// </summary>
	protected AppointmentPanel LayerManager;
	/// <summary>
	/// Inner content grid, not assigned in this class; `LayoutNavigationButtons` positions the
	/// buttons against its bounds, and `FindCellAt` hit-tests it.
	/// </summary>
	protected UniformGridPanel ContentArea;
	private BaseObject _obj;
	private ScheduleGroupItem _group;

	//---------------------------------------------------------------
	abstract internal void RefreshLayout();
	abstract internal void ScrollToDate(DateTime day);
	abstract internal void RefreshContent();
	abstract internal Nullable<DateTime> GetLastSelectedDate();
	abstract internal Element GetElementAt(Point location);
	abstract internal AppointmentElement CreateAppointmentItem(Appointment appt, DateTime start, DateTime finish);

	/// <summary>
	/// Every appointment element currently shown by this group; an appointment may have several
	/// entries, as the indexer below collects them all.
	/// </summary>
	protected List<AppointmentElement> AppointmentItems = new List<AppointmentElement>();
	//
	// ** Stuff
	//---------------------------------------------------------------
	internal GroupPanelBase(AppointmentPanelBase aContainer, int rows, int columns,
		ScheduleGroupItem parent)
		: base(rows, columns)
	{

		// `parent` must not be null, since its `Owner` and `PaletteColor` are read at once.
		GroupItem = parent;
		OwnerObject = parent.Owner;
		UniformColumnWidths = false;
		UniformRowHeights = false;
		ScheduleView = aContainer;

		ScheduleControl = ScheduleView.Schedule;
		CalendarSettings = ScheduleControl.CalendarInfo;
		Theme = ScheduleView.Theme;
		// The palette is chosen by the group's palette color and has the theme applied before any
		// colors are taken from it.
		ColorPalette = Theme.Palettes[parent.PaletteColor];
		ColorPalette.ApplyTheme(Theme);
		HighlightDays = Theme.HighlightDayStatus;
		Style = new Style();
		Style.BackColor = ColorPalette.MonthViewGridHeaderStyle.BackColor;

		// With more than one row, the first and last columns become side columns of width 0; they
		// gain width only below, for the Office2007 and Office2016 tab styles.
		if (rows > 1)
		{
			Columns[0].Width = Columns[columns - 1].Width = 0;

			// group name
			if (ScheduleControl.IsGrouped)
			{
				if (Theme.GroupTabStyle == GroupTabStyle.Office2007)
				{
					// An owner color that is set and not transparent tints the header; otherwise
					// the palette's day-header border color is used.
					if (parent.Owner != null && !ColorHelper.IsEmptyOrTransparent(parent.Owner.Color))
						HeaderStyle = Palette.ApplyColors(ColorPalette.CalendarTitleStyle, parent.Owner.Color, Theme.Header.BackColor, parent.Owner.Color);
					else
						HeaderStyle = Palette.ApplyColors(ColorPalette.CalendarTitleStyle, ColorPalette.GetDayHeaderBorderColor(), Theme.Header.BackColor, ColorPalette.GetBorderColor());

					HeaderStyle.Corners = new Corners(3, 0, 0, 0);
					HeaderStyle.Border = new Thickness(1, 1, 0, 0);
					HeaderStyle.GradientMode = GradientMode.BackwardDiagonal;
					// The blend has three stops, at the start, middle and end of the diagonal,
					// with factors 0.8, 0.1 and 0.
					HeaderStyle.GradientBlend = new Blend(3);
					HeaderStyle.GradientBlend.Positions = new float[] { 0f, 0.5f, 1f };
					HeaderStyle.GradientBlend.Factors = new float[] { 0.8f, 0.1f, 0f };
				}
				else
				{
					if (parent.Owner != null && !ColorHelper.IsEmptyOrTransparent(parent.Owner.Color))
						HeaderStyle = Palette.ApplyColors(ColorPalette.CalendarTitleStyle, parent.Owner.Color, Color.Empty, ColorPalette.GetBorderColor());
					else
						HeaderStyle = Palette.ApplyColors(ColorPalette.CalendarTitleStyle, ColorPalette.GetDayHeaderBorderColor(), Color.Empty, ColorPalette.GetBorderColor());

					if (Theme.GroupTabStyle == GroupTabStyle.Office2016)
					{
						HeaderStyle.Font = Theme.NavigationPane.Font;
						HeaderStyle.Border = new Thickness(1, 1, 0, 0);
					}
				}

				HeaderStyle.Padding = new Thickness(4);
				HeaderStyle.HorizontalAlignment = Alignment.Left;
				HeaderStyle.VerticalAlignment = Alignment.Center;

				// Adjusts the fore color against the colors just applied, before `Hot` is cloned,
				// so both states share it.
				Palette.AdjustForeColor(HeaderStyle);

				// The hot state is a copy of the header style with a bold font when one is set;
				// the header's `UpdateHotState` switches between them.
				HeaderStyle.Hot = HeaderStyle.Clone();
				if (HeaderStyle.Font != null)
					HeaderStyle.Hot.Font = new Font(HeaderStyle.Font, FontStyle.Bold);


				// Handlers may replace the style, supply HTML and change the tab style; from here
				// on, `args.GroupTabStyle` rather than the theme's value decides the placement.
				BeforeGroupHeaderFormatEventArgs args = new BeforeGroupHeaderFormatEventArgs(GroupItem, HeaderStyle, Theme.GroupTabStyle);
				ScheduleControl.RaiseBeforeGroupHeaderFormat(args);
				HeaderStyle = args.Style;

				if (args.GroupTabStyle == GroupTabStyle.Office2007)
				{
					Style vertStyle = HeaderStyle.Clone();
					vertStyle.Border = new Thickness(1, 0, 0, 0);
					vertStyle.Corners = new Corners(0);
					vertStyle.GradientMode = GradientMode.ForwardDiagonal;
					vertStyle.VerticalAlignment = Alignment.Top;

					// Vertical strips fill the side columns from row 1 down. With rows = 3 and
					// columns = 4, cells [1,0] and [1,3] each span rows 1–2, below a header that
					// spans all 4 columns.
					this[1, 0].Element = new ValueElement(vertStyle, "");
					this[1, 0].RowSpan = rows - 1;

					Style vertStyle1 = vertStyle.Clone();
					vertStyle1.Corners = new Corners(0);
					vertStyle1.Border = new Thickness(0, 0, 1, 0);
					this[1, columns - 1].Element = new ValueElement(vertStyle1, "");
					this[1, columns - 1].RowSpan = rows - 1;

					HeaderElement = new ScheduleGroupTabPanel(args.Html, GroupItem, HeaderStyle, Theme.Header, args.GroupTabStyle);
					this[0, 0].Element = HeaderElement;
					this[0, 0].ColSpan = columns;
					Columns[0].Width = Columns[columns - 1].Width = 3; // borders between schedules
				}
				else if (args.GroupTabStyle == GroupTabStyle.Office2016)
				{
					HeaderElement = new ScheduleGroupTabPanel(args.Html, GroupItem, HeaderStyle, Theme.Header, args.GroupTabStyle);
					this[0, 0].Element = HeaderElement;
					this[0, 0].ColSpan = columns;
					Columns[0].Width = Columns[columns - 1].Width = 1; // some space between schedules
				}
				else
				{
					// Other tab styles put the header only over the inner columns and leave the
					// side columns at 0. With columns = 4, the header starts at column 1 and spans
					// 2 columns.
					HeaderElement = new ScheduleGroupTabPanel(args.Html, GroupItem, HeaderStyle, Theme.TimeRuler, args.GroupTabStyle);
					this[0, 1].Element = HeaderElement;
					this[0, 1].ColSpan = columns - 2;
				}
			}
		}
	}
	//---------------------------------------------------------------
	//
	// ** Renderers
	//---------------------------------------------------------------
	protected virtual void RemoveItem(AppointmentElement renderer)
	{
		// Removes the element from the layer and from the list but not from the view;
		// `RemoveAppointmentItem` also unregisters it.
		LayerManager.Remove(renderer);
		AppointmentItems.Remove(renderer);
	}
	//---------------------------------------------------------------
	virtual internal void UpdateAppointmentItem(AppointmentElement renderer)
	{
		renderer.UpdateAfterChange();
		RefreshLayout();
	} // DeleteItem
	//---------------------------------------------------------------
	public C1.Schedule.BaseObject OwnerObject
	{
		get { return _obj; }
		private set
		{
			_obj = value;
		}
	}
	//---------------------------------------------------------------
	internal ScheduleGroupItem GroupItem
	{
		get { return _group; }
		set { _group = value; }
	}
	//---------------------------------------------------------------        
	internal List<AppointmentElement> this[Appointment appt]
	{
		get
		{
			// Returns a new list, sorted by `CompareElements`, of the elements bound to `appt`;
			// the list is empty when none match.
			List<AppointmentElement> list = new List<AppointmentElement>();
			foreach (AppointmentElement renderer in AppointmentItems)
			{
				if (renderer.BoundAppointment == appt)
					list.Add(renderer);
			}
			list.Sort(AppointmentElement.CompareElements);
			return list;
		}
	}
	//---------------------------------------------------------------
	/// <summary>
	/// Clears the day cells and the appointment layer.
	/// </summary>
	virtual internal void ClearCells(bool clear)
	{
		if (DateCells != null)
		{
			foreach (TimeRangePanel panel in DateCells.Values)
			{
				((AppointmentGroupCell)panel).ClearBlocks();
			}
		}

		// `clear` is passed straight to the layer's `Clear`; the date cells are always cleared
		// first when present.
		LayerManager.Clear(clear);
	} // ClearCells
	//---------------------------------------------------------------
	protected bool ContainsAppointment(Appointment appt)
	{
		foreach (AppointmentElement renderer in AppointmentItems)
		{
			if (appt == renderer.BoundAppointment)
				return true;
		}
		return false;
	} // ContainsAppointment
	//---------------------------------------------------------------
	internal void RemoveAppointmentItem(AppointmentElement renderer)
	{
		RemoveItem(renderer);
		ScheduleView.UnregisterItem(renderer);
	} // RemoveAppointmentItem
	//---------------------------------------------------------------
	internal void ClearItems()
	{
		// Empties only the list; the layer and the view registrations are left as they are.
		AppointmentItems.Clear();
	} // ClearItems
	//---------------------------------------------------------------
	internal void CreateNavigationButtons()
	{
		if (!Theme.ShowNavigationPanels)
			return;

		CultureInfo culture = CalendarSettings.CultureInfo;
		TextDirection dir = TextDirection.LeftToRight;
		// Text direction is right-to-left for Japanese, Chinese or Korean cultures, or when the
		// panel itself is right-to-left.
		if ((culture.TwoLetterISOLanguageName == "ja" ||
			culture.TwoLetterISOLanguageName == "zh" ||
			culture.TwoLetterISOLanguageName == "ko") ||
			RightToLeft)
		{
			dir = TextDirection.RightToLeft;
		}

		var style = ColorPalette.NavigationPaneStyle;

		if (RightToLeft)
		{
			// In right-to-left mode, the left button carries the "Next" label and starts at
			// MaxValue, and the right button does the reverse; `UpdateNavigationButtons` keeps the
			// same swap.
			PreviousButton = new LeftRoundedDateLinkPanel(style, Strings.NavigationElements.Item("Next", culture), dir, DateTime.MaxValue);
			NextButton = new RightRoundedDateLinkPanel(style, Strings.NavigationElements.Item("Previous", culture), dir, DateTime.MinValue);
		}
		else
		{
			PreviousButton = new LeftRoundedDateLinkPanel(style, Strings.NavigationElements.Item("Previous", culture), dir, DateTime.MinValue);
			NextButton = new RightRoundedDateLinkPanel(style, Strings.NavigationElements.Item("Next", culture), dir, DateTime.MaxValue);
		}

		PreviousButton.RightToLeft = NextButton.RightToLeft = false;

		ScheduleView.Children.Add(PreviousButton);
		ScheduleView.Children.Add(NextButton);
		using (Graphics g = Graphics.FromHwnd(ScheduleView.View.Handle))
		{
			Size size = PreviousButton.Measure(style, g, "MM");
			// The width comes from the measured height of "MM" plus padding, border and 2. A
			// height of 15, with padding height 4 and border height 2, gives 23 pixels.
			PreviousButton.Width = NextButton.Width = size.Height + style.Padding.Height + style.Border.Height + 2;
		}
		UpdateNavigationButtons();
	} // CreateNavigationButtons
	//---------------------------------------------------------------
	internal void UpdateNavigationButtons()
	{
		if (NextButton == null)
			return;

		// The buttons are shown only when this group has no appointment elements in view;
		// otherwise they are hidden and nothing is recomputed.
		NextButton.Visible = PreviousButton.Visible = (AppointmentItems.Count == 0);
		if (NextButton.Visible)
		{
			DayCollection cal = ScheduleView.days;

			DateList boldedDates = cal.BoldedDates;
			// Walks forward through bolded dates after the last visible date until one holds an
			// appointment belonging to this group's owner. The walk ends at MaxValue when there is
			// none.
			DateTime date1 = boldedDates.GetNextDate(ScheduleView.LastVisibleDate);
			string group = ScheduleControl.GroupBy;
			bool found = false;
			while (date1 < DateTime.MaxValue)
			{
				foreach (Appointment appt in cal[date1].Appointments)
				{
					if (appt.IsGroupMember(OwnerObject, group))
					{
						found = true;
						break;
					}
				}
				if (found)
					break;
				date1 = boldedDates.GetNextDate(date1);
			}

			// Walks backward through bolded dates from the start date in the same way; the walk
			// ends at MinValue when nothing is found.
			DateTime date2 = boldedDates.GetPreviousDate(ScheduleView.StartDate);
			found = false;
			while (date2 > DateTime.MinValue)
			{
				foreach (Appointment appt in cal[date2].Appointments)
				{
					if (appt.IsGroupMember(OwnerObject, group))
					{
						found = true;
						break;
					}
				}
				if (found)
					break;

				date2 = boldedDates.GetPreviousDate(date2);
			}

			if (RightToLeft)
			{
				// Dates outside the calendar's first and last dates become the MinValue or
				// MaxValue sentinels; in right-to-left mode the two buttons exchange targets.
				PreviousButton.Date = date1 > CalendarSettings.LastDate ? DateTime.MaxValue : date1;
				NextButton.Date = date2 < CalendarSettings.FirstDate ? DateTime.MinValue : date2;
			}
			else
			{
				NextButton.Date = date1 > CalendarSettings.LastDate ? DateTime.MaxValue : date1;
				PreviousButton.Date = date2 < CalendarSettings.FirstDate ? DateTime.MinValue : date2;
			}

			LayoutNavigationButtons();
		}
	} // UpdateNavigationButtons
	//---------------------------------------------------------------
	virtual internal bool LayoutNavigationButtons()
	{
		int height = ScheduleView.View.Bounds.Height;

		// Returns false, leaving the buttons unchanged, when they were never created, are hidden,
		// or the view has zero height.
		if (PreviousButton == null || (!PreviousButton.Visible) || height == 0)
			return false;

		Point offset = ScheduleView.GetScrollOrigin();
		int scrollTop = offset.Y;
		// both buttons take a third of the viewport height 
		NextButton.Height = PreviousButton.Height = height / 3;

		// Each button is one third of the view height, placed a third of the way down below the
		// scroll origin. With height 600 and scrollTop 60, both are 200 high with top 60 + 180 =
		// 240, before the scroll position is subtracted.
		int top = scrollTop + (height - scrollTop) / 3;
		offset = ScheduleView.View.ScrollPosition;
		NextButton.Top = PreviousButton.Top = top - offset.Y;

		// The next button sits flush with the right edge of the content area, and the previous
		// button with its left edge, both offset by the left side column.
		NextButton.Left = Left + Columns[0].Width + ContentArea.Left + ContentArea.Width - NextButton.Width;
		PreviousButton.Left = Left + Columns[0].Width + ContentArea.Left;

		return true;
	} // LayoutNavigationButtons
	//------------------------------------------------------------------
	/// <summary>
	/// Adjust width for all columns except the first one and the last one.
	/// </summary>
	internal void DistributeColumnWidths(int size, int col, int width)
	{
		int count = Columns.Count;
		// Both side columns are assumed to have the width of column 0.
		size -= Columns[0].Width * 2;
		int first = 1;
		// With `col` ≥ 0, that column gets `width` and the share computation starts at column 2,
		// whatever `col` is.
		if (col >= 0)
		{
			Columns[col].Width = width;
			size -= width;
			first++;
		}

		int columnCount = 0;
		for (int counter = first; counter < count - 1; counter++)
		{
			if (Columns[counter].Visible)
				columnCount++;
		}

		// The remainder of the integer division goes to the last visible inner column. If size is
		// 501 with four visible inner columns, three get 125 and the last gets 501 − 3 × 125 =
		// 126.
		int columnSize = size / columnCount;
		for (int counter = first; counter < count - 2; counter++)
		{
			if (Columns[counter].Visible)
				Columns[counter].Width = columnSize;
		}
		for (int counter = count - 2; counter >= first; counter--)
		{
			if (Columns[counter].Visible)
			{
				Columns[counter].Width = size - (columnCount - 1) * columnSize;
				break;
			}
		}
	} // DistributeColumnWidths
	//---------------------------------------------------------------
	virtual internal int AdjustWidth(int width)
	{
		return width;
	} // AdjustWidth
	//---------------------------------------------------------------
	virtual internal void SetTimeOffset(TimeSpan time)
	{
	} // SetTimeOffset
	//---------------------------------------------------------------
	/// <summary>Top of the row at the scroll position; rows exist only in the week sections.</summary>
	virtual internal int GetRowTop(int y)
	{
		return y;
	}
	//---------------------------------------------------------------
	protected virtual void OnAppointmentAttached(AppointmentElement element)
	{
	}
	//---------------------------------------------------------------
	internal void RefreshSelection()
	{
		// Updates the header's hot state. Content is refreshed only when the group is not
		// selected.
		if (HeaderElement != null)
			HeaderElement.UpdateHotState();

		if (!GroupItem.IsSelected)
			RefreshContent();
	} // RefreshSelection
	//---------------------------------------------------------------
	internal Size MeasureGroupHeader(Graphics g)
	{
		// Needs `HeaderElement`, which is created only when the panel has more than one row and
		// the control is grouped.
		HeaderElement.Layout(g);
		return HeaderElement.Size;
	} // MeasureGroupHeader
	//---------------------------------------------------------------
	protected Element FindCellAt(Point location)
	{
		// Climbs from the hit element through its parents to the nearest `TimeRangePanel` or
		// `DateCellElement`, and returns null when neither is found.
		for (Element result = ContentArea.HitTest(location); result != null; result = result.Parent)
		{
			if (result is TimeRangePanel || result is DateCellElement)
				return result;
		}
		return null;
	}
}
