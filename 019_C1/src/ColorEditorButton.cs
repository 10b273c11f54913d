/*
 * Image button with a DPI-scaled 20-unit text-color icon whose editor is an RgbColorEditor shown
 * in a FlippedPopup, so its color is typed as R, G, B or hex values rather than picked from a
 * palette.
 */
using C1.Framework;
using System.Drawing;
using C1.Win.RulesManager.Styles;
using C1.Win.Themes;

internal class ColorEditorButton : BoundButton<Color>
{
    private IconElement _icon;

    public ColorEditorButton()
        : base(null)
    {
        this._icon = IconElement.CreateElement(IconExtensions.ToSquarePathIcon(IconCatalog.Instance.TextColorCaption, 20));
        this._icon.Size = DrawingHelpers.DpiScaling.ScaleSize(this._icon.Size);
        base.Children.Add(this._icon);
    }

    protected override IValueEditor<Color> CreateValueElement()
    {
        return new RgbColorEditor();
    }

    protected override ElementBehavior CreateEditor()
    {
        return new FlippedPopup(this, (Element)base.ValueElement);
    }

    protected override BaseC1FrameworkStyle CreateThemeStyle(RulesManagerStyles s)
    {
        return s?.Buttons.ImageButton;
    }
}
