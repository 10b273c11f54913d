/*
 * Builds and hosts the time ruler whose dates define every slot of a schedule view. Create lists
 * slot start times for the view's visible dates, optionally keeping only slots that touch working
 * hours, and adds one trailing end boundary. It then returns a day or timeline ruler subclass. The
 * base class keeps the shared state (dates, calendar info, scroll panel, styles). It routes mouse
 * presses and left-button drags to the first column of the owning view as slot clicks, formats
 * hour and minute labels, and writes its scroll position back to that view's ScrollOffset.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using C1.Framework;
using C1.Schedule;

/// <summary>
/// Base TimeRuler view
/// </summary>
internal abstract class TimeRulerPanel : GridPanel
{
    /// <summary> May include work time intervals only. </summary>
    private bool isDayMode;
    protected CalendarInfo calendarInfo;
    /// <summary>
    /// Slot start times followed by one end boundary; Create builds this list.
    /// </summary>
    protected List<DateTime> dates;
    protected ScheduleView viewContext;
    protected AppointmentPanelBase owner; // ref the view
    protected TextElement timeText;
    protected ScrollablePanel scrollPanel; // third column control
    protected GridPanel contentPanel;
    protected Style primaryStyle;
    protected Style secondaryStyle;

    #region Methods

    /// <summary>
    /// PrepareTimeRuler calls ApplyFormats from this base constructor, which runs before a subclass
    /// constructor body and before dates is assigned. Overrides must not depend on either.
    /// </summary>
    internal abstract void Refresh();
    internal abstract DateTime GetDateAt(Point location);
    internal abstract void AddCurrentTimeText();
    protected abstract void ApplyFormats();
    internal abstract void SetSlotCount(int count);

    /// <summary>
    /// get default day count for time ruler
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    internal static TimeRulerPanel Create(AppointmentPanelBase model)
    {
        // DayView ignores the visible dates and uses a single placeholder day one day after
        // DateTime.MinValue, so its ruler lists one day of times.
        List<DateTime> days = new List<DateTime>();
        TimeSpan len = model.SlotDuration;
        List<DateTime> dayProvider = model.visibleDates;
        if (model is DayView)
        {
            dayProvider = new List<DateTime>();
            dayProvider.Add(DateTime.MinValue.AddDays(1));
        }

        CalendarInfo scheduleInfo = model.View.CalendarInformation;
        DateTime start = dayProvider[0];
        // end is midnight after the last listed day, so that day is covered completely.
        DateTime end = dayProvider[dayProvider.Count - 1].AddDays(1);

        // list work time slots only
        bool isClone = len.TotalDays < 1 && model.View.WorkTimeOnly && scheduleInfo.StartDayTime != scheduleInfo.EndDayTime;

        // Work-only listing applies only when slots are shorter than a day, the view shows work
        // time only, and the start and end day times differ.
        if (isClone)
        {
            // convert to required format to use TimeSpan only
            TimeSpan startSpan = new TimeSpan(scheduleInfo.StartDayTime.Hours, 0, 0);
            // Work hours are widened to whole hours: the start is rounded down and the end up. For
            // example 8:45–17:30 becomes 8:00–18:00.
            TimeSpan endSpan = scheduleInfo.EndDayTime;
            endSpan = new TimeSpan(endSpan.Days, endSpan.Minutes > 0 ? endSpan.Hours + 1 : endSpan.Hours, 0, 0);
            while (start < end)
            {
                // skip days not needed
                if (!dayProvider.Contains(start.Date))
                {
                    start = start.Date.AddDays(1);
                    continue;
                }

                DateTime slotEnd = start + len;
                // A slot is kept when it overlaps working hours, so a partly working slot still
                // appears.
                if (IsWorkTime(start, slotEnd, startSpan, endSpan)) // work or non-work time
                {
                    days.Add(start);
                    start = slotEnd;
                }
                else
                {
                    start = slotEnd;
                    continue;
                }
            }
        }
        else
        {
            while (start < end)
            {
                // skip days not needed
                if (!dayProvider.Contains(start.Date))
                {
                    start = start.Date.AddDays(1);
                    continue;
                }

                DateTime slotEnd = start + len;
                days.Add(start);
                start = slotEnd;
            }
        }
        // The final start value is added as an end boundary, so N slots give N+1 dates. After a
        // skip this can be the midnight after the last day.
        days.Add(start);

        if (model is DayView)
        {
            return new C1.Win.Schedule.DayRulerPanel((DayView)model, days, isClone);
        }
        return new C1.Win.Schedule.TimelineRulerPanel((TimeLineView)model, days, isClone);
    }

    private static bool IsWorkTime(DateTime start, DateTime slotEnd, TimeSpan startSpan, TimeSpan endSpan)
    {
        TimeSpan startTs = start.TimeOfDay;
        // For a daytime range this is an overlap test, and a slot ending at the next midnight
        // counts as 24:00. Example with 8:00–17:00: 16:30–17:00 overlaps, 17:00–17:30 does not.
        if (endSpan > startSpan)
        {
            TimeSpan endTs = slotEnd.TimeOfDay;
            if (endTs.TotalMinutes == 0 && slotEnd.Date > start.Date)
            {
                endTs = endTs.Add(TimeSpan.FromDays(1));
            }

            return endTs > startSpan && startTs < endSpan;
        }

        // For a range crossing midnight, such as 22:00–6:00, a slot counts when it starts after
        // the range start or ends by the range end.
        return startTs >= startSpan || slotEnd.TimeOfDay <= endSpan;
    }

    protected int slotHeight = 20;
    protected string amDesignator = "";
    protected string pmDesignator = "";

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="gantt"></param>
    /// <param name="timeLines"></param>
    /// <param name="rowCount"></param>
    /// <param name="columnCount"></param>
    /// <param name="adoptTimeRuler"></param>
    protected TimeRulerPanel(AppointmentPanelBase gantt, List<DateTime> timeLines, int rowCount, int columnCount, bool adoptTimeRuler)
        : base(rowCount, columnCount)
    {
        // PrepareTimeRuler runs before dates and isDayMode are set, so formatting cannot rely on
        // them.
        this.owner = gantt;
        this.viewContext = this.owner.View;
        this.Style = new Style();
        // Timeline rulers take the timeline back color; day rulers take the time ruler's.
        this.Style.BackColor = gantt is TimeLineView ? viewContext.Theme.TimeLine.BackColor : viewContext.Theme.TimeRuler.BackColor;

        this.calendarInfo = viewContext.CalendarInformation;
        this.PrepareTimeRuler();
        this.dates = timeLines;
        this.isDayMode = adoptTimeRuler;
        scrollPanel = new ScrollablePanel();
        scrollPanel.ScrollPositionChanged += new EventHandler(_timeRuler_ScrollPositionChanged);
        this.Focusable = true;
        this.HitTestable = true;
        this.ShowFocusRectangle = false;
    }

    internal DateTime FirstDate
    {
        get { return dates[0]; }
    }

    internal DateTime LastDate
    {
        get { return dates[dates.Count - 1]; }
    }

    internal bool IsDayMode
    {
        get { return isDayMode; }
    }

    internal List<DateTime> Dates
    {
        get { return dates; }
    }

    internal int SlotHeight
    {
        get { return slotHeight; }
    }

    /// <summary>
    /// A double click creates an appointment through the schedule, presumably for the current
    /// selection.
    /// </summary>
    public override void OnDoubleClick(EventArgs e)
    {
        viewContext.Schedule.CreateAppointment();
        base.OnDoubleClick(e);
    }

    /// <summary>
    /// A press selects a slot, while a left-button release or drag extends the selection through
    /// the fromDrag path.
    /// </summary>
    public override void OnMouseDown(MouseEventArgs e)
    {
        DoOnMouseClick(e, false);
        base.OnMouseDown(e);
    }

    public override void OnMouseUp(MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Left)
        {
            DoOnMouseClick(e, true);
        }
        base.OnMouseUp(e);
    }

    public override void OnMouseMove(MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Left)
        {
            DoOnMouseClick(e, true);
        }
        base.OnMouseMove(e);
    }

    private void DoOnMouseClick(MouseEventArgs e, bool fromDrag)
    {
        // Only the owning view's first column receives the slot. A returned DateTime.MinValue
        // means the point hit no slot, and the event is ignored.
        DayColumnBase group = ((ScrollableDayView)owner).Columns[0] as DayColumnBase;
        if (group != null)
        {
            DateTime time = GetMouseClickTime(e);
            if (time > DateTime.MinValue)
            {
                TimeRangePanel slot = group.FindSlotByDate(time);
                group.GroupItem.IsSelected = true;
                if (fromDrag)
                {
                    group.HandleSlotMouseUp(slot, e.Button);
                }
                else
                {
                    group.HandleSlotClick(slot, e.Button);
                }
            }
        }
    }

    private void PrepareTimeRuler()
    {
        // The culture's AM and PM designators are stored for FormatMinute.
        DateTimeFormatInfo info = calendarInfo.CultureInfo.DateTimeFormat;
        amDesignator = info.AMDesignator;
        pmDesignator = info.PMDesignator;
        ApplyFormats();
    }

    /// <summary>
    /// get time ruler slot from mouse click location
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    private DateTime GetMouseClickTime(MouseEventArgs e)
    {
        Point location = owner.ToContentPoint(e.Location);
        return GetDateAt(location);
    }

    /// <summary>
    /// format hour
    /// </summary>
    /// <param name="time"></param>
    /// <param name="formate"></param>
    /// <param name="preCheck"></param>
    /// <returns></returns>
    protected string FormatHour(TimeSpan time, string formate, bool preCheck)
    {
        // Returns "" when the format has no hour. "hh" or "HH" gives two digits. Without an
        // uppercase H, hours use the 12-hour clock, and preCheck makes both 0 and 12 show as "12".
        // Example: "h:mm" with 15:00 gives "3"; "HH" with 9:00 gives "09".
        if (formate.ToLower().Contains("h"))
        {
            string part = formate.ToLower().Contains("hh") ? "d2" : "d";
            int hours = time.Hours;
            if (!formate.Contains("H"))
            {
                if (preCheck)
                {
                    if (hours == 0 || hours == 12)
                    {
                        return "12";
                    }
                }
                if (hours > 12)
                {
                    return (hours - 12).ToString(part);
                }
            }
            return hours.ToString(part);
        }
        return "";
    }

    /// <summary>
    /// format minute
    /// </summary>
    /// <param name="time"></param>
    /// <param name="formate"></param>
    /// <param name="preCheck"></param>
    /// <returns></returns>
    protected string FormatMinute(TimeSpan time, string formate, bool preCheck)
    {
        // With preCheck, exactly midnight returns the AM designator and exactly noon the PM
        // designator instead of minutes. TotalHours counts days too, so one full day is 24, not 0.
        // Otherwise the minutes are two digits.
        if (formate.Contains("m"))
        {
            if (preCheck)
            {
                double hours = time.TotalHours;
                if (hours == 0)
                {
                    return amDesignator;
                }
                else if (hours == 12)
                {
                    return pmDesignator;
                }
            }
            return time.Minutes.ToString("d2");
        }
        return "";
    }

    #endregion

    #region Private events
    /// <summary>
    /// A day ruler scrolls vertically and reports Y; any other ruler reports X to the parent view's
    /// ScrollOffset.
    /// </summary>
    void _timeRuler_ScrollPositionChanged(object sender, EventArgs e)
    {
        object parent = this.Parent;
        if (parent is DayView)
        {
            ((ScrollableDayView)parent).ScrollOffset = scrollPanel.ScrollPosition.Y;
            return;
        }
        ((ScrollableDayView)parent).ScrollOffset = scrollPanel.ScrollPosition.X;
    }
    #endregion

    #region Common internal methods
    internal void SetScrollPosition(Point scrollPosition)
    {
        // Sets the hosted scroll panel's position directly.
        this.scrollPanel.ScrollPosition = scrollPosition;
    }
    #endregion
}
