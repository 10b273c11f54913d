/*
 * Created by OperationDropDownListStyle as its Hot sub-style.
 */
namespace C1.Win.DataFilter.Styles
{
	/// <summary>
	/// Hot style.
	/// </summary>
	public class OperationDropDownListHotStyle : BaseSubItemStyle
	{
		internal OperationDropDownListHotStyle()
			: base()
		{
			// Mirrors the owning list's root path, with Hot replacing Default.
			Root = "C1DataFilter\\C1FilterEditor\\OperationNode\\OperationList\\Hot";
		}
	}
}
