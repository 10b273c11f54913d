/*
 * Two fixed version strings, a minimum and a current, each made of two space-separated parts.
 */
namespace C1.Win.Themes
{
    internal class ControlThemeVersion
    {
        public ControlThemeVersion()
        {
        }

        public static readonly string Min = "1.0 5.0.20133.12";

        public static readonly string Current = "1.1 5.0.20141.20";
    }
}
