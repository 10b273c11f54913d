using C1.Framework;
using C1.Win.Themes;
using C1.Win.DataFilter;
using C1.Win.DataFilter.Localization;


namespace C1.Win.DataFilter.Styles
{
	/// <summary>
	/// Style containing display attributes that determine the general appearance of the operation types drop-down list items on the screen.
	/// </summary>
	public class OperationDropDownItemStyle : BaseDropDownItemStyle
	{
		/// <summary>
		/// Sets the item key and its Hot sibling under OperationList\Items.
		/// </summary>
		internal OperationDropDownItemStyle()
			: base()
		{
			// Must share the Items prefix with OperationDropDownItemHotStyle.
			Root = "C1DataFilter\\C1FilterEditor\\OperationNode\\OperationList\\Items\\Default";

			Hot = new OperationDropDownItemHotStyle();
		}
	}
}
