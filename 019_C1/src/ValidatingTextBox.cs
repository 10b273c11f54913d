/*
 * A row panel wrapping a text box element that raises EndEdit and switches to an error look when
 * invalid. Focus and mouse events on the inner text box set the panel's pressed and hot flags;
 * losing focus raises a final EndEdit. IsValid switches the panel's style between the theme's
 * invalid style and its normal theme style. Render draws a theme-defined underline chosen by
 * state. The panel is also its own IAccessibleItem, backed by a lazily created
 * TextBoxAccessibleObject.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using C1.Framework;
using C1.Win.RulesManager.Styles;
using C1.Win.Themes;

// text box element that reports edits and shows its validation state
internal class ValidatingTextBox : StyledRowPanel, ITextRuleEditor, IStyledControl, IAccessibleItem, IDisposable
{
    private AccessibleObject _accessibilityObject = null;
    private string _name;

    /// <summary>
    /// Starts true, so the first assignment of false applies the error colors.
    /// </summary>
    private bool _isValid;
    private TextBoxElement _labelElement;
    /// <summary>
    /// Optional child set through EditorSurface; IsChildIncluded returns false for it.
    /// </summary>
    private IRuleEditorSurface _iconElement;
    /// <summary>
    /// Underline theme cached by ApplyStyles for Render; null means no underline is drawn.
    /// </summary>
    private UnderlineStyle _nsl;
    /// <summary>
    /// While the text box has focus, this timer raises EndEdit once a second, so listeners keep
    /// up with typing before focus is lost.
    /// </summary>
    private Timer _timer;
    private const int _timerInterval = 1000;

    public event EventHandler EndEdit;
    public ValidatingTextBox()
    {
        _isValid = true;

        this._timer = new Timer();
        _timer.Interval = _timerInterval;
        _timer.Tick += timer_Tick;

        base.EqualizeWidths = true;
        this._labelElement = new TextBoxElement();
        this._labelElement.Style = new C1.Framework.Style();
        this._labelElement.Style.WordWrap = false;
        this._labelElement.TextBox.GotFocus += textBox_GotFocus;
        this._labelElement.TextBox.LostFocus += textBox_LostFocus;
        this._labelElement.TextBox.MouseEnter += textBox_MouseEnter;
        this._labelElement.TextBox.MouseLeave += textBox_MouseLeave;
        this.Children.Add(this._labelElement);

        // Each state gets its own Style object so SetErrorColor can write the invalid look into
        // each one separately.
        this.Style = new C1.Framework.Style();
        this.Style.Hot = new C1.Framework.Style();
        this.Style.Pressed = new C1.Framework.Style();
        this.Style.HotPressed = new C1.Framework.Style();
        this.Style.Disabled = new C1.Framework.Style();
    }

    public bool IsValid
    {
        get { return this._isValid; }
        set
        {
            // Only an actual change recolors the box.
            if (this._isValid != value)
            {
                this._isValid = value;
                if (_isValid)
                    ResetColor();
                else
                    SetErrorColor();
            }
        }
    }

    public IRuleEditorSurface EditorSurface
    {
        get
        {
            return _iconElement;
        }
        set
        {
            if (_iconElement != value)
            {
                // When the surface is replaced, the previous child is removed before the new one
                // is added.
                if (_iconElement != null)
                    this.Children.Remove(_iconElement);
                _iconElement = value;
                this.Children.Add(_iconElement);
            }
        }
    }

    public string Text
    {
        get { return this._labelElement.Text; }
        set
        {
            if (this._labelElement.Text != value)
            {
                this._labelElement.Text = value;
            }
        }
    }

    public TextBoxBase TextBox
    {
        get
        {
            return this._labelElement.TextBox;
        }
    }


    /// <summary>
    /// Without applied styles nothing is painted, but the invalid state is kept and ApplyStyles
    /// paints it later. The invalid style goes into the normal, hot, pressed and hot-pressed
    /// styles; Disabled is left as it is.
    /// </summary>
    private void SetErrorColor()
    {
        if (CurrentStyles == null)
            return;

        StateElementStyle invalid = this.CurrentStyles.TextBoxes.Invalid;
        invalid.ApplyToStyle(this.Style);
        invalid.ApplyToStyle(this.Style.Hot);
        invalid.ApplyToStyle(this.Style.Pressed);
        invalid.ApplyToStyle(this.Style.HotPressed);
        if (!this.IsDirty)
            this.SetDirty(true);
    }
    private void ResetColor()
    {
        if (CurrentStyles == null)
            return;

        // The theme styles are applied again, so the normal, hot, pressed and hot-pressed states
        // are all restored from the theme.
        base.ApplyStyles(this.CurrentStyles);
        // The text box theme style is then applied to the normal style only.
        BaseC1FrameworkStyle label = CreateThemeStyle(this.CurrentStyles);
        if (label != null)
            label.ApplyToStyle(this.Style);
        if (!this.IsDirty)
            this.SetDirty(true);
    }

    private void textBox_GotFocus(object sender, EventArgs e)
    {
        // Focus starts the periodic EndEdit timer and shows the pressed state.
        this._timer.Start();
        IsPressed = true;
    }
    private void textBox_LostFocus(object sender, EventArgs e)
    {
        // The timer stops before the final EndEdit, so no tick arrives after the focus-loss
        // report.
        this._timer.Stop();
        RaiseEndEdit();
        IsPressed = false;
    }
    private void timer_Tick(object sender, EventArgs e)
    {
        RaiseEndEdit();
    }

    private void RaiseEndEdit()
    {
        if (EndEdit != null)
            EndEdit(this, EventArgs.Empty);
    }

    private void textBox_MouseEnter(object sender, EventArgs e)
    {
        IsHot = true;
    }
    private void textBox_MouseLeave(object sender, EventArgs e)
    {
        IsHot = false;
    }

    public override void ApplyStyles(RulesManagerStyles styles)
    {
        // Stored before the base call. Afterwards an invalid box gets its error colors again,
        // because the base call applies the theme styles.
        _nsl = styles?.TextBoxes?.Underline;
        base.ApplyStyles(styles);
        if (!IsValid)
            this.SetErrorColor();
    }

    public override void Render(Graphics graphics, Rectangle clipRect)
    {
        base.Render(graphics, clipRect);
        // Nothing beyond the base drawing happens without an underline theme or in high-contrast
        // mode.
        if (_nsl == null) return;

        if (SystemInformation.HighContrast) return;

        // Priority order: disabled, then read-only, then focused, then hot, otherwise default.
        StateUnderlineStyle nsl = _nsl.Default;
        if (!IsEnabled)
            nsl = _nsl.Disabled;
        else if (this._labelElement.TextBox.ReadOnly)
            nsl = _nsl.Readonly;
        else if (this._labelElement.TextBox.Focused)
            nsl = _nsl.Focused;
        else if (IsHot)
            nsl = _nsl.Hot;

        int width = ScaleToDeviceDPI(nsl.Width);
        // A zero or negative width, or a fully transparent color, draws nothing.
        if (width <= 0) return;

        var color = nsl.Color;
        if (color == Color.Transparent || color.A == 0) return;

        int indent = ScaleToDeviceDPI(nsl.Indent);
        // A strip along the bottom of clipRect, inset by the indent on both sides. For example,
        // clipRect (0,0,100,30) with width 2 and indent 4 gives (4,28,92,2). It is drawn only if
        // it lies wholly inside clipRect.
        var rect = new Rectangle(clipRect.Left + indent, clipRect.Bottom - width, clipRect.Width - indent * 2, width);
        if (!clipRect.Contains(rect)) return;

        // The brush is disposed when the method returns.
        using var brush = new SolidBrush(color);
        graphics.FillRectangle(brush, rect);
    }

    protected override BaseC1FrameworkStyle CreateThemeStyle(RulesManagerStyles styles)
    {
        return styles?.TextBoxes;
    }

    protected override bool IsChildIncluded(Element e)
    {
        return e != _iconElement;
    }

    /// <summary>
    /// Mouse-up and capture loss are overridden with empty bodies, so the base handling of these
    /// events does not run for this panel.
    /// </summary>
    public override void OnMouseUp(MouseEventArgs e)
    {
    }
    public override void OnMouseLostCapture(MouseEventArgs e)
    {
    }

    #region IAccessibleItem
    Element IAccessibleItem.OwnerElement
    {
        get { return this; }
    }

    string IAccessibleItem.Description
    {
        get { return string.Empty; }
    }

    void IAccessibleItem.Select()
    {
        // Acts only when enabled and visible: it focuses the text box if needed and then selects
        // all its text.
        if (IsEnabled && IsVisible)
        {
            if (!TextBox.Focused)
                TextBox.Focus();

            TextBox.SelectAll();
        }
    }

    AccessibleRole IAccessibleItem.Role
    {
        get { return AccessibleRole.Text; }
    }

    ArrayList IAccessibleItem.Children
    {
        get { return null; }
    }

    AccessibleObject IAccessibleItem.Accessible
    {
        get
        {
            // Created on first request, then reused for this box.
            if (_accessibilityObject == null)
                _accessibilityObject = new TextBoxAccessibleObject(this);
            return _accessibilityObject;
        }
    }


    public string Name
    {
        get
        {
            // Returns "TextBox" until a name is set; setting null brings the default back.
            if (_name != null)
                return _name;
            return "TextBox";
        }
        set { this._name = value; }
    }

    string IAccessibleItem.Value
    {
        get
        {
            return this.Text;
        }
        set
        {
            // Writes from accessibility clients are ignored while the box is disabled or hidden.
            if (this.IsEnabled && this.IsVisible)
                this.Text = value;
        }
    }

    AccessibleStates IAccessibleItem.States
    {
        get
        {
            AccessibleStates states = AccessibleStates.None;

            // The only state reported is Unavailable, for a disabled or hidden box; otherwise it
            // is None.
            if (!this.IsEnabled || !this.IsVisible)
                states |= AccessibleStates.Unavailable;

            return states;
        }
    }

    /// <summary>
    /// Empty, so DoDefaultAction on the accessible object has no effect for this box.
    /// </summary>
    void IAccessibleItem.Activate()
    {
    }
    #endregion

    #region Dispose

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    /// <summary>
    /// Unhooks the four text box handlers and disposes the text box, then detaches the timer's tick
    /// handler before disposing the timer.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (this._labelElement?.TextBox != null)
            {
                this._labelElement.TextBox.GotFocus -= textBox_GotFocus;
                this._labelElement.TextBox.LostFocus -= textBox_LostFocus;
                this._labelElement.TextBox.MouseEnter -= textBox_MouseEnter;
                this._labelElement.TextBox.MouseLeave -= textBox_MouseLeave;
                this._labelElement.TextBox.Dispose();
            }
            if (this._timer != null)
            {
                this._timer.Tick -= timer_Tick;
                this._timer.Dispose();
            }
        }
    }

    #endregion

    #region IStyledControl
    /// <summary>
    /// The IStyledControl members forward to the panel's own Style, Enabled and Visible.
    /// </summary>
    C1.Framework.Style IStyledControl.Style
    {
        get
        {
            return Style;
        }
    }

    bool IStyledControl.Enabled
    {
        get
        {
            return Enabled;
        }
        set
        {
            Enabled = value;
        }
    }

    bool IStyledControl.Visible
    {
        get
        {
            return Visible;
        }
        set
        {
            Visible = value;
        }
    }
    #endregion
}
