/*
 * Selection display modes: Default at zero, or LeftBorderLine.
 */
namespace C1.Win.Themes.Shared {
    internal enum SelectionView {
        Default,
        LeftBorderLine,
    }
}
