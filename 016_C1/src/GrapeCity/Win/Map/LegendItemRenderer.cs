using System;
using System.Drawing;
using System.Windows.Forms;
using C1.FlexMap;
using C1.Win.Interop;

#if GRAPECITY
namespace GrapeCity.Win.Map
#else
namespace C1.Win.Map
#endif
{
    internal class LegendItemRenderer : VisualItemRenderer
    {
        #region Fields

        private readonly MapLegend legendItem;
        private readonly SubItemTitleRenderer titleRenderer;
        private readonly LegendLayoutEngine layoutEngine;

        #endregion Fields

        #region Ctor

        public LegendItemRenderer(MapLegend vItem)
            : base(vItem)
        {
            this.legendItem = vItem;
            this.titleRenderer = new SubItemTitleRenderer(this.legendItem.Title);
            var legend = new LegendAdapter().Adapt(this.legendItem);
            this.layoutEngine = new LegendLayoutEngine(legend);
        }

        #endregion Ctor

        #region Methods

        protected override SizeF MeasureContent(MapController controller, SizeF available)
        {
            var titleSize = this.titleRenderer.Measure(controller, available);
            SizeF availableSize;
            switch (this.legendItem.Title.Position)
            {
                case DockStyle.Left:
                case DockStyle.Right:
                    availableSize = new SizeF(Math.Max(0f, available.Width - titleSize.Width), available.Height);
                    break;

                case DockStyle.Top:
                case DockStyle.Bottom:
                    availableSize = new SizeF(available.Width, Math.Max(0f, available.Height - titleSize.Height));
                    break;

                default:
                    availableSize = available;
                    break;
            }

            var size = this.layoutEngine.Measure(controller.Context, new C1.Win.Interop.Size(availableSize.Width, availableSize.Height));
            float width;
            float height;
            switch (this.legendItem.Title.Position)
            {
                case DockStyle.Left:
                case DockStyle.Right:
                    width = (float)Math.Min(titleSize.Width + size.Width + 0.5, available.Width);
                    height = (float)Math.Min(Math.Max(titleSize.Height, size.Height + 0.5), available.Height);
                    break;

                case DockStyle.Top:
                case DockStyle.Bottom:
                    width = (float)Math.Min(Math.Max(titleSize.Width, size.Width + 0.5), available.Width);
                    height = (float)Math.Min(titleSize.Height + size.Height + 0.5, available.Height);
                    break;

                default:
                    width = (float)Math.Min(Math.Max(titleSize.Width, size.Width + 0.5), available.Width);
                    height = (float)Math.Min(Math.Max(titleSize.Height, size.Height + 0.5), available.Height);
                    break;
            }

            return new SizeF(width, height);
        }

        protected override void RenderContent(MapController controller, RectangleF bounds)
        {
            var r1 = bounds;
            var titleAvailableSize = this.titleRenderer.Measure(controller, r1.Size);

            switch (this.legendItem.Title.Position)
            {
                case DockStyle.Left:
                    if (controller.IsRightToLeft)
                    {
                        r1.X = r1.Right - titleAvailableSize.Width;
                    }
                    r1.Width = titleAvailableSize.Width;
                    break;
                case DockStyle.Top:
                    r1.Height = titleAvailableSize.Height;
                    break;
                case DockStyle.Right:
                    if (!controller.IsRightToLeft)
                    {
                        r1.X = r1.Right - titleAvailableSize.Width;
                    }
                    r1.Width = titleAvailableSize.Width;
                    break;
                case DockStyle.Bottom:
                    r1.Y = r1.Bottom - titleAvailableSize.Height;
                    r1.Height = titleAvailableSize.Height;
                    break;
                case DockStyle.None:
                    if (titleAvailableSize.Width < r1.Width)
                    {
                        r1.X += (r1.Width - titleAvailableSize.Width) / 2;
                        r1.Width = titleAvailableSize.Width;
                    }
                    if (titleAvailableSize.Height < r1.Height)
                    {
                        r1.Y += (r1.Height - titleAvailableSize.Height) / 2;
                        r1.Height = titleAvailableSize.Height;
                    }
                    break;
            }

            var titleContainer = MapDrawingHelpers.ComputeItemLayout(this.legendItem.Title, r1, controller.IsRightToLeft);
            this.titleRenderer.Paint(controller, titleContainer);

            var r2 = bounds;
            switch (this.legendItem.Title.Position)
            {
                case DockStyle.Left:
                    if (!controller.IsRightToLeft)
                    {
                        r2.X += r1.Width;
                    }
                    r2.Width = Math.Max(0, r2.Width - r1.Width);
                    break;
                case DockStyle.Right:
                    if (controller.IsRightToLeft)
                    {
                        r2.X += r1.Width;
                    }
                    r2.Width = Math.Max(0, r2.Width - r1.Width);
                    break;
                case DockStyle.Bottom:
                    r2.Height = Math.Max(0, r2.Height - r1.Height);
                    break;
                case DockStyle.Top:
                    r2.Y += r1.Height;
                    r2.Height = Math.Max(0, r2.Height - r1.Height);
                    break;
            }

            r2 = this.AlignContent(controller, r2);
            this.layoutEngine.Reset();
            this.layoutEngine.Render(controller.Context, r2);
        }

        private RectangleF AlignContent(MapController controller, RectangleF bounds)
        {
            if (this.legendItem.Layout == MapLegendBoxLayout.Normal || this.legendItem.Bounds.IsEmpty)
            {
                return bounds;
            }

            var saveRight = bounds.Right;
            var saveLeft = bounds.Left;
            var size = this.layoutEngine.Measure(controller.Context, bounds.Size);
            var width = (float)size.Width;
            var height = (float)size.Height;

            switch (this.legendItem.Style.Alignment)
            {
                case ContentAlignment.TopCenter:
                    bounds.X += (bounds.Width - width) / 2;
                    break;
                case ContentAlignment.TopRight:
                    bounds.X += bounds.Width - width;
                    break;
                case ContentAlignment.MiddleLeft:
                    bounds.Y += (bounds.Height - height) / 2;
                    break;
                case ContentAlignment.MiddleCenter:
                    bounds.X += (bounds.Width - width) / 2;
                    bounds.Y += (bounds.Height - height) / 2;
                    break;
                case ContentAlignment.MiddleRight:
                    bounds.X += bounds.Width - width;
                    bounds.Y += (bounds.Height - height) / 2;
                    break;
                case ContentAlignment.BottomLeft:
                    bounds.Y += bounds.Height - height;
                    break;
                case ContentAlignment.BottomCenter:
                    bounds.X += (bounds.Width - width) / 2;
                    bounds.Y += bounds.Height - height;
                    break;
                case ContentAlignment.BottomRight:
                    bounds.X += bounds.Width - width;
                    bounds.Y += bounds.Height - height;
                    break;
            }

            if (controller.IsRightToLeft)
            {
                bounds.X = saveRight - bounds.X + saveLeft - width;
            }

            return bounds;
        }
        #endregion Methods
    }
}
