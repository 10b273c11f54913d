// Stand-in for the DirectWrite part of the maker's DirectX wrapper (C1.Util.DX.DirectWrite): text
// formats are System.Drawing fonts (sizes in device-independent pixels) and text layouts measure
// and draw wrapped text with System.Drawing.
using System;
using System.Drawing;

namespace C1.Util.DX.DirectWrite
{
    public enum FontWeight { Normal = 400, SemiBold = 600, Bold = 700 }
    public enum FontStyle { Normal, Oblique, Italic }
    public enum FontStretch { Normal = 5 }
    public enum ParagraphAlignment { Near, Far, Center }
    public enum TextAlignment { Leading, Trailing, Center }
    public enum ReadingDirection { LeftToRight, RightToLeft }
    [Flags] public enum DrawTextOptions { None = 0 }

    public class FontCollection { }

    public class Factory : IDisposable
    {
        public TextFormat CreateTextFormat(string family, FontCollection collection, FontWeight weight, FontStyle style, FontStretch stretch, float size, string locale)
        {
            // Weights of SemiBold and up all become plain bold, and Oblique becomes italic.
            // DirectWrite keeps each weight and style apart. Stretch and locale are ignored here.
            var fs = (weight >= FontWeight.SemiBold ? System.Drawing.FontStyle.Bold : 0) | (style != FontStyle.Normal ? System.Drawing.FontStyle.Italic : 0);
            return new TextFormat(new Font(family, Math.Max(1f, size), fs, GraphicsUnit.Pixel));
        }

        public void Dispose() { }
    }

    public class Factory1 : Factory { }

    public class TextFormat : IDisposable
    {
        public TextFormat(Font font)
        {
            Font = font;
        }

        public Font Font { get; private set; }

        public void Dispose()
        {
            Font?.Dispose();
            Font = null;
        }
    }

    public struct TextMetrics
    {
        public float Left, Top, Width, Height;
    }

    /// <summary>Text laid out in a box: wrapped at the maximum width, aligned in it.</summary>
    public class TextLayout1 : IDisposable
    {
        private static readonly Graphics measure = Graphics.FromImage(new Bitmap(1, 1));
        private readonly string text;
        private Font font;
        private float maxWidth, maxHeight;
        private TextAlignment textAlignment;
        private ParagraphAlignment paragraphAlignment;
        private ReadingDirection direction;

        private TextLayout1(string text, Font font, float maxWidth, float maxHeight)
        {
            this.text = text ?? string.Empty;
            this.font = font;
            this.maxWidth = maxWidth;
            this.maxHeight = maxHeight;
        }

        /// <summary>The format's font is copied, so the format may be disposed afterwards.</summary>
        public static TextLayout1 Create(Factory factory, string text, TextFormat format, float maxWidth, float maxHeight)
        {
            return new TextLayout1(text, (Font)format.Font.Clone(), maxWidth, maxHeight);
        }

        public void SetMaxWidth(float width) => maxWidth = width;
        public void SetTextAlignment(TextAlignment alignment) => textAlignment = alignment;
        public void SetParagraphAlignment(ParagraphAlignment alignment) => paragraphAlignment = alignment;
        public void SetReadingDirection(ReadingDirection readingDirection) => direction = readingDirection;

        private StringFormat Format()
        {
            var f = new StringFormat(StringFormat.GenericTypographic);
            f.FormatFlags &= ~StringFormatFlags.NoWrap;
            if (direction == ReadingDirection.RightToLeft)
                f.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
            f.Alignment = textAlignment == TextAlignment.Center ? StringAlignment.Center : textAlignment == TextAlignment.Trailing ? StringAlignment.Far : StringAlignment.Near;
            f.LineAlignment = paragraphAlignment == ParagraphAlignment.Center ? StringAlignment.Center : paragraphAlignment == ParagraphAlignment.Far ? StringAlignment.Far : StringAlignment.Near;
            return f;
        }

        private static float Limit(float v) => float.IsInfinity(v) || v <= 0f ? 1e6f : v;

        public void GetMetrics(ref TextMetrics metrics)
        {
            SizeF size;
            lock (measure)
            {
                // Empty text is measured as one space here, so it gets a nonzero width, whereas
                // DirectWrite gives an empty layout zero width.
                using (var f = Format())
                    size = measure.MeasureString(text.Length == 0 ? " " : text, font, new SizeF(Limit(maxWidth), 1e6f), f);
            }
            // This stub fills in only Width and Height, and Left and Top keep the caller's values.
            // DirectWrite reports them too.
            metrics.Width = size.Width;
            metrics.Height = size.Height;
        }

        internal void Draw(Graphics g, Point2F origin, Color color)
        {
            using (var f = Format())
            using (var b = new SolidBrush(color))
                g.DrawString(text, font, b, new RectangleF(origin.X, origin.Y, Limit(maxWidth), Limit(maxHeight)), f);
        }

        public void Dispose()
        {
            font?.Dispose();
            font = null;
        }
    }
}
