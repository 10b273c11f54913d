using System;
using System.Collections.Generic;
using System.Linq;
using C1.Win.Interop;

namespace C1.FlexMap
{
    /// <summary>
    /// A geographic shape. Coordinates are X = longitude and Y = latitude, in degrees.
    /// </summary>
    public abstract class GeoGeometry
    {
        /// <summary>The point lists that make up the shape: one for a point or a line, one per ring for a polygon.</summary>
        internal abstract IEnumerable<IList<GeoPoint>> Parts { get; }

        /// <summary>Gets whether the shape has no point.</summary>
        public bool IsEmpty => !Parts.Any(p => p.Count > 0);

        /// <summary>Gets the longitude/latitude bounds of the shape; Rect.Empty for an empty shape.</summary>
        public Rect Bounds
        {
            get
            {
                var points = Parts.SelectMany(p => p).ToList();
                if (points.Count == 0)
                    return Rect.Empty;
                double x = points.Min(p => p.X), y = points.Min(p => p.Y);
                return new Rect(x, y, points.Max(p => p.X) - x, points.Max(p => p.Y) - y);
            }
        }
    }

    /// <summary>A single position.</summary>
    public class GeoPoint : GeoGeometry
    {
        public GeoPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>Gets the longitude.</summary>
        public double X { get; }

        /// <summary>Gets the latitude.</summary>
        public double Y { get; }

        internal override IEnumerable<IList<GeoPoint>> Parts => new[] { new[] { this } };
    }

    /// <summary>A line through a list of points.</summary>
    public class GeoLineString : GeoGeometry
    {
        public GeoLineString(List<GeoPoint> points)
        {
            Points = points ?? throw new ArgumentNullException(nameof(points));
        }

        public List<GeoPoint> Points { get; }

        internal override IEnumerable<IList<GeoPoint>> Parts => new[] { Points };
    }

    /// <summary>A closed ring of points; the last point joins the first.</summary>
    public class GeoLinearRing : GeoLineString
    {
        public GeoLinearRing(List<GeoPoint> points) : base(points)
        {
        }
    }

    /// <summary>An area: the first ring is the outline, later rings are holes.</summary>
    public class GeoPolygon : GeoGeometry
    {
        public GeoPolygon(List<GeoLinearRing> rings)
        {
            Rings = rings ?? throw new ArgumentNullException(nameof(rings));
        }

        public List<GeoLinearRing> Rings { get; }

        internal override IEnumerable<IList<GeoPoint>> Parts => Rings.Select(r => (IList<GeoPoint>)r.Points);
    }

    /// <summary>A shape with the data read along with it.</summary>
    public class GeoGeometryRecord
    {
        public GeoGeometryRecord(GeoGeometry geometry, IGeoGeometryRecordData data)
        {
            Geometry = geometry;
            Data = data;
        }

        public GeoGeometry Geometry { get; }
        public IGeoGeometryRecordData Data { get; }
    }

    /// <summary>The named values of a record.</summary>
    public interface IGeoGeometryRecordData
    {
        object this[string name] { get; }
        IList<IGeoGeometryRecordField> Fields { get; }
    }

    /// <summary>The name and kind of a record value.</summary>
    public interface IGeoGeometryRecordField
    {
        string Name { get; }
        GeoGeometryRecordFieldType Type { get; }
    }

    /// <summary>The kinds of record values.</summary>
    public enum GeoGeometryRecordFieldType
    {
        String,
        Integer,
        Decimal,
        Long,
        DateTime,
        Double,
        Float,
        Boolean
    }

    /// <summary>A record field.</summary>
    public class GeoRecordField : IGeoGeometryRecordField
    {
        public GeoRecordField(string name, GeoGeometryRecordFieldType type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; }
        public GeoGeometryRecordFieldType Type { get; }
    }

    /// <summary>Record values held by name; a name never set reads as null.</summary>
    public class GeoRecordData : IGeoGeometryRecordData
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public object this[string name]
        {
            get { return values.TryGetValue(name, out var value) ? value : null; }
            set { values[name] = value; }
        }

        public IList<IGeoGeometryRecordField> Fields { get; set; }
    }
}
