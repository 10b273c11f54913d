using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using C1.FlexMap;

#if GRAPECITY
namespace GrapeCity.Win.Map
#else
namespace C1.Win.Map
#endif
{
    internal class DistanceScaleRenderer : VisualItemRenderer
    {
        #region Fields

        private const float MinBarLength = 20f;
        private const float MaxBarLength = 100f;
        private const float MinHeight = 36f;

        private readonly MapDistanceScale distanceScale;
        private readonly C1FlexMap flexMap;

        #endregion Fields

        #region Ctors

        public DistanceScaleRenderer(MapDistanceScale vItem, C1FlexMap vMap)
            : base(vItem)
        {
            this.distanceScale = vItem;
            this.flexMap = vMap;
        }

        #endregion Ctors

        #region Methods

        protected override SizeF MeasureContent(MapController controller, SizeF available)
        {
            return new SizeF(Math.Min(available.Width, MaxBarLength), Math.Min(available.Height, MinHeight));
        }

        protected override void RenderContent(MapController controller, RectangleF bounds)
        {
            if (!this.distanceScale.ShowMetric && !this.distanceScale.ShowImperial)
            {
                return;
            }
            if (bounds.Width < MinBarLength || bounds.Height < MinHeight)
            {
                this.distanceScale.State.HadRoom = false;
                return;
            }

            var barWidth = this.distanceScale.BarWidth;
            var maxWidth = bounds.Width - 4 * barWidth;
            this.flexMap.DistanceScale.MaxPixels = Math.Min(maxWidth, MaxBarLength);
            this.flexMap.DistanceScale.MinPixels = MinBarLength;
            this.flexMap.DistanceScale.UpdateScale();
            var barStyle = this.distanceScale.BarStyle;
            var hasBackground = !MapDrawingHelpers.HasTransparentBackground(barStyle);
            RectangleF rectMetricBar;
            RectangleF rectMetricLabel;
            RectangleF rectImperialLabel;
            using (var path = GetDistanceScaler(controller, bounds, (float)this.flexMap.DistanceScale.MetricPixels, (float)this.flexMap.DistanceScale.ImperialPixels, barWidth, this.distanceScale.ShowMetric, this.distanceScale.ShowImperial, hasBackground, out rectMetricBar, out rectMetricLabel, out rectImperialLabel))
            {
                if (!MapDrawingHelpers.HasTransparentBackground(barStyle))
                {
                    var strData = controller.Graphics.Save();
                    try
                    {
                        using (var region = new Region(path))
                        {
                            controller.Graphics.IntersectClip(region);
                            using (var brush = MapDrawingHelpers.CreateBackgroundBrush(barStyle, rectMetricBar, 1.0))
                            {
                                controller.Graphics.FillRectangle(brush, rectMetricBar);
                            }
                        }
                    }
                    finally
                    {
                        controller.Graphics.Restore(strData);
                    }
                }
                if (!MapDrawingHelpers.IsLineHidden(barStyle.Stroke))
                {
                    using (var pen = MapDrawingHelpers.CreateStrokePen(barStyle, 1.0))
                    {
                        controller.Graphics.DrawPath(pen, path);
                    }
                }
                using (var brush = new SolidBrush(barStyle.ForeColor))
                {
                    using (var format = MapDrawingHelpers.CreateTextFormat(barStyle, controller.IsRightToLeft))
                    {
                        if (this.distanceScale.ShowMetric)
                        {
                            format.LineAlignment = StringAlignment.Far;
                            var text = this.flexMap.DistanceScale.MetricLabel;
                            controller.Graphics.DrawString(text, barStyle.Font, brush, rectMetricLabel, format);
                        }
                        if (this.distanceScale.ShowImperial)
                        {
                            format.LineAlignment = this.distanceScale.ShowMetric ? StringAlignment.Near : StringAlignment.Far;
                            var text = this.flexMap.DistanceScale.ImperialLabel;
                            controller.Graphics.DrawString(text, barStyle.Font, brush, rectImperialLabel, format);
                        }
                    }
                }
            }
        }

        private static GraphicsPath GetDistanceScaler(MapController vContext, RectangleF vRect, float vMetricLength, float vImperialLength,
            float vBarWidth, bool vShowMetric, bool vShowImperial, bool vHasBackground,
            out RectangleF metricBarRect, out RectangleF metricLabelRect, out RectangleF imperialLabelRect)
        {
            var path = new GraphicsPath();
            metricLabelRect = RectangleF.Empty;
            imperialLabelRect = RectangleF.Empty;
            metricBarRect = RectangleF.Empty;

            var rect = vRect;
            rect.Inflate(-vBarWidth, -(rect.Height - 3 * vBarWidth) / 2f);

            var y0 = rect.Top;
            var y1 = y0 + vBarWidth;
            var y2 = y1 + vBarWidth;
            var y3 = y2 + vBarWidth;

            var x0 = rect.Left;
            var x1 = x0 + vBarWidth;
            var x2 = x1 + vMetricLength;
            var x3 = x2 + vBarWidth;
            var x4 = x1 + vImperialLength;
            var x5 = x4 + vBarWidth;

            PointF[] points = null;
            if (vShowMetric && vShowImperial)
            {
                bool isMetricLong = vMetricLength > vImperialLength;
                var points1 = new List<PointF>();
                points1.AddRange(new PointF[]
                {
                    new PointF(x0, y0),
                    new PointF(x1, y0),
                    new PointF(x1, y1),
                    new PointF(x2, y1),
                    new PointF(x2, y0),
                    new PointF(x3, y0),
                });
                points1.AddRange(isMetricLong
                    ? new PointF[]
                    {
                        new PointF(x3, y2),
                        new PointF(x5, y2)
                    }
                    : new PointF[]
                    {
                        new PointF(x3, y1),
                        new PointF(x5, y1)
                    });
                points1.AddRange(new PointF[]
                {
                    new PointF(x5, y3),
                    new PointF(x4, y3),
                    new PointF(x4, y2),
                    new PointF(x1, y2),
                    new PointF(x1, y3),
                    new PointF(x0, y3)
                });
                points = points1.ToArray();

                metricBarRect = new RectangleF(x0, y0, Math.Max(x3, x5) - x0, y3 - y0);
                metricLabelRect = new RectangleF(x1, vRect.Top, x2 - x1,
                    y1 - vRect.Top);
                imperialLabelRect = new RectangleF(x1, y2, x4 - x1,
                    vRect.Bottom - y2);
            }
            else if (vShowMetric)
            {
                y0 += vBarWidth / 2;
                y1 += vBarWidth / 2;
                y2 += vBarWidth / 2;

                points = new PointF[]
                {
                    new PointF(x0, y0),
                    new PointF(x1, y0),
                    new PointF(x1, y1),
                    new PointF(x2, y1),
                    new PointF(x2, y0),
                    new PointF(x3, y0),
                    new PointF(x3, y2),
                    new PointF(x0, y2)
                };
                metricBarRect = new RectangleF(x0, y0, x3 - x0, y2 - y0);
                metricLabelRect = new RectangleF(x1, vRect.Top, x2 - x1,
                    y1 - vRect.Top);
            }
            else if (vShowImperial)
            {
                y0 += vBarWidth / 2;
                y1 += vBarWidth / 2;
                y2 += vBarWidth / 2;

                points = new PointF[]
                {
                    new PointF(x0, y0),
                    new PointF(x1, y0),
                    new PointF(x1, y1),
                    new PointF(x4, y1),
                    new PointF(x4, y0),
                    new PointF(x5, y0),
                    new PointF(x5, y2),
                    new PointF(x0, y2)
                };
                metricBarRect = new RectangleF(x0, y0, x5 - x0, y2 - y0);
                imperialLabelRect = new RectangleF(x1, vRect.Top, x4 - x1,
                    y1 - vRect.Top);
            }

            if (vContext.IsRightToLeft)
            {
                FlipHorizontal(points, vRect);
                metricBarRect = FlipRectHorizontal(metricBarRect, vRect);
                metricLabelRect = FlipRectHorizontal(metricLabelRect, vRect);
                imperialLabelRect = FlipRectHorizontal(imperialLabelRect, vRect);
            }
            if (points != null)
            {
                path.AddPolygon(points);
            }

            return path;
        }

        private static void FlipHorizontal(PointF[] src, RectangleF vBounds)
        {
            if (src == null)
            {
                return;
            }
            var left = vBounds.Left;
            var right = vBounds.Right;
            for (var i = 0; i < src.Length; i++)
            {
                var point = src[i];
                point.X = right - point.X + left;
                src[i] = point;
            }
        }

        private static RectangleF FlipRectHorizontal(RectangleF vRect, RectangleF vBounds)
        {
            var left = vBounds.Left;
            var right = vBounds.Right;
            vRect.X = right - vRect.Left + left - vRect.Width;
            return vRect;
        }
        #endregion Methods
    }
}
