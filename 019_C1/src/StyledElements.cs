using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.RulesManager.Styles;
using C1.Win.Themes;

/// <summary>
/// How the styled elements take their look from the rules manager styles: the theme style of an
/// element is written onto its style (a clickable style also onto its state styles), and the styles
/// are handed on to the styled children.
/// </summary>
internal static class StyledElement
{
    internal static void ApplyTheme(Element element, BaseC1FrameworkStyle theme)
    {
        if (theme == null)
            return;
        Style style = element.Style;
        theme.ApplyToStyle(style);
        if (theme is ClickableElementStyle clickable)
        {
            clickable.Default.ApplyToStyle(style);
            ApplyState(theme, clickable.Hot, style.Hot);
            ApplyState(theme, clickable.Pressed, style.Pressed);
            ApplyState(theme, clickable.HotPressed, style.HotPressed);
        }
        else if (theme is TextBoxesStyle textBoxes)
        {
            textBoxes.Default.ApplyToStyle(style);
            ApplyState(theme, textBoxes.Hot, style.Hot);
            ApplyState(theme, textBoxes.Selected, style.Pressed);
            ApplyState(theme, textBoxes.HotSelected, style.HotPressed);
            ApplyState(theme, textBoxes.Disabled, style.Disabled);
        }
    }

    // A state style gets the element's geometry as well as its state colours, so that a state style
    // copied from the element before the theme came keeps the same size.
    static void ApplyState(BaseC1FrameworkStyle theme, BaseC1FrameworkStyle state, Style target)
    {
        theme.ApplyToStyle(target);
        state.ApplyToStyle(target);
    }

    internal static void ApplyToChildren(Element element, RulesManagerStyles styles)
    {
        foreach (Element child in element.Children.ToArray())
            (child as IStyledControl)?.ApplyStyles(styles);
    }

    /// <summary>
    /// Gives the included children of a row of fixed width equal shares of the width the other
    /// children and the spacing leave.
    /// </summary>
    internal static void ShareWidth(Element row, Graphics g, Func<Element, bool> included)
    {
        List<Element> children = row.Children.ToArray().Where(c => c.Visible).ToList();
        List<Element> shared = children.Where(included).ToList();
        if (shared.Count == 0)
            return;
        int width = row.ContentBounds.Width - row.Style.ChildSpacing.Width * (children.Count - 1);
        foreach (Element child in children.Except(shared))
        {
            if (child.IsDirty)
                child.Layout(g);
            width -= child.Width;
        }
        width = Math.Max(0, width);
        for (int i = 0; i < shared.Count; i++)
        {
            int share = width / shared.Count + (i < width % shared.Count ? 1 : 0);
            if (shared[i].Width != share)
                shared[i].Width = share;
        }
    }

    /// <summary>
    /// Raises the included children to the height of the tallest one; true when one was raised.
    /// </summary>
    internal static bool EqualHeights(Element panel, Func<Element, bool> included)
    {
        List<Element> shared = panel.Children.ToArray().Where(c => c.Visible && included(c)).ToList();
        int height = shared.Count == 0 ? 0 : shared.Max(c => c.Height);
        bool raised = false;
        foreach (Element child in shared.Where(c => c.Height < height))
        {
            child.Height = height;
            raised = true;
        }
        return raised;
    }
}

/// <summary>
/// A row of elements styled by the rules manager styles. With EqualizeWidths the included children
/// share the width of the row; with EqualizeHeights they are as tall as the tallest.
/// </summary>
internal class StyledRowPanel : RowPanel, IStyledControl
{
    public RulesManagerStyles CurrentStyles { get; private set; }

    public bool EqualizeWidths { get; set; }

    public bool EqualizeHeights { get; set; }

    public virtual void ApplyStyles(RulesManagerStyles styles)
    {
        if (styles == null)
            return;
        CurrentStyles = styles;
        StyledElement.ApplyTheme(this, CreateThemeStyle(styles));
        StyledElement.ApplyToChildren(this, styles);
        SetDirty();
    }

    protected virtual BaseC1FrameworkStyle CreateThemeStyle(RulesManagerStyles styles)
    {
        return null;
    }

    protected override void LayoutChildren(Graphics g)
    {
        if (EqualizeWidths && !AutoWidth)
            StyledElement.ShareWidth(this, g, IsChildIncluded);
        base.LayoutChildren(g);
        if (EqualizeHeights && StyledElement.EqualHeights(this, IsChildIncluded))
            base.LayoutChildren(g);
    }
}

/// <summary>
/// A column of elements styled by the rules manager styles; in a column of fixed width every child
/// is as wide as the column.
/// </summary>
internal class StyledColumnPanel : ColumnPanel, IStyledControl
{
    public RulesManagerStyles CurrentStyles { get; private set; }

    public virtual void ApplyStyles(RulesManagerStyles styles)
    {
        if (styles == null)
            return;
        CurrentStyles = styles;
        StyledElement.ApplyTheme(this, CreateThemeStyle(styles));
        StyledElement.ApplyToChildren(this, styles);
        SetDirty();
    }

    protected virtual BaseC1FrameworkStyle CreateThemeStyle(RulesManagerStyles styles)
    {
        return null;
    }

    protected override void LayoutChildren(Graphics g)
    {
        if (!AutoWidth)
        {
            int width = ContentBounds.Width;
            foreach (Element child in Children.ToArray())
                if (child.Visible && child.Width != width)
                    child.Width = width;
        }
        base.LayoutChildren(g);
    }
}

/// <summary>
/// Elements flowing in wrapped rows, styled by the rules manager styles; with EqualizeHeights the
/// included children are as tall as the tallest.
/// </summary>
internal class StyledFlowPanel : FlowPanel, IStyledControl
{
    public RulesManagerStyles CurrentStyles { get; private set; }

    public bool EqualizeHeights { get; set; }

    public virtual void ApplyStyles(RulesManagerStyles styles)
    {
        if (styles == null)
            return;
        CurrentStyles = styles;
        StyledElement.ApplyTheme(this, CreateThemeStyle(styles));
        StyledElement.ApplyToChildren(this, styles);
        SetDirty();
    }

    protected virtual BaseC1FrameworkStyle CreateThemeStyle(RulesManagerStyles styles)
    {
        return null;
    }

    protected override void LayoutChildren(Graphics g)
    {
        base.LayoutChildren(g);
        if (EqualizeHeights && StyledElement.EqualHeights(this, IsChildIncluded))
            base.LayoutChildren(g);
    }
}

/// <summary>
/// A text styled by the rules manager styles.
/// </summary>
internal class StyledTextElement : TextElement, IStyledControl
{
    public StyledTextElement(string text) : base(text)
    {
    }

    public RulesManagerStyles CurrentStyles { get; private set; }

    public virtual void ApplyStyles(RulesManagerStyles styles)
    {
        if (styles == null)
            return;
        CurrentStyles = styles;
        StyledElement.ApplyTheme(this, CreateThemeStyle(styles));
        SetDirty();
    }

    protected virtual BaseC1FrameworkStyle CreateThemeStyle(RulesManagerStyles styles)
    {
        return null;
    }
}

/// <summary>
/// A button of text and icons. By its mode it is pressed only while held (ReadOnly), toggles its
/// pressed state on each click (Editable) or stays pressed once clicked (Locked); a click raises
/// Click. Space and Enter click it when it has the focus.
/// </summary>
internal class StyledButton : StyledRowPanel, IRuleEditorSurface, IAccessibleItem
{
    private readonly TextElement _text;
    private AccessibleObject _accessibleObject;
    private bool _pressedState;
    private bool _pressedBeforeMouse;

    public StyledButton(EditorMode mode, string text)
    {
        CurrentMode = mode;
        HitTestable = true;
        Focusable = true;
        Style = new Style { VerticalAlignment = Alignment.Center, WordWrap = false };
        _text = new TextElement(text ?? string.Empty) { Visible = !string.IsNullOrEmpty(text) };
        Children.Add(_text);
    }

    public string Name { get; set; }

    public EditorMode CurrentMode { get; }

    /// <summary>The pressed (checked) state of a button that keeps it.</summary>
    public bool IsEditing
    {
        get => IsPressed;
        set => IsPressed = value;
    }

    public event EventHandler Clicked
    {
        add => Click += value;
        remove => Click -= value;
    }

    /// <summary>The caption.</summary>
    protected virtual string Text
    {
        get => _text.Text;
        set
        {
            _text.Text = value;
            _text.Visible = !string.IsNullOrEmpty(value);
        }
    }

    internal TextElement GetTextElement()
    {
        return _text;
    }

    protected virtual AccessibleRole AccessibleRoleValue
    {
        get
        {
            switch (CurrentMode)
            {
                case EditorMode.Editable:
                    return AccessibleRole.CheckButton;
                case EditorMode.Locked:
                    return AccessibleRole.RadioButton;
                default:
                    return AccessibleRole.PushButton;
            }
        }
    }

    public override void OnClick(EventArgs e)
    {
        OnClick();
        base.OnClick(e);
    }

    /// <summary>
    /// Sets the pressed state the mode keeps after a click.
    /// </summary>
    protected virtual void OnClick()
    {
        if (CurrentMode == EditorMode.Editable)
            IsPressed = !IsPressed;
        else if (CurrentMode == EditorMode.Locked)
            IsPressed = true;
    }

    // The view presses an element while the mouse button is held and releases it on mouse up; a
    // button that keeps its pressed state gets back the state it had before.
    protected override void OnStateChanged(ElementFlags flags)
    {
        base.OnStateChanged(flags);
        if (HostView?.CapturedElement != this)
            _pressedState = IsPressed;
    }

    public override void OnMouseDown(MouseEventArgs e)
    {
        _pressedBeforeMouse = _pressedState;
    }

    public override void OnMouseUp(MouseEventArgs e)
    {
        if (CurrentMode != EditorMode.ReadOnly)
            IsPressed = _pressedBeforeMouse;
    }

    public override void OnMouseEnter(EventArgs e)
    {
        ElementExtensions.ApplyHotState(this);
    }

    public override void OnMouseLeave(EventArgs e)
    {
        ElementExtensions.ClearHotState(this);
    }

    public override bool IsInputKey(Keys keyData)
    {
        return keyData == Keys.Space || keyData == Keys.Enter;
    }

    public override void OnKeyDown(KeyEventArgs e)
    {
        if ((e.KeyCode == Keys.Space || e.KeyCode == Keys.Enter) && IsEnabled)
        {
            OnClick(EventArgs.Empty);
            e.Handled = true;
        }
    }

    #region IAccessibleItem
    Element IAccessibleItem.OwnerElement => this;

    AccessibleObject IAccessibleItem.Accessible => _accessibleObject ?? (_accessibleObject = new TextBoxAccessibleObject(this));

    AccessibleRole IAccessibleItem.Role => AccessibleRoleValue;

    string IAccessibleItem.Name => Name ?? Text;

    string IAccessibleItem.Value
    {
        get => Text;
        set => Text = value;
    }

    AccessibleStates IAccessibleItem.States
    {
        get
        {
            AccessibleStates states = AccessibleStates.None;
            if (!IsEnabled || !IsVisible)
                states |= AccessibleStates.Unavailable;
            if (IsPressed)
                states |= AccessibleStates.Pressed;
            if (IsFocusable)
                states |= AccessibleStates.Focusable;
            if (Focused)
                states |= AccessibleStates.Focused;
            return states;
        }
    }

    ArrayList IAccessibleItem.Children => null;

    string IAccessibleItem.Description => "Press";

    void IAccessibleItem.Activate()
    {
        if (IsVisible && IsEnabled)
            OnClick(EventArgs.Empty);
    }

    void IAccessibleItem.Select()
    {
        Focus();
    }
    #endregion
}

/// <summary>
/// A button that edits a value of type T: a click opens the editor (a drop-down) holding the value
/// element, and a value picked there becomes the button's value.
/// </summary>
internal abstract class BoundButton<T> : StyledButton, IValueEditor<T>, IDisposable
{
    private IValueEditor<T> _valueElement;
    private ElementBehavior _editor;

    public event EventHandler ValueChanged;

    protected BoundButton(string text) : base(EditorMode.ReadOnly, text)
    {
    }

    /// <summary>The element the value is edited in, made on first use.</summary>
    public IValueEditor<T> ValueElement
    {
        get
        {
            if (_valueElement == null)
            {
                _valueElement = CreateValueElement();
                _valueElement.ValueChanged += OnValueModelChanged;
                if (CurrentStyles != null)
                    _valueElement.ApplyStyles(CurrentStyles);
            }
            return _valueElement;
        }
    }

    public T Value
    {
        get => ValueElement.Value;
        set => ValueElement.Value = value;
    }

    protected abstract IValueEditor<T> CreateValueElement();

    protected abstract ElementBehavior CreateEditor();

    /// <summary>
    /// The value element changed: the change is passed on and an open editor closes.
    /// </summary>
    protected virtual void OnValueModelChanged(object sender, EventArgs e)
    {
        ValueChanged?.Invoke(this, e);
        if (_editor != null && _editor.Visible)
            _editor.Close();
    }

    protected override void OnClick()
    {
        base.OnClick();
        if (_editor == null)
        {
            _editor = CreateEditor();
            _editor.VisibleChanged += OnEditorVisibleChanged;
            // The drop-down shows its values in the font of the control it drops from.
            if (_editor is ToolStripDropDown dropDown && dropDown.Items[0] is ToolStripControlHost host && HostControl != null)
                host.Control.Font = HostControl.Font;
            if (CurrentStyles != null)
                (_editor as ElementDropDown)?.ApplyStyles(CurrentStyles);
        }
        (_editor as ElementDropDown)?.ShowPopup();
    }

    private void OnEditorVisibleChanged(object sender, EventArgs e)
    {
        IsPressed = _editor.Visible;
    }

    public override void ApplyStyles(RulesManagerStyles styles)
    {
        base.ApplyStyles(styles);
        if (styles == null)
            return;
        _valueElement?.ApplyStyles(styles);
        (_editor as ElementDropDown)?.ApplyStyles(styles);
    }

    public void Dispose()
    {
        if (_valueElement != null)
            _valueElement.ValueChanged -= OnValueModelChanged;
        if (_editor != null)
        {
            _editor.VisibleChanged -= OnEditorVisibleChanged;
            (_editor as IDisposable)?.Dispose();
            _editor = null;
        }
    }
}
