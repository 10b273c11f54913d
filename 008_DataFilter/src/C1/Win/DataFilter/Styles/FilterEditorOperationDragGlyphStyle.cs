using C1.Framework;
using C1.Win.Themes;
using C1.Win.DataFilter.Localization;

namespace C1.Win.DataFilter.Styles
{
    /// <summary>
    /// Style containing display attributes that determine the general appearance of the drag expression button glyph on the screen.
    /// </summary>
    public class FilterEditorOperationDragGlyphStyle : BaseItemStyle
    {
        /// <summary>
        /// Hot and Pressed get their own instances, separate from the remove glyph.
        /// </summary>
        internal FilterEditorOperationDragGlyphStyle()
            : base()
        {
            Hot = new FilterEditorOperationDragGlyphHotStyle();
            Pressed = new FilterEditorOperationDragGlyphPressedStyle();
        }
    }
}
