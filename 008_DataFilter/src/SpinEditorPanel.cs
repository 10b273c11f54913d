/*
 * Builds a numeric spin editor from a text box and two repeat arrow buttons laid out beside it,
 * with Value as the single stored number. Arrow clicks, the Up and Down keys and the mouse wheel
 * all go through Increment and Decrement, which add or subtract Step through Value. The Value
 * setter rewrites the text and raises ValueChanged only when the number actually changes. Typed
 * text is parsed back into Value on Enter or on focus loss, while the inner text box blocks keys
 * that cannot form a number. ApplyTheme fills the state styles that UpdateStyle chooses among, so
 * it must run before the panel's own style is resolved.
 */
using C1.Framework;
using C1.Win.DataFilter;
using C1.Win.DataFilter.Styles;
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

/// <summary>
/// Up arrow: each click adds Step to the owning panel's value before the base click handling runs.
/// </summary>
class IncrementButton : SpinArrowElement
{
    public IncrementButton(SpinEditorPanel panel) : base(panel)
    {
    }

    protected override void OnClick()
    {
        Spinner.Increment();
        base.OnClick();
    }
}

/// <summary>
/// Down arrow: each click subtracts Step from the owning panel's value before the base click
/// handling runs.
/// </summary>
class DecrementButton : SpinArrowElement
{
    public DecrementButton(SpinEditorPanel panel) : base(panel)
    {
    }

    protected override void OnClick()
    {
        Spinner.Decrement();
        base.OnClick();
    }
}

/// <summary>
/// Common base for the two arrows; it holds the panel they change.
/// </summary>
class SpinArrowElement : RepeatButtonElement
{
    SpinEditorPanel panel;
    public SpinArrowElement(SpinEditorPanel panel)
    {
        this.panel = panel;
    }

    protected SpinEditorPanel Spinner
    {
        get
        {
            return panel;
        }
        private set
        {
            panel = value;
        }
    }
}

class SpinEditorPanel : BasePanel
{
    #region Ctor

    /// <summary>
    /// Starts at 0; the text box and the ValueChanged event are driven from this field.
    /// </summary>
    private double _value;
    SpinArrowElement _spinArrowUp;
    SpinArrowElement _spinArrowDown;
    bool _showSpinArrow;
    private Style _defaultStyle;
    private Style _hotStyle;
    private Style _hotSelectedStyle;
    private Style _selectedStyle;
    private Style _focusedStyle;
    /// <summary>
    /// Step size, 0 until Step is set; while it is 0, Increment and Decrement leave Value unchanged
    /// and raise nothing.
    /// </summary>
    private double _delta;
    readonly SpinTextBoxElement _textBox;

    public SpinEditorPanel()
    {
        Style = new Style(this);
        Style.Name = "EditorElement";

        _textBox = new SpinTextBoxElement(this)
        {
            Style = new Style()
            {
                WordWrap = false
            }
        };

        _spinArrowUp = new IncrementButton(this)
        {
            Style = new Style(this)
            {
                Name = "SpinArrowUp",
                BackImageAlignment = C1.Framework.ImageAlignment.CenterCenter,
                BackImageScaling = C1.Framework.ImageScaling.Clip
            }
        };

        // The up arrow gets only a left border to separate it from the text; the down arrow adds a
        // top border to split it from the up arrow.
        _spinArrowUp.Style.Border = new Thickness(1, 0, 0, 0);

        _spinArrowDown = new DecrementButton(this)
        {
            Style = new Style(this)
            {
                Name = "SpinArrowDown",
                BackImageAlignment = C1.Framework.ImageAlignment.CenterCenter,
                BackImageScaling = C1.Framework.ImageScaling.Clip
            }
        };

        _spinArrowDown.Style.Border = new Thickness(1, 1, 0, 0);

        // Child order is text box, up arrow, down arrow.
        Children.Add(_textBox);
        Children.Add(_spinArrowUp);
        Children.Add(_spinArrowDown);

        // Fills the text box with the starting value of 0 without raising ValueChanged.
        OnValueChanged(_value);
    }

    #endregion

    #region ** properties

    public double Step
    {
        get { return _delta; }
        set { _delta = value; }
    }

    protected DataFilterTheme Theme
    {
        get
        {
            return ((DataFilterPanel)GetParentOfType(typeof(DataFilterPanel))).Theme;
        }
    }

    public int SpinWidth
    {
        get { return _spinArrowWidth; }
        set { _spinArrowWidth = value; }
    }
    /// <summary>
    /// Arrow column width in pixels, 15 by default; LayoutChildren subtracts it from the text box
    /// width.
    /// </summary>
    private int _spinArrowWidth = 15;

    public bool ShowSpinButtons
    {
        get { return _showSpinArrow; }
        set
        {
            // Only a real change marks the panel dirty, so repeated sets do not force a relayout.
            if (_showSpinArrow != value)
            {
                _showSpinArrow = value;
                SetDirty(true);
            }
        }
    }

    public double Value
    {
        get { return _value; }
        set
        {
            // Equal values are ignored, so setting the same number neither rewrites the text nor
            // raises ValueChanged. The text is updated before the event, so handlers see matching
            // text.
            if (_value != value)
            {
                _value = value;
                OnValueChanged(value);
                OnValueChanged();
            }
        }
    }

    public SpinTextBoxElement TextBox
    {
        get
        {
            return _textBox;
        }
    }

    private void OnValueChanged(double newValue)
    {
        // Formatted in the current culture, the same culture Commit parses with, so the text reads
        // back. For example, 1.5 shows as "1,5" under a culture that uses a comma as the decimal
        // separator.
        TextBox.Text = newValue.ToString(CultureInfo.CurrentCulture);
    }

    #endregion

    #region ** styles

    protected override bool UpdateStyle(DynamicStyle dynamicStyle, Element element)
    {
        Color backColor, borderColor, foreColor;

        // Arrow glyph colours follow the state of the element being styled, not the state of the
        // panel.
        GetBackgroundColors(element, out backColor, out borderColor, out foreColor);

        if (dynamicStyle.Name == "SpinArrowUp")
        {
            //get arrow from the one of the calendar or editor
            DataFilterPanel visualizer = (DataFilterPanel)GetParentOfType(typeof(DataFilterPanel));
            // The enclosing DataFilterPanel draws the arrow glyph in the theme's arrow colours for
            // the current state.
            dynamicStyle.BackImage = visualizer.GetImage(Glyphs.SpinArrowUp, backColor, borderColor, foreColor, GlyphSize.Small);
            return true;
        }
        else if (dynamicStyle.Name == "SpinArrowDown")
        {   //get arrow from the one of the calendar or editor
            DataFilterPanel visualizer = (DataFilterPanel)GetParentOfType(typeof(DataFilterPanel));
            dynamicStyle.BackImage = visualizer.GetImage(Glyphs.SpinArrowDown, backColor, borderColor, foreColor, GlyphSize.Small);
            return true;
        }
        else if (dynamicStyle.Name == "EditorElement")
        {
            // The default editor look comes first, then the first matching state overrides it:
            // focused, pressed and hot, pressed, hot. _defaultStyle has no null check, so
            // ApplyTheme must run first.
            dynamicStyle.BackBrushProvider = _defaultStyle.BackBrushProvider;
            dynamicStyle.BorderBrush = _defaultStyle.BorderBrush;
            dynamicStyle.Border = _defaultStyle.Border;
            dynamicStyle.ForeColor = _defaultStyle.ForeColor;

            // only for focused state
            if ((object)_focusedStyle != null)
            {
                // Focus is read from the native text box; a focused editor gets only the focus
                // border and keeps its default background.
                if ((_textBox.TextBox != null) && _textBox.TextBox.IsHandleCreated && _textBox.TextBox.Focused)
                {
                    dynamicStyle.BorderBrush = _focusedStyle.BorderBrush;
                    dynamicStyle.Border = _focusedStyle.Border;
                    return true;
                }
            }

            // check for hot and pressed state
            if (IsPressed && IsHot)
            {
                dynamicStyle.BackBrushProvider = _hotSelectedStyle.BackBrushProvider;
                dynamicStyle.BorderBrush = _hotSelectedStyle.BorderBrush;
                dynamicStyle.ForeColor = _hotSelectedStyle.ForeColor;
                return true;
            }

            // check for pressed state
            if (IsPressed)
            {
                dynamicStyle.BackBrushProvider = _selectedStyle.BackBrushProvider;
                dynamicStyle.BorderBrush = _selectedStyle.BorderBrush;
                dynamicStyle.ForeColor = _selectedStyle.ForeColor;
                return true;
            }

            // check for hot state
            if (IsHot)
            {
                dynamicStyle.BackBrushProvider = _hotStyle.BackBrushProvider;
                dynamicStyle.BorderBrush = _hotStyle.BorderBrush;
                dynamicStyle.ForeColor = _hotStyle.ForeColor;
                return true;
            }

            return true;
        }
        else
        {
            return base.UpdateStyle(dynamicStyle, element);
        }
    }
    #endregion

    #region ** layout

    public override void Layout(Graphics g)
    {
        // Lays out only when dirty and clears the flag afterwards, so later calls do nothing until
        // something marks the panel dirty again.
        if (IsDirty)
        {
            SizeToParent();
            LayoutChildren(g);
            SetDirty(false);
        }
    }

    /// <summary>
    /// Places the text box across the panel minus the arrow column and stacks the two arrows in
    /// that column, splitting the text box height between them. The panel's final height becomes
    /// the text box height.
    /// </summary>
    protected override void LayoutChildren(Graphics g)
    {
        bool rightToLeft = RightToLeft;
        Rectangle rect = Bounds;

        // width of the spinner arrow
        int width = ShowSpinButtons ? SpinWidth : 0;

        // reduce the width by the 'width' parameter
        if (_textBox.IsDirty)
        {
            // A dirty text box is measured first and grown by this panel's render-style insets, so
            // its height includes room for the borders.
            _textBox.Layout(g);

            // reserve space for the borders
            Style style = this.RenderStyle;
            Size size = _textBox.Size;

            size = style.Inflate(size);
            _textBox.SetSize(size);
            _textBox.SetDirty(false);
        }

        // since the text edit is always smaller than panel
        // we have to set hight based on data element
        rect.Height = _textBox.Height;
        // The text box spans the panel width minus the arrow column: with a width of 120 and
        // SpinWidth 15 it is 105 wide; with the arrows hidden it takes all 120.
        _textBox.SetSize(rect.Width - width, rect.Height);

        // adjust the location based on the
        // RightToLeft mode
        if (rightToLeft)
        {
            // In right-to-left mode the arrow column is on the left, so the text box starts after
            // it.
            _textBox.Location = new Point(width, 0);
        }
        else
        {
            _textBox.Location = new Point(0, 0);
        }

        // Arrow width drops by the padding on the outer side: 15 with a right padding of 1 gives
        // 14.
        width = width - (rightToLeft ? Style.Padding.Left : (Style.Padding.Right));

        // Each arrow gets half the text box height, and the up arrow also loses the top padding. A
        // height of 22 with top padding 1 puts the up arrow at y 1 with height 10 and the down
        // arrow at y 11 with height 11.
        int _height = rect.Height / 2;

        // render spin arrows
        _spinArrowUp.Layout(g);
        _spinArrowUp.SetSize(width, _height - Style.Padding.Top);
        if (rightToLeft)
        {
            _spinArrowUp.Location = new Point(0, Style.Padding.Top);
        }
        else
        {
            // In left-to-right mode the arrow sits right after the text box's right edge.
            _spinArrowUp.Location = new Point(_textBox.Bounds.Right, Style.Padding.Top);
        }

        _spinArrowDown.Layout(g);
        _spinArrowDown.SetSize(width, _height);
        if (rightToLeft)
        {
            _spinArrowDown.Location = new Point(0, _height);
        }
        else
        {
            _spinArrowDown.Location = new Point(_textBox.Bounds.Right, _height);
        }

        // set the correct size of the element
        SetSize(rect.Size);

        // Children are marked clean so the next layout does not redo them.
        _textBox.SetDirty(false);
        _spinArrowUp.SetDirty(false);
        _spinArrowDown.SetDirty(false);
    }

    #endregion

    #region ** implementation

    /// <summary>
    /// Goes through Value so text and ValueChanged stay in sync.
    /// </summary>
    public void Increment()
    {
        Value += Step;
    }

    /// <summary>
    /// Same as Increment with the sign reversed.
    /// </summary>
    public void Decrement()
    {
        Value -= Step;
    }

    /// <summary>
    /// State styles are created once and refilled on each call. The focus style is rebuilt with a
    /// two-pixel border in the focus colour, or dropped when the theme hides focus borders.
    /// </summary>
    public void ApplyTheme(DataFilterTheme style)
    {
        // apply global presenter style
        style.Editor.ApplyToStyle(Style);

        // appy editor style
        if (_defaultStyle == null)
        {
            _defaultStyle = new Style();
        }
        style.Editor.ApplyToStyle(_defaultStyle);

        // apply hot style
        if (_hotStyle == null)
        {
            _hotStyle = new Style();
        }
        style.Editor.Hot.ApplyToStyle(_hotStyle);

        // apply selected style
        if (_selectedStyle == null)
        {
            _selectedStyle = new Style();
        }
        style.Editor.Selected.ApplyToStyle(_selectedStyle);

        // apply hotselected style
        if (_hotSelectedStyle == null)
        {
            _hotSelectedStyle = new Style();
        }

        style.Editor.HotSelected.ApplyToStyle(_hotSelectedStyle);

        if (style.ShowFocusBorder)
        {
            if (_focusedStyle == null)
            {
                _focusedStyle = new Style();
            }
            _focusedStyle.BorderColor = style.FocusBorderColor;
            _focusedStyle.Border = new Thickness(2);
        }
        else
        {
            _focusedStyle = null;
        }

        // Marks the panel dirty so layout and style run again with the new theme.
        SetDirty(true);
    }

    private void GetBackgroundColors(Element element, out Color backColor, out Color borderColor, out System.Drawing.Color foreColor)
    {
        Style style;
        // Pressed wins over hot, so a pressed arrow under the pointer uses the pressed colours.
        if (element.IsPressed)
        {
            style = Theme.Editor.Arrow.Pressed.GetStyle();
        }
        else if (element.IsHot)
        {
            style = Theme.Editor.Arrow.Hot.GetStyle();
        }
        else
        {
            style = Theme.Editor.Arrow.GetStyle();
        }

        backColor = style.BackColor;
        borderColor = style.BorderColor;
        foreColor = style.ForeColor;
    }

    #endregion

    #region ** events

    /// <summary>
    /// ValueChanged is the public face of this private handler list.
    /// </summary>
    private EventHandler _valueChanged;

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

    /// <summary>
    /// Raises the public ValueChanged event; nothing happens when no handler is attached.
    /// </summary>
    protected void OnValueChanged()
    {
        if (_valueChanged != null)
        {
            _valueChanged(this, EventArgs.Empty);
        }
    }

    #endregion
}
/// <summary>
/// Text part of SpinEditorPanel: it forwards the mouse wheel and arrow keys to the panel and
/// commits typed text to its Value.
/// </summary>
class SpinTextBoxElement : TextBoxElement
{
    private class NumericTextBoxControl : EditorTextBox
    {
        /// <summary>
        /// Blocks a key unless it is a control key, a digit, the first decimal separator, or a
        /// minus typed at the start.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // The decimal separator accepted here is the current culture's currency decimal
            // separator.
            string s = CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
            bool decimalExists = Text.Contains(s);
            bool enteringDecimal = e.KeyChar.ToString() == s;
            bool enteringMinus = e.KeyChar == '-';
            // A minus is allowed at position 0 only when the text has no minus yet or a selection
            // is active. With "12" and the caret at 0, '-' is accepted; with "-12" and no
            // selection it is blocked.
            bool inFirstPosition = SelectionStart == 0 && (!Text.Contains("-") || SelectionLength > 0);

            if (!char.IsControl(e.KeyChar) && !char.IsNumber(e.KeyChar))
            {
                if (!enteringDecimal || decimalExists)
                {
                    if (!(enteringMinus && inFirstPosition))
                    { e.Handled = true; }
                }
            }

            // Base handling still runs after the decision; setting Handled to true keeps the
            // character from being inserted.
            base.OnKeyPress(e);
        }
    }

    SpinEditorPanel _spin;

    #region ctor

    public SpinTextBoxElement(SpinEditorPanel spinPanel)
    {
        _spin = spinPanel;

        // Hit-testable and focusable, so clicks reach it and OnGotFocus can hand focus to the
        // native control.
        HitTestable = true;
        Focusable = true;
    }

    #endregion

    #region keydown

    public override void OnGotFocus(EventArgs e)
    {
        base.OnGotFocus(e);

        // ensure that control is shown if 
        // XView is used
        ((XView)HostControl).ScrollIntoView(this);

        // Moves keyboard focus to the native text box so typing goes there.
        Control.Focus();
    }

    public override void OnLostFocus(EventArgs e)
    {
        base.OnLostFocus(e);

        // Leaving the box commits the typed text, just as Enter does.
        Commit();
    }

    public override bool OnMouseWheel(MouseEventArgs e)
    {
        // The wheel changes the value only while spin buttons are shown, and any non-positive
        // delta decrements. Returning false leaves the wheel to other handling.
        if (_spin.ShowSpinButtons)
        {
            if (e.Delta > 0)
            {
                _spin.Increment();
            }
            else
            {
                _spin.Decrement();
            }
            return true;
        }

        return false;
    }

    public override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);

        // Enter commits and is consumed; Up and Down step only when spin buttons are shown and
        // otherwise pass through.
        if (e.KeyCode == Keys.Enter)
        {
            Commit();
            e.Handled = true;
        }
        else if (e.KeyCode == Keys.Up)
        {
            if (_spin.ShowSpinButtons)
            {
                _spin.Increment();
                e.Handled = true;
            }
        }
        else if (e.KeyCode == Keys.Down)
        {
            if (_spin.ShowSpinButtons)
            {
                _spin.Decrement();
                e.Handled = true;
            }
        }
    }

    private void Commit()
    {
        double value = _spin.Value;

        // try to convert it to a double
        NumberStyles style = NumberStyles.Number;

        // Parses with NumberStyles.Number in the current culture, so group separators and a
        // leading sign are accepted; "1,234.5" under an English culture sets 1234.5. On failure,
        // Value keeps its old number and the text stays as typed.
        if (double.TryParse(Text, style, CultureInfo.CurrentCulture.NumberFormat, out value))
        {
            _spin.Value = value;
        }
    }

    protected override TextBox CreateTextBoxControl()
    {
        // Supplies the key-filtering text box in place of the default one.
        return new NumericTextBoxControl();
    }
    #endregion
}
