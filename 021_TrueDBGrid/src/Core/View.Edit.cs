// The view's data access and cell editing: the masked and date cell editors, the value-item combo,
// the filter bar editor and filter drop-down, plus the hooks hierarchical and grouped views override.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace C1.Win.TrueDBGrid.BaseGrid
{
    public partial class View
    {
        /// <summary>
        /// Host of the last opened editor; it is replaced on each BeginEdit and kept after the edit
        /// closes.
        /// </summary>
        private CellEditorHost editor;
        /// <summary>
        /// Created on first use by MaskEditor, added to the grid's controls, then reused and only
        /// hidden between edits.
        /// </summary>
        private GridMaskEditor maskEditor;
        /// <summary>
        /// Created on first use by DateEditor, hidden, added to the grid's controls and reused like
        /// the mask editor.
        /// </summary>
        private C1InputDate dateEditor;

        #region Data

        /// <summary>A cell's value as text (number format applied, value items not translated).</summary>
        public virtual object GetData(int row, C1DisplayColumn col, int visibleRow = -1)
        {
            // An out-of-range row, the add-new row, a missing data column, or a row with no data
            // row behind it (GetDataRow below 0) all give an empty string.
            if (row < 0 || row >= RowCount || IsAddNewRow(row) || col?.DataColumn == null)
                return string.Empty;
            int data = GetDataRow(row);
            if (data < 0)
                return string.Empty;
            return Format(col.DataColumn, Grid.GetData(data, col.DataColumn, visibleRow));
        }

        /// <summary>A hierarchical row's value as text.</summary>
        internal object GetData(int row, int[] keys, C1DisplayColumn col)
        {
            // The row is addressed by its key path, with no visible row (-1).
            return col?.DataColumn == null ? string.Empty : Format(col.DataColumn, Grid.GetData(keys, col.DataColumn, -1));
        }

        private static string Format(C1DataColumn col, object value)
        {
            // Null and DBNull both show as empty text.
            if (value == null || value == DBNull.Value)
                return string.Empty;
            // NumberFormat applies only to IFormattable values. Example: 1234.5 with "N2" in an
            // en-US culture gives "1,234.50"; other values use Convert.ToString in the current
            // culture.
            if (col.NumberFormat.Length > 0 && value is IFormattable f)
                return f.ToString(col.NumberFormat, CultureInfo.CurrentCulture);
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>A cell's raw value.</summary>
        internal virtual object GetCellValue(int row, C1DisplayColumn col)
        {
            // Unlike GetData this returns null, not empty text, for rows without a value, and
            // applies no formatting; col must not be null.
            if (row < 0 || row >= RowCount || IsAddNewRow(row))
                return null;
            int data = GetDataRow(row);
            return data < 0 ? null : Grid.GetData(data, col.DataColumn, -1);
        }

        internal virtual bool SetCellValue(int row, C1DisplayColumn col, object value)
        {
            // For the add-new row, a new record is created first and Grid.Row is taken as its data
            // row, replacing what GetDataRow gave.
            int data = GetDataRow(row);
            if (IsAddNewRow(row))
            {
                if (!Grid.AddNewRec())
                    return false;
                data = Grid.Row;
            }
            // False when the new record was refused or there is no data row; otherwise the result
            // of Grid.SetData.
            return data >= 0 && Grid.SetData(data, col.DataColumn, value);
        }

        /// <summary>Writes a value into a hierarchical row.</summary>
        internal bool SetCellValueByKeys(int[] keys, C1DisplayColumn col, object value) => Grid.SetData(keys, col.DataColumn, value);

        /// <summary>A cell's text as shown: value items translated, FormatText applied.</summary>
        internal object GetCellText(int row, C1DisplayColumn col)
        {
            // Rows with no data row fall back to GetData, so they show the formatted value without
            // value-item translation.
            if (row < 0 || row >= RowCount || IsAddNewRow(row))
                return string.Empty;
            int data = GetDataRow(row);
            return data < 0 ? GetData(row, col, -1) : Grid.GetDisplayData(data, col.DataColumn, -1);
        }

        internal string GetNullText() => string.Empty;

        protected internal virtual bool HasRowError(int rowId)
        {
            // The key array holds the data row at index 0 and zeros for the levels below it.
            int data = GetDataRow(rowId);
            return data >= 0 && Grid.RowHasError(new[] { data, 0, 0, 0, 0, 0, 0, 0 }, 0);
        }

        protected internal virtual bool HasColError(int rowId, C1DataColumn c)
        {
            int data = GetDataRow(rowId);
            // Only top-level columns are checked for cell errors.
            return data >= 0 && c.Level == 0 && Grid.CellHasError(new[] { data, 0, 0, 0, 0, 0, 0, 0 }, c);
        }

        /// <summary>Deletes the selected rows (Delete key).</summary>
        protected internal virtual void DeleteRows()
        {
            // Does nothing while a cell is being edited.
            if (IsEditing)
                return;
            Grid.DeleteSelectedRows();
        }

        /// <summary>Takes a row out of the view's row list.</summary>
        internal virtual void DeleteBandAt(int row)
        {
            // Only the view's row list changes; the data is untouched and an out-of-range row is
            // ignored.
            if (row >= 0 && row < Rows.Count)
                Rows.RemoveAt(row);
        }

        #endregion

        #region Edit state

        /// <summary>
        /// True from a successful BeginEdit until CloseEditor.
        /// </summary>
        internal bool IsEditing;
        /// <summary>
        /// Set by a typed start key or the first text change; ExitEdit commits only when it is set.
        /// </summary>
        internal bool EditorModified;
        /// <summary>
        /// Raised while Initialize loads the value, so OnEditorTextChanged does not count it as a
        /// user change.
        /// </summary>
        internal bool IsUpdatingEditor;
        internal bool BeforeEditAccepted;
        /// <summary>
        /// Set by OpenDropDown and cleared by CloseDropDown; Enter, leave and commit handling test
        /// it.
        /// </summary>
        internal bool DropDownOpen;
        internal bool DropDownPending;
        internal string DropDownValue = string.Empty;

        /// <summary>The edited cell (X: column, Y: row).</summary>
        internal Point EditCell;

        internal CellEditorHost CellEditor => editor;

        internal bool IsCurrentCell(int row, int col) => row == CurrentRow && col == CurrentColumn;

        /// <summary>
        /// Every cell is editable here; derived views narrow this.
        /// </summary>
        internal virtual bool IsCellEditable(int row, int col) => true;

        internal virtual bool CanCommitRow() => true;

        /// <summary>Whether the current cell may be edited.</summary>
        internal bool CanEdit()
        {
            // Filter bar editing is always allowed, whatever AllowUpdate says.
            if (FilterActive)
                return true;
            // Needs updating allowed and a current cell inside the grid's columns and rows.
            if (!Grid.AllowUpdate || ColumnCount == 0 || RowCount == 0 || CurrentColumn < 0 || CurrentColumn >= ColumnCount || CurrentRow < 0 || CurrentRow >= RowCount)
                return false;
            // A row with no data row can be edited only when it is the add-new row.
            if (GetDataRow(CurrentRow) < 0 && !IsAddNewRow(CurrentRow))
                return false;
            return IsCellEditable(CurrentRow, CurrentColumn);
        }

        /// <summary>Whether the current cell is locked (column, style or read-only field).</summary>
        internal bool IsCellLocked()
        {
            // Filter cells are never locked, while an out-of-range column counts as locked.
            if (FilterActive)
                return false;
            if (CurrentColumn < 0 || CurrentColumn >= ColumnCount)
                return true;
            C1DisplayColumn dc = DisplayColumns[CurrentColumn];
            // Locked on the column, on its style, or through a read-only bound property.
            return dc.Locked || dc.Style.Locked || (dc.DataColumn?.BoundProperty != null && dc.DataColumn.BoundProperty.IsReadOnly);
        }

        /// <summary>
        /// True whenever no edit is open.
        /// </summary>
        internal bool IsValid() => !IsEditing || editor.IsValid;

        internal void ShowCellFocus() => RefreshCell(CurrentRow, CurrentColumn);

        internal void ShowFloatingEditor(bool focus)
        {
            // With the floating-editor marquee the editor opens at once with no start key;
            // otherwise only the focus is redrawn.
            if (Marquee == MarqueeEnum.FloatingEditor && !IsEditing && CanEdit() && !IsCellLocked())
                BeginEdit('\0', false, focus);
            else
                ShowCellFocus();
        }

        internal void HideFloatingEditor()
        {
            if (IsEditing)
                ExitEdit();
        }

        internal void RestoreEditor(bool select)
        {
            if (IsEditing)
                editor.Focus(select);
        }

        #endregion

        #region Editing

        /// <summary>Opens the editor on the current cell (or filter cell); a typed key replaces the text.</summary>
        internal bool BeginEdit(char key, bool floating, bool focus)
        {
            // An open edit is kept, not reopened, and reported as success.
            if (IsEditing)
                return true;
            if (!FilterActive)
            {
                // Data cells must pass the edit checks. Checkbox columns toggle instead of opening
                // an editor, and a cancelled BeforeColEdit stops the edit; filter cells skip all
                // of this and raise no column events.
                if (!CanEdit() || IsCellLocked() || !CanCommitRow())
                    return false;
                C1DisplayColumn col = DisplayColumns[CurrentColumn];
                if (col.DataColumn.ValueItems.Presentation == PresentationEnum.CheckBox)
                    return TryToggleCheckBox(Point.Empty, true);
                BeforeColEditEventArgs args = new BeforeColEditEventArgs(CurrentColumn, key, col);
                Grid.RaiseBeforeColEdit(args);
                if (args.Cancel)
                    return false;
            }
            C1DisplayColumn dc = DisplayColumns[CurrentColumn];
            // The filter cell shows the column's filter text; a data cell shows the translated
            // text when value items translate, else the raw value.
            object value = FilterActive ? dc.DataColumn.FilterText
                : dc.DataColumn.ValueItems.Translate ? GetCellText(CurrentRow, dc) : GetCellValue(CurrentRow, dc);
            // The date editor is used only for DateTime data columns without an EditMask; the
            // filter bar always uses the mask editor.
            bool isDate = !FilterActive && dc.DataColumn.DataType == typeof(DateTime) && dc.DataColumn.EditMask.Length == 0;
            Style style = FilterActive ? Grid.FilterBarStyle : dc.EditorStyle;
            // The effective cell style is only needed while the attributes are read and is
            // disposed right after.
            using (Style cell = FilterActive ? Grid.FilterBarStyle.Clone2() : GetCellStyle(CurrentRow, dc, true, false))
            {
                Hashtable attrs = new Hashtable
                {
                    ["EditMask"] = FilterActive ? string.Empty : dc.DataColumn.EditMask,
                    ["Format"] = dc.DataColumn.NumberFormat.Length > 0 ? dc.DataColumn.NumberFormat : null,
                    ["BackColor"] = style.GetElement().HasStyleProperty(C1.Win.TrueDBGrid.Styles.AttributeFlags.BackColor) ? style.BackColor : cell.BackColor,
                    ["ForeColor"] = cell.ForeColor,
                    ["Font"] = cell.Font,
                    ["ReadOnly"] = false,
                    ["MaxLength"] = 0,
                    ["WordWrap"] = cell.Wrap != TextWrapping.NoWrap,
                    ["ContentAlignment"] = cell.ContentAlignment,
                    ["EndOnArrowsWhenAllSelected"] = true,
                    ["OnAddNewRow"] = IsAddNewRow(CurrentRow),
                };
                // An absent Format is removed, not left as null, so the editor sees no entry at
                // all.
                if (attrs["Format"] == null)
                    attrs.Remove("Format");
                editor = isDate ? CellEditorHost.ForDate(this, DateEditor) : CellEditorHost.ForMask(this, MaskEditor);
                IsUpdatingEditor = true;
                editor.Initialize(value, attrs);
                IsUpdatingEditor = false;
            }
            // EditCell and IsEditing are set before the editor is placed and shown, so events
            // raised by Show already see an open edit on the right cell.
            EditCell = new Point(CurrentColumn, CurrentRow);
            IsEditing = true;
            EditorModified = false;
            editor.UpdateBounds(FilterActive ? getFilterRect(CurrentColumn) : GetCellRectangle(dc.EditorStyle));
            editor.Show(focus);
            // A printable start key replaces the text with that character and puts the caret after
            // it, marking the edit modified; example: typing 'a' opens the editor showing "a". A
            // control key or '\0' selects the loaded text instead.
            if (key != '\0' && !char.IsControl(key))
            {
                editor.Text = key.ToString();
                editor.SelectionStart = editor.Text.Length;
                EditorModified = true;
            }
            else
                editor.SelectAll();
            if (!FilterActive)
                Grid.RaiseColEdit(new ColEventArgs(CurrentColumn, dc));
            InvalidateRow(CurrentRow);
            return true;
        }

        private GridMaskEditor MaskEditor
        {
            get
            {
                if (maskEditor == null)
                {
                    maskEditor = new GridMaskEditor();
                    Grid.Controls.Add(maskEditor);
                }
                return maskEditor;
            }
        }

        private C1InputDate DateEditor
        {
            get
            {
                if (dateEditor == null)
                {
                    dateEditor = new C1InputDate { Visible = false };
                    Grid.Controls.Add(dateEditor);
                }
                return dateEditor;
            }
        }

        /// <summary>Commits the edit; false (the edit stays open) when the value is refused.</summary>
        internal bool ExitEdit()
        {
            if (!IsEditing)
                return true;
            // An open drop-down is closed first.
            if (DropDownOpen)
                CloseDropDown(false);
            if (FilterActive)
            {
                // The text is read before CloseEditor hides the editor; FilterActive is cleared
                // before the new filter text is assigned.
                string text = editor.Text;
                C1DisplayColumn fc = DisplayColumns[EditCell.X];
                CloseEditor();
                FilterActive = false;
                fc.DataColumn.FilterText = text;
                return true;
            }
            // An invalid value keeps the editor open and returns false.
            if (!editor.IsValid)
                return false;
            if (EditorModified)
            {
                // The flag is reset before committing so only a refusal from this commit counts;
                // on refusal, focus goes back to the editor with its text selected and the edit
                // stays open.
                Grid.LastEditRefused = false;
                CommitEditorValue(true);
                if (Grid.LastEditRefused)
                {
                    editor.Focus(true);
                    return false;
                }
            }
            CloseEditor();
            return true;
        }

        internal void CancelEdit()
        {
            // Closes without committing anything, and also leaves filter mode.
            if (!IsEditing)
                return;
            if (DropDownOpen)
                CloseDropDown(false);
            FilterActive = false;
            CloseEditor();
        }

        private void CloseEditor()
        {
            IsEditing = false;
            EditorModified = false;
            BeforeEditAccepted = false;
            // Focus is read before hiding, since hiding a focused control moves focus elsewhere;
            // only if the editor had it does the grid take it back.
            bool focused = editor != null && editor.Focused;
            HideEditors();
            if (focused)
                Grid.Focus();
            // The edited row, not the current one, is redrawn, since the current cell may have
            // moved.
            InvalidateRow(EditCell.Y);
            InvalidateClientRect();
        }

        private void HideEditors()
        {
            // Editors and drop-down are only hidden, never disposed, so later edits reuse them.
            if (maskEditor != null)
                maskEditor.Visible = false;
            if (dateEditor != null)
                dateEditor.Visible = false;
            if (Grid?.DropDownControl != null)
                Grid.DropDownControl.Visible = false;
        }

        /// <summary>Keys the editor does not keep: ends the edit and navigates like the grid.</summary>
        internal void OnEditorKeyDown(KeyEventArgs e)
        {
            // Enter, unless the drop-down is open, and Tab first commit; if the commit succeeds
            // the key is replayed to the grid so it moves as it would without an editor, and on
            // refusal nothing moves.
            if (e.KeyCode == Keys.Enter && !DropDownOpen)
            {
                e.Handled = e.SuppressKeyPress = true;
                if (ExitEdit())
                    OnKeyPress(new KeyPressEventArgs('\r'));
                return;
            }
            if (e.KeyCode == Keys.Tab)
            {
                e.Handled = e.SuppressKeyPress = true;
                if (ExitEdit())
                    OnKeyPress(new KeyPressEventArgs('\t'));
                return;
            }
            // Alt+Down and F4 go to the grid's key handling.
            if ((e.KeyCode == Keys.Down && e.Alt) || e.KeyCode == Keys.F4)
            {
                e.Handled = true;
                ProcessKeyDown(e);
                return;
            }
            // For other keys the editor decides through FinishesOn whether the grid takes over.
            if (editor.FinishesOn(e))
            {
                e.Handled = e.SuppressKeyPress = true;
                HandleEditorKey(e);
            }
        }

        internal void OnEditorTextChanged()
        {
            // Changes made while loading, or with no edit open, are ignored.
            if (IsUpdatingEditor || !IsEditing)
                return;
            // Only the first real change marks the edit and redraws the row.
            if (!EditorModified)
            {
                EditorModified = true;
                InvalidateRow(CurrentRow);
            }
        }

        internal void OnEditorLeave()
        {
            // A click in the grid ends the edit itself, once (ViewMouseDown), not at each focus change on the way.
            if (Control.MouseButtons != MouseButtons.None && Grid.ClientRectangle.Contains(Grid.PointToClient(Control.MousePosition)))
                return;
            // Otherwise focus leaving the editor commits, unless it moves into the open drop-down.
            if (IsEditing && !DropDownOpen && !Grid.DropDownControl.ContainsFocus)
                ExitEdit();
        }

        #endregion

        #region Combo drop-down

        /// <summary>Whether the current column edits through a value-item combo.</summary>
        internal bool HasCombo()
        {
            // A combo needs a ComboBox or SortedComboBox presentation and at least one value item.
            if (CurrentColumn < 0 || CurrentColumn >= ColumnCount)
                return false;
            ValueItems vi = DisplayColumns[CurrentColumn].DataColumn.ValueItems;
            return (vi.Presentation == PresentationEnum.ComboBox || vi.Presentation == PresentationEnum.SortedComboBox) && vi.Values.Count > 0;
        }

        /// <summary>Whether the combo is bound to a data source (value-item combos are not).</summary>
        internal bool IsComboBound() => getDropDown().DataSource is IList && !(getDropDown().DataSource is DropDownItem[]);

        /// <summary>
        /// A DropDownItem[] data source marks the list OpenDropDown builds from value items.
        /// </summary>
        internal C1TrueDBDropdown getDropDown() => Grid.DropDownControl;

        internal void OpenDropDown(bool focus)
        {
            // Starts an edit when none is open; nothing opens if that is refused.
            if (!HasCombo() || DropDownOpen)
                return;
            if (!IsEditing && !BeginEdit('\0', false, true))
                return;
            C1DisplayColumn dc = DisplayColumns[CurrentColumn];
            ValueItems vi = dc.DataColumn.ValueItems;
            List<DropDownItem> items = new List<DropDownItem>();
            // Items show display values when the column translates, else the stored values;
            // SortedComboBox sorts them by current-culture text.
            foreach (ValueItem item in vi.Values)
                items.Add(new DropDownItem(Convert.ToString(vi.Translate ? item.DisplayValue : item.Value, CultureInfo.CurrentCulture)));
            if (vi.Presentation == PresentationEnum.SortedComboBox)
                items.Sort((a, b) => string.Compare(a.Key, b.Key, StringComparison.CurrentCulture));
            C1TrueDBDropdown dd = getDropDown();
            if (dd.Parent != Grid)
                Grid.Controls.Add(dd);
            dd.Host = this;
            dd.DataSource = items.ToArray();
            // Preselects the item that matches the editor's text.
            dd.FindExact(editor.Text, true);
            Rectangle cell = GetCellRect(CurrentRow, CurrentColumn);
            // At most eight rows show. Example: 12 items with ItemHeight 16 give 8 * 16 + 4 = 132
            // px. The list opens below the cell when it fits in the client area, else above it,
            // never above the top edge, and is at least 80 px wide.
            int height = Math.Min(8, items.Count) * dd.ItemHeight + 4;
            int y = cell.Bottom + height <= Grid.ClientSize.Height ? cell.Bottom : Math.Max(0, cell.Top - height);
            dd.Bounds = new Rectangle(cell.Left, y, Math.Max(cell.Width, 80), height);
            dd.Visible = true;
            dd.BringToFront();
            DropDownOpen = true;
            if (focus)
                dd.Focus();
        }

        internal void CloseDropDown(bool apply)
        {
            // Focus returns to the open editor without selecting its text.
            C1TrueDBDropdown dd = getDropDown();
            if (dd.Visible)
                dd.Visible = false;
            DropDownOpen = false;
            if (IsEditing)
                editor.Focus(false);
        }

        #endregion

        #region Filter bar and filter drop-down

        /// <summary>Opens the editor on a column's filter bar cell.</summary>
        internal void BeginFilterEdit(int col)
        {
            // Any open edit is committed first; if that is refused, the filter cell does not open.
            if (!ExitEdit())
                return;
            CurrentColumn = col;
            // FilterActive is set before BeginEdit so it takes the filter path, and reset when the
            // edit does not open.
            FilterActive = true;
            if (!BeginEdit('\0', false, true))
                FilterActive = false;
        }

        /// <summary>Shows the filter check list of a column under its cell; closing it applies the filter.</summary>
        internal void OpenFilterDropDown(int col, Rectangle cell)
        {
            // An open edit must commit first, and filtering must be allowed.
            if (!ExitEdit() || !Grid.AllowFilter)
                return;
            C1DisplayColumn dc = DisplayColumns[col];
            // The column's existing composite filter is edited in place, or a new one is started.
            CompositeFilter filter = dc.DataColumn.FilterConditionSource as CompositeFilter ?? new CompositeFilter();
            SortedList<object, string> all = new SortedList<object, string>(new DisplayComparer());
            SortedList<object, string> visible = new SortedList<object, string>(new DisplayComparer());
            BuildFilterLists(dc.DataColumn, all, visible);
            FilterEditor fe = filter.CreateEditor();
            // The editor labels each value with its text from the list, or with Convert.ToString
            // when absent.
            fe.Initialize(filter, dc, new List<object>(all.Keys), v => all.TryGetValue(v, out string s) ? s : Convert.ToString(v));
            ToolStripDropDown popup = new ToolStripDropDown { AutoClose = true, Padding = Padding.Empty };
            popup.Items.Add(new ToolStripControlHost(fe) { AutoSize = false, Size = fe.Size, Margin = Padding.Empty });
            // On close, unless cancelled, the changes are applied; a filter left with nothing set
            // is cleared from the column, the grid refilters, and the popup disposes itself.
            popup.Closed += (s, e) =>
            {
                if (!fe.Cancelled)
                {
                    fe.ApplyChanges();
                    dc.DataColumn.FilterConditionSource = filter.HasFilter ? filter : null;
                    Grid.ApplyFilters();
                }
                popup.Dispose();
            };
            popup.Show(Grid, new Point(cell.Left, cell.Bottom));
        }

        private sealed class DisplayComparer : IComparer<object>
        {
            public int Compare(object x, object y)
            {
                // Values of one type compare natively, so numbers sort numerically and dates by
                // time; mixed or non-comparable values compare by current-culture text. Example:
                // ints 9 and 10 give 9 first, while as text "10" sorts before "9".
                if (x is IComparable cx && y != null && x.GetType() == y.GetType())
                    return cx.CompareTo(y);
                return string.Compare(Convert.ToString(x, CultureInfo.CurrentCulture), Convert.ToString(y, CultureInfo.CurrentCulture), StringComparison.CurrentCulture);
            }
        }

        /// <summary>The column's distinct values (all rows, and the rows the current filter shows).</summary>
        internal virtual void BuildFilterLists(C1DataColumn column, SortedList<object, string> values, SortedList<object, string> visibleValues)
        {
            // Also records on the column whether a blank value appeared among all rows and among
            // the visible rows.
            column.HasBlankValue = CollectFilterValues(values, column, true, false);
            column.HasBlankVisibleValue = CollectFilterValues(visibleValues, column, false, true);
        }

        /// <summary>Collects distinct values and their texts; true when a blank value was met.</summary>
        internal bool CollectFilterValues(SortedList<object, string> values, C1DataColumn column, bool all, bool visibleOnly)
        {
            bool blank = false;
            // Null, DBNull and empty text count as blank and are not added; values the comparer
            // treats as equal are kept once, with the text formatted by FormatValue.
            foreach (object value in ColumnValues(column, !visibleOnly))
            {
                if (value == null || value == DBNull.Value || Convert.ToString(value).Length == 0)
                {
                    blank = true;
                    continue;
                }
                if (!values.ContainsKey(value))
                    values.Add(value, column.FormatValue(value));
            }
            return blank;
        }

        /// <summary>Collects the distinct texts of a column; true when a blank value was met.</summary>
        internal bool CollectFilterTexts(List<string> values, C1DataColumn column)
        {
            // Deduplicates on formatted text, so different values with the same text appear once;
            // an empty text marks a blank.
            bool blank = false;
            foreach (object value in ColumnValues(column, false))
            {
                string text = column.FormatValue(value);
                if (text.Length == 0)
                    blank = true;
                else if (!values.Contains(text))
                    values.Add(text);
            }
            return blank;
        }

        internal virtual bool LoadFilterValues(C1DataColumn column, List<string> values) => CollectFilterTexts(values, column);

        /// <summary>The column's values in the bound rows (all rows of the table, or the filtered view's).</summary>
        private IEnumerable<object> ColumnValues(C1DataColumn column, bool unfiltered)
        {
            // Columns of child levels give no values here.
            if (column.Level > 0)
                yield break;
            // With a DataView, all rows of its table are read, including rows its filter hides,
            // while deleted rows are skipped because their values cannot be read.
            if (unfiltered && Grid.List is DataView dv && dv.Table.Columns.Contains(column.DataField))
            {
                foreach (DataRow row in dv.Table.Rows)
                    if (row.RowState != DataRowState.Deleted)
                        yield return row[column.DataField];
                yield break;
            }
            // Otherwise the grid's own rows are read.
            for (int i = 0; i < Grid.GetRowCount(); i++)
                yield return Grid.GetData(i, column, -1);
        }

        /// <summary>The filter expression of the columns of one level.</summary>
        internal string LevelFilterExpression(int level)
        {
            // Only columns of this level with an active filter are added.
            FilterExpressionBuilder builder = new FilterExpressionBuilder(Grid);
            foreach (C1DisplayColumn c in DisplayColumns)
                if (c.DataColumn != null && c.DataColumn.Level == level && c.HasActiveFilter())
                    builder.AddColumn(c);
            return builder.ToString();
        }

        /// <summary>Shows the rows again after the grid's filter changed.</summary>
        internal virtual void ReapplyFilters(bool reset = false, bool notify = false)
        {
            // Rebuilds the row list from the data row count, then lays out again.
            RebuildRows(DataRowCount);
            RecalcLayout(false);
        }

        #endregion

        #region Hooks of hierarchical and grouped views

        /// <summary>
        /// Plain views have no bands or relations, so both only redo the layout.
        /// </summary>
        internal virtual void RefreshBands() => RecalcLayout(false);
        internal virtual void RefreshRelations() => RecalcLayout(false);

        /// <summary>Opens a row's child band (hierarchical views; other views have no bands).</summary>
        public virtual void ExpandHierarchicalRow(int level, int row)
        {
        }

        /// <summary>
        /// Nothing to collapse in a plain view.
        /// </summary>
        public virtual void CollapseHierarchicalRow(int level, int row)
        {
        }

        /// <summary>Opens or closes a group row (grouped views; other views have no groups).</summary>
        internal virtual void ExpandGroupRow(int row, bool expand)
        {
        }

        /// <summary>
        /// Plain views have no group rows.
        /// </summary>
        internal virtual void CollapseGroupRow(int row)
        {
        }

        /// <summary>
        /// Grouping is ignored in a plain view.
        /// </summary>
        internal virtual void UpdateGroupList(C1DisplayColumnCollection groupList)
        {
        }

        /// <summary>
        /// Nothing to clear without groups.
        /// </summary>
        internal virtual void ClearGroupList()
        {
        }

        /// <summary>Brings the current row into view.</summary>
        internal void EnsureCurrentRowVisible() => EnsureRowVisible(CurrentRow);

        /// <summary>Commits a pending hierarchical edit into the row.</summary>
        internal void CommitPendingEdit(int row)
        {
            // Nothing happens when no edit is pending.
            ColumnEditSpec spec = Grid.PendingEditSpec;
            if (spec == null)
                return;
            Grid.ApplyEditSpec(spec.Column);
            RefreshRow(row);
        }

        /// <summary>Expression editor button of a header (form view draws it).</summary>
        internal virtual void HandleExpressionEditorClick(Point pt)
        {
        }

        #endregion
    }
}
