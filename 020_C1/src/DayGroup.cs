/*
 * Builds and runs one group's block of columns in a day or week schedule: a header row of day
 * names, a scrollable all-day strip with one cell per date, and a scrollable grid of time slots
 * for each date. The constructor builds the panels and per-day styles, with today's column styled
 * from the theme, fills one slot block per row and date, and sets the first selection.
 * RefreshLayout then moves each appointment element into the all-day container or the time layer
 * and positions it from SlotLayout groups. Selection lives in the schedule control's
 * SelectedInterval and FocusEnd. Mouse and key handlers change that range and then highlight
 * either all-day cells or time slots.
 */
using C1.Framework;
using C1.Schedule;
using C1.Win.Schedule;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

#nullable disable
/// <summary>
/// All-day cells exist only when the owner's ScrollEnabled was true at construction, and every
/// uniform grid here has one column per selected date.
/// </summary>
internal class DayGroup : DayColumnBase
{
  /// <summary>
  /// Number of selected dates, fixed at construction; it is the column count of the header, all-day
  /// and slot grids.
  /// </summary>
  private int _dayCount;
  private List<BasePanel> _dayCaptionPanels;
  private Style _dayCellSameDaysEdgeStyle;
  /// <summary>
  /// Single-row grid of day-name header cells, placed in the outer grid at cell [1,1].
  /// </summary>
  private UniformGridPanel _dayNamePanel;
  /// <summary>
  /// Scroll host for the all-day strip; its vertical scroll position is forwarded to the DayView's
  /// ContentSize.
  /// </summary>
  private ScrollablePanel _topScrollablePanel;
  /// <summary>
  /// Single-row grid holding one AppointmentGroupCell per date, filled only when _drawAsJournal is
  /// true.
  /// </summary>
  private UniformGridPanel _topCellsPanel;
  /// <summary>
  /// Layers all-day appointment elements over _topCellsPanel, using DateCells to map dates to
  /// cells.
  /// </summary>
  protected AppointmentPanel allDayContainer;
  private Style _todayDayStyle;
  private Style _todayMarkerStyle;
  private Style _dayNameStyle;
  /// <summary>
  /// Set from owner.ScrollEnabled in the constructor, so the true default only holds until then; it
  /// gates every all-day row step.
  /// </summary>
  private bool _drawAsJournal = true;

  /// <summary>
  /// Clones the palette's slot styles into six styles. The "light" pair is for slots that do not
  /// end on the hour, and the slot and selected pairs carry the selection colour. It must run
  /// before the Today* properties are read, because they clone these styles.
  /// </summary>
  private void EnsureCellStyles()
  {
    this.WorkLightStyle = this.ColorPalette.WorkSlotStyle.Clone();
    // A light style swaps its bottom border for the lighter hour border only when the palette sets
    // one; otherwise it keeps the slot style's own bottom edge.
    if (this.ColorPalette.WorkHourLightBorder != Color.Empty && !this.ColorPalette.WorkHourLightBorder.IsEmpty)
      this.WorkLightStyle.BorderEdges.Bottom = this.ColorPalette.WorkHourLightBorder;
    this.FreeLightStyle = this.ColorPalette.FreeSlotStyle.Clone();
    if (this.ColorPalette.FreeHourLightBorder != Color.Empty && !this.ColorPalette.FreeHourLightBorder.IsEmpty)
      this.FreeLightStyle.BorderEdges.Bottom = this.ColorPalette.FreeHourLightBorder;
    this.WorkSlotStyle = this.ColorPalette.WorkSlotStyle.Clone();
    this.FreeSlotStyle = this.ColorPalette.FreeSlotStyle.Clone();
    // The selected styles are cloned from the light styles so they keep the light bottom border;
    // they become the selected look of slots that end mid-hour.
    this.FreeSelectedStyle = this.FreeLightStyle.Clone();
    this.WorkSelectedStyle = this.WorkLightStyle.Clone();
    // Falls back to the month day-header selected background when the palette gives no
    // SelectedSlot colour.
    Color color = this.ColorPalette.SelectedSlot == Color.Empty ? this.ColorPalette.MonthDayHeaderSelectedStyle.BackColor : this.ColorPalette.SelectedSlot;
    // WorkSlotStyle and FreeSlotStyle get the selection colour too, because the constructor passes
    // them as the selected style of slots that end on the hour.
    this.FreeSlotStyle.BackColor = this.FreeSelectedStyle.BackColor = color;
    this.WorkSelectedStyle.BackColor = color;
    this.WorkSlotStyle.BackColor = color;
  }

  /// <summary>
  /// Built on first read and cached. With ShowTodayBorder it takes only the left and right widths
  /// from the theme's today border, so today's column is framed at the sides while the header's own
  /// top and bottom stay.
  /// </summary>
  internal Style TodayDayStyle
  {
    get
    {
      if (this._todayDayStyle == null)
      {
        this._todayDayStyle = this.ColorPalette.DayViewHeaderStyle.Clone();
        if (this.Theme.ShowTodayBorder)
        {
          Thickness border = this.Theme.Today.Border;
          this._todayDayStyle.Border = new Thickness(border.Left, this._todayDayStyle.Border.Top, border.Right, this._todayDayStyle.Border.Bottom);
          this._todayDayStyle.BorderColor = this.ColorPalette.GetTodayBorderColor();
        }
      }
      return this._todayDayStyle;
    }
  }

  /// <summary>
  /// Cached like TodayDayStyle, whose border it copies so the selected header of today lines up
  /// with the unselected one.
  /// </summary>
  internal Style TodayMarkerStyle
  {
    get
    {
      if (this._todayMarkerStyle == null)
      {
        this._todayMarkerStyle = this.ColorPalette.DayViewHeaderSelectedStyle.Clone();
        if (this.Theme.ShowTodayBorder)
        {
          this._todayMarkerStyle.Border = this.TodayDayStyle.Border;
          this._todayMarkerStyle.BorderColor = this.ColorPalette.GetTodayBorderColor();
        }
      }
      return this._todayMarkerStyle;
    }
  }

  /// <summary>
  /// Cached style for today's day-name cell. Each side's border width and padding come from
  /// Theme.Today only where Today's BorderEdges has a colour on that side that is neither empty nor
  /// transparent. For example, if only the left edge is coloured, the left width comes from Today
  /// and the top, right and bottom widths from DayViewDayName.
  /// </summary>
  internal Style DayNameStyle
  {
    get
    {
      if (this._dayNameStyle == null)
      {
        this._dayNameStyle = this.ColorPalette.TodayHeaderStyle.Clone();
        this._dayNameStyle.Format = this.ColorPalette.DayViewDayNameStyle.Format;
        Thickness thickness1 = this.Theme.DayViewDayName.Padding;
        Thickness thickness2 = this.Theme.DayViewDayName.Border;
        BorderEdges today = this.Theme.Today.BorderEdges;
        if (today != null && !today.IsEmpty)
        {
          thickness2 = new Thickness(ColorHelper.IsEmptyOrTransparent(today.Left) ? thickness2.Left : this.Theme.Today.Border.Left, ColorHelper.IsEmptyOrTransparent(today.Top) ? thickness2.Top : this.Theme.Today.Border.Top, ColorHelper.IsEmptyOrTransparent(today.Right) ? thickness2.Right : this.Theme.Today.Border.Right, ColorHelper.IsEmptyOrTransparent(today.Bottom) ? thickness2.Bottom : this.Theme.Today.Border.Bottom);
          thickness1 = new Thickness(ColorHelper.IsEmptyOrTransparent(today.Left) ? thickness1.Left : this.Theme.Today.Padding.Left, ColorHelper.IsEmptyOrTransparent(today.Top) ? thickness1.Top : this.Theme.Today.Padding.Top, ColorHelper.IsEmptyOrTransparent(today.Right) ? thickness1.Right : this.Theme.Today.Padding.Right, ColorHelper.IsEmptyOrTransparent(today.Bottom) ? thickness1.Bottom : this.Theme.Today.Padding.Bottom);
        }
        else if (this.Theme.ShowTodayBorder)
        {
          thickness2 = new Thickness(this.Theme.Today.Border.Left, this.Theme.Today.Border.Top, this.Theme.Today.Border.Right, thickness2.Bottom);
          thickness1 = new Thickness(this.Theme.Today.Padding.Left, this.Theme.Today.Padding.Top, this.Theme.Today.Padding.Right, thickness1.Bottom);
        }
        this._dayNameStyle.Border = thickness2;
        // Only top and bottom padding are replaced; left and right padding keep the cloned
        // TodayHeaderStyle values.
        this._dayNameStyle.Padding = new Thickness(this._dayNameStyle.Padding.Left, thickness1.Top, this._dayNameStyle.Padding.Right, thickness1.Bottom);
        this._dayNameStyle.HorizontalAlignment = this.ColorPalette.DayViewDayNameStyle.HorizontalAlignment;
        // Copying layout values into the hot style keeps the cell from changing size or alignment
        // on hover.
        if (this._dayNameStyle.Hot != null)
        {
          this._dayNameStyle.Hot.Border = this._dayNameStyle.Border;
          this._dayNameStyle.Hot.Padding = this._dayNameStyle.Padding;
          this._dayNameStyle.Hot.Format = this._dayNameStyle.Format;
          this._dayNameStyle.Hot.HorizontalAlignment = this._dayNameStyle.HorizontalAlignment;
        }
      }
      return this._dayNameStyle;
    }
  }

  /// <summary>
  /// Returns a new clone each call: left and right widths come from the today border and
  /// BorderColor becomes the today colour. The bottom edge keeps the colour it had before, which is
  /// the old bottom edge unless that is transparent, and then the old BorderColor, so hour
  /// separators inside today's column still show.
  /// </summary>
  private Style GetBorderedStyle(Style style)
  {
    Thickness border = this.Theme.Today.Border;
    Style style1 = style.Clone();
    style1.Border = new Thickness(border.Left, style1.Border.Top, border.Right, style1.Border.Bottom);
    Color color = style1.BorderEdges != null && style1.BorderEdges.Bottom != Color.Transparent ? style1.BorderEdges.Bottom : style1.BorderColor;
    style1.BorderColor = this.ColorPalette.GetTodayBorderColor();
    style1.BorderEdges.Bottom = color;
    return style1;
  }

  /// <summary>
  /// These today variants return the shared style when ShowTodayBorder is off; otherwise each read
  /// builds a fresh bordered clone, which the constructor does once per today column.
  /// </summary>
  internal Style TodayWorkStyle => !this.Theme.ShowTodayBorder ? this.ColorPalette.WorkSlotStyle : this.GetBorderedStyle(this.ColorPalette.WorkSlotStyle);

  internal Style TodayFreeStyle => !this.Theme.ShowTodayBorder ? this.ColorPalette.FreeSlotStyle : this.GetBorderedStyle(this.ColorPalette.FreeSlotStyle);

  internal Style TodayWorkLightStyle => !this.Theme.ShowTodayBorder ? this.WorkLightStyle : this.GetBorderedStyle(this.WorkLightStyle);

  internal Style TodayFreeLightStyle => !this.Theme.ShowTodayBorder ? this.FreeLightStyle : this.GetBorderedStyle(this.FreeLightStyle);

  internal Style TodayWorkSlotStyle => !this.Theme.ShowTodayBorder ? this.WorkSlotStyle : this.GetBorderedStyle(this.WorkSlotStyle);

  internal Style TodayFreeSlotStyle => !this.Theme.ShowTodayBorder ? this.FreeSlotStyle : this.GetBorderedStyle(this.FreeSlotStyle);

  internal Style TodayWorkSelectedStyle => !this.Theme.ShowTodayBorder ? this.WorkSelectedStyle : this.GetBorderedStyle(this.WorkSelectedStyle);

  internal Style TodayFreeSelectedStyle => !this.Theme.ShowTodayBorder ? this.FreeSelectedStyle : this.GetBorderedStyle(this.FreeSelectedStyle);

  internal Style WorkLightStyle { get; set; }

  internal Style FreeLightStyle { get; set; }

  internal Style WorkSlotStyle { get; set; }

  internal Style FreeSlotStyle { get; set; }

  internal Style WorkSelectedStyle { get; set; }

  internal Style FreeSelectedStyle { get; set; }

  /// <summary>
  /// Order matters: styles first, then DateCells before allDayContainer, which is built around that
  /// collection, then the slot grid, and only then the initial selection and the first
  /// RefreshLayout.
  /// </summary>
  internal DayGroup(
    DayView owner,
    IList<DateTime> selectedDates,
    TimeRulerPanel timeRuler,
    ScheduleGroupItem groupItem)
    : base(owner, selectedDates, timeRuler, groupItem, 4, 3)
  {
    this.EnsureCellStyles();
    this._drawAsJournal = owner.ScrollEnabled;
    this._dayCellSameDaysEdgeStyle = new Style();
    this._dayCellSameDaysEdgeStyle.Border = new Thickness(1, 0, 1, 0);
    this._dayCellSameDaysEdgeStyle.BorderColor = Color.Black;
    this._dayCellSameDaysEdgeStyle.HorizontalAlignment = (Alignment) 4;
    // The slot background of this style follows the storage's Free status brush and is white when
    // no Free status exists.
    Status freeStatus = ((C1ScheduleStorage) this.ScheduleControl.DataStorage).StatusStorage.Statuses[StatusTypeEnum.Free];
    this._dayCellSameDaysEdgeStyle.BackColor = freeStatus == null ? Color.White : freeStatus.Brush.BackColor;
    this._dayCaptionPanels = new List<BasePanel>();
    this._dayCount = selectedDates.Count;
    this._dayNamePanel = new UniformGridPanel(1, this._dayCount);
    // Header, all-day strip and time-slot scroll panel go into rows 1, 2 and 3 of column 1 of the
    // outer grid.
    this[1, 1].Element = this._dayNamePanel;
    this._topScrollablePanel = new ScrollablePanel();
    this._topScrollablePanel.ScrollPositionChanged += new EventHandler(this.OnTopScrollPanelPositionChanged);
    this[2, 1].Element = this._topScrollablePanel;
    this._topCellsPanel = new UniformGridPanel(1, this._dayCount);
    // Only journal mode gets a fresh sorted date-to-cell map; otherwise allDayContainer receives
    // whatever DateCells already holds.
    if (this._drawAsJournal)
      this.DateCells = new SortedList<DateTime, TimeRangePanel>();
    this.allDayContainer = new AppointmentPanel(this.DateCells, this.AppointmentItems);
    ((ArrayList) ((Element) this.allDayContainer).Children).Add(this._topCellsPanel);
    this._topScrollablePanel.ContentElement = this.allDayContainer;
    this.ScrollPanel.ScrollPositionChanged += new EventHandler(this.OnBottomScrollPanelPositionChanged);
    this[3, 1].Element = this.ScrollPanel;
    // One row fewer than the ruler's date count, since those dates are slot boundaries and the
    // last boundary starts no slot.
    this.ContentArea = new UniformGridPanel(timeRuler.Dates.Count - 1, this._dayCount);
    this.LayerManager = new AppointmentPanel(this.SlotsByTime, this.AppointmentItems);
    ((ArrayList) ((Element) this.LayerManager).Children).Add(this.ContentArea);
    this.ScrollPanel.ContentElement = this.LayerManager;
    for (int index1 = 0; index1 < this._dayCount; ++index1)
    {
      DateTime date = selectedDates[index1].Date;
      Style workStyle;
      Style freeStyle;
      Style workLightStyle;
      Style freeLightStyle;
      Style workSlotStyle;
      Style freeSlotStyle;
      Style workSelectedStyle;
      Style freeSelectedStyle;
      Style dayNameStyle;
      Style dayStyle;
      Style markerStyle;
      // Only the column whose date equals DateTime.Today gets the today styles; any other column
      // uses the shared styles.
      if (date == DateTime.Today)
      {
        workStyle = this.TodayWorkStyle;
        freeStyle = this.TodayFreeStyle;
        workLightStyle = this.TodayWorkLightStyle;
        freeLightStyle = this.TodayFreeLightStyle;
        workSlotStyle = this.TodayWorkSlotStyle;
        freeSlotStyle = this.TodayFreeSlotStyle;
        workSelectedStyle = this.TodayWorkSelectedStyle;
        freeSelectedStyle = this.TodayFreeSelectedStyle;
        dayNameStyle = this.DayNameStyle;
        dayStyle = this.TodayDayStyle;
        markerStyle = this.TodayMarkerStyle;
      }
      else
      {
        workStyle = this.ColorPalette.WorkSlotStyle;
        freeStyle = this.ColorPalette.FreeSlotStyle;
        workLightStyle = this.WorkLightStyle;
        freeLightStyle = this.FreeLightStyle;
        workSlotStyle = this.WorkSlotStyle;
        freeSlotStyle = this.FreeSlotStyle;
        workSelectedStyle = this.WorkSelectedStyle;
        freeSelectedStyle = this.FreeSelectedStyle;
        dayNameStyle = this.ColorPalette.DayViewDayNameStyle;
        dayStyle = this.ColorPalette.DayViewHeaderStyle;
        markerStyle = this.ColorPalette.DayViewHeaderSelectedStyle;
      }
      this._dayNamePanel[0, index1].Element = new DateCellElement(dayNameStyle, dayNameStyle, date, this.CalendarSettings.CultureInfo, "%d");
      // An all-day cell is created for every date, but it is placed and registered in DateCells
      // only in journal mode.
      AppointmentGroupCell allDayPanel = AppointmentGroupCell.Create(this.ScheduleView, this.GroupItem, dayStyle, markerStyle, date, this.HighlightDays, false);
      for (int index2 = 0; index2 < ((ArrayList) this.ContentArea.Rows).Count; ++index2)
      {
        AppointmentBlock block;
        // Each row's start is the date plus that row's time of day on the grid, so every column
        // shares the same row times.
        TimeSpan timeSpan = this.ScheduleGrid.Dates[index2].TimeOfDay;
        DateTime start = date.Add(timeSpan);
        DateTime end = start.Add(this.ViewTimeScale);
        // Work time starts as working day and working interval, and BeforeTimeFormat handlers may
        // change WorkTime and Background before the block is built.
        BeforeTimeFormatEventArgs e = new BeforeTimeFormatEventArgs(this.GroupItem, start, this.ViewTimeScale, this.CalendarSettings.IsWorkingDay(start) && this.CalendarSettings.IsWorkingInterval(start, end));
        this.ScheduleControl.RaiseBeforeTimeFormat(e);
        if (e.WorkTime)
        {
          // A slot whose end falls on the hour gets the regular style, otherwise the light one.
          // With a 30-minute scale the 9:00 slot ends at 9:30 and is light, while the 9:30 slot
          // ends at 10:00 and is regular.
          if (end.TimeOfDay.Minutes % 60 == 0)
            block = AppointmentBlock.Create(e.Background, workStyle, workSlotStyle, start, this.ViewTimeScale);
          else
            block = AppointmentBlock.Create(e.Background, workLightStyle, workSelectedStyle, start, this.ViewTimeScale);
        }
        else if (end.TimeOfDay.Minutes % 60 == 0)
          block = AppointmentBlock.Create(e.Background, freeStyle, freeSlotStyle, start, this.ViewTimeScale);
        else
          block = AppointmentBlock.Create(e.Background, freeLightStyle, freeSelectedStyle, start, this.ViewTimeScale);
        this.ContentArea[index2, index1].Element = block;
        // SlotsByTime keys each block by its exact start, which the layout and selection code
        // later look up.
        this.SlotsByTime.Add(start, block);
      }
      if (this._drawAsJournal)
      {
        this._topCellsPanel[0, index1].Element = allDayPanel;
        this.DateCells.Add(date, allDayPanel);
      }
    }
    // If today is outside the displayed dates, the selection moves to the same weekday offset in
    // the displayed week, or to the first displayed date if that falls outside. Current Wednesday
    // 10:00 with the displayed week starting on a Monday becomes that week's Wednesday at 10:00.
    DateTime now1 = this.ScheduleControl.CurrentDate;
    DateTime end1 = this.ScheduleControl.FocusEnd;
    if (now1.Date < this.DisplayedDates[0] || now1.Date > this.DisplayedDates[this.DisplayedDates.Count - 1])
    {
      // TotalDays is truncated by the int cast, so the time of day does not change the whole-day
      // offset.
      int num1 = (int) now1.Subtract(this.ScheduleView.days.GetFirstWeekDay(now1)).TotalDays;
      DateTime date = this.ScheduleView.days.GetFirstWeekDay(this.DisplayedDates[0]).AddDays((double) num1);
      if (date < this.DisplayedDates[0] || date > this.DisplayedDates[this.DisplayedDates.Count - 1])
        date = this.DisplayedDates[0];
      now1 = date.Add(now1.TimeOfDay);
      // A FocusEnd at midnight keeps a whole-day selection by ending at the next midnight;
      // otherwise the end keeps FocusEnd's time on the mapped date.
      end1 = end1.TimeOfDay.Ticks == 0L ? date.AddDays(1.0) : date.Add(end1.TimeOfDay);
    }
    this.ScheduleControl.SetSelectedRange(now1, end1);
    // With no group selected yet, this group becomes the selected one, so its cells get
    // highlighted below.
    if (this.ScheduleControl.SelectedGroupItem == null)
      this.GroupItem.IsSelected = true;
    if (this.GroupItem.IsSelected)
    {
      // A range that starts and ends at midnight is shown on the all-day row; any other range is
      // shown as highlighted time slots.
      if (now1.Date == now1 && end1.Date == end1)
        this.SelectDayOnAllDayPanel(true);
      else
        this.SelectCellOnBottomPanel();
    }
    ((ArrayList) ((Element) this.ScheduleView).Children).Add(this);
    this.RefreshLayout();
  }

  /// <summary>
  /// Paints the time slots of one day with the busy status of all-day appointments in that day's
  /// all-day cell. It always clears first, and stops there when the cell is missing or its status
  /// is null or Free. timeSpan2 is the start of the next run and timeSpan1 the end painted so far.
  /// index1 only moves forward, so each slot is painted at most once.
  /// </summary>
  private void SelectCellOnBottomPanel(int day)
  {
    if (!this.HighlightDays)
      return;
    this.Deselect(day);
    AppointmentGroupCell element = (AppointmentGroupCell) this._topCellsPanel[0, day].Element;
    if (element == null || element.CurrentStatus == null || element.CurrentStatus.StatusType == StatusTypeEnum.Free)
      return;
    List<DateTime> intervalsPerDay = this.ScheduleGrid.Dates;
    DateTime date = intervalsPerDay[0].Date;
    TimeSpan timeSpan1 = intervalsPerDay[0].TimeOfDay;
    TimeSpan timeSpan2 = timeSpan1;
    // The day's end is the last boundary's offset from midnight, moved back 1 ms when it is
    // exactly 24 hours so comparisons stay within this date.
    TimeSpan timeSpan3 = intervalsPerDay[intervalsPerDay.Count - 1] - date;
    if (timeSpan3 == TimeSpan.FromDays(1.0))
      timeSpan3 = timeSpan3.Add(TimeSpan.FromMilliseconds(-1.0));
    int index1 = 0;
    foreach (AppointmentElement appt in element.Blocks)
    {
      Appointment appointment = appt.BoundAppointment;
      Status busyStatus = appointment.BusyStatus;
      if (busyStatus != null && busyStatus.StatusType != StatusTypeEnum.Free)
      {
        // An appointment that began before the cursor, for example on an earlier day, continues
        // from the cursor; otherwise painting starts at its own start time.
        if (appointment.Start >= this.DisplayedDates[day].Add(timeSpan2))
          timeSpan2 = appointment.Start.TimeOfDay;
        if (appointment.End >= this.DisplayedDates[day].Add(timeSpan1))
        {
          // The end is clamped to the day's end. With hourly slots from 8:00, a Busy appointment
          // from 10:00 to 12:00 paints the 10:00 and 11:00 slots.
          timeSpan1 = !(appointment.End >= this.DisplayedDates[day].Add(timeSpan3)) ? appointment.End.TimeOfDay : timeSpan3;
          while (intervalsPerDay[index1] - date < timeSpan2)
            ++index1;
          while (intervalsPerDay[index1] - date < timeSpan1)
          {
            ((AppointmentBlock) this.ContentArea[index1, day].Element).ApplyStatus(busyStatus);
            ++index1;
          }
        }
        timeSpan2 = timeSpan1;
        // Once painting reaches the day's end, later appointments cannot add anything.
        if (timeSpan1 == timeSpan3)
          break;
      }
    }
  }

  /// <summary>
  /// Drops the status colour from every slot of one column; with HighlightDays off nothing is
  /// cleared, because nothing was ever painted.
  /// </summary>
  private void Deselect(int day)
  {
    if (!this.HighlightDays)
      return;
    for (int index = 0; index < ((ArrayList) this.ContentArea.Rows).Count; ++index)
    {
      AppointmentBlock element = (AppointmentBlock) this.ContentArea[index, day].Element;
      if (element != null)
        element.ApplyStatus((Status) null);
    }
  }

  /// <summary>
  /// Places all-day elements, each spanning the first unbroken run of its group's cells that
  /// contain it. It does nothing until this group has a height.
  /// </summary>
  private void LayoutTopAppointments(Dictionary<Appointment, SlotLayout> groupsDictionary)
  {
    if (this.Bounds.Height == 0)
      return;
    bool rightToLeft = this.RightToLeft;
    for (int index = 0; index < this.AppointmentItems.Count; ++index)
    {
      AppointmentElement baseAppt = this.AppointmentItems[index];
      Appointment appointment = baseAppt.BoundAppointment;
      if (groupsDictionary.ContainsKey(appointment))
      {
        TimeRangePanel agendaCellPanel1 = (TimeRangePanel) null;
        TimeRangePanel agendaCellPanel2 = (TimeRangePanel) null;
        SlotLayout group = groupsDictionary[appointment];
        foreach (TimeRangePanel agendaCellPanel3 in group)
        {
          if (agendaCellPanel3.ContainsBlock(baseAppt))
          {
            if (agendaCellPanel1 == null)
              agendaCellPanel1 = agendaCellPanel3;
            agendaCellPanel2 = agendaCellPanel3;
          }
          else if (agendaCellPanel1 != null)
            break;
        }
        if (agendaCellPanel1 != null)
        {
          // Columns are mirrored in right-to-left mode, so the later cell is on the left and the
          // span's ends are swapped.
          if (rightToLeft)
          {
            TimeRangePanel agendaCellPanel4 = agendaCellPanel1;
            agendaCellPanel1 = agendaCellPanel2;
            agendaCellPanel2 = agendaCellPanel4;
          }
          int left1 = ((Element) agendaCellPanel1).Left;
          int num3 = ((Element) agendaCellPanel2).Left + ((Element) agendaCellPanel2).Width;
          ((Element) baseAppt).Left = left1;
          ((Element) baseAppt).Width = num3 - left1;
          // Each element gets one fixed-height lane chosen by SortIndex; SortIndex 2 with height
          // 20 starts 40 pixels down.
          int height = this.ScheduleView.appointmentHeight;
          ((Element) baseAppt).Top = height * baseAppt.SortIndex;
          ((Element) baseAppt).Height = height;
          ((Element) baseAppt).SetDirty(true);
          // The strip grows to fit the group's lanes plus 10 pixels, 3 × 20 + 10 = 70 for example,
          // while the row itself keeps its height and the strip scrolls.
          int num4 = group.MaxSlotCount * height + 10;
          if (num4 > ((Element) this.allDayContainer).Height)
            this.SetAllDayHeight(((Element) this.Rows[2]).Height, num4);
        }
      }
    }
  }

  /// <summary>
  /// Places timed appointments over the slot grid. Width comes from the first non-zero slot-block
  /// width found in SlotsByTime, minus a gutter, shared equally among the group's lanes. Vertical
  /// position comes from the rows that hold the first and last matching blocks.
  /// </summary>
  private void LayoutBottomAppointments(Dictionary<Appointment, SlotLayout> groupsDictionary)
  {
    if (this.Bounds.Height == 0)
      return;
    int num1 = 0;
    foreach (AppointmentBlock agendaCellPanel in this.SlotsByTime.Values)
    {
      if (num1 == 0)
        num1 = ((Element) agendaCellPanel).Width;
    }
    int num2 = 0;
    // The gutter grows with the slot width: more than 40 px gives 10, more than 25 gives 6, more
    // than 10 gives 2, and 10 or less gives none.
    if (num1 > 40)
      num2 = 10;
    else if (num1 > 25)
      num2 = 6;
    else if (num1 > 10)
      num2 = 2;
    int num3 = num1 - num2;
    double num4 = this.ViewTimeScale.TotalMinutes;
    bool rightToLeft = this.RightToLeft;
    foreach (AppointmentElement allAppt in this.AppointmentItems)
    {
      Appointment appointment = allAppt.BoundAppointment;
      if (groupsDictionary.ContainsKey(appointment))
      {
        AppointmentBlock agendaCellPanel1 = (AppointmentBlock) null;
        AppointmentBlock agendaCellPanel2 = (AppointmentBlock) null;
        SlotLayout group = groupsDictionary[appointment];
        foreach (AppointmentBlock agendaCellPanel3 in group)
        {
          if (agendaCellPanel3.ContainsBlock(allAppt))
          {
            if (agendaCellPanel1 == null)
              agendaCellPanel1 = agendaCellPanel3;
            agendaCellPanel2 = agendaCellPanel3;
          }
          else if (agendaCellPanel1 != null)
            break;
        }
        if (agendaCellPanel1 != null)
        {
          // The parent's Top is used because each block sits inside a grid row; that row's offset
          // is the block's position in the layer.
          int y1 = ((Element) agendaCellPanel1).Parent.Top;
          int num5 = ((Element) agendaCellPanel2).Parent.Top + ((Element) agendaCellPanel2).Parent.Height;
          ((Element) allAppt).Top = y1;
          // A start inside the first slot moves the top by the elapsed fraction of that slot: with
          // a 40 px slot on a 30-minute scale, a 9:15 start in the 9:00 slot adds 20 px.
          if (appointment.Start > agendaCellPanel1.Start)
            ((Element) allAppt).Top += (int) (((Element) agendaCellPanel1).Height * (appointment.Start.TimeOfDay.TotalMinutes - agendaCellPanel1.Start.TimeOfDay.TotalMinutes) / num4);
          int num6;
          if (appointment.End >= agendaCellPanel2.End)
            num6 = num5 - ((Element) allAppt).Top;
          else
            num6 = ((Element) agendaCellPanel2).Parent.Top - ((Element) allAppt).Top + (int) (((Element) agendaCellPanel2).Height * (appointment.End.TimeOfDay.TotalMinutes - agendaCellPanel2.Start.TimeOfDay.TotalMinutes) / num4);
          // Short appointments get at least one slot of height and are pulled up if that would
          // push them past the layer's bottom.
          if (num6 < this.ScheduleGrid.SlotHeight)
          {
            num6 = this.ScheduleGrid.SlotHeight;
            if (((Element) allAppt).Top + num6 > ((Element) this.LayerManager).Bounds.Height)
              ((Element) allAppt).Top = ((Element) this.LayerManager).Bounds.Height - num6;
          }
          ((Element) allAppt).Height = num6;
          // With a 100 px slot, the gutter is 10, and 90 / 3 lanes gives 30 px each; SortIndex 2
          // starts 60 px in.
          int num8 = num3 / group.MaxSlotCount;
          ((Element) allAppt).Left = ((Element) agendaCellPanel1).Left + num8 * allAppt.SortIndex;
          // In right-to-left mode the lanes shift right by the gutter, so the gap sits on the
          // left.
          if (rightToLeft)
            ((Element) allAppt).Left += num2;
          ((Element) allAppt).Width = num8;
        }
      }
    }
  }

  /// <summary>
  /// The base clears cells, and the per-day busy colours are cleared here as well, since
  /// RefreshLayout repaints them afterwards.
  /// </summary>
  internal override void ClearCells(bool active)
  {
    base.ClearCells(active);
    for (int day = 0; day < this._dayCount; ++day)
      this.Deselect(day);
  }

  internal override void RefreshContent()
  {
    this.SelectDayOnAllDayPanel(false);
    base.ClearSelection();
  }

  /// <summary>
  /// In journal mode the element is first taken out of the all-day container, so it is never held
  /// by both layers.
  /// </summary>
  protected override void OnAppointmentAttached(AppointmentElement appt)
  {
    if (this._drawAsJournal)
      this.allDayContainer.Remove(appt);
    base.OnAppointmentAttached(appt);
  }

  /// <summary>
  /// Without an all-day row, all-day appointments and ones lasting a day or more are never shown;
  /// otherwise visibility comes from the base check.
  /// </summary>
  protected override bool IsAppointmentVisibleOnDay(Appointment appt, DateTime date) => this._drawAsJournal || !appt.AllDayEvent && appt.Duration < TimeSpan.FromDays(1.0) ? base.IsAppointmentVisibleOnDay(appt, date) : false;

  /// <summary>
  /// Returns null for dates that are not shown, after refreshing the slot highlight if slots are
  /// selected, and for appointments this view hides.
  /// </summary>
  internal override AppointmentElement CreateAppointmentItem(
    Appointment appt,
    DateTime start,
    DateTime end)
  {
    if (!this.DisplayedDates.Contains(start.Date))
    {
      if (this.SlotsSelected)
        this.SelectCellOnBottomPanel();
      return (AppointmentElement) null;
    }
    if (!this.IsAppointmentVisibleOnDay(appt, start.Date))
      return (AppointmentElement) null;
    // Appointments of 24 hours or more get one element for the group, not one per day, so a second
    // request for the same appointment returns null.
    bool flag = appt.Duration >= TimeSpan.FromHours(24.0);
    if (flag && this.ContainsAppointment(appt))
      return (AppointmentElement) null;
    AppointmentElement apptView = new AppointmentElement(this.ScheduleView, appt, flag, flag, flag, start, end);
    this.AppointmentItems.Add(apptView);
    this.RefreshLayout();
    return apptView;
  }

  /// <summary>
  /// Does nothing while the view's layout is suspended. Otherwise it re-sorts every element into
  /// the right layer, lays out the all-day row and then the time slots, and repaints busy colours
  /// and slot selection. If DateCells is null in journal mode it returns before the time-slot
  /// layout.
  /// </summary>
  internal override void RefreshLayout()
  {
    if (this.ScheduleView.IsLayoutSuspended)
      return;
    this.ClearCells(false);
    foreach (AppointmentElement appointmentView in this.AppointmentItems)
    {
      DateTime date = appointmentView.ViewStart.Date;
      // Elements whose start date is not displayed are hidden rather than removed.
      if (this.DisplayedDates.IndexOf(date) < 0)
      {
        ((Element) appointmentView).Visible = false;
      }
      else
      {
        ((Element) appointmentView).Visible = true;
        if (appointmentView.IsAllDay)
        {
          if (this._drawAsJournal)
          {
            // An all-day element is taken out of both layers before being re-added, so repeated
            // refreshes never add it twice.
            this.LayerManager.Remove(appointmentView);
            this.allDayContainer.Remove(appointmentView);
            this.allDayContainer.Add(appointmentView);
          }
        }
        else
        {
          if (this._drawAsJournal)
            this.allDayContainer.Remove(appointmentView);
          this.LayerManager.Add(appointmentView);
        }
      }
    }
    if (this._drawAsJournal)
    {
      if (this.DateCells == null)
        return;
      Dictionary<Appointment, SlotLayout> groupsDictionary = new Dictionary<Appointment, SlotLayout>();
      // The ref arguments let SlotLayout replace the cell collections; the groups dictionary it
      // fills maps each appointment to the cells it spans, for the placement pass.
      SlotLayout.LayoutAppointments(this, LayoutMode.AllDay, ref this.DateCells, ref groupsDictionary);
      this.LayoutTopAppointments(groupsDictionary);
    }
    Dictionary<Appointment, SlotLayout> groupsDictionary1 = new Dictionary<Appointment, SlotLayout>();
    SlotLayout.LayoutAppointments(this, LayoutMode.TimeSlots, ref this.SlotsByTime, ref groupsDictionary1);
    this.LayoutBottomAppointments(groupsDictionary1);
    for (int day = 0; day < this._dayCount; ++day)
      this.SelectCellOnBottomPanel(day);
    if (this.SlotsSelected)
      this.SelectCellOnBottomPanel();
    ((Element) this).SetDirty(true);
  }

  // A range from midnight to midnight is whole days, shown in the all-day row, not as time slots.
  private bool SlotsSelected => this.ScheduleControl.SelectedInterval.Start.TimeOfDay.Ticks != 0L || this.ScheduleControl.SelectedInterval.End.TimeOfDay.Ticks != 0L;

  /// <summary>
  /// An appointment that stops being visible here, for example one changed to all-day without an
  /// all-day row, loses its element; otherwise time labels follow whether it is all-day or
  /// multi-day.
  /// </summary>
  internal override void UpdateAppointmentItem(AppointmentElement view)
  {
    Appointment appointment = view.BoundAppointment;
    if (!this.IsAppointmentVisibleOnDay(appointment, view.ViewStart.Date))
    {
      base.RemoveAppointmentItem(view);
    }
    else
    {
      view.SetShowTimeLabels(appointment.IsAllDayOrMultiDay);
      base.UpdateAppointmentItem(view);
    }
  }

  /// <summary>
  /// Walks the selected interval in ViewTimeScale steps and highlights the slot whose boundary
  /// matches each step's time on a displayed date. A 9:00–10:00 range on a 30-minute scale
  /// highlights the 9:00 and 9:30 rows; steps that do not fall on a boundary match nothing.
  /// </summary>
  private void SelectCellOnBottomPanel()
  {
    DateTime start = this.ScheduleControl.SelectedInterval.Start;
    DateTime end = this.ScheduleControl.SelectedInterval.End;
    int num1 = this.ScheduleGrid.Dates.Count - 1;
    while (start < end)
    {
      int index1 = this.DisplayedDates.IndexOf(start.Date);
      if (index1 >= 0)
      {
        List<DateTime> bottomIntervalsPerDay = this.ScheduleGrid.Dates;
        DateTime now = this.ScheduleGrid.Dates[0];
        now = now.Date;
        int num2;
        // The last boundary is excluded because it starts no row in ContentArea.
        if ((num2 = bottomIntervalsPerDay.IndexOf(now.Add(start.TimeOfDay))) >= 0 && num2 < num1)
        {
          AppointmentBlock element = (AppointmentBlock) this.ContentArea[num2, index1].Element;
          if (element != null)
          {
            element.IsHighlighted = true;
            this.SelectedItems.Add(element);
          }
        }
      }
      start = start.Add(this.ViewTimeScale);
    }
  }

  /// <summary>
  /// Highlights the all-day cells whose start lies in [start, end) of the selection; passing false
  /// clears them all. It does nothing outside journal mode.
  /// </summary>
  private void SelectDayOnAllDayPanel(bool select)
  {
    if (this._drawAsJournal)
    {
      DateTime start = this.ScheduleControl.SelectedInterval.Start;
      DateTime end = this.ScheduleControl.SelectedInterval.End;
      for (int index = 0; index < this._dayCount; ++index)
      {
        AppointmentGroupCell agendaCellPanel = (AppointmentGroupCell) this._topCellsPanel[0, index].Element;
        agendaCellPanel.IsHighlighted = select && agendaCellPanel.Start >= start && agendaCellPanel.Start < end;
      }
    }
  }

  /// <summary>
  /// Moves a time on an undisplayed date to the nearest displayed date in the direction of travel,
  /// keeping the time of day. With Mon and Wed displayed, moving forward onto Tue gives Wed. If no
  /// displayed date lies that way, the time is returned unchanged.
  /// </summary>
  private DateTime CheckNewTime(DateTime time, bool next)
  {
    if (!this.DisplayedDates.Contains(time.Date))
    {
      if (next)
      {
        for (int index = 0; index < this.DisplayedDates.Count; ++index)
        {
          if (time.Date < this.DisplayedDates[index])
            return this.DisplayedDates[index].Add(time.TimeOfDay);
        }
      }
      else
      {
        for (int index = this.DisplayedDates.Count - 1; index >= 0; --index)
        {
          if (time.Date > this.DisplayedDates[index])
            return this.DisplayedDates[index].Add(time.TimeOfDay);
        }
      }
    }
    return time;
  }

  /// <summary>
  /// True means the time is on a displayed date and the caller may go on. False means it lies
  /// outside the calendar limits, or the view has just paged to it, and the caller should stop.
  /// </summary>
  private bool ProcessKeyDateChange(DateTime time)
  {
    if (time >= this.CalendarSettings.LastTime || time < this.CalendarSettings.FirstDate)
      return false;
    DateTime date1 = time.Date;
    if (date1 < this.DisplayedDates[0])
    {
      DateTime now = this.DisplayedDates[0];
      // DayView pages back by as many days as are shown, other views by a week; the move is
      // refused if the earlier page would end before FirstDate.
      date1 = now.AddDays((double) (this.ScheduleView.View.ViewType == ScheduleViewEnum.DayView ? -this.DisplayedDates.Count : -7));
      now = date1.AddDays((double) this.DisplayedDates.Count);
      if (now.Subtract(this.ViewTimeScale) < this.CalendarSettings.FirstDate)
        return false;
    }
    else if (date1 > this.DisplayedDates[this.DisplayedDates.Count - 1])
    {
      DateTime now = this.DisplayedDates[0];
      // Paging forward uses the same step and is refused beyond LastDate.
      date1 = now.AddDays((double) (this.ScheduleView.View.ViewType == ScheduleViewEnum.DayView ? this.DisplayedDates.Count : 7));
      if (date1 > this.CalendarSettings.LastDate)
        return false;
    }
    else
      return true;
    // The selection is set before navigating: a whole day if no slots were selected, otherwise one
    // slot.
    if (this.SelectedItems.Count == 0)
      this.ScheduleControl.SetSelectedRange(time, time.AddDays(1.0));
    else
      this.ScheduleControl.SetSelectedRange(time, time.Add(this.ViewTimeScale));
    this.ScheduleView.NavigateTo(date1, false);
    return false;
  }

  /// <summary>
  /// Moves the selection to a time. If ProcessKeyDateChange paged the view or refused the move, it
  /// stops. A midnight time with no slot selection selects the whole day on the all-day row;
  /// otherwise it selects one slot.
  /// </summary>
  internal override void SelectAppointmentAt(DateTime time, bool next)
  {
    if (!this.ProcessKeyDateChange(time))
      return;
    time = this.CheckNewTime(time, next);
    if (this.SelectedItems.Count == 0 && time == time.Date)
    {
      this.ScheduleControl.SetSelectedRange(time, time.AddDays(1.0));
      this.SelectDayOnAllDayPanel(true);
    }
    else
    {
      this.SelectDayOnAllDayPanel(false);
      this.ScheduleControl.SetSelectedRange(time, time.Add(this.ViewTimeScale));
      base.ClearSelection();
      this.SelectCellOnBottomPanel();
    }
  }

  /// <summary>
  /// Handles a click on an all-day cell or a time slot; a cell outside the calendar's limits is
  /// ignored.
  /// </summary>
  internal override void HandleSlotClick(TimeRangePanel cell, MouseButtons mb)
  {
    if (cell == null)
      return;
    bool flag = cell is AppointmentGroupCell;
    bool selected = this.SelectedItems.Count > 0;
    DateTime date1 = cell.Start;
    DateTime date2 = cell.End;
    if (!(date2 > this.CalendarSettings.FirstDate) || !(date1 < this.CalendarSettings.LastTime))
      return;
    base.ClearSelection();
    // Ctrl alone extends the range only when the clicked kind matches the current selection: an
    // all-day cell while no slots are selected, or a slot while slots are selected. FocusEnd then
    // goes to the cell's far edge so both ends are covered.
    if (Control.ModifierKeys == Keys.Control && (!selected && flag || selected && !flag))
    {
      if (date1 >= this.ScheduleControl.CurrentDate)
        this.ScheduleControl.FocusEnd = date2;
      else
        this.ScheduleControl.FocusEnd = date1;
    }
    else if (mb == MouseButtons.Left)
    {
      this.ScheduleControl.SetSelectedRange(date1, cell.End);
    }
    else if (mb == MouseButtons.Right)
    {
      // A right click keeps an existing selection that contains the cell, so a context menu
      // applies to it. It resets when clicking a slot while only whole days are selected.
      if (!this.ScheduleControl.SelectedInterval.Contains(date1) || !selected && !flag)
        this.ScheduleControl.SetSelectedRange(date1, cell.End);
    }
    this.SelectDayOnAllDayPanel(flag);
    if (!flag)
      this.SelectCellOnBottomPanel();
  }

  /// <summary>
  /// Extends the range to the cell where the mouse button was released: to the cell's end when it
  /// is at or after CurrentDate, else to its start.
  /// </summary>
  internal override void HandleSlotMouseUp(TimeRangePanel cell, MouseButtons mb)
  {
    if (cell == null)
      return;
    bool flag = cell is AppointmentGroupCell;
    DateTime date1 = cell.Start;
    DateTime date2 = cell.End;
    if (!(date2 > this.CalendarSettings.FirstDate) || !(date1 < this.CalendarSettings.LastTime))
      return;
    base.ClearSelection();
    if (date1 >= this.ScheduleControl.CurrentDate)
      this.ScheduleControl.FocusEnd = date2;
    else
      this.ScheduleControl.FocusEnd = date1;
    this.SelectDayOnAllDayPanel(flag);
    if (flag)
      return;
    this.SelectCellOnBottomPanel();
  }

  /// <summary>
  /// Left and Right move by a day, mirrored in right-to-left mode. Up and Down move by one slot, or
  /// cross between the first slot row and the all-day row. PageDown and PageUp move by a screen of
  /// rows. Any other key returns unhandled; every listed key is marked handled even if it moved
  /// nothing.
  /// </summary>
  public override void OnKeyDown(KeyEventArgs e)
  {
    TimeSpan delta = TimeSpan.FromTicks(0L);
    DateTime currentDate = this.ScheduleControl.CurrentDate;
    TimeSpan timeOfDay = currentDate.TimeOfDay;
    switch (e.KeyCode)
    {
      case Keys.Left:
        delta = this.RightToLeft ? TimeSpan.FromDays(1.0) : TimeSpan.FromDays(-1.0);
        break;
      case Keys.Right:
        delta = this.RightToLeft ? TimeSpan.FromDays(-1.0) : TimeSpan.FromDays(1.0);
        break;
      // Up does nothing while only a whole day is selected; from the first slot row it selects the
      // whole day instead.
      case Keys.Up:
        if (this.SelectedItems.Count > 0)
        {
          if (timeOfDay == this.ScheduleGrid.FirstDate.TimeOfDay)
          {
            base.ClearSelection();
            DateTime date = currentDate.Date;
            this.ScheduleControl.SetSelectedRange(date, date.AddDays(1.0));
            this.SelectDayOnAllDayPanel(true);
            break;
          }
          delta = this.ViewTimeScale.Negate();
        }
        break;
      case Keys.Down:
        if (this.SelectedItems.Count == 0)
        {
          this.SelectDayOnAllDayPanel(false);
          DateTime date = currentDate.Date;
          DateTime start = date.Add(this.ScheduleGrid.FirstDate.TimeOfDay);
          this.ScheduleControl.SetSelectedRange(start, start.Add(this.ViewTimeScale));
          this.SelectCellOnBottomPanel();
          break;
        }
        delta = this.ViewTimeScale;
        break;
      case Keys.Next:
        if (timeOfDay < this.ScheduleGrid.LastDate.TimeOfDay)
        {
          // Capped at the last row's start. On a 30-minute scale with 10 visible rows at 20:00 and
          // a last row at 23:30, min(300, 210) moves 210 minutes.
          int rows = ((Element) this.ScrollPanel).Bounds.Height / this.ScheduleView.contentHeight;
          List<DateTime> dates = this.ScheduleGrid.Dates;
          delta = TimeSpan.FromMinutes(Math.Min(this.ViewTimeScale.TotalMinutes * (double) rows, dates[dates.Count - 2].TimeOfDay.TotalMinutes - timeOfDay.TotalMinutes));
        }
        break;
      case Keys.Prior:
        if (this.SelectedItems.Count > 0 && timeOfDay >= this.ScheduleGrid.FirstDate.TimeOfDay)
        {
          int rows = ((Element) this.ScrollPanel).Bounds.Height / this.ScheduleView.contentHeight;
          delta = TimeSpan.FromMinutes(Math.Min(this.ViewTimeScale.TotalMinutes * (double) rows, timeOfDay.TotalMinutes - this.ScheduleGrid.FirstDate.TimeOfDay.TotalMinutes)).Negate();
        }
        break;
      default:
        return;
    }
    if (delta.Ticks != 0L)
    {
      bool nex = delta.Ticks > 0L;
      if ((Control.ModifierKeys & Keys.Control) != Keys.None)
      {
        DateTime dateTime = this.ScheduleControl.FocusEnd.Add(delta);
        // A whole-day selection ends at the next midnight, so when a day move lands on midnight
        // the date check uses the day before, the last day actually selected.
        DateTime time = delta.TotalDays >= 1.0 && dateTime.TimeOfDay.Ticks == 0L ? dateTime.AddDays(-1.0) : dateTime;
        if (this.ProcessKeyDateChange(time))
        {
          dateTime = this.CheckNewTime(dateTime, nex);
          bool flag = this.SelectedItems.Count > 0;
          TimeSpan timeSpan = flag ? this.ViewTimeScale : TimeSpan.FromDays(1.0);
          base.ClearSelection();
          // If the new end would equal the anchor the range would collapse, so it steps one more
          // slot or day in the direction of travel.
          if (dateTime != currentDate)
            this.ScheduleControl.FocusEnd = dateTime;
          else if (nex)
            this.ScheduleControl.FocusEnd = dateTime.Add(timeSpan);
          else
            this.ScheduleControl.FocusEnd = dateTime.Add(timeSpan.Negate());
          if (flag)
            this.SelectCellOnBottomPanel();
          else
            this.SelectDayOnAllDayPanel(true);
        }
      }
      else
        this.SelectAppointmentAt(currentDate.Add(delta), nex);
    }
    e.Handled = true;
    this.ScheduleView.SelectDate(null);
  }

  /// <summary>
  /// Maps a time of day onto the current date's column, or the first displayed date when that date
  /// is not shown, then lets the base find the slot.
  /// </summary>
  internal override TimeRangePanel FindSlotByDate(DateTime time)
  {
    TimeSpan timeOfDay = time.TimeOfDay;
    if (timeOfDay.TotalMinutes < 0.0)
      return (TimeRangePanel) null;
    C1Schedule view = this.ScheduleView.Schedule;
    DateTime dateTime = view.CurrentDate.Date;
    if (!this.DisplayedDates.Contains(dateTime))
      dateTime = this.DisplayedDates[0];
    if (dateTime == DateTime.MinValue && view.selectedDates.Count > 0)
      dateTime = view.selectedDates[0];
    if (dateTime != DateTime.MinValue)
      dateTime = dateTime.Add(timeOfDay);
    return base.FindSlotByDate(dateTime);
  }

  /// <summary>
  /// The time-slot panel's vertical scroll goes to ScrollOffset and the all-day panel's to
  /// ContentSize.
  /// </summary>
  private void OnBottomScrollPanelPositionChanged(object sender, EventArgs e) => ((ScrollableDayView) this.ScheduleView).ScrollOffset = this.ScrollPanel.ScrollPosition.Y;

  private void OnTopScrollPanelPositionChanged(object sender, EventArgs e) => ((DayView) this.ScheduleView).ContentSize = this._topScrollablePanel.ScrollPosition.Y;

  /// <summary>
  /// Only the time of day matters: every column shares the same rows, so scrolling targets the
  /// first displayed date.
  /// </summary>
  internal override void ScrollToDate(DateTime interval) => base.ScrollToDate(this.DisplayedDates[0].Add(interval.TimeOfDay));

  internal void SetScrollPosition2(Point position) => this._topScrollablePanel.ScrollPosition = position;

  internal void ScrollAppointmentIntoView(AppointmentElement appointment) => this._topScrollablePanel.ScrollIntoView((Element) appointment);

  /// <summary>
  /// Sets the time-slot scroll panel's vertical position, with x fixed at 0.
  /// </summary>
  internal void SetAllDayScrollOffset(int position) => this.ScrollPanel.ScrollPosition = new Point(0, position);

  /// <summary>
  /// Row 3 gets what remains of the parent's height after rows 0–2, for example 600 − 30 − 25 − 60
  /// = 485. The content stays at least minPanelHeight, such as 960, so the panel scrolls when the
  /// space is smaller.
  /// </summary>
  internal void ResizeRows(int minPanelHeight)
  {
    int num = ((Element) this).Parent.Height - ((Element) this.Rows[0]).Height - ((Element) this.Rows[1]).Height - ((Element) this.Rows[2]).Height;
    ((Element) this.Rows[3]).Height = num;
    ((Element) this.ContentArea).Height = Math.Max(minPanelHeight, num);
  }

  /// <summary>
  /// Both layers get the same width, the total minus columns 0 and 2, so all-day and timed
  /// appointments line up over the same day columns.
  /// </summary>
  internal void SetContentWidth(int width)
  {
    ((Element) this.allDayContainer).Width = ((Element) this.LayerManager).Width = width - this.Columns[0].Width - this.Columns[2].Width;
  }

  /// <summary>
  /// Resets each all-day cell's slots and returns the larger of the given height and the tallest
  /// cell.
  /// </summary>
  internal int MeasureAllDayHeight(int cellHeight)
  {
    foreach (AppointmentGroupCell allDayCellPanel in this.DateCells.Values)
    {
      allDayCellPanel.ResetSlots();
      if (((Element) allDayCellPanel).Height > cellHeight)
        cellHeight = ((Element) allDayCellPanel).Height;
    }
    return cellHeight;
  }

  /// <summary>
  /// The row height and the strip's content height are set separately; content taller than the row
  /// scrolls in _topScrollablePanel.
  /// </summary>
  internal void SetAllDayHeight(int height1, int height2)
  {
    ((Element) this.Rows[2]).Height = height1;
    ((Element) this.allDayContainer).Height = ((Element) this._topCellsPanel).Height = height2;
  }

  /// <summary>
  /// Tests the all-day strip first, after turning the point into its scrolled content coordinates,
  /// and returns the nearest TimeRangePanel ancestor of the hit. Otherwise it turns the point into
  /// the time-slot panel's coordinates and uses FindCellAt.
  /// </summary>
  internal override Element GetElementAt(Point point)
  {
    Point position = new Point(point.X - this.Left - ((Element) this._topScrollablePanel).Left, point.Y - ((Element) this._topScrollablePanel).Parent.Top - this._topScrollablePanel.ScrollPosition.Y);
    Element element;
    for (element = ((Element) this._topCellsPanel).HitTest(position); element != null; element = element.Parent)
    {
      if (element is TimeRangePanel)
        return element;
    }
    Point point1 = new Point(point.X - this.Left - ((Element) this.ScrollPanel).Left, point.Y - ((Element) this.ScrollPanel).Parent.Top - this.ScrollPanel.ScrollPosition.Y);
    return this.FindCellAt(point1);
  }
}
