/*
 * Defines a WinForms panel that previews a document, and sets up the field state that the rest of
 * the partial class shares for layout, zoom, scrolling, history, hyperlinks and mouse tools. Both
 * constructors call RequestLicense and then InitializeState, which raises layoutDepth while it
 * builds the container, the child controls and the first layout. Designer code that uses
 * ISupportInitialize wraps property setting in BeginInit and EndInit. EndInit then refreshes the
 * layout, records any loaded document in the history and attaches the tools integrator. Static
 * helpers read the root element name of a file or stream to choose a print document type, and
 * return a default document whenever any step fails. Dispose releases the document, container,
 * pens, font, timer and every collected menu image.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Reflection;
using C1.Util.Licensing;
using System.Security.Cryptography;
using C1.FenleVel;
using System.IO;
using C1.Win.Themes.Shared;
using System.Collections.Generic;
using C1.Win.Themes;

namespace C1.Win.FenleVel
{
	/// <summary>
	/// The <see cref="FenleVelPane"/> represents the barebones control showing
	/// the preview of the associated document. To add functionality,
	/// other FenleVel components can be connected to this
	/// control.
	/// </summary>
	[C1Description("FenleVelPane", "Represents the barebones control showing the preview of the associated document. To add functionality, other FenleVel components can be connected to this control.")]
	[System.Drawing.ToolboxBitmap(typeof(FenleVelPane), "FenleVelPane.png")]
	[System.ComponentModel.Designer("C1.Win.Design.C1ParentControlDesigner")]
	public partial class FenleVelPane : Panel, INotifyPropertyChanged, ISupportInitialize,
		C1.FenleVel.ICollectionOwner, IC1ThemeControl
	{
		#region Initialize

		/// <summary>
		/// Holds every menu item InitializeContextMenu builds, keyed so OnContextMenuOpening and
		/// UpdateToolImages can find them; the visible strip is refilled from this dictionary each
		/// time it opens.
		/// </summary>
		Dictionary<ContextMenuKey, ToolStripItem> contextMenuItems;

		IContainer componentContainer;
		/// <summary>
		/// Starts as the shared NullDocumentHandler instance rather than null, and Dispose calls
		/// Dispose on it without a null check.
		/// </summary>
		DocumentHandlerBase currentDocument = NullDocumentHandler.Instance;
		bool isDocumentUpdating;
		bool isDefaultDocumentApplying;
		System.Windows.Forms.Timer deferredDocumentTimer;
		object lastState;
		bool historyEnabled;
		/// <summary>
		/// Raised by BeginInit and lowered by EndInit.
		/// </summary>
		int initCount;
		int defaultPageCount = 1;
		VisitedDocument currentVisitedDocument;
		HistoryOptions historyOptions;
		ViewHistoryItemCollection viewHistoryItems;
		VisitedDocumentCollection visitedDocuments;
		ViewHistoryItem currentViewHistoryItem;
		VisitedDocumentAddingEventHandler visitedDocumentAdding;
		SaveVisitedDocumentEventHandler saveVisitedDocument;
		LoadVisitedDocumentEventHandler loadVisitedDocument;
		HistoryItemAddingEventHandler historyItemAdding;
		HistorySavedActionsEnum historySavedAction;
		HistorySavedActionsEnum historyLoadedAction;
		string historyFileName;

		const int DefaultHistoryVersion = 1;

		C1HyperlinkInfo hoveredHyperlink;
		C1HyperlinkInfo pressedHyperlink;
		Point lastMouseLocation;
		HyperlinkEventHandler hyperlinkClick;
		HyperlinkEventHandler hyperlinkEnter;
		HyperlinkJumpEventHandler hyperlinkJump;
		HyperlinkMouseEventHandler hyperlinkMouseDown;
		HyperlinkMouseEventHandler hyperlinkMouseUp;
		HyperlinkMouseEventHandler hyperlinkMouseMove;
		HyperlinkEventHandler hyperlinkLeave;
		bool isHyperlinkActive;
		KeyMapStack keyMapStack;
		PreviewPages previewPages;
		FormsUserActionEventHandler formsUserAction;
		DocumentActionEventHandler documentAction;
		bool isBusy;
		internal bool IsInternalReady;

		/// <summary>
		/// The scroll bars and rulers are created here but are only parented, docked and hooked up
		/// in InitializeControls.
		/// </summary>
		HScrollBar horizontalScrollBar = new HScrollBar();
		VScrollBar verticalScrollBar = new VScrollBar();
		HorizontalRuler horizontalRuler = new HorizontalRuler();
		VerticalRuler verticalRuler = new VerticalRuler();

		bool isInitializing;
		/// <summary>
		/// Counter raised by InitializeState and BeginInit and lowered again after their work, so
		/// every increment must stay paired with a decrement.
		/// </summary>
		int layoutDepth;
		/// <summary>
		/// Starts as an empty 0 by 0 grid instead of null.
		/// </summary>
		PageSlot[,] pageGrid = new PageSlot[0, 0];
		Point documentOffset = Point.Empty;
		PointF previewScrollOffset = PointF.Empty;
		double relayoutScrollOffsetY; // the vertical offset RefreshLayout last set, before previewScrollOffset rounded it
		Size contentSize = Size.Empty;
		int firstRowIndex;
		int visibleRowCount;
		int pageIndex;
		MouseOpEnum mouseOperation;
		CursorOpEnum cursorOperation;
		Cursor currentCursor = Cursors.Default;
		bool isDragging;
		PreviewToolTip toolTip;
		int dragThreshold;
		Point dragStartPoint = Point.Empty;
		Point dragCurrentPoint = Point.Empty;
		bool isAltDown;
		/// <summary>
		/// Disabled at first; InitializeControls sets a 100 ms interval and routes Tick to
		/// OnDragTimerTick.
		/// </summary>
		System.Windows.Forms.Timer animationTimer = new System.Windows.Forms.Timer();
		bool isAnimating;
		Point selectionEnd = Point.Empty;
		Rectangle panInvalidRect = Rectangle.Empty;
		WorldDirectionFlags panDirection;
		HideMarginsFlags hiddenMargins;
		C1PrintOptions printOptions = new C1PrintOptions();
		/// <summary>
		/// Width is the thickness of the vertical ruler and Height is the thickness of the
		/// horizontal ruler; ResourceProvider fills both.
		/// </summary>
		Size rulerInset = Size.Empty;
		PreviewSelection document;
		Pen borderPen;
		Pen pageEdgePen;
		Pen guidePen;
		/// <summary>
		/// Black at alpha 44, so margins are filled with a translucent shade.
		/// </summary>
		Brush marginFillBrush = new SolidBrush(Color.FromArgb(44, Color.Black));
		Color borderColor = SystemColors.ControlDark;
		/// <summary>
		/// A cloned format that InitializeControls centers both horizontally and vertically.
		/// </summary>
		StringFormat stringFormat = StringFormat.GenericDefault.Clone() as StringFormat;
		Font labelFont;
		MarginDragInfo marginResizeState;
		PrinterSettings printerSettings;
		SizeF pageSizeF = SizeF.Empty;
		RectangleF pageRectangleF = RectangleF.Empty;
		Hashtable paperRectCache = new Hashtable();
		bool fitPaper;
		FenleVelCursors previewCursors = new FenleVelCursors();

		const int ScrollStep = 4;
		const int MinPageGap = 10;
		const double ZoomStepRatio = 0.05;
		const int ZoomStepCount = 6;
		const int MaxZoomSteps = 12;

		ExportOptions exportOptions = new ExportOptions();
		int[] pageOrder;
		bool allMarginsHideable;
		internal FenleVelFileActions fileActions;
		CursorRegion cursorRegion;
		FenleVelTextSearchPanel textSearchPanel;
		List<Image> menuImages = new List<Image>();
		bool continuousMode = true;
		bool isContinuous;
		PageLayoutEnum pageLayout;
		ZoomModeEnum zoomMode = ZoomModeEnum.WholePage;
		double zoomFactor = 1d;
		double minZoom = DefaultMinZoom;
		/// <summary>
		/// The upper zoom bound starts at CornerRadius, which is 10, and the lower bound starts at
		/// DefaultMinZoom, which is 0.05.
		/// </summary>
		double maxZoom = CornerRadius;
		bool isZoomChanged;
		RulerUnits rulerUnits;
		int horizontalPageGap = 1;
		int columnCount = 1;
		int startPage;
		MouseModeEnum mouseMode = MouseModeEnum.Hand;
		HideMarginsFlags hideMargins = HideMarginsFlags.All;
		ShowRulersFlags rulerFlags = ShowRulersFlags.All;
		bool showPageShadow = true;
		bool showOutline = true;
		bool isPrintPreviewMode;
		bool isFitToWidth;
		Color backgroundColor = DefaultBackColor;
		Size minPageSize = DefaultMinPageSize;
		Size maxPageSize = DefaultMaxPageSize;
		Size defaultPageSize = DefaultPageSize;
		bool handleKeys = true;
		float[] zoomStepValues;
		string searchText = string.Empty;
		FenleVelToolsIntegrator toolsIntegrator;
		bool isLegacyOS;
		Util.RubberPainter rubberPainter;
		ContextMenuStrip contextMenu;
		CompatibilityOptions compatSettings = new CompatibilityOptions();

		internal const bool DefaultSmoothScroll = true;
		internal const bool DefaultFlag = false;
		internal const PageLayoutEnum DefaultPageLayout = PageLayoutEnum.Normal;
		internal const ZoomModeEnum DefaultZoomMode = ZoomModeEnum.WholePage;
		private const double DefaultZoomFactor = 1d;
		internal const double DefaultMinZoom = 0.05;
		internal const double CornerRadius = 10d;
		internal const bool DefaultShowPageShadow = false;
		internal const int DefaultHorizontalGap = 1;
		internal const int DefaultVerticalGap = 1;
		private const int DefaultZeroValue = 0;
		internal const MouseModeEnum DefaultMouseMode = MouseModeEnum.Hand;
		internal const HideMarginsFlags DefaultHideMargins = HideMarginsFlags.All;
		internal const HideMarginsFlags NoHideMargins = HideMarginsFlags.None;
		internal const ShowRulersFlags DefaultShowRulers = ShowRulersFlags.All;
		internal const bool DefaultEnabled = true;
		internal const bool DefaultFlagTrueAlt = true;
		internal const bool DefaultFlagFalse = false;
		internal const bool DefaultFlagFalseAlt = false;
		internal const bool DefaultFlagTrueSecond = true;

		/// <summary>
		/// Delegate fields that combine event handlers; each stays null until a handler is
		/// attached.
		/// </summary>
		PropertyChangedEventHandler PropertyChangedSubscribers;
		LongOperationEventHandler LongOperationSubscribers;
		System.IO.ErrorEventHandler ErrorSubscribers;
		PreviewPrintEventHandler PreviewPrintSubscribers;
		UserActionEventHandler UserActionSubscribers;
		C1.FenleVel.AdjustPrintPageEventHandler AdjustPrintPageSubscribers;
		C1.FenleVel.PrintQueryPageSettingsEventHandler QueryPageSettingsSubscribers;

		bool doEvents = true;

		#endregion
		#region ContextMenuStrip

		/// <summary>
		/// Gets or sets the context menu strip of the control.
		/// At design time the built-in context menu is not exposed.
		/// </summary>
		public override ContextMenuStrip ContextMenuStrip
		{
			get
			{
				// At design time the built-in contextMenu is reported as null, so the designer
				// does not treat it as a user-assigned strip; any other strip is still returned.
				if (IsInDesignMode && base.ContextMenuStrip == contextMenu)
					return null;
				return base.ContextMenuStrip;
			}
			set
			{
				base.ContextMenuStrip = value;
			}
		}
		#endregion
		#region components initializer

		private void InitializeState()
		{
			// The counter stays raised while the container, the controls and the first
			// RefreshLayoutDefault run, and drops back to its prior value afterwards.
			layoutDepth++;
			InitializeContainer();
			InitializeControls();
			RefreshLayoutDefault();
			layoutDepth--;
		}

		private void InitializeControls()
		{
			// History options are created first, and any change to them is routed to
			// OnHistoryOptionsChanged.
			historyOptions = new HistoryOptions(this);
			historyOptions.PropertyChanged += new PropertyChangedEventHandler(OnHistoryOptionsChanged);
			CreatePreviewPages();

			viewHistoryItems = new ViewHistoryItemCollection(this);
			visitedDocuments = new VisitedDocumentCollection(this);

			document = new PreviewSelection(this);


			// Selectable lets the pane take focus; UserPaint, AllPaintingInWmPaint and
			// OptimizedDoubleBuffer make the control paint itself in one double-buffered pass.
			SetStyle(ControlStyles.Selectable, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

			// The pane drives its own HScrollBar and VScrollBar, so the Panel's built-in scrolling
			// is switched off.
			this.AutoScroll = false;
			this.toolTip = new PreviewToolTip(this);
			this.toolTip.ToolTipRequested += new PreviewToolTip.ToolTipRequestHandler(SetToolTipStrings);
			// The bars become child controls; TabStop false keeps them out of tab order, and the
			// default cursor keeps the pane's tool cursors off them.
			this.horizontalScrollBar.Parent = this;
			this.verticalScrollBar.Parent = this;
			this.horizontalScrollBar.TabStop = false;
			this.verticalScrollBar.TabStop = false;
			this.horizontalScrollBar.Cursor = Cursors.Default;
			this.verticalScrollBar.Cursor = Cursors.Default;
			this.horizontalScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(OnHorzScroll);
			this.verticalScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(OnVertScroll);

			// rulerInset is still empty at this point, so both rulers start at zero size until
			// ResourceProvider below sizes them.
			horizontalRuler.Size = rulerInset;
			horizontalRuler.Dock = DockStyle.Top;
			this.Controls.Add(horizontalRuler);

			verticalRuler.Size = rulerInset;
			verticalRuler.Dock = DockStyle.Left;
			this.Controls.Add(verticalRuler);

			stringFormat.Alignment = StringAlignment.Center;
			stringFormat.LineAlignment = StringAlignment.Center;

			// Only the family name is taken from the menu font to build a 7-point regular label
			// font; the using block disposes the temporary menu font.
			using (System.Drawing.Font f = System.Drawing.SystemFonts.MenuFont)
			{
				labelFont = new System.Drawing.Font(f.FontFamily.Name, 7f, FontStyle.Regular);
			}
			UpdatePens();

			ResourceProvider();

			// True on systems whose major version is below 6, that is, versions of Windows before
			// Vista.
			isLegacyOS = Environment.OSVersion.Version.Major < 6;

			animationTimer.Interval = 100;
			animationTimer.Enabled = false;
			animationTimer.Tick += new System.EventHandler(OnDragTimerTick);

			ResetZoomSteps();

			// Any change to the print options is handled as a layout change.
			printOptions.PropertyChanged += new PropertyChangedEventHandler(this.OnLayoutPropertyChanged);
			ApplyPrinterSettings(null);

			// File actions get the current Document and ExportOptions, and report long operations
			// through HandleLongOperation.
			fileActions = new FenleVelFileActions(Document, this.ExportOptions);
			fileActions.LongOperation += new LongOperationEventHandler(HandleLongOperation);

			UpdateCursor();
			D_KeyMapChange();
			// Built last; this also assigns the pane's ContextMenuStrip.
			InitializeContextMenu();
		}
		#endregion
		#region IsInitializing
		/// <devdoc>
		/// Returns value indicating whether the pane is being initialized.
		/// </devdoc>
		internal bool IsInitializing
		{
			get
			{
				return isInitializing;
			}
		}
		#endregion
		#region ISupportInitialize Implementation

		void System.ComponentModel.ISupportInitialize.BeginInit()
		{
			// Designer-generated code calls this before setting properties; layoutDepth stays
			// raised until EndInit.
			isInitializing = true;
			layoutDepth++;
			initCount++;
		}

		void System.ComponentModel.ISupportInitialize.EndInit()
		{
			isInitializing = false;
			// The layout is refreshed while layoutDepth is still raised, and only then are both
			// counters lowered.
			toolTip.RequestToolTips();
			RefreshLayoutDefault();

			layoutDepth--;
			initCount--;

			// A document assigned during initialization is entered into history as a DocumentOpen
			// action.
			if (Document != null)
			{
				RecordDocumentOpen(HistorySavedActionsEnum.DocumentOpen);
			}

			// Tools are attached only after all properties are set; the progress bar stays visible
			// only in the designer.
			FenleVelToolsIntegrator tools = ToolsIntegrator;
			if (tools != null)
			{
				tools.AttachTools(this);
				tools.StateUpdate();
				if (tools.PreviewProgressBar != null)
				{
					tools.PreviewProgressBar.Visible = base.DesignMode;
				}
			}
		}
		#endregion
		#region PreviewToolsIntegrator

		/// <summary>
		/// Gets the <see cref="FenleVelToolsIntegrator"/> that supplies the preview with the tools 
		/// to search text and print the document and page setup..
		/// </summary>
		/// <value>
		/// This property always returns <b>null</b> unless <see cref="IntegrateExternalTools"/> is set to <b>true</b>.
		/// </value>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Browsable(false)]
		public FenleVelToolsIntegrator ToolsIntegrator
		{
			get { return toolsIntegrator; }
		}

		/// <summary>
		/// Enables or disables the <see cref="FenleVelToolsIntegrator"/> that supplies the preview
		/// with the tools to search text and print the document and to perform page setup.
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DefaultValue(false)]
		public bool IntegrateExternalTools
		{
			get 
			{ 
				return toolsIntegrator != null;
			}
			set 
			{
				// Acts only when the requested state differs from the current one, so setting the
				// same value twice does nothing.
				if (value != (toolsIntegrator != null))
				{
					if (value)
					{
						toolsIntegrator = new FenleVelToolsIntegrator();
						toolsIntegrator.AttachTools(this);
					}
					else
					{
						// When disabling, the tools are detached and the integrator's back
						// reference cleared before the integrator is dropped.
						toolsIntegrator.DetachTools();
						toolsIntegrator.PreviewPane = null;
						toolsIntegrator = null;
					}
				}
			}
		}

		#endregion
		#region DesignMode

		internal bool IsInDesignMode
		{
			// Exposes the protected DesignMode to other classes in the assembly.
			get { return DesignMode; }
		}
		#endregion
		#region ResourceProvider
		private void ResourceProvider()
		{
			// A visible ruler is 22 pixels thick and a hidden one is 0; for example, with only
			// Horizontal set, rulerInset is (0, 22), so the top ruler is 22 high and the left
			// ruler has zero width.
			int size = 0, vsize = 0;
			if ((this.ShowRulers & ShowRulersFlags.Horizontal) != 0)
				size = 22;
			if ((this.ShowRulers & ShowRulersFlags.Vertical) != 0)
				vsize = 22;

			rulerInset = new System.Drawing.Size(vsize, size);

			horizontalRuler.Size = rulerInset;
			verticalRuler.Size = rulerInset;
		}
		#endregion
		#region CenterDocument
		private void CenterDocument()
		{
			// Offsets are computed in unzoomed document units: with a preview 800 wide, ZoomFactor
			// 0.5 and content 1000 wide, the scaled width 500 fits, so X = round((1600 - 1000) /
			// 2) = 300.
			this.documentOffset = System.Drawing.Point.Empty;
			System.Drawing.Rectangle rect = this.PreviewRectangle;

			//Center horizontally
			if (contentSize.Width*ZoomFactor < rect.Width)
				documentOffset.X = (int)System.Math.Round(((double)rect.Width / ZoomFactor - contentSize.Width) / 2.0);

			//Center vertically
			if (!Continuous)
			{
				int offset, height;
				// In non-continuous mode, the free height is the preview height divided by the
				// zoom, minus the pages' extent and the top and bottom padding; half of any
				// positive remainder becomes the vertical offset.
				GetVerticalExtent(out offset, out height);
				double freeY = (double) rect.Height/ZoomFactor - height - SidesPadding.Height*2;
				if (freeY > 0)
					documentOffset.Y = (int)System.Math.Round(freeY/2);
			}
		}
		#endregion
		#region Render Tools
		internal static C1MultiDocument CreateMultiDocument()
		{
			return new C1MultiDocument(@"c1v01xKnEi8asw4ZZxo/Ei8Sbw540wovDtMKYxJ0=");
		}

		/// <summary>
		/// Fallback returned by LoadPrintDocument and ReadPrintDocument whenever a typed document
		/// cannot be produced.
		/// </summary>
		internal static C1PrintDocument CreateDefaultPrintDocument()
		{
			return new C1PrintDocument(@"c1v01xKnEi8asw4ZZxo/Ei8Sbw540wovDtMKYxJ0=");
		}

		/// <summary>
		/// Loads C1PrintDocument from given C1D file
		/// </summary>
		internal static C1PrintDocument LoadPrintDocument(string fileName)
		{
			// The file is opened read-only and closed by the using block; any failure to open or
			// read it falls through to the default document.
			try
			{
				using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
				{
					return ReadPrintDocument(stream);
				}
			}
			catch
			{
			}
			return CreateDefaultPrintDocument();
		}

		/// <summary>
		/// Loads C1PrintDocument from given stream
		/// </summary>
		internal static C1PrintDocument ReadPrintDocument(Stream stream)
		{
			try
			{
				// The starting position is saved so the peek at the root element can be undone.
				long pos = stream.Position;
				System.Xml.XmlTextReader xmlreader = new System.Xml.XmlTextReader(stream);
				string docTypeName = null;
				try
				{
					// With a null resolver, no external resources are fetched while parsing;
					// MoveToContent then skips the declaration and comments to reach the first
					// content node.
					xmlreader.XmlResolver = null;
					xmlreader.WhitespaceHandling = System.Xml.WhitespaceHandling.Significant;
					xmlreader.MoveToContent();
					if (xmlreader.NodeType != System.Xml.XmlNodeType.Element)
						return CreateDefaultPrintDocument();

					// The root element's name is decoded into the type name of the document class.
					docTypeName = C1.FenleVel.Utils.DecodeTypeName(xmlreader.Name);
				}
				catch
				{
					return CreateDefaultPrintDocument();
				}
				finally
				{
					// The finally block rewinds the stream on every path, including the early
					// returns; a stream that cannot report Position or Seek throws to the outer
					// catch, which returns the default document.
					xmlreader = null;
					stream.Seek(pos, SeekOrigin.Begin);
				}

				Type docType = C1.FenleVel.Utils.FindType(docTypeName);
				// Only a strict subclass of C1PrintDocument qualifies: an unknown type, the base
				// class itself, SampleC1PrintDocument and any unrelated type all yield the default
				// document.
				if (docType == null ||
					docType == typeof(C1PrintDocument) ||
					docType == typeof(Design.SampleC1PrintDocument) ||
					!typeof(C1PrintDocument).IsAssignableFrom(docType))
					return CreateDefaultPrintDocument();

				// GetConstructor with an empty type array finds only a public parameterless
				// constructor; without one, the default document is used.
				ConstructorInfo defaultConstructor = docType.GetConstructor(new Type[0]);
				if (defaultConstructor == null)
					return CreateDefaultPrintDocument();

				// Only the type is chosen here; nothing past the root element name is read into
				// the new instance.
				return (C1PrintDocument)defaultConstructor.Invoke(null);
			}
			catch
			{
			}
			return CreateDefaultPrintDocument();
		}
		#endregion

		#region InitializeContextMenu

		private void InitializeContextMenu()
		{
			// Each item is built once with its click handler and tag; OnContextMenuOpening later
			// decides which items are shown.
			contextMenuItems = new Dictionary<ContextMenuKey, ToolStripItem>();

			ToolStripItem item;

			// Menus start with the Flat image set; UpdateToolImages swaps the images later.
			ImageSetEnum imageType = ImageSetEnum.Flat;

			System.Drawing.Image im = FenleVelAction.GetImage(imageType, FenleVelActionEnum.SelectTextTool); 
			// Every image is kept in menuImages so that Dispose can release it.
			menuImages.Add(im);
			item = new ToolStripMenuItem(Strings.PreviewPane.ContextMenu.SelectTool, im,
				delegate(object o, System.EventArgs ea)
				{
					this.MouseMode = MouseModeEnum.Select;
				});
			item.Tag = ContextMenuTags.SelectTool;
			contextMenuItems.Add(ContextMenuKey.SelectTool, item);

			menuImages.Add(im = FenleVelAction.GetImage(imageType, FenleVelActionEnum.HandTool));
			item = new ToolStripMenuItem(Strings.PreviewPane.ContextMenu.HandTool, im,
				delegate(object o, System.EventArgs ea)
				{
					this.MouseMode = MouseModeEnum.Hand;
				});
			item.Tag = ContextMenuTags.HandTool;
			contextMenuItems.Add(ContextMenuKey.HandTool, item);

			menuImages.Add(im = FenleVelAction.GetImage(imageType, FenleVelActionEnum.ZoomInTool));
			item = new ToolStripMenuItem(Strings.PreviewPane.ContextMenu.ZoomTool, im,
				delegate(object o, System.EventArgs ea)
				{
					this.MouseMode = MouseModeEnum.Zoom;
				});
			item.Tag = ContextMenuTags.ZoomTool;
			contextMenuItems.Add(ContextMenuKey.ZoomTool, item);

			// Copy, SelectAll, DeselectAll, ZoomIn and ZoomOut have no image.
			item = new ToolStripMenuItem(Strings.PreviewPane.ContextMenu.Copy,
				null,
				delegate(object o, System.EventArgs ea)
				{
					this.CopySelectionToClipboard();
				});
			item.Tag = ContextMenuTags.Copy;
			contextMenuItems.Add(ContextMenuKey.Copy, item);

			item = new ToolStripMenuItem(Strings.PreviewPane.ContextMenu.SelectAll,
				null,				
				delegate(object o, System.EventArgs ea)
				{
					this.SelectAll();
				});
			item.Tag = ContextMenuTags.SelectAll;
			contextMenuItems.Add(ContextMenuKey.SelectAll, item);

			item = new ToolStripMenuItem(Strings.PreviewPane.ContextMenu.DeselectAll,
				null,				
				delegate(object o, System.EventArgs ea)
				{
					this.SelectionClear();
				});
			item.Tag = ContextMenuTags.DeselectAll;
			contextMenuItems.Add(ContextMenuKey.DeselectAll, item);

			menuImages.Add(im = FenleVelAction.GetImage(imageType, FenleVelActionEnum.Print));
			item = new ToolStripMenuItem(Strings.PreviewPane.ContextMenu.Print, im,
				delegate(object o, System.EventArgs ea)
				{
					this.Print();
				});
			item.Tag = ContextMenuTags.Print;
			contextMenuItems.Add(ContextMenuKey.Print, item);

			menuImages.Add(im = FenleVelAction.GetImage(imageType, FenleVelActionEnum.Find));
			item = new ToolStripMenuItem(Strings.PreviewPane.ContextMenu.Find, im,
				delegate(object o, System.EventArgs ea)
				{
					this.ShowFindPanel();
				});
			item.Tag = ContextMenuTags.Find;
			contextMenuItems.Add(ContextMenuKey.Find, item);

			item = new ToolStripMenuItem(Strings.PreviewPane.ContextMenu.ZoomIn,
				null,
				delegate(object o, System.EventArgs ea)
				{
					// Menu zooming goes through ZoomFromMenu, which zooms around the point where
					// the menu opened.
					this.ZoomFromMenu(true);
				});
			item.Tag = ContextMenuTags.ZoomIn;
			contextMenuItems.Add(ContextMenuKey.ZoomIn, item);

			item = new ToolStripMenuItem(Strings.PreviewPane.ContextMenu.ZoomOut,
				null,
				delegate(object o, System.EventArgs ea)
				{
					this.ZoomFromMenu(false);
				});
			item.Tag = ContextMenuTags.ZoomOut;
			contextMenuItems.Add(ContextMenuKey.ZoomOut, item);

			// The strip starts empty and is filled on each Opening event.
			contextMenu = new ContextMenuStrip();
			this.ContextMenuStrip = contextMenu;

			((ToolStripDropDown)contextMenu).Opening += new System.ComponentModel.CancelEventHandler(this.OnContextMenuOpening);
		}
		#endregion
		#region UpdateToolImages
		/// <summary>
		/// Refreshes the private collection of images used in preview.
		/// Does not affect the private collection of actions.
		/// </summary>
		/// <param name="imageType">
		/// The desired image type to update the con-text menu with.
		/// </param>
		internal void UpdateToolImages(ImageSetEnum imageType)
		{
			// Each lookup throws if InitializeContextMenu has not run; both constructors run it.
			ToolStripItem item = contextMenuItems[ContextMenuKey.SelectTool];

			// Each new image is appended to menuImages while earlier ones stay in the list, so
			// Dispose releases every image ever assigned.
			menuImages.Add(item.Image = FenleVelAction.GetImage(imageType, FenleVelActionEnum.SelectTextTool));

			item = contextMenuItems[ContextMenuKey.HandTool];
			menuImages.Add(item.Image = FenleVelAction.GetImage(imageType, FenleVelActionEnum.HandTool));

			item = contextMenuItems[ContextMenuKey.ZoomTool];
			menuImages.Add(item.Image = FenleVelAction.GetImage(imageType, FenleVelActionEnum.ZoomInTool));

			item = contextMenuItems[ContextMenuKey.Print];
			menuImages.Add(item.Image = FenleVelAction.GetImage(imageType, FenleVelActionEnum.Print));

			item = contextMenuItems[ContextMenuKey.Find];
			menuImages.Add(item.Image = FenleVelAction.GetImage(imageType, FenleVelActionEnum.Find));
		}
		#endregion
		#region ShowFindPanel
		private void ShowFindPanel()
		{
			// Nothing happens without an integrator. The toolbar style shows the search toolbar;
			// otherwise the search panel is shown and its text box focused, if the panel exists.
			if (this.ToolsIntegrator == null)
				return;

			if (ToolsIntegrator.TextSearchUIStyle == TextSearchUIStyle.ToolBar)
			{
				this.ToolsIntegrator.ShowSearchToolBar();
				return;
			}

			FenleVelTextSearchPanel panel = ToolsIntegrator.PreviewTextSearchPanel;
			if (panel != null)
			{
				panel.DesiredVisible = true;
				panel.SearchTextBox.Focus();
			}
		}
		#endregion
		#region ZoomFromMenu
		private void ZoomFromMenu(bool zoomIn)
		{
			// The drop-down is a top-level window, so its Left and Top are screen coordinates,
			// which are converted to client coordinates; the zero-size rectangle hands
			// ZoomToRectangle a single point.
			System.Drawing.Point pt = new System.Drawing.Point(contextMenu.Left, contextMenu.Top);
			System.Drawing.Rectangle rect = new System.Drawing.Rectangle(this.PointToClient(pt), System.Drawing.Size.Empty);
			this.ZoomToRectangle(rect, zoomIn);
		}
		#endregion
		#region OnContextMenuOpening
		/// <summary>
		/// Updates the con-text menu strip items.
		/// </summary>
		private void OnContextMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			ToolStrip strip = contextMenu;
			// The strip is rebuilt from scratch each time; while a mouse operation is in progress,
			// the method returns early and leaves the strip empty.
			strip.Items.Clear();
			if (mouseOperation != MouseOpEnum.None)
				return;

			// Every item is first enabled and unchecked, and then only the tool that matches
			// MouseMode is checked.
			foreach (ToolStripItem menuItem in contextMenuItems.Values)
			{
				menuItem.Enabled = true;
				if (menuItem is ToolStripMenuItem)
					((ToolStripMenuItem)menuItem).Checked = false;
			}

			switch (this.MouseMode)
			{
				case MouseModeEnum.Hand:
					((ToolStripMenuItem)contextMenuItems[ContextMenuKey.HandTool]).Checked = true;
					break;
				case MouseModeEnum.Select:
					((ToolStripMenuItem)contextMenuItems[ContextMenuKey.SelectTool]).Checked = true;
					break;
				case MouseModeEnum.Zoom:
					((ToolStripMenuItem)contextMenuItems[ContextMenuKey.ZoomTool]).Checked = true;
					break;
				case MouseModeEnum.None:
				default:
					break;
			}

			// Copy and DeselectAll need a selection; SelectAll and Print need a document; Find
			// needs an integrator with a search panel.
			contextMenuItems[ContextMenuKey.Copy].Enabled = this.HasSelection;
			contextMenuItems[ContextMenuKey.SelectAll].Enabled = this.Document != null;
			contextMenuItems[ContextMenuKey.DeselectAll].Enabled = this.HasSelection;
			contextMenuItems[ContextMenuKey.Find].Enabled = this.ToolsIntegrator != null
				&& this.ToolsIntegrator.PreviewTextSearchPanel != null;
			contextMenuItems[ContextMenuKey.Print].Enabled = this.Document != null;
			// Zooming in is enabled only when the zoom is strictly below the maximum, and zooming
			// out only when it is strictly above the minimum.
			contextMenuItems[ContextMenuKey.ZoomIn].Enabled = this.ZoomFactor < this.MaxZoomFactor;
			contextMenuItems[ContextMenuKey.ZoomOut].Enabled = this.ZoomFactor > this.MinZoomFactor;

			// Without an integrator every action is allowed; otherwise its AvailablePreviewActions
			// filter the items.
			FenleVelActionFlags previewActions = (this.ToolsIntegrator == null) ?
					FenleVelActionFlags.All : this.ToolsIntegrator.AvailablePreviewActions;

			// Only the Default region fills the menu. Any other region leaves it empty, so the menu
			// is not shown.
			switch (cursorRegion)
			{
				case CursorRegion.Default:
					if ((previewActions & FenleVelActionFlags.HandTool) != 0)
					{
						strip.Items.Add(contextMenuItems[ContextMenuKey.HandTool]);
					}
					if ((previewActions & FenleVelActionFlags.SelectTextTool) != 0)
					{
						strip.Items.Add(contextMenuItems[ContextMenuKey.SelectTool]);
					}
					if ((previewActions & FenleVelActionFlags.ZoomInTool) != 0)
					{
						strip.Items.Add(contextMenuItems[ContextMenuKey.ZoomTool]);
					}
					// A separator follows the tool group only if at least one tool was added.
					if (strip.Items.Count > 0) strip.Items.Add(new ToolStripSeparator());

					if ((previewActions & FenleVelActionFlags.SelectTextTool) != 0)
					{
						strip.Items.Add(contextMenuItems[ContextMenuKey.Copy]);
						strip.Items.Add(contextMenuItems[ContextMenuKey.SelectAll]);
						strip.Items.Add(contextMenuItems[ContextMenuKey.DeselectAll]);	
						strip.Items.Add(new ToolStripSeparator());
					}

					// baseItemCount records the item count before the zoom items, so a separator
					// is added only if one of them was added; with only ZoomIn allowed, the count
					// rises by one and a separator follows.
					int baseItemCount = strip.Items.Count;
					if ((previewActions & FenleVelActionFlags.ZoomIn) != 0)
					{
						strip.Items.Add(contextMenuItems[ContextMenuKey.ZoomIn]);
					}
					if ((previewActions & FenleVelActionFlags.ZoomOut) != 0)
					{
						strip.Items.Add(contextMenuItems[ContextMenuKey.ZoomOut]);
					}
					if (strip.Items.Count > baseItemCount) strip.Items.Add(new ToolStripSeparator());
					if ((previewActions & FenleVelActionFlags.Find) != 0)
					{
						strip.Items.Add(contextMenuItems[ContextMenuKey.Find]);
					}

					if ((previewActions & FenleVelActionFlags.Print) != 0)
					{
						strip.Items.Add(contextMenuItems[ContextMenuKey.Print]);
					}

					break;

				default:
					break;
			}

			// An empty strip cancels the opening, so a non-Default cursor region never shows a
			// menu.
			e.Cancel = (strip.Items.Count == 0);
			return ;
		}

		#endregion		
		#region FenleVelPane

		public FenleVelPane()
		{
			// The license request comes before any state is built.
			ProviderInfo.RequestLicense(typeof(FenleVelPane), this);
			InitializeState();
		}
		#endregion

		#region FenleVelPane(string info)
		/// <summary>
		/// Runs the same two steps as the parameterless constructor, and is hidden from code
		/// completion.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
		public FenleVelPane(string info)
		{
			ProviderInfo.RequestLicense(typeof(FenleVelPane), this);
			InitializeState();
		}
		#endregion
		#region Equality
		private static bool BytesEqual(byte[] a, byte[] b)
		{
			// Arrays of different lengths are never equal. Bytes are compared eight at a time and
			// then one at a time: 19 bytes give two blocks covering indices 0 to 15 and a tail of
			// 16 to 18. Two empty arrays are equal.
			if (a.Length != b.Length)
				return false;
			int i = 0;
			for (; i + 8 <= a.Length; i += 8)
			{
				if ((a[i] != b[i]) ||
					(a[i + 1] != b[i + 1]) ||
					(a[i + 2] != b[i + 2]) ||
					(a[i + 3] != b[i + 3]) ||
					(a[i + 4] != b[i + 4]) ||
					(a[i + 5] != b[i + 5]) ||
					(a[i + 6] != b[i + 6]) ||
					(a[i + 7] != b[i + 7])
					)
					return false;
			}
			for (; i < a.Length; i++)
			{
				if (a[i] != b[i])
					return false;
			}
			return true;
		}
		#endregion
		#region Dispose
		/// <summary>
		/// Overriden to dispose resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Managed resources are released only when disposing; each pen and the timer are set
			// to null after disposal.
			if (disposing)
			{
				currentDocument.Dispose();

				if (componentContainer != null)
				{
					componentContainer.Dispose();
					componentContainer = null;
				}
				labelFont.Dispose();

				if (borderPen != null)
				{
					borderPen.Dispose();
					borderPen = null;
				}
				if (pageEdgePen != null)
				{
					pageEdgePen.Dispose();
					pageEdgePen = null;
				}
				if (guidePen != null)
				{
					guidePen.Dispose();
					guidePen = null;
				}
				if (deferredDocumentTimer != null)
				{
					deferredDocumentTimer.Dispose();
					deferredDocumentTimer = null;
				}


				// Releases every image collected since construction, including those replaced by
				// UpdateToolImages, and then empties the list.
				foreach (Image image in menuImages)
				{
					image.Dispose();
				}
				menuImages.Clear();
			}
			// The base Panel is disposed last, which also disposes its child controls, such as the
			// scroll bars and rulers.
			base.Dispose(disposing);
		}

		#endregion
	}
}
