/*
 * Byte-backed text direction, Normal at zero, then Up and Down.
 */
namespace C1.Win.Themes.Shared {
    internal enum TextDirection : byte {
        Normal,
        Up,
        Down,
    }
}
