/*
 * A title element for label text, themed with the theme's label string style.
 */
using C1.Framework;
using C1.Win.RulesManager.Styles;
using C1.Win.Themes;

internal class LabelElement : TitleElement
{
    public LabelElement(string text) : base(text, -1)
    {
    }

    protected override BaseC1FrameworkStyle CreateThemeStyle(RulesManagerStyles styles)
    {
        return styles?.Strings.Labels;
    }
}
