// Stand-in for the print-document engine (C1.FenleVel): points, sizes, rectangles and lengths in
// document units, with unit conversion. Compiled into C1.PrintDocument.8 (see README).
using System;
using System.Drawing;
using System.Xml.Serialization;

namespace C1.FenleVel
{
    /// <summary>Units of document lengths. Default stands for the document's own unit.</summary>
    public enum UnitTypeEnum
    {
        Default,
        Pixel,
        Point,
        Inch,
        Document,
        Display,
        HundredthsOfAnInch,
    }

    public struct PointD
    {
        [XmlAttribute("X")] public double X;
        [XmlAttribute("Y")] public double Y;

        public PointD(double x, double y)
        {
            X = x;
            Y = y;
        }

        public static readonly PointD Empty = new PointD();

        public PointF ToPointF()
        {
            return new PointF((float)X, (float)Y);
        }

        public static implicit operator PointD(Point p)
        {
            return new PointD(p.X, p.Y);
        }

        public static explicit operator PointD(PointF p)
        {
            return new PointD(p.X, p.Y);
        }
    }

    public struct SizeD
    {
        public double Width;
        public double Height;

        public SizeD(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public static readonly SizeD Empty = new SizeD();
    }

    public struct RectangleD
    {
        [XmlAttribute("X")] public double X;
        [XmlAttribute("Y")] public double Y;
        [XmlAttribute("Width")] public double Width;
        [XmlAttribute("Height")] public double Height;

        public RectangleD(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public RectangleD(PointD location, SizeD size) : this(location.X, location.Y, size.Width, size.Height)
        {
        }

        public static readonly RectangleD Empty = new RectangleD();

        public double Left { get { return X; } }
        public double Top { get { return Y; } }
        public double Right { get { return X + Width; } }
        public double Bottom { get { return Y + Height; } }
        public PointD TopLeft { get { return new PointD(X, Y); } }
        public PointD BottomRight { get { return new PointD(Right, Bottom); } }

        public bool Contains(PointD p)
        {
            return p.X >= X && p.X < Right && p.Y >= Y && p.Y < Bottom;
        }

        public void Offset(double dx, double dy)
        {
            X += dx;
            Y += dy;
        }

        public void Offset(PointD p)
        {
            Offset(p.X, p.Y);
        }

        public RectangleF ToRectangleF()
        {
            return new RectangleF((float)X, (float)Y, (float)Width, (float)Height);
        }

        public override string ToString()
        {
            return string.Format("{{X={0},Y={1},Width={2},Height={3}}}", X, Y, Width, Height);
        }
    }

    /// <summary>A length with its unit.</summary>
    public struct Unit
    {
        [XmlAttribute("Value")] double _value;
        [XmlAttribute("Units")] UnitTypeEnum _units;

        public Unit(double value, UnitTypeEnum units)
        {
            _value = value;
            _units = units;
        }

        public double Value { get { return _value; } }

        public UnitTypeEnum Units { get { return _units; } }

        /// <summary>The length in the given unit; pixels are counted at the given dpi.</summary>
        public double ConvertUnit(UnitTypeEnum units, float dpi)
        {
            return Utils.ConvertUnits(_value, _units, units, dpi, dpi);
        }

        public override string ToString()
        {
            return _value.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + _units;
        }
    }
}
