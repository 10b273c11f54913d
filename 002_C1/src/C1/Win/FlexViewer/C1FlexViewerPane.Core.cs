using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using C1.Util.DX.Direct2D;
using C1.Util.DX.Storage;
using C1.Util.Licensing;
using C1.Win.Document;
using C1.Win.DxToolkit;
using C1.Win.FlexViewer.Localization;
using C1.Win.InputPanel;

namespace C1.Win.FlexViewer
{
    /// <summary>
    /// The pane's state, its construction and disposal, the document source and the properties the
    /// other parts of the pane build on.
    /// </summary>
    [ToolboxItem(true)]
    public partial class C1FlexViewerPane
    {
        #region ** fields

        /// <summary>Grid columns of the parameters splitter and panel on the far side.</summary>
        internal const int FarParamSplitterColumn = 11;
        internal const int FarParamPanelColumn = 12;
        /// <summary>The printer resolution used when the printer tells none; also the outline panel's least width.</summary>
        internal const int DefaultRasterDpi = 150;
        /// <summary>The parameters panel's least width.</summary>
        internal const int DefaultWidthLimit = 120;

        private static readonly Guid openXpsGuid = new Guid("0056bb72-8c9c-4612-bd0f-93012a87099d");
        private static readonly Guid xpsDocumentGuid = new Guid("f9c5da47-cf5a-4b2d-87a7-a3a7a11fb8a0");

        private static readonly Color workspaceColor = Color.FromArgb(171, 171, 171), whiteColor = Color.White, blackColor = Color.Black,
            accentColor = Color.Yellow, redColor = Color.FromArgb(255, 150, 50), selectionColor = Color.FromArgb(173, 214, 255),
            paperColor = Color.White, warningColor = Color.FromArgb(0, 120, 215), lightBlueAccent = Color.FromArgb(214, 219, 233),
            buttonBackColor = Color.White, borderGrayColor = Color.Silver, highlightTextColor = Color.Transparent,
            lightGrayColor = Color.FromArgb(229, 243, 255), salmonColor = Color.FromArgb(0, 102, 204), errorHighlightColor = Color.FromArgb(0, 120, 215),
            blackTextColor = Color.Black, blackLineColor = Color.Black, whiteItemColor = Color.White, whiteFrameColor = Color.White,
            darkGrayColor = Color.FromArgb(64, 64, 64), whiteEdgeColor = Color.White, whiteFillColor = Color.Silver,
            darkGrayBorder = Color.FromArgb(64, 64, 64), lightBlueColor = Color.LightBlue, whiteIconColor = Color.White,
            darkGrayShadow = Color.FromArgb(64, 64, 64), skyBlueColor = Color.SkyBlue, whiteTabColor = Color.White,
            paleBlueColor = Color.FromArgb(220, 230, 242), emptyColor = Color.Empty, orangeRedColor = Color.OrangeRed,
            hoverWorkspaceColor = Color.FromArgb(171, 171, 171), transparentWhite = Color.FromArgb(128, Color.White),
            mistyRoseColor = Color.FromArgb(0, 120, 215), tomatoColor = Color.FromArgb(0, 84, 153), darkBlueColor = Color.Transparent,
            bannerTextColor = Color.Black, buttonTextColor = Color.White;

        private static readonly Size defaultLinkOverpan = new Size(10, 10), defaultPageOverpan = new Size(20, 20), defaultPageSpacing = new Size(10, 10),
            defaultLoadingPageSize = new Size(816, 1056), defaultThumbPagePreviewSize = new Size(100, 130), defaultThumbPageNumSize = new Size(30, 20);
        private static readonly Padding defaultPageAreaPadding = new Padding(10), defaultThumbAreaPadding = new Padding(10), defaultThumbPadding = new Padding(5),
            zeroPadding = Padding.Empty;

        // document and state
        private C1DocumentSource currentSource;
        private bool isAttached, paginatedValue, paginatedOverride, parametersChecked, busyChanging, isGenerating, wideLayoutApplicable;
        private bool hasPages, hasOutlines, initializing, busy, generateAsync;
        private string statusText;
        private int shownPageCount, currentPageIndex, firstLaidOutIndex, lastLaidOutIndex, placedPageCount, pageCursor, pageRefreshCount;
        private List<OutlineItem> outlineItems;
        private PageView pendingTarget, pendingContextTarget, savedPageView;
        private List<PageView> backwardHistory, forwardHistory;
        private ParameterStrings parameterStrings;
        private MiscStrings miscStrings;

        // page layout and zoom
        private bool continuous, wideLayout, facingPages, isSyncingScrollBars, isScrollingFromBar, isZoomFitting, layoutRefreshPending, activePaneFocused, scrollBarsEnabled;
        private int pageColumns, pageRows, outerSpacing, splitterWidth;
        private FlexViewerRotateView rotateView;
        private FlexViewerContentAlignment contentAlignment;
        private FlexViewerZoomMode zoomMode;
        private ScrollBars scrollBarsMode;
        private Padding panePadding, pageAreaPadding;
        private Size linkOverpan, pageOverpan, pageSpacing, loadingPageSize;
        private float savedOutlineScrollRatio, thumbScale;
        internal C1FlexViewer ownerViewer;

        // search and selection
        private C1TextSearchManager searchManager;
        private string searchText;
        private C1FindTextParams findParams;
        private bool searchUpPending, searchStarted, limitSearchToCurrentPage, queuedMatchWholeWord, queuedMatchCase, queuedSearchUp;
        private int searchPageIndex;
        private C1DocumentRange selectionRange;
        private HitTestResult dragStartPosition;
        private bool isDragSelecting, selectMouseMode, isHyperlinkHovered, statusFromLink, cancelPending, isPrinting;
        private C1HighlightAttrs findMatchHighlight, activeFindMatchHighlight, selectionHighlight;

        // views
        private FillerItem pageRenderer, thumbnailView, outlineView;
        private TextSelectionTool scrollController;
        private ThumbnailList thumbScroller;
        private OutlineController highlightManager;
        private VerticalLayout outlineScrollBar, verticalScrollBar;
        private HorizontalLayout horizontalScrollBar;
        private PanelSplitter outlineSplitter, parameterSplitter;
        private LayoutItem parameterSlot, lastFocusedChild;
        internal PaneExtension paneExtension;
        private Dictionary<FlexViewerCursor, Cursor> customCursors;

        // thumbnails
        private FlexViewerThumbScrollDirection thumbScrollDirection;
        private Size thumbPagePreviewSize, thumbPageNumSize;
        private Padding thumbAreaPadding, thumbPadding;
        private int thumbPageNumSpacing, pendingPageIndex;
        private Queue<ThumbnailItem> renderQueue;
        private HashSet<int> renderedPageIndexes;
        private object syncLock;
        private C1DXGraphics thumbGraphics, dxGraphics;
        private bool thumbnailRendered, canShowThumbnails, showThumbnails, thumbViewActive;

        // outline and parameter panels
        private bool canShowOutlines, showOutlines, outlinePanelVisible, restoreOutlineScroll, isOutlineScrollingFromBar, isOutlineBarSyncing;
        private bool canShowParameters, showParameters, paramPanelVisible;
        private FlexViewerPanelAlignment outlinePanelAlignment, paramPanelAlignment;
        private int outlinePanelWidth, paramPanelWidth, outlineRightPadding, outlineVerticalPadding, outlineIndent0, outlineIndent1, outlineIndentStep, outlineLineGap, parameterEditorWidth;
        private C1InputPanel inputPanel;
        private InputButton applyButton;
        private InputGroupHeader headerGroup;
        private List<ParameterEditor> parameterEditors;

        // printing and export
        private PrinterSettings printerSettings;
        private string printJobName;
        private PrintControl printControl;
        private PrintDocumentPackageTarget packageTarget;
        private ComStream comStream;
        private ComStreamProxy comStreamProxy;
        private float pageWidth, pageHeight;
        private FlexViewerXpsType xpsType;

        // fonts (null: the default below) and colours
        private Font loadingPageFont, defaultLoadingPageFont, outlineFont, defaultOutlineFont, thumbPageNumFont, defaultThumbPageNumFont;
        private Color paneBackColor, paneForeColor, paneTextColor, paneAccentColor, paneErrorColor, paneSelectionColor, paneLightColor,
            paneWarningColor, paneLightBlueAccent, paneButtonBackColor, paneBorderColor, paneHighlightTextColor, paneLightGrayColor,
            paneSalmonColor, paneErrorHighlightColor, paneBlackTextColor, paneBlackLineColor, paneWhiteItemColor, paneWhiteFrameColor,
            paneDarkGrayColor, paneEdgeColor, paneFillColor, paneGrayBorderColor, paneLightBlueColor, paneIconColor, paneShadowColor,
            paneSkyBlueColor, paneTabColor, panePaleBlueColor, paneEmptyColor, paneOrangeRedColor, paneHoverColor, paneTransparentColor,
            paneDimmedColor, paneTomatoColor, paneDarkBlueColor, paneBannerColor, paneButtonTextColor;

        #endregion

        #region ** construction

        /// <summary>
        /// Initializes a new instance of the <see cref="C1FlexViewerPane"/> control.
        /// </summary>
        public C1FlexViewerPane()
        {
            ProviderInfo.RequestLicense(typeof(C1FlexViewerPane), this);
            InitializePane();
        }

        /// <summary>Sets the state up and builds the views: everything the constructor does past the licence.</summary>
        private void InitializePane()
        {
            paginatedValue = true;
            pageRefreshCount = 10;
            backwardHistory = new List<PageView>();
            forwardHistory = new List<PageView>();
            parameterStrings = new ParameterStrings();
            miscStrings = new MiscStrings();
            statusText = string.Empty;
            searchPageIndex = -1;
            pendingPageIndex = -1;
            syncLock = new object();

            continuous = true;
            wideLayout = true;
            pageColumns = 1;
            pageRows = 1;
            splitterWidth = 6;
            scrollBarsMode = ScrollBars.Both;
            scrollBarsEnabled = true;
            panePadding = zeroPadding;
            pageAreaPadding = defaultPageAreaPadding;
            linkOverpan = defaultLinkOverpan;
            pageOverpan = defaultPageOverpan;
            pageSpacing = defaultPageSpacing;
            loadingPageSize = defaultLoadingPageSize;

            canShowOutlines = true;
            canShowParameters = true;
            canShowThumbnails = true;
            outlinePanelAlignment = FlexViewerPanelAlignment.Far;
            paramPanelAlignment = FlexViewerPanelAlignment.Near;
            outlinePanelWidth = 190;
            paramPanelWidth = 190;
            outlineRightPadding = 6;
            outlineVerticalPadding = 10;
            outlineIndent0 = 10;
            outlineIndent1 = 40;
            outlineIndentStep = 20;
            outlineLineGap = 10;
            thumbPagePreviewSize = defaultThumbPagePreviewSize;
            thumbPageNumSize = defaultThumbPageNumSize;
            thumbAreaPadding = defaultThumbAreaPadding;
            thumbPadding = defaultThumbPadding;
            thumbPageNumSpacing = 10;

            defaultLoadingPageFont = new Font(Control.DefaultFont.FontFamily, 14f);
            defaultOutlineFont = Control.DefaultFont;
            defaultThumbPageNumFont = new Font(Control.DefaultFont, FontStyle.Bold);
            customCursors = new Dictionary<FlexViewerCursor, Cursor>
            {
                { FlexViewerCursor.Default, Cursors.Default }, { FlexViewerCursor.Hyperlink, Cursors.Hand },
                { FlexViewerCursor.Pan, Cursors.Default }, { FlexViewerCursor.Panning, Cursors.SizeAll },
                { FlexViewerCursor.SelectText, Cursors.IBeam }, { FlexViewerCursor.Wait, Cursors.WaitCursor },
                { FlexViewerCursor.Splitter, Cursors.VSplit }
            };
            printerSettings = new PrinterSettings();

            // Colours start at their defaults; the resets below push them to the views and styles.
            paneBackColor = workspaceColor;
            paneForeColor = whiteColor;
            paneButtonBackColor = buttonBackColor;
            paneHoverColor = hoverWorkspaceColor;
            paneAccentColor = accentColor;
            paneErrorColor = redColor;
            paneSelectionColor = selectionColor;
            CreateHighlightAttributes();

            paneExtension = new PaneExtension();
            paneExtension.Attach(this);
            BuildLayout();
            ResetThemeDefaults();
        }

        /// <summary>Leaves the document and releases the views.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && syncLock != null)
            {
                DetachFromDocument();
                currentSource = null;
                ClearWorkQueue();
            }
            base.Dispose(disposing);
        }

        /// <summary>Begins the designer's initialization: the document is attached at its end.</summary>
        public void BeginInit()
        {
            initializing = true;
        }

        public void EndInit()
        {
            initializing = false;
            if (currentSource != null && IsHandleCreated)
                AttachToDocument();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Source events are handed to the UI thread, which needs the window.
            if (currentSource != null && !initializing)
                AttachToDocument();
        }

        #endregion

        #region ** document

        /// <summary>
        /// Gets or sets the document shown.
        /// </summary>
        [C1Description("C1FlexViewerPane.DocumentSource", "The document shown in the pane.")]
        [C1Category("Viewer")]
        [DefaultValue(null)]
        [TypeConverter(typeof(DocumentTypeConverter))]
        public C1DocumentSource DocumentSource
        {
            get { return currentSource; }
            set { SetDocumentSource(value); }
        }

        /// <summary>
        /// Shows the document: the old one is left, the new one generated or its pages shown (once the
        /// pane has its window). Setting the same source again reloads it.
        /// </summary>
        internal void SetDocumentSource(C1DocumentSource source)
        {
            DetachFromDocument();
            bool changed = currentSource != source;
            currentSource = source;
            if (source != null && IsHandleCreated && !initializing)
                AttachToDocument();
            if (pendingContextTarget != null)
            {
                pendingTarget = pendingContextTarget;
                pendingContextTarget = null;
                if (hasPages)
                    UpdatePageRange(true);
            }
            if (changed)
                OnPropertyChanged("DocumentSource");
        }

        /// <summary>
        /// Gets or sets whether the document is shown in pages; otherwise as one long page.
        /// </summary>
        [C1Description("C1FlexViewerPane.Paginated", "Indicates whether the document is shown in pages.")]
        [C1Category("Pages")]
        [DefaultValue(true)]
        public bool Paginated
        {
            get { return paginatedValue; }
            set
            {
                if (paginatedValue == value)
                    return;
                paginatedValue = value;
                // A busy or absent source takes the request when it is attached or idle again.
                paginatedOverride = true;
                if (isAttached && !currentSource.IsBusy)
                {
                    paginatedOverride = false;
                    if (value && !currentSource.Features.SupportsPaginated || !value && !currentSource.Features.SupportsNonPaginated)
                        paginatedValue = currentSource.Paginated;
                    else
                    {
                        ApplyPaginationMode();
                        currentSource.Paginated = value;
                        GenerateDocument();
                    }
                }
                else
                    OnPropertyChanged("Paginated");
            }
        }

        /// <summary>Gets whether the document has pages to show.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool HasPages => hasPages;

        /// <summary>Gets whether the document has outlines.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool HasOutlines => hasOutlines;

        /// <summary>Gets whether the document has parameters to edit.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool HasParameters => inputPanel.Items.Count > 0;

        /// <summary>Gets the pane's status: progress, search results, link targets and errors.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string StatusText
        {
            get { return statusText; }
            internal set
            {
                if (statusText != value)
                {
                    statusText = value;
                    OnPropertyChanged("StatusText");
                }
            }
        }

        /// <summary>Gets or sets whether a long operation keeps the pane busy.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Busy
        {
            get { return busy; }
            set
            {
                if (busy == value)
                    return;
                busy = value;
                // Handlers of the change may pump messages; the source's busy refresh waits meanwhile.
                busyChanging = true;
                try
                {
                    UseWaitCursor = value;
                    OnPropertyChanged("Busy");
                }
                finally
                {
                    busyChanging = false;
                }
            }
        }

        /// <summary>Gets the texts of the parameters panel.</summary>
        [C1Description("C1FlexViewerPane.ParameterStrings", "The texts of the parameters panel.")]
        [C1Category("Parameters")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ParameterStrings ParameterStrings => parameterStrings;

        /// <summary>Gets the status and message texts.</summary>
        [C1Description("C1FlexViewerPane.MiscStrings", "The status and message texts.")]
        [C1Category("Viewer")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public MiscStrings MiscStrings => miscStrings;

        internal bool IsOperationPending => busy;

        /// <summary>The document is being generated: loading pages show, page setup waits.</summary>
        internal bool IsGenerating => isGenerating;

        /// <summary>The renderer started (its factories exist).</summary>
        internal bool PackageInitialized => D2DFactory != null;

        /// <summary>No Reporting Services document source exists in this build.</summary>
        internal bool SsrsMode => false;

        /// <summary>
        /// Sets the page range up for the pages shown: whether the wide layout applies (pages
        /// placed side by side by their column), then the pages laid out around the current one.
        /// </summary>
        private void UpdateWideLayoutAndRange(bool forceChange)
        {
            wideLayoutApplicable = false;
            foreach (var item in outlineItems)
                wideLayoutApplicable |= item.Page != null && item.Page.X > 0;
            UpdatePageRange(forceChange);
        }

        /// <summary>A double click selects the word where the mouse went down; true when one was.</summary>
        internal bool SelectWordAtAnchor()
        {
            if (dragStartPosition == null)
                return false;
            SelectWordAt(dragStartPosition);
            return selectionRange != null;
        }

        #endregion
    }
}
