// Stand-in for the maker's DirectX wrapper (C1.Util.DX): the geometry and colour values its callers
// pass around (rectangles as edges, points, sizes, 3x2 matrices, colours), the dispose helper and
// HRESULT checks. Drawing goes through System.Drawing (see Direct2D.cs).
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace C1.Util.DX
{
    /// <summary>A rectangle held as its four edges; width and height follow from them.</summary>
    public struct RectF
    {
        public static readonly RectF Empty = new RectF();
        public float Left, Top, Right, Bottom;

        public RectF(float width, float height) : this(0f, 0f, width, height) { }

        public RectF(float x, float y, float width, float height)
        {
            Left = x;
            Top = y;
            Right = x + width;
            Bottom = y + height;
        }

        /// <summary>Moving X or Y keeps the size.</summary>
        public float X { get => Left; set { Right += value - Left; Left = value; } }
        public float Y { get => Top; set { Bottom += value - Top; Top = value; } }
        public float Width => Right - Left;
        public float Height => Bottom - Top;
        public bool HasSpace => Right > Left && Bottom > Top;
        public Point2F Center => new Point2F((Left + Right) / 2f, (Top + Bottom) / 2f);

        public bool Contains(float x, float y) => x >= Left && x < Right && y >= Top && y < Bottom;

        /// <summary>Becomes the overlap with r; no overlap leaves a rectangle without space.</summary>
        public void IntersectFast(ref RectF r)
        {
            Left = Math.Max(Left, r.Left);
            Top = Math.Max(Top, r.Top);
            Right = Math.Min(Right, r.Right);
            Bottom = Math.Min(Bottom, r.Bottom);
        }

        public void Offset(float dx, float dy)
        {
            Left += dx;
            Right += dx;
            Top += dy;
            Bottom += dy;
        }

        public static RectF Offset(RectF r, float dx, float dy)
        {
            r.Offset(dx, dy);
            return r;
        }

        public void Scale(float f)
        {
            Left *= f;
            Top *= f;
            Right *= f;
            Bottom *= f;
        }

        public void Inflate(float dx, float dy)
        {
            Left -= dx;
            Right += dx;
            Top -= dy;
            Bottom += dy;
        }

        public RectangleF ToRectangleF() => RectangleF.FromLTRB(Left, Top, Right, Bottom);

        public override string ToString() => $"{Left},{Top},{Right},{Bottom}";
    }

    public struct Point2F
    {
        public float X, Y;

        public Point2F(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float DistanceSquared(Point2F p) => (p.X - X) * (p.X - X) + (p.Y - Y) * (p.Y - Y);
    }

    public struct Size2F
    {
        public float Width, Height;

        public Size2F(float width, float height)
        {
            Width = width;
            Height = height;
        }
    }

    public struct Size2L
    {
        public int Width, Height;

        public Size2L(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }

    public struct RectL
    {
        public int X, Y, Width, Height;

        public RectL(int width, int height) : this(0, 0, width, height) { }

        public RectL(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }

    public struct Ellipse
    {
        public Point2F Point;
        public float RadiusX, RadiusY;

        public Ellipse(Point2F center, float radiusX, float radiusY)
        {
            Point = center;
            RadiusX = radiusX;
            RadiusY = radiusY;
        }
    }

    /// <summary>A colour with float channels (0 to 1).</summary>
    public struct ColorF
    {
        public float R, G, B, A;

        public ColorF(float r, float g, float b, float a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public ColorF(Color c) : this(c.R / 255f, c.G / 255f, c.B / 255f, c.A / 255f) { }

        public static ColorF FromArgb(int r, int g, int b) => new ColorF(Color.FromArgb(r, g, b));
        public static ColorF White => new ColorF(Color.White);
        public static ColorF LightBlue => new ColorF(Color.LightBlue);
        public static ColorF SkyBlue => new ColorF(Color.SkyBlue);

        public Color ToColor() => Color.FromArgb(Clamp(A), Clamp(R), Clamp(G), Clamp(B));

        private static int Clamp(float v) => Math.Max(0, Math.Min(255, (int)Math.Round(v * 255f)));
    }

    /// <summary>
    /// A 3x2 affine matrix for row vectors (p' = p * M), as System.Drawing's Matrix uses:
    /// Multiply(a, b) applies a first, then b.
    /// </summary>
    public struct Matrix3x2
    {
        public float M11, M12, M21, M22, M31, M32;

        public Matrix3x2(float m11, float m12, float m21, float m22, float m31, float m32)
        {
            M11 = m11;
            M12 = m12;
            M21 = m21;
            M22 = m22;
            M31 = m31;
            M32 = m32;
        }

        public static Matrix3x2 Identity => new Matrix3x2(1, 0, 0, 1, 0, 0);
        public static Matrix3x2 Scale(float s) => new Matrix3x2(s, 0, 0, s, 0, 0);
        public static Matrix3x2 Translation(float x, float y) => new Matrix3x2(1, 0, 0, 1, x, y);

        /// <summary>Clockwise on screen (y down) for a positive angle in degrees.</summary>
        public static Matrix3x2 Rotation(float degrees)
        {
            double a = degrees * Math.PI / 180.0;
            float c = (float)Math.Round(Math.Cos(a), 6), s = (float)Math.Round(Math.Sin(a), 6);
            return new Matrix3x2(c, s, -s, c, 0, 0);
        }

        public static Matrix3x2 Multiply(ref Matrix3x2 a, ref Matrix3x2 b) => new Matrix3x2(
            a.M11 * b.M11 + a.M12 * b.M21, a.M11 * b.M12 + a.M12 * b.M22,
            a.M21 * b.M11 + a.M22 * b.M21, a.M21 * b.M12 + a.M22 * b.M22,
            a.M31 * b.M11 + a.M32 * b.M21 + b.M31, a.M31 * b.M12 + a.M32 * b.M22 + b.M32);

        public System.Drawing.Drawing2D.Matrix ToMatrix() => new System.Drawing.Drawing2D.Matrix(M11, M12, M21, M22, M31, M32);
    }

    public static class DXUtil
    {
        /// <summary>Disposes the object and clears the reference.</summary>
        public static void Dispose<T>(ref T value) where T : class, IDisposable
        {
            T v = value;
            value = null;
            v?.Dispose();
        }
    }

    public struct HResult
    {
        public int Code;

        public static explicit operator HResult(int code) => new HResult { Code = code };

        /// <summary>Throws for a failure code (negative).</summary>
        public void CheckError()
        {
            if (Code < 0)
                throw new COMException("The operation failed (0x" + Code.ToString("X8") + ").", Code);
        }
    }
}

namespace C1.Util.DX.DXGI
{
    public enum Format { B8G8R8A8_UNorm = 87 }
}

namespace C1.Util.DX.WIC
{
    /// <summary>The imaging factory: bitmaps are System.Drawing bitmaps here.</summary>
    public class ImagingFactory : IDisposable
    {
        public void Dispose() { }
    }

    public static class ContainerFormatGuids
    {
        public static readonly Guid Png = new Guid("1b7cfaf4-713f-473c-bbcd-6137425faeaf");
    }
}

namespace C1.Util.DX.Storage
{
    /// <summary>A COM IStream; none is made here (CreateStreamOnHGlobal is Windows only).</summary>
    public class ComStream : IDisposable
    {
        public ComStream(IntPtr native)
        {
            NativePointer = native;
        }

        public IntPtr NativePointer { get; private set; }

        public void Dispose()
        {
            NativePointer = IntPtr.Zero;
        }
    }

    /// <summary>Wraps a managed stream for COM callers.</summary>
    public class ComStreamProxy : IDisposable
    {
        public ComStreamProxy(System.IO.Stream stream)
        {
            Stream = stream;
        }

        public System.IO.Stream Stream { get; private set; }

        public void Dispose()
        {
            Stream = null;
        }
    }

    public static class ComStreamShadow
    {
        /// <summary>A COM pointer for the proxy; needs the Windows COM runtime.</summary>
        public static IntPtr ToIntPtr(ComStreamProxy proxy)
        {
            throw new PlatformNotSupportedException("COM stream shadows need the Windows COM runtime.");
        }
    }
}
