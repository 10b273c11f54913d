/*
 * Border drawing styles for themed elements; None is the zero default.
 */
namespace C1.Win.Themes.Shared {
    internal enum BorderType {
        None,
        Flat,
        Raised,
        Inset,
        Groove,
        Fillet,
        RaisedBevel,
        InsetBevel,
    }
}
