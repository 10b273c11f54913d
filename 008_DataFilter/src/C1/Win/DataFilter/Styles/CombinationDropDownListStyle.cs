using System.Drawing.Printing;

using C1.Framework;
using C1.Win.Themes;
using C1.Win.DataFilter;
using C1.Win.DataFilter.Localization;
using System.Drawing.Drawing2D;

namespace C1.Win.DataFilter.Styles
{
	/// <summary>
	/// Style containing display attributes that determine the general appearance of the logical operators drop-down list on the screen.
	/// </summary>
	public class CombinationDropDownListStyle : BaseDropDownListStyle
	{
		/// <summary>
		/// The list, its Hot state and its Items all live under the CombinationList path of the
		/// combination node.
		/// </summary>
		internal CombinationDropDownListStyle()
			: base()
		{
			// Default key for the closed list. Hot and Items each use their own sibling keys.
			Root = "C1DataFilter\\C1FilterEditor\\CombinationNode\\CombinationList\\Default";

			Hot = new CombinationDropDownListHotStyle();
			
			// Items has its own Default and Hot keys below Items.
			Items = new CombinationDropDownItemStyle();
		}
	}
}
