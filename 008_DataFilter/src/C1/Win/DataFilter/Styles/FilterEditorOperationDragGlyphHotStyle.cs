namespace C1.Win.DataFilter.Styles
{
    /// <summary>
    /// Glyph hot style.
    /// </summary>
    public class FilterEditorOperationDragGlyphHotStyle : BaseSubItemStyle
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FilterEditorOperationDragGlyphHotStyle"/> class.
        /// </summary>
        public FilterEditorOperationDragGlyphHotStyle()
        {
        }
    }
}
