using System;
using System.Drawing;
using System.Windows.Forms;

using C1.Win.TrueDBGrid;
using C1.Win.TrueDBGrid.BaseGrid;
using C1.Win.TrueDBGrid.Localization;
using System.Runtime.InteropServices;

/// <summary>
/// Form-style layout: records sit side by side horizontally (GetRowLeft, per-row widths), and the
/// columns of each record stack vertically by PositionY and Height. Scrolling therefore moves cells
/// on Y by ScrollLeft, not on X.
/// </summary>
internal class ColumnHeaderLayout : GridSplitView
{
	#region ColumnHeaderLayout Fields
	private bool m_isSplit;
	/// <summary>
	/// Gap of 5 pixels used in three places: the inset of ScrollableBounds, the space between the
	/// caption and the content in each record, and the margin taken off the automatic default
	/// width.
	/// </summary>
	private int c_spaceRowHeaders = 5;

	internal ColumnHeaderLayout()
	{
	}
	internal ColumnHeaderLayout(C1.Win.TrueDBGrid.BaseGrid.Frame count)
		: base(count)
	{
		ResetTopBottomRow();
	}
	internal ColumnHeaderLayout(C1.Win.TrueDBGrid.BaseGrid.View view)
		: base(view)
	{
		ResetTopBottomRow();
	}
	internal override void OnScrollPositionChanged(int band)
	{
	}
	/// <summary>
	/// A grid value of 0 means "automatic". The caption width becomes the widest visible column
	/// Width. The default record width fills what is left. Example: width 400 with caption 80 gives
	/// 400 - 80 - 5 = 315.
	/// </summary>
	private void UpdateColumnWidths()
	{
		DefaultColumnWidth = GridColumnWidth;
		CaptionWidth = GridCaptionWidth;
		if (ColumnHeaders)
		{
			if (CaptionWidth == 0)
			{
				for (int col = 0; col < ColumnCount; col++)
				{
					C1.Win.TrueDBGrid.C1DisplayColumn column = DisplayColumns[col];
					if (column.Visible)
					{
						if (column.Width > CaptionWidth)
							CaptionWidth = column.Width;
					}
				}
			}
			if (DefaultColumnWidth == 0)
			{
				DefaultColumnWidth = ScrollableBounds.Width - CaptionWidth - c_spaceRowHeaders;
			}
		}
		else
		{
			// With no column headers no caption is drawn, so the automatic record width gets the
			// whole width less the gap.
			CaptionWidth = 0;
			if (DefaultColumnWidth == 0)
			{
				DefaultColumnWidth = ScrollableBounds.Width - CaptionWidth - c_spaceRowHeaders;
			}
		}
	}
	internal override void UpdateViewBounds()
	{
		// The order matters. The inset and the vertical bar are taken off before
		// UpdateColumnWidths, because the automatic width reads ScrollableBounds.Width. The
		// horizontal bar is taken off before centering, because centering reads the height.
		ScrollableBounds = SplitBounds = ClientRect;
		if (SplitMarker.Length != 0)
		{
			ScrollableBounds.Y += RowHeight;
			ScrollableBounds.Height -= RowHeight;
		}
		ScrollableBounds.Inflate(-c_spaceRowHeaders, -c_spaceRowHeaders);
		if (VerticalBar.Visible)
		{
			ScrollableBounds.Width -= VerticalBar.Width;
		}
		UpdateColumnWidths();
		// Height of the content: the header row plus one border pixel, only when a header exists,
		// plus each visible column's height and divider. Example: header 20, plus 1, plus three
		// columns of 18+1 gives 78.
		int totalHeight = RecordSelectorWidth;
		if (totalHeight != 0)
			totalHeight++;
		for (int i = 0; i < ColumnCount; i++)
		{
			C1.Win.TrueDBGrid.C1DisplayColumn c = DisplayColumns[i];
			if (c.Visible)
			{
				totalHeight += c.Height + c.ColumnDivider.Width;
			}
		}
		if (HorizontalBar.Visible)
		{
			ScrollableBounds.Height -= HorizontalBar.Height;
		}
		// Centers the content only when it is shorter than the space. Example: space 300 at Top 10
		// with content 200 gives top = 50 + 10 = 60.
		if (totalHeight < ScrollableBounds.Height)
		{	// center vertically
			int top = (ScrollableBounds.Height - totalHeight) / 2 + ScrollableBounds.Top;
			ScrollableBounds.Height = totalHeight;
			ScrollableBounds.Y = top;
		}
		// Values above -1 turn on the separate singleColDataRect area.
		if (LastFrozenColumn > -1)
		{
			// Columns up to LastFrozenColumn are drawn from this rectangle.
			// ScrollLeft is never applied to it, so those columns stay put while the rest scroll.
			singleColDataRect = ScrollableBounds;
			singleColDataRect.Y += RecordSelectorWidth + 1;		// + 1 for border
			singleColDataRect.Height = FixedHeight;
			singleColTrueDataRect = singleColDataRect;
			// Adds one pixel so the border line below the fixed area fits inside the bounds.
			ScrollableBounds.Height++;	// for border 
		}
		// Moves the scrollable area below the record-selector header row, the fixed area and a
		// one-pixel border. Height shrinks by the same amount, so the bottom edge stays where it
		// was.
		ScrollableBounds.Y += RecordSelectorWidth + FixedHeight + 1;	// + 1 for border
		ScrollableBounds.Height -= RecordSelectorWidth + FixedHeight + 1;	// + 1 for border
		SplitBounds = ScrollableBounds;
	}
	internal override void OffsetForCaptionWidth()
	{
		SplitBounds = ScrollableBounds;
	}
	internal override void ReduceForScrollBars()
	{
	}
	internal override void NotifySplitChangedBase(int last, int first)
	{
		InvalidateRect(ClientRect); 
	}
	internal override bool ShouldSkipCell(int firstRow, int firstCol)
	{
		return false;
	}
	internal override int GetRowSpacing()
	{
		return c_spaceRowHeaders;
	}
	/// <summary>
	/// The parameter is a row (record) index: it is checked against RowCount and used with Rows.
	/// Indexes past the last row give 0. A negative index, or a hidden row or one with no width of
	/// its own, gets the default width. Example: caption 80, default 315 and gap 5 give 400.
	/// </summary>
	protected internal override int GetColumnWidth(int col)
	{
		if (col > RowCount - 1)
			return 0;

		int width = CaptionWidth + DefaultColumnWidth + c_spaceRowHeaders;
		if (col >= 0 && this.Rows[col].Width > 0 && this.Rows[col].Visible)
			width = CaptionWidth + this.Rows[col].Width + c_spaceRowHeaders;
		return width;
	}
	protected internal override void RowVisibilityChanged(C1.Win.TrueDBGrid.BaseGrid.ViewRow viewRow)
	{
		// When the row being hidden is the current one, focus moves to LastViewRowIndex(CurrentRow
		// + 1). If that is negative, it moves to FirstViewRowIndex(CurrentRow - 1). A negative
		// result leaves navigation untouched.
		int firstNewRow = CurrentRow;
		if (this.Rows[CurrentRow] == viewRow)
		{
			firstNewRow = LastViewRowIndex(CurrentRow + 1);
			if (firstNewRow < 0)
				firstNewRow = FirstViewRowIndex(CurrentRow - 1);
		}
		// Top and bottom rows are reset and sizes recomputed before navigating, so
		// SetFirstRowNavigate works on the new visible set.
		ResetTopBottomRow();
		ComputeRowSizes();
		if (firstNewRow >= 0)
			SetFirstRowNavigate(firstNewRow, false);
		ColWidthPropChanged(false);
		InvalidateClientRect();
	}
	internal override void HandleVerticalScroll(System.Windows.Forms.ScrollEventArgs e)
	{
		// Page scrolling is turned into single steps, so each page click moves one record.
		if (e.Type == ScrollEventType.LargeDecrement)
			e = new ScrollEventArgs(ScrollEventType.SmallDecrement, e.NewValue);
		else if (e.Type == ScrollEventType.LargeIncrement)
			e = new ScrollEventArgs(ScrollEventType.SmallIncrement, e.NewValue);
		base.HandleVerticalScroll(e);
	}
	internal override bool CanSelectColumn(int newRow)
	{
		// Selection is refused when the top row index equals the rightmost visible one.
		if (GetTopRowIndex() == GetRightmostVisibleColumn())
			return false;
		
		return base.CanSelectColumn(newRow);
	}
	internal override Rectangle GetCellBounds2(int row, int col)
	{
		System.Drawing.Rectangle r = new Rectangle();

		// An out-of-range column gives an empty rectangle instead of throwing.
		if (col < 0 || col >= DisplayColumns.Count)
		{
			return r;
		}

		// Columns inside the fixed count use the fixed rectangle. All others are shifted up by the
		// scroll offset.
		if (col <= LastFrozenColumn)
		{
			r = singleColDataRect;
		}
		else
		{
			r = ScrollableBounds;
			r.Y = r.Y - ScrollLeft;
		}

		C1.Win.TrueDBGrid.C1DisplayColumn c = DisplayColumns[col];
		r.Height = c.Height;
		r.Y += c.PositionY;
		// X and Width come from the row, since records run horizontally.
		r.X = this.GetRowLeft(row);
		r.Width = GetColumnWidth(row);
		return r;
	}
	internal override Rectangle GetHeaderBounds(int col)
	{
		System.Drawing.Rectangle r = ScrollableBounds;

		C1.Win.TrueDBGrid.C1DisplayColumn c = DisplayColumns[col];
		r.Height = c.Height;
		r.Y += c.PositionY - ScrollLeft;

		// The header covers only the caption strip on the left of a record.
		r.Width = CaptionWidth;	// row heading guide bar
		return r;
	}
	private Rectangle GetHeaderRowRect()
	{
		System.Drawing.Rectangle r = ScrollableBounds;
		// The header row sits just above ScrollableBounds, with one pixel kept for the border.
		r.Y = ScrollableBounds.Top - RecordSelectorWidth - 1;	// -1 for border
		r.Height = RecordSelectorWidth;
		return r;
	}
	internal override Rectangle GetRowBounds(int row)
	{
		Rectangle r = Rectangle.Empty;

		// While a frame is present, the header-row rectangle is returned whatever the row.
		// Otherwise a negative row gives Rectangle.Empty.
		if (IsFramePresent)
		{
			r = this.GetHeaderRowRect();
		}
		else if (row >= 0)
		{
			r.X = GetRowLeft(row);
			r.Width = GetColumnWidth(row);

			if (LastFrozenColumn > -1)
			{
				// The row strip sits above the fixed area when that area is in use, or else above
				// the scrollable area.
				r.Y = singleColDataRect.Top - RecordSelectorWidth - 1;
			}
			else
			{
				r.Y = ScrollableBounds.Top - RecordSelectorWidth - 1;
			}

			r.Height = RecordSelectorWidth;
		}
		return r;
	}
	protected override System.Drawing.Rectangle GetResizeBounds(int row, int col)
	{
		return NormalGetHeaderRect(row, col);
	}
	/// <summary>
	/// Cell bounds trimmed to the caption width. The resize hit tests use these so they act on the
	/// caption part.
	/// </summary>
	private System.Drawing.Rectangle NormalGetHeaderRect(int row, int col)
	{
		System.Drawing.Rectangle r = GetCellBounds2(row, col);
		r.Width = CaptionWidth;
		return r;
	}
	internal override Rectangle GetInnerCellRect(int row, int col)
	{
		System.Drawing.Rectangle r = GetContentRect(row, col);
		C1.Win.TrueDBGrid.C1DisplayColumn c = DisplayColumns[col];
		// The divider height and grid-line width are taken off, so editors do not cover the
		// separators.
		r.Height -= c.ColumnDivider.Width;

		r.Width -= GridLineStyle.Width;

		return r;
	}

	internal override Rectangle GetContentRect(int row, int col)
	{
		System.Drawing.Rectangle r = GetCellBounds2(row, col);

		// The content starts after the caption and the gap. Example: row left 100, caption 80 and
		// gap 5 give X = 185. Width 400 - 80 - 5 = 315.
		r.Width = GetColumnWidth(row) - CaptionWidth - c_spaceRowHeaders;
		r.X = GetRowLeft(row) + CaptionWidth + c_spaceRowHeaders;

		return r;
	}
	internal override void PaintColumnHeader(System.Windows.Forms.PaintEventArgs e, int vRow, int col)
	{
		base.PaintColumnHeader(e, vRow, col);

		if (ColumnHeaders)
		{
			C1.Win.TrueDBGrid.C1DisplayColumn c = DisplayColumns[col];
			if (c != null && c.Visible)
			{
				Rectangle r = NormalGetHeaderRect(vRow, col);
				C1.Win.TrueDBGrid.Style style = GetHeadingStyle(c);
				// Caption text is drawn after the base header paint, clipped to ScrollableBounds.
				style.DrawCellCore(e.Graphics, r, c.m_dataCol.Caption, false, false, ScrollableBounds, C1.Win.TrueDBGrid.Styles.DrawCellFlags.All);

				if (Grid.IsFeatureEnabled(ExpressionEditorFactory.Instance) && c.AllowExpressionEditing)
				{
					// draw the button
					Image image = Grid.Glyphs[C1.Win.TrueDBGrid.GlyphType.ExpressionEditor];
					// The button is right-aligned inside the borders and padding, 2 pixels below
					// the top edge, with 4 pixels taken off its height.
					Rectangle rBtn = new Rectangle(r.Right - style.Padding.Right - style.Borders.Right - image.Width,
						r.Top + style.Borders.Top + style.Padding.Top + 2, image.Width, r.Height - 4);

					// The button rectangle is stored on the column. HandleExpressionEditorClick
					// finds the clicked button through HitTestFooter using it.
					c.SetFooterBounds(rBtn);
					e.Graphics.DrawImageUnscaledAndClipped(image, rBtn);
				}
			}
		}
	}
	internal override bool IsOverRecordSelectorEdge(Point pt)
	{
		return false;
	}
	/// <summary>
	/// Three zones are checked in order. First, just below a hidden neighbour column (3 to 6 pixels
	/// under the caption) to bring it back. Then the caption's right edge to resize the caption
	/// width, which sets m_isSplit. Then the caption's bottom edge to resize the column height.
	/// Returns true on the first match.
	/// </summary>
	private bool TrySetResizeCursor(int vt, int col, Point pt)
	{
		C1.Win.TrueDBGrid.C1DisplayColumn c = DisplayColumns[col];
		if (c != null && c.Visible)
		{
			Rectangle r = NormalGetHeaderRect(vt, col);

			int checkCol = col;
			// For the first visible column, and when it is not column 0, the column above is
			// checked and the rectangle shrinks to one pixel high. In every other case the column
			// below is checked, unless this is the last column.
			if (col == this.GetLeftCol(0) && col != 0)
			{
				checkCol = col - 1; /* for partial columns - top col */
				r.Height = 1;
			}
			else if (checkCol != ColumnCount - 1)
			{
				checkCol++;	/* normally check the right col */
			}

			C1.Win.TrueDBGrid.C1DisplayColumn next = DisplayColumns[checkCol];

			if (checkCol != col && !next.Visible)
			{
				if (next.AllowSizing)
				{
					if (pt.X >= r.Left && pt.X <= r.Right && (pt.Y - r.Bottom >= 3 && pt.Y - r.Bottom <= 6))
					{
						this.SetCursor((Cursor)C1.Win.TrueDBGrid.BaseGrid.Frame.CursorTable[CursorKeys.ColumnSplit]);
						PendingColumn = checkCol;
						PendingRow = vt;
						return true;
					}
				}
			}

			// Within 3 pixels of the caption's right edge. This is allowed even when the column
			// has AllowSizing off, because it changes the caption width, not the column.
			if (pt.Y >= r.Top && pt.Y <= r.Bottom && Math.Abs(pt.X - r.Right) < 3)
			{
				this.SetCursor(Cursors.SizeWE);
				m_isSplit = true;
				PendingRow = vt;
				return true;
			}
			if (c.AllowSizing && pt.X >= r.Left && pt.X <= r.Right && Math.Abs(pt.Y - r.Bottom) < 3)
			{
				this.SetCursor(Cursors.SizeNS);
				PendingColumn = col;
				PendingRow = vt;
				return true;
			}
		}
		return false;
	}
	internal override void UpdateResizeCursor(Point tp)
	{
		// Cleared on every mouse move so a stale value never picks the caption-width path in
		// EndHorizontalResizing.
		m_isSplit = false;

		int visibleCount = VisibleColumnCount;
		if (ColumnHeaders && visibleCount > 0 && RowCount > 0)
		{
			// Walks the records from the top index to the rightmost visible one. Fixed columns are
			// tested first, then the visible split columns.
			for (int vt = GetTopRowIndex(); vt >= 0 && vt <= GetRightmostVisibleColumn(); vt++)
			{
				if (LastFrozenColumn > -1)
				{
					for (int col = 0; col <= LastFrozenColumn; col++)
					{
						if (TrySetResizeCursor(vt, col, tp))
							return;
					}
				}
				for (int col = GetFirstVisibleColumn(false); col <= GetLastVisibleSplitColumn(false); col++)
				{
					if (TrySetResizeCursor(vt, col, tp))
						return;
				}
			}
		}

		// Falls back to the base cursor logic only when no zone matched.
		base.UpdateResizeCursor(tp);
	}
	internal override void HandleExpressionEditorClick(Point pt)
	{
		base.HandleExpressionEditorClick(pt);
		if (Grid.IsFeatureEnabled(ExpressionEditorFactory.Instance))
		{
			int visibleCount = VisibleColumnCount;
			if (ColumnHeaders && visibleCount > 0 && RowCount > 0)
			{
				int LastDisplayedIndex = GetRightmostVisibleColumn();
				int FirstDisplayedIndex = GetTopRowIndex();

				// Searches only the displayed records. The first column whose stored button
				// contains the point opens the editor.
				for (int vt = FirstDisplayedIndex; vt >= 0 && vt <= LastDisplayedIndex; vt++)
				{
					for (int col = GetFirstVisibleColumn(false); col <= GetLastVisibleSplitColumn(false); col++)
					{
						C1.Win.TrueDBGrid.C1DisplayColumn c = DisplayColumns[col];
						if (c.HitTestFooter(pt))
						{
							Grid.OpenExpressionEditorForm(c.DataColumn);
							return;
						}
					}
				}
			}
		}
	}
	internal override void EndHorizontalResizing()
	{
		// The splitter, cursor and edit state are cleaned up before the ResizeEnding event, so a
		// cancel still leaves the UI restored.
		BeginFrameUpdate();
		HideSplitter(m_mouseDownPoint);
		HideColSplit();
		ResetCursor();
		EditState = global::EditState.None;

		// Fetched before the event, from the row under the drag.
		Rectangle r = GetRowBounds(PendingRow);
		C1.Win.TrueDBGrid.CancelEventArgs cancelEvent = new C1.Win.TrueDBGrid.CancelEventArgs();
		Grid.OnResizeEnding(cancelEvent);
		if (cancelEvent.Cancel == true)
			return;

		if (m_isSplit)
		{
			// The new caption width is the drag position measured from the row's left edge.
			GridCaptionWidth = m_mouseDownPoint.X - r.Left;
		}
		else
		{
			// The data width is what remains after the caption and the gap, with a minimum of 3.
			// Example: drop X 500, left 100, caption 80 gives 500 - 185 = 315.
			int rowSize = m_mouseDownPoint.X - (r.Left + CaptionWidth + c_spaceRowHeaders);
			if (rowSize < 3)
				rowSize = 3;
			// Other AllowRowSizing values leave widths as they were, but the refresh below still
			// runs.
			switch (AllowRowSizing)
			{
				case RowSizingEnum.AllRows:
					GridColumnWidth = rowSize;
					break;
				case RowSizingEnum.IndividualRows:
					Rows[PendingRow].Width = rowSize;
					break;
			}
		}
		ColWidthPropChanged(false);
		InvalidateGrid();
		ResetTopBottomRow();
	}
	/// <summary>
	/// Left empty: no divider is painted in this layout.
	/// </summary>
	internal override void PaintColumnDivider(System.Windows.Forms.PaintEventArgs e, Rectangle c, C1.Win.TrueDBGrid.C1DisplayColumn dispcol)
	{
	}
	internal override void SetHeaderClip(System.Windows.Forms.PaintEventArgs e)
	{
		// The clip covers the full client height but only the scrollable width.
		Rectangle r = ClientRect;
		r.X = ScrollableBounds.Left;
		r.Width = ScrollableBounds.Width;
		e.Graphics.SetClip(r);
	}
	internal override void PaintEmptyRowHeader(System.Windows.Forms.PaintEventArgs e)
	{
		// With no rows, only the standard-row glyph is drawn in the header-row strip, and only
		// when it falls inside the clip.
		if (RowCount > 0)
		{
			base.PaintEmptyRowHeader(e);
			return;
		}
		
		Rectangle r = this.GetHeaderRowRect();
		if (!e.ClipRectangle.IntersectsWith(r))
			return;

		C1.Win.TrueDBGrid.Style _defStyle = RecordSelectorStyle.Clone2();

		Image img = Grid.Glyphs[C1.Win.TrueDBGrid.GlyphType.StandardRow];
		_defStyle.DrawImageSimple(e.Graphics, r, img);
	}
	public override Rectangle GetCellBounds(int row, int col)
	{
		// Throws when the row is outside the top-to-rightmost visible range, or the column is
		// outside the visible split columns.
		if ((row < GetTopRowIndex()) || (row > GetRightmostVisibleColumn())) 
			throw (new System.Exception(Strings.RowNotVisible));
		if ((col < GetFirstVisibleColumn(false)) || (col > GetLastVisibleSplitColumn(false))) 
			throw (new System.Exception(Strings.ColumnNotVisible));
		return this.GetContentRect(row, col);
	}
	public override Rectangle GetHeaderCellBounds(int col)
	{
		// The lower bound uses GetFirstVisibleSplitColumn(0, false), unlike GetCellBounds.
		if ((col < GetFirstVisibleSplitColumn(0, false)) || (col > GetLastVisibleSplitColumn(false))) 
			throw (new System.Exception(Strings.ColumnNotVisible));
		return this.GetHeaderBounds(col);
	}
	internal override Rectangle GetEditRect(int row, int col)
	{
		return GetInnerCellRect(row, col);
	}
	internal override void RefreshView()
	{
		Update();
	}
	internal override void PaintMarquee(PaintEventArgs e)
	{
		// paint marquee if needed
		if (MarqueeVisible && IsGridActive
			&& Grid.ViewManager.ActiveView == this
			&& ColumnCount > 0)
		{
			C1.Win.TrueDBGrid.C1DisplayColumn dc = DisplayColumns[CurrentColumn];
			// A hidden current column paints no marquee at all, not even the base one.
			if (!dc.Visible) // nothing to paint
				return;

			if (Marquee == C1.Win.TrueDBGrid.MarqueeEnum.DottedRowBorder)
			{
				// The dotted marquee runs from the content X of the current record to the right
				// edge of the scrollable area, plus the gap. One pixel is taken off width and
				// height so the pen stays inside.
				int xPos = GetInnerCellRect(CurrentRow, 0).X;
				Rectangle rect = ScrollableBounds;
				rect.X = xPos;
				rect.Width -= xPos;
				rect.Width += c_spaceRowHeaders;
				rect.Width--;
				rect.Height--;

				using (C1.Win.TrueDBGrid.Style cellStyle = this.GetCellStyle(CurrentRow, dc, false, false))
				using (Pen penMarqueeBorder = new Pen(cellStyle.MarqueeBorderColor, 1.0f))
				using (Pen penMarqueeForeColor = new Pen(cellStyle.ForeColor, 1.0f))
				{
					// A second Graphics from the grid is created, drawn on, and disposed by the
					// using block before the paint Graphics is drawn on.
					Graphics nullG = Grid.CreateGraphics();
					using (nullG)
					{
						this.DrawDottedRectangle(Marquee, penMarqueeBorder, penMarqueeForeColor, nullG, rect);
					}
					this.DrawDottedRectangle(Marquee, penMarqueeBorder, penMarqueeForeColor, e.Graphics, rect);
				}
				return;
			}
			base.PaintMarquee(e);
		}
	}
	#endregion
}

namespace C1.Win.TrueDBGrid
{
		#region ColResizeEventArgs

	/// <summary>
	/// During column resize operations, the BeforeColResize and AfterColResize fires. 
	/// The ColResizeEventArgs passed to these events provide information on the 
	/// <see cref="C1.Win.TrueDBGrid.C1DataColumn.Width"/>.
	/// </summary>
	public class ColResizeEventArgs : System.EventArgs
	{
		/// <summary>
		/// Index and column are fixed at construction. Only Cancel can be changed by handlers.
		/// </summary>
		private int m_col;
		private bool m_cancel;
		private C1DisplayColumn m_column;

		///  <summary>
		/// Creates a new <see cref="ColResizeEventArgs"/> object based on supplied parameters.
		/// </summary> 
		/// <param name="ColIndex">Index of column being resized</param>
		/// <param name="column">Display column being resized</param>
		internal ColResizeEventArgs(int ColIndex, C1DisplayColumn column)
		{
			this.m_col = ColIndex;
			this.m_column = column;
		}

		/// <value>Gets the index of the column being resized.</value>
		public int ColIndex
		{
			get 
				{
					return this.m_col;
				}
		}

		/// <value>Sets or gets whether the resize operation should cancel, which
		/// will leave the <see cref="C1.Win.TrueDBGrid.C1DataColumn.Width"/>
		/// property unchanged.</value>
		public bool Cancel
		{
			get 
			{
				return m_cancel;
			}
			set 
			{
				m_cancel = value;
			}
		}

		/// <value>The <see cref="C1DisplayColumn"/> being resized.</value>
		public C1DisplayColumn Column
		{
			get 
			{
				return m_column;
			}
		}
	}
		#endregion // ColResizeEventArgs

		#region ColEventArgs

	/// <summary>
	///     This argument holds info about the column index and column index
	/// </summary>
	public class ColEventArgs : System.EventArgs
	{
		private int	m_col;
		private C1DisplayColumn m_column;
				internal ColEventArgs(int ColIndex, C1DisplayColumn column)
		{
			this.m_col = ColIndex; 
			m_column = column;
		}
				public int ColIndex 
		{
			get {return this.m_col;}
		}
				public C1DisplayColumn Column
		{
			get {return m_column;}
		}
	}
		#endregion // ColEventArgs

		#region ComboEventArgs

	/// <summary>
	///     This argument holds info about the selected index and column index
	/// </summary>
	public class ComboEventArgs : ColEventArgs
	{
		private int	m_index;
		/// <summary>
		/// Adds the selected index to the column index and column of ColEventArgs.
		/// </summary>
		internal ComboEventArgs(int SelectIndex, int ColIndex, C1DisplayColumn column)
			: base(ColIndex, column)
		{
			this.m_index = SelectIndex; 
		}
		public int SelectedIndex
		{
			get {return this.m_index;}
		}
	}
		#endregion // ComboEventArgs

		#region GroupColEventArgs

	/// <summary>
	/// <para>This argument holds info about the group column.</para>
	/// </summary>
	public class GroupColEventArgs : System.EventArgs
	{
		private int	m_ColIndex;
		private C1DataColumn m_column;

		///  <summary>
		/// <para>Creates a new <see cref="GroupColEventArgs"/> object based on supplied parameters.</para>
		/// </summary> 
		internal GroupColEventArgs(int ColIndex, C1DataColumn column)
		{
			this.m_ColIndex = ColIndex;
			m_column = column;
		}

		/// <value>
		/// <para>Index of group column.</para>
		/// </value>
		public int ColIndex 
		{
			get {return this.m_ColIndex;}
		}

		/// <value>
		/// <para>The <see cref="C1DataColumn"/> being grouped on.</para>
		/// </value>
		public C1DataColumn DataColumn
		{
			get {return m_column;}
		}
	}
		#endregion

		#region OwnerDrawCellEventArgs

	/// <summary>
	/// The <see cref="TrueDBGrid.OwnerDrawCell"/> event uses this class to supply
	/// to the event handler the row and column index of the cell that needs repainting.  
	/// It also supplies the event handler with the graphics and the location of the cell to paint.
	/// From within this event, you can provide drawing code instead of the grid 
	/// performing the drawing.
	/// </summary>
	public class OwnerDrawCellEventArgs : System.EventArgs
	{
		private System.Drawing.Rectangle m_cellRect;
		private int m_Row;
		private int m_Split;
		private int m_Col;
		private System.Drawing.Graphics m_Graphics;
		private string m_text;
		private Style m_cellStyle;
		private bool m_handled;
		private C1DisplayColumn m_column;
		/// <summary>
		/// These flags can be passed to <see cref="C1.Win.TrueDBGrid.Style.DrawCell" /> to specify how to draw the cell.
		/// </summary>
		private C1.Win.TrueDBGrid.Styles.DrawCellFlags m_Drawflags;

		internal OwnerDrawCellEventArgs(System.Drawing.Graphics graphics, System.Drawing.Rectangle cellRect,
			int Split, int Row, int Col, string Text, Style cellStyle, C1DisplayColumn column)
		{
			this.m_Graphics = graphics;
			this.m_cellRect = cellRect;
			this.m_Split = Split;
			this.m_Row = Row;
			this.m_Col = Col;
			this.m_text = Text;
			this.m_cellStyle = cellStyle;
			m_column = column;
		}

		/// <value>
		/// Gets a <see cref="Rectangle"/> which represents the dimensions of the cell being painted.
		/// </value>
		public System.Drawing.Rectangle CellRect
		{
			get {return this.m_cellRect;}
		}

		/// <value>
		/// Gets the <see cref="DataRow"/> to which the cell belongs.
		/// </value>
		public int Row
		{
			get {return this.m_Row;}
		}

		/// <value>
		/// Gets the horizontal <see cref="Split"/> to which the cell belongs.
		/// </value>
		public int Split
		{
			get {return this.m_Split;}
		}

		/// <value>
		/// Gets the <see cref="DataColumn"/> to which the cell belongs.
		/// </value>
		public int Col
		{
			get {return this.m_Col;}
		}

		/// <value>
		/// Gets the <see cref="Graphics"/> with which to draw the cell.
		/// </value>
		public System.Drawing.Graphics Graphics
		{
			get {return this.m_Graphics;}
		}

		/// <value>
		/// Gets the formatted text with which to draw the cell.
		/// </value>
		public string Text
		{
			get {return this.m_text;}
		}

		/// <value>
		/// The style the grid would use to draw this cell.
		/// </value>
		public Style Style
		{
			get {return this.m_cellStyle;}
			// A handler may swap in a different style object for the grid to use.
			set {this.m_cellStyle = value;}
		}

		/// <value>
		/// Gets or sets whether or not the programmer has painted the cell in the event.  
		/// If <b>True</b> is passed, the grid will not paint the cell from
		/// default, but will assume the programmer has implemented his own
		/// drawing code.
		/// </value>
		/// <remarks>
		/// The programmer may set handled to true even if he/she has not painted
		/// the cell.  In that case, the grid will paint a blank cell where the
		/// programmer specified.
		/// </remarks>
		public bool Handled
		{
			get {return this.m_handled;}
			set {this.m_handled = value;}
		}

		/// <value>
		/// Gets the <see cref="C1DisplayColumn"/> to which the cell belongs.
		/// </value>
		public C1DisplayColumn Column 
		{
			get {return m_column;}
		}

		/// <value>
		/// These flags can be passed to <see cref="C1.Win.TrueDBGrid.Style.DrawCell" /> to specify how to draw the cell.
		/// </value>
		public C1.Win.TrueDBGrid.Styles.DrawCellFlags DrawCellFlags
		{
			get { return m_Drawflags; }
			set { m_Drawflags = value; }
		}
	}
		#endregion

		#region OwnerDrawPageEventArgs

	/// <summary>
	/// The <see cref="TrueDBGrid.OwnerDrawPage"/> event uses this class to indicate
	/// that a programmed has requested a <see cref="C1OwnerDrawPrint"/>.
	/// </summary>
	public class OwnerDrawPageEventArgs : System.EventArgs
	{
		private C1OwnerDrawPrint m_print;
		internal OwnerDrawPageEventArgs(C1OwnerDrawPrint print)
		{
			this.m_print = print;
		}

		/// <value>
		/// <para>Gets the <see cref="C1OwnerDrawPrint"/> which can be used to print / preview the grid.</para>
		/// </value>
		public C1OwnerDrawPrint OwnerDrawPrint
		{
			get {return m_print;}
		}
	}

		#endregion

		#region RowColChangeEventArgs

	/// <summary>
	/// Prior to the Row Col indexes of the <see cref="C1TrueDBGrid"/> changing, this argument holds
	/// the old row and old column index values.
	/// </summary>
	public class RowColChangeEventArgs : System.EventArgs
	{
		private int m_LastRow, m_LastCol;
		internal RowColChangeEventArgs(int row, int col)
		{
			this.m_LastRow = row; 
			this.m_LastCol = col; 
		}
		/// <value>
		/// <para>The Last row.</para>
		/// </value>
		public int LastRow
		{
			get {return this.m_LastRow;}
		}

		/// <value>
		/// <para>The Last column. </para>
		/// </value>
		public int LastCol
		{
			get {return this.m_LastCol;}
		}
	}
		#endregion // RowColChangeEventArgs

		#region UnboundColumnFetchEventArgs

	/// <summary>
	/// Arguments passed in during the <see cref="UnboundColumnFetch"/> event. 
	/// They allow the programmer to determine the cell value and to initialize
	/// the cell value for each cell in an unbound column. 
	/// </summary>
	public class UnboundColumnFetchEventArgs : System.EventArgs
	{
		private int m_Row;
		private int m_Col;
		private string m_Value;
		private C1DataColumn m_column;

		/// <summary>
		/// Creates a new <see cref="UnboundColumnFetchEventArgs"/> based on the supplied
		/// parameters.
		/// </summary>
		/// <param name="Row">Keeps track of the current row.</param>
		/// <param name="Col">Keeps track of the current column.</param>
		/// <param name="dataColumn">Keeps track of the data column.</param>
		internal UnboundColumnFetchEventArgs(int Row, int Col, C1DataColumn dataColumn)
			: this(Row, Col, dataColumn, string.Empty)
		{
		}
				internal UnboundColumnFetchEventArgs(int Row, int Col, C1DataColumn dataColumn, string val)
		{
			this.m_Row = Row;
			this.m_Col = Col;
			this.m_column = dataColumn;
			this.m_Value = val;
		}

		/// <value>
		/// <para>Returns the row index of <see cref="UnboundColumnFetch"/>.</para>
		/// </value>
		public int Row
		{
			get {return this.m_Row;}
		}

		/// <value>
		/// <para>Returns the column index of the <see cref="UnboundColumnFetch"/>.</para>
		/// </value>
		public int Col
		{
			get {return this.m_Col;}
		}

		/// <value>
		/// <para>Returns the <see cref="DataColumn"/> that generates the 
		/// <see cref="UnboundColumnFetch"/> event.</para>
		/// </value>
		public C1DataColumn Column
		{
			get {return m_column;}
		}

		/// <value>
		/// <para>The string value displayed in the <see cref="C1TrueDBGrid"/> control of 
		/// the cell designated by <see cref="UnboundColumnFetchEventArgs"/>.</para>
		///</value>
		public string Value
		{
			get {return this.m_Value;}
			set {this.m_Value = value;}
		}
	}
		#endregion

		#region SplitEventArgs

				public class SplitEventArgs : System.EventArgs
	{
		private int m_split;
				internal SplitEventArgs(int split)
		{
			this.m_split = split;
		}	
				public int SplitIndex
		{
			get {return this.m_split;}
		}
	}
		#endregion // SplitEventArgs

		#region FormatTextEventArgs

	/// <summary>
	/// Arguments passed in the <see cref="C1TrueDBGrid.FormatText"/> event. They 
	/// allow the programmer to determine what the real value was that is being displayed 
	/// in a particular cell.
	/// </summary>
	public class FormatTextEventArgs : System.EventArgs
	{
		private int m_Row, m_Col;
		private string m_Value;
		private C1DataColumn m_column;

		internal FormatTextEventArgs(int Col, int Row, string val, C1DataColumn dataColumn)
		{
			this.m_Col = Col;
			this.m_Row = Row;
			this.m_Value = val;
			this.m_column = dataColumn;
		}

		/// <value>
		/// Returns the column index of the <see cref="C1TrueDBGrid.FormatText"/> event.
		/// </value>
		public int ColIndex
		{
			get {return this.m_Col;}
		}
		
		/// <value>
		/// <para>Returns the row index of the <see cref="C1TrueDBGrid.FormatText"/> 
		/// event.</para>
		/// </value>
		public int Row
		{
			get {return this.m_Row;}
		}

		/// <value>
		/// <para>Returns and assigns the formatted string value that the grid has 
		/// created to be displayed in the cell defined by the <see cref="Row"/> and 
		/// <see cref="ColIndex"/> properties.</para>
		/// </value>
		public string Value
		{
			get {return this.m_Value;}
			set {this.m_Value = value;}
		}

		/// <value>
		/// <para>Returns the <see cref="C1.Win.DataColumn"/> object the <see cref="C1TrueDBGrid.FormatText"/> 
		/// event is occurring on.</para>
		/// </value>
		public C1DataColumn Column 
		{
			get {return m_column;}
		}
	}
		#endregion

		#region FetchCellStyleEventArgs

		/// <summary>
		/// Arguments for the FetchCellStyle event.  This event fires to allow the programmer to 
		/// set a style for the current cell when in the given condition.
		/// </summary>
		public class FetchCellStyleEventArgs : System.EventArgs
		{
			private CellStyleFlag m_flags;
			private int m_Split;
			private int m_Row, m_Col;
			private Style m_Style;
			private C1DisplayColumn m_column;

			internal FetchCellStyleEventArgs(CellStyleFlag condition, int Split, int Row, int Col, Style cellStyle, C1DisplayColumn column)
			{
				this.m_flags = condition;
				this.m_Split = Split;
				this.m_Row = Row;
				this.m_Col = Col;
				this.m_Style = cellStyle;
				m_column = column;
			}

			/// <value>
			/// The <see cref="CellStyleFlag"/>s that describe the special condition(s) applied 
			/// to the cell.
			/// </value>
			public CellStyleFlag Condition
			{
				get
				{
					return this.m_flags;
				}
			}

			/// <value>
			/// Determines the horizontal split that the cell is on.
			/// </value>
			public int Split
			{
				get
				{
					return this.m_Split;
				}
			}
			
			/// <value>
			/// Returns the row that the cells is on.
			/// </value>
			public int Row
			{
				get
				{
					return this.m_Row;
				}
			}

			/// <value>
			/// Returns the column that the cell is in.
			/// </value>
			public int Col
			{
				get
				{
					return this.m_Col;
				}
			}

			/// <value>
			/// The style the grid will use to draw this cell.
			/// </value>
			public Style CellStyle
			{
				get
				{
					return this.m_Style;
				}
			}

			/// <value>
			/// <para>Returns the column object.</para>
			/// </value>
			public C1DisplayColumn Column 
			{
				get {return m_column;}
			}
		}

		#endregion

	#region FetchGroupCellStyleEventArgs

	/// <summary>
	/// Arguments for the FetchGroupCellStyle event. This event fires to allow the programmer to 
	/// set a style for the Groups based on the current group's text.
	/// </summary>
	public class FetchGroupCellStyleEventArgs : FetchCellStyleEventArgs
	{
		private string m_val;
		private int m_startRowIndex;
		private int m_endRowIndex;
		
		/// <summary>
		/// Extends the cell-style arguments with the group value and the first and last row indexes
		/// of the group.
		/// </summary>
		internal FetchGroupCellStyleEventArgs(CellStyleFlag condition, int Split, int Row, int Col, Style cellStyle, C1DisplayColumn column, string val, int startRowIndex, int endRowIndex)
			: base(condition, Split, Row, Col, cellStyle, column)
		{
			m_val = val;
			m_startRowIndex = startRowIndex;
			m_endRowIndex = endRowIndex;
		}
		
		/// <value>
		/// Returns the value that the data is being grouped on.
		/// </value>
		[C1Description("FetchGroupCellStyleEventArgs.GroupText", "Value that the data is being grouped on.")]
		public string GroupText
		{
			get
			{
				return this.m_val;
			}
		}
	
		/// <value>
		/// Returns the first row index of the group.
		/// </value>
		[C1Description("FetchGroupCellStyleEventArgs.StartRowIndex", "First row index that is being grouped.")]
		public int StartRowIndex
		{
			get
			{
				return this.m_startRowIndex;
			}
		}
		
		/// <value>
		/// Returns the last row index of the group.
		/// </value>
		[C1Description("FetchGroupCellStyleEventArgs.EndRowIndex", "Last row index that is being grouped.")]
		public int EndRowIndex
		{
			get
			{
				return this.m_endRowIndex;
			}
		}
	}

		#endregion 

	#region FetchRowStyleEventArgs

				public class FetchRowStyleEventArgs : System.EventArgs
	{
		private int m_Split;
		private int m_Row;
		private Style m_Style;
				internal FetchRowStyleEventArgs(int Split, int Row, Style rowStyle)
		{
			this.m_Split = Split;
			this.m_Row = Row;
			this.m_Style = rowStyle;
		}

				public int Split
		{
			get
			{
				return this.m_Split;
			}
		}

				public int Row
		{
			get
			{
				return this.m_Row;
			}
		}

				public Style CellStyle
		{
			get
			{
				return this.m_Style;
			}
		}
	}
		#endregion // FetchRowStyleEventArgs

		#region FetchFilterStyleEventArgs

	/// <summary>
	/// Provides arguments to the <see cref="TrueDBGrid.FetchFilterStyle"/> event.
	/// </summary>
	public class FetchFilterStyleEventArgs : System.EventArgs
	{
		/// <summary>
		/// All three values are get-only and set once here.
		/// </summary>
		internal FetchFilterStyleEventArgs(int split, C1DisplayColumn col, Style ts)
		{
			this.Column = col;
			this.Split = split;
			this.CellStyle = ts;
		}

		/// <value>
		/// The column the style is being fetched for.
		/// </value>
		public C1DisplayColumn Column { get; }

		/// <value>
		/// The split the column being styled is in.
		/// </value>
		public int Split { get; }

		/// <value>
		/// The style of the filter editor.
		/// </value>
		public Style CellStyle { get; }
	}

		#endregion // FetchFilterStyleEventArgs

		#region ColMoveEventArgs

	/// <summary>
	/// This argument holds info about the new column position and column
	/// index of the column being moved.
	/// </summary>
	public class ColMoveEventArgs : System.EventArgs
	{
		private bool m_cancel;
		private C1DisplayColumn m_column;
		/// <summary>
		/// Position and ColIndex are get-only. Cancel starts false.
		/// </summary>
		internal ColMoveEventArgs(int ColIndex, int Pos, C1DisplayColumn column)
		{
			this.ColIndex = ColIndex;
			Position = Pos;
			m_column = column;
		}
		
		/// <value>
		/// <para>Gets the new column position.</para>
		/// </value>
		public int Position { get; }

		/// <value>
		/// <para>Gets the index of the column being moved.</para>
		/// </value>
		public int ColIndex { get; }
		
		/// <value>
		/// <para>Sets or gets whether the move should be canceled.</para>
		/// </value>
		public bool Cancel
		{
			get 
			{
				return m_cancel;
			}
			set 
			{
				m_cancel = value;
			}
		}

		/// <value>
		/// <para>Gets the <see cref="C1DisplayColumn"/> object that generates the event.</para>
		/// </value>
		public C1DisplayColumn Column
		{
			get
			{
				return this.m_column;
			}
		}
	}
		#endregion // ColMoveEventArgs

		#region GroupColMoveEventArgs

	/// <summary>
	/// <para>Arguments for the <see cref="BeforeGroupColMove"/> event.</para>
	/// <para>This argument holds info about the new column position and column index of the column being moved.</para>
	/// </summary>
	public class GroupColMoveEventArgs : ColMoveEventArgs
	{
		/// <summary>
		/// Adds the data column to the move arguments, with the same cancel support.
		/// </summary>
		internal GroupColMoveEventArgs(int ColIndex, int Pos, C1DisplayColumn column, C1DataColumn dataColumn)
			: base(ColIndex, Pos, column)
		{
			DataColumn = dataColumn;
		}
				
		/// <value>
		/// <para>Gets the <see cref="C1DataColumn"/> that generated this event.</para>
		/// </value>
		public C1DataColumn DataColumn { get; }
	}
		#endregion // GroupColMoveEventArgs

		#region GroupColMovedEventArgs

	/// <summary>
	/// <para>Arguments for the <see cref="GroupColMove"/> event.</para>
	/// <para>This argument holds info about the new column position and column index of the column being moved.</para>
	/// </summary>
	public class GroupColMovedEventArgs : System.EventArgs
	{
		/// <summary>
		/// Carries the same values as GroupColMoveEventArgs but has no Cancel.
		/// </summary>
		internal GroupColMovedEventArgs(int ColIndex, int Pos, C1DisplayColumn column, C1DataColumn dataColumn)
		{
			this.ColIndex = ColIndex;
			Position = Pos;
			Column = column;
			DataColumn = dataColumn;
		}
		
		/// <value>
		/// <para>Gets the new column position.</para>
		/// </value>
		public int Position { get; }

		/// <value>
		/// <para>Gets the index of the column being moved.</para>
		/// </value>
		public int ColIndex { get; }
		
		/// <value>
		/// <para>Gets the <see cref="C1DisplayColumn"/> object that generates the event.</para>
		/// </value>
		public C1DisplayColumn Column { get; }
		
		/// <value>
		/// <para>Gets the <see cref="C1DataColumn"/> that generated this event.</para>
		/// </value>
		public C1DataColumn DataColumn { get; }
	}
		#endregion // GroupColMovedEventArgs

		#region FetchCellTipsEventArgs

	/// <summary>
	/// <para>This argument gets the cell tip user is requesting for a cell.</para>
	/// </summary>
	public class FetchCellTipsEventArgs : System.EventArgs
	{
		private int m_Split;
		private int m_Col, m_Row;
		private string m_celltip;
		private bool m_inView;
		private Style m_cellStyle;
		private C1DisplayColumn m_column;

		internal FetchCellTipsEventArgs(int Split, int ColIndex, int Row, string CellTip,
			bool FullyDisplayed, Style tipStyle, C1DisplayColumn column)
		{
			this.m_Split = Split;
			this.m_Col = ColIndex;
			this.m_Row = Row;
			this.m_celltip = CellTip;
			this.m_inView = FullyDisplayed;
			this.m_cellStyle = tipStyle;
			m_column = column;
		}

		/// <value>
		/// <para>Gets the split index needed to determine the correct split for the cell.</para>
		/// </value>
		public int SplitIndex
		{
			get {return this.m_Split;}
		}

		/// <value>
		/// <para>Gets the column index of the cell.</para>
		/// </value>
		public int ColIndex
		{
			get {return this.m_Col;}
		}

		/// <value>
		/// <para>Gets the row of the cell.</para>
		/// </value>
		public int Row
		{
			get {return this.m_Row;}
		}

		/// <value>
		/// <para>Gets or sets the string used to display the popup tip for a cell.</para>
		/// </value>
		public string CellTip
		{
			get {return this.m_celltip;}
			set {this.m_celltip = value;}
		}

		/// <value>
		/// <para>Gets whether the cell value is truncated or shown completely.</para>
		/// </value>
		public bool FullyDisplayed
		{
			get {return this.m_inView;}
		}

		/// <value>
		/// <para>Gets the <see cref="Style"/> setting for the cell tip.</para>
		/// </value>
		public Style TipStyle
		{
			get {return this.m_cellStyle;}
		}

		/// <value>
		/// <para>Gets a reference to the column.</para>
		/// </value>
		public C1DisplayColumn Column 
		{
			get {return m_column;}
		}
	}
		#endregion // FetchCellTipsEventArgs

		#region BandEventArgs

	/// <summary>
	/// Arguments for the BeforeBandChange and AfterBandChange events.
	/// </summary>
	public class BandEventArgs : System.EventArgs
	{
				internal BandEventArgs(int band)
		{
			Band = band;
		}
				public int Band { get; }

		/// <value>
		/// <para>Gets or sets whether the event should be canceled.</para>
		/// </value>
		public bool Cancel {get; set; }
	}
		#endregion // BandEventArgs

		#region BandChangedEventArgs

				public class BandChangedEventArgs : System.EventArgs
	{
				internal BandChangedEventArgs(int band)
		{
			Band = band;
		}
				public int Band { get; }
	}
		#endregion // BandChangedEventArgs

		#region FetchScrollTipsEventArgs

	/// <summary>
	/// <para>This argument gets the scrollbar tip user is requesting for the scrollbar.</para>
	/// </summary>
	public class FetchScrollTipsEventArgs : System.EventArgs
	{
		private int m_split, m_col, m_row;
		/// <summary>
		/// Starts as string.Empty, so the tip is empty unless a handler sets it.
		/// </summary>
		private string m_scrollTip = string.Empty;
		private ScrollBarEnum m_orientation;
		private Style m_scrollStyle;
		private C1DisplayColumn m_column;

		internal FetchScrollTipsEventArgs(int SplitIndex, int ColIndex, int Row, ScrollBarEnum orientation, Style tipStyle, C1DisplayColumn column)
		{
			this.m_split = SplitIndex;
			this.m_col = ColIndex;
			this.m_row = Row;
			this.m_orientation = orientation;
			this.m_scrollStyle = tipStyle;
			m_column = column;
		}
				public int SplitIndex
		{
			get {return this.m_split;}
		}
				public int ColIndex
		{
			get {return this.m_col;}
		}
				public int Row
		{
			get {return this.m_row;}
		}
				public ScrollBarEnum ScrollBar
		{
			get {return this.m_orientation;}
		}
				public string ScrollTip
		{
			get {return this.m_scrollTip;}
			// The only value handlers can change besides what they read.
			set {this.m_scrollTip = value;}
		}
				public Style TipStyle
		{
			get {return this.m_scrollStyle;}
		}
				public C1DisplayColumn Column 
		{
			get {return m_column;}
		}
	}
		#endregion

		#region FilterEventArgs

				public class FilterEventArgs : System.EventArgs
	{
		/// <summary>
		/// The initializer is overwritten by the constructor argument, which may be null.
		/// </summary>
		private string m_condition = string.Empty;
				internal FilterEventArgs(string Condition)
		{
			this.m_condition = Condition;
		}

		/// <value>
		/// The filter's current Boolean expression.
		/// </value>
				public string Condition
		{
			get {return this.m_condition;}
		}
	}
		#endregion // FilterEventArgs

		#region ErrorEventArgs

	/// <summary>
	/// Provides arguments to the <see cref="C1TrueDBGrid.Error"/> event.
	/// </summary>
	public class ErrorEventArgs : System.EventArgs
	{
		private System.Exception m_ex;
		/// <summary>
		/// Handled and Continue both start false.
		/// </summary>
		private bool m_handled;
		private bool m_continue;

				internal ErrorEventArgs(System.Exception Ex)
		{
			this.m_ex = Ex;
		}

		/// <value>
		/// The exception which caused the Event to be raised
		/// </value>
		[C1Description("ErrorEventArgs.Exception", "The exception which caused the Event to be raised.")]
				public System.Exception Exception
		{
			get { return m_ex; }
		}
		/// <value>
		/// True if the exception has been handled
		/// </value>
		[C1Description("ErrorEventArgs.Handled", "True if the exception has been handled.")]
		public bool Handled
		{
			get { return m_handled; }
			set { m_handled = value;}
		}
		/// <value>
		/// True to continue as if no exception was raised
		/// </value>
		[C1Description("ErrorEventArgs.Continue", "True to continue as if no exception was raised.")]
		public bool Continue
		{
			get	{ return m_continue;	}
			set	{ m_continue = value;	}
		}
	}
		#endregion

		#region GroupTextEventArgs

				public class GroupTextEventArgs : System.EventArgs
	{
		private RowTypeEnum m_GroupType;
		private string m_SortText;
		private string m_GroupText;
				private int m_start;
		private int m_end;
		private C1DisplayColumn m_column;

				internal GroupTextEventArgs(C1DisplayColumn Col, RowTypeEnum GroupType, string SortText, string GroupText, int start, int end)
		{
			this.m_column = Col;
			this.m_GroupType = GroupType;
			this.m_SortText = SortText;
			this.m_GroupText = GroupText;
			this.m_start = start;
			this.m_end = end;
		}
				[C1Description("GroupTextEventArgs.RowType", "Type of row being grouped.")]
		public RowTypeEnum RowType
		{
			get {return this.m_GroupType;}
		}

		[C1Description("GroupTextEventArgs.Col", "Column that is being grouped.")]
		public C1DisplayColumn Col
		{
			get {return this.m_column;}
		}

		/// <summary>
		/// Text holds the GroupText constructor argument and can be changed by handlers.
		/// </summary>
		[C1Description("GroupTextEventArgs.Text", "Custom text for the grouped row.")]
		public string Text
		{		
			get 
			{
				return this.m_GroupText;
			}
			set 
			{
				this.m_GroupText = value;
			}
		}

		/// <summary>
		/// GroupText returns the SortText constructor argument, not the Text value.
		/// </summary>
		[C1Description("GroupTextEventArgs.GroupText", "Value that the data is being grouped on.")]
		public string GroupText
		{
			get
			{
				return this.m_SortText;
			}
		}

		[C1Description("GroupTextEventArgs.StartRowIndex", "First row index that is being grouped.")]
		public int StartRowIndex
		{
			get { return this.m_start; }
		}
		[C1Description("GroupTextEventArgs.EndRowIndex", "Last row index that is being grouped.")]
		public int EndRowIndex
		{
			get { return this.m_end; }
		}
	}
		#endregion // GroupTextEventArgs

		#region GroupIntervalEventArgs

	/// <summary>
	/// <para>Arguments for the <see cref="C1DataColumn.GroupInterval"/> event.</para>
	/// </summary>
	public class GroupIntervalEventArgs : System.EventArgs
	{
		private int m_Row;
		private C1DisplayColumn m_Col;
		private object m_Value;

		/// <summary>
		/// Internal constructor
		/// </summary>
		/// <param name="Row">Row index</param>
		/// <param name="Col">C1DisplayColumn where the event was occured</param>
		/// <param name="val">Has to be converted into a string and added to the datarow</param>
		internal GroupIntervalEventArgs(int Row, C1DisplayColumn Col, object val)
		{
			m_Col = Col;
			m_Row = Row;
			m_Value = val;
		}

		/// <value>
		/// Data value of the row.
		/// </value>
		public object Value
		{
			get { return m_Value; }
			set { m_Value = value; }
		}

		/// <value>
		/// The <see cref="C1DisplayColumn"/> where the event occurred
		/// </value>
		public C1DisplayColumn Col
		{
			get { return m_Col; }
		}

		/// <value>
		/// A value containing the row index where the event occured.
		/// </value>
		public int Row
		{
			get { return m_Row; }
		}
	}
		#endregion // GroupIntervalEventArgs

		#region CustomizeFilterEditorEventArgs

	/// <summary>
	///  Provides data for the event handler CustomizeFilterEditor
	/// </summary>
	public class CustomizeFilterEditorEventArgs : System.EventArgs
	{
		#region "Public properties"
		/// <summary>
		/// Control can be replaced by a handler. The name, index and editor type can be set only by
		/// this class.
		/// </summary>
		public System.Windows.Forms.Control Control { get; set; }
		public string ColumnName { get; private set; }
		public int ColumnIndex { get; private set; }
		public System.Type EditorType { get; private set; }

		#endregion

		#region "Public methods"

		/// <summary>
		/// Constructor for CustomizeFilterEditorEventArgs
		/// </summary>
		/// <param name="columnName">The name of the column as defined in the grid</param>
		/// <param name="columnIndex">The column index as defined in the grid</param>
		/// <param name="editorType">The type of the filter editor control</param>
		public CustomizeFilterEditorEventArgs(string columnName, int columnIndex, System.Type editorType)
		{
			ColumnName = columnName;
			ColumnIndex = columnIndex;
			EditorType = editorType;
		}

		#endregion
	}

		#endregion // CustomizeFilterEditorEventArgs

}
