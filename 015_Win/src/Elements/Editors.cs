/*
 * Holds the editor elements of an input panel, mainly the pieces of a numeric box. EditorElement
 * is the text box, styled from its element; ValueModel holds the decimal value (or null) and turns
 * it into and back from the digit parts of an EditState. A SignedFormat, built by InitData from a
 * standard or custom .NET numeric mask and a NumberFormatInfo, decides those digits. A pattern is
 * literal text with control-character slots for the integer, fraction and exponent digits.
 * FormatTo must run before ParseFrom, because it records the scale and radix that ParseFrom reads
 * the digits back with.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using C1.Framework;

namespace C1.Win.InputPanel;

/// <summary>The text box of an editor element: it takes its font and colours from the element's
/// style and selects its text as the element asks when it gets the focus.</summary>
internal class EditorElement : TextBoxElement
{
    readonly XInputElement _owner;

    internal EditorElement(XInputElement owner)
    {
        _owner = owner;
        Focusable = false;
        TextBox.Margin = Padding.Empty;
    }

    /// <summary>What is selected when the editor gets the focus.</summary>
    internal InitialSelection InitialSelection { get; set; }

    /// <summary>Text kept with the editor (a placeholder or initial text of its owner).</summary>
    internal string TextValue { get; set; } = string.Empty;

    internal bool ReadOnly
    {
        get { return TextBox.ReadOnly; }
        set { TextBox.ReadOnly = value; }
    }

    /// <summary>Selects the text as InitialSelection says.</summary>
    internal void ApplyInitialSelection()
    {
        TextBox tb = TextBox;
        switch (InitialSelection)
        {
            case InitialSelection.CaretAtStart: tb.Select(0, 0); break;
            case InitialSelection.CaretAtEnd: tb.Select(tb.TextLength, 0); break;
            // Any other InitialSelection value selects the whole text.
            default: tb.SelectAll(); break;
        }
    }

    public override void ApplyStyle()
    {
        base.ApplyStyle();
        TextBox tb = TextBox;
        if (tb == null) return;
        Style s = RenderStyle;
        // Alpha is forced to 255, so a partly transparent style colour is set fully opaque on the
        // TextBox; the fore colour also depends on whether the element is enabled.
        tb.ForeColor = Color.FromArgb(255, GetForeColor(this, IsEnabled));
        tb.BackColor = Color.FromArgb(255, GetBackColor(this));
        // The centred alignment variants map to Center and the far or right variants to Right;
        // every other alignment, near or left, gives Left.
        switch (s.HorizontalAlignment)
        {
            case Alignment.Center: case Alignment.TopCenter: case Alignment.NearHCenter: case Alignment.Middle:
                tb.TextAlign = HorizontalAlignment.Center; break;
            case Alignment.Far: case Alignment.Right: case Alignment.TopRight: case Alignment.NearRight:
                tb.TextAlign = HorizontalAlignment.Right; break;
            default:
                tb.TextAlign = HorizontalAlignment.Left; break;
        }
    }

    public override void UpdateControlBounds()
    {
        // The style is reapplied before the base call, so the TextBox has its current colours and
        // alignment when its bounds are set.
        ApplyStyle();
        base.UpdateControlBounds();
    }
}

/// <summary>An up or down button of a numeric or time editor: clicks on press and repeats while held.</summary>
internal class SpinButton : RepeatButtonElement
{
    internal SpinButton()
    {
        HitTestable = true;
    }
}

/// <summary>The digits of the value being edited in a numeric box, by part.</summary>
internal class EditState
{
    /// <summary>
    /// The parts hold digits only, with no sign, separator or exponent mark; Exponent holds the
    /// absolute power, e.g. "03" for 10^3.
    /// </summary>
    internal string Integer = string.Empty;
    internal string Fraction = string.Empty;
    internal string Exponent = string.Empty;
    internal bool IsNegative;
    internal bool IsExponentNegative;

    internal void Reset(SignedFormat format, bool negative)
    {
        Integer = Fraction = Exponent = string.Empty;
        IsNegative = negative;
        IsExponentNegative = false;
    }
}

/// <summary>The value of a numeric box: a decimal or null, turned into digits for a format and
/// back from the edited digits.</summary>
internal class ValueModel
{
    decimal _value;
    bool _isNull = true;
    /// <summary>
    /// Set when the value is last written, so 0.001 written with two fraction digits counts as
    /// zero; Clear leaves it as it is, but IsZero is true for null anyway.
    /// </summary>
    bool _isZero = true;

    internal bool IsNull { get { return _isNull; } }
    internal bool IsNegative { get { return !_isNull && _value < 0; } }
    /// <summary>The value shows as zero in the last format it was written in.</summary>
    internal bool IsZero { get { return _isNull || _isZero; } }

    internal decimal GetValue()
    {
        // A null value reads as zero.
        return _isNull ? decimal.Zero : _value;
    }

    internal void SetValue(decimal value)
    {
        _value = value;
        _isNull = false;
        _isZero = value == 0;
    }

    internal void Clear()
    {
        _value = decimal.Zero;
        _isNull = true;
    }

    /// <summary>Changes the sign; a null or zero value has none to change.</summary>
    internal bool Negate()
    {
        // Returns false when nothing changed, so a caller can tell whether the sign flipped.
        if (_isNull || _value == 0) return false;
        _value = -_value;
        return true;
    }

    /// <summary>Writes the value's digits for the format into the edit state.</summary>
    internal void FormatTo(SignedFormat format, EditState state)
    {
        // The parts are cleared even for a null value, so null shows no digits; IsNegative is then
        // left as the caller set it.
        state.Integer = state.Fraction = state.Exponent = string.Empty;
        state.IsExponentNegative = false;
        // Kept for ParseFrom, which reads the digits back in this format's scale and radix.
        _scale = format.Scale;
        _hex = format.IsHex;
        if (_isNull) return;
        state.IsNegative = _value < 0;
        // Percent formats scale up: 0.125 with Scale 100 becomes 12.5.
        decimal v = Math.Abs(_value) * format.Scale;
        if (format.IsHex)
        {
            // The value is clamped to ulong.MaxValue before the cast, so the cast cannot overflow;
            // the fraction is dropped, e.g. 255.9 gives "FF".
            state.Integer = ((ulong)decimal.Truncate(Math.Min(v, ulong.MaxValue))).ToString("X");
            _isZero = state.Integer == "0";
            return;
        }
        // The v != 0 guard keeps the second loop from running forever on zero.
        if (format.UsesExponent && v != 0)
        {
            // Normalises to one integer digit: 1234.5 becomes 1.2345 with exp 3 and Exponent "03";
            // 0.05 becomes 5 with exp -2, Exponent "02" and IsExponentNegative set.
            int exp = 0;
            while (v >= 10) { v /= 10; exp++; }
            while (v < 1) { v *= 10; exp--; }
            state.IsExponentNegative = exp < 0;
            state.Exponent = Math.Abs(exp).ToString("00", CultureInfo.InvariantCulture);
        }
        // decimal rounding and "F" formatting take at most 28 fraction digits.
        int digits = Math.Min(format.MaxFractionDigits, 28);
        v = Math.Round(v, digits, MidpointRounding.AwayFromZero);
        string s = v.ToString("F" + digits, CultureInfo.InvariantCulture);
        int dot = s.IndexOf('.');
        string integer = dot < 0 ? s : s.Substring(0, dot);
        string fraction = dot < 0 ? string.Empty : s.Substring(dot + 1);
        // Trailing zeros beyond the minimum are trimmed: 1234.5 with two digits prints "1234.50";
        // MinFractionDigits 0 leaves "5", and 2 keeps "50".
        int keep = fraction.Length;
        while (keep > format.MinFractionDigits && fraction[keep - 1] == '0') keep--;
        state.Integer = integer;
        state.Fraction = fraction.Substring(0, keep);
        // Zero is judged after rounding, so a value too small for the format's digits counts as
        // zero.
        _isZero = v == 0;
    }

    /// <summary>Reads the value from the edited digits; with mayBeNull no digits at all make it null.</summary>
    internal void ParseFrom(EditState state, bool mayBeNull)
    {
        // Without mayBeNull, empty parts fall through and parse as 0.
        if (mayBeNull && state.Integer.Length == 0 && state.Fraction.Length == 0)
        {
            Clear();
            return;
        }
        decimal v;
        try
        {
            // Hex is read when the integer part has a letter A-F, or when the last format was hex
            // and there are only integer digits; "FF" gives 255.
            if (state.Integer.Length > 0 && state.Integer.IndexOfAny("ABCDEFabcdef".ToCharArray()) >= 0
                || state.Integer.Length > 0 && state.Fraction.Length == 0 && state.Exponent.Length == 0 && _hex)
                v = ulong.Parse(state.Integer, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            else
            {
                // An empty integer part reads as "0", so a fraction "5" alone gives 0.5.
                string text = (state.Integer.Length == 0 ? "0" : state.Integer)
                    + (state.Fraction.Length > 0 ? "." + state.Fraction : string.Empty);
                v = decimal.Parse(text, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
                if (state.Exponent.Length > 0)
                {
                    int exp = int.Parse(state.Exponent, CultureInfo.InvariantCulture);
                    // The exponent is applied by repeated multiplication or division by 10:
                    // "1.2345" with "03" gives 1234.5.
                    for (int i = 0; i < exp; i++)
                    {
                        if (state.IsExponentNegative) v /= 10;
                        else v *= 10;
                    }
                }
            }
            // Undoes the format's scale: "12.5" read for a percent format gives 0.125.
            v /= _scale;
        }
        catch (OverflowException)
        {
            // Too many digits, or an exponent pushing past the decimal range, becomes
            // decimal.MaxValue, which then still takes the edited sign.
            v = decimal.MaxValue;
        }
        SetValue(state.IsNegative ? -v : v);
    }

    // scale and kind of the format the value was last written in (the digits are read back for it)
    decimal _scale = 1;
    bool _hex;
}

/// <summary>The display pattern of the numeric box for positive or negative values: literal text
/// with slots for the integer digits (\u0001), the fraction (\u0002) and the exponent (\u0003),
/// and the separators, signs and digit limits of the format.</summary>
internal class SignedFormat
{
    readonly NumericBoxEditor _owner;
    readonly bool _negative;

    internal SignedFormat(NumericBoxEditor owner, bool negative)
    {
        _owner = owner;
        _negative = negative;
        // Default patterns until InitData runs: plain digits, with a leading minus for the
        // negative format.
        Pattern = negative ? "-\u0001\u0002" : "\u0001\u0002";
    }

    internal string Pattern { get; private set; }
    internal string DecimalSeparator { get; private set; } = ".";
    internal string GroupSeparator { get; private set; } = string.Empty;
    internal int[] GroupSizes { get; private set; } = new int[0];
    internal string NegativeSign { get; private set; } = "-";
    internal string PositiveSign { get; private set; } = "+";
    internal bool AllowsFraction { get; private set; } = true;
    internal bool AllowsExponent { get; private set; }
    internal bool UsesExponent { get; private set; }
    internal bool IsHex { get; private set; }
    internal int MaxIntegerDigits { get; private set; } = 28;
    internal int MaxFractionDigits { get; private set; } = 10;
    internal int MinFractionDigits { get; private set; }
    /// <summary>100 for percent formats (the value shows multiplied by it).</summary>
    internal decimal Scale { get; private set; } = 1;

    /// <summary>The editor has the focus: the formats are rebuilt before typed text is parsed.</summary>
    internal bool IsEditing { get { return _owner.IsEditorFocused; } }

    internal bool HasLeadingMinus
    {
        get { int m = Pattern.IndexOf(NegativeSign, StringComparison.Ordinal); return _negative && m >= 0 && m < Pattern.IndexOf('\u0001'); }
    }

    internal bool HasTrailingMinus
    {
        get { int m = Pattern.LastIndexOf(NegativeSign, StringComparison.Ordinal); return _negative && m > Pattern.IndexOf('\u0001'); }
    }

    /// <summary>Builds the format from a standard ("N2", "C" ...) or custom ("#,##0.00") mask; the
    /// negative format of a mask borrowed from the positive section puts the minus sign first.</summary>
    internal void InitData(NumberFormatInfo nfi, string mask, bool isSimpleMask, bool isCurrentPattern)
    {
        // Every property is reset first, so rebuilding from another mask keeps nothing from the
        // previous one.
        NegativeSign = nfi.NegativeSign;
        PositiveSign = nfi.PositiveSign;
        DecimalSeparator = nfi.NumberDecimalSeparator;
        GroupSeparator = string.Empty;
        GroupSizes = new int[0];
        AllowsFraction = true;
        AllowsExponent = UsesExponent = IsHex = false;
        Scale = 1;
        MinFractionDigits = 0;
        int places = _owner.DecimalPlaces;
        // A negative DecimalPlaces on the owner means no fixed count, allowing up to 10 fraction
        // digits.
        MaxFractionDigits = places >= 0 ? places : 10;
        MaxIntegerDigits = 28;
        string minus = NegativeSign;
        string number = "\u0001\u0002";
        string pattern;
        if (isSimpleMask)
        {
            char kind = mask.Length == 0 ? 'G' : char.ToUpperInvariant(mask[0]);
            int precision = mask.Length > 1 ? int.Parse(mask.Substring(1), CultureInfo.InvariantCulture) : -1;
            // A precision in the mask wins over the owner's DecimalPlaces, which wins over the
            // culture default: "N" with DecimalPlaces -1 and NumberDecimalDigits 2 gives 2; "N4"
            // gives 4.
            int Digits(int dflt) { return precision >= 0 ? precision : places >= 0 ? places : dflt; }
            switch (kind)
            {
                case 'N':
                    GroupSeparator = nfi.NumberGroupSeparator;
                    GroupSizes = nfi.NumberGroupSizes;
                    // With Max equal to Min the fraction length is fixed, so FormatTo keeps
                    // trailing zeros.
                    MaxFractionDigits = MinFractionDigits = Digits(nfi.NumberDecimalDigits);
                    // The array follows the NumberNegativePattern values 0 to 4, "(n)", "-n", "-
                    // n", "n-", "n -"; larger values take the last one.
                    pattern = !_negative ? number : new[] { "(" + number + ")", minus + number, minus + " " + number, number + minus, number + " " + minus }[Math.Min(4, nfi.NumberNegativePattern)];
                    break;
                case 'F':
                    MaxFractionDigits = MinFractionDigits = Digits(nfi.NumberDecimalDigits);
                    pattern = _negative ? minus + number : number;
                    break;
                case 'D':
                    AllowsFraction = false;
                    MaxFractionDigits = 0;
                    pattern = _negative ? minus + number : number;
                    break;
                case 'X':
                    IsHex = true;
                    AllowsFraction = false;
                    MaxFractionDigits = 0;
                    // 16 hex digits fill a ulong, the type FormatTo and ParseFrom use for hex.
                    MaxIntegerDigits = 16;
                    pattern = number;
                    break;
                case 'E':
                    AllowsExponent = UsesExponent = true;
                    MaxFractionDigits = MinFractionDigits = Digits(6);
                    number = "\u0001\u0002E\u0003";
                    pattern = _negative ? minus + number : number;
                    break;
                case 'C':
                    {
                        DecimalSeparator = nfi.CurrencyDecimalSeparator;
                        GroupSeparator = nfi.CurrencyGroupSeparator;
                        GroupSizes = nfi.CurrencyGroupSizes;
                        MaxFractionDigits = MinFractionDigits = Digits(nfi.CurrencyDecimalDigits);
                        string c = nfi.CurrencySymbol;
                        // Positive and negative currency layouts follow the order of
                        // NumberFormatInfo's CurrencyPositivePattern and CurrencyNegativePattern
                        // values, and out-of-range values take the last entry.
                        string pos = new[] { c + number, number + c, c + " " + number, number + " " + c }[Math.Min(3, nfi.CurrencyPositivePattern)];
                        string[] neg =
                        {
                            "(" + c + number + ")", minus + c + number, c + minus + number, c + number + minus,
                            "(" + number + c + ")", minus + number + c, number + minus + c, number + c + minus,
                            minus + number + " " + c, minus + c + " " + number, number + " " + c + minus, c + " " + number + minus,
                            c + " " + minus + number, number + minus + " " + c, "(" + c + " " + number + ")", "(" + number + " " + c + ")",
                        };
                        pattern = _negative ? neg[Math.Min(15, nfi.CurrencyNegativePattern)] : pos;
                        break;
                    }
                case 'P':
                    {
                        DecimalSeparator = nfi.PercentDecimalSeparator;
                        GroupSeparator = nfi.PercentGroupSeparator;
                        GroupSizes = nfi.PercentGroupSizes;
                        MaxFractionDigits = MinFractionDigits = Digits(nfi.PercentDecimalDigits);
                        // The shown number is the value times 100, so 0.125 shows as 12.5 in the
                        // percent layout.
                        Scale = 100;
                        string p = nfi.PercentSymbol;
                        string pos = new[] { number + " " + p, number + p, p + number, p + " " + number }[Math.Min(3, nfi.PercentPositivePattern)];
                        string[] neg =
                        {
                            minus + number + " " + p, minus + number + p, minus + p + number, p + minus + number,
                            p + number + minus, number + minus + p, number + p + minus, minus + p + " " + number,
                            number + " " + p + minus, p + " " + number + minus, p + " " + minus + number, number + minus + " " + p,
                        };
                        pattern = _negative ? neg[Math.Min(11, nfi.PercentNegativePattern)] : pos;
                        break;
                    }
                default:
                    AllowsExponent = true;
                    // General and unknown letters keep the owner's fraction digits unless the mask
                    // gives a precision, and they accept an exponent.
                    if (precision >= 0) MaxFractionDigits = precision;
                    pattern = _negative ? minus + number : number;
                    break;
            }
        }
        else
        {
            pattern = ParseCustom(mask, nfi);
            // A custom mask gives the negative format no minus of its own, so with
            // isCurrentPattern one is put in front.
            if (_negative && isCurrentPattern) pattern = minus + pattern;
        }
        Pattern = pattern;
    }

    /// <summary>Turns a custom mask ('0' and '#' digits, ',' groups, '.' the fraction, 'E' an exponent,
    /// '%' a percent, quoted or escaped literals) into a pattern.</summary>
    string ParseCustom(string mask, NumberFormatInfo nfi)
    {
        var sb = new StringBuilder();
        bool inNumber = false, seenDot = false, grouped = false;
        int fraction = 0, minFraction = 0;
        for (int i = 0; i < mask.Length; i++)
        {
            char ch = mask[i];
            switch (ch)
            {
                case '0': case '#':
                    // The first digit placeholder opens the integer slot; later ones add nothing
                    // to the pattern.
                    if (!inNumber) { sb.Append('\u0001'); inNumber = true; }
                    // Each placeholder after the dot adds a fraction digit, and MinFraction is the
                    // position of the last '0': "0.0#" allows 2 and requires 1.
                    if (seenDot) { fraction++; if (ch == '0') minFraction = fraction; }
                    break;
                case ',':
                    // A comma counts only between integer placeholders; one before any digit or
                    // after the dot is dropped.
                    if (inNumber && !seenDot) grouped = true;
                    break;
                case '.':
                    if (!inNumber) { sb.Append('\u0001'); inNumber = true; }
                    // Only the first '.' places the fraction slot; later dots add nothing.
                    if (!seenDot) { seenDot = true; sb.Append('\u0002'); }
                    break;
                case 'E': case 'e':
                    if (inNumber && i + 1 < mask.Length && (mask[i + 1] == '+' || mask[i + 1] == '-' || mask[i + 1] == '0'))
                    {
                        sb.Append(ch).Append('\u0003');
                        AllowsExponent = UsesExponent = true;
                        i++;
                        while (i + 1 < mask.Length && mask[i + 1] == '0') i++;
                    }
                    else sb.Append(ch);
                    break;
                case '%':
                    Scale = 100;
                    sb.Append(nfi.PercentSymbol);
                    break;
                case '\\':
                    // The escaped character is copied literally; a trailing backslash is dropped.
                    if (i + 1 < mask.Length) sb.Append(mask[++i]);
                    break;
                case '\'': case '"':
                    // An unclosed quote takes the rest of the mask as literal text.
                    int end = mask.IndexOf(ch, i + 1);
                    if (end < 0) end = mask.Length;
                    sb.Append(mask, i + 1, end - i - 1);
                    i = end;
                    break;
                default:
                    sb.Append(ch);
                    break;
            }
        }
        // A mask with no placeholders still gets an integer slot, placed after its literals.
        if (!inNumber) sb.Append('\u0001');
        if (!seenDot)
        {
            AllowsFraction = false;
            int at = sb.ToString().IndexOf('\u0001');
            sb.Insert(at + 1, '\u0002');
        }
        if (grouped)
        {
            GroupSeparator = nfi.NumberGroupSeparator;
            GroupSizes = nfi.NumberGroupSizes;
        }
        // Placeholders after the dot set both limits: "#,##0.00" gives 2 and 2; with no dot, no
        // fraction digits are allowed.
        MaxFractionDigits = seenDot ? fraction : 0;
        MinFractionDigits = minFraction;
        return sb.ToString();
    }
}
