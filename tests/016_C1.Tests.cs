/*
 * Tests for the map engine: drawing, wheel zoom and panning, screen and geographic conversion, hit
 * testing, the Mercator projection, the distance scale, pan-tool theming and the GeoRSS reader.
 * Each test builds its own engine through the Engine helpers, so no state is shared between tests.
 * Ring and Polygon turn flat coordinate lists into geometries, and Item wraps a geometry with fill
 * and stroke colors. At zoom 2 with 256-pixel tiles the world is 1024 pixels wide, and (0, 0) sits
 * at the viewport centre (100, 100). So one degree of longitude is about 2.84 pixels.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using C1.FlexMap;
using C1.Win.Map;
using Xunit;
using GeoPt = C1.Win.Interop.Point;

namespace Part016
{
    public class MapEngineTests
    {
        // The engine as FlexMapBuilder makes it: one layer reading the items, a 200 x 200 viewport at zoom 2 on (0, 0).
        static C1FlexMap Engine(params VectorItem[] items) => Engine(new[] { items });

        /// <summary>
        /// Each inner array becomes one layer, added in order, so a later layer lies above an
        /// earlier one. The hit-test rules test relies on that when two identical squares overlap.
        /// The 20 given here is the zoom ceiling that ZoomDelta(100) stops at.
        /// </summary>
        static C1FlexMap Engine(VectorItem[][] layers)
        {
            var map = new C1FlexMap(new GeographicCoordinateSystem(), new Size(256, 256), 0, 20, false, null)
            {
                ViewportBounds = new RectangleF(0, 0, 200, 200),
                Zoom = 2,
                Center = new GeoPt(0, 0)
            };
            foreach (var items in layers)
                map.Layers.Add(new Layer(new VectorLayer(), () => items.Select(i => new Vector(i, i.Geometry, i.Style, i.Label, i.LabelPosition))));
            return map;
        }

        static VectorItem Item(GeoGeometry geometry, Color back, Color stroke)
        {
            var item = new VectorItem(geometry);
            item.Style.BackColor = back;
            item.Style.Stroke.Color = stroke;
            return item;
        }

        /// <summary>
        /// Takes x, y pairs from a flat list; a trailing odd value is dropped by the integer
        /// division. For example, Ring(-10, -10, 10, -10) gives two points.
        /// </summary>
        static List<GeoPoint> Ring(params double[] xy) => Enumerable.Range(0, xy.Length / 2).Select(i => new GeoPoint(xy[2 * i], xy[2 * i + 1])).ToList();

        /// <summary>
        /// The first ring is the outline and any later rings are holes, which is how the donut in
        /// the hit-test rules is built.
        /// </summary>
        static GeoPolygon Polygon(params List<GeoPoint>[] rings) => new GeoPolygon(rings.Select(r => new GeoLinearRing(r)).ToList());

        /// <summary>
        /// Adds the red, green and blue differences and ignores alpha. The bound of 60 tolerates
        /// antialiased edges but still tells red, blue and white apart.
        /// </summary>
        static bool Near(Color a, Color b) => Math.Abs(a.R - b.R) + Math.Abs(a.G - b.G) + Math.Abs(a.B - b.B) < 60;

        [Fact]
        public void MapDrawsAreasMarkersLabelsAndTheDistanceScale()
        {
            // The ±10° square spans about 28 pixels either side of the centre, roughly 72 to 128,
            // so pixel (100, 100) must be red.
            var area = Item(Polygon(Ring(-10, -10, 10, -10, 10, 10, -10, 10)), Color.Red, Color.Transparent);
            // 30° east is about 85 pixels right of centre, near x = 185, and still inside the
            // 200-pixel viewport.
            var city = Item(new GeoPoint(30, 0), Color.Blue, Color.Transparent);
            city.Label = "City";
            city.LabelPosition = LabelPosition.Left;
            var engine = Engine(area, city);
            using (var bitmap = new Bitmap(200, 200))
            using (var g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                var controller = new MapController(new MapDrawContext(null, g));
                engine.Render(controller.Context);
                var scale = new MapDistanceScale(null);
                // The scale is laid out in the bottom-left strip (x 0–120, y 150–200), which is
                // why the last assertion scans column 10 over rows 150–199.
                var layout = MapDrawingHelpers.ComputeItemLayout(scale, new RectangleF(0, 150, 120, 50), false);
                new DistanceScaleRenderer(scale, engine).Paint(controller, layout);

                Assert.True(Near(Color.Red, bitmap.GetPixel(100, 100)));
                var marker = engine.GeographicToScreen(new GeoPt(30, 0));
                Assert.True(Near(Color.Blue, bitmap.GetPixel((int)marker.X, (int)marker.Y)));
                // the label is left of the marker, the scale bar at the bottom left
                Assert.Contains(Enumerable.Range(120, 55), x => bitmap.GetPixel(x, 100).R < 128 && bitmap.GetPixel(x, 100).B < 128);
                Assert.Contains(Enumerable.Range(150, 50), y => bitmap.GetPixel(10, y).ToArgb() == Color.Black.ToArgb());
            }
        }

        [Fact]
        public void WheelZoomKeepsThePointUnderTheCursor_TranslateMovesTheContent_ZoomStaysInRange()
        {
            var engine = Engine();
            var under = engine.ScreenToGeographic(new GeoPt(150, 60));
            // ZoomDelta adds to the zoom (2 + 1.5 = 3.5) and shifts the centre so the geographic
            // point under (150, 60) stays at that pixel.
            engine.ZoomDelta(1.5, new Point(150, 60));
            var after = engine.GeographicToScreen(under);
            Assert.Equal(3.5, engine.Zoom);
            Assert.Equal(150, after.X, 6);
            Assert.Equal(60, after.Y, 6);

            // Translate moves the content by screen pixels: the same point is now 10 pixels right
            // and 20 pixels up.
            engine.Translate(10, -20);
            var moved = engine.GeographicToScreen(under);
            Assert.Equal(after.X + 10, moved.X, 6);
            Assert.Equal(after.Y - 20, moved.Y, 6);

            // A huge delta is clamped to the maximum zoom rather than overflowing the range.
            engine.ZoomDelta(100);
            Assert.Equal(20, engine.Zoom);
        }

        [Fact]
        public void ScreenAndGeographicPointsConvertBothWays_HitTestFindsTheItem()
        {
            var area = Item(Polygon(Ring(-10, -10, 10, -10, 10, 10, -10, 10)), Color.Red, Color.Transparent);
            var engine = Engine(area);
            var p = new GeoPt(-71.92, 45.256);
            // A round trip through screen coordinates must return the point to 9 decimals, so the
            // two conversions are exact inverses.
            var back = engine.ScreenToGeographic(engine.GeographicToScreen(p));
            Assert.Equal(p.X, back.X, 9);
            Assert.Equal(p.Y, back.Y, 9);
            Assert.Equal(100, engine.GeographicToScreen(new GeoPt(0, 0)).X, 9);

            // (110, 95) lies inside the square's 72–128 pixel span, while (20, 20) lies outside
            // every item, so HitTest returns null there. The Layer's Tag is the VectorLayer the
            // helper passed in.
            var hit = engine.HitTest(null, new Point(110, 95));
            Assert.Same(area, hit.Vector.Tag);
            Assert.IsType<VectorLayer>(hit.Layer.Tag);
            Assert.Null(engine.HitTest(null, new Point(20, 20)));
        }

        [Fact]
        public void HitTestRules_MarkerRadius_LineTolerance_PolygonHoles_TopmostFirst()
        {
            var point = Item(new GeoPoint(-40, 40), Color.Blue, Color.Transparent);
            var line = Item(new GeoLineString(Ring(-40, -40, 0, -40, 0, -60)), Color.Transparent, Color.Green);
            var donut = Item(Polygon(Ring(20, -20, 60, -20, 60, 20, 20, 20), Ring(30, -10, 50, -10, 50, 10, 30, 10)), Color.Red, Color.Transparent);
            var lower = Item(Polygon(Ring(-20, 20, 0, 20, 0, 40, -20, 40)), Color.Red, Color.Transparent);
            var upper = Item(Polygon(Ring(-20, 20, 0, 20, 0, 40, -20, 40)), Color.Red, Color.Transparent);
            // Two layers: the first holds the marker, the line, the lower square and the donut,
            // and the second holds only the upper square.
            var engine = Engine(new[] { new[] { point, line, lower, donut }, new[] { upper } });
            Func<double, double, GeoPt> at = (x, y) => engine.GeographicToScreen(new GeoPt(x, y));
            Func<GeoPt, int, int, object> hit = (p, dx, dy) => engine.HitTest(null, new Point((int)Math.Round(p.X) + dx, (int)Math.Round(p.Y) + dy))?.Vector.Tag;

            var marker = at(-40, 40);
            // 7 pixels from the marker's centre still hits and 10 pixels does not, so the marker's
            // hit radius lies between the two.
            Assert.Same(point, hit(marker, 7, 0));
            Assert.Null(hit(marker, 10, 0));

            var corner = at(0, -40);
            // The line runs east to the corner at (0, -40), then south. A point 20 pixels west of
            // the corner and 3 pixels off the horizontal leg hits, and 6 pixels off misses. The
            // point at (-10, +10) is 10 pixels from both legs and misses, so the bend is not
            // filled in like an area.
            Assert.Same(line, hit(corner, -20, 3));
            Assert.Null(hit(corner, -20, 6));
            Assert.Null(hit(corner, -10, 10));

            // 25° lies in the ring between the outline (20–60) and the hole (30–50), so it hits;
            // 40° lies in the hole, so it misses. One pixel inside the hole's edge at 30° still
            // counts as the donut.
            Assert.Same(donut, hit(at(25, 0), 0, 0));
            Assert.Null(hit(at(40, 0), 0, 0));
            Assert.Same(donut, hit(at(30, 0), 1, 0));

            // Both squares cover the point, and the one in the later layer is returned.
            Assert.Same(upper, hit(at(-10, 30), 0, 0));
        }

        [Fact]
        public void MercatorProjection_UnitSquareWorld_LatitudeClampedAt85()
        {
            var cs = new GeographicCoordinateSystem();
            // Project maps the world onto a unit square: the origin lands at (0.5, 0.5) and
            // longitude -180 at x = 0.
            var middle = cs.Project(new GeoPt(0, 0));
            Assert.Equal(0.5, middle.X, 12);
            Assert.Equal(0.5, middle.Y, 12);
            var corner = cs.Project(new GeoPt(-180, 85.05112878));
            Assert.Equal(0, corner.X, 12);
            // The latitude limit maps to y = 0, so y grows southward. The next line shows that
            // latitudes beyond the limit are clamped to the same y.
            Assert.Equal(0, corner.Y, 6);
            Assert.Equal(corner.Y, cs.Project(new GeoPt(0, 89)).Y, 12);
            // The projection is symmetric about the equator: y(-60) = 1 - y(60).
            Assert.Equal(1 - cs.Project(new GeoPt(0, 60)).Y, cs.Project(new GeoPt(0, -60)).Y, 12);
            var berlin = cs.Unproject(cs.Project(new GeoPt(13.4, 52.52)));
            Assert.Equal(13.4, berlin.X, 9);
            Assert.Equal(52.52, berlin.Y, 9);
        }

        [Fact]
        public void DistanceScalePicksTheLongestRoundLengthThatFits_OrTheShortestAboveTheMinimum()
        {
            var engine = Engine();
            // At zoom 0 the 256-pixel view covers the whole equator, so one pixel is
            // 2π·6371000/256 ≈ 156 km. That unit is what the expected MetricPixels divides by.
            engine.Zoom = 0;
            engine.ViewportBounds = new RectangleF(0, 0, 256, 256);
            var scale = engine.DistanceScale;
            scale.MaxPixels = 100;
            scale.MinPixels = 20;
            // A 100-pixel maximum allows about 15,600 km, and the longest round length under that
            // is 10000 km, drawn at about 64 pixels. In miles, 100 pixels is about 9,700 mi, and
            // the longest round length under it is 5000 mi.
            scale.UpdateScale();
            Assert.Equal("10000 km", scale.MetricLabel);
            Assert.Equal(10000e3 / (2 * Math.PI * 6371000 / 256), scale.MetricPixels, 1);
            Assert.Equal("5000 mi", scale.ImperialLabel);

            scale.MaxPixels = 25;
            // Now lengths must fall between 20 and 25 pixels, roughly 3,100 to 3,900 km. 2000 km
            // is only about 13 pixels and 5000 km is about 32, so no round length fits. The scale
            // falls back to the shortest one above the minimum, which is 5000 km, and it may
            // exceed MaxPixels.
            scale.UpdateScale();
            Assert.Equal("5000 km", scale.MetricLabel);
            Assert.True(scale.MetricPixels > 25);
        }

        // A theme as the theme engine hands it to ThemeChanged: values by path.
        public class Theme
        {
            /// <summary>
            /// Keys are backslash-separated paths. GetColor and GetEnumStr index the dictionary
            /// directly, so a missing path throws KeyNotFoundException and a lookup must be guarded
            /// by HasValue. GetColor needs a stored Color.
            /// </summary>
            public Dictionary<string, object> Values = new Dictionary<string, object>();
            public bool HasValue(string path) => Values.ContainsKey(path);
            public Color GetColor(string path) => (Color)Values[path];
            public string GetEnumStr(string path) => Values[path].ToString();
        }

        [Fact]
        public void ThemeSetsTheValuesTheUserLeft_KeepsTheUsersOwn_AndAThemeWithoutThemRestoresTheDefault()
        {
            // what C1Map.ThemeChanged does for the pan tool: its template (a clone of Default) applies the theme
            const BindingFlags any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
            // The template type is nested and reached by reflection. Clone gives a separate copy
            // to apply, so the static Default stays untouched and can be passed as the set of
            // defaults.
            var template = typeof(C1Map).GetNestedType("StyleTemplateSettings", any);
            var defaults = template.GetProperty("Default", any).GetValue(null);
            var applied = template.GetMethod("Clone").Invoke(defaults, null);
            var pan = template.GetProperty("PanSettings").GetValue(applied);
            var apply = pan.GetType().GetMethod("ApplyToPanTool");
            var tool = new MapPanTool(null);
            // ApplyToPanTool receives the tool, the default pan settings and an object of its
            // third parameter's type built from the test Theme through a one-argument constructor.
            Action<Theme> themeChanged = theme => apply.Invoke(pan, new[] { tool, template.GetProperty("PanSettings").GetValue(defaults), Activator.CreateInstance(apply.GetParameters()[2].ParameterType, theme) });
            // A value the user set before any theme arrives; the assertions check that themes
            // leave it alone.
            tool.PanStyle.BackColor2 = Color.Gold;

            var green = new Theme();
            green.Values["C1Map\\Pan\\Style\\BackColor"] = Color.Green;
            green.Values["C1Map\\Pan\\Style\\BackColor2"] = Color.Yellow;
            green.Values["C1Map\\Pan\\Style\\GradientStyle"] = GradientStyle.Radial;
            themeChanged(green);
            Assert.Equal(Color.Green, tool.PanStyle.BackColor);
            Assert.Equal(GradientStyle.Radial, tool.PanStyle.GradientStyle);
            Assert.Equal(Color.Gold, tool.PanStyle.BackColor2);

            // A theme with no pan values puts BackColor back to the default (243, 243, 243) but
            // still keeps the user's BackColor2.
            themeChanged(new Theme());
            Assert.Equal(Color.FromArgb(243, 243, 243), tool.PanStyle.BackColor);
            Assert.Equal(Color.Gold, tool.PanStyle.BackColor2);
        }

        /// <summary>
        /// The XML text is encoded as UTF-8 into a stream because the reader reads from a stream.
        /// </summary>
        static List<GeoGeometryRecord> Read(string xml) => GeoRssReader.Read(new MemoryStream(Encoding.UTF8.GetBytes(xml)));

        [Fact]
        public void GeoRssReadsSimplePointsLinesAndW3cPositions()
        {
            // The item without geometry produces no record. A georss point is "lat lon", so A gets
            // X = -71.92 and Y = 45.256. geo:long becomes X, so C gets X = 20.25.
            var records = Read("<rss xmlns:georss='http://www.georss.org/georss' xmlns:geo='http://www.w3.org/2003/01/geo/wgs84_pos#'><channel>"
                + "<item><title>A</title><georss:point>45.256 -71.92</georss:point></item>"
                + "<item><title>B</title><georss:line>45 -70 46 -71 47 -72</georss:line></item>"
                + "<item><title>C</title><geo:lat>10.5</geo:lat><geo:long>20.25</geo:long></item>"
                + "<item><title>none</title></item></channel></rss>");
            Assert.Equal(new[] { "A", "B", "C" }, records.Select(r => (string)r.Data["title"]));
            var a = Assert.IsType<GeoPoint>(records[0].Geometry);
            Assert.Equal(-71.92, a.X);
            Assert.Equal(45.256, a.Y);
            Assert.Equal(3, Assert.IsType<GeoLineString>(records[1].Geometry).Points.Count);
            Assert.Equal(20.25, ((GeoPoint)records[2].Geometry).X);
            // Surrounding whitespace and a comma between the coordinates are accepted as well.
            var indented = Read("<rss xmlns:georss='http://www.georss.org/georss'><channel><item><title>D</title><georss:point>\n    45.5, -71.5\n  </georss:point></item></channel></rss>");
            Assert.Equal(-71.5, ((GeoPoint)Assert.Single(indented).Geometry).X);
            // An RDF root whose only item has no geometry yields an empty list.
            Assert.Empty(Read("<rdf:RDF xmlns:rdf='http://www.w3.org/1999/02/22-rdf-syntax-ns#'><item><title>E</title></item></rdf:RDF>"));
            // what the reader gives a vector layer shows
            var engine = Engine(records.Select(r => Item(r.Geometry, Color.Blue, Color.Blue)).ToArray());
            Assert.Equal(3, engine.Layers[0].Vectors.Count);
        }

        [Fact]
        public void GeoRssReadsAtomWithGmlWhere_FeedLevelShapeFirst()
        {
            // In Atom, a feed-level georss:where becomes a record of its own, placed before the
            // entries. gml:pos "1 2" is also lat-lon order, giving X = 2.
            var records = Read("<feed xmlns='http://www.w3.org/2005/Atom' xmlns:georss='http://www.georss.org/georss' xmlns:gml='http://www.opengis.net/gml'>"
                + "<title>feed</title><georss:where><gml:Point><gml:pos>1 2</gml:pos></gml:Point></georss:where>"
                + "<entry><title>area</title><georss:where><gml:Polygon><gml:exterior><gml:LinearRing><gml:posList>0 0 0 10 10 10 0 0</gml:posList></gml:LinearRing></gml:exterior></gml:Polygon></georss:where></entry>"
                + "<entry><title>box</title><georss:where><gml:Envelope><gml:lowerCorner>0 0</gml:lowerCorner><gml:upperCorner>5 5</gml:upperCorner></gml:Envelope></georss:where></entry>"
                + "</feed>");
            Assert.Equal(new[] { "feed", "area", "box" }, records.Select(r => (string)r.Data["title"]));
            Assert.Equal(2, ((GeoPoint)records[0].Geometry).X);
            // The posList is read in pairs as (lat, lon): (0,0), (0,10), (10,10), (0,0), so the X
            // values are 0, 10, 10, 0.
            Assert.Equal(new[] { 0.0, 10, 10, 0 }, ((GeoPolygon)records[1].Geometry).Rings[0].Points.Select(p => p.X));
            // The envelope's two corners become a four-point ring.
            Assert.Equal(4, ((GeoPolygon)records[2].Geometry).Rings[0].Points.Count);
            Assert.Equal(3, records[2].Data.Fields.Count);
        }
    }
}
