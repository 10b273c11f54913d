/*
 * Turns a GeoRSS document, either an RSS root with channel items or an Atom feed with entries,
 * into a list of GeoGeometryRecord objects, each pairing one shape with the item's title, link and
 * description. Read loads the whole stream as text and hands it to _ReadGeoRssContent, which
 * parses the XML and builds an ordered list of nested reader classes depending on which namespace
 * prefixes the root element declares. Each item is offered to those readers in turn, and the first
 * one that returns a geometry decides the item's single record. The shared helpers _ToPoint,
 * _ToPoints and _ToDoubles turn comma- or whitespace-separated coordinate text into numbers,
 * swapping latitude-first pairs into points whose first argument is longitude.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace C1.FlexMap
{
    /// <summary>
    /// Provides methods for reading Geo RSS format.
    /// </summary>
    public static class GeoRssReader
    {
        /// <summary>
        /// These names serve twice: as local names of child elements looked up in the document's
        /// default namespace, and as the keys under which their text is stored in each record.
        /// </summary>
        private const string _TitleFieldName = "title";
        private const string _LinkFieldName = "link";
        private const string _DescriptionFieldName = "description";

        /// <summary>
        /// Reads a collection of geographic geometries from a Geo RSS stream.
        /// </summary>
        /// <param name="stream">The input stream.</param>
        /// <returns>
        /// A list of geographic geometries.
        /// </returns>
        public static List<GeoGeometryRecord> Read(Stream stream)
        {
            // Disposing the StreamReader also closes the caller's stream, so the stream cannot be
            // reused after Read returns; the whole content is buffered as one string before
            // parsing starts.
            using (StreamReader streamReader = new StreamReader(stream))
            {
                return _ReadGeoRssContent(streamReader.ReadToEnd());
            }
        }

        /// <summary>
        /// Builds the reader list once per document, optionally reads a shape held directly by the
        /// root element, then walks every item or entry; items for which no reader finds a shape
        /// produce no record at all.
        /// </summary>
        private static List<GeoGeometryRecord> _ReadGeoRssContent(string xmlContent)
        {
            List<GeoGeometryRecord> geometries = new List<GeoGeometryRecord>();

            // Malformed XML makes XElement.Parse throw, and nothing here catches it, so the
            // exception reaches the caller of Read.
            XElement rootElement = XElement.Parse(xmlContent);

            // When no default namespace is declared this is the empty namespace, so the "rss" and
            // "feed" comparisons below still match plain, unqualified element names.
            XNamespace defaultNamespace = rootElement.GetDefaultNamespace();

            // Starts empty so that a root that is neither rss nor feed yields no items; only the
            // root-level where shape can then produce a record.
            IEnumerable<XElement> xitems = new List<XElement>();
            if (rootElement.Name == defaultNamespace + "rss")
            {
                // Channel and item are matched by local name with no namespace and may sit at any
                // depth below the root.
                xitems = rootElement.Descendants("channel").Descendants("item");
            }
            else if (rootElement.Name == defaultNamespace + "feed")
            {
                // Atom entries are matched in the default namespace, which for an Atom feed is the
                // namespace declared on the root.
                xitems = rootElement.Descendants(defaultNamespace + "entry");
            }

            // Prefixes are resolved only from the root's scope, so a prefix declared solely on an
            // inner element gives null here and its readers are not added.
            XNamespace georssNamespace = rootElement.GetNamespaceOfPrefix("georss");
            XNamespace geoNamespace = rootElement.GetNamespaceOfPrefix("geo");
            XNamespace gmlNamespace = rootElement.GetNamespaceOfPrefix("gml");

            // Order matters: the item loop stops at the first reader that returns a shape, so
            // simple georss forms win over geo lat/long, which win over direct GML children, which
            // win over a georss where wrapper.
            List<GeometryReaderBase> geometryReaders = new List<GeometryReaderBase>();
            if (georssNamespace != null)
            {
                geometryReaders.Add(new PointReader(georssNamespace));
                geometryReaders.Add(new LineReader(georssNamespace));
                geometryReaders.Add(new PolygonReader(georssNamespace));
                geometryReaders.Add(new BoxReader(georssNamespace));
                geometryReaders.Add(new CircleReader(georssNamespace));
            }

            if (geoNamespace != null)
            {
                // Handles items that give their position as separate lat and long child elements
                // in the namespace bound to the "geo" prefix.
                geometryReaders.Add(new FeatureAttributes(geoNamespace));
            }

            if (gmlNamespace != null)
            {
                // These readers find GML shapes that are direct children of the item, without a
                // where wrapper.
                geometryReaders.Add(new GmlPolygonReader(gmlNamespace));
                geometryReaders.Add(new GmlPointReader(gmlNamespace));
                geometryReaders.Add(new GmlLineStringReader(gmlNamespace));
                geometryReaders.Add(new GmlEnvelopeReader(gmlNamespace));
            }

            // A single list instance is assigned to every record, so all records share the same
            // three string fields.
            List<IGeoGeometryRecordField> fields = new List<IGeoGeometryRecordField>
            {
                new GeoRecordField(_TitleFieldName, GeoGeometryRecordFieldType.String),
                new GeoRecordField(_LinkFieldName, GeoGeometryRecordFieldType.String),
                new GeoRecordField(_DescriptionFieldName, GeoGeometryRecordFieldType.String)
            };

            // handle case when node info is held by parent (feed) node.
            if (georssNamespace != null && gmlNamespace != null)
            {
                // Added last, this reader handles GML shapes nested in a georss where element; it
                // is also used right away on the root element itself.
                var geoWhereReader = new GeoGeometryRecordField(georssNamespace, gmlNamespace);
                geometryReaders.Add(geoWhereReader);

                // For the root, title, link and description are taken from the root's own direct
                // children, so an Atom feed's metadata lands in this record.
                var record = _GetGeoRssRecord(rootElement, defaultNamespace);
                record.Fields = fields;
                GeoGeometry geometry = geoWhereReader.ReadGeometry(rootElement);
                if (geometry != null)
                {
                    // When present, the root-level shape is always the first record in the result,
                    // ahead of all item records.
                    geometries.Add(new GeoGeometryRecord(geometry, record));
                }
            }

            // read individual feed elements
            foreach (var xitem in xitems)
            {
                // Each item gets its own record data, while the field list is the shared one.
                var record = _GetGeoRssRecord(xitem, defaultNamespace);
                record.Fields = fields;
                // At most one record per item: an item carrying, for example, both a georss point
                // and a gml Point yields only the georss point.
                foreach (var geometryReader in geometryReaders)
                {
                    GeoGeometry geometry = geometryReader.ReadGeometry(xitem);
                    if (geometry != null)
                    {
                        geometries.Add(new GeoGeometryRecord(geometry, record));
                        break;
                    }
                }
            }

            return geometries;
        }

        /// <summary>
        /// Any of the three elements that is absent simply leaves its key unset in the record
        /// rather than storing an empty value.
        /// </summary>
        private static GeoRecordData _GetGeoRssRecord(XElement xElement, XNamespace defaultNamespace)
        {
            GeoRecordData record = new GeoRecordData();
            _GetPropertyValue(xElement, defaultNamespace, _TitleFieldName, record);
            _GetPropertyValue(xElement, defaultNamespace, _LinkFieldName, record);
            _GetPropertyValue(xElement, defaultNamespace, _DescriptionFieldName, record);
            return record;
        }

        private static void _GetPropertyValue(XElement xElement, XNamespace defaultNamespace, string propertyName, GeoRecordData record)
        {
            // Only the first direct child with this name is read, and Value concatenates all text
            // beneath it, including text of nested elements.
            XElement value = xElement.Element(defaultNamespace + propertyName);
            if (value == null)
            {
                return;
            }
            record[propertyName] = value.Value;
        }

        /// <summary>
        /// Encapsulates tag-names supported by GeoRss.
        /// </summary>
        private abstract class GeometryReaderBase
        {
            /// <summary>
            /// Namespace used to qualify every element name a subclass looks up; for the where
            /// reader this is the georss namespace, not the GML one.
            /// </summary>
            private readonly XNamespace _Namespace;

            public abstract GeoGeometry ReadGeometry(XElement element);

            protected GeometryReaderBase(XNamespace ns)
            {
                _Namespace = ns;
            }

            protected XNamespace Namespace
            {
                get { return _Namespace; }
            }
        }

        // it is possible to have 2 shapes per rss item (one shape with where node which subnode has gml namespace
        // and one shape with another namespace) but we handle only shapes represented by geo and gml namespace
        // currently.
        private class GeoGeometryRecordField : GeometryReaderBase
        {
            /// <summary>
            /// Tried in order polygon, point, line string, envelope against the content of the
            /// where element; the first non-null result is returned.
            /// </summary>
            private readonly List<GeometryReaderBase> _GmlReaders;

            /// <summary>
            /// The georss namespace goes to the base so that "where" is qualified with it, while
            /// the GML namespace only qualifies the shapes inside.
            /// </summary>
            public GeoGeometryRecordField(XNamespace geoNamespace, XNamespace gmlNamespace) : base(geoNamespace)
            {
                _GmlReaders = new List<GeometryReaderBase>
                {
                    new GmlPolygonReader(gmlNamespace),
                    new GmlPointReader(gmlNamespace),
                    new GmlLineStringReader(gmlNamespace),
                    new GmlEnvelopeReader(gmlNamespace)
                };
            }

            public override GeoGeometry ReadGeometry(XElement element)
            {
                // Only a direct child named where is examined; without it the reader returns null
                // and the caller moves on.
                var where = element.Element(Namespace + "where");
                if (where != null)
                {
                    foreach (var gmlReader in _GmlReaders)
                    {
                        GeoGeometry geometry = gmlReader.ReadGeometry(where);
                        if (geometry != null)
                        {
                            return geometry;
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Reads lat and long child elements in the "geo" namespace; both must be present,
        /// otherwise null is returned.
        /// </summary>
        private class FeatureAttributes : GeometryReaderBase
        {
            public FeatureAttributes(XNamespace ns) : base(ns)
            {
            }

            public override GeoGeometry ReadGeometry(XElement element)
            {
                XElement lat = element.Element(Namespace + "lat");
                XElement longitude = element.Element(Namespace + "long");
                if (lat != null && longitude != null)
                {
                    // Text that is not a number makes double.Parse throw; longitude is passed
                    // first, matching how the helpers below build points.
                    return new GeoPoint(double.Parse(longitude.Value, CultureInfo.InvariantCulture), double.Parse(lat.Value, CultureInfo.InvariantCulture));
                }

                return null;
            }
        }

        /// <summary>
        /// Expects a Point element holding a pos element whose text is "lat lon", converted through
        /// _ToPoint.
        /// </summary>
        private class GmlPointReader : GeometryReaderBase
        {
            public GmlPointReader(XNamespace ns) : base(ns)
            {
            }

            public override GeoGeometry ReadGeometry(XElement element)
            {
                // we assume only Point gml.
                XElement point = element.Element(Namespace + "Point");
                if (point != null)
                {
                    var pos = point.Element(Namespace + "pos");
                    if (pos != null)
                    {
                        return _ToPoint(pos.Value);
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Reads only the outer boundary found at Polygon, exterior, LinearRing, posList; any
        /// interior rings are not read, so holes are lost.
        /// </summary>
        private class GmlPolygonReader : GeometryReaderBase
        {
            public GmlPolygonReader(XNamespace ns) : base(ns)
            {
            }

            public override GeoGeometry ReadGeometry(XElement element)
            {
                // we assume only Exterior Ring for gml polygon (Polygon > Exterior > LinearRing > posList)
                XElement polygon = element.Element(Namespace + "Polygon");
                if (polygon != null)
                {
                    var exterior = polygon.Element(Namespace + "exterior");
                    if (exterior != null)
                    {
                        var linearRing = exterior.Element(Namespace + "LinearRing");
                        if (linearRing != null)
                        {
                            var posList = linearRing.Element(Namespace + "posList");
                            if (posList != null)
                            {
                                // Null comes back when the list holds fewer than two numbers,
                                // which makes this reader return null instead of an empty polygon.
                                var points = _ToPoints(posList.Value);
                                if (points != null)
                                {
                                    GeoLinearRing extRing = new GeoLinearRing(points);
                                    return new GeoPolygon(new List<GeoLinearRing> { extRing });
                                }
                            }
                        }
                    }
                }
                return null;
            }
        }

        private class GmlLineStringReader : GeometryReaderBase
        {
            public GmlLineStringReader(XNamespace ns) : base(ns)
            {
            }

            public override GeoGeometry ReadGeometry(XElement element)
            {
                // we assume only one line string for gml (LineString > posList)
                XElement lineString = element.Element(Namespace + "LineString");
                if (lineString != null)
                {
                    var posList = lineString.Element(Namespace + "posList");
                    if (posList != null)
                    {
                        var points = _ToPoints(posList.Value);
                        if (points != null)
                        {
                            return new GeoLineString(points);
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Turns a GML Envelope with lowerCorner and upperCorner into a four-corner rectangular
        /// polygon.
        /// </summary>
        private class GmlEnvelopeReader : GeometryReaderBase
        {
            public GmlEnvelopeReader(XNamespace ns) : base(ns)
            {
            }

            public override GeoGeometry ReadGeometry(XElement element)
            {
                XElement envelope = element.Element(Namespace + "Envelope");
                if (envelope != null)
                {
                    var lowerCorner = envelope.Element(Namespace + "lowerCorner");
                    var upperCorner = envelope.Element(Namespace + "upperCorner");
                    if (lowerCorner != null && upperCorner != null)
                    {
                        // Example: lowerCorner "10 20" and upperCorner "30 40" give p1 with X 20
                        // and Y 10 and p2 with X 40 and Y 30, so the ring runs (20,10), (40,10),
                        // (40,30), (20,30) without repeating the first corner.
                        GeoPoint p1 = _ToPoint(lowerCorner.Value);
                        GeoPoint p2 = _ToPoint(upperCorner.Value);
                        // for envelope we will create polygon where p1 is lower left point and p2 is upper right point.
                        var geoLinearRing = new GeoLinearRing(new List<GeoPoint> { p1, new GeoPoint(p2.X, p1.Y), p2, new GeoPoint(p1.X, p2.Y) });
                        return new GeoPolygon(new List<GeoLinearRing> { geoLinearRing });
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Handles a georss point element whose text is a single "lat lon" pair.
        /// </summary>
        private class PointReader : GeometryReaderBase
        {
            public PointReader(XNamespace ns) : base(ns)
            {
            }

            public override GeoGeometry ReadGeometry(XElement element)
            {
                XElement point = element.Element(Namespace + "point");
                if (point != null)
                {
                    return _ToPoint(point.Value);
                }
                return null;
            }
        }

        /// <summary>
        /// Handles a georss line whose text is a flat list of latitude-longitude pairs, giving a
        /// line string with one point per pair.
        /// </summary>
        private class LineReader : GeometryReaderBase
        {
            public LineReader(XNamespace ns) : base(ns)
            {
            }

            public override GeoGeometry ReadGeometry(XElement element)
            {
                XElement line = element.Element(Namespace + "line");
                if (line != null)
                {
                    List<GeoPoint> points = _ToPoints(line.Value);
                    if (points != null)
                    {
                        return new GeoLineString(points);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// All pairs of the georss polygon become the exterior ring exactly as listed; the closing
        /// point, if repeated in the text, is kept.
        /// </summary>
        private class PolygonReader : GeometryReaderBase
        {
            public PolygonReader(XNamespace ns) : base(ns)
            {
            }

            public override GeoGeometry ReadGeometry(XElement element)
            {
                XElement polygon = element.Element(Namespace + "polygon");
                if (polygon != null)
                {
                    List<GeoPoint> points = _ToPoints(polygon.Value);
                    if (points != null)
                    {
                        GeoLinearRing extRing = new GeoLinearRing(points);
                        return new GeoPolygon(new List<GeoLinearRing> { extRing });
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// A georss box holds two pairs, lower corner first, then upper corner; for example "42.9
        /// -71.1 43.0 -69.9" yields corners (X -71.1, Y 42.9), (X -69.9, Y 42.9), (X -69.9, Y
        /// 43.0), (X -71.1, Y 43.0).
        /// </summary>
        private class BoxReader : GeometryReaderBase
        {
            public BoxReader(XNamespace ns) : base(ns)
            {
            }

            public override GeoGeometry ReadGeometry(XElement element)
            {
                XElement box = element.Element(Namespace + "box");
                if (box != null)
                {
                    List<GeoPoint> points = _ToPoints(box.Value);
                    if (points != null)
                    {
                        // for box we create polygon (rectangle) where points[0] is left lower corner and points[1] is right upper corner
                        GeoLinearRing rectangle = new GeoLinearRing(new List<GeoPoint>
                        {
                            points[0],
                            new GeoPoint(points[1].X, points[0].Y),
                            points[1],
                            new GeoPoint(points[0].X, points[1].Y)
                        });

                        return new GeoPolygon(new List<GeoLinearRing> { rectangle });
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Handles a georss circle given as "lat lon radius", with the radius in metres, by
        /// approximating it with a polygon.
        /// </summary>
        private class CircleReader : GeometryReaderBase
        {
            // number of subdivisions
            private const int _N = 100;

            public CircleReader(XNamespace ns) : base(ns)
            {
            }

            /// <summary>
            /// Great-circle destination point: from a centre in degrees, a distance d in kilometres
            /// and a bearing theta in radians measured from north, it converts to radians, computes
            /// the target latitude and longitude, and returns the point in degrees with longitude
            /// as the first argument.
            /// </summary>
            private static GeoPoint _ComputeEndPoint(double lat, double lon, double d, double theta)
            {
                lat = lat * Math.PI / 180;
                lon = lon * Math.PI / 180;

                // 6371 is the Earth's mean radius in kilometres, so d divided by it is the angular
                // distance; theta of 0 moves due north and raises the latitude.
                double lat2 = Math.Asin(Math.Sin(lat) * Math.Cos(d / 6371D) + Math.Cos(lat) * Math.Sin(d / 6371D) * Math.Cos(theta));
                // Adding pi, taking the remainder by 2 pi and subtracting pi again wraps an
                // eastward longitude that passes 180 degrees back into the negative range.
                double lon2 = ((lon + Math.Atan2(Math.Sin(theta) * Math.Sin(d / 6371D) * Math.Cos(lat), Math.Cos(d / 6371D) - Math.Sin(lat) * Math.Sin(lat2)) + Math.PI) % (2 * Math.PI)) - Math.PI;
                return new GeoPoint(lon2 * 180 / Math.PI, lat2 * 180 / Math.PI);
            }

            public override GeoGeometry ReadGeometry(XElement element)
            {
                XElement circle = element.Element(Namespace + "circle");
                if (circle != null)
                {
                    List<double> values = _ToDoubles(circle.Value);
                    // Exactly three numbers are required; a circle with more or fewer values
                    // yields no shape.
                    if (values != null && values.Count == 3)
                    {
                        // approximate the circle by a polygon of points at the given distance from the center
                        var radiusKm = values[2] * .001D;
                        // With 100 subdivisions each step is 2 pi / 100 radians, that is 3.6
                        // degrees of bearing between consecutive points.
                        var step = 2 * Math.PI / _N;
                        var points = new List<GeoPoint>();
                        // Bearings run from 0 up to 356.4 degrees, so the ring has 100 points and
                        // the first point is not repeated at the end.
                        for (int i = 0; i < _N; i++)
                        {
                            points.Add(_ComputeEndPoint(values[0], values[1], radiusKm, i * step));
                        }
                        var extRing = new GeoLinearRing(points);
                        return new GeoPolygon(new List<GeoLinearRing> { extRing });
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Converts one "lat lon" text into a point whose first argument is the longitude; for
        /// example "45.256 -71.92" becomes a point with X -71.92 and Y 45.256.
        /// </summary>
        private static GeoPoint _ToPoint(string value)
        {
            GeoPoint point = null;
            if (!string.IsNullOrEmpty(value))
            {
                // The split drops empty entries, and values beyond the first two are ignored. Fewer
                // than two parts return null.
                string[] coordinates = value.Replace(',', ' ').Split(new char[] { }, StringSplitOptions.RemoveEmptyEntries);
                if (coordinates.Length >= 2)
                {
                    // Non-numeric tokens make double.Parse throw; the error is not caught here or
                    // in the readers that call this method.
                    point = new GeoPoint(double.Parse(coordinates[1], CultureInfo.InvariantCulture), double.Parse(coordinates[0], CultureInfo.InvariantCulture));
                }
            }
            return point;
        }

        /// <summary>
        /// Unlike the two point helpers this never returns null: empty or null text gives an empty
        /// list, and every token is kept in order without pairing.
        /// </summary>
        private static List<double> _ToDoubles(string value)
        {
            List<double> doubles = new List<double>();

            if (!string.IsNullOrEmpty(value))
            {
                // position list can be separated by space, coma so we perform the replacing to normalize the string.
                value = value.Replace(',', ' ');

                string[] coordinates = value.Split(new char[] { }, StringSplitOptions.RemoveEmptyEntries);
                int count = coordinates.Length;
                // A text made only of separators splits into no entries, leaving the list empty.
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        doubles.Add(double.Parse(coordinates[i], CultureInfo.InvariantCulture));
                    }
                }
            }

            return doubles;
        }

        /// <summary>
        /// Pairs the numbers as latitude then longitude; null or empty text, or fewer than two
        /// numbers, returns null rather than an empty list.
        /// </summary>
        private static List<GeoPoint> _ToPoints(string value)
        {
            List<GeoPoint> points = null;

            if (!string.IsNullOrEmpty(value))
            {
                // position list can be separated by space, coma so we perform the replacing to normalize the string.
                value = value.Replace(',', ' ');

                string[] coordinates = value.Split(new char[] { }, StringSplitOptions.RemoveEmptyEntries);
                // Integer division drops an odd trailing number: "1 2 3 4 5" gives two points, (X
                // 2, Y 1) and (X 4, Y 3), and 5 is ignored.
                int count = coordinates.Length / 2;
                if (count > 0)
                {
                    points = new List<GeoPoint>();
                    for (int i = 0; i < count; i++)
                    {
                        // Token 2i is the latitude and token 2i+1 the longitude, so the odd token
                        // is passed first to place longitude in X.
                        points.Add(new GeoPoint(double.Parse(coordinates[i * 2 + 1], CultureInfo.InvariantCulture), double.Parse(coordinates[i * 2], CultureInfo.InvariantCulture)));
                    }
                }
            }

            return points;
        }
    }
}
