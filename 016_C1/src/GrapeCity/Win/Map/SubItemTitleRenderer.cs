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

        protected override SizeF MeasureContent(MapController a, SizeF b)
        {
            var text = this.title.Caption;
            if (string.IsNullOrEmpty(text))
            {
                return SizeF.Empty;
            }
            var style = this.title.Style;
            using (var format = MapDrawingHelpers.CreateTextFormat(style, a.IsRightToLeft))
            {
                var sizeRaw = a.Graphics.MeasureString(text, style.Font, int.MaxValue, format);
                var width = Math.Min(b.Width, sizeRaw.Width);
                var height = Math.Min(b.Height, sizeRaw.Height);

                return new SizeF(width, height);
            }
        }

        protected override void RenderContent(MapController a, RectangleF b)
        {
            var text = this.title.Caption;
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            var style = this.title.Style;
            using (var format = MapDrawingHelpers.CreateTextFormat(style, a.IsRightToLeft))
            {
                using (var brush = new SolidBrush(style.ForeColor))
                {
                    a.Graphics.DrawString(text, style.Font, brush, b, format);
                }
            }
        }
        #endregion Methods
    }
}
