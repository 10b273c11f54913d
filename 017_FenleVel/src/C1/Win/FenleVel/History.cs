using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;

namespace C1.Win.FenleVel
{
	/// <summary>
	/// The view settings of a <see cref="FenleVelPane"/> that a history item restores.
	/// </summary>
	public class ViewState
	{
		private ZoomModeEnum _zoomMode;
		private double _zoomFactor;
		private bool _continuous;
		private PageLayoutEnum _pageLayout;
		private int _rows;
		private int _cols;
		private HideMarginsFlags _hideMarginsState;
		private ShowRulersFlags _showRulers;
		private bool _showPrintableArea;
		private bool _printingLayout;
		private PointF _previewScrollPosition;

		/// <summary>
		/// Makes a view state from the current settings of the pane.
		/// </summary>
		public static ViewState CreateFromPreviewPane(FenleVelPane pane)
		{
			ViewState vs = new ViewState();
			vs._zoomMode = pane.ZoomMode;
			vs._zoomFactor = pane.ZoomFactor;
			vs._continuous = pane.Continuous;
			vs._pageLayout = pane.PageLayout;
			vs._rows = pane.Rows;
			vs._cols = pane.Cols;
			vs._hideMarginsState = pane.HideMarginsState;
			vs._showRulers = pane.ShowRulers;
			vs._showPrintableArea = pane.ShowPrintableArea;
			vs._printingLayout = pane.PrintingLayout;
			vs._previewScrollPosition = pane.PreviewScrollPosition;
			return vs;
		}

		/// <summary>
		/// Applies the view settings (the scroll position aside) to the pane.
		/// </summary>
		public void CopyToPreviewPane(FenleVelPane pane)
		{
			pane.Continuous = _continuous;
			pane.PageLayout = _pageLayout;
			if (_pageLayout == PageLayoutEnum.Custom)
			{
				pane.Rows = _rows;
				pane.Cols = _cols;
			}
			pane.HideMarginsState = _hideMarginsState;
			pane.ShowRulers = _showRulers;
			pane.ShowPrintableArea = _showPrintableArea;
			pane.PrintingLayout = _printingLayout;
			pane.ZoomMode = _zoomMode;
			if (_zoomMode == ZoomModeEnum.Custom)
				pane.ZoomFactor = _zoomFactor;
		}

		/// <summary>Gets the zoom factor.</summary>
		public double ZoomFactor { get { return _zoomFactor; } internal set { _zoomFactor = value; } }

		/// <summary>Gets the scroll position.</summary>
		public PointF PreviewScrollPosition { get { return _previewScrollPosition; } }

		public override bool Equals(object obj)
		{
			ViewState vs = obj as ViewState;
			return vs != null && vs._zoomMode == _zoomMode && vs._zoomFactor == _zoomFactor && vs._continuous == _continuous
				&& vs._pageLayout == _pageLayout && vs._rows == _rows && vs._cols == _cols
				&& vs._hideMarginsState == _hideMarginsState && vs._showRulers == _showRulers
				&& vs._showPrintableArea == _showPrintableArea && vs._printingLayout == _printingLayout
				&& vs._previewScrollPosition == _previewScrollPosition;
		}

		public override int GetHashCode()
		{
			return _zoomFactor.GetHashCode() ^ _previewScrollPosition.GetHashCode() ^ (int)_pageLayout;
		}

		public static bool operator ==(ViewState a, ViewState b)
		{
			return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
		}

		public static bool operator !=(ViewState a, ViewState b)
		{
			return !(a == b);
		}
	}

	/// <summary>
	/// One step of the view history of a <see cref="FenleVelPane"/>.
	/// </summary>
	public class ViewHistoryItem
	{
		internal ViewHistoryItemCollection Owner;

		/// <summary>Gets or sets the view settings the item restores.</summary>
		public ViewState ViewState { get; set; }

		/// <summary>Gets or sets the document the item belongs to.</summary>
		public VisitedDocument VisitedDocument { get; set; }

		/// <summary>Gets or sets the action that made the item.</summary>
		public HistorySavedActionsEnum UserAction { get; set; }

		/// <summary>Gets or sets the text shown for the item.</summary>
		public string Caption { get; set; }

		/// <summary>Gets the pane that owns the item.</summary>
		public FenleVelPane Pane { get { return Owner == null ? null : Owner.Pane; } }

		/// <summary>Gets the index of the item in the history.</summary>
		public int Index { get { return Owner == null ? -1 : Owner.IndexOf(this); } }

		/// <summary>
		/// Records a zoom change made while the item is current.
		/// </summary>
		internal void UpdateZoom(double zoomFactor)
		{
			if (ViewState != null)
				ViewState.ZoomFactor = zoomFactor;
		}

		public override string ToString()
		{
			return Caption;
		}
	}

	/// <summary>
	/// The view history of a <see cref="FenleVelPane"/>.
	/// </summary>
	public class ViewHistoryItemCollection : ReadOnlyCollection<ViewHistoryItem>
	{
		internal readonly FenleVelPane Pane;

		internal ViewHistoryItemCollection(FenleVelPane pane)
			: base(new System.Collections.Generic.List<ViewHistoryItem>())
		{
			Pane = pane;
		}

		internal void D_Add(ViewHistoryItem item)
		{
			item.Owner = this;
			Items.Add(item);
		}

		/// <summary>
		/// Removes the item at the index.
		/// </summary>
		public void RemoveAt(int index)
		{
			Items[index].Owner = null;
			Items.RemoveAt(index);
		}
	}

	/// <summary>
	/// A document shown in a <see cref="FenleVelPane"/> that the history can return to.
	/// </summary>
	public class VisitedDocument
	{
		internal VisitedDocumentCollection Owner;

		/// <summary>Gets or sets the caption of the document.</summary>
		public string DocumentCaption { get; set; }

		/// <summary>Gets or sets whether the caption was made up by the pane.</summary>
		public bool HasAutoDocumentCaption { get; set; }

		/// <summary>Gets or sets the action that opened the document.</summary>
		public HistorySavedActionsEnum UserAction { get; set; }

		/// <summary>Gets or sets where the document is kept.</summary>
		public VisitedDocumentStorage Storage { get; set; }

		/// <summary>Gets the pane that owns the document.</summary>
		public FenleVelPane Pane { get { return Owner == null ? null : Owner.Pane; } }

		/// <summary>Gets the index of the document in the list of visited documents.</summary>
		public int Index { get { return Owner == null ? -1 : Owner.IndexOf(this); } }

		/// <summary>
		/// Gets the caption with the action that opened the document, unless that was a plain open.
		/// </summary>
		public string GetFullDocumentCaption()
		{
			if (UserAction == HistorySavedActionsEnum.DocumentOpen || UserAction == HistorySavedActionsEnum.None)
				return DocumentCaption;
			return string.Format("{0} ({1})", DocumentCaption, UserAction);
		}

		public override string ToString()
		{
			return GetFullDocumentCaption();
		}
	}

	/// <summary>
	/// The documents a <see cref="FenleVelPane"/> has shown.
	/// </summary>
	public class VisitedDocumentCollection : ReadOnlyCollection<VisitedDocument>
	{
		internal readonly FenleVelPane Pane;

		internal VisitedDocumentCollection(FenleVelPane pane)
			: base(new System.Collections.Generic.List<VisitedDocument>())
		{
			Pane = pane;
		}

		internal void D_Add(VisitedDocument item)
		{
			item.Owner = this;
			Items.Add(item);
		}

		/// <summary>
		/// Removes the document at the index and drops what its storage holds.
		/// </summary>
		public void RemoveAt(int index)
		{
			VisitedDocument doc = Items[index];
			doc.Owner = null;
			if (doc.Storage != null)
				doc.Storage.Dispose();
			Items.RemoveAt(index);
		}
	}

	/// <summary>
	/// Keeps a visited document (in memory, in a temporary file or as user data) and makes it anew.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class VisitedDocumentStorage : IDisposable
	{
		/// <summary>
		/// How an image page is written: as a bitmap or as a metafile.
		/// </summary>
		public enum ImageSerializationType { Bitmap = 0, Metafile = 1 }

		/// <summary>Gets or sets the temporary file holding the document.</summary>
		public string TempFile { get; set; }

		/// <summary>Gets or sets the bytes of the document.</summary>
		public byte[] MemoryData { get; set; }

		/// <summary>Gets or sets the data the user saved for the document.</summary>
		public object UserData { get; set; }

		/// <summary>Gets or sets the pane that asks the user to load the document.</summary>
		public FenleVelPane Preview { get; set; }

		/// <summary>
		/// Makes the document from what is stored.
		/// </summary>
		public object CreateDocument()
		{
			if (TempFile != null)
			{
				using (Stream stream = new FileStream(TempFile, FileMode.Open, FileAccess.Read))
					return CreateDocument(stream);
			}
			if (MemoryData != null)
			{
				using (MemoryStream stream = new MemoryStream(MemoryData))
					return CreateDocument(stream);
			}
			if (Preview != null)
			{
				object document = null;
				Preview.OnLoadVisitedDocument(UserData, ref document);
				return document;
			}
			return null;
		}

		/// <summary>
		/// Makes the document from the stream.
		/// </summary>
		protected abstract object CreateDocument(Stream stream);

		/// <summary>
		/// Deletes the temporary file.
		/// </summary>
		public void Dispose()
		{
			if (TempFile != null && File.Exists(TempFile))
				File.Delete(TempFile);
			TempFile = null;
			MemoryData = null;
		}
	}
}
