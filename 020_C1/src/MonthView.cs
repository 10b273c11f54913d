/*
 * Shows WeekCount rows of seven days for each visible group item, starting on a week boundary and
 * kept within the calendar's date range. ReloadAppointments recalculates rows, adds one MonthGroup
 * per group and sets the scroll size from measured header heights, and Layout shares the width
 * among groups and gives each row an equal share of the scrollable height. SetDates and ShiftDate
 * move the range through ApplyDate, which tells each group the old and new start for highlighting,
 * then reselect the current range in the selected group's panel. Setting WeekCount keeps
 * _dateCount at seven days per row.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Schedule;
using C1.Win.Schedule;
using C1.Framework;

// Represents a view that features a monthly calendar.
internal class MonthView : DateRangeView
{
	private int _rowCount;
	private WeekTabFormat _weekTabStyle;
	private int _dateCount;
	private bool _weekTabsEnabled = true;

	#region Methods and properties: visual layout

	// Initializes instance of <see cref="MonthView"/>.
	internal MonthView(ScheduleView view, DayCollection days, DateTime date) : base(view, days)
	{
		// Week tabs are initially enabled from ShowWeekends.
		this._weekTabsEnabled = view.ShowWeekends;
		this._weekTabStyle = view.WeekTabLabels;
		// Five weeks by default, possibly reduced by RecalculateRows, and anchored on the 1st of
		// the date's month.
		this.WeekCount = 5;
		this.RecalculateRows();
		this.ApplyDate(date, true);
		this.ReloadAppointments(false);
	}

	// Initializes instance of <see cref="MonthView"/> with specified dates range.
	internal MonthView(ScheduleView view, DayCollection days, DateTime date, int weeks) :
		base(view, days)
	{
		this._weekTabsEnabled = view.ShowWeekends;
		this._weekTabStyle = view.WeekTabLabels;
		// The second constructor uses the given week count and does not anchor on the 1st.
		this.WeekCount = weeks;
		this.RecalculateRows();
		this.ApplyDate(date, false);
		this.ReloadAppointments(false);
	}

	// Gets and sets the type of format for week tabs.
	internal WeekTabFormat WeekTabStyle
	{
		get { return _weekTabStyle; }
		set
		{
			if (this._weekTabStyle != value)
			{
				this._weekTabStyle = value;
				// Rebuilds only when the theme shows week tabs.
				if (Theme.ShowWeekTabs)
				{
					this.ReloadAppointments(true);
				}
			}
		}
	}

	internal bool WeekTabsEnabled
	{
		get { return _weekTabsEnabled; }
		set
		{
			if (_weekTabsEnabled != value)
			{
				_weekTabsEnabled = value;
				this.ReloadAppointments(true);
			}
		}
	}

	protected override DateTime GetSegmentEnd(Appointment apt, DateTime start, DateTime end)
	{
		// A segment is cut at the end of its start week so that it stays in one row: Thursday to
		// next Tuesday ends at the week start plus 7 days.
		if (end.Subtract(start).Days > 7 || calendarInfo.GetWeekOfYear(end) != calendarInfo.GetWeekOfYear(start))
		{
			end = calendarInfo.GetFirstWeekDay(start).AddDays(7);
		}
		return base.GetSegmentEnd(apt, start, end);
	}

	// The total number of days displayed in the <see cref="MonthView"/>.
	internal override int DateCount
	{
		get { return _dateCount; }
	}

	// Updates the month view--displaying all of the 'DateTime' elements.
	internal override void SetDates(DateTime[] dates)
	{
		// Fewer than seven dates give 0 weeks, which RecalculateRows turns into 1.
		WeekCount = dates.Length / 7;
		RecalculateRows();

		ApplyDate(dates[0], false);
		base.NavigateDays(this.DateCount - 1);

		foreach (WeekSectionBase panel in this.Columns)
		{
			if (panel.GroupItem.IsSelected)
			{
				panel.SelectRange(this.Schedule.CurrentDate, this.Schedule.FocusEnd);
				break;
			}
		}

		SetDirty();
	}

	// Forwards or backwards the month view.
	internal override void ShiftDate(int direction)
	{
		DateTime newStart = this.StartDate;
		DateTime newDate = this.Schedule.CurrentDate;

		// Months between the current date and the start; a start of Feb 26 and a date of Mar 10
		// give 1.
		int monthOffset = (newDate.Year - this.StartDate.Year) * 12 + newDate.Month - this.StartDate.Month;

		// With five rows the view moves by calendar months from the 1st found in its first week;
		// otherwise it moves by DateCount days.
		if (this._rowCount == 5)
		{
			// find the first day of five-week--1st
			for (int i = 0; i < 7; i++)
			{
				DateTime day = this.StartDate.AddDays(i);
				if (day.Day == 1)
				{
					newStart = day;
					break;
				}
			}

			newStart = newStart.AddMonths(direction);
			newDate = newDate.AddMonths(direction);
		}
		else
		{
			// find the day corresponding to the number of days
			int realStep = direction * this.DateCount;
			newStart = newStart.AddDays(realStep);
			newDate = newDate.AddDays(realStep);
		}

		// A shift that pushes the current date into a later month relative to the start clamps it
		// to the previous month's last day. With two weeks starting Jan 10 and a current date of
		// Jan 20, moving forward gives Jan 24 and Feb 3, so the date becomes Jan 31.
		if (((newDate.Year - newStart.Year) * 12 + newDate.Month - newStart.Month) > monthOffset)
		{
			newDate = new DateTime(newDate.Year, newDate.Month, 1).AddDays(-1);
		}

		// A current date beyond the day after LastVisibleDate moves the new start one week
		// earlier.
		if (newDate > this.LastVisibleDate.AddDays(1))
		{
			this.ApplyDate(newStart.AddDays(-7), false);
		}
		else
		{
			this.ApplyDate(newStart, false);
		}

		Schedule.SetSelectedRange(newDate, newDate.AddDays(1));

		foreach (WeekSectionBase panel in this.Columns)
		{
			if (panel.GroupItem.IsSelected)
			{
				panel.SelectRange(this.Schedule.CurrentDate, this.Schedule.FocusEnd);
				break;
			}
		}

		SetDirty();
	}

	// Recalculates the count of rows to comply with the schedule's date range.
	private void RecalculateRows()
	{
		// Counts whole weeks from the week containing FirstDate to the end of the week containing
		// LastDate, and lowers WeekCount when the range is shorter.
		DateTime firstMonthWeek = days.GetFirstWeekDay(calendarInfo.FirstDate);
		int weeks = (int)(days.GetLastWeekDay(calendarInfo.LastDate).AddDays(1) - firstMonthWeek).TotalDays / 7;
		if (weeks < this._rowCount)
		{
			this.WeekCount = weeks;
		}

		if (this._rowCount == 0)	// occasionally it may become a zero, see: SetDates() method
		{
			this.WeekCount = 1;
		}
	}

	// Arranges the elements in title day bar.
	protected override void ApplyDate(DateTime date, bool month)
	{
		DateTime day = date;
		DateTime oldStart = StartDate;
		if (month)						// the day counter is anchored to the 1st
		{
			date = new DateTime(date.Year, date.Month, 1);
		}

		// The week start is advanced by weeks until the original day falls within DateCount days
		// of it.
		DateTime displayingDate = days.GetFirstWeekDay(date);
		while ((day - displayingDate).TotalDays > this.DateCount - 1)
		{
			displayingDate = displayingDate.AddDays(7);
		}

		date = displayingDate;

		// A range running past the last week of the calendar shifts back by the overrun; a start
		// before FirstDate snaps to FirstDate's week.
		int diff = (date.AddDays(this.DateCount - 1) - days.GetLastWeekDay(calendarInfo.LastDate)).Days;
		if (diff > 0)
		{
			StartDate = date.AddDays(-diff);
		}
		else
		{
			if (date < calendarInfo.FirstDate)
			{
				StartDate = days.GetFirstWeekDay(calendarInfo.FirstDate);
			}
			else
			{
				StartDate = date;
			}
		}

		foreach (GroupPanelBase panel in this.Columns)
		{
			((MonthGroup)panel).HighlightDays(oldStart, StartDate);
		}
	}

	internal override void ReloadAppointments(bool rearrange)
	{
		Style.BackColor = Schedule.BackColor;
		RightToLeft = View.RightToLeft == System.Windows.Forms.RightToLeft.Yes;
		this.ResetLayout();
		this.AlignStartDate();
		this.RecalculateRows();

		foreach (ScheduleGroupItem groupItem in Schedule.VisibleGroupItems)
		{
			// Every group receives the full calendar range, from its first week start to its last
			// week end.
			this.Columns.Add(new MonthGroup(this, days, days.GetFirstWeekDay(calendarInfo.FirstDate), days.GetLastWeekDay(calendarInfo.LastDate), groupItem));
		}

		// Measure the grid width for the scheduler and size each day
		Graphics g = Graphics.FromHwnd(this.View.Handle);
		Size sz = new TextElement(Theme.MonthViewGridHeader).Measure(g, " MM");
		// The grid header counts only when GroupBy is set.
		int h = string.IsNullOrEmpty(this.Schedule.GroupBy) ? 0 : sz.Height + this.Theme.MonthViewGridHeader.Padding.Height;

		sz = new TextElement(Theme.MonthDayHeader).Measure(g, " MM");

		int rh = sz.Height + this.Theme.MonthDayHeader.Padding.Height + 2;
		// With a scrollable height of 600, h = 0, rh = 22, five rows and a RowCount of 5, this
		// gives (int)(578 / 5) * 5 = 575, and the scroll height becomes 597.
		int dayHeight = (int)(Math.Ceiling((double)View.ScrollableRectangle.Height - h - rh) / _rowCount) * ((WeekSectionBase)Columns[0]).RowCount;

		this.View.ScrollSize = new Size(View.ScrollableRectangle.Width, dayHeight + h + rh);
		// Sets the displayed day range from the aligned start.
		this.NavigateTo(StartDate, false);		// set Days range
	}

	protected override void MoveUp(Appointment apt)
	{
		// Up and Down move by one week, only onto a visible date.
		DateTime start = apt.Start.AddDays(-7);
		if (visibleDates.Contains(start.Date))
		{
			apt.Start = start;
		}
	}

	protected override void MoveDown(Appointment apt)
	{
		DateTime start = apt.Start.AddDays(7);
		if (visibleDates.Contains(start.Date))
		{
			apt.Start = start;
		}
	}

	internal override int GetRowHeight(MouseEventArgs e)
	{
		// With Shift held, a row step equals the whole scrollable height.
		if ((Control.ModifierKeys & Keys.Shift) != 0)
		{
			return GetScrollableHeight();
		}
		return contentHeight;
	}

	internal override int GetScrollableHeight()
	{
		return contentHeight * this._rowCount;
	}

	// Redefines the positions of internal child elements for right-to-left and left-to-right modes.
	public override void Layout(Graphics g)
	{
		if (this.Columns.Count == 0)
		{
			return;
		}

		this.LayoutRows(g);

		Size hdrSize = new TextElement(Theme.MonthViewGridHeader).Measure(g, " MM");
		int gridHeaderHeight = hdrSize.Height;
		Thickness hdrPadding = Theme.MonthViewGridHeader.Padding;
		int h = gridHeaderHeight + hdrPadding.Height;
		if (h > 0)
		{
			foreach (GroupPanelBase vp in this.Columns)
			{
				((MonthGroup)vp).Rows[1].Height = h;
			}
		}

		hdrSize = new TextElement(Theme.MonthDayHeader).Measure(g, " MM");
		this.groupHeight = hdrSize.Height + Theme.MonthDayHeader.Padding.Height + 2;
		int spaceNum = GroupTabSize;
		int cl = View.ClientSize.Width;
		// The Office2016 tab style reserves 4 pixels of width.
		if (Theme.GroupTabStyle == GroupTabStyle.Office2016)
		{
			cl -= 4;
		}
		int w = (cl + spaceNum) / this.Columns.Count - spaceNum;
		int y0 = this.Theme.ShowWeekTabs ? this.groupHeight + 3 : 0;
		// Each week row gets the ceiling of the scrollable height divided by the rows: 600 over 7
		// rows gives 86.
		contentHeight = (int)Math.Ceiling((double)View.ScrollableRectangle.Height / _rowCount);
		int y1 = ((WeekSectionBase)Columns[0]).RowCount * contentHeight;
		if (w > 0 && contentHeight > 0)
		{
			// set rows aligned
			foreach (MonthGroup panel in this.Columns)
			{
				// the last panel takes the remaining pixels
				if (cl > w && cl - w < w)
				{
					w = cl;
				}
				if (panel.Width != w)
				{
					panel.DistributeColumnWidths(w, 1, y0);
				}
				cl -= w + spaceNum;

				panel.Rows[2].Height = y1;
				panel.Layout(g);
			}
		}

		// Columns are refreshed before the base layout runs.
		this.RefreshColumns();

		base.Layout(g);
	}

	#endregion

	#region Methods and properties: visual functionality

	internal int WeekCount
	{
		get { return _rowCount; }
		set
		{
			this._rowCount = value;
			this._dateCount = this._rowCount * 7;
		}
	}

	internal void ScrollIntoView(Element elt)
	{
		// The element's bounds are compared with the client area below the scroll origin. If the
		// element sticks out, an offset bringing its bottom or top to the edge goes through
		// GetIndexAt, becomes the new ScrollPosition, and the items are rebuilt.
		Rectangle rcClient = View.ClientRectangle;

		Rectangle rcElt = elt.GetBounds(this);
		rcElt.Y += View.ScrollPosition.Y;

		bool fScrollRequired = true;

		Point org = GetScrollOrigin();
		if (org != Point.Empty)
		{
			rcClient.Y = org.Y;
			rcClient.Height -= org.Y;
		}
		if (rcElt.Bottom <= rcClient.Bottom && rcElt.Top >= rcClient.Top)
		{
			fScrollRequired = false;
		}

		Point pt = Point.Empty;
		if (fScrollRequired)
		{
			if (rcElt.Bottom > rcClient.Bottom)
			{
				pt.Y = -GetScrollOrigin().Y + rcClient.Bottom - rcElt.Bottom;
			}
			else if (rcElt.Top < rcClient.Top)
			{
				pt.Y = rcClient.Top - rcElt.Top;
			}
		}

		// apply scroll, if required
		if (fScrollRequired && pt != Point.Empty)
		{
			pt.Y += View.ScrollPosition.Y;
			pt.Y = -GetIndexAt(-pt.Y);
			View.ScrollPosition = new Point(0, pt.Y);
			this.BuildItems();
		}
	}
	#endregion
}
