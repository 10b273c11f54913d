/*
 * Shows an appointment's subject and location as HTML next to a strip of status icons. It also
 * decides whether an activation opens the edit dialog or the in-place subject editor.
 * HandleActivation starts a 100 ms timer; a second activation before it expires makes the next
 * tick open the dialog. If the system double-click time passes first, an AppointmentSubjectEditor
 * is placed over this panel on the owning element. Mouse, key and focus events are passed on to
 * the owning AppointmentElement. RefreshAppearance rebuilds text, icons and colours through the
 * BeforeAppointmentFormat event, and LayoutChildren places the icons under the text, or beside it
 * when both don't fit.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Framework.Html;
using HtmlElement = C1.Framework.Html.HtmlElement;
using C1.Schedule;
using C1.Win.Schedule;

internal class AppointmentSubjectPanel : BasePanel, IDisposable {
    private Appointment _app;

    private AppointmentElement _control;

    private bool _editable;

    private AppointmentSubjectEditor _editBox;

    /// <summary>
    /// Set by every mouse move and cleared by clicks, presses, key downs, focus loss and mouse
    /// leave; while set, HandleActivation ignores non-abort requests.
    /// </summary>
    private bool _MouseEnter_occur;

    /// <summary>
    /// True while the in-place editor is open, so OnLostFocus leaves the editor in place when focus
    /// moves to it; EndEditing clears it.
    /// </summary>
    private bool _released;

    /// <summary>
    /// Milliseconds since the timer started, counted in 100 ms steps, one per tick.
    /// </summary>
    private int _tickCouter;

    /// <summary>
    /// Set when a second activation arrives while the timer runs; the next tick then opens the
    /// dialog.
    /// </summary>
    private bool _timerStoped;

    private Point _clickPos;

    private AppointmentIcons _showIcons;

    /// <summary>
    /// Base style for the icon panel; each instance clones it, so its changes stay local.
    /// </summary>
    internal static Style defaultStyle;

    private HtmlElement _htmlElement;

    private DockPanel _innerPanel;

    private Style _innerStyle;

    static AppointmentSubjectPanel()
    {
        defaultStyle = new Style();
        defaultStyle.Padding = new Thickness(0);
        defaultStyle.Margins = new Thickness(0);
        defaultStyle.VerticalAlignment = Alignment.Stretch;
        defaultStyle.ImageScaling = ImageScaling.PreferMax;
    }

    private Timer _timer = new Timer();

    internal AppointmentSubjectPanel(AppointmentElement owner, Style style, bool showIcons)
        : base(style)
    {
        // With showIcons false, _showIcons stays None and _editable is false, so RefreshAppearance
        // computes no icons itself and shows only those the format event adds.
        if (!showIcons)
            _showIcons = AppointmentIcons.None;
        _editable = showIcons;

        _editBox = null;
        _released = false;
        _control = owner;
        _app = owner.BoundAppointment;

        // Allow user to click the appointment
        Focusable = true;
        HitTestable = true;
        ShowFocusRectangle = false;

        _timer.Tick += new EventHandler(Timer_Tick);
        _timer.Interval = 100; // 0.1s

        _innerStyle = defaultStyle.Clone();
        _innerPanel = new DockPanel(_innerStyle);
        Children.Add(_innerPanel);

        // The HTML element gets its own style copying font and fore color, so RefreshAppearance
        // can recolour it separately.
        var htmlStyle = new Style();
        htmlStyle.Font = Style.Font;
        htmlStyle.ForeColor = Style.ForeColor;

        _htmlElement = new HtmlElement(htmlStyle, owner.OwnerView.RightToLeft);
        _htmlElement.Connected = true;
        Children.Add(_htmlElement);
    }

    /// <summary>
    /// Gets an appointment.
    /// </summary>
    public Appointment Appointment
    {
        get { return _app; }
    }

    /// <summary>
    /// Open edit dialog.
    /// </summary>
    internal void OpenEditor()
    {
        EditAppointmentHandler handler = new EditAppointmentHandler(_control.OwnerView.Schedule.EditAppointment);
        // EditAppointment is queued through BeginInvoke instead of being called directly from the
        // current handler.
        _control.OwnerView.Schedule.BeginInvoke(handler, _app);
    }

    internal void EndEditing()
    {
        _released = false;
    }

    private void Timer_Tick(object sender, EventArgs e)
    {
        // Example: with a 500 ms double-click time, the fifth tick brings the counter to 500 and
        // opens the in-place editor.
        _tickCouter += 100;
        if (_timerStoped)
        {
            StopTimer();
            OpenEditor();
        }
        else if (_tickCouter >= SystemInformation.DoubleClickTime)
        {
            StopTimer();

            // _released is set before the editor takes focus, so this panel's OnLostFocus does not
            // remove the editor just added.
            SetFlags(ElementFlags.Captured, true);
            _editBox = new AppointmentSubjectEditor(this);
            _released = true;
            _control.Children.Add(_editBox);
            _editBox.Location = Location;
            _editBox.Bounds = Bounds;
            _control.Invalidate(true);
            _editBox.Focus();
        }
    }

    internal void HandleActivation(bool abort, bool cancelTimer)
    {
        // Abort opens the dialog at once and drops any pending wait.
        if (abort)
        {
            if (_timer.Enabled)
                StopTimer();
            OpenEditor();
            return;
        }
        // Activation is ignored right after a mouse move, or when the schedule refuses in-place
        // editing for this appointment.
        if (_MouseEnter_occur)
            return;
        if (!_control.OwnerView.Schedule.ConfirmInplaceEdit(_app))
            return;

        // cancelTimer restarts the wait: the timer is stopped, so the else branch below starts it
        // again from zero.
        if (cancelTimer && _timer.Enabled)
            StopTimer();

        // A second activation during the wait marks the timer, so the next tick opens the dialog
        // instead of the in-place editor.
        if (_timer.Enabled)
            _timerStoped = true;
        else
        {
            _tickCouter = 0;
            _timerStoped = false;
            _timer.Start();
        }

    }

    internal void RefreshAppearance()
    {
        if (_editable)
        {
            _showIcons = AppointmentIcons.None;
            // Recurrence and privacy icons are worked out only for the segment where the
            // appointment ends in view; Occurrence takes precedence over Exception.
            if (_control.EndsInView)
            {
                if (_app.RecurrenceState == RecurrenceStateEnum.Occurrence)
                    _showIcons |= AppointmentIcons.Occurrence;
                else if (_app.RecurrenceState == RecurrenceStateEnum.Exception)
                    _showIcons |= AppointmentIcons.Exception;

                if (_app.Private)
                    _showIcons |= AppointmentIcons.Locked;
            }
        }

        string text = "";

        // The text stays empty only for an all-day segment that neither starts in view nor starts
        // on the view's start date. Example: subject "Lunch" with location "Cafe" gives "Lunch
        // (Cafe)".
        if (_control.StartsInView || (_control.OwnerView.StartDate == _control.ViewStart.Date || !_control.IsAllDay))
        {
            text = _app.Location.Length > 0 ? _app.Subject + " (" + _app.Location + ")" : _app.Subject;
        }

        // Handlers may change the text, icons and colours; the values read back from args are what
        // gets shown.
        var args = new BeforeAppointmentFormatEventArgs(_app, text, _showIcons, _control.ViewStart);
        _control.OwnerView.Schedule.RaiseBeforeAppointmentFormat(args);

        _showIcons = args.Icons;

        _innerPanel.Children.Clear();

        // need to reset it for case with the scaling 150%
        _innerPanel.Height = -1;
        _htmlElement.Height = -1;

        // Icons dock left in this order: custom (needs both the flag and an image, capped at
        // 16x16), continued, occurrence or exception, locked, then reminder.
        if ((_showIcons & AppointmentIcons.Custom) != 0 && args.CustomIcon != null)
        {
            var elem = new ImageElement(_innerStyle, args.CustomIcon);
            elem.Height = Math.Min(16, args.CustomIcon.Height);
            elem.Width = Math.Min(16, args.CustomIcon.Width);
            _innerPanel.AddChild(elem, System.Windows.Forms.DockStyle.Left);
        }
        if ((_showIcons & AppointmentIcons.Continued) != 0)
        {
            _innerPanel.AddChild(new ImageElement(_innerStyle, Utils.GetImage("right.png")), System.Windows.Forms.DockStyle.Left);
        }
        if ((_showIcons & AppointmentIcons.Occurrence) != 0)
        {
            _innerPanel.AddChild(new ImageElement(_innerStyle, Utils.GetImage("Voccurrence.png")), System.Windows.Forms.DockStyle.Left);
        }
        else if ((_showIcons & AppointmentIcons.Exception) != 0)
        {
            _innerPanel.AddChild(new ImageElement(_innerStyle, Utils.GetImage("Vexception.png")), System.Windows.Forms.DockStyle.Left);
        }
        if ((_showIcons & AppointmentIcons.Locked) != 0)
        {
            _innerPanel.AddChild(new ImageElement(_innerStyle, Utils.GetImage("Vkey.png")), System.Windows.Forms.DockStyle.Left);
        }
        if ((_showIcons & AppointmentIcons.Reminder) != 0)
        {
            var img = new ImageElement(_innerStyle, Utils.GetImage("bell.png"));
            _innerPanel.AddChild(img, System.Windows.Forms.DockStyle.Left);
        }

        // The formatted text is set as HTML markup, not plain text.
        _htmlElement.Html = args.Text;

        // Color.Empty from the event means that colour is left as it was.
        if (args.BackColor != Color.Empty)
        {
            Style.Hot.BackColor = args.BackColor;
            _control.SetBackColor(args.BackColor);
        }

        if (args.ForeColor != Color.Empty)
        {
            Style.ForeColor = Style.Hot.ForeColor = args.ForeColor;
            _htmlElement.Style.ForeColor = args.ForeColor;
        }

        if (args.BackColor2 != Color.Empty)
        {
            _control.SetBackColor2(args.BackColor2);
        }
    }

    #region Events handling

    public override void OnLostFocus(EventArgs e)
    {
        _MouseEnter_occur = false;

        // Outside in-place editing, the panel is shown and uncaptured, any editor is removed, and
        // the focus loss is passed on to the owner.
        if (!_released)
        {
            Visible = true;
            SetFlags(ElementFlags.Captured, false);
            if (_editBox != null)
            {
                _control.Children.Remove(_editBox);
                _editBox = null;
            }
            _control.OnLostFocus(e);
        }
    }

    public override void OnDoubleClick(EventArgs e)
    {
        _MouseEnter_occur = false;
        _control.OnDoubleClick(e);
    }

    public override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
    {
        _clickPos = e.Location;
        _control.OnMouseDown(e);
        _MouseEnter_occur = false;
    }

    public override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
    {
        _control.OnMouseMove(e);

        if (_timer.Enabled)
        {
            Point movePos = e.Location;
            Size sysSz = SystemInformation.DoubleClickSize;
            // Moving outside the system double-click rectangle cancels a pending activation.
            // Example: with a 4x4 size, a press at (10,10) and a move to (14,11) gives dX=4 and
            // stops the timer.
            if (Math.Abs(movePos.X - _clickPos.X) >= sysSz.Width || Math.Abs(movePos.Y - _clickPos.Y) >= sysSz.Height)
                StopTimer();
        }

        // The flag is set after the move is forwarded, so the next HandleActivation call without
        // abort is ignored.
        _MouseEnter_occur = true;
    }

    public override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
    {
        _control.OnMouseUp(e);
        _MouseEnter_occur = false;
    }

    public override void OnClick(EventArgs e)
    {
        _MouseEnter_occur = false;
        _control.OnClick(e);
    }

    public override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
    {
        _MouseEnter_occur = false;
        _control.OnKeyDown(e);
    }

    public override void OnGotFocus(EventArgs e)
    {
        _control.OnGotFocus(e);
    }

    public override void OnMouseEnter(EventArgs e)
    {
    }

    public override void OnMouseLeave(EventArgs e)
    {
        _MouseEnter_occur = false;
    }

    #endregion

    protected override void LayoutChildren(Graphics g)
    {
        if (IsDirty)
        {
            var contentRect = ContentBounds;

            // An empty or negative content area skips layout, leaving children at their previous
            // bounds.
            if (contentRect.Height <= 0 || contentRect.Width <= 0)
                return;
            var width = contentRect.Width;
            var height = contentRect.Height;
            var x = contentRect.Location.X;
            var y = contentRect.Location.Y;

            if (_innerPanel != null && _innerPanel.Children.Count > 0)
            {
                var rightToLeft = RightToLeft;

                if (_htmlElement.IsDirty)
                    _htmlElement.Layout(g);
                if (_innerPanel.IsDirty)
                    _innerPanel.Layout(g);

                // The icon panel is never allowed to be taller than the content area.
                if (_innerPanel.Height > height)
                    _innerPanel.Height = height;

                // If icons and text together overflow the height, the icons take a column at the
                // right (left in RTL) and the text narrows. Otherwise they sit in a row at the
                // bottom, right-aligned (left in RTL), and the text loses that height. Example:
                // height 30, icons 16 and text 20 gives 36>30, so a column is used.
                if (_innerPanel.Height + _htmlElement.Height > height)
                {
                    width -= _innerPanel.Width;
                    if (rightToLeft)
                        x += _innerPanel.Width;
                    _innerPanel.Location = rightToLeft ? new Point(0, 0) : new Point(width, 0);
                }
                else
                {
                    height -= _innerPanel.Height;
                    _innerPanel.Location = rightToLeft ? new Point(0, height) : new Point(width - _innerPanel.Width, height);
                }
                // Lays the icon panel out again if clamping or moving left it dirty.
                if (_innerPanel.IsDirty)
                    _innerPanel.Layout(g);
            }

            // The text gets whatever rectangle is left after placing the icons.
            _htmlElement.SetBounds(g, new Rectangle(x, y, width, height));

            if (_htmlElement.IsDirty)
                _htmlElement.Layout(g);
        }
    }

    private void StopTimer()
    {
        _timer.Stop();
        // The counter and the second-activation flag are reset, so the next start begins a fresh
        // wait.
        _tickCouter = 0;
        _timerStoped = false;
    }

    public void Dispose()
    {
        // Unhooks the tick handler and disposes the timer; the editor and child elements are not
        // released here.
        if (_timer != null)
        {
            _timer.Tick -= new System.EventHandler(Timer_Tick);
            _timer.Dispose();
        }
        GC.SuppressFinalize(this);
    }
    private delegate void EditAppointmentHandler(Appointment appointment);
}
