/*
 * Chart image alignment and scaling modes; Hide is the zero default.
 */
namespace C1.Win.Themes.Shared {
    internal enum Chart_AlignImageEnum {
        Hide,
        Left,
        Right,
        Top,
        Bottom,
        Center,
        Scale,
        Stretch,
        Tile,
    }
}
