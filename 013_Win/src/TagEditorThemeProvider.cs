/*
 * Supplies the default theme for the tag editor control. CreateEmptyTheme builds a TagEditorStyles
 * tree and fills its control, tag and remove-button styles and their hot, pressed and disabled
 * states with system-color defaults. A final Windows 11 branch then overrides a few of those
 * values. Because that branch runs last, its assignments replace the earlier defaults.
 */
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Util.Win;
using C1.Win.Input.Theme.MultiSelect;
using C1.Win.Themes;

internal class TagEditorThemeProvider : StyledThemeProvider
{
    public TagEditorThemeProvider(Control c) : base(c)
    {
    }

    /// <summary>
    /// Called through the StyledThemeProvider base to obtain the starting theme. A new styles tree
    /// is built on each call.
    /// </summary>
    protected override BaseStyle CreateEmptyTheme()
    {
        // Passing this ties the new styles tree to this provider. The TagEditorStyles constructor
        // also creates the Common, Tag and RemoveButton objects that are filled below.
        TagEditorStyles tagEditorStyles = new TagEditorStyles(this);

        tagEditorStyles.Common.BackColor = System.Drawing.SystemColors.Window;
        tagEditorStyles.Common.Border = 1;
        tagEditorStyles.Common.BorderColor = System.Drawing.SystemColors.ActiveBorder;
        tagEditorStyles.Common.ForeColor = System.Drawing.SystemColors.ControlText;
        tagEditorStyles.Common.Margins = C1.Framework.Thickness.Empty;
        // Thickness(1) is a single value, one unit, for the control's padding.
        tagEditorStyles.Common.Padding = new C1.Framework.Thickness(1);

        tagEditorStyles.Common.Hot.BackColor = System.Drawing.SystemColors.Window;
        tagEditorStyles.Common.Hot.Border = 1;
        tagEditorStyles.Common.Hot.BorderColor = System.Drawing.SystemColors.ActiveBorder;
        tagEditorStyles.Common.Hot.ForeColor = System.Drawing.SystemColors.ControlText;

        tagEditorStyles.Common.Disabled.BackColor = System.Drawing.SystemColors.Control;
        tagEditorStyles.Common.Disabled.Border = 1;
        tagEditorStyles.Common.Disabled.BorderColor = System.Drawing.SystemColors.ActiveBorder;
        // The disabled look switches to the control background and inactive caption text, while
        // the border stays as in the normal state.
        tagEditorStyles.Common.Disabled.ForeColor = System.Drawing.SystemColors.InactiveCaptionText;

        tagEditorStyles.Tag.BackColor = System.Drawing.SystemColors.Window;
        tagEditorStyles.Tag.Border = 1;
        tagEditorStyles.Tag.BorderColor = System.Drawing.SystemColors.ActiveBorder;
        tagEditorStyles.Tag.ForeColor = System.Drawing.SystemColors.ControlText;
        // Tag corners start at 0 here. The Windows 11 branch below changes them to 1.
        tagEditorStyles.Tag.Corners = 0;
        tagEditorStyles.Tag.Margins = new C1.Framework.Thickness(1, 1, 2, 2);
        tagEditorStyles.Tag.Padding = new C1.Framework.Thickness(4, 1, 2, 1);

        tagEditorStyles.Tag.Hot.BackColor = System.Drawing.SystemColors.Window;
        tagEditorStyles.Tag.Hot.Border = 1;
        tagEditorStyles.Tag.Hot.BorderColor = System.Drawing.SystemColors.ActiveBorder;
        tagEditorStyles.Tag.Hot.ForeColor = System.Drawing.SystemColors.ControlText;

        tagEditorStyles.Tag.Pressed.BackColor = System.Drawing.SystemColors.Window;
        tagEditorStyles.Tag.Pressed.Border = 1;
        tagEditorStyles.Tag.Pressed.BorderColor = System.Drawing.SystemColors.ActiveBorder;
        tagEditorStyles.Tag.Pressed.ForeColor = System.Drawing.SystemColors.ControlText;

        tagEditorStyles.Tag.Disabled.BackColor = System.Drawing.SystemColors.Control;
        tagEditorStyles.Tag.Disabled.Border = 1;
        // The disabled tag uses InactiveBorder for its border, unlike the control's disabled
        // style, which keeps ActiveBorder.
        tagEditorStyles.Tag.Disabled.BorderColor = System.Drawing.SystemColors.InactiveBorder;
        tagEditorStyles.Tag.Disabled.ForeColor = System.Drawing.SystemColors.InactiveCaptionText;

        // The remove button has a transparent background and an empty border, so the tag behind it
        // shows through.
        tagEditorStyles.RemoveButton.BackColor = Color.Transparent;
        tagEditorStyles.RemoveButton.Border = Thickness.Empty;
        tagEditorStyles.RemoveButton.BorderColor = System.Drawing.SystemColors.ActiveBorder;
        tagEditorStyles.RemoveButton.ForeColor = System.Drawing.SystemColors.ControlText;
        tagEditorStyles.RemoveButton.Margins = new C1.Framework.Thickness(3, 1, 1, 1);
        tagEditorStyles.RemoveButton.Padding = C1.Framework.Thickness.Empty;
        tagEditorStyles.RemoveButton.Corners = 0;
        // With no image set, the button's back image stays empty until a theme or caller supplies
        // one.
        tagEditorStyles.RemoveButton.Image = null;

        tagEditorStyles.RemoveButton.Hot.BackColor = Color.Transparent;
        tagEditorStyles.RemoveButton.Hot.Border = Thickness.Empty;
        tagEditorStyles.RemoveButton.Hot.BorderColor = System.Drawing.SystemColors.ActiveBorder;
        tagEditorStyles.RemoveButton.Hot.ForeColor = System.Drawing.SystemColors.ControlText;

        tagEditorStyles.RemoveButton.Disabled.BackColor = Color.Transparent;
        tagEditorStyles.RemoveButton.Disabled.Border = Thickness.Empty;
        tagEditorStyles.RemoveButton.Disabled.BorderColor = System.Drawing.SystemColors.InactiveBorder;
        tagEditorStyles.RemoveButton.Disabled.ForeColor = System.Drawing.SystemColors.InactiveCaptionText;

        // Runs after every default above, so its assignments override them only on Windows 11.
        if (Win32.IsWin11())
        {
            tagEditorStyles.Common.Corners = new C1.Framework.Corners(1);
            // The chained assignment gives the normal and hot states the same lightened frame
            // color. The disabled state uses a different lightening factor.
            tagEditorStyles.Common.Hot.BorderColor = tagEditorStyles.Common.BorderColor = ControlPaint.Light(SystemColors.WindowFrame, .5f);
            tagEditorStyles.Common.Disabled.BorderColor = ControlPaint.Light(SystemColors.WindowFrame, 1.35f);

            tagEditorStyles.Tag.Corners = 1;
            // Copies the control's disabled background, set earlier to SystemColors.Control. This
            // line must come after that assignment.
            tagEditorStyles.RemoveButton.Disabled.BackColor = tagEditorStyles.Common.Disabled.BackColor;
        }
        // The caller receives the fully populated tree. Nothing is cached on the provider.
        return tagEditorStyles;
    }
}
