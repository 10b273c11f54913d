using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using C1.Framework;

/// <summary>
/// Holds one set of styles. Each style is built on first access, and the same instance is returned
/// afterwards.
/// </summary>
internal class ThemeStyles
{
    private static ThemeStyles _instance;

    // Methods
    protected ThemeStyles()
    {
    }

    public static ThemeStyles Instance
    {
        get
        {
            // Created on first access.
            if (_instance == null) return _instance = new ThemeStyles(); return _instance;
        }
    }

    private StateStyle _default;
    private StateStyle _flat;
    private StateStyle _button;
    private StateStyle _selected;
    private StateStyle _menu;
    private StateStyle _plain;

    // Properties
    public StateStyle Default
    {
        get
        {
            if (this._default == null)
            {
                // Argument order: background, border, fore colour, padding, margins, then the
                // hover, pressed, hover-pressed and disabled substyles.
                this._default = new StateStyle(GetBackgroundBrushProvider(Color.FromArgb(240, 240, 240)), Color.FromArgb(100, 100, 100), Color.FromArgb(0, 0, 0), 0, 0, null, null, null, null);
            }
            return this._default;
        }
    }

    public StateStyle Flat
    {
        get
        {
            if (this._flat == null)
            {
                // No brush, so BackColor reads Transparent. Padding 3 is the only difference from
                // Plain.
                this._flat = new StateStyle(null, Color.FromArgb(100, 100, 100), Color.FromArgb(0, 0, 0), 3, 0, null, null, null, null);
            }
            return this._flat;
        }
    }

    public StateStyle Button
    {
        get
        {
            if (this._button == null)
            {
                // Hover state: white background with a near-black border.
                StateStyle popupTheme = new StateStyle(GetBackgroundBrushProvider(Color.FromArgb(255, 255, 255)), Color.FromArgb(23, 23, 23), Color.FromArgb(0, 0, 0), 0, 0, null, null, null, null);
                // Pressed and hover-pressed use the same colours but are separate instances.
                StateStyle popupTheme2 = new StateStyle(GetBackgroundBrushProvider(Color.FromArgb(255, 255, 255)), Color.FromArgb(0, 120, 215), Color.FromArgb(0, 0, 0), 0, 0, null, null, null, null);
                StateStyle popupTheme3 = new StateStyle(GetBackgroundBrushProvider(Color.FromArgb(255, 255, 255)), Color.FromArgb(0, 120, 215), Color.FromArgb(0, 0, 0), 0, 0, null, null, null, null);
                // Disabled state: grey background, black border and a very light fore colour.
                StateStyle popupTheme4 = new StateStyle(GetBackgroundBrushProvider(Color.FromArgb(240, 240, 240)), Color.FromArgb(0, 0, 0), Color.FromArgb(244, 247, 252), 0, 0, null, null, null, null);
                this._button = new StateStyle(GetBackgroundBrushProvider(Color.FromArgb(255, 255, 255)), Color.FromArgb(122, 122, 122), Color.FromArgb(0, 0, 0), 0, 0, popupTheme, popupTheme2, popupTheme3, popupTheme4);
            }
            return this._button;
        }
    }

    public StateStyle Selected
    {
        get
        {
            if (this._selected == null)
            {
                // Taken from SystemColors rather than fixed ARGB values.
                this._selected = new StateStyle(GetBackgroundBrushProvider(SystemColors.Highlight), SystemColors.WindowFrame, SystemColors.HighlightText, 0, 0, null, null, null, null);
            }
            return this._selected;
        }
    }

    public StateStyle Menu
    {
        get
        {
            if (this._menu == null)
            {
                StateStyle popupTheme = new StateStyle(GetBackgroundBrushProvider(Color.FromArgb(229, 241, 251)), Color.FromArgb(0, 120, 215), Color.FromArgb(0, 0, 0), 0, 0, null, null, null, null);
                StateStyle popupTheme2 = new StateStyle(GetBackgroundBrushProvider(Color.FromArgb(225, 225, 225)), Color.FromArgb(0, 120, 215), Color.FromArgb(0, 0, 0), 0, 0, null, null, null, null);
                StateStyle popupTheme3 = new StateStyle(GetBackgroundBrushProvider(Color.FromArgb(204, 228, 247)), Color.FromArgb(0, 84, 153), Color.FromArgb(0, 0, 0), 0, 0, null, null, null, null);
                // Menu defines hover, pressed and hover-pressed states, but no disabled state.
                this._menu = new StateStyle(GetBackgroundBrushProvider(Color.FromArgb(225, 225, 225)), Color.FromArgb(100, 100, 100), Color.FromArgb(0, 0, 0), 0, 0, popupTheme, popupTheme2, popupTheme3, null);
            }
            return this._menu;
        }
    }

    public StateStyle Plain
    {
        get
        {
            if (this._plain == null)
            {
                this._plain = new StateStyle(null, Color.FromArgb(100, 100, 100), Color.FromArgb(0, 0, 0), 0, 0, null, null, null, null);
            }
            return this._plain;
        }
    }

    /// <summary>
    /// Returns a new provider per call, so no two styles share one provider object.
    /// </summary>
    static BackgroundBrushProvider GetBackgroundBrushProvider(Color color)
    {
        return new BackgroundBrushProvider()
        {
            BackColor = color
        };
    }
}

// POCO to describe a style
internal class StateStyle
{
    #region ** fields

    private BackgroundBrushProvider _mixedBrushes;
    private Color _borderColor;
    private Color _foreColor;
    private int _padding;
    private int _margins;
    private StateStyle _hover;
    private StateStyle _pressed;
    private StateStyle _hoverPressed;
    private StateStyle _disabled;

    #endregion ** fields

    #region ** ctors

    /// <summary>
    /// Instantiates a new instance of the <see cref="StateStyle"/> class.
    /// </summary>
    /// <param name="mixedBrushes">
    /// The general <see cref="BackgroundBrushProvider"/> of the style.
    /// </param>
    /// <param name="borderColor">
    /// The border colour of the style.
    /// </param>
    /// <param name="foreColor">
    /// The foreground colour of the style. Usually used for text.
    /// </param>
    /// <param name="padding">
    /// The padding of the style.
    /// </param>
    /// <param name="margins">
    /// The margin of the style.
    /// </param>
    /// <param name="hover">
    /// The style to be applied when the mouse hovers.
    /// </param>
    /// <param name="pressed">
    /// The style to be applied when the mouse is captured.
    /// </param>
    /// <param name="hoverPressed">
    /// The style to be applied when the mouse hovers the control, which has the mouse captured.
    /// </param>
    /// <param name="disabled">
    /// The style to be applied when the control is disabled.
    /// </param>
    public StateStyle(BackgroundBrushProvider mixedBrushes, Color borderColor, Color foreColor, int padding, int margins, StateStyle hover = null, StateStyle pressed = null, StateStyle hoverPressed = null, StateStyle disabled = null)
    {
        // The provider is stored as given; copies are made only when it is read.
        this.Brush = mixedBrushes;
        this._borderColor = borderColor;
        this._foreColor = foreColor;
        this._padding = padding;
        this._margins = margins;
        this._hover = hover;
        this._pressed = pressed;
        this._hoverPressed = hoverPressed;
        this._disabled = disabled;
    }
    #endregion ** ctors

    #region ** properties
    /// <summary>
    /// Gets or sets the general brush provider.
    /// It is cloned upon getting.
    /// </summary>
    public BackgroundBrushProvider Brush
    {
        get
        {
            // Each read returns a fresh clone, so changing the returned provider leaves this style
            // unchanged.
            return (this._mixedBrushes != null) ? this._mixedBrushes.Clone() : null;
        }
        set
        {
            this._mixedBrushes = value;
        }
    }

    /// <summary>
    /// Gets the background color from the underlying <see cref="BackgroundBrushProvider"/>.
    /// </summary>
    public Color BackColor
    {
        get
        {
            // Goes through Brush, so each call clones the provider. Returns Transparent when the
            // style has no brush.
            return (this.Brush != null) ? this.Brush.BackColor : Color.Transparent;
        }
    }

    /// <summary>
    /// Gets the border colour.
    /// </summary>
    public Color BorderColor
    {
        get
        {
            return this._borderColor;
        }
        private set
        {
            this._borderColor = value;
        }
    }

    /// <summary>
    /// Gets the fore colour.
    /// </summary>
    public Color ForeColor
    {
        get
        {
            return this._foreColor;
        }
        private set
        {
            this._foreColor = value;
        }
    }

    /// <summary>
    /// Gets the padding.
    /// </summary>
    public int Padding
    {
        get
        {
            return this._padding;
        }
        private set
        {
            this._padding = value;
        }
    }

    /// <summary>
    /// Gets the margin.
    /// </summary>
    public int Margins
    {
        get
        {
            return this._margins;
        }
        private set
        {
            this._margins = value;
        }
    }

    /// <summary>
    /// Gets the hover style.
    /// </summary>
    public StateStyle HotStyle
    {
        get
        {
            return this._hover;
        }
        private set
        {
            this._hover = value;
        }
    }

    /// <summary>
    /// Gets the pressed style.
    /// </summary>
    public StateStyle PressedStyle
    {
        get
        {
            return this._pressed;
        }
        private set
        {
            this._pressed = value;
        }
    }

    /// <summary>
    /// Gets the hover pressed style.
    /// </summary>
    public StateStyle HotPressedStyle
    {
        get
        {
            return this._hoverPressed;
        }
        private set
        {
            this._hoverPressed = value;
        }
    }

    /// <summary>
    /// Gets the disabled style.
    /// </summary>
    public StateStyle DisabledStyle
    {
        get
        {
            return this._disabled;
        }
        private set
        {
            this._disabled = value;
        }
    }


    #endregion ** properties

    #region ** public methods
    /// <summary>
    /// Applies the colors to given style.
    /// </summary>
    /// <param name="style">
    /// The style for the colors to be applied to.
    /// </param>
    /// <param name="hover">
    /// Value indicating whether to apply the colors to the <see cref="Style.Hot"/> property.
    /// </param>
    /// <param name="pressed">
    /// Value indicating whether to apply the colors to the <see cref="Style.Pressed"/> property.
    /// </param>
    /// <param name="hoverPressed">
    /// Value indicating whether to apply the colors to the <see cref="Style.HotPressed"/> property.
    /// </param>
    /// <param name="disabled">
    /// Value indicating whether to apply the colors to the <see cref="Style.Disabled"/> property.
    /// </param>
    public void ApplyTo(C1.Framework.Style style, bool hover = false, bool pressed = false, bool hoverPressed = false, bool disabled = false)
    {
        // The target's own colours, padding and margins are always overwritten. Only the state
        // substyles below are optional.
        StateStyle.CopyBrush(style, this.Brush);

        style.BorderColor = this._borderColor;
        style.ForeColor = this._foreColor;
        style.Padding = (Thickness)this._padding;
        style.Margins = (Thickness)this._margins;

        // A state is applied only when its flag is set and this style defines it. A missing target
        // substyle is created. The recursive calls use the default flags, so only one level of
        // states is copied.
        if (hover && this.HotStyle != null)
        {
            if (style.Hot == null) style.Hot = new C1.Framework.Style();
            this.HotStyle.ApplyTo(style.Hot);
        }
        if (pressed && this.PressedStyle != null)
        {
            if (style.Pressed == null) style.Pressed = new C1.Framework.Style();
            this.PressedStyle.ApplyTo(style.Pressed);
        }
        if (hoverPressed && this.HotPressedStyle != null)
        {
            if (style.HotPressed == null) style.HotPressed = new C1.Framework.Style();
            this.HotPressedStyle.ApplyTo(style.HotPressed);
        }
        if (disabled && this.DisabledStyle != null)
        {
            if (style.Disabled == null) style.Disabled = new C1.Framework.Style();
            this.DisabledStyle.ApplyTo(style.Disabled);
        }
    }

    #endregion ** public methods

    #region ** non-public methods
    /// <summary>
    /// Applies the colors to the given brush.
    /// </summary>
    /// <param name="style">
    /// The brush to apply the colors to.
    /// </param>
    /// <param name="brush">
    /// The color source.
    /// </param>
    public static void CopyBrush(C1.Framework.Style style, BackgroundBrushProvider brush)
    {
        // A null style is ignored. With a null brush only BackColor becomes Transparent, and any
        // gradient or brush settings already on the style stay.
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
                style.BackColor = Color.Transparent;
            }
        }
    }
    #endregion ** non-public methods
}
