using System.Drawing.Printing;

using C1.Framework;
using C1.Win.Themes;
using C1.Win.DataFilter;
using C1.Win.DataFilter.Localization;
using System.Drawing.Drawing2D;

namespace C1.Win.DataFilter.Styles
{
    /// <summary>
    /// Style containing display attributes that determine the general appearance of the expression types drop-down list on the screen.
    /// </summary>
    public class NewExpressionDropDownListStyle : BaseDropDownListStyle
    {
        /// <summary>
        /// The list for new expressions is stored in the theme under AddList. A mismatched path
        /// would make its values resolve from a different key.
        /// </summary>
        internal NewExpressionDropDownListStyle()
            : base()
        {
            // Default key for the list. Hot and Items each use their own sibling keys.
            Root = "C1DataFilter\\C1FilterEditor\\CombinationNode\\AddList\\Default";

            Hot = new NewExpressionDropDownListHotStyle();

            // Items adds its own Default and Hot keys under AddList\Items.
            Items = new NewExpressionDropDownItemStyle();
        }
    }
}
