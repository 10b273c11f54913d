using System.Windows.Forms;

using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Resources;
using System.Reflection;

using C1.Win.Themes.Shared;
using C1.FenleVel;
using C1.Win.Localization;
using C1.Util.Licensing;

namespace C1.Win.FenleVel
{
	/// <summary>
	/// Represents the integrated preview control, containing a preview pane,
	/// a navigation panel, toolbars and a status bar.
	/// </summary>
#if (!DESIGN)
	[DefaultEvent("Document")]
    [DesignTimeVisible(true)]
	[ToolboxBitmap(typeof(C1PrintPreviewControl), "C1PrintPreviewControl.png")]
	[Designer("C1.Win.Design.C1ParentControlDesigner")]
#endif
	[Docking(DockingBehavior.Ask)]

	[C1Description("C1PrintPreviewControl", "Represents an integrated preview control, containing a preview pane, a navigation panel, toolbars and a status bar.")]
	[ToolboxItem(true)]
	public class C1PrintPreviewControl : ToolStripContainer,
		ISupportInitialize, IC1ThemeControl
	{
#region Static
		///<summary>
		/// Default size of the control.
		///</summary>  
		internal static readonly System.Drawing.Size DefaultSizeValue = new Size(730, 500);
		#endregion
		#region Ctor

		/// <summary>
		/// Creates an instance of the <see cref="C1PrintPreviewControl"/> class.
		/// </summary>
		public C1PrintPreviewControl()
		{
			// request a license when created from another assembly
			if (Assembly.GetCallingAssembly().FullName !=
				Assembly.GetExecutingAssembly().FullName)
			{
				ProviderInfo.RequestLicense(typeof(C1.Win.FenleVel.FenleVelPane), this);
			}

			InitializeApp();
		}

		/// <summary>
		/// Creates an instance of the <see cref="C1PrintPreviewControl"/> class.
		/// </summary>
		/// <param name="info">System.String</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public C1PrintPreviewControl(System.String info)
		{
			ProviderInfo.RequestLicense(typeof(C1.Win.FenleVel.C1PrintPreviewControl), this);

			InitializeApp();
		}

		private void InitializeApp()
		{
			_previewPane = new FenleVelPane();

			InitializeComponent();

			if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6)
			{
				_navigationTab.HandleCreated += delegate(object s, EventArgs e)
				{
					// GWL_EXSTYLE, WS_EX_COMPOSITED
					C1.Util.Win.Win32.SetWindowLong(_navigationTab.Handle, -20, 0x02000000);
				};
			}

			global::ToolStripSetup.SetUp(this._fileStrip);
			global::ToolStripSetup.SetUp(this._pageStrip);
			global::ToolStripSetup.SetUp(this._navigationStrip);
			global::ToolStripSetup.SetUp(this._zoomStrip);
			global::ToolStripSetup.SetUp(this._textStrip);
			global::ToolStripSetup.SetUp(this._searchStrip);

			_toolBars = new PreviewToolBars(this);

			if (_previewPane != null)
			{
				if (_previewPane.ToolsIntegrator.PreviewProgressBar != null)
				{
					_previewPane.ToolsIntegrator.PreviewProgressBar.Visible = false;
				}

				if (_previewPane.ToolsIntegrator.PreviewTextSearchPanel != null)
				{
					_previewPane.ToolsIntegrator.PreviewTextSearchPanel.DesiredVisible = false;
				}
			}
		}

		private FenleVelToolsIntegrator GetToolsIntegrator
		{
			get
			{
				if (_previewPane != null)
					return _previewPane.ToolsIntegrator;

				return null;
			}
		}
		#endregion

		#region Public properties

		/// <summary>
		/// Gets the default size of the control.
		/// </summary>
		protected override System.Drawing.Size DefaultSize
		{
			get
			{
				return DefaultSizeValue;
			}
		}

        /// <summary>
		/// Gets or sets a value that indicates whether the <see cref="ToolStripContainer.TopToolStripPanel"/> is shown.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
        public new bool TopToolStripPanelVisible
        {
            get { return base.TopToolStripPanelVisible; }
            set { base.TopToolStripPanelVisible = value; }
        }

		/// <summary>
		/// Gets or sets a value that indicates whether the <see cref="ToolStripContainer.BottomToolStripPanel"/> is shown.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
        public new bool BottomToolStripPanelVisible
        {
            get { return base.BottomToolStripPanelVisible; }
            set { base.BottomToolStripPanelVisible = value; }
        }

		/// <summary>
		/// Gets or sets a value that indicates whether the <see cref="ToolStripContainer.LeftToolStripPanel"/> is shown.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		 public new bool LeftToolStripPanelVisible
        {
            get { return base.LeftToolStripPanelVisible; }
            set { base.LeftToolStripPanelVisible = value; }
        }

		/// <summary>
		/// Gets or sets a value that indicates whether the <see cref="ToolStripContainer.RightToolStripPanel"/> is shown.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
        public new bool RightToolStripPanelVisible
        {
            get { return base.RightToolStripPanelVisible; }
            set { base.RightToolStripPanelVisible = value; }
        }

		/// <summary>
		/// Gets a value that returns the <see cref="ToolStripContentPanel"/> associated with this <see cref="ToolStripContainer"/>.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
        public new ToolStripContentPanel ContentPanel
        {
            get { return base.ContentPanel; }
        }

		/// <summary>
		/// Gets a value that returns the <see cref="ToolStripPanel"/> located at the left of the <see cref="ToolStripContainer"/>.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public new ToolStripPanel LeftToolStripPanel
        {
            get { return base.LeftToolStripPanel; }
        }

		/// <summary>
		/// Gets a value that returns the docking capabilities at the top of the <see cref="ToolStripContainer"/>.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public new ToolStripPanel TopToolStripPanel
        {
            get { return base.TopToolStripPanel; }
        }

		/// <summary>
		/// Gets a value that returns the <see cref="ToolStripPanel"/> located at the right of the <see cref="ToolStripContainer"/>.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public new ToolStripPanel RightToolStripPanel
        {
            get { return base.RightToolStripPanel; }
        }

		/// <summary>
		/// Gets a value that returns the <see cref="ToolStripPanel"/> located at the bottom of the <see cref="ToolStripContainer"/>.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public new ToolStripPanel BottomToolStripPanel
        {
            get { return base.BottomToolStripPanel; }
        }
		#endregion
		
		#region Private properties
		internal IDesignerHost DesignerHost
		{
			get
			{
				return (IDesignerHost)GetService(typeof(IDesignerHost));
			}
		}
		#endregion 

		#region Public methods

		/// <summary>
		/// Gets options controlling the behavior of export modules.
		/// </summary>
		[C1Category("Preview")]
		[C1Description("C1PrintPreviewControl.ExportOptions", "Gets options controlling the behavior of export modules.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ExportOptions ExportOptions
		{
			get { return PreviewPane.ExportOptions; }
		}

		/// <summary>
		/// Gets the <see cref="FenleVelPane"/>.
		/// </summary>
		[C1Category("Preview")]
		[C1Description("C1PrintPreviewControl.PreviewPane", "Gets the preview pane.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public FenleVelPane PreviewPane
		{
			get { return _previewPane; }
		}

		/// <summary>
		/// Gets or sets the document shown by the preview.
		/// The Document can be any object supported by <see cref="IDocumentSource"/> interface.
		/// </summary>
		[C1Category("Preview")]
		[C1Description("C1PrintPreviewControl.Document", "Gets or sets the document shown by the preview.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[TypeConverter(typeof(FenleVelPane.DocumentTypeConverter))]
		[DefaultValue(null)]
		public object Document
		{
			get { return _previewPane.Document; }
			set { _previewPane.Document = value; }
		}
		
		/// <summary>
		/// Gets or sets flags indicating which tools should be available in the preview.
		/// </summary>
		[C1Category("Preview")]
		[C1Description("C1PrintPreviewControl.AvailablePreviewActions", "Gets or sets flags indicating which tools should be available in the preview.")]
		[DefaultValue(FenleVelActionFlags.All)]
		[Browsable(true)]
		public FenleVelActionFlags AvailablePreviewActions
		{
			get
			{
				return GetToolsIntegrator.AvailablePreviewActions;
			}
			set
			{
				GetToolsIntegrator.AvailablePreviewActions = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the navigation panel should be visible in the preview.
		/// </summary>
		[C1Category("Preview")]
		[C1Description("C1PrintPreviewControl.NavigationPanelVisible", "Gets or sets a value indicating whether the navigation panel should be visible in the preview.")]
		[DefaultValue(true)]
		[Browsable(true)]
		public bool NavigationPanelVisible
		{
			get { return GetToolsIntegrator.NavigationPanelVisible; }
			set { GetToolsIntegrator.NavigationPanelVisible = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the status bar should be visible in the preview.
		/// </summary>
		[C1Category("Preview")]
		[C1Description("C1PrintPreviewControl.StatusBarVisible", "Gets or sets a value indicating whether the status bar should be visible in the preview.")]
		[DefaultValue(true)]
		[Browsable(true)]
		public bool StatusBarVisible
		{
			get { return GetToolsIntegrator.StatusBarVisible; }
			set { GetToolsIntegrator.StatusBarVisible = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the text search panel should be visible in the preview.
		/// </summary>
		[C1Category("Preview")]
		[C1Description("C1PrintPreviewControl.TextSearchPanelVisible", "Gets or sets a value indicating whether the text search panel should be visible in the preview.")]
		[DefaultValue(false)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool TextSearchPanelVisible
		{
			get
			{
				FenleVelToolsIntegrator integrator = GetToolsIntegrator;
				if (integrator == null)
					return false;

				switch (integrator.TextSearchUIStyle)
				{
					case TextSearchUIStyle.Panel:
						return integrator.PreviewTextSearchPanel.DesiredVisible;
					default:
						return !DesignMode && integrator.SearchToolBarVisible;
				}
			}

			set
			{
				FenleVelToolsIntegrator integrator = GetToolsIntegrator;
				if (integrator != null)
				{
					switch (integrator.TextSearchUIStyle)
					{
						case TextSearchUIStyle.Panel:
							integrator.PreviewTextSearchPanel.DesiredVisible = value;
							break;
						default:
							if (!DesignMode)
								integrator.SearchToolBarVisible = value;
							break;
					}
				}
			}
		}

		/// <summary>
		/// Specifies the type of UI used for text search.
		/// </summary>
		[C1Category("Preview")]
		[C1Description("C1PrintPreviewControl.TextSearchUIStyle", "Specifies the type of UI used for text search.")]
		[DefaultValue(TextSearchUIStyle.Panel)]
		[Browsable(true)]
		public TextSearchUIStyle TextSearchUIStyle
		{
			get
			{
				return GetToolsIntegrator.TextSearchUIStyle;
			}
			set
			{
				GetToolsIntegrator.TextSearchUIStyle = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating which set of predefined images is
		/// used by the preview pane.
		/// </summary>
		[C1Category("Preview")]
		[C1Description("C1PrintPreviewControl.ImageSet", "Gets or sets a value indicating which set of predefined images is used by the preview.")]
		[DefaultValue(ImageSetEnum.Flat)]
		[Browsable(true)]
		public ImageSetEnum ImageSet
		{
			get
			{
				return this.GetToolsIntegrator.ImageSet;
			}
			set
			{
				if (this.GetToolsIntegrator.ImageSet != value)
				{
					if (PreviewPane == null || PreviewPane.IsInitializing)
					{
						this.GetToolsIntegrator.ApplyImageSet(value);
					}
					else
					{
						ISite site = this.Site;
						if (site != null && site.DesignMode == true)
						{
							// access the change service of the designer host:
							IDesignerHost host = (IDesignerHost)site.GetService(typeof(IDesignerHost));
							if (host != null)
							{
								IComponentChangeService changeService = (IComponentChangeService)host.GetService(typeof(IComponentChangeService));
								if (changeService != null)
								{
									this.SuspendLayout();
									this.GetToolsIntegrator.ApplyImageSetWithDesigner(value, changeService);
									this.ResumeLayout(true);
									return;
								}
							}
						}

						this.SuspendLayout();
						this.GetToolsIntegrator.ImageSet = value;
						this.ResumeLayout(true);
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the thumbnail view caption.
		/// </summary>
		[C1Category("Preview")]
		[C1Description("C1PrintPreviewControl.ThumbnailViewCaption", "Gets or sets the thumbnail view caption.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string ThumbnailViewCaption
		{
			get
			{
				return _thumbTab.Text;
			}
			set
			{
				_thumbTab.Text = value;
			}
		}

		/// <summary>
		/// Determines if the <see cref="ThumbnailViewCaption" /> property value should be serialized for the designer.
		/// </summary>

		protected internal bool ShouldSerializeThumbnailViewCaption()
		{
			return _thumbTab.Text != Strings.PrintPreviewControl.ThumbnailViewCaption;
		}

		/// <summary>
		/// Resets the <see cref="ThumbnailViewCaption" />  property value for the designer.
		/// </summary>
		protected internal void ResetThumbnailViewCaption()
		{
			_thumbTab.Text = Strings.PrintPreviewControl.ThumbnailViewCaption;
		}

		/// <summary>
		/// Gets or sets the outline view caption.
		/// </summary>
		[C1Category("Preview")]
		[C1Description("C1PrintPreviewControl.OutlineViewCaption", "Gets or sets the outline view caption.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string OutlineViewCaption
		{
			get
			{
				return _outlineTab.Text;
			}
			set
			{
				_outlineTab.Text = value;
			}
		}

		/// <summary>
		/// Determines if the <see cref="OutlineViewCaption" /> property value should be serialized for the designer.
		/// </summary>

		protected internal bool ShouldSerializeOutlineViewCaption()
		{
			return _outlineTab.Text != Strings.PrintPreviewControl.OutlineViewCaption;
		}

		/// <summary>
		/// Resets the <see cref="OutlineViewCaption" />  property value for the designer.
		/// </summary>
		protected internal void ResetOutlineViewCaption()
		{
			_outlineTab.Text = Strings.PrintPreviewControl.OutlineViewCaption;
		}

		/// <summary>
		/// Gets a <see cref="FenleVelThumbnailView"/>, which can be used to display pages as thumbnails.
		/// </summary>
		[C1Category("Preview")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FenleVelThumbnailView PreviewThumbnailView
		{
			get
			{
				return this.GetToolsIntegrator.PreviewThumbnailView;
			}
		}

		/// <summary>
		/// Gets a <see cref="FenleVelOutlineView"/>, which can be used to navigate
		/// the presentation of the outline elements.
		/// </summary>
		[C1Category("Preview")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FenleVelOutlineView PreviewOutlineView
		{
			get
			{
				return this.GetToolsIntegrator.PreviewOutlineView;
			}
		}

		/// <summary>
		/// Gets a <see cref="FenleVelTextSearchPanel"/>, which can be used to search for text
		/// in the associated preview pane.
		/// </summary>
		[C1Category("Preview")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FenleVelTextSearchPanel PreviewTextSearchPanel
		{
			get
			{
				return this.GetToolsIntegrator.PreviewTextSearchPanel;
			}
		}

		/// <summary>
		/// Gets a <see cref="ToolStripProgressBar"/> that can be used to indicate
		/// progress of print document creation.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ToolStripProgressBar PreviewProgressBar
		{
			get
			{
				return this.GetToolsIntegrator.PreviewProgressBar;
			}
		}

		/// <summary>
		/// Gets a <see cref="ToolStripStatusLabel"/> that can be used to display
		/// a text (such as the current page number and the number of pages).
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ToolStripStatusLabel PreviewStatusText
		{
			get
			{
				return this.GetToolsIntegrator.PreviewStatusText;
			}
		}

		/// <summary>
		/// Gets the navigation panel <see cref="Control"/>.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Control PreviewNavigationPanel
		{
			get
			{
				return this.GetToolsIntegrator.PreviewNavigationPanel;
			}
		}

		/// <summary>
		/// Gets the status bar as a <see cref="StatusStrip"/>.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Control PreviewStatusBar
		{
			get
			{
				return this.GetToolsIntegrator.PreviewStatusBar;
			}
		}
		

		#endregion 

		#region Overrides
		/// <summary>
		/// Raises the <see cref="Control.Resize"/> event.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			if (_contentLoading || _onLoad)
			{
				if (_previewPane != null)
				{
					GetToolsIntegrator.LayoutToolStrips();

					_onLoad = false;
				}
			}
		}

		#endregion

		#region ISupportInitialize Members

		void ISupportInitialize.BeginInit()
		{
			_contentLoading = true;
		}
		private void TryCleanDefaultToolTipText(ToolStripItem item, Type type, string propertyName)
		{
			PropertyInfo pi = type.GetProperty(propertyName, BindingFlags.Static | BindingFlags.Public);

			StringsManager.SkipUserResources = true;
			string defValue;
			try
			{
				defValue = (string)pi.GetValue(null, null);
			}
			finally
			{
				StringsManager.SkipUserResources = false;
			}

			if (item.ToolTipText == defValue)
			{
				item.ToolTipText = (string)pi.GetValue(null, null);
			}
		}

		private void TryCleanDefaultText(ToolStripItem item, Type type, string propertyName)
		{
			PropertyInfo pi = type.GetProperty(propertyName, BindingFlags.Static | BindingFlags.Public);

			StringsManager.SkipUserResources = true;
			string defValue;
			try
			{
				defValue = (string)pi.GetValue(null, null);
			}
			finally
			{
				StringsManager.SkipUserResources = false;
			}

			if (item.Text == defValue)
			{
				item.Text = (string)pi.GetValue(null, null);
			}
		}

		void ISupportInitialize.EndInit()
		{
			_contentLoading = false;

			TryCleanDefaultToolTipText(_pageHandTool, typeof(Strings.PreviewAction), "ToolTipToolHand");
			TryCleanDefaultToolTipText(_pageTextTool, typeof(Strings.PreviewAction), "ToolTipToolTextSelect");
			TryCleanDefaultToolTipText(_pageFind, typeof(Strings.PreviewAction), "ToolTipFind");

			TryCleanDefaultToolTipText(_zoomToolBtn, typeof(Strings.PreviewAction), "ToolTipToolZoomIn");

			TryCleanDefaultToolTipText(_zoomInTool, typeof(Strings.PreviewAction), "ToolTipToolZoomIn");
			TryCleanDefaultText(_zoomInTool, typeof(Strings.PreviewAction), "ToolTipToolZoomIn");

			TryCleanDefaultToolTipText(_zoomOutTool, typeof(Strings.PreviewAction), "ToolTipToolZoomOut");
			TryCleanDefaultText(_zoomOutTool, typeof(Strings.PreviewAction), "ToolTipToolZoomOut");

			TryCleanDefaultToolTipText(_zoomOut, typeof(Strings.PreviewAction), "ToolTipZoomOut");
			TryCleanDefaultToolTipText(_zoomIn, typeof(Strings.PreviewAction), "ToolTipZoomIn");

			TryCleanDefaultToolTipText(_pageFirst, typeof(Strings.PreviewAction), "ToolTipGoToFirstPage");
			TryCleanDefaultToolTipText(_pagePrev, typeof(Strings.PreviewAction), "ToolTipGoToPrevPage");

			TryCleanDefaultText(_pageText, typeof(Strings.ToolsIntegrator), "LabelPage");

			TryCleanDefaultToolTipText(_pageNext, typeof(Strings.PreviewAction), "ToolTipGoToNextPage");
			TryCleanDefaultToolTipText(_pageLast, typeof(Strings.PreviewAction), "ToolTipGotoLastPage");

			TryCleanDefaultToolTipText(_btnHistoryPrev, typeof(Strings.PreviewAction), "ToolTipHistoryPrev");
			TryCleanDefaultToolTipText(_btnHistoryNext, typeof(Strings.PreviewAction), "ToolTipHistoryNext");

			TryCleanDefaultToolTipText(_pageSingle, typeof(Strings.PreviewAction), "ToolTipViewSinglePage");
			TryCleanDefaultToolTipText(_pageContinuous, typeof(Strings.PreviewAction), "ToolTipViewContinuous");
			TryCleanDefaultToolTipText(_pageFacing, typeof(Strings.PreviewAction), "ToolTipViewFacing");
			TryCleanDefaultToolTipText(_pageFacingContinuous, typeof(Strings.PreviewAction), "ToolTipViewFacingContinuous");

			TryCleanDefaultToolTipText(_Open, typeof(Strings.PreviewAction), "ToolTipFileOpen");
			TryCleanDefaultToolTipText(_Save, typeof(Strings.PreviewAction), "ToolTipFileSave");
			TryCleanDefaultToolTipText(_PageSetup, typeof(Strings.PreviewAction), "ToolTipPageSetup");
			TryCleanDefaultToolTipText(_Print1, typeof(Strings.PreviewAction), "ToolTipPrint");
			TryCleanDefaultToolTipText(_Reflow, typeof(Strings.PreviewAction), "ToolTipReflow");

			TryCleanDefaultToolTipText(_searchTool, typeof(Strings.PreviewAction), "ToolTipSearchNext");
			TryCleanDefaultToolTipText(_searchPrevious, typeof(Strings.PreviewAction), "ToolTipSearchPrevious");
			TryCleanDefaultToolTipText(_matchCase, typeof(Strings.PreviewAction), "ToolTipMatchCase");
			TryCleanDefaultToolTipText(_matchWholeWord, typeof(Strings.PreviewAction), "ToolTipMatchWholeWord");
			TryCleanDefaultToolTipText(_close, typeof(Strings.PreviewAction), "ToolTipCloseSearch");

			_onLoad = true;
		}
		#endregion

		#region IDisposable
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

        private void InitializeComponent()
        {
			ComponentResourceManager resources = new ComponentResourceManager(typeof(C1PrintPreviewControl));
			this._statusStrip = new StatusStrip();
			this._progressBar = new ToolStripProgressBar();
			this._statusText = new ToolStripStatusLabel();
			this._leftSplitter = new Splitter();
			this._navigationTab = new ScalingTabControl();
			this._thumbTab = new TabPage();
			this._thumbnails = new FenleVelThumbnailView();
			this._outlineTab = new TabPage();
			this._outline = new FenleVelOutlineView();
			this._rightSplitter = new Splitter();
			this._textSearchPanel = new FenleVelTextSearchPanel();
			this._textStrip = new ToolStrip();
			this._pageHandTool = new ToolStripButton();
			this._pageTextTool = new ToolStripButton();
			this._pageFind = new ToolStripButton();
			this._zoomStrip = new ToolStrip();
			this._zoomToolBtn = new ToolStripSplitButton();
			this._zoomInTool = new ToolStripMenuItem();
			this._zoomOutTool = new ToolStripMenuItem();
			this._zoomOut = new ToolStripButton();
			this._zoomFactorText = new ToolStripTextBox();
			this._zoomFactorDrop = new ToolStripDropDownButton();
			this._zoomIn = new ToolStripButton();
			this._navigationStrip = new ToolStrip();
			this._pageFirst = new ToolStripButton();
			this._pagePrev = new ToolStripButton();
			this._pageText = new ToolStripLabel();
			this._pageNo = new ToolStripTextBox();
			this._pageOfText = new ToolStripLabel();
			this._pageNext = new ToolStripButton();
			this._pageLast = new ToolStripButton();
			this._navigationSeparator1 = new ToolStripSeparator();
			this._btnHistoryPrev = new ToolStripSplitButton();
			this._btnHistoryNext = new ToolStripSplitButton();
			this._pageStrip = new ToolStrip();
			this._pageSingle = new ToolStripButton();
			this._pageContinuous = new ToolStripButton();
			this._pageFacing = new ToolStripButton();
			this._pageFacingContinuous = new ToolStripButton();
			this._fileStrip = new ToolStrip();
			this._Open = new ToolStripSplitButton();
			this._Save = new ToolStripButton();
			this._PageSetup = new ToolStripButton();
			this._Print1 = new ToolStripButton();
			this._Reflow = new ToolStripButton();
			this._searchStrip = new ToolStrip();
			this._searchText = new ToolStripLabel();
			this._searchTextbox = new ToolStripTextBox();
			this._searchTool = new ToolStripButton();
			this._searchPrevious = new ToolStripButton();
			this._searchSeparator = new ToolStripSeparator();
			this._matchCase = new ToolStripButton();
			this._matchWholeWord = new ToolStripButton();
			this._close = new ToolStripButton();
			this._statusStrip.SuspendLayout();
			this._navigationTab.SuspendLayout();
			this._thumbTab.SuspendLayout();
			((ISupportInitialize)(this._previewPane)).BeginInit();
			this._outlineTab.SuspendLayout();
			this._textStrip.SuspendLayout();
			this._zoomStrip.SuspendLayout();
			this._navigationStrip.SuspendLayout();
			this._pageStrip.SuspendLayout();
			this._fileStrip.SuspendLayout();
			this._searchStrip.SuspendLayout();
			ContentPanel.SuspendLayout();

			this.SuspendLayout();
			
			// 
			// statusStrip
			// 
			this._statusStrip.Dock = DockStyle.None;
			this._statusStrip.Items.AddRange(new ToolStripItem[] {
			this._progressBar,
			this._statusText});
			this._statusStrip.LayoutStyle = ToolStripLayoutStyle.Flow;
			this._statusStrip.Location = new Point(0, 0);
			this._statusStrip.Name = "statusStrip";
			this._statusStrip.Size = new Size(730, 22);
			this._statusStrip.TabIndex = 0;
			// 
			// progressBar
			// 
			this._progressBar.Alignment = ToolStripItemAlignment.Right;
			this._progressBar.Name = "progressBar";
			this._progressBar.Size = new Size(100, 16);
			this._progressBar.Tag = "FenleVelProgressBar";
			// 
			// statusText
			// 
			this._statusText.Alignment = ToolStripItemAlignment.Left;
			this._statusText.Name = "statusText";
			this._statusText.Size = new Size(0, 17);
			this._statusText.Tag = "FenleVelStatusLabel";
			// 
			// _leftSplitter
			// 
			this._leftSplitter.Dock = DockStyle.Left;
			this._leftSplitter.Location = new Point(173, 0);
			this._leftSplitter.Name = "leftSplitter";
			this._leftSplitter.Size = new Size(4, 490);
			this._leftSplitter.TabIndex = 0;
			this._leftSplitter.TabStop = false;
			// 
			// _navigationTab
			// 
			this._navigationTab.Multiline = true;
			this._navigationTab.Controls.Add(this._thumbTab);
			this._navigationTab.Controls.Add(this._outlineTab);
			this._navigationTab.Dock = DockStyle.Left;
			this._navigationTab.Location = new Point(0, 0);
			this._navigationTab.MinimumSize = new Size(80, 100);
			this._navigationTab.Name = "navigationPane";
			this._navigationTab.SelectedIndex = 0;
			this._navigationTab.Size = new Size(173, 490);
			this._navigationTab.TabIndex = 0;
			// 
			// _thumbTab
			// 
			this._thumbTab.Controls.Add(this._thumbnails);
			this._thumbTab.Location = new Point(4, 22);
			this._thumbTab.Name = "thumbnailPage";
			this._thumbTab.Size = new Size(165, 464);
			this._thumbTab.TabIndex = 0;
			this._thumbTab.Text = Strings.PrintPreviewControl.ThumbnailViewCaption;
			// 
			// _thumbnails
			// 
			this._thumbnails.Dock = DockStyle.Fill;
			this._thumbnails.Location = new Point(0, 0);
			this._thumbnails.Name = "thumbnails";
			this._thumbnails.OwnerDraw = true;
			this._thumbnails.PreviewPane = this._previewPane;
			this._thumbnails.Size = new Size(165, 464);
			this._thumbnails.TabIndex = 0;
			this._thumbnails.ThumbnailNavigation = true;
			this._thumbnails.ThumbnailSize = new Size(96, 96);
			this._thumbnails.UseImageAsThumbnail = false;
			// 
			// _previewPane
			// 
			this._previewPane.Dock = DockStyle.Fill;
			this._previewPane.Document = null;
			this._previewPane.IntegrateExternalTools = true;
			this._previewPane.Location = new Point(176, 0);
			this._previewPane.Name = "previewPane";
			this._previewPane.Size = new Size(343, 490);
			this._previewPane.TabIndex = 0;
			// 
			// _outlineTab
			// 
			this._outlineTab.Controls.Add(this._outline);
			this._outlineTab.Location = new Point(4, 22);
			this._outlineTab.Name = "outlinePage";
			this._outlineTab.Size = new Size(162, 527);
			this._outlineTab.TabIndex = 1;
			this._outlineTab.Text = Strings.PrintPreviewControl.OutlineViewCaption;
			// 
			// _outline
			// 
			this._outline.Dock = DockStyle.Fill;
			this._outline.LineColor = Color.Empty;
			this._outline.Location = new Point(0, 0);
			this._outline.Name = "outline";
			this._outline.PreviewPane = this._previewPane;
			this._outline.Size = new Size(162, 527);
			this._outline.TabIndex = 0;
			// 
			// _rightSplitter
			// 
			this._rightSplitter.Dock = DockStyle.Right;
			this._rightSplitter.Location = new Point(490, 0);
			this._rightSplitter.Name = "rightSplitter";
			this._rightSplitter.Size = new Size(4, 490);
			this._rightSplitter.TabIndex = 1;
			this._rightSplitter.TabStop = false;
			// 
			// _textSearchPanel
			// 
			this._textSearchPanel.Dock = DockStyle.Right;
			this._textSearchPanel.Location = new Point(493, 0);
			this._textSearchPanel.MinimumSize = new Size(200, 240);
			this._textSearchPanel.Name = "textSearchPanel";
			this._textSearchPanel.PreviewPane = this._previewPane;
			this._textSearchPanel.Size = new Size(200, 240);
			this._textSearchPanel.TabIndex = 0;
			// 
			// fileStrip
			// 
			this._fileStrip.Dock = DockStyle.None;
			this._fileStrip.Items.AddRange(new ToolStripItem[] {
			this._Open,
			this._Save,
			this._PageSetup,
			this._Print1,
			this._Reflow});
			this._fileStrip.Location = new Point(0, 0);
			this._fileStrip.Name = "fileStrip";
			this._fileStrip.TabIndex = 0;
			// 
			// btnFileOpen
			// 
			this._Open.Image = (Image)resources.GetObject("btnFileOpen.Image");
			this._Open.ImageTransparentColor = Color.Magenta;
			this._Open.Name = "btnFileOpen";
			this._Open.Size = new Size(32, 22);
			this._Open.Tag = "FenleVelActionEnum.FileOpen";
			this._Open.ToolTipText = Strings.PreviewAction.ToolTipFileOpen;
			// 
			// btnFileSave
			// 
			this._Save.Image = (Image)resources.GetObject("btnFileSave.Image");
			this._Save.ImageTransparentColor = Color.Magenta;
			this._Save.Name = "btnFileSave";
			this._Save.Size = new Size(23, 22);
			this._Save.Tag = "FenleVelActionEnum.FileSave";
			this._Save.ToolTipText = Strings.PreviewAction.ToolTipFileSave;
			// 
			// btnPageSetup
			// 
			this._PageSetup.Image = (Image)resources.GetObject("btnPageSetup.Image");
			this._PageSetup.ImageTransparentColor = Color.Magenta;
			this._PageSetup.Name = "btnPageSetup";
			this._PageSetup.Size = new Size(23, 22);
			this._PageSetup.Tag = "FenleVelActionEnum.PageSetup";
			this._PageSetup.ToolTipText = Strings.PreviewAction.ToolTipPageSetup;
			// 
			// btnPrint
			// 
			this._Print1.Image = (Image)resources.GetObject("btnPrint.Image");
			this._Print1.ImageTransparentColor = Color.Magenta;
			this._Print1.Name = "btnPrint";
			this._Print1.Size = new Size(23, 22);
			this._Print1.Tag = "FenleVelActionEnum.Print";
			this._Print1.ToolTipText = Strings.PreviewAction.ToolTipPrint;
			// 
			// btnReflow
			// 
			this._Reflow.Image = (Image)resources.GetObject("btnReflow.Image");
			this._Reflow.ImageTransparentColor = Color.Magenta;
			this._Reflow.Name = "btnReflow";
			this._Reflow.Size = new Size(23, 22);
			this._Reflow.Tag = "FenleVelActionEnum.Reflow";
			this._Reflow.ToolTipText = Strings.PreviewAction.ToolTipReflow;
			// 
			// zoomStrip
			// 
			this._zoomStrip.Dock = DockStyle.None;
			this._zoomStrip.Items.AddRange(new ToolStripItem[] {
			this._zoomToolBtn,
			this._zoomOut,
			this._zoomFactorText,
			this._zoomFactorDrop,
			this._zoomIn});
			this._zoomStrip.Location = new Point(0, 0);
			this._zoomStrip.Name = "zoomStrip";
			this._zoomStrip.TabIndex = 1;
			// 
			// btnZoomTool
			// 
			this._zoomToolBtn.DropDownItems.AddRange(new ToolStripItem[] {
			this._zoomInTool,
			this._zoomOutTool});
			this._zoomToolBtn.Image = (Image)resources.GetObject("btnZoomTool.Image");
			this._zoomToolBtn.ImageTransparentColor = Color.Magenta;
			this._zoomToolBtn.Name = "btnZoomTool";
			this._zoomToolBtn.Size = new Size(32, 22);
			this._zoomToolBtn.Tag = "FenleVelActionEnum.ZoomInTool";
			this._zoomToolBtn.ToolTipText = Strings.PreviewAction.ToolTipToolZoomIn;
			// 
			// itemZoomInTool
			// 
			this._zoomInTool.Image = (Image)resources.GetObject("itemZoomInTool.Image");
			this._zoomInTool.ImageTransparentColor = Color.Magenta;
			this._zoomInTool.Name = "itemZoomInTool";
			this._zoomInTool.Size = new Size(144, 22);
			this._zoomInTool.Tag = "FenleVelActionEnum.ZoomInTool";
			this._zoomInTool.Text = Strings.PreviewAction.ToolTipToolZoomIn;
			this._zoomInTool.ToolTipText = Strings.PreviewAction.ToolTipToolZoomIn;
			// 
			// itemZoomOutTool
			// 
			this._zoomOutTool.Image = (Image)resources.GetObject("itemZoomOutTool.Image");
			this._zoomOutTool.ImageTransparentColor = Color.Magenta;
			this._zoomOutTool.Name = "itemZoomOutTool";
			this._zoomOutTool.Size = new Size(144, 22);
			this._zoomOutTool.Tag = "FenleVelActionEnum.ZoomOutTool";
			this._zoomOutTool.Text = Strings.PreviewAction.ToolTipToolZoomOut;
			this._zoomOutTool.ToolTipText = Strings.PreviewAction.ToolTipToolZoomOut;
			// 
			// btnZoomOut
			// 
			this._zoomOut.Image = (Image)resources.GetObject("btnZoomOut.Image");
			this._zoomOut.ImageTransparentColor = Color.Magenta;
			this._zoomOut.Name = "btnZoomOut";
			this._zoomOut.Size = new Size(23, 22);
			this._zoomOut.Tag = "FenleVelActionEnum.ZoomOut";
			this._zoomOut.ToolTipText = Strings.PreviewAction.ToolTipZoomOut;
			// 
			// txtZoomFactor
			// 
			this._zoomFactorText.Name = "txtZoomFactor";
			this._zoomFactorText.Size = new Size(48, 25);
			this._zoomFactorText.Tag = "FenleVelActionEnum.ZoomFactor";
			// 
			// dropZoomFactor
			// 
			this._zoomFactorDrop.Name = "dropZoomFactor";
			this._zoomFactorDrop.Size = new Size(13, 22);
			this._zoomFactorDrop.Tag = "FenleVelActionEnum.ZoomFactor";
			// 
			// btnZoomIn
			// 
			this._zoomIn.Image = (Image)resources.GetObject("btnZoomIn.Image");
			this._zoomIn.ImageTransparentColor = Color.Magenta;
			this._zoomIn.Name = "btnZoomIn";
			this._zoomIn.Size = new Size(23, 22);
			this._zoomIn.Tag = "FenleVelActionEnum.ZoomIn";
			this._zoomIn.ToolTipText = Strings.PreviewAction.ToolTipZoomIn;
			// 
			// navigationStrip
			// 
			this._navigationStrip.Dock = DockStyle.None;
			this._navigationStrip.Items.AddRange(new ToolStripItem[] {
			this._pageFirst,
			this._pagePrev,
			this._pageText,
			this._pageNo,
			this._pageOfText,
			this._pageNext,
			this._pageLast,
			this._navigationSeparator1,
			this._btnHistoryPrev,
			this._btnHistoryNext});
			this._navigationStrip.Location = new Point(0, 0);
			this._navigationStrip.Name = "navigationStrip";
			this._navigationStrip.TabIndex = 2;
			// 
			// btnGoFirst
			// 
			this._pageFirst.Image = (Image)resources.GetObject("btnGoFirst.Image");
			this._pageFirst.ImageTransparentColor = Color.Magenta;
			this._pageFirst.Name = "btnGoFirst";
			this._pageFirst.Size = new Size(23, 22);
			this._pageFirst.Tag = "FenleVelActionEnum.GoFirst";
			this._pageFirst.ToolTipText = Strings.PreviewAction.ToolTipGoToFirstPage;
			// 
			// btnGoPrev
			// 
			this._pagePrev.Image = (Image)resources.GetObject("btnGoPrev.Image");
			this._pagePrev.ImageTransparentColor = Color.Magenta;
			this._pagePrev.Name = "btnGoPrev";
			this._pagePrev.Size = new Size(23, 22);
			this._pagePrev.Tag = "FenleVelActionEnum.GoPrev";
			this._pagePrev.ToolTipText = Strings.PreviewAction.ToolTipGoToPrevPage;
			// 
			// lblPage
			// 
			this._pageText.Name = "lblPage";
			this._pageText.Size = new Size(31, 22);
			this._pageText.Tag = "FenleVelActionEnum.GoPageLabel";
			this._pageText.Text = Strings.ToolsIntegrator.LabelPage;
			// 
			// txtPageNo
			// 
			this._pageNo.Name = "txtPageNo";
			this._pageNo.Size = new Size(34, 25);
			this._pageNo.Tag = "FenleVelActionEnum.GoPageNumber";
			// 
			// lblOfPages
			// 
			this._pageOfText.Name = "lblOfPages";
			this._pageOfText.Size = new Size(26, 22);
			this._pageOfText.Tag = "FenleVelActionEnum.GoPageCount";
			this._pageOfText.Text = String.Format(Strings.ToolsIntegrator.OfPagesFmt, 0);
			// 
			// btnGoNext
			// 
			this._pageNext.Image = (Image)resources.GetObject("btnGoNext.Image");
			this._pageNext.ImageTransparentColor = Color.Magenta;
			this._pageNext.Name = "btnGoNext";
			this._pageNext.Size = new Size(23, 22);
			this._pageNext.Tag = "FenleVelActionEnum.GoNext";
			this._pageNext.ToolTipText = Strings.PreviewAction.ToolTipGoToNextPage;
			// 
			// btnGoLast
			// 
			this._pageLast.Image = (Image)resources.GetObject("btnGoLast.Image");
			this._pageLast.ImageTransparentColor = Color.Magenta;
			this._pageLast.Name = "btnGoLast";
			this._pageLast.Size = new Size(23, 22);
			this._pageLast.Tag = "FenleVelActionEnum.GoLast";
			this._pageLast.ToolTipText = Strings.PreviewAction.ToolTipGotoLastPage;
			// 
			// sepNav2
			// 
			this._navigationSeparator1.Name = "sepNav2";
			this._navigationSeparator1.Size = new Size(6, 25);
			this._navigationSeparator1.Tag = "FenleVelActionEnum.None";
			// 
			// btnHistoryPrev
			// 
			this._btnHistoryPrev.Image = (Image)resources.GetObject("btnHistoryPrev.Image");
			this._btnHistoryPrev.ImageTransparentColor = Color.Magenta;
			this._btnHistoryPrev.Name = "btnHistoryPrev";
			this._btnHistoryPrev.Size = new Size(32, 22);
			this._btnHistoryPrev.Tag = "FenleVelActionEnum.HistoryPrev";
			this._btnHistoryPrev.ToolTipText = Strings.PreviewAction.ToolTipHistoryPrev;
			// 
			// btnHistoryNext
			// 
			this._btnHistoryNext.Image = (Image)resources.GetObject("btnHistoryNext.Image");
			this._btnHistoryNext.ImageTransparentColor = Color.Magenta;
			this._btnHistoryNext.Name = "btnHistoryNext";
			this._btnHistoryNext.Size = new Size(32, 22);
			this._btnHistoryNext.Tag = "FenleVelActionEnum.HistoryNext";
			this._btnHistoryNext.ToolTipText = Strings.PreviewAction.ToolTipHistoryNext;
			// 
			// pageStrip
			// 
			this._pageStrip.Dock = DockStyle.None;
			this._pageStrip.Items.AddRange(new ToolStripItem[] {
			this._pageSingle,
			this._pageContinuous,
			this._pageFacing,
			this._pageFacingContinuous});
			this._pageStrip.Location = new Point(0, 0);
			this._pageStrip.Name = "pageStrip";
			this._pageStrip.TabIndex = 3;
			// 
			// btnPageSingle
			// 
			this._pageSingle.Image = (Image)resources.GetObject("btnPageSingle.Image");
			this._pageSingle.ImageTransparentColor = Color.Magenta;
			this._pageSingle.Name = "btnPageSingle";
			this._pageSingle.Size = new Size(23, 22);
			this._pageSingle.Tag = "FenleVelActionEnum.PageSingle";
			this._pageSingle.ToolTipText = Strings.PreviewAction.ToolTipViewSinglePage;
			// 
			// btnPageContinuous
			// 
			this._pageContinuous.Image = (Image)resources.GetObject("btnPageContinuous.Image");
			this._pageContinuous.ImageTransparentColor = Color.Magenta;
			this._pageContinuous.Name = "btnPageContinuous";
			this._pageContinuous.Size = new Size(23, 22);
			this._pageContinuous.Tag = "FenleVelActionEnum.PageContinuous";
			this._pageContinuous.ToolTipText = Strings.PreviewAction.ToolTipViewContinuous;
			// 
			// btnPageFacing
			// 
			this._pageFacing.Image = (Image)resources.GetObject("btnPageFacing.Image");
			this._pageFacing.ImageTransparentColor = Color.Magenta;
			this._pageFacing.Name = "btnPageFacing";
			this._pageFacing.Size = new Size(23, 22);
			this._pageFacing.Tag = "FenleVelActionEnum.PageFacing";
			this._pageFacing.ToolTipText = Strings.PreviewAction.ToolTipViewFacing;
			// 
			// btnPageFacingContinuous
			// 
			this._pageFacingContinuous.Image = (Image)resources.GetObject("btnPageFacingContinuous.Image");
			this._pageFacingContinuous.ImageTransparentColor = Color.Magenta;
			this._pageFacingContinuous.Name = "btnPageFacingContinuous";
			this._pageFacingContinuous.Size = new Size(23, 22);
			this._pageFacingContinuous.Tag = "FenleVelActionEnum.PageFacingContinuous";
			this._pageFacingContinuous.ToolTipText = Strings.PreviewAction.ToolTipViewFacingContinuous;
			// 
			// textStrip
			// 
			this._textStrip.Dock = DockStyle.None;
			this._textStrip.Items.AddRange(new ToolStripItem[] {
			this._pageHandTool,
			this._pageTextTool,
			this._pageFind});
			this._textStrip.Location = new Point(0, 0);
			this._textStrip.Name = "textStrip";
			this._textStrip.TabIndex = 4;
			// 
			// btnHandTool
			// 
			this._pageHandTool.Image = (Image)resources.GetObject("btnHandTool.Image");
			this._pageHandTool.ImageTransparentColor = Color.Magenta;
			this._pageHandTool.Name = "btnHandTool";
			this._pageHandTool.Size = new Size(23, 22);
			this._pageHandTool.Tag = "FenleVelActionEnum.HandTool";
			this._pageHandTool.ToolTipText = Strings.PreviewAction.ToolTipToolHand;
			// 
			// btnSelectTextTool
			// 
			this._pageTextTool.Image = (Image)resources.GetObject("btnSelectTextTool.Image");
			this._pageTextTool.ImageTransparentColor = Color.Magenta;
			this._pageTextTool.Name = "btnSelectTextTool";
			this._pageTextTool.Size = new Size(23, 22);
			this._pageTextTool.Tag = "FenleVelActionEnum.SelectTextTool";
			this._pageTextTool.ToolTipText = Strings.PreviewAction.ToolTipToolTextSelect;
			// 
			// btnFind
			// 
			this._pageFind.Image = (Image)resources.GetObject("btnFind.Image");
			this._pageFind.ImageTransparentColor = Color.Magenta;
			this._pageFind.Name = "btnFind";
			this._pageFind.Size = new Size(23, 22);
			this._pageFind.Tag = "FenleVelActionEnum.Find";
			this._pageFind.ToolTipText = Strings.PreviewAction.ToolTipFind;
			// 
			// searchStrip
			// 
			this._searchStrip.Dock = DockStyle.None;
			this._searchStrip.Items.AddRange(new ToolStripItem[] {
			this._searchText,
			this._searchTextbox,
			this._searchTool,
			this._searchPrevious,
			this._searchSeparator,
			this._matchCase,
			this._matchWholeWord,
			this._close});
			this._searchStrip.Location = new Point(0, 0);
			this._searchStrip.Name = "searchStrip";
			this._searchStrip.Size = new Size(444, 25);
			this._searchStrip.Tag = "FenleVelSearchToolStrip";
			this._searchStrip.TabIndex = 6;
			this._searchStrip.Visible = false;

			// 
			// lblSearch
			// 
			this._searchText.Name = "lblSearch";
			this._searchText.Size = new Size(33, 22);
			this._searchText.Tag = "FenleVelActionEnum.SearchLabel";
			this._searchText.Text = Strings.ToolsIntegrator.LabelFind;
			// 
			// txtSearchText
			// 
			this._searchTextbox.Name = "txtSearchText";
			this._searchTextbox.Size = new Size(200, 25);
			this._searchTextbox.Tag = "FenleVelActionEnum.SearchText";
			// 
			// btnSearchNext
			// 
			this._searchTool.Image = (Image)resources.GetObject("btnSearchNext.Image");
			this._searchTool.Name = "btnSearchNext";
			this._searchTool.Size = new Size(23, 22);
			this._searchTool.Tag = "FenleVelActionEnum.SearchNext";
			this._searchTool.ToolTipText = Strings.PreviewAction.ToolTipSearchNext;
			// 
			// btnSearchPrevious
			// 
			this._searchPrevious.Image = (Image)resources.GetObject("btnSearchPrevious.Image");
			this._searchPrevious.Name = "btnSearchPrevious";
			this._searchPrevious.Size = new Size(23, 22);
			this._searchPrevious.Tag = "FenleVelActionEnum.SearchPrevious";
			this._searchPrevious.ToolTipText = Strings.PreviewAction.ToolTipSearchPrevious;
			// 
			// sepSearch1
			// 
			this._searchSeparator.Name = "sepSearch1";
			this._searchSeparator.Size = new Size(6, 25);
			// 
			// btnMatchCase
			// 
			this._matchCase.Name = "btnMatchCase";
			this._matchCase.Size = new Size(73, 22);
			this._matchCase.Tag = "FenleVelActionEnum.MatchCase";
			this._matchCase.Text = Strings.ToolsIntegrator.LabelMatchCase;
			this._matchCase.ToolTipText = Strings.PreviewAction.ToolTipMatchCase;
			// 
			// btnMatchWholeWord
			// 
			this._matchWholeWord.Name = "btnMatchWholeWord";
			this._matchWholeWord.Size = new Size(77, 22);
			this._matchWholeWord.Tag = "FenleVelActionEnum.MatchWholeWord";
			this._matchWholeWord.Text = Strings.ToolsIntegrator.LabelMatchWholeWord;
			this._matchWholeWord.ToolTipText = Strings.PreviewAction.ToolTipMatchWholeWord;
			// 
			// btnCloseSearch
			// 
			this._close.Image = (Image)resources.GetObject("btnCloseSearch.Image");
			this._close.Name = "btnCloseSearch";
			this._close.Size = new Size(23, 22);
			this._close.Tag = "FenleVelActionEnum.CloseSearch";
			this._close.ToolTipText = Strings.PreviewAction.ToolTipCloseSearch;
			// 
			// C1PrintPreviewControl
			// 
			this.BackColor = SystemColors.Control;

			// 
			// ContentPanel
			// 
			this.ContentPanel.Controls.Add(this._previewPane);
			this.ContentPanel.Controls.Add(this._leftSplitter);
			this.ContentPanel.Controls.Add(this._navigationTab);
			this.ContentPanel.Controls.Add(this._rightSplitter);
			this.ContentPanel.Controls.Add(this._textSearchPanel);
			this.ContentPanel.Size = new Size(730, 490);
			
			// 
			// BottomToolStripPanel
			// 
			this.BottomToolStripPanel.RightToLeft = RightToLeft.No;
			this.BottomToolStripPanel.Controls.Add(this._statusStrip);
			this.BottomToolStripPanel.Controls.Add(this._searchStrip);

			// 
			// TopToolStripPanel
			// 
			this.TopToolStripPanel.RightToLeft = RightToLeft.No;
			this.TopToolStripPanel.Controls.Add(this._textStrip);
			this.TopToolStripPanel.Controls.Add(this._pageStrip);
			this.TopToolStripPanel.Controls.Add(this._navigationStrip);
			this.TopToolStripPanel.Controls.Add(this._zoomStrip);
			this.TopToolStripPanel.Controls.Add(this._fileStrip);

			((ISupportInitialize)(this._previewPane)).EndInit();
			this._textStrip.ResumeLayout(false);
			this._textStrip.PerformLayout();
			this._pageStrip.ResumeLayout(false);
			this._pageStrip.PerformLayout();
			this._navigationStrip.ResumeLayout(false);
			this._navigationStrip.PerformLayout();
			this._zoomStrip.ResumeLayout(false);
			this._zoomStrip.PerformLayout();
			this._fileStrip.ResumeLayout(false);
			this._fileStrip.PerformLayout();
			this._searchStrip.ResumeLayout(false);
			this._searchStrip.PerformLayout();
			this._statusStrip.ResumeLayout(false);
			this._statusStrip.PerformLayout();
			this._navigationTab.ResumeLayout(false);
			this._thumbTab.ResumeLayout(false);
			this._outlineTab.ResumeLayout(false);
			ContentPanel.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
			
        }

		#region IC1ThemeControl Members

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ThemeChanged(object theme)
		{
			if (theme == null)
				return;

			ThemeReader tm = new ThemeReader(theme);

			foreach (Control c  in this.Controls)
			{
				if (c is IC1ThemeControl)
					continue;

				tm.ApplyThemeToControlTree(c);
			}

			Color c1 = tm.GetColor("FenleVel\\FenleVelPane\\BackColor", SystemColors.Control);
			if (c1.A == 255)
			{
				this.BackColor = c1;
				this.ContentPanel.BackColor = c1;
				this.TopToolStripPanel.BackColor = c1;
				this.BottomToolStripPanel.BackColor = c1;
				this.LeftToolStripPanel.BackColor = c1;
				this.RightToolStripPanel.BackColor = c1;
			}
			Font = tm.GetFont("FenleVel\\C1PrintPreviewControl\\Font", DefaultFont);
			ImageSet = tm.GetEnum<ImageSetEnum>("FenleVel\\C1PrintPreviewControl\\ToolBar\\ImageSet", ImageSetEnum.Flat);
			
			PreviewPane.ThemeChanged(theme);
			PreviewOutlineView.ThemeChanged(theme);
			PreviewThumbnailView.ThemeChanged(theme);
			PreviewTextSearchPanel.ThemeChanged(theme);
		}

		#endregion

		#region ToolBars
		/// <summary>
		/// Gets a <see cref="PreviewToolBars"/>,
		/// an object which can be used to modify the toolbars and toolstrip items on preview control.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public PreviewToolBars ToolBars
		{
			get
			{
				return _toolBars;
			}
		}
		#endregion

		#region object model serialization

		protected bool ShouldSerializeToolBars()
		{
			return _toolBars != null && _toolBars.ShouldSerialize();
		}

		protected void ResetToolBars()
		{
			if (_toolBars == null)
				return;

			_toolBars.Reset();
		}

		#region States
		internal class ToolStripItemState : ObjectState
		{
			private PreviewToolBar.ToolStripItemInfo _itemInfo;
			public ToolStripItemState(object obj, PreviewToolBar.ToolStripItemInfo itemInfo) : base(obj)
			{ 
				_itemInfo = itemInfo;
			}

			protected internal override bool StoreProperty(string propName)
			{
				return (propName != "Enabled" && propName != "CheckState" &&
						propName != "Size" && propName != "Margin" &&
						propName != "Tag" && propName != "Visible");
			}

			public override bool IsEqual()
			{
				if ((_itemInfo.ToolBar.PreviewControl.AvailablePreviewActions & _itemInfo.PreviewAction) == 0)
					return false;

				return base.IsEqual();
			}
		}

		internal class ToolStripMenuItemState : ToolStripItemState
		{
			public ToolStripMenuItemState(object obj, PreviewToolBar.ToolStripItemInfo itemInfo) : base(obj, itemInfo)
			{}

			protected internal override bool StoreProperty(string propName)
			{
				return base.StoreProperty(propName) && propName != "DropDownItems";
			}
		}

		internal class ToolStripButtonState : ToolStripItemState
		{
			public ToolStripButtonState(object obj, PreviewToolBar.ToolStripItemInfo itemInfo) : base(obj, itemInfo)
			{}

			protected internal override bool StoreProperty(string propName)
			{
				return base.StoreProperty(propName) && propName != "CheckState" && propName != "Checked";
			}
		}

		internal class ToolStripSplitButtonState : ToolStripItemState
		{
			public ToolStripSplitButtonState(object obj, PreviewToolBar.ToolStripItemInfo itemInfo) : base(obj, itemInfo)
			{}

			protected internal override bool StoreProperty(string propName)
			{
				return base.StoreProperty(propName) && propName != "DropDownItems";
			}
		}

		internal class ToolStripDropDownButtonState : ToolStripItemState
		{
			public ToolStripDropDownButtonState(object obj, PreviewToolBar.ToolStripItemInfo itemInfo) : base(obj, itemInfo)
			{}

			protected internal override bool StoreProperty(string propName)
			{
				return base.StoreProperty(propName) && propName != "DropDownItems";
			}
		}

		internal class ToolStripLabelState : ToolStripItemState
		{
			public ToolStripLabelState(object obj, PreviewToolBar.ToolStripItemInfo itemInfo) : base(obj, itemInfo)
			{}
		}

		internal class ToolStripTextBoxState : ToolStripItemState
		{
			public ToolStripTextBoxState(object obj, PreviewToolBar.ToolStripItemInfo itemInfo) : base(obj, itemInfo)
			{}

			protected internal override bool StoreProperty(string propName)
			{
				return base.StoreProperty(propName) && propName != "Text" && propName != "Lines";
			}
		}

		internal class ToolStripState : ObjectState
		{
			public ToolStripState(object obj) : base(obj)
			{}

			protected internal override bool StoreProperty(string propName)
			{
				return (propName == "Items");
			}
		}

		internal class ObjectState
		{
			private object _obj;
			private ArrayList _propValues;

			public ObjectState(object obj)
			{
				_obj = obj;
				_propValues = new ArrayList();

				Init();
			}

			protected internal virtual bool StoreProperty(string propName)
			{
				return true;
			}

			protected virtual void Init()
			{
				PropertyInfo[] propInfos = _obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
				foreach (PropertyInfo propInfo in propInfos)
				{
					if (StoreProperty(propInfo.Name) == false)
						continue;

					PropValueBase value = PropValueBase.Create(propInfo, this);
					if (value != null)
						_propValues.Add(value);
				}
			}

			protected bool IsPropValuesEqual()
			{
				foreach (PropValueBase value in _propValues)
				{
					if (value.IsEqual() == false)
						return false;
				}

				return true;
			}

			protected void ResetPropValues(IDesignerHost designerHost)
			{
				foreach (PropValueBase value in _propValues)
				{
					value.Reset(designerHost);
				}
			}

			public virtual bool IsEqual()
			{
				return IsPropValuesEqual();
			}

			public void Reset(IDesignerHost designerHost)
			{
				ResetPropValues(designerHost);
			}

			public bool IsPropertyEqual(string propName)
			{
				foreach (PropValueBase value in _propValues)
				{
					if (value.Info.Name == propName)
						return value.IsEqual();
				}

				return false;
			}

			public void ResetProperty(IDesignerHost designerHost, string propName)
			{
				foreach (PropValueBase value in _propValues)
				{
					if (value.Info.Name == propName)
					{
						value.Reset(designerHost);
						return;
					}
				}
			}

			public static ObjectState Create(object obj, PreviewToolBar.ToolStripItemInfo itemInfo)
			{
				if (obj is ToolStrip)
					return new ToolStripState(obj);

				if (obj is ToolStripMenuItem)
					return new ToolStripMenuItemState(obj, itemInfo);

				if (obj is ToolStripLabel)
					return new ToolStripLabelState(obj, itemInfo);

				if (obj is ToolStripTextBox)
					return new ToolStripTextBoxState(obj, itemInfo);

				if (obj is ToolStripDropDownButton)
					return new ToolStripDropDownButtonState(obj, itemInfo);
				
				if (obj is ToolStripSplitButton)
					return new ToolStripSplitButtonState(obj, itemInfo);

				if (obj is ToolStripButton)
					return new ToolStripButtonState(obj, itemInfo);

				if (obj is ToolStripItem)
					return new ToolStripItemState(obj, itemInfo);

				return new ObjectState(obj);
			}

			public object Obj
			{
				get
				{
					return _obj;
				}
			}

			public ArrayList PropValues
			{
				get
				{
					return _propValues;
				}
			}

			internal abstract class PropValueBase
			{
				public PropertyInfo Info;
				public object Value;
				public ObjectState Owner;
				
				public PropValueBase(ObjectState owner, PropertyInfo info, object value)
				{
					Owner = owner;
					Info = info;
					Value = value;

					Init();
				}

				protected virtual void Init()
				{}

				public static PropValueBase Create(PropertyInfo propertyInfo, ObjectState owner)
				{
					if (propertyInfo.CanRead == false)
						return null;

					ParameterInfo[] paramInfos = propertyInfo.GetIndexParameters();
					if (paramInfos != null && paramInfos.Length > 0)
						return null;

					bool browsable = true;
					DesignerSerializationVisibility dsv = DesignerSerializationVisibility.Visible;
					object[] attributes = propertyInfo.GetCustomAttributes(true);
					foreach (Attribute attribute in attributes)
					{
						DesignerSerializationVisibilityAttribute dsva = attribute as DesignerSerializationVisibilityAttribute;
						if (dsva != null)
							dsv = dsva.Visibility;

						BrowsableAttribute browsableAttribute = attribute as BrowsableAttribute;
						if (browsableAttribute != null)
							browsable = browsableAttribute.Browsable;
					}

					if (browsable == false)
						return null;

					if (propertyInfo.CanWrite == false && dsv != DesignerSerializationVisibility.Content)
						return null;

					object value = propertyInfo.GetValue(owner.Obj, null);
					if (propertyInfo.CanRead && propertyInfo.CanWrite)
					{
						if (value is Image)
						{
							return new ImagePropValue(owner, propertyInfo, value);
						}
						else
						{
							return new SimplePropValue(owner, propertyInfo, value);
						}
					}							
					else if (value is IEnumerable)
						return new EnumerablePropValue(owner, propertyInfo, value);

					if (dsv == DesignerSerializationVisibility.Content)
						return new ContentPropValue(owner, propertyInfo, value);

					return null;
				}

				public static bool IsObjectsEqual(object o1, object o2)
				{
					if (o1 != null && o2 == null)
						return false;

					if (o1 == null && o2 != null)
						return false; 

					if (o1 == null)
						return true;

					return o1.Equals(o2);
				}

				public abstract bool IsEqual();
				public abstract void Reset(IDesignerHost designerHost);

				public object OwnerObj
				{
					get
					{
						return Owner.Obj;
					}
				}

			}

			private class SimplePropValue : PropValueBase
			{
				public SimplePropValue(ObjectState owner, PropertyInfo info, object value) : base(owner, info, value)
				{}

				public override bool IsEqual()
				{
					object value = Info.GetValue(OwnerObj, null);
					return IsObjectsEqual(value, Value);
				}

				public override void Reset(IDesignerHost designerHost)
				{
					Info.SetValue(OwnerObj, Value, null);
				}
			}

			private class ContentPropValue : PropValueBase
			{
				public ObjectState Properties;

				public ContentPropValue(ObjectState owner, PropertyInfo info, object value) : base(owner, info, value)
				{}

				protected override void Init()
				{
					Properties = new ObjectState(Value);
				}

				public override bool IsEqual()
				{
					return Properties.IsEqual();
				}

				public override void Reset(IDesignerHost designerHost)
				{
					Properties.Reset(designerHost);
				}
			}

			private class EnumerablePropValue : PropValueBase
			{
				public ArrayList Items;

				public EnumerablePropValue(ObjectState owner, PropertyInfo info, object value) : base(owner, info, value)
				{}

				protected override void Init()
				{
					Items = new ArrayList();
					
					IEnumerable enumerable = Value as IEnumerable;
					foreach (object obj in enumerable)
						Items.Add(obj);
				}

				public override bool IsEqual()
				{
					int count = 0;

					IEnumerable enumerable = Value as IEnumerable;
					foreach (object obj in enumerable)
						count++;

					if (count != Items.Count)
						return false;

					count = 0;

					IEnumerable enumerable2 = Value as IEnumerable;
					foreach (object obj in enumerable2)
					{
						if (obj != Items[count])
							return false;

						count++;
					}
					
					return true;
				}

				public override void Reset(IDesignerHost designerHost)
				{
					IList list = Value as IList;
					if (list == null)
						return;

					ArrayList delta = new ArrayList();

					foreach (object obj in list)
					{
						if (Items.Contains(obj) == false)
							delta.Add(obj);
					}

					foreach (object obj in delta)
					{
						list.Remove(obj);

						IComponent component = obj as IComponent;
						if (designerHost != null && component != null)
							designerHost.DestroyComponent(component);
					}

					list.Clear();

					for (int i = 0; i < Items.Count; i++)
						list.Add(Items[i]);
				}
			}

			private class ImagePropValue : PropValueBase
			{
				public ImagePropValue(ObjectState owner, PropertyInfo info, object value) : base(owner, info, value)
				{ }

				public override bool IsEqual()
				{
					object value = Info.GetValue(OwnerObj, null);

					if (value == null && Value == null)
						return true;

					if (value == null && Value != null)
						return false;
					if (value != null && Value == null)
						return false;

					ToolStripItem toolItem = OwnerObj as ToolStripItem;
					if (toolItem == null)
						return GraphicsUtils.IsImagesContentEqual((Image)value, (Image)Value, true);

					return GraphicsUtils.IsImageEqualToolStripItemImage((Image)Value, toolItem);				
				}

				public override void Reset(IDesignerHost designerHost)
				{
					Info.SetValue(OwnerObj, Value, null);
				}
			}
		}
		#endregion

		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class PreviewToolBars
		{
			private C1PrintPreviewControl _owner;

			private FileToolBar _file;
			private PageToolBar _page;
			private NavigationToolBar _navigation;
			private ZoomToolBar _zoom;
			private TextToolBar _text;
			private SearchToolBar _search;

			internal PreviewToolBars(C1PrintPreviewControl owner)
			{
				_owner = owner;

				_file = new FileToolBar(this, _owner._fileStrip);
				_page = new PageToolBar(this, _owner._pageStrip);
				_navigation = new NavigationToolBar(this, _owner._navigationStrip);
				_zoom = new ZoomToolBar(this, _owner._zoomStrip);
				_text = new TextToolBar(this, _owner._textStrip);
				_search = new SearchToolBar(this, _owner._searchStrip);
			}

			internal bool ShouldSerialize()
			{
				return ShouldSerializeFile() || ShouldSerializePage() || ShouldSerializeNavigation() ||
					ShouldSerializeZoom() || ShouldSerializeText() || ShouldSerializeSearch();
			}

			internal void Reset()
			{
				ResetFile();
				ResetPage();
				ResetNavigation();
				ResetZoom();
				ResetText();
				ResetSearch();
			}

			protected bool ShouldSerializeFile()
			{
				return _file.ShouldSerialize();
			}

			protected void ResetFile()
			{
				_file.Reset();
			}

			protected bool ShouldSerializePage()
			{
				return _page.ShouldSerialize();
			}

			protected void ResetPage()
			{
				_page.Reset();
			}

			protected bool ShouldSerializeNavigation()
			{
				return _navigation.ShouldSerialize();
			}

			protected void ResetNavigation()
			{
				_navigation.Reset();
			}

			protected bool ShouldSerializeZoom()
			{
				return _zoom.ShouldSerialize();
			}

			protected void ResetZoom()
			{
				_zoom.Reset();
			}

			protected bool ShouldSerializeText()
			{
				return _text.ShouldSerialize();
			}

			protected void ResetText()
			{
				_text.Reset();
			}

			protected bool ShouldSerializeSearch()
			{
				return _search.ShouldSerialize();
			}

			protected void ResetSearch()
			{
				_search.Reset();
			}
			
			internal IDesignerHost DesignerHost
			{
				get
				{
					if (_owner != null)
						return _owner.DesignerHost;

					return null;
				}
			}

			[Browsable(false)]
			public C1PrintPreviewControl Owner
			{
				get
				{
					return _owner;
				}
			}

			[Browsable(true)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public FileToolBar File
			{
				get
				{
					return _file;
				}
			}

			[Browsable(true)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public PageToolBar Page
			{
				get
				{
					return _page;
				}
			}

			[Browsable(true)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public NavigationToolBar Navigation
			{
				get
				{
					return _navigation;
				}
			}

			[Browsable(true)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ZoomToolBar Zoom
			{
				get
				{
					return _zoom;
				}
			}

			[Browsable(true)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public TextToolBar Text
			{
				get
				{
					return _text;
				}
			}

			[Browsable(true)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public SearchToolBar Search
			{
				get
				{
					return _search;
				}
			}
		}

		[TypeConverter(typeof(PreviewToolBar.TypeConverter))]
		public abstract class PreviewToolBar
		{
			private PreviewToolBars _owner;
			private ToolStrip _toolStrip;
			private ObjectState _toolStripState;
			private ToolStripItemInfoCollection _toolStripItems;

			
			internal PreviewToolBar(PreviewToolBars owner, ToolStrip toolStrip)
			{
				_owner = owner;

				_toolStrip = toolStrip;
				_toolStripState = ObjectState.Create(_toolStrip, null);

				_toolStripItems = new ToolStripItemInfoCollection();
				foreach (ToolStripItem toolStripItem in _toolStrip.Items)
				{
					if (toolStripItem is ToolStripSeparator)
						continue;

					_toolStripItems.Add(new ToolStripItemInfo(this, toolStripItem, GetToolStripItemPropertyName(toolStripItem)));

					ToolStripSplitButton splitButton = toolStripItem as ToolStripSplitButton;
					if (splitButton != null)
					{
						foreach (ToolStripItem dropDownItem in splitButton.DropDownItems)
						{
							_toolStripItems.Add(new ToolStripItemInfo(this, dropDownItem, GetToolStripItemPropertyName(dropDownItem)));
						}
					}
				}

				foreach (ToolStripItemInfo info in _toolStripItems)
				{
					foreach (ObjectState.PropValueBase valInfo in info.State.PropValues)
					{
						if (valInfo.Info.Name == "Visible")
							valInfo.Value = (PreviewControl.AvailablePreviewActions & info.PreviewAction) != 0;
					}
				}
			}

			protected internal bool ShouldSerialize()
			{
				if (ShouldSerializeToolStrip()) return true;

				foreach (ToolStripItemInfo info in _toolStripItems)
				{
					if (info.State.IsEqual() == false)
						return true;
				}

				return false;
			}

			protected internal void Reset()
			{
				ResetToolStrip();

				foreach (ToolStripItemInfo info in _toolStripItems)
				{
					info.State.Reset(DesignerHost);
				}
			}

			protected virtual bool ShouldSerializeToolStrip()
			{
				return (!_toolStripState.IsEqual());
			}

			protected virtual void ResetToolStrip()
			{
				_toolStripState.Reset(DesignerHost);
			}

			protected virtual string GetToolStripItemPropertyName(ToolStripItem toolStripItem)
			{
				PropertyInfo[] propInfos = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
				foreach (PropertyInfo propInfo in propInfos)
				{
					if (propInfo.CanRead == false)
						continue;

					ParameterInfo[] paramInfos = propInfo.GetIndexParameters();
					if (paramInfos != null && paramInfos.Length > 0)
						continue;

					if (propInfo.GetValue(this, null) == (object)toolStripItem)
						return propInfo.Name;
				}

				throw new WinPreviewException(Strings.PrintPreviewControl.UnknownToolStripItem);
			}
			
			internal IDesignerHost DesignerHost
			{
				get
				{
					if (Owner != null)
						return Owner.DesignerHost;

					return null;
				}
			}

			internal ToolStripItemInfoCollection ToolStripItems
			{
				get
				{
					return _toolStripItems;
				}
			}

			[Browsable(false)]
			public PreviewToolBars Owner
			{
				get
				{
					return _owner;
				}
			}

			[Browsable(false)]
			public C1PrintPreviewControl PreviewControl
			{
				get
				{
					return _owner.Owner;
				}
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStrip ToolStrip 
			{
				get
				{
					return _toolStrip;
				}
			}
		
			[Browsable(true)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
			public bool Visible
			{
				get
				{
					return (Owner.Owner.AvailablePreviewActions & PreviewAction) != 0;
				}
				set
				{
					if (value)
					{
						Owner.Owner.AvailablePreviewActions |= PreviewAction;
					}
					else
					{
						Owner.Owner.AvailablePreviewActions &= ~PreviewAction;
					}
				}
			}
			
			public abstract FenleVelActionFlags PreviewAction
			{
				get;
			}

			internal class ToolStripItemInfo
			{
				public PreviewToolBar ToolBar;
				public ToolStripItem Item;
				public string PropertyName;
				public ObjectState State;

				public ToolStripItemInfo(PreviewToolBar toolBar, ToolStripItem item, string propertyName)
				{
					ToolBar = toolBar;
					Item = item;
					PropertyName = propertyName;
					State = ObjectState.Create(item, this);
				}

				public FenleVelActionFlags PreviewAction
				{
					get
					{
						return FenleVelAction.ActionFlags(FenleVelAction.ActionFromTag(Item.Tag as string));
					}
				}

				public FenleVelActionEnum Action
				{
					get
					{
						return FenleVelAction.ActionFromTag(Item.Tag as string);
					}
				}
			}

			internal class ToolStripItemInfoCollection : CollectionBase
			{
				public int Add(ToolStripItemInfo tsii)
				{
					return InnerList.Add(tsii);
				}

				public ToolStripItemInfo this[int index]
				{
					get
					{
						return (ToolStripItemInfo)InnerList[index];
					}
				}

				public ToolStripItemInfo this[ToolStripItem tsi]
				{
					get
					{
						foreach (ToolStripItemInfo info in this)
						{
							if (info.Item == tsi)
								return info;
						}

						return null;
					}
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			public class TypeConverter : System.ComponentModel.TypeConverter
			{
				#region ToolBarVisibleProperty
				private class ToolBarVisibleProperty : PropertyDescriptor
				{
					private PreviewToolBar _owner;

					public ToolBarVisibleProperty(PreviewToolBar owner) : base("Visible", 
						new Attribute[] { new BrowsableAttribute(true) })
					{
						_owner = owner;
					}

					public override bool CanResetValue(object component)
					{
						return ShouldSerializeValue(component);
					}


					public override object GetValue(object component)
					{
						return _owner.Visible;
					}

					public override void ResetValue(object component)
					{
						_owner.Visible = true;
					}

					public override void SetValue(object component, object value)
					{
						_owner.Visible = (bool)value;
					}

					public override bool ShouldSerializeValue(object component)
					{
						return !_owner.Visible;
					}

					#region Accessors
					public override string Description
					{
						get
						{
							return Strings.PrintPreviewControl.DescriptionToolbarVisible;
						}
					}

					public override Type ComponentType
					{
						get
						{
							return _owner.GetType();
						}
					}

					public override bool DesignTimeOnly
					{
						get
						{
							return true;
						}
					}

					public override bool IsReadOnly
					{
						get
						{
							return false;
						}
					}

					public override Type PropertyType
					{
						get
						{
							return typeof(bool);
						}
					}
					#endregion
				}
				#endregion

				#region ToolStripPropTypeConverter
				[EditorBrowsable(EditorBrowsableState.Never)]
				public class ToolStripPropTypeConverter : System.ComponentModel.TypeConverter
				{
					public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
					{
						PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(value, attributes);
						ObjectState objectState = ((PreviewToolBar)context.Instance)._toolStripState;

						ArrayList list = new ArrayList();
						foreach (PropertyDescriptor property in properties)
						{
							if (objectState == null || objectState.StoreProperty(property.Name))
								list.Add(property);
						}

						return new PropertyDescriptorCollection((PropertyDescriptor[])list.ToArray(typeof(PropertyDescriptor)));
					}

					public override bool GetPropertiesSupported(ITypeDescriptorContext context)
					{
						return true;
					}

					public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
					{
						if (destinationType == typeof(string))
							return value.GetType().Name;

						return base.ConvertTo(context, culture, value, destinationType);
					}
				}
				#endregion

				#region ToolStripProperty
				private class ToolStripProperty : PropertyDescriptor
				{
					private PreviewToolBar _owner;

					public ToolStripProperty(PreviewToolBar owner) : base("ToolStrip",
						new Attribute[] { new BrowsableAttribute(true), new TypeConverterAttribute(typeof(ToolStripPropTypeConverter)) })
					{
						_owner = owner;
					}

					public override bool CanResetValue(object component)
					{
						return _owner._toolStripState.IsEqual() == false;
					}


					public override object GetValue(object component)
					{
						return _owner._toolStrip;
					}

					public override void ResetValue(object component)
					{
						_owner._toolStripState.Reset(_owner.DesignerHost);
					}

					public override void SetValue(object component, object value)
					{
					}

					public override bool ShouldSerializeValue(object component)
					{
						return _owner._toolStripState.IsEqual() == false;
					}

					#region Accessors
					public override Type ComponentType
					{
						get
						{
							return _owner.GetType();
						}
					}

					public override bool DesignTimeOnly
					{
						get
						{
							return true;
						}
					}

					public override bool IsReadOnly
					{
						get
						{
							return true;
						}
					}

					public override Type PropertyType
					{
						get
						{
							return ((object)_owner._toolStrip).GetType();
						}
					}
					#endregion
				}
				#endregion

				#region ToolStripItemPropTypeConverter
				[EditorBrowsable(EditorBrowsableState.Never)]
				public class ToolStripItemPropTypeConverter : System.ComponentModel.TypeConverter
				{
					#region ToolStripItemVisibleProperty
					private class ToolStripItemVisibleProperty : PropertyDescriptor
					{
						private ToolStripItemInfo _toolStripItemInfo;

						public ToolStripItemVisibleProperty(ToolStripItemInfo toolStripItemInfo)
							: base("Visible", new Attribute[] { new BrowsableAttribute(true) })
						{
							_toolStripItemInfo = toolStripItemInfo;
						}

						public override bool CanResetValue(object component)
						{
							return ShouldSerializeValue(component);
						}

						public override object GetValue(object component)
						{
							return (_toolStripItemInfo.ToolBar.PreviewControl.AvailablePreviewActions & _toolStripItemInfo.PreviewAction) != 0;
						}

						public override void ResetValue(object component)
						{
							_toolStripItemInfo.ToolBar.PreviewControl.AvailablePreviewActions |= _toolStripItemInfo.PreviewAction;
						}

						public override void SetValue(object component, object value)
						{
							if ((bool)value)
							{
								_toolStripItemInfo.ToolBar.PreviewControl.AvailablePreviewActions |= _toolStripItemInfo.PreviewAction;
							}
							else
							{
								_toolStripItemInfo.ToolBar.PreviewControl.AvailablePreviewActions &= ~_toolStripItemInfo.PreviewAction;
							}
						}


						public override bool ShouldSerializeValue(object component)
						{
							return (_toolStripItemInfo.ToolBar.PreviewControl.AvailablePreviewActions & _toolStripItemInfo.PreviewAction) == 0;
						}

						#region Accessors
						public override string Description
						{
							get
							{
								return Strings.PrintPreviewControl.DescriptionItemVisible;
							}
						}

						public override Type ComponentType
						{
							get
							{
								return _toolStripItemInfo.State.Obj.GetType();
							}
						}

						public override bool DesignTimeOnly
						{
							get
							{
								return true;
							}
						}

						public override bool IsReadOnly
						{
							get
							{
								return false;
							}
						}

						public override Type PropertyType
						{
							get
							{
								return typeof(bool);
							}
						}
						#endregion
					}
					#endregion

					public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
					{
						PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(value, attributes);
						ToolStripItemInfo toolStripItemInfo = ((PreviewToolBar)context.Instance)._toolStripItems[(ToolStripItem)value];

						ArrayList list = new ArrayList();
						foreach (PropertyDescriptor property in properties)
						{
							if (property.Name == "Visible")
								list.Add(new ToolStripItemVisibleProperty(toolStripItemInfo));
							else
							{
								if (toolStripItemInfo.State.StoreProperty(property.Name))
									list.Add(property);
							}
						}

						return new PropertyDescriptorCollection((PropertyDescriptor[])list.ToArray(typeof(PropertyDescriptor)));
					}

					public override bool GetPropertiesSupported(ITypeDescriptorContext context)
					{
						return true;
					}

					public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
					{
						if (destinationType == typeof(string))
							return value.GetType().Name;

						return base.ConvertTo(context, culture, value, destinationType);
					}
				}
				#endregion

				#region ToolStripItemProperty
				private class ToolStripItemProperty : PropertyDescriptor
				{
					private PreviewToolBar _owner;
					private ToolStripItemInfo _toolStripItemInfo;

					public ToolStripItemProperty(PreviewToolBar owner, ToolStripItemInfo toolStripItemInfo) : 
						base(toolStripItemInfo.PropertyName, new Attribute[] { new BrowsableAttribute(true), new TypeConverterAttribute(typeof(ToolStripItemPropTypeConverter)) })
					{
						_owner = owner;
						_toolStripItemInfo = toolStripItemInfo;
					}

					public override bool CanResetValue(object component)
					{
						return _toolStripItemInfo.State.IsEqual() == false;
					}

					public override object GetValue(object component)
					{
						return _toolStripItemInfo.Item;
					}

					public override void ResetValue(object component)
					{
						_toolStripItemInfo.State.Reset(_owner.DesignerHost);
					}

					public override void SetValue(object component, object value)
					{}

					public override bool ShouldSerializeValue(object component)
					{
						return _toolStripItemInfo.State.IsEqual() == false;
					}

					#region Accessors
					public override Type ComponentType
					{
						get
						{
							return _owner.GetType();
						}
					}

					public override bool DesignTimeOnly
					{
						get
						{
							return true;
						}
					}

					public override bool IsReadOnly
					{
						get
						{
							return true;
						}
					}

					public override Type PropertyType
					{
						get
						{
							return _toolStripItemInfo.Item.GetType();
						}
					}
					#endregion
				}
				#endregion

				public override bool GetPropertiesSupported(ITypeDescriptorContext context)
				{
					return true;
				}

				public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
				{
					PreviewToolBar toolBar = (PreviewToolBar)value;

					PropertyDescriptor[] properties = new PropertyDescriptor[2 + toolBar._toolStripItems.Count];
					properties[0] = new ToolStripProperty(toolBar);
					properties[1] = new ToolBarVisibleProperty(toolBar);

					for (int i = 0; i < toolBar._toolStripItems.Count; i++)
					{
						properties[i + 2] = new ToolStripItemProperty(toolBar, toolBar._toolStripItems[i]);
					}
					
					return new PropertyDescriptorCollection(properties);
				}
			}
		}

		public class FileToolBar : PreviewToolBar
		{
			internal FileToolBar(PreviewToolBars owner, ToolStrip toolStrip) : base(owner, toolStrip)
			{
			}

			#region Obsolete
			[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
			public string ToolTipFileOpen
			{
				get
				{
					return Open.ToolTipText;
				}
				set
				{
					Open.ToolTipText = value;
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected bool ShouldSerializeToolTipFileOpen()
			{
				return ( Open.ToolTipText != Strings.PreviewAction.ToolTipFileOpen &&
					string.IsNullOrEmpty(Open.ToolTipText));
			}

			[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
			public string ToolTipFileSave
			{
				get
				{
					return Save.ToolTipText;
				}
				set
				{
					Save.ToolTipText = value;
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected bool ShouldSerializeToolTipFileSave()
			{
				return ( Save.ToolTipText != Strings.PreviewAction.ToolTipFileSave &&
					string.IsNullOrEmpty(Save.ToolTipText));
			}

			[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
			public string ToolTipPageSetup
			{
				set
				{
					PageSetup.ToolTipText = value;
				}

				get
				{
					return PageSetup.ToolTipText;
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected bool ShouldSerializeToolTipPageSetup()
			{
				return ( PageSetup.ToolTipText != Strings.PreviewAction.ToolTipPageSetup &&
					string.IsNullOrEmpty(PageSetup.ToolTipText));
			}

			[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
			public string ToolTipPrint
			{
				set
				{
					Print.ToolTipText = value;
				}

				get
				{
					return Print.ToolTipText;
				}
			}
			
			[EditorBrowsable(EditorBrowsableState.Never)]
			protected bool ShouldSerializeToolTipPrint()
			{
				return ( Print.ToolTipText != Strings.PreviewAction.ToolTipPrint &&
					string.IsNullOrEmpty(Print.ToolTipText));
			}

			[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
			public string ToolTipReflow
			{
				set
				{
					Reflow.ToolTipText = value;
				}

				get
				{
					return Reflow.ToolTipText;
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected bool ShouldSerializeToolTipReflow()
			{
				return ( Reflow.ToolTipText != Strings.PreviewAction.ToolTipReflow &&
					string.IsNullOrEmpty(Reflow.ToolTipText));
			}
			#endregion


			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializeOpen()
			{
				return (!ToolStripItems[Open].State.IsEqual());
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializeSave()
			{
				return (!ToolStripItems[Save].State.IsEqual());
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializePageSetup()
			{
				return (!ToolStripItems[PageSetup].State.IsEqual());
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializePrint()
			{
				return (!ToolStripItems[Print].State.IsEqual());
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializeReflow()
			{
				return (!ToolStripItems[Reflow].State.IsEqual());
			}

			#region Accessors
			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripSplitButton Open
			{
				get
				{
					return PreviewControl._Open;
				}
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripButton Save
			{
				get
				{
					return PreviewControl._Save;
				}
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripButton PageSetup
			{
				get
				{
					return PreviewControl._PageSetup;
				}
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripButton Print
			{
				get
				{
					return PreviewControl._Print1;
				}
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripButton Reflow
			{
				get
				{
					return PreviewControl._Reflow;
				}
			}


			public override FenleVelActionFlags PreviewAction
			{
				get { return FenleVelActionFlags.File;}
			}
			#endregion
		}

		public class PageToolBar : PreviewToolBar
		{
			internal PageToolBar(PreviewToolBars owner, ToolStrip toolStrip) : base(owner, toolStrip)
			{
			}

			#region Obsolete
			[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
			public string ToolTipViewSinglePage
			{
				set
				{
					Single.ToolTipText = value;
				}

				get
				{
					return Single.ToolTipText;
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected bool ShouldSerializeToolTipViewSinglePage()
			{
				return ( Single.ToolTipText != Strings.PreviewAction.ToolTipViewSinglePage &&
					string.IsNullOrEmpty(Single.ToolTipText));
			}

			[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
			public string ToolTipViewContinuous
			{
				set
				{
					Continuous.ToolTipText = value;
				}

				get
				{
					return Continuous.ToolTipText;
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected bool ShouldSerializeToolTipViewContinuous()
			{
				return ( Continuous.ToolTipText != Strings.PreviewAction.ToolTipViewContinuous &&
					string.IsNullOrEmpty(Continuous.ToolTipText));
			}

			[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
			public string ToolTipViewFacing
			{
				get
				{
					return Facing.ToolTipText;
				}
				set
				{
					Facing.ToolTipText = value;
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected bool ShouldSerializeToolTipViewFacing()
			{
				return ( Facing.ToolTipText != Strings.PreviewAction.ToolTipViewFacing &&
					string.IsNullOrEmpty(Facing.ToolTipText));
			}

			[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
			public string ToolTipViewFacingContinuous
			{
				get
				{
					return FacingContinuous.ToolTipText;
				}
				set
				{
					FacingContinuous.ToolTipText = value;
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected bool ShouldSerializeToolTipViewFacingContinuous()
			{
				return ( FacingContinuous.ToolTipText != Strings.PreviewAction.ToolTipViewFacingContinuous &&
					string.IsNullOrEmpty(FacingContinuous.ToolTipText));
			}
			#endregion

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializeSingle()
			{
				return (!ToolStripItems[Single].State.IsEqual());
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializeContinuous()
			{
				return (!ToolStripItems[Continuous].State.IsEqual());
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializeFacing()
			{
				return (!ToolStripItems[Facing].State.IsEqual());
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializeFacingContinuous()
			{
				return (!ToolStripItems[FacingContinuous].State.IsEqual());
			}

			#region Accessors
			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripButton Single
			{
				get
				{
					return PreviewControl._pageSingle;
				}
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripButton Continuous
			{
				get
				{
					return PreviewControl._pageContinuous;
				}
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripButton Facing
			{
				get
				{
					return PreviewControl._pageFacing;
				}
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripButton FacingContinuous
			{
				get
				{
					return PreviewControl._pageFacingContinuous;
				}
			}

			public override FenleVelActionFlags PreviewAction
			{
				get { return FenleVelActionFlags.PageView;}
			}
			#endregion
		}

		public class NavigationToolBar : PreviewToolBar
		{
			internal NavigationToolBar(PreviewToolBars owner, ToolStrip toolStrip) : base(owner, toolStrip)
			{
			}

			#region Obsolete
			[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
			public string ToolTipGoToFirstPage
			{
				get
				{
					return GoFirst.ToolTipText;
				}
				set
				{
					GoFirst.ToolTipText = value;
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected bool ShouldSerializeToolTipGoToFirstPage()
			{
				return ( GoFirst.ToolTipText != Strings.PreviewAction.ToolTipGoToFirstPage &&
					string.IsNullOrEmpty(GoFirst.ToolTipText));
			}

			[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
			public string ToolTipGoToPrevPage
			{
				get
				{
					return GoPrev.ToolTipText;
				}
				set
				{
					GoPrev.ToolTipText = value;
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected bool ShouldSerializeToolTipGoToPrevPage()
			{
				return ( GoPrev.ToolTipText != Strings.PreviewAction.ToolTipGoToPrevPage &&
					string.IsNullOrEmpty(GoPrev.ToolTipText));
			}

			[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
			public string ToolTipPageNo
			{
				get
				{
					return PageNo.ToolTipText;
				}
				set
				{
					PageNo.ToolTipText = value;
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected bool ShouldSerializeToolTipPageNo()
			{
				return ( PageNo.ToolTipText != Strings.PreviewAction.ToolTipPageNo &&
					string.IsNullOrEmpty(PageNo.ToolTipText));
			}

			[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
			public string ToolTipGoToNextPage
			{
				get
				{
					return GoNext.ToolTipText;
				}
				set
				{
					GoNext.ToolTipText = value;
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected bool ShouldSerializeToolTipGoToNextPage()
			{
				return ( GoNext.ToolTipText != Strings.PreviewAction.ToolTipGoToNextPage &&
					string.IsNullOrEmpty(GoNext.ToolTipText));
			}

			[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
			public string ToolTipGoToLastPage
			{
				get
				{
					return GoLast.ToolTipText;
				}
				set
				{
					GoLast.ToolTipText = value;
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected bool ShouldSerializeToolTipGoToLastPage()
			{
				return ( GoLast.ToolTipText != Strings.PreviewAction.ToolTipGotoLastPage &&
					string.IsNullOrEmpty(GoLast.ToolTipText));
			}

			[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
			public string ToolTipHistoryPrev
			{
				get
				{
					return HistoryPrev.ToolTipText;
				}
				set
				{
					HistoryPrev.ToolTipText = value;
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected bool ShouldSerializeToolTipHistoryPrev()
			{
				return ( HistoryPrev.ToolTipText != Strings.PreviewAction.ToolTipHistoryPrev &&
					string.IsNullOrEmpty(HistoryPrev.ToolTipText));
			}

			[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
			public string ToolTipHistoryNext
			{
				get
				{
					return HistoryNext.ToolTipText;
				}
				set
				{
					HistoryNext.ToolTipText = value;
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected bool ShouldSerializeToolTipHistoryNext()
			{
				return ( HistoryNext.ToolTipText != Strings.PreviewAction.ToolTipHistoryNext &&
					string.IsNullOrEmpty(HistoryNext.ToolTipText));
			}
			#endregion

			#region ShouldSerialize
			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializeGoFirst()
			{
				return (!ToolStripItems[GoFirst].State.IsEqual());
            }

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializeGoPrev()
			{
				return (!ToolStripItems[GoPrev].State.IsEqual());
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializeLblPage()
			{
				return (!ToolStripItems[LblPage].State.IsEqual());
			}
			
			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializePageNo()
			{
				return (!ToolStripItems[PageNo].State.IsEqual());
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializeLblOfPages()
			{
				return (!ToolStripItems[LblOfPages].State.IsEqual());
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializeGoNext()
			{
				return (!ToolStripItems[GoNext].State.IsEqual());
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializeGoLast()
			{
				return (!ToolStripItems[GoLast].State.IsEqual());
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializeHistoryPrev()
			{
				return (!ToolStripItems[HistoryPrev].State.IsEqual());
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializeHistoryNext()
			{
				return (!ToolStripItems[HistoryNext].State.IsEqual());
			}
			#endregion

			#region Accessors
			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripButton GoFirst
			{
				get
				{
					return PreviewControl._pageFirst;
				}
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripButton GoPrev
			{
				get
				{
					return PreviewControl._pagePrev;
				}
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripLabel LblPage
			{
				get
				{
					return PreviewControl._pageText;
				}
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripTextBox PageNo
			{
				get
				{
					return PreviewControl._pageNo;
				}
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripLabel LblOfPages
			{
				get
				{
					return PreviewControl._pageOfText;
				}
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripButton GoNext
			{
				get
				{
					return PreviewControl._pageNext;
				}
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripButton GoLast
			{
				get
				{
					return PreviewControl._pageLast;
				}
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripSplitButton HistoryPrev
			{
				get
				{
					return PreviewControl._btnHistoryPrev;
				}
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripSplitButton HistoryNext
			{
				get
				{
					return PreviewControl._btnHistoryNext;
				}
			}

			public override FenleVelActionFlags PreviewAction
			{
				get { return FenleVelActionFlags.Navigation;}
			}
			#endregion
		}

		public class ZoomToolBar : PreviewToolBar
		{
			internal ZoomToolBar(PreviewToolBars owner, ToolStrip toolStrip) : base(owner, toolStrip)
			{
			}

			#region Obsolete
			[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
			public string ToolTipZoomTool
			{
				get
				{
					return ZoomTool.ToolTipText;
				}
				set
				{
					ZoomTool.ToolTipText = value;
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected bool ShouldSerializeToolTipZoomTool()
			{
				return ( ZoomTool.ToolTipText != Strings.PreviewAction.ToolTipToolZoomIn &&
					string.IsNullOrEmpty(ZoomTool.ToolTipText));
			}

			[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
			public string ToolTipZoomIn
			{
				get
				{
					return ZoomIn.ToolTipText;
				}
				set
				{
					ZoomIn.ToolTipText = value;
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected bool ShouldSerializeToolTipZoomIn()
			{
				return ( ZoomIn.ToolTipText != Strings.PreviewAction.ToolTipZoomIn &&
					string.IsNullOrEmpty(ZoomIn.ToolTipText));
			}

			[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
			public string ToolTipZoomOut
			{
				get
				{
					return ZoomOut.ToolTipText;
				}
				set
				{
					ZoomOut.ToolTipText = value;
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected bool ShouldSerializeToolTipZoomOut()
			{
				return ( ZoomOut.ToolTipText != Strings.PreviewAction.ToolTipZoomOut &&
					string.IsNullOrEmpty(ZoomOut.ToolTipText));
			}

			[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
			public string ToolTipToolZoomIn
			{
				get
				{
					return ZoomInTool.ToolTipText;
				}
				set
				{
					ZoomInTool.ToolTipText = value;
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected bool ShouldSerializeToolTipToolZoomIn()
			{
				return ( ZoomInTool.ToolTipText != Strings.PreviewAction.ToolTipToolZoomIn &&
					string.IsNullOrEmpty(ZoomInTool.ToolTipText));
			}

			[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
			public string ToolTipToolZoomOut
			{
				get
				{
					return ZoomOutTool.ToolTipText;
				}
				set
				{
					ZoomOutTool.ToolTipText = value;
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected bool ShouldSerializeToolTipToolZoomOut()
			{
				return ( ZoomOutTool.ToolTipText != Strings.PreviewAction.ToolTipToolZoomOut &&
					string.IsNullOrEmpty(ZoomOutTool.ToolTipText));
			}

			[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
			public string ToolTipZoomFactor
			{
				get
				{
					return ZoomFactor.ToolTipText;
				}
				set
				{
					ZoomFactor.ToolTipText = value;
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected bool ShouldSerializeToolTipZoomFactor()
			{
				return ( ZoomFactor.ToolTipText != Strings.PreviewAction.ToolTipZoomFactor &&
				 string.IsNullOrEmpty(ZoomFactor.ToolTipText));
			}
			#endregion

			#region ShouldSerialize
			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializeZoomTool()
			{
				return (!ToolStripItems[ZoomTool].State.IsEqual());
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializeZoomInTool()
			{
				return (!ToolStripItems[ZoomInTool].State.IsEqual());
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializeZoomOutTool()
			{
				return (!ToolStripItems[ZoomOutTool].State.IsEqual());
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializeZoomOut()
			{
				return (!ToolStripItems[ZoomOut].State.IsEqual());
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializeZoomFactor()
			{
				return (!ToolStripItems[ZoomFactor].State.IsEqual());
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializeDropZoomFactor()
			{
				return (!ToolStripItems[DropZoomFactor].State.IsEqual());
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializeZoomIn()
			{
				return (!ToolStripItems[ZoomIn].State.IsEqual());
			}
			#endregion

			#region Accessors

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripSplitButton ZoomTool
			{
				get
				{
					return PreviewControl._zoomToolBtn;
				}
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripMenuItem ZoomInTool
			{
				get
				{
					return PreviewControl._zoomInTool;
				}
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripMenuItem ZoomOutTool
			{
				get
				{
					return PreviewControl._zoomOutTool;
				}
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripButton ZoomOut
			{
				get
				{
					return PreviewControl._zoomOut;
				}
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripTextBox ZoomFactor
			{
				get
				{
					return PreviewControl._zoomFactorText;
				}
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripDropDownButton DropZoomFactor
			{
				get
				{
					return PreviewControl._zoomFactorDrop;
				}
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripButton ZoomIn
			{
				get
				{
					return PreviewControl._zoomIn;
				}
			}

			public override FenleVelActionFlags PreviewAction
			{
				get { return FenleVelActionFlags.Zoom;}
			}
			#endregion
		}

		public class TextToolBar : PreviewToolBar
		{
			internal TextToolBar(PreviewToolBars owner, ToolStrip toolStrip) : base(owner, toolStrip)
			{
			}

			#region Obsolete
			[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
			public string ToolTipToolHand
			{
				get
				{
					return Hand.ToolTipText;
				}
				set
				{
					Hand.ToolTipText = value;
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected bool ShouldSerializeToolTipToolHand()
			{
				return ( Hand.ToolTipText != Strings.PreviewAction.ToolTipToolHand &&
					string.IsNullOrEmpty(Hand.ToolTipText));
			}

			[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
			public string ToolTipToolTextSelect
			{
				get
				{
					return SelectText.ToolTipText;
				}
				set
				{
					SelectText.ToolTipText = value;
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected bool ShouldSerializeToolTipToolTextSelect()
			{
				return ( SelectText.ToolTipText != Strings.PreviewAction.ToolTipToolTextSelect &&
				 string.IsNullOrEmpty(SelectText.ToolTipText));
			}

			[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
			public string ToolTipFind
			{
				get
				{
					return Find.ToolTipText;
				}
				set
				{
					Find.ToolTipText = value;
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected bool ShouldSerializeToolTipFind()
			{
				return ( Find.ToolTipText != Strings.PreviewAction.ToolTipFind &&
					string.IsNullOrEmpty(Find.ToolTipText));
			}
			#endregion

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializeHand()
			{
				return (!ToolStripItems[Hand].State.IsEqual());
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializeSelectText()
			{
				return (!ToolStripItems[SelectText].State.IsEqual());
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializeFind()
			{
				return (!ToolStripItems[Find].State.IsEqual());
			}

			#region Accessors
			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripButton Hand
			{
				get
				{
					return PreviewControl._pageHandTool;
				}
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripButton SelectText
			{
				get
				{
					return PreviewControl._pageTextTool;
				}
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripButton Find
			{
				get
				{
					return PreviewControl._pageFind;
				}
			}

			public override FenleVelActionFlags PreviewAction
			{
				get { return FenleVelActionFlags.Text;}
			}
			#endregion
		}

		public class SearchToolBar : PreviewToolBar
		{
			internal SearchToolBar(PreviewToolBars owner, ToolStrip toolStrip) : base(owner, toolStrip)
			{
			}

			#region Obsolete
			[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
			public string ToolTipSearchNext
			{
				get
				{
					return SearchNext.ToolTipText;
				}
				set
				{
					SearchNext.ToolTipText = value;
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected bool ShouldSerializeToolTipSearchNext()
			{
				return ( SearchNext.ToolTipText != Strings.PreviewAction.ToolTipSearchNext &&
					string.IsNullOrEmpty(SearchNext.ToolTipText));
			}

			[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
			public string ToolTipSearchPrevious
			{
				get
				{
					return SearchPrevious.ToolTipText;
				}
				set
				{
					SearchPrevious.ToolTipText = value;
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected bool ShouldSerializeToolTipSearchPrevious()
			{
				return ( SearchPrevious.ToolTipText != Strings.PreviewAction.ToolTipSearchPrevious &&
					string.IsNullOrEmpty(SearchPrevious.ToolTipText));
			}

			[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
			public string ToolTipMatchCase
			{
				get
				{
					return MatchCase.ToolTipText;
				}
				set
				{
					MatchCase.ToolTipText = value;
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected bool ShouldSerializeToolTipMatchCase()
			{
				return ( MatchCase.ToolTipText != Strings.PreviewAction.ToolTipMatchCase &&
				 string.IsNullOrEmpty(MatchCase.ToolTipText));
			}

			[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
			public string ToolTipMatchWholeWord
			{
				get
				{
					return MatchWholeWord.ToolTipText;
				}
				set
				{
					MatchWholeWord.ToolTipText = value;
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected bool ShouldSerializeToolTipMatchWholeWord()
			{
				return ( MatchWholeWord.ToolTipText != Strings.PreviewAction.ToolTipMatchWholeWord &&
					string.IsNullOrEmpty(MatchWholeWord.ToolTipText));
			}

			[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
			public string ToolTipCloseSearch
			{
				get
				{
					return CloseSearch.ToolTipText;
				}
				set
				{
					CloseSearch.ToolTipText = value;
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected bool ShouldSerializeToolTipCloseSearch()
			{
				return ( CloseSearch.ToolTipText != Strings.PreviewAction.ToolTipCloseSearch &&
					string.IsNullOrEmpty(CloseSearch.ToolTipText));
			}
			#endregion

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializeSearchLabel()
			{
				return (!ToolStripItems[SearchLabel].State.IsEqual());
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializeSearchText()
			{
				return (!ToolStripItems[SearchText].State.IsEqual());
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializeSearchNext()
			{
				return (!ToolStripItems[SearchNext].State.IsEqual());
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializeSearchPrevious()
			{
				return (!ToolStripItems[SearchPrevious].State.IsEqual());
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializeMatchCase()
			{
				return (!ToolStripItems[MatchCase].State.IsEqual());
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializeMatchWholeWord()
			{
				return (!ToolStripItems[MatchWholeWord].State.IsEqual());
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			protected virtual bool ShouldSerializeCloseSearch()
			{
				return (!ToolStripItems[CloseSearch].State.IsEqual());
			}

			#region Accessors

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripLabel SearchLabel
			{
				get
				{
					return PreviewControl._searchText;
				}
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripTextBox SearchText
			{
				get
				{
					return PreviewControl._searchTextbox;
				}
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripButton SearchNext
			{
				get
				{
					return PreviewControl._searchTool;
				}
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripButton SearchPrevious
			{
				get
				{
					return PreviewControl._searchPrevious;
				}
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripButton MatchCase
			{
				get
				{
					return PreviewControl._matchCase;
				}
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripButton MatchWholeWord
			{
				get
				{
					return PreviewControl._matchWholeWord;
				}
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			public ToolStripButton CloseSearch
			{
				get
				{
					return PreviewControl._close;
				}
			}

			public override FenleVelActionFlags PreviewAction
			{
				get { return FenleVelActionFlags.Search;}
			}
			#endregion
		}
		#endregion

		#region Private members

		private bool _contentLoading;
		private bool _onLoad;
		private IContainer components;
		private StatusStrip _statusStrip;
		private ToolStripProgressBar _progressBar;
		private ToolStripStatusLabel _statusText;
		private Splitter _leftSplitter;
		private TabControl _navigationTab;
		private TabPage _thumbTab;
		private FenleVelThumbnailView _thumbnails;
		private FenleVelPane _previewPane;
		private TabPage _outlineTab;
		private FenleVelOutlineView _outline;
		private Splitter _rightSplitter;
		private FenleVelTextSearchPanel _textSearchPanel;
		private ToolStrip _textStrip;
		private ToolStripButton _pageHandTool;
		private ToolStripButton _pageTextTool;
		private ToolStripButton _pageFind;
		private ToolStrip _zoomStrip;
		private ToolStripSplitButton _zoomToolBtn;
		private ToolStripMenuItem _zoomInTool;
		private ToolStripMenuItem _zoomOutTool;
		private ToolStripButton _zoomOut;
		private ToolStripTextBox _zoomFactorText;
		private ToolStripDropDownButton _zoomFactorDrop;
		private ToolStripButton _zoomIn;
		private ToolStrip _navigationStrip;
		private ToolStripButton _pageFirst;
		private ToolStripButton _pagePrev;
		private ToolStripLabel _pageText;
		private ToolStripTextBox _pageNo;
		private ToolStripLabel _pageOfText;
		private ToolStripButton _pageNext;
		private ToolStripButton _pageLast;
		private ToolStripSeparator _navigationSeparator1;
		private ToolStripSplitButton _btnHistoryPrev;
		private ToolStripSplitButton _btnHistoryNext;
		private ToolStrip _pageStrip;
		private ToolStripButton _pageSingle;
		private ToolStripButton _pageContinuous;
		private ToolStripButton _pageFacing;
		private ToolStripButton _pageFacingContinuous;
		private ToolStrip _fileStrip;
		private ToolStripSplitButton _Open;
		private ToolStripButton _Save;
		private ToolStripButton _PageSetup;
		private ToolStripButton _Print1;
		private ToolStripButton _Reflow;
		private ToolStrip _searchStrip;
		private ToolStripLabel _searchText;
		private ToolStripTextBox _searchTextbox;
		private ToolStripButton _searchTool;
		private ToolStripButton _searchPrevious;
		private ToolStripSeparator _searchSeparator;
		private ToolStripButton _matchCase;
		private ToolStripButton _matchWholeWord;
		private ToolStripButton _close;
		private PreviewToolBars _toolBars;

		internal class ScalingTabControl : TabControl
		{
			protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
			{
				if (specified == BoundsSpecified.All)
					base.ScaleControl(factor, specified);
			}
		}
		#endregion
	}
}
