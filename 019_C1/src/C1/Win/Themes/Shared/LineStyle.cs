/*
 * Line styles; None is the zero default, then Single and others.
 */
namespace C1.Win.Themes.Shared {
    internal enum LineStyle  {
        None,
        Single,
        Double,
        Raised,
        Inset,
    }
}
