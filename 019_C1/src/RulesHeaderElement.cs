/*
 * A title element for the rules list header, themed with the theme's header string style. After
 * the theme is applied, ApplyStyles removes one DPI-scaled pixel from the left, right and top
 * borders on each side whose margin is zero. For example, a left border of 1 with no left margin
 * becomes 0 at unscaled DPI.
 */
using C1.Framework;
using C1.Win.RulesManager.Localization;
using C1.Win.RulesManager.Styles;
using C1.Win.Themes;

internal class RulesHeaderElement : TitleElement
{
    private const int BorderReduction = 1;

    public RulesHeaderElement() : base(Strings.Rules, 1)
    {
    }

    public override void ApplyStyles(RulesManagerStyles theme)
    {
        base.ApplyStyles(theme);

        if (this.Style != null)
        {
            var borderReduce = DrawingHelpers.DpiScaling.ScaleInt(BorderReduction);
            var left = this.Style.Margins.Left > 0 ? this.Style.Border.Left : this.Style.Border.Left - borderReduce;
            var right = this.Style.Margins.Right > 0 ? this.Style.Border.Right : this.Style.Border.Right - borderReduce;
            var top = this.Style.Margins.Top > 0 ? this.Style.Border.Top : this.Style.Border.Top - borderReduce;
            // The bottom border is kept as the theme sets it, whatever the bottom margin is.
            var bottom = this.Style.Border.Bottom;
            this.Style.Border = new Thickness(left, top, right, bottom);
        }
    }
    
    protected override BaseC1FrameworkStyle CreateThemeStyle(RulesManagerStyles styles)
    {
        return styles?.Strings.Header;
    }
}
