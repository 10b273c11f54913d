/*
 * Lays out a scrollable week view where each schedule group gets its own column, and each week in
 * it takes three grid rows of two day cells. The sixth and seventh days of a week share the last
 * cell. WeekView builds one WeekGroup per visible group item over the whole calendar range. It
 * also sets the row height to a third of the visible area, so one week fills a screen.
 * WeekSectionBase keeps the selected dates, maps mouse and keyboard input to SelectRange, and
 * places appointment elements over the DateCells list. It refills DateCells through RebuildCells,
 * and RefreshLayout then positions the appointments over it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Schedule;
using C1.Win.Schedule;

internal abstract class WeekSectionBase : GroupPanelBase
{
	#region fields
	protected DayCollection VisibleDays;
	/// <summary>
	/// Dates that are currently selected.
	/// </summary>
	protected List<DateTime> SelectedDates;
	/// <summary>
	/// Origin of the grid: GetCell and GetHeader count whole weeks from this date to find a row.
	/// </summary>
	protected DateTime FirstDate;

	private C1.Framework.Style _baseStyle;
	private C1.Framework.Style _selectedStyle;
	private C1.Framework.Style _todayBorderStyle;
	private C1.Framework.Style _highlightStyle;
	private C1.Framework.Style _dayStyle;
	private C1.Framework.Style _alternateStyle;
	private C1.Framework.Style _todayCellStyle;
	/// <summary>
	/// Index of the base grid row that holds the day content; WeekGroup sets it to 1.
	/// </summary>
	private int _headerRowIndex;
	#endregion fields

	#region abstract
	/// <summary>
	/// Returns null for dates outside the grid; every caller skips such dates.
	/// </summary>
	protected abstract AppointmentGroupCell GetCell(DateTime date);
	protected abstract DateCellElement GetHeader(DateTime date);
	#endregion

	#region properties
	internal C1.Framework.Style BaseStyle
	{
		get { return _baseStyle; }
		set { _baseStyle = value; }
	}

	internal C1.Framework.Style SelectedStyle
	{
		get { return _selectedStyle; }
		set { _selectedStyle = value; }
	}

	internal C1.Framework.Style TodayBorderStyle
	{
		get { return _todayBorderStyle; }
		set { _todayBorderStyle = value; }
	}

	internal C1.Framework.Style HighlightStyle
	{
		get { return _highlightStyle; }
		set { _highlightStyle = value; }
	}

	internal C1.Framework.Style DayStyle
	{
		get { return _dayStyle; }
		set { _dayStyle = value; }
	}

	internal C1.Framework.Style AlternateStyle
	{
		get { return _alternateStyle; }
		set { _alternateStyle = value; }
	}

	internal C1.Framework.Style TodayCellStyle
	{
		get
		{
			// Built once and cached, so later changes to DayStyle or Theme.Today are not picked
			// up.
			if (_todayCellStyle == null)
			{
				_todayCellStyle = ColorPalette.TodayHeaderStyle.Clone();
				_todayCellStyle.Format = DayStyle.Format;
				var border = DayStyle.Border;
				var padding = DayStyle.Padding;
				var edges = Theme.Today.BorderEdges;
				// With per-edge theme colors, an edge whose color is empty or transparent keeps
				// the day style's border and padding, and any other edge takes the today
				// thickness.
				if (edges != null && !edges.IsEmpty)
				{
					border = new Thickness(ColorHelper.IsEmptyOrTransparent(edges.Left) ? border.Left : Theme.Today.Border.Left
						, ColorHelper.IsEmptyOrTransparent(edges.Top) ? border.Top : Theme.Today.Border.Top
						, ColorHelper.IsEmptyOrTransparent(edges.Right) ? border.Right : Theme.Today.Border.Right
						, ColorHelper.IsEmptyOrTransparent(edges.Bottom) ? border.Bottom : Theme.Today.Border.Bottom);
					padding = new Thickness(ColorHelper.IsEmptyOrTransparent(edges.Left) ? padding.Left : Theme.Today.Padding.Left
						, ColorHelper.IsEmptyOrTransparent(edges.Top) ? padding.Top : Theme.Today.Padding.Top
						, ColorHelper.IsEmptyOrTransparent(edges.Right) ? padding.Right : Theme.Today.Padding.Right
						, ColorHelper.IsEmptyOrTransparent(edges.Bottom) ? padding.Bottom : Theme.Today.Padding.Bottom);
				}
				else if (Theme.ShowTodayBorder)
				{
					border = new Thickness(
						Theme.Today.Border.Left,
						Theme.Today.Border.Top,
						Theme.Today.Border.Right,
						border.Bottom);
					padding = new Thickness(
						Theme.Today.Padding.Left,
						Theme.Today.Padding.Top,
						Theme.Today.Padding.Right,
						padding.Bottom);
				}

				_todayCellStyle.Border = border;
				_todayCellStyle.Padding = padding;
				// The hot variant gets the same border, padding and edges, so both states share
				// one geometry.
				if (_todayCellStyle.Hot != null)
				{
					_todayCellStyle.Hot.Border = _todayCellStyle.Border;
					_todayCellStyle.Hot.Padding = _todayCellStyle.Padding;
					_todayCellStyle.Hot.BorderEdges = _todayCellStyle.BorderEdges;
				}
			}
			return _todayCellStyle;
		}
	}

	internal C1.Framework.Style ResolvedStyle
	{
		get
		{
			// When the alternate background differs, a new clone with alternate colors is returned
			// on each call; otherwise the cached today style instance itself is returned.
			if (AlternateStyle.BackColor != DayStyle.BackColor)
			{
				C1.Framework.Style style = TodayCellStyle.Clone();
				style.BackColor = AlternateStyle.BackColor;
				style.ForeColor = AlternateStyle.ForeColor;
				return style;
			}
			return TodayCellStyle;
		}
	}

	internal WeekSectionBase(AppointmentPanelBase owner, DayCollection days, DateTime firstDate, int rowCount, int columnCount, ScheduleGroupItem groupItem)
		: base(owner, rowCount + 1, columnCount + 2, groupItem)
	{
		FirstDate = firstDate;
		VisibleDays = days;

		SelectedDates = new List<DateTime>();

		BaseStyle = ColorPalette.CreateCommonStyle();
		SelectedStyle = BaseStyle.Clone();
		TodayBorderStyle = BaseStyle.Clone();

		if (Theme.ShowTodayBorder)
		{
			Thickness todayBorderThickness = Theme.Today.Border;
			// Each edge is at least 1 and never thinner than the common style's; for example,
			// theme left 0 and common left 0 give 1. The top keeps the common style's value.
			int todayBorderleft = Math.Max(Math.Max(1, todayBorderThickness.Left), TodayBorderStyle.Border.Left);
			int todayBorderRight = Math.Max(Math.Max(1, todayBorderThickness.Right), TodayBorderStyle.Border.Right);
			int todayBorderBottom = Math.Max(Math.Max(1, todayBorderThickness.Bottom), TodayBorderStyle.Border.Bottom);
			TodayBorderStyle.Border = new Thickness(todayBorderleft, TodayBorderStyle.Border.Top, todayBorderRight, todayBorderBottom);
			TodayBorderStyle.BorderColor = ColorPalette.GetTodayBorderColor();
		}

		// Cloned after the today border is applied, so highlighting inherits that thickness and
		// color.
		HighlightStyle = TodayBorderStyle.Clone();

		// An empty SelectedDay color leaves the back colors of the cloned common style as they
		// are.
		if (ColorPalette.SelectedDay != Color.Empty)
		{
			SelectedStyle.BackColor = HighlightStyle.BackColor = ColorPalette.SelectedDay;
		}
		// DateCells is shared with the AppointmentPanel layer: RebuildCells fills it and
		// RefreshLayout lays appointments over it.
		DateCells = new SortedList<DateTime, TimeRangePanel>();
		LayerManager = new AppointmentPanel(DateCells, AppointmentItems);
	}

	internal int HeaderRowIndex
	{
		get { return _headerRowIndex; }
		set { _headerRowIndex = value; }
	}

	internal int RowCount
	{
		// With three rows per week, a 52-week grid reports 156.
		get { return ((ArrayList)ContentArea.Rows).Count; }
	}

	/// <summary>
	/// Returns the last valid row index 
	/// based on the y position you give.
	/// </summary>
	/// <param name="y">Y coordinate to use.
	/// This can be the offset of the scroll position.</param>
	/// <returns></returns>
	private int GetRowIndex(int y)
	{
		// Zero rows or zero contentHeight return 0, which also keeps the division below from
		// failing.
		if (((ArrayList)ContentArea.Rows).Count < 1 || ScheduleView.contentHeight == 0)
			return 0;
		// For a WeekGroup the index is rounded up to a multiple of 3, the first row of a week;
		// with contentHeight 100, y 250 gives 2, then 3. The result is clamped to the last row.
		int ret = y / ScheduleView.contentHeight;
		if (this is WeekGroup)
			while (ret % 3 != 0) ret++;
		return Math.Max(0, Math.Min(ret, ((ArrayList)ContentArea.Rows).Count - 1));
	}
	#endregion properties

	/// <summary>
	/// SelectRange adds dates in ascending order, so this is the latest selected day.
	/// </summary>
	internal override DateTime? GetLastSelectedDate()
	{
		if (SelectedDates.Count > 0)
			return SelectedDates[SelectedDates.Count - 1];
		return null;
	}

	internal override int GetRowTop(int y)
	{
		if (((ArrayList)Rows).Count <= HeaderRowIndex || ScheduleView.contentHeight == 0)
			return 0;
		return ((Element)ContentArea.Rows[GetRowIndex(y)]).Top;
	}

	internal int GetDateTop(DateTime date)
	{
		// Snapped to the first day of its week, so the result is the top of that week's first row.
		date = ScheduleView.days.GetFirstWeekDay(date);
		DateCellElement header = GetHeader(date);
		if (header == null)
			return -((Element)Rows[HeaderRowIndex]).Top;
		return header.GetParentOfType(typeof(GridRow)).Top;
	}

	internal DateTime GetFirstVisibleDate()
	{
		if (Height == 0)
			return DateTime.MinValue;
		SetDirty();
		// Scroll positions are stored negated (ScrollToDate sets -top), so the Y is negated back
		// before the row lookup.
		int rowIndex = GetRowIndex(-((C1.Framework.ScrollableControl)ScheduleView.View).ScrollPosition.Y);
		Element rowElement = ContentArea[rowIndex, 0].Element;
		if (rowElement != null && ((ArrayList)rowElement.Children).Count > 0)
		{
			// In WeekGroup cells the first child is the date header, which carries the date.
			DateCellElement cell = (DateCellElement)rowElement.Children[0];
			if (cell != null)
			{
				cell.SetDirty(true);
				return cell.Date;
			}
		}
		return DateTime.MinValue;
	}

	internal void RebuildCells()
	{
		// Dates without a cell are left out; ClearBlocks drops blocks from the previous layout
		// before the cell is reused.
		DateCells.Clear();
		foreach (DateTime date in ScheduleView.visibleDates)
		{
			AppointmentGroupCell cell = GetCell(date);
			if (cell != null)
			{
				cell.ClearBlocks();
				DateCells.Add(date, cell);
			}
		}
	}

	#region Event handlers
	public override void OnMouseDown(MouseEventArgs e)
	{
		Point pt = ScheduleView.ToContentPoint(e.Location);
		DateTime dt = ScheduleView.GetDateAt(pt);
		// Shift + click extends the selection from the current date
		if (Control.ModifierKeys == Keys.Shift)
		{
			// A click before the anchor selects from the clicked day up to the anchor, so
			// CurrentDate stays the anchor.
			if (dt >= ScheduleControl.CurrentDate)
				SelectRange(ScheduleControl.CurrentDate, dt.AddDays(1));
			else
				SelectRange(ScheduleControl.CurrentDate, dt);
		}
		// Right clicking inside the selected interval keeps the selection.
		else if ((e.Button == MouseButtons.Left) ||
				((e.Button == MouseButtons.Right)
				 && (!ScheduleControl.SelectedInterval.Contains(dt))))
		{
			// A single day as the half-open range [dt, dt+1).
			SelectRange(dt, dt.AddDays(1));
		}
		base.OnMouseDown(e);
	}

	public override void OnMouseUp(MouseEventArgs e)
	{
		// Releasing the left button on another day of the same selected group, without Shift,
		// extends the selection from CurrentDate to that day, which makes drag selection work.
		if ((e.Button == MouseButtons.Left) && (Control.ModifierKeys != Keys.Shift) && GroupItem.IsSelected)
		{
			Point pt = ScheduleView.ToContentPoint(e.Location);
			GroupPanelBase view = ScheduleView.ColumnAt(pt);
			if (view != null && view == this)
			{
				DateTime dt = ScheduleView.GetDateAt(pt);

				// DateTime.MinValue means no date lies under the point.
				if (dt != DateTime.MinValue)
				{
					if (dt >= ScheduleControl.CurrentDate)
						SelectRange(ScheduleControl.CurrentDate, dt.AddDays(1));
					else
						SelectRange(ScheduleControl.CurrentDate, dt);
				}
			}
		}
		base.OnMouseUp(e);
	}
	#endregion

	/// <summary>
	/// Selects whole days between the specified dates.
	/// </summary>
	/// <param name="from">From time.</param>
	/// <param name="to">To time.</param>
	internal void SelectRange(DateTime from, DateTime to)
	{
		// Clears the previous highlights first, so each call replaces the selection instead of
		// adding to it. The end date is exclusive.
		RefreshContent();
		DateTime smaller;
		DateTime larger;
		// Reversed input becomes [to, from+1); from D and to D-3 give D-3 up to D+1, covering four
		// days with the anchor included.
		if (to <= from)
		{
			smaller = to;
			larger = from.AddDays(1);
		}
		else
		{
			smaller = from;
			larger = to;
		}
		// Limit selection to those dates that are supported by the calendar
		if (smaller < ScheduleControl.CalendarInfo.FirstDate)
		{
			smaller = ScheduleControl.CalendarInfo.FirstDate;
			if (larger < smaller)
			{
				larger = smaller.AddDays(1);
			}
			// from and to change only when clamped; otherwise SetSelectedRange gets them in the
			// caller's order.
			from = smaller;
			to = larger;
		}
		if (larger > ScheduleControl.CalendarInfo.LastTime)
		{
			larger = ScheduleControl.CalendarInfo.LastTime;
			if (smaller >= larger)
			{
				// If clamping empties the range, one day before LastTime is still selected.
				smaller = larger.AddDays(-1);
			}
			from = smaller;
			to = larger;
		}
		for (; smaller < larger; smaller = smaller.AddDays(1))
		{
			DateCellElement header = GetHeader(smaller);
			AppointmentGroupCell cell = GetCell(smaller);
			if (cell != null)
			{
				// Only days that have a cell are recorded and highlighted; a header is marked only
				// together with its cell.
				SelectedDates.Add(smaller);
				cell.IsHighlighted = true;
				if (header != null)
					header.IsSelected = true;
			}
		}
		// If no day in the range had a cell, the control's selected range is left unchanged.
		if (SelectedDates.Count > 0)
			ScheduleControl.SetSelectedRange(from, to);
	}

	protected void MoveSelection(TimeSpan amount)
	{
		// With Shift, CurrentDate stays the anchor and FocusEnd moves by the amount.
		if ((Control.ModifierKeys & Keys.Shift) != 0)
		{
			DateTime end = ScheduleControl.CurrentDate;
			DateTime start = ScheduleControl.FocusEnd.Add(amount);
			// Landing on the anchor steps one more day in the direction of travel, so the range
			// never collapses. Moving from at or after the anchor to before it takes off one extra
			// day.
			if (start == end)
				start = start.AddDays(amount.Ticks <= 0 ? -1 : 1);
			else if (start < end && end <= ScheduleControl.FocusEnd)
				start = start.AddDays(-1);
			SelectRange(end, start);
		}
		else
		{
			// Without Shift, one day at CurrentDate plus the amount is selected.
			DateTime start = ScheduleControl.CurrentDate.Add(amount);
			SelectRange(start, start.AddDays(1));
		}
	}

	internal override void RefreshContent()
	{
		// Removing from the front until empty also clears the headers of days whose cells still
		// exist.
		while (SelectedDates.Count > 0)
		{
			DateTime dt = SelectedDates[0];
			DateCellElement header = GetHeader(dt);
			AppointmentGroupCell cell = GetCell(dt);
			if (cell != null)
			{
				cell.IsHighlighted = false;
				if (header != null)
					header.IsSelected = false;
			}
			SelectedDates.RemoveAt(0);
		}
	}

	internal override void RefreshLayout()
	{
		// Nothing is laid out while layout is suspended or before RebuildCells has found any cell.
		if (ScheduleView.IsLayoutSuspended || DateCells.Count == 0)
		{
			return;
		}

		ClearCells(false);

		// Every appointment element is added again to the layer manager after ClearCells, before
		// SlotLayout computes the horizontal slot layout that PositionAppointments reads.
		foreach (AppointmentElement item in AppointmentItems)
		{
			LayerManager.Add(item);
		}

		Dictionary<Appointment, SlotLayout> apptLayouts = new Dictionary<Appointment, SlotLayout>();
		SlotLayout.LayoutAppointments(this, LayoutMode.Horizontal, ref DateCells, ref apptLayouts);

		PositionAppointments(apptLayouts);
		UpdateNavigationButtons();
		SetDirty(true);
	}

	/// <summary>
	/// Positions appointment elements over the day cells they span.
	/// </summary>
	private void PositionAppointments(Dictionary<Appointment, SlotLayout> apptLayouts)
	{
		// A zero height means the group is not laid out yet, so positions would be meaningless.
		if (Bounds.Height == 0)
			return;

		// Don't forget to reverse left and right positions for rtl mode!
		bool is_rtl = RightToLeft;

		// Go through each appointment, and pick out the first and last layout records.
		for (int i = 0; i < AppointmentItems.Count; i++)
		{
			AppointmentElement appt = AppointmentItems[i];
			Appointment key = appt.BoundAppointment;
			if (!apptLayouts.ContainsKey(key))
				continue;

			TimeRangePanel firstLayout = null;
			TimeRangePanel lastLayout = null;
			// Takes the first unbroken run of panels that contain this element, and stops at the
			// first panel after the run that does not contain it.
			foreach (TimeRangePanel interval in apptLayouts[key])
			{
				if (interval.ContainsBlock(appt))
				{
					if (firstLayout == null)
						firstLayout = interval;
					lastLayout = interval;
				}
				else if (firstLayout != null)
					break;
			}

			if (firstLayout == null) continue;

			// In right-to-left mode the run is drawn from the last panel, so its ends are swapped.
			if (is_rtl)
			{
				TimeRangePanel tmp = firstLayout;
				firstLayout = lastLayout;
				lastLayout = tmp;
			}

			GridRow row = firstLayout.GetParentOfType(typeof(GridRow)) as GridRow;
			int left = GetLeft(firstLayout);
			// Width spans from the first panel's left to the last panel's right edge; left 10 and
			// a last panel at 110 with width 100 give width 200.
			int right = GetLeft(lastLayout) + lastLayout.Width;

			appt.Left = left;
			appt.Width = right - left;

			int unit_height = ScheduleView.appointmentHeight;

			// Compute vertical position of appointment
			appt.Top = (unit_height * appt.SortIndex);
			if (row != null)
			{
				appt.Top += row.Top + GetTop(firstLayout);
			}

			appt.Height = unit_height;
			appt.SetDirty(true);
		}
	}

	private static int GetLeft(TimeRangePanel panel)
	{
		int ret = panel.Left;
		// Panel positions are relative to their DockPanel, so the offset of that one parent is
		// added.
		DockPanel dockPanel = panel.GetParentOfType(typeof(DockPanel)) as DockPanel;
		if (dockPanel != null)
			ret += dockPanel.Left;
		return ret;
	}

	private static int GetTop(TimeRangePanel panel)
	{
		int ret = panel.Top;
		DockPanel dockPanel = panel.GetParentOfType(typeof(DockPanel)) as DockPanel;
		if (dockPanel != null)
			ret += dockPanel.Top;
		return ret;
	}
}

internal class WeekView : DateRangeView
{
	internal WeekView(ScheduleView owner, DayCollection days, DateTime startTime) : base(owner, days)
	{
		// Start dates past the calendar end are clamped to LastDate.
		if (startTime > calendarInfo.LastDate)
			startTime = calendarInfo.LastDate;
		ApplyDate(startTime.Date, false);
		ReloadAppointments(false);
	}

	protected override DateTime GetSegmentEnd(Appointment appt, DateTime offsetDate, DateTime apptEndTime)
	{
		// Position of the date within the week, 0 to 6, counted from WeekStart.
		int weekdayOffset = ((int)offsetDate.DayOfWeek - (int)calendarInfo.WeekStart + 7) % 7;
		// An end with a time of day is rounded up to the next midnight, so the partial last day
		// counts whole.
		if (apptEndTime.TimeOfDay != TimeSpan.Zero)
			apptEndTime = apptEndTime.Date.AddDays(1);
		// Offsets 0 and 2 begin a row of two single-day cells, so a segment there may cover both
		// days; elsewhere it is cut after one day. For example, four days from offset 0 end at
		// offset date plus 2.
		if (((weekdayOffset == 0) || (weekdayOffset == 2))
			&& (apptEndTime.Date.Subtract(offsetDate.Date).TotalDays >= 2))
			apptEndTime = offsetDate.Date.AddDays(2);
		else if (apptEndTime.Date != offsetDate.Date)
			apptEndTime = offsetDate.Date.AddDays(1);
		return base.GetSegmentEnd(appt, offsetDate, apptEndTime);
	}

	internal override int DateCount
	{
		get { return 7; }
	}

	internal override void SetDates(DateTime[] intervals)
	{
		// Only the first interval is used; the week around it is shown.
		NavigateTo(intervals[0], true);
	}

	internal override int GetRowHeight(MouseEventArgs e)
	{
		// Three content rows make one week.
		return contentHeight * 3;
	}

	internal override void ReloadAppointments(bool reset)
	{
		Style.BackColor = ((Control)Schedule).BackColor;
		RightToLeft = ((Control)View).RightToLeft == System.Windows.Forms.RightToLeft.Yes;
		ResetLayout();
		AlignStartDate();
		// The groups span from the first week day of the calendar's first date to the last week
		// day of its last date.
		DateTime firstDate = days.GetFirstWeekDay(calendarInfo.FirstDate);
		DateTime lastDate = days.GetLastWeekDay(calendarInfo.LastDate);
		foreach (ScheduleGroupItem g in Schedule.VisibleGroupItems)
		{
			Columns.Add(new WeekGroup(this, days, firstDate, lastDate, g));
		}

		((C1.Framework.ScrollableControl)View).ScrollSize =
			new Size(((C1.Framework.ScrollableControl)View).ScrollableRectangle.Width, ((Control)View).ClientSize.Height * (lastDate - firstDate).Days / 7);
		NavigateTo(StartDate, false);
	}

	protected override void ApplyDate(DateTime firstDate, bool animate)
	{
		// Clamped to the calendar range, then snapped to the first day of its week.
		if (firstDate > calendarInfo.LastDate)
			firstDate = calendarInfo.LastDate;
		if (firstDate < calendarInfo.FirstDate)
			firstDate = calendarInfo.FirstDate;
		StartDate = days.GetFirstWeekDay(firstDate);
	}

	protected override void MoveUp(Appointment appointment)
	{
		DateTime newDate = appointment.Start;
		// Goes back one day when the start is on the last day of the week, otherwise two days. The
		// move only happens if the new date is visible.
		if (newDate.AddDays(1).DayOfWeek == calendarInfo.WeekStart)
			newDate = newDate.AddDays(-1);
		else
			newDate = newDate.AddDays(-2);
		if (visibleDates.Contains(newDate.Date))
			appointment.Start = newDate;
	}

	protected override void MoveDown(Appointment appointment)
	{
		DateTime newDate = appointment.Start;
		// Goes forward one day when the start is two days before the next week start, otherwise
		// two days. The move only happens if the new date is visible.
		if (newDate.AddDays(2).DayOfWeek == calendarInfo.WeekStart)
			newDate = newDate.AddDays(1);
		else
			newDate = newDate.AddDays(2);
		if (visibleDates.Contains(newDate.Date))
			appointment.Start = newDate;
	}

	public override void Layout(System.Drawing.Graphics g)
	{
		if (Columns.Count == 0)
			return;
		LayoutRows(g);

		int colSpacing = GroupTabSize;
		int width = ((Control)View).ClientSize.Width;
		if (Theme.GroupTabStyle == GroupTabStyle.Office2016)
		{
			width -= 4;
		}
		// Columns share the width minus the gaps; width 600, spacing 10 and 3 columns give
		// 610/3-10 = 193.
		int colWidth = (width + colSpacing) / Columns.Count - colSpacing;
		Size labelSize = new C1.Framework.TextElement(Theme.WeekDayHeader).Measure(g, "12D");
		groupHeight = labelSize.Height + Theme.WeekDayHeader.Padding.Height + 2;
		// A third of the visible height, rounded up, so three rows, one week, fill the view.
		contentHeight =
			(int)
			Math.Ceiling(((C1.Framework.ScrollableControl)View).ScrollableRectangle.Height / 3.0);
		int rowInitialHeight = ((WeekSectionBase)Columns[0]).RowCount * contentHeight;
		if ((colWidth > 0) && (contentHeight > 0))
		{
			foreach (GroupPanelBase dayView in Columns)
			{
				// Give the left over horizontal space to the last column
				if ((width > colWidth)
					&& ((width - colWidth) < colWidth))
					colWidth = width;

				if (dayView.Width != colWidth)
					dayView.DistributeColumnWidths(colWidth, -1, 0);

				width -= (colWidth + colSpacing);
				((Element)dayView.Rows[1]).Height = rowInitialHeight;
				dayView.Layout(g);
			}
		}

		RefreshColumns();

		base.Layout(g);
	}
}

/// <summary>
/// Shows the days of each week in three rows of two cells.
/// </summary>
internal class WeekGroup : WeekSectionBase
{
	internal WeekGroup(AppointmentPanelBase owner, DayCollection days, DateTime firstDate, DateTime lastDate, ScheduleGroupItem groupItem)
		: base(owner, days, firstDate, 1, 1, groupItem)
	{
		// With no visible days the content grid is never built.
		if (VisibleDays.Count == 0)
			return;

		HeaderRowIndex = 1;

		DayStyle = ColorPalette.MonthDayHeaderStyle.Clone();
		AlternateStyle = ColorPalette.MonthDayHeaderSelectedStyle.Clone();

		// Inclusive day span divided into weeks, times three rows.
		int agendaRows = (((lastDate - firstDate).Days + 1) / 7) * 3; // 3 rows per week
		ContentArea = new UniformGridPanel(agendaRows, 2);
		LayerManager.Children.Add(ContentArea);
		this[1, 1].Element = LayerManager;

		int i = 0;
		DockPanel ce;
		// Each pass fills one week: five single-day headers, then the header built with true fills
		// the last cell and covers two days, hence the step of 2.
		while (firstDate <= lastDate)
		{
			ce = DayCellPanel.CreateHeader(this, firstDate, false, CalendarSettings.CultureInfo);
			ContentArea[i, 0].Element = ce;
			firstDate = firstDate.AddDays(1);
			ce = DayCellPanel.CreateHeader(this, firstDate, false, CalendarSettings.CultureInfo);
			ContentArea[i, 1].Element = ce;
			firstDate = firstDate.AddDays(1);

			i++;
			ce = DayCellPanel.CreateHeader(this, firstDate, false, CalendarSettings.CultureInfo);
			ContentArea[i, 0].Element = ce;
			firstDate = firstDate.AddDays(1);
			ce = DayCellPanel.CreateHeader(this, firstDate, false, CalendarSettings.CultureInfo);
			ContentArea[i, 1].Element = ce;
			firstDate = firstDate.AddDays(1);

			i++;
			ce = DayCellPanel.CreateHeader(this, firstDate, false, CalendarSettings.CultureInfo);
			ContentArea[i, 0].Element = ce;
			firstDate = firstDate.AddDays(1);
			ce = DayCellPanel.CreateHeader(this, firstDate, true, CalendarSettings.CultureInfo);
			ContentArea[i, 1].Element = ce;
			firstDate = firstDate.AddDays(2);
			i++;
		}

		RebuildCells();

		ScheduleView.Children.Add(this);
		CreateNavigationButtons();

		// If no group is selected, this one becomes selected and takes over the control's current
		// selection.
		if (ScheduleControl.SelectedGroupItem == null)
			GroupItem.IsSelected = true;
		if (GroupItem.IsSelected)
		{
			SelectRange(ScheduleControl.CurrentDate, ScheduleControl.FocusEnd);
		}
	}

	/// <summary>
	/// Returns the appointment cell for the specified date.
	/// </summary>
	/// <param name="date">The date of the requested cell.</param>
	/// <returns>AppointmentGroupCell object or null.</returns>
	protected override AppointmentGroupCell GetCell(DateTime date)
	{
		date = date.Date;
		if (date < FirstDate)
			return null;
		// Week index from FirstDate; the index's last row must exist, otherwise null is returned.
		int weeksBeforeStart = (date - FirstDate).Days / 7;
		if (weeksBeforeStart < 0 || (weeksBeforeStart * 3) + 2 >= ((ArrayList)ContentArea.Rows).Count)
		{
			return null;
		}
		int weekday = ((int)date.DayOfWeek - (int)CalendarSettings.WeekStart + 7) % 7;
		// Offsets 0 to 5 map to row weekday/2 and column weekday%2, with the cell at child 1 after
		// the header. Offset 3 in week 1 gives row 4, column 1.
		if (weekday < 6)
			return (AppointmentGroupCell)ContentArea[(weeksBeforeStart * 3) + weekday / 2 % 3, weekday % 2].Element.Children[1];
		// Offset 6 shares the last cell of its week, using child 3, whose header is child 2.
		return (AppointmentGroupCell)ContentArea[(weeksBeforeStart * 3) + 2, 1].Element.Children[3];
	}

	/// <summary>
	/// Returns the date header for the specified date.
	/// </summary>
	/// <param name="date">The date of the requested header.</param>
	/// <returns>DateCellElement object or null.</returns>
	protected override DateCellElement GetHeader(DateTime date)
	{
		date = date.Date;
		if (date < FirstDate)
			return null;
		int weeksBeforeStart = (date - FirstDate).Days / 7;
		if (weeksBeforeStart < 0 || (weeksBeforeStart * 3) + 2 >= ((ArrayList)ContentArea.Rows).Count)
		{
			return null;
		}
		int weekday = ((int)date.DayOfWeek - (int)CalendarSettings.WeekStart + 7) % 7;
		if (weekday < 6)
			return (DateCellElement)ContentArea[(weeksBeforeStart * 3) + weekday / 2 % 3, weekday % 2].Element.Children[0];
		return (DateCellElement)ContentArea[(weeksBeforeStart * 3) + 2, 1].Element.Children[2];
	}

	internal override Element GetElementAt(Point pt)
	{
		// Moves the point into content-area coordinates by removing the group, parent, header row
		// and content offsets.
		pt = new Point(pt.X - Left - ContentArea.Left,
			pt.Y - Parent.Top - ((Element)Rows[HeaderRowIndex]).Top - ContentArea.Top);

		return FindCellAt(pt);
	}

	public override void OnKeyDown(KeyEventArgs e)
	{
		TimeSpan t = TimeSpan.FromTicks(0);
		switch (e.KeyCode)
		{
			case Keys.Left:
				// Left and Right swap in right-to-left mode; Up and Down always move one day, and
				// PageUp and PageDown move one week.
				t = RightToLeft ? TimeSpan.FromDays(1) : TimeSpan.FromDays(-1);
				break;
			case Keys.Up:
				t = TimeSpan.FromDays(-1);
				break;
			case Keys.Right:
				t = RightToLeft ? TimeSpan.FromDays(-1) : TimeSpan.FromDays(1);
				break;
			case Keys.Down:
				t = TimeSpan.FromDays(1);
				break;
			case Keys.PageDown:
				t = TimeSpan.FromDays(7);
				break;
			case Keys.PageUp:
				t = TimeSpan.FromDays(-7);
				break;
		}
		// Only mapped keys are marked handled.
		if (t.Ticks != 0)
		{
			MoveSelection(t);
			e.Handled = true;
			ScheduleView.SelectDate(null);
		}
	}

	internal override void ScrollToDate(DateTime date)
	{
		int yPos = GetDateTop(date);

		((C1.Framework.ScrollableControl)ScheduleView.View).ScrollPosition = new Point(0, -yPos);
		ScheduleView.BuildItems();
	}

	/// <summary>
	/// Adds an element for the appointment to the current view.
	/// </summary>
	/// <returns>AppointmentElement object that is added to view.</returns>
	internal override AppointmentElement CreateAppointmentItem(Appointment appt, DateTime displayAsStart, DateTime displayAsEnd)
	{
		AppointmentElement ra = new AppointmentElement(
			ScheduleView,
			appt,
			true,
			true,
			Theme.ShowEndTimeWeekView,
			displayAsStart, displayAsEnd);

		// Added to AppointmentItems so the next RefreshLayout positions it.
		AppointmentItems.Add(ra);
		SetDirty(true);

		return ra;
	}
}
