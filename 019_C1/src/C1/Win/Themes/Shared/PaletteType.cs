/*
 * Palette types with explicit values 2, 3, 5 and 6; no member is zero, so default(PaletteType)
 * names none.
 */
namespace C1.Win.Themes.Shared {
    internal enum PaletteType {
        Office2007 = 2,
        Office2010 = 3,
        Office2016 = 5,
        Office2016Dark = 6
    }
}
