/*
 * Named image sets; Classic is the zero default value.
 */
namespace C1.Win.Themes.Shared {
    internal enum ImageSetEnum {
        Classic,
        Flat,
        XP,
        XP2,
        XP3,
        Adobe,
        OsX,
        Original,
    }
}
