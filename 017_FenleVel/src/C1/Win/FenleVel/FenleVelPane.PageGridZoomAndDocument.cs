/*
 * Maps points between the screen, the page layout and single pages over a grid of page slots. It
 * works out zoom for each zoom mode and lays pages out again while keeping the current page in
 * place. It also runs the timer-driven mouse operations (pan, drag, select, rubber-band zoom,
 * margin resize) and swaps the shown document. pageGrid holds PageSlot objects by row and column,
 * with page indexes rising left to right and then down. firstRowIndex and visibleRowCount bound
 * the rows treated as visible. A document set while the pane is locked is kept in lastState and
 * applied by a 200 ms timer once the lock is gone.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.FenleVel;

namespace C1.Win.FenleVel
{
	public partial class FenleVelPane : Panel, INotifyPropertyChanged, System.ComponentModel.ISupportInitialize, C1.FenleVel.ICollectionOwner, C1.Win.Themes.Shared.IC1ThemeControl
	{
        /// <summary>
        /// In continuous mode any valid page index counts. Otherwise only the rows found by
        /// FindStartPageRows are searched: up to Rows rows, starting at the row that holds
        /// StartPageIdx. If the start page is not in the grid, the result is false.
        /// </summary>
        bool IsPageInCurrentRows(int pageIdx) {
            if (Continuous) return pageIdx >= 0 && pageIdx < Pages.Count;

            int row, count;
            FindStartPageRows(out row, out count);
            for (int i = row; i < row + count; i++) {
                for (int j = 0; j < pageGrid.GetLength(1); j++) {
                    PageSlot slot = pageGrid[i, j];
                    if (slot != null && slot.pageIndex == pageIdx) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Continuous mode treats every grid row as visible. Otherwise the range comes from
        /// FindStartPageRows, which gives firstRow -1 and a count of 0 when the start page is
        /// absent.
        /// </summary>
        void GetVisibleRows(out int firstRow, out int rowCount) {
            if (Continuous) {
                firstRow = 0;
                rowCount = pageGrid.GetLength(0);
                return;
            }
            FindStartPageRows(out firstRow, out rowCount);
        }

        /// <summary>
        /// Scans row by row for the slot holding StartPageIdx, and both loops stop at the first
        /// match. The count is Rows clamped to the rows that remain: with 10 grid rows, Rows 3 and
        /// the start page in row 8, the count is 2.
        /// </summary>
        void FindStartPageRows(out int firstRow, out int rowCount) {
            firstRow = -1;
            // rowCount first serves as the outer loop bound and is overwritten once the scan is
            // done.
            rowCount = pageGrid.GetLength(0);
            int colCount = pageGrid.GetLength(1);
            for (int i = 0; i < rowCount && firstRow == -1; i++) 
                for (int j = 0; j < colCount && firstRow == -1; j++) {
                    PageSlot slot = pageGrid[i, j];
                    if (slot != null && slot.pageIndex == StartPageIdx) firstRow = i;
                }
            if (firstRow != -1) rowCount = Math.Min(Rows, pageGrid.GetLength(0) - firstRow);
            else rowCount = 0;
        }

        /// <summary>
        /// The search relies on page indexes rising left to right and row by row. It starts at row
        /// pageIdx / columns, clamped to the last row: with 3 columns, page 7 starts at row 2. The
        /// forward scan stops at the first slot past pageIdx. The backward scan walks right to left and
        /// stops at the first slot below pageIdx. Both outs are -1 when the page is not in the grid.
        /// </summary>
        bool FindPageCell(int pageIdx, out int row, out int col) {
            int rowCount = pageGrid.GetLength(0);
            // With no rows, colCount is set to 0, which skips both scans and falls through to the
            // -1 result.
            int colCount = rowCount == 0 ? 0 : pageGrid.GetLength(1);
            if (colCount != 0) {
                int startRow = Math.Min(pageIdx / colCount, rowCount - 1);
                bool stop = false;
                for (row = startRow; row < rowCount && !stop; row++) {
                    for (col = 0; col < colCount; col++) {
                        PageSlot slot = pageGrid[row, col];
                        if (slot != null) {
                            if (slot.pageIndex == pageIdx) return true;
                            if (slot.pageIndex > pageIdx) {
                                stop = true;
                                break;
                            }
                        }
                    }
                }
                // The backward scan begins one row above startRow, because startRow itself was
                // already covered by the forward scan. It finds pages that sit earlier in the grid
                // than the guessed row.
                stop = false;
                for (row = startRow - 1; row >= 0 && !stop; row--) {
                    for (col = colCount - 1; col >= 0; col--) {
                        PageSlot slot = pageGrid[row, col];
                        if (slot != null) {
                            if (slot.pageIndex == pageIdx) return true;
                            if (slot.pageIndex < pageIdx) {
                                stop = true;
                                break;
                            }
                        }
                    }
                }
            }
            // Out parameters must be assigned on every path. The loops leave them at their end
            // values, so they are reset to -1 here.
            row = col = -1;
            return false;
        }

        /// <summary>
        /// Searches the whole grid, not just the visible rows. Returns null when FindPageCell
        /// misses the page.
        /// </summary>
        PageSlot GetPageByIndex(int pageIdx) {
            int row, col;
            if (FindPageCell(pageIdx, out row, out col)) return pageGrid[row, col];
            return null;
        }

        /// <summary>
        /// Unlike GetPageByIndex, this searches only rows firstRowIndex through firstRowIndex +
        /// visibleRowCount - 1, so a page outside them gives null. RefreshPage uses the result to
        /// decide whether a repaint is needed.
        /// </summary>
        PageSlot GetVisiblePage(int pageIdx) {
            for (int i = firstRowIndex; i < firstRowIndex + visibleRowCount; i++) {
                for (int j = 0; j < pageGrid.GetLength(1); j++)
                    if (pageGrid[i, j] != null && pageGrid[i, j].pageIndex == pageIdx) return pageGrid[i, j];
            }
            return null;
        }

        /// <summary>
        /// Reverses PageToScreenPoint: subtracts the preview's position, divides by ZoomFactor,
        /// then removes the scroll and document offsets. Example: PreviewRectangle at (10,20), zoom
        /// 2, scroll offset (-50,0) and document offset (5,5). Then (110,40) gives (50+50-5,
        /// 10-0-5) = (95,5).
        /// </summary>
        PointF ToPageCoordinates(PointF pt) { // pt in screen
            pt.X -= PreviewRectangle.X;
            pt.Y -= PreviewRectangle.Y;
            // pt now offset from pic
            pt.X = (float)((pt.X / ZoomFactor) - previewScrollOffset.X - documentOffset.X);
            pt.Y = (float)((pt.Y / ZoomFactor) - previewScrollOffset.Y - documentOffset.Y);
            // pt now in page local coords
            return pt;
        }

        /// <summary>
        /// Each coordinate is rounded to the nearest integer, for the integer hit tests that take
        /// screen points.
        /// </summary>
        Point ToPageCoordinatesInt(Point pt) { // pt in screen
            return Point.Round(ToPageCoordinates(new PointF(pt.X, pt.Y)));
        }

        /// <summary>
        /// Adds the document and scroll offsets in layout units, applies the zoom, rounds, then
        /// shifts by PreviewRectangle's location. With the numbers from ToPageCoordinates, (95,5)
        /// maps back to (110,40).
        /// </summary>
        Point PageToScreenPoint(PointF pt) {
            Point screenPt = Point.Empty;
            screenPt.X = (int)Math.Round(ZoomFactor * (pt.X + documentOffset.X + previewScrollOffset.X));
            screenPt.Y = (int)Math.Round(ZoomFactor * (pt.Y + documentOffset.Y + previewScrollOffset.Y));
            screenPt.X += PreviewRectangle.X;
            screenPt.Y += PreviewRectangle.Y;
            return screenPt;
        }

        /// <summary>
        /// Both corners are converted separately, so the width is the difference of the rounded
        /// corners. Two rectangles that share an edge in layout units therefore share it on screen
        /// too.
        /// </summary>
        Rectangle PageToScreenRect(RectangleF rect) {
            Point topLeft = PageToScreenPoint(rect.Location);
            Point bottomRight = PageToScreenPoint(new PointF(rect.Right, rect.Bottom));
            return Rectangle.FromLTRB(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y);
        }

        /// <summary>
        /// Tests only the visible rows. On a hit it returns true with the slot's row and column. On
        /// a miss it returns false, with row and col set to the last slot scanned whose top lies
        /// above the point, or row 0 and col -1 when there is none.
        /// </summary>
        bool HitTestPage(Point pt, out int row, out int col) { // pt in screen
            row = col = -1;
            // With no rows or columns there is nothing to test, and both outs stay -1.
            if (pageGrid.GetLength(0) == 0 || pageGrid.GetLength(1) == 0) return false;
            pt = ToPageCoordinatesInt(pt); // screen -> physical layout
            int lastRow = 0;
            int lastCol = -1;
            int rowTop = 0;
            int firstRow = firstRowIndex, rowCount = visibleRowCount;
            for (row = firstRow; row < firstRow + rowCount; row++) {
                for (col = 0; col < pageGrid.GetLength(1); col++) {
                    PageSlot slot = pageGrid[row, col];
                    if (slot != null) {
                        if (slot.pageBounds.Contains(pt)) return true;
                        if (pt.Y > slot.pageBounds.Y) {
                            lastRow = row;
                            lastCol = col;
                        }
                        rowTop = col == 0 ? rowTop : (int)Math.Min(rowTop, slot.pageBounds.Y);
                    }
                }
                // Stops scanning once the point lies above the row's top value, since later rows
                // lie further down.
                if (pt.Y < rowTop) break;
                rowTop = 0;
            }
            // The recorded pair replaces the loop's end values, so a miss never leaves row past
            // the visible range.
            row = lastRow;
            col = lastCol;
            return false;
        }

        /// <summary>
        /// pt is in the slot's own page units. It is scaled by zoomScale, placed at the slot's
        /// bounds and origin in the layout, then zoomed onto the screen. With zoomScale 0.5, page x
        /// 100 sits 50 layout units past the slot's left edge plus origin.
        /// </summary>
        PointF PageToControlPoint(PageSlot slot, PointF pt) {
            pt.X = (float)(pt.X * slot.zoomScale);
            pt.Y = (float)(pt.Y * slot.zoomScale);
            pt.X += slot.pageBounds.X;
            pt.Y += slot.pageBounds.Y;
            pt.X += slot.pageOrigin.X;
            pt.Y += slot.pageOrigin.Y;
            pt.X += previewScrollOffset.X + documentOffset.X;
            pt.Y += previewScrollOffset.Y + documentOffset.Y;
            // Unlike PageToScreenPoint, the result is not rounded, so positions finer than a pixel
            // inside a page are kept.
            return new PointF((float)(pt.X * ZoomFactor) + PreviewRectangle.X, (float)(pt.Y * ZoomFactor) + PreviewRectangle.Y);
        }

        /// <summary>
        /// Gives the percentage of the slot's area inside the view, rounded to two decimals. A null
        /// slot, or a page outside the current rows, gives 0.
        /// </summary>
        double GetPageVisiblePercent(PageSlot slot) {
            if (slot == null || !IsPageInCurrentRows(slot.pageIndex)) return 0;
            // The preview size divided by the zoom gives the view in layout units, which is then
            // moved by the negated scroll offset. Example: a 400x300 preview at zoom 2 gives a
            // 200x150 view. If that view covers the top of a 200x300 page, the result is 50.
            RectangleF visibleArea = DrawingUtil.ZoomRect(new RectangleF(PointF.Empty, PreviewRectangle.Size), 1 / ZoomFactor);
            visibleArea.Offset(-previewScrollOffset.X, -previewScrollOffset.Y);
            // When the view and the page do not overlap, Intersect leaves an empty rectangle and
            // the result is 0.
            visibleArea.Intersect(slot.pageBounds);
            return Math.Round((visibleArea.Width * visibleArea.Height * 100) / (slot.pageBounds.Width * slot.pageBounds.Height), 2);
        }

        /// <summary>
        /// Continuous mode reports the full content height, starting at 0. Otherwise it adds up the
        /// tallest slot of each row from the start page's row down, and top is the smallest slot
        /// top plus documentOffset.Y. Gaps between rows are not counted. When the start page is
        /// missing, top stays int.MaxValue and height 0.
        /// </summary>
        void GetVerticalExtent(out int top, out int height) {
            if (Continuous) {
                top = 0;
                height = contentSize.Height;
                return;
            }
            int firstRow, rowCount;
            FindStartPageRows(out firstRow, out rowCount);
            int colCount = pageGrid.GetLength(1);
            top = int.MaxValue;
            height = 0;
            if (firstRow != -1) {
                for (int i = firstRow; i < firstRow + rowCount; ++i) {
                    int rowHeight = 0;
                    for (int j = 0; j < colCount; ++j) {
                        if (pageGrid[i, j] != null) {
                            top = (int)Math.Min(top, pageGrid[i, j].pageBounds.Y);
                            rowHeight = (int)Math.Max(rowHeight, pageGrid[i, j].pageBounds.Height);
                        }
                    }
                    height += rowHeight;
                }
                top += documentOffset.Y;
            }
        }

        // Non-public methods:

        void ApplyZoomMode() {
            // Starts from the current zoom, so Custom and any other unlisted mode leave it
            // unchanged. ActualSize forces 1. The width and page modes compute the zoom from
            // PreviewRectangle and the laid-out content.
            double zoom = ZoomFactor;
            float textLeft = 0;
            switch (zoomMode) {
                case ZoomModeEnum.ActualSize:
                    zoom = 1;
                    break;
                case ZoomModeEnum.PageWidth:
                case ZoomModeEnum.TextWidth:
                case ZoomModeEnum.WholePage:
                    // If nothing is laid out yet and no layout is running, a layout is scheduled.
                    // The zoom below still uses the current contentSize.
                    if (contentSize.IsEmpty && layoutDepth == 0) ScheduleLayout();
                    if (Pages.Count != 0 && (StartPageIdx >= 0 || StartPageIdx < Pages.Count)) {
                        if (zoomMode == ZoomModeEnum.TextWidth && !UseSmallHorizontalPadding) {
                            // TextWidth adds 2% of the text width as padding on each side. Text
                            // 500 wide gets 10 per side, so a preview 520 wide gives zoom 1.0.
                            // textLeft moves 10 to the left so that padding stays visible.
                            float textWidth = GetTextWidth(out textLeft);
                            float padding = textWidth * 0.02f;
                            zoom = (double)PreviewRectangle.Width / (textWidth + padding * 2);
                            textLeft -= padding;
                        } else {
                            // PageWidth and WholePage first fit the whole content width: a
                            // 600-wide preview over content 1200 wide gives 0.5. TextWidth also
                            // lands here when small horizontal padding is in use.
                            zoom = (double) PreviewRectangle.Width / contentSize.Width;
                            if (zoomMode == ZoomModeEnum.WholePage) {
                                // WholePage also fits the height: both side paddings, plus the
                                // gaps between Rows rows, plus Rows times the start page's height
                                // (one page in continuous mode). Example: side padding 10, gap 20,
                                // Rows 2 and a page 500 high give 20 + 20 + 1000 = 1040. A
                                // 520-high preview then caps the zoom at 0.5.
                                double totalHeight = SidesPadding.Height * 2 + (Continuous ? 0 : PagesPaddingCurr.Height * (Rows - 1));
                                PageSlot startSlot = GetPageByIndex(StartPageIdx);
                                if (startSlot != null) totalHeight += startSlot.pageBounds.Height * (Continuous ? 1 : Rows);
                                zoom = Math.Min(zoom, PreviewRectangle.Height / totalHeight);
                            }
                        }
                    }
                    break;
            }
            // A difference that rounds to zero at three decimals leaves ZoomFactor as it is. While
            // ZoomFactor is set, any handler that checks layoutDepth sees a nonzero depth;
            // OnLayoutPropertyChanged acts only at depth 0.
            if (Math.Round(zoom - ZoomFactor, 3) != 0) {
                layoutDepth++;
                ZoomFactor = zoom;
                layoutDepth--;
            }
            // Only TextWidth sets textLeft. Scrollbars have to match the new zoom before the view is
            // scrolled to put the text's left edge, minus padding, at the left of the view.
            if (textLeft != 0) {
                UpdateScrollBars(true);
                CenterDocument();
                SetScrollPosition(-textLeft, previewScrollOffset.Y, true);
            }
        }

        void RefreshLayout(bool rearrange, bool append) {
            // rearrange rebuilds page positions through ArrangePages, with append passed along.
            // Without it, only zoom, centering and scrollbars are redone. The start page index is
            // captured before anything moves, so the same page can be restored afterwards.
            int startPage = StartPageIdx;
            // Screen x of the start page's left edge before arranging. It is null when not
            // rearranging, at TextWidth, or when the page is not in the grid, because ?. makes the
            // whole lifted sum null.
            double? pageLeft = rearrange && zoomMode != ZoomModeEnum.TextWidth ? (GetPageByIndex(startPage)?.pageBounds.X + documentOffset.X + previewScrollOffset.X) * ZoomFactor : null;
            // previewScrollOffset holds floats, so the stored double is compared in float form.
            // Only on a match is the double substituted.
            double? pageTop = rearrange ? (GetPageByIndex(startPage)?.pageBounds.Y + documentOffset.Y + (previewScrollOffset.Y == (float)relayoutScrollOffsetY ? relayoutScrollOffsetY : previewScrollOffset.Y)) * ZoomFactor : null;
            if (rearrange) ArrangePages(append);
            double oldZoom = ZoomFactor;
            ApplyZoomMode(); // recalculate zoom
            CenterDocument();
            CenterSinglePage();
            // Compared after ApplyZoomMode and both centering calls, so any zoom change they made
            // counts.
            bool zoomChanged = !(oldZoom == ZoomFactor);
            // A changed zoom rebuilds the scrollbars. Otherwise the current scroll position is
            // applied again against the new layout. After a new layout, zoom changed or not, the
            // page that was current keeps its top and left edge where they showed in the view
            // (clamped), except the left edge at Text width, whose zoom puts the text's edge at
            // the left. When that makes another page current, that page is scrolled to and stays
            // current. While the view keeps the vertical offset a relayout set, the next one takes
            // the page's top from that offset unrounded, so a layout shown again gets back the very
            // offset it had (a history item of it finds the view where it recorded it).
            UpdateScrollBars(zoomChanged);
            PageSlot startSlot = GetPageByIndex(startPage);
            // When pageLeft or pageTop is null, ?? keeps the current offset on that axis.
            // relayoutScrollOffsetY records the vertical value passed. Example: page top 100 at
            // zoom 1 with document offset 0 and scroll -100 gives pageTop 0. If the page sits at
            // 120 after a relayout at zoom 2, the offset becomes 0/2 - 120 - 0 = -120.
            if (pageTop != null || !zoomChanged) SetScrollPosition(pageLeft / ZoomFactor - startSlot?.pageBounds.X - documentOffset.X ?? previewScrollOffset.X, relayoutScrollOffsetY = pageTop / ZoomFactor - startSlot?.pageBounds.Y - documentOffset.Y ?? previewScrollOffset.Y, true);
            if (rearrange && startSlot != null && TrySetStartPage(startPage)) {
                ScrollToPage(startSlot);
                TrySetStartPage(startPage);
            }
            // Repaints the whole control once all positions are settled.
            base.Invalidate();
        }

        /// <summary>
        /// A full relayout that rearranges the pages without appending. Property-change handlers
        /// and page refreshes use it.
        /// </summary>
        void RefreshLayoutDefault() {
            RefreshLayout(true, false);
        }

        /// <summary>
        /// When the page can be replaced in place, a repaint happens only if that page is in the
        /// visible rows. Otherwise the whole layout is rebuilt.
        /// </summary>
        void RefreshPage(int pageIdx) {
            if (TryReplaceSinglePage(pageIdx)) {
                if (GetVisiblePage(pageIdx) != null) {
                    Invalidate();
                }
            } else {
                RefreshLayoutDefault();
            }
        }

        /// <summary>
        /// Each column counts once, from its first page in the visible rows. Returns the distance
        /// between the text edges of the leftmost and rightmost occupied columns, with left set to the
        /// left edge in layout units. With no visible pages both values stay 0.
        /// </summary>
        float GetTextWidth(out float left) { // Returns text width, sets x coordinate
            // columnSeen is sized by Cols, so pageGrid must have at least Cols columns. Each
            // column contributes only its topmost visible page.
            bool[] columnSeen = new bool[Cols];
            float leftEdge = 0;
            float rightEdge = 0;
            // The extreme starting values make the first column seen set both edges.
            int leftCol = int.MaxValue, rightCol = int.MinValue;
            for (int i = firstRowIndex; i < firstRowIndex + visibleRowCount; i++) {
                for (int j = 0; j < Cols; j++) if (!columnSeen[j] && pageGrid[i, j] != null) {
                    columnSeen[j] = true;
                    PageSlot slot = pageGrid[i, j];
                    if (leftCol > j) {
                        // The text's left edge is the slot's left, plus its origin, plus the left
                        // margin, all in layout units.
                        leftEdge = slot.pageBounds.Left + slot.pageOrigin.X + (float)slot.margins.Left;
                        leftCol = j;
                    }
                    if (rightCol < j) {
                        rightEdge = (float)(slot.pageBounds.Left + slot.pageOrigin.X + slot.pageSize.Width * slot.zoomScale - slot.margins.Top);
                        rightCol = j;
                    }
                }
            }
            left = leftEdge;
            return rightEdge - leftEdge;
        }

        private bool UseSmallVerticalPadding {
            get { return (hiddenMargins & HideMarginsFlags.Horizontal) != 0; }
        }

        private bool UseSmallHorizontalPadding {
            get { return (hiddenMargins & HideMarginsFlags.Vertical) != 0; }
        }

        /// <summary>
        /// An active pan or drag decides the cursor first; otherwise the mouse mode does. For a pan
        /// without a direction, the marker shows which scroll bars are enabled, and with neither
        /// enabled the cursor is left as it was. A pan direction with no case here also leaves the
        /// cursor unchanged.
        /// </summary>
        void UpdateCursor() {
            bool cursorSet = false;
            switch (mouseOperation) {
                case MouseOpEnum.Pan:
                    switch (panDirection) {
                    case WorldDirectionFlags.None:
                            if (horizontalScrollBar.Enabled && verticalScrollBar.Enabled) Cursor = previewCursors.PanMarker;
                            else if (horizontalScrollBar.Enabled) Cursor = previewCursors.PanMarkerEW;
                            else if (verticalScrollBar.Enabled) Cursor = previewCursors.PanMarkerNS;
                            break;
                    case WorldDirectionFlags.North:
                            Cursor = previewCursors.PanMarkerN;
                            break;
                    case WorldDirectionFlags.NorthEast:
                            Cursor = previewCursors.PanMarkerNE;
                            break;
                    case WorldDirectionFlags.East:
                            Cursor = previewCursors.PanMarkerE;
                            break;
                    case WorldDirectionFlags.SouthEast:
                            Cursor = previewCursors.PanMarkerSE;
                            break;
                    case WorldDirectionFlags.South:
                            Cursor = previewCursors.PanMarkerS;
                            break;
                    case WorldDirectionFlags.SouthWest:
                            Cursor = previewCursors.PanMarkerSW;
                            break;
                    case WorldDirectionFlags.West:
                            Cursor = previewCursors.PanMarkerW;
                            break;
                    case WorldDirectionFlags.NorthWest:
                            Cursor = previewCursors.PanMarkerNW;
                            break;
                    }
                    cursorSet = true;
                    break;
                case MouseOpEnum.Drag:
                    Cursor = previewCursors.HandGrab;
                    cursorSet = true;
                    break;
            }
            if (!cursorSet) {
                switch (mouseMode) {
                    case MouseModeEnum.Hand:
                        Cursor = previewCursors.HandHover;
                        break;
                    case MouseModeEnum.Select:
                        Cursor = Cursors.IBeam;
                        break;
                    case MouseModeEnum.Zoom:
                        Cursor = previewCursors.ZoomIn;
                        break;
                    case MouseModeEnum.ZoomOut:
                        Cursor = previewCursors.ZoomOut;
                        break;
                    default:
                        Cursor = Cursors.Default;
                        break;
                }
            }
        }

        /// <summary>
        /// Ignored while locked. Setting ZoomMode to Custom first keeps ApplyZoomMode from
        /// replacing the new factor. centerX and centerY hold the rectangle centre relative to the
        /// preview centre, in layout units at the old zoom.
        /// </summary>
        void ZoomToRectangle(Rectangle rect, bool zoomIn) {
            if (IsLocked) return;
            using (new LayoutSection(this, HistorySavedActionsEnum.ZoomFactor)) {
                Rectangle preview = PreviewRectangle;
                double oldZoom = ZoomFactor;
                // rect.Width / 2 and preview.Width / 2 are integer divisions, so odd sizes drop
                // half a pixel. Example: rect (150,100,100,50) in a preview at (0,0) sized 400x300
                // gives centerX 200 - 200 = 0 and centerY 125 - 150 = -25.
                double centerX = rect.X + rect.Width / 2 - preview.X - preview.Width / 2;
                double centerY = rect.Y + rect.Height / 2 - preview.Y - preview.Height / 2;
                centerX /= ZoomFactor;
                centerY /= ZoomFactor;
                centerX -= documentOffset.X;
                centerY -= documentOffset.Y;
                ZoomMode = ZoomModeEnum.Custom;
                if (zoomIn) {
                    // A zero-size rectangle, a click, steps to the next zoom. A dragged rectangle
                    // scales the zoom by the smaller fit ratio, so all of it fits: a 100x50
                    // rectangle in a 400x300 preview multiplies the zoom by min(4, 6) = 4.
                    if (rect.Width == 0 || rect.Height == 0) ZoomFactor = GetNextZoomFactor(zoomIn);
                    else ZoomFactor *= Math.Min(Math.Abs((double)preview.Width / rect.Width), Math.Abs((double)preview.Height / rect.Height));
                } else {
                    // Zooming out divides by the same ratio, or by 1.2 for a click.
                    if (rect.Width == 0 || rect.Height == 0) ZoomFactor /= 1.2;
                    else ZoomFactor /= Math.Min(Math.Abs((double)preview.Width / rect.Width), Math.Abs((double)preview.Height / rect.Height));
                }
                // Adds half the change in visible span, in layout units at the new zoom, before
                // SetScrollPosition takes the negation. Example: a preview 400 wide going from
                // zoom 1 to zoom 4 gives (1600 - 400) / 2 / 4 = 150.
                centerX += (int)Math.Round((((double)preview.Width * (ZoomFactor / oldZoom) - preview.Width) / 2 / ZoomFactor));
                centerY += (int)Math.Round((((double)preview.Height * (ZoomFactor / oldZoom) - preview.Height) / 2 / ZoomFactor));
                SetScrollPosition(-centerX, -centerY, false);
            }
        }

        /// <summary>
        /// cancel = true cancels: the rubber band is erased without zooming, and a margin drag is
        /// dropped. Returns false when no operation was running.
        /// </summary>
        bool EndMouseOperation(bool cancel) {
            if (mouseOperation == MouseOpEnum.None) return false;

            MouseOpEnum operation = mouseOperation;
            // Cleared before the cleanup, so UpdateCursor and ZoomToRectangle, reached from here,
            // see no operation in progress.
            mouseOperation = MouseOpEnum.None;

            // Margin values are kept here and applied only after all mouse state is reset.
            MarginIndexEnum marginIndex = MarginIndexEnum.None;
            float marginOffset = 0;

            // Stopping the timer first keeps OnDragTimerTick from running against a finished
            // operation.
            animationTimer.Stop();
            switch (operation) {
                case MouseOpEnum.Drag:
                    // Drag, pan and select all end by releasing the history lock with a Scroll
                    // entry.
                    UnlockHistory(HistorySavedActionsEnum.Scroll, Strings.History.Scroll);
                    break;
                case MouseOpEnum.Pan:
                    // Repaints the area covered by the pan marker, then forgets that area.
                    base.Invalidate(panInvalidRect);
                    panInvalidRect = Rectangle.Empty;
                    UnlockHistory(HistorySavedActionsEnum.Scroll, Strings.History.Scroll);
                    break;
                case MouseOpEnum.Select:
                    document.EndSelection();
                    UnlockHistory(HistorySavedActionsEnum.Scroll, Strings.History.Scroll);
                    break;
                case MouseOpEnum.ZoomIn:
                case MouseOpEnum.ZoomOut:
                    // The band is removed before zooming, so no outline remains after the view
                    // moves.
                    DrawRubberBand(RubberDrawOp.End);
                    if (!cancel) {
                        Rectangle rect = DrawingUtil.RectFromCorners(dragStartPoint, dragCurrentPoint);
                        ZoomToRectangle(rect, operation == MouseOpEnum.ZoomIn);
                    }
                    break;
                case MouseOpEnum.MarginResize:
                    DrawRubberLine(RubberDrawOp.End);
                    if (!cancel) {
                        marginIndex = marginResizeState.MarginIndex;
                        marginOffset = marginResizeState.ScaledOffset;
                    }
                    marginResizeState = null;
                    break;
            }
            panDirection = WorldDirectionFlags.None;
            dragStartPoint = dragCurrentPoint = Point.Empty;
            isAltDown = false;
            UpdateCursor();

            // Applied last, and only when the pane is not locked. A cancelled resize leaves
            // marginIndex at None and changes nothing.
            if (!IsLocked && marginIndex != MarginIndexEnum.None) ApplyMarginChange(marginIndex, marginOffset);
            return true;
        }

        void OnDragTimerTick(object sender, EventArgs e) {
            // isAnimating makes the handler non-reentrant, so a tick arriving while one is still
            // working returns at once. Losing focus outside the designer cancels the operation.
            if (isAnimating) return;
            isAnimating = true;
            if (!Focused && !DesignMode)
                EndMouseOperation(true);
            else {
            int dx = 0;
            int dy = 0;
            switch (mouseOperation) {
                case MouseOpEnum.Pan:
                    WorldDirectionFlags oldDirection = panDirection;
                    panDirection = WorldDirectionFlags.None;
                    if (verticalScrollBar.Enabled) {
                        // Each tick pans by half the distance from the anchor, with a 12-pixel
                        // dead zone. A pointer 40 below the anchor scrolls 20 down and sets South;
                        // a pointer 10 below scrolls nothing.
                        dy = (dragCurrentPoint.Y - dragStartPoint.Y) / 2;
                        if (dragCurrentPoint.Y < dragStartPoint.Y - 12) panDirection = WorldDirectionFlags.North;
                        else if (dragCurrentPoint.Y > dragStartPoint.Y + 12) panDirection = WorldDirectionFlags.South;
                        else dy = 0;
                    }
                    if (horizontalScrollBar.Enabled) {
                        dx = (dragCurrentPoint.X - dragStartPoint.X) / 2;
                        // Horizontal flags are OR'ed onto the vertical one to form diagonals.
                        if (dragCurrentPoint.X < dragStartPoint.X - 12) panDirection |= WorldDirectionFlags.West;
                        else if (dragCurrentPoint.X > dragStartPoint.X + 12) panDirection |= WorldDirectionFlags.East;
                        else dx = 0;
                    }
                    if (panDirection != oldDirection) UpdateCursor();
                    ScrollByOffset(dx, dy, true);
                    DrawPanCursor();
                    break;
                case MouseOpEnum.Select:
                    // The view scrolls toward the pointer first, then the selection grows to it.
                    AutoScrollToPoint(dragCurrentPoint, true);
                    ExtendSelectionTo(dragCurrentPoint);
                    break;
                case MouseOpEnum.ZoomIn:
                case MouseOpEnum.ZoomOut:
                    // The old band is erased while its points still match the screen, and it is
                    // drawn again after the anchor has moved.
                    DrawRubberBand(RubberDrawOp.Erase);
                    // Auto-scroll moves the content under the fixed anchor. dragStartPoint is
                    // therefore shifted by the scroll change in pixels so it stays on the same
                    // layout point: a 10-unit scroll at zoom 1.5 moves it 15 pixels.
                    PointF scrollBefore = previewScrollOffset;
                    AutoScrollToPoint(dragCurrentPoint, false);
                    dx = (int)Math.Round((previewScrollOffset.X - scrollBefore.X) * ZoomFactor);
                    dy = (int)Math.Round((previewScrollOffset.Y - scrollBefore.Y) * ZoomFactor);
                    dragStartPoint.Offset(dx, dy);
                    DrawRubberBand(RubberDrawOp.Draw);
                    break;
                case MouseOpEnum.MarginResize:
                {
                    DrawRubberLine(RubberDrawOp.Erase);
                    PointF marginScrollBefore = previewScrollOffset;
                    Point scrollTarget;
                    // For IsVertical, only the pointer's Y is passed on and X is set to the
                    // preview's left edge. Otherwise only X is passed on and Y is set to the
                    // preview's top.
                    if (marginResizeState.IsVertical)
                        scrollTarget = new Point(PreviewRectangle.X, dragCurrentPoint.Y);
                    else
                        scrollTarget = new Point(dragCurrentPoint.X, PreviewRectangle.Y);
                    AutoScrollToPoint(scrollTarget, false);
                    dx = (int)Math.Round((previewScrollOffset.X - marginScrollBefore.X) * ZoomFactor);
                    dy = (int)Math.Round((previewScrollOffset.Y - marginScrollBefore.Y) * ZoomFactor);
                    dragStartPoint.Offset(dx, dy);
                    // The margin moves by whichever axis scrolled, with X taking precedence when
                    // both did.
                    marginResizeState.ShiftMargin(dx == 0 ? dy : dx);
                    // True only while Alt alone is held. It is read again on each tick.
                    isAltDown = Control.ModifierKeys == Keys.Alt;
                    DrawRubberLine(RubberDrawOp.Draw);
                    break;
                }
            }
            }
            // Cleared on every path, including after EndMouseOperation.
            isAnimating = false;
        }

        HideMarginsFlags HitTestMargins(Point pt, HideMarginsFlags testFlags) {
            // Tells whether a screen point lies in a gap above, between or below page rows
            // (Horizontal), or left of, between or right of page columns (Vertical). slack keeps
            // about 6 screen pixels of grab width. At zoom 2 slack is 3 units, and a narrower gap
            // is widened by slack / 2 = 1 unit on each side.
            int slack = (int)(6 / ZoomFactor);
            HideMarginsFlags result = HideMarginsFlags.None;
            if (!PreviewRectangle.Contains(pt)) return result;
            pt = ToPageCoordinatesInt(pt); // screen -> physical
            int rowEnd = Math.Min(firstRowIndex + visibleRowCount, pageGrid.GetLength(0));
            if ((testFlags & HideMarginsFlags.Horizontal) != 0) {
                // The band above the first visible row starts at -documentOffset.Y only when that
                // row is grid row 0, so the document's top padding counts.
                float bandTop = firstRowIndex == 0 ? -documentOffset.Y : 0;
                for (int row = firstRowIndex; row < rowEnd; row++) {
                    PageSlot firstSlot = null;
                    for (int col = 0; col < pageGrid.GetLength(1); col++) {
                        firstSlot = pageGrid[row, col];
                        if (firstSlot != null) break;
                    }
                    // A row without any page ends the whole test with None.
                    if (firstSlot == null) return HideMarginsFlags.None;
                    // Each band spans the content width plus document padding on both sides. It
                    // runs from the previous row's bottom to the top of this row's first page.
                    RectangleF band = new RectangleF(-documentOffset.X, bandTop, contentSize.Width + documentOffset.X * 2, firstSlot.pageBounds.Top - bandTop);
                    if (band.Height < slack) band.Inflate(0, slack / 2);
                    if (band.Contains(pt)) {
                        result |= HideMarginsFlags.Horizontal;
                        break;
                    }
                    bandTop = firstSlot.pageBounds.Bottom;
                    if (row + 1 == rowEnd) {
                        // After the last visible row, the band is given a very large height, so
                        // any point below the pages matches.
                        band = new RectangleF(-documentOffset.X, firstSlot.pageBounds.Bottom, contentSize.Width + documentOffset.X * 2, 1073741824f);
                        if (band.Height < slack) band.Inflate(0, slack / 2);
                        if (band.Contains(pt)) {
                            result |= HideMarginsFlags.Horizontal;
                            break;
                        }
                    }
                }
            }
            if ((testFlags & HideMarginsFlags.Vertical) != 0) {
                // Column bands run the full content height, plus top and bottom padding only when
                // the first visible row is row 0.
                int bandPad = firstRowIndex == 0 ? documentOffset.Y : 0;
                float bandLeft = -documentOffset.X;
                for (int col = 0; col < pageGrid.GetLength(1); col++) {
                    PageSlot firstSlot = null;
                    // Columns use the first page found in any grid row, visible or not. A column
                    // without any page ends the whole test with None.
                    for (int row = 0; row < pageGrid.GetLength(0); row++) {
                        firstSlot = pageGrid[row, col];
                        if (firstSlot != null) break;
                    }
                    if (firstSlot == null) return HideMarginsFlags.None;
                    RectangleF band = new RectangleF(bandLeft, -bandPad, firstSlot.pageBounds.Left - bandLeft, contentSize.Height + bandPad * 2);
                    if (band.Width < slack) band.Inflate(slack / 2, 0);
                    if (band.Contains(pt)) {
                        result |= HideMarginsFlags.Vertical;
                        break;
                    }
                    bandLeft = firstSlot.pageBounds.Right;
                    if (col + 1 == pageGrid.GetLength(1)) {
                        band = new RectangleF(firstSlot.pageBounds.Right, -bandPad, 1073741824f, contentSize.Height + bandPad * 2);
                        if (band.Width < slack) band.Inflate(slack / 2, 0);
                        if (band.Contains(pt)) {
                            result |= HideMarginsFlags.Vertical;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Works in screen coordinates. On legacy systems each call draws the same XOR outline,
        /// clipped to the preview, so every call toggles it, and Erase and End remove what the last
        /// Draw showed. Otherwise a RubberPainter is created on the first Draw or Erase, and End
        /// disposes it.
        /// </summary>
        void DrawRubberBand(RubberDrawOp op) {
            Point start = PointToScreen(dragStartPoint);
            Point end = PointToScreen(dragCurrentPoint);
            if (isLegacyOS) {
                // The corners are sorted so the edge rectangles have non-negative sizes before
                // clipping.
                if (start.X > end.X) {
                    int tmpX = start.X;
                    start.X = end.X;
                    end.X = tmpX;
                }
                if (start.Y > end.Y) {
                    int tmpY = start.Y;
                    start.Y = end.Y;
                    end.Y = tmpY;
                }
                Rectangle topEdge = new Rectangle(start.X, start.Y, end.X - start.X, 0);
                Rectangle rightEdge = new Rectangle(end.X, start.Y, 0, end.Y - start.Y);
                Rectangle leftEdge = new Rectangle(start.X, start.Y, 0, end.Y - start.Y);
                Rectangle bottomEdge = new Rectangle(start.X, end.Y, end.X - start.X, 0);
                // Clipping to the preview's screen rectangle keeps the outline inside the preview
                // area.
                Rectangle screenClip = base.RectangleToScreen(PreviewRectangle);
                topEdge.Intersect(screenClip);
                rightEdge.Intersect(screenClip);
                leftEdge.Intersect(screenClip);
                bottomEdge.Intersect(screenClip);
                ControlPaint.DrawReversibleLine(topEdge.Location, new Point(topEdge.Right, topEdge.Y), reversibleLineColor);
                ControlPaint.DrawReversibleLine(rightEdge.Location, new Point(rightEdge.X, rightEdge.Bottom), reversibleLineColor);
                ControlPaint.DrawReversibleLine(leftEdge.Location, new Point(leftEdge.X, leftEdge.Bottom), reversibleLineColor);
                ControlPaint.DrawReversibleLine(bottomEdge.Location, new Point(bottomEdge.Right, bottomEdge.Y), reversibleLineColor);
            } else {
                if (op == RubberDrawOp.Draw || op == RubberDrawOp.Erase) {
                    // The painter is created once per band and is bounded to the preview on
                    // screen.
                    if (rubberPainter == null) {
                        rubberPainter = new Util.RubberPainter();
                        rubberPainter.DrawBegin(base.RectangleToScreen(PreviewRectangle));
                    }
                    rubberPainter.DrawRectangle(start, end);
                } else if (op == RubberDrawOp.End) {
                    if (rubberPainter != null) {
                        rubberPainter.Dispose();
                        rubberPainter = null;
                    }
                }
            }
        }

        double GetNextZoomFactor(bool zoomIn) {
            // Steps must be in ascending order. lower ends as the last step below the current
            // zoom, and higher as the first step above it. With steps 0.5, 1 and 2 at zoom 1,
            // zooming out gives 0.5 and zooming in gives 2. With no step beyond the current zoom
            // in that direction, the current zoom is returned.
            if (ZoomSteps != null) {
                double current = ZoomFactor, lower = current, higher = current;
                foreach (float step in ZoomSteps) {
                    if (current > step) lower = step;
                    else if (current < step) {
                        higher = step;
                        break;
                    }
                }
                if (!zoomIn) return lower;
                return higher;
            }
            // Without ZoomSteps, the zoom moves by 10% and is clamped to the range from
            // MinZoomFactor to MaxZoomFactor.
            return Math.Min(Math.Max(ZoomFactor * (zoomIn ? 1.1 : 0.9), MinZoomFactor), MaxZoomFactor);
        }

        // Event-handling methods:
        void OnHistoryOptionsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            // Re-raises the option change as a change of the pane's HistoryOptions property.
            OnPropertyChanged("HistoryOptions");
        }

        void OnLayoutPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            // Ignored while layoutDepth is nonzero, so changes made during a layout or zoom update
            // do not start another relayout.
            if (layoutDepth == 0) RefreshLayoutDefault();
        }

        void SetToolTipStrings(object sender, PreviewToolTip.ToolTipRequestEventArgs e) {
            // The hide and show wording follows whether margins toggle on a single click or a
            // double click. The resize tips are the same either way.
            if (!CompatibilityOptions.HideMarginsOnSingleClick) {
                e.ToolTips[CursorOpEnum.HideMarginsHorz] = Strings.PreviewPaneToolTips.DoubleClickToHideMarginsHorz;
                e.ToolTips[CursorOpEnum.HideMarginsVert] = Strings.PreviewPaneToolTips.DoubleClickToHideMarginsVert;
                e.ToolTips[CursorOpEnum.HideMarginsAll] = Strings.PreviewPaneToolTips.DoubleClickToHideMarginsAll;
                e.ToolTips[CursorOpEnum.ShowMarginsHorz] = Strings.PreviewPaneToolTips.DoubleClickToShowMarginsHorz;
                e.ToolTips[CursorOpEnum.ShowMarginsVert] = Strings.PreviewPaneToolTips.DoubleClickToShowMarginsVert;
                e.ToolTips[CursorOpEnum.ShowMarginsAll] = Strings.PreviewPaneToolTips.DoubleClickToShowMarginsAll;
            } else {
                e.ToolTips[CursorOpEnum.HideMarginsHorz] = Strings.PreviewPaneToolTips.HideMarginsHorz;
                e.ToolTips[CursorOpEnum.HideMarginsVert] = Strings.PreviewPaneToolTips.HideMarginsVert;
                e.ToolTips[CursorOpEnum.HideMarginsAll] = Strings.PreviewPaneToolTips.HideMarginsAll;
                e.ToolTips[CursorOpEnum.ShowMarginsHorz] = Strings.PreviewPaneToolTips.ShowMarginsHorz;
                e.ToolTips[CursorOpEnum.ShowMarginsVert] = Strings.PreviewPaneToolTips.ShowMarginsVert;
                e.ToolTips[CursorOpEnum.ShowMarginsAll] = Strings.PreviewPaneToolTips.ShowMarginsAll;
            }
            e.ToolTips[CursorOpEnum.ResizeMarginTop] = Strings.PreviewPaneToolTips.ResizeMarginTop;
            e.ToolTips[CursorOpEnum.ResizeMarginBottom] = Strings.PreviewPaneToolTips.ResizeMarginBottom;
            e.ToolTips[CursorOpEnum.ResizeMarginLeft] = Strings.PreviewPaneToolTips.ResizeMarginLeft;
            e.ToolTips[CursorOpEnum.ResizeMarginRight] = Strings.PreviewPaneToolTips.ResizeMarginRight;
        }

        private void InitializeContainer()
        {
            this.componentContainer = new System.ComponentModel.Container();
        }

        internal void SetDocumentObject(object newDocument)
        {
            // Applies the document at once when unlocked. While locked, only the latest object is
            // kept in lastState, and a 200 ms timer, created once, retries until the lock is gone.
            // Further calls while locked just replace lastState.
            if (!this.IsLocked)
            {
                this.ApplyDocument(newDocument);
                return;
            }
            this.lastState = newDocument;
            if (this.deferredDocumentTimer == null)
            {
                this.deferredDocumentTimer = new System.Windows.Forms.Timer();
                this.deferredDocumentTimer.Tick += new System.EventHandler(this.OnDeferredDocumentTick);
                this.deferredDocumentTimer.Interval = 200;
                this.deferredDocumentTimer.Enabled = true;
            }
        }

        private void OnDeferredDocumentTick(object sender, System.EventArgs e)
        {
            // Each tick does nothing while disposed or locked. The first unlocked tick disposes
            // the timer before applying, so the pending document is applied once.
            if (!this.IsDisposed)
            {
                if (!this.IsLocked)
                {
                    if (this.deferredDocumentTimer != null)
                    {
                        this.deferredDocumentTimer.Dispose();
                        this.deferredDocumentTimer = null;
                    }
                    object pending = this.lastState;
                    this.lastState = null;
                    this.ApplyDocument(pending);
                }
            }
        }

        internal void ApplyDocument(object newDocument)
        {
            // Clears the rulers' pages and swaps the old handler for NullDocumentHandler before
            // creating the new one. If anything fails, the pane is left with the null handler and
            // the error is rethrown. isDocumentUpdating stays raised throughout, and
            // EnsureDefaultDocument checks it. While a default document is applied, Pages is
            // neither cleared nor loaded.
            if ((this.ShowRulers & ShowRulersFlags.Vertical) != ShowRulersFlags.None)
            {
                this.verticalRuler.Page = null;
            }
            if ((this.ShowRulers & ShowRulersFlags.Horizontal) != ShowRulersFlags.None)
            {
                this.horizontalRuler.Page = null;
            }
            this.isDocumentUpdating = true;
            this.currentDocument.Dispose();
            this.currentDocument = NullDocumentHandler.Instance;
            try
            {
                if (!this.isDefaultDocumentApplying)
                {
                    this.Pages.Clear();
                }
                if (newDocument != null)
                {
                    this.currentDocument = DocumentHandlerBase.Create(this, newDocument);
                    if (!this.isDefaultDocumentApplying)
                    {
                        this.currentDocument.LoadPages();
                    }
                }
            }
            catch
            {
                this.currentDocument.Dispose();
                this.currentDocument = NullDocumentHandler.Instance;
                throw;
            }
            finally
            {
                this.isDocumentUpdating = false;
            }
            // Reached only on success, after the updating flag is cleared.
            this.fileActions.Document = this.Document;
            this.OnPropertyChanged("Document");
        }

        internal DocumentHandlerBase documentState
        {
            get
            {
                return this.currentDocument;
            }
        }

        [
        C1Description("FenleVelPane.Document", "Gets or sets the document shown by the preview."),
        C1Category("Preview"),
        TypeConverter(typeof(DocumentTypeConverter)),
        DefaultValue(null)
        ]
        public object Document
        {
            get
            {
                return this.currentDocument.Document;
            }
            set
            {
                // Uses the same deferral as SetDocumentObject but goes through SetDocumentNow,
                // which also records the open in history.
                if (!this.IsLocked)
                {
                    this.SetDocumentNow(value);
                    return;
                }
                this.lastState = value;
                if (this.deferredDocumentTimer == null)
                {
                    // The timer and lastState are shared with SetDocumentObject. Whichever of the
                    // two created the timer decides which tick handler applies the pending
                    // document.
                    this.deferredDocumentTimer = new System.Windows.Forms.Timer();
                    this.deferredDocumentTimer.Tick += new System.EventHandler(this.OnDocumentTimerTick);
                    this.deferredDocumentTimer.Interval = 200;
                    this.deferredDocumentTimer.Enabled = true;
                }
            }
        }

        private void OnDocumentTimerTick(object sender, System.EventArgs e)
        {
            if (!this.IsDisposed)
            {
                if (!this.IsLocked)
                {
                    if (this.deferredDocumentTimer != null)
                    {
                        this.deferredDocumentTimer.Dispose();
                        this.deferredDocumentTimer = null;
                    }
                    object pending = this.lastState;
                    this.lastState = null;
                    this.SetDocumentNow(pending);
                }
            }
        }

        private void SetDocumentNow(object newDocument)
        {
            // History is locked before the document is applied, and the open is recorded
            // afterwards. If ApplyDocument throws, the counter change and the record are both
            // skipped.
            this.LockHistory();
            this.ApplyDocument(newDocument);
            this.initCount--; this.RecordDocumentOpen(HistorySavedActionsEnum.DocumentOpen);
        }

        [
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Browsable(false)
        ]
        public bool CanSetPageSettings
        {
            get
            {
                return this.currentDocument.IsPrintable;
            }
        }

        private void EnsureDefaultDocument()
        {
            // Installs an empty DetachedPageCollection unless a document is being applied, the
            // current one is rendering, or the document already is one. The flag makes
            // ApplyDocument keep Pages and skip loading, and it is reset even if the set throws.
            // Because the set goes through Document, a locked pane only defers it, and the flag is
            // already cleared when the timer applies it.
            if (!this.isDocumentUpdating)
            {
                if (!this.currentDocument.IsRendering)
                {
                    if (!(this.Document is DetachedPageCollection))
                    {
                        this.isDefaultDocumentApplying = true;
                        try
                        {
                            DetachedPageCollection pages = new DetachedPageCollection(this);
                            this.Document = pages;
                        }
                        finally
                        {
                            this.isDefaultDocumentApplying = false;
                        }
                    }
                }
            }
        }

        private void ApplyMarginChange(MarginIndexEnum marginIndex, float value)
        {
            // Runs inside a layout section recorded as a margin change. When SetMargin reports a
            // change and the scroll offset has become (0,0), the earlier offset is restored so the
            // view stays where it was. Any exception from the change is swallowed, and then no
            // PageSettings change is raised.
            if (!this.IsLocked)
            {
                using (new LayoutSection(this, HistorySavedActionsEnum.DocumentChangeMargins))
                {
                    try
                    {
                        PointF offset = this.previewScrollOffset;
                        if (this.currentDocument.SetMargin(marginIndex, value) && this.previewScrollOffset.IsEmpty)
                        {
                            this.SetScrollPosition(offset.X, offset.Y, true);
                        }
                        this.OnPropertyChanged("PageSettings");
                        return;
                    }
                    catch
                    {
                        return;
                    }
                }
            }
        }
    }
}
