using System.Drawing.Printing;
using System.Drawing.Drawing2D;

using C1.Framework;
using C1.Win.Themes;
using C1.Win.DataFilter;
using C1.Win.DataFilter.Localization;

namespace C1.Win.DataFilter.Styles
{
	/// <summary>
	/// Style containing display attributes that determine the general appearance of the operation types drop-down list on the screen.
	/// </summary>
	public class OperationDropDownListStyle : BaseDropDownListStyle
	{
		/// <summary>
		/// The list, its Hot state and its Items all resolve under OperationNode\OperationList.
		/// </summary>
		internal OperationDropDownListStyle()
			: base()
		{
			// Default key for the list. The Hot and Items keys are siblings of it.
			Root = "C1DataFilter\\C1FilterEditor\\OperationNode\\OperationList\\Default";

			Hot = new OperationDropDownListHotStyle();
			
			// Items adds its own Default and Hot keys.
			Items = new OperationDropDownItemStyle();
		}
	}
}
