using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using C1.Util.DX;
using C1.Win.Document;
using C1.Win.Document.Util;
using C1.Win.DxToolkit;
using C1.Win.FlexViewer.Localization;
using C1.Win.Themes.Shared;

namespace C1.Win.FlexViewer
{
  public partial class C1FlexViewerPane : DxControl, ISupportInitialize, INotifyPropertyChanged, IC1HighlightingManager, IC1ThemeControl
  {
    #region ** Privates

    internal void DetachFromDocument()
    {
      if (isAttached)
      {
        Busy = false;
        isGenerating = false;
        pageRenderer.AcceptsMouseInput = true;
        thumbnailView.AcceptsMouseInput = true;
        inputPanel.Enabled = true;
        if (inputPanel.Items.Count > 0)
        {
          ParamPanelVisible = false;
          ResetParameterEditors();
          OnPropertyChanged("HasParameters");
        }
        DisposeSearchManager();

        // Unsubscribing before ResetViewState keeps source events from refreshing the view while
        // it is torn down.
        currentSource.PageCountChanged -= OnPageCountChanged;
        currentSource.PagesLoaded -= OnPagesLoaded;
        currentSource.BusyStateChanged -= OnBusyStateChanged;
        currentSource.LongOperation -= OnDocumentLongOperation;
        currentSource.GenerateCompleted -= OnGenerateCompleted;
        currentSource.ExecuteActionCompleted -= OnExecuteActionCompleted;
        currentSource.ExportCompleted -= OnExportCompleted;

        // AttachToDocument and DetachFromDocument act only when isAttached is
        // in the opposite state, so repeated calls do nothing.
        isAttached = false;

        ResetViewState();
      }
    }

    internal void AttachToDocument()
    {
      if (!isAttached)
      {
        // Clearing parametersChecked makes the next CheckParameters validate the parameters and build
        // their editors again for this attach.
        parametersChecked = false;

        if (outlineItems == null)
          outlineItems = new List<OutlineItem>();

        currentSource.PageCountChanged += OnPageCountChanged;
        currentSource.PagesLoaded += OnPagesLoaded;
        currentSource.BusyStateChanged += OnBusyStateChanged;
        currentSource.LongOperation += OnDocumentLongOperation;
        currentSource.GenerateCompleted += OnGenerateCompleted;
        currentSource.ExecuteActionCompleted += OnExecuteActionCompleted;
        currentSource.ExportCompleted += OnExportCompleted;

        CreateSearchManager();
        isAttached = true;

        // paginatedValue is the requested mode, and paginatedOverride marks a request that differs
        // from the source. A source already in that mode settles the request. With no request
        // pending, the pane adopts the source's mode.
        if (currentSource.Paginated == paginatedValue)
        {
          paginatedOverride = false;
        }
        else if (!paginatedOverride)
        {
          paginatedValue = currentSource.Paginated;
          ApplyPaginationMode();
        }

        if (currentSource.IsBusy)
        {
          isGenerating = true;
          pageRenderer.AcceptsMouseInput = false;
          thumbnailView.AcceptsMouseInput = false;
          inputPanel.Enabled = false;
          if (!busyChanging)
            Busy = true;

          // While the source is busy, a supported request stays pending and nothing is shown;
          // RefreshBusyState applies it once the source is idle. An unsupported request is dropped
          // in favour of the source's mode.
          if (paginatedOverride && !(paginatedValue && !currentSource.Features.SupportsPaginated || !paginatedValue && !currentSource.Features.SupportsNonPaginated))
            return;

          paginatedOverride = false;
          paginatedValue = currentSource.Paginated;

          if (currentSource.PageCount > 0)
            ShowPages();
        }
        else
        {
          // When idle, a supported request is pushed to the source and an unsupported one is
          // dropped.
          if (paginatedOverride)
          {
            paginatedOverride = false;
            if (paginatedValue && !currentSource.Features.SupportsPaginated || !paginatedValue && !currentSource.Features.SupportsNonPaginated)
            {
              paginatedValue = currentSource.Paginated;
            }
            else
            {
              ApplyPaginationMode();
              currentSource.Paginated = paginatedValue;
            }
          }

          // Invalid parameters stop here, and neither generation nor ShowPages runs.
          if (CheckParameters())
          {
            // A source with no pages or with Dirty set is generated; otherwise its existing pages
            // are shown.
            if (currentSource.PageCount == 0 || currentSource.Dirty)
              GenerateDocument();
            else
              ShowPages();
          }
        }
      }
    }

    internal void GenerateDocument()
    {
      // Errors from GenerateAsync arrive through OnGenerateCompleted. The synchronous path reports
      // its own exception as a Generate error instead of letting it escape.
      if (generateAsync)
      {
        currentSource.GenerateAsync();
      }
      else
      {
        try
        {
          currentSource.Generate();
        }
        catch (Exception ex)
        {
          this.OnOperationError(new OperationErrorEventArgs(this, ex, FlexViewerErrorOperation.Generate));
        }
      }
    }

    private void OnPageCountChanged(object sender, EventArgs e)
    {
      // Source events may be raised off the UI thread during asynchronous generation; Invoke runs
      // the refresh on the UI thread and waits for it.
      this.Invoke(new Action(RefreshPageCount));
    }

    private void RefreshPageCount()
    {
      if (this.IsDisposed || currentSource == null || currentSource.IsDisposed)
        return;

      var nPages = currentSource.PageCount;

      if (nPages > 0)
      {
        // Pages are shown only at multiples of pageRefreshCount, so layout is redone once per that
        // many pages rather than for each page. With a step of 10, counts 10 and 20 refresh and 15
        // does not.
        if (nPages % pageRefreshCount == 0)
          ShowPages();
      }
      else if (hasPages)
        ResetViewState();
    }

    private void OnPagesLoaded(object sender, PagesLoadedEventArgs e)
    {
      this.Invoke(new Action<int, int>((startIndex, pageCount) => RefreshLoadedPages(startIndex, pageCount)), e.StartIndex, e.Count);
    }

    private void RefreshLoadedPages(int startIndex, int pageCount)
    {
      if (this.IsDisposed || currentSource == null || currentSource.IsDisposed)
        return;

      // pageCursor remembers how many items the previous call reached, so items added since then
      // are included even when the loaded range starts later. With pageCursor 5, StartIndex 8 and
      // 12 items, items 5 to 11 are processed.
      int pageIndex = Math.Min(pageCursor, startIndex);

      pageCursor = outlineItems.Count;

      for (; pageIndex < pageCursor; ++pageIndex)
        outlineItems[pageIndex].ResetLayout();
    }

    private void OnBusyStateChanged(object sender, EventArgs e)
    {
      this.Invoke(new Action(RefreshBusyState));
    }

    private void RefreshBusyState()
    {
      if (busyChanging || currentSource == null)
        return;
      // A disposed control or source cannot be refreshed, so the pane detaches instead.
      if (this.IsDisposed || currentSource.IsDisposed)
      {
        this.DetachFromDocument();
        return;
      }

      var state = currentSource.BusyState;
      // Generation disables interaction; the same members are restored below once the source is
      // idle.
      if (state == C1DocumentSourceBusyState.Generating)
      {
        isGenerating = true;
        pageRenderer.AcceptsMouseInput = false;
        thumbnailView.AcceptsMouseInput = false;
        inputPanel.Enabled = false;
        this.ClearHoverState();
      }

      var newBusy = (state != C1DocumentSourceBusyState.NotBusy);
      if (Busy != newBusy)
        Busy = newBusy;

      if (!newBusy)
      {
        // CheckParameters validates only once per attach, so after its first call this is true.
        var hasParamsAndPages = CheckParameters();

        if (currentSource.Paginated == paginatedValue)
        {
          paginatedOverride = false;
        }
        else if (!paginatedOverride)
        {
          paginatedValue = currentSource.Paginated;
          ApplyPaginationMode();
        }
        else if (paginatedValue && !currentSource.Features.SupportsPaginated || !paginatedValue && !currentSource.Features.SupportsNonPaginated)
        {
          paginatedOverride = false;
          paginatedValue = currentSource.Paginated;
        }
        else
        {
          // After the requested mode is pushed to the source, the document is generated again with
          // valid parameters, and this call returns before the views are re-enabled.
          paginatedOverride = false;
          ApplyPaginationMode();
          currentSource.Paginated = paginatedValue;

          if (hasParamsAndPages)
          {
            GenerateDocument();
            return;
          }
        }

        // shownPageCount holds the page count last shown by ShowPages, so this catches pages added
        // after the last pageRefreshCount multiple.
        if (shownPageCount < currentSource.PageCount || (wideLayoutApplicable && wideLayout && !facingPages && pageColumns == 1))
          ShowPages();

        isGenerating = false;
        pageRenderer.AcceptsMouseInput = true;
        thumbnailView.AcceptsMouseInput = true;
        inputPanel.Enabled = true;
        UpdateOutlines(true);
        if (this.ThumbViewActive)
          thumbScroller.Invalidate();
        else
          scrollController.Invalidate();
      }
    }

    private void OnDocumentLongOperation(object sender, LongOperationEventArgs e)
    {
      this.Invoke(new Action<LongOperationEventArgs>((args) => this.OnLongOperation(args)), e);
    }

    #region ** Error Handler

    private void OnGenerateCompleted(object sender, AsyncCompletedEventArgs e)
    {
      if (e.Error != null)
      {
        if (!this.IsDisposed)
        {
          this.Invoke(new Action<OperationErrorEventArgs>((args) => this.OnOperationError(args)),
            new OperationErrorEventArgs(this, e.Error, FlexViewerErrorOperation.Generate));
        }
      }
    }

    private void OnExecuteActionCompleted(object sender, ExecuteActionCompletedEventArgs e)
    {
      if (e.Error != null)
      {
        if (!this.IsDisposed)
        {
          this.Invoke(new Action<OperationErrorEventArgs>((args) => this.OnOperationError(args)),
            new OperationErrorEventArgs(this, e.Error, FlexViewerErrorOperation.CustomAction));
        }
      }
    }

    private void OnExportCompleted(object sender, ExportCompletedEventArgs e)
    {
      if (e.Error != null)
      {
        if (!this.IsDisposed)
        {
          this.Invoke(new Action<OperationErrorEventArgs>((args) => this.OnOperationError(args)),
            new OperationErrorEventArgs(this, e.Error, FlexViewerErrorOperation.Export));
        }
      }
    }

    #endregion

    /// <summary>
    /// Returns the pane to its no-pages state; used on detach and when the source reports zero
    /// pages.
    /// </summary>
    private void ResetViewState()
    {
      // These run while hasPages is still set, because ClearSelection acts only when it is.
      ClearSelection();
      ResetSearch();

      // Captured before clearing, so the page notifications at the end fire only when pages had
      // been shown.
      var oldHasPages = hasPages;
      hasPages = false;
      wideLayoutApplicable = false;

      ClearHoverState();

      shownPageCount = 0;
      placedPageCount = 0;
      pageCursor = 0;

      currentPageIndex = 0;
      layoutRefreshPending = false;

      ResetThumbnails(false);

      if (hasOutlines)
      {
        hasOutlines = false;
        OnPropertyChanged("HasOutlines");
        ResetOutlines();
      }

      pageRenderer.ScrollTo(0f, 0f);
      pendingTarget = null;

      scrollController.Items.ClearAndMaybeDispose(true);
      scrollController.ClearCells();
      scrollController.ClearRowLimits();

      // outlineItems holds one item per page, created in ShowPages; each is disposed before the
      // list is emptied.
      if (outlineItems != null)
      {
        for (int i = 0; i < outlineItems.Count; i++)
          outlineItems[i].Dispose();
        outlineItems.Clear();
      }

      if (oldHasPages)
      {
        OnPropertyChanged("HasPages");
        OnPropertyChanged("PageSetCount");
        OnPropertyChanged("PageCount");
      }
    }

    private void ShowPages()
    {
      // Old counts are read before shownPageCount is overwritten, so each notification below fires
      // only for a value that changed.
      int oldPageCount = shownPageCount;
      int oldPageSetCount = this.PageSetCount;
      shownPageCount = currentSource.PageCount;

      var oldHasPages = hasPages;
      hasPages = true;

      C1BookmarkPosition pos;
      // A saved pendingTarget with a LinkTarget is rebuilt from the position the source now reports, giving
      // its current page index and bounds.
      if (pendingTarget?.LinkTarget != null)
      {
        pos = currentSource.GetLinkTargetPosition(pendingTarget.LinkTarget);
        RectF rect = BoundsToRectF(currentSource.Document, pos.PageBounds);
        pendingTarget = new PageView(pos.PageIndex, rect);
      }

      // The same rule as in the SelectMouseMode setter, applied again because the mode or source
      // may have changed since the setter ran.
      if (this.SelectMouseMode && this.Paginated && !this.currentSource.Features.SupportsTextSelectionInPaginatedMode)
        this.SelectMouseMode = false;

      // The list only grows here; items for pages already present are kept.
      int pageIndex = outlineItems.Count;
      for (; pageIndex < shownPageCount; ++pageIndex)
        outlineItems.Add(new OutlineItem(this, pageIndex));

      UpdateWideLayoutAndRange(false);

      // Thumbnails are built only in paginated mode; ApplyPaginationMode removes them when leaving
      // it.
      if (Paginated)
      {
        if (ThumbViewActive)
          BuildThumbItems();
        else if (ShowThumbnails && CanShowThumbnails)
          ThumbViewActive = true;
      }

      UpdateOutlines(false);

      if (!oldHasPages)
      {
        OnPropertyChanged("HasPages");
      }

      if (oldPageSetCount != PageSetCount)
      {
        OnPropertyChanged("PageSetCount");
      }

      if (oldPageCount != shownPageCount)
      {
        OnPropertyChanged("PageCount");
      }
    }

    private void ApplyPaginationMode()
    {
      if (Paginated)
      {
        pageRenderer.BackgroundColor = new ColorF(PageAreaBackColor);
        pageRenderer.ContentAlignment = Alignment.TopCenter;
      }
      else
      {
        pageRenderer.BackgroundColor = new ColorF(PageFillColor);
        SetPageViewAlignment();
        // Leaving paginated mode removes thumbnails, which ShowPages builds only in paginated
        // mode.
        ResetThumbnails(true);
      }

      OnPropertyChanged("Paginated");
    }

    /// <summary>
    /// Turns the thumbnail view off and releases existing thumbnail items; thumbScale and savedPageView
    /// are reset so the next build starts from nothing.
    /// </summary>
    private void ResetThumbnails(bool updateLayout)
    {
      if (ThumbViewActive)
      {
        thumbnailView.ScrollTo(0f, 0f);

        ThumbViewActive = false;
      }

      if (thumbnailView.Content != null)
      {
        thumbnailView.Content = null;
        var thumbItems = thumbScroller.Items;
        if (updateLayout)
        {
          ResetThumbLayouts(thumbItems);
        }
        thumbItems.ClearAndMaybeDispose(true);
        thumbScale = 0f;
        savedPageView = null;
      }
    }

    private void ResetOutlines()
    {
      if (OutlinePanelVisible)
      {
        outlineView.ScrollTo(0f, 0f);
        OutlinePanelVisible = false;
      }
      if (outlineView.Content != null)
      {
        highlightManager.SelectedIndex = -1;
        restoreOutlineScroll = false;
        outlineView.Content = null;
        highlightManager.ReleaseLayouts();
        highlightManager.Items.Clear();
      }
    }

    private void UpdateOutlines(bool forceUpdate)
    {
      var oldHasOutlines = hasOutlines;
      hasOutlines = currentSource.Document.Outlines.Count > 0;
      if (hasOutlines != oldHasOutlines)
      {
        OnPropertyChanged("HasOutlines");
        // A change in whether outlines exist forces the outline panel to be rebuilt or shown.
        forceUpdate = true;
      }

      if (hasOutlines)
      {
        if (forceUpdate)
        {
          if (OutlinePanelVisible)
            RebuildOutlineItems();
          else if (ShowOutlines && CanShowOutlines)
          {
            OutlinePanelVisible = true;
          }
        }
      }
      else if (oldHasOutlines)
      {
        ResetOutlines();
      }
    }

    private bool CheckParameters()
    {
      var hasValidedParams = true;

      // parametersChecked marks that parameters were checked for this attach. Later calls skip
      // validation and return true.
      if (!parametersChecked)
      {
        parametersChecked = true;

        var errors = currentSource.ValidateParameters();
        if (errors != null && errors.Count > 0)
          hasValidedParams = false;

        if (this.currentSource.Parameters.ContainsVisibleParameters())
        {
          BuildParameterEditors();

          if (CanShowParameters)
          {
            if (ShowParameters)
              ParamPanelVisible = true;
            else if (!hasValidedParams)
              ShowParameters = true;
          }

          OnPropertyChanged("HasParameters");
        }
      }

      return hasValidedParams;
    }

    #endregion

    internal bool HasContextMenuPopupHandlers()
    {
      return ContextMenuPopup != null;
    }

    #region ** Events

    /// <summary>
    /// Occurs when a property of the C1FlexViewerPane that is not inherited from the base class changes.
    /// </summary>
    [C1Description("C1FlexViewerPane.PropertyChanged", "Occurs when a property of the C1FlexViewerPane that is not inherited from the base class changes.")]
    [C1Category("Viewer")]
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises the PropertyChanged event.
    /// </summary>
    /// <param name="propertyName">The name of changed property.</param>
    protected internal virtual void OnPropertyChanged(string propertyName)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Occurs when the user right-clicked C1FlexViewerPane to display the context menu.
    /// </summary>
    [C1Description("C1FlexViewerPane.ContextMenuPopup", "Occurs when the user right-clicked C1FlexViewerPane to display the context menu.")]
    [C1Category("Viewer")]
    public event EventHandler<ContextMenuPopupEventArgs> ContextMenuPopup;

    /// <summary>
    /// Raises the ContextMenuPopup event.
    /// </summary>
    /// <param name="x">Horizontal coordinate of the point, that raised context menu showing.</param>
    /// <param name="y">Vertical coordinate of the point, that raised context menu showing.</param>
    /// <param name="fromKeyboard">Indicates whether the context menu was invoked from the keyboard.</param>
    protected internal virtual void OnContextMenuPopup(bool fromKeyboard, int x, int y)
    {
      ContextMenuPopupEventArgs e;
      // A keyboard invocation has no pointer position, so the arguments carry no coordinates.
      if (!fromKeyboard)
        e = new ContextMenuPopupEventArgs(x, y);
      else
        e = new ContextMenuPopupEventArgs();

      ContextMenuPopup?.Invoke(this, e);
    }

    /// <summary>
    /// Occurs periodically when a long operation is in progress.
    /// </summary>
    [C1Description("C1FlexViewerPane.LongOperation", "Occurs periodically when a long operation is in progress.")]
    [C1Category("Viewer")]
    public event LongOperationEventHandler LongOperation;

    /// <summary>
    /// Raises the LongOperation event.
    /// </summary>
    /// <param name="e">A LongOperationEventArgs that contains the event data.</param>
    protected virtual void OnLongOperation(LongOperationEventArgs e)
    {
      if (this.IsDisposed)
        return;

      // cancelPending acts as a cancel request: it cancels the operation when that is
      // allowed, and subscribers are not told of that step. An operation that cannot be cancelled
      // drops the request and continues normally.
      if (cancelPending)
      {
        if (e.CanCancel)
        {
          e.Cancel = true;
          return;
        }
        else
        {
          cancelPending = false;
          OnPropertyChanged("c");
        }
      }

      LongOperation?.Invoke(this, e);
    }

    /// <summary>
    /// Occurs in case of an exception thrown during a report operation, such as Generate or Export.
    /// </summary>
    [C1Description("C1FlexViewerPane.OperationError", "Occurs in case of an exception thrown during a report operation, such as Generate or Export.")]
    [C1Category("Viewer")]
    public event EventHandler<OperationErrorEventArgs> OperationError;

    protected internal virtual void OnOperationError(OperationErrorEventArgs e)
    {
      if (this.IsDisposed)
        return;

      OperationError?.Invoke(this, e);

      // Subscribers can set Handled to take over; otherwise ThrowException decides between
      // rethrowing and showing StatusText.
      if (!e.Handled)
      {
        if (e.ThrowException)
          throw e.Exception;
        else
          StatusText = e.StatusText;
      }
    }

    /// <summary>
    /// Occurs when the user clicked some active element, such as a hyperlink or expanding/collapsing icon.
    /// </summary>
    [C1Description("C1FlexViewerPane.HyperlinkClicked", "Occurs when the user clicked some active element, such as a hyperlink or expanding/collapsing icon.")]
    [C1Category("Viewer")]
    public event EventHandler<HyperlinkClickedEventArgs> HyperlinkClicked;

    /// <summary>
    /// Raises the HyperlinkClicked event.
    /// </summary>
    /// <param name="e">A HyperlinkClickedEventArgs that contains the event data.</param>
    protected internal virtual void OnHyperlinkClicked(HyperlinkClickedEventArgs e)
    {
      HyperlinkClicked?.Invoke(this, e);
    }

    /// <summary>
    /// Occurs when the mouse pointer hovered some active element, such as a hyperlink or expanding/collapsing icon.
    /// </summary>
    [C1Description("C1FlexViewerPane.HyperlinkHovered", "Occurs when the mouse pointer hovered some active element, such as a hyperlink or expanding/collapsing icon.")]
    [C1Category("Viewer")]
    public event EventHandler<HyperlinkHoveredEventArgs> HyperlinkHovered;

    /// <summary>
    /// Raises the HyperlinkHovered event.
    /// </summary>
    /// <param name="e">A HyperlinkHoveredEventArgs that contains the event data.</param>
    protected internal virtual void OnHyperlinkHovered(HyperlinkHoveredEventArgs e)
    {
      HyperlinkHovered?.Invoke(this, e);
    }

    /// <summary>
    /// Occurs when the user clicked an outline element.
    /// </summary>
    [C1Description("C1FlexViewerPane.OutlineClicked", "Occurs when the user clicked an outline element.")]
    [C1Category("Viewer")]
    public event EventHandler<OutlineClickedEventArgs> OutlineClicked;

    /// <summary>
    /// Raises the OutlineClicked event.
    /// </summary>
    /// <param name="e">A OutlineClickedEventArgs that contains the event data.</param>
    protected internal virtual void OnOutlineClicked(OutlineClickedEventArgs e)
    {
      OutlineClicked?.Invoke(this, e);
    }

    #endregion

    #region ** privates

    private void OnZoomFactorChanged(object sender, System.EventArgs e)
    {
      if (!isZoomFitting)
      {
        // Zooms within 0.005 of 1 count as actual size: 0.996 gives ActualSize, 0.99 gives Custom.
        if (Math.Abs(this.pageRenderer.ZoomFactor - 1f) < 0.005f)
          ZoomMode = FlexViewerZoomMode.ActualSize;
        else
          ZoomMode = FlexViewerZoomMode.Custom;
      }

      OnPropertyChanged("ZoomFactor");
    }

    private void OnMinMaxZoomChanged(object sender, System.EventArgs e)
    {
      OnPropertyChanged("MinMaxZoomChanged");
    }

    private void SyncScrollSettings(object sender, System.EventArgs e)
    {
      // isSyncingScrollBars stays set while the scrollbars are copied from the view, so
      // OnVerticalScrollBarChanged and OnHorizontalScrollBarChanged ignore the changes this causes
      // instead of writing them back to the view.
      isSyncingScrollBars = true;
      FillerItem currentView = (ThumbViewActive) ? (thumbnailView) : (pageRenderer);

      if (currentView.IsScrollable)
      {
        verticalScrollBar.IsOpen = true;
        verticalScrollBar.Maximum = currentView.ContentHeight;
        verticalScrollBar.LargeChange = currentView.RectHeight;
        verticalScrollBar.SmallChange = currentView.LineHeight;
        verticalScrollBar.Value = currentView.ScrollTop;
      }
      else
      {
        verticalScrollBar.IsOpen = false;
      }

      if (currentView.IsHorizontallyScrollable)
      {
        horizontalScrollBar.IsOpen = true;
        horizontalScrollBar.Maximum = currentView.ContentWidth;
        horizontalScrollBar.LargeChange = currentView.RectWidth;
        horizontalScrollBar.SmallChange = currentView.LineWidth;
        horizontalScrollBar.Value = currentView.ScrollLeft;
      }
      else
      {
        horizontalScrollBar.IsOpen = false;
      }

      isSyncingScrollBars = false;

      // The current page is recomputed from the view only when no pendingTarget is set and the
      // page view is active.
      if (pendingTarget == null && !ThumbViewActive)
        UpdateCurrentPageIndex();
    }

    private void OnViewportChanged(object sender, System.EventArgs e)
    {
      // Skipped when the change came from a scrollbar handler; see isScrollingFromBar there.
      if (!isScrollingFromBar)
      {
        isSyncingScrollBars = true;
        FillerItem currentView = (ThumbViewActive) ? (thumbnailView) : (pageRenderer);
        if (currentView.IsScrollable)
          verticalScrollBar.Value = currentView.ScrollTop;
        if (currentView.IsHorizontallyScrollable)
          horizontalScrollBar.Value = currentView.ScrollLeft;
        isSyncingScrollBars = false;
      }

      if (ThumbViewActive)
      {
        // In thumbnail view only thumbScale is tracked; the current page index follows the page
        // view alone.
        thumbScale = thumbnailView.Scale;
        return;
      }

      if (pendingTarget == null)
        UpdateCurrentPageIndex();
    }

    private void OnVerticalScrollBarChanged(object sender, ScrollChangeArgs e)
    {
      if (!isSyncingScrollBars)
      {
        FillerItem currentView = (ThumbViewActive) ? (thumbnailView) : (pageRenderer);
        // isScrollingFromBar is set while the view offset is written, so OnViewportChanged does not
        // copy the offset back to the scrollbar that just produced it.
        isScrollingFromBar = true;
        currentView.ScrollTop = e.NewValue;
        isScrollingFromBar = false;
      }
    }

    private void OnHorizontalScrollBarChanged(object sender, ScrollChangeArgs e)
    {
      if (!isSyncingScrollBars)
      {
        FillerItem currentView = (ThumbViewActive) ? (thumbnailView) : (pageRenderer);
        isScrollingFromBar = true;
        currentView.ScrollLeft = e.NewValue;
        isScrollingFromBar = false;
      }
    }

    #endregion

    #region ** Highlighting

    private void CreateHighlightAttributes()
    {
      findMatchHighlight = new C1HighlightAttrs { BackColor = FindMatchHighlightColor, ForeColor = Color.Transparent };
      activeFindMatchHighlight = new C1HighlightAttrs { BackColor = ActiveFindMatchHighlightColor, ForeColor = Color.Transparent };
      selectionHighlight = new C1HighlightAttrs { BackColor = SelectionHighlightColor, ForeColor = Color.Transparent };
    }

    IList<C1FragmentHighlight> IC1HighlightingManager.GetFragmentHighlight(RenderFragment fragment)
    {
      // Null is returned while isPrinting is set, or when there is neither a selection nor any
      // found match.
      if (isPrinting || (selectionRange == null && (searchManager == null || !searchManager.HasFoundPositions())))
        return null;

      var highlights = new List<C1FragmentHighlight>();

      searchManager?.GetFragmentHighligh(highlights, fragment, findMatchHighlight, activeFindMatchHighlight);

      if (selectionRange != null)
      {
        var range = selectionRange.GetFragmentRange(fragment);
        if (range != null)
        {
          // The selection highlight is added after the search highlights.
          highlights.Add(new C1FragmentHighlight(range, selectionHighlight));
        }
      }

      return highlights;
    }

    #endregion

    #region ** Text selection

    /// <summary>
    /// Indicates whether the text search should be limited to current page.
    /// </summary>
    [DefaultValue(false)]
    [C1Description("C1FlexViewerPane.LimitSearchToCurrentPage", "Indicates whether the text search should be limited to current page.")]
    [C1Category("Behavior")]
    public bool LimitSearchToCurrentPage
    {
      get
      {
        return limitSearchToCurrentPage;
      }
      set
      {
        if (limitSearchToCurrentPage != value)
        {
          limitSearchToCurrentPage = value;
          OnPropertyChanged("LimitSearchToCurrentPage");
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether the viewer currently has a selection (value <b>true</b>) or not (value <b>false</b>).
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool HasSelection
    {
      get
      {
        return hasPages && selectionRange != null;
      }
    }

    /// <summary>
    /// Enables/disables the mouse selection.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SelectMouseMode
    {
      get
      {
        return selectMouseMode;
      }
      set
      {
        // Selection cannot be turned on over paginated pages the source cannot select in; the
        // request becomes false.
        if (value && this.HasPages && this.Paginated && !this.currentSource.Features.SupportsTextSelectionInPaginatedMode)
          value = false;

        if (selectMouseMode != value)
        {
          selectMouseMode = value;
          OnPropertyChanged("SelectMouseMode");

          base.InvalidateContent();
        }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SearchStarted
    {
      get
      {
        return searchStarted;
      }
    }

    /// <summary>
    /// Selects all text in the document. If the viewer is in nonpaginated mode the text in the current page is selected.
    /// </summary>
    public void SelectAll()
    {
      if (hasPages && dxGraphics != null)
      {
        C1DocumentRange selection = null;

        // Paginated mode selects the whole document when the source supports it. Non-paginated
        // mode selects only the page at currentPageIndex, and only when its item has its Page.
        if (currentSource.Paginated)
        {
          if (currentSource.Features.SupportsTextSelectionInPaginatedMode)
            selection = currentSource.GetWholeDocumentRange(dxGraphics);
        }
        else if (currentPageIndex < outlineItems.Count)
        {
          var item = outlineItems[currentPageIndex];
          if (item.Page != null)
            selection = currentSource.GetPageDocumentRange(item.Page, dxGraphics);
        }

        if (selection != null)
        {
          scrollController.ResetSelectionState();
          SelectionRange = selection;
        }
      }
    }

    /// <summary>
    /// Gets the selected text (preserving original text).
    /// </summary>
    /// <returns></returns>
    public string GetSelectionAsText()
    {
      if (HasSelection)
        return selectionRange.GetText();
      return string.Empty;
    }

    /// <summary>
    /// Copies the currently selected text to the clipboard.
    /// </summary>
    public void CopySelectionToClipboard()
    {
      if (HasSelection)
        Clipboard.SetText(selectionRange.GetText(), TextDataFormat.UnicodeText);
    }

    /// <summary>
    /// Clears the selection range if not empty.
    /// </summary>
    public void ClearSelection()
    {
      if (hasPages && selectionRange != null)
      {
        selectionRange = null;
        scrollController.ResetSelectionState();
        scrollController.Invalidate();
        OnPropertyChanged("HasSelection");
      }
    }

    /// <summary>
    /// Resets the search. Note that the ResetSearch() does not clear the the text selection since the search and selection should not be confused.
    /// </summary>
    /// <returns>Returns true if the search was completed, false if the search call did not start or was pending. If the search was intermediate the search is pending,
    /// the subsequent search attempt will be forced.</returns>
    public bool ResetSearch()
    {
      // A reset asked for during a running search is queued as an empty searchText;
      // HandleFoundPosition performs it when the search reports back.
      if (searchManager != null && searchManager.IsSearching())
      {
        searchText = string.Empty;
        return true;
      }

      StatusText = string.Empty;
      this.searchText = null;

      searchUpPending = false;
      findParams = null;
      searchPageIndex = -1;

      // searchStarted is the field behind SearchStarted. The manager and selection are cleared
      // only when a search had started; otherwise false is returned.
      if (searchStarted)
      {
        searchManager.Reset();
        bool hasSelection = selectionRange != null;
        selectionRange = null;
        scrollController.ResetSelectionState();
        searchStarted = false;
        scrollController.Invalidate();
        if (hasSelection)
          OnPropertyChanged("HasSelection");
        return true;
      }
      return false;
    }

    /// <summary>
    /// Searches the specified text within the viewer with the specified search parameters.
    /// </summary>
    /// <param name="text">The text to search.</param>
    /// <param name="matchWholeWord">Flag indicating whether the whole word should match the text.</param>
    /// <param name="matchCase">Flag indicating whether the case should be matched.</param>
    /// <param name="searchUp">Flag indicating whether whether the search goes up the page.</param>
    public void SearchText(string text, bool matchWholeWord, bool matchCase, bool searchUp)
    {
      if (string.IsNullOrEmpty(text))
        return;

      // Search needs pages and the page view rather than thumbnails, and in paginated mode it also
      // needs source support.
      if (hasPages && !ThumbViewActive && (!Paginated || currentSource.Features.SupportsTextSearchInPaginatedMode))
      {
        // if another search operation is taking place, text should be stored and complete the new operation
        if (this.searchManager.IsSearching())
        {
          // HandleFoundPosition replays the stored text and flags once the running search
          // completes.
          this.searchText = text;
          this.queuedMatchWholeWord = matchWholeWord;
          this.queuedMatchCase = matchCase;
          this.queuedSearchUp = searchUp;
          return;
        }

        // ResetSearch clears searchUpPending and findParams, so both are set after it.
        ResetSearch();

        // An upward search still starts forwards; HandleFoundPosition then asks for the match
        // before the first one found, before anything is shown.
        searchUpPending = searchUp;
        findParams = new C1FindTextParams(text, matchWholeWord, matchCase);

        var startPageIndex = 0;
        var searchScope = (Paginated) ? (SearchScope.AllPages) : (SearchScope.AllColumnPages);

        // With LimitSearchToCurrentPage only the current page is searched, and searchPageIndex
        // records it so SearchNext and SearchPrevious can tell when the user has moved.
        if (limitSearchToCurrentPage && currentPageIndex >= 0 && shownPageCount > 0)
        {
          searchScope = SearchScope.CurrentPage;
          startPageIndex = currentPageIndex;
          searchPageIndex = startPageIndex;
        }

        searchManager.FindStartAsync(startPageIndex, searchScope, findParams, false);
        StatusText = this.MiscStrings.Searching;
      }
    }

    /// <summary>
    /// Searches the next match based on specified in the search flags.
    ///<para>ResetSearch() must have been called (SearchText() does that implicitly).</para>
    /// </summary>
    public void SearchNext()
    {
      if (this.searchStarted)
      {
        if (this.searchManager.IsSearching())
          return;

        // Continues from the active match unless the search is page-limited and the current page
        // differs from the page it was bound to.
        if (!this.limitSearchToCurrentPage || this.searchPageIndex < 0 || this.currentPageIndex == this.searchPageIndex || this.searchManager.ActiveFoundPosition == null)
        {
          searchManager.FindNextAsync(this.searchManager.ActiveFoundPosition, false);
          return;
        }
        else if (this.currentPageIndex >= 0)  // - maybe scrolled to another page - search next match from the new page
        {
          // ResetSearch clears findParams, so the options are saved around it.
          var options = this.findParams;
          ResetSearch();
          this.findParams = options;
          this.searchPageIndex = this.currentPageIndex;
          this.searchManager.FindStartAsync(this.currentPageIndex, SearchScope.CurrentPage, options, false);
          StatusText = this.MiscStrings.Searching;
        }
      }
    }

    /// <summary>
    /// Searches the Previous match based on specified in the search flags.
    /// <para>ResetSearch() must have been called explicitly or implicitly.</para>
    /// </summary>
    public void SearchPrevious()
    {
      if (this.searchStarted)
      {
        if (this.searchManager.IsSearching())
          return;

        if (!this.limitSearchToCurrentPage || this.searchPageIndex < 0 || this.currentPageIndex == this.searchPageIndex)
        {
          searchManager.FindPreviousAsync(this.searchManager.ActiveFoundPosition, false);
          return;
        }
        else if (this.currentPageIndex >= 0)  // - maybe scrolled to another page - search previous match from the new page
        {
          var options = this.findParams;
          ResetSearch();
          // Set after ResetSearch, which clears it, so the restarted search steps back from its
          // first match.
          this.searchUpPending = true;
          this.findParams = options;
          this.searchPageIndex = this.currentPageIndex;
          this.searchManager.FindStartAsync(this.currentPageIndex, SearchScope.CurrentPage, options, false);
          StatusText = this.MiscStrings.Searching;
        }
      }
    }

    internal bool IsHyperlinkHovered
    {
      get
      {
        return isHyperlinkHovered;
      }
      set
      {
        if (this.isHyperlinkHovered != value)
        {
          this.isHyperlinkHovered = value;
          base.InvalidateContent();
        }
      }
    }

    /// <summary>
    /// Hover feedback is cleared while there are no pages or IsOperationPending is set.
    /// </summary>
    internal void UpdateHoverState(HitTestInfo hitTestInfo)
    {
      if (!hasPages || IsOperationPending)
      {
        ClearHoverState();
        return;
      }

      var link = hitTestInfo.Hyperlink;
      if (link == null)
        this.IsHyperlinkHovered = false;
      else
      {
        this.IsHyperlinkHovered = true;
        var e = new HyperlinkHoveredEventArgs(link);
        OnHyperlinkHovered(e);

        if (!string.IsNullOrEmpty(link.StatusText))
        {
          // statusFromLink records that StatusText came from a link, so it is blanked only when this
          // code set it.
          statusFromLink = true;
          StatusText = link.StatusText;
          return;
        }
      }

      if (statusFromLink)
      {
        statusFromLink = false;
        StatusText = " ";
      }
    }

    internal void ClearHoverState()
    {
      if (this.isHyperlinkHovered)
      {
        this.IsHyperlinkHovered = false;
        if (statusFromLink)
        {
          statusFromLink = false;
          StatusText = " ";
        }
      }
    }

    internal C1TextSearchManager TextSearchManager
    {
      get { return searchManager; }
    }

    internal C1DocumentRange SelectionRange
    {
      get { return selectionRange; }
      set
      {
        var hasSelectionOld = selectionRange != null;
        selectionRange = value;
        var hasSelectionNew = selectionRange != null;
        scrollController.Invalidate();
        // HasSelection is raised only when a selection appears or disappears, not when one range
        // replaces another.
        if (hasSelectionOld != hasSelectionNew)
          OnPropertyChanged("HasSelection");
      }
    }

    internal void SelectWordAt(HitTestResult hit)
    {
      if (hit.hitInfo.IsInsideText)
        SelectionRange = currentSource.GetWordDocumentRange(hit.hitInfo.TextPosition, DxGraphics);
      else
        ClearSelection();
    }

    internal HitTestResult DragStartPosition
    {
      get { return dragStartPosition; }
      set
      {
        ClearDragStart();
        dragStartPosition = value;
      }
    }

    internal void UpdateDragSelection(HitTestResult hitTestInfo)
    {
      var hitTextPosition = hitTestInfo.hitInfo.TextPosition;

      // judge EditingByMouse start in MouseMove
      if (!isDragSelecting && dragStartPosition != null && hitTextPosition != null && dragStartPosition.hitInfo.TextPosition != null)
      {
        var startPtX = dragStartPosition.offsetX;
        var startPtY = dragStartPosition.offsetY;
        // Dragging starts only once the pointer leaves the double-click box around the start point
        // in either axis. With a half width of 2, a move of 3 along x starts it.
        if (Math.Abs(hitTestInfo.offsetX - startPtX) > DoubleClickMetrics.DoubleClickHalfWidth ||
          Math.Abs(hitTestInfo.offsetY - startPtY) > DoubleClickMetrics.DoubleClickHalfHeight)
        {
          isDragSelecting = true;
        }
      }

      if (isDragSelecting && hitTextPosition != null)
        SelectionRange = currentSource.GetDocumentRange(this.dragStartPosition.hitInfo.TextPosition, hitTextPosition, dxGraphics);
    }

    internal void ClearDragStart()
    {
      // The start point is dropped only after a drag; a press without a drag keeps it.
      if (isDragSelecting)
      {
        isDragSelecting = false;
        dragStartPosition = null;
      }
    }

    /// <summary>
    /// Paired with DisposeSearchManager; a new manager is created on each attach.
    /// </summary>
    private void CreateSearchManager()
    {
      searchManager = new C1TextSearchManager(currentSource);
      searchManager.FindActionCompleted += OnFindActionCompleted;
    }

    private void DisposeSearchManager()
    {
      // Cleared before the manager is released, so the ResetSearch call later made by
      // ResetViewState does not reach searchManager.Reset with a null manager.
      searchStarted = false;
      searchManager.FindActionCompleted -= OnFindActionCompleted;
      searchManager.Dispose();
      searchManager = null;
    }

    private void OnFindActionCompleted(object sender, FindActionCompletedEventArgs e)
    {
      // Cancelled searches report nothing; results and errors are run on the UI thread.
      if (!e.Cancelled && !this.IsDisposed)
      {
        if (e.Error != null)
        {
          this.Invoke(new Action<OperationErrorEventArgs>((args) => this.OnOperationError(args)),
            new OperationErrorEventArgs(this, e.Error, FlexViewerErrorOperation.FindAction));
        }
        else
        {
          this.Invoke(new Action<C1FoundPosition>((fp) => this.HandleFoundPosition(fp)), e.Position);
        }
      }
    }

    private void HandleFoundPosition(C1FoundPosition foundPosition)
    {
      // A non-null searchText is a request queued during the search: a text replays SearchText,
      // and an empty one performs the deferred reset.
      if (searchText != null)
      {
        if (searchText.Length > 0)
          this.SearchText(searchText, queuedMatchWholeWord, queuedMatchCase, queuedSearchUp);
        else
        {
          // Set first so ResetSearch takes its full path and clears the manager and selection.
          searchStarted = true;
          ResetSearch();
        }
        return;
      }

      // searchUpPending carries the searchUp flag of the search that just completed.
      var isSearchPrevious = searchUpPending;
      searchUpPending = false;

      if (foundPosition == null)
      {
        StatusText = this.MiscStrings.NoMatchesFound;
        return;
      }

      searchStarted = true;

      if (isSearchPrevious)
      {
        searchManager.FindPreviousAsync(foundPosition, false);
        return;
      }

      this.ShowFoundPosition(foundPosition);
      StatusText = string.Empty;
    }

    internal void ShowFoundPosition(C1FoundPosition foundPosition)
    {
      searchManager.ActiveFoundPosition = foundPosition;

      var page = foundPosition.GetPage();
      var rect = foundPosition.GetStart().PageCoords.GetBounds();
      var rect1 = foundPosition.GetEnd().PageCoords.GetBounds();
      // A match may span lines, so the area is the union of its start and end bounds. Start 50,100
      // to 110,112 and end 10,112 to 40,124 give left 10, top 100, width 100, height 24.
      var left = Math.Min(rect.Left, rect1.Left);
      var top = Math.Min(rect.Top, rect1.Top);
      var right = Math.Max(rect.Right, rect1.Right);
      var bottom = Math.Max(rect.Bottom, rect1.Bottom);
      var area = new C1.Win.Interop.Rect(left, top, right - left, bottom - top);

      ScrollToPageView(new PageView(page.PageIndex, BoundsToRectF(page.Document, area)));
      scrollController.Invalidate();
    }

    #endregion ** Text selection
  }
}
