/*
 * Positions of a foreground picture relative to text; Near is the zero default.
 */
namespace C1.Win.Themes.Shared {
    internal enum ForegroundPicturePosition {
        Near,
        Far,
        LeftOfText,
        RightOfText,
        TopOfText,
        BottomOfText,
        PictureOnly,
        TextOnly,
    }
}
