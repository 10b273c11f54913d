/*
 * A non-interactive line between list entries, drawn as a bottom border in the theme's line colour
 * and DPI-scaled line thickness.
 */
using C1.Framework;
using C1.Win.RulesManager.Styles;

internal class ListSeparator<T> : Element, IStyledControl
{
    public ListSeparator()
    {
        this.Style = new Style();
    }

    public void ApplyStyles(RulesManagerStyles styles)
    {
        this.Style.Border = new Thickness(0, 0, 0, DrawingHelpers.DpiScaling.ScaleInt(styles.DropDowns.List.Line));
        this.Style.BorderColor = styles.DropDowns.List.LineColor;

        var dropDownMargin = styles.DropDowns.List.Items.Margins;
        var dropDownPadding = styles.DropDowns.List.Items.Padding;
        // Each side's margin repeats an item's margin plus padding, scaled for DPI, so the line
        // aligns with item content. The height is border plus margins: a line of 1 with top and
        // bottom margins of 4 gives 9.
        this.Style.Margins = DrawingHelpers.DpiScaling.CreateScaledThickness(dropDownMargin.Left + dropDownPadding.Left,
                                         dropDownMargin.Top + dropDownPadding.Top,
                                         dropDownMargin.Right + dropDownPadding.Right,
                                         dropDownMargin.Bottom + dropDownPadding.Bottom);
        this.Height = this.Style.Border.Height + this.Style.Margins.Height;

        base.SetDirty(true);
    }

    Style IStyledControl.Style
    {
        get { return base.Style; }
    }

    bool IStyledControl.Enabled
    {
        get { return base.Enabled; }
        set { base.Enabled = value; }
    }

    bool IStyledControl.Visible
    {
        get { return base.Visible; }
        set { base.Visible = value; }
    }
}
