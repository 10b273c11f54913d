/*
 * Ways to draw a background picture; Center is the zero default.
 */
namespace C1.Win.Themes.Shared {
    internal enum BackgroundPictureDrawModeEnum {
        Center,
        Stretch,
        Tile,
        Fill,
    }
}
