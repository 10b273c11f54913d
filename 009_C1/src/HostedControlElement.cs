/*
 * Hosts a Windows Forms control as an element and copies chosen colors, font, border and spacing
 * from a given style onto its own style. It keeps only the top corners and pushes the back color
 * onto the control.
 */
using C1.Framework;
using System.Windows.Forms;

internal class HostedControlElement : ControlHostElement
{
    public HostedControlElement()
    {
        SetFlags((ElementFlags)49566, true);
    }

    public void ApplyStyle(Style style)
    {
        if (Style == null)
        { Style = new Style(); }

        Style.ForeColor = style.ForeColor;
        Style.Font = style.Font;
        Style.Border = style.Border;
        Style.BackColor = style.BackColor;
        Style.BorderColor = style.BorderColor;
        Style.Margins = style.Margins;
        Style.Padding = style.Padding;
        // The bottom corners are zeroed because the label docked below owns them.
        Style.Corners = new Corners(style.Corners.LeftTop, style.Corners.RightTop,0,0);
        if (Control != null)
        {
            // An empty or Transparent back color resets the control to its default instead of
            // assigning that color.
            if (Style.BackColor.IsEmpty || Style.BackColor == System.Drawing.Color.Transparent)
            {
                Control.ResetBackColor();
            }
            else
            {
                Control.BackColor = Style.BackColor;
            }
        }

        SetDirty(true);
    }

}
