/*
 * Text element styled from the current tag-editor theme: the constructor calls Init, which keeps
 * any existing Style, copies the theme's Tag style onto it and flags the element dirty.
 */
using C1.Framework;
using C1.Win.Input.Theme.MultiSelect;

internal class CountHeaderElement : TextElement
{
  private TagEditorThemeProvider _themeProvider;

  public CountHeaderElement(string text, TagEditorThemeProvider themeProvider)
    : base(text)
  {
    _themeProvider = themeProvider;
    Init();
  }

  private TagEditorStyles TagStyles
  {
    get { return _themeProvider.CurrentStyle as TagEditorStyles; }
  }

  internal void Init()
  {
    if (Style == null)
    {
      Style = new Style();
    }

    TagStyles.Tag.ApplyToStyle(Style);
    this.SetDirty(true);
  }
}
