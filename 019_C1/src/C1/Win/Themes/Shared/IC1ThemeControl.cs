/*
 * Contract by which a themed control receives a theme, passed as object.
 */
namespace C1.Win.Themes.Shared {
    internal interface IC1ThemeControl {
        void ThemeChanged(object theme);
    }
}
