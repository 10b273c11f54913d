namespace C1.Win.DataFilter.Styles
{
    /// <summary>
    /// The style of hot item.
    /// </summary>
    public class NewExpressionDropDownItemHotStyle : BaseDropDownSubItemStyle
    {
        /// <summary>
        /// Sets the theme key for the item under the cursor in the expression types list.
        /// </summary>
        internal NewExpressionDropDownItemHotStyle()
            : base()
        {
            // Must sit under AddList\Items beside the Default item key.
            Root = "C1DataFilter\\C1FilterEditor\\CombinationNode\\AddList\\Items\\Hot";
        }
    }
}
