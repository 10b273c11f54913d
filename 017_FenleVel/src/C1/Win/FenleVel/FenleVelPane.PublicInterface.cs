using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;

using C1.FenleVel;
using C1.FenleVel.Export;
using System.Runtime.CompilerServices;

namespace C1.Win.FenleVel
{
	#region FenleVelPane

	/// <summary>
	/// Represents the barebones control showing the preview of the associated document.
	/// To add functionality, other FenleVel components can be connected to this control.
	/// </summary>
	public partial class FenleVelPane :
		Panel, INotifyPropertyChanged, ISupportInitialize,
		C1.FenleVel.ICollectionOwner, C1.Win.Themes.Shared.IC1ThemeControl
	{
        //------------------------------------------------------------
        #region ** public interface

		#region ** Document and Page manipulation

		private bool IsLocked
		{
			get
			{
				// True both while a BusySection is open and while the Busy setter is raising its
				// change notification. Reflow, PageSetup and Print return early in either case.
				return isBusy || IsInternalReady;
            }
		}

		#endregion

		#region ** Coordinate transformations

		/// <summary>
		/// Translates a point on Client into a corresponding index of the page containing this point
		/// and a point on that page. Returns true on success | false otherwise.
		/// <param name="pageIdx">Index of the page with <B>pt</B></param>
		/// <param name="ptPage">Corresponding point on the page with index <B>pageIdx</B></param>
		/// </summary>
		public bool ClientToDocument(Point pt, out int pageIdx, out PointF ptPage)
		{
			int row, col;
			// Answers only when no layout section is open. Otherwise it reports failure with index
			// -1 and an empty point.
			if (layoutDepth == 0 && HitTestPage(pt, out row, out col))
			{
				ptPage = ToPageCoordinates(new PointF(pt.X, pt.Y));
				var pd = pageGrid[row, col];
				pageIdx = pd.pageIndex;
				// Removes the page position, then the page origin inside it, then undoes the
				// page's own scale. For example, X 250 with pageBounds.X 200, pageOrigin.X 10 and
				// zoomScale 2 gives (250 - 200 - 10) / 2 = 20.
				ptPage.X -= pd.pageBounds.X; ptPage.Y -= pd.pageBounds.Y;
				ptPage.X -= pd.pageOrigin.X; ptPage.Y -= pd.pageOrigin.Y;
				ptPage.X = (float)(ptPage.X / pd.zoomScale);
				ptPage.Y = (float)(ptPage.Y / pd.zoomScale);
				return true;
			}
			pageIdx = -1;
			ptPage = PointF.Empty;
			return false;
		}

		/// <summary>
		/// Translates page point into corresponding point on Client. Returns true on success | false otherwise.
		/// <param name="pageIdx">Index of the page</param>
		/// <param name="ptPage">Point on the page</param>
		/// <param name="pt">Result</param>
		/// </summary>
		public bool DocumentToClient(int pageIdx, PointF ptPage, out Point pt)
		{
			int row, col;
			if (FindPageCell(pageIdx, out row, out col))
			{
				var pd = pageGrid[row, col];
				pt = Point.Round(PageToControlPoint(pd, ptPage));
				return true;
			}
			pt = Point.Empty;
			return false;
		}

		/// <summary>
		/// Translates rectangle on page (with <B>pageIdx</B> index) into rectangle on Client.
		/// </summary>
		/// <param name="pageIdx">Index of the page</param>
		/// <param name="rPage">Rectangle on the page <B>pageIdx</B></param>
		/// <param name="r">Result</param>
		/// <returns>True on success, false otherwise</returns>
		public bool DocumentToClient(int pageIdx, RectangleF rPage, out Rectangle r)
		{
			int row, col;
			if (FindPageCell(pageIdx, out row, out col))
			{
				var pd = pageGrid[row, col];
				var pt1 = PageToControlPoint(pd, rPage.Location);
				var pt2 = PageToControlPoint(pd, new PointF(rPage.Right, rPage.Bottom));
				// Each corner is rounded separately, so the size can differ by a pixel from a
				// rounded scaled size.
				r = C1.FenleVel.DrawingUtil.RectFromCorners(Point.Round(pt1), Point.Round(pt2));
				return true;
			}
			r = Rectangle.Empty;
			return false;
		}

		/// <summary>
		/// Translates rectangle on page (with <B>pageIdx</B> index) into rectangle on Client.
		/// Returns an empty rectangle if the page is not visible.
		/// </summary>
		/// <param name="pageIdx">Index of the page</param>
		/// <param name="rPage">Rectangle on the page <B>pageIdx</B></param>
		/// <returns>Rectangle in client coordinates or an empty rectangle</returns>
		public Rectangle DocumentToClient(int pageIdx, RectangleF rPage)
		{
			Rectangle r;
			if (DocumentToClient(pageIdx, rPage, out r))
			{
				return r;
			}
			// An empty rectangle cannot be told apart from a real result at the origin. The bool
			// overload gives a distinct answer.
			return Rectangle.Empty;
		}

		/// <summary>
		/// Translates page point into a corresponding point on Client. Returns 0,0 if page
		/// is not visible.
		/// </summary>
		/// <param name="pageIdx">Index of the page</param>
		/// <param name="pPage">Point on the page</param>
		/// <returns>Point in client coordinates or 0,0 if page is not visible</returns>
		public Point DocumentToClient(int pageIdx, PointF pPage)
		{
			Point result;
			if (DocumentToClient(pageIdx, pPage, out result))
			{
				return result;
			}
			// A page point that maps to the client origin looks the same as failure here. The bool
			// overload gives a distinct answer.
			return Point.Empty;
		}

		#endregion

		#region ** Visibility

		/// <summary>
		/// Returns visible area of the page with specified index. Read only. Returns an empty
		/// rectangle if the page is not visible. Page coordinates.
		/// </summary>
		/// <param name="pageIdx">Index of the page</param>
		/// <returns>Visible portion of the specified page, in page coordinates</returns>
		public RectangleF GetPageVisibleArea(int pageIdx)
		{
			var pageLoc = GetPageByIndex(pageIdx);
			if (pageLoc == null || !IsPageInCurrentRows(pageLoc.pageIndex))
			{
				return RectangleF.Empty;
			}

			// client rect in preview coordinates
			var rVisIm = new RectangleF(PointF.Empty, PreviewRectangle.Size);
			// Turns the client size into preview units, then shifts by the negated scroll
			// position. For example, 800x600 at ZoomFactor 2 covers 400x300, and a scroll position
			// of (-100, -50) places it at (100, 50).
			rVisIm = DrawingUtil.ZoomRect(rVisIm, 1 / ZoomFactor);
			rVisIm.Offset(-PreviewScrollPosition.X, -PreviewScrollPosition.Y);

			// convert it into destination image coordinate system
			rVisIm.Intersect(pageLoc.pageBounds);
			// The intersection with pageBounds has to come before these offsets, because
			// pageBounds is in preview coordinates and the offsets move the rectangle into the
			// page's own space.
			rVisIm.Offset(-pageLoc.pageBounds.X, -pageLoc.pageBounds.Y);    // skip sides pad
			rVisIm.Offset(-pageLoc.pageOrigin.X, -pageLoc.pageOrigin.Y);    // skip result area pad
			RectangleF rArea = new RectangleF(PointF.Empty, pageLoc.pageSize);
			// Clips to the page content at its laid-out scale, so the division by zoomScale below
			// yields page units.
			rVisIm.Intersect(DrawingUtil.ZoomRect(rArea, pageLoc.zoomScale));

			return DrawingUtil.ZoomRect(rVisIm, 1 / pageLoc.zoomScale);
		}

		/// <summary>
		/// Returns the location and the size of the page as they've been laid out on the preview.
		/// </summary>
		/// <param name="pageIdx">Index of the page</param>
		/// <returns>The location and the size of the page on the preview</returns>
		public RectangleF GetPagePreviewRect(int pageIdx)
		{
			var pageLoc = GetPageByIndex(pageIdx);
			if (pageLoc == null || !IsPageInCurrentRows(pageLoc.pageIndex))
			{
				return RectangleF.Empty;
			}
			return pageLoc.pageBounds;
		}

		/// <summary>
		/// Returns the page size of the specified page index
		/// </summary>
		/// <param name="pageIdx">Index of the page</param>
		/// <returns>Size of the selected page in points</returns>
		public SizeF GetPageSize(int pageIdx)
		{
			var loc = GetPageByIndex(pageIdx);
			if (loc != null)
			{
				return loc.pageSize;
			}

			// A page with no laid-out cell still gets an answer, taken from the document's own
			// page bounds.
			return currentDocument.GetPageBounds(pageIdx, false, false).Size;
		}

		/// <summary>
		/// Estimates the visibility of the page with the specified index in the final layout.
		/// </summary>
		/// <param name="pageIdx">Index of the page to check</param>
		/// <returns>Visibility from 0 to 1</returns>
		public double GetPageVisibility(int pageIdx)
		{
			return GetPageVisiblePercent(GetPageByIndex(pageIdx));
		}

		/// <summary>
		/// Returns a value indicating whether the page with the given index is entirely or partially visible. Read only.
		/// </summary>
		/// <param name="pageIdx">Index of the page</param>
		/// <returns>True if page is visible, false otherwise</returns>
		public bool IsPageVisible(int pageIdx)
		{
			// Any visible fraction above zero counts as visible.
			return GetPageVisibility(pageIdx) > 0;
        }

		#endregion

		#region ** Pane scrolling

		/// <summary>
		/// Scrolls by the given number of pixels.allowRowChange corresponds to RestrictScrollToPage.
		/// </summary>
		/// <param name="dx">Horizontal offset</param>
		/// <param name="dy">Vertical offset</param>
		/// <param name="allowRowChange">Indicates whether the offset should affect more records</param>
		public void ScrollClient(int dx, int dy, bool allowRowChange)
		{
			// Client offsets are divided by ZoomFactor before scrolling. ScrollClient(10, 0) at
			// ZoomFactor 2 scrolls by 5.
			ScrollByOffset(dx / ZoomFactor, dy / ZoomFactor, allowRowChange);
		}

		/// <summary>
		/// Scrolls by the given number of pixels.
		/// </summary>
		/// <param name="dx">Horizontal offset</param>
		/// <param name="dy">Vertical offset</param>
		public void ScrollClient(int dx, int dy)
		{
			ScrollClient(dx, dy, true);
		}

		/// <summary>
		/// Scrolls by the given number of pixels. allowRowChange corresponds to RestrictScrollToPage.
		/// </summary>
		/// <param name="dx">Horizontal offset</param>
		/// <param name="dy">Vertical offset</param>
		/// <param name="allowRowChange">Indicates whether the offset should affect more records</param>
		public void ScrollPreview(float dx, float dy, bool allowRowChange)
		{
			ScrollByOffset(dx, dy, allowRowChange);
		}

		/// <summary>
		/// Scrolls the preview by the given number of pixels.
		/// </summary>
		/// <param name="dx">Horizontal offset</param>
		/// <param name="dy">Vertical offset</param>
		public void ScrollPreview(float dx, float dy)
		{
			ScrollPreview(dx, dy, true);
		}
		
		/// <summary>
		/// Scrolls the preview so that the specified rectangle is visible on the preview, if the rectangle is outside the
		/// preview rectangle. Do nothing if the rectangle is already in the preview rectangle.
		/// </summary>
		public void MakeClientVisible(Rectangle rClient)
		{
			if (!PreviewRectangle.Contains(rClient))
			{
				Point pt = ToPageCoordinatesInt(rClient.Location);
				// Places the target's top-left 4 units inside the view's corner. This happens
				// whenever the rectangle is not wholly inside PreviewRectangle, so a target below
				// the view is also brought to the top.
				PreviewScrollPosition = new PointF(-pt.X + 4, -pt.Y + 4);
			}
		}

		/// <summary>
		/// Scrolls the preview so that the specified point is visible on the preview, if the point is outside the
		/// preview rectangle. Do nothing if the point is already in the preview rectangle.
		/// </summary>
		public void MakeClientVisible(Point clientPt)
		{
			if (!PreviewRectangle.Contains(clientPt))
			{
				Point pt = ToPageCoordinatesInt(clientPt);
				PreviewScrollPosition = new PointF(-pt.X + 4, -pt.Y + 4);
			}
		}

		#endregion

		#region ** Text search

		/// <summary>
		/// Finds the given text in the document and adds the founded piece to the selection.
		/// </summary>
		/// <param name="tsa">Search parameters</param>
		/// <returns>True if text fragment was found</returns>
		public bool TextSearch(C1TextSearchArgs tsa)
		{
			// The old selection region is captured before the search. XOR with the new region
			// leaves only the area that changed, and only that area is repainted.
			using (Region r = GetSelectionRegion())
			{
				// FromTop and IgnoreCase are passed negated.
				bool result = document.FindNext(tsa.Text, !tsa.FromTop, tsa.Forward, !tsa.IgnoreCase, tsa.WholeWord);
				if (result)
				{
					GoToSelection();
				}

				r.Xor(GetSelectionRegion());
				Invalidate(r, false);
				return result;
			}
		}

		/// <summary>
		/// Finds all occurrences of the specified string and selects them.
		/// </summary>
		/// <param name="tsa">Search parameters</param>
		/// <returns>List of the search results</returns>
		public C1TextFragment[] TextSearchAll(C1TextSearchArgs tsa)
		{
			// Forward is passed negated here.
			return document.FindAll(tsa.Text, !tsa.IgnoreCase, tsa.WholeWord, !tsa.Forward);
		}

		/// <summary>
		/// Replaces current selection with the specified text fragment.
		/// </summary>
		public void SelectTextFragment(C1TextFragment frag)
		{
			using (Region r = GetSelectionRegion())
			{
				document.SelectFragment(frag);
				r.Xor(GetSelectionRegion());
				Invalidate(r, false);
			}
		}

		/// <summary>
		/// Makes the current selection visible on the preview.
		/// </summary>
		public void GoToSelection()
		{
			if (document.IsCollapsed)
			{
				return;
			}
			// Only the first highlight rectangle on the first selected page is used. If that page
			// has no cell in the current layout, nothing scrolls.
			int pageIdx = document.FirstPage;
			Rectangle[] r = document.GetHighlightRects(pageIdx);
			Rectangle rect;
			if (r.Length > 0 && DocumentToClient(pageIdx, r[0], out rect))
			{
				MakeClientVisible(rect);
			}
		}

		#endregion

		#region ** File input/output

		/// <summary>
		/// Shows the file open dialog and loads the selected document into the pane.
		/// </summary>
		/// <returns>True if the file has been successfully opened</returns>
		public bool FileOpen()
		{
			return FileOpen(string.Empty);
		}

		/// <summary>
		/// Tries to open the specified file into the preview pane.
		/// </summary>
		/// <param name="fileName">File name to open</param>
		/// <returns>True if the file has been successfully opened</returns>
		public bool FileOpen(string fileName)
		{
			using (new BusySection(this))
			{
				try
				{
					object o = fileActions.FileOpen(fileName, false);
					// A null result returns false without reporting anything.
					if (o != null)
					{
						Document = o;
						Focus();
						return true;
					}
				}
				catch (Exception e)
				{
					// Wrapped so that the reported exception carries the CannotOpenFile message,
					// with the cause as inner exception. Nothing is rethrown.
					e = new Exception(Strings.ShowMessage.CannotOpenFile, e);
					ReportException(e);
				}
			}
			return false;
		}

		/// <summary>
		/// Shows the file save dialog, saves the document (if any). You may use the PreviewFileSave event
		/// to cancel saving or modify the parameters.
		/// </summary>
		/// <returns>True if the document has been successfully saved.</returns>
		public bool FileSave()
		{
			return FileSave(null, null);
		}

		/// <summary>
		/// Save the document to the specified file using the specified export provider. You may use the PreviewFileSave event
		/// to cancel saving or modify the parameters. If the file name is empty, shows the file save dialog.
		/// </summary>
		/// <param name="fileName">File name</param>
		/// <param name="exportProvider">Export provider</param>
		/// <returns>True if the document has been successfully saved.</returns>
		public bool FileSave(string fileName, ExportProvider exportProvider)
		{
			using (new BusySection(this))
			{
				try
				{
					return fileActions.FileSave(fileName, exportProvider);
				}
				catch (Exception e)
				{
					// Save failures are reported unchanged and turned into false.
					ReportException(e);
					return false;
				}
            }
		}
		#endregion

		#region ** The Printing interface

		/// <summary>
		/// Performs the reflow operation. Throws an exception if the document is non-reflowable.
		/// </summary>
		public void Reflow()
		{
			// The lock check comes first, so a busy pane ignores Reflow silently, even for a
			// non-reflowable document.
			if (IsLocked)
			{
				return;
			}

			if (!currentDocument.IsReadyToLayout)
			{
				throw new Exception("The currently loaded document is non-reflowable.");
			}
			// The section records no history itself. The rebuild is bracketed by explicit calls
			// and recorded as DocumentReflow.
			using (new LayoutSection(this, HistorySavedActionsEnum.None))
			{
				LockHistory();
				currentDocument.Rebuild();
				initCount--; RecordDocumentOpen(HistorySavedActionsEnum.DocumentReflow);
			}
		}

		#region ** Page setup

		/// <summary>
		/// This method is deprecated, use <see cref="PageSetup"/> instead.
		/// </summary>
		/// <returns>True if page settings changed (that leads to a new layout), false otherwise</returns>
		[Obsolete("Use PageSetup instead."), EditorBrowsable(EditorBrowsableState.Never)]
		public bool PageSetupOld()
		{
			if (IsLocked)
			{
				return false;
            }

			// We must ensure we have a valid PrinterSettings first
			if (GetPrinterSettings(true) == null)
			{
				return false;
            }

			try
			{
				PointF ptScroll = PreviewScrollPosition;
				PageSetupDialog psd = new PageSetupDialog();
				try
				{
					psd.PrinterSettings = this.PrinterSettings;
					psd.PageSettings = this.PageSettings;
					if (Util.ShowPageSetupDialog(psd, FindForm()) != DialogResult.OK)
					{
						return false;
					}
				}
				catch
				{
					// If showing the dialog with the pane's settings throws, it is retried once
					// with default printer settings. A second failure reaches the outer catch.
					psd.PrinterSettings = new PrinterSettings();
					psd.PageSettings = new PageSettings(PrinterSettings);
					if (Util.ShowPageSetupDialog(psd, FindForm()) != DialogResult.OK)
					{
						return false;
					}
				}
				using (LayoutSection ls = new LayoutSection(this, HistorySavedActionsEnum.DocumentChangePageSettings))
				{
					this.PrinterSettings = psd.PrinterSettings;
					this.PageSettings = psd.PageSettings;
					PreviewScrollPosition = ptScroll;
					return true;
				}
			}
			catch (Exception e)
			{
				ReportException(e);
				return false;
			}
		}

		/// <summary>
		/// Displays the page setup dialog. Allows changing page margins and paper size in printer.
		/// </summary>
		/// <returns>True if page settings changed (that leads to a new layout), false otherwise</returns>
		public bool PageSetup()
		{
			if (IsLocked)
			{
				return false;
            }

			try
			{
				// We must ensure we have a valid PrinterSettings first
				PrinterSettings refSettings = GetPrinterSettings(true);
				// Missing or invalid settings are replaced by a default PrinterSettings, so the
				// dialog always has a document to edit.
				if (refSettings == null || !refSettings.IsValid)
				{
					refSettings = new PrinterSettings();
				}
				// The scroll position is saved before the dialog. It is reapplied after the new
				// settings are assigned, inside the layout section.
				PointF ptScroll = PreviewScrollPosition;
				using (PrintDocument pd = CreatePrintDocument(refSettings))
				{
					using (PageSetupDialog psd = new PageSetupDialog())
					{
						psd.Document = pd;
						if (Util.ShowPageSetupDialog(psd, FindForm()) != DialogResult.OK)
						{
							return false;
						}
						using (LayoutSection ls = new LayoutSection(this, HistorySavedActionsEnum.DocumentChangePageSettings))
						{
							// Since psd.Document is pd, the dialog's edits land in pd's settings.
							this.PrinterSettings = pd.PrinterSettings;
							this.PageSettings = pd.DefaultPageSettings;
							PreviewScrollPosition = ptScroll;
							return true;
						}
					}
				}
			}
			catch (Exception e)
			{
				ReportException(e);
				return false;
			}
		}
		#endregion

		#region ** Printing

		#region ** methods

		/// <summary>
		/// Prints the document.
		/// </summary>
		/// <returns>True if printed, false if dialog has been cancelled or list of pages is empty.</returns>
		public bool Print()
		{
			// Without ToolsIntegrator no selected page numbers are passed, so the dialog's
			// Selection option stays disabled.
			if (ToolsIntegrator == null)
			{
				return Print(null, null);
			}

			return ToolsIntegrator.Print();
		}

		/// <summary>
		/// Print the document.
		/// </summary>
		/// <param name="printerName">Name of the printer to preselect in the print dialog</param>
		/// <param name="selectedPageNumbers">Page numbers printed when the selection range is chosen</param>
		/// <returns>True if printed, false otherwise.</returns>
		public bool Print(string printerName, int[] selectedPageNumbers)
		{
			try
			{
				return PrintInternal(printerName, selectedPageNumbers);
			}
			catch (Exception e)
			{
				ReportException(e);
				return false;
			}
		}

        /// <summary>
        /// Returns false without printing when locked, when there is no document, when no printer
        /// settings are available, or when the dialog or a PreviewPrint handler cancels.
        /// </summary>
        private bool PrintInternal(string printerName, int[] selectedPageNumbers)
        {
            if (IsLocked)
            {
                return false;
            }

            if (Document == null)
            {
                return false;
            }

            // We must ensure a valid PrinterSettings first
            if (GetPrinterSettings(true) == null)
            {
                return false;
            }

            PrintDocument pd = null;
            PrintDialog dlg = null;

            // Snapshot taken before the dialog. It is compared afterwards to decide whether the
            // pages must be laid out again.
            C1PageSettings settings = new C1PageSettings(PageSettings);

            PrintRange range;
            int fromPage, toPage;

            // This busy section covers only preparing and showing the dialog. It ends before any
            // layout change.
            using (BusySection bs = new BusySection(this))
            {
                // Create the settings for PrintDialog to use
                pd = new PrintDocument();
                // The dialog edits a clone. The pane's PrinterSettings stays unchanged until it is
                // assigned after the dialog returns OK.
                pd.PrinterSettings = (PrinterSettings)this.PrinterSettings.Clone();
                pd.DefaultPageSettings = this.PageSettings;

                // Initialize the dialog's PrinterSettings property to hold user
                // defined printer settings.
                dlg = new PrintDialog();
                dlg.Document = pd;
                if (!string.IsNullOrEmpty(printerName))
                {
                    dlg.PrinterSettings.PrinterName = printerName;
                }

                // Initialize
                dlg.PrinterSettings.FromPage = dlg.PrinterSettings.MinimumPage = 1;
                // The page limits span the whole document, 1-based.
                dlg.PrinterSettings.ToPage = dlg.PrinterSettings.MaximumPage = Pages.Count;
                dlg.AllowPrintToFile = true;
                // Selection is offered only for a non-empty list, so the Selection case below
                // always has page numbers.
                dlg.AllowSelection = selectedPageNumbers != null && selectedPageNumbers.Length > 0;
                dlg.AllowSomePages = true;
                // IntPtr.Size 8 means a 64-bit process. There the dialog uses the newer style.
                if (IntPtr.Size == 8)
                {
                    dlg.UseEXDialog = true;
                }

                // Allow user adjust printed things
                PreviewPrintEventArgs e = new PreviewPrintEventArgs(dlg);
                // Handlers see the configured dialog before it is shown. They may adjust it or
                // cancel, and cancelling returns false without showing it.
                OnPreviewPrint(e);
                if (e.Cancel)
                {
                    return false;
                }

                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }

                // Copies the chosen printer into the page settings used by the comparison and
                // layout below.
                dlg.Document.DefaultPageSettings.PrinterSettings.PrinterName = dlg.PrinterSettings.PrinterName;
			}

            range = dlg.PrinterSettings.PrintRange;
            fromPage = dlg.PrinterSettings.FromPage;
            toPage = dlg.PrinterSettings.ToPage;

            // Compare printer page settings with the current ones
            if (!new C1PageSettings(dlg.Document.DefaultPageSettings).Compare(settings))
            {
                // New layout from Printer Margins
                PointF ptScroll = PreviewScrollPosition;
                // The page settings changed in the dialog. Applying them lays the pages out again,
                // and the saved scroll position is restored after the section closes.
                using (LayoutSection ls = new LayoutSection(this, HistorySavedActionsEnum.DocumentChangePageSettings))
                {
                    PrinterSettings = dlg.PrinterSettings;
                    currentDocument.DefaultPageSettings = dlg.Document.DefaultPageSettings;
                }
                PreviewScrollPosition = ptScroll;
            }
            else
            {
                // Chosen printer
                PrinterSettings = dlg.PrinterSettings;
            }

            using (BusySection bs = new BusySection(this))
            {
                // Print manager
                C1PrintManager pm = new C1PrintManager();
                // Documents that C1PrintManager supports are printed directly. Anything else is
                // printed from cloned page images.
                if (C1PrintManager.IsSupportedDocument(Document))
                {
                    pm.Document = Document;
                }
                else
                {
                    pm.Document = Pages.ClonePageImages();
                }
                switch (range)
                {
                    case PrintRange.AllPages:
                        pm.Range = new C1.FenleVel.OutputRange(Pages.Count);
                        break;
                    case PrintRange.Selection:
                        pm.Range = new C1.FenleVel.OutputRange(selectedPageNumbers);
                        break;
                    case PrintRange.SomePages:
                        pm.Range = new C1.FenleVel.OutputRange(fromPage, toPage);
                        break;
                    // Any other range prints nothing and returns false.
                    default:
                        return false;
                }
                pm.PrintOptions = PrintOptions;
                pm.LongOperation += HandleLongOperation;
                pm.Error += HandleError;
                pm.AdjustPrintPage += HandleAdjustPrintPage;
                pm.QueryPageSettings += HandleQueryPageSettings;

                try
                {
                    // Document printing
                    if (this.ShowPrintProgressDialog)
                    {
                        // Both paths print with the pane's PageSettings, which already hold the
                        // dialog's choice when it differed.
                        C1.FenleVel.Forms.ProgressForm.DoPrint(pm, dlg.PrinterSettings, PageSettings);
                    }
                    else
                    {
                        pm.Print(dlg.PrinterSettings, PageSettings);
                    }
                }
                finally
                {
                    // Handlers are detached even if printing throws. The exception then reaches
                    // Print, which reports it and returns false.
                    pm.LongOperation -= HandleLongOperation;
                    pm.Error -= HandleError;
                    pm.AdjustPrintPage -= HandleAdjustPrintPage;
                    pm.QueryPageSettings -= HandleQueryPageSettings;
                }
                return true;
            }
        }

		#endregion

		#endregion
		#endregion
		#endregion end of ** public interface

		//----------------------------------------------------------------
		#region ** private interface

		internal static global::PaneContext SettingsMode { get { return DefaultOptions; } set { DefaultOptions = value; } }

        #endregion end of ** private interface

        //----------------------------------------------------------------
        #region ** protected interface
        #endregion end of ** protected interface

        #region ** hiding and overriding inherited members

        /// <summary>
        /// FenleVelPane does not support auto scrolling.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
        public new bool AutoScroll
        {
            // Always false. Assignments are ignored.
            get { return false; }
            set { }
        }

		/// <summary>
		/// Gets or sets a value indicating whether the Application.DoEvents method should be called while the preview generation/loading is in progress to update of the preview.
		/// </summary>
		/// <remarks>Application.Idle event handler may be used to determine when the preview generation is complete.</remarks>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DefaultValue(true)]
		public bool DoEvents
		{
			get
			{
				return doEvents;
			}
			set
			{
				doEvents = value;
			}
		}

        #endregion done hiding and overriding inherited members
        /// <summary>
        /// Prevents from calling any methods that may change the preview (i.e. preview generation, preview scrolling) while another transformation is in progress.
        /// </summary>
        /// <remarks>To avoid conflicts, use a <see cref="BusySection"/> instead of setting this value explicitly.</remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool Busy
        {
            get { return isBusy; }
            set
            {
                // Only turning Busy on is guarded. Setting it to false always succeeds, even when
                // it is already false.
                if (value && (isBusy || IsInternalReady))
                {
                    throw new WinPreviewException(Strings.PreviewPane.PaneIsBusy);
                }
                // IsInternalReady stays true while listeners of the Busy change run. Inside those
                // handlers IsLocked reads true, and a nested attempt to set Busy to true throws.
                // The finally block resets it even if a handler throws.
                IsInternalReady = true;
                try
                {
                    isBusy = value;
                    if (!IsDisposed)
                    {
                        OnPropertyChanged("Busy");

						// The cursor is refreshed only when the pane leaves the busy state, and
						// only if the control is not disposed.
						if (!value)
						{
							UpdateCursor();
						}
                    }
                }
                finally
                {
                    IsInternalReady = false;
                }
            }
        }

		/// <summary>
		/// Gets a value indicating whether to show document pages continuously.
		/// </summary>
		[C1Description("FenleVelPane.Continuous", "Indicates whether to show document pages continuously."), C1Category("Preview")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(true)]
        public bool Continuous
        {
            get { return continuousMode; }
            set
            {
                using (new LayoutSection(this, HistorySavedActionsEnum.Continuous))
                {
                    continuousMode = value;
                }
                // The notification is raised only after the layout section has been closed. The
                // other layout properties follow the same order.
                OnPropertyChanged("Continuous");
            }
        }

		/// <summary>
		/// Gets a value indicating whether to restrict scrolling with the scrollbar or mouse wheel to the current page (for non-continuous mode only).
		/// </summary>
		[C1Description("FenleVelPane.RestrictScrollToPage", "Restricts scrolling with the scrollbar or mouse wheel to the current page (for non-continuous mode only)."), C1Category("Preview")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		public bool RestrictScrollToPage
        {
            get { return isContinuous; }
            set
            {
                using (new LayoutSection(this, HistorySavedActionsEnum.Continuous))
                {
                    isContinuous = value;
                }
                OnPropertyChanged("RestrictScrollToPage");
            }
        }

		/// <summary>
		/// Gets or sets a value indicating preview layout.
		/// </summary>
		[C1Description("FenleVelPane.PageLayout", "The preview layout."), C1Category("Preview")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(PageLayoutEnum.Normal)]
		public PageLayoutEnum PageLayout
        {
            get { return pageLayout; }
            set
            {
                using (new LayoutSection(this, HistorySavedActionsEnum.PageLayout))
                {
                    pageLayout = value;
                }
                OnPropertyChanged("PageLayout");
            }
        }

		/// <summary>
		/// Gets or sets a value indicating preview zoom mode.
		/// </summary>
		[C1Description("FenleVelPane.ZoomMode", "The preview zoom mode."), C1Category("Preview")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(ZoomModeEnum.WholePage)]
		public ZoomModeEnum ZoomMode
        {
            get { return zoomMode; }
            set
            {
                using (new LayoutSection(this, HistorySavedActionsEnum.ZoomMode))
                {
                    zoomMode = value;
                }
                OnPropertyChanged("ZoomMode");
            }
        }

		/// <summary>
		/// Gets or sets a value indicating the current zoom factor (1 is actual size).
		/// </summary>
		[C1Description("FenleVelPane.ZoomFactor", "The current zoom factor (1 is actual size)."), C1Category("Preview")]
		[RefreshProperties(RefreshProperties.All)]
		public double ZoomFactor
        {
            get { return zoomFactor; }
            set
            {
                using (new LayoutSection(this, HistorySavedActionsEnum.ZoomFactor))
                {
                    // Clamped into [MinZoomFactor, MaxZoomFactor]. With limits 0.05 and 10, a
                    // value of 20 becomes 10. If MinZoomFactor is above MaxZoomFactor, the outer
                    // Math.Min wins and the result is MaxZoomFactor.
                    zoomFactor = Math.Min(MaxZoomFactor, Math.Max(MinZoomFactor, value));
                    // A depth above one means this setter runs inside another layout section. The
                    // zoom is then folded into the history entry already being recorded rather
                    // than starting its own.
                    if (CurrentHistoryEntry != null && layoutDepth > 1 && historyEnabled)
                    {
                        CurrentHistoryEntry.UpdateZoom(zoomFactor);
                    }
                    UpdatePens();
					// Only a direct assignment changes ZoomMode, that is, one where the section
					// opened here is the only one: exactly 1 gives ActualSize, anything else
					// Custom. Nested assignments leave ZoomMode as it is.
					if (layoutDepth == 1)
                    {
						ZoomMode = (zoomFactor == 1) ? ZoomModeEnum.ActualSize : ZoomModeEnum.Custom;
					}
                }
                OnPropertyChanged("ZoomFactor");
            }
        }

        /// <summary>
        /// Indicates whether the ZoomFactor property should be serialized
        /// by a code generator or a designer.
        /// </summary>
        /// <returns>True to serialize the ZoomFactor property, False otherwise.</returns>
        /// <remarks>This method is designed to be invoked by a code generator or a designer.</remarks>
        protected internal bool ShouldSerializeZoomFactor()
        {
            // The factor is serialized only in Custom mode.
            return ZoomMode == ZoomModeEnum.Custom;
        }

        /// <summary>        
        /// Resets the ZoomFactor property to the default value.
        /// </summary>
        /// <remarks>This method is designed to be invoked by a code generator or a designer.</remarks>
        protected internal void ResetZoomFactor()
        {
            if (ShouldSerializeZoomFactor())
            {
                // Resetting goes through the setter at depth one, so ZoomMode also becomes
                // ActualSize.
                this.ZoomFactor = 1.0;
            }
        }

		/// <summary>
		/// Gets or sets a value indicating minimum allowed zoom factor.
		/// </summary>
		[C1Description("FenleVelPane.MinZoomFactor", "The minimum allowed zoom factor."), C1Category("Preview")]
		[DefaultValue(0.05)]
		public double MinZoomFactor
        {
            get { return minZoom; }
            set
            {
                using (new LayoutSection(this, HistorySavedActionsEnum.Zoom))
                {
                    minZoom = value;
                    // Raising the minimum pulls the current zoom up to it inside the same section.
                    // MaxZoomFactor does the same downwards.
                    if (ZoomFactor < minZoom)
                    {
                        ZoomFactor = minZoom;
                    }
                }
                OnPropertyChanged("MinZoomFactor");
            }
        }

		/// <summary>
		/// Gets or sets a value indicating maximum allowed zoom factor.
		/// </summary>
		[C1Description("FenleVelPane.MaxZoomFactor", "The maximum allowed zoom factor."), C1Category("Preview")]
		[DefaultValue(10d)]
		public double MaxZoomFactor
        {
            get { return maxZoom; }
            set
            {
                using (new LayoutSection(this, HistorySavedActionsEnum.Zoom))
                {
                    maxZoom = value;
                    if (ZoomFactor > maxZoom)
                    {
                        ZoomFactor = maxZoom;
                    }
                }
                OnPropertyChanged("MaxZoomFactor");
            }
        }

		/// <summary>
		/// Gets or sets a value indicating whether the rulers should display marks showing the current cursor position.
		/// </summary>
		[C1Description("FenleVelPane.TrackMousePosition", "Indicates whether the rulers should display marks showing the current cursor position."), C1Category("Preview")]
		[DefaultValue(false)]
		public bool TrackMousePosition
        {
            get { return isZoomChanged; }
            set
            {
                isZoomChanged = value;
                // The rulers are repainted only when tracking is turned off, so that stale
                // position marks are erased.
                if (!isZoomChanged)
                {
                    Invalidate(HorzPageRulerRectangle);
                    Invalidate(VertPageRulerRectangle);
                }
                OnPropertyChanged("TrackMousePosition");
            }
        }

		/// <summary>
		/// Gets or sets what measurement units should be used by the rulers.
		/// </summary>
		[C1Description("FenleVelPane.RulerUnits", "Specifies what measurement units should be used by the rulers."), C1Category("Preview")]
		[DefaultValue(RulerUnits.Default)]
		public RulerUnits RulerUnits
        {
            get { return rulerUnits; }
            set
            {
                rulerUnits = value;
                Invalidate(true);
                OnPropertyChanged("RulerUnits");
            }
        }

		/// <summary>
		/// Gets or sets a number of page rows shown in non-continuous mode.
		/// </summary>
		[C1Description("FenleVelPane.Rows", "The number of page rows shown in non-continuous mode."), C1Category("Preview")]
		[DefaultValue(1)]
		public int Rows
        {
            get { return horizontalPageGap; }
            set
            {
                using (new LayoutSection(this, HistorySavedActionsEnum.Rows))
                {
                    horizontalPageGap = value;
                }
                OnPropertyChanged("Rows");
            }
        }

		/// <summary>
		/// Gets or sets a number of page columns shown.
		/// </summary>
		[C1Description("FenleVelPane.Cols", "The number of page columns shown."), C1Category("Preview")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(1)]
		public int Cols
		{
			get { return columnCount; }
			set
			{
				// Fewer than one column is rejected before any layout work starts.
				if (value < 1)
                {
					throw new ArgumentOutOfRangeException();
                }
				using (new LayoutSection(this, HistorySavedActionsEnum.Cols))
				{
					columnCount = value;
					// A direct assignment switches PageLayout to Custom. A nested one, made while
					// a layout applies its column count, leaves it.
					if (layoutDepth == 1)
                    {
						PageLayout = PageLayoutEnum.Custom;
                    }
				}
				OnPropertyChanged("Cols");
			}
		}

		/// <summary>
		/// Gets or sets index of the next sheet to go when scrolling - NOT a page index.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(0)]
		[Browsable(false)]
		public int StartPageIdx
		{
			get { return startPage; }
			set
			{
				if (TrySetStartPage(value))
				{
					var oldPageLoc = GetPageByIndex(startPage);
					if (oldPageLoc != null)
					{
						// History is locked around the scroll, so the move is stored as a single
						// StartPageChange entry naming the page 1-based.
						LockHistory();
						// Scrolls so that the page's corner sits at the smaller of the sides
						// padding and the current pages padding from the view edge.
						SetScrollPosition(-oldPageLoc.pageBounds.X - documentOffset.X + Math.Min(SidesPadding.Width, PagesPaddingCurr.Width), -oldPageLoc.pageBounds.Y - documentOffset.Y + Math.Min(SidesPadding.Height, PagesPaddingCurr.Height), true);
						UnlockHistory(HistorySavedActionsEnum.StartPageChange, string.Format(Strings.History.StartPageChange, startPage + 1));
					}
				}
			}
		}

        private bool TrySetStartPage(int pageIdx)
        {
            // Clamped to an existing page. With 5 pages, 9 becomes 4 and -3 becomes 0, and with no
            // pages the result is 0. If the clamped value equals the current one, nothing scrolls
            // and no history is written.
            pageIdx = Math.Max(0, Math.Min(Pages.Count - 1, pageIdx));
            if (startPage != pageIdx)
            {
                startPage = pageIdx;
                OnPropertyChanged("StartPageIdx");
                return true;
            }
            return false;
        }

		/// <summary>
		/// Gets or sets a value indicating the preview scroll position.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PointF PreviewScrollPosition
        {
            get { return previewScrollOffset; }
            set { ScrollToPosition(value.X, value.Y); }
        }

		/// <summary>
		/// Gets or sets a value indicating the mouse mode (zoom, selection etc.).
		/// </summary>
		[C1Description("FenleVelPane.MouseMode", "The mouse mode (zoom, selection etc.)."), C1Category("Preview")]
		[DefaultValue(MouseModeEnum.Hand)]
		public MouseModeEnum MouseMode
		{
			get { return mouseMode; }
			set
			{
				mouseMode = value;
				UpdateCursor();
				OnPropertyChanged("MouseMode");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the user is allowed to hide/show margins by double-clicking the mouse in the
		/// gap between pages.
		/// </summary>
		[C1Description("FenleVelPane.HideMargins", "Indicates whether the user is allowed to hide/show margins by double-clicking the mouse in the gap between pages."), C1Category("Preview")]
		[DefaultValue(HideMarginsFlags.All)]
		public HideMarginsFlags HideMargins
		{
			get { return hideMargins; }
			set
			{
				hideMargins = value;
				UpdateCursor();
				OnPropertyChanged("HideMargins");
			}
		}

		/// <summary>
		/// Returns a value indicating which margins could be hidden. Readonly.
		/// </summary>
		[Browsable(false)]
		public HideMarginsFlags HideMarginsAvail
		{
			get
			{
				// All margins only when allMarginsHideable is set. Otherwise only horizontal ones
				// can be hidden, and only with a single column.
				if (allMarginsHideable)
                {
					return HideMarginsFlags.All;
                }
				if (Cols == 1)
                {
					return HideMarginsFlags.Horizontal;
                }
                return HideMarginsFlags.None;
            }
        }

		/// <summary>
		/// Indicates whether horizontal and/or vertical margins should be hidden.
		/// </summary>
		[C1Description("FenleVelPane.HideMarginsState", "Indicates whether horizontal and/or vertical margins should be hidden."), C1Category("Preview")]
		[DefaultValue(HideMarginsFlags.None)]
		public HideMarginsFlags HideMarginsState
		{
			get { return hiddenMargins; }
			set
			{
                // Rejects a value that shares no flag with HideMarginsAvail. Partial overlap is
                // accepted, for example All when only Horizontal is available.
                if (value != HideMarginsFlags.None && (value & HideMarginsAvail) == 0)
				{
					throw new InvalidOperationException();
				}
				using (new LayoutSection(this, HistorySavedActionsEnum.HideMarginsState))
				{
					hiddenMargins = value;
				}
				OnPropertyChanged("HideMarginsState");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to show horizontal and/or vertical rulers.
		/// </summary>
		[C1Description("FenleVelPane.ShowRulers", "Indicates whether to show horizontal and/or vertical rulers."), C1Category("Preview")]
		[DefaultValue(ShowRulersFlags.All)]
		public ShowRulersFlags ShowRulers
		{
			get { return rulerFlags; }
			set
			{
				using (new LayoutSection(this, HistorySavedActionsEnum.ShowRulers))
				{
					rulerFlags = value;
					ResourceProvider();
				}
				OnPropertyChanged("ShowRulers");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the printable area of the current printer will be highlighted.
		/// </summary>
		[C1Description("FenleVelPane.ShowPrintableArea", "Indicates whether to highlight the printable area of the current printer."), C1Category("Preview")]
		[DefaultValue(true)]
		public bool ShowPrintableArea
		{
			get { return showPageShadow; }
			set
			{
				using (new LayoutSection(this, HistorySavedActionsEnum.ShowPrintableArea))
				{
					showPageShadow = value;
					// Printer settings are fetched only when both ShowPrintableArea and
					// PrintingLayout are on.
					if (showPageShadow && PrintingLayout)
                    {
						GetPrinterSettings(false);
                    }
				}
				OnPropertyChanged("ShowPrintableArea");
			}
		}

		/// <summary>
		/// Specifies whether to show the original page outline (as a dashed line) when PrintingLayout is true and the printer paper doesn't match the original page size.
		/// </summary>
		[C1Description("FenleVelPane.ShowPageOutline", "Indicates whether to show the original page outline (as a dashed line) when PrintingLayout is true and the printer paper does not match the original page size."), C1Category("Preview")]
		[DefaultValue(true)]
		public bool ShowPageOutline
		{
			get { return showOutline; }
			set
			{
				showOutline = value;
				Invalidate();
				OnPropertyChanged("ShowPageOutline");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to show the physical printing layout (printer page size and the location of the document pages' on the paper. 
		/// </summary>
		[C1Description("FenleVelPane.PrintingLayout", "Indicates whether to show the physical printing layout (printer page size and the location of the document pages' on the paper)."), C1Category("Preview")]
		[DefaultValue(false)]
		public bool PrintingLayout
		{
			get { return isPrintPreviewMode; }
			set
			{
				using (new LayoutSection(this, HistorySavedActionsEnum.PrintingLayout))
				{
					isPrintPreviewMode = value;
				}
				if (isPrintPreviewMode && ShowPrintableArea)
                {
					// Unlike ShowPrintableArea, this fetch happens after the layout section has
					// closed.
					GetPrinterSettings(false);
                }
				OnPropertyChanged("PrintingLayout");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to show a cancellable print progress dialog while printing a document.
		/// </summary>
		[C1Description("FenleVelPane.ShowPrintProgressDialog", "Indicates whether to show a cancellable print progress dialog while printing a document."), C1Category("Preview")]
		[DefaultValue(false)]
		public bool ShowPrintProgressDialog
		{
			get { return isFitToWidth; }
			set
			{
				isFitToWidth = value;
				OnPropertyChanged("ShowPrintProgressDialog");
			}
		}

		/// <summary>
		/// Gets a reference to print options.
		/// </summary>
		[C1Description("FenleVelPane.PrintOptions", "The print options."), C1Category("Preview")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public C1.FenleVel.C1PrintOptions PrintOptions
		{
			get { return printOptions; }
		}

		/// <summary>
		/// Gets or sets a value indicating the current printer settings.
		/// </summary>
		[Browsable(false), DefaultValue((string)null), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public PrinterSettings PrinterSettings
		{
			get { return printerSettings; }
			set
			{
				// Goes through ApplyPrinterSettings before listeners are notified.
				ApplyPrinterSettings(value);
				OnPropertyChanged("PrinterSettings");
			}
		}
	}
	#endregion
}
