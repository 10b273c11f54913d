using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Reflection;
using C1.FlexMap;

namespace C1.Win.Map
{
    /// <summary>Receives the change notices of the objects it owns.</summary>
    internal interface INotify
    {
        void NotifyChanges();
    }

    /// <summary>
    /// Base of the map's settings objects: a change is passed to the owner, and through the owners
    /// to the map, which then lays itself out again and repaints.
    /// </summary>
    public abstract class NotifyObject : INotify
    {
        private INotify owner;

        /// <summary>Sets the owner told of changes.</summary>
        internal void SetOwner(INotify owner)
        {
            this.owner = owner;
        }

        private protected void Changed()
        {
            owner?.NotifyChanges();
        }

        private protected void Set<T>(ref T field, T value)
        {
            if (Equals(field, value))
                return;
            field = value;
            Changed();
        }

        void INotify.NotifyChanges()
        {
            Changed();
        }

        /// <summary>
        /// Whether the public settings of two objects of one type are the same, settings objects
        /// compared member by member. ShouldSerialize checks compare an object with a fresh one.
        /// </summary>
        internal static bool SameSettings(object x, object y)
        {
            foreach (var p in x.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!p.CanRead || p.GetIndexParameters().Length > 0 || p.PropertyType == typeof(C1Map))
                    continue;
                object vx = p.GetValue(x), vy = p.GetValue(y);
                if (vx is NotifyObject ? !SameSettings(vx, vy) : !(vx is System.Collections.ICollection) && !Equals(vx, vy))
                    return false;
            }
            return true;
        }
    }

    /// <summary>A list of map objects; adding, removing or changing one tells the owner.</summary>
    public class MapCollection<T> : Collection<T> where T : NotifyObject
    {
        private INotify owner;

        internal void SetOwner(INotify owner)
        {
            this.owner = owner;
            foreach (var item in this)
                item.SetOwner(owner);
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            item.SetOwner(owner);
            owner?.NotifyChanges();
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            item.SetOwner(owner);
            owner?.NotifyChanges();
        }

        protected override void RemoveItem(int index)
        {
            this[index].SetOwner(null);
            base.RemoveItem(index);
            owner?.NotifyChanges();
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
                item.SetOwner(null);
            base.ClearItems();
            owner?.NotifyChanges();
        }
    }

    /// <summary>The layers of a map, drawn in order over the tiles.</summary>
    public class MapLayersCollection : MapCollection<MapLayer>
    {
        internal MapLayersCollection(C1Map map)
        {
            SetOwner(map);
        }
    }

    /// <summary>The legends shown over a map.</summary>
    public class MapLegendsCollection : MapCollection<MapLegend>
    {
    }

    /// <summary>Base of the map's layers.</summary>
    public abstract class MapLayer : NotifyObject
    {
        private bool visible = true;

        /// <summary>Gets or sets whether the layer is drawn.</summary>
        public bool Visible { get => visible; set => Set(ref visible, value); }
    }

    /// <summary>A layer of vector items: points, lines and areas.</summary>
    public class VectorLayer : MapLayer
    {
        private bool track = true;

        public VectorLayer()
        {
            Items.SetOwner(this);
        }

        /// <summary>Gets or sets whether the layer's items count when the map zooms to its items.</summary>
        public bool Track { get => track; set => Set(ref track, value); }

        /// <summary>Gets the items of the layer.</summary>
        public MapCollection<VectorItem> Items { get; } = new MapCollection<VectorItem>();
    }

    /// <summary>
    /// A vector layer whose items follow the part of the map in view: before each paint the map
    /// checks the view and redraws the layer in full when the view has moved.
    /// </summary>
    public class VirtualLayer : VectorLayer
    {
        internal readonly ViewTracker Tracker = new ViewTracker();
    }

    /// <summary>Remembers the geographic area last in view.</summary>
    internal class ViewTracker
    {
        private Interop.Point topLeft, bottomRight;

        /// <summary>Returns whether the map's view differs from the one seen last time.</summary>
        internal bool ViewMoved(C1FlexMap map, VectorLayer layer)
        {
            var bounds = map.ViewportBounds;
            var tl = map.ScreenToGeographic(new Interop.Point(bounds.Left, bounds.Top));
            var br = map.ScreenToGeographic(new Interop.Point(bounds.Right, bounds.Bottom));
            bool moved = tl.X != topLeft.X || tl.Y != topLeft.Y || br.X != bottomRight.X || br.Y != bottomRight.Y;
            topLeft = tl;
            bottomRight = br;
            return moved;
        }
    }

    /// <summary>
    /// A shape on a vector layer: a point is drawn as a marker, a line as a stroke and a polygon as
    /// a filled area, in the item's style, with its label beside it.
    /// </summary>
    public class VectorItem : NotifyObject
    {
        private GeoGeometry geometry;
        private string label;
        private LabelPosition labelPosition;
        private bool visible = true;
        private bool track = true;

        public VectorItem()
        {
            Style.SetOwner(this);
        }

        public VectorItem(GeoGeometry geometry) : this()
        {
            this.geometry = geometry;
        }

        /// <summary>Gets or sets the shape, in longitude/latitude.</summary>
        public GeoGeometry Geometry { get => geometry; set => Set(ref geometry, value); }

        /// <summary>Gets the fill (back colours), line (stroke) and label (font, fore colour) style.</summary>
        public Style Style { get; } = new Style();

        /// <summary>Gets or sets the text drawn beside the item.</summary>
        public string Label { get => label; set => Set(ref label, value); }

        /// <summary>Gets or sets on which side of the item the label is drawn.</summary>
        public LabelPosition LabelPosition { get => labelPosition; set => Set(ref labelPosition, value); }

        /// <summary>Gets or sets whether the item is drawn.</summary>
        public bool Visible { get => visible; set => Set(ref visible, value); }

        /// <summary>Gets or sets whether the item counts when the map zooms to its items.</summary>
        public bool Track { get => track; set => Set(ref track, value); }
    }

    /// <summary>Where a label is drawn relative to its item.</summary>
    public enum LabelPosition
    {
        Center,
        Left,
        Right,
        Top,
        Bottom
    }

    /// <summary>How a background goes from BackColor to BackColor2.</summary>
    public enum GradientStyle
    {
        None,
        Horizontal,
        Vertical,
        Diagonal,
        DiagonalBack,
        Radial,
        FromCenter,
        VerticalCenter,
        HorizontalCenter,
        DiagonalCenter,
        DiagonalBackCenter
    }

    /// <summary>
    /// Turns geographic points (longitude, latitude) into logical points of the map plane and back.
    /// </summary>
    public interface ICoordinateSystem
    {
        Interop.Point Project(Interop.Point point);
        Interop.Point Unproject(Interop.Point point);
    }

    /// <summary>
    /// The spherical Mercator projection of tile maps: the world between latitudes ±85.0511 is a
    /// unit square, X from 0 at 180° W to 1 at 180° E, Y from 0 at the north edge to 1 at the south.
    /// </summary>
    public class GeographicCoordinateSystem : ICoordinateSystem
    {
        /// <summary>The latitude at which the Mercator world becomes square.</summary>
        internal const double MaxLatitude = 85.05112878;

        /// <summary>The system has no settings, so every instance is the default one.</summary>
        internal bool IsDefault => true;

        public Interop.Point Project(Interop.Point point)
        {
            var lat = Math.Max(-MaxLatitude, Math.Min(MaxLatitude, point.Y)) * Math.PI / 180;
            return new Interop.Point((point.X + 180) / 360, (1 - Math.Log(Math.Tan(lat) + 1 / Math.Cos(lat)) / Math.PI) / 2);
        }

        public Interop.Point Unproject(Interop.Point point)
        {
            var n = Math.PI * (1 - 2 * point.Y);
            return new Interop.Point(point.X * 360 - 180, Math.Atan(Math.Sinh(n)) * 180 / Math.PI);
        }
    }

    /// <summary>What is at a point of the map: a tool, or a vector item and its layer.</summary>
    public class HitTestInfo
    {
        internal HitTestInfo(MapVisualItem tool, Point point)
        {
            Tool = tool;
            Point = point;
        }

        internal HitTestInfo(MapLayer layer, VectorItem item, Point point)
        {
            Layer = layer;
            Item = item;
            Point = point;
        }

        /// <summary>Gets the pan or zoom tool at the point, if any.</summary>
        public MapVisualItem Tool { get; }

        /// <summary>Gets the layer of the item at the point, if any.</summary>
        public MapLayer Layer { get; }

        /// <summary>Gets the vector item at the point, if any.</summary>
        public VectorItem Item { get; }

        /// <summary>Gets the point tested, in control coordinates.</summary>
        public Point Point { get; }
    }
}
