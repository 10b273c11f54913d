/*
 * Handles the pane's keyboard commands, page layout, cursor selection, mouse operations and
 * painting. ArrangePages fills pageGrid, a rows-by-columns array of PageSlot, from the document's
 * grid size and per-page sizes, then records contentSize and the column widths in pageOrder so a
 * later append can reuse them; OnPaint walks the visible rows of that grid. The Cursor getter
 * calls ResolveCursor, which hit-tests the mouse and sets cursorOperation and cursorRegion.
 * OnMouseDown, HandleMarginClick and ApplyMarginCursorOp then act on that value and set
 * mouseOperation, which later mouse events continue and EndMouseOperation closes. layoutDepth
 * counts nested layout work: painting is skipped while it is above one, and resize and parent
 * handlers refresh only when no outer layout is running.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using C1.FenleVel;
using C1.Win.Localization;
using C1.Win.Themes.Shared;

namespace C1.Win.FenleVel
{
	public partial class FenleVelPane : Panel, INotifyPropertyChanged, ISupportInitialize, ICollectionOwner, IC1ThemeControl
	{
		/// <summary>
		/// Subtracts one SmallChange from the horizontal scroll position and keeps Y. Like every Do
		/// method here, it returns true whether or not anything changed.
		/// </summary>
		public bool DoScrollRight()
		{
			ScrollToPosition(PreviewScrollPosition.X - horizontalScrollBar.SmallChange, PreviewScrollPosition.Y);
			return true;
		}

		public bool DoGoPreviousPage()
		{
			this.StartPageIdx--;
			return true;
		}

		public bool DoGoNextPage()
		{
			this.StartPageIdx++;
			return true;
		}

		public bool DoSelectAll()
		{
			SelectAll();
			return true;
		}

		public bool DoCopySelection()
		{
			this.CopySelectionToClipboard();
			return true;
		}

		/// <summary>
		/// Zoom and history commands are ignored while the pane is locked, but they still report
		/// true.
		/// </summary>
		public bool DoZoomIn()
		{
			if (!IsLocked)
				this.ZoomFactor = GetNextZoomFactor(true);
			return true;
		}

		public bool DoZoomOut()
		{
			if (!IsLocked)
				this.ZoomFactor = GetNextZoomFactor(false);
			return true;
		}

		public bool DoGoHistoryBack()
		{
			if (!IsLocked)
				HistoryBack();
			return true;
		}

		public bool DoGoHistoryForward()
		{
			if (!IsLocked)
				HistoryForward();
			return true;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override bool IsInputKey(Keys keyData)
		{
			// Returning true for every key makes arrows, Tab and similar keys reach OnKeyDown
			// instead of being used for focus navigation by the form.
			return true;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Any mouse operation in progress is ended before the key is processed. The key map
			// runs only if no KeyDown handler set Handled and HandleKeyboard is on.
			EndMouseOperation(true);
			base.OnKeyDown(e);
			if (e.Handled || !this.HandleKeyboard)
				return;
			keyMapStack.HandleKey(e.KeyData);
		}

		private void ScheduleLayout()
		{
			// Runs a full, non-appending layout right away.
			ArrangePages(false);
		}

		private void ArrangePages(bool append)
		{
			// layoutDepth stays raised for the whole layout, so an OnPaint triggered meanwhile
			// (depth above one) draws nothing.
			layoutDepth++;
			if (this.PageLayout == PageLayoutEnum.SinglePage || this.PageLayout == PageLayoutEnum.Normal)
				Cols = 1;
			else if (this.PageLayout == PageLayoutEnum.Facing)
				Cols = 2;
			Size maxPos = currentDocument.GetGridSize();
			if (this.PageLayout == PageLayoutEnum.SinglePage)
				Cols = Math.Max(1, maxPos.Width);
			bool incremental = append;
			// Appending reuses the old grid only when its column count matches and it has at least
			// two rows. Otherwise the whole grid is rebuilt from row 0.
			if (!(pageGrid.GetLength(1) == maxPos.Width && pageGrid.GetLength(0) >= 2))
				incremental = false;
			// An incremental pass keeps every old row except the last, which is laid out again
			// because new pages may be added to it.
			int beginY = incremental ? pageGrid.GetLength(0) - 1 : 0;
			int startP = 0;
			int maxBottom = 0;
			// calculating top & bottom coordinates
			if (incremental)
			{
				// Scans the last kept row: startP ends as the index of its right-most page plus
				// one, and maxBottom as its lowest page bottom plus the page gap. That is where
				// the re-laid rows start.
				for (int x = 0; x < Cols; x++)
				{
					PageSlot p = pageGrid[beginY - 1, x];
					if (p != null)
					{
						startP = p.pageIndex;
						maxBottom = (int)Math.Round(Math.Max(maxBottom, p.pageBounds.Bottom));
					}
				}
				startP++;
				maxBottom += PagesPaddingCurr.Height;
			}
			else
			{
				startP = 0;
				maxBottom = SidesPadding.Height;
			}
			// Gets one base size per cell for the rows being laid out. Invalid cells get
			// SizeF.Empty and consume no page index, so page numbers run only through valid cells.
			SizeF[,] baseSizes = new SizeF[maxPos.Height - beginY, maxPos.Width];
			int cur = startP;
			for (int y = beginY; y < maxPos.Height; y++)
				for (int x = 0; x < maxPos.Width; x++)
				{
					if (currentDocument.IsCellValid(this, new Point(x, y), maxPos))
						baseSizes[y - beginY, x] = GetLayoutPageSize(cur++);
					else
						baseSizes[y - beginY, x] = SizeF.Empty;
				}
			int[] maxRowHeights = new int[maxPos.Height - beginY];
			// When appending, column widths start from the previous layout's widths (pageOrder),
			// so a column can only widen.
			int[] maxColumnWidths = incremental ? pageOrder : new int[maxPos.Width];
			bool tryMove = false;
			for (int j = 0; j < maxRowHeights.Length; j++)
				for (int i = 0; i < maxColumnWidths.Length; i++)
				{
					// tryMove becomes true if any column width differs from a cell's width. In
					// that case the pages in the kept rows are re-centred horizontally below.
					if (!tryMove && incremental)
						tryMove = (maxColumnWidths[i] != baseSizes[j, i].Width);
					maxColumnWidths[i] = (int)Math.Max(maxColumnWidths[i], baseSizes[j, i].Width);
					maxRowHeights[j] = (int)Math.Max(maxRowHeights[j], baseSizes[j, i].Height);
				}
			if (!incremental)
			{
				// A full rebuild resets both flags to true; the placement loop clears them when a
				// page breaks the rule.
				fitPaper = true;
				allMarginsHideable = true;
				pageGrid = new PageSlot[maxPos.Height, maxPos.Width];
			}
			else
			{
				PageSlot[,] old = pageGrid;
				pageGrid = new PageSlot[maxPos.Height, maxPos.Width];
				// Array.Copy treats the 2-D arrays in row-major order, so it copies the first
				// beginY whole rows into the new grid.
				Array.Copy(old, 0, pageGrid, 0, beginY * maxPos.Width);
			}
			if (tryMove)
			{
				for (int j = 0; j < beginY; j++)
				{
					int x = this.SidesPadding.Width;
					for (int i = 0; i < maxPos.Width; i++)
					{
						PageSlot p = pageGrid[j, i];
						if (p != null)
							p.pageBounds.X = x + (maxColumnWidths[i] - p.pageBounds.Width) / 2;
						x += maxColumnWidths[i] + PagesPaddingCurr.Width;
					}
				}
			}
			cur = startP;
			int y1 = maxBottom;
			Size oldbsz = Size.Empty;
			for (int j = beginY; j < maxPos.Height; j++)
			{
				int x = this.SidesPadding.Width;
				for (int i = 0; i < maxPos.Width; i++)
				{
					PageSlot p = null;
					if (!baseSizes[j - beginY, i].IsEmpty)
					{
						// Each cell is a column-width by row-height box. The page is centred in
						// it, so a narrower or shorter page leaves equal space on both sides.
						Rectangle layoutRect = new Rectangle(x, y1, maxColumnWidths[i], maxRowHeights[j - beginY]);
						p = CreatePageSlot(cur++);
						p.pageBounds = DrawingUtil.CenterRect(baseSizes[j - beginY, i], layoutRect);
						// allMarginsHideable stays true only while every placed page has the same
						// rounded page size as the one before it.
						if (allMarginsHideable)
						{
							Size sz = Size.Round(p.pageSize);
							if (!oldbsz.IsEmpty)
								allMarginsHideable = oldbsz == sz;
							oldbsz = sz;
						}
						if (this.PrintingLayout)
						{
							// In printing layout, fitPaper turns false as soon as any page needs
							// scaling or its size differs from the paper chosen for it.
							if (p.zoomScale != 1 || !Utils.SamePaperSizes(p.pageSize, GetPageSizeForPaper(p.pageSize)))
								fitPaper = false;
						}
					}
					pageGrid[j, i] = p;
					x += maxColumnWidths[i] + PagesPaddingCurr.Width;
				}
				// Rows are separated by the page gap; the last row is followed by the side padding
				// instead.
				y1 += maxRowHeights[j - beginY] + (j + 1 == maxPos.Height ? SidesPadding.Height : PagesPaddingCurr.Height);
			}
			contentSize.Height = y1;
			// Width is the sum of the columns plus gaps and both sides. For example, columns 600
			// and 600 with a gap of 10 and sides of 20 give 1200 + 10 + 40 = 1250.
			contentSize.Width = PagesPaddingCurr.Width * (maxColumnWidths.Length - 1) + SidesPadding.Width * 2;
			for (int i = 0; i < maxColumnWidths.Length; i++)
				contentSize.Width += maxColumnWidths[i];
			// Saved so the next incremental pass can start from these column widths.
			pageOrder = maxColumnWidths;
			// A full layout keeps the start page: the scroll offset still belongs to the old grid.
			UpdateCurrentPage(!incremental, !incremental);
			layoutDepth--;
		}

		/// <summary>
		/// Replaces a page's slot in place only if its layout size is unchanged. A false result
		/// tells the caller that a full layout is needed.
		/// </summary>
		private bool TryReplaceSinglePage(int pageIdx)
		{
			int x, y;
			if (!FindPageCell(pageIdx, out x, out y))
				return false;
			PageSlot paths = pageGrid[x, y];
			SizeF oldSz = paths.pageBounds.Size;
			SizeF newSz = GetLayoutPageSize(pageIdx);
			if (oldSz != newSz)
				return false;
			var nUpdated = CreatePageSlot(pageIdx);
			nUpdated.pageBounds = DrawingUtil.CenterRect(newSz, paths.pageBounds);
			if (allMarginsHideable)
				allMarginsHideable = Size.Round(paths.pageSize) == Size.Round(nUpdated.pageSize);
			pageGrid[x, y] = nUpdated;
			return true;
		}

		/// <summary>
		/// Gets the size of the box a page takes in the grid.
		/// </summary>
		private SizeF GetLayoutPageSize(int pageIdx)
		{
			if (this.PrintingLayout && !this.PrintOptions.AutoPaperSource)
			{
				// In printing layout without automatic paper source, every page starts from the
				// single printer page size. It is rotated if LayoutPrintPage rotates it, and each
				// axis with small padding is cut down to the scaled printable area (height also
				// minus the top and bottom clips).
				SizeF base_ = pageSizeF;
				if (this.PrintOptions.AutoRotate || UseSmallVerticalPadding || UseSmallHorizontalPadding)
				{
					SizeF pageSize;
					RectangleF printableArea;
					float topClip, bottomClip;
					currentDocument.GetPageLayout(pageIdx, out pageSize, out printableArea, out topClip, out bottomClip);
					PointF ul;
					double scale;
					bool rotate;
					LayoutPrintPage(pageSize, printableArea, out ul, out scale, out rotate);
					if (rotate)
						base_ = DrawingUtil.RotateSize(base_);
					if (UseSmallVerticalPadding)
						base_.Height = (float)((printableArea.Height - topClip - bottomClip) * scale);
					if (UseSmallHorizontalPadding)
						base_.Width = (float)(printableArea.Width * scale);
				}
				return base_;
			}
			else
			{
				// Otherwise the document supplies the bounds, and the padding flags are passed to
				// it.
				return currentDocument.GetPageBounds(pageIdx, UseSmallVerticalPadding, UseSmallHorizontalPadding).Size;
			}
		}

		/// <summary>
		/// Builds a slot from the document's page layout. pageOrigin places the page content inside
		/// the slot: with small padding on an axis it is shifted by minus the printable offset (and
		/// top clip), so the printable area starts at the slot edge.
		/// </summary>
		private PageSlot CreatePageSlot(int pageIdx)
		{
			PageSlot result = new PageSlot();
			result.pageIndex = pageIdx;
			SizeF sz;
			RectangleF printable;
			float topClip, bottomClip;
			currentDocument.GetPageLayout(result.pageIndex, out sz, out printable, out topClip, out bottomClip);
			result.pageSize = sz;
			if (this.PrintingLayout && !this.PrintOptions.AutoPaperSource)
			{
				PointF ul;
				double scale;
				bool rotate;
				LayoutPrintPage(sz, printable, out ul, out scale, out rotate);
				result.pageOrigin = ul;
				if (UseSmallVerticalPadding)
					result.pageOrigin.Y = (float)((-printable.Y - topClip) * scale);
				if (UseSmallHorizontalPadding)
					result.pageOrigin.X = (float)(-printable.X * scale);
				result.contentOrigin = ul;
				// zoomScale is only set here; in the non-printing branch it keeps the PageSlot
				// default, which ArrangePages compares against 1.
				result.zoomScale = scale;
			}
			else
			{
				result.pageOrigin = new PointF(
					UseSmallHorizontalPadding ? -printable.X : 0,
					UseSmallVerticalPadding ? -printable.Y - topClip : 0);
			}
			result.margins.Right = printable.Y;
			result.margins.Bottom = (sz.Height - printable.Bottom);
			result.margins.Left = printable.X;
			result.margins.Top = (sz.Width - printable.Right);
			return result;
		}

		/// <summary>
		/// Printer settings are refreshed with GetPrinterSettings(false) only when auto-rotation
		/// would rotate the page or a non-default page scaling is set. After that, the layout
		/// itself is delegated to PrintingUtil.
		/// </summary>
		private void LayoutPrintPage(SizeF paperSize, RectangleF printableArea, out PointF ul, out double scale, out bool rotate)
		{
			if ((this.PrintOptions.AutoRotate && PrintingUtil.ShouldRotate(pageSizeF, paperSize)) || this.PrintOptions.PageScaling != default(PageScalingEnum))
				GetPrinterSettings(false);

			PrintingUtil.LayoutPrintPage(
				pageSizeF, pageRectangleF,
				PrintingUtil.LandscapeAngle(printerSettings),
				paperSize, printableArea, this.PrintOptions, out ul, out scale, out rotate
			);
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override Size DefaultSize
		{
			get
			{
				return new Size(200, 260);
			}
		}

		/// <summary>
		/// Returning false stops WinForms from scaling child controls, such as the scroll bars and
		/// rulers, when the pane is scaled.
		/// </summary>
		protected override bool ScaleChildren
		{
			get
			{
				return false;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Cursor Cursor
		{
			get
			{
				// isDragging acts here as a re-entry guard: a nested read during this getter
				// returns the cached currentCursor instead of resolving again.
				if( isDragging )
					return currentCursor;
				isDragging = true;
				try
				{
					Cursor newCursor;
					if( IsLocked)
						newCursor = Cursors.WaitCursor;
					else
					{
						newCursor = ResolveCursor();
						toolTip.ShowForTag(cursorOperation);
					}
					// OnCursorChanged is raised only when the resolved cursor differs from the
					// cached one.
					if( newCursor != currentCursor )
						base.OnCursorChanged( EventArgs.Empty );
					currentCursor = newCursor;
					return newCursor;
				}
				finally
				{
					isDragging = false;
				}
			}
		}

		/// <summary>
		/// Picks the cursor for the mouse position and records, as side effects, what a click would
		/// do (cursorOperation) and where the mouse is (cursorRegion).
		/// </summary>
		private Cursor ResolveCursor()
		{
			cursorRegion = CursorRegion.Default;
			if( this.Parent == null)
				return base.Cursor;
			// During a margin drag the cursor is fixed by the drag direction. cursorOperation is
			// left untouched so the drag keeps its operation.
			if( mouseOperation == MouseOpEnum.MarginResize )
				return (cursorOperation & CursorOpEnum.ResizeMarginVert) != 0 ? Cursors.SizeWE : Cursors.SizeNS;
			if( mouseOperation != MouseOpEnum.None )
				return base.Cursor;
			// Cleared only once no mouse operation is running, so each branch below starts from
			// None.
			cursorOperation = CursorOpEnum.None;
			Point real = base.PointToClient( Control.MousePosition );
			if( this.PreviewRectangle.Contains( real ) )
			{
				if( hoveredHyperlink != null)
					return Cursors.Hand;

				// Margin gaps are tested only for the kinds of hiding that are both enabled and
				// currently available. A gap shows a Show cursor if that side is already using
				// small padding, and a Hide cursor if not.
				HideMarginsFlags availHide = hideMargins & this.HideMarginsAvail;
				if(availHide != HideMarginsFlags.None)
				{
					availHide = HitTestMargins(real, availHide);
					if( availHide == HideMarginsFlags.Horizontal )
					{
						cursorRegion = CursorRegion.HorzMarginGap;
						if( UseSmallVerticalPadding)
						{
							cursorOperation = CursorOpEnum.ShowMarginsHorz;
							return previewCursors.MarginsShowH;
						}
						else
						{
							cursorOperation = CursorOpEnum.HideMarginsHorz;
							return previewCursors.MarginsHideH;
						}
					}
					else if( availHide == HideMarginsFlags.Vertical )
					{
						cursorRegion = CursorRegion.VertMarginGap;
						if( UseSmallHorizontalPadding)
						{
							cursorOperation = CursorOpEnum.ShowMarginsVert;
							return previewCursors.MarginsShowV;
						}
						else
						{
							cursorOperation = CursorOpEnum.HideMarginsVert;
							return previewCursors.MarginsHideV;
						}
					}
					else if( availHide == HideMarginsFlags.All && UseSmallVerticalPadding == UseSmallHorizontalPadding)
					{
						cursorRegion = CursorRegion.AllMarginsGap;
						if( UseSmallHorizontalPadding)
						{
							cursorOperation = CursorOpEnum.ShowMarginsAll;
							return previewCursors.MarginsShow;
						}
						else
						{
							cursorOperation = CursorOpEnum.HideMarginsAll;
							return previewCursors.MarginsHide;
						}
					}
				}
				return base.Cursor;
			}
			else if( this.VertPageRulerRectangle.Contains( real ) )
			{
				cursorRegion = CursorRegion.VertRuler;
				// marginResizeState is kept for the drag started by HandleMarginClick, which later
				// reads its bounds and snapping.
				marginResizeState = HitTestVertRuler( real.Y );
				if( marginResizeState != null )
				{
					cursorOperation = marginResizeState.CursorOp;
					return marginResizeState.ResizeCursor;
				}
			}
			else if( this.HorzPageRulerRectangle.Contains( real ) )
			{
				cursorRegion = CursorRegion.HorzRuler;
				marginResizeState = HitTestHorzRuler( real.X );
				if( marginResizeState != null )
				{
					cursorOperation = marginResizeState.CursorOp;
					return marginResizeState.ResizeCursor;
				}
			}
			return Cursors.Default;
		}

		[C1Description("FenleVelPane.BackColor", "Gets or sets the background color for the control."), C1Category("Appearance")]
		public override Color BackColor
		{
			// The colour is kept in borderColor rather than in the base BackColor, and setting it
			// raises BackColorChanged.
			get { return borderColor; }
			set
			{
				borderColor = value;
				base.OnBackColorChanged(EventArgs.Empty);
			}
		}

		protected internal bool ShouldSerializeBackColor()
		{
			// The designer writes the value only when it differs from SystemColors.ControlDark,
			// which ResetBackColor restores.
			return this.BackColor != SystemColors.ControlDark;
		}

		public override void ResetBackColor()
		{
			borderColor = SystemColors.ControlDark;
		}

		protected override void WndProc(ref Message m)
		{
			// A custom window message. It makes a DocumentPreviewSource flush its queued actions
			// and is consumed without passing it to the base handler.
			const int WM_FLUSHACTIONS = 0x0464;
			if (m.Msg == WM_FLUSHACTIONS)
			{
				DocumentPreviewSource source = currentDocument as DocumentPreviewSource;
				if(source != null)
				{
					source.FlushQueuedActions();
				}
				return;
			}
			base.WndProc(ref m);
		}

		/// <summary>
		/// Ends any mouse operation first. Once attached to a parent, the scroll bars are laid out;
		/// the full refresh runs only when this is the outermost layout (depth 1 after the
		/// increment).
		/// </summary>
		protected override void OnParentChanged(EventArgs e)
		{
			EndMouseOperation(true);
			base.OnParentChanged(e);
			if (this.Parent != null)
			{
				layoutDepth++;
				try
				{
					LayoutScrollBars();
					if (layoutDepth == 1)
						RefreshLayoutDefault();
				}
				finally
				{
					layoutDepth--;
				}
			}
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			EndMouseOperation(true);
			// historyEnabled is true only for the length of this resize layout, and it is reset in
			// finally even if the layout throws.
			historyEnabled = true;
			layoutDepth++;
			try
			{
				// Zero-sized resizes, such as when the window is minimised, skip layout.
				if (this.Width > 0 && this.Height > 0)
				{
					LayoutScrollBars();
					if (layoutDepth == 1)
						RefreshLayout(false, false);
				}
			}
			finally
			{
				layoutDepth--;
				historyEnabled = false;
			}
			base.OnSizeChanged(e);
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			LayoutScrollBars();
			base.OnLayout (levent);
		}

		/// <summary>
		/// Public forced refresh. Unlike OnParentChanged, it refreshes even when nested inside
		/// another layout.
		/// </summary>
		public void UpdatePreview()
		{
			EndMouseOperation(true);
			layoutDepth++;
			try
			{
				LayoutScrollBars();
				RefreshLayoutDefault();
			}
			finally
			{
				layoutDepth--;
			}
		}

		/// <summary>
		/// Maps the hide and show operation found by ResolveCursor onto HideMarginsState. The
		/// horizontal and vertical cases add or remove one flag; the All cases overwrite the whole
		/// state. Returns false for any other operation.
		/// </summary>
		private bool ApplyMarginCursorOp()
		{
			switch( cursorOperation )
			{
				case CursorOpEnum.HideMarginsHorz:
					this.HideMarginsState |= HideMarginsFlags.Horizontal;
					return true;
				case CursorOpEnum.HideMarginsVert:
					this.HideMarginsState |= HideMarginsFlags.Vertical;
					return true;
				case CursorOpEnum.HideMarginsAll:
					this.HideMarginsState = HideMarginsFlags.All;
					return true;
				case CursorOpEnum.ShowMarginsHorz:
					this.HideMarginsState &= ~HideMarginsFlags.Horizontal;
					return true;
				case CursorOpEnum.ShowMarginsVert:
					this.HideMarginsState &= ~HideMarginsFlags.Vertical;
					return true;
				case CursorOpEnum.ShowMarginsAll:
					this.HideMarginsState = HideMarginsFlags.None;
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Returns true when the click changed the hide state or started a margin resize;
		/// OnMouseDown then treats the click as consumed.
		/// </summary>
		private bool HandleMarginClick(Point mouse)
		{
			var oldHide = this.HideMarginsState;
			bool actionTaken = false;
			if( (cursorOperation & CursorOpEnum.HideShowMargins) != 0)
			{
				// Without this compatibility option, hide and show are applied only on
				// double-click, in OnMouseDoubleClick.
				if (CompatibilityOptions.HideMarginsOnSingleClick)
					ApplyMarginCursorOp();
			}
			else if ((cursorOperation & CursorOpEnum.ResizeMargins) != 0 )
			{
				mouseOperation = MouseOpEnum.MarginResize;
				dragCurrentPoint = mouse;
				// The Alt state is caught once at the start of the drag. Its inverse is passed to
				// SnapMargin on every move.
				isAltDown = Control.ModifierKeys == Keys.Alt;
				DrawRubberLine(RubberDrawOp.Begin);
				actionTaken = true;
				animationTimer.Start();
			}
			return oldHide != this.HideMarginsState || actionTaken;
		}

		/// <summary>
		/// Computes the guide line for a margin drag: the drag coordinate is passed through
		/// SnapMargin, then clamped to the margin's allowed bounds within the ruler. The line runs
		/// from the ruler's edge to the far edge of the preview.
		/// </summary>
		private bool GetMarginResizeLine(out Point from, out Point to)
		{
			from = to = Point.Empty;
			if( this.mouseOperation != MouseOpEnum.MarginResize )
				return false;
			Point coo = dragCurrentPoint;
			Rectangle bounds = marginResizeState.Bounds;
			switch( this.cursorOperation )
			{
				case CursorOpEnum.ResizeMarginTop:
				case CursorOpEnum.ResizeMarginBottom:
					coo.Y = marginResizeState.SnapMargin(coo.Y, this.DpiY, !isAltDown);
					bounds.Intersect(VertPageRulerRectangle);
					coo.Y = Math.Max(bounds.Top, Math.Min(bounds.Bottom, coo.Y));
					from = new Point(VertPageRulerRectangle.X, coo.Y);
					to = new Point(PreviewRectangle.Right, coo.Y);
					return true;
				case CursorOpEnum.ResizeMarginLeft:
				case CursorOpEnum.ResizeMarginRight:
					coo.X = marginResizeState.SnapMargin(coo.X, this.DpiX, !isAltDown);
					bounds.Intersect(HorzPageRulerRectangle);
					coo.X = Math.Max(bounds.Left, Math.Min(bounds.Right, coo.X));
					from = new Point(coo.X, HorzPageRulerRectangle.Y);
					to = new Point(coo.X, PreviewRectangle.Bottom);
					return true;
				default:
					return false;
			}
		}

		private void DrawRubberLine(RubberDrawOp op)
		{
			Point from, to;
			bool update = GetMarginResizeLine(out from, out to);
			// The legacy path draws reversible lines, so drawing the same line again removes it.
			// That is why Erase and Draw both just draw, and End does nothing.
			if( isLegacyOS )
			{
				if( update )
				{
					from = PointToScreen( from );
					to = PointToScreen( to );
					ControlPaint.DrawReversibleLine( from, to, reversibleLineColor );
				}
				return;
			}
			// Otherwise a RubberPainter lives from Begin to End. Erase does nothing on this path;
			// Begin and Draw both pass the current line to DrawLine.
			if( op == RubberDrawOp.Begin )
			{
				rubberPainter = new Util.RubberPainter();
				rubberPainter.DrawBegin( RectangleToScreen( PreviewRectangle ) );
			}
			if( rubberPainter != null )
			{
				if( op == RubberDrawOp.Begin || op == RubberDrawOp.Draw )
				{
					from = PointToScreen( from );
					to = PointToScreen( to );
					rubberPainter.DrawLine( from, to );
					return;
				}
				if( op == RubberDrawOp.End )
				{
					rubberPainter.Dispose();
					rubberPainter = null;
					return;
				}
			}
		}

		private void UpdateRulerTracking( bool invert )
		{
			// selectionEnd holds the last guide position drawn, and Point.Empty means none.
			// Redrawing at the same point removes the reversible guides before any new ones are
			// drawn.
			if (selectionEnd != Point.Empty)
			{
				// remove old line
				DrawRulerGuides(selectionEnd);
				selectionEnd = Point.Empty;
			}
			// New guides are drawn only when invert is set and isZoomChanged is true. With invert
			// false (from OnPaint) the old guides are only removed.
			if (invert && isZoomChanged)
			{
				selectionEnd = PointToClient(Cursor.Position);
				DrawRulerGuides(selectionEnd);
			}
		}

		private void DrawRulerGuides( Point client )
		{
			if ((this.ShowRulers & ShowRulersFlags.Vertical) != 0)
			{
				// vertical ruler
				Rectangle vert = this.VertPageRulerRectangle;
				// Strict comparisons skip the ruler's edge pixels.
				if (client.Y > vert.Top && client.Y < vert.Bottom)
				{
					Point left = new Point(vert.Left, client.Y );
					Point right = new Point(vert.Right, client.Y );
					left = PointToScreen(left);
					right = PointToScreen(right);
					ControlPaint.DrawReversibleLine(left, right, reversibleLineColor);

					// Two more lines one pixel above and below, cut to half the ruler's width,
					// make the marker three pixels thick on one half of the ruler.
					right.X -= (vert.Width / 2);
					left.Offset(0, 1);
					right.Offset(0, 1);
					ControlPaint.DrawReversibleLine(left, right, reversibleLineColor);

					left.Offset(0, -2);
					right.Offset(0, -2);
					ControlPaint.DrawReversibleLine(left, right, reversibleLineColor);
				}
			}

			if ((this.ShowRulers & ShowRulersFlags.Horizontal) != 0)
			{
				// horizontal ruler
				Rectangle horz = this.HorzPageRulerRectangle;
				if (client.X > horz.Left && client.X < horz.Right)
				{
					Point top = new Point(client.X, horz.Top);
					Point bottom = new Point(client.X, horz.Bottom);
					top = PointToScreen(top);
					bottom = PointToScreen(bottom);
					ControlPaint.DrawReversibleLine(top, bottom, reversibleLineColor);

					bottom.Y -= (horz.Height / 2);
					top.Offset(1, 0);
					bottom.Offset(1, 0);
					ControlPaint.DrawReversibleLine(top, bottom, reversibleLineColor);

					top.Offset(-2, 0);
					bottom.Offset(-2, 0);
					ControlPaint.DrawReversibleLine(top, bottom, reversibleLineColor);
				}
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			Focus();
			if (IsLocked)
			{
				base.OnMouseDown (e);
				return;
			}
			Point real = new Point( e.X, e.Y );
			Rectangle r;
			if( e.Button == MouseButtons.Left)
			{
				// A left click that ended a pending operation, or was consumed by a margin action,
				// does nothing more.
				if (!(this.EndMouseOperation(true) || HandleMarginClick( real )))
				{
					r = this.PreviewRectangle;
					if( r.Contains(real) )
					{
						D_MouseDown( e );
						switch( MouseMode)
						{
							case MouseModeEnum.Hand:
								// Hand-drag starts only if the content can scroll.
								if (!IsScrollNeeded(true, true))
									break;
								mouseOperation = MouseOpEnum.Drag;
								this.LockHistory();
								break;
							case MouseModeEnum.Select:
								// A single click starts a selection and a double click selects a
								// word; other click counts do nothing.
								if (e.Clicks == 1)
									BeginSelection( real );
								else if (e.Clicks == 2)
									SelectWord( real );
								break;
							case MouseModeEnum.Zoom:
								mouseOperation = MouseOpEnum.ZoomIn;
								animationTimer.Start();
								break;
							case MouseModeEnum.ZoomOut:
								mouseOperation = MouseOpEnum.ZoomOut;
								animationTimer.Start();
								break;
						}
					}
				}
			}
			else if( e.Button == MouseButtons.Middle)
			{
				// A middle click toggles panning: a second one ends it. Panning starts only inside
				// the preview and only if at least one scroll bar is enabled.
				if( mouseOperation == MouseOpEnum.Pan )
					this.EndMouseOperation( true );
				else
				{
					r = this.PreviewRectangle;
					if( r.Contains( real ) && (this.horizontalScrollBar.Enabled || this.verticalScrollBar.Enabled))
					{
						this.LockHistory();
						this.mouseOperation = MouseOpEnum.Pan;
						UpdateCursor();
						// The pan marker rectangle is the cursor's size, offset by its hot spot so
						// the marker sits where the pointer points.
						this.panInvalidRect = new Rectangle( real, Cursor.Size );
						this.panInvalidRect.Offset( -Cursor.HotSpot.X, -Cursor.HotSpot.Y );
						DrawPanCursor();
						this.animationTimer.Start();
					}
				}
			}
			else if ( e.Button == MouseButtons.Right )
			{
				this.EndMouseOperation( true );
			}
			// Any operation started above captures the mouse and records its start point for the
			// moves that follow.
			if( this.mouseOperation != MouseOpEnum.None )
			{
				this.dragCurrentPoint = this.dragStartPoint = real;
				this.UpdateCursor();
				this.Capture = true;
			}
			base.OnMouseDown (e);
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			// The extra mouse buttons go back and forward in history and skip base handling.
			if (e.Button == MouseButtons.XButton1)
			{
				this.DoGoHistoryBack();
				return;
			}
			else if (e.Button == MouseButtons.XButton2)
			{
				this.DoGoHistoryForward();
				return;
			}
			base.OnMouseClick (e);
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			// Double-click hide and show is used only when single-click mode is off and the pane
			// is not busy.
			if(!this.isBusy && !CompatibilityOptions.HideMarginsOnSingleClick && e.Button == System.Windows.Forms.MouseButtons.Left)
				ApplyMarginCursorOp();
			base.OnMouseDoubleClick (e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Panning survives a middle-button release and ends on release of any other button.
			if( this.mouseOperation == MouseOpEnum.Pan )
			{
				if( e.Button != MouseButtons.Middle)
					this.EndMouseOperation(true);
			}
			else
			{
				bool hasMouseCapture = false;
				if( e.Button == MouseButtons.Left )
					hasMouseCapture = this.D_MouseUp(e);
				// A left release ends the operation only if D_MouseUp reports mouse capture; a
				// release of any other button always ends it.
				this.EndMouseOperation( hasMouseCapture || e.Button != MouseButtons.Left);
			}
			base.OnMouseUp (e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// Legacy mode draws reversible guides directly. Otherwise the rulers are invalidated
			// so they repaint the mouse position themselves.
			if (CompatibilityOptions.LegacyMouseTrack)
				UpdateRulerTracking( mouseOperation != MouseOpEnum.MarginResize );
			else if( TrackMousePosition )
			{
				if ((this.ShowRulers & ShowRulersFlags.Vertical) != 0)
					this.verticalRuler.Invalidate();
				if ((this.ShowRulers & ShowRulersFlags.Horizontal) != 0)
					this.horizontalRuler.Invalidate();
			}
			switch( mouseOperation )
			{
				case MouseOpEnum.Drag:
					if( e.Button != MouseButtons.Left)
						EndMouseOperation(true);
					else
					{
						// The pixel movement is divided by the zoom factor to get document units.
						// For example, a 50-pixel drag at zoom 2 scrolls by 25.
						ScrollByOffset((dragCurrentPoint.X - e.X) / this.ZoomFactor, (dragCurrentPoint.Y - e.Y) / this.ZoomFactor, false);
						dragCurrentPoint = new Point( e.X, e.Y );
					}
					break;
				case MouseOpEnum.Pan:
					dragCurrentPoint = new Point( e.X, e.Y );
					break;
				case MouseOpEnum.Select:
					isAnimating = true;
					dragCurrentPoint = new Point( e.X, e.Y );
					if( document.IsSelecting)
					{
						if (mouseOperation != MouseOpEnum.Select)
						{
							document.Reset();
							this.Capture = false;
						}
						else
							ExtendSelectionTo(this.dragCurrentPoint);
					}
					isAnimating = false;
					break;
				case MouseOpEnum.ZoomIn:
				case MouseOpEnum.ZoomOut:
					isAnimating = true;
					// The old rubber band is erased before the point moves, so only the current
					// band stays on screen.
					DrawRubberBand( RubberDrawOp.Erase );
					this.dragCurrentPoint = new Point( e.X, e.Y );
					DrawRubberBand( RubberDrawOp.Draw );
					isAnimating = false;
					break;
				case MouseOpEnum.MarginResize:
					isAnimating = true;
					DrawRubberLine( RubberDrawOp.Erase );
					dragCurrentPoint = new Point( e.X, e.Y );
					DrawRubberLine( RubberDrawOp.Draw );
					isAnimating = false;
					break;
			}
			D_MouseMove( e, true );
			base.OnMouseMove (e);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			if (IsLocked)
				return;
			EndMouseOperation(true);
			if (Control.ModifierKeys == Keys.Control)
			{
				// Ctrl+wheel snaps zoom to stops 15 percent apart, starting at 10. At 100 percent
				// (stops 10, 25, …, 100, 115), the first stop not below it is 100 itself, so up
				// gives 115 and down gives 85. At 93 percent, the first stop is 100, so up gives
				// 100 and down gives 85.
				const double AllStops = 15;
				int zoomFactor = (int)Math.Round(this.ZoomFactor * 100);
				int zoomFactorMin = (int)Math.Round(this.MinZoomFactor * 100);
				int zoomFactorMax = (int)Math.Round(this.MaxZoomFactor * 100);
				// Stops at or below MinZoomFactor are skipped. The upper loop bound lets the stop
				// just past MaxZoomFactor still be found.
				for (int i = 10; i < zoomFactorMax + AllStops; i += (int)AllStops)
					if (i > zoomFactorMin && i >= zoomFactor)
					{
						int newZoom;
						if (i == zoomFactor)
							newZoom = e.Delta > 0 ? i + (int)AllStops : i - (int)AllStops;
						else if (e.Delta > 0)
							newZoom = i;
						else
							newZoom = i - (int)AllStops;
						this.ZoomFactor = newZoom / 100d;
						break;
					}
			}
			else
				ScrollByOffset(0, -e.Delta, Continuous || !this.RestrictScrollToPage);
			base.OnMouseWheel (e);
		}

		private void CreatePreviewPages()
		{
			previewPages = new PreviewPages();
			previewPages.PagesChanging += OnPagesChanging;
			previewPages.PagesChanged += OnPagesChanged;
		}

		/// <summary>
		/// Each PagesChanging raises layoutDepth, and the matching PagesChanged lowers it. So a
		/// depth of 1 in OnPagesChanged means no other layout is running around this change.
		/// </summary>
		private void OnPagesChanging(object sender, PagesChangeEventArgs e)
		{
			layoutDepth++;
			EnsureDefaultDocument();
		}

		private void OnPagesChanged(object sender, PagesChangeEventArgs e)
		{
			if (layoutDepth == 1)
			{
				// An appended page passes true for both RefreshLayout arguments. A single changed
				// page is refreshed alone. Structural changes pass false for the second argument.
				switch (e.PagesChangeType)
				{
					case PagesChangeTypeEnum.PageAppended:
						RefreshLayout(true, true);
						break;
					case PagesChangeTypeEnum.PageChanged:
						RefreshPage(e.NewIndex);
						break;
					case PagesChangeTypeEnum.PageAdded:
					case PagesChangeTypeEnum.PageDeleted:
					case PagesChangeTypeEnum.PageMoved:
					case PagesChangeTypeEnum.Reset:
						RefreshLayout(true, false);
						break;
				}
			}
			layoutDepth--;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Painting is skipped while any layout is nested inside another.
			if (layoutDepth > 1)
				return;
			if (CompatibilityOptions.LegacyMouseTrack)
				UpdateRulerTracking(false);
			GraphicsState gs = e.Graphics.Save();
			try
			{
				Region clip = e.Graphics.Clip;
				// Paints the control colour everywhere except the preview and the scroll bars,
				// then narrows the clip to the preview alone.
				e.Graphics.SetClip( PreviewRectangle, CombineMode.Exclude );
				e.Graphics.SetClip( horizontalScrollBar.Bounds, CombineMode.Exclude );
				e.Graphics.SetClip( verticalScrollBar.Bounds, CombineMode.Exclude );
				e.Graphics.FillRectangle( SystemBrushes.Control, e.ClipRectangle );
				e.Graphics.SetClip( clip, CombineMode.Replace );
				e.Graphics.SetClip( PreviewRectangle, CombineMode.Intersect );
				// GDI+ prepends these transforms, so the last one applies first. Document points
				// are shifted by the scroll and document offsets, then scaled by zoom, then moved
				// to the preview's origin.
				e.Graphics.TranslateTransform( (float)PreviewRectangle.X, (float)PreviewRectangle.Y );
				e.Graphics.ScaleTransform( (float)ZoomFactor, (float)ZoomFactor );
				e.Graphics.TranslateTransform(previewScrollOffset.X + documentOffset.X, previewScrollOffset.Y + documentOffset.Y);
				// Only the visible rows are visited. firstRowIndex and visibleRowCount must lie
				// within pageGrid.
				int yBase = firstRowIndex, yCount = visibleRowCount;
				int xCount = pageGrid.GetLength(1);
				bool hadAny = false;
				for(int j = yBase; j < yBase + yCount; j++)
				{
					bool hadTwo = hadAny;
					hadAny = false;
					for(int i = 0; i < xCount; i++)
					{
						PageSlot pp = pageGrid[j, i];
						if( pp == null)
							continue;
						if( TryRenderPage(e.Graphics, pp) )
						{
							FillNonPrintableArea(e.Graphics, pp);
							DrawPageBorder(e.Graphics, pp.pageBounds);
							if (!hadAny)
								hadAny = true;
						}
					}
					// Stops after the first row that renders nothing following a row that rendered
					// something, since later rows are past the visible area.
					if (hadTwo && !hadAny)
						break;
				}

				// The rulers follow the start page, if it is visible.
				PageSlot pageForRulers = GetVisiblePage(this.StartPageIdx);
				if (pageForRulers != null)
				{
					if ((this.ShowRulers & ShowRulersFlags.Vertical) != 0)
					{
						verticalRuler.Page = pageForRulers;
						verticalRuler.Invalidate();
					}
					if ((this.ShowRulers & ShowRulersFlags.Horizontal) != 0)
					{
						horizontalRuler.Page = pageForRulers;
						horizontalRuler.Invalidate();
					}
				}
				clip.Dispose();
			}
			finally
			{
				e.Graphics.Restore(gs);
			}
			base.OnPaint (e);
		}

		private void DrawPanCursor()
		{
			if (this.mouseOperation == MouseOpEnum.Pan)
			{
				Cursor cs = null;
				// The pan marker shows the allowed directions: both scroll bars enabled gives the
				// four-way marker, and otherwise the marker is horizontal-only or vertical-only.
				if (this.horizontalScrollBar.Enabled && this.verticalScrollBar.Enabled)
					cs = this.previewCursors.PanMarker;
				else if (this.horizontalScrollBar.Enabled)
					cs = this.previewCursors.PanMarkerEW;
				else
					cs = this.previewCursors.PanMarkerNS;
				using (Graphics gr = this.CreateGraphics())
				{
					cs.Draw(gr, this.panInvalidRect);
				}
			}
		}
	}
}
