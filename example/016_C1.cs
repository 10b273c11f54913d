/*
 * Draws a map from one vector layer of regions, routes and city points, some built in code and
 * some read from a GeoRSS string, with a legend and a zoom and centre computed from the layer.
 * MapSamples turns flat coordinate lists into styled items, reading the values in pairs with x as
 * longitude and y as latitude. A toolbar above the map saves it to a PNG file and swaps a dark
 * theme onto the pan, zoom and scale tools through SampleTheme.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using C1.FlexMap;
using C1.Win.Map;

namespace Example
{
    partial class MainForm
    {
        // Part 016: a map of a few cities (points), routes (lines) and regions (polygons), some read
        // from a GeoRSS feed, with a legend, the distance scale and the pan and zoom tools; no tiles.
        // The buttons above save the map as a bitmap (GetBitmap) and apply a dark theme (ThemeChanged).
        static Control Part016()
        {
            var map = new C1Map { Size = new Size(1000, 650), BackColor = Color.FromArgb(220, 235, 245) };
            var layer = new VectorLayer();
            // An alpha of 120 out of 255 makes the regions partly see-through, so the map colour
            // shows beneath them.
            Color city = Color.Firebrick, route = Color.SteelBlue, region = Color.FromArgb(120, Color.OliveDrab);
            // The numbers are read as longitude, latitude pairs: the ten values for the Alps give
            // a polygon with five corners.
            layer.Items.Add(MapSamples.Area("Alps", region, LabelPosition.Center, 5.8, 45.0, 10.0, 47.4, 16.0, 47.6, 13.5, 46.0, 7.0, 44.0));
            layer.Items.Add(MapSamples.Area("Po valley", region, LabelPosition.Bottom, 7.5, 45.3, 12.3, 45.5, 12.0, 44.5, 7.8, 44.6));
            // One line passes through four cities in the order given; the points added below use
            // the same coordinates, so the cities sit on the route.
            layer.Items.Add(MapSamples.Line(route, 2.35, 48.86, 13.40, 52.52, 16.37, 48.21, 12.50, 41.90));
            layer.Items.Add(MapSamples.Line(route, -3.70, 40.42, 2.35, 48.86));
            // Each tuple holds a name, a longitude and a latitude, read back as Item1, Item2 and
            // Item3.
            foreach (var c in new[] { ("Paris", 2.35, 48.86), ("Berlin", 13.40, 52.52), ("Rome", 12.50, 41.90), ("Madrid", -3.70, 40.42), ("Vienna", 16.37, 48.21) })
                layer.Items.Add(MapSamples.Point(c.Item1, city, c.Item2, c.Item3));

            // GeoRSS writes latitude before longitude, so these pairs run the other way round from
            // the numbers passed to MapSamples above.
            const string feed = "<rss xmlns:georss='http://www.georss.org/georss'><channel>"
                + "<item><title>Prague</title><georss:point>50.08 14.43</georss:point></item>"
                + "<item><title>Rhine</title><georss:line>47.6 7.6 49.0 8.4 50.0 8.3 51.0 6.8 51.8 6.1</georss:line></item>"
                + "</channel></rss>";
            foreach (var record in GeoRssReader.Read(new MemoryStream(Encoding.UTF8.GetBytes(feed))))
            {
                // Point or Line is chosen only for its styling by geometry kind; the geometry is
                // then taken from the record on the next line.
                var item = record.Geometry is GeoPoint ? MapSamples.Point(null, city, 0, 0) : MapSamples.Line(route);
                item.Geometry = record.Geometry;
                // The label comes from the record's "title" entry, cast to string.
                item.Label = (string)record.Data["title"];
                layer.Items.Add(item);
            }
            map.Layers.Add(layer);

            var legend = new MapLegend();
            legend.Title.Caption = "Legend";
            legend.Items.Add(MapSamples.Swatch("Cities", city));
            legend.Items.Add(MapSamples.Swatch("Routes", route));
            legend.Items.Add(MapSamples.Swatch("Regions", region));
            map.Legends.Add(legend);

            // Called after the layer is added to the map, so its items are in place when the zoom
            // and centre are worked out; both values are then set on the viewport.
            map.CalculateAutoZoomCenter(out double zoom, out C1.Win.Interop.Point center);
            map.Viewport.Zoom = zoom;
            map.Viewport.Center = center;

            var bar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 30 };
            var save = new Button { Text = "Save bitmap...", AutoSize = true };
            save.Click += (s, e) =>
            {
                // The dialog and the image are both disposed by their using blocks, and nothing is
                // written if the user cancels.
                using (var dialog = new SaveFileDialog { Filter = "PNG images|*.png", FileName = "map.png" })
                    if (dialog.ShowDialog(map) == DialogResult.OK)
                        using (Image image = map.GetBitmap(false))
                            image.Save(dialog.FileName, System.Drawing.Imaging.ImageFormat.Png);
            };
            var dark = new CheckBox { Text = "Dark theme", AutoSize = true, Appearance = Appearance.Button };
            // Each key names a tool, a part and a property; the pan and zoom parts each get two
            // back colours.
            var theme = new SampleTheme(new Dictionary<string, Color>
            {
                { @"C1Map\Pan\Style\BackColor", Color.FromArgb(62, 62, 66) },
                { @"C1Map\Pan\Style\BackColor2", Color.FromArgb(30, 30, 30) },
                { @"C1Map\Pan\Marker\BackColor", Color.FromArgb(0, 122, 204) },
                { @"C1Map\Pan\Marker\BackColor2", Color.FromArgb(0, 90, 158) },
                { @"C1Map\Zoom\Button\BackColor", Color.FromArgb(62, 62, 66) },
                { @"C1Map\Zoom\Button\BackColor2", Color.FromArgb(30, 30, 30) },
                { @"C1Map\Zoom\Button\ForeColor", Color.White },
                { @"C1Map\Zoom\Track\BackColor", Color.FromArgb(30, 30, 30) },
                { @"C1Map\Zoom\Track\BackColor2", Color.FromArgb(62, 62, 66) },
                { @"C1Map\Zoom\Thumb\BackColor", Color.FromArgb(0, 122, 204) },
                { @"C1Map\Zoom\Thumb\BackColor2", Color.FromArgb(0, 90, 158) },
                { @"C1Map\Scale\Bar\LineColor", Color.FromArgb(0, 90, 158) },
                { @"C1Map\Scale\Bar\TextColor", Color.FromArgb(0, 90, 158) },
            });
            // Checked passes the theme and unchecked passes null.
            dark.CheckedChanged += (s, e) => map.ThemeChanged(dark.Checked ? theme : null);
            bar.Controls.Add(save);
            bar.Controls.Add(dark);
            // Fill docking replaces the fixed size only now, after the zoom calculation has run.
            map.Dock = DockStyle.Fill;
            var page = new Panel();
            page.Controls.Add(map);
            // The bar is added after the map, so it is docked to the top first and the map fills
            // the space below.
            page.Controls.Add(bar);
            return page;
        }

        // Sample items of the part 016 tab.
        static class MapSamples
        {
            internal static VectorItem Point(string name, Color color, double x, double y)
            {
                var item = new VectorItem(new GeoPoint(x, y)) { Label = name, LabelPosition = LabelPosition.Right };
                item.Style.BackColor = color;
                item.Style.Stroke.Color = Color.White;
                return item;
            }

            /// <summary>
            /// With params, callers list coordinates inline; with no numbers at all, the line
            /// starts out with an empty point list.
            /// </summary>
            internal static VectorItem Line(Color color, params double[] xy)
            {
                var item = new VectorItem(new GeoLineString(Points(xy))) { LabelPosition = LabelPosition.Center };
                item.Style.Stroke.Color = color;
                item.Style.Stroke.Width = 3;
                return item;
            }

            internal static VectorItem Area(string name, Color color, LabelPosition position, params double[] xy)
            {
                // The polygon has a single outer ring built from the points, with no holes.
                var item = new VectorItem(new GeoPolygon(new List<GeoLinearRing> { new GeoLinearRing(Points(xy)) })) { Label = name, LabelPosition = position };
                item.Style.BackColor = color;
                item.Style.Stroke.Color = Color.DarkOliveGreen;
                return item;
            }

            static List<GeoPoint> Points(double[] xy)
            {
                var points = new List<GeoPoint>();
                // The condition i + 1 < Length takes only whole pairs, so a trailing odd value is
                // dropped: five numbers give two points.
                for (int i = 0; i + 1 < xy.Length; i += 2)
                    points.Add(new GeoPoint(xy[i], xy[i + 1]));
                return points;
            }

            /// <summary>
            /// A legend entry carries only a label and a fill colour, matching the colour of the
            /// items it describes.
            /// </summary>
            internal static MapLegendItem Swatch(string label, Color color)
            {
                var item = new MapLegendItem { Label = label };
                item.Style.BackColor = color;
                return item;
            }
        }
    }
}
