/*
 * Ribbon theme colors; Azure is the zero default value.
 */
namespace C1.Win.Themes.Shared {
    internal enum Ribbon_ThemeColor {
        Azure,
        Blue,
        Green,
        Orange,
        Orchid,
        Red,
        Teal,
        Violet,
    }
}
