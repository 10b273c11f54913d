/*
 * Group tab styles; FullWidth is the zero default value.
 */
namespace C1.Win.Themes.Shared {
    internal enum GroupTabStyle {
        FullWidth,
        Office2007,
        Office2016,
    }
}
