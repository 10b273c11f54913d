using C1.Framework;
using C1.Win.Themes;
using C1.Win.DataFilter;
using C1.Win.DataFilter.Localization;


namespace C1.Win.DataFilter.Styles
{
	/// <summary>
	/// Style containing display attributes that determine the general appearance of the logical operators drop-down list items on the screen.
	/// </summary>
	public class CombinationDropDownItemStyle : BaseDropDownItemStyle
	{
		/// <summary>
		/// Sets its own theme key, then adds a Hot child with a key that sits next to it.
		/// </summary>
		internal CombinationDropDownItemStyle()
			: base()
		{
			// Must share the Items prefix with the Hot style so that both resolve within the same
			// theme branch.
			Root = "C1DataFilter\\C1FilterEditor\\CombinationNode\\CombinationList\\Items\\Default";

			Hot = new CombinationDropDownItemHotStyle();
		}
	}
}
