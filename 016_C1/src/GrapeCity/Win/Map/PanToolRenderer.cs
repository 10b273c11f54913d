using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

#if GRAPECITY
namespace GrapeCity.Win.Map
#else
namespace C1.Win.Map
#endif
{
    internal class PanToolRenderer : VisualItemRenderer
    {
        #region Fields

        private readonly C1Map map;
        private readonly MapPanTool panTool;

        #endregion Fields

        #region Ctor

        public PanToolRenderer(C1Map vMap, MapPanTool vItem) : base(vItem)
        {
            this.map = vMap;
            this.panTool = vItem;
        }

        #endregion Ctor

        #region Methods

        protected override SizeF MeasureContent(MapController controller, SizeF available)
        {
            var length = Math.Min(Math.Min(available.Width, available.Height), 60);
            return new SizeF(length, length);
        }

        protected override void RenderContent(MapController controller, RectangleF bounds)
        {
            var gra = controller.Graphics;
            var style = this.panTool.PanStyle;
            var radius = Math.Min(bounds.Width / 2f, bounds.Height / 2f) - 5;
            if (radius < 15)
            {
                this.panTool.State.HadRoom = false;
                return;
            }
            var centerX = bounds.X + bounds.Width / 2f;
            var centerY = bounds.Y + bounds.Height / 2f;
            var point = new PointF(centerX, centerY);
            var rect = new RectangleF(bounds.X + bounds.Width/2f - radius, bounds.Y + bounds.Height/2f - radius, radius*2f, radius*2f);
            if (!MapDrawingHelpers.HasTransparentBackground(style))
            {
                using (var brush = MapDrawingHelpers.CreateBackgroundBrush(style, rect, 1.0))
                {
                    gra.FillEllipse(brush, rect);
                }
            }

            if (!MapDrawingHelpers.IsLineHidden(style.Stroke))
            {
                using (var pen = MapDrawingHelpers.CreateStrokePen(style, 1.0))
                {
                    gra.DrawEllipse(pen, rect);
                }
            }

            this.DrawArrows(gra, style.ForeColor, point, radius);
            this.DrawTargetMarker(gra, point, radius);
        }

        private void DrawArrows(Graphics vGraph, Color vColor, PointF vCenter, float vRadius)
        {
            if (!this.map.Enabled || !this.map.AllowTranslating)
            {
                vColor = ControlPaint.LightLight(vColor);
            }

            var strData = vGraph.Save();
            try
            {
                vGraph.TranslateTransform(vCenter.X, vCenter.Y);

                using (var path = CreateArrowPath(PointF.Empty, vRadius))
                {
                    using (var brush = new SolidBrush(vColor))
                    {
                        vGraph.FillPath(brush, path);
                        vGraph.RotateTransform(90f);
                        vGraph.FillPath(brush, path);
                        vGraph.RotateTransform(180f);
                        vGraph.FillPath(brush, path);
                        vGraph.RotateTransform(-90f);
                        vGraph.FillPath(brush, path);
                    }
                }
            }
            finally
            {
                vGraph.Restore(strData);
            }
        }

        private void DrawTargetMarker(Graphics vGraph, PointF vCenter, float vRadius)
        {
            if (!this.panTool.State.IsMouseOver)
            {
                return;
            }

            if (!((PanTargetInfo)this.panTool.State).Pressed)
            {
                return;
            }

            var target = this.ProjectToCircle(vCenter, vRadius, this.panTool.State.MousePosition);
            var style = this.panTool.MarkerStyle;
            var rect = new RectangleF(target.X - 5f, target.Y - 5f, 10f, 10f);
            if (!MapDrawingHelpers.HasTransparentBackground(style))
            {
                using (var brush = MapDrawingHelpers.CreateBackgroundBrush(style, rect, 1.0))
                {
                    vGraph.FillEllipse(brush, rect);
                }
            }
            if (!MapDrawingHelpers.IsLineHidden(style.Stroke))
            {
                using (var pen = MapDrawingHelpers.CreateStrokePen(style, 1.0))
                {
                    vGraph.DrawEllipse(pen, rect);
                }
            }
        }

        private PointF ProjectToCircle(PointF center, float radius, Point target)
        {
            // 计算投影到按钮外圆在法向上的坐标（已归一化处理）
            var dx = target.X - center.X;
            var dy = target.Y - center.Y;
            var l = (float)Math.Sqrt(dx * dx + dy * dy) / radius;
            if (l <= 1f)
            {
                return target;
            }
            dx /= l;
            dy /= l;
            return new PointF(center.X + dx, center.Y + dy);
        }

        private static GraphicsPath CreateArrowPath(PointF center, float radius)
        {
            var pointLT = new PointF(center.X + radius / 2, center.Y - 4);
            var pointLB = new PointF(pointLT.X, center.Y + 4);
            var pointRT = new PointF(pointLT.X + 4, center.Y);

            var path = new GraphicsPath();
            path.AddPolygon(new[] {pointLT, pointLB, pointRT});
            return path;
        }
        #endregion Methods
    }
}
