/*
 * Byte-backed border directions; Both is the zero default, BothDifferent the last.
 */
namespace C1.Win.Themes.Shared {
    internal enum Flex_BorderDirEnum : byte {
        Both,
        Horizontal,
        Vertical,
        BothDifferent
    }
}
