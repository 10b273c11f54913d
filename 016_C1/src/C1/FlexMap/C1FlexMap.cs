using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using C1.Win.Map;
using Point = C1.Win.Interop.Point;

namespace C1.FlexMap
{
    /// <summary>
    /// The map engine. Geographic points go to logical points through the coordinate system (the
    /// world is the unit square), and logical points to the screen by the zoom: at zoom z the world
    /// is ZoomSize times 2^z pixels, with the centre in the middle of ViewportBounds. It draws the
    /// tiles and the vector layers and finds the vector under a point.
    /// </summary>
    internal class C1FlexMap
    {
        /// <summary>The radius of the marker drawn for a point, in pixels.</summary>
        internal const float MarkerRadius = 5;

        private readonly ICoordinateSystem coordinates;
        private readonly Size zoomSize;
        private readonly double minZoom, maxZoom;
        private readonly bool loop;
        private readonly TileLayer tiles;
        private double zoom;
        private Point center;

        internal C1FlexMap(ICoordinateSystem coordinates, Size zoomSize, double minZoom, double maxZoom, bool loop, TileLayer tiles)
        {
            this.coordinates = coordinates;
            this.zoomSize = zoomSize;
            this.minZoom = minZoom;
            this.maxZoom = maxZoom;
            this.loop = loop;
            this.tiles = tiles;
            zoom = minZoom;
            Center = new Point();
            DistanceScale = new DistanceScale(this);
        }

        public List<Layer> Layers { get; } = new List<Layer>();
        public DistanceScale DistanceScale { get; }
        public RectangleF ViewportBounds { get; set; }

        /// <summary>Gets or sets the zoom level, kept within the viewport's MinZoom..MaxZoom.</summary>
        public double Zoom
        {
            get => zoom;
            set => zoom = Math.Max(minZoom, Math.Min(maxZoom, value));
        }

        /// <summary>
        /// Gets or sets the geographic centre. It stays on the world: the latitude within the
        /// square, the longitude wrapped round when the map loops and kept within ±180° otherwise.
        /// </summary>
        public Point Center
        {
            get => coordinates.Unproject(center);
            set => SetLogicCenter(coordinates.Project(value));
        }

        private double ScaleX => zoomSize.Width * Math.Pow(2, zoom);
        private double ScaleY => zoomSize.Height * Math.Pow(2, zoom);
        private double MidX => ViewportBounds.X + ViewportBounds.Width / 2.0;
        private double MidY => ViewportBounds.Y + ViewportBounds.Height / 2.0;

        private void SetLogicCenter(Point p)
        {
            p.X = loop ? p.X - Math.Floor(p.X) : Math.Max(0, Math.Min(1, p.X));
            p.Y = Math.Max(0, Math.Min(1, p.Y));
            center = p;
        }

        public void ZoomDelta(double delta) => Zoom += delta;

        /// <summary>Zooms by the delta, keeping the map point under the screen point where it is.</summary>
        public void ZoomDelta(double delta, System.Drawing.Point position)
        {
            var screen = new Point(position.X, position.Y);
            var before = ScreenToLogic(screen);
            Zoom += delta;
            var after = ScreenToLogic(screen);
            SetLogicCenter(new Point(center.X + before.X - after.X, center.Y + before.Y - after.Y));
        }

        /// <summary>Moves the map's content by dx, dy pixels: the centre goes the other way.</summary>
        public void Translate(float dx, float dy)
        {
            SetLogicCenter(new Point(center.X - dx / ScaleX, center.Y - dy / ScaleY));
        }

        public Point GeographicToLogic(Point point) => coordinates.Project(point);
        public Point LogicToGeographic(Point point) => coordinates.Unproject(point);
        public Point LogicToScreen(Point point) => new Point(MidX + (point.X - center.X) * ScaleX, MidY + (point.Y - center.Y) * ScaleY);
        public Point ScreenToLogic(Point point) => new Point(center.X + (point.X - MidX) / ScaleX, center.Y + (point.Y - MidY) / ScaleY);
        public Point GeographicToScreen(Point point) => LogicToScreen(GeographicToLogic(point));
        public Point ScreenToGeographic(Point point) => LogicToGeographic(ScreenToLogic(point));
        public Point ScreenToGeographic(System.Drawing.Point point) => ScreenToGeographic(new Point(point.X, point.Y));

        /// <summary>Reads every layer's vectors again from their source and projects them anew.</summary>
        public void SetFullRepaint()
        {
            foreach (var layer in Layers)
                SetFullRepaint(layer);
        }

        public void SetFullRepaint(Layer layer) => layer.Reload();

        /// <summary>Draws the tiles, then the layers' shapes in order, then all labels over them.</summary>
        public void Render(MapDrawContext context)
        {
            var g = context.Graphics;
            if (tiles != null && !string.IsNullOrEmpty(tiles.UriFormat))
                DrawTiles(context);
            foreach (var vector in Layers.SelectMany(l => l.Vectors))
                Draw(g, vector, Screen(vector));
            foreach (var vector in Layers.SelectMany(l => l.Vectors))
                DrawLabel(g, vector, Screen(vector));
        }

        /// <summary>
        /// Draws the tiles of the nearest whole zoom level that cover the viewport, scaled to the
        /// current zoom. Tiles that are not loaded yet are left out.
        /// </summary>
        private void DrawTiles(MapDrawContext context)
        {
            int level = (int)Math.Round(zoom), count = 1 << level;
            var origin = LogicToScreen(new Point());
            double w = ScaleX / count, h = ScaleY / count;
            var b = ViewportBounds;
            int x0 = (int)Math.Floor((b.Left - origin.X) / w), x1 = (int)Math.Floor((b.Right - origin.X) / w);
            int y0 = Math.Max(0, (int)Math.Floor((b.Top - origin.Y) / h)), y1 = Math.Min(count - 1, (int)Math.Floor((b.Bottom - origin.Y) / h));
            for (int x = x0; x <= x1; x++)
            {
                if (!loop && (x < 0 || x >= count))
                    continue;
                for (int y = y0; y <= y1; y++)
                {
                    var image = context.GetTile(tiles, level, ((x % count) + count) % count, y);
                    if (image != null)
                        context.Graphics.DrawImage(image, (float)(origin.X + x * w), (float)(origin.Y + y * h), (float)w, (float)h);
                }
            }
        }

        /// <summary>The vector's point lists in screen coordinates.</summary>
        private List<PointF[]> Screen(Vector vector)
        {
            if (vector.Logic == null)
                vector.Logic = vector.Geometry.Parts.Select(p => p.Select(q => coordinates.Project(new Point(q.X, q.Y))).ToArray()).ToList();
            return vector.Logic.Select(p => p.Select(q => LogicToScreen(q).ToPointF()).ToArray()).ToList();
        }

        private static void Draw(Graphics g, Vector vector, List<PointF[]> parts)
        {
            var style = vector.Style;
            var bounds = Bounds(parts);
            Brush brush = MapDrawingHelpers.HasTransparentBackground(style) ? null : MapDrawingHelpers.CreateBackgroundBrush(style, bounds, 1.0);
            Pen pen = MapDrawingHelpers.IsLineHidden(style.Stroke) ? null : MapDrawingHelpers.CreateStrokePen(style, 1.0);
            using (var path = new GraphicsPath(FillMode.Alternate))
            {
                if (vector.Geometry is GeoPoint)
                    path.AddEllipse(bounds.X - MarkerRadius, bounds.Y - MarkerRadius, 2 * MarkerRadius, 2 * MarkerRadius);
                else
                {
                    foreach (var part in parts.Where(p => p.Length > 1))
                    {
                        if (vector.Geometry is GeoPolygon || vector.Geometry is GeoLinearRing)
                            path.AddPolygon(part);
                        else
                        {
                            path.StartFigure();
                            path.AddLines(part);
                        }
                    }
                    if (!(vector.Geometry is GeoPolygon))
                        brush = null;
                }
                if (brush != null)
                    g.FillPath(brush, path);
                if (pen != null && path.PointCount > 0)
                    g.DrawPath(pen, path);
            }
            brush?.Dispose();
            pen?.Dispose();
        }

        /// <summary>
        /// Draws the label on the side of the item its position names: the shape's box (a point's
        /// marker) is widened by the label's size, and the label is aligned in it by
        /// CreateLabelFormat, so it sits just outside the shape, or on its middle for Center.
        /// </summary>
        private static void DrawLabel(Graphics g, Vector vector, List<PointF[]> parts)
        {
            if (string.IsNullOrEmpty(vector.Label))
                return;
            var style = vector.Style;
            var box = Bounds(parts);
            if (vector.Geometry is GeoPoint)
                box.Inflate(MarkerRadius, MarkerRadius);
            var size = g.MeasureString(vector.Label, style.Font);
            box.Inflate(size.Width + 2, size.Height + 2);
            using (var format = MapDrawingHelpers.CreateLabelFormat(vector.LabelPosition, false))
            using (var brush = new SolidBrush(style.ForeColor))
                g.DrawString(vector.Label, style.Font, brush, box, format);
        }

        private static RectangleF Bounds(List<PointF[]> parts)
        {
            var all = parts.SelectMany(p => p).ToList();
            if (all.Count == 0)
                return RectangleF.Empty;
            float x = all.Min(p => p.X), y = all.Min(p => p.Y);
            return new RectangleF(x, y, all.Max(p => p.X) - x, all.Max(p => p.Y) - y);
        }

        /// <summary>
        /// Returns the topmost vector at the point (the last layer first, the last item first), or
        /// null. A point is hit within its marker, a line within a few pixels of it, a polygon
        /// inside its outline and outside its holes, or near an edge.
        /// </summary>
        public FlexHitInfo HitTest(MapDrawContext context, System.Drawing.Point point)
        {
            for (int i = Layers.Count - 1; i >= 0; i--)
            {
                var vectors = Layers[i].Vectors;
                for (int j = vectors.Count - 1; j >= 0; j--)
                {
                    if (Hits(vectors[j], Screen(vectors[j]), point))
                        return new FlexHitInfo(Layers[i], vectors[j]);
                }
            }
            return null;
        }

        private static bool Hits(Vector vector, List<PointF[]> parts, PointF p)
        {
            var geometry = vector.Geometry;
            float tolerance = 3 + Math.Max(0, vector.Style.Stroke.Width) / 2;
            if (geometry is GeoPoint)
                return parts.Count > 0 && Distance(p, parts[0][0], parts[0][0]) <= MarkerRadius + tolerance;
            bool closed = geometry is GeoPolygon || geometry is GeoLinearRing;
            bool inside = false;
            foreach (var part in parts)
            {
                for (int k = closed ? 0 : 1; k < part.Length; k++)
                {
                    PointF a = part[k == 0 ? part.Length - 1 : k - 1], b = part[k];
                    if (Distance(p, a, b) <= tolerance)
                        return true;
                    if ((a.Y > p.Y) != (b.Y > p.Y) && p.X < a.X + (p.Y - a.Y) * (b.X - a.X) / (b.Y - a.Y))
                        inside = !inside;
                }
            }
            return geometry is GeoPolygon && inside;
        }

        /// <summary>The distance from p to the segment a-b.</summary>
        private static double Distance(PointF p, PointF a, PointF b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y, len = dx * dx + dy * dy;
            double t = len == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / len));
            double x = a.X + t * dx - p.X, y = a.Y + t * dy - p.Y;
            return Math.Sqrt(x * x + y * y);
        }
    }

    /// <summary>An engine layer: the vectors read from its source, and the map layer (Tag) they come from.</summary>
    internal class Layer
    {
        private readonly Func<IEnumerable<Vector>> source;

        internal Layer(object tag, Func<IEnumerable<Vector>> source)
        {
            Tag = tag;
            this.source = source;
            Reload();
        }

        public object Tag { get; }
        public List<Vector> Vectors { get; private set; }

        internal void Reload() => Vectors = source().ToList();
    }

    /// <summary>An engine vector: the shape and how to draw it, and the item (Tag) it comes from.</summary>
    internal class Vector
    {
        internal Vector(object tag, GeoGeometry geometry, Style style, string label, LabelPosition labelPosition)
        {
            Tag = tag;
            Geometry = geometry;
            Style = style;
            Label = label;
            LabelPosition = labelPosition;
        }

        public object Tag { get; }
        public GeoGeometry Geometry { get; }
        public Style Style { get; }
        public string Label { get; }
        public LabelPosition LabelPosition { get; }

        /// <summary>The projected point lists, made at the first draw.</summary>
        internal List<Point[]> Logic;
    }

    /// <summary>The vector found by a hit test, and its layer.</summary>
    internal class FlexHitInfo
    {
        internal FlexHitInfo(Layer layer, Vector vector)
        {
            Layer = layer;
            Vector = vector;
        }

        public Layer Layer { get; }
        public Vector Vector { get; }
    }

    /// <summary>
    /// Picks round lengths (1, 2 or 5 times a power of ten) for the distance scale, metric and
    /// imperial, that are drawn between MinPixels and MaxPixels long at the map's centre.
    /// </summary>
    internal class DistanceScale
    {
        private const double EarthRadius = 6371000, MetersPerFoot = 0.3048, FeetPerMile = 5280;
        private readonly C1FlexMap map;

        internal DistanceScale(C1FlexMap map)
        {
            this.map = map;
        }

        public double MaxPixels { get; set; } = 100;
        public double MinPixels { get; set; } = 20;
        public double MetricPixels { get; private set; }
        public double ImperialPixels { get; private set; }
        public string MetricLabel { get; private set; }
        public string ImperialLabel { get; private set; }

        public void UpdateScale()
        {
            var b = map.ViewportBounds;
            double x = b.X + b.Width / 2.0, y = b.Y + b.Height / 2.0;
            var p1 = map.ScreenToGeographic(new Point(x - 0.5, y));
            var p2 = map.ScreenToGeographic(new Point(x + 0.5, y));
            double metersPerPixel = GreatCircle(p1, p2);
            MetricLabel = Pick(metersPerPixel, 1000, "m", "km", out double metric);
            MetricPixels = metric;
            ImperialLabel = Pick(metersPerPixel / MetersPerFoot, FeetPerMile, "ft", "mi", out double imperial);
            ImperialPixels = imperial;
        }

        /// <summary>
        /// The longest round length drawn no longer than MaxPixels, or the shortest not shorter than
        /// MinPixels when none fits. Lengths are counted in the large unit when the longest bar
        /// reaches one of it.
        /// </summary>
        private string Pick(double unitsPerPixel, double large, string smallName, string largeName, out double pixels)
        {
            pixels = 0;
            if (!(unitsPerPixel > 0))
                return "";
            bool inLarge = MaxPixels * unitsPerPixel >= large;
            if (inLarge)
                unitsPerPixel /= large;
            double best = 0;
            for (int e = (int)Math.Floor(Math.Log10(Math.Max(1, MinPixels) * unitsPerPixel)); ; e++)
            {
                double step = Math.Pow(10, e);
                foreach (var m in new[] { 1.0, 2.0, 5.0 })
                {
                    double length = m * step, px = length / unitsPerPixel;
                    if (px < MinPixels)
                        continue;
                    bool fits = px <= MaxPixels;
                    if (fits || best == 0)
                        best = length;
                    if (!fits)
                    {
                        pixels = best / unitsPerPixel;
                        return best + " " + (inLarge ? largeName : smallName);
                    }
                }
            }
        }

        private static double GreatCircle(Point a, Point b)
        {
            double lat1 = a.Y * Math.PI / 180, lat2 = b.Y * Math.PI / 180, dLon = (b.X - a.X) * Math.PI / 180;
            double h = Math.Pow(Math.Sin((lat2 - lat1) / 2), 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Pow(Math.Sin(dLon / 2), 2);
            return 2 * EarthRadius * Math.Asin(Math.Sqrt(Math.Min(1, h)));
        }
    }
}
