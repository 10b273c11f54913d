/*
 * Lays out a grid split with the axes swapped: display columns are stacked top to bottom as
 * horizontal bands (PositionY, Height), and records are placed left to right as vertical strips
 * (Rows[].Offset, Width). UpdateViewBounds carves ClientRect into an optional split marker row, a
 * record selector strip, a frozen area for columns up to LastFrozenColumn and a scrollable area,
 * and OffsetForCaptionWidth and ReduceForScrollBars narrow those rectangles further.
 * ComputeRowOffsets and ComputeRowSizes fill the positions that hit testing, painting and
 * scrolling read back. UpdateResizeCursor sets PendingColumn or PendingRow, and the End*Resizing
 * methods apply the new size, raise the grid's resize event and restore the old size on cancel.
 * ScrollLeft carries the vertical offset and TopOffset the horizontal one, and the last visible
 * column and bottom record are cached until set back to -1.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.TrueDBGrid;
using C1.Win.TrueDBGrid.BaseGrid;
using View = C1.Win.TrueDBGrid.BaseGrid.View;

/// <summary>
/// Many parameters named row or col carry the other axis's index; each method's body shows which
/// index is meant.
/// </summary>
internal class GridSplitView : Split
{
    /// <summary>
    /// Width of the heading strip on the left. ComputeWidths sets it from GridCaptionWidth, or from
    /// the widest visible column plus its divider when that is 0, and sets it to 0 when
    /// ColumnHeaders is off.
    /// </summary>
    protected internal int CaptionWidth;
    /// <summary>
    /// Width of a record strip that has no width of its own. It comes from GridColumnWidth, or from
    /// CaptionWidth when that is 0, and GetColumnWidth adds the grid line width to it.
    /// </summary>
    protected int DefaultColumnWidth;
    /// <summary>
    /// Summed Height plus divider of the visible frozen columns, set by ComputeFixedArea;
    /// UpdateViewBounds uses it as FrozenDataRect's height and to push ScrollableBounds down.
    /// </summary>
    protected int FixedHeight;
    /// <summary>
    /// Read by IsKeyAllowed; MoveUpSuppressed and MoveDownSuppressed clear it around the base arrow
    /// handling and set it back to true afterwards.
    /// </summary>
    protected bool AllowKeyNavigation = true;

    internal GridSplitView()
    {
    }

    internal GridSplitView(Frame frame) : base(frame)
    {
    }

    /// <summary>
    /// Resets every heading to near alignment, centers the record selector picture and marks
    /// CachedTopRow, CachedBottomRow and CachedRightColumn as unset (-1), so the first lookups
    /// compute them.
    /// </summary>
    internal GridSplitView(View view) : base(view)
    {
        ResetHeadingAlignment();
        RecordSelectorStyle.BackgroundPictureDrawMode = BackgroundPictureDrawModeEnum.Center;
        CachedTopRow = CachedBottomRow = CachedRightColumn = -1;
    }

    internal override Style GetHeadingStyle(C1DisplayColumn col)
    {
        return col.HeadingStyle.Clone2();
    }

    private void ResetHeadingAlignment()
    {
        for (int i = 0; i < ColumnCount; i++)
        {
            DisplayColumns[i].HeadingStyle.HorizontalAlignment = AlignHorzEnum.Near;
        }
    }

    /// <summary>
    /// The argument is used as a display column index: frozen columns are tested against
    /// FrozenDataRect and the others against ScrollableBounds. The cell is taken at CurrentRow, so
    /// only its vertical band matters, and a column that sticks out above or below even partly
    /// counts as out of view.
    /// </summary>
    internal override bool IsRowOutOfVerticalView(int row)
    {
        Rectangle cellBounds = GetCellBounds2(CurrentRow, row);
        if (row > -1 && row <= LastFrozenColumn)
        {
            if (cellBounds.Bottom > FrozenDataRect.Bottom || cellBounds.Top < FrozenDataRect.Top)
            {
                return true;
            }
        }
        else if (cellBounds.Bottom > ScrollableBounds.Bottom || cellBounds.Top < ScrollableBounds.Top)
        {
            return true;
        }
        return false;
    }

    internal override bool IsColumnOffscreen(int col)
    {
        return IsColumnOutOfHorizontalView(col);
    }

    /// <summary>
    /// col goes in the record slot of GetCellBounds2, so this tests a record strip's left and right
    /// edges against ScrollableBounds; a partly visible record counts as out of view.
    /// </summary>
    internal override bool IsColumnOutOfHorizontalView(int col)
    {
        Rectangle cellBounds = GetCellBounds2(col, CurrentColumn);
        if (cellBounds.Right > ScrollableBounds.Right || cellBounds.Left < ScrollableBounds.Left)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Finds the display column whose band contains pt.Y, checking the frozen columns first and
    /// then the range from GetFirstVisibleColumn to FindLastVisibleColumn, and returns it through
    /// row. Only Y is compared, and the edges are inclusive, so a point on a shared border matches
    /// the earlier column.
    /// </summary>
    internal override bool TryGetHeadingAtPoint(Point pt, out int row)
    {
        row = -1;
        if (LastFrozenColumn > -1)
        {
            for (int i = 0; i <= LastFrozenColumn; i++)
            {
                C1DisplayColumn col = DisplayColumns[i];
                if (col != null && col.Visible)
                {
                    // Record 0 only supplies the column's vertical band; for unmerged cells
                    // ComputeCellBounds takes Y and Height from the column alone.
                    Rectangle bounds = GetCellBounds2(0, i);
                    if (pt.Y >= bounds.Top && pt.Y <= bounds.Bottom)
                    {
                        row = i;
                        return true;
                    }
                }
            }
        }
        for (int i = GetFirstVisibleColumn(false); i <= FindLastVisibleColumn(false); i++)
        {
            C1DisplayColumn col = DisplayColumns[i];
            if (col != null && col.Visible)
            {
                Rectangle bounds = GetCellBounds2(0, i);
                if (pt.Y >= bounds.Top && pt.Y <= bounds.Bottom)
                {
                    row = i;
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// The value put in column is a record index. The loop walks the visible records from
    /// GetTopRowIndex to GetBottomRowIndex and returns the first one whose strip contains pt.X.
    /// Each strip is stretched to the full height of the frozen plus scrollable area and then
    /// intersected with it, which trims a partly scrolled strip to the visible part before the X
    /// test.
    /// </summary>
    internal override bool TryGetColumnAtX(Point pt, out int column)
    {
        column = -1;
        Rectangle cellBounds = ScrollableBounds;
        if (LastFrozenColumn > -1)
        {
            cellBounds = Rectangle.Union(FrozenDataRect, ScrollableBounds);
        }
        // i >= 0 ends the loop at once when GetTopRowIndex returns -1; GetBottomRowIndex runs on
        // every pass and returns CachedBottomRow once that is set.
        for (int i = GetTopRowIndex(); i >= 0 && i <= GetBottomRowIndex(); i++)
        {
            Rectangle bounds = ComputeCellBounds(i, GetFirstVisibleColumn(false));
            bounds.Y = cellBounds.Y;
            bounds.Height = cellBounds.Height;
            bounds.Intersect(cellBounds);
            if (pt.X >= bounds.Left && pt.X <= bounds.Right)
            {
                column = i;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only Y is tested, against the whole ClientRect, headings and selector strip included.
    /// </summary>
    internal override bool IsPointOutsideRows(Point pt)
    {
        return (pt.Y < ClientRect.Top || pt.Y > ClientRect.Bottom);
    }

    /// <summary>
    /// Same search as TryGetHeadingAtPoint, but without the null and Visible checks; -1 when no
    /// band contains pt.Y.
    /// </summary>
    internal override int GetColumnIndexAtY(Point pt)
    {
        if (LastFrozenColumn > -1)
        {
            for (int i = 0; i <= LastFrozenColumn; i++)
            {
                Rectangle bounds = GetCellBounds2(0, i);
                if (pt.Y >= bounds.Top && pt.Y <= bounds.Bottom)
                {
                    return i;
                }
            }
        }
        for (int i = GetFirstVisibleColumn(false); i <= FindLastVisibleColumn(false); i++)
        {
            Rectangle bounds = GetCellBounds2(0, i);
            if (pt.Y >= bounds.Top && pt.Y <= bounds.Bottom)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Full strip width of record col, one grid line included. Indexes past RowCount - 1, and -1,
    /// give 0. In IndividualRows mode a visible record with a positive Width of its own uses it;
    /// otherwise the shared DefaultColumnWidth applies. Example: default 80 and a 1 px line give
    /// 81, and a record with Width 120 gives 121.
    /// </summary>
    protected internal virtual int GetColumnWidth(int col)
    {
        if (col > this.RowCount - 1 || col == -1)
        {
            return 0;
        }
        int w = this.DefaultColumnWidth + GridLineStyle.Width;
        if (AllowRowSizing == RowSizingEnum.IndividualRows && Rows[col].Width > 0 &&
            Rows[col].Visible)
        {
            w = Rows[col].Width + GridLineStyle.Width;
        }
        return w;
    }

    /// <summary>
    /// Every record strip starts at the top of the scrollable area, so the argument is not used.
    /// </summary>
    internal override int GetRowTop(int row)
    {
        return ScrollableBounds.Top;
    }

    /// <summary>
    /// X of record col when the view is scrolled by leftCol pixels. Example: scrollable Left 40,
    /// Offset 160 and leftCol 100 give 100. An empty Rows gives 0.
    /// </summary>
    internal override int GetColumnLeft(int col, int leftCol)
    {
        if (Rows.Count != 0)
        {
            return (ScrollableBounds.Left + Rows[col].Offset - leftCol);
        }
        return 0;
    }

    /// <summary>
    /// Trims only the horizontal extent; Y and Height are kept. Example: Left 30 against a bound of
    /// 40 moves X to 40 and takes 10 off Width. A rect that starts past the right bound ends with a
    /// negative width, which the record loop in UpdateResizeCursor stops on.
    /// </summary>
    private Rectangle ClipToScrollableBounds(Rectangle rect)
    {
        if (rect.Left < ScrollableBounds.Left)
        {
            int offset = ScrollableBounds.Left - rect.Left;
            rect.X = ScrollableBounds.Left;
            rect.Width -= offset;
        }
        if (rect.Right > ScrollableBounds.Right)
        {
            rect.Width = ScrollableBounds.Right - rect.Left;
        }
        return rect;
    }

    protected internal override Rectangle ClipRowRect(Rectangle cellBounds)
    {
        return ClipToScrollableBounds(cellBounds);
    }

    /// <summary>
    /// Cell bounds minus the column divider along the bottom and the grid line along the right,
    /// leaving the area inside the lines.
    /// </summary>
    internal override Rectangle GetCellRect(int row, int col)
    {
        Rectangle bounds = GetCellBounds2(row, col);
        C1DisplayColumn c = DisplayColumns[col];
        bounds.Height -= c.ColumnDivider.Width;
        bounds.Width -= GridLineStyle.Width;
        return bounds;
    }

    /// <summary>
    /// col is used as a record index, and only the horizontal overlap of its strip with rect
    /// decides. Touching edges count as intersecting.
    /// </summary>
    internal override bool IsColumnIntersecting(int col, Rectangle rect)
    {
        int left = GetRowLeft(col);
        int width = GetColumnWidth(col);
        GetRowTop(col);
        GetRowPixelHeight(col);
        if (left > rect.Right || left + width < rect.Left)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Unmerged rectangle for record row and display column col. The vertical band comes from the
    /// column: PositionY inside FrozenDataRect for frozen columns, or inside ScrollableBounds moved
    /// up by ScrollLeft for the others, with Height plus divider. The horizontal extent comes from
    /// the record through GetRowLeft and GetColumnWidth. Example: scrollable Top 50, ScrollLeft 20
    /// and PositionY 60 give Y 90. A col out of range gives Rectangle.Empty.
    /// </summary>
    private Rectangle ComputeCellBounds(int row, int col)
    {
        if (col < 0 || DisplayColumns.Count <= col)
        {
            return Rectangle.Empty;
        }
        var cellBounds = Rectangle.Empty;
        if (col <= LastFrozenColumn)
        {
            cellBounds = FrozenDataRect;
        }
        else
        {
            cellBounds = ScrollableBounds;
            // Frozen columns are not shifted, so they stay put while the other columns scroll
            // vertically.
            cellBounds.Y -= ScrollLeft;
        }
        C1DisplayColumn c = DisplayColumns[col];
        cellBounds.Y += c.PositionY;
        cellBounds.Height = c.Height + c.ColumnDivider.Width;
        cellBounds.X = GetRowLeft(row);
        cellBounds.Width = GetColumnWidth(row);
        return cellBounds;
    }

    /// <summary>
    /// A merged cell is the union of the first and last cell of its range, clipped vertically to
    /// ScrollableBounds; an unmerged cell is returned unclipped. Example: a union top of 30 against
    /// a scrollable top of 50 moves Y to 50 and takes 20 off Height.
    /// </summary>
    internal override Rectangle GetCellBounds2(int row, int col)
    {
        if (!IsMergedCell(row, col))
        {
            return ComputeCellBounds(row, col);
        }
        Split.CellRange r = base.GetMergedRange(row, col);
        var rect = ComputeCellBounds(r.r1, r.c1);
        Rectangle lastCell = ComputeCellBounds(r.r2, r.c2);
        Rectangle cellBounds = Rectangle.Union(rect, lastCell);
        if (cellBounds.Top < ScrollableBounds.Top)
        {
            int offset = ScrollableBounds.Top - cellBounds.Top;
            cellBounds.Y = ScrollableBounds.Y;
            cellBounds.Height -= offset;
        }
        if (cellBounds.Bottom > ScrollableBounds.Bottom)
        {
            cellBounds.Height = ScrollableBounds.Bottom - cellBounds.Top;
        }
        return cellBounds;
    }

    /// <summary>
    /// The heading cell of col, with row unused here; EndVerticalResizing and
    /// ClipCursorForVerticalResize measure against it.
    /// </summary>
    protected virtual Rectangle GetResizeBounds(int row, int col)
    {
        return GetHeaderBounds(col);
    }

    /// <summary>
    /// Heading cell of display column col: frozen columns lie in FrozenHeaderRect and the others in
    /// SplitBounds moved up by ScrollLeft, at the column's PositionY, Height plus divider tall and
    /// CaptionWidth wide. X stays at the left edge of the containing rectangle, which is the
    /// heading strip once OffsetForCaptionWidth has moved the data areas right.
    /// </summary>
    internal override Rectangle GetHeaderBounds(int col)
    {
        Rectangle cellBounds = Rectangle.Empty;
        if (col <= LastFrozenColumn)
        {
            cellBounds = FrozenHeaderRect;
        }
        else
        {
            cellBounds = SplitBounds;
            cellBounds.Y -= ScrollLeft;
        }
        C1DisplayColumn c = DisplayColumns[col];
        cellBounds.Height = c.Height + c.ColumnDivider.Width;
        cellBounds.Width = this.CaptionWidth;
        cellBounds.Y += c.PositionY;
        return cellBounds;
    }

    /// <summary>
    /// Record selector cell for record col: a RecordSelectorWidth-high strip at the top of
    /// ClientRect, below the split marker row when SplitMarker is not empty, spanning that record's
    /// strip. col -1 gives the corner cell over the heading strip, CaptionWidth wide; any other
    /// negative value gives Rectangle.Empty.
    /// </summary>
    internal override Rectangle GetRowBounds(int col)
    {
        Rectangle cellBounds = ClientRect;
        if (SplitMarker.Length != 0)
        {
            cellBounds.Y += RowHeight;
        }
        if (col >= 0)
        {
            cellBounds.X = GetRowLeft(col);
            cellBounds.Width = GetColumnWidth(col);
        }
        else if (col == -1)
        {
            cellBounds.Width = this.CaptionWidth;
        }
        else
        {
            return Rectangle.Empty;
        }
        cellBounds.Height = RecordSelectorWidth;
        return cellBounds;
    }

    /// <summary>
    /// rect loses one pixel in each dimension before the right grid line and the bottom divider are
    /// drawn along it.
    /// </summary>
    internal override void PaintColumnDivider(PaintEventArgs pe, Rectangle rect, C1DisplayColumn col)
    {
        rect.Height--;
        rect.Width--;
        GridLineStyle.DrawRight(pe.Graphics, rect, base.DividerContext);
        col.ColumnDivider.DrawBottom(pe.Graphics, rect);
    }

    /// <summary>
    /// Compares the total height of the scrolling columns from ComputeRowOffsets with the
    /// scrollable height.
    /// </summary>
    internal override bool HasVerticalOverflow()
    {
        return (ColumnAxisExtent > ScrollableBounds.Height);
    }

    /// <summary>
    /// Compares the total width of the visible records from ComputeRowSizes with the scrollable
    /// width.
    /// </summary>
    internal override bool HasHorizontalOverflow()
    {
        return (RowAxisExtent > ScrollableBounds.Width);
    }

    /// <summary>
    /// Pins the vertical bar to the right edge of ClientRect, below the VerticalSplitBox when
    /// AllowVerticalSplit is on, and lets it fill the rest of the client height.
    /// </summary>
    internal override void UpdateScrollBarLayout()
    {
        int height = this.VerticalSplitBox.Height;
        if (!AllowVerticalSplit)
        {
            height = 0;
        }
        VerticalBar.Location = new Point(ClientRect.Right - VScrollBar.Width, ClientRect.Top + height);
        VerticalBar.Length = ClientRect.Height - height;
    }

    /// <summary>
    /// When GridCaptionWidth is 0, a visible column replaces CaptionWidth only if its Width exceeds
    /// the current value, which already includes a divider. Example: widths 60, 90, 70 with 1 px
    /// dividers give 61, then 91, then 91 again. DefaultColumnWidth falls back to CaptionWidth
    /// before ColumnHeaders can set CaptionWidth to 0, so record strips keep a width when headings
    /// are hidden.
    /// </summary>
    private void ComputeWidths()
    {
        this.DefaultColumnWidth = GridColumnWidth;
        this.CaptionWidth = GridCaptionWidth;
        if (CaptionWidth == 0)
        {
            int c;
            for (c = 0; c < ColumnCount; c++)
            {
                C1DisplayColumn col = DisplayColumns[c];
                if (col.Visible && col.Width > this.CaptionWidth)
                {
                    this.CaptionWidth = col.Width + col.ColumnDivider.Width;
                }
            }
        }
        if (DefaultColumnWidth == 0)
        {
            DefaultColumnWidth = this.CaptionWidth;
        }
        if (!ColumnHeaders)
        {
            CaptionWidth = 0;
        }
    }

    /// <summary>
    /// Builds the areas from the top of ClientRect down: the split marker row, the selector strip,
    /// then the frozen area, FixedHeight tall, then the scrollable area. Example: ClientRect Y 0 H
    /// 400, a 20 px marker row, an 18 px selector strip and FixedHeight 50 give FrozenDataRect Y 38
    /// H 50 and ScrollableBounds Y 88 H 312.
    /// </summary>
    internal override void UpdateViewBounds()
    {
        ScrollableBounds = ClientRect;
        if (SplitMarker.Length != 0)
        {
            ScrollableBounds.Y += RowHeight;
            ScrollableBounds.Height -= RowHeight;
        }
        if (LastFrozenColumn > -1)
        {
            FrozenDataRect = ScrollableBounds;
            FrozenDataRect.Y += RecordSelectorWidth;
            FrozenDataRect.Height = this.FixedHeight;
            // Rectangle is a struct, so FrozenHeaderRect starts as its own copy of FrozenDataRect;
            // OffsetForCaptionWidth then narrows it to CaptionWidth.
            FrozenHeaderRect = FrozenDataRect;
        }
        // This runs with or without frozen columns; with LastFrozenColumn -1, ComputeFixedArea
        // leaves FixedHeight at 0, so only the selector strip is skipped.
        ScrollableBounds.Y += RecordSelectorWidth + this.FixedHeight;
        ScrollableBounds.Height -= RecordSelectorWidth + this.FixedHeight;
        // SplitBounds keeps this left edge after OffsetForCaptionWidth moves ScrollableBounds
        // right; GetHeaderBounds places the scrolling headings in it.
        SplitBounds = ScrollableBounds;
        ComputeWidths();
    }

    /// <summary>
    /// With headings shown, moves both data areas right by CaptionWidth and gives the header
    /// rectangles exactly that width, leaving the heading strip at the old left edge.
    /// </summary>
    internal override void OffsetForCaptionWidth()
    {
        if (ColumnHeaders)
        {
            if (LastFrozenColumn > -1)
            {
                FrozenDataRect.X += (this.CaptionWidth);
                FrozenDataRect.Width -= (this.CaptionWidth);
                FrozenHeaderRect.Width = this.CaptionWidth;
            }
            ScrollableBounds.X += (this.CaptionWidth);
            ScrollableBounds.Width -= (this.CaptionWidth);
            SplitBounds.Width = this.CaptionWidth;
        }
    }

    /// <summary>
    /// Only FooterRect is cleared here.
    /// </summary>
    internal override void ClearCachedRect()
    {
        FooterRect = Rectangle.Empty;
    }

    /// <summary>
    /// The vertical bar's width comes off both data areas; the horizontal bar's height comes off
    /// the scrollable area only.
    /// </summary>
    internal override void ReduceForScrollBars()
    {
        if (VerticalBar.LayoutVisible)
        {
            ScrollableBounds.Width -= VerticalBar.Width;
            FrozenDataRect.Width -= VerticalBar.Width;
        }
        if (HorizontalBar.LayoutVisible)
        {
            ScrollableBounds.Height -= HorizontalBar.Height;
        }
    }

    internal override void PaintOverlay(PaintEventArgs pe)
    {

    }

    /// <summary>
    /// Pixels by which display column row reaches below ScrollableBounds at the current ScrollLeft,
    /// negative when it ends higher. Example: Top 50, PositionY 300, Height 40, divider 1,
    /// ScrollLeft 0 and Bottom 320 give 71. A negative index or a null column gives 0.
    /// </summary>
    internal override int GetOverflowBelow(int row)
    {
        if (row < 0)
        {
            return 0;
        }

        C1DisplayColumn c = DisplayColumns[row];
        if (c == null)
        {
            return 0;
        }
        return ScrollableBounds.Top + c.PositionY + c.Height + c.ColumnDivider.Width - ScrollLeft - ScrollableBounds.Bottom;
    }

    /// <summary>
    /// Null and hidden frozen columns add nothing to the height.
    /// </summary>
    protected internal override void ComputeFixedArea()
    {
        this.FixedHeight = 0;
        for (int i = 0; i <= LastFrozenColumn; i++)
        {
            C1DisplayColumn col = DisplayColumns[i];
            if (col != null && col.Visible)
            {
                this.FixedHeight += col.Height + col.ColumnDivider.Width;
            }
        }
    }

    /// <summary>
    /// Frozen fields get positions starting from 0 in their own area, and hidden ones keep the
    /// current position. Scrolling fields restart at 0, skip hidden and frozen fields, and add to
    /// ColumnAxisExtent, the total scrolling height.
    /// </summary>
    internal override void ComputeRowOffsets()
    {
        int columnYPos = 0;
        int i;
        ColumnAxisExtent = 0;
        // The second loop runs up to ColumnCount, checking each entry for null.
        int scrollCols = ColumnCount;
        for (i = 0; i <= LastFrozenColumn; i++)
        {
            C1DisplayColumn col = DisplayColumns[i];
            if (col != null)
            {
                col.PositionY = columnYPos;
                if (col.Visible)
                {
                    columnYPos += col.Height + col.ColumnDivider.Width;
                }
            }
        }
        // Starting again at 0 makes scrolling positions relative to ScrollableBounds, apart from
        // the frozen area's own origin.
        columnYPos = 0;
        for (i = LastFrozenColumn + 1; i < scrollCols; i++)
        {
            C1DisplayColumn col = DisplayColumns[i];
            // Hidden columns, and columns flagged Frozen that lie past LastFrozenColumn, keep
            // their old PositionY and add nothing to ColumnAxisExtent.
            if (col != null && col.Visible && !col.Frozen)
            {
                col.PositionY = columnYPos;
                columnYPos += col.Height + col.ColumnDivider.Width;
                ColumnAxisExtent += col.Height + col.ColumnDivider.Width;
            }
        }
    }

    /// <summary>
    /// Gap added after each record strip; 0 here. ComputeRowSizes and UpdateHorizontalScrollRange
    /// both read it.
    /// </summary>
    internal virtual int GetRowSpacing()
    {
        return 0;
    }

    /// <summary>
    /// Records are laid out left to right from 0. Only records with b set advance the position and
    /// the total width RowAxisExtent. The loop stops at the smaller of RowCount and Rows.Count.
    /// </summary>
    internal override void ComputeRowSizes()
    {
        int leftPos = 0;
        RowAxisExtent = 0;

        if (Rows.Count == 0)
        {
            return;
        }

        int i;
        int length = Math.Min(this.RowCount, Rows.Count);
        for (i = 0; i < length; i++)
        {
            ViewRow scrollCol = Rows[i];
            if (scrollCol != null && scrollCol.Visible)
            {
                // Hidden records keep their old Offset and take no space. Example: strips of 81, a
                // hidden one, then 81 give offsets 0 and 81 and RowAxisExtent 162.
                scrollCol.Offset = leftPos;
                leftPos += GetColumnWidth(i) + GetRowSpacing();
                RowAxisExtent += GetColumnWidth(i) + GetRowSpacing();
            }
        }
    }

    /// <summary>
    /// Puts ResizeHint at a fixed offset to the right of the heading of column row: by its top edge
    /// when the point is in the lower half of the heading, by its bottom edge otherwise.
    /// </summary>
    internal override void ShowResizeHint(int row, Point pt)
    {
        bool bottom = IsInLowerHeaderHalf(row, pt);
        Rectangle cellBounds = GetHeaderBounds(row);
        Point helpButtonLocation;
        if (bottom)
            helpButtonLocation = new Point(cellBounds.Right + 7, cellBounds.Top - 5);
        else
            helpButtonLocation = new Point(cellBounds.Right + 7, cellBounds.Bottom - 5);

        ResizeHint.Show(helpButtonLocation);
    }

    /// <summary>
    /// A field can be resized only while it and the visible fields after it still fit inside the
    /// scrollable height. The NextVisibleColumn(0) field is excluded.
    /// </summary>
    internal override bool CanSizeColumn(int row)
    {
        C1DisplayColumn c = DisplayColumns[row];
        // The running height starts with this column even when it is hidden, and later columns add
        // only when visible. When row is the last column the loop does not run, and only the
        // NextVisibleColumn(0) test decides.
        int height = c.Height + c.ColumnDivider.Width;
        for (int i = row + 1; i < ColumnCount; i++)
        {
            c = DisplayColumns[i];
            if (c.Visible)
            {
                height += c.Height + c.ColumnDivider.Width;
            }
            if (height >= ScrollableBounds.Height)
            {
                return false;
            }
        }
        return (row != NextVisibleColumn(0));
    }

    /// <summary>
    /// Cursor stored in Frame.CursorTable under CursorKeys.e, the key UpdateHeaderCursor also uses
    /// over selectable headings.
    /// </summary>
    internal override Cursor GetColumnSizeCursor()
    {
        return (Cursor)Frame.CursorTable[(object)CursorKeys.e];
    }

    /// <summary>
    /// Cursor stored under CursorKeys.b, the key the record selector loop of UpdateResizeCursor
    /// also uses.
    /// </summary>
    internal override Cursor GetMoveCursor()
    {
        return (Cursor)Frame.CursorTable[(object)CursorKeys.b];
    }

    /// <summary>
    /// True when pt is vertically inside the corner selector cell and within 2 px of its right
    /// edge.
    /// </summary>
    internal virtual bool IsOverRecordSelectorEdge(Point pt)
    {
        Rectangle ht = GetRowBounds(-1);
        if (pt.Y >= ht.Top && pt.Y <= ht.Bottom &&
            (Math.Abs(pt.X - ht.Right) < 3))
        {
            SetCursor(Cursors.SizeWE);
            // PendingRow = -1 marks the caption column as the resize target. EndHorizontalResizing reads
            // -1 that way.
            PendingRow = -1;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Tests pt against the heading of column in order: the band 3 to 6 px below the edge for a
    /// hidden neighbour that allows sizing, then this column's own edge within 2 px, then the
    /// heading body when it is not a button heading and column selection is on. The first two set
    /// PendingColumn for a vertical resize. A null or hidden column never matches.
    /// </summary>
    private bool UpdateHeaderCursor(int column, Point pt)
    {
        C1DisplayColumn c = DisplayColumns[column];
        if (c != null && c.Visible)
        {
            Rectangle bounds = GetHeaderBounds(column);
            int col = column;
            // For the NextVisibleColumn(0) field, other than field 0, the neighbour checked is the field above,
            // and the bounds shrink to a 1 px height.
            if (column == NextVisibleColumn(0) && column != 0)
            {
                col = column - 1;
                bounds.Height = 1;
            }
            else if (col != ColumnCount - 1)
            {
                col++;
            }

            // A hidden neighbour becomes the resize target, and EndVerticalResizing makes it
            // visible again when the drag gives it a positive height.
            C1DisplayColumn columnBelow = DisplayColumns[col];
            if (col != column && !columnBelow.Visible && columnBelow.AllowSizing &&
                pt.X >= bounds.Left && pt.X <= bounds.Right &&
                (pt.Y - bounds.Bottom >= 3 && pt.Y - bounds.Bottom <= 6))
            {
                SetCursor((Cursor)Frame.CursorTable[(object)CursorKeys.ColumnSplit]);
                PendingColumn = col;
                return true;
            }

            if (c.AllowSizing &&
                pt.X >= bounds.Left && pt.X <= bounds.Right &&
                (Math.Abs(pt.Y - bounds.Bottom) < 3))
            {
                SetCursor(Cursors.SizeNS);
                PendingColumn = column;
                return true;
            }

            if (!c.ButtonHeader && AllowColumnSelection &&
                bounds.Contains(pt))
            {
                SetCursor((Cursor)Frame.CursorTable[(object)CursorKeys.e]);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Each check returns as soon as one succeeds. Falling through clears PendingColumn and PendingRow and
    /// restores the default cursor.
    /// </summary>
    internal override void UpdateResizeCursor(Point pt)
    {
        if (ColumnHeaders)
        {
            if (LastFrozenColumn > -1)
            {
                for (int i = 0; i <= LastFrozenColumn; i++)
                {
                    if (UpdateHeaderCursor(i, pt))
                    {
                        return;
                    }
                }
            }
            for (int i = GetFirstVisibleColumn(false); i <= FindLastVisibleColumn(false); i++)
            {
                if (UpdateHeaderCursor(i, pt))
                {
                    return;
                }
            }
        }

        // The record selector checks run only when HeaderDividerVisible is set, and the corner
        // cell only when headings are shown.
        if (HeaderDividerVisible)
        {
            if (ColumnHeaders)
            {
                if (IsOverRecordSelectorEdge(pt))
                {
                    return;
                }
            }
            // Each selector cell is clipped to the scrollable width, and the loop stops at the
            // first one that starts past the right edge. Within 2 px of a cell's right edge
            // PendingRow is set for a horizontal resize; elsewhere inside it, with
            // AllowRowSelection, the selection cursor shows.
            for (int i = GetTopRowIndex(); i >= 0 && i <= GetBottomRowIndex(); i++)
            {
                Rectangle bounds = GetRowBounds(i);
                bounds = ClipToScrollableBounds(bounds);
                if (bounds.Left > ScrollableBounds.Right)
                {
                    break;
                }
                if (pt.Y >= bounds.Top &&
                    pt.Y <= bounds.Bottom &&
                    (Math.Abs(pt.X - bounds.Right) < 3))
                {
                    SetCursor(Cursors.SizeWE);
                    PendingRow = i;
                    return;
                }
                if (AllowRowSelection && bounds.Contains(pt))
                {
                    SetCursor((Cursor)Frame.CursorTable[(object)CursorKeys.b]);
                    return;
                }
            }
        }
        PendingColumn = -1;
        PendingRow = -1;
        ResetCursor();
    }

    /// <summary>
    /// Confines the mouse to the heading's width, from its top down to 2 px past the scrollable
    /// bottom. A drag up to the top edge therefore gives height 0, which EndVerticalResizing turns
    /// into hiding the column.
    /// </summary>
    internal override void ClipCursorForVerticalResize()
    {
        Rectangle bounds = GetResizeBounds(PendingRow, PendingColumn);
        bounds.Height = ScrollableBounds.Bottom - bounds.Top + 2;
        bounds = RectangleToScreenCoords(bounds);
        Cursor.Clip = bounds;
    }

    /// <summary>
    /// Stops when the current edit cannot be ended or the grid lacks focus. Otherwise it stores the
    /// press point, sets EditState to d, clips the cursor and draws the drag line, which
    /// EndVerticalResizing toggles again at m_mouseDownPoint.
    /// </summary>
    protected override void BeginVerticalResizing(Point pt)
    {
        if (!ExitEdit())
        {
            return;
        }
        if (!Grid.ContainsFocus)
        {
            return;
        }
        this.m_mouseDownPoint = pt;
        this.EditState = global::EditState.d;
        ClipCursorForVerticalResize();
        this.ToggleRowDragLine(this.m_mouseDownPoint);
    }

    /// <summary>
    /// The drag line is drawn again at the same point before HideColSplit() and the cursor reset. The new
    /// height is taken from the last mouse Y relative to the field top.
    /// </summary>
    internal override void EndVerticalResizing()
    {
        this.ToggleRowDragLine(this.m_mouseDownPoint);
        HideColSplit();
        ResetCursor();
        EditState = global::EditState.None;
        Rectangle bounds = GetResizeBounds(PendingRow, PendingColumn);
        // Example: a heading top of 120 and a Y of 165 give height 45; a Y at or above the top
        // hides the column and leaves its old Height.
        int height = m_mouseDownPoint.Y - bounds.Top;
        C1DisplayColumn col = DisplayColumns[PendingColumn];
        // Visible and Height are saved first, so a cancelled OnColResize, or a column with
        // AllowSizing off, gets both back.
        bool visible = col.Visible;
        int tmpHeight = col.Height;
        if (height <= 0)
        {
            height = 0;
            col.Visible = false;
        }
        else
        {
            col.Visible = true;
            col.Height = height;
        }
        ColResizeEventArgs del = new ColResizeEventArgs(PendingColumn, col);
        Grid.OnColResize(del);

        if (del.Cancel || !col.AllowSizing)
        {
            col.Height = tmpHeight;
            col.Visible = visible;
        }
        else
        {
            // Only on success is the layout recomputed and CachedRightColumn set back to -1, so
            // FindLastVisibleColumn searches again.
            RecalcLayout(false);
            InvalidateGrid();
            CachedLastColumn = CachedRightColumn = -1;
        }
        SyncScrollBars(0);
    }

    /// <summary>
    /// Clips painting to the selector strip: the scrollable X range, from the top of ClientRect
    /// (below the split marker row when there is one), RecordSelectorWidth tall.
    /// </summary>
    internal override void SetHeaderClip(PaintEventArgs pe)
    {
        Rectangle rect = ScrollableBounds;
        rect.Y = ClientRect.Y;
        if (SplitMarker.Length != 0)
        {
            rect.Y += RowHeight;
        }
        rect.Height = RecordSelectorWidth;
        pe.Graphics.SetClip(rect);
    }

    /// <summary>
    /// Confines the mouse to the height of PendingRow's selector cell, from its left edge to the
    /// right edge of the scrollable area.
    /// </summary>
    internal override void ClipCursorForHorizontalResize()
    {
        Rectangle bounds = GetRowBounds(PendingRow);
        bounds.Width = (ScrollableBounds.Right - bounds.Left);
        bounds = RectangleToScreenCoords(bounds);
        Cursor.Clip = bounds;
    }

    /// <summary>
    /// Height from ClientArea.Top to the bottom of the last visible column, capped at the grid's
    /// height.
    /// </summary>
    internal override int GetSplitHeight(C1TrueDBGrid grid)
    {
        int gridBottom = grid.Bounds.Height;
        Rectangle bounds = GetCellBounds2(CurrentRow, FindLastVisibleColumn(false));
        return Math.Min(gridBottom, bounds.Bottom - this.ClientArea.Top);
    }

    internal override void PaintHeaderOverlay(PaintEventArgs pe)
    {

    }

    internal override void PaintFooterOverlay(PaintEventArgs pe)
    {
    }

    /// <summary>
    /// In AllRows mode the width becomes the shared default, kept on the grid, and the record's own
    /// Width is set to -1, which GetColumnWidth ignores. In IndividualRows mode only this record
    /// changes, stored without the grid line that GetColumnWidth adds back: 121 is stored as 120
    /// with a 1 px line. Other modes change nothing.
    /// </summary>
    internal void SetRowSize(int col, int width)
    {
        switch (AllowRowSizing)
        {
            case RowSizingEnum.AllRows:
                GridColumnWidth = width;
                this.DefaultColumnWidth = width;
                Rows[col].Width = -1;
                return;

            case RowSizingEnum.IndividualRows:
                Rows[col].Width = width - GridLineStyle.Width;
                return;
        }
    }

    /// <summary>
    /// The old width is saved before anything is applied, so a cancel can restore it. For the
    /// caption column (PendingRow == -1) the old width is the grid caption width. In IndividualRows mode
    /// it is that record's own width.
    /// </summary>
    internal override void EndHorizontalResizing()
    {
        BeginFrameUpdate();
        this.HideSplitter(m_mouseDownPoint);
        Rectangle cellBounds = GetRowBounds(PendingRow);
        HideColSplit();
        this.ResetCursor();
        this.EditState = global::EditState.None;

        // New strip width from the selector cell's left edge to the last X; example: left 200 and
        // X 290 give 90.
        int totalWidth = m_mouseDownPoint.X - cellBounds.Left;
        int oldWidth = DefaultColumnWidth;
        if (PendingRow == -1)
        {
            oldWidth = GridCaptionWidth;
        }
        else if (GetRowSizingMode() == RowSizingEnum.IndividualRows)
        {
            oldWidth = Rows[PendingRow].Width;
        }
        // The heading strip is resized through GridCaptionWidth; records go through SetRowSize,
        // which applies the sizing mode.
        if (PendingRow == -1)
        {
            GridCaptionWidth = totalWidth;
        }
        else
        {
            SetRowSize(PendingRow, totalWidth);
        }

        CancelEventArgs del = new CancelEventArgs();
        Grid.OnRowResize(del);
        if (del.Cancel)
        {
            if (PendingRow == -1)
            {
                GridCaptionWidth = oldWidth;
                Grid.ViewManager.EndEdits();
            }
            else
            {
                // Undoing mirrors SetRowSize: AllRows restores the shared width and resets the
                // record's Width to -1, and IndividualRows puts back the record's own Width and
                // recomputes the layout.
                switch (GetRowSizingMode())
                {
                    case RowSizingEnum.AllRows:
                        GridColumnWidth = oldWidth;
                        DefaultColumnWidth = oldWidth;
                        Rows[PendingRow].Width = -1;
                        Grid.ViewManager.EndEdits();
                        break;
                    case RowSizingEnum.IndividualRows:
                        Rows[PendingRow].Width = oldWidth;
                        RecalcLayout(false);
                        break;
                }
            }
            InvalidateGrid();
        }
        else
        {
            // Shared widths finish with Grid.ViewManager.EndEdits, and individual widths with
            // RecalcLayout.
            if (GetRowSizingMode() == RowSizingEnum.AllRows)
            {
                Grid.ViewManager.EndEdits();
            }
            else
            {
                RecalcLayout(false);
            }
            InvalidateGrid();
        }
        ResetTopBottomRow();
    }

    /// <summary>
    /// Gives record row the width of the widest measured text among its visible cells, plus one
    /// grid line. A value with a translating ValueItems list is measured by its display value when
    /// that is a string.
    /// </summary>
    protected internal override void AutoSizeRow(int row)
    {
        var g = Grid.CreateGraphics();
        int col;
        int colCount = DisplayColumns.Count;
        int width = 0;
        for (col = 0; col < colCount; col++)
        {
            C1DisplayColumn c = DisplayColumns[col];
            if (c.Visible)
            {
                Style s = GetCellStyle(row, c, false, false);
                C1DataColumn dc = c.m_dataCol;
                string d = GetData(row, c, -1).ToString();
                ValueItems valueItems = dc.ValueItems;
                if (valueItems != null && valueItems.Translate && valueItems.Values.Count > 0)
                {
                    ValueItem valueItem = valueItems.TranslateValue(d);
                    if (valueItem != null && valueItem.DisplayValue is string)
                    {
                        d = (string)valueItem.DisplayValue;
                    }
                }

                GetCellRect(row, col);
                int newWidth = s.MeasureText(g, d);
                if (newWidth > width)
                {
                    width = newWidth;
                }
            }
        }
        g.Dispose();
        this.SetRowSize(row, width + GridLineStyle.Width);
        RecalcLayout(false);
        InvalidateGrid();
        ResetTopBottomRow();
    }

    /// <summary>
    /// ScrollLeft is kept only while the columns overflow the scrollable height; otherwise it goes
    /// back to 0.
    /// </summary>
    internal override void SyncVerticalScroll()
    {
        int newoffset = 0;
        if (HasVerticalOverflow())
        {
            newoffset = ScrollLeft;
        }

        SetScrollLeft(newoffset);
    }

    /// <summary>
    /// TopOffset is kept only while the records overflow the scrollable width; the result also goes
    /// to the horizontal bar.
    /// </summary>
    internal override void SyncHorizontalScroll()
    {
        int newoffset = 0;
        if (HasHorizontalOverflow())
        {
            newoffset = TopOffset;
        }

        SetTopOffset(newoffset);
        SetVerticalScrollValue(newoffset);
    }

    /// <summary>
    /// Clamps to HorizontalBar's Minimum and Maximum; SetVerticalScrollValue writes the result to
    /// HorizontalBar, the bar that carries TopOffset here.
    /// </summary>
    internal override int ClampVerticalScroll(int offset)
    {
        if (offset < HorizontalBar.Minimum)
        {
            offset = HorizontalBar.Minimum;
        }
        else if (offset > HorizontalBar.Maximum)
        {
            offset = HorizontalBar.Maximum;
        }
        return offset;
    }

    internal override void SetVerticalScrollValue(int offset)
    {
        if (HorizontalBar.Visible)
        {
            HorizontalBar.Value = ClampVerticalScroll(offset);
        }
    }

    internal override void UpdateVerticalScrollRange()
    {
        VerticalBar.Minimum = 0;
        // The maximum is one less than the total field height, floored at 0. With no scrolling
        // fields, ColumnAxisExtent is 0 and the range becomes 0..0.
        VerticalBar.Maximum = Math.Max(0, ColumnAxisExtent - 1);
        // One page is the scrollable height, floored at 0.
        VerticalBar.LargeChange = Math.Max(0, ScrollableBounds.Height);
        VerticalBar.SmallChange = 1;
    }

    /// <summary>
    /// Only the upper bound is applied here.
    /// </summary>
    internal override int ClampScrollPosition(int offset)
    {
        if (offset > VerticalBar.Maximum)
        {
            offset = VerticalBar.Maximum;
        }
        return offset;
    }

    internal override void SetScrollPosition(int offset)
    {
        if (VerticalBar.Visible)
        {
            VerticalBar.Value = offset;
        }
    }

    /// <summary>
    /// Example: three 81 px strips and no spacing give RowAxisExtent 243 and Maximum 242.
    /// LargeChange is one page, floored at 1.
    /// </summary>
    internal override void UpdateHorizontalScrollRange()
    {
        HorizontalBar.Minimum = 0;
        HorizontalBar.Maximum = RowAxisExtent - GetRowSpacing() - 1;
        HorizontalBar.LargeChange = Math.Max(1, ScrollableBounds.Width);
        HorizontalBar.SmallChange = 1;
    }

    /// <summary>
    /// The axes are swapped here, so a horizontal scroll event goes to the base vertical handler.
    /// </summary>
    internal override void HandleHorizontalScroll(System.Windows.Forms.ScrollEventArgs se)
    {
        base.HandleVerticalScroll(se);
    }

    /// <summary>
    /// A vertical scroll event goes to the base horizontal handler.
    /// </summary>
    internal override void HandleVerticalScroll(System.Windows.Forms.ScrollEventArgs se)
    {
        base.HandleHorizontalScroll(se);
    }

    /// <summary>
    /// Returns without action when IsKeyAllowed(Keys.Down) is true; otherwise runs the base
    /// MoveDownSuppressed.
    /// </summary>
    internal override void HandleDownArrow()
    {
        if (IsKeyAllowed(Keys.Down))
        {
            return;
        }
        base.MoveDownSuppressed();
    }

    /// <summary>
    /// Returns without action when IsKeyAllowed(Keys.Up) is true; otherwise runs the base
    /// MoveUpSuppressed.
    /// </summary>
    internal override void HandleUpArrow()
    {
        if (IsKeyAllowed(Keys.Up))
        {
            return;
        }
        base.MoveUpSuppressed();
    }

    /// <summary>
    /// While base.HandleUpArrow runs, IsKeyAllowed on this object returns false; the flag is set
    /// back to true afterwards.
    /// </summary>
    internal override void MoveUpSuppressed()
    {
        AllowKeyNavigation = false;
        base.HandleUpArrow();
        AllowKeyNavigation = true;
    }

    /// <summary>
    /// Same as MoveUpSuppressed, around base.HandleDownArrow.
    /// </summary>
    internal override void MoveDownSuppressed()
    {
        AllowKeyNavigation = false;
        base.HandleDownArrow();
        AllowKeyNavigation = true;
    }

    /// <summary>
    /// Returns without action when IsKeyAllowed(Keys.PageDown) is true; otherwise runs the base
    /// PageDownAction, not the empty override here.
    /// </summary>
    internal override void HandlePageDown()
    {
        if (IsKeyAllowed(Keys.PageDown))
        {
            return;
        }
        base.PageDownAction();
    }

    internal override void HandlePageUp()
    {
        if (IsKeyAllowed(Keys.PageUp))
        {
            return;
        }
        base.PageUpAction();
    }

    /// <summary>
    /// Empty here; HandlePageUp and HandlePageDown call the base versions directly.
    /// </summary>
    internal override void PageUpAction()
    {

    }

    internal override void PageDownAction()
    {

    }

    internal override bool IsKeyAllowed(Keys keyData)
    {
        return (AllowKeyNavigation && base.IsKeyAllowed(keyData));
    }

    /// <summary>
    /// Frozen plus scrollable data area, extended up over the selector strip when RecordSelectors
    /// is on, since that strip lies just above both.
    /// </summary>
    internal override Rectangle GetSelectionBounds()
    {
        Rectangle rect = ScrollableBounds;
        if (LastFrozenColumn > -1)
        {
            rect = Rectangle.Union(ScrollableBounds, FrozenDataRect);
        }

        if (RecordSelectors)
        {
            rect.Y -= RecordSelectorWidth;
            rect.Height += RecordSelectorWidth;
        }
        return rect;
    }

    /// <summary>
    /// Scrollable area extended left over the heading strip when headings are shown.
    /// </summary>
    internal override Rectangle GetHeaderAreaBounds()
    {
        Rectangle rect = ScrollableBounds;
        if (ColumnHeaders)
        {
            rect.X -= CaptionWidth;
            rect.Width += CaptionWidth;
        }
        return rect;
    }

    /// <summary>
    /// Runs the base NotifySplitChangedBase, then PropagateScroll; this class's own
    /// NotifySplitChangedBase forwards to the base NotifySplitChanged instead.
    /// </summary>
    internal override void NotifySplitChanged(int value, int offset)
    {
        base.NotifySplitChangedBase(value, offset);
        PropagateScroll();
    }

    internal override void NotifySplitChangedBase(int value, int offset)
    {
        base.NotifySplitChanged(value, offset);
    }

    internal override void ResetSplitState()
    {

    }

    /// <summary>
    /// column is a record index: true when every running total from that record through each later
    /// record up to RowCount stays within the scrollable width. Example: width 300 and 81 px
    /// strips: from record 5 of 8 the totals 162 and 243 give true; from record 4 the total reaches
    /// 324 and gives false.
    /// </summary>
    internal override bool CanFitColumnInView(int column)
    {
        int width = GetColumnWidth(column);
        column++;
        int c;
        for (c = column; c < RowCount; c++)
        {
            width += GetColumnWidth(c);
            if (width > ScrollableBounds.Width)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The parameter is a record index. Indexes outside Rows are ignored.
    /// </summary>
    internal override void ScrollColumnIntoView(int record)
    {
        if (record < 0 || record > Rows.Count - 1)
        {
            return;
        }
        ViewRow c = Rows[record];
        // offset is how far the record's right edge lies past the scrollable right edge at the
        // current TopOffset. Example: Left 40, Offset 400, width 81, TopOffset 100 and Right 300
        // give 121, so TopOffset becomes 221.
        int offset = ScrollableBounds.Left + c.Offset + GetColumnWidth(record) - TopOffset - ScrollableBounds.Right;
        // When the new TopOffset would be negative, the next record is tried instead; past the
        // last record the range check ends the recursion.
        if (TopOffset + offset < 0)
        {
            ScrollColumnIntoView(record + 1);
            return;
        }
        SetTopOffset(TopOffset + offset);
        SetVerticalScrollValue(TopOffset);
    }

    /// <summary>
    /// Horizontal Offset of that record from ComputeRowSizes.
    /// </summary>
    internal override int GetRowOffset(int column)
    {
        return Rows[column].Offset;
    }

    /// <summary>
    /// PositionY of that display column from ComputeRowOffsets.
    /// </summary>
    internal override int GetColumnOffset(int row)
    {
        return DisplayColumns[row].PositionY;
    }

    /// <summary>
    /// Returns the first visible column whose band, scrolled by c pixels, covers the top edge of
    /// ScrollableBounds, or the start column when none does. Example: PositionY 100, Height plus
    /// divider 41 and c 120 put the band from Top - 20 to Top + 21, so it straddles the top.
    /// </summary>
    internal override int FindFirstVisibleColumn(int c, bool starExists = false)
    {
        int top = 0;
        int r = 0;
        // With starExists the search begins at NextVisibleColumn(0). Otherwise it begins past the frozen fields.
        if (starExists)
            r = NextVisibleColumn(0);
        else
            r = NextVisibleColumn(LastFrozenColumn + 1);
        top = r;
        int i;
        for (i = r; i < ColumnCount; i++)
        {
            C1DisplayColumn col = DisplayColumns[i];
            if (col != null && col.Visible)
            {
                int height = col.Height + col.ColumnDivider.Width;
                int rtop = (col.PositionY + ScrollableBounds.Top) - c;
                int rbottom = rtop + height;
                if (ScrollableBounds.Top >= rtop && ScrollableBounds.Top < rbottom)
                {
                    top = i;
                    break;
                }
            }
        }
        return top;
    }

    /// <summary>
    /// The result stays in CachedRightColumn until it is set back to -1, as the constructor and
    /// EndVerticalResizing do. The column found is the visible one whose band crosses the bottom of
    /// ScrollableBounds at the current ScrollLeft; the search starts from FindFirstVisibleColumn at
    /// offset 0.
    /// </summary>
    internal override int FindLastVisibleColumn(bool starExists = false)
    {
        if (this.CachedRightColumn >= 0)
            return this.CachedRightColumn;
        // The fallback is PreviousVisibleColumn(ColumnCount - 1). It is kept when no visible field straddles the
        // bottom edge.
        this.CachedRightColumn = PreviousVisibleColumn(ColumnCount - 1);
        for (int i = FindFirstVisibleColumn(0, starExists); i < ColumnCount; i++)
        {
            C1DisplayColumn col = DisplayColumns[i];
            if (col != null && col.Visible)
            {
                int top = ScrollableBounds.Top + col.PositionY - ScrollLeft;
                int height = col.Height + col.ColumnDivider.Width;
                if (top <= ScrollableBounds.Bottom && top + height >= ScrollableBounds.Bottom)
                {
                    this.CachedRightColumn = i;
                    break;
                }
            }
        }
        return this.CachedRightColumn;
    }

    /// <summary>
    /// Recursive binary search over records left..right for the strip that, scrolled by orgCol,
    /// contains the left edge of ScrollableBounds; it returns GetVisibleRowPos of it, or
    /// GetVisibleRowPos(0) when the range runs out. It needs strip positions that rise with the
    /// index.
    /// </summary>
    internal override int BinarySearchRow(int left, int right, int orgCol)
    {
        if (left > right)
        {
            return this.GetVisibleRowPos(0);
        }

        int middle = (right + left) / 2;

        int ml = GetColumnLeft(middle, orgCol);
        if ((ScrollableBounds.Left >= ml) && (ScrollableBounds.Left < ml + GetColumnWidth(middle)))
        {
            return this.GetVisibleRowPos(middle);
        }
        if (ml > ScrollableBounds.Left)
        {
            return BinarySearchRow(left, middle - 1, orgCol);
        }
        else
        {
            return BinarySearchRow(middle + 1, right, orgCol);
        }
    }

    /// <summary>
    /// Starts from the last record and scans from GetTopRowIndex for the first visible record whose
    /// strip crosses the right edge of ScrollableBounds. With RowCount 0 it stores -1, which counts
    /// as unset, so the next call computes again.
    /// </summary>
    internal override int GetBottomRowIndex()
    {
        int right = RowCount;
        if (this.CachedBottomRow != -1)
        {
            return this.CachedBottomRow;
        }

        this.CachedBottomRow = right - 1;

        if (this.CachedBottomRow >= 0)
        {
            for (int i = GetTopRowIndex(); i >= 0 && i < right; i++)
            {
                int col = GetRowLeft(i);
                if (col <= ScrollableBounds.Right && col + GetColumnWidth(i) >= ScrollableBounds.Right && Rows[i].Visible)
                {
                    this.CachedBottomRow = i;
                    break;
                }
            }
        }
        return this.CachedBottomRow;
    }

    /// <summary>
    /// Used as the height of the selector strip along the top: ContentWidth when RecordSelectors is
    /// on, else 0.
    /// </summary>
    protected int RecordSelectorWidth
    {
        get
        {
            return (RecordSelectors ? ContentWidth : 0);
        }
    }

    /// <summary>
    /// Box at the top of the vertical bar's column, as wide as the vertical scroll bar and
    /// SplitDividerWidth * 2 + 2 tall (10 for a divider of 4); UpdateScrollBarLayout starts the bar
    /// below it.
    /// </summary>
    internal override Rectangle VerticalSplitBox
    {
        get
        {
            Rectangle rect = ClientRect;
            rect.Location = new Point(ClientRect.Right - VScrollBar.Width, ClientRect.Top);
            rect.Height = (SplitDividerWidth * 2) + 2;
            rect.Width = VScrollBar.Width;
            return rect;
        }
    }

    /// <summary>
    /// The same value GetColumnWidth gives a record with no width of its own.
    /// </summary>
    internal override int ClientWidth
    {
        get
        {
            return (this.DefaultColumnWidth + GridLineStyle.Width);
        }
    }

    /// <summary>
    /// Reads and writes ViewColumnWidth on the owning grid, cast to C1TrueDBGrid.
    /// </summary>
    internal int GridColumnWidth
    {
        get
        {
            return ((C1TrueDBGrid)Grid).ViewColumnWidth;
        }
        set
        {
            ((C1TrueDBGrid)Grid).ViewColumnWidth = value;
        }
    }

    /// <summary>
    /// Reads and writes ViewCaptionWidth on the owning grid; ComputeWidths and
    /// EndHorizontalResizing use it.
    /// </summary>
    internal int GridCaptionWidth
    {
        get
        {
            return ((C1TrueDBGrid)Grid).ViewCaptionWidth;
        }
        set
        {
            ((C1TrueDBGrid)Grid).ViewCaptionWidth = value;
        }
    }

    /// <summary>
    /// Returns 0, and ignores writes, when Grid is not a C1TrueDBGrid.
    /// </summary>
    internal int GridRowHeight
    {
        get
        {
            C1TrueDBGrid grid = Grid as C1TrueDBGrid;
            if (grid == null) return 0;
            return grid.ViewRowHeight;
        }
        set
        {
            C1TrueDBGrid grid = Grid as C1TrueDBGrid;
            if (grid == null) return;
            grid.ViewRowHeight = value;
        }
    }

    /// <summary>
    /// The getter always returns false; the setter still stores the value in filterBarVisible.
    /// </summary>
    public override bool FilterBar
    {
        get
        {
            return false;
        }
        set
        {
            filterBarVisible = value;
        }
    }

    /// <summary>
    /// Copies ScrollLeft to every other split with the same LastEditRow.
    /// </summary>
    internal override void PropagateVerticalScroll()
    {
        int newoffset = this.ScrollLeft;
        foreach (View view in this.Grid.Splits)
        {
            if (view != this && this.LastEditRow == view.LastEditRow)
            {
                view.SetScrollLeft(newoffset);
            }
        }
    }

    /// <summary>
    /// Copies TopOffset, and the matching horizontal bar value, to every other split in the same
    /// VerticalSplitGroup.
    /// </summary>
    internal override void PropagateHorizontalScroll()
    {
        int newoffset = TopOffset;
        foreach (View view in this.Grid.Splits)
        {
            if (view != this && this.VerticalSplitGroup == view.VerticalSplitGroup)
            {
                view.SetTopOffset(newoffset);
                view.SetVerticalScrollValue(view.TopOffset);
            }
        }
    }

    /// <summary>
    /// Paints only for the active view of an active grid that has columns, and skips a hidden
    /// current column. DottedRowBorder outlines the whole current record strip: Y is offset by the
    /// selector strip, the grid caption and the split marker row, and Height sums the visible
    /// column heights plus 1 each. That outline is drawn on a new Graphics from the grid and again
    /// on pe.Graphics.
    /// </summary>
    internal override void PaintMarquee(System.Windows.Forms.PaintEventArgs pe)
    {
        if (MarqueeVisible && this.IsGridActive && this.Grid.ViewManager.ActiveView == this && ColumnCount > 0)
        {
            // X and Width come from the current cell, clipped to the frozen or scrollable area;
            // DottedRowBorder then replaces only Y and Height.
            Rectangle cellBounds = GetCellRect(CurrentRow, CurrentColumn);
            C1DisplayColumn column = DisplayColumns[CurrentColumn];
            if (!column.Visible)
            {
                return;
            }

            if (column.ButtonText)
            {
                // Button cells get the marquee one pixel inside their edges.
                cellBounds.Inflate(-1, -1);
            }

            if (CurrentColumn <= LastFrozenColumn)
            {
                cellBounds.Intersect(FrozenDataRect);
            }
            else
            {
                cellBounds.Intersect(ScrollableBounds);
            }

            if (Marquee == MarqueeEnum.DottedRowBorder)
            {
                int captionHeight = Grid.Caption != "" ? Grid.CaptionHeight : 0;
                int footerHeight = SplitMarker != "" ? RowHeight : 0;
                cellBounds.Y = 0;
                if (RecordSelectors) cellBounds.Y = ContentWidth;
                cellBounds.Y += captionHeight + footerHeight;
                int columnHeight = 0;
                for (int i = 0; i < DisplayColumns.Count; i++)
                {
                    if (DisplayColumns[i].Visible)
                        columnHeight += DisplayColumns[i].Height + 1;
                }
                cellBounds.Height = columnHeight;
                using (Style s = GetCellStyle(CurrentRow, column, false, false))
                {
                    using (Pen p1 = new Pen(s.MarqueeBorderColor, 1), p2 = new Pen(s.ForeColor, 1))
                    {
                        using (Graphics g = Grid.CreateGraphics())
                            DrawDottedRectangle(Marquee, p1, p2, g, cellBounds);
                        DrawDottedRectangle(Marquee, p1, p2, pe.Graphics, cellBounds);
                    }
                }
            }
            else
            {
                base.PaintMarquee(pe);
            }
        }
    }
}
