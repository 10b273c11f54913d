/*
 * Shows one or more day columns for each visible group, each with an all-day header area above a
 * body of time slots, and picks its dates from a mode: a run of consecutive or working days, the
 * whole week, or the week's working days. ReloadAppointments rebuilds everything: it creates the
 * two scrollbar elements once, recomputes dates through SetDisplayedDays, then adds a time ruler
 * and one DayGroup per visible group item. Layout sizes the rows, LayoutTables splits the height
 * between header and slots and shares the width among columns, and LayoutChildren places the
 * elements for either text direction. The _vsb bar scrolls every column's all-day area, while
 * HorizontalScrollBar scrolls the slots of all columns and the ruler together. Keyboard moves and
 * drag reassignment change appointment times but keep them on visibleDates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using C1.Win.Schedule;
using C1.Schedule;
using C1.Framework;

// Represents a day view.
internal class DayView : ScrollableDayView
{
	/// <summary>
	/// Minimum all-day area height that LayoutTables uses when scrolling is enabled; it is static
	/// and writable, so a change affects every DayView.
	/// </summary>
	internal static int DefaultScrollHeight = 50;

	// Represents the modes of the days displayed in the view.
	internal enum DayViewMode
	{
		/// <summary>
		/// DateCount consecutive days, or in compact mode the nearest working days.
		/// </summary>
		Standard,
		/// <summary>
		/// Only the working days of the week containing the date.
		/// </summary>
		WorkingDays,
		/// <summary>
		/// All seven days of the week containing the date.
		/// </summary>
		Full
	}

	#region Children

	private DayViewMode _mode;
	/// <summary>
	/// When true, the all-day area gets its own measured height and the _vsb bar; both constructors
	/// copy it from view.ShowAllDayArea.
	/// </summary>
	private bool _scrollEnabled;
	private ScrollBarElement _vsb;					// scrollbar placed near the right border, above the day scrollbar

	#endregion

	#region Methods and properties

	/// <summary>
	/// -1 makes LayoutTables take the header height from the measured all-day content; any other
	/// value replaces that measurement.
	/// </summary>
	private int _verticalMaximum = -1;

	// Initializes instance of <see cref="DayView"/>.
	internal DayView(ScheduleView view, DayCollection days, DateTime date, DayViewMode mode) : base(view, days)
	{
		_scrollEnabled = view.ShowAllDayArea;
		_mode = mode;
		this.NavigateTo(date, false);
	}

	// Initializes instance of <see cref="DayView"/> with specified dates range.
	internal DayView(ScheduleView view, DayCollection days, DateTime[] dates) : base(view, days)
	{
		_verticalMaximum = -1;
		// Dates are applied before StartDate is read from dates[0], so the array must hold at
		// least one element.
		this.ApplyDateArray(dates);

		_scrollEnabled = view.ShowAllDayArea;
		_mode = DayViewMode.Standard;
		this.StartDate = dates[0];
		this.ReloadAppointments(false);
	}

	// Gets and sets the mode of the displayed days.
	internal DayViewMode Mode
	{
		get { return _mode; }
		set
		{
			if (_mode != value)
			{
				_mode = value;
				// Clearing visibleDates defeats the early return in NavigateTo, which needs a
				// non-null list, so the days are rebuilt for the new mode.
				visibleDates = null;
				NavigateTo(Schedule.CurrentDate, false);
			}
		}
	}

	internal bool ScrollEnabled
	{
		get { return _scrollEnabled; }
		set
		{
			if (_scrollEnabled != value)
			{
				_scrollEnabled = value;
				// The flag changes how the all-day area is measured and which scrollbar spans
				// what, so columns are rebuilt and the dates recomputed.
				ReloadAppointments(true);
			}
		}
	}

	/// <summary>
	/// For appointments shorter than a day, a start time later than the start of the ruler's last
	/// slot (its second-to-last boundary) is moved back to that time on the same day. For example,
	/// with boundaries ending 23:30 and 24:00, a 23:50 start becomes 23:30, so the item still lands
	/// in a visible slot.
	/// </summary>
	protected override DateTime ClampStart(Appointment e, DateTime date)
	{
		if (e.Duration.TotalHours < 24)
		{
			TimeSpan time = date.TimeOfDay;
			DateTime maxTime = ColumnHeader.Dates[ColumnHeader.Dates.Count - 2];
			if (time > maxTime.TimeOfDay)
			{
				DateTime day = date.Date;
				date = day.Add(ColumnHeader.Dates[ColumnHeader.Dates.Count - 2].TimeOfDay);
			}
		}
		return base.ClampStart(e, date);
	}

	/// <summary>
	/// Short appointments are cut at midnight of their start day and stretched to at least one
	/// TimeScale, so 23:00 to 01:00 draws as 23:00 to 00:00. Longer all-day items ending past
	/// EndBoundary, and timed multi-day items ending past the day after the last visible date, end
	/// at that day and skip the base call.
	/// </summary>
	protected override DateTime GetSegmentEnd(Appointment e, DateTime start, DateTime end)
	{
		if (e.Duration.TotalHours < 24)
		{
			if (end.Date != start.Date)
			{
				end = start.Date.AddDays(1);
			}

			if (end.Subtract(start) < calendarInfo.TimeScale)
			{
				end = start.Add(calendarInfo.TimeScale);
			}
		}
		else
		{
			if (e.AllDayEvent && end > this.EndBoundary)
			{
				return this.LastVisibleDate.AddDays(1);
			}
			else if (!e.AllDayEvent)
			{
				if (end > this.LastVisibleDate.AddDays(1))
				{
					return this.LastVisibleDate.AddDays(1);
				}
			}
		}
		return base.GetSegmentEnd(e, start, end);
	}

	internal override void BuildItems()
	{
		base.BuildItems();

		foreach (GroupPanelBase p in Columns)
		{
			// Buttons are only created here; LayoutChildren positions them later through
			// LayoutNavigationButtons.
			p.CreateNavigationButtons();
		}
	}

	internal override void SetDates(DateTime[] dates)
	{
		// Explicit dates force Standard mode, so SetDisplayedDays does not replace them with a
		// full or working week.
		_mode = DayViewMode.Standard;
		base.SetDates(dates);
	}

	internal override void NavigateTo(DateTime date, bool force)
	{
		// In the week modes, a target date already on screen keeps the current week and avoids a
		// rebuild; Standard always passes through.
		if (visibleDates != null && Mode != DayViewMode.Standard
			&& visibleDates.Contains(date.Date))
		{
			return;
		}
		base.NavigateTo(date, force);
	}

	// Arranges the elements in title day bar.
	protected override void SetDisplayedDays(DateTime date)
	{
		date = date.Date;
		// skip when out of valid schedule range
		if (date > calendarInfo.LastTime)
		{
			date = calendarInfo.LastDate;
		}

		List<DateTime> dates = new List<DateTime>();
		int dayCount = DateCount;

		if (Mode != DayViewMode.Standard)
		{
			// fill the whole week
			date = days.GetFirstWeekDay(date);
			for (int i = 0; i < 7; i++)
			{
				dates.Add(date.AddDays(i));
			}

			// skip non-working days if required
			if (!calendarInfo.NoWorkingDays && Mode == DayViewMode.WorkingDays)
			{
				// Copy of the full week, kept for the fallback below.
				List<DateTime> prevDates = new List<DateTime>(dates);
				// Walks backward so that RemoveAt does not shift indices still to be checked.
				for (int i = 6; i >= 0; i--)
				{
					if (!calendarInfo.IsWorkingDay(dates[i]))
					{
						dates.RemoveAt(i);
					}
				}
				// if no working days get picked from the given interval, fall back to the work days of the week
				if (dates.Count == 0)
				{
					// When every day fails IsWorkingDay, the filter instead keeps the days whose
					// weekday is in calendarInfo.WorkDays.
					dates = prevDates;
					for (int i = 6; i >= 0; i--)
					{
						if (!calendarInfo.WorkDays.Contains(dates[i].DayOfWeek))
						{
							dates.RemoveAt(i);
						}
					}
				}

			}
		}
		else if (IsCompact && !calendarInfo.NoWorkingDays && dayCount > 0)
		{
			// Compact mode moves the window by the same distance the date lies from the first
			// visible date, anchored on the last visible date when moving backward. For example,
			// with Mon to Fri shown and a date seven days after Monday, collection starts at the
			// next Monday and gathers five working days forward.
			int dayDifference = (int)date.Subtract(visibleDates[0]).TotalDays;		// how many days the current is stayed from first
			date = (dayDifference < 0 ? visibleDates[dayCount - 1] : visibleDates[0]).AddDays(dayDifference);
			int dayCounterDirection = dayDifference < 0 ? -1 : 1;			// search for non-working days in this direction
			for (int i = 0; i < dayCount; i++)
			{
				// find the nearest working day in this direction
				while (!calendarInfo.IsWorkingDay(date))
				{
					date = date.AddDays(dayCounterDirection);
				}
				dates.Add(date);
				date = date.AddDays(dayCounterDirection);
			}
		}
		else
		{
			int count = dayCount > 0 ? dayCount : 1;			// dates repository must not be empty even before days counted
			for (int i = 0; i < count; i++)
			{
				dates.Add(date.AddDays(i));
			}
		}

		// A backward search adds dates in descending order, so sorting restores ascending order
		// before visibleDates[0] is used as the start.
		dates.Sort();
		// The list is replaced only when the count or the first date differs; otherwise the
		// existing list is kept.
		if (dayCount != dates.Count || visibleDates[0] != dates[0])
		{
			visibleDates = dates;
		}

		StartDate = visibleDates[0];
	}

	internal override void ReloadAppointments(bool rearrange)
	{
		this.RefreshColumns();
		// Focus is noted before the columns are discarded so that it can be given to the rebuilt
		// selected column at the end.
		bool restoreFocus = !Schedule.updating && ContainsFocus;
		// Both bars are created once and reused. _vsb drives the all-day scroll through
		// OnHorizontalChanged, and HorizontalScrollBar drives the slot scroll through
		// OnVScrollBarChanged.
		if (_vsb == null)
		{
			_vsb = new ScrollBarElement(false);
			_vsb.Width = SystemInformation.VerticalScrollBarWidth;
			Children.Add(_vsb);
			_vsb.ValueChanged += new EventHandler(this.OnHorizontalChanged);
		}
		if (HorizontalScrollBar == null)
		{
			HorizontalScrollBar = new ScrollBarElement(false);
			HorizontalScrollBar.Width = SystemInformation.VerticalScrollBarWidth;
			Children.Add(HorizontalScrollBar);
			HorizontalScrollBar.ValueChanged += new EventHandler(this.OnVScrollBarChanged);
		}
		// BeginLayout styles _vsb, which is why the bars must exist before this call.
		this.BeginLayout();
		this.ResetLayout();
		if (rearrange)
		{
			this.SetDisplayedDays(StartDate);
		}
		// With no dates, no ruler or groups are added; Layout and LayoutTables also stop early in
		// that case.
		if (this.DateCount == 0)
		{
			return;
		}
		// The ruler is created first because every DayGroup is built against it.
		ColumnHeader = TimeRulerPanel.Create(this);
		Children.Add(ColumnHeader);
		foreach (ScheduleGroupItem groupItem in Schedule.VisibleGroupItems)
		{
			Columns.Add(new DayGroup(this, visibleDates, ColumnHeader, groupItem));
		}
		// The current-time text is added only when today is among the visible dates.
		if (visibleDates.Contains(DateTime.Today))
		{
			ColumnHeader.AddCurrentTimeText();
		}
		base.ReloadAppointments(rearrange);
		if (restoreFocus)
		{
			foreach (GroupPanelBase column in Columns)
			{
				if (column.GroupItem.IsSelected)
				{
					column.Focus();
					return;
				}
			}
		}
	}

	// Lays out day tables.
	private void LayoutTables(Graphics g)
	{
		if (this.DateCount == 0)
		{
			return;
		}
		// The first row of the first column sets the spacing row height used for all columns and
		// the ruler.
		int spaceRowHeight = this.Columns[0].Rows[0].Height;

		// The group title height comes from measuring sample text in the day-name style plus
		// padding and 2; without the scroll area it gets 2 more.
		Size dayNameSize = new TextElement(Theme.DayViewDayName).Measure(g, "12D");
		groupHeight = dayNameSize.Height + Theme.DayViewDayName.Padding.Height + 2;

		int maxLabelWidth = 0;
		if (_scrollEnabled)
		{
			// The all-day height starts at DefaultScrollHeight and grows to the tallest
			// MeasureAllDayHeight among the columns; maxLabelWidth holds that height.
			maxLabelWidth = DefaultScrollHeight;
			foreach (GroupPanelBase panel in this.Columns)
			{
				int labelWidth = ((DayGroup)panel).MeasureAllDayHeight(maxLabelWidth);
				if (labelWidth > maxLabelWidth)
				{
					maxLabelWidth = labelWidth;
				}
			}
		}
		else
		{
			groupHeight += 2;
		}

		int headerHeight = _verticalMaximum == -1 ? maxLabelWidth : _verticalMaximum;
		int clientHeight = View.ClientSize.Height - spaceRowHeight - groupHeight;
		// The header is capped at a third of what remains: with a client height of 600, a spacing
		// row of 20 and a group height of 24, 556 remains, so a measured 250 becomes 185 and 371
		// is left for the slots.
		if (headerHeight > clientHeight / 3)
		{
			headerHeight = clientHeight / 3;
		}
		clientHeight -= headerHeight;

		contentHeight = ColumnHeader.SlotHeight;
		int slotCount = ColumnHeader.Dates.Count - 1;
		// Slots grow to fill the view when they are too short: 371 over 24 slots gives 15, so a
		// 20-pixel SlotHeight stays at 20 and totalHeight becomes 480.
		int minSlotHeight = clientHeight / slotCount;
		if (contentHeight < minSlotHeight)
		{
			contentHeight = minSlotHeight;
		}
		int totalHeight = Math.Max(contentHeight * slotCount, clientHeight);

		if (_scrollEnabled)
		{
			// _vsb spans the area above the slots; its maximum is the hidden part of the all-day
			// content (250 - 185 = 65 above), and it is disabled when nothing is hidden.
			_vsb.Height = spaceRowHeight + groupHeight + headerHeight;
			_vsb.Maximum = maxLabelWidth - headerHeight;
			_vsb.Enabled = _vsb.Maximum > 0;
			_vsb.SmallChange = contentHeight;
			HorizontalScrollBar.Height = this.Height - _vsb.Height;
			HorizontalScrollBar.Maximum = totalHeight - HorizontalScrollBar.Height;
		}
		else
		{
			_vsb.Height = 0;
			HorizontalScrollBar.Height = this.Height;
			// Without a separate all-day bar, the slot bar spans the full height and groupHeight
			// is added to its range.
			HorizontalScrollBar.Maximum = totalHeight - HorizontalScrollBar.Height + groupHeight;
		}
		HorizontalScrollBar.SmallChange = contentHeight;
		HorizontalScrollBar.Enabled = HorizontalScrollBar.Maximum > 0;

		int spaceBetween = GroupTabSize;
		int clientWidth = View.ClientSize.Width - ColumnHeader.Width - HorizontalScrollBar.Width;
		// Width is shared among columns with GroupTabSize gaps between them: 801 pixels, 3 columns
		// and a gap of 4 give (805 / 3) - 4 = 264.
		int width = (clientWidth + spaceBetween) / Columns.Count - spaceBetween;
		if (width > 0 && contentHeight > 0)
		{
			foreach (DayGroup panel in this.Columns)
			{
				// the last panel takes the remaining pixels
				if (clientWidth > width && clientWidth - width < width)
				{
					width = clientWidth;
				}
				if (panel.Width != width)
				{
					// Column widths are redistributed only when the width actually changes.
					panel.DistributeColumnWidths(width, -1, 0);
					panel.SetContentWidth(width);
				}
				clientWidth -= width + spaceBetween;
				panel.Rows[1].Height = groupHeight;
				panel.SetAllDayHeight(headerHeight, maxLabelWidth);
				panel.ResizeRows(totalHeight);
			}
			// The ruler's top row matches the columns' spacing, title and header rows so that its
			// slots line up with theirs.
			ColumnHeader.Rows[0].Height = spaceRowHeight + groupHeight + headerHeight;
			ColumnHeader.SetSlotCount(totalHeight);
		}
	}

	/// <summary>
	/// Goes to the previous visible day: scanning from the end, the first visible date not after
	/// start minus one day is taken, jumping over any gap. For example, an appointment on Monday
	/// with Friday as the nearest earlier visible date moves by -2 from Sunday to Friday. Compact
	/// mode keeps stepping back until a visible date is reached, and the start stays unchanged when
	/// no earlier visible date exists.
	/// </summary>
	protected override void MoveBack(Appointment apt)
	{
		DateTime start = apt.Start.AddDays(-1);
		for (int i = this.DateCount - 1; i >= 0; i--)
		{
			if (visibleDates[i] <= start.Date)
			{
				if (visibleDates[i] < start.Date)
				{
					int offset = (int)(visibleDates[i] - start.Date).TotalDays;
					start = start.AddDays(offset);
				}
				if (!IsCompact || visibleDates.Contains(start.Date))
				{
					break;
				}
				start = start.AddDays(-1);
			}
		}
		if (visibleDates.Contains(start.Date))
		{
			apt.Start = start;
		}
	}

	/// <summary>
	/// Mirror of MoveBack: goes to the next visible day, jumping forward over gaps, and leaves the
	/// start unchanged if none exists.
	/// </summary>
	protected override void MoveForward(Appointment apt)
	{
		DateTime start = apt.Start.AddDays(1);
		for (int i = 0; i < this.DateCount; i++)
		{
			if (visibleDates[i] >= start.Date)
			{
				if (visibleDates[i] > start.Date)
				{
					int offset = (int)(visibleDates[i] - start.Date).TotalDays;
					start = start.AddDays(offset);
				}
				if (!IsCompact || visibleDates.Contains(start.Date))
				{
					break;
				}
				start = start.AddDays(1);
			}
		}
		if (visibleDates.Contains(start.Date))
		{
			apt.Start = start;
		}
	}

	/// <summary>
	/// All-day items move by a day; timed items shift one TimeScale earlier, and MoveDown shifts
	/// one TimeScale later.
	/// </summary>
	protected override void MoveUp(Appointment apt)
	{
		if (apt.AllDayEvent)
		{
			MoveBack(apt);
			return;
		}
		SetTimeShifted(apt, calendarInfo.TimeScale.Negate());
	}

	protected override void MoveDown(Appointment apt)
	{
		if (!apt.AllDayEvent)
		{
			SetTimeShifted(apt, calendarInfo.TimeScale);
		}
		else
		{
			MoveForward(apt);
		}
	}

	/// <summary>
	/// Both ends are shifted, but the move is kept only if the new range overlaps some visible
	/// day's ruler window, from FirstDate's time to LastDate's time. With a window of 8:00 to
	/// 18:00, a shift to 18:00 to 18:30 overlaps no day and is rejected. An accepted move also
	/// scrolls the first column to the new start.
	/// </summary>
	private void SetTimeShifted(Appointment apt, TimeSpan shift)
	{
		DateTime startTime = apt.Start.Add(shift);
		DateTime endTime = apt.End.Add(shift);

		TimeSpan overnight = ColumnHeader.LastDate.TimeOfDay;
		// A zero end time means the ruler ends at midnight, so the window runs to the end of the
		// day.
		if (overnight == TimeSpan.Zero)
		{
			overnight = TimeSpan.FromDays(1);
		}

		foreach (DateTime day in visibleDates)
		{
			if (startTime < day.Add(overnight))
			{
				if (endTime > day.Add(ColumnHeader.FirstDate.TimeOfDay))
				{
					apt.Start = startTime;
					this.Columns[0].ScrollToDate(startTime);
					return;
				}
			}
		}
	}

	// Computes the day for an appointment at a specified point.
	protected override bool TryReassign(AppointmentElement apt, Point location, DateTime date)
	{
		if (date >= this.EndBoundary)		// overnight
		{
			// Dates at or after EndBoundary are pulled one TimeScale before it, into the last
			// slot.
			DateTime tm = this.EndBoundary;
			date = tm.Add(calendarInfo.TimeScale.Negate());
		}

		// A date on the day after DateTime.MinValue keeps only its time of day and takes its day
		// from LastAcceptedStart.
		if (date.Date == DateTime.MinValue.AddDays(1))
		{
			DateTime day = apt.BoundAppointment.LastAcceptedStart.Date;
			date = day.Add(date.TimeOfDay);
		}

		bool changed = base.TryReassign(apt, location, date);

		// The state is taken after the base call and compared at the end, so the result also
		// reports changes made here.
		Appointment item = apt.BoundAppointment;
		DateTime start = item.Start;
		bool aad = item.AllDayEvent;
		TimeSpan duration = item.Duration;
		TimeSpan accepted = item.LastAcceptedDuration;
		DateTime startValue = item.DragStartValue;

		if (startValue == DateTime.MinValue)
		{
			// Without a recorded DragStartValue, the element's ViewStart serves as the drag
			// origin.
			startValue = apt.ViewStart;
		}

		// "Pull the apt into space"
		if (location.Y > GetScrollOrigin().Y)
		{
			item.AllDayEvent = false;
			if (accepted.TotalDays >= 1)
			{
				item.Duration = calendarInfo.TimeScale;
				item.Start = date;
			}
			else
			{
				item.Start = item.LastAcceptedStart.Add(date.Subtract(startValue));
			}
		}
		else if (apt.StartsInView)
		{
			// Check for "Daily Event dragged to headers" to transform it into AllDay events
			if (!apt.IsAllDay && _scrollEnabled)
			{
				item.Start = date;
				item.AllDayEvent = true;
			}
			else if (item.AllDayEvent)
			{
				item.Start = item.LastAcceptedStart.Date.Add(date.Subtract(startValue.Date));
			}
			else
			{
				item.Start = item.LastAcceptedStart.Add(date.Subtract(startValue));
			}
		}
		else
		{
			// For an item that does not start in view, holding the left button over an element not
			// in elements ends the drag and commits the edit to the column under the pointer, if
			// there is one.
			if (Control.MouseButtons == MouseButtons.Left && !elements.Contains(apt))
			{
				apt.EndDrag();

				BaseObject result = null;
				GroupPanelBase day = ColumnAt(location);
				if (day != null)
				{
					result = day.OwnerObject;
				}

				CommitEdit(apt.BoundAppointment, result);

				return false;
			}
			item.Start = item.LastAcceptedStart.Date.Add(date.Subtract(startValue.Date));
		}

		// True when the base reported a change or when the start, the all-day flag or the duration
		// differs from the values taken before the edits.
		return changed || item.Start != start || aad != item.AllDayEvent || duration != item.Duration;
	}

	internal override void BeginLayout()
	{
		base.BeginLayout();
		// Relies on _vsb, which ReloadAppointments creates before calling this.
		View.ScrollBarStyleSet.ApplyScrollBarElementStyles(_vsb, true);
	}

	// Redefines the positions of internal child elements for right-to-left and left-to-right modes.
	protected override void LayoutChildren(Graphics g)
	{
		Rectangle rc = ContentBounds;
		Point pointer = rc.Location;

		// changing scaling factor (for example, in DPI test) causes nested layouting.
		foreach (Element el in Children)
		{
			if (el.AutoSize)
			{
				el.SetFlags(Element.ElementFlags.LayoutSuspended, true);
				el.Layout(g);
			}
		}

		int SpaceBetween = GroupTabSize;
		// Right-to-left puts the stacked bars at the left, then the columns, then the ruler;
		// left-to-right reverses this. The trailing gap is removed after the last column.
		if (RightToLeft)
		{
			_vsb.Location = pointer;
			HorizontalScrollBar.Location = new Point(pointer.X, pointer.Y + _vsb.Height);

			pointer.Offset(_vsb.Width, 0);
			foreach (GroupPanelBase day in Columns)
			{
				day.Location = pointer;
				if (day.Width > 0)
				{
					pointer.Offset(day.Width + SpaceBetween, 0);
				}
			}
			pointer.Offset(-(SpaceBetween), 0);
			ColumnHeader.Location = pointer;
		}
		else
		{
			ColumnHeader.Location = pointer;
			if (ColumnHeader.Width > 0)
			{
				pointer.Offset(ColumnHeader.Width, 0);
			}

			foreach (GroupPanelBase day in Columns)
			{
				day.Location = pointer;
				if (day.Width > 0)
				{
					pointer.Offset(day.Width + SpaceBetween, 0);
				}
			}

			pointer.Offset(-(SpaceBetween), 0);
			_vsb.Location = pointer;
			HorizontalScrollBar.Location = new Point(pointer.X, pointer.Y + _vsb.Height);
		}
		((DayRulerPanel)ColumnHeader).SetMarkerLeft(ColumnHeader.Left);
		foreach (GroupPanelBase day in Columns)
		{
			((DayGroup)day).LayoutNavigationButtons();
		}
		ColumnHeader.Refresh();
		foreach (GroupPanelBase day in Columns)
		{
			day.RefreshLayout();
		}
		// Only dirty elements are laid out, in this order: ruler, then columns, each getting the
		// current ScrollOffset for its all-day area, then any other children.
		if (ColumnHeader.IsDirty)
		{
			ColumnHeader.Layout(g);
		}
		foreach (GroupPanelBase day in Columns)
		{
			if (day.IsDirty)
			{
				day.Layout(g);
				((DayGroup)day).SetAllDayScrollOffset(this.ScrollOffset);
			}
		}
		foreach (Element el in Children)
		{
			if (el.IsDirty)
			{
				el.Layout(g);
			}
		}

		this.ScrollToInitialPosition();
	}

	// Lays out the view.
	public override void Layout(Graphics g)
	{
		if (Columns.Count == 0)
		{
			return;
		}

		// The view is resized to the client area first, because LayoutTables reads ClientSize and
		// Height.
		if (!Size.Equals(View.ClientSize))
		{
			this.SizeToContent(g, false, View.ClientSize);
		}
		LayoutRows(g);
		LayoutTables(g);
		base.Layout(g);
	}

	// Returns the scroll origin of the timescale views.
	public override Point GetScrollOrigin()
	{
		// The slot area begins below the ruler's top row, which LayoutTables sizes as the spacing
		// row, the title and the all-day header.
		return new Point(0, ColumnHeader.Rows[0].Height);
	}

	#endregion

	#region Methods and properties: visual functionality

	public int ContentSize
	{
		// Negated _vsb value: a bar value of 30 gives each DayGroup a (0, -30) offset in
		// OnHorizontalChanged.
		get { return -_vsb.Value; }
		set { _vsb.Value = -value; }
	}

	// Value changed event of the upper scrollbar
	private void OnHorizontalChanged(object sender, EventArgs e)
	{
		Point offset = new Point(0, ContentSize);
		foreach (GroupPanelBase panel in this.Columns)
		{
			((DayGroup)panel).SetScrollPosition2(offset);
		}
	}

	// Value changed event of the day scrollbar
	private void OnVScrollBarChanged(object sender, EventArgs e)
	{
		// All columns and the ruler receive the same offset, so the slots stay aligned with the
		// time labels.
		Point offset = new Point(0, ScrollOffset);
		foreach (GroupPanelBase panel in this.Columns)
		{
			((DayColumnBase)panel).SetScrollPosition(offset);
		}
		ColumnHeader.SetScrollPosition(offset);
	}

	// Occurs when mouse move over control and return scroll orientation of control 
	internal override bool AutoScrollOnDrag(MouseEventArgs e)
	{
		Rectangle scrollRect = View.ScrollableRectangle;
		Rectangle newRect = scrollRect;
		
		int scrollDelta = appointmentHeight;
		// A pointer within appointmentHeight of the bottom moves the window down, one above the
		// top jumps the window to the pointer, and one within the top band moves it up. With Y =
		// 100, a height of 400 and a delta of 20, a pointer at 490 shifts Y to 120, so
		// ScrollOffset changes by -20 and the items are rebuilt.
		if (e.Y >= newRect.Bottom - scrollDelta)
		{
			newRect.Y += scrollDelta;
		}
		if (e.Y < newRect.Y)
		{
			newRect.Y = e.Y;
		}
		else if (e.Y <= newRect.Y + scrollDelta)
		{
			newRect.Y -= scrollDelta;
		}

		if (newRect != scrollRect)
		{
			int offset = scrollRect.Y - newRect.Y;
			if (offset != 0)
			{
				this.ScrollOffset = this.ScrollOffset + offset;
				BuildItems();
				return true;
			}
		}
		return false;
	}

	// Ensures that specified appointment is visible in the view.
	internal override void OnAppointmentLoaded(Appointment apt)
	{
		// handling all-day appointments
		if (apt.IsAllDayOrMultiDay)
		{
			if (_vsb.Visible)
			{
				List<AppointmentElement> found = this[apt];
				if (found.Count > 0)
				{
					DayGroup day = found[0].GetParentOfType(typeof(DayGroup)) as DayGroup;
					if (day != null)
						day.ScrollAppointmentIntoView(found[0]);
				}
			}
			return;
		}
		// handling regular appointments
		this.Columns[0].ScrollToDate(apt.Start);
	}

	#endregion
}
