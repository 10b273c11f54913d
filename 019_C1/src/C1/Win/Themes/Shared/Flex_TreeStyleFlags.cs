/*
 * Byte-backed tree styles numbered 0 through 13; combined looks like SymbolsAndBar are their own
 * members.
 */
namespace C1.Win.Themes.Shared {
    internal enum Flex_TreeStyleFlags : byte {
        None,
        Lines,
        Symbols,
        ButtonBar,
        Leaf,
        Columns,

        Complete,
        Simple,
        CompleteLeaf,
        SimpleLeaf,
        SimpleColumns,
        SimpleLeafColumns,

        SymbolsAndColumns,
        SymbolsAndBar,
    }
}
