using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;

/// <summary>
/// The style of one node: box (borders, padding, margins, size, background), alignment and font.
/// </summary>
internal class StyleSettings
{
  internal bool RaisedBorder;              // border drawn raised (3-D), as HTML tables draw theirs
  internal Color BackColor;                // background colour, when HasBackColor is set
  internal Color BorderColor;              // border colour
  internal Thickness Padding;              // padding
  internal Thickness Border;               // border widths
  internal Thickness Margins;              // margins
  internal bool HasBackColor;              // has a background colour
  internal bool Wrap = true;               // text wraps
  internal float Width;                    // width, 0 when not set
  internal float Height;                   // height, 0 when not set
  internal HorizontalAlignment HorizontalAlignment;
  internal VerticalAlignment VerticalAlignment;
  internal ImageScaling ImageScaling;
  internal float FontSize = 12f;    // points
  internal bool Bold;

  /// <summary>A default style; styles here don't depend on their owner or source object.</summary>
  internal StyleSettings(object owner, object source) { }

  /// <summary>
  /// Returns a copy for the given owner. With <paramref name="inherit"/> only what a child inherits
  /// (font, wrapping, horizontal alignment) is kept; the box settings start anew.
  /// </summary>
  internal StyleSettings Copy(object owner, bool inherit)
  {
    var style = (StyleSettings)MemberwiseClone();
    if (inherit)
    {
      var box = new StyleSettings(owner, null);
      style.RaisedBorder = box.RaisedBorder;
      style.BackColor = box.BackColor;
      style.BorderColor = box.BorderColor;
      style.Padding = box.Padding;
      style.Border = box.Border;
      style.Margins = box.Margins;
      style.HasBackColor = box.HasBackColor;
      style.Width = box.Width;
      style.Height = box.Height;
      style.VerticalAlignment = box.VerticalAlignment;
      style.ImageScaling = box.ImageScaling;
    }
    return style;
  }
}

/// <summary>
/// Makes styles: defaults, and styles with formatting (keyed by <see cref="FormattingKey"/>) applied.
/// </summary>
internal static class StyleFactory
{
  /// <summary>Formatting keys.</summary>
  internal enum FormattingKey
  {
    Bold,         // bool
    BorderModel   // table border model (LayoutMode)
  }

  private static readonly Regex number = new Regex(@"^\s*[-+]?(\d+\.?\d*|\.\d+)", RegexOptions.Compiled);

  /// <summary>The default style for an element.</summary>
  internal static StyleSettings CreateDefault(Element owner)
  {
    return new StyleSettings(owner, null);
  }

  /// <summary>
  /// A copy of <paramref name="baseStyle"/> (or a default style when it is no style) with the
  /// formatting applied.
  /// </summary>
  internal static StyleSettings WithFormatting(object baseStyle, Element owner, Dictionary<FormattingKey, object> formatting)
  {
    var style = baseStyle is StyleSettings settings ? settings.Copy(owner, false) : CreateDefault(owner);
    if (formatting != null && formatting.TryGetValue(FormattingKey.Bold, out var bold))
      style.Bold = (bool)bold;
    return style;
  }

  /// <summary>
  /// Reads a length such as "2", "1.5" or "10px" (the unit is not converted); 0 when there is no
  /// number.
  /// </summary>
  internal static float ParseLength(string text)
  {
    var match = number.Match(text ?? string.Empty);
    return match.Success ? float.Parse(match.Value, CultureInfo.InvariantCulture) : 0f;
  }
}
