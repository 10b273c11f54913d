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
    int first = Parent.Children.Count;
    base.Render(state);
    int end = Parent.Children.Count;

    // mark the elements added by the content and set
    // their border position (first, last or middle)
    if (end - first > 1)
    {
      for (int i = first; i < end; i++)
      {
        var node = Parent.Children[i];
        node.IsMarked = true;
        if (i == first)
        {
          node.BorderPosition = BorderPosition.First;
        }
        else if (i == end - 1)
        {
          node.BorderPosition = BorderPosition.Last;
        }
        else
        {
          node.BorderPosition = BorderPosition.Middle;
        }
      }
    }
  }

  #endregion
}
