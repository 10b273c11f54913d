namespace C1.Win.DataFilter.Styles
{
	/// <summary>
	/// The style of hot item.
	/// </summary>
	public class PropertyDropDownItemHotStyle : BaseDropDownSubItemStyle
	{
		/// <summary>
		/// Sets the theme key for the hot item in the property list.
		/// </summary>
		internal PropertyDropDownItemHotStyle()
			: base()
		{
			// Sits under PropertyList\Items beside the Default item key.
			Root = "C1DataFilter\\C1FilterEditor\\OperationNode\\PropertyList\\Items\\Hot";
		}
	}
}
