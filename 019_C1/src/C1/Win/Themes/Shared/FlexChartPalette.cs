/*
 * Named FlexChart color palettes with Standard at zero as the default; Custom is listed last,
 * after every predefined palette.
 */
namespace C1.Win.Themes.Shared {
    internal enum FlexChartPalette
    {
        Standard,
        Cocoa,
        Coral,
        Dark,
        Highcontrast,
        Light,
        Midnight,
        Modern,
        Organic,
        Slate,
        Zen,
        Cyborg,
        Superhero,
        Flatly,
        Darkly,
        Cerulean,
        Custom
    }
}
