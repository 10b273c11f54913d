/*
 * Gradient fill directions for map shapes, None at zero; the members match Chart_GradientStyleEnum
 * name for name and in order.
 */
namespace C1.Win.Themes.Shared {
    internal enum C1MapGradientStyle {
        None,
        Horizontal,
        HorizontalCenter,
        Vertical,
        VerticalCenter,
        Diagonal,
        DiagonalCenter,
        DiagonalBack,
        DiagonalBackCenter,
        Radial,
        FromCenter,
    }
}
