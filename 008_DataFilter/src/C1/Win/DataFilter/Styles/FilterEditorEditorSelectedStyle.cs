namespace C1.Win.DataFilter.Styles
{
	/// <summary>
	/// Editor selected style.
	/// </summary>
	public class FilterEditorEditorSelectedStyle : BaseSubItemStyle
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FilterEditorEditorSelectedStyle"/> class.
		/// </summary>
		public FilterEditorEditorSelectedStyle()
			: base()
		{
		}
	}
}
