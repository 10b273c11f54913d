using C1.Win.FlexGrid;
using C1.Win.Input.MultiColumnCombo;

static class ColumnExtensions
{
  /// <summary>
  /// Writes the same twelve settings that DisplayColumn.LoadFromColumn reads, in the same order, so
  /// the two stay mirror images.
  /// </summary>
  public static void ApplyDisplayColumn(this Column col1, DisplayColumn col2)
  {
    col1.Aggregate = col2.Aggregate;
    col1.AllowFiltering = col2.AllowFiltering;
    col1.AllowNull = col2.AllowNull;
    col1.AllowResizing = col2.AllowResizing;
    col1.AllowSorting = col2.AllowSorting;
    col1.Caption = col2.Caption;
    col1.GroupExpression = col2.GroupExpression;
    col1.ImageAlign = col2.ImageAlign;
    col1.Name = col2.Name;
    col1.TextAlign = col2.TextAlign;
    col1.Visible = col2.Visible;
    col1.Width = col2.Width;
  }

  public static void ApplyDisplayColumnProperty(this Column col1, DisplayColumn col2, string property)
  {
    // Keys are the DisplayColumn property names that SetField supplies through CallerMemberName.
    // An unknown or null name matches no case and changes nothing; a new DisplayColumn property
    // needs a case here.
    switch (property)
    {
      case "Aggregate":
        col1.Aggregate = col2.Aggregate;
        break;
      case "AllowFiltering":
        col1.AllowFiltering = col2.AllowFiltering;
        break;
      case "AllowNull":
        col1.AllowNull = col2.AllowNull;
        break;
      case "AllowResizing":
        col1.AllowResizing = col2.AllowResizing;
        break;
      case "AllowSorting":
        col1.AllowSorting = col2.AllowSorting;
        break;
      case "Caption":
        col1.Caption = col2.Caption;
        break;
      case "GroupExpression":
        col1.GroupExpression = col2.GroupExpression;
        break;
      case "ImageAlign":
        col1.ImageAlign = col2.ImageAlign;
        break;
      case "Name":
        col1.Name = col2.Name;
        break;
      case "TextAlign":
        col1.TextAlign = col2.TextAlign;
        break;
      case "Visible":
        col1.Visible = col2.Visible;
        break;
      case "Width":
        col1.Width = col2.Width;
        break;
    }
  }
}
