/*
 * Schedule views that scroll over a run of days. ScrollableDayView keeps the list of visible dates
 * and exposes the horizontal scroll bar as a negated ScrollOffset. It also decides the first
 * scroll position after each reload. DayColumnBase is one column or row of time slots, indexed by
 * slot start time in SlotsByTime, and handles slot lookup, hit testing and scrolling to a time.
 * TimeLineView rebuilds one ScheduleGroupRow per visible group item in ReloadAppointments, sizes
 * rows and slots in Layout, and calls ScrollToInitialPosition from AlignChildren. Its horizontal
 * bar drives every row and the ruler together, while its vertical bar is kept in step with the
 * slot panel in both directions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using C1.Schedule;
using C1.Framework;
using C1.Win.Schedule;

#region internal view classes
internal abstract class ScrollableDayView : AppointmentPanelBase
{
	#region fields
	/// <summary>
	/// Time ruler shown along the slots; TimeLineView creates it with TimeRulerPanel.Create in its
	/// ReloadAppointments.
	/// </summary>
	internal TimeRulerPanel ColumnHeader;
	/// <summary>
	/// Starts from the view's WorkTimeOnly; in TimeLineView.SetDisplayedDays a compact view skips
	/// non-working days.
	/// </summary>
	private bool isCompact;
	protected ScrollBarElement HorizontalScrollBar;
	/// <summary>
	/// Set true only after ScrollToInitialPosition has applied FirstVisibleTime; from then on that
	/// fallback scroll is not repeated.
	/// </summary>
	private bool appointmentPresenterAdded;
	/// <summary>
	/// Set back to true by every ReloadAppointments so the next layout picks a start position
	/// again.
	/// </summary>
	private bool scrollToFirstAppointment = true;
	/// <summary>
	/// Grid time captured by RefreshColumns when the slot scale changes; DateTime.MinValue means
	/// nothing is pending, and it is consumed once.
	/// </summary>
	private DateTime aptTimeOnCurrenViewDG = DateTime.MinValue;
	#endregion
	#region ctor
	internal ScrollableDayView (ScheduleView viewNav, DayCollection includedDays): base(viewNav, includedDays)
	{
		((C1.Framework.ScrollableControl)viewNav).ScrollBars = System.Windows.Forms.ScrollBars.None;
		this.isCompact = viewNav.WorkTimeOnly;
	}
	/// <summary>
	/// Implementations return true when the drag caused a scroll.
	/// </summary>
	abstract internal bool AutoScrollOnDrag(MouseEventArgs e);
	protected abstract void SetDisplayedDays(DateTime date);
	#endregion
	#region internal bool IsCompact
	internal bool IsCompact
	{
		get 
		{
			return isCompact;
		}
		set
		{
			if (isCompact != value)
			{
				isCompact = value;
				// Reloads with update true so the displayed days are rebuilt under the new compact
				// setting.
				ReloadAppointments(true);
			}
		}
	}
	#endregion
	#region public int ScrollOffset
	/// <summary>
	/// Offset is the scroll bar value negated: a bar value of 120 reads as -120, and setting -120
	/// puts the bar at 120.
	/// </summary>
	public int ScrollOffset
	{
		get 
		{
			return -HorizontalScrollBar.Value; 
		}
		set
		{
			HorizontalScrollBar.Value = -value; 
		}
	}
	#endregion
	#region public Size ContentSize
	/// <summary>
	/// DayView takes the width from this panel and the height from the first column's scroll
	/// content; other views swap the two. Columns must be non-empty.
	/// </summary>
	public System.Drawing.Size ContentSize
	{
		get 
		{
			Size width = ((DayColumnBase)Columns[0]).ScrollContentSize;
			if (this is DayView)
				return new Size(ContentBounds.Width, width.Height);
			return new Size(width.Width, ContentBounds.Height);
		}
	}
	#endregion
	#region public Rectangle ContentRectangle
	public System.Drawing.Rectangle ContentRectangle
	{
		get 
		{
			Rectangle bounds = ((DayColumnBase)Columns[0]).VisibleContentBounds;
			if (this is DayView)
				return new Rectangle(bounds.X, bounds.Y, ContentBounds.Width, bounds.Height);
			return new Rectangle(bounds.X, bounds.Y, bounds.Width, ContentBounds.Height);
		}
	}
	#endregion
	#region protected void ScrollToInitialPosition()
	/// <summary>
	/// Chooses the first scroll position, in order of priority: a grid time saved across a scale
	/// change, the earliest visible timed appointment, then Settings.FirstVisibleTime, else
	/// SelectDate(null).
	/// </summary>
	protected void ScrollToInitialPosition()
	{
		// Before layout gives the first column a height, nothing is scrolled and the flags stay as
		// they are, so a later call can still do the work.
		if (Columns.Count == 0 || Columns[0].Bounds.Height <= 0)
			return;

		bool isTimeLineView = this is TimeLineView;
		if (scrollToFirstAppointment)
		{
			if (aptTimeOnCurrenViewDG != DateTime.MinValue)
			{
				// The view is scrolled to the last minute first, so the later scroll to the saved
				// time starts from the far end. The saved time is then cleared so it applies only
				// once.
				Columns[0].ScrollToDate(EndBoundary.AddMinutes(-1));
				Columns[0].ScrollToDate(aptTimeOnCurrenViewDG);
				aptTimeOnCurrenViewDG = DateTime.MinValue;
				scrollToFirstAppointment = false;
				return;
			}
			else
			{
				// While the FirstVisibleTime fallback has not run yet, the flag stays true so the
				// block below can still run.
				scrollToFirstAppointment = !appointmentPresenterAdded;
				if (Schedule.Settings.AutoScrollToFirstAppointment && elements.Count > 0)
				{
					// Elements are sorted first so the loop meets the earliest candidate before
					// the others.
					elements.Sort(AppointmentElement.CompareElements);
					foreach (AppointmentElement presenter in elements)
					{
						if (presenter.Visible)
						{
							// Timeline views accept any visible appointment; other views skip
							// all-day and multi-day ones.
							if (isTimeLineView || !presenter.BoundAppointment.IsAllDayOrMultiDay)
							{
								Columns[0].ScrollToDate(presenter.BoundAppointment.Start);
								scrollToFirstAppointment = false;
								return;
							}
						}
					}
				}
			}
		}

		// Fallback when no appointment was scrolled to and FirstVisibleTime has not been applied
		// yet.
		if (!appointmentPresenterAdded && scrollToFirstAppointment)
		{
			scrollToFirstAppointment = false;
			// A zero FirstVisibleTime skips the slot lookup and ends in SelectDate(null) instead.
			if (Schedule.Settings.FirstVisibleTime.TotalMinutes > 0)
			{
				// Bounds are relative to the first column's scroll panel; they are Rectangle.Empty
				// if no slot covers the time.
				Rectangle bounds = ((DayColumnBase)Columns[0]).GetSlotBounds(Schedule.Settings.FirstVisibleTime);
				if (isTimeLineView)
				{
					// Example: content width 2000, slot left 300 and width 50 gives offset -1650,
					// which is a bar value of 1650.
					if (RightToLeft) //set horiScrollBar to the right most position
						this.ScrollOffset = -((DayColumnBase)Columns[0]).GetContentWidth() + bounds.Left + bounds.Width;
					else
						this.ScrollOffset = -bounds.Left;
				}
				else
					this.ScrollOffset = -bounds.Top;
				appointmentPresenterAdded = true;
				return;
			}
			SelectDate(null);
		}
	}
	#endregion
	#region protected void ApplyDateArray(DateTime[] dates)
	/// <summary>
	/// Keeps only dates inside the calendar range, with their time part dropped. The dates are
	/// sorted and StartDate becomes the earliest. Duplicates are not removed.
	/// </summary>
	protected void ApplyDateArray(DateTime[] dates)
	{
		visibleDates = new List<DateTime>();
		foreach (DateTime date in dates)
		{
			DateTime dt = date.Date;
			if (dt >= calendarInfo.FirstDate && dt <= calendarInfo.LastDate)
			{
				this.visibleDates.Add(dt);
				// A DayView with sub-day slots stops collecting once DateCount reaches 14.
				if(DateCount >= 14 && SlotDuration.TotalDays < 1 && this is DayView)
					break;
			}
		}
		// When no date survives, the calendar's last date is used so that visibleDates[0] below
		// exists.
		if (DateCount == 0)
			this.visibleDates.Add(calendarInfo.LastDate);
		this.visibleDates.Sort();
		StartDate = visibleDates[0];
	}
	#endregion
	#region internal virtual void BeginLayout()
	internal virtual void BeginLayout()
	{
		View.ScrollBarStyleSet.ApplyScrollBarElementStyles(HorizontalScrollBar, true);
	}
	#endregion
	#region internal override void ReloadAppointments (bool update)
	internal override void ReloadAppointments (bool update)
	{
		base.ReloadAppointments(update);
		scrollToFirstAppointment = true;
	}
	#endregion
	#region internal override void BuildItems()
	internal override void BuildItems()
	{
		ColumnHeader.Refresh();
	}
	#endregion
	#region internal override void SetDates(DateTime[] dates)
	/// <summary>
	/// Passes update false so a derived ReloadAppointments does not recompute the dates just set
	/// here.
	/// </summary>
	internal override void SetDates(DateTime[] dates)
	{
		ApplyDateArray(dates);
		ReloadAppointments(false);
	}
	#endregion
	#region internal override void NavigateTo(DateTime dateTime, bool restoreLastState)
	/// <summary>
	/// The time part is dropped. The reload runs with update true so the displayed range is rebuilt
	/// from the new StartDate.
	/// </summary>
	internal override void NavigateTo(DateTime dateTime, bool restoreLastState)
	{
		dateTime = dateTime.Date;
		StartDate = dateTime;
		ReloadAppointments(true);
		// Reselection only happens when the new date is visible. It targets each selected group's
		// column, at that date plus the time of day of that column's first selected block, if it
		// has one.
		if (restoreLastState && visibleDates.Contains(dateTime))
		{
			foreach (DayColumnBase view in Columns)
			{
				if (view.GroupItem.IsSelected)
				{
					if (view.SelectedItems.Count > 0)
					{
						dateTime = dateTime.Add(view.SelectedItems[0].Start.TimeOfDay);
					}
					view.SelectAppointmentAt(dateTime, true);
				}
			}
		}
	}
	#endregion
	#region protected void RefreshColumns()
	/// <summary>
	/// The first column keeps the slot duration it was built with. A mismatch means the scale
	/// changed, so the time at the grid's top-left is saved for ScrollToInitialPosition. This must
	/// run before the columns are rebuilt.
	/// </summary>
	protected void RefreshColumns()
	{
		if (Columns.Count > 0)
		{
			if (!((DayColumnBase)Columns[0]).ViewTimeScale.Equals(this.SlotDuration))
			{
				if (Bounds.Height > 0)
					this.aptTimeOnCurrenViewDG = DayGridTime;
			}
		}
		Style.BackColor = Schedule.BackColor;
		RightToLeft = View.RightToLeft == System.Windows.Forms.RightToLeft.Yes;
	}
	#endregion
	#region private DateTime DayGridTime
	/// <summary>
	/// Hit-tests 5 pixels inside the top-left corner of the first column, shifted by the scroll
	/// origin. It returns that slot's start, or StartDate when no slot is found there.
	/// </summary>
	private DateTime DayGridTime
	{
		get
		{
			GroupPanelBase p = this.Columns[0];
			if (p != null)
			{
				Rectangle r = p.GetBounds(this);
				if (r.Width > 0 && r.Height > 0)
				{
					r.Offset(GetScrollOrigin());
					TimeRangePanel time = p.GetElementAt(new Point(r.Left + 5, r.Top + 5)) as TimeRangePanel;
					if (time != null)
					{
						return time.Start;
					}
				}
			}
			return StartDate;
		}
	}
	#endregion
}
/// <summary>
/// Base class for the columns of the view.
/// </summary>
internal abstract class DayColumnBase : GroupPanelBase
{
	#region fields
	/// <summary>
	/// Highlighted blocks in selection order. GetLastSelectedDate reads the last one and NavigateTo
	/// reads the first.
	/// </summary>
	internal List<AppointmentBlock> SelectedItems; 
	/// <summary>
	/// The collection containing the dates being displayed.
	/// </summary>
	protected IList<DateTime> DisplayedDates;
	protected TimeRulerPanel ScheduleGrid;
	/// <summary>
	/// Contains cached information about time slots
	/// </summary>
	protected SortedList<DateTime, TimeRangePanel> SlotsByTime;
	protected ScrollablePanel ScrollPanel;  //Panel contains time slots
	/// <summary>
	/// Host SlotDuration copied at construction; RefreshColumns compares it with the current value
	/// to detect a scale change.
	/// </summary>
	private TimeSpan timeInterval;
	#endregion
	#region abstract method
	internal abstract void SelectAppointmentAt(DateTime dateTime, bool value);
	internal abstract void HandleSlotClick(TimeRangePanel presenter, MouseButtons mouseButton);
	internal abstract void HandleSlotMouseUp(TimeRangePanel presenter, MouseButtons mouseButton);
	#endregion
	#region internal TimeSpan ViewTimeScale
	internal TimeSpan ViewTimeScale
	{
		get
		{
			return timeInterval;
		}
	}
	#endregion
	#region internal DateTime LastSlotTime
	internal DateTime LastSlotTime
	{
		get
		{
			// Latest slot start; the indexer throws when no slots exist.
			return SlotsByTime.Keys[SlotsByTime.Count - 1];
		}
	}
	#endregion
	#region ctor
	internal DayColumnBase(AppointmentPanelBase host, IList<DateTime> shownDates, TimeRulerPanel rowHeader, C1.Win.Schedule.ScheduleGroupItem groupItem, int width, int height) : base(host, width, height, groupItem)
	{
		SelectedItems = new List<AppointmentBlock>();
		SlotsByTime = new SortedList<DateTime, TimeRangePanel>();
		ScrollPanel = new ScrollablePanel();
		this.timeInterval = host.SlotDuration;
		this.ScheduleGrid = rowHeader;
		this.DisplayedDates = shownDates;
		this.Focusable = true;
		this.HitTestable = true;
		this.ShowFocusRectangle = false;
	}
	#endregion ctor
	#region event handler

	/// <summary>
	/// Hit testing runs on the whole ScheduleView. The result is null when the point is not on a
	/// slot, and it is still passed to HandleSlotClick.
	/// </summary>
	public override void OnMouseDown(MouseEventArgs e)
	{
		Point p = e.Location;
		TimeRangePanel presenter = ((Element)ScheduleView).HitTest(p) as TimeRangePanel;
		HandleSlotClick(presenter, e.Button);
		base.OnMouseDown(e);
	}

	public override void OnMouseUp(MouseEventArgs e)
	{
		// Left-button releases count only on a selected group, and only when the column under the
		// pointer is this one.
		if (e.Button == MouseButtons.Left && this.GroupItem.IsSelected)
		{
			Point p = e.Location;
			GroupPanelBase presenter = ScheduleView.ColumnAt(p);
			if (presenter != null && presenter == this)
			{
				TimeRangePanel easp = ((Element)ScheduleView).HitTest(p) as TimeRangePanel;
				HandleSlotMouseUp(easp, e.Button);
			}
		}
		base.OnMouseUp(e);
	}
	#endregion
	#region protected virtual bool IsAppointmentVisibleOnDay(Appointment appointment, DateTime dt)
	/// <summary>
	/// Determines whether the appointment is shown on the specified day.
	/// </summary>
	protected virtual bool IsAppointmentVisibleOnDay(Appointment appointment, DateTime dt)
	{
		// In day mode, an appointment is hidden on dt when it ends on dt at or before the day
		// start, or starts on dt at or after the day end. With an 8:00–18:00 day, 6:00–7:30 and
		// 18:00–19:00 are hidden.
		if (ScheduleGrid.IsDayMode)
		{
			if (CalendarSettings.StartDayTime < CalendarSettings.EndDayTime)
			{
				if ((appointment.End.Date == dt && appointment.End.TimeOfDay <= CalendarSettings.StartDayTime) ||
					(appointment.Start.Date == dt && appointment.Start.TimeOfDay >= CalendarSettings.EndDayTime))
					return false;
			}
			else
			{
				// For a day range that wraps past midnight (for example 20:00 start, 6:00 end), an
				// appointment is hidden only if it lies on dt between the two times. For example,
				// 9:00–10:00 is hidden.
				if (appointment.End.Date == dt)
				{
					if (appointment.End.TimeOfDay < CalendarSettings.StartDayTime)
					{
						if (appointment.Start.Date == dt)
						{
							if (appointment.Start.TimeOfDay >= CalendarSettings.EndDayTime)
								return false;
						}
					}
				}
			}
		}
		else
			if (!DisplayedDates.Contains(dt))
			return false;

		return true;
	}
	#endregion
	#region internal override DateTime? GetLastSelectedDate()
	internal override DateTime? GetLastSelectedDate()
	{
		if (SelectedItems.Count > 0)
			return SelectedItems[SelectedItems.Count - 1].Start;

		return null;
	}
	#endregion
	/// <summary>
	/// clear selection
	/// </summary>
	internal void ClearSelection()
	{
		// Each block is unhighlighted before it is removed from the front of the list.
		while (SelectedItems.Count > 0)
		{
			SelectedItems[0].IsHighlighted = false;
			SelectedItems.RemoveAt(0);
		}
	}
	#region internal int GetContentWidth()
	internal int GetContentWidth()
	{
		return ScrollPanel.Width;
	}
	#endregion
	#region internal Rectangle GetSlotBounds (TimeSpan valueTimeSpan)
	/// <summary>
	/// Bounds are in ScrollPanel coordinates; Rectangle.Empty is returned when no slot matches.
	/// </summary>
	internal Rectangle GetSlotBounds(TimeSpan valueTimeSpan)
	{
		TimeRangePanel timePresenter = this.FindSlotByTime(valueTimeSpan);
		if (timePresenter != null)
		{
			return timePresenter.GetBounds(ScrollPanel);
		}
		return Rectangle.Empty;
	}
	#endregion
	#region virtual internal TimeRangePanel FindSlotByTime (TimeSpan valueTimeSpan)
	/// <summary>
	/// Only the time of day is compared, so the first key in sorted order wins and the earliest
	/// displayed day is returned. With a 30-minute scale, 9:10 matches the 9:00 slot.
	/// </summary>
	internal virtual TimeRangePanel FindSlotByTime(TimeSpan valueTimeSpan)
	{
		TimeSpan timeScale = CalendarSettings.TimeScale;
		foreach (DateTime day in SlotsByTime.Keys)
		{
			TimeSpan time = day.TimeOfDay;
			if (valueTimeSpan >= time && valueTimeSpan < time.Add(timeScale))
				return SlotsByTime[day];
		}
		return null;
	}
	#endregion
	#region virtual internal TimeRangePanel FindSlotByDate(DateTime datetime)
	/// <summary>
	/// Matches the full date and time against each slot's [start, start + TimeScale) window.
	/// </summary>
	internal virtual TimeRangePanel FindSlotByDate(DateTime datetime)
	{
		TimeSpan timeScale = CalendarSettings.TimeScale;
		foreach (DateTime day in SlotsByTime.Keys)
		{
			if (datetime >= day && datetime < day.Add(timeScale))
				return SlotsByTime[day];
		}
		return null;
	}
	#endregion
	#region internal override void ScrollToDate(DateTime dateTime)
	internal override void ScrollToDate(DateTime dateTime)
	{
		// A dirty column that is hosted is laid out first, so slots exist before the search. A
		// time outside every slot leaves the scroll unchanged.
		if (IsDirty && HostControl != null)
			Layout();
		TimeSpan timeScale = CalendarSettings.TimeScale;
		foreach (DateTime time in SlotsByTime.Keys)
		{
			if (dateTime >= time && dateTime < time.Add(timeScale))
			{
				ScrollPanel.ScrollIntoView(SlotsByTime[time]);
				return;
			}
		}
	}
	#endregion
	#region internal override void ScrollToTime (TimeSpan valueTimeSpan)
	internal override void SetTimeOffset(TimeSpan valueTimeSpan)
	{
		Rectangle bounds = this.GetSlotBounds(valueTimeSpan);
		this.ScrollPanel.ScrollIntoView(bounds);
	}
	#endregion
	#region internal void SetScrollPosition (Point valueScrollPosition)
	internal void SetScrollPosition(Point valueScrollPosition)
	{
		ScrollPanel.ScrollPosition = valueScrollPosition;
	}
	#endregion
	#region public Size ScrollContentSize
	public Size ScrollContentSize
	{
		get
		{
			return ScrollPanel.ContentElement.Size;
		}
	}
	#endregion
	#region public Rectangle VisibleContentBounds
	public System.Drawing.Rectangle VisibleContentBounds
	{
		get 
		{
			return ScrollPanel.ContentBounds;
		}
	}
	#endregion
}
/// <summary>
///  Timeline view showing one row per visible group item.
/// </summary>
internal class TimeLineView : ScrollableDayView
{
	#region fields
	/// <summary>
	/// Strip below the slot panel, next to the horizontal scroll bar; it is rebuilt on every
	/// reload.
	/// </summary>
	private Element headerPresenter;
	/// <summary>
	/// Stays -1 until LayoutViewControl runs; AutoScrollOnDrag uses it as the width of the edge
	/// band.
	/// </summary>
	private int slotWidth;
	private int minTimelineSlotWidth;
	private int minDaySlotWidth;
	private TimeLineStyleEnum timelineStyle;
	/// <summary>
	/// Width at the last view reset; a later change of more than 20 pixels requests a new reset.
	/// </summary>
	private int panelWidth;
	/// <summary>
	/// When set, the next Layout reloads the appointments once and clears it.
	/// </summary>
	private bool needResetView;
	private ScrollBarElement vScroller;
	private ScrollablePanel timeSlotPresentersPanel;

	private static int workTimeLineItemMinWidth = 50;
	private static int weekTimeLineItemMinWidth = 136;
	#endregion
	#region ctor
	/// <summary>
	/// shownDates must be non-empty; StartDate is set from its first entry, which overrides the
	/// sorted value ApplyDateArray chose. The reload runs with update false to keep these dates.
	/// </summary>
	internal TimeLineView(ScheduleView parent, DayCollection includedDays, DateTime[] shownDates, TimeLineStyleEnum timelineStyle)
		: base(parent, includedDays)
	{
		slotWidth = -1;
		minTimelineSlotWidth = 50;
		minDaySlotWidth = 136;
		
		this.timelineStyle = timelineStyle;
		this.ApplyDateArray(shownDates);
		this.StartDate = shownDates[0]; 
		this.HorizontalScrollBar = new ScrollBarElement(true);
		HorizontalScrollBar.Focusable = false;

		HorizontalScrollBar.Height = SystemInformation.HorizontalScrollBarHeight;
		((ArrayList)this.Children).Add(this.HorizontalScrollBar);
		HorizontalScrollBar.ValueChanged += new EventHandler(onVHScrollBarValueChanged);

		//Add Time slots panel
		timeSlotPresentersPanel = new ScrollablePanel();
		((ArrayList)this.Children).Add(timeSlotPresentersPanel);
		timeSlotPresentersPanel.ScrollPositionChanged += new EventHandler(timeSlotPresentersPanel_ScrollPositionChanged);

		vScroller = new ScrollBarElement(false);
		vScroller.Width = SystemInformation.VerticalScrollBarWidth;
		((ArrayList)this.Children).Add(vScroller);
		vScroller.ValueChanged += new EventHandler(vScroller_ValueChanged);
		BeginLayout();

		this.ReloadAppointments(false);
	}
	#endregion
	#region internal TimeLineStyleEnum TimeLineStyle
	internal TimeLineStyleEnum TimeLineStyle
	{
		get { return timelineStyle; }
		set 
		{
			if (timelineStyle != value)
			{
				timelineStyle = value;
				ReloadAppointments(true);
			}
		}
	}
	#endregion
	#region internal override TimeSpan SlotDuration
	/// <summary>
	/// Day style uses one-day slots; other styles use the calendar's TimeScale.
	/// </summary>
	internal override TimeSpan SlotDuration
	{
		get
		{
			if (this.TimeLineStyle != TimeLineStyleEnum.Days)
				return calendarInfo.TimeScale;
			return TimeSpan.FromDays(1d);
		}
	}
	#endregion
	/// <summary>
	/// The timeline time interval covered by the minimal appointment width
	/// </summary>
	/// <returns></returns>
	private TimeSpan GetVisibleInterval ()
	{
		// Column width is at least the minimum slot width (and 46 plus ruler padding), which also
		// keeps the division below from seeing zero.
		int viewWidth = Columns.Count > 0? ((ScheduleGroupRow)Columns[0]).GetColumnWidth(): 0;
		viewWidth = Math.Max(this.GetMinTimeLineSlotWidth(46 + Theme.TimeLineRuler.Padding.Width), viewWidth);
		// Example: 20 minimum pixels, 200-pixel slots and a 60-minute scale give 6 minutes; in
		// Days style it is 20/200 of 1440, which is 144 minutes.
		return TimeSpan.FromMinutes(MinAppointmentPixels / (double)viewWidth * (this.timelineStyle == TimeLineStyleEnum.Days? TimeSpan.FromDays(1d) : calendarInfo.TimeScale).TotalMinutes);
	}
	#region internal int MinAppointmentPixels
	internal int MinAppointmentPixels
	{
		get
		{
			// A setting of -1 means use the ruler slot height; the result is never below 1.
			return Math.Max(Schedule.MinAppointmentWidth == -1 ? this.ColumnHeader.SlotHeight : Schedule.MinAppointmentWidth, 1);
		}
	}
	#endregion
	#region internal override void NavigateTo(DateTime dateTime, bool restoreLastState)
	internal override void NavigateTo(DateTime dateTime, bool restoreLastState)
	{
		needResetView = true;
		base.NavigateTo(dateTime, restoreLastState);
	}
	#endregion
	#region internal override void OnViewResized(System.Drawing.Size oldSize, System.Drawing.Size newSize)
	internal override void OnViewResized(System.Drawing.Size oldSize, System.Drawing.Size newSize)
	{
		base.OnViewResized(oldSize, newSize);
		
		// The first resize only records the width. Example: a recorded 900 followed by 925
		// triggers a reset, while 915 does not.
		if (this.panelWidth == 0)
			this.panelWidth = this.Bounds.Width;
		else if (Math.Abs(this.panelWidth - this.Bounds.Width) > 20)
		{
			this.panelWidth = this.Bounds.Width;
			this.needResetView = true;
		}
	}
	#endregion

	#region protected override DateTime ClampStart(Appointment appointment, DateTime movingStart)
	protected override DateTime ClampStart(Appointment appointment, DateTime movingStart)
	{
		//restore position if appointment moved too little
		if (movingStart < EndBoundary)
		{
			// A start inside the last visible interval is pulled back. With EndBoundary at
			// midnight and a 6-minute interval, 23:58 becomes 23:54, so the minimum width still
			// fits.
			if (movingStart > EndBoundary.Subtract(GetVisibleInterval()))
			{
				movingStart = EndBoundary.Subtract(GetVisibleInterval());
			}
		}
		return base.ClampStart(appointment, movingStart);
	}
	#endregion
	#region protected override DateTime GetSegmentEnd(Appointment appointment, DateTime valueStart, DateTime valueEnd)
	protected override DateTime GetSegmentEnd(Appointment appointment, DateTime valueStart, DateTime valueEnd)
	{
		//enforce a minimal duration if appointment resized too little
		if (valueEnd.Subtract(valueStart) < GetVisibleInterval())
		{
			valueEnd = valueStart.Add(GetVisibleInterval());
		}
		return base.GetSegmentEnd(appointment, valueStart,valueEnd);
	}
	#endregion

	#region protected override void MoveBack(Appointment appointment)
	protected override void MoveBack(Appointment appointment)
	{
		// Steps to the adjacent ruler slot, then scrolls the first row so the new start is
		// visible.
		appointment.Start = ((TimelineRulerPanel)ColumnHeader).GetAdjacentSlotTime(appointment.Start, false);
		Columns[0].ScrollToDate(appointment.Start);
	}
	#endregion

	#region protected override void MoveForward(Appointment appointment)
	protected override void MoveForward(Appointment appointment)
	{
		appointment.Start = ((TimelineRulerPanel)ColumnHeader).GetAdjacentSlotTime(appointment.Start, true);
		Columns[0].ScrollToDate(appointment.Start);
	}
	#endregion

	#region internal override void ReloadAppointments(bool update)
	internal override void ReloadAppointments (bool update)
	{
		// Runs before the columns are cleared, so RefreshColumns can still read the old grid.
		RefreshColumns();
		
		C1.Framework.Style stl = this.Theme.TimeLine;
		Style.BackColor = stl.BackColor;
		Style.BackColor2 = stl.BackColor2;
		Style.GradientMode = stl.GradientMode;
		Style.GradientCenter = stl.GradientCenter;
		Style.GradientBlend = stl.GradientBlend;
		Style.Border = new Thickness(0);
		Style.BackImage = stl.BackImage;
		
		this.minTimelineSlotWidth = Schedule.MinSlotWidth > 0? Schedule.MinSlotWidth: workTimeLineItemMinWidth;
		this.minDaySlotWidth = Schedule.MinDaySlotWidth > 0? Schedule.MinDaySlotWidth: weekTimeLineItemMinWidth;
		this.vScroller.SmallChange = this.GetMinTimeLineSlotWidth();
		this.appointmentHeight = Schedule.AppointmentHeight;
		Clear();
		Columns.Clear();
		// Removes every child except the scroll bars and the slot panel, walking backwards so
		// indexes stay valid.
		for(int i = ((ArrayList)this.Children).Count - 1; i >= 0; i--)
		{
			Element child = this.Children[i];
			if(!(child is ScrollBarElement) && child != this.timeSlotPresentersPanel)
				((ArrayList)this.Children).RemoveAt(i);
		}
		((ArrayList)((Element)this.timeSlotPresentersPanel).Children).Clear();
		
		C1.Framework.Style empty = this.Theme.TimeLine.Clone() as C1.Framework.Style;
		empty.Padding = new Thickness(0);
		empty.Border = new Thickness(0,0,0,0);
		this.headerPresenter = new C1.Framework.Element(empty);
		this.headerPresenter.Width = -1;
		this.headerPresenter.Height = SystemInformation.HorizontalScrollBarHeight;
		((ArrayList)this.Children).Insert(0, this.headerPresenter);

		// Dates are recomputed only when update is true; with no dates, the rows and ruler are not
		// rebuilt.
		if (update)
			SetDisplayedDays(StartDate);
		if (DateCount == 0)
			return;

		this.ColumnHeader = TimeRulerPanel.Create(this);
		((ArrayList)this.Children).Add(this.ColumnHeader);
		ScheduleGroupItemCollection groupItems = Schedule.VisibleGroupItems;
		// A single-column grid holds one ScheduleGroupRow per visible group item.
		C1.Framework.GridPanel contentPanel = new C1.Framework.GridPanel(groupItems.Count, 1);
		for (int i = 0; i < groupItems.Count; i++)
		{
			GroupPanelBase view = new ScheduleGroupRow(this, visibleDates, ColumnHeader, groupItems[i]);  
			Columns.Add(view);
			contentPanel[i, 0].Element = view;
		}
		timeSlotPresentersPanel.ContentElement = contentPanel;
		
		if (visibleDates.Contains(DateTime.Today))
			ColumnHeader.AddCurrentTimeText();
		// Runs last; the base call sets scrollToFirstAppointment back to true.
		base.ReloadAppointments(update);
	}
	#endregion
	#region protected override bool TryReassign(AppointmentElement presenter, Point pt, DateTime dt)
	protected override bool TryReassign(AppointmentElement presenter, Point pt, DateTime dt)
	{
		bool result = base.TryReassign(presenter, pt, dt);
		
		Appointment appt = presenter.BoundAppointment;
		DateTime start = appt.Start;
		
		DateTime startDragStart = appt.DragStartValue;
		if (startDragStart == DateTime.MinValue)
			startDragStart = presenter.ViewStart;
		// The drag is measured from the recorded drag start, or from the presenter's view start if
		// none was recorded. With one-day slots it is measured from that date's midnight, so a
		// drop on Mar 3 from a Mar 1 10:15 start moves the appointment by two days.
		TimeSpan drag = dt.Subtract(this.SlotDuration.TotalDays == 1 ? startDragStart.Date: startDragStart);
		appt.Start = appt.LastAcceptedStart.Add(drag);
		
		// Reports a change when the base reassigned the appointment or the start moved.
		return result || appt.Start != start;
	}
	#endregion
	#region internal override void BeginLayout()
	internal override void BeginLayout()
	{
		base.BeginLayout();
		View.ScrollBarStyleSet.ApplyScrollBarElementStyles(vScroller, true);
	}
	#endregion
	#region private int GetMinTimeLineSlotWidth()
	/// <summary>
	/// get min time slot width according to the time line's value.
	/// </summary>
	/// <returns></returns>
	private int GetMinTimeLineSlotWidth()
	{
		if (this.timelineStyle != TimeLineStyleEnum.Days)
			return this.minTimelineSlotWidth;
		else
			return minDaySlotWidth;
	}
	private int GetMinTimeLineSlotWidth(int minWidth)
	{
		return Math.Max(GetMinTimeLineSlotWidth(), minWidth);
	}
	#endregion
	#region protected override void SetDisplayedDays(DateTime date)
	protected override void SetDisplayedDays(DateTime date)
	{
		date = date.Date;
		// Dates past the calendar's last time are clamped to its last date; the number of shown
		// days is kept.
		if (date > calendarInfo.LastTime)
			date = calendarInfo.LastDate;
		int count = 1;
		if (DateCount > 0)
			count = DateCount;
		if (IsCompact && !calendarInfo.NoWorkingDays)
		{
			// Example: with Mon–Fri shown and date set to the next Monday, the offset is 7.
			// Counting forward from Mon+7 collects five working days. For a negative offset,
			// counting starts at the last shown day and walks backwards.
			int dayOffset = (int)date.Subtract(visibleDates[0]).TotalDays;
			DateTime origin = dayOffset < 0 ? visibleDates[count - 1] : visibleDates[0];
			date = origin.AddDays(dayOffset);
			int step = dayOffset < 0 ? -1 : 1;
			visibleDates = new List<DateTime>();
			while (DateCount < count)
			{
				while (!calendarInfo.IsWorkingDay(date))
					date = date.AddDays(step);
				visibleDates.Add(date);
				date = date.AddDays(step);
			}
		}
		else
		{
			visibleDates = new List<DateTime>();
			for (int i = 0; i < count; i++)
				visibleDates.Add(date.AddDays(i));
		}
		// A backward walk collects dates in descending order; sorting restores ascending order.
		visibleDates.Sort();
		StartDate = visibleDates[0];
	}
	#endregion
	#region private void LayoutViewControl (Graphics graphics)
	private void LayoutViewControl(Graphics graphics)
	{
		if (DateCount == 0)
			return;
		int timeSlotPresenterHeight = Height - ColumnHeader.Height - HorizontalScrollBar.Height;
		ScrollBarElement scroller = this.vScroller;
		this.timeSlotPresentersPanel.Height = scroller.Height = timeSlotPresenterHeight;

		//Adjust my child heights
		int eachRowHeight = Math.Max(timeSlotPresenterHeight / Columns.Count, 34);
		foreach (GroupPanelBase panel in Columns)
		{
			((ScheduleGroupRow)panel).SetHeight(eachRowHeight);
			//Correct the last element height so everything fits
			timeSlotPresenterHeight -= eachRowHeight;
		}
		if (timeSlotPresenterHeight > 0)
		{ 
			ScheduleGroupRow lastVC = (ScheduleGroupRow)Columns[Columns.Count - 1];
			lastVC.SetHeight(lastVC.Height + timeSlotPresenterHeight);
		}
		
		ColumnHeader.Columns[1].Width = Columns[0].Columns[1].Width + 2;
		int panelWidth = this.Width - ColumnHeader.Columns[1].Width - 10;
		if (this.vScroller.Enabled)
			panelWidth -= this.vScroller.Width;
		// A ruler with N dates gives N-1 slot columns.
		int columnCount = this.ColumnHeader.Dates.Count - 1;
		Size size;
		if (this.timelineStyle == default(TimeLineStyleEnum))
		{
			string s = DateTime.Today.ToString(C1.Win.Schedule.Utils.ParseTimeFormatIntoTimePattern(this.Theme.TimeLineRuler.Format, calendarInfo.CultureInfo));
			// The sample time text is padded to at least 3 characters before it is measured for
			// the minimum slot width.
			while(s.Length < 3)
				s += "0";
			size = new C1.Framework.TextElement(Theme.TimeLineRuler).Measure(graphics, s);
		}
		else
		{
			string s = DateTime.Today.ToString(C1.Win.Schedule.Utils.ParseTimeFormatIntoTimePattern(this.Theme.TimeLine.Format, calendarInfo.CultureInfo));
			while(s.Length < 3)
				s += "0";
			size = new C1.Framework.TextElement(Theme.TimeLine).Measure(graphics, s);
		}
		int itemMinWidth = GetMinTimeLineSlotWidth(size.Width + Theme.TimeLineRuler.Padding.Width);
		// Example: a 50-pixel minimum over 24 slots is 1200 pixels; on a 900-pixel panel,
		// slotWidth is 46 and the bar maximum is 300.
		int width = Math.Max(itemMinWidth * columnCount, panelWidth);
		this.slotWidth = (width / columnCount) - 4;
		this.HorizontalScrollBar.Width = panelWidth;
		this.HorizontalScrollBar.Maximum = width - this.HorizontalScrollBar.Width;
		this.HorizontalScrollBar.SmallChange = itemMinWidth;
		this.HorizontalScrollBar.Enabled = this.HorizontalScrollBar.Maximum > 0;
		foreach (ScheduleGroupRow rcp in Columns)
		{
			rcp.Parent.Width = rcp.Width = this.Width;
			rcp.UpdateWidths(width);
		}
		this.ColumnHeader.SetSlotCount(width);
	}
	#endregion LayoutViewControl
	#region protected override void LayoutChildren (Graphics graphics)
	/// <summary>
	/// Stacks the parts from top to bottom: the ruler, then the slot panel with the vertical bar on
	/// the right (or on the left when right-to-left), then the header strip and the horizontal bar.
	/// </summary>
	protected override void LayoutChildren(Graphics graphics)
	{
		Rectangle bounds = ContentBounds;
		Point loc = bounds.Location;
		foreach (GroupPanelBase view in Columns)
		{
			view.Layout(graphics);
			view.RefreshLayout();
		}
		foreach (Element child in (ArrayList)this.Children)
		{
			child.SetFlags(ElementFlags.IsDirty, true);
			child.Layout(graphics);
		}
		ColumnHeader.Location = loc;
		if (ColumnHeader.Height > 0)
			loc.Offset(0, ColumnHeader.Height);

		int presenterHeight = 0;
		foreach (GroupPanelBase view in Columns)
		{
			presenterHeight += view.Height;
		}
		// Vertical range is the total row height minus the visible panel height; the bar is shown
		// only when that is positive.
		this.vScroller.Maximum = presenterHeight - this.timeSlotPresentersPanel.Height;
		this.vScroller.Enabled = this.vScroller.Maximum > 0;
		if (this.vScroller.Enabled)
		{
			this.timeSlotPresentersPanel.Width = this.ColumnHeader.Width = this.Width - this.vScroller.Width;
			this.vScroller.Visible = true;
			if (RightToLeft)
			{
				vScroller.Location = loc;
				loc.Offset(vScroller.Width, 0);
			}
			else
				vScroller.Location = new Point(loc.X + this.ColumnHeader.Width, loc.Y);
		}
		else
		{
			this.timeSlotPresentersPanel.Width = this.ColumnHeader.Width = this.Width;
			this.vScroller.Visible = false;
		}
		timeSlotPresentersPanel.Location = loc;
		if (timeSlotPresentersPanel.Height > 0)
			loc.Offset(0, timeSlotPresentersPanel.Height);
		if (ColumnHeader.IsDirty)
			ColumnHeader.Layout( graphics);
		ColumnHeader.Refresh();

		headerPresenter.Location = new Point(0, loc.Y);
		headerPresenter.Width = bounds.Width;
		if (RightToLeft)
		{
			HorizontalScrollBar.Location = new Point(loc.X, loc.Y);
		}
		else
			HorizontalScrollBar.Location = new Point(loc.X + this.ColumnHeader.Columns[1].Width + 10, loc.Y);
		foreach (GroupPanelBase presenter in Columns)
		{
			if (presenter.IsDirty)
				presenter.Layout(graphics);
		}
		foreach (Element child in (ArrayList)this.Children)
		{
			if (child.IsDirty)
			{
				child.Layout(graphics);
			}
		}
	}
	#endregion LayoutChildren
	#region protected override void AlignChildren (Graphics graphics)
	protected override void AlignChildren(Graphics graphics)
	{
		// The initial scroll is applied before the children are aligned.
		this.ScrollToInitialPosition();
		base.AlignChildren(graphics);
	}
	#endregion
	#region public override void Layout(Graphics graphics)
	public override void Layout(Graphics graphics)
	{
		if (Columns.Count == 0)
			return;

		Size size = Size;
		if (!size.Equals(View.ClientSize))
			SizeToContent(graphics, false, View.ClientSize);

		// resize row headers consistently
		int columnWidth = 80;
		foreach (GroupPanelBase view in Columns)
		{
			size = view.MeasureGroupHeader(graphics);
			int w = size.Width;
			if (columnWidth < w) columnWidth = w;
		}
		foreach (GroupPanelBase view in Columns)
		{
			((ScheduleGroupRow)view).Columns[1].Width = columnWidth;
		}
		EnsureItemHeight(graphics);
		LayoutViewControl(graphics);

		base.Layout(graphics);

		foreach (GroupPanelBase view in Columns)
		{
			((ScheduleGroupRow)view).RestoreScrollPosition();
		}
		// A pending reset reloads through the base class, so the rows built here are not torn down
		// again.
		if (needResetView)
		{
			needResetView = false;
			base.ReloadAppointments(false);
		}
	}
	#endregion Layout
	#region public override Point GetScrollOrigin()
	public override Point GetScrollOrigin()
	{
		// Matches the horizontal bar's left offset: header column width plus 10.
		return new Point(this.ColumnHeader.Columns[1].Width + 10, 0);
	}
	#endregion GetScrollOrigin
	#region event handler
	/// <summary>
	/// The panel and the vertical bar mirror each other with negated values, which keeps them in
	/// step in either direction.
	/// </summary>
	void timeSlotPresentersPanel_ScrollPositionChanged(object sender, EventArgs e)
	{
		this.vScroller.Value = -this.timeSlotPresentersPanel.ScrollPosition.Y;
	}
	void vScroller_ValueChanged(object sender, EventArgs e)
	{
		this.timeSlotPresentersPanel.ScrollPosition = new Point(0, -this.vScroller.Value);
	}
	private void onVHScrollBarValueChanged(object sender, EventArgs e)
	{
		// Every row and the ruler receive the same offset, so the slots stay aligned under the
		// ruler.
		Point sp = new Point(this.ScrollOffset, 0);

		foreach (GroupPanelBase view in Columns)
		{
			((ScheduleGroupRow)view).SetScrollPosition(sp);
		}
		ColumnHeader.SetScrollPosition(sp);
	}
	internal override bool AutoScrollOnDrag(MouseEventArgs e)
	{
		Rectangle rcAvailable = ((C1.Framework.ScrollableControl)View).ScrollableRectangle;
		Rectangle rc = rcAvailable;
		// Example: with slotWidth 46 and an area from 100 to 900, a pointer at 880 gives deltaX
		// -46. The offset drops by 46, so the bar value rises by 46; near the left edge the sign
		// flips.
		if (e.X >= rc.Right - slotWidth)
			rc.X += slotWidth;
		if (e.X < rc.X)
			rc.X = e.X;
		else if (e.X <= rc.X + slotWidth)
			rc.X -= slotWidth;
		Rectangle rcAvailable2 = this.timeSlotPresentersPanel.Bounds;
		Rectangle rc2 = rcAvailable2;
		// The same rule applies vertically, with the appointment height as the edge band; near the
		// bottom, the bar value rises by that height.
		if (e.Y >= rc2.Bottom - appointmentHeight)
			rc2.Y += appointmentHeight;
		if (e.Y < rc2.Y)
			rc2.Y = e.Y;
		else if (e.Y <= rc2.Y + appointmentHeight)
			rc2.Y -= appointmentHeight;
		if ((rc != rcAvailable) || (rc2 != rcAvailable2))
		{

			int deltaY = rcAvailable2.Y - rc2.Y;
			if (deltaY != 0)
			{
				vScroller.Value -= deltaY;
			}
			int deltaX = rcAvailable.X - rc.X;
			if (deltaX != 0)
			{
				// Right-to-left layouts invert the offset direction. BuildItems then refreshes the
				// ruler.
				ScrollOffset = ScrollOffset + (RightToLeft? -deltaX: deltaX);
				this.BuildItems();
			}
			return deltaX != 0 || deltaY != 0;
		}
		return false;
	}
	#endregion
	#region internal override void OnAppointmentLoaded(Appointment appointment)
	internal override void OnAppointmentLoaded(Appointment appointment)
	{
		// Scrolls the first row horizontally to the appointment's start.
		this.Columns[0].ScrollToDate(appointment.Start);
		if (this.vScroller.Visible)
		{
			List<AppointmentElement> presenters = this[appointment];
			if (presenters.Count > 0)
			{
				// Brings the first presenter into view vertically, then sets X back to 0 because
				// horizontal scrolling is handled by the rows, not the panel.
				this.timeSlotPresentersPanel.ScrollIntoView(presenters[0]);
				this.timeSlotPresentersPanel.ScrollPosition = new Point(0, this.timeSlotPresentersPanel.ScrollPosition.Y);
			}
		}
	}
	#endregion
}

#endregion
