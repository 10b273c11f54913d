/*
 * Internal vertical alignment choices; Top is zero, so it is the default.
 */
namespace C1.Win.Themes.Shared {
    internal enum AlignVertEnum {
        Top,
        Center,
        Bottom,
    }
}
