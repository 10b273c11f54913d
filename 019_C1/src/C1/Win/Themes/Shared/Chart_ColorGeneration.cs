/*
 * Chart color generation choices with explicit values: the named palettes run from Standard at 0
 * to Verve at 21, while Custom and CopyCurrentToCustom take -1 and -2, below that range.
 */
namespace C1.Win.Themes.Shared {
    internal  enum Chart_ColorGeneration {
        CopyCurrentToCustom = -2,
        Custom = -1,
        Standard = 0,
        Office = 1,
        GrayScale = 2,
        Apex = 3,
        Aspect = 4,
        Civic = 5,
        Concourse = 6,
        Equity = 7,
        Flow = 8,
        Foundry = 9,
        Median = 10,
        Metro = 11,
        Module = 12,
        Opulent = 13,
        Oriel = 14,
        Origin = 15,
        Paper = 16,
        Solstice = 17,
        Technic = 18,
        Trek = 19,
        Urban = 20,
        Verve = 21,
    }
}
