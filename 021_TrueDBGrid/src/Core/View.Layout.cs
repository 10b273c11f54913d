// The view's layout: areas of the split, column and row positions, cell rectangles, visible ranges
// and scrolling. Each rectangle comes from a virtual the split layouts override, so painting and hit
// testing serve the normal, inverted, form, hierarchical and multiple-line layouts alike.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.TrueDBGrid.BaseGrid
{
    public partial class View
    {
        #region Layout pass

        /// <summary>Recomputes areas, positions, scroll bars and caches.</summary>
        internal void RecalcLayout(bool force)
        {
            // Without a grid there is nothing to lay out, so the pending flag is left as it is.
            if (Grid == null)
                return;
            // A zero-size area cannot be laid out, so the work is deferred by setting
            // LayoutPending rather than computing rectangles with negative sizes;
            // OnClientAreaChanging sets the same flag.
            if (ClientArea.Width <= 0 || ClientArea.Height <= 0)
            {
                LayoutPending = true;
                return;
            }
            LayoutPending = false;
            // Cached top and bottom rows and the cached column indexes depend on positions that
            // are about to change, so they are cleared before anything reads them.
            ResetTopBottomRow();
            CachedLeftColumn = CachedRightColumn = CachedLastColumn = -1;
            // FrozenOffset must be known before UpdateViewBounds, which carves the frozen strip
            // off the left of the data area using it.
            ComputeFixedArea();
            // The loop starts as if neither bar were shown, and each pass uses the previous pass's
            // bar visibility to size the data area.
            VerticalBar.LayoutVisible = HorizontalBar.LayoutVisible = false;
            // Showing one scroll bar shrinks the area and can make the other axis overflow, so
            // layout repeats until bar visibility and SubRows stop changing, at most four times.
            // For example: pass 0 finds rows overflow and turns the vertical bar on; pass 1 loses
            // the bar's width, columns now overflow, the horizontal bar goes on; pass 2 loses its
            // height and nothing changes, so it breaks.
            for (int pass = 0; pass < 4; pass++)
            {
                // SubRows is sampled before the re-wrap so that a change made by
                // RedisplayColumnsNoSort forces another pass.
                int subRows = SubRows;
                UpdateViewBounds();
                OffsetForCaptionWidth();
                ComputeRowOffsets();
                RedisplayColumnsNoSort();
                // ComputeRowOffsets set ColumnAxisExtent before the re-wrap ran, so in a sub-row
                // layout it is taken again from the re-wrapped MaxRowWidth.
                if (SubRows > 0)
                    ColumnAxisExtent = MaxRowWidth;
                ComputeRowSizes();
                bool v = HasVerticalOverflow(), h = HasHorizontalOverflow();
                if (v == VerticalBar.LayoutVisible && h == HorizontalBar.LayoutVisible && subRows == SubRows)
                    break;
                VerticalBar.LayoutVisible = v;
                HorizontalBar.LayoutVisible = h;
            }
            // Runs after the loop, when bar visibility is final.
            ReduceForScrollBars();
            // Cleared again because the passes above may have moved columns after the first clear.
            CachedLeftColumn = CachedRightColumn = CachedLastColumn = -1;
            LayoutScrollBars();
            // Offsets are re-clamped to the new extents only after the bars have their new ranges,
            // so the bar values stay within range.
            SyncVerticalScroll();
            SyncHorizontalScroll();
            // The scroll syncs above change offsets, so the row caches are cleared once more.
            ResetTopBottomRow();
            UpdateFilterBar(filterRect);
        }

        /// <summary>
        /// All these entry points run the same full layout pass.
        /// </summary>
        internal void RecalculateLayout(bool force) => RecalcLayout(force);
        internal void computeArea(bool force) => RecalcLayout(force);
        internal void ColWidthPropChanged(bool force) => RecalcLayout(force);
        internal void RefreshLayout() => RecalcLayout(false);
        internal void UpdateLayout() => RecalcLayout(false);
        internal void EndLayout() => RecalcLayout(false);

        /// <summary>
        /// Relayout first so the repaint uses the new rectangles.
        /// </summary>
        internal void EndUpdate()
        {
            RecalcLayout(false);
            InvalidateGrid();
        }

        /// <summary>Places the scroll bars (the vertical one in UpdateScrollBarLayout, which layouts override) and sets their ranges.</summary>
        internal void LayoutScrollBars()
        {
            // Visible follows LayoutVisible, the value the layout loop settled on.
            VerticalBar.Visible = VerticalBar.LayoutVisible;
            HorizontalBar.Visible = HorizontalBar.LayoutVisible;
            UpdateScrollBarLayout();
            // The horizontal bar sits along the bottom of the split, and its length stops short of
            // the vertical bar so the two do not overlap in the corner.
            HorizontalBar.Location = new Point(ClientArea.Left, ClientArea.Bottom - HorizontalBar.Height);
            HorizontalBar.Length = ClientArea.Width - (VerticalBar.LayoutVisible ? VerticalBar.Width : 0);
            UpdateVerticalScrollRange();
            UpdateHorizontalScrollRange();
        }

        /// <summary>X positions of the columns: frozen ones and scrolling ones each from 0; MaxRowWidth is the scrolling width.</summary>
        internal virtual void LayoutColumns()
        {
            // Frozen and scrolling columns use separate coordinates that both start at 0. With
            // scrolling columns A (100 wide), B hidden and C (80): A=0, B=100, C=100, and
            // MaxRowWidth=180.
            int x = 0;
            int fixedLast = LastFrozenColumn;
            for (int i = 0; i <= fixedLast; i++)
            {
                // Hidden columns still get a PositionX, equal to the next column's, but add no
                // width.
                DisplayColumns[i].PositionX = x;
                if (DisplayColumns[i].Visible)
                    x += GetDisplayColumnWidth(i);
            }
            // The scrolling columns restart at 0 because GetColumnLeft places them from
            // ScrollableBounds.Left minus ScrollLeft.
            x = 0;
            for (int i = fixedLast + 1; i < ColumnCount; i++)
            {
                C1DisplayColumn c = DisplayColumns[i];
                c.PositionX = x;
                if (c.Visible)
                    x += GetDisplayColumnWidth(i);
            }
            // Only the scrolling width is kept; the frozen width is FrozenOffset from
            // ComputeFixedArea.
            MaxRowWidth = x;
        }

        /// <summary>Re-wraps the columns of the sub-row layout to the width.</summary>
        internal virtual void RedisplayColumnsNoSort()
        {
        }

        /// <summary>
        /// False here: the base layout has no row split to update.
        /// </summary>
        internal virtual bool RowSplitUpdate() => false;

        internal void RefreshColumns(bool force)
        {
            // Only column positions are recomputed; the data area and scroll bars stay as the last
            // RecalcLayout left them.
            ComputeRowOffsets();
            InvalidateGrid();
        }

        /// <summary>Width of the frozen columns.</summary>
        protected internal virtual void ComputeFixedArea()
        {
            // Same sum as the frozen loop in LayoutColumns: visible frozen column widths with
            // their dividers; 0 when LastFrozenColumn is -1.
            FrozenOffset = 0;
            for (int i = 0; i <= LastFrozenColumn; i++)
                if (DisplayColumns[i].Visible)
                    FrozenOffset += GetDisplayColumnWidth(i);
        }

        /// <summary>Split caption, record selectors, header band, filter bar, footer and frozen area.</summary>
        internal virtual void UpdateViewBounds()
        {
            // Areas are cut from ClientRect in a fixed order: split marker row at the top, record
            // selector strip on the left, scroll bars, header band, filter bar, footer, and last
            // the frozen strip. Each later step reads the ScrollableBounds left by the earlier
            // ones.
            ScrollableBounds = ClientRect;
            if (SplitMarker.Length != 0)
            {
                // One row height is reserved at the top when a split marker is shown.
                ScrollableBounds.Y += RowHeight;
                ScrollableBounds.Height -= RowHeight;
            }
            // The record selector strip on the left is EffectiveHeaderDividerHeight wide.
            ScrollableBounds.X += EffectiveHeaderDividerHeight;
            ScrollableBounds.Width -= EffectiveHeaderDividerHeight;
            if (VerticalBar.LayoutVisible)
                ScrollableBounds.Width -= VerticalBar.Width;
            if (HorizontalBar.LayoutVisible)
                ScrollableBounds.Height -= HorizontalBar.Height;
            // Header and footer come before the frozen strip so FrozenHeaderRect can copy the
            // header band's top and height from SplitBounds.
            ArrangeHeaderArea();
            ArrangeFooterArea();
            FrozenDataRect = FrozenHeaderRect = Rectangle.Empty;
            if (LastFrozenColumn > -1 && FrozenOffset > 0)
            {
                FrozenDataRect = ScrollableBounds;
                // The frozen strip is clamped to the available width, so a frozen part wider than
                // the split leaves a scrolling area of zero width instead of a negative one.
                FrozenDataRect.Width = Math.Min(FrozenOffset, ScrollableBounds.Width);
                FrozenHeaderRect = SplitBounds;
                FrozenHeaderRect.Width = FrozenDataRect.Width;
                // The scrolling data area starts right of the frozen strip; GetColumnLeft relies
                // on this to place frozen columns by subtracting FrozenOffset.
                ScrollableBounds.X += FrozenDataRect.Width;
                ScrollableBounds.Width -= FrozenDataRect.Width;
            }
        }

        internal virtual void ArrangeHeaderArea() => updateHeaderRect();

        /// <summary>Takes the column header band and the filter bar off the top of the data area.</summary>
        internal virtual void updateHeaderRect()
        {
            // SplitBounds becomes the header band: it starts at the data area's top with height 0,
            // so header rectangles and the -1 record selector still have a valid top when headers
            // are off.
            SplitBounds = ScrollableBounds;
            SplitBounds.Height = 0;
            if (ColumnHeaders)
            {
                SplitBounds.Height = CaptionHeight;
                ScrollableBounds.Y += CaptionHeight;
                ScrollableBounds.Height -= CaptionHeight;
            }
            filterRect = Rectangle.Empty;
            if (FilterBar)
            {
                filterRect = ScrollableBounds;
                filterRect.Height = ScrollOffset + GridLineStyle.Width + 4;
                ScrollableBounds.Y += filterRect.Height;
                ScrollableBounds.Height -= filterRect.Height;
            }
        }

        internal virtual void ArrangeFooterArea() => updateFootRect();

        internal virtual void updateFootRect()
        {
            // When footers are hidden FooterRect is a zero-height strip at the data area's bottom,
            // so GetFooterRowRect and the -2 record selector still get a valid top.
            FooterRect = ScrollableBounds;
            FooterRect.Height = 0;
            FooterRect.Y = ScrollableBounds.Bottom;
            if (ShowFooters)
            {
                FooterRect.Height = FooterHeight;
                // The footer is taken off the bottom, after the header and filter bar were taken
                // off the top.
                FooterRect.Y = ScrollableBounds.Bottom - FooterHeight;
                ScrollableBounds.Height -= FooterHeight;
            }
        }

        /// <summary>Positions the filter bar's editor (when one is open) on its cell.</summary>
        internal void UpdateFilterBar(Rectangle bar) => fillRectRows(bar);

        internal void fillRectRows(Rectangle bar)
        {
            // The editor moves only while the filter bar is being edited; the CurrentColumn check
            // keeps getFilterRect in range.
            if (IsEditing && FilterActive && CurrentColumn < ColumnCount)
                editor?.UpdateBounds(getFilterRect(CurrentColumn));
        }

        internal virtual void OffsetForCaptionWidth()
        {
        }

        internal virtual void ReduceForScrollBars()
        {
        }

        internal virtual void ClearCachedRect()
        {
        }

        /// <summary>Positions the columns (LayoutColumns) and takes their total width (ColumnAxisExtent).</summary>
        internal virtual void ComputeRowOffsets()
        {
            // ColumnAxisExtent follows the column positions just computed; RecalcLayout may take
            // it again after a re-wrap.
            LayoutColumns();
            ColumnAxisExtent = MaxRowWidth;
        }

        /// <summary>Y offsets of the rows (hidden rows take no space) and their total (RowAxisExtent).</summary>
        internal virtual void ComputeRowSizes()
        {
            // Offsets start at 0 at the first row. A hidden row gets the same offset as the next
            // visible row and adds nothing: with heights 21, hidden, 21 the offsets are 0, 21, 21
            // and RowAxisExtent is 42.
            int y = 0;
            // Bounded by both counts, so a Rows list that is shorter or longer than RowCount is
            // never indexed past its end.
            int count = Math.Min(RowCount, Rows.Count);
            for (int i = 0; i < count; i++)
            {
                ViewRow r = Rows[i];
                r.Offset = y;
                if (r.Visible)
                    y += GetRowPixelHeight(i);
            }
            RowAxisExtent = y;
        }

        internal virtual int GetRowSpacing() => 0;

        /// <summary>The split's area; setting it marks the layout for recomputation.</summary>
        internal void OnClientAreaChanging(Rectangle oldArea, Rectangle newArea)
        {
            // Only marks the layout as stale; no layout runs here.
            LayoutPending = true;
        }

        /// <summary>
        /// Overflow compares the content extents with the data area, which already excludes
        /// headers, filter bar, footer, frozen strip and any bar shown in the previous pass.
        /// </summary>
        internal virtual bool HasVerticalOverflow() => RowAxisExtent > ScrollableBounds.Height;
        internal virtual bool HasHorizontalOverflow() => ColumnAxisExtent > ScrollableBounds.Width;

        #endregion

        #region Sizes

        /// <summary>Width of a column with its divider (0 for a hidden one).</summary>
        internal int GetDisplayColumnWidth(int col)
        {
            // Out-of-range indexes measure 0, so callers can sum over any range without checks.
            if (col < 0 || col >= ColumnCount)
                return 0;
            C1DisplayColumn c = DisplayColumns[col];
            // The divider belongs to the column's width: a 100-pixel column with a 1-pixel divider
            // takes 101.
            return c.Visible ? c.Width + c.ColumnDivider.Width : 0;
        }

        /// <summary>Pixel height of a row with its grid line.</summary>
        internal int GetRowPixelHeight(int row)
        {
            // Rows outside Rows get ContentWidth rather than 0, so unmeasured rows still take
            // space.
            if (row < 0 || row >= Rows.Count)
                return ContentWidth;
            ViewRow r = Rows[row];
            if (!r.Visible)
                return 0;
            // A row with no height of its own also falls back to ContentWidth; otherwise a row 20
            // high with a 1-pixel grid line takes 21.
            return r.Height > 0 ? r.Height + GridLineStyle.Width : ContentWidth;
        }

        internal int GetSplitWidth() => ClientArea.Width;

        internal virtual int GetSplitHeight(C1TrueDBGrid grid) => ClientArea.Height;

        /// <summary>Width of the fixed part in front of a row's scrolling columns.</summary>
        internal int GetShellRowWidth() => FrozenOffset;

        #endregion

        #region Positions

        /// <summary>
        /// Rows outside Rows are treated as offset 0.
        /// </summary>
        internal virtual int GetRowOffset(int row) => row >= 0 && row < Rows.Count ? Rows[row].Offset : 0;

        /// <summary>
        /// No range check: the caller must pass a valid column index.
        /// </summary>
        internal virtual int GetColumnOffset(int col) => DisplayColumns[col].PositionX;

        /// <summary>
        /// Turns a row-axis offset into a screen Y: data area top plus the row's offset, minus the
        /// scroll offset passed in.
        /// </summary>
        internal int GetRowPosition(int row, int offset) => ScrollableBounds.Top + GetRowOffset(row) - offset;

        internal virtual int GetRowTop(int row) => GetRowPosition(row, TopOffset);

        /// <summary>Left of a column on screen (frozen columns do not scroll).</summary>
        internal virtual int GetColumnLeft(int col, int leftCol)
        {
            // Frozen columns ignore ScrollLeft. ScrollableBounds.Left has already been moved right
            // by the frozen strip, so subtracting FrozenOffset brings the column back into that
            // strip: with Left 170, FrozenOffset 110 and PositionX 50, the column starts at 110.
            if (col <= LastFrozenColumn)
                return ScrollableBounds.Left - FrozenOffset + DisplayColumns[col].PositionX;
            // Scrolling columns shift left by the scroll offset passed in: with Left 170,
            // PositionX 300 and leftCol 250, the column starts at 220.
            return ScrollableBounds.Left + GetColumnOffset(col) - leftCol;
        }

        /// <summary>Left of a record on screen, in layouts that place records side by side.</summary>
        internal int GetRowLeft(int row) => GetColumnLeft(row, TopOffset);

        /// <summary>Position of a column relative to the scrolled data area.</summary>
        internal int GetColumnPosition(int col) => col < 0 || col >= ColumnCount ? -1 : DisplayColumns[col].PositionX - ScrollLeft;

        internal virtual int GetColumnTop(C1DisplayColumn dc) => 0;
        internal virtual int GetColumnHeaderOffset(C1DisplayColumn col) => GetColumnTop(col);

        /// <summary>How far a column's bottom lies below the data area.</summary>
        internal virtual int GetOverflowBelow(int row) => 0;

        /// <summary>The top of the column's cell in the current row.</summary>
        internal int GetCellTop(C1DisplayColumn col)
        {
            // The column is looked up by reference; a column not in DisplayColumns gives -1.
            int i = DisplayColumns.IndexOf(col);
            return i < 0 ? -1 : GetCellBounds2(CurrentRow, i).Top;
        }

        #endregion

        #region Rectangles

        /// <summary>A cell's rectangle including its grid line and divider.</summary>
        internal virtual Rectangle GetCellBounds2(int row, int col) => GetSubRowCellRect(row, col);

        internal virtual Rectangle GetSubRowCellRect(int row, int col) => ComputeRecord(row, col);

        internal virtual Rectangle ComputeRecord(int row, int col)
        {
            // Out-of-range columns give an empty rectangle, which ClipRowRect and the visibility
            // tests then handle as zero size.
            if (col < 0 || col >= ColumnCount)
                return Rectangle.Empty;
            Rectangle r = new Rectangle(GetColumnLeft(col, ScrollLeft), GetRowTop(row), GetDisplayColumnWidth(col), GetRowPixelHeight(row));
            // A merged cell stretches from the top of the range's first row to the bottom of its
            // last: for rows 3 to 5, Y is row 3's top and Height is row 5's bottom minus that.
            if (IsMergedCell(row, col))
            {
                Split.CellRange range = GetMergedRange(row, col);
                int bottom = GetRowTop(range.r2) + GetRowPixelHeight(range.r2);
                r.Y = GetRowTop(range.r1);
                r.Height = bottom - r.Y;
            }
            return r;
        }

        /// <summary>The cell's rectangle (public: bounds of a visible cell).</summary>
        public virtual Rectangle GetCellBounds(int row, int col) => GetCellBounds2(row, col);

        internal virtual Rectangle GetContentRect(int row, int col) => GetCellBounds(row, col);

        /// <summary>The cell's rectangle without its grid line and divider.</summary>
        internal virtual Rectangle GetInnerCellRect(int row, int col)
        {
            // The content rectangle still includes the divider and grid line; both are taken off
            // the right and bottom edges.
            Rectangle r = GetContentRect(row, col);
            if (col >= 0 && col < ColumnCount)
                r.Width -= DisplayColumns[col].ColumnDivider.Width;
            // The grid line comes off even for an out-of-range column, whose rectangle is empty.
            r.Height -= GridLineStyle.Width;
            return r;
        }

        internal virtual Rectangle GetCellRect(int row, int col) => GetInnerCellRect(row, col);

        internal virtual Rectangle GetEditRect(int row, int col) => GetInnerCellRect(row, col);

        /// <summary>Where the editor of the current cell goes.</summary>
        internal virtual Rectangle GetCellRectangle(Style style) => GetEditRect(CurrentRow, CurrentColumn);

        /// <summary>
        /// Cuts a cell to the scrolling data area; a cell wholly outside it gives an empty
        /// rectangle.
        /// </summary>
        protected internal virtual Rectangle ClipRowRect(Rectangle cellBounds) => Rectangle.Intersect(cellBounds, ScrollableBounds);

        /// <summary>A column's header cell.</summary>
        internal virtual Rectangle GetHeaderBounds(int col) => GetHeaderCellRect(col);

        internal virtual Rectangle GetHeaderCellRect(int col) => GetHeaderRect(col);

        internal virtual Rectangle GetHeaderRect(int col)
        {
            // The header cell uses the same left edge and width as the column's data cells, so
            // header and cells stay aligned while scrolling.
            if (col < 0 || col >= ColumnCount)
                return Rectangle.Empty;
            return new Rectangle(GetColumnLeft(col, ScrollLeft), SplitBounds.Top, GetDisplayColumnWidth(col), CaptionHeight);
        }

        public virtual Rectangle GetHeaderCellBounds(int col) => GetHeaderBounds(col);

        /// <summary>A column's footer cell.</summary>
        internal Rectangle GetColumnFooterRect(int col) => GetFooterRect(col);

        internal virtual Rectangle GetFooterRect(int col) => GetFooterRowRect(col);

        internal virtual Rectangle GetFooterRowRect(int col)
        {
            if (col < 0 || col >= ColumnCount)
                return Rectangle.Empty;
            // The footer cell uses the same left edge and width as the column's data cells.
            return new Rectangle(GetColumnLeft(col, ScrollLeft), FooterRect.Top, GetDisplayColumnWidth(col), FooterHeight);
        }

        /// <summary>A column's filter bar cell.</summary>
        protected internal virtual Rectangle getFilterRect(int col)
        {
            if (col < 0 || col >= ColumnCount)
                return Rectangle.Empty;
            // Filter cells follow the same columns as the data cells and take the filter bar's top
            // and height from updateHeaderRect.
            return new Rectangle(GetColumnLeft(col, ScrollLeft), filterRect.Top, GetDisplayColumnWidth(col), filterRect.Height);
        }

        /// <summary>A row's record selector (-1: the header corner, -2: the footer corner).</summary>
        internal virtual Rectangle GetRowBounds(int row) => GetColCellRect(row);

        internal virtual Rectangle GetColCellRect(int row)
        {
            // Record selectors sit at the split's left edge with the width reserved in
            // UpdateViewBounds; the row argument chooses only Y and height.
            Rectangle r = new Rectangle(ClientArea.Left, 0, EffectiveHeaderDividerHeight, 0);
            if (row >= 0)
            {
                r.Y = GetRowTop(row);
                r.Height = GetRowPixelHeight(row);
            }
            else if (row == -1)
            {
                // The header corner spans from the header band's top to the data area's top, so it
                // covers the filter bar as well.
                r.Y = SplitBounds.Top;
                r.Height = ScrollableBounds.Top - SplitBounds.Top;
            }
            else
            {
                // Every negative value other than -1 gives the footer corner.
                r.Y = FooterRect.Top;
                r.Height = FooterRect.Height;
            }
            return r;
        }

        /// <summary>The area selection highlights cover.</summary>
        internal virtual Rectangle GetSelectionBounds() => Rectangle.Union(ScrollableBounds, FrozenDataRect.IsEmpty ? ScrollableBounds : FrozenDataRect);

        internal virtual Rectangle GetHeaderAreaBounds() => SplitBounds;

        /// <summary>Whether the cell belongs to a merged range (consecutive equal values).</summary>
        internal bool IsMergedCell(int row, int col)
        {
            // Out-of-range cells and columns without a Merge setting never merge, so the row scan
            // in GetMergedRange is skipped for them.
            if (col < 0 || col >= ColumnCount || row < 0 || row >= RowCount)
                return false;
            if (DisplayColumns[col].Merge == MergeEnum.None)
                return false;
            Split.CellRange r = GetMergedRange(row, col);
            // The range always holds the cell itself, so only a range of more than one row counts
            // as merged.
            return r.r1 != r.r2;
        }

        /// <summary>The merged range of equal values around the cell.</summary>
        internal Split.CellRange GetMergedRange(int row, int col)
        {
            // Cells compare by their text. Null data gives a null string, and two nulls compare
            // equal, so empty cells next to each other merge too.
            string text = GetData(row, DisplayColumns[col], -1)?.ToString();
            int first = row, last = row;
            // The range grows up, then down, one row at a time and stops at the first hidden row
            // or differing value. With texts A, B, B, B, C in rows 0 to 4, row 2 gives rows 1 to
            // 3.
            while (first > 0 && Rows[first - 1].Visible && shouldMerge(text, row, col, first - 1 - row))
                first--;
            while (last + 1 < RowCount && Rows[last + 1].Visible && shouldMerge(text, row, col, last + 1 - row))
                last++;
            return new Split.CellRange(first, col, last, col);
        }

        /// <summary>Whether the row at offset r from rowId merges with its text.</summary>
        protected internal virtual bool shouldMerge(string text, int rowId, int colIndex, int r)
        {
            // r is relative to rowId; GetMergedRange passes first-1-row, so other is the row just
            // above the range.
            int other = rowId + r;
            if (other < 0 || other >= RowCount)
                return false;
            return GetData(other, DisplayColumns[colIndex], -1)?.ToString() == text;
        }

        /// <summary>Whether a cell is drawn by another cell (merged below its first row).</summary>
        internal virtual bool ShouldSkipCell(int row, int col)
        {
            // Cells below a range's first row are covered by the merged cell and skipped, except
            // in the top row, so a range whose first row has scrolled off still has a row to draw
            // it.
            return IsMergedCell(row, col) && GetMergedRange(row, col).r1 != row && row != GetTopRowIndex();
        }

        #endregion

        #region Visible ranges

        internal int NextVisibleColumn(int col)
        {
            // The search includes col itself and starts at 0 for negative input; -1 means no
            // visible column at or after col.
            for (int i = Math.Max(col, 0); i < ColumnCount; i++)
                if (DisplayColumns[i].Visible)
                    return i;
            return -1;
        }

        internal int PreviousVisibleColumn(int col)
        {
            // Searches back from col inclusive, clamped to the last column; -1 means none.
            for (int i = Math.Min(col, ColumnCount - 1); i >= 0; i--)
                if (DisplayColumns[i].Visible)
                    return i;
            return -1;
        }

        internal int GetVisibleColumnPos(int col) => NextVisibleColumn(col);
        internal int GetFirstVisibleColIndex(int col) => NextVisibleColumn(col);
        internal int GetAlternatingPosition(int col) => PreviousVisibleColumn(col);
        internal int GetLastVisibleColIndex(int col) => PreviousVisibleColumn(col);
        internal int GetLastVisibleColumnUpTo(int col) => PreviousVisibleColumn(col);

        internal int GetVisibleColumnIndex(int col)
        {
            // Falls forward first, then back, so -1 comes only when no column is visible at all.
            if (col >= 0 && col < ColumnCount && DisplayColumns[col].Visible)
                return col;
            int next = NextVisibleColumn(col);
            return next >= 0 ? next : PreviousVisibleColumn(col);
        }

        internal int FindFocusableColumn(int from)
        {
            // A focusable column must be visible and allow focus; -1 when none at or after from.
            for (int i = Math.Max(from, 0); i < ColumnCount; i++)
                if (DisplayColumns[i].Visible && DisplayColumns[i].AllowFocus)
                    return i;
            return -1;
        }

        internal int GetLeftColumn(int split) => NextVisibleColumn(0);
        internal int GetLeftCol(int split) => GetFirstVisibleColumn(false);
        protected internal virtual int newLeft(int colIndex) => GetFirstVisibleColumn(false);
        internal int GetFirstVisibleSplitColumn(int split, bool includeFrozen) => FindFirstVisibleColumn(ScrollLeft, includeFrozen);
        internal int GetLastVisibleSplitColumn(bool includeFrozen) => FindLastVisibleColumn(includeFrozen);

        /// <summary>The last record on screen (records side by side) or the last visible row.</summary>
        internal int GetRightmostVisibleColumn() => GetBottomRowIndex();

        internal int GetVisibleRowPos(int row)
        {
            // Bounded by RowCount and Rows.Count together, like ComputeRowSizes; -1 when no
            // visible row follows.
            for (int i = Math.Max(row, 0); i < RowCount && i < Rows.Count; i++)
                if (Rows[i].Visible)
                    return i;
            return -1;
        }

        internal int GetPreviousVisibleRowPos(int row)
        {
            for (int i = Math.Min(row, Math.Min(RowCount, Rows.Count) - 1); i >= 0; i--)
                if (Rows[i].Visible)
                    return i;
            return -1;
        }

        internal int LastViewRowIndex(int row) => GetVisibleRowPos(row);
        internal int FirstViewRowIndex(int row) => GetPreviousVisibleRowPos(row);

        internal void ResetTopBottomRow()
        {
            // Layout and every change of the row offset clear both cached rows.
            CachedTopRow = CachedBottomRow = -1;
        }

        #endregion

        #region Visibility tests

        internal virtual bool IsRowOutOfVerticalView(int row) => IsRowOutOfView(row);
        internal virtual bool IsRowOutOfView(int row) => IsRowClipped(row);

        internal virtual bool IsRowClipped(int row)
        {
            // A row is measured through a real cell, the current column clamped into range, so
            // merged ranges count in its height.
            Rectangle r = GetCellBounds2(row, Math.Max(0, Math.Min(CurrentColumn, ColumnCount - 1)));
            if (ColumnCount == 0)
                r = new Rectangle(ScrollableBounds.Left, GetRowTop(row), 1, GetRowPixelHeight(row));
            // A row only partly on screen counts as clipped.
            return r.Bottom > ScrollableBounds.Bottom || r.Top < ScrollableBounds.Top;
        }

        internal virtual bool IsColumnOffscreen(int col) => IsColumnOutOfHorizontalView(col);

        internal virtual bool IsColumnOutOfHorizontalView(int col)
        {
            // Frozen columns do not scroll, so they are never out of view.
            if (col <= LastFrozenColumn)
                return false;
            Rectangle r = GetHeaderRect(col);
            // Measured with the header rectangle, which shares the column's left and width; a
            // partly shown column counts as out of view.
            return r.Right > ScrollableBounds.Right || r.Left < ScrollableBounds.Left;
        }

        internal virtual bool IsColumnIntersecting(int col, Rectangle rect)
        {
            Rectangle r = GetHeaderRect(col);
            // Edges touching count as intersecting.
            return r.Right >= rect.Left && r.Left <= rect.Right;
        }

        internal virtual bool CanFitColumnInView(int col)
        {
            // Sums from col to the last column and fails as soon as the total passes the data
            // area's width, so true means col and every column after it fit.
            int width = 0;
            for (int c = col; c < ColumnCount; c++)
            {
                width += GetDisplayColumnWidth(c);
                if (width > ScrollableBounds.Width)
                    return false;
            }
            return true;
        }

        internal virtual bool SupportsHorizSplit(int split, int row) => true;

        #endregion

        #region Scrolling

        /// <summary>Whether records lie side by side (inverted and form layouts): rows scroll horizontally.</summary>
        internal bool RecordsSideBySide => this is GridSplitView;

        /// <summary>Sets the row-axis offset, clamped to the rows' extent.</summary>
        internal void SetTopOffset(int offset)
        {
            // The limit is taken along the axis the records run on: width when records lie side by
            // side, height otherwise. With RowAxisExtent 500 and a height of 200, offsets clamp to
            // 0..300, so 450 becomes 300 and -10 becomes 0.
            int max = Math.Max(0, RowAxisExtent - (RecordsSideBySide ? ScrollableBounds.Width : ScrollableBounds.Height));
            TopOffset = Math.Max(0, Math.Min(offset, max));
            // Changing the offset moves the top and bottom rows, so their caches are cleared
            // before anyone reads them.
            ResetTopBottomRow();
            OnScrollPositionChanged(0);
            InvalidateClientRect();
        }

        /// <summary>Sets the column-axis offset, clamped to the columns' extent.</summary>
        internal void SetScrollLeft(int offset)
        {
            // The mirror of SetTopOffset: with records side by side the columns run down the
            // screen, so the height limits them.
            int max = Math.Max(0, ColumnAxisExtent - (RecordsSideBySide ? ScrollableBounds.Height : ScrollableBounds.Width));
            ScrollLeft = Math.Max(0, Math.Min(offset, max));
            // The first, last and right column caches depend on ScrollLeft.
            CachedLeftColumn = CachedRightColumn = CachedLastColumn = -1;
            OnScrollPositionChanged(1);
            InvalidateClientRect();
        }

        internal virtual void OnScrollPositionChanged(int band)
        {
            // An open editor follows its cell, or its filter cell while filtering, so it does not
            // stay at the old position on screen.
            if (IsEditing)
                editor?.UpdateBounds(FilterActive ? getFilterRect(CurrentColumn) : GetCellRectangle(RowStyle));
        }

        internal virtual void SyncVerticalScroll()
        {
            // With no overflow the offset goes back to 0; otherwise the current offset is clamped
            // again to the new extent, which may have shrunk.
            SetTopOffset(HasVerticalOverflow() ? TopOffset : 0);
            SetVerticalScrollValue(TopOffset);
        }

        internal virtual void SyncHorizontalScroll()
        {
            SetScrollLeft(HasHorizontalOverflow() ? ScrollLeft : 0);
            SetScrollPosition(ScrollLeft);
        }

        /// <summary>
        /// Keeps bar values between the bar's Minimum and Maximum.
        /// </summary>
        internal virtual int ClampVerticalScroll(int offset) => Math.Max(VerticalBar.Minimum, Math.Min(offset, VerticalBar.Maximum));

        internal virtual void SetVerticalScrollValue(int offset)
        {
            // A hidden bar keeps its old value; SyncVerticalScroll sets it again after the next
            // layout.
            if (VerticalBar.Visible)
                VerticalBar.Value = ClampVerticalScroll(offset);
        }

        /// <summary>
        /// Only the top is clamped here; SetScrollPosition then applies the Minimum.
        /// </summary>
        internal virtual int ClampScrollPosition(int offset) => Math.Min(offset, HorizontalBar.Maximum);

        internal virtual void SetScrollPosition(int offset)
        {
            if (HorizontalBar.Visible)
                HorizontalBar.Value = Math.Max(HorizontalBar.Minimum, ClampScrollPosition(offset));
        }

        internal virtual void UpdateScrollBarLayout()
        {
            // When vertical splitting is allowed the bar starts below a gap for the split box: a
            // divider 4 wide gives 4*2+2 = 10 pixels.
            int split = AllowVerticalSplit ? SplitDividerWidth * 2 + 2 : 0;
            VerticalBar.Location = new Point(ClientArea.Right - VerticalBar.Width, ClientArea.Top + split);
            // The bar stops above the horizontal bar when that one is shown, so the corner stays
            // free.
            VerticalBar.Length = ClientArea.Height - split - (HorizontalBar.LayoutVisible ? HorizontalBar.Height : 0);
        }

        internal virtual void UpdateVerticalScrollRange()
        {
            VerticalBar.Minimum = 0;
            // Maximum is the last pixel of the content; a page is the data area's height, so with
            // extent 500 and height 200 the range is 0..499 with pages of 200, while SetTopOffset
            // caps offsets at 300.
            VerticalBar.Maximum = Math.Max(0, RowAxisExtent - 1);
            VerticalBar.LargeChange = Math.Max(1, ScrollableBounds.Height);
            // Both changes are kept at 1 or more, even for an empty area.
            VerticalBar.SmallChange = Math.Max(1, ScrollOffset);
        }

        internal virtual void UpdateHorizontalScrollRange()
        {
            HorizontalBar.Minimum = 0;
            // The same scheme as the vertical range, with the width as the page and a 1-pixel
            // small step.
            HorizontalBar.Maximum = Math.Max(0, ColumnAxisExtent - 1);
            HorizontalBar.LargeChange = Math.Max(1, ScrollableBounds.Width);
            HorizontalBar.SmallChange = 1;
        }

        internal virtual void PropagateVerticalScroll()
        {
            // Other splits showing the same LastEditRow take this offset; each clamps it to its
            // own extent, so their offsets can differ near the end.
            int offset = TopOffset;
            foreach (View view in Grid.Splits)
            {
                if (view != this && view.LastEditRow == LastEditRow)
                {
                    view.SetTopOffset(offset);
                    view.SetVerticalScrollValue(view.TopOffset);
                }
            }
        }

        internal virtual void PropagateHorizontalScroll()
        {
            // Splits in the same VerticalSplitGroup share the column offset; each clamps it to its
            // own ColumnAxisExtent.
            int offset = ScrollLeft;
            foreach (View view in Grid.Splits)
            {
                if (view != this && view.VerticalSplitGroup == VerticalSplitGroup)
                {
                    view.SetScrollLeft(offset);
                    view.SetScrollPosition(view.ScrollLeft);
                }
            }
        }

        internal virtual void NotifySplitChanged(int value, int offset)
        {
            // A split change triggers a full relayout and repaint.
            RecalcLayout(false);
            InvalidateGrid();
        }

        internal virtual void NotifySplitChangedBase(int value, int offset) => NotifySplitChanged(value, offset);

        internal virtual void ResetSplitState()
        {
            // Sets the fields directly: no clamping, no bar update and no repaint, unlike
            // SetTopOffset and SetScrollLeft.
            TopOffset = ScrollLeft = 0;
        }

        /// <summary>Keeps the scroll bars and neighbour splits in step after a split is resized.</summary>
        internal void PropagateScroll()
        {
            // Vertical first, then horizontal; each runs on its own set of splits.
            PropagateVerticalScroll();
            PropagateHorizontalScroll();
        }

        /// <summary>Whether a scroll may go on (hierarchical views drop their child list subscriptions).</summary>
        internal virtual bool TryCommitScroll() => true;

        internal virtual void HandleScroll(ScrollEventArgs e)
        {
            // Anything not horizontal scrolls the rows.
            if (e.ScrollOrientation == ScrollOrientation.HorizontalScroll)
                HandleHorizontalScroll(e);
            else
                HandleVerticalScroll(e);
        }

        /// <summary>
        /// The wheel always scrolls the rows, whatever the event says.
        /// </summary>
        internal virtual void HandleScrollWheel(ScrollEventArgs e) => HandleVerticalScroll(e);

        /// <summary>Scrolls the rows (row axis): by a row, a page, or to the thumb.</summary>
        internal virtual void HandleVerticalScroll(ScrollEventArgs e)
        {
            // A refused scroll leaves offsets and bars as they are.
            if (!TryCommitScroll())
                return;
            int top = GetTopRowIndex();
            int offset = TopOffset;
            switch (e.Type)
            {
                // Aligns the next visible row after the top row with the top; when there is none
                // the offset does not change.
                case ScrollEventType.SmallIncrement:
                    int next = GetVisibleRowPos(top + 1);
                    offset = next >= 0 ? GetRowOffset(next) : offset;
                    break;
                case ScrollEventType.SmallDecrement:
                    // If the top row is partly scrolled off it is aligned first, otherwise the row
                    // before it. With 20-pixel rows and TopOffset 30, the top row 1 (offset 20) is
                    // partly hidden, so the offset becomes 20; at TopOffset 40 the top row 2 is
                    // whole, so row 1 is used and the offset becomes 20.
                    int prev = GetPreviousVisibleRowPos(top - (GetRowOffset(top) < TopOffset ? 0 : 1));
                    // No previous visible row means scrolling to the very top.
                    offset = prev >= 0 ? GetRowOffset(prev) : 0;
                    break;
                case ScrollEventType.LargeIncrement:
                    // Pages move by the data area's height; SetTopOffset clamps overshoot at
                    // either end.
                    offset += ScrollableBounds.Height;
                    break;
                case ScrollEventType.LargeDecrement:
                    offset -= ScrollableBounds.Height;
                    break;
                case ScrollEventType.First:
                    offset = 0;
                    break;
                case ScrollEventType.Last:
                    // The whole extent is passed and SetTopOffset clamps it down to the last page.
                    offset = RowAxisExtent;
                    break;
                case ScrollEventType.ThumbTrack:
                case ScrollEventType.ThumbPosition:
                    offset = e.NewValue;
                    break;
                default:
                    // Other event types, such as the end of a scroll, change nothing.
                    return;
            }
            // Clamp first, then feed the clamped TopOffset to the bar and to linked splits, so all
            // agree on the same value.
            SetTopOffset(offset);
            SetVerticalScrollValue(TopOffset);
            PropagateVerticalScroll();
        }

        /// <summary>Scrolls the columns (column axis).</summary>
        internal virtual void HandleHorizontalScroll(ScrollEventArgs e)
        {
            switch (e.Type)
            {
                case ScrollEventType.SmallDecrement:
                    ScrollToPreviousColumn(e);
                    break;
                case ScrollEventType.SmallIncrement:
                    // Steps to the first visible column after the current first column; next is -1
                    // when none remains, and the test then stops the scroll.
                    int first = FindFirstVisibleColumn(ScrollLeft);
                    int next = NextVisibleColumn(first + 1);
                    if (next > first)
                        goTo(DisplayColumns[next].PositionX);
                    // Called for small forward steps whether or not the columns moved.
                    AdjustHorizontalScroll();
                    break;
                case ScrollEventType.LargeIncrement:
                    // Pages move by the data area's width; goTo clamps overshoot.
                    goTo(ScrollLeft + ScrollableBounds.Width);
                    break;
                case ScrollEventType.LargeDecrement:
                    goTo(ScrollLeft - ScrollableBounds.Width);
                    break;
                case ScrollEventType.ThumbTrack:
                case ScrollEventType.ThumbPosition:
                    goTo(e.NewValue);
                    break;
                case ScrollEventType.First:
                    goTo(0);
                    break;
                case ScrollEventType.Last:
                    // The full extent is clamped down to the last page by SetScrollLeft.
                    goTo(ColumnAxisExtent);
                    break;
            }
        }

        internal virtual void AdjustHorizontalScroll()
        {
        }

        internal virtual void ScrollToPreviousColumn(ScrollEventArgs e)
        {
            // If the first column on screen is partly scrolled off it is aligned first, otherwise
            // the visible column before it.
            int first = FindFirstVisibleColumn(ScrollLeft);
            int target = DisplayColumns.Count > 0 && first >= 0 && DisplayColumns[first].PositionX < ScrollLeft ? first : PreviousVisibleColumn(first - 1);
            // A frozen target, or -1 when no earlier visible column exists, scrolls to 0, where
            // the first scrolling column starts.
            goTo(target > LastFrozenColumn ? DisplayColumns[target].PositionX : 0);
        }

        /// <summary>Scrolls the columns to an offset.</summary>
        internal void goTo(int offset)
        {
            // Clamp, then move the bar to the clamped value, then carry it to the other splits in
            // the group.
            SetScrollLeft(offset);
            SetScrollPosition(ScrollLeft);
            PropagateHorizontalScroll();
        }

        /// <summary>Scrolls so that the column is the first scrolling one.</summary>
        internal void gotoCol(int col)
        {
            // Frozen columns never scroll, so they are left alone.
            if (col > LastFrozenColumn && col < ColumnCount)
                goTo(DisplayColumns[col].PositionX);
        }

        /// <summary>Scrolls so that the column's right edge is on screen.</summary>
        internal void moveRightEdgeToVisible(int col)
        {
            // The offset puts the column's right edge at the view's right: PositionX 300, width
            // 120 and a view 350 wide give 70.
            if (col > LastFrozenColumn && col < ColumnCount)
                goTo(DisplayColumns[col].PositionX + GetDisplayColumnWidth(col) - ScrollableBounds.Width);
        }

        /// <summary>Scrolls a column into view.</summary>
        internal virtual void ScrollColumnIntoView(int col)
        {
            // Frozen and out-of-range columns need no scrolling.
            if (col <= LastFrozenColumn || col >= ColumnCount)
                return;
            C1DisplayColumn c = DisplayColumns[col];
            // A column cut off on the left is aligned with the left edge.
            if (c.PositionX < ScrollLeft)
                gotoCol(col);
            else if (c.PositionX + GetDisplayColumnWidth(col) > ScrollLeft + ScrollableBounds.Width)
            {
                // A column wider than the view cannot fit whole, so its left edge is shown rather
                // than its right.
                if (GetDisplayColumnWidth(col) > ScrollableBounds.Width)
                    gotoCol(col);
                else
                    moveRightEdgeToVisible(col);
            }
        }

        internal void ScrollToColumn(int col) => ScrollColumnIntoView(col);

        /// <summary>Scrolls a row into view.</summary>
        internal void EnsureRowVisible(int row)
        {
            // With records side by side a record takes a column's place, so the row index is
            // handled as a column index.
            if (RecordsSideBySide)
            {
                // ScrollColumnIntoView puts the record's right edge at the view's right edge.
                if (IsColumnOffscreen(row))
                    ScrollColumnIntoView(row);
                return;
            }
            // Rows outside Rows are ignored.
            if (row < 0 || row >= Rows.Count)
                return;
            int top = GetRowOffset(row);
            int height = GetRowPixelHeight(row);
            // A row above the view goes to the top; one below is brought up until its bottom meets
            // the view's bottom. With TopOffset 100, a view 200 high and a row at 280 that is 40
            // high, 320 > 300 gives an offset of 120.
            if (top < TopOffset)
                SetTopOffset(top);
            else if (top + height > TopOffset + ScrollableBounds.Height)
                SetTopOffset(top + height - ScrollableBounds.Height);
            else
                return;
            // Reached only when the offset changed, so a visible row leaves the bar and other
            // splits alone.
            SetVerticalScrollValue(TopOffset);
            PropagateVerticalScroll();
        }

        /// <summary>Scrolls so that the row is the top row.</summary>
        internal void SetTopRow(int row)
        {
            if (row < 0 || row >= Rows.Count)
                return;
            // Near the end the clamp in SetTopOffset may stop the row short of the top.
            SetTopOffset(GetRowOffset(row));
            SetVerticalScrollValue(TopOffset);
            PropagateVerticalScroll();
        }

        internal void ScrollToBottom()
        {
            // SetTopOffset clamps the full extent down to the last page.
            SetTopOffset(RowAxisExtent);
            SetVerticalScrollValue(TopOffset);
        }

        /// <summary>Scrolls during a column drag when the mouse nears the data area's edges.</summary>
        internal void UpdateAutoscroll()
        {
            // The mouse position is converted from screen to this view's coordinates before
            // comparing it with the data area.
            Point p = PointToClientCoords(Control.MousePosition);
            // Within 8 pixels of either edge the columns move 10 pixels per call. The left side
            // stops at offset 0, and the right side relies on the clamp in SetScrollLeft.
            if (p.X < ScrollableBounds.Left + 8 && ScrollLeft > 0)
                goTo(ScrollLeft - 10);
            else if (p.X > ScrollableBounds.Right - 8)
                goTo(ScrollLeft + 10);
        }

        #endregion
    }
}
