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

        protected override SizeF MeasureContent(MapController a, SizeF b)
        {
            var titleSize = this.titleRenderer.Measure(a, b);
            SizeF availableSize;
            switch (this.legendItem.Title.Position)
            {
                case DockStyle.Left:
                case DockStyle.Right:
                    availableSize = new SizeF(Math.Max(0f, b.Width - titleSize.Width), b.Height);
                    break;

                case DockStyle.Top:
                case DockStyle.Bottom:
                    availableSize = new SizeF(b.Width, Math.Max(0f, b.Height - titleSize.Height));
                    break;

                default:
                    availableSize = b;
                    break;
            }

            var size = this.layoutEngine.Measure(a.Context, new C1.Win.Interop.Size(availableSize.Width, availableSize.Height));
            float width;
            float height;
            switch (this.legendItem.Title.Position)
            {
                case DockStyle.Left:
                case DockStyle.Right:
                    width = (float)Math.Min(titleSize.Width + size.Width + 0.5, b.Width);
                    height = (float)Math.Min(Math.Max(titleSize.Height, size.Height + 0.5), b.Height);
                    break;

                case DockStyle.Top:
                case DockStyle.Bottom:
                    width = (float)Math.Min(Math.Max(titleSize.Width, size.Width + 0.5), b.Width);
                    height = (float)Math.Min(titleSize.Height + size.Height + 0.5, b.Height);
                    break;

                default:
                    width = (float)Math.Min(Math.Max(titleSize.Width, size.Width + 0.5), b.Width);
                    height = (float)Math.Min(Math.Max(titleSize.Height, size.Height + 0.5), b.Height);
                    break;
            }

            return new SizeF(width, height);
        }

        protected override void RenderContent(MapController a, RectangleF b)
        {
            var r1 = b;
            var titleAvailableSize = this.titleRenderer.Measure(a, r1.Size);

            switch (this.legendItem.Title.Position)
            {
                case DockStyle.Left:
                    if (a.IsRightToLeft)
                    {
                        r1.X = r1.Right - titleAvailableSize.Width;
                    }
                    r1.Width = titleAvailableSize.Width;
                    break;
                case DockStyle.Top:
                    r1.Height = titleAvailableSize.Height;
                    break;
                case DockStyle.Right:
                    if (!a.IsRightToLeft)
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

            var titleContainer = MapDrawingHelpers.ComputeItemLayout(this.legendItem.Title, r1, a.IsRightToLeft);
            this.titleRenderer.Paint(a, titleContainer);

            var r2 = b;
            switch (this.legendItem.Title.Position)
            {
                case DockStyle.Left:
                    if (!a.IsRightToLeft)
                    {
                        r2.X += r1.Width;
                    }
                    r2.Width = Math.Max(0, r2.Width - r1.Width);
                    break;
                case DockStyle.Right:
                    if (a.IsRightToLeft)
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

            r2 = this.AlignContent(a, r2);
            this.layoutEngine.Reset();
            this.layoutEngine.Render(a.Context, r2);
        }

        private RectangleF AlignContent(MapController a, RectangleF b)
        {
            if (this.legendItem.Layout == MapLegendBoxLayout.Normal || this.legendItem.Bounds.IsEmpty)
            {
                return b;
            }

            var saveRight = b.Right;
            var saveLeft = b.Left;
            var size = this.layoutEngine.Measure(a.Context, b.Size);
            var width = (float)size.Width;
            var height = (float)size.Height;

            switch (this.legendItem.Style.Alignment)
            {
                case ContentAlignment.TopCenter:
                    b.X += (b.Width - width) / 2;
                    break;
                case ContentAlignment.TopRight:
                    b.X += b.Width - width;
                    break;
                case ContentAlignment.MiddleLeft:
                    b.Y += (b.Height - height) / 2;
                    break;
                case ContentAlignment.MiddleCenter:
                    b.X += (b.Width - width) / 2;
                    b.Y += (b.Height - height) / 2;
                    break;
                case ContentAlignment.MiddleRight:
                    b.X += b.Width - width;
                    b.Y += (b.Height - height) / 2;
                    break;
                case ContentAlignment.BottomLeft:
                    b.Y += b.Height - height;
                    break;
                case ContentAlignment.BottomCenter:
                    b.X += (b.Width - width) / 2;
                    b.Y += b.Height - height;
                    break;
                case ContentAlignment.BottomRight:
                    b.X += b.Width - width;
                    b.Y += b.Height - height;
                    break;
            }

            if (a.IsRightToLeft)
            {
                b.X = saveRight - b.X + saveLeft - width;
            }

            return b;
        }
        #endregion Methods
    }
}
