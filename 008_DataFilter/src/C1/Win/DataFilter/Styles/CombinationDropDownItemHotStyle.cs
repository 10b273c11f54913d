namespace C1.Win.DataFilter.Styles
{
	/// <summary>
	/// The style of hot item.
	/// </summary>
	public class CombinationDropDownItemHotStyle : BaseDropDownSubItemStyle
	{
		/// <summary>
		/// Sets the theme key for the item under the cursor in the logical operator list.
		/// </summary>
		internal CombinationDropDownItemHotStyle()
			: base()
		{
			// Sits under Items, beside the Default path used by CombinationDropDownItemStyle.
			Root = "C1DataFilter\\C1FilterEditor\\CombinationNode\\CombinationList\\Items\\Hot";
		}
	}
}
