using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.FenleVel;

namespace C1.Win.FenleVel
{
	public partial class FenleVelPane : Panel, INotifyPropertyChanged, System.ComponentModel.ISupportInitialize, C1.FenleVel.ICollectionOwner, C1.Win.Themes.Shared.IC1ThemeControl
	{
        bool IsPageVisible2(int a) {
            if (Continuous) return a >= 0 && a < Pages.Count;

            int row, count;
            FindStartPageRows(out row, out count);
            for (int i = row; i < row + count; i++) {
                for (int j = 0; j < pageGrid.GetLength(1); j++) {
                    PageSlot slot = pageGrid[i, j];
                    if (slot != null && slot.pageIndex == a) return true;
                }
            }
            return false;
        }

        void GetVisibleRows(out int a, out int b) {
            if (Continuous) {
                a = 0;
                b = pageGrid.GetLength(0);
                return;
            }
            FindStartPageRows(out a, out b);
        }

        void FindStartPageRows(out int a, out int b) {
            a = -1;
            b = pageGrid.GetLength(0);
            int loc1 = pageGrid.GetLength(1);
            for (int i = 0; i < b && a == -1; i++) 
                for (int j = 0; j < loc1 && a == -1; j++) {
                    PageSlot slot = pageGrid[i, j];
                    if (slot != null && slot.pageIndex == StartPageIdx) a = i;
                }
            if (a != -1) b = Math.Min(Rows, pageGrid.GetLength(0) - a);
            else b = 0;
        }

        /// <summary>
        /// The search relies on page indexes rising left to right and row by row. It starts at row
        /// a / columns, clamped to the last row: with 3 columns, page 7 starts at row 2. The
        /// forward scan stops at the first slot past a. The backward scan walks right to left and
        /// stops at the first slot below a. Both outs are -1 when the page is not in the grid.
        /// </summary>
        bool FindPageCell(int a, out int b, out int c) {
            int i = pageGrid.GetLength(0);
            // A grid with no rows counts as having no columns, so the division below never runs
            // with zero.
            int j = i == 0 ? 0 : pageGrid.GetLength(1);
            if (j != 0) {
                int loc1 = Math.Min(a / j, i - 1);
                bool stop = false;
                for (b = loc1; b < i && !stop; b++) {
                    for (c = 0; c < j; c++) {
                        PageSlot slot = pageGrid[b, c];
                        if (slot != null) {
                            if (slot.pageIndex == a) return true;
                            if (slot.pageIndex > a) {
                                stop = true;
                                break;
                            }
                        }
                    }
                }
                stop = false;
                // Rows may hold null slots, so the estimated row can overshoot the page and the
                // earlier rows must be searched too.
                for (b = loc1 - 1; b >= 0 && !stop; b--) {
                    for (c = j - 1; c >= 0; c--) {
                        PageSlot slot = pageGrid[b, c];
                        if (slot != null) {
                            if (slot.pageIndex == a) return true;
                            if (slot.pageIndex < a) {
                                stop = true;
                                break;
                            }
                        }
                    }
                }
            }
            b = c = -1;
            return false;
        }

        PageSlot GetPageByIndex(int a) {
            int row, col;
            if (FindPageCell(a, out row, out col)) return pageGrid[row, col];
            return null;
        }

        PageSlot GetVisiblePage(int a) {
            for (int i = firstRowIndex; i < firstRowIndex + visibleRowCount; i++) {
                for (int j = 0; j < pageGrid.GetLength(1); j++)
                    if (pageGrid[i, j] != null && pageGrid[i, j].pageIndex == a) return pageGrid[i, j];
            }
            return null;
        }

        /// <summary>
        /// Inverse of PageToScreenPoint. With ZoomFactor 2, PreviewRectangle.X 10, scroll offset
        /// -50 and document offset 20, screen x 110 maps to 100 / 2 + 50 - 20 = 80. Mapping 80 back
        /// gives 2 * (80 + 20 - 50) + 10 = 110.
        /// </summary>
        PointF ToPageCoordinates(PointF a) { // a in screen
            a.X -= PreviewRectangle.X;
            a.Y -= PreviewRectangle.Y;
            // a now offset from pic
            a.X = (float)((a.X / ZoomFactor) - previewScrollOffset.X - documentOffset.X);
            a.Y = (float)((a.Y / ZoomFactor) - previewScrollOffset.Y - documentOffset.Y);
            // a now in page local coords
            return a;
        }

        Point ToPageCoordinatesInt(Point a) { // a in screen
            return Point.Round(ToPageCoordinates(new PointF(a.X, a.Y)));
        }

        Point PageToScreenPoint(PointF a) {
            Point loc1 = Point.Empty;
            loc1.X = (int)Math.Round(ZoomFactor * (a.X + documentOffset.X + previewScrollOffset.X));
            loc1.Y = (int)Math.Round(ZoomFactor * (a.Y + documentOffset.Y + previewScrollOffset.Y));
            loc1.X += PreviewRectangle.X;
            loc1.Y += PreviewRectangle.Y;
            return loc1;
        }

        /// <summary>
        /// Both corners go through PageToScreenPoint, so the rectangle edges round the same way as
        /// single points do.
        /// </summary>
        Rectangle PageToScreenRect(RectangleF a) {
            Point loc1 = PageToScreenPoint(a.Location);
            Point loc2 = PageToScreenPoint(new PointF(a.Right, a.Bottom));
            return Rectangle.FromLTRB(loc1.X, loc1.Y, loc2.X, loc2.Y);
        }

        /// <summary>
        /// Returns true with the cell when the point lies inside a page. Otherwise returns false,
        /// with row and col left at the last page whose top is above the point, or col at -1 when
        /// no page qualifies. A grid with no rows or columns gives -1, -1.
        /// </summary>
        bool HitTestPage(Point a, out int row, out int col) { // a in screen
            row = col = -1;
            if (pageGrid.GetLength(0) == 0 || pageGrid.GetLength(1) == 0) return false;
            a = ToPageCoordinatesInt(a); // screen -> physical layout
            int loc1 = 0;
            int loc4 = -1;
            int loc2 = 0;
            int loc3 = firstRowIndex, loc5 = visibleRowCount;
            for (row = loc3; row < loc3 + loc5; row++) {
                for (col = 0; col < pageGrid.GetLength(1); col++) {
                    PageSlot slot = pageGrid[row, col];
                    if (slot != null) {
                        if (slot.pageBounds.Contains(a)) return true;
                        if (a.Y > slot.pageBounds.Y) {
                            loc1 = row;
                            loc4 = col;
                        }
                        loc2 = col == 0 ? loc2 : (int)Math.Min(loc2, slot.pageBounds.Y);
                    }
                }
                if (a.Y < loc2) break;
                loc2 = 0;
            }
            row = loc1;
            col = loc4;
            return false;
        }

        /// <summary>
        /// b is in the slot's own page units. It is scaled by zoomScale, placed at the slot's
        /// bounds and origin in the layout, then zoomed onto the screen. With zoomScale 0.5, page x
        /// 100 sits 50 layout units past the slot's left edge plus origin.
        /// </summary>
        PointF PageToControlPoint(PageSlot a, PointF b) {
            b.X = (float)(b.X * a.zoomScale);
            b.Y = (float)(b.Y * a.zoomScale);
            b.X += a.pageBounds.X;
            b.Y += a.pageBounds.Y;
            b.X += a.pageOrigin.X;
            b.Y += a.pageOrigin.Y;
            b.X += previewScrollOffset.X + documentOffset.X;
            b.Y += previewScrollOffset.Y + documentOffset.Y;
            return new PointF((float)(b.X * ZoomFactor) + PreviewRectangle.X, (float)(b.Y * ZoomFactor) + PreviewRectangle.Y);
        }

        /// <summary>
        /// Share of the page's area inside the view, in percent rounded to 2 places. An 800 x 600
        /// preview at zoom 2 covers 400 x 300 layout units, so a 400 x 600 page half covered gives
        /// 50. A null or hidden page gives 0.
        /// </summary>
        double GetPageVisiblePercent(PageSlot a) {
            if (a == null || !IsPageVisible2(a.pageIndex)) return 0;
            RectangleF loc1 = DrawingUtil.ZoomRect(new RectangleF(PointF.Empty, PreviewRectangle.Size), 1 / ZoomFactor);
            loc1.Offset(-previewScrollOffset.X, -previewScrollOffset.Y);
            loc1.Intersect(a.pageBounds);
            return Math.Round((loc1.Width * loc1.Height * 100) / (a.pageBounds.Width * a.pageBounds.Height), 2);
        }

        void GetVerticalExtent(out int a, out int b) {
            if (Continuous) {
                a = 0;
                b = contentSize.Height;
                return;
            }
            int loc1, loc2;
            FindStartPageRows(out loc1, out loc2);
            int loc3 = pageGrid.GetLength(1);
            a = int.MaxValue;
            b = 0;
            if (loc1 != -1) {
                for (int i = loc1; i < loc1 + loc2; ++i) {
                    int loc4 = 0;
                    for (int j = 0; j < loc3; ++j) {
                        if (pageGrid[i, j] != null) {
                            a = (int)Math.Min(a, pageGrid[i, j].pageBounds.Y);
                            loc4 = (int)Math.Max(loc4, pageGrid[i, j].pageBounds.Height);
                        }
                    }
                    b += loc4;
                }
                a += documentOffset.Y;
            }
        }

        // Non-public methods:

        void ApplyZoomMode() {
            // zoomMode values without a case here, such as Custom, keep the current factor.
            double loc1 = ZoomFactor;
            float loc2 = 0;
            switch (zoomMode) {
                case ZoomModeEnum.ActualSize:
                    loc1 = 1;
                    break;
                case ZoomModeEnum.PageWidth:
                case ZoomModeEnum.TextWidth:
                case ZoomModeEnum.WholePage:
                    // With no content size yet, a layout is scheduled, but only when not already
                    // inside a layout pass.
                    if (contentSize.IsEmpty && layoutDepth == 0) ScheduleLayout();
                    if (Pages.Count != 0 && (StartPageIdx >= 0 || StartPageIdx < Pages.Count)) {
                        if (zoomMode == ZoomModeEnum.TextWidth && !UseSmallHorizontalPadding) {
                            // TextWidth adds 2% of the text width as padding on each side. Text
                            // 500 wide gets 10 per side, so a preview 520 wide gives zoom 1.0.
                            // loc2 moves 10 to the left so that padding stays visible.
                            float loc3 = GetTextWidth(out loc2);
                            float loc4 = loc3 * 0.02f;
                            loc1 = (double)PreviewRectangle.Width / (loc3 + loc4 * 2);
                            loc2 -= loc4;
                        } else {
                            loc1 = (double) PreviewRectangle.Width / contentSize.Width;
                            if (zoomMode == ZoomModeEnum.WholePage) {
                                // WholePage fits height too, and the smaller factor wins. With
                                // Rows 2, side padding 20, gap 10 and page height 1100, the total
                                // is 40 + 10 + 2200 = 2250, so a preview 900 high gives 0.4.
                                // Continuous mode counts a single page and no gaps.
                                double loc5 = SidesPadding.Height * 2 + (Continuous ? 0 : PagesPaddingCurr.Height * (Rows - 1));
                                PageSlot loc6 = GetPageByIndex(StartPageIdx);
                                if (loc6 != null) loc5 += loc6.pageBounds.Height * (Continuous ? 1 : Rows);
                                loc1 = Math.Min(loc1, PreviewRectangle.Height / loc5);
                            }
                        }
                    }
                    break;
            }
            // Differences that round to zero at three decimals are ignored, so rounding noise
            // alone does not reassign the factor.
            if (Math.Round(loc1 - ZoomFactor, 3) != 0) {
                // OnLayoutPropertyChanged refreshes only when layoutDepth is 0, so a
                // layout-property notification raised by this assignment is not acted on there.
                layoutDepth++;
                ZoomFactor = loc1;
                layoutDepth--;
            }
            // Only TextWidth sets loc2. Scrollbars have to match the new zoom before the view is
            // scrolled to put the text's left edge, minus padding, at the left of the view.
            if (loc2 != 0) {
                UpdateScrollBars(true);
                CenterDocument();
                SetScrollPosition(-loc2, previewScrollOffset.Y, true);
            }
        }

        void RefreshLayout(bool a, bool b) {
            int loc3 = StartPageIdx;
            double? loc6 = a && zoomMode != ZoomModeEnum.TextWidth ? (GetPageByIndex(loc3)?.pageBounds.X + documentOffset.X + previewScrollOffset.X) * ZoomFactor : null;
            double? loc7 = a ? (GetPageByIndex(loc3)?.pageBounds.Y + documentOffset.Y + (previewScrollOffset.Y == (float)relayoutScrollOffsetY ? relayoutScrollOffsetY : previewScrollOffset.Y)) * ZoomFactor : null;
            if (a) ArrangePages(b);
            double loc1 = ZoomFactor;
            ApplyZoomMode(); // recalculate zoom
            CenterDocument();
            CenterSinglePage();
            bool loc2 = !(loc1 == ZoomFactor);
            // A changed zoom rebuilds the scrollbars. Otherwise the current scroll position is
            // applied again against the new layout. After a new layout, zoom changed or not, the
            // page that was current keeps its top and left edge where they showed in the view
            // (clamped), except the left edge at Text width, whose zoom puts the text's edge at
            // the left. When that makes another page current, that page is scrolled to and stays
            // current. While the view keeps the vertical offset a relayout set, the next one takes
            // the page's top from that offset unrounded, so a layout shown again gets back the very
            // offset it had (a history item of it finds the view where it recorded it).
            UpdateScrollBars(loc2);
            PageSlot loc4 = GetPageByIndex(loc3);
            if (loc7 != null || !loc2) SetScrollPosition(loc6 / ZoomFactor - loc4?.pageBounds.X - documentOffset.X ?? previewScrollOffset.X, relayoutScrollOffsetY = loc7 / ZoomFactor - loc4?.pageBounds.Y - documentOffset.Y ?? previewScrollOffset.Y, true);
            if (a && loc4 != null && TrySetStartPage(loc3)) {
                ScrollToPage(loc4);
                TrySetStartPage(loc3);
            }
            base.Invalidate();
        }

        void RefreshLayoutDefault() {
            RefreshLayout(true, false);
        }

        void RefreshPage(int a) {
            if (TryReplaceSinglePage(a)) {
                if (GetVisiblePage(a) != null) {
                    Invalidate();
                }
            } else {
                RefreshLayoutDefault();
            }
        }

        /// <summary>
        /// Each column counts once, from its first page in the visible rows. Returns the distance
        /// between the text edges of the leftmost and rightmost occupied columns, with a set to the
        /// left edge in layout units. With no visible pages both values stay 0.
        /// </summary>
        float GetTextWidth(out float a) { // Returns text width, sets x coordinate
            bool[] loc1 = new bool[Cols];
            float loc2 = 0;
            float loc3 = 0;
            int loc4 = int.MaxValue, loc5 = int.MinValue;
            for (int i = firstRowIndex; i < firstRowIndex + visibleRowCount; i++) {
                for (int j = 0; j < Cols; j++) if (!loc1[j] && pageGrid[i, j] != null) {
                    loc1[j] = true;
                    PageSlot slot = pageGrid[i, j];
                    if (loc4 > j) {
                        loc2 = slot.pageBounds.Left + slot.pageOrigin.X + (float)slot.margins.Left;
                        loc4 = j;
                    }
                    if (loc5 < j) {
                        loc3 = (float)(slot.pageBounds.Left + slot.pageOrigin.X + slot.pageSize.Width * slot.zoomScale - slot.margins.Top);
                        loc5 = j;
                    }
                }
            }
            a = loc2;
            return loc3 - loc2;
        }

        private bool UseSmallVerticalPadding {
            get { return (hiddenMargins & HideMarginsFlags.Horizontal) != 0; }
        }

        private bool UseSmallHorizontalPadding {
            get { return (hiddenMargins & HideMarginsFlags.Vertical) != 0; }
        }

        void UpdateCursor() {
            bool loc1 = false;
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
                    loc1 = true;
                    break;
                case MouseOpEnum.Drag:
                    Cursor = previewCursors.HandGrab;
                    loc1 = true;
                    break;
            }
            if (!loc1) {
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
        /// replacing the new factor. loc3 and loc4 hold the rectangle centre relative to the
        /// preview centre, in layout units at the old zoom.
        /// </summary>
        void ZoomToRectangle(Rectangle a, bool b) {
            if (IsLocked) return;
            using (new LayoutSection(this, HistorySavedActionsEnum.ZoomFactor)) {
                Rectangle loc1 = PreviewRectangle;
                double loc2 = ZoomFactor;
                double loc3 = a.X + a.Width / 2 - loc1.X - loc1.Width / 2;
                double loc4 = a.Y + a.Height / 2 - loc1.Y - loc1.Height / 2;
                loc3 /= ZoomFactor;
                loc4 /= ZoomFactor;
                loc3 -= documentOffset.X;
                loc4 -= documentOffset.Y;
                ZoomMode = ZoomModeEnum.Custom;
                if (b) {
                    // A rectangle with no width or height is a click. Zooming in then goes to the
                    // next step, and zooming out divides by 1.2. Otherwise the factor scales by
                    // the smaller preview-to-rectangle ratio, so a rectangle half the preview's
                    // size doubles the zoom.
                    if (a.Width == 0 || a.Height == 0) ZoomFactor = GetNextZoomFactor(b);
                    else ZoomFactor *= Math.Min(Math.Abs((double)loc1.Width / a.Width), Math.Abs((double)loc1.Height / a.Height));
                } else {
                    if (a.Width == 0 || a.Height == 0) ZoomFactor /= 1.2;
                    else ZoomFactor /= Math.Min(Math.Abs((double)loc1.Width / a.Width), Math.Abs((double)loc1.Height / a.Height));
                }
                // Adds half the growth of the preview measured in layout units at the new zoom.
                // Going from 1 to 2 on a width of 800 gives (1600 - 800) / 2 / 2 = 200.
                loc3 += (int)Math.Round((((double)loc1.Width * (ZoomFactor / loc2) - loc1.Width) / 2 / ZoomFactor));
                loc4 += (int)Math.Round((((double)loc1.Height * (ZoomFactor / loc2) - loc1.Height) / 2 / ZoomFactor));
                SetScrollPosition(-loc3, -loc4, false);
            }
        }

        /// <summary>
        /// a = true cancels: the rubber band is erased without zooming, and a margin drag is
        /// dropped. Returns false when no operation was running.
        /// </summary>
        bool EndMouseOperation(bool a) {
            if (mouseOperation == MouseOpEnum.None) return false;

            MouseOpEnum loc2 = mouseOperation;
            // Cleared before any side effect, so a call made while ending finds no operation and
            // returns false.
            mouseOperation = MouseOpEnum.None;

            MarginIndexEnum loc3 = MarginIndexEnum.None;
            float loc4 = 0;

            animationTimer.Stop();
            switch (loc2) {
                case MouseOpEnum.Drag:
                    UnlockHistory(HistorySavedActionsEnum.Scroll, Strings.History.Scroll);
                    break;
                case MouseOpEnum.Pan:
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
                    DrawRubberBand(RubberDrawOp.End);
                    if (!a) {
                        Rectangle loc1 = DrawingUtil.RectFromCorners(dragStartPoint, dragCurrentPoint);
                        ZoomToRectangle(loc1, loc2 == MouseOpEnum.ZoomIn);
                    }
                    break;
                case MouseOpEnum.MarginResize:
                    DrawRubberLine(RubberDrawOp.End);
                    if (!a) {
                        loc3 = marginResizeState.MarginIndex;
                        loc4 = marginResizeState.ScaledOffset;
                    }
                    marginResizeState = null;
                    break;
            }
            panDirection = WorldDirectionFlags.None;
            dragStartPoint = dragCurrentPoint = Point.Empty;
            isAltDown = false;
            UpdateCursor();

            // The margin change runs last, after the drag state and cursor are reset.
            if (!IsLocked && loc3 != MarginIndexEnum.None) ApplyMarginChange(loc3, loc4);
            return true;
        }

        void OnDragTimerTick(object a, EventArgs b) {
            // Skips a tick that arrives while another tick is still being handled.
            if (isAnimating) return;
            isAnimating = true;
            // Losing focus cancels the running operation outside design mode.
            if (!Focused && !DesignMode)
                EndMouseOperation(true);
            else {
            int loc1 = 0;
            int loc2 = 0;
            switch (mouseOperation) {
                case MouseOpEnum.Pan:
                    WorldDirectionFlags loc3 = panDirection;
                    panDirection = WorldDirectionFlags.None;
                    if (verticalScrollBar.Enabled) {
                        // There is a 12-pixel dead zone around the start point. Beyond it the view
                        // scrolls half the distance per tick, so a pointer 40 px below the start
                        // scrolls 20 and points the cursor South. Vertical and horizontal flags
                        // combine, as in North with East.
                        loc2 = (dragCurrentPoint.Y - dragStartPoint.Y) / 2;
                        if (dragCurrentPoint.Y < dragStartPoint.Y - 12) panDirection = WorldDirectionFlags.North;
                        else if (dragCurrentPoint.Y > dragStartPoint.Y + 12) panDirection = WorldDirectionFlags.South;
                        else loc2 = 0;
                    }
                    if (horizontalScrollBar.Enabled) {
                        loc1 = (dragCurrentPoint.X - dragStartPoint.X) / 2;
                        if (dragCurrentPoint.X < dragStartPoint.X - 12) panDirection |= WorldDirectionFlags.West;
                        else if (dragCurrentPoint.X > dragStartPoint.X + 12) panDirection |= WorldDirectionFlags.East;
                        else loc1 = 0;
                    }
                    if (panDirection != loc3) UpdateCursor();
                    ScrollByOffset(loc1, loc2, true);
                    DrawPanCursor();
                    break;
                case MouseOpEnum.Select:
                    AutoScrollToPoint(dragCurrentPoint, true);
                    ExtendSelectionTo(dragCurrentPoint);
                    break;
                case MouseOpEnum.ZoomIn:
                case MouseOpEnum.ZoomOut:
                    // The band is erased before scrolling. Its start point then shifts by the
                    // scrolled amount in screen pixels, so it stays on the same spot of the
                    // document.
                    DrawRubberBand(RubberDrawOp.Erase);
                    PointF loc5 = previewScrollOffset;
                    AutoScrollToPoint(dragCurrentPoint, false);
                    loc1 = (int)Math.Round((previewScrollOffset.X - loc5.X) * ZoomFactor);
                    loc2 = (int)Math.Round((previewScrollOffset.Y - loc5.Y) * ZoomFactor);
                    dragStartPoint.Offset(loc1, loc2);
                    DrawRubberBand(RubberDrawOp.Draw);
                    break;
                case MouseOpEnum.MarginResize:
                {
                    DrawRubberLine(RubberDrawOp.Erase);
                    PointF loc6 = previewScrollOffset;
                    Point loc7;
                    // Auto-scroll runs only along the margin's axis. The other coordinate is
                    // pinned to the preview edge.
                    if (marginResizeState.IsVertical)
                        loc7 = new Point(PreviewRectangle.X, dragCurrentPoint.Y);
                    else
                        loc7 = new Point(dragCurrentPoint.X, PreviewRectangle.Y);
                    AutoScrollToPoint(loc7, false);
                    loc1 = (int)Math.Round((previewScrollOffset.X - loc6.X) * ZoomFactor);
                    loc2 = (int)Math.Round((previewScrollOffset.Y - loc6.Y) * ZoomFactor);
                    dragStartPoint.Offset(loc1, loc2);
                    // The margin moves by whichever axis actually scrolled.
                    marginResizeState.ShiftMargin(loc1 == 0 ? loc2 : loc1);
                    isAltDown = Control.ModifierKeys == Keys.Alt;
                    DrawRubberLine(RubberDrawOp.Draw);
                    break;
                }
            }
            }
            isAnimating = false;
        }

        HideMarginsFlags HitTestMargins(Point a, HideMarginsFlags b) {
            // Six screen pixels of hit slack in layout units, which is 3 at zoom 2. Gaps thinner
            // than this are widened by half of it on each side.
            int loc1 = (int)(6 / ZoomFactor);
            HideMarginsFlags loc2 = HideMarginsFlags.None;
            if (!PreviewRectangle.Contains(a)) return loc2;
            a = ToPageCoordinatesInt(a); // screen -> physical
            int loc3 = Math.Min(firstRowIndex + visibleRowCount, pageGrid.GetLength(0));
            // Horizontal bands are the gaps above each visible row's first page, plus a very tall
            // band below the last row. A visible row with no page makes the whole test return
            // None.
            if ((b & HideMarginsFlags.Horizontal) != 0) {
                float loc4 = firstRowIndex == 0 ? -documentOffset.Y : 0;
                for (int loc5 = firstRowIndex; loc5 < loc3; loc5++) {
                    PageSlot loc6 = null;
                    for (int loc7 = 0; loc7 < pageGrid.GetLength(1); loc7++) {
                        loc6 = pageGrid[loc5, loc7];
                        if (loc6 != null) break;
                    }
                    if (loc6 == null) return HideMarginsFlags.None;
                    RectangleF loc8 = new RectangleF(-documentOffset.X, loc4, contentSize.Width + documentOffset.X * 2, loc6.pageBounds.Top - loc4);
                    if (loc8.Height < loc1) loc8.Inflate(0, loc1 / 2);
                    if (loc8.Contains(a)) {
                        loc2 |= HideMarginsFlags.Horizontal;
                        break;
                    }
                    loc4 = loc6.pageBounds.Bottom;
                    if (loc5 + 1 == loc3) {
                        loc8 = new RectangleF(-documentOffset.X, loc6.pageBounds.Bottom, contentSize.Width + documentOffset.X * 2, 1073741824f);
                        if (loc8.Height < loc1) loc8.Inflate(0, loc1 / 2);
                        if (loc8.Contains(a)) {
                            loc2 |= HideMarginsFlags.Horizontal;
                            break;
                        }
                    }
                }
            }
            // Vertical bands are the gaps left of each column's first page, plus a very wide band
            // right of the last column.
            if ((b & HideMarginsFlags.Vertical) != 0) {
                int loc9 = firstRowIndex == 0 ? documentOffset.Y : 0;
                float loc10 = -documentOffset.X;
                for (int loc11 = 0; loc11 < pageGrid.GetLength(1); loc11++) {
                    PageSlot loc12 = null;
                    for (int loc13 = 0; loc13 < pageGrid.GetLength(0); loc13++) {
                        loc12 = pageGrid[loc13, loc11];
                        if (loc12 != null) break;
                    }
                    if (loc12 == null) return HideMarginsFlags.None;
                    RectangleF loc14 = new RectangleF(loc10, -loc9, loc12.pageBounds.Left - loc10, contentSize.Height + loc9 * 2);
                    if (loc14.Width < loc1) loc14.Inflate(loc1 / 2, 0);
                    if (loc14.Contains(a)) {
                        loc2 |= HideMarginsFlags.Vertical;
                        break;
                    }
                    loc10 = loc12.pageBounds.Right;
                    if (loc11 + 1 == pageGrid.GetLength(1)) {
                        loc14 = new RectangleF(loc12.pageBounds.Right, -loc9, 1073741824f, contentSize.Height + loc9 * 2);
                        if (loc14.Width < loc1) loc14.Inflate(loc1 / 2, 0);
                        if (loc14.Contains(a)) {
                            loc2 |= HideMarginsFlags.Vertical;
                            break;
                        }
                    }
                }
            }
            return loc2;
        }

        void DrawRubberBand(RubberDrawOp a) {
            Point loc1 = PointToScreen(dragStartPoint);
            Point loc2 = PointToScreen(dragCurrentPoint);
            // Here each edge is a reversible line clipped to the preview, so the same call both
            // draws and erases the band. The corners are sorted first so the widths and heights
            // are not negative.
            if (isLegacyOS) {
                if (loc1.X > loc2.X) {
                    int loc3 = loc1.X;
                    loc1.X = loc2.X;
                    loc2.X = loc3;
                }
                if (loc1.Y > loc2.Y) {
                    int loc4 = loc1.Y;
                    loc1.Y = loc2.Y;
                    loc2.Y = loc4;
                }
                Rectangle loc5 = new Rectangle(loc1.X, loc1.Y, loc2.X - loc1.X, 0);
                Rectangle loc6 = new Rectangle(loc2.X, loc1.Y, 0, loc2.Y - loc1.Y);
                Rectangle loc7 = new Rectangle(loc1.X, loc1.Y, 0, loc2.Y - loc1.Y);
                Rectangle loc8 = new Rectangle(loc1.X, loc2.Y, loc2.X - loc1.X, 0);
                Rectangle loc9 = base.RectangleToScreen(PreviewRectangle);
                loc5.Intersect(loc9);
                loc6.Intersect(loc9);
                loc7.Intersect(loc9);
                loc8.Intersect(loc9);
                ControlPaint.DrawReversibleLine(loc5.Location, new Point(loc5.Right, loc5.Y), reversibleLineColor);
                ControlPaint.DrawReversibleLine(loc6.Location, new Point(loc6.X, loc6.Bottom), reversibleLineColor);
                ControlPaint.DrawReversibleLine(loc7.Location, new Point(loc7.X, loc7.Bottom), reversibleLineColor);
                ControlPaint.DrawReversibleLine(loc8.Location, new Point(loc8.Right, loc8.Y), reversibleLineColor);
            } else {
                if (a == RubberDrawOp.Draw || a == RubberDrawOp.Erase) {
                    // The painter is created on the first Draw or Erase with the preview's screen
                    // bounds. End disposes it.
                    if (rubberPainter == null) {
                        rubberPainter = new Util.RubberPainter();
                        rubberPainter.DrawBegin(base.RectangleToScreen(PreviewRectangle));
                    }
                    rubberPainter.DrawRectangle(loc1, loc2);
                } else if (a == RubberDrawOp.End) {
                    if (rubberPainter != null) {
                        rubberPainter.Dispose();
                        rubberPainter = null;
                    }
                }
            }
        }

        /// <summary>
        /// ZoomSteps are read as ascending. The result is the nearest step strictly above or below
        /// the current factor, or the current factor when there is none. With steps 0.5, 1, 2 and
        /// factor 1.5, zooming in gives 2 and zooming out gives 1. Without steps the factor moves
        /// 10% within MinZoomFactor and MaxZoomFactor.
        /// </summary>
        double GetNextZoomFactor(bool a) {
            if (ZoomSteps != null) {
                double loc1 = ZoomFactor, loc2 = loc1, loc3 = loc1;
                foreach (float loc4 in ZoomSteps) {
                    if (loc1 > loc4) loc2 = loc4;
                    else if (loc1 < loc4) {
                        loc3 = loc4;
                        break;
                    }
                }
                if (!a) return loc2;
                return loc3;
            }
            return Math.Min(Math.Max(ZoomFactor * (a ? 1.1 : 0.9), MinZoomFactor), MaxZoomFactor);
        }

        // Event-handling methods:
        void OnHistoryOptionsChanged(object a, System.ComponentModel.PropertyChangedEventArgs b) {
            OnPropertyChanged("HistoryOptions");
        }

        void OnLayoutPropertyChanged(object a, System.ComponentModel.PropertyChangedEventArgs b) {
            if (layoutDepth == 0) RefreshLayoutDefault();
        }

        void SetToolTipStrings(object a, PreviewToolTip.ToolTipRequestEventArgs b) {
            // HideMarginsOnSingleClick picks whether the margin tips mention a double click.
            if (!CompatibilityOptions.HideMarginsOnSingleClick) {
                b.ToolTips[CursorOpEnum.HideMarginsHorz] = Strings.PreviewPaneToolTips.DoubleClickToHideMarginsHorz;
                b.ToolTips[CursorOpEnum.HideMarginsVert] = Strings.PreviewPaneToolTips.DoubleClickToHideMarginsVert;
                b.ToolTips[CursorOpEnum.HideMarginsAll] = Strings.PreviewPaneToolTips.DoubleClickToHideMarginsAll;
                b.ToolTips[CursorOpEnum.ShowMarginsHorz] = Strings.PreviewPaneToolTips.DoubleClickToShowMarginsHorz;
                b.ToolTips[CursorOpEnum.ShowMarginsVert] = Strings.PreviewPaneToolTips.DoubleClickToShowMarginsVert;
                b.ToolTips[CursorOpEnum.ShowMarginsAll] = Strings.PreviewPaneToolTips.DoubleClickToShowMarginsAll;
            } else {
                b.ToolTips[CursorOpEnum.HideMarginsHorz] = Strings.PreviewPaneToolTips.HideMarginsHorz;
                b.ToolTips[CursorOpEnum.HideMarginsVert] = Strings.PreviewPaneToolTips.HideMarginsVert;
                b.ToolTips[CursorOpEnum.HideMarginsAll] = Strings.PreviewPaneToolTips.HideMarginsAll;
                b.ToolTips[CursorOpEnum.ShowMarginsHorz] = Strings.PreviewPaneToolTips.ShowMarginsHorz;
                b.ToolTips[CursorOpEnum.ShowMarginsVert] = Strings.PreviewPaneToolTips.ShowMarginsVert;
                b.ToolTips[CursorOpEnum.ShowMarginsAll] = Strings.PreviewPaneToolTips.ShowMarginsAll;
            }
            b.ToolTips[CursorOpEnum.ResizeMarginTop] = Strings.PreviewPaneToolTips.ResizeMarginTop;
            b.ToolTips[CursorOpEnum.ResizeMarginBottom] = Strings.PreviewPaneToolTips.ResizeMarginBottom;
            b.ToolTips[CursorOpEnum.ResizeMarginLeft] = Strings.PreviewPaneToolTips.ResizeMarginLeft;
            b.ToolTips[CursorOpEnum.ResizeMarginRight] = Strings.PreviewPaneToolTips.ResizeMarginRight;
        }

        private void InitializeContainer()
        {
            this.componentContainer = new System.ComponentModel.Container();
        }

        /// <summary>
        /// While locked, only the latest value is kept. A 200 ms timer, created once, applies it
        /// after the lock ends. Unlike the Document setter, this path does not suspend history.
        /// </summary>
        internal void SetDocumentObject(object a)
        {
            if (!this.IsLocked)
            {
                this.ApplyDocument(a);
                return;
            }
            this.lastState = a;
            if (this.deferredDocumentTimer == null)
            {
                this.deferredDocumentTimer = new System.Windows.Forms.Timer();
                this.deferredDocumentTimer.Tick += new System.EventHandler(this.OnDeferredDocumentTick);
                this.deferredDocumentTimer.Interval = 200;
                this.deferredDocumentTimer.Enabled = true;
            }
        }

        private void OnDeferredDocumentTick(object a, System.EventArgs b)
        {
            if (!this.IsDisposed)
            {
                if (!this.IsLocked)
                {
                    if (this.deferredDocumentTimer != null)
                    {
                        // The timer is disposed before applying, so a later locked call creates a
                        // new one.
                        this.deferredDocumentTimer.Dispose();
                        this.deferredDocumentTimer = null;
                    }
                    object pending = this.lastState;
                    this.lastState = null;
                    this.ApplyDocument(pending);
                }
            }
        }

        internal void ApplyDocument(object a)
        {
            // Rulers drop their page before the old handler is disposed.
            if ((this.ShowRulers & ShowRulersFlags.Vertical) != ShowRulersFlags.None)
            {
                this.verticalRuler.Page = null;
            }
            if ((this.ShowRulers & ShowRulersFlags.Horizontal) != ShowRulersFlags.None)
            {
                this.horizontalRuler.Page = null;
            }
            // Makes EnsureDefaultDocument a no-op while the swap runs.
            this.isDocumentUpdating = true;
            this.currentDocument.Dispose();
            this.currentDocument = NullDocumentHandler.Instance;
            try
            {
                // When the default detached collection is being installed, the existing Pages are
                // kept and not reloaded.
                if (!this.isDefaultDocumentApplying)
                {
                    this.Pages.Clear();
                }
                if (a != null)
                {
                    this.currentDocument = DocumentHandlerBase.Create(this, a);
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
                if (!this.IsLocked)
                {
                    this.SetDocumentNow(value);
                    return;
                }
                this.lastState = value;
                if (this.deferredDocumentTimer == null)
                {
                    this.deferredDocumentTimer = new System.Windows.Forms.Timer();
                    this.deferredDocumentTimer.Tick += new System.EventHandler(this.OnDocumentTimerTick);
                    this.deferredDocumentTimer.Interval = 200;
                    this.deferredDocumentTimer.Enabled = true;
                }
            }
        }

        private void OnDocumentTimerTick(object a, System.EventArgs b)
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

        /// <summary>
        /// History is suspended during the swap and resumed as a DocumentOpen step.
        /// </summary>
        private void SetDocumentNow(object a)
        {
            this.LockHistory();
            this.ApplyDocument(a);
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

        /// <summary>
        /// Skipped while a document is being applied or rendered. The assignment goes through the
        /// Document setter, so it is deferred while locked.
        /// </summary>
        private void EnsureDefaultDocument()
        {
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

        private void ApplyMarginChange(MarginIndexEnum a, float b)
        {
            if (!this.IsLocked)
            {
                using (new LayoutSection(this, HistorySavedActionsEnum.DocumentChangeMargins))
                {
                    try
                    {
                        // The offset is captured before SetMargin. If the margin changes and the
                        // offset ends up empty, the earlier position is restored.
                        PointF offset = this.previewScrollOffset;
                        if (this.currentDocument.SetMargin(a, b) && this.previewScrollOffset.IsEmpty)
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
