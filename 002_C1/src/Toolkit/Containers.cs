using System;
using System.Collections.Generic;
using C1.Util.DX;

/// <summary>The children of an item, whatever holds them (containers, panels, presenters).</summary>
internal static class LayoutTree
{
    internal static IEnumerable<LayoutItem> Children(LayoutItem item)
    {
        if (item is LayoutContainer c)
            return c.Items;
        if (item is PanelStateBase p)
            return p.Content == null ? (IEnumerable<LayoutItem>)Array.Empty<LayoutItem>() : new[] { p.Content };
        if (item is PresenterItem pr)
            return pr.PresentedItems;
        return Array.Empty<LayoutItem>();
    }

    /// <summary>Host, activation and connection follow the parent down the tree.</summary>
    internal static void SetHost(LayoutItem item, DirectRenderHost host)
    {
        foreach (var child in Children(item))
            child.SetHost(host);
    }

    internal static void SetActivated(LayoutItem item, bool activated)
    {
        foreach (var child in Children(item))
            if (!activated || child.IsOpen)
                child.SetActivated(activated);
    }

    internal static void SetConnected(LayoutItem item, bool connected)
    {
        foreach (var child in Children(item))
            if (!connected || child.IsParticipating)
                child.SetConnected(connected);
    }
}

/// <summary>Base of the panels that own a collection of items (grid, stacks, wrapping panel).</summary>
internal class LayoutContainer : LayoutItem
{
    private readonly OwnedItemCollection items;
    private float horizontalSpacing, verticalSpacing;

    public LayoutContainer()
    {
        items = CreateLayoutContext();
        Insets = new Extents(this);
    }

    protected virtual OwnedItemCollection CreateLayoutContext() => new OwnedItemCollection(this);

    public OwnedItemCollection Items => items;

    public OwnedItemCollection Children => items;

    /// <summary>Room between the content and the panel's edges.</summary>
    internal Extents Insets { get; }

    public float HorizontalSpacing
    {
        get => horizontalSpacing;
        set
        {
            if (horizontalSpacing != value)
            {
                horizontalSpacing = value;
                RequestLayout();
            }
        }
    }

    public float VerticalSpacing
    {
        get => verticalSpacing;
        set
        {
            if (verticalSpacing != value)
            {
                verticalSpacing = value;
                RequestLayout();
            }
        }
    }

    /// <summary>The gap between items in either direction.</summary>
    public float ItemSpacing
    {
        set
        {
            HorizontalSpacing = value;
            VerticalSpacing = value;
        }
    }

    internal virtual void OnItemsChanged() { }

    internal virtual void OnItemDisposing(LayoutItem item) => RemoveCell(item);

    internal virtual void OnAllItemsDisposing() => ClearCells();

    /// <summary>Measures (a size of 0 asks for the content size) and arranges the items.</summary>
    internal virtual void ArrangeGrid(ref float width, ref float height, float scale) => ArrangeStack(ref width, ref height, scale);

    internal virtual void ArrangeStack(ref float width, ref float height, float scale) => TryReuseSize(ref width, ref height, scale);

    internal override void ScaleSize(ref float width, ref float height, float scale) => ArrangeGrid(ref width, ref height, scale);

    internal virtual void ResetLayout() { }

    internal virtual void RemoveCell(LayoutItem item) { }

    internal virtual void ClearCells() { }

    internal override void SetHost(DirectRenderHost newHost)
    {
        base.SetHost(newHost);
        LayoutTree.SetHost(this, newHost);
    }

    internal override void SetActivated(bool activated)
    {
        base.SetActivated(activated);
        LayoutTree.SetActivated(this, activated);
    }

    internal override void SetConnected(bool connected)
    {
        base.SetConnected(connected);
        LayoutTree.SetConnected(this, connected);
    }

    public override void Dispose()
    {
        items.ClearAndMaybeDispose(true);
        base.Dispose();
    }
}

/// <summary>A panel holding one item, placed by its alignments inside the margins.</summary>
internal class PanelStateBase : LayoutItem
{
    private LayoutItem content;
    private Alignment horizontal, vertical;

    public PanelStateBase()
    {
        Margins = new Extents(this);
    }

    internal Extents Margins { get; }

    public LayoutItem Content
    {
        get => content;
        set
        {
            if (content == value)
                return;
            content?.SetParent(null);
            content = value;
            value?.SetParent(this);
            RequestLayout();
        }
    }

    public Alignment HorizontalAlignment
    {
        get => horizontal;
        set
        {
            if (horizontal != value)
            {
                horizontal = value;
                RequestLayout();
            }
        }
    }

    public Alignment VerticalAlignment
    {
        get => vertical;
        set
        {
            if (vertical != value)
            {
                vertical = value;
                RequestLayout();
            }
        }
    }

    /// <summary>Both alignments at once: TopLeft/TopCenter/TopRight sit at the top.</summary>
    public Alignment ContentAlignment
    {
        set
        {
            switch (value)
            {
                case Alignment.TopLeft: HorizontalAlignment = Alignment.Near; VerticalAlignment = Alignment.Near; break;
                case Alignment.TopCenter: HorizontalAlignment = Alignment.Center; VerticalAlignment = Alignment.Near; break;
                case Alignment.TopRight: HorizontalAlignment = Alignment.Far; VerticalAlignment = Alignment.Near; break;
                default: HorizontalAlignment = value; VerticalAlignment = value; break;
            }
        }
    }

    /// <summary>The margins' total width and height, unscaled.</summary>
    public System.Drawing.SizeF FrameSize
    {
        get
        {
            Margins.GetExtents(out float l, out float t, out float r, out float b, 1f, false);
            return new System.Drawing.SizeF(l + r, t + b);
        }
    }

    /// <summary>Measures the content at its own size, or stretched, and places it.</summary>
    internal override void ScaleSize(ref float width, ref float height, float scale)
    {
        if (TryReuseSize(ref width, ref height, scale))
            return;
        Margins.GetExtents(out float l, out float t, out float r, out float b, scale, IsRightToLeft);
        float cw = 0f, ch = 0f;
        var c = content;
        if (c == null || !c.IsParticipating)
        {
            if (width == 0f)
                width = l + r;
            if (height == 0f)
                height = t + b;
            return;
        }
        if (horizontal == Alignment.Stretch && width > 0f)
            cw = Math.Max(0f, width - l - r);
        else if (!c.AutoWidth)
            cw = c.Width * scale;
        if (vertical == Alignment.Stretch && height > 0f)
            ch = Math.Max(0f, height - t - b);
        else if (!c.AutoHeight)
            ch = c.Height * scale;
        c.HasZeroSize = cw == 0f || ch == 0f;
        c.ScaleSize(ref cw, ref ch, scale);
        if (width == 0f)
            width = cw + l + r;
        if (height == 0f)
            height = ch + t + b;
        if (cw < 0.5f || ch < 0.5f)
        {
            c.Collapse();
            return;
        }
        float x = l + LayoutMath.Place(LayoutMath.MirrorAlignment(horizontal, IsRightToLeft), width - l - r, cw);
        float y = t + LayoutMath.Place(vertical, height - t - b, ch);
        c.Bounds = new RectF(x, y, cw, ch);
    }

    /// <summary>The root panel repaints the host.</summary>
    internal override void Invalidate()
    {
        if (Parent == null)
            Host?.InvalidateContent();
        else
            base.Invalidate();
    }

    internal override void SetHost(DirectRenderHost newHost)
    {
        base.SetHost(newHost);
        LayoutTree.SetHost(this, newHost);
    }

    internal override void SetActivated(bool activated)
    {
        base.SetActivated(activated);
        LayoutTree.SetActivated(this, activated);
    }

    internal override void SetConnected(bool connected)
    {
        base.SetConnected(connected);
        LayoutTree.SetConnected(this, connected);
    }

    public override void Dispose()
    {
        var c = content;
        Content = null;
        c?.Dispose();
        base.Dispose();
    }
}

internal enum Presenters { Left, Right }

/// <summary>An item with small items attached at its sides (an outline entry's expand button).</summary>
internal class PresenterItem : LayoutItem
{
    private readonly List<LayoutItem> children = new List<LayoutItem>();
    private readonly List<Presenters> sides = new List<Presenters>();

    internal IEnumerable<LayoutItem> PresentedItems => children;

    internal void AddChild(LayoutItem item, Presenters side)
    {
        children.Add(item);
        sides.Add(side);
        item.SetParent(this);
        RequestLayout();
    }

    /// <summary>The attached items get their own size at the item's sides (mirrored by IsRightToLeft).</summary>
    internal override void ScaleSize(ref float width, ref float height, float scale)
    {
        if (TryReuseSize(ref width, ref height, scale))
            return;
        for (int i = 0; i < children.Count; i++)
        {
            var c = children[i];
            float w = 0f, h = 0f;
            c.ScaleSize(ref w, ref h, scale);
            bool right = (sides[i] == Presenters.Right) != IsRightToLeft;
            c.Bounds = new RectF(right ? width - w : 0f, Math.Max(0f, (height - h) / 2f), w, h);
        }
    }

    /// <summary>Keeps the attached items centred on the final height (set after measuring).</summary>
    internal override void DrawContent(float x, float y, RectF dirty)
    {
        foreach (var c in children)
            if (!c.IsHidden)
                c.SetTop(Math.Max(0f, (RectHeight - c.RectHeight) / 2f));
    }

    internal override void SetHost(DirectRenderHost newHost)
    {
        base.SetHost(newHost);
        LayoutTree.SetHost(this, newHost);
    }

    internal override void SetConnected(bool connected)
    {
        base.SetConnected(connected);
        LayoutTree.SetConnected(this, connected);
    }

    internal override void SetActivated(bool activated)
    {
        base.SetActivated(activated);
        LayoutTree.SetActivated(this, activated);
    }

    public override void Dispose()
    {
        foreach (var c in children)
            c.Dispose();
        base.Dispose();
    }
}

/// <summary>
/// A scrolling, zooming viewport: its content is laid out at the viewport's scale times the zoom
/// (the scale it records, so the content's scaled size is its unzoomed size), inside the margins
/// (which zoom with it), aligned when smaller than the viewport and scrolled when larger. Offsets
/// are in pixels of the content's extent.
/// </summary>
internal class FillerItem : PanelStateBase
{
    private float zoom = 1f, minZoom = 0.05f, maxZoom = 10f;
    private float scrollX, scrollY, contentW, contentH, extentW, extentH, marginL, marginT;
    private float anchorX = float.NaN, anchorY, outerScale;
    private ColorF background = new ColorF(System.Drawing.Color.White);

    internal FillerItem()
    {
        HorizontalAlignment = Alignment.Stretch;
        VerticalAlignment = Alignment.Stretch;
    }

    internal event EventHandler ViewportChanged;
    internal event EventHandler ScrollSettingsChanged;
    internal event EventHandler ZoomFactorChanged;
    internal event EventHandler MinMaxZoomChanged;

    internal ColorF BackgroundColor
    {
        get => background;
        set
        {
            background = value;
            InvalidateLayout();
        }
    }

    internal new bool DrawBackground { get; set; } = true;
    internal bool HasBorder { get; set; } = true;
    internal bool ShowFocusFrame { get; set; } = true;
    internal bool CacheImage { get; set; }
    internal bool EnableTouch { get; set; }
    internal bool UseClearType { get; set; }
    internal bool PagesChanged { get; set; } = true;
    /// <summary>While false (a splitter drag), scroll settings changes are not announced.</summary>
    internal bool ItemsChangedEnabled { get; set; } = true;
    /// <summary>Takes mouse input (off while the document is generated).</summary>
    internal bool AcceptsMouseInput = true;

    /// <summary>What page drawing needs from the viewport (its text rendering choice).</summary>
    internal FillerItem RenderCache => this;

    internal float ZoomFactor
    {
        get => zoom;
        set
        {
            value = Math.Max(minZoom, Math.Min(maxZoom, value));
            if (Math.Abs(value - zoom) < 1e-5f)
                return;
            // The viewport's centre stays on the same content point.
            float old = Scale;
            if (old > 0f)
            {
                anchorX = (scrollX + RectWidth / 2f) / old;
                anchorY = (scrollY + RectHeight / 2f) / old;
            }
            zoom = value;
            RequestLayout();
            ZoomFactorChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    internal float MinZoomFactor
    {
        get => minZoom;
        set
        {
            minZoom = value;
            ZoomFactor = zoom;
            MinMaxZoomChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    internal float MaxZoomFactor
    {
        get => maxZoom;
        set
        {
            maxZoom = value;
            ZoomFactor = zoom;
            MinMaxZoomChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>The content's scale: the viewport's times the zoom.</summary>
    internal float Zoom => Scale;

    /// <summary>One step in (by 1.25) or out; true when the zoom changed.</summary>
    internal bool ZoomIn(bool zoomIn)
    {
        float old = zoom;
        ZoomFactor = zoomIn ? zoom * 1.25f : zoom / 1.25f;
        return old != zoom;
    }

    /// <summary>Sets the zoom; true when it changed.</summary>
    internal bool ZoomTo(float factor)
    {
        float old = zoom;
        ZoomFactor = factor;
        return old != zoom;
    }

    internal float OffsetX => scrollX;
    internal float OffsetY => scrollY;
    internal float RightOffset => Math.Max(0f, extentW - RectWidth) - scrollX;
    /// <summary>Where the content starts in the unscrolled extent (margin plus alignment).</summary>
    internal float HorizontalOffset => marginL;
    internal float VerticalOffset => marginT;
    internal float PositionX => scrollX / Scale;
    internal float PositionY => scrollY / Scale;
    internal bool IsScrollable => extentH > RectHeight + 0.5f;
    /// <summary>The content is wider than the viewport.</summary>
    internal bool IsHorizontallyScrollable => extentW > RectWidth + 0.5f;
    internal float ContentHeight => extentH;
    /// <summary>The extent's width.</summary>
    internal float ContentWidth => extentW;
    internal float LineHeight => 20f * Scale;
    /// <summary>The horizontal line step.</summary>
    internal float LineWidth => 20f * Scale;

    internal float ScrollTop
    {
        get => scrollY;
        set => ScrollTo(scrollX, value);
    }

    /// <summary>The horizontal scroll offset.</summary>
    internal float ScrollLeft
    {
        get => scrollX;
        set => ScrollTo(value, scrollY);
    }

    /// <summary>The vertical position as a fraction of the scroll range.</summary>
    internal float ScrollRatio
    {
        get => extentH > RectHeight ? scrollY / (extentH - RectHeight) : 0f;
        set => ScrollTo(scrollX, value * Math.Max(0f, extentH - RectHeight));
    }

    internal void ScrollTo(float x, float y)
    {
        x = Math.Max(0f, Math.Min(x, extentW - RectWidth));
        y = Math.Max(0f, Math.Min(y, extentH - RectHeight));
        if (x == scrollX && y == scrollY)
            return;
        scrollX = x;
        scrollY = y;
        Place();
        InvalidateLayout();
        ViewportChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Scrolls so that the point comes to the top-left: the point is given in content coordinates
    /// plus the current offsets, as the pane computes it.
    /// </summary>
    internal void ScrollToPoint(float x, float y) => ScrollTo(x - scrollX + marginL, y - scrollY + marginT);

    /// <summary>Scrolls the least to show the item with the margins (unscaled; at the scale, or the current one when negative).</summary>
    internal void ScrollIntoView(LayoutItem item, float marginX, float marginY, float scale, float unused)
    {
        if (TryGetBounds(item, false, out RectF r))
            ShowRect(r, marginX, marginY, scale);
    }

    /// <summary>Shows the rectangle (item units) of the item.</summary>
    internal void ScrollTo(LayoutItem item, RectF rect, float marginX, float marginY, float scale, float unused)
    {
        if (!TryGetBounds(item, false, out RectF b))
            return;
        float s = item.Scale;
        ShowRect(new RectF(b.Left + rect.Left * s, b.Top + rect.Top * s, rect.Width * s, rect.Height * s), marginX, marginY, scale);
    }

    private void ShowRect(RectF r, float marginX, float marginY, float scale)
    {
        float s = scale > 0f ? scale : Scale;
        float mx = marginX * s, my = marginY * s, x = scrollX, y = scrollY;
        if (r.Right + mx > RectWidth)
            x += r.Right + mx - RectWidth;
        if (r.Left - mx < 0f || r.Width + 2 * mx > RectWidth)
            x = scrollX + r.Left - mx;
        if (r.Bottom + my > RectHeight)
            y += r.Bottom + my - RectHeight;
        if (r.Top - my < 0f || r.Height + 2 * my > RectHeight)
            y = scrollY + r.Top - my;
        ScrollTo(x, y);
    }

    /// <summary>Laid out again at the viewport's own scale (the recorded one includes the zoom).</summary>
    internal override void Rescale(float scale) => base.Rescale(outerScale > 0f ? outerScale : scale);

    internal override void ScaleSize(ref float width, ref float height, float scale)
    {
        outerScale = scale;
        float zs = scale * zoom;
        if (TryReuseSize(ref width, ref height, zs))
            return;
        viewW = width;
        viewH = height;
        Margins.GetExtents(out float l, out float t, out float r, out float b, zs, IsRightToLeft);
        var c = Content;
        contentW = contentH = 0f;
        contentPlaced = false;
        if (c != null && c.IsParticipating)
        {
            // A stretched axis gets the viewport's size, and the content scrolls along the other
            // one; stretched both ways, the content grows downwards from the viewport's height.
            bool both = HorizontalAlignment == Alignment.Stretch && VerticalAlignment == Alignment.Stretch;
            if (HorizontalAlignment == Alignment.Stretch)
                contentW = Math.Max(0f, width - l - r);
            else if (!c.AutoWidth)
                contentW = c.Width * zs;
            if (VerticalAlignment == Alignment.Stretch && !both)
                contentH = Math.Max(0f, height - t - b);
            else if (!c.AutoHeight)
                contentH = c.Height * zs;
            c.HasZeroSize = contentW == 0f || contentH == 0f;
            c.ScaleSize(ref contentW, ref contentH, zs);
            if (both && contentH < height - t - b)
            {
                contentH = height - t - b;
                c.ScaleSize(ref contentW, ref contentH, zs);
            }
            contentPlaced = contentW >= 0.5f && contentH >= 0.5f;
            if (!contentPlaced)
                c.Collapse();
        }
        extentW = contentW + l + r;
        extentH = contentH + t + b;
        marginL = l + (extentW < width ? LayoutMath.Place(LayoutMath.MirrorAlignment(HorizontalAlignment, IsRightToLeft), width, extentW) : 0f);
        marginT = t + (extentH < height ? LayoutMath.Place(VerticalAlignment, height, extentH) : 0f);
        if (!float.IsNaN(anchorX))
        {
            scrollX = anchorX * zs - width / 2f;
            scrollY = anchorY * zs - height / 2f;
            anchorX = float.NaN;
        }
        scrollX = Math.Max(0f, Math.Min(scrollX, extentW - width));
        scrollY = Math.Max(0f, Math.Min(scrollY, extentH - height));
        Place();
        if (ItemsChangedEnabled)
            ScrollSettingsChanged?.Invoke(this, EventArgs.Empty);
        ViewportChanged?.Invoke(this, EventArgs.Empty);
    }

    private float viewW, viewH;

    /// <summary>The viewport's size as last laid out (read during layout, before the bounds are set).</summary>
    internal new float RectWidth => viewW;
    internal new float RectHeight => viewH;

    private bool contentPlaced;

    private void Place()
    {
        var c = Content;
        if (c != null && contentPlaced)
            c.Bounds = new RectF(marginL - scrollX, marginT - scrollY, contentW, contentH);
    }

    /// <summary>Arrows, pages, Home and End scroll the viewport when nothing inside took them.</summary>
    internal override void RouteMouseDown(CommandArgs e)
    {
        if (ScrollFor(e.CommandId, false))
            e.Handled = true;
        base.RouteMouseDown(e);
    }

    internal override void RouteMouseUp(CommandArgs e)
    {
        if (ScrollFor(e.CommandId, true))
            e.Handled = true;
        base.RouteMouseUp(e);
    }

    private bool ScrollFor(CommandIds id, bool run)
    {
        float x = scrollX, y = scrollY;
        switch (id)
        {
            case CommandIds.ListPrevItem: y -= LineHeight; break;
            case CommandIds.ListNextItem: y += LineHeight; break;
            case CommandIds.GotoLeftPage: x -= LineWidth; break;
            case CommandIds.GotoRightPage: x += LineWidth; break;
            case CommandIds.ListPrevPage: y -= RectHeight * 0.9f; break;
            case CommandIds.ListNextPage: y += RectHeight * 0.9f; break;
            case CommandIds.ListFirstItem: y = 0f; break;
            case CommandIds.ListLastItem: y = extentH; break;
            default: return false;
        }
        if (run)
            ScrollTo(x, y);
        return true;
    }

    internal override void DrawContent(float x, float y, RectF dirty)
    {
        var host = Host;
        var b = Bounds;
        b.Offset(x, y);
        dirty.IntersectFast(ref b);
        if (!dirty.HasSpace || host == null)
            return;
        var brush = host.SolidBrush;
        if (DrawBackground && background.A > 0f)
        {
            brush.SetColor(background);
            host.DeviceContext.FillRectangle(dirty, brush);
        }
    }

    internal override void DrawOverlay(float x, float y, RectF dirty)
    {
        var host = Host;
        if (host == null || !HasBorder && !ShowFocusFrame)
            return;
        var b = Bounds;
        b.Offset(x, y);
        var brush = host.SolidBrush;
        var dc = host.DeviceContext;
        if (HasBorder)
        {
            brush.SetColor(new ColorF(System.Drawing.SystemColors.ControlDark));
            dc.FillRectangle(new RectF(b.Left, b.Top, b.Width, 1f), brush);
            dc.FillRectangle(new RectF(b.Left, b.Bottom - 1f, b.Width, 1f), brush);
            dc.FillRectangle(new RectF(b.Left, b.Top, 1f, b.Height), brush);
            dc.FillRectangle(new RectF(b.Right - 1f, b.Top, 1f, b.Height), brush);
        }
        // The focus frame shows which viewport takes the keys.
        if (ShowFocusFrame && host.Focused && host.focusedItem != null && (host.focusedItem == Content || host.focusedItem.HasAncestor(this)))
        {
            brush.SetColor(new ColorF(System.Drawing.SystemColors.Highlight));
            dc.DrawLine(new Point2F(b.Left + 1, b.Top + 1), new Point2F(b.Right - 1, b.Top + 1), brush, 1f);
            dc.DrawLine(new Point2F(b.Left + 1, b.Bottom - 1), new Point2F(b.Right - 1, b.Bottom - 1), brush, 1f);
            dc.DrawLine(new Point2F(b.Left + 1, b.Top + 1), new Point2F(b.Left + 1, b.Bottom - 1), brush, 1f);
            dc.DrawLine(new Point2F(b.Right - 1, b.Top + 1), new Point2F(b.Right - 1, b.Bottom - 1), brush, 1f);
        }
    }
}
