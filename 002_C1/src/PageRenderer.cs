/*
 * Draws one document page inside the viewer pane on the Direct2D device context, limited to the
 * part of the pane that needs repainting. The constructor links the renderer and its OutlineItem
 * both ways through page.Renderer, and Dispose breaks that link; TextSelectionTool tests Renderer
 * for null to see whether a page currently has a renderer. DrawOverlay fills the page background
 * and builds a scale, rotation and translation transform from the pane's ViewRotation. It then
 * maps the dirty rectangle into unscaled page units in the page's own frame and hands it to the
 * page's Render with the viewport's render cache.
 */
using C1.Util.DX;
using C1.Util.DX.Direct2D;
using C1.Win.FlexViewer;

internal class PageRenderer : LayoutItem
{
    private OutlineItem page;

    internal PageRenderer(OutlineItem page)
    {
        // The back-reference lets TextSelectionTool check page.Renderer before hit-testing or
        // drawing a selection handle on this page.
        this.page = page;
        page.Renderer = this;
    }

    public override void Dispose()
    {
        // Clearing the back-reference first means IsOverlay, HitTest and DrawBackground in
        // TextSelectionTool stop treating this page's handles as drawable.
        page.Renderer = null;
        base.Dispose();
    }

    internal OutlineItem Page
    {
        get { return page; }
    }

    internal override void DrawOverlay(float x, float y, C1.Util.DX.RectF dirty)
    {
        // Bounds are relative to the parent, so offsetting by x, y gives the page rectangle in
        // pane coordinates; the dirty area is cut down to it, and nothing is drawn when they don't
        // overlap.
        C1.Util.DX.RectF pageRect = this.Bounds;
        pageRect.Offset(x, y);
        dirty.IntersectFast(ref pageRect);
        if (!dirty.HasSpace)
        {
            return;
        }

        DirectRenderHost host = base.Host;
        C1FlexViewerPane pane = (C1FlexViewerPane)host;
        DeviceContext context = host.DeviceContext;

        // The clip pushed here and the transform set below are both undone at the end of the
        // method, so the push and the pop must stay paired.
        context.PushAxisAlignedClip(dirty, AntialiasMode.Aliased);
        // A fully transparent page fill color skips the fill.
        if (pane.PageFillColor.A != 0)
        {
            SolidColorBrush brush = host.SolidBrush;
            brush.SetColor(new C1.Util.DX.ColorF(pane.PageFillColor));
            context.FillRectangle(dirty, brush);
        }
        float scale = this.Scale;
        C1.Util.DX.Matrix3x2 scaleMatrix = C1.Util.DX.Matrix3x2.Scale(scale);
        C1.Util.DX.Matrix3x2 translation = C1.Util.DX.Matrix3x2.Identity;
        C1.Util.DX.Matrix3x2 rotation = C1.Util.DX.Matrix3x2.Identity;
        float width = pageRect.Width;
        float height = pageRect.Height;
        // From here dirty is relative to the page's top-left corner, in unrotated pane units.
        dirty.Offset(-pageRect.Left, -pageRect.Top);
        switch (pane.ViewRotation)
        {
            case FlexViewerRotateView.NoRotation:
                translation = C1.Util.DX.Matrix3x2.Translation(pageRect.Left, pageRect.Top);
                pageRect = new C1.Util.DX.RectF(0, 0, width, height);
                break;
            // Example: the page shows 200 wide and 100 tall on screen, and dirty is left 10, top
            // 20, right 30, bottom 60; the result is left 20, top 170, size 40 by 20, inside a 100
            // by 200 page frame.
            case FlexViewerRotateView.Rotation90Clockwise:
                translation = C1.Util.DX.Matrix3x2.Translation(pageRect.Right, pageRect.Top);
                rotation = C1.Util.DX.Matrix3x2.Rotation(90.0f);
                dirty = new C1.Util.DX.RectF(
                    dirty.Top,
                    width - dirty.Right,
                    dirty.Height,
                    dirty.Width);
                pageRect = new C1.Util.DX.RectF(0, 0, height, width);
                break;
            case FlexViewerRotateView.Rotation90CounterClockwise:
                translation = C1.Util.DX.Matrix3x2.Translation(pageRect.Left, pageRect.Bottom);
                rotation = C1.Util.DX.Matrix3x2.Rotation(-90.0f);
                dirty = new C1.Util.DX.RectF(
                    height - dirty.Bottom,
                    dirty.Left,
                    dirty.Height,
                    dirty.Width);
                pageRect = new C1.Util.DX.RectF(0, 0, height, width);
                break;
            case FlexViewerRotateView.Rotation180:
                // Translating to the bottom-right corner and turning by 180 degrees maps the
                // page's top-left to the screen's bottom-right.
                translation = C1.Util.DX.Matrix3x2.Translation(pageRect.Right, pageRect.Bottom);
                rotation = C1.Util.DX.Matrix3x2.Rotation(180.0f);
                dirty = new C1.Util.DX.RectF(
                    width - dirty.Right,
                    height - dirty.Bottom,
                    width,
                    height);
                pageRect = new C1.Util.DX.RectF(0, 0, width, height);
                break;

        }
        // Scale is applied first, then rotation about the page origin, then the move to the page's
        // on-screen corner.
        var scaleAndRotation = C1.Util.DX.Matrix3x2.Multiply(ref scaleMatrix, ref rotation);
        context.Transform = C1.Util.DX.Matrix3x2.Multiply(ref scaleAndRotation, ref translation);

        // Dividing by scale turns the dirty rectangle into unscaled page units, which pairs with
        // the scale already in the transform.
        dirty.Scale(1 / scale);
        
        this.page.Render(pane.PageViewport.RenderCache, context, host, ref dirty, pageRect.Left / scale, pageRect.Top / scale);


        // The host's device context is also used by TouchGrip, which draws without setting its own
        // transform, so the identity must be restored here.
        context.Transform = C1.Util.DX.Matrix3x2.Identity;
        context.PopAxisAlignedClip();
    }
}
