using C1.Framework;
using C1.Win.Themes;
using C1.Win.DataFilter;
using C1.Win.DataFilter.Localization;

namespace C1.Win.DataFilter.Styles
{
	/// <summary>
	/// Style containing display attributes that determine the general appearance of the data source properties drop-down list items on the screen.
	/// </summary>
	public class PropertyDropDownItemStyle : BaseDropDownItemStyle
	{
		/// <summary>
		/// Sets the item key and its Hot sibling under PropertyList\Items.
		/// </summary>
		internal PropertyDropDownItemStyle()
			: base()
		{
			// Must share the Items prefix with PropertyDropDownItemHotStyle.
			Root = "C1DataFilter\\C1FilterEditor\\OperationNode\\PropertyList\\Items\\Default";

			Hot = new PropertyDropDownItemHotStyle();
		}
	}
}
