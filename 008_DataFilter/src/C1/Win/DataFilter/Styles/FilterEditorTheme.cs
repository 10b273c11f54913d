using System.ComponentModel;

using C1.Framework;
using C1.Win.Themes;
using System.Windows.Forms;
using C1.Win.TreeView;
using C1.Win.DataFilter.Localization;
using C1.Win.Themes.Localization;

namespace C1.Win.DataFilter.Styles
{
	/// <summary>
	/// Style containing info about all of the filter editor control's elements.
	/// </summary>
    public class FilterEditorTheme : BaseStyle
	{
		/// <summary>
        /// Initializes a new instance of the <see cref="FilterEditorTheme"/> class.
		/// </summary>
		internal FilterEditorTheme(FilterEditorThemeProvider provider)
			: base(provider, null)
		{
			// The root of the theme tree. The nested styles' keys all begin with this path, so a
			// rename must be made in every one of them.
			Root = "C1DataFilter\\C1FilterEditor";

			// The top-level style for each part of the control is created once here. Their setters
			// are private, so these instances stay in place for the theme's whole life.
			Common = new FilterEditorCommonStyle();
			CombinationNode = new FilterEditorCombinationNodeStyle();
			OperationNode = new FilterEditorOperationNodeStyle();
			Editor = new FilterEditorEditorStyle();
			// The ShouldSerialize and Reset methods below assume that none of these five slots is
			// empty.
			CheckBox = new FilterEditorCheckBoxStyle();
        }

	    /// <summary>
	    /// The cast assumes the provider passed to the constructor is a FilterEditorThemeProvider.
	    /// Only the internal constructor sets it.
	    /// </summary>
	    internal FilterEditorThemeProvider GetThemeProvider()
        {
	        // The provider is only cast here, never copied.
	        return (FilterEditorThemeProvider) ThemeProvider;
	    }

        /// <summary>
        /// Gets the <see cref="FilterEditorCommonStyle"/> containing display attributes 
        /// that determine the general appearance of the control on the screen.
        /// </summary>
        [
         C1Description("FilterEditorTheme.Common", "The FilterEditorCommonStyle containing display attributes that determine the general appearance of the control on the screen."),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
        ]
        public FilterEditorCommonStyle Common
        {
            // The private setter means only the constructor sets this slot. Designers edit the
            // contents, as the Content serialization attribute says.
            get { return (FilterEditorCommonStyle)GetProperty("Common"); }
            private set { SetProperty(value, "Common"); }
        }

        /// <summary>
        /// Returns whether the Common property must be serialized (for design purpose).
        /// This method is called by the design environment to determine whether
        /// to serialize the value of the property into generated code.
        /// </summary>
        protected bool ShouldSerializeCommon()
        {
            // Written out only when the common style reports a change.
            return !Common.IsDefault;
        }

        /// <summary>
        /// Resets the value of the Common property to its default value.
        /// This method is called by the design environment when the Reset
        /// context menu item is clicked for this property in the Properties window.
        /// </summary>
        protected void ResetCommon()
        {
            // Resets in place, so references held elsewhere stay valid.
            Common.Reset();
        }
        
        /// <summary>
        /// Gets the <see cref="FilterEditorCombinationNodeStyle"/> containing display attributes 
        /// that determine the appearance of a combination node.
        /// </summary>
        [
         C1Description("FilterEditorTheme.CombinationNode", "The FilterEditorCombinationNodeStyle containing display attributes that determine the appearance of a combination node."),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
        ]
        public FilterEditorCombinationNodeStyle CombinationNode
        {
            // Private setter: the node style is fixed once the constructor has set it.
            get { return (FilterEditorCombinationNodeStyle)GetProperty("CombinationNode"); }
            private set { SetProperty(value, "CombinationNode"); }
        }

        /// <summary>
        /// Returns whether the CombinationNode property must be serialized (for design purpose).
        /// This method is called by the design environment to determine whether
        /// to serialize the value of the property into generated code.
        /// </summary>
        protected bool ShouldSerializeCombinationNode()
        {
            // Written out only when some part of the combination node's style has changed.
            return !CombinationNode.IsDefault;
        }

        /// <summary>
        /// Resets the value of the CombinationNode property to its default value.
        /// This method is called by the design environment when the Reset
        /// context menu item is clicked for this property in the Properties window.
        /// </summary>
        protected void ResetCombinationNode()
        {
            // Resets in place. The node's own Reset decides which nested parts are cleared.
            CombinationNode.Reset();
        }

        /// <summary>
        /// Gets the <see cref="FilterEditorOperationNodeStyle"/> containing display attributes 
        /// that determine the appearance of a Operation node.
        /// </summary>
        [
         C1Description("FilterEditorTheme.OperationNode", "The FilterEditorOperationNodeStyle containing display attributes that determine the appearance of a Operation node."),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
        ]
        public FilterEditorOperationNodeStyle OperationNode
        {
            // Private setter: fixed once the constructor has set it.
            get { return (FilterEditorOperationNodeStyle)GetProperty("OperationNode"); }
            private set { SetProperty(value, "OperationNode"); }
        }

        /// <summary>
        /// Returns whether the OperationNode property must be serialized (for design purpose).
        /// This method is called by the design environment to determine whether
        /// to serialize the value of the property into generated code.
        /// </summary>
        protected bool ShouldSerializeOperationNode()
        {
            // Written out only when the operation node style reports a change.
            return !OperationNode.IsDefault;
        }

        /// <summary>
        /// Resets the value of the OperationNode property to its default value.
        /// This method is called by the design environment when the Reset
        /// context menu item is clicked for this property in the Properties window.
        /// </summary>
        protected void ResetOperationNode()
        {
            // Resets in place.
            OperationNode.Reset();
        }

        /// <summary>
        /// Gets <see cref="FilterEditorEditorStyle"/> containing display attributes that determine the general appearance of the 
        /// editors on the screen.
        /// </summary>
        [
         C1Description("DataFilterTheme.Editor", "Gets DataFilterEditorStyle containing display attributes that determine the general appearance of the editors on the screen."),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
        ]
        public FilterEditorEditorStyle Editor
        {
            // Private setter, so the editor style instance is fixed.
            get { return (FilterEditorEditorStyle)GetProperty("Editor"); }
            private set { SetProperty(value, "Editor"); }
        }

        /// <summary>
        /// Returns whether the Editor property must be serialized (for design purpose).
        /// This method is called by the design environment to determine whether
        /// to serialize the value of the property into generated code.
        /// </summary>
        protected bool ShouldSerializeEditor()
        {
            // Written out only when the editor style or its state styles report a change.
            return !Editor.IsDefault;
        }

        /// <summary>
        /// Resets the value of the Editor property to its default value.
        /// This method is called by the design environment when the Reset
        /// context menu item is clicked for this property in the Properties window.
        /// </summary>
        protected void ResetEditor()
        {
            // Resets in place.
            Editor.Reset();
        }

        /// <summary>
        /// Gets or sets <see cref="FilterEditorCheckBoxStyle"/> containing display attributes that determine the general appearance of the 
        /// check boxes on the screen.
        /// </summary>
        [
         C1Description("FilterEditorTheme.CheckBox", "Gets or sets FilterEditorCheckBoxStyle containing display attributes that determine the general appearance of the  check boxes on the screen."),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
        ]
        public FilterEditorCheckBoxStyle CheckBox
        {
            // The summary says "gets or sets", but the setter is private, so outside code can only
            // edit the contents.
            get { return (FilterEditorCheckBoxStyle)GetProperty("CheckBox"); }
            private set { SetProperty(value, "CheckBox"); }
        }

        /// <summary>
        /// Returns whether the CheckBox property must be serialized (for design purpose).
        /// This method is called by the design environment to determine whether
        /// to serialize the value of the property into generated code.
        /// </summary>
        protected bool ShouldSerializeCheckBox()
        {
            // Written out only when the check box style reports a change.
            return !CheckBox.IsDefault;
        }

        /// <summary>
        /// Resets the value of the CheckBox property to its default value.
        /// This method is called by the design environment when the Reset
        /// context menu item is clicked for this property in the Properties window.
        /// </summary>
        protected void ResetCheckBox()
        {
            // Resets in place.
            CheckBox.Reset();
        }
	}
}
