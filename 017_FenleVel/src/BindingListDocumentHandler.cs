/*
 * Shows an IBindingList of page items in the preview pane and keeps the pane's pages in step with
 * the list. When the list is also a PrintDocument, page settings, margins and printing go through
 * that document. Each refresh also runs a print pass that is cancelled before any output.
 * RefreshDocument rebuilds every page, while the ListChanged handler patches single pages and
 * renumbers those whose position shifted. Release unhooks that handler, since the list's event
 * holds a reference to it.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.ComponentModel;

using C1.FenleVel;
using C1.Win.FenleVel;


internal class BindingListDocumentHandler : DocumentHandlerBase
{
	private IBindingList _documentObject;
	/// <summary>
	/// Same object as _documentObject when the list is also a PrintDocument, else null; all print
	/// and page-setting features depend on it.
	/// </summary>
	private PrintDocument _printDocument;

	#region Constructor

	public BindingListDocumentHandler(FenleVelPane preview, IBindingList bindingList)
		: base(preview)
	{
		_documentObject = bindingList;

            // DocumentHandlerBase.Create tests for IBindingList before PrintDocument, so an object
            // that is both arrives here and keeps its print features through this cast.
            if (_documentObject is PrintDocument)
                _printDocument = (PrintDocument)_documentObject;

            _documentObject.ListChanged += new ListChangedEventHandler(_collectionHelper_ListChanged);
	}

	protected override void Release()
	{
            if (_documentObject != null)
            {
                // A new delegate over the same method and target compares equal, so this removes
                // the constructor's subscription.
                _documentObject.ListChanged -= new ListChangedEventHandler(_collectionHelper_ListChanged);
                _documentObject = null;
            }
		base.Release ();
	}
	#endregion
	#region Overridden members
        public override object Document
	{
            get { return _documentObject; }
	}
	public override PageSettings DefaultPageSettings
	{
		get
		{
			if (_printDocument == null || _printDocument.DefaultPageSettings == null)
				return null;
			// A clone is returned, so the setter can keep the old settings and compare them after
			// assignment.
			return (PageSettings)_printDocument.DefaultPageSettings.Clone();
		}
		set
		{
			if (_printDocument == null)
                    throw new C1.Win.FenleVel.WinPreviewException(C1.Win.FenleVel.Strings.DocumentHandler.CannotAssignPageSettings);
			// Read before assignment so HasPageSettingsChanged can compare old and new Bounds and
			// Margins; the document refreshes only if one differs.
			PageSettings old = this.DefaultPageSettings;
			_printDocument.DefaultPageSettings = value;

                if (pane != null && pane.PrinterSettings != null)
                    _printDocument.PrinterSettings = pane.PrinterSettings;

			if (this.HasPageSettingsChanged(old))
				this.RefreshDocument();
		}
	}
	public override bool IsPrintable
	{
		get { return (_printDocument != null); }
	}
	public override void LoadPages()
	{
		this.RefreshDocument();
	}
	public override bool IsReadyToLayout
	{
		get { return true; }
	}
	public override void Rebuild()
	{
		this.RefreshDocument();
	}
	public override bool SetMargin(MarginIndexEnum marginId, float marginValue)
	{
		// Margins are stored in hundredths of an inch, horizontal ones converted with DpiX and
		// vertical ones with DpiY. Vertical changes nothing but still refreshes and returns true;
		// false means no PrintDocument holds margins.
		if (_printDocument != null)
		{
			PageSettings doc = _printDocument.DefaultPageSettings;
			switch (marginId)
			{
				case MarginIndexEnum.Left:
					_printDocument.DefaultPageSettings.Margins.Left =
						(int)Math.Round(Utils.ConvertUnits(marginValue, UnitTypeEnum.Document, UnitTypeEnum.HundredthsOfAnInch, pane.DpiX, 0));
					break;
				case MarginIndexEnum.Right:
					_printDocument.DefaultPageSettings.Margins.Right =
						(int)Math.Round(Utils.ConvertUnits(marginValue, UnitTypeEnum.Document, UnitTypeEnum.HundredthsOfAnInch, pane.DpiX, 0));
					break;
				case MarginIndexEnum.Top:
					_printDocument.DefaultPageSettings.Margins.Top =
						(int)Math.Round(Utils.ConvertUnits(marginValue, UnitTypeEnum.Document, UnitTypeEnum.HundredthsOfAnInch, pane.DpiY, 0));
					break;
				case MarginIndexEnum.Bottom:
					_printDocument.DefaultPageSettings.Margins.Bottom =
						(int)Math.Round(Utils.ConvertUnits(marginValue, UnitTypeEnum.Document, UnitTypeEnum.HundredthsOfAnInch, pane.DpiY, 0));
					break;
				case MarginIndexEnum.Vertical:
					break;
			}
			this.RefreshDocument();
			return true;
		}
		return false;
	}
	public override void GetPageLayout(int index, out SizeF displayRectSize, out RectangleF pageRect, out float extraHP, out float extraFP)
	{
		// Layout comes from the page image and the print settings, with no extra header or footer
		// space.
		C1.FenleVel.PrintingUtil.LayoutPage(pane.Pages[index].GetImage(false), this.DefaultPageSettings, UnitTypeEnum.Document, pane.DpiX, pane.DpiY, out displayRectSize, out pageRect);
		extraHP = extraFP = 0;
	}
	public override C1HyperlinkInfoCollection GetHyperlinks(int pageIndex)
	{
		// Only metafile items can carry hyperlinks; other items and pages without links give null.
		Metafile mf = _documentObject[pageIndex] as Metafile;
		if (mf == null)
			return null;
		C1HyperlinkInfoCollection hlc = new C1HyperlinkInfoCollection();
		new MetafileHyperlinksHelper().GetHyperlinksAndAnchors(mf, pageIndex, hlc, null, pane.DpiX, pane.DpiY);
		if (hlc.Count <= 0)
			return null;
		return hlc;
	}
	public override C1AnchorInfo FindAnchor(string anchorName)
	{
		// pageIndex counts every item, metafile or not, so it matches page position; the first
		// anchor with a matching name wins.
		int pageIndex = 0;
		C1AnchorInfoCollection aic = new C1AnchorInfoCollection();
		foreach (object obj in _documentObject)
		{
			Metafile mf = obj as Metafile;
			if (mf != null)
			{
				aic.Clear();
				new MetafileHyperlinksHelper().GetHyperlinksAndAnchors(mf, pageIndex, null, aic, pane.DpiX, pane.DpiY);
				foreach (C1AnchorInfo aiter in aic)
				{
					if (aiter.Anchor.Name == anchorName)
						return aiter;
				}
			}
			pageIndex++;
		}
		return null;
	}
	protected override Type GetStorageType()
	{
		return typeof(VisitedDocumentStorageImages);
	}

	protected override void WriteContent(Stream stream)
	{
		// Record layout: an int flag (1 for a metafile, else 0), an int byte length, then the
		// encoded image bytes. VisitedDocumentStorageImages.CreateDocument reads this back, so
		// both must change together. Null items and images that fail to encode are skipped.
		foreach (Image image in _documentObject)
		{
			if (image == null)
				continue;
			MemoryStream ms = GraphicsUtils.SaveImageToStream(image, image.RawFormat);
			if (ms != null)
			{
				byte[] arr = ms.ToArray();
				// 1-bytes is it metafile or not, 4 bytes is length, byte[] is the image itself
				// first: is metafile?
				if (image is Metafile)
					Utils.WriteInt(stream, 1);
				else
					Utils.WriteInt(stream, 0);

				// length
				Utils.WriteInt(stream, arr.Length);
				// the image itself
				stream.Write(arr, 0, arr.Length);
			}
		}
	}
	#endregion

	/// <summary>
	/// Each page holds its list index, so pages whose position shifted get their Index reset.
	/// Example: adding at 2 into five pages moves old pages 2 to 4 to positions 3 to 5, and the
	/// loop sets those indices.
	/// </summary>
	private void _collectionHelper_ListChanged(object sender, ListChangedEventArgs e)
	{
		using (new RenderingScope(this))
		{
			switch (e.ListChangedType)
			{
				case ListChangedType.ItemAdded:
					Pages.BeginUpdate(e.NewIndex == Pages.Count);
					Pages.Insert(e.NewIndex, new PreviewPageExternal(_documentObject, e.NewIndex));
					for (int i = e.NewIndex + 1; i < Pages.Count; i++)
						((PreviewPageExternal)Pages[i]).Index = i;
					Pages.EndUpdate();
					return;
				case ListChangedType.ItemChanged:
					Pages[e.NewIndex] = new PreviewPageExternal(_documentObject, e.NewIndex);
					return;
				case ListChangedType.ItemDeleted:
					Pages.BeginUpdate();
					Pages.RemoveAt(e.NewIndex);
					for (int i = e.NewIndex; i < Pages.Count; i++)
						((PreviewPageExternal)Pages[i]).Index = i;
					Pages.EndUpdate();
					return;
				case ListChangedType.ItemMoved:
					Pages.BeginUpdate();
					PreviewPageBase page = Pages[e.OldIndex];
					Pages.RemoveAt(e.OldIndex);
					Pages.Insert(e.NewIndex, page);
					// Only positions between old and new index move; moving 1 to 4 renumbers pages
					// 1 to 4.
					int first = Math.Min(e.OldIndex, e.NewIndex);
					int last = Math.Max(e.OldIndex, e.NewIndex);
					for (int i = first; i <= last; i++)
						((PreviewPageExternal)Pages[i]).Index = i;
					Pages.EndUpdate();
					return;
				case ListChangedType.Reset:
					try
					{
						// A reset with NewIndex 0 keeps the current pages. Any failure while
						// clearing or rebuilding is swallowed.
						if (e.NewIndex != 0)
						{
							Pages.Clear();
							for (int i = 0; i < _documentObject.Count; i++)
								Pages.Add(new PreviewPageExternal(_documentObject, i));
						}
					}
					catch
					{
					}
					return;
				default:
					return;
			}
		}
	}

	private PreviewPages Pages
	{
		get { return pane.Pages; }
	}

	/// <summary>
	/// Clears all pages, then lets the print document raise its print events through a controller
	/// that cancels at once. List changes raised in that pass arrive through the ListChanged
	/// handler. Only if none added pages is one page made per item, with progress reported as
	/// i/Count.
	/// </summary>
	private void RefreshDocument()
	{
		using (new RenderingScope(this))
		{
			Pages.Clear();
			Pages.BeginUpdate(true);
			if (_printDocument != null)
			{
				PrintController oldController = _printDocument.PrintController;
				_printDocument.PrintController = new CancelPrintController();
				_printDocument.Print();
				_printDocument.PrintController = oldController;
			}
			if (Pages.IsEmpty)
			{
				for (int i = 0; i < _documentObject.Count; i++)
				{
					Pages.Add(new PreviewPageExternal(_documentObject, i));
					pane.OnLongOperation((double)i / (double)_documentObject.Count, false);
				}
			}
			Pages.EndUpdate();
		}
	}

        /// <summary>
        /// Cancels at print start and at each page, so Print raises the document's events but
        /// produces no output.
        /// </summary>
        private class CancelPrintController : System.Drawing.Printing.PrintController
        {
            /// <summary>
            /// Lets OnStartPage still return a usable Graphics for the cancelled page.
            /// </summary>
            Bitmap fakeBitmap = new Bitmap(10, 10);
            public override void OnStartPrint(PrintDocument document, PrintEventArgs e)
            {
                e.Cancel = true;
            }

            public override Graphics OnStartPage(PrintDocument document, PrintPageEventArgs e)
            {
                e.Cancel = true;
                return Graphics.FromImage(fakeBitmap);
            }
        }
}
