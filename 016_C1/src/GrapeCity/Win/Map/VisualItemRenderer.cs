using System;
using System.Drawing;
using System.Windows.Forms;
using C1.FlexMap;

#if GRAPECITY
namespace GrapeCity.Win.Map
#else
namespace C1.Win.Map
#endif
{
    internal abstract class VisualItemRenderer
    {
        #region Fields

        private readonly MapVisualItem item;



        #endregion Fields

        #region Ctors

        protected VisualItemRenderer(MapVisualItem item)
        {
            this.item = item;
        }

        #endregion Ctors

        #region Methods

        public SizeF Measure(MapController context, SizeF availableSize)
        {
            var m = this.item.Margin;
            var p = this.item.Padding;
            var b = this.item.Style.Border;
            var mw = m.Horizontal + p.Horizontal + (b.Left.Width / 2f) + (b.Right.Width / 2f);
            var mh = m.Vertical + p.Vertical + (b.Top.Width / 2f) + (b.Bottom.Width / 2f);

            var remainingSize = new SizeF(Math.Max(0f, availableSize.Width - mw), Math.Max(0f, availableSize.Height - mh));
            var desiredSize = this.MeasureContent(context, remainingSize);

            var width = Math.Min(desiredSize.Width + mw, availableSize.Width);
            var height = Math.Min(desiredSize.Height + mh, availableSize.Height);

            return new SizeF(width, height);
        }

        protected virtual SizeF MeasureContent(MapController context, SizeF availableSize)
        {
            return availableSize;
        }

        public virtual void Paint(MapController context, ItemLayout container)
        {
            var rect = container.BoxRect;
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                return;
            }
            if (!MapDrawingHelpers.HasTransparentBackground(this.item.Style))
            {
                using (var brush = MapDrawingHelpers.CreateBackgroundBrush(this.item.Style, rect, 1.0))
                {
                    using (var path = PathHelper.OutlinePath(this.item.Style, rect, context.IsRightToLeft))
                    {
                        context.Graphics.FillPath(brush, path);
                    }
                }
            }
            if (MapDrawingHelpers.HasVisibleBorder(this.item.Style))
            {
                PathHelper.DrawBorder(context.Graphics, this.item.Style, rect, context.IsRightToLeft);
            }
            var clipRect = container.ContentRect;
            if (!(clipRect.Width <= 0) && !(clipRect.Height <= 0))
            {
                var strData = context.Graphics.Save();
                try
                {
                    context.Graphics.IntersectClip(clipRect);
                    using (var path = PathHelper.InnerPath(this.item.Style, rect, context.IsRightToLeft))
                    {
                        using (var region = new Region(path))
                        {
                            context.Graphics.IntersectClip(region);
                        }
                    }
                    this.RenderContent(context, clipRect);
                }
                finally
                {
                    context.Graphics.Restore(strData);
                }
            }
        }

        protected abstract void RenderContent(MapController controller, RectangleF bounds);

        protected RectangleF ApplyMargin(RectangleF rect, bool vFlip)
        {
            return MapDrawingHelpers.InsetByPadding(rect, this.item.Margin, vFlip);
        }

        protected RectangleF ApplyBorderAndPadding(RectangleF mainRect, bool vFlip)
        {
            var border = this.item.Style.Border;
            return MapDrawingHelpers.InsetByPadding(
                MapDrawingHelpers.InsetByBorder(mainRect, border.Left.Width / 2f, border.Top.Width / 2f,
                    border.Right.Width / 2f, border.Bottom.Width / 2f, vFlip),
                this.item.Padding, vFlip);
        }

        #endregion Methods
    }
}
