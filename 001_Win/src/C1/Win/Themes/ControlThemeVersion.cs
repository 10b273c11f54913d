namespace C1.Win.Themes
{
    internal class ControlThemeVersion
    {
        /// <summary>
        /// The min required version of theme
        /// </summary>
        public static readonly string Min = "1.0 5.0.20133.12";
        /// <summary>
        /// The current version for the Themes class
        /// </summary>
        public static readonly string Current = "1.1 5.0.20141.20";
    }
}
