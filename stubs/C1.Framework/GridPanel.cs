// Stand-in for C1.Framework.GridPanel and its rows, columns and cells: a grid whose rows are child
// elements holding one element slot per column; column widths and row heights are fixed or follow the
// cells (optionally uniform), and cells may span rows and columns. Written from the parts' callers.
using System;
using System.Collections;
using System.Drawing;

namespace C1.Framework
{
    /// <summary>A cell of a grid panel: the element in row/column and its spans.</summary>
    public class GridCell
    {
        readonly GridPanel _grid;
        readonly int _row, _col;

        internal GridCell(GridPanel grid, int row, int col)
        {
            _grid = grid;
            _row = row;
            _col = col;
        }

        internal int RowIndex => _row;
        internal int ColIndex => _col;

        public Element Element
        {
            get => _grid.Row(_row).Slot(_col);
            set => _grid.Row(_row).SetSlot(_col, value);
        }

        public int RowSpan
        {
            get => _grid.Row(_row).Span(_col, false);
            set { _grid.Row(_row).SetSpan(_col, false, Math.Max(1, value)); _grid.SetDirty(); }
        }

        public int ColSpan
        {
            get => _grid.Row(_row).Span(_col, true);
            set { _grid.Row(_row).SetSpan(_col, true, Math.Max(1, value)); _grid.SetDirty(); }
        }
    }

    /// <summary>A row of a grid panel: an element whose children are its cells, one slot per column
    /// (a slot may be null).</summary>
    public class GridRow : Element
    {
        readonly System.Collections.Generic.Dictionary<int, (int rows, int cols)> _spans = new System.Collections.Generic.Dictionary<int, (int, int)>();

        public GridRow() { }
        public GridRow(Style style) : base(style) { }

        /// <summary>Fixes the row's height.</summary>
        public void SetHeight(int height) => Height = height;

        /// <summary>Height of the row including the cells that span into the rows below (-1: not set).</summary>
        public int SpanHeight { get; set; } = -1;

        internal override int ExtentHeight => Math.Max(Height, SpanHeight);

        internal Element Slot(int col) => col < Children.Count ? Children[col] : null;

        internal void SetSlot(int col, Element e)
        {
            while (Children.Count <= col) Children.Add(null);
            Children[col] = e;
        }

        internal int Span(int col, bool cols) => _spans.TryGetValue(col, out var s) ? (cols ? s.cols : s.rows) : 1;

        internal void SetSpan(int col, bool cols, int value)
        {
            _spans.TryGetValue(col, out var s);
            if (s.rows == 0) s = (1, 1);
            _spans[col] = cols ? (s.rows, value) : (value, s.cols);
        }

        protected override void LayoutChildren(Graphics g)
        {
            // a row is arranged by its grid; alone it lays its cells out where they are
            foreach (Element c in Children) if (c != null && c.Visible && c.IsDirty) c.Layout(g);
        }

        protected override void AlignChildren(Graphics g) { }
    }

    /// <summary>A column of a grid panel: its width (fixed, or AutoWidth from the cells) and its place.</summary>
    public class GridColumn : Element
    {
        public GridColumn() { }
        public GridColumn(int width) { Width = width; }
    }

    /// <summary>The rows of a grid panel; an ArrayList of GridRow.</summary>
    public class GridRowCollection : ArrayList
    {
        readonly GridPanel _grid;

        internal GridRowCollection(GridPanel grid) { _grid = grid; }

        public new GridRow this[int index] => (GridRow)base[index];

        /// <summary>Adds an empty row.</summary>
        public GridRow Add()
        {
            var r = new GridRow();
            Add(r);
            return r;
        }

        public override int Add(object value)
        {
            var r = (GridRow)value;
            int i = base.Add(r);
            _grid.Children.Add(r);
            return i;
        }

        public override void Insert(int index, object value)
        {
            var r = (GridRow)value;
            base.Insert(index, r);
            _grid.Children.Insert(index, r);
        }

        public override void RemoveAt(int index)
        {
            var r = (GridRow)base[index];
            base.RemoveAt(index);
            _grid.Children.Remove(r);
        }

        public override void Remove(object obj)
        {
            int i = IndexOf(obj);
            if (i >= 0) RemoveAt(i);
        }

        public override void Clear()
        {
            foreach (GridRow r in ToArray()) _grid.Children.Remove(r);
            base.Clear();
        }
    }

    /// <summary>The columns of a grid panel; an ArrayList of GridColumn.</summary>
    public class GridColumnCollection : ArrayList
    {
        readonly GridPanel _grid;

        internal GridColumnCollection(GridPanel grid) { _grid = grid; }

        public new GridColumn this[int index] => (GridColumn)base[index];

        /// <summary>The last column (null when there is none).</summary>
        public GridColumn Last => Count > 0 ? this[Count - 1] : null;

        /// <summary>Adds an auto-width column.</summary>
        public GridColumn Add()
        {
            var c = new GridColumn();
            Add(c);
            return c;
        }

        public override int Add(object value)
        {
            int i = base.Add((GridColumn)value);
            // a column given another width (a dirty column: not placed by the grid's layout) has its
            // cells measured and the grid laid out again (014's customize panel)
            var col = (GridColumn)value;
            col.BoundsChanged += (s, e) => { if (col.IsDirty) _grid?.OnColumnWidthSet(col); };
            _grid?.SetDirty();
            return i;
        }
    }

    /// <summary>Cells in rows and columns.</summary>
    public class GridPanel : BasePanel
    {
        GridRowCollection _rows;
        GridColumnCollection _cols;

        public GridPanel() { }
        public GridPanel(Style style) : base(style) { }
        public GridPanel(int rows, int columns) : this(null, rows, columns) { }

        public GridPanel(Style style, int rows, int columns)
        {
            if (style != null) Style = style;
            for (int c = 0; c < columns; c++) Columns.Add();
            for (int r = 0; r < rows; r++) Rows.Add();
        }

        public GridRowCollection Rows => _rows ?? (_rows = new GridRowCollection(this));
        public GridColumnCollection Columns => _cols ?? (_cols = new GridColumnCollection(this));

        /// <summary>All columns as wide as the widest (or sharing a fixed width equally).</summary>
        public bool UniformColumnWidths { get; set; }
        /// <summary>All rows as high as the highest (or sharing a fixed height equally).</summary>
        public bool UniformRowHeights { get; set; }

        /// <summary>The cell at row, column (rows and columns are added as needed).</summary>
        public GridCell this[int row, int column]
        {
            get
            {
                while (Columns.Count <= column) Columns.Add();
                while (Rows.Count <= row) Rows.Add();
                return new GridCell(this, row, column);
            }
        }

        internal GridRow Row(int r) => (GridRow)Rows[r];

        internal void OnColumnWidthSet(GridColumn column)
        {
            column.SetDirty(false);
            int c = Columns.IndexOf(column);
            foreach (GridRow row in Rows) row.Slot(c)?.SetDirty(true, false);
            SetDirty();
        }

        protected override void LayoutChildren(Graphics g)
        {
            var s = RenderStyle;
            int nr = Rows.Count;
            int nc = Columns.Count;
            foreach (GridRow row in Rows) nc = Math.Max(nc, row.Children.Count);
            while (Columns.Count < nc) Columns.Add();
            Size gap = s.ChildSpacing;

            foreach (GridRow row in Rows)
                foreach (Element c in row.Children)
                    if (c != null && c.Visible && c.IsDirty) c.Layout(g);

            var widths = new int[nc];
            var heights = new int[nr];
            for (int c = 0; c < nc; c++)
            {
                var col = Columns[c];
                widths[c] = col.Visible ? (col.AutoWidth ? 0 : col.Width) : 0;
            }
            for (int r = 0; r < nr; r++)
            {
                var row = Row(r);
                heights[r] = row.Visible ? (row.AutoHeight ? 0 : row.Height) : 0;
            }
            for (int r = 0; r < nr; r++)
            {
                var row = Row(r);
                if (!row.Visible) continue;
                for (int c = 0; c < row.Children.Count; c++)
                {
                    var e = row.Children[c];
                    if (e == null || !e.Visible || !Columns[c].Visible) continue;
                    if (row.Span(c, true) == 1 && Columns[c].AutoWidth) widths[c] = Math.Max(widths[c], e.Width);
                    if (row.Span(c, false) == 1 && row.AutoHeight) heights[r] = Math.Max(heights[r], e.Height);
                }
            }
            // spanning cells widen the last spanned column / row when they need more room
            for (int r = 0; r < nr; r++)
            {
                var row = Row(r);
                for (int c = 0; c < row.Children.Count; c++)
                {
                    var e = row.Children[c];
                    if (e == null || !e.Visible) continue;
                    int cs = Math.Min(row.Span(c, true), nc - c), rs = Math.Min(row.Span(c, false), nr - r);
                    if (cs > 1)
                    {
                        int w = Sum(widths, c, cs, gap.Width);
                        if (e.Width > w) widths[c + cs - 1] += e.Width - w;
                    }
                    if (rs > 1)
                    {
                        int h = Sum(heights, r, rs, gap.Height);
                        if (e.Height > h) heights[r + rs - 1] += e.Height - h;
                    }
                }
            }
            Size content = new Size(Sum(widths, 0, nc, gap.Width), Sum(heights, 0, nr, gap.Height));
            SizeToContent(g, false, content);
            Rectangle cb = ContentBounds;
            Uniform(widths, cb.Width, gap.Width, UniformColumnWidths, !AutoWidth || _arranging);
            Uniform(heights, cb.Height, gap.Height, UniformRowHeights, !AutoHeight || _arranging);

            var lefts = new int[nc];
            int x = 0;
            for (int c = 0; c < nc; c++)
            {
                lefts[c] = x;
                var col = Columns[c];
                col.SetBoundsCore(new Rectangle(cb.X + x, cb.Y, widths[c], content.Height), false);
                if (widths[c] > 0 || col.Visible) x += widths[c] + (col.Visible ? gap.Width : 0);
            }
            int rowWidth = Math.Max(0, x - gap.Width);
            bool rtl = RightToLeft;
            int y = 0;
            for (int r = 0; r < nr; r++)
            {
                var row = Row(r);
                if (!row.Visible) continue;
                row.SetBoundsCore(new Rectangle(cb.X, cb.Y + y, rowWidth, heights[r]), false);
                row.SpanHeight = heights[r];
                for (int c = 0; c < row.Children.Count; c++)
                {
                    var e = row.Children[c];
                    if (e == null || !e.Visible) continue;
                    int cs = Math.Min(row.Span(c, true), nc - c), rs = Math.Min(row.Span(c, false), nr - r);
                    int w = Sum(widths, c, cs, gap.Width), h = Sum(heights, r, rs, gap.Height);
                    row.SpanHeight = Math.Max(row.SpanHeight, h);
                    int cx = rtl ? rowWidth - lefts[c] - w : lefts[c];
                    Rectangle cell = new Rectangle(cx, 0, w, h);
                    PlaceCell(g, e, cell, s);
                }
                row.SetDirty(false);
                y += heights[r] + gap.Height;
            }
        }

        /// <summary>Places a cell element in its cell: stretched when it is auto-sized and the style
        /// stretches, else aligned.</summary>
        void PlaceCell(Graphics g, Element e, Rectangle cell, Style s)
        {
            // a grid whose style sets no alignment fills its cells (020's day and timeline grids)
            int hk = s.HasValue("HorizontalAlignment") ? AlignUtil.Kind(s.HorizontalAlignment) : AlignUtil.Stretch;
            int vk = s.HasValue("VerticalAlignment") ? AlignUtil.Kind(s.VerticalAlignment) : AlignUtil.Stretch;
            int w = hk == AlignUtil.Stretch || e.Width > cell.Width ? cell.Width : e.Width;
            int h = vk == AlignUtil.Stretch || e.Height > cell.Height ? cell.Height : e.Height;
            int x = cell.X + (hk == AlignUtil.Center ? (cell.Width - w) / 2 : hk == AlignUtil.Far ? cell.Width - w : 0);
            int y = cell.Y + (vk == AlignUtil.Center ? (cell.Height - h) / 2 : vk == AlignUtil.Far ? cell.Height - h : 0);
            var r = new Rectangle(x, y, w, h);
            if (r.Size != e.Size) e.Arrange(g, r); else e.Location = r.Location;
        }

        static int Sum(int[] a, int start, int count, int gap)
        {
            int s = 0, n = 0;
            for (int i = start; i < start + count && i < a.Length; i++) { s += a[i]; n++; }
            return s + Math.Max(0, n - 1) * gap;
        }

        static void Uniform(int[] a, int space, int gap, bool uniform, bool fixedSpace)
        {
            if (!uniform || a.Length == 0) return;
            int each = 0;
            foreach (int v in a) each = Math.Max(each, v);
            if (fixedSpace) each = Math.Max(0, (space - gap * (a.Length - 1)) / a.Length);
            for (int i = 0; i < a.Length; i++) a[i] = each;
        }

        protected override void AlignChildren(Graphics g) { }
    }
}
