/*
 * Copies the nine appearance values of a ViewCellStyle onto a FlexGrid CellStyle, one property at
 * a time.
 */
using C1.Win.FlexGrid;
using C1.Win.Input.MultiColumnCombo;

static class ViewCellStyleExtensions
{
  public static void ApplyViewCellStyle(this CellStyle cellStyle, ViewCellStyle viewCellStyle)
  {
    cellStyle.BackColor = viewCellStyle.BackColor;
    cellStyle.ForeColor = viewCellStyle.ForeColor;
    cellStyle.SearchBackColor = viewCellStyle.SearchBackColor;
    cellStyle.Font = viewCellStyle.Font;
    cellStyle.Margins = viewCellStyle.Margins;
    cellStyle.WordWrap = viewCellStyle.WordWrap;
    cellStyle.Trimming = viewCellStyle.Trimming;
    // TextAlign alone is compared first, so it is assigned only when the value differs.
    if (cellStyle.TextAlign != viewCellStyle.TextAlign)
      cellStyle.TextAlign = viewCellStyle.TextAlign;
    cellStyle.ImageAlign = viewCellStyle.ImageAlign;
  }
}
