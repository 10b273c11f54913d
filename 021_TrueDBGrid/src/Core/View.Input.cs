// The view's navigation, selection, hit testing and mouse handling (column and row resizing, column
// moving, sorting by a header click, check boxes and cell buttons), written from what View.cs and the
// split layouts call.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.TrueDBGrid.BaseGrid
{
    public partial class View
    {
        #region Navigation

        /// <summary>Whether navigation by the key is blocked (an edit that cannot be committed).</summary>
        internal virtual bool IsKeyAllowed(Keys key)
        {
            // Returns true, which makes every caller return, only when an edit is open and
            // ExitEdit cannot commit it; when the commit succeeds the edit is closed before the
            // move.
            return IsEditing && !ExitEdit();
        }

        /// <summary>
        /// Commits an open edit without checking the result, unlike IsKeyAllowed, so a failed
        /// commit does not stop the caller from going on.
        /// </summary>
        internal void PrepareNavigation()
        {
            if (IsEditing)
                ExitEdit();
        }

        internal virtual void HandleDownArrow()
        {
            if (IsKeyAllowed(Keys.Down))
                return;
            // Down stops on the add-new row and on the last row, so it never moves past the end of
            // the rows.
            if (IsAddNewRow(CurrentRow) || CurrentRow >= RowCount - 1)
                return;
            MoveDown();
        }

        internal virtual void HandleUpArrow()
        {
            if (IsKeyAllowed(Keys.Up))
                return;
            MoveUp();
        }

        internal virtual void MoveDown()
        {
            // Searches from the row below for a visible row; a negative result means there is
            // none, and the current cell stays where it is.
            int next = GetVisibleRowPos(CurrentRow + 1);
            if (next >= 0)
                SetCurrentCell(next, CurrentColumn);
        }

        internal virtual void MoveUp()
        {
            // Mirrors MoveDown, searching upward from the row above; a negative result leaves the
            // current cell unchanged.
            int prev = GetPreviousVisibleRowPos(CurrentRow - 1);
            if (prev >= 0)
                SetCurrentCell(prev, CurrentColumn);
        }

        /// <summary>After an edit is committed with Enter on the last row: goes on to the next row.</summary>
        internal virtual void AdvanceRow()
        {
            MoveDown();
        }

        /// <summary>Moves to the next focusable column (Right, Tab).</summary>
        internal virtual void MoveDownSuppressed()
        {
            // The blocking check uses Keys.Right, yet the method walks the columns to the right,
            // skipping hidden and unfocusable ones; past the last column nothing moves.
            if (IsKeyAllowed(Keys.Right))
                return;
            for (int c = CurrentColumn + 1; c < ColumnCount; c++)
            {
                if (DisplayColumns[c].Visible && DisplayColumns[c].AllowFocus)
                {
                    SetCurrentCell(CurrentRow, c);
                    return;
                }
            }
        }

        /// <summary>Moves to the previous focusable column (Left, Shift+Tab).</summary>
        internal virtual void MoveUpSuppressed()
        {
            if (IsKeyAllowed(Keys.Left))
                return;
            // Walks left from the column before the current one; when none is visible and
            // focusable, the cell does not move.
            for (int c = CurrentColumn - 1; c >= 0; c--)
            {
                if (DisplayColumns[c].Visible && DisplayColumns[c].AllowFocus)
                {
                    SetCurrentCell(CurrentRow, c);
                    return;
                }
            }
        }

        /// <summary>
        /// The character overload ignores its argument and does the same move.
        /// </summary>
        internal void MoveUpSuppressed(char key) => MoveUpSuppressed();

        /// <summary>Page Down: moves down by the rows that fit in the data area.</summary>
        internal virtual void HandlePageDown()
        {
            if (IsKeyAllowed(Keys.PageDown) || RowCount == 0)
                return;
            // A page is the count of rows shown, at least 1. For example, with top row 10 and
            // bottom row 30, a page is 20 rows.
            int rows = Math.Max(1, GetBottomRowIndex() - GetTopRowIndex());
            // The target is clamped to the last row and then stepped back to a visible row. With
            // 20-row pages and current row 5, the search starts at row 25.
            int target = GetPreviousVisibleRowPos(Math.Min(RowCount - 1, CurrentRow + rows));
            if (target >= 0)
            {
                SetCurrentCell(target, CurrentColumn);
                // Scrolls so the target sits near the bottom of the page. For target 25 and a
                // 20-row page, the top becomes the visible row at or after 6, but never past the
                // target itself.
                SetTopRow(Math.Min(target, GetVisibleRowPos(Math.Max(0, target - rows + 1))));
                EnsureRowVisible(target);
            }
        }

        internal virtual void HandlePageUp()
        {
            if (IsKeyAllowed(Keys.PageUp) || RowCount == 0)
                return;
            int rows = Math.Max(1, GetBottomRowIndex() - GetTopRowIndex());
            // Page Up clamps at row 0 and looks forward from there for a visible row, then makes
            // that row the top of the view.
            int target = GetVisibleRowPos(Math.Max(0, CurrentRow - rows));
            if (target >= 0)
            {
                SetCurrentCell(target, CurrentColumn);
                SetTopRow(target);
            }
        }

        /// <summary>Home: the first column of the row.</summary>
        internal virtual void PageUpAction()
        {
            // Home goes to the first focusable column found from index 0. A negative result leaves
            // the cell where it is.
            int c = FindFocusableColumn(0);
            if (c >= 0)
                SetCurrentCell(CurrentRow, c);
        }

        /// <summary>End: the last column of the row.</summary>
        internal virtual void PageDownAction()
        {
            // End scans from the last column backward for one that is visible and focusable.
            for (int c = ColumnCount - 1; c >= 0; c--)
            {
                if (DisplayColumns[c].Visible && DisplayColumns[c].AllowFocus)
                {
                    SetCurrentCell(CurrentRow, c);
                    return;
                }
            }
        }

        /// <summary>Whether the column can take the current cell.</summary>
        internal virtual bool CanSelectColumn(int col) => col >= 0 && col < ColumnCount && DisplayColumns[col].Visible && DisplayColumns[col].AllowFocus;

        /// <summary>Whether a row index lies past the last row.</summary>
        internal bool IsPastLastRow(int row) => row >= RowCount;

        /// <summary>Moves the current cell: commits the edit, moves the bound position, scrolls and raises RowColChange.</summary>
        internal virtual void SetCurrentCell(int row, int col, bool select = true)
        {
            // Indices out of range are ignored with no event, and NavigationHandled is left as the
            // caller set it.
            if (row < 0 || row >= RowCount || col < 0 || col >= ColumnCount)
                return;
            // The edit must commit before the cell may move; when ExitEdit refuses, nothing
            // changes.
            if (!ExitEdit())
                return;
            int oldRow = CurrentRow, oldCol = CurrentColumn;
            // The bound position only moves when the row changes and a CurrencyManager exists;
            // column moves inside a row never touch the data source.
            if (row != oldRow && Grid.CurrencyManager != null)
            {
                try
                {
                    Grid.CurrencyManager.EndCurrentEdit();      // a row added through the add-new row is left
                    row = Math.Min(row, RowCount - 1);           // the filter may have hidden it
                    int data = GetDataRow(row);
                    // Sets Position only when the data index is inside the list and differs from
                    // the current one, so no needless position change is raised.
                    if (data >= 0 && data < Grid.CurrencyManager.Count && Grid.CurrencyManager.Position != data)
                        Grid.CurrencyManager.Position = data;
                }
                catch (Exception ex)
                {
                    // Any failure while committing or moving the position is reported through the
                    // grid's error event, and the current cell stays on the old row.
                    Grid.RaiseError(new ErrorEventArgs(ex));
                    return;
                }
            }
            CurrentRow = row;
            // The column's own focus rule: the form view's CanSelectColumn refuses whenever one record fills it.
            CurrentColumn = DisplayColumns[col].Visible && DisplayColumns[col].AllowFocus ? col : CurrentColumn;
            // Scrolls the row into view first, then the column. The column scroll is skipped in
            // the side-by-side layout, where records lie across X.
            EnsureRowVisible(row);
            if (!RecordsSideBySide)
                ScrollColumnIntoView(CurrentColumn);
            // Keeps every other split on the same row and repaints it; the current column of each
            // split stays its own.
            foreach (View v in Grid.Splits)
            {
                if (v != this && v.CurrentRow != row)
                {
                    v.CurrentRow = row;
                    v.EnsureRowVisible(row);
                    v.InvalidateClientRect();
                }
            }
            // Marks the navigation as done. MoveToRow clears this flag first, so a caller can tell
            // whether the move got this far.
            NavigationHandled = true;
            // Repaints the two cells and raises RowColChange only when the row or the column
            // actually changed. The event carries the old position.
            if (oldRow != CurrentRow || oldCol != CurrentColumn)
            {
                InvalidateCellMove(oldRow, CurrentRow, oldCol, CurrentColumn);
                Grid.OnRowColChange(new RowColChangeEventArgs(oldRow, oldCol));
            }
            if (Marquee == MarqueeEnum.FloatingEditor)
                ShowFloatingEditor(false);
        }

        internal void NavigateXY(int row, int col) => SetCurrentCell(row, col);

        /// <summary>Makes a column current (in the current row, or alone when there are no rows).</summary>
        internal void SetCurrentColumn(int col, bool select)
        {
            // With no rows there is no cell to validate, so the column is set directly without
            // events or scrolling.
            if (RowCount == 0)
                CurrentColumn = col;
            else
                SetCurrentCell(CurrentRow, col, select);
        }

        /// <summary>Shows a row after the bound list moved to it.</summary>
        internal void UpdateBookmarkScrollPosition(int row, bool select) => ScrollToRow(row, select);

        /// <summary>Keeps the scroll bars in step after a layout change.</summary>
        internal void SyncScrollBars(int band)
        {
            // The band argument is not consulted; both scroll bars are always re-synced.
            SyncVerticalScroll();
            SyncHorizontalScroll();
        }

        /// <summary>Releases a header button pressed while the edit was pending.</summary>
        internal void ReleaseHeaderButton(C1DisplayColumn column)
        {
            // Returns the header button to its normal look and clears the mouse state, so the
            // pending header click does not later run on mouse up.
            HeaderButtonState = ButtonState.Normal;
            EditState = EditState.None;
            InvalidateHeader(DisplayColumns.IndexOf(column));
        }

        internal void SetFirstRowNavigate(int row, bool select) => SetCurrentCell(row, CurrentColumn, select);

        internal void MoveToRow(int row, bool select)
        {
            // Clears NavigationHandled first, so an index out of range or a refused move leaves it
            // false for the caller.
            NavigationHandled = false;
            if (row < 0 || row >= RowCount)
                return;
            SetCurrentCell(row, CurrentColumn, select);
        }

        /// <summary>Shows a row (making it current without events) and optionally selects it.</summary>
        internal void ScrollToRow(int row, bool select = false)
        {
            if (row < 0 || row >= RowCount)
                return;
            // Moves the current row directly, without committing an edit or raising RowColChange.
            // Only the old and the new rows are repainted.
            if (row != CurrentRow)
            {
                InvalidateRow(CurrentRow);
                CurrentRow = row;
                InvalidateRow(row);
            }
            EnsureRowVisible(row);
            // Adds the row to the selection without clearing rows already selected.
            if (select)
                SelectRow(row);
        }

        internal virtual void SelectBandRow(int row, bool select = false) => ScrollToRow(row, select);

        internal void NotifyRowColChange(int row, int col)
        {
            // Raises the event with the given row and column as they are, then repaints the whole
            // client area.
            Grid.OnRowColChange(new RowColChangeEventArgs(row, col));
            InvalidateClientRect();
        }

        #endregion

        #region Selection

        internal bool IsRowSelected(int row)
        {
            // Selection is kept by data row index, so it follows the record rather than the
            // display position; rows with no data index are never selected.
            int data = GetDataRow(row);
            return data >= 0 && Grid.SelectedRows.Contains(data);
        }

        internal void SelectRow(int row)
        {
            int data = GetDataRow(row);
            // A row with no data index is not added, but it is still repainted.
            if (data >= 0)
                Grid.SelectedRows.Add(data);
            InvalidateRow(row);
        }

        internal void SetSelected(bool value)
        {
            // Only false clears anything; true just repaints the current selection.
            if (!value)
            {
                Grid.SelectedRows.Clear();
                Grid.SelectedCols.Clear();
            }
            InvalidateClientRect();
        }

        /// <summary>Clears the row and column selection.</summary>
        internal void UpdateCell()
        {
            // Skips the clear and the repaint when nothing is selected, so a click with no
            // selection costs no redraw.
            if (Grid.SelectedRows.Count > 0 || Grid.SelectedCols.Count > 0)
            {
                Grid.SelectedRows.Clear();
                Grid.SelectedCols.Clear();
                Grid.Invalidate();
            }
        }

        /// <summary>Space with a selected row: toggles the current row's selection.</summary>
        internal bool HandleSpaceSelection()
        {
            // Space acts only while some row is already selected and row selection is allowed;
            // otherwise it returns false so the key can do something else.
            if (Grid.SelectedRows.Count == 0 || !AllowRowSelection)
                return false;
            int data = GetDataRow(CurrentRow);
            // Toggles by data row index: a selected current row is removed, otherwise it is added.
            if (Grid.SelectedRows.Contains(data))
                Grid.SelectedRows.Remove(data);
            else
                Grid.SelectedRows.Add(data);
            InvalidateRow(CurrentRow);
            return true;
        }

        /// <summary>Ends a pending edit before a selection change (FixSplit) and repaints after it (ResizeSplits).</summary>
        internal void FixSplit(bool force) => ExitEdit();

        internal void ResizeSplits(bool changed, bool layout, bool repaint)
        {
            // The layout is recalculated whenever asked, but the repaint needs both a change and a
            // repaint request.
            if (layout)
                RecalcLayout(false);
            if (repaint && changed)
                InvalidateGrid();
        }

        internal void ResetMouseParams()
        {
            // When a mouse state is active, it also hides the column splitter and the drag
            // insertion point. The pending column and row are reset in every case.
            if (EditState != EditState.None)
            {
                EditState = EditState.None;
                HideColSplit();
                ClearInsertionPoint();
            }
            PendingColumn = PendingRow = -1;
        }

        internal void ActivateView()
        {
            // Clears the inactive flag before refreshing, so the refresh draws the view as active.
            IsInactive = false;
            RefreshActiveState();
        }

        internal void LockSplitSize()
        {
            RecalcLayout(false);
        }

        #endregion

        #region Hit testing

        internal bool IsPointInCells(Point pt)
        {
            // The frozen area only counts when it is not empty.
            return ScrollableBounds.Contains(pt) || (!FrozenDataRect.IsEmpty && FrozenDataRect.Contains(pt));
        }

        internal virtual bool IsPointOutsideRows(Point pt) => !IsPointInCells(pt);

        /// <summary>The column whose cell in the row at the point contains it (lr).</summary>
        internal virtual bool TryGetColumnAtX(Point pt, out int column)
        {
            // Delegates to FindColumnForPoint, which subclasses may override to map X differently.
            return FindColumnForPoint(pt, out column);
        }

        internal virtual bool FindColumnForPoint(Point point, out int col)
        {
            return GetVisibleColFromPoint(point, out col);
        }

        internal virtual bool GetVisibleColFromPoint(Point p, out int colIndex)
        {
            colIndex = -1;
            // When no row lies under the point, such as in the header area, the top row stands in,
            // so a header point still maps to a column.
            if (!TryGetHeadingAtPoint(p, out int row))
                row = GetTopRowIndex();
            if (row < 0)
                return false;
            foreach (int col in VisibleColumns())
            {
                // In the normal layout a point inside a column's header X range matches, even
                // outside the cell. For example, a header from 100 to 180 matches any X from 100
                // to 179.
                if (GetCellBounds2(row, col).Contains(p) || (GetHeaderBounds(col).Left <= p.X && p.X < GetHeaderBounds(col).Right && !RecordsSideBySide))
                {
                    colIndex = col;
                    return true;
                }
            }
            return false;
        }

        /// <summary>The row at the point (ls).</summary>
        internal virtual bool TryGetHeadingAtPoint(Point pt, out int row)
        {
            return GetRowFromPoint(pt, out row);
        }

        internal bool GetRowFromPoint(Point p, out int row)
        {
            row = -1;
            int top = GetTopRowIndex();
            if (top < 0)
                return false;
            int bottom = GetBottomRowIndex();
            // Only rows between the top and bottom indices are tested, so scrolled-off rows never
            // match, and hidden rows are skipped.
            for (int r = top; r <= bottom && r < Rows.Count; r++)
            {
                if (!Rows[r].Visible)
                    continue;
                if (RecordsSideBySide)
                {
                    int left = GetRowLeft(r);
                    // In the side-by-side layout a record is a vertical strip, tested against X
                    // and the width of that strip. The cast requires this view to be a
                    // GridSplitView here.
                    if (p.X >= left && p.X < left + ((GridSplitView)this).GetColumnWidth(r))
                    {
                        row = r;
                        return true;
                    }
                }
                else
                {
                    int y = GetRowTop(r);
                    // The row matches from its top Y up to, but not including, top plus its pixel
                    // height.
                    if (p.Y >= y && p.Y < y + GetRowPixelHeight(r))
                    {
                        row = r;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Goes through the virtual TryGetHeadingAtPoint, so overrides of it apply here too.
        /// </summary>
        internal bool RowAt(Point p, out int row) => TryGetHeadingAtPoint(p, out row);

        /// <summary>The row and column of the data cell at the point.</summary>
        internal virtual bool TryGetCellAt(Point p, out int row, out int col)
        {
            // The two-out overload of GetVisibleColFromPoint finds the row first, then the column.
            return GetVisibleColFromPoint(p, out row, out col);
        }

        internal virtual bool GetVisibleColFromPoint(Point p, out int rowIndex, out int colIndex)
        {
            colIndex = -1;
            // Records side by side: the record lies across X (TryGetHeadingAtPoint gives the field there).
            if (!(RecordsSideBySide ? TryGetColumnAtX(p, out rowIndex) : TryGetHeadingAtPoint(p, out rowIndex)))
                return false;
            // Unlike the one-out overload, only a point inside the cell bounds matches here; a
            // header point gives no cell.
            foreach (int col in VisibleColumns())
            {
                if (GetCellBounds2(rowIndex, col).Contains(p))
                {
                    colIndex = col;
                    return true;
                }
            }
            return false;
        }

        /// <summary>The column whose header contains the point.</summary>
        internal int GetHeaderColumnAt(Point pt)
        {
            // Gives -1 instead of false, so callers can test the result against zero.
            return FindColumnAtPoint(pt, out int col) ? col : -1;
        }

        internal virtual bool FindColumnAtPoint(Point p, out int col)
        {
            return GetVisibleColFromPoint2(p, out col);
        }

        internal virtual bool GetVisibleColFromPoint2(Point p, out int col)
        {
            col = -1;
            // With column headers off, no point is ever on a header.
            if (!ColumnHeaders)
                return false;
            foreach (int c in VisibleColumns())
            {
                // In the ColumnHeaderLayout, headers appear per row as captions of CaptionWidth at
                // each cell's left edge, so every shown row is tested before the header strip.
                if (this is ColumnHeaderLayout)
                {
                    for (int r = GetTopRowIndex(); r >= 0 && r <= GetBottomRowIndex() && r < Rows.Count; r++)
                    {
                        Rectangle hr = GetCellBounds2(r, c);
                        hr.Width = ((GridSplitView)this).CaptionWidth;
                        if (hr.Contains(p))
                        {
                            col = c;
                            return true;
                        }
                    }
                    if (GetHeaderBounds(c).Contains(p))
                    {
                        col = c;
                        return true;
                    }
                }
                else if (GetHeaderBounds(c).Contains(p))
                {
                    col = c;
                    return true;
                }
            }
            return false;
        }

        /// <summary>The column a dragged header would drop on.</summary>
        internal virtual int HitTestColumn(Point p) => GetMovedColFromPoint(p);

        internal virtual int GetMovedColFromPoint(Point p)
        {
            // A point on a header wins. Past the left or the right edge of the scrollable area,
            // the drop goes to the first or the last visible column, so a drag can reach both
            // ends.
            int hit = GetHeaderColumnAt(p);
            if (hit >= 0)
                return hit;
            if (p.X < ScrollableBounds.Left)
                return GetFirstVisibleColumn(false);
            if (p.X >= ScrollableBounds.Right)
                return FindLastVisibleColumn(false);
            return -1;
        }

        /// <summary>The column whose footer contains the point.</summary>
        internal int GetFooterColumnAt(Point pt)
        {
            // Nothing matches unless footers are shown and the point lies in the footer strip;
            // each column's footer is then tested.
            if (!ShowFooters || !FooterRect.Contains(pt))
                return -1;
            foreach (int c in VisibleColumns())
                if (GetColumnFooterRect(c).Contains(pt))
                    return c;
            return -1;
        }

        /// <summary>The column whose filter bar cell contains the point.</summary>
        protected virtual bool filterColumnAt(Point p, out int col)
        {
            col = -1;
            // With the filter bar off, no point lies in a filter cell.
            if (!FilterBar)
                return false;
            foreach (int c in VisibleColumns())
            {
                if (getFilterRect(c).Contains(p))
                {
                    col = c;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Converts the bool-and-out result to an index, -1 meaning none.
        /// </summary>
        internal int GetFilterColumnAt(Point pt) => filterColumnAt(pt, out int col) ? col : -1;

        /// <summary>
        /// In the base view a Y-based lookup is the same as the header lookup; subclasses can
        /// override it.
        /// </summary>
        internal virtual int GetColumnIndexAtY(Point pt) => GetHeaderColumnAt(pt);

        #endregion

        #region Mouse

        /// <summary>Mouse down in the view: activates it, then starts a resize, a column drag, a selection or a cell click.</summary>
        internal bool ViewMouseDown(MouseEventArgs e)
        {
            // Returns false only when the view cannot become active. Every other path returns
            // true, meaning the press was taken.
            if (!Grid.ViewManager.TrySetActiveView(this))
                return false;
            Point pt = e.Location;
            // Both points are stored before any check, so a drag or resize started later measures
            // from this press.
            LastMouseClient = pt;
            m_mouseDownPoint = pt;
            // Only the left button does more than activate the view, and nothing happens while the
            // grid is updating.
            if (e.Button != MouseButtons.Left || IsInputBlocked())
                return true;
            BeginFrameUpdate();
            // A press outside the data cells must first commit the edit; when the commit fails,
            // the press does nothing else.
            if (!IsPointInCells(pt) && !ExitEdit())
                return true;
            Cursor cursor = Grid.Cursor;
            // The resize cursor set by UpdateResizeCursor during hover, together with the pending
            // column or row it recorded, decides whether this press starts a resize. In the
            // side-by-side layout a PendingRow of -1 or above also qualifies for the horizontal
            // one.
            if (cursor == Cursors.SizeWE && (PendingColumn >= 0 || PendingRow >= -1 && RecordsSideBySide))
            {
                BeginHorizontalResizing(pt);
                return true;
            }
            if (cursor == Cursors.SizeNS && (PendingColumn >= 0 || PendingRow >= 0))
            {
                BeginVerticalResizing(pt);
                return true;
            }
            // Filter cells are tested before headers: the button area opens the drop-down, and the
            // rest of the cell starts a filter edit.
            if (FilterBar && filterColumnAt(pt, out int filterCol))
            {
                Rectangle fr = getFilterRect(filterCol);
                if (DisplayColumns[filterCol].FilterButton && FilterButtonRect(fr).Contains(pt))
                    OpenFilterDropDown(filterCol, fr);
                else
                    BeginFilterEdit(filterCol);
                return true;
            }
            int header = GetHeaderColumnAt(pt);
            if (header >= 0)
            {
                HandleExpressionEditorClick(pt);
                C1DisplayColumn hc = DisplayColumns[header];
                // The header's own filter button is used only when the filter bar is off, because
                // otherwise the filter bar cell carries it.
                if (hc.FilterButton && !FilterBar && FilterButtonRect(GetHeaderBounds(header)).Contains(pt))
                {
                    OpenFilterDropDown(header, GetHeaderBounds(header));
                    return true;
                }
                // When column moving is allowed, the press becomes a pending drag and the click
                // waits for mouse up; otherwise the header click runs at once.
                if (!CanBeginColumnDrag(pt))
                    HeaderClick(header);
                return true;
            }
            // The divider area above the record selectors selects all rows, except in the
            // side-by-side layout.
            if (HeaderDividerVisible && GetRowBounds(-1).Contains(pt) && !RecordsSideBySide)
            {
                SelectAllRows();
                return true;
            }
            if (TryGetRecordSelectorAt(pt, out int selRow))
            {
                RecordSelectorClick(selRow);
                return true;
            }
            // The press falls through to a cell click only when it lies in the data cells.
            if (IsPointInCells(pt))
                HandleMouseClick(e);
            return true;
        }

        private bool TryGetRecordSelectorAt(Point pt, out int row)
        {
            row = -1;
            if (!HeaderDividerVisible)
                return false;
            int top = GetTopRowIndex();
            // Tests the record selector bounds of each shown, visible row; without the header
            // divider there are no selectors to hit.
            for (int r = top; r >= 0 && r <= GetBottomRowIndex() && r < Rows.Count; r++)
            {
                if (Rows[r].Visible && GetRowBounds(r).Contains(pt))
                {
                    row = r;
                    return true;
                }
            }
            return false;
        }

        private void SelectAllRows()
        {
            if (!AllowRowSelection)
                return;
            Grid.SelectedRows.Clear();
            for (int r = 0; r < RowCount; r++)
            {
                int data = GetDataRow(r);
                // The add-new row and rows without a data index are left out of select-all.
                if (data >= 0 && !IsAddNewRow(r))
                    Grid.SelectedRows.Add(data);
            }
            Grid.Invalidate();
        }

        /// <summary>A click on a record selector: selects the row (Ctrl adds, Shift extends) and makes it current.</summary>
        private void RecordSelectorClick(int row)
        {
            // The edit must commit first; a refused commit leaves both the selection and the
            // current cell untouched.
            if (!ExitEdit())
                return;
            if (AllowRowSelection && !IsAddNewRow(row))
            {
                Keys mods = Control.ModifierKeys;
                int data = GetDataRow(row);
                if ((mods & Keys.Shift) != 0)
                {
                    // Shift adds every row from the current row to the clicked one to the
                    // selection, without clearing earlier selections. For example, current row 3
                    // and a click on row 7 add rows 3 to 7.
                    int from = Math.Min(CurrentRow, row), to = Math.Max(CurrentRow, row);
                    for (int r = from; r <= to; r++)
                        if (GetDataRow(r) >= 0)
                            Grid.SelectedRows.Add(GetDataRow(r));
                }
                else if ((mods & Keys.Control) != 0)
                {
                    // Ctrl toggles the clicked row, leaving the rest of the selection as it is.
                    if (Grid.SelectedRows.Contains(data))
                        Grid.SelectedRows.Remove(data);
                    else if (data >= 0)
                        Grid.SelectedRows.Add(data);
                }
                else
                {
                    // A plain click replaces the whole selection, columns included, with the
                    // clicked row.
                    Grid.SelectedRows.Clear();
                    Grid.SelectedCols.Clear();
                    if (data >= 0)
                        Grid.SelectedRows.Add(data);
                }
                Grid.Invalidate();
            }
            // The clicked row becomes current even when row selection is off or it is the add-new
            // row.
            SetCurrentCell(row, CurrentColumn);
        }

        /// <summary>A header click without a drag: sorts by the column, or selects it with Ctrl.</summary>
        private void HeaderClick(int col)
        {
            C1DisplayColumn c = DisplayColumns[col];
            // Ctrl with column selection allowed toggles the column's DataColumn in SelectedCols,
            // and no sort happens.
            if ((Control.ModifierKeys & Keys.Control) != 0 && Grid.AllowColSelect)
            {
                if (SelectedCols.Contains(c.DataColumn))
                    SelectedCols.Remove(c.DataColumn);
                else
                    SelectedCols.Add(c.DataColumn);
                Grid.Invalidate();
                return;
            }
            // Otherwise the click sorts, unless IsSortingDisabled says no; the base view refuses
            // only in the side-by-side layout.
            if (!IsSortingDisabled())
                SortByColumn(col);
        }

        internal virtual bool IsSortingDisabled() => RecordsSideBySide;

        /// <summary>Sorts the data by the column.</summary>
        internal void SortByColumn(int col)
        {
            // A pending edit must commit before the data is re-sorted.
            if (!ExitEdit())
                return;
            Grid.SortBy(DisplayColumns[col].DataColumn);
        }

        /// <summary>Whether input is ignored (the grid is updating).</summary>
        internal bool IsInputBlocked() => Grid.IsUpdating;

        /// <summary>A click in the data area: check box, cell button, start of an edit, or a new current cell.</summary>
        internal virtual void HandleMouseClick(MouseEventArgs e)
        {
            Point pt = e.Location;
            LastMouseClient = pt;
            // HandleClickSuppression returns true in the base view; an override returning false
            // drops the click.
            if (!HandleClickSuppression(pt))
                return;
            if (!TryGetCellAt(pt, out int row, out int col))
                return;
            // Records whether the clicked cell was already current before the move, because
            // SetCurrentCell changes CurrentRow and CurrentColumn.
            bool wasCurrent = row == CurrentRow && col == CurrentColumn && IsGridActive;
            // A plain click clears any row or column selection, while Ctrl or Shift keep it.
            if ((Control.ModifierKeys & (Keys.Control | Keys.Shift)) == 0 && (Grid.SelectedRows.Count > 0 || Grid.SelectedCols.Count > 0))
                UpdateCell();
            SetCurrentCell(row, col);
            // When SetCurrentCell refused the move, for example because the edit would not commit,
            // the click stops here.
            if (row != CurrentRow || col != CurrentColumn)
                return;
            // A check box or a cell button takes the click before an edit can start.
            if (TryToggleCheckBox(pt, false) || TryPressCellButton(pt, false))
                return;
            // An edit starts only on a second click on the cell that was already current while the
            // grid was active.
            if (wasCurrent && !IsEditing)
                BeginEdit('\0', false, true);
        }

        internal virtual bool HandleClickSuppression(Point point) => true;

        /// <summary>A double click on a cell: starts an edit there.</summary>
        internal bool HandleCellClick(Point pt)
        {
            if (!TryGetCellAt(pt, out int row, out int col))
                return false;
            // Moves to the cell only when it differs. When that move is refused, the edit below
            // still opens on whichever cell is current.
            if (row != CurrentRow || col != CurrentColumn)
                SetCurrentCell(row, col);
            // Returns BeginEdit's result. An edit that is already open counts as handled.
            if (!IsEditing)
                return BeginEdit('\0', false, true);
            return true;
        }

        internal void HandleClick(Point pt)
        {
            LastMouseClient = pt;
        }

        internal void OnMouseHoverAt(Point p)
        {
            LastMouseClient = p;
        }

        /// <summary>Toggles a check box cell at the point (or the current cell when fromKey).</summary>
        internal bool TryToggleCheckBox(Point pt, bool fromKey)
        {
            // Works on the current cell, so a mouse click relies on HandleMouseClick having made
            // the clicked cell current. Locked cells and non-editable states refuse.
            if (CurrentColumn < 0 || CurrentColumn >= ColumnCount || !CanEdit() || IsCellLocked())
                return false;
            C1DisplayColumn dc = DisplayColumns[CurrentColumn];
            // Only columns whose ValueItems presentation is CheckBox toggle.
            if (dc.DataColumn.ValueItems.Presentation != PresentationEnum.CheckBox)
                return false;
            object value = GetCellValue(CurrentRow, dc);
            // A bool value is used as it is; any other value is turned into a string and passed to
            // ValueItems.n.
            bool on = value is bool b ? b : ValueItems.n(Convert.ToString(value));
            // Bool columns get the negated bool. Other columns get the strings "1" for on and "0"
            // for off.
            object newValue = dc.DataColumn.DataType == typeof(bool) ? (object)!on : (!on ? "1" : "0");
            // When the value cannot be stored, the cell is not repainted and false lets the click
            // go on.
            if (!SetCellValue(CurrentRow, dc, newValue))
                return false;
            RefreshCell(CurrentRow, CurrentColumn);
            return true;
        }

        /// <summary>Presses the cell button at the point (or of the current cell) and raises ButtonClick.</summary>
        internal bool TryPressCellButton(Point pt, bool fromKey)
        {
            if (CurrentColumn < 0 || CurrentColumn >= ColumnCount)
                return false;
            C1DisplayColumn dc = DisplayColumns[CurrentColumn];
            if (!dc.Button && !dc.ButtonText)
                return false;
            Rectangle r = GetCellRect(CurrentRow, CurrentColumn);
            // A text button covers the whole cell; otherwise the button is the 16-pixel strip at
            // the right edge. For a cell from X 100 to 200, that is X 184 to 199.
            Rectangle button = dc.ButtonText ? r : new Rectangle(r.Right - 16, r.Y, 16, r.Height);
            // From the keyboard, the point is not checked.
            if (!fromKey && !button.Contains(pt))
                return false;
            // A plain button on a column with a combo opens its drop-down instead of raising
            // ButtonClick.
            if (HasCombo() && !dc.ButtonText)
            {
                OpenDropDown(true);
                return true;
            }
            Grid.RaiseButtonClick(new ColEventArgs(CurrentColumn, dc));
            return true;
        }

        internal void HandleMouseMove(MouseEventArgs e)
        {
            Point pt = e.Location;
            // While the left button is down, only the active drag state reacts, and hover feedback
            // is skipped.
            if ((Control.MouseButtons & MouseButtons.Left) != 0)
            {
                switch (EditState)
                {
                    case EditState.SizingColumn:
                        // The splitter is drawn at the stored point, then at the new point, which
                        // becomes the width EndHorizontalResizing applies.
                        HideSplitter(m_mouseDownPoint);
                        m_mouseDownPoint = pt;
                        HideSplitter(m_mouseDownPoint);
                        return;
                    case EditState.d:
                        // The row-height drag line works the same way. Its last point sets the
                        // height applied on mouse up.
                        ToggleRowDragLine(m_mouseDownPoint);
                        m_mouseDownPoint = pt;
                        ToggleRowDragLine(m_mouseDownPoint);
                        return;
                    case EditState.Pending:
                        // A pending header press turns into a column move once the mouse travels
                        // more than 4 pixels, counted as the X distance plus the Y distance. For
                        // example, 3 across and 2 down makes 5 and starts the move.
                        if (Math.Abs(pt.X - m_mouseDownPoint.X) + Math.Abs(pt.Y - m_mouseDownPoint.Y) > 4)
                        {
                            EditState = EditState.MovingColumn;
                            SetCursor(GetMoveCursor());
                        }
                        return;
                    case EditState.MovingColumn:
                        // The base UpdateMove just confirms the state is MovingColumn, then the
                        // drop target follows the mouse.
                        if (UpdateMove(m_mouseDownPoint))
                            MouseMoveWhileMoving(this, e);
                        return;
                }
                return;
            }
            // With no button held and no drag active, hovering updates the resize cursor and the
            // pending column or row.
            if (EditState == EditState.None)
                UpdateResizeCursor(pt);
        }

        internal void HandleMouseUp(MouseEventArgs e)
        {
            switch (EditState)
            {
                case EditState.SizingColumn:
                    EndHorizontalResizing();
                    break;
                case EditState.d:
                    EndVerticalResizing();
                    break;
                case EditState.MovingColumn:
                    FinishColumnMove(this, e);
                    ClearInsertionPoint();
                    EditState = EditState.None;
                    ResetCursor();
                    break;
                // A header press that never turned into a drag is treated as a header click on
                // mouse up.
                case EditState.Pending:
                    EditState = EditState.None;
                    if (DragColumn >= 0 && DragColumn < ColumnCount)
                        HeaderClick(DragColumn);
                    break;
            }
            // Always clears the pending column and releases the cursor clip set at the start of a
            // resize, whatever state was active.
            PendingColumn = -1;
            Cursor.Clip = Rectangle.Empty;
        }

        internal void HandleMouseWheel(MouseEventArgs e)
        {
            // Each 120-unit wheel notch scrolls 3 lines, and any wheel event scrolls at least 1. A
            // delta of -240 gives 6 downward steps; a delta of 60 gives 1 upward step.
            int lines = Math.Max(1, Math.Abs(e.Delta) / 120 * 3);
            ScrollEventType type = e.Delta < 0 ? ScrollEventType.SmallIncrement : ScrollEventType.SmallDecrement;
            for (int i = 0; i < lines; i++)
                HandleScrollWheel(new ScrollEventArgs(type, 0, ScrollOrientation.VerticalScroll));
        }

        /// <summary>Mouse up after a row was resized by its record selector.</summary>
        internal virtual void HandleRowMouseUp(object sender, MouseEventArgs e)
        {
            // In the base view this only repaints; subclasses can do more when a row resize ends.
            InvalidateGrid();
        }

        #endregion

        #region Resizing

        internal virtual Cursor GetColumnSizeCursor() => Cursors.SizeWE;
        internal virtual Cursor GetMoveCursor() => Cursors.Hand;

        /// <summary>Cursor feedback: column width at a header's right edge, row height at a record selector's bottom edge.</summary>
        internal virtual void UpdateResizeCursor(Point pt)
        {
            // Column resizing is offered only inside the split's vertical range, when column
            // headers are shown.
            if (ColumnHeaders && SplitBounds.Contains(pt.X, Math.Min(pt.Y, SplitBounds.Bottom - 1)) && pt.Y >= SplitBounds.Top && pt.Y < SplitBounds.Bottom)
            {
                foreach (int col in VisibleColumns())
                {
                    Rectangle r = GetHeaderBounds(col);
                    // The column edge counts when the point is within 2 pixels of a header's right
                    // edge. For an edge at 180, X from 178 to 182 matches, if the column allows
                    // sizing.
                    if (Math.Abs(pt.X - r.Right) < 3 && DisplayColumns[col].AllowSizing)
                    {
                        SetCursor(Cursors.SizeWE);
                        PendingColumn = col;
                        return;
                    }
                }
            }
            // Row resizing is offered only over the record selector strip, when the row sizing
            // mode is not None.
            if (HeaderDividerVisible && GetRowSizingMode() != RowSizingEnum.None && pt.X >= ClientArea.Left && pt.X < ClientArea.Left + EffectiveHeaderDividerHeight)
            {
                for (int r = GetTopRowIndex(); r >= 0 && r <= GetBottomRowIndex() && r < Rows.Count; r++)
                {
                    Rectangle rb = GetRowBounds(r);
                    // The bottom edge of a visible row matches within 2 pixels, and that row
                    // becomes the pending row for the press.
                    if (Rows[r].Visible && Math.Abs(pt.Y - rb.Bottom) < 3)
                    {
                        SetCursor(Cursors.SizeNS);
                        PendingRow = r;
                        PendingColumn = -1;
                        return;
                    }
                }
            }
            // When over neither kind of edge, the cursor goes back to default and nothing is left
            // pending.
            if (Grid.Cursor != Cursors.Default)
                ResetCursor();
            PendingColumn = -1;
            PendingRow = -1;
        }

        internal virtual bool IsOverRecordSelectorEdge(Point pt) => false;

        internal virtual bool CanSizeColumn(int col) => col >= 0 && col < ColumnCount && DisplayColumns[col].AllowSizing;

        internal virtual RowSizingEnum GetRowSizingMode() => GetRowSizing();
        internal virtual RowSizingEnum GetRowSizing() => AllowRowSizing;

        internal void BeginHorizontalResizing(Point pt)
        {
            // A resize cannot start while an edit refuses to commit.
            if (!ExitEdit())
                return;
            EditState = EditState.SizingColumn;
            m_mouseDownPoint = pt;
            // The cursor is clipped first, then the splitter is drawn at the press point, which
            // HandleMouseMove later moves.
            ClipCursorForHorizontalResize();
            HideSplitter(pt);
        }

        protected virtual void BeginVerticalResizing(Point pt)
        {
            if (!ExitEdit())
                return;
            // The row-height resize uses the EditState.d state, which HandleMouseMove and
            // HandleMouseUp route to the row drag line.
            EditState = EditState.d;
            m_mouseDownPoint = pt;
            ClipCursorForVerticalResize();
            ToggleRowDragLine(pt);
        }

        internal virtual void ClipCursorForHorizontalResize()
        {
            if (PendingColumn < 0)
                return;
            Rectangle r = GetHeaderBounds(PendingColumn);
            // The clip runs from the column's left edge to the client's right and bottom edges, so
            // the column cannot be dragged narrower than its left edge. Cursor.Clip takes screen
            // coordinates, so the rectangle is converted first.
            r.Width = ClientArea.Right - r.Left;
            r.Height = ClientArea.Bottom - r.Top;
            Cursor.Clip = RectangleToScreenCoords(r);
        }

        internal virtual void ClipCursorForVerticalResize()
        {
            if (PendingRow < 0)
                return;
            Rectangle r = GetRowBounds(PendingRow);
            // The clip starts at the row's top, so a row cannot be dragged above its own top edge.
            r.Height = ClientArea.Bottom - r.Top;
            Cursor.Clip = RectangleToScreenCoords(r);
        }

        internal virtual void EndHorizontalResizing()
        {
            // Removes the splitter at its last point before StopItemResize reads that point to
            // compute the width.
            HideSplitter(m_mouseDownPoint);
            HideColSplit();
            ResetCursor();
            EditState = EditState.None;
            StopItemResize();
        }

        /// <summary>Applies the dragged width to the column; ColResize can cancel it.</summary>
        internal virtual void StopItemResize()
        {
            if (PendingColumn < 0 || PendingColumn >= ColumnCount)
                return;
            C1DisplayColumn c = DisplayColumns[PendingColumn];
            Rectangle r = GetHeaderBounds(PendingColumn);
            // The new width is the last X minus the header's left edge and the divider width, but
            // never below MinWidth. For example, X 180, left 100 and a divider of 1 give 79.
            int width = Math.Max(c.MinWidth, m_mouseDownPoint.X - r.Left - c.ColumnDivider.Width);
            int old = c.Width;
            c.Width = Math.Max(0, width);
            ColResizeEventArgs args = new ColResizeEventArgs(PendingColumn, c);
            // ColResize is raised after the width is set. A handler that cancels it restores the
            // old width, and the layout is recalculated either way.
            Grid.OnColResize(args);
            if (args.Cancel)
                c.Width = old;
            RecalcLayout(false);
            InvalidateGrid();
        }

        /// <summary>Applies the dragged height to the row (all rows or the one row).</summary>
        internal virtual void EndVerticalResizing()
        {
            // Removes the drag line and clears the state before the height is applied, so the
            // repaint shows no line.
            ToggleRowDragLine(m_mouseDownPoint);
            HideColSplit();
            ResetCursor();
            EditState = EditState.None;
            if (PendingRow < 0)
                return;
            // The height runs from the row's top to the last Y. Drags of 2 pixels or less are
            // ignored, and RowResize can cancel. For example, Y 65 on a row at 40 gives 25, minus
            // the grid line width.
            int height = m_mouseDownPoint.Y - GetRowTop(PendingRow);
            if (height > 2)
            {
                CancelEventArgs args = new CancelEventArgs();
                Grid.OnRowResize(args);
                if (!args.Cancel)
                    setAutoSizeRowHeight(PendingRow, height - GridLineStyle.Width);
            }
            // A synthetic left-button mouse up at the drag's end point is passed on, so
            // HandleRowMouseUp can finish the repaint.
            HandleRowMouseUp(this, new MouseEventArgs(MouseButtons.Left, 1, m_mouseDownPoint.X, m_mouseDownPoint.Y, 0));
            PendingRow = -1;
        }

        protected internal virtual void setAutoSizeRowHeight(int rowIndex, int newHeight)
        {
            // In IndividualRows mode only that row changes. Any other mode applies the height to
            // all rows through ApplyRowHeight.
            if (GetRowSizingMode() == RowSizingEnum.IndividualRows && rowIndex >= 0 && rowIndex < Rows.Count)
            {
                Rows[rowIndex].Height = newHeight;
                RecalcLayout(false);
            }
            else
                ApplyRowHeight(newHeight);
            InvalidateGrid();
        }

        internal virtual void ApplyRowHeight(int newHeight) => setPieceRowHeight(newHeight);

        internal virtual void setPieceRowHeight(int rowHeight)
        {
            // Sets the grid-wide row height, which affects every row that has no height of its
            // own.
            Grid.RowHeight = rowHeight;
        }

        /// <summary>Fits a row's height to its tallest cell text.</summary>
        protected internal virtual void AutoSizeRow(int row)
        {
            using (Graphics g = Grid.CreateGraphics())
            {
                int height = 0;
                foreach (int col in VisibleColumns())
                {
                    using (Style s = GetCellStyle(row, DisplayColumns[col], true, false))
                    {
                        // Measures each visible cell's text at the column width, with a height
                        // limit of 1000.
                        SizeF size = s.MeasureString(g, GetData(row, DisplayColumns[col], -1)?.ToString() ?? "", new SizeF(DisplayColumns[col].Width, 1000));
                        // The height rounds up and adds 2 pixels. Text measuring 17.2 high gives
                        // 20.
                        height = Math.Max(height, (int)Math.Ceiling(size.Height) + 2);
                    }
                }
                // With no visible columns the height stays 0 and the row is left as it is.
                if (height > 0)
                    setAutoSizeRowHeight(row, height);
            }
        }

        /// <summary>Fits a column's width to its widest text.</summary>
        internal void AutoSizeColumn(C1DisplayColumn col)
        {
            // A column that is not in this view's DisplayColumns is ignored.
            int index = DisplayColumns.IndexOf(col);
            if (index < 0)
                return;
            using (Graphics g = Grid.CreateGraphics())
            {
                // Starts from the caption width, so a column never ends up narrower than its
                // header text. Every row is then measured, not only the shown ones.
                int width = col.HeadingStyle.MeasureText(g, col.DataColumn.Caption);
                for (int r = 0; r < RowCount; r++)
                    using (Style s = GetCellStyle(r, col, true, false))
                        width = Math.Max(width, s.MeasureText(g, GetCellText(r, col).ToString()));
                // Adds 4 pixels to the widest text measured.
                col.Width = width + 4;
            }
        }

        /// <summary>Shows the resize hint next to a record being resized (inverted view).</summary>
        internal virtual void ShowResizeHint(int row, Point pt)
        {
        }

        /// <summary>Whether the point lies in the lower half of the record's header.</summary>
        internal bool IsInLowerHeaderHalf(int row, Point pt)
        {
            // The row is clamped into the column index range and used as a header index. A header
            // from Y 20 with height 20 counts as the lower half for Y above 30.
            Rectangle r = GetHeaderBounds(Math.Max(0, Math.Min(row, ColumnCount - 1)));
            return pt.Y > r.Top + r.Height / 2;
        }

        #endregion

        #region Column moving

        /// <summary>Starts a possible drag of the header at the point.</summary>
        internal virtual bool CanBeginColumnDrag(Point p)
        {
            // Returns false when column moving is off or no header is under the point, and the
            // caller then treats the press as a click.
            if (!Grid.AllowColMove)
                return false;
            int col = GetHeaderColumnAt(p);
            if (col < 0)
                return false;
            // The drag and the drop start on the same column, so a release without movement
            // changes nothing.
            DragColumn = DropColumn = col;
            EditState = EditState.Pending;
            return true;
        }

        /// <summary>Whether a drag goes on (and updates its drop target).</summary>
        internal virtual bool UpdateMove(Point startPoint) => EditState == EditState.MovingColumn;

        internal virtual void MouseMoveWhileMoving(object sender, MouseEventArgs e)
        {
            // Scrolls when needed before the drop target is found, so the hit test uses the
            // scrolled positions.
            UpdateAutoscroll();
            UpdateDropTarget(e.Location);
        }

        internal virtual void UpdateDropTarget(Point p)
        {
            int col = HitTestColumn(p);
            // A point over no column leaves the last drop target and the insertion point as they
            // were.
            if (col < 0)
                return;
            // When moving right and the point is in the left half of a header, the drop steps back
            // to the previous visible column before it, as long as that column is not before the
            // dragged one.
            if (col < ColumnCount && col != DragColumn && GetDragItemFromMid(col, p) && col > DragColumn)
                col = PreviousVisibleColumn(col - 1) >= DragColumn ? PreviousVisibleColumn(col - 1) : col;
            DropColumn = col;
            // The No cursor marks a drop that IsOkCol refuses; FinishColumnMove checks for that
            // cursor and drops the move.
            SetCursor(IsOkCol(DragColumn, col) ? GetMoveCursor() : Cursors.No);
            ShowInsertionPoint(col, p);
        }

        /// <summary>Whether the point lies left of the middle of the column's header.</summary>
        internal virtual bool GetDragItemFromMid(int col, Point p)
        {
            Rectangle r = GetHeaderBounds(col);
            return p.X < r.Left + r.Width / 2;
        }

        internal virtual bool IsOkCol(int drag, int drop) => drag >= 0 && drop >= 0;

        internal virtual bool CanMoveColumn(int column, int byColumn) => Grid.AllowColMove;

        /// <summary>Ends a column drag's feedback.</summary>
        internal void DoSelection()
        {
            // Clears the insertion point and the mouse state before the move is applied.
            ClearInsertionPoint();
            EditState = EditState.None;
        }

        /// <summary>Moves the dragged column to the drop position; ColMove can cancel it.</summary>
        internal virtual void FinishColumnMove(object sender, MouseEventArgs e)
        {
            DoSelection();
            // Does nothing when the drop was refused, has no source or target, or lands on the
            // dragged column itself.
            if (Grid.Cursor == Cursors.No || DragColumn < 0 || DropColumn < 0 || DragColumn == DropColumn)
                return;
            if (!CanMoveColumn(DragColumn, DropColumn) || !IsOkCol(DragColumn, DropColumn))
                return;
            C1DisplayColumn c = DisplayColumns[DragColumn];
            ColMoveEventArgs ce = new ColMoveEventArgs(DragColumn, DropColumn, c);
            // The column is removed, then inserted at the drop index, so columns between the two
            // positions shift by one.
            DisplayColumns.RemoveAt(DragColumn);
            DisplayColumns.Insert(DropColumn, c);
            // ColMove is raised after the move is done. Cancelling puts the column back; otherwise
            // a current column that was dragged follows it to its new index.
            Grid.OnColMove(ce);
            if (ce.Cancel)
                EnforeColMove(ce);
            else if (CurrentColumn == DragColumn)
                CurrentColumn = DropColumn;
            RecalcLayout(false);
            InvalidateGrid();
        }

        /// <summary>Puts a moved column back after ColMove was cancelled.</summary>
        internal void EnforeColMove(ColMoveEventArgs ce)
        {
            // Undoes the move by taking the column now at Position and putting it back at
            // ColIndex, then recalculates the layout without a repaint.
            C1DisplayColumn c = DisplayColumns[ce.Position];
            DisplayColumns.RemoveAt(ce.Position);
            DisplayColumns.Insert(ce.ColIndex, c);
            RecalcLayout(false);
        }

        /// <summary>
        /// Cancelling a move always uses EnforeColMove to put the column back.
        /// </summary>
        internal void ScrollBackWhenCanceled(ColMoveEventArgs ce) => EnforeColMove(ce);

        #endregion
    }
}
