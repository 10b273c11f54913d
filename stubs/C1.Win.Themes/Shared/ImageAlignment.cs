// Stand-in for the theme library's image alignment (C1.Win.Themes.Shared): where an image sits in
// the rectangle it is drawn in.
namespace C1.Win.Themes.Shared
{
    public enum ImageAlignment
    {
        LeftTop, CenterTop, RightTop, LeftCenter, CenterCenter, RightCenter, LeftBottom, CenterBottom, RightBottom
    }
}
