/*
 * Lays out a strip of calendar month grids in rows and columns, keeps the selected and highlighted
 * dates, and turns mouse, wheel and property changes into selection and scrolling updates. Grids
 * live in a SortedList keyed by the first day of their month, in the same order as Children.
 * UpdateMonths adds or removes grids, while MoveToMonth only reassigns the existing grids to new
 * months. Each selection change ends in RefreshSelection, which trims the list, scrolls the grids
 * so the selection is visible, pushes dates to every grid and may raise DateSelectionChanged.
 * Layout measures twice so the number of visible months can shrink to what fits before the grids
 * are placed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using C1.Framework;
using C1.Schedule;
using C1.Win.Schedule;
using C1.Win.Schedule.UI;

#nullable disable
/// <summary>
/// Panel whose children are CalendarGrid elements, one per displayed month, placed left to right or
/// right to left in wrapped rows.
/// </summary>
internal class MonthStripPanel : BasePanel
{
    private CalendarTheme theme;
    private CalendarInfo info;
    /// <summary>
    /// Always the first day of a month, because it is compared with grid keys, which are month
    /// starts.
    /// </summary>
    private DateTime displayMonth;
    private C1Calendar calendar;
    internal DateTime focusDate;
    /// <summary>
    /// Kept sorted ascending by RefreshSelection, so index 0 is the earliest selected day and the
    /// last index is the latest.
    /// </summary>
    internal List<DateTime> selectedDates;
    internal List<DateTime> highlightedDates;
    /// <summary>
    /// monthCount is the requested count, clamped to 1..12, and visibleMonthCount is how many of
    /// those fit in the current bounds.
    /// </summary>
    private int monthCount;
    private int visibleMonthCount;
    private int columnCount;
    /// <summary>
    /// Gap in pixels between neighbouring grids, both across and down.
    /// </summary>
    private static int spacing = 2;
    private bool markEdgeDays;
    private bool dimOtherMonths;
    private bool showAdjacentDays;
    private bool allowRightToLeft;
    internal int cellWidth;
    internal int cellHeight;
    private int monthsBehind;
    private SortedList<DateTime, CalendarGrid> grids;
    internal bool isDragging;
    /// <summary>
    /// DateTime.MinValue means there is no drag anchor, so a Toggle adds a single day instead of a
    /// range.
    /// </summary>
    internal DateTime dragStartDate;

    internal event EventHandler<SelectionChangedEventArgs> DateSelectionChanged;

    internal MonthStripPanel(CalendarTheme theme, C1Calendar calendar)
    {
        dragStartDate = DateTime.MinValue;
        this.calendar = calendar;
        grids = new SortedList<DateTime, CalendarGrid>();
        monthCount = 1;
        info = new CalendarInfo();
        visibleMonthCount = 1;
        columnCount = 1;
        // Cell sizes stay zero until Layout measures the children, and LayoutChildren uses them as
        // the step between grids.
        cellHeight = (cellWidth = 0);
        displayMonth = DateTime.Today;
        // Truncated to the month start so UpdateMonths can find it among the grid keys.
        displayMonth = new DateTime(displayMonth.Year, displayMonth.Month, 1);
        focusDate = DateTime.Today;
        selectedDates = new List<DateTime>();
        highlightedDates = new List<DateTime>();
        markEdgeDays = true;
        showAdjacentDays = true;
        this.theme = ((theme != null) ? theme : new CalendarTheme());
        base.Style = this.theme.Common.Clone();
        base.Style.Padding = new Thickness(2);
        base.Style.VerticalAlignment = Alignment.Near;
        base.Style.HorizontalAlignment = Alignment.Near;
        // Creates no grids while the calendar is not yet initialized, because UpdateMonths returns
        // early in that case.
        RebuildMonths();
    }

    private void RebuildMonths()
    {
        UpdateMonths(reset: false);
    }

    /// <summary>
    /// Clears both flags on every grid, then marks the grid that starts the strip and the last grid
    /// of the first row. For example, 6 grids in 3 columns give lastColumn = 2, and 2 grids in 3
    /// columns give lastColumn = 1. When MarkEdgeDays is on it indexes grids.Values[0], so at least
    /// one grid must exist.
    /// </summary>
    private void UpdateEdgeFlags()
    {
        foreach (CalendarGrid grid in grids.Values)
        {
            grid.PreviousVisible = false;
            grid.NextVisible = false;
        }
        if (MarkEdgeDays)
        {
            int lastColumn = ((columnCount > grids.Count) ? (grids.Count - 1) : (columnCount - 1));
            // In right-to-left order the first grid is drawn at the right, so the previous and
            // next markers swap ends.
            if (RightToLeft)
            {
                grids.Values[lastColumn].PreviousVisible = true;
                grids.Values[0].NextVisible = true;
            }
            else
            {
                grids.Values[0].PreviousVisible = true;
                grids.Values[lastColumn].NextVisible = true;
            }
        }
    }

    private void UpdateMonths(bool reset)
    {
        if (!calendar.isInitialized)
        {
            return;
        }
        // The old range is taken before any grid changes so that only a real change of the shown
        // months raises DisplayRangeChanged.
        SelectionRange oldRange = null;
        if (grids.Count > 0)
        {
            oldRange = GetSelectionRange(includeAdjacent: false);
        }
        // The strip must begin at DisplayMonth, so if no grid holds that month, every grid is
        // dropped and rebuilt.
        if (reset || (grids.Count > 0 && !grids.Keys.Contains(DisplayMonth)))
        {
            Children.Clear();
            grids.Clear();
        }
        // Trims from the end down to visibleMonthCount and never removes the grid for
        // DisplayMonth.
        int index = grids.Count - 1;
        DateTime month;
        while (index >= 0)
        {
            if (grids.Count <= visibleMonthCount)
            {
                break;
            }
            if (grids.Keys[index] != DisplayMonth)
            {
                CalendarGrid grid = grids.Values[index];
                Children.Remove(grid);
                grids.RemoveAt(index);
            }
            index--;
        }
        // Fills from DisplayMonth onward, one month after the highest key each time. For example,
        // a March start with 3 visible months gives March, April and May.
        while (grids.Count < visibleMonthCount)
        {
            if (grids.Count == 0)
            {
                // For example, with monthsBehind = 1 and DisplayMonth in March (3), a current
                // month of February (2) is below 4, so the strip starts one month earlier. The
                // field is set directly, so the selection is not shifted as it would be through
                // the setter.
                if (monthsBehind > 0 && DateTime.Today.Month < DisplayMonth.Month + monthsBehind)
                {
                    displayMonth = DisplayMonth.AddMonths(-monthsBehind);
                }
                month = DisplayMonth;
            }
            else
            {
                month = grids.Keys[grids.Count - 1].AddMonths(1);
            }
            CalendarGrid element = new CalendarGrid(this, month);
            Children.Add(element);
            grids.Add(month, element);
            element.SetDirty();
        }
        UpdateEdgeFlags();
        for (int i = 0; i <= grids.Count - 1; i++)
        {
            grids.Values[i].ShowLeadingDays = false;
            grids.Values[i].ShowTrailingDays = false;
        }
        // Only the outer grids show days of the neighbouring months, so adjacent days appear at
        // the two ends of the strip and not between grids.
        grids.Values[0].ShowLeadingDays = true;
        grids.Values[grids.Count - 1].ShowTrailingDays = true;
        // RefreshSelection can call MoveToMonth, so the new range is read only after it runs.
        RefreshSelection(notify: false);
        SelectionRange newRange = GetSelectionRange(includeAdjacent: false);
        if (newRange != null && (oldRange == null || oldRange.Start != newRange.Start || oldRange.End != newRange.End))
        {
            calendar.RaiseDisplayRangeChanged(new DateRangeEventArgs(newRange.Start, newRange.End));
        }
        SetDirty(true);
    }

    internal C1Calendar Calendar => calendar;

    internal CalendarInfo Info
    {
        get
        {
            return info;
        }
        set
        {
            if (info != value)
            {
                // A null value is replaced by a default CalendarInfo, so info is never null for
                // IsInRange or MoveToMonth.
                info = value ?? new CalendarInfo();
                SetDirty();
            }
        }
    }

    /// <summary>
    /// Both ends are inclusive, and SelectDay and SelectWeek ignore dates outside this range.
    /// </summary>
    internal bool IsInRange(DateTime date) => date >= info.FirstDate && date <= info.LastDate;

    internal int MonthCount
    {
        get
        {
            return monthCount;
        }
        set
        {
            // Clamped into 1..12. For example, 0 becomes 1 and 20 becomes 12.
            if (value < 1)
            {
                value = 1;
            }
            if (value > 12)
            {
                value = 12;
            }
            if (monthCount != value)
            {
                // The visible count is reset to the full request, and the next Layout can lower it
                // again if the months do not fit.
                visibleMonthCount = (monthCount = value);
                UpdateMonths(false);
            }
        }
    }

    internal CalendarTheme Theme
    {
        get
        {
            return theme;
        }
        set
        {
            theme = value;
            // A null theme is stored, but the style is then left as it was and the grids are not
            // rebuilt.
            if (theme != null)
            {
                base.Style = theme.Common.Clone();
                base.Style.Padding = new Thickness(2);
                base.Style.VerticalAlignment = Alignment.Near;
                base.Style.HorizontalAlignment = Alignment.Near;
                UpdateMonths(reset: true);
            }
        }
    }

    internal bool ShowAdjacentDays
    {
        get
        {
            return showAdjacentDays;
        }
        set
        {
            if (showAdjacentDays != value)
            {
                showAdjacentDays = value;
                // Grids are rebuilt from scratch so they can pick up the new setting.
                UpdateMonths(reset: true);
            }
        }
    }

    internal int MonthsBehind
    {
        get
        {
            return monthsBehind;
        }
        set
        {
            if (monthsBehind != value)
            {
                monthsBehind = value;
                // Only the selection is refreshed here. The offset takes effect when UpdateMonths
                // next creates the first grid.
                RefreshSelection(false);
            }
        }
    }

    internal bool AllowRightToLeft
    {
        get
        {
            return allowRightToLeft;
        }
        set
        {
            if (allowRightToLeft != value)
            {
                allowRightToLeft = value;
                ApplyRightToLeft(((Control)calendar).RightToLeft);
            }
        }
    }

    internal void ApplyRightToLeft(RightToLeft rightToLeft)
    {
        // Right-to-left applies only when the control asks for it and it is allowed. The style
        // flag is always updated, but the grids are rebuilt only when the effective direction
        // changes.
        bool flag = rightToLeft == System.Windows.Forms.RightToLeft.Yes && allowRightToLeft;
        base.Style.RightToLeft = flag;
        if (flag != base.RightToLeft)
        {
            base.RightToLeft = flag;
            UpdateMonths(reset: true);
        }
    }

    internal DateTime DisplayMonth
    {
        get
        {
            return displayMonth;
        }
        set
        {
            DateTime previousMonth = displayMonth;
            // MoveToMonth clamps the target to the info range and returns the signed number of
            // months moved, so zero means nothing changed.
            int monthDelta = MoveToMonth(value);
            if (monthDelta == 0)
            {
                return;
            }
            bool changed = false;
            if (selectedDates.Count == 0)
            {
                // With no selection, focus follows the new first month and no selection event is
                // raised.
                focusDate = displayMonth;
                return;
            }
            C1Schedule schedule = Calendar.Schedule;
            // shiftByMonth chooses between moving the selection by whole months and moving it by
            // whole weeks. With a schedule, a single day, or up to 14 days in day or timeline
            // view, moves by months. Without a schedule, a selection of whole weeks starting on
            // info.WeekStart moves by weeks, and anything else moves by months.
            bool shiftByMonth = selectedDates.Count == 1;
            DateTime first = selectedDates[0];
            if (schedule != null)
            {
                if (selectedDates.Count <= 14 && (schedule.ViewType == ScheduleViewEnum.DayView || schedule.ViewType == ScheduleViewEnum.TimeLineView))
                {
                    shiftByMonth = true;
                }
            }
            else if (selectedDates.Count % 7 == 0 && first.DayOfWeek == info.WeekStart)
            {
                shiftByMonth = false;
            }
            else
            {
                shiftByMonth = true;
            }
            // When moving back, a selection that began before the old first month is first clamped
            // to that month's first day.
            if (monthDelta < 0 && first < previousMonth)
            {
                first = previousMonth;
            }
            if (shiftByMonth)
            {
                // The selection is rebuilt as consecutive days from the shifted first day, keeping
                // its length and clamping the start to the info range.
                first = first.AddMonths(monthDelta);
                if (first < info.FirstDate)
                {
                    first = info.FirstDate;
                }
                if (first > info.LastDate)
                {
                    first = info.LastDate;
                }
                focusDate = first;
                for (int i = 0; i < selectedDates.Count; i++)
                {
                    selectedDates[i] = first.AddDays(i);
                }
                changed = true;
            }
            else
            {
                // The week branch shifts every date by a multiple of 7 days, so weekdays stay the
                // same.
                DateTime firstMonth = grids.Keys[0];
                if (first == firstMonth)
                {
                    // Returns without RefreshSelection when the selection already starts on the
                    // first shown day.
                    return;
                }
                int dayShift = 0;
                if (first < firstMonth)
                {
                    // Days from the first selected day's month start to the new first month,
                    // rounded down to whole weeks. For example, with the selection starting on the
                    // 6th of a 31-day month and the grid starting on the 1st of the next month, 31
                    // rounds to 28 and the selection lands on the 3rd. That day is in the later
                    // month, so no week is added.
                    dayShift = (firstMonth - new DateTime(first.Year, first.Month, 1)).Days;
                    dayShift -= dayShift % 7;
                    DateTime probe = first.AddDays(dayShift);
                    if (probe.Month == first.Month)
                    {
                        dayShift += 7;
                    }
                }
                else
                {
                    DateTime last = selectedDates[selectedDates.Count - 1];
                    DateTime probe = grids.Keys[grids.Count - 1];
                    probe = probe.AddMonths(1);
                    // The selection is moved back only if its last day lies past the last visible
                    // day.
                    if (last > probe.AddDays(-1.0))
                    {
                        DateTime anchor = ((grids.Count == 1) ? selectedDates[0] : selectedDates[selectedDates.Count - 1]);
                        probe = grids.Keys[grids.Count - 1];
                        probe = probe.AddMonths(1);
                        DateTime lastVisibleDay = probe.AddDays(-1.0);
                        probe = new DateTime(anchor.Year, anchor.Month, 1);
                        // For example, with one grid showing a 28-day month and a week selected
                        // from the 6th of the next month, the gap from the 28th to the month after
                        // the anchor is -32 days. C# gives a remainder of -4, so the shift becomes
                        // -35. That lands in the month before the shown one, which differs from
                        // the month AddMonths(-1) gives, so 7 is added back for -28, starting the
                        // week on the 6th of the shown month.
                        dayShift = (lastVisibleDay - probe.AddMonths(1)).Days;
                        dayShift -= dayShift % 7 + 7;
                        probe = first.AddDays(dayShift);
                        int month = probe.Month;
                        probe = first.AddMonths(monthDelta);
                        if (month != probe.Month)
                        {
                            dayShift += 7;
                        }
                    }
                }
                for (int i = 0; i < selectedDates.Count; i++)
                {
                    selectedDates[i] = selectedDates[i].AddDays(dayShift);
                }
                focusDate = selectedDates[0];
                changed = true;
            }
            RefreshSelection(changed);
        }
    }

    private int MoveToMonth(DateTime month)
    {
        // Keeps the last grid from going past LastDate. For example, with 3 grids, a LastDate in
        // December and a target of November, the start becomes October.
        if (month.AddMonths(grids.Count) > info.LastDate)
        {
            month = new DateTime(info.LastDate.Year, info.LastDate.Month, 1).AddMonths(-grids.Count + 1);
        }
        if (month < info.FirstDate)
        {
            month = info.FirstDate;
        }
        DateTime firstOfMonth = new DateTime(month.Year, month.Month, 1);
        if (displayMonth != firstOfMonth)
        {
            isDragging = false;
            // Signed difference in months. For example, November to February of the next year
            // gives 2 - 11 + 12 = 3.
            int result = firstOfMonth.Month - displayMonth.Month + (firstOfMonth.Year - displayMonth.Year) * 12;
            displayMonth = firstOfMonth;
            // Existing children are reassigned to consecutive months in Children order and the key
            // list is rebuilt, so no grid is created or destroyed here.
            grids.Clear();
            for (int i = 0; i < Children.Count; i++)
            {
                CalendarGrid grid = (CalendarGrid)Children[i];
                grid.DisplayMonth = displayMonth.AddMonths(i);
                grids.Add(grid.DisplayMonth, grid);
            }
            SelectionRange selectionRange = GetSelectionRange(includeAdjacent: false);
            if (selectionRange != null)
            {
                calendar.RaiseDisplayRangeChanged(new DateRangeEventArgs(selectionRange.Start, selectionRange.End));
            }
            return result;
        }
        return 0;
    }

    internal DateTime SelectedDate
    {
        get
        {
            return focusDate;
        }
        set
        {
            focusDate = value;
            // focusDate keeps the time part of the value, but the list stores only the date.
            // Setting the same single day again raises no event.
            if (selectedDates.Count != 1 || selectedDates[0] != value.Date)
            {
                selectedDates.Clear();
                selectedDates.Add(value.Date);
                RefreshSelection(notify: true);
            }
        }
    }

    internal List<DateTime> SelectedDates
    {
        get
        {
            return selectedDates;
        }
        set
        {
            bool changed = false;
            // Null or empty clears the selection and reports a change only if something was
            // selected before.
            if (value == null || value.Count == 0)
            {
                changed = selectedDates.Count > 0;
                selectedDates.Clear();
            }
            else
            {
                // The caller's list is sorted in place. On a count change it is copied without
                // adjacent duplicates and with time parts kept.
                value.Sort();
                if (selectedDates.Count != value.Count)
                {
                    changed = true;
                    selectedDates.Clear();
                    selectedDates.Add(value[0]);
                    for (int i = 1; i < value.Count; i++)
                    {
                        if (selectedDates[selectedDates.Count - 1] != value[i])
                        {
                            selectedDates.Add(value[i]);
                        }
                    }
                }
                else
                {
                    // With equal counts the dates are compared by position after sorting, and only
                    // differing dates are replaced.
                    selectedDates.Sort();
                    for (int i = selectedDates.Count - 1; i >= 0; i--)
                    {
                        if (selectedDates[i] != value[i].Date)
                        {
                            selectedDates[i] = value[i].Date;
                            changed = true;
                        }
                    }
                }
            }
            RefreshSelection(changed);
        }
    }

    internal List<DateTime> HighlightedDates
    {
        get
        {
            return highlightedDates;
        }
        set
        {
            // Sorts the caller's list in place and keeps one copy of each value, and there is no
            // change check, so every assignment repaints.
            highlightedDates.Clear();
            if (value != null && value.Count > 0)
            {
                value.Sort();
                highlightedDates.Add(value[0]);
                for (int i = 1; i < value.Count; i++)
                {
                    if (highlightedDates[highlightedDates.Count - 1] != value[i])
                    {
                        highlightedDates.Add(value[i]);
                    }
                }
            }
            foreach (CalendarGrid grid in grids.Values)
            {
                grid.UpdateDayDates();
            }
            Invalidate();
        }
    }

    internal bool DimOtherMonths
    {
        get
        {
            return dimOtherMonths;
        }
        set
        {
            dimOtherMonths = value;
            foreach (CalendarGrid grid in grids.Values)
            {
                grid.HeaderVisible = value;
            }
        }
    }

    internal bool MarkEdgeDays
    {
        get
        {
            return markEdgeDays;
        }
        set
        {
            // Only the edge flags are recomputed, and the grids are not rebuilt.
            if (markEdgeDays != value)
            {
                markEdgeDays = value;
                UpdateEdgeFlags();
            }
        }
    }

    internal SelectionRange GetSelectionRange(bool includeAdjacent)
    {
        if (grids.Count == 0)
        {
            return null;
        }
        // With includeAdjacent the range covers the leading and trailing days visible in the outer
        // grids. Without it, the range runs from the first day of the first month to the last day
        // of the last month.
        DateTime start = (includeAdjacent ? grids.Values[0].GridStart : grids.Values[0].DisplayMonth);
        DateTime end;
        if (!includeAdjacent)
        {
            DateTime lastMonth = grids.Values[grids.Count - 1].DisplayMonth;
            lastMonth = lastMonth.AddMonths(1);
            end = lastMonth.AddDays(-1.0);
        }
        else
        {
            end = grids.Values[grids.Count - 1].GridEnd;
        }
        return new SelectionRange(start, end);
    }

    internal void ResetTheme()
    {
        base.Style = theme.Common.Clone();
        base.Style.Padding = new Thickness(2);
        base.Style.VerticalAlignment = Alignment.Near;
        base.Style.HorizontalAlignment = Alignment.Near;
        // Reassigning through the DisplayMonth setter lets MoveToMonth clamp a month that now lies
        // outside the info range.
        if (displayMonth > info.LastDate || displayMonth < info.FirstDate)
        {
            DisplayMonth = displayMonth;
        }
        UpdateMonths(reset: true);
    }

    internal void RefreshSelection(bool notify)
    {
        selectedDates.Sort();
        int maxSelectionCount = Calendar.MaxSelectionCount;
        if (selectedDates.Count > maxSelectionCount)
        {
            // When the earliest selected day is the focus date, the first maxSelectionCount days
            // are kept. Otherwise the oldest days are dropped. For example, with a maximum of 7
            // and 10 dates, index 0 or 7 is chosen and 3 dates are removed. Equals compares full
            // DateTime values, including time.
            int index = ((!selectedDates[0].Equals(focusDate)) ? 0 : maxSelectionCount);
            int count = selectedDates.Count - maxSelectionCount;
            selectedDates.RemoveRange(index, count);
        }
        // With an empty selection, today stands in for both ends, so the scrolling below brings
        // the current month into view.
        DateTime first = ((selectedDates.Count == 0) ? DateTime.Today : selectedDates[0].Date);
        DateTime last = ((selectedDates.Count == 0) ? DateTime.Today : selectedDates[selectedDates.Count - 1].Date);
        DateTime firstMonth = first.AddDays(1 - first.Day);
        DateTime lastMonth = last.AddDays(1 - last.Day);
        // A single grid with more than two weeks selected may show the start as leading days of
        // the next month rather than scrolling back to it.
        bool spansWeeks = grids.Count == 1 && selectedDates.Count > 14;
        // If the first day's month is not shown, the strip moves there. The exception is a long
        // selection whose first day is already visible as a leading day of the next month's grid.
        if (!grids.Keys.Contains(firstMonth))
        {
            if (spansWeeks && grids.Keys.Contains(firstMonth.AddMonths(1)))
            {
                if (grids[firstMonth.AddMonths(1)].FindDay(first) == null)
                {
                    MoveToMonth(firstMonth);
                }
            }
            else
            {
                MoveToMonth(firstMonth);
            }
        }
        else if (grids.Count == 1)
        {
            // With one grid, a long selection whose first week runs into the next month moves the
            // grid forward one month.
            if (spansWeeks && first.AddDays(7.0).Month != first.Month)
            {
                MoveToMonth(firstMonth.AddMonths(1));
            }
        }
        else if (!grids.Keys.Contains(lastMonth))
        {
            // With several grids and the last day off screen, the strip moves so that month is the
            // last grid. For example, 3 grids and a last day in June start the strip at April.
            MoveToMonth(lastMonth.AddMonths(1 - grids.Count));
        }
        if (selectedDates.Count > 0)
        {
            // Focus follows the earliest selected day after trimming.
            focusDate = first;
        }
        foreach (CalendarGrid grid in grids.Values)
        {
            grid.UpdateDayDates();
        }
        if (notify && DateSelectionChanged != null)
        {
            DateSelectionChanged(this, new SelectionChangedEventArgs(selectedDates));
        }
    }

    internal void SelectDay(DateTime date, SelectionMode mode)
    {
        if (!IsInRange(date))
        {
            return;
        }
        int maxSelectionCount = Calendar.MaxSelectionCount;
        // A maximum of one forces Replace, so Toggle and Extend cannot build multi-day selections.
        if (maxSelectionCount == 1)
        {
            mode = SelectionMode.Replace;
        }
        switch (mode)
        {
            case SelectionMode.Toggle:
                if (selectedDates.Contains(date))
                {
                    selectedDates.Remove(date);
                    break;
                }
                if (Calendar.Schedule != null)
                {
                    // With a schedule attached, toggling adds days only while fewer than 14 are
                    // selected.
                    maxSelectionCount = Math.Min(maxSelectionCount, 14);
                }
                if (selectedDates.Count == maxSelectionCount)
                {
                    return;
                }
                // While a drag anchor is set, every day between the anchor and the date, both
                // included, is added. This can go past the cap, and RefreshSelection trims the
                // extra days.
                if (dragStartDate != DateTime.MinValue)
                {
                    DateTime start = ((dragStartDate < date) ? dragStartDate : date);
                    DateTime end = ((!(dragStartDate < date)) ? dragStartDate : date);
                    while (start <= end)
                    {
                        if (!selectedDates.Contains(start))
                        {
                            selectedDates.Add(start);
                        }
                        start = start.AddDays(1.0);
                    }
                    break;
                }
                selectedDates.Add(date);
                break;
            case SelectionMode.Extend:
                {
                    // The range starts at the focus date if it is earlier, and ends at the date or
                    // the latest selected day, whichever is later. It is rebuilt as consecutive
                    // days and stops at the cap. For example, focus on the 10th, a click on the
                    // 14th and a maximum of 7 give the 10th to the 14th.
                    DateTime start = ((focusDate != DateTime.MinValue && focusDate < date) ? focusDate : date);
                    DateTime end = date;
                    if (selectedDates.Count > 0 && end < selectedDates[selectedDates.Count - 1])
                    {
                        end = selectedDates[selectedDates.Count - 1];
                    }
                    selectedDates.Clear();
                    while (start <= end)
                    {
                        if (selectedDates.Count == maxSelectionCount)
                        {
                            break;
                        }
                        selectedDates.Add(start);
                        start = start.AddDays(1.0);
                    }
                    break;
                }
            case SelectionMode.Replace:
                // Replace goes through the SelectedDate setter, which refreshes and notifies only
                // when the selection actually changes.
                SelectedDate = date;
                return;
            default:
                return;
        }
        RefreshSelection(notify: true);
    }

    internal void SelectWeek(DateTime date, SelectionMode mode)
    {
        if (!IsInRange(date))
        {
            return;
        }
        int maxSelectionCount = Calendar.MaxSelectionCount;
        if (maxSelectionCount == 1)
        {
            mode = SelectionMode.Replace;
        }
        switch (mode)
        {
            case SelectionMode.Replace:
                {
                    // Replace selects seven consecutive days starting at the given date.
                    focusDate = date;
                    selectedDates.Clear();
                    for (int j = 0; j < 7; j++)
                    {
                        selectedDates.Add(date.AddDays(j));
                    }
                    break;
                }
            case SelectionMode.Toggle:
                {
                    // Toggling off removes the 7 days from the clicked date; toggling on adds those
                    // not already selected, and RefreshSelection sorts the list.
                    if (selectedDates.Contains(date))
                    {
                        for (int j = 0; j < 7; j++)
                        {
                            selectedDates.Remove(date.AddDays(j));
                        }
                        break;
                    }
                    if (Calendar.Schedule != null)
                    {
                        maxSelectionCount = Math.Min(maxSelectionCount, 14);
                    }
                    // The cap is checked before adding, so a whole week can still push the count
                    // past the cap until RefreshSelection trims it.
                    if (selectedDates.Count >= maxSelectionCount)
                    {
                        return;
                    }
                    for (int j = 0; j < 7; j++)
                    {
                        if (!selectedDates.Contains(date.AddDays(j)))
                        {
                            selectedDates.Add(date.AddDays(j));
                        }
                    }
                    break;
                }
            case SelectionMode.Extend:
                {
                    DateTime start = ((focusDate != DateTime.MinValue && focusDate < date) ? focusDate : date);
                    // Extend works like SelectDay's Extend, except that the clicked week's last
                    // day, the date plus 6, is the minimum end.
                    DateTime end = date.AddDays(6.0);
                    if (selectedDates.Count > 0 && end < selectedDates[selectedDates.Count - 1])
                    {
                        end = selectedDates[selectedDates.Count - 1];
                    }
                    selectedDates.Clear();
                    while (start <= end)
                    {
                        if (selectedDates.Count == maxSelectionCount)
                        {
                            break;
                        }
                        selectedDates.Add(start);
                        start = start.AddDays(1.0);
                    }
                    break;
                }
            default:
                return;
        }
        RefreshSelection(notify: true);
    }

    internal DayElement GetHitInfo(DateTime date)
    {
        // The grid for the date's own month is searched first. If that grid exists but has no such
        // day, null is returned without checking the others.
        DateTime key = new DateTime(date.Year, date.Month, 1);
        if (grids.ContainsKey(key))
        {
            return grids[key].FindDay(date);
        }
        // Otherwise the first grid whose FindDay returns a day is used, such as a grid showing the
        // date as a leading or trailing day.
        foreach (CalendarGrid grid in grids.Values)
        {
            DayElement day = grid.FindDay(date);
            if (day != null)
            {
                return day;
            }
        }
        return null;
    }

    internal DayElement GetSelectedHitInfo() => GetHitInfo(SelectedDate);

    protected override void LayoutChildren(Graphics g)
    {
        // Positions change only when the panel is dirty, and each grid takes a cell of cellWidth
        // plus spacing.
        if (base.IsDirty)
        {
            Rectangle contentBounds = base.ContentBounds;
            Point location = contentBounds.Location;
            int column = 0;
            ArrayList children = Children;
            if (RightToLeft)
            {
                // In right-to-left order the cursor starts at the right edge and each grid's right
                // side is placed at the cursor. The first grid of a row never wraps.
                location.X += contentBounds.Width;
                int startX = location.X;
                foreach (Element item in children)
                {
                    if (column > 0 && location.X - cellWidth < contentBounds.X)
                    {
                        column = 0;
                        location.Y += cellHeight + spacing;
                        location.X = startX;
                    }
                    item.Location = new Point(location.X - item.Width, location.Y);
                    column++;
                    // A zero-width child takes a position but does not move the cursor, so the
                    // next child is placed on top of it.
                    if (item.Width > 0)
                    {
                        location.Offset(-cellWidth - spacing, 0);
                    }
                }
                return;
            }
            foreach (Element item2 in children)
            {
                if (column > 0 && location.X + cellWidth > contentBounds.Right)
                {
                    column = 0;
                    location.Y += cellHeight + spacing;
                    location.X = contentBounds.X;
                }
                item2.Location = location;
                column++;
                if (item2.Width > 0)
                {
                    location.Offset(cellWidth + spacing, 0);
                }
            }
        }
    }

    protected override void AlignChildren(Graphics g)
    {
        if (HasChildren)
        {
            Rectangle contentBounds = base.ContentBounds;
            int rowStart = 0;
            // Children are grouped into rows wherever Top increases, which relies on
            // LayoutChildren placing them top to bottom, and each row is aligned to the near side.
            int top = Children[rowStart].Top;
            for (int i = 0; i < Children.Count; i++)
            {
                int childTop = Children[i].Top;
                if (childTop > top)
                {
                    AlignHorizontally(contentBounds, Alignment.Near, rowStart, i - rowStart);
                    rowStart = i;
                    top = childTop;
                }
            }
            AlignHorizontally(contentBounds, Alignment.Near, rowStart, Children.Count - rowStart);
        }
    }

    public override void Layout(Graphics g)
    {
        cellWidth = (cellHeight = 0);
        int previousColumnCount = columnCount;
        // There are at most two passes. If the number of months that fit differs from the current
        // count, the grids are rebuilt and measured again. Bounds or cells of zero size skip the
        // fitting step.
        for (int i = 0; i < 2; i++)
        {
            foreach (Element child in Children)
            {
                if (child.IsDirty)
                {
                    child.Layout(g);
                }
                cellHeight = Math.Max(cellHeight, child.Height);
                cellWidth = Math.Max(cellWidth, child.Width);
            }
            Rectangle contentBounds = base.ContentBounds;
            if (contentBounds.Width <= 0 || contentBounds.Height <= 0 || cellHeight <= 0 || cellWidth <= 0)
            {
                continue;
            }
            // Adding one spacing lets the last cell go without a trailing gap. For example, a
            // width of 300 with 98-pixel cells and a spacing of 2 gives 302 / 100 = 3 columns.
            int rowCount = Math.Max(1, (contentBounds.Height + spacing) / (cellHeight + spacing));
            columnCount = Math.Max(1, (contentBounds.Width + spacing) / (cellWidth + spacing));
            int fitCount = Math.Min(rowCount * columnCount, monthCount);
            if (fitCount != visibleMonthCount)
            {
                visibleMonthCount = fitCount;
                columnCount = ((columnCount <= visibleMonthCount) ? columnCount : visibleMonthCount);
                RebuildMonths();
                continue;
            }
            // The edge flags depend on columnCount, so they are recomputed when the number of
            // columns changes without a rebuild.
            if (previousColumnCount != columnCount)
            {
                UpdateEdgeFlags();
            }
            break;
        }
        // Every grid is given the widest measured width so that columns line up, and grids changed
        // by that are laid out again.
        foreach (object child2 in Children)
        {
            ((Element)child2).Width = cellWidth;
        }
        foreach (Element child3 in Children)
        {
            if (child3.IsDirty)
            {
                child3.Layout(g);
            }
        }
        base.Layout(g);
    }

    internal void HandleDragOver(DayElement day)
    {
        // Dragging extends from the focus date. Holding Control switches to Toggle, which adds the
        // range from the drag anchor.
        if (isDragging && (System.Windows.Forms.Control.MouseButtons & MouseButtons.Left) != 0)
        {
            SelectionMode mode = SelectionMode.Extend;
            if ((System.Windows.Forms.Control.ModifierKeys & Keys.Control) != 0)
            {
                mode = SelectionMode.Toggle;
            }
            SelectDay(day.Date, mode);
        }
    }

    internal void HandleMouseDown(DayElement day)
    {
        if ((System.Windows.Forms.Control.MouseButtons & MouseButtons.Left) != 0)
        {
            isDragging = true;
            // The anchor is set before SelectDay, so a Control-click adds just the clicked day as
            // a one-day range.
            dragStartDate = day.Date;
            SelectionMode mode = SelectionMode.Replace;
            if ((System.Windows.Forms.Control.ModifierKeys & Keys.Control) != 0)
            {
                mode = SelectionMode.Toggle;
            }
            // Shift is checked after Control, so Shift+Control extends rather than toggles.
            if ((System.Windows.Forms.Control.ModifierKeys & Keys.Shift) != 0)
            {
                mode = SelectionMode.Extend;
            }
            SelectDay(day.Date, mode);
        }
    }

    internal void EndDrag()
    {
        // Clearing the anchor makes later Toggle calls add single days again, and LostFocus and
        // MouseUp do the same.
        isDragging = false;
        dragStartDate = DateTime.MinValue;
    }

    public override void OnLostFocus(EventArgs e)
    {
        isDragging = false;
        dragStartDate = DateTime.MinValue;
        base.OnLostFocus(e);
    }

    public override void OnMouseUp(MouseEventArgs e)
    {
        isDragging = false;
        dragStartDate = DateTime.MinValue;
        base.OnMouseUp(e);
    }

    internal void HandleMouseWheel(MouseEventArgs e)
    {
        // A negative delta, wheel down, moves forward. Exactly Control alone steps a year, and any
        // other modifier state steps a month. The move goes through the DisplayMonth setter, so
        // the selection shifts too.
        DateTime dateTime = ((System.Windows.Forms.Control.ModifierKeys != Keys.Control) ? DisplayMonth.AddMonths((e.Delta < 0) ? 1 : (-1)) : DisplayMonth.AddYears((e.Delta < 0) ? 1 : (-1)));
        DisplayMonth = dateTime;
    }
}
