// Stand-in for C1.Win.Interop (the maker's shared interop library): the double-precision Point, Size
// and Rect and the colour helper as the parts call them.
using System.Drawing;

namespace C1.Win.Interop
{
    /// <summary>A point with double coordinates.</summary>
    public struct Point
    {
        public static readonly Point Empty = new Point();

        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }

        public PointF ToPointF() => new PointF((float)X, (float)Y);

        public override string ToString() => X + "; " + Y;
    }

    /// <summary>A size with double width and height.</summary>
    public struct Size
    {
        public Size(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; set; }
        public double Height { get; set; }

        public static implicit operator Size(SizeF size) => new Size(size.Width, size.Height);

        public static explicit operator Size(System.Drawing.Size size) => new Size(size.Width, size.Height);
    }

    /// <summary>
    /// A rectangle with double coordinates. Empty has negative size and is left out of unions; a
    /// rectangle of zero size (a single point) is not empty.
    /// </summary>
    public struct Rect
    {
        public static readonly Rect Empty = new Rect { X = double.PositiveInfinity, Y = double.PositiveInfinity, Width = double.NegativeInfinity, Height = double.NegativeInfinity };

        public Rect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public bool IsEmpty => Width < 0;
        public double Right => X + Width;
        public double Bottom => Y + Height;
        public Point TopLeft => new Point(X, Y);
        public Point BottomRight => new Point(Right, Bottom);

        public static Rect Union(Rect a, Rect b)
        {
            if (a.IsEmpty)
                return b;
            if (b.IsEmpty)
                return a;
            double x = System.Math.Min(a.X, b.X), y = System.Math.Min(a.Y, b.Y);
            return new Rect(x, y, System.Math.Max(a.Right, b.Right) - x, System.Math.Max(a.Bottom, b.Bottom) - y);
        }
    }

    /// <summary>Colour helpers.</summary>
    public static class C1Colors
    {
        /// <summary>A colour is transparent when its alpha is zero.</summary>
        public static bool IsTransparent(Color color) => color.A == 0;
    }
}
