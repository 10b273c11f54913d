namespace C1.Win.DataFilter.Styles
{
    /// <summary>
    /// Glyph pressed style.
    /// </summary>
    public class FilterEditorIndeterminateGlyphPressedStyle : BaseSubItemStyle
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FilterEditorIndeterminateGlyphPressedStyle"/> class.
        /// </summary>
        public FilterEditorIndeterminateGlyphPressedStyle()
        {
        }
    }
}
