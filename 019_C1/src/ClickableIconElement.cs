/*
 * A themed button that hosts one square icon panel whose border and background follow the button's
 * hot and pressed state. ApplyStyles keeps the theme's image-button style as a
 * ClickableElementStyle. When the framework asks UpdateStyle about the icon panel, it picks that
 * style's entry for the current state and paints the panel with a one-pixel border and a vertical
 * gradient in the entry's fore color. All other elements are passed to the base.
 */
using System.Drawing;
using C1.Framework;
using C1.Win.RulesManager.Styles;
using C1.Win.Themes;

internal class ClickableIconElement : StyledButton
{
    /// <summary>
    /// Border brush that this element creates for the icon panel. It is kept so SetBackGround can
    /// dispose it when it makes a replacement.
    /// </summary>
    private Brush borderBrush;
    private ClickableElementStyle clickableStyle;
    private Element iconPanel;

    public ClickableIconElement() : base(EditorMode.Editable, null)
    {
        // The panel gets DPI-scaled margins of 5 on every side and a DPI-scaled 24 by 24 size.
        this.IconPanel = new Element();
        this.IconPanel.Style = new C1.Framework.Style(this.IconPanel)
        {
            Name = "Icon",
            Margins = DrawingHelpers.DpiScaling.CreateScaledThickness(5, 5, 5, 5)
        };

        this.IconPanel.Size = DrawingHelpers.DpiScaling.CreateScaledSquareSize(24);
        base.Children.Add(IconPanel);
    }

    private void SetBackGround(C1.Framework.DynamicStyle style, StateElementStyle stateElementStyle)
    {
        // Until ApplyStyles has run with a non-null theme there is no state style, and the panel's
        // style is left untouched.
        if (stateElementStyle == null)
        {
            return;
        }

        style.Border = (Thickness)DrawingHelpers.DpiScaling.ScaleInt(1);
        if (borderBrush != null)
        {
            borderBrush.Dispose();
        }

        // The same state fore color is used for the border brush and the base color of the back
        // gradient.
        style.BorderBrush = this.borderBrush = new SolidBrush(stateElementStyle.ForeColor);
        var brushProvider = style.BackBrushProvider as BackgroundBrushProvider;
        // An existing BackgroundBrushProvider is reused, so repeated state changes only recolor
        // it.
        if (brushProvider == null)
        {
            style.BackBrushProvider = brushProvider = new BackgroundBrushProvider();
        }

        brushProvider.GradientMode = C1.Framework.GradientMode.Vertical;
        brushProvider.BackColor = stateElementStyle.ForeColor;
        brushProvider.GradientColor = Color.Transparent;
    }

    private StateElementStyle GetCurrentStateElementStyle()
    {
        if (clickableStyle == null)
        {
            return null;
        }

        // Hot and pressed together choose HotPressed, hot alone Hot, pressed alone Pressed, and
        // neither Default.
        if (this.IsHot)
        {
            if (this.IsPressed)
            {
                return this.clickableStyle.HotPressed;
            }

            return this.clickableStyle.Hot;
        }

        if (this.IsPressed)
        {
            return this.clickableStyle.Pressed;
        }

        return this.clickableStyle.Default;
    }

    public override void ApplyStyles(RulesManagerStyles theme)
    {
        base.ApplyStyles(theme);
        if (theme != null)
        {
            // With a null theme, the previously captured style is kept.
            this.clickableStyle = (ClickableElementStyle)this.CreateThemeStyle(theme);
        }
    }

    protected override bool UpdateStyle(C1.Framework.DynamicStyle style, Element element)
    {
        if (element == IconPanel)
        {
            SetBackGround(style, GetCurrentStateElementStyle());
            // Returning true reports the icon panel's style as handled here.
            return true;
        }
        else
        {
            return base.UpdateStyle(style, element);
        }
    }

    internal Element IconPanel
    {
        get
        {
            return iconPanel;
        }
        private set
        {
            iconPanel = value;
        }
    }
    public override bool IsEnabled
    {
        get
        {
            return base.Enabled;
        }
    }

    protected override BaseC1FrameworkStyle CreateThemeStyle(RulesManagerStyles styles)
    {
        if (styles == null)
        {
            return null;
        }

        return styles.Buttons.ImageButton;
    }
}
