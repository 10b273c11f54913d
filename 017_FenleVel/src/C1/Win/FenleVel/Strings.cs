/*
 * Supplies every user-visible text of the preview controls as a static property, grouped into
 * nested classes by feature: history entries, toolbar tooltips, context menu items, margin
 * tooltips, messages, and search and zoom labels. Each getter hands its key and English default to
 * S, which asks StringsManager for the text tied to the Strings type. Nothing is cached here, so
 * every read repeats the lookup. The two attribute classes at the end let designer descriptions
 * and categories use the same Strings type.
 */
using System;
using System.Reflection;
using C1.Win.Localization;

namespace C1.Win.FenleVel
{
	/// <summary>
	/// The texts of the preview controls. Each is looked up by its key ("Group.Name") in the
	/// localized resources (StringsManager), else the English text here is used.
	/// </summary>
	public static class Strings
	{
		/// <summary>
		/// Every getter goes through here. Keys are literals, not built from the property names, so
		/// renaming a property keeps its key. Changing a key means changing it in the localized
		/// resources as well.
		/// </summary>
		private static string S(string key, string text)
		{
			return StringsManager.GetString(typeof(Strings), key, text, null);
		}

		public static class DocumentHandler
		{
			/// <summary>
			/// A plain sentence with no placeholders, unlike the format strings further down.
			/// </summary>
			public static string CannotAssignPageSettings { get { return S("DocumentHandler.CannotAssignPageSettings", "Page settings cannot be assigned to this document."); } }
		}

		public static class Export
		{
			public static string DefaultProviderDesc { get { return S("Export.DefaultProviderDesc", "The export format used by default."); } }
			/// <summary>
			/// A format string: {0} sits where the exporter's name reads in the English text, so a
			/// translation must keep exactly one {0}.
			/// </summary>
			public static string OptionsForExporterFmt { get { return S("Export.OptionsForExporterFmt", "Options of the {0} exporter."); } }
		}

		public static class Global
		{
			/// <summary>
			/// Unlike the other texts, this is a file extension with its leading dot, not a
			/// sentence.
			/// </summary>
			public static string DotC1mdx { get { return S("Global.DotC1mdx", ".c1mdx"); } }
			/// <summary>
			/// The parentheses set this and Unknown apart from real names shown in the same place.
			/// </summary>
			public static string None { get { return S("Global.None", "(none)"); } }
			public static string Unknown { get { return S("Global.Unknown", "(unknown)"); } }
		}

		/// <summary>
		/// Texts for the navigation history. Most take one value in {0}, for example "{0} rows"
		/// with 3 gives "3 rows". The True/False pairs give the text for each state of a switch.
		/// </summary>
		public static class History
		{
			public static string Cols { get { return S("History.Cols", "{0} columns"); } }
			public static string ContinuousFalse { get { return S("History.ContinuousFalse", "Single page view"); } }
			public static string ContinuousTrue { get { return S("History.ContinuousTrue", "Continuous view"); } }
			public static string DocumentOpen { get { return S("History.DocumentOpen", "Open {0}"); } }
			public static string DocumentOpenNoCaption { get { return S("History.DocumentOpenNoCaption", "Open document"); } }
			/// <summary>
			/// {0} takes the state shown after the colon; the text itself does not format it.
			/// </summary>
			public static string HideMarginsState { get { return S("History.HideMarginsState", "Margins hidden: {0}"); } }
			public static string HyperlinkJump { get { return S("History.HyperlinkJump", "Go to {0}"); } }
			/// <summary>
			/// This and MaxVisitedLimit both state a lower bound of 1.
			/// </summary>
			public static string MaxHistoryLimit { get { return S("History.MaxHistoryLimit", "The history length must be at least 1."); } }
			public static string MaxVisitedLimit { get { return S("History.MaxVisitedLimit", "The number of visited documents must be at least 1."); } }
			public static string PageLayout { get { return S("History.PageLayout", "Page layout: {0}"); } }
			public static string PrinterSettings { get { return S("History.PrinterSettings", "Printer: {0}"); } }
			public static string PrintingLayoutFalse { get { return S("History.PrintingLayoutFalse", "Screen layout"); } }
			public static string PrintingLayoutTrue { get { return S("History.PrintingLayoutTrue", "Printing layout"); } }
			public static string Rows { get { return S("History.Rows", "{0} rows"); } }
			public static string Scroll { get { return S("History.Scroll", "Scroll"); } }
			public static string ShowPrintableAreaFalse { get { return S("History.ShowPrintableAreaFalse", "Hide printable area"); } }
			public static string ShowPrintableAreaTrue { get { return S("History.ShowPrintableAreaTrue", "Show printable area"); } }
			public static string ShowRulers { get { return S("History.ShowRulers", "Rulers: {0}"); } }
			public static string StartPageChange { get { return S("History.StartPageChange", "Page {0}"); } }
			/// <summary>
			/// {0} stands in for whatever distinguishes an unnamed document in the caption.
			/// </summary>
			public static string UnnamedDocumentCaption { get { return S("History.UnnamedDocumentCaption", "Document {0}"); } }
			/// <summary>
			/// The P0 format multiplies by 100 and shows no decimals, so 0.75 gives 75 with the
			/// culture's percent sign and spacing.
			/// </summary>
			public static string Zoom { get { return S("History.Zoom", "Zoom {0:P0}"); } }
			public static string ZoomMode { get { return S("History.ZoomMode", "Zoom: {0}"); } }
		}

		/// <summary>
		/// Tooltips of the toolbar buttons; none of them take arguments.
		/// </summary>
		public static class PreviewAction
		{
			public static string ToolTipCloseSearch { get { return S("PreviewAction.ToolTipCloseSearch", "Close search"); } }
			public static string ToolTipFileOpen { get { return S("PreviewAction.ToolTipFileOpen", "Open"); } }
			public static string ToolTipFileSave { get { return S("PreviewAction.ToolTipFileSave", "Save"); } }
			public static string ToolTipFind { get { return S("PreviewAction.ToolTipFind", "Find"); } }
			public static string ToolTipGoToFirstPage { get { return S("PreviewAction.ToolTipGoToFirstPage", "First page"); } }
			public static string ToolTipGoToNextPage { get { return S("PreviewAction.ToolTipGoToNextPage", "Next page"); } }
			public static string ToolTipGoToPrevPage { get { return S("PreviewAction.ToolTipGoToPrevPage", "Previous page"); } }
			/// <summary>
			/// Named ToolTipGotoLastPage, with a lower-case "to" unlike its neighbours; its key
			/// repeats that spelling, so both must stay the same.
			/// </summary>
			public static string ToolTipGotoLastPage { get { return S("PreviewAction.ToolTipGotoLastPage", "Last page"); } }
			public static string ToolTipHistoryNext { get { return S("PreviewAction.ToolTipHistoryNext", "Forward"); } }
			public static string ToolTipHistoryPrev { get { return S("PreviewAction.ToolTipHistoryPrev", "Back"); } }
			public static string ToolTipMatchCase { get { return S("PreviewAction.ToolTipMatchCase", "Match case"); } }
			public static string ToolTipMatchWholeWord { get { return S("PreviewAction.ToolTipMatchWholeWord", "Match whole word"); } }
			public static string ToolTipPageNo { get { return S("PreviewAction.ToolTipPageNo", "Page number"); } }
			public static string ToolTipPageSetup { get { return S("PreviewAction.ToolTipPageSetup", "Page setup"); } }
			public static string ToolTipPrint { get { return S("PreviewAction.ToolTipPrint", "Print"); } }
			public static string ToolTipReflow { get { return S("PreviewAction.ToolTipReflow", "Reflow"); } }
			public static string ToolTipSearchNext { get { return S("PreviewAction.ToolTipSearchNext", "Find next"); } }
			public static string ToolTipSearchPrevious { get { return S("PreviewAction.ToolTipSearchPrevious", "Find previous"); } }
			public static string ToolTipToolHand { get { return S("PreviewAction.ToolTipToolHand", "Hand tool"); } }
			public static string ToolTipToolTextSelect { get { return S("PreviewAction.ToolTipToolTextSelect", "Text select tool"); } }
			public static string ToolTipToolZoomIn { get { return S("PreviewAction.ToolTipToolZoomIn", "Zoom in tool"); } }
			public static string ToolTipToolZoomOut { get { return S("PreviewAction.ToolTipToolZoomOut", "Zoom out tool"); } }
			public static string ToolTipViewContinuous { get { return S("PreviewAction.ToolTipViewContinuous", "Continuous view"); } }
			public static string ToolTipViewFacing { get { return S("PreviewAction.ToolTipViewFacing", "Facing pages"); } }
			public static string ToolTipViewFacingContinuous { get { return S("PreviewAction.ToolTipViewFacingContinuous", "Facing continuous"); } }
			public static string ToolTipViewSinglePage { get { return S("PreviewAction.ToolTipViewSinglePage", "Single page"); } }
			public static string ToolTipZoomFactor { get { return S("PreviewAction.ToolTipZoomFactor", "Zoom factor"); } }
			public static string ToolTipZoomIn { get { return S("PreviewAction.ToolTipZoomIn", "Zoom in"); } }
			public static string ToolTipZoomOut { get { return S("PreviewAction.ToolTipZoomOut", "Zoom out"); } }
		}

		public static class PreviewFileActions
		{
			/// <summary>
			/// A file dialog filter: description and pattern alternate, separated by '|', and
			/// patterns within one entry are separated by ';'. There are two entries here: the
			/// three document extensions, and all files. A translation must keep the pipes and
			/// patterns, because the dialog rejects a filter whose parts don't pair up.
			/// </summary>
			public static string C1dFileFilter { get { return S("PreviewFileActions.C1dFileFilter", "Documents (*.c1d;*.c1dx;*.c1mdx)|*.c1d;*.c1dx;*.c1mdx|All files (*.*)|*.*"); } }
		}

		public static class PreviewPane
		{
			/// <summary>
			/// The event name is written into the text, so this message and
			/// SaveVisitedDocEventNotDefined must follow a rename of those events by hand.
			/// </summary>
			public static string LoadVisitedDocEventNotDefined { get { return S("PreviewPane.LoadVisitedDocEventNotDefined", "The LoadVisitedDocument event must be handled to load a visited document kept as user data."); } }
			/// <summary>
			/// A short message with no placeholders.
			/// </summary>
			public static string PaneIsBusy { get { return S("PreviewPane.PaneIsBusy", "The preview pane is busy."); } }
			public static string SaveVisitedDocEventNotDefined { get { return S("PreviewPane.SaveVisitedDocEventNotDefined", "The SaveVisitedDocument event must be handled to keep a visited document as user data."); } }
			/// <summary>
			/// Two placeholders: {0} for the page and {1} for the page count, so 3 and 12 give
			/// "Page 3 of 12". A translation may move them within the text but not swap them.
			/// </summary>
			public static string ScrollPageOfPagesFmt { get { return S("PreviewPane.ScrollPageOfPagesFmt", "Page {0} of {1}"); } }

			/// <summary>
			/// A group nested one level deeper, so its keys have three parts:
			/// "PreviewPane.ContextMenu.Name".
			/// </summary>
			public static class ContextMenu
			{
				public static string Copy { get { return S("PreviewPane.ContextMenu.Copy", "Copy"); } }
				public static string DeselectAll { get { return S("PreviewPane.ContextMenu.DeselectAll", "Deselect all"); } }
				public static string Find { get { return S("PreviewPane.ContextMenu.Find", "Find..."); } }
				public static string HandTool { get { return S("PreviewPane.ContextMenu.HandTool", "Hand tool"); } }
				public static string Print { get { return S("PreviewPane.ContextMenu.Print", "Print..."); } }
				public static string SelectAll { get { return S("PreviewPane.ContextMenu.SelectAll", "Select all"); } }
				public static string SelectTool { get { return S("PreviewPane.ContextMenu.SelectTool", "Text select tool"); } }
				public static string ZoomIn { get { return S("PreviewPane.ContextMenu.ZoomIn", "Zoom in"); } }
				public static string ZoomOut { get { return S("PreviewPane.ContextMenu.ZoomOut", "Zoom out"); } }
				public static string ZoomTool { get { return S("PreviewPane.ContextMenu.ZoomTool", "Zoom tool"); } }
			}
		}

		/// <summary>
		/// Tooltips for the page margins. The Horz texts name the top and bottom margins and the
		/// Vert texts name the left and right ones. Each hide or show text has a Click form and a
		/// DoubleClick form.
		/// </summary>
		public static class PreviewPaneToolTips
		{
			public static string DoubleClickToHideMarginsAll { get { return S("PreviewPaneToolTips.DoubleClickToHideMarginsAll", "Double-click to hide margins"); } }
			public static string DoubleClickToHideMarginsHorz { get { return S("PreviewPaneToolTips.DoubleClickToHideMarginsHorz", "Double-click to hide the top and bottom margins"); } }
			public static string DoubleClickToHideMarginsVert { get { return S("PreviewPaneToolTips.DoubleClickToHideMarginsVert", "Double-click to hide the left and right margins"); } }
			public static string DoubleClickToShowMarginsAll { get { return S("PreviewPaneToolTips.DoubleClickToShowMarginsAll", "Double-click to show margins"); } }
			public static string DoubleClickToShowMarginsHorz { get { return S("PreviewPaneToolTips.DoubleClickToShowMarginsHorz", "Double-click to show the top and bottom margins"); } }
			public static string DoubleClickToShowMarginsVert { get { return S("PreviewPaneToolTips.DoubleClickToShowMarginsVert", "Double-click to show the left and right margins"); } }
			public static string HideMarginsAll { get { return S("PreviewPaneToolTips.HideMarginsAll", "Click to hide margins"); } }
			public static string HideMarginsHorz { get { return S("PreviewPaneToolTips.HideMarginsHorz", "Click to hide the top and bottom margins"); } }
			public static string HideMarginsVert { get { return S("PreviewPaneToolTips.HideMarginsVert", "Click to hide the left and right margins"); } }
			/// <summary>
			/// The four Resize texts differ only in which edge they name.
			/// </summary>
			public static string ResizeMarginBottom { get { return S("PreviewPaneToolTips.ResizeMarginBottom", "Drag to change the bottom margin"); } }
			public static string ResizeMarginLeft { get { return S("PreviewPaneToolTips.ResizeMarginLeft", "Drag to change the left margin"); } }
			public static string ResizeMarginRight { get { return S("PreviewPaneToolTips.ResizeMarginRight", "Drag to change the right margin"); } }
			public static string ResizeMarginTop { get { return S("PreviewPaneToolTips.ResizeMarginTop", "Drag to change the top margin"); } }
			public static string ShowMarginsAll { get { return S("PreviewPaneToolTips.ShowMarginsAll", "Click to show margins"); } }
			public static string ShowMarginsHorz { get { return S("PreviewPaneToolTips.ShowMarginsHorz", "Click to show the top and bottom margins"); } }
			public static string ShowMarginsVert { get { return S("PreviewPaneToolTips.ShowMarginsVert", "Click to show the left and right margins"); } }
		}

		/// <summary>
		/// Designer descriptions, pane captions and one error text for the print preview control.
		/// </summary>
		public static class PrintPreviewControl
		{
			public static string DescriptionItemVisible { get { return S("PrintPreviewControl.DescriptionItemVisible", "Whether the item is visible."); } }
			public static string DescriptionToolbarVisible { get { return S("PrintPreviewControl.DescriptionToolbarVisible", "Whether the tool bar is visible."); } }
			public static string OutlineViewCaption { get { return S("PrintPreviewControl.OutlineViewCaption", "Outline"); } }
			public static string ThumbnailViewCaption { get { return S("PrintPreviewControl.ThumbnailViewCaption", "Pages"); } }
			public static string UnknownToolStripItem { get { return S("PrintPreviewControl.UnknownToolStripItem", "The tool strip item is unknown."); } }
		}

		/// <summary>
		/// Captions and texts for message boxes, from plain messages up to critical errors.
		/// </summary>
		public static class ShowMessage
		{
			public static string CannotOpenFile { get { return S("ShowMessage.CannotOpenFile", "The file cannot be opened."); } }
			public static string CriticalCaption { get { return S("ShowMessage.CriticalCaption", "Critical error"); } }
			public static string ErrorCaption { get { return S("ShowMessage.ErrorCaption", "Error"); } }
			/// <summary>
			/// "{0}" passes a value through unchanged; a translation can add words around it.
			/// </summary>
			public static string ExceptionFmt { get { return S("ShowMessage.ExceptionFmt", "{0}"); } }
			/// <summary>
			/// "\n" is a C# escape, so the two values print on separate lines.
			/// </summary>
			public static string ExceptionInnerExceptionFmt { get { return S("ShowMessage.ExceptionInnerExceptionFmt", "{0}\n{1}"); } }
			public static string MessageCaption { get { return S("ShowMessage.MessageCaption", "Message"); } }
			public static string WarningCaption { get { return S("ShowMessage.WarningCaption", "Warning"); } }
		}

		public static class TextSearch
		{
			/// <summary>
			/// Takes the count in {0}, so 3 gives "3 instances found". NoInstancesFound covers zero
			/// as a separate sentence with no placeholder.
			/// </summary>
			public static string InstancesFoundFmt { get { return S("TextSearch.InstancesFoundFmt", "{0} instances found"); } }
			public static string NoInstancesFound { get { return S("TextSearch.NoInstancesFound", "No instances found"); } }
		}

		public static class Thumbnails
		{
			/// <summary>
			/// Shows only the value in {0}; UnknownPage gives "?" in its place.
			/// </summary>
			public static string PageFmt { get { return S("Thumbnails.PageFmt", "{0}"); } }
			public static string UnknownPage { get { return S("Thumbnails.UnknownPage", "?"); } }
		}

		public static class ToolsIntegrator
		{
			public static string LabelFind { get { return S("ToolsIntegrator.LabelFind", "Find:"); } }
			public static string LabelMatchCase { get { return S("ToolsIntegrator.LabelMatchCase", "Match case"); } }
			public static string LabelMatchWholeWord { get { return S("ToolsIntegrator.LabelMatchWholeWord", "Whole word"); } }
			public static string LabelPage { get { return S("ToolsIntegrator.LabelPage", "Page"); } }
			/// <summary>
			/// Only the tail of a page counter: {0} takes the total, so 12 gives "of 12". LabelPage
			/// supplies the word in front.
			/// </summary>
			public static string OfPagesFmt { get { return S("ToolsIntegrator.OfPagesFmt", "of {0}"); } }
			public static string ZoomItemActualSize { get { return S("ToolsIntegrator.ZoomItemActualSize", "Actual size"); } }
			public static string ZoomItemPageWidth { get { return S("ToolsIntegrator.ZoomItemPageWidth", "Page width"); } }
			public static string ZoomItemTextWidth { get { return S("ToolsIntegrator.ZoomItemTextWidth", "Text width"); } }
			public static string ZoomItemWholePage { get { return S("ToolsIntegrator.ZoomItemWholePage", "Whole page"); } }
			/// <summary>
			/// In a custom format, "%" multiplies by 100 and puts the culture's percent symbol
			/// exactly where it is written, so 1.25 gives "125%". ZoomPercentTextFmt uses the same
			/// pattern.
			/// </summary>
			public static string ZoomPercentItemFmt { get { return S("ToolsIntegrator.ZoomPercentItemFmt", "{0:0%}"); } }
			public static string ZoomPercentTextFmt { get { return S("ToolsIntegrator.ZoomPercentTextFmt", "{0:0%}"); } }
		}
	}

	/// <summary>
	/// A description looked up in <see cref="Strings"/> by key.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	internal class C1DescriptionAttribute : C1.Win.Localization.C1DescriptionAttribute
	{
		/// <summary>
		/// Passes typeof(Strings) together with the key and the English description to the base
		/// attribute, tying the description to this class's texts.
		/// </summary>
		public C1DescriptionAttribute(string key, string description)
			: base(typeof(Strings), key, description)
		{
		}
	}

	/// <summary>
	/// A category looked up in <see cref="Strings"/>.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	internal class C1CategoryAttribute : C1.Win.Localization.C1CategoryAttribute
	{
		/// <summary>
		/// With only a name, the category name itself is all the base attribute receives besides
		/// typeof(Strings).
		/// </summary>
		public C1CategoryAttribute(string categoryName)
			: base(typeof(Strings), categoryName)
		{
		}

		/// <summary>
		/// With a key, the lookup key and the default category name can differ.
		/// </summary>
		public C1CategoryAttribute(string key, string categoryName)
			: base(typeof(Strings), key, categoryName)
		{
		}
	}
}
