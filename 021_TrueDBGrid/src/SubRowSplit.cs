/// <summary>
/// Lays out a grid split so that each record's columns wrap onto several stacked sub-lines that fit
/// the visible width, instead of scrolling sideways. Each display column keeps a SubLine number,
/// and SubRows holds how many sub-lines there are. RedisplayColumnsNoSort drives the layout pass.
/// It assigns sub-lines when none exist, scales each sub-line to the scrollable width, computes
/// column X offsets, and publishes SubRows to the grid. The header, cell, filter and footer
/// rectangles from the base split are then shifted down by SubLine times the band height. Column
/// moves and resizes are kept within one sub-line.
/// </summary>
internal class SubRowSplit : C1.Win.TrueDBGrid.Split
{
    /// <summary>
    /// Holds the column being resized while StopItemResize runs, and is -1 otherwise. While it is
    /// set, RedisplayColumnsNoSort does nothing.
    /// </summary>
    private int _zcol_Resize = -1;

    /// <summary>
    /// Guards against re-entry while RedisplayColumnsNoSort is already running a layout pass.
    /// </summary>
    bool fromResize = false;
    internal SubRowSplit()
    {
    }

    internal SubRowSplit(C1.Win.TrueDBGrid.C1TrueDBGrid g)
        : base(g)
    {
    }

    internal SubRowSplit(C1.Win.TrueDBGrid.BaseGrid.View p)
        : base(p)
    {
    }

    /// <summary>
    /// Resetting SubRows to 0 makes HasNoSubRows true, so the next layout pass assigns sub-lines
    /// again for the new column set.
    /// </summary>
    internal override void initializeColumnLines(C1.Win.TrueDBGrid.C1DataColumnCollection cols)
    {
        SubRows = 0;
        base.initializeColumnLines(cols);
    }

    /// <summary>
    /// A zero frozen offset means no columns are frozen in this layout.
    /// </summary>
    protected internal override void ComputeFixedArea()
    {
        FrozenOffset = 0;
    }

    /// <summary>
    /// The header band takes CaptionHeight for each sub-line. For example, CaptionHeight 20 with 3
    /// sub-lines gives a 60-pixel header and moves the scrollable area down by 60. While filters
    /// are being edited, a filter bar one cell-band high per sub-line, plus 4 pixels, is taken from
    /// the top of what remains.
    /// </summary>
    internal override void updateHeaderRect()
    {
        SplitBounds = ScrollableBounds;
        if (ColumnHeaders)
        {
            SplitBounds.Height = CaptionHeight * SubRows;
            ScrollableBounds.Y += CaptionHeight * SubRows;
            ScrollableBounds.Height -= CaptionHeight * SubRows;
        }

        if (this.edittingFilters)
        {
            filterRect = ScrollableBounds;
            filterRect.Height = ((ScrollOffset + GridLineStyle.Thickness) * SubRows) + 4;
            ScrollableBounds.Y += filterRect.Height;
            ScrollableBounds.Height -= filterRect.Height;
            base.fillRectRows(filterRect);
        }
    }

    /// <summary>
    /// The footer takes FooterHeight for each sub-line and is cut from the bottom of the scrollable
    /// area.
    /// </summary>
    internal override void updateFootRect()
    {
        FooterRect = ScrollableBounds;
        if (ShowFooters)
        {
            FooterRect.Height = FooterHeight * SubRows;
            FooterRect.Y = ScrollableBounds.Bottom - FooterHeight * SubRows;
            ScrollableBounds.Height -= FooterRect.Height;
        }
    }

    internal virtual void AssignColumnRows()
    {
        int num1 = 0;
        int left = ClientArea.Left + EffectiveHeaderDividerHeight;
        for (int scol = 0; scol <= FindLastVisibleColumn(false); ++scol)
        {
            C1.Win.TrueDBGrid.C1DisplayColumn c1DisplayColumn = DisplayColumns[scol];
            if (c1DisplayColumn.Visible)
            {
                int num2 = left + c1DisplayColumn.Width + c1DisplayColumn.ColumnDivider.Thickness;
                if (left <= ScrollableBounds.Right && num2 > ScrollableBounds.Right)
                {
                    if (scol != 0 && DisplayColumns[GetLastVisibleColIndex(scol - 1)].SubLine != num1 + 1)
                        ++num1;
                    num2 = ClientArea.Left + EffectiveHeaderDividerHeight + c1DisplayColumn.Width + c1DisplayColumn.ColumnDivider.Thickness;
                    if (num2 > ScrollableBounds.Right)
                        num2 = ScrollableBounds.Right - c1DisplayColumn.ColumnDivider.Thickness;
                }

                left = num2;
                c1DisplayColumn.subLine = num1;
            }
        }

        SubRows = num1 + 1;
    }

    /// <summary>
    /// Returns the total width of the visible columns on one sub-line, counting each column's
    /// divider.
    /// </summary>
    internal int GetRowWidth(int subLine)
    {
        int num = 0;
        int count = ColumnCount;
        for (int index = 0; index < count; ++index)
        {
            C1.Win.TrueDBGrid.C1DisplayColumn c1DisplayColumn = DisplayColumns[index];
            if (c1DisplayColumn.Visible && c1DisplayColumn.SubLine == subLine)
                num = num + c1DisplayColumn.Width + c1DisplayColumn.ColumnDivider.Thickness;
        }

        return num;
    }

    /// <summary>
    /// Scales the visible columns on the sub-line whose index is greater than change, so -1 scales
    /// them all. Each width is rounded and held at MinWidth or above. Any remaining difference from
    /// the scrollable width goes to the sub-line's last column, which cannot go below 0. Example:
    /// two 120-pixel columns with 1-pixel dividers (242 total) fitted to 300 use a scale of about
    /// 1.24, giving 149 + 1 + 149 + 1 = 300.
    /// </summary>
    internal void ResizeRow(int subLine, float scale, int change)
    {
        for (int index = 0; index < ColumnCount; ++index)
        {
            if (index > change)
            {
                C1.Win.TrueDBGrid.C1DisplayColumn c1DisplayColumn = DisplayColumns[index];
                if (c1DisplayColumn.Visible && c1DisplayColumn.SubLine == subLine)
                {
                    int width = (int)(scale * c1DisplayColumn.Width + 0.5);
                    if (width < c1DisplayColumn.MinWidth)
                        width = c1DisplayColumn.MinWidth;
                    c1DisplayColumn.SetWidth(width);
                }
            }
        }

        if (ColumnCount > 0)
        {
            int sublineWidth = GetRowWidth(subLine);
            if (sublineWidth != ScrollableBounds.Width)
            {
                int num = sublineWidth - ScrollableBounds.Width;
                C1.Win.TrueDBGrid.C1DisplayColumn col = DisplayColumns[GetLastColumnInRow(subLine)];
                if (col != null)
                {
                    int width = col.Width - num;
                    if (width < 0)
                        width = 0;
                    col.SetWidth(width);
                }
            }

            GetRowWidth(subLine);
        }
    }

    /// <summary>
    /// Stretches or shrinks each sub-line whose width differs from the scrollable width, so every
    /// sub-line ends at the right border.
    /// </summary>
    internal virtual void FitRowsToWidth()
    {
        for (int subLine = 0; subLine < SubRows; ++subLine)
        {
            int num = GetRowWidth(subLine);
            if (num != ScrollableBounds.Width)
                ResizeRow(subLine, (float)ScrollableBounds.Width / (float)num, -1);
        }
    }

    /// <summary>
    /// Returns the highest-index visible column on the sub-line. If the sub-line has no columns, it
    /// returns the last visible column.
    /// </summary>
    internal int GetLastColumnInRow(int sublineNo)
    {
        int num1 = GetLastVisibleColIndex(ColumnCount - 1);
        int index1 = 0;
        for (; index1 < ColumnCount; ++index1)
        {
            C1.Win.TrueDBGrid.C1DisplayColumn c1DisplayColumn = DisplayColumns[index1];
            if (c1DisplayColumn.Visible && c1DisplayColumn.SubLine == sublineNo)
                num1 = index1;
        }

        return num1;
    }

    /// <summary>
    /// Returns the first visible column on the sub-line. If there is none, it falls back to the
    /// first visible column.
    /// </summary>
    internal int GetFirstColumnInRow(int sublineNo)
    {
        int num = GetFirstVisibleColIndex(0);
        int index = 0;
        for (; index < ColumnCount; ++index)
        {
            C1.Win.TrueDBGrid.C1DisplayColumn c1DisplayColumn = DisplayColumns[index];
            if (c1DisplayColumn.Visible && c1DisplayColumn.SubLine == sublineNo)
                return index;
        }

        return num;
    }

    /// <summary>
    /// Counts the visible columns that share column n's sub-line. UpdateMove uses this to stop
    /// dragging a column that is alone on its line.
    /// </summary>
    private int GetSubLineCount(int n)
    {
        int num1 = DisplayColumns[n].SubLine;
        int num2 = 0;
        int count = ColumnCount;
        for (int index = 0; index < count; ++index)
        {
            C1.Win.TrueDBGrid.C1DisplayColumn c1DisplayColumn = DisplayColumns[index];
            if (c1DisplayColumn.Visible && c1DisplayColumn.SubLine == num1)
                ++num2;
        }

        return num2;
    }

    internal virtual bool HasNoSubRows()
    {
        return SubRows == 0;
    }

    /// <summary>
    /// X positions restart at the shell row width on every sub-line. MaxRowWidth ends up as the
    /// right edge of the widest sub-line.
    /// </summary>
    internal void ComputeColumnOffsets()
    {
        MaxRowWidth = 0;
        int subRows = SubRows;
        for (int subLine = 0; subLine < subRows; ++subLine)
        {
            int left = GetShellRowWidth();
            int lastCol = FindLastVisibleColumn(false);
            for (int index = 0; index <= lastCol; ++index)
            {
                C1.Win.TrueDBGrid.C1DisplayColumn c1DisplayColumn = DisplayColumns[index];
                if (c1DisplayColumn != null && c1DisplayColumn.SubLine == subLine && c1DisplayColumn.Visible)
                {
                    c1DisplayColumn.PositionX = left;
                    left = left + c1DisplayColumn.Width + c1DisplayColumn.ColumnDivider.Thickness;
                    if (left > MaxRowWidth)
                        MaxRowWidth = left;
                }
            }
        }
    }

    /// <summary>
    /// The layout steps run in a fixed order. Sub-lines are assigned first, only when none exist
    /// yet, then widths are fitted, then offsets are computed from the fitted widths. SubRows is
    /// passed to the grid last.
    /// </summary>
    internal override void RedisplayColumnsNoSort()
    {
        if (this._zcol_Resize != -1 || ColumnCount == 0)
            return;
        if (fromResize)
            return;

        fromResize = true;
        if (HasNoSubRows())
        {
            AssignColumnRows();
            RefreshColumns(false);
        }

        FitRowsToWidth();
        ComputeColumnOffsets();
        Grid.SubRowCount = SubRows;
        fromResize = false;
    }

    /// <summary>
    /// Reports true when any sub-line is wider than the scrollable area.
    /// </summary>
    internal override bool RowSplitUpdate()
    {
        for (int subLine = 0; subLine < SubRows; ++subLine)
        {
            if (GetRowWidth(subLine) > ScrollableBounds.Width)
                return true;
        }

        return false;
    }

    /// <summary>
    /// After the base resize finishes, the columns that follow the resized one on its sub-line are
    /// scaled by the ratio of the space left over after and before. Example: an area of 300 with a
    /// column going from 100 to 150 changes the space left from 200 to 150, a scale of 0.75.
    /// _zcol_Resize blocks the layout pass until this scaling is done.
    /// </summary>
    internal override void StopItemResize()
    {
        this._zcol_Resize = PendingColumn;
        C1.Win.TrueDBGrid.C1DisplayColumn c1DisplayColumn = DisplayColumns[PendingColumn];
        int oldAvailWidth = ScrollableBounds.Width - c1DisplayColumn.Width;
        base.StopItemResize();
        int width = ScrollableBounds.Width - c1DisplayColumn.Width;
        ResizeRow(c1DisplayColumn.SubLine, (float)width / (float)oldAvailWidth, _zcol_Resize);
        _zcol_Resize = -1;
        RefreshColumns(false);
    }

    /// <summary>
    /// When the two columns are on different sub-lines, this is true only if the pointer is left of
    /// the scrollable area.
    /// </summary>
    internal override bool GetDragItemFromMid(int ndrag, System.Drawing.Point p)
    {
        C1.Win.TrueDBGrid.C1DisplayColumn col1 = DisplayColumns[ndrag];
        C1.Win.TrueDBGrid.C1DisplayColumn col2 = DisplayColumns[DragColumn];
        return col1.SubLine != col2.SubLine ? p.X < ScrollableBounds.Left : base.GetDragItemFromMid(ndrag, p);
    }

    /// <summary>
    /// A drop is allowed only within the dragged column's own sub-line.
    /// </summary>
    internal override bool IsOkCol(int drag, int drop)
    {
        return DisplayColumns[drag].SubLine == DisplayColumns[drop].SubLine;
    }

    /// <summary>
    /// Shows the No cursor when the dragged column is the only one on its sub-line.
    /// MouseMoveWhileMoving then ignores the drag.
    /// </summary>
    internal override bool UpdateMove(System.Drawing.Point startPoint)
    {
        bool move = false;

        if (EditState == EditState.MovingColumn)
        {
            move = base.UpdateMove(startPoint);
            if (move && GetSubLineCount(DragColumn) < 2)
                SetCursor(System.Windows.Forms.Cursors.No);
        }

        return move;
    }

    /// <summary>
    /// Moves the dragged column to the drop index and gives it the drop column's sub-line, then
    /// runs the layout again before raising ColMove. If the event is canceled, the column's old
    /// sub-line is restored and the layout runs again.
    /// </summary>
    internal override void MouseMoveWhileMoving(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        UpdateAutoscroll();

        if (Grid.Cursor == System.Windows.Forms.Cursors.No)
            return;

        if (DragColumn != DropColumn)
        {
            C1.Win.TrueDBGrid.C1DisplayColumn col1 = DisplayColumns[DragColumn];
            C1.Win.TrueDBGrid.C1DisplayColumn col2 = DisplayColumns[DropColumn];
            System.Drawing.Point mousePoint = System.Windows.Forms.Control.MousePosition;
            System.Drawing.Point p = PointToClientCoords(mousePoint);
            if (DropColumn != 0 && GetDragItemFromMid(DropColumn, p))
                --DropColumn;
            DisplayColumns.RemoveAt(DragColumn);
            DisplayColumns.Insert(DropColumn, col1);
            int sublineNo = col1.subLine;
            col1.subLine = col2.SubLine;

            RedisplayColumnsNoSort();

            C1.Win.TrueDBGrid.ColMoveEventArgs ce = new C1.Win.TrueDBGrid.ColMoveEventArgs(DragColumn, DropColumn, col1);
            Grid.OnColMove(ce);
            if (ce.Cancel)
            {
                ScrollBackWhenCanceled(ce);
                col1.subLine = sublineNo;
                RedisplayColumnsNoSort();
            }
            InvalidateGrid();
        }
    }

    /// <summary>
    /// Returns the top of the header band for the given sub-line, measured from the first visible
    /// column's header.
    /// </summary>
    private int GetRowX(int subLine)
    {
        int firstVisibleColIndex = GetFirstVisibleColIndex(0);
        System.Drawing.Rectangle headerRect = GetHeaderRect(firstVisibleColIndex);
        headerRect.Offset(0, CaptionHeight * subLine);
        return headerRect.Y;
    }

    internal override int GetColumnHeaderOffset(C1.Win.TrueDBGrid.C1DisplayColumn col)
    {
        return CaptionHeight * col.SubLine;
    }

    /// <summary>
    /// A direct header hit wins. Otherwise a pointer inside another sub-line's header band, but
    /// past the left or right border, maps to that line's first or last column, so a column can be
    /// dropped at either end of a line. Returns -1 when nothing matches.
    /// </summary>
    internal override int GetMovedColFromPoint(System.Drawing.Point p)
    {
        int num;
        for (int firstVisibleColumn = GetFirstVisibleColumn(false); firstVisibleColumn <= FindLastVisibleColumn(false); ++firstVisibleColumn)
        {
            if (GetHeaderRect(firstVisibleColumn).Contains(p))
                return firstVisibleColumn;
        }

        num = DisplayColumns[DragColumn].SubLine;
        for (int index = 0; index < SubRows; ++index)
        {
            if (index != num)
            {
                int rowX = GetRowX(index);
                if (p.Y >= rowX && p.Y <= rowX + CaptionHeight)
                {
                    if (p.X <= ScrollableBounds.Left)
                        return GetFirstColumnInRow(index);
                    if (p.X >= ScrollableBounds.Right)
                        return GetLastColumnInRow(index);
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// Checks the current column's cell, which may sit on a lower sub-line, against the scrollable
    /// area's top and bottom.
    /// </summary>
    internal override bool IsRowClipped(int row)
    {
        System.Drawing.Rectangle cellRect = base.GetSubRowCellRect(row, CurrentColumn);
        return cellRect.Bottom > ScrollableBounds.Bottom || cellRect.Top < ScrollableBounds.Top;
    }

    protected override bool filterColumnAt(System.Drawing.Point p, out int colIndex)
    {
        colIndex = -1;
        for (int col = GetFirstVisibleColumn(false); col <= FindLastVisibleColumn(false); ++col)
        {
            if (getFilterRect(col).Contains(p))
            {
                colIndex = col;
                return true;
            }
        }

        return false;
    }

    protected bool GetVisibleColRect(System.Drawing.Point p, int rowY, out int colIndex)
    {
        colIndex = -1;
        for (int col = GetFirstVisibleColumn(false); col <= FindLastVisibleColumn(false); ++col)
        {
            if (GetSubRowCellRect(rowY, col).Contains(p))
            {
                colIndex = col;
                return true;
            }
        }

        return false;
    }

    internal override bool GetVisibleColFromPoint2(System.Drawing.Point p, out int colIndex)
    {
        colIndex = -1;
        for (int col = GetFirstVisibleColumn(false); col <= FindLastVisibleColumn(false); ++col)
        {
            System.Drawing.Rectangle headerRect = GetHeaderRect(col);
            if (headerRect.Contains(p))
            {
                colIndex = col;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// A point with Y equal to 0 is tested against the column headers. Any other point is first
    /// resolved to a row, then to the sub-line cell inside that row.
    /// </summary>
    internal override bool GetVisibleColFromPoint(System.Drawing.Point p, out int colIndex)
    {
        colIndex = -1;
        if (p.Y == 0)
        {
            for (int col = GetFirstVisibleColumn(false); col <= FindLastVisibleColumn(false); ++col)
            {
                System.Drawing.Rectangle headerRect = GetHeaderRect(col);
                if (headerRect.Contains(p))
                {
                    colIndex = col;
                    return true;
                }
            }

            return false;
        }

        int num = -1;
        colIndex = -1;
        return GetRowFromPoint(p, out num) && GetVisibleColRect(p, num, out colIndex);
    }

    internal override bool GetVisibleColFromPoint(System.Drawing.Point p, out int rowIndex, out int colIndex)
    {
        colIndex = -1;
        return GetRowFromPoint(p, out rowIndex) && GetVisibleColRect(p, rowIndex, out colIndex);
    }

    /// <summary>
    /// Places the filter cell in the filter bar, moved down by one cell band for each sub-line
    /// above it. A missing column gives a zero-height rectangle.
    /// </summary>
    protected internal override System.Drawing.Rectangle getFilterRect(int col)
    {
        System.Drawing.Rectangle filterRect = GetSubRowCellRect(GetTopRowIndex(), col);
        C1.Win.TrueDBGrid.C1DisplayColumn c1DisplayColumn = DisplayColumns[col];
        if (c1DisplayColumn == null)
            filterRect.Height = 0;
        else
            filterRect.Y = this.filterRect.Y + ScrollOffset * c1DisplayColumn.SubLine + c1DisplayColumn.SubLine * GridLineStyle.Thickness;
        return filterRect;
    }

    /// <summary>
    /// Each sub-line cell is one band high, ScrollOffset plus the grid-line thickness. It is moved
    /// down by that band height times SubLine. An out-of-range column gives Rectangle.Empty.
    /// </summary>
    internal override System.Drawing.Rectangle GetSubRowCellRect(int yRow, int col)
    {
        if (col < 0 || DisplayColumns.Count <= col)
            return System.Drawing.Rectangle.Empty;
        System.Drawing.Rectangle subRowCellRect = base.GetSubRowCellRect(yRow, col);
        C1.Win.TrueDBGrid.C1DisplayColumn c1DisplayColumn = DisplayColumns[col];
        subRowCellRect.Y = subRowCellRect.Y + (ScrollOffset * c1DisplayColumn.SubLine + c1DisplayColumn.SubLine * GridLineStyle.Thickness);
        subRowCellRect.Height = ScrollOffset + GridLineStyle.Thickness;
        return subRowCellRect;
    }

    internal override System.Drawing.Rectangle GetHeaderRect(int col)
    {
        System.Drawing.Rectangle rectangle = base.GetHeaderRect(col);
        C1.Win.TrueDBGrid.C1DisplayColumn c1DisplayColumn = DisplayColumns[col];
        rectangle.Offset(0, CaptionHeight * c1DisplayColumn.SubLine);
        return rectangle;
    }

    internal override System.Drawing.Rectangle GetFooterRect(int col)
    {
        System.Drawing.Rectangle rectangle = SplitBounds;
        rectangle.Height = CaptionHeight;
        C1.Win.TrueDBGrid.C1DisplayColumn c1DisplayColumn = DisplayColumns[col];
        rectangle.X = ClientArea.Left + EffectiveHeaderDividerHeight + c1DisplayColumn.PositionX - ScrollLeft;
        rectangle.Width = GetDisplayColumnWidth(col);
        rectangle.Y = FooterRect.Top;
        rectangle.Offset(0, FooterHeight * c1DisplayColumn.SubLine);
        return rectangle;
    }

    /// <summary>
    /// Non-negative indexes use the base rectangle. For the negative indexes, -1 covers the header
    /// area of all sub-lines, and any other value covers the footer area. Both are as wide as
    /// EffectiveHeaderDividerHeight.
    /// </summary>
    internal override System.Drawing.Rectangle GetColCellRect(int scol)
    {
        if (scol >= 0)
            return base.GetColCellRect(scol);
        System.Drawing.Rectangle clientRect = ClientRect;
        if (SplitMarker.Length != 0)
            clientRect.Y += RowHeight;
        if (scol == -1)
            clientRect.Height = CaptionHeight * SubRows;
        else
        {
            clientRect = FooterRect;
            clientRect.Height = FooterHeight * SubRows;
            clientRect.X = ClientRect.X;
        }

        clientRect.Width = EffectiveHeaderDividerHeight;
        return clientRect;
    }

    /// <summary>
    /// The bottom sub-line draws its lower edge with the split's grid-line style. Inner sub-lines
    /// use the grid's GridLines, which separates records from the lines inside a record.
    /// </summary>
    internal override void DrawCell(
      System.Windows.Forms.PaintEventArgs pe,
      System.Drawing.Rectangle r,
      C1.Win.TrueDBGrid.C1DisplayColumn col)
    {
        r.Height = r.Height - 1;
        r.Width = r.Width - 1;
        if (col.SubLine == SubRows - 1)
            GridLineStyle.DrawBottom(pe.Graphics, r);
        else
            gridlines.DrawBottom(pe.Graphics, r);
        col.ColumnDivider.DrawRight(pe.Graphics, r, DividerContext);
    }

    internal override bool SupportsHorizSplit(int split, int row)
    {
        return false;
    }

    /// <summary>
    /// The auto-sized height applies to each sub-line, so it is multiplied out before being stored.
    /// Example: 18 pixels with 3 sub-lines and 1-pixel lines gives 18*3 + 2 = 56. setPieceRowHeight
    /// then divides 56 back to 18.
    /// </summary>
    protected internal override void setAutoSizeRowHeight(int rowIndex, int height)
    {
        if (SubRows == 0)
        {
            base.setAutoSizeRowHeight(rowIndex, height);
        }
        else
        {
            height = height * SubRows + (SubRows - 1) * GridLineStyle.Thickness;
            setPieceRowHeight(height);
            RefreshColumns(false);
            InvalidateRect(ClientRect);
        }
    }

    /// <summary>
    /// Turns a whole-record height back into a per-sub-line height. If the result would be 0 or
    /// less, the full height is used instead.
    /// </summary>
    internal override void setPieceRowHeight(int rowHeight)
    {
        if (SubRows == 0)
        {
            base.setPieceRowHeight(rowHeight);
        }
        else
        {
            int num = (rowHeight - (SubRows - 1) * GridLineStyle.Thickness) / SubRows;
            Grid.SubRowHeight = num <= 0 ? rowHeight : num;
        }
    }

    /// <summary>
    /// With sub-lines this is one cell band (ScrollOffset plus line thickness) for each sub-line.
    /// </summary>
    internal override int ContentWidth
    {
        get
        {
            return SubRows != 0 ? ScrollOffset * SubRows + SubRows * GridLineStyle.Thickness : ScrollOffset;
        }
    }

    private C1.Win.TrueDBGrid.Util.GridLines gridlines
    {
        get
        {
            return ((C1.Win.TrueDBGrid.C1TrueDBGrid)Grid).GridLines;
        }
    }

    /// <summary>
    /// Always returns the first visible column, because this layout never scrolls sideways by
    /// column.
    /// </summary>
    protected internal override int newLeft(int topLeftCol)
    {
        return GetFirstVisibleColIndex(0);
    }

    internal override int FindFirstVisibleColumn(int leftFrame, bool doNotIgnoreScrollingState = false)
    {
        return GetFirstVisibleColIndex(0);
    }

    /// <summary>
    /// Caches the last visible column in CachedRightColumn and recomputes it only while that value
    /// is negative. getPartialColumn is ignored.
    /// </summary>
    internal override int FindLastVisibleColumn(bool getPartialColumn = false)
    {
        if (CachedRightColumn >= 0)
            return CachedRightColumn;
        else
            CachedRightColumn = GetLastVisibleColIndex(ColumnCount - 1);
        return CachedRightColumn;
    }

    /// <summary>
    /// Any row-sizing mode other than None is treated as AllRows.
    /// </summary>
    internal override C1.Win.TrueDBGrid.RowSizingEnum GetRowSizing()
    {
        return _rowSizing != C1.Win.TrueDBGrid.RowSizingEnum.None ? C1.Win.TrueDBGrid.RowSizingEnum.AllRows : _rowSizing;
    }

    internal override int RecordSelectorWidth
    {
        get
        {
            return -1;
        }
    }
}
