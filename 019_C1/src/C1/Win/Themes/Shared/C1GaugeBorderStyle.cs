/*
 * Gauge border line styles; None is the zero default, then dash patterns.
 */
namespace C1.Win.Themes.Shared {
    internal enum C1GaugeBorderStyle {
        None,
        Solid,
        Dash,
        Dot,
        DashDot,
        DashDotDot,
    }
}
