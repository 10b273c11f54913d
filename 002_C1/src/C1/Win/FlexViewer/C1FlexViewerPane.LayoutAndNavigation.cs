using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using C1.Win.DxToolkit;
using C1.Win.Document;
using C1.Win.Touch;
using C1.Util.DX;
using C1.Win.FlexViewer.Localization;

namespace C1.Win.FlexViewer
{
	#region Public classes

	#region C1FlexViewerPane

	/// <summary>
	/// Represents a control showing the preview of the associated document.
	/// </summary>
	public partial class C1FlexViewerPane : DxControl, ISupportInitialize, INotifyPropertyChanged, IC1HighlightingManager, Themes.Shared.IC1ThemeControl
	{
		#region Static methods

		/// <summary>
		/// RectF holds edges rather than a size, so width and height are converted separately and
		/// added to the converted origin.
		/// </summary>
		internal static RectF BoundsToRectF(C1Document document, C1.Win.Interop.Rect bounds)
		{
			double rectLeft = bounds.X;
			double rectTop = bounds.Y;
			double rectWidth = bounds.Width;
			double rectHeight = bounds.Height;

			UnitTypeEnum measureUnit = document.MeasurementUnits;

			if (measureUnit != UnitTypeEnum.Document)
			{
				rectLeft = Unit.Convert(rectLeft, measureUnit, UnitTypeEnum.Document);
				rectTop = Unit.Convert(rectTop, measureUnit, UnitTypeEnum.Document);
				rectWidth = Unit.Convert(rectWidth, measureUnit, UnitTypeEnum.Document);
				rectHeight = Unit.Convert(rectHeight, measureUnit, UnitTypeEnum.Document);
			}

			return new RectF
			{
				Left = (float)rectLeft,
				Top = (float)rectTop,
				Right = (float)(rectLeft + rectWidth),
				Bottom = (float)(rectTop + rectHeight)
			};
		}

		#endregion

		#region Menu

		internal FillerItem PageViewport
		{
			get { return pageRenderer; }
		}

		internal TextSelectionTool PageGrid
		{
			get { return scrollController; }
		}
		#endregion

		#region Settings

		/// <summary>
		/// Gets or sets a value indicating if the viewed pages are rotated by the specified angle.
		/// </summary>
		[C1Description("C1FlexViewerPane.RotateView", "Indicates if the viewed pages are rotated by the specified angle.")]
		[C1Category("Layout")]
		[DefaultValue(FlexViewerRotateView.NoRotation)]
		public FlexViewerRotateView RotateView
		{
			get
			{
				return rotateView;
			}
			set
			{
				if (rotateView != value)
				{
					// The work queue is cleared before the angle changes. Every page layout and
					// thumbnail preview is then redone for the new rotation.
					ClearWorkQueue();

					rotateView = value;

					if (HasPages && Paginated)
					{
						int c = outlineItems.Count;
						for (int i = 0; i < c; i++)
							outlineItems[i].ResetLayout();

						var w = thumbPagePreviewSize.Width;
						var h = thumbPagePreviewSize.Height;
						var thumbs = thumbScroller.Items;

						for (int i = 0; i < thumbs.Count; i++)
							((ThumbnailItem)thumbs[i]).SetPreviewSize(w, h);

						ClearHistory();
						pageRenderer.ScrollTo(0f, 0f);
					}
					OnPropertyChanged("RotateView");
				}
			}
		}

		internal FlexViewerRotateView ViewRotation
		{
			get
			{
				// Non-paginated content is never rotated, whatever RotateView holds.
				if (!Paginated) return FlexViewerRotateView.NoRotation;
				return rotateView;
			}
		}

		/// <summary>
		/// Gets or sets the alignment of the non-paginated content.
		/// </summary>
		[C1Description("C1FlexViewerPane.NonPaginatedContentAlignment", "The alignment of the non-paginated content.")]
		[C1Category("Layout")]
		[DefaultValue(FlexViewerContentAlignment.Near)]
		public FlexViewerContentAlignment NonPaginatedContentAlignment
		{
			get
			{
				return contentAlignment;
			}
			set
			{
				if (contentAlignment != value)
				{
					contentAlignment = value;
					// The alignment is applied at once only for non-paginated content. Paginated
					// pages stay top-centered.
					if (!Paginated)
						SetPageViewAlignment();
					OnPropertyChanged("NonPaginatedContentAlignment");
				}
			}
		}

		/// <summary>
		/// Gets or sets which scroll bars should appear in a C1FlexViewerPane.
		/// </summary>
		[C1Description("C1FlexViewerPane.ScrollBars", "Gets or sets which scroll bars should appear in a C1FlexViewerPane.")]
		[C1Category("Appearance")]
		[DefaultValue(ScrollBars.Both)]
		public ScrollBars ScrollBars
		{
			get
			{
				return scrollBarsMode;
			}
			set
			{
				if (scrollBarsMode != value)
				{
					scrollBarsMode = value;
					SetLayout((GridLayoutEngine)base.RootPanel.Content);
					OnPropertyChanged("ScrollBars");
				}
			}
		}

		/// <summary>
		/// Gets or sets padding within the control.
		/// </summary>
		[C1Description("C1FlexViewerPane.Padding", "The amount of outer padding within the control.")]
		[C1Category("Layout")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public new Padding Padding
		{
			get
			{
				return panePadding;
			}
			set
			{
				if (panePadding != value)
				{
					panePadding = value;

					// This hides Control.Padding. The value becomes the root panel's margins.
					base.RootPanel.Margins.SetAll(value.Left, value.Top, value.Right, value.Bottom);

					OnPropertyChanged("Padding");
				}

			}
		}

		///<exclude />
		protected internal bool ShouldSerializePadding()
		{
			return panePadding != zeroPadding;
		}

		///<exclude />
		public void ResetPadding()
		{
			Padding = zeroPadding;
		}

		/// <summary>
		/// Specifies the amount of padding between the outer elements of C1FlexViewerPane.
		/// </summary>
		[C1Description("C1FlexViewerPane.OuterSpacing", "The amount of padding between the outer elements of a C1FlexViewerPane.")]
		[C1Category("Layout")]
		[DefaultValue(0)]
		public int OuterSpacing
		{
			get
			{
				return outerSpacing;
			}
			set
			{
				// Negative values are clamped to 0.
				if (value < 0)
					value = 0;

				if (outerSpacing != value)
				{
					outerSpacing = value;
					var layout = (GridLayoutEngine)base.RootPanel.Content;
					layout.HorizontalSpacing = value;
					layout.VerticalSpacing = value;
					OnPropertyChanged("OuterSpacing");
				}
			}
		}

		/// <summary>
		/// Specifies the width of the splitters for the Outlines and Parameters panels.
		/// </summary>
		[C1Description("C1FlexViewerPane.SplitterWidth", "Specifies the width of the splitters for the Outlines and Parameters panels.")]
		[C1Category("Layout")]
		[DefaultValue(6)]
		public int SplitterWidth
		{
			get
			{
				return splitterWidth;
			}
			set
			{
				if (splitterWidth != value)
				{
					splitterWidth = value;
					var layout = (GridLayoutEngine)base.RootPanel.Content;
					// Only the splitters of visible panels are resized. Their grid slot depends on
					// the panel's alignment.
					if (OutlinePanelVisible)
					{
						if (OutlinePanelAlignment == FlexViewerPanelAlignment.Near)
							layout.SetRowSize(4, value);
						else
							layout.SetRowSize(8, value);
					}

					if (ParamPanelVisible)
					{
						if (ParamPanelAlignment == FlexViewerPanelAlignment.Near)
							layout.SetRowSize(1, value);
						else
							layout.SetRowSize(FarParamSplitterColumn, value);
					}
					OnPropertyChanged("SplitterWidth");
				}
			}
		}

		/// <summary>
		/// Indicates whether to show document pages continuously.
		/// </summary>
		[C1Description("C1FlexViewerPane.Continuous", "Indicates whether to show document pages continuously.")]
		[C1Category("Pages")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(true)]
		public bool Continuous
		{
			get
			{
				return continuous;
			}
			set
			{
				if (continuous != value)
				{
					// save page-set index here so that the flag value is not used when calculating it
					if (!hasPages || !Paginated)
						continuous = value;
					else
					{
						int oldPageSetCount = PageSetCount;
						int oldPageSetIndex = PageSetIndex;
						continuous = value;
						RebuildPageSets(oldPageSetCount, oldPageSetIndex);
					}
					OnPropertyChanged("Continuous");
				}
			}
		}

		/// <summary>
		/// Indicates whether a multi-column layout is applied to wide reports by default.
		/// </summary>
		[C1Description("C1FlexViewerPane.WideLayout", "Indicates whether a multi-column layout is applied to wide reports by default.")]
		[C1Category("Pages")]
		[DefaultValue(true)]
		public bool WideLayout
		{
			get
			{
				return wideLayout;
			}
			set
			{
				if (wideLayout != value)
				{
					// save page-set index here so that the flag value is not used when calculating it
					if (!wideLayoutApplicable || facingPages || pageColumns > 1)
						wideLayout = value;
					else
					{
						int oldPageSetCount = PageSetCount;
						int oldPageSetIndex = PageSetIndex;
						wideLayout = value;
						RebuildPageSets(oldPageSetCount, oldPageSetIndex);
					}
					OnPropertyChanged("WideLayout");
				}
			}
		}

		/// <summary>
		/// Display facing pages side by side, the first page on the right.
		/// </summary>
		[C1Description("C1FlexViewerPane.FacingPages", "Display facing pages side by side, the first page on the right.")]
		[C1Category("Pages")]
		[DefaultValue(false)]
		public bool FacingPages
		{
			get
			{
				return facingPages;
			}
			set
			{
				if (facingPages != value)
				{
					// save page-set index here so that the flag value is not used when calculating it
					if (!hasPages || !Paginated)
						facingPages = value;
					else
					{
						int oldPageSetCount = PageSetCount;
						int oldPageSetIndex = PageSetIndex;
						facingPages = value;
						RebuildPageSets(oldPageSetCount, oldPageSetIndex);
					}
					OnPropertyChanged("FacingPages");
				}
			}
		}

		/// <summary>
		/// Specifies the number of page rows shown when not showing pages continuously.
		/// </summary>
		[C1Description("C1FlexViewerPane.PageRows", "The number of page rows shown in non-continuous mode.")]
		[C1Category("Pages")]
		[DefaultValue(1)]
		public int PageRows
		{
			get
			{
				return pageRows;
			}
			set
			{
				// Values below 1 throw. PageSetCount divides by this value.
				if (value < 1)
					throw new ArgumentOutOfRangeException();

				if (pageRows != value)
				{
					// save page-set index here so that the flag value is not used when calculating it
					if (!hasPages || continuous || !Paginated)
						pageRows = value;
					else
					{
						int oldPageSetCount = PageSetCount;
						int oldPageSetIndex = PageSetIndex;
						pageRows = value;
						RebuildPageSets(oldPageSetCount, oldPageSetIndex);
					}
					OnPropertyChanged("PageRows");
				}
			}
		}

		/// <summary>
		/// Specifies the number of page columns shown.
		/// </summary>
		[C1Description("C1FlexViewerPane.PageColumns", "The number of page columns shown.")]
		[C1Category("Pages")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(1)]
		public int PageColumns
		{
			get
			{
				return pageColumns;
			}
			set
			{
				if (value < 1)
					throw new ArgumentOutOfRangeException();

				if (pageColumns != value)
				{
					// save page-set index here so that the flag value is not used when calculating it
					if (!hasPages || !Paginated)
						pageColumns = value;
					else
					{
						int oldPageSetCount = PageSetCount;
						int oldPageSetIndex = PageSetIndex;
						pageColumns = value;
						RebuildPageSets(oldPageSetCount, oldPageSetIndex);
					}
					OnPropertyChanged("PageColumns");
				}
			}
		}

		/// <summary>
		/// Gets or sets the zoom mode of preview.
		/// </summary>
		[C1Description("C1FlexViewerPane.ZoomMode", "The preview zoom mode.")]
		[C1Category("Zoom")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(FlexViewerZoomMode.ActualSize)]
		public FlexViewerZoomMode ZoomMode
		{
			get
			{
				return zoomMode;
			}
			set
			{
				if (zoomMode != value)
				{
					zoomMode = value;
					scrollController.RequestLayout();
					OnPropertyChanged("ZoomMode");
				}
			}
		}

		/// <summary>
		/// Gets or sets the zoom factor of the preview.
		///	1 is actual size.
		/// </summary>
		[C1Description("C1FlexViewerPane.ZoomFactor", "The current zoom factor (1 is actual size).")]
		[C1Category("Zoom")]
		[RefreshProperties(RefreshProperties.All)]
		public float ZoomFactor
		{
			get
			{
				return pageRenderer.ZoomFactor;
			}
			set
			{
				pageRenderer.ZoomFactor = value;
			}
		}

		///<exclude />
		protected internal bool ShouldSerializeZoomFactor()
		{
			// The factor is serialized only in Custom mode. Fit modes compute it themselves.
			return (ZoomMode == FlexViewerZoomMode.Custom);
		}

		///<exclude />
		protected internal void ResetZoomFactor()
		{
			if (ShouldSerializeZoomFactor())
				ZoomFactor = 1.0f;
		}

		/// <summary>
		/// Specifies the minimum allowed zoom factor.
		/// </summary>
		[C1Description("C1FlexViewerPane.MinZoomFactor", "The minimum allowed zoom factor.")]
		[C1Category("Zoom")]
		[DefaultValue(0.05f)]
		public float MinZoomFactor
		{
			get
			{
				return pageRenderer.MinZoomFactor;
			}
			set
			{
				pageRenderer.MinZoomFactor = value;
			}
		}

		/// <summary>
		/// Specifies the maximum allowed zoom factor.
		/// </summary>
		[C1Description("C1FlexViewerPane.MaxZoomFactor", "The maximum allowed zoom factor.")]
		[C1Category("Zoom")]
		[DefaultValue(10.0f)]
		public float MaxZoomFactor
		{
			get
			{
				return pageRenderer.MaxZoomFactor;
			}
			set
			{
				pageRenderer.MaxZoomFactor = value;
			}
		}

		/// <summary>
		/// Specifies the size of margin when scrolling to a link or bookmark.
		/// </summary>
		[C1Description("C1FlexViewerPane.LinkOverpan", "The size of margin when scrolling to a link or bookmark.")]
		[C1Category("Pages")]
		public Size LinkOverpan
		{
			get
			{
				return linkOverpan;
			}
			set
			{
				if (linkOverpan != value)
				{
					linkOverpan = value;
					OnPropertyChanged("LinkOverpan");
				}
			}
		}

		///<exclude />
		protected internal bool ShouldSerializeLinkOverpan()
		{
			return linkOverpan != defaultLinkOverpan;
		}

		///<exclude />
		public void ResetLinkOverpan()
		{
			LinkOverpan = defaultLinkOverpan;
		}

		/// <summary>
		/// Specifies the size of the previous page that remains visible
		/// when the user navigates to the next page.
		/// </summary>
		[C1Description("C1FlexViewerPane.PageOverpan", "The size of the previous page that remains visible when the user navigates to the next page.")]
		[C1Category("Pages")]
		public Size PageOverpan
		{
			get
			{
				return pageOverpan;
			}
			set
			{
				if (pageOverpan != value)
				{
					pageOverpan = value;
					OnPropertyChanged("PageOverpan");
				}
			}
		}

		///<exclude />
		protected internal bool ShouldSerializePageOverpan()
		{
			return pageOverpan != defaultPageOverpan;
		}

		///<exclude />
		public void ResetPageOverpan()
		{
			PageOverpan = defaultPageOverpan;
		}

		/// <summary>
		/// Amount of padding between the pages.
		/// </summary>
		[C1Description("C1FlexViewerPane.PageSpacing", "The amount of padding between pages in the preview.")]
		[C1Category("Pages")]
		public Size PageSpacing
		{
			get
			{
				return pageSpacing;
			}
			set
			{
				if (pageSpacing != value)
				{
					pageSpacing = value;
					// Height becomes the vertical gap between pages and Width the horizontal gap.
					scrollController.VerticalSpacing = value.Height;
					scrollController.HorizontalSpacing = value.Width;
					OnPropertyChanged("PageSpacing");
				}
			}
		}

		///<exclude />
		protected internal bool ShouldSerializePageSpacing()
		{
			return pageSpacing != defaultPageSpacing;
		}

		///<exclude />
		public void ResetPageSpacing()
		{
			PageSpacing = defaultPageSpacing;
		}

		/// <summary>
		/// Amount of padding between the pages and preview window.
		/// </summary>
		[C1Description("C1FlexViewerPane.PageAreaPadding", "The amount of padding between pages and the preview window edges.")]
		[C1Category("Pages")]
		public Padding PageAreaPadding
		{
			get
			{
				return pageAreaPadding;
			}
			set
			{
				if (pageAreaPadding != value)
				{
					pageAreaPadding = value;
					pageRenderer.Margins.SetAll(value.Left, value.Top, value.Right, value.Bottom);
					OnPropertyChanged("PageAreaPadding");
				}
			}
		}

		///<exclude />
		protected internal bool ShouldSerializePageAreaPadding()
		{
			return pageAreaPadding != defaultPageAreaPadding;
		}

		///<exclude />
		public void ResetPageAreaPadding()
		{
			PageAreaPadding = defaultPageAreaPadding;
		}

		/// <summary>
		/// Size of a page which is not loaded yet.
		/// </summary>
		[C1Description("C1FlexViewerPane.LoadingPageSize", "The size of a page which is not loaded yet.")]
		[C1Category("Pages")]
		public Size LoadingPageSize
		{
			get
			{
				return loadingPageSize;
			}
			set
			{
				if (loadingPageSize != value)
				{
					loadingPageSize = value;
					OnPropertyChanged("LoadingPageSize");
				}
			}
		}

		///<exclude />
		protected internal bool ShouldSerializeLoadingPageSize()
		{
			return loadingPageSize != defaultLoadingPageSize;
		}

		///<exclude />
		public void ResetLoadingPageSize()
		{
			LoadingPageSize = defaultLoadingPageSize;
		}

		/// <summary>
		/// Performs the zoom-in operation the same way the zoom-in toolbar button does.
		/// </summary>
		public bool DoZoomIn()
		{
			// Switching to Custom first keeps the zoom mode from overriding the new factor. While
			// an operation is pending nothing is zoomed and true is returned.
			if (!IsOperationPending)
			{
				ZoomMode = FlexViewerZoomMode.Custom;
				return pageRenderer.ZoomIn(true);
			}
			return true;
		}

		/// <summary>
		/// Performs the zoom-out operation the same way the zoom-out toolbar button does.
		/// </summary>
		public bool DoZoomOut()
		{
			if (!IsOperationPending)
			{
				ZoomMode = FlexViewerZoomMode.Custom;
				return pageRenderer.ZoomIn(false);
			}
			return true;
		}
		#endregion

		#region Layout

		private void BuildLayout()
		{
			verticalScrollBar = new VerticalLayout();
			verticalScrollBar.IsOpen = false;
			verticalScrollBar.ScrollChanged += new EventHandler<ScrollChangeArgs>(OnVerticalScrollBarChanged);
			horizontalScrollBar = new HorizontalLayout();
			horizontalScrollBar.IsOpen = false;
			horizontalScrollBar.ScrollChanged += new EventHandler<ScrollChangeArgs>(OnHorizontalScrollBarChanged);

			var state = base.RootPanel;
			state.Margins.SetAll(panePadding.Left, panePadding.Top, panePadding.Right, panePadding.Bottom);

			var grid = new GridLayoutEngine();
			state.Content = grid;
			grid.HorizontalSpacing = outerSpacing;
			grid.VerticalSpacing = outerSpacing;

			BuildOutlinePanels(grid);
			grid.SetRowSize(6, -1f);
			grid.SetColumnSize(1, -1f);
			grid.SetCell(verticalScrollBar, 1, 7);
			grid.SetCell(horizontalScrollBar, 2, 6);

			// SetLayout uses verticalScrollBar and horizontalScrollBar, and SetContent links them to
			// scrollController, so both must be created before either call.
			SetLayout(grid);
			SetContent(grid);
			InitializeThumbPanel(grid);
			BuildParamPanels(grid);
		}

		private void SetLayout(GridLayoutEngine grid)
		{
			if (!scrollBarsEnabled)
			{
				verticalScrollBar.IsParticipating = false;
				horizontalScrollBar.IsParticipating = false;
				return;
			}

			ScrollBars scrollBars = scrollBarsMode;
			if (scrollBars == ScrollBars.Both || scrollBars == ScrollBars.Vertical)
			{
				verticalScrollBar.IsParticipating = true;
				// Slot 7 holds verticalScrollBar. The system scroll bar width is divided by the scale
				// factor so the grid gets unscaled units. When the bar is hidden, the slot's size
				// is removed.
				grid.SetRowSize(7, SystemInformation.VerticalScrollBarWidth / ScreenMetrics.ScaleFactor);
			}
			else
			{
				verticalScrollBar.IsParticipating = false;
				grid.RemoveRowSize(7);
			}

			if (scrollBars == ScrollBars.Both || scrollBars == ScrollBars.Horizontal)
			{
				horizontalScrollBar.IsParticipating = true;
				grid.SetColumnSize(2, SystemInformation.HorizontalScrollBarHeight / ScreenMetrics.ScaleFactor);
			}
			else
			{
				horizontalScrollBar.IsParticipating = false;
				grid.RemoveColumnSize(2);
			}
		}

		private void SetContent(GridLayoutEngine grid)
		{
			pageRenderer = new FillerItem();
			pageRenderer.CacheImage = true;
			// enable touch
			if (!TouchProcessor.IsWindows8)
				pageRenderer.EnableTouch = true;

			// Paginated pages sit centered on the page-area color. Non-paginated content uses the
			// page fill color and NonPaginatedContentAlignment.
			if (Paginated)
			{
				pageRenderer.BackgroundColor = new ColorF(PageAreaBackColor);
				pageRenderer.ContentAlignment = Alignment.TopCenter;
			}
			else
			{
				pageRenderer.BackgroundColor = new ColorF(PageFillColor);
				SetPageViewAlignment();
			}
			pageRenderer.UseClearType = true;

			pageRenderer.ViewportChanged += new EventHandler(OnViewportChanged);
			pageRenderer.ScrollSettingsChanged += new EventHandler(SyncScrollSettings);
			pageRenderer.ZoomFactorChanged += new EventHandler(OnZoomFactorChanged);
			pageRenderer.MinMaxZoomChanged += new EventHandler(OnMinMaxZoomChanged);

			pageRenderer.Margins.SetAll(pageAreaPadding.Left, pageAreaPadding.Top, pageAreaPadding.Right, pageAreaPadding.Bottom);

			grid.SetCell(pageRenderer, 1, 6);

			scrollController = new TextSelectionTool(this);
			scrollController.VerticalSpacing = pageSpacing.Height;
			scrollController.HorizontalSpacing = pageSpacing.Width;
			pageRenderer.Content = scrollController;

			verticalScrollBar.ScrollTarget = scrollController;
			horizontalScrollBar.ScrollTarget = scrollController;
		}

		private void SetPageViewAlignment()
		{
			switch (contentAlignment)
			{
				case FlexViewerContentAlignment.Near:
					pageRenderer.ContentAlignment = Alignment.TopLeft;
					break;
				case FlexViewerContentAlignment.Far:
					pageRenderer.ContentAlignment = Alignment.TopRight;
					break;
				case FlexViewerContentAlignment.Center:
					pageRenderer.ContentAlignment = Alignment.TopCenter;
					break;
			}
		}

		/// <summary>
		/// Rebuilds the page layout after a page-set setting changes. History is cleared and the
		/// view returns to the top-left. PageSetCount and PageSetIndex are raised only if they
		/// differ from the values the caller captured before changing the flag. Nothing happens
		/// while hasPages is false.
		/// </summary>
		private void RebuildPageSets(int oldPageSetCount, int oldPageSetIndex)
		{
			if (hasPages)
			{
				ClearHistory();
				pageRenderer.ScrollTo(0f, 0f);
				int pageSetIndex = UpdatePageRange(true);
				if (PageSetCount != oldPageSetCount)
					OnPropertyChanged("PageSetCount");
				if (pageSetIndex != oldPageSetIndex)
					OnPropertyChanged("PageSetIndex");
			}
		}

		/// <summary>
		/// Picks the page indices [firstLaidOutIndex, lastLaidOutIndex] shown in scrollController, places them
		/// in the grid, and returns the page-set index. Example with two columns and one row: page
		/// set 3 shows pages 6..7. With facing pages, set 0 shows only page 0, set 1 shows 1..2,
		/// and set 2 shows 3..4.
		/// </summary>
		private int UpdatePageRange(bool forceChange)
		{
			// A pendingTarget wins over currentPageIndex. The index is clamped to [0,
			// shownPageCount - 1]; with no pages it ends at 0.
			int idx = pendingTarget != null ? pendingTarget.PageIndex : currentPageIndex;
			if (idx >= shownPageCount)
				idx = shownPageCount - 1;
			if (idx < 0)
				idx = 0;

			int columns = 1;
			bool segmentMode = false;
			if (Paginated)
			{
				columns = facingPages ? 2 : pageColumns;
				// The wide layout applies only in a single-column, non-facing view. There, pages
				// are placed by their own X/Y instead of by index.
				if (wideLayoutApplicable && wideLayout && columns == 1)
					return UpdateLayoutByWideMode(forceChange, idx);
				segmentMode = true;
			}

			int changedPageSetTop = 0;
			// The old range is kept so the grid can be left alone, or only extended, when the
			// start is unchanged.
			int changedIndexStart = firstLaidOutIndex;
			int changedIndexEnd = lastLaidOutIndex;

			if (!segmentMode)
			{
				changedPageSetTop = idx;
				firstLaidOutIndex = idx;
				lastLaidOutIndex = idx;
			}
			else if (continuous)
			{
				firstLaidOutIndex = 0;
				lastLaidOutIndex = shownPageCount - 1;
			}
			else
			{
				changedPageSetTop = ComputePageSetIndex(idx);
				int cp = pageRows * columns;
				if (!facingPages)
				{
					firstLaidOutIndex = cp * changedPageSetTop;
					lastLaidOutIndex = firstLaidOutIndex + cp - 1;
				}
				else
				{
					if (changedPageSetTop > 0)
					{
						// A facing set k > 0 starts at k * cp - 1, because set 0 holds one page
						// fewer. For example, with cp = 2, set 2 starts at page 3.
						firstLaidOutIndex = changedPageSetTop * cp - 1;
						lastLaidOutIndex = firstLaidOutIndex + cp - 1;
					}
					else
					{
						firstLaidOutIndex = 0;
						lastLaidOutIndex = cp - 2;
					}
				}
				// The last set may be short, so its end is clamped to the last page.
				if (lastLaidOutIndex >= shownPageCount)
					lastLaidOutIndex = shownPageCount - 1;
			}

			OwnedItemCollection panels = scrollController.Items;

			// A full rebuild is needed when forced, when the grid is empty, when the start moved,
			// or when the range shrank. If only the end grew, the branch below appends the new
			// pages.
			if (forceChange || panels.Count == 0
				|| firstLaidOutIndex != changedIndexStart || lastLaidOutIndex < changedIndexEnd)
			{
				panels.ClearAndMaybeDispose(true);

				for (int i = firstLaidOutIndex; i <= lastLaidOutIndex; i++)
					panels.Add(new OutlineHost(outlineItems[i]));
				scrollController.ClearRowLimits();
				// In the first facing set, slot i (1-based) goes to row i / 2, column i % 2. This
				// puts page 0 alone in the right column.
				if (segmentMode && facingPages && changedPageSetTop == 0)
				{
					scrollController.SetRowSize(0, -1f);
					scrollController.SetRowSize(1, -1f);
					for (int i = 1; i <= panels.Count; i++)
						scrollController.UpdateCell(panels[i - 1], i / 2, i % 2);
				}
				else if (columns == 1)
				{
					scrollController.SetRowSize(0, -1f);
					for (int i = 0; i < panels.Count; i++)
						scrollController.UpdateCell(panels[i], i, 0);
				}
				else
				{
					// Only in the first set, a set with fewer pages than columns uses fewer
					// columns so its pages fill the width.
					if (columns > panels.Count && changedPageSetTop == 0)
						columns = panels.Count;

					for (int i = 0; i < columns; i++)
						scrollController.SetRowSize(i, -1f);
					for (int i = 0; i < panels.Count; i++)
						scrollController.UpdateCell(panels[i], i / columns, i % columns);
				}
			}
			else if (changedIndexEnd < lastLaidOutIndex)
			{
				// From here changedIndexEnd is the first newly added page. In this branch
				// firstLaidOutIndex equals changedIndexStart, so changedIndexEnd - changedIndexStart is
				// that page's position in panels.
				changedIndexEnd++;

				for (int i = changedIndexEnd; i <= lastLaidOutIndex; i++)
					panels.Add(new OutlineHost(outlineItems[i]));
				if (segmentMode && facingPages && changedPageSetTop == 0)
				{
					for (int i = changedIndexEnd + 1; i <= panels.Count; i++)
						scrollController.UpdateCell(panels[i - 1], i / 2, i % 2);
				}
				else if (columns == 1)
				{
					for (int i = changedIndexEnd - changedIndexStart; i < panels.Count; i++)
						scrollController.UpdateCell(panels[i], i, 0);
				}
				else
				{
					if (columns > panels.Count && changedPageSetTop == 0)
						columns = panels.Count;

					for (int i = changedIndexEnd - changedIndexStart; i < columns; i++)
						scrollController.SetRowSize(i, -1f);
					for (int i = changedIndexEnd - changedIndexStart; i < panels.Count; i++)
						scrollController.UpdateCell(panels[i], i / columns, i % columns);
				}
			}

			return changedPageSetTop;
		}

		/// <summary>
		/// Wide layout: a page set is a band of PageRows rows of C1Page.Y, and columns come from
		/// C1Page.X. Items whose Page is null are skipped and not counted. Returns the band, Y /
		/// PageRows. For example, with PageRows = 2, a page with Y = 5 is in band 2 and is shown in
		/// grid row 1.
		/// </summary>
		private int UpdateLayoutByWideMode(bool forceChange, int idx)
		{
			int changedRow = 0;
			int changedColumns = 0;
			int oldPageCount = placedPageCount;
			placedPageCount = 0;
			if (continuous)
			{
				firstLaidOutIndex = 0;
				lastLaidOutIndex = shownPageCount - 1;
				for (int i = 0; i < shownPageCount; i++)
				{
					C1Page page = outlineItems[i].Page;
					if (page != null)
					{
						placedPageCount++;
						if (changedColumns < page.X)
							changedColumns = page.X;
					}
				}
			}
			else
			{
				// The band is taken from the nearest loaded page before idx, scanning down. If idx
				// is 0, the band stays 0.
				int targetIndex = idx;
				while (idx > 0)
				{
					C1Page page = outlineItems[idx].Page;
					idx--;
					if (page != null)
					{
						changedRow = page.Y / pageRows;
						placedPageCount++;
						if (changedColumns < page.X)
						{
							changedColumns = page.X;
						}
						break;
					}
				}
				while (idx >= 0)
				{
					C1Page pageInRow = outlineItems[idx].Page;
					if (pageInRow != null)
					{
						if (pageInRow.Y / pageRows != changedRow)
						{
							break;
						}
						else
						{
							placedPageCount++;
							if (changedColumns < pageInRow.X)
							{
								changedColumns = pageInRow.X;
							}
						}
					}
					idx--;
				}
				// The scans stop at the first loaded page of another band. The range then spans
				// from just after that page back down to the next one after targetIndex.
				firstLaidOutIndex = idx + 1;
				idx = targetIndex + 1;
				for (; idx < shownPageCount; idx++)
				{
					C1Page pageInRow = outlineItems[idx].Page;
					if (pageInRow != null)
					{
						if (pageInRow.Y / pageRows != changedRow)
						{
							break;
						}
						else
						{
							placedPageCount++;
							if (changedColumns < pageInRow.X)
							{
								changedColumns = pageInRow.X;
							}
						}
					}
				}
				lastLaidOutIndex = idx - 1;
			}

			OwnedItemCollection panels = scrollController.Items;

			// Unless forced, the grid is rebuilt only when it is empty or when the count of placed
			// pages changed.
			if (forceChange || panels.Count == 0 || placedPageCount != oldPageCount)
			{
				panels.ClearAndMaybeDispose(true);
				scrollController.ClearRowLimits();
				int column;
				// The loop is inclusive because changedColumns is the largest X index, not a
				// count.
				for (column = 0; column <= changedColumns; column++)
				{
					scrollController.SetRowSize(column, -1f);
				}
				int rowTop = changedRow * pageRows;
				for (int i = firstLaidOutIndex; i <= lastLaidOutIndex; i++)
				{
					OutlineItem pageView = outlineItems[i];
					if (pageView.Page != null)
					{
						scrollController.SetCell(new OutlineHost(pageView), pageView.Page.Y - rowTop, pageView.Page.X);
					}
				}
			}

			return changedRow;
		}
		#endregion

		#region History

		///<exclude />
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool HasBackwardHistory
		{
			get
			{
				return backwardHistory.Count > 0;
			}
		}

		///<exclude />
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool HasForwardHistory
		{
			get
			{
				return forwardHistory.Count > 0;
			}
		}
		#endregion

		#region INavigatable implementation

		///<exclude />
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int PageCount
		{
			get
			{
				return shownPageCount;
			}
		}

		///<exclude />
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int PageIndex
		{
			get
			{
				return currentPageIndex;
			}
			set
			{
				ApplyViewPosition(new PageView(value), false, null);
			}
		}

		///<exclude />
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int PageSetCount
		{
			// Facing example: 5 pages with one row gives 5 / 2 + 1 = 3 sets, {0}, {1,2}, {3,4}.
			// Normal example: 7 pages with 2 columns and 1 row gives 6 / 2 + 1 = 4 sets. In wide
			// mode the count is the band of the last loaded page plus one. Index 0 is never
			// checked, so the fallback is 1.
			get
			{
				if (shownPageCount == 0) return 0;
				if (!Paginated) return shownPageCount;
				if (continuous) return 1;
				if (facingPages) return (shownPageCount / (pageRows * 2)) + 1;
				if (!wideLayoutApplicable || !wideLayout || pageColumns > 1)
				{
					return ((shownPageCount - 1) / (pageColumns * pageRows)) + 1;
				}
				for (int i = outlineItems.Count - 1; i > 0; i--)
				{
					C1Page indexPage = outlineItems[i].Page;
					if (indexPage != null)
						return (indexPage.Y / pageRows) + 1;
				}
				return 1;
			}
		}

		///<exclude />
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int PageSetIndex
		{
			get
			{
				return ComputePageSetIndex(pendingTarget != null ? pendingTarget.PageIndex : currentPageIndex);
			}
			set
			{
				SetPageSetIndex(value, false);
			}
		}

		/// <summary>
		/// Returns the current report navigation object which undestands the "current document position".
		/// The object is useful to preserve the current "document position" even when rewiewing documents of different type.
		/// This helps keeping the current "document position" when restoring a previously stored document
		/// in session state between post-backs.
		/// </summary>
		/// <returns>Current report navigation object.</returns>
		public INavigationTarget GetNavigationTarget()
		{
			if (ThumbViewActive)
				return new PageView(thumbScroller.SelectedIndex);
			return GetPageNavTarget(false);
		}

		/// <summary>
		/// Assigns the report navigation object to the current document and sets the "current document position".
		/// The object is useful for preserving the current "document position" even when rewiewing different types of documents.
		/// </summary>
		/// <param name="navigationTarget">Navigation target.</param>
		public void NavigateTo(INavigationTarget navigationTarget)
		{
			// A target that is not a PageView fails the cast. While hasPages is false it is only
			// stored, to be applied by the next page-range update.
			if (navigationTarget != null)
			{
				PageView entry = (PageView)navigationTarget;
				if (!hasPages)
					pendingTarget = entry;
				else
				{
					if (!ThumbViewActive)
						ApplyViewPosition(entry, false, null);
					else
					{
						int pageIndex = entry.PageIndex;
						thumbScroller.SelectedIndex = pageIndex;
						ScrollThumbToIndex(pageIndex);
					}
				}
			}
		}

		/// <summary>
		/// Navigates to an outline node.
		/// </summary>
		/// <param name="outlineNode">Outline node to navigate to.</param>
		public void NavigateToOutlineNode(OutlineNode outlineNode)
		{
			this.NavigateLink(outlineNode.LinkTarget);
		}

		/// <summary>
		/// Navigates to the previous report position if the "report backward" history is not empty.
		/// </summary>
		public void NavigateBackward()
		{
			if (hasPages)
			{
				// backwardHistory is the backward stack and forwardHistory the forward stack. The current
				// position moves to the other stack before the jump, with context only if the
				// popped entry carries one.
				var i = backwardHistory.Count - 1;
				if (i >= 0)
				{
					PageView entry = backwardHistory[i];
					forwardHistory.Add(GetPageNavTarget(entry.HasContext));
					backwardHistory.RemoveAt(i);
					OnPropertyChanged("HasHistory");
					ApplyViewPosition(entry, false, null);
				}
			}
		}

		/// <summary>
		/// Navigates to the next report position if the "report forward" history is not empty.
		/// </summary>
		public void NavigateForward()
		{
			if (hasPages)
			{
				int i = forwardHistory.Count - 1;
				if (i >= 0)
				{
					PageView entry = forwardHistory[i];
					backwardHistory.Add(GetPageNavTarget(entry.HasContext));
					forwardHistory.RemoveAt(i);
					OnPropertyChanged("HasHistory");
					ApplyViewPosition(entry, false, null);
				}
			}
		}

		/// <summary>
		/// Clears the navigation forward and the navigation backword histories.
		/// </summary>
		public void ClearHistory()
		{
			if (backwardHistory.Count > 0 || forwardHistory.Count > 0)
			{
				backwardHistory.Clear();
				forwardHistory.Clear();
				OnPropertyChanged("HasHistory");
			}
		}

		///<exclude />
		public void SetPageIndex(int pageIndex, bool updateHistory)
		{
			if (currentPageIndex != pageIndex)
				ApplyViewPosition(new PageView(pageIndex), updateHistory, null);
		}

		///<exclude />
		public void SetPageSetIndex(int pageSetIndex, bool updateHistory)
		{
			// The index is clamped to [0, PageSetCount - 1]. With no pages this gives -1 and then
			// 0.
			int pageSetCount = PageSetCount;
			if (pageSetIndex >= pageSetCount)
				pageSetIndex = pageSetCount - 1;
			if (pageSetIndex < 0)
				pageSetIndex = 0;
			if (PageSetIndex != pageSetIndex)
			{
				if (updateHistory)
					PushPageNavTarget(false);

				// The target is held in pendingTarget rather than currentPageIndex. UpdatePageRange
				// and PageSetIndex both read it first.
				pendingTarget = new PageView();
				if (!Paginated)
					pendingTarget.PageIndex = pageSetIndex;
				else if (facingPages)
					pendingTarget.PageIndex = pageSetIndex == 0 ? 0 : pageSetIndex * pageRows * 2 - 1;
				else if (!wideLayoutApplicable || !wideLayout || pageColumns > 1)
					pendingTarget.PageIndex = pageColumns * pageRows * pageSetIndex;
				else
				{
					int viewsCount = outlineItems.Count;
					for (int i = 0; i < viewsCount; i++)
					{
						C1Page page = outlineItems[i].Page;
						if (page != null && page.Y / pageRows == pageSetIndex)
						{
							pendingTarget.PageIndex = i;
							break;
						}
					}
				}
				UpdatePageRange(true);
				OnPropertyChanged("PageSetIndex");
			}
		}

		/// <summary>
		/// Returns the viewport's top-left position in the current page's coordinates, offset by
		/// LinkOverpan and converted back from the view rotation. Returns null when hasPages is
		/// false, when the current page is before the first shown page, or when its bounds are
		/// unavailable.
		/// </summary>
		PageView GetPageNavTarget(bool acquireContext)
		{
			PageView position = null;
			if (hasPages)
			{
				int viewIndex = currentPageIndex - firstLaidOutIndex;
				if (viewIndex < 0)
					return null;

				RectF bounds;
				PageRenderer renderer = (PageRenderer)((PanelStateBase)scrollController.Items[viewIndex]).Content;
				if (scrollController.TryGetBounds(renderer, false, out bounds))
				{
					// When scrollController.IsRightToLeft is set, x is measured from the right edge of the
					// content instead of the left.
					float x = (!scrollController.IsRightToLeft) ? bounds.Left + pageRenderer.HorizontalOffset : scrollController.RectWidth - bounds.Right + pageRenderer.RightOffset;
					float y = bounds.Top + pageRenderer.VerticalOffset;
					x = pageRenderer.PositionX + linkOverpan.Width - x / pageRenderer.Scale;
					y = pageRenderer.PositionY + linkOverpan.Height - y / pageRenderer.Scale;
					float pageX, pageY;
					OutlineItem page = renderer.Page;
					switch (ViewRotation)
					{
						// This undoes a 90° clockwise view: page x is the view's y, and page y is
						// the page height minus the view's x.
						case FlexViewerRotateView.Rotation90Clockwise:
							pageX = y;
							pageY = page.Height - x;
							break;
						case FlexViewerRotateView.Rotation90CounterClockwise:
							pageX = page.Width - y;
							pageY = x;
							break;
						case FlexViewerRotateView.Rotation180:
							pageX = page.Width - x;
							pageY = page.Height - y;
							break;
						default:
							pageX = x;
							pageY = y;
							break;
					}
					position = new PageView(currentPageIndex, pageX, pageY);
					if (acquireContext && SsrsMode)
					{
						//SSRS specific:
						position.Context = currentSource.GetContext();
					}
				}
			}
			return position;
		}

		private void PushPageNavTarget(bool acquireContext)
		{
			PushPageNavTarget(GetPageNavTarget(acquireContext), null);
		}

		/// <summary>
		/// A new entry clears the forward stack. Nothing is pushed when there is no current
		/// position or when it matches the destination, so repeated jumps to one place add no
		/// duplicates.
		/// </summary>
		private void PushPageNavTarget(PageView current, PageView newPosition)
		{
			if (current != null && (newPosition == null || !current.Matches(newPosition)))
			{
				backwardHistory.Add(current);
				forwardHistory.Clear();
				OnPropertyChanged("HasHistory");
			}
		}

		/// <summary>
		/// Bookmark bounds are converted to document units. x takes the right edge when
		/// scrollController.IsRightToLeft is set, matching GetPageNavTarget. Positions past the last page
		/// are ignored.
		/// </summary>
		internal void UpdateHistory(C1BookmarkPosition position, PageView context)
		{
			if (position != null)
			{
				int pageIndex = position.PageIndex;
				if (pageIndex < shownPageCount)
				{
					if (!ThumbViewActive)
					{
						RectF bounds = BoundsToRectF(currentSource.Document, position.PageBounds);
						ApplyViewPosition(new PageView(pageIndex, (!scrollController.IsRightToLeft) ? bounds.Left : bounds.Right, bounds.Top), true, context);
					}
					else
					{
						thumbScroller.SelectedIndex = pageIndex;
						ScrollThumbToIndex(pageIndex);
					}
				}
			}
		}

		#endregion
	}

	#endregion

	#endregion
}
