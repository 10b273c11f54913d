/// <summary>
/// Represents an &lt;tr&gt; tag.
/// </summary>
internal class TableRowElement : TableRow, ITableRowPart, IAttributed, IBoundsLayout, IRenderable
{
  #region Private members and initialization

  private string tag; // element name

  /// <summary>
  /// Initializes a new instance of the <see cref="TableRowElement"/> class.
  /// </summary>
  /// <param name="owner">Element properties.</param>
  /// <param name="table">A table object that contains this row.</param>
  internal TableRowElement(object owner, TableElement table) : base(table.RowGroup)
  {
    this.Tag = "tr";
  }

  #endregion // Private members

  #region IHTMLElement members

  /// <summary>
  /// Does nothing: table rows are managed by the table.
  /// </summary>
  /// <param name="state">Current parsing state.</param>
  public void Render(ElementState state)
  {
    // nop: we manage table rows ourselves
    // this method should not be called
  }

  public string Tag
  {
    get
    {
      return this.tag;
    }
    set
    {
      this.tag = value;
    }
  }

  #endregion // IHTMLElement members
}
