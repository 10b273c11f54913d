/*
 * Ribbon lightness choices: DarkGray at zero, then LightGray and White.
 */
namespace C1.Win.Themes.Shared {
    internal enum Ribbon_ThemeLightness {
        DarkGray,
        LightGray,
        White,
    }
}
