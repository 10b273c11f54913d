using System;

namespace C1.Win.FenleVel
{
	/// <summary>
	/// The kinds of user actions that can be saved in the preview history.
	/// </summary>
	[Flags]
	public enum HistorySavedActionsEnum
	{
		None = 0,
		ZoomFactor = 0x1,
		ZoomMode = 0x2,
		Zoom = ZoomFactor | ZoomMode,
		Scroll = 0x4,
		Cols = 0x8,
		Rows = 0x10,
		Continuous = 0x20,
		HideMarginsState = 0x40,
		PageLayout = 0x80,
		PrinterSettings = 0x100,
		PrintingLayout = 0x200,
		ShowPrintableArea = 0x400,
		ShowRulers = 0x800,
		StartPageChange = 0x1000,
		HyperlinkJump = 0x2000,
		TextSearch = 0x4000,
		DocumentOpen = 0x10000,
		DocumentChangeMargins = 0x20000,
		DocumentChangePageSettings = 0x40000,
		DocumentReflow = 0x80000,
		DocumentAction = DocumentOpen | DocumentChangeMargins | DocumentChangePageSettings | DocumentReflow,
	}

	/// <summary>
	/// Which margin is meant.
	/// </summary>
	public enum MarginIndexEnum { None, Left, Right, Top, Bottom, Vertical }

	/// <summary>
	/// Which margins the user can hide.
	/// </summary>
	[Flags]
	public enum HideMarginsFlags { None = 0, Horizontal = 1, Vertical = 2, All = Horizontal | Vertical }

	/// <summary>
	/// Which rulers are shown.
	/// </summary>
	[Flags]
	public enum ShowRulersFlags { None = 0, Horizontal = 1, Vertical = 2, All = Horizontal | Vertical }

	/// <summary>
	/// How the pages change.
	/// </summary>
	public enum PagesChangeTypeEnum { Reset, PageAppended, PageAdded, PageChanged, PageDeleted, PageMoved }

	/// <summary>
	/// How the zoom factor is chosen.
	/// </summary>
	public enum ZoomModeEnum { Custom, ActualSize, PageWidth, TextWidth, WholePage }

	/// <summary>
	/// How pages are laid out.
	/// </summary>
	public enum PageLayoutEnum { Normal, SinglePage, Facing, Custom, Grid }

	/// <summary>
	/// What the left mouse button does in the pane.
	/// </summary>
	public enum MouseModeEnum { None, Hand, Select, Zoom, ZoomOut }

	/// <summary>
	/// The units of the rulers.
	/// </summary>
	public enum RulerUnits { Default, Metric, Imperial }

	/// <summary>
	/// Where the visited documents of the history are kept.
	/// </summary>
	public enum VisitedDocumentStorageEnum { Memory, File, User }

	/// <summary>
	/// How text search is offered: a panel or a tool bar.
	/// </summary>
	public enum TextSearchUIStyle { Panel, ToolBar }

	/// <summary>
	/// The image set of the tool bars.
	/// </summary>
	public enum ImageSetEnum { Classic, XP, Flat }

	/// <summary>
	/// The groups of preview actions offered to the user.
	/// </summary>
	[Flags]
	public enum FenleVelActionFlags
	{
		None = 0,
		FileOpen = 0x1,
		FileSave = 0x2,
		PageSetup = 0x4,
		Print = 0x8,
		Reflow = 0x10,
		File = FileOpen | FileSave | PageSetup | Print | Reflow,
		PageView = 0x20,
		Navigation = 0x40,
		HandTool = 0x80,
		SelectTextTool = 0x100,
		Find = 0x200,
		Text = HandTool | SelectTextTool | Find,
		ZoomInTool = 0x400,
		ZoomIn = 0x800,
		ZoomOut = 0x1000,
		Zoom = ZoomInTool | ZoomIn | ZoomOut,
		Search = 0x2000,
		All = File | PageView | Navigation | Text | Zoom | Search,
	}

	/// <summary>
	/// The preview actions; a tool strip item names one in its Tag ("FenleVelActionEnum.Name").
	/// </summary>
	public enum FenleVelActionEnum
	{
		None,
		FileOpen, FileSave, Print, PageSetup, Reflow,
		PageSingle, PageContinuous, PageFacing, PageFacingContinuous,
		GoFirst, GoPrev, GoNext, GoLast, GoPageNumber, GoPageCount, GoPageLabel, HistoryPrev, HistoryNext,
		HandTool, SelectTextTool, ZoomInTool, ZoomOutTool, ZoomIn, ZoomOut, ZoomFactor,
		Find, SearchLabel, SearchText, SearchNext, SearchPrevious, MatchCase, MatchWholeWord, CloseSearch,
		Stop,
	}

	internal enum RubberDrawOp { Begin, Draw, Erase, End }

	internal enum MouseOpEnum { None, Drag, Pan, Select, ZoomIn, ZoomOut, MarginResize }

	/// <summary>
	/// The pane tests HideShowMargins, ResizeMargins and ResizeMarginVert (left and right) as flags
	/// of the operations under them.
	/// </summary>
	internal enum CursorOpEnum
	{
		None = 0,
		HideShowMargins = 0x10, HideMarginsAll, HideMarginsHorz, HideMarginsVert, ShowMarginsAll, ShowMarginsHorz, ShowMarginsVert,
		ResizeMargins = 0x20, ResizeMarginTop, ResizeMarginBottom,
		ResizeMarginVert = 0x40, ResizeMarginLeft = ResizeMargins | ResizeMarginVert | 1, ResizeMarginRight,
	}

	[Flags]
	internal enum WorldDirectionFlags
	{
		None = 0, North = 1, South = 2, East = 4, West = 8,
		NorthEast = North | East, NorthWest = North | West, SouthEast = South | East, SouthWest = South | West,
	}

	public delegate void HyperlinkEventHandler(object sender, HyperlinkEventArgs e);
	public delegate void HyperlinkJumpEventHandler(object sender, HyperlinkJumpEventArgs e);
	public delegate void HyperlinkMouseEventHandler(object sender, HyperlinkMouseEventArgs e);
	public delegate void VisitedDocumentAddingEventHandler(object sender, VisitedDocumentAddingEventArgs e);
	public delegate void SaveVisitedDocumentEventHandler(object sender, SaveVisitedDocumentEventArgs e);
	public delegate void LoadVisitedDocumentEventHandler(object sender, LoadVisitedDocumentEventArgs e);
	public delegate void HistoryItemAddingEventHandler(object sender, HistoryItemAddingEventArgs e);
	public delegate void FormsUserActionEventHandler(object sender, FormsUserActionEventArgs e);
	public delegate void DocumentActionEventHandler(object sender, DocumentActionEventArgs e);
	public delegate void UserActionEventHandler(object sender, UserActionEventArgs e);
	public delegate void PreviewPrintEventHandler(object sender, PreviewPrintEventArgs e);
	public delegate void PagesChangeEventHandler(object sender, PagesChangeEventArgs e);
}

/// <summary>
/// How the pane comes by its printer settings: never, anew each time, or once when first needed
/// (the default, None); NoPrinting turns printing off.
/// </summary>
internal enum PaneContext { DoNotActivate, SaveAndReset, KeepActive, NoPrinting, None = KeepActive }
