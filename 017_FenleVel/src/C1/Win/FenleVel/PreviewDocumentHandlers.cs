/*
 * Connects a preview pane to a document source: DocumentPreviewSource wraps one C1PrintDocument
 * and MultiDocumentPageSource wraps a C1MultiDocument. Each handler subscribes to its document's
 * events in the constructor and mirrors added, changed, deleted or cleared pages into pane.Pages
 * as preview page objects. Each removes those subscriptions in Release. Both turn the document's
 * nonzero busy state into a BusySection on the pane. The single-document handler also keeps the
 * on-screen form controls (input fragments) positioned as the pane scrolls or zooms, handles Enter
 * and Tab navigation among them, and converts coordinates between resolved document units and
 * client pixels using the pane's DPI.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Collections.Generic;
using System.Windows.Forms;

using C1.FenleVel;


namespace C1.Win.FenleVel
{
	/// <summary>
	/// Handler for a single print document. It implements ICollectionOwner so that
	/// _visibleFragments can report changes to it, but every callback below is empty.
	/// </summary>
	internal class DocumentPreviewSource : DocumentHandlerBase, ICollectionOwner
	{
		/// <summary>
		/// Set to null by Release; the guards on _document elsewhere rely on that.
		/// </summary>
		private C1PrintDocument _document;
		/// <summary>
		/// Preview items for the input fragments currently on screen, each owning a control;
		/// UpdatePageFragments rebuilds the set.
		/// </summary>
		private PageItemCollection _visibleFragments;
		/// <summary>
		/// Starts true and is cleared only by GetGridSize, when a page's X/Y differs from the row
		/// and column its list position implies. While it is true, IsCellValid matches X/Y directly
		/// instead of walking the rows.
		/// </summary>
		private bool _layoutFlatDirty;
		/// <summary>
		/// Busy section opened by this handler while the document reports a nonzero busy state;
		/// disposing it ends that busy period.
		/// </summary>
		private FenleVelPane.BusySection _operationInProgress;
		/// <summary>
		/// User actions waiting for FlushQueuedActions, kept in arrival order.
		/// </summary>
		private List<PendingAction> _layoutPendingUA;

		#region ** constructor / destructor

		public DocumentPreviewSource(FenleVelPane preview, C1PrintDocument c1Document)
			: base(preview)
		{
			_layoutFlatDirty = true;
			_layoutPendingUA = new List<PendingAction>();
			_visibleFragments = new PageItemCollection(this);

			_document = c1Document;
			_document.BusyStateChanged += new EventHandler(biDocument_BusyStateChanged);

			_document.PageAdded += new PageEventHandler(_document_PageAdded);
			_document.PageChanged += new PageEventHandler(_document_PageChanged);
			_document.PageDeleted += new PageEventHandler(_document_PageDeleted);
			_document.PagesClear += new EventHandler(_document_PagesClear);
			_document.FormsStyleChanged += new EventHandler(_document_FormsStyleChanged);

			// ForwardsLongOperations is virtual; Release checks the same property, so subscribing
			// and unsubscribing stay paired as long as an override returns a constant.
			if (ForwardsLongOperations)
				_document.LongOperation += new LongOperationEventHandler(_document_LongOperation);

			pane.PropertyChanged += new PropertyChangedEventHandler(_preview_PropertyChanged);
		}

		/// <summary>
		/// Removing handlers through new delegate instances works because delegate equality
		/// compares target and method. The _document check makes a second call skip straight to
		/// base.Release.
		/// </summary>
		protected override void Release()
		{
			if (_document != null)
			{
				// Fragment controls are dropped while the document that owns the fragments is
				// still referenced.
				_visibleFragments.Clear();
				_document.BusyStateChanged -= new EventHandler(biDocument_BusyStateChanged);

				_document.PageAdded -= new PageEventHandler(_document_PageAdded);
				_document.PageChanged -= new PageEventHandler(_document_PageChanged);
				_document.PageDeleted -= new PageEventHandler(_document_PageDeleted);
				_document.PagesClear -= new EventHandler(_document_PagesClear);
				_document.FormsStyleChanged -= new EventHandler(_document_FormsStyleChanged);

				if (ForwardsLongOperations)
					_document.LongOperation -= new LongOperationEventHandler(_document_LongOperation);

				_document = null;
				_layoutPendingUA.Clear();

				if (pane != null)
					pane.PropertyChanged -= new PropertyChangedEventHandler(_preview_PropertyChanged);
			}

			base.Release();
		}

		protected virtual bool ForwardsLongOperations
		{
			get
			{
				return true;
			}
		}
		#endregion

		#region ** user's action queueing (for Forms support)

		/// <summary>
		/// The action is only stored here, and a window message is posted to the pane if its handle
		/// exists. Nothing is dispatched until FlushQueuedActions runs.
		/// </summary>
		internal void QueueAction(UserActionEnum ua, RenderInputBase inputElement)
		{
			_layoutPendingUA.Add(new PendingAction(ua, inputElement));

			if (Pane != null && Pane.IsHandleCreated)
				C1.Util.Win.Win32.PostMessage(Pane.Handle, 1124,
					IntPtr.Zero, IntPtr.Zero);
		}

		/// <summary>
		/// Takes actions from the front of the list, so dispatch is first-in first-out. Because
		/// each action is removed before dispatch, an action queued by a handler during the loop is
		/// processed in the same loop.
		/// </summary>
		internal void FlushQueuedActions()
		{
			while (_layoutPendingUA.Count > 0)
			{
				PendingAction uA = _layoutPendingUA[0];
				_layoutPendingUA.RemoveAt(0);
				DispatchUserAction(uA.ActionType, uA.InputElement);
			}

			_layoutPendingUA.Clear();
		}

		#endregion

		#region ** document event handlers

		/// <summary>
		/// Opens a busy section only when none is held and the pane isn't already busy. When the
		/// busy state drops to zero, it closes only the section this handler opened.
		/// </summary>
		private void biDocument_BusyStateChanged(object sender, EventArgs e)
		{
			// make sure that viewer isn't disposed
			if (pane == null)
				return;

			if (((C1PrintDocument)sender).BusyState != 0)
			{
				// make sure busy is on
				if (_operationInProgress == null && !pane.Busy)
					_operationInProgress = new FenleVelPane.BusySection(pane);
			}
			else
			{
				// make sure busy is off
				if (_operationInProgress != null)
				{
					_operationInProgress.Dispose();
					_operationInProgress = null;
				}
			}
		}

		/// <summary>
		/// Copies the document's FormsStyle onto every visible control that implements
		/// IScalableControl; other controls are left alone.
		/// </summary>
		private void _document_FormsStyleChanged(object sender, EventArgs e)
		{
			foreach (PreviewPageItem pgFrg in _visibleFragments)
			{
				IScalableControl sc = pgFrg.Control as IScalableControl;

				if (sc != null)
					sc.FormsStyle = _document.FormsStyle;
			}
		}

		/// <summary>
		/// Scrolling and zooming change which pages are visible and where they sit, so the fragment
		/// controls are repositioned.
		/// </summary>
		private void _preview_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == @"PreviewScrollPosition" ||
				e.PropertyName == @"ZoomFactor" ||
				e.PropertyName == @"ZoomMode")
				UpdatePageFragments();
		}

		private void _document_PagesClear(object sender, EventArgs e)
		{
			using (new RenderingScope(this))
			{
				pane.Pages.Clear();
				_visibleFragments.Clear();
			}
		}

		/// <summary>
		/// The compatibility option selects the default smoothing mode; otherwise pages render with
		/// HighQuality smoothing.
		/// </summary>
		private SmoothingMode GetPageSmoothing()
		{
			if (pane.CompatibilityOptions.DefaultSmoothingMode)
				return SmoothingMode.Default;
            return SmoothingMode.HighQuality;
        }

		/// <summary>
		/// The document page index is used as the insert position, which keeps pane.Pages aligned
		/// one-to-one with _document.Pages.
		/// </summary>
		private void _document_PageAdded(object sender, PageEventArgs e)
		{
			using (new RenderingScope(this))
			{
				pane.Pages.Insert(e.Page.Index, new PreviewPageC1Doc(_document, e.Page.Index, GetPageSmoothing()));
			}
		}

		/// <summary>
		/// Replaces the preview page object and then refreshes the fragment controls, because the
		/// page's inputs may have moved.
		/// </summary>
		private void _document_PageChanged(object sender, PageEventArgs e)
		{
			using (new RenderingScope(this))
			{
				pane.Pages[e.Page.Index] = new PreviewPageC1Doc(_document, e.Page.Index, GetPageSmoothing());
				UpdatePageFragments();
			}
		}

		/// <summary>
		/// The entry in _visibleFragments is removed by the deleted page's index first, then the
		/// page is removed from pane.Pages.
		/// </summary>
		private void _document_PageDeleted(object sender, PageEventArgs e)
		{
			using (new RenderingScope(this))
			{
				_visibleFragments.Remove(e.Page.Index);
				pane.Pages.RemoveAt(e.Page.Index);
			}
		}

		private void _document_LongOperation(object sender, LongOperationEventArgs e)
		{
			pane.OnLongOperation(e.Complete, e.CanCancel);
		}
		#endregion

		#region ** overrides

		public override object Document
		{
			get
			{
				return _document;
			}
		}

		/// <summary>
		/// Builds a PageSettings from the document's page layout for the pane's printer settings.
		/// It returns null if the document, its page layout or that layout's settings are missing.
		/// </summary>
		public override PageSettings DefaultPageSettings
		{
			get
			{
				if (_document == null || _document.PageLayout == null || _document.PageLayout.PageSettings == null)
					return null;

				return _document.PageLayout.PageSettings.ToPageSettings(_document, pane == null ? null : pane.PrinterSettings);
			}
			// The old settings are captured before assigning, so HasPageSettingsChanged can
			// compare old with new. The document reflows only when layout is allowed and the
			// settings actually differ.
			set
			{
				PageSettings current = DefaultPageSettings;
				_document.PageLayout.PageSettings.AssignFrom(value);

				if (IsReadyToLayout && HasPageSettingsChanged(current))
					_document.Reflow();
			}
		}

		public override bool IsPrintable
		{
			get
			{
				return _document != null && IsReadyToLayout;
			}
		}

		/// <summary>
		/// An empty document is reflowed; otherwise one preview page is added per existing page.
		/// Progress is reported as i/count, so with 4 pages the pane sees 0, 0.25, 0.5 and 0.75.
		/// </summary>
		public override void LoadPages()
		{
			if ( _document.Pages.Count == 0 )
				_document.Reflow();
			else
			{
				using (new FenleVelPane.BusySection(pane))
				{
					try
					{
						pane.Pages.BeginUpdate();

						// The loop condition also stops the loop if _document becomes null.
						for ( int i = 0 ; ( _document != null ) && ( i < _document.Pages.Count ) ; i++ )
						{
							pane.Pages.Add( new PreviewPageC1Doc( _document, i, GetPageSmoothing() ) );
							pane.OnLongOperation( (double)i / (double)_document.Pages.Count, false );
						}

						pane.Pages.EndUpdate();
					}
					catch ( Exception ex )
					{
						// Failures while building pages are reported to the pane instead of
						// propagating.
						pane.ReportException( ex );
					}
				}
			}
		}

		public override bool IsReadyToLayout
		{
			get
			{
				if (_document == null)
					return false;

				// && binds tighter than ||. A document with a generate handler is therefore ready
				// even when user reflow is disabled or it is not reflowable.
				return !_document.DisableUserReflow && _document.Reflowable || _document.HasGenerateDocumentHandler;
			}
		}

		public override void Rebuild()
		{
			if (!IsReadyToLayout)
				return;

			using (new RenderingScope(this))
			{
				_document.Reflow();
			}
		}
		
		/// <summary>
		/// newVal is in pane pixels; dividing by DPI gives inches, so 192 at 96 DPI becomes a 2
		/// inch margin. Left and right use DpiX, top and bottom use DpiY. Vertical changes nothing
		/// but still reflows and returns true.
		/// </summary>
		public override bool SetMargin(MarginIndexEnum mi, float newVal)
		{
			if (!IsReadyToLayout)
				return false;

			using (new RenderingScope(this))
			{
				switch (mi)
				{
					case MarginIndexEnum.Left:
						_document.PageLayout.PageSettings.LeftMargin = new Unit(newVal / pane.DpiX, UnitTypeEnum.Inch);
						break;
					case MarginIndexEnum.Right:
						_document.PageLayout.PageSettings.RightMargin = new Unit(newVal / pane.DpiX, UnitTypeEnum.Inch);
						break;
					case MarginIndexEnum.Top:
						_document.PageLayout.PageSettings.TopMargin = new Unit(newVal / pane.DpiY, UnitTypeEnum.Inch);
						break;
					case MarginIndexEnum.Bottom:
						_document.PageLayout.PageSettings.BottomMargin = new Unit(newVal / pane.DpiY, UnitTypeEnum.Inch);
						break;
					case MarginIndexEnum.Vertical:
						break;
				}

				_document.Reflow();
			}

			return true;
		}

		/// <summary>
		/// Takes sizes from the resolved page and converts them to document units at the pane's
		/// DPI. Header and footer heights use the vertical DPI. With no document, everything comes
		/// back empty or zero.
		/// </summary>
		public override void GetPageLayout(int pageIdx, out SizeF paperSize, out RectangleF bodyBounds, out float header, out float footer)
		{
			if (_document == null)
			{
				paperSize = Size.Empty;
				bodyBounds = RectangleF.Empty;
				header = footer = 0.0F;
				return;
			}

			ResolvedPage page = _document.Pages[pageIdx].ResolvedPage;
			PrintingUtil.LayoutPage(page, UnitTypeEnum.Document, pane.DpiX, pane.DpiY, out paperSize, out bodyBounds);

			header = (float)_document.FromRU(page.Header.Bounds.Height, UnitTypeEnum.Document, pane.DpiY);
			footer = (float)_document.FromRU(page.Footer.Bounds.Height, UnitTypeEnum.Document, pane.DpiY);
		}

		//override some of the methods for special treatment
		//when PageLayout==PageLayoutEnum.Grid.
		//for other settings the document page arrangement is used.
		public override Size GetGridSize()
		{
			// In grid layout, rows are runs of consecutive pages that share the same Y, and the
			// width is the longest run. For pages with Y = 0, 0, 1 the result is 2 wide by 2 high.
			if (_document == null)
				return Size.Empty;

			if (pane.PageLayout != PageLayoutEnum.Grid)
				return base.GetGridSize (); 

			Size retVal = new Size(0, 0);

			int lastYIndex = -1, col = 0;
			foreach (C1Page page in _document.Pages)
			{
				if (page.Y == lastYIndex)
					col++;
				else
				{
					col = 1;

					lastYIndex = page.Y;
					retVal.Height++;
				}

				retVal.Width = Math.Max(retVal.Width, col);

				// After this page, the row index is Height-1 and the column index is col-1. Any
				// page whose own Y/X differs from that clears the flat flag for good.
				if (_layoutFlatDirty && !(page.Y == retVal.Height - 1 && page.X == col - 1))
					_layoutFlatDirty = false;
			}

			return retVal;
		}

		//scan the collection of pages looking for a rectangle by X, Y fields.
		public override bool IsCellValid(
			FenleVelPane viewer,
			Point position,
			Size size)
		{
			if (_document == null)
				return false;

			if (viewer.PageLayout != PageLayoutEnum.Grid)
				return base.IsCellValid(viewer, position, size);

			// When coordinates match positions, the scan looks for a page with exactly this X/Y.
			// It can start at index position.Y because each earlier row holds at least one page.
			if (_layoutFlatDirty)
			{
				for (int i = position.Y; i < _document.Pages.Count; i++)
					if (_document.Pages[i].Y == position.Y && _document.Pages[i].X == position.X)
						return true;

				return false;
			}

			// Otherwise it derives row and column from runs of equal Y, as GetGridSize does, and
			// stops as soon as the walk passes the requested cell.
			int lastYIndex = -1, currXIndex = -1, currYIndex = -1;
			foreach (C1Page page in _document.Pages)
			{
				if (page.Y == lastYIndex)
					currXIndex++;
				else
				{
					currXIndex = 0;
					lastYIndex = page.Y;
					currYIndex++;
				}

				if (currYIndex == position.Y)
				{
					if (currXIndex == position.X)
						return true;
					//assume consecutive coordinates to stop processing.
					if (currXIndex > position.X)
						return false;
				}
				else if (currYIndex > position.Y)
					return false;
			}

			return false;
		}

		//locate document point by mouse position, with correct conversion to document units here.
		public override bool ClientToDocument(Point position, out int pgIdx, out PointD pt)
		{
			// The base maps the mouse point to a page and a point; that point is then converted to
			// the document's resolved units using the pane's DPI on each axis.
			if (!base.ClientToDocument(position, out pgIdx, out pt))
				return false;

			pt = new PointD(
				_document.ToRU(pt.X, UnitTypeEnum.Document, pane.DpiX),
				_document.ToRU(pt.Y, UnitTypeEnum.Document, pane.DpiY));

			return true;
		}

		//convert from internal coordinates to client screen
		public override bool DocumentToClient(int pageIdx, PointD p, out Point pt)
		{
			// The inverse of ClientToDocument: resolved units are turned into document units at
			// the pane's DPI before the base maps them to client pixels.
			return base.DocumentToClient(
				pageIdx, 
				_document.FromRU(p, UnitTypeEnum.Document, pane.DpiX, pane.DpiY),
				out pt);
		}

		public override bool TryFindLocation(IDocumentLocation dloc, out int pageIndex, out RectangleF absoluteBounds)
		{
			// This conversion uses the screen DPI, not the pane's DPI, and it always reports
			// success.
			pageIndex = dloc.PageIndex;
			absoluteBounds = _document.FromRU(dloc.Location, UnitTypeEnum.Document, 
				GraphicsUtils.ScreenDpiX, GraphicsUtils.ScreenDpiY).ToRectangleF();

			return true;
		}

		public override C1AnchorInfo FindAnchor(string linkTarget)
		{
			C1AnchorInfo info = _document.FindAnchor(linkTarget);

			// Returns null when the anchor is not found. Otherwise it rebuilds the location with
			// bounds converted to document units at the pane's DPI and tags it with pane.DpiX.
			return info == null ?
				null :
				new C1AnchorInfo(info.Anchor, new DocumentLocation(info.DocumentLocation.PageNo, info.DocumentLocation.PageIndex,
					_document.FromRU(info.DocumentLocation.Bounds, UnitTypeEnum.Document, pane.DpiX, pane.DpiY), 
					UnitTypeEnum.Document, pane.DpiX));
		}

		public override C1HyperlinkInfoCollection GetHyperlinks(int pageIdx)
		{
			// Null is passed through when the page has no hyperlink collection.
			C1HyperlinkInfoCollection coll = _document.Pages[pageIdx].GetHyperlinks();
			if (coll == null)
				return null;

			foreach (C1HyperlinkInfo info in coll)
				foreach (C1HyperlinkInfo.Area area in info.Areas)
					_document.FromRU(area.Region, UnitTypeEnum.Document, pane.DpiX, pane.DpiY);

			return coll;
		}
		#endregion

		#region ** overrides - serialization support

		protected override Type GetStorageType()
		{
			return typeof(VisitedDocumentStorageC1Doc);
		}

		protected override void WriteContent(Stream stream)
		{
			_document.Save(stream);
		}

		/// <summary>
		/// A non-empty document title replaces the suggested title and turns automatic titling off;
		/// an empty title leaves both arguments unchanged.
		/// </summary>
		public override void PrepareSave(ref string title, ref bool autoTitle)
		{
			if (_document.DocumentInfo.Title.Length > 0)
			{
				title = _document.DocumentInfo.Title;
				autoTitle = false;
			}
		}
		#endregion

		#region ** fragments management

		/// <summary>
		/// With ClipPage set, the control is limited to the page body; otherwise it is limited to
		/// the full page. If the page rectangle can't be mapped to the client, the bounds pass
		/// through unchanged.
		/// </summary>
		private void ConfigureFragmentsControl(PreviewPageItem pf, Rectangle controlBounds)
		{
			RectangleD rect;
			if (_document.ClipPage)
				// when the page is clipped, intersect control's bounds with the page body's rectangle
				rect = pf.RenderFragment.ResolvedPage.Body.Bounds;
			else 
				// otherwise, use the entire page
				rect = new RectangleD(0, 0, pf.RenderFragment.ResolvedPage.FullWidth, pf.RenderFragment.ResolvedPage.FullHeight);

			Rectangle r = Rectangle.Empty;
			if (DocumentRectToClient(pf._pageIndex, rect, ref r))
				controlBounds.Intersect(r);

			pf.Configure(pane, controlBounds);
		}

		/// <summary>
		/// Runs in two passes inside SuspendLayout/ResumeLayout. The first pass walks backwards so
		/// RemoveAt(i) never shifts entries still to be visited, and keeps only items whose page is
		/// visible and mappable. The second pass adds input fragments of visible pages that are
		/// mappable and not yet present.
		/// </summary>
		private void UpdatePageFragments()
		{
			pane.SuspendLayout();

			// update existing controls
			for (int i = _visibleFragments.Count - 1; i >= 0; i--)
			{
				PreviewPageItem pf = _visibleFragments[i];

				int pageIndex = pf._pageIndex;

				// An item with page index -1 is not on any page, so it is always disposed.
				if (pageIndex != -1 && pane.GetPageVisibility(pageIndex) > 0.0)
				{
					// update the page fragment
					Rectangle controlBounds = Rectangle.Empty;

					if (DocumentRectToClient(pageIndex, pf._pageBounds, ref controlBounds))
					{
						ConfigureFragmentsControl(pf, controlBounds);
						continue;
					}
				}

				// remove the control
				pf.Dispose();
				_visibleFragments.RemoveAt(i);							
			}

            // add new controls
            for (int i = 0; i < pane.Pages.Count; i++)
            {
                if (pane.GetPageVisibility(i) > 0.0)
                {
                    foreach (RenderInputFragment frag in _document.Pages[i].GetInputFragments(false))
                    {
                        Rectangle controlBounds = Rectangle.Empty;

                        if (DocumentRectToClient(i, frag.InnerBoundsOnPage, ref controlBounds) && _visibleFragments.IndexOf(frag) == -1)
                        {
                            PreviewPageItem pf = new PreviewPageItem(frag);

                            ConfigureFragmentsControl(pf, controlBounds);
                            _visibleFragments.Add(pf);
                        }
                    }
                }
            }

            // Listeners are notified once, after both passes, rather than per change.
            _visibleFragments.OnChanged();

			pane.ResumeLayout();
		}

		/// <summary>
		/// Handles the Enter key. While the pane itself has focus, pf stays null. Otherwise a
		/// current fragment is required, or the key is not handled.
		/// </summary>
		internal override bool TryProcessKey(ref System.Windows.Forms.Keys keyData)
		{
			PreviewPageItem pf = null;
            if (!pane.Focused)
            {
                // we continue tabbing...
                pf = _visibleFragments.CurrentPageFragment;

                if (pf == null)
                    return false;
            }

			switch (_document.FormsKeyActionEnter)
			{
				case FormsKeyActionEnterEnum.Tab:
					// In Tab mode the key is rewritten to Tab and focus moves forward as if Tab
					// had been pressed.
					keyData = System.Windows.Forms.Keys.Tab;
					return TryInvalidate(true);

                case FormsKeyActionEnterEnum.Click:
					RenderInputButton bt = null; 

                    if (pf != null)
                    {
                        // The current fragment's accept button takes precedence over the
                        // document-wide one, and either is triggered by dispatching a mouse click.
                        bt = pf.RenderFragment.AcceptButton;
                    }

                    if (bt == null)
						bt = _document.AcceptButton;

					if (bt != null)
					{
						DispatchUserAction(UserActionEnum.MouseClick, bt);
						return true;
					}
					return false;

				default:
					return false;
			}
		}

		/// <summary>
		/// Moves focus out of the preview, to the next control after the print preview control (or
		/// after the pane when there is none) within their parent. Nothing happens when there is no
		/// parent.
		/// </summary>
		private void EnslavedTabbing(bool forward)
		{
			if (pane == null)
				return;

			C1PrintPreviewControl pfc = pane.PrintPreviewControl;
			Control c = pfc != null ? pfc : (Control)pane;

			if (c.Parent == null)
				return;

			c.Parent.SelectNextControl(c,
				forward, true, false, true);
		}

		/// <summary>
		/// Picks the fragment that Tab moves to. It starts from the pane's own next control, then
		/// the document's FormsKeyActionTab mode overrides that choice when the current fragment is
		/// the first or last on its page or in the document.
		/// </summary>
		internal override bool TryInvalidate(bool forward)
		{
			RenderInputFragment pf = _visibleFragments.CurrentInputFragment;

			if (pf == null)
				return false;

			RenderInputFragment firstPageInputFragment = _document.FindInputFragment(pf.PageIndex, true);
			RenderInputFragment lastPageInputFragment = _document.FindInputFragment(pf.PageIndex, false);
			RenderInputFragment firstDocInputFragment = _document.FindInputFragment(0, true);
			RenderInputFragment lastDocInputFragment = _document.FindInputFragment(_document.Pages.Count - 1, false);

			RenderInputFragment next = null;

			Control nextCtl = pane.GetNextControl(_visibleFragments.CurrentPageFragment.Control, forward);
            
			if (nextCtl != null)
            {
				PreviewPageItem npf = _visibleFragments.GetPageFragment(nextCtl);
				if (npf != null)
                    next = npf.RenderFragment;
            }

			switch (_document.FormsKeyActionTab)
			{
				case FormsKeyActionTabEnum.Page:
					// Page mode: focus stays on the first or last fragment of the page instead of
					// leaving it.
					if (!forward && pf == firstPageInputFragment)
						next = pf;
					else if (forward && pf == lastPageInputFragment)
						next = pf;
					break;

				case FormsKeyActionTabEnum.Fragment:
					// Fragment mode: focus wraps around within the current page.
					if (forward && pf == lastPageInputFragment)
						next = firstPageInputFragment;
					else if (!forward && pf == firstPageInputFragment)
						next = lastPageInputFragment;
					break;

				case FormsKeyActionTabEnum.Form:
					// Form mode: at a page boundary focus leaves the preview for the neighbouring
					// control.
					if ((forward && pf == lastPageInputFragment) ||
						(!forward && pf == firstPageInputFragment))
					{
                        EnslavedTabbing(forward);
						return true;
					}
					break;

				case FormsKeyActionTabEnum.Document:
					// Document mode: crossing a page edge goes to the first or last fragment of
					// the adjacent page, and focus stops at the ends of the document.
					if (forward)
					{
						if (pf == lastDocInputFragment)
							next = pf;
						else if (pf == lastPageInputFragment)
							next = _document.FindInputFragment(pf.PageIndex + 1, true);
					}
					else
					{
						if (pf == firstDocInputFragment)
							next = pf;
						else if (pf == firstPageInputFragment)
							next = _document.FindInputFragment(pf.PageIndex - 1, false);
					}
					break;

				case FormsKeyActionTabEnum.CycleDocument:
					// CycleDocument mode: like Document mode, but the ends of the document wrap to
					// each other.
					if (forward)
					{
						if (pf == lastDocInputFragment)
							next = firstDocInputFragment;
						else if (pf == lastPageInputFragment)
							next = _document.FindInputFragment(pf.PageIndex + 1, true);
					}
					else
					{
						if (pf == firstDocInputFragment)
							next = lastDocInputFragment;
						else if (pf == firstPageInputFragment)
							next = _document.FindInputFragment(pf.PageIndex - 1, false);
					}
					break;

				case FormsKeyActionTabEnum.Application:
					// Application mode crosses pages like Document mode, but leaves the preview at
					// the first or last fragment of the document.
					if (forward && pf == lastDocInputFragment ||
						!forward && pf == firstDocInputFragment)
					{
						EnslavedTabbing(forward);
						return true;
					}
					else if ( ( forward && ( pf != lastDocInputFragment ) && ( pf == lastPageInputFragment ) ) )
						next = _document.FindInputFragment( pf.PageIndex + 1, true );
					else if ( ( !forward && ( pf != firstDocInputFragment ) && ( pf == firstPageInputFragment ) ) )
						next = _document.FindInputFragment( pf.PageIndex - 1, false );
					break;
			}

			// next may be pf itself, meaning focus stays where it is; the key still counts as
			// handled.
			if (next != null)
			{
				FocusInputFragment(next);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Fragments from another document are ignored. An off-screen page is brought into view by
		/// setting StartPageIdx before the fragment's rectangle is made visible, and the control is
		/// focused only if a preview item exists for it.
		/// </summary>
		public void FocusInputFragment(RenderInputFragment next)
		{
			if (next == null || next.Document != _document)
				return;
			// ensure the page is visible
			
			int pageIndex = next.PageIndex;
			
			if (pane.GetPageVisibility(pageIndex) <= 0.0)
				pane.StartPageIdx = pageIndex;


			Rectangle r = Rectangle.Empty;
			if ( DocumentRectToClient(  pageIndex, next.InnerBoundsOnPage, ref r))
			{
				pane.MakeClientVisible(r);
				PreviewPageItem pf = _visibleFragments.GetPageFragment(next);
                if (pf != null)
                    pf.Control.Focus();
            }
		}

		public void DispatchUserAction(UserActionEnum ua, RenderInputBase inputElement)
		{
			bool cancel;
			bool secured = false;

			// Each action that matches the user action and has a handler first raises
			// OnFormsUserAction, and its handler runs only if that call did not set cancel.
			if (inputElement.HasInputActions)
				// test if there's a User Action for the current element first
				foreach (InputAction act in inputElement.InputActions)
					if (act.UserAction == ua && act.ActionHandler != null)
					{
						// throw events only for UserActions for which the handler is not empty
						secured = true;
						pane.OnFormsUserAction(inputElement, ua, act, out cancel);
						if (!cancel)
							pane.ExecuteActionHandler(act.ActionHandler);
					}

			// fire the UserAction unless any peices of code handled it (thus deliberately canceling the default behaviour)
			if (!secured)
				pane.OnFormsUserAction(inputElement, ua, null, out cancel);
		}
		#endregion

		#region ** ICollectionOwner members
		/// <summary>
		/// Collection change notifications need no response from this handler.
		/// </summary>
		void C1.FenleVel.ICollectionOwner.OnClear(object sender) { }
		void C1.FenleVel.ICollectionOwner.OnClearComplete(object sender) { }
		void C1.FenleVel.ICollectionOwner.OnInsert(object sender, int index, object value) { }
		void C1.FenleVel.ICollectionOwner.OnInsertComplete(object sender, int index, object value) { }
		void C1.FenleVel.ICollectionOwner.OnRemove(object sender, int index, object value) { }
		void C1.FenleVel.ICollectionOwner.OnRemoveComplete(object sender, int index, object value) { }
		void C1.FenleVel.ICollectionOwner.OnSet(object sender, int index, object oldValue, object newValue) { }
		void C1.FenleVel.ICollectionOwner.OnSetComplete(object sender, int index, object oldValue, object newValue) { }

		#endregion

		/// <summary>
		/// One queued user action: what was done and to which input element.
		/// </summary>
		internal struct PendingAction
		{
			public UserActionEnum ActionType;
			public RenderInputBase InputElement;

			public PendingAction(UserActionEnum ua, RenderInputBase ie)
			{
				ActionType = ua;
				InputElement = ie;
			}
		}
	}
	/// <summary>
	/// Read-only handler for a multi-document: it mirrors pages and converts locations, but it does
	/// not reflow, does not change margins and reports itself as not printable.
	/// </summary>
	internal class MultiDocumentPageSource : DocumentHandlerBase
	{
		private C1MultiDocument _document;
		private FenleVelPane.BusySection _operationInProgress;
		private PageSettings _defaultPageSettings;

		#region ** constructor / destructor

		public MultiDocumentPageSource(FenleVelPane preview, C1MultiDocument multiDocument)
			: base(preview)
		{
			_document = multiDocument;
			_document.BusyStateChanged += new EventHandler(_document_BusyStateChanged);

			_document.PagesAdded += new PagesEventHandler(_document_PagesAdded);
			_document.PagesChanged += new PagesEventHandler(_document_PagesChanged);
			_document.PagesClear += new EventHandler(_document_PagesClear);

			if (ForwardsLongOperations)
				_document.LongOperation += new LongOperationEventHandler(_document_LongOperation);
		}

		private SmoothingMode GetPageSmoothing()
		{
			if (pane.CompatibilityOptions.DefaultSmoothingMode)
				return SmoothingMode.Default;
            return SmoothingMode.HighQuality;
        }

		private void _document_BusyStateChanged(object sender, EventArgs e)
		{
			// make sure that viewer isn't disposed
			if (pane == null)
				return;

			if (((C1MultiDocument)sender).BusyState != 0)
			{
				// make sure busy is on
				if (_operationInProgress == null && !pane.Busy)
					_operationInProgress = new FenleVelPane.BusySection(pane);
			}
			else
			{
				// make sure busy is off
				if (_operationInProgress != null)
				{
					_operationInProgress.Dispose();
					_operationInProgress = null;
				}
			}
		}

		/// <summary>
		/// Inserts PageCount pages starting at FirstPageIndex; FirstPageIndex 3 with PageCount 2
		/// fills positions 3 and 4. Each preview page is built with the pane's DPI.
		/// </summary>
		private void _document_PagesAdded(C1MultiDocument sender, PagesEventArgs e)
		{
			using (new RenderingScope(this))
			{
				for (int i = 0; i < e.PageCount; i++)
					pane.Pages.Insert(
						i + e.FirstPageIndex,
						new PreviewPageMultiDoc(_document,
						i + e.FirstPageIndex, GetPageSmoothing(),
						pane.DpiX, pane.DpiY));
			}
		}

		/// <summary>
		/// Replaces the same range of pane pages with fresh preview page objects.
		/// </summary>
		private void _document_PagesChanged(C1MultiDocument sender, PagesEventArgs e)
		{
			using (new RenderingScope(this))
			{
				for (int i = 0; i < e.PageCount; i++)
					pane.Pages[i + e.FirstPageIndex] =
						new PreviewPageMultiDoc(_document,
						i + e.FirstPageIndex, GetPageSmoothing(),
						pane.DpiX, pane.DpiY);
			}
		}

		private void _document_PagesClear(object sender, EventArgs e)
		{
			using (new RenderingScope(this))
			{
				pane.Pages.Clear();
			}
		}

		private void _document_LongOperation(object sender, LongOperationEventArgs e)
		{
			if (pane != null)
				pane.OnLongOperation(e.Complete, e.CanCancel);
		}
		#endregion

		#region ** overrides
		protected override void Release()
		{
			if (_document != null)
			{
				_document.BusyStateChanged -= new EventHandler(_document_BusyStateChanged);

				_document.PagesAdded -= new PagesEventHandler(_document_PagesAdded);
				_document.PagesChanged -= new PagesEventHandler(_document_PagesChanged);
				_document.PagesClear -= new EventHandler(_document_PagesClear);

				if (ForwardsLongOperations)
					_document.LongOperation -= new LongOperationEventHandler(_document_LongOperation);

				_document = null;
			}

			base.Release();
		}

		protected override Type GetStorageType()
		{
			return typeof(VisitedDocumentStorageMultiDoc);
		}

		protected override void WriteContent(Stream stream)
		{
			_document.Save(stream);
		}

		protected virtual bool ForwardsLongOperations
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Reads the number from the pane's preview page object. It returns 0 for an index out of
		/// range or for a page of another type.
		/// </summary>
		public override int GetPageNumber(int pageIndex)
		{
			if (pageIndex < 0 || pageIndex >= pane.Pages.Count)
				return 0;

			PreviewPageMultiDoc page = pane.Pages[pageIndex] as PreviewPageMultiDoc;
			return page == null ? 0 : page.PageNumber;
		}

		/// <summary>
		/// An empty multi-document is generated; otherwise one preview page is added per page, with
		/// progress reported as i/PageCount.
		/// </summary>
		public override void LoadPages()
		{
			if (_document.PageCount == 0)
				_document.Generate();
			else
			{
				pane.Pages.BeginUpdate();

				for (int i = 0; i < _document.PageCount; i++)
				{
					pane.Pages.Add(new PreviewPageMultiDoc(_document,
						i, GetPageSmoothing(),
						pane.DpiX, pane.DpiY));

					pane.OnLongOperation((double)i / (double)_document.PageCount, false);
				}

				pane.Pages.EndUpdate();
			}
		}

		/// <summary>
		/// Rebuilding has no effect for this source, and SetMargin always reports that nothing was
		/// changed.
		/// </summary>
		public override void Rebuild()
		{
		}
		
		public override bool SetMargin(MarginIndexEnum mi, float newVal)
		{
			return false;
		}

		/// <summary>
		/// Layout values come from the preview page objects, not from the document. Zeros are
		/// returned when there is no pane or the page is of another type.
		/// </summary>
		public override void GetPageLayout(int pageIdx, out SizeF paperSize, out RectangleF bodyBounds, out float header, out float footer)
		{
			PreviewPageMultiDoc page = null;

			if (pane != null)
				page = pane.Pages[pageIdx] as PreviewPageMultiDoc;

			if (page == null)
			{
				paperSize = Size.Empty;
				bodyBounds = RectangleF.Empty;
				header = footer = 0.0F;
				return;
			}

			paperSize = page.PageSize;
			bodyBounds = page.PageBounds;
			header = page.HeaderHeight;
			footer = page.FooterHeight;
		}

		public override C1HyperlinkInfoCollection GetHyperlinks(int pageIdx)
		{
			return _document.GetPageHyperlinks(pageIdx, pane.DpiX, pane.DpiY);
		}

		public override C1AnchorInfo FindAnchor(string linkTarget)
		{
			C1AnchorInfo info = _document.FindAnchor(linkTarget);

			if (info == null)
				return null;

			// Each bound is converted from the anchor location's own units and DPI into document
			// units at the pane's DPI: X and Width with DpiX, Y and Height with DpiY.
			RectangleD thisBounds = new RectangleD(
				Utils.ConvertUnits(info.DocumentLocation.Bounds.X, info.DocumentLocation.Units, UnitTypeEnum.Document, info.DocumentLocation.Dpi, pane.DpiX),
				Utils.ConvertUnits(info.DocumentLocation.Bounds.Y, info.DocumentLocation.Units, UnitTypeEnum.Document, info.DocumentLocation.Dpi, pane.DpiY),
				Utils.ConvertUnits(info.DocumentLocation.Bounds.Width, info.DocumentLocation.Units, UnitTypeEnum.Document, info.DocumentLocation.Dpi, pane.DpiX),
				Utils.ConvertUnits(info.DocumentLocation.Bounds.Height, info.DocumentLocation.Units, UnitTypeEnum.Document, info.DocumentLocation.Dpi, pane.DpiY));

			return new C1AnchorInfo(info.Anchor, new DocumentLocation(info.DocumentLocation.PageNo, info.DocumentLocation.PageIndex, thisBounds, UnitTypeEnum.Document, pane.DpiX));
		}

		public override bool TryFindLocation(IDocumentLocation dloc, out int pageIndex, out RectangleF absoluteBounds)
		{
			pageIndex = dloc.PageIndex;

			// Same per-axis conversion as FindAnchor, from the location's own units and DPI.
			RectangleD thisBounds = new RectangleD(
				Utils.ConvertUnits(dloc.Location.X, dloc.LocationUnit, UnitTypeEnum.Document, dloc.LocationDpi, pane.DpiX),
				Utils.ConvertUnits(dloc.Location.Y, dloc.LocationUnit, UnitTypeEnum.Document, dloc.LocationDpi, pane.DpiY),
				Utils.ConvertUnits(dloc.Location.Width, dloc.LocationUnit, UnitTypeEnum.Document, dloc.LocationDpi, pane.DpiX),
				Utils.ConvertUnits(dloc.Location.Height, dloc.LocationUnit, UnitTypeEnum.Document, dloc.LocationDpi, pane.DpiY));

			absoluteBounds = thisBounds.ToRectangleF();

			return true;
		}

		public override object Document
		{
			get
			{
				return _document;
			}
		}

		public override PageSettings DefaultPageSettings
		{
			get
			{
				// Computed once from the first item's document, which is disposed right after, and
				// then cached. The empty setter leaves the cached value as it is.
				if (_defaultPageSettings == null)
				{
					if (_document == null || _document.Items.Count <= 0)
						return null;

					using (C1PrintDocument doc = (C1PrintDocument)_document.Items[0].GetDocument())
					{
						_defaultPageSettings = doc.PageLayout.PageSettings.ToPageSettings(doc, pane == null ? null : pane.PrinterSettings);
					}
				}

				return _defaultPageSettings;
			}
			set
			{
			}
		}

		/// <summary>
		/// Always false, so this source reports that it can't be printed or laid out from the pane.
		/// </summary>
		public override bool IsPrintable
		{
			get
			{
				return false;
			}
		}

		public override bool IsReadyToLayout
		{
			get
			{
				return false;
			}
		}

		#endregion
	}
}
