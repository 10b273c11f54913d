/*
 * Byte-backed grid border styles; None is the zero default value.
 */
namespace C1.Win.Themes.Shared {
    internal enum Flex_BorderStyleEnum : byte {
        None,
        Flat,
        Double,
        Raised,
        Inset,
        Groove,
        Fillet,
        Dotted,
    }
}
