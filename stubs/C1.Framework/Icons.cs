// Stand-in for C1.Framework's icons: C1Icon and its path, bitmap and font kinds, a few template path
// shapes (C1IconTemplate; simple geometric placeholders, not the maker's art), renderers that turn an
// icon into an image, and the elements that show icons. Path data is the SVG path syntax (M L H V C Q
// Z, absolute and relative). Written from the parts' callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;

namespace C1.Framework
{
    /// <summary>When a bitmap icon is drawn in the icon colour instead of its own colours.</summary>
    public enum ShowAsMonochrome { Auto, Always, Never }

    /// <summary>How a bitmap icon fills its size.</summary>
    public enum Stretch { None, Fill, Fit, Always }

    /// <summary>An icon: something drawn at a size in a colour.</summary>
    public abstract class C1Icon
    {
        public Size Size { get; set; } = new Size(16, 16);
        public Color Color { get; set; } = Color.Empty;
        public string Key { get; set; }

        /// <summary>Draws the icon in r with a colour (empty: its own colour, else black).</summary>
        internal abstract void Draw(Graphics g, Rectangle r, Color color);
    }

    /// <summary>An icon drawn from vector data in a view box.</summary>
    public abstract class C1VectorIcon : C1Icon
    {
        /// <summary>The part of the data's coordinate space that is shown (empty: the data's bounds).</summary>
        public Rectangle ViewBox { get; set; }
        public Thickness Padding { get; set; }
        public bool AllowSmoothing { get; set; } = true;
    }

    /// <summary>An icon drawn from SVG path data, filled in the icon colour.</summary>
    public class C1PathIcon : C1VectorIcon
    {
        public string Data { get; set; }

        internal override void Draw(Graphics g, Rectangle r, Color color)
        {
            if (string.IsNullOrEmpty(Data)) return;
            r = Padding.Deflate(r);
            if (r.Width <= 0 || r.Height <= 0) return;
            using (var path = PathData.Parse(Data))
            {
                RectangleF vb = ViewBox.IsEmpty ? path.GetBounds() : ViewBox;
                if (vb.Width <= 0 || vb.Height <= 0) return;
                float f = Math.Min(r.Width / vb.Width, r.Height / vb.Height);
                using (var m = new Matrix())
                {
                    m.Translate(r.X + (r.Width - vb.Width * f) / 2, r.Y + (r.Height - vb.Height * f) / 2);
                    m.Scale(f, f);
                    m.Translate(-vb.X, -vb.Y);
                    path.Transform(m);
                }
                var mode = g.SmoothingMode;
                g.SmoothingMode = AllowSmoothing ? SmoothingMode.AntiAlias : SmoothingMode.None;
                using (var br = new SolidBrush(color.IsEmpty ? (Color.IsEmpty ? Color.Black : Color) : color))
                    g.FillPath(br, path);
                g.SmoothingMode = mode;
            }
        }
    }

    /// <summary>An icon made of an image.</summary>
    public class C1BitmapIcon : C1Icon
    {
        public C1BitmapIcon() { }

        public C1BitmapIcon(string key, Size size, Color color, Image source)
        {
            Key = key;
            Size = size;
            Color = color;
            Source = source;
        }

        public Image Source { get; set; }
        public ShowAsMonochrome ShowAsMonochrome { get; set; }
        public Stretch Stretch { get; set; } = Stretch.Fill;

        internal override void Draw(Graphics g, Rectangle r, Color color)
        {
            if (Source == null) return;
            if (Stretch == Stretch.None)
                r = new Rectangle(r.X + (r.Width - Source.Width) / 2, r.Y + (r.Height - Source.Height) / 2, Source.Width, Source.Height);
            else if (Stretch == Stretch.Fit)
            {
                float f = Math.Min((float)r.Width / Source.Width, (float)r.Height / Source.Height);
                int w = (int)(Source.Width * f), h = (int)(Source.Height * f);
                r = new Rectangle(r.X + (r.Width - w) / 2, r.Y + (r.Height - h) / 2, w, h);
            }
            Color c = color.IsEmpty ? Color : color;
            if (ShowAsMonochrome == ShowAsMonochrome.Always && !c.IsEmpty && c.A > 0)
            {
                // keep the image's alpha, take the icon colour
                var cm = new System.Drawing.Imaging.ColorMatrix(new[]
                {
                    new float[] { 0, 0, 0, 0, 0 }, new float[] { 0, 0, 0, 0, 0 }, new float[] { 0, 0, 0, 0, 0 },
                    new float[] { 0, 0, 0, c.A / 255f, 0 }, new float[] { c.R / 255f, c.G / 255f, c.B / 255f, 0, 1 },
                });
                using (var ia = new System.Drawing.Imaging.ImageAttributes())
                {
                    ia.SetColorMatrix(cm);
                    g.DrawImage(Source, r, 0, 0, Source.Width, Source.Height, GraphicsUnit.Pixel, ia);
                }
            }
            else g.DrawImage(Source, r);
        }
    }

    /// <summary>An icon made of text (a glyph of a font).</summary>
    public class C1FontIcon : C1Icon
    {
        public string Text { get; set; }
        public Font Font { get; set; }

        internal override void Draw(Graphics g, Rectangle r, Color color)
        {
            if (string.IsNullOrEmpty(Text)) return;
            using (var br = new SolidBrush(color.IsEmpty ? (Color.IsEmpty ? Color.Black : Color) : color))
            using (var sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                g.DrawString(Text, Font ?? System.Windows.Forms.Control.DefaultFont, br, r, sf);
        }
    }

    /// <summary>Path data of template icons, in a 16x16 box (simple shapes).</summary>
    public static class C1IconTemplate
    {
        public static string ArrowDown2 => "M3,6 L8,11 L13,6 L12,5 L8,9 L4,5 Z";
        public static string ArrowUp2 => "M3,10 L8,5 L13,10 L12,11 L8,7 L4,11 Z";
        public static string ArrowRight => "M6,3 L11,8 L6,13 L5,12 L9,8 L5,4 Z";
        public static string ArrowLeft => "M10,3 L5,8 L10,13 L11,12 L7,8 L11,4 Z";
        public static string Down => "M4,6 L12,6 L8,11 Z";
        public static string Up => "M4,10 L12,10 L8,5 Z";
        public static string DownArrow => "M7,2 L9,2 L9,10 L12,10 L8,14 L4,10 L7,10 Z";
        public static string UpArrow => "M7,14 L9,14 L9,6 L12,6 L8,2 L4,6 L7,6 Z";
        public static string Plus => "M7,3 L9,3 L9,7 L13,7 L13,9 L9,9 L9,13 L7,13 L7,9 L3,9 L3,7 L7,7 Z";
        public static string Plus1 => Plus;
        public static string Minus => "M3,7 L13,7 L13,9 L3,9 Z";
        public static string Delete => "M4,3 L8,7 L12,3 L13,4 L9,8 L13,12 L12,13 L8,9 L4,13 L3,12 L7,8 L3,4 Z";
        public static string ColumnPickerClearIcon => Delete;
        public static string ColumnPickerSearchIcon => "M6,1 C9,1 11,3 11,6 C11,7 10.6,8 10,8.7 L15,13.7 L13.7,15 L8.7,10 C8,10.6 7,11 6,11 C3,11 1,9 1,6 C1,3 3,1 6,1 Z M6,3 C4.3,3 3,4.3 3,6 C3,7.7 4.3,9 6,9 C7.7,9 9,7.7 9,6 C9,4.3 7.7,3 6,3 Z";
        public static string CheckBox => "M2,2 L14,2 L14,14 L2,14 Z M3,3 L3,13 L13,13 L13,3 Z M4,8 L5,7 L7,9 L11,5 L12,6 L7,11 Z";
        public static string Edit1 => "M11,1 L15,5 L6,14 L2,14 L2,10 Z";
        public static string Expression => "M3,2 L13,2 L13,4 L6,4 L10,8 L6,12 L13,12 L13,14 L3,14 L3,12 L7,8 L3,4 Z";
        public static string Grid => "M1,1 L15,1 L15,15 L1,15 Z M2,2 L2,7 L7,7 L7,2 Z M9,2 L9,7 L14,7 L14,2 Z M2,9 L2,14 L7,14 L7,9 Z M9,9 L9,14 L14,14 L14,9 Z";
        public static string Histogram => "M1,14 L15,14 L15,15 L1,15 Z M2,8 L5,8 L5,13 L2,13 Z M6,4 L9,4 L9,13 L6,13 Z M10,10 L13,10 L13,13 L10,13 Z";
        public static string Gradient => "M1,1 L15,1 L1,15 Z";
        public static string Transparent => "M1,1 L15,1 L15,15 L1,15 Z M2,2 L2,14 L14,14 L14,2 Z M2,13 L13,2 L14,3 L3,14 Z";
        public static string BackColor => "M2,11 L14,11 L14,15 L2,15 Z M8,1 L13,6 L8,10 L3,6 Z";
        public static string ForeColor => "M2,12 L14,12 L14,15 L2,15 Z M7,1 L9,1 L13,11 L11,11 L10,8 L6,8 L5,11 L3,11 Z";
        public static string BorderColor => "M1,1 L15,1 L15,15 L1,15 Z M3,3 L3,13 L13,13 L13,3 Z";
        public static string Bold => "M4,2 L10,2 C12,2 13,3 13,5 C13,6 12.5,7 11.5,7.5 C12.5,8 13,9 13,10.5 C13,12.5 12,14 10,14 L4,14 Z M6,4 L6,7 L9.5,7 C10.5,7 11,6.5 11,5.5 C11,4.5 10.5,4 9.5,4 Z M6,9 L6,12 L10,12 C11,12 11.5,11.5 11.5,10.5 C11.5,9.5 11,9 10,9 Z";
        public static string Italic => "M7,2 L13,2 L13,4 L11,4 L8,12 L10,12 L10,14 L4,14 L4,12 L6,12 L9,4 L7,4 Z";
        public static string Underline => "M4,2 L6,2 L6,8 C6,9.5 7,10 8,10 C9,10 10,9.5 10,8 L10,2 L12,2 L12,8 C12,10.5 10.5,12 8,12 C5.5,12 4,10.5 4,8 Z M3,13 L13,13 L13,14.5 L3,14.5 Z";
        public static string Strikeout => "M2,7 L14,7 L14,9 L2,9 Z M5,2 L11,2 L11,4 L5,4 Z M5,12 L11,12 L11,14 L5,14 Z";
        public static string Align => "M1,2 L15,2 L15,4 L1,4 Z M3,7 L13,7 L13,9 L3,9 Z M1,12 L15,12 L15,14 L1,14 Z";
        public static string AlignLeft => "M1,2 L15,2 L15,4 L1,4 Z M1,7 L10,7 L10,9 L1,9 Z M1,12 L15,12 L15,14 L1,14 Z";
        public static string AlignRight => "M1,2 L15,2 L15,4 L1,4 Z M6,7 L15,7 L15,9 L6,9 Z M1,12 L15,12 L15,14 L1,14 Z";
        public static string AlignTop => "M1,1 L15,1 L15,3 L1,3 Z M6,4 L10,4 L10,12 L6,12 Z";
        public static string AlignBottom => "M1,13 L15,13 L15,15 L1,15 Z M6,4 L10,4 L10,12 L6,12 Z";
        public static string AlignTopLeft => "M1,1 L8,1 L8,8 L1,8 Z";
        public static string AlignTopRight => "M8,1 L15,1 L15,8 L8,8 Z";
        public static string AlignBottomLeft => "M1,8 L8,8 L8,15 L1,15 Z";
        public static string AlignBottomRight => "M8,8 L15,8 L15,15 L8,15 Z";
    }

    /// <summary>SVG path data to a GraphicsPath.</summary>
    internal static class PathData
    {
        internal static GraphicsPath Parse(string data)
        {
            var path = new GraphicsPath(FillMode.Alternate);
            var tokens = Tokenize(data);
            int i = 0;
            char cmd = 'M';
            PointF cur = PointF.Empty, start = PointF.Empty;
            float Num() => i < tokens.Count && tokens[i] is float f ? (i++ >= 0 ? f : 0) : 0;
            bool HasNum() => i < tokens.Count && tokens[i] is float;
            while (i < tokens.Count)
            {
                if (tokens[i] is char c) { cmd = c; i++; }
                bool rel = char.IsLower(cmd);
                PointF P(float x, float y) => rel ? new PointF(cur.X + x, cur.Y + y) : new PointF(x, y);
                switch (char.ToUpper(cmd))
                {
                    case 'M':
                        cur = P(Num(), Num());
                        start = cur;
                        path.StartFigure();
                        cmd = rel ? 'l' : 'L';
                        break;
                    case 'L': { var p = P(Num(), Num()); path.AddLine(cur, p); cur = p; break; }
                    case 'H': { float x = Num(); var p = new PointF(rel ? cur.X + x : x, cur.Y); path.AddLine(cur, p); cur = p; break; }
                    case 'V': { float y = Num(); var p = new PointF(cur.X, rel ? cur.Y + y : y); path.AddLine(cur, p); cur = p; break; }
                    case 'C':
                        {
                            var p1 = P(Num(), Num()); var p2 = P(Num(), Num()); var p3 = P(Num(), Num());
                            path.AddBezier(cur, p1, p2, p3); cur = p3; break;
                        }
                    case 'Q':
                        {
                            var q = P(Num(), Num()); var p = P(Num(), Num());
                            path.AddBezier(cur, new PointF(cur.X + 2f / 3 * (q.X - cur.X), cur.Y + 2f / 3 * (q.Y - cur.Y)),
                                new PointF(p.X + 2f / 3 * (q.X - p.X), p.Y + 2f / 3 * (q.Y - p.Y)), p);
                            cur = p; break;
                        }
                    case 'Z':
                        path.CloseFigure();
                        cur = start;
                        if (!HasNum()) { if (i < tokens.Count && tokens[i] is float) { } }
                        break;
                    // This stub has no arc (A) or smooth-curve (S, T) commands, so those segments
                    // are not drawn, and the next segment starts from the previous point. SVG path
                    // data, the format C1PathIcon.Data takes, does draw them.
                    default:
                        // unsupported command: skip its numbers
                        while (HasNum()) i++;
                        break;
                }
                if (char.ToUpper(cmd) == 'Z' && HasNum()) cmd = 'L';
            }
            return path;
        }

        static List<object> Tokenize(string s)
        {
            var list = new List<object>();
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                if (char.IsLetter(c) && c != 'e' && c != 'E') { list.Add(c); i++; continue; }
                if (char.IsDigit(c) || c == '-' || c == '+' || c == '.')
                {
                    int st = i++;
                    bool dot = c == '.';
                    while (i < s.Length && (char.IsDigit(s[i]) || (s[i] == '.' && !dot) || s[i] == 'e' || s[i] == 'E'
                        || ((s[i] == '-' || s[i] == '+') && (s[i - 1] == 'e' || s[i - 1] == 'E'))))
                    {
                        if (s[i] == '.') dot = true;
                        i++;
                    }
                    if (float.TryParse(s.Substring(st, i - st), NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
                        list.Add(f);
                    continue;
                }
                i++;
            }
            return list;
        }
    }

    /// <summary>Draws an icon to an image at a DPI in a colour.</summary>
    public class IconRenderer : IDisposable
    {
        readonly C1Icon _icon;
        Image _image;
        Color _color;

        protected IconRenderer(C1Icon icon, int dpi)
        {
            _icon = icon;
            DeviceDpi = dpi <= 0 ? 96 : dpi;
        }

        public static IconRenderer CreateRenderer(C1Icon icon, int dpi) =>
            icon is C1PathIcon p ? new PathIconRenderer(p, dpi) : icon == null ? null : new IconRenderer(icon, dpi);

        public C1Icon Icon => _icon;
        public int DeviceDpi { get; set; }
        public bool RightToLeft { get; set; }

        public Color Color
        {
            get => _color;
            set { if (_color != value) { _color = value; Reset(); } }
        }

        void Reset()
        {
            _image?.Dispose();
            _image = null;
        }

        /// <summary>The icon drawn at its size scaled to the DPI (cached until the colour changes).</summary>
        public Image GetImage()
        {
            if (_image != null) return _image;
            Size sz = _icon.Size;
            int w = Math.Max(1, (int)Math.Round(sz.Width * DeviceDpi / 96.0)), h = Math.Max(1, (int)Math.Round(sz.Height * DeviceDpi / 96.0));
            var bmp = new Bitmap(w, h);
            using (var g = Graphics.FromImage(bmp))
            {
                if (RightToLeft) { g.TranslateTransform(w, 0); g.ScaleTransform(-1, 1); }
                _icon.Draw(g, new Rectangle(0, 0, w, h), _color);
            }
            _image = bmp;
            return _image;
        }

        public void Dispose() => Reset();
    }

    /// <summary>Renders a path icon.</summary>
    public class PathIconRenderer : IconRenderer
    {
        public PathIconRenderer(C1PathIcon icon, int dpi) : base(icon, dpi) { }
        public PathIconRenderer(C1Icon icon, int dpi) : base(icon, dpi) { }
    }

    /// <summary>Shows an icon at the icon's size (scaled to the host DPI) in Color or the text colour.</summary>
    public class IconElement : Element
    {
        C1Icon _icon;
        Color _color = Color.Empty;

        public IconElement() { }
        /// <summary>An element of the icon's size (until laid out at the host DPI).</summary>
        public IconElement(C1Icon icon)
        {
            _icon = icon;
            if (icon != null) SetBoundsCore(new Rectangle(Point.Empty, icon.Size), false);
        }
        public IconElement(C1Icon icon, Style style) : base(style) { _icon = icon; }

        /// <summary>An element showing the icon (a path icon element for path icons).</summary>
        public static IconElement CreateElement(C1Icon icon, Style style = null)
        {
            IconElement e;
            if (icon is C1PathIcon) e = new PathIconElement(icon);
            else if (icon is C1BitmapIcon) e = new BitmapIconElement(icon);
            else e = new IconElement(icon);
            if (style != null) e.Style = style;
            return e;
        }

        public C1Icon Icon
        {
            get => _icon;
            set { _icon = value; SetDirty(); }
        }

        public Color Color
        {
            get => _color;
            set { _color = value; Invalidate(); }
        }

        internal override Size MeasureContent(Graphics g, int maxWidth) =>
            _icon == null ? Size.Empty : ScaleToDeviceDPI(_icon.Size);

        public override void RenderContent(Graphics g, Rectangle r)
        {
            if (_icon == null) return;
            Size sz = ScaleToDeviceDPI(_icon.Size);
            var ir = new Rectangle(r.X + (r.Width - sz.Width) / 2, r.Y + (r.Height - sz.Height) / 2, sz.Width, sz.Height);
            Color c = !_color.IsEmpty ? _color : !_icon.Color.IsEmpty ? _icon.Color : GetForeColor(this, true);
            if (!IsEnabled) c = SystemColors.GrayText;
            _icon.Draw(g, ir, c);
        }
    }

    /// <summary>Shows a path icon.</summary>
    public class PathIconElement : IconElement
    {
        public PathIconElement(C1Icon icon) : base(icon) { }
    }

    /// <summary>Shows a bitmap icon.</summary>
    public class BitmapIconElement : IconElement
    {
        public BitmapIconElement() : base(new C1BitmapIcon()) { }
        public BitmapIconElement(C1Icon icon) : base(icon) { }

        C1BitmapIcon Bitmap => Icon as C1BitmapIcon;

        public Image Source
        {
            get => Bitmap?.Source;
            set { if (Bitmap != null) { Bitmap.Source = value; SetDirty(); } }
        }

        /// <summary>True when the bitmap is drawn in one colour (the element's colour).</summary>
        public bool ShowAsMonochrome
        {
            get => Bitmap?.ShowAsMonochrome == C1.Framework.ShowAsMonochrome.Always;
            set { if (Bitmap != null) { Bitmap.ShowAsMonochrome = value ? C1.Framework.ShowAsMonochrome.Always : C1.Framework.ShowAsMonochrome.Never; Invalidate(); } }
        }
    }
}
