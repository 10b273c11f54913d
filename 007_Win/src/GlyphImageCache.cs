/*
 * Builds small bitmaps for the glyphs listed in GetImage: expand/collapse boxes, spin arrows and
 * filter operator icons. Each image is colored for a given back, border and internal color and
 * cached in a list. GetImage first looks for an entry with the same glyph and all three colors,
 * and only on a miss draws one. Box and arrow glyphs are drawn with GDI+ at a DPI-scaled size.
 * Filter glyphs are loaded from an embedded PNG named after the enum value, or copied from an
 * already cached entry of the same glyph, and then recolored. Every image stays owned by the cache
 * and is disposed with it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;

using Glyphs = C1.Win.Accordion.Glyphs;

class GlyphImageCache : IDisposable
{
    /// <summary>
    /// One cache entry: the lookup key (glyph and three colors) plus the image drawn for it.
    /// Disposing the entry disposes the image.
    /// </summary>
    private class CachedGlyph : IDisposable
    {
        private Glyphs _glyph;
        private Image _glyphImage;
        private Color _backColor;
        private Color _borderColor;
        private Color _internalColor;
        public Glyphs Glyph
        {
            get { return _glyph; }
            set { _glyph = value; }
        }
        public Image Image
        {
            get { return _glyphImage; }
            set { _glyphImage = value; }
        }
        public Color BackColor
        {
            get { return _backColor; }
            set { _backColor = value; }
        }
        public Color BorderColor
        {
            get { return _borderColor; }
            set { _borderColor = value; }
        }
        public Color InternalColor
        {
            get { return _internalColor; }
            set { _internalColor = value; }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _glyphImage?.Dispose();
                _glyphImage = null;
            }
        }
    }

    /// <summary>
    /// Lookups scan this list in order. Entries are only added, never evicted, until the cache is
    /// disposed.
    /// </summary>
    private readonly List<CachedGlyph> _spareGlyphs = new List<CachedGlyph>();
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Disposes every cached image, so images returned by GetImage must not be used after the cache
    /// is disposed.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing && _spareGlyphs != null)
        {
            foreach (CachedGlyph glyph in _spareGlyphs)
            {
                glyph.Dispose();
            }
            _spareGlyphs.Clear();
        }
    }
    /// <summary>
    /// Returns the cached image rather than a copy, so callers share it and must not dispose it
    /// themselves.
    /// </summary>
    public Image GetImage(Glyphs glyph, Color backColor, Color borderColor, Color internalColor)
    {
        CachedGlyph coloredGlyph = _spareGlyphs.FirstOrDefault(x => x.Glyph == glyph && x.BackColor == backColor && x.BorderColor == borderColor && x.InternalColor == internalColor);
        if (coloredGlyph != null)
        {
            return coloredGlyph.Image;
        }

        coloredGlyph = new CachedGlyph()
        {
            Glyph = glyph,
            BackColor = backColor,
            BorderColor = borderColor,
            InternalColor = internalColor
        };

        // For a glyph value not listed in these cases, no image is drawn. The entry is still
        // cached with a null image, and null is returned.
        switch (glyph)
        {
            case Glyphs.Collapsed:
            case Glyphs.CollapsedHot:
            case Glyphs.CollapsedPressed:
                CreateCollapsed(coloredGlyph);
                break;
            case Glyphs.Expanded:
            case Glyphs.ExpandedHot:
            case Glyphs.ExpandedPressed:
                CreateExpanded(coloredGlyph);
                break;
            case Glyphs.SpinArrowUp:
                CreateSpinUp(coloredGlyph);
                break;
            case Glyphs.SpinArrowDown:
                CreateSpinDown(coloredGlyph);
                break;
            case Glyphs.Equal:
            case Glyphs.NotEqual:
            case Glyphs.GreaterThan:
            case Glyphs.GreaterThanOrEqual:
            case Glyphs.LessThan:
            case Glyphs.LessThanOrEqual:
            case Glyphs.EqualText:
            case Glyphs.NotEqualText:
            case Glyphs.Contains:
            case Glyphs.StartsWith:
            case Glyphs.EndsWith:
            case Glyphs.IsOneOf:
                glyph = coloredGlyph.Glyph;
                // The enum name becomes the resource file name, so Equal looks for an embedded
                // resource ending in ".Equal.png".
                CreateFilterGlyph(glyph.ToString(), coloredGlyph);
                break;
        }

        if (coloredGlyph != null)
        {
            _spareGlyphs.Add(coloredGlyph);
        }
        return coloredGlyph?.Image;
    }

    static void CreateExpanded(CachedGlyph glyph)
    {
        // At 96 DPI this is a 9x9 box. Its border is drawn at width minus pen width so that a
        // 1-pixel pen covers pixels 0 to 8 without being clipped.
        int plusSignSize = DpiScaling.ScaleToDpi(9);
        var image = new Bitmap(plusSignSize, plusSignSize, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
        using (Graphics g = Graphics.FromImage(image))
        {
            using (SolidBrush brush = new SolidBrush(glyph.BackColor))
            {
                g.FillRectangle(brush, 0, 0, image.Width, image.Height);
            }
            var wborder = DpiScaling.ScaleToDpi(1);
            using (Pen borderPen = new Pen(glyph.BorderColor, wborder))
            {
                g.DrawRectangle(borderPen, 0, 0, image.Width - wborder, image.Height - wborder);
            }
            using (Pen plusSignPen = new Pen(glyph.InternalColor, wborder))
            {
                // A horizontal stroke from x 2 to 6 at y 4 sits centred in the 9-pixel box and
                // forms a minus sign.
                g.DrawLine(plusSignPen, DpiScaling.ScaleToDpi(2), DpiScaling.ScaleToDpi(4), DpiScaling.ScaleToDpi(6), DpiScaling.ScaleToDpi(4));
            }
        }
        glyph.Image = image;
    }
    static void CreateCollapsed(CachedGlyph glyph)
    {
        int plusSignSize = DpiScaling.ScaleToDpi(9);
        var image = new Bitmap(plusSignSize, plusSignSize, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
        using (Graphics g = Graphics.FromImage(image))
        {
            using (SolidBrush brush = new SolidBrush(glyph.BackColor))
            {
                g.FillRectangle(brush, 0, 0, image.Width, image.Height);
            }
            var wborder = DpiScaling.ScaleToDpi(1);
            using (Pen borderPen = new Pen(glyph.BorderColor, wborder))
            {
                g.DrawRectangle(borderPen, 0, 0, image.Width - wborder, image.Height - wborder);
            }
            using (Pen plusSignPen = new Pen(glyph.InternalColor, wborder))
            {
                var x1 = DpiScaling.ScaleToDpi(2);
                var x2 = DpiScaling.ScaleToDpi(4);
                var x3 = DpiScaling.ScaleToDpi(6);
                // The same x1/x2/x3 values are reused with axes swapped for the vertical stroke.
                // At 96 DPI that gives a plus with both strokes from 2 to 6 crossing at (4,4).
                g.DrawLine(plusSignPen, x1, x2, x3, x2);
                g.DrawLine(plusSignPen, x2, x1, x2, x3);
            }
        }
        glyph.Image = image;
    }

    static void CreateSpinDown(CachedGlyph glyph)
    {
        // Rotate180FlipX is the same as a vertical flip, so the up triangle's apex moves from the
        // top to the bottom edge.
        CreateSpinUp(glyph);
        glyph.Image.RotateFlip(RotateFlipType.Rotate180FlipX);
    }
    static void CreateSpinUp(CachedGlyph glyph)
    {
        // An 8x4 box at 96 DPI. The triangle's base spans the bottom edge and its apex sits at the
        // top centre, (4,0).
        Size size = DpiScaling.ScaleSize(new Size(8, 4));
        var image = new Bitmap(size.Width, size.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
        using (Graphics g = Graphics.FromImage(image))
        {
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            using (SolidBrush brush = new SolidBrush(glyph.InternalColor))
            {
                Point lowLeft = new Point(0, image.Height);
                Point lowRight = new Point(image.Width, image.Height);
                Point middleTop = new Point(image.Width / 2, 0);
                g.FillPolygon(brush, new[] { lowLeft, lowRight, middleTop });
            }
        }
        glyph.Image = image;
    }
    void CreateFilterGlyph(string name, CachedGlyph coloredGlyph)
    {
        // Matches on glyph alone, so any cached entry of this glyph (whatever its colors) is
        // reused as the source. This avoids reading the embedded resource again.
        var baseFilterGlyph = _spareGlyphs.FirstOrDefault(x => x.Glyph == coloredGlyph.Glyph);
        if (baseFilterGlyph != null)
        {
            coloredGlyph.Image = ConvertImageToColoredGlyph(baseFilterGlyph.Image, coloredGlyph.InternalColor);
        }
        else
        {
            using (Image image = LoadPngImage(name + ".png"))
            {
                coloredGlyph.Image = ConvertImageToColoredGlyph(image, coloredGlyph.InternalColor);
            }
        }
    }

    /// <summary>
    /// Keeps only the alpha channel of the source and paints every pixel in the given color. The
    /// shape comes from transparency, while the source's own colors are discarded.
    /// </summary>
    static Image ConvertImageToColoredGlyph(Image image, Color color)
    {
        int width = image.Width;
        int height = image.Height;
        int pixelsLength = width * height * Image.GetPixelFormatSize(image.PixelFormat) / 8;
        byte[] pixelValues = new byte[pixelsLength];
        var intermediateBitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        using (Graphics graphics = Graphics.FromImage(intermediateBitmap))
        {
            // Drawing into a 32bpp ARGB bitmap gives a known layout of four bytes per pixel with
            // no row padding, so the buffer can be walked in steps of 4.
            graphics.DrawImage(image, 0, 0, width, height);
        }
        System.Drawing.Imaging.BitmapData bitmapData = intermediateBitmap.LockBits(new Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        System.Runtime.InteropServices.Marshal.Copy(bitmapData.Scan0, pixelValues, 0, pixelsLength);
        intermediateBitmap.UnlockBits(bitmapData);
        intermediateBitmap.Dispose();

        // Each 4-byte pixel is stored as B, G, R, A in memory, so the first three bytes are
        // overwritten and alpha is kept. For a 16x16 image, 1024 bytes, or 256 pixels, are
        // rewritten.
        for (int i = 0; i < pixelsLength; i += 4)
        {
            pixelValues[i] = color.B;
            pixelValues[i + 1] = color.G;
            pixelValues[i + 2] = color.R;
        }

        intermediateBitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        bitmapData = intermediateBitmap.LockBits(new Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        System.Runtime.InteropServices.Marshal.Copy(pixelValues, 0, bitmapData.Scan0, pixelsLength);
        intermediateBitmap.UnlockBits(bitmapData);
        return intermediateBitmap;
    }
    static Image LoadPngImage(string resourceName)
    {
        string resourcePath = GetResourcePath(resourceName);
        Image image;
        using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourcePath))
        {
            image = Image.FromStream(stream);
        }
        return image;
    }
    static string GetResourcePath(string resourceName)
    {
        Assembly assembly = Assembly.GetExecutingAssembly();
        // The leading dot makes the match start on a name boundary: ".Equal.png" matches
        // "x.Equal.png" but not "x.NotEqual.png". The first case-insensitive match in manifest
        // order wins, and an empty string is returned when nothing matches.
        resourceName = "." + resourceName;
        string[] resourceNames = assembly.GetManifestResourceNames();
        string fullName = string.Empty;
        for (int i = 0; i < resourceNames.Length; i++)
        {
            fullName = resourceNames[i];
            if (fullName.EndsWith(resourceName, StringComparison.OrdinalIgnoreCase))
            {
                return fullName;
            }
        }
        return string.Empty;
    }
}
