using System.ComponentModel;
using System.Drawing.Drawing2D;

using C1.Framework;
using C1.Win.DataFilter;
using C1.Win.Themes;
using C1.Win.DataFilter.Localization;
using C1.Win.Themes.Localization;
using C1.Win.TreeView;

namespace C1.Win.DataFilter.Styles
{
    /// <summary>
    /// Style containing display attributes that determine the general appearance of the operation node on the screen.
    /// </summary>
    public class FilterEditorOperationNodeStyle : BaseNodeStyle
    {
        /// <summary>
        /// Creates all four sub-styles so their getters and IsDefault calls never see an empty
        /// slot. Unlike the combination node, no ExpandButtonStyle default is set here.
        /// </summary>
        internal FilterEditorOperationNodeStyle()
            : base()
        {
            // The operation node has its own list styles, stored under OperationNode theme keys.
            OperationList = new OperationDropDownListStyle();
            PropertyList = new PropertyDropDownListStyle();
            // The operation node's own remove glyph type, separate from the combination node's.
            RemoveGlyph = new FilterEditorOperationRemoveGlyphStyle();
            DragGlyph = new FilterEditorOperationDragGlyphStyle();
        }

        /// <summary>
        /// Gets a style of the filter Operation types drop-down list.
        /// </summary>
        [
             C1Description("Style.OperationList", "Gets a style of the filter Operation types drop-down list."),
             DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
        ]
        public OperationDropDownListStyle OperationList
        {
            // The setter is internal, so only the contents are designer-editable.
            get { return (OperationDropDownListStyle)GetProperty("OperationList"); }
            internal set { SetProperty(value, "OperationList"); }
        }

        /// <summary>
        /// Determines whether the <see cref="OperationList"/> property must be serialized.
        /// </summary>
        /// <returns>true or false.</returns>
        protected bool ShouldSerializeOperationList()
        {
            // Written out only when the operation list reports a change.
            return !OperationList.IsDefault;
        }

        /// <summary>
        /// Resets the value of the <see cref="OperationList"/> property to its default value.
        /// This method is called by the design environment when the Reset context menu item is clicked for this property in the Properties window.
        /// </summary>
        protected void ResetOperationList()
        {
            // Resets the existing list in place.
            OperationList.Reset();
        }

        /// <summary>
        /// Gets a style of the data source properties drop-down list.
        /// </summary>
        [
             C1Description("Style.PropertyList", "Gets a style of the data source properties drop-down list."),
             DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
        ]
        public PropertyDropDownListStyle PropertyList
        {
            // The cast expects the PropertyDropDownListStyle that the constructor created.
            get { return (PropertyDropDownListStyle)GetProperty("PropertyList"); }
            internal set { SetProperty(value, "PropertyList"); }
        }

        /// <summary>
        /// Determines whether the <see cref="PropertyList"/> property must be serialized.
        /// </summary>
        /// <returns>true or false.</returns>
        protected bool ShouldSerializePropertyList()
        {
            // Written out only when the property list reports a change.
            return !PropertyList.IsDefault;
        }

        /// <summary>
        /// Resets the value of the <see cref="PropertyList"/> property to its default value.
        /// This method is called by the design environment when the Reset context menu item is clicked for this property in the Properties window.
        /// </summary>
        protected void ResetPropertyList()
        {
            // Resets in place and keeps the same object.
            PropertyList.Reset();
        }

        /// <summary>
        /// Gets style containing display attributes that determine 
        /// the general appearance of the remove expression button glyph on the screen.
        /// </summary>
        [
             C1Description("Style.RemoveGlyph", "Gets style containing display attributes that determine the general appearance of the remove expression button glyph on the screen."),
             DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        ]
        public FilterEditorOperationRemoveGlyphStyle RemoveGlyph
        {
            // A different type from the combination node's RemoveGlyph, although the property name
            // and description are the same.
            get { return (FilterEditorOperationRemoveGlyphStyle)GetProperty("RemoveGlyph"); }
            internal set { SetProperty(value, "RemoveGlyph"); }
        }

        /// <summary>
        /// Determines whether the <see cref="RemoveGlyph"/> property must be serialized.
        /// </summary>
        /// <returns>true or false.</returns>
        protected bool ShouldSerializeRemoveGlyph()
        {
            // Written out only when the glyph style reports a change.
            return !RemoveGlyph.IsDefault;
        }

        /// <summary>
        /// Resets the value of the <see cref="RemoveGlyph"/> property to its default value.
        /// This method is called by the design environment when the Reset context menu item is clicked for this property in the Properties window.
        /// </summary>
        protected void ResetRemoveGlyph()
        {
            // Resets in place.
            RemoveGlyph.Reset();
        }

        /// <summary>
        /// Gets style containing display attributes that determine 
        /// the general appearance of the drag expression button glyph on the screen.
        /// </summary>
        [
             C1Description("Style.DragGlyph", "Gets style containing display attributes that determine the general appearance of the drag expression button glyph on the screen."),
             DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        ]
        public FilterEditorOperationDragGlyphStyle DragGlyph
        {
            // The setter is internal, and the drag glyph is owned by this node.
            get { return (FilterEditorOperationDragGlyphStyle)GetProperty("DragGlyph"); }
            internal set { SetProperty(value, "DragGlyph"); }
        }

        /// <summary>
        /// Determines whether the <see cref="DragGlyph"/> property must be serialized.
        /// </summary>
        /// <returns>true or false.</returns>
        protected bool ShouldSerializeDragGlyph()
        {
            // Written out only when the drag glyph reports a change.
            return !DragGlyph.IsDefault;
        }

        /// <summary>
        /// Resets the value of the <see cref="DragGlyph"/> property to its default value.
        /// This method is called by the design environment when the Reset context menu item is clicked for this property in the Properties window.
        /// </summary>
        protected void ResetDragGlyph()
        {
            // Resets in place.
            DragGlyph.Reset();
        }
    }
}
