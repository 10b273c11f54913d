/*
 * Byte-backed marquee border modes: None at zero, or CellRange.
 */
namespace C1.Win.Themes.Shared {
    internal enum Flex_MarqueeBorderMode : byte  {
        None,
        CellRange,
    }
}
