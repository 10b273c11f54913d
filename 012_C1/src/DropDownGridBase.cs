/*
 * Adapts the flex grid to the drop-down view, sorting and unbound-item contracts that the combo
 * uses. Callers work with item indices that exclude fixed rows and fixed columns, and the ToGrid
 * and ToItem helpers convert between these and grid indices. A DisplayColumn collection is
 * mirrored into the grid columns through its change events, and columns the grid generates during
 * binding are copied back into that collection. SelectionChanged is raised for each grid selection
 * change, except while DataSource or DataMember is being assigned. In that case it is raised at
 * most once afterwards, if the index moved. Clicking an item cell or pressing Enter closes the
 * owner's drop-down.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Forms;

using C1.Win.FlexGrid;
using C1.Win.Input.MultiColumnCombo;

internal abstract class DropDownGridBase : C1FlexGrid, IDropDownView, ISupportSorting, ISupportUnboundMode
{
    /// <summary>
    /// These are the Win32 index for reading the window style and the horizontal scroll bar style
    /// bit, used by HorizontalScrollBarIsVisible.
    /// </summary>
    private const int GWL_STYLE = -16;
    private const int WS_HSCROLL = 0x00100000;

    private IMultiColumnComboControl _owner;
    private DisplayColumnCollection _columnsInternal;
    /// <summary>
    /// Set while CreateColumnsFromGrid refills Columns, so the collection handler does not insert
    /// grid columns that already exist.
    /// </summary>
    private bool _updatingColumnInternal;
    /// <summary>
    /// True only while DataSource or DataMember is being assigned; OnAfterSelChange raises
    /// SelectionChanged only when it is false.
    /// </summary>
    private bool _allowsEvents;
    private bool _rowTracking = true;

    public DropDownGridBase(IMultiColumnComboControl owner)
    {
        _owner = owner;

        AllowEditing = false;
        AllowAddNew = false;
        AllowDelete = false;
        AllowDragging = AllowDraggingEnum.None;
        AllowPinning = AllowPinning.None;
        BorderStyle = C1.Win.FlexGrid.Util.BaseControls.BorderStyleEnum.None;
        ScrollOptions = C1.Win.FlexGrid.ScrollFlags.AlwaysVisible;
        SelectionMode = SelectionModeEnum.Row;

        Styles.Focus.MergeWith(Styles.Highlight);

        // The grid starts with a single hidden row and column; EnsureGridSize later fixes them and
        // makes them visible as the header.
        Cols.Count = 1;
        Cols[0].Visible = false;
        Rows.Count = 1;
        Rows[0].Visible = false;

        if (RowTracking)
        {
            HoverMode = HoverMode.Row;
        }
    }

    /// <summary>
    /// With one fixed row, item 2 maps to grid row 3.
    /// </summary>
    protected int ToGridRow(int rowIndex)
    {
        return Rows.Fixed + rowIndex;
    }

    protected int ToGridColumn(int columnIndex)
    {
        return Cols.Fixed + columnIndex;
    }

    protected int ToItemRow(int rowIndex)
    {
        // Anything at or before the last fixed row collapses to -1. With one fixed row, the header
        // row 0 gives -1, and a not-found grid result of -1 also stays -1.
        return Math.Max(rowIndex - Rows.Fixed, -1);
    }

    protected int ToItemColumn(int columnIndex)
    {
        return Math.Max(columnIndex - Cols.Fixed, -1);
    }

    /// <summary>
    /// Guarantees at least one fixed row and one fixed column, shows them, and grows the columns to
    /// hold dataColCount data columns; it never shrinks the grid. For example, with Cols.Count 1
    /// and Cols.Fixed 1, a dataColCount of 3 gives a Count of 4.
    /// </summary>
    protected void EnsureGridSize(int dataColCount = 0)
    {
        if (Rows.Count == 0)
        {
            Rows.Count = 1;
        }

        if (Rows.Fixed == 0)
        {
            Rows.Fixed = 1;
        }

        if (Rows.Fixed >= 1)
        {
            // This reveals the header row that the constructor hid.
            Rows[0].Visible = true;
        }

        if (Cols.Count == 0)
        {
            Cols.Count = 1;
        }

        if (Cols.Fixed == 0)
        {
            Cols.Fixed = 1;
        }

        if (Cols.Count - Cols.Fixed < dataColCount)
        {
            Cols.Count = Cols.Fixed + dataColCount;
        }

        if (Cols.Fixed >= 1)
        {
            Cols[0].Visible = true;
        }
    }

    protected override void OnMouseClick(MouseEventArgs e)
    {
        // The base runs first, so the grid has already handled the click, for example by toggling
        // a group row, before the hit test is used here.
        base.OnMouseClick(e);

        HitTestInfo hi = HitTest(e.Location);
        // Only clicks on item cells select and close the list; clicks on group rows (the grid
        // collapses or expands them), headers or scroll bars leave it open.
        if ((hi.Type == HitTestTypeEnum.Cell || hi.Type == HitTestTypeEnum.Data) && !Rows[hi.Row].IsNode)
        {
            // The row is selected before DroppedDown is cleared, so the clicked item is already
            // selected when the list closes.
            Select(hi.Row, hi.Column);

            _owner.DroppedDown = false;
        }
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);

        switch (e.KeyCode)
        {
            case Keys.Enter:
                _owner.DroppedDown = false;
                break;

            case Keys.Down:
                // With nothing selected, Down selects item 0; the SelectedIndex setter steps over
                // a leading group row.
                if (SelectedIndex == -1)
                {
                    SelectedIndex = 0;
                }
                break;
        }
    }

    #region Sorting

    bool ISupportSorting.AllowSorting
    {
        get
        {
            // Multi-column sorting on the grid reads as false here.
            return AllowSorting == AllowSortingEnum.SingleColumn;
        }
        set
        {
            if (value)
            {
                AllowSorting = AllowSortingEnum.SingleColumn;
            }
            else
            {
                AllowSorting = AllowSortingEnum.None;
            }
        }
    }

    public event EventHandler Sorted;

    protected virtual void OnSorted(EventArgs e)
    {
        Sorted?.Invoke(this, e);
    }

    public void Sort(int column, SortDirection sortDirection)
    {
        Sort(column, sortDirection, false);
    }

    public void Sort(string column, SortDirection sortDirection)
    {
        // Cols.IndexOf already returns a grid column index, so the flag skips the item-to-grid
        // conversion that the integer overload needs.
        Sort(Cols.IndexOf(column), sortDirection, true);
    }

    private void Sort(int column, SortDirection sortDirection, bool useColumnIndex)
    {
        int col = useColumnIndex ? column : ToGridColumn(column);
        // The previous sort flag is read before sorting, so Sorted is raised here only when the
        // direction actually changes.
        SortFlags prevSorting = Cols[col].Sort;

        bool changed = false;
        switch (sortDirection)
        {
            case SortDirection.Ascending:
                Sort(SortFlags.Ascending, col);
                changed = SortFlags.Ascending != prevSorting;
                break;
            case SortDirection.Descending:
                Sort(SortFlags.Descending, col);
                changed = SortFlags.Descending != prevSorting;
                break;
            case SortDirection.None:
                Sort(SortFlags.None, col);
                changed = prevSorting != SortFlags.None;
                break;
        }

        if (changed)
        {
            OnSorted(EventArgs.Empty);
        }
    }

    protected override void OnAfterSort(SortColEventArgs e)
    {
        base.OnAfterSort(e);
        // This also raises Sorted after each sort that the grid reports through OnAfterSort.
        OnSorted(EventArgs.Empty);
    }

    #endregion

    #region Columns

    public DisplayColumnCollection Columns
    {
        get
        {
            return _columnsInternal;
        }
        set
        {
            // Assigning the same collection does nothing, which avoids a needless rebuild.
            if (ReferenceEquals(_columnsInternal, value))
            {
                return;
            }

            // Unsubscribe collection events
            if (_columnsInternal != null)
            {
                _columnsInternal.CollectionChanged -= DropDownViewColumnsCollectionChanged;
                _columnsInternal.ColumnChanged -= DropDownViewColumnChanged;
            }

            _columnsInternal = value;
            // The grid columns are rebuilt while no handler is attached, so the rebuild cannot
            // feed back through the collection events; a null collection leaves only the fixed
            // column.
            SyncColumns();

            // Subscribe collection events
            if (_columnsInternal != null)
            {
                _columnsInternal.CollectionChanged += DropDownViewColumnsCollectionChanged;
                _columnsInternal.ColumnChanged += DropDownViewColumnChanged;
            }
        }
    }

    #endregion

    #region IDropDownView members

    object IDropDownView.DataSource
    {
        get
        {
            return base.DataSource;
        }
        set
        {
            // The index is remembered so that one SelectionChanged is raised after rebinding
            // instead of one per grid change. For example, if item 3 was selected and the new
            // source leaves nothing selected, the index goes from 3 to -1 and one event fires.
            int indexBefore = SelectedIndex;
            _allowsEvents = true;
            base.DataSource = value;
            _allowsEvents = false;

            if (indexBefore != SelectedIndex)
            {
                RaiseSelectionChanged(EventArgs.Empty);
            }
        }
    }

    string IDropDownView.DataMember
    {
        get
        {
            return base.DataMember;
        }
        set
        {
            int indexBefore = SelectedIndex;
            _allowsEvents = true;
            base.DataMember = value;
            _allowsEvents = false;

            if (indexBefore != SelectedIndex)
            {
                RaiseSelectionChanged(EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Gets the index of the selected item.
    /// </summary>
    public int SelectedIndex
    {
        get
        {
            if (Selection.IsValid)
            {
                // The top row of the selection is converted to an item index, so a selection on
                // the header row reads as -1.
                return ToItemRow(Selection.TopRow);
            }

            return -1;
        }

        set
        {
            if (value == SelectedIndex)
            {
                return;
            }
            
            if (value >= 0)
            {
                int underlyingRowIndex = ToGridRow(value);
                // Group rows are stepped over in the direction of the change; past the first item
                // the selection is cleared.
                int step = value < SelectedIndex ? -1 : 1;
                // For example, with one fixed row, a group at item 0 and nothing selected, setting
                // 0 starts at grid row 1, steps forward past the group, and selects grid row 2,
                // which is item 1.
                while (underlyingRowIndex >= Rows.Fixed && underlyingRowIndex < Rows.Count && Rows[underlyingRowIndex].IsNode)
                {
                    underlyingRowIndex += step;
                }
                // If stepping ran past the last row, nothing is selected and the current selection
                // stays; if it stepped into the fixed rows, the selection is cleared.
                if (Rows.Count > underlyingRowIndex)
                {
                    Select(underlyingRowIndex < Rows.Fixed ? -1 : underlyingRowIndex, 0);
                }
            }
            else
            {
                Select(-1, 0);
            }
        }
    }

    public bool HasSelection
    {
        get
        {
            return Selection.IsValid;
        }
    }

    public int ItemsCount
    {
        get 
        { 
            // The count includes group rows; for example, 11 rows with 1 fixed gives 10.
            return ToItemRow(Rows.Count); 
        }
    }

    public bool ShowColumnHeaders
    {
        get
        {
            if (Rows.Fixed > 0)
            {
                // The headers count as shown only when every fixed row is visible; with no fixed
                // rows the result is false.
                return Rows.Cast<Row>().Take(Rows.Fixed).All(r => r.Visible);
            }

            return false;
        }
        set
        {
            for (int i = 0; i < Rows.Fixed; i++)
            {
                Rows[i].Visible = value;
            }
        }
    }

    public int HeaderHeight
    {
        get
        {
            if (Rows.Fixed <= 0)
            {
                return -1;
            }

            // Only row 0 is read, while the setter writes every fixed row, so a differing height
            // on a later fixed row is not reported.
            return Rows[0].Height;
        }
        set
        {
            for (int i = 0; i < Rows.Fixed; i++)
            {
                Rows[i].Height = value;
            }
        }
    }

    public int DefaultColumnWidth
    {
        get 
        { 
            return Cols.DefaultSize; 
        }
        set
        {
            Cols.DefaultSize = value;
        }
    }

    public bool ExtendLastColumn
    {
        get
        {
            return ExtendLastCol;
        }
        set
        {
            ExtendLastCol = value;
        }
    }

    public int ItemHeight
    {
        get
        {
            return Rows.DefaultSize;
        }
        set
        {
            Rows.DefaultSize = value;
        }
    }

    /// <summary>
    /// Occurs when the selection has changed.
    /// </summary>
    public event EventHandler SelectionChanged;

    protected void RaiseSelectionChanged(EventArgs e)
    {
        SelectionChanged?.Invoke(this, e);
    }

    #endregion

    protected override void OnAfterSelChange(RangeEventArgs e)
    {
        base.OnAfterSelChange(e);

        if (!_allowsEvents)
        {
            RaiseSelectionChanged(EventArgs.Empty);
        }
    }

    /// <summary>
    /// Gets the visible index of the columns with the specified name in the view.
    /// </summary>
    /// <param name="columnName">Name of the column to get index of.</param>
    /// <returns>The index of the column with specified name in the view. Returns -1 if specified name is not found.</returns>
    public int GetColumnIndex(string columnName)
    {
        // An unknown name gives -1 from IndexOf, which clamps to -1, and so does a name that
        // matches a fixed column.
        return ToItemColumn(Cols.IndexOf(columnName));
    }

    public void ApplyStyle(C1.Win.Themes.BaseStyle style)
    {
        // The style must be a MultiColumnComboStyles; Invalidate repaints the grid with the new
        // cell styles.
        CellStyleCollectionExtensions.ApplyDropDownViewStyles(Styles, (MultiColumnComboStyles)style);
        Invalidate();
    }

    public void ScrollToCell(int column, int row)
    {
        ShowCell(ToGridRow(row), ToGridColumn(column));
    }

    /// <summary>
    /// Finds the item in the specified column and selects its row if it was found.
    /// </summary>
    /// <param name="item">Item to be found.</param>
    /// <param name="column">Column in which to find 'item'.</param>
    public void Select(object item, string column)
    {
        int col = Cols.IndexOf(column);
        // The search starts after the fixed rows, so a header cell never matches; when nothing is
        // found, the selection is cleared.
        int index = FindRow(item, Rows.Fixed, col, true);
        if (index != -1)
        {
            Select(index, 0);
        }
        else
        {
            Select(-1, -1);
        }
    }

    public Control GetControl()
    {
        return this;
    }

    public object GetValue(int innerRowIndex, int innerColIndex)
    {
        // Negative indices return null; indices at or above the upper bounds are passed on to
        // GetData unchecked.
        if (innerColIndex >= 0 && innerRowIndex >= 0)
        {
            return GetData(ToGridRow(innerRowIndex), ToGridColumn(innerColIndex));
        }
        else
        {
            return null;
        }
    }

    public int FindString(
        string text, 
        int row = 0, 
        int col = -1, 
        bool match = false, 
        bool matchCase = false, 
        bool searchDown = false)
    {
        // A negative start row is treated as item 0, and a not-found result of -1 comes back as -1
        // through ToItemRow.
        int underlyingRow = (row < 0) ? ToGridRow(0) : ToGridRow(row);
        return ToItemRow(FindRow(text, underlyingRow, ToGridColumn(col), match, matchCase, searchDown));
    }

    public int GetHeight(int rowsCount)
    {
        // For example, 8 rows at 20 pixels with a border width of 1 give 160 + 2 = 162. One fixed
        // header of 20 adds 20, and no horizontal scroll bar adds 0, for a total of 182.
        int bounds =  Rows.DefaultSizeDisplay * rowsCount + Styles.Normal.Border.Width * 2;
        int sbHeight = HorizontalScrollBarIsVisible ? HorizontalScrollBarHeight : 0;
        int hdHeight = HeaderHeight * Rows.Fixed;
        // A negative row 0 height falls back to the default row size for each fixed row; with no
        // fixed rows, the product is already 0.
        if (hdHeight < 0 && Rows.Fixed > 0)
        {
            hdHeight = Rows.Fixed * Rows.DefaultSizeDisplay;
        }

        return bounds + hdHeight + sbHeight;
    }

    public int GetWidth()
    {
        int bounds = Styles.Normal.Border.Width * 2;
        int total = Cols.Count;
        // The right edge of the last grid column is used as the content width. For example, with a
        // Right of 250, a border of 1 and a 17-pixel scroll bar, the result is 269.
        int width = total > 0 ? Cols[total - 1].Right : 0;
        int sbWidth = VerticalScrollBarIsVisible ? VerticalScrollBarWidth : 0;
        
        return bounds + width + sbWidth;
    }

    private int HorizontalScrollBarHeight
    {
        get
        {
            if (ThemeScrollBars.Use)
            {
                return ThemeScrollBars.HorizontalScrollBarHeight;
            }
            // Without themed scroll bars, the system height is read for this control's DPI, so the
            // value scales with the monitor.
            return SystemInformation.GetHorizontalScrollBarHeightForDpi(DeviceDpi);
        }
    }

    private bool HorizontalScrollBarIsVisible
    {
        get
        {
            if (ThemeScrollBars.Use)
            {
                return ThemeScrollBars.HorizontalScrollBarIsVisible;
            }
            // Before the window handle exists, the bar is reported as not visible; afterwards the
            // WS_HSCROLL bit of the live window style decides.
            return IsHandleCreated && (C1.Util.Win.Win32.GetWindowLong(Handle, GWL_STYLE) & WS_HSCROLL) != 0;
        }
    }

    #region Columns Generation

    protected override void OnDataSourceChanged(EventArgs e)
    {
        base.OnDataSourceChanged(e);

        // The fixed header row and column are restored and shown after every data source change.
        EnsureGridSize();
    }

    protected override void OnDataBindingComplete(EventArgs e)
    {
        base.OnDataBindingComplete(e);

        if (AutoGenerateColumns)
        {
            CreateColumnsFromGrid();
        }
    }

    private void CreateColumnsFromGrid()
    {
        // Without a collection the grid keeps its generated columns, with nothing to copy them
        // into.
        if (Columns == null)
        {
            return;
        }

        // While the flag is set, the Clear and Add calls below do not reach the grid through the
        // collection handler.
        _updatingColumnInternal = true;

        Columns.Clear();
        for (int i = Cols.Fixed; i < Cols.Count; i++)
        {
            DisplayColumn column = new DisplayColumn();
            // Each data column after the fixed ones becomes one DisplayColumn, in grid order, so
            // item column i matches grid column Fixed + i.
            column.LoadFromColumn(Cols[i]);

            Columns.Add(column);
        }

        _updatingColumnInternal = false;
    }

    private void SyncColumns()
    {
        // Drops every data column before recreating one per display column, so none of the old
        // ones stay on; without a collection only the fixed column is left.
        Cols.Count = Cols.Fixed;
        if (Columns == null)
        {
            return;
        }

        // For example, 3 display columns and 1 fixed column give a Count of 4, and display column
        // 0 is applied to grid column 1.
        Cols.Count = Columns.Count + Cols.Fixed;
        for (int ci = 0; ci < Columns.Count; ci++)
        {
            int index = ToGridColumn(ci);
            ColumnExtensions.ApplyDisplayColumn(Cols[index], Columns[ci]);
        }
    }

    private void DropDownViewColumnsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (_updatingColumnInternal)
        {
            return;
        }

        int index;
        // Only the starting index of each change is used, converted to a grid index, so one grid
        // column is inserted, moved, removed or reapplied per event; Reset rebuilds every column.
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                index = ToGridColumn(e.NewStartingIndex);
                Cols.Insert(index);
                ColumnExtensions.ApplyDisplayColumn(Cols[index], Columns[e.NewStartingIndex]);
                break;
            case NotifyCollectionChangedAction.Move:
                int col1 = ToGridColumn(e.NewStartingIndex);
                int col2 = ToGridColumn(e.OldStartingIndex);
                Cols.Move(col2, col1);
                break;
            case NotifyCollectionChangedAction.Remove:
                int col = ToGridColumn(e.OldStartingIndex);
                Cols.Remove(col);
                break;
            case NotifyCollectionChangedAction.Replace:
                index = ToGridColumn(e.NewStartingIndex);
                ColumnExtensions.ApplyDisplayColumn(Cols[index], Columns[e.NewStartingIndex]);
                break;
            case NotifyCollectionChangedAction.Reset:
                SyncColumns();
                break;
        }
    }

    private void DropDownViewColumnChanged(object sender, ColumnChangedEventArgs e)
    {
        // Only the property that changed is copied to the matching grid column, not the whole
        // column definition.
        int index = Columns.IndexOf(e.Column);
        ColumnExtensions.ApplyDisplayColumnProperty(Cols[ToGridColumn(index)], e.Column, e.PropertyName);
    }

    #endregion

    /// <summary>
    /// This is the delimiter that AddItem, InsertItem and AddColumnHeaders use to split their input
    /// strings.
    /// </summary>
    public string AddItemSeparator
    {
        get;
        set;
    }

    public bool RowTracking
    {
        get 
        { 
            return _rowTracking; 
        }
        set
        {
            // HoverMode is touched only when the value actually changes.
            if (_rowTracking != value)
            {
                _rowTracking = value;
                HoverMode = _rowTracking ? HoverMode.Row : HoverMode.None;
            }
        }
    }

    void ISupportUnboundMode.AddItem(string items)
    {
        // StringSplitOptions.None keeps empty fields, so "a||b" split on "|" gives three values,
        // and the middle cell receives an empty string.
        string[] s = items.Split(new[] { AddItemSeparator }, StringSplitOptions.None);
        if (s.Length > 0)
        {
            EnsureGridSize(s.Length);
        }

        object[] o = s;
        // The string array is passed as object[] through array covariance and appended after the
        // last row, starting at the first data column.
        AddItem(o, Rows.Count, ToGridColumn(0));
    }

    public void InsertItem(string items, int index)
    {
        string[] s = items.Split(new[] { AddItemSeparator }, StringSplitOptions.None);
        if (s.Length > 0)
        {
            EnsureGridSize(s.Length);
        }

        object[] o = s;
        // The item index is converted to a grid row, so index 0 inserts before the first item,
        // below the header.
        AddItem(o, ToGridRow(index), ToGridColumn(0));
    }

    public void SetItemData(int rowIndex, int columnIndex, string data)
    {
        SetData(ToGridRow(rowIndex), ToGridColumn(columnIndex), data);
    }

    void ISupportUnboundMode.RemoveItem(int index)
    {
        RemoveItem(ToGridRow(index));
    }

    public void ClearItems()
    {
        int first = ToGridRow(0);
        // Only the rows after the fixed rows are removed; for example, 11 rows with 1 fixed
        // removes 10 and keeps the header.
        Rows.RemoveRange(first, Rows.Count - first);
    }

    public void AddColumnHeaders(string headers)
    {
        string[] h = headers.Split(new[] { AddItemSeparator }, StringSplitOptions.None);
        if (h.Length > 0)
        {
            EnsureGridSize(h.Length);
        }

        // Headers are applied left to right until they run out, so with "A;B" and three data
        // columns, the third keeps its existing caption and name.
        for (int ci = ToGridColumn(0); ci < Cols.Count; ci++)
        {
            int index = ToItemColumn(ci);
            if (h.Length <= index)
            {
                break;
            }

            Cols[ci].Caption = h[index];
            Cols[ci].Name = h[index];
        }
    }

    bool IDropDownView.AutoGenerateColumns
    {
        get
        {
            return AutoGenerateColumns;
        }
        set
        {
            AutoGenerateColumns = value;
        }
    }

    System.Collections.Generic.IList<GroupDescription> IDropDownView.GroupDescriptions
    {
        get
        {
            return GroupDescriptions;
        }
        set
        {
            GroupDescriptions = value;
        }
    }

    event EventHandler IDropDownView.DataBindingComplete
    {
        add
        {
            // Subscriptions go straight to the grid's own event, which also drives
            // OnDataBindingComplete and its column generation.
            DataBindingComplete += value;
        }
        remove
        {
            DataBindingComplete -= value;
        }
    }

    void IDropDownView.ApplySearch(string searchText, bool searchAll, bool matchCase)
    {
        ApplySearch(searchText, searchAll, matchCase);
    }
}
