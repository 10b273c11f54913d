// Stand-in for the grid library's grid control, view side: lays rows and columns out (fixed header
// rows and columns stay put, the rest scrolls), paints cells as text with their styles, hit-tests,
// and handles mouse (select, sort on header click, header drag, column resize, node and row-detail
// toggles, header context menu), keyboard and scrolling.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Automation.Provider;
using System.Windows.Forms;

namespace C1.Win.FlexGrid
{
    public partial class C1FlexGridBase
    {
        const int ResizeZone = 3;
        const int NodeIndent = 12;

        VScrollBar _vsb;
        HScrollBar _hsb;
        bool _vsbShown, _hsbShown;
        int _scrollX, _scrollY;
        int[] _rowTop = { 0 }, _colLeft = { 0 };
        int _fixedHeight, _fixedWidth, _viewW, _viewH, _detailWidth = -1;
        bool _layoutDirty = true, _treeDirty;
        readonly List<Row> _detailRows = new List<Row>();
        ContextMenuStrip _headerMenu;

        // mouse state
        HitTestInfo _down;
        int _clickCol = -1, _resizeCol = -1, _resizeStartX, _resizeStartW, _dragPos, _hoverRow = -1;
        bool _dragging, _dragRefused, _dragOwn, _suppressClick;
        Node _glyphNode;

        void InitView()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint
                | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            _vsb = new VScrollBar { Visible = false, TabStop = false };
            _hsb = new HScrollBar { Visible = false, TabStop = false };
            _vsb.Scroll += (s, e) => { _scrollY = e.NewValue; ApplyScroll(); };
            _hsb.Scroll += (s, e) => { _scrollX = e.NewValue; ApplyScroll(); };
            Controls.Add(_vsb);
            Controls.Add(_hsb);
        }

        /// <summary>Mono's WinForms lacks Control.DeviceDpi; this reads the screen resolution from a Graphics.</summary>
        public new int DeviceDpi
        {
            get
            {
                using (Graphics g = CreateGraphics())
                    return (int)Math.Round(g.DpiX);
            }
        }

        /// <summary>The grid's UI Automation element (a pane describing the grid control).</summary>
        public IRawElementProviderFragment UiaElement => _uiaElement ?? (_uiaElement = new C1.Win.Accessibility.Items.UiaPane(null, this));
        IRawElementProviderFragment _uiaElement;

        public bool VerticalScrollBarIsVisible { get { EnsureLayout(); return _vsbShown; } }
        public int VerticalScrollBarWidth => SystemInformation.VerticalScrollBarWidth;
        internal bool HorizontalScrollBarShown { get { EnsureLayout(); return _hsbShown; } }

        #region layout

        internal void OnLayoutChanged()
        {
            _layoutDirty = true;
            if (_updateCount == 0)
                Invalidate();
        }

        internal void OnTreeChanged()
        {
            _treeDirty = true;
            OnLayoutChanged();
        }

        internal void OnRowsChanged()
        {
            if (_row >= _rows.Count)
                _row = _col = -1;
            OnLayoutChanged();
        }

        internal void OnColsChanged()
        {
            if (_sortCol != null && !_cols._list.Contains(_sortCol))
                _sortCol = null;
            if (_col >= _cols.Count)
                _col = _cols.Count - 1;
            OnLayoutChanged();
        }

        internal int GetRowTop(int index)
        {
            EnsureLayout();
            return _rowTop[Math.Max(0, Math.Min(index, _rowTop.Length - 1))];
        }

        internal int GetColLeft(int index)
        {
            EnsureLayout();
            return _colLeft[Math.Max(0, Math.Min(index, _colLeft.Length - 1))];
        }

        void EnsureLayout()
        {
            if (!_layoutDirty || _rows == null || _vsb == null)
                return;
            _layoutDirty = false;
            if (_treeDirty)
            {
                _treeDirty = false;
                UpdateTreeVisibility();
            }

            int n = _rows.Count, m = _cols.Count;
            _rowTop = new int[n + 1];
            for (int i = 0; i < n; i++)
            {
                Row row = _rows[i];
                _rowTop[i + 1] = _rowTop[i] + (row.IsShown ? row.HeightDisplay + DetailHeight(row) : 0);
            }
            _colLeft = new int[m + 1];
            for (int j = 0; j < m; j++)
                _colLeft[j + 1] = _colLeft[j] + (_cols[j].IsVisible ? _cols[j].WidthDisplay : 0);
            _fixedHeight = _rowTop[Math.Min(_rows.Fixed, n)];
            _fixedWidth = _colLeft[Math.Min(_cols.Fixed, m)];

            int cw = ClientSize.Width, ch = ClientSize.Height;
            int sbw = SystemInformation.VerticalScrollBarWidth, sbh = SystemInformation.HorizontalScrollBarHeight;
            bool always = (_scrollOptions & ScrollFlags.AlwaysVisible) != 0;
            bool needV = always || _rowTop[n] > ch;
            bool needH = always || _colLeft[m] > cw - (needV ? sbw : 0);
            if (!needV && needH && _rowTop[n] > ch - sbh)
                needV = true;
            _vsbShown = needV;
            _hsbShown = needH;
            _viewW = Math.Max(0, cw - (needV ? sbw : 0));
            _viewH = Math.Max(0, ch - (needH ? sbh : 0));

            if (_extendLastCol && _colLeft[m] < _viewW)
            {
                int last = m - 1;
                while (last >= 0 && !_cols[last].IsVisible)
                    last--;
                if (last >= 0)
                    for (int j = last + 1; j <= m; j++)
                        _colLeft[j] += _viewW - _colLeft[m];
            }

            _vsb.Visible = needV;
            _hsb.Visible = needH;
            _vsb.SetBounds(cw - sbw, 0, sbw, _viewH);
            _hsb.SetBounds(0, ch - sbh, _viewW, sbh);
            _vsb.Maximum = Math.Max(0, _rowTop[n] - _fixedHeight - 1);
            _vsb.LargeChange = Math.Max(1, _viewH - _fixedHeight);
            _vsb.SmallChange = Math.Max(1, _rows.DefaultSize);
            _hsb.Maximum = Math.Max(0, _colLeft[m] - _fixedWidth - 1);
            _hsb.LargeChange = Math.Max(1, _viewW - _fixedWidth);
            _hsb.SmallChange = Math.Max(1, _cols.DefaultSize / 4);

            if (_detailRows.Count > 0 && _detailWidth != _viewW)
            {
                // Details are sized to the new width, which can change their heights: lay out again.
                _detailWidth = _viewW;
                foreach (Row row in _detailRows)
                    row._detail.UpdateSize(this as C1FlexGrid, row._index, new Size(_viewW, ((Control)row._detail).Height));
                _layoutDirty = true;
                Invalidate();
            }
            ApplyScroll(false);
        }

        void ApplyScroll(bool invalidate = true)
        {
            int maxY = Math.Max(0, _rowTop[_rowTop.Length - 1] - _viewH);
            int maxX = Math.Max(0, _colLeft[_colLeft.Length - 1] - _viewW);
            _scrollY = Math.Max(0, Math.Min(_scrollY, maxY));
            _scrollX = Math.Max(0, Math.Min(_scrollX, maxX));
            _vsb.Enabled = maxY > 0;
            _hsb.Enabled = maxX > 0;
            _vsb.Value = Math.Min(_scrollY, _vsb.Maximum);
            _hsb.Value = Math.Min(_scrollX, _hsb.Maximum);
            foreach (Row row in _detailRows)
            {
                var ctl = (Control)row._detail;
                int y = RowY(row._index) + row.HeightDisplay;
                ctl.SetBounds(0, y, _viewW, ctl.Height);
                ctl.Visible = row.IsShown && y >= _fixedHeight && y < _viewH;
            }
            if (invalidate)
                Invalidate();
        }

        /// <summary>Hides the rows under collapsed nodes.</summary>
        void UpdateTreeVisibility()
        {
            bool hiding = false;
            int hideLevel = 0;
            for (int i = _rows.Fixed; i < _rows.Count; i++)
            {
                Row row = _rows[i];
                if (row.IsNode)
                {
                    if (hiding && row.Node.Level > hideLevel)
                    {
                        row._treeHidden = true;
                        continue;
                    }
                    row._treeHidden = false;
                    hiding = row.Node.Collapsed;
                    hideLevel = row.Node.Level;
                }
                else
                {
                    row._treeHidden = hiding;
                }
            }
        }

        static int DetailHeight(Row row) => row._detail is Control ctl ? ctl.Height : 0;

        int RowY(int row) => row < _rows.Fixed ? _rowTop[row] : _rowTop[row] - _scrollY;

        int ColX(int col) => col < _cols.Fixed ? _colLeft[col] : _colLeft[col] - _scrollX;

        /// <summary>Index i in [from, to) with edges[i] &lt;= v &lt; edges[i + 1]; -1 when none.</summary>
        static int FindIndex(int[] edges, int from, int to, int v)
        {
            int lo = from, hi = to - 1;
            while (lo <= hi)
            {
                int mid = (lo + hi) / 2;
                if (edges[mid + 1] <= v)
                    lo = mid + 1;
                else if (edges[mid] > v)
                    hi = mid - 1;
                else
                    return mid;
            }
            return -1;
        }

        int RowAt(int y) => y < _fixedHeight ? FindIndex(_rowTop, 0, _rows.Fixed, y) : FindIndex(_rowTop, _rows.Fixed, _rows.Count, y + _scrollY);

        int ColAt(int x) => x < _fixedWidth ? FindIndex(_colLeft, 0, _cols.Fixed, x) : FindIndex(_colLeft, _cols.Fixed, _cols.Count, x + _scrollX);

        #endregion

        #region geometry API

        public HitTestInfo HitTest(Point pt) => HitTest(pt.X, pt.Y);

        /// <summary>Row, column and area (column header, row header, cell, resize handle or none) under a client point.</summary>
        public HitTestInfo HitTest(int x, int y)
        {
            EnsureLayout();
            var pt = new Point(x, y);
            if (x < 0 || y < 0 || x >= _viewW || y >= _viewH)
                return new HitTestInfo(HitTestTypeEnum.None, -1, -1, pt);
            int row = RowAt(y), col = ColAt(x);
            if (row < 0 || col < 0)
                return new HitTestInfo(HitTestTypeEnum.None, row, col, pt);
            // Only column-resize handles are reported here. No area is ever reported as
            // HitTestTypeEnum.RowResize, whereas the library's grid reports row-resize areas near
            // a row's bottom edge when rows may be resized.
            if (row < _rows.Fixed)
            {
                int right = ColX(col) + _colLeft[col + 1] - _colLeft[col];
                if (col >= _cols.Fixed && _cols[col].AllowResizing && right - x <= ResizeZone)
                    return new HitTestInfo(HitTestTypeEnum.ColumnResize, row, col, pt);
                return new HitTestInfo(HitTestTypeEnum.ColumnHeader, row, col, pt);
            }
            if (col < _cols.Fixed)
                return new HitTestInfo(HitTestTypeEnum.RowHeader, row, col, pt);
            return new HitTestInfo(HitTestTypeEnum.Cell, row, col, pt);
        }

        /// <summary>Client rectangle of a cell (its detail area excluded); of the whole block when the cell is merged.</summary>
        public Rectangle GetCellRect(int row, int col)
        {
            EnsureLayout();
            if (row < 0 || row >= _rows.Count || col < 0 || col >= _cols.Count)
                return Rectangle.Empty;
            CellRange mr = MergedRange(row, col);
            if (mr.r1 != mr.r2 || mr.c1 != mr.c2)
                return Rectangle.FromLTRB(ColX(mr.c1), RowY(mr.r1), ColX(mr.c2) + _colLeft[mr.c2 + 1] - _colLeft[mr.c2], RowY(mr.r2) + _rows[mr.r2].HeightDisplay);
            return new Rectangle(ColX(col), RowY(row), _colLeft[col + 1] - _colLeft[col], _rows[row].IsShown ? _rows[row].HeightDisplay : 0);
        }

        public void Invalidate(CellRange range)
        {
            Rectangle a = GetCellRect(range.TopRow, range.LeftCol), b = GetCellRect(range.BottomRow, range.RightCol);
            Invalidate(Rectangle.Union(a, b));
        }

        /// <summary>Scrolls so that the cell is in view.</summary>
        public void ShowCell(int row, int col)
        {
            EnsureLayout();
            if (row >= _rows.Fixed && row < _rows.Count)
            {
                int top = _rowTop[row], bottom = top + _rows[row].HeightDisplay;
                if (top - _scrollY < _fixedHeight)
                    _scrollY = top - _fixedHeight;
                else if (bottom - _scrollY > _viewH)
                    _scrollY = bottom - _viewH;
            }
            if (col >= _cols.Fixed && col < _cols.Count)
            {
                int left = _colLeft[col], right = _colLeft[col + 1];
                if (left - _scrollX < _fixedWidth)
                    _scrollX = left - _fixedWidth;
                else if (right - _scrollX > _viewW)
                    _scrollX = right - _viewW;
            }
            ApplyScroll();
        }

        #endregion

        #region row details

        internal void SetDetailsVisible(Row row, bool value)
        {
            if (value == (row._detail != null))
                return;
            var grid = this as C1FlexGrid;
            int index = row._index;
            if (value)
            {
                if (RowDetailProvider == null || grid == null || row.IsNode || index < _rows.Fixed)
                    return;
                IC1FlexGridRowDetail detail = RowDetailProvider(grid, index);
                if (!(detail is Control ctl))
                    return;
                EnsureLayout();
                row._detail = detail;
                _detailRows.Add(row);
                detail.Setup(grid, index);
                detail.UpdateSize(grid, index, new Size(_viewW, ctl.Height));
                Controls.Add(ctl);
            }
            else
            {
                IC1FlexGridRowDetail detail = row._detail;
                row._detail = null;
                _detailRows.Remove(row);
                detail.Removing(grid, index);
                Controls.Remove((Control)detail);
                ((Control)detail).Dispose();
            }
            OnLayoutChanged();
        }

        #endregion

        #region painting

        internal CellStyle StyleFor(int row, int col)
        {
            CellRange sel = Selection;
            if (row < _rows.Fixed)
                return col >= _cols.Fixed && _selectionMode != SelectionModeEnum.Row && sel.IsValid && col >= sel.LeftCol && col <= sel.RightCol
                    ? Styles.SelectedColumnHeader : Styles.Fixed;
            if (col < _cols.Fixed)
                return row == _row ? Styles.SelectedRowHeader : Styles.Fixed;
            if (_rows[row].IsNode)
                return row == _row ? Styles.Highlight : Styles.Fixed;
            if (sel.Contains(row, col))
                return row == _row && col == _col ? Styles.Focus : Styles.Highlight;
            if (HoverMode == HoverMode.Row && row == _hoverRow)
                return Styles.Hover;
            return (row - _rows.Fixed) % 2 == 1 ? Styles.Alternate : Styles.Normal;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            EnsureLayout();
            Graphics g = e.Graphics;
            using (var back = new SolidBrush(Styles.EmptyArea.BackColor))
                g.FillRectangle(back, ClientRectangle);
            var drawn = new HashSet<long>();
            int fr = _rows.Fixed, fc = _cols.Fixed, n = _rows.Count, m = _cols.Count;
            PaintArea(g, fr, n, fc, m, Rectangle.FromLTRB(_fixedWidth, _fixedHeight, _viewW, _viewH), drawn);
            PaintArea(g, 0, fr, fc, m, Rectangle.FromLTRB(_fixedWidth, 0, _viewW, _fixedHeight), drawn);
            PaintArea(g, fr, n, 0, fc, Rectangle.FromLTRB(0, _fixedHeight, _fixedWidth, _viewH), drawn);
            PaintArea(g, 0, fr, 0, fc, Rectangle.FromLTRB(0, 0, _fixedWidth, _fixedHeight), drawn);
            g.ResetClip();

            if (Focused && _row >= 0 && _col >= 0 && _selectionMode != SelectionModeEnum.Row)
            {
                Rectangle r = GetCellRect(_row, _col);
                if (r.Width > 0 && r.Height > 0)
                    ControlPaint.DrawFocusRectangle(g, Rectangle.Inflate(r, -1, -1));
            }
            if (_dragging && !_dragRefused && _down != null && _dragPos != _down.Column)
            {
                int x = ColX(_dragPos > _down.Column ? _dragPos + 1 : _dragPos);
                using (var pen = new Pen(SystemColors.Highlight, 2))
                    g.DrawLine(pen, x, 0, x, _viewH);
            }
            if (_borderStyle == Util.BaseControls.BorderStyleEnum.FixedSingle)
                g.DrawRectangle(SystemPens.ControlDark, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
            base.OnPaint(e);
        }

        void PaintArea(Graphics g, int r0, int r1, int c0, int c1, Rectangle clip, HashSet<long> drawn)
        {
            if (clip.Width <= 0 || clip.Height <= 0 || r0 >= r1 || c0 >= c1)
                return;
            g.SetClip(clip);
            int start = FindIndex(_rowTop, r0, r1, clip.Top + (r0 >= _rows.Fixed ? _scrollY : 0));
            for (int i = start < 0 ? r0 : start; i < r1; i++)
            {
                int h = _rowTop[i + 1] - _rowTop[i], y = RowY(i);
                if (h == 0)
                    continue;
                if (y >= clip.Bottom)
                    break;
                Row row = _rows[i];
                if (row.IsNode && c0 >= _cols.Fixed)
                {
                    PaintNodeRow(g, i, new Rectangle(_fixedWidth, y, Math.Max(_viewW, _colLeft[c1] - _scrollX) - _fixedWidth, row.HeightDisplay));
                    continue;
                }
                for (int j = c0; j < c1; j++)
                {
                    int w = _colLeft[j + 1] - _colLeft[j], x = ColX(j);
                    if (w == 0)
                        continue;
                    if (x >= clip.Right)
                        break;
                    if (x + w <= clip.Left)
                        continue;
                    CellRange mr = MergedRange(i, j);
                    if (mr.r1 == mr.r2 && mr.c1 == mr.c2)
                        PaintCellAt(g, i, j, new Rectangle(x, y, w, row.HeightDisplay));
                    else if (drawn.Add(((long)mr.r1 << 32) | (uint)mr.c1))
                        PaintCellAt(g, FindIndex(_rowTop, mr.r1, mr.r2 + 1, _rowTop[mr.r1]), mr.c1, GetCellRect(i, j));
                }
            }
        }

        /// <summary>
        /// The block of fixed cells merged with a cell when AllowMergingFixed is on: the rows above and
        /// below with the same text, then the columns left and right with the same text in all of them.
        /// </summary>
        CellRange MergedRange(int row, int col)
        {
            var single = new CellRange(this, row, col, row, col);
            // Scrollable cells never merge here, even if AllowMerging is set. Every
            // AllowMergingFixed value other than None merges alike, first down the rows and then
            // across the columns, and no row or column AllowMerging flag is checked. The library's
            // grid treats its merge modes differently and, in Free mode, merges only rows and
            // columns whose AllowMerging is set.
            if (row >= _rows.Fixed || _allowMergingFixed == AllowMergingEnum.None)
                return single;
            string text = GetDataDisplay(row, col);
            if (text.Length == 0)
                return single;
            int r1 = row, r2 = row;
            while (r1 > 0 && GetDataDisplay(r1 - 1, col) == text)
                r1--;
            while (r2 < _rows.Fixed - 1 && GetDataDisplay(r2 + 1, col) == text)
                r2++;
            int min = col < _cols.Fixed ? 0 : _cols.Fixed, max = col < _cols.Fixed ? _cols.Fixed - 1 : _cols.Count - 1;
            int c1 = col, c2 = col;
            while (c1 > min && SameInRows(r1, r2, c1 - 1, text))
                c1--;
            while (c2 < max && SameInRows(r1, r2, c2 + 1, text))
                c2++;
            while (!_cols[c1].IsVisible && c1 < col)
                c1++;
            while (!_cols[c2].IsVisible && c2 > col)
                c2--;
            return new CellRange(this, r1, c1, r2, c2);
        }

        bool SameInRows(int r1, int r2, int col, string text)
        {
            if (!_cols[col].IsVisible)
                return true;
            for (int r = r1; r <= r2; r++)
                if (GetDataDisplay(r, col) != text)
                    return false;
            return true;
        }

        void PaintCellAt(Graphics g, int row, int col, Rectangle rect)
        {
            CellStyle style = StyleFor(row, col);
            string text = GetDataDisplay(row, col);
            Image image = null;
            if (_drawMode == DrawModeEnum.OwnerDraw)
            {
                var e = new OwnerDrawCellEventArgs(this, g, row, col, rect, style, text);
                OwnerDrawCell?.Invoke(this, e);
                if (e.Handled)
                    return;
                style = e.Style;
                text = e.Text;
                image = e.Image;
            }
            bool dataCell = row >= _rows.Fixed && col >= _cols.Fixed;
            PaintCell(g, rect, style, text, image, dataCell ? _cols[col]._textAlign : null,
                dataCell && SearchHighlight ? SearchText : null);

            SortFlags sort = _cols[col].Sort;
            if (col >= _cols.Fixed && sort != SortFlags.None && rect.Width > 16 && MergedRange(row, col).r2 == _rows.Fixed - 1)
            {
                int cx = rect.Right - 9, cy = rect.Top + rect.Height / 2;
                Point[] glyph = sort == SortFlags.Ascending
                    ? new[] { new Point(cx - 4, cy + 2), new Point(cx + 4, cy + 2), new Point(cx, cy - 3) }
                    : new[] { new Point(cx - 4, cy - 2), new Point(cx + 4, cy - 2), new Point(cx, cy + 3) };
                using (var brush = new SolidBrush(style.ForeColor))
                    g.FillPolygon(brush, glyph);
            }
        }

        void PaintNodeRow(Graphics g, int row, Rectangle rect)
        {
            Node node = _rows[row].Node;
            CellStyle style = row == _row ? Styles.Highlight : Styles.Fixed;
            Rectangle glyph = NodeGlyphRect(node, rect.Y, rect.Height);
            string text = node._column.Caption + ": " + (node._key == null || node._key == DBNull.Value ? string.Empty : node._key.ToString())
                + " (" + node._count + (node._count == 1 ? " item)" : " items)");
            PaintCell(g, rect, style, null, null);
            PaintCell(g, Rectangle.FromLTRB(glyph.Right + 2, rect.Top, rect.Right, rect.Bottom), style, text, null, TextAlignEnum.LeftCenter);
            using (var pen = new Pen(style.ForeColor))
            {
                g.DrawRectangle(pen, glyph);
                g.DrawLine(pen, glyph.Left + 2, glyph.Top + 4, glyph.Right - 2, glyph.Top + 4);
                if (node.Collapsed)
                    g.DrawLine(pen, glyph.Left + 4, glyph.Top + 2, glyph.Left + 4, glyph.Bottom - 2);
            }
        }

        Rectangle NodeGlyphRect(Node node, int y, int height)
        {
            return new Rectangle(_fixedWidth + 4 + node.Level * NodeIndent, y + (height - 9) / 2, 8, 8);
        }

        /// <summary>
        /// Paints one cell: background, optional image, text aligned as the style says (the part matching
        /// the search text on the style's search back colour), right and bottom border.
        /// </summary>
        internal void PaintCell(Graphics g, Rectangle rect, CellStyle style, string text, Image image, TextAlignEnum? align = null, string search = null)
        {
            using (var brush = new SolidBrush(style.BackColor))
                g.FillRectangle(brush, rect);
            var margins = style.Margins;
            Rectangle inner = Rectangle.FromLTRB(rect.Left + margins.Left, rect.Top + margins.Top, rect.Right - margins.Right, rect.Bottom - margins.Bottom);
            if (image != null)
            {
                string ia = style.ImageAlign.ToString();
                int ix = ia.StartsWith("Left") ? inner.Left : ia.StartsWith("Right") ? inner.Right - image.Width : inner.Left + (inner.Width - image.Width) / 2;
                int iy = ia.EndsWith("Top") ? inner.Top : ia.EndsWith("Bottom") ? inner.Bottom - image.Height : inner.Top + (inner.Height - image.Height) / 2;
                g.DrawImage(image, ix, iy, image.Width, image.Height);
                if (ia.StartsWith("Left"))
                    inner = Rectangle.FromLTRB(inner.Left + image.Width + 2, inner.Top, inner.Right, inner.Bottom);
                else if (ia.StartsWith("Right"))
                    inner = Rectangle.FromLTRB(inner.Left, inner.Top, inner.Right - image.Width - 2, inner.Bottom);
            }
            if (!string.IsNullOrEmpty(text) && inner.Width > 0 && inner.Height > 0)
            {
                string ta = (align ?? style.TextAlign).ToString();
                using (var format = new StringFormat())
                using (var brush = new SolidBrush(style.ForeColor))
                {
                    bool right = ta.StartsWith("Right") || (ta.StartsWith("General") && double.TryParse(text, out _));
                    format.Alignment = right ? StringAlignment.Far : ta.StartsWith("Center") ? StringAlignment.Center : StringAlignment.Near;
                    format.LineAlignment = ta.EndsWith("Top") ? StringAlignment.Near : ta.EndsWith("Bottom") ? StringAlignment.Far : StringAlignment.Center;
                    format.Trimming = style.Trimming;
                    if (!style.WordWrap)
                        format.FormatFlags |= StringFormatFlags.NoWrap;
                    int at = search == null ? -1 : text.IndexOf(search, StringComparison.CurrentCultureIgnoreCase);
                    if (at >= 0)
                    {
                        format.SetMeasurableCharacterRanges(new[] { new CharacterRange(at, search.Length) });
                        using (var searchBrush = new SolidBrush(style.SearchBackColor))
                            foreach (Region region in g.MeasureCharacterRanges(text, style.Font, inner, format))
                                g.FillRegion(searchBrush, region);
                    }
                    g.DrawString(text, style.Font, brush, inner, format);
                }
            }
            int bw = style.Border.Width;
            if (bw > 0)
            {
                using (var pen = new Pen(style.Border.Color, bw))
                {
                    g.DrawLine(pen, rect.Right - 1, rect.Top, rect.Right - 1, rect.Bottom - 1);
                    g.DrawLine(pen, rect.Left, rect.Bottom - 1, rect.Right - 1, rect.Bottom - 1);
                }
            }
        }

        #endregion

        #region input

        protected override void OnMouseDown(MouseEventArgs e)
        {
            var before = new BeforeMouseDownEventArgs(e.Button, e.X, e.Y);
            BeforeMouseDown?.Invoke(this, before);
            if (before.Cancel)
                return;
            base.OnMouseDown(e);
            if (CanFocus && !Focused)
                Focus();
            _down = null;
            _clickCol = -1;
            _dragging = _suppressClick = false;
            _glyphNode = null;
            if (e.Button != MouseButtons.Left)
                return;
            HitTestInfo hit = HitTest(e.X, e.Y);
            switch (hit.Type)
            {
                case HitTestTypeEnum.ColumnResize:
                    _resizeCol = hit.Column;
                    _resizeStartX = e.X;
                    _resizeStartW = _cols[hit.Column].WidthDisplay;
                    break;
                case HitTestTypeEnum.ColumnHeader:
                    if (hit.Column >= _cols.Fixed)
                    {
                        // a merged header cell is dragged as its block, pressed at the block's first column
                        _down = new HitTestInfo(hit.Type, hit.Row, MergedRange(hit.Row, hit.Column).c1, hit.Point);
                        _clickCol = hit.Column;
                    }
                    break;
                case HitTestTypeEnum.RowHeader:
                    if (!_rows[hit.Row].IsNode)
                        Select(hit.Row, _cols.Fixed);
                    if (RowDetailProvider != null && !_rows[hit.Row].IsNode)
                        _rows[hit.Row].DetailsVisible = !_rows[hit.Row].DetailsVisible;
                    break;
                case HitTestTypeEnum.Cell:
                    Row row = _rows[hit.Row];
                    // A group row is never selected; its node glyph collapses or expands the group when the
                    // button is released, after the click, so the click still finds the group row under it.
                    if (!row.IsNode)
                        Select(hit.Row, hit.Column);
                    else if (e.X >= _fixedWidth && e.X <= NodeGlyphRect(row.Node, 0, 0).Right + 2)
                        _glyphNode = row.Node;
                    break;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_resizeCol >= 0)
            {
                _cols[_resizeCol].Width = Math.Max(8, _resizeStartW + e.X - _resizeStartX);
                return;
            }
            if (_down != null && (e.Button & MouseButtons.Left) != 0)
            {
                if (!_dragging && AllowDragging != AllowDraggingEnum.None && Math.Abs(e.X - _down.Point.X) + Math.Abs(e.Y - _down.Point.Y) > 4)
                    _dragging = true;
                if (_dragging)
                {
                    _dragPos = DropPosition(e.X);
                    var args = new DragRowColEventArgs(_down.Row, _down.Column, _dragPos);
                    DraggingColumn?.Invoke(this, args);
                    _dragRefused = args.Cancel;
                    Invalidate();
                }
                return;
            }
            // Holding the left button down over data cells and moving only updates the cursor and
            // the hover row here. The selection is not extended, unlike the library's grid, which
            // grows the selected range while dragging in its range selection modes.
            HitTestInfo hit = HitTest(e.X, e.Y);
            Cursor cursor = hit.Type == HitTestTypeEnum.ColumnResize ? Cursors.VSplit : Cursors.Default;
            if (Cursor != cursor)
                Cursor = cursor;
            int hover = hit.Type == HitTestTypeEnum.Cell ? hit.Row : -1;
            if (HoverMode == HoverMode.Row && hover != _hoverRow)
            {
                _hoverRow = hover;
                Invalidate();
            }
        }

        /// <summary>Index the dragged column takes when dropped at x: before the scrollable column under x, after it over
        /// its right half (first or last when x is outside them); its own index over the merged header block it was pressed in.
        /// Sets _dragOwn for a drop over that block, or on its own edge by a column whose own header cell starts in the block's
        /// top row under the same header cells above it.</summary>
        int DropPosition(int x)
        {
            int col = x < _fixedWidth ? -1 : ColAt(x);
            CellRange block = MergedRange(_down.Row, _down.Column);
            if (_dragOwn = col >= _down.Column && col <= block.c2)
                return _down.Column;
            int before = col < 0 ? (x < _fixedWidth ? _cols.Fixed : _cols.Count) : 2 * (x - ColX(col)) < _colLeft[col + 1] - _colLeft[col] ? col : col + 1;
            before = before > _down.Column ? before - 1 : before;
            _dragOwn = before == _down.Column && col >= 0 && MergedRange(_rows.Fixed - 1, col).r1 == block.r1;
            for (int r = 0; _dragOwn && r < block.r1; r++)
                _dragOwn = MergedRange(r, col).c1 == MergedRange(r, _down.Column).c1;
            return before;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (_resizeCol >= 0)
            {
                _resizeCol = -1;
                _suppressClick = true;
            }
            else if (_dragging)
            {
                _dragging = false;
                _suppressClick = true;
                var args = new DragRowColEventArgs(_down.Row, _down.Column, _dragPos);
                if (!_dragOwn)
                    BeforeDragColumn?.Invoke(this, args);
                if (!args.Cancel && !_dragRefused && _dragPos != _down.Column && _down.Column < _cols.Count)
                    _cols.Move(_down.Column, _dragPos);
                Invalidate();
            }
            else if (e.Button == MouseButtons.Right)
            {
                HitTestInfo hit = HitTest(e.X, e.Y);
                if ((hit.Type == HitTestTypeEnum.ColumnHeader || hit.Type == HitTestTypeEnum.ColumnResize) && hit.Column >= _cols.Fixed)
                    OpenHeaderMenu(hit.Column, e.Location);
            }
            if (_glyphNode != null)
                _glyphNode.Collapsed = !_glyphNode.Collapsed;
            _down = null;
            _glyphNode = null;
            base.OnMouseUp(e);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button != MouseButtons.Left || _dragging || _suppressClick || _clickCol < 0)
                return;
            HitTestInfo hit = HitTest(e.X, e.Y);
            if (hit.Type == HitTestTypeEnum.ColumnHeader && hit.Column == _clickCol)
                SortByClick(_clickCol);
            _clickCol = -1;
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (_hoverRow >= 0)
            {
                _hoverRow = -1;
                Invalidate();
            }
        }

        void OpenHeaderMenu(int col, Point location)
        {
            if (_headerMenu == null)
                _headerMenu = new ContextMenuStrip();
            _headerMenu.Items.Clear();
            var args = new ColumnContextMenuOpeningEventArgs(col, _headerMenu);
            ColumnContextMenuOpening?.Invoke(this, args);
            if (!args.Cancel && _headerMenu.Items.Count > 0)
                _headerMenu.Show(this, location);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            EnsureLayout();
            _scrollY -= e.Delta / 120 * 3 * _rows.DefaultSize;
            ApplyScroll();
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                case Keys.PageUp:
                case Keys.PageDown:
                case Keys.Home:
                case Keys.End:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled)
                return;
            EnsureLayout();
            int row = _row, col = _col < 0 ? _cols.Fixed : _col;
            int page = Math.Max(1, (_viewH - _fixedHeight) / Math.Max(1, _rows.DefaultSize));
            // Modifier keys are ignored. For example, Shift with an arrow only moves the cursor
            // cell here, whereas the library's grid extends the selection in its range selection
            // modes.
            switch (e.KeyCode)
            {
                case Keys.Down: row = StepRow(row, 1, 1); break;
                case Keys.Up: row = StepRow(row, -1, 1); break;
                case Keys.PageDown: row = StepRow(row, 1, page); break;
                case Keys.PageUp: row = StepRow(row, -1, page); break;
                case Keys.Home: row = StepRow(_rows.Fixed - 1, 1, 1); break;
                case Keys.End: row = StepRow(_rows.Count, -1, 1); break;
                case Keys.Left: col = StepCol(col, -1); row = row < 0 ? StepRow(-1, 1, 1) : row; break;
                case Keys.Right: col = StepCol(col, 1); row = row < 0 ? StepRow(-1, 1, 1) : row; break;
                default: return;
            }
            if (row >= 0)
                Select(row, col);
            e.Handled = true;
        }

        /// <summary>The shown data row count rows away from row (the first one when row is -1), group rows stepped over.</summary>
        int StepRow(int row, int dir, int count)
        {
            int result = row < 0 && dir > 0 ? _rows.Fixed - 1 : row;
            for (int i = result + dir; i >= _rows.Fixed && i < _rows.Count && count > 0; i += dir)
            {
                if (_rows[i].IsShown && !_rows[i].IsNode)
                {
                    result = i;
                    count--;
                }
            }
            return result < _rows.Fixed ? (row >= _rows.Fixed ? row : -1) : result;
        }

        int StepCol(int col, int dir)
        {
            for (int j = col + dir; j >= _cols.Fixed && j < _cols.Count; j += dir)
                if (_cols[j].IsVisible)
                    return j;
            return col;
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            OnLayoutChanged();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            OnLayoutChanged();
        }

        #endregion
    }
}
