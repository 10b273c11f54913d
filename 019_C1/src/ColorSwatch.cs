/*
 * Round color chip used as a value editor: its Value is its background color, a mouse-up presses
 * it and a click raises ValueChanged. Its hot style begins as a copy of the normal style, and
 * ApplyStyles then gives the hot border its own color. While the chip is pressed, Render draws a
 * check mark over the fill.
 */
using System;
using C1.Framework;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.RulesManager.Styles;

/// <summary>
/// Round color chip of diameter radius * 2 that raises ValueChanged when clicked and draws a check
/// mark while pressed.
/// </summary>
internal class ColorSwatch : Element, IValueEditor<Color>, IStyledControl
{
    public event EventHandler ValueChanged;

    public ColorSwatch(Color color, int radius)
    {
        this.HitTestable = true;
        int size = radius * 2;
        this.Size = new Size(size, size);
        int border = 1;
        // The 1-pixel border is taken out of the corner radius, e.g. radius 10 gives a 20×20 chip
        // with corners of 9.
        radius -= border;
        this.Style = new Style()
        {
            Border = border,
            BackColor = color,
            Corners = new Corners(radius),
            BorderColor = Color.Transparent
        };
        // Cloned after the base style is complete, so hot and normal look alike until ApplyStyles
        // sets a separate hot border color.
        this.Style.Hot = this.Style.Clone();
    }

    public Color Value
    {
        get
        {
            return this.Style.BackColor;
        }
        set
        {
            this.Style.BackColor = value;
        }
    }

    public void ApplyStyles(RulesManagerStyles s)
    {
        this.Style.BorderColor = s.Buttons.ImageButton.Default.ForeColor;
        this.Style.Hot.BorderColor = s.Buttons.ImageButton.Pressed.ForeColor;
        this.SetDirty();
    }
    
    public override void Render(Graphics g, Rectangle rt)
    {
        base.Render(g, rt);
        if (this.IsPressed)
        {
            // The pen contrasts with the fill: fills brighter than 0.5 get a black tick and darker
            // ones a white tick.
            using (var p = new Pen(
                this.Style.BackColor.GetBrightness() > 0.5f ? Color.Black : Color.White,
                1.8f))
            {
                // The tick scales with the height: for a 24×24 rect h = 8 and w = 4, giving points
                // (6,12), (10,16) and (18,8) from the top-left, a short stroke down and then a
                // longer one up.
                var h = rt.Height / 3.0f;
                var w = h / 2.0f;
                var p1 = new PointF(rt.X + rt.Width / 4.0f, rt.Y + h + w);
                var p2 = new PointF(p1.X + w, p1.Y + w);
                var p3 = new PointF(p2.X + h, p2.Y - h);

                g.DrawLines(p, new PointF[] { p1, p2, p3 });
            }
        }
    }

    #region Events
    public override void OnClick(EventArgs e)
    {
        if (this.ValueChanged != null)
        {
            this.ValueChanged(this, e);
        }
    }

    public override void OnMouseEnter(EventArgs e)
    {
        ElementExtensions.ApplyHotState(this);
    }

    public override void OnMouseLeave(EventArgs e)
    {
        ElementExtensions.ClearHotState(this);
    }

    public override void OnMouseLeaveHover(EventArgs e)
    {
    }

    public override void OnMouseLostCapture(MouseEventArgs e)
    {
    }

    public override void OnMouseDown(MouseEventArgs e)
    {
    }

    public override void OnLostFocus(EventArgs e)
    {
        this.IsHot = false;
    }

    public override void OnMouseUp(MouseEventArgs e)
    {
        ElementExtensions.PressElement(this, e);
    }
    #endregion

    Style IStyledControl.Style
    {
        get
        {
            return base.Style;
        }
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
}
