/*
 * Lays out child items in a grid of tracks. Each item has a packed cell pair and, optionally, a
 * packed span pair, and each track number can have a size, a minimum and a maximum; each setter
 * calls RequestLayout only when a stored value changes. ArrangeGrid works in passes: it sizes each
 * item on its own, takes the widest item per horizontal track and the tallest per vertical track,
 * applies stored sizes and width limits, shares leftover space among tracks with negative sizes,
 * and finally positions single-cell and spanned items. Horizontal tracks are keyed by the SecondOf
 * value of an item's cell pair and vertical tracks by its FirstOf value. ResetLayout only sets a
 * flag, which the next ArrangeGrid uses to drop entries for items whose Parent is no longer this
 * container.
 */
using System;
using System.Collections.Generic;
using C1.Util.DX;

internal class GridLayoutEngine : LayoutContainer
{
    /// <summary>
    /// A dictionary mapping layout items to a long value that encodes the column and row.
    /// </summary>
    private Dictionary<LayoutItem, long> _columnsAndRows;

    /// <summary>
    ///  A dictionary mapping layout items to a long value that encodes column span and row span.
    /// </summary>
    private Dictionary<LayoutItem, long> _columnSpansAndRowSpans;

    /// <summary>
    ///  A dictionary mapping column number to column size.
    /// </summary>
    private Dictionary<int, float> _columnNumbersAndSizes;

    /// <summary>
    /// A dictionary mapping column to MinWidth indexed by column number.
    /// </summary>
    private Dictionary<int, float> _columnNumbersAndMinWidths;

    /// <summary>
    /// A dictionary mapping column to MaxWidth indexed by column number.
    /// </summary>
    private Dictionary<int, float> _columnNumbersAndMaxWidths;

    /// <summary>
    ///  A dictionary mapping row number to row size.
    /// </summary>
    private Dictionary<int, float> _rowNumbersAndSizes;

    /// <summary>
    /// Constructs a new instance of GridLayoutEngine.
    /// </summary>
    public GridLayoutEngine()
    {
        _columnsAndRows = new Dictionary<LayoutItem, long>();
        _columnSpansAndRowSpans = new Dictionary<LayoutItem, long>();
        _columnNumbersAndSizes = new Dictionary<int, float>();
        _columnNumbersAndMinWidths = new Dictionary<int, float>();
        _columnNumbersAndMaxWidths = new Dictionary<int, float>();
        _rowNumbersAndSizes = new Dictionary<int, float>();
    }

    /// <summary>
    /// Creates the item collection for this container.
    /// </summary>
    /// <returns>A new item collection owned by this container.</returns>
    protected override OwnedItemCollection CreateLayoutContext()
    {
        return new OwnerNotifyingCollection(this);
    }

    /// <summary>
    /// Adds the item to Items and records its cell, replacing any cell stored earlier for the same
    /// item; this method itself does not call RequestLayout.
    /// </summary>
    public void SetCell(LayoutItem dockable, int column, int row)
    {
        Items.Add(dockable);
        _columnsAndRows[dockable] = LayoutMath.PackPair(column, row);
    }

    public void SetSpans(LayoutItem dockable, int column, int row, int columnSpan, int rowSpan)
    {
        Items.Add(dockable);
        // Cell (0, 0) is not stored; wherever the cell is looked up, a missing entry reads back as
        // the default 0L from TryGetValue.
        if (column > 0 || row > 0) { _columnsAndRows[dockable] = LayoutMath.PackPair(column, row); }
        // Spans are stored only when one of them exceeds 1, so a missing entry means a single
        // cell, which is what GetMergedSpan reports.
        if (columnSpan > 1 || rowSpan > 1) { _columnSpansAndRowSpans[dockable] = LayoutMath.PackPair(columnSpan, rowSpan); }
    }

    /// <summary>
    /// Stores the new cell and requests layout only when its packed value differs from the stored
    /// one; an item with no entry is compared against 0L.
    /// </summary>
    public void UpdateCell(LayoutItem dockable, int column, int row)
    {
        _columnsAndRows.TryGetValue(dockable, out long columnsAndRows); 
        long newColumnsAndRows = LayoutMath.PackPair(column, row);
        if (columnsAndRows != newColumnsAndRows)
        {
            _columnsAndRows[dockable] = newColumnsAndRows; ;
            RequestLayout();
        }
    }

    /// <summary>
    /// For an item with no stored cell, both outputs come from the default pair 0L.
    /// </summary>
    public void GetCell(LayoutItem dockable, ref int column, ref int row)
    {
        _columnsAndRows.TryGetValue(dockable, out long columnsAndRows);
        column = LayoutMath.FirstOf(columnsAndRows);
        row = LayoutMath.SecondOf(columnsAndRows);
    }

    /// <summary>
    /// A 1 by 1 span is kept as no entry at all, as in SetSpans. ArrangeGrid treats an item as
    /// spanned only because an entry exists, so the entry is removed rather than set to 1 by 1.
    /// </summary>
    public void SetMergedSpan(LayoutItem dockable, int columnSpan, int rowSpan)
    {
        if (columnSpan == 1 && rowSpan == 1)
        {
            if (_columnSpansAndRowSpans.ContainsKey(dockable))
            {
                _columnSpansAndRowSpans.Remove(dockable);
                RequestLayout();
            }
        }
        else
        {
            long newColumnSpansAndRowSpans = LayoutMath.PackPair(columnSpan, rowSpan);
            if (!_columnSpansAndRowSpans.TryGetValue(dockable, out long columnSpansAndRowSpans) ||
                columnSpansAndRowSpans != newColumnSpansAndRowSpans)
            {
                _columnSpansAndRowSpans[dockable] = newColumnSpansAndRowSpans;
                RequestLayout();
            }
        }
    }

    public void GetMergedSpan(LayoutItem dockable, ref int columnSpan, ref int rowSpan)
    {
        if (_columnSpansAndRowSpans.TryGetValue(dockable, out long columnSpansAndRowSpans))
        {
            columnSpan = LayoutMath.FirstOf(columnSpansAndRowSpans);
            rowSpan = LayoutMath.SecondOf(columnSpansAndRowSpans);
        }
        else
        {
            columnSpan = 1;
            rowSpan = 1;
        }
    }

    /// <summary>
    /// Sets the size of the horizontal track that ArrangeGrid finds through an item's SecondOf
    /// value. A size of 0 or more is a width before scaling. A negative size makes the track
    /// proportional, with the magnitude as its weight against the other negative tracks.
    /// </summary>
    public void SetRowSize(int column, float size)
    {
        if (!_columnNumbersAndSizes.TryGetValue(column, out float colSize) || colSize != size)
        {
            _columnNumbersAndSizes[column] = size;
            RequestLayout();
        }
    }

    public bool TryGetRowSize(int column, out float size)
    {
        return _columnNumbersAndSizes.TryGetValue(column, out size);
    }

    public void RemoveRowSize(int column)
    {
        if (_columnNumbersAndSizes.ContainsKey(column))
        {
            _columnNumbersAndSizes.Remove(column);
            RequestLayout();
        }
    }

    /// <summary>
    /// A minimum of 0 or less removes the entry. In ArrangeGrid, minimums apply only to horizontal
    /// tracks: they clamp the content width of a track with no stored size and bound the share of a
    /// proportional track.
    /// </summary>
    public void SetRowMinimum(int column, float minWidth)
    {
        if (minWidth > 0f)
        {
            if (!_columnNumbersAndMinWidths.TryGetValue(column, out float colMinWidth) ||
                colMinWidth != minWidth)
            {
                _columnNumbersAndMinWidths[column] = minWidth;
                RequestLayout();
            }
        }
        else if (_columnNumbersAndMinWidths.ContainsKey(column))
        {
            _columnNumbersAndMinWidths.Remove(column);
            RequestLayout();
        }
    }

    /// <summary>
    /// Same rules as SetRowMinimum: only positive maximums are stored, and they cap the widths of
    /// content-sized and proportional horizontal tracks.
    /// </summary>
    public void SetRowMaximum(int column, float maxWidth)
    {
        if (maxWidth > 0f)
        {
            if (!_columnNumbersAndMaxWidths.TryGetValue(column, out float colMaxWidth) ||
                colMaxWidth != maxWidth)
            {
                _columnNumbersAndMaxWidths[column] = maxWidth;
                RequestLayout();
            }
        }
        else if (_columnNumbersAndMaxWidths.ContainsKey(column))
        {
            _columnNumbersAndMaxWidths.Remove(column);
            RequestLayout();
        }
    }

    /// <summary>
    /// Clears all horizontal track sizes and limits without calling RequestLayout, unlike the
    /// single-entry setters.
    /// </summary>
    public void ClearRowLimits()
    {
        _columnNumbersAndSizes.Clear();
        _columnNumbersAndMinWidths.Clear();
        _columnNumbersAndMaxWidths.Clear();
    }

    /// <summary>
    /// Sets the size of the vertical track matched by an item's FirstOf value. Negative sizes are
    /// proportional weights, and vertical tracks have no minimum or maximum.
    /// </summary>
    public void SetColumnSize(int row, float size)
    {
        if (!_rowNumbersAndSizes.TryGetValue(row, out float rowSize) || rowSize != size)
        {
            _rowNumbersAndSizes[row] = size;
            RequestLayout();
        }
    }

    public bool TryGetColumnSize(int row, out float size)
    {
        return _rowNumbersAndSizes.TryGetValue(row, out size);
    }

    public void RemoveColumnSize(int row)
    {
        if (_rowNumbersAndSizes.ContainsKey(row))
        {
            _rowNumbersAndSizes.Remove(row);
            RequestLayout();
        }
    }

    /// <summary>
    /// Clears the vertical track sizes without calling RequestLayout.
    /// </summary>
    public void ClearColumnSizes()
    {
        _rowNumbersAndSizes.Clear();
    }

    /// <summary>
    /// A width or height of 0 or less means that axis is measured and written back through the ref
    /// parameter; a positive value is the size to arrange into. Sizes pass through ScaleSize, and
    /// Bounds hold only a size until the final loop gives them a position.
    /// </summary>
    internal override void ArrangeGrid(ref float width, ref float height, float scaleFactor)
    {
        // Returns at once when TryReuseSize succeeds, leaving every item's bounds as they are.
        if (TryReuseSize(ref width, ref height, scaleFactor))
        {
            return;
        }

        // ResetLayout sets this flag. Clearing it here means detached items are pruned once per
        // reset, not on every arrange.
        if (UpdateFlag(LayoutItem.ReservedFlag16384, false))
        {
            RemoveDetachedItems();
        }

        // Used to hold unique columns and rows that are specified in layout.
        HashSet<int> specifiedColumns = new HashSet<int>();
        // Tracks with a stored size exist even when no item sits in them, so their widths are
        // still counted.
        foreach (int column in _columnNumbersAndSizes.Keys)
        {
            specifiedColumns.Add(column);
        }

        HashSet<int> specifiedRows = new HashSet<int>();
        foreach (int row in _rowNumbersAndSizes.Keys)
        {
            specifiedRows.Add(row);
        }

        bool fillsWidth = width > 0f;
        bool fillsHeight = height > 0f;
        bool reverseRowNumbers = IsRightToLeft;
        // IsRightToLeft mirrors the layout; with it set, columns are laid out right to left further down.
        Insets.GetExtents(out float left, out float top, out float wrapWidth, out float wrapHeight, scaleFactor, reverseRowNumbers);
        // The third and fourth extents are added to left and top, so right and bottom hold the
        // total horizontal and vertical insets, not edge coordinates.
        float right = left + wrapWidth;
        float bottom = top + wrapHeight;
        float widthRemainder = 0f;
        float heightRemainder = 0f;
        bool refill = false;
        // When measuring, width starts at the insets and grows once the tracks are known. When
        // arranging, widthRemainder is the content width left for tracks.
        if (!fillsWidth) { width = right; }
        else
        {
            widthRemainder = width - right;
            refill |= widthRemainder < 0.5f;
        }
        if (!fillsHeight) { height = bottom; }
        else
        {
            heightRemainder = height - bottom;
            refill |= heightRemainder < 0.5f;
        }
        IList<LayoutItem> dockables = Items.ItemList;
        int lastDockableIndex = dockables.Count - 1;
        // With less than half a unit of content area on a filled axis, every item is collapsed and
        // the method returns without placing anything.
        if (refill)
        {
            for (int i = 0; i <= lastDockableIndex; i++)
            {
                dockables[i].Collapse();
            }
            return;
        }
        float columnPos = 0f;
        float rowPos = 0f;
        // First pass: each participating item is sized on its own, either from its track's stored
        // size or from its own Width and Height. The track keys of every item that gets a size are
        // recorded.
        for (int i = 0; i <= lastDockableIndex; i++)
        {
            LayoutItem dockable = dockables[i];
            if (!dockable.IsParticipating)
            {
                continue;
            }
            if (_columnSpansAndRowSpans.ContainsKey(dockable)) //Simplified arrange logic in case has column and row spans.
            {
                // Spanned items are collapsed here and are sized and placed only in the final
                // loop, so they never widen a single track.
                dockable.Collapse(); continue;
            }
            _columnsAndRows.TryGetValue(dockable, out long columnsAndRows);
            int rowNumber = LayoutMath.SecondOf(columnsAndRows);
            int columnNumber = LayoutMath.FirstOf(columnsAndRows);
            refill = false;
            bool remainingDockableSize = false;
            // A columnPos or rowPos left at 0 means ScaleSize has to measure that dimension;
            // HasZeroSize records this below.
            columnPos = 0f;
            // A stored size of 0 or more is used as the width. A negative size counts only when
            // the width is filled. When measuring, the item falls back to its own Width, so a
            // measured proportional track starts from its content size.
            if (_columnNumbersAndSizes.TryGetValue(rowNumber, out float size) && (size >= 0f || fillsWidth))
            {
                if (size >= 0f)
                {
                    columnPos = size * scaleFactor;
                    // An item whose track is narrower than its scaled, rounded Margin is
                    // collapsed.
                    refill = columnPos < LayoutMath.Round(dockable.Margin * scaleFactor);
                }
                else
                {
                    //Auto sizing column - designed control size to be remaining width that is shared by all columns.
                    dockable.Collapse();
                    continue;
                }
            }
            else if (!dockable.AutoWidth)
            {
                columnPos = dockable.Width * scaleFactor;
                refill = columnPos < 0.5f;
            }
            if (!refill)
            {
                rowPos = 0f;
                // Vertical tracks are looked up by the FirstOf value, with the same stored,
                // proportional and own-size choices as for width, and Padding as the height
                // minimum.
                if (_rowNumbersAndSizes.TryGetValue(columnNumber, out float rowheight) && (rowheight >= 0f || fillsHeight))
                {
                    if (rowheight >= 0f)
                    {
                        rowPos = rowheight * scaleFactor;
                        refill = rowPos < LayoutMath.Round(dockable.Padding * scaleFactor);
                    }
                    else if (columnPos != 0f)
                    {
                        //Auto sizing row - requires valid column
                        rowPos = LayoutMath.Round(dockable.Padding * scaleFactor);
                        refill = columnPos < 0.5f;
                        // A proportional height on a filled axis gets a provisional height equal
                        // to the scaled Padding and skips ScaleSize, because the row pass sets the
                        // real height. When columnPos is 0, this branch is skipped and rowPos
                        // stays 0.
                        remainingDockableSize = true;
                    }
                } 
                else if (!dockable.AutoHeight)
                {
                    rowPos = dockable.Height * scaleFactor;
                    refill = rowPos < 0.5f;
                }
            }
            if (!refill)
            {
                dockable.HasZeroSize = columnPos == 0f || rowPos == 0f;
                if (!remainingDockableSize)
                {
                    dockable.ScaleSize(ref columnPos, ref rowPos, scaleFactor);
                    // A result under half a unit in either dimension collapses the item.
                    refill = columnPos < 0.5f || rowPos < 0.5f;
                }
            }
            if (refill)
            {
                dockable.Collapse();
            }
            else
            {
                // Only tracks that hold sized items enter the width and height arrays. The
                // BinarySearch calls below rely on every visible item's keys having been added.
                specifiedColumns.Add(rowNumber);
                specifiedRows.Add(columnNumber);
                dockable.Bounds = new RectF(columnPos, rowPos);
            }
        }

        int columnCount = specifiedColumns.Count;
        // With no horizontal track at all, nothing is positioned and the size stays at the insets.
        if (columnCount == 0)
        {
            return;
        }
        int[] columns = new int[columnCount];
        specifiedColumns.CopyTo(columns, 0, columnCount);
        float[] widths = new float[columnCount];
        // Tracks are sorted by key, so BinarySearch maps a key to its index in widths and the
        // left-to-right order follows key order.
        Array.Sort(columns);

        // Each track starts at the width of the widest visible item placed in it.
        for (int i = 0; i <= lastDockableIndex; i++)
        {
            LayoutItem dockable = dockables[i];
            if (dockable.IsHidden)
            {
                continue;
            }
            _columnsAndRows.TryGetValue(dockable, out long columnsAndRows);
            int col = Array.BinarySearch(columns, LayoutMath.SecondOf(columnsAndRows));
            if (widths[col] < dockable.RectWidth)
            {
                widths[col] = dockable.RectWidth;
            }
        }

        //calculate column widths
        float negativeWidths = 0f;
        bool applyMinMax = false;
        // A stored size of 0 or more replaces the content width. A negative size adds its weight
        // to negativeWidths and is left out of widthRemainder. Other tracks are clamped by their
        // minimum and then their maximum, so a maximum below the minimum wins.
        for (int col = 0; col < columnCount; col++)
        {
            int columnNumber = columns[col];
            bool isUsed = false;
            if (_columnNumbersAndSizes.TryGetValue(columnNumber, out float colWidth))
            {
                if (colWidth >= 0f)
                {
                    widths[col] = colWidth * scaleFactor;
                }
                else
                {
                    negativeWidths += colWidth;
                    isUsed = true;
                }
            }
            else
            {
                if (_columnNumbersAndMinWidths.TryGetValue(columnNumber, out float minWidth))
                {
                    float actualMinWidth = minWidth * scaleFactor;
                    if (widths[col] < actualMinWidth)
                    {
                        widths[col] = actualMinWidth;
                        applyMinMax = true;
                    }
                }
                if (_columnNumbersAndMaxWidths.TryGetValue(columnNumber, out float maxWidth))
                {
                    float actualMaxWidth = maxWidth * scaleFactor;
                    if (widths[col] > actualMaxWidth)
                    {
                        widths[col] = actualMaxWidth;
                        applyMinMax = true;
                    }
                }
            }
            if (!isUsed)
            {
                // After this loop, widthRemainder is the filled width left over once stored and
                // content-sized tracks are taken out, before spacing.
                widthRemainder -= widths[col];
            }
        }

        // Items in tracks without a stored size are resized when their track's width no longer
        // matches their own, for example after a limit changed it.
        if (applyMinMax)
        {
            for (int i = 0; i <= lastDockableIndex; i++)
            {
                LayoutItem dockable = dockables[i];
                if (dockable.IsHidden)
                {
                    continue;
                }
                _columnsAndRows.TryGetValue(dockable, out long columnsAndRows);
                int columnNumber = LayoutMath.SecondOf(columnsAndRows);
                if (!_columnNumbersAndSizes.TryGetValue(columnNumber, out _))
                {
                    columnPos = widths[Array.BinarySearch(columns, columnNumber)];
                    if (columnPos != dockable.RectWidth)
                    {
                        if (columnPos < LayoutMath.Round(dockable.Margin * scaleFactor))
                        {
                            dockable.Collapse();
                        }
                        else
                        {
                            int rowNumber = LayoutMath.FirstOf(columnsAndRows);
                            rowPos = 0f;
                            // The height is kept when the vertical track has a stored or filled
                            // proportional size, or when the item is not AutoHeight. Otherwise it
                            // is 0, so ScaleSize measures it again for the new width.
                            if ((_rowNumbersAndSizes.TryGetValue(rowNumber, out float rowheight) && (rowheight >= 0f || fillsHeight)) || !dockable.AutoHeight)
                            {
                                rowPos = dockable.RectHeight;
                            }
                            dockable.ScaleSize(ref columnPos, ref rowPos, scaleFactor);
                            dockable.Bounds = new RectF(columnPos, rowPos);
                        }
                    }
                }
            }
        }

        float columnSpacing = HorizontalSpacing * scaleFactor;
        // Proportional sharing runs only when at least one horizontal track has a negative weight.
        if (negativeWidths < 0f)
        {
            float maxStarSize = 0f;
            if (fillsWidth)
            {
                // When filling, the spacing between all tracks comes out of the remainder before
                // it is shared.
                widthRemainder -= columnSpacing * (columnCount - 1);
            }
            else
            {
                // When measuring, maxStarSize becomes the total at which every proportional
                // track's share covers its content after limits. For weights -1 and -2 with
                // content 50 and 60, the candidates are -3·50/-1 = 150 and -3·60/-2 = 90. So 150
                // is used, and the tracks get 50 and 100.
                for (int col = 0; col < columnCount; col++)
                {
                    int columnNumber = columns[col];
                    if (_columnNumbersAndSizes.TryGetValue(columnNumber, out float starWidth) && starWidth < 0f)
                    {
                        columnPos = widths[col];
                        if (_columnNumbersAndMinWidths.TryGetValue(columnNumber, out float minWidth))
                        {
                            LayoutMath.AtLeast(ref columnPos, minWidth * scaleFactor);
                        }
                        if (_columnNumbersAndMaxWidths.TryGetValue(columnNumber, out float maxWidth))
                        {
                            LayoutMath.AtMost(ref columnPos, maxWidth * scaleFactor);
                        }
                        float starSize = negativeWidths * columnPos / starWidth;
                        if (maxStarSize < starSize) { maxStarSize = starSize; }
                    }
                }
            }
            for (int col = 0; col < columnCount; col++)
            {
                int columnNumber = columns[col];
                if (_columnNumbersAndSizes.TryGetValue(columnNumber, out float starWidth) && starWidth < 0f)
                {
                    if (fillsWidth)
                    {
                        columnPos = 0f;
                        if (widthRemainder > 0f)
                        {
                            // Each track takes its weight's fraction of what is left, then both
                            // the remainder and the weight total shrink, so the last track gets
                            // the rest. For weights -1 and -3 with 400 left, the tracks get
                            // -1·400/-4 = 100, then -3·300/-3 = 300.
                            columnPos = starWidth * widthRemainder / negativeWidths;
                            if (_columnNumbersAndMinWidths.TryGetValue(columnNumber, out float minWidth))
                            {
                                LayoutMath.AtLeast(ref columnPos, minWidth * scaleFactor);
                                // A minimum that no longer fits into the remainder drops the track
                                // to width 0.
                                if (columnPos > widthRemainder)
                                {
                                    columnPos = 0f;
                                }
                            }
                            if (_columnNumbersAndMaxWidths.TryGetValue(columnNumber, out float maxWidth))
                            {
                                LayoutMath.AtMost(ref columnPos, maxWidth * scaleFactor);
                            }
                            widthRemainder -= columnPos;
                        }
                        // The weight is removed even when nothing was left to share, so later
                        // fractions are taken against only the weights still waiting.
                        negativeWidths -= starWidth;
                    }
                    else
                    {
                        columnPos = starWidth * maxStarSize / negativeWidths;
                        // A measured proportional track never ends up narrower than its content.
                        if (columnPos < widths[col])
                        {
                            columnPos = widths[col];
                        }
                        if (_columnNumbersAndMinWidths.TryGetValue(columnNumber, out float minWidth))
                        {
                            LayoutMath.AtLeast(ref columnPos, minWidth * scaleFactor);
                        }
                        if (_columnNumbersAndMaxWidths.TryGetValue(columnNumber, out float maxWidth))
                        {
                            LayoutMath.AtMost(ref columnPos, maxWidth * scaleFactor);
                        }
                    }
                    widths[col] = columnPos;
                }
            }

            // Items in proportional horizontal tracks are resized to the shared width. Their
            // vertical keys are recorded here because the first pass collapsed them when the width
            // was filled.
            for (int i = 0; i <= lastDockableIndex; i++)
            {
                LayoutItem dockable = dockables[i];
                if (!dockable.IsParticipating)
                {
                    continue;
                }
                _columnsAndRows.TryGetValue(dockable, out long columnsAndRows);
                int columnNumber = LayoutMath.SecondOf(columnsAndRows);
                if (_columnNumbersAndSizes.TryGetValue(columnNumber, out float starWidth) && !(starWidth >= 0f) && !_columnSpansAndRowSpans.ContainsKey(dockable))
                {
                    columnPos = widths[Array.BinarySearch(columns, columnNumber)];
                    // An item already at the track width keeps its bounds.
                    if (columnPos == dockable.RectWidth)
                    {
                        continue;
                    }
                    if (columnPos < LayoutMath.Round(dockable.Margin * scaleFactor))
                    {
                        dockable.Collapse();
                        continue;
                    }
                    int rowNumber = LayoutMath.FirstOf(columnsAndRows);
                    bool autoRow = false;
                    rowPos = 0f;
                    refill = false;
                    if (_rowNumbersAndSizes.TryGetValue(rowNumber, out float rowHeight) && (rowHeight >= 0f || fillsHeight))
                    {
                        if (rowHeight >= 0f)
                        {
                            rowPos = rowHeight * scaleFactor;
                            refill = rowPos < LayoutMath.Round(dockable.Padding * scaleFactor);
                        }
                        else
                        {
                            // A filled proportional height gets a provisional height equal to the
                            // scaled Padding and skips ScaleSize until the row pass.
                            rowPos = LayoutMath.Round(dockable.Padding * scaleFactor);
                            autoRow = true;
                        }
                    }
                    else if (!dockable.AutoHeight)
                    {
                        rowPos = dockable.Height * scaleFactor;
                        refill = rowPos < 0.5f;
                    }
                    if (!refill)
                    {
                        dockable.HasZeroSize = rowPos == 0f;
                        if (!autoRow)
                        {
                            dockable.ScaleSize(ref columnPos, ref rowPos, scaleFactor);
                            refill = columnPos < 0.5f || rowPos < 0.5f;
                        }
                    }
                    if (refill)
                    {
                        dockable.Collapse();
                    }
                    else
                    {
                        dockable.Bounds = new RectF(columnPos, rowPos);
                        specifiedRows.Add(rowNumber);
                    }
                }
            }
        }

        // Vertical tracks follow the same steps as horizontal ones, except that no minimum or
        // maximum applies and rowCount may be 0.
        int rowCount = specifiedRows.Count;
        int[] rows = new int[rowCount];
        specifiedRows.CopyTo(rows, 0, rowCount);
        float[] heights = new float[rowCount];
        Array.Sort(rows);

        for (int i = 0; i <= lastDockableIndex; i++)
        {
            LayoutItem dockable = dockables[i];
            if (dockable.IsHidden)
            {
                continue;
            }
            _columnsAndRows.TryGetValue(dockable, out long columnsAndRows);
            // Each vertical track starts at the height of the tallest visible item in it.
            int row = Array.BinarySearch(rows, LayoutMath.FirstOf(columnsAndRows));
            if (heights[row] < dockable.RectHeight)
            {
                heights[row] = dockable.RectHeight;
            }
        }
        //calculate row heights
        negativeWidths = 0f;
        // negativeWidths is reused here for the weights of vertical proportional tracks.
        for (int row = 0; row < rowCount; row++)
        {
            int rowNumber = rows[row];
            bool isUsed = false;
            if (_rowNumbersAndSizes.TryGetValue(rowNumber, out float rowHeight))
            {
                if (rowHeight >= 0f)
                {
                    heights[row] = rowHeight * scaleFactor;
                }
                else
                {
                    negativeWidths += rowHeight;
                    isUsed = true;
                }
            }
            if (!isUsed)
            {
                heightRemainder -= heights[row];
            }
        }
        float rowSpacing = VerticalSpacing * scaleFactor;
        if (negativeWidths < 0f)
        {
            float maxStarSize = 0f;
            if (fillsHeight)
            {
                heightRemainder -= rowSpacing * (rowCount - 1);
            }
            else
            {
                for (int row1 = 0; row1 < rowCount; row1++)
                {
                    int rowNumber = rows[row1];
                    if (_rowNumbersAndSizes.TryGetValue(rowNumber, out float rowHeight1) && rowHeight1 < 0f)
                    {
                        // The same measuring rule as for widths: the largest total at which every
                        // proportional track's share covers its content height.
                        float maxSize = negativeWidths * heights[row1] / rowHeight1;
                        if (maxStarSize < maxSize) { maxStarSize = maxSize; }
                    }
                }
            }
            for (int row1 = 0; row1 < rowCount; row1++)
            {
                int rowNumber = rows[row1];
                if (_rowNumbersAndSizes.TryGetValue(rowNumber, out float rowHeight1) && rowHeight1 < 0f)
                {
                    if (fillsHeight)
                    {
                        rowPos = 0f;
                        if (heightRemainder > 0f)
                        {
                            // Sharing works as for widths: each track takes its weight's fraction
                            // of the remainder, and the remainder and the total weight are reduced
                            // after each track.
                            rowPos = rowHeight1 * heightRemainder / negativeWidths;
                            heightRemainder -= rowPos;
                        }
                        negativeWidths -= rowHeight1;
                        heights[row1] = rowPos;
                    }
                    else
                    {
                        rowPos = (rowHeight1 * maxStarSize) / negativeWidths;
                        if (heights[row1] < rowPos)
                        {
                            heights[row1] = rowPos;
                        }
                    }
                }
            }

            // Items in proportional vertical tracks get the new track height. A hidden item is
            // tried again here at its horizontal track's width, as long as that track exists and
            // is at least its Margin; visible items keep their current width.
            for (int i = 0; i <= lastDockableIndex; i++)
            {
                LayoutItem dockable = dockables[i];
                if (dockable.IsParticipating)
                {
                    _columnsAndRows.TryGetValue(dockable, out long columnsAndRows);
                    int rowNumber = LayoutMath.FirstOf(columnsAndRows);
                    if (_rowNumbersAndSizes.TryGetValue(rowNumber, out float rowHeight1) && !(rowHeight1 >= 0f) && !_columnSpansAndRowSpans.ContainsKey(dockable))
                    {
                        if (dockable.IsHidden)
                        {
                            int columnNumber = LayoutMath.SecondOf(columnsAndRows);
                            columnNumber = Array.BinarySearch(columns, columnNumber);
                            if (columnNumber < 0)
                            {
                                continue;
                            }
                            columnPos = widths[columnNumber];
                            if (columnPos < LayoutMath.Round(dockable.Margin * scaleFactor))
                            {
                                continue;
                            }
                        }
                        else
                        {
                            columnPos = dockable.RectWidth;
                        }
                        rowPos = heights[Array.BinarySearch(rows, rowNumber)];
                        if (rowPos != dockable.RectHeight)
                        {
                            // A height below the scaled Padding collapses the item.
                            if (rowPos < LayoutMath.Round(dockable.Padding * scaleFactor))
                            {
                                dockable.Collapse();
                            }
                            else
                            {
                                dockable.ScaleSize(ref columnPos, ref rowPos, scaleFactor);
                                dockable.Bounds = new RectF(columnPos, rowPos);
                            }
                        }
                    }
                }
            }
        }

        // Create Stacking arrays to use when arranging.
        var xPoints = new float[columnCount];
        var yPoints = new float[rowCount];

        // Each track's start is recorded. A track of width 0 takes no space and adds no spacing,
        // so the next track starts at the same place. For widths 100, 0 and 50 with spacing 10 and
        // left 5, the starts are 5, 115 and 115.
        float pos = left;
        // From here on, columnCount holds the last track index.
        columnCount--;
        for (int i = 0; i <= columnCount; i++)
        {
            // With IsRightToLeft set, the column order is walked backwards so the first column ends up on
            // the right.
            int newI = reverseRowNumbers ? columnCount - i : i;
            columnPos = widths[newI];
            xPoints[newI] = pos;
            if (columnPos > 0f)
            {
                pos += columnPos + columnSpacing;
            }
        }
        if (!fillsWidth)
        {
            if (pos > left)
            {
                // When measuring, the content span minus the spacing after the last track is added
                // to the insets already in width. In the example, 175 − 5 − 10 = 160.
                width += pos - left - columnSpacing;
            }
        }

        // Vertical starts are computed the same way, but always from top to bottom.
        pos = top;
        for (int i = 0; i < rowCount; i++)
        {
            rowPos = heights[i];
            yPoints[i] = pos;
            if (rowPos > 0)
            {
                pos += rowPos + rowSpacing;
            }
        }
        if (!fillsHeight)
        {
            if (pos > top)
            {
                height += pos - top - rowSpacing;
            }
        }
        // Final pass: visible items are placed at their cell, and spanned items get the summed
        // size of every track they cover.
        for (int i = 0; i <= lastDockableIndex; i++)
        {
            LayoutItem dockable = dockables[i];
            long columnRow = 0L;
            // Because || stops at a visible item, columnRow is read only for hidden items. A
            // visible item is placed in its single cell, even if it has a span entry.
            if (!dockable.IsHidden || dockable.IsParticipating && _columnSpansAndRowSpans.TryGetValue(dockable, out columnRow))
            {
                _columnsAndRows.TryGetValue(dockable, out long columnsAndRows);
                int colNumber = LayoutMath.SecondOf(columnsAndRows);
                int rowNumber = LayoutMath.FirstOf(columnsAndRows);
                int i1 = Array.BinarySearch(columns, colNumber);
                int j1 = Array.BinarySearch(rows, rowNumber);
                if (columnRow != 0L)
                {
                    // When the start key has no track, ~ gives the first track after it. When the
                    // end key has none, ~k1 - 1 gives the last track before it. So the span covers
                    // only tracks that exist within its range.
                    if (i1 < 0) { i1 = ~i1; }
                    if (j1 < 0) { j1 = ~j1; }
                    int columnNumber = LayoutMath.SecondOf(columnRow) - 1 + colNumber;
                    int rowNumber1 = LayoutMath.FirstOf(columnRow) - 1 + rowNumber;
                    int k1 = Array.BinarySearch(columns, columnNumber);
                    int l1 = Array.BinarySearch(rows, rowNumber1);
                    if (k1 < 0) { k1 = ~k1 - 1; }
                    if (l1 < 0) { l1 = ~l1 - 1; }
                    // Starting at minus one spacing makes n non-empty tracks add n - 1 spacings.
                    // Tracks of 100, 0 and 50 with spacing 10 give -10 + 110 + 60 = 160.
                    columnPos = -columnSpacing;
                    if (!reverseRowNumbers)
                    {
                        for (; k1 >= i1; k1--)
                        {
                            float width1 = widths[k1];
                            if (width1 > 0f)
                            {
                                columnPos += width1 + columnSpacing;
                            }
                        }
                    }
                    else
                    {
                        for (; i1 <= k1; i1++)
                        {
                            float num = widths[i1];
                            if (num > 0f)
                            {
                                columnPos += num + columnSpacing;
                            }
                        }
                        // With IsRightToLeft, the end track is the leftmost one, so its start
                        // becomes the item's x position.
                        i1 = k1;
                    }
                    rowPos = -rowSpacing;
                    for (; l1 >= j1; l1--)
                    {
                        float rowHeight1 = heights[l1];
                        if (rowHeight1 > 0f)
                        {
                            rowPos += rowHeight1 + rowSpacing;
                        }
                    }
                    // A span smaller than the scaled Margin or Padding leaves the item unplaced.
                    if (columnPos < LayoutMath.Round(dockable.Margin * scaleFactor) || rowPos < LayoutMath.Round(dockable.Padding * scaleFactor))
                    {
                        continue;
                    }
                    dockable.ScaleSize(ref columnPos, ref rowPos, scaleFactor);
                }
                else
                {
                    // A single-cell item takes its track's width and height, and ScaleSize runs
                    // only if that changes its size.
                    columnPos = widths[i1];
                    rowPos = heights[j1];
                    if (columnPos != dockable.RectWidth || rowPos != dockable.RectHeight)
                    {
                        dockable.ScaleSize(ref columnPos, ref rowPos, scaleFactor);
                    }
                }
                dockable.Bounds = new RectF(xPoints[i1], yPoints[j1], columnPos, rowPos);
            }
        }
    }

    /// <summary>
    /// Marks the stored pairs for pruning on the next ArrangeGrid instead of pruning them now.
    /// </summary>
    internal override void ResetLayout()
    {
        SetFlags(LayoutItem.ReservedFlag16384);
    }

    /// <summary>
    /// Drops both stored pairs for the item; track sizes and limits stay as they are.
    /// </summary>
    internal override void RemoveCell(LayoutItem item)
    {
        _columnsAndRows.Remove(item);
        _columnSpansAndRowSpans.Remove(item);
    }

    internal override void ClearCells()
    {
        _columnsAndRows.Clear();
        _columnSpansAndRowSpans.Clear();
    }

    /// <summary>
    /// Drops cell and span entries for items whose Parent is no longer this container. Keys are
    /// gathered into a list first and removed in a separate loop, and the list is reused for the
    /// second dictionary.
    /// </summary>
    private void RemoveDetachedItems()
    {
        List<LayoutItem> dockablesToRemove = new List<LayoutItem>();
        foreach (LayoutItem key in _columnsAndRows.Keys)
        {
            if (key.Parent != this)
            {
                dockablesToRemove.Add(key);
            }
        }
        for (int i = 0; i < dockablesToRemove.Count; i++)
        {
            _columnsAndRows.Remove(dockablesToRemove[i]);
        }
        dockablesToRemove.Clear();
        foreach (LayoutItem key in _columnSpansAndRowSpans.Keys)
        {
            if (key.Parent != this)
            {
                dockablesToRemove.Add(key);
            }
        }
        for (int i = 0; i < dockablesToRemove.Count; i++)
        {
            _columnSpansAndRowSpans.Remove(dockablesToRemove[i]);
        }
    }
}
