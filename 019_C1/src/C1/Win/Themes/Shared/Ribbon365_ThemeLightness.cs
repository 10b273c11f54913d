/*
 * Ribbon lightness choices; Colorful is zero, so it is the default.
 */
namespace C1.Win.Themes.Shared {
    internal enum Ribbon365_ThemeLightness {
        Colorful,
        Black,
        DarkGray,
        White,
    }
}
