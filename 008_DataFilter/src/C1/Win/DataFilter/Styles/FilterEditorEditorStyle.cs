using System.ComponentModel;
using C1.Framework;
using C1.Win.Themes;
using C1.Win.DataFilter.Localization;

namespace C1.Win.DataFilter.Styles
{
    /// <summary>
    /// Style containing display attributes that determine the general appearance of the editors on the screen.
    /// </summary>
    public class FilterEditorEditorStyle : BaseTextElementStyle
    {
        /// <summary>
        /// All five sub-styles must be created here. Every Should/Reset pair below dereferences
        /// them without a null check.
        /// </summary>
        internal FilterEditorEditorStyle()
            : base()
        {
            // Arrow is a BaseItemStyle with its own Hot and Pressed children. The four state
            // styles here are BaseSubItemStyle instances.
            Arrow = new FilterEditorArrowStyle();
            Hot = new FilterEditorEditorHotStyle();
            Selected = new FilterEditorEditorSelectedStyle();
            HotSelected = new FilterEditorEditorHotSelectedStyle();
            Disabled = new FilterEditorEditorDisabledStyle();
        }

        /// <summary>
        /// Gets style containing display attributes that determine the general appearance of the arrow ellement
        /// on the screen when the cursor is over it.
        /// </summary>
        [
         C1Description("FilterEditorEditorStyle.Arrow", "Gets style containing display attributes that determine the general appearance of the arrow ellement on the screen when the cursor is over it."),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
        ]
        public FilterEditorArrowStyle Arrow
        {
            // The setter is internal, so designers can only edit the arrow's contents.
            get { return (FilterEditorArrowStyle)GetProperty("Arrow"); }
            internal set { SetProperty(value, "Arrow"); }
        }

        /// <summary>
        /// Returns whether the Arrow property must be serialized (for design purpose).
        /// This method is called by the design environment to determine whether
        /// to serialize the value of the property into generated code.
        /// </summary>
        protected bool ShouldSerializeArrow()
        {
            // Serialized only when the arrow style, or its children as the arrow defines them,
            // reports a change.
            return !Arrow.IsDefault;
        }

        /// <summary>
        /// Resets the value of the Arrow property to its default value.
        /// This method is called by the design environment when the Reset
        /// context menu item is clicked for this property in the Properties window.
        /// </summary>
        protected void ResetArrow()
        {
            // Resets in place and keeps the same arrow object.
            Arrow.Reset();
        }

        /// <summary>
        /// Gets style containing display attributes that determine the general appearance of the element 
        /// on the screen when the cursor is over it.
        /// </summary>
        [
         C1Description("Style.Hot", "Gets style containing display attributes that determine the general appearance of the element on the screen when the cursor is over it."),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
        ]
        public FilterEditorEditorHotStyle Hot
        {
            // This Hot property replaces whatever the base type exposes for the hot state, using
            // the editor-specific type.
            get { return (FilterEditorEditorHotStyle)GetProperty("Hot"); }
            internal set { SetProperty(value, "Hot"); }
        }

        /// <summary>
        /// Returns whether the Hot property must be serialized (for design purpose).
        /// This method is called by the design environment to determine whether
        /// to serialize the value of the property into generated code.
        /// </summary>
        protected bool ShouldSerializeHot()
        {
            // Written out only when the hot style itself has changed.
            return !Hot.IsDefault;
        }

        /// <summary>
        /// Resets the value of the Hot property to its default value.
        /// This method is called by the design environment when the Reset
        /// context menu item is clicked for this property in the Properties window.
        /// </summary>
        protected void ResetHot()
        {
            // Resets the existing hot style in place.
            Hot.Reset();
        }

        /// <summary>
        /// Gets style containing display attributes that determine 
        /// the general appearance of the selected element on the screen.
        /// </summary>
        [
         C1Description("Style.Selected", "Gets style containing display attributes that determine the general appearance of the selected element on the screen."),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
        ]
        public FilterEditorEditorSelectedStyle Selected
        {
            // The setter is internal, and the selected style is owned by this editor style.
            get { return (FilterEditorEditorSelectedStyle)GetProperty("Selected"); }
            internal set { SetProperty(value, "Selected"); }
        }

        /// <summary>
        /// Returns whether the Selected property must be serialized (for design purpose).
        /// This method is called by the design environment to determine whether
        /// to serialize the value of the property into generated code.
        /// </summary>
        protected bool ShouldSerializeSelected()
        {
            // Written out only when the selected style has changed.
            return !Selected.IsDefault;
        }

        /// <summary>
        /// Resets the value of the Selected property to its default value.
        /// This method is called by the design environment when the Reset
        /// context menu item is clicked for this property in the Properties window.
        /// </summary>
        protected void ResetSelected()
        {
            // Resets in place.
            Selected.Reset();
        }

        /// <summary>
        /// Gets style containing display attributes that determine 
        /// the general appearance of the selected element on the screen when the cursor is over it.
        /// </summary>
        [
         C1Description("Style.Selected", "Gets style containing display attributes that determine the general appearance of the selected element on the screen when the cursor is over it."),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
        ]
        public FilterEditorEditorHotSelectedStyle HotSelected
        {
            // Applies when the element is both selected and under the cursor. It is kept separate
            // from Hot and Selected.
            get { return (FilterEditorEditorHotSelectedStyle)GetProperty("HotSelected"); }
            internal set { SetProperty(value, "HotSelected"); }
        }

        /// <summary>
        /// Returns whether the HotSelected property must be serialized (for design purpose).
        /// This method is called by the design environment to determine whether
        /// to serialize the value of the property into generated code.
        /// </summary>
        protected bool ShouldSerializeHotSelected()
        {
            // Written out only when the combined style has changed.
            return !HotSelected.IsDefault;
        }

        /// <summary>
        /// Resets the value of the HotSelected property to its default value.
        /// This method is called by the design environment when the Reset
        /// context menu item is clicked for this property in the Properties window.
        /// </summary>
        protected void ResetHotSelected()
        {
            // Resets in place.
            HotSelected.Reset();
        }

        /// <summary>
        /// Gets style containing display attributes that determine 
        /// the general appearance of the selected element on the screen when it is disabled state.
        /// </summary>
        [
         C1Description("Style.Disabled", "Gets style containing display attributes that determine the general appearance of the selected element on the screen when it is disabled state."),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
        ]
        public FilterEditorEditorDisabledStyle Disabled
        {
            // The disabled state has its own instance, so changing it does not affect the other
            // states.
            get { return (FilterEditorEditorDisabledStyle)GetProperty("Disabled"); }
            internal set { SetProperty(value, "Disabled"); }
        }

        /// <summary>
        /// Returns whether the Disabled property must be serialized (for design purpose).
        /// This method is called by the design environment to determine whether
        /// to serialize the value of the property into generated code.
        /// </summary>
        protected bool ShouldSerializeDisabled()
        {
            // Written out only when the disabled style has changed.
            return !Disabled.IsDefault;
        }

        /// <summary>
        /// Resets the value of the Disabled property to its default value.
        /// This method is called by the design environment when the Reset
        /// context menu item is clicked for this property in the Properties window.
        /// </summary>
        protected void ResetDisabled()
        {
            // Resets in place.
            Disabled.Reset();
        }
    }
}
