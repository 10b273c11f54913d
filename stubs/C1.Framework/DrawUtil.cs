// Stand-in for C1.Framework.DrawUtil (rounded-box paths, highlight marks) plus the framework's own
// painting helpers: background, border, image and text of a styled box, drawn with System.Drawing.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace C1.Framework
{
    public static class DrawUtil
    {
        /// <summary>The outline of a box with rounded corners (corners mirrored for right-to-left).</summary>
        public static GraphicsPath CreatePath(Corners corners, bool rightToLeft, Rectangle r)
        {
            if (rightToLeft) corners = corners.Mirror();
            var path = new GraphicsPath();
            if (r.Width <= 0 || r.Height <= 0) return path;
            if (corners.IsEmpty) { path.AddRectangle(r); return path; }
            int max = Math.Min(r.Width, r.Height) / 2;
            int lt = Math.Min(corners.LeftTop, max), rt = Math.Min(corners.RightTop, max);
            int rb = Math.Min(corners.RightBottom, max), lb = Math.Min(corners.LeftBottom, max);
            if (lt > 0) path.AddArc(r.X, r.Y, lt * 2, lt * 2, 180, 90); else path.AddLine(r.X, r.Y, r.X, r.Y);
            if (rt > 0) path.AddArc(r.Right - rt * 2, r.Y, rt * 2, rt * 2, 270, 90); else path.AddLine(r.Right, r.Y, r.Right, r.Y);
            if (rb > 0) path.AddArc(r.Right - rb * 2, r.Bottom - rb * 2, rb * 2, rb * 2, 0, 90); else path.AddLine(r.Right, r.Bottom, r.Right, r.Bottom);
            if (lb > 0) path.AddArc(r.X, r.Bottom - lb * 2, lb * 2, lb * 2, 90, 90); else path.AddLine(r.X, r.Bottom, r.X, r.Bottom);
            path.CloseFigure();
            return path;
        }

        /// <summary>The ring between a rounded box and the same box deflated by the border widths
        /// (filled with the border brush).</summary>
        public static GraphicsPath CreateBorderPath(Corners corners, bool rightToLeft, Rectangle r, Thickness border)
        {
            var path = CreatePath(corners, rightToLeft, r);
            var inner = (rightToLeft ? border.Mirror() : border).Deflate(r);
            if (inner.Width > 0 && inner.Height > 0)
            {
                var c = new Corners(Math.Max(0, corners.LeftTop - border.Left), Math.Max(0, corners.RightTop - border.Right),
                    Math.Max(0, corners.LeftBottom - border.Left), Math.Max(0, corners.RightBottom - border.Right));
                using (var ip = CreatePath(c, rightToLeft, inner)) path.AddPath(ip, false);
            }
            path.FillMode = FillMode.Alternate;
            return path;
        }

        public static GraphicsPath CreateBorderPath(Corners corners, bool rightToLeft, Rectangle r, int border) =>
            CreateBorderPath(corners, rightToLeft, r, new Thickness(border));

        /// <summary>Marks a selected item: a frame around it and a bar on its leading edge.</summary>
        public static void DrawHighlightSelector(Rectangle r, Graphics g, Brush brush, bool rightToLeft, bool vertical)
        {
            if (brush == null || r.Width <= 0 || r.Height <= 0) return;
            using (var pen = new Pen(brush)) g.DrawRectangle(pen, r.X, r.Y, r.Width - 1, r.Height - 1);
            Rectangle bar = vertical ? new Rectangle(r.X, r.Y, r.Width, 3)
                : new Rectangle(rightToLeft ? r.Right - 3 : r.X, r.Y, 3, r.Height);
            g.FillRectangle(brush, bar);
        }
    }

    /// <summary>Placement helpers for the alignment enums (each caller name maps to a placement).</summary>
    internal static class AlignUtil
    {
        internal const int Near = 0, Center = 1, Far = 2, Stretch = 3, Spread = 4;

        internal static int Kind(Alignment a)
        {
            switch (a)
            {
                case Alignment.Center: case Alignment.Middle: case Alignment.TopCenter: case Alignment.CenterBottom:
                case Alignment.LeftCenter: case Alignment.CenterLeft: case Alignment.MiddleLeft: case Alignment.NearHCenter:
                    return Center;
                case Alignment.Far: case Alignment.Right: case Alignment.Bottom: case Alignment.BottomLeft:
                case Alignment.TopRight: case Alignment.NearRight:
                    return Far;
                case Alignment.Stretch: case Alignment.Fill: case Alignment.BaseLine:
                    return Stretch;
                case Alignment.Spread:
                    return Spread;
                default:
                    return Near;
            }
        }

        /// <summary>Offset of an item of the given length in a space of the given length.</summary>
        internal static int Offset(Alignment a, int space, int length)
        {
            switch (Kind(a))
            {
                case Center: return (space - length) / 2;
                case Far: return space - length;
                default: return 0;
            }
        }

        /// <summary>Horizontal (0 near, 1 centre, 2 far) and vertical placement of an image.</summary>
        internal static void Split(ImageAlignment a, out int h, out int v)
        {
            switch (a)
            {
                case ImageAlignment.TopLeft: case ImageAlignment.LeftTop: case ImageAlignment.Near: h = 0; v = 0; break;
                case ImageAlignment.TopCenter: h = 1; v = 0; break;
                case ImageAlignment.TopRight: h = 2; v = 0; break;
                case ImageAlignment.MiddleLeft: h = 0; v = 1; break;
                case ImageAlignment.MiddleRight: h = 2; v = 1; break;
                case ImageAlignment.BottomLeft: h = 0; v = 2; break;
                case ImageAlignment.BottomCenter: h = 1; v = 2; break;
                case ImageAlignment.BottomRight: h = 2; v = 2; break;
                default: h = 1; v = 1; break;
            }
        }
    }

    /// <summary>Paints the parts of a styled box.</summary>
    internal static class Painter
    {
        /// <summary>Fills the background of r (already inside the margins) with the style's brush,
        /// brush provider, gradient or colour, clipped to the rounded corners.</summary>
        internal static void FillBackground(Graphics g, Style s, Rectangle r, bool rtl)
        {
            if (r.Width <= 0 || r.Height <= 0) return;
            Brush brush = null;
            bool dispose = false;
            IBrushProvider bp = s.BrushProvider ?? BackgroundBrushProvider.FromStyle(s);
            // libgdiplus (Mono) breaks the graphics on gradient fills of strips a few pixels wide:
            // those are filled plain (020's group-tab strips)
            if (bp != null && (r.Width < 4 || r.Height < 4) && bp is BackgroundBrushProvider && !s.BackColor.IsEmpty)
                bp = null;
            if (bp != null)
            {
                brush = bp.GetBrush(r);
                dispose = bp.DisposeBrushAfterUse;
            }
            else if (s.BackBrush != null)
                brush = s.BackBrush;
            else if (!s.BackColor.IsEmpty && s.BackColor.A > 0)
            {
                brush = new SolidBrush(s.BackColor);
                dispose = true;
            }
            if (brush == null) return;
            try
            {
                Corners c = s.Corners;
                if (c.IsEmpty)
                {
                    g.FillRectangle(brush, r);
                }
                else
                {
                    var mode = g.SmoothingMode;
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    using (var path = DrawUtil.CreatePath(c, rtl, r)) g.FillPath(brush, path);
                    g.SmoothingMode = mode;
                }
            }
            finally
            {
                if (dispose) brush.Dispose();
            }
        }

        /// <summary>Draws the border ring of r (inside the margins) with the style's border brush or
        /// colour, and the single-edge colours of BorderEdges.</summary>
        internal static void DrawBorder(Graphics g, Style s, Rectangle r, bool rtl)
        {
            Thickness b = s.Border;
            if (b.IsEmpty || r.Width <= 0 || r.Height <= 0) return;
            if (rtl) b = b.Mirror();
            Brush brush = s.BorderBrush;
            bool dispose = false;
            if (brush == null)
            {
                Color c = s.BorderColor;
                if (c.IsEmpty || c.A == 0) c = Color.Empty;
                if (!c.IsEmpty) { brush = new SolidBrush(c); dispose = true; }
            }
            try
            {
                if (brush != null)
                {
                    if (s.Corners.IsEmpty)
                    {
                        if (b.Left > 0) g.FillRectangle(brush, r.X, r.Y, b.Left, r.Height);
                        if (b.Right > 0) g.FillRectangle(brush, r.Right - b.Right, r.Y, b.Right, r.Height);
                        if (b.Top > 0) g.FillRectangle(brush, r.X, r.Y, r.Width, b.Top);
                        if (b.Bottom > 0) g.FillRectangle(brush, r.X, r.Bottom - b.Bottom, r.Width, b.Bottom);
                    }
                    else
                    {
                        var mode = g.SmoothingMode;
                        g.SmoothingMode = SmoothingMode.AntiAlias;
                        using (var path = DrawUtil.CreateBorderPath(s.Corners, rtl, r, s.Border)) g.FillPath(brush, path);
                        g.SmoothingMode = mode;
                    }
                }
                var edges = s.HasValue("BorderEdges") ? s.BorderEdges : null;
                if (edges != null && !edges.IsEmpty)
                {
                    Edge(g, edges.Left, new Rectangle(r.X, r.Y, Math.Max(1, b.Left), r.Height));
                    Edge(g, edges.Right, new Rectangle(r.Right - Math.Max(1, b.Right), r.Y, Math.Max(1, b.Right), r.Height));
                    Edge(g, edges.Top, new Rectangle(r.X, r.Y, r.Width, Math.Max(1, b.Top)));
                    Edge(g, edges.Bottom, new Rectangle(r.X, r.Bottom - Math.Max(1, b.Bottom), r.Width, Math.Max(1, b.Bottom)));
                }
            }
            finally
            {
                if (dispose) brush.Dispose();
            }
        }

        static void Edge(Graphics g, Color c, Rectangle r)
        {
            if (c.IsEmpty || c.A == 0) return;
            using (var br = new SolidBrush(c)) g.FillRectangle(br, r);
        }

        /// <summary>Draws an image in r per alignment and scaling.</summary>
        internal static void DrawImage(Graphics g, Image img, Rectangle r, ImageAlignment align, ImageScaling scaling)
        {
            if (img == null || r.Width <= 0 || r.Height <= 0) return;
            Size sz = img.Size;
            switch (scaling)
            {
                case ImageScaling.Stretch: case ImageScaling.Full: case ImageScaling.Resize:
                    g.DrawImage(img, r);
                    return;
                case ImageScaling.Tile:
                    using (var tb = new TextureBrush(img, WrapMode.Tile))
                    {
                        tb.TranslateTransform(r.X, r.Y);
                        g.FillRectangle(tb, r);
                    }
                    return;
                case ImageScaling.Scale: case ImageScaling.Fit: case ImageScaling.PreferMax: case ImageScaling.GrowInSize:
                    sz = Fit(sz, r.Size, true);
                    break;
                case ImageScaling.ShrinkIfLarger: case ImageScaling.ShrinkOnly:
                    if (sz.Width > r.Width || sz.Height > r.Height) sz = Fit(sz, r.Size, true);
                    break;
            }
            if (align == ImageAlignment.Stretch) { g.DrawImage(img, r); return; }
            AlignUtil.Split(align, out int h, out int v);
            int x = r.X + (h == 0 ? 0 : h == 1 ? (r.Width - sz.Width) / 2 : r.Width - sz.Width);
            int y = r.Y + (v == 0 ? 0 : v == 1 ? (r.Height - sz.Height) / 2 : r.Height - sz.Height);
            var state = g.Save();
            g.SetClip(r, CombineMode.Intersect);
            g.DrawImage(img, new Rectangle(x, y, sz.Width, sz.Height));
            g.Restore(state);
        }

        static Size Fit(Size img, Size box, bool keepRatio)
        {
            if (img.Width <= 0 || img.Height <= 0) return img;
            double f = Math.Min((double)box.Width / img.Width, (double)box.Height / img.Height);
            return new Size(Math.Max(1, (int)(img.Width * f)), Math.Max(1, (int)(img.Height * f)));
        }

        /// <summary>Text format flags for a style's alignment, wrapping and direction.</summary>
        internal static TextFormatFlags TextFlags(Style s, bool rtl)
        {
            var f = TextFormatFlags.NoPrefix | TextFormatFlags.PreserveGraphicsClipping;
            if (!s.FontPadding) f |= TextFormatFlags.NoPadding;
            switch (AlignUtil.Kind(s.HorizontalAlignment))
            {
                case AlignUtil.Center: f |= TextFormatFlags.HorizontalCenter; break;
                case AlignUtil.Far: f |= rtl ? TextFormatFlags.Left : TextFormatFlags.Right; break;
                default: f |= rtl ? TextFormatFlags.Right : TextFormatFlags.Left; break;
            }
            switch (AlignUtil.Kind(s.VerticalAlignment))
            {
                case AlignUtil.Near: f |= TextFormatFlags.Top; break;
                case AlignUtil.Far: f |= TextFormatFlags.Bottom; break;
                default: f |= TextFormatFlags.VerticalCenter; break;
            }
            if (s.WordWrap) f |= TextFormatFlags.WordBreak; else f |= TextFormatFlags.SingleLine;
            if (s.Trimming == StringTrimming.EllipsisCharacter || s.Trimming == StringTrimming.EllipsisWord) f |= TextFormatFlags.EndEllipsis;
            if (rtl || s.TextDirection == TextDirection.RightToLeft) f |= TextFormatFlags.RightToLeft;
            return f;
        }

        static bool IsRotated(TextDirection d) =>
            d == TextDirection.Rotate90 || d == TextDirection.Rotate270 || d == TextDirection.Up || d == TextDirection.Down;

        /// <summary>Size of text in a font; maxWidth &gt; 0 wraps at that width.</summary>
        internal static Size MeasureText(Graphics g, string text, Font font, Style s, int maxWidth)
        {
            if (string.IsNullOrEmpty(text)) text = " ";
            var flags = TextFlags(s, false) & ~(TextFormatFlags.HorizontalCenter | TextFormatFlags.Right | TextFormatFlags.VerticalCenter | TextFormatFlags.Bottom);
            bool rotated = IsRotated(s.TextDirection);
            Size proposed = maxWidth > 0 && s.WordWrap && !rotated ? new Size(maxWidth, int.MaxValue) : new Size(int.MaxValue, int.MaxValue);
            if (proposed.Width == int.MaxValue) flags = (flags & ~TextFormatFlags.WordBreak) | TextFormatFlags.SingleLine;
            Size sz = TextRenderer.MeasureText(g, text, font, proposed, flags);
            return rotated ? new Size(sz.Height, sz.Width) : sz;
        }

        /// <summary>Draws text in r with the style's alignment, wrapping and direction.</summary>
        internal static void DrawText(Graphics g, string text, Font font, Color color, Style s, Rectangle r, bool rtl)
        {
            if (string.IsNullOrEmpty(text) || r.Width <= 0 || r.Height <= 0) return;
            var flags = TextFlags(s, rtl);
            if (!IsRotated(s.TextDirection))
            {
                TextRenderer.DrawText(g, text, font, r, color, flags);
                return;
            }
            var state = g.Save();
            bool cw = s.TextDirection == TextDirection.Rotate90 || s.TextDirection == TextDirection.Down;
            g.TranslateTransform(r.X + (cw ? r.Width : 0), r.Y + (cw ? 0 : r.Height));
            g.RotateTransform(cw ? 90 : 270);
            using (var br = new SolidBrush(color))
            using (var sf = new StringFormat())
            {
                sf.Alignment = AlignUtil.Kind(s.HorizontalAlignment) == AlignUtil.Center ? StringAlignment.Center
                    : AlignUtil.Kind(s.HorizontalAlignment) == AlignUtil.Far ? StringAlignment.Far : StringAlignment.Near;
                sf.LineAlignment = StringAlignment.Center;
                g.DrawString(text, font, br, new RectangleF(0, 0, r.Height, r.Width), sf);
            }
            g.Restore(state);
        }
    }
}
