/*
 * Created by NewExpressionDropDownListStyle as its Hot sub-style.
 */
namespace C1.Win.DataFilter.Styles
{
    /// <summary>
    /// Hot style.
    /// </summary>
    public class NewExpressionDropDownListHotStyle : BaseSubItemStyle
    {
        /// <summary>
        /// Internal, so only code in this assembly can create it.
        /// </summary>
        internal NewExpressionDropDownListHotStyle()
            : base()
        {
            // Mirrors the list's AddList root path, with Hot replacing Default.
            Root = "C1DataFilter\\C1FilterEditor\\CombinationNode\\AddList\\Hot";
        }
    }
}
