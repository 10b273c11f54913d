/*
 * Byte-backed focus rectangle styles; None is the zero default.
 */
namespace C1.Win.Themes.Shared {
    internal enum Flex_FocusRectEnum : byte {
        None,
        Light,
        Heavy,
        Solid,
        Raised,
        Inset,
        Background,
    }
}
