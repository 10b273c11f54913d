namespace C1.Win.DataFilter.Styles
{
    /// <summary>
    /// Glyph pressed style.
    /// </summary>
    public class FilterEditorCombinationRemoveGlyphPressedStyle : BaseSubItemStyle
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FilterEditorCombinationRemoveGlyphPressedStyle"/> class.
        /// </summary>
        public FilterEditorCombinationRemoveGlyphPressedStyle()
        {
        }
    }
}
