using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using C1.Win.Map.Localization;

namespace C1.Win.Map
{
    /// <summary>
    /// Base of the boxes drawn on the map (viewport, tools, scale, legends, titles): margin, border
    /// and padding round the content, a style for the box, and where it sits in the map.
    /// </summary>
    public abstract class MapVisualItem : NotifyObject
    {
        private Padding margin, padding;
        private ContentAlignment alignment;

        private protected MapVisualItem(C1Map map)
        {
            Map = map;
            Style.SetOwner(this);
            Reset();
        }

        internal C1Map Map { get; }

        public Padding Margin { get => margin; set => Set(ref margin, value); }
        public Padding Padding { get => padding; set => Set(ref padding, value); }

        /// <summary>Gets or sets the corner or side of the map where the item is placed.</summary>
        public ContentAlignment Alignment { get => alignment; set => Set(ref alignment, value); }

        /// <summary>Gets the style of the item's box.</summary>
        public Style Style { get; } = new Style();

        /// <summary>Whether any setting differs from the defaults.</summary>
        internal bool ShouldSerialize() => !SameSettings(this, Activator.CreateInstance(GetType(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { null }, null));

        /// <summary>Restores the defaults.</summary>
        internal virtual void Reset()
        {
            margin = padding = Padding.Empty;
            alignment = ContentAlignment.TopLeft;
            Style.Reset();
            Changed();
        }
    }

    /// <summary>
    /// The map area: the geographic point at its centre and the zoom level. At zoom z the world
    /// is ZoomSize times 2^z pixels wide.
    /// </summary>
    [DesignerSerializer(typeof(Design.MapViewportCodeDomSerializer), typeof(CodeDomSerializer))]
    public class MapViewport : MapVisualItem
    {
        private Interop.Point center;
        private double zoom, minZoom, maxZoom;
        private Size zoomSize;

        internal MapViewport(C1Map map) : base(map)
        {
        }

        /// <summary>Gets or sets the longitude (X) and latitude (Y) at the centre of the map.</summary>
        public Interop.Point Center
        {
            get => center;
            set => SetView(zoom, value, true);
        }

        /// <summary>Gets or sets the zoom level, from MinZoom to MaxZoom.</summary>
        public double Zoom
        {
            get => zoom;
            set
            {
                CheckRange(value);
                SetView(value, center, true);
            }
        }

        public double MinZoom
        {
            get => minZoom;
            set
            {
                CheckRange(value);
                if (value > maxZoom)
                    throw new ArgumentOutOfRangeException(nameof(value), Strings.MinZoomGreaterThanMaxZoom);
                Set(ref minZoom, value);
            }
        }

        public double MaxZoom
        {
            get => maxZoom;
            set
            {
                CheckRange(value);
                if (value < minZoom)
                    throw new ArgumentOutOfRangeException(nameof(value), Strings.MaxZoomSmallerThanMinZoom);
                Set(ref maxZoom, value);
            }
        }

        /// <summary>Gets or sets the size of the world (one tile) at zoom 0.</summary>
        public Size ZoomSize
        {
            get => zoomSize;
            set
            {
                if (value.Width <= 0 || value.Height <= 0)
                    throw new ArgumentOutOfRangeException(nameof(value), Strings.ValidZoomSize);
                Set(ref zoomSize, value);
            }
        }

        private static void CheckRange(double value)
        {
            if (value < C1Map.MinZoomValue || value > C1Map.MaxZoomValue)
                throw new ArgumentOutOfRangeException(nameof(value), string.Format(Strings.ValidZoomRange, C1Map.MinZoomValue, C1Map.MaxZoomValue));
        }

        /// <summary>
        /// Records the zoom and centre the map engine moved to and raises the map's ZoomChanged and
        /// CenterChanged for what changed. Returns whether anything changed.
        /// </summary>
        internal bool SetView(double zoom, Interop.Point center) => SetView(zoom, center, false);

        private bool SetView(double zoom, Interop.Point center, bool relayout)
        {
            bool zoomChanged = zoom != this.zoom;
            bool centerChanged = center.X != this.center.X || center.Y != this.center.Y;
            this.zoom = zoom;
            this.center = center;
            if (relayout && (zoomChanged || centerChanged))
                Changed();
            if (zoomChanged)
                Map?.RaiseZoomChanged();
            if (centerChanged)
                Map?.RaiseCenterChanged();
            return zoomChanged || centerChanged;
        }

        internal override void Reset()
        {
            base.Reset();
            Padding = new Padding(3);
            center = new Interop.Point();
            zoom = minZoom = C1Map.MinZoomValue;
            maxZoom = C1Map.MaxZoomValue;
            zoomSize = new Size(256, 256);
        }
    }

    /// <summary>What a tool last showed: whether it had room, and where the mouse is over it.</summary>
    internal class ToolState
    {
        /// <summary>The tool had room to be drawn at the last paint.</summary>
        internal bool HadRoom = true;

        /// <summary>The mouse is over the tool.</summary>
        internal bool IsMouseOver;

        /// <summary>The mouse position, in control coordinates.</summary>
        internal Point MousePosition;
    }

    /// <summary>The pan tool's state: also whether its button is held down.</summary>
    internal class PanTargetInfo : ToolState
    {
        internal bool Pressed;
    }

    /// <summary>A translation asked for by the pan tool, in pixels.</summary>
    internal class PanEventArgs : EventArgs
    {
        internal readonly float Dx, Dy;

        internal PanEventArgs(float dx, float dy)
        {
            Dx = dx;
            Dy = dy;
        }
    }

    /// <summary>A zoom level asked for by the zoom tool.</summary>
    internal class ZoomEventArgs : EventArgs
    {
        internal readonly double Zoom;

        internal ZoomEventArgs(double zoom)
        {
            Zoom = zoom;
        }
    }

    /// <summary>
    /// The round pan button: holding the mouse on it moves the map toward that side, the faster the
    /// farther from the centre.
    /// </summary>
    public class MapPanTool : MapVisualItem
    {
        internal readonly ToolState State = new PanTargetInfo();

        internal MapPanTool(C1Map map) : base(map)
        {
            PanStyle.SetOwner(this);
            MarkerStyle.SetOwner(this);
        }

        /// <summary>Raised while the button is held, with the pixels to move the map by.</summary>
        internal event EventHandler<PanEventArgs> Pan;

        /// <summary>Gets the style of the button: fill, stroke and arrow colour (ForeColor).</summary>
        public Style PanStyle { get; } = new Style();

        /// <summary>Gets the style of the marker that shows where the button is held.</summary>
        public Style MarkerStyle { get; } = new Style();

        internal void OnPan(float dx, float dy) => Pan?.Invoke(this, new PanEventArgs(dx, dy));

        internal override void Reset()
        {
            base.Reset();
            PanStyle.Reset();
            PanStyle.BackColor = Color.FromArgb(243, 243, 243);
            PanStyle.BackColor2 = Color.FromArgb(204, 204, 204);
            PanStyle.GradientStyle = GradientStyle.Vertical;
            PanStyle.Stroke.Color = Color.FromArgb(168, 168, 168);
            PanStyle.Stroke.Width = 1;
            MarkerStyle.Reset();
            MarkerStyle.BackColor = Color.FromArgb(131, 176, 202);
            MarkerStyle.BackColor2 = Color.FromArgb(185, 224, 245);
            MarkerStyle.GradientStyle = GradientStyle.Vertical;
        }
    }

    /// <summary>
    /// The zoom slider: a + button, a track with a thumb at the current level, and a - button.
    /// </summary>
    public class MapZoomTool : MapVisualItem
    {
        internal MapZoomTool(C1Map map) : base(map)
        {
            ButtonStyle.SetOwner(this);
            TrackStyle.SetOwner(this);
            ThumbStyle.SetOwner(this);
        }

        /// <summary>Raised when the tool is used, with the zoom level asked for.</summary>
        internal event EventHandler<ZoomEventArgs> Zoom;

        public Style ButtonStyle { get; } = new Style();
        public Style TrackStyle { get; } = new Style();
        public Style ThumbStyle { get; } = new Style();

        internal void OnZoom(double zoom) => Zoom?.Invoke(this, new ZoomEventArgs(zoom));

        internal override void Reset()
        {
            base.Reset();
            Margin = new Padding(20, 70, 0, 0);
            foreach (var style in new[] { ButtonStyle, TrackStyle, ThumbStyle })
            {
                style.Reset();
                style.Border.Color = Color.FromArgb(168, 168, 168);
                style.Border.Width = 1;
                style.Border.RoundRadius.All = 3;
            }
            ButtonStyle.BackColor = Color.FromArgb(243, 243, 243);
            ButtonStyle.BackColor2 = Color.FromArgb(204, 204, 204);
            ButtonStyle.GradientStyle = GradientStyle.Vertical;
            TrackStyle.BackColor = Color.FromArgb(203, 203, 203);
            ThumbStyle.BackColor = Color.FromArgb(243, 243, 243);
            ThumbStyle.BackColor2 = Color.FromArgb(131, 176, 202);
            ThumbStyle.GradientStyle = GradientStyle.Vertical;
            ThumbStyle.Border.Color = Color.FromArgb(138, 176, 198);
        }
    }

    /// <summary>The distance scale: bars of a round metric and imperial length, with their labels.</summary>
    public class MapDistanceScale : MapVisualItem
    {
        internal readonly ToolState State = new ToolState();
        private float barWidth;
        private bool showMetric, showImperial;

        internal MapDistanceScale(C1Map map) : base(map)
        {
            BarStyle.SetOwner(this);
        }

        /// <summary>Gets the style of the bars (BackColor) and labels (Font, ForeColor).</summary>
        public Style BarStyle { get; } = new Style();

        public float BarWidth { get => barWidth; set => Set(ref barWidth, value); }
        public bool ShowMetric { get => showMetric; set => Set(ref showMetric, value); }
        public bool ShowImperial { get => showImperial; set => Set(ref showImperial, value); }

        internal override void Reset()
        {
            base.Reset();
            Alignment = ContentAlignment.BottomLeft;
            BarStyle.Reset();
            BarStyle.BackColor = Color.Black;
            barWidth = 3;
            showMetric = showImperial = true;
        }
    }

    /// <summary>How a legend box is sized.</summary>
    public enum MapLegendBoxLayout
    {
        /// <summary>The box fits its content and sits at the legend's alignment.</summary>
        Normal,

        /// <summary>The box takes the legend's Bounds; the content is aligned in it by Style.Alignment.</summary>
        Fixed
    }

    /// <summary>A legend: a title and a list of swatches with their captions.</summary>
    public class MapLegend : MapVisualItem
    {
        private MapLegendBoxLayout layout;
        private RectangleF bounds;

        public MapLegend() : this(null)
        {
        }

        internal MapLegend(C1Map map) : base(map)
        {
            Title.SetOwner(this);
            Items.SetOwner(this);
        }

        public MapSubItemTitle Title { get; } = new MapSubItemTitle(null);
        public MapCollection<MapLegendItem> Items { get; } = new MapCollection<MapLegendItem>();
        public MapLegendBoxLayout Layout { get => layout; set => Set(ref layout, value); }

        /// <summary>Gets or sets the box, relative to the viewport, when Layout is Fixed.</summary>
        public RectangleF Bounds { get => bounds; set => Set(ref bounds, value); }

        internal override void Reset()
        {
            base.Reset();
            Alignment = ContentAlignment.TopRight;
            Padding = new Padding(4);
            Style.BackColor = Color.White;
            Style.Border.Color = Color.Gray;
            Style.Border.Width = 1;
        }
    }

    /// <summary>A legend row: a swatch drawn in the style and its caption.</summary>
    public class MapLegendItem : NotifyObject
    {
        private string label;

        public MapLegendItem()
        {
            Style.SetOwner(this);
        }

        public string Label { get => label; set => Set(ref label, value); }
        public Style Style { get; } = new Style();
    }

    /// <summary>The title of a legend, docked to a side of it.</summary>
    public class MapSubItemTitle : MapVisualItem
    {
        private string caption;
        private DockStyle position;

        internal MapSubItemTitle(C1Map map) : base(map)
        {
        }

        public string Caption { get => caption; set => Set(ref caption, value); }
        public DockStyle Position { get => position; set => Set(ref position, value); }

        internal override void Reset()
        {
            base.Reset();
            position = DockStyle.Top;
        }
    }
}
