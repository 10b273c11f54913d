/*
 * Dock sizing modes; Normal is the zero default value.
 */
namespace C1.Win.Themes.Shared {
    internal enum Dock_SizeMode {
        Normal,
        Fit,
        FillToEnd,
    }
}
