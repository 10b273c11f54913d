/*
 * A docked search bar: the search and clear icons dock to the right and the ColumnPickerSearchBox
 * fills the rest. The constructor creates nothing, so Build must run before the panel is used.
 * Build also wires the box's text change to swap the icons, so the clear icon shows only while the
 * text has non-whitespace content. Clicking the clear icon empties the text box.
 */
using C1.Framework;
using System;
using System.Windows.Forms;

/// <summary>
/// Represents the search panel of the column picker.
/// </summary>
internal class ColumnPickerSearchPanel : DockPanel
{
    /// <summary>
    /// These are unscaled values, and the DPI handler always rescales from them, so repeated DPI
    /// changes do not compound.
    /// </summary>
    private int _borderThickness = 1;
    private int _margins = 5;

    private IconButtonElement _searchIcon;
    private IconButtonElement _closeIcon;
    private ColumnPickerSearchBox _searchBox;

    internal ColumnPickerSearchBox SearchBox
    {
        get
        {
            return _searchBox;
        }
        private set
        {
            _searchBox = value;
        }
    }

    internal void Build()
    {
        this.Style = new Style()
        {
            Margins = new Thickness(_margins),
            Border = new Thickness(_borderThickness),
        };

        _searchIcon = new IconButtonElement(C1IconTemplate.ColumnPickerSearchIcon);
        this.AddChild(_searchIcon, DockStyle.Right);

        _closeIcon = new IconButtonElement(C1IconTemplate.ColumnPickerClearIcon)
        {
            Visible = false,
        };
        this.AddChild(_closeIcon, DockStyle.Right);
        _closeIcon.Click += _closeButton_Click;

        this.SearchBox = new ColumnPickerSearchBox()
        {
            Style = new Style() { WordWrap = false },
            AutoHeight = true,
            Focusable = true,
        };
        this.AddChild(this.SearchBox, DockStyle.Fill);
        this.SearchBox.SearchTextChanged += _searchBox_ColumnPickerTextChanged;
    }

    private void _closeButton_Click(object sender, EventArgs e)
    {
        // Acts on the inner TextBox, not on the element itself.
        _searchBox.TextBox.Clear();
    }

    private void _searchBox_ColumnPickerTextChanged(object sender, EventArgs e)
    {
        // Trim makes text of only spaces count as empty, so for example "  " still shows the
        // search icon.
        if (_searchBox.Text.Trim().Length == 0)
        {
            _searchIcon.Visible = true;
            _closeIcon.Visible = false;
        }
        else
        {
            _searchIcon.Visible = false;
            _closeIcon.Visible = true;
        }
    }

    public ColumnPickerSearchPanel() : base()
    {
    }

    protected override void RescaleConstantsForDpi(int prevDpi, int deviceDpiNew)
    {
        base.RescaleConstantsForDpi(prevDpi, deviceDpiNew);

        // Updated Scalable properties.
        this.Style.Margins = (Thickness)base.ScaleToDeviceDPI(_margins);
        this.Style.Border = (Thickness)base.ScaleToDeviceDPI(_borderThickness);
    }
}
