/*
 * Docks a hosted Windows Forms control to fill the panel and puts a text label along the bottom.
 * The HostedControl setter moves a RightToLeftChanged subscription from the old control to the new
 * one. Through that subscription the label follows the control's text direction. The styling
 * methods split the theme's rounded corners: the label keeps the bottom corners and the hosted
 * element keeps the top ones. Dispose only detaches the control from the host element.
 */
using C1.Framework;
using System;

internal class EditorHostPanel : DockPanel, IDisposable
{
    #region Field

    HostedControlElement _hostElement;
    TextElement _logoElement;

    #endregion// Field

    #region Constructors

    public EditorHostPanel()
    {
        _hostElement = new HostedControlElement();

        _logoElement = new TextElement();

        AddChild(_hostElement, System.Windows.Forms.DockStyle.Fill);
        AddChild(_logoElement, System.Windows.Forms.DockStyle.Bottom);
    }

    #endregion// Constructors

    #region Methods

    public bool LabelVisible
    {
        get { return _logoElement.Visible; }
        set { _logoElement.Visible = value; }
    }

    public System.Windows.Forms.Control HostedControl
    {
        get { return _hostElement.Control; }
        set
        {
            // Assigning the control that is already hosted does nothing, so its handler is never
            // subscribed twice.
            if (_hostElement.Control != value)
            {
                // Unsubscribes the outgoing control so that it no longer changes the label's
                // direction.
                if (_hostElement.Control != null)
                { _hostElement.Control.RightToLeftChanged -= hostConRightToLeftChanged; }

                _hostElement.Control = value;
                if (_hostElement.Control != null)
                { _hostElement.Control.RightToLeftChanged += hostConRightToLeftChanged; }
            }
        }
    }

    public void SetText(string val)
    {
        _logoElement.Text = val;
    }

    public void ApplyEditorStyle(Style style)
    { _hostElement.ApplyStyle(style); }
    
    public void ApplyLabelStyle(Style style)
    { _logoElement.Style = style;
        // The label keeps only the bottom corners of the style; the top ones are left to the
        // hosted element above it.
        _logoElement.Style.Corners = new Corners(0, 0, style.Corners.LeftBottom, style.Corners.RightBottom);
    }

    /// <summary>
    /// HostedControl must be an EditorControl here; any other control makes the casts throw
    /// InvalidCastException.
    /// </summary>
    public void ApplyStyleToHosted(Style style)
    {
        ((EditorControl)HostedControl).ItemPopup.ApplyStyle(style);
        ((EditorControl)HostedControl).ErrorPopup.ApplyStyle(style);
    }

    public void Dispose()
    {
        if (_hostElement.Control != null)
        { _hostElement.Control = null; }
    }

    private void hostConRightToLeftChanged(object sender, EventArgs e)
    {
        // Only RightToLeft.Yes makes the label right-to-left; both No and Inherit give false.
        _logoElement.RightToLeft = HostedControl.RightToLeft == System.Windows.Forms.RightToLeft.Yes ? true : false;
    }

    #endregion// Methods

}
