/*
 * Turns a theme brush into a plain background description. Read asks the theme for the brush at a
 * path, serializes it to text and walks its tokens. The first token names the brush kind, and the
 * rest are read in the fixed order that kind uses. Next, ReadColor and ReadLinear all consume
 * tokens from that one stream. GradientModeConverter separately snaps an angle to one of the four
 * linear gradient directions.
 */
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
    internal Color Color;
}

internal abstract class GradientBackgroundBase : BackgroundBase
{
    internal bool GammaCorrection = true;
    internal float Angle; // in degrees
}

internal class LinearGradientBackground : GradientBackgroundBase
{
    internal Color StartColor;
    internal Color EndColor;
    internal Blend Blend;
}

internal class LinearInterpolatedBackground : GradientBackgroundBase
{
    internal ColorBlend InterpolationColors;
}

internal abstract class CenteredBackgroundBase : BackgroundBase
{
    internal Point Center = new Point(50, 50); // in per cent of the box
}

internal class PathGradientBackground : CenteredBackgroundBase
{
    internal Color CenterColor;
    internal Color SurroundColor;
    internal Blend Blend;
}

internal class PathInterpolatedBackground : CenteredBackgroundBase
{
    internal ColorBlend InterpolationColors;
}

internal static class BackgroundReader
{
    /// <summary>
    /// The background the theme holds at path, read from the fields of its theme brush; defaultValue
    /// when there is none.
    /// </summary>
    internal static BackgroundBase Read(ThemeReader tp, string path, BackgroundBase defaultValue)
    {
        // With no brush at the path the caller's default is returned before any parsing.
        ThemeBrush brush = tp.TryGetBrush(path, null);
        if (brush == null)
            return defaultValue;
        var s = new ThemeTokenStream(brush.Serialize());
        s.Read();
        switch (s.Value)
        {
            case "ThemeSolidBrush":
                return new SolidBackground { Color = ReadColor(s) };
            case "ThemeTwoColorLinearBrush":
                var linear = new LinearGradientBackground();
                ReadLinear(s, linear);
                // Order matters: for this kind the gamma flag and angle come first through
                // ReadLinear, then the start colour, the end colour and the blend.
                linear.StartColor = ReadColor(s);
                linear.EndColor = ReadColor(s);
                ThemeSerializer.TryParseBlend(Next(s), out linear.Blend);
                return linear;
            case "ThemeMultiColorLinearBrush":
                var interpolated = new LinearInterpolatedBackground();
                ReadLinear(s, interpolated);
                ThemeSerializer.TryParseColorBlend(Next(s), out interpolated.InterpolationColors);
                return interpolated;
            case "ThemeTwoColorRadialBrush":
                // Object initializers run in order, so the first colour token becomes CenterColor
                // and the next SurroundColor; no token is read for Center, so it keeps its 50,50
                // default.
                var radial = new PathGradientBackground { CenterColor = ReadColor(s), SurroundColor = ReadColor(s) };
                ThemeSerializer.TryParseBlend(Next(s), out radial.Blend);
                return radial;
            case "ThemeMultiColorRadialBrush":
                var radialInterpolated = new PathInterpolatedBackground();
                ThemeSerializer.TryParseColorBlend(Next(s), out radialInterpolated.InterpolationColors);
                return radialInterpolated;
        }
        // An unrecognised first token also falls back to the default.
        return defaultValue;
    }

    static string Next(ThemeTokenStream s)
    {
        // Once the stream reports no more tokens every later read yields an empty string, so a
        // short brush text still reaches the parsers, with empty input.
        return s.Read() ? s.Value : string.Empty;
    }

    static Color ReadColor(ThemeTokenStream s)
    {
        // The out value is returned whether or not the parse succeeded.
        ThemeSerializer.TryParseColor(Next(s), out Color color);
        return color;
    }

    static void ReadLinear(ThemeTokenStream s, GradientBackgroundBase g)
    {
        // Both fields are written through out parameters, so the initial true and any earlier
        // value are always replaced; float.TryParse leaves 0 when the angle token does not parse.
        ThemeSerializer.TryParseBool(Next(s), out g.GammaCorrection);
        float.TryParse(Next(s), NumberStyles.Any, CultureInfo.InvariantCulture, out g.Angle);
    }
}

internal static class GradientModeConverter
{
    /// <summary>
    /// The linear gradient direction nearest to an angle: 0 horizontal, 45 forward diagonal,
    /// 90 vertical, 135 backward diagonal (and the same half a turn on).
    /// </summary>
    internal static GradientMode FromAngle(float angle)
    {
        // Math.Round rounds to the nearest multiple of 45, with halves going to even, and % 4
        // folds the result into a half turn: 100 gives 2.2, rounds to 2, Vertical; 22.5 gives 0.5,
        // rounds to 0, Horizontal; -45 gives -1, which the next line shifts to 3,
        // BackwardDiagonal.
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
