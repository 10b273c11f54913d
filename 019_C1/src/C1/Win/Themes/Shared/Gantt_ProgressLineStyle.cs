/*
 * Gantt progress line dash styles; None is the zero default.
 */
namespace C1.Win.Themes.Shared
{
    internal enum Gantt_ProgressLineStyle
    {
        None,
        Solid,
        Dash,
        Dot,
        DashDot,
        DashDotDot
    }
}
