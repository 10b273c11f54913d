/*
 * A radio button drawn entirely by the theme renderer for the chosen forms style and zoom, which
 * exposes its checked state as a generic value with a change event. The button checks itself in
 * OnClick rather than through the base class, so SuppressAutoCheck can stop a click from checking
 * it. Pressed state is tracked from both the mouse and the Space key, so the pressed look appears
 * either way. Each change to Checked raises ValueChanged through one delegate that the public
 * event and the interface event share.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.FenleVel;

[ToolboxItem(false)]
internal class ThemedRadioButton : RadioButton, IValueProvider, IScalableControl
{
    /// <summary>
    /// Nesting counter changed by SuspendUpdate and ResumeUpdate, so calls must come in pairs.
    /// </summary>
    private int _updating;
    private bool _pressed = false;

    private FormsStyleEnum _style;
    private bool _suppressAutoCheck;
    private EventHandler _valueChanged;
    private double _zoom = 1.0;
    private int _itemIndex = -1;

    public ThemedRadioButton()
    {
        // User painting with double buffering hands all drawing to OnPaint without flicker.
        SetStyle(ControlStyles.UserPaint, true);
        SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        TabStop = true;
        // With AutoCheck off, the base class neither checks this button on a click nor clears
        // sibling radio buttons. OnClick sets Checked itself.
        AutoCheck = false;
    }

    protected void SuspendUpdate()
    {
        _updating++;
    }

    protected void ResumeUpdate()
    {
        _updating--;
    }

    protected virtual void OnValueChanged()
    {
        if (_valueChanged != null)
        {
            _valueChanged(this, EventArgs.Empty);
        }
    }

    protected override void OnCheckedChanged(EventArgs e)
    {
        base.OnCheckedChanged(e);
        // Every change of Checked, whether from a click, from code or from the interface setter,
        // reaches ValueChanged subscribers here.
        OnValueChanged();
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        if (e.KeyData == Keys.Space && e.Modifiers == Keys.None)
        {
            _pressed = true;
            Invalidate();
        }

        base.OnKeyDown(e);
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
        if (e.KeyData == Keys.Space && e.Modifiers == Keys.None)
        {
            _pressed = false;
            Invalidate();
        }

        base.OnKeyUp(e);
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        _pressed = true;
        Invalidate();
        base.OnMouseDown(e);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        _pressed = false;
        Invalidate();
        base.OnMouseUp(e);
    }

    protected override void OnClick(EventArgs e)
    {
        if (!_suppressAutoCheck)
        {
            Checked = true;
        }
        base.OnClick(e);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        // Default colors are passed as Color.Empty so the renderer can tell them apart from colors
        // set explicitly. The parent's back color and the zoom are also passed for the surrounding
        // area and the scale.
        Renderer.DrawCheckRadioButton(Handle, e.Graphics,
            ClientRectangle, CurrentState,
            BackColor == Control.DefaultBackColor ? Color.Empty : BackColor,
            ForeColor == Control.DefaultForeColor ? Color.Empty : ForeColor,
            Text, Font, Parent.BackColor, TextAlign, CheckAlign, _zoom);
    }

    protected void ApplyFormsStyle(FormsStyleEnum s)
    {
        _style = s;

        // Calling Update after Invalidate repaints immediately instead of waiting for the next
        // paint message.
        Invalidate();
        Update();
    }

    protected ThemeRenderer Renderer
    {
        get
        {
            return ThemeRenderer.Get(_style);
        }
    }

    protected ControlVisualState CurrentState
    {
        get
        {
            ControlVisualState state = ControlVisualState.Normal;

            if (!Enabled)
            {
                state |= ControlVisualState.Disabled;
            }

            if (Focused)
            {
                state |= ControlVisualState.Focused;
            }

            if (ControlHelpers.IsMouseOver(this))
            {
                state |= ControlVisualState.Hot;
            }

            if (_pressed)
            {
                state |= ControlVisualState.Pressed;
            }

            if (IsDefault)
            {
                state |= ControlVisualState.Default;
            }

            if (Checked)
            {
                state |= ControlVisualState.Checked;
            }
            else
            {
                state |= ControlVisualState.Unchecked;
            }

            return state;
        }
    }

    public virtual void SetBounds(int x, int y, int width, int height, double zoom)
    {
        Rectangle layout = Bounds;

        if (x == layout.X && y == layout.Y &&
            width == layout.Width && height == layout.Height &&
            Math.Abs(zoom - _zoom) < 0.000001)
        {
            return;
        }

        // Only the zoom is stored, for OnPaint to use. No layout step follows.
        _zoom = zoom;
        SetBounds(x, y, width, height);
    }

    public static Size MeasurePreferredSize(string text, Font font,
        ContentAlignment textAlign, ContentAlignment checkAlign)
    {
        // A throwaway stock RadioButton supplies the size, so the result is the standard control's
        // preferred size, not one produced by the theme renderer.
        using (RadioButton rb = new RadioButton())
        {
            rb.Text = text;
            rb.Font = font;
            rb.TextAlign = textAlign;
            rb.CheckAlign = checkAlign;
            return rb.PreferredSize;
        }
    }

    public bool SuppressAutoCheck
    {
        get
        {
            return _suppressAutoCheck;
        }
        set
        {
            _suppressAutoCheck = value;
        }
    }

    public double ScaleFactor
    {
        get
        {
            return _zoom;
        }
    }

    public FormsStyleEnum FormsStyle
    {
        get
        {
            return _style;
        }
        set
        {
            if (_style == value)
            {
                return;
            }

            ApplyFormsStyle(value);
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool ReservedFlag
    {
        // Always reads false, and the setter discards its value. The attributes hide the property
        // from editor member lists and keep the designer from serializing it.
        get
        {
            return false;
        }
        set
        {
        }
    }

    public int ItemIndex
    {
        get
        {
            return _itemIndex;
        }
        set
        {
            // The default is -1, and any new value repaints the button.
            if (_itemIndex != value)
            {
                _itemIndex = value;
                Invalidate();
            }
        }
    }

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

    #region ** IValue

    event EventHandler IValueProvider.ValueChanged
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

    object IValueProvider.Value
    {
        get
        {
            return Checked;
        }
        set
        {
            // A value that is not a bool throws InvalidCastException, and null throws
            // NullReferenceException during unboxing.
            Checked = (bool)value;
        }
    }
    #endregion
}
