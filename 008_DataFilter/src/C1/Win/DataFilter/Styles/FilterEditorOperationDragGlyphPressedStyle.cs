namespace C1.Win.DataFilter.Styles
{
    /// <summary>
    ///  Glyph pressed style.
    /// </summary>
    public class FilterEditorOperationDragGlyphPressedStyle : BaseSubItemStyle
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FilterEditorOperationDragGlyphPressedStyle"/> class.
        /// </summary>
        public FilterEditorOperationDragGlyphPressedStyle()
        {
        }
    }
}
