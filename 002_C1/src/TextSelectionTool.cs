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
    private string toolTip =  string.Empty;
    /// <summary>
    /// Half the width of a handle and half its height before screen scaling; each handle is
    /// 2*GripHalfSize wide and 2*GripHalfSize tall.
    /// </summary>
    private const float GripHalfSize = 12.5f;

    private C1FlexViewerPane pane;
    private float panStartOffsetX;
    private float panStartOffsetY;
    private int panStartX;
    private int panStartY;
    private FillerItem panView;
    private float wordSelectScale;

    /// <summary>
    /// Offsets in page units from a handle point back into the line of text, set in UpdateGrips and
    /// subtracted in ExtendSelection.
    /// </summary>
    private double glyphOffsetX;
    private double glyphOffsetY;

    private TouchGrip startGrip;
    private TouchGrip endGrip;
    private C1DocumentTextPosition selectionStart;
    private C1DocumentTextPosition selectionEnd;

    private OutlineItem startPageItem;
    private OutlineItem endPageItem;
    private bool gripsVisible;
    private bool isDraggingStart;
    private bool isDraggingEnd;

    internal TextSelectionTool(C1FlexViewerPane a)
    {
        this.pane = a;

        startGrip = new TouchGrip(false);
        endGrip = new TouchGrip(true);

        startGrip.SetParent(this);
        endGrip.SetParent(this);
    }

    public override void Dispose()
    {
        base.Dispose();

        this.ResetSelectionState();

        // Both handles are created and released together, so the null check on startGrip also
        // covers endGrip.
        // Setting the fields to null first makes a second call do nothing.
        var take = startGrip;
        if (take != null)
        {
            startGrip = null;
            take.SetParent(null);
            take.Dispose();

            take = endGrip;
            endGrip = null;
            take.SetParent(null);
            take.Dispose();
        }
    }

    /// <summary>
    /// Turns off the touch-handle display. startPageItem and endPageItem are read only while
    /// gripsVisible is true.
    /// </summary>
    internal void ResetSelectionState()
    {
        gripsVisible = false;
        startPageItem = null;
        endPageItem = null;
    }

    internal bool IsDraggingStart
    {
        get { return isDraggingStart; }
        set { isDraggingStart = value; }
    }

    internal bool IsDraggingEnd
    {
        get { return isDraggingEnd; }
        set { isDraggingEnd = value; }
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
            if (this.pane.SelectMouseMode)
            {
                return 4;
            }
            if (this.pane.IsHyperlinkHovered)
            {
                return 1;
            }
            if (panView != null)
            {
                return 3;
            }
            return 2;
        }
    }

    internal override bool IsOverlay
    {
        // Acts as an overlay only while at least one handle's page is being rendered.
        get { return gripsVisible && (startPageItem.Renderer != null || endPageItem.Renderer != null); }
    }

    internal override bool HasCustomFlow
    {
        get { return true; }
    }

    internal override string Path
    {
        get { return toolTip; }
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
                a.Handled = this.pane.OutlinePanelVisible;
                break;

            case CommandIds.SelectAll | CommandIds.NeedsPagesState:
                if (this.pane.HasPages && this.pane.SelectMouseMode)
                {
                    var doc = this.pane.DocumentSource;
                    if (!doc.Paginated || doc.Features.SupportsTextSelectionInPaginatedMode)
                    {
                        a.Handled = true;
                    }
                }
                break;

            case CommandIds.Copy:
                a.Handled = this.pane.HasSelection;
                break;

            case CommandIds.ToggleOutlines | CommandIds.NeedsPagesState:
                if (this.pane.CanShowOutlines)
                {
                    a.Handled = true;
                }
                break;

            case CommandIds.ToggleThumbnails | CommandIds.NeedsPagesState:
                if (this.pane.CanShowThumbnails)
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
                if (this.pane.OutlinePanelVisible)
                {
                    this.pane.OutlineContentView.TryActivate();
                    a.Handled = true;
                }
                break;

            case CommandIds.CloseOutlines:
                if (this.pane.OutlinePanelVisible)
                {
                    this.pane.ShowOutlines = false;
                    a.Handled = true;
                }
                break;

            case CommandIds.SelectAll | CommandIds.NeedsPagesState:
                if (this.pane.SelectMouseMode)
                {
                    this.pane.SelectAll();
                    a.Handled = true;
                }
                break;

            case CommandIds.Copy:
                this.pane.CopySelectionToClipboard();
                a.Handled = true;
                break;

            case CommandIds.ToggleOutlines | CommandIds.NeedsPagesState:
                if (this.pane.CanShowOutlines)
                {
                    if (this.pane.HasOutlines)
                    {
                        // Reports the command as handled whenever outlines can be shown, even if
                        // there are none to toggle.
                        this.pane.ShowOutlines = !this.pane.ShowOutlines;
                    }
                    a.Handled = true;
                }
                break;

            case CommandIds.ToggleThumbnails | CommandIds.NeedsPagesState:
                if (this.pane.CanShowThumbnails)
                {
                    if (this.pane.HasPages && this.pane.Paginated)
                    {
                        this.pane.ShowThumbnails = !this.pane.ShowThumbnails;
                    }
                    a.Handled = true;
                }
                break;

            case CommandIds.ContextMenu:
            case CommandIds.ApplicationKey | CommandIds.KeyDownEvent:
                this.pane.OnContextMenuPopup(true, 0, 0);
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
        if (this.pane.HasBackwardHistory)
        {
            this.pane.NavigateBackward();
        }
        // Back and forward always count as handled, even with empty history, so the key is not
        // passed on.
        a.Handled = true;
    }

    private void GoForward(CommandArgs a)
    {
        if (this.pane.HasForwardHistory)
        {
            this.pane.NavigateForward();
        }
        a.Handled = true;
    }

    internal override void SetHost(DirectRenderHost a)
    {
        if (startGrip != null)
        {
            startGrip.SetHost(a);
            endGrip.SetHost(a);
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
            // Handle touch order. Touches for the grip and pages are the same.
            // For page grip, the one further away should be targeted
            if (gripsVisible)
            {
                if (startPageItem.Renderer != null)
                {
                    if (startGrip.Bounds.Contains(a, b))
                    {
                        return startGrip;
                    }
                }
                if (endPageItem.Renderer != null)
                {
                    if (endGrip.Bounds.Contains(a, b))
                    {
                        return endGrip;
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
        var pane = this.pane;
        PageRenderer x = this.HitTestPage(a.LayoutX, a.LayoutY);
        switch (a.EventType)
        {
            case MouseActions.Move:
                if (!a.IsButtonDown)
                {
                    this.UpdateHover(pane, x, a);
                }
                else if (a.IsLeftButton)
                {
                    if (pane.SelectMouseMode)
                    {
                        RectF bounds;
                        if (pane.TryGetItemBounds(this, true, out bounds))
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

                                var s = pane.MenuExtPageView;
                                s.ScrollTo(s.OffsetX + ch, s.OffsetY + cv);
                            }
                        }

                        var pos = HitTestResult.Create(this, x, a);
                        if (pos != null)
                        {
                            pane.UpdateDragSelection(pos);
                        }
                        a.Handled = true;
                    }
                    else if (pane.IsHyperlinkHovered)
                    {
                        var pos = pane.DragStartPosition;
                        // If the mouse moves outside the double-click box while a button is held
                        // over a link, the hover is cleared, so the click is no longer taken as
                        // that link.
                        if (Math.Abs(a.X - pos.offsetX) > DoubleClickMetrics.DoubleClickHalfWidth ||
                            Math.Abs(a.Y - pos.offsetY) > DoubleClickMetrics.DoubleClickHalfHeight)
                        {
                            pane.ClearHoverState();
                        }
                    }
                    else if (panView != null)
                    {
                        if (!this.State)
                        {
                            // Panning scrolls by the pointer's distance from the press point,
                            // starting from the offsets saved at press time. For example, a press
                            // at x 100, offset 50, then a move to x 80 gives offset 70.
                            panView.ScrollTo(panStartOffsetX + this.panStartX - a.X, panStartOffsetY + panStartY - a.Y);
                        }
                        else
                        {
                            panView.ScrollTo(panStartOffsetX + a.X - this.panStartX, panStartOffsetY + panStartY - a.Y);
                        }
                        a.Handled = true;
                    }
                }
                break;

            case MouseActions.Down:
                this.TryActivate();
                if (a.IsLeftButton)
                {
                    if (pane.SelectMouseMode && !a.IsTouch)
                    {
                        var pos = HitTestResult.Create(this, x, a);
                        if (pos == null)
                        {
                            pane.ClearSelection();
                        }
                        else if (a.ModifierKeys == 2) // shift
                        {
                            pane.SelectWordAt(pos);
                        }
                        else
                        {
                            pane.ClearSelection();
                            pane.DragStartPosition = pos;
                        }

                        a.Handled = true;
                    }
                    else
                    {
                        if (a.IsTouch && TouchProcessor.IsWindows8)
                        {
                            this.UpdateHover(pane, x, a);
                        }

                        if (pane.IsHyperlinkHovered)
                        {
                            var pos = HitTestResult.Create(this, x, a);
                            if (pos != null)
                            {
                                pane.DragStartPosition = pos;
                            }
                            a.Handled = true;
                        }
                        else if (!a.IsTouch && a.AllowsPanning)
                        {
                            panView = pane.MenuExtPageView;
                            panStartX = a.X;
                            panStartY = a.Y;
                            panStartOffsetX = panView.OffsetX;
                            panStartOffsetY = panView.OffsetY;
                            a.Handled = true;
                        }
                    }
                }
                break;

            case MouseActions.Up:
                if (a.IsLeftButton)
                {
                    if (pane.SelectMouseMode && !a.IsTouch)
                    {
                        pane.ClearDragStart();
                        a.Handled = true;
                    }
                    else if (panView != null)
                    {
                        panView = null;
                        a.Handled = true;
                    }
                }
                break;

            case MouseActions.DoubleClick:
                if (a.IsTouch && !TouchProcessor.IsWindows8)
                {
                    this.UpdateHover(pane, x, a);
                }
                if (!pane.IsHyperlinkHovered)
                {
                    if (a.IsMouse || a.IsTouch && pane.HasSelection)
                    {
                        if (pane.SelectWordAtAnchor())
                        {
                            // Records the zoom at which a word was selected, so that a touch
                            // right-click at a different zoom is not taken as a context-menu
                            // request.
                            wordSelectScale = this.Scale;
                            a.Consumed = true;
                        }
                    }
                }
                a.Handled = true;
                break;

            case MouseActions.Click:
                if (a.IsRightButton)
                {
                    if (!a.IsTouch || wordSelectScale == this.Scale)
                    {
                        var pt = new Point(a.X, a.Y);
                        pt = pane.PointToScreen(pt);
                        pane.OnContextMenuPopup(
                            false,
                            pt.X,
                            pt.Y);
                    }
                    a.Handled = true;
                }
                else if (a.IsLeftButton)
                {
                    if (pane.IsHyperlinkHovered)
                    {
                        var p = HitTestResult.Create(this, x, a);
                        if (p != null)
                        {
                            // A link is followed only when the press and release fall in the same
                            // hit area, and the HyperlinkClicked handler can cancel it.
                            if (pane.DragStartPosition != null && p.hitInfo.IsSameArea(pane.DragStartPosition.hitInfo))
                            {
                                var link = p.hitInfo.Hyperlink;
                                if (!ReferenceEquals(link, null))
                                {
                                    var hdea = new HyperlinkClickedEventArgs(link);
                                    pane.OnHyperlinkClicked(hdea);

                                    if (!hdea.Cancel)
                                    {
                                        pane.NavigateLink(link.LinkTarget);
                                    }
                                }
                            }

                            // The page is tested again because navigation may have changed what is
                            // under the pointer.
                            x = this.HitTestPage(a.LayoutX, a.LayoutY);
                            p = HitTestResult.Create(this, x, a);
                            if (p != null)
                            {
                                pane.UpdateHoverState(p.hitInfo);
                            }
                            else
                            {
                                pane.ClearHoverState();
                            }

                            a.Handled = true;
                        }
                    }
                    else if (a.IsTouch)
                    {
                        if (pane.HasSelection)
                        {
                            pane.ClearSelection();
                        }
                        else if (pane.HasPages)
                        {
                            var pos = HitTestResult.Create(this, x, a);
                            if (pos != null)
                            {
                                pane.SelectWordAt(pos);

                                if (pane.SelectionRange != null)
                                {
                                    // After a touch selects text, both handles start on the tapped
                                    // page; gripsVisible turns on their display.
                                    this.startPageItem = x.Page;
                                    this.endPageItem = x.Page;
                                    this.gripsVisible = true;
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
        if (gripsVisible)
        {
            // UpdateGrips can clear gripsVisible when the selection has gone, so the flag is checked
            // again.
            this.UpdateGrips();
            if (!gripsVisible)
            {
                return;
            }

            if (this.startPageItem.Renderer != null)
            {
                this.startGrip.DrawOverlay(a, b, c);
            }

            if (this.endPageItem.Renderer != null)
            {
                this.endGrip.DrawOverlay(a, b, c);
            }
        }
    }

    internal void SetToolTip(string a)
    {
        this.toolTip = a;
    }

    internal void ExtendSelection(bool a, float b, float c)
    {
        b -= this.RectLeft;
        c -= this.RectTop;

        RectF @do;
        var q = HitTestPage(b, c);
        if (q != null && TryGetBounds(q, false, out @do))
        {
            var pageItem = q.Page;
            // Converts to unscaled page units, then steps back by glyphOffsetX/glyphOffsetY so the
            // test lands inside the glyph, not below it.
            b = (b - @do.Left) / Scale - (float)glyphOffsetX;
            c = (c - @do.Top) / Scale - (float)glyphOffsetY;
            var pos = pageItem.HitTest(b, c).TextPosition;
            if (pos != null)
            {
                var pane = (C1FlexViewerPane)base.Host;
                var range = pane.DocumentSource.GetDocumentRange(a ? selectionStart : pos, a ? pos : selectionEnd, pane.DxGraphics);
                if (range != null)
                {
                    if (!a)
                    {
                        startPageItem = pageItem;
                        selectionStart = pos;
                    }
                    else
                    {
                        endPageItem = pageItem;
                        selectionEnd = pos;
                    }
                    // The stored page and position change only when the document returns a range
                    // for the new end points.
                    pane.SelectionRange = range;
                }
            }
        }
    }

    private void UpdateGrips()
    {
        var pane = (C1FlexViewerPane)base.Host;
        var range = pane.SelectionRange;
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
        if (ReferenceEquals(selectionStart, posE) || ReferenceEquals(selectionEnd, posS))
        {
            var tmp = endPageItem;
            endPageItem = startPageItem;
            startPageItem = tmp;

            var tmp2 = selectionEnd;
            selectionEnd = selectionStart;
            selectionStart = tmp2;

            var tmp3 = isDraggingStart;
            isDraggingStart = isDraggingEnd;
            isDraggingEnd = tmp3;

            var tmp4 = startGrip;
            startGrip = endGrip;
            endGrip =tmp4;
            startGrip.IsEndGrip = false;
            endGrip.IsEndGrip = true;
        }

        var coord = posS.PageCoords;
        double maxX1 = coord.Max.X, maxY1 = coord.Max.Y;
        // glyphOffsetX/glyphOffsetY is one third of the glyph box size, averaged over the first and
        // last glyphs, and converted to DIPs below.
        this.glyphOffsetX = (maxX1 - coord.Min.X) / 3;
        this.glyphOffsetY = (maxY1 - coord.Min.Y) / 3;

        coord = posE.PageCoords;
        double maxX2 = coord.Max.X, maxY2 = coord.Max.Y;
        this.glyphOffsetX += (maxX2 - coord.Min.X) / 3;
        this.glyphOffsetY += (maxY2 - coord.Min.Y) / 3;
        this.glyphOffsetX /= 2;
        this.glyphOffsetY /= 2;

        // normal coord
        var unit = this.startPageItem.Source.Document.MeasurementUnits;
        if (unit != UnitTypeEnum.Dip)
        {
            this.glyphOffsetX =
                C1.Win.Document.Unit.Convert(this.glyphOffsetX,
                    unit,
                    UnitTypeEnum.Dip);
            this.glyphOffsetY =
                C1.Win.Document.Unit.Convert(this.glyphOffsetY,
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
        var grip = TextSelectionTool.GripHalfSize * ScreenMetrics.ScaleFactor;
        RectF rect;
        // A handle being dragged keeps the position set by the drag; only the other handle is
        // placed from the selection.
        if (!this.isDraggingStart &&
            this.startPageItem.Renderer != null &&
            this.TryGetBounds(this.startPageItem.Renderer, false, out rect))
        {
            rect.Offset(this.RectLeft, this.RectTop);
            switch (pane.ViewRotation)
            {
                case FlexViewerRotateView.Rotation90Clockwise:
                    // Rotates the glyph's bottom-right corner to match PageRenderer. For 90°
                    // clockwise, the new x is the page height minus y, and the new y is the old x.
                    var t3 = this.startPageItem.PageHeight - maxY1;
                    maxY1 = maxX1;
                    maxX1 = t3;
                    break;

                case FlexViewerRotateView.Rotation90CounterClockwise:
                    var t4 = this.startPageItem.PageWidth - maxX1;
                    maxX1 = maxY1;
                    maxY1 = t4;
                    break;

                case FlexViewerRotateView.Rotation180:
                    maxX1 = this.startPageItem.PageWidth - maxX1;
                    maxY1 = this.startPageItem.PageHeight - maxY1;
                    break;

            }
            maxX1 = maxX1 * sca + rect.Left;
            maxY1 = maxY1 * sca + rect.Top;
            // The handle hangs below the glyph corner and is centred on it horizontally.
            this.startGrip.Bounds = new RectF()
            {
                Left = (float)maxX1 - grip,
                Top = (float)maxY1,
                Right = (float)maxX1 + grip,
                Bottom = (float)maxY1 + grip + grip
            };

            this.selectionStart = posS;
        }
        if (!this.isDraggingEnd &&
            this.endPageItem.Renderer != null &&
            this.TryGetBounds(this.endPageItem.Renderer, false, out rect))
        {
            rect.Offset(this.RectLeft, this.RectTop);
            switch (pane.ViewRotation)
            {
                case FlexViewerRotateView.Rotation90Clockwise:
                    var t2 = this.endPageItem.PageHeight - maxY2;
                    maxY2 = maxX2;
                    maxX2 = t2;
                    break;

                case FlexViewerRotateView.Rotation90CounterClockwise:
                    var t4 = this.endPageItem.PageWidth - maxX2;
                    maxX2 = maxY2;
                    maxY2 = t4;
                    break;

                case FlexViewerRotateView.Rotation180:
                    maxX2 = this.endPageItem.PageWidth - maxX2;
                    maxY2 = this.endPageItem.PageHeight - maxY2;
                    break;
            }
            maxX2 = maxX2 * sca + rect.Left;
            maxY2 = maxY2 * sca + rect.Top;
            this.endGrip.Bounds = new RectF()
            {
                Left = (float)maxX2 - grip,
                Top = (float)maxY2,
                Right = (float)maxX2 + grip,
                Bottom = (float)maxY2 + grip + grip
            };
            this.selectionEnd = posE;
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
