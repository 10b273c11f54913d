/*
 * Builds and drives a split button inside an input panel. A content dock has a SplitMainButton
 * filling its main area, which holds an image row and a label row, and the inherited inside_elem
 * docked to the right, which holds the drop-down arrow. ApplyStyle picks menu-item styles or
 * normal styles depending on IsMenuItemType. UpdateStyle then fills in the state-dependent parts
 * of those styles from the pressed, hot and enabled states of the whole button and of each half.
 * Mouse input on the main half goes through SplitMainButton, which clicks the owner and copies its
 * own pressed and hot changes onto it. Keyboard and mnemonic handling send some keys to the
 * drop-down half and others to the main half.
 */
using System;
using System.Windows.Forms;
using C1.Win.InputPanel;
using C1.Framework;
using System.Drawing;
internal class SplitButtonElement : MenuItemElement
{
    /// <summary>
    /// The clickable main half of the split. It is created in BuildLayout and exposed read-only
    /// through MainButton.
    /// </summary>
    private SplitMainButton mainButton;
    internal SplitButtonElement(InputSplitButton owner) : base(owner)
    {
    }
    /// <summary>
    /// Creates the element tree with ContentDock as the only direct child, inside_elem docked right
    /// and mainButton filling the rest. inside_elem is not created here, so it must already be
    /// non-null when this runs. The label starts with empty text, and both rows start hidden.
    /// </summary>
    protected override void BuildLayout()
    {
        this.ContentDock = new DockPanel();
        this.mainButton = new SplitMainButton(this);
        this.ImageRow = new RowPanel();
        this.ImageElement = new ButtonImageElement(this, false);
        this.LabelRow = new RowPanel();
        this.Label = new InputTextElement(this);
        this.Label.Text = string.Empty;
        this.ArrowElement = new RowPanel();
        this.Children.Add(this.ContentDock);
        this.ContentDock.AddChild(this.inside_elem, DockStyle.Right);
        this.ContentDock.AddChild(this.mainButton, DockStyle.Fill);
        this.mainButton.Children.Add(this.ImageRow);
        this.mainButton.Children.Add(this.LabelRow);
        this.ImageRow.Children.Add(this.ImageElement);
        this.LabelRow.Children.Add(this.Label);
        this.inside_elem.Children.Add(this.ArrowElement);
        // Nothing in this element sets these rows visible again; in the menu-item path, ApplyStyle
        // calls ShowContent before styling them.
        this.ImageRow.Visible = false;
        this.LabelRow.Visible = false;
    }
    internal SplitMainButton MainButton
    {
        get
        {
            return mainButton;
        }
    }
    /// <summary>
    /// Reports ContentDock's fixed height, or -1 when the dock sizes its height automatically. For
    /// example, AutoHeight false with Height 24 reports 24. The setter writes straight to
    /// ContentDock.
    /// </summary>
    internal override int ElementHeight
    {
        get
        {
            if (!this.ContentDock.AutoHeight)
            {
                return this.ContentDock.Height;
            }
            return -1;
        }
        set
        {
            this.ContentDock.Height = value;
        }
    }
    /// <summary>
    /// Same rule as ElementHeight: returns ContentDock's width when it is fixed, and -1 when
    /// AutoWidth is on.
    /// </summary>
    internal override int ElementWidth
    {
        get
        {
            if (!this.ContentDock.AutoWidth)
            {
                return this.ContentDock.Width;
            }
            return -1;
        }
        set
        {
            this.ContentDock.Width = value;
        }
    }
    /// <summary>
    /// ContentDock is the root, the same element that ElementHeight and ElementWidth measure.
    /// </summary>
    internal override Element RootElement
    {
        get
        {
            return this.ContentDock;
        }
    }
    /// <summary>
    /// Fills in the state-dependent parts of a dynamic style chosen by its name, and returns true
    /// only for the names listed here. Most branches test states in a fixed priority: pressed beats
    /// hot, hot beats enabled, and disabled is the fallback. For example, for SplitOuter on an
    /// enabled, unpressed button with the pointer over the arrow half, inside_elem is hot, so the
    /// frame gets the hot border and the hot background.
    /// </summary>
    protected override bool UpdateStyle(DynamicStyle style, Element element)
    {
        InputStyle inputStyle = ((StyleContext)style.Owner).InputStyle;
        StyleColorSet colors = inputStyle.ColorSet;
        string styleName = style.Name;
        switch (styleName)
        {
            // The outer frame shows one shared state for both halves, so either half being hot
            // lights the whole border.
            case "SplitOuter":
                style.Border = new Thickness(1, 1, 1, 1);
                if (pressed)
                {
                    style.BorderBrush = colors.GetBrush(StyleColor.ButtonPressedBorder);
                    style.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(StyleBrush.ButtonPressed);
                }
                else if (this.mainButton.IsHot || this.inside_elem.IsHot)
                {
                    style.BorderBrush = colors.GetBrush(StyleColor.ButtonHotBorder);
                    style.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(StyleBrush.ButtonHot);
                }
                else if (this.IsEnabled)
                {
                    style.BorderBrush = colors.GetBrush(StyleColor.ButtonBorder);
                    style.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(StyleBrush.Button);
                }
                else
                {
                    style.BorderBrush = colors.GetBrush(StyleColor.ButtonDisabledBorder);
                    style.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(StyleBrush.ButtonDisabled);
                }
                return true;
            // The main half is restyled only while the button is enabled and not pressed. When
            // only the arrow half is hot, it gets the plain Button brush while the outer frame
            // shows hot. If none of the three tests match, the style is left unchanged.
            case "SplitButton":
                if (!pressed && this.IsEnabled)
                {
                    if (this.mainButton.IsPressed)
                    {
                        style.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(StyleBrush.ButtonPressed);
                    }
                    else if (this.mainButton.IsHot)
                    {
                        style.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(StyleBrush.ButtonHot);
                    }
                    else if (this.inside_elem.IsHot)
                    {
                        style.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(StyleBrush.Button);
                    }
                }
                return true;
            // Either half being hot gives the drop-down half its separator border. It gets the hot
            // background only when the arrow half itself is hot. With neither half hot, its border
            // and brush are left unchanged.
            case "SplitDropDown":
                if (!pressed && this.IsEnabled)
                {
                    if (this.inside_elem.IsHot)
                    {
                        style.Border = new Thickness(1, 0, 0, 0);
                        style.BorderBrush = colors.GetBrush(StyleColor.ButtonHotBorder);
                        style.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(StyleBrush.ButtonHot);
                    }
                    else if (this.mainButton.IsHot)
                    {
                        style.Border = new Thickness(1, 0, 0, 0);
                        style.BorderBrush = colors.GetBrush(StyleColor.ButtonHotBorder);
                        style.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(StyleBrush.Button);
                    }
                }
                return true;
            // Label color follows the main half's hot flag only, whereas MenuText below follows
            // this element's own IsHot. The disabled color is used as is, without
            // ConvertForeColor.
            case "NormalText":
                if (pressed)
                {
                    style.ForeColor = InputComponent.StyleResolver.ConvertForeColor(colors[StyleColor.ButtonPressedText]);
                }
                else if (this.mainButton.IsHot)
                {
                    style.ForeColor = InputComponent.StyleResolver.ConvertForeColor(colors[StyleColor.ButtonHotText]);
                }
                else if (this.IsEnabled)
                {
                    style.ForeColor = InputComponent.StyleResolver.ConvertForeColor(colors[StyleColor.ButtonText]);
                }
                else
                {
                    style.ForeColor = colors[StyleColor.ButtonDisabledText];
                }
                return true;
            case "MenuText":
                if (pressed)
                {
                    style.ForeColor = InputComponent.StyleResolver.ConvertForeColor(colors[StyleColor.MenuPressedText]);
                }
                else if (this.IsHot)
                {
                    style.ForeColor = InputComponent.StyleResolver.ConvertForeColor(colors[StyleColor.MenuHotText]);
                }
                else if (this.IsEnabled)
                {
                    style.ForeColor = InputComponent.StyleResolver.ConvertForeColor(colors[StyleColor.MenuText]);
                }
                else
                {
                    style.ForeColor = colors[StyleColor.MenuDisabledText];
                }
                return true;
            case "DropDownArrow":
                // Arrow color priority: pressed, then disabled, then arrow half hot, then normal.
                style.BackImage = inputStyle.GlyphSet.GetColored(StyleGlyph.SmallArrowDown, colors[(pressed ? StyleColor.PressedArrow : !this.IsEnabled ? StyleColor.DisabledArrow : this.inside_elem.IsHot ? StyleColor.HotArrow : StyleColor.Arrow)], false);
                return true;
            // Only the pressed and hot states change the menu background; otherwise the brush is
            // left as it was.
            case "MenuSplit":
                if (pressed)
                {
                    style.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(StyleBrush.MenuPressed);
                }
                else if (this.IsHot)
                {
                    style.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(StyleBrush.MenuHot);
                }
                return true;
            // In menu mode, the drop-down half is restyled only when it is enabled and not
            // pressed. It gets the menu hot brush when the arrow half is hot, and the drop-down
            // background otherwise.
            case "MenuSplitDropDown":
                if (!pressed && this.IsEnabled)
                {
                    style.Border = new Thickness(0, 1, 1, 1);
                    if (this.inside_elem.IsHot)
                    {
                        style.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(StyleBrush.MenuHot);
                    }
                    else
                    {
                        style.BackBrushProvider = colors.GetBrushProvider(StyleColor.DropDownBackground);
                    }
                }
                return true;
            // Uses the same priority as DropDownArrow, and passes the style's RightToLeft flag on
            // to GetColored.
            case "SubmenuArrowElement":
                StyleColor arrowColor;
                if (pressed)
                {
                    arrowColor = StyleColor.PressedSubmenuArrow;
                }
                else if (!this.IsEnabled)
                {
                    arrowColor = StyleColor.DisabledSubmenuArrow;
                }
                else if (this.inside_elem.IsHot)
                {
                    arrowColor = StyleColor.HotSubmenuArrow;
                }
                else
                {
                    arrowColor = StyleColor.SubmenuArrow;
                }
                style.BackImage = inputStyle.GlyphSet.GetColored(StyleGlyph.SubmenuArrow, colors[arrowColor], style.RightToLeft);
                return true;
        }
        // Any other style name returns false, so it is left unhandled here.
        return false;
    }
    /// <summary>
    /// Assigns a static style to every part: the XMenuStyles set when the button appears as a menu
    /// item, and the XElementStyles and XCoreStyles set otherwise. The early return keeps the two
    /// sets from both being applied. UpdateStyle handles the state-dependent parts of styles with
    /// these names.
    /// </summary>
    internal override void ApplyStyle(StyleContext context)
    {
        base.EnsureInnerObjectCreated();
        InputStyle inputStyle = context.InputStyle;
        // The icon is looked up in the image collections first; only the menu path then shrinks it
        // with ScaleImageToSmall.
        this.Icon = this.GetImageFromCollections(this.BackImage, this.StyleIndex, this.StyleName);
        StyleResolver resolver = InputComponent.StyleResolver;
        if (this.IsMenuItemType)
        {
            this.ShowContent();
            this.Icon = InputUtil.ScaleImageToSmall(this.Icon);
            base.Style = context[XCoreStyles.DropDownItem];
            this.ContentDock.Style = context[XMenuStyles.MenuSplit];
            this.mainButton.Style = context[XMenuStyles.MenuSplitButton];
            this.inside_elem.Style = context[XMenuStyles.MenuSplitDropDown];
            this.ImageRow.Style = context[XMenuStyles.MenuImageCell];
            // The image cell gets a 16x16 area, converted through the context and then inflated by
            // the cell style itself.
            this.ImageRow.Size = this.ImageRow.Style.Inflate(context.ConvertToSize(16, 16));
            this.LabelRow.Style = context[XMenuStyles.MenuLabelCell];
            this.ArrowElement.Style = context[XMenuStyles.SubmenuArrowElement];
            this.ArrowElement.Size = context.ConvertToSize(inputStyle.GlyphSet.GetSize(StyleGlyph.SubmenuArrow));
            this.Label.Style = resolver.CreateStyle(context[XCoreStyles.MenuText], false);
            this.ImageElement.ApplyStyle(context);
            return;
        }
        base.Style = resolver.CreateElementStyle(this, context[XCoreStyles.SpreadContents]);
        this.ContentDock.Style = context[XElementStyles.SplitOuter];
        this.mainButton.Style = context[XElementStyles.SplitButton];
        this.inside_elem.Style = context[XElementStyles.SplitDropDown];
        this.ImageRow.Style = context[XElementStyles.MenuImageCell];
        this.LabelRow.Style = context[XElementStyles.MenuTextCell];
        this.ArrowElement.Style = context[XCoreStyles.DropDownArrow];
        // In normal mode the arrow is sized from the small down-arrow glyph plus its style's
        // inflation, whereas menu mode uses the submenu-arrow glyph size without inflation.
        this.ArrowElement.Size = this.ArrowElement.Style.Inflate(context.ConvertToSize(inputStyle.GlyphSet.GetSize(StyleGlyph.SmallArrowDown)));
        this.Label.Style = resolver.CreateStyle(context[XCoreStyles.NormalText], false);
        this.ImageElement.ApplyStyle(context);
    }
    /// <summary>
    /// Draws nothing while DelayDynamicStyling is set. If the style's FocusedBorder flag is on, a
    /// border goes around the whole element. Otherwise a black-and-white focus rectangle is drawn
    /// one pixel inside the main half only. For example, main bounds of 0,0,60,22 become 1,1,58,20.
    /// </summary>
    internal override void DrawFocusCue(Graphics graphics, C1InputPanel panel)
    {
        if (!this.DelayDynamicStyling)
        {
            if (panel.InputStyle.FlagSet[StyleFlag.FocusedBorder])
            {
                this.DrawFocusBorder(graphics, panel, panel.GetBounds(this), 2);
                return;
            }
            Rectangle bounds = panel.GetBounds(this.mainButton);
            bounds.Inflate(-1, -1);
            ControlPaint.DrawFocusRectangle(graphics, bounds, Color.Black, Color.White);
        }
    }
    /// <summary>
    /// Runs the base click handling first, then raises the owner component's Click with true.
    /// </summary>
    internal override void OnClick()
    {
        base.OnClick();
        this.Owner.RaiseClick(true);
    }
    /// <summary>
    /// The main half's hot flag is recomputed from the pointer before the base handler runs;
    /// SetHotState then updates the element's own flag.
    /// </summary>
    internal override void HandleMouseEnter()
    {
        this.mainButton.IsHot = InputUtil.IsElementHot(this.mainButton);
        base.HandleMouseEnter();
        this.SetHotState(true);
    }
    /// <summary>
    /// If the element still has focus, keyboard highlighting stays on the main half: the arrow half
    /// is cleared, the main half is forced hot, and the keyboard hot element is reset.
    /// </summary>
    internal override void HandleMouseLeave()
    {
        base.HandleMouseLeave();
        if (this.Focused)
        {
            this.inside_elem.IsHot = false;
            this.mainButton.IsHot = true;
            XInputElement.SetKeyboardHotElement(null);
        }
        this.SetHotState(false);
    }
    /// <summary>
    /// After the base refresh, the hot flag is recomputed with pressed as the extra input, so a
    /// pressed button stays hot in DelayDynamicStyling mode.
    /// </summary>
    internal override void Refresh()
    {
        base.Refresh();
        this.SetHotState(pressed);
    }
    /// <summary>
    /// Only acts when DelayDynamicStyling is set. Then the element is hot if the argument or either
    /// half is hot. For example, SetHotState(false) while the arrow half is still hot leaves IsHot
    /// true.
    /// </summary>
    internal void SetHotState(bool hot)
    {
        if (this.DelayDynamicStyling)
        {
            base.IsHot = hot || this.mainButton.IsHot || this.inside_elem.IsHot;
        }
    }
    /// <summary>
    /// Keeps at most one half hot. The half under the pointer wins, with the main half tested
    /// first. If the pointer is over neither half, the arrow half is cleared and the main half
    /// takes the hot argument.
    /// </summary>
    protected override void SyncHotElements(bool hot)
    {
        if (InputUtil.IsElementHot(this.mainButton))
        {
            this.inside_elem.IsHot = false;
            this.mainButton.IsHot = true;
            return;
        }
        if (InputUtil.IsElementHot(this.inside_elem))
        {
            this.mainButton.IsHot = false;
            this.inside_elem.IsHot = true;
            return;
        }
        this.inside_elem.IsHot = false;
        this.mainButton.IsHot = hot;
    }
    /// <summary>
    /// Claims Shift+Escape while the main half is pressed outside DelayDynamicStyling mode, so that
    /// HandleKeyUp can cancel the press.
    /// </summary>
    public override bool IsInputKey(Keys keyData)
    {
        if (keyData == (Keys.Shift | Keys.Escape) && !this.DelayDynamicStyling && this.mainButton.IsPressed)
        {
            return true;
        }
        return base.IsInputKey(keyData);
    }
    /// <summary>
    /// Space, F4 and Alt+Down open the drop-down half. Shift+Space clicks the main half at once
    /// under DelayDynamicStyling; otherwise it only marks the half pressed until HandleKeyUp. Enter
    /// clicks the main half. Space is matched on KeyData, so only a bare Space takes the first
    /// branch, and Shift+Space falls through to the second.
    /// </summary>
    protected override void HandleEnterKey(KeyEventArgs args)
    {
        if (args.KeyData == Keys.Space || args.KeyData == Keys.F4 || args.KeyCode == Keys.Down && args.Modifiers == Keys.Alt)
        {
            this.inside_elem.PerformClick();
            args.Handled = true;
            return;
        }
        if (args.KeyCode == Keys.Space && args.Modifiers == Keys.Shift)
        {
            if (this.DelayDynamicStyling)
            {
                this.MainButton.PerformClick();
            }
            else
            {
                this.mainButton.IsPressed = true;
            }
            args.Handled = true;
            return;
        }
        if (args.KeyData == Keys.Enter)
        {
            this.MainButton.PerformClick();
            args.Handled = true;
        }
    }
    /// <summary>
    /// Finishes a keyboard press begun with Shift+Space. Releasing Space while Shift is held clicks
    /// the main half. Shift+Escape clears the pressed flag without clicking.
    /// </summary>
    protected override void HandleKeyUp(KeyEventArgs args)
    {
        if (!this.DelayDynamicStyling && this.mainButton.IsPressed && args.Modifiers == Keys.Shift)
        {
            if (args.KeyCode == Keys.Space)
            {
                this.MainButton.PerformClick();
                args.Handled = true;
                return;
            }
            if (args.KeyCode == Keys.Escape)
            {
                this.mainButton.IsPressed = false;
                args.Handled = true;
            }
        }
    }
    /// <summary>
    /// Matches only when the element is visible and enabled and the character is the mnemonic
    /// marked with an ampersand in Text.
    /// </summary>
    internal override bool IsMnemonicMatch(char charCode)
    {
        return base.IsVisible && this.IsEnabled && Control.IsMnemonic(charCode, this.Text);
    }
    /// <summary>
    /// A matched mnemonic opens the drop-down half rather than clicking the main half, and the key
    /// is always reported as processed.
    /// </summary>
    internal override bool ProcessMnemonic(char charCode)
    {
        this.inside_elem.PerformClick();
        return true;
    }
    /// <summary>
    /// Typed view of the component, obtained by casting InputComponent to the InputSplitButton type
    /// that the constructor takes.
    /// </summary>
    internal InputSplitButton Owner
    {
        get
        {
            return (InputSplitButton)base.InputComponent;
        }
    }
}
/// <summary>
/// Main half of a split button. It tracks its own left-button press and forwards its pressed and
/// hot changes to the owning SplitButtonElement.
/// </summary>
internal class SplitMainButton : InteractiveElement
{
    private SplitButtonElement splitButton;
    /// <summary>
    /// True from a left press that started on this half until the matching release, so moves and
    /// releases from presses that began elsewhere are ignored.
    /// </summary>
    private bool isMouseDown;
    internal SplitMainButton(SplitButtonElement owner) : base(owner.InputComponent)
    {
        this.splitButton = owner;
    }
    internal SplitButtonElement Owner
    {
        get
        {
            return this.splitButton;
        }
    }
    /// <summary>
    /// While the owner has focus, the half keeps its hot look after the pointer leaves. Otherwise
    /// it drops hot and recomputes the owner's hot state using the owner's pressed flag.
    /// </summary>
    public override void OnMouseLeave(EventArgs e)
    {
        if (!this.splitButton.Focused)
        {
            base.IsHot = false;
            this.splitButton.SetHotState(this.splitButton.pressed);
        }
    }
    public override void OnMouseDown(MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Left && this.CanInteract())
        {
            this.isMouseDown = true;
            base.IsPressed = true;
        }
    }
    /// <summary>
    /// While the button is held down, the pressed look follows whether the pointer is over this
    /// half, so dragging off and back toggles it.
    /// </summary>
    public override void OnMouseMove(MouseEventArgs e)
    {
        if (this.isMouseDown)
        {
            base.IsPressed = InputUtil.IsElementHot(this);
        }
    }
    /// <summary>
    /// Releasing over the half counts as a click: the owner's HandleClick(true) runs, then
    /// Activate. Releasing anywhere else only clears the pressed state.
    /// </summary>
    public override void OnMouseUp(MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Left && this.isMouseDown)
        {
            this.isMouseDown = false;
            if (InputUtil.IsElementHot(this))
            {
                this.splitButton.HandleClick(true);
                this.Activate();
            }
            base.IsPressed = false;
        }
    }
    /// <summary>
    /// Clicks the owner only when this half can interact and one of three holds:
    /// DelayDynamicStyling is on, the owner does not require focus, or the owner already has focus.
    /// Pressed is cleared first. Outside DelayDynamicStyling mode, hot is cleared before the click
    /// and restored afterwards from focus or pointer position, unless the click disposed the
    /// component.
    /// </summary>
    protected override void Activate()
    {
        if (this.CanInteract())
        {
            if (this.splitButton.DelayDynamicStyling || !this.splitButton.RequireFocus || this.splitButton.Focused)
            {
                base.IsPressed = false;
                if (!this.splitButton.DelayDynamicStyling)
                {
                    base.IsHot = false;
                }
                this.splitButton.OnClick();
                if (!this.splitButton.DelayDynamicStyling && !this.splitButton.InputComponent.IsDisposed)
                {
                    base.IsHot = this.splitButton.Focused || InputUtil.IsElementHot(this);
                }
            }
        }
    }
    /// <summary>
    /// Forwards this half's state changes to the owner. Pressed is copied when IsPressed differs
    /// from bit 1024 of flags, and hot is copied when IsHot differs from bit 512. Nothing is
    /// forwarded while splitButton is still null.
    /// </summary>
    protected override void OnStateChanged(Element.ElementFlags flags)
    {
        base.OnStateChanged(flags);
        if (this.splitButton != null)
        {
            if (base.IsPressed ^ ((int)flags & 1024) == 1024)
            {
                this.splitButton.IsPressed = base.IsPressed;
                this.splitButton.UpdateVisualState();
            }
            if (base.IsHot ^ ((int)flags & 512) == 512)
            {
                this.splitButton.IsHot = base.IsHot;
                this.splitButton.Refresh();
            }
        }
    }
}
