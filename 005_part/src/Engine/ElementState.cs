using System;
using System.Collections.Generic;
using System.Drawing;

/// <summary>
/// The parsing state the elements share while they build the node tree: the current token of an
/// <see cref="HtmlTokenizer"/>, the elements open around it, and the styles its attributes give.
/// </summary>
internal class ElementState
{
  // HTML font sizes 1 to 7, in points
  private static readonly float[] fontSizes = { 7.5f, 10f, 12f, 13.5f, 18f, 24f, 36f };

  private readonly HtmlTokenizer tokenizer;

  // elements being rendered, outermost first
  private readonly List<string> scopes = new List<string>();

  /// <summary>
  /// Starts parsing <paramref name="html"/>; the first token is current.
  /// </summary>
  /// <param name="html">Markup to parse.</param>
  /// <param name="context">Object the nodes are made for (the drawing that shows them).</param>
  internal ElementState(string html, object context = null)
  {
    tokenizer = new HtmlTokenizer(html);
    Context = context;
    tokenizer.ReadNextToken();
  }

  #region Current token

  /// <summary>Object the nodes are made for.</summary>
  internal object Context { get; }

  /// <summary>Current tag name: "" for text, "/name" for an end tag, "!--" for a comment.</summary>
  internal string TagName => tokenizer.TagName;

  /// <summary>Attributes of the current tag.</summary>
  internal Dictionary<string, object> Attributes => tokenizer.Attributes;

  /// <summary>The current token is the start tag of an inline element.</summary>
  internal bool IsInlineStart => Array.IndexOf(HtmlElement.InlineTags, TagName) >= 0;

  /// <summary>The current token is the start tag of any other element (block, table part ...).</summary>
  internal bool IsBlockStart => TagName.Length > 0 && char.IsLetter(TagName[0]) && TagName != "br" && TagName != "hr" && !IsInlineStart;

  /// <summary>The current token is the end tag of an inline element.</summary>
  internal bool IsInlineEnd => IsEndTag && Array.IndexOf(HtmlElement.InlineTags, TagName.Substring(1)) >= 0;

  /// <summary>The current token is an end tag.</summary>
  internal bool IsEndTag => TagName.StartsWith("/");

  /// <summary>Reads the next token.</summary>
  internal void ReadNext()
  {
    tokenizer.ReadNextToken();
  }

  internal bool IsAtEnd()
  {
    return tokenizer.IsAtEnd();
  }

  internal bool SkipWhitespace()
  {
    return tokenizer.SkipWhitespace();
  }

  internal string GetText(bool preformatted)
  {
    return tokenizer.GetText(preformatted);
  }

  internal string ReadInnerHtml(bool raw)
  {
    return tokenizer.ReadInnerHtml(raw);
  }

  /// <summary>Value of an attribute of the current tag; null when absent or given without value.</summary>
  internal string GetAttribute(string name)
  {
    object value;
    return Attributes.TryGetValue(name, out value) ? value as string : null;
  }

  #endregion

  #region Open elements

  /// <summary>Marks an element as being rendered.</summary>
  internal void OpenElement(string tag)
  {
    scopes.Add(tag);
  }

  /// <summary>Ends the rendering of the innermost open element of that name and of all inside it.</summary>
  internal void CloseElement(string tag)
  {
    int index = scopes.LastIndexOf(tag);
    if (index >= 0)
      scopes.RemoveRange(index, scopes.Count - index);
  }

  /// <summary>Whether an element of that name is being rendered.</summary>
  internal bool IsOpen(string tag)
  {
    return scopes.Contains(tag);
  }

  #endregion

  #region Styles

  /// <summary>
  /// Returns a copy of <paramref name="style"/> (a default style when null) with those of the
  /// listed attributes applied that the current tag has: align, bgcolor, border, bordercolor,
  /// width, height, hspace and vspace (others, such as dir, are not modelled).
  /// </summary>
  internal StyleSettings ApplyAttributes(StyleSettings style, Element owner, string[] attributes)
  {
    style = style != null ? style.Copy(owner, false) : StyleFactory.CreateDefault(owner);
    foreach (string name in attributes)
    {
      string value = GetAttribute(name);
      if (value == null)
        continue;
      float length = StyleFactory.ParseLength(value);
      switch (name)
      {
        case "align":
          switch (value.ToLowerInvariant())
          {
            case "left":
              style.HorizontalAlignment = HorizontalAlignment.Left;
              break;
            case "center":
              style.HorizontalAlignment = HorizontalAlignment.Center;
              break;
            case "right":
              style.HorizontalAlignment = HorizontalAlignment.Right;
              break;
          }
          break;
        case "bgcolor":
          style.BackColor = ParseColor(value);
          style.HasBackColor = true;
          break;
        case "border":
          style.Border = new Thickness(Math.Max(0f, length));
          break;
        case "bordercolor":
          style.BorderColor = ParseColor(value);
          break;
        case "width":
          style.Width = length;
          break;
        case "height":
          style.Height = length;
          break;
        case "hspace":
          style.Margins = new Thickness(length, style.Margins.Top, length, style.Margins.Bottom);
          break;
        case "vspace":
          style.Margins = new Thickness(style.Margins.Left, length, style.Margins.Right, length);
          break;
      }
    }
    return style;
  }

  /// <summary>Applies the current tag's own formatting and its style attribute.</summary>
  internal StyleSettings ApplyFormatting(StyleSettings style, Element owner)
  {
    return StyleFactory.WithFormatting(style, owner, Formatting(TagName));
  }

  /// <summary>Applies the formatting of the named tag and the current style attribute.</summary>
  internal StyleSettings ApplyFormatting(StyleSettings style, Element owner, string tag)
  {
    return StyleFactory.WithFormatting(style, owner, Formatting(tag));
  }

  /// <summary>Like <see cref="ApplyFormatting(StyleSettings, Element, string)"/>, also handing back the formatting applied.</summary>
  internal StyleSettings ApplyFormatting(StyleSettings style, Element owner, string tag, out Dictionary<StyleFactory.FormattingKey, object> formatting)
  {
    formatting = Formatting(tag);
    return StyleFactory.WithFormatting(style, owner, formatting);
  }

  /// <summary>One formatting value of the named tag with the current style attribute, or null.</summary>
  internal object GetFormatting(string tag, StyleFactory.FormattingKey key)
  {
    object value;
    return Formatting(tag).TryGetValue(key, out value) ? value : null;
  }

  /// <summary>
  /// Applies the font attributes of the current tag: size 1 to 7, or +n/-n steps from the
  /// style's size.
  /// </summary>
  internal StyleSettings ApplyFontAttributes(StyleSettings style, Element owner)
  {
    style = style != null ? style.Copy(owner, false) : StyleFactory.CreateDefault(owner);
    string size = GetAttribute("size");
    int steps;
    if (size != null && int.TryParse(size.Trim(), out steps))
    {
      int step;
      if (size.Trim()[0] == '+' || size.Trim()[0] == '-')
      {
        // start from the step nearest the current size
        int current = 0;
        for (int index = 1; index < fontSizes.Length; index++)
        {
          if (Math.Abs(fontSizes[index] - style.FontSize) < Math.Abs(fontSizes[current] - style.FontSize))
            current = index;
        }
        step = current + steps;
      }
      else
      {
        step = steps - 1;
      }
      style.FontSize = fontSizes[Math.Max(0, Math.Min(fontSizes.Length - 1, step))];
    }
    return style;
  }

  // formatting a tag gives by itself (b, strong and th are bold), then what the current style
  // attribute says (font-weight, border-collapse)
  private Dictionary<StyleFactory.FormattingKey, object> Formatting(string tag)
  {
    var formatting = new Dictionary<StyleFactory.FormattingKey, object>();
    if (tag == "b" || tag == "strong" || tag == "th")
      formatting[StyleFactory.FormattingKey.Bold] = true;
    string css = GetAttribute("style");
    if (css == null)
      return formatting;
    foreach (string declaration in css.Split(';'))
    {
      string[] pair = declaration.Split(new[] { ':' }, 2);
      if (pair.Length < 2)
        continue;
      string value = pair[1].Trim().ToLowerInvariant();
      switch (pair[0].Trim().ToLowerInvariant())
      {
        case "font-weight":
          formatting[StyleFactory.FormattingKey.Bold] = value == "bold" || value == "bolder" || StyleFactory.ParseLength(value) >= 600;
          break;
        case "border-collapse":
          formatting[StyleFactory.FormattingKey.BorderModel] = value == "collapse" ? LayoutMode.Collapse : value == "inherit" ? LayoutMode.Inherit : LayoutMode.Separate;
          break;
      }
    }
    return formatting;
  }

  private static Color ParseColor(string value)
  {
    try
    {
      return ColorTranslator.FromHtml(value);
    }
    catch (Exception)
    {
      // not a colour name or #rrggbb: no colour
      return Color.Empty;
    }
  }

  #endregion
}
