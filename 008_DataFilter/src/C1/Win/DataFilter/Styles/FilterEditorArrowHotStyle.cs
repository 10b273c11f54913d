namespace C1.Win.DataFilter.Styles
{
	/// <summary>
	/// Arrow hot style.
	/// </summary>
	public class FilterEditorArrowHotStyle : BaseSubItemStyle
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FilterEditorArrowHotStyle"/> class.
		/// </summary>
		public FilterEditorArrowHotStyle()
			: base()
		{
		}
	}
}
