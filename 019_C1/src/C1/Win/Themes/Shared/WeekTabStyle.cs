/*
 * Week tab styles: Office2007 at zero as default, or Office2016.
 */
namespace C1.Win.Themes.Shared {
    internal enum WeekTabStyle {
        Office2007,
        Office2016,
    }
}
