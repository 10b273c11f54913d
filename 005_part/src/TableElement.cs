/*
 * Builds a table's layout tree from parser tokens. The constructor creates one TableRowGroup as
 * child 0, which RowGroup reads, and sets up default table, cell and header styles. Render first
 * applies the table tag's attributes, which move the size to the row group and set spacing,
 * padding and layout mode. It then walks the tokens: caption becomes a centered block next to the
 * table, tr advances the row and builds row styles, and td or th creates a cell at the next free
 * grid position. The table's own end tag stops the walk. In Collapse mode a final pass removes
 * cell spacing and trims cell borders.
 */
using C1.Util;
using System;
using System.Collections.Generic;
using System.Drawing;

/// <summary>
/// Represents an &lt;table&gt; tag.
/// </summary>
internal class TableElement : BlockContainer, ITable, IAttributed, IBoundsLayout, ContainerNode, IRenderable
{
  /// <summary>
  /// This is zero when InitializeStyles runs from the constructor, so cells start without padding
  /// until a cellpadding attribute sets it.
  /// </summary>
  private float cellPadding;

  private LayoutMode layoutMode;

  /// <summary>
  /// cellStyle and headerStyle are templates. ApplyAttributes changes their borders and padding,
  /// and CreateRowStyle copies them at each tr.
  /// </summary>
  private StyleSettings tableStyle;
  private StyleSettings headerStyle;
  private StyleSettings cellStyle;
  #region Initialization
  internal TableElement(StyleSettings style) : base(style)
  {
    Tag = "table";
    // The row group must stay at child index 0, because RowGroup reads Children[0].
    AddChild(new TableRowGroup(this, 0, 0));
    // This default is replaced by a cellspacing attribute and is set to zero in Collapse mode.
    this.RowGroup.CellSpacing = 2f;
    InitializeStyles();
  }

  private void InitializeStyles()
  {
    this.tableStyle = StyleFactory.CreateDefault(this);
    this.tableStyle.BorderColor = Color.Gray;
    this.tableStyle.Border = Thickness.Empty;
    this.tableStyle.RaisedBorder = true;
    this.cellStyle = StyleFactory.CreateDefault(this);
    this.cellStyle.VerticalAlignment = VerticalAlignment.Center;
    this.cellStyle.HorizontalAlignment = HorizontalAlignment.Left;
    this.cellStyle.Padding = new Thickness(cellPadding);
    var dictionary = new Dictionary<StyleFactory.FormattingKey, object> { { StyleFactory.FormattingKey.Bold, true } };
    // The header template starts from bold formatting with no base style and centers its content
    // both ways.
    this.headerStyle = StyleFactory.WithFormatting(null, this, dictionary);
    this.headerStyle.VerticalAlignment = VerticalAlignment.Center;
    this.headerStyle.HorizontalAlignment = HorizontalAlignment.Center;
    this.headerStyle.Padding = new Thickness(cellPadding);
  }

  public TableRowGroup RowGroup
  {
    get
    {
      return Children[0] as TableRowGroup;
    }
  }

  public LayoutMode LayoutMode
  {
    get
    {
      // Inherit means as the enclosing table; with no such table, Separate is used.
      if (layoutMode == LayoutMode.Inherit)
      {
        // Nested tables resolve Inherit recursively, up to the nearest enclosing table with an
        // explicit mode.
        var element = (TableElement)FindAncestor(typeof(TableElement));
        if (element != null)
          return element.LayoutMode;
        return LayoutMode.Separate;
      }
      return layoutMode;
    }
    set
    {
      layoutMode = value;
    }
  }
  #endregion

  #region IHTMLElement members

  /// <summary>
  /// Builds the table, its rows and cells from the html text.
  /// </summary>
  /// <param name="state">Current parsing state.</param>
  public override void Render(ElementState state)
  {
    // initialize
    state.OpenElement("table");

    // process the table start tag
    this.ApplyAttributes(state);
    state.ReadNext();

    // currentRow is the current row index (-1 before the first tr) and currentColumn the current column.
    int currentRow = -1;
    int currentColumn = 0;
    TableRow row = null;
    // Cells that appear before any tr use the table-level templates directly.
    StyleSettings rowStyle = this.cellStyle;
    StyleSettings rowHeaderStyle = this.headerStyle;

    while (!state.IsAtEnd())
    {
      // A caption is taken only before any row or cell has been read, and only when the table sits
      // inside a BlockContainer.
      if (state.TagName == "caption" && currentRow < 0 && currentColumn == 0 && this.RowGroup.ParentNode is TableElement && this.RowGroup.ParentNode.ParentNode is BlockContainer)
      {
        bool captionAtBottom = false;
        BlockContainer container = this.RowGroup.ParentNode.ParentNode as BlockContainer;
        // With three children the caption goes to index 2, ahead of the last child; an empty
        // container gives index 0.
        int captionIndex = Math.Max(0, container.Children.Count - 1);

        // Only an align value of bottom, in any case, places the caption below the table; if
        // several keys match, the last one wins.
        foreach (var current in state.Attributes.Keys)
        {
          if (current.ToLower() == "align")
          {
            captionAtBottom = state.Attributes[current].ToString().ToLower().Equals("bottom");
          }
        }
        BlockBox caption = new BlockBox(Style)
        {
          Style = new StyleSettings(this, null)
          {
            HorizontalAlignment = HorizontalAlignment.Center
          }
        };
        // The caption consumes its own tokens, and continue then examines whatever token follows.
        caption.Render(state);
        if (captionAtBottom)
        {
          container.AddChild(caption);
        }
        else
        {
          container.Children.Insert(captionIndex, caption);
          // Inserting into Children directly does not link the parent, so ParentNode is set here
          // by hand.
          caption.ParentNode = container;
        }
        continue;
      }
      if (state.TagName == "tr")
      {
        currentRow++;
        currentColumn = 0;
        // Rows are appended until the group holds currentRow + 1 rows. row refers to the last row
        // created by this loop.
        while (this.RowGroup.Children.Count <= currentRow)
        {
          row = new TableRow(this.RowGroup);
          this.RowGroup.AddRow(row);
        }
        rowStyle = CreateRowStyle(state, cellStyle);
        rowHeaderStyle = CreateRowStyle(state, headerStyle);
        state.ReadNext();
        state.SkipWhitespace();
        continue;
      }
      // These closing tags are ignored. Opening thead, tbody and similar tags fall through to the
      // skip branch below.
      if (state.TagName == "/tr" || state.TagName == "/thead" || state.TagName == "/tbody" || state.TagName == "/tfoot" || state.TagName == "/colgroup")
      {
        state.ReadNext();
        state.SkipWhitespace();
        continue;
      }
      if (!(state.TagName == "td") && !(state.TagName == "th"))
      {
        if (state.IsEndTag)
        {
          // The comparison starts after the slash and ignores case, so /table matches Tag and is
          // consumed. Any other end tag, such as /div, ends the table without being consumed.
          if (string.Compare(state.TagName, 1, Tag, 0, Tag.Length, true) != 0)
            break;
          state.ReadNext();
          break;
        }
        else
        {
          state.ReadNext();
        }
        continue;
      }
      // A cell that appears before any tr goes into row 0.
      if (currentRow < 0)
      {
        currentRow = 0;
      }
      // Positions covered by row or column spans from earlier cells are skipped.
      while (this.IsCellOccupied(currentRow, currentColumn))
      {
        currentColumn++;
      }
      BlockContainer cell;
      if (state.TagName == "td")
      {
        // In Collapse mode every cell gets its own style copy, because the final pass edits
        // borders per cell. Otherwise all cells in a row share the row style object.
        StyleSettings tdStyle = (LayoutMode == LayoutMode.Collapse) ? rowStyle.Copy(this, false) : rowStyle;
        cell = new TableCell(false, row, tdStyle);
      }
      else
      {
        if (row == null)
        {
          row = new TableRow(this.RowGroup);
          this.RowGroup.AddRow(row);
        }
        StyleSettings thStyle = (LayoutMode == LayoutMode.Collapse) ? rowHeaderStyle.Copy(this, false) : rowHeaderStyle;
        cell = new TableCell(true, row, thStyle);
      }
      // A background color from the tr tag is copied onto each cell of that row.
      if (rowStyle != null && rowStyle.HasBackColor)
      {
        cell.BackColor = rowStyle.BackColor;
      }
      if (cell.Style != null && state.Attributes.Count > 0)
      {
        // A cell tag with any attributes gets its own style copy. Wrap is turned on unless nowrap
        // is present, even if the row style had turned it off.
        var style = cell.Style.Copy(this, false);
        style.Wrap = !state.Attributes.ContainsKey("nowrap");
        if (state.Attributes.TryGetValue("valign", out var valign))
        {
          // Unrecognized valign values keep the row's vertical alignment.
          switch (valign.ToString().ToLower())
          {
            case "top":
              style.VerticalAlignment = VerticalAlignment.Top;
              break;
            case "bottom":
              style.VerticalAlignment = VerticalAlignment.Bottom;
              break;
            case "middle":
            case "baseline":
              style.VerticalAlignment = VerticalAlignment.Center;
              break;
          }
        }
        cell.Style = style;
      }
      this.RowGroup[currentRow, currentColumn].Cell = cell;
      cell.Render(state);
      // The span is read after the cell has rendered. A span of 3 at column 1 sends the next cell
      // to column 4, or further if that slot is occupied.
      int columnSpan = this.RowGroup[currentRow, currentColumn].ColumnSpan;
      if (this.AutoColumnWidths)
      {
        float width = ComputeColumnWidth(cell, this.RowGroup.Columns[currentColumn].Width, columnSpan);
        if (this.RowGroup.Columns[currentColumn].Width != width)
        {
          // Only ContentWidth changes; the column's Width is left as it is.
          this.RowGroup.Columns[currentColumn].ContentWidth = width;
        }
      }
      currentColumn += columnSpan;
    }

    // adjust cell spacing and padding
    if (this.LayoutMode == LayoutMode.Collapse)
    {
      // In the Collapse layout mode the spacing is replaced by each cell's border. Edge cells keep their
      // outer border only where the row group has no border on that side; inner cells keep only
      // their left and top borders, so no border is drawn twice.
      this.RowGroup.CellSpacing = 0f;
      int lastRow = this.RowGroup.Children.Count - 1;
      int lastColumn = this.RowGroup.Columns.Count - 1;
      bool noLeftBorder = false;
      bool noTopBorder = false;
      bool noRightBorder = false;
      bool noBottomBorder = false;
      if (this.RowGroup.Style != null)
      {
        Thickness thickness = this.RowGroup.Style.Border;
        noLeftBorder = (thickness.Left == 0f);
        noTopBorder = (thickness.Top == 0f);
        noRightBorder = (thickness.Right == 0f);
        noBottomBorder = (thickness.Bottom == 0f);
      }
      for (int rowIndex = 0; rowIndex < this.RowGroup.Children.Count; rowIndex++)
      {
        for (int columnIndex = 0; columnIndex < this.RowGroup.Columns.Count; columnIndex++)
        {
          StyleSettings style = this.RowGroup[rowIndex, columnIndex].Cell?.Style;
          if (style == null) continue;
          Thickness thickness = style.Border;
          // For example, a row group with a border on every side sets all four no-border flags to
          // false. Cell (0,0) then loses every edge, and an inner cell with border 1 on each side
          // becomes (1, 1, 0, 0).
          float left = (columnIndex == 0 && !noLeftBorder) ? 0f : thickness.Left;
          float top = (rowIndex == 0 && !noTopBorder) ? 0f : thickness.Top;
          float right = (columnIndex == lastColumn && noRightBorder) ? thickness.Right : 0f;
          float bottom = (rowIndex == lastRow && noBottomBorder) ? thickness.Bottom : 0f;
          style.Border = new Thickness(left, top, right, bottom);
        }
      }
    }

    // terminate
    state.CloseElement("table");
  }

  /// <summary>
  /// Walks the cell's node tree recursively and returns the larger of the incoming width and each
  /// chunk's width. A chunk with an explicit width counts in full. Other chunks are measured,
  /// divided by the span and truncated, so 101 across span 2 gives 50.
  /// </summary>
  internal static float ComputeColumnWidth(NodeCollection node, float width, int span)
  {
    foreach (Element current in node.Children)
    {
      if (current is TableCellSet.InlineChunk)
      {
        TableCellSet.InlineChunk chunk = current as TableCellSet.InlineChunk;
        if (chunk.Width > 0f)
        {
          width = Math.Max(width, chunk.Width);
          continue;
        }
        SizeF size = chunk.Measure(chunk.ParentNode);
        width = Math.Max(width, (float)(int)(size.Width / span));
        continue;
      }
      if (current is NodeCollection)
      {
        width = ComputeColumnWidth(current as NodeCollection, width, span);
      }
    }
    return width;
  }

  /// <override/>
  public override bool IsSupportedAttribute(string name)
  {
    return false; // do not change tr, td or th attributes
  }

  /// <summary>
  /// Gets a list of the attributes to process.
  /// </summary>
  protected override string[] SupportedAttributes
  {
    get
    {
      return acceptedAttributes;
    }
  }

  // sets the table attributes
  protected override void ApplyAttributes(ElementState state)
  {
    // get attributes
    var style = tableStyle;
    // The tag name is captured before any attribute or formatting call and passed to
    // ApplyFormatting below.
    string oldTag = state.TagName;

    // inherit alignment
    for (Element ancestor = this.ParentNode; ancestor != null; ancestor = ancestor.ParentNode)
    {
      if (ancestor.Style != null && ancestor.Style.HorizontalAlignment != 0)
      {
        // The nearest ancestor with a nonzero alignment wins. The style is copied first, so the
        // shared tableStyle stays unchanged.
        style = (style != null) ? style.Copy(this, false) : StyleFactory.CreateDefault(this);
        style.HorizontalAlignment = ancestor.Style.HorizontalAlignment;
        break;
      }
    }
    style = state.ApplyAttributes(style, this, SupportedAttributes);
    if (style != null)
    {
      // Any horizontal table border gives cells and headers a 0.75 border in the table's border
      // color.
      if (style.Border.Horizontal > 0f)
      {
        cellStyle.Border = new Thickness(0.75f);
        cellStyle.BorderColor = style.BorderColor;
        headerStyle.Border = new Thickness(0.75f);
        headerStyle.BorderColor = style.BorderColor;
      }
    }

    Dictionary<StyleFactory.FormattingKey, object> formatting;
    style = state.ApplyFormatting(style, this, oldTag, out formatting);
    ApplyFormatting(formatting);
    state.SkipWhitespace();

    if (style.Width > 0)
      this.Width = style.Width;
    if (style.Height > 0)
      this.Height = style.Height;
    if (style.HasBackColor)
      this.BackColor = this.RowGroup.BackColor = style.BackColor;

    // The row group takes the full resolved style, while the table element itself is reset to a
    // default style that keeps only the alignment.
    this.RowGroup.Style = style.Copy(this.RowGroup, false);
    HorizontalAlignment alignment = style.HorizontalAlignment;
    this.Style = StyleFactory.CreateDefault(this);
    if (alignment != 0)
    {
      this.Style.HorizontalAlignment = alignment;
    }
    // A width or height is moved from the table to its row group unless KeepWidth or KeepHeight is set.
    if (!this.KeepWidth)
    {
      this.RowGroup.Width = this.Width;
      // -1 marks the table's own size as unset once the row group has taken it over.
      this.Width = -1;
    }
    if (!this.KeepHeight)
    {
      this.RowGroup.Height = this.Height;
      this.Height = -1;
    }

    object value;
    // Only string values are parsed; any other value leaves the spacing unchanged.
    if (state.Attributes.TryGetValue("cellspacing", out value) && value is string)
    {
      // Negative values are clamped to zero.
      this.RowGroup.CellSpacing = Math.Max(0, StyleFactory.ParseLength(value.ToString()));
    }
    if (state.Attributes.TryGetValue("cellpadding", out value) && value is string)
    {
      this.cellPadding = Math.Max(0, StyleFactory.ParseLength(value.ToString()));
      // Both templates change here before any tr is read, so every row style copied from them
      // includes this padding.
      this.cellStyle.Padding = this.headerStyle.Padding = new Thickness(this.cellPadding);
    }

    // store the layout mode, used later when the cells are created
    var borderModel = state.GetFormatting(state.TagName, StyleFactory.FormattingKey.BorderModel);
    if (borderModel != null)
    {
      this.LayoutMode = (LayoutMode)borderModel;
    }
  }

  private StyleSettings CreateRowStyle(ElementState state, StyleSettings baseStyle)
  {
    // The template is copied first, so one row's attributes never reach later rows.
    var style = baseStyle.Copy(this, false);
    style = state.ApplyAttributes(style, this, SupportedAttributes);
    style = state.ApplyFormatting(style, this);
    return style;
  }

  // returns true if a row/column position is occupied by a cell
  private bool IsCellOccupied(int row, int column)
  {
    // Only spans that start at or above the row and at or left of the column can cover it. The
    // span's own origin cell is not counted. A cell at (0,1) with row span 2 and column span 2
    // covers (1,2), so that query returns true, while (0,1) itself returns false.
    for (int i = 0; i < this.RowGroup.Children.Count; i++)
    {
      if (i > row)
      {
        break;
      }
      TableRow tableRow = (TableRow)this.RowGroup.Children[i];
      if (tableRow.HasSpans)
      {
        for (int j = 0; j < this.RowGroup.Columns.Count; j++)
        {
          if (j > column)
          {
            break;
          }
          int rowSpan = tableRow.Span(j, true);
          int columnSpan = tableRow.Span(j, false);
          if (rowSpan > 1 || columnSpan > 1)
          {
            int lastRow = i + rowSpan - 1;
            int lastColumn = j + columnSpan - 1;
            if (lastRow >= row && lastColumn >= column)
            {
              if (i != row || j != column)
              {
                return true;
              }
            }
          }
        }
      }
    }
    return false;
  }

  // accepted attributes. Note: the `align` attribute also sets the table's layout mode, used in cells
  private static readonly string[] acceptedAttributes = new string[] {
    "align", "dir", "bgcolor", "border", "bordercolor", "width", "height"
  };

  #endregion
}
