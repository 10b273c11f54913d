// Stand-in for the grid library's rows, columns, their collections and the outline tree
// (C1.Win.FlexGrid.Row, Column, RowCollection, ColumnCollection, Node, GridTree).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace C1.Win.FlexGrid
{
    public class Row
    {
        internal readonly C1FlexGridBase _grid;
        internal readonly Dictionary<Column, object> _values = new Dictionary<Column, object>();
        internal object _item;
        internal int _dataIndex = -1;
        internal int _order;
        internal int _index;
        internal Node _node;
        internal bool _treeHidden, _filterHidden;
        internal IC1FlexGridRowDetail _detail;
        bool _visible = true;
        int _height = -1;

        internal Row(C1FlexGridBase grid)
        {
            _grid = grid;
        }

        public bool Visible
        {
            get => _visible;
            set { if (_visible != value) { _visible = value; _grid.OnLayoutChanged(); } }
        }

        /// <summary>Height in pixels; -1 means the collection's DefaultSize.</summary>
        public int Height
        {
            get => _height;
            set { _height = value; _grid.OnLayoutChanged(); }
        }

        internal int HeightDisplay => _height < 0 ? _grid.Rows.DefaultSize : _height;

        /// <summary>Bottom edge of the row (and of its detail area) in unscrolled grid coordinates.</summary>
        public int Bottom => _grid.GetRowTop(_index + 1);

        public bool IsNode => _node != null;
        public Node Node => _node;

        /// <summary>Index of the row's item in the bound list; -1 for fixed, node and unbound rows.</summary>
        public int DataIndex => _dataIndex;

        /// <summary>Shows or hides the detail control that the grid's RowDetailProvider makes for this row.</summary>
        public bool DetailsVisible
        {
            get => _detail != null;
            set => _grid.SetDetailsVisible(this, value);
        }

        internal bool IsShown => _visible && !_treeHidden && !_filterHidden;
    }

    public class Column
    {
        internal readonly C1FlexGridBase _grid;
        internal PropertyDescriptor _prop;
        internal int _index;
        internal bool _groupHidden;
        internal SortFlags _sort;
        string _name, _caption;
        bool _visible = true;
        int _width = -1;

        internal Column(C1FlexGridBase grid)
        {
            _grid = grid;
        }

        public int Index => _index;

        public string Name
        {
            get => _name;
            set { _name = value; _grid.Invalidate(); }
        }

        /// <summary>Header text shown in the first fixed row (the Name when no caption was set).</summary>
        public string Caption
        {
            get => _caption ?? _name ?? string.Empty;
            set { _caption = value; _grid.Invalidate(); }
        }

        public Type DataType { get; set; }

        public bool Visible
        {
            get => _visible;
            set { if (_visible != value) { _visible = value; _grid.OnLayoutChanged(); } }
        }

        /// <summary>True when the column takes room on screen (visible, not hidden by grouping, width above 0).</summary>
        public bool IsVisible => _visible && !_groupHidden && WidthDisplay > 0;

        /// <summary>Width in pixels; -1 means the collection's DefaultSize.</summary>
        public int Width
        {
            get => _width;
            set { _width = value; _grid.OnLayoutChanged(); }
        }

        internal int WidthDisplay => _width < 0 ? _grid.Cols.DefaultSize : _width;

        /// <summary>Right edge of the column in unscrolled grid coordinates.</summary>
        public int Right => _grid.GetColLeft(_index + 1);

        public SortFlags Sort => _sort;
        public bool AllowSorting { get; set; } = true;
        public bool AllowResizing { get; set; } = true;

        public TextAlignEnum TextAlign
        {
            get => _textAlign ?? TextAlignEnum.GeneralCenter;
            set { _textAlign = value; _grid.Invalidate(); }
        }
        internal TextAlignEnum? _textAlign;

        public ImageAlignEnum ImageAlign { get; set; } = ImageAlignEnum.LeftCenter;

        // Kept for callers that copy column settings; this grid has no editor, filter row,
        // aggregates or group expressions that would read them.
        public bool AllowNull { get; set; }
        public AllowFiltering AllowFiltering { get; set; }
        public AggregateEnum Aggregate { get; set; }
        public string GroupExpression { get; set; }

        /// <summary>Value of this column's cell in the given row.</summary>
        public object this[int row]
        {
            get => _grid.GetData(row, _index);
            set => _grid.SetData(row, _index, value);
        }
    }

    /// <summary>A group header row made by GroupDescriptions; collapsing it hides the rows below it.</summary>
    public class Node
    {
        internal readonly Row _row;
        internal readonly int _level;
        internal readonly Column _column;
        internal readonly object _key;
        internal int _count;
        bool _collapsed;

        internal Node(Row row, int level, Column column, object key)
        {
            _row = row; _level = level; _column = column; _key = key;
        }

        public int Level => _level;

        public bool Collapsed
        {
            get => _collapsed;
            set { if (_collapsed != value) { _collapsed = value; _row._grid.OnTreeChanged(); } }
        }
    }

    public class GridTree
    {
        readonly C1FlexGridBase _grid;

        internal GridTree(C1FlexGridBase grid)
        {
            _grid = grid;
        }

        /// <summary>Expands the nodes above the given level and collapses the others (0 collapses all).</summary>
        public void Show(int level)
        {
            foreach (Row row in _grid.Rows)
                if (row.IsNode)
                    row.Node.Collapsed = row.Node.Level >= level;
        }
    }

    public class RowCollection : IEnumerable
    {
        readonly C1FlexGridBase _grid;
        internal readonly List<Row> _list = new List<Row>();
        int _fixed;
        int _defaultSize = 20;

        internal RowCollection(C1FlexGridBase grid)
        {
            _grid = grid;
        }

        public Row this[int index] => _list[index];

        public int Count
        {
            get => _list.Count;
            set
            {
                while (_list.Count < value)
                    _list.Add(new Row(_grid));
                if (_list.Count > value)
                    RemoveRange(Math.Max(0, value), _list.Count - value);
                Changed();
            }
        }

        /// <summary>
        /// Number of header rows at the top. On a bound grid header rows are added or removed above
        /// the data rows; otherwise existing rows become header rows or stop being ones.
        /// </summary>
        public int Fixed
        {
            get => _fixed;
            set
            {
                value = Math.Max(0, value);
                if (_grid.IsBound)
                {
                    while (_fixed < value)
                        _list.Insert(_fixed++, new Row(_grid));
                    while (_fixed > value)
                        _list.RemoveAt(--_fixed);
                }
                else
                {
                    _fixed = value;
                    while (_list.Count < _fixed)
                        _list.Add(new Row(_grid));
                }
                Changed();
            }
        }

        public int DefaultSize
        {
            get => _defaultSize;
            set { _defaultSize = value < 0 ? 20 : value; _grid.OnLayoutChanged(); } // negative: the built-in size
        }

        public int DefaultSizeDisplay => _defaultSize;

        public void RemoveRange(int index, int count)
        {
            for (int i = index; i < index + count && i < _list.Count; i++)
                _grid.SetDetailsVisible(_list[i], false);
            _list.RemoveRange(index, Math.Min(count, _list.Count - index));
            if (_fixed > _list.Count)
                _fixed = _list.Count;
            Changed();
        }

        internal void Insert(int index, Row row)
        {
            _list.Insert(index, row);
            Changed();
        }

        internal void Changed()
        {
            for (int i = 0; i < _list.Count; i++)
                _list[i]._index = i;
            _grid.OnRowsChanged();
        }

        public IEnumerator GetEnumerator() => _list.GetEnumerator();
    }

    public class ColumnCollection : IEnumerable
    {
        readonly C1FlexGridBase _grid;
        internal readonly List<Column> _list = new List<Column>();
        int _fixed;
        int _defaultSize = 100;

        internal ColumnCollection(C1FlexGridBase grid)
        {
            _grid = grid;
        }

        public Column this[int index] => _list[index];

        /// <summary>The column with the given name, or null.</summary>
        public Column this[string name] => _list.Find(c => c.Name == name);

        public int Count
        {
            get => _list.Count;
            set
            {
                while (_list.Count < value)
                    _list.Add(new Column(_grid));
                if (_list.Count > value)
                    _list.RemoveRange(Math.Max(0, value), _list.Count - value);
                if (_fixed > _list.Count)
                    _fixed = _list.Count;
                Changed();
            }
        }

        /// <summary>Number of header columns at the left, handled like RowCollection.Fixed.</summary>
        public int Fixed
        {
            get => _fixed;
            set
            {
                value = Math.Max(0, value);
                if (_grid.IsBound)
                {
                    while (_fixed < value)
                        _list.Insert(_fixed++, new Column(_grid));
                    while (_fixed > value)
                        _list.RemoveAt(--_fixed);
                }
                else
                {
                    _fixed = value;
                    while (_list.Count < _fixed)
                        _list.Add(new Column(_grid));
                }
                Changed();
            }
        }

        public int DefaultSize
        {
            get => _defaultSize;
            set { _defaultSize = value < 0 ? 100 : value; _grid.OnLayoutChanged(); } // negative: the built-in size
        }

        public int IndexOf(string name) => _list.FindIndex(c => c.Name == name);

        public bool Contains(string name) => IndexOf(name) >= 0;

        public Column Insert(int index)
        {
            var col = new Column(_grid);
            _list.Insert(index, col);
            if (index < _fixed)
                _fixed++;
            Changed();
            return col;
        }

        /// <summary>Moves a column so that it ends up at index indexNew.</summary>
        public void Move(int indexOld, int indexNew)
        {
            if (indexOld == indexNew)
                return;
            var col = _list[indexOld];
            _list.RemoveAt(indexOld);
            _list.Insert(indexNew, col);
            Changed();
        }

        public void Remove(int index)
        {
            _list.RemoveAt(index);
            if (index < _fixed)
                _fixed--;
            Changed();
        }

        internal void Add(Column col)
        {
            _list.Add(col);
            Changed();
        }

        internal void Changed()
        {
            for (int i = 0; i < _list.Count; i++)
                _list[i]._index = i;
            _grid.OnColsChanged();
        }

        public IEnumerator GetEnumerator() => _list.GetEnumerator();
    }
}
