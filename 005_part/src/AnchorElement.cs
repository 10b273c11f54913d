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
    AnchorNode a2 = new AnchorNode(state.f)
    {
      d = true,
      c = state.GetAttribute("name"),
      a = state.GetAttribute("href"),
      b = state.GetAttribute("target")
    };
    Parent.h(a2);

    // add inner text
    int formula1 = Parent.q.Count;
    base.Render(state);
    int formula2 = Parent.q.Count;

    // disable the attribute after we're done
    a2 = (AnchorNode)a2.br();
    a2.d = false;
    Parent.h(a2);

    // apply link style to inner tags
    for (int formula3 = formula1; formula3 <= formula2; formula3++)
      Parent.q[formula3].f = true;
  }

  /// <override/>
  protected override void ApplyAttributes(ElementState state)
  {
    // if the link has a destination, add hyperlink information
    int ol = Parent.q.Count - 1;
    // The anchor node added by Render is the parent's last child here. Only one with an href gets
    // link styling; a name-only anchor is styled as a span.
    var stJ1 = Parent.q[ol] as AnchorNode;
    var name =
      stJ1 != null && stJ1.a != null
      ? "a" : "span";

    this.aj = state.c(this.aj, Parent as Element, name);
  }
  #endregion // IHTMLElement
}
