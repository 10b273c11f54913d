/*
 * Holds the minimum and current theme version strings as shared read-only values.
 */
namespace C1.Win.Themes
{
    internal class ControlThemeVersion
    {
        public ControlThemeVersion() { }
        public static readonly string Min = "1.0 5.0.20133.12";
        public static readonly string Current = "1.1 5.0.20141.20";
    }
}
