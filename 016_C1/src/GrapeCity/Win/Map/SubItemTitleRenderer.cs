using System;
using System.Drawing;

#if GRAPECITY
namespace GrapeCity.Win.Map
#else
namespace C1.Win.Map
#endif
{
    internal class SubItemTitleRenderer : VisualItemRenderer
    {
        #region Fields

        private readonly MapSubItemTitle title;

        #endregion Fields

        #region Ctors

        public SubItemTitleRenderer(MapSubItemTitle vItem)
            : base(vItem)
        {
            this.title = vItem;
        }

        #endregion Ctors

        #region Methods

        protected override SizeF MeasureContent(MapController controller, SizeF available)
        {
            var text = this.title.Caption;
            if (string.IsNullOrEmpty(text))
            {
                return SizeF.Empty;
            }
            var style = this.title.Style;
            using (var format = MapDrawingHelpers.CreateTextFormat(style, controller.IsRightToLeft))
            {
                var sizeRaw = controller.Graphics.MeasureString(text, style.Font, int.MaxValue, format);
                var width = Math.Min(available.Width, sizeRaw.Width);
                var height = Math.Min(available.Height, sizeRaw.Height);

                return new SizeF(width, height);
            }
        }

        protected override void RenderContent(MapController controller, RectangleF bounds)
        {
            var text = this.title.Caption;
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            var style = this.title.Style;
            using (var format = MapDrawingHelpers.CreateTextFormat(style, controller.IsRightToLeft))
            {
                using (var brush = new SolidBrush(style.ForeColor))
                {
                    controller.Graphics.DrawString(text, style.Font, brush, bounds, format);
                }
            }
        }
        #endregion Methods
    }
}
