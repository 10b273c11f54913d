/*
 * Internal choices for horizontal alignment, with General as the zero default.
 */
namespace C1.Win.Themes.Shared {
    internal enum AlignHorzEnum {
        General,
        Near,
        Center,
        Far,
        Justify,
    }
}
