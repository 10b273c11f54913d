/*
 * A button for one operator that shows the operator's symbol as a centered font icon, 16 pixels
 * square before DPI scaling. A left mouse down presses it. A left mouse up while pressed clicks
 * it, and the click calls the stored handler. The UpdateStyle(DynamicStyle) override picks the
 * button colors from the ImageButton theme by its pressed or hot state. OperatorPanel colors the
 * icon by matching the icon style's name.
 */
using System;
using C1.Framework;
using C1.Win.ExpressionEditor.UI;

internal class OperatorButton : C1.Framework.ButtonElement, IExpressionPanel
{

    #region Delegate

    /// <summary>
    /// Takes no arguments; OperatorPanel passes a lambda that sends the operator's text.
    /// </summary>
    public delegate void ClickHandler();

    #endregion  // Delegate

    #region Field

    ClickHandler _handler;
    OperatorPanel _parent;
    IconElement _iconElement;
    String _key;

    #endregion// Field

    #region Constructors

    public OperatorButton(string key, string text, OperatorPanel parent, ClickHandler handler)
    {
        _key = key;
        _parent = parent;
        _handler = handler;

        this.HitTestable = true;
        C1FontIcon icon = new C1FontIcon();
        icon.Text = text;

        _iconElement = IconElement.CreateElement(icon);
        _iconElement.Size = DpiScaler.CreateScaledSquareSize(16);

        // The name ImgeCell is what OperatorPanel.UpdateStyle looks for to color the icon; both
        // names must match.
        _iconElement.Style = new Style(this)
        {
            Name = "ImgeCell",
            HorizontalAlignment = Alignment.Center
        };

    Children.Add(_iconElement);

        UpdateStyle();
    }

    #endregion// Constructors

    #region Properties

    protected IconElement Icon
    {
        get { return _iconElement; }
        private set { _iconElement = value; }
    }
    public string Key
    {
        get { return _key; }
        private set { _key = value; }
    }

    public ClickHandler Click
    {
        get { return _handler; }
        set { _handler = value; }
    }

    public ExpressionEditorPanelTheme Theme
    {
        get { return _parent.Theme; }
    }


    #endregion

    #region Methods

    #region UpdateStyle

    public void UpdateStyle()
    {
        if (Style == null)
        { Style = new Style(this) { Name = "Button" }; }

        Theme.ImageButton.ApplyToStyle(Style);

        // The hot and pressed states keep the normal padding and margins, so the button does not
        // change size.
        Style.Hot.Padding = Style.Padding;
        Style.Hot.Margins = Style.Margins;
        Style.Pressed.Padding = Style.Padding;
        Style.Pressed.Margins = Style.Margins;

    }

    /// <summary>
    /// Pressed is checked before hot, so a pressed button under the mouse shows the pressed colors.
    /// Elements that are not OperatorButtons fall back to the base handling.
    /// </summary>
    protected override bool UpdateStyle(DynamicStyle style, Element elem)
    {
        OperatorButton e = elem as OperatorButton;
        if (e != null)
        {
            Style s = Theme.ImageButton.GetStyle();

            if (e.IsPressed)
            {
                s = s.Pressed;
            }
            else if (e.IsHot)
            {
                s = s.Hot;
            }

            style.BackBrushProvider = s.BackBrushProvider;
            style.ForeColor = s.ForeColor;
            style.Border = s.Border;
            style.BorderBrush = s.BorderBrush;

            return true;
        }

        return base.UpdateStyle(style, elem);
    }
    #endregion

    #region Event

    public override void OnClick(EventArgs e)
    {
        base.OnClick(e);
        // The handler is called with no null check, so Click must be set or the call throws
        // NullReferenceException.
        _handler();
    }

    public override void OnMouseEnter(EventArgs e)
    {
        IsHot = true;
        return;
    }

    public override void OnMouseLeave(EventArgs e)
    {
        // A focused button stays hot after the mouse leaves.
        if (!Focused)
        {
            IsHot = false;
        }
        return;
    }

    public override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
    {
        if (e.Button == System.Windows.Forms.MouseButtons.Left)
        {
            IsPressed = true;
        }
    }

    public override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
    {
        if (e.Button == System.Windows.Forms.MouseButtons.Left)
        {
            // A click fires only when the left button is released after a left press on this
            // button; the pressed state is then cleared either way.
            if (IsPressed)
            {
                OnClick();
            }

            IsPressed = false;
        }
    }
    #endregion// Event

    #endregion// Methods

}
