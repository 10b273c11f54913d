/*
 * Renders an InputButton as an inner button holding an image cell and a text cell, and draws it
 * either as a push button or, once a menu-item type is seen, as a drop-down menu entry. ApplyStyle
 * resolves the display image and picks styles for the current mode; the first time it styles a
 * menu item it rebuilds the layout into a dock panel with a submenu arrow cell and sets
 * DelayDynamicStyling. Many members branch on that flag: the image layout options, focus drawing,
 * dialog results, hot syncing and Space handling differ between the two modes. UpdateStyle chooses
 * border, fill and text colors from the inner button's pressed, toggled, selected, hot and enabled
 * states. Keyboard and focus handlers forward events to the owning InputComponent before acting,
 * so handlers there can mark a key handled and stop the default click.
 */
#region Using directives

using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.InputPanel;

#endregion

#region Internal Classes

internal class InputButtonElement : XInputElement, IButtonImageOptions
{
    #region Constructors

    internal InputButtonElement(InputButton c)
        :
        base(c)
    {
    }

    /// <summary>
    /// Creates the default push-button tree, with the image cell before the text cell inside the
    /// inner button; the text starts empty.
    /// </summary>
    protected override void Initialize()
    {
        base.Initialize();

        HitTestable = true;

        _button = new ButtonInnerElement(this);
        _imagepanel = new RowPanel();
        _imageelement = new ButtonImageElement(this, false);
        _textpanel = new RowPanel();
        _text = new InputTextElement(this);
        _text.Text = String.Empty;

        _button.Children.Add(_imagepanel);
        _button.Children.Add(_textpanel);
        _imagepanel.Children.Add(_imageelement);
        _textpanel.Children.Add(_text);

        Children.Add(_button);
    }

    /// <summary>
    /// Swaps the inner button's children for a dock panel with the image on the left, an arrow cell
    /// on the right and the text filling the rest. A toggled and selected button shows its image
    /// cell pressed, and the element stops taking focus. ApplyStyle calls this once, before setting
    /// DelayDynamicStyling.
    /// </summary>
    private void UpdateDynamicStyling()
    {
        _dockpanel = new DockPanel();
        _arrowpanel = new RowPanel();

        _button.Children.Clear();
        _button.Children.Add(_dockpanel);

        _dockpanel.AddChild(_imagepanel, DockStyle.Left);
        _dockpanel.AddChild(_arrowpanel, DockStyle.Right);
        _dockpanel.AddChild(_textpanel, DockStyle.Fill);

        if (_button.Toggled && _button.Selected)
            _imagepanel.IsPressed = true;

        _button.IsPressed = false;
        Focusable = false;
    }

    #endregion // Constructors

    #region Mixed for all elements (public, internal)

    #region Properties

    #region Size

    /// <summary>
    /// When DelayDynamicStyling is set, the three layout options ignore the stored image settings
    /// and return a not-set size, centered alignment and Scale.
    /// </summary>
    Size IButtonImageOptions.LayoutSize
    {
        get
        {
            if (!DelayDynamicStyling)
                return _PreferredImageSize;

            return InputUtil.NotSetSize;
        }
    }

    #endregion // Size

    #region Image Align

    InputImageAlignment IButtonImageOptions.LayoutAlignment
    {
        get
        {
            if (!DelayDynamicStyling)
                return _ImageAlign;

            return InputImageAlignment.MiddleCenter;
        }
    }

    #endregion // Image Align

    #region Image Scale

    InputImageScaling IButtonImageOptions.LayoutScaling
    {
        get
        {
            if (!DelayDynamicStyling)
                return _ImageScale;

            return InputImageScaling.Scale;
        }
    }

    #endregion // Image Scale

    #endregion // Properties

    #region internals

    internal InputButton InputButton
    {
        get
        {
            return (InputButton)InputComponent;
        }
    }

    internal ButtonInnerElement Inner
    {
        get
        {
            return _button;
        }
    }

    internal RowPanel ImageCell
    {
        get
        {
            return _imagepanel;
        }
    }

    internal string Text
    {
        get
        {
            return _text.Text;
        }
        set
        {
            _text.Text = value;
        }
    }

    internal Image DisplayImage
    {
        get
        {
            return _imageelement.Image;
        }
        set
        {
            _imageelement.Image = value;
        }
    }

    internal Image ThemeImage
    {
        get
        {
            return _imagesmall;
        }
        set
        {
            if (_imagesmall != value)
            {
                _imagesmall = value;
                ReapplyTheme();
            }
        }
    }

    /// <summary>
    /// Index and key are exclusive: a non-negative index clears the key and a non-empty key resets
    /// the index to -1. Each setter here calls ReapplyTheme only when the value actually changes.
    /// </summary>
    internal int ImageIndex
    {
        get
        {
            return _imageautoheight;
        }
        set
        {
            if (value != _imageautoheight)
            {
                if (value >= 0)
                    _imagepath = String.Empty;

                _imageautoheight = value;
                ReapplyTheme();
            }
        }
    }

    internal string ImageKey
    {
        get
        {
            return _imagepath;
        }
        set
        {
            // A key that differs from the current one must not be null, since its Length is read.
            if (value != _imagepath)
            {
                if (value.Length > 0)
                    _imageautoheight = -1;

                _imagepath = value;
                ReapplyTheme();
            }
        }
    }

    internal Size ImageSize
    {
        get
        {
            return _PreferredImageSize;
        }
        set
        {
            if (_PreferredImageSize.Width != value.Width || _PreferredImageSize.Height != value.Height)
            {
                _PreferredImageSize = value;
                ReapplyTheme();
            }
        }
    }

    internal InputImageAlignment ImageAlignment
    {
        get
        {
            return _ImageAlign;
        }
        set
        {
            if (_ImageAlign != value)
            {
                _ImageAlign = value;
                ReapplyTheme();
            }
        }
    }

    internal InputImageScaling ImageScaling
    {
        get
        {
            return _ImageScale;
        }
        set
        {
            if (_ImageScale != value)
            {
                _ImageScale = value;
                ReapplyTheme();
            }
        }
    }

    internal bool Toggled
    {
        get
        {
            return _button.Toggled;
        }
        set
        {
            _button.Toggled = value;
        }
    }

    internal bool Selected
    {
        get
        {
            return _button.Selected;
        }
        set
        {
            _button.Selected = value;
        }
    }

    /// <summary>
    /// Returns -1 when the inner button sizes itself, otherwise its fixed height; the setter always
    /// writes the size to the inner button.
    /// </summary>
    internal override int ElementHeight
    {
        get
        {
            if (!_button.AutoHeight)
                return _button.Height;

            return -1;
        }
        set
        {
            _button.Height = value;
        }
    }

    internal override int ElementWidth
    {
        get
        {
            if (!_button.AutoWidth)
                return _button.Width;

            return -1;
        }
        set
        {
            _button.Width = value;
        }
    }

    internal override Element RootElement
    {
        get
        {
            return _button;
        }
    }

    #endregion // internals

    #endregion // Mixed for all elements

    #region Protected

    /// <summary>
    /// Resolves the named dynamic styles from the inner button's state and returns false for other
    /// names. For ButtonInner and NormalText the order is pressed, then toggled and selected (shown
    /// as pressed while hot), then hot, enabled and disabled. Disabled text colors are used as they
    /// are, while the others go through the StyleResolver's ConvertForeColor.
    /// </summary>
    protected override bool UpdateStyle(DynamicStyle Style, Element Element)
    {
        ButtonInnerElement inner = _button;
        InputStyle inputstyle = ((StyleContext)Style.Owner).InputStyle;
        StyleColorSet colorset = inputstyle.ColorSet;

        switch (Style.Name)
        {
            case "ButtonInner":
                Style.Border = new Thickness(1, 1, 1, 1);
                if (inner.IsPressed)
                {
                    Style.BorderBrush = colorset.GetBrush(StyleColor.ButtonPressedBorder);
                    Style.BackBrushProvider = inputstyle.BrushSet.GetBrushProvider(StyleBrush.ButtonPressed);
                }
                else if (inner.Toggled && inner.Selected)
                {
                    if (inner.IsHot)
                    {
                        Style.BorderBrush = colorset.GetBrush(StyleColor.ButtonPressedBorder);
                        Style.BackBrushProvider = inputstyle.BrushSet.GetBrushProvider(StyleBrush.ButtonPressed);
                    }
                    else
                    {
                        Style.BorderBrush = colorset.GetBrush(this.IsEnabled ? StyleColor.ButtonToggledBorder : StyleColor.ButtonToggledDisabledBorder);
                        Style.BackBrushProvider = inputstyle.BrushSet.GetBrushProvider(StyleBrush.ButtonToggled);
                    }
                }
                else if (inner.IsHot)
                {
                    Style.BorderBrush = colorset.GetBrush(StyleColor.ButtonHotBorder);
                    Style.BackBrushProvider = inputstyle.BrushSet.GetBrushProvider(StyleBrush.ButtonHot);
                }
                else if (this.IsEnabled)
                {
                    Style.BorderBrush = colorset.GetBrush(StyleColor.ButtonBorder);
                    Style.BackBrushProvider = inputstyle.BrushSet.GetBrushProvider(StyleBrush.Button);
                }
                else
                {
                    Style.BorderBrush = colorset.GetBrush(StyleColor.ButtonDisabledBorder);
                    Style.BackBrushProvider = inputstyle.BrushSet.GetBrushProvider(StyleBrush.ButtonDisabled);
                }

                break;
            case "MenuItem":
                if (inner.IsHot)
                    Style.BackBrushProvider = inputstyle.BrushSet.GetBrushProvider(StyleBrush.MenuHot);

                break;
            case "NormalText":
                if (inner.IsPressed)
                {
                    Style.ForeColor = InputComponent.StyleResolver.ConvertForeColor(colorset[StyleColor.ButtonPressedText]);
                }
                else if (inner.Toggled && inner.Selected)
                {
                    if (inner.IsHot)
                        Style.ForeColor = InputComponent.StyleResolver.ConvertForeColor(colorset[StyleColor.ButtonPressedText]);
                    else if (this.IsEnabled)
                        Style.ForeColor = InputComponent.StyleResolver.ConvertForeColor(colorset[StyleColor.ButtonToggledText]);
                    else
                        Style.ForeColor = colorset[StyleColor.ButtonDisabledText];
                }
                else if (inner.IsHot)
                {
                    Style.ForeColor = InputComponent.StyleResolver.ConvertForeColor(colorset[StyleColor.ButtonHotText]);
                }
                else if (this.IsEnabled)
                {
                    Style.ForeColor = InputComponent.StyleResolver.ConvertForeColor(colorset[StyleColor.ButtonText]);
                }
                else
                {
                    Style.ForeColor = colorset[StyleColor.ButtonDisabledText];
                }

                break;
            case "MenuText":
                // Menu text checks disabled first, so a disabled item never shows the hot color.
                if (!this.IsEnabled)
                    Style.ForeColor = colorset[StyleColor.MenuDisabledText];
                else if (inner.IsHot)
                    Style.ForeColor = InputComponent.StyleResolver.ConvertForeColor(colorset[StyleColor.MenuHotText]);
                else
                    Style.ForeColor = InputComponent.StyleResolver.ConvertForeColor(colorset[StyleColor.MenuText]);

                break;

            // A toggled item that is selected or pressed gets a framed check box cell; the check
            // mark glyph is drawn only when there is no image, so an image stands in for the mark.
            case "MenuToggleImageCell":
                if (inner.Toggled)
                {
                    if (inner.Selected || inner.IsPressed)
                    {
                        if (DisplayImage == null)
                            Style.BackImage = inputstyle.GlyphSet.GetColored(StyleGlyph.MenuCheckMark, colorset[StyleColor.MenuCheckMark], false);

                        Style.Border = new Thickness(1);
                        Style.BorderBrush = colorset.GetBrush(StyleColor.MenuCheckBoxBorder);
                        Style.BackBrushProvider = inputstyle.BrushSet.GetBrushProvider(StyleBrush.MenuCheckBox);
                    }
                }

                break;

            default:
                return false;
        }

        return true;
    }

    /// <summary>
    /// In menu mode, unless hot state is suppressed, copies IsHot onto the image cell whenever it
    /// differs from the Hot bit in flags.
    /// </summary>
    protected override void OnStateChanged(Element.ElementFlags flags)
    {
        base.OnStateChanged(flags);

        if (DelayDynamicStyling && !InputComponent.SuppressHotState
            && IsHot ^ ((flags & Element.ElementFlags.Hot) == Element.ElementFlags.Hot))
        {
            _imagepanel.SetFlags(Element.ElementFlags.Hot, IsHot, false);
        }
    }

    #endregion //Protected

    #region Internals

    /// <summary>
    /// Resolves the display image from the theme image, index or key before styling. For a menu
    /// item the image is scaled to the small size, the image cell is 16 by 16 grown by its style,
    /// and the arrow cell is sized to the submenu arrow glyph; otherwise the push-button styles are
    /// used.
    /// </summary>
    internal override void ApplyStyle(StyleContext iss)
    {
        EnsureInnerObjectCreated();
        InputStyle inputstyle = iss.InputStyle;
        DisplayImage = GetImageFromCollections(ThemeImage, ImageIndex, ImageKey);

        StyleResolver fc = InputComponent.StyleResolver;

        if (IsMenuItemType)
        {
            // The layout rebuild runs only once; afterwards DelayDynamicStyling stays set and
            // later calls only restyle.
            if (!DelayDynamicStyling)
            {
                UpdateDynamicStyling();
                DelayDynamicStyling = true;
            }

            DisplayImage = InputUtil.ScaleImageToSmall(DisplayImage);

            Style = iss[XCoreStyles.DropDownItem];
            _button.Style = iss[XMenuStyles.MenuItem];
            _dockpanel.Style = iss[XCoreStyles.SpreadContents];

            _imagepanel.Style = iss[XMenuStyles.MenuToggleImageCell];
            _imagepanel.Size = _imagepanel.Style.Inflate(iss.ConvertToSize(16, 16));

            _textpanel.Style = iss[XMenuStyles.MenuLabelCell];

            _arrowpanel.Style = iss[XMenuStyles.SubmenuArrowCell];
            _arrowpanel.Size = _arrowpanel.Style.Inflate(iss.ConvertToSize(inputstyle.GlyphSet.GetSize(StyleGlyph.SubmenuArrow)));

            _text.Style = fc.CreateStyle(iss[XCoreStyles.MenuText], false);
        }
        else
        {
            Style = fc.CreateElementStyle(this, iss[XCoreStyles.SpreadContents]);
            _button.Style = iss[XElementStyles.ButtonInner];
            _imagepanel.Style = iss[XCoreStyles.ImageCell];
            _textpanel.Style = iss[XCoreStyles.TextCell];
            _text.Style = fc.CreateStyle(iss[XCoreStyles.NormalText], false);
        }

        _imageelement.ApplyStyle(iss);
    }

    /// <summary>
    /// Nothing is drawn in menu mode. Otherwise the theme either draws a focus border around the
    /// whole element or a dotted rectangle inset two pixels inside the inner button, so a 100 by 24
    /// button gets a 96 by 20 rectangle.
    /// </summary>
    internal override void DrawFocusCue(Graphics g, C1InputPanel ip)
    {
        if (!DelayDynamicStyling)
        {
            if (ip.InputStyle.FlagSet[StyleFlag.FocusedBorder])
            {
                DrawFocusBorder(g, ip, ip.GetBounds(this), 2);
            }
            else
            {
                Rectangle r = ip.GetBounds(_button);
                r.Inflate(-2, -2);
                System.Windows.Forms.ControlPaint.DrawFocusRectangle(g, r, Color.Black, Color.White);
            }
        }
    }

    /// <summary>
    /// In menu mode the element's hot state follows the inner button.
    /// </summary>
    internal override void SyncHot()
    {
        if (DelayDynamicStyling)
            IsHot = _button.IsHot;
    }

    /// <summary>
    /// For a push button with a DialogResult, sets that result on the form holding the panel before
    /// the click is raised, which closes a modal dialog shown with ShowDialog. Menu items never set
    /// a dialog result.
    /// </summary>
    internal override void OnClick()
    {
        InputButton button = InputButton;
        if (!DelayDynamicStyling && button.DialogResult != DialogResult.None && button.InputPanel != null)
        {
            Form form = button.InputPanel.FindForm();
            if (form != null)
                form.DialogResult = button.DialogResult;
        }

        base.OnClick();
        button.RaiseClick(true);
    }

    /// <summary>
    /// Matches only a visible, enabled button whose text has the character marked as its mnemonic.
    /// </summary>
    internal override bool IsMnemonicMatch(char charCode)
    {
        return IsVisible && this.IsEnabled && Control.IsMnemonic(charCode, Text);
    }

    /// <summary>
    /// Focuses the button and clicks it; the mnemonic is always reported as handled.
    /// </summary>
    internal override bool ProcessMnemonic(char charCode)
    {
        SetFocus(true);
        _button.PerformClick();
        return true;
    }

    #endregion // Internals

    #region Focus and keyboard

    /// <summary>
    /// A push button looks hot while focused. GotFocus reaches the component unless the host is a
    /// C1InputPanel that suppresses focus events.
    /// </summary>
    public override void OnGotFocus(EventArgs e)
    {
        if (!DelayDynamicStyling)
            _button.IsHot = true;

        base.OnGotFocus(e);

        C1InputPanel panel = HostControl as C1InputPanel;
        if (panel == null || !panel.SuppressFocusEvents)
            InputComponent.RaiseGotFocus();
    }

    /// <summary>
    /// Clears the push-button hot and pressed states so a Space press held when focus leaves does
    /// not stay pressed; LostFocus is raised on both the element and the component without any
    /// suppression check.
    /// </summary>
    public override void OnLostFocus(EventArgs e)
    {
        if (!DelayDynamicStyling)
        {
            _button.IsHot = false;
            _button.IsPressed = false;
        }

        RaiseLostFocus(e);
        InputComponent.RaiseLostFocus();
    }

    /// <summary>
    /// Enter is always kept by the element. Escape, with or without Shift, is kept only while a
    /// push button is held down by Space, so the key-up handler can cancel the press.
    /// </summary>
    public override bool IsInputKey(Keys keyData)
    {
        switch (keyData)
        {
            case Keys.Enter:
                return true;
            case Keys.Escape:
            case Keys.Shift | Keys.Escape:
                if (!DelayDynamicStyling && _button.IsPressed)
                    return true;
                break;
        }

        return base.IsInputKey(keyData);
    }

    /// <summary>
    /// The component sees the key first and can set Handled to stop the default action. Enter
    /// clicks at once. Space, alone or with Shift, clicks at once in menu mode but only shows a
    /// push button pressed, leaving the click to key-up.
    /// </summary>
    public override void OnKeyDown(KeyEventArgs e)
    {
        InputComponent.RaiseKeyDown(e);

        if (!e.Handled)
        {
            if (e.KeyData == Keys.Enter)
            {
                _button.PerformClick();
                e.Handled = true;
                return;
            }

            if (e.KeyCode == Keys.Space)
            {
                if (e.Modifiers == Keys.None || e.Modifiers == Keys.Shift)
                {
                    if (DelayDynamicStyling)
                        _button.PerformClick();
                    else
                        _button.IsPressed = true;

                    e.Handled = true;
                }
            }
        }
    }

    /// <summary>
    /// Finishes a Space press started in OnKeyDown: releasing Space clicks and releases the button,
    /// and Escape releases it without clicking.
    /// </summary>
    public override void OnKeyUp(KeyEventArgs e)
    {
        InputComponent.RaiseKeyUp(e);

        if (!e.Handled && !DelayDynamicStyling && _button.IsPressed)
        {
            if (e.Modifiers == Keys.None || e.Modifiers == Keys.Shift)
            {
                if (e.KeyCode == Keys.Space)
                {
                    _button.PerformClick();
                    _button.IsPressed = false;
                    e.Handled = true;
                    return;
                }

                if (e.KeyCode == Keys.Escape)
                {
                    _button.IsPressed = false;
                    e.Handled = true;
                }
            }
        }
    }

    public override void OnKeyPress(KeyPressEventArgs e)
    {
        InputComponent.RaiseKeyPress(e);
    }

    #endregion // Focus and keyboard

    #region Private

    private ButtonInnerElement _button;
    private RowPanel _imagepanel;
    private ButtonImageElement _imageelement;
    private RowPanel _textpanel;
    private TextElement _text;
    private DockPanel _dockpanel;
    private RowPanel _arrowpanel;
    private Image _imagesmall = null;
    /// <summary>
    /// -1 means no image index is chosen.
    /// </summary>
    private int _imageautoheight = -1;
    /// <summary>
    /// Empty means no image key is chosen.
    /// </summary>
    private string _imagepath = String.Empty;
    /// <summary>
    /// Not-set until ImageSize is assigned.
    /// </summary>
    private Size _PreferredImageSize = InputUtil.NotSetSize;
    private InputImageAlignment _ImageAlign = InputImageAlignment.MiddleCenter;
    private InputImageScaling _ImageScale = InputImageScaling.Scale;

    #endregion // Private
}

#endregion // Internal Classes
