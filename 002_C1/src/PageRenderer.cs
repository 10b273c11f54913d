using C1.Util.DX;
using C1.Util.DX.Direct2D;
using C1.Win.FlexViewer;

/// <summary>
/// Draws one outline item's page, filling the page background and applying the pane's view rotation
/// before handing the visible part of the page to the item.
/// </summary>
internal class PageRenderer : LayoutItem
{
    private OutlineItem page;

    /// <summary>
    /// Registers itself as the item's renderer, so the item's Renderer is non-null only while this
    /// object is alive.
    /// </summary>
    internal PageRenderer(OutlineItem page)
    {
        this.page = page;
        page.Renderer = this;
    }

    public override void Dispose()
    {
        // Detaches from the item before the base cleanup, so code that checks Renderer for null
        // stops treating the page as on screen.
        page.Renderer = null;
        base.Dispose();
    }

    internal OutlineItem Page
    {
        get { return page; }
    }

    internal override void DrawOverlay(float a, float b, C1.Util.DX.RectF c)
    {
        C1.Util.DX.RectF @do = this.Bounds;
        @do.Offset(a, b);
        // Reduces the dirty rectangle to the page's on-screen area; nothing is drawn when they do
        // not overlap.
        c.IntersectFast(ref @do);
        if (!c.HasSpace)
        {
            return;
        }

        DirectRenderHost ee = base.Host;
        C1FlexViewerPane ek = (C1FlexViewerPane)ee;
        DeviceContext ei = ee.DeviceContext;

        // The clip keeps the page fill and content within the visible part of the page.
        ei.PushAxisAlignedClip(c, AntialiasMode.Aliased);
        if (ek.PageFillColor.A != 0)
        {
            SolidColorBrush ej = ee.SolidBrush;
            ej.SetColor(new C1.Util.DX.ColorF(ek.PageFillColor));
            ei.FillRectangle(c, ej);
        }
        float em = this.Scale;
        C1.Util.DX.Matrix3x2 el = C1.Util.DX.Matrix3x2.Scale(em);
        C1.Util.DX.Matrix3x2 en = C1.Util.DX.Matrix3x2.Identity;
        C1.Util.DX.Matrix3x2 eo = C1.Util.DX.Matrix3x2.Identity;
        float ep = @do.Width;
        float eq = @do.Height;
        // From here c is relative to the page's top-left corner, in unrotated pane units.
        c.Offset(-@do.Left, -@do.Top);
        switch (ek.ViewRotation)
        {
            case FlexViewerRotateView.NoRotation:
                // Each rotation moves the origin to the page corner that becomes the content's
                // top-left once rotated, e.g. for 90° clockwise the right-top corner.
                en = C1.Util.DX.Matrix3x2.Translation(@do.Left, @do.Top);
                @do = new C1.Util.DX.RectF(0, 0, ep, eq);
                break;
            case FlexViewerRotateView.Rotation90Clockwise:
                en = C1.Util.DX.Matrix3x2.Translation(@do.Right, @do.Top);
                eo = C1.Util.DX.Matrix3x2.Rotation(90.0f);
                // Maps the clip into the rotated content space. On a page 100 wide, a clip
                // spanning x 10..30 becomes y 70..90, and width and height are swapped.
                c = new C1.Util.DX.RectF(
                    c.Top,
                    ep - c.Right,
                    c.Height,
                    c.Width);
                // Under a quarter turn the content's own width and height are swapped.
                @do = new C1.Util.DX.RectF(0, 0, eq, ep);
                break;
            case FlexViewerRotateView.Rotation90CounterClockwise:
                en = C1.Util.DX.Matrix3x2.Translation(@do.Left, @do.Bottom);
                eo = C1.Util.DX.Matrix3x2.Rotation(-90.0f);
                c = new C1.Util.DX.RectF(
                    eq - c.Bottom,
                    c.Left,
                    c.Height,
                    c.Width);
                @do = new C1.Util.DX.RectF(0, 0, eq, ep);
                break;
            case FlexViewerRotateView.Rotation180:
                en = C1.Util.DX.Matrix3x2.Translation(@do.Right, @do.Bottom);
                eo = C1.Util.DX.Matrix3x2.Rotation(180.0f);
                // For 180° this keeps the full page size rather than the clip size, so the clip
                // grows to the page's extent from the mirrored corner.
                c = new C1.Util.DX.RectF(
                    ep - c.Right,
                    eq - c.Bottom,
                    ep,
                    eq);
                @do = new C1.Util.DX.RectF(0, 0, ep, eq);
                break;

        }
        // The order is scale, then rotate, then translate, so the rotation pivots on the content
        // origin before it moves to the page corner.
        var er = C1.Util.DX.Matrix3x2.Multiply(ref el, ref eo);
        ei.Transform = C1.Util.DX.Matrix3x2.Multiply(ref er, ref en);

        // The item renders in unscaled page units, so the clip is divided by the zoom to match.
        c.Scale(1 / em);
        
        this.page.Render(ek.MenuExtPageView.RenderCache, ei, ee, ref c, @do.Left / em, @do.Top / em);


        // Resets the transform and pops the clip so later overlays draw in plain pane coordinates.
        ei.Transform = C1.Util.DX.Matrix3x2.Identity;
        ei.PopAxisAlignedClip();
    }
}
