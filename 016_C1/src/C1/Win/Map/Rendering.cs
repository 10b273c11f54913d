using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using C1.FlexMap;

namespace C1.Win.Map
{
    /// <summary>The rectangles of an item's box: the bounds, less the margin (the box), less border and padding (the content).</summary>
    internal class ItemLayout
    {
        internal RectangleF Bounds, BoxRect, ContentRect;
    }

    /// <summary>The paths of an item's box with the rounded corners of its style's border.</summary>
    internal static class PathHelper
    {
        /// <summary>The box's outline, filled with the background.</summary>
        internal static GraphicsPath OutlinePath(Style style, RectangleF rect, bool rightToLeft) => Rounded(rect, style.Border.RoundRadius.All);

        /// <summary>The inside of the border, which the content is clipped to.</summary>
        internal static GraphicsPath InnerPath(Style style, RectangleF rect, bool rightToLeft)
        {
            var border = style.Border;
            var inner = MapDrawingHelpers.InsetByBorder(rect, border.Left.Width / 2f, border.Top.Width / 2f, border.Right.Width / 2f, border.Bottom.Width / 2f, rightToLeft);
            return Rounded(inner, Math.Max(0f, border.RoundRadius.All - Math.Max(border.Left.Width, border.Top.Width) / 2f));
        }

        /// <summary>Draws the border: round the rounded box when the sides are alike, else side by side.</summary>
        internal static void DrawBorder(Graphics graphics, Style style, RectangleF rect, bool rightToLeft)
        {
            var border = style.Border;
            var sides = new[] { border.Left, border.Top, border.Right, border.Bottom };
            if (sides.All(s => s.Color == border.Left.Color && s.Width == border.Left.Width && s.Style == border.Left.Style))
            {
                using (var pen = MapDrawingHelpers.CreateLinePen(border.Left))
                using (var path = OutlinePath(style, rect, rightToLeft))
                    graphics.DrawPath(pen, path);
                return;
            }
            var corners = new[] { new PointF(rect.Left, rect.Bottom), new PointF(rect.Left, rect.Top), new PointF(rect.Right, rect.Top), new PointF(rect.Right, rect.Bottom) };
            for (int i = 0; i < 4; i++)
            {
                if (MapDrawingHelpers.IsLineHidden(sides[i]))
                    continue;
                using (var pen = MapDrawingHelpers.CreateLinePen(sides[i]))
                    graphics.DrawLine(pen, corners[i], corners[(i + 1) % 4]);
            }
        }

        private static GraphicsPath Rounded(RectangleF rect, float radius)
        {
            var path = new GraphicsPath();
            float d = Math.Min(2 * radius, Math.Min(rect.Width, rect.Height));
            if (d <= 0)
            {
                path.AddRectangle(rect);
                return path;
            }
            path.AddArc(rect.Left, rect.Top, d, d, 180, 90);
            path.AddArc(rect.Right - d, rect.Top, d, d, 270, 90);
            path.AddArc(rect.Right - d, rect.Bottom - d, d, d, 0, 90);
            path.AddArc(rect.Left, rect.Bottom - d, d, d, 90, 90);
            path.CloseFigure();
            return path;
        }
    }

    /// <summary>What a mouse or focus event did: whether it was handled, and whether the map needs a repaint.</summary>
    internal class InteractionArgs
    {
        internal bool Handled, NeedsRepaint;
    }

    /// <summary>A mouse event passed to the controller, with the mouse event itself.</summary>
    internal class PointerEventArgs : InteractionArgs
    {
        internal readonly MouseEventArgs Mouse;

        internal PointerEventArgs(MouseEventArgs e)
        {
            Mouse = e;
        }
    }

    internal enum ToolPart
    {
        Pan,
        ZoomIn,
        ZoomOut,
        Track,
        Thumb
    }

    /// <summary>A tool and the part of it at a point.</summary>
    internal class ToolHit
    {
        internal readonly MapVisualItem Tool;
        internal readonly ToolPart Part;

        internal ToolHit(MapVisualItem tool, ToolPart part)
        {
            Tool = tool;
            Part = part;
        }
    }

    /// <summary>
    /// Turns the mouse into map actions: dragging the map moves it, holding the pan button moves it
    /// toward that side, the zoom buttons step the zoom by one level and the track and thumb set it.
    /// </summary>
    internal class MapController
    {
        private readonly Timer panTimer = new Timer { Interval = 50 };
        private Point dragFrom;
        private bool dragging, thumbDragging, pressedTool;

        internal MapController(MapDrawContext context)
        {
            Context = context;
            panTimer.Tick += (s, e) => PanStep();
        }

        internal readonly MapDrawContext Context;

        /// <summary>The map is laid out right to left.</summary>
        internal bool IsRightToLeft;

        internal Graphics Graphics { get => Context.Graphics; set => Context.Graphics = value; }

        /// <summary>The pan tool's content box at the last paint.</summary>
        internal RectangleF PanBounds;

        /// <summary>The zoom tool's +, - buttons, track and thumb at the last paint; null when not drawn.</summary>
        internal RectangleF[] ZoomParts;

        private C1Map Map => Context.Map;
        private PanTargetInfo Pan => (PanTargetInfo)Map.PanTool.State;

        /// <summary>The tool part at the point, or null.</summary>
        internal ToolHit HitTool(Point p)
        {
            if (Map.PanTool.State.HadRoom && !PanBounds.IsEmpty)
            {
                float radius = Math.Min(PanBounds.Width, PanBounds.Height) / 2 - 5;
                float dx = p.X - (PanBounds.X + PanBounds.Width / 2), dy = p.Y - (PanBounds.Y + PanBounds.Height / 2);
                if (dx * dx + dy * dy <= radius * radius)
                    return new ToolHit(Map.PanTool, ToolPart.Pan);
            }
            for (int i = (ZoomParts?.Length ?? 0) - 1; i >= 0; i--)
            {
                if (ZoomParts[i].Contains(p))
                    return new ToolHit(Map.ZoomTool, (ToolPart)(i + 1));
            }
            return null;
        }

        /// <summary>Mouse down.</summary>
        internal void MouseDown(PointerEventArgs e)
        {
            if (e.Mouse.Button != MouseButtons.Left)
                return;
            var map = Map;
            var hit = HitTool(e.Mouse.Location);
            pressedTool = hit != null;
            if (hit == null)
            {
                dragging = map.AllowTranslating;
                dragFrom = e.Mouse.Location;
                return;
            }
            if (hit.Part == ToolPart.Pan ? !map.AllowTranslating : !map.AllowZooming)
                return;
            var zoom = map.Viewport.Zoom;
            switch (hit.Part)
            {
                case ToolPart.Pan:
                    Pan.Pressed = Pan.IsMouseOver = true;
                    Pan.MousePosition = e.Mouse.Location;
                    panTimer.Start();
                    break;
                case ToolPart.ZoomIn:
                    map.ZoomTool.OnZoom(zoom + 1);
                    break;
                case ToolPart.ZoomOut:
                    map.ZoomTool.OnZoom(zoom - 1);
                    break;
                case ToolPart.Track:
                    map.ZoomTool.OnZoom(ZoomAt(e.Mouse.Y));
                    break;
                default:
                    thumbDragging = true;
                    break;
            }
            Repaint(e);
        }

        /// <summary>Mouse up.</summary>
        internal void MouseUp(PointerEventArgs e) => End(e);

        /// <summary>Mouse move.</summary>
        internal void MouseMove(PointerEventArgs e)
        {
            var p = e.Mouse.Location;
            if (dragging)
            {
                Map.Translate(p.X - dragFrom.X, p.Y - dragFrom.Y);
                dragFrom = p;
                e.Handled = true;
                return;
            }
            if (thumbDragging)
            {
                Map.ZoomTool.OnZoom(ZoomAt(p.Y));
                e.Handled = true;
                return;
            }
            bool over = Pan.Pressed || HitTool(p)?.Part == ToolPart.Pan;
            if (over != Pan.IsMouseOver || Pan.Pressed)
            {
                Pan.IsMouseOver = over;
                Pan.MousePosition = p;
                Repaint(e);
            }
        }

        /// <summary>Lost focus: ends any drag or press.</summary>
        internal void LostFocus(InteractionArgs e) => End(e);

        /// <summary>Click: handled when the press was on a tool.</summary>
        internal void Click(InteractionArgs e)
        {
            e.Handled = pressedTool;
        }

        private void End(InteractionArgs e)
        {
            dragging = thumbDragging = false;
            if (!Pan.Pressed)
                return;
            Pan.Pressed = false;
            panTimer.Stop();
            Repaint(e);
        }

        private static void Repaint(InteractionArgs e)
        {
            e.Handled = true;
            e.NeedsRepaint = true;
        }

        /// <summary>While the pan button is held: moves the map by a third of the press's offset from its centre.</summary>
        internal void PanStep()
        {
            if (!Pan.Pressed)
            {
                panTimer.Stop();
                return;
            }
            float radius = Math.Min(PanBounds.Width, PanBounds.Height) / 2 - 5;
            float dx = PanBounds.X + PanBounds.Width / 2 - Pan.MousePosition.X, dy = PanBounds.Y + PanBounds.Height / 2 - Pan.MousePosition.Y;
            float length = (float)Math.Sqrt(dx * dx + dy * dy);
            if (length > radius)
            {
                dx *= radius / length;
                dy *= radius / length;
            }
            Map.PanTool.OnPan(dx / 3, dy / 3);
        }

        /// <summary>The zoom level at a height of the zoom track: MaxZoom at its top, MinZoom at its bottom.</summary>
        private double ZoomAt(float y)
        {
            RectangleF track = ZoomParts[2], thumb = ZoomParts[3];
            var viewport = Map.Viewport;
            double f = (track.Bottom - thumb.Height / 2 - y) / (track.Height - thumb.Height);
            return viewport.MinZoom + Math.Max(0, Math.Min(1, f)) * (viewport.MaxZoom - viewport.MinZoom);
        }
    }

    /// <summary>
    /// Paints a map: the viewport with its layers, then the legends, the distance scale and the
    /// tools over it, each measured and placed at its alignment inside the viewport.
    /// </summary>
    internal class MapRenderer
    {
        private readonly C1Map map;
        private readonly ViewportRenderer viewport;
        private readonly PanToolRenderer pan;
        private readonly ZoomToolRenderer zoom;
        private readonly DistanceScaleRenderer scale;
        private readonly List<Tuple<MapLegend, LegendItemRenderer>> legends;

        internal MapRenderer(C1Map map)
        {
            this.map = map;
            viewport = new ViewportRenderer(map);
            FlexMap = viewport.FlexMap;
            pan = new PanToolRenderer(map, map.PanTool);
            zoom = new ZoomToolRenderer(map, map.ZoomTool);
            scale = new DistanceScaleRenderer(map.DistanceScale, FlexMap);
            legends = map.Legends.Select(l => Tuple.Create(l, new LegendItemRenderer(l))).ToList();
        }

        /// <summary>The map engine.</summary>
        internal readonly C1FlexMap FlexMap;

        internal void Paint(MapController controller, RectangleF bounds)
        {
            bool rtl = controller.IsRightToLeft;
            var layout = MapDrawingHelpers.ComputeItemLayout(map.Viewport, MapDrawingHelpers.InsetByPadding(bounds, map.Padding, rtl), rtl);
            viewport.Paint(controller, layout);
            var area = layout.ContentRect;
            foreach (var legend in legends)
            {
                var box = legend.Item1.Bounds;
                box.Offset(area.Location);
                if (legend.Item1.Layout == MapLegendBoxLayout.Normal || box.IsEmpty)
                    Place(controller, legend.Item2, legend.Item1, area);
                else
                    legend.Item2.Paint(controller, MapDrawingHelpers.ComputeItemLayout(legend.Item1, box, rtl));
            }
            map.DistanceScale.State.HadRoom = map.PanTool.State.HadRoom = true;
            Place(controller, scale, map.DistanceScale, area);
            controller.PanBounds = Place(controller, pan, map.PanTool, area).ContentRect;
            controller.ZoomParts = null;
            Place(controller, zoom, map.ZoomTool, area);
        }

        private static ItemLayout Place(MapController controller, VisualItemRenderer renderer, MapVisualItem item, RectangleF area)
        {
            var size = renderer.Measure(controller, area.Size);
            var layout = MapDrawingHelpers.ComputeItemLayout(item, Align(area, size, item.Alignment, controller.IsRightToLeft), controller.IsRightToLeft);
            renderer.Paint(controller, layout);
            return layout;
        }

        /// <summary>The box of the size at the alignment's corner or side of the area; left and right swap right to left.</summary>
        internal static RectangleF Align(RectangleF area, SizeF size, ContentAlignment alignment, bool rightToLeft)
        {
            const ContentAlignment left = ContentAlignment.TopLeft | ContentAlignment.MiddleLeft | ContentAlignment.BottomLeft;
            const ContentAlignment right = ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight;
            const ContentAlignment top = ContentAlignment.TopLeft | ContentAlignment.TopCenter | ContentAlignment.TopRight;
            const ContentAlignment bottom = ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight;
            bool atLeft = (alignment & left) != 0, atRight = (alignment & right) != 0;
            if (rightToLeft)
            {
                var swap = atLeft;
                atLeft = atRight;
                atRight = swap;
            }
            float x = atLeft ? area.Left : atRight ? area.Right - size.Width : area.Left + (area.Width - size.Width) / 2;
            float y = (alignment & top) != 0 ? area.Top : (alignment & bottom) != 0 ? area.Bottom - size.Height : area.Top + (area.Height - size.Height) / 2;
            return new RectangleF(x, y, size.Width, size.Height);
        }
    }

    /// <summary>Draws the zoom tool: + button, track with the thumb at the current zoom, - button.</summary>
    internal class ZoomToolRenderer : VisualItemRenderer
    {
        private const float Button = 20, Gap = 4, TrackWidth = 8, ThumbHeight = 10, MaxTrack = 120;
        private readonly C1Map map;
        private readonly MapZoomTool tool;

        public ZoomToolRenderer(C1Map map, MapZoomTool tool) : base(tool)
        {
            this.map = map;
            this.tool = tool;
        }

        protected override SizeF MeasureContent(MapController controller, SizeF available)
        {
            return new SizeF(Math.Min(available.Width, Button), Math.Min(available.Height, 2 * (Button + Gap) + MaxTrack));
        }

        protected override void RenderContent(MapController controller, RectangleF bounds)
        {
            if (bounds.Width < Button / 2 || bounds.Height < 2 * (Button + Gap) + ThumbHeight)
                return;
            var viewport = map.Viewport;
            bounds.Inflate(-1, -1);
            var plus = new RectangleF(bounds.X, bounds.Y, bounds.Width, Button);
            var minus = new RectangleF(bounds.X, bounds.Bottom - Button, bounds.Width, Button);
            var track = new RectangleF(bounds.X + (bounds.Width - TrackWidth) / 2, plus.Bottom + Gap, TrackWidth, minus.Top - plus.Bottom - 2 * Gap);
            double range = viewport.MaxZoom - viewport.MinZoom;
            float f = range > 0 ? (float)((viewport.Zoom - viewport.MinZoom) / range) : 0;
            var thumb = new RectangleF(bounds.X, track.Bottom - ThumbHeight - f * (track.Height - ThumbHeight), bounds.Width, ThumbHeight);
            Box(controller, tool.TrackStyle, track);
            Box(controller, tool.ButtonStyle, plus);
            Box(controller, tool.ButtonStyle, minus);
            Box(controller, tool.ThumbStyle, thumb);
            var color = map.Enabled && map.AllowZooming ? tool.ButtonStyle.ForeColor : ControlPaint.LightLight(tool.ButtonStyle.ForeColor);
            using (var pen = new Pen(color, 2))
            {
                float cx = bounds.X + bounds.Width / 2;
                controller.Graphics.DrawLine(pen, cx - 5, plus.Y + Button / 2, cx + 5, plus.Y + Button / 2);
                controller.Graphics.DrawLine(pen, cx, plus.Y + Button / 2 - 5, cx, plus.Y + Button / 2 + 5);
                controller.Graphics.DrawLine(pen, cx - 5, minus.Y + Button / 2, cx + 5, minus.Y + Button / 2);
            }
            controller.ZoomParts = new[] { plus, minus, track, thumb };
        }

        private static void Box(MapController controller, Style style, RectangleF rect)
        {
            if (!MapDrawingHelpers.HasTransparentBackground(style))
            {
                using (var brush = MapDrawingHelpers.CreateBackgroundBrush(style, rect, 1.0))
                using (var path = PathHelper.OutlinePath(style, rect, controller.IsRightToLeft))
                    controller.Graphics.FillPath(brush, path);
            }
            if (MapDrawingHelpers.HasVisibleBorder(style))
                PathHelper.DrawBorder(controller.Graphics, style, rect, controller.IsRightToLeft);
        }
    }

    /// <summary>Makes the map engine for a map's settings, viewport and layers.</summary>
    internal class FlexMapBuilder
    {
        private readonly C1Map map;

        internal FlexMapBuilder(C1Map map)
        {
            this.map = map;
        }

        /// <summary>
        /// The engine shows the viewport's zoom and centre in the rectangle. Its layers read the map
        /// layers' visible items each time they are reloaded.
        /// </summary>
        internal C1FlexMap Build(RectangleF viewportRect)
        {
            var viewport = map.Viewport;
            var flexMap = new C1FlexMap(map.CoordinateSystem, viewport.ZoomSize, viewport.MinZoom, viewport.MaxZoom, map.HorizontalLoop, map.TileLayer)
            {
                ViewportBounds = viewportRect,
                Zoom = viewport.Zoom,
                Center = viewport.Center
            };
            foreach (var layer in map.Layers)
            {
                var vectorLayer = layer as VectorLayer;
                flexMap.Layers.Add(new Layer(layer, () => vectorLayer == null || !vectorLayer.Visible
                    ? Enumerable.Empty<Vector>()
                    : vectorLayer.Items.Where(i => i.Visible && i.Geometry != null).Select(i => new Vector(i, i.Geometry, i.Style, i.Label, i.LabelPosition))));
            }
            return flexMap;
        }
    }

    /// <summary>A legend as the layout engine reads it: the text style and the rows.</summary>
    internal class Legend
    {
        internal Legend(Style style, IList<MapLegendItem> items)
        {
            Style = style;
            Items = items;
        }

        internal Style Style { get; }
        internal IList<MapLegendItem> Items { get; }
    }

    internal class LegendAdapter
    {
        internal Legend Adapt(MapLegend legend) => new Legend(legend.Style, legend.Items.ToList());
    }

    /// <summary>Lays out a legend's rows: a swatch in the row's style, then its caption.</summary>
    internal class LegendLayoutEngine
    {
        private const float SwatchWidth = 16, SwatchHeight = 10, Gap = 4;
        private readonly Legend legend;
        private SizeF[] rows;

        internal LegendLayoutEngine(Legend legend)
        {
            this.legend = legend;
        }

        /// <summary>Forgets the measured rows, so the next layout measures them again.</summary>
        internal void Reset()
        {
            rows = null;
        }

        private SizeF[] Rows(MapDrawContext context) => rows ?? (rows = legend.Items.Select(i => context.Graphics.MeasureString(i.Label ?? "", legend.Style.Font)).ToArray());

        /// <summary>The size the rows take, at most the size available.</summary>
        internal Interop.Size Measure(MapDrawContext context, Interop.Size available)
        {
            var sizes = Rows(context);
            if (sizes.Length == 0)
                return new Interop.Size(0, 0);
            double width = SwatchWidth + Gap + sizes.Max(s => s.Width);
            double height = sizes.Sum(s => Math.Max(s.Height, SwatchHeight)) + Gap * (sizes.Length - 1);
            return new Interop.Size(Math.Min(width, available.Width), Math.Min(height, available.Height));
        }

        /// <summary>Draws the rows from the top of the rectangle down, as many as fit.</summary>
        internal void Render(MapDrawContext context, RectangleF rect)
        {
            var g = context.Graphics;
            var sizes = Rows(context);
            float y = rect.Top;
            using (var text = new SolidBrush(legend.Style.ForeColor))
            {
                for (int i = 0; i < sizes.Length && y < rect.Bottom; i++)
                {
                    var style = legend.Items[i].Style;
                    float height = Math.Max(sizes[i].Height, SwatchHeight);
                    var swatch = new RectangleF(rect.Left, y + (height - SwatchHeight) / 2, SwatchWidth, SwatchHeight);
                    if (!MapDrawingHelpers.HasTransparentBackground(style))
                    {
                        using (var brush = MapDrawingHelpers.CreateBackgroundBrush(style, swatch, 1.0))
                            g.FillRectangle(brush, swatch);
                    }
                    if (!MapDrawingHelpers.IsLineHidden(style.Stroke))
                    {
                        using (var pen = MapDrawingHelpers.CreateStrokePen(style, 1.0))
                            g.DrawRectangle(pen, swatch.X, swatch.Y, swatch.Width, swatch.Height);
                    }
                    g.DrawString(legend.Items[i].Label, legend.Style.Font, text, rect.Left + SwatchWidth + Gap, y + (height - sizes[i].Height) / 2);
                    y += height + Gap;
                }
            }
        }
    }
}
