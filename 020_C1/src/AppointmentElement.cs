/*
 * Draws one appointment, or the part of it inside one view segment, as a panel of docked child
 * elements within a schedule view, and turns mouse and keyboard input on it into selection,
 * editing and drag operations. The constructor stores the segment bounds. CreateElements then
 * builds the children (edge and resize handles, status strip, time-label cells and the subject
 * cell), and UpdateElements fills in colors, margins, corners, labels and tooltip text. Both start
 * with Recalculate, which derives the edge flags, color shades and corner radii. UpdateAfterChange
 * rebuilds the children when the segment's edges or all-day state change, and drag and input
 * overrides forward to the owning view.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using C1.Win.Schedule;
using C1.Win.Schedule.UI;
using C1.Schedule;
using C1.Framework;

internal class AppointmentElement : DragPanel, IToolTipElement
{
    /// <summary>
    /// True when ViewStart is at or before the appointment's start, so this segment holds the
    /// beginning; exposed as StartsInView and set by Recalculate.
    /// </summary>
    bool _showBorder2 = true;
    /// <summary>
    /// True when ViewEnd is at or after the appointment's end, so this segment holds the end;
    /// exposed as EndsInView.
    /// </summary>
    bool _showBorder = true;

    AppointmentPanelBase _schedule;

    /// <summary>
    /// Bounds of the view segment this element covers; CompareElements orders elements of the same
    /// appointment by the start.
    /// </summary>
    DateTime _fullStart;
    DateTime _fullEnd;

    /// <summary>
    /// Defaults only; Recalculate replaces all three shades from the label color.
    /// </summary>
    Color _darkColor = Color.Black;
    Color _textColor = Color.Black;
    Color _borderColor = Color.FromArgb(255, 160, 160, 160);
    /// <summary>
    /// _radius comes from the theme; _radius2 is the smaller radius used on the left corners of the
    /// status strip.
    /// </summary>
    int _radius = 3;
    int _radius2 = 2;

    internal AppointmentElement(AppointmentPanelBase owner, Appointment app, bool isAllDay, bool showTimeLabels, bool showTimeRange, DateTime start, DateTime end)
        : base(owner)
    {
        _isAllDay = isAllDay;
        _schedule = owner;
        _showTimeLabels = showTimeLabels;
        _showTimeRange = showTimeRange;
        // ViewStart and ViewEnd must be set before CreateElements, because Recalculate compares
        // them with the appointment's times to choose which edge handles to create.
        ViewStart = start;
        ViewEnd = end;
        this._appointment = app;
        this.ShowFocusRectangle = false;
        this.Focusable = true;
        this.HitTestable = true;

        // UpdateElements writes into the children CreateElements just built, so this order is
        // required.
        CreateElements();
        UpdateElements();

        SetDirty();
    }
    private void Recalculate()
    {
        _showBorder2 = (ViewStart <= _appointment.Start);
        _showBorder = (ViewEnd >= _appointment.End);

        // A missing label or an empty label color falls back to white.
        Color color = (_appointment.Label == null || Color.Empty.Equals(_appointment.Label.Color)) ? Color.White : _appointment.Label.Color;

        // Each shade subtracts a fixed amount per channel, clamped at 0: label color (200, 120,
        // 60) gives the dark border (100, 20, 0), text (40, 0, 0) and gradient color (150, 70,
        // 10).
        _darkColor = Color.FromArgb(255,
            Math.Max(0, color.R - 100),
            Math.Max(0, color.G - 100),
            Math.Max(0, color.B - 100));

        _textColor = Color.FromArgb(255,
            Math.Max(0, color.R - 160),
            Math.Max(0, color.G - 160),
            Math.Max(0, color.B - 160));

        _borderColor = Color.FromArgb(255,
            Math.Max(0, color.R - 50),
            Math.Max(0, color.G - 50),
            Math.Max(0, color.B - 50));

        // The second radius shrinks by 2 above 4 and by 1 for 3 or 4: 6 gives 4, 4 gives 3, 3
        // gives 2, and 2 or less stays unchanged.
        _radius = _schedule.Theme.AppointmentCornerRadius;
        _radius2 = _radius;
        if (_radius > 4)
        {
            _radius2 -= 2;
        }
        else if (_radius > 2)
        {
            _radius2--;
        }
    }
    private void CreateElements()
    {
        Recalculate();
        // Removes children from an earlier build, so UpdateAfterChange can rebuild the element in
        // place.
        ClearElements();
        C1.Win.Schedule.UI.ScheduleTheme theme = _schedule.Theme;

        this.Style = new Style();
        this.Style.BorderColor = SystemColors.ControlDarkDark;



        Font font = theme.Appointment.Font;

        // Without a theme appointment font, falls back to the day-name header font, or to the
        // MonthView grid header or WeekView weekday header font for those views.
        if (font == null)
        {
            font = theme.DayViewDayName.Font;

            if (_schedule is MonthView)
            {
                font = theme.MonthViewGridHeader.Font;
            }
            else if (_schedule is WeekView)
            {
                font = theme.WeekDayHeader.Font;
            }
        }
        // The overrides below go to a clone, not to theme.Appointment itself.
        Style style1 = theme.Appointment.Clone();

        if (RightToLeft)
        {
            style1.Shadow = false;
        }

        // Gives the Hot state its own copy when the theme has none, so the Hot assignments below
        // have a target.
        if (style1.Hot == null)
        {
            style1.Hot = style1.Clone();
        }

        style1.Hot.Shadow = style1.Shadow = false;

        style1.Hot.Font = style1.Font = font;
        // The subject cell adds no border or fill of its own over this element's background.
        style1.Border = Thickness.Empty;
        style1.ForeColor = theme.Appointment.ForeColor;
        style1.BackColor = Color.Transparent;

        _subjCell = new AppointmentSubjectPanel(this, style1, !(_schedule is MonthView));

        this.Style.BackBrush = Brushes.White;

        // All-day layout is a horizontal bar: edge handles where the appointment begins or ends,
        // start and end time cells on the sides, and the subject filling the rest.
        if (_isAllDay)
        {
            if (_showBorder2)
            {
                _firstBorder = new AppointmentEdgeHandle(this, true);

                // In a TimeLineView that shows status, the start handle doubles as the status
                // strip, rounded only on its left corners; UpdateElements may give it the busy
                // brush and a width of 6.
                if (_schedule is TimeLineView && _schedule.Schedule.ShowAppointmentStatus)
                {
                    _firstBorder.Style.Corners = new Corners(_radius2, 0, _radius2, 0);
                    _firstBorder.Style.Border = _radius > 0 ? new Thickness(1) : new Thickness(0, 0, 1, 0);
                    _firstBorder.Style.BorderColor = SystemColors.ControlDarkDark;
                }

                AddChild(_firstBorder, DockStyle.Left);
            }
            else
                if (_schedule is TimeLineView && _schedule.Schedule.ShowAppointmentStatus)
                {
                    statChildX = new AppointmentDragHandle(this);
                    statChildX.Style.Corners = new Corners(_radius2, 0, _radius2, 0);
                    statChildX.Style.Border = _radius > 0 ? new Thickness(1) : new Thickness(0, 0, 1, 0);
                    statChildX.Style.BorderColor = SystemColors.ControlDarkDark;
                    AddChild(statChildX, DockStyle.Left);
                }

            if (_showBorder)
            {
                _lastBorder = new AppointmentEdgeHandle(this, false);
                AddChild(_lastBorder, DockStyle.Right);
            }

            // _valueCell and _valueCell2 share one Style, so both time labels get the same font
            // and color.
            _valueCell = new ValueElement();
            _valueCell.Style = new Style();
            _valueCell.Style.Font = font;

            AddChild(_valueCell, DockStyle.Left);

            _valueCell2 = new ValueElement();
            _valueCell2.Style = _valueCell.Style;

            AddChild(_valueCell2, DockStyle.Right);


            style1.WordWrap = false;
        }
        else
        {

            // Timed layout is a vertical block: resize handles on top and bottom where the
            // appointment begins and ends, and a status strip on the left when status is shown.
            Style.Border = new Thickness(1);
            Style.Corners = new Corners(_radius);

            _valueCell = new ValueElement(" ");
            _valueCell.Style = new Style();

            if (_showBorder2) _resizeBorder0 = new AppointmentHandleBase(this, true);
            if (_showBorder) _resizeBorder1 = new AppointmentHandleBase(this, false);


            style1.Padding = new Thickness(4, 0, 0, 0);
            style1.Hot.Padding = new Thickness(0);

            if (this._schedule.Schedule.ShowAppointmentStatus)
            {
                statChildX = new AppointmentDragHandle(this);
                statChildX.Style.Corners = new Corners(_radius2, 0, _radius2, 0);
                statChildX.Style.Border = _radius > 0 ? new Thickness(1) : new Thickness(0, 0, 1, 0);
                statChildX.Style.BorderColor = SystemColors.ControlDarkDark;
                // Added before _valueCell, so LayoutChildren docks it outermost on the left.
                AddChild(statChildX, DockStyle.Left);
            }

            // Right-hand spacer cell that shares _valueCell's style.
            ValueElement valueCell1 = new ValueElement(" ");
            valueCell1.Style = _valueCell.Style;

            AddChild(valueCell1, DockStyle.Right);
            AddChild(_valueCell, DockStyle.Left);
            if (_showBorder2) AddChild(_resizeBorder0, DockStyle.Top);
            if (_showBorder) AddChild(_resizeBorder1, DockStyle.Bottom);
        }

        // Added last; as the Fill child it receives the area the docked children leave.
        AddChild(_subjCell, DockStyle.Fill);

        // A view that allows dragging shows the move cursor over the element and its start cell.
        if (OwnerView.View.CanDrag)
        {
            Style.Cursor = _valueCell.Style.Cursor = Cursors.SizeAll;
        }
    }
    private void UpdateElements()
    {
        Recalculate();

        // The tooltip text is rebuilt on each update.
        _tipText = "";

        CalendarInfo ci = _appointment.ParentCollection.CalendarInfo;

        Color color = (_appointment.Label == null || Color.Empty.Equals(_appointment.Label.Color)) ? Color.White : _appointment.Label.Color;
        _subjCell.Style.Hot.BackColor = Style.BackColor = color;

        // The background runs from the label color to the darker _borderColor, in the theme's
        // gradient mode.
        Style.BackColor2 = _borderColor;
        Style.GradientMode = _schedule.Theme.Appointment.GradientMode;

        if (_isAllDay)
        {
            Style.Shadow = false;

            // Each margin multiplier is 1 only on a side where the appointment begins or ends,
            // outside TimeLineView: a timed item that starts and ends here gets margins 6 and 4,
            // an all-day event 2 and 4, a TimeLineView segment 0 and 0.
            int firstBorder = (_showBorder2 && !(_schedule is TimeLineView)) ? 1 : 0;
            int lastBorder = (_showBorder && !(_schedule is TimeLineView)) ? 1 : 0;

            _valueCell.Style.ForeColor = _textColor;

            if (_appointment.AllDayEvent)
                Style.Margins = new Thickness(firstBorder * 2, 0, lastBorder * 4, 0);
            else
            {
                Style.Margins = new Thickness(firstBorder * 6, 0, lastBorder * 4, 0);

                // Timed appointments in the all-day bar get their lower-cased time range as the
                // first tooltip line.
                _tipText += String.Format(ci.CultureInfo, "{0:" + ci.TimeFormatString + "}-{1:" + ci.TimeFormatString + "} ",
                    _appointment.Start, _appointment.End).ToLower() + "<br>";
            }

            // Only the sides holding the appointment's real start or end are rounded, so adjoining
            // segments meet with square edges.
            if (_showBorder2 && _showBorder)
                Style.Corners = new Corners(_radius);
            else if (_showBorder2)
                Style.Corners = new Corners(_radius, 0, _radius, 0);
            else if (_showBorder)
                Style.Corners = new Corners(0, _radius, 0, _radius);
            else
                Style.Corners = new Corners(0);

            _tipText += String.Concat(GetSubjectString());
            // The end label is cleared first and set again only when this segment holds the end of
            // an appointment whose end date differs from its start date.
            _valueCell2.Value = "";

            if (_appointment.AllDayEvent)
            {
                _valueCell.Value = " ";
            }
            else if (_showTimeLabels)
            {
                if (StartsInView)
                {
                    // A start-end range replaces the start time only when ranges are enabled, the
                    // appointment has nonzero length, and it starts and ends on the same date.
                    if (_showTimeRange && _appointment.Start != _appointment.End &&
                        _appointment.Start.Date == _appointment.EndDate)
                    {
                        _valueCell.Value = String.Format(ci.CultureInfo, "{0:" + ci.TimeFormatString + "}-{1:" + ci.TimeFormatString + "} ",
                            _appointment.Start, _appointment.End).ToLower();
                    }
                    else
                        _valueCell.Value = String.Format(ci.CultureInfo, "{0:" + ci.TimeFormatString + "} ",
                            _appointment.Start).ToLower();
                }

                if (EndsInView)
                {
                    if (_appointment.Start.Date != _appointment.EndDate)
                        _valueCell2.Value = String.Format(ci.CultureInfo, "{0:" + ci.TimeFormatString + "} ",
                            _appointment.End).ToLower();
                }
            }
        }
        else
        {
            if (!RightToLeft)
            {
                Style.Shadow = _schedule.Theme.Appointment.Shadow;
            }
            _valueCell.Style.ForeColor = _textColor;
            _tipText += String.Concat(GetSubjectString());
            _valueCell.Value = "";
        }

        // A busy status with a non-zero color paints the status strip, or a TimeLineView's start
        // handle, with the status brush and widens it to 6 pixels.
        if (_appointment.BusyStatus != null && !ColorHelper.IsZeroArgb(_appointment.BusyStatus.Color))
        {
            if (statChildX != null)
            {
                statChildX.Style.BackBrush = ((C1Brush)_appointment.BusyStatus.Brush).Brush;
                statChildX.Style.BorderColor = _borderColor;
                statChildX.Width = 6;
            }
            else
            {
                if (_schedule is TimeLineView && _firstBorder != null && _schedule.Schedule.ShowAppointmentStatus)
                {
                    _firstBorder.Style.BackBrush = ((C1Brush)_appointment.BusyStatus.Brush).Brush;
                    _firstBorder.Style.BorderColor = _borderColor;
                    _firstBorder.Width = 6;
                }
            }
        }

        // Selection state is taken from the owning view's selected appointments.
        SetSelected(((System.Collections.ObjectModel.Collection<Appointment>)_schedule.selectedAppointments).Contains(_appointment));

        _subjCell.RefreshAppearance();

        // While the view drags this appointment, BeginPress is called on the start handle of the
        // segment holding the start; otherwise, during a non-drag edit, on the end handle of the
        // segment holding the end.
        if (StartsInView && _schedule.IsDragging(_appointment))
        {
            if (_firstBorder != null)
                _firstBorder.BeginPress();
            else if (_resizeBorder0 != null)
                _resizeBorder0.BeginPress();
        }
        else
            if (EndsInView && _schedule.IsEditingNonDrag(_appointment))
            {
                if (_lastBorder != null)
                    _lastBorder.BeginPress();
                else if (_resizeBorder1 != null)
                    _resizeBorder1.BeginPress();
            }

        // The subject cell is not marked for redraw while the element is being dragged.
        if (!IsDragging)
        {
            this._subjCell.SetDirty();
        }
    }

    /// <summary>
    /// Backing value of SortIndex; -1 until assigned.
    /// </summary>
    int _priority = -1;
    bool _isAllDay = true;
    bool _showTimeLabels;
    bool _showTimeRange;
    bool _showSelect;

    public bool IsAllDay
    {
        get { return _isAllDay; }
    }

    /// <summary>
    /// Plain subject plus parenthesized location, set by GetSubjectString and measured by
    /// ToolTipText.
    /// </summary>
    private string _subj;

    public DateTime ViewStart
    {
        get { return _fullStart; }
        set { _fullStart = value; }
    }
    public DateTime ViewEnd
    {
        get { return _fullEnd; }
        set { _fullEnd = value; }
    }
    internal int SortIndex
    {
        get { return _priority; }
        set { _priority = value; }
    }
    public Appointment BoundAppointment
    {
        get { return _appointment; }
    }

    string _tipText;
    public string ToolTipText
    {
        get
        {
            System.Drawing.Size sz = _subjCell.ContentBounds.Size;
            string tipText = null;
            // A tooltip is offered only when the subject text, word-wrapped into the subject
            // cell's content size, would overflow it; otherwise the text is empty, and it is null
            // while the cell has no size.
            if (!sz.IsEmpty)
            {
                Size sz2 = TextRenderer.MeasureText(_subj, _subjCell.Style.Font, sz, TextFormatFlags.WordBreak);
                tipText = (sz2.Width > sz.Width || sz2.Height > sz.Height) ? _tipText : string.Empty;
            }

            BeforeAppointmentTooltipShowEventArgs e = new BeforeAppointmentTooltipShowEventArgs(_appointment, tipText);

            // Handlers may replace the text or cancel; a cancel yields an empty string.
            _schedule.Schedule.RaiseBeforeAppointmentTooltipShow(e);
            if (e.Cancel)
            {
                return string.Empty;
            }
            return e.Text;
        }
    }

    public bool StartsInView
    {
        get { return this._showBorder2; }
    }
    public bool EndsInView
    {
        get { return _showBorder; }
    }

    internal AppointmentPanelBase OwnerView
    {
        get { return _schedule; }
    }

    internal bool IsSelected
    {
        get { return _showSelect; }
    }

    internal void SetSelected(bool value)
    {
        _showSelect = value;

        if (value) this.Focus();

        // Border multipliers: in the all-day bar, a side with no start or end gets zero width, so
        // segments join without a vertical line.
        int t = 1, b = 1;
        if (_isAllDay)
        {
            t = _showBorder2 ? 1 : 0;
            b = _showBorder ? 1 : 0;
        }

        // Selection draws a 2-pixel black border; deselection restores a 1-pixel border in the
        // dark shade.
        if (value)
        {
            Style.BorderColor = Color.Black;
            Style.Border = new Thickness(t * 2, 2, b * 2, 2);
        }
        else
        {
            // While dragging, deselection leaves the current border in place.
            if (!IsDragging)
            {
                Style.BorderColor = _darkColor;
                Style.Border = new Thickness(t * 1, 1, b * 1, 1);
            }
        }
    }

    private string GetSubjectString()
    {
        StringBuilder parts = new StringBuilder();
        bool wasSubj = false;

        string val = _subj = _appointment.Subject;

        // A subject over 128 characters without its own markup is wrapped in a fixed-width div so
        // it breaks inside the tooltip; wasSubj stays false, so no <br> is added before the
        // location.
        if (val.Length > 128 && !check(val))
        {
            parts.Append("<div STYLE='word-wrap:break-word;width:480;'>");
            parts.Append(val);
            parts.Append("</div>");
        }
        else if (val.Length > 0)
        {
            wasSubj = true;
            parts.Append(val);
        }

        string loc = _appointment.Location;
        if (loc.Length > 0)
        {
            // The location goes in parentheses and is also appended to _subj for measuring; its
            // limit of 130 is 128 plus the two parentheses.
            loc = "(" + loc + ")";
            _subj = _subj + " " + loc;

            if (loc.Length > 130 && !check(loc))
            {
                parts.Append("<div STYLE='word-wrap:break-word;width:480;'>");
                parts.Append(loc);
                parts.Append("</div>");
            }
            else
            {
                if (wasSubj) parts.Append("<br>");
                parts.Append(loc);
            }

        }
        return parts.ToString();
    }

    /// <summary>
    /// Detects text that already contains break, div or span markup, which is left unwrapped.
    /// </summary>
    private static bool check(string text)
    {
        return (text.Contains("<br>") || text.Contains("<div") || text.Contains("<span"));
    }

    internal void SetShowTimeLabels(bool showTimeLabels)
    {
        _showTimeLabels = showTimeLabels;
    }

    private AppointmentSubjectPanel _subjCell;
    private AppointmentHandleBase _resizeBorder0, _resizeBorder1;

    private ValueElement _valueCell, _valueCell2;
    private AppointmentEdgeHandle _firstBorder, _lastBorder;
    private AppointmentDragHandle statChildX;
    readonly Appointment _appointment;

    internal void UpdateAfterChange()
    {
        bool boundChanged = ViewStart == _appointment.Start != _showBorder2 || !(ViewEnd == _appointment.End == _showBorder);

        if (_schedule is DayView)
        {
            // In a DayView, an appointment lasting at least 24 hours or flagged AllDayEvent is
            // drawn as all-day; a change in that state forces a rebuild.
            bool newIsAllDay = _appointment.Duration.TotalHours >= 24 || _appointment.AllDayEvent;
            if (_isAllDay != newIsAllDay)
            {
                _isAllDay = newIsAllDay;
                boundChanged = true;
            }
        }

        if (boundChanged)
        {
            // The drag state is read before EndDrag clears it; the drag restarts on the rebuilt
            // children unless the view is editing the appointment, and the element is reselected.
            bool hasFocus = IsDragging;
            EndDrag();
            CreateElements();
            if (hasFocus && !_schedule.IsEditing(_appointment)) base.BeginDrag(null);

            _schedule.SelectItem(this, true);
        }
        // Runs whether or not a rebuild happened; the parent is then marked dirty so it lays out
        // again.
        UpdateElements();

        if (Parent != null) Parent.SetDirty(true);
    }

    /// <summary>
    /// Also resets both edge handles' drag state.
    /// </summary>
    internal override void EndDrag()
    {
        base.EndDrag();
        if (_firstBorder != null) _firstBorder.ResetDrag();
        if (_lastBorder != null) _lastBorder.ResetDrag();
    }

    /// <summary>
    /// Nulls every child field, so none refers to a discarded child after a rebuild.
    /// </summary>
    void ClearElements()
    {
        Children.Clear();
        _subjCell = null;
        _valueCell = null;
        _valueCell2 = null;
        statChildX = null;
        _firstBorder = null;
        _lastBorder = null;
        _resizeBorder0 = null;
        _resizeBorder1 = null;
    }

    /// <summary>
    /// Forwards a single left click at (0, 0) to the subject cell.
    /// </summary>
    internal void SimulateClick()
    {
        _subjCell.OnClick(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
    }

    internal void SetBackColor(Color color)
    {
        this.Style.BackColor = color;
    }

    internal void SetBackColor2(Color color)
    {
        this.Style.BackColor2 = color;
    }

    public override void RenderContent(Graphics graphics, Rectangle bounds)
    {
        base.RenderContent(RenderStyle, graphics, null, bounds);

        // A selected segment draws small square markers on each edge where the appointment begins
        // or ends.
        if (IsSelected &&
            (_showBorder2 || _showBorder))
        {
            bounds = RenderStyle.MarginsRtl.Deflate(bounds);

            // The -2 offsets center the 4-pixel markers on the edge: all-day bounds (10, 20, 100,
            // 16) put them at (8, 26) and (107, 26).
            int xx = bounds.Location.X - 2;
            int yy = bounds.Location.Y - 2;

            if (IsAllDay)
            {
                // In right-to-left layout the start marker goes on the right and the end marker on
                // the left.
                bool showBoth1 = RightToLeft ? _showBorder : _showBorder2;
                bool showBoth2 = RightToLeft ? _showBorder2 : _showBorder;

                yy += (bounds.Height / 2);
                if (showBoth1) drawEdge(graphics, xx, yy);
                if (showBoth2)
                {
                    xx += bounds.Width - 1;
                    drawEdge(graphics, xx, yy);
                }
            }
            else
            {
                xx += (bounds.Width / 2);
                if (_showBorder2) drawEdge(graphics, xx, yy);
                if (_showBorder)
                {
                    yy += bounds.Height - 1;
                    drawEdge(graphics, xx, yy);
                }
            }
        }
    }
    /// <summary>
    /// Draws a white 4-by-4 square with a black 1-pixel outline at the given point.
    /// </summary>
    private static void drawEdge(Graphics graphics, int x, int y)
    {
        Rectangle r = new Rectangle(x, y, 4, 4);

        graphics.FillRectangle(Brushes.White, r);
        using (Pen pen1 = new Pen(Color.Black, 1f))
            graphics.DrawRectangle(pen1, r);
    }

    protected override void LayoutChildren(Graphics graphics)
    {
        // Each end and resize handle is kept at least 2 pixels thick.
        if (_lastBorder != null && _lastBorder.Width < 2)
        {
            _lastBorder.Width = 2;
        }
        if (_resizeBorder0 != null && _resizeBorder0.Height < 2)
        {
            _resizeBorder0.Height = 2;
        }
        if (_resizeBorder1 != null && _resizeBorder1.Height < 2)
        {
            _resizeBorder1.Height = 2;
        }
        // Dirty visible children are measured first, in reverse order, and the element then sizes
        // itself before slicing its content area.
        for (int i = Children.Count - 1; i >= 0; i--)
        {
            Element element = this.Children[i];
            if (element.Visible && element.IsDirty)
            {
                element.Layout(graphics);
            }
        }

        SizeToContent(graphics, false, this.Size);

        Rectangle contentBounds = ContentBounds;
        // Docked children take slices from the remaining content area in the order they were
        // added; for width 100, a 6-pixel Left child gets x 0 to 6, a next 20-pixel Left child 6
        // to 26, and the rest is 74 wide.
        foreach (Element element2 in Children)
        {
            if (element2.Visible)
            {
                Rectangle bounds = contentBounds;
                int height = Math.Min(element2.Height, contentBounds.Height);
                int width = Math.Min(element2.Width, contentBounds.Width);
                DockStyle dock = GetDock(element2);
                // In right-to-left layout, Left and Right docks are swapped.
                if (RightToLeft)
                {
                    if (dock == DockStyle.Left)
                    {
                        dock = DockStyle.Right;
                    }
                    else if (dock == DockStyle.Right)
                    {
                        dock = DockStyle.Left;
                    }
                }
                // Fill children are skipped here and placed below, once every docked slice is
                // removed.
                switch (dock)
                {
                    case DockStyle.Fill:
                        continue;
                    case DockStyle.Top:
                        bounds.Height = height;
                        contentBounds.Y += height;
                        contentBounds.Height -= height;
                        break;
                    case DockStyle.Bottom:
                        bounds.Y = contentBounds.Bottom - height;
                        bounds.Height = height;
                        contentBounds.Height -= height;
                        break;
                    case DockStyle.Left:
                        bounds.Width = width;
                        contentBounds.X += width;
                        contentBounds.Width -= width;
                        break;
                    case DockStyle.Right:
                        bounds.X = contentBounds.Right - width;
                        bounds.Width = width;
                        contentBounds.Width -= width;
                        break;
                }
                element2.SetBounds(graphics, bounds);
            }
        }
        foreach (Element child in Children)
        {
            if (child.Visible && base.GetDock(child) == DockStyle.Fill)
            {
                child.SetBounds(graphics, contentBounds);
            }
        }
    }

    /// <summary>
    /// Drops and drag moves are handed to the owning view, which decides the appointment's new
    /// time.
    /// </summary>
    protected override void CompleteDrop(Point point)
    {
        _schedule.DropItem(this, point);
    }

    protected override void UpdateDrag(Point point)
    {
        _schedule.ReassignItem(this, point);
    }

    /// <summary>
    /// Starts an edit so CancelDrag can revert it, and records the date under the pointer as the
    /// drag origin.
    /// </summary>
    protected override void BeginDrag(MouseEventArgs e)
    {
        base.BeginDrag(e);

        if (IsDragging)
        {
            _appointment.BeginEdit();
            _appointment.DragStartValue = _schedule.GetDateAt(_schedule.ToContentPoint(e.Location));
            _schedule.SelectItem(this, true);
        }
    }
    internal override void CancelDrag()
    {
        // Reverts the edit begun in BeginDrag and refreshes the view's elements for the
        // appointment before ending the drag.
        _appointment.CancelEdit();
        _schedule.RefreshAppointmentItems(_appointment);
        base.CancelDrag();
    }
    public override void OnKeyDown(KeyEventArgs e)
    {
        // F2 opens subject editing only on a selected element; other keys go to the owning view.
        if (e.KeyCode == Keys.F2)
        {
            if (IsSelected)
                _subjCell.HandleActivation(false, true);
        }
        else
        {
            _schedule.HandleKeyDown(this, e);
        }

        base.OnKeyDown(e);
    }

    public override void OnDoubleClick(EventArgs e)
    {
        _subjCell.HandleActivation(true, false);
    }

    public override void OnClick(EventArgs e)
    {
        MouseEventArgs e2 = e as MouseEventArgs;

        // A first click selects the element; a later left click on the selected element, outside a
        // drag, activates the subject cell.
        if (!_showSelect)
        {
            _schedule.SelectItem(this, true);
        }
        else
            if (!IsDragging && e2 != null)
            {
                if (e2.Button == MouseButtons.Left)
                {
                    _subjCell.HandleActivation(false, false);
                }
            }
        base.OnClick(e);
    }
    public override void OnLostFocus(EventArgs e)
    {
        // Deselects only when focus left this element and its children, the view still has focus,
        // and the right mouse button is not held.
        if (!IsDragging && !OwnerView.HasFocusWithin(this) &&
            _schedule.Focused &&
            Control.MouseButtons != MouseButtons.Right)
        {
            _schedule.SelectItem(this, false);
        }
        base.RaiseLostFocus(e);
    }

    protected override bool ValidateDrop(MouseEventArgs e)
    {
        if (!base.ValidateDrop(e))
        {
            return false;
        }

        // Creates the scroll timer once, when a ScrollableDayView reports that the drag should
        // scroll it.
        if (_schedule is ScrollableDayView && ((ScrollableDayView)_schedule).AutoScrollOnDrag(e))
        {
            if (ScrollTimer == null) ScrollTimer = new MouseMoveTimer(this);
        }
        return true;
    }

    internal static int CompareElements(AppointmentElement first, AppointmentElement second)
    {
        if (first == null)
        {
            return second != null ? 1 : 0;
        }
        if (second == null)
        {
            return 1;
        }
        // Elements of the same appointment sort by segment start; different appointments use the
        // schedule's AppointmentComparison.
        if (first.BoundAppointment == second.BoundAppointment)
        {
            return first.ViewStart.CompareTo(second.ViewStart);
        }
        return first._schedule.Schedule.AppointmentComparison(first.BoundAppointment, second.BoundAppointment);
    }
}
