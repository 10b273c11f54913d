using System;
using System.Collections.Generic;
using System.Drawing;

/// <summary>
/// A node of the tree the HTML elements build: blocks, tables, rows, text chunks, images, anchors.
/// </summary>
internal abstract class Element
{
  protected Element(StyleSettings style)
  {
    Style = style;
  }

  /// <summary>Parent node.</summary>
  public Element ParentNode { get; set; }

  /// <summary>Style of this node.</summary>
  public StyleSettings Style { get; set; }

  /// <summary>Fixed width; -1 (or any value not above 0) means the content decides.</summary>
  public float Width { get; set; } = -1;

  /// <summary>Fixed height; -1 (or any value not above 0) means the content decides.</summary>
  public float Height { get; set; } = -1;

  /// <summary>Background colour.</summary>
  public Color BackColor { get; set; }

  /// <summary>Set on nodes inside a link or an emphasis.</summary>
  public bool IsMarked { get; set; }

  /// <summary>Where this node sits in a run of nodes sharing one border.</summary>
  public BorderPosition BorderPosition { get; set; }

  /// <summary>
  /// Returns this node or its nearest ancestor of the given type, or null.
  /// </summary>
  public object FindAncestor(Type type)
  {
    for (var node = this; node != null; node = node.ParentNode)
    {
      if (type.IsInstanceOfType(node))
        return node;
    }
    return null;
  }
}

/// <summary>
/// An element that makes nodes for its tag rather than being a node of the tree itself.
/// </summary>
internal abstract class ElementNode : Element
{
  protected ElementNode(StyleSettings style) : base(style) { }

  /// <summary>The object this element stands for, if any.</summary>
  public virtual object GetContent()
  {
    return null;
  }
}

/// <summary>A node with child nodes.</summary>
internal interface NodeCollection
{
  List<Element> Children { get; }
}

/// <summary>A node that inline content is added to.</summary>
internal interface ContainerNode : NodeCollection
{
  /// <summary>Appends a child node.</summary>
  void AddChild(Element node);

  /// <summary>Appends a run of text.</summary>
  void AddText(string text, StyleSettings style);

  /// <summary>Baseline offset given to the text appended next (sub/sup move it).</summary>
  float BaselineOffset { get; set; }

  /// <summary>Set when a break (whitespace or line break) comes before the text appended next.</summary>
  bool PendingBreak { get; set; }

  StyleSettings Style { get; }
}

// Roles the elements declare; the element classes themselves carry their members.
internal interface IContainer { }
internal interface IAttributed { }
internal interface IBoundsLayout { }
internal interface IElementRenderer { }
internal interface IRenderable { }
internal interface IBoxOwner { }
internal interface ITableRowPart { }
internal interface ITable { }

/// <summary>The top node of a tree, whose text keeps its whitespace.</summary>
internal interface IRootNode { }

/// <summary>Horizontal alignment; 0 means not set.</summary>
internal enum HorizontalAlignment
{
  Left = 1,
  Center,
  Right
}

internal enum VerticalAlignment
{
  Top,
  Center,
  Bottom
}

/// <summary>Table border model: separate borders, collapsed borders, or as the enclosing table.</summary>
internal enum LayoutMode
{
  Separate,
  Collapse,
  Inherit
}

/// <summary>Place in a bordered run; 0 when not in a run.</summary>
internal enum BorderPosition
{
  First = 1,
  Middle,
  Last
}

/// <summary>How an image fills its node; 0 is its own size.</summary>
internal enum ImageScaling
{
  Stretch = 1
}

/// <summary>
/// Widths of the four sides of a box (border, padding or margin).
/// </summary>
internal struct Thickness
{
  /// <summary>No thickness on any side.</summary>
  internal static readonly Thickness Empty = new Thickness(0f);

  // left, top, right, bottom
  internal readonly float Left, Top, Right, Bottom;

  internal Thickness(float all) : this(all, all, all, all) { }

  internal Thickness(float left, float top, float right, float bottom)
  {
    Left = left;
    Top = top;
    Right = right;
    Bottom = bottom;
  }

  /// <summary>Top plus bottom.</summary>
  internal float Vertical => Top + Bottom;

  /// <summary>Left plus right.</summary>
  internal float Horizontal => Left + Right;
}
