/*
 * Context menu for the group panel with two sets of three prebuilt items. When it opens, it asks
 * the panel which group is under the pointer: for a hit it shows the expand, collapse and clear
 * items for that group, otherwise the full expand, full collapse and clear-all items for the whole
 * grid. The hit index is kept in index between opening and the click, and each per-group action
 * resets it to -1 afterwards. The Handle methods run the same actions from outside, with
 * PendingGroupIndex used to set the target group first.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using C1.Win.FlexGrid;

internal class GroupPanelContextMenu : ContextMenuStrip
{
    private C1FlexGridGroupPanel groupPanel;
    private ToolStripMenuItem clearItem;
    private ToolStripMenuItem clearAllItem;
    private ToolStripMenuItem collapseItem;
    private ToolStripMenuItem expandItem;
    private ToolStripMenuItem fullCollapseItem;
    private ToolStripMenuItem fullExpandItem;

    /// <summary>
    /// Exposes the target group index; -1 means no group.
    /// </summary>
    internal int PendingGroupIndex { get { return index; } set { index = value; } }

    internal void HandleClearClick(Object sender, EventArgs e)
    {
        ClearArea(sender, e);
    }

    internal void HandleExpandClick(Object sender, EventArgs e)
    {
        ExpandArea(sender, e);
    }

    internal void HandleCollapseClick(Object sender, EventArgs e)
    {
        CollapseArea(sender, e);
    }

    internal void HandleFullCollapseClick(Object sender, EventArgs e)
    {
        CollapseAll(sender, e);
    }

    internal void HandleFullExpandClick(Object sender, EventArgs e)
    {
        ExpandAll(sender, e);
    }

    /// <summary>
    /// -1 when no group is targeted; the per-group actions do nothing for any negative value.
    /// </summary>
    private int index = -1;

    /// <summary>
    /// Initializes a new instance of ContextMenuStrip
    /// </summary>
    public GroupPanelContextMenu(C1FlexGridGroupPanel FGGroupPanel)
    {
        groupPanel = FGGroupPanel;

        this.Opening += new CancelEventHandler(OnContextMenuOpening);

        // Initialize the items
        InitializeComponent();

        // All six items are built once, with icons chosen from the panel's IconsStyle at this
        // point, and the per-group set is shown first.
        ContextMenuItem();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Detaching with new delegates matches the attached ones, since delegates to the same
            // method and object compare equal.
            if (fullExpandItem != null)
                fullExpandItem.Click -= new EventHandler(ExpandAll);

            if (fullCollapseItem != null)
                fullCollapseItem.Click -= new EventHandler(CollapseAll);

            if (clearAllItem != null)
                clearAllItem.Click -= new EventHandler(ClearGrouping);

            if (expandItem != null)
                expandItem.Click -= new EventHandler(ExpandArea);

            if (collapseItem != null)
                collapseItem.Click -= new EventHandler(CollapseArea);
            
            if (clearItem != null)
                clearItem.Click -= new EventHandler(ClearArea);
        }
        
        base.Dispose(disposing);
    }

    void OnContextMenuOpening(object sender, CancelEventArgs e)
    {
        index = groupPanel.GetHitElementIndex();
        // A negative index means no group was hit, so the grid-wide items are shown.
        if (index > -1)
        {
            ContextMenuItem();
            return;
        }
        ContextMenuGroup();
    }

    void ExpandAll(Object sender, EventArgs e)
    {
        C1FlexGrid flexGrid = groupPanel.FlexGrid;
        if (flexGrid != null)
        {
            // The ?. check treats missing GroupDescriptions like an empty list: null > 0 is false,
            // so nothing happens.
            if (flexGrid.GroupDescriptions?.Count > 0)
            {
                groupPanel.ExpandAllGroups();
            }
        }
    }

    void CollapseAll(Object sender, EventArgs e)
    {
        C1FlexGrid flexGrid = groupPanel.FlexGrid;
        if (flexGrid != null)
        {
            if (flexGrid.GroupDescriptions?.Count > 0)
            {
                groupPanel.CollapseAllGroups();
            }
        }
    }

    void ClearGrouping(Object sender, EventArgs e)
    {
        C1FlexGrid flexGrid = groupPanel.FlexGrid;
        // Grouping is cleared by assigning null, and only when some is set.
        if (flexGrid?.GroupDescriptions != null)
            flexGrid.GroupDescriptions = null;
    }

    void ExpandArea(Object sender, EventArgs e)
    {
        // Acts only on a valid index and only when the grid has group descriptions, then always
        // resets index so a later click without a fresh opening does nothing.
        if (index > -1)
        {
            C1FlexGrid flexGrid = groupPanel.FlexGrid;
            if (flexGrid?.GroupDescriptions != null)
                groupPanel.ExpandGroup(index);
        }
        index = -1;
    }
    void CollapseArea(Object sender, EventArgs e)
    {
        if (index > -1)
        { 
            C1FlexGrid flexGrid = groupPanel.FlexGrid;
            if (flexGrid?.GroupDescriptions != null)
                groupPanel.CollapseGroup(index);
        }
        index = -1;
    }

    void ClearArea(Object sender, EventArgs e)
    {
        // Passes the targeted index to the panel's ToggleGroup; unlike expand and collapse, it
        // does not check the grid's group descriptions.
        if (index > -1 && groupPanel != null)
        {
            groupPanel.ToggleGroup(index);
        }
        index = -1;
    }

    void InitializeComponent()
    {
        CreateReportItem();
        this.CreateMenuItems();
    }

    void CreateReportItem()
    {
        // Icon resource names take the form "<IconsStyle name>.<item>.png", found by ImageCache
        // through a case-insensitive suffix match on the manifest resource names.
        string iconPath = System.Enum.GetName(typeof(IconsStyle), groupPanel.IconsStyle) + ".";

        fullExpandItem = new ToolStripMenuItem(GroupPanelRuntimeStrings.Labels.FullExpand);
        fullExpandItem.Image = ImageCache.LoadEmbeddedImage(iconPath + "FullExpand.png");
        fullExpandItem.Click += ExpandAll;

        fullCollapseItem = new ToolStripMenuItem(GroupPanelRuntimeStrings.Labels.FullCollapse);
        fullCollapseItem.Image = ImageCache.LoadEmbeddedImage(iconPath + "FullCollapse.png");
        fullCollapseItem.Click += CollapseAll;

        clearAllItem = new ToolStripMenuItem(GroupPanelRuntimeStrings.Labels.ClearGrouping);
        clearAllItem.Image = ImageCache.LoadEmbeddedImage(iconPath + "ClearGrouping.png");
        clearAllItem.Click += ClearGrouping;

    }

    void CreateMenuItems()
    {
        string iconPath = System.Enum.GetName(typeof(IconsStyle), groupPanel.IconsStyle) + ".";

        expandItem = new ToolStripMenuItem(GroupPanelRuntimeStrings.Labels.Expand);
        expandItem.Image = ImageCache.LoadEmbeddedImage(iconPath + "Expand.png");
        expandItem.Click += ExpandArea;

        collapseItem = new ToolStripMenuItem(GroupPanelRuntimeStrings.Labels.Collapse);
        collapseItem.Image = ImageCache.LoadEmbeddedImage(iconPath + "Collapse.png");
        collapseItem.Click += CollapseArea;

        clearItem = new ToolStripMenuItem(GroupPanelRuntimeStrings.Labels.Clear);
        clearItem.Image = ImageCache.LoadEmbeddedImage(iconPath + "Clear.png");
        clearItem.Click += ClearArea;
    }

    private void ContextMenuItem()
    {
        // Clearing and re-adding swaps which three items show without recreating them.
        this.Items.Clear();
        this.Items.Add(expandItem);
        this.Items.Add(collapseItem);
        this.Items.Add(clearItem);
    }

    private void ContextMenuGroup()
    {
        this.Items.Clear();
        this.Items.Add(fullExpandItem);
        this.Items.Add(fullCollapseItem);
        this.Items.Add(clearAllItem);
    }
}
