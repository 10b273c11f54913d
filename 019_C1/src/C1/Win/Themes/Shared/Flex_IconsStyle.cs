/*
 * Byte-backed icon style choice, Default at zero or Office365.
 */
namespace C1.Win.Themes.Shared {
    internal enum Flex_IconsStyle : byte {
        Default,
        Office365,
    }
}
