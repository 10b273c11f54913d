/*
 * Handles pointer, touch and command input for the viewer pane's page area and keeps the two touch
 * handles of a text selection. RouteMouseDown reports which commands the tool will take, and
 * RouteMouseUp carries them out against the pane. AccumulateOffset turns mouse moves, presses,
 * releases, clicks and double-clicks into hover updates, drag selection with edge scrolling, hand
 * panning, hyperlink navigation and touch word selection, finding pages through HitTestPage. A tap
 * that selects a word sets gripsVisible. Each DrawBackground then calls UpdateGrips to place the
 * handles from the current selection range, while dragged TouchGrips call back into
 * ExtendSelection to move one end of it.
 */
using System;
using System.Drawing;
using C1.Util.DX;
using C1.Win.Document;
using C1.Win.FlexViewer;
using C1.Win.Touch;

internal class TextSelectionTool : GridLayoutEngine
{
    /// <summary>
    /// Returned through Path; UpdateHover sets it from the hovered hit's tooltip.
    /// </summary>
    private string toolTip =  string.Empty;
    /// <summary>
    /// Half the width of a handle and half its height before screen scaling; each handle is
    /// 2*GripHalfSize wide and 2*GripHalfSize tall.
    /// </summary>
    private const float GripHalfSize = 12.5f;

    private C1FlexViewerPane pane;
    /// <summary>
    /// Viewport offset and pointer position captured on a panning press; each move scrolls to the
    /// start offset plus the pointer's travel since then.
    /// </summary>
    private float panStartOffsetX;
    private float panStartOffsetY;
    private int panStartX;
    private int panStartY;
    /// <summary>
    /// Non-null only while a hand pan is in progress; it also raises Level to 3 unless select mode
    /// or a hyperlink hover takes precedence.
    /// </summary>
    private FillerItem panView;
    /// <summary>
    /// Scale at the time a double-click selected a word; a touch right-click opens the context menu
    /// only while the scale still equals it.
    /// </summary>
    private float wordSelectScale;

    /// <summary>
    /// A third of the average glyph size at the two selection ends, in DIPs; UpdateGrips sets it
    /// and ExtendSelection subtracts it from the handle point.
    /// </summary>
    private double glyphOffsetX;
    private double glyphOffsetY;

    /// <summary>
    /// The two handle objects trade places between these fields when the selection ends cross, so
    /// startGrip holds the handle for the current range start.
    /// </summary>
    private TouchGrip startGrip;
    private TouchGrip endGrip;
    /// <summary>
    /// Text positions last placed under each handle; UpdateGrips compares them by reference with
    /// the range ends to detect a crossing.
    /// </summary>
    private C1DocumentTextPosition selectionStart;
    private C1DocumentTextPosition selectionEnd;

    private OutlineItem startPageItem;
    private OutlineItem endPageItem;
    private bool gripsVisible;
    /// <summary>
    /// Set by TouchGrip while it is dragged, so UpdateGrips leaves that handle's bounds and stored
    /// position alone.
    /// </summary>
    private bool isDraggingStart;
    private bool isDraggingEnd;

    internal TextSelectionTool(C1FlexViewerPane pane)
    {
        this.pane = pane;

        // The argument is the handle's IsEndGrip flag: false for the start handle, true for the
        // end handle.
        startGrip = new TouchGrip(false);
        endGrip = new TouchGrip(true);

        // TouchGrip reaches this tool through Parent, both for manipulation callbacks and for the
        // page bounds check in DrawOverlay.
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

    internal override int Level
    {
        get
        {
            // Checked in order: select mode gives 4, a hovered hyperlink 1, an active pan 3,
            // otherwise 2.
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
    /// Only marks commands as handled, so the caller knows this tool takes them; the actions run in
    /// RouteMouseUp.
    /// </summary>
    internal override void RouteMouseDown(CommandArgs e)
    {
        switch (e.CommandId)
        {
            case CommandIds.ShowHideOutlines:
            case CommandIds.CloseOutlines:
                // Outline show and close commands are claimed only while the outline panel is
                // visible.
                e.Handled = this.pane.OutlinePanelVisible;
                break;

            case CommandIds.SelectAll | CommandIds.NeedsPagesState:
                if (this.pane.HasPages && this.pane.SelectMouseMode)
                {
                    var doc = this.pane.DocumentSource;
                    // Select All is claimed in select mode with pages when the document is either
                    // not paginated or supports text selection in paginated mode.
                    if (!doc.Paginated || doc.Features.SupportsTextSelectionInPaginatedMode)
                    {
                        e.Handled = true;
                    }
                }
                break;

            case CommandIds.Copy:
                e.Handled = this.pane.HasSelection;
                break;

            case CommandIds.ToggleOutlines | CommandIds.NeedsPagesState:
                if (this.pane.CanShowOutlines)
                {
                    e.Handled = true;
                }
                break;

            case CommandIds.ToggleThumbnails | CommandIds.NeedsPagesState:
                if (this.pane.CanShowThumbnails)
                {
                    e.Handled = true;
                }
                break;

            case CommandIds.ContextMenu:
            case CommandIds.NavigateBack:
            case CommandIds.NavigateForward:
            // Alt with arrow keys runs back/forward history; with IsRightToLeft set the
            // direction is reversed on mouse-up.
            case CommandIds.ArrowKey | CommandIds.KeyboardEvent | CommandIds.AltModifier | CommandIds.ModifierMask:
            case CommandIds.ArrowKey | CommandIds.RightKey | CommandIds.KeyboardEvent | CommandIds.AltModifier | CommandIds.ModifierMask:
                e.Handled = true;
                break;

            default:
                break;
        }
        // The base class sees the command after this switch, whether or not it was marked handled.
        base.RouteMouseDown(e);
    }

    internal override void RouteMouseUp(CommandArgs e)
    {
        switch (e.CommandId)
        {
            case CommandIds.ShowHideOutlines:
                if (this.pane.OutlinePanelVisible)
                {
                    // With the panel open, show/hide activates the outline content rather than
                    // hiding the panel.
                    this.pane.OutlineContentView.TryActivate();
                    e.Handled = true;
                }
                break;

            case CommandIds.CloseOutlines:
                if (this.pane.OutlinePanelVisible)
                {
                    this.pane.ShowOutlines = false;
                    e.Handled = true;
                }
                break;

            case CommandIds.SelectAll | CommandIds.NeedsPagesState:
                if (this.pane.SelectMouseMode)
                {
                    this.pane.SelectAll();
                    e.Handled = true;
                }
                break;

            case CommandIds.Copy:
                // Marked handled whether or not anything was copied; RouteMouseDown claims Copy
                // only when there is a selection.
                this.pane.CopySelectionToClipboard();
                e.Handled = true;
                break;

            case CommandIds.ToggleOutlines | CommandIds.NeedsPagesState:
                if (this.pane.CanShowOutlines)
                {
                    if (this.pane.HasOutlines)
                    {
                        this.pane.ShowOutlines = !this.pane.ShowOutlines;
                    }
                    // Handled even when there are no outlines, so the command is consumed without
                    // toggling anything.
                    e.Handled = true;
                }
                break;

            case CommandIds.ToggleThumbnails | CommandIds.NeedsPagesState:
                if (this.pane.CanShowThumbnails)
                {
                    // The thumbnail panel toggles only for a paginated document with pages, yet
                    // the command is handled whenever thumbnails can be shown.
                    if (this.pane.HasPages && this.pane.Paginated)
                    {
                        this.pane.ShowThumbnails = !this.pane.ShowThumbnails;
                    }
                    e.Handled = true;
                }
                break;

            case CommandIds.ContextMenu:
            case CommandIds.ApplicationKey | CommandIds.KeyDownEvent:
                // The keyboard path passes true with zero coordinates, unlike the right-click
                // path, which passes false and a screen point.
                this.pane.OnContextMenuPopup(true, 0, 0);
                e.Handled = true;
                break;

            case CommandIds.NavigateBack:
                this.GoBack(e);
                break;

            case CommandIds.ArrowKey | CommandIds.KeyboardEvent | CommandIds.AltModifier | CommandIds.ModifierMask:
                if (!this.IsRightToLeft)
                {
                    this.GoBack(e);
                }
                else
                {
                    this.GoForward(e);
                }
                break;

            case CommandIds.NavigateForward:
                this.GoForward(e);
                break;

            case CommandIds.ArrowKey | CommandIds.RightKey | CommandIds.KeyboardEvent | CommandIds.AltModifier | CommandIds.ModifierMask:
                if (!this.IsRightToLeft)
                {
                    this.GoForward(e);
                }
                else
                {
                    this.GoBack(e);
                }
                break;

            default:
                break;
        }
        base.RouteMouseUp(e);
    }

    /// <summary>
    /// Marks the command handled even when there is no history, so it is consumed either way;
    /// GoForward does the same.
    /// </summary>
    private void GoBack(CommandArgs e)
    {
        if (this.pane.HasBackwardHistory)
        {
            this.pane.NavigateBackward();
        }
        e.Handled = true;
    }

    private void GoForward(CommandArgs e)
    {
        if (this.pane.HasForwardHistory)
        {
            this.pane.NavigateForward();
        }
        e.Handled = true;
    }

    /// <summary>
    /// Passes the new host on to both handles, which draw and invalidate through it; after Dispose
    /// both handle fields are null, and this step is skipped.
    /// </summary>
    internal override void SetHost(DirectRenderHost newHost)
    {
        if (startGrip != null)
        {
            startGrip.SetHost(newHost);
            endGrip.SetHost(newHost);
        }
        base.SetHost(newHost);
    }

    internal override LayoutItem HitTest(float x, float y)
    {
        if (this.IsConnected && !this.IsHidden)
        {
            // Handle touch order. Touches for the grip and pages are the same.
            // For page grip, the one further away should be targeted
            if (gripsVisible)
            {
                // A handle is hit only while its page has a renderer; the start handle is tested
                // first, so it wins where both boxes overlap.
                if (startPageItem.Renderer != null)
                {
                    if (startGrip.Bounds.Contains(x, y))
                    {
                        return startGrip;
                    }
                }
                if (endPageItem.Renderer != null)
                {
                    if (endGrip.Bounds.Contains(x, y))
                    {
                        return endGrip;
                    }
                }
            }

            // Outside the handle boxes the normal child hit test runs, so the pages receive the
            // touch.
            return base.HitTest(x, y);
        }
        return null; 
    }

    /// <summary>
    /// Walks the page hosts from last to first so the topmost match wins, making the point relative
    /// to each host before testing the page's own bounds; returns null when no connected, visible
    /// page contains it.
    /// </summary>
    internal PageRenderer HitTestPage(float x, float y)
    {
        var items = this.Items.ItemList;
        for (int j = items.Count - 1; j >= 0; j--)
        {
            // Each entry in Items must be an OutlineHost holding a PageRenderer, as these casts
            // require.
            var host = (OutlineHost)items[j];
            var page = (PageRenderer)host.Content;
            if (page.IsConnected && !page.IsHidden)
            {
                float offsetX = x - host.RectLeft;
                float offsetY = y - host.RectTop;
                if (page.Bounds.Contains(offsetX, offsetY))
                {
                    return page;
                }
            }
        }
        return null;
    }

    internal override void AccumulateOffset(MouseArgs e)
    {
        var pane = this.pane;
        // Looked up once per event; it is null when no page lies under the layout point.
        PageRenderer page = this.HitTestPage(e.LayoutX, e.LayoutY);
        switch (e.EventType)
        {
            case MouseActions.Move:
                if (!e.IsButtonDown)
                {
                    // Moving with no button down only refreshes the hover state and the tooltip.
                    this.UpdateHover(pane, page, e);
                }
                else if (e.IsLeftButton)
                {
                    if (pane.SelectMouseMode)
                    {
                        RectF bounds;
                        if (pane.TryGetItemBounds(this, true, out bounds))
                        {
                            // When a drag selection leaves the visible area, the view scrolls 10
                            // units per move event toward the pointer, with the horizontal
                            // direction flipped when IsRightToLeft is set.
                            float ch = 0, cv = 0;
                            bool scrollOuts = false;

                            if (e.X < bounds.Left)
                            {
                                ch = -10.0f;
                                scrollOuts = true;
                            }
                            else if (e.X > bounds.Right)
                            {
                                ch = 10.0f;
                                scrollOuts = true;
                            }

                            if (e.Y < bounds.Top)
                            {
                                cv = -10.0f;
                                scrollOuts = true;
                            }
                            else if (e.Y > bounds.Bottom)
                            {
                                cv = 10.0f;
                                scrollOuts = true;
                            }
                            // Example: a pointer left of and below the area gives ch -10 and cv
                            // 10; with IsRightToLeft, ch becomes 10.
                            if (scrollOuts)
                            {
                                if (this.IsRightToLeft)
                                {
                                    ch = -ch;
                                }

                                var s = pane.PageViewport;
                                s.ScrollTo(s.OffsetX + ch, s.OffsetY + cv);
                            }
                        }

                        // The selection follows the pointer on every move, using the page found
                        // before any scroll made above.
                        var pos = HitTestResult.Create(this, page, e);
                        if (pos != null)
                        {
                            pane.UpdateDragSelection(pos);
                        }
                        e.Handled = true;
                    }
                    else if (pane.IsHyperlinkHovered)
                    {
                        // A press on a hyperlink that drifts beyond the double-click box clears
                        // the hover state; the Click handler follows a link only while
                        // IsHyperlinkHovered is set.
                        var pos = pane.DragStartPosition;
                        if (Math.Abs(e.X - pos.offsetX) > DoubleClickMetrics.DoubleClickHalfWidth ||
                            Math.Abs(e.Y - pos.offsetY) > DoubleClickMetrics.DoubleClickHalfHeight)
                        {
                            pane.ClearHoverState();
                        }
                    }
                    else if (panView != null)
                    {
                        // Example: press at X 100 with offset 50, then drag to X 80; left-to-right
                        // scrolls to 70, right-to-left to 30. Vertical dragging works the same in
                        // both directions.
                        if (!this.IsRightToLeft)
                        {
                            panView.ScrollTo(panStartOffsetX + this.panStartX - e.X, panStartOffsetY + panStartY - e.Y);
                        }
                        else
                        {
                            panView.ScrollTo(panStartOffsetX + e.X - this.panStartX, panStartOffsetY + panStartY - e.Y);
                        }
                        e.Handled = true;
                    }
                }
                break;

            case MouseActions.Down:
                // The tool takes activation on every press, before any button check.
                this.TryActivate();
                if (e.IsLeftButton)
                {
                    if (pane.SelectMouseMode && !e.IsTouch)
                    {
                        var pos = HitTestResult.Create(this, page, e);
                        if (pos == null)
                        {
                            // When Create finds no hit, a press just clears the selection.
                            pane.ClearSelection();
                        }
                        else if (e.ModifierKeys == 2) // shift
                        {
                            pane.SelectWordAt(pos);
                        }
                        else
                        {
                            // A plain press starts a drag selection; later moves extend it from
                            // DragStartPosition until the release calls ClearDragStart.
                            pane.ClearSelection();
                            pane.DragStartPosition = pos;
                        }

                        e.Handled = true;
                    }
                    else
                    {
                        // On Windows 8, touch hover is refreshed on the press; on other systems it
                        // is refreshed on double-click, below.
                        if (e.IsTouch && TouchProcessor.IsWindows8)
                        {
                            this.UpdateHover(pane, page, e);
                        }

                        if (pane.IsHyperlinkHovered)
                        {
                            var pos = HitTestResult.Create(this, page, e);
                            if (pos != null)
                            {
                                // Remembers where the press on the link happened, so the Click
                                // handler can require the release to hit the same area.
                                pane.DragStartPosition = pos;
                            }
                            e.Handled = true;
                        }
                        else if (!e.IsTouch && e.AllowsPanning)
                        {
                            // Mouse panning records the viewport and the start point; moves scroll
                            // from these until the left button is released.
                            panView = pane.PageViewport;
                            panStartX = e.X;
                            panStartY = e.Y;
                            panStartOffsetX = panView.OffsetX;
                            panStartOffsetY = panView.OffsetY;
                            e.Handled = true;
                        }
                    }
                }
                break;

            case MouseActions.Up:
                if (e.IsLeftButton)
                {
                    if (pane.SelectMouseMode && !e.IsTouch)
                    {
                        pane.ClearDragStart();
                        e.Handled = true;
                    }
                    else if (panView != null)
                    {
                        // Clearing panView ends the pan and lets Level fall back.
                        panView = null;
                        e.Handled = true;
                    }
                }
                break;

            case MouseActions.DoubleClick:
                if (e.IsTouch && !TouchProcessor.IsWindows8)
                {
                    this.UpdateHover(pane, page, e);
                }
                if (!pane.IsHyperlinkHovered)
                {
                    // && binds tighter than ||, so a mouse double-click always tries word
                    // selection, while a touch double-click tries only when a selection exists.
                    if (e.IsMouse || e.IsTouch && pane.HasSelection)
                    {
                        if (pane.SelectWordAtAnchor())
                        {
                            wordSelectScale = this.Scale;
                            e.Consumed = true;
                        }
                    }
                }
                // Double-clicks are marked handled in every case, including over a hyperlink.
                e.Handled = true;
                break;

            case MouseActions.Click:
                if (e.IsRightButton)
                {
                    // A touch right-click opens the menu only at the scale of the last
                    // double-click word selection; after a scale change no menu appears.
                    if (!e.IsTouch || wordSelectScale == this.Scale)
                    {
                        var pt = new Point(e.X, e.Y);
                        pt = pane.PointToScreen(pt);
                        pane.OnContextMenuPopup(
                            false,
                            pt.X,
                            pt.Y);
                    }
                    e.Handled = true;
                }
                else if (e.IsLeftButton)
                {
                    if (pane.IsHyperlinkHovered)
                    {
                        var p = HitTestResult.Create(this, page, e);
                        if (p != null)
                        {
                            // The link is followed only when press and release land in the same
                            // area, so a press that started elsewhere does not navigate.
                            if (pane.DragStartPosition != null && p.hitInfo.IsSameArea(pane.DragStartPosition.hitInfo))
                            {
                                var link = p.hitInfo.Hyperlink;
                                if (!ReferenceEquals(link, null))
                                {
                                    var hdea = new HyperlinkClickedEventArgs(link);
                                    pane.OnHyperlinkClicked(hdea);

                                    // A handler that sets Cancel stops the navigation, though the
                                    // click is still handled.
                                    if (!hdea.Cancel)
                                    {
                                        pane.NavigateLink(link.LinkTarget);
                                    }
                                }
                            }

                            // The page and hit are looked up again after the event and any
                            // navigation, and hover is refreshed or cleared from the new result.
                            page = this.HitTestPage(e.LayoutX, e.LayoutY);
                            p = HitTestResult.Create(this, page, e);
                            if (p != null)
                            {
                                pane.UpdateHoverState(p.hitInfo);
                            }
                            else
                            {
                                pane.ClearHoverState();
                            }

                            e.Handled = true;
                        }
                    }
                    else if (e.IsTouch)
                    {
                        // A tap clears an existing selection; a tap with no selection selects the
                        // word under it.
                        if (pane.HasSelection)
                        {
                            pane.ClearSelection();
                        }
                        else if (pane.HasPages)
                        {
                            var pos = HitTestResult.Create(this, page, e);
                            if (pos != null)
                            {
                                pane.SelectWordAt(pos);

                                if (pane.SelectionRange != null)
                                {
                                    // After a touch selects text, both handles start on the tapped
                                    // page; gripsVisible turns on their display.
                                    this.startPageItem = page.Page;
                                    this.endPageItem = page.Page;
                                    this.gripsVisible = true;
                                }
                            }
                        }
                        e.Handled = true;
                    }
                }
                break;

            default:
                break;
        }

        // The base handler runs for every event, handled or not.
        base.AccumulateOffset(e);
    }

    internal override void DrawBackground(float x, float y, RectF dirty)
    {
        // The handles are placed again on each draw, so they follow the current layout and
        // selection every time the tool is drawn.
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
                this.startGrip.DrawOverlay(x, y, dirty);
            }

            if (this.endPageItem.Renderer != null)
            {
                this.endGrip.DrawOverlay(x, y, dirty);
            }
        }
    }

    internal void SetToolTip(string toolTip)
    {
        this.toolTip = toolTip;
    }

    /// <summary>
    /// Called by a dragged handle with a pane point; moves only the dragged end of the selection to
    /// the text under that point and keeps the other end at its stored position.
    /// </summary>
    internal void ExtendSelection(bool isEndGrip, float x, float y)
    {
        // Makes the point relative to this tool, the frame HitTestPage works in.
        x -= this.RectLeft;
        y -= this.RectTop;

        RectF bounds;
        var page = HitTestPage(x, y);
        if (page != null && TryGetBounds(page, false, out bounds))
        {
            var pageItem = page.Page;
            // Converts to unscaled page units, then steps back by glyphOffsetX/glyphOffsetY so the
            // test lands inside the glyph, not below it.
            x = (x - bounds.Left) / Scale - (float)glyphOffsetX;
            y = (y - bounds.Top) / Scale - (float)glyphOffsetY;
            // Example: bounds.Left 40, Scale 2, x 140 and glyphOffsetX 3 test at (140-40)/2-3 =
            // 47. A hit with no text position leaves the selection unchanged.
            var pos = pageItem.HitTest(x, y).TextPosition;
            if (pos != null)
            {
                var pane = (C1FlexViewerPane)base.Host;
                // For the end handle the range runs from the stored start to the new position; for
                // the start handle it runs from the new position to the stored end. If no range
                // comes back, nothing changes.
                var range = pane.DocumentSource.GetDocumentRange(isEndGrip ? selectionStart : pos, isEndGrip ? pos : selectionEnd, pane.DxGraphics);
                if (range != null)
                {
                    // The page and position are stored so UpdateGrips can place this handle's
                    // counterpart and detect when the ends cross.
                    if (!isEndGrip)
                    {
                        startPageItem = pageItem;
                        selectionStart = pos;
                    }
                    else
                    {
                        endPageItem = pageItem;
                        selectionEnd = pos;
                    }
                    pane.SelectionRange = range;
                }
            }
        }
    }

    /// <summary>
    /// Places both handles from the current selection range. It reads the range's two ends and
    /// swaps the handle roles if they crossed, then derives glyphOffsetX/Y. Finally it maps each
    /// end's glyph-box corner through the view rotation and scale into pane coordinates.
    /// </summary>
    private void UpdateGrips()
    {
        var pane = (C1FlexViewerPane)base.Host;
        var range = pane.SelectionRange;
        C1DocumentTextPosition posS = null, posE = null;
        if (range != null)
        {
            range.GetPositions(out posS, out posE);
        }
        // With no range, or a missing end, the handles are hidden.
        if (posS == null || posE == null)
        {
            this.ResetSelectionState();
            return;
        }

        // When the stored start is now the range's end, or the stored end is the range's start,
        // the ends have crossed. Everything kept per handle is swapped, so each handle stays with
        // its text and the IsEndGrip flags match the new roles.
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

        // Each handle hangs from the Max corner of its end's glyph box.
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
        // Example: glyph boxes 6 by 12 at the start and 9 by 15 at the end give X (2+3)/2 = 2.5
        // and Y (4+5)/2 = 4.5 in document units.
        this.glyphOffsetX /= 2;
        this.glyphOffsetY /= 2;

        // normal coord
        var unit = this.startPageItem.Source.Document.MeasurementUnits;
        // Page coordinates come in the document's measurement units; everything below is
        // multiplied by Scale, so it is brought into DIPs first.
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
        // Half the handle size in pane units after screen scaling.
        var grip = TextSelectionTool.GripHalfSize * ScreenMetrics.ScaleFactor;
        RectF rect;
        // A handle being dragged is left where the finger put it; neither its bounds nor its
        // stored position changes.
        if (!this.isDraggingStart &&
            this.startPageItem.Renderer != null &&
            this.TryGetBounds(this.startPageItem.Renderer, false, out rect))
        {
            // Page bounds are relative to the tool, so adding the tool's offset gives pane
            // coordinates.
            rect.Offset(this.RectLeft, this.RectTop);
            switch (pane.ViewRotation)
            {
                // Maps the unrotated page point into the rotated view; example, clockwise with
                // page height 200: point (30, 50) becomes (150, 30).
                case FlexViewerRotateView.Rotation90Clockwise:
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
            // The box is 2*grip wide, centered on the corner point, with its top edge on that
            // point and 2*grip of height below it.
            this.startGrip.Bounds = new RectF()
            {
                Left = (float)maxX1 - grip,
                Top = (float)maxY1,
                Right = (float)maxX1 + grip,
                Bottom = (float)maxY1 + grip + grip
            };

            // Keeping posS here lets the crossing check above compare against the range as it was
            // last drawn.
            this.selectionStart = posS;
        }
        // The end handle is placed the same way from the range end and its own page.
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

    private void UpdateHover(C1FlexViewerPane pane, PageRenderer page, MouseArgs e)
    {
        // Nothing changes while there is no document or it is busy; otherwise hover and tooltip
        // follow the hit, or hover is cleared when nothing is hit, an operation is pending or
        // there are no pages.
        if (pane.DocumentSource != null && !pane.DocumentSource.IsBusy)
        {
            var pos = HitTestResult.Create(this, page, e);
            if (pos == null || pane.IsOperationPending || !pane.HasPages)
            {
                pane.ClearHoverState();
            }
            else
            {
                this.SetToolTip(pos.hitInfo.ToolTip);
                pane.UpdateHoverState(pos.hitInfo);
            }
        }
    }
}
