namespace C1.Win.DataFilter.Styles
{
    /// <summary>
    /// Glyph hot style.
    /// </summary>
    public class FilterEditorOperationRemoveGlyphHotStyle : BaseSubItemStyle
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FilterEditorOperationRemoveGlyphHotStyle"/> class.
        /// </summary>
        public FilterEditorOperationRemoveGlyphHotStyle()
        {
        }
    }
}
