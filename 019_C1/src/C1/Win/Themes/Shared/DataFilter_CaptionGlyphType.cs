/*
 * Caption glyph kinds for the data filter; Default is zero.
 */
namespace C1.Win.Themes.Shared {
    internal enum DataFilter_CaptionGlyphType {
        Default,
        Arrow,
    }
}
