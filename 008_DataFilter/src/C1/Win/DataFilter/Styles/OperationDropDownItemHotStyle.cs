namespace C1.Win.DataFilter.Styles
{
	/// <summary>
	/// The style of hot item.
	/// </summary>
	public class OperationDropDownItemHotStyle : BaseDropDownSubItemStyle
	{
		/// <summary>
		/// Sets the theme key for the hot item in the operation list.
		/// </summary>
		internal OperationDropDownItemHotStyle()
			: base()
		{
			// Sits under OperationList\Items beside the Default item key.
			Root = "C1DataFilter\\C1FilterEditor\\OperationNode\\OperationList\\Items\\Hot";
		}
	}
}
