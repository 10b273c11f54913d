/*
 * A read-only icon button for picking expressions, themed with the text-box button style rather
 * than the image-button style.
 */
using C1.Framework;
using C1.Win.Themes;
using C1.Win.RulesManager.Styles;

internal class ExpressionPickerButton : IconButtonElement
{
    public ExpressionPickerButton(C1Icon c1icon) : base(c1icon, EditorMode.ReadOnly)
    {
    }
    protected override BaseC1FrameworkStyle CreateThemeStyle(RulesManagerStyles styles)
    {
        return styles?.TextBoxes.Button;
    }
}
