/*
 * Handles link navigation, page positioning and the side panels of the viewer pane. Links and page
 * moves end up in ApplyViewPosition or ScrollToPageView. These scroll at once when the target page
 * set is among the laid-out children. Otherwise they park the target in pendingTarget, request a
 * new page range, and leave LayoutPages to apply it on a later pass. UpdateCurrentPageIndex works
 * the other way, deriving the current page from which laid-out children are visible. The outline
 * and parameter panels are shown by making their layout items participate and sizing their grid
 * slots, while the outline tree and its scrollbar follow each other through two guard flags.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using C1.Win.Document;
using C1.Win.Document.Util;
using C1.Win.FlexViewer.Localization;
using C1.Win.InputPanel;
using C1.Util.DX;

namespace C1.Win.FlexViewer
{
    partial class C1FlexViewerPane
    {
        /// <summary>
        /// Handles a target in a fixed order: file targets open themselves, document actions run
        /// through the current source, and page or bookmark targets scroll the view. A null target
        /// does nothing.
        /// </summary>
        internal void NavigateLink(C1LinkTargetBase target)
        {
            if (target == null)
                return;

            // File targets never touch the history or the view position.
            if (target is C1LinkTargetFile)
            {
                ((C1LinkTargetFile)target).Open();
                return;
            }

            var extTarget = target as C1LinkTarget;
            var pageTarget = target as C1LinkTargetPage;

            // A target that carries an action is handled only as an action, even when it is also a
            // page or bookmark target, because both action paths return before the check below.
            var action = target.DocumentAction;
            if (action != null)
            {
                // The position is captured before the action runs so it can serve as the entry to
                // go back to.
                var oldPos = GetPageNavTarget(false);
                C1BookmarkPosition newPos = null;

                // BusySection is disposed before history is updated. A failing action is reported
                // through OnOperationError as CustomAction and leaves newPos null.
                using (new BusySection(this))
                {
                    try { newPos = currentSource.ExecuteAction(action); }
                    catch (Exception ex) { OnOperationError(new OperationErrorEventArgs(this, ex, FlexViewerErrorOperation.CustomAction)); }
                }
                // The position returned by the action is handed to UpdateHistory together with the
                // position from before the action.
                if (newPos != null)
                {
                    UpdateHistory(newPos, oldPos);
                    return;
                }
                // When the action yields no position or throws, the view is put back where it was
                // and no history entry is added.
                ApplyViewPosition(oldPos, false, null);
                return;
            }

            // The && binds tighter than ||, so this reads as a page target, or a C1LinkTarget that
            // has a bookmark. Any other target without an action is ignored.
            if (pageTarget != null || extTarget != null && extTarget.Bookmark != null)
            {
                // If the source cannot resolve the target to a position, navigation ends with no
                // change.
                var newPos = currentSource.GetLinkTargetPosition(target);
                if (newPos != null)
                    UpdateHistory(newPos, null);
            }
        }

        /// <summary>
        /// Brings a rectangle on a page set into view. Positions without a rectangle, and indices
        /// outside 0..shownPageCount-1, go to ApplyViewPosition, which clamps the index and drops
        /// the rectangle.
        /// </summary>
        internal void ScrollToPageView(PageView pos)
        {
            int pageSetIndex = pos.PageIndex;

            if (!pos.IsRectangle || pageSetIndex >= shownPageCount || pageSetIndex < 0)
            {
                ApplyViewPosition(pos, false, null);
                return;
            }

            // The target set is not laid out, so the view is rebuilt and LayoutPages retries with
            // pendingTarget.
            if (pageSetIndex < firstLaidOutIndex || pageSetIndex > lastLaidOutIndex)
            {
                pendingTarget = pos;
                UpdatePageRange(true);
                OnPropertyChanged("PageSetIndex");
                return;
            }

            // Children hold only the laid-out sets, starting at firstLaidOutIndex.
            PageRenderer page = (PageRenderer)((PanelStateBase)scrollController.Children[pageSetIndex - firstLaidOutIndex]).Content;
            // page.Page supplies the unrotated page size that the rotation cases below measure
            // against.
            RectF visibleRect = pos.VisibleRect;
            RectF rect;
            OutlineItem pageSize = page.Page;

            // visibleRect is in unrotated page units. Each case maps it into the rotated page and
            // swaps width and height for quarter turns. For example, on a 600 x 800 page turned 90
            // degrees clockwise, (left 100, top 50, width 200, height 100) has bottom 150 and
            // becomes (800 - 150 = 650, 100, 100, 200).
            switch (rotateView)
            {
                case FlexViewerRotateView.Rotation90Clockwise:
                    rect = new RectF(pageSize.Height - visibleRect.Bottom, visibleRect.Left, visibleRect.Height, visibleRect.Width);
                    break;

                case FlexViewerRotateView.Rotation90CounterClockwise:
                    rect = new RectF(visibleRect.Top, pageSize.Width - visibleRect.Right, visibleRect.Height, visibleRect.Width);
                    break;

                case FlexViewerRotateView.Rotation180:
                    rect = new RectF(pageSize.Width - visibleRect.Right, pageSize.Height - visibleRect.Bottom, visibleRect.Width, visibleRect.Height);
                    break;

                default:
                    rect = visibleRect;
                    break;
            }

            // linkOverpan is passed as the horizontal and vertical margin around the rectangle.
            pageRenderer.ScrollTo(page, rect, linkOverpan.Width, linkOverpan.Height, -1f, -1f);

            // PageIndex is raised only when the set actually changes, so scrolling within the
            // current set stays silent.
            if (currentPageIndex != pageSetIndex)
            {
                currentPageIndex = pageSetIndex;
                OnPropertyChanged("PageIndex");
            }
        }

        /// <summary>
        /// Scrolls the view to pos. With addToHistory, the position before the move is pushed,
        /// taken from oldPos when given. Positions on sets that are not laid out or not yet
        /// measured are parked in pendingTarget for LayoutPages.
        /// </summary>
        internal void ApplyViewPosition(PageView pos, bool addToHistory, PageView oldPos)
        {
            // A position in another context switches the source and reloads it. pendingContextTarget keeps
            // a copy to apply afterwards, and history is recorded now because the reload replaces
            // the current view.
            if (pos.Context != null)
            {
                if (addToHistory)
                    PushPageNavTarget(GetPageNavTarget(true), null);
                pendingContextTarget = pos.Clone();
                currentSource.SetContext(pos.Context);
                SetDocumentSource(currentSource);
                return;
            }

            // Without a caller-supplied oldPos, the position before the move is read now, before
            // any scrolling can change it.
            if (addToHistory && oldPos == null)
                oldPos = GetPageNavTarget(false);

            int pageSetIndex = pos.PageIndex;
            // Clamping edits pos in place, so the caller's PageView loses its point and rectangle.
            // For example, with shownPageCount 5, index 7 becomes 4 and the page is shown from its
            // top-left. With shownPageCount 0, this gives -1 and the next check lifts it to 0.
            if (pageSetIndex >= shownPageCount)
            {
                pos.IsRectangle = false;
                pos.HasPoint = false;
                pageSetIndex = shownPageCount - 1;
            }
            if (pageSetIndex < 0)
            {
                pos.IsRectangle = false;
                pos.HasPoint = false;
                pageSetIndex = 0;
            }

            // Sets outside firstLaidOutIndex..lastLaidOutIndex are not laid out, so the history entry is
            // added now and the scroll happens on the next layout.
            if (pageSetIndex < firstLaidOutIndex || pageSetIndex > lastLaidOutIndex)
            {
                if (addToHistory)
                    PushPageNavTarget(oldPos, null);
                pendingTarget = pos;
                UpdatePageRange(true);
                OnPropertyChanged("PageSetIndex");
                return;
            }

            // The renderer's offsets and zoom turn a page-unit location into a scroll coordinate
            // for ScrollToPoint.
            FillerItem viewer = pageRenderer;
            float zoom = viewer.Zoom;
            float x, y;
            // Children hold only the laid-out sets, so the child position is the set index minus
            // firstLaidOutIndex.
            PageRenderer page = (PageRenderer)((PanelStateBase)scrollController.Children[pageSetIndex - firstLaidOutIndex]).Content;
            RectF bounds;
            // Until the child has been measured, pos waits in pendingTarget with no history push
            // and no PageIndex change. LayoutPages later applies it with addToHistory false.
            if (!scrollController.TryGetBounds(page, false, out bounds))
            {
                pendingTarget = pos;
                return;
            }

            // When IsRightToLeft is set, the horizontal offset is measured from the right edge.
            if (!scrollController.IsRightToLeft)
                x = bounds.Left + viewer.OffsetX;
            else
                x = scrollController.RectWidth - bounds.Right + viewer.RightOffset;
            // The vertical offset is always measured from the top, whatever the direction.
            y = bounds.Top + viewer.OffsetY;

            // The point is in unrotated page units and is first mapped into the rotated page. For
            // example, at 180 degrees on a 600 x 800 page, (100, 50) becomes (500, 750).
            // linkOverpan is then subtracted and the result scaled by zoom.
            if (pos.HasPoint)
            {
                float px, py;
                OutlineItem pageSize = page.Page;
                switch (rotateView)
                {
                    case FlexViewerRotateView.Rotation90Clockwise:
                        px = pageSize.Height - pos.Y;
                        py = pos.X;
                        break;

                    case FlexViewerRotateView.Rotation90CounterClockwise:
                        px = pos.Y;
                        py = pageSize.Width - pos.X;
                        break;

                    case FlexViewerRotateView.Rotation180:
                        px = pageSize.Width - pos.X;
                        py = pageSize.Height - pos.Y;
                        break;

                    default:
                        px = pos.X;
                        py = pos.Y;
                        break;
                }
                // For example, zoom 2, linkOverpan width 10 and px 500 add (500 - 10) * 2 = 980 to
                // x.
                x += (px - linkOverpan.Width) * zoom;
                y += (py - linkOverpan.Height) * zoom;
            }
            else
            {
                // Without a point, the target is the page's top-left offset by pageOverpan scaled by
                // zoom.
                x -= pageOverpan.Width * zoom;
                y -= pageOverpan.Height * zoom;
            }

            // Scrolling happens before the history push so that GetPageNavTarget reads the
            // position where the view actually landed.
            viewer.ScrollToPoint(x, y);

            // The pushed entry pairs the position before the move with the one after it.
            if (addToHistory)
                PushPageNavTarget(oldPos, GetPageNavTarget(false));

            // PageIndex is raised only when the set changes, as in ScrollToPageView.
            if (currentPageIndex != pageSetIndex)
            {
                currentPageIndex = pageSetIndex;
                OnPropertyChanged("PageIndex");
            }
        }

        /// <summary>
        /// A move to another page records savedPageView in history. The page becomes pendingTarget for
        /// the next LayoutPages, and a rebuild is requested only when it lies outside the laid-out
        /// sets.
        /// </summary>
        internal void SetCurrentPage(int index)
        {
            // Without a saved view, or when the index is the same page, nothing is added to
            // history.
            if (savedPageView != null && savedPageView.PageIndex != index)
                PushPageNavTarget(savedPageView, null);

            // pendingTarget is set even when the page is already laid out, so the move itself
            // happens in the next LayoutPages and not within this call.
            pendingTarget = new PageView(index);
            if (index < firstLaidOutIndex || index > lastLaidOutIndex)
            {
                UpdatePageRange(true);
                OnPropertyChanged("PageSetIndex");
            }
        }

        /// <summary>
        /// Maps a page number to the index of the page set that holds it, depending on pagination
        /// and the layout mode.
        /// </summary>
        private int ComputePageSetIndex(int pages)
        {
            // Without pagination, page numbers and set indices coincide.
            if (!Paginated)
                return pages;
            // Continuous layout keeps every page in set 0, and zero or negative page numbers also
            // map to 0.
            if (continuous || pages <= 0)
                return 0;
            // With pageRows 1, pages 1 and 2 map to set 1 and page 3 to set 2. Page 0 stands
            // alone and later pages go in pairs.
            if (facingPages)
                return (pages + 1) / (pageRows * 2);
            // For example, pageColumns 2 and pageRows 1 put page 5 in set 2. The outline-based
            // book mode below runs only when wideLayoutApplicable and wideLayout hold and pageColumns is at
            // most 1.
            if (!wideLayoutApplicable || !wideLayout || pageColumns > 1)
                return pages / (pageColumns * pageRows);

            // calculate page count for the book mode.

            if (pages >= outlineItems.Count)
                pages = outlineItems.Count - 1;

            // An index past the end is clamped to the last outline item. The loop walks back to
            // the nearest item that has a page and uses its Y divided by pageRows. Index 0 is
            // never examined, so reaching it, or having no items at all, yields 0.
            while (pages > 0)
            {
                // Integer division groups rows of outline items into sets. For example, with
                // pageRows 2, a page whose Y is 5 falls in set 2.
                C1Page page = outlineItems[pages].Page;
                if (page != null)
                    return page.Y / pageRows;
                --pages;
            }

            return 0;
        }

        /// <summary>
        /// Recomputes currentPageIndex from the children now on screen. The previous index is kept
        /// when it still qualifies, and PageIndex is raised only when the result differs.
        /// </summary>
        private void UpdateCurrentPageIndex()
        {  
            var infos = scrollController.Children;
            int infoCount = infos.Count;
            // With no children, or a hidden controller, the index drops to 0 without a PageIndex
            // notification.
            if (infoCount == 0 || scrollController.IsHidden)
            {
                currentPageIndex = 0;
                return;
            }

            // Children are indexed from firstLaidOutIndex, so the old page index is turned into a child
            // position, clamped to the last child, and kept as the preferred answer.
            int idx = currentPageIndex - firstLaidOutIndex;
            // If currentPageIndex is below firstLaidOutIndex, idx stays negative. It can then
            // never match a run, and when nothing else qualifies the old index survives unchanged.
            if (idx >= infoCount)
                idx = infoCount - 1;

            // A child's rectangle plus offsetTop and offsetLeft gives its place in the viewport. viewHeight and
            // viewWidth are the viewport height and width, so a child is on screen when it overlaps
            // 0..viewHeight.
            float offsetTop = scrollController.RectTop;
            float offsetLeft = scrollController.RectLeft;
            float viewHeight = pageRenderer.RectHeight;
            float viewWidth = pageRenderer.RectWidth;

            int firstVisible = 0;
            int lastVisible = infoCount - 1;
            int lo = 0;
            int hi = infoCount - 1;

            // binary search for the first item reaching below the top of the view.

            while (lo <= hi)
            {
                // Both searches rely on the children being ordered top to bottom, so that RectTop
                // and RectBottom never decrease along the list.
                int i = (lo + hi) / 2;
                if (infos[i].RectBottom + offsetTop > 0f)
                    hi = i - 1;
                else
                    lo = i + 1;
            }

            // hi ends one before the first child whose bottom is below the view top, so firstVisible is
            // that child. The second search starts there and finds the last child whose top is
            // above the view bottom.
            lo = hi + 1;
            firstVisible = lo;
            hi = infoCount - 1;

            while (lo <= hi)
            {
                int i = (lo + hi) / 2;
                if (infos[i].RectTop + offsetTop < viewHeight)
                    lo = i + 1;
                else
                    hi = i - 1;
            }

            lastVisible = hi;
            // When no child overlaps the view, the method returns early and the old index stays as
            // it was.
            if (firstVisible > lastVisible)
                return;
            // A single visible child is taken only when it shows more than half the view width or
            // more than half its own width. For example, with viewWidth 1000 and a child spanning
            // -300..500 (width 800), w = 500 - 0 = 500, which is more than 400, so the child is
            // taken.
            if (firstVisible == lastVisible)
            {
                LayoutItem info = infos[firstVisible];
                float w = Math.Min(info.RectRight + offsetLeft, viewWidth) - Math.Max(info.RectLeft + offsetLeft, 0f);
                if (w > viewWidth / 2f || w > info.RectWidth / 2f)
                    idx = firstVisible;
            }
            else
            {
                // runStart..runEnd is the run of children whose row shows more than half the view height or
                // more than half its own height. Starting at -1 and -2 keeps that run empty, so
                // the loops below do nothing when no row qualifies.
                int runStart = -1;
                int runEnd = -2;
                float lastTop = float.MaxValue;

                for (int i = firstVisible; i <= lastVisible; ++i)
                {
                    LayoutItem info = infos[i];
                    // A child with the same top as the one before sits in the same row and takes
                    // that row's verdict. It extends runEnd only while the run is unbroken, and once a
                    // qualifying run has ended the scan stops.
                    if (info.RectTop == lastTop)
                    {
                        if (runEnd == i - 1)
                            runEnd = i;
                        else if (runEnd >= 0)
                            break;
                        continue;
                    }
                    lastTop = info.RectTop;
                    // h is the visible height of the row. For example, with viewHeight 800 and a
                    // row from 600 to 1400 (height 800), h = 800 - 600 = 200. That is not more
                    // than 400 on either test, so the row does not qualify.
                    float h = Math.Min(info.RectBottom + offsetTop, viewHeight) - Math.Max(lastTop + offsetTop, 0f);
                    if (h > viewHeight / 2f || h > info.RectHeight / 2f)
                    {
                        if (runStart < 0)
                            runStart = i;
                        runEnd = i;
                    }
                }
                
                bool found = false;
                // If the previous page is inside the run and still shows enough width, it is kept,
                // so the index does not jump among pages of the same qualifying rows.
                if (idx >= runStart && idx <= runEnd)
                {
                    LayoutItem info = infos[idx];
                    float w = Math.Min(info.RectRight + offsetLeft, viewWidth) - Math.Max(info.RectLeft + offsetLeft, 0f);
                    if (w > viewWidth / 2f || w > info.RectWidth / 2f)
                        found = true;
                }

                if (!found)
                {
                    // Otherwise the first child in the run that shows enough width wins. If none
                    // does, idx keeps the clamped previous position.
                    for (int i = runStart; i <= runEnd; ++i)
                    {
                        LayoutItem info = infos[i];
                        float w = Math.Min(info.RectRight + offsetLeft, viewWidth) - Math.Max(info.RectLeft + offsetLeft, 0f);
                        if (w > viewWidth / 2f || w > info.RectWidth / 2f)
                        {
                            idx = i;
                            break;
                        }
                    }
                }
            }

            // The child position is turned back into a page set index.
            idx += firstLaidOutIndex;

            if (currentPageIndex != idx)
            {
                currentPageIndex = idx;
                OnPropertyChanged("PageIndex");
            }
        }

        #region ** Outline Pad

        internal FillerItem OutlineView
        {
            get { return outlineView; }
        }

        internal OutlineController OutlineContentView
        {
            get { return highlightManager; }
        }

        internal VerticalLayout OutlineScrollBar
        {
            get { return outlineScrollBar; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the Outlines panel can be viewed in this viewer control.
        /// </summary>
        [C1Description("C1FlexViewerPane.CanShowOutlines", "Indicates if the Outlines panel can be displayed.")]
        [C1Category("Outlines")]
        [DefaultValue(true)]
        public bool CanShowOutlines
        {
            get 
            {
                return canShowOutlines; 
            }
            set
            {
                // Flipping the flag changes panel visibility only when the document has outlines
                // and ShowOutlines is set. Otherwise only the stored value changes.
                if (canShowOutlines != value)
                {
                    canShowOutlines = value;
                    if (HasOutlines && ShowOutlines)
                        OutlinePanelVisible = value;
                    OnPropertyChanged("CanShowOutlines");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the Outlines panel should be displayed initially.
        /// </summary>
        [C1Description("C1FlexViewerPane.ShowOutlines", "Indicates if the Outlines panel should be displayed whenever possible.")]
        [C1Category("Outlines")]
        [DefaultValue(false)]
        public bool ShowOutlines
        {
            get 
            { 
                return showOutlines; 
            }
            set
            {
                if (showOutlines != value)
                {
                    showOutlines = value;
                    // Panel visibility follows only when outlines exist and CanShowOutlines allows
                    // them, so the stored flag can be true while the panel stays hidden.
                    if (HasOutlines && CanShowOutlines)
                        OutlinePanelVisible = value;
                    OnPropertyChanged("ShowOutlines");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the Outlines panel is displayed.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public bool OutlinePanelVisible
        {
            get 
            {
                return outlinePanelVisible; 
            }
            internal set
            {
                if (outlinePanelVisible != value)
                {
                    outlinePanelVisible = value;

                    // Cast to GridLayoutEngine, so RootPanel must hold a grid. Near uses slots 2,
                    // 3 and 4 and far uses 9, 10 and 8, matching the cells set in
                    // BuildOutlinePanels and OutlinePanelAlignment.
                    var dock = (GridLayoutEngine)base.RootPanel.Content;
                    bool isLeft = outlinePanelAlignment == FlexViewerPanelAlignment.Near;

                    // Hiding saves the tree's scroll ratio. restoreOutlineScroll tells LayoutPages to
                    // restore it once the panel is shown again.
                    if (!value)
                    {
                        savedOutlineScrollRatio = outlineView.ScrollRatio;
                        restoreOutlineScroll = true;
                        outlineView.IsParticipating = false;
                        outlineScrollBar.IsParticipating = false;
                        outlineSplitter.IsParticipating = false;

                        // The slot sizes removed here are the same three that the show branch
                        // sets, so hiding and showing leave the grid as it was.
                        dock.RemoveRowSize(isLeft ? 2 : 9);
                        dock.RemoveRowSize(isLeft ? 3 : 10);
                        dock.RemoveRowSize(isLeft ? 4 : 8);

                        // Focus is handed to the page scroller, or in thumbnail view to the
                        // thumbnail scroller.
                        if (!ThumbViewActive)
                            scrollController.TryActivate();
                        else
                            thumbScroller.TryActivate();
                    }
                    else
                    {
                        // The scrollbar joins the layout only once PackageInitialized holds. The
                        // tree and splitter join regardless.
                        if (PackageInitialized)
                            outlineScrollBar.IsParticipating = true;

                        outlineView.IsParticipating = true;
                        outlineSplitter.IsParticipating = true;

                        // The width comes from OutlinePanelWidth, so a width set while the panel
                        // was hidden takes effect here.
                        dock.SetRowSize(isLeft ? 2 : 9, OutlinePanelWidth);
                        dock.SetRowSize(isLeft ? 3 : 10, SystemInformation.VerticalScrollBarWidth / ScreenMetrics.ScaleFactor);
                        dock.SetRowSize(isLeft ? 4 : 8, SplitterWidth);

                        // The tree is built only on the first show, and savedOutlineScrollRatio is reset to 0.
                        // Later shows reuse the existing items.
                        if (hasPages && outlineView.Content == null)
                        {
                            RebuildOutlineItems();
                            outlineView.Content = highlightManager;
                            savedOutlineScrollRatio = 0.0f;
                        }

                        // The tree controller is activated each time the panel is shown.
                        highlightManager.TryActivate();
                    }

                    OnPropertyChanged("OutlinePanelVisible");
                }
            }
        }

        /// <summary>
        /// Gets or sets the alignment mode of the Outlines panel.
        /// </summary>
        [C1Description("C1FlexViewerPane.OutlinePanelAlignment", "Specifies the alignment for the Outlines panel.")]
        [C1Category("Outlines")]
        [DefaultValue(FlexViewerPanelAlignment.Far)]
        public FlexViewerPanelAlignment OutlinePanelAlignment
        {
            get 
            {
                return outlinePanelAlignment; 
            }
            set
            {
                if (outlinePanelAlignment != value)
                {
                    // A visible panel is hidden through ShowOutlines before its cells move and
                    // shown again afterwards. This way the slot sizes are removed on the old side
                    // and set on the new one, and ShowOutlines raises its own notifications twice
                    // along the way.
                    bool old = OutlinePanelVisible;
                    if (old)
                        ShowOutlines = false;

                    outlinePanelAlignment = value;

                    var dock = (GridLayoutEngine)base.RootPanel.Content;
                    bool isLeft = value == FlexViewerPanelAlignment.Near;
                    // Only the cells move here. The slot sizes for a hidden panel are set when it
                    // is next shown.
                    dock.UpdateCell(outlineView, 0, isLeft ? 2 : 9);
                    dock.UpdateCell(outlineScrollBar, 0, isLeft ? 3 : 10);
                    dock.UpdateCell(outlineSplitter, 0, isLeft ? 4 : 8);

                    if (old)
                        ShowOutlines = true;

                    OnPropertyChanged("OutlinePanelAlignment");
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of the Outline panel.
        /// </summary>
        [C1Description("C1FlexViewerPane.OutlinePanelWidth", "Specifies the width of the outline panel.")]
        [C1Category("Outlines")]
        [DefaultValue(190)]
        public int OutlinePanelWidth
        {
            get 
            {
                return outlinePanelWidth;
            }
            set
            {
                // Values below DefaultRasterDpi are raised to it before the comparison, so setting
                // a smaller width can leave the property unchanged and raise no event.
                if (value < DefaultRasterDpi)
                    value = DefaultRasterDpi;
                if (outlinePanelWidth != value)
                {
                    outlinePanelWidth = value;
                    // While hidden, only the stored width changes. The show branch of
                    // OutlinePanelVisible reads it later.
                    if (OutlinePanelVisible)
                    {
                        var dock = (GridLayoutEngine)base.RootPanel.Content;
                        bool isLeft = outlinePanelAlignment == FlexViewerPanelAlignment.Near;
                        dock.SetRowSize(isLeft ? 2 : 9, value);
                    }

                    OnPropertyChanged("OutlinePanelWidth");
                }
            }
        }

        /// <summary>
        /// Gets or sets the amount of spacing to the right of the outline text, in pixels.
        /// </summary>
        [C1Description("C1FlexViewerPane.OutlineRightPadding", "The amount of spacing to the right of the outline text.")]
        [C1Category("Outlines")]
        [DefaultValue(6)]
        public int OutlineRightPadding
        {
            get 
            {
                return outlineRightPadding;
            }
            set
            {
                if (outlineRightPadding != value)
                {
                    outlineRightPadding = value;
                    OnPropertyChanged("OutlineRightPadding");
                    // The notification is raised first and the tree layout is requested
                    // afterwards.
                    highlightManager.RequestLayout();
                }
            }
        }

        /// <summary>
        /// Gets or sets the amount of spacing to the above and below of the outline text.
        /// </summary>
        [C1Description("C1FlexViewerPane.OutlineVerticalPadding", "The amount of spacing above and below the outline text.")]
        [C1Category("Outlines")]
        [DefaultValue(10)]
        public int OutlineVerticalPadding
        {
            get 
            {
                return outlineVerticalPadding;
            } 
            set
            {
                if (outlineVerticalPadding != value)
                {
                    outlineVerticalPadding = value;
                    OnPropertyChanged("OutlineVerticalPadding");
                    highlightManager.RequestLayout();
                }
            }
        }

        /// <summary>
        /// Gets or sets the amount of horizontal spacing before the text of the root node 
        /// in the outline tree, in pixels.
        /// </summary>
        [C1Description("C1FlexViewerPane.OutlineIndent_0", "The amount of horizontal spacing before the text of the root node in the outline tree.")]
        [C1Category("Outlines")]
        [DefaultValue(10)]
        public int OutlineIndent_0
        {
            get 
            { 
                return outlineIndent0; 
            } 
            set
            {
                if (outlineIndent0 != value)
                {
                    outlineIndent0 = value;
                    // Indent changes go through UpdateIndents on the tree controller rather than a
                    // layout request, and they notify afterwards.
                    highlightManager.UpdateIndents();
                    OnPropertyChanged("OutlineIndent_0");
                }
            }
        }

        /// <summary>
        /// Gets or sets the amount of horizontal spacing before the text of the first nested node 
        /// in the outline tree, in pixels.
        /// </summary>
        [C1Description("C1FlexViewerPane.OutlineIndent_1", "The amount of horizontal spacing before the text of the first nested node in the outline tree.")]
        [C1Category("Outlines")]
        [DefaultValue(40)]
        public int OutlineIndent_1
        {
            get 
            { 
                return outlineIndent1; 
            } 
            set
            {
                if (outlineIndent1 != value)
                {
                    outlineIndent1 = value;
                    highlightManager.UpdateIndents();
                    OnPropertyChanged("OutlineIndent_1");
                }
            }
        }

        /// <summary>
        /// Gets or sets the horizontal offset of the node text withinthe outline tree.
        /// </summary>
        [C1Description("C1FlexViewerPane.OutlineIndentStep", "The horizontal offset of the nested node text in the outline tree.")]
        [C1Category("Outlines")]
        [DefaultValue(20)]
        public int OutlineIndentStep
        {
            get 
            { 
                return outlineIndentStep; 
            } 
            set
            {
                if (outlineIndentStep != value)
                {
                    outlineIndentStep = value;
                    highlightManager.UpdateIndents();
                    OnPropertyChanged("OutlineIndentStep");
                }
            }
        }

        /// <summary>
        /// Gets or sets the gap between vertical line and the text in nested nodes
        /// of outline tree, in pixels.
        /// </summary>
        [C1Description("C1FlexViewerPane.OutlineLineGap", "The gap between the vertical line and text in nested nodes of the outline tree.")]
        [C1Category("Outlines")]
        [DefaultValue(10)]
        public int OutlineLineGap
        {
            get 
            { 
                return outlineLineGap; 
            } 
            set
            {
                if (outlineLineGap != value)
                {
                    outlineLineGap = value;
                    OnPropertyChanged("OutlineLineGap");
                    // Like the other padding setters, this notifies first and then requests a tree
                    // layout.
                    highlightManager.RequestLayout();
                }
            }
        }

        /// <summary>
        /// Creates the outline tree host, its scrollbar and its splitter, and places them in the
        /// grid on the side given by outlinePanelAlignment. All three start out not participating.
        /// outlineView gets no content here, because OutlinePanelVisible attaches highlightManager
        /// on the first show that has pages.
        /// </summary>
        private void BuildOutlinePanels(GridLayoutEngine parent)
        {
            outlineScrollBar = new VerticalLayout();
            outlineScrollBar.IsOpen = false;
            outlineScrollBar.IsParticipating = false;
            outlineScrollBar.ScrollChanged += OnOutlineTreeScrolled;

            outlineView = new FillerItem();
            outlineView.BackgroundColor = new ColorF(OutlineAreaBackColor);
            outlineView.HasBorder = false;
            outlineView.ContentAlignment = global::Alignment.Stretch;
            outlineView.IsParticipating = false;
            outlineView.ShowFocusFrame = false;
            // ViewportChanged and ScrollSettingsChanged keep the separate scrollbar in step with
            // the tree. ScrollChanged drives the tree from the bar.
            outlineView.ViewportChanged += OnOutlineLayoutScrolled;
            outlineView.ScrollSettingsChanged += OnOutlineLayoutResized;

            bool isLeft = outlinePanelAlignment == FlexViewerPanelAlignment.Near;
            parent.SetCell(outlineView, 0, isLeft ? 2 : 9);
            parent.SetMergedSpan(outlineView, 3, 1);

            highlightManager = new OutlineController(this);
            highlightManager.Direction = global::FlowDirection.Vertical;
            highlightManager.Alignment = global::Alignment.Stretch;
            // The scrollbar targets the tree controller, while the value it reports is written
            // into outlineView.ScrollTop by OnOutlineTreeScrolled.
            outlineScrollBar.ScrollTarget = highlightManager;

            parent.SetCell(outlineScrollBar, 0, isLeft ? 3 : 10);
            parent.SetMergedSpan(outlineScrollBar, 3, 1);

            outlineSplitter = new PanelSplitter(false);
            outlineSplitter.IsParticipating = false;
            parent.SetCell(outlineSplitter, 0, isLeft ? 4 : 8);
            parent.SetMergedSpan(outlineSplitter, 3, 1);
        }

        /// <summary>
        /// isOutlineBarSyncing blocks OnOutlineTreeScrolled while the scrollbar is updated here, so
        /// setting Value does not write back into outlineView.
        /// </summary>
        private void OnOutlineLayoutResized(object sender, EventArgs e)
        {
            isOutlineBarSyncing = true;
            // A tree that does not need scrolling closes the bar instead of updating its range.
            if (!outlineView.IsScrollable)
                outlineScrollBar.IsOpen = false;
            else
            {
                outlineScrollBar.IsOpen = true;
                // For example, 2000 units of content in a 500-unit view give Maximum 2000 and
                // LargeChange 500, so one page step moves a quarter of the range.
                outlineScrollBar.Maximum = outlineView.ContentHeight;
                outlineScrollBar.LargeChange = outlineView.RectHeight;
                outlineScrollBar.SmallChange = outlineView.LineHeight;
                outlineScrollBar.Value = outlineView.ScrollTop;
            }
            isOutlineBarSyncing = false;
        }

        /// <summary>
        /// Skipped while the scrollbar is driving the scroll, which avoids a feedback loop.
        /// isOutlineBarSyncing stops the opposite echo.
        /// </summary>
        private void OnOutlineLayoutScrolled(object sender, EventArgs e)
        {
            if (!isOutlineScrollingFromBar)
            {
                isOutlineBarSyncing = true;
                if (outlineView.IsScrollable)
                    outlineScrollBar.Value = outlineView.ScrollTop;
                isOutlineBarSyncing = false;
            }
        }

        /// <summary>
        /// Copies the bar's new value into the tree. isOutlineScrollingFromBar makes
        /// OnOutlineLayoutScrolled skip writing that value back to the bar.
        /// </summary>
        private void OnOutlineTreeScrolled(object sender, ScrollChangeArgs e)
        {
            if (!isOutlineBarSyncing)
            {
                isOutlineScrollingFromBar = true;
                outlineView.ScrollTop = e.NewValue;
                isOutlineScrollingFromBar = false;
            }
        }

        /// <summary>
        /// Builds up outline nodes from document.
        /// </summary>
        private void RebuildOutlineItems()
        {
            // Layouts are released and the list cleared before the tree is refilled, so a rebuild
            // starts from an empty flat list.
            highlightManager.ReleaseLayouts();
            OwnedItemCollection items = highlightManager.Children;
            items.Clear();
            foreach (OutlineNode node in currentSource.Document.Outlines)
            {
                var child = node.HasChildren;
                // The tree is flattened depth first, and each item records its level and its
                // position in the flat list. For example, a root A with children B and C, followed
                // by a root D, gives A(0, 0), B(1, 1), C(1, 2) and D(0, 3).
                items.Add(new OutlineNodeItem(0, items.Count, child, node.Caption, node.LinkTarget));
                if (child)
                    AddOutlineChildren(node, items, 1);
            }
        }

        /// <summary>
        /// Recurses once per nesting level, so the recursion depth equals the outline depth.
        /// </summary>
        private void AddOutlineChildren(OutlineNode node, OwnedItemCollection items, int level)
        {
            foreach (OutlineNode p in node.Children)
            {
                var child = p.HasChildren;
                // items.Count is read before Add, so it is the new item's index in the flat list.
                items.Add(new OutlineNodeItem(level, items.Count, child, p.Caption, p.LinkTarget));
                if (child)
                    AddOutlineChildren(p, items, level + 1);
            }
        }

        #endregion

        #region ** DragMove Pad

        internal C1DXGraphics DxGraphics
        {
            get { return dxGraphics; }
        }

        protected override void CreateDeviceResources()
        {
            base.CreateDeviceResources();
            // Wraps the host's render target, its bounds and its factories in a C1DXGraphics, with
            // a null device context.
            DirectRenderHost host = this;
            dxGraphics = new C1DXGraphics((C1.Util.DX.Direct2D.DeviceContext)null, host.RenderTarget, host.RenderTargetBounds, host.D2DFactory, host.DWriteFactory);
        }

        protected override void DiscardDeviceResources()
        {
            // The wrapper is disposed and cleared before base discards the resources it wraps. The
            // null check lets a discard run without a prior create.
            if (dxGraphics != null)
            {
                dxGraphics.Dispose();
                dxGraphics = null;
            }
            base.DiscardDeviceResources();
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The control defaults to 400 x 250.
        /// </summary>
        protected override Size DefaultSize { get { return new Size(400, 250); } }

        #endregion

        #region Protected

        protected override bool ScaleChildren { get { return false; } }

        /// <summary>
        /// Child controls are not scaled by the base, so the input panel is scaled here explicitly.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            TextInputPanel.Scale(factor);
        }

        #endregion

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Cursor Cursor
        {
            get
            {
                // Drag and pan modes map to the matching system cursors.
                switch (base.MouseFlags)
                {
                    case CursorMode.Move2D: return Cursors.NoMove2D;
                    case CursorMode.MoveHoriz: return Cursors.NoMoveHoriz;
                    case CursorMode.MoveVert: return Cursors.NoMoveVert;
                    case CursorMode.PanEast: return Cursors.PanEast;
                    case CursorMode.PanNE: return Cursors.PanNE;
                    case CursorMode.PanNorth: return Cursors.PanNorth;
                    case CursorMode.PanNW: return Cursors.PanNW;
                    case CursorMode.PanSE: return Cursors.PanSE;
                    case CursorMode.PanSouth: return Cursors.PanSouth;
                    case CursorMode.PanSW: return Cursors.PanSW;
                    case CursorMode.PanWest: return Cursors.PanWest;
                    default:
                        // In every other mode, the Level of the item holding mouse capture is cast
                        // to FlexViewerCursor, and with no such item the value 0 is used. The
                        // setter changes only the Default entry, so reading the property back can
                        // return a different cursor.
                        LayoutItem part = base.MouseTrapper;
                        var cursor = (FlexViewerCursor)(part != null ? part.Level : 0);
                        return customCursors[cursor];
                }
            }
            set
            {
                customCursors[FlexViewerCursor.Default] = value;
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            // restore is true, so focus returns to the child saved in OnLostFocus when there is
            // one.
            FocusActivePane(true);
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            // Saved here so that OnGotFocus can reactivate the same child.
            lastFocusedChild = base.FocusedChild;
            base.OnLostFocus(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // Hover state is cleared when the pointer leaves the control.
            ClearHoverState();
            base.OnMouseLeave(e);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            // Hiding forgets that child and clears activePaneFocused, so the next LayoutPages focuses
            // the active pane again.
            if (!Visible)
            {
                lastFocusedChild = null;
                activePaneFocused = false;
            }
            base.OnVisibleChanged(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Without PackageInitialized, the client area is cleared to ForeColor and the platform
            // message is drawn centred and wrapped in BackColor. The base paint still runs
            // afterwards.
            if (!PackageInitialized)
            {
                e.Graphics.Clear(ForeColor);
                TextFormatFlags flags = TextFormatFlags.WordBreak | TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter;
                TextRenderer.DrawText(e.Graphics, this.MiscStrings.RequiresWindows7PlatformUpdate, Font, this.ClientRectangle, BackColor, flags);
            }
            base.OnPaint(e);
        }

        /// <summary>
        /// Per-pass hook for the base layout. Step 0 can re-zoom and return early, and the pending
        /// target, input panel bounds and outline scroll restore are then left to a later call.
        /// </summary>
        internal override void LayoutPages(int step)
        {
            // On the first layout where hasPages holds, focus goes to the active pane once.
            if (!activePaneFocused && hasPages)
            {
                activePaneFocused = true;
                FocusActivePane(false);
            }

            RectF rect;

            // Zoom fitting runs only on step 0 and only in page view. isZoomFitting is set
            // around each ZoomTo call.
            if (step == 0 && !ThumbViewActive)
            {
                bool zoomUpdated = false;
                if (ZoomMode == FlexViewerZoomMode.ActualSize)
                {
                    isZoomFitting = true;
                    zoomUpdated = pageRenderer.ZoomTo(1f);
                    isZoomFitting = false;
                }
                else if (ZoomMode == FlexViewerZoomMode.WholePage)
                {
                    var infos = scrollController.Children;
                    if (infos.Count > 0 && !scrollController.IsHidden)
                    {
                        FillerItem viewport = pageRenderer;
                        // Fits the widest extent. For example, a viewport 800 wide with content
                        // 1500 wide and a frame 100 wide gives 800 / 1600 = 0.5.
                        float scale = viewport.ScaledWidth / (scrollController.ScaledWidth + viewport.FrameSize.Width);

                        // Paged layout also fits the whole height. Continuous layout instead fits
                        // each visible child's height, so the tallest page decides the scale.
                        if (!continuous)
                        {
                            float hScale = viewport.ScaledHeight / (scrollController.ScaledHeight + viewport.FrameSize.Height);
                            if (scale > hScale)
                                scale = hScale;
                        }
                        else
                        {
                            for (int i = 0; i < infos.Count; ++i)
                            {
                                LayoutItem info = infos[i];
                                if (info.IsHidden)
                                    continue;
                                float wScale = viewport.ScaledHeight / (info.ScaledHeight + viewport.FrameSize.Height);
                                if (scale > wScale)
                                    scale = wScale;
                            }
                        }

                        isZoomFitting = true;
                        zoomUpdated = viewport.ZoomTo(scale);
                        isZoomFitting = false;
                    }
                }
                else if (ZoomMode == FlexViewerZoomMode.PageWidth && hasPages && !scrollController.IsHidden)
                {
                    FillerItem viewport = pageRenderer;
                    isZoomFitting = true;
                    zoomUpdated = viewport.ZoomTo(viewport.ScaledWidth / (scrollController.ScaledWidth + viewport.FrameSize.Width));
                    isZoomFitting = false;
                }

                // A changed zoom returns here, skipping the rest of this pass.
                if (zoomUpdated)
                    return;
            }

            if (parameterSlot.IsParticipating && TryGetItemBounds(parameterSlot, false, out rect))
                inputPanel.SetBounds((int)(rect.Left + 0.5f), (int)(rect.Top + 0.5f), (int)(rect.Width + 0.5f), (int)(rect.Height + 0.5f));

            if (!ThumbViewActive)
            {
                // pendingTarget is consumed only once pages exist, and it is cleared before the
                // call because ScrollToPageView or ApplyViewPosition may park a new target in it.
                if (pendingTarget != null && hasPages)
                {
                    PageView view = pendingTarget;
                    pendingTarget = null;
                    if (view.IsRectangle)
                        ScrollToPageView(view);
                    else
                        ApplyViewPosition(view, false, null);
                }
                if (ownerViewer != null)
                    ownerViewer.UpdateState();
            }
            else
            {
                // In thumbnail view a pending target reduces to its page index. pendingPageIndex
                // -1 means there is nothing to select.
                if (pendingTarget != null)
                {
                    pendingPageIndex = pendingTarget.PageIndex;
                    pendingTarget = null;
                }
                if (pendingPageIndex >= 0)
                {
                    int i = pendingPageIndex;
                    pendingPageIndex = -1;
                    thumbScroller.SelectedIndex = i;
                    ScrollThumbToIndex(i);
                }
            }
            
            // The ratio saved when the panel was hidden is applied on the first pass after it is
            // shown again, and only once.
            if (OutlinePanelVisible && restoreOutlineScroll)
            {
                restoreOutlineScroll = false;
                outlineView.ScrollRatio = savedOutlineScrollRatio;
            }

            base.LayoutPages(step);
        }

        /// <summary>
        /// Restores the focus to the last focused item or to the active pane.
        /// </summary>
        internal void FocusActivePane(bool restore)
        {
            // With restore set, a remembered child wins. Otherwise the thumbnail manager or the
            // page grid is activated, depending on the view.
            if (restore && lastFocusedChild != null)
            {
                lastFocusedChild.TryActivate();
                return;
            }
            if (ThumbViewActive)
            {
                ThumbManager.TryActivate();
                return;
            }
            PageGrid.TryActivate();
        }

        internal C1InputPanel TextInputPanel
        {
            get { return inputPanel; }
        }

        internal InputButton ApplyButton
        {
            get { return applyButton; }
        }

        [C1Description("C1FlexViewerPane.CanShowParameters", "Indicates if the Parameters panel can be displayed.")]
        [C1Category("Parameters")]
        [DefaultValue(true)]
        public bool CanShowParameters
        {
            get 
            { 
                return canShowParameters; 
            }
            set
            {
                if (canShowParameters != value)
                {
                    canShowParameters = value;
                    // Like CanShowOutlines, this changes visibility only when parameters exist and
                    // ShowParameters is set, and it focuses the input panel when it shows it.
                    if (HasParameters && ShowParameters)
                    {
                        ParamPanelVisible = value;
                        if (value)
                            inputPanel.Focus();
                    }
                    OnPropertyChanged("CanShowParameters");
                }
            }
        }

        [C1Description("C1FlexViewerPane.ShowParameters", "Indicates if the Parameters panel should be displayed whenever possible.")]
        [C1Category("Parameters")]
        [DefaultValue(false)]
        public bool ShowParameters
        {
            get 
            { 
                return showParameters; 
            }
            set
            {
                if (showParameters != value)
                {
                    showParameters = value;
                    if (HasParameters && CanShowParameters)
                    {
                        // Showing the panel also moves keyboard focus to the input panel.
                        ParamPanelVisible = value;
                        if (value)
                            inputPanel.Focus();
                    }
                    OnPropertyChanged("ShowParameters");
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ParamPanelVisible
        {
            get 
            { 
                return paramPanelVisible; 
            }
            internal set
            {
                if (paramPanelVisible != value)
                {
                    paramPanelVisible = value;

                    var dock = (GridLayoutEngine)base.RootPanel.Content;
                    bool isLeft = paramPanelAlignment == FlexViewerPanelAlignment.Near;
                    // On the far side, FarParamSplitterColumn and FarParamPanelColumn serve as the grid indices.
                    if (!value)
                    {
                        // The C1InputPanel is a real child control, so it is hidden directly as
                        // well as taken out of the layout.
                        inputPanel.Visible = false;
                        parameterSlot.IsParticipating = false;
                        parameterSplitter.IsParticipating = false;

                        // Near uses slots 0 for the panel and 1 for the splitter, matching
                        // BuildParamPanels and ParamPanelAlignment.
                        dock.RemoveRowSize(isLeft ? 1 : FarParamSplitterColumn);
                        dock.RemoveRowSize(isLeft ? 0 : FarParamPanelColumn);

                        // Focus goes back to the page scroller or, in thumbnail view, to the
                        // thumbnail scroller.
                        if (!ThumbViewActive)
                            scrollController.TryActivate();
                        else
                            thumbScroller.TryActivate();
                    }
                    else
                    {
                        // The input control is made visible only once PackageInitialized holds,
                        // while its slot and splitter join the layout regardless.
                        if (PackageInitialized)
                            inputPanel.Visible = true;

                        parameterSlot.IsParticipating = true;
                        parameterSplitter.IsParticipating = true;

                        dock.SetRowSize(isLeft ? 0 : FarParamPanelColumn, ParamPanelWidth);
                        dock.SetRowSize(isLeft ? 1 : FarParamSplitterColumn, SplitterWidth);
                    }

                    OnPropertyChanged("ParamPanelVisible");
                }
            }
        }

        [C1Description("C1FlexViewerPane.ParamPanelAlignment", "Specifies the alignment for the Parameters panel.")]
        [C1Category("Parameters")]
        [DefaultValue(FlexViewerPanelAlignment.Near)]
        public FlexViewerPanelAlignment ParamPanelAlignment
        {
            get 
            { 
                return paramPanelAlignment; 
            }
            set
            {
                if (paramPanelAlignment != value)
                {
                    // As with the outline panel, a visible panel is hidden before its cells move
                    // and shown again afterwards, so the slot sizes follow the new side.
                    bool old = ParamPanelVisible;
                    if (old)
                        ShowParameters = false;

                    paramPanelAlignment = value;

                    var dock = (GridLayoutEngine)base.RootPanel.Content;
                    bool isLeft = value == FlexViewerPanelAlignment.Near;
                    dock.UpdateCell(parameterSplitter, 0, isLeft ? 1 : FarParamSplitterColumn);
                    dock.UpdateCell(parameterSlot, 0, isLeft ? 0 : FarParamPanelColumn);

                    if (old)
                        ShowParameters = true;

                    OnPropertyChanged("ParamPanelAlignment");
                }
            }
        }

        [C1Description("C1FlexViewerPane.ParamPanelWidth", "Specifies the width of the Parameters panel.")]
        [C1Category("Parameters")]
        [DefaultValue(190)]
        public int ParamPanelWidth
        {
            get 
            { 
                return paramPanelWidth; 
            }
            set
            {
                // Values below DefaultWidthLimit are raised to it, so a smaller width can leave
                // the property unchanged.
                if (value < DefaultWidthLimit)
                    value = DefaultWidthLimit;
                if (paramPanelWidth != value)
                {
                    paramPanelWidth = value;
                    // While hidden, only the stored width changes, and the show branch of
                    // ParamPanelVisible reads it later.
                    if (ParamPanelVisible)
                    {
                        var dock = (GridLayoutEngine)base.RootPanel.Content;
                        bool isLeft = paramPanelAlignment == FlexViewerPanelAlignment.Near;
                        dock.SetRowSize(isLeft ? 0 : FarParamPanelColumn, value);
                    }

                    OnPropertyChanged("ParamPanelWidth");
                }
            }
        }

        #region ** AppearancePad

        /// <summary>
        /// The input panel is a child control that stays hidden until ParamPanelVisible shows it.
        /// LayoutPages places it over the bounds of parameterSlot.
        /// </summary>
        private void BuildParamPanels(GridLayoutEngine parent)
        {
            // The editor list starts empty. The font and layout handlers below walk whatever
            // editors it holds.
            parameterEditors = new List<ParameterEditor>();

            inputPanel = new C1InputPanel();
            inputPanel.Visible = false;
            inputPanel.LayoutCompleted += OnParamLayoutCompleted;
            inputPanel.FontChanged += OnParamFontChanged;
            // Added to Controls so it paints as a child window of the pane.
            base.Controls.Add(inputPanel);

            parameterSplitter = new PanelSplitter(true);
            parameterSplitter.IsParticipating = false;
            bool isLeft = paramPanelAlignment == FlexViewerPanelAlignment.Near;
            parent.SetCell(parameterSplitter, 0, isLeft ? 1 : FarParamSplitterColumn);
            parent.SetMergedSpan(parameterSplitter, 3, 1);

            parameterSlot = new LayoutItem();
            parameterSlot.IsParticipating = false;
            parent.SetCell(parameterSlot, 0, isLeft ? 0 : FarParamPanelColumn);
            parent.SetMergedSpan(parameterSlot, 3, 1);
        }

        private void OnParamFontChanged(object sender, EventArgs e)
        {
            // Each editor is refreshed after a font change on the input panel.
            foreach (ParameterEditor item in parameterEditors)
                item.OnRefreshed();
        }

        private void OnParamLayoutCompleted(object sender, EventArgs e)
        {
            // The scroll panel width is turned into unscaled pixels, rounded, and the group indent
            // is taken off both sides. For example, 250 at factor 1.25 gives 200, and with
            // GroupIndent 10 the result is 180.
            int pixels = (int)(this.inputPanel.GetScrollPanelWidth() / ScreenMetrics.ScaleFactor + 0.5f);
            pixels -= this.inputPanel.GroupIndent * 2;
            // Editors and the apply button are resized only when the width actually changes, so
            // repeated layout passes do no extra work.
            if (parameterEditorWidth != pixels)
            {
                parameterEditorWidth = pixels;
                foreach (ParameterEditor item in parameterEditors)
                    item.SetWidth(pixels);
                applyButton.Width = pixels;
            }
        }

        #endregion AppearancePad
    }
}
