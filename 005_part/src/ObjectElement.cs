/// <summary>
/// Represents an element that holds a content object.
/// </summary>
/// <remarks>
/// Derives from the <see cref="ElementNode"/> class.
/// </remarks>
internal class ObjectElement : ElementNode, IBoxOwner, IAttributed, IBoundsLayout, IRenderable
{
  #region Private members

  private object content; // content to display

  private readonly ParentContext owner; // owner element

  private string tag; // element name

  #endregion Private members

  #region Initialization and properties

  /// <summary>
  /// Initializes a new instance of the <see cref="ObjectElement"/> class.
  /// </summary>
  /// <param name="content">The content of the element.</param>
  /// <param name="parent">The parent element.</param>
  internal ObjectElement(object content, DrawableElement parent) : base(parent.Style)
  {
    this.content = content;
    this.owner = parent;
  }

  internal ObjectElement(object content, ElementContext parent) : base(parent.Style)
  {
    this.content = content;
    this.owner = parent;
  }

  public override object GetContent()
  {
    return this.content;
  }

  #endregion Initialization and properties

  #region Operations

  /// <summary>
  /// Nop
  /// </summary>
  /// <param name="state">Current parsing state.</param>
  public void Render(ElementState state)
  {
  }

  #endregion Operations

  #region IHTMLElement members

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

  #endregion // IHTMLEement members
}
