using System;
using System.Collections.Generic;
using GrapeCity.Documents.Drawing;

/// <summary>
/// A block node: it holds text, inline nodes and nested tables, read from its tag up to its end
/// tag. Tables and table cells are blocks.
/// </summary>
internal class BlockContainer : Element, ContainerNode
{
  // table parts that end a block inside a table: the next cell, row or caption
  private static readonly string[] tableParts = { "td", "th", "tr", "caption" };
  private static readonly string[] blockAttributes = { "align", "bgcolor" };

  internal BlockContainer(StyleSettings style) : base(style) { }

  /// <summary>Tag this block reads; null to take the tag current when it renders, "" for none.</summary>
  public string Tag { get; set; }

  public List<Element> Children { get; } = new List<Element>();

  public float BaselineOffset { get; set; }

  public bool PendingBreak { get; set; }

  /// <summary>Columns are sized to their cells' content.</summary>
  internal bool AutoColumnWidths = true;

  /// <summary>A width given to a table stays on the table rather than going to its row group.</summary>
  internal bool KeepWidth;

  /// <summary>A height given to a table stays on the table rather than going to its row group.</summary>
  internal bool KeepHeight;

  public void AddChild(Element node)
  {
    node.ParentNode = this;
    Children.Add(node);
  }

  /// <summary>Appends a text chunk at the current baseline offset.</summary>
  public void AddText(string text, StyleSettings style)
  {
    AddChild(new TableCellSet.InlineChunk(style, text) { Offset = BaselineOffset, BreakBefore = PendingBreak });
    PendingBreak = false;
  }

  /// <summary>
  /// Reads this block's start tag (when it has one), its content and its end tag. Text and inline
  /// tags become nodes through <see cref="HtmlElement"/>; a table becomes a nested
  /// <see cref="TableElement"/>; other block tags are not modelled and their content flows on. The
  /// block ends at its end tag (consumed), at the end tag of an element open around it, or inside
  /// a table at the next cell, row or caption.
  /// </summary>
  public virtual void Render(ElementState state)
  {
    if (Tag == null)
      Tag = state.TagName;
    state.OpenElement(Tag);
    if (Tag.Length > 0)
    {
      ApplyAttributes(state);
      state.ReadNext();
    }
    while (!state.IsAtEnd())
    {
      if (state.IsEndTag && !state.IsInlineEnd)
      {
        if (state.TagName.Substring(1) == Tag)
        {
          state.ReadNext();
          break;
        }
        if (state.IsOpen(state.TagName.Substring(1)))
          break;
        // an end tag nothing opened
        state.ReadNext();
      }
      else if (state.TagName == "table")
      {
        var table = new TableElement(Style?.Copy(this, true));
        AddChild(table);
        table.Render(state);
      }
      else if (state.IsBlockStart)
      {
        if (Array.IndexOf(tableParts, state.TagName) >= 0 && state.IsOpen("table"))
          break;
        state.ReadNext();
      }
      else
      {
        HtmlElement.Create(state.IsInlineStart ? state.TagName : "span", this, Style?.Copy(this, true)).Render(state);
      }
    }
    state.CloseElement(Tag);
  }

  /// <summary>Applies the attributes of this block's start tag to its style and background.</summary>
  protected virtual void ApplyAttributes(ElementState state)
  {
    Dictionary<StyleFactory.FormattingKey, object> formatting;
    Style = state.ApplyFormatting(state.ApplyAttributes(Style, this, SupportedAttributes), this, state.TagName, out formatting);
    if (Style.HasBackColor)
      BackColor = Style.BackColor;
  }

  public virtual bool IsSupportedAttribute(string name)
  {
    return Array.IndexOf(SupportedAttributes, name) >= 0;
  }

  /// <summary>Attributes of the start tag this block applies.</summary>
  protected virtual string[] SupportedAttributes
  {
    get
    {
      return blockAttributes;
    }
  }

  /// <summary>
  /// Returns the nearest enclosing node (not this block) of the given type, or null: a table looks
  /// for the table around it.
  /// </summary>
  public new object FindAncestor(Type type)
  {
    return ParentNode?.FindAncestor(type);
  }

  /// <summary>Applies formatting to this block's style.</summary>
  internal void ApplyFormatting(Dictionary<StyleFactory.FormattingKey, object> formatting)
  {
    Style = StyleFactory.WithFormatting(Style, this, formatting);
  }
}

/// <summary>
/// A plain block, such as a table caption or the block a horizontal rule starts.
/// </summary>
internal class BlockBox : BlockContainer
{
  internal BlockBox(StyleSettings style) : base(style) { }

  /// <summary>Places this block under the given parent.</summary>
  internal void SetParent(Element parent)
  {
    ParentNode = parent;
  }
}

/// <summary>
/// The top node of a drawn HTML fragment: it has no tag of its own and holds the resources its
/// images are looked up in.
/// </summary>
internal class ResourceSet : BlockContainer, IRootNode
{
  internal ResourceSet(StyleSettings style) : base(style)
  {
    Tag = string.Empty;
  }

  /// <summary>Images by name, looked up for img sources (with or without "res://").</summary>
  internal readonly ImageTable Images = new ImageTable();

  /// <summary>Folder or address relative image sources are resolved against.</summary>
  internal string BasePath = string.Empty;

  /// <summary>Images that are not local files load on a thread of their own.</summary>
  internal bool LoadInBackground;

  internal class ImageTable : Dictionary<string, Image>
  {
    /// <summary>The image of that name, or null.</summary>
    internal new Image this[string name]
    {
      get
      {
        Image image;
        return TryGetValue(name, out image) ? image : null;
      }
      set
      {
        base[name] = value;
      }
    }
  }
}
