using C1.Framework;
using C1.Win.ExpressionEditor.Localization;
using C1.Win.Themes;

namespace C1.Win.ExpressionEditor.UI
{
    ///<summary>
    ///The <see cref="ScrollThumbPressedStyle"/> represents style containing display attributes that determine the appearance of scrollbar thumb element on the screen when the element pressed.
    ///</summary>
    public class ScrollThumbPressedStyle : BaseItemStyle
    {
    }
}
