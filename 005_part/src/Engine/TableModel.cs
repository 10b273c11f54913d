using System.Collections.Generic;

/// <summary>
/// The grid of a table: its rows, its columns and the cell placed at each row and column. The grid
/// grows as cells are placed.
/// </summary>
internal class TableRowGroup : Element, NodeCollection
{
  internal TableRowGroup(TableElement owner, int rows, int columns) : base(null)
  {
    ParentNode = owner;
    for (int row = 0; row < rows; row++)
      AddRow(new TableRow(this));
    for (int column = 0; column < columns; column++)
      Columns.Add(new TableColumn());
  }

  /// <summary>Rows (<see cref="TableRow"/>).</summary>
  public List<Element> Children { get; } = new List<Element>();

  /// <summary>Columns.</summary>
  internal readonly List<TableColumn> Columns = new List<TableColumn>();

  /// <summary>Space between cells.</summary>
  internal float CellSpacing;

  /// <summary>Appends a row.</summary>
  internal void AddRow(Element row)
  {
    row.ParentNode = this;
    Children.Add(row);
  }

  /// <summary>The place at that row and column, adding rows and columns up to it.</summary>
  internal TableSlot this[int row, int column]
  {
    get
    {
      while (Children.Count <= row)
        AddRow(new TableRow(this));
      while (Columns.Count <= column)
        Columns.Add(new TableColumn());
      return ((TableRow)Children[row]).Slot(column);
    }
  }
}

/// <summary>
/// A row of a table grid.
/// </summary>
internal class TableRow : Element
{
  private readonly List<TableSlot> slots = new List<TableSlot>();

  internal TableRow(TableRowGroup group) : base(null)
  {
    base.ParentNode = group;
  }

  /// <summary>A cell of this row spans more than one row or column.</summary>
  internal bool HasSpans;

  internal TableSlot Slot(int column)
  {
    while (slots.Count <= column)
      slots.Add(new TableSlot());
    return slots[column];
  }

  /// <summary>Row span (or column span) of the cell placed at that column; 1 where there is none.</summary>
  internal int Span(int column, bool rowSpan)
  {
    var cell = column < slots.Count ? slots[column].Cell as TableCell : null;
    if (cell == null)
      return 1;
    return rowSpan ? cell.RowSpan : cell.ColumnSpan;
  }
}

/// <summary>
/// One row and column of a table grid: the cell that starts there, if any.
/// </summary>
internal class TableSlot
{
  internal BlockContainer Cell;

  /// <summary>Columns the cell spans (1 when empty).</summary>
  internal int ColumnSpan
  {
    get
    {
      var cell = Cell as TableCell;
      return cell != null ? cell.ColumnSpan : 1;
    }
  }
}

/// <summary>
/// A column of a table grid.
/// </summary>
internal class TableColumn
{
  /// <summary>Width.</summary>
  internal float Width;

  /// <summary>Width as set from the cells' content.</summary>
  internal float ContentWidth
  {
    get
    {
      return Width;
    }
    set
    {
      Width = value;
    }
  }
}

/// <summary>
/// A table cell (td, or th for a header cell): a block that also reads its rowspan and colspan.
/// Its parent is its row, when it has one.
/// </summary>
internal class TableCell : BlockContainer
{
  internal int ColumnSpan = 1;
  internal int RowSpan = 1;

  internal TableCell(bool header, TableRow row, StyleSettings style) : base(style)
  {
    Tag = header ? "th" : "td";
    ParentNode = row;
  }

  /// <summary>
  /// Applies the block attributes and reads the spans; a spanning cell marks its row, when it has
  /// one.
  /// </summary>
  protected override void ApplyAttributes(ElementState state)
  {
    base.ApplyAttributes(state);
    var row = ParentNode as TableRow;
    ColumnSpan = Span(state.GetAttribute("colspan"));
    RowSpan = Span(state.GetAttribute("rowspan"));
    if (row != null && (ColumnSpan > 1 || RowSpan > 1))
      row.HasSpans = true;
  }

  private static int Span(string value)
  {
    int span;
    return int.TryParse(value, out span) && span > 1 ? span : 1;
  }
}
