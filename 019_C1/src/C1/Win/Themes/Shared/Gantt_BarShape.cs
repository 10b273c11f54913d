/*
 * Gantt bar shapes; None is zero, followed by bar, line and frame variants.
 */
namespace C1.Win.Themes.Shared
{
    internal enum Gantt_BarShape
    {
        None,
        ThickBar,
        TopBar,
        MiddleBar,
        BottomBar,
        TopLine,
        MiddleLine,
        BottomLine,
        Frame,
        HalfFrame,
    }
}
