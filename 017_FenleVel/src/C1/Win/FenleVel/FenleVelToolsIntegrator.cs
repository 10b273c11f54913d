/*
 * Connects a preview pane to the WinForms tools around it and keeps them in step with it. It finds
 * tool strips, a thumbnail view, an outline view, a text-search panel, a tagged progress bar and a
 * tagged status label on the same top-level control, and it routes their clicks, key presses and
 * drop-down events to pane operations. A tool strip item is recognized by its string Tag through
 * FenleVelAction.ActionFromTag, and only items that map to an action are tracked and subscribed.
 * Pane PropertyChanged events lead into StateUpdate, which recomputes the enabled, checked and
 * text state of every tracked item. Each user action first raises the pane's UserAction event
 * through OnServiceRequest, and a handler that sets Cancel stops the action. The toolbar search
 * state (query, options, result array and cursor) is kept in this class between calls.
 */
#pragma warning disable 1591

namespace C1.Win.FenleVel
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.Globalization;
    using C1.FenleVel;
    

    /// <summary>
    /// Manages collaboration of <see cref="FenleVelPane"/> and other components 
    /// (<see cref="ToolStrip"/>, <see cref="StatusStrip"/>, <see cref="FenleVelThumbnailView"/>,
    /// <see cref="FenleVelOutlineView"/>, and others) which implement its UI.
    /// </summary>
    /// <remarks>
    /// Instances of this class are created by <see cref="C1PrintPreviewControl"/> and <see cref="C1.Win.FlexViewer.FlexViewer"/>
    /// when standard implementation of the preview UI is used. Client code usually does not need to create <see cref="FenleVelToolsIntegrator"/> directly.
    /// </remarks>
    public class FenleVelToolsIntegrator
    {
        #region ** constants

        /// <summary>
        /// Tag string for progress bar.
        /// </summary>
        public const string c_PreviewProgressBarTag = "FenleVelProgressBar";
        /// <summary>
        /// Tag string for status label.
        /// </summary>
        public const string c_PreviewStatusLabelTag = "FenleVelStatusLabel";
        /// <summary>
        /// Tag string for tool strip that contains the search toolbar.
        /// </summary>
        public const string c_PreviewSearchToolStripTag = "FenleVelSearchToolStrip";

        #endregion

        #region ** fields

        /// <summary>
        /// Format strings are read once per type. Texts made with them must parse back through
        /// GetPercentageFromZoomString.
        /// </summary>
        private static readonly string s_stringZoomPercentItemFmt = Strings.ToolsIntegrator.ZoomPercentItemFmt;
        /// <summary>
        /// Formats the pane's current zoom for the zoom text box and for comparing against zoom
        /// menu texts; ZoomFactorItemText uses it, while the step items in the drop-down use the
        /// item format above.
        /// </summary>
        private static readonly string s_stringZoomPercentTextFmt = Strings.ToolsIntegrator.ZoomPercentTextFmt;

        /// <summary>
        /// Pane whose events this instance subscribes to; the PreviewPane setter unhooks the old
        /// pane before replacing it, so assign it only through that property.
        /// </summary>
        private FenleVelPane _preview;
        /// <summary>
        /// Ancestors of the pane whose ParentChanged is hooked to BotttomPanel_ParentChanged, so
        /// moving any container in the chain runs tool discovery again; the list is emptied
        /// whenever those hooks are removed.
        /// </summary>
        private List<Control> _beingObservedParents = new List<Control>();
        private FenleVelTextSearchPanel _textPanel;
        private FenleVelThumbnailView _thumbView;
        /// <summary>
        /// TabPage that hosts the thumbnail view, or null when its parent is not a TabPage;
        /// ComplicatedControlUpdated needs both this and the outline page in one TabControl to find
        /// the navigation panel.
        /// </summary>
        private TabPage _thumbViewPage;
        private FenleVelOutlineView _outlineView;
        private TabPage _outlinePage;
        private TabControl _navigPanel;
        private Splitter _navigPanelSplitter;
        /// <summary>
        /// Requested visibility of the navigation panel; the value is stored even when no panel has
        /// been found.
        /// </summary>
        private bool _navigPanelVisible = true;
        private ToolStripProgressBar _progressBar;
        private ToolStripStatusLabel _statusText;

        /// <summary>
        /// Tool strips currently subscribed; AttachToolStrip checks this list so a strip is never
        /// subscribed twice.
        /// </summary>
        private List<ToolStrip> _toolStrips = new List<ToolStrip>();
        /// <summary>
        /// Items whose tag maps to an action; each entry has its Click handler attached, and
        /// StateUpdate, ImageSet and AvailablePreviewActions walk only this list.
        /// </summary>
        private List<ToolStripItem> _toolStripItems = new List<ToolStripItem>();
        /// <summary>
        /// True while the search toolbar is shown; it is changed only by ShowSearchToolBar and
        /// HideSearchToolBar.
        /// </summary>
        private bool _searchBySearchToolbar;
        /// <summary>
        /// Query for toolbar search; it is taken from the search text box only while the search
        /// toolbar is open.
        /// </summary>
        private string _searchText = string.Empty;
        /// <summary>
        /// The tracked text box whose tag maps to SearchText; it is focused when the toolbar opens
        /// and emptied when it closes.
        /// </summary>
        private ToolStripTextBox _searchTextBox;

        private bool _searchMatchCase;
        private bool _searchMatchWholeWord;

        /// <summary>
        /// Fragments found by the last FindSearchResults call; null after ResetSearch, so the
        /// navigation code checks _currentSearchResult before indexing into it.
        /// </summary>
        private C1TextFragment[] _searchResults;
        /// <summary>
        /// Index of the selected match in _searchResults, or -1 when no search has run or nothing
        /// matched; FindNextSetup and FindPreviousSetup treat -1 as a request to search again.
        /// </summary>
        private int _currentSearchResult = -1;

        /// <summary>
        /// Flags of actions the user may reach; it starts as All, and a tracked item whose action
        /// flags share no bit with it is hidden.
        /// </summary>
        private FenleVelActionFlags _pageActionAvailable = FenleVelActionFlags.All;

        private TextSearchUIStyle _textSearchUIStyle = TextSearchUIStyle.Panel;

        private bool _statusBarVisible = true;

        private ImageSetEnum _imageSet = ImageSetEnum.Flat;

        /// <summary>
        /// Set while Enter in the page-number or zoom text box is being applied, so the LostFocus
        /// raised when focus moves to the pane does not apply the same text a second time.
        /// </summary>
        private bool _handlingHistory;

        /// <summary>
        /// Extra zoom menu entry inserted when the current zoom lies between two step items; it is
        /// removed and rebuilt each time the drop-down opens.
        /// </summary>
        private ToolStripMenuItem _zoomMenuCustomItem;

        /// <summary>
        /// Parsing rules for zoom percentages: leading and trailing spaces and a decimal point are
        /// accepted, while a sign or a thousands separator makes the parse fail and
        /// GetPercentageFromZoomString return 0.
        /// </summary>
        private NumberStyles _zoomNumberStyles = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowDecimalPoint;

        #endregion

        #region ** ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="FenleVelToolsIntegrator"/> class.
        /// </summary>
        public FenleVelToolsIntegrator()
        {
        }

        #endregion

        #region ** integration - general

        /// <summary>
        /// Call this function after preview tool (toolstrip or other component) is created
        /// or added to preview form.
        /// </summary>
        public void AttachTools(Control control)
        {
            // Starts from a clean state, so repeated calls do not leave handlers of a previous set
            // of tools subscribed.
            DetachTools();

            if (control == null)
                return;

            // The control is adopted as pane only when no pane is set yet; a pane that is still
            // initializing is left alone, and then nothing is attached at all.
            FenleVelPane pane = this.PreviewPane;
            if (pane == null && control is FenleVelPane)
            {
                pane = (FenleVelPane)control;
                if (pane != null && pane.IsInitializing)
                    return;

                // Assigning through the property subscribes to the pane's events and passes the
                // pane to any thumbnail or outline view already known.
                this.PreviewPane = pane;
            }

            // Root of the search: the form, or, when the control is not on a form yet, the
            // outermost ancestor found by walking up the Parent links.
            Control topLevelControl = control.TopLevelControl;
            if (topLevelControl == null)
            {
                topLevelControl = control;
                while (topLevelControl.Parent != null)
                    topLevelControl = topLevelControl.Parent;
            }

            // try to find all integration tools (toolstrips, etc)
            foreach (ToolStrip ts in Util.FindChildren(topLevelControl, typeof(ToolStrip)))
                AttachToolStrip(ts);

            // Only the first view that passes IsControlOnSameForm is taken and later matches are
            // ignored; the outline view and text panel loops below follow the same rule.
            foreach (FenleVelThumbnailView tv in Util.FindChildren(topLevelControl, typeof(FenleVelThumbnailView)))
            {
                if (IsControlOnSameForm(tv))
                {
                    this.PreviewThumbnailView = tv;
                    break;
                }
            }

            foreach (FenleVelOutlineView vw in Util.FindChildren(topLevelControl, typeof(FenleVelOutlineView)))
            {
                if (IsControlOnSameForm(vw))
                {
                    this.PreviewOutlineView = vw;
                    break;
                }
            }

            foreach (FenleVelTextSearchPanel tp in Util.FindChildren(topLevelControl, typeof(FenleVelTextSearchPanel)))
            {
                if (IsControlOnSameForm(tp))
                {
                    this.PreviewTextSearchPanel = tp;
                    break;
                }
            }

            // The progress bar and the status label must also carry the tag constants, so other
            // status strip items of the same type are not taken over.
            foreach (ToolStripProgressBar bar in Util.FindToolStripItems(topLevelControl, typeof(ToolStripProgressBar)))
            {
                if (IsControlOnSameForm(bar.Owner) && bar.Tag as string == FenleVelToolsIntegrator.c_PreviewProgressBarTag)
                {
                    this.PreviewProgressBar = bar;
                    break;
                }
            }

            foreach (ToolStripStatusLabel lbl in Util.FindToolStripItems(topLevelControl, typeof(ToolStripStatusLabel)))
            {
                if (IsControlOnSameForm(lbl.Owner) && lbl.Tag as string == FenleVelToolsIntegrator.c_PreviewStatusLabelTag)
                {
                    this.PreviewStatusText = lbl;
                    break;
                }
            }
        }

        /// <summary>
        /// Reverts effect of <see cref="AttachTools(Control)"/> function.
        /// </summary>
        public void DetachTools()
        {
            // Removes from the end because DetachToolStrip shrinks the list; each call removes the
            // strip it is given, so the loop ends once the list is empty.
            while (_toolStrips.Count > 0)
                this.DetachToolStrip(_toolStrips[_toolStrips.Count - 1]);

            // Items still tracked after their strips are gone are detached here; items of the
            // strips above were already detached with their strip.
            while (_toolStripItems.Count > 0)
                this.DetachToolStripItem(_toolStripItems[_toolStripItems.Count - 1]);

            // Setting these to null disconnects the views from the pane when they still point at
            // it and clears the navigation panel references.
            this.PreviewThumbnailView = null;
            this.PreviewOutlineView = null;
            this.PreviewTextSearchPanel = null;
            this.PreviewProgressBar = null;
            this.PreviewStatusText = null;
        }

        #endregion

        #region ** implementation integration

        /// <summary>
        /// Returns true when the pane has no enclosing print preview control, so on a plain form
        /// every candidate qualifies; otherwise the control must sit inside that same preview
        /// control. For example, with two preview controls on one form, each integrator takes only
        /// the toolbars inside its own control, and a control outside any preview control is
        /// rejected.
        /// </summary>
        private bool IsControlOnSameForm(Control control)
        {
            C1PrintPreviewControl previewParent = Util.GetParentPreviewControl(this.PreviewPane);
            if (previewParent == null)
                return true;

            C1PrintPreviewControl otherControlParent = Util.GetParentPreviewControl(control);
            if (otherControlParent == null)
                return false;

            return previewParent == otherControlParent;
        }

        /// <summary>
        /// Binds FenleVelPane to the ToolStrip.
        /// </summary>
        public void AttachToolStrip(ToolStrip toolstrip)
        {
            // Null strips, strips already tracked and strips outside the pane's preview control
            // are ignored, so handlers are subscribed once per strip.
            if (toolstrip == null || _toolStrips.Contains(toolstrip) || !IsControlOnSameForm(toolstrip))
                return;

            _toolStrips.Add(toolstrip);
            // ParentChanged lets a strip taken off its container detach itself and a strip given a
            // new parent attach again.
            toolstrip.ParentChanged += new EventHandler(ToolStrip_ParentChanged);
            ((Component)toolstrip).Disposed += new EventHandler(ToolStrip_Disposed);
            // Items added to or removed from the strip later are tracked or dropped through these
            // two events.
            toolstrip.ItemAdded += new ToolStripItemEventHandler(ToolStrip_ItemAdded);
            toolstrip.ItemRemoved += new ToolStripItemEventHandler(ToolStrip_ItemRemoved);

            // Existing items are attached now; items without an action tag are skipped inside
            // AttachToolStripItem.
            foreach (ToolStripItem item in toolstrip.Items)
                this.AttachToolStripItem(item);
        }

        /// <summary>
        /// A null parent means the strip was removed from its container; any other parent runs
        /// AttachToolStrip again, which itself rejects duplicates and strips outside the pane's
        /// preview control.
        /// </summary>
        private void ToolStrip_ParentChanged(object sender, EventArgs e)
        {
            ToolStrip toolStrip = sender as ToolStrip;
            if (toolStrip != null)
            {
                if (toolStrip.Parent == null)
                    this.DetachToolStrip(toolStrip);
                else
                    this.AttachToolStrip(toolStrip);
            }
        }

        /// <summary>
        /// Unbinds FenleVelPane from the ToolStrip.
        /// </summary>
        public void DetachToolStrip(ToolStrip toolstrip)
        {
            // Strips that are not tracked are ignored, so the repeated detach calls coming from
            // Disposed and ParentChanged do nothing after the first.
            if (toolstrip == null || !_toolStrips.Contains(toolstrip))
                return;

            _toolStrips.Remove(toolstrip);
            // Removing handlers with new delegate instances works because delegate equality
            // compares the target object and the method.
            toolstrip.ParentChanged -= new EventHandler(ToolStrip_ParentChanged);
            ((Component)toolstrip).Disposed -= new EventHandler(ToolStrip_Disposed);
            toolstrip.ItemAdded -= new ToolStripItemEventHandler(ToolStrip_ItemAdded);
            toolstrip.ItemRemoved -= new ToolStripItemEventHandler(ToolStrip_ItemRemoved);

            foreach (ToolStripItem item in toolstrip.Items)
                this.DetachToolStripItem(item);

            // just in case some items were removed or disposed without raising events and removing them from 'items' list
            for (int i = _toolStripItems.Count - 1; i >= 0; i--)
            {
                ToolStripItem item = _toolStripItems[i];
                if (item.IsDisposed)
                    this.DetachToolStripItem(item);
            }
        }

        private void ToolStrip_Disposed(object sender, EventArgs e)
        {
            this.DetachToolStrip(sender as ToolStrip);
        }

        /// <summary>
        /// Only items whose Tag string maps to an action are tracked; untagged items on the same
        /// strip are left untouched and get no handlers.
        /// </summary>
        private void AttachToolStripItem(ToolStripItem item)
        {
            if (_toolStripItems.Contains(item))
                return;

            FenleVelActionEnum action = FenleVelAction.ActionFromTag(item.Tag as string);
            if (action == FenleVelActionEnum.None)
                return;

            _toolStripItems.Add(item);
            // Click is hooked for every kind of tracked item, split buttons included;
            // ToolStripButton_Click skips FileOpen split buttons because their ButtonClick handles
            // that action.
            item.Click += new EventHandler(ToolStripButton_Click);

            ToolStripSplitButton ssb = item as ToolStripSplitButton;
            if (ssb != null)
            {
                ssb.ButtonClick += new EventHandler(ToolStripSplitButton_ButtonDefaultClick);
                ssb.DropDownItemClicked += new ToolStripItemClickedEventHandler(ToolStripSplitButton_DropDownItemClicked);
                ssb.DropDownOpening += new EventHandler(ToolStripSplitButton_DropDownOpening);
            }

            ToolStripTextBox tbox = item as ToolStripTextBox;
            if (tbox != null)
            {
                // Text boxes commit page numbers and zoom values on Enter or when they lose focus,
                // and the search box feeds the query as its text changes.
                tbox.LostFocus += new EventHandler(ToolStripTextBox_LostFocus);
                tbox.KeyPress += new KeyPressEventHandler(ToolStripTextBox_KeyPress);
                tbox.TextChanged += new EventHandler(ToolStripTextBox_TextChanged);

                if (action == FenleVelActionEnum.SearchText)
                    _searchTextBox = tbox;
            }

            ToolStripDropDownButton tddb = item as ToolStripDropDownButton;
            if (tddb != null)
            {
                tddb.DropDownItemClicked += new ToolStripItemClickedEventHandler(ToolStripDropDownButton_DropDownItemClicked);
                tddb.DropDownOpening += new EventHandler(ToolStripDropDownButton_DropDownOpening);

                // A zoom drop-down is filled with the pane's zoom steps as soon as it is attached,
                // rather than waiting for a ZoomSteps change.
                if (FenleVelAction.ActionFromTag(tddb.Tag as string) == FenleVelActionEnum.ZoomFactor)
                    this.UpdateZoomStepsMenu(tddb);
            }
        }

        /// <summary>
        /// Reverses AttachToolStripItem handler by handler; the action is read from the tag again
        /// to know whether the item being dropped is the search box.
        /// </summary>
        private void DetachToolStripItem(ToolStripItem item)
        {
            if (!_toolStripItems.Contains(item))
                return;

            FenleVelActionEnum action = FenleVelAction.ActionFromTag(item.Tag as string);

            _toolStripItems.Remove(item);
            item.Click -= new EventHandler(ToolStripButton_Click);

            ToolStripSplitButton ssb = item as ToolStripSplitButton;
            if (ssb != null)
            {
                ssb.ButtonClick -= new EventHandler(ToolStripSplitButton_ButtonDefaultClick);
                ssb.DropDownItemClicked -= new ToolStripItemClickedEventHandler(ToolStripSplitButton_DropDownItemClicked);
                ssb.DropDownOpening -= new EventHandler(ToolStripSplitButton_DropDownOpening);
            }

            ToolStripTextBox tbox = item as ToolStripTextBox;
            if (tbox != null)
            {
                tbox.LostFocus -= new EventHandler(ToolStripTextBox_LostFocus);
                tbox.KeyPress -= new KeyPressEventHandler(ToolStripTextBox_KeyPress);
                tbox.TextChanged -= new EventHandler(ToolStripTextBox_TextChanged);

                if (action == FenleVelActionEnum.SearchText)
                    _searchTextBox = null;
            }

            ToolStripDropDownButton tddb = item as ToolStripDropDownButton;
            if (tddb != null)
            {
                tddb.DropDownItemClicked -= new ToolStripItemClickedEventHandler(ToolStripDropDownButton_DropDownItemClicked);
                tddb.DropDownOpening -= new EventHandler(ToolStripDropDownButton_DropDownOpening);
            }
        }

        /// <summary>
        /// SuspendLayouts and ResumeLayouts bracket bulk changes to item visibility and images so
        /// each strip lays out once after the batch.
        /// </summary>
        private void SuspendLayouts()
        {
            foreach (ToolStrip ts in _toolStrips)
                ts.SuspendLayout();
        }

        private void ResumeLayouts()
        {
            foreach (ToolStrip ts in _toolStrips)
                ts.ResumeLayout(true);
        }

        #endregion

        #region ** update control references

        /// <summary>
        /// Gets or sets the preview pane associated with this integrator.
        /// </summary>
        public FenleVelPane PreviewPane
        {
            get { return _preview; }
            // Handlers on the old pane and on its watched ancestors are removed before the field
            // is replaced; otherwise the old pane would keep calling into this instance.
            set
            {
                // reset old preview pane
                if (_preview != null)
                {
                    foreach (var c in _beingObservedParents)
                        c.ParentChanged -= new EventHandler(BotttomPanel_ParentChanged);
                    _beingObservedParents.Clear();

                    _preview.ParentChanged -= new EventHandler(BotttomPanel_ParentChanged);
                    _preview.PropertyChanged -= new PropertyChangedEventHandler(preview_PropertyChanged);
                    _preview.LongOperation -= new LongOperationEventHandler(preview_LongOperation);
                }

                // set new preview pane
                _preview = value;
                if (_preview != null)
                {
                    // ParentChanged on the pane starts the ancestor watching done in
                    // BotttomPanel_ParentChanged.
                    _preview.ParentChanged += new EventHandler(BotttomPanel_ParentChanged);
                    _preview.PropertyChanged += new PropertyChangedEventHandler(preview_PropertyChanged);
                    _preview.LongOperation += new LongOperationEventHandler(preview_LongOperation);
                }

                if (this.PreviewThumbnailView != null)
                    this.PreviewThumbnailView.PreviewPane = _preview;

                if (this.PreviewOutlineView != null)
                    this.PreviewOutlineView.PreviewPane = _preview;

                // Zoom menus and item states are rebuilt for the new pane; with null, zoom menus
                // are emptied and every tracked item is disabled.
                this.UpdateZoomStepsMenu();

                StateUpdate();
            }
        }

        /// <summary>
        /// Handles a parent change of the pane or of any watched ancestor. It unhooks all watched
        /// ancestors, drops all tools, then hooks every ancestor from the pane's parent up to the
        /// top and runs AttachTools from the pane, so the tools of the new container are found. Any
        /// exception is caught and discarded, leaving whatever wiring had been done before it.
        /// </summary>
        private void BotttomPanel_ParentChanged(object sender, EventArgs e)
        {
            try
            {
                foreach (var c in _beingObservedParents)
                    c.ParentChanged -= new EventHandler(BotttomPanel_ParentChanged);
                _beingObservedParents.Clear();

                this.DetachTools();
                if (this.PreviewPane != null)
                {
                    Control parent = this.PreviewPane.Parent;
                    while (parent != null)
                    {
                        parent.ParentChanged += new EventHandler(BotttomPanel_ParentChanged);
                        _beingObservedParents.Add(parent);
                        parent = parent.Parent;
                    }

                    this.AttachTools(this.PreviewPane);
                }
            }
            catch { }
        }

        /// <summary>
        /// Gets or sets the <see cref="FenleVelThumbnailView"/> associated with this integrator. 
        /// </summary>
        public FenleVelThumbnailView PreviewThumbnailView
        {
            get { return _thumbView; }
            set 
            {
                // The old view is disconnected only if it still shows this integrator's pane, so a
                // view that was given another pane keeps it.
                if (_thumbView != null && _thumbView.PreviewPane == _preview)
                    _thumbView.PreviewPane = null;

                _thumbView = value;
                if (_thumbView != null)
                {
                    // Records the hosting TabPage for navigation panel detection; a view not
                    // placed directly on a TabPage gives null and so no navigation panel.
                    _thumbViewPage = _thumbView.Parent as TabPage;
                    _thumbView.PreviewPane = this.PreviewPane;
                }
                else
                {
                    _thumbViewPage = null;
                }

                ComplicatedControlUpdated();
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="FenleVelOutlineView"/> associated with this integrator.
        /// </summary>
        public FenleVelOutlineView PreviewOutlineView
        {
            get { return _outlineView; }
            set 
            {
                if (_outlineView != null && _outlineView.PreviewPane == _preview)
                    _outlineView.PreviewPane = null;

                _outlineView = value;
                if (_outlineView != null)
                {
                    _outlinePage = _outlineView.Parent as TabPage;
                    _outlineView.PreviewPane = this.PreviewPane;
                }
                else
                {
                    _outlinePage = null;
                }

                ComplicatedControlUpdated();
            }
        }

        /// <summary>
        /// Gets or sets the text search UI style.
        /// </summary>

        public TextSearchUIStyle TextSearchUIStyle
        {
            get { return _textSearchUIStyle; }
            set
            {
                // Only a real change does anything. Switching to ToolBar hides the panel and, in
                // design mode, shows the toolbar; switching back shows the panel style again and
                // hides the toolbar, which clears the search if it was open.
                if (_textSearchUIStyle != value)
                {
                    _textSearchUIStyle = value;

                    if (value == TextSearchUIStyle.ToolBar)
                    {
                        if (_textPanel != null)
                        {
                            _textPanel.UsePanelForSearch = false;

                            if (_textPanel.DesiredVisible)
                                _textPanel.DesiredVisible = false;
                        }

                        if (_preview != null && _preview.IsInDesignMode)
                            this.ShowSearchToolBar();
                    }
                    else
                    {
                        if (_textPanel != null)
                            _textPanel.UsePanelForSearch = true;

                        this.HideSearchToolBar();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the search toolbar is visible.
        /// </summary>
        public bool SearchToolBarVisible
        {
            get { return _searchBySearchToolbar; }
            set
            {
                // Ignored unless the style is ToolBar and the value differs; the stored flag
                // itself is changed inside ShowSearchToolBar or HideSearchToolBar.
                if (_textSearchUIStyle == TextSearchUIStyle.ToolBar && _searchBySearchToolbar != value)
                {
                    if (value)
                        this.ShowSearchToolBar();
                    else
                        this.HideSearchToolBar();
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="FenleVelTextSearchPanel"/> associated with this integrator.
        /// </summary>
        public FenleVelTextSearchPanel PreviewTextSearchPanel
        {
            get { return _textPanel; }
            set
            {
                // Handlers of the previous panel are removed before the field changes, so only the
                // current panel triggers state updates.
                if (_textPanel != null) // reset old-value events
                {
                    _textPanel.VisibleChanged -= new EventHandler(textPanel_VisibleChanged);
                    _textPanel.DesiredVisibleChanged -= new EventHandler(textPanel_DesiredVisibleChanged);
                }

                _textPanel = value;

                if (_textPanel != null) // set new-value events
                {
                    // UsePanelForSearch follows the current style, matching what the
                    // TextSearchUIStyle setter applies to a panel that is already attached.
                    _textPanel.UsePanelForSearch = (TextSearchUIStyle == TextSearchUIStyle.Panel);
                    _textPanel.VisibleChanged += new EventHandler(textPanel_VisibleChanged);
                    _textPanel.DesiredVisibleChanged += new EventHandler(textPanel_DesiredVisibleChanged);
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="System.Windows.Forms.ToolStripProgressBar"/> shown by preview when document is being generated or sized.
        /// </summary>
        public ToolStripProgressBar PreviewProgressBar
        {
            get { return _progressBar; }
            set { _progressBar = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="System.Windows.Forms.ToolStripStatusLabel"/> shown by preview as status line.
        /// </summary>
        public ToolStripStatusLabel PreviewStatusText
        {
            get { return _statusText; }
            set 
            {
                _statusText = value;
                // The label is filled at once so it shows the pane's status text before the next
                // StatusText change arrives.
                if (_statusText != null && this.PreviewPane != null)
                    _statusText.Text = this.PreviewPane.StatusText;
            }
        }

        #endregion

        #region ** manage preview actions 

        /// <summary>
        /// Gets or sets combination of <see cref="FenleVelActionFlags"/> values which defines which actions are users allowed to call.
        /// </summary>
        /// <remarks>
        /// The main purpose of this property is to disable and hide tools available to used
        /// (e.g. disable "Next page" button when last page is shown). 
        /// It is possible to adjust preview in the similar way using <see cref="FenleVelPane.MouseMode"/>. 
        /// and other FenleVelPane properties, but using <see cref="AvailablePreviewActions"/> 
        /// property is much easier.
        /// </remarks>
        public FenleVelActionFlags AvailablePreviewActions
        {
            get { return _pageActionAvailable; }
            set
            {
                // Every tracked item is shown or hidden by intersecting its action flags with the
                // new value, then LayoutToolStrips hides strips left without any allowed item. For
                // example, a value without the flag of GoNext hides that button.
                _pageActionAvailable = value;
                this.SuspendLayouts();

                foreach (ToolStripItem tsi in _toolStripItems)
                {
                    FenleVelActionEnum action = FenleVelAction.ActionFromTag(tsi.Tag as string);
                    if (action != FenleVelActionEnum.None)
                    {
                        // Any shared bit counts; an action whose flags share no bit with the
                        // allowed set is hidden.
                        bool visible = (((_pageActionAvailable & FenleVelAction.ActionFlags(action)) != 0) ? true : false);
                        tsi.Visible = visible;
                        tsi.Visible = visible;
                    }
                }

                this.ResumeLayouts();

                this.LayoutToolStrips();
            }
        }

        /// <summary>
        /// Gets the navigation panel that contains <see cref="C1.Win.FenleVel.FenleVelThumbnailView"/> and <see cref="C1.Win.FenleVel.FenleVelOutlineView"/> controls.
        /// </summary>
        /// <remarks>The navigation panel contains both <see cref="C1.Win.FenleVel.FenleVelThumbnailView"/> and <see cref="C1.Win.FenleVel.FenleVelOutlineView"/>
        /// as pages of the attached TabControl.</remarks>
        public Control PreviewNavigationPanel
        {
            get { return _navigPanel; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the navigation panel is visible.
        /// </summary>
        /// <remarks>
        /// Setting this property to False prohibits switching PreviewThumbnailView or PreviewOutlineView
        /// visibility by switching visibility of NavigationPanel when one of those controls become visible.
        /// Setting this property to True returns automatic control of NavigationPanel visibility
        /// to this intergrator instance.
        /// </remarks>
        public bool NavigationPanelVisible
        {
            get { return _navigPanelVisible; }
            set
            {
                // The value is stored even when no panel is known, but only the panel and splitter
                // found by ComplicatedControlUpdated are shown or hidden.
                _navigPanelVisible = value;
                this.OnNavigationPanelVisibleChanged(value);
            }
        }

        private void OnNavigationPanelVisibleChanged(bool visible)
        {
            if (_navigPanel != null)
            {
                _navigPanel.Visible = visible;
                if (_navigPanelSplitter != null)
                {
                    _navigPanelSplitter.Visible = visible;
                    // Bringing the splitter to the front changes its z-order, which WinForms
                    // docking uses to order docked controls.
                    if (visible)
                        _navigPanelSplitter.BringToFront();
                }
            }
        }

        /// <summary>
        /// Updates references to TabControl and splitter which are used for automatic
        /// management of NavigationPanel visibility.
        /// </summary>
        private void ComplicatedControlUpdated()
        {
            // The navigation panel is recognized only when the thumbnail page and the outline page
            // sit in one TabControl; any other arrangement leaves it null.
            _navigPanel = null;
            if (_thumbViewPage != null && _outlinePage != null)
            {
                _navigPanel = _thumbViewPage.Parent as TabControl;
            }

            if (_navigPanel != null && _outlinePage.Parent != _navigPanel)
                _navigPanel = null;

            _navigPanelSplitter = null;
            if (_navigPanel != null && _navigPanel.Parent != null)
            {
                // The splitter is taken as the control just before the panel in its parent's
                // Controls, and only if that control is a Splitter. For example, with the panel at
                // index 2, index 1 is checked; with the panel at index 0 there is no splitter.
                int ndx = _navigPanel.Parent.Controls.IndexOf(_navigPanel) - 1;
                if (ndx >= 0)
                    _navigPanelSplitter = _navigPanel.Parent.Controls[ndx] as Splitter;
            }
        }

        /// <summary>
        /// Gets the status bar that contains <see cref="PreviewProgressBar"/> and <see cref="PreviewStatusText"/> controls.
        /// </summary>
        /// <remarks>The status bar contains both <see cref="PreviewProgressBar"/> and <see cref="PreviewStatusText"/>
        /// residing on the same <see cref="StatusStrip"/>.</remarks>
        public Control PreviewStatusBar
        {
            get 
            {
                // The status bar is reported only when the progress bar and the status label share
                // one owner strip; in every other case the result is null.
                if (_progressBar == null || _progressBar.Owner == null)
                    return null;

                if (_statusText == null || _statusText.Owner != _progressBar.Owner)
                    return null;

                return _statusText.Owner;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the status bar is visible and can appear visible.
        /// </summary>
        public bool StatusBarVisible
        {
            get { return _statusBarVisible; }
            set
            {
                // Without such a status bar the setter changes nothing, not even the stored flag.
                Control stat = this.PreviewStatusBar;
                if (stat != null)
                {
                    _statusBarVisible = value;
                    stat.Visible = _statusBarVisible;
                }
            }
        }

        /// <summary>
        /// Gets or sets the desired set of images for controls.
        /// </summary>
        public ImageSetEnum ImageSet
        {
            get { return _imageSet; }
            set
            {
                // Every tracked item's image is replaced from the new image set by its action,
                // then the zoom split-button menu and the pane's own tool images follow.
                if (_imageSet != value)
                {
                    _imageSet = value;
                    this.SuspendLayouts();
                    foreach (ToolStripItem tsi in _toolStripItems)
                    {
                        FenleVelActionEnum action = FenleVelAction.ActionFromTag(tsi.Tag as string);
                        tsi.Image = FenleVelAction.GetImage(_imageSet, action);
                    }
                    this.ResumeLayouts();

                    this.RebuildZoomInOutMenu(value);

                    if (this.PreviewPane != null)
                        this.PreviewPane.UpdateToolImages(value);
                }
            }
        }

        /// <summary>
        /// Stores the set and updates only the pane's images; tool strip item images are left as
        /// they are.
        /// </summary>
        internal void ApplyImageSet(ImageSetEnum image)
        {
            _imageSet = image;
            if (this.PreviewPane != null)
                this.PreviewPane.UpdateToolImages(image);
        }

        /// <summary>
        /// Designer variant: each image change is wrapped in OnComponentChanging and
        /// OnComponentChanged so the designer records it. The Image property descriptor is read
        /// from the first tracked item and reused for all of them. It also updates the drop-down
        /// items of each zoom in/out split button, but it does not call the pane.
        /// </summary>
        internal void ApplyImageSetWithDesigner(ImageSetEnum image, IComponentChangeService changeService)
        {
            _imageSet = image;
            if (_toolStripItems.Count > 0)
            {
                var imageProperty = TypeDescriptor.GetProperties(_toolStripItems[0])["Image"];
                this.SuspendLayouts();
                foreach (ToolStripItem tsi in _toolStripItems)
                {
                    changeService.OnComponentChanging(tsi, imageProperty);
                    FenleVelActionEnum action = FenleVelAction.ActionFromTag(tsi.Tag as string);
                    tsi.Image = FenleVelAction.GetImage(_imageSet, action);
                    changeService.OnComponentChanged(tsi, imageProperty, null, null);

                    // sync zoom in/out menus
                    if (action == FenleVelActionEnum.ZoomInTool || action == FenleVelActionEnum.ZoomOutTool)
                    {
                        if (tsi is ToolStripSplitButton tsb)
                        {
                            foreach (ToolStripItem item in tsb.DropDownItems)
                            {
                                FenleVelActionEnum itemAction = FenleVelAction.ActionFromTag(item.Tag as string);
                                if (itemAction == FenleVelActionEnum.ZoomInTool || itemAction == FenleVelActionEnum.ZoomOutTool)
                                {
                                    changeService.OnComponentChanging(item, imageProperty);
                                    item.Image = FenleVelAction.GetImage(image, itemAction);
                                    changeService.OnComponentChanged(item, imageProperty, null, null);
                                }
                            }
                        }
                    }
                }
                this.ResumeLayouts();
            }
        }

        /// <summary>
        /// Gets the tool strip item which provides given action.
        /// </summary>
        /// <remarks>
        /// If there are several items that provide given action, the first item is returned. If
        /// there are no items that provide the action, the method returns null.
        /// </remarks>
        public ToolStripItem ToolStripItemByAction(FenleVelActionEnum action)
        {
            // Linear scan in the order items were attached; the first match wins.
            foreach (ToolStripItem tsi in _toolStripItems)
            {
                if (FenleVelAction.ActionFromTag(tsi.Tag as string) == action)
                    return tsi;
            }
            return null;
        }

        #endregion

        #region ** state and UI update, UI actions

        /// <summary>
        /// Updates state (enabled and caption) of controls bound to FenleVelPane.
        /// </summary>
        public void StateUpdate()
        {
            FenleVelPane p = this.PreviewPane;

            // In design mode every item is enabled and unchecked, so it can be edited whatever the
            // pane's state.
            if (p != null && p.IsInDesignMode)
            {
                foreach (ToolStripItem tsi in _toolStripItems)
                {
                    tsi.Enabled = true;
                    ToolStripButton btn = tsi as ToolStripButton;
                    if (btn != null)
                        btn.Checked = false;
                }
                return;
            }

            foreach (ToolStripItem tsi in _toolStripItems)
            {
                FenleVelActionEnum action = FenleVelAction.ActionFromTag(tsi.Tag as string);
                // Without a pane all tracked items are disabled, since only items with an action
                // are tracked.
                if (p == null && action != FenleVelActionEnum.None)
                {
                    tsi.Enabled = false;
                    continue;
                }

                ToolStripButton tsb = tsi as ToolStripButton;

                // Each case derives Enabled from pane state and, for toggle buttons, Checked from
                // the current mode; actions not listed keep the state they have.
                switch (action)
                {
                    case FenleVelActionEnum.FileOpen:
                        tsi.Enabled = !p.Busy;
                        break;
                    case FenleVelActionEnum.FileSave:
                        tsi.Enabled = !p.Busy && p.fileActions.CanSaveFile;
                        break;
                    case FenleVelActionEnum.Print:
                        // A static settings mode without printing disables the item whatever the
                        // document state.
                        if (FenleVelPane.SettingsMode == PaneContext.NoPrinting || p.Busy)
                        {
                            tsi.Enabled = false;
                        }
                        else
                            tsi.Enabled = p.Document != null;
                        break;
                    case FenleVelActionEnum.PageSetup:
                        if (FenleVelPane.SettingsMode == PaneContext.NoPrinting || p.Busy)
                        {
                            tsi.Enabled = false;
                        }
                        else
                            tsi.Enabled =
                                p.Document != null && p.Reflowable && p.CanSetPageSettings;
                        break;
                    case FenleVelActionEnum.Reflow:
                        tsi.Enabled = !p.Busy && p.Document != null && p.Reflowable;
                        break;
                    // The four layout buttons act as a radio group: Checked is set for at most one
                    // combination of Continuous and PageLayout.
                    case FenleVelActionEnum.PageSingle:
                        tsi.Enabled = !p.Busy;
                        if (tsb != null)
                            tsb.Checked = !p.Continuous && p.PageLayout == PageLayoutEnum.Normal;
                        break;
                    case FenleVelActionEnum.PageContinuous:
                        tsi.Enabled = !p.Busy;
                        if (tsb != null)
                            tsb.Checked = p.Continuous && p.PageLayout == PageLayoutEnum.Normal;
                        break;
                    case FenleVelActionEnum.PageFacing:
                        tsi.Enabled = !p.Busy;
                        if (tsb != null)
                            tsb.Checked = !p.Continuous && p.PageLayout == PageLayoutEnum.Facing;
                        break;
                    case FenleVelActionEnum.PageFacingContinuous:
                        tsi.Enabled = !p.Busy;
                        if (tsb != null)
                            tsb.Checked = p.Continuous && p.PageLayout == PageLayoutEnum.Facing;
                        break;
                    case FenleVelActionEnum.GoFirst:
                    case FenleVelActionEnum.GoPrev:
                        // StartPageIdx is zero-based; with 5 pages, index 0 disables first and
                        // previous, and index 4 disables next and last.
                        tsi.Enabled = p.StartPageIdx > 0;
                        break;
                    case FenleVelActionEnum.GoNext:
                    case FenleVelActionEnum.GoLast:
                        tsi.Enabled = p.StartPageIdx < p.Pages.Count - 1;
                        break;
                    case FenleVelActionEnum.GoPageLabel:
                        tsi.Enabled = p.Pages.Count > 0;
                        break;
                    case FenleVelActionEnum.GoPageNumber:
                        tsi.Enabled = p.Pages.Count > 0;
                        // The shown page number is one-based, so index 0 is displayed as 1.
                        tsi.Text = (p.StartPageIdx + 1).ToString();
                        break;
                    case FenleVelActionEnum.GoPageCount:
                        tsi.Enabled = p.Pages.Count > 0;
                        // The current item text is passed through Util.StringWithNumberToFmt and
                        // the result is used as the format for the page count.
                        tsi.Text = string.Format(Util.StringWithNumberToFmt(tsi.Text), p.Pages.Count);
                        break;
                    case FenleVelActionEnum.HistoryNext:
                        // History buttons depend on the current entry's position: forward needs an
                        // entry after it, back needs one before it.
                        tsi.Enabled = !p.Busy && p.CurrentHistoryEntryIndex < p.ViewHistory.Count - 1;
                        break;
                    case FenleVelActionEnum.HistoryPrev:
                        tsi.Enabled = !p.Busy && p.CurrentHistoryEntryIndex > 0;
                        break;
                    case FenleVelActionEnum.ZoomInTool:
                    case FenleVelActionEnum.ZoomOutTool:
                        tsi.Enabled = !p.Busy;
                        break;
                    case FenleVelActionEnum.ZoomOut:
                        // Comparing at two decimals treats nearly equal factors as equal: a zoom
                        // of 0.1000001 against a minimum of 0.1 rounds to 0.1 on both sides and
                        // disables zoom out.
                        tsi.Enabled = Math.Round(p.ZoomFactor, 2) > Math.Round(p.MinZoomFactor, 2);
                        break;
                    case FenleVelActionEnum.ZoomIn:
                        tsi.Enabled = Math.Round(p.ZoomFactor, 2) < Math.Round(p.MaxZoomFactor, 2);
                        break;
                    case FenleVelActionEnum.ZoomFactor:
                        tsi.Enabled = !p.Busy;
                        // Only a text box shows the zoom as text; a zoom drop-down button keeps
                        // its own caption.
                        if (tsi is ToolStripTextBox)
                            tsi.Text = this.ZoomFactorItemText();
                        break;
                    case FenleVelActionEnum.HandTool:
                        tsi.Enabled = !p.Busy;
                        if (tsb != null)
                            tsb.Checked = p.MouseMode == MouseModeEnum.Hand;
                        break;
                    case FenleVelActionEnum.SelectTextTool:
                        tsi.Enabled = !p.Busy;
                        if (tsb != null)
                            tsb.Checked = p.MouseMode == MouseModeEnum.Select;
                        break;
                    case FenleVelActionEnum.Find:
                        tsi.Enabled = !p.Busy && this.PreviewTextSearchPanel != null;
                        if (tsb != null)
                        {
                            // Find is checked while the active search UI is open: the toolbar flag
                            // in ToolBar style, otherwise the panel's DesiredVisible.
                            if (this.TextSearchUIStyle == TextSearchUIStyle.ToolBar)
                                tsb.Checked = _searchBySearchToolbar;
                            else
                                tsb.Checked = this.PreviewTextSearchPanel != null && this.PreviewTextSearchPanel.DesiredVisible;
                        }
                        break;
                    case FenleVelActionEnum.MatchCase:
                        tsi.Enabled = !p.Busy;
                        if (tsb != null)
                            tsb.Checked = _searchMatchCase;
                        break;
                    case FenleVelActionEnum.MatchWholeWord:
                        tsi.Enabled = !p.Busy;
                        if (tsb != null)
                            tsb.Checked = _searchMatchWholeWord;
                        break;
                    case FenleVelActionEnum.SearchNext:
                    case FenleVelActionEnum.SearchPrevious:
                        // Stepping through matches needs a non-empty query.
                        tsi.Enabled = !p.Busy && !string.IsNullOrEmpty(_searchText);
                        break;
                    case FenleVelActionEnum.CloseSearch:
                        tsi.Enabled = !p.Busy;
                        break;
                }
            }
        }

        /// <summary>
        /// Shows the search toolbar once, but the text box is focused on every call outside design
        /// mode; the design-mode check dereferences PreviewPane, so a pane must be set.
        /// </summary>
        internal void ShowSearchToolBar()
        {
            if (!_searchBySearchToolbar)
            {
                _searchBySearchToolbar = true;
                this.ToggleSearchToolstrips();
                this.StateUpdate();
            }

            if (_searchTextBox != null && !this.PreviewPane.IsInDesignMode)
                _searchTextBox.Focus();
        }

        /// <summary>
        /// The flag is cleared first, so emptying the text box below does not run the TextChanged
        /// search reset again. Closing also discards results, selection and status text, empties
        /// the query and returns focus to the pane.
        /// </summary>
        internal void HideSearchToolBar()
        {
            if (_searchBySearchToolbar)
            {
                _searchBySearchToolbar = false;
                this.ToggleSearchToolstrips();
                this.ResetSearch();
                if (_searchTextBox != null)
                    _searchTextBox.Text = string.Empty;
                _searchText = string.Empty;

                this.PreviewPane.Focus();
                StateUpdate();
            }
        }

        /// <summary>
        /// Closes both search UIs and switches the pane to the hand tool; it needs a pane to be
        /// set.
        /// </summary>
        internal void ResetToHandMode()
        {
            this.HideSearchToolBar();
            FenleVelTextSearchPanel ts = this.PreviewTextSearchPanel;
            if (ts != null)
            {
                if (ts.DesiredVisible)
                    ts.DesiredVisible = false;
            }
            this.PreviewPane.MouseMode = MouseModeEnum.Hand;
        }

        /// <summary>
        /// Lets callers step through matches with the same wrap-around the toolbar buttons use.
        /// </summary>
        internal void NavigateSearch(bool forward)
        {
            if (forward)
                this.FindNextSetup();
            else
                this.FindPreviousSetup();
        }

        /// <summary>
        /// Drops results and selection and sets the cursor to -1, so the next step runs a fresh
        /// search; it is called whenever the query or an option changes.
        /// </summary>
        private void ResetSearch()
        {
            _searchResults = null;
            this.PreviewPane.SelectionClear();
            this.PreviewPane.StatusText = string.Empty;
            _currentSearchResult = -1;
        }

        /// <summary>
        /// Runs a whole-document search from the top with the current query and options and stores
        /// every match. With matches, the status shows their count and the cursor is set to 0, and
        /// the first match is selected only when asked. With none, the cursor becomes -1 and the
        /// status reports that nothing was found.
        /// </summary>
        private void FindSearchResults(bool goToFirstResult)
        {
            C1TextSearchArgs args = new C1TextSearchArgs();
            args.FromTop = true;
            args.Text = _searchText;
            // Match case off maps to IgnoreCase on.
            args.IgnoreCase = !_searchMatchCase;
            args.WholeWord = _searchMatchWholeWord;
            args.Forward = true;

            FenleVelPane p = this.PreviewPane;
            _searchResults = p.TextSearchAll(args);

            if (_searchResults != null && _searchResults.Length > 0)
            {
                p.StatusText = string.Format(Strings.TextSearch.InstancesFoundFmt, _searchResults.Length);
                _currentSearchResult = 0;

                if (goToFirstResult)
                {
                    p.SelectTextFragment(_searchResults[0]);
                    p.GoToSelection();
                }
            }
            else
            {
                _currentSearchResult = -1;
                p.StatusText = Strings.TextSearch.NoInstancesFound;
            }
        }

        /// <summary>
        /// The first call searches and jumps to match 0; later calls advance and wrap. For example,
        /// with 3 matches and the cursor at 2, the next step goes to 0.
        /// </summary>
        private void FindNextSetup()
        {
            if (_currentSearchResult < 0)
            {
                this.FindSearchResults(true);
                return;
            }

            _currentSearchResult++;
            if (_currentSearchResult >= _searchResults.Length)
                _currentSearchResult = 0;

            this.PreviewPane.SelectTextFragment(_searchResults[_currentSearchResult]);
            this.PreviewPane.GoToSelection();
        }

        private void FindPreviousSetup()
        {
            // Searching without jumping leaves the cursor at 0, which the decrement below turns
            // into the last index, so the first backward step lands on the final match. For
            // example, 3 matches move the cursor from 0 to 2.
            if (_currentSearchResult < 0)
                this.FindSearchResults(false);

            // Skipped when the search found nothing and the cursor stayed -1.
            if (_currentSearchResult >= 0)
            {
                _currentSearchResult--;
                if (_currentSearchResult < 0)
                    _currentSearchResult = _searchResults.Length - 1;

                this.PreviewPane.SelectTextFragment(_searchResults[_currentSearchResult]);
                this.PreviewPane.GoToSelection();
            }
        }

        /// <summary>
        /// Only the first strip tagged as the search toolbar is toggled.
        /// </summary>
        private void ToggleSearchToolstrips()
        {
            foreach (ToolStrip ts in _toolStrips)
            {
                if (ts.Tag as string == FenleVelToolsIntegrator.c_PreviewSearchToolStripTag)
                {
                    ts.Visible = _searchBySearchToolbar;
                    break;
                }
            }
        }

        /// <summary>
        /// Hides every ordinary tool strip, leaving status strips and the search toolbar alone,
        /// then shows those with at least one non-separator item whose tag maps to no action or to
        /// an allowed action, placing each at (3, 0). For example, a strip whose only items are
        /// disallowed actions and separators stays hidden.
        /// </summary>
        internal void LayoutToolStrips()
        {
            List<ToolStrip> visibleStrips = new List<ToolStrip>();
            foreach (ToolStrip ts in _toolStrips)
            {
                if (!(ts is StatusStrip) && !(ts.Tag as string == FenleVelToolsIntegrator.c_PreviewSearchToolStripTag))
                {
                    bool nonEmpty = false;
                    foreach (ToolStripItem tsi in ts.Items)
                    {
                        if (!(tsi is ToolStripSeparator))
                        {
                            FenleVelActionEnum a = FenleVelAction.ActionFromTag(tsi.Tag as string);
                            if (a == FenleVelActionEnum.None || 
                                ((FenleVelAction.ActionFlags(a) & _pageActionAvailable) != 0))
                            {
                                nonEmpty = true;
                                break;
                            }
                        }
                    }

                    ts.Visible = false;
                    if (nonEmpty)
                        visibleStrips.Add(ts);
                }
            }

            for (int i = 0; i < visibleStrips.Count; i++)
            {
                Control c = visibleStrips[i];
                c.Location = new Point(3, 0);
                c.Visible = true;
            }
        }

        #endregion

        #region ** event handlers

        /// <summary>
        /// Raises the pane's UserAction event and returns true when a handler cancelled it, which
        /// every caller treats as a request not to perform the action. Without a pane nothing is
        /// raised and false is returned.
        /// </summary>
        private bool OnServiceRequest(FenleVelActionEnum action)
        {
            if (this.PreviewPane == null)
                return false;

            UserActionEventArgs e = new UserActionEventArgs(action);
            this.PreviewPane.RaiseUserAction(e);
            return e.Cancel;
        }

        /// <summary>
        /// Maps pane property names to UI updates; names not listed are ignored, and events that
        /// arrive after the pane is disposed are dropped.
        /// </summary>
        private void preview_PropertyChanged(object source, PropertyChangedEventArgs e)
        {
            FenleVelPane p = this.PreviewPane;
            if (p.IsDisposed)
                return;

            switch (e.PropertyName)
            {
                case "Document":
                case "RplGenerateCompleted":
                case "RplMode":
                case "PageCountChanged":
                    StateUpdate();
                    break;
                // When busy starts, the progress bar is reset and shown and the wait cursor is
                // turned on; when busy ends, the bar is filled and stays visible only in design
                // mode. Cursor changes happen only when a progress bar exists.
                case "Busy":
                    if (this.PreviewProgressBar != null)
                    {
                        if (p.Busy)
                        {
                            this.PreviewProgressBar.Value = this.PreviewProgressBar.Minimum;
                            this.PreviewProgressBar.Visible = true;
                            p.UseWaitCursor = true;
                        }
                        else
                        {
                            this.PreviewProgressBar.Value = this.PreviewProgressBar.Maximum;
                            if (!p.IsInDesignMode)
                                this.PreviewProgressBar.Visible = false;
                            p.UseWaitCursor = false;
                        }
                    }
                    StateUpdate();
                    // Pumps the message queue so progress and button states repaint during a long
                    // operation; this happens only for visible panes outside design mode that
                    // enable DoEvents.
                    if (p.Visible && !p.IsInDesignMode && p.DoEvents)
                        System.Windows.Forms.Application.DoEvents();
                    break;
                case "ZoomSteps":
                    // New zoom steps rebuild the zoom drop-downs before the item states are
                    // refreshed.
                    this.UpdateZoomStepsMenu();
                    StateUpdate();
                    break;
                case "StatusText":
                    if (this.PreviewStatusText != null)
                        this.PreviewStatusText.Text = p.StatusText;
                    StateUpdate();
                    break;
                case "MouseMode":
                case "Continuous":
                case "PageLayout":
                case "ZoomFactor":
                case "StartPageIdx":
                case "MinZoomFactor":
                case "MaxZoomFactor":
                case "CurrentVisitedDocument":
                case "CurrentHistoryEntry":
                case "PreviewScrollPosition":
                    StateUpdate();
                    break;
            }
        }

        private void preview_LongOperation(object sender, LongOperationEventArgs e)
        {
            FenleVelPane p = this.PreviewPane;
            if (p != null && !p.IsDisposed)
            {
                if (this.PreviewProgressBar != null)
                    this.PreviewProgressBar.Value = (int)Math.Round(e.Complete * 100);
                if (p.Visible && !p.IsInDesignMode && p.DoEvents)
                    System.Windows.Forms.Application.DoEvents();
            }
        }

        private void textPanel_DesiredVisibleChanged(object sender, EventArgs e)
        {
            // Turns the panel's requested visibility into layout. Nothing happens without a pane,
            // or in design mode outside a print preview control. When the panel is alone in a
            // SplitContainer panel, that side is collapsed or expanded; otherwise the panel itself
            // and the first Splitter sharing its Dock are shown or hidden.
            if (this.PreviewPane == null ||
                (this.PreviewPane.IsInDesignMode && this.PreviewPane.PrintPreviewControl == null))
                return;

            var tsearch = sender as FenleVelTextSearchPanel;
            if (tsearch == null)
                return;

            if (tsearch.Parent is SplitterPanel
                && tsearch.Parent.Controls.Count == 1)
            {
                SplitContainer split = tsearch.Parent.Parent as SplitContainer;
                if (split != null)
                {
                    if (tsearch.Parent == split.Panel2)
                        split.Panel2Collapsed = !tsearch.DesiredVisible;
                    else
                        split.Panel1Collapsed = !tsearch.DesiredVisible;
                }
            }
            else
            {
                tsearch.Visible = tsearch.DesiredVisible;
                if (tsearch.Parent != null)
                {
                    foreach (Control ctrl in tsearch.Parent.Controls)
                    {
                        if (ctrl is Splitter && ctrl.Dock == tsearch.Dock)
                        {
                            ctrl.Visible = tsearch.DesiredVisible;
                            break;
                        }
                    }
                }
            }

            StateUpdate();
        }

        private void textPanel_VisibleChanged(object sender, EventArgs e)
        {
            this.StateUpdate();
        }

        private void ToolStripDropDownButton_DropDownOpening(object sender, EventArgs e)
        {
            ToolStripDropDownButton titem = sender as ToolStripDropDownButton;
            FenleVelActionEnum action = FenleVelAction.ActionFromTag(titem.Tag as string);

            FenleVelPane pane = this.PreviewPane;

            if (action == FenleVelActionEnum.ZoomFactor)
            {
                // Rebuilds the check marks of the zoom drop-down on each opening: the custom entry
                // from the previous opening is removed, every menu item is unchecked and shown,
                // mode items are checked from the pane's ZoomMode, and the step whose text equals
                // the current zoom text is checked.
                int zsndx = titem.DropDownItems.IndexOf(_zoomMenuCustomItem);
                if (zsndx >= 0)
                    titem.DropDownItems.RemoveAt(zsndx);
                _zoomMenuCustomItem = null;

                string zoomItemText = this.ZoomFactorItemText();
                // The compared value is parsed back from the displayed text, so it has the same
                // precision as the text.
                double zoomFactor = this.GetPercentageFromZoomString(zoomItemText);
                bool zsFound = false;

                for (int i = 0; i < titem.DropDownItems.Count; i++)
                {
                    ToolStripMenuItem item = titem.DropDownItems[i] as ToolStripMenuItem;
                    if (item != null)
                    {
                        item.Checked = false;
                        item.Visible = true;

                        if (pane != null)
                        {
                            // The cast requires every menu item in this drop-down to carry a
                            // ZoomModeEnum tag. The items built by
                            // UpdateZoomStepsMenu and the inserted custom
                            // entry do. A menu item with any other tag throws here.
                            switch ((ZoomModeEnum)item.Tag)
                            {
                                case ZoomModeEnum.Custom:
                                    // Only the first matching or bracketing step is handled; once
                                    // zsFound is set, later steps stay unchecked.
                                    if (!zsFound)
                                    {
                                        if (item.Text == zoomItemText)
                                        {
                                            item.Checked = true;
                                            zsFound = true;
                                        }
                                        else
                                        {
                                            // When the zoom lies strictly between this step and
                                            // the next item, the current zoom text is inserted
                                            // after this step, checked, and skipped by ++i. For
                                            // example, with 150% followed by 100% and a zoom of
                                            // 125%, a 125% entry goes between them. The next item
                                            // may be the separator, whose empty text parses to 0,
                                            // so a zoom below the lowest step also gets an entry.
                                            // If the next item already shows the zoom text, the
                                            // next iteration checks it instead.
                                            double v = GetPercentageFromZoomString(item.Text);
                                            string s = i + 1 < titem.DropDownItems.Count ? titem.DropDownItems[i + 1].Text : string.Empty;
                                            double v2 = GetPercentageFromZoomString(s);
                                            if (IsBetween(zoomFactor, v, v2) && zoomItemText != s)
                                            {
                                                _zoomMenuCustomItem = new ToolStripMenuItem();
                                                _zoomMenuCustomItem.Text = zoomItemText;
                                                _zoomMenuCustomItem.Checked = true;
                                                _zoomMenuCustomItem.Tag = ZoomModeEnum.Custom;
                                                titem.DropDownItems.Insert(++i, _zoomMenuCustomItem);
                                                zsFound = true;
                                            }
                                        }
                                    }
                                    break;

                                case ZoomModeEnum.ActualSize:
                                    item.Checked = pane.ZoomMode == ZoomModeEnum.ActualSize;
                                    break;

                                case ZoomModeEnum.PageWidth:
                                    item.Checked = pane.ZoomMode == ZoomModeEnum.PageWidth;
                                    break;

                                case ZoomModeEnum.TextWidth:
                                    item.Checked = pane.ZoomMode == ZoomModeEnum.TextWidth;
                                    break;

                                case ZoomModeEnum.WholePage:
                                    item.Checked = pane.ZoomMode == ZoomModeEnum.WholePage;
                                    break;
                            }
                        }
                    }
                }
            }
        }

        private void ToolStripDropDownButton_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            ToolStripDropDownButton tsb = sender as ToolStripDropDownButton;
            if (this.PreviewPane == null)
                return;

            FenleVelActionEnum action = FenleVelAction.ActionFromTag(tsb.Tag as string);

            // Custom items carry a percentage text that is parsed and applied, while mode items
            // set ZoomMode directly; a cancelling UserAction handler stops both.
            if (action == FenleVelActionEnum.ZoomFactor)
            {
                if (this.OnServiceRequest(action))
                    return;

                ToolStripMenuItem menuitem = e.ClickedItem as ToolStripMenuItem;
                if (menuitem != null)
                {
                    // The clicked item's tag is cast to ZoomModeEnum, as for every menu item built
                    // by UpdateZoomStepsMenu and the inserted custom entry.
                    ZoomModeEnum zoomMode = (ZoomModeEnum)menuitem.Tag;
                    if (zoomMode == ZoomModeEnum.Custom)
                        this.SetPreviewPaneZoomFactor(e.ClickedItem.Text);
                    else
                        this.PreviewPane.ZoomMode = zoomMode;
                }

            }
        }

        private void ToolStripTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (this.PreviewPane == null)
                return;

            ToolStripTextBox textbox = sender as ToolStripTextBox;

            // Ctrl+F arrives in KeyPress as character 6; in the search box it closes the search
            // toolbar.
            if (e.KeyChar == 0x06)
            {   // ctrl+F
                FenleVelActionEnum a = FenleVelAction.ActionFromTag(textbox.Tag as string);
                if (a == FenleVelActionEnum.SearchText)
                {
                    this.HideSearchToolBar();
                    this.PreviewPane.Focus();
                    e.Handled = true;
                }
            }
            else if (e.KeyChar == '\r')
            {
                FenleVelActionEnum a = FenleVelAction.ActionFromTag(textbox.Tag as string);
                switch (a)
                {
                    case FenleVelActionEnum.GoPageNumber:
                        if (this.OnServiceRequest(a))
                            return;

                        // Guards the focus move to the pane below, whose LostFocus would otherwise
                        // apply the text a second time.
                        this._handlingHistory = true;
                        try
                        {
                            this.SetPageNumber(textbox);
                            this.PreviewPane.Focus();
                        }
                        finally
                        {
                            this._handlingHistory = false;
                        }

                        e.Handled = true;
                        break;

                    case FenleVelActionEnum.ZoomFactor:
                        if (this.OnServiceRequest(a))
                            return;

                        this._handlingHistory = true;
                        try
                        {
                            this.SetPreviewPaneZoomFactor(textbox.Text);
                            this.PreviewPane.Focus();
                        }
                        finally
                        {
                            this._handlingHistory = false;
                        }

                        e.Handled = true;
                        break;

                    case FenleVelActionEnum.SearchText:
                        if (this.OnServiceRequest(a))
                            return;

                        // Enter runs the whole search again and jumps to the first match, even
                        // when results already exist.
                        if (!string.IsNullOrEmpty(_searchText))
                        {
                            this.FindSearchResults(true);
                            this.PreviewPane.Focus();
                        }
                        e.Handled = true;
                        break;
                }
            }
        }

        private void ToolStripTextBox_TextChanged(object sender, EventArgs e)
        {
            ToolStripTextBox ttb = sender as ToolStripTextBox;
            FenleVelActionEnum act = FenleVelAction.ActionFromTag(ttb.Tag as string);

            // Typing in the search box replaces the query and drops old results, but only while
            // the search toolbar is open.
            if (act == FenleVelActionEnum.SearchText && _searchBySearchToolbar)
            {
                _searchText = ttb.Text;
                this.ResetSearch();
                StateUpdate();
            }
        }

        private void ToolStripTextBox_LostFocus(object sender, EventArgs e)
        {
            ToolStripTextBox tsi = sender as ToolStripTextBox;
            FenleVelActionEnum act = FenleVelAction.ActionFromTag(tsi.Tag as string);

            // Leaving the page or zoom box commits its text unless an Enter commit is in progress;
            // a cancelling UserAction handler stops the commit.
            switch (act)
            {
                case FenleVelActionEnum.GoPageNumber:
                    if (this.OnServiceRequest(act))
                        return;

                    if (!_handlingHistory)
                        this.SetPageNumber(tsi);
                    break;

                case FenleVelActionEnum.ZoomFactor:
                    if (this.OnServiceRequest(act))
                        return;

                    if (!_handlingHistory)
                        this.SetPreviewPaneZoomFactor(tsi.Text);
                    break;
            }
        }

        private void ToolStrip_ItemAdded(object sender, ToolStripItemEventArgs e)
        {
            this.AttachToolStripItem(e.Item);
        }

        private void ToolStrip_ItemRemoved(object sender, ToolStripItemEventArgs e)
        {
            this.DetachToolStripItem(e.Item);
        }

        private void ToolStripButton_Click(object sender, EventArgs e)
        {
            ToolStripItem tsi = sender as ToolStripItem;
            FenleVelPane pane = this.PreviewPane;
            if (pane == null)
                return;

            // Dispatches plain clicks by the sender's tag. Almost every action asks
            // OnServiceRequest first and stops if a handler cancels; Stop only raises the event
            // and does nothing more here.
            FenleVelActionEnum action = FenleVelAction.ActionFromTag(tsi.Tag as string);
            switch (action)
            {
                case FenleVelActionEnum.FileOpen:
                    // A FileOpen split button is handled by
                    // ToolStripSplitButton_ButtonDefaultClick, so a click on one is not handled
                    // here as well.
                    if (!(sender is ToolStripSplitButton))
                    {
                        if (this.OnServiceRequest(action))
                            return;

                        pane.FileOpen();
                    }
                    break;

                case FenleVelActionEnum.FileSave:
                    if (this.OnServiceRequest(action))
                        return;

                    pane.FileSave();
                    break;

                case FenleVelActionEnum.PageSetup:
                    if (this.OnServiceRequest(action))
                        return;

                    pane.PageSetup();
                    break;

                case FenleVelActionEnum.Print:
                    if (this.OnServiceRequest(action))
                        return;

                    this.Print();
                    break;

                case FenleVelActionEnum.Reflow:
                    if (this.OnServiceRequest(action))
                        return;

                    if (pane.Reflowable)
                        pane.Reflow();
                    break;

                case FenleVelActionEnum.Stop:
                    this.OnServiceRequest(action);
                    break;

                case FenleVelActionEnum.PageSingle:
                    if (this.OnServiceRequest(action))
                        return;

                    // Both property changes are made inside one LayoutSection for the PageLayout
                    // history action; the same pattern holds for the three layout cases below.
                    using (new FenleVelPane.LayoutSection(PreviewPane, HistorySavedActionsEnum.PageLayout))
                    {
                        pane.Continuous = false;
                        pane.PageLayout = PageLayoutEnum.Normal;
                    }
                    break;

                case FenleVelActionEnum.PageContinuous:
                    if (this.OnServiceRequest(action))
                        return;

                    using (new FenleVelPane.LayoutSection(PreviewPane, HistorySavedActionsEnum.PageLayout))
                    {
                        pane.Continuous = true;
                        pane.PageLayout = PageLayoutEnum.Normal;
                    }
                    break;

                case FenleVelActionEnum.PageFacing:
                    if (this.OnServiceRequest(action))
                        return;

                    using (new FenleVelPane.LayoutSection(PreviewPane, HistorySavedActionsEnum.PageLayout))
                    {
                        pane.Continuous = false;
                        pane.PageLayout = PageLayoutEnum.Facing;
                    }
                    break;

                case FenleVelActionEnum.PageFacingContinuous:
                    if (this.OnServiceRequest(action))
                        return;

                    using (new FenleVelPane.LayoutSection(PreviewPane, HistorySavedActionsEnum.PageLayout))
                    {
                        pane.Continuous = true;
                        pane.PageLayout = PageLayoutEnum.Facing;
                    }
                    break;

                case FenleVelActionEnum.GoFirst:
                    if (this.OnServiceRequest(action))
                        return;

                    pane.StartPageIdx = 0;
                    break;

                case FenleVelActionEnum.GoPrev:
                    if (this.OnServiceRequest(action))
                        return;

                    // StateUpdate disables this button at index 0, and the next-page button at the
                    // last index.
                    pane.StartPageIdx--;
                    break;

                case FenleVelActionEnum.GoNext:
                    if (this.OnServiceRequest(action))
                        return;

                    pane.StartPageIdx++;
                    break;

                case FenleVelActionEnum.GoLast:
                    if (this.OnServiceRequest(action))
                        return;

                    // int.MaxValue is passed as the target index for the last page.
                    pane.StartPageIdx = int.MaxValue;
                    break;

                case FenleVelActionEnum.ZoomIn:
                    if (this.OnServiceRequest(action))
                        return;

                    pane.DoZoomIn();
                    break;

                case FenleVelActionEnum.ZoomOut:
                    if (this.OnServiceRequest(action))
                        return;

                    pane.DoZoomOut();
                    break;

                case FenleVelActionEnum.HandTool:
                    if (this.OnServiceRequest(action))
                        return;

                    // The hand tool is a toggle: clicking it while active switches the mouse mode
                    // to None.
                    if (pane.MouseMode == MouseModeEnum.Hand)
                        pane.MouseMode = MouseModeEnum.None;
                    else
                        pane.MouseMode = MouseModeEnum.Hand;
                    break;

                case FenleVelActionEnum.SelectTextTool:
                    if (this.OnServiceRequest(action))
                        return;

                    pane.MouseMode = MouseModeEnum.Select;
                    break;

                case FenleVelActionEnum.Find:
                    if (this.OnServiceRequest(action))
                        return;

                    // Find toggles whichever search UI the current style selects.
                    if (this.TextSearchUIStyle == TextSearchUIStyle.ToolBar)
                    {
                        if (_searchBySearchToolbar)
                            this.HideSearchToolBar();
                        else
                            this.ShowSearchToolBar();
                    }
                    else if (this.PreviewTextSearchPanel != null)
                    {
                        this.PreviewTextSearchPanel.DesiredVisible = !this.PreviewTextSearchPanel.DesiredVisible;
                    }
                    break;

                case FenleVelActionEnum.CloseSearch:
                    if (this.OnServiceRequest(action))
                        return;

                    if (_searchBySearchToolbar)
                    {
                        this.HideSearchToolBar();
                    }
                    else if (this.PreviewTextSearchPanel != null && this.PreviewTextSearchPanel.DesiredVisible)
                    {
                        this.PreviewTextSearchPanel.DesiredVisible = false;
                    }
                    break;

                case FenleVelActionEnum.MatchCase:
                    if (this.OnServiceRequest(action))
                        return;

                    // Changing an option drops existing results, so the next step searches again
                    // with the new option.
                    _searchMatchCase = !_searchMatchCase;
                    this.ResetSearch();
                    StateUpdate();
                    break;

                case FenleVelActionEnum.MatchWholeWord:
                    if (this.OnServiceRequest(action))
                        return;

                    _searchMatchWholeWord = !_searchMatchWholeWord;
                    this.ResetSearch();
                    StateUpdate();
                    break;

                case FenleVelActionEnum.SearchNext:
                    if (this.OnServiceRequest(action))
                        return;

                    if (!string.IsNullOrEmpty(_searchText))
                    {
                        this.FindNextSetup();
                        pane.Focus();
                    }
                    break;

                case FenleVelActionEnum.SearchPrevious:
                    if (this.OnServiceRequest(action))
                        return;

                    if (!string.IsNullOrEmpty(_searchText))
                    {
                        this.FindPreviousSetup();
                        pane.Focus();
                    }
                    break;
            }
        }

        private void ToolStripSplitButton_DropDownOpening(object sender, EventArgs e)
        {
            ToolStripSplitButton tssb = sender as ToolStripSplitButton;
            FenleVelActionEnum action = FenleVelAction.ActionFromTag(tssb.Tag as string);

            // Recent-document and history menus are rebuilt on every opening, newest first and at
            // most 10 entries each; old items are cleared even without a pane, leaving an empty
            // menu.
            switch (action)
            {
                case FenleVelActionEnum.FileOpen:
                case FenleVelActionEnum.HistoryPrev:
                case FenleVelActionEnum.HistoryNext:
                    tssb.DropDownItems.Clear();
                    break;
            }

            FenleVelPane pane = this.PreviewPane;
            if (pane == null)
                return;

            switch (action)
            {
                case FenleVelActionEnum.FileOpen:
                    // Recent documents run from the end of VisitedDocuments, and the current
                    // document is checked.
                    for (int i = pane.VisitedDocuments.Count - 1, ndx = 0; i >= 0 && ndx < 10; i--, ndx++)
                    {
                        VisitedDocument vd = pane.VisitedDocuments[i];

                        ToolStripMenuItem item =
                            new ToolStripMenuItem(vd.GetFullDocumentCaption());
                        item.Checked = vd == pane.CurrentVisitedDocument;
                        item.Tag = vd;
                        tssb.DropDownItems.Add(item);
                    }
                    break;

                case FenleVelActionEnum.HistoryPrev:
                    // The back menu lists entries before the current one, nearest first, and the
                    // forward menu those after it. For example, a current index of 12 lists
                    // entries 11 down to 2.
                    for (int i = pane.CurrentHistoryEntryIndex - 1, ndx = 0; i >= 0 && ndx < 10; i--, ndx++)
                    {
                        ViewHistoryItem hi = pane.ViewHistory[i];

                        ToolStripMenuItem item =
                            new ToolStripMenuItem(hi.Caption);
                        item.Tag = hi;
                        tssb.DropDownItems.Add(item);
                    }
                    break;

                case FenleVelActionEnum.HistoryNext:
                    for (int i = pane.CurrentHistoryEntryIndex + 1, ndx = 0; i < pane.ViewHistory.Count && ndx < 10; i++, ndx++)
                    {
                        ViewHistoryItem hi = pane.ViewHistory[i];

                        ToolStripMenuItem item =
                            new ToolStripMenuItem(hi.Caption);
                        item.Tag = hi;
                        tssb.DropDownItems.Add(item);
                    }
                    break;

                case FenleVelActionEnum.ZoomInTool:
                case FenleVelActionEnum.ZoomOutTool:
                    // Items are checked only while a zoom mouse mode is active, and only the item
                    // whose tag equals the button's tag as an object reference; after a selection
                    // the button holds the clicked item's own tag object, so that item matches.
                    MouseModeEnum mode = this.PreviewPane.MouseMode;
                    bool hasZoomMode = mode == MouseModeEnum.Zoom || mode == MouseModeEnum.ZoomOut;
                    foreach (ToolStripMenuItem mi in tssb.DropDown.Items)
                        mi.Checked = hasZoomMode && mi.Tag == tssb.Tag;
                    break;
            }
        }

        private void ToolStripSplitButton_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            FenleVelPane pane = this.PreviewPane;
            // Drop-down choices are ignored without a pane or while it is busy.
            if (pane == null || pane.Busy)
                return;

            ToolStripSplitButton tssb = sender as ToolStripSplitButton;

            VisitedDocument vd;
            ViewHistoryItem hi;
            FenleVelActionEnum act = FenleVelAction.ActionFromTag(tssb.Tag as string);

            switch (act)
            {
                case FenleVelActionEnum.FileOpen:
                    if (this.OnServiceRequest(act))
                        return;

                    tssb.HideDropDown();
                    vd = e.ClickedItem.Tag as VisitedDocument;
                    if (vd != null)
                        pane.CurrentVisitedDocument = vd;
                    break;

                case FenleVelActionEnum.HistoryPrev:
                case FenleVelActionEnum.HistoryNext:
                    if (this.OnServiceRequest(act))
                        return;

                    tssb.HideDropDown();
                    hi = e.ClickedItem.Tag as ViewHistoryItem;
                    if (hi != null)
                        pane.CurrentHistoryEntry = hi;
                    break;

                case FenleVelActionEnum.ZoomInTool:
                case FenleVelActionEnum.ZoomOutTool:
                    if (this.OnServiceRequest(act))
                        return;

                    // Layout of the owner strip is suspended while the button changes its image
                    // and tooltip.
                    tssb.Owner.SuspendLayout();

                    // The button takes over the clicked item's tag, image and tooltip, so its
                    // action switches between zoom in and zoom out; the default click then applies
                    // the new mouse mode at once.
                    tssb.Tag = e.ClickedItem.Tag;
                    tssb.Image = e.ClickedItem.Image;
                    tssb.ToolTipText = e.ClickedItem.ToolTipText;

                    this.ToolStripSplitButton_ButtonDefaultClick(tssb, EventArgs.Empty);

                    tssb.Owner.ResumeLayout(true);

                    break;
            }
        }

        // On left click
        private void ToolStripSplitButton_ButtonDefaultClick(object sender, EventArgs e)
        {
            // Handles the main part of a split button; the action comes from the button's current
            // tag, which a zoom drop-down choice may have changed.
            FenleVelPane pane = this.PreviewPane;
            if (pane == null)
                return;

            ToolStripSplitButton tsb = sender as ToolStripSplitButton;
            FenleVelActionEnum action = FenleVelAction.ActionFromTag(tsb.Tag as string);

            switch (action)
            {
                case FenleVelActionEnum.FileOpen:
                    if (this.OnServiceRequest(action))
                        return;

                    pane.FileOpen();
                    break;

                case FenleVelActionEnum.ZoomInTool:
                    if (this.OnServiceRequest(action))
                        return;

                    pane.MouseMode = MouseModeEnum.Zoom;
                    break;

                case FenleVelActionEnum.ZoomOutTool:
                    if (this.OnServiceRequest(action))
                        return;

                    pane.MouseMode = MouseModeEnum.ZoomOut;
                    break;

                case FenleVelActionEnum.HistoryPrev:
                    if (this.OnServiceRequest(action))
                        return;

                    pane.HistoryBack();
                    break;

                case FenleVelActionEnum.HistoryNext:
                    if (this.OnServiceRequest(action))
                        return;

                    pane.HistoryForward();
                    break;
            }
        }

        // LAYOUT

        private void RebuildZoomInOutMenu(ImageSetEnum imageSet)
        {
            // Updates images in the drop-down of the first zoom in/out split button found, then
            // returns.
            foreach (ToolStripItem tsi in _toolStripItems)
            {
                if (tsi is ToolStripSplitButton)
                {
                    FenleVelActionEnum action = FenleVelAction.ActionFromTag(tsi.Tag as string);
                    if (action == FenleVelActionEnum.ZoomInTool || action == FenleVelActionEnum.ZoomOutTool)
                    {
                        foreach (ToolStripItem item in ((ToolStripSplitButton)tsi).DropDownItems)
                        {
                            FenleVelActionEnum itemAction = FenleVelAction.ActionFromTag(item.Tag as string);
                            if (itemAction == FenleVelActionEnum.ZoomInTool || itemAction == FenleVelActionEnum.ZoomOutTool)
                                item.Image = FenleVelAction.GetImage(imageSet, itemAction);
                        }
                        return;
                    }
                }
            }
        }

        private void UpdateZoomStepsMenu()
        {
            foreach (ToolStripItem tsi in _toolStripItems)
            {
                if ((tsi is ToolStripDropDownButton) && FenleVelAction.ActionFromTag(tsi.Tag as string) == FenleVelActionEnum.ZoomFactor)
                    this.UpdateZoomStepsMenu(tsi as ToolStripDropDownButton);
            }
        }

        /// <summary>
        /// Rebuilds the zoom drop-down: the pane's zoom steps from the last array element to the
        /// first as Custom items formatted with the item format, a separator, then the four fit
        /// modes. For example, steps {0.5, 1, 2} are listed as 2, 1, 0.5. Without a pane the menu
        /// stays empty.
        /// </summary>
        private void UpdateZoomStepsMenu(
            ToolStripDropDownButton ibtn)
        {
            ibtn.DropDownItems.Clear();
            if (this.PreviewPane == null)
                return;

            for (int i = this.PreviewPane.ZoomSteps.Length - 1; i >= 0; i--)
            {
                ToolStripMenuItem item = new ToolStripMenuItem();
                item.Tag = ZoomModeEnum.Custom;
                item.Text = string.Format(s_stringZoomPercentItemFmt, this.PreviewPane.ZoomSteps[i]);
                ibtn.DropDownItems.Add(item);
            }

            ibtn.DropDownItems.Add(new ToolStripSeparator());

            ToolStripMenuItem itemZmActualSize = new ToolStripMenuItem();
            itemZmActualSize.Tag = ZoomModeEnum.ActualSize;
            itemZmActualSize.Text = Strings.ToolsIntegrator.ZoomItemActualSize;
            ibtn.DropDownItems.Add(itemZmActualSize);

            ToolStripMenuItem itemZmPageWidth = new ToolStripMenuItem();
            itemZmPageWidth.Tag = ZoomModeEnum.PageWidth;
            itemZmPageWidth.Text = Strings.ToolsIntegrator.ZoomItemPageWidth;
            ibtn.DropDownItems.Add(itemZmPageWidth);

            ToolStripMenuItem itemZmTextWidth = new ToolStripMenuItem();
            itemZmTextWidth.Tag = ZoomModeEnum.TextWidth;
            itemZmTextWidth.Text = Strings.ToolsIntegrator.ZoomItemTextWidth;
            ibtn.DropDownItems.Add(itemZmTextWidth);

            ToolStripMenuItem itemZmWholePage = new ToolStripMenuItem();
            itemZmWholePage.Tag = ZoomModeEnum.WholePage;
            itemZmWholePage.Text = Strings.ToolsIntegrator.ZoomItemWholePage;
            ibtn.DropDownItems.Add(itemZmWholePage);
        }

        // LOGIC

        private double GetPercentageFromZoomString(string zoomString)
        {
            try
            {
                // Text before the first '%' is parsed and divided by 100, so "125 %" gives 1.25;
                // any failure, including null or empty text, gives 0.
                int ndx = zoomString.IndexOf('%');
                if (ndx >= 0)
                    zoomString = zoomString.Substring(0, ndx);
                return double.Parse(zoomString, _zoomNumberStyles) / 100d;
            }
            catch
            {
                return 0;
            }
        }

        private void SetPreviewPaneZoomFactor(string zoomString)
        {
            if (this.PreviewPane == null)
                return;

            // Text equal to the current zoom text is ignored, so leaving the box unchanged does
            // not set ZoomFactor again; text that fails to parse is passed to the pane as 0.
            if (zoomString == this.ZoomFactorItemText())
                return;

            PreviewPane.ZoomFactor = this.GetPercentageFromZoomString(zoomString);
        }

        private string ZoomFactorItemText()
        {
            // Without a pane the text is empty. SetPreviewPaneZoomFactor
            // returns early in that case anyway.
            if (this.PreviewPane != null)
                return string.Format(s_stringZoomPercentTextFmt, this.PreviewPane.ZoomFactor);
            else
                return string.Empty;
        }

        /// <summary>
        /// Strict comparison with bounds in either order: 1.25 lies between 1.5 and 1.0, but 1.0
        /// does not lie between 1.0 and 1.5.
        /// </summary>
        private static bool IsBetween(double value, double bound1, double bound2)
        {
            double min = Math.Min(bound1, bound2);
            double max = Math.Max(bound1, bound2);
            return (value > min && value < max);
        }

        /// <summary>
        /// Parses a one-based page number and applies it as a zero-based index; a parse failure is
        /// caught and discarded. The box is then rewritten from the pane's index, so text that
        /// fails to parse reverts to the current page number.
        /// </summary>
        private void SetPageNumber(ToolStripTextBox tbox)
        {
            FenleVelPane p = this.PreviewPane;
            if (p != null && tbox != null)
            {
                try
                {
                    int pgNumber = int.Parse(tbox.Text);
                    p.StartPageIdx = pgNumber - 1;
                }
                catch { }
                tbox.Text = (p.StartPageIdx + 1).ToString();
            }
        }

        #endregion

        #region ** obsolete functions

        /// <summary>
        /// Opens document file.
        /// </summary>
        /// <returns>
        /// True if file is successfully opened.
        /// False if no file is selected.
        /// Exception is thrown in case of any errors.
        /// </returns>
        [Obsolete("Use FenleVelPane.FileOpen() instead.")]
        public bool FileOpen()
        {
            // An empty file name is passed on to the pane's FileOpen(string).
            return this.FileOpen(string.Empty);
        }

        /// <summary>
        /// Opens document file.
        /// </summary>
        /// <param name="filename">Path to file.</param>
        /// <returns>
        /// True if file is successfully opened.
        /// False if "Open File" dialog is invoked instead.
        /// Exception is thrown in case of any errors.
        /// </returns>

        [Obsolete("Use FenleVelPane.FileOpen() instead.")]
        public bool FileOpen(string filename)
        {
            if (this.PreviewPane == null)
                return false;

            return this.PreviewPane.FileOpen(filename);
        }

        /// <summary>
        /// Opens File Save dialog, and if user inserts path to file in dialog and clicks Save button, 
        /// the <see cref="FenleVelPane.FileSave(string)"/> method is called.
        /// </summary>
        /// <returns>
        /// True if file is successfully saved.
        /// False is "Save File" dialog is canceled.
        /// Exception is thrown in case of any errors.
        /// </returns>
        [Obsolete("Use FenleVelPane.FileSave() instead.")]
        public bool FileSave()
        {
            if (this.PreviewPane == null)
                return false;

            return this.PreviewPane.FileSave();
        }

        /// <summary>
        /// Opens File Save dialog, and if user inserts path to file in dialog and clicks Save button, 
        /// the specified document is exported by specified export provider to specified destination file.
        /// </summary>
        /// <param name="fileName">Destination file.</param>
        /// <param name="exportProvider">Instance of <see cref="C1.FenleVel.Export.ExportProvider"/> which performs actual export work.</param>
        /// <returns>
        /// True if specified document is successfully saved in specified file.
        /// False if "Save File" dialog is canceled.
        /// Exception is thrown in case of any errors.
        /// </returns>
        [Obsolete("Use FenleVelPane.FileSave() instead.")]
        public bool FileSave(string fileName, C1.FenleVel.Export.ExportProvider exportProvider)
        {
            if (this.PreviewPane == null)
                return false;

            return this.PreviewPane.FileSave(fileName, exportProvider);
        }

        /// <summary>
        /// Prints current document using default printer.
        /// </summary>
        /// <returns>true, if document was successfully sent to printer or if no printing was needed (i.e. "Cancel" was clicked in <see cref="System.Windows.Forms.PrintDialog"/>).
        /// false if printing problem occured.</returns>
        public bool Print()
        {
            // A null printer name selects the default printer.
            return this.Print(null);
        }

        /// <summary>
        /// Prints current document using specified printer.
        /// </summary>
        /// <param name="printerName">Printer name or <b>null</b> to use default printer.</param>
        /// <returns>true, if document was successfully sent to printer or if no printing was needed (i.e. "Cancel" was clicked in <see cref="System.Windows.Forms.PrintDialog"/>).
        /// false if printing problem occured.</returns>
        public bool Print(string printerName)
        {
            // Returns false without a pane, while it is busy, or when it has no document.
            if (this.PreviewPane == null || this.PreviewPane.Busy || this.PreviewPane.Document == null)
                return false;
            
            // Selected thumbnails become one-based page numbers, so index 0 becomes page 1; with
            // no thumbnail view or no selection the array passed on is empty.
            List<int> pagesToPrint = new List<int>();
            if (this.PreviewThumbnailView != null)
            {
                foreach (int ndx in this.PreviewThumbnailView.SelectedIndices)
                    pagesToPrint.Add(ndx + 1);
            }

            return this.PreviewPane.Print(printerName, pagesToPrint.ToArray());
        }


        #endregion
    }
}
