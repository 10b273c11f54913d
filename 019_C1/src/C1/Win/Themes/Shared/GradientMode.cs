/*
 * Gradient fill directions; None is the zero default, Radial the last.
 */
namespace C1.Win.Themes.Shared {
    internal enum GradientMode {
        None,
        Horizontal,
        Vertical,
        DiagonalDown,
        DiagonalUp,
        Radial,
    }
}
