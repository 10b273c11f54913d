// Stand-in for the maker's bitmap library (C1.Win.Bitmap): a device-independent copy of a drawn
// bitmap that outlives the device context it was drawn with.
using System;
using System.Drawing;
using C1.Util.DX;
using C1.Util.DX.Direct2D;
using C1.Util.DX.WIC;

namespace C1.Win.Bitmap
{
    public class C1Bitmap : IDisposable
    {
        private System.Drawing.Bitmap pixels;

        public C1Bitmap(ImagingFactory factory) { }

        /// <summary>Copies the rectangle of the drawn bitmap.</summary>
        public void Import(Bitmap1 bitmap, DeviceContext context, RectL rect)
        {
            pixels?.Dispose();
            pixels = bitmap.GdiBitmap.Clone(new Rectangle(rect.X, rect.Y, Math.Min(rect.Width, bitmap.GdiBitmap.Width - rect.X), Math.Min(rect.Height, bitmap.GdiBitmap.Height - rect.Y)), bitmap.GdiBitmap.PixelFormat);
        }

        /// <summary>A device bitmap of the pixels for drawing (the caller disposes it), or null when empty.</summary>
        public C1.Util.DX.Direct2D.Bitmap ToD2DBitmap(DeviceContext context) => pixels == null ? null : new C1.Util.DX.Direct2D.Bitmap((System.Drawing.Bitmap)pixels.Clone());

        public void Dispose()
        {
            pixels?.Dispose();
            pixels = null;
        }
    }
}
