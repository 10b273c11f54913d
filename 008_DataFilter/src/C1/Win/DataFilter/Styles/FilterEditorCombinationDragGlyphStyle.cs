using C1.Framework;
using C1.Win.Themes;
using C1.Win.DataFilter.Localization;

namespace C1.Win.DataFilter.Styles
{
    /// <summary>
    /// Style containing display attributes that determine the general appearance of the drag expression button glyph on the screen.
    /// </summary>
    public class FilterEditorCombinationDragGlyphStyle : BaseItemStyle
    {
        /// <summary>
        /// Gets its own Hot and Pressed instances, kept apart from the remove glyph and the
        /// operation node's drag glyph.
        /// </summary>
        internal FilterEditorCombinationDragGlyphStyle()
            : base()
        {
            Hot = new FilterEditorCombinationDragGlyphHotStyle();
            Pressed = new FilterEditorCombinationDragGlyphPressedStyle();
        }
    }
}
