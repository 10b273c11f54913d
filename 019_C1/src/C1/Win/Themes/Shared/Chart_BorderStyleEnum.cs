/*
 * Chart border styles; NotSet is zero and is kept apart from the explicit None and Empty members.
 */
namespace C1.Win.Themes.Shared {
    internal enum Chart_BorderStyleEnum {
        NotSet,
        None,
        Empty,
        Solid,
        Raised,
        Inset,
        RaisedBevel,
        InsetBevel,
        Groove,
        Fillet,
        Double,
        Dashed,
        Opaque,
    }
}
