/*
 * Check box visual styles; System is the zero default, followed by Office and Windows looks.
 */
namespace C1.Win.Themes.Shared {
    internal enum CheckBoxStyleEnum {
        System,
        Office2007Black,
        Office2007Blue,
        Office2007Silver,
        Office2010Black,
        Office2010Blue,
        Office2010Silver,
        Office2013,
        Windows10,
        Office365White,
        Office365Black
    }
}
