namespace C1.Win.DataFilter.Styles
{
	/// <summary>
	/// Editor hotSelected style.
	/// </summary>
	public class FilterEditorEditorHotSelectedStyle : BaseSubItemStyle
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FilterEditorEditorHotSelectedStyle"/> class.
		/// </summary>
		public FilterEditorEditorHotSelectedStyle()
			: base()
		{
		}
	}
}
