/*
 * Hosts the schedule's active calendar panel (day, work week, week, month or timeline) inside a
 * scrolling view, and reuses or rebuilds that panel whenever ChangeView settles on a date range
 * and view type. The owning C1Schedule must be assigned through Schedule first, because that
 * caches the calendar info and day collection that later calls read. ChangeView normalizes the
 * requested dates, lets the owner cancel or alter them through the before-change event, swaps the
 * panel and then reports the new selection. Most other members forward to the current panel, and
 * the overrides route mouse, wheel, native scroll, key and drag input to the panel or the owner.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Framework.Html;
using C1.Schedule;
using C1.Win.Schedule;
using C1.Win.Schedule.UI;
using C1.Win.Shared.Themes;

internal class ScheduleView : XView
{
	#region ** fields

	/// <summary>
	/// Win32 vertical scroll message id and the standard scroll request codes carried in the low
	/// word of its WParam; SB_VERT selects the vertical bar for GetScrollPos and SetScrollPos.
	/// </summary>
	private const int WM_VSCROLL = 0x0115;
	private const int SB_VERT = 1;
	private const int SB_LINEUP = 0;
	private const int SB_LINEDOWN = 1;
	private const int SB_PAGEUP = 2;
	private const int SB_PAGEDOWN = 3;
	private const int SB_THUMBPOSITION = 4;
	private const int SB_THUMBTRACK = 5;
	private const int SB_TOP = 6;
	private const int SB_BOTTOM = 7;

	private C1Schedule m_Owner;
	/// <summary>
	/// Panel currently shown and also assigned to Element; it stays null until the first
	/// ChangeView, which is why most forwarding members test it first.
	/// </summary>
	private AppointmentPanelBase m_ViewPanel;
	private CalendarInfo calendarInfo;
	private DayCollection days;

	/// <summary>
	/// Type of the last applied view; ChangeView compares it with the request to decide whether the
	/// panel can be reused, and it can differ from the panel's class because WeekView and
	/// WorkWeekView may be backed by a DayView.
	/// </summary>
	private ScheduleViewEnum m_ViewType;
	private EditOptions m_EditOptions;
	private WeekViewStyleEnum m_WeekViewStyle;
	private TimeLineStyleEnum m_TimeLineStyle;

	#endregion

	/// <summary>
	/// Reports the panel's dates to the owner: a start-to-last-visible range when the panel keeps
	/// no explicit visibleDates list, otherwise that list as it is.
	/// </summary>
	internal void RefreshSelection()
	{
		if (m_ViewPanel == null) { return; }

		if (m_ViewPanel.visibleDates == null)
		{
			m_Owner.RaiseSelectionChanged(new SelectionChangedEventArgs(m_ViewPanel.StartDate, m_ViewPanel.LastVisibleDate));
		}
		else
		{
			m_Owner.RaiseSelectionChanged(new SelectionChangedEventArgs(m_ViewPanel.visibleDates));
		}
	}

	ScrollBarElementStyles vScrollBarElementStyles = new ScrollBarElementStyles();

	/// <summary>
	/// Previous client size, handed to the panel on resize so it can compare old and new sizes;
	/// updated after each resize.
	/// </summary>
	Size m_OldSize = new Size(0, 0);
	#region ** ctor

	internal ScheduleView()
	{
		// No panel exists after construction, so nothing is drawn until ChangeView runs.
		ShowToolTips = true;
		m_EditOptions = EditOptions.All;
		m_WeekViewStyle = WeekViewStyleEnum.Office2007;
		m_ViewType = ScheduleViewEnum.DayView;
	}
	#endregion

	#region ** overrides
	/// <summary>
	/// Raises the <see cref="Control.RightToLeftChanged"/> event.
	/// </summary>
	/// <param name="e">An <see cref="EventArgs"/> object that contains the event data.</param>
	protected override void OnRightToLeftChanged(EventArgs e)
	{
		base.OnRightToLeftChanged(e);
		// Passing true makes the panel reload its appointments with data taken again from the
		// manager, not just re-laid out.
		UpdateOnViewChanged(true);
	}
	#endregion

	#region ** internal properties and methods
	internal ScheduleTheme Theme
	{
		get { return m_Owner.Theme; }
		set
		{
			if (m_ViewPanel != null)
				m_ViewPanel.Theme = value;
			UpdateToolTip();
		}
	}
	internal C1Schedule Schedule
	{
		get { return m_Owner; }
		set 
		{ 
			// Calendar info and the day collection are cached here and read by ChangeView and
			// UpdateOnViewChanged, so the owner must be set before either runs; the storage cast
			// throws if DataStorage is not a C1ScheduleStorage.
			m_Owner = value;
			calendarInfo = m_Owner.CalendarInfo;
			days = ((C1ScheduleStorage)m_Owner.DataStorage).Days;
		}
	}
	internal EditOptions Options
	{
		get
		{
			return m_EditOptions;
		}
		set
		{
			if (m_EditOptions != value)
				m_EditOptions = value;
		}
	}
	internal bool CanDrag
	{
		get
		{
			return (m_EditOptions & EditOptions.AllowDrag) != 0;
		}
	}
	internal bool CanKeyboardDrag
	{
		get
		{
			// Keyboard dragging needs both AllowDrag and AllowKeyboardDrag; AllowKeyboardDrag
			// alone yields false.
			return CanDrag && ((m_EditOptions & EditOptions.AllowKeyboardDrag) != 0);
		}
	}
	internal CalendarInfo CalendarInformation
	{
		get { return this.calendarInfo; }
	}
	internal ScheduleViewEnum ViewType
	{
		get
		{
			return this.m_ViewType;
		}
		set
		{
			// Assigning the current value does nothing; any other value goes through ChangeView
			// with the before-change check, so a handler can cancel it.
			if (this.m_ViewType != value)
				ChangeView(null, value, true);
		}
	}

	/// <summary>
	/// Gets or sets the style of week view.
	/// </summary>
	public WeekViewStyleEnum WeekStyle
	{
		get
		{
			return this.m_WeekViewStyle;
		}
		set
		{
			this.m_WeekViewStyle = value;
			if (this.ViewType == ScheduleViewEnum.WeekView)
			{
				// Resetting the recorded type keeps ChangeView from taking its reuse branch for
				// WeekView, so a new panel is built in the new style.
				this.m_ViewType = ScheduleViewEnum.DayView;
				ChangeView(null, ScheduleViewEnum.WeekView, true);
			}
		}
	}

	/// <summary>
	/// Gets or sets whether to display TimeLineView's time slots as a time intervals(1:00-2:00) or as a single time (1:00, 1:30, etc).
	/// </summary>
	public TimeLineStyleEnum TimeLineStyle
	{
		get
		{
			return this.m_TimeLineStyle;
		}
		set
		{
			// The style is always stored; outside a timeline it is used later when ChangeView
			// picks timeline dates or builds a TimeLineView.
			this.m_TimeLineStyle = value;
			if (this.ViewType == ScheduleViewEnum.TimeLineView)
			{
				TimeLineView vp = m_ViewPanel as TimeLineView;
				if (vp != null) vp.TimeLineStyle = value;
			}
		}
	}
	internal bool HasScrollableView
	{
		get
		{
			return m_ViewPanel is ScrollableDayView;
		}
	}
	internal bool HasNoView
	{
		get
		{
			return m_ViewPanel == null;
		}
	}
	internal bool WorkTimeOnly
	{
		get { return m_Owner.ShowWorkTimeOnly; }
		// The getter reads the owner's setting while the setter only pushes the value into a
		// DayView or TimeLineView panel; other panels ignore it.
		set
		{
			DayView dayview = m_ViewPanel as DayView;
			if (dayview != null)
				dayview.IsCompact = value;
			else
			{
				TimeLineView timelinview = m_ViewPanel as TimeLineView;
				if (timelinview != null)
					timelinview.IsCompact = value;
			}
		}
	}

	internal bool ShowAllDayArea
	{
		get
		{
			return m_Owner.ShowAllDayArea;
		}
		set
		{
			DayView view = m_ViewPanel as DayView;
			if (view != null)
				view.ScrollEnabled = value;
		}
	}

	/// <summary>
	/// Gets or sets whether Saturday and Sunday should be drawn in MonthView.
	/// </summary>
	internal bool ShowWeekends
	{
		get
		{
			return this.m_Owner.ShowWeekends;
		}
		set
		{
			MonthView vp = m_ViewPanel as MonthView;
			if (vp != null)
				vp.WeekTabsEnabled = value;
		}
	}

	internal WeekTabFormat WeekTabLabels
	{
		get 
		{
			return this.m_Owner.WeekTabFormat;
		}
		set
		{
			MonthView vp = m_ViewPanel as MonthView;
			if (vp != null)
				vp.WeekTabStyle = value;
		}
	}

	internal ScrollBarElementStyles ScrollBarStyleSet
	{
		get
		{
			return this.vScrollBarElementStyles;
		}
		set
		{
			this.vScrollBarElementStyles = value;
		}
	}

	internal bool IsCurrentView(AppointmentPanelBase vp)
	{
		return m_ViewPanel == vp;
	}
	/// <summary>
	/// Each of these wrappers forwards one call to the current panel and does nothing while no
	/// panel exists.
	/// </summary>
	internal void SelectAppointment(Appointment item)
	{
		if (this.m_ViewPanel != null)
			this.m_ViewPanel.ReleaseItems(item);
	}
	internal void EditAppointment(Appointment item)
	{
		if (this.m_ViewPanel != null)
			this.m_ViewPanel.ActivateItem(item);
	}
	internal void BeginEdit()
	{
		if (this.m_ViewPanel != null)
			this.m_ViewPanel.RefreshSelectedAppointments();
	}
	internal void CancelEdit()
	{
		if (this.m_ViewPanel != null)
			this.m_ViewPanel.UpdateColumns();
	}
	internal void DeleteAppointments()
	{
		if (this.m_ViewPanel != null)
			this.m_ViewPanel.RefreshColumns();
	}
	internal void ClearSelection()
	{
		if (this.m_ViewPanel != null)
			this.m_ViewPanel.DeselectAll();
	}
	internal void MoveAppointmentTo(AppointmentElement element, Appointment item)
	{
		if (this.m_ViewPanel != null)
			this.m_ViewPanel.FocusItem(element, item);
	}
	internal void ActivateAppointment(Appointment item)
	{
		if (this.m_ViewPanel != null)
			this.m_ViewPanel.RemoveAppointment(item);
	}
	internal void ShowAppointment(Appointment item)
	{
		if (this.m_ViewPanel != null)
			this.m_ViewPanel.AddAppointment(item);
	}
	internal void RefreshAppointment(Appointment item)
	{
		if (this.m_ViewPanel != null)
			this.m_ViewPanel.RefreshAppointmentItems(item);
	}

	internal DateTime GetDateAt(Point p)
	{
		if (this.m_ViewPanel == null)
		{
			// MinValue stands for "no date here"; CheckDragEvent relies on the same value from the
			// owner to reject a drop point.
			return DateTime.MinValue;
		}
		return this.m_ViewPanel.GetDateAt(p);
	}

	/// <summary>
	/// Return BaseObject which lies under the mouse cursor (x,y) or null.
	/// </summary>
	/// <param name="p">Screen mouse position.</param>
	internal BaseObject GetObjectAt(Point p)
	{
		if (this.m_ViewPanel != null)
		{
			// The screen point is turned into client coordinates, then into the panel's content
			// coordinates, before the column lookup; the column's owner object is returned.
			GroupPanelBase column = m_ViewPanel.ColumnAt(m_ViewPanel.ToContentPoint(this.PointToClient(p)));
			if (column != null)
			{
				return column.OwnerObject;
			}
		}
		return null;
	}

	internal GroupPanelBase HitTestItem(Point p)
	{
		return this.m_ViewPanel.ColumnAt(this.m_ViewPanel.ToContentPoint(this.PointToClient(p)));
	}
	internal bool IsElementVisible(Element elt)
	{
		Rectangle r = this.ScrollableRectangle;
		// ScrollPosition.Y is negative when scrolled, so with a scroll position of 120 (Y = -120)
		// the rectangle moves down by 120 into content coordinates before the intersection test.
		r.Offset(0, -this.ScrollPosition.Y);
		return elt.GetBounds(this.m_ViewPanel).IntersectsWith(r);
	}

	#endregion

	#region ** public properties and methods

	internal void ChangeView(DateTime[] dates, ScheduleViewEnum? view, bool withCheck)
	{
		#region init datelist
		// With no dates given, a switch from a DayView to the timeline keeps the day view's
		// visible dates, a day-style timeline takes seven days from the current date, and anything
		// else shows only the current date.
		List<DateTime> datelist = new List<DateTime>();
		if (dates != null)
			datelist.AddRange(dates);

		if (datelist.Count == 0)
		{
			if (view == ScheduleViewEnum.TimeLineView && m_ViewPanel is DayView)
			{
				foreach (DateTime dt in ((DayView)m_ViewPanel).visibleDates)
				{
					datelist.Add(dt);
				}
			}
			else if (view == ScheduleViewEnum.TimeLineView && m_TimeLineStyle == TimeLineStyleEnum.Days)
			{
				for (int i = 0; i < 7; i++)
				{
					datelist.Add(this.m_Owner.CurrentDate.Date.AddDays(i));
				}
			}
			else
			{
				datelist.Add(this.m_Owner.CurrentDate.Date);
			}
		}
		#endregion
		#region identify displayrange (dates)
		datelist.Sort();
		int datecount = datelist.Count;
		DayOfWeek weekstart = calendarInfo.WeekStart;
		DateTime firstdate = calendarInfo.FirstDate;
		DateTime firstday = this.days.GetFirstWeekDay(firstdate);
		DateTime lastdate = calendarInfo.LastTime;
		DateTime fromdate = datelist[0];
		DateTime todate = datelist[datecount - 1];
		// Inclusive span in days between the first and last date; it equals datecount only when
		// the dates are consecutive without gaps.
		int tot = datecount <= 0 ? 1 : todate.Subtract(fromdate).Days + 1;

		// With no requested view, a day-style timeline stays a timeline whatever dates arrive.
		if (!view.HasValue && 
			((m_ViewType == ScheduleViewEnum.TimeLineView && m_TimeLineStyle == TimeLineStyleEnum.Days)))
		{
			view = ScheduleViewEnum.TimeLineView;
		}
		// Change the view type if required.
		else if (!view.HasValue)
		{
			// Change the view type to MonthView if the input dates is bigger than 2 weeks.
			if (datecount > 14 && tot == datecount)
			{
				// For example, 21 consecutive dates give datecount 21 and tot 21; the same count
				// with gaps makes tot larger and falls through.
				view = ScheduleViewEnum.MonthView;
			}
			else if (m_ViewType == ScheduleViewEnum.TimeLineView)
			{
				// TimeLine View don't need to change.
				view = ScheduleViewEnum.TimeLineView;
			}
			// Change the view type to Calendar View if the input dates are started at
			// the first day of the week and number of dates are a multiplication of 7.
			else if (fromdate.DayOfWeek == weekstart && datecount == tot && tot % 7 == 0)
			{
				// More than 14 consecutive dates were handled above, so only 7 or 14 reach here: 7
				// gives WeekView and 14 gives MonthView.
				if (tot == 7)
				{
					view = ScheduleViewEnum.WeekView;
				}
				else
				{
					view = ScheduleViewEnum.MonthView;
				}
			}
			// Change the view to the Day View.
			else
			{
				view = ScheduleViewEnum.DayView;
				// Change the view type to WorkWeek View if the input the datelist is consistent
				// with the workdays.
				if (datecount == tot && tot == this.calendarInfo.WorkDays.Count)
				{
					// For instance, with five working days configured, five consecutive working
					// dates give WorkWeekView, while one non-working date among them falls back to
					// DayView.
					view = ScheduleViewEnum.WorkWeekView;
					foreach (DateTime dt in datelist)
					{
						if (!calendarInfo.IsWorkingDay(dt))
						{
							view = ScheduleViewEnum.DayView;
							break;
						}
					}
				}
			}
		}
		#region MonthView and WeekView
		bool isweekmonth = view == ScheduleViewEnum.MonthView || view == ScheduleViewEnum.WeekView;
		if (isweekmonth)
		{
			// Week and month ranges start on the week's first day and are widened to whole weeks;
			// one date in MonthView gives 35 days, and a 10-day span gives remain 3 and four added
			// days, 14 in all.
			fromdate = this.days.GetFirstWeekDay(fromdate);
			if (datecount == 1 && view == ScheduleViewEnum.MonthView)
			{
				todate = fromdate.AddDays(34);
			}
			tot = todate.Subtract(fromdate).Days + 1;
			int remain = tot % 7;
			if (remain != 0)
				todate = todate.AddDays(7 - remain);
			datecount = (todate - fromdate).Days + 1;
		}
		#endregion
		if (todate > lastdate)
		{
			// If the last date is bigger than the date supported by the calendar, move the first date ahead.
			if (isweekmonth)
			{
				// Past the calendar's end, a week or month range ends on the day before the week
				// that follows lastdate, and the start is moved back so the day count is kept.
				todate = lastdate.DayOfWeek == weekstart ? lastdate.AddDays(-1) : this.days.GetFirstWeekDay(lastdate.AddDays(7)).AddDays(-1);
				fromdate = todate.AddDays(-datecount + 1);
			}
			else
			{
				// Other views shift both ends back by the overshoot, keeping the span; two days
				// over gives dif -2.
				int dif = (lastdate - todate).Days;
				fromdate = fromdate.AddDays(dif);
				todate = todate.AddDays(dif);
			}
		}

		if (fromdate < firstdate)
		{
			// Before the calendar's start, week and month ranges restart at the first week day and
			// keep their length if it fits; other views only move the start, shortening the range.
			if (isweekmonth)
			{
				fromdate = firstday;
				DateTime dt = fromdate.AddDays(datecount - 1);
				if (dt < lastdate)
					todate = dt;
			}
			else
			{
				fromdate = firstdate;
			}
		}

		// A single date makes both ends equal, so todate moves one day on; the rebuild below still
		// keeps just that date because the non-week path shifts only the given dates.
		if (fromdate >= todate)
		{
			todate = fromdate.AddDays(1);
		}

		// The list is rebuilt only when count or either end changed: week and month views take
		// every day in the range, other views shift each original date by the same offset and drop
		// those past todate.
		if (datelist.Count != datecount || datelist[0] != fromdate || datelist[datecount - 1] != todate)
		{
			List<DateTime> newlist = new List<DateTime>();
			if (isweekmonth)
			{
				for (; fromdate <= todate; fromdate = fromdate.AddDays(1))
				{
					newlist.Add(fromdate);
				}
			}
			else
			{
				int diff = (fromdate - datelist[0]).Days;
				foreach (DateTime dt in datelist)
				{
					DateTime realdate = dt.AddDays(diff);
					if (realdate <= todate)
					{
						newlist.Add(realdate);
					}
				}
			}
			datelist = newlist;
		}
		#endregion
		DateTime[] ds = new DateTime[datelist.Count];
		datelist.CopyTo(ds, 0);
		//create BeforeViewChangeEventArgs.
		BeforeViewChangeEventArgs args = new BeforeViewChangeEventArgs();
		args.Dates = ds;
		args.ViewType = view.Value;
		// Without the check the change cannot be cancelled; with it, a handler may cancel or
		// replace the dates and view type, which are read back from args below.
		if (withCheck)
		{
			//call OnBeforeViewChange.
			m_Owner.RaiseBeforeViewChange(args);
			if (args.Cancel) return;
		}
		// A handler that clears the dates gets the current date in their place.
		if (args.Dates == null || args.Dates.Length <= 0)
		{
			args.Dates = new DateTime[] { this.m_Owner.CurrentDate.Date };
		}
		ds = args.Dates;
		// A panel of the matching kind is reused with new dates; otherwise Element is cleared, a
		// new panel is built and attached as Element.
		switch (args.ViewType)
		{
			case ScheduleViewEnum.DayView:
				// The class test, not m_ViewType, decides reuse here, so a DayView that backed a
				// week or work week view is reused for the day view.
				if (this.m_ViewPanel is DayView)
				{
					this.m_ViewPanel.SetDates(ds);
				}
				else
				{
					this.m_ViewType = ScheduleViewEnum.DayView;
					this.Element = null;
					this.m_ViewPanel = new DayView(this, days, ds);
					this.Element = this.m_ViewPanel;
				}
				break;
			case ScheduleViewEnum.TimeLineView:
				if (this.m_ViewPanel is TimeLineView)
				{
					this.m_ViewPanel.SetDates(ds);
				}
				else
				{
					this.m_ViewType = ScheduleViewEnum.TimeLineView;
					this.Element = null;
					this.m_ViewPanel = new TimeLineView(this, days, ds, this.TimeLineStyle);
					this.Element = this.m_ViewPanel;
				}
				break;
			case ScheduleViewEnum.MonthView:
				tot = ds[ds.Length - 1].Subtract(ds[0]).Days + 1;
				if (this.m_ViewType == ScheduleViewEnum.MonthView)
				{
					// An existing month panel takes the dates directly only when they form whole
					// weeks from the week start; otherwise it navigates to the first date.
					if (ds[0].DayOfWeek == weekstart && ds.Length == tot && tot % 7 == 0)
					{
						this.m_ViewPanel.SetDates(ds);
					}
					else
					{
						this.m_ViewPanel.NavigateTo(ds[0], true);
					}
				}
				else
				{
					this.Element = null;
					m_ViewType = ScheduleViewEnum.MonthView;
					if (ds[0].DayOfWeek == weekstart && ds.Length == tot && tot % 7 == 0)
					{
						// tot / 7 passes the number of weeks, e.g. 35 days give 5.
						m_ViewPanel = new MonthView(this, this.days, ds[0], tot / 7);
					}
					else
					{
						m_ViewPanel = new MonthView(this, this.days, ds[0]);
					}
					this.Element = this.m_ViewPanel;
				}
				break;
			case ScheduleViewEnum.WeekView:
				if (this.m_ViewType == ScheduleViewEnum.WeekView)
				{
					// An existing week panel only navigates to the first date, since its range is
					// always one week.
					this.m_ViewPanel.NavigateTo(ds[0], true);
				}
				else
				{
					this.Element = null;
					this.m_ViewType = ScheduleViewEnum.WeekView;
					// The first WeekViewStyleEnum value selects WeekView; every other style uses
					// a full DayView.
					int wsy = (int)this.WeekStyle;
					if (wsy == 0)
					{
						this.m_ViewPanel = new WeekView(this, this.days, ds[0]);
					}
					else
					{
						this.m_ViewPanel = new DayView(this, this.days, ds[0], DayView.DayViewMode.Full);
					}
					this.Element = this.m_ViewPanel;
				}
				break;
			case ScheduleViewEnum.WorkWeekView:
				if (this.m_ViewType == ScheduleViewEnum.WorkWeekView)
				{
					// When the first date is already among the owner's selected dates the range is
					// unchanged, so only appointments are reloaded.
					if (!m_Owner.selectedDates.Contains(ds[0]))
					{
						this.m_ViewPanel.SetDates(ds);
					}
					else
					{
						this.m_ViewPanel.ReloadAppointments(false);
					}
				}
				else
				{
					this.m_ViewType = ScheduleViewEnum.WorkWeekView;
					this.Element = null;
					this.m_ViewPanel = new DayView(this, this.days, ds[0], DayView.DayViewMode.WorkingDays);
					this.Element = this.m_ViewPanel;
				}
				break;
		}
		// Recorded after the switch so the next call compares against the view just applied.
		this.m_ViewType = args.ViewType;
		RefreshSelection();
	}
	public void GoToDate(DateTime dt)
	{
		this.m_ViewPanel.NavigateTo(dt.Date, true);
	}
	internal void ScrollBy(int x)
	{
		this.m_ViewPanel.ShiftDate(x);
	}
	internal void ScrollToTime(TimeSpan time)
	{
		if (this.m_ViewPanel != null) {
			this.m_ViewPanel.SetTimeOffset(time);
		}
	}

	internal void UpdateAppointment(Appointment app)
	{
		if (this.m_ViewPanel != null) {
			this.m_ViewPanel.OnAppointmentLoaded(app);
		}
	}
	internal void RefreshLayout(bool updateFromManager)
	{
		UpdateOnViewChanged(updateFromManager);
		RefreshSelection();
	}
	internal void ApplyPendingLayout()
	{
		(m_ViewPanel as ScrollableDayView)?.BeginLayout();
	}

	#endregion

	#region ** overrides
	public override void Refresh()
	{
		// Refreshing during or after the owner's disposal would touch disposed state, so it is
		// skipped.
		if ((m_Owner.Disposing) || (m_Owner.IsDisposed)) return;
		this.UpdateOnViewChanged(false);
		base.Refresh();
	}
	private void UpdateOnViewChanged(bool updateFromManager)
	{
		if ((m_Owner.Disposing) || (m_Owner.IsDisposed)) return;
		SetToolTipStyle();

		m_Owner.ApplyCursor(this);
	
		if (m_ViewPanel != null)
		{
			// A start date outside the calendar's range is reset to the current date before
			// appointments reload.
			if (m_ViewPanel.StartDate < calendarInfo.FirstDate || m_ViewPanel.StartDate > calendarInfo.LastDate)
			{
				m_ViewPanel.StartDate = m_Owner.CurrentDate.Date;
			}
			m_ViewPanel.ReloadAppointments(updateFromManager);
		}
	}
	private void SetToolTipStyle()
	{
		this.InnerTooltip.BackgroundGradient = this.m_Owner.Theme.ToolTipBackgroundGradient;
		this.InnerTooltip.RoundedCorners = this.m_Owner.Theme.ToolTipRoundedCorners;
	}

	/// <summary>
	/// Raises the <see cref="Control.MouseDown"/> event.
	/// </summary>
	/// <param name="e">A <see cref="MouseEventArgs"/> that contains the event data.</param>
	protected override void OnMouseDown(MouseEventArgs e)
	{
		base.OnMouseDown(e);
		// Clicks outside any element are ignored; otherwise the column under the point becomes
		// selected first.
		Element el = this.HitTest(e.Location);
		if (el == null)
			return;
		GroupPanelBase column = m_ViewPanel.ColumnAt(m_ViewPanel.ToContentPoint(e.Location));
		if (column != null) column.GroupItem.IsSelected = true;

		AppointmentElement appElement = el as AppointmentElement ?? el.GetParentOfType(typeof(AppointmentElement)) as AppointmentElement;
		// A click away from any appointment clears the selection, raising the change event only if
		// something was selected.
		if (appElement == null && m_ViewPanel != null)
		{
			if (m_Owner.SelectedAppointments.Count > 0)
			{
				m_ViewPanel.DeselectAll();
				m_Owner.SelectedAppointments.Clear();
				m_Owner.RaiseSelectedAppointmentsChanged(new SelectedAppointmentsChangedEventArgs(null));
			}
			return;
		}
		ElementList parentChildren = el.Parent.Children;
		// Siblings are scanned backwards from the clicked element to the nearest hyperlink marker:
		// for [link start, text (clicked)] the start is found and the link event is raised with
		// its HRef and Target, while a closing marker (Start false) ends the search.
		for (int index = parentChildren.IndexOf(el); index >= 0; --index)
		{
			HyperlinkElement linkElem = parentChildren[index] as HyperlinkElement;
			if (linkElem != null)
			{
				if (!linkElem.Start)
					break;
				AppointmentSubjectPanel parentItem = el.GetParentOfType(typeof(AppointmentSubjectPanel)) as AppointmentSubjectPanel;
				if (parentItem == null)
					break;
				AppointmentLinkClickedEventArgs args = new AppointmentLinkClickedEventArgs(parentItem.Appointment, e.Button, linkElem.HRef, linkElem.Target);
				m_Owner.RaiseAppointmentLinkClicked(args);
				return;
			}
		}
	}
	protected override void OnSizeChanged(EventArgs e)
	{
		if (base.Element != null)
		{
			// The panel follows the client width, then receives the old and new sizes; m_OldSize
			// is updated afterwards so the next resize compares against this one.
			base.Element.Width = ClientSize.Width;
			((AppointmentPanelBase)base.Element).OnViewResized(m_OldSize, ClientSize);
		}
		m_OldSize = ClientSize;
		base.OnSizeChanged(e);
	}

	protected override void OnMouseWheel(MouseEventArgs e)
	{
		// Scrollable day panels handle the wheel through the base control; other panels scroll
		// here by rows, and not while a mouse button is held.
		if (m_ViewPanel != null && !(m_ViewPanel is ScrollableDayView))
		{
			if (Control.MouseButtons != MouseButtons.None) return;

			Point pt = ScrollPosition;
			bool isScrollbarVisible = ScrollBars == ScrollBars.Vertical || ScrollBars == ScrollBars.Both;
			// With a visible scrollbar the native position is used; otherwise the position is
			// -ScrollPosition.Y, since that value is stored negated.
			int x = isScrollbarVisible ? GetScrollPos(SB_VERT) : -pt.Y;

			int delta = m_ViewPanel.GetRowHeight(e);
			// A negative Delta (wheel down) moves one row forward: position 60 with 20-pixel rows
			// becomes 80 before GetIndexAt adjusts it.
			x = e.Delta < 0 ? x + delta : x - delta;
			x = m_ViewPanel.GetIndexAt(x);
			if (x == GetScrollPos(SB_VERT))
				return;

			SetScrollPos(SB_VERT, x);
			pt.Y = isScrollbarVisible ? -GetScrollPos(SB_VERT) : -x;
			ScrollPosition = pt;
			m_ViewPanel.BuildItems();
			m_Owner.OnViewMouseWheel(this, e);
		}
		else
			base.OnMouseWheel(e);
	}

	protected override void HandleScrollMessage(Message m)
	{
		int nBar = 0;
		int nRange = 0;
		int nPage = 0;
		// Only vertical messages are handled; a line step is one row height and a page step the
		// panel's scrollable height, but never less than one row.
		if (m.Msg == WM_VSCROLL)
		{
			nBar = SB_VERT;
			nRange = m_ViewPanel.GetRowHeight(null);
			nPage = m_ViewPanel.GetScrollableHeight();
			nPage = nPage < nRange ? nRange : nPage;
		}
		else
			return;

		int nPos = GetScrollPos(nBar);
		// The low word of WParam carries the scroll request code.
		long code = (m.WParam.ToInt64() & 0xffff);
		switch (code)
		{
			case SB_TOP: nPos = 0; break;
			case SB_BOTTOM: nPos = Int32.MaxValue; break;
			case SB_LINEDOWN: nPos += nRange; break;
			case SB_LINEUP: nPos -= nRange; break;
			case SB_PAGEDOWN: nPos += nPage; break;
			case SB_PAGEUP: nPos -= nPage; break;
			case SB_THUMBPOSITION:
				nPos = GetTrackPos(nBar);
				break;
			case SB_THUMBTRACK:
				// GetScrollPos doesn't work while the thumb is being tracked, but GetTrackPos works.
				nPos = GetTrackPos(nBar);
				nPos = m_ViewPanel.GetIndexAt(nPos);
				// Without ScrollTrack, dragging the thumb does not move the content; it moves when
				// the thumb is released through SB_THUMBPOSITION.
				if (!this.ScrollTrack)
					return;
				break;
			default: break;
		}
		if (nPos == GetScrollPos(nBar))
			return;
		// Every request, including SB_BOTTOM's Int32.MaxValue, passes through GetIndexAt before it
		// is set; the content offset is then the negated position and items are rebuilt.
		nPos = m_ViewPanel.GetIndexAt(nPos);
		SetScrollPos(nBar, nPos);
		Point pt = ScrollPosition;
		pt.Y = -GetScrollPos(SB_VERT);
		ScrollPosition = pt;
		m_ViewPanel.BuildItems();
	}

	protected override bool IsInputKey(Keys keyData)
	{
		// Returning true keeps these keys as input for the control: F2 edits the selection only
		// when exactly one appointment is selected, and Tab or Shift+Tab move to the next or
		// previous appointment.
		switch (keyData)
		{
			case Keys.F2:
				if (m_Owner.SelectedAppointments.Count == 1)
				{
					EditAppointment(m_Owner.SelectedAppointments[0]);
				}
				return true;
			case Keys.Tab:
				m_Owner.SelectAdjacentAppointment(true);
				return true;
			case Keys.Tab | Keys.Shift:
				m_Owner.SelectAdjacentAppointment(false);
				return true;
			default:
				return base.IsInputKey(keyData);
		}
	}
	protected override void OnDragOver(DragEventArgs drgevent)
	{
		if (CheckDragEvent(drgevent))
			base.OnDragOver(drgevent);
		// The owner is notified on every drag-over, also when the data was rejected.
		m_Owner.OnDragOverInternal(this, drgevent);
	}
	protected override void OnDragEnter(DragEventArgs drgevent)
	{
		if (CheckDragEvent(drgevent))
			base.OnDragEnter(drgevent);
	}
	bool CheckDragEvent(DragEventArgs drgevent)
	{
		// The effect starts as None so every rejected path leaves the drop disallowed.
		drgevent.Effect = DragDropEffects.None;
		if (!m_Owner.CanAcceptData(drgevent.Data)) return false;

		if (!drgevent.Data.GetDataPresent(DataFormats.FileDrop))
		{
			Point p = new Point(drgevent.X, drgevent.Y);
			if (m_Owner.GetDateAtClient(p) == DateTime.MinValue)
			{
				drgevent.Effect = DragDropEffects.None;
				return false;
			}
		}
		// Move is preferred when allowed, then Copy; neither leaves None.
		drgevent.Effect = (drgevent.AllowedEffect & DragDropEffects.Move) == DragDropEffects.Move
						? DragDropEffects.Move
						: (drgevent.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy
						? DragDropEffects.Copy
						: DragDropEffects.None;

		return true;
	}
	protected override void OnDragDrop(DragEventArgs drgevent)
	{
		// The owner processes the drop before the base control raises DragDrop.
		m_Owner.OnDragDropInternal(drgevent);
		base.OnDragDrop(drgevent);
	}
	#endregion

	public Point ScrollOffset
	{
		get
		{
			// Scrollable day panels keep their own offset, vertical for DayView and horizontal for
			// other kinds; other panels use the base scroll position and have their items rebuilt
			// after it is set.
			ScrollableDayView vp = m_ViewPanel as ScrollableDayView;
			if (vp != null)
			{
				if (vp is DayView)
					return new Point(0, vp.ScrollOffset);
				else
					return new Point(vp.ScrollOffset, 0);
			}
			else
				return base.ScrollPosition;
		}
		set
		{
			ScrollableDayView vp = m_ViewPanel as ScrollableDayView;
			if (vp != null)
			{
				if (vp is DayView)
					vp.ScrollOffset = value.Y;
				else
					vp.ScrollOffset = value.X;
			}
			else
			{
				base.ScrollPosition = value;
				m_ViewPanel.BuildItems();
			}
		}
	}

	public Size ContentSize
	{
		get
		{
			// Size and scroll area come from the scrollable day panel when there is one, otherwise
			// from the base control.
			ScrollableDayView vp = m_ViewPanel as ScrollableDayView;
			if (vp != null) return vp.ContentSize;
			return base.ScrollSize;
		}
	}

	public Rectangle ScrollableArea
	{
		get
		{
			ScrollableDayView vp = m_ViewPanel as ScrollableDayView;
			if (vp != null) return vp.ContentRectangle;
			return base.ScrollableRectangle;
		}
	}
}
