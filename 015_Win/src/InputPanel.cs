/*
 * Builds the element trees for a radio item and a separator item of an input panel, and handles
 * their theming, focus and input. A radio item nests a mark inside a bordered box and docks that
 * box beside a text element, all under a private state element that holds the checked flag and the
 * pressed and hot states. Initialize must run before ApplyStyle, which sizes the box and mark and
 * docks them by CheckAlign. Checking an item through the state element unchecks the other items in
 * its group, saves the previous choice and refreshes them, unless the component is in its critical
 * section. Up and Down keys and focus move the choice along the group's item list, skipping hidden
 * or disabled items, while the separator is a single row panel styled for a menu or for an input
 * layout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using C1.Framework;
using C1.Win.InputPanel;
using System.ComponentModel.Design;
using System.Drawing.Drawing2D;

/// <summary>
/// A radio item whose parts are built in Initialize and styled in ApplyStyle; the check state and
/// mouse handling live in the nested CheckStateElement.
/// </summary>
internal class RadioButtonElement : XInputElement
{
    /// <summary>
    /// Root of the item's tree and holder of the checked, pressed and hot state; the theming code
    /// reads these to pick colors.
    /// </summary>
    CheckStateElement Host;

    DockPanel _dockPanel;
    RowPanel _imagePanel, _textPanel;
    Element _borderImageElement, _innerImageElement;
    TextElement _textElement;

    /// <summary>
    /// Starts as the enum's default, Left, so a new item shows its box left of the text until
    /// CheckAlign changes it.
    /// </summary>
    HorizontalAlignment _radioAlign;
    /// <summary>
    /// Backs GroupKey only; the displayed caption is held by _textElement and read through Text.
    /// </summary>
    string _text = string.Empty;
    bool _autoCheck = true;

    internal RadioButtonElement(InputRadioButton input)
    : base(input)
    {
    }

    protected override void Initialize()
    {
        base.Initialize();

        IsUpdating = true;

        // StyleOver starts off to match the unchecked state; both the Checked setter and the
        // AutoCheck setter later write this same flag.
        SetFlags(ElementFlags.StyleOver, false);

        Host = new CheckStateElement(this);

        _dockPanel = new DockPanel();
        _imagePanel = new RowPanel();
        _textPanel = new RowPanel();
        // A RowPanel rather than a plain Element so it can hold the inner mark as a child and
        // center it inside the border.
        _borderImageElement = new RowPanel();
        _innerImageElement = new Element();

        _textElement = new InputTextElement(this);
        _textElement.Text = string.Empty;

        _borderImageElement.Children.Add(_innerImageElement);
        _imagePanel.Children.Add(_borderImageElement);
        _textPanel.Children.Add(_textElement);
        // The box is docked first so the text fills what is left; ApplyStyle may later move the
        // box to the right or top.
        _dockPanel.AddChild(_imagePanel, DockStyle.Left);
        _dockPanel.AddChild(_textPanel, DockStyle.Fill);
        Host.Children.Add(_dockPanel);
        Children.Add(Host);
    }

    /// <summary>
    /// False when the component is not hosted in a panel, so a free-standing item stays editable.
    /// </summary>
    internal bool ReadOnly
    {
        get
        {
            C1InputPanel panel = InputComponent.InputPanel;
            return panel == null ? false : panel.ReadOnly;
        }
    }

    internal bool IsChecked
    {
        get
        {
            return Host.Checked;
        }
        set
        {
            Host.Checked = value;
        }
    }

    /// <summary>
    /// A null key is stored as an empty string, so the getter never returns null.
    /// </summary>
    internal string GroupKey
    {
        get
        {
            return _text;
        }
        set
        {
            if (value == null) value = string.Empty;
            _text = value;
        }
    }

    internal string Text
    {
        get
        {
            return _textElement.Text;
        }
        set
        {
            _textElement.Text = value;
        }
    }

    /// <summary>
    /// The outer box; the state element invalidates it to repaint after a state change.
    /// </summary>
    internal Element RadioBox
    {
        get
        {
            return _borderImageElement;
        }
    }

    internal override bool AutoCheck
    {
        get
        {
            return _autoCheck;
        }
        set
        {
            SetFlags(ElementFlags.StyleOver, value);
            _autoCheck = value;
        }
    }

    /// <summary>
    /// Restyles only on a real change, since ReapplyTheme rebuilds the docking and padding set in
    /// ApplyStyle.
    /// </summary>
    internal HorizontalAlignment CheckAlign
    {
        get
        {
            return _radioAlign;
        }
        set
        {
            if (value != _radioAlign)
            {
                _radioAlign = value;
                ReapplyTheme();
            }
        }
    }

    /// <summary>
    /// Returns -1 when the host sizes itself, and the host's fixed height otherwise; ElementWidth
    /// below follows the same rule.
    /// </summary>
    internal override int ElementHeight
    {
        get
        {
            if (!Host.AutoHeight) return Host.Height;
            return -1;
        }
        set
        {
            Host.Height = value;
        }
    }

    internal override int ElementWidth
    {
        get
        {
            if (!Host.AutoWidth) return Host.Width;
            return -1;
        }
        set
        {
            Host.Width = value;
        }
    }

    /// <summary>
    /// Layout code is handed the box element, not the whole item.
    /// </summary>
    internal override Element LayoutElement
    {
        get { return _borderImageElement; }
    }

    internal override Element RootElement
    {
        get { return Host; }
    }

    #region Theming

    /// <summary>
    /// Handles three style names and returns true for them; for any other name it returns false and
    /// leaves the style unchanged.
    /// </summary>
    protected override bool UpdateStyle(DynamicStyle style, Element element)
    {
        InputStyle scheme = ((StyleContext)style.Owner).InputStyle;
        StyleColorSet colors = scheme.ColorSet;
        StyleColor borderColor, innerColor;
        StyleBrush backBrush;
        switch (style.Name)
        {
            // The mark gets a fill only when checked; unchecked, no brush is set, so the mark does
            // not show. Precedence is disabled, then pressed, then hot, then normal.
            case "RadioInnerImage":
                if (Host.Checked)
                {
                    innerColor = Host.IsEnabled ? (Host.IsPressed ? StyleColor.CheckMarkPressed :
                        Host.IsHot ? StyleColor.CheckMarkHot : StyleColor.CheckMark) :
                        StyleColor.CheckMarkDisabled;
                    style.BackBrushProvider = colors.GetBrushProvider(innerColor);
                }
                return true;

            // The round box uses the check box color and brush entries; a checked box checks
            // enabled first, an unchecked one checks disabled first, then pressed, then hot.
            case "RadioButtonImage":
                style.Border = new Thickness(1);
                if (Host.Checked)
                {
                    if (Host.IsEnabled)
                    {
                        borderColor = Host.IsPressed ? StyleColor.CheckBoxCheckedPressedBorder :
                                       Host.IsHot ? StyleColor.CheckBoxCheckedHotBorder : StyleColor.CheckBoxCheckedBorder;
                        backBrush = Host.IsPressed ? StyleBrush.CheckBoxCheckedPressed :
                                    Host.IsHot ? StyleBrush.CheckBoxCheckedHot : StyleBrush.CheckBoxChecked;

                    }
                    else
                    {
                        borderColor = StyleColor.CheckBoxCheckedDisabledBorder;
                        backBrush = StyleBrush.CheckBoxCheckedDisabled;
                    }
                }
                else
                {
                    if (!Host.IsEnabled)
                    {
                        borderColor = StyleColor.CheckBoxDisabledBorder;
                        backBrush = StyleBrush.CheckBoxDisabled;
                    }
                    else if (Host.IsPressed)
                    {
                        borderColor = StyleColor.CheckBoxPressedBorder;
                        backBrush = StyleBrush.CheckBoxPressed;
                    }
                    else if (Host.IsHot)
                    {
                        borderColor = StyleColor.CheckBoxHotBorder;
                        backBrush = StyleBrush.CheckBoxHot;
                    }
                    else
                    {
                        borderColor = StyleColor.CheckBoxBorder;
                        backBrush = StyleBrush.CheckBox;
                    }   
                }
                style.BorderBrush = colors.GetBrush(borderColor);   
                style.BackBrushProvider = scheme.BrushSet.GetBrushProvider(backBrush);
                return true;

            // Uses this element's IsEnabled, not the host's; only the enabled color goes through
            // the resolver's ConvertForeColor.
            case "NormalText":
                if (!IsEnabled)
                {
                    style.ForeColor = colors[StyleColor.DisabledText];    
                }
                else
                {
                    style.ForeColor = InputComponent.StyleResolver.ConvertForeColor(colors[StyleColor.Text]);       
                }
                return true;
        }

        return false;
    }

    internal override void ApplyStyle(StyleContext s)
    {
        // The child elements must exist before styles and sizes are assigned to them.
        EnsureInnerObjectCreated();

        InputStyle scheme = s.InputStyle;
        StyleResolver themeEng = InputComponent.StyleResolver;
        
        Style = themeEng.CreateElementStyle(this, s[XElementStyles.CheckRadio]);

        Host.Style = s[XCoreStyles.SpreadContents];
        _dockPanel.Style = s[XCoreStyles.SpreadContents];
        _imagePanel.Style = s[XCoreStyles.ImageCell];

        _borderImageElement.Style = s[XElementStyles.RadioButtonImage];
        _borderImageElement.Width = s.ToUnit(scheme.ConstSet[StyleConst.RadioBoxSize]);
        _borderImageElement.Height = s.ToUnit(scheme.ConstSet[StyleConst.RadioBoxSize]);
        
        _innerImageElement.Style = s[XElementStyles.RadioInnerImage];
        _innerImageElement.Width = s.ToUnit(scheme.ConstSet[StyleConst.RadioMarkSize]);
        _innerImageElement.Height = s.ToUnit(scheme.ConstSet[StyleConst.RadioMarkSize]);

        // Keeps the mark centered on whole pixels: with a 13 wide box and a 6 wide mark the gap is
        // 7, odd, so the mark grows to 7 by 7 and leaves 3 pixels on each side.
        if (_borderImageElement.Width > 0 && _innerImageElement.Width > 0 &&
            (_borderImageElement.Width - _innerImageElement.Width) % 2 == 1)
        {
            _innerImageElement.Width++;
            _innerImageElement.Height++;
        }

        C1InputPanel panel = s.Panel;
        // Spacing between box and text comes from the panel's ChildSpacing, scaled. Each case
        // clones the shared style before changing Padding, so the style held in the context is
        // left unchanged.
        Size spacing = panel.ScaleSize(panel.ChildSpacing);
        switch (_radioAlign)
        {
            case HorizontalAlignment.Left:
                _textPanel.Style = s[XElementStyles.CheckRadioLeft].Clone();
                _textPanel.Style.Padding = new Thickness(spacing.Width, 0, 0, 0);
                // Redocks only when the dock differs, so a repeat ApplyStyle does not move the
                // child again.
                if (_dockPanel.GetDock(_imagePanel) != DockStyle.Left)
                    _dockPanel.SetDock(_imagePanel, DockStyle.Left);
                break;
            case HorizontalAlignment.Right:
                _textPanel.Style = s[XElementStyles.CheckRadioRight].Clone();
                _textPanel.Style.Padding = new Thickness(0, 0, spacing.Width, 0);
                if (_dockPanel.GetDock(_imagePanel) != DockStyle.Right)
                    _dockPanel.SetDock(_imagePanel, DockStyle.Right);
                break;
            case HorizontalAlignment.Center:
                // Center puts the box above the text and pads the text by the vertical spacing
                // instead.
                _textPanel.Style = s[XElementStyles.CheckRadioTop].Clone();
                _textPanel.Style.Padding = new Thickness(0, spacing.Height, 0, 0);
                if (_dockPanel.GetDock(_imagePanel) != DockStyle.Top)
                    _dockPanel.SetDock(_imagePanel, DockStyle.Top);
                break;
        }

        _textElement.Style = themeEng.CreateStyle(s[XCoreStyles.NormalText], false);
    }
    #endregion

    #region System.Windows.Forms.Control

    /// <summary>
    /// With FocusedBorder set, draws a themed border around the item; otherwise draws the classic
    /// focus rectangle around the text only.
    /// </summary>
    internal override void DrawFocusCue(Graphics g, C1InputPanel panel)
    {
        InputStyle scheme = panel.InputStyle;
        Color foreColor = scheme.ColorSet[StyleColor.Text];
        Color backColor = scheme.BrushSet.GetBrushProvider(StyleBrush.Panel).GetBrushColor();

        if (panel.InputStyle.FlagSet[StyleFlag.FocusedBorder])
        {
            Rectangle r = panel.GetBounds(this);
            // With no caption the rectangle is narrowed by the text panel's width so the cue wraps
            // only the box.
            if (string.IsNullOrEmpty(_textElement.Text))
            {
                r.Width -= panel.GetBounds(_textPanel).Width;
                if (panel.InputStyle.FlagSet[StyleFlag.ElementRoundedCorners])
                {
                    // With rounded corners the cue is a 2 pixel ellipse around the box; the
                    // rectangle is shifted left by 1, widened by 1 and shortened by 1 before
                    // drawing.
                    r = new Rectangle(r.X - 1, r.Y, r.Width + 1, r.Height - 1);
                    using (Pen pen = new Pen(panel.InputStyle.ColorSet[StyleColor.FocusedBorderColor], 2))
                    {
                        SmoothingMode sm = g.SmoothingMode;
                        g.SmoothingMode = SmoothingMode.AntiAlias;
                        g.DrawEllipse(pen, r);
                        // The previous smoothing mode is restored so later painting on the same
                        // Graphics is not antialiased.
                        g.SmoothingMode = sm;
                    }
                    return;
                }
            }
            
            // Widens the rectangle by one pixel on each side before the line border is drawn.
            r.Inflate(1, 0);
            DrawFocusBorder(g, panel, r, FocusBorderOptions.Line);
        }
        else
        {
            Rectangle r = panel.GetBounds(_textElement);
            // Grows the text bounds by 2 pixels left and right and one pixel down before drawing
            // the dotted rectangle.
            r.Inflate(2, 0);
            r.Height ++;
            ControlPaint.DrawFocusRectangle(g, r, foreColor, backColor);
        }
    }
    
    public override void OnGotFocus(EventArgs e)
    {
        // Focus moves the choice to this item, as a standard radio button does, except in
        // read-only mode or with AutoCheck off. The event is raised only when the state really
        // changed.
        if (!IsChecked && !ReadOnly && AutoCheck)
        {
            IsChecked = true;
            RadioButton.RaiseCheckedChanged(true);
        }

        // The host stays hot while focused; its OnMouseLeave keeps the hot state when the owner
        // has focus.
        Element o = Host;
        o.IsHot = true;

        base.OnGotFocus(e);

        C1InputPanel panel;

        // The component's focus event is skipped only when the host is a C1InputPanel with
        // SuppressFocusEvents set.
        if ((panel = HostControl as C1InputPanel) == null || !panel.SuppressFocusEvents)
            InputComponent.RaiseGotFocus();           
    }

    public override void OnLostFocus(EventArgs e)
    {
        Element o = Host;
        o.IsHot = false;

        C1InputPanel panel = InputComponent.InputPanel;
        if (panel != null)
        {
            // Invalidates the text bounds grown by 2 horizontally and 1 vertically plus one more
            // row, a little larger than the rectangle DrawFocusCue draws, so the old cue is
            // erased.
            Rectangle r = panel.GetBounds(_textElement);
            r.Inflate(2, 1);
            r.Height ++;
            panel.Invalidate(r);
        }

        base.RaiseLostFocus(e);

        InputComponent.RaiseLostFocus();
    }

    /// <summary>
    /// Marking Up and Down as input keys makes them reach OnKeyDown instead of being used for focus
    /// navigation.
    /// </summary>
    public override bool IsInputKey(Keys keyData)
    {
        switch (keyData)
        {
            case Keys.Up:
            case Keys.Down:
                return true;
        }

        return base.IsInputKey(keyData);
    }

    public override void OnKeyDown(KeyEventArgs e)
    {
        // The component's handlers run first; if they set Handled, the arrow navigation below is
        // skipped. Only exact KeyData matches, so Shift+Up is not handled here.
        InputComponent.RaiseKeyDown(e);
        if (e.Handled) return;

        if (e.KeyData == Keys.Up)
        {
            Back();
            e.Handled = true;
            return;
        }
        
        if (e.KeyData == Keys.Down)
        {
            Forward();
            e.Handled = true;
            return;
        }
    }

    public override void OnKeyPress(KeyPressEventArgs e)
    {
        InputComponent.RaiseKeyPress(e);
        base.OnKeyPress(e);
    }

    internal override bool IsMnemonicMatch(char charCode)
    {
        // Hidden or disabled items never match, and the mnemonic is looked up in the displayed
        // caption.
        return IsVisible && IsEnabled && Control.IsMnemonic(charCode, Text);
    }


    internal override bool ProcessMnemonic(char charCode)
    {
        // Clicks the state element, so the mnemonic follows the click path instead of setting the
        // state directly.
        Host.PerformClick();
        return true;
    }
    #endregion
    
    internal InputRadioButton RadioButton
    {
        get { return (InputRadioButton)InputComponent; }
    }

    #region Implementation  
    /// <summary>
    /// Refreshes the group so CheckedElementIndex is current, then walks back from the item before
    /// the checked one to the first visible and enabled item and clicks it. For example, with item
    /// 3 checked and item 2 disabled, item 1 is clicked; if none qualifies, nothing changes.
    /// </summary>
    private void Back()
    {
        if (ReadOnly) return;

        InputRadioButton group = RadioButton;
        group.Refresh();

        int end = group.CheckedElementIndex - 1;
        List<InputRadioButton> items = group.Items;
        XInputElement theElement = null;

        for (; end >= 0; end--)
        {
            theElement = items[end].XInputElement;
            if (theElement.IsVisible && theElement.IsEnabled)
                break;
        }

        // end stays non-negative only when the loop broke on a match, so theElement is that match;
        // the cast requires each group item's element to be a RadioButtonElement.
        if (end >= 0)
            ((RadioButtonElement)theElement).Host.PerformClick();
    }

    /// <summary>
    /// Mirror of Back: walks forward from the item after the checked one and clicks the first
    /// visible and enabled item, or does nothing at the end of the list.
    /// </summary>
    private void Forward()
    {
        if (ReadOnly) return;

        InputRadioButton group = RadioButton;
        group.Refresh();

        int end = group.CheckedElementIndex + 1;
        List<InputRadioButton> items = group.Items;
        XInputElement theElement = null;


        for (; end < items.Count; end++)
        {
            theElement = items[end].XInputElement;
            if (theElement.IsVisible && theElement.IsEnabled)
                break;
        }

        if (end < items.Count)
            ((RadioButtonElement)theElement).Host.PerformClick();
    }

    /// <summary>
    /// Interactive root that receives mouse input and owns the checked flag; its state changes are
    /// mirrored to the owning item and repainted.
    /// </summary>
    private class CheckStateElement : InteractiveElement
    {
        RadioButtonElement Owner;
        bool _radioButtonChecked;

        internal CheckStateElement(RadioButtonElement element)
            : base(element.InputComponent)
        {
            Owner = element;
        }

        internal bool Checked
        {
            get
            {
                return _radioButtonChecked;
            }
            set
            {
                // Nothing runs when the value is unchanged, so unchecking the other items in the
                // group does not start a second sweep.
                if (value != _radioButtonChecked)
                {
                    _radioButtonChecked = value;

                    Owner.SetFlags(ElementFlags.StyleOver, value);

                    // Checking an item that is not focused clears the view's current focus.
                    if (value && HostView != null && Owner != HostView.FocusedElement)
                        HostView.Focus(null);
                    
                    // In the component's critical section only the flag and style change; saving
                    // the previous choice, group sync and repaint are skipped.
                    if (!Owner.InputComponent.CriticalSection)
                    {
                        InputRadioButton radioButton = Owner.RadioButton;
                        // Unchecking saves the group's previous choice and repaints only this box.
                        if (!value)
                        {
                            radioButton.SavePreviousChecked();
                            ResetAppearance();
                            return;
                        }
                        else
                        {
                            // Refreshes first so CheckedElementIndex points at this item, then
                            // unchecks every other index; each of those setters runs its own
                            // unchecked branch.
                            radioButton.Refresh();
                            int checkedIndex = radioButton.CheckedElementIndex;
                            List<InputRadioButton> items = radioButton.Items;
                            for (int i = 0; i < items.Count; i++)
                                if (i != checkedIndex)
                                {
                                    items[i].Checked = false;
                                }
                             
                            // Hot is cleared while the group repaints, then set again if the item
                            // is focused or under the mouse, so the repainted box shows the right
                            // state.
                            IsHot = false;
                            radioButton.SavePreviousChecked();
                            for (int i = 0; i < items.Count; i++)
                                items[i].RefreshAppearance();   
                           
                            if (Owner.Focused ||
                                       InputUtil.IsElementHot(this))
                            {
                                IsHot = true;
                                return;
                            }

                            ResetAppearance();
                        }
                    }
                }
            }
        }

        protected override void Activate()
        {
            if (CanInteract())
            {
                if (!Owner.ReadOnly)
                {
                    // The check goes ahead only if the item is not checked yet. With AutoCheck off
                    // a click leaves it unchecked; with AutoCheck on, OnCheckedChanging must agree
                    // first. A checked item cannot be cleared by a click, because a radio item is
                    // cleared only by its group.
                    if (!Checked && Owner.AutoCheck && Owner.OnCheckedChanging(false))
                    {
                        Checked = true;
                        Owner.RadioButton.RaiseCheckedChanged(true);
                    }
                }
                else if (Checked) Owner.OnCheckedChanging(true);
            }
        }

        public override void OnMouseUp(MouseEventArgs e)
        {
           // Activates only when a left-button press on this element ends here, then clears the
           // pressed state.
           if (IsPressed && e.Button == MouseButtons.Left)
           {
               Activate();
               IsPressed = false;
           }
        }

        public override void OnMouseLeave(EventArgs e)
        {
            if (!Owner.Focused) IsHot = false;
        }

        /// <summary>
        /// Owner is assigned only after the base constructor runs, so the null check covers state
        /// changes raised before then.
        /// </summary>
        protected override void OnStateChanged(ElementFlags oldState)
        {
            if (Owner != null)
            {
                // == binds tighter than ^, so this is true when the pressed state changed: from
                // pressed to released gives false ^ true, which is true. The change is copied to
                // the owner, which updates its look.
                if (IsPressed ^ (oldState & ElementFlags.Pressed) == ElementFlags.Pressed)
                {
                    Owner.IsPressed = IsPressed;
                    Owner.UpdateVisualState();
                }

                // Same test for the hot state; the owner is refreshed so its styles pick up the
                // new hot state.
                if (IsHot ^ (oldState & ElementFlags.Hot) == ElementFlags.Hot)
                {
                    Owner.IsHot = IsHot;
                    Owner.Refresh();
                }

                ResetAppearance();
            }
        }

        private void ResetAppearance()
        {
            if (Owner.RadioBox != null)
                Owner.RadioBox.Invalidate();
        }
    }
    #endregion

}

/// <summary>
/// Separator item with a single RowPanel child; it cannot take focus and its click goes to the
/// component's ExitTopLevelContainer.
/// </summary>
internal class SeparatorElement : XInputElement
{
    RowPanel Host;

    internal SeparatorElement(InputSeparator input)
        : base(input)
    {
    }

    protected override void Initialize()
    {
        base.Initialize();

        // Not focusable, so keyboard navigation passes over the separator.
        Focusable = false;
        Host = new RowPanel();
        Children.Add(Host);
    }
    
    internal override int ElementHeight
    {
        get
        {
            if (!Host.AutoHeight) return Host.Height;
            return -1;
        }
        set
        {
            Host.Height = value;
        }
    }

    internal override int ElementWidth
    {
        get
        {
            if (!Host.AutoWidth) return Host.Width;
            return -1;
        }
        set
        {
            Host.Width = value;
        }
    }

    internal override Element LayoutElement
    {
        get { return Host; }
    }

    #region Theming

    internal override void ApplyStyle(StyleContext s)
    {
        EnsureInnerObjectCreated();

        InputStyle inputStyle = s.InputStyle;
        // As a menu item the separator uses the menu separator style, a height of 3 units
        // converted by s.ToUnit, and a width of -1.
        if (IsMenuItemType)
        {
            Style = s[XCoreStyles.SpreadContents];
            Host.Style = s[XMenuStyles.ItemSeparator];
            Height = s.ToUnit(3);
            Width = -1;
        }
        else
        { 
            StyleResolver themeEng = InputComponent.StyleResolver;
            Style = themeEng.CreateElementStyle(this, s[XCoreStyles.MiddleAlignedContents]);
            Host.Style = s[XElementStyles.InputSeparator];
        }
    }
    #endregion

    #region System.Windows.Forms.Control
    /// <summary>
    /// A click calls ExitTopLevelContainer(true) on the component; the base OnClick is not called.
    /// </summary>
    public override void OnClick(EventArgs e)
    {
        InputComponent.ExitTopLevelContainer(true);
    }
    #endregion
}
