using System.Globalization;

/// <summary>
/// Number formatting for XPS markup (XpsDocumentBuilder calls it): invariant culture, no exponent, at
/// most four decimals, as XPS attribute values are written.
/// </summary>
internal static class XpsNumberFormat
{
    internal static string Format(double value)
    {
        return value.ToString("0.####", CultureInfo.InvariantCulture);
    }
}
