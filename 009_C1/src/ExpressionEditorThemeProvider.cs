/*
 * Supplies the default look of the expression editor and exposes it as a typed theme. When the
 * base provider asks for an empty theme, CreateEmptyTheme returns a new ExpressionEditorTheme. Its
 * editor, error bar, tooltip, popup and popup item styles use system colours, and its syntax
 * styles give each token kind its own foreground. The Theme property reads the provider's current
 * theme and updates it in place.
 */
using C1.Win.ExpressionEditor.UI;
using C1.Win.Themes;
using System;
using System.Drawing;
using System.Windows.Forms;
using Thickness = C1.Framework.Thickness;

class ExpressionEditorThemeProvider : BaseThemeProvider
{
    #region ctors

    public ExpressionEditorThemeProvider(Control owner)
        : base(owner)
    { }

    #endregion

    #region properties

    /// <summary>
    /// Gets or sets the theme for the owner.
    /// </summary>
    public ExpressionEditorTheme Theme
    {
        get
        {
            // Throws if CurrentTheme is not an ExpressionEditorTheme; themes built by
            // CreateEmptyTheme always are.
            return (ExpressionEditorTheme)CurrentTheme;
        }

        set
        {
            if (value != null)
            {
                if (CurrentTheme != value)
                {
                    // Copies the given settings into the existing theme object, so references
                    // taken from the getter stay valid; the current instance is never copied onto
                    // itself.
                    CurrentTheme.Copy(value);
                }
            }
            else
            {
                // Null is forwarded to the base ApplyTheme instead of being stored.
                ApplyTheme(null);
            }
        }
    }

    #endregion

    #region overrides

    protected override C1.Win.Themes.BaseStyle CreateEmptyTheme()
    {
        ExpressionEditorTheme theme = new ExpressionEditorTheme(this);

        EditorStyle editor = theme.Editor;
        editor.Border = new Thickness(1);
        editor.BackColor = SystemColors.Window;
        editor.BorderColor = SystemColors.ActiveBorder;
        editor.Padding = new Thickness(2, 4);
        editor.Margins = Thickness.Empty;
        editor.ForeColor = SystemColors.WindowText;
        editor.Corners = CornersType.Square;

        ErrorBarStyle errorbar = theme.ErrorBar;
        // One of the four sides gets zero width here, unlike the uniform one-pixel borders of the
        // other styles.
        errorbar.Border = new Thickness(1, 0, 1, 1);
        errorbar.BackColor = SystemColors.Window;
        errorbar.BorderColor = SystemColors.ActiveBorder;
        errorbar.Padding = new Thickness(2, 4);
        errorbar.Margins = Thickness.Empty;
        errorbar.ForeColor = Color.Red;

        TooltipStyle tooltip = theme.Tooltip;
        tooltip.Border = new Thickness(1);
        tooltip.BackColor = SystemColors.Window;
        tooltip.BorderColor = SystemColors.ActiveBorder;
        tooltip.Padding = new Thickness(2, 4);
        tooltip.Margins = Thickness.Empty;
        tooltip.ForeColor = SystemColors.WindowText;

        PopupStyle popup = theme.Popup;
        popup.Border = new Thickness(1);
        popup.BackColor = SystemColors.Window;
        popup.BorderColor = SystemColors.ActiveBorder;
        popup.Padding = new Thickness(4, 2);

        PopupItemStyle popupItem = theme.PopupItem;
        popupItem.Border = new Thickness(0);
        popupItem.BackColor = SystemColors.Window;
        popupItem.BorderColor = Color.Transparent;
        popupItem.Padding = new Thickness(4, 2);
        popupItem.Margins = Thickness.Empty;
        popupItem.ForeColor = SystemColors.WindowText;
        // Hot and Selected give popup items hover and selection colours; Selected uses the system
        // highlight pair.
        popupItem.Hot.BackColor = SystemColors.ActiveCaption;
        popupItem.Hot.BorderColor = Color.Transparent;
        popupItem.Hot.ForeColor = SystemColors.WindowText;
        popupItem.Selected.BackColor = SystemColors.Highlight;
        popupItem.Selected.BorderColor = Color.Transparent;
        popupItem.Selected.ForeColor = SystemColors.HighlightText;

        SyntaxStyles syntaxStyles = theme.SyntaxStyles;
        // The underline is red, the same as the error bar text. The backgrounds and the operator
        // foreground are set to Color.Empty rather than to a real colour.
        syntaxStyles.Underline = Color.Red;
        syntaxStyles.Constant.ForeColor = Color.Gray;
        syntaxStyles.Constant.BackColor = Color.Empty;
        syntaxStyles.Field.ForeColor = Color.Purple;
        syntaxStyles.Field.BackColor = Color.Empty;
        syntaxStyles.Function.ForeColor = Color.Green;
        syntaxStyles.Function.BackColor = Color.Empty;
        syntaxStyles.Integer.ForeColor = Color.Blue;
        syntaxStyles.Integer.BackColor = Color.Empty;
        syntaxStyles.Operator.ForeColor = Color.Empty;
        syntaxStyles.Operator.BackColor = Color.Empty;
        syntaxStyles.String.ForeColor = Color.Red;
        syntaxStyles.String.BackColor = Color.Empty;

        return theme;
    }

    #endregion
}
