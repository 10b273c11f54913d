/*
 * Byte-backed border alignment choices; Inside is the zero default.
 */
namespace C1.Win.Themes.Shared {
    internal enum Flex_BorderAlign : byte {
        Inside,
        Center,
        Outside
    }
}
