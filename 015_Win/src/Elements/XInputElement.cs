using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;

namespace C1.Win.InputPanel;

/// <summary>
/// Base of the element of every input component: it is the component's focusable unit on the panel,
/// carries the edit state its subclasses share (editing, pending validation, editor focus ...) and the
/// slots they override (size, root element, style, focus cue, mnemonics, wheel ...).
/// </summary>
internal class XInputElement : Element
{
    readonly InputComponent _component;
    bool _initialized;
    string _errorText = string.Empty;

    internal XInputElement(InputComponent component)
    {
        _component = component;
        Focusable = true;
        HitTestable = true;
        ShowFocusRectangle = false;
        EnsureInnerObjectCreated();
    }

    /// <summary>Builds the child elements; subclasses add theirs after calling the base.</summary>
    protected virtual void Initialize()
    {
    }

    /// <summary>Makes sure the child elements exist and the hosted control reports to this element.</summary>
    internal void EnsureInnerObjectCreated()
    {
        if (_initialized) return;
        _initialized = true;
        Initialize();
        Control c = HostedControl;
        if (c != null)
        {
            c.GotFocus += (s, e) =>
            {
                XView v = HostView;
                if (v != null && v.FocusedElement != this) v.FocusElement(this, false);
            };
            c.MouseWheel += (s, e) =>
            {
                if (HandleMouseWheel(e) && e is HandledMouseEventArgs h) h.Handled = true;
            };
        }
    }

    internal InputComponent InputComponent { get { return _component; } }

    /// <summary>The control the element shows for editing (null: none).</summary>
    protected virtual Control HostedControl { get { return null; } }

    #region state shared by the editors

    internal bool IsUpdating;
    internal bool ResponsibleForStyleRefresh;
    internal bool RequireFocus;
    /// <summary>True once the element has been turned into an item of a drop-down menu.</summary>
    internal bool DelayDynamicStyling;
    /// <summary>True while the element is shown as an item of a drop-down menu.</summary>
    internal bool IsMenuItemType;
    /// <summary>The user changed the editor text since the last commit.</summary>
    internal bool IsEditingText;
    /// <summary>A validation was cancelled and must run again.</summary>
    internal bool ValidationPending;
    /// <summary>The element itself is writing the editor text.</summary>
    internal bool IsSettingText;
    /// <summary>Change notifications are held back while a run of characters is fed in.</summary>
    internal bool InhibitNotify;
    /// <summary>The hosted editor has the focus.</summary>
    internal bool IsEditorFocused;
    /// <summary>The initial selection waits for the mouse button to come up.</summary>
    internal bool SelectAllOnMouseUp;
    /// <summary>Focus changes of the editor are being made by the element and are not handled.</summary>
    internal bool SuppressEditorFocus;
    /// <summary>The panel gave the focus (the editor keeps its caret).</summary>
    internal bool IgnoreActiveOnce;
    /// <summary>A drop-down of the element is being edited.</summary>
    internal bool IsInEditMode;
    /// <summary>The committed value is null.</summary>
    internal bool _dateAsNull;
    internal bool _leftMouseDown;
    internal bool _focusStillRequested;
    internal bool HasError;

    /// <summary>The preview-key owner while the element is shown in a combo drop-down.</summary>
    internal XInputComboBox pkContainer;

    /// <summary>The validation error shown as the element's tool tip.</summary>
    internal string ErrorText
    {
        get { return _errorText; }
        set
        {
            _errorText = value ?? string.Empty;
            HasError = _errorText.Length > 0;
            ToolTipText = HasError ? _errorText : _component.ToolTipText;
        }
    }

    /// <summary>True when the focus is being moved away from the editor by the element or its panel.</summary>
    internal bool IsFocusRedirected()
    {
        C1InputPanel panel = _component.InputPanel;
        return panel != null && panel.SuppressFocusEvents;
    }

    #endregion

    #region slots

    /// <summary>Fixed height of the element's root (-1: it follows the content).</summary>
    internal virtual int ElementHeight
    {
        get { return AutoHeight ? -1 : Height; }
        set { Height = value; }
    }

    internal virtual int ElementWidth
    {
        get { return AutoWidth ? -1 : Width; }
        set { Width = value; }
    }

    /// <summary>The element that holds the component's content.</summary>
    internal virtual Element RootElement { get { return this; } }

    /// <summary>The element whose box the layout aligns (the glyph box of a check or radio button).</summary>
    internal virtual Element LayoutElement { get { return RootElement; } }

    internal virtual bool AutoCheck { get; set; }

    internal virtual void ApplyStyle(StyleContext context)
    {
        Style = context[XCoreStyles.SpreadContents];
    }

    internal virtual void DrawFocusCue(Graphics g, C1InputPanel panel)
    {
    }

    internal virtual bool IsMnemonicMatch(char charCode)
    {
        return false;
    }

    internal virtual bool ProcessMnemonic(char charCode)
    {
        return false;
    }

    internal virtual void Refresh()
    {
        Invalidate();
    }

    internal virtual void SyncHot()
    {
    }

    /// <summary>Turns the wheel over the element; true when it used the turn.</summary>
    internal virtual bool HandleMouseWheel(MouseEventArgs e)
    {
        return false;
    }

    /// <summary>Lays out again when the first pass changed the size of a part (spin buttons sized to the box).</summary>
    public override void Layout(Graphics g)
    {
        base.Layout(g);
        if (RootElement != this && RootElement.IsDirty) RootElement.Layout(g);
    }

    /// <summary>A stretching style (an item in a drop-down) stretches the element's parts over it.</summary>
    protected override void AlignChildren(Graphics g)
    {
        Style s = RenderStyle;
        bool h = s.HorizontalAlignment == Alignment.Stretch, v = s.VerticalAlignment == Alignment.Stretch;
        if (!h && !v)
        {
            base.AlignChildren(g);
            return;
        }
        Rectangle cb = ContentBounds;
        foreach (Element c in Children)
        {
            if (c == null || !c.Visible) continue;
            Rectangle r = c.Bounds;
            if (h) { r.X = cb.X; r.Width = cb.Width; }
            if (v) { r.Y = cb.Y; r.Height = cb.Height; }
            if (r != c.Bounds) c.SetBounds(g, r);
        }
    }

    public override bool OnMouseWheel(MouseEventArgs e)
    {
        return HandleMouseWheel(e);
    }

    /// <summary>Rebuilds what depends on the culture's formats (called when the component is ready).</summary>
    internal virtual void RefreshFormat()
    {
    }

    /// <summary>A click of the element: an item of a drop-down reports it to its owner.</summary>
    internal virtual void OnClick()
    {
        InputComponent owner = _component.Owner;
        if (owner != null) owner.OnItemClick(_component);
    }

    /// <summary>Raises the component's Validating.</summary>
    public override void OnValidating(CancelEventArgs e)
    {
        _component.RaiseValidating(e);
    }

    #endregion

    #region helpers

    /// <summary>Raises the element's LostFocus without calling OnLostFocus again.</summary>
    internal new void RaiseLostFocus(EventArgs e)
    {
        base.OnLostFocus(e);
    }

    internal void UpdateVisualState()
    {
        Invalidate();
    }

    /// <summary>Gives the focus to the element, and the keyboard to its view (which a drop-down may have taken).</summary>
    internal void SetFocus(bool select)
    {
        Focus();
        Control c = HostedControl;
        if (c != null && !c.Focused && c.CanFocus) c.Focus();
        if (select && c is TextBoxBase tb) tb.SelectAll();
    }

    /// <summary>A mouse click takes the focus first.</summary>
    internal void HandleClick(bool focus)
    {
        if (focus && Focusable && !Focused) SetFocus(false);
    }

    /// <summary>Checking a radio item by click may go ahead (nothing can refuse it here).</summary>
    internal bool OnCheckedChanging(bool readOnly)
    {
        return !readOnly;
    }

    /// <summary>A value change may start: the element must be enabled and take the focus.</summary>
    internal bool EnterValueChangedMode(bool select)
    {
        if (!IsEnabled) return false;
        SetFocus(select);
        return true;
    }

    /// <summary>Restyles the element with its panel's current styles.</summary>
    internal void ReapplyTheme()
    {
        C1InputPanel panel = _component.InputPanel;
        if (panel != null) ApplyStyle(panel.Styles);
        C1InputPanel.ApplyHostStyles(this);
        SetDirty();
    }

    /// <summary>The image of a component: its own image, else the one its index or key names in the
    /// panel's image list.</summary>
    internal Image GetImageFromCollections(Image image, int index, string key)
    {
        if (image != null) return image;
        ImageList list = _component.InputPanel?.ImageList;
        if (list == null) return null;
        if (index >= 0 && index < list.Images.Count) return list.Images[index];
        if (!string.IsNullOrEmpty(key) && list.Images.ContainsKey(key)) return list.Images[key];
        return null;
    }

    internal void DrawFocusBorder(Graphics g, C1InputPanel panel, Rectangle r, int width)
    {
        using (var pen = new Pen(panel.InputStyle.ColorSet[StyleColor.FocusedBorderColor], width))
        {
            pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
            g.DrawRectangle(pen, r);
        }
    }

    internal void DrawFocusBorder(Graphics g, C1InputPanel panel, Rectangle r, FocusBorderOptions options)
    {
        DrawFocusBorder(g, panel, r, 1);
    }

    /// <summary>On Windows 11 a focused editor shows an accent line under its box.</summary>
    internal void DrawEditorUnderline(Graphics g, Rectangle r, bool focused)
    {
        C1InputPanel panel = _component.InputPanel;
        if (!focused || panel == null || !panel.XPanel.IsWindows11) return;
        using (var pen = new Pen(panel.InputStyle.ColorSet[StyleColor.FocusedBorderColor], 2))
            g.DrawLine(pen, r.Left + 1, r.Bottom - 1, r.Right - 1, r.Bottom - 1);
    }

    /// <summary>The mouse over a hosted editor counts as over the panel: hot states follow it.</summary>
    internal void RaisePanelMouseDown(MouseEventArgs e, Control control)
    {
        HostView?.CheckHover();
    }

    internal void RaisePanelMouseMove(MouseEventArgs e, Control control)
    {
        HostView?.CheckHover();
    }

    internal void RaisePanelMouseUp(MouseEventArgs e, Control control)
    {
        HostView?.CheckHover();
    }

    /// <summary>Keeps the element that the keyboard holds hot after the mouse left (null: none).</summary>
    internal static void SetKeyboardHotElement(Element element)
    {
        KeyboardHotElement = element;
    }

    internal static Element KeyboardHotElement;

    #endregion
}

/// <summary>An element that acts on a click, Space or mnemonic of its owner component.</summary>
internal class InteractiveElement : Element
{
    readonly InputComponent _component;

    internal InteractiveElement(InputComponent component)
    {
        _component = component;
        HitTestable = true;
    }

    internal InputComponent InputComponent { get { return _component; } }

    /// <summary>The element can be clicked: it is visible and enabled.</summary>
    internal bool CanInteract()
    {
        return IsVisible && IsEnabled;
    }

    /// <summary>Acts as a click.</summary>
    internal void PerformClick()
    {
        Activate();
    }

    /// <summary>What a click does.</summary>
    protected virtual void Activate()
    {
    }

    bool _down;

    public override void OnMouseDown(MouseEventArgs e)
    {
        _down = e.Button == MouseButtons.Left && CanInteract();
    }

    public override void OnMouseUp(MouseEventArgs e)
    {
        if (_down && e.Button == MouseButtons.Left && InputUtil.IsElementHot(this))
            Activate();
        _down = false;
    }
}

/// <summary>The text of an element (label, caption of a button or check box).</summary>
internal class InputTextElement : TextElement
{
    readonly XInputElement _owner;

    internal InputTextElement(XInputElement owner)
    {
        _owner = owner;
    }

    internal XInputElement Owner { get { return _owner; } }

    /// <summary>Draws the text with its mnemonic ('&amp;x') as the mnemonic, not as an ampersand.</summary>
    public override void RenderContent(Graphics g, Rectangle r)
    {
        Style s = RenderStyle;
        Color c = !s.ForeColor.IsEmpty ? s.ForeColor : GetForeColor(this, IsEnabled);
        TextFormatFlags flags = (s.TFormatFlags & ~TextFormatFlags.NoPrefix) | TextFormatFlags.HidePrefix;
        TextRenderer.DrawText(g, Text, s.Font ?? GetFont(this), r, c, flags);
    }
}

/// <summary>The framed box of an editor: hot while the mouse is over it or any part of it.</summary>
internal class BoxContainer : DockPanel
{
    readonly XInputElement _owner;

    internal BoxContainer(XInputElement owner)
    {
        _owner = owner;
        HitTestable = true;
    }

    public override void OnMouseEnterHover(EventArgs e)
    {
        IsHot = true;
    }

    public override void OnMouseLeaveHover(EventArgs e)
    {
        IsHot = false;
    }

    protected override void OnStateChanged(ElementFlags flags)
    {
        base.OnStateChanged(flags);
        _owner.Invalidate();
    }
}

/// <summary>Result of a key typed into a date or time field.</summary>
internal enum KeyResult
{
    InvalidKey,
    ValueAccepted,
    FinishedEditing,
}

/// <summary>Why the editor text of a date or time picker is being written.</summary>
internal enum DateTimeTextChangeMode
{
    Unknown,
    TextUpdated,
    ValueUpdated,
}

/// <summary>What an editor selects when it gets the focus.</summary>
internal enum InitialSelection
{
    SelectAll,
    CaretAtStart,
    CaretAtEnd,
}

/// <summary>How an image element of a button or menu item is laid out.</summary>
internal interface IButtonImageOptions
{
    Size LayoutSize { get; }
    InputImageAlignment LayoutAlignment { get; }
    InputImageScaling LayoutScaling { get; }
}

/// <summary>Small shared helpers of the elements.</summary>
internal static class InputUtil
{
    /// <summary>The "not set" size of an image.</summary>
    internal static readonly Size NotSetSize = new Size(-1, -1);

    /// <summary>The default value of a time picker: midnight on 0001-01-01 (the date its values carry).</summary>
    internal static DateTime TimeAsDateTime
    {
        get { return new DateTime(1, 1, 1); }
    }

    internal static void ConstraintGE(int value, int minimum, string name)
    {
        if (value < minimum)
            throw new ArgumentOutOfRangeException(name, value, string.Format("{0} must be at least {1}.", name, minimum));
    }

    internal static void ConstraintLE(int value, int maximum, string name)
    {
        if (value > maximum)
            throw new ArgumentOutOfRangeException(name, value, string.Format("{0} must be at most {1}.", name, maximum));
    }

    /// <summary>True when the mouse pointer is over the element.</summary>
    internal static bool IsElementHot(Element element)
    {
        XView view = element.HostView;
        if (view == null || !view.IsHandleCreated) return false;
        Point p = view.PointToClient(Control.MousePosition);
        return view.GetBounds(element).Contains(p) && view.ClientRectangle.Contains(p);
    }

    /// <summary>True while a mouse button is down over the control.</summary>
    internal static bool IsMouseDownInControl(Control control)
    {
        if (Control.MouseButtons == MouseButtons.None || !control.IsHandleCreated) return false;
        return control.ClientRectangle.Contains(control.PointToClient(Control.MousePosition));
    }

    /// <summary>An image fit to 16x16 for a menu (smaller images are kept).</summary>
    internal static Image ScaleImageToSmall(Image image)
    {
        if (image == null || (image.Width <= 16 && image.Height <= 16)) return image;
        var bmp = new Bitmap(16, 16);
        using (Graphics g = Graphics.FromImage(bmp))
        {
            float k = Math.Min(16f / image.Width, 16f / image.Height);
            int w = (int)(image.Width * k), h = (int)(image.Height * k);
            g.DrawImage(image, (16 - w) / 2, (16 - h) / 2, w, h);
        }
        return bmp;
    }
}

/// <summary>Texts of the elements.</summary>
internal static class ResourceStrings
{
    /// <summary>Error of a value out of range: {0} value, {1} minimum, {2} maximum.</summary>
    internal static string RangeError
    {
        get { return "Value {0} is out of range. Please enter a value between {1} and {2}."; }
    }
}
