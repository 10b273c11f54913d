/*
 * Builds the viewer's ribbon and keeps its buttons in step with the viewer's actions.
 * InitializeRibbon creates one tab with a Text group and a Zoom group, wires each button through
 * Button to DoAction, and then creates ContextMenuElements. The elements added through
 * _addActionItem are the ones the Update methods walk to enable, show or relabel their ribbon
 * items.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using C1.Win.Ribbon;

namespace C1.Win.FlexViewer
{
    /// <summary>The viewer's ribbon: its action buttons and the elements that customize them.</summary>
    public partial class C1FlexViewer
    {
        internal C1Ribbon _aalToolBar;
        internal RibbonButton _btnCopyText, _btnDeselectAll, _btnSelectAll, _btnSelectText, _btnZoomIn, _btnZoomOut, _btnFindText;
        /// <summary>
        /// Only items passed to _addActionItem are listed here, not the buttons made by Button;
        /// there is no duplicate check, so an element added twice is updated twice.
        /// </summary>
        private readonly List<BaseActionElement> _actionItems = new List<BaseActionElement>();
        private ContextMenuElements _contextMenuElements;

        /// <summary>Gets the elements of the text and zoom actions, to change their buttons.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ContextMenuElements ContextMenuElements => _contextMenuElements;

        partial void InitializeRibbon()
        {
            _aalToolBar = new C1Ribbon();
            var tab = new RibbonTab { Text = "Viewer" };
            var text = new RibbonGroup { Text = "Text" };
            var zoom = new RibbonGroup { Text = "Zoom" };
            _btnSelectText = Button(text, "Select Text", FlexViewerAction.SelectTextTool);
            _btnSelectAll = Button(text, "Select All", FlexViewerAction.SelectAll);
            _btnDeselectAll = Button(text, "Deselect All", FlexViewerAction.DeselectAll);
            _btnCopyText = Button(text, "Copy", FlexViewerAction.CopyText);
            _btnFindText = Button(text, "Find Next", FlexViewerAction.FindText);
            _btnZoomIn = Button(zoom, "Zoom In", FlexViewerAction.ZoomIn);
            _btnZoomOut = Button(zoom, "Zoom Out", FlexViewerAction.ZoomOut);
            tab.Groups.Add(text);
            tab.Groups.Add(zoom);
            _aalToolBar.Tabs.Add(tab);
            _aalToolBar.SelectedTab = tab;
            Controls.Add(_aalToolBar);
            // Created last, once the ribbon is in Controls and every button field is assigned.
            _contextMenuElements = new ContextMenuElements(this);
        }

        private RibbonButton Button(RibbonGroup group, string text, FlexViewerAction action)
        {
            var b = new RibbonButton { Text = text, ToolTip = text };
            // The lambda captures this call's action, so each button runs its own.
            b.Click += (s, e) => DoAction(action);
            group.Items.Add(b);
            return b;
        }

        internal void _addActionItem(BaseActionElement element) => _actionItems.Add(element);

        partial void UpdateRibbonItems()
        {
            // Enabled state comes from IsActionEnabled for each element's action, so elements
            // sharing an action get the same state.
            foreach (var e in _actionItems)
                e.RibbonItem.Enabled = IsActionEnabled(e.Action);
        }

        /// <summary>Shows the buttons whose elements are visible.</summary>
        internal void UpdateRibbonElementVisible()
        {
            foreach (var e in _actionItems)
                e.RibbonItem.Visible = e.Visible;
        }

        /// <summary>Writes the labels of the action again from their elements' texts.</summary>
        internal void UpdateLabelElements(FlexViewerAction action)
        {
            // A label element's RibbonItem must be a RibbonLabel or the cast throws
            // InvalidCastException; the action's other elements are left alone.
            foreach (var e in _actionItems)
                if (e.Action == action && e is LabelActionElement l)
                    ((RibbonLabel)l.RibbonItem).Text = l.Text;
        }
    }
}
