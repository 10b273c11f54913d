// Stand-in for C1.Win.Util's DPI helpers and BoundsChangedEventArgs: scaling of sizes, thicknesses and
// framework styles from 96 DPI to a device DPI, written from the parts' callers.
using System;
using System.Drawing;
using C1.Framework;

namespace C1.Win.Util
{
    public static class DpiHelper
    {
        const int LogicalDpi = 96;

        public static int ScaleToDPI(this int value, int dpi) =>
            dpi <= 0 || dpi == LogicalDpi ? value : (int)Math.Round(value * (double)dpi / LogicalDpi);

        public static Size ScaleToDPI(Size value, int dpi) => new Size(ScaleToDPI(value.Width, dpi), ScaleToDPI(value.Height, dpi));

        public static Thickness ScaleToDPI(Thickness value, int dpi) =>
            new Thickness(ScaleToDPI(value.Left, dpi), ScaleToDPI(value.Top, dpi), ScaleToDPI(value.Right, dpi), ScaleToDPI(value.Bottom, dpi));

        public static Corners ScaleToDPI(Corners value, int dpi) =>
            new Corners(ScaleToDPI(value.LeftTop, dpi), ScaleToDPI(value.RightTop, dpi), ScaleToDPI(value.LeftBottom, dpi), ScaleToDPI(value.RightBottom, dpi));

        /// <summary>Scales the margins, border, padding, corners and child spacing of a style in place to
        /// a DPI (a style scaled before is rescaled from its previous DPI, not compounded).</summary>
        public static void ScaleToDPI(this Style style, int dpi)
        {
            if (style == null || dpi <= 0) return;
            int from = style.ScaledDpi;
            if (from == dpi) return;
            Thickness Sc(Thickness t) => new Thickness(Re(t.Left), Re(t.Top), Re(t.Right), Re(t.Bottom));
            int Re(int v) => (int)Math.Round(v * (double)dpi / from);
            style.ScaledDpi = dpi;
            if (style.HasOwnValue("Margins")) style.Margins = Sc(style.Margins);
            if (style.HasOwnValue("Border")) style.Border = Sc(style.Border);
            if (style.HasOwnValue("Padding")) style.Padding = Sc(style.Padding);
            if (style.HasOwnValue("Corners"))
            {
                var c = style.Corners;
                style.Corners = new Corners(Re(c.LeftTop), Re(c.RightTop), Re(c.LeftBottom), Re(c.RightBottom));
            }
            if (style.HasOwnValue("ChildSpacing"))
                style.ChildSpacing = new Size(Re(style.ChildSpacing.Width), Re(style.ChildSpacing.Height));
        }

        /// <summary>Width and height of a one-pixel border at a DPI.</summary>
        public static Size GetBorderSize(int dpi)
        {
            int b = Math.Max(1, ScaleToDPI(1, dpi));
            return new Size(b, b);
        }
    }

    /// <summary>Old and new bounds of an element or control that moved or resized.</summary>
    public class BoundsChangedEventArgs : EventArgs
    {
        public BoundsChangedEventArgs(Rectangle oldValue, Rectangle newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public Rectangle OldValue { get; }
        public Rectangle NewValue { get; }
    }
}
