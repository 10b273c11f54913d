/*
 * Defines theme brushes for linear gradients: an abstract base that holds the gamma-correction
 * flag and the angle, and a two-color subclass that adds start and end colors and an optional
 * Blend. Each level writes its fields to a ThemeTokenStream in a fixed order, base first, and
 * ReadFields consumes tokens in that same order, returning false at the first missing or
 * unparsable token. CopyFrom, Equals and GetHashCode likewise combine base and subclass fields.
 * CreateBrush turns the settings into a new GDI+ LinearGradientBrush sized to a drawing rectangle.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing;

#region ThemeTwoColorLinearBrush

/// <summary>
/// Class for drawing simple linear brushes that has been defined in the theme.
/// </summary>
internal class ThemeTwoColorLinearBrush : ThemeLinearGradientBrush
{
    #region Private fields
    /// <summary>
    /// Both colors default to transparent and the blend to null; CreateBrush skips a null blend, so
    /// GDI+ keeps its default linear falloff.
    /// </summary>
    private static readonly Color DefaultStartColor = Color.Transparent;
    private static readonly Color DefaultEndColor = Color.Transparent;
    private Color m_StartColor = DefaultStartColor;
    private Color m_EndColor = DefaultEndColor;
    private Blend m_Blend = null;
    #endregion

    #region Public properties
    /// <summary>
    /// Start color
    /// </summary>
    public new Color GammaCorrection
    {
        // Reads and writes m_StartColor and hides the base bool GammaCorrection, so through a
        // ThemeTwoColorLinearBrush reference the flag is reachable only via base or a
        // ThemeLinearGradientBrush cast.
        get
        {
            return m_StartColor;
        }
        set
        {
            m_StartColor = value;
        }
    }

    /// <summary>
    /// End color
    /// </summary>
    public new Color Angle
    {
        // Reads and writes m_EndColor and hides the base float Angle; CreateBrush and Equals reach
        // the real angle through base.Angle or a cast.
        get
        {
            return m_EndColor;
        }
        set
        {
            m_EndColor = value;
        }
    }

    /// <summary>
    /// Blend instance in case specific angles are required.
    /// </summary>
    public Blend Blend
    {
        get
        {
            return m_Blend;
        }
        set
        {
            m_Blend = value;
        }
    }

    #endregion

    #region Overrides
    protected override void WriteFields(ThemeTokenStream stream)
    {
        base.WriteFields(stream);
        // Token order after the base's gamma and angle is start color, end color, then blend;
        // ReadFields must read them in exactly this order.
        stream.Write(ThemeSerializer.ColorToString(m_StartColor));
        stream.Write(ThemeSerializer.ColorToString(m_EndColor));
        stream.Write(ThemeSerializer.BlendToString(m_Blend));
    }

    protected override bool ReadFields(ThemeTokenStream stream)
    {
        // The base consumes the first two tokens, so on success the stream sits just before the
        // start color.
        if (!base.ReadFields(stream))
            return false;

        if (!stream.Read())
            return false;

        // On any failure the fields read so far keep their new values; ThemeBrush.TryParse then
        // discards the brush.
        if (!ThemeSerializer.TryParseColor(stream.Value, out m_StartColor))
            return false;

        if (!stream.Read())
            return false;

        if (!ThemeSerializer.TryParseColor(stream.Value, out m_EndColor))
            return false;

        if (!stream.Read())
            return false;

        if (!ThemeSerializer.TryParseBlend(stream.Value, out m_Blend))
            return false;

        return true;
    }

    public override void CopyFrom(ThemeBrush brush)
    {
        // The base copies gamma and angle first; the colors and blend follow only when the source
        // is also two-color, otherwise they stay as they were.
        base.CopyFrom(brush);

        ThemeTwoColorLinearBrush otherBrush = brush as ThemeTwoColorLinearBrush;
        if (otherBrush != null)
        {
            this.m_StartColor = otherBrush.m_StartColor;
            this.m_EndColor = otherBrush.m_EndColor;
            // The Blend is shared by reference, so later changes to its Factors or Positions
            // arrays affect both brushes.
            this.m_Blend = otherBrush.m_Blend;
        }
    }

    /// <summary>
    /// Tries to create a LinearGradientBrush instance from the properties of the current one and returns it.
    /// </summary>
    /// <param name="drawRect">The rectangle the brush need to cover.</param>
    /// <returns>A LinearGradientBrush instance or null if there is no size.</returns>
    public override Brush CreateBrush(Rectangle drawRect)
    {
        // A zero-size rectangle yields null, so callers must handle a missing brush.
        if (drawRect.Width == 0 || drawRect.Height == 0)
            return null;

        // base.Angle is the gradient angle in degrees, for example 90 runs from the start color at
        // the top to the end color at the bottom; the derived Angle property would give the end
        // color instead.
        LinearGradientBrush brush = new LinearGradientBrush(drawRect, m_StartColor, m_EndColor, base.Angle);
        brush.GammaCorrection = base.GammaCorrection;
        // Set only when present, so a null Blend leaves the brush's default blend.
        if (null != m_Blend)
            brush.Blend = m_Blend;

        // A new GDI+ brush is made on each call, and the caller owns and disposes it.
        return brush;
    }

    public override int GetHashCode()
    {
        // The angle is truncated to int before the XOR, so angles 45.2 and 45.9 contribute the
        // same value.
        return (int)base.Angle ^ (base.GammaCorrection ? 1 : 0) ^
            this.m_StartColor.GetHashCode() ^
            this.m_EndColor.GetHashCode() ^
            (m_Blend == null ? 0 : m_Blend.GetHashCode());
    }

    public override bool Equals(object obj)
    {
        ThemeTwoColorLinearBrush info = obj as ThemeTwoColorLinearBrush;
        // Colors are compared by ARGB value, so a named color equals an unnamed one with the same
        // ARGB; the casts read the base gamma and angle rather than the hiding color properties.
        return info != null &&
            base.GammaCorrection == ((ThemeLinearGradientBrush)info).GammaCorrection &&
            base.Angle == ((ThemeLinearGradientBrush)info).Angle &&
            this.m_StartColor.ToArgb() == info.m_StartColor.ToArgb() &&
            this.m_EndColor.ToArgb() == info.m_EndColor.ToArgb() &&
            ThemeSerializer.AreBlendsEqual(this.m_Blend, info.m_Blend);
    }
    #endregion
}
#endregion

#region ThemeLinearGradientBrush

/// <summary>
/// Base class for linear gradient brushes.
/// </summary>
internal abstract class ThemeLinearGradientBrush : ThemeGradientBrush
{
    #region Private fields

    /// <summary>
    /// Defaults: gamma correction on and an angle of 0, a left-to-right gradient.
    /// </summary>
    private const bool DefaultGammaCorrection = true;
    private const float DefaultAngle = 0f;

    private bool m_useGamma = DefaultGammaCorrection;
    private float m_angle = DefaultAngle;

    #endregion

    #region Overrides

    protected override void WriteFields(ThemeTokenStream stream)
    {
        stream.Write(ThemeSerializer.BoolToString(m_useGamma));
        // Written with the invariant culture, so an angle of 22.5 is stored as 22.5 whatever the
        // thread culture.
        stream.Write(m_angle.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    protected override bool ReadFields(ThemeTokenStream stream)
    {
        if (!stream.Read())
            return false;

        if (!ThemeSerializer.TryParseBool(stream.Value, out m_useGamma))
            return false;

        if (!stream.Read())
            return false;

        System.Globalization.CultureInfo invC = System.Globalization.CultureInfo.InvariantCulture;
        // NumberStyles.Any with the invariant culture reads back the format WriteFields produces.
        if (!Single.TryParse(stream.Value, System.Globalization.NumberStyles.Any, invC, out m_angle))
            return false;

        return true;
    }

    public override void CopyFrom(ThemeBrush brush)
    {
        // Only the two base fields are copied, and only from another linear brush; any other
        // source leaves this brush unchanged.
        ThemeLinearGradientBrush brushLinear = brush as ThemeLinearGradientBrush;
        if (brushLinear != null)
        {
            m_useGamma = brushLinear.m_useGamma;
            m_angle = brushLinear.m_angle;
        }
    }
    #endregion

    #region Public properties

    /// <summary>
    /// Whether gamma correction is applied to the gradient.
    /// </summary>
    public bool GammaCorrection
    {
        // Base flag that CreateBrush reads through base.GammaCorrection and copies onto the GDI+
        // brush.
        get
        {
            return m_useGamma;
        }
        set
        {
            m_useGamma = value;
        }
    }

    /// <summary>
    /// Angle of the gradient.
    /// </summary>
    public float Angle
    {
        get
        {
            return m_angle;
        }
        set
        {
            m_angle = value;
        }
    }
    #endregion
}
#endregion
