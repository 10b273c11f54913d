using C1.Framework;
using C1.Win.Themes;
using C1.Win.DataFilter.Localization;

namespace C1.Win.DataFilter.Styles
{
    /// <summary>
    /// Style containing display attributes that determine the general appearance 
    /// of the remove expression button glyph on the screen.
    /// </summary>
    public class FilterEditorCombinationRemoveGlyphStyle : BaseItemStyle
    {
        /// <summary>
        /// Hot and Pressed get their own instances, so this remove glyph never shares state with
        /// the drag glyph or with the operation node's glyphs.
        /// </summary>
        internal FilterEditorCombinationRemoveGlyphStyle()
            : base()
        {
            Hot = new FilterEditorCombinationRemoveGlyphHotStyle();
            Pressed = new FilterEditorCombinationRemoveGlyphPressedStyle();
        }
    }
}
