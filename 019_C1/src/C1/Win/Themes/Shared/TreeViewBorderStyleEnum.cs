/*
 * Tree view border styles; ColumnsHeaderOnly is zero, so it, not None, is the default.
 */
namespace C1.Win.Themes.Shared {
    internal enum TreeViewBorderStyleEnum {
        ColumnsHeaderOnly,
        None,
        ColumnsLineOnly,
        Full,
    }
}
