using System.Drawing.Printing;

using C1.Framework;
using C1.Win.Themes;
using C1.Win.DataFilter;
using C1.Win.DataFilter.Localization;

namespace C1.Win.DataFilter.Styles
{
	/// <summary>
	/// Style containing display attributes that determine the general appearance of the data source properties drop-down list on the screen.
	/// </summary>
	public class PropertyDropDownListStyle : BaseDropDownListStyle
	{
		/// <summary>
		/// The list, its Hot state and its Items all resolve under OperationNode\PropertyList.
		/// </summary>
		internal PropertyDropDownListStyle()
			: base()
		{
			// Default key for the list. The Hot and Items keys are siblings of it.
			Root = "C1DataFilter\\C1FilterEditor\\OperationNode\\PropertyList\\Default";

			Hot = new PropertyDropDownListHotStyle();

			// Items adds its own Default and Hot keys.
			Items = new PropertyDropDownItemStyle();
		}
	}
}
