/*
 * Builds a panel of the color picker's drop-down that holds one focusable Apply button, labelled
 * with a localized string, and exposes it through ApplyButton. ApplyStyle copies the drop-down
 * button style from a ColorPickerStyles theme onto that button. It then scales the button's style
 * and each state substyle to the given DPI, and takes its bottom padding from the editor's bottom
 * padding. A nested button type reports itself to accessibility clients as a push button named by
 * its text.
 */
using C1.Framework;
using C1.Framework.Accessibility;
using C1.Win.Input.Pickers.ColorPicker.Styles;
using C1.Win.Input.Pickers.Localization;
using C1.Win.Themes;
using C1.Win.Util;
using System.Windows.Forms;

internal class ColorPickerApplyPanel : C1.Framework.StackPanel, IStyledControl, IStyleable
{
    private readonly C1.Framework.ButtonElement _applyButton;

    public ColorPickerApplyPanel()
    {
       // Far alignment on both axes places the panel at the bottom right of the space it is given.
       this.Style = new C1.Framework.Style()
        {
            VerticalAlignment = Alignment.Far,
            HorizontalAlignment = Alignment.Far
        };

        ColorLabelElement button = new ColorLabelElement(C1.Win.Input.Pickers.Localization.Strings.ColorPicker.Apply, Alignment.Center);
        _applyButton = new PickerCustomButtonElement(new object[] { button });
        // The base style and the Hot, Pressed, HotPressed and Disabled states each get a separate
        // clone of the label's style, so ApplyStyle can fill and scale each one on its own.
        _applyButton.Style = button.Style.Clone();

        _applyButton.Style.Hot = button.Style.Clone();
        _applyButton.Style.Pressed = button.Style.Clone();
        _applyButton.Style.HotPressed = button.Style.Clone();
        _applyButton.Style.Disabled = button.Style.Clone();
        _applyButton.Focusable = true;

        this.Children.Add(this.ApplyButton);
    }

    public C1.Framework.ButtonElement ApplyButton
    {
        get
        {
            return _applyButton;
        }
    }

    /// <summary>
    /// A style that is not ColorPickerStyles is ignored, which leaves the padding and the button
    /// style as they were.
    /// </summary>
    public void ApplyStyle(BaseStyle style, int dpi)
    {
        var colorPickerStyle = style as C1.Win.Input.Pickers.ColorPicker.Styles.ColorPickerStyles;

        if (colorPickerStyle != null)
        {
            Style style_apply = _applyButton.Style;
            this.Style.Padding = new C1.Framework.Thickness(0, 0, 0, colorPickerStyle.DropDown.Editor.Padding.Bottom.ScaleToDPI(dpi));
           
            // Theme values are written into the existing style objects before scaling, so the
            // scaling acts on the new values. Each state substyle is scaled separately because
            // each is a separate object.
            colorPickerStyle.DropDown.Button.ApplyToStyle(style_apply);
            style_apply.ScaleToDPI(dpi);
            style_apply.Hot.ScaleToDPI(dpi);
            style_apply.Pressed.ScaleToDPI(dpi);
            style_apply.HotPressed.ScaleToDPI(dpi);
            style_apply.Disabled.ScaleToDPI(dpi);
        }
    }

    C1.Framework.Style IStyledControl.FrameworkStyle
    {
        get
        {
            return this.Style;
        }
        set
        {
            this.Style = value;
        }
    }

    /// <summary>
    /// Button that builds its accessible object on itself and reports the PushButton role. Its
    /// state combines independent flags; for example, when it is focusable, focused and hovered,
    /// the state is Focusable|Focused|HotTracked. It reports no accessible children, and its
    /// "Click" default action calls OnClick.
    /// </summary>
    private class PickerCustomButtonElement : C1.Framework.ButtonElement, C1.Framework.Accessibility.IAccessibleElement
    {
        public PickerCustomButtonElement(params object[] items) : base(items)
        {
            this.AccessibleObject = new ElementAccessibleObject(this);
        }

        C1.Framework.Element IAccessibleElement.Element
        {
            get
            {
                return this;
            }
        }

        public AccessibleObject AccessibleObject 
        {
            get;
        }

        AccessibleRole IAccessibleElement.Role
        {
            get
            {
                return AccessibleRole.PushButton;
            }
        }

        string IAccessibleElement.Name
        {
            get
            {
                return this.Text ;
            }
        }

        string IAccessibleElement.Value { get; set; }

        AccessibleStates IAccessibleElement.State
        {
            get
            {
                AccessibleStates state = AccessibleStates.None;

                // Focused is only reported when the button is also Focusable.
                if (this.Focusable)
                {
                    state |= AccessibleStates.Focusable;
                    if (this.Focused)
                    {
                        state |= AccessibleStates.Focused;
                    }
                }
                if (this.IsPressed)
                {
                    state |= AccessibleStates.Pressed;
                }
                if (this.IsHot)
                {
                    state |= AccessibleStates.HotTracked;
                }

                return state;
            }
        }

        System.Collections.Generic.List<IAccessibleElement> IAccessibleElement.Children
        {
            get
            {
                return null;
            }
        }

        string IAccessibleElement.DefaultAction
        {
            get
            {
                return "Click";
            }
        }

        void IAccessibleElement.DoDefaultAction()
        {
            this.OnClick();
        }

        void IAccessibleElement.Focus()
        {

            this.Focus();
        }
    }
}
