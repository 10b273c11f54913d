/*
 * Dash styles for map lines; Solid is zero, so unset values read as Solid.
 */
namespace C1.Win.Themes.Shared {
    internal enum C1MapDashStyle {
        Solid,
        Dash,
        Dot,
        DashDot,
        DashDotDot,
    }
}
