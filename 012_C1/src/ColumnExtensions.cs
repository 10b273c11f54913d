/*
 * Pushes DisplayColumn settings onto a FlexGrid Column: ApplyDisplayColumn copies all twelve
 * properties at once, while ApplyDisplayColumnProperty copies only the one whose name it is given,
 * matching the names DisplayColumn's SetField reports through PropertyChanged.
 */
using C1.Win.FlexGrid;
using C1.Win.Input.MultiColumnCombo;

static class ColumnExtensions
{
  /// <summary>
  /// Mirrors DisplayColumn.LoadFromColumn in the opposite direction over the same twelve
  /// properties, so a property added to DisplayColumn has to be added to both, and to the switch
  /// below.
  /// </summary>
  public static void ApplyDisplayColumn(this Column column, DisplayColumn displayColumn)
  {
    column.Aggregate = displayColumn.Aggregate;
    column.AllowFiltering = displayColumn.AllowFiltering;
    column.AllowNull = displayColumn.AllowNull;
    column.AllowResizing = displayColumn.AllowResizing;
    column.AllowSorting = displayColumn.AllowSorting;
    column.Caption = displayColumn.Caption;
    column.GroupExpression = displayColumn.GroupExpression;
    column.ImageAlign = displayColumn.ImageAlign;
    column.Name = displayColumn.Name;
    column.TextAlign = displayColumn.TextAlign;
    column.Visible = displayColumn.Visible;
    column.Width = displayColumn.Width;
  }

  /// <summary>
  /// Case labels must equal DisplayColumn property names exactly, since SetField passes the caller
  /// member name; an unknown, null or differently cased name matches no case and leaves the column
  /// unchanged.
  /// </summary>
  public static void ApplyDisplayColumnProperty(this Column column, DisplayColumn displayColumn, string property)
  {
    switch (property)
    {
      case "Aggregate":
        column.Aggregate = displayColumn.Aggregate;
        break;
      case "AllowFiltering":
        column.AllowFiltering = displayColumn.AllowFiltering;
        break;
      case "AllowNull":
        column.AllowNull = displayColumn.AllowNull;
        break;
      case "AllowResizing":
        column.AllowResizing = displayColumn.AllowResizing;
        break;
      case "AllowSorting":
        column.AllowSorting = displayColumn.AllowSorting;
        break;
      case "Caption":
        column.Caption = displayColumn.Caption;
        break;
      case "GroupExpression":
        column.GroupExpression = displayColumn.GroupExpression;
        break;
      case "ImageAlign":
        column.ImageAlign = displayColumn.ImageAlign;
        break;
      case "Name":
        column.Name = displayColumn.Name;
        break;
      case "TextAlign":
        column.TextAlign = displayColumn.TextAlign;
        break;
      case "Visible":
        column.Visible = displayColumn.Visible;
        break;
      case "Width":
        column.Width = displayColumn.Width;
        break;
    }
  }
}
