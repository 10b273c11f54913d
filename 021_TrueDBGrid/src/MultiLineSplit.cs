/*
 * Lays out a grid split so that each record fills several stacked sub-lines: Grid.RowSplit of
 * them, or 1 when no grid is attached. LayoutColumns finds the leading run of visible merged
 * columns, which spans every sub-line as one block and whose last index is kept in maxSplitCol. It
 * then places each remaining column after that block, on the line given by its SubLine.
 * AssignSubLines chooses SubLine values by moving column boundaries until the line widths even
 * out, and EqualizeLineWidths then widens the last column of each shorter line. Header, filter
 * bar, footer and cell rectangles are the base rectangles shifted down by SubLine or, for the
 * merged block, stretched over all sub-lines, and the hit tests and the dragging of columns
 * between lines build on those rectangles.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.TrueDBGrid;
using C1.Win.TrueDBGrid.Util;

/// <summary>
/// Split that lays out the columns of a row over several lines.
/// </summary>
internal class MultiLineSplit : Split
{

    internal MultiLineSplit()
    {

    }
    internal MultiLineSplit(C1TrueDBGrid g) : base(g)
    {

    }
    internal MultiLineSplit(C1.Win.TrueDBGrid.BaseGrid.View v) : base(v)
    {

    }

    // multi-row
    int targetSubLine = -1;
    /// <summary>
    /// Display index of the last column in the leading merged block, or -1 when the first visible
    /// column is unmerged. LayoutColumns sets it, and it gives block columns full-height rectangles
    /// and keeps them out of sub-line ranges.
    /// </summary>
    int maxSplitCol = -1;

    /// <summary>
    /// Computes the fixed area.
    /// </summary>
    protected internal override void ComputeFixedArea()
    {
        FrozenOffset = 0;
    }

    private int computeSubLineWidth(int[] pattern, int subLine)
    {
        int width = 0;

        int count = DisplayColumns.Count;
        for (int i=0; i<Math.Min(maxSplitCol, count); i++)
        {
            C1DisplayColumn c = DisplayColumns[i];
            if (c.Visible)
                width += c.Width;
        }

        // Raising the start past maxSplitCol keeps the merged block out of every sub-line range.
        int start = Math.Max(pattern[subLine], maxSplitCol+1);
        int end = -1;
        if (subLine==0)
            end = count - 1;
        if (subLine < pattern.Length-1 && pattern[subLine+1] > 0)
            end = pattern[subLine+1]-1;
        else if (subLine > 0 && pattern[subLine]>0)
            end = count-1;
        for (int i=start; i<=end; i++)
        {
            C1DisplayColumn c = DisplayColumns[i];
            if (c.Visible)
                width += c.Width;
        }

        return width;
    }

    /// <summary>
    /// Widest sub-line for a pattern; AssignSubLines keeps the pattern where this value is
    /// smallest.
    /// </summary>
    private int countMaxSubLineWidth(int[] pattern)
    {
        int MaxRowWidth=0;
        for (int i=0; i<pattern.Length; i++)
        {
            MaxRowWidth = Math.Max(MaxRowWidth, computeSubLineWidth(pattern, i));
        }
        return MaxRowWidth;
    }

    /// <summary>
    /// Counts the columns in the same range that computeSubLineWidth uses, hidden ones included, so
    /// that checkColCount can tell when every line before the last holds at most one column.
    /// </summary>
    private int countSubLine1Col(int[] pattern, int subLine)
    {
        int cnt = 0;
        int count = DisplayColumns.Count;

        int start = Math.Max(pattern[subLine], maxSplitCol+1);
        int end = -1;
        if (subLine==0)
            end = count-1;
        if (subLine < pattern.Length-1 && pattern[subLine+1] > 0)
            end = pattern[subLine+1]-1;
        else if (subLine > 0 && pattern[subLine]>0)
            end = count-1;

        for (int i=start; i<=end; i++)
        {
            C1DisplayColumn c = DisplayColumns[i];
            cnt ++;
        }

        return cnt;
    }


    /// <summary>
    /// Tells AssignSubLines whether to keep shifting. It returns false once each line before the
    /// last has at most one column, because nothing is left to move. Otherwise it returns true
    /// while some earlier line is wider than the last. With a single sub-line the first loop never
    /// runs and the result is false, so reSize is never reached with a pattern of length 1.
    /// </summary>
    private bool checkColCount(int[] pattern)
    {
        bool oneColSubLine = true;
        for (int i=0; i<pattern.Length-1; i++)
        {
            if (countSubLine1Col(pattern, i)>1)
                oneColSubLine = false;
        }
        if (oneColSubLine)
            return false;

        int MaxRowWidth = computeSubLineWidth(pattern, pattern.Length-1);
        for (int i=0; i<pattern.Length-1; i++)
        {
            if (MaxRowWidth < computeSubLineWidth(pattern, i))
                return true;
        }
        return false;
    }

    private void reSize(int[] pattern)
    {
        int MaxRowWidth = computeSubLineWidth(pattern, 0);
        int maxIndex = 0;
        for (int i=1; i<pattern.Length-1; i++)
        {
            if (MaxRowWidth < computeSubLineWidth(pattern, i))
            {
                MaxRowWidth = computeSubLineWidth(pattern, i);
                maxIndex = i;
            }
        }
        if (pattern[maxIndex+1] > 0)
            pattern[maxIndex+1] -= 1;
        else
            pattern[maxIndex+1] = this.DisplayColumns.Count - 1;

    }

    internal void AssignSubLines()
    {
        if (VisibleColumnCount == 0)
            return;

        int[] pattern = new int[Math.Min(SplitSize, VisibleColumnCount)];
        pattern[0]=0;
        int[] minPattern = (int[])pattern.Clone();
        int minWidth = countMaxSubLineWidth(minPattern);
        while (checkColCount(pattern))
        {
            reSize(pattern);
            // Only a strictly smaller maximum replaces minPattern, so among equal results the
            // earliest pattern is kept.
            if (minWidth > countMaxSubLineWidth(pattern))
            {
                minWidth = countMaxSubLineWidth(pattern);
                pattern.CopyTo(minPattern, 0);
            }
        }
        int mx = DisplayColumns.Count, i;
        for(i=0; i<mx;i++)
        {
            C1DisplayColumn c = DisplayColumns[i];
            for (int j=minPattern.Length-1; j>=0; j--)
            {
                if (minPattern[j] <= i)
                {
                    c.SubLine = j;
                    break;
                }
            }
        }
        EqualizeLineWidths();
    }

    internal void EqualizeLineWidths()
    {
        int mx = DisplayColumns.Count;
        int left = 0;
        for(int i=0;i <= maxSplitCol; i++)
        {
            C1DisplayColumn c = DisplayColumns[i];
            if (c.Visible)
                left += (c.Width + c.ColumnDivider.DividerWidth);
        }
        int MaxRowWidth=0;
        for(int j=0; j<SplitSize; j++)
        {
            int width = this.GetLineExtent(j, true);
            if (MaxRowWidth < width)
                MaxRowWidth = width;
        }
        for(int j=0;j<SplitSize;j++)
        {
            int width = this.GetLineExtent(j, true);
            if (MaxRowWidth != width)
            {
                int index = this.GetLastColumnOnLine(j);
                C1DisplayColumn c = DisplayColumns[index];
                // GetLastColumnOnLine falls back to the last visible column when a line is empty,
                // and that column belongs to another line, so it is not widened.
                if (c.SubLine == j)
                    c.Width += (MaxRowWidth - width);
            }
        }
        computeArea(false);
    }

    /// <summary>
    /// Clamps SubLine values, places the leading merged block from x 0, and then places the
    /// remaining columns. Whenever the sub-line changes between consecutive visible columns, x
    /// restarts at the block's right edge. The columns of one line therefore need to be contiguous
    /// in display order: a line that reappears later restarts at the block edge and is measured as
    /// a separate run.
    /// </summary>
    internal override void LayoutColumns()
    {
        int x=0;
        int count = DisplayColumns.Count;
        for(int i=0;i < count; i++)
        {
            C1DisplayColumn c = DisplayColumns[i];
            // Out-of-range SubLine values are pulled to the nearest valid line; for example, 5
            // with three sub-lines becomes 2.
            if (c.SubLine >= SplitSize)
                c.SubLine = SplitSize -1;
            if (c.SubLine < 0)
                c.SubLine = 0;
        }

        maxSplitCol = -1;

        int offsetColumns = 0;
        for(int i=0; i<count; i++)
        {
            C1DisplayColumn columnI = DisplayColumns[i];
            if (columnI.Visible)
            {
                if(columnI.Merge == MergeEnum.NoMerge)
                {
                    // The block ends at the first visible unmerged column. Hidden columns neither
                    // end it nor get a position.
                    break;
                }
                columnI.PositionX = offsetColumns;
                offsetColumns += columnI.Width  + columnI.ColumnDivider.DividerWidth;
                x += (columnI.Width  + columnI.ColumnDivider.DividerWidth);
                maxSplitCol = i;
            }
        }

        int right = x;

        int rm=-1;

        int left = x;
        MaxRowWidth = 0;
        int sum=0;
        int last = FindLastVisibleColumn(false);
        for(int j=maxSplitCol+1; j<=last;j++)
        {
            C1DisplayColumn column = DisplayColumns[j];

            if (column.Visible)
            {
                if(rm!=column.subLine)
                {
                    if (sum > MaxRowWidth)
                        MaxRowWidth = sum;
                    sum = 0;
                    left = right;

                    rm = column.subLine;
                }

                column.PositionX = left;
                left += (column.Width + column.ColumnDivider.DividerWidth);
                sum += (column.Width + column.ColumnDivider.DividerWidth);
            }
        }
        if (sum > MaxRowWidth)
            MaxRowWidth = sum;
        // MaxRowWidth is the widest single sub-line plus the merged block. It is not the total of all
        // columns, because the lines are stacked.
        MaxRowWidth += x;
    }

    /// <summary>
    /// The header and the filter bar each get one band per sub-line and are cut from the top of
    /// ScrollableBounds. SplitBounds starts as a copy of the unshrunk area. The filter bar height
    /// is ScrollOffset plus a divider per sub-line, plus 4: with ScrollOffset 20, divider 1 and
    /// three lines it is 67.
    /// </summary>
    internal override void ArrangeHeaderArea()
    {
        SplitBounds = ScrollableBounds;
        if (ColumnHeaders)
        {
            SplitBounds.Height = CaptionHeight * SplitSize;
            ScrollableBounds.Y += CaptionHeight * SplitSize;
            ScrollableBounds.Height -= CaptionHeight * SplitSize;
        }

        if (filterBarAvailable)
        {
            filterRect = ScrollableBounds;
            filterRect.Height = (ScrollOffset + GridLineStyle.DividerWidth) * SplitSize + 4; 
            ScrollableBounds.Y += filterRect.Height;
            ScrollableBounds.Height -= filterRect.Height;
            base.UpdateFilterBar(filterRect);
        }
    }

    /// <summary>
    /// Takes FooterHeight per sub-line from the bottom of ScrollableBounds. When the footer is
    /// hidden, FooterRect is a copy of the scrollable area and nothing shrinks.
    /// </summary>
    internal override void ArrangeFooterArea()
    {
        
        FooterRect = ScrollableBounds;

        if (footerVisible)
        {
            FooterRect.Height = FooterHeight * SplitSize;
            
            FooterRect.Y = (ScrollableBounds.Bottom - FooterHeight * SplitSize);
            ScrollableBounds.Height -= (FooterRect.Height);
        }

    }


    internal override int GetColumnTop(C1DisplayColumn dc)
    {
        return (dc.SubLine * CaptionHeight);
    }

    /// <summary>
    /// Returns a Y coordinate: the left column's header cell shifted down i caption heights.
    /// HitTestColumn compares the pointer's Y against it.
    /// </summary>
    private int GetRecordX(int i)
    {
        int rX = GetLeftColumn(0);
        Rectangle r = GetHeaderCellRect(rX);
        r.Offset(0, CaptionHeight * i);
        return r.Y;
    }

    /// <summary>
    /// Highest visible column index on the sub-line, or the last visible column overall when the
    /// line has none. Callers needing a column of that line check its SubLine.
    /// </summary>
    internal int GetLastColumnOnLine(int subLine)
    {
        int dispOrder = GetLastVisibleColumnUpTo(ColumnCount - 1);

        for (int i = 0; i < ColumnCount; i++)
        {
            C1DisplayColumn c = DisplayColumns[i];
            if (c.Visible && c.SubLine == subLine)
                dispOrder = i;
        }
        return dispOrder;
    }

    /// <summary>
    /// Lowest visible column index on sub-line total. With left true, merged columns are skipped,
    /// so the line's first unmerged column is returned. Falls back to GetLeftColumn(0) when nothing
    /// matches.
    /// </summary>
    internal int GetFirstColumnOnLine(int total, bool left)
    {
        int i, dispOrder, maxInd;

        dispOrder = GetLeftColumn(0);
        maxInd = ColumnCount - 1;

        for (i = 0; i <= maxInd; i++)
        {
            C1DisplayColumn c = DisplayColumns[i];
            if (c.Visible)
            {
                if (c.SubLine == total)
                {
                    if (!left || c.Merge == MergeEnum.NoMerge)
                        return i;
                }
            }
        }
        return dispOrder;
    }

    /// <summary>
    /// Sums width plus divider of the line's visible columns between its first and last. The
    /// SubLine test drops columns of other lines lying in between, and an empty line gives 0
    /// because no column in the fallback range matches.
    /// </summary>
    internal int GetLineExtent(int total, bool isReSize)
    {
        int width = 0;

        if (DisplayColumns.Count <= 0)
            return 0;

        int leftI = GetFirstColumnOnLine(total, isReSize);
        int rightI = GetLastColumnOnLine(total);
        for (int i = leftI; i <= rightI; i++)
        {
            C1DisplayColumn c = DisplayColumns[i];
            if (c.Visible && c.SubLine == total)
                width += (c.Width + c.ColumnDivider.DividerWidth);
        }
        return width;
    }

    /// <summary>
    /// First returns the column whose header cell holds the point. Otherwise, if the point lies in
    /// the band of a sub-line other than the dragged column's and is left or right of the
    /// scrollable area, it returns that line's first or last column. DragColumn must be a valid
    /// index once no cell matched.
    /// </summary>
    internal override int HitTestColumn(Point tl)
    {
        Rectangle r;
        for(int i=GetFirstVisibleColumn(false); i <= FindLastVisibleColumn(false); i++)
        {
            r = GetHeaderCellRect(i);
            if (r.Contains(tl))
                return i;
        }

        int c = DisplayColumns[DragColumn].SubLine;

        for (int i=0; i<SplitSize; i++)
        {
            if (i != c)
            {
                int start = this.GetRecordX(i);
                if (tl.Y >= start && tl.Y <= start + CaptionHeight)
                {
                    if (tl.X <= ScrollableBounds.Left)
                        return GetFirstColumnOnLine(i, false);
                    else if (tl.X >= ScrollableBounds.Right)
                        return GetLastColumnOnLine(i);
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Tests the base rectangle of the current column, without the sub-line shift that
    /// ComputeRecord adds, against the top and bottom of the scrollable area.
    /// </summary>
    internal override bool IsRowOutOfView(int rowIndex)
    {
        Rectangle r = base.ComputeRecord(rowIndex, CurrentColumn);
        if ((r.Bottom > ScrollableBounds.Bottom) ||
            (r.Top < ScrollableBounds.Top))
            return true;

        return false;
    }

    /// <summary>
    /// Scans visible columns in display order and returns the first whose getFilterRect cell
    /// contains p; col stays -1 otherwise.
    /// </summary>
    protected override bool filterColumnAt(Point p, out int col)
    {
        col = -1;
        for(int i=GetFirstVisibleColumn(false); i <= FindLastVisibleColumn(false); i++)
        {
            if (DisplayColumns[i].Visible)
            {
                Rectangle r = getFilterRect(i);
                if (r.Contains(p))
                {
                    col = i;
                    return true;
                }
            }
        }
        return false;
    }


    /// <summary>
    /// Tests the cell rectangles of one record from ComputeRecord, whereas FindColumnAtPoint tests
    /// header cells.
    /// </summary>
    protected bool FindColumnInRow(Point p, int row, out int column)
    {
        column = -1;
        for(int i=GetFirstVisibleColumn(false); i <= FindLastVisibleColumn(false); i++)
        {
            if (i < 0 || !DisplayColumns[i].Visible)
                continue;

            Rectangle r = ComputeRecord(row, i);
            if (r.Contains(p))
            {
                column = i;
                return true;
            }
        }
        return false;
    }

    internal override bool FindColumnAtPoint(Point p, out int column)
    {
        column = -1;
        for(int i=GetFirstVisibleColumn(false); i <= FindLastVisibleColumn(false); i++)
        {
            if (DisplayColumns[i].Visible)
            {
                if (GetHeaderCellRect(i).Contains(p))
                {
                    column = i;
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Finds the record under the point first, then the column among that record's stacked cells.
    /// </summary>
    internal override bool FindColumnForPoint(Point point, out int col)
    {
        int x = -1;
        col = -1;
        if (RowAt(point, out x))
        {
            return FindColumnInRow(point, x, out col);
        }
        return false;
    }
		
    // multi-row
    internal override bool TryGetCellAt(Point p, out int row, out int column)
    {
        // With no columns, the outputs stay at row 0 and column -1.
        row=0;
        column=-1;
        if (ColumnCount > 0)
        {
            column=-1;
            if (RowAt(p, out row))
            {
                return FindColumnInRow(p, row, out column);
            }
        }
        return false;
    }

    // ###############################################
    // draw Area
    // ###############################################
    protected internal override Rectangle getFilterRect(int column)
    {
        // Takes the top row's cell for its X and width, then moves Y into the filter bar by one
        // ScrollOffset plus divider for each sub-line above. With ScrollOffset 20, divider 1 and
        // SubLine 2, the cell starts 42 below the bar's top.
        Rectangle r = ComputeRecord(GetTopRowIndex(), column);
        
        C1DisplayColumn dc = DisplayColumns[column];
        if (dc != null)
            r.Y = filterRect.Y + ScrollOffset * dc.SubLine + 
                dc.SubLine * GridLineStyle.DividerWidth;
        
        return r;
    }

    /// <summary>
    /// Indices outside the display column list give Rectangle.Empty. Block columns keep the base
    /// top and span every sub-line; other cells move down one ScrollOffset plus divider per
    /// sub-line and are one line tall. Example with ScrollOffset 20, divider 1 and three lines: a
    /// block cell is 62 high, and a SubLine 2 cell starts 42 down and is 21 high.
    /// </summary>
    internal override Rectangle ComputeRecord(int rowIndex, int column)
    {
        if (column<0 || DisplayColumns.Count <= column)
            return Rectangle.Empty;

        Rectangle rec;
        rec = base.ComputeRecord(rowIndex, column);

        C1DisplayColumn dc = DisplayColumns[column];
        if (column <= maxSplitCol)
        {
            rec.Height = ScrollOffset * SplitSize + GridLineStyle.DividerWidth + 1;
        }
        else
        {
            rec.Y += ScrollOffset * dc.SubLine + dc.SubLine * GridLineStyle.DividerWidth;
            rec.Height = ScrollOffset + GridLineStyle.DividerWidth;
        }
        return rec;
    }

    /// <summary>
    /// Block columns take the full header height of SplitBounds; other columns move down one
    /// CaptionHeight per sub-line.
    /// </summary>
    internal override Rectangle GetHeaderCellRect(int column)
    {
        Rectangle rec;

        rec = base.GetHeaderCellRect(column);

        C1DisplayColumn dc = DisplayColumns[column];
        if (column <= maxSplitCol)
        {
            rec.Height = SplitBounds.Height;
            return rec;
        }
        rec.Offset(0, CaptionHeight * dc.SubLine);
        return rec;
    }

    /// <summary>
    /// Same scheme as GetHeaderCellRect, using FooterRect and FooterHeight.
    /// </summary>
    internal override Rectangle GetFooterRowRect(int column)
    {
        Rectangle rec;

        rec = base.GetFooterRowRect(column);

        C1DisplayColumn dc = DisplayColumns[column];
        if (column <= maxSplitCol)
        {
            rec.Height = FooterRect.Height;
            return rec;
        }
        rec.Offset(0, FooterHeight * dc.SubLine);
        return rec;
    }

    /// <summary>
    /// Negative indices address non-data rows: -1 is the header strip, tall enough for every
    /// sub-line, and any other negative index is the footer strip. The RowHeight shift for a split
    /// marker only reaches the header, since the footer branch replaces r with FooterRect.
    /// </summary>
    internal override Rectangle GetRowBounds(int rowIndex)
    {
        if (rowIndex >= 0)
            return base.GetRowBounds(rowIndex);

        Rectangle r = ClientRect;
        if (SplitMarker.Length != 0)
            r.Y += RowHeight;

        if (rowIndex == -1)
        {
            r.Height = CaptionHeight * SplitSize;
        }
        else
        {
            r = FooterRect;
            r.Height = FooterHeight * SplitSize;
            r.X = ClientRect.X;
        }
        r.Width = EffectiveHeaderDividerHeight;

        return r;
    }

    /// <summary>
    /// Shrinks the rectangle by one pixel on each axis. The border uses GridLineStyle on the last
    /// sub-line only and the grid's gl lines on every line above it.
    /// </summary>
    internal override void PaintCellBackground(PaintEventArgs e, Rectangle r, C1DisplayColumn dc)
    {
        r.Height--;
        r.Width--;
        if (dc.SubLine == SplitSize-1)
            GridLineStyle.Render(e.Graphics, r);
        else
            gl.Render(e.Graphics, r);
        dc.ColumnDivider.RenderChange(e.Graphics, r, hvSpace);
    }

    // ###############################################
    // management
    // ###############################################

    internal override bool CanMoveColumn(int column, int byColumn)
    {
        return false;
    }

    /// <summary>
    /// newHeight is one sub-line's height. It is scaled to the whole record, with one divider
    /// between each pair of sub-lines, and ApplyRowHeight divides it back. Example: 20 with three
    /// lines and divider 1 becomes 62, and ApplyRowHeight stores (62-2)/3 = 20.
    /// </summary>
    protected internal override void setAutoSizeRowHeight(int rowIndex, int newHeight)
    {
        if (SplitSize == 0)
        {
            base.setAutoSizeRowHeight (rowIndex, newHeight);
            return;
        }
        newHeight = newHeight * SplitSize + (SplitSize-1) * GridLineStyle.DividerWidth;
        ApplyRowHeight(newHeight);

        computeArea(false);
        InvalidateRect(ClientRect);
    }

    /// <summary>
    /// Stores the per-sub-line height in Grid.fixedRowHeight using integer division. A result of 0
    /// or less, as with a very small newHeight, stores newHeight itself.
    /// </summary>
    internal override void ApplyRowHeight(int newHeight)
    {
        if (SplitSize == 0)
        {
            base.ApplyRowHeight(newHeight);
            return;
        }
        int temp = (newHeight - (SplitSize-1) * GridLineStyle.DividerWidth)/SplitSize;
        Grid.fixedRowHeight = temp <= 0 ? newHeight : temp;                                    
    }

    /// <summary>
    /// Returns an integer representing the height of a row.
    /// </summary>
    internal override int ContentWidth 
    {
        // ScrollOffset 20, divider 1 and three sub-lines give 63.
        get
        {
            if (SplitSize != 0)
                return ScrollOffset*SplitSize + SplitSize*GridLineStyle.DividerWidth;
            else
                return ScrollOffset;
        }
    }
    /// <summary>
    /// Grid lines of the owning grid, used by PaintCellBackground for every sub-line but the last.
    /// </summary>
    private GridLines gl
    {
        get {return ((C1TrueDBGrid)(object)Grid).gridLines;}
    }

    /// <summary>
    /// The column used as the left edge when scrolling.
    /// </summary>
    protected internal override int newLeft(int colIndex)
    {
        return GetLeftColumn(0);
    }

    /// <summary>
    /// Like newLeft, this ignores its arguments, so every sub-line gets the same left column.
    /// </summary>
    internal override int FindFirstVisibleColumn(int subline, bool leftCol=false)
    {
        return GetLeftColumn(0);
    }

    /// <summary>
    /// The result is cached in CachedRightColumn, and a negative value there means it still has to
    /// be computed.
    /// </summary>
    internal override int FindLastVisibleColumn(bool leftCol=false)
    {
        if (CachedRightColumn>=0)
            return CachedRightColumn;

        CachedRightColumn = GetLastVisibleColumnUpTo(ColumnCount-1);

        return CachedRightColumn;			
    }

    /// <summary>
    /// Any sizing other than None becomes AllRows, matching ApplyRowHeight, which stores a single
    /// height in Grid.fixedRowHeight.
    /// </summary>
    internal override RowSizingEnum GetRowSizingMode()
    {
        if (AllowRowSizing != RowSizingEnum.None)
            return RowSizingEnum.AllRows;
        return AllowRowSizing;
    }

    /// <summary>
    /// Finds the visible column starting nearest to the right of the scroll value; a later column
    /// must start more than 5 pixels further left to replace a candidate. It also finds the column
    /// with the largest right edge, hidden ones included. If that edge fits within the scrollable
    /// width from the current value, the rightmost column is brought into view. Otherwise the view
    /// scrolls to the candidate, unless the candidate is column 0 or none was found.
    /// </summary>
    internal override void AdjustHorizontalScroll()
    {
        int rightBound = HorizontalBar.Value;
        int leftColOffset = int.MaxValue;
        int newLeftCol = -1;
        int newRightCol = -1;
        int rightColOffset = -1;
        bool isEnd = false;

        for (int i=0; i<ColumnCount; i++)
        {
            C1DisplayColumn c = DisplayColumns[i];
            if ( c.Visible && (c.PositionX > rightBound) && 
                (c.PositionX-rightBound+5<leftColOffset-rightBound) )
            {
                newLeftCol = i;
                leftColOffset = c.PositionX;
            }
            if ((c.PositionX + c.Width) > rightColOffset)
            {
                newRightCol = i;
                rightColOffset = c.PositionX+c.Width;
            }
        }
        if ((rightColOffset - HorizontalBar.Value)<ScrollableBounds.Width)
            isEnd = true;
        if (newLeftCol>0 && !isEnd)
            this.goTo(leftColOffset);
        else if (isEnd && newRightCol >= 0)
            this.moveRightEdgeToVisible(newRightCol);
    }

    /// <summary>
    /// Among visible columns starting left of the scroll value, it picks each one that starts past
    /// the right edge of the previous pick, and the last pick wins. Example with value 150 and
    /// 50-wide columns at 0, 50, 100 and 200: column 0 is picked (edge 50), column 1 is passed
    /// over, and column 2 is picked, so the view goes to column 2.
    /// </summary>
    internal override void ScrollToPreviousColumn(ScrollEventArgs e)
    {
        int rightBound = HorizontalBar.Value;
        int newOffset=-1, newIndex=-1;
        for (int i=0; i<ColumnCount; i++)
        {
            C1DisplayColumn c = DisplayColumns[i];
            if (c.Visible)
            {
                if ((c.PositionX < rightBound) && 
                    (rightBound - c.PositionX < rightBound-newOffset) )
                {
                    newIndex = i;
                    newOffset = c.PositionX+c.Width;
                }
            }
        }
        if (newIndex >=0)
            gotoCol(newIndex);
    }

    internal override void ShowInsertionPoint(int column, Point p)
    {
        Console.WriteLine("displayinsertionpoint, col: "+column);
        base.ShowInsertionPoint(column, p);
    }

    /// <summary>
    /// Number of visible columns on sub-line s. UpdateDropTarget treats 0 as an empty target line.
    /// </summary>
    private int GetSizeCount(int s)
    {
        int c=0;

        for (int i=0; i<ColumnCount; i++)
        {
            C1DisplayColumn col = DisplayColumns[i];
            if (col.Visible && col.SubLine == s)
                c++;
        }
        return c;
    }

    /// <summary>
    /// Counts the visible columns sharing the given column's sub-line, the column itself included.
    /// </summary>
    private int getSubLineIndex(int dispOrder)
    {
        int subLine = DisplayColumns[dispOrder].SubLine;
        int count=0;

        for (int i=0; i<ColumnCount; i++)
        {
            C1DisplayColumn c = DisplayColumns[i];
            if (c.Visible && c.SubLine == subLine)
                count++;
        }
        return count;
    }

    /// <summary>
    /// Once a drag may start, a column that is alone on its line gets the No cursor.
    /// FinishColumnMove abandons the move when the grid's cursor is Cursors.No.
    /// </summary>
    internal override bool CanBeginColumnDrag(Point p)
    {
        bool handled = false;
        if (EditState == EditState.Idle)
        {
            handled = base.CanBeginColumnDrag(p);
            if (handled)
            {
                if (getSubLineIndex(DragColumn)<2)
                    SetCursor(Cursors.No);
            }
        }
        return handled;
    }

    /// <summary>
    /// Maps a point to its header band, each band CaptionHeight tall from the top of SplitBounds.
    /// Returns -1 outside the header or below the last band.
    /// </summary>
    private int GetRowIndex(Point p)
    {
        if (!SplitBounds.Contains(p))
            return -1;
        Rectangle r = SplitBounds;
        r.Height = CaptionHeight;
        for (int i=0; i<SplitSize; i++)
        {
            if (r.Contains(p))
                return i;
            r.Offset (0, CaptionHeight);
        }
        return -1;
    }

    /// <summary>
    /// Header hit test limited to one sub-line. A point past the last cell's right edge or before
    /// the first cell's left edge snaps to that end column, and -1 is left for the gaps between
    /// cells.
    /// </summary>
    private int GetColAtSplit(Point p, int split)
    {
        Rectangle r;
        int start = GetFirstColumnOnLine(split, false);
        int end   = GetLastColumnOnLine(split);
        for (int i=start; i<=end; i++)
        {
            C1DisplayColumn c = DisplayColumns[i];
            if (c==null || !c.Visible)
                continue;
            r = GetHeaderCellRect(i);
            if (r.Contains(p))
                return i;
        }
        r = GetHeaderCellRect(end);
        if (p.X > r.Right)
            return end;
        r = GetHeaderCellRect(start);
        if (p.X < r.Left)
            return start;

        return -1;
    }

    /// <summary>
    /// Sets targetSubLine, initially -1, from the band under the pointer; FinishColumnMove later
    /// gives it to the moved column. A drop on the dragged column's own line uses the base
    /// behaviour, and a point outside the header gets the No cursor. An empty target line makes the
    /// last visible column the DropColumn; otherwise the insertion point goes at the column under
    /// the pointer, if any.
    /// </summary>
    internal override void UpdateDropTarget(Point p)
    {
        int index = DisplayColumns[DragColumn].SubLine;
        targetSubLine = GetRowIndex(p);
        if (index == targetSubLine)
        {
            base.UpdateDropTarget(p);
            return;
        }
        if (targetSubLine < 0)
        {
            SetCursor(Cursors.No);
            return;
        }
        if (index >= 0)
        {
            if (GetSizeCount(targetSubLine) == 0)
            {
                DropColumn = FindLastVisibleColumn(false);
                return;
            }
            int n = GetColAtSplit(p, targetSubLine);
            if (n>-1)
                ShowInsertionPoint(n, p);
        }
    }

    /// <summary>
    /// Moves the column in the display list, puts it on targetSubLine and recomputes the area
    /// before raising OnColMove. If a handler cancels, EnforeColMove runs and the old sub-line and
    /// layout are restored. When DragColumn equals DropColumn, nothing changes, the sub-line
    /// included.
    /// </summary>
    internal override void FinishColumnMove(object sender, MouseEventArgs e)
    {
        DoSelection();
        if (Grid.Cursor == Cursors.No)
            return;
        if (DragColumn!=DropColumn)
        {
            C1DisplayColumn c = DisplayColumns[DragColumn];
            ColMoveEventArgs ce = new ColMoveEventArgs(DragColumn,DropColumn,c);
            DisplayColumns.RemoveAt(DragColumn);
            DisplayColumns.Insert(DropColumn, c);
            int old = c.subLine;

            c.subLine = targetSubLine;

            computeArea(false);
            Grid.OnColMove(ce);
            if (ce.Cancel)
            {
                EnforeColMove(ce);
                c.subLine = old;
                computeArea(false);
            }

            InvalidateGrid();
        }
    }

    /// <summary>
    /// A change of Merge alters which columns form the leading block, so sub-lines are reassigned
    /// after the base handler.
    /// </summary>
    protected internal override void OnDisplayColumnChanged
        (C1DisplayColumn.ColumnChangedEnum ccEnum, C1DisplayColumn column)
    {
        computeArea(false);

        base.OnDisplayColumnChanged(ccEnum, column);
        if (ccEnum == C1DisplayColumn.ColumnChangedEnum.Merge)
            AssignSubLines();
        InvalidateGrid();
    }

    /// <summary>
    /// A new column joins the sub-line of the nearest visible column before it. When there is none,
    /// its SubLine stays as CreateDisplayColumn left it.
    /// </summary>
    protected internal override void AddCol(C1DataColumn c)
    {
        C1DisplayColumn dc = CreateDisplayColumn(c);
        
        // compute the subline of the new column.
        int i = DisplayColumns.IndexOf(dc);
        int j = GetLastVisibleColumnUpTo(i-1);
        if (j>=0)
        {
            if (j!=i)
            {
                dc.SubLine = DisplayColumns[j].SubLine;
            }
        }
    }

    /// <summary>
    /// Number of stacked sub-lines per record. A RowSplit of 0 makes setAutoSizeRowHeight and
    /// ApplyRowHeight fall back to the base behaviour.
    /// </summary>
    private int SplitSize
    {
        get
        {
            if (Grid==null)
                return 1;
            return Grid.RowSplit;
        }
    }
}
