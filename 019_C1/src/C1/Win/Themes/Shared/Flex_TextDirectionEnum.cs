/*
 * Byte-backed text direction, Normal at zero; same members as TextDirection.
 */
namespace C1.Win.Themes.Shared {
    internal enum Flex_TextDirectionEnum : byte {
        Normal,
        Up,
        Down,
    }
}
