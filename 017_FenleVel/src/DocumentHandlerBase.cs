using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.ComponentModel;
using C1.FenleVel;
using C1.Win.FenleVel;

/// <summary>
/// An internal interface providing standard handling methods for different types of
/// documents viewable in FenleVel.
/// </summary>
internal abstract class DocumentHandlerBase : IDisposable
{
	public abstract object Document { get; }
	public abstract PageSettings DefaultPageSettings { get; set; }
	public abstract bool IsPrintable { get; }

	public abstract void LoadPages();
	public abstract bool IsReadyToLayout
	{
		get;
	}
	public abstract void Rebuild();
	public abstract bool SetMargin(MarginIndexEnum marginId, float marginValue);
	public abstract void GetPageLayout(int index, out SizeF displayRectSize, out RectangleF pageRect, out float extraHP, out float extraFP);
	protected abstract Type GetStorageType();
	/// <summary>
	/// Saves document in storage provided, using the same format
	/// as the source document.
	/// </summary>
	/// <param name="stream">Storage.</param>
	protected abstract void WriteContent(Stream stream);


	/// <summary>
	/// Order matters: DetachedPageCollection and PrintDocument also satisfy later checks (IList or
	/// IEnumerable), so the more specific types must be tested first. A binding list that is also a
	/// print document goes to the binding-list handler. Anything unmatched, including null, gets
	/// the shared empty handler.
	/// </summary>
	public static DocumentHandlerBase Create(FenleVelPane preview, object document)
	{
		if (document is DetachedPageCollection)
			return new DetachedDocumentHandler(preview, (DetachedPageCollection)document);
		else if (document is C1PrintDocument)
			return new DocumentPreviewSource(preview, (C1PrintDocument)document);
		else if (document is IBindingList)
			return new BindingListDocumentHandler(preview, (IBindingList)document);
		else if (document is PrintDocument)
			return new PrintDocumentHandler(preview, (PrintDocument)document);
		else if (document is IEnumerable)
			return new EnumerableDocumentHandler(preview, (IEnumerable)document);
		else if (document is C1MultiDocument)
			return new MultiDocumentPageSource(preview, (C1MultiDocument)document);

		return NullDocumentHandler.Instance;
	}


	#region Protected members

	protected FenleVelPane pane;
	protected bool isRendering;

	/// <summary>
	/// Constructor.
	/// </summary>
	protected DocumentHandlerBase(FenleVelPane preview)
	{
		pane = preview;
	}

	public void Dispose()
	{
		this.Release();
	}

	public FenleVelPane Pane
	{
		get { return pane; }
	}
	public bool IsRendering
	{
		get { return isRendering; }
	}

	public virtual int GetPageNumber(int pageIndex)
	{
		return C1.FenleVel.Export.ExportUtil.PageIndexToPageNumber(pageIndex, this.Document);
	}

	public virtual bool TryFindLocation(IDocumentLocation location, out int pageIndex, out RectangleF bounds)
	{
		pageIndex = -1;
		bounds = RectangleF.Empty;
		return false;
	}

	internal virtual bool TryInvalidate(bool value)
	{
		return false;
	}

	internal virtual bool TryProcessKey(ref Keys keyData)
	{
		return false;
	}


	/// <summary>
	/// Creates VisitedDocumentStorage object representing
	/// current document's contents.
	/// </summary>
	public virtual VisitedDocumentStorage CreateVisitedStorage()
	{
		VisitedDocumentStorage st = (VisitedDocumentStorage)Activator.CreateInstance(this.GetStorageType());

		switch (pane.HistoryOptions.VisitedDocumentStorage)
		{
			case VisitedDocumentStorageEnum.File:
				// save to temporary file
				st.TempFile = Path.GetTempFileName();
				using (Stream stream = new FileStream(st.TempFile, FileMode.Create, FileAccess.Write))
				{
					this.WriteContent(stream);
				}
				break;

			case VisitedDocumentStorageEnum.User:
				// userdata
				object save = null;
				pane.OnSaveVisitedDocument(ref save);
				st.UserData = save;
				st.Preview = pane;
				break;

			case VisitedDocumentStorageEnum.Memory:
				// save to memory
				using (MemoryStream stream = new MemoryStream())
				{
					this.WriteContent(stream);
					st.MemoryData = stream.ToArray();
				}
				break;

			default:
				throw new NotSupportedException();
		}
		return st;
	}

	/// <summary>
	/// Gets parameters used when rendering C1PrintDocument.
	/// </summary>
	/// <param name="renderInputControls">Should input controls be rendered.</param>
	public virtual void PrepareSave(ref string renderParams, ref bool renderInputControls)
	{
	}


	/// <summary>
	/// Abstract disposing support.
	/// </summary>
	protected virtual void Release()
	{
	}
	#endregion
	#region Standard implementation

	public virtual Size GetGridSize()
	{
		Size s = Size.Empty;
		// In facing layout one extra cell is counted because the first cell of the top row stays
		// empty beside the cover page. For example, 5 pages facing with Cols 2 gives 6 cells and
		// Height 3.
		int normalPages = pane.Pages.Count
			+ (pane.PageLayout == PageLayoutEnum.Facing ? 1 : 0);
		if (normalPages > 0)
		{
			// Ceiling division: 7 cells over 3 columns gives 2 full rows plus 1 partial row, so
			// Height is 3.
			s.Height = normalPages / pane.Cols + (normalPages % pane.Cols > 0 ? 1 : 0);
			s.Width = pane.Pages.Count > 0 ? pane.Cols : 0;
		}

		return s;
	}

	/// <summary>
	/// True when a grid cell at location holds a page. The column count comes from layout.Width.
	/// </summary>
	public virtual bool IsCellValid(FenleVelPane preview, Point location, Size layout)
	{
		// cache pages count and calculate normal (without facing) pages count
		int normalPages = preview.Pages.Count;
		if (preview.PageLayout == PageLayoutEnum.Facing)
		{
			normalPages++;
			if (location.Y == 0)
			{
				// first row - only second column can be valid, first should contain cover page
				return location.X != 0;
			}
		}

		// any row < last is always valid
		if (location.Y < (layout.Height - 1))
			return location.X < layout.Width;

		// last row - just check if number of pages is divisable by layout.Width
		int dw = normalPages % layout.Width;

		// all rows are filled
		if (dw == 0)
			return location.Y < layout.Height && location.X < layout.Width;

		// last row is partially filled
		return location.Y < layout.Height && location.X < dw;
	}

	/// <summary>
	/// With borders the header and footer extras are trimmed off the page rectangle. Without
	/// shadows or borders the origin is 0 and only the display size is used.
	/// </summary>
	public virtual RectangleF GetPageBounds(int index, bool includePageBorders, bool includePageShadows)
	{
		SizeF displayRectSize;
		RectangleF pageRect;
		float extraHP, extraFP;
		this.GetPageLayout(index, out displayRectSize, out pageRect, out extraHP, out extraFP);

		return new RectangleF(includePageShadows ? pageRect.X : 0,
			includePageBorders ? pageRect.Y + extraHP : 0,
			includePageShadows ? pageRect.Width : displayRectSize.Width,
			includePageBorders ? pageRect.Height - extraHP - extraFP : displayRectSize.Height);
	}

	public virtual bool ClientToDocument(Point clientLocation, out int pageIndex, out PointD documentLocation)
	{
		// The shared empty handler has no pane, so conversions report failure instead of throwing.
		if (pane == null)
		{
			pageIndex = -1;
			documentLocation = PointD.Empty;
			return false;
		}
		PointF loc;
		bool res = pane.ClientToDocument(clientLocation, out pageIndex, out loc);
		documentLocation = (PointD)loc;
		return res;
	}

	public virtual bool DocumentToClient(int pageIndex, PointD documentLocation, out Point clientLocation)
	{
		if (pane == null)
		{
			clientLocation = Point.Empty;
			return false;
		}
		return pane.DocumentToClient(pageIndex, new PointF((float)documentLocation.X, (float)documentLocation.Y), out clientLocation);
	}

	/// <summary>
	/// Converts document location geometry into client rectangle.
	/// </summary>
        /// <remarks>
        /// Description of the conversion algorithm: we convert 2 document points to clientspace
        /// and then create rectangle from the 2 converted points in the order given. This is
        /// intended to work correctly with text-mirroring transformations.
        /// </remarks>
        public bool DocumentRectToClient(int pageIndex, RectangleD documentLocation, ref Rectangle clientLocation)
	{
		Point pt;
		if (!DocumentToClient(pageIndex, documentLocation.TopLeft, out pt))
			return false;
		Point pt2;
		if (!DocumentToClient(pageIndex, documentLocation.BottomRight, out pt2))
			return false;

            // FromLTRB keeps the corner order, so a mirrored transform can give a negative width
            // or height; callers must accept that.
            clientLocation = Rectangle.FromLTRB(pt.X, pt.Y, pt2.X, pt2.Y);
		return true;
	}


        /// <summary>
        /// Gets C1AnchorInfo stored in current document.
        /// </summary>
        /// <param name="anchorName">Name of anchor to return information for.</param>
        /// <returns>C1AnchorInfo, or null if no such anchor present.</returns>
        /// <remarks>Override in derived handlers to work with non-C1PrintDocument data.</remarks>
        public virtual C1AnchorInfo FindAnchor(string anchorName)
	{
		return null;
	}

        /// <summary>
        /// Gets C1HyperlinkInfoCollection collection for specified page.
        /// </summary>
        /// <param name="pageIndex">Page to return hyperlink info for.</param>
        /// <returns>C1HyperlinkInfoCollection, or null if no hyperlinks are present on the page.</returns>
        /// <remarks>Override in derived handlers to work with non-C1PrintDocument data.</remarks>
        public virtual C1HyperlinkInfoCollection GetHyperlinks(int pageIndex)
	{
		return null;
	}

	/// <summary>
	/// Determines if page setup handled returned by this
	/// handler differs from the one given.
	/// </summary>
	protected bool HasPageSettingsChanged(PageSettings pageSetup)
	{
		PageSettings local = this.DefaultPageSettings;
		// Only bounds and margins are compared; a change in other settings alone does not count as
		// changed.
		if (local.Bounds != pageSetup.Bounds
			|| local.Margins != pageSetup.Margins)
			return true;
		return false;
	}

	#endregion

	/// <summary>
	/// Marks the handler as rendering for the duration of a using block and then restores the
	/// previous value, so nested scopes leave it set until the outermost one ends.
	/// </summary>
	protected class RenderingScope : IDisposable
	{
		private DocumentHandlerBase _handler;
		private bool _wasRendering;

		public RenderingScope(DocumentHandlerBase handler)
		{
			_handler = handler;
			_wasRendering = _handler.isRendering;
			_handler.isRendering = true;
		}

		public void Dispose()
		{
			_handler.isRendering = _wasRendering;
		}
	}
}

#region Empty handler -- handler interface implementation for no document in the pane

/// <summary>
/// Stands in when the pane has no recognised document. It has a null pane and empty geometry, and
/// history storage is not supported.
/// </summary>
internal class NullDocumentHandler : DocumentHandlerBase
{
	public NullDocumentHandler() : base(null)
	{
	}
	#region Overridden members

	public override object Document { get { return null; } }
	public override PageSettings DefaultPageSettings { get { return null; } set { } }
	public override bool IsPrintable { get { return false; } }
	public override void LoadPages() { }
	public override bool IsReadyToLayout { get { return false; } }
	public override void Rebuild() { }
	public override bool SetMargin(MarginIndexEnum marginId, float marginValue) { return false; }
	public override Size GetGridSize()
	{
		return Size.Empty;
	}
	public override bool IsCellValid(FenleVelPane preview, Point location, Size layout)
	{
		return false;
	}
	public override void GetPageLayout(int index, out SizeF displayRectSize, out RectangleF pageRect, out float extraHP, out float extraFP)
	{
		displayRectSize = SizeF.Empty;
		pageRect = RectangleF.Empty;
		extraHP = extraFP = 0;
	}
	protected override Type GetStorageType()
	{
		throw new NotSupportedException();
	}
	protected override void WriteContent(Stream stream)
	{
		throw new NotSupportedException();
	}
	#endregion
	public static readonly NullDocumentHandler Instance = new NullDocumentHandler();
}
#endregion
