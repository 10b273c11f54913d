using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;

namespace C1.Win.InputPanel;

/// <summary>The content of the panel: the components' elements in rows. A component goes on the row
/// while it fits; Break = Row, a group header and a separator end the row, headers and separators take
/// the whole row, and the components after a header are indented.</summary>
internal class InnerPanel : Element
{
    readonly XInputPanel _owner;

    internal InnerPanel(XInputPanel owner)
    {
        _owner = owner;
        // the rows wrap at the panel's width: a new size of the panel lays them out again
        owner.BoundsChanged += (s, e) => { if (e.OldValue.Size != e.NewValue.Size) SetDirty(); };
    }

    protected override void LayoutChildren(Graphics g)
    {
        // the rows wrap at the width of the view; when they are taller than the view, the vertical
        // scroll bar takes its part of that width and the rows are laid out again
        int box = RenderStyle.Inflate(Size.Empty).Width;
        int avail = Math.Max(0, _owner.ContentBounds.Width - box);
        Size size = Flow(g, avail);
        int viewHeight = _owner.AutoHeight ? int.MaxValue : _owner.ContentBounds.Height - RenderStyle.Inflate(Size.Empty).Height;
        if (size.Height > viewHeight && (_owner.ScrollBars & ScrollBars.Vertical) != 0)
        {
            int bar = _owner.ScrollBarVertical.AutoWidth ? SystemInformation.VerticalScrollBarWidth : _owner.ScrollBarVertical.Width;
            size = Flow(g, Math.Max(0, avail - bar));
        }
        SizeToContent(g, false, size);
    }

    Size Flow(Graphics g, int avail)
    {
        C1InputPanel panel = _owner.OwnerPanel;
        Size spacing = RenderStyle.ChildSpacing;
        Rectangle cb = ContentBounds;
        int indent = 0, x = 0, y = 0, rowH = 0, right = 0;
        var row = new List<Element>();
        Action newLine = () =>
        {
            foreach (Element e in row) e.Top = cb.Y + y + (rowH - e.Height) / 2;
            if (row.Count > 0) y += rowH + spacing.Height;
            x = indent;
            rowH = 0;
            row.Clear();
        };
        foreach (InputComponent c in panel.Items)
        {
            XInputElement el = c.XInputElement;
            if (c.Visibility == Visibility.Collapsed)
            {
                el.SetFlags(ElementFlags.Visible, false, false);
                continue;
            }
            el.SetFlags(ElementFlags.Visible, true, false);
            bool header = c is InputGroupHeader, fullRow = header || c is InputSeparator;
            if (header) indent = 0;
            if (fullRow && row.Count > 0) newLine();
            if (fullRow && c.Width < 0) el.ElementWidth = Math.Max(0, avail - x);
            if (el.IsDirty) el.Layout(g);
            if (row.Count > 0 && x + el.Width > avail) newLine();
            el.Location = new Point(cb.X + x, cb.Y + y);
            row.Add(el);
            x += el.Width + spacing.Width;
            right = Math.Max(right, x - spacing.Width);
            rowH = Math.Max(rowH, el.Height);
            if (header) indent = panel.ScaleValue(panel.GroupIndent);
            if (fullRow || c.Break == BreakType.Row) newLine();
            if (c.Visibility == Visibility.Hidden) el.SetFlags(ElementFlags.Visible, false, false);
        }
        newLine();
        if (y > 0) y -= spacing.Height;
        return new Size(right, y);
    }

    protected override void AlignChildren(Graphics g)
    {
    }
}

/// <summary>The clickable face of a button; with Toggled a click flips Selected (the pressed state).</summary>
internal class ButtonInnerElement : InteractiveElement
{
    readonly InputButtonElement _owner;
    bool _selected;

    internal ButtonInnerElement(InputButtonElement owner) : base(owner.InputComponent)
    {
        _owner = owner;
    }

    internal bool Toggled { get; set; }

    internal bool Selected
    {
        get { return _selected; }
        set
        {
            if (_selected == value) return;
            _selected = value;
            Invalidate();
            ((InputButton)InputComponent).OnPressedChanged();
        }
    }

    protected override void Activate()
    {
        if (!CanInteract()) return;
        if (Toggled) Selected = !Selected;
        _owner.OnClick();
    }

    protected override void OnStateChanged(ElementFlags flags)
    {
        base.OnStateChanged(flags);
        _owner.SyncHot();
        _owner.Invalidate();
    }
}

/// <summary>The image of a button or menu item, sized and placed as its owner says.</summary>
internal class ButtonImageElement : ImageElement
{
    readonly XInputElement _owner;

    internal ButtonImageElement(XInputElement owner, bool small)
    {
        _owner = owner;
    }

    internal void ApplyStyle(StyleContext context)
    {
        var options = _owner as IButtonImageOptions;
        Style s = new Style();
        if (options != null)
        {
            s.ImageScaling = options.LayoutScaling == InputImageScaling.Clip ? ImageScaling.Clip
                : options.LayoutScaling == InputImageScaling.Stretch ? ImageScaling.Stretch : ImageScaling.Scale;
            s.ImageAlignment = (ImageAlignment)Enum.Parse(typeof(ImageAlignment), options.LayoutAlignment.ToString());
        }
        Style = s;
        Size size = options == null ? InputUtil.NotSetSize : options.LayoutSize;
        if (size == InputUtil.NotSetSize) { Width = -1; Height = -1; }
        else Size = context.ConvertToSize(size);
        Visible = Image != null;
    }
}

/// <summary>The element of a label: its text, placed as HorizontalAlign says.</summary>
internal class LabelElement : XInputElement
{
    TextElement _text;
    InputContentAlignment _alignment = InputContentAlignment.MiddleLeft;

    internal LabelElement(InputLabel label) : base(label)
    {
    }

    protected override void Initialize()
    {
        base.Initialize();
        Focusable = false;
        _text = new InputTextElement(this) { Text = string.Empty };
        Children.Add(_text);
    }

    internal string Text
    {
        get { return _text.Text; }
        set { _text.Text = value; SetDirty(); }
    }

    internal InputContentAlignment ContentAlignment
    {
        get { return _alignment; }
        set { _alignment = value; ReapplyTheme(); }
    }

    internal override void ApplyStyle(StyleContext context)
    {
        StyleResolver resolver = InputComponent.StyleResolver;
        Style s = resolver.CreateElementStyle(this, context[XElementStyles.Label]);
        string a = _alignment.ToString();
        s.HorizontalAlignment = a.EndsWith("Left") ? Alignment.Near : a.EndsWith("Right") ? Alignment.Far : Alignment.Center;
        s.VerticalAlignment = a.StartsWith("Top") ? Alignment.Near : a.StartsWith("Bottom") ? Alignment.Far : Alignment.Center;
        Style = s;
        _text.Style = resolver.CreateStyle(context[XCoreStyles.NormalText], false);
    }

    protected override bool UpdateStyle(DynamicStyle style, Element element)
    {
        if (style.Name != "NormalText") return false;
        StyleColorSet colors = ((StyleContext)style.Owner).InputStyle.ColorSet;
        style.ForeColor = IsEnabled ? InputComponent.StyleResolver.ConvertForeColor(colors[StyleColor.Text]) : colors[StyleColor.DisabledText];
        return true;
    }
}

/// <summary>The element of a group header: a bold caption on a band across the panel.</summary>
internal class GroupHeaderElement : XInputElement
{
    TextElement _text;

    internal GroupHeaderElement(InputGroupHeader header) : base(header)
    {
    }

    protected override void Initialize()
    {
        base.Initialize();
        Focusable = false;
        _text = new InputTextElement(this) { Text = string.Empty };
        Children.Add(_text);
    }

    internal string Text
    {
        get { return _text.Text; }
        set { _text.Text = value; SetDirty(); }
    }

    internal override void ApplyStyle(StyleContext context)
    {
        StyleResolver resolver = InputComponent.StyleResolver;
        Style = resolver.CreateElementStyle(this, context[XElementStyles.GroupHeader]);
        _text.Style = resolver.CreateStyle(context[XCoreStyles.NormalText], false);
        _text.Style.Font = Style.Font;
    }

    protected override bool UpdateStyle(DynamicStyle style, Element element)
    {
        if (style.Name != "NormalText") return false;
        StyleColorSet colors = ((StyleContext)style.Owner).InputStyle.ColorSet;
        style.ForeColor = InputComponent.StyleResolver.ConvertForeColor(colors[StyleColor.HeaderText]);
        return true;
    }
}

/// <summary>The element of a data navigator: first, previous, next and last buttons around the
/// position of the panel's current record ("2 of 5").</summary>
internal class DataNavigatorElement : XInputElement
{
    ButtonElement[] _buttons;
    TextElement _position;
    BindingManagerBase _manager;

    internal DataNavigatorElement(InputDataNavigator navigator) : base(navigator)
    {
    }

    protected override void Initialize()
    {
        base.Initialize();
        Focusable = false;
        var row = new RowPanel();
        _position = new TextElement(string.Empty);
        string[] captions = { "|<", "<", ">", ">|" };
        _buttons = new ButtonElement[4];
        for (int i = 0; i < 4; i++)
        {
            int step = i;
            _buttons[i] = new ButtonElement(captions[i]) { HitTestable = true };
            _buttons[i].Click += (s, e) => Move(step);
            if (i == 2) row.Children.Add(_position);
            row.Children.Add(_buttons[i]);
        }
        Children.Add(row);
    }

    /// <summary>Moves the current record: 0 first, 1 previous, 2 next, 3 last.</summary>
    internal void Move(int step)
    {
        BindingManagerBase m = Manager;
        if (m == null || m.Count == 0) return;
        // the focused editor's edit is validated (so committed) first; a cancel keeps the record
        var ce = new System.ComponentModel.CancelEventArgs();
        (InputComponent.InputPanel.FocusedElement as XInputElement)?.OnValidating(ce);
        if (ce.Cancel) return;
        m.EndCurrentEdit();
        switch (step)
        {
            case 0: m.Position = 0; break;
            case 1: m.Position = Math.Max(0, m.Position - 1); break;
            case 2: m.Position = Math.Min(m.Count - 1, m.Position + 1); break;
            default: m.Position = m.Count - 1; break;
        }
        UpdatePosition();
    }

    BindingManagerBase Manager
    {
        get
        {
            BindingManagerBase m = InputComponent.InputPanel?.CurrencyManager;
            if (m != _manager)
            {
                if (_manager != null) _manager.PositionChanged -= OnPositionChanged;
                _manager = m;
                if (m != null) m.PositionChanged += OnPositionChanged;
            }
            return m;
        }
    }

    void OnPositionChanged(object sender, EventArgs e)
    {
        UpdatePosition();
    }

    /// <summary>Shows "position of count" of the current record.</summary>
    internal void UpdatePosition()
    {
        BindingManagerBase m = Manager;
        string text = m == null ? string.Empty : string.Format("{0} of {1}", m.Count == 0 ? 0 : m.Position + 1, m.Count);
        if (_position.Text != text)
        {
            _position.Text = text;
            SetDirty();
        }
    }

    internal override void ApplyStyle(StyleContext context)
    {
        StyleResolver resolver = InputComponent.StyleResolver;
        Style = resolver.CreateElementStyle(this, context[XCoreStyles.MiddleAlignedContents]);
        Children[0].Style = context[XCoreStyles.MiddleAlignedContents];
        Style cell = resolver.CreateStyle(context[XCoreStyles.NormalText], false);
        cell.HorizontalAlignment = Alignment.Center;
        cell.Padding = new Thickness(context.ToUnit(4), 0, context.ToUnit(4), 0);
        _position.Style = cell;
        foreach (ButtonElement b in _buttons)
        {
            b.Style = context[XElementStyles.ButtonInner].Clone();
            b.Style.Padding = new Thickness(context.ToUnit(6), context.ToUnit(2), context.ToUnit(6), context.ToUnit(2));
        }
        UpdatePosition();
    }

    protected override bool UpdateStyle(DynamicStyle style, Element element)
    {
        InputStyle theme = ((StyleContext)style.Owner).InputStyle;
        if (style.Name == "NormalText")
        {
            style.ForeColor = InputComponent.StyleResolver.ConvertForeColor(theme.ColorSet[StyleColor.Text]);
            return true;
        }
        if (style.Name != "ButtonInner") return false;
        style.Border = new Thickness(1);
        bool enabled = element.IsEnabled, pressed = element.IsPressed, hot = element.IsHot;
        style.BorderBrush = theme.ColorSet.GetBrush(!enabled ? StyleColor.ButtonDisabledBorder : pressed ? StyleColor.ButtonPressedBorder
            : hot ? StyleColor.ButtonHotBorder : StyleColor.ButtonBorder);
        style.BackBrushProvider = theme.BrushSet.GetBrushProvider(!enabled ? StyleBrush.ButtonDisabled : pressed ? StyleBrush.ButtonPressed
            : hot ? StyleBrush.ButtonHot : StyleBrush.Button);
        style.ForeColor = InputComponent.StyleResolver.ConvertForeColor(theme.ColorSet[enabled ? StyleColor.ButtonText : StyleColor.ButtonDisabledText]);
        return true;
    }

    public override void Render(Graphics g, Rectangle r)
    {
        UpdatePosition();
        base.Render(g, r);
    }
}

/// <summary>The element of a combo box: its chosen option's text and a drop-down of its options.</summary>
internal class XInputComboBox : MenuItemElement
{
    /// <summary>When the drop-down last opened (an option under the mouse is not made hot at once).</summary>
    internal long LastDropDownTicks;
    /// <summary>Preview-key handling is held back while options change their hot state.</summary>
    internal bool _ignorePreviewKeyDown;

    internal XInputComboBox(InputComboBox combo) : base(combo)
    {
    }

    internal bool ReadOnly
    {
        get { C1InputPanel panel = InputComponent.InputPanel; return panel != null && panel.ReadOnly; }
    }

    internal InputComboBox Combo { get { return (InputComboBox)InputComponent; } }

    internal override void BeginEdit()
    {
        LastDropDownTicks = DateTime.UtcNow.Ticks;
        // the open list shows the chosen option; the keys that reach the drop-down (which may take the focus),
        // arrows too, are the combo's
        Highlight(Combo.SelectedIndex);
        DropDown.HostControl.PreviewKeyDown += (s, e) => { if (!_ignorePreviewKeyDown) e.IsInputKey = true; };
        DropDown.KeyDown += (s, e) => { if (!e.Handled) OnKeyDown(e); };
        base.BeginEdit();
    }

    void Highlight(int index)
    {
        for (int i = 0; i < Combo.Items.Count; i++) ((ComboOptionElement)Combo.Items[i].XInputElement).SetHighlight(i == index);
    }

    /// <summary>Up and Down choose the visible option above or below, in the open list they move the highlight
    /// (the pressed option, told apart from the hot one under the mouse), which Enter picks.</summary>
    protected override void HandleEnterKey(KeyEventArgs e)
    {
        InputComboBoxItemCollection items = Combo.Items;
        int lit = -1, step = e.KeyData == Keys.Down ? 1 : e.KeyData == Keys.Up ? -1 : 0;
        for (int i = 0; i < items.Count && lit < 0; i++) if (items[i].XInputElement.IsPressed) lit = i;
        if (pressed && e.KeyData == Keys.Enter && lit >= 0)
            items[lit].XInputElement.OnClick();
        else if (step == 0 || items.Count == 0)
        {
            base.HandleEnterKey(e);
            return;
        }
        else
        {
            // the next option that way that the list shows; with none, the choice stays
            int i = pressed && lit >= 0 ? lit : Combo.SelectedIndex;
            for (int j = Math.Max(0, i + step); j < items.Count && j >= 0; j += step)
                if (items[j].Visibility == Visibility.Visible) { i = j; break; }
            if (pressed) Highlight(i);
            else if (!ReadOnly && i >= 0) Combo.OnItemClick(items[i]);
        }
        e.Handled = true;
    }
}
