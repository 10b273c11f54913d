/*
 * Links a C1FlexGrid and its group panel for two drag gestures: dragging a grid column header onto
 * the panel adds a group for that field, and dragging a group item either moves it within the
 * panel or, when released over the grid, removes it. draggedFieldName is the shared state: a left
 * press on a header or on a group sets it, the move handlers show or hide the drop marker while it
 * is set, and each release clears it. The constructor subscribes to both controls' events and
 * Dispose removes the same handlers, so the controller stays attached until Dispose is called.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using C1.Win.FlexGrid;

internal class GroupDragController : IDisposable
{
    #region Fields

    /// <summary>
    /// Snapshot of the panel's groups taken at the header press and passed to AddGroup on the drop.
    /// </summary>
    private IList<GroupDescription> groupingState;
    private C1FlexGrid grid;
    private string draggedFieldName = null;
    private C1FlexGridGroupPanel groupPanel;

    #endregion

    #region Properties

    internal string DraggedFieldName
    {
        get { return draggedFieldName; }
        set { draggedFieldName = value; }
    }

    #endregion

    #region Internal Methods

    /// <summary>
    /// Lets other code end a group drag as if the panel had raised GroupReleased.
    /// </summary>
    internal void HandleDragEnd(object sender, GroupMouseEventArgs e)
    {
        OnFlexGridPanelMouseUp(sender, e);
    }

    #endregion

    public GroupDragController(C1FlexGrid flexGrid, C1FlexGridGroupPanel groupPanel)
    {
        grid = flexGrid;
        this.groupPanel = groupPanel;
        Initialize(grid, this.groupPanel);
    }

    public void Dispose()
    {
        Unload(grid, this.groupPanel);
    }

    #region MouseMove, MouseDown Events

    private void OnFlexGridBeforeMouseDown(object sender, BeforeMouseDownEventArgs e)
    {
        if (e.Button == MouseButtons.Left)
        {
            C1FlexGrid grid = sender as C1FlexGrid;
            if (grid != null)
            {
                if ((e.Button & MouseButtons.Left) == 0)
                    return;

                // Only a press on a header cell in the fixed rows and outside the fixed columns
                // starts a drag.
                HitTestInfo hti = grid.HitTest(e.X, e.Y);
                if (hti.Type != HitTestTypeEnum.ColumnHeader)
                    return;

                if (hti.Row >= grid.Rows.Fixed)
                    return;

                ColumnCollection cols = grid.Cols;
                if (hti.Column < cols.Fixed)
                    return;

                // A null field name ends the handler without taking a group snapshot.
                draggedFieldName = ((IFlexDataGrid)grid).GetFieldNameByPos(hti.Row, hti.Column);
                if (draggedFieldName == null)
                    return;

                groupingState = groupPanel.GetGroups();
            }
        }
    }

    private void OnFlexGridBeforeDragColumn(object sender, DragRowColEventArgs e)
    {
        // Cancels the grid's own column move while a field is dragged over the panel, so the drop
        // groups the column instead of reordering it; DraggingColumn does the same during the
        // drag.
        if (sender is C1FlexGrid && MouseInsideGroupPanel() && !string.IsNullOrEmpty(draggedFieldName))
        {
            e.Cancel = true;
        }
    }

    private void OnFlexGridDraggingColumn(object sender, DragRowColEventArgs e)
    {
        if (sender is C1FlexGrid && MouseInsideGroupPanel() && !string.IsNullOrEmpty(draggedFieldName))
        {
            e.Cancel = true;
        }
    }

    private void OnFlexGridMouseMove(object sender, MouseEventArgs e)
    {
        if (sender is C1FlexGrid && !string.IsNullOrEmpty(draggedFieldName))
        {
            // Groups are re-read on every move so CanAddGroups sees the current state.
            var state = groupPanel.GetGroups();
            // The drop marker is shown only while the pointer is over the panel and more groups
            // can be added.
            if (MouseInsideGroupPanel() && groupPanel.CanAddGroups(state))
            {
                groupPanel.SetDropMarkerVisible(true);
                return;
            }
            else
            {
                groupPanel.SetDropMarkerVisible(false);
            }
        }
    }

    private void OnFlexGridMouseUp(object sender, MouseEventArgs e)
    {
        if (sender is C1FlexGrid && MouseInsideGroupPanel())
        {
            // The new group goes where it is dropped: at the index the panel finds under the
            // pointer, which is the end only past the last group.
            groupPanel.AddGroup(draggedFieldName, groupPanel.GetDropIndex(), groupingState);
        }

        // Marker and field name are reset on every grid mouse-up, wherever the button is released.
        groupPanel.SetDropMarkerVisible(false);
        draggedFieldName = null;

    }

    private void OnFlexGridPanelMouseDown(object sender, GroupMouseEventArgs e)
    {
        // Reads the live button state through Control.MouseButtons instead of the event arguments.
        if (Control.MouseButtons == MouseButtons.Left)
        {
            draggedFieldName = e.GridColumnName;
        }
    }

    private void OnFlexGridPanelMouseMove(object sender, GroupMouseEventArgs e)
    {
        if (sender is C1FlexGridGroupPanel && !string.IsNullOrEmpty(draggedFieldName))
        {
            // Over the grid the marker is hidden, since a drop there removes the group rather than
            // placing it.
            if (CursorInFlexGrid())
            {
                groupPanel.SetDropMarkerVisible(false);
                return;
            }
            groupPanel.SetDropMarkerVisible(true);
        }

    }

    private void OnFlexGridPanelMouseUp(object sender, GroupMouseEventArgs e)
    {
        if (grid != null)
        {
            // Dropped outside the grid, the group moves to the index the panel finds under the
            // pointer (the end only past the last group); dropped over the grid, it is removed.
            if (!CursorInFlexGrid())
                groupPanel.SetGroupSortOrder(draggedFieldName, groupPanel.GetDropIndex());
            else
                groupPanel.RemoveGroup(draggedFieldName);
        }

        groupPanel.SetDropMarkerVisible(false);
        draggedFieldName = null;
    }

    #endregion

    #region Initialize Method

    private void Initialize(C1FlexGrid flexGrid, C1FlexGridGroupPanel groupPanel)
    {
        // Handlers are attached only for the controls that are non-null.
        if (flexGrid != null)
        {
            flexGrid.BeforeDragColumn += new DragRowColEventHandler(OnFlexGridBeforeDragColumn);
            flexGrid.DraggingColumn += new DragRowColEventHandler(OnFlexGridDraggingColumn);

            flexGrid.BeforeMouseDown += new BeforeMouseDownEventHandler(OnFlexGridBeforeMouseDown);
            flexGrid.MouseMove += new MouseEventHandler(OnFlexGridMouseMove);
            flexGrid.MouseUp += new MouseEventHandler(OnFlexGridMouseUp);
        }

        if (groupPanel != null)
        {
            groupPanel.GroupPressed += new GroupMouseEventHandler(OnFlexGridPanelMouseDown);
            groupPanel.GroupDragged += new GroupMouseEventHandler(OnFlexGridPanelMouseMove);
            groupPanel.GroupReleased += new GroupMouseEventHandler(OnFlexGridPanelMouseUp);
        }
    }

    #endregion

    #region Cleanup Method

    private void Unload(C1FlexGrid flexGrid, C1FlexGridGroupPanel groupPanel)
    {
        // Removing with new delegate instances works because delegates to the same method on the
        // same object compare equal.
        if (flexGrid != null)
        {
            flexGrid.BeforeMouseDown -= new BeforeMouseDownEventHandler(OnFlexGridBeforeMouseDown);
            flexGrid.BeforeDragColumn -= new DragRowColEventHandler(OnFlexGridBeforeDragColumn);
            flexGrid.DraggingColumn -= new DragRowColEventHandler(OnFlexGridDraggingColumn);
            flexGrid.MouseMove -= new MouseEventHandler(OnFlexGridMouseMove);
            flexGrid.MouseUp -= new MouseEventHandler(OnFlexGridMouseUp);
        }

        if (groupPanel != null)
        {
            groupPanel.GroupPressed -= new GroupMouseEventHandler(OnFlexGridPanelMouseDown);
            groupPanel.GroupDragged -= new GroupMouseEventHandler(OnFlexGridPanelMouseMove);
            groupPanel.GroupReleased -= new GroupMouseEventHandler(OnFlexGridPanelMouseUp);
        }
    }

    #endregion

    private bool MouseInsideGroupPanel()
    {
        // Bounds is relative to the panel's parent, so it is mapped to screen coordinates to match
        // Control.MousePosition; a hidden or disabled panel never counts as under the pointer. The
        // panel must have a parent.
        Point cursor = Control.MousePosition;

        var groupPanelRec = groupPanel.Parent.RectangleToScreen(groupPanel.Bounds);

        return groupPanel.Visible && groupPanel.Enabled
                && groupPanelRec.Contains(cursor);
    }

    private bool CursorInFlexGrid()
    {
        // Same test for the grid, which also needs a parent.
        Point cursor = Control.MousePosition;

        var flexGridRec = this.grid.Parent.RectangleToScreen(this.grid.Bounds);

        return this.grid.Visible && this.grid.Enabled
                && flexGridRec.Contains(cursor);
    }
}
