using C1.Framework;
using C1.Win.Themes;
using C1.Win.DataFilter;
using C1.Win.DataFilter.Localization;


namespace C1.Win.DataFilter.Styles
{
    /// <summary>
    /// Style containing display attributes that determine the general appearance of the expression types drop-down list items on the screen.
    /// </summary>
    public class NewExpressionDropDownItemStyle : BaseDropDownItemStyle
    {
        /// <summary>
        /// The item key lives under AddList\Items. The Hot child uses a sibling key.
        /// </summary>
        internal NewExpressionDropDownItemStyle()
            : base()
        {
            // The AddList path is shared with NewExpressionDropDownListStyle. Both must be renamed
            // together.
            Root = "C1DataFilter\\C1FilterEditor\\CombinationNode\\AddList\\Items\\Default";

            Hot = new NewExpressionDropDownItemHotStyle();
        }
    }
}
