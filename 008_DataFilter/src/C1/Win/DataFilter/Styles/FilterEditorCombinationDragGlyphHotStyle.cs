namespace C1.Win.DataFilter.Styles
{
    /// <summary>
    /// Glyph hot style.
    /// </summary>
    public class FilterEditorCombinationDragGlyphHotStyle : BaseSubItemStyle
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FilterEditorCombinationDragGlyphHotStyle"/> class.
        /// </summary>
        public FilterEditorCombinationDragGlyphHotStyle()
        {
        }
    }
}
