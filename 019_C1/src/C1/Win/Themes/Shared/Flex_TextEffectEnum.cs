/*
 * Byte-backed text effects; Flat is the zero default.
 */
namespace C1.Win.Themes.Shared {
    internal enum Flex_TextEffectEnum : byte {
        Flat,
        Raised,
        Inset,
    }
}
