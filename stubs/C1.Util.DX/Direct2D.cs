// Stand-in for the Direct2D part of the maker's DirectX wrapper (C1.Util.DX.Direct2D). A device
// context draws through a System.Drawing Graphics (the control's paint surface or a bitmap it is
// targeted at); bitmaps are System.Drawing bitmaps; effects carry their inputs and properties for
// the custom effect classes that build their images. The print control and the XPS package target
// need the Windows print document package API and are not available here.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using C1.Util.DX.DirectWrite;

namespace C1.Util.DX.Direct2D
{
    public enum AlphaMode { Unknown, Premultiplied, Straight, Ignore }
    [Flags] public enum BitmapOptions { None = 0, Target = 1 }
    public enum BitmapInterpolationMode { NearestNeighbor, Linear }
    public enum InterpolationMode { NearestNeighbor, Linear }
    public enum CompositeMode { SourceOver }
    public enum AntialiasMode { PerPrimitive, Aliased }
    public enum DeviceContextOptions { None }
    public enum PrintFontSubsetMode { Default }
    public enum ColorSpace { Custom, Srgb }

    /// <summary>The Direct2D factory.</summary>
    public class Factory : IDisposable
    {
        public void Dispose() { }
    }

    /// <summary>The Direct2D device.</summary>
    public class Device : IDisposable
    {
        public void Dispose() { }
    }

    public struct PixelFormat
    {
        public DXGI.Format Format;
        public AlphaMode AlphaMode;

        public PixelFormat(DXGI.Format format, AlphaMode alphaMode)
        {
            Format = format;
            AlphaMode = alphaMode;
        }
    }

    public struct BitmapProperties1
    {
        public PixelFormat PixelFormat;
        public float DpiX, DpiY;
        public BitmapOptions Options;

        public BitmapProperties1(PixelFormat pixelFormat, float dpiX, float dpiY, BitmapOptions options)
        {
            PixelFormat = pixelFormat;
            DpiX = dpiX;
            DpiY = dpiY;
            Options = options;
        }
    }

    /// <summary>Anything a device context can draw or target.</summary>
    public abstract class Image : IDisposable
    {
        public virtual void Dispose() { }
    }

    /// <summary>A bitmap: a System.Drawing bitmap underneath.</summary>
    public class Bitmap : Image
    {
        public Bitmap(System.Drawing.Bitmap bitmap)
        {
            GdiBitmap = bitmap;
        }

        public System.Drawing.Bitmap GdiBitmap { get; private set; }

        public Size2L GetPixelSize() => GdiBitmap == null ? new Size2L() : new Size2L(GdiBitmap.Width, GdiBitmap.Height);

        public override void Dispose()
        {
            GdiBitmap?.Dispose();
            GdiBitmap = null;
        }
    }

    public class Bitmap1 : Bitmap
    {
        private Bitmap1(System.Drawing.Bitmap bitmap) : base(bitmap) { }

        /// <summary>A new premultiplied 32-bit bitmap of the size; data (if any) is copied in rows of pitch bytes.</summary>
        public static Bitmap1 Create(DeviceContext context, Size2L size, byte[] data, int pitch, BitmapProperties1 properties)
        {
            var bmp = new System.Drawing.Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height), System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            if (data != null)
            {
                var bits = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.WriteOnly, bmp.PixelFormat);
                for (int y = 0; y < bmp.Height; y++)
                    System.Runtime.InteropServices.Marshal.Copy(data, y * pitch, bits.Scan0 + y * bits.Stride, Math.Min(pitch, bits.Stride));
                bmp.UnlockBits(bits);
            }
            return new Bitmap1(bmp);
        }
    }

    /// <summary>A recorded list of drawing commands (XPS and printing); needs Direct2D 1.1.</summary>
    public class CommandList : Image
    {
        public static CommandList Create(DeviceContext context)
        {
            throw new PlatformNotSupportedException("Command lists need Direct2D 1.1.");
        }

        public void Close() { }
    }

    public class SolidColorBrush : IDisposable
    {
        public SolidColorBrush(ColorF color)
        {
            Color = color;
        }

        public ColorF Color { get; private set; }

        public void SetColor(ColorF color)
        {
            Color = color;
        }

        public void Dispose() { }
    }

    /// <summary>
    /// Draws through a System.Drawing Graphics: the one it was made with, or one on the bitmap it is
    /// targeted at. Clips nest; the transform applies to everything drawn after it is set.
    /// </summary>
    public class DeviceContext : IDisposable
    {
        private Graphics graphics;
        private bool ownsGraphics;
        private readonly Stack<GraphicsState> clips = new Stack<GraphicsState>();
        private Matrix3x2 transform = Matrix3x2.Identity;

        public DeviceContext() { }

        public DeviceContext(Graphics graphics)
        {
            Attach(graphics, false);
        }

        public static DeviceContext Create(Device device, DeviceContextOptions options) => new DeviceContext();

        /// <summary>The surface drawn on (null when the context has no target).</summary>
        public Graphics Graphics => graphics;

        /// <summary>Targets the context at another paint surface (the control's, per paint).</summary>
        public void Attach(Graphics g, bool owns)
        {
            if (ownsGraphics)
                graphics?.Dispose();
            graphics = g;
            ownsGraphics = owns;
            clips.Clear();
            if (g != null)
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.TextRenderingHint = TextRenderingHint.AntiAlias;
                g.PixelOffsetMode = PixelOffsetMode.Half;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
                Transform = transform;
            }
        }

        public void SetTarget(Image target)
        {
            var bmp = target as Bitmap;
            if (target != null && bmp == null)
                throw new PlatformNotSupportedException("Only bitmaps can be drawn on here.");
            Attach(bmp == null ? null : Graphics.FromImage(bmp.GdiBitmap), true);
        }

        public void BeginDraw()
        {
            transform = Matrix3x2.Identity;
            if (graphics != null)
                graphics.ResetTransform();
        }

        /// <summary>True when everything was drawn on a target.</summary>
        public bool EndDraw(bool ignored)
        {
            if (graphics == null)
                return false;
            while (clips.Count > 0)
                graphics.Restore(clips.Pop());
            graphics.Flush();
            return true;
        }

        public Matrix3x2 Transform
        {
            get => transform;
            set
            {
                transform = value;
                if (graphics != null)
                {
                    using (var m = value.ToMatrix())
                        graphics.Transform = m;
                }
            }
        }

        /// <summary>Fills the current clip with the colour, whatever the transform.</summary>
        public void Clear(ColorF color)
        {
            var state = graphics.Save();
            graphics.ResetTransform();
            using (var b = new System.Drawing.SolidBrush(color.ToColor()))
                graphics.FillRectangle(b, graphics.ClipBounds);
            graphics.Restore(state);
        }

        public void PushAxisAlignedClip(RectF clip, AntialiasMode mode)
        {
            clips.Push(graphics.Save());
            graphics.IntersectClip(clip.ToRectangleF());
        }

        public void PopAxisAlignedClip()
        {
            graphics.Restore(clips.Pop());
            Transform = transform;
        }

        public void FillRectangle(RectF rect, SolidColorBrush brush)
        {
            using (var b = new System.Drawing.SolidBrush(brush.Color.ToColor()))
                graphics.FillRectangle(b, rect.ToRectangleF());
        }

        public void FillEllipse(Ellipse e, SolidColorBrush brush)
        {
            using (var b = new System.Drawing.SolidBrush(brush.Color.ToColor()))
                graphics.FillEllipse(b, e.Point.X - e.RadiusX, e.Point.Y - e.RadiusY, e.RadiusX * 2, e.RadiusY * 2);
        }

        public void DrawEllipse(Ellipse e, SolidColorBrush brush, float width)
        {
            using (var p = new Pen(brush.Color.ToColor(), width))
                graphics.DrawEllipse(p, e.Point.X - e.RadiusX, e.Point.Y - e.RadiusY, e.RadiusX * 2, e.RadiusY * 2);
        }

        public void DrawLine(Point2F p1, Point2F p2, SolidColorBrush brush, float width)
        {
            using (var p = new Pen(brush.Color.ToColor(), width))
                graphics.DrawLine(p, p1.X, p1.Y, p2.X, p2.Y);
        }

        public void DrawBitmap(Bitmap bitmap, RectF dest, float opacity, BitmapInterpolationMode mode)
        {
            if (bitmap?.GdiBitmap != null)
                graphics.DrawImage(bitmap.GdiBitmap, dest.ToRectangleF());
        }

        public void DrawImage(Image image, Point2F at, InterpolationMode mode, CompositeMode composite)
        {
            var bmp = (image as Bitmap)?.GdiBitmap;
            if (bmp != null)
                graphics.DrawImage(bmp, at.X, at.Y, bmp.Width, bmp.Height);
        }

        public void DrawTextLayout(Point2F origin, TextLayout1 layout, SolidColorBrush brush, DrawTextOptions options)
        {
            layout.Draw(graphics, origin, brush.Color.ToColor());
        }

        public void Dispose()
        {
            Attach(null, false);
        }
    }

    /// <summary>Indexed effect properties.</summary>
    public class Properties
    {
        private readonly Dictionary<int, object> values = new Dictionary<int, object>();

        public void SetValue(int index, object value)
        {
            values[index] = value;
        }

        public object GetValue(int index) => values.TryGetValue(index, out object v) ? v : null;
    }

    /// <summary>An effect: its inputs and properties, and the custom effect object that processes them.</summary>
    public class Effect : Properties, IDisposable
    {
        private readonly Dictionary<int, Image> inputs = new Dictionary<int, Image>();

        public object CustomEffect { get; private set; }

        public static Effect RegisterAndCreateCustom<T>(Factory resources, bool gpuRequired) where T : new()
        {
            return new Effect { CustomEffect = new T() };
        }

        public void SetInput(int index, Image input, bool invalidate)
        {
            inputs[index] = input;
        }

        public Image GetInput(int index) => inputs.TryGetValue(index, out Image i) ? i : null;

        public void Dispose() { }
    }

    public class PrintControlProperties
    {
        public PrintFontSubsetMode FontSubset { get; set; }
        public float RasterDPI { get; set; }
        public ColorSpace ColorSpace { get; set; }
    }

    /// <summary>Direct2D printing to a print document package (Windows 8 print API).</summary>
    public class PrintControl : IDisposable
    {
        public static PrintControl Create(Device device, WIC.ImagingFactory factory, IntPtr documentTarget, PrintControlProperties properties)
        {
            throw new PlatformNotSupportedException("Direct2D printing needs the Windows print document package API.");
        }

        public void AddPage(CommandList page, Size2F size) { }
        public void Close() { }
        public void Dispose() { }
    }

    /// <summary>The print document package target (XPS/OpenXPS spooling).</summary>
    public class PrintDocumentPackageTarget : IDisposable
    {
        public IntPtr NativePointer { get; private set; }
        public Guid[] GetPackageTargetTypes() => new Guid[0];
        public void Dispose() { }
    }

    public class PrintDocumentPackageTargetFactory : IDisposable
    {
        public static PrintDocumentPackageTargetFactory Create()
        {
            throw new PlatformNotSupportedException("Print document packages need the Windows print API.");
        }

        public PrintDocumentPackageTarget CreateDocumentPackageTargetForPrintJob(string printerName, string jobName, IntPtr outputStream, Storage.ComStream printTicket)
        {
            throw new PlatformNotSupportedException("Print document packages need the Windows print API.");
        }

        public void Dispose() { }
    }
}
