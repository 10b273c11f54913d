/*
 * Chart rotation in quarter turns; Rotate0 is the zero default.
 */
namespace C1.Win.Themes.Shared {
    internal enum Chart_RotationEnum {
        Rotate0,
        Rotate90,
        Rotate180,
        Rotate270
    }
}
