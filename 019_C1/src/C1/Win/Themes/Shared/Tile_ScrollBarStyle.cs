/*
 * Tile scroll bar styles; Default is zero, then System and Windows11.
 */
namespace C1.Win.Themes.Shared {
    internal enum Tile_ScrollBarStyle {
        Default,
        System,
        Windows11
    }
}
