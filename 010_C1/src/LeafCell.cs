using C1.Win.FlexGrid;
using System;

/// <summary>
/// A leaf header cell. Its ColSpan is its width in columns, taken from the band's ColSpan with a
/// minimum of 1.
/// </summary>
internal class LeafCell : BandNode
{
    public LeafCell(IBandedGrid host, IRowGroup parent, IBand band, int columnSpan)
        : base(host, parent, band, columnSpan)
    {
    }

    protected override int CountRows()
    {
        ColSpan = Math.Max(1, Band.ColSpan);
        return RowSpan;
    }

    public override void Activate(int value)
    {
        base.Activate(value);
        RowSpan = value;
    }

    /// <summary>
    /// Returns the band only when the cell lies inside the rectangle of width ColSpan and height
    /// RowSpan that starts at Row and Column.
    /// </summary>
    public override IBand FindBandAt(int rIndex, int cIndex)
    {
        if ((cIndex < Column) || (cIndex >= (Column + ColSpan)) ||
            (rIndex < Row) || (rIndex >= (Row + RowSpan)))
            return null;
        return Band;
    }
}
