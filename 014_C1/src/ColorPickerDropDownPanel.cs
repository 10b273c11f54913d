using C1.Framework;
using C1.Framework.Accessibility;
using C1.Win.Input.Pickers.Localization;
using C1.Win.Themes;
using C1.Win.Util;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Represents the color picker drop-down content.
/// </summary>
internal class ColorPickerDropDownPanel : ColumnPanel, IStyledControl, IStyleable, IColorNotifier, IColorHolder, ISpinControl, IReadOnlyState, IAccessibleElementsHolder
{
    private Color _color;
    private bool _scrollCircular;
    private ColorTabPanel _colorTypeTabControl;
    private ColorTab _systemTab;
    private ColorTab _webTab;
    private ColorTab _customTab;
    private ColorSwatchPanel _systemPalette;
    private ColorSwatchPanel _webPalette;
    private CustomColorsPanel _customPalette;

    /// <summary>
    /// Initializes a new instance of the <see cref="ColorPickerDropDownPanel"/> class.
    /// </summary>
    public ColorPickerDropDownPanel()
    {
        this.Style = new C1.Framework.Style();

        this.HookPalette(_systemPalette = new ColorSwatchPanel());
        // Each default color adds one item, in list order, so item indices match the color table
        // indices that SelectPrevious and SelectNext use.
        PaletteDefaults.Default.SystemColors.ForEach(_systemPalette.SelectColor);

        this.HookPalette(_webPalette = new ColorSwatchPanel());
        PaletteDefaults.Default.WebColors.ForEach(_webPalette.SelectColor);

        // The custom panel reports changes through ColorChanged2, not ValueChanged, so it is
        // hooked separately.
        this.HookColorNotifier(_customPalette = new CustomColorsPanel());

        this.HookTabControl(_colorTypeTabControl = new ColorTabPanel());
        _colorTypeTabControl.AddElement(_systemTab = new ColorTab("System"));
        _colorTypeTabControl.AddElement(_webTab = new ColorTab("Web"));
        _colorTypeTabControl.AddElement(_customTab = new ColorTab("Custom"));
        // The tab handler is hooked before the tabs are added, so selecting the system tab here
        // can already run the code that shows its palette.
        _colorTypeTabControl.SelectedTab = _systemTab;

        _systemTab.Focusable = true;
        _webTab.Focusable = true;
        _customTab.Focusable = true;
        // A tab that gets the focus (a click as well) puts the Custom tab's focus ring before its
        // first part.
        foreach (ColorTab tab in new[] { _systemTab, _webTab, _customTab })
            tab.GotFocus += (sender, eventArgs) => _customPalette.ResetFocusIndex();

        this._systemTab.ShowFocusRectangle = false;
        this._webTab.ShowFocusRectangle = false;
        this._customTab.ShowFocusRectangle = false;

        // When the custom panel moves focus back past its first part, focus returns to the Custom
        // tab.
        _customPalette.CustomColorChanged = new EventHandler((sender, eventArgs) => _customTab.Focus());

        this.Children.Add(_colorTypeTabControl);
        this.Children.Add(_systemPalette);
        this.Children.Add(_webPalette);
        this.Children.Add(_customPalette);
    }

    private void HookTabControl(ColorTabPanel tabControl)
    {
        tabControl.ValueChanged += _colorTabControl_ValueChanged;
    }

    private void UnhookTabControl(ColorTabPanel tabControl)
    {
        tabControl.ValueChanged -= _colorTabControl_ValueChanged;
    }

    private void HookPalette(IValueHolder palette)
    {
        palette.ValueChanged += ColorChanged_Internal;
    }

    private void UnhookPalette(IValueHolder palette)
    {
        palette.ValueChanged -= ColorChanged_Internal;
    }

    private void HookColorNotifier(IColorNotifier notifier)
    {
        notifier.ColorChanged2 += ColorChanged_Internal;
    }

    private void UnhookColorNotifier(IColorNotifier notifier)
    {
        notifier.ColorChanged2 -= ColorChanged_Internal;
    }

    /// <summary>
    /// Exactly one palette is visible for each of the three tabs; any other selection leaves
    /// visibility unchanged.
    /// </summary>
    private void _colorTabControl_ValueChanged(object sender, EventArgs e)
    {
        if (_colorTypeTabControl.SelectedTab == _systemTab)
        {
            _systemPalette.Visible = true;
            _systemPalette.Update();

            _webPalette.Visible = false;
            _customPalette.Visible = false;
        }
        else if (_colorTypeTabControl.SelectedTab == _webTab)
        {
            _systemPalette.Visible = false;
            _webPalette.Visible = true;
            _webPalette.Update();

            _customPalette.Visible = false;
        }
        else if (_colorTypeTabControl.SelectedTab == _customTab)
        {
            _systemPalette.Visible = false;
            _webPalette.Visible = false;
            _customPalette.Visible = true;
        }
    }

    /// <summary>
    /// Determines the size of the <see cref="ColorPickerDropDownPanel"/> given an predefined element size (width and height).
    /// </summary>
    /// <param name="size">The predefined size.</param>
    /// <returns>The measured size of the <see cref="ColorPickerDropDownPanel"/>.</returns>
    public Size GetPreferredSize(Size size)
    {
        // Forces a full relayout; a width and height of -1 let the custom panel size itself, and
        // the other palettes then copy its size so switching tabs does not resize the drop-down.
        this.SetDirty(true, false);

        _customPalette.Width = -1;
        _customPalette.Height = -1;
        _customPalette.Layout();

        _systemPalette.Size = _customPalette.Size;
        _webPalette.Size = _customPalette.Size;

        _colorTypeTabControl.Width = _customPalette.Width;
        _colorTypeTabControl.Height = -1;
        _colorTypeTabControl.Layout();

        this.Layout();

        // For example, a 200x150 custom panel under a 24-high tab strip gives 200x174 plus the
        // style's insets.
        var measured = Style.Inflate(_customPalette.Size);
        measured.Height += _colorTypeTabControl.Height;
        return measured;
    }

    public event EventHandler ColorChanged2;

    /// <summary>
    /// Gets or sets the <see cref="T:System.Drawing.Color"/> associated with the ColorPicker.
    /// </summary>
    public Color SelectedColor
    {
        get
        {
            return _color;
        }
        set
        {
            SetColor(value, false);
        }
    }

    private void SetColor(Color value, bool raiseEvent, bool force = false)
    {
        // Colors are compared by ARGB, so a named color equals an unnamed one with the same value;
        // Color.Empty and transparent black both give 0, and only force gets past that.
        if (force || _color.ToArgb() != value.ToArgb())
        {
            _color = value;
            _systemPalette.SelectedColor = value;
            _webPalette.SelectedColor = value;
            _customPalette.SelectedColor = value;

            if (raiseEvent)
            {
                OnColorChanged(this, EventArgs.Empty);
            }
        }
    }

    private void OnColorChanged(object sender, EventArgs e)
    {
        ColorChanged2?.Invoke(this, e);
    }

    private void ColorChanged_Internal(object sender, EventArgs e)
    {
        // Forced, so a pick from any palette always raises ColorChanged2 and resyncs all palettes
        // even when the ARGB value is unchanged.
        SetColor(((IColorHolder)sender).SelectedColor, true, true);
    }

    /// <summary>
    /// Shows or hides the empty color items in the palettes.
    /// </summary>
    /// <param name="allow"><b>True</b> to show, <b>False</b> to hide. </param>
    public void SetSpinUpEnabled(bool allow)
    {
        _systemPalette.SetSpinUpEnabled(allow);
        _webPalette.SetSpinUpEnabled(allow);
        _customPalette.SetSpinUpEnabled(allow);
    }

    /// <summary>
    /// Shows or hides the fully transparent color items in the palettes.
    /// </summary>
    /// <param name="allow">True to show, False to hide.</param>
    public void SetSpinDownEnabled(bool allow)
    {
        _systemPalette.SetSpinDownEnabled(allow);
        _webPalette.SetSpinDownEnabled(allow);
        _customPalette.SetSpinDownEnabled(allow);
    }

    /// <summary>
    /// Applies the supplied <see cref="BaseStyle">style</see> and DPI to this element.
    /// </summary>
    /// <param name="style">The style to apply to this element.</param>
    /// <param name="dpi">The DPI to apply to this element.</param>
    public void ApplyStyle(BaseStyle style, int dpi)
    {
        var colorPickerStyle = style as C1.Win.Input.Pickers.ColorPicker.Styles.ColorPickerStyles;

        if (colorPickerStyle != null)
        {
           colorPickerStyle.DropDown.ApplyToStyle(this.Style);

           this.Style.Padding = Thickness.Empty;
           this.Style.ScaleToDPI(dpi);

            this.Style.Font = colorPickerStyle.Font;
        }

        _colorTypeTabControl.ApplyStyle(style, dpi);
        _systemPalette.ApplyStyle(style, dpi);
        _webPalette.ApplyStyle(style, dpi);
        _customPalette.ApplyStyle(style, dpi);
    }

    public bool IsReadOnly { get; private set; }

    /// <summary>
    /// Finalize some things before detaching from UI
    /// </summary>
    protected override void FinalizeUI()
    {
        // Runs once; IsReadOnly also marks the panel as finalized. Handlers are removed before the
        // base finalization and disposal.
        if(this.IsReadOnly == true)
        {
            return;
        }
        this.IsReadOnly = true;

        this.UnhookTabControl(_colorTypeTabControl);
        this.UnhookPalette(_systemPalette);
        this.UnhookPalette(_webPalette);
        this.UnhookColorNotifier(_customPalette);

        base.FinalizeUI();

        this.DisposeElements();
    }

    List<IAccessibleElement> IAccessibleElementsHolder.GetAccessibleElements()
    {
        return this.Children.GetAccessibleElements();
    }

    /// <summary>
    /// Sets whether moving through a palette by arrow keys wraps around.
    /// </summary>
    public void SetWrapSelection(bool enable)
    {
        _scrollCircular = enable;
    }

    private List<Color> FindTable()
    {
        // Null on the custom tab, which makes the selection methods return without doing anything.
        List<Color> colors = null;
        if (_colorTypeTabControl.SelectedTab == _systemTab)
        {
            colors = PaletteDefaults.Default.SystemColors;
        }
        else if (_colorTypeTabControl.SelectedTab == _webTab)
        {
            colors = PaletteDefaults.Default.WebColors;
        }
        return colors;
    }

    private ColorSwatchPanel FindPalette()
    {
        ColorSwatchPanel palette = null;
        if (_colorTypeTabControl.SelectedTab == _systemTab)
        {
            palette = _systemPalette;
        }
        else if (_colorTypeTabControl.SelectedTab == _webTab)
        {
            palette = _webPalette;
        }
        return palette;
    }

    private ElementList ColorElements
    {
        get
        {
            // The color items sit two levels below the palette; the result is null when no swatch
            // palette is selected.
            return FindPalette()?.Children[0]?.Children[0]?.Children;
        }
    }

    /// <summary>
    /// Removes the highlighted state from elements in the palette.
    /// </summary>
    private void RemoveHotStateFromElements()
    {
        foreach (var item in ColorElements)
        {
            if (item is ColorComboItem element)
            {
                element.IsHot = false;
            }
        }
    }

    /// <summary>
    /// Selects the previous element of the selected palette - one element per call.
    /// </summary>
    public void SelectPrevious()
    {
        List<Color> colors = FindTable();
        if (colors == null)
        {
            return;
        }

        ColorSwatchPanel palette = FindPalette();
        if (palette == null)
        {
            return;
        }

        int i = palette.SelectedIndex;
        // At the first item, selection wraps to the last only when wrapping is enabled; otherwise
        // it stays put.
        if (i == 0 && _scrollCircular)
        {
            palette.SelectDirectly(colors.Count - 1);
        }
        else if (i > 0)
        {
            palette.SelectDirectly(i - 1);
        }

        palette.Update();

        this.RemoveHotStateFromElements();
    }

    /// <summary>
    /// Selects the next element of the selected palette - one element per call.
    /// </summary>
    public void SelectNext()
    {
        List<Color> colors = FindTable();
        if (colors == null)
        {
            return;
        }

        ColorSwatchPanel palette = FindPalette();
        if (palette == null)
        {
            return;
        }

        int i = palette.SelectedIndex;
        // At the last item, selection wraps to the first only when wrapping is enabled; otherwise
        // it stays put.
        if (i < colors.Count - 1)
        {
            palette.SelectDirectly(i + 1);
        }
        else if (i == colors.Count - 1 && _scrollCircular)
        {
            palette.SelectDirectly(0);
        }

        palette.Update();

        this.RemoveHotStateFromElements();
    }

    /// <summary>
    /// Focuses the selected palette element and sets the value of color picker to select color.
    /// </summary>
    public void ActivateCurrent()
    {
        ColorSwatchPanel palette = FindPalette();
        if (palette?.SelectedElement == null)
            return;

        palette.SelectedElement.Focus();
        // Forced, so activating the current item raises ColorChanged2 even when the color is
        // unchanged.
        SetColor(palette.SelectedElement.SelectedColor, true, true);
    }

    /// <summary>
    /// Selects a next tab in a ColorTabControl.
    /// </summary>
    public void MoveToNextTab()
    {
        // Wraps around; with three tabs, index 2 moves to 0.
        _colorTypeTabControl.SelectedIndex = (_colorTypeTabControl.SelectedIndex + 1) % _colorTypeTabControl.Children.Count;
        _colorTypeTabControl.SelectedTab.Focus();
    }

    /// <summary>
    /// Selects a previous tab in a ColorTabControl.
    /// </summary>
    public void MoveToPreviousTab()
    {
        int index = _colorTypeTabControl.SelectedIndex - 1;
        if (index < 0)
        {
            index = _colorTypeTabControl.Children.Count - 1;
        }

        _colorTypeTabControl.SelectedIndex = index;
        _colorTypeTabControl.SelectedTab.Focus();
    }

    /// <summary>
    /// Moves the focus forward within the custom colors panel, or to the next tab.
    /// </summary>
    public bool NavigateForward()
    {
        // On the custom tab, focus first steps through that panel's parts and moves to the next
        // tab only when no part remains. The method always returns true, so the key always counts
        // as handled.
        if (_colorTypeTabControl.SelectedTab == _customTab && _customPalette.MoveFocusNext())
        {
            return true;
        }

        if (_colorTypeTabControl.SelectedIndex >= 0)
        {
            this.MoveToNextTab();
        }

        return true;
    }

    /// <summary>
    /// Moves the focus backward within the custom colors panel, or to the previous tab.
    /// </summary>
    public bool NavigateBackward()
    {
        // Mirrors NavigateForward: the custom panel's parts come first, then the previous tab.
        if (_colorTypeTabControl.SelectedTab == _customTab && _customPalette.MoveFocusPrevious())
        {
            return true;
        }

        if (_colorTypeTabControl.SelectedIndex >= 0)
        {
            this.MoveToPreviousTab();
        }

        return true;
    }

    /// <summary>
    /// Moves up in the custom colors panel, or selects the previous palette element.
    /// </summary>
    public bool NavigateUp()
    {
        if (_colorTypeTabControl.SelectedTab == _customTab)
        {
            // On the custom tab, up and down move within the swatch grid only while the grid has
            // focus.
            return _customPalette.ActivateFocused();
        }

        SelectPrevious();

        return true;
    }

    /// <summary>
    /// Moves down in the custom colors panel, or selects the next palette element.
    /// </summary>
    public bool NavigateDown()
    {
        if (_colorTypeTabControl.SelectedTab == _customTab)
        {
            return _customPalette.DecreaseFocused();
        }

        SelectNext();

        return true;
    }

    /// <summary>
    /// Determines whether it is possible to move to the left in the selected panel.
    /// </summary>
    public bool CanMoveLeft()
    {
        // On the custom tab this also moves left in the swatch grid as a side effect, and it
        // always returns true.
        return _colorTypeTabControl.SelectedTab != _customTab || _customPalette.ResetFocused();
    }

    /// <summary>
    /// Determines whether it is possible to move to the right in the selected panel.
    /// </summary>
    public bool CanMoveRight()
    {
        // On the custom tab this also moves right in the swatch grid as a side effect, and it
        // always returns true.
        return _colorTypeTabControl.SelectedTab != _customTab || _customPalette.IncreaseFocused();
    }

    /// <summary>
    /// Raises the <see cref="FrameworkElement.MouseMove"/> event. 
    /// </summary>
    /// <param name="e">MouseEventArgs object represents the information of the mouse event.</param>
    public override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);

        var hitElement = HitTest(e.Location);
        if (!(hitElement is ColorComboItem))
        {
            return;
        }

        ColorSwatchPanel palette = FindPalette();
        if (palette == null)
        {
            return;
        }

        // The item's position within its parent is used as the palette index, which holds only
        // while that parent contains just the palette items in order.
        int index = hitElement.Parent.Children.IndexOf(hitElement);
        if (index >= 0)
        {
            palette.SelectDirectly(index);
        }
    }

    Style IStyledControl.FrameworkStyle
    {
        get
        {
            return this.Style;
        }
        set
        {
            this.Style = value;
        }
    }
}
