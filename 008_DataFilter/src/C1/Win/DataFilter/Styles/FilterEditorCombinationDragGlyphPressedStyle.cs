namespace C1.Win.DataFilter.Styles
{
    /// <summary>
    ///  Glyph pressed style.
    /// </summary>
    public class FilterEditorCombinationDragGlyphPressedStyle : BaseSubItemStyle
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FilterEditorCombinationDragGlyphPressedStyle"/> class.
        /// </summary>
        public FilterEditorCombinationDragGlyphPressedStyle()
        {
        }
    }
}
