namespace C1.Win.DataFilter.Styles
{
    /// <summary>
    /// Glyph hot style.
    /// </summary>
    public class FilterEditorCombinationRemoveGlyphHotStyle : BaseSubItemStyle
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FilterEditorCombinationRemoveGlyphHotStyle"/> class.
        /// </summary>
        public FilterEditorCombinationRemoveGlyphHotStyle()
        {
        }
    }
}
