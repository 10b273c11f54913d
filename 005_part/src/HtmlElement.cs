/// <summary>
/// Turns the parser's token stream into inline nodes of a parent container. Create picks a subclass
/// by tag name and falls back to a plain HtmlElement. Render reads tokens until the stream ends: it
/// adds text, line breaks and rules to the container and renders nested inline elements
/// recursively. It stops at a block start or an end tag and leaves that token for its caller.
/// Subclasses change the output by overriding Render or ApplyAttributes, and each child receives a
/// copy of the current Style bound to the container.
/// </summary>
internal class HtmlElement : ElementNode, IContainer, IAttributed, IBoundsLayout, IElementRenderer, IRenderable
{
  private string tag;
  /// <summary>
  /// Tags with no subclass of their own, such as b or span, get the base class, which only applies
  /// formatting and renders content.
  /// </summary>
  public static HtmlElement Create(string tag, ContainerNode parent, StyleSettings style)
  {
    switch (tag)
    {
      case "font":
      case "sub":
      case "sup":
      {
        return new FontElement(parent, style);
      }
      case "img":
      {
        return new ImageElement(parent, style);
      }
      case "svg":
      {
        return new SvgElement(parent, style);
      }
      case "a":
      {
        return new AnchorElement(parent, style);
      }
      case "em":
      {
        return new EmphasisElement(parent, style);
      }
      default:
      {
        return new HtmlElement(parent, style);
      }
    }
  }

  /// <summary>
  /// A parent that is not an Element leaves ParentNode null, and Parent then returns null as well.
  /// </summary>
  internal HtmlElement(ContainerNode parent, StyleSettings style) : base(style)
  {
    base.ParentNode = parent as Element;
    InitializeTag();
  }

  #region Operations
  private void InitializeTag()
  {
    this.Tag = "span";
  }

  public override object GetContent()
  {
    return null;
  }
  public virtual void Render(ElementState state)
  {
    state.OpenElement("span");
    // Sub and sup change the parent's BaselineOffset while their content renders; it is saved here and
    // restored after the loop.
    var baselineOffset = Parent.BaselineOffset;
    // The opening tag's attributes are folded into Style before the tag is consumed, so all text
    // read afterwards uses the formatted style.
    if (state.IsInlineStart)
    {
      ApplyAttributes(state);
      state.ReadNext();
    }
    ContainerNode container = Parent;
    while (!state.IsAtEnd())
    {
      if (state.TagName == string.Empty)
      {
        // Whitespace is kept as written in a root node or in a container whose style turns
        // wrapping off; elsewhere runs of whitespace collapse. Empty text adds no node.
        bool preserve = container is IRootNode || (container.Style != null && !container.Style.Wrap);
        string text = state.GetText(preserve);
        if (text.Length > 0)
          container.AddText(text, Style);
        state.ReadNext();
      }
      else if (state.TagName == "br")
      {
        // The whitespace after a br is skipped so it does not show up as leading space on the new
        // line.
        container.AddText("\r\n", Style);
        state.SkipWhitespace();
        container.PendingBreak = true;
        state.ReadNext();
      }
      else if (state.TagName == "hr")
      {
        if (container.Children.Count > 0)
        {
          // When the block already has content, the rule goes into a new sibling block appended to
          // the block's parent. Because container is reassigned, all later content in this loop
          // also goes into the new block.
          var block = container as BlockBox;
          if (block != null)
          {
            var blockParent = block.ParentNode;
            var nextBlock = new BlockBox(blockParent.Style?.Copy(block, false));
            nextBlock.SetParent(blockParent);
            (blockParent as ContainerNode)?.AddChild(nextBlock);
            container = nextBlock;
          }
        }
        var rule = new TextRun(Style);
        rule.ApplyAttributes(state);
        container.AddChild(rule);
        state.SkipWhitespace();
        container.PendingBreak = true;
        state.ReadNext();
      }
      else if (state.IsInlineStart)
      {
        // The child's Render consumes its own tokens, including its end tag, so this branch does
        // not advance the reader itself.
        Create(state.TagName, container, Style.Copy(container, true)).Render(state);
      }
      else
      {
        // A lone inline end tag is consumed and ends this element. A block start or any other end
        // tag is left unread so an enclosing element can handle it.
        if (state.IsInlineEnd) // handle solitary end element </...>
        {
          state.ReadNext();
          break;
        }
        if (state.IsBlockStart)
        {
          break;
        }
        if (state.IsEndTag)
        {
          break;
        }
        // The result is OR-ed in, so a break that is already pending is never cleared here.
        container.PendingBreak |= state.SkipWhitespace();
        state.ReadNext();
      }
    }
    container.BaselineOffset = baselineOffset;
    state.CloseElement("span");
  }
  /// <summary>
  /// Subclasses override this hook; AnchorElement and FontElement replace or extend it.
  /// </summary>
  protected virtual void ApplyAttributes(ElementState state)
  {
    // add the owner element to the current style
    this.Style = state.ApplyFormatting(this.Style, base.ParentNode);
  }
  #endregion

  public ContainerNode Parent
  {
    get
    {
      return base.ParentNode as ContainerNode;
    }
  }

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
  #endregion

  #region Initialization

  // tags accepted by this class
  internal static string[] InlineTags = new string[] {
    "span", "font", "b", "i", "u", "em", "strong", "sub", "sup", "code", "tt",
    "small", "big", "s", "strike", "img", "svg", "a",
    "address", "q", "cite", "del", "ins", "dfn", "kbd", "samp", "var", "abbr", "acronym" };

  #endregion Initialization
}
