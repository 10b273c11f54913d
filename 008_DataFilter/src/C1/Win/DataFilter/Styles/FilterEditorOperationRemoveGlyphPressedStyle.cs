namespace C1.Win.DataFilter.Styles
{
    /// <summary>
    /// Glyph pressed style.
    /// </summary>
    public class FilterEditorOperationRemoveGlyphPressedStyle : BaseSubItemStyle
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FilterEditorOperationRemoveGlyphPressedStyle"/> class.
        /// </summary>
        public FilterEditorOperationRemoveGlyphPressedStyle()
        {
        }
    }
}
