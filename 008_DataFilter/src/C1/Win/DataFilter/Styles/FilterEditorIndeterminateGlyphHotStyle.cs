namespace C1.Win.DataFilter.Styles
{
    /// <summary>
    /// Glyph hot style.
    /// </summary>
    public class FilterEditorIndeterminateGlyphHotStyle : BaseSubItemStyle
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FilterEditorIndeterminateGlyphHotStyle"/> class.
        /// </summary>
        public FilterEditorIndeterminateGlyphHotStyle()
        {
        }
    }
}
