using C1.Util;

/// <summary>
/// Represents an &lt;svg&gt; tag.
/// </summary>
internal class SvgElement : HtmlElement
{
  #region Private members and initialization

  private SvgNode svgNode; // image element
  private static readonly string[] attributes = new string[] {
    "border","width","height"
  };

  /// <summary>
  /// Initializes a new instance of the <see cref="SvgElement"/> class.
  /// </summary>
  /// <param name="parent">Parent element.</param>
  /// <param name="style">Element properties.</param>
  public SvgElement(ContainerNode parent, StyleSettings style) : base(parent, style)
  {
  }

  #endregion // Private members and initialization

  #region IHTMLElement members

  /// <summary>
  /// Creates the svg element from the current tag and its inner markup.
  /// </summary>
  /// <param name="state">Current parsing state.</param>
  public override void Render(ElementState state)
  {
    state.OpenElement("svg");
    svgNode = new SvgNode(state.Context);
    Parent.AddChild(svgNode);

    var style = StyleFactory.CreateDefault(this);
    style = state.ApplyAttributes(style, Parent as Element, attributes);
    style = state.ApplyFormatting(style, Parent as Element);
    // SVG content is always stretched to the node's bounds.
    style.ImageScaling = ImageScaling.Stretch;
    svgNode.Style = style;
    var margins = style.Margins;

    if (style.Width > 0)
      svgNode.Width = style.Width + margins.Horizontal;
    if (style.Height > 0)
      svgNode.Height = style.Height + margins.Vertical;
    if (style.HasBackColor)
      svgNode.BackColor = style.BackColor;

    // The inner markup is read up to "</svg>" with the tag and attributes rebuilt, so the node
    // receives a complete svg document.
    var svg = state.ReadInnerHtml(false);
    state.ReadNext();
    svgNode.SetMarkup(svg);
    state.CloseElement("svg");
  }

  #endregion // IHTMLElement members
}
