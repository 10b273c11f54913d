using C1.Framework;
using C1.Framework.Accessibility;
using C1.Win.Input.Pickers.Localization;
using C1.Win.Themes;
using C1.Win.Util;
using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Custom tab content: no-color and empty-color buttons, a swatch grid and a customize panel, with
/// keyboard focus moving around them in a ring.
/// </summary>
internal class CustomColorsPanel : ColumnPanel, IStyledControl, IStyleable, IColorNotifier, IColorHolder, ISpinControl, IReadOnlyState, IAccessibleElement
{
    private Color _color;
    private ColorButtonItem _noColorPaletteElement;
    private ColorButtonItem _customColorPaletteElement;
    private ColorSwatchGrid _swatchGrid;
    private ColorCustomizePanel _customizePanel;
    private RowPanel _paletteGroup;
    private const int _childSpacing = 2;
    private int _focusIndex;
    private readonly System.Collections.Generic.List<Element> _panels;

    public EventHandler CustomColorChanged { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="CustomColorsPanel"/> class.
    /// </summary>
    public CustomColorsPanel()
    {
        AccessibleObject = new ElementAccessibleObject(this);
        this.Style = new Style();
        _paletteGroup = new RowPanel() { Style = new Style() };
        _paletteGroup.Children.Add(_noColorPaletteElement = new ColorButtonItem(Color.Transparent));
        _paletteGroup.Children.Add(_customColorPaletteElement = new ColorButtonItem(Color.Empty));
        this.Children.Add(_paletteGroup);
        this.Children.Add(_swatchGrid = new ColorSwatchGrid());
        this.Children.Add(_customizePanel = new ColorCustomizePanel());

        _swatchGrid.Focusable = true;
        _noColorPaletteElement.Focusable = true;
        _customizePanel.Focusable = true;

        // Focus ring order. Slot 0 is null and means focus is outside the panel, on the tabs; the
        // empty-color button is not in the ring.
        _panels = new System.Collections.Generic.List<Element>() { null, _noColorPaletteElement, _swatchGrid, _customizePanel };

        HookEvents();
    }

    private void SwatchGrid_GotFocus(object sender, EventArgs e)
    {
        // Keeps the ring index in step when the grid gets focus by other means, so keyboard
        // navigation continues from the grid.
        _focusIndex = _panels.IndexOf(_swatchGrid);
        _customizePanel.ResetFocusIndex();
    }

    /// <summary>
    /// The ring index follows the no-color button and the customize panel too, however they got the
    /// focus (a click as well), so Tab goes on from there.
    /// </summary>
    private void Part_GotFocus(object sender, EventArgs e)
    {
        _focusIndex = _panels.IndexOf((Element)sender);
        if (sender != _customizePanel)
            _customizePanel.ResetFocusIndex();
    }

    /// <summary>
    /// Focus is on the tabs: Tab goes on to the first part.
    /// </summary>
    public void ResetFocusIndex()
    {
        _focusIndex = 0;
        _customizePanel.ResetFocusIndex();
    }

    private void HookEvents()
    {
        _noColorPaletteElement.RequestApplyColor += OnRequestApplyColor;
        _customColorPaletteElement.RequestApplyColor += OnRequestApplyColor;
        _swatchGrid.ValueChanged += OnRequestApplyColor;

        _swatchGrid.GotFocus += SwatchGrid_GotFocus;
        _noColorPaletteElement.GotFocus += Part_GotFocus;
        _customizePanel.GotFocus += Part_GotFocus;
        _customizePanel.ColorChanged2 += OnRequestApplyColor;
        _customizePanel.SelectedColorChanged += ColorChanged_Internal;
    }

    private void UnhookEvents()
    {
        _noColorPaletteElement.RequestApplyColor -= OnRequestApplyColor;
        _customColorPaletteElement.RequestApplyColor -= OnRequestApplyColor;
        _swatchGrid.ValueChanged -= OnRequestApplyColor;

        _swatchGrid.GotFocus -= SwatchGrid_GotFocus;
        _noColorPaletteElement.GotFocus -= Part_GotFocus;
        _customizePanel.GotFocus -= Part_GotFocus;
        _customizePanel.ColorChanged2 -= OnRequestApplyColor;
        _customizePanel.SelectedColorChanged -= ColorChanged_Internal;
    }

    /// <summary>
    /// Performs the layout.
    /// </summary>
    /// <param name="graphics">Graphics context.</param>
    protected override void LayoutChildren(Graphics graphics)
    {
        if (!IsDirty)
        {
            return;
        }

        base.LayoutChildren(graphics);

        // The customize panel is kept as wide as the swatch grid.
        if (_customizePanel.Width != _swatchGrid.Width)
        {
            _customizePanel.SetPanelWidth(_swatchGrid.Width);
            _customizePanel.Layout(graphics);
        }
    }

    public event EventHandler ColorChanged2;

    /// <summary>
    /// Gets or sets the <see cref="T:System.Drawing.Color"/> associated with the ColorPalette.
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

    private void SetColor(Color value, bool raiseEvent)
    {
        // IsEmpty is compared too, because Color.Empty and transparent black share ARGB 0.
        if (_color.ToArgb() != value.ToArgb() || _color.IsEmpty != value.IsEmpty)
        {
            _color = value;

            // The no-color button shows pressed for a transparent value and the empty-color button
            // for Empty.
            _noColorPaletteElement.IsPressed = ColorHelper.IsTransparent(value);
            _customColorPaletteElement.IsPressed = value.IsEmpty;
            _swatchGrid.SelectedColor = value;
            _customizePanel.SelectedColor = value;

            if (raiseEvent)
            {
                this.RaiseColorChanged(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Syncs the buttons and grid to the customize panel's color without storing it or raising
    /// ColorChanged2.
    /// </summary>
    private void ColorChanged_Internal(object sender, EventArgs e)
    {
        Color color = ((IColorHolder)sender).SelectedColor;
        _noColorPaletteElement.IsPressed = ColorHelper.IsTransparent(color);
        _customColorPaletteElement.IsPressed = color.IsEmpty;
        _swatchGrid.SelectedColor = color;
    }

    /// <summary>
    /// Raise <see cref="ColorChanged2"/> event
    /// </summary>
    /// <param name="sender">Object that raised the event</param>
    /// <param name="e">External arguments</param>
    protected void RaiseColorChanged(object sender, EventArgs e)
    {
        this.ColorChanged2?.Invoke(this, e);
    }

    private void OnRequestApplyColor(object sender, EventArgs e)
    {
        // Changes requested by the child parts raise ColorChanged2.
        this.SetColor(((IColorHolder)sender).SelectedColor, true);
    }

    /// <summary>
    /// Allow or disallow drawing <see cref="Color.Empty"/> colors
    /// </summary>
    /// <param name="allow"><c>true</c> to allow drawing <see cref="Color.Empty"/> colors; <c>false</c> do not allow this</param>
    public void SetSpinUpEnabled(bool allow)
    {
        _customColorPaletteElement.Visible = allow;
        _customizePanel.SetSpinUpEnabled(allow);
    }

    /// <summary>
    /// Allow or disallow drawing elements with alpha channel = 0
    /// </summary>
    /// <param name="allow"><c>true</c> to allow drawing elements with alpha channel = 0; <c>false</c> do not allow this</param>
    public void SetSpinDownEnabled(bool allow)
    {
        _noColorPaletteElement.Visible = allow;
        _customizePanel.SetSpinDownEnabled(allow);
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
            // A 2-unit padding, scaled to the DPI.
            this.Style.Padding = _childSpacing;
            this.Style.ScaleToDPI(dpi);
        }

        _noColorPaletteElement.ApplyStyle(style, dpi);
        _customColorPaletteElement.ApplyStyle(style, dpi);
        _swatchGrid.ApplyStyle(style, dpi);
        _customizePanel.ApplyStyle(style, dpi);

        // Spacing between the two buttons is set and scaled whatever the style type.
        _paletteGroup.Style.ChildSpacing = _paletteSpacing;
        _paletteGroup.Style.ScaleToDPI(dpi);
    }

    public bool IsReadOnly { get; private set; }

    /// <summary>
    /// Finalize some things before detaching from UI
    /// </summary>
    protected override void FinalizeUI()
    {
        if (this.IsReadOnly == true)
        {
            return;
        }
        // Runs once; handlers are removed before the base finalization and disposal.
        this.IsReadOnly = true;

        this.UnhookEvents();

        base.FinalizeUI();

        this.DisposeElements();
    }

    /// <summary>
    /// Gets the <see cref="IAccessibleElement.Element"/> that owns this interface.
    /// </summary>
    Element IAccessibleElement.Element
    {
        get { return this; }
    }

    /// <summary>
    /// Gets the object representing accessibility information about this instance.
    /// </summary>
    public AccessibleObject AccessibleObject { get; }

    /// <summary>
    /// Gets the accessible element's role.
    /// </summary>
    AccessibleRole IAccessibleElement.Role
    {
        get { return AccessibleRole.Pane; }
    }

    /// <summary>
    /// Gets the accessible element's name.
    /// </summary>
    string IAccessibleElement.Name
    {
        get { return "Custom colors panel"; }
    }

    /// <summary>
    /// Gets or sets the value of the element.
    /// </summary>
    string IAccessibleElement.Value { get; set; }

    /// <summary>
    /// Gets the accessible element's state.
    /// </summary>
    AccessibleStates IAccessibleElement.State
    {
        get { return AccessibleStates.None; }
    }

    /// <summary>
    /// Gets the child accessible elements.
    /// </summary>
    System.Collections.Generic.List<IAccessibleElement> IAccessibleElement.Children
    {
        get
        {
            System.Collections.Generic.List<IAccessibleElement> children = new System.Collections.Generic.List<IAccessibleElement>();
            children.AddRange(_paletteGroup.Children.GetAccessibleElements());
            children.Add((IAccessibleElement)_swatchGrid);
            children.Add((IAccessibleElement)_customizePanel);

            return children;
        }
    }

    /// <summary>
    /// Gets a description of the default action of the accessible element.
    /// </summary>
    string IAccessibleElement.DefaultAction
    {
        get { return string.Empty; }
    }

    /// <summary>
    /// Performs the default action associated with the element.
    /// </summary>
    void IAccessibleElement.DoDefaultAction()
    {
    }

    /// <summary>
    /// Sets the keyboard focus on this element.
    /// </summary>
    void IAccessibleElement.Focus()
    {
    }

    /// <summary>
    /// Moves the focus to the previous element of the panel.
    /// </summary>
    public bool MoveFocusPrevious()
    {
        Element elementToFocus;
        if (_panels[_focusIndex] == _customizePanel)
        {
            // Within the customize panel, its inner parts are stepped through before leaving it.
            bool handled = _customizePanel.FocusPrevious();
            if (handled)
            {
                return handled;
            }
        }

        // Stepping back from the first part reaches the null slot, which raises CustomColorChanged
        // and resets to slot 0. Stepping back from slot 0 returns false.
        _focusIndex--;

        if (_focusIndex < 0)
        {
            _focusIndex = 0;
            return false;
        }

        elementToFocus = _panels[_focusIndex];
        if (elementToFocus == null)
        {
            this.CustomColorChanged?.Invoke(this, EventArgs.Empty);
            _focusIndex = 0;
            return true;
        }
        elementToFocus.Focus();
        return true;
    }

    /// <summary>
    /// Moves the focus to the next element of the panel.
    /// </summary>
    public bool MoveFocusNext()
    {
        if (_panels[_focusIndex] == _customizePanel)
        {
            // When the customize panel has no further part, the ring resets to slot 0 and false is
            // returned, so the caller moves to the next tab.
            bool handled = _customizePanel.FocusNext();
            if (!handled)
            {
                _focusIndex = 0;
            }
            return handled;
        }

        // Wraps modulo the four slots; landing on the null slot returns false.
        _focusIndex = (_focusIndex + 1) % _panels.Count;
        Element elementToFocus = _panels[_focusIndex];
        if (elementToFocus == null)
        {
            return false;
        };
        elementToFocus.Focus();
        return true;
    }

    public bool ActivateFocused()
    {
        // Acts only while the grid has focus, but it always returns true.
        if (_panels[_focusIndex] == _swatchGrid)
        {
            _swatchGrid.MoveUp();
        }
        return true;
    }

    public bool DecreaseFocused()
    {
        if (_panels[_focusIndex] == _swatchGrid)
        {
            _swatchGrid.MoveDown();
        }
        return true;
    }

    public bool IncreaseFocused()
    {
        if (_panels[_focusIndex] == _swatchGrid)
        {
            _swatchGrid.MoveRight();
        }
        return true;
    }

    public bool ResetFocused()
    {
        if (_panels[_focusIndex] == _swatchGrid)
        {
            _swatchGrid.MoveLeft();
        }
        return true;
    }

    private static Size _paletteSpacing = new Size(2, 2);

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
