/// <summary>
/// Represents an &lt;a&gt; hyperlink or anchor element.
/// </summary>
internal class AnchorElement : HtmlElement
{
  /// <summary>
  /// Initializes a new instance of the <see cref="AnchorElement"/> class.
  /// </summary>
  /// <param name="parent">Parent element.</param>
  /// <param name="style">Element properties.</param>
  public AnchorElement(ContainerNode parent, StyleSettings style) : base(parent, style) { }

  #region IHTMLElement members

  /// <override/>
  public override void Render(ElementState state)
  {
    // create the anchor node
    AnchorNode anchor = new AnchorNode(state.Context)
    {
      IsStart = true,
      Name = state.GetAttribute("name"),
      Href = state.GetAttribute("href"),
      Target = state.GetAttribute("target")
    };
    Parent.AddChild(anchor);

    // add inner text
    int start = Parent.Children.Count;
    base.Render(state);
    int end = Parent.Children.Count;

    // disable the attribute after we're done
    anchor = (AnchorNode)anchor.Clone();
    anchor.IsStart = false;
    Parent.AddChild(anchor);

    // apply link style to inner tags
    for (int index = start; index <= end; index++)
      Parent.Children[index].IsMarked = true;
  }

  /// <override/>
  protected override void ApplyAttributes(ElementState state)
  {
    // if the link has a destination, add hyperlink information
    int last = Parent.Children.Count - 1;
    // The anchor node added by Render is the parent's last child here. Only one with an href gets
    // link styling; a name-only anchor is styled as a span.
    var anchor = Parent.Children[last] as AnchorNode;
    var name =
      anchor != null && anchor.Href != null
      ? "a" : "span";

    this.Style = state.ApplyFormatting(this.Style, Parent as Element, name);
  }
  #endregion // IHTMLElement
}
