using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace C1.Win.FlexViewer
{
    /// <summary>
    /// The document viewer: a <see cref="C1FlexViewerPane"/> under the ribbon of the viewer's
    /// actions, whose items follow the actions' enabled state.
    /// </summary>
    [ToolboxItem(true)]
    public partial class C1FlexViewer : Control
    {
        private readonly C1FlexViewerPane _pane;
        private readonly HashSet<FlexViewerAction> _disabledActions = new HashSet<FlexViewerAction>();
        internal bool _bInitialized;

        public C1FlexViewer() : this(new C1FlexViewerPane())
        {
        }

        /// <summary>A viewer around the pane.</summary>
        internal C1FlexViewer(C1FlexViewerPane pane)
        {
            _pane = pane;
            _pane.Dock = DockStyle.Fill;
            _pane.ownerViewer = this;
            _pane.PropertyChanged += (s, e) => UpdateState();
            Controls.Add(_pane);
            InitializeRibbon();
            _bInitialized = true;
            UpdateState();
        }

        /// <summary>Gets the pane showing the document.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public C1FlexViewerPane Pane => _pane;

        /// <summary>Occurs before an action runs; it can be cancelled.</summary>
        public event EventHandler<UserFlexViewerActionEventArgs> UserAction;

        /// <summary>The action may be run: it is not switched off and the pane's state allows it.</summary>
        public bool IsActionEnabled(FlexViewerAction action)
        {
            if (_disabledActions.Contains(action))
                return false;
            switch (action)
            {
                case FlexViewerAction.CopyText:
                case FlexViewerAction.DeselectAll:
                    return _pane.HasSelection;
                case FlexViewerAction.ZoomIn:
                    return _pane.HasPages && _pane.ZoomFactor < _pane.MaxZoomFactor;
                case FlexViewerAction.ZoomOut:
                    return _pane.HasPages && _pane.ZoomFactor > _pane.MinZoomFactor;
                default:
                    return _pane.HasPages;
            }
        }

        /// <summary>Switches the action on or off.</summary>
        public void SetActionEnabling(FlexViewerAction action, bool enabled)
        {
            if (enabled ? _disabledActions.Remove(action) : _disabledActions.Add(action))
                UpdateState();
        }

        /// <summary>Runs the action on the pane, unless it is off or a UserAction handler cancels it.</summary>
        public void DoAction(FlexViewerAction action)
        {
            if (!IsActionEnabled(action))
                return;
            var e = new UserFlexViewerActionEventArgs(action);
            UserAction?.Invoke(this, e);
            if (e.Cancel)
                return;
            switch (action)
            {
                case FlexViewerAction.CopyText: _pane.CopySelectionToClipboard(); break;
                case FlexViewerAction.DeselectAll: _pane.ClearSelection(); break;
                case FlexViewerAction.SelectAll: _pane.SelectAll(); break;
                case FlexViewerAction.SelectTextTool: _pane.SelectMouseMode = !_pane.SelectMouseMode; break;
                case FlexViewerAction.ZoomIn: _pane.DoZoomIn(); break;
                case FlexViewerAction.ZoomOut: _pane.DoZoomOut(); break;
                case FlexViewerAction.FindText: _pane.SearchNext(); break;
            }
        }

        /// <summary>The ribbon items follow the actions' state.</summary>
        internal void UpdateState()
        {
            if (_bInitialized)
                UpdateRibbonItems();
        }

        partial void InitializeRibbon();

        partial void UpdateRibbonItems();
    }
}
