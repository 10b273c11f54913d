using System.Globalization;

/// <summary>
/// Number formatting for XPS markup (XpsDocumentBuilder calls it as dc.b): invariant culture, no exponent, at
/// most four decimals, as XPS attribute values are written.
/// </summary>
internal static class dc
{
    internal static string b(double value)
    {
        return value.ToString("0.####", CultureInfo.InvariantCulture);
    }
}
