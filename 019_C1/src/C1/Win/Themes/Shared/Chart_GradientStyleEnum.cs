/*
 * Chart gradient fill styles, None at zero; same names and order as C1MapGradientStyle, so their
 * values line up.
 */
namespace C1.Win.Themes.Shared {
    internal enum Chart_GradientStyleEnum {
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
        FromCenter
    }
}
