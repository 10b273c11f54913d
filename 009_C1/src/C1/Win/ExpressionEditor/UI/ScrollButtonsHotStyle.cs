using C1.Framework;
using C1.Win.ExpressionEditor.Localization;
using C1.Win.Themes;

namespace C1.Win.ExpressionEditor.UI
{
    ///<summary>
    ///The <see cref="ScrollButtonsHotStyle"/> represents style containing display attributes that determine the appearance of scrollbar buttons first button element on the screen when the cursor is over it.
    ///</summary>
    public class ScrollButtonsHotStyle : BaseItemStyle
    {
    }
}
