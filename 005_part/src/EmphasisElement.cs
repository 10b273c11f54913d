/// <summary>
/// Represents an &lt;em&gt; element, which is used to emphasize blocks
/// of text.
/// </summary>
internal class EmphasisElement : HtmlElement
{
  #region initialization

  public EmphasisElement(ContainerNode parent, StyleSettings style) : base(parent, style) { }

  #endregion

  #region IHTMLElement members

  /// <override/>
  public override void Render(ElementState state)
  {
    // render
    int ol = Parent.q.Count;
    base.Render(state);
    int vr = Parent.q.Count;

    // mark the elements added by the content and set
    // their border position (first, last or middle)
    if (vr - ol > 1)
    {
      for (int i = ol; i < vr; i++)
      {
        var txt = Parent.q[i];
        txt.f = true;
        if (i == ol)
        {
          txt.d_ = BorderPosition.b;
        }
        else if (i == vr - 1)
        {
          txt.d_ = BorderPosition.d;
        }
        else
        {
          txt.d_ = BorderPosition.c;
        }
      }
    }
  }

  #endregion
}
