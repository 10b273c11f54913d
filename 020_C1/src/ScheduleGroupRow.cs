/*
 * Builds one horizontal timeline row for a schedule group. The row is a four-column grid: a
 * 10-pixel margin, a header tab, a 2-pixel border line, and a scroll panel that holds one
 * AppointmentBlock per ruler slot. The constructor creates the slots, registers each one in
 * SlotsByTime by its start time, then sets the initial selected range and highlights it.
 * RefreshLayout lays appointments out horizontally, and SetAppointmentMap turns that layout into
 * pixel bounds, growing the row when appointments stack. Mouse and keyboard handlers change
 * ScheduleControl's selected range or FocusEnd, then call RefreshContent to clear and
 * GetContentWidth to re-highlight. The horizontal scroll offset is shared through
 * ScrollableDayView.ScrollOffset.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Schedule;
using C1.Win.Schedule;
using C1.Win.Schedule.UI;

/// <summary>
/// Timeline row of one schedule group
/// </summary>
internal class ScheduleGroupRow : DayColumnBase
{
    /// <summary>
    /// Number of slots, one less than the ruler's date count, because the ruler's last date only
    /// marks where the final slot ends. Every ContentArea column index is checked against it.
    /// </summary>
    private int slotCount;

    /// <summary>
    /// Eight slot styles: work or free time, with or without the hour border, each in a normal and
    /// a "Light" form. PrepareStyles creates all of them and the constructor picks one pair per
    /// slot.
    /// </summary>
    private Style workHourStyle;
    private Style freeHourStyle;
    private Style workHourBorderStyle;
    private Style freeHourBorderStyle;
    private Style workHourLightStyle;
    private Style freeHourLightStyle;
    private Style workHourLightBorderStyle;
    private Style freeHourLightBorderStyle;

    /// <summary>
    /// Order matters. The border variants are cloned before the light left edge is written to the
    /// plain styles, so the border variants end up with WorkHourBorder or FreeHourBorder and the
    /// plain ones with the light colors. A palette color equal to Color.Empty leaves the cloned
    /// edge unchanged.
    /// </summary>
    private void PrepareStyles()
    {
        WorkHourStyle = ColorPalette.WorkSlotStyle.Clone();
        FreeHourStyle = ColorPalette.FreeSlotStyle.Clone();
        // Thickness is (left, top, right, bottom), as the per-day clone in the constructor shows.
        // Slots have no right edge, so each slot's left edge acts as the divider, and the bottom
        // edge is transparent.
        WorkHourStyle.BorderEdges.Bottom = FreeHourStyle.BorderEdges.Bottom = System.Drawing.Color.Transparent;
        WorkHourStyle.Border = new Thickness(1, 1, 0, 1);
        FreeHourStyle.Border = new Thickness(1, 1, 0, 1);
        WorkHourBorderStyle = WorkHourStyle.Clone();
        if (ColorPalette.WorkHourBorder != System.Drawing.Color.Empty)
            WorkHourBorderStyle.BorderEdges.Left = ColorPalette.WorkHourBorder;
        if (ColorPalette.WorkHourLightBorder != System.Drawing.Color.Empty)
            WorkHourStyle.BorderEdges.Left = ColorPalette.WorkHourLightBorder;
        FreeHourBorderStyle = FreeHourStyle.Clone();
        if (ColorPalette.FreeHourBorder != System.Drawing.Color.Empty)
            FreeHourBorderStyle.BorderEdges.Left = ColorPalette.FreeHourBorder;
        if (ColorPalette.FreeHourLightBorder != System.Drawing.Color.Empty)
            FreeHourStyle.BorderEdges.Left = ColorPalette.FreeHourLightBorder;
        // The Light variants are cloned last so they inherit the finished left edges, and only
        // their back color differs. That color is SelectedSlot, or the selected month-day header
        // back color when SelectedSlot is Empty.
        WorkHourLightStyle = WorkHourStyle.Clone();
        FreeHourLightStyle = FreeHourStyle.Clone();
        FreeHourLightBorderStyle = FreeHourBorderStyle.Clone();
        WorkHourLightBorderStyle = WorkHourBorderStyle.Clone();
        WorkHourLightStyle.BackColor = WorkHourLightBorderStyle.BackColor = FreeHourLightStyle.BackColor = FreeHourLightBorderStyle.BackColor =
            ColorPalette.SelectedSlot == System.Drawing.Color.Empty ? ColorPalette.MonthDayHeaderSelectedStyle.BackColor : ColorPalette.SelectedSlot;
    }

    /// <summary>
    /// Plain accessors over the style fields; PrepareStyles fills them and the constructor reads
    /// them for each slot.
    /// </summary>
    internal Style WorkHourStyle
    {
        get { return workHourStyle; }
        set { workHourStyle = value; }
    }

    internal Style FreeHourStyle
    {
        get { return freeHourStyle; }
        set { freeHourStyle = value; }
    }

    internal Style WorkHourBorderStyle
    {
        get { return workHourBorderStyle; }
        set { workHourBorderStyle = value; }
    }

    internal Style FreeHourBorderStyle
    {
        get { return freeHourBorderStyle; }
        set { freeHourBorderStyle = value; }
    }

    internal Style WorkHourLightStyle
    {
        get { return workHourLightStyle; }
        set { workHourLightStyle = value; }
    }

    internal Style FreeHourLightStyle
    {
        get { return freeHourLightStyle; }
        set { freeHourLightStyle = value; }
    }

    internal Style WorkHourLightBorderStyle
    {
        get { return workHourLightBorderStyle; }
        set { workHourLightBorderStyle = value; }
    }

    internal Style FreeHourLightBorderStyle
    {
        get { return freeHourLightBorderStyle; }
        set { freeHourLightBorderStyle = value; }
    }

    /// <summary>
    /// Constructor
    /// </summary>
    internal ScheduleGroupRow(TimeLineView gantt, IList<DateTime> days, TimeRulerPanel ruler, ScheduleGroupItem item)
        : base(gantt, days, ruler, item, 1, 4)
    {
        // set timerule style
        this.Style.BackColor = Theme.TimeLine.BackColor;
        // Column 0 is a margin, column 1 holds the header tab, column 2 holds the border line
        // built below, and column 3 holds the scroll panel.
        this.Columns[0].Width = 10;
        this.Columns[1].Width = -1;
        this.Columns[2].Width = 2;

        //add left and right line
        Style borderStyle = new Style();
        borderStyle.Padding = new Thickness(0, 0, 0, 0);
        // Only the right edge is drawn, 2 pixels wide, which matches the 2-pixel width of column
        // 2.
        borderStyle.Border = new Thickness(0, 0, 2, 0);
        borderStyle.BorderColor = Theme.TimeLine.BorderColor;
        this[0, 2].Element = new Element(borderStyle);

        // create header
        if (this.OwnerObject != null && !ColorHelper.IsEmptyOrTransparent(OwnerObject.Color))
        {
            // The header takes the owner object's color when it has one that is neither empty nor
            // transparent. Otherwise it uses the day header border color, and Office2016 also uses
            // that color for the border instead of the general border color.
            HeaderStyle = Palette.ApplyColors(
                        ColorPalette.CalendarTitleStyle, OwnerObject.Color, Color.Empty, ColorPalette.GetBorderColor()
                        );
        }
        else if (Theme.GroupTabStyle == GroupTabStyle.Office2016)
        {
            HeaderStyle = Palette.ApplyColors(
                       ColorPalette.CalendarTitleStyle, ColorPalette.GetDayHeaderBorderColor(), Color.Empty, ColorPalette.GetDayHeaderBorderColor()
                       );
        }
        else
        {
            HeaderStyle = Palette.ApplyColors(
                        ColorPalette.CalendarTitleStyle, ColorPalette.GetDayHeaderBorderColor(), Color.Empty, ColorPalette.GetBorderColor()
                        );
        }
        // Under the Flat tab style, a border that would match the back color is replaced by the
        // palette border, so the tab outline stays visible.
        if (Theme.GroupTabStyle == GroupTabStyle.Flat)
        {
            // in flat use border for back color
            if (HeaderStyle.BorderColor == HeaderStyle.BackColor)
            {
                HeaderStyle.BorderColor = ColorPalette.Border;
            }
        }
        else if (Theme.GroupTabStyle == GroupTabStyle.Office2016)
        {
            HeaderStyle.Font = Theme.NavigationPane.Font;
        }
        HeaderStyle.Border = new Thickness(1);
        HeaderStyle.GradientMode = GradientMode.NoGradient;
        HeaderStyle.Padding = new Thickness(1, 2);
        HeaderStyle.WordWrap = true;
        HeaderStyle.HorizontalAlignment = HeaderStyle.VerticalAlignment = Alignment.Near;
        Palette.AdjustForeColor(HeaderStyle);
        // The header's text direction follows the owning control's RightToLeft setting.
        HeaderStyle.RightToLeft = ((Control)ScheduleControl).RightToLeft == System.Windows.Forms.RightToLeft.Yes;

        //set hot header style
        HeaderStyle.Hot = HeaderStyle.Clone();
        if (HeaderStyle.Font != null)
        {
            // The hover style is a copy of the header style in bold. It is skipped when no font is
            // set.
            HeaderStyle.Hot.Font = new System.Drawing.Font(HeaderStyle.Font, System.Drawing.FontStyle.Bold);
        }
        // Handlers of BeforeGroupHeaderFormat may replace the style and supply HTML. The header is
        // built from e.Style, so a replacement style takes effect.
        BeforeGroupHeaderFormatEventArgs e =
            new BeforeGroupHeaderFormatEventArgs(
        GroupItem, HeaderStyle, GroupTabStyle.FullWidth);
        ScheduleControl.RaiseBeforeGroupHeaderFormat(e);
        HeaderStyle = e.Style;
        HeaderElement = new ScheduleGroupTabPanel(e.Html, GroupItem, HeaderStyle, Theme.TimeLine);
        this[0, 1].Element = HeaderElement;

        //set slot style
        PrepareStyles();
        // Example: a ruler with 49 dates gives 48 slots.
        slotCount = ruler.Dates.Count - 1;
        // Keeps the view's shared ScrollOffset in step with this row's horizontal scrolling;
        // RestoreScrollPosition reads it back.
        ScrollPanel.ScrollPositionChanged += new EventHandler(_timeRuler_ScrollPositionChanged);
        //put time ruler into grid
        this[0, 3].Element = ScrollPanel;

        //set Appointment space
        ContentArea = new UniformGridPanel(1, slotCount);
        // LayerManager shares SlotsByTime and AppointmentItems with this row and holds the slot
        // grid as a child. Setting it as the scroll content makes slots and appointments scroll
        // together.
        LayerManager = new AppointmentPanel(SlotsByTime, AppointmentItems);
        LayerManager.Children.Add(ContentArea);
        ScrollPanel.ContentElement = LayerManager;

        //set slot state
        for (int i = 0; i < this.slotCount; i++)
        {
            DateTime current = ScheduleGrid.Dates[i];
            // True when the slot starts on a whole hour: 9:00 gives the hour-border style, 9:30
            // the plain one.
            bool existWhiteLine = current.TimeOfDay.Minutes % 60 == 0;
            DateTime next = current.Add(ViewTimeScale);

            // WorkTime starts as "working day and working interval". BeforeTimeFormat handlers may
            // change it and set a Background, and both are read back below.
            BeforeTimeFormatEventArgs timeFormatArgs =
                new BeforeTimeFormatEventArgs(
            GroupItem, current, ViewTimeScale,
            CalendarSettings.IsWorkingDay(current) && CalendarSettings.IsWorkingInterval(current, next));
            ScheduleControl.RaiseBeforeTimeFormat(timeFormatArgs);

            Style style;
            Style styleBitmap;
            if (timeFormatArgs.WorkTime)
            {
                style = existWhiteLine ? WorkHourBorderStyle : WorkHourStyle;
                styleBitmap = existWhiteLine ? WorkHourLightBorderStyle : WorkHourLightStyle;
            }
            else
            {
                style = existWhiteLine ? FreeHourBorderStyle : FreeHourStyle;
                styleBitmap = existWhiteLine ? FreeHourLightBorderStyle : FreeHourLightStyle;
            }
            // hide item's left line
            if (i > 0)
            {
                // The first slot of a new calendar date gets a cloned style with a 2-pixel left
                // edge in the ruler border color. The styles are cloned so the shared styles used
                // by other slots stay unchanged. With 30-minute slots, for example, 0:00 after the
                // previous day's 23:30 gets this edge.
                if (current.Date != ScheduleGrid.Dates[i - 1].Date)
                {
                    style = style.Clone(); styleBitmap = styleBitmap.Clone();
                    style.Border = new Thickness(2, style.Border.Top, style.Border.Right, style.Border.Bottom);
                    styleBitmap.Border = new Thickness(2, styleBitmap.Border.Top, styleBitmap.Border.Right, styleBitmap.Border.Bottom);
                    style.BorderEdges.Left = styleBitmap.BorderEdges.Left = Theme.TimeLineRuler.BorderColor;
                }
            }
            // Each slot is stored twice: in grid column i for hit testing and drawing, and in
            // SlotsByTime keyed by its start time for layout and lookup.
            AppointmentBlock slot = AppointmentBlock.Create(timeFormatArgs.Background, style, styleBitmap, current, ViewTimeScale);
            ContentArea[0, i].Element = slot;
            SlotsByTime.Add(current, slot);
        }
        // The initial selection runs from CurrentDate to FocusEnd. A selection of a day or more is
        // narrowed. With a sub-day scale it becomes one TimeScale from FirstVisibleTime, or from
        // StartDayTime when FirstVisibleTime is zero; for example 8:00 with 30 minutes gives
        // 8:00–8:30. Otherwise it becomes the whole current day.
        DateTime startDateTimeValue = ScheduleControl.CurrentDate;
        DateTime endDateTimeValue = ScheduleControl.FocusEnd;
        TimeSpan changedValue = endDateTimeValue.Subtract(startDateTimeValue);
        if (changedValue.TotalDays >= 1)
        {
            if (ViewTimeScale.TotalDays < 1) // less than one day
            {
                startDateTimeValue = ScheduleControl.CurrentDate.Add(ScheduleControl.Settings.FirstVisibleTime.Ticks > 0 ? ScheduleControl.Settings.FirstVisibleTime : CalendarSettings.StartDayTime);
                endDateTimeValue = startDateTimeValue.Add(CalendarSettings.TimeScale);
            }
            else
            {
                startDateTimeValue = ScheduleControl.CurrentDate.Date;
                endDateTimeValue = startDateTimeValue.AddDays(1);
            }
        }

        // When the start date is outside the displayed dates, its offset from its own first week
        // day is kept and applied to the first week day of DisplayedDates[0]. If that still falls
        // outside, the first displayed date is used. The time of day is kept, and an end at
        // midnight becomes the next day.
        if (startDateTimeValue.Date < DisplayedDates[0] ||
            startDateTimeValue.Date > DisplayedDates[DisplayedDates.Count - 1]) // out of range, need move to valid date
        {
            TimeSpan changedDays = startDateTimeValue.Subtract(ScheduleView.days.GetFirstWeekDay(startDateTimeValue));
            int count = (int)changedDays.TotalDays;
            DateTime relativeDateTimeValue = ScheduleView.days.GetFirstWeekDay(DisplayedDates[0]);
            DateTime tempValue = relativeDateTimeValue.AddDays(count);
            if (tempValue < DisplayedDates[0] || tempValue > DisplayedDates[DisplayedDates.Count - 1])
            {
                tempValue = DisplayedDates[0];
            }
            startDateTimeValue = tempValue.Add(startDateTimeValue.TimeOfDay);
            TimeSpan tempTs = endDateTimeValue.TimeOfDay;
            endDateTimeValue = tempTs.Ticks == 0 ? tempValue.AddDays(1) : tempValue.Add(endDateTimeValue.TimeOfDay);
        }

        // If no group is selected yet, this row's group becomes selected. The selected row then
        // highlights the slots in the new range.
        ScheduleControl.SetSelectedRange(startDateTimeValue, endDateTimeValue);
        if (ScheduleControl.SelectedGroupItem == null)
        {
            this.GroupItem.IsSelected = true;
        }
        if (this.GroupItem.IsSelected)
        {
            GetContentWidth();
        }
    }

    /// <summary>
    /// Walks the selected interval in ViewTimeScale steps and skips dates that are not displayed.
    /// Each step's time must exactly match a ruler date, so times not aligned to a slot start are
    /// skipped. Matching slots are highlighted and added to SelectedItems. Earlier highlights are
    /// not cleared here, so callers run RefreshContent first.
    /// </summary>
    internal void GetContentWidth()
    {
        for (DateTime time = ScheduleControl.SelectedInterval.Start; time < ScheduleControl.SelectedInterval.End; time = time.Add(ViewTimeScale))
        {
            if (DisplayedDates.IndexOf(time.Date) < 0)
            {
                continue;
            }
            int index = ScheduleGrid.Dates.IndexOf(time);
            if (index >= 0 && index < this.slotCount)
            {
                AppointmentBlock slot = this.ContentArea[0, index].Element as AppointmentBlock;
                if (slot != null)
                {
                    slot.IsHighlighted = true;
                    SelectedItems.Add(slot);
                }
            }
        }
    }

    /// <summary>
    /// Clears the current slot selection through the base class; every selection change below calls
    /// this before GetContentWidth.
    /// </summary>
    internal override void RefreshContent()
    {
        base.ClearSelection();
    }

    /// <summary>
    /// Moves the selection to the slot at time. A date before or after the displayed range sets
    /// moveDateCount to -1 or +1 and the view pages instead.
    /// </summary>
    internal override void SelectAppointmentAt(DateTime time, bool forward)
    {
        // do original cycle move
        DateTime date = time.Date;

        int moveDateCount = 0;
        if (date < DisplayedDates[0])
        {
            moveDateCount = -1;
        }
        else if (date > DisplayedDates[DisplayedDates.Count - 1])
        {
            moveDateCount = 1;
        }
        else
        {
            // A date inside the range but not displayed, such as a hidden week day, snaps to the
            // next displayed date when moving forward and to the previous one when moving back,
            // keeping the time of day.
            if (!DisplayedDates.Contains(date))
            {
                // current day is not in week days, so move it.
                if (forward)
                {
                    for (int i = 0; i < DisplayedDates.Count; i++)
                    {
                        if (date < DisplayedDates[i])
                        {
                            time = DisplayedDates[i].Add(time.TimeOfDay);
                            break;
                        }
                    }
                }
                else
                {
                    for (int i = DisplayedDates.Count - 1; i >= 0; i--)
                    {
                        if (date > DisplayedDates[i])
                        {
                            time = DisplayedDates[i].Add(time.TimeOfDay);
                            break;
                        }
                    }
                }
            }
            ScheduleControl.SetSelectedRange(time, time.Add(ViewTimeScale));
            RefreshContent();
            GetContentWidth();
            return;
        }
        ScheduleControl.SetSelectedRange(time, time.Add(ViewTimeScale));
        // Pages by the number of displayed dates. Example: with 5 displayed dates, moving back
        // navigates to DisplayedDates[0] minus 5 days.
        ScheduleView.NavigateTo(DisplayedDates[0].AddDays(moveDateCount * DisplayedDates.Count), false);
    }

    internal override void RefreshLayout()
    {
        // While the view's layout is suspended nothing is rebuilt; a later call does the work.
        if (ScheduleView.IsLayoutSuspended)
        {
            return;
        }
        // Clears the cells, re-adds every appointment element to LayerManager, and computes
        // horizontal slot spans into appCollections. SetAppointmentMap then converts those spans
        // into pixel bounds.
        ClearCells(false);

        foreach (AppointmentElement item in AppointmentItems)
        {
            LayerManager.Add(item);
        }
        Dictionary<Appointment, SlotLayout> appCollections =
            new Dictionary<Appointment, SlotLayout>();
        SlotLayout.LayoutAppointments(this, LayoutMode.Horizontal, ref SlotsByTime, ref appCollections);
        this.SetAppointmentMap(appCollections);
        base.SetDirty(true);
    }

    internal override AppointmentElement CreateAppointmentItem(Appointment dayAppointment, DateTime start, DateTime end)
    {
        // Returns null for an appointment this row already shows or one not visible on start's
        // date. Otherwise the element is added and the whole row is laid out again on each call.
        if (ContainsAppointment(dayAppointment))
        {
            return null;
        }
        if (!IsAppointmentVisibleOnDay(dayAppointment, start.Date))
        {
            return null;
        }
        AppointmentElement map = new AppointmentElement(ScheduleView, dayAppointment, true, false, false, start, end);
        AppointmentItems.Add(map);
        this.RefreshLayout();
        return map;
    }

    /// <summary>
    /// set Appointment Rectangle
    /// </summary>
    /// <param name="slots"></param>
    private void SetAppointmentMap(Dictionary<Appointment, SlotLayout> slots)
    {
        // With zero height no pixel bounds can be derived, so positions keep their previous
        // values.
        if (this.Bounds.Height == 0)
        {
            return;
        }
        // get slot height
        int height = 0;
        // Row height comes from the first slot whose Height is nonzero. 10 pixels are reserved,
        // and the same 10 are added back when the row grows below.
        foreach (TimeRangePanel slot in SlotsByTime.Values)
        {
            if (height == 0)
            {
                height = slot.Height;
            }
        }
        int slotHeight = height - 10;
        double totalMinutes = ViewTimeScale.TotalMinutes;
        bool rtl = this.RightToLeft;
        for (int i = 0; i < this.AppointmentItems.Count; i++)
        {
            AppointmentElement item = this.AppointmentItems[i];
            Appointment app = item.BoundAppointment;
            // An appointment missing from the layout result is removed from the row.
            if (!slots.ContainsKey(app))
            {
                RemoveItem(item);
                continue;
            }

            SlotLayout view = slots[app];
            TimeRangePanel start = null;
            TimeRangePanel end = null;
            // Finds the first and last slots of the first contiguous run of slots holding this
            // item. The loop stops at the first slot after that run.
            foreach (TimeRangePanel slot in view)
            {
                if (slot.ContainsBlock(item) == true)
                {
                    if (start == null)
                    {
                        start = slot;
                    }
                    end = slot;
                }
                else if (start != null)
                {
                    break;
                }
            }
            if (start == null)
            {
                RemoveItem(item);
                continue;
            }

            // In right-to-left layout, start and end are swapped, so x1 begins at the slot holding
            // the item's end and y is the far edge of the slot holding its beginning.
            if (rtl)
            {
                TimeRangePanel temp = start;
                start = end;
                end = temp;

                int x1 = start.Left;
                int y = end.Left + end.Width;
                // When the item ends before its slot does, x1 moves by the unused part of the
                // slot. A slot end at midnight counts as 1440 minutes. Example: a 60-minute,
                // 60-pixel slot ending at 10:00 with ViewEnd 9:30 gives x1 += 60 * (600 - 570) /
                // 60 = 30.
                if (item.ViewEnd < start.End)
                {
                    double minutes = start.End.TimeOfDay.TotalMinutes;
                    if (minutes == 0)
                    {
                        minutes = 1440;
                    }
                    x1 += (int)(start.Width * (minutes - item.ViewEnd.TimeOfDay.TotalMinutes) / totalMinutes);
                }

                // An item whose x1 lies before this scroll-dependent offset is clamped to it, but
                // never past its own far edge y.
                int contentRight = ScrollPanel.ContentElement.Bounds.Width - ScrollPanel.ContentBounds.Width + ScrollPanel.ScrollPosition.X - 3;
                if (x1 < contentRight)
                {
                    x1 = Math.Min(y, contentRight);
                }
                item.Left = x1;
                // Full width when the appointment starts at or before the first slot's start.
                // Otherwise the part of that slot before app.Start is cut off, never going below
                // 0.
                if (app.Start <= end.Start)
                {
                    item.Width = (y - item.Left);
                }
                else
                {
                    item.Width = Math.Max(0, (y - item.Left) - (int)(end.Width * (app.Start.TimeOfDay.TotalMinutes - end.Start.TimeOfDay.TotalMinutes) / totalMinutes));
                }
            }
            else
            {
                int x2 = start.Left;
                int y = end.Left + end.Width;
                // In left-to-right layout, x2 moves right by the part of the start slot before
                // app.Start. Example: a 60-minute, 60-pixel slot at 9:00 with the appointment at
                // 9:15 adds 15 pixels.
                if (app.Start > start.Start)
                {
                    x2 += (int)(start.Width * (app.Start.TimeOfDay.TotalMinutes - start.Start.TimeOfDay.TotalMinutes) / totalMinutes);
                }
                // An item whose left edge is scrolled out of view is pulled to the visible left
                // edge less 3 pixels, but not past its right edge y.
                int contentLeft = (-ScrollPanel.ScrollPosition.X - 3);
                if (x2 < contentLeft)
                {
                    x2 = Math.Min(y, contentLeft);
                }
                item.Left = x2;
                // An item reaching the end of its last slot spans to y. Otherwise the width ends
                // at the ViewEnd fraction of that slot, never going below 0.
                if (item.ViewEnd >= end.End)
                {
                    item.Width = (y - item.Left);
                }
                else
                {
                    item.Width = Math.Max(0, (end.Left - item.Left) + (int)(end.Width * (item.ViewEnd.TimeOfDay.TotalMinutes - end.Start.TimeOfDay.TotalMinutes) / totalMinutes));
                }
            }
            // Short items are widened to the view's minimum, then shifted left if that would push
            // them past the layer's right edge.
            if (item.Width < ((TimeLineView)ScheduleView).MinAppointmentPixels)
            {
                item.Width = ((TimeLineView)ScheduleView).MinAppointmentPixels;
                if (item.Left + item.Width > LayerManager.Bounds.Width)
                {
                    item.Left = LayerManager.Bounds.Width - item.Width;
                }
            }
            // Items sharing slots with others, and all-day or multi-day items, use the view's
            // appointment height and stack by SortIndex. A lone short item fills the row less the
            // 10 reserved pixels.
            int singleHeight = view.MaxSlotCount > 1 || app.IsAllDayOrMultiDay ? ScheduleView.appointmentHeight : slotHeight;
            item.Top = singleHeight * item.SortIndex;
            item.Height = singleHeight;
            item.SetDirty(true);
            int totalHeight = view.MaxSlotCount * singleHeight + 10;
            // The row only grows here, to MaxSlotCount rows of appointments plus 10 pixels. It
            // never shrinks in this method.
            if (totalHeight > this.Height)
            {
                this.SetHeight(totalHeight);
            }
        }
    }

    /// <summary>
    /// select slot after click
    /// </summary>
    /// <param name="selectElement"></param>
    /// <param name="mouseButton"></param>
    internal override void HandleSlotClick(TimeRangePanel selectElement, MouseButtons mouseButton)
    {
        // A click outside any slot is ignored.
        if (selectElement == null)
        {
            return;
        }
        DateTime dateTimeValue = selectElement.Start;
        // Read before RefreshContent so it reflects the selection that existed at the click.
        bool needMultiSelected = (SelectedItems.Count > 0);
        RefreshContent();
        // Shift with an existing selection extends FocusEnd. Clicking at or after CurrentDate
        // moves FocusEnd to the slot's end so the clicked slot is included; an earlier slot moves
        // it to the slot's start.
        if ((Control.ModifierKeys == Keys.Shift) && needMultiSelected)
        {
            if (dateTimeValue >= ScheduleControl.CurrentDate)
            {
                ScheduleControl.FocusEnd = selectElement.End;// to selected next slot
            }
            else
            {
                ScheduleControl.FocusEnd = dateTimeValue;
            }
        }
        else if (mouseButton == MouseButtons.Left ||
            (mouseButton == MouseButtons.Right && !ScheduleControl.SelectedInterval.Contains(dateTimeValue)))
        {
            ScheduleControl.SetSelectedRange(dateTimeValue, selectElement.End);
        }
        GetContentWidth();
    }

    /// <summary>
    /// Single select slot after click
    /// </summary>
    /// <param name="selectElement"></param>
    /// <param name="mouseButton"></param>
    internal override void HandleSlotMouseUp(TimeRangePanel selectElement, MouseButtons mouseButton)
    {
        // Called for left-button mouse-up and drag, so it always extends FocusEnd by the same rule
        // as a Shift click.
        if (selectElement == null)
        {
            return;
        }
        DateTime dateTimeValue = selectElement.Start;
        RefreshContent();
        if (dateTimeValue >= ScheduleControl.CurrentDate)
        {
            ScheduleControl.FocusEnd = selectElement.End;// to selected next slot
        }
        else
        {
            ScheduleControl.FocusEnd = dateTimeValue;
        }

        GetContentWidth();
    }

    /// <summary>
    /// handle TimeRuler key down event
    /// </summary>
    /// <param name="e"></param>
    public override void OnKeyDown(KeyEventArgs e)
    {
        // Keys are handled only when an AppointmentBlock has focus. Unhandled keys leave e.Handled
        // false.
        AppointmentBlock slot = ScheduleView.View.FocusedElement as AppointmentBlock;
        if (slot == null)
        {
            return;
        }
        DateTime currentTimeSlot = slot.Start;
        int index = -1;
        bool right = true;
        DateTime initDate = ScheduleControl.CurrentDate;
        switch (e.KeyCode)
        {
            case Keys.Left:
                {
                    // Left and right ask the ruler for the adjacent slot time, with the direction
                    // flipped in right-to-left layout. right records the visual direction of the
                    // move.
                    currentTimeSlot = ((TimelineRulerPanel)ScheduleGrid).GetAdjacentSlotTime(slot.Start, RightToLeft);
                    right = false;
                    break;
                }
            case Keys.Right:
                {
                    currentTimeSlot = ((TimelineRulerPanel)ScheduleGrid).GetAdjacentSlotTime(slot.Start, !RightToLeft);
                    break;
                }
            case Keys.Up:
                {
                    // Up selects the previous visible group, highlights its selection, and focuses
                    // the block at the same time in that row. It then returns without changing the
                    // selected range.
                    IList<ScheduleGroupItem> items = ScheduleControl.VisibleGroupItems;
                    int groupIndex = items.IndexOf(this.GroupItem);
                    if (groupIndex > 0)
                    {
                        items[groupIndex - 1].IsSelected = true;
                        ScheduleGroupRow view = ScheduleView.Columns[groupIndex - 1
                            ] as ScheduleGroupRow;
                        view.GetContentWidth();
                        index = ScheduleGrid.Dates.IndexOf(currentTimeSlot);
                        if (index >= 0 && index < this.slotCount)
                        {
                            AppointmentBlock target = (AppointmentBlock)view.ContentArea[0, ScheduleGrid.Dates.IndexOf(currentTimeSlot)].Element;
                            if (target != null)
                            {
                                target.Focus();
                            }
                        }
                    }
                    return;
                }

            case Keys.Down:
                {
                    // Down works like Up but moves to the next visible group. The last group
                    // ignores the key.
                    IList<ScheduleGroupItem> items = ScheduleControl.VisibleGroupItems;
                    int groupIndex = items.IndexOf(this.GroupItem);
                    if (groupIndex < items.Count - 1)
                    {
                        items[groupIndex + 1].IsSelected = true;
                        ScheduleGroupRow view = ScheduleView.Columns[groupIndex + 1
                            ] as ScheduleGroupRow;
                        view.GetContentWidth();
                        index = ScheduleGrid.Dates.IndexOf(currentTimeSlot);
                        if (index >= 0 && index < this.slotCount)
                        {
                            AppointmentBlock target = (AppointmentBlock)view.ContentArea[0, ScheduleGrid.Dates.IndexOf(currentTimeSlot)].Element;
                            if (target != null)
                            {
                                target.Focus();
                            }
                        }
                    }
                    return;
                }

            default:
                return;
        }
        index = ScheduleGrid.Dates.IndexOf(currentTimeSlot);
        if (index >= 0 && index < this.slotCount)
        {
            AppointmentBlock target = (AppointmentBlock)this.ContentArea[0, index].Element;
            if (target != null)
            {
                target.Focus();
            }
        }
        // With Shift held, FocusEnd moves by the same step as the focus. If that would make it
        // equal the initial CurrentDate, and the range would become empty, it moves one more scale
        // in the direction of travel. Example: CurrentDate 9:00, FocusEnd 9:30, Left with
        // 30-minute slots gives 9:00, which is corrected to 8:30.
        if ((Control.ModifierKeys & Keys.Shift) != 0)
        {
            DateTime newDate = ScheduleControl.FocusEnd.Add(currentTimeSlot - slot.Start);
            RefreshContent();
            if (newDate != initDate)
            {
                ScheduleControl.FocusEnd = newDate;
            }
            else if (right == true)
            {
                ScheduleControl.FocusEnd = newDate.Add(ViewTimeScale);
            }
            else
            {
                ScheduleControl.FocusEnd = newDate.Add(ViewTimeScale.Negate());
            }
            GetContentWidth();
        }
        else
        {
            // Without Shift, the move becomes a single-slot selection, which may page the view.
            SelectAppointmentAt(currentTimeSlot, right);
        }

        e.Handled = true;
        ScheduleView.SelectDate(null);
    }

    internal override TimeRangePanel FindSlotByTime(TimeSpan time)
    {
        // time is an offset from ScheduleView.StartDate. Each slot's offset is its whole days
        // after StartDate plus its time of day, and the slot matches when time falls in [offset,
        // offset + TimeScale). Example: a slot on the next day at 9:00 has offset 1.09:00, so
        // 1.09:10 matches with a 30-minute scale. The first match wins, and null is returned when
        // none matches.
        TimeSpan interval = CalendarSettings.TimeScale;
        DateTime startdate = ScheduleView.StartDate;
        foreach (DateTime key in SlotsByTime.Keys)
        {
            TimeSpan st;
            TimeSpan et = key.TimeOfDay;
            TimeSpan ds = key.Date.Subtract(startdate);
            st = et.Add(ds);
            if (time >= st && time < (st.Add(interval)))
            {
                return SlotsByTime[key];
            }
        }
        return null;
    }

    void _timeRuler_ScrollPositionChanged(object sender, EventArgs e)
    {
        ((ScrollableDayView)ScheduleView).ScrollOffset = ScrollPanel.ScrollPosition.X;
    }

    /// <summary>
    /// Width of the first content column.
    /// </summary>
    internal int GetColumnWidth()
    {
        return this.ContentArea.Columns[0].Width;
    }

    /// <summary>
    /// The ruler's last date, which is the end boundary of the final slot.
    /// </summary>
    internal DateTime GetLastDate()
    {
        return ScheduleGrid.Dates[ScheduleGrid.Dates.Count - 1];
    }

    internal void SetHeight(int height)
    {
        AppointmentPanel panel = LayerManager;
        // The parent, this row and LayerManager are kept at the same height so the appointment
        // layer covers the whole row.
        this.Parent.Height = this.Height = height;
        panel.Height = height;
    }

    internal void UpdateWidths(int width)
    {
        // Column 3 takes whatever parent width the first three columns leave. The content is at
        // least that wide, so a short timeline fills the row and a longer one scrolls. Example:
        // parent 500 with columns 10, 120 and 2 gives 368; a requested width of 1000 keeps content
        // at 1000.
        int lastWidth = this.Parent.Width - this.Columns[0].Width - this.Columns[1].Width - this.Columns[2].Width;
        this.Columns[3].Width = lastWidth;
        LayerManager.Width = ContentArea.Width = Math.Max(width, lastWidth);
    }

    internal void RestoreScrollPosition()
    {
        ScrollPanel.ScrollPosition = new System.Drawing.Point(((ScrollableDayView)ScheduleView).ScrollOffset, 0);
    }

    internal override Element GetElementAt(System.Drawing.Point mouseLocation)
    {
        // Converts the mouse X into content coordinates by removing the panel offset and scroll
        // position. In right-to-left layout it also adds the width of content outside the
        // viewport. Y is made relative to the parent, below the ruler's height.
        int x = RightToLeft ?
            mouseLocation.X - ScrollPanel.Left + (ScrollPanel.ContentElement.Bounds.Width - ScrollPanel.ContentBounds.Width
            + ScrollPanel.ScrollPosition.X) :
            mouseLocation.X - ScrollPanel.Left - ScrollPanel.ScrollPosition.X;

        return FindCellAt(new Point(x, mouseLocation.Y - this.Parent.Top
            - ScheduleGrid.Height));
    }
}
