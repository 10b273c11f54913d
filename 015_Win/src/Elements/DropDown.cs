using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;

namespace C1.Win.InputPanel;

/// <summary>
/// Base of the elements that open a drop-down (date picker, menu, split button, combo box): a
/// drop-down button (the controller), the content shown in the drop-down (the layout) and the popup
/// window that shows it.
/// </summary>
internal class InputElementBase : XInputElement, IMessageFilter
{
    /// <summary>The drop-down button.</summary>
    internal ElementController inside_elem;
    /// <summary>The content of the drop-down (made on first opening).</summary>
    internal ElementLayout _inputBehavior;
    /// <summary>The popup window while the drop-down is open.</summary>
    internal DropDownWindow _menuBehavior;
    /// <summary>The drop-down is open.</summary>
    internal bool pressed;
    /// <summary>The focus is moving between the element and its drop-down.</summary>
    internal bool focusMoving;
    /// <summary>The editor keeps its field while the focus is in the drop-down.</summary>
    internal bool keepsField;
    internal bool AllowResizeDropDown;
    long _closedTicks;

    internal InputElementBase(InputComponent component) : base(component)
    {
    }

    protected override void Initialize()
    {
        base.Initialize();
        inside_elem = CreateController();
    }

    internal bool right_to_left { get { return RightToLeft; } }

    internal bool inmenu { get { return IsMenuItemType; } }

    internal DropDownWindow DropDown { get { return _menuBehavior; } }

    internal virtual ElementController CreateController()
    {
        return new ElementController(this);
    }

    internal virtual ElementLayout CreateLayout()
    {
        return new ElementLayout(this);
    }

    internal virtual DropDownWindow CreateRenderer()
    {
        return new DropDownWindow();
    }

    /// <summary>True when the element sits in a menu: its drop-down opens at its side.</summary>
    internal virtual bool IsContainer { get { return false; } }

    /// <summary>Shows the element's content cells (once it is known where the element is shown).</summary>
    protected virtual void ShowContent()
    {
    }

    /// <summary>Called when the drop-down has opened.</summary>
    internal virtual void BeginEdit()
    {
        IsInEditMode = true;
    }

    /// <summary>Called when the drop-down has closed.</summary>
    internal virtual void ResetEdit()
    {
        IsInEditMode = false;
    }

    /// <summary>Moves the keyboard into the open drop-down (nothing to move by default).</summary>
    internal virtual void FocusTextBox()
    {
    }

    protected virtual void SyncHotElements(bool hot)
    {
        if (inside_elem != null) inside_elem.IsHot = hot;
    }

    internal virtual void HandleMouseEnter()
    {
        SyncHotElements(true);
    }

    internal virtual void HandleMouseLeave()
    {
        SyncHotElements(Focused);
    }

    public override void OnMouseEnterHover(EventArgs e)
    {
        HandleMouseEnter();
    }

    public override void OnMouseLeaveHover(EventArgs e)
    {
        HandleMouseLeave();
    }

    /// <summary>Opens the drop-down under the element (at its side inside a menu).</summary>
    internal void OpenDropDown()
    {
        XView host = HostView;
        if (pressed || host == null || !IsEnabled || DateTime.UtcNow.Ticks - _closedTicks < 2000000) return;
        if (_inputBehavior == null) _inputBehavior = CreateLayout();
        ElementList content = _inputBehavior.GetContent();
        var items = InputComponent.DropDownItems;
        if (items != null)
        {
            content.Clear();
            foreach (InputComponent item in items)
            {
                if (item.Visibility != Visibility.Visible) continue;
                XInputElement el = item.XInputElement;
                el.IsMenuItemType = true;
                if (el is XInputElement opt && InputComponent is InputComboBox combo) opt.pkContainer = combo.ComboElement;
                content.Add(el);
            }
        }
        focusMoving = true;
        DropDownWindow window = CreateRenderer();
        var view = new XView { Dock = DockStyle.Fill, HandleElementFocus = true, Font = host.Font, RightToLeft = host.RightToLeft, AutoSizeElement = AutoSizeElement.Both };
        view.Element = _inputBehavior;
        window.Controls.Add(view);
        window.HostControl = view;
        window.Font = host.Font;
        _menuBehavior = window;
        C1InputPanel panel = InputComponent.InputPanel;
        if (panel != null) _inputBehavior.ApplyStyle(panel.Styles);
        Size size = view.GetPreferredSize(Size.Empty);
        if (_inputBehavior is DropDownPanel dropDown) size.Width = Math.Max(size.Width, dropDown.MinWidth);
        if (InputComponent is InputMenu menu && _inputBehavior is DropDownPanel list && menu.MaxDropDownItems > 0 && content.Count > menu.MaxDropDownItems)
        {
            // at most MaxDropDownItems show; the scroll buttons of the list move through the rest
            int h = 2 * list.ScrollStack.ButtonSize;
            for (int i = 0; i < menu.MaxDropDownItems; i++) h += content[i].Height;
            list.ScrollStack.Height = h;
            size = view.GetPreferredSize(Size.Empty);
        }
        Rectangle r = host.RectangleToScreen(host.GetBounds(this));
        size.Width = Math.Max(size.Width, IsContainer ? 0 : r.Width);
        Rectangle screen = Screen.FromRectangle(r).WorkingArea;
        Point at = IsContainer ? new Point(r.Right, r.Top) : new Point(r.Left, r.Bottom);
        if (at.Y + size.Height > screen.Bottom && r.Top - size.Height >= screen.Top) at.Y = r.Top - size.Height;
        at.X = Math.Max(screen.Left, Math.Min(at.X, screen.Right - size.Width));
        window.Bounds = new Rectangle(at, size);
        window.KeyDown += OnDropDownKeyDown;
        window.Deactivate += (s, a) => { if (pressed && !window.DontExecute) CloseDropDown(false); };
        pressed = true;
        window.DontExecute = true;
        BeginEdit();
        window.Show(host.FindForm());
        Application.AddMessageFilter(this);
        keepsField = true;
        FocusTextBox();
        window.DontExecute = false;
        focusMoving = false;
        Invalidate();
    }

    /// <summary>Closes the drop-down; with focusBack the element takes the focus again.</summary>
    internal void CloseDropDown(bool focusBack)
    {
        if (_menuBehavior == null) return;
        pressed = false;
        _closedTicks = focusBack ? 0 : DateTime.UtcNow.Ticks;
        Application.RemoveMessageFilter(this);
        DropDownWindow window = _menuBehavior;
        _menuBehavior = null;
        focusMoving = true;
        window.DontExecute = true;
        keepsField = false;
        window.Hide();
        if (window.HostControl != null) window.HostControl.Element = null;
        window.BeginInvoke((MethodInvoker)window.Dispose);
        ResetEdit();
        if (focusBack && HostView != null) SetFocus(false);
        focusMoving = false;
        inside_elem.IsHot = false;
        HostView?.CheckHover();
        Invalidate();
    }

    void OnDropDownKeyDown(object sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Escape)
        {
            CloseDropDown(true);
            e.Handled = true;
        }
    }

    /// <summary>A mouse press outside the element and its drop-down closes the drop-down.</summary>
    bool IMessageFilter.PreFilterMessage(ref Message m)
    {
        const int WM_LBUTTONDOWN = 0x201, WM_RBUTTONDOWN = 0x204, WM_MBUTTONDOWN = 0x207, WM_NCLBUTTONDOWN = 0xA1;
        if (pressed && (m.Msg == WM_LBUTTONDOWN || m.Msg == WM_RBUTTONDOWN || m.Msg == WM_MBUTTONDOWN || m.Msg == WM_NCLBUTTONDOWN))
        {
            Point p = Control.MousePosition;
            DropDownWindow window = _menuBehavior;
            XView host = HostView;
            bool inside = window != null && window.Bounds.Contains(p)
                || host != null && host.RectangleToScreen(host.GetBounds(this)).Contains(p);
            if (!inside) CloseDropDown(false);
        }
        return false;
    }
}

/// <summary>The drop-down button of an element: a click opens the drop-down, or ends it.</summary>
internal class ElementController : InteractiveElement
{
    internal InputElementBase owner_elem;

    internal ElementController(InputElementBase owner) : base(owner.InputComponent)
    {
        owner_elem = owner;
    }

    protected override void Activate()
    {
        if (!CanInteract()) return;
        if (!owner_elem.pressed) owner_elem.OpenDropDown();
        else ProcessSelection();
    }

    /// <summary>A click on the button of an open drop-down closes it.</summary>
    internal virtual void ProcessSelection()
    {
        owner_elem.CloseDropDown(true);
    }
}

/// <summary>The content shown in a drop-down.</summary>
internal class ElementLayout : Element
{
    readonly InputElementBase _owner;

    internal ElementLayout(InputElementBase owner)
    {
        _owner = owner;
    }

    internal InputElementBase InputElement { get { return _owner; } }

    /// <summary>The parts of a drop-down stand one above the other, as wide as the widest
    /// (as the drop-down, where its window sizes it).</summary>
    protected override void LayoutChildren(Graphics g)
    {
        Rectangle cb = ContentBounds;
        int width = 0, y = 0;
        foreach (Element c in Children)
        {
            if (c == null || !c.Visible) continue;
            if (c.IsDirty) c.Layout(g);
            width = Math.Max(width, c.Width);
        }
        // sized by its window (a combo's list under a wider combo, a resized drop-down), the parts fill it
        if (!AutoWidth) width = cb.Width;
        foreach (Element c in Children)
        {
            if (c == null || !c.Visible) continue;
            c.SetBounds(g, new Rectangle(cb.X, cb.Y + y, width, c.Height));
            y += c.Height;
        }
        SizeToContent(g, false, new Size(width, y));
    }

    /// <summary>The list the items of the drop-down go into.</summary>
    internal virtual ElementList GetContent()
    {
        return Children;
    }

    internal virtual void ApplyStyle(StyleContext context)
    {
        Style = context[XDropDownStyles.MainPanel];
        foreach (object o in GetContent())
            (o as XInputElement)?.ApplyStyle(context);
    }

    /// <summary>Restyles the drop-down with its panel's styles.</summary>
    internal void PerformStyleUpdate()
    {
        C1InputPanel panel = _owner.InputComponent.InputPanel;
        if (panel != null) ApplyStyle(panel.Styles);
    }
}

/// <summary>The popup window of a menu's drop-down.</summary>
internal class MenuItemBehavior : DropDownWindow
{
    readonly MenuItemElement _owner;

    internal MenuItemBehavior(MenuItemElement owner)
    {
        _owner = owner;
    }

    internal void CloseMenu()
    {
        _owner.CloseDropDown(true);
    }
}

/// <summary>The popup window of the date picker's calendar.</summary>
internal class PopupController : DropDownWindow
{
    internal PopupController(DatePickerPanel owner)
    {
    }
}

/// <summary>The calendar drop-down of a date picker.</summary>
internal class PopupLayout : ElementLayout
{
    /// <summary>The calendar.</summary>
    internal readonly CalendarElement Calendar;

    internal PopupLayout(DatePickerPanel owner) : base(owner)
    {
        Calendar = new CalendarElement(owner);
        Children.Add(Calendar);
    }
}

/// <summary>A month calendar in the date picker's drop-down: arrows in the header change the month;
/// clicking a day, or Enter on the day moved to with the arrow keys, sets the picker's date and commits it.</summary>
internal class CalendarElement : Element
{
    readonly DatePickerPanel _picker;
    DateTime _month, _selected;
    Size _cell;

    internal CalendarElement(DatePickerPanel picker)
    {
        _picker = picker;
        Focusable = true;
        HitTestable = true;
        ShowFocusRectangle = false;
    }

    internal DateTime SelectedDate { get { return _selected; } }
    internal DateTime DisplayMonth { get { return _month; } }

    /// <summary>Shows the picker's date in the calendar.</summary>
    internal void ShowPickerDate(bool select)
    {
        DateTime d = _picker.SelectedDate;
        _month = new DateTime(d.Year, d.Month, 1);
        if (select) _selected = d.Date;
        Invalidate();
    }

    DateTime FirstCell
    {
        get
        {
            int offset = ((int)_month.DayOfWeek - (int)_picker.FormatInfo.FirstDayOfWeek + 7) % 7;
            return _month.AddDays(-offset);
        }
    }

    protected override void LayoutChildren(Graphics g)
    {
        Font f = GetFont(this);
        Size digits = TextRenderer.MeasureText(g, "00", f);
        _cell = new Size(digits.Width + 10, digits.Height + 4);
        SizeToContent(g, false, new Size(_cell.Width * 7, _cell.Height * 8));
    }

    public override void RenderContent(Graphics g, Rectangle r)
    {
        Font f = GetFont(this);
        Color text = GetForeColor(this, true), gray = SystemColors.GrayText;
        var flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine;
        var head = new Rectangle(r.X, r.Y, r.Width, _cell.Height);
        using (var bold = new Font(f, FontStyle.Bold))
            TextRenderer.DrawText(g, _month.ToString("MMMM yyyy", _picker.FormatInfo), bold, head, text, flags);
        TextRenderer.DrawText(g, "<", f, new Rectangle(r.X, r.Y, _cell.Width, _cell.Height), text, flags);
        TextRenderer.DrawText(g, ">", f, new Rectangle(r.Right - _cell.Width, r.Y, _cell.Width, _cell.Height), text, flags);
        for (int i = 0; i < 7; i++)
        {
            var day = (DayOfWeek)(((int)_picker.FormatInfo.FirstDayOfWeek + i) % 7);
            TextRenderer.DrawText(g, _picker.FormatInfo.GetShortestDayName(day), f,
                new Rectangle(r.X + i * _cell.Width, r.Y + _cell.Height, _cell.Width, _cell.Height), gray, flags);
        }
        DateTime d = FirstCell;
        for (int i = 0; i < 42; i++, d = d.AddDays(1))
        {
            var cell = new Rectangle(r.X + i % 7 * _cell.Width, r.Y + (2 + i / 7) * _cell.Height, _cell.Width, _cell.Height);
            Color c = d.Month == _month.Month ? text : gray;
            if (d == _selected)
            {
                g.FillRectangle(SystemBrushes.Highlight, cell);
                c = SystemColors.HighlightText;
            }
            if (d == DateTime.Today) g.DrawRectangle(SystemPens.Highlight, cell.X, cell.Y, cell.Width - 1, cell.Height - 1);
            TextRenderer.DrawText(g, d.Day.ToString(_picker.FormatInfo), f, cell, c, flags);
        }
    }

    /// <summary>The day under a point of the view (null: none); the month moves for the header arrows.</summary>
    internal DateTime? HitDay(Point p)
    {
        Rectangle r = ContentBounds;
        r.Offset(HostView.GetBounds(this).Location);
        if (!r.Contains(p) || _cell.Width == 0) return null;
        int col = (p.X - r.X) / _cell.Width, row = (p.Y - r.Y) / _cell.Height;
        if (row == 0)
        {
            if (col == 0) ShowMonth(-1);
            else if (col == 6) ShowMonth(1);
            return null;
        }
        if (row < 2) return null;
        return FirstCell.AddDays((row - 2) * 7 + Math.Min(col, 6));
    }

    void ShowMonth(int months)
    {
        _month = _month.AddMonths(months);
        Invalidate();
    }

    void Pick(DateTime d)
    {
        _selected = d;
        _picker.SelectedDate = d;
        _picker.CommitEdit();
    }

    public override void OnMouseUp(MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Left && HitDay(e.Location) is DateTime d) Pick(d);
    }

    public override bool IsInputKey(Keys keyData)
    {
        return true;
    }

    public override void OnKeyDown(KeyEventArgs e)
    {
        int days = 0;
        switch (e.KeyCode)
        {
            case Keys.Left: days = -1; break;
            case Keys.Right: days = 1; break;
            case Keys.Up: days = -7; break;
            case Keys.Down: days = 7; break;
            case Keys.PageUp: _selected = _selected.AddMonths(-1); break;
            case Keys.PageDown: _selected = _selected.AddMonths(1); break;
            case Keys.Enter: Pick(_selected); e.Handled = true; return;
            default: return;
        }
        _selected = _selected.AddDays(days);
        _month = new DateTime(_selected.Year, _selected.Month, 1);
        Invalidate();
        e.Handled = true;
    }
}
