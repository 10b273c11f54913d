/*
 * Byte-backed text and image display modes; TextOnly is zero, None comes last.
 */
namespace C1.Win.Themes.Shared {
    internal enum Flex_DisplayEnum : byte {
        TextOnly,
        ImageOnly,
        Overlay,
        Stack,
        None,
    }
}
