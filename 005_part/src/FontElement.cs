/// <summary>
/// Represents a font, subscript or superscript span of text.
/// </summary>
internal class FontElement : HtmlElement
{
  #region Initialization
  public FontElement(ContainerNode parent, StyleSettings style) : base(parent, style) { }
  #endregion

  #region IHTMLElement members
  /// <summary>
  /// Applies the attributes of the current tag to the element style.
  /// </summary>
  /// <param name="state">Current parsing state.</param>
  protected override void ApplyAttributes(ElementState state)
  {
    switch (state.TagName)
    {
      case "sub":
        // Sub and sup shrink the font by one step and move the baseline 4 units down or up.
        // Because of the restore in the base Render, the offset applies only to this element's
        // content.
        state.Attributes["size"] = "-1";
        Parent.BaselineOffset -= 4;
        this.Style = state.ApplyFontAttributes(this.Style, Parent as Element);
        break;
      case "sup":
        state.Attributes["size"] = "-1";
        Parent.BaselineOffset += 4;
        this.Style = state.ApplyFontAttributes(this.Style, Parent as Element);
        break;
      default:
        this.Style = state.ApplyFontAttributes(this.Style, Parent as Element);
        break;
    }
    base.ApplyAttributes(state);
  }
  #endregion // IHTMLElement
}
