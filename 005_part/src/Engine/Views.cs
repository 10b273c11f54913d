using System.Drawing;

/// <summary>
/// What an element is made within: it carries the style elements start from.
/// </summary>
internal abstract class ParentContext
{
  public StyleSettings Style { get; set; }
}

/// <summary>
/// The context a generic element or an object element is made in.
/// </summary>
internal class ElementContext : ParentContext { }

/// <summary>
/// An element laid out in two passes: measured, then given its bounds.
/// </summary>
internal abstract class ElementBase
{
  /// <param name="owner">Object the element belongs to.</param>
  /// <param name="context">Context it is made in.</param>
  /// <param name="content">What it shows.</param>
  protected ElementBase(object owner, ElementContext context, object content) { }

  public abstract void Measure();

  public abstract void Arrange(RectangleF bounds);
}

/// <summary>
/// A drawn view with a style; it is reset before layout and then given its bounds.
/// </summary>
internal abstract class ViewBase : ParentContext
{
  /// <param name="owner">Object the view belongs to.</param>
  /// <param name="style">Its style.</param>
  protected ViewBase(object owner, StyleSettings style)
  {
    Style = style;
  }

  public abstract void Reset();

  public abstract void SetBounds(RectangleF bounds);
}
