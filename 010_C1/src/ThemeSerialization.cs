/*
 * Turns theme brush data into text and back. ThemeTokenStream is the outer layer: it joins tokens
 * with blanks, quoting any token that is empty or holds a blank or a quote, and reads them back
 * one at a time. ThemeSerializer gives the text of each token, for colours, booleans, blends and
 * colour blends, always using the invariant culture so a theme reads the same under every culture.
 * A writer calls Write once per field and then GetText. A reader constructs the stream from text,
 * then calls Read and takes Value once per field, in the order the fields were written.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Text;

/// <summary>
/// Oldest theme format version; a theme type without a FormatVersion counts as this one.
/// </summary>
internal static class ThemeDefaults
{
    internal static readonly Version Min = new Version(1, 0);
}

/// <summary>
/// Reads and writes the tokens of a theme value text. Tokens are separated by blanks; a token that
/// is empty or holds a blank or a quote is written in double quotes, a quote inside doubled.
/// </summary>
internal class ThemeTokenStream
{
    /// <summary>
    /// Holds both the text given at construction and anything written after it; position is used
    /// only by Read.
    /// </summary>
    private readonly StringBuilder text;
    private int position;

    public ThemeTokenStream() : this(null)
    {
    }

    public ThemeTokenStream(string text)
    {
        this.text = new StringBuilder(text ?? string.Empty);
    }

    /// <summary>
    /// The token the last successful Read found.
    /// </summary>
    public string Value { get; private set; }

    public void Write(string token)
    {
        token = token ?? string.Empty;
        // A blank goes only between a token and the one before it, so the text never starts or
        // ends with a blank.
        if (text.Length > 0)
            text.Append(' ');
        // For example, an empty token becomes "", and say "hi" becomes "say ""hi""", so Read
        // restores both exactly.
        if (token.Length == 0 || token.Any(c => char.IsWhiteSpace(c) || c == '"'))
            text.Append('"').Append(token.Replace("\"", "\"\"")).Append('"');
        else
            text.Append(token);
    }

    /// <summary>
    /// Moves to the next token; false when there is none.
    /// </summary>
    public bool Read()
    {
        // Blanks between tokens are skipped; trailing blanks alone count as no token.
        while (position < text.Length && char.IsWhiteSpace(text[position]))
            position++;
        if (position >= text.Length)
            return false;
        var token = new StringBuilder();
        if (text[position] == '"')
        {
            for (position++; position < text.Length; position++)
            {
                if (text[position] == '"')
                {
                    // A doubled quote: step over the first one, and the second is appended below
                    // as a literal quote.
                    if (position + 1 < text.Length && text[position + 1] == '"')
                        position++;
                    else
                    {
                        // A single quote ends the token; a token with no closing quote runs to the
                        // end of the text.
                        position++;
                        break;
                    }
                }
                token.Append(text[position]);
            }
        }
        else
        {
            // An unquoted token ends at the next blank, which is why Write quotes any token that
            // holds one.
            while (position < text.Length && !char.IsWhiteSpace(text[position]))
                token.Append(text[position++]);
        }
        // For example, the text x "a ""b""" yields x on the first Read, then a "b" on the second.
        Value = token.ToString();
        return true;
    }

    public string GetText()
    {
        return text.ToString();
    }
}

/// <summary>
/// Text forms of the values theme brushes hold: colours (name or #AARRGGBB), booleans, blends
/// ("factors;positions", empty for none) and colour blends ("colour@position|...", empty for none).
/// </summary>
internal static class ThemeSerializer
{
    private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    public static string ColorToString(Color color)
    {
        if (color.IsEmpty)
            return "Empty";
        // Named colours keep their name; others get eight hex digits, so ARGB 255, 0, 128, 0 gives
        // #FF008000.
        return color.IsNamedColor ? color.Name : "#" + color.ToArgb().ToString("X8", Invariant);
    }

    public static bool TryParseColor(string text, out Color color)
    {
        color = Color.Empty;
        // Null or empty text fails; the text Empty succeeds and gives Color.Empty.
        if (string.IsNullOrEmpty(text) || text == "Empty")
            return text == "Empty";
        if (text[0] == '#')
        {
            // FF008000 is above int.MaxValue, but HexNumber parsing takes it as the
            // two's-complement int that ToArgb produced, so the #AARRGGBB form round-trips.
            bool ok = int.TryParse(text.Substring(1), NumberStyles.HexNumber, Invariant, out int argb);
            color = Color.FromArgb(argb);
            return ok;
        }
        color = Color.FromName(text);
        // A name Color.FromName doesn't know gives a colour that isn't known, and so a failed
        // parse.
        return color.IsKnownColor;
    }

    public static string BoolToString(bool value)
    {
        return value.ToString(Invariant);
    }

    public static bool TryParseBool(string text, out bool value)
    {
        return bool.TryParse(text, out value);
    }

    public static string BlendToString(Blend blend)
    {
        if (blend == null)
            return string.Empty;
        // For example, factors 1 and 0.5 at positions 0 and 1 give 1,0.5;0,1.
        return Floats(blend.Factors) + ";" + Floats(blend.Positions);
    }

    public static bool TryParseBlend(string text, out Blend blend)
    {
        blend = null;
        // Empty text is how BlendToString writes a null blend, so it parses back to null and
        // succeeds.
        if (string.IsNullOrEmpty(text))
            return true;
        string[] parts = text.Split(';');
        // Needs exactly one semicolon and as many factors as positions; 1,0.5;0 fails.
        if (parts.Length != 2 || !TryParseFloats(parts[0], out float[] factors) || !TryParseFloats(parts[1], out float[] positions) || factors.Length != positions.Length)
            return false;
        blend = new Blend(factors.Length) { Factors = factors, Positions = positions };
        return true;
    }

    public static bool AreBlendsEqual(Blend blend1, Blend blend2)
    {
        if (blend1 == null || blend2 == null)
            return blend1 == blend2;
        return blend1.Factors.SequenceEqual(blend2.Factors) && blend1.Positions.SequenceEqual(blend2.Positions);
    }

    public static string ColorBlendToString(ColorBlend blend)
    {
        if (blend == null)
            return string.Empty;
        // Each stop is written as colour@position, for example Red@0|#FF008000@1.
        return string.Join("|", blend.Colors.Select((c, i) => ColorToString(c) + "@" + blend.Positions[i].ToString(Invariant)));
    }

    public static bool TryParseColorBlend(string text, out ColorBlend blend)
    {
        blend = null;
        if (string.IsNullOrEmpty(text))
            return true;
        string[] stops = text.Split('|');
        var result = new ColorBlend(stops.Length);
        for (int i = 0; i < stops.Length; i++)
        {
            // The last @ splits the colour from the position.
            int at = stops[i].LastIndexOf('@');
            // Parses straight into the ColorBlend's own arrays, which the constructor sized to the
            // number of stops; on any failure the out blend stays null.
            if (at < 0 || !TryParseColor(stops[i].Substring(0, at), out result.Colors[i])
                || !float.TryParse(stops[i].Substring(at + 1), NumberStyles.Float, Invariant, out result.Positions[i]))
                return false;
        }
        blend = result;
        return true;
    }

    public static bool AreColorBlendsEqual(ColorBlend blend1, ColorBlend blend2)
    {
        if (blend1 == null || blend2 == null)
            return blend1 == blend2;
        // Colours are compared by ARGB value, so a colour name and its hex form match.
        return blend1.Colors.Select(c => c.ToArgb()).SequenceEqual(blend2.Colors.Select(c => c.ToArgb())) && blend1.Positions.SequenceEqual(blend2.Positions);
    }

    private static string Floats(float[] values)
    {
        // Invariant formatting keeps the decimal separator a dot, so it can't clash with the
        // commas between values under cultures that write 0,5.
        return string.Join(",", values.Select(v => v.ToString(Invariant)));
    }

    private static bool TryParseFloats(string text, out float[] values)
    {
        // An empty text splits into one empty part, which fails to parse.
        string[] parts = text.Split(',');
        values = new float[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            if (!float.TryParse(parts[i], NumberStyles.Float, Invariant, out values[i]))
                return false;
        }
        return true;
    }
}
