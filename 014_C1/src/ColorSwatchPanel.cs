using C1.Win.Themes;
using C1.Win.Input.Pickers.ColorPicker.Styles;
using C1.Win.Input.Styles;
using C1.Framework;
using System.Drawing;
using C1.Win.Input.Pickers.Localization;

internal class ColorSwatchPanel : ColorSwatchPanelBase<ColorComboItem, ComboBoxItemStyle>, ISpinControl
{
    public ColorSwatchPanel()
    {
        // Items are stacked in a column and scroll vertically.
        ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
        ContentElement = new ColumnPanel();
    }

    /// <summary>
    /// Shows or hides the items holding an empty color.
    /// </summary>
    /// <param name="allow"><b>True</b> to show, <b>False</b> to hide. </param>
    public void SetSpinUpEnabled(bool allow)
    {
        this.Elements.ForEach(delegate(ColorComboItem item)
        {
            // Affects only Empty items; transparent items are handled by SetSpinDownEnabled.
            if (item.SelectedColor.IsEmpty)
            {
                item.Visible = allow;
            }
        });
    }

    /// <summary>
    /// Shows or hides the items holding a fully transparent color.
    /// </summary>
    /// <param name="allow">True to show, False to hide.</param>
    public void SetSpinDownEnabled(bool allow)
    {
        this.Elements.ForEach(delegate(ColorComboItem item)
        {
            // Color.Empty also has alpha 0, so it is excluded here and left to SetSpinUpEnabled.
            if (item.SelectedColor.A == 0 && !item.SelectedColor.IsEmpty)
            {
                item.Visible = allow;
            }
        });
    }

    /// <summary>
    /// Performs the layout.
    /// </summary>
    /// <param name="graphics">Graphics context.</param>
    public override void Layout(Graphics graphics)
    {
        // Skipped while clean; GetPreferredSize marks the panel dirty first, so it still relays
        // out there.
        if (!IsDirty)
        {
            return;
        }

        base.Layout(graphics);
        ContentElement.Width = this.Width;
        this.Elements.ForEach(delegate(ColorComboItem item)
        {
            // Each item is stretched to the full panel width.
            item.Width = this.Width;
        });
        ContentElement.Layout();

        SetDirty(false);
    }

    #region PaletteElement

    /// <summary>
    /// Applies the supplied <see cref="BaseStyle">style</see> and DPI to this element.
    /// </summary>
    /// <param name="style">The style to apply to this element.</param>
    /// <param name="dpi">The DPI to apply to this element.</param>
    public override void ApplyStyle(BaseStyle style, int dpi)
    {
        var itemStyle = this.GetItemStyle(style) ;
        this.Elements.ForEach(delegate(ColorComboItem e)
        {
            e.ApplyStyle(itemStyle, dpi);
            // The item gets the drop-down item style and its swatch gets the whole style.
            e.Swatch.ApplyStyle(style, dpi);
            
        });
    }

    /// <summary>
    /// Creates an element that will be held by the palette.
    /// </summary>
    /// <param name="color">The value needed to create the element.</param>
    /// <returns>An element initialized with the specified color.</returns>
    protected override ColorComboItem CreateItem(Color color)
    {
        return new ColorComboItem(color, 0);
    }


    protected override ComboBoxItemStyle GetItemStyle(BaseStyle style)
    {
        var colorPickerStyle = style as C1.Win.Input.Pickers.ColorPicker.Styles.ColorPickerStyles;
        if (colorPickerStyle != null)
        {
            return colorPickerStyle.DropDown.Item;
        }
        return base.GetItemStyle(style);
    }

    #endregion
}
