/// <summary>
/// Describes one visual state of a header: background brush, border and fore colors, padding and
/// margin, plus optional hot, pressed, hot-pressed and disabled sub-states. Values are fixed at
/// construction except the brush, which also has a public setter. ApplyToStyle copies the values
/// onto a framework Style. When a flag is set and the matching sub-state exists, it then recurses
/// into that Style's Hot, Pressed, HotPressed or Disabled style, creating it if missing. ApplyBrush
/// is the shared step that moves brush settings onto a Style.
/// </summary>
internal class HeaderStateStyle
{
    private C1.Framework.BackgroundBrushProvider backgroundBrush;

    private System.Drawing.Color borderColor;

    private System.Drawing.Color foreColor;

    private int padding;

    private int margin;

    private HeaderStateStyle hotState;

    private HeaderStateStyle pressedState;

    private HeaderStateStyle hotPressedState;

    private HeaderStateStyle disabledState;

    public HeaderStateStyle(C1.Framework.BackgroundBrushProvider backgroundBrush, System.Drawing.Color borderColor, System.Drawing.Color foreColor, int padding, int margin, HeaderStateStyle hotState = null, HeaderStateStyle pressedState = null, HeaderStateStyle hotPressedState = null, HeaderStateStyle disabledState = null)
    {
        this.BackgroundBrush = backgroundBrush;
        this.BorderColor = borderColor;
        this.ForeColor = foreColor;
        this.Padding = padding;
        this.Margin = margin;
        this.HotState = hotState;
        this.PressedState = pressedState;
        this.HotPressedState = hotPressedState;
        this.DisabledState = disabledState;
    }

    public C1.Framework.BackgroundBrushProvider BackgroundBrush
    {
        get
        {
            if (this.backgroundBrush != null)
            {
                // Returns a new clone on each read, so a caller that changes the returned brush
                // does not alter the stored one; each read also allocates.
                return this.backgroundBrush.Clone();
            }

            return null;
        }

        set
        {
            this.backgroundBrush = value;
        }
    }

    public System.Drawing.Color BackColor
    {
        get
        {
            // Reads BackgroundBrush twice, cloning each time. A null brush yields Transparent, as
            // with ColorSchemes.Plain and Outline.
            if (this.BackgroundBrush == null)
            {
                return System.Drawing.Color.Transparent;
            }

            return this.BackgroundBrush.BackColor;
        }
    }

    public System.Drawing.Color BorderColor
    {
        get
        {
            return this.borderColor;
        }

        private set
        {
            this.borderColor = value;
        }
    }

    public System.Drawing.Color ForeColor
    {
        get
        {
            return this.foreColor;
        }

        private set
        {
            this.foreColor = value;
        }
    }

    public int Padding
    {
        get
        {
            return this.padding;
        }

        private set
        {
            this.padding = value;
        }
    }

    public int Margin
    {
        get
        {
            return this.margin;
        }

        private set
        {
            this.margin = value;
        }
    }

    public HeaderStateStyle HotState
    {
        get
        {
            return this.hotState;
        }

        private set
        {
            this.hotState = value;
        }
    }

    public HeaderStateStyle PressedState
    {
        get
        {
            return this.pressedState;
        }

        private set
        {
            this.pressedState = value;
        }
    }

    public HeaderStateStyle HotPressedState
    {
        get
        {
            return this.hotPressedState;
        }

        private set
        {
            this.hotPressedState = value;
        }
    }

    public HeaderStateStyle DisabledState
    {
        get
        {
            return this.disabledState;
        }

        private set
        {
            this.disabledState = value;
        }
    }

    public void ApplyToStyle(C1.Framework.Style style, bool applyHot = false, bool applyPressed = false, bool applyHotPressed = false, bool applyDisabled = false)
    {
        // Receives a fresh clone from BackgroundBrush, so the style is filled from a copy.
        ApplyBrush(style, this.BackgroundBrush);
        style.BorderColor = this.BorderColor;
        style.ForeColor = this.ForeColor;
        style.Padding = this.Padding;
        style.Margins = this.Margin;
        // A set flag with a null sub-state does nothing, so the target keeps whatever Hot style it
        // already had.
        if (applyHot && this.HotState != null)
        {
            if (style.Hot == null)
            {
                style.Hot = new C1.Framework.Style();
            }

            // The recursive call uses the default flags, so a sub-state's own sub-states are never
            // copied and only one level of nesting takes effect.
            this.HotState.ApplyToStyle(style.Hot);
        }

        if (applyPressed && this.PressedState != null)
        {
            if (style.Pressed == null)
            {
                style.Pressed = new C1.Framework.Style();
            }

            this.PressedState.ApplyToStyle(style.Pressed);
        }

        if (applyHotPressed && this.HotPressedState != null)
        {
            if (style.HotPressed == null)
            {
                style.HotPressed = new C1.Framework.Style();
            }

            this.HotPressedState.ApplyToStyle(style.HotPressed);
        }

        if (applyDisabled && this.DisabledState != null)
        {
            if (style.Disabled == null)
            {
                style.Disabled = new C1.Framework.Style();
            }

            this.DisabledState.ApplyToStyle(style.Disabled);
        }
    }

    public static void ApplyBrush(C1.Framework.Style style, C1.Framework.BackgroundBrushProvider brush)
    {
        // A null style is ignored without error.
        if (style != null)
        {
            if (brush != null)
            {
                style.BackColor = brush.BackColor;
                style.GradientBlend = brush.Blend;
                style.BackBrush = brush.Brush;
                style.GradientCenter = brush.Center;
                style.GammaCorrection = brush.GammaCorrection;
                style.BackColor2 = brush.GradientColor;
                style.GradientMode = brush.GradientMode;
                style.GradientInterpolationColors = brush.InterpolationColors;
            }
            else
            {
                // Without a brush only BackColor is reset. Gradient, blend and brush settings
                // already on the style stay as they were.
                style.BackColor = System.Drawing.Color.Transparent;
            }
        }
    }
}
