/*
 * Text element whose look is rebuilt from the tag-editor theme by ApplyStyle, which both
 * constructors call after storing the provider. The theme's Common style is copied, then borders
 * and padding are cleared and a 3-unit margin is set for the normal, hot and disabled states
 * alike.
 */
using System.Drawing;
using C1.Framework;
using C1.Win.Input.Theme.MultiSelect;

internal class PlaceholderElement : TextElement
{
  private TagEditorThemeProvider _themeProvider;
  public PlaceholderElement(TagEditorThemeProvider themeProvider)
  {
    _themeProvider = themeProvider;
    ApplyStyle();
  }

  public PlaceholderElement(string text, TagEditorThemeProvider themeProvider) : base(text)
  {
    _themeProvider = themeProvider;
    base.Text = text;

    ApplyStyle();
  }

  public new void ApplyStyle()
  {
    // A fresh Style replaces the old one, so any style edits made to this instance earlier are
    // lost.
    Style = CreateTagStyle();
    Style.Font = Style.Font;
    Style.ForeColor = Style.ForeColor;
    SetDirty(true);
  }

  private TagEditorStyles TagStyles
  {
    get { return _themeProvider.CurrentStyle as TagEditorStyles; }
  }

  private Style CreateTagStyle()
  {
    var style = new Style();
    TagStyles.Common.ApplyToStyle(style);
    style.Border = Thickness.Empty;
    style.Padding = Thickness.Empty;
    style.Margins = new Thickness(3);

    //hot
    style.Hot.Border = Thickness.Empty;
    style.Hot.Padding = Thickness.Empty;
    style.Hot.Margins = new Thickness(3);

    //disabled
    style.Disabled.Border = Thickness.Empty;
    style.Disabled.Padding = Thickness.Empty;
    style.Disabled.Margins = new Thickness(3);
    return style;
  }
}
