/*
 * Bundles a grid column with the mask text and format text to apply when that column is edited.
 */
using C1.Win.TrueDBGrid;

internal class ColumnEditSpec
{
    internal string MaskText;
    internal string FormatText;
    internal C1DataColumn Column;

    internal ColumnEditSpec(C1DataColumn column, string mask, string format)
    {
        this.Column = column;
        this.MaskText = mask;
        this.FormatText = format;
    }
}
