/*
 * Builds and drives one month-view section of the schedule, a grid of week rows by seven day
 * columns. The constructor lays out the corner cell, the weekday name row, the week tab column and
 * the day cells, using styles taken from the shared color palette. It can hide non-working-day
 * columns, then adds the section to the view and restores the selection. GetCell and GetHeader map
 * a date to its cell from its day offset from FirstDate; highlighting, scrolling, hit testing and
 * keyboard movement all rely on that mapping.
 */
using C1.Framework;
using C1.Schedule;
using C1.Win.Schedule;
using C1.Win.Schedule.UI;
using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Month-view week section: a 2×2 outer grid with the corner at [1,1], weekday names at [1,2], week
/// tabs at [2,1] and the day cells at [2,2].
/// </summary>
internal class MonthGroup : WeekSectionBase
{
    internal UniformGridPanel WeekNumberGrid;
    internal Style MonthBodyStyle;
    internal Style PastDayStyle;
    internal UniformGridPanel WeekdayHeaderGrid = new UniformGridPanel(1, 7);
    /// <summary>
    /// Set from the view's WeekTabsEnabled flag; when false, non-working weekday columns are
    /// hidden.
    /// </summary>
    private bool showNonWorkingDays = true;

    internal Style WeekTabStyle
    {
        get
        {
            return ColorPalette.WeekTabStyle;
        }
    }

    internal MonthGroup(MonthView view, DayCollection days, DateTime start, DateTime end, ScheduleGroupItem groupItem)
        : base(view, days, start, 2, 2, groupItem)
    {
        // With no visible days the section is left empty and is not added to the view.
        if (VisibleDays.Count == 0)
        {
            return;
        }

        showNonWorkingDays = view.WeekTabsEnabled;
        HeaderRowIndex = 2;

        Style headerStyle;
        // Only grouped controls with Office 2007 group tabs recolor the grid header. The day
        // header border color becomes the background, the month grid border the border, and
        // MonthGridText the text, which AdjustForeColor may still shift for contrast.
        if (ScheduleControl.IsGrouped && Theme.GroupTabStyle == GroupTabStyle.Office2007)
        {
            headerStyle = Palette.ApplyColors(ColorPalette.MonthViewGridHeaderStyle, ColorPalette.DayHeaderBorder, Color.Empty, ColorPalette.MonthGridBorder);
            if (ColorPalette.MonthGridText != Color.Empty)
            {
                headerStyle.ForeColor = ColorPalette.MonthGridText;
            }
            Palette.AdjustForeColor(headerStyle);
        }
        else
        {
            headerStyle = ColorPalette.MonthViewGridHeaderStyle;
        }

        // The corner cell shares the header's colors but has no border.
        Style cornerStyle = headerStyle.Clone();
        cornerStyle.Border = new Thickness(0);
        this[1, 1].Element = new ValueElement(cornerStyle, "");
        string dayNameFormat = Theme.MonthViewGridHeader.Format;
        this[1, 2].Element = WeekdayHeaderGrid;

        // Weekday names come from FirstDate and the six days after it, so the column order follows
        // the first displayed date.
        for (int i = 0; i < 7; i++)
        {
            WeekdayHeaderGrid[0, i].Element = new ValueElement(headerStyle, FirstDate.AddDays(i).ToString(dayNameFormat, CalendarSettings.CultureInfo));
        }

        // One row per full week. Example: from Monday Jan 1 to Sunday Feb 4, (34 + 1) / 7 = 5
        // rows.
        ContentArea = new UniformGridPanel(((end - start).Days + 1) / 7, 7);
        LayerManager.Children.Add(ContentArea);
        this[2, 2].Element = LayerManager;
        WeekNumberGrid = new UniformGridPanel(ContentArea.Rows.Count, 1);
        this[2, 1].Element = WeekNumberGrid;

        MonthBodyStyle = BaseStyle.Clone();
        // Past days use this style, which uses the palette's alternate-month color when one is
        // set.
        if (ColorPalette.AlternateMonth != Color.Empty)
        {
            MonthBodyStyle.BackColor = ColorPalette.AlternateMonth;
        }

        DayStyle = ColorPalette.MonthDayHeaderStyle.Clone();
        AlternateStyle = ColorPalette.MonthDayHeaderSelectedStyle.Clone();

        // A transparent, flat day style is filled in: current days get the base background and
        // past days get the month body background, on the hot state as well. Otherwise past days
        // share the same DayStyle instance.
        if (DayStyle.BackColor == Color.Transparent && DayStyle.GradientMode == GradientMode.None)
        {
            DayStyle.BackColor = BaseStyle.BackColor;
            PastDayStyle = DayStyle.Clone();
            PastDayStyle.BackColor = MonthBodyStyle.BackColor;
            if (DayStyle.Hot != null)
            {
                PastDayStyle.Hot.BackColor = MonthBodyStyle.BackColor;
                DayStyle.Hot.BackColor = BaseStyle.BackColor;
            }
        }
        else
        {
            PastDayStyle = DayStyle;
        }

        int row = 0;
        Style weekTabBackStyle = new Style();
        weekTabBackStyle.BackColor = headerStyle.BackColor;
        weekTabBackStyle.BorderColor = ColorPalette.MonthDayHeaderStyle.BorderColor;
        weekTabBackStyle.Border = new Thickness(0, 0, 1, 0);
        Style tabStyle = WeekTabStyle.Clone();
        string dayFormat = Theme.ShortMonthDayFormat;
        DateTime today = DateTime.Today;

        // Walks day by day from start to end, filling one row per week and giving each row a week
        // tab.
        while (start <= end)
        {
            WeekNumberGrid[row, 0].Element = new WeekTabPanel(weekTabBackStyle, this, start, tabStyle);
            for (int col = 0; col < 7; col++)
            {
                // Days before today are created with the past flag and the past/month-body styles;
                // today and later days get no explicit styles.
                if (start >= today)
                {
                    ContentArea[row, col].Element = DayCellPanel.CreateStyled(this, start, false, null, null, CalendarSettings.CultureInfo, dayFormat);
                }
                else
                {
                    ContentArea[row, col].Element = DayCellPanel.CreateStyled(this, start, true, PastDayStyle, MonthBodyStyle, CalendarSettings.CultureInfo, dayFormat);
                }
                start = start.AddDays(1d);
            }
            row++;
        }

        // Nothing is hidden when the calendar settings report no working days, since that would
        // hide every column.
        if (!showNonWorkingDays && !CalendarSettings.NoWorkingDays)
        {
            for (int i = 0; i < 7; i++)
            {
                if (!CalendarSettings.WorkDays.Contains(FirstDate.AddDays(i).DayOfWeek))
                {
                    // Weekday headers and day cells hide together so the columns stay aligned.
                    ContentArea.Columns[i].Visible = WeekdayHeaderGrid.Columns[i].Visible = false;
                }
            }
        }

        // The cells must exist before the section is added and laid out, and before SelectRange
        // looks them up.
        RebuildCells();
        ScheduleView.Children.Add(this);
        RefreshLayout();

        // With no group selected, this group becomes the selected one and takes the current date
        // range.
        if (ScheduleControl.SelectedGroupItem == null)
        {
            GroupItem.IsSelected = true;
        }

        if (GroupItem.IsSelected)
        {
            SelectRange(ScheduleControl.CurrentDate, ScheduleControl.FocusEnd);
        }
    }

    /// <summary>
    /// Switches the trimmed date pattern from the previous date's header to the new one. A previous
    /// date on the first of a month keeps its pattern.
    /// </summary>
    internal void HighlightDays(DateTime previousDate, DateTime date)
    {
        DateCellElement header = null;

        if (previousDate.Day > 1)
        {
            header = GetHeader(previousDate);
            if (header != null)
            {
                header.UseTrimmedPattern = false;
            }
        }

        header = GetHeader(date);
        if (header != null)
        {
            header.UseTrimmedPattern = true;
        }

        // With weekends hidden, it scans ahead the view's week count and marks the first header
        // found in each new month. Example: from Jan 29 the scan reaches Feb 1, or the next
        // visible day when Feb 1's column is hidden.
        if (!ScheduleControl.ShowWeekends)
        {
            DateTime last = date.AddDays(7 * ((MonthView)ScheduleView).WeekCount);
            int month = date.Month;

            while (date < last)
            {
                date = date.AddDays(1d);
                if (date.Month != month)
                {
                    header = GetHeader(date);
                    if (header != null)
                    {
                        header.UseTrimmedPattern = true;
                        month = date.Month;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Maps a date to its cell by day offset from FirstDate. Example: 16 days in gives row 2,
    /// column 2. Dates before FirstDate give a negative column (−3 days gives row 0, column −3) and
    /// return null, as do dates after the last row.
    /// </summary>
    protected override AppointmentGroupCell GetCell(DateTime date)
    {
        int row = (date.Date - FirstDate).Days / 7;
        int col = (date.Date - FirstDate).Days % 7;

        if (row < 0 || row > ContentArea.Rows.Count - 1 || col < 0)
        {
            return null;
        }

        // Child 1 of a day panel is its appointment cell; GetHeader uses child 0, the date header.
        return (AppointmentGroupCell)ContentArea[row, col].Element.Children[1];
    }

    protected override DateCellElement GetHeader(DateTime date)
    {
        int row = (date.Date - FirstDate).Days / 7;
        int col = (date.Date - FirstDate).Days % 7;

        if (row < 0 || row > ContentArea.Rows.Count - 1 || col < 0)
        {
            return null;
        }

        // A hidden column moves on to the next visible day, wrapping to the next row. Past the
        // last row there is no next day, and null is returned.
        while (!ContentArea.Columns[col].Visible)
        {
            col++;
            if (col > 6)
            {
                col = 0;
                if (row == ContentArea.Rows.Count - 1)
                {
                    return null;
                }
                row++;
            }
        }

        // A hidden column or an empty slot yields no header.
        if (!ContentArea.Columns[col].Visible || ContentArea[row, col].Element == null)
        {
            return null;
        }

        return (DateCellElement)ContentArea[row, col].Element.Children[0];
    }

    internal override Element GetElementAt(Point point)
    {
        // Converts to content-area coordinates by removing the section's left edge, the day
        // column's offset, the parent's top, the header row's top and the content area's top.
        point = new Point(point.X - Left - Columns[2].Left, point.Y - Parent.Top - Rows[HeaderRowIndex].Top - ContentArea.Top);
        return FindCellAt(point);
    }

    internal override bool LayoutNavigationButtons()
    {
        if (base.LayoutNavigationButtons())
        {
            // Only the left-to-right layout is adjusted: Previous is aligned with the day column's
            // left edge and Next with the right edge, short of the last column.
            if (!RightToLeft)
            {
                PreviousButton.Left = Left + Columns[2].Left;
                NextButton.Left = Left + Width - Columns[Columns.Count - 1].Width - NextButton.Width;
            }
            return true;
        }
        return false;
    }

    public override void OnKeyDown(KeyEventArgs e)
    {
        TimeSpan offset = TimeSpan.Zero;

        switch (e.KeyCode)
        {
            case Keys.Left:
                // Left and Right swap direction in right-to-left layouts; Up and Down move a week,
                // and Page keys move by the view's date count.
                offset = RightToLeft ? TimeSpan.FromDays(1d) : TimeSpan.FromDays(-1d);
                break;
            case Keys.Right:
                offset = RightToLeft ? TimeSpan.FromDays(-1d) : TimeSpan.FromDays(1d);
                break;
            case Keys.Up:
                offset = TimeSpan.FromDays(-7d);
                break;
            case Keys.Down:
                offset = TimeSpan.FromDays(7d);
                break;
            case Keys.PageDown:
                offset = TimeSpan.FromDays(ScheduleView.DateCount);
                break;
            case Keys.PageUp:
                offset = TimeSpan.FromDays(-ScheduleView.DateCount);
                break;
        }

        // Other keys leave the offset at zero and the event unhandled.
        if (offset.Ticks != 0L)
        {
            MoveSelection(offset);
            e.Handled = true;
            ScheduleView.SelectDate(null);
        }
    }

    internal override void ScrollToDate(DateTime date)
    {
        // The day panel holding the cell is what gets scrolled into view.
        AppointmentGroupCell cell = GetCell(date);
        ((MonthView)ScheduleView).ScrollIntoView(cell.Parent);
    }

    internal override AppointmentElement CreateAppointmentItem(Appointment appointment, DateTime start, DateTime end)
    {
        // Month-view appointments use the theme's flags for showing start and end times.
        AppointmentElement element = new AppointmentElement(ScheduleView, appointment, true, Theme.ShowTimeMonthView, Theme.ShowEndTimeMonthView, start, end);
        AppointmentItems.Add(element);
        // Marks the section dirty so the new item is included in the next layout.
        SetDirty(true);
        return element;
    }
}
