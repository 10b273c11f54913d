namespace C1.Win.DataFilter.Styles
{
	/// <summary>
	/// Editor disabled style.
	/// </summary>
	public class FilterEditorEditorDisabledStyle : BaseSubItemStyle
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FilterEditorEditorDisabledStyle"/> class.
		/// </summary>
		public FilterEditorEditorDisabledStyle()
			: base()
		{
		}
	}
}
