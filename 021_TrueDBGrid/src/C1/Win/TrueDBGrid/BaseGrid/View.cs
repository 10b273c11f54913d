/*
 * Routes the grid view's mouse and keyboard input into editing, navigation, clipboard and
 * drop-down actions, and works out which columns and rows currently fall inside ScrollableBounds.
 * Key-down handling is centred in ProcessKeyDown, which OnKeyPress and HandleEditorKey also call,
 * either with a synthetic KeyEventArgs or by forwarding the editor's key. The visible-range
 * lookups store their answers in CachedLeftColumn, CachedRightColumn, CachedTopRow and
 * CachedBottomRow and keep returning them while they hold valid values. Editing flags such as
 * IsEditing, EditorModified, BeforeEditAccepted and DropDownOpen are shared by these methods, so
 * the combo-close path re-enters editing through InitializeEdit before it writes into CellEditor.
 * A group of frame helpers passes coordinate conversion, invalidation and cursor changes on to
 * Grid.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Data.Common;
using System.Globalization;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Runtime.InteropServices;
namespace C1.Win.TrueDBGrid.BaseGrid
{
    public partial class View : IDisposable, IEditHost, IGridHost
    {
        #region Internals

        /// <summary>
        /// Calls TryEditCell without the presentation check, so canEdit stays true, the cell is
        /// always refreshed and the result is always true.
        /// </summary>
        internal bool EditCell2(int row, int col)
		{
            return TryEditCell(row, col, false);
        }

        internal bool TryEditCell(int row, int col, bool checkPresentation)
        {
            // Without checkPresentation the cell counts as editable at once; with it, editing is
            // allowed for value-item presentations other than Normal, or for button columns whose
            // button is always shown or whose cell is the current one.
            bool canEdit = true;
            if (checkPresentation)
            {
                C1DisplayColumn column = DisplayColumns[col];
                canEdit = (column.DataColumn.ValueItems.Presentation != PresentationEnum.Normal);
                // Example: presentation Normal, Button true, ButtonAlways false and a cell that is
                // not current gives false, so no refresh happens and false is returned.
                canEdit = canEdit || (((column.ButtonText || column.Button) && (column.ButtonAlways || IsCurrentCell(row, col))));
            }
            if (canEdit)
            {
                // Only editable cells are repainted; a refused cell is left as drawn.
                RefreshCell(row, col);
            }
            return canEdit;
        }

        internal virtual void OnActivate()
        {
            // Clearing IsInactive first lets the Popup flat highlight and the active-state refresh
            // draw the grid in its active look.
            IsInactive = false;
            if (Grid.FlatModeValue == FlatModeEnum.Popup)
            {
                UpdateFlatHighlight();
            }
            RefreshActiveState();
        }

        internal virtual void OnDeactivate()
        {
            // Only the flag changes here; unlike OnActivate, nothing is repainted.
            IsInactive = true;
        }

        internal virtual void OnMouseDown(Point pt)
        {
            // The frame update begins before the blocked-input check, so it is started even for
            // clicks that are then ignored.
            BeginFrameUpdate();
            if (IsInputBlocked())
                return;

            // A Pending edit state releases the header button of PendingColumn; otherwise an open
            // drop-down is closed with false, the same call Alt+Up uses to cancel it. At most one
            // of the two happens per click.
            if (EditState == EditState.Pending)
            {
                C1DisplayColumn column = DisplayColumns[PendingColumn];
                ReleaseHeaderButton(column);
            }
            else if (DropDownOpen)
            {
                CloseDropDown(false);
            }
            if (IsPointInCells(pt))
            {
                // LastClickTime is stamped only when HandleCellClick reports the click as handled;
                // clicks outside the cells leave it unchanged.
                if (HandleCellClick(pt))
                    LastClickTime = System.DateTime.Now;
            }
        }

        // F2: show the editor, or toggle its selection when it is already shown
        private void ReshowEditor()
        {
            // Locked cells ignore F2 entirely. When no edit is running, editing starts with '\0',
            // meaning no typed character; a running edit toggles between all text selected and a
            // caret at the end.
            if (IsCellLocked()) return;

            if (!IsEditing)
            {
                BeginEdit('\0', false, true);
            }
            else
            {
                if (CellEditor.SelectionLength == 0)
                    CellEditor.SelectAll();
                else
                {
                    // Clearing the length before moving the start collapses the selection to a
                    // caret placed after the last character.
                    CellEditor.SelectionLength = 0;
                    CellEditor.SelectionStart = CellEditor.Text.Length;
                }
            }
        }

        internal virtual void ProcessKeyDown(KeyEventArgs e)
        {
            Keys key;
            bool alt;
            bool control;
            bool shift;

            // Ctrl+I and Ctrl+M would otherwise arrive as Tab and Enter characters
            if (e.Modifiers == Keys.Control)
            {
                if (e.KeyCode == Keys.I || e.KeyCode == Keys.M)
                    e.SuppressKeyPress = true;
            }

            // BeforeColEdit stays suppressed while the key is dispatched. Every case ends with
            // break, so the reset at the end runs unless a called method throws.
            Grid.SuppressBeforeColEdit = true; // Suppression of "BeforeColEdit"
            Grid.DataUnbound = false; // Grid has not been unbound.

            // Modifier flags are read from KeyData and then masked off. Example: Alt+Down arrives
            // as Keys.Down | Keys.Alt, so alt is true and key becomes Keys.Down for the switch.
            key = e.KeyData;
            alt = (key & Keys.Alt) != 0;
            control = (key & Keys.Control) != 0;
            shift = (key & Keys.Shift) != 0;
            key &= ~(Keys.Control | Keys.Shift | Keys.Alt);
            switch (key)
            {
                case Keys.Down:
                    // Alt + Down - open the combo, if not open
                    if (alt && HasCombo() && !DropDownOpen)
                        if (!IsComboBound() || DisplayColumns[CurrentColumn].DataColumn.ComboEditable)
                        {
                            OpenDropDown(true);
                            break;
                        }
                    HandleDownArrow();
                    break;
                case Keys.PageDown:
                    HandlePageDown();
                    break;
                case Keys.Up:
                    // Alt + Up - close and cancel the combo, if open
                    if ((alt && HasCombo() && DropDownOpen))
                    {
                        CloseDropDown(false);
                        break;
                    }
                    HandleUpArrow();
                    break;
                case Keys.PageUp:
                    HandlePageUp();
                    break;
                case Keys.Right:
                    // Right and Left map to MoveDownSuppressed and MoveUpSuppressed, and the
                    // mapping is swapped when RightToLeftMode is Yes.
                    PrepareNavigation();
                    if (RightToLeftMode == RightToLeft.Yes) MoveUpSuppressed(); else MoveDownSuppressed();
                    break;
                case Keys.Left:
                    PrepareNavigation();
                    if (RightToLeftMode == RightToLeft.Yes) MoveDownSuppressed(); else MoveUpSuppressed();
                    break;
                case Keys.Home:
                    // Home and End reuse the page-up and page-down actions after the same
                    // navigation preparation.
                    PrepareNavigation();
                    PageUpAction();
                    break;
                case Keys.End:
                    PrepareNavigation();
                    PageDownAction();
                    break;
                case Keys.Delete:
                    DeleteRows();
                    break;
                case Keys.ControlKey:
                    // Pressing Ctrl alone updates the resize cursor only when the mouse is over a
                    // header whose column has ButtonHeader set. OnKeyUp repeats the check on
                    // release, so the cursor is re-evaluated on both edges of the Ctrl press.
                    Point mouse = PointToClientCoords(Control.MousePosition);
                    int headerCol = GetHeaderColumnAt(mouse);
                    if (!(headerCol >= 0 &&
                        DisplayColumns[headerCol].ButtonHeader))
                        break;
                    UpdateResizeCursor(PointToClientCoords(Control.MousePosition));
                    break;
                case Keys.Space:
                    // An index failure here, for example a CurrentColumn out of range, is
                    // swallowed and the key is ignored.
                    try
                    {
                        // I could be off screen which throws exception
                        if (DisplayColumns[CurrentColumn].ButtonText)
                        {
                            // Space on a ButtonText column shows the button as pushed and records
                            // the cell, with X holding the row and Y the column. The matching
                            // release in OnKeyUp restores it and raises ButtonClick.
                            HeaderButtonState = ButtonState.Pushed;
                            ButtonCell.X = CurrentRow;
                            ButtonCell.Y = CurrentColumn;
                            InvalidateButtonCell();
                        }
                    }
                    catch
                    { }
                    break;
                case Keys.F4:
                    // F4 applies the same rule as Alt+Down: there must be a combo, and a bound
                    // combo must be ComboEditable. If allowed, F4 toggles the drop-down open or
                    // closed.
                    if (!HasCombo() || (IsComboBound() && !DisplayColumns[CurrentColumn].DataColumn.ComboEditable)) break;
                    if (DropDownOpen)
                        CloseDropDown(false);
                    else
                        OpenDropDown(true);
                    break;
                case Keys.F2:
                    ReshowEditor();
                    break;
                case Keys.Insert:
                    // Ctrl takes precedence when Ctrl and Shift are both held with Insert, so the
                    // key copies.
                    if (control)
                        HandleClipboardKey('\u0003'); // Ctrl+Insert - copy
                    else if (shift)
                        HandleClipboardKey('\u0016'); // Shift+Insert - paste
                    break;
                case Keys.ProcessKey:
                    // Keys.ProcessKey is reported while an input method editor is processing the
                    // keystroke; editing then starts with no initial character.
                    BeginEdit('\0', false, true);
                    break;
                default:
                    break;
            }

            Grid.SuppressBeforeColEdit = false; // Reset suppression of "BeforeColEdit"
        }

        internal virtual void OnKeyUp(KeyEventArgs e)
        {
            // The switch uses the bare key with modifiers masked off, the same way ProcessKeyDown
            // does.
            switch (e.KeyData & ~(Keys.Control | Keys.Shift | Keys.Alt))
            {
                case Keys.ControlKey:
                    Point mouse = PointToClientCoords(Control.MousePosition);
                    int headerCol = GetHeaderColumnAt(mouse);
                    if (!(headerCol >= 0 && DisplayColumns[headerCol].ButtonHeader))
                        break;
                    UpdateResizeCursor(PointToClientCoords(Control.MousePosition));
                    break;
                case Keys.Space:
                    try
                    {
                        // I could be off screen which throws exception
                        if (DisplayColumns[CurrentColumn].ButtonText)
                            if (HeaderButtonState != ButtonState.Normal)
                            {
                                HeaderButtonState = ButtonState.Normal;
                                InvalidateButtonCell();
                                Grid.RaiseButtonClick(new ColEventArgs(CurrentColumn, DisplayColumns[CurrentColumn]));
                            }
                    }
                    catch
                    { }
                    break;
                default:
                    break;
            }
        }

        internal void HandleTab(KeyPressEventArgs e)
        {
            // KeyPressEventArgs carries no modifier state, so Shift is read from
            // Control.ModifierKeys at the moment of the key press.
            if (((Control.ModifierKeys & Keys.Shift) != 0))
                MoveUpSuppressed(e.KeyChar);
            else
                MoveDownSuppressed();
        }

        /// <summary>
        /// Char(3): Ctrl-C - Copy data to clipboard
        /// Char(22): Ctrl-V - Paste data from clipboard
        /// Char(24): Ctrl-X - Cut data to clipboard
        /// </summary>
        internal void HandleClipboardKey(char key)
        {
            // Clipboard keys act only outside edit mode and when at least one display column
            // exists; while an edit is running nothing happens here.
            if (!IsEditing && DisplayColumns.Count > 0)
            {
                C1DisplayColumn column = DisplayColumns[CurrentColumn];
                switch ((int)key)
                {
                    // Ctrl-C - Copy data to clipboard
                    case 3:
                        // Copy places the current cell's text as a plain string on the clipboard.
                        Clipboard.SetDataObject(GetCellText(CurrentRow, column).ToString());
                        break;
                    case 22:
                        {
                            // cant edit
                            if (!CanEdit())
                            {
                                break;
                            }
                            // Ctrl-V - Paste data from clipboard
                            if (!BeginEdit('\0', false, true)) break;
                            else if (HasCombo() && column.DropDownList) break;
                            IDataObject data = Clipboard.GetDataObject();
                            // When the clipboard holds no text format, the paste stops after
                            // editing has begun, leaving the editor's existing text as it was.
                            if (!data.GetDataPresent(DataFormats.Text))
                            {
                                break;
                            }
                            CellEditor.Text = data.GetData(DataFormats.Text).ToString();
                            break;
                        }
                    case 24:
                        // Ctrl-X - Cut data to clipboard
                        if (CanEdit())
                        {
                            // Cut copies the editor's whole text, not only a selection, and then
                            // empties the editor.
                            if (!BeginEdit('\0', false, true)) break;
                            Clipboard.SetDataObject(CellEditor.Text);
                            CellEditor.Text = "";
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        internal virtual void OnKeyPress(KeyPressEventArgs e)
        {
            // Clipboard failures are reported through Grid.RaiseError instead of propagating out
            // of the key handler, and the key is consumed either way.
            if (e.KeyChar == '\u0003' || e.KeyChar == '\u0016' || e.KeyChar == '\u0018')
            {
                try
                {
                    HandleClipboardKey(e.KeyChar);
                }
                catch (Exception ex)
                {
                    ErrorEventArgs args = new ErrorEventArgs(ex);
                    Grid.RaiseError(args);
                }
                return;
            }
            if (e.KeyChar == '\u001b')
            {
                // The first Escape closes an open drop-down; with no drop-down open, Escape goes
                // to Grid.HandleEscape for the current data column if any column exists.
                if (DropDownOpen)
                    CloseDropDown(false);
                else
                    if (DisplayColumns.Count > 0)
                        Grid.HandleEscape(DisplayColumns[CurrentColumn].m_dataCol);
                return;
            }
            if (e.KeyChar == '\t')
            {
                HandleTab(e);
                return;
            }
            if (e.KeyChar == '\r')
            {
                // Enter becomes a synthetic arrow key sent to ProcessKeyDown. Keys.Down is the
                // default for MoveDown and any value not listed; for example MoveRight becomes
                // Keys.Right, which moves up instead when RightToLeftMode is Yes.
                if (Grid.DirectionAfterEnterValue != DirectionAfterEnterEnum.MoveNone)
                {
                    Keys direction = Keys.Down;
                    switch (Grid.DirectionAfterEnterValue)
                    {
                        case DirectionAfterEnterEnum.MoveLeft:
                            direction = Keys.Left;
                            break;
                        case DirectionAfterEnterEnum.MoveRight:
                            direction = Keys.Right;
                            break;
                        case DirectionAfterEnterEnum.MoveUp:
                            direction = Keys.Up;
                            break;
                    }
                    KeyEventArgs keyEventArgs = new KeyEventArgs(direction);
                    ProcessKeyDown(keyEventArgs);
                }
                return;
            }
            // Any other control character is dropped here, so it never starts an edit.
            if (char.IsControl(e.KeyChar))
            {
                return;
            }
            if (CanEdit() && e.KeyChar == ' ')
            {
                // Space tries row selection, then the checkbox toggle, then the cell button press.
                // Because || short-circuits, only the first handler that reports success runs; if
                // none does, the space goes on to editing.
                if (HandleSpaceSelection() || TryToggleCheckBox(Point.Empty, true) || TryPressCellButton(Point.Empty, true))
                {
                    return;
                }
            }
            // On a locked, editable cell every character except space is dropped.
            if (CanEdit() && IsCellLocked() && e.KeyChar != ' ')
            {
                return;
            }
            try
            {
                // ButtonText columns never start editing from typed characters, and a failed
                // column lookup also just ignores the key.
                if (DisplayColumns[CurrentColumn].ButtonText)
                {
                    return;
                }
            }
            catch
            {
                return;
            }
            if (!AllowKeyEdit)
            {
                return;
            }
            // The first character starts the edit and becomes BeginEdit's initial key; later
            // characters are passed to the running editor through SendChar.
            if (!IsEditing)
            {
                BeginEdit(e.KeyChar, false, true);
            }
            else
            {
                CellEditor.SendChar(e.KeyChar);
            }
        }

        internal bool IsBusy()
        {
            // True while the grid is updating, a drop-down is open or a cell is being edited.
            return (Grid.IsUpdating || DropDownOpen || IsEditing);
        }

        // Make sure the cell focus is valid, also when the grid is empty
        internal virtual void ActivateCurrentCell()
        {
            // The column is normalised only when columns exist. A negative CurrentColumn becomes 0
            // and is then replaced by GetVisibleColumnIndex's result unless that is -1. The focus
            // is shown in either case, including for an empty grid.
            if (DisplayColumns.Count != 0)
            {
                // The grid on its first paint needs a valid current column.
                if (CurrentColumn < 0) CurrentColumn = 0;
                int visibleColumn = GetVisibleColumnIndex(CurrentColumn);
                if (visibleColumn != -1) CurrentColumn = visibleColumn;
            }
            // FloatingEditor marquee mode shows the floating editor in place of the normal cell
            // focus.
            if (Marquee == MarqueeEnum.FloatingEditor)
                ShowFloatingEditor(false);
            else
                ShowCellFocus();
        }

        internal virtual void ReleaseCurrentCell()
        {
            // The edit is left first and then the drop-down is closed. The cell is repainted
            // afterwards so it loses its focus look.
            if (IsEditing)
            {
                bool exited = ExitEdit();
            }
            if (DropDownOpen)
            {
                CloseDropDown(false);
            }
            if (ColumnCount != 0)
            {
                // DottedRowBorder marks the whole row, so the whole row is invalidated; other
                // marquee styles repaint only the cell.
                if (Marquee == MarqueeEnum.DottedRowBorder)
                    InvalidateRow(CurrentRow);
                else
                    RefreshCell(CurrentRow, CurrentColumn);
            }
        }

        internal virtual bool TryCommitEdit()
        {
            bool committed = true;
            if (IsEditing)
            {
                // A failed ExitEdit stops the rest, leaving the drop-down and focus as they were,
                // and false is returned to the caller.
                committed = ExitEdit();
            }
            if (committed)
            {
                if (DropDownOpen)
                {
                    CloseDropDown(false);
                }
                if (ColumnCount != 0)
                {
                    ShowCellFocus();
                }
            }
            return committed;
        }

        #region Frame helpers

        internal void SetCursor(Cursor cursor)
        {
            Grid.SetCursor(cursor);
        }

        internal void SetCursorFromObject(object cursor)
        {
            // Objects that are not a Cursor, null included, are ignored.
            if (cursor is Cursor)
                Grid.SetCursor((Cursor)cursor);
        }

        internal void ResetCursor()
        {
            Grid.ResetCursor();
        }

        internal Point PointToScreenCoords(Point pt)
        {
            return Grid.PointToScreen(pt);
        }

        internal Point PointToClientCoords(Point pt)
        {
            return Grid.PointToClient(pt);
        }

        internal Rectangle RectangleToScreenCoords(Rectangle rect)
        {
            return Grid.RectangleToScreen(rect);
        }

        internal Rectangle RectangleToClientCoords(Rectangle rect)
        {
            return Grid.RectangleToClient(rect);
        }

        internal void InvalidateGrid()
        {
            // The invalidate and update helpers do nothing when Grid is null; the coordinate,
            // cursor and registration helpers above call Grid directly and need it set.
            if (Grid != null)
                Grid.Invalidate();
        }

        internal void InvalidateClientRect()
        {
            if (Grid != null)
                Grid.Invalidate(ClientArea);
        }

        internal void InvalidateRect(Rectangle rect)
        {
            if (Grid != null)
                Grid.Invalidate(rect);
        }

        internal void InvalidateRegion(Region region)
        {
            if (Grid != null)
                Grid.Invalidate(region);
        }

        internal void Update()
        {
            if (Grid != null)
                Grid.Update();
        }

        internal void RegisterWithFrame()
        {
            Grid.RegisterView(this);
        }

        internal void BeginFrameUpdate()
        {
            Grid.BeginFrameUpdate();
        }

        internal bool IsGridActive
        {
            get { return Grid.IsActive; }
        }

        internal C1DataColumn GetDataColumn(int index)
        {
            return Grid.GetDataColumn(index);
        }

        //
        internal bool IsPointInHeader(Point pt)
        {
            // Only a view with a non-empty SplitMarker has a header band: the top RowHeight pixels
            // of ClientArea. Example: ClientArea (0,0,200,300) and RowHeight 20 put (10,15) inside
            // and (10,25) outside.
            if (SplitMarker.Length > 0)
            {
                Rectangle header = ClientArea;
                header.Height = RowHeight;
                if (header.Contains(pt))
                    return true;
            }
            return false;
        }

        #endregion

        internal virtual PointAtEnum HitTest(int x, int y)
        {
            Point pt = new Point(x, y);
            // The checks run in a fixed order: split boxes, the row-select strip, headers,
            // footers, then the data area. Where regions overlap, the earlier check wins.
            if (AllowVerticalSplit && VerticalBar.Visible && this.VerticalSplitBox.Contains(pt))
            {
                return PointAtEnum.AtSplitSizeBox;
            }
            if (AllowHorizontalSplit && HorizontalBar.Visible && HorizontalSplitBox.Contains(pt))
            {
                return PointAtEnum.AtSplitSizeBox;
            }
            if (EffectiveHeaderDividerHeight != 0)
            {
                // The row-select strip spans the full ClientRect height with width
                // EffectiveHeaderDividerHeight; that width is 0 when the divider is hidden, so the
                // check is skipped.
                Rectangle rowSelect = ClientRect;
                rowSelect.Width = (EffectiveHeaderDividerHeight);
                if (rowSelect.Contains(pt))
                {
                    // Sizing and selecting share the same area and are told apart only by the
                    // cursor currently shown, so the answer depends on the cursor state at the
                    // time of the call.
                    if (CurrentCursor == Cursors.SizeNS)
                        return PointAtEnum.AtRowSize;
                    else
                        return PointAtEnum.AtRowSelect;
                }
            }
            if (GetHeaderColumnAt(pt) != -1)
            {
                if (CurrentCursor == Cursors.SizeWE)
                    return PointAtEnum.AtColumnSize;
                else
                    return PointAtEnum.AtColumnHeader;
            }
            if (GetFooterColumnAt(pt) != -1)
            {
                return PointAtEnum.AtColumnFooter;
            }

            // Shows the correct cursor on the right edge of the grid when AllowColMove is set
            TryGetColumnAtX(pt, out var _); // current column
            TryGetHeadingAtPoint(pt, out var _); // current row

            return PointAtEnum.AtDataArea;
        }


        internal void OnStyleChanged(object sender, StyleAttributesEventArgs e)
        {
            // Only a change whose attribute flags equal Font exactly triggers remeasuring; both
            // heights then take the measured RowStyle height before the layout is recalculated.
            if (e.Attributes == C1.Win.TrueDBGrid.Styles.AttributeFlags.Font)
            {
                CaptionHeight = Grid.MeasureStyleHeight(RowStyle); // Get max column height
                RowHeight = Grid.MeasureStyleHeight(RowStyle); // Get max row height
                RecalculateLayout(false);
            }
            // The grid is repainted for every style change, whether or not heights were
            // remeasured.
            InvalidateGrid();
        }

        internal void ApplyRowHeights()
        {
            // One measured height is pushed to the caption, the rows and every display column, so
            // all of them share the same height afterwards.
            int height = Grid.MeasureStyleHeight(RowStyle); // Get max row height
            CaptionHeight = height;
            RowHeight = height;
            foreach (C1DisplayColumn column in DisplayColumns)
            {
                column.Height = (height);
            }
            RecalculateLayout(false); // Calc View.CellRectangle
        }

        internal void ApplyFooterHeight()
        {
            // The footer height comes from FooterStyle alone, and the layout is then recomputed.
            int height = Grid.MeasureStyleHeight(FooterStyle);
            FooterHeight = height;
            RecalculateLayout(false);
        }

        internal void OnStyleChangedRefresh(object sender, StyleAttributesEventArgs e)
        {
            RecalculateLayout(false); // Calc View.CellRectangle
            InvalidateGrid();
        }

        private void OnStyleChangedInvalidate(object sender, StyleAttributesEventArgs e)
        {
            // Only the client area is repainted; the layout is not recalculated.
            InvalidateRect(ClientArea);
        }

        private void OnHeaderDividerStyleChanged(object sender, StyleAttributesEventArgs e)
        {
            // A hidden header divider is not refreshed.
            if (HeaderDividerVisible)
            {
                RefreshHeaderDivider();
            }
        }

        //
        protected internal virtual void OnDisplayColumnChanged(C1DisplayColumn.ColumnChangedEnum what, C1DisplayColumn dc)
        {
            // An index of -1 means the column is no longer in this view, so the change is ignored.
            int index = DisplayColumns.IndexOf(dc);
            // already removed?
            if (index < 0)
            {
                return;
            }
            switch (what)
            {
                case C1DisplayColumn.ColumnChangedEnum.CaptionStyle:
                    InvalidateHeader(index);
                    break;
                case C1DisplayColumn.ColumnChangedEnum.ColumnStyle:
                case C1DisplayColumn.ColumnChangedEnum.All:
                    InvalidateColumn(index);
                    break;
                case C1DisplayColumn.ColumnChangedEnum.FooterStyle:
                    InvalidateFooter(index); // Calc View.CellRectangle
                    break;
                case C1DisplayColumn.ColumnChangedEnum.ColumnDivider:
                    // if we change the column divider, then we need to invalidate entire client
                    if ((index >= GetFirstVisibleColumn(false)) && (index <= FindLastVisibleColumn(false)))
                    {
                        ComputeRowOffsets();
                        InvalidateRect(ClientRect);
                    }
                    break;
                case C1DisplayColumn.ColumnChangedEnum.CaptionDivider:
                    InvalidateHeader(index);
                    // A caption divider change repaints this header and the header of the next
                    // visible column.
                    index = NextVisibleColumn(index + 1);
                    InvalidateHeader(index);
                    break;
                case C1DisplayColumn.ColumnChangedEnum.FooterDivider:
                    InvalidateFooter(index);
                    // A footer divider change is handled the same way for footers.
                    index = NextVisibleColumn(index + 1);
                    InvalidateFooter(index);
                    break;
                case C1DisplayColumn.ColumnChangedEnum.Frozen:
                    UpdateFrozenColumns();
                    break;
                default:
                    InvalidateColumn(index);
                    break;
            }
        }

        /// <summary>
        /// Helper function to relate a cell coordinate to a column coordinate.
        /// Move from left to right along columns, starting with the first column to consider.
        /// </summary>
        /// <param name="scrollOffset">Horizontal scroll offset the column positions are relative to.</param>
        /// <param name="includeFrozen">If true, the search starts at the first column; otherwise it starts after the fixed columns.</param>
        /// <returns>id of the first column, in left to right order, to match.</returns>
        internal virtual int FindFirstVisibleColumn(int scrollOffset, bool includeFrozen = false)
        {
            // The search starts at the first visible column, or past the frozen block when
            // includeFrozen is false. The first candidate is also the fallback result when no
            // column matches.
            int first = 0;
            if (includeFrozen)
                first = NextVisibleColumn(0);
            else
                first = NextVisibleColumn(LastFrozenColumn + 1);

            int result = first;
            for (int col = first; col < ColumnCount; col++)
            {
                C1DisplayColumn column = DisplayColumns[col];
                if (column != null && column.Visible)
                {
                    int width = GetDisplayColumnWidth(col);
                    // On-screen left = PositionX - scrollOffset + ScrollableBounds.Left. Example:
                    // Left 10, scrollOffset 50, columns at PositionX 0 and 40, each 40 wide:
                    // column 0 spans -40..0 and misses, column 1 spans -10..30 and contains 10, so
                    // it is chosen.
                    int left = column.PositionX - scrollOffset + ScrollableBounds.Left;
                    int right = left + width;
                    // The first candidate also matches when it starts right of the left edge,
                    // meaning no column is cut off on the left.
                    if ((col == first && left > ScrollableBounds.Left) ||
                        (ScrollableBounds.Left >= left && ScrollableBounds.Left < right))
                    {
                        result = col;
                        break;
                    }
                }
            }
            return result;
        }
        
        internal int GetFirstVisibleColumn(bool includeFrozen = false)
        {
            // A cached value is returned whatever includeFrozen is; the argument matters only when
            // CachedLeftColumn is -1 and the value has to be computed.
            if (CachedLeftColumn != -1)
                return CachedLeftColumn;
            CachedLeftColumn = FindFirstVisibleColumn(ScrollLeft, includeFrozen);
            return CachedLeftColumn;
        }

        internal virtual int FindLastVisibleColumn(bool includeFrozen = false)
        {
            // Only values of 0 or more count as cached. The "none" marker -2 is recomputed on
            // every call.
            if (CachedRightColumn >= 0)
                return CachedRightColumn;
            if (ColumnCount == 0)
                CachedRightColumn = -2;
            else
                CachedRightColumn = (ColumnCount - 1);
            bool found = false;
            // The loop does not stop early, so the result is the highest-index visible column
            // whose left edge lies left of ScrollableBounds.Right. A partly shown column counts.
            // Example: left edges 10, 110 and 210 with Right 200 give the column at 110.
            for (int col = FindFirstVisibleColumn(ScrollLeft, includeFrozen); col < ColumnCount; col++)
            {
                C1DisplayColumn column = DisplayColumns[col];
                if (column != null && column.Visible)
                {
                    int left = column.PositionX - ScrollLeft + ScrollableBounds.Left;
                    //68350
                    if (includeFrozen && column.Frozen)
                    {
                        // With includeFrozen set, frozen columns are shifted left by FrozenOffset
                        // before the comparison.
                        left -= FrozenOffset;
                    }
                    if (left < ScrollableBounds.Right)
                    {
                        CachedRightColumn = col;
                        found = true;
                    }
                }
            }
            // When no visible column starts inside the bounds, -2 is stored instead of the default
            // last index.
            if (!found)
                CachedRightColumn = -2;
            return CachedRightColumn;
        }
        
        //
        internal C1DisplayColumn GetLastColumn()
        {
            // Returns the last visible column by index, ignoring scrolling; null when no column is
            // visible.
            int index = PreviousVisibleColumn(ColumnCount - 1);
            if (index >= 0)
                return DisplayColumns[index];
            return null;
        }

        /// <summary>
        /// Given a view client location, what row does it lie in.
        /// It is assumed that the rows are not of uniform height.
        /// Take the whole view range and subdivide it until we have a range of effective zero height.
        /// </summary>
        /// <param name="first">start of subrange to consider.  Inclusive.</param>
        /// <param name="last">end of subrange to consider.  Inclusive.</param>
        /// <param name="offset">Supplies row height.  If 0 (false) then supplies height first element and thereafter height of last partial row (as it would have been displayed on screen).  If 1 (true) then uses row heights exactly as specified.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "C1.Win.TrueDBGrid.BaseGrid.View.MapRowIndex(System.Int32)")]
        internal virtual int BinarySearchRow(int first, int last, int offset)
        {
            // An empty range means no row contains ScrollableBounds.Top, so row 0, mapped through
            // MapRowIndex, is returned.
            if (first > last)
            {
                return MapRowIndex(0);
            }
            int mid = (last + first) / 2;
            int top = GetRowPosition(mid, offset);
            // A row matches when ScrollableBounds.Top lies in [top, top + height). Example:
            // 20-pixel rows at 0, 20, 40, 60 with Top 45: mid 1 (20..40) misses low, so the search
            // moves to rows 2..3, and mid 2 (40..60) matches.
            if (ScrollableBounds.Top >= top &&
                ScrollableBounds.Top < top + GetRowPixelHeight(mid))
            {
                return MapRowIndex(mid);
            }
            else if (top > ScrollableBounds.Top)
            {
                return BinarySearchRow(first, mid - 1, offset);
            }
            else
            {
                return BinarySearchRow(mid + 1, last, offset);
            }
        }
        
        //
        internal virtual int GetTopRowIndex()
        {
            if (CachedTopRow != -1)
                return CachedTopRow;
            // An empty grid returns -1 without caching it, so the next call computes again.
            if ((int)RowCount == 0)
                return -1;
            CachedTopRow = BinarySearchRow(0, (int)RowCount - 1, TopOffset);
            return CachedTopRow;
        }
        
        //
        internal virtual int GetBottomRowIndex()
        {
            int count = (int)RowCount;
            // The cached bottom row is used only while it is still below the current row count, so
            // shrinking the row count forces a recompute.
            if (CachedBottomRow != -1 &&
                (int)CachedBottomRow < count)
            {
                return CachedBottomRow;
            }
            else
            {
                // The last row is the default when no row spans the bottom edge, for example when
                // the rows end above it.
                CachedBottomRow = count - 1;
            }

            // The row >= 0 check stops the loop immediately when GetTopRowIndex returns -1 for an
            // empty grid.
            for (int row = GetTopRowIndex(); row < count && row >= 0; row++)
            {
                int top = GetRowTop(row);
                // The bottom row is the first row from the top whose span contains
                // ScrollableBounds.Bottom, with both ends inclusive. Example: Bottom 300 and a row
                // at 290 that is 20 high gives that row.
                if (top <= ScrollableBounds.Bottom &&
                    top + GetRowPixelHeight(row) >= ScrollableBounds.Bottom)
                {
                    CachedBottomRow = (row);
                    break;
                }
            }
            return CachedBottomRow;
        }

        internal int GetLastEditRow()
        {
            return LastEditRow;
        }

        #endregion
        #region External
        /// <summary>
        /// Surface.Returns the bounds of the TrueDBGrid's display surface.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        protected internal virtual Rectangle ClientRect
        {
            get
            {
                return ClientArea;
            }
            set
            {
                // OnClientAreaChanging gets the old and new rectangles only while a layout is
                // pending and bounds changes are not suppressed; the new area is stored in every
                // case.
                if (!SuppressBoundsChange && LayoutPending)
                {
                    OnClientAreaChanging(ClientArea, value);
                }
                ClientArea = value;
            }
        }

        internal virtual int[] ColumnIndexMap
        {
            get
            {
                return ColumnIndexes;
            }
            set
            {
                ColumnIndexes = value;
            }
        }


        /// <summary>
        /// Surface.Defines which sides of the 3D border shows
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        protected internal virtual Border3DSide BorderSide
        {
            get
            {
                return borderSide;
            }
            set
            {
                borderSide = value;
            }
        }

        /// <summary>
        /// Surface. Determines how the borders of a split is rendered.
        /// </summary>
        [DefaultValue(Border3DStyle.Flat)]
        [C1.Win.TrueDBGrid.Localization.C1Description("View.BorderStyle", "Determines how the borders of a split is rendered.")]
        public Border3DStyle BorderStyle
        {
            get
            {
                return borderStyle;
            }
            set
            {
                // Assigning the same style again does not repaint.
                if (borderStyle != value)
                {
                    borderStyle = value;
                    InvalidateGrid();
                }
            }
        }

        /// <exclude/>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal int TopRowIndex
        {
            get
            {
                return GetTopRowIndex();
            }
            set
            {
                SetTopRow(value);
            }
        }

        internal int VisibleColumnCount // "Visible Columns" of the grid
        {
            get
            {
                // Counts every non-null visible column, scrolled out of view or not.
                int count = 0;
                for (int col = 0; col < ColumnCount; col++)
                {
                    C1DisplayColumn column = DisplayColumns[col];
                    if (column != null && column.Visible)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        internal int VisibleColumnSpan
        {
            get
            {
                if (DisplayColumns.Count == 0)
                    return 0;
                // The span is an index range on screen, so hidden columns between the ends are
                // counted too. Example: first 2 and last 5 give 4.
                return FindLastVisibleColumn() - GetFirstVisibleColumn() + 1;
            }
        }

        internal int Level
        {
            get { return LevelValue; }
            set { LevelValue = value; }
        }

        /// <summary>
        /// the count of columns in a View
        /// </summary>
        internal virtual int ColumnCount
        {
            get
            {
                if (DisplayColumns == null)
                    return 0;
                return DisplayColumns.Count;
            }
        }

        /// <summary>
        /// the count of rows in a View
        /// </summary>
        internal virtual int RowCount
        {
            get
            {
                if (Grid == null)
                    return 0;
                // The add-new row adds one to the data rows. Example: 10 data rows with
                // ShowAddNewRow give 11, and index 10 is the add-new row.
                return (Grid.GetRowCount() + (HasAddNewRow != false ? 1 : 0));
            }
        }

        /// <exclude/>
        internal int EffectiveHeaderDividerHeight
        {
            get
            {
                if (HeaderDividerVisible)
                    return HeaderDividerHeight;
                return 0;
            }
        }

        internal virtual int ContentWidth
        {
            get { return Grid.HorizontalScrollOffset + GridLineStyle.VerticalLineWidth; }
        }

        internal virtual int ClientWidth
        {
            get { return ScrollableBounds.Width; }
        }

        /// <exclude/>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal int ScrollOffset
        {
            get
            {
                return Grid.HorizontalScrollOffset;
            }
            set
            {
                // The scroll bars are laid out again before the repaint, so they reflect the new
                // offset.
                Grid.HorizontalScrollOffset = value;
                Grid.ScrollBarManager.PerformLayout();
                InvalidateGrid();
            }
        }

        /// <exclude/>
        internal Cursor CurrentCursor
        {
            get
            {
                return Grid.Cursor;
            }
        }

        /// <exclude/>
        internal int SplitDividerWidth { get { return (Grid != null) ? Grid.SplitDividerSize.Width : 1; } }

        /// <exclude/>
        internal Rectangle VisibleBounds
        {
            get { return ScrollableBounds; }
        }

        internal bool HasVerticalSplit
        {
            // True only when vertical splitting is allowed and the vertical scroll bar is visible.
            get { return ((AllowVerticalSplit) && (VerticalBar.Visible)); }
        }

        /// <exclude/>
        internal virtual Rectangle VerticalSplitBox
        {
            get
            {
                // The box sits at the top right of SplitBounds, as wide as the vertical scroll bar
                // and SplitDividerWidth high. Example: SplitBounds.Right 400 and a bar 17 wide put
                // its left edge at 383.
                Rectangle box = ClientArea;
                box.Location = new Point(SplitBounds.Right - VerticalBar.Width, SplitBounds.Top);
                box.Height = SplitDividerWidth;
                box.Width = VerticalBar.Width;
                return (box);
            }
        }

        internal bool HasHorizontalSplit
        {
            get { return ((AllowHorizontalSplit) && (HorizontalBar.Visible)); }
        }

        /// <exclude/>
        internal Rectangle HorizontalSplitBox
        {
            get
            {
                // The box sits at the bottom left of ClientArea, as high as the horizontal scroll
                // bar and SplitDividerWidth wide.
                Rectangle box = ClientArea;
                box.Location = new Point(ClientArea.Left, ClientArea.Bottom - HorizontalBar.Height);
                box.Height = HorizontalBar.Height;
                box.Width = SplitDividerWidth;
                return (box);
            }
        }

        /// <summary>
        /// The grid will allow the user to set horizontal splits if AllowHorizontalSplit is set to true.
        /// </summary>
        internal bool AllowHorizontalSplit
        {
            get
            {
                return allowHorizontalSplit;
            }
            set
            {
                // LockSplitSize runs only when the value actually changes.
                if (allowHorizontalSplit != value)
                {
                    allowHorizontalSplit = value;
                    LockSplitSize();
                }
            }
        }

        /// <summary>
        /// The grid will allow the user to set vertical splits if AllowVerticalSplit is set to true.
        /// </summary>
        internal bool AllowVerticalSplit
        {
            get
            {
                return allowVerticalSplit;
            }
            set
            {
                if (allowVerticalSplit != value)
                {
                    allowVerticalSplit = value;
                    LockSplitSize();
                }
            }
        }

        /// <exclude/>
        internal Util.GridLines GridLineStyle => Grid.GetGridLines();

        /// <exclude/>
        private bool IsScrollTracking
        {
            get
            {
                return Grid.ScrollTrack;
            }
        }

        internal virtual bool HasAddNewRow
        {
            get
            {
                return Grid.ShowAddNewRow;
            }
        }
        #endregion

        /// <exclude/>
        internal bool IsFramePresent
        {
            get
            {
                return ((Grid != null) && Grid.IsFrameVisible());
            }
        }

        //
        protected internal virtual bool OnAddNewRow()
        {
            return IsAddNewRow(CurrentRow);
        }
        
        /// <exclude/>
        internal bool IsAddNewRow(int row)
        {
            // Only the last index can be the add-new row, and only while ShowAddNewRow is on.
            if (HasAddNewRow && row == RowCount - 1)
                return true;

            return false;
        }

        internal virtual void AddOrRemoveRow(bool add)
        {
            bool wasLast = false;
            if (add)
            {
                // Only the change from no rows to one row, with columns present, raises
                // OnFirstRowAdding before the append and calls NotifyRowColChange(-1, -1) after
                // it.
                bool wasEmpty = Rows.Count == 0;
                if (wasEmpty && DisplayColumns.Count > 0)
                {
                    Grid.OnFirstRowAdding(new CancelEventArgs());
                }
                ViewRow row = new ViewRow();
                Rows.AppendRow(row);
                if (wasEmpty && DisplayColumns.Count > 0)
                {
                    NotifyRowColChange(-1, -1);
                }
            }
            else
            {
                int count = Rows.Count;
                // Removal always takes the last row. If the current row is that row, the current
                // row first moves up one so it does not point at the removed row.
                wasLast = (CurrentRow == (count - 1));
                if (wasLast)
                {
                    MoveToRow(CurrentRow - 1, false);
                }
                Rows.RemoveAt(count - 1);
            }
            RecalculateLayout(false);
            // After the layout is recalculated, the view scrolls to the bottom when the removed
            // row was current or when the last row is the bottom visible row, keeping the end of
            // the grid in view.
            if (wasLast || Rows.Count > 0 && Rows.Count - 1 == GetBottomRowIndex())
                ScrollToBottom();
        }

        internal virtual void CommitEditorValue(bool apply = true)
        {
            if (IsEditing)
            {
                // EditCell.X is used as the column index here, the reverse of ButtonCell, where X
                // holds the row.
                C1DataColumn dataColumn = DisplayColumns[EditCell.X].m_dataCol;
                string text = CellEditor.Text;
                string value = CellEditor.C1EditorGetValue().ToString();
                // Without an EditMask, an empty editor value falls back to the text. Example: text
                // "12" and value "" store "12" for both.
                if (string.IsNullOrEmpty(dataColumn.EditMask) && value.Length < 1)
                {
                    value = text;
                }
                Grid.PendingEditSpec = new ColumnEditSpec(dataColumn, text, value);
                // With apply false the spec is only stored in PendingEditSpec and is not applied
                // yet.
                if (apply)
                    Grid.ApplyEditSpec(dataColumn);
            }
        }

        private string BuildFilterText(object items, string separator, string replacement)
        {
            // Element 0 is the "All" entry, so the array must hold at least one item; when "All"
            // is selected, the filter is empty.
            DropDownItem[] list = (DropDownItem[])items;
            // Clicked value is "All" - treat as empty
            if (list[0].Selected)
                return "";
            string result = "";
            bool allSelected = true;
            bool pendingSeparator = false;
            for (int i = 1; i < list.Length; i++)
            {
                if (list[i].Selected)
                {
                    // Selected keys are joined by separator. A selected item with an empty key
                    // adds no text but forces a separator before the next key, leaving an empty
                    // slot. Example: keys "a", "" and "b" give "a,,b" with separator ",".
                    if (result != "" | pendingSeparator)
                    {
                        result += separator;
                        pendingSeparator = false;
                    }
                    if (list[i].Key != "")
                        result += list[i].Key.Replace(separator, replacement);
                    else
                        pendingSeparator = true;
                }
                else
                    allSelected = false;
            }
            // When every item after "All" is selected and the editor is empty, the filter is empty
            // as well.
            if (allSelected && CellEditor.Text == "")
                return "";

            return result;
        }

        private void OnComboClosed()
        {
            // A non-editable cell only returns focus to the grid.
            if (!CanEdit())
            {
                Grid.Focus();
                return;
            }
            if (IsEditing)
            {
                CellEditor.ApplyPendingText();
            }
            C1TrueDBDropdown dropDown = getDropDown();
            // Nothing is applied when there is no drop-down, or when a single-select drop-down has
            // no current selection.
            if (dropDown == null || (dropDown.GetCurrentSelIndex() == -1 && !dropDown.IsMultiSelect))
            {
                return;
            }
            // In floating editor mode on the add-new row, a record is added first, and a failed
            // add stops the update.
            if (Marquee == MarqueeEnum.FloatingEditor && OnAddNewRow())
                if (!Grid.AddNewRec()) return;
            // go back into edit mode if not
            if (!InitializeEdit('\0'))
            {
                return;
            }
            string text = CellEditor.Text;
            string selected = dropDown.GetSelectedText();
            bool bound = IsComboBound(); // the combo is bound
            // IsComboUpdating stays set while the editor value is replaced and is cleared again
            // after the block.
            DisplayColumns[CurrentColumn].DataColumn.IsComboUpdating = true;
            // && binds tighter than ||. The editor is updated for any multi-select drop-down, for
            // a single-select whose editor text differs from the selection, or when a
            // DisplayMember is set and the display text differs from the last DropDownValue.
            if (dropDown.IsMultiSelect || (!dropDown.IsMultiSelect && text != selected || DropDownValue != dropDown.GetDisplayText() && !string.IsNullOrEmpty(dropDown.DisplayMember)))
            {
                IsUpdatingEditor = true;
                if (bound && dropDown.IsMultiSelect)
                {
                    // A bound multi-select stores the built filter text in ComboFilterValue, then
                    // shows it in the editor with the replacement turned back into the separator.
                    string separator = DisplayColumns[CurrentColumn].DataColumn.FilterSeparator.ToString();
                    string replacement = DisplayColumns[CurrentColumn].DataColumn.FilterSeparatorReplacement;
                    DisplayColumns[CurrentColumn].DataColumn.ComboFilterValue = BuildFilterText(dropDown.DataSource, separator, replacement);
                    CellEditor.C1EditorSetValue(DisplayColumns[CurrentColumn].DataColumn.ComboFilterValue.Replace(replacement, separator));
                }
                else
                {
                    string newValue = dropDown.GetSelectedText();
                    if (!DisplayColumns[CurrentColumn].DataColumn.ComboNullAsEmpty)
                        CellEditor.C1EditorSetValue(newValue);
                    else
                    {
                        // With ComboNullAsEmpty on an unbound combo, choosing the null text puts
                        // an empty string into the editor.
                        if (!bound && newValue == GetNullText())
                            newValue = string.Empty;

                        CellEditor.C1EditorSetValue(newValue);
                    }
                }

                IsUpdatingEditor = false;
                // E.g. the dropdown and the initial value of the editor are the same
                if (text == selected)
                    CommitEditorValue();
                EditorModified = true;
                CellEditor.SelectAll();
            }
            DisplayColumns[CurrentColumn].DataColumn.IsComboUpdating = false;
            // Once the drop-down is hidden, the open state is cleared and DropDownPending is set.
            // The mouse position is kept in client coordinates and the editor is restored. The
            // display text is kept for the comparison on the next close, and ComboSelect is raised
            // before ComboSelected.
            if (!dropDown.Visible)
            {
                DropDownOpen = false;
                DropDownPending = true;
                LastMouseClient = Grid.PointToClient(Control.MousePosition);
                RestoreEditor(false);
                DropDownValue = dropDown.GetDisplayText();
                ColEventArgs colArgs = new ColEventArgs(CurrentColumn, DisplayColumns[CurrentColumn]);
                Grid.RaiseComboSelect(colArgs);
                ComboEventArgs comboArgs = new ComboEventArgs(CurrentColumn, (int)(dropDown.GetCurrentSelIndex()), DisplayColumns[CurrentColumn]);
                Grid.RaiseComboSelected(comboArgs);
            }
        }

        void IEditHost.ComboClosed()
        {
            OnComboClosed();
        }

        void IEditHost.ShowTooltip() { }
        bool IEditHost.IsEditorModified() { return EditorModified; }

        internal virtual void HandleEditorKey(KeyEventArgs e)
        {
            int processBase = 1; // have the base key processing run
            Keys key = e.KeyCode;
            if (key == Keys.Escape)
            {
                /*
                This is a two step routine.
                The first will cancel all changes to the current cell.
                The second will exit FloatingEditor mode.
                */
                bool modified = EditorModified;
                // EditorModified is read before CancelEdit, so the cancel event reflects whether
                // there were changes before they were discarded.
                CancelEdit();
                if (Marquee == MarqueeEnum.FloatingEditor && modified)
                    Grid.RaiseColEditCancelled(new ColEventArgs(CurrentColumn, DisplayColumns[CurrentColumn]));
                // The floating editor is hidden for every Escape. The key still reaches
                // ProcessKeyDown afterwards, which has no case for Escape.
                ShowFloatingEditor(false);
            }
            else if (key == Keys.Enter && DropDownOpen)
            {
                /*
                Enter closes and cancels the open combo; otherwise a new row would be
                created and the combo value copied into it.
                */
                CloseDropDown(false);
            }
            if (processBase != 0)
            {
                // The editor's key then goes through the same dispatch as a grid key.
                ProcessKeyDown(e);
            }
        }

        internal bool TryBeginEdit(char key)
        {
            // In floating editor mode the BeforeColEdit event may already have fired
            if (Marquee == MarqueeEnum.FloatingEditor && BeforeEditAccepted)
                return true;

            C1DisplayColumn column = DisplayColumns[CurrentColumn];
            // The typed character goes to handlers in BeforeColEditEventArgs; '\0' means editing
            // began without one.
            BeforeColEditEventArgs args = new BeforeColEditEventArgs(CurrentColumn, (char)key, column);

            Grid.RaiseBeforeColEdit(args);
            if (args.Cancel)
                return false;

            // The flag is set in every marquee mode but is checked only in floating editor mode.
            BeforeEditAccepted = true; // The BeforeColEdit event has fired
            return true;
        }

        private bool InitializeEdit(char key)
        {
            bool result = true;
            // Editing is started only in floating editor mode with no modifications and a key
            // other than Escape; in every other case this returns true without raising any event.
            if (key != '\u001b' && (Marquee == MarqueeEnum.FloatingEditor && !EditorModified))
            {
                // Control keys other than Backspace, Ctrl-V and Ctrl-X do not start editing
                if (key != '\0' && key != '\b' && key != '\u0016' && key != '\u0018' && char.IsControl(key))
                {
                    return result;
                }
                result = TryBeginEdit(key);
                // The drop-down opens only for a typed key on a column with a combo and
                // AutoDropDown, and only if it is not already visible.
                if (result && key != '\0' && (HasCombo() && DisplayColumns[CurrentColumn].AutoDropDown) && !Grid.DropDownControl.Visible)
                    OpenDropDown(true);
            }
            return result;
        }

        private string AppendTypeAhead(char key)
        {
            string text = key.ToString(CultureInfo.InvariantCulture);
            // With a timeout of 0 the search text is just this character and the buffer is left
            // alone.
            if (Grid.TypeAheadTimeout == 0)
                return text;
            DateTime now = System.DateTime.Now;
            TimeSpan elapsed = (now - LastTypeAheadTime);
            long milliseconds = (long)elapsed.TotalMilliseconds;
            // The buffer restarts when it is blank or the gap since the previous key exceeds the
            // timeout. Example: timeout 1000 ms, "a" then "b" 400 ms later gives "ab"; "c" 1500 ms
            // after that gives "c".
            if (TypeAheadBuffer.Trim() == "" || milliseconds > Grid.TypeAheadTimeout)
                TypeAheadBuffer = text;
            else
                TypeAheadBuffer += text;
            LastTypeAheadTime = now;
            return TypeAheadBuffer;
        }

        private bool SearchDropDown(string text)
        {
            // Without a timeout, exact matching is used on the single character; otherwise
            // matching is incremental.
            if (Grid.TypeAheadTimeout == 0)
                return getDropDown().FindExact(text, true);
            else
                return getDropDown().FindIncremental(text, true, false);
        }

        private void SetTypeAheadBuffer(string text)
        {
            TypeAheadBuffer = text;
        }

        private void IncrementalSearch(char key)
        {
            string text = string.Empty;
            // '\0' searches with the whole editor text and leaves the type-ahead buffer untouched.
            if (key == '\0')
            {
                text = CellEditor.Text;
                getDropDown().FindIncremental(text, true, false);
                DropDownValue = getDropDown().GetDisplayText();
                return;
            }
            text = AppendTypeAhead(key);
            // A failed search retries with only the new character, and the buffer is reset to it
            // on success. Example: buffer "ab" plus "x" fails, "x" alone matches, so the buffer
            // becomes "x"; if "x" also fails, the buffer stays "abx".
            if (!SearchDropDown(text))
            {
                //Try Again with this Char only
                string single = Convert.ToString(key);
                if (SearchDropDown(single))
                {
                    SetTypeAheadBuffer(single);
                }
            }
            // DropDownValue takes the drop-down's display text after the search, whether or not a
            // match was found.
            DropDownValue = getDropDown().GetDisplayText();
        }
    }

}
