/*
 * Three theme brush kinds that hold gradient colour data. Each one writes its fields to a
 * ThemeTokenStream as text tokens and reads them back in the same order. Each can also copy its
 * fields from another brush of its own type, build a GDI+ brush for a given rectangle, and compare
 * itself to another brush by value. ThemeSerializer supplies the text forms and the equality tests
 * for blends. The linear brush writes its colour blend after the fields of its base class.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

/// <summary>
/// Linear gradient over several colours (a ColorBlend) that has been defined in the theme.
/// </summary>
internal class ThemeMultiColorLinearBrush : ThemeLinearGradientBrush
{
    /// <summary>
    /// Null means no colours: CreateBrush then returns null, the field is written as an empty
    /// token, and two nulls compare as equal.
    /// </summary>
    private ColorBlend m_ColorBlend;

    protected override void WriteFields(ThemeTokenStream stream)
    {
        // The base fields are written first, and ReadFields reads them first, so the token order
        // matches on both sides; swapping the order on either side would misread every field after
        // the base ones.
        base.WriteFields(stream);
        stream.Write(ThemeSerializer.ColorBlendToString(m_ColorBlend));
    }

    protected override bool ReadFields(ThemeTokenStream stream)
    {
        // Stops at the first failure, so a missing or malformed token fails the whole read. The
        // field stays unchanged when its token is missing, and becomes null when the colour blend
        // text fails to parse.
        return base.ReadFields(stream) && stream.Read() && ThemeSerializer.TryParseColorBlend(stream.Value, out m_ColorBlend);
    }

    public override void CopyFrom(ThemeBrush brush)
    {
        base.CopyFrom(brush);
        // A brush of another type leaves this colour blend unchanged; the blend object is shared
        // with the source brush, not cloned.
        if (brush is ThemeMultiColorLinearBrush other)
            m_ColorBlend = other.m_ColorBlend;
    }

    /// <returns>A LinearGradientBrush, or null when there is no size or no colours.</returns>
    public override Brush CreateBrush(Rectangle drawRect)
    {
        // A rectangle with no width or height can't span a gradient, so no brush is built.
        if (drawRect.Width == 0 || drawRect.Height == 0 || m_ColorBlend == null)
            return null;
        // The two end colours are placeholders: InterpolationColors replaces them with the blend's
        // colours and positions.
        return new LinearGradientBrush(drawRect, Color.Empty, Color.Empty, Angle)
        {
            GammaCorrection = GammaCorrection,
            InterpolationColors = m_ColorBlend
        };
    }

    public override int GetHashCode()
    {
        // Angle is truncated, so 45.7 and 45.2 hash alike. For example, angle 45.7 with gamma on
        // and three colours gives 45 ^ 1 ^ 3 = 47. Equal brushes share angle, gamma and colour
        // count, so they always hash alike.
        return (int)Angle ^ (GammaCorrection ? 1 : 0) ^ (m_ColorBlend == null ? 0 : m_ColorBlend.Colors.Length);
    }

    public override bool Equals(object obj)
    {
        // AreColorBlendsEqual compares colours by ARGB value, so a named colour equals an unnamed
        // one with the same channels.
        return obj is ThemeMultiColorLinearBrush other && GammaCorrection == other.GammaCorrection && Angle == other.Angle
            && ThemeSerializer.AreColorBlendsEqual(m_ColorBlend, other.m_ColorBlend);
    }
}

/// <summary>
/// Radial gradient from a centre colour to a surround colour over the drawing ellipse.
/// </summary>
internal class ThemeTwoColorRadialBrush : ThemeGradientBrush
{
    private Color m_CenterColor = Color.Transparent;
    private Color m_SurroundColor = Color.Transparent;
    private Blend m_Blend;

    protected override void WriteFields(ThemeTokenStream stream)
    {
        stream.Write(ThemeSerializer.ColorToString(m_CenterColor));
        stream.Write(ThemeSerializer.ColorToString(m_SurroundColor));
        stream.Write(ThemeSerializer.BlendToString(m_Blend));
    }

    protected override bool ReadFields(ThemeTokenStream stream)
    {
        // Reads centre, surround, then blend, the same order WriteFields writes them; each parse
        // runs only after the previous token was read and parsed.
        return stream.Read() && ThemeSerializer.TryParseColor(stream.Value, out m_CenterColor)
            && stream.Read() && ThemeSerializer.TryParseColor(stream.Value, out m_SurroundColor)
            && stream.Read() && ThemeSerializer.TryParseBlend(stream.Value, out m_Blend);
    }

    public override void CopyFrom(ThemeBrush brush)
    {
        // A brush of another type copies nothing; the Blend object is shared with the source
        // brush.
        if (brush is ThemeTwoColorRadialBrush other)
        {
            m_CenterColor = other.m_CenterColor;
            m_SurroundColor = other.m_SurroundColor;
            m_Blend = other.m_Blend;
        }
    }

    /// <returns>A PathGradientBrush, or null when there is no size.</returns>
    public override Brush CreateBrush(Rectangle drawRect)
    {
        if (drawRect.Width == 0 || drawRect.Height == 0)
            return null;
        using (var path = new GraphicsPath())
        {
            path.AddEllipse(drawRect);
            // The surround colour is given as a one-element array, so the whole edge of the
            // ellipse gets that one colour.
            var brush = new PathGradientBrush(path) { CenterColor = m_CenterColor, SurroundColors = new[] { m_SurroundColor } };
            // With no blend set, the brush keeps its default falloff from centre to edge.
            if (m_Blend != null)
                brush.Blend = m_Blend;
            return brush;
        }
    }

    public override int GetHashCode()
    {
        return m_CenterColor.GetHashCode() ^ m_SurroundColor.GetHashCode();
    }

    public override bool Equals(object obj)
    {
        // Comparing with ToArgb makes Color.Red equal to #FFFF0000, which Color's own equality
        // would not.
        return obj is ThemeTwoColorRadialBrush other && m_CenterColor.ToArgb() == other.m_CenterColor.ToArgb()
            && m_SurroundColor.ToArgb() == other.m_SurroundColor.ToArgb() && ThemeSerializer.AreBlendsEqual(m_Blend, other.m_Blend);
    }
}

/// <summary>
/// Radial gradient over several colours (a ColorBlend, outside to centre) over the drawing ellipse.
/// </summary>
internal class ThemeMultiColorRadialBrush : ThemeGradientBrush
{
    private ColorBlend m_ColorBlend;

    protected override void WriteFields(ThemeTokenStream stream)
    {
        stream.Write(ThemeSerializer.ColorBlendToString(m_ColorBlend));
    }

    protected override bool ReadFields(ThemeTokenStream stream)
    {
        return stream.Read() && ThemeSerializer.TryParseColorBlend(stream.Value, out m_ColorBlend);
    }

    public override void CopyFrom(ThemeBrush brush)
    {
        if (brush is ThemeMultiColorRadialBrush other)
            m_ColorBlend = other.m_ColorBlend;
    }

    /// <returns>A PathGradientBrush, or null when there is no size or no colours.</returns>
    public override Brush CreateBrush(Rectangle drawRect)
    {
        if (drawRect.Width == 0 || drawRect.Height == 0 || m_ColorBlend == null)
            return null;
        using (var path = new GraphicsPath())
        {
            path.AddEllipse(drawRect);
            // InterpolationColors sets every colour of the gradient, so no centre or surround
            // colour is set here.
            return new PathGradientBrush(path) { InterpolationColors = m_ColorBlend };
        }
    }

    public override int GetHashCode()
    {
        return m_ColorBlend == null ? 0 : m_ColorBlend.Colors.Length;
    }

    public override bool Equals(object obj)
    {
        return obj is ThemeMultiColorRadialBrush other && ThemeSerializer.AreColorBlendsEqual(m_ColorBlend, other.m_ColorBlend);
    }
}
