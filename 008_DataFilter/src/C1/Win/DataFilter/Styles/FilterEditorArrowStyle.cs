using C1.Framework;
using C1.Win.Themes;
using C1.Win.DataFilter.Localization;

namespace C1.Win.DataFilter.Styles
{
    /// <summary>
    /// Style containing display attributes that determine the general appearance 
    /// of the drop-down down arrow button on the screen.
    /// </summary>
    public class FilterEditorArrowStyle : BaseItemStyle
    {
        /// <summary>
        /// Hot and Pressed are separate instances, owned only by this arrow.
        /// </summary>
        internal FilterEditorArrowStyle()
            : base()
        {
            Hot = new FilterEditorArrowHotStyle();
            Pressed = new FilterEditorArrowPressedStyle();
        }
    }
}
