/*
 * Created by CombinationDropDownListStyle as its Hot sub-style.
 */
namespace C1.Win.DataFilter.Styles
{
	/// <summary>
	/// Hot style.
	/// </summary>
	public class CombinationDropDownListHotStyle : BaseSubItemStyle
	{
		internal CombinationDropDownListHotStyle()
			: base()
		{
			// Mirrors the owning list's root path, with Hot replacing Default.
			Root = "C1DataFilter\\C1FilterEditor\\CombinationNode\\CombinationList\\Hot";
		}
	}
}
