using System;
using System.Drawing;
using C1.Util.DX;
using C1.Win.Document;
using C1.Win.FlexViewer;
using C1.Win.Touch;

/// <summary>
/// Overlay tool over the page layout. It routes commands and mouse input for selection, link
/// clicks, drag-panning and history, and places the two touch selection handles.
/// </summary>
internal class TextSelectionTool : GridLayoutEngine
{
    private string eq =  string.Empty;
    /// <summary>
    /// Half the width of a handle and half its height before screen scaling; each handle is 2*el
    /// wide and 2*el tall.
    /// </summary>
    private const float el = 12.5f;

    private C1FlexViewerPane ec;
    private float em;
    private float en;
    private int ei;
    private int ej;
    private FillerItem eo;
    private float ep;

    /// <summary>
    /// Offsets in page units from a handle point back into the line of text, set in UpdateGrips and
    /// subtracted in ExtendSelection.
    /// </summary>
    private double er;
    private double es;

    private TouchGrip et;
    private TouchGrip eu;
    private C1DocumentTextPosition ev;
    private C1DocumentTextPosition ew;

    private OutlineItem ex;
    private OutlineItem ey;
    private bool ez;
    private bool fa;
    private bool fb;

    internal TextSelectionTool(C1FlexViewerPane a)
    {
        this.ec = a;

        et = new TouchGrip(false);
        eu = new TouchGrip(true);

        et.SetParent(this);
        eu.SetParent(this);
    }

    public override void Dispose()
    {
        base.Dispose();

        this.ResetSelectionState();

        // Both handles are created and released together, so the null check on et also covers eu.
        // Setting the fields to null first makes a second call do nothing.
        var take = et;
        if (take != null)
        {
            et = null;
            take.SetParent(null);
            take.Dispose();

            take = eu;
            eu = null;
            take.SetParent(null);
            take.Dispose();
        }
    }

    /// <summary>
    /// Turns off the touch-handle display. ex and ey are read only while ez is true.
    /// </summary>
    internal void ResetSelectionState()
    {
        ez = false;
        ex = null;
        ey = null;
    }

    internal bool IsDraggingStart
    {
        get { return fa; }
        set { fa = value; }
    }

    internal bool IsDraggingEnd
    {
        get { return fb; }
        set { fb = value; }
    }

    internal override bool AcceptsActivation
    {
        get { return true; }
    }

    internal override bool IsHitTestable
    {
        get { return true; }
    }

    internal override bool IsDraggable
    {
        get { return true; }
    }

    /// <summary>
    /// Priority of the tool among input handlers. Select mode ranks highest, a pan in progress
    /// next, and plain state is above hovering over a link.
    /// </summary>
    internal override int Level
    {
        get
        {
            if (this.ec.SelectMouseMode)
            {
                return 4;
            }
            if (this.ec.IsHyperlinkHovered)
            {
                return 1;
            }
            if (eo != null)
            {
                return 3;
            }
            return 2;
        }
    }

    internal override bool IsOverlay
    {
        // Acts as an overlay only while at least one handle's page is being rendered.
        get { return ez && (ex.Renderer != null || ey.Renderer != null); }
    }

    internal override bool HasCustomFlow
    {
        get { return true; }
    }

    internal override string Path
    {
        get { return eq; }
    }

    /// <summary>
    /// Mouse-down answers whether each command is available. The action itself runs on mouse-up.
    /// </summary>
    internal override void RouteMouseDown(CommandArgs a)
    {
        switch (a.CommandId)
        {
            case CommandIds.ShowHideOutlines:
            case CommandIds.CloseOutlines:
                a.Handled = this.ec.OutlinePanelVisible;
                break;

            case CommandIds.SelectAll | CommandIds.NeedsPagesState:
                if (this.ec.HasPages && this.ec.SelectMouseMode)
                {
                    var doc = this.ec.DocumentSource;
                    if (!doc.Paginated || doc.Features.SupportsTextSelectionInPaginatedMode)
                    {
                        a.Handled = true;
                    }
                }
                break;

            case CommandIds.Copy:
                a.Handled = this.ec.HasSelection;
                break;

            case CommandIds.ToggleOutlines | CommandIds.NeedsPagesState:
                if (this.ec.CanShowOutlines)
                {
                    a.Handled = true;
                }
                break;

            case CommandIds.ToggleThumbnails | CommandIds.NeedsPagesState:
                if (this.ec.CanShowThumbnails)
                {
                    a.Handled = true;
                }
                break;

            case CommandIds.ContextMenu:
            case CommandIds.NavigateBack:
            case CommandIds.NavigateForward:
            // Alt with arrow keys runs back/forward history; in the right-to-left State the
            // direction is reversed on mouse-up.
            case CommandIds.ArrowKey | CommandIds.KeyboardEvent | CommandIds.AltModifier | CommandIds.ModifierMask:
            case CommandIds.ArrowKey | CommandIds.RightKey | CommandIds.KeyboardEvent | CommandIds.AltModifier | CommandIds.ModifierMask:
                a.Handled = true;
                break;

            default:
                break;
        }
        base.RouteMouseDown(a);
    }

    internal override void RouteMouseUp(CommandArgs a)
    {
        switch (a.CommandId)
        {
            case CommandIds.ShowHideOutlines:
                if (this.ec.OutlinePanelVisible)
                {
                    this.ec.OutlineContentView.TryActivate();
                    a.Handled = true;
                }
                break;

            case CommandIds.CloseOutlines:
                if (this.ec.OutlinePanelVisible)
                {
                    this.ec.ShowOutlines = false;
                    a.Handled = true;
                }
                break;

            case CommandIds.SelectAll | CommandIds.NeedsPagesState:
                if (this.ec.SelectMouseMode)
                {
                    this.ec.SelectAll();
                    a.Handled = true;
                }
                break;

            case CommandIds.Copy:
                this.ec.CopySelectionToClipboard();
                a.Handled = true;
                break;

            case CommandIds.ToggleOutlines | CommandIds.NeedsPagesState:
                if (this.ec.CanShowOutlines)
                {
                    if (this.ec.HasOutlines)
                    {
                        // Reports the command as handled whenever outlines can be shown, even if
                        // there are none to toggle.
                        this.ec.ShowOutlines = !this.ec.ShowOutlines;
                    }
                    a.Handled = true;
                }
                break;

            case CommandIds.ToggleThumbnails | CommandIds.NeedsPagesState:
                if (this.ec.CanShowThumbnails)
                {
                    if (this.ec.HasPages && this.ec.Paginated)
                    {
                        this.ec.ShowThumbnails = !this.ec.ShowThumbnails;
                    }
                    a.Handled = true;
                }
                break;

            case CommandIds.ContextMenu:
            case CommandIds.ApplicationKey | CommandIds.KeyDownEvent:
                this.ec.OnContextMenuPopup(true, 0, 0);
                a.Handled = true;
                break;

            case CommandIds.NavigateBack:
                this.GoBack(a);
                break;

            case CommandIds.ArrowKey | CommandIds.KeyboardEvent | CommandIds.AltModifier | CommandIds.ModifierMask:
                if (!this.State)
                {
                    this.GoBack(a);
                }
                else
                {
                    this.GoForward(a);
                }
                break;

            case CommandIds.NavigateForward:
                this.GoForward(a);
                break;

            case CommandIds.ArrowKey | CommandIds.RightKey | CommandIds.KeyboardEvent | CommandIds.AltModifier | CommandIds.ModifierMask:
                if (!this.State)
                {
                    this.GoForward(a);
                }
                else
                {
                    this.GoBack(a);
                }
                break;

            default:
                break;
        }
        base.RouteMouseUp(a);
    }

    private void GoBack(CommandArgs a)
    {
        if (this.ec.HasBackwardHistory)
        {
            this.ec.NavigateBackward();
        }
        // Back and forward always count as handled, even with empty history, so the key is not
        // passed on.
        a.Handled = true;
    }

    private void GoForward(CommandArgs a)
    {
        if (this.ec.HasForwardHistory)
        {
            this.ec.NavigateForward();
        }
        a.Handled = true;
    }

    internal override void SetHost(DirectRenderHost a)
    {
        if (et != null)
        {
            et.SetHost(a);
            eu.SetHost(a);
        }
        base.SetHost(a);
    }

    /// <summary>
    /// When the handles are shown, they are tested before the pages under them, because a touch on
    /// a handle would otherwise also hit the page.
    /// </summary>
    internal override LayoutItem HitTest(float a, float b)
    {
        if (this.IsConnected && !this.IsHidden)
        {
            // GC #80518: Handle touch order issue. Touches for the grip and pages are the same.
            // For page grip, the one further away should be targeted
            if (ez)
            {
                if (ex.Renderer != null)
                {
                    if (et.Bounds.Contains(a, b))
                    {
                        return et;
                    }
                }
                if (ey.Renderer != null)
                {
                    if (eu.Bounds.Contains(a, b))
                    {
                        return eu;
                    }
                }
            }

            return base.HitTest(a, b);
        }
        return null; 
    }

    /// <summary>
    /// Walks the hosts from last to first, so the topmost page wins. It assumes every item is an
    /// OutlineHost holding a PageRenderer.
    /// </summary>
    internal PageRenderer HitTestPage(float x, float y)
    {
        var c = ((LayoutContainer)this).Items.ItemList;
        for (int j = c.Count - 1; j >= 0; j--)
        {
            var pb = (OutlineHost)c[j];
            var p = (PageRenderer)pb.Content;
            if (p.IsConnected && !p.IsHidden)
            {
                float num = x - pb.RectLeft;
                float num2 = y - pb.RectTop;
                if (p.Bounds.Contains(num, num2))
                {
                    return p;
                }
            }
        }
        return null;
    }

    internal override void AccumulateOffset(MouseArgs a)
    {
        var ec = this.ec;
        PageRenderer x = this.HitTestPage(a.LayoutX, a.LayoutY);
        switch (a.EventType)
        {
            case MouseActions.Move:
                if (!a.IsButtonDown)
                {
                    this.UpdateHover(ec, x, a);
                }
                else if (a.IsLeftButton)
                {
                    if (ec.SelectMouseMode)
                    {
                        // GC #96706
                        RectF bounds;
                        if (ec.TryGetItemBounds(this, true, out bounds))
                        {
                            // When a drag selection leaves the visible area, the view scrolls 10
                            // units per move event toward the pointer, with the horizontal
                            // direction flipped in State.
                            float ch = 0, cv = 0;
                            bool scrollOuts = false;

                            if (a.X < bounds.Left)
                            {
                                ch = -10.0f;
                                scrollOuts = true;
                            }
                            else if (a.X > bounds.Right)
                            {
                                ch = 10.0f;
                                scrollOuts = true;
                            }

                            if (a.Y < bounds.Top)
                            {
                                cv = -10.0f;
                                scrollOuts = true;
                            }
                            else if (a.Y > bounds.Bottom)
                            {
                                cv = 10.0f;
                                scrollOuts = true;
                            }
                            if (scrollOuts)
                            {
                                if (this.State)
                                {
                                    ch = -ch;
                                }

                                var s = ec.MenuExtPageView;
                                s.ScrollTo(s.OffsetX + ch, s.OffsetY + cv);
                            }
                        }

                        var pos = HitTestResult.Create(this, x, a);
                        if (pos != null)
                        {
                            ec.UpdateDragSelection(pos);
                        }
                        a.Handled = true;
                    }
                    else if (ec.IsHyperlinkHovered)
                    {
                        var pos = ec.DragStartPosition;
                        // If the mouse moves outside the double-click box while a button is held
                        // over a link, the hover is cleared, so the click is no longer taken as
                        // that link.
                        if (Math.Abs(a.X - pos.offsetX) > DoubleClickMetrics.DoubleClickHalfWidth ||
                            Math.Abs(a.Y - pos.offsetY) > DoubleClickMetrics.DoubleClickHalfHeight)
                        {
                            ec.ClearHoverState();
                        }
                    }
                    else if (eo != null)
                    {
                        if (!this.State)
                        {
                            // Panning scrolls by the pointer's distance from the press point,
                            // starting from the offsets saved at press time. For example, a press
                            // at x 100, offset 50, then a move to x 80 gives offset 70.
                            eo.ScrollTo(em + this.ei - a.X, en + ej - a.Y);
                        }
                        else
                        {
                            eo.ScrollTo(em + a.X - this.ei, en + ej - a.Y);
                        }
                        a.Handled = true;
                    }
                }
                break;

            case MouseActions.Down:
                this.TryActivate();
                if (a.IsLeftButton)
                {
                    if (ec.SelectMouseMode && !a.IsTouch)
                    {
                        var pos = HitTestResult.Create(this, x, a);
                        if (pos == null)
                        {
                            ec.ClearSelection();
                        }
                        else if (a.ModifierKeys == 2) // shift
                        {
                            ec.SelectWordAt(pos);
                        }
                        else
                        {
                            ec.ClearSelection();
                            ec.DragStartPosition = pos;
                        }

                        a.Handled = true;
                    }
                    else
                    {
                        if (a.IsTouch && TouchProcessor.IsWindows8)
                        {
                            this.UpdateHover(ec, x, a);
                        }

                        if (ec.IsHyperlinkHovered)
                        {
                            var pos = HitTestResult.Create(this, x, a);
                            if (pos != null)
                            {
                                ec.DragStartPosition = pos;
                            }
                            a.Handled = true;
                        }
                        else if (!a.IsTouch && a.AllowsPanning)
                        {
                            eo = ec.MenuExtPageView;
                            ei = a.X;
                            ej = a.Y;
                            em = eo.OffsetX;
                            en = eo.OffsetY;
                            a.Handled = true;
                        }
                    }
                }
                break;

            case MouseActions.Up:
                if (a.IsLeftButton)
                {
                    if (ec.SelectMouseMode && !a.IsTouch)
                    {
                        ec.ClearDragStart();
                        a.Handled = true;
                    }
                    else if (eo != null)
                    {
                        eo = null;
                        a.Handled = true;
                    }
                }
                break;

            case MouseActions.DoubleClick:
                if (a.IsTouch && !TouchProcessor.IsWindows8)
                {
                    this.UpdateHover(ec, x, a);
                }
                if (!ec.IsHyperlinkHovered)
                {
                    if (a.IsMouse || a.IsTouch && ec.HasSelection)
                    {
                        if (ec.SelectWordAtAnchor())
                        {
                            // Records the zoom at which a word was selected, so that a touch
                            // right-click at a different zoom is not taken as a context-menu
                            // request.
                            ep = this.Scale;
                            a.Consumed = true;
                        }
                    }
                }
                a.Handled = true;
                break;

            case MouseActions.Click:
                if (a.IsRightButton)
                {
                    if (!a.IsTouch || ep == this.Scale)
                    {
                        var pt = new Point(a.X, a.Y);
                        pt = ec.PointToScreen(pt);
                        ec.OnContextMenuPopup(
                            false,
                            pt.X,
                            pt.Y);
                    }
                    a.Handled = true;
                }
                else if (a.IsLeftButton)
                {
                    if (ec.IsHyperlinkHovered)
                    {
                        var p = HitTestResult.Create(this, x, a);
                        if (p != null)
                        {
                            // A link is followed only when the press and release fall in the same
                            // hit area, and the HyperlinkClicked handler can cancel it.
                            if (ec.DragStartPosition != null && p.hitInfo.IsSameArea(ec.DragStartPosition.hitInfo))
                            {
                                var link = p.hitInfo.Hyperlink;
                                if (!ReferenceEquals(link, null))
                                {
                                    var hdea = new HyperlinkClickedEventArgs(link);
                                    ec.OnHyperlinkClicked(hdea);

                                    if (!hdea.Cancel)
                                    {
                                        ec.NavigateLink(link.LinkTarget);
                                    }
                                }
                            }

                            // The page is tested again because navigation may have changed what is
                            // under the pointer.
                            x = this.HitTestPage(a.LayoutX, a.LayoutY);
                            p = HitTestResult.Create(this, x, a);
                            if (p != null)
                            {
                                ec.UpdateHoverState(p.hitInfo);
                            }
                            else
                            {
                                ec.ClearHoverState();
                            }

                            a.Handled = true;
                        }
                    }
                    else if (a.IsTouch)
                    {
                        if (ec.HasSelection)
                        {
                            ec.ClearSelection();
                        }
                        else if (ec.HasPages)
                        {
                            var pos = HitTestResult.Create(this, x, a);
                            if (pos != null)
                            {
                                ec.SelectWordAt(pos);

                                if (ec.SelectionRange != null)
                                {
                                    // After a touch selects text, both handles start on the tapped
                                    // page; ez turns on their display.
                                    this.ex = x.Host;
                                    this.ey = x.Host;
                                    this.ez = true;
                                }
                            }
                        }
                        a.Handled = true;
                    }
                }
                break;

            default:
                break;
        }

        base.AccumulateOffset(a);
    }

    internal override void DrawBackground(float a, float b, RectF c)
    {
        if (ez)
        {
            // UpdateGrips can clear ez when the selection has gone, so the flag is checked again.
            this.UpdateGrips();
            if (!ez)
            {
                return;
            }

            if (this.ex.Renderer != null)
            {
                this.et.DrawOverlay(a, b, c);
            }

            if (this.ey.Renderer != null)
            {
                this.eu.DrawOverlay(a, b, c);
            }
        }
    }

    internal void SetToolTip(string a)
    {
        this.eq = a;
    }

    // GC #95119
    internal void ExtendSelection(bool a, float b, float c)
    {
        b -= this.RectLeft;
        c -= this.RectTop;

        RectF @do;
        var q = HitTestPage(b, c);
        if (q != null && TryGetBounds(q, false, out @do))
        {
            var el = q.Host;
            // Converts to unscaled page units, then steps back by er/es so the test lands inside
            // the glyph, not below it.
            b = (b - @do.Left) / Scale - (float)er;
            c = (c - @do.Top) / Scale - (float)es;
            var pos = el.HitTest(b, c).TextPosition;
            if (pos != null)
            {
                var ec = (C1FlexViewerPane)base.Host;
                var range = ec.DocumentSource.GetDocumentRange(a ? ev : pos, a ? pos : ew, ec.DxGraphics);
                if (range != null)
                {
                    if (!a)
                    {
                        ex = el;
                        ev = pos;
                    }
                    else
                    {
                        ey = el;
                        ew = pos;
                    }
                    // The stored page and position change only when the document returns a range
                    // for the new end points.
                    ec.SelectionRange = range;
                }
            }
        }
    }

    private void UpdateGrips()
    {
        var ec = (C1FlexViewerPane)base.Host;
        var range = ec.SelectionRange;
        C1DocumentTextPosition posS = null, posE = null;
        if (range != null)
        {
            range.GetPositions(out posS, out posE);
        }
        if (posS == null || posE == null)
        {
            this.ResetSelectionState();
            return;
        }

        // If the handles have crossed, the start and end roles are swapped, along with their
        // pages, positions, dragging flags and handle objects, so each handle follows its end of
        // the text.
        if (ReferenceEquals(ev, posE) || ReferenceEquals(ew, posS))
        {
            var tmp = ey;
            ey = ex;
            ex = tmp;

            var tmp2 = ew;
            ew = ev;
            ev = tmp2;

            var tmp3 = fa;
            fa = fb;
            fb = tmp3;

            var tmp4 = et;
            et = eu;
            eu =tmp4;
            et.IsEndGrip = false;
            eu.IsEndGrip = true;
        }

        var coord = posS.PageCoords;
        double maxX1 = coord.Max.X, maxY1 = coord.Max.Y;
        // er/es is one third of the glyph box size, averaged over the first and last glyphs, and
        // converted to DIPs below.
        this.er = (maxX1 - coord.Min.X) / 3;
        this.es = (maxY1 - coord.Min.Y) / 3;

        coord = posE.PageCoords;
        double maxX2 = coord.Max.X, maxY2 = coord.Max.Y;
        this.er += (maxX2 - coord.Min.X) / 3;
        this.es += (maxY2 - coord.Min.Y) / 3;
        this.er /= 2;
        this.es /= 2;

        // normal coord
        var unit = this.ex.Source.Document.MeasurementUnits;
        if (unit != UnitTypeEnum.Dip)
        {
            this.er =
                C1.Win.Document.Unit.Convert(this.er,
                    unit,
                    UnitTypeEnum.Dip);
            this.es =
                C1.Win.Document.Unit.Convert(this.es,
                    unit,
                    UnitTypeEnum.Dip);
            maxX1 =
                C1.Win.Document.Unit.Convert(maxX1,
                    unit,
                    UnitTypeEnum.Dip);
            maxY1 =
                C1.Win.Document.Unit.Convert(maxY1,
                    unit,
                    UnitTypeEnum.Dip);
            maxX2 =
                C1.Win.Document.Unit.Convert(maxX2,
                    unit,
                    UnitTypeEnum.Dip);
            maxY2 =
                C1.Win.Document.Unit.Convert(maxY2,
                    unit,
                    UnitTypeEnum.Dip);
        }

        // convert to pane coord.
        var sca = this.Scale;
        var grip = TextSelectionTool.el * ScreenMetrics.ScaleFactor;
        RectF rect;
        // A handle being dragged keeps the position set by the drag; only the other handle is
        // placed from the selection.
        if (!this.fa &&
            this.ex.Renderer != null &&
            this.TryGetBounds(this.ex.Renderer, false, out rect))
        {
            rect.Offset(this.RectLeft, this.RectTop);
            switch (ec.ViewRotation)
            {
                case FlexViewerRotateView.Rotation90Clockwise:
                    // Rotates the glyph's bottom-right corner to match PageRenderer. For 90°
                    // clockwise, the new x is the page height minus y, and the new y is the old x.
                    var t3 = this.ex.PageHeight - maxY1;
                    maxY1 = maxX1;
                    maxX1 = t3;
                    break;

                case FlexViewerRotateView.Rotation90CounterClockwise:
                    var t4 = this.ex.PageWidth - maxX1;
                    maxX1 = maxY1;
                    maxY1 = t4;
                    break;

                case FlexViewerRotateView.Rotation180:
                    maxX1 = this.ex.PageWidth - maxX1;
                    maxY1 = this.ex.PageHeight - maxY1;
                    break;

            }
            maxX1 = maxX1 * sca + rect.Left;
            maxY1 = maxY1 * sca + rect.Top;
            // The handle hangs below the glyph corner and is centred on it horizontally.
            this.et.Bounds = new RectF()
            {
                Left = (float)maxX1 - grip,
                Top = (float)maxY1,
                Right = (float)maxX1 + grip,
                Bottom = (float)maxY1 + grip + grip
            };

            this.ev = posS;
        }
        if (!this.fb &&
            this.ey.Renderer != null &&
            this.TryGetBounds(this.ey.Renderer, false, out rect))
        {
            rect.Offset(this.RectLeft, this.RectTop);
            switch (ec.ViewRotation)
            {
                case FlexViewerRotateView.Rotation90Clockwise:
                    var t2 = this.ey.PageHeight - maxY2;
                    maxY2 = maxX2;
                    maxX2 = t2;
                    break;

                case FlexViewerRotateView.Rotation90CounterClockwise:
                    var t4 = this.ey.PageWidth - maxX2;
                    maxX2 = maxY2;
                    maxY2 = t4;
                    break;

                case FlexViewerRotateView.Rotation180:
                    maxX2 = this.ey.PageWidth - maxX2;
                    maxY2 = this.ey.PageHeight - maxY2;
                    break;
            }
            maxX2 = maxX2 * sca + rect.Left;
            maxY2 = maxY2 * sca + rect.Top;
            this.eu.Bounds = new RectF()
            {
                Left = (float)maxX2 - grip,
                Top = (float)maxY2,
                Right = (float)maxX2 + grip,
                Bottom = (float)maxY2 + grip + grip
            };
            this.ew = posE;
        }
    }

    private void UpdateHover(C1FlexViewerPane a, PageRenderer b, MouseArgs c)
    {
        if (a.DocumentSource != null && !a.DocumentSource.IsBusy)
        {
            var pos = HitTestResult.Create(this, b, c);
            // Hover is cleared while an operation is pending or there are no pages, even if a hit
            // was found.
            if (pos == null || a.IsOperationPending || !a.HasPages)
            {
                a.ClearHoverState();
            }
            else
            {
                this.SetToolTip(pos.hitInfo.ToolTip);
                a.UpdateHoverState(pos.hitInfo);
            }
        }
    }
}
