using System;
using C1.Util.DX;
using C1.Util.DX.Direct2D;
using C1.Win.Bitmap;
using C1.Win.Document;

namespace C1.Win.FlexViewer
{
    /// <summary>
    /// One page of the document as the pane shows it: its size (the loading size until the page is
    /// there), the renderer showing it, hit testing in the rotated view, drawing, and the
    /// thumbnail bitmap made from it.
    /// </summary>
    internal class OutlineItem : IDisposable
    {
        private readonly int index;
        private C1Page page;
        private C1Bitmap bitmap;

        internal OutlineItem(C1FlexViewerPane pane, int index)
        {
            Pane = pane;
            this.index = index;
        }

        internal C1FlexViewerPane Pane { get; }
        internal C1DocumentSource Source => Pane.DocumentSource;
        internal int PageIndex => index;
        /// <summary>The page a click on the item goes to.</summary>
        internal int TargetPageIndex => index;
        internal PageRenderer Renderer { get; set; }

        /// <summary>The page, once the source has it.</summary>
        internal C1Page Page => page ?? (page = Source != null && index < Source.PageCount ? Source.GetPage(index) : null);

        /// <summary>What a thumbnail is drawn from (the loaded page).</summary>
        internal object ResourceStream => Page;

        /// <summary>Unrotated size in document units.</summary>
        internal float Width => Page != null ? (float)Page.FullWidth : Pane.LoadingPageSize.Width;
        internal float Height => Page != null ? (float)Page.FullHeight : Pane.LoadingPageSize.Height;
        internal float PageWidth => Width;
        internal float PageHeight => Height;

        private bool QuarterTurn => Pane.ViewRotation == FlexViewerRotateView.Rotation90Clockwise || Pane.ViewRotation == FlexViewerRotateView.Rotation90CounterClockwise;

        /// <summary>Sizes the renderer as the page shows in the view's rotation.</summary>
        internal void Initialize()
        {
            var r = Renderer;
            if (r == null)
                return;
            r.Width = QuarterTurn ? Height : Width;
            r.Height = QuarterTurn ? Width : Height;
        }

        /// <summary>Takes the page again (loaded, or laid out anew) and sizes the renderer for it.</summary>
        internal void ResetLayout()
        {
            page = null;
            Initialize();
            Invalidate();
        }

        /// <summary>Drops the thumbnail and repaints the page.</summary>
        internal void Invalidate()
        {
            bitmap?.Dispose();
            bitmap = null;
            Renderer?.InvalidateLayout();
        }

        /// <summary>What is at the point of the view (rotated page units).</summary>
        internal HitTestInfo HitTest(float x, float y)
        {
            float w = Width, h = Height, px = x, py = y;
            switch (Pane.ViewRotation)
            {
                case FlexViewerRotateView.Rotation90Clockwise: px = y; py = h - x; break;
                case FlexViewerRotateView.Rotation90CounterClockwise: px = w - y; py = x; break;
                case FlexViewerRotateView.Rotation180: px = w - x; py = h - y; break;
            }
            return Page?.HitTest(px, py);
        }

        /// <summary>Draws the page's part in the clip (page units) at x, y with the pane's highlights.</summary>
        internal void Render(FillerItem cache, DeviceContext dc, DirectRenderHost host, ref RectF clip, float x, float y)
        {
            var g = Pane.DxGraphics;
            if (Page == null || g == null)
                return;
            var hint = dc.Graphics.TextRenderingHint;
            // Smooth text that scales with the zoom (grid-fitted text would not keep the laid-out widths).
            if (cache != null && cache.UseClearType)
                dc.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            g.InitContext(dc);
            Page.Draw(g, new Interop.Point(x, y), new Interop.Rect(clip.Left, clip.Top, clip.Width, clip.Height), Pane, DrawAttrs.Default);
            g.CleanUpContext();
            dc.Graphics.TextRenderingHint = hint;
        }

        /// <summary>Draws the whole page (for its thumbnail).</summary>
        internal void Render(DeviceContext dc)
        {
            var g = Pane.Graphics;
            if (Page == null || g == null)
                return;
            g.InitContext(dc);
            Page.Draw(g, new Interop.Point(), null, null, DrawAttrs.Default);
            g.CleanUpContext();
        }

        internal void SetBitmap(C1Bitmap value)
        {
            bitmap?.Dispose();
            bitmap = value;
        }

        internal C1.Util.DX.Direct2D.Bitmap GetD2DBitmap(DeviceContext dc) => bitmap?.ToD2DBitmap(dc);

        public void Dispose()
        {
            bitmap?.Dispose();
            bitmap = null;
        }
    }
}
