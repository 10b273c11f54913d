using System.ComponentModel;

using C1.Framework;
using C1.Win.DataFilter;
using C1.Win.Themes;
using C1.Win.Themes.Localization;
using C1.Win.DataFilter.Localization;
using C1.Win.TreeView;


namespace C1.Win.DataFilter.Styles
{
    /// <summary>
    /// Style containing display attributes that determine the general appearance of the expressions node on the screen.
    /// </summary>
    public class FilterEditorCombinationNodeStyle : BaseNodeStyle
    {
        /// <summary>
        /// Fills every sub-style slot so the getters below never hand back a missing value. The
        /// Should/Reset pairs call IsDefault and Reset on these objects, so the slots must be
        /// filled here first.
        /// </summary>
        internal FilterEditorCombinationNodeStyle()
            : base()
        {
            // Each nested style is a separate instance owned by this node. Reset acts on it in
            // place, so the instance is kept and not swapped for another.
            CombinationList = new CombinationDropDownListStyle();
            NewExpressionList = new NewExpressionDropDownListStyle();
            RemoveGlyph = new FilterEditorCombinationRemoveGlyphStyle();
            DragGlyph = new FilterEditorCombinationDragGlyphStyle();
            // None is the value that ResetExpandButtonStyle restores, so a fresh node and a reset
            // node start from the same point.
            ExpandButtonStyle = ExpandButtonStyle.None;
        }

        /// <summary>
        ///  Style of the expand button of combination nodes.
        /// </summary>
        [
            C1Description("Style.ExpandButtonStyle", "The style of expand buttons."),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        ]
        public ExpandButtonStyle ExpandButtonStyle
        {
            // The cast relies on the slot holding an ExpandButtonStyle, which holds once the
            // constructor has set it.
            get { return (ExpandButtonStyle)GetProperty("ExpandButtonStyle"); }
            set
            {
                SetProperty(value, "ExpandButtonStyle");
            }
        }

        /// <summary>
        ///  Returns whether the ExpandButtonStyle property must be serialized (for design purpose).
        /// </summary>
        /// <returns>If ExpandButtonStyle must be serialized.</returns>
        protected internal bool ShouldSerializeExpandButtonStyle()
        {
            // Serialized only when the value differs from the stored default, so untouched nodes
            // add no designer code.
            return !IsDefaultProperty("ExpandButtonStyle");
        }

        /// <summary>
        ///  Resets the value of the ExpandButtonStyle property to its default.
        /// </summary>
        protected internal void ResetExpandButtonStyle()
        {
            // Must stay in step with the value set in the constructor, or a reset would not match
            // a fresh node.
            ResetProperty("ExpandButtonStyle", ExpandButtonStyle.None);
        }

        /// <summary>
        /// Gets a style of the logical operators drop-down list.
        /// </summary>
        [
             C1Description("Style.CombinationList", "Gets a style of the logical operators drop-down list."),
             DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        ]
        public CombinationDropDownListStyle CombinationList
        {
            // The setter is internal, so designer code cannot replace this object. It only changes
            // the list's own properties, as the Content serialization attribute says.
            get { return (CombinationDropDownListStyle)GetProperty("CombinationList"); }
            internal set { SetProperty(value, "CombinationList"); }
        }

        /// <summary>
        /// Determines whether the <see cref="CombinationList"/> property must be serialized.
        /// </summary>
        /// <returns>true or false.</returns>
        protected bool ShouldSerializeCombinationList()
        {
            // Asks the nested style whether any of its own values have changed. A fully default
            // list is left out of generated code.
            return !CombinationList.IsDefault;
        }

        /// <summary>
        /// Resets the value of the <see cref="CombinationList"/> property to its default value.
        /// This method is called by the design environment when the Reset context menu item is clicked for this property in the Properties window.
        /// </summary>
        protected void ResetCombinationList()
        {
            // Resets the existing object in place. Anything already holding a reference to this
            // list keeps seeing the same object.
            CombinationList.Reset();
        }

        /// <summary>
        /// Gets a style of the expression types drop-down list.
        /// </summary>
        [
             C1Description("Style.NewExpressionList", "Gets a style of the expression types drop-down list."),
             DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        ]
        public NewExpressionDropDownListStyle NewExpressionList
        {
            // Same ownership rule as CombinationList: internal setter, with content-only
            // serialization.
            get { return (NewExpressionDropDownListStyle)GetProperty("NewExpressionList"); }
            internal set { SetProperty(value, "NewExpressionList"); }
        }

        /// <summary>
        /// Determines whether the <see cref="NewExpressionList"/> property must be serialized.
        /// </summary>
        /// <returns>true or false.</returns>
        protected bool ShouldSerializeNewExpressionList()
        {
            // The list is written out only when the nested style reports a non-default value.
            return !NewExpressionList.IsDefault;
        }

        /// <summary>
        /// Resets the value of the <see cref="NewExpressionList"/> property to its default value.
        /// This method is called by the design environment when the Reset context menu item is clicked for this property in the Properties window.
        /// </summary>
        protected void ResetNewExpressionList()
        {
            // Resets in place and keeps the same object.
            NewExpressionList.Reset();
        }

        /// <summary>
        /// Gets style containing display attributes that determine 
        /// the general appearance of the remove expression button glyph on the screen.
        /// </summary>
        [
             C1Description("Style.RemoveGlyph", "Gets style containing display attributes that determine the general appearance of the remove expression button glyph on the screen."),
             DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        ]
        public FilterEditorCombinationRemoveGlyphStyle RemoveGlyph
        {
            // The cast expects the remove glyph type that the constructor created.
            get { return (FilterEditorCombinationRemoveGlyphStyle)GetProperty("RemoveGlyph"); }
            internal set { SetProperty(value, "RemoveGlyph"); }
        }

        /// <summary>
        /// Determines whether the <see cref="RemoveGlyph"/> property must be serialized.
        /// </summary>
        /// <returns>true or false.</returns>
        protected bool ShouldSerializeRemoveGlyph()
        {
            // Checks the whole glyph style, including its Hot and Pressed children as the glyph
            // style defines them.
            return !RemoveGlyph.IsDefault;
        }

        /// <summary>
        /// Resets the value of the <see cref="RemoveGlyph"/> property to its default value.
        /// This method is called by the design environment when the Reset context menu item is clicked for this property in the Properties window.
        /// </summary>
        protected void ResetRemoveGlyph()
        {
            // Resets in place, so the Hot and Pressed objects stay attached.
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
        public FilterEditorCombinationDragGlyphStyle DragGlyph
        {
            // The setter is internal, so only this library can put a different drag glyph object
            // here.
            get { return (FilterEditorCombinationDragGlyphStyle)GetProperty("DragGlyph"); }
            internal set { SetProperty(value, "DragGlyph"); }
        }

        /// <summary>
        /// Determines whether the <see cref="DragGlyph"/> property must be serialized.
        /// </summary>
        /// <returns>true or false.</returns>
        protected bool ShouldSerializeDragGlyph()
        {
            // The drag glyph is written out only when its own style reports a change.
            return !DragGlyph.IsDefault;
        }

        /// <summary>
        /// Resets the value of the <see cref="DragGlyph"/> property to its default value.
        /// This method is called by the design environment when the Reset context menu item is clicked for this property in the Properties window.
        /// </summary>
        protected void ResetDragGlyph()
        {
            // Resets the existing drag glyph style and does not create a new one.
            DragGlyph.Reset();
        }
    }
}
