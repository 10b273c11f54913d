using C1.Framework;
using C1.Win.Themes;
using C1.Win.DataFilter.Localization;

namespace C1.Win.DataFilter.Styles
{
    /// <summary>
    /// Style containing display attributes that determine the general appearance 
    /// of the remove expression button glyph on the screen.
    /// </summary>
    public class FilterEditorOperationRemoveGlyphStyle : BaseItemStyle
    {
        /// <summary>
        /// Hot and Pressed get their own instances, separate from every other glyph.
        /// </summary>
        internal FilterEditorOperationRemoveGlyphStyle()
            : base()
        {
            Hot = new FilterEditorOperationRemoveGlyphHotStyle();
            Pressed = new FilterEditorOperationRemoveGlyphPressedStyle();
        }
    }
}
