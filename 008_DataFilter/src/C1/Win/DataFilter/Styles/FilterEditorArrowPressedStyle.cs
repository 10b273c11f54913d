namespace C1.Win.DataFilter.Styles
{
	/// <summary>
	/// Arrow pressed style.
	/// </summary>
	public class FilterEditorArrowPressedStyle : BaseSubItemStyle
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FilterEditorArrowPressedStyle"/> class.
		/// </summary>
		public FilterEditorArrowPressedStyle()
			: base()
		{
		}
	}
}
