/*
 * Copies the drop-down view styles of a MultiColumnCombo style set onto a FlexGrid style
 * collection, one named style at a time, by handing each pair to ApplyViewCellStyle.
 */
using C1.Win.FlexGrid;
using C1.Win.Input.MultiColumnCombo;

static class CellStyleCollectionExtensions
{
  public static void ApplyDropDownViewStyles(this CellStyleCollection cellStyle, MultiColumnComboStyles from)
  {
    cellStyle.Alternate.ApplyViewCellStyle(from.DropDownView.Alternate);
    cellStyle.Fixed.ApplyViewCellStyle(from.DropDownView.Fixed);
    cellStyle.Focus.ApplyViewCellStyle(from.DropDownView.Focus);
    cellStyle.Highlight.ApplyViewCellStyle(from.DropDownView.Highlight);
    cellStyle.Normal.ApplyViewCellStyle(from.DropDownView.Normal);
    cellStyle.Search.ApplyViewCellStyle(from.DropDownView.Search);
    cellStyle.SelectedColumnHeader.ApplyViewCellStyle(from.DropDownView.SelectedColumnHeader);
    cellStyle.SelectedRowHeader.ApplyViewCellStyle(from.DropDownView.SelectedRowHeader);
    cellStyle.Hover.ApplyViewCellStyle(from.DropDownView.Hover);
    // EmptyArea has no counterpart in DropDownViewStyles, so it takes its background from the
    // DropDown style's BackColor instead.
    cellStyle.EmptyArea.BackColor = from.DropDown.BackColor;
  }
}
