using System;
using System.Drawing;
using System.IO;
using System.Net;
using Image = GrapeCity.Documents.Drawing.Image;

/// <summary>
/// A node whose size can be measured.
/// </summary>
internal abstract class MeasurableNode : Element
{
  protected MeasurableNode(StyleSettings style) : base(style) { }

  /// <summary>Measures the node; <paramref name="owner"/> is the node it sits in.</summary>
  internal abstract SizeF Measure(object owner);
}

/// <summary>
/// Inline content that table columns size themselves to.
/// </summary>
internal static class TableCellSet
{
  /// <summary>
  /// An inline chunk: a run of text, or (in the derived nodes) an image or drawing, which has a
  /// fixed size when Width/Height are set.
  /// </summary>
  internal class InlineChunk : MeasurableNode
  {
    internal InlineChunk(StyleSettings style, string text) : base(style)
    {
      Text = text;
    }

    internal string Text;

    /// <summary>Baseline offset (negative moves down).</summary>
    internal float Offset;

    /// <summary>A break (whitespace or line break) comes before this chunk.</summary>
    internal bool BreakBefore;

    /// <summary>Size of the text in this chunk's font (or the owner's, when it has no style).</summary>
    internal override SizeF Measure(object owner)
    {
      if (string.IsNullOrEmpty(Text))
        return SizeF.Empty;
      var style = Style ?? (owner as Element)?.Style ?? StyleFactory.CreateDefault(this);
      using (var font = new Font(FontFamily.GenericSansSerif, style.FontSize, style.Bold ? FontStyle.Bold : FontStyle.Regular, GraphicsUnit.Point))
      using (var bitmap = new Bitmap(1, 1))
      using (var graphics = Graphics.FromImage(bitmap))
      {
        graphics.PageUnit = GraphicsUnit.Point;
        return graphics.MeasureString(Text, font, PointF.Empty, StringFormat.GenericTypographic);
      }
    }
  }
}

/// <summary>
/// A horizontal rule (hr).
/// </summary>
internal class TextRun : Element
{
  internal TextRun(StyleSettings style) : base(style) { }

  /// <summary>Takes the rule's thickness (size, default 2) and width from the current hr tag.</summary>
  internal void ApplyAttributes(ElementState state)
  {
    string size = state.GetAttribute("size");
    string width = state.GetAttribute("width");
    Height = size != null ? StyleFactory.ParseLength(size) : 2f;
    if (width != null)
      Width = StyleFactory.ParseLength(width);
  }
}

/// <summary>
/// Marks where a link or named anchor starts (IsStart set) or ends (IsStart clear).
/// </summary>
internal class AnchorNode : Element
{
  /// <param name="context">Object the nodes are made for; anchors keep nothing of it.</param>
  internal AnchorNode(object context) : base(null) { }

  internal bool IsStart;

  /// <summary>Link target address (href).</summary>
  internal string Href;

  /// <summary>Window or frame the link opens in (target).</summary>
  internal string Target;

  /// <summary>Anchor name (name).</summary>
  internal string Name;

  /// <summary>A copy of this node.</summary>
  internal Element Clone()
  {
    return (Element)MemberwiseClone();
  }
}

/// <summary>
/// An image in the text.
/// </summary>
internal class ImageNode : TableCellSet.InlineChunk
{
  /// <param name="context">Object the nodes are made for; images keep nothing of it.</param>
  internal ImageNode(object context, Image image) : base(null, null)
  {
    Image = image;
  }

  /// <summary>The image; it may be set later by a loading thread.</summary>
  internal Image Image;
}

/// <summary>
/// An SVG drawing in the text; drawing it is the renderer's work.
/// </summary>
internal class SvgNode : TableCellSet.InlineChunk
{
  private string markup;

  /// <param name="context">Object the nodes are made for; drawings keep nothing of it.</param>
  internal SvgNode(object context) : base(null, null) { }

  /// <summary>Sets the svg document to draw.</summary>
  internal void SetMarkup(string svg)
  {
    markup = svg;
  }
}

/// <summary>
/// Loads images from files or web addresses.
/// </summary>
internal static class ImageFetcher
{
  /// <summary>Whether the source is a local file (quick to load).</summary>
  internal static bool IsLocal(string basePath, string source)
  {
    Uri uri;
    return !Uri.TryCreate(Resolve(basePath, source), UriKind.Absolute, out uri) || uri.IsFile;
  }

  /// <summary>Loads the image; on failure throws, or returns null when <paramref name="throwOnError"/> is false.</summary>
  internal static Image Load(string basePath, string source, bool throwOnError)
  {
    try
    {
      string path = Resolve(basePath, source);
      Uri uri;
      if (Uri.TryCreate(path, UriKind.Absolute, out uri) && !uri.IsFile)
      {
        using (var client = new WebClient())
          return new Image(client.DownloadData(uri));
      }
      return new Image(File.ReadAllBytes(uri != null ? uri.LocalPath : path));
    }
    catch (Exception) when (!throwOnError)
    {
      return null;
    }
  }

  // source as is when absolute, else relative to the base folder or address
  private static string Resolve(string basePath, string source)
  {
    Uri uri;
    if (string.IsNullOrEmpty(basePath) || Uri.TryCreate(source, UriKind.Absolute, out uri))
      return source;
    if (Uri.TryCreate(basePath, UriKind.Absolute, out uri) && !uri.IsFile)
      return new Uri(uri, source).AbsoluteUri;
    return Path.Combine(basePath, source);
  }
}
