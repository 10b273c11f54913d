using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using C1.Framework;

/// <summary>
/// A background a theme holds for a style; BaseStyle.LoadBackground copies it into a brush provider.
/// </summary>
internal abstract class BackgroundBase
{
}

internal class SolidBackground : BackgroundBase
{
    internal Color a; // colour
}

internal abstract class GradientBackgroundBase : BackgroundBase
{
    internal bool a = true; // gamma correction
    internal float b; // angle in degrees
}

internal class LinearGradientBackground : GradientBackgroundBase
{
    internal new Color a; // start colour
    internal new Color b; // end colour
    internal Blend c;
}

internal class LinearInterpolatedBackground : GradientBackgroundBase
{
    internal new ColorBlend a;
}

internal abstract class CenteredBackgroundBase : BackgroundBase
{
    internal Point r_ = new Point(50, 50); // centre, in per cent of the box
}

internal class PathGradientBackground : CenteredBackgroundBase
{
    internal Color a; // centre colour
    internal Color b; // surround colour
    internal Blend c;
}

internal class PathInterpolatedBackground : CenteredBackgroundBase
{
    internal ColorBlend a;
}

internal static class BackgroundReader
{
    /// <summary>
    /// The background the theme holds at path, read from the fields of its theme brush; defaultValue
    /// when there is none.
    /// </summary>
    internal static BackgroundBase h(ThemeReader tp, string path, BackgroundBase defaultValue)
    {
        ThemeBrush brush = tp.TryGetBrush(path, null);
        if (brush == null)
            return defaultValue;
        var s = new ThemeTokenStream(brush.Serialize());
        s.Read();
        switch (s.Value)
        {
            case "ThemeSolidBrush":
                return new SolidBackground { a = ReadColor(s) };
            case "ThemeTwoColorLinearBrush":
                var linear = new LinearGradientBackground();
                ReadLinear(s, linear);
                linear.a = ReadColor(s);
                linear.b = ReadColor(s);
                ThemeSerializer.TryParseBlend(Next(s), out linear.c);
                return linear;
            case "ThemeMultiColorLinearBrush":
                var interpolated = new LinearInterpolatedBackground();
                ReadLinear(s, interpolated);
                ThemeSerializer.TryParseColorBlend(Next(s), out interpolated.a);
                return interpolated;
            case "ThemeTwoColorRadialBrush":
                var radial = new PathGradientBackground { a = ReadColor(s), b = ReadColor(s) };
                ThemeSerializer.TryParseBlend(Next(s), out radial.c);
                return radial;
            case "ThemeMultiColorRadialBrush":
                var radialInterpolated = new PathInterpolatedBackground();
                ThemeSerializer.TryParseColorBlend(Next(s), out radialInterpolated.a);
                return radialInterpolated;
        }
        return defaultValue;
    }

    static string Next(ThemeTokenStream s)
    {
        return s.Read() ? s.Value : string.Empty;
    }

    static Color ReadColor(ThemeTokenStream s)
    {
        ThemeSerializer.TryParseColor(Next(s), out Color color);
        return color;
    }

    static void ReadLinear(ThemeTokenStream s, GradientBackgroundBase g)
    {
        ThemeSerializer.TryParseBool(Next(s), out g.a);
        float.TryParse(Next(s), NumberStyles.Any, CultureInfo.InvariantCulture, out g.b);
    }
}

internal static class GradientModeConverter
{
    /// <summary>
    /// The linear gradient direction nearest to an angle: 0 horizontal, 45 forward diagonal,
    /// 90 vertical, 135 backward diagonal (and the same half a turn on).
    /// </summary>
    internal static GradientMode e(float angle)
    {
        int step = (int)Math.Round(angle / 45.0) % 4;
        switch (step < 0 ? step + 4 : step)
        {
            case 1: return GradientMode.ForwardDiagonal;
            case 2: return GradientMode.Vertical;
            case 3: return GradientMode.BackwardDiagonal;
            default: return GradientMode.Horizontal;
        }
    }
}
