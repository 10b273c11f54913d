/// <summary>
/// Supplies a set of shared header appearances through one lazily created object reached by
/// Instance. Each property builds its HeaderStateStyle on first read and caches it, so every later
/// read returns that same object. Active and Hovered also nest hot, pressed and hot-pressed
/// sub-states, and Active adds a disabled one; HeaderStateStyle.ApplyToStyle copies these only when
/// its matching flags are set. Plain and Outline carry no brush, so their BackColor reads as
/// Transparent, and Plain alone has a padding of 3.
/// </summary>
internal class ColorSchemes
{
    private HeaderStateStyle normal;

    private HeaderStateStyle plain;

    private HeaderStateStyle active;

    private HeaderStateStyle highlighted;

    private HeaderStateStyle hovered;

    private HeaderStateStyle outline;

    /// <summary>
    /// Null until the first read of Instance, then reused by every later read.
    /// </summary>
    private static ColorSchemes instance;

    /// <summary>
    /// Protected, so outside code reaches the shared object through Instance rather than by
    /// construction, while subclasses can still construct.
    /// </summary>
    protected ColorSchemes()
    {
    }

    public static ColorSchemes Instance
    {
        get
        {
            return instance ?? (instance = new ColorSchemes());
        }
    }

    public HeaderStateStyle Normal
    {
        get
        {
            if (this.normal == null)
            {
                this.normal = new HeaderStateStyle(CreateBrush(System.Drawing.Color.FromArgb(240, 240, 240)), System.Drawing.Color.FromArgb(100, 100, 100), System.Drawing.Color.FromArgb(0, 0, 0), 0, 0);
            }

            return this.normal;
        }
    }

    public HeaderStateStyle Plain
    {
        get
        {
            if (this.plain == null)
            {
                this.plain = new HeaderStateStyle(null, System.Drawing.Color.FromArgb(100, 100, 100), System.Drawing.Color.FromArgb(0, 0, 0), 3, 0);
            }

            return this.plain;
        }
    }

    public HeaderStateStyle Active
    {
        get
        {
            if (this.active == null)
            {
                // Hot gets a near-black border, while pressed and hot-pressed share one border
                // color. All three keep the white background of the base state.
                HeaderStateStyle hot = new HeaderStateStyle(CreateBrush(System.Drawing.Color.FromArgb(255, 255, 255)), System.Drawing.Color.FromArgb(23, 23, 23), System.Drawing.Color.FromArgb(0, 0, 0), 0, 0);
                HeaderStateStyle pressed = new HeaderStateStyle(CreateBrush(System.Drawing.Color.FromArgb(255, 255, 255)), System.Drawing.Color.FromArgb(0, 120, 215), System.Drawing.Color.FromArgb(0, 0, 0), 0, 0);
                HeaderStateStyle hotPressed = new HeaderStateStyle(CreateBrush(System.Drawing.Color.FromArgb(255, 255, 255)), System.Drawing.Color.FromArgb(0, 120, 215), System.Drawing.Color.FromArgb(0, 0, 0), 0, 0);
                // The disabled sub-state has a black border and a very light fore color on a light
                // gray background, the reverse of the dark text used elsewhere.
                HeaderStateStyle disabled = new HeaderStateStyle(CreateBrush(System.Drawing.Color.FromArgb(240, 240, 240)), System.Drawing.Color.FromArgb(0, 0, 0), System.Drawing.Color.FromArgb(244, 247, 252), 0, 0);
                this.active = new HeaderStateStyle(CreateBrush(System.Drawing.Color.FromArgb(255, 255, 255)), System.Drawing.Color.FromArgb(122, 122, 122), System.Drawing.Color.FromArgb(0, 0, 0), 0, 0, hot, pressed, hotPressed, disabled);
            }

            return this.active;
        }
    }

    public HeaderStateStyle Highlighted
    {
        get
        {
            if (this.highlighted == null)
            {
                // Built from system colors, unlike the other schemes, which use fixed RGB values.
                this.highlighted = new HeaderStateStyle(CreateBrush(System.Drawing.SystemColors.Highlight), System.Drawing.SystemColors.WindowFrame, System.Drawing.SystemColors.HighlightText, 0, 0);
            }

            return this.highlighted;
        }
    }

    public HeaderStateStyle Hovered
    {
        get
        {
            if (this.hovered == null)
            {
                HeaderStateStyle hot = new HeaderStateStyle(CreateBrush(System.Drawing.Color.FromArgb(229, 241, 251)), System.Drawing.Color.FromArgb(0, 120, 215), System.Drawing.Color.FromArgb(0, 0, 0), 0, 0);
                HeaderStateStyle pressed = new HeaderStateStyle(CreateBrush(System.Drawing.Color.FromArgb(225, 225, 225)), System.Drawing.Color.FromArgb(0, 120, 215), System.Drawing.Color.FromArgb(0, 0, 0), 0, 0);
                HeaderStateStyle hotPressed = new HeaderStateStyle(CreateBrush(System.Drawing.Color.FromArgb(204, 228, 247)), System.Drawing.Color.FromArgb(0, 84, 153), System.Drawing.Color.FromArgb(0, 0, 0), 0, 0);
                // Hovered has no disabled sub-state, so applying it with applyDisabled leaves the
                // target's Disabled style untouched.
                this.hovered = new HeaderStateStyle(CreateBrush(System.Drawing.Color.FromArgb(225, 225, 225)), System.Drawing.Color.FromArgb(100, 100, 100), System.Drawing.Color.FromArgb(0, 0, 0), 0, 0, hot, pressed, hotPressed);
            }

            return this.hovered;
        }
    }

    public HeaderStateStyle Outline
    {
        get
        {
            if (this.outline == null)
            {
                // Same colors as Plain but without its padding of 3.
                this.outline = new HeaderStateStyle(null, System.Drawing.Color.FromArgb(100, 100, 100), System.Drawing.Color.FromArgb(0, 0, 0), 0, 0);
            }

            return this.outline;
        }
    }

    private static C1.Framework.BackgroundBrushProvider CreateBrush(System.Drawing.Color color)
    {
        // Each call makes a new provider with only BackColor set; its other gradient settings keep
        // the provider's defaults.
        return new C1.Framework.BackgroundBrushProvider() { BackColor = color };
    }
}
