using System.Drawing;
using System.Windows.Forms;
using C1.FlexMap;

#if GRAPECITY
namespace GrapeCity.Win.Map
#else
namespace C1.Win.Map
#endif
{
    internal class ViewportRenderer : VisualItemRenderer
    {
        #region Fields

        private readonly C1Map map;
        private readonly C1FlexMap flexMap;

        #endregion Fields

        #region Ctor

        public ViewportRenderer(C1Map vMap)
            : base(vMap.Viewport)
        {
            this.map = vMap;
            var vFlip = this.map.RightToLeft == RightToLeft.Yes;
            var availableRect = MapDrawingHelpers.InsetByPadding(this.map.ClientRectangle, this.map.Padding, vFlip);
            var mainRect = this.ApplyMargin(availableRect, vFlip);
            var viewportRect = this.ApplyBorderAndPadding(mainRect, vFlip);

            this.flexMap = new FlexMapBuilder(this.map).Build(viewportRect);
        }

        #endregion Ctor

        internal C1FlexMap FlexMap
        {
            get
            {
                return this.flexMap;
            }
        }

        #region Methods

        protected override void RenderContent(MapController controller, RectangleF bounds)
        {
            if (this.flexMap.ViewportBounds != bounds)
            {
                this.flexMap.ViewportBounds = bounds;
                this.flexMap.SetFullRepaint();
            }

            this.UpdateVirtualLayers();
            this.flexMap.SetFullRepaint();
            this.flexMap.Render(controller.Context);
        }

        private void UpdateVirtualLayers()
        {
            foreach (var layer in this.flexMap.Layers)
            {
                var v = layer.Tag as VirtualLayer;
                if (v != null && v.Tracker.ViewMoved(this.flexMap, layer.Tag as VectorLayer))
                {
                    this.flexMap.SetFullRepaint(layer);
                }
            }
        }
        #endregion Methods
    }
}
