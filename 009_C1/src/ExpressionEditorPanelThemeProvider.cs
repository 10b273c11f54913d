/*
 * Supplies the default look of the expression editor panel and exposes it as a typed theme. When
 * the base provider asks, CreateEmptyTheme builds a new ExpressionEditorPanelTheme and fills its
 * image button, button panel, description and operand styles mostly from system colours. The
 * operand items get expand and collapse images from an image cache that the provider owns. The
 * PanelTheme property reads the current theme and updates it in place, and Dispose releases the
 * cache.
 */
using C1.Win.ExpressionEditor.UI;
using C1.Win.Themes;
using System.Drawing;
using System.Windows.Forms;
using Alignment = C1.Framework.Alignment;
using Thickness = C1.Framework.Thickness;

class ExpressionEditorPanelThemeProvider : BaseThemeProvider
{
    #region Resources

    /// <summary>
    /// Holds the expand and collapse images loaded in CreateEmptyTheme; it is created with the
    /// provider and disposed only in Dispose(true).
    /// </summary>
    private readonly ImageCache _resources = new ImageCache();

    #endregion

    #region ctors

    public ExpressionEditorPanelThemeProvider(Control owner)
        : base(owner)
    { }

    #endregion

    #region properties

    /// <summary>
    /// Gets or sets the theme for the owner.
    /// </summary>
    public ExpressionEditorPanelTheme PanelTheme
    {
        get
        {
            // The cast throws if CurrentTheme is not an ExpressionEditorPanelTheme; themes built
            // by CreateEmptyTheme below always are.
            return (ExpressionEditorPanelTheme)CurrentTheme;
        }

        set
        {
            if (value != null)
            {
                if (CurrentTheme != value)
                {
                    // Settings are copied into the existing theme object instead of replacing the
                    // reference, so the getter keeps returning the same instance. Assigning the
                    // current theme to itself skips the copy.
                    CurrentTheme.Copy(value);
                }
            }
            else
            {
                // Null does not clear CurrentTheme here; it is passed to the base ApplyTheme
                // instead.
                ApplyTheme(null);
            }
        }
    }

    #endregion

    #region overrides

    protected override C1.Win.Themes.BaseStyle CreateEmptyTheme()
    {
        // The theme is built around this provider. Each sub-style below is fetched from it and
        // edited in place, so the returned object holds every value set here.
        ExpressionEditorPanelTheme theme = new ExpressionEditorPanelTheme(this);
        ImageButtonStyle imageButton = theme.ImageButton;
        
        imageButton.Border = 1;
        imageButton.BackColor = SystemColors.Control;
        imageButton.BorderColor = SystemColors.ActiveBorder;
        imageButton.Padding = new Thickness(2);
        imageButton.Margins = Thickness.Empty;
        imageButton.ForeColor = Color.Black;
        // Hot and Pressed override the resting image button colours; of the two, only Pressed
        // changes the background, to ControlLight.
        imageButton.Hot.ForeColor = Color.Black;
        imageButton.Hot.BackColor = SystemColors.Control;
        imageButton.Hot.BorderColor = SystemColors.MenuHighlight;
        imageButton.Pressed.ForeColor = Color.Black;
        imageButton.Pressed.BackColor = SystemColors.ControlLight;
        imageButton.Pressed.BorderColor = SystemColors.MenuHighlight;

        ButtonPanelStyle buttonPanel = theme.ButtonPanel;
        buttonPanel.Border = new Thickness(1);
        buttonPanel.BackColor = Color.Transparent;
        buttonPanel.BorderColor = SystemColors.ActiveBorder;
        buttonPanel.Padding = new Thickness(10);
        buttonPanel.Margins = Thickness.Empty;
        buttonPanel.HorizontalAlignment = Alignment.Center;

        DescriptionStyle description = theme.Description;
        description.Border = new Thickness(1);
        description.BackColor = Color.Transparent;
        description.BorderColor = SystemColors.ActiveBorder;
        description.Padding = new Thickness(2, 4);
        description.Margins = Thickness.Empty;
        description.ForeColor = SystemColors.WindowText;

        OperandsStyle operands = theme.Operands;
        operands.Border = new Thickness(1, 0);
        operands.BackColor = SystemColors.Window;
        operands.BorderColor = SystemColors.ActiveBorder;
        operands.Padding = new Thickness(4, 2);
        operands.Margins = Thickness.Empty;
        operands.ForeColor = SystemColors.WindowText;
        operands.Hot.BackColor = SystemColors.Highlight;
        operands.Hot.BorderColor = Color.Transparent;
        operands.Hot.ForeColor = SystemColors.HighlightText;
        operands.Pressed.BackColor = SystemColors.ActiveCaption;
        operands.Pressed.BorderColor = Color.Transparent;
        operands.Pressed.ForeColor = SystemColors.WindowText;
        operands.HotPressed.BackColor = SystemColors.HotTrack;
        operands.HotPressed.BorderColor = Color.Transparent;
        operands.HotPressed.ForeColor = SystemColors.HighlightText;

        ItemsOperandsStyle items = theme.Operands.Items;
        // Images are fetched from the provider's cache by file name, so their lifetime is tied to
        // _resources and not to the theme.
        items.Expand = _resources.LoadCachedImage("ExpandButtonOpen.png");
        items.Collapse = _resources.LoadCachedImage("ExpandButtonClose.png");

        return theme;
    }

    /// <summary>
    /// Releases all resources used by current ThemeProvider.
    /// </summary>
    /// <param name="disposing">true to release both managed and unmanaged resources; 
    /// false to release only unmanaged resources.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _resources?.Dispose();
        }
    }

    #endregion
}
