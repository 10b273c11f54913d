/*
 * Reads and writes the text forms in which theme brushes are stored. ThemeTokenStream splits a
 * brush string into tokens or joins tokens back into one string. ThemeValueCodec converts single
 * values to and from invariant-culture text. The two brush classes write their own colours or
 * blend after the base class's tokens and read them back in the same order. Brush equality
 * compares colours by ARGB value, so a colour's name does not matter.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;

internal static class ThemeDefaults
{
    /// <summary>The theme format version assumed when a theme does not tell its own.</summary>
    internal static readonly Version ThemeFormatVer = new Version(1, 0);
}

/// <summary>
/// A brush's text form: tokens separated by spaces; a token holding spaces, quotes or nothing is
/// written in double quotes with inner quotes doubled.
/// </summary>
internal class ThemeTokenStream
{
    private readonly List<string> tokens = new List<string>();
    private int next;

    public ThemeTokenStream() { }

    /// <summary>
    /// A token either runs to the next whitespace or, when it opens with a quote, runs to the next
    /// lone quote, a doubled quote standing for one: the text "a""b" c yields a"b and c.
    /// </summary>
    public ThemeTokenStream(string text)
    {
        int i = 0;
        while (i < text.Length)
        {
            if (char.IsWhiteSpace(text[i]))
            {
                i++;
                continue;
            }
            var sb = new System.Text.StringBuilder();
            if (text[i] == '"')
            {
                for (i++; i < text.Length; i++)
                {
                    // When the quote is doubled, ++i has already stepped onto the second quote,
                    // and that is the one appended.
                    if (text[i] == '"' && (i + 1 >= text.Length || text[++i] != '"'))
                        break;
                    sb.Append(text[i]);
                }
            }
            else
            {
                while (i < text.Length && !char.IsWhiteSpace(text[i]))
                    sb.Append(text[i++]);
            }
            tokens.Add(sb.ToString());
        }
    }

    public string Token { get; private set; }

    /// <summary>
    /// A null token is stored as empty, which Concatenate then writes as a pair of quotes.
    /// </summary>
    public void Add(string token) => tokens.Add(token ?? string.Empty);

    /// <summary>Moves to the next token; false at the end.</summary>
    public bool NextLexem()
    {
        if (next >= tokens.Count)
            return false;
        Token = tokens[next++];
        return true;
    }

    /// <summary>
    /// Tokens that are empty or contain whitespace or quotes are wrapped in quotes with inner
    /// quotes doubled, so He said "hi" becomes "He said ""hi"""; all others are written bare.
    /// </summary>
    public string Concatenate() => string.Join(" ", tokens.Select(t =>
        t.Length == 0 || t.Any(c => char.IsWhiteSpace(c) || c == '"') ? "\"" + t.Replace("\"", "\"\"") + "\"" : t));
}

/// <summary>Invariant text forms of the values theme brushes hold.</summary>
internal static class ThemeValueCodec
{
    private static readonly CultureInfo inv = CultureInfo.InvariantCulture;

    public static string BoolToString(bool v) => v ? "True" : "False";

    public static bool StringToBool(string s, out bool v) => bool.TryParse(s, out v);

    /// <summary>Named colours by name, others as #AARRGGBB.</summary>
    public static string ColorToString(Color c) => c.IsNamedColor ? c.Name : "#" + c.ToArgb().ToString("X8");

    public static bool StringToColor(string s, out Color c)
    {
        c = Color.Empty;
        if (string.IsNullOrEmpty(s))
            return false;
        if (s[0] == '#')
        {
            if (!int.TryParse(s.Substring(1), NumberStyles.HexNumber, inv, out int argb))
                return false;
            // Up to six hex digits get an opaque alpha, so #FF0000 becomes FFFF0000; the digits
            // are read as one number, so #F00 is FF000F00. Eight digits keep their own alpha, and
            // hex parsing into int accepts values up to FFFFFFFF.
            c = Color.FromArgb(s.Length <= 7 ? argb | unchecked((int)0xFF000000) : argb);
            return true;
        }
        c = Color.FromName(s);
        // A name counts only if it is a known colour.
        return c.IsKnownColor;
    }

    public static string PointToString(Point p) => p.X.ToString(inv) + "," + p.Y.ToString(inv);

    public static bool StringToPoint(string s, out Point p)
    {
        p = Point.Empty;
        var parts = (s ?? string.Empty).Split(',');
        // Needs exactly two integer parts; null is read as empty and fails.
        if (parts.Length != 2 || !int.TryParse(parts[0], NumberStyles.Integer, inv, out int x) || !int.TryParse(parts[1], NumberStyles.Integer, inv, out int y))
            return false;
        p = new Point(x, y);
        return true;
    }

    /// <summary>
    /// R formatting writes each float so that parsing the text gives back the same value.
    /// </summary>
    private static string Floats(IEnumerable<float> v) => string.Join(";", v.Select(f => f.ToString("R", inv)));

    private static bool Floats(string s, out float[] v)
    {
        v = null;
        var list = new List<float>();
        // Every part must parse, so an empty string, which splits into one empty part, fails.
        foreach (var part in s.Split(';'))
        {
            if (!float.TryParse(part, NumberStyles.Float, inv, out float f))
                return false;
            list.Add(f);
        }
        v = list.ToArray();
        return true;
    }

    /// <summary>"-" for no blend, else factors/positions.</summary>
    public static string BlendToString(Blend b) => b == null ? "-" : Floats(b.Factors) + "/" + Floats(b.Positions);

    public static bool StringToBlend(string s, out Blend b)
    {
        b = null;
        // A dash succeeds with a null blend, which keeps no blend apart from a bad string.
        if (s == "-")
            return true;
        var parts = s.Split('/');
        // Factors and positions must come in equal numbers: 0;1/0;1 gives two factors at positions
        // 0 and 1.
        if (parts.Length != 2 || !Floats(parts[0], out float[] f) || !Floats(parts[1], out float[] p) || f.Length != p.Length)
            return false;
        b = new Blend(f.Length) { Factors = f, Positions = p };
        return true;
    }

    /// <summary>"-" for none, else colours/positions.</summary>
    public static string ColorBlendToString(ColorBlend b) => b == null ? "-" : string.Join(";", b.Colors.Select(ColorToString)) + "/" + Floats(b.Positions);

    public static bool StringToColorBlend(string s, out ColorBlend b)
    {
        b = null;
        if (s == "-")
            return true;
        var parts = s.Split('/');
        if (parts.Length != 2 || !Floats(parts[1], out float[] p))
            return false;
        var colors = new List<Color>();
        foreach (var part in parts[0].Split(';'))
        {
            if (!StringToColor(part, out Color c))
                return false;
            colors.Add(c);
        }
        // Colours and positions must pair one to one, as in Red;Blue/0;1.
        if (colors.Count != p.Length)
            return false;
        b = new ColorBlend(p.Length) { Colors = colors.ToArray(), Positions = p };
        return true;
    }

    public static bool BlendEquals(Blend a, Blend b) => a == null ? b == null : b != null && a.Factors.SequenceEqual(b.Factors) && a.Positions.SequenceEqual(b.Positions);

    /// <summary>
    /// Comparing by ARGB makes a named colour equal to the same value built from numbers.
    /// </summary>
    public static bool ColorBlendEquals(ColorBlend a, ColorBlend b) => a == null ? b == null
        : b != null && a.Colors.Select(c => c.ToArgb()).SequenceEqual(b.Colors.Select(c => c.ToArgb())) && a.Positions.SequenceEqual(b.Positions);
}

/// <summary>A radial brush from a centre colour to a surround colour.</summary>
internal class BrushValue : PathGradientThemeBrush
{
    /// <summary>
    /// Both colours stay transparent until loaded or copied.
    /// </summary>
    private Color center = Color.Transparent, surround = Color.Transparent;

    protected override void SaveTo(ThemeTokenStream p)
    {
        base.SaveTo(p);
        p.Add(ThemeValueCodec.ColorToString(center));
        p.Add(ThemeValueCodec.ColorToString(surround));
    }

    /// <summary>
    /// Must read exactly what SaveTo wrote and in the same order; &amp;&amp; stops at the first
    /// missing or bad token and returns false.
    /// </summary>
    protected override bool LoadFrom(ThemeTokenStream p) => base.LoadFrom(p)
        && p.NextLexem() && ThemeValueCodec.StringToColor(p.Token, out center)
        && p.NextLexem() && ThemeValueCodec.StringToColor(p.Token, out surround);

    public override void CopyFrom(ThemeBrush s)
    {
        base.CopyFrom(s);
        // Colours are copied only from another BrushValue; any other source sets just the base
        // part.
        if (s is BrushValue b)
        {
            center = b.center;
            surround = b.surround;
        }
    }

    public override Brush CreateBrush(Rectangle rect)
    {
        // A zero-width or zero-height box yields no brush.
        if (rect.Width == 0 || rect.Height == 0)
            return null;
        var brush = CreatePathBrush(rect);
        brush.CenterColor = center;
        // A single surround colour applies all round the path.
        brush.SurroundColors = new[] { surround };
        return brush;
    }

    public override bool Equals(object obj) => obj is BrushValue b && b.Center == Center && b.center.ToArgb() == center.ToArgb() && b.surround.ToArgb() == surround.ToArgb();

    public override int GetHashCode() => Center.GetHashCode() ^ center.GetHashCode() ^ surround.GetHashCode();
}

/// <summary>A radial brush through several colours.</summary>
internal class LinearGradientValue : PathGradientThemeBrush
{
    private ColorBlend blend;

    protected override void SaveTo(ThemeTokenStream p)
    {
        base.SaveTo(p);
        p.Add(ThemeValueCodec.ColorBlendToString(blend));
    }

    protected override bool LoadFrom(ThemeTokenStream p) => base.LoadFrom(p) && p.NextLexem() && ThemeValueCodec.StringToColorBlend(p.Token, out blend);

    public override void CopyFrom(ThemeBrush s)
    {
        base.CopyFrom(s);
        // The ColorBlend object is shared, not cloned, so later edits to its arrays affect both
        // brushes.
        if (s is LinearGradientValue b)
            blend = b.blend;
    }

    public override Brush CreateBrush(Rectangle rect)
    {
        // Also null while no blend is loaded, including after a dash token.
        if (rect.Width == 0 || rect.Height == 0 || blend == null)
            return null;
        var brush = CreatePathBrush(rect);
        brush.InterpolationColors = blend;
        return brush;
    }

    public override bool Equals(object obj) => obj is LinearGradientValue b && b.Center == Center && ThemeValueCodec.ColorBlendEquals(b.blend, blend);

    /// <summary>
    /// Hashes only the position count, which equal blends share, so equal values hash alike.
    /// </summary>
    public override int GetHashCode() => Center.GetHashCode() ^ (blend == null ? 0 : blend.Positions.Length);
}
