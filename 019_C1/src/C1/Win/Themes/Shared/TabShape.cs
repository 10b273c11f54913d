/*
 * Tab shapes; Rectangle is the zero default, Office365 the last.
 */
namespace C1.Win.Themes.Shared {
    internal enum TabShape {
        Rectangle,
        Rounded,
        Sloping,
        Office365,
    }
}
