namespace C1.Win.DataFilter.Styles
{
	/// <summary>
	/// Editor hot style.
	/// </summary>
	public class FilterEditorEditorHotStyle : BaseSubItemStyle
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FilterEditorEditorHotStyle"/> class.
		/// </summary>
		public FilterEditorEditorHotStyle()
			: base()
		{
		}
	}
}
