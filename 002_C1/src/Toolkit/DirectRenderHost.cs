using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using C1.Util.DX;
using C1.Util.DX.Direct2D;

/// <summary>Styles shared by the items of one host, made on first use by key.</summary>
internal class StyleRegistry
{
    private readonly Dictionary<string, object> styles = new Dictionary<string, object>();

    /// <summary>The style under the key, made by create the first time.</summary>
    internal T GetOrCreate<T>(string key, Func<T> create)
    {
        if (!styles.TryGetValue(key, out object s))
            styles[key] = s = create();
        return (T)s;
    }
}

/// <summary>
/// The control that hosts a tree of layout items: it lays them out (the root at the client size,
/// then every item whose layout was requested), paints them through a device context over the
/// paint surface, routes mouse events from the item under the pointer (or the one holding the
/// capture) and key commands from the focused item up to the root, and tracks the host-wide
/// slots: the active (hot), hovered, pressed and marked (focused) items.
/// </summary>
public class DirectRenderHost : Control
{
    internal LayoutItem activeItem, hoveredItem, pressedItem, focusedItem;
    /// <summary>The device was lost; its resources are made again before use.</summary>
    internal bool isDeviceLost;
    /// <summary>The styles of this host's items.</summary>
    internal readonly StyleRegistry ItemStyles = new StyleRegistry();

    private bool layoutNeeded = true, rootDirty = true, inLayout;
    private LayoutItem capture, pressed;
    private CursorMode mouseFlags;

    internal DirectRenderHost()
    {
        SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
            | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
        D2DFactory = new Factory();
        DWriteFactory = new C1.Util.DX.DirectWrite.Factory1();
        ImagingFactory = new C1.Util.DX.WIC.ImagingFactory();
        GraphicsDevice = new Device();
        SolidBrush = new SolidColorBrush(new ColorF(Color.Black));
        RootPanel = new PanelState(this);
    }

    internal Factory D2DFactory { get; }
    internal C1.Util.DX.DirectWrite.Factory1 DWriteFactory { get; }
    internal C1.Util.DX.WIC.ImagingFactory ImagingFactory { get; }
    internal Device GraphicsDevice { get; }
    /// <summary>Where custom effects are registered: the factory.</summary>
    internal Factory Resources => D2DFactory;
    internal bool IsGpuRequired => false;
    /// <summary>Effects are drawn by the host's own code, which supports them all.</summary>
    internal bool IsSupported => true;
    /// <summary>The context items draw with during a paint.</summary>
    internal DeviceContext DeviceContext { get; private set; }
    /// <summary>A second context, for drawing into bitmaps outside the paint.</summary>
    internal DeviceContext RenderTarget { get; private set; }
    internal RectF RenderTargetBounds => new RectF(ClientSize.Width, ClientSize.Height);
    internal SolidColorBrush SolidBrush { get; }
    internal bool ContentVisible => Visible;
    internal PanelState RootPanel { get; }
    /// <summary>The item that has the keys.</summary>
    internal LayoutItem FocusedChild => focusedItem;
    /// <summary>The item that gets the mouse: the one holding the capture, else the hot one.</summary>
    internal LayoutItem MouseTrapper => capture ?? activeItem;
    internal CursorMode MouseFlags => mouseFlags;

    internal void InvalidateContent() => Invalidate();

    /// <summary>Lays the items out again before the next paint (from the root when full).</summary>
    internal void UpdateContentLayout(bool full)
    {
        layoutNeeded = true;
        rootDirty |= full;
        Invalidate();
    }

    /// <summary>The item's bounds in the control (clipped by its ancestors when asked).</summary>
    internal bool TryGetItemBounds(LayoutItem item, bool clip, out RectF bounds)
    {
        var root = RootPanel;
        if (item == root)
        {
            bounds = root.Bounds;
            return true;
        }
        if (!root.TryGetBounds(item, clip, out bounds))
            return false;
        bounds.Offset(root.RectLeft, root.RectTop);
        return true;
    }

    /// <summary>A bitmap embedded in the control's assembly, named after its namespace.</summary>
    internal C1.Util.DX.Direct2D.Bitmap LoadBitmap(string name, Guid format)
    {
        using (var s = GetType().Assembly.GetManifestResourceStream(GetType(), name))
            return new C1.Util.DX.Direct2D.Bitmap(new System.Drawing.Bitmap(s));
    }

    protected virtual void CreateDeviceResources()
    {
        DeviceContext = new DeviceContext();
        RenderTarget = new DeviceContext();
        isDeviceLost = false;
    }

    protected virtual void DiscardDeviceResources()
    {
        DeviceContext?.Dispose();
        RenderTarget?.Dispose();
        DeviceContext = null;
        RenderTarget = null;
    }

    /// <summary>Called after each layout step; another step follows while layout is requested.</summary>
    internal virtual void LayoutPages(int step) { }

    protected override void OnHandleCreated(EventArgs e)
    {
        if (DeviceContext == null)
            CreateDeviceResources();
        base.OnHandleCreated(e);
    }

    protected override void OnEnabledChanged(EventArgs e)
    {
        RootPanel.IsOpen = Enabled;
        base.OnEnabledChanged(e);
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
        RootPanel.IsParticipating = Visible;
        base.OnVisibleChanged(e);
    }

    protected override void OnSizeChanged(EventArgs e)
    {
        UpdateContentLayout(true);
        base.OnSizeChanged(e);
    }

    internal void EnsureLayout()
    {
        if (inLayout)
            return;
        inLayout = true;
        try
        {
            for (int step = 0; step < 8 && layoutNeeded; step++)
            {
                layoutNeeded = false;
                var root = RootPanel;
                float w = ClientSize.Width, h = ClientSize.Height;
                if (w <= 0f || h <= 0f)
                    return;
                if (rootDirty || root.RectWidth != w || root.RectHeight != h)
                {
                    rootDirty = false;
                    root.SetFlags(LayoutItem.MeasureDirtyFlag);
                    root.ScaleSize(ref w, ref h, ScreenMetrics.ScaleFactor);
                    root.Bounds = new RectF(ClientSize.Width, ClientSize.Height);
                }
                Relayout(root);
                LayoutPages(step);
            }
        }
        finally
        {
            inLayout = false;
        }
    }

    /// <summary>Items whose layout was requested are laid out again in their bounds, parents first.</summary>
    private static void Relayout(LayoutItem item)
    {
        if (item.IsHidden || !item.IsConnected)
            return;
        item.Rescale(item.Scale);
        foreach (var child in LayoutTree.Children(item))
            Relayout(child);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        EnsureLayout();
        if (DeviceContext == null)
            CreateDeviceResources();
        var dc = DeviceContext;
        dc.Attach(e.Graphics, false);
        dc.BeginDraw();
        var dirty = new RectF(e.ClipRectangle.X, e.ClipRectangle.Y, e.ClipRectangle.Width, e.ClipRectangle.Height);
        SolidBrush.SetColor(new ColorF(BackColor));
        dc.FillRectangle(dirty, SolidBrush);
        Draw(RootPanel, 0f, 0f, dirty);
        dc.EndDraw(true);
        dc.Attach(null, false);
        base.OnPaint(e);
    }

    /// <summary>Background, content, children (in the item), overlay; x, y: the parent's origin.</summary>
    private static void Draw(LayoutItem item, float x, float y, RectF dirty)
    {
        if (item.IsHidden || !item.IsConnected)
            return;
        var b = item.Bounds;
        b.Offset(x, y);
        var clip = dirty;
        clip.IntersectFast(ref b);
        if (!clip.HasSpace && !item.IsOverlay)
            return;
        item.DrawBackground(x, y, clip);
        item.DrawContent(x, y, clip);
        foreach (var child in LayoutTree.Children(item))
            Draw(child, b.Left, b.Top, clip);
        item.DrawOverlay(x, y, clip);
    }

    /// <summary>The topmost hit-testable item at the point (x, y in the parent's space).</summary>
    private static LayoutItem HitAt(LayoutItem item, float x, float y)
    {
        if (item.IsHidden || !item.IsConnected || !item.Bounds.Contains(x, y))
            return item.IsOverlay ? item.HitTest(x, y) : null;
        var children = new List<LayoutItem>(LayoutTree.Children(item));
        for (int i = children.Count - 1; i >= 0; i--)
        {
            var hit = HitAt(children[i], x - item.RectLeft, y - item.RectTop);
            if (hit != null)
                return hit;
        }
        return item.HitTest(x, y);
    }

    private LayoutItem HitAt(Point p)
    {
        EnsureLayout();
        return HitAt(RootPanel, p.X, p.Y);
    }

    private static int Modifiers => ((Control.ModifierKeys & Keys.Control) != 0 ? 1 : 0)
        | ((Control.ModifierKeys & Keys.Shift) != 0 ? 2 : 0) | ((Control.ModifierKeys & Keys.Alt) != 0 ? 4 : 0);

    /// <summary>Sends the event to the item (and so up its parents); false when it takes no input.</summary>
    private MouseArgs Dispatch(MouseActions action, LayoutItem target, MouseEventArgs e)
    {
        if (target == null)
            return null;
        float ox = 0f, oy = 0f;
        for (var i = target; i != null; i = i.Parent)
        {
            if (i is FillerItem f && !f.AcceptsMouseInput)
                return null;
            ox += i.RectLeft;
            oy += i.RectTop;
        }
        bool left = (e.Button & MouseButtons.Left) != 0, right = (e.Button & MouseButtons.Right) != 0;
        var args = new MouseArgs(action, e.X, e.Y, e.X - ox, e.Y - oy, left, right, Control.MouseButtons != MouseButtons.None, Modifiers) { HitTest = true };
        target.AccumulateOffset(args);
        return args;
    }

    private void UpdateCursor(MouseArgs args)
    {
        Cursor c = args != null && args.UseHandCursor ? Cursors.Hand : Cursor;
        if (base.Cursor != c)
            base.Cursor = c;
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        if (!Focused && CanFocus)
            Focus();
        var hit = HitAt(e.Location);
        pressed = hit;
        capture = hit != null && hit.IsDraggable ? hit : null;
        UpdateCursor(Dispatch(MouseActions.MouseDown, hit, e));
        if (e.Clicks == 2)
            Dispatch(MouseActions.DoubleClick, hit, e);
        InvalidateContent();
        base.OnMouseDown(e);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        var target = capture ?? HitAt(e.Location);
        if (capture == null)
        {
            if (target != null && target.IsHitTestable)
                target.IsActive = true;
            else if (activeItem != null)
                activeItem.IsActive = false;
        }
        UpdateCursor(Dispatch(MouseActions.MouseMove, target, e));
        base.OnMouseMove(e);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        var target = capture ?? HitAt(e.Location);
        capture = null;
        Dispatch(MouseActions.MouseUp, target, e);
        if (target != null && target == pressed)
            Dispatch(MouseActions.Click, target, e);
        pressed = null;
        UpdateCursor(null);
        InvalidateContent();
        base.OnMouseUp(e);
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        if (capture == null && activeItem != null)
            activeItem.IsActive = false;
        base.OnMouseLeave(e);
    }

    /// <summary>The wheel scrolls the viewport under the pointer; with Control it zooms.</summary>
    protected override void OnMouseWheel(MouseEventArgs e)
    {
        for (var i = HitAt(e.Location); i != null; i = i.Parent)
        {
            if (i is FillerItem f && f.AcceptsMouseInput)
            {
                if ((Control.ModifierKeys & Keys.Control) != 0)
                    f.ZoomIn(e.Delta > 0);
                else
                    f.ScrollTo(f.OffsetX, f.OffsetY - e.Delta / 120f * 3f * f.LineHeight);
                break;
            }
        }
        base.OnMouseWheel(e);
    }

    protected override bool IsInputKey(Keys keyData)
    {
        switch (keyData & Keys.KeyCode)
        {
            case Keys.Left: case Keys.Right: case Keys.Up: case Keys.Down:
            case Keys.PageUp: case Keys.PageDown: case Keys.Home: case Keys.End:
            case Keys.Enter: case Keys.Escape: case Keys.Space:
                return true;
        }
        return base.IsInputKey(keyData);
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
        if (Focused && ExecuteCommand((CommandIds)(int)keyData))
            return true;
        return base.ProcessCmdKey(ref msg, keyData);
    }

    /// <summary>
    /// Asks the focused item (and up) whether it takes the command, then has it run: true when
    /// some item took it.
    /// </summary>
    internal bool ExecuteCommand(CommandIds id)
    {
        EnsureLayout();
        var target = focusedItem ?? RootPanel;
        var query = new CommandArgs(id);
        target.RouteMouseDown(query);
        if (!query.Handled)
            return false;
        target.RouteMouseUp(new CommandArgs(id));
        InvalidateContent();
        return true;
    }
}
