/*
 * Named background gradient presets; None is zero and so the default.
 */
namespace C1.Win.Themes.Shared {
    internal enum BackgroundGradient {
        None,
        Automatic,
        Silver,
        Blue,
        Gold,
        Olive,
        Vista,
    }
}
