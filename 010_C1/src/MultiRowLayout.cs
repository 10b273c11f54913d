using C1.Win.FlexGrid;
using System;
using System.Collections.Generic;

/// <summary>
/// Places child bands into rows of ColumnSpan columns. mTable records which node occupies each
/// cell.
/// </summary>
internal class MultiRowLayout : ParentBand
{
    private int mFixedRowIndex;
    private IList<IList<IBandNode>> mTable;

    public MultiRowLayout(IBandedGrid host, IRowGroup parent, IBand band, int columnSpan)
        : base(host, parent, band, columnSpan)
    {
    }

    protected override int CountRows()
    {
        mTable = new List<IList<IBandNode>>();
        mTable.Add(new List<IBandNode>());
        int colSpan = ColumnSpan;
        int dRow = Row + RowSpan;
        int dCol = Column;
        int rowIndex = 0;
        int colIndex = 0;
        int rowCount = 0;
        // Each child fills the free run at the cursor. When a row is full, the cursor moves to the
        // first empty slot in the rows below.
        Band.Children.ForEach(band =>
        {
            int fillColSpan = FillSpan(rowIndex, colIndex, colSpan);
            IBandNode reference = BandNode.Create(Host, this, band, fillColSpan);
            reference.Shift(dRow + rowIndex, dCol + colIndex);
            FillSpace(rowIndex, reference);
            Children.Add(reference);
            // A child's TotalRowSpan is its height in rows. Example: a child 2 rows tall placed on
            // row 1 raises rowCount to 3.
            rowCount = Math.Max(rowCount, rowIndex + reference.TotalRowSpan);
            colIndex += reference.ColSpan;
            // Children whose widths run past the available columns make the layout invalid.
            if (colIndex > colSpan)
                throw new InvalidOperationException();
            // Slots of this row already taken by a taller child from a row above are passed over.
            while (colIndex < colSpan && mTable[rowIndex].Count > colIndex && mTable[rowIndex][colIndex] != null)
                colIndex++;
            if (colIndex == colSpan)
            {
                mFixedRowIndex = rowIndex;
                ColSpan = colIndex;
                Host.BandsOutsideColumns = true;
                colIndex = 0;
                rowIndex++;
                while (rowIndex < mTable.Count)
                {
                    int idx = mTable[rowIndex].IndexOf(null);
                    if (idx >= 0)
                    {
                        colIndex = idx;
                        break;
                    }
                    rowIndex++;
                }
            }
        });
        Level = Math.Max(Level, rowCount);
        ColSpan = Math.Max(ColSpan, colIndex);
        return rowCount + RowSpan;
    }

    protected override IBand FindChildBand(int rowIndex, int colIndex)
    {
        // Converts grid coordinates to table coordinates below this band's own header rows.
        int row = rowIndex - Row - RowSpan;
        int col = colIndex - Column;
        if (row >= mTable.Count)
            return null;
        // A slot past a shorter row, or left empty, holds no band.
        if (col >= ColSpan || col >= mTable[row].Count)
            return null;
        return mTable[row][col]?.FindBandAt(rowIndex, colIndex);
    }

    protected override void SetChildHeights(int rowIndex)
    {
        if (rowIndex > 0)
        {
            for (int i = mTable.Count; i < rowIndex; i++)
                mTable.Add(new List<IBandNode>());
        }
        // Rows below the last full row inherit the nodes above them, unless another node already
        // sits in that span. This stretches cells downwards.
        for (int row = mFixedRowIndex + 1; row < rowIndex && row < mTable.Count; row++)
        {
            IList<IBandNode> rowCells = mTable[row];
            for (int col = 0; col < ColSpan; col++)
            {
                if (rowCells.Count <= col)
                {
                    IBandNode refBase = mTable[mFixedRowIndex][col];
                    rowCells.Add(CheckRow(row, refBase) ? null : refBase);
                }
                else if (rowCells[col] == null)
                {
                    IBandNode refBase = mTable[mFixedRowIndex][col];
                    rowCells[col] = CheckRow(row, refBase) ? null : refBase;
                }
            }

            mFixedRowIndex = row;
        }

        // The target row is counted from the grid's top, as the children's Row is, also when this
        // band sits below another band's header.
        rowIndex += Row + RowSpan;
        IList<IBandNode> table = mTable[mFixedRowIndex];
        // Stretches each node in the last full row down to the target row. Cells spanned by the
        // same node are skipped.
        for (int col = 0; col < table.Count; col++)
        {
            IBandNode refBase = table[col];
            if (refBase != null)
            {
                refBase.Activate(rowIndex - refBase.Row);
                col += refBase.ColSpan - 1;
            }
        }
    }

    /// <summary>
    /// Returns the length of the run of empty cells at the cursor. When the row is not filled that
    /// far, it returns the remaining width instead.
    /// </summary>
    private int FillSpan(int rowIndex, int colIndex, int colSpan)
    {
        if (mTable.Count > rowIndex)
        {
            IList<IBandNode> table = mTable[rowIndex];
            if (table.Count > colIndex)
            {
                int result = 0;
                while (table.Count > colIndex && table[colIndex++] == null)
                {
                    result++;
                }
                return result;
            }
        }
        return colSpan - colIndex;
    }

    /// <summary>
    /// Marks the child at its own columns in every row it spans, padding with nulls up to its
    /// starting column. The child is shifted to its place first; this band's Column is still 0.
    /// </summary>
    private void FillSpace(int rowIndex, IBandNode reference)
    {
        for (int i = rowIndex + reference.TotalRowSpan; rowIndex < i; ++rowIndex)
        {
            IList<IBandNode> rowCells;
            if (mTable.Count <= rowIndex)
            {
                rowCells = new List<IBandNode>();
                mTable.Add(rowCells);
            }
            else
            {
                rowCells = mTable[rowIndex];
            }
            while (rowCells.Count < reference.Column)
            {
                rowCells.Add(null);
            }
            for (int j = 0; j < reference.ColSpan; ++j)
            {
                if (rowCells.Count > reference.Column + j)
                    rowCells[reference.Column + j] = reference;
                else
                    rowCells.Add(reference);
            }
        }
    }

    /// <summary>
    /// True when a different node already occupies part of the reference's column span in the given
    /// row. An empty slot above (a null reference) has no span, so the slot below stays empty too.
    /// </summary>
    private bool CheckRow(int rowIndex, IBandNode reference)
    {
        if (reference == null)
            return false;
        int start = reference.Column - Column;
        int end = start + reference.ColSpan;
        for (int i = start; i < end; ++i)
        {
            if (mTable[rowIndex].Count <= i)
                return false;
            IBandNode r = mTable[rowIndex][i];
            if (r != null && !object.ReferenceEquals(r, reference))
                return true;
        }
        return false;
    }
}
