/*
 * Holds the state behind a group panel attached to a C1FlexGrid. It edits the grid's grouping by
 * copying GroupDescriptions into a new list, changing it and assigning it back. Setting Grid moves
 * the AfterGroupUpdate and PropertyChanged subscriptions from the old grid to the new one. After
 * each group update the model compares the grid's groups with its last snapshot, raises
 * GroupsChanged when they differ, and sets how many tree levels the grid shows. Other methods
 * insert, move and remove groups within MaxGroupLevels, and collapse or expand node rows inside
 * BeginUpdate/EndUpdate.
 */
using C1.Win.FlexGrid;
using C1.Win.Localization;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

internal class GroupPanelModel : INotifyPropertyChanged, IDisposable
{
    /// <summary>
    /// Backs ShowGroupTree; GridAfterGroupUpdate reads it to choose how many tree levels to show.
    /// </summary>
    private bool _autoUpdateVisibility = true;
    private C1FlexGrid _grid;
    private bool _hideGroupedColumns;
    /// <summary>
    /// Negative means no limit, both in CanAddGroup and in ApplyMaxGroups.
    /// </summary>
    private int _maxGroups = -1;
    private bool _showGroupPanel = true;
    private string _text;
    /// <summary>
    /// Holds the groups seen at the last AfterGroupUpdate, so GroupsChanged fires only when the
    /// list differs from them.
    /// </summary>
    private IList<GroupDescription> _oldColl;


    public GroupPanelModel()
    {
        // The panel text comes from the localization string manager, with the English sentence
        // passed as the fallback value.
        _text = StringsManager.GetString(typeof(GroupPanelRuntimeStrings), "GroupPanelText", "Drag a column here to group by that column.", GroupPanelRuntimeStrings.UICulture);
    }

    public bool ShowGroupTree
    {
        get { return _autoUpdateVisibility; }
        set
        {
            // Only stores the flag; the grid's tree is not updated until the next
            // AfterGroupUpdate.
            if (_autoUpdateVisibility != value)
            {
                _autoUpdateVisibility = value;
            }
        }
    }

    public C1FlexGrid Grid
    {
        get
        {
            return _grid;
        }
        set
        {
            // Routed through ChangingGrid so that event subscriptions move from the old grid to
            // the new one.
            ChangingGrid(value);
        }
    }

    public bool HideGroupedColumns
    {
        get
        {
            return _hideGroupedColumns;
        }
        set
        {
            if (_hideGroupedColumns != value)
            {
                _hideGroupedColumns = value;
                // The value is pushed only to a grid attached now; SetGrid does not apply it to a
                // grid assigned later.
                if (_grid != null)
                {
                    _grid.HideGroupedColumns = _hideGroupedColumns;
                }
            }
        }
    }

    public int MaxGroupLevels
    {
        get
        {
            return _maxGroups;
        }
        set
        {
            if (_maxGroups != value)
            {
                _maxGroups = value;
                // A lower limit trims the grid's grouping at once; a higher one changes nothing
                // until groups are added.
                ApplyMaxGroups();
            }
        }
    }

    public bool ShowGroupPanel
    {
        get
        {
            return _showGroupPanel;
        }
        set
        {
            if (_showGroupPanel != value)
            {
                _showGroupPanel = value;
                OnPropertyChanged(nameof(ShowGroupPanel));
            }
        }
    }

    public string Text
    {
        get
        {
            return _text;
        }
        set
        {
            if (_text != value)
            {
                _text = value;
                OnPropertyChanged("Text");
            }
        }
    }

    public IconsStyle GridIconsStyle
    {
        get
        {
            if (_grid != null)
            {
                return _grid.IconsStyle;
            }
            return IconsStyle.Default;
        }
    }

    public event GroupsChangedEventHandler GroupsChanged;

    public event PropertyChangedEventHandler PropertyChanged;

    public void Dispose()
    {
        // Only unsubscribes from the grid's events; _grid keeps its reference.
        DisposeGrid(_grid);
    }

    /// <summary>
    /// Works on a copy of GroupDescriptions. An index at or past the end leaves the copy as it was,
    /// though it is still assigned back, and an emptied list becomes null. For example, [A,B] with
    /// index 1 gives the grid [A], while [A] with index 0 gives it null.
    /// </summary>
    public void RemoveGroupAt(int groupIndex)
    {
        if (_grid != null)
        {
            IList<GroupDescription> oldColl = null;
            if (_grid.GroupDescriptions != null)
            {
                oldColl = new List<GroupDescription>(_grid.GroupDescriptions);
                if (oldColl.Count > groupIndex)
                {
                    oldColl.RemoveAt(groupIndex);
                }
                if (oldColl.Count == 0)
                {
                    oldColl = null;
                }
            }
            _grid.GroupDescriptions = oldColl;
        }
    }

    internal void InsertGroup(string propertyName, int newIndex, IList<GroupDescription> coll)
    {
        if (!string.IsNullOrEmpty(propertyName))
        {
            IList<GroupDescription> newColl = GetGroupDescriptions();
            // When the caller's list is one entry shorter than the grid's, the grid's last entry
            // is dropped first. For example, a 2-item coll against 3 grid entries removes the
            // third before the limit check.
            if (coll.Count == newColl.Count - 1)
            {
                newColl.RemoveAt(newColl.Count - 1);
            }
            // Nothing is inserted once the group limit is reached.
            if (CanAddGroup(newColl))
            {
                int index = FindGroupIndex(propertyName);
                // The index comes from the grid's own list, hence the bound check against the
                // possibly shortened copy. A matching sort entry (Group false) is removed so the
                // property can be re-added as a group. A matching group entry keeps index
                // non-negative, so nothing is inserted.
                if ((0 <= index && index < newColl.Count) && (false == newColl[index].Group))
                {
                    // sort item
                    newColl.RemoveAt(index);
                    index = -1;
                }
                if (index < 0)
                {
                    // New groups are ascending with Group set to true. newIndex must lie between 0
                    // and the list's Count, or List.Insert throws.
                    newColl.Insert(newIndex, new GroupDescription(propertyName, ListSortDirection.Ascending, true));
                    _grid.GroupDescriptions = newColl;
                }
            }
        }
    }

    /// <summary>
    /// Counts only entries with Group true, so sort entries do not use up the limit. For example, a
    /// limit of 2 with [A group, B sort] gives a count of 1 and returns true.
    /// </summary>
    internal bool CanAddGroup(IList<GroupDescription> coll)
    {
        int count = 0;
        foreach (GroupDescription description in coll)
        {
            if (description.Group)
            {
                count++;
            }
        }
        return ((_maxGroups < 0) || (count < _maxGroups));
    }

    /// <summary>
    /// Collapses only nodes exactly at level and leaves all others as they are. For example, with
    /// level 1 and nodes at levels 0, 1 and 2, only the level-1 nodes collapse. The scan starts at
    /// rows.Fixed, so fixed rows are skipped.
    /// </summary>
    internal void CollapseToLevel(int level)
    {
        RowCollection rows = _grid?.Rows;
        if (rows is null)
            return;

        _grid.BeginUpdate();
        for (int i = rows.Fixed; i < rows.Count; i++)
        {
            Row row = rows[i];
            if (row is null)
                continue;

            if (row.IsNode)
            {
                int nodeLevel = row.Node.Level;
                if (nodeLevel >= 0)
                {
                    if (nodeLevel <= level)
                    {
                        if (nodeLevel == level)
                        {
                            row.Node.Collapsed = true;
                        }
                    }
                }
            }
        }
        _grid.EndUpdate();
    }

    /// <summary>
    /// Expands every node at level or shallower; for example, level 1 expands levels 0 and 1 and
    /// leaves level 2 unchanged.
    /// </summary>
    internal void ExpandToLevel(int level)
    {
        RowCollection rows = _grid?.Rows;
        if (rows is null)
            return;
        _grid.BeginUpdate();
        for (int i = rows.Fixed; i < rows.Count; i++)
        {
            Row row = rows[i];
            if (row is null)
                continue;

            if (row.IsNode)
            {
                int nodeLevel = row.Node.Level;
                if (nodeLevel >= 0)
                {
                    if (nodeLevel <= level)
                    {
                        row.Node.Collapsed = false;
                    }
                }
            }
        }
        _grid.EndUpdate();
    }

    /// <summary>
    /// Linear search by PropertyName over the grid's list. Returns the first match, or -1 when
    /// there is no grid, no list or no match.
    /// </summary>
    internal int FindGroupIndex(string propertyName)
    {
        if (_grid?.GroupDescriptions != null)
        {
            for (int i = 0; i < _grid.GroupDescriptions.Count; i++)
            {
                if (_grid.GroupDescriptions[i].PropertyName == propertyName)
                    return i;
            }
        }
        return -1;
    }

    internal void ExpandAll()
    {
        SetCollapsedAll(false);
    }

    internal void CollapseAll()
    {        
        SetCollapsedAll(true);
    }

    /// <summary>
    /// Returns a new List every time, empty when the grid has none, so callers can change it and
    /// assign it back; _grid must be non-null.
    /// </summary>
    internal IList<GroupDescription> GetGroupDescriptions()
    {
        if (_grid.GroupDescriptions != null)
        {
            return new List<GroupDescription>(_grid.GroupDescriptions);
        }
        return new List<GroupDescription>();
    }

    /// <summary>
    /// newIndex is a slot in the list before removal, so moving forward inserts at newIndex - 1.
    /// For example, [A,B,C] moving A to 3 gives [B,C,A], and moving C to 0 gives [C,A,B]. The
    /// property must be present, since index is used without a check.
    /// </summary>
    internal void MoveGroup(string propertyName, int newIndex)
    {
        if (!string.IsNullOrEmpty(propertyName))
        {
            int index = FindGroupIndex(propertyName);
            if (index != newIndex)
            {
                IList<GroupDescription> newColl = GetGroupDescriptions();
                GroupDescription item = newColl[index];
                newColl.RemoveAt(index);
                if (index < newIndex)
                {
                    newColl.Insert(newIndex - 1, item);
                }
                else
                {
                    newColl.Insert(newIndex, item);
                }
                _grid.GroupDescriptions = newColl;
            }
        }
    }

    /// <summary>
    /// Names not found in the grid's list are ignored.
    /// </summary>
    internal void RemoveGroup(string propertyName)
    {
        if ((propertyName != null) && (propertyName != string.Empty))
        {
            int index = FindGroupIndex(propertyName);
            if (-1 < index)
            {
                IList<GroupDescription> newColl = GetGroupDescriptions();
                newColl.RemoveAt(index);
                _grid.GroupDescriptions = newColl;
            }
        }
    }

    private void GridAfterGroupUpdate(object sender, EventArgs e)
    {
        C1FlexGrid fGrid = sender as C1FlexGrid;
        if (fGrid != null)
        {
            // GetGroupDescriptions never returns null, so after the first call only the last
            // clause of the test can match. The first call always raises GroupsChanged because
            // _oldColl starts null.
            IList<GroupDescription> groupDescriptionsCollection = this.GetGroupDescriptions();
            if (((_oldColl == null) && (groupDescriptionsCollection != null)) ||
                ((_oldColl != null) && (groupDescriptionsCollection == null)) ||
                ((_oldColl != null) && (groupDescriptionsCollection != null) && (!AreGroupsEqual(_oldColl, groupDescriptionsCollection))))
            {
                GroupsChangedEventArgs e2 = new GroupsChangedEventArgs(groupDescriptionsCollection);
                this.OnGroupUpdated(e2);
            }
            if (ShowGroupTree)
            {
                if (groupDescriptionsCollection != null)
                {
                    // One tree level is shown per description, sort entries included; for example,
                    // two descriptions call Show(2).
                    fGrid.Tree.Show(groupDescriptionsCollection.Count);
                }
            }
            else
                fGrid.Tree.Show(0);
            // A copy is kept, so changes to the list handed out in the event arguments do not
            // affect the next comparison.
            _oldColl = new List<GroupDescription>(groupDescriptionsCollection);
        }
    }

    /// <summary>
    /// Compares item by item with !=, which is reference equality unless GroupDescription overloads
    /// that operator. Both lists must be non-null.
    /// </summary>
    internal static bool AreGroupsEqual(IList<GroupDescription> coll1, IList<GroupDescription> coll2)
    {
        if (coll1.Count != coll2.Count)
        {
            return false;
        }
        for (int i = 0; i < coll1.Count; i++)
        {
            if (coll1[i] != coll2[i])
                return false;
        }
        return true;
    }

    private void GridPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        // Events from any grid other than the attached one are ignored. IconsStyle is raised again
        // as GridIconsStyle.
        if (sender as C1FlexGrid == _grid)
        {
            if (args.PropertyName == "IconsStyle")
            {
                this.OnPropertyChanged(nameof(GridIconsStyle));
            }
        }
    }

    private void DisposeGrid(C1FlexGrid grid)
    {
        if (grid != null)
        {
            // Removing a new delegate instance works because delegates compare equal by target and
            // method.
            grid.AfterGroupUpdate -= new EventHandler(this.GridAfterGroupUpdate);
            grid.PropertyChanged -= new PropertyChangedEventHandler(this.GridPropertyChanged);
        }
    }

    private void OnGroupUpdated(GroupsChangedEventArgs arg)
    {
        if (GroupsChanged != null)
        {
            GroupsChanged(this, arg);
        }
    }

    private void OnPropertyChanged(string propertyName)
    {
        this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
    }

    private void OnPropertyChanged(PropertyChangedEventArgs arg)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, arg);
        }
    }

    private void ChangingGrid(C1FlexGrid newGrid)
    {
        if (_grid != newGrid)
        {
            this.DisposeGrid(_grid);
            // The icons style is read before and after the switch, and GridIconsStyle is raised only if it
            // changed. With no grid it counts as IconsStyle.Default.
            IconsStyle iconsStyle = this.GridIconsStyle;
            _grid = newGrid;
            this.SetGrid(_grid);
            if (this.GridIconsStyle != iconsStyle)
            {
                this.OnPropertyChanged(nameof(GridIconsStyle));
            }
        }
    }

    private void ApplyMaxGroups()
    {
        if (_grid != null)
        {
            IList<GroupDescription> newColl = GetGroupDescriptions();
            // Trims only when a limit is set and exceeded, counting every entry including sort
            // ones. Entries go from the end, so the earliest levels stay; for example, a limit of
            // 1 with [A,B,C] leaves [A].
            if (((null != newColl) &&  (-1 < _maxGroups)) && (_maxGroups < newColl.Count))
            {
                while (_maxGroups < newColl.Count)
                {
                    newColl.RemoveAt(newColl.Count - 1);
                }
                _grid.GroupDescriptions = newColl;
            }
        }
    }

    /// <summary>
    /// Applies one Collapsed value to every node row with a non-negative level, starting after the
    /// fixed rows.
    /// </summary>
    private void SetCollapsedAll(bool value)
    {
        RowCollection rows = _grid?.Rows;
        if (rows is null)
            return;

        _grid.BeginUpdate();
        for (int i = rows.Fixed; i < rows.Count; i++)
        {
            Row row = rows[i];
            if (row is null)
                continue;
            if (row.IsNode)
            {
                if (row.Node.Level >= 0)
                {
                    row.Node.Collapsed = value;
                }
            }
        }
        _grid.EndUpdate();
    }

    /// <summary>
    /// These subscriptions are removed in DisposeGrid, which ChangingGrid calls on the previous
    /// grid.
    /// </summary>
    private void SetGrid(C1FlexGrid grid)
    {
        if (grid != null)
        {
            grid.AfterGroupUpdate += new EventHandler(this.GridAfterGroupUpdate);
            grid.PropertyChanged += new PropertyChangedEventHandler(this.GridPropertyChanged);
        }
    }

}
