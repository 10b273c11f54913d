/*
 * Byte-backed radial menu tooltip positions; None is the zero default.
 */
namespace C1.Win.Themes.Shared {
    internal enum RadialMenuTooltipPosition : byte {
        None,
        Left,
        Top,
        Right,
        Bottom,
    }
}
