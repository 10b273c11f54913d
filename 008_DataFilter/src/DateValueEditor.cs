/*
 * Provides the four input controls a filter editor uses for values: a date picker, a three-state
 * check box, a numeric box and a single-line text box. Each one wraps a C1 input control and
 * implements IValueEditor. The constructors fix how the control edits, such as auto sizing, the
 * data type and treating empty input as null. ApplyStyle copies the fonts, spacing and per-state
 * colours of a FilterEditorTheme onto the control's own style objects, then invalidates the
 * control so the new look is painted. None of the editors appear in the designer toolbox.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.DataFilter;
using C1.Win.DataFilter.Styles;

#nullable enable

[ToolboxItem(false)]
internal class DateValueEditor : C1.Win.Calendar.C1DateEdit, IValueEditor
{
    public DateValueEditor()
        : base()
    {
        this.AutoSize = true;
        base.ErrorInfo.ErrorAction = C1.Win.Input.ErrorAction.Limit;
        // With EmptyAsNull an empty box is treated as having no value, and ApplyStyle recognises
        // this by comparing Value with DBNull.Value.
        base.EmptyAsNull = true;
        // Formats the value as a date, which matches the short date text measured in ApplyStyle
        // when the box is empty.
        this.FormatType = C1.Win.Input.FormatType.Date;
    }

    /// <summary>
    /// Copies the theme's editor settings onto the box, its drop-down calendar and its buttons. The
    /// font must be assigned before the width step, because the measurement reads
    /// Styles.Editor.Font.
    /// </summary>
    public void ApplyStyle(FilterEditorTheme style)
    {
        this.Styles.Editor.Border = style.Editor.Border;
        this.Styles.Editor.Padding = style.Editor.Padding;
        this.Styles.Editor.Margins = style.Editor.Margins;
        this.Styles.Editor.Font = style.Editor.Font;
        this.Styles.Calendar.Common.Font = style.Editor.Font;

        // Calculate new width of editor according to text and then set opt width
        string testString = this.Value != DBNull.Value ? this.Text : Convert.ToString(DateTime.Now.ToShortDateString(), System.Globalization.CultureInfo.CurrentCulture);
        // The drop-down and up-down buttons both take room beside the text, so their widths are
        // added.
        int btnWidth = this.ButtonsSettings.DropDownButton.Width + this.ButtonsSettings.UpDownButton.Width;
        // Example: text measuring 70 pixels plus two 16-pixel buttons gives 102, which ScaleToDPI
        // then adjusts for the control's device DPI.
        this.Width = C1.Win.Util.DpiHelper.ScaleToDPI(TextRenderer.MeasureText(testString, this.Styles.Editor.Font).Width + btnWidth, this.GetDeviceDpi());

        this.Styles.Editor.Default.BorderColor = style.Editor.BorderColor;
        this.Styles.Editor.Default.BackColor = style.Editor.BackColor;
        this.Styles.Editor.Default.ForeColor = style.Editor.ForeColor;

        this.Styles.Editor.Hot.BorderColor = style.Editor.Hot.BorderColor;
        this.Styles.Editor.Hot.BackColor = style.Editor.Hot.BackColor;
        this.Styles.Editor.Hot.ForeColor = style.Editor.Hot.ForeColor;

        // The theme's Selected colours serve as the focused state of the box.
        this.Styles.Editor.Focused.BorderColor = style.Editor.Selected.BorderColor;
        this.Styles.Editor.Focused.BackColor = style.Editor.Selected.BackColor;
        this.Styles.Editor.Focused.ForeColor = style.Editor.Selected.ForeColor;

        this.Styles.Editor.Disabled.BorderColor = style.Editor.Disabled.BorderColor;
        this.Styles.Editor.Disabled.BackColor = style.Editor.Disabled.BackColor;
        this.Styles.Editor.Disabled.ForeColor = style.Editor.Disabled.ForeColor;

        this.Styles.Editor.Button.Default.BorderColor = style.Editor.Arrow.BorderColor;
        this.Styles.Editor.Button.Default.BackColor = style.Editor.Arrow.BackColor;
        this.Styles.Editor.Button.Default.ForeColor = style.Editor.Arrow.ForeColor;

        this.Styles.Editor.Button.Hot.BorderColor = style.Editor.Arrow.Hot.BorderColor;
        this.Styles.Editor.Button.Hot.BackColor = style.Editor.Arrow.Hot.BackColor;
        this.Styles.Editor.Button.Hot.ForeColor = style.Editor.Arrow.Hot.ForeColor;

        this.Styles.Editor.Button.Pressed.BorderColor = style.Editor.Arrow.Pressed.BorderColor;
        this.Styles.Editor.Button.Pressed.BackColor = style.Editor.Arrow.Pressed.BackColor;
        this.Styles.Editor.Button.Pressed.ForeColor = style.Editor.Arrow.Pressed.ForeColor;

        // Hot-pressed buttons reuse the theme's Pressed arrow colours.
        this.Styles.Editor.Button.HotPressed.BorderColor = style.Editor.Arrow.Pressed.BorderColor;
        this.Styles.Editor.Button.HotPressed.BackColor = style.Editor.Arrow.Pressed.BackColor;
        this.Styles.Editor.Button.HotPressed.ForeColor = style.Editor.Arrow.Pressed.ForeColor;

        // Disabled buttons keep the normal arrow border and back colours but take the editor's
        // disabled fore colour.
        this.Styles.Editor.Button.Disabled.BorderColor = style.Editor.Arrow.BorderColor;
        this.Styles.Editor.Button.Disabled.BackColor = style.Editor.Arrow.BackColor;
        this.Styles.Editor.Button.Disabled.ForeColor = style.Editor.Disabled.ForeColor;

        // Forces a repaint so the new colours show at once.
        this.Invalidate();
    }
}

[ToolboxItem(false)]
internal class CheckBoxValueEditor : C1.Win.Input.C1CheckBox, IValueEditor
{
    public CheckBoxValueEditor()
        : base()
    {
        this.AutoSize = true;
        // ThreeState lets the box show Indeterminate as well as Checked and Unchecked.
        base.ThreeState = true;
    }

    /// <summary>
    /// Maps the theme's CheckBox section onto the control. Only the Normal style set receives glyph
    /// colours, and the hot-pressed glyph states reuse the Pressed colours.
    /// </summary>
    public void ApplyStyle(FilterEditorTheme style)
    {
        this.Styles.Margins = style.CheckBox.Margins;
        this.Styles.Padding = style.CheckBox.Padding;
        this.Styles.Normal.Border = style.CheckBox.Border;
        this.Styles.Normal.Text.Default.BackColor = style.CheckBox.BackColor;
        this.Styles.Normal.Text.Default.ForeColor = style.CheckBox.ForeColor;
        this.Styles.Font = style.CheckBox.Font;
        this.Styles.Normal.Glyph.Checked.Default.BackColor = style.CheckBox.Glyph.Checked.BackColor;
        this.Styles.Normal.Glyph.Checked.Default.ForeColor = style.CheckBox.Glyph.Checked.ForeColor;
        this.Styles.Normal.Glyph.Checked.Hot.BackColor = style.CheckBox.Glyph.Checked.Hot.BackColor;
        this.Styles.Normal.Glyph.Checked.Hot.ForeColor = style.CheckBox.Glyph.Checked.Hot.ForeColor;
        this.Styles.Normal.Glyph.Checked.Pressed.BackColor = style.CheckBox.Glyph.Checked.Pressed.BackColor;
        this.Styles.Normal.Glyph.Checked.Pressed.ForeColor = style.CheckBox.Glyph.Checked.Pressed.ForeColor;
        this.Styles.Normal.Glyph.Checked.HotPressed.BackColor = style.CheckBox.Glyph.Checked.Pressed.BackColor;
        this.Styles.Normal.Glyph.Checked.HotPressed.ForeColor = style.CheckBox.Glyph.Checked.Pressed.ForeColor;
        this.Styles.Normal.Glyph.Unchecked.Default.BackColor = style.CheckBox.Glyph.Unchecked.BackColor;
        this.Styles.Normal.Glyph.Unchecked.Default.ForeColor = style.CheckBox.Glyph.Unchecked.ForeColor;
        this.Styles.Normal.Glyph.Unchecked.Hot.BackColor = style.CheckBox.Glyph.Unchecked.Hot.BackColor;
        this.Styles.Normal.Glyph.Unchecked.Hot.ForeColor = style.CheckBox.Glyph.Unchecked.Hot.ForeColor;
        this.Styles.Normal.Glyph.Unchecked.Pressed.BackColor = style.CheckBox.Glyph.Unchecked.Pressed.BackColor;
        this.Styles.Normal.Glyph.Unchecked.Pressed.ForeColor = style.CheckBox.Glyph.Unchecked.Pressed.ForeColor;
        this.Styles.Normal.Glyph.Unchecked.HotPressed.BackColor = style.CheckBox.Glyph.Unchecked.Pressed.BackColor;
        this.Styles.Normal.Glyph.Unchecked.HotPressed.ForeColor = style.CheckBox.Glyph.Unchecked.Pressed.ForeColor;

        this.Invalidate();
    }

    /// <summary>
    /// The empty override keeps the base class's theme handling from running, so the look comes
    /// only from what ApplyStyle sets.
    /// </summary>
    public override void ThemeChanged(object newTheme)
    {
    }
}

[ToolboxItem(false)]
internal class NumericValueEditor : C1.Win.Input.C1NumericEdit, IValueEditor
{
    public NumericValueEditor(Type type)
        : base()
    {
        this.AutoSize = true;
        // DataType decides which numbers the box accepts and what type its value has.
        this.DataType = type;
        base.ErrorInfo.ErrorAction = C1.Win.Input.ErrorAction.Limit;
        base.EmptyAsNull = true;
    }

    /// <summary>
    /// Same colour mapping as the date editor, but on the control's flat Styles object and with no
    /// width step, since AutoSize governs the size.
    /// </summary>
    public void ApplyStyle(FilterEditorTheme style)
    {
        this.Styles.Border = style.Editor.Border;
        this.Styles.Padding = style.Editor.Padding;
        this.Styles.Margins = style.Editor.Margins;
        this.Styles.Font = style.Editor.Font;

        this.Styles.Default.BorderColor = style.Editor.BorderColor;
        this.Styles.Default.BackColor = style.Editor.BackColor;
        this.Styles.Default.ForeColor = style.Editor.ForeColor;

        this.Styles.Hot.BorderColor = style.Editor.Hot.BorderColor;
        this.Styles.Hot.BackColor = style.Editor.Hot.BackColor;
        this.Styles.Hot.ForeColor = style.Editor.Hot.ForeColor;

        this.Styles.Focused.BorderColor = style.Editor.Selected.BorderColor;
        this.Styles.Focused.BackColor = style.Editor.Selected.BackColor;
        this.Styles.Focused.ForeColor = style.Editor.Selected.ForeColor;

        this.Styles.Disabled.BorderColor = style.Editor.Disabled.BorderColor;
        this.Styles.Disabled.BackColor = style.Editor.Disabled.BackColor;
        this.Styles.Disabled.ForeColor = style.Editor.Disabled.ForeColor;

        this.Styles.Button.Default.BorderColor = style.Editor.Arrow.BorderColor;
        this.Styles.Button.Default.BackColor = style.Editor.Arrow.BackColor;
        this.Styles.Button.Default.ForeColor = style.Editor.Arrow.ForeColor;

        this.Styles.Button.Hot.BorderColor = style.Editor.Arrow.Hot.BorderColor;
        this.Styles.Button.Hot.BackColor = style.Editor.Arrow.Hot.BackColor;
        this.Styles.Button.Hot.ForeColor = style.Editor.Arrow.Hot.ForeColor;

        this.Styles.Button.Pressed.BorderColor = style.Editor.Arrow.Pressed.BorderColor;
        this.Styles.Button.Pressed.BackColor = style.Editor.Arrow.Pressed.BackColor;
        this.Styles.Button.Pressed.ForeColor = style.Editor.Arrow.Pressed.ForeColor;

        this.Styles.Button.HotPressed.BorderColor = style.Editor.Arrow.Pressed.BorderColor;
        this.Styles.Button.HotPressed.BackColor = style.Editor.Arrow.Pressed.BackColor;
        this.Styles.Button.HotPressed.ForeColor = style.Editor.Arrow.Pressed.ForeColor;

        this.Styles.Button.Disabled.BorderColor = style.Editor.Arrow.BorderColor;
        this.Styles.Button.Disabled.BackColor = style.Editor.Arrow.BackColor;
        this.Styles.Button.Disabled.ForeColor = style.Editor.Disabled.ForeColor;

        this.Invalidate();
    }

    /// <summary>
    /// As in the check box, outside theme changes are ignored.
    /// </summary>
    public override void ThemeChanged(object newTheme)
    {
    }
}

[ToolboxItem(false)]
internal class TextValueEditor : C1.Win.Input.C1TextBox, IValueEditor
{
    public TextValueEditor(Type type)
        : base()
    {
        this.AutoSize = true;
        // Keeps the editor to one line of input.
        base.Multiline = false;
        this.DataType = type;
        base.ErrorInfo.ErrorAction = C1.Win.Input.ErrorAction.Limit;
        base.EmptyAsNull = true;
    }

    /// <summary>
    /// Sets fonts, spacing and state colours only; this editor has no button styles to map.
    /// </summary>
    public void ApplyStyle(FilterEditorTheme style)
    {
        this.Styles.Border = style.Editor.Border;
        this.Styles.Padding = style.Editor.Padding;
        this.Styles.Margins = style.Editor.Margins;
        this.Styles.Font = style.Editor.Font;

        this.Styles.Default.BorderColor = style.Editor.BorderColor;
        this.Styles.Default.BackColor = style.Editor.BackColor;
        this.Styles.Default.ForeColor = style.Editor.ForeColor;

        this.Styles.Hot.BorderColor = style.Editor.Hot.BorderColor;
        this.Styles.Hot.BackColor = style.Editor.Hot.BackColor;
        this.Styles.Hot.ForeColor = style.Editor.Hot.ForeColor;

        this.Styles.Focused.BorderColor = style.Editor.Selected.BorderColor;
        this.Styles.Focused.BackColor = style.Editor.Selected.BackColor;
        this.Styles.Focused.ForeColor = style.Editor.Selected.ForeColor;

        this.Styles.Disabled.BorderColor = style.Editor.Disabled.BorderColor;
        this.Styles.Disabled.BackColor = style.Editor.Disabled.BackColor;
        this.Styles.Disabled.ForeColor = style.Editor.Disabled.ForeColor;

        this.Invalidate();
    }

    /// <summary>
    /// As in the other editors, outside theme changes are ignored.
    /// </summary>
    public override void ThemeChanged(object newTheme)
    {
    }
}
