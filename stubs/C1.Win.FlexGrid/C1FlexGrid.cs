// Stand-in for the grid library's grid control (C1.Win.FlexGrid.C1FlexGridBase, C1FlexGrid): a plain
// grid on a WinForms Control that binds a list (DataTable, IList, BindingSource) or holds unbound
// data, groups rows into outline nodes, sorts, searches, and raises the events parts 001, 010, 011
// and 012 hook. This file holds the data side; C1FlexGrid.View.cs paints it and handles input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using C1.Win.FlexGrid.ColumnPicker;
using C1.Win.FlexGrid.Util.BaseControls;

namespace C1.Win.FlexGrid
{
    public class C1FlexGrid : C1FlexGridBase, ISupportInitialize
    {
        /// <summary>Mono lacks the per-DPI metrics of System.Windows.Forms.SystemInformation; code of grids
        /// derived from this one finds this class first: the metric scaled from its 96-DPI value.</summary>
        protected static class SystemInformation
        {
            public static int GetHorizontalScrollBarHeightForDpi(int dpi) =>
                dpi <= 0 ? System.Windows.Forms.SystemInformation.HorizontalScrollBarHeight
                : (int)Math.Round(System.Windows.Forms.SystemInformation.HorizontalScrollBarHeight * dpi / 96.0);
        }

        void ISupportInitialize.BeginInit() => BeginUpdate();
        void ISupportInitialize.EndInit() => EndUpdate();

        /// <summary>The expression editor collection (009) that extends this grid, if any.</summary>
        public object ExpressionEditorCollection { get; private set; }

        /// <summary>Called by the expression editor collection's extender property when it is set for
        /// this grid (009 calls it by name); keeps the collection.</summary>
        protected virtual void OnExpressionEditorCollectionChanged(object collection)
        {
            ExpressionEditorCollection = collection;
        }
    }

    public partial class C1FlexGridBase : Control, IFlexDataGrid, INotifyPropertyChanged
    {
        readonly RowCollection _rows;
        readonly ColumnCollection _cols;
        object _dataSource;
        string _dataMember = string.Empty;
        IList _list;
        IBindingList _bindingList;
        IList<GroupDescription> _groups;
        bool _hideGroupedColumns;
        bool _hadNodes;
        Column _sortCol;
        string _searchText;
        bool _searchHighlight, _searchFilter;
        IconsStyle _iconsStyle;
        IColumnPickerView _columnPickerView;

        public C1FlexGridBase()
        {
            _rows = new RowCollection(this);
            _cols = new ColumnCollection(this);
            Styles = new CellStyleCollection(this);
            Tree = new GridTree(this);
            ThemeScrollBars = new ThemeScrollBarsInfo(this);
            // A new grid here starts with one fixed row and one fixed column and no data cells,
            // unlike the grid library, whose new grid has 50 rows and 10 columns with one of each
            // fixed.
            _rows.Count = 1;
            _rows.Fixed = 1;
            _cols.Count = 1;
            _cols.Fixed = 1;
            InitView();
        }

        #region events

        public event BeforeMouseDownEventHandler BeforeMouseDown;
        /// <summary>Raised when a dragged column header is dropped, before the column moves; Cancel keeps it in place.</summary>
        public event DragRowColEventHandler BeforeDragColumn;
        /// <summary>Raised while a column header is dragged over position Position; Cancel refuses that position.</summary>
        public event DragRowColEventHandler DraggingColumn;
        public event EventHandler AfterGroupUpdate;
        public event OwnerDrawCellEventHandler OwnerDrawCell;
        public event EventHandler<ColumnContextMenuOpeningEventArgs> ColumnContextMenuOpening;
        public event SortColEventHandler BeforeSort;
        public event SortColEventHandler AfterSort;
        public event RangeEventHandler AfterSelChange;
        public event EventHandler DataBindingComplete;
        public event EventHandler<GridErrorEventArgs> GridError;
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region properties

        public RowCollection Rows => _rows;
        public ColumnCollection Cols => _cols;
        public CellStyleCollection Styles { get; }
        public GridTree Tree { get; }
        public ThemeScrollBarsInfo ThemeScrollBars { get; }
        public ColumnPickerInfo ColumnPickerInfo { get; } = new ColumnPickerInfo();

        public AllowDraggingEnum AllowDragging { get; set; } = AllowDraggingEnum.Columns;
        public AllowSortingEnum AllowSorting { get; set; } = AllowSortingEnum.SingleColumn;
        public AllowMergingEnum AllowMerging { get; set; }
        public AllowMergingEnum AllowMergingFixed
        {
            get => _allowMergingFixed;
            set { _allowMergingFixed = value; Invalidate(); }
        }
        AllowMergingEnum _allowMergingFixed;

        public DrawModeEnum DrawMode
        {
            get => _drawMode;
            set { _drawMode = value; Invalidate(); }
        }
        DrawModeEnum _drawMode;

        public HoverMode HoverMode { get; set; }
        public SelectionModeEnum SelectionMode
        {
            get => _selectionMode;
            set { _selectionMode = value; Invalidate(); }
        }
        SelectionModeEnum _selectionMode;

        public BorderStyleEnum BorderStyle
        {
            get => _borderStyle;
            set { _borderStyle = value; Invalidate(); }
        }
        BorderStyleEnum _borderStyle = BorderStyleEnum.FixedSingle;

        public ScrollFlags ScrollOptions
        {
            get => _scrollOptions;
            set { _scrollOptions = value; OnLayoutChanged(); }
        }
        ScrollFlags _scrollOptions;

        /// <summary>Stretches the last visible column to the right edge of the grid.</summary>
        public bool ExtendLastCol
        {
            get => _extendLastCol;
            set { _extendLastCol = value; OnLayoutChanged(); }
        }
        bool _extendLastCol;

        // This grid has no cell editor, new-row template or delete key: the settings are kept only.
        public bool AllowEditing { get; set; } = true;
        public bool AllowAddNew { get; set; }
        public bool AllowDelete { get; set; }
        public AllowPinning AllowPinning { get; set; }
        public EditFlags EditOptions { get; set; }

        public IconsStyle IconsStyle
        {
            get => _iconsStyle;
            set
            {
                if (_iconsStyle != value)
                {
                    _iconsStyle = value;
                    OnPropertyChanged("IconsStyle");
                }
            }
        }

        /// <summary>Makes the control shown under a row whose DetailsVisible is set.</summary>
        public Func<C1FlexGrid, int, IC1FlexGridRowDetail> RowDetailProvider { get; set; }

        /// <summary>Column count and fixed column count, as the first two numbers of "count,fixed,...".</summary>
        public string ColumnInfo
        {
            // ColumnInfo has only a setter in this stub, unlike the library's property, which can
            // also be read. Only the column count and the fixed column count are taken from the
            // string, and any per-column settings after them are ignored. A string with fewer than
            // two numbers, or whose first two parts do not parse, leaves the columns as they were.
            set
            {
                string[] parts = (value ?? string.Empty).Split(',');
                if (parts.Length >= 2 && int.TryParse(parts[0], out int count) && int.TryParse(parts[1], out int fixedCount))
                {
                    Cols.Count = count;
                    Cols.Fixed = fixedCount;
                }
            }
        }

        public object this[int row, int col]
        {
            get => GetData(row, col);
            set => SetData(row, col, value);
        }

        #endregion

        #region binding

        /// <summary>Makes one column per field (when AutoGenerateColumns) and one row per item of the bound list.</summary>
        public object DataSource
        {
            get => _dataSource;
            set
            {
                if (!ReferenceEquals(_dataSource, value))
                {
                    _dataSource = value;
                    Bind();
                }
            }
        }

        public string DataMember
        {
            get => _dataMember;
            set
            {
                value = value ?? string.Empty;
                if (_dataMember != value)
                {
                    _dataMember = value;
                    Bind();
                }
            }
        }

        public bool AutoGenerateColumns { get; set; } = true;

        internal bool IsBound => _list != null;

        protected virtual void OnDataSourceChanged(EventArgs e)
        {
        }

        protected virtual void OnDataBindingComplete(EventArgs e)
        {
            DataBindingComplete?.Invoke(this, e);
        }

        void Bind()
        {
            if (_bindingList != null)
                _bindingList.ListChanged -= OnListChanged;
            _list = null;
            _bindingList = null;
            if (_dataSource != null)
            {
                _list = ListBindingHelper.GetList(_dataSource, _dataMember) as IList;
                _bindingList = _list as IBindingList;
                if (_bindingList != null)
                    _bindingList.ListChanged += OnListChanged;
            }
            BindColumns();
            LoadRows();
            OnDataSourceChanged(EventArgs.Empty);
            OnDataBindingComplete(EventArgs.Empty);
        }

        void BindColumns()
        {
            PropertyDescriptorCollection props = null;
            if (_list is ITypedList typed)
                props = typed.GetItemProperties(null);
            else if (_list != null)
            {
                // Item type from the list's typed indexer (List<T>, T[]), else from its first item.
                Type itemType = _list.GetType().GetProperty("Item", new[] { typeof(int) })?.PropertyType;
                if ((itemType == null || itemType == typeof(object)) && _list.Count > 0 && _list[0] != null)
                    itemType = _list[0].GetType();
                if (itemType != null && itemType != typeof(object))
                    props = TypeDescriptor.GetProperties(itemType);
            }
            if (AutoGenerateColumns)
            {
                _cols._list.RemoveRange(_cols.Fixed, _cols.Count - _cols.Fixed);
                if (props != null)
                {
                    foreach (PropertyDescriptor prop in props)
                    {
                        var col = new Column(this) { Name = prop.Name, Caption = prop.DisplayName, DataType = prop.PropertyType };
                        col._prop = prop;
                        _cols._list.Add(col);
                    }
                }
                _cols.Changed();
            }
            else
            {
                foreach (Column col in _cols)
                {
                    col._prop = col.Index < _cols.Fixed || props == null || col.Name == null ? null : props.Find(col.Name, true);
                    if (col._prop != null && col.DataType == null)
                        col.DataType = col._prop.PropertyType;
                }
            }
        }

        void LoadRows()
        {
            for (int i = _rows.Fixed; i < _rows.Count; i++)
                SetDetailsVisible(_rows[i], false);
            _rows._list.RemoveRange(_rows.Fixed, _rows.Count - _rows.Fixed);
            if (_list != null)
            {
                for (int i = 0; i < _list.Count; i++)
                    _rows._list.Add(new Row(this) { _item = _list[i], _dataIndex = i, _order = i });
            }
            _row = -1;
            Regroup();
        }

        void OnListChanged(object sender, ListChangedEventArgs e)
        {
            switch (e.ListChangedType)
            {
                case ListChangedType.ItemChanged:
                    Invalidate();
                    break;
                case ListChangedType.PropertyDescriptorAdded:
                case ListChangedType.PropertyDescriptorDeleted:
                case ListChangedType.PropertyDescriptorChanged:
                    Bind();
                    break;
                default:
                    LoadRows();
                    break;
            }
        }

        #endregion

        #region data

        public object GetData(int row, int col)
        {
            if (row < 0 || row >= _rows.Count || col < 0 || col >= _cols.Count)
                return null;
            Row r = _rows[row];
            Column c = _cols[col];
            if (r._values.TryGetValue(c, out object value))
                return value;
            if (r._item != null && c._prop != null)
                return c._prop.GetValue(r._item);
            if (row == 0 && _rows.Fixed > 0)
                return c.Caption;
            return null;
        }

        /// <summary>Stores a value in a cell; on a bound data row it is written to the item's field.</summary>
        public bool SetData(int row, int col, object value)
        {
            if (row < 0 || row >= _rows.Count || col < 0 || col >= _cols.Count)
                return false;
            Row r = _rows[row];
            Column c = _cols[col];
            if (r._item != null && c._prop != null && !r.IsNode)
            {
                Type type = Nullable.GetUnderlyingType(c._prop.PropertyType) ?? c._prop.PropertyType;
                if (value is string s && type != typeof(string) && type != typeof(object))
                    value = s.Length == 0 ? null : TypeDescriptor.GetConverter(type).ConvertFromString(s);
                c._prop.SetValue(r._item, value ?? (r._item is System.Data.DataRowView ? DBNull.Value : null));
            }
            else
            {
                r._values[c] = value;
            }
            Invalidate();
            return true;
        }

        internal string GetDataDisplay(int row, int col)
        {
            object value = GetData(row, col);
            return value == null || value == DBNull.Value ? string.Empty : value.ToString();
        }

        /// <summary>Inserts an unbound row at index row, filling its cells from column col on.</summary>
        public Row AddItem(object[] items, int row, int col)
        {
            var r = new Row(this);
            for (int i = 0; items != null && i < items.Length && col + i < _cols.Count; i++)
                r._values[_cols[col + i]] = items[i];
            row = Math.Max(0, Math.Min(row, _rows.Count));
            _rows.Insert(row, r);
            RenumberOrder();
            return r;
        }

        public void RemoveItem(int row)
        {
            _rows.RemoveRange(row, 1);
            RenumberOrder();
        }

        void RenumberOrder()
        {
            if (_list == null)
                for (int i = 0; i < _rows.Count; i++)
                    _rows[i]._order = i;
        }

        public bool IsCellFixed(int row, int col) => row < _rows.Fixed || col < _cols.Fixed;

        public CellRange GetCellRange(int r1, int c1, int r2, int c2) => new CellRange(this, r1, c1, r2, c2);

        public CellStyle GetCellStyleDisplay(int row, int col)
        {
            return StyleFor(row, col);
        }

        /// <summary>Raises GridError; an error no handler marked handled is shown to the user.</summary>
        public void RaiseGridError(GridErrorEventArgs e)
        {
            GridError?.Invoke(this, e);
            if (!e.Handled)
                MessageBox.Show(this, e.Exception.Message, Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>Sets the view the column-picker button (the top-left header cell) opens.</summary>
        public void SetColumnPickerView(IColumnPickerView view)
        {
            _columnPickerView = view;
            HookColumnPickerButton();
        }

        string IFlexDataGrid.GetFieldNameByPos(int row, int col)
        {
            return col >= 0 && col < _cols.Count ? _cols[col].Name : null;
        }

        string IFlexDataGrid.GetFieldCaption(string propertyName)
        {
            return _cols[propertyName]?.Caption ?? propertyName;
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        #region grouping, sorting, searching

        /// <summary>Groups the data rows by these columns into node rows (null or empty: no groups).</summary>
        public IList<GroupDescription> GroupDescriptions
        {
            get => _groups;
            set
            {
                _groups = value;
                Regroup();
            }
        }

        public bool HideGroupedColumns
        {
            get => _hideGroupedColumns;
            set
            {
                _hideGroupedColumns = value;
                Regroup();
            }
        }

        /// <summary>Sorts the data rows by one column (None restores the list order).</summary>
        public void Sort(SortFlags order, int col)
        {
            if (col < 0 || col >= _cols.Count)
                return;
            foreach (Column c in _cols)
                c._sort = SortFlags.None;
            _cols[col]._sort = order;
            _sortCol = order == SortFlags.None ? null : _cols[col];
            Regroup();
        }

        protected virtual void OnAfterSort(SortColEventArgs e)
        {
            AfterSort?.Invoke(this, e);
        }

        /// <summary>Sorts as a click on the header of col does, raising BeforeSort and AfterSort.</summary>
        void SortByClick(int col)
        {
            if (AllowSorting == AllowSortingEnum.None || !_cols[col].AllowSorting)
                return;
            var order = _cols[col].Sort == SortFlags.Ascending ? SortFlags.Descending : SortFlags.Ascending;
            var e = new SortColEventArgs(col, order);
            BeforeSort?.Invoke(this, e);
            if (e.Cancel)
                return;
            Sort(order, col);
            OnAfterSort(e);
        }

        /// <summary>Puts the data rows in order (list order, then groups, then the sort column) and inserts node rows.</summary>
        void Regroup()
        {
            var data = new List<Row>();
            for (int i = _rows.Fixed; i < _rows.Count; i++)
                if (!_rows[i].IsNode)
                    data.Add(_rows[i]);

            var keys = new List<(Column col, bool desc, bool group)>();
            foreach (GroupDescription gd in _groups ?? new GroupDescription[0])
            {
                Column col = gd == null ? null : _cols[gd.PropertyName];
                if (col != null)
                    keys.Add((col, gd.SortDirection == ListSortDirection.Descending, gd.Group));
            }
            if (_sortCol != null && _sortCol._sort != SortFlags.None)
                keys.Add((_sortCol, _sortCol._sort == SortFlags.Descending, false));

            IOrderedEnumerable<Row> ordered = data.OrderBy(r => 0);
            foreach (var key in keys)
            {
                Column col = key.col;
                ordered = key.desc ? ordered.ThenByDescending(r => GetValue(r, col), ValueComparer.Instance)
                    : ordered.ThenBy(r => GetValue(r, col), ValueComparer.Instance);
            }
            List<Row> sorted = ordered.ThenBy(r => r._order).ToList();

            List<Column> groupCols = keys.Where(k => k.group).Select(k => k.col).Distinct().ToList();
            var result = new List<Row>(_rows._list.Take(_rows.Fixed));
            var open = new Node[groupCols.Count];
            object[] previous = null;
            foreach (Row row in sorted)
            {
                object[] current = groupCols.Select(c => GetValue(row, c)).ToArray();
                int level = 0;
                while (previous != null && level < current.Length && ValueComparer.Instance.Compare(previous[level], current[level]) == 0)
                    level++;
                for (; level < current.Length; level++)
                {
                    var nodeRow = new Row(this);
                    nodeRow._node = new Node(nodeRow, level, groupCols[level], current[level]);
                    nodeRow._values[groupCols[level]] = current[level];
                    result.Add(nodeRow);
                    open[level] = nodeRow._node;
                }
                foreach (Node node in open)
                    node._count++;
                result.Add(row);
                previous = current;
            }

            _rows._list.Clear();
            _rows._list.AddRange(result);
            foreach (Column col in _cols)
                col._groupHidden = _hideGroupedColumns && groupCols.Contains(col);
            _rows.Changed();
            ApplySearchState();
            OnTreeChanged();

            bool hasNodes = groupCols.Count > 0 && sorted.Count > 0;
            if (hasNodes || _hadNodes || (_groups != null && _groups.Count > 0))
                AfterGroupUpdate?.Invoke(this, EventArgs.Empty);
            _hadNodes = hasNodes;
        }

        static object GetValue(Row row, Column col)
        {
            if (row._values.TryGetValue(col, out object value))
                return value;
            return row._item != null && col._prop != null ? col._prop.GetValue(row._item) : null;
        }

        sealed class ValueComparer : IComparer<object>
        {
            internal static readonly ValueComparer Instance = new ValueComparer();

            public int Compare(object a, object b)
            {
                bool aNull = a == null || a == DBNull.Value, bNull = b == null || b == DBNull.Value;
                if (aNull || bNull)
                    return aNull == bNull ? 0 : aNull ? -1 : 1;
                if (a.GetType() == b.GetType() && a is IComparable comparable)
                    return comparable.CompareTo(b);
                return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture);
            }
        }

        /// <summary>Marks cells containing text (highlight) and hides rows without any (filter); empty text clears both.</summary>
        public void ApplySearch(string text, bool highlight, bool filter)
        {
            _searchText = text;
            _searchHighlight = highlight;
            _searchFilter = filter;
            ApplySearchState();
        }

        void ApplySearchState()
        {
            bool active = !string.IsNullOrEmpty(_searchText) && _searchFilter;
            for (int i = _rows.Fixed; i < _rows.Count; i++)
            {
                Row row = _rows[i];
                row._filterHidden = active && !row.IsNode && !RowMatches(i);
            }
            OnLayoutChanged();
        }

        bool RowMatches(int row)
        {
            for (int c = _cols.Fixed; c < _cols.Count; c++)
                if (_cols[c].IsVisible && CellMatches(row, c))
                    return true;
            return false;
        }

        internal bool CellMatches(int row, int col)
        {
            return !string.IsNullOrEmpty(_searchText)
                && GetDataDisplay(row, col).IndexOf(_searchText, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        internal bool SearchHighlight => _searchHighlight && !string.IsNullOrEmpty(_searchText);
        internal string SearchText => _searchText;

        /// <summary>First data row from rowStart on whose cell in col equals item; -1 when none.</summary>
        public int FindRow(object item, int rowStart, int col, bool wrap)
        {
            return Find(rowStart, wrap, row =>
            {
                object value = GetData(row, col);
                return Equals(value, item) || (value != null && item != null && value.ToString() == item.ToString());
            });
        }

        /// <summary>First data row from rowStart on whose text in col (any column if col &lt; 0) starts with or equals text; -1 when none.</summary>
        public int FindRow(string text, int rowStart, int col, bool caseSensitive, bool fullMatch, bool wrap)
        {
            var comparison = caseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;
            Func<int, int, bool> match = (row, c) =>
            {
                string cell = GetDataDisplay(row, c);
                return fullMatch ? string.Equals(cell, text, comparison) : cell.StartsWith(text ?? string.Empty, comparison);
            };
            return Find(rowStart, wrap, row =>
            {
                if (col >= 0)
                    return match(row, col);
                for (int c = 0; c < _cols.Count; c++)
                    if (match(row, c))
                        return true;
                return false;
            });
        }

        int Find(int rowStart, bool wrap, Func<int, bool> match)
        {
            rowStart = Math.Max(rowStart, _rows.Fixed);
            for (int i = rowStart; i < _rows.Count; i++)
                if (!_rows[i].IsNode && match(i))
                    return i;
            for (int i = _rows.Fixed; wrap && i < rowStart && i < _rows.Count; i++)
                if (!_rows[i].IsNode && match(i))
                    return i;
            return -1;
        }

        #endregion

        #region selection

        int _row = -1, _col = -1;

        /// <summary>Cursor row; -1 when nothing is selected.</summary>
        public int Row
        {
            get => _row;
            set => Select(value, _col);
        }

        public int Col
        {
            get => _col;
            set => Select(_row, value);
        }

        /// <summary>The selected cells: the cursor cell, or its whole row when SelectionMode is Row.</summary>
        public CellRange Selection
        {
            get
            {
                if (_row < 0 || _col < 0)
                    return new CellRange(this, -1, -1, -1, -1);
                return _selectionMode == SelectionModeEnum.Row
                    ? new CellRange(this, _row, _cols.Fixed, _row, _cols.Count - 1)
                    : new CellRange(this, _row, _col, _row, _col);
            }
        }

        /// <summary>Moves the cursor to a cell (a negative row clears the selection) and raises AfterSelChange.</summary>
        public void Select(int row, int col)
        {
            if (row >= _rows.Count)
                row = _rows.Count - 1;
            if (row >= 0 && row < _rows.Fixed)
                row = -1;
            col = Math.Min(Math.Max(col, _cols.Fixed), _cols.Count - 1);
            if (row < 0)
                col = -1;
            if (row == _row && col == _col)
                return;
            CellRange old = Selection;
            _row = row;
            _col = col;
            if (row >= 0)
                ShowCell(row, col);
            Invalidate();
            OnAfterSelChange(new RangeEventArgs(old, Selection));
        }

        protected virtual void OnAfterSelChange(RangeEventArgs e)
        {
            AfterSelChange?.Invoke(this, e);
        }

        #endregion

        #region update batching

        int _updateCount;

        public void BeginUpdate()
        {
            _updateCount++;
        }

        public void EndUpdate()
        {
            if (_updateCount > 0 && --_updateCount == 0)
                OnLayoutChanged();
        }

        #endregion
    }
}
