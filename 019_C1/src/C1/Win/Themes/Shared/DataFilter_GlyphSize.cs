/*
 * Glyph sizes for the data filter, with Small at zero as default.
 */
namespace C1.Win.Themes.Shared {
    internal enum DataFilter_GlyphSize {
        Small,
        Medium,
        Large,
    }
}
