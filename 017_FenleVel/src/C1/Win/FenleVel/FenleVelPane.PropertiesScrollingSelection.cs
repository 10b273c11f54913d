using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using System.Resources;
using C1.Win;
using C1.FenleVel;
using C1.Win.Themes.Shared;

namespace C1.Win.FenleVel
{
    public partial class FenleVelPane : Panel, INotifyPropertyChanged, ISupportInitialize, C1.FenleVel.ICollectionOwner, IC1ThemeControl
    {
        #region public properties...
        /// <summary>
        /// Gets or sets the page settings of the current document.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(null)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PageSettings PageSettings
        {
            get
            {
                // Before it is returned, the document's page settings go through AdjustPaperSize
                // against the pane's PrinterSettings whenever both exist.
                PageSettings pageSettings = currentDocument.DefaultPageSettings;
                if (pageSettings != null && PrinterSettings != null)
                    C1.FenleVel.PrintingUtil.AdjustPaperSize(pageSettings, PrinterSettings);
                return pageSettings;
            }
            set
            {
                // The change runs inside a LayoutSection tagged DocumentChangePageSettings, and
                // the notification is raised only after the section is disposed.
                using (new LayoutSection(this, HistorySavedActionsEnum.DocumentChangePageSettings))
                {
                    currentDocument.DefaultPageSettings = value;
                    // The document's printer name is synced to the pane's printer so both refer to
                    // the same printer.
                    if (PrinterSettings != null && currentDocument.DefaultPageSettings.PrinterSettings.PrinterName != PrinterSettings.PrinterName)
                        currentDocument.DefaultPageSettings.PrinterSettings.PrinterName = PrinterSettings.PrinterName;
                }
                OnPropertyChanged("PageSettings");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current document can be reflowed.
        /// </summary>
        [Browsable(false)]
        public bool Reflowable
        {
            get { return currentDocument.IsReadyToLayout; }
        }

        /// <summary>
        /// Gets or sets the color used to fill the document pages in the preview before drawing the content.
        /// </summary>
        [C1Description("FenleVelPane.PagesFillColor", "The color used to fill the document pages in the preview before drawing the content.")]
        [C1Category("Preview")]
        public Color PagesFillColor
        {
            get { return backgroundColor; }
            set
            {
                backgroundColor = value;
                this.Invalidate();
                OnPropertyChanged("PagesFillColor");
            }
        }
        protected internal bool ShouldSerializePagesFillColor()
        {
            return backgroundColor != DefaultBackColor;
        }
        /// <summary>
        /// Resets the <see cref="PagesFillColor"/> property to its default value.
        /// </summary>
        public void ResetPagesFillColor()
        {
            backgroundColor = DefaultBackColor;
        }

        /// <summary>
        /// Gets the collection of preview pages.
        /// </summary>
        [Browsable(false)]
        public PreviewPages Pages
        {
            get { return previewPages; }
        }

        /// <summary>
        /// Gets or sets the amount of padding between pages in the preview.
        /// </summary>
        [C1Description("FenleVelPane.PagesPadding", "The amount of padding between pages in the preview.")]
        [C1Category("Preview")]
        public Size PagesPadding
        {
            get { return minPageSize; }
            set
            {
                using (new LayoutSection(this, HistorySavedActionsEnum.None))
                {
                    minPageSize = value;
                }
                OnPropertyChanged("PagesPadding");
            }
        }
        protected internal bool ShouldSerializePagesPadding()
        {
            return minPageSize != DefaultMinPageSize;
        }
        /// <summary>
        /// Resets the <see cref="PagesPadding"/> property to its default value.
        /// </summary>
        public void ResetPagesPadding()
        {
            minPageSize = DefaultMinPageSize;
        }

        /// <summary>
        /// Gets or sets the amount of padding between pages in the preview used when margins are hidden.
        /// </summary>
        [C1Description("FenleVelPane.PagesPaddingSmall", "The amount of padding between pages in the preview used when margins are hidden.")]
        [C1Category("Preview")]
        public Size PagesPaddingSmall
        {
            get { return maxPageSize; }
            set
            {
                using (new LayoutSection(this, HistorySavedActionsEnum.None))
                {
                    maxPageSize = value;
                }
                OnPropertyChanged("PagesPaddingSmall");
            }
        }
        protected internal bool ShouldSerializePagesPaddingSmall()
        {
            return maxPageSize != DefaultMaxPageSize;
        }
        /// <summary>
        /// Resets the <see cref="PagesPaddingSmall"/> property to its default value.
        /// </summary>
        public void ResetPagesPaddingSmall()
        {
            maxPageSize = DefaultMaxPageSize;
        }

        /// <summary>
        /// Gets or sets the amount of padding between pages and the preview window edges.
        /// </summary>
        [C1Description("FenleVelPane.SidesPadding", "The amount of padding between pages and the preview window edges.")]
        [C1Category("Preview")]
        public Size SidesPadding
        {
            get { return defaultPageSize; }
            set
            {
                using (new LayoutSection(this, HistorySavedActionsEnum.None))
                {
                    defaultPageSize = value;
                }
                OnPropertyChanged("SidesPadding");
            }
        }
        protected internal bool ShouldSerializeSidesPadding()
        {
            return defaultPageSize != DefaultPageSize;
        }
        /// <summary>
        /// Resets the <see cref="SidesPadding"/> property to its default value.
        /// </summary>
        public void ResetSidesPadding()
        {
            defaultPageSize = DefaultPageSize;
        }

        /// <summary>
        /// Gets the padding between pages currently in effect.
        /// </summary>
        [Browsable(false)]
        public Size PagesPaddingCurr
        {
            get
            {
                // Each axis picks small or normal padding independently.
                int width = UseSmallHorizontalPadding ? PagesPaddingSmall.Width : PagesPadding.Width;
                int height = UseSmallVerticalPadding ? PagesPaddingSmall.Height : PagesPadding.Height;
                return new Size(width, height);
            }
        }

        /// <summary>
        /// Gets the rectangle of the preview area in client coordinates.
        /// </summary>
        [Browsable(false)]
        public Rectangle PreviewRectangle
        {
            get
            {
                // The preview area starts after the ruler inset and excludes both scroll bars.
                return new Rectangle(rulerInset.Width, rulerInset.Height,
                    this.Width - rulerInset.Width - verticalScrollBar.Width,
                    this.Height - rulerInset.Height - horizontalScrollBar.Height);
            }
        }

        /// <summary>
        /// Gets the rectangle of the current page on the vertical ruler.
        /// </summary>
        [Browsable(false)]
        public Rectangle VertPageRulerRectangle
        {
            get
            {
                if ((ShowRulers & ShowRulersFlags.Vertical) == 0)
                    return Rectangle.Empty;
                PageSlot layout = GetVisiblePage(StartPageIdx);
                if (layout == null)
                    return Rectangle.Empty;
                // The marker is inset 4 px on each side across the ruler. Its position is (scroll
                // + document offset + page Y) times zoom, plus the inset. For example, inset 20,
                // scroll -100, offset 10, Y 50 and zoom 2 give -60, which is partly above the
                // area.
                return new Rectangle(4,
                    (int)Math.Round(rulerInset.Height + (previewScrollOffset.Y + documentOffset.Y + layout.pageBounds.Y) * ZoomFactor),
                    rulerInset.Width - 8,
                    (int)Math.Round(layout.pageBounds.Height * ZoomFactor));
            }
        }

        /// <summary>
        /// Gets the rectangle of the current page on the horizontal ruler.
        /// </summary>
        [Browsable(false)]
        public Rectangle HorzPageRulerRectangle
        {
            get
            {
                if ((ShowRulers & ShowRulersFlags.Horizontal) == 0)
                    return Rectangle.Empty;
                PageSlot layout = GetVisiblePage(StartPageIdx);
                if (layout == null)
                    return Rectangle.Empty;
                return new Rectangle(
                    (int)Math.Round(rulerInset.Width + (previewScrollOffset.X + documentOffset.X + layout.pageBounds.X) * ZoomFactor),
                    4,
                    (int)Math.Round(layout.pageBounds.Width * ZoomFactor),
                    rulerInset.Height - 8);
            }
        }

        /// <summary>
        /// Gets the area of the vertical ruler.
        /// </summary>
        [Browsable(false)]
        public Rectangle VertRulerArea
        {
            get
            {
                if ((ShowRulers & ShowRulersFlags.Vertical) == 0)
                    return Rectangle.Empty;
                return new Rectangle(4, rulerInset.Height, rulerInset.Width - 8, PreviewRectangle.Height);
            }
        }

        /// <summary>
        /// Gets the area of the horizontal ruler.
        /// </summary>
        [Browsable(false)]
        public Rectangle HorzRulerArea
        {
            get
            {
                if ((ShowRulers & ShowRulersFlags.Horizontal) == 0)
                    return Rectangle.Empty;
                return new Rectangle(rulerInset.Width, 4, PreviewRectangle.Width, rulerInset.Height - 8);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the pages fit the paper.
        /// </summary>
        [Browsable(false)]
        public bool PagesFitPaper
        {
            get { return fitPaper; }
        }

        /// <summary>
        /// Gets the tooltip used to display tooltips in the preview.
        /// </summary>
        [C1Description("FenleVelPane.ToolTip", "ToolTip used to display tooltips in the preview. Change this to customize the way preview tooltips look (e.g. change colors etc.).")]
        [C1Category("Preview")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public PreviewToolTip ToolTip
        {
            get { return toolTip; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show tooltips.
        /// </summary>
        [C1Description("FenleVelPane.ShowToolTips", "Indicates whether to show tooltips.")]
        [C1Category("Preview")]
        [DefaultValue(true)]
        public bool ShowToolTips
        {
            get { return toolTip.IsActivated; }
            set
            {
                toolTip.IsActivated = value;
                OnPropertyChanged("ShowToolTips");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the pane should handle the common preview keys.
        /// </summary>
        [C1Description("FenleVelPane.HandleKeyboard", "Indicates whether the FenleVelPane should handle the common preview keys.")]
        [C1Category("Preview")]
        [DefaultValue(true)]
        public bool HandleKeyboard
        {
            get { return handleKeys; }
            set
            {
                // Unlike the other setters, this one raises the notification only on an actual
                // change.
                if (handleKeys != value)
                {
                    handleKeys = value;
                    OnPropertyChanged("HandleKeyboard");
                }
            }
        }

        /// <summary>
        /// Gets or sets the array of preset zoom factors.
        /// </summary>
        [C1Description("FenleVelPane.ZoomSteps", "The array of preset zoom factors.")]
        [C1Category("Preview")]
        public float[] ZoomSteps
        {
            get { return zoomStepValues; }
            set
            {
                zoomStepValues = value;
                OnPropertyChanged("ZoomSteps");
            }
        }
        protected internal bool ShouldSerializeZoomSteps()
        {
            // Element-wise comparison, so an equal array that is a different instance is not
            // serialized.
            if (zoomStepValues.Length != DefaultZoomSteps.Length)
                return true;
            for (int i = 0; i < zoomStepValues.Length; i++)
                if (zoomStepValues[i] != DefaultZoomSteps[i])
                    return true;
            return false;
        }
        /// <summary>
        /// Resets the <see cref="ZoomSteps"/> property to its default value.
        /// </summary>
        public void ResetZoomSteps()
        {
            // A clone is stored so that edits to the ZoomSteps array never change
            // DefaultZoomSteps.
            zoomStepValues = (float[])DefaultZoomSteps.Clone();
        }

        /// <summary>
        /// Gets or sets the string that is interpreted by attached controls as the current status string.
        /// </summary>
        [C1Description("FenleVelPane.StatusText", "The string that is interpreted by attached controls as the current status string.")]
        [C1Category("Preview")]
        [DefaultValue("")]
        public string StatusText
        {
            get { return searchText; }
            set
            {
                searchText = value;
                OnPropertyChanged("StatusText");
            }
        }

        /// <summary>
        /// Gets the set of cursors used in the preview.
        /// </summary>
        [C1Description("FenleVelPane.PreviewCursors", "The set of cursors used in the preview.")]
        [C1Category("Preview")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public FenleVelCursors PreviewCursors
        {
            get { return previewCursors; }
        }

        /// <summary>
        /// Gets the options controlling the behavior of export modules.
        /// </summary>
        [C1Description("FenleVelPane.ExportOptions", "Options controlling the behavior of export modules.")]
        [C1Category("Preview")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ExportOptions ExportOptions
        {
            get { return exportOptions; }
        }
        protected bool ShouldSerializeExportOptions()
        {
            return exportOptions.ShouldSerialize();
        }

        /// <summary>
        /// Gets the print preview control containing the current preview pane, or null.
        /// </summary>
        [C1Description("FenleVelPane.PrintPreviewControl", "The print preview control containing the current preview pane, or null.")]
        [C1Category("Preview")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public C1PrintPreviewControl PrintPreviewControl
        {
            get { return Util.GetParentPreviewControl(this); }
        }

        /// <summary>
        /// Gets a value indicating whether anything is selected in the current preview pane.
        /// </summary>
        [C1Description("FenleVelPane.HasSelection", "Indicates whether anything is selected in the current preview pane.")]
        [C1Category("Preview")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool HasSelection
        {
            get { return !document.IsCollapsed; }
        }

        /// <summary>
        /// Gets the object which determines compatibility with previous versions of the pane.
        /// </summary>
        [Browsable(true)]
        [C1Description("FenleVelPane.CompatibilityOptions", "The CompatibilityOptions object which determines compatibility with previous versions of FenleVelPane.")]
        [C1Category("Preview")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public CompatibilityOptions CompatibilityOptions
        {
            get { return compatSettings; }
        }
        protected bool ShouldSerializeCompatibilityOptions()
        {
            return compatSettings.ShouldSerialize();
        }
        protected void ResetCompatibilityOptions()
        {
            compatSettings.Reset();
        }
        #endregion

        #region helper methods...
        // hit-tests the top and bottom margin markers on the vertical ruler:
        private MarginDragInfo HitTestVertRuler(int pageIdx)
        {
            // No marker can be dragged when nothing is laid out (firstRowIndex -1), the zoom is
            // below DefaultMinZoom, the pages do not fit the paper, the document cannot be
            // reflowed, or small padding is in use. Only the start page is tested, within 6 px,
            // with units from the current region's metric setting.
            if (UseSmallVerticalPadding || firstRowIndex == -1 || ZoomFactor < DefaultMinZoom || (ShowRulers & ShowRulersFlags.Vertical) == 0 || !PagesFitPaper || !Reflowable)
                return null;
            PageSlot layout = GetVisiblePage(StartPageIdx);
            if (layout != null)
            {
                // near top?
                if (Math.Abs(Point.Round(PageToControlPoint(layout, new PointF(0, layout.margins.Right))).Y - pageIdx) < 6)
                    return new MarginDragInfo(layout, MarginIndexEnum.Top, VertPageRulerRectangle, ZoomFactor, System.Globalization.RegionInfo.CurrentRegion.IsMetric);
                // near bottom?
                if (Math.Abs(Point.Round(PageToControlPoint(layout, new PointF(0, layout.pageBounds.Height - layout.margins.Bottom))).Y - pageIdx) < 6)
                    return new MarginDragInfo(layout, MarginIndexEnum.Bottom, VertPageRulerRectangle, ZoomFactor, System.Globalization.RegionInfo.CurrentRegion.IsMetric);
            }
            return null;
        }

        // hit-tests the left and right margin markers on the horizontal ruler:
        private MarginDragInfo HitTestHorzRuler(int pageIdx)
        {
            // Same rules as HitTestVertRuler, applied to the left and right markers of the start
            // page.
            if (UseSmallHorizontalPadding || firstRowIndex == -1 || ZoomFactor < DefaultMinZoom || (ShowRulers & ShowRulersFlags.Horizontal) == 0 || !PagesFitPaper || !Reflowable)
                return null;
            PageSlot layout = GetVisiblePage(StartPageIdx);
            if (layout != null)
            {
                // near left?
                if (Math.Abs(Point.Round(PageToControlPoint(layout, new PointF(layout.margins.Left, 0))).X - pageIdx) < 6)
                    return new MarginDragInfo(layout, MarginIndexEnum.Left, HorzPageRulerRectangle, ZoomFactor, System.Globalization.RegionInfo.CurrentRegion.IsMetric);
                // near right?
                if (Math.Abs(Point.Round(PageToControlPoint(layout, new PointF(layout.pageBounds.Width - layout.margins.Top, 0))).X - pageIdx) < 6)
                    return new MarginDragInfo(layout, MarginIndexEnum.Right, HorzPageRulerRectangle, ZoomFactor, System.Globalization.RegionInfo.CurrentRegion.IsMetric);
            }
            return null;
        }
        /// <summary>
        /// Non-continuous only: when the rows are shorter than the visible height, half the slack
        /// is passed as a relative offset. For example, 1000 px at zoom 0.5 is 2000 units; rows of
        /// 1500 give 500 of slack and an offset of 250. SetScrollPosition still clamps the result.
        /// </summary>
        private void CenterSinglePage()
        {
            if (Continuous)
                return;
            int top, h;
            GetVerticalExtent(out top, out h);
            if (h > 0)
            {
                double scrollTo = PreviewRectangle.Height / ZoomFactor - h;
                if (scrollTo > 0)
                    SetScrollPosition(0, scrollTo / 2, false);
            }
        }
        // updates the scroll bars to the current layout:
        private void UpdateScrollBars(bool shrinkHeavy)
        {
            Rectangle client = PreviewRectangle;
            if (client.Width <= 0 || client.Height <= 0)
                return;
            // Continuous or unrestricted: the vertical range covers the whole content. Restricted:
            // it covers only the current layout rows plus side padding above and below, all
            // zoomed.
            if (Continuous || !RestrictScrollToPage)
            {
                // vertical scrollbar
                int max = (int)Math.Round(contentSize.Height * ZoomFactor);
                ConfigureScrollBar(verticalScrollBar, client.Height, max, 10);
            }
            else
            {
                int top, h;
                GetVerticalExtent(out top, out h);
                h += SidesPadding.Height * 2;
                h = (int)Math.Round(h * ZoomFactor);
                ConfigureScrollBar(verticalScrollBar, client.Height, h, 10);
            }

            // horizontal scrollbar
            int width = (int)Math.Round(contentSize.Width * ZoomFactor);
            ConfigureScrollBar(horizontalScrollBar, client.Width, width, 4);
            // Reapplies the current thumb positions as document offsets so that the offset is
            // clamped against the new extents. For example, a Value of 300 at zoom 1.5 gives an
            // offset of -200.
            if (shrinkHeavy)
                SetScrollPosition(-horizontalScrollBar.Value / ZoomFactor, -verticalScrollBar.Value / ZoomFactor, true);
        }
        private static void ConfigureScrollBar(System.Windows.Forms.ScrollBar bar, int clientSize, int imageSize, int smallChange)
        {
            bar.Minimum = 0;
            if (imageSize - clientSize > 0)
            {
                if (bar.Maximum != imageSize)
                {
                    // The thumb keeps its relative position when the range changes. For example,
                    // Value 200 with Maximum 1000 and a new size of 1500 gives 300. Maximum is
                    // assigned before Value because a ScrollBar rejects a Value outside
                    // Minimum..Maximum with an exception.
                    int newValue = bar.Maximum > 0 ? (int)Math.Round(bar.Value * (double)imageSize / bar.Maximum) : 0;
                    bar.Maximum = imageSize;
                    bar.Value = newValue;
                }
                bar.LargeChange = clientSize;
                bar.SmallChange = smallChange;
                bar.Enabled = true;
            }
            else
            {
                // The content fits, so the bar is reset to a zero range and disabled;
                // SetScrollPosition then leaves its Value alone.
                bar.Maximum = 0;
                bar.Value = 0;
                bar.Enabled = false;
            }
        }
        private void LayoutScrollBars()
        {
            // Bars are placed from system scroll bar metrics and begin after the ruler inset.
            horizontalScrollBar.Location = new Point(rulerInset.Width, this.Height - SystemInformation.HorizontalScrollBarHeight);
            horizontalScrollBar.Width = this.Width - SystemInformation.VerticalScrollBarWidth - rulerInset.Width;
            verticalScrollBar.Location = new Point(this.Width - SystemInformation.VerticalScrollBarWidth, rulerInset.Height);
            verticalScrollBar.Height = this.Height - SystemInformation.HorizontalScrollBarHeight - rulerInset.Height;
        }
        // scroll event handlers for the scroll bars:
        private void OnHorzScroll(object sender, ScrollEventArgs e)
        {
            // While the thumb is dragged, history stays locked, so the whole drag is recorded as a
            // single Scroll entry when a non-track event arrives.
            if (e.Type == ScrollEventType.ThumbTrack && !IsHistoryLocked)
                this.LockHistory();
            this.TryScrollBy((e.NewValue - e.OldValue) / ZoomFactor, 0);
            if (e.Type != ScrollEventType.ThumbTrack && IsHistoryLocked)
                this.UnlockHistory(HistorySavedActionsEnum.Scroll, Strings.History.Scroll);
            // The thumb is set back to the actual, clamped offset, so it never shows a position
            // the content did not reach.
            e.NewValue = (int)Math.Round(-previewScrollOffset.X * ZoomFactor);
        }
        private void OnVertScroll(object sender, ScrollEventArgs e)
        {
            bool recalc = Continuous || !RestrictScrollToPage;
            switch (e.Type)
            {
                case ScrollEventType.First:
                    // first
                    this.ScrollToPosition(int.MaxValue, int.MaxValue);
                    break;
                case ScrollEventType.Last:
                    // last
                    this.ScrollToPosition(int.MinValue, int.MinValue);
                    break;
                case ScrollEventType.LargeDecrement:
                    // prev page
                    this.ScrollByOffset(0, -verticalScrollBar.LargeChange / ZoomFactor, recalc);
                    break;
                case ScrollEventType.LargeIncrement:
                    // next page
                    this.ScrollByOffset(0, verticalScrollBar.LargeChange / ZoomFactor, recalc);
                    break;
                case ScrollEventType.SmallDecrement:
                    // prev line
                    this.ScrollByOffset(0, -verticalScrollBar.SmallChange / ZoomFactor, recalc);
                    break;
                case ScrollEventType.SmallIncrement:
                    // next line
                    this.ScrollByOffset(0, verticalScrollBar.SmallChange / ZoomFactor, recalc);
                    break;
                case ScrollEventType.ThumbPosition:
                    if (Continuous || RestrictScrollToPage)
                        this.ScrollByOffset(0, (e.NewValue - e.OldValue) / ZoomFactor, recalc);
                    else
                        this.ScrollToCurrentPage(e);
                    // Non-continuous, unrestricted mode: the page to jump to is the one whose
                    // index ShowScrollPageTip stored in pageIndex during the preceding ThumbTrack
                    // events, so ScrollToCurrentPage depends on that tracking having run first.
                    break;
                case ScrollEventType.ThumbTrack:
                    if (!IsHistoryLocked)
                        this.LockHistory();
                    if (Continuous || RestrictScrollToPage)
                        this.ScrollByOffset(0, (e.NewValue - e.OldValue) / ZoomFactor, recalc);
                    else
                        this.ShowScrollPageTip(e);
                    break;
                case ScrollEventType.EndScroll:
                    break;
            }
            if (e.Type != ScrollEventType.ThumbTrack && IsHistoryLocked)
                this.UnlockHistory(HistorySavedActionsEnum.Scroll, Strings.History.Scroll);
            // The thumb is corrected only in the modes where its range covers the full content.
            if (recalc)
                e.NewValue = (int)Math.Round(-previewScrollOffset.Y * ZoomFactor);
        }
        private void ShowScrollPageTip(ScrollEventArgs e)
        {
            // The tooltip is used only in non-continuous vertical dragging with a non-empty grid.
            if (Continuous || e.ScrollOrientation != ScrollOrientation.VerticalScroll || pageGrid.GetLength(0) == 0)
                return;
            // The width of the widest expected text ("N of N") is measured once and cached, so the
            // tooltip keeps a fixed position left of the vertical bar.
            if (dragThreshold == 0)
            {
                string pageOfPages = string.Format(Strings.PreviewPane.ScrollPageOfPagesFmt, Pages.Count, Pages.Count);
                dragThreshold = toolTip.MeasureToolTip(pageOfPages).Width;
            }
            // When moving down, the thumb's bottom edge (value plus LargeChange) picks the row;
            // when moving up, its top edge does.
            double testOffs = (double)e.OldValue;
            if (e.NewValue > e.OldValue)
                testOffs = e.NewValue + verticalScrollBar.LargeChange;
            else if (e.NewValue < e.OldValue)
                testOffs = e.NewValue;
            // Maps the thumb position proportionally onto layout rows. For example, 10 rows with
            // an offset of 500 of Maximum 1000 gives row 5, then the row is clamped into the grid.
            int layoutRow = (int)Math.Round(pageGrid.GetLength(0) * testOffs / verticalScrollBar.Maximum);
            layoutRow = Math.Max(0, Math.Min(pageGrid.GetLength(0) - 1, layoutRow));
            int layoutCol = -1;
            for (layoutCol = 0; layoutCol < pageGrid.GetLength(1); layoutCol++)
                if (pageGrid[layoutRow, layoutCol] != null)
                    break;
            if (layoutRow >= 0 && layoutCol >= 0)
            {
                pageIndex = pageGrid[layoutRow, layoutCol].pageIndex;
                string pageOfPages = string.Format(Strings.PreviewPane.ScrollPageOfPagesFmt, (pageIndex + 1), Pages.Count);
                toolTip.Show(pageOfPages, this, this.Width - dragThreshold - SystemInformation.VerticalScrollBarWidth, this.Height / 2);
            }
            this.Invalidate();
        }

        /// <summary>
        /// Hides the drag tooltip and jumps to the page in pageIndex, which ShowScrollPageTip set
        /// while the thumb was dragged; the event arguments are not read.
        /// </summary>
        private void ScrollToCurrentPage(ScrollEventArgs e)
        {
            toolTip.Hide(this);
            PageSlot layout = GetPageByIndex(pageIndex);
            if (layout != null)
				this.ScrollToPage(layout);
		}
		/// <summary>
		/// Sets the start page first, then scrolls so the page top sits below a gap equal to the
		/// smaller of the side padding and the current page padding. For example, page Y 1200,
		/// documentOffset.Y 10 and a gap of 10 give an offset of -1200.
		/// </summary>
		private void ScrollToPage(PageSlot layout)
		{
            this.TrySetStartPage(layout.pageIndex);
            this.SetScrollPosition(previewScrollOffset.X, -layout.pageBounds.Y - documentOffset.Y + Math.Min(SidesPadding.Height, PagesPaddingCurr.Height), true);
		}

        private void ScrollByOffset(double offsetX, double offsetY, bool switchRowsOnly)
        {
            if (Continuous)
            {
                this.TryScrollBy(offsetX, offsetY);
                return;
            }
            // If the scroll could not cover the full Y distance and row switching is allowed, the
            // view jumps by Rows layout rows in the direction of travel.
            if (!this.TryScrollBy(offsetX, offsetY) && switchRowsOnly && offsetY != 0 && this.ScrollByPages(Math.Sign(offsetY) * Rows))
            {
                if (offsetY < 0)
                {
                    int rowsTop, pageH;
                    this.GetVerticalExtent(out rowsTop, out pageH);
                    // When moving backwards, the relative offset -pageH, clamped by
                    // SetScrollPosition, puts the view at the bottom of the new rows, so scrolling
                    // up carries on from their end instead of their top.
                    SetScrollPosition(0, -pageH, false);
                }
            }
        }

        // tries to move visible preview tiles by the designated number of rows in viewable mode:
        // returns true it's successfull (move target was found) and false otherwise:
        private bool ScrollByPages(int rows)
        {
            // Returns false if the start page is not in the grid, the clamped target row is the
            // current one (already at the first or last row), or the target row is empty.
            // Otherwise it scrolls to the first page of the target row.
            int layoutRow, layoutCol;
            if (!FindPageCell(StartPageIdx, out layoutRow, out layoutCol))
                return false;
            int newLayoutRow = layoutRow + rows;
            newLayoutRow = Math.Max(0, Math.Min(newLayoutRow, pageGrid.GetLength(0) - 1));
            if (newLayoutRow == layoutRow)
                return false;
            PageSlot newRect = null;
            for (layoutCol = 0; layoutCol < pageGrid.GetLength(1); layoutCol++)
                if (pageGrid[newLayoutRow, layoutCol] != null)
                {
                    newRect = pageGrid[newLayoutRow, layoutCol];
                    break;
                }
            if (newRect == null)
                return false;
            this.ScrollToPage(newRect);
            return true;
        }

        // moves the visible document snapshots by the requested distance:
        private bool TryScrollBy(double offsetX, double offsetY)
        {
            // A zero request counts as fully done (true), so ScrollByOffset does not treat it as a
            // reason to switch rows.
            if (offsetX == 0 && offsetY == 0)   // so we don't scroll / update the scroll bars needlessly
                return true;
            // Returning false when the content already fits lets ScrollByOffset turn the request
            // into a row switch.
            if (!this.IsScrollNeeded(offsetX != 0, offsetY != 0))
                return false;
            bool fullOffsetYPerformed = this.SetScrollPosition(-offsetX, -offsetY, false);
            this.Invalidate();
            // Update repaints at once instead of waiting for the queued paint, so a drag shows
            // each step.
            this.Update();
            // True only if the Y offset moved by more than one document unit.
            return fullOffsetYPerformed;
        }

        // sets the scroll offset due to the actual position grip on the scrollbar:
        private void ScrollToPosition(double x, double y)
        {
            if (Continuous)
            {
                this.SetScrollPosition(x, y, true);
                return;
            }
            // note: no scale here, real coordinates have been passed
            // In the non-continuous mode we should handle jumps across layout rows especially.
            // First we determine the number of layout rows corresponding to the offset shift
            double lastOffsetY = previewScrollOffset.Y - y;
            // Avg # of layout rows (this is of course approximate since the pages can be of different size)
            double layoutRows = pageGrid.GetLength(0) > 0 ? contentSize.Height / pageGrid.GetLength(0) : 0;
            // The average row height turns the requested shift into whole layout rows. For
            // example, a content height of 3000 over 3 rows gives 1000; moving from -500 to -3000
            // gives lastOffsetY 2500, so the view goes 2 rows forward. It then sets the exact
            // position.
            int wholeLayoutRows = ((int)Math.Abs(lastOffsetY / layoutRows)) * Math.Sign(lastOffsetY);
            // we need to switch layout rows?
            if (wholeLayoutRows != 0)
            {
                // yes, switch layout rows first:
                ScrollByPages(wholeLayoutRows);
                // and perform the scroll afterwards:
                this.SetScrollPosition(x, y, true);
                return;
            }
            this.ScrollByOffset(previewScrollOffset.X - x, lastOffsetY, true);
        }
        /// <summary>
        /// Offsets are negative or zero: the content moves up and left as the user scrolls. With
        /// documentCoords false, the values are added to the current offset. Otherwise they are
        /// absolute.
        /// </summary>
        private bool SetScrollPosition(double offsetX, double offsetY, bool documentCoords)
        {
            bool preciseYscroll = true;
            int layoutRowOffset = 0;
            // we use the document coords internally:
            if (!documentCoords)
            {
                offsetX = previewScrollOffset.X + offsetX;
                offsetY = previewScrollOffset.Y + offsetY;
            }
            // Horizontal shrink is easy and the same for all modes:
            Rectangle r = PreviewRectangle;
            // Lower bound for X is the visible width in document units minus the content width.
            // For example, 800 px at zoom 2 shows 400 units, so a 1000-unit page allows offsets
            // down to -600. Math.Min below supplies the upper bound of zero.
            if (offsetX < r.Width / ZoomFactor - contentSize.Width)
                offsetX = r.Width / ZoomFactor - contentSize.Width;
            // Vertical (in continuous mode)
            if (Continuous)
            {
                if (offsetY < r.Height / ZoomFactor - contentSize.Height)
                {
                    offsetY = r.Height / ZoomFactor - contentSize.Height;
                    preciseYscroll = Math.Round((offsetY - previewScrollOffset.Y) / ZoomFactor) != 0;
                }
            }
            else // non-continuous
            {
                int pageH;
                this.GetVerticalExtent(out layoutRowOffset, out pageH);
                // In non-continuous mode Y is kept inside the current layout rows: their top edge
                // plus side padding above, and their bottom edge plus side padding below.
                if (offsetY > (SidesPadding.Height + documentOffset.Y - layoutRowOffset))
                {
                    offsetY = SidesPadding.Height + documentOffset.Y - layoutRowOffset;
                    // When clamping leaves the offset practically where it was, the visible-page
                    // recalculation below is skipped.
                    preciseYscroll = Math.Round((offsetY - previewScrollOffset.Y) / ZoomFactor) != 0;
                }
                else if (offsetY < r.Height / ZoomFactor - layoutRowOffset - pageH - SidesPadding.Height - documentOffset.Y)
                {
                    offsetY = r.Height / ZoomFactor - layoutRowOffset - pageH - SidesPadding.Height - documentOffset.Y;             
                    preciseYscroll = Math.Round((offsetY - previewScrollOffset.Y) / ZoomFactor) != 0;
                }
            }

            // Kept so the return value can report whether the Y offset actually changed.
            float initOffsetY = previewScrollOffset.Y; // store init. offset here to return whether it has effectively changed or not

            previewScrollOffset.X = (float)Math.Min(0, offsetX);
            previewScrollOffset.Y = (float)Math.Min(0, offsetY);

            // Actual scroll bar adjust:
            if (horizontalScrollBar.Enabled)
                horizontalScrollBar.Value = (int)Math.Min(horizontalScrollBar.Maximum, Math.Max(horizontalScrollBar.Minimum, Math.Round(-previewScrollOffset.X * ZoomFactor)));
            if (verticalScrollBar.Enabled)
            {
                float realOffsetY = -previewScrollOffset.Y;
                if (!Continuous && RestrictScrollToPage)
                    realOffsetY += -layoutRowOffset + SidesPadding.Height;
                verticalScrollBar.Value = (int)Math.Min(verticalScrollBar.Maximum, Math.Max(verticalScrollBar.Minimum, Math.Round(realOffsetY * ZoomFactor)));
            }

            // recalc. of the visible pages indices:
            if (preciseYscroll)
                this.UpdateCurrentPage(true);
            this.Invalidate();
            this.OnPropertyChanged("PreviewScrollPosition");
            // A history entry is added only when layoutDepth is zero.
            if (layoutDepth == 0)
                this.AddCurrentViewStateToHistory(HistorySavedActionsEnum.Scroll, Strings.History.Scroll, false);

            return Math.Abs(initOffsetY - previewScrollOffset.Y) > 1;
        }
        // this one recalculates the firstRowIndex and visibleRowCount variables used to track the current layout:
        private void UpdateCurrentPage(bool chkTopLayoutRow, bool keepStartPage = false)
        {
            // this algorithm is good for Y offsets only...

            // we're looking for pages that are visible on the screen

            bool visibleFirst = false;          // is the first visible page already found?
            int pageIdx = StartPageIdx;
            double maxApl = 0;
            if (Continuous)
            {
                if (chkTopLayoutRow)
                    firstRowIndex = 0;
                visibleRowCount = 0;
                // Continuous mode counts the run of visible rows starting at firstRowIndex, which
                // is reset to 0 when chkTopLayoutRow is set. The scan stops at the first hidden
                // row after a visible one.
                for (int r = firstRowIndex; r < pageGrid.GetLength(0); r++)
                {
                    bool rowVisible = false;
                    for (int c = 0; c < pageGrid.GetLength(1); c++)
                    {
                        if (pageGrid[r, c] != null)
                        {
                            double visiblePageHeight = this.GetPageVisiblePercent(pageGrid[r, c]);
                            if (visiblePageHeight == maxApl)
                            {
                                if (pageGrid[r, c].pageIndex == this.StartPageIdx)
                                    pageIdx = pageGrid[r, c].pageIndex;
                            }
                            else if (visiblePageHeight > maxApl)
                            {
                                maxApl = visiblePageHeight;
                                pageIdx = pageGrid[r, c].pageIndex;
                            }
                            rowVisible = rowVisible || visiblePageHeight > 0;
                        }
                    }
                    if (rowVisible)
                    {
                        if (!visibleFirst)
                        {
                            firstRowIndex = r;
                            visibleFirst = true;
                        }
                        visibleRowCount++;
                    }
                    else if (visibleFirst)
                        break;
                }
                this.TrySetStartPage(pageIdx);
            }
            else
            {
                if (chkTopLayoutRow)
                {
                    int layoutCol;
                    FindPageCell(StartPageIdx, out firstRowIndex, out layoutCol);
                    // FindPageCell may leave -1 when the start page is not in the grid, so row 0
                    // is used instead.
                    firstRowIndex = firstRowIndex >= 0 ? firstRowIndex : 0;
                }
                // Shows Rows layout rows, cut short at the end of the grid. For example, Rows 2
                // with 5 grid rows and firstRowIndex 4 gives 1.
                visibleRowCount = Math.Min(Rows, pageGrid.GetLength(0) - firstRowIndex);
                for (int r = firstRowIndex; r < firstRowIndex + visibleRowCount; r++)
                    for (int c = 0; c < pageGrid.GetLength(1); c++)
                        if (pageGrid[r, c] != null)
                        {
                            double visiblePageHeight = this.GetPageVisiblePercent(pageGrid[r, c]);
                            if (visiblePageHeight == maxApl)
                            {
                                if (pageGrid[r, c].pageIndex == this.StartPageIdx)
                                    pageIdx = pageGrid[r, c].pageIndex;
                            }
                            else if (visiblePageHeight > maxApl)
                            {
                                maxApl = visiblePageHeight;
                                pageIdx = pageGrid[r, c].pageIndex;
                            }
                        }
                this.TrySetStartPage(keepStartPage ? StartPageIdx : pageIdx);
                visibleFirst = true;
            }

            // if everything's fine, there should be a least one visible page...

            // anyway, check for emergency modes:
            if (!visibleFirst)
            {
                // Fallback when no row was visible: treat the whole grid as visible.
                firstRowIndex = 0;
                visibleRowCount = pageGrid.GetLength(0);
            }
        }
        /// <summary>
        /// Side padding is added in pixels and is not zoomed. In non-continuous mode only the
        /// height of the current layout rows is compared.
        /// </summary>
        private bool IsScrollNeeded(bool horzOffset, bool vertOffset)
        {
            // returns false if zoom is so little that document fits the screen, so the request is ignored
            Rectangle client = PreviewRectangle;

            // Checking that horizontal offsett is possible
            if (horzOffset)
            {
                if (contentSize.Width * ZoomFactor + SidesPadding.Width * 2 > client.Width)
                    return true;
            }

            // Checking that vertical offsett is possible
            if (vertOffset)
            {
                int layoutRowOffset, layoutRowHeight;
                this.GetVerticalExtent(out layoutRowOffset, out layoutRowHeight);
                if (layoutRowHeight * ZoomFactor + SidesPadding.Height * 2 > client.Height)
                    return true;
            }
            return false;
        }

        // scrolls the contents of the preview window so that the designated point is visible:
        private void AutoScrollToPoint(Point pageOrigin, bool action)
        {
            // check whether scrolling is necessary
            Rectangle client = PreviewRectangle;
            if (client.Contains(pageOrigin) || !IsScrollNeeded(true, true))
                return;

            // now calculate X and Y offsets
            int offsetX = 0;
            if (pageOrigin.X < client.Left)
                offsetX = pageOrigin.X - client.Left;
            else if (pageOrigin.X > client.Right)
                offsetX = pageOrigin.X - client.Right;

            int offsetY = 0;
            if (pageOrigin.Y < client.Top)
                offsetY = pageOrigin.Y - client.Top;
            else if (pageOrigin.Y > client.Bottom)
                offsetY = pageOrigin.Y - client.Bottom;
            this.ScrollByOffset(offsetX, offsetY, action);
        }

        // Text selection support (this only depends on the current layout, "abstract from time")
        // Returns the region corresponding to the selection rectangles:
        private Region GetSelectionRegion()
        {
            Region result = new Region();
            result.MakeEmpty();
            if (document == null)
                return result;
            int startPageIdx = document.FirstPage;
            int pageCount = document.RangeCount;
            for (int i = startPageIdx; i < startPageIdx + pageCount; i++)
            {
                if (this.GetPageVisibility(i) > 0)
                {
                    foreach (Rectangle r in document.GetHighlightRects(i))
                        result.Union(this.DocumentToClient(i, (RectangleF)r));
                }
            }
            return result;
        }
        // Extends the selection from the designated marker (i.e, the prev. mouse down)
        // to the specified point. Causes client area to redraw its invalidate area (i.e, the symmetric diff. of the selection rectangles).
        private void ExtendSelectionTo(Point mousePoint)
        {
            if (!document.IsSelecting)
                return;
            // The region before the change is XOR-ed with the region after it, so only the
            // symmetric difference is repainted.
            using (Region prevSelection = GetSelectionRegion())
            {
                this.document.ExtendSelectionTo(mousePoint);
                prevSelection.Xor(GetSelectionRegion());
                Invalidate(prevSelection, false); // Repaint needed area
            }
        }
        // Start a process of text selection. Called when a left button of the pointer
        // devide has been pressed and doc pane allows to make text selections.
        private void BeginSelection(Point mousePoint)
        {
            // History stays locked for the whole selection drag.
            LockHistory();
            // Set mouse action:
            mouseOperation = MouseOpEnum.Select;
            // Destroy prev. selection:
            if (!document.IsCollapsed)
            {
                // The old selection is invalidated before BeginSelectionAt resets it, because
                // afterwards its rectangles can no longer be retrieved.
                using (Region prevSelection = GetSelectionRegion())
                {
                    // Erase current selection:
                    Invalidate(prevSelection, false);  // Repaint needed area
                }
            }
            // Reset text selection:
            document.BeginSelectionAt(mousePoint);
            // Start scrolling generation:
            if (document.IsSelecting)
                animationTimer.Start();
        }

        // draws the text selection on the designated page:
        private void DrawPageSelection(Graphics gfx, PageSlot layout)
        {
            if (!document.IsCollapsed)
            {
                foreach (Rectangle r in document.GetHighlightRects(layout.pageIndex))
                {
                    PointF p1 = this.PageToControlPoint(layout, r.Location);
                    PointF p2 = this.PageToControlPoint(layout, new PointF(r.Right, r.Bottom));
                    // Corners are rounded to device pixels before inverting. Drawing the same
                    // rectangles again inverts them back.
                    InvertRectangleOnDevice(gfx, C1.FenleVel.DrawingUtil.RectFromCorners(Point.Round(p1), Point.Round(p2)));
                }
            }
        }
        #endregion

        #region public routines...

        // Text selection public routines:
        /// <summary>
        /// Selects all of the contents of the current document.
        /// </summary>
        public void SelectAll()
        {
            // Only the symmetric difference between the old and new selection is invalidated.
            using (Region prevSelection = GetSelectionRegion()) // Compute prev. sel.
            {
                this.document.SelectAll();
                prevSelection.Xor(GetSelectionRegion()); // Invalidate a region that belongs to the desiared symmetric difference only:
                Invalidate(prevSelection, false); // Repaint needed area
                OnPropertyChanged("AllSelected");
            }
        }

        /// <summary>
        /// Selects the contents of the specified page.
        /// </summary>
        /// <param name="pageIdx">The index of the page to select.</param>
        public void SelectPage(int pageIdx)
        {
            using (Region prevSelection = GetSelectionRegion())
            {
                this.document.SelectPage(pageIdx);
                prevSelection.Xor(GetSelectionRegion());
                Invalidate(prevSelection, false); // Repaint needed area
            }
        }

        /// <summary>
        /// Removes the selection.
        /// </summary>
        public void SelectionClear()
        {
            using (Region prevSelection = GetSelectionRegion())
            {
                document.Reset();
                // Both regions are disposed, including the one taken after the reset.
                using (Region diff = GetSelectionRegion())
                {
                    prevSelection.Xor(diff);
                    Invalidate(prevSelection, false); // Repaint needed area
                }
            }
        }
        /// <summary>
        /// Selects the word under the specified point.
        /// </summary>
        /// <param name="ptClient">The point inside the word to select in client coordinates.</param>
        public void SelectWord(Point ptClient)
        {
            using (Region prevSelection = GetSelectionRegion()) // Compute prev. sel.
            {
                this.document.SelectWordAt(ptClient);
                prevSelection.Xor(GetSelectionRegion());
                Invalidate(prevSelection, false); // Repaint needed area
            }
        }
 #endregion
    }
}
