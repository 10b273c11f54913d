/*
 * Arranges a grid's views as a row-major table with NumberHorizontalSplits rows and
 * NumberVerticalSplits columns, held in the frame's SplitCollection, and fans grid-level work out
 * to them: column and row changes, layout, painting and style refreshes reach every view, while
 * mouse input goes to the view under the point. One view at a time is active; it takes keyboard
 * input, and switching away from it first requires its edit to commit. Adding or removing a split
 * row or column clones neighbouring views through the frame and tags them with a group number,
 * which later drives sizing across the group. The borders, labels and frame events are refreshed
 * after each such change. FitSplitWidths and FitSplitHeights spread the frame's ViewBounds over
 * the views, and LayoutSplits then places their rectangles.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.TrueDBGrid;
using BaseGrid = C1.Win.TrueDBGrid.BaseGrid;

  /// <summary>
  /// A class that holds a collection of Views.
  /// </summary>
  internal class ViewSplitCoordinator
  {
    /// <summary>
    /// The frame that owns the shared Splits collection. It also supplies divider sizes,
    /// ViewBounds, view creation and the split and active-view events.
    /// </summary>
    internal BaseGrid.Frame OwnerFrame;
    internal SplitCollection Splits;
    private BaseGrid.View _activeView;
 
    /// <summary>
    /// The grid's initial split.
    /// </summary>
    internal ViewSplitCoordinator(BaseGrid.View initialView, BaseGrid.Frame frame)
    {
			OwnerFrame = frame;
      Splits = OwnerFrame.Splits;
      Splits.Add(initialView);
			_activeView = initialView;
    }

		/// <summary>
		/// While set, every hit test returns this view whatever the point, so a mouse gesture keeps
		/// reaching the view it started in until UnlockView clears it.
		/// </summary>
		BaseGrid.View _mouseView = null;

		/// <summary>
		/// Without a locked view, returns the first view in Splits order whose ClientRect contains
		/// the point. Returns null if no view contains it.
		/// </summary>
		private BaseGrid.View GetSplittedView(int mouseX, int mouseY)
		{
			if (_mouseView != null) 
				return _mouseView;
			foreach (BaseGrid.View view in Splits) 
			{
				if (view.ClientRect.Contains(mouseX, mouseY)) 
				{
					return view;
				}
			}
			return null;
		}

		internal BaseGrid.View GetViewAt(Point p)
		{
			return GetSplittedView(p.X, p.Y);
		}

		internal void LockView(BaseGrid.View view)
		{
			_mouseView = view;
		}
		internal void UnlockView()
		{
			_mouseView = null;
		}

		internal void ForwardColumnChange(C1DataColumn dataColumn)
		{
			foreach (BaseGrid.View view in Splits) 
				view.CreateColumns(dataColumn);
		}

		internal void ForwardColumnRefresh(C1DataColumn dataColumn)
		{
			foreach (BaseGrid.View view in Splits) 
				view.CreateColumns(dataColumn);
		}

		internal void ForwardColumnInsert(int colIndex, C1DataColumn dataColumn)
		{
			foreach (BaseGrid.View view in Splits) 
				view.InsertColumn(colIndex,dataColumn);
		}

		internal void ForwardColumnIndex(int colIndex)
		{
			foreach (BaseGrid.View view in Splits) 
				view.RemoveColumn(colIndex);
		}

		internal void ForwardRowHeight(int rowIndex)
		{
			foreach (BaseGrid.View view in Splits) 
				view.OnRowHeightChanged(rowIndex);
		}

		internal void ForwardRowSize(int rowIndex)
		{
			foreach (BaseGrid.View view in Splits) 
				view.OnRowSizeChanged(rowIndex);
		}

		internal void AddRowToViews(int rowIndex)
		{
			foreach (BaseGrid.View view in Splits) 
				view.AddRow(rowIndex);
		}

		/// <summary>
		/// The floating editor of the active view is hidden while its current row is refreshed and
		/// shown again afterwards. In a non-hierarchical C1TrueDBGrid with the add-new row visible,
		/// a view left with no rows gets row 0 added back.
		/// </summary>
		internal void RefreshRowsAt(int rowIndex)
		{
			bool hideEditor = _activeView.CurrentRow == rowIndex && _activeView.Marquee == MarqueeEnum.FloatingEditor;
			if (hideEditor)
				_activeView.HideFloatingEditor();
			foreach (BaseGrid.View view in Splits) 
			{
				view.RefreshRow(rowIndex);
				C1TrueDBGrid grid = OwnerFrame as C1TrueDBGrid;
				if (grid != null && grid.DataView != DataViewEnum.Hierarchical && view.Rows.Count == 0 && OwnerFrame.AddNewRowVisible)
					view.AddRow(0);
			}
			if (hideEditor)
				_activeView.ShowFloatingEditor(false);
		}

		internal void MoveRowInViews(int index, int count)
		{
			foreach (BaseGrid.View view in Splits) 
				view.MoveRow(index, count);
		}

		/// <summary>
		/// For each view, scrolls to the view row returned for value 0. A negative result means
		/// there is none, and that view is left alone.
		/// </summary>
		internal void SelectFirstRow()
		{
			foreach (BaseGrid.View view in Splits) 
			{
				int assocRow = view.GetRowIndexByValue(0);
				if (assocRow >= 0)
					view.UpdateBookmarkScrollPosition(assocRow,true);
			}
		}
	      
		internal void ResetScrollPosition()
		{
			foreach (BaseGrid.View view in Splits) 
				view.CurrentColumn = 0;
		}

		internal void ResetCurrentCell()
		{
			foreach (BaseGrid.View view in Splits) 
			{
				view.CachedLeftColumn = -1;
				view.CachedRightColumn = -1;
			}
		}
		
		internal void InsertColumnAt(int colIndex, C1.Win.TrueDBGrid.C1DataColumn dataColumn)
		{
			foreach (BaseGrid.View view in Splits) 
			{
				view.PrepareColumnInsert(colIndex);
				view.CreateColumns(dataColumn);
			}
		}

		internal void ForwardColumnVisibility(C1DataColumn col, bool value)
		{
			foreach (BaseGrid.View view in Splits) 
				view.OnColumnVisibilityChanged(col, value);
		}

		/// <summary>
		/// When value is false, the column's sort direction is cleared. Every view then marks its
		/// display column for col as in or out of the group.
		/// </summary>
		internal void SetColumnSort(C1DataColumn col, bool value)
		{
			foreach (BaseGrid.View view in Splits) 
			{
				if (!value)
					col.SortDirection = SortDirEnum.None;
				view.DisplayColumns[col].IsInGroup = value;
			}
		}

		/// <summary>
		/// Every view except sourceView receives groupList.
		/// </summary>
		internal void UpdateGroupListExcept(BaseGrid.View sourceView, C1DisplayColumnCollection groupList)
		{
			foreach (BaseGrid.View view in Splits) 
			{
				if (sourceView != view)
					view.UpdateGroupList(groupList);
			}
		}

		internal void ClearGroupListExcept(BaseGrid.View sourceView)
		{
			foreach (BaseGrid.View view in Splits) 
			{
				if (sourceView != view)
					view.ClearGroupList();
			}
		}
		
		/// <summary>
		/// Adds a split row at rowIndex. Each new view is a clone of the view in the row above, or
		/// of the view in row 0 when inserting at the top. All new views share one LastEditRow
		/// value, one above the largest in use, which groups them for ResizeRowAcrossSplits,
		/// IsLastInRowIndex and the row lookups. For example, with 2 columns and rowIndex 1,
		/// Splits[0,0] and Splits[0,1] are cloned into indices 2 and 3.
		/// </summary>
		internal void InsertSplitRow(int rowIndex)
		{
			RightColumnAllowVerticalSplit = false;
			
			int columns = Splits.NumberVerticalSplits;
			int rows = Splits.NumberHorizontalSplits;
			Splits.NumberHorizontalSplits = rows + 1;
			
			int assoc = 0;
			foreach(BaseGrid.View view1 in Splits)
				assoc = Math.Max(assoc, view1.LastEditRow);
			assoc++;

			int strt = rowIndex - 1;
			if (rowIndex == 0)
				strt = 0;

			// Every clone is made before any insert, so inserting at the top cannot shift
			// Splits[strt, i] onto a freshly inserted view.
			ArrayList views = new ArrayList();
			for (int i=0; i<columns; i++)
			{
				BaseGrid.View viewSourceSplit = Splits[strt, i];
				BaseGrid.View viewNew = OwnerFrame.CreateView(viewSourceSplit);
				viewNew.LastEditRow = assoc;
				views.Add(viewNew);
			}

			for (int i=0; i<columns; i++)
			{
				int index = columns*rowIndex + i;
				BaseGrid.View viewNew = (BaseGrid.View)views[i];
				Splits.Insert(index, viewNew);
			}
			UpdateSplitBorders();
			UpdateSplitNames();
			OwnerFrame.OnSplitAdded(EventArgs.Empty);
		}

		/// <summary>
		/// Only the heights of the views in that split row change; positions stay the same until
		/// LayoutSplits runs.
		/// </summary>
		internal void SetSplitHeight(int index, int height)
		{
			for (int i=0; i<Splits.NumberVerticalSplits; ++i)
			{
				Split split = Splits[index, i];
				Rectangle client = split.ClientRect;
				client.Height = height;
				split.ClientRect = client;
			}
		}
		/// <summary>
		/// Disposes every view in the row, then calls RemoveAt on the same index once per column,
		/// since each removal shifts the next view into place. With 3 columns and rowIndex 1, index
		/// 3 is removed three times, taking out the old entries 3, 4 and 5. If the active view was
		/// removed, activation moves to Splits[0].
		/// </summary>
		internal void RemoveSplitRow(int rowIndex)
		{
			int index = Splits.NumberVerticalSplits*rowIndex;
      
			bool reset = false;
			for (int i=0; i<Splits.NumberVerticalSplits; i++)
			{
				Split temp = Splits[rowIndex, i];
				if (temp == _activeView) 
					reset = true;
				temp.Dispose();
			}
			for (int i=0; i<Splits.NumberVerticalSplits; i++)
			{
				Splits.RemoveAt(index);
			}
				
			// When the top row goes, the Top border flag is cleared on the views that are now
			// first.
			if (rowIndex == 0)
			{
				for (int i=0; i<Splits.NumberVerticalSplits; i++)
					Splits[0, i].BorderSide = Splits[0, i].BorderSide & ~Border3DSide.Top;
			}
      
			Splits.NumberHorizontalSplits--;

			if (reset) 
				TrySetActiveView(Splits[0]);

			UpdateSplitNames();
			OwnerFrame.OnSplitRemoved(EventArgs.Empty);
		}

		/// <summary>
		/// Adds a split column at columnIndex. The column count is raised first so that index =
		/// columns*i + columnIndex uses the new width. The clone source starts at columnIndex-1 (0
		/// at the left edge) and advances by the new width per row. Example: with 2 rows and 1
		/// column [A,B], inserting at 1 gives [A,A',B]; strt then becomes 2, which points at B, and
		/// the list becomes [A,A',B,B']. The new views share a fresh VerticalSplitGroup value, one
		/// above the largest in use.
		/// </summary>
		internal void InsertSplitColumn(int columnIndex)
		{
			BottomRowAllowHorizontalSplit = false;
			
			int assoc = 0;
			foreach(BaseGrid.View view1 in Splits)
				assoc = Math.Max(assoc, view1.VerticalSplitGroup);
			assoc++;
			
			int rows = Splits.NumberHorizontalSplits;
			int columns = Splits.NumberVerticalSplits + 1;
			Splits.NumberVerticalSplits = columns;
			
			int strt = columnIndex - 1;
			int rNbr = columns;
			if (columnIndex == 0)
				strt = 0;

			for (int i=0; i<rows; i++)
			{
				int index = columns*i + columnIndex;

				BaseGrid.View viewSourceSplit = Splits[strt];
				BaseGrid.View viewNew = OwnerFrame.CreateView(viewSourceSplit);
				viewNew.VerticalSplitGroup = assoc;
				Splits.Insert(index, viewNew);
				strt += rNbr;
			}
			UpdateSplitBorders();
			UpdateSplitNames();
			OwnerFrame.OnSplitAdded(EventArgs.Empty);
		}

		/// <summary>
		/// The count is lowered first, so newColumns*i + index already allows for the entries
		/// removed in earlier rows. Removing column 1 of a 2x3 table takes out index 1, then index
		/// 3, which is where the old entry 4 has moved. Each view is disposed before it is removed.
		/// </summary>
		internal void RemoveSplitColumn(int index)
		{
			Splits.NumberVerticalSplits--;
			
			bool reset = false;
			for (int i=0; i<Splits.NumberHorizontalSplits; i++)
			{
				int indx = Splits.NumberVerticalSplits*i + index;
				if (_activeView == Splits[indx]) 
					reset = true;
				Splits[indx].Dispose();
				Splits.RemoveAt(indx);
			}
			if (reset) 
				TrySetActiveView(Splits[0]);

			UpdateSplitNames();
			OwnerFrame.OnSplitRemoved(EventArgs.Empty);
		}

		/// <summary>
		/// Starts every border at none, then sets Right/Left pairs on the edges between columns and
		/// Bottom/Top pairs on the edges between rows. The first view of each row gets Right even
		/// when there is only one column.
		/// </summary>
		internal void UpdateSplitBorders()
		{
			int s = Splits.Count;
			int rNbr = Splits.NumberHorizontalSplits;
			int cNbr = Splits.NumberVerticalSplits;
			
      //Sets splits' borders to 0.
			for ( int i=0; i<s; i++)
				Splits[i].BorderSide = (Border3DSide)0;

      //Sets row splits' borders
			for (int i=0; i<rNbr; i++)
			{
				Splits[i,0].BorderSide = Border3DSide.Right;

				for (int j=0; j<cNbr-1; j++)
				{
					Splits[i,j].BorderSide |= Border3DSide.Right;
					Splits[i,j+1].BorderSide |= Border3DSide.Left;
				}
			}

      //Sets column splits' borders
			for (int i=0; i<rNbr-1; i++)
			{
				for (int j=0; j<cNbr; j++)
				{
					Splits[i,j].BorderSide |= Border3DSide.Bottom;
					Splits[i+1,j].BorderSide |= Border3DSide.Top;
				}
			}
		}

		/// <summary>
		/// Labels follow the pattern Split[row,column].
		/// </summary>
		internal void UpdateSplitNames()
		{
      //Sets splits' labels.
			
			for (int i=0; i<Splits.NumberVerticalSplits; i++)
			{
				for (int j=0; j<Splits.NumberHorizontalSplits; j++)
					Splits[j, i].Label = "Split[" + j.ToString() + "," + i.ToString() + "]";
			}
		}

		internal void SetSplitWidth(int index, int width)
		{
			for (int i=0; i<Splits.NumberHorizontalSplits; i++)
			{
				Split split = Splits[i, index];
				Rectangle client = split.ClientRect;
				client.Width = width;
				split.ClientRect = client;
			}
		}

		/// <summary>
		/// The new width reaches only views in the same VerticalSplitGroup (the same split column)
		/// that display col. Each such view is relaid out, scrolled back when its last visible
		/// column has a negative position, and has its cached left and right columns cleared. A
		/// pending layout on changedView is applied last.
		/// </summary>
		internal void ResizeColumnAcrossSplits(BaseGrid.View changedView, C1DataColumn col, int value, bool adjustColumns)
		{
			int assoc = changedView.VerticalSplitGroup;
			foreach (BaseGrid.View v in Splits)
			{
				if (assoc == v.VerticalSplitGroup && v != changedView && v.DisplayColumns.IndexOf(col) != -1)
				{
					v.DisplayColumns[col].size.Width = value;
					v.RecalcLayout(false);
					if (v.GetColumnPosition(v.FindLastVisibleColumn(false)) < 0)
						v.ScrollToColumn(v.FindLastVisibleColumn(false));
					v.CachedLeftColumn = v.CachedRightColumn = -1;
					v.InvalidateClientRect();
					if (v.LayoutPending)
						v.UpdateLayout();
				}
			}
			if (changedView.LayoutPending)
				changedView.UpdateLayout();
		}

		/// <summary>
		/// Applies the height to col in every other view that shares changedView's LastEditRow
		/// group. Unlike the width path, there is no check that the view displays col.
		/// </summary>
		internal void ResizeRowAcrossSplits(BaseGrid.View changedView, C1DataColumn col, int value, bool adjustColumns)
		{
			int assoc = changedView.LastEditRow;
			foreach (BaseGrid.View v in Splits)
			{
				if (assoc == v.LastEditRow && v != changedView)
				{
					v.DisplayColumns[col].size.Height = value;
					v.RecalcLayout(false);
					if (v.GetColumnPosition(v.FindLastVisibleColumn(false)) < 0)
						v.ScrollToColumn(v.FindLastVisibleColumn(false));
					v.CachedLeftColumn = v.CachedRightColumn = -1;
					v.InvalidateClientRect();
				}
			}
		}

		/// <summary>
		/// A value of zero or less falls back to each view's own ScrollOffset as the height of all
		/// its display columns.
		/// </summary>
		internal void SetRowHeightAll(int value)
		{
			foreach (BaseGrid.View v in Splits)
			{
				int height = value > 0 ? value : v.ScrollOffset;
				foreach (C1DisplayColumn col in v.DisplayColumns)
					col.size.Height = height;
			}
		}
		
		/// <summary>
		/// Places the views row by row starting at orig. Each row takes the height of its first
		/// view, and each view keeps its own width. The running rectangle then moves right by the
		/// width plus the divider, or left in right-to-left layout. The divider gap is skipped
		/// after a zero-width view. After each row, X returns to orig.X and Y moves down by the row
		/// height plus the horizontal divider.
		/// </summary>
		internal void LayoutSplits(Rectangle orig)
		{
			Rectangle original = orig;
			int thickness = OwnerFrame.SplitDividerSize.Width;
			int thicknessR = OwnerFrame.SplitDividerSize.Height;
			for (int i=0; i<Splits.NumberHorizontalSplits; i++)
			{
				BaseGrid.View view = Splits.GetSplit(i, 0);
				original.Height = view.ClientRect.Height;
				
				for (int j=0; j<Splits.NumberVerticalSplits; j++)
				{
					view = Splits.GetSplit(i, j);

					// For a fixed-column view, the rectangle's right edge stays at the current
					// Right, which is the running X plus the width of the previous view.
					if (view.fixedCol)
						original.X = original.Right - view.ClientRect.Width; // fixed cols

					original.Width = view.ClientRect.Width;
					view.ClientRect = original;
					
					if (view.SizeMode == SizeModeEnum.Exact)
						view.SizeWidth = original.Width;
					int temp = original.Width == 0 ? 0 : thickness;
					
					if (!RightToLeftLayout)
					{
						//Moves rect right
						original.Offset(original.Width + temp, 0);
					}
					else
					{
						//Moves rect left
						original.Offset(-original.Width - temp, 0);
					}
				}
				original.X = orig.X;
				original.Offset(0, original.Height + thicknessR);
			}
		}

		/// <summary>
		/// Widths come from the first row only and then apply to every row of each column.
		/// Non-Scalable views keep GetSplitWidth. Scalable views share total = client width -
		/// dividers - fixed widths in proportion to SizeWidth, rounded to nearest. The last column,
		/// or any width that exceeds what remains, takes the remainder. Example: width 300, divider
		/// 4, columns [scalable 1, fixed 100, scalable 3] give total 192, so 48, then 100, then the
		/// remaining 144.
		/// </summary>
		internal void FitSplitWidths()
		{
			int thickness = OwnerFrame.SplitDividerSize.Width;   
			BaseGrid.View v;
       
			Rectangle client = OwnerFrame.ViewBounds;
      
			int fixedWidth = 0;
			int exactWidth = 0;

			for (int j=0; j<Splits.NumberVerticalSplits; j++)
			{
				v = Splits.GetSplit(0, j);
				if (v.SizeMode != SizeModeEnum.Scalable)
					fixedWidth += v.GetSplitWidth();
				else
					exactWidth += v.SizeWidth;
			}
			int total = client.Width - thickness*(Splits.NumberVerticalSplits - 1) - fixedWidth;
			int remain = total;

			for (int j=0; j<Splits.NumberVerticalSplits; j++)
			{
				v = Splits.GetSplit(0, j);
				int width = 0;
				if (v.SizeMode == SizeModeEnum.Scalable)
				{
					if (remain > 0)
					{
						width = (int)(((float)v.SizeWidth/(float)exactWidth)*total + 0.5);
						if (width > remain || j == Splits.NumberVerticalSplits - 1)
							width = remain;
					}
					remain -= width;
				}
				else
				{
					width = v.GetSplitWidth();
				}

				for (int i=0; i<Splits.NumberHorizontalSplits; i++)
				{
					v = Splits.GetSplit(i, j);

					Rectangle r = v.ClientRect;
					r.Width = width;
					v.ClientRect = r;
				}
			}

			LayoutSplits(client);
		}

		/// <summary>
		/// Heights are scaled in proportion to the current heights of the first-column views.
		/// Example: height 204, divider 4, rows of 100 and 300 give total 200, so row 0 gets 50 and
		/// the last row takes the remaining 150. If all heights are 0, every row gets 0 except the
		/// last, which takes the whole total.
		/// </summary>
		internal void FitSplitHeights()
		{
			Rectangle client = OwnerFrame.ViewBounds;
			int thickness = OwnerFrame.SplitDividerSize.Height;
			BaseGrid.View v;
      
			int exactHeight = 0;
			for (int i=0; i<Splits.NumberHorizontalSplits; i++)
			{
				exactHeight += Splits.GetSplit(i, 0).ClientRect.Height;
			}

			int total = client.Height - thickness*(Splits.NumberHorizontalSplits - 1);
			int remain = total;

			for (int i=0; i<Splits.NumberHorizontalSplits; i++)
			{
				int height = exactHeight == 0 ? 0 : (int)((float)Splits.GetSplit(i, 0).ClientRect.Height/(float)exactHeight*total + 0.5);
				if (height > remain || i == Splits.NumberHorizontalSplits - 1)
					height = remain;
				remain -= height;

				for (int j=0; j<Splits.NumberVerticalSplits; j++)
				{
					v = Splits.GetSplit(i, j);
					Rectangle r = v.ClientRect;
					r.Height = height;
					v.ClientRect = r;
				}
			}
			LayoutSplits(client);
		}

		/// <summary>
		/// Refits only the dimensions whose size changed, then places the views inside newOrig.
		/// </summary>
		internal void RelayoutSplits(Rectangle orig, Rectangle newOrig)
		{
			int dX = newOrig.Width - orig.Width;
			int dY = newOrig.Height - orig.Height;
			if (dX != 0)
				FitSplitWidths();
			if (dY != 0)
				FitSplitHeights();
			LayoutSplits(newOrig);
		}
		internal void EndEdits()
		{
			foreach (BaseGrid.View v in Splits) 
				v.RecalcLayout(false);
		}

		internal void SetSplitSize(int col, int s, SizeModeEnum mode)
		{
			for (int i=0; i<Splits.NumberHorizontalSplits; i++)
			{
				BaseGrid.View v = Splits.GetSplit(i, col);
				v.SizeWidth = s;
				v.SizeMode = mode;
			}
		}

		/// <summary>
		/// Finds the split column that contains viewReference and applies the size and mode to
		/// every view in it. Nothing changes if the view is not in Splits.
		/// </summary>
		internal void SetSplitSizeOf(BaseGrid.View viewReference, int s, SizeModeEnum mode)
		{
			for (int i=0; i<Splits.NumberHorizontalSplits; ++i)
			{
				for (int j=0; j<Splits.NumberVerticalSplits; ++j)
				{
					if (viewReference == Splits.GetSplit(i, j))
					{
						for (int k=0; k<Splits.NumberHorizontalSplits; ++k)
						{
							BaseGrid.View v = Splits.GetSplit(k, j);
							v.SizeWidth = s;
							v.SizeMode = mode;
						}
						return;
					}
				}
			}
		}
    
		internal void ForwardKeyDown(System.Windows.Forms.KeyEventArgs e)
		{
			ActiveView.ProcessKeyDown(e);
		}

		internal void ForwardKeyPress(System.Windows.Forms.KeyPressEventArgs e)
		{
			ActiveView.OnKeyPress(e);
		}

		internal void ForwardKeyUp(System.Windows.Forms.KeyEventArgs e)
		{
			ActiveView.OnKeyUp(e);
		}
		
		/// <summary>
		/// Resets the active view's mouse state when another view, or no view, is under the point.
		/// Returns false when no view is hit.
		/// </summary>
		internal bool ForwardMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			BaseGrid.View v = GetSplittedView(e.X, e.Y);
			if (v != ActiveView)
				ActiveView.ResetMouseParams();
		
			return v != null ? v.ViewMouseDown(e) : false;
		}

		internal void ForwardMouseHover(Point p)
		{
			BaseGrid.View v = GetSplittedView(p.X, p.Y);
			if (v != null)
				v.OnMouseHoverAt(p);
		}
    
		/// <summary>
		/// Falls back to the active view when the point misses every view, so a button release is
		/// always delivered.
		/// </summary>
		internal void ForwardMouseUp(System.Windows.Forms.MouseEventArgs mea)
		{
			BaseGrid.View v = GetSplittedView(mea.X, mea.Y);
			if (v == null)
				v = _activeView;
			v.HandleMouseUp(mea);
		}

		internal void ForwardMouseMove(System.Windows.Forms.MouseEventArgs e)
		{
			BaseGrid.View v = GetSplittedView(e.X, e.Y);
			if (v != null)
				v.HandleMouseMove(e);
		}

		internal void ForwardMouseWheel(System.Windows.Forms.MouseEventArgs e)
		{
			BaseGrid.View v = GetSplittedView(e.X, e.Y);
			if (v != null)
				v.HandleMouseWheel(e);
		}

		internal void ForwardBeforeLayout()
		{
			foreach (BaseGrid.View v in Splits)
				v.OnActivate();
		}

		internal void ForwardAfterLayout()
		{
			foreach (BaseGrid.View v in Splits)
				v.OnDeactivate();
		}

		internal void ForwardClickAt(Point p)
		{
			BaseGrid.View v = GetSplittedView(p.X, p.Y);
			if (v != null)
				v.HandleClick(p);
		}

		internal void ForwardDoubleClickAt(Point p)
		{
			BaseGrid.View v = GetSplittedView(p.X, p.Y);
			if (v != null)
				v.OnMouseDown(p);
		}

		internal void ForwardPaint(System.Windows.Forms.PaintEventArgs pe)
		{
			foreach (BaseGrid.View v in Splits) 
				v.OnPaint(pe);
		}

		internal void ForwardDataEvent(object col, StyleAttributesEventArgs e)
		{
			foreach (BaseGrid.View v in Splits) 
			{
				v.OnStyleChangedRefresh(col, e);
			}
		}

		internal void ForwardColumnsReset(C1DataColumnCollection c)
		{
			foreach (BaseGrid.View v in Splits) 
			{
				v.OnColumnsReset(c);
			}
		}

		internal void ForwardRefreshLayout()
		{
			foreach (BaseGrid.View v in Splits) 
				v.RefreshLayout();
		}

		/// <summary>
		/// A negative currentRow is stored as 0 in every view.
		/// </summary>
		internal void SetViewRowPosition(int rowIndex, int currentRow)
		{
			foreach (BaseGrid.View v in Splits) 
			{
				v.SelectRow(rowIndex);
				v.CurrentRow = currentRow > -1 ? currentRow : 0;
			}
		}

		internal void ForwardRowSelect(int rowIndex)
		{
			foreach (BaseGrid.View v in Splits) 
				v.SelectRow(rowIndex);
		}
		
		internal void SetFlatModeAll(FlatModeEnum mode)
		{
			foreach (BaseGrid.View view in Splits) 
				view.SetFlatMode(mode);
		}
		
		internal void SetViewFlagAll(bool value)
		{
			foreach (BaseGrid.View view in Splits) 
				view.ViewFlag = value;
		}

		/// <summary>
		/// Views that have an add-new row are moved to their last row, and the loop stops at the
		/// first view that reports the navigation as handled.
		/// </summary>
		internal void MoveToPreviousColumn()
		{
			foreach (BaseGrid.View view in Splits) 
			{
				if (view.HasAddNewRow)
				{
					view.MoveToRow(view.RowCount - 1, false);
					if (view.NavigationHandled)
						return;
				}
			}
		}

		internal void NavigateColumn(int index, bool scroll = true, bool select = false)
		{
			foreach (BaseGrid.View view in Splits) 
			{
				if (scroll)
					view.ScrollToRow(index, select);
				else
					view.MoveToRow(index, select);
			}
		}

		internal void ForwardAllowEditing(bool value)
		{
			foreach (BaseGrid.View view in Splits) 
				view.AddOrRemoveRow(value);
		}

		/// <summary>
		/// Calls IsValid on every view, even after one has failed.
		/// </summary>
		internal bool AllViewsValid()
		{
			bool valid = true;
			foreach (BaseGrid.View view in Splits) 
			{
				if (!view.IsValid())
					valid = false;
			}
			return valid;
		}

		internal void RefreshAllViews()
		{
			foreach (BaseGrid.View view in Splits) 
			{
				view.RefreshView();
				view.ReleaseCurrentCell();
			}
		}

		internal void DeselectAllViews()
		{
			foreach (BaseGrid.View view in Splits) 
				view.SetSelected(false);
		}

		/// <summary>
		/// Looks only to the right within the view's own split row, for a view that is focusable
		/// and has a focusable column from index 0 on. Returns null when tabbing across splits is
		/// off or no such view exists.
		/// </summary>
		internal BaseGrid.View GetNextFocusableView(BaseGrid.View view)
		{
			if (OwnerFrame.CanTabAcrossSplits)
			{
				for (int i=0; i<Splits.NumberHorizontalSplits; i++)
				{
					for (int j=0; j<Splits.NumberVerticalSplits; j++)
					{
						if (view == Splits[i, j])
						{
							for (int k=j+1; k<Splits.NumberVerticalSplits; k++)
							{
								BaseGrid.View next = Splits[i, k];
								if (next.IsFocusable && next.FindFocusableColumn(0) >= 0)
									return next;
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Checks only the immediate left neighbour, and only its IsFocusable flag.
		/// </summary>
		internal BaseGrid.View GetPreviousFocusableView(BaseGrid.View view)
		{
			if (OwnerFrame.CanTabAcrossSplits)
			{
				for (int i=0; i<Splits.NumberHorizontalSplits; i++)
				{
					for (int j=Splits.NumberVerticalSplits-1; j>=0; j--)
					{
						if (view == Splits[i, j])
						{
							if (j == 0)
								return null;
							if (Splits[i, j-1].IsFocusable)
								return Splits[i, j-1];
							return null;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the leftmost focusable view in the active view's split row. When tabbing across
		/// splits is off, returns the active view if it is focusable.
		/// </summary>
		internal BaseGrid.View GetFirstFocusableView()
		{
			if (!OwnerFrame.CanTabAcrossSplits)
			{
				if (!ActiveView.IsFocusable)
					return null;
				return ActiveView;
			}
			for (int i=0; i<Splits.NumberHorizontalSplits; i++)
			{
				for (int j=0; j<Splits.NumberVerticalSplits; j++)
				{
					if (ActiveView == Splits[i, j])
					{
						for (int k=0; k<Splits.NumberVerticalSplits; k++)
						{
							if (Splits[i, k].IsFocusable)
								return Splits[i, k];
						}
						return null;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Mirrors GetFirstFocusableView, scanning from the rightmost column.
		/// </summary>
		internal BaseGrid.View GetLastFocusableView()
		{
			if (!OwnerFrame.CanTabAcrossSplits)
			{
				if (!ActiveView.IsFocusable)
					return null;
				return ActiveView;
			}
			for (int i=0; i<Splits.NumberHorizontalSplits; i++)
			{
				for (int j=0; j<Splits.NumberVerticalSplits; j++)
				{
					if (ActiveView == Splits[i, j])
					{
						for (int k=Splits.NumberVerticalSplits-1; k>=0; k--)
						{
							if (Splits[i, k].IsFocusable)
								return Splits[i, k];
						}
						return null;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Changes the active view with no edit commit and no ActiveViewChanged event.
		/// </summary>
		internal void SetActiveView(BaseGrid.View view)
		{
			_activeView = view;
		}

		/// <summary>
		/// Refuses the switch and returns false when the current view cannot commit its edit. On
		/// success, activates the new view and raises ActiveViewChanged. Asking for the view that
		/// is already active returns true and does nothing.
		/// </summary>
		internal bool TrySetActiveView(BaseGrid.View view)
		{
			if (_activeView != view)
			{
				BaseGrid.View previous = _activeView;
				if (previous != null && !previous.TryCommitEdit())
				{
					_activeView = previous;
					return false;
				}
				if (view != null)
					view.ActivateView();
				_activeView = view;
				OwnerFrame.OnActiveViewChanged(EventArgs.Empty);
			}
			return true;
		}

		internal void ForwardEndUpdate()
		{
			foreach (BaseGrid.View view in Splits) 
				view.EndUpdate();
		}

		internal BaseGrid.View ActiveView
		{
			get { return _activeView; }
		}

		internal bool HasLockedView
		{
			get { return _mouseView != null; }
		}

		internal bool BottomRowAllowHorizontalSplit
		{
			set { Splits[Splits.NumberHorizontalSplits - 1, 0].AllowHorizontalSplit = value; }
		}

		internal bool RightColumnAllowVerticalSplit
		{
			set { Splits[0, Splits.NumberVerticalSplits - 1].AllowVerticalSplit = value; }
		}

		internal Rectangle BottomLeftViewRect
		{
			get
			{
				BaseGrid.View view = Splits[Splits.NumberHorizontalSplits - 1, 0];
				if (view != null && view.HasHorizontalSplit)
					return view.HorizontalSplitBox;
				return Rectangle.Empty;
			}
		}

		internal Rectangle TopRightViewRect
		{
			get
			{
				BaseGrid.View view = Splits[0, Splits.NumberVerticalSplits - 1];
				if (view != null && view.HasVerticalSplit)
					return view.VerticalSplitBox;
				return Rectangle.Empty;
			}
		}

		/// <summary>
		/// True when the view is the last one, in Splits order, in its LastEditRow group.
		/// </summary>
		internal bool IsLastInRowIndex(BaseGrid.View view)
		{
			int group = view.LastEditRow;
			BaseGrid.View last = null;
			foreach (BaseGrid.View v in Splits)
			{
				if (group == v.LastEditRow)
					last = v;
			}
			return view == last;
		}

		internal bool RightToLeftLayout
		{
			get { return OwnerFrame.IsRightToLeftLayout; }
		}

		internal bool IsLastInColumnIndex(BaseGrid.View view)
		{
			int group = view.VerticalSplitGroup;
			BaseGrid.View last = null;
			foreach (BaseGrid.View v in Splits)
			{
				if (group == v.VerticalSplitGroup)
					last = v;
			}
			return view == last;
		}

		/// <summary>
		/// Among the views sharing the LastEditRow group, returns the one with the smallest
		/// ScrollableBounds height. Because the test is &lt;=, a tie goes to the later view. The
		/// view itself belongs to the group, so a view found in Splits always produces a result.
		/// </summary>
		internal BaseGrid.View GetSmallestViewInRow(BaseGrid.View view)
		{
			int group = view.LastEditRow;
			Rectangle bounds = view.ScrollableBounds;
			BaseGrid.View smallest = null;
			foreach (BaseGrid.View v in Splits)
			{
				if (group == v.LastEditRow && v.ScrollableBounds.Height <= bounds.Height)
				{
					smallest = v;
					bounds = v.ScrollableBounds;
				}
			}
			if (smallest == null)
				smallest = view;
			return smallest;
		}

		/// <summary>
		/// Returns null when no view in Splits shares the view's LastEditRow.
		/// </summary>
		internal BaseGrid.View GetLastViewInRow(BaseGrid.View view)
		{
			int group = view.LastEditRow;
			BaseGrid.View last = null;
			foreach (BaseGrid.View v in Splits)
			{
				if (group == v.LastEditRow)
					last = v;
			}
			return last;
		}

		/// <summary>
		/// Removes display columns from the end, so the indexes still to visit do not shift, and
		/// disposes each column only after it is out of the collection.
		/// </summary>
		internal void ClearAllDisplayColumns()
		{
			foreach (BaseGrid.View view in Splits)
			{
				for (int i=view.DisplayColumns.Count-1; i>-1; i--)
				{
					C1DisplayColumn col = view.DisplayColumns[i];
					view.DisplayColumns.RemoveAt(i);
					col.Dispose();
				}
				view.displayCollectionClearedComplete(view.DisplayColumns);
			}
		}

		internal void RemoveColumnFromViews(C1DataColumn col)
		{
			foreach (BaseGrid.View view in Splits) 
				view.RemoveCol(col);
		}

		internal void AddColumnToViews(C1DataColumn col)
		{
			foreach (BaseGrid.View view in Splits) 
				view.AddCol(col);
		}

		internal void ExpandGroupRowInViews(int rowIdx, bool expand)
		{
			foreach (BaseGrid.View view in Splits) 
				view.ExpandGroupRow(rowIdx, expand);
		}

		internal void CollapseGroupRowInViews(int rowIdx)
		{
			foreach (BaseGrid.View view in Splits)
				view.CollapseGroupRow(rowIdx);
		}

		internal void ForwardRefresh()
		{
			foreach (BaseGrid.View view in Splits) 
				view.RefreshView();
		}

		internal void ForwardUpdateLayout()
		{
			foreach (BaseGrid.View view in Splits) 
				view.UpdateLayout();
		}

		internal void ForwardEndLayout()
		{
			foreach (BaseGrid.View view in Splits) 
				view.EndLayout();
		}
  }
