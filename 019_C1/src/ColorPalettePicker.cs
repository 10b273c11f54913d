/*
 * Color picker that shows swatches in a grid of ten columns, optionally followed by an add button
 * for entering a custom color. The selected index is the single point of truth: SelectedItem,
 * Value and swatch clicks all go through the EqualizeHeights setter, which moves the pressed state
 * and raises ValueChanged. Assigning a Value that is not yet listed appends a swatch for it.
 * Re-clicking the selected swatch closes the hosting drop-down, and the add button's entered color
 * flows back in through AddColor and Value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using C1.Framework;

internal class ColorPalettePicker: 
    StyledFlowPanel,
    IValueEditor<Color>,
    IStyledControl,
    IDisposable
{
    /// <summary>
    /// It is raised only around the copy in _addButton_Click, so _addButton_ValueChanged ignores
    /// that programmatic change.
    /// </summary>
    bool _selectionChanging; // Флаг, указывающий, что выделение в данный момент изменяется из кода.
    /// <summary>
    /// -1 means no selection; otherwise it is an index into Children, which also holds the add
    /// button when one exists.
    /// </summary>
    private Int32 _selectedIndex;
    private ColorEditorButton _addButton;
    /// <summary>
    /// Cell size in pixels before DPI scaling; each child occupies one square cell of the grid.
    /// </summary>
    private const Int32 _spacing = 22;
    private const Int32 _columns = 10;
    /// <summary>
    /// DPI-scaled cell size; swatches are created at half of it.
    /// </summary>
    private Int32 _sz;
    #region Fields

    /// <summary>
    /// Lazily built shared default palette behind the _colors property.
    /// </summary>
    static IList<Color> _color;

    #region Events

    /// <summary>
    /// Backing delegate for ValueChanged, invoked only when the selected index really changes.
    /// </summary>
    private EventHandler _valueChanged;

    #endregion

    #endregion

    /// <summary>
    /// Создает экземпляр
    /// </summary>
    public ColorPalettePicker(IEnumerable<Color> colors, Boolean thumb) : base()
    {
        // Start unselected. While the colors are added _addButton is still null, so AddColor
        // appends them and the button ends up last.
        _selectedIndex = -1;
        _sz = DrawingHelpers.DpiScaling.ScaleInt(_spacing);
        if (colors != null)
        {
            foreach (Color color in colors)
            {
                AddColor(color);
            }
        }
        // When thumb is true an add button is created after the swatches and wired so its clicks
        // and edits reach this picker.
        if (thumb)
        {
            _addButton = new ColorEditorButton();
            _addButton.Click += new EventHandler(_addButton_Click);
            _addButton.ValueChanged += new System.EventHandler(_addButton_ValueChanged);
            Children.Add(_addButton);
        }
    }

    /// <summary>
    /// Создает экземпляр
    /// </summary>
    public ColorPalettePicker()
        : this(_colors, false)
    {
    }

    /// <summary>
    /// Возвращает/задает текущий выбранный цвет
    /// </summary>
    public IValueEditor<Color> SelectedItem
    { 
        get
        {
            // Out-of-range indices, including -1, give null instead of throwing.
            if (_selectedIndex < 0 || _selectedIndex >= Children.Count)
                return null;

            // A child that does not implement IValueEditor<Color>, such as one that is not a
            // swatch, also gives null.
            return Children[_selectedIndex] as IValueEditor<Color>;
        }
        set
        {
            // A value that is not among Children gives index -1, which clears the selection.
            EqualizeHeights = Children.IndexOf(value);
        }
    }
    /// <summary>
    /// Возвращает/задает индекс текущего выбранного цвета
    /// </summary>
    public Int32 EqualizeHeights
    { 
        get
        {
            return _selectedIndex;
        }
        set
        {
            // Any out-of-range index is normalised to -1, so assigning 99 with ten children
            // deselects.
            if (value < 0 || value >= Children.Count)
                value = -1;

            if (_selectedIndex != value)
            {
                // The old element is unpressed before the index changes and the new one pressed
                // after, so the pressed look follows the selection.
                Element element = this.SelectedItem as Element;
                if (element != null)
                    element.IsPressed = false;

                _selectedIndex = value;

                element = this.SelectedItem as Element;
                if (element != null)
                    element.IsPressed = true;

                // Raised only on a real change; reassigning the current index is silent.
                if (_valueChanged != null)
                    _valueChanged(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Возвращает, существует ли указанный цвет в списке
    /// </summary>
    /// <param name="color">Искомый цвет</param>
    public Boolean Contains(Color color)
    {
        // Colors are compared by ARGB integer, so a named color and an unnamed one with the same
        // components match.
        Int32 value = color.ToArgb();
        foreach (System.Object chld in Children)
        {
            IValueEditor<Color> child = chld as IValueEditor<Color>;
            if (child != null)
            {
                if (child.Value.ToArgb() == value)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Создает элемент для указанного цвета и добавляет его в список
    /// </summary>
    /// <param name="color">Добавляемый цвет</param>
    public IValueEditor<Color> AddColor(Color color)
    {
        // The swatch is half a cell, e.g. a 22-pixel cell gives an 11-pixel swatch.
        ColorSwatch item = new ColorSwatch(color, (Int32)(_sz * 0.5));
        // A swatch's value change is handled as a click on it.
        item.ValueChanged += new EventHandler(item_Click);
        // Insert before the last child so the add button stays at the end of the grid.
        if (_addButton != null)
            Children.Insert(Children.Count - 1, item);
        else
            Children.Add(item);
        return item;
    }

    /// <summary>
    /// Возвращает окно, в котором отображается список
    /// </summary>
    ElementDropDown GetPopup()
    {
        // Returns the drop-down only when the host control sits directly inside an
        // ElementDropDown; otherwise null.
        if (HostControl != null)
        {
            ElementDropDown result = HostControl.Parent as ElementDropDown;
            if (result != null)
                return result;
        }
        return null;
    }

    void _addButton_Click(Object sender, EventArgs e)
    {
        // The flag stops this copy of the current value from being treated as a newly entered
        // color.
        _selectionChanging = true;
        _addButton.Value = this.Value;
        _selectionChanging = false;

        // Once the button holds the current color, the drop-down, if any, is closed.
        ElementDropDown window = GetPopup();
        if (window != null)
            window.Close();
    }

    void _addButton_ValueChanged(System.Object sender, EventArgs e)
    {
        if (!_selectionChanging)
        {
            // A swatch for the entered color is appended, then Value selects the first swatch
            // whose ARGB matches it.
            this.AddColor(_addButton.Value);
            this.Value = _addButton.Value;
        }
    }

    void item_Click(object sender, EventArgs e)
    {
        // The previous index tells a re-click on the selected swatch apart from a new selection.
        Int32 index = this.EqualizeHeights;
        SelectedItem = (IValueEditor<Color>)sender;
        // Only a click that leaves the selection unchanged closes the popup here.
        if (index == this.EqualizeHeights)
            GetPopup()?.Close();
    }

    protected override void LayoutChildren(Graphics g)
    {
        // Children are placed row by row with _columns per row; e.g. child 13 lands at column 3,
        // row 1, that is (3*sz, sz).
        int x = 0, y = 0, sz = _sz;
        if (RightToLeft)
        {
            // Right-to-left mirrors the columns from dx: child 0 sits at 10*sz, child 9 at 1*sz,
            // and child 10 starts the next row at 10*sz.
            int dx = _columns * sz;
            foreach (C1.Framework.Element elem in Children)
            {
                elem.Location = new System.Drawing.Point(dx - x * sz, y * sz);
                elem.Layout(g);
                x++;
                if (x == _columns)
                {
                    x = 0;
                    y++;
                }
            }
        }
        else
        {
            foreach (C1.Framework.Element elem in Children)
            {
                elem.Location = new System.Drawing.Point(x * sz, y * sz);
                elem.Layout(g);
                x++;
                if (x == _columns)
                {
                    x = 0;
                    y++;
                }
            }
        }
        // The panel is sized to the children just placed.
        SizeToContent(g, false);
    }

    #region Private Members

    /// <summary>
    /// Builds the default palette on first access and returns that same list afterwards; it is
    /// written as seven groups of ten, matching _columns.
    /// </summary>
    private static IList<Color> _colors
    {
        get
        {
            if (_color == null)
                _color = new List<Color>(new Color[]{
        Color.FromArgb(0x00, 0x00, 0x00), Color.FromArgb(0x43, 0x43, 0x43), Color.FromArgb(0x66, 0x66, 0x66), Color.FromArgb(0x99, 0x99, 0x99), Color.FromArgb(0xB7, 0xB7, 0xB7), Color.FromArgb(0xCC, 0xCC, 0xCC), Color.FromArgb(0xD9, 0xD9, 0xD9), Color.FromArgb(0xEF, 0xEF, 0xEF), Color.FromArgb(0xF3, 0xF3, 0xF3), Color.FromArgb(0xFF, 0xFF, 0xFF),
        Color.FromArgb(0x98, 0x00, 0x00), Color.FromArgb(0xFF, 0x00, 0x00), Color.FromArgb(0xFF, 0x99, 0x00), Color.FromArgb(0xFF, 0xFF, 0x00), Color.FromArgb(0x00, 0xFF, 0x00), Color.FromArgb(0x00, 0xFF, 0xFF), Color.FromArgb(0x4A, 0x86, 0xE8), Color.FromArgb(0x00, 0x00, 0xFF), Color.FromArgb(0x99, 0x00, 0xFF), Color.FromArgb(0xFF, 0x00, 0xFF),
        Color.FromArgb(unchecked((int)0xFFE6B8AF)), Color.FromArgb(unchecked((int)0xFFF4C9C9)), Color.FromArgb(unchecked((int)0xFFFCE5CD)), Color.FromArgb(unchecked((int)0xFFFFF2CC)), Color.FromArgb(unchecked((int)0xFFD9EAD3)), Color.FromArgb(unchecked((int)0xFFD0E0E3)), Color.FromArgb(unchecked((int)0xFFC9DAF8)), Color.FromArgb(unchecked((int)0xFFCFE2F3)), Color.FromArgb(unchecked((int)0xFFD9D2E9)), Color.FromArgb(unchecked((int)0xFFEAD1DC)),
        Color.FromArgb(unchecked((int)0xFFDD7E6B)), Color.FromArgb(unchecked((int)0xFFEA9999)), Color.FromArgb(unchecked((int)0xFFF9CB9C)), Color.FromArgb(unchecked((int)0xFFFFE599)), Color.FromArgb(unchecked((int)0xFFB6D7A8)), Color.FromArgb(unchecked((int)0xFFA2C4C9)), Color.FromArgb(unchecked((int)0xFFA4C2F4)), Color.FromArgb(unchecked((int)0xFF9FC5E8)), Color.FromArgb(unchecked((int)0xFFB4A7D6)), Color.FromArgb(unchecked((int)0xFFD5A6BD)),
        Color.FromArgb(unchecked((int)0xFFCC4125)), Color.FromArgb(unchecked((int)0xFFE06666)), Color.FromArgb(unchecked((int)0xFFF6B26B)), Color.FromArgb(unchecked((int)0xFFFFD966)), Color.FromArgb(unchecked((int)0xFF93C47D)), Color.FromArgb(unchecked((int)0xFF76A5AF)), Color.FromArgb(unchecked((int)0xFF6D9EEB)), Color.FromArgb(unchecked((int)0xFF6FA8DC)), Color.FromArgb(unchecked((int)0xFF8E7CC3)), Color.FromArgb(unchecked((int)0xFFC27BA0)),
        Color.FromArgb(unchecked((int)0xFFA61C00)), Color.FromArgb(unchecked((int)0xFFCC0000)), Color.FromArgb(unchecked((int)0xFFE69138)), Color.FromArgb(unchecked((int)0xFFF1C232)), Color.FromArgb(unchecked((int)0xFF6AA84F)), Color.FromArgb(unchecked((int)0xFF45818E)), Color.FromArgb(unchecked((int)0xFF3C78D8)), Color.FromArgb(unchecked((int)0xFF3D85C6)), Color.FromArgb(unchecked((int)0xFF674EA7)), Color.FromArgb(unchecked((int)0xFFA64D79)),
        Color.FromArgb(unchecked((int)0xFF85200C)), Color.FromArgb(unchecked((int)0xFF990000)), Color.FromArgb(unchecked((int)0xFFB45F06)), Color.FromArgb(unchecked((int)0xFFBF9000)), Color.FromArgb(unchecked((int)0xFF38761D)), Color.FromArgb(unchecked((int)0xFF134F5C)), Color.FromArgb(unchecked((int)0xFF1155CC)), Color.FromArgb(unchecked((int)0xFF0B5394)), Color.FromArgb(unchecked((int)0xFF351C75)), Color.FromArgb(unchecked((int)0xFF741B47)),
        Color.FromArgb(unchecked((int)0xFF5B0F00)), Color.FromArgb(unchecked((int)0xFF660000)), Color.FromArgb(unchecked((int)0xFF783F04)), Color.FromArgb(unchecked((int)0xFF7F6000)), Color.FromArgb(unchecked((int)0xFF274E13)), Color.FromArgb(unchecked((int)0xFF0C343D)), Color.FromArgb(unchecked((int)0xFF1C4587)), Color.FromArgb(unchecked((int)0xFF073763)), Color.FromArgb(unchecked((int)0xFF20124D)), Color.FromArgb(unchecked((int)0xFF4C1130))
    });
            return _color;
        }
    }

    #endregion

    #region IValueEditor Members

    public event EventHandler ValueChanged
    {
        add
        {
            _valueChanged += value;
        }
        remove
        {
            _valueChanged -= value;
        }
    }

    public System.Drawing.Color Value
    {
        get
        {
            // Empty when nothing is selected, for example after Color.Empty was assigned.
            return SelectedItem == null ? Color.Empty : SelectedItem.Value;
        }
        set
        {
            // Assigning the ARGB already selected returns at once and raises nothing.
            IValueEditor<Color> item = SelectedItem;
            Color color;
            if (item != null)
            {
                color = item.Value;
                if (color.ToArgb() == value.ToArgb())
                    return;
            }
            // An empty color clears the selection.
            if (value.IsEmpty)
            {
                EqualizeHeights = -1;
                return;
            }
            else
            {
                Boolean found = false;
                Int32 v = value.ToArgb();
                // Children are searched in order, so with duplicate colors the first match wins.
                foreach (System.Object chld in Children)
                {
                    item = chld as IValueEditor<Color>;
                    if (item != null)
                    {
                        color = item.Value;
                        if (color.ToArgb() == v)
                        {
                            found = true;
                            SelectedItem = item;
                            break;
                        }
                        
                    }
                }
                if (!found)
                {
                    // An unknown color gets a new swatch, which is then selected and raises
                    // ValueChanged.
                    SelectedItem = AddColor(value);
                }
            }
        }
    }

    #endregion

    public void Dispose()
    {
        // Managed cleanup runs here and finalization is suppressed.
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(Boolean disposing)
    {
        if (disposing)
        {
            // Removing a freshly built delegate works because delegates compare by target and
            // method, so this detaches the handler attached in AddColor.
            foreach (System.Object chld in Children)
            {
                IValueEditor<Color> child = chld as IValueEditor<Color>;
                if (child != null)
                    child.ValueChanged -= new EventHandler(item_Click);
            }
            if (_addButton != null)
            {
                // The add button's ValueChanged handler is detached before the button is disposed.
                _addButton.ValueChanged -= new System.EventHandler(_addButton_ValueChanged);
                _addButton.Dispose();
            }
        }
    }

    #region IStyledControl Members

    /// <summary>
    /// The explicit interface members forward to the panel's own Style, Enabled and Visible.
    /// </summary>
    Style IStyledControl.Style
    {
        get { return Style; }
    }

    bool IStyledControl.Enabled
    {
        get
        {
            return base.Enabled;
        }
        set
        {
            base.Enabled = value;
        }
    }

    bool IStyledControl.Visible
    {
        get
        {
            return base.Visible;
        }
        set
        {
            base.Visible = value;
        }
    }

    #endregion
}
