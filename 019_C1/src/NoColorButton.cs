/*
 * List entry that stands for no color: it always reports Color.Empty and raises ValueChanged when
 * clicked, so a host picker can handle the click as choosing an empty color. It draws its own hot
 * and pressed feedback from mouse events.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.RulesManager.Styles;
using o=C1.Win.RulesManager.Localization;

internal class NoColorButton : 
    StyledRowPanel,
    IValueEditor<Color>,
    IStyledControl
{
    private IconElement _icon;
    private TextElement _text;

    #region Events

    private EventHandler _valueChanged;

    #endregion

    /// <summary>
    /// Инициализирует экземпляр
    /// </summary>
    public NoColorButton()
    {
        HitTestable = true;
        // The hot, pressed and hot-pressed styles start as copies of the base style, so
        // ApplyStyles can give all four the same font.
        Style = new Style() { WordWrap = false, VerticalAlignment = Alignment.Center };
        Style.Hot = Style.Clone();
        Style.Pressed = Style.Clone();
        Style.HotPressed = Style.Clone();
        _icon = IconElement.CreateElement(IconExtensions.ToSquarePathIcon(IconCatalog.Instance.StopIfTrueCaption, 24));
        _icon.Size = DrawingHelpers.DpiScaling.ScaleSize(_icon.Size);
        _text = new TextElement(o.Strings.No);
        Children.Add(_icon);
        Children.Add(_text);
    }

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
            return Color.Empty;
        }
        set
        {
            // Any assignment only clears the pressed state; the value stays Empty.
            IsPressed = false;
        }
    }

    #endregion

    public override void ApplyStyles(RulesManagerStyles styles)
    {
        base.ApplyStyles(styles);
        if (styles != null)
        {
            Font font = styles.DropDowns.List.Font;
            this.Style.Font = font;
            this.Style.Hot.Font = font;
            Style.Pressed.Font = font;
            Style.HotPressed.Font = font;
            // The icon is tinted with the image button's default foreground color.
            _icon.Color = styles.Buttons.ImageButton.Default.ForeColor;
        }
    }

    protected override C1.Win.Themes.BaseC1FrameworkStyle CreateThemeStyle(RulesManagerStyles s)
    {
        return s?.Buttons.ImageButton;
    }

    public override void OnClick(EventArgs e)
    {
        // ValueChanged is raised with the caller's event args; there is no stored value to change.
        if (_valueChanged != null)
            _valueChanged(this, e);
    }

    public override void OnMouseEnter(EventArgs e)
    {
        ElementExtensions.ApplyHotState(this);
    }

    public override void OnMouseLeave(EventArgs e)
    {
        ElementExtensions.ClearHotState(this);
    }

    /// <summary>
    /// These empty overrides replace the base handling of these events with nothing.
    /// </summary>
    public override void OnMouseLeaveHover(EventArgs e)
    {
    }

    public override void OnMouseLostCapture(MouseEventArgs e)
    {
    }

    public override void OnLostFocus(EventArgs e)
    {
        // Losing focus drops the hot state.
        IsHot = false;
    }

    public override void OnMouseDown(MouseEventArgs e)
    {
        ElementExtensions.PressElement(this, e);
    }

    public override void OnMouseUp(MouseEventArgs e)
    {
        // Only a left-button release counts, and it becomes a click only when IsPressed is still
        // set; SetDirty(true) is called whether or not a click fired.
        if (e.Button == MouseButtons.Left)
        {
            if (IsPressed)
                OnClick(EventArgs.Empty);
            SetDirty(true);
        }
    }

    #region IStyledControl Members

    Style IStyledControl.Style
    {
        get { return Style; }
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
