/*
 * Static helpers for themed controls: a test of whether the cursor is over a control, scaling of
 * points and sizes by a ratio with rounding, and drawing a one-pixel rectangle outline.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

internal static class ControlHelpers
{
    public static bool IsMouseOver(Control control)
    {
        if (control.Parent == null)
        {
            return false;
        }

        Point p = Cursor.Position;
        // Bounds are in the parent's client coordinates, so the parent converts them to screen
        // space before they are compared with the cursor.
        return control.Parent.RectangleToScreen(control.Bounds).Contains(p);
    }

    public static Point ScalePoint(Point p, float ratio)
    {
        return new Point(
            (int)Math.Round(p.X * ratio),
            (int)Math.Round(p.Y * ratio));
    }

    public static Size ScaleSize(Size sz, float ratio)
    {
        return new Size(
            (int)Math.Round(sz.Width * ratio),
            (int)Math.Round(sz.Height * ratio));
    }

    public static void DrawBorder(Graphics g, int x, int y, int w, int h, Color c)
    {
        using (Brush br = new SolidBrush(c))
        {
            g.FillRectangle(br, x, y, 1, h);
            g.FillRectangle(br, x, y, w, 1);
            g.FillRectangle(br, x + w - 1, y, 1, h);
            g.FillRectangle(br, x, y + h - 1, w, 1);
        }
    }
}
