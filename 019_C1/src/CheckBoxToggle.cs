/*
 * Icon button used as a check box. Its icon is visible only while the button is pressed, and its
 * size is the icon size plus the style spacing, recomputed whenever styles change.
 */
using System;
using C1.Framework;
using C1.Win.RulesManager.Styles;

internal class CheckBoxToggle : 
    IconButtonElement
{
    public CheckBoxToggle():base(IconExtensions.ToSquarePathIcon(IconCatalog.Instance.HelpCaption, 14), EditorMode.Editable)
    {
        SetSize();
        SetChecked(false);
    }

    public void SetChecked(Boolean v)
    {
        IsPressed = v;
        IconElement.Visible = v;
    }

    protected override void OnClick()
    {
        base.OnClick();
        // After base click handling, the icon is brought back in line with the pressed state.
        IconElement.Visible = IsPressed;
    }

    public override void ApplyStyles(RulesManagerStyles styles)
    {
        base.ApplyStyles(styles);
        // Styles can change the spacing, so the size is recomputed after they are applied.
        SetSize();
    }

    protected override C1.Win.Themes.BaseC1FrameworkStyle CreateThemeStyle(RulesManagerStyles s)
    {
        return s == null ? null : s.Buttons.CheckBox;
    }

    private void SetSize()
    {
        // Guarded because the base constructor may leave IconElement unset.
        if(IconElement != null)
            Size = DrawingHelpers.AddStyleSpacing(IconElement.Size, Style);
    }
}
