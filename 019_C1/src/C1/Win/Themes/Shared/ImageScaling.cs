/*
 * Image scaling modes; Clip is the zero default, Hide the last.
 */
namespace C1.Win.Themes.Shared {
    internal enum ImageScaling {
        Clip,
        Stretch,
        Scale,
        Tile,
        TileStretch,
        TileStretchHorizontal,
        TileStretchVertical,
        Hide,
    }
}
