/*
 * Byte-backed alignment values; NotSet is zero, the default when nothing is assigned.
 */
namespace C1.Win.Themes.Shared {
    internal enum Alignment : byte {
        NotSet,
        Near,
        Far,
        Center,
        Spread,
    }
}
