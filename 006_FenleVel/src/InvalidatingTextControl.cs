/*
 * Repaints the control and all its children whenever focus or the mouse enters or leaves, so the
 * themed state shows at once. Also provides a static measurement of a text box's size.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

[ToolboxItem(false)]
internal class InvalidatingTextControl : ThemedControlBase
{
    public InvalidatingTextControl()
    {
    }

    protected override void OnEnter(EventArgs e)
    {
        Invalidate(true);
        base.OnEnter(e);
    }

    protected override void OnLeave(EventArgs e)
    {
        Invalidate(true);
        base.OnLeave(e);
    }

    protected override void OnMouseEnter(EventArgs e)
    {
        Invalidate(true);
        base.OnMouseEnter(e);
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        Invalidate(true);
        base.OnMouseLeave(e);
    }

    public static Size MeasureTextBox(string text, Font font, bool box)
    {
        Size ret = new Size();
        using (TextBox tb = new TextBox())
        {
            tb.Font = font;
            tb.Text = text;

            if (box)
            {
                tb.BorderStyle = BorderStyle.Fixed3D;
            }
            else
            {
                tb.BorderStyle = BorderStyle.None;
            }

            ret = tb.PreferredSize;

            // Empty or null text gets a fixed width of 24 pixels but keeps the text box's
            // preferred height.
            if (text == null || text.Length <= 0)
            {
                ret.Width = 24;
            }

            return ret;
        }
    }
}
