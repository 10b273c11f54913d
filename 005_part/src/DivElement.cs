using System.Drawing;

/// <summary>
/// Represents a generic HTML element.
/// </summary>
internal class DivElement : ElementBase, IRenderable, IBoundsLayout
{
  #region Private members

  private string tag; // element name

  #endregion // Private members

  #region Initialization
  
  /// <summary>
  /// Initializes a new instance of the <see cref="DivElement"/> class.
  /// </summary>
  /// <param name="owner">Element properties.</param>
  /// <param name="context">Parent element.</param>
  internal DivElement(object owner, ElementContext context) : base(owner, context, null)
  {
    this.Tag = "div";
  }

  #endregion // Initialization

  #region IRenderable members

  /// <override/>
  public override void Measure()
  {
    // nop: this element does not actually render
  }

  /// <override/>
  public override void Arrange(RectangleF bounds)
  {
    // nop: this element does not actually render
  }

  #endregion // IRenderable members

  #region IHTMLElement members

  /// <summary>
  /// Does nothing: this element is not rendered.
  /// </summary>
  /// <param name="state">Current parsing state.</param>
  public void Render(ElementState state)
  {
    // nop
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

  #endregion
}
