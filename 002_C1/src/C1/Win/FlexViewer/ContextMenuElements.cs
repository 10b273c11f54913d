/*
 * Builds the button elements that back the viewer's context menu and exposes them to the designer
 * as expandable, content-serialized properties. The internal constructor creates seven elements,
 * each tied to one of the viewer's existing buttons and to one action. Creating an element
 * registers it with the viewer, tags its ribbon item with it and records its defaults, so those
 * buttons must exist before this constructor runs. Each property returns the same element for the
 * life of the object. Its ShouldSerialize method leaves it to
 * PrintHelpers.HasSerializableProperties to decide whether the designer writes that element's
 * content.
 */
using C1.Win.FlexViewer.Localization;
using System.ComponentModel;

namespace C1.Win.FlexViewer
{
    /// <summary>
    /// Represents collection of the actions which will be added in the C1FlexViewer context menu.
    /// </summary>
    [TypeConverterAttribute(typeof(UnsortedExpandableConverter))]
    public class ContextMenuElements
    {
        /// <summary>
        /// One element per context-menu action, assigned once in the constructor and never replaced
        /// afterwards.
        /// </summary>
        private ButtonActionElement _eCopyText, _eDeselectAll, _eSelectAll,
            _eSelectText, _eZoomIn, _eZoomOut, _eFindText;

        /// <summary>
        /// The creation order below is also the order in which the elements are handed to the
        /// viewer's registration call in the base constructor.
        /// </summary>
        internal ContextMenuElements(C1FlexViewer fv)
        {
            // forMinimizedRibbon keeps its default of false, so none of these elements is marked
            // for the minimized ribbon, and visibleDefault: true matches the parameter's own
            // default.
            _eCopyText = new ButtonActionElement(fv, fv._btnCopyText, FlexViewerAction.CopyText, visibleDefault: true);
            _eDeselectAll = new ButtonActionElement(fv, fv._btnDeselectAll, FlexViewerAction.DeselectAll, visibleDefault: true);
            _eSelectAll = new ButtonActionElement(fv, fv._btnSelectAll, FlexViewerAction.SelectAll, visibleDefault: true);
            // The field is named for text selection but is bound to the SelectTextTool action and
            // exposed through the SelectTextTool property.
            _eSelectText = new ButtonActionElement(fv, fv._btnSelectText, FlexViewerAction.SelectTextTool, visibleDefault: true);
            _eZoomIn = new ButtonActionElement(fv, fv._btnZoomIn, FlexViewerAction.ZoomIn, visibleDefault: true);
            _eZoomOut = new ButtonActionElement(fv, fv._btnZoomOut, FlexViewerAction.ZoomOut, visibleDefault: true);
            _eFindText = new ButtonActionElement(fv, fv._btnFindText, FlexViewerAction.FindText, visibleDefault: true);
        }

        /// <summary>
        /// Gets the element for the <see cref="FlexViewerAction.CopyText"/> action.
        /// </summary>
        [C1Description("ContextMenuElements.CopyText", "Gets the element for the CopyText action.")]
        [TypeConverter(typeof(GenericExpandableConverter))]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
        public ButtonActionElement CopyText
        {
            // Content visibility makes the designer edit and serialize the returned element's
            // properties in place, instead of assigning a new element to this read-only property.
            get
            {
                return _eCopyText;
            }
        }
        /// <summary>
        /// The designer matches this method to the CopyText property by name; returning false keeps
        /// the whole element out of generated code, and the six methods below follow the same
        /// pattern.
        /// </summary>
        protected bool ShouldSerializeCopyText()
        {
            return PrintHelpers.HasSerializableProperties(this._eCopyText);
        }

        /// <summary>
        /// Gets the element for the <see cref="FlexViewerAction.DeselectAll"/> action.
        /// </summary>
        [C1Description("ContextMenuElements.DeselectAll", "Gets the element for the DeselectAll action.")]
        [TypeConverter(typeof(GenericExpandableConverter))]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
        public ButtonActionElement DeselectAll
        {
            get
            {
                return _eDeselectAll;
            }
        }
        protected bool ShouldSerializeDeselectAll()
        {
            return PrintHelpers.HasSerializableProperties(this._eDeselectAll);
        }

        /// <summary>
        /// Gets the element for the <see cref="FlexViewerAction.SelectAll"/> action.
        /// </summary>
        [C1Description("ContextMenuElements.SelectAll", "Gets the element for the SelectAll action.")]
        [TypeConverter(typeof(GenericExpandableConverter))]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
        public ButtonActionElement SelectAll
        {
            get
            {
                return _eSelectAll;
            }
        }
        protected bool ShouldSerializeSelectAll()
        {
            return PrintHelpers.HasSerializableProperties(this._eSelectAll);
        }

        /// <summary>
        /// Gets the element for the <see cref="FlexViewerAction.SelectTextTool"/> action.
        /// </summary>
        [C1Description("ContextMenuElements.SelectTextTool", "Gets the element for the SelectTextTool action.")]
        [TypeConverter(typeof(GenericExpandableConverter))]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
        public ButtonActionElement SelectTextTool
        {
            get
            {
                return _eSelectText;
            }
        }
        /// <summary>
        /// Named after the SelectTextTool property rather than the field, because the designer
        /// pairs ShouldSerialize methods with properties by property name.
        /// </summary>
        protected bool ShouldSerializeSelectTextTool()
        {
            return PrintHelpers.HasSerializableProperties(this._eSelectText);
        }

        /// <summary>
        /// Gets the element for the <see cref="FlexViewerAction.ZoomIn"/> action.
        /// </summary>
        [C1Description("ContextMenuElements.ZoomIn", "Gets the element for the ZoomIn action.")]
        [TypeConverter(typeof(GenericExpandableConverter))]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
        public ButtonActionElement ZoomIn
        {
            get
            {
                return _eZoomIn;
            }
        }
        protected bool ShouldSerializeZoomIn()
        {
            return PrintHelpers.HasSerializableProperties(this._eZoomIn);
        }

        /// <summary>
        /// Gets the element for the <see cref="FlexViewerAction.ZoomOut"/> action.
        /// </summary>
        [C1Description("ContextMenuElements.ZoomOut", "Gets the element for the ZoomOut action.")]
        [TypeConverter(typeof(GenericExpandableConverter))]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
        public ButtonActionElement ZoomOut
        {
            get
            {
                return _eZoomOut;
            }
        }
        protected bool ShouldSerializeZoomOut()
        {
            return PrintHelpers.HasSerializableProperties(this._eZoomOut);
        }

        /// <summary>
        /// Gets the element for the <see cref="FlexViewerAction.FindText"/> action.
        /// </summary>
        [C1Description("ContextMenuElements.FindText", "Gets the element for the FindText action.")]
        [TypeConverter(typeof(GenericExpandableConverter))]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
        public ButtonActionElement FindText
        {
            get
            {
                return _eFindText;
            }
        }
        protected bool ShouldSerializeFindText()
        {
            // Each element is checked on its own, so a change to one button does not cause the
            // other elements to be written.
            return PrintHelpers.HasSerializableProperties(this._eFindText);
        }
    }
}
