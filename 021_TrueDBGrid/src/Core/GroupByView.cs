// The GroupBy view: rows sorted into groups by the columns dragged to the group area, each group
// headed by a GroupRow that opens and closes (missing from the part; written from what the print
// renderer and the split coordinator call).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.TrueDBGrid.BaseGrid;
using View = C1.Win.TrueDBGrid.BaseGrid.View;

namespace C1.Win.TrueDBGrid
{
    public class GroupByView : Split
    {
        /// <summary>
        /// Keys of the groups the user closed, so a group's open state survives RebuildRows.
        /// Entries are removed one at a time by ExpandGroupRow and all at once by ClearGroupList.
        /// </summary>
        private readonly Hashtable collapsed = new Hashtable();
        private Style groupStyle;

        internal GroupByView(Frame frame) : base(frame)
        {
        }

        internal GroupByView(View view) : base(view)
        {
        }

        /// <summary>A data row of the view and the index of the bound row it shows.</summary>
        private sealed class DataRowRef : ViewRow
        {
            /// <summary>
            /// Index into the grid's bound rows, as passed to Grid.GetData. It stays fixed while
            /// the view reorders and regroups its rows.
            /// </summary>
            internal readonly int DataIndex;

            internal DataRowRef(int index)
            {
                DataIndex = index;
            }

            internal override ViewRow CloneViewRow() => new DataRowRef(DataIndex);
        }

        /// <summary>Style of the group rows and the group area.</summary>
        public Style GroupStyle => groupStyle ?? (groupStyle = Style.CreateChild(null, Grid.GroupStyle));

        /// <summary>The group area above the splits.</summary>
        internal Rectangle ap_ => Grid.GroupByArea;

        internal override bool HasAddNewRow => false;

        internal override int RowCount => Rows.Count;

        /// <summary>
        /// Group rows and out-of-range indexes give -1.
        /// </summary>
        internal override int GetDataRow(int row) => row >= 0 && row < Rows.Count && Rows[row] is DataRowRef d ? d.DataIndex : -1;

        /// <summary>
        /// Linear search from the top. Returns -1 when the bound row is not in the view.
        /// </summary>
        internal override int GetRowIndexByValue(int dataRow)
        {
            for (int i = 0; i < Rows.Count; i++)
                if (Rows[i] is DataRowRef d && d.DataIndex == dataRow)
                    return i;
            return -1;
        }

        /// <summary>Indent of the data in front of the group levels.</summary>
        internal int kv() => Grid.GroupedColumns.Count * bjw.Width;

        /// <summary>Builds the rows: bound rows ordered by the grouped columns, a group row before each group.</summary>
        internal override void RebuildRows(int num)
        {
            // Rows are rebuilt from scratch on every call; only the collapsed keys carry over.
            Rows.Clear();
            int count = Grid.GetRowCount();
            List<int> order = new List<int>();
            // Starts from bound order 0..count-1, which is also the final tie-break of the sort.
            for (int i = 0; i < count; i++)
                order.Add(i);
            C1DataColumnCollectionBase groups = Grid.GroupedColumns;
            if (groups.Count > 0)
            {
                Comparer cmp = Comparer.Default;
                // Compares rows by each grouped column in turn. Rows equal in all of them keep
                // their bound order through x.CompareTo(y): rows 5 and 2 with the same group
                // values come out as 2 then 5.
                order.Sort((x, y) =>
                {
                    for (int g = 0; g < groups.Count; g++)
                    {
                        int c = Compare(cmp, Grid.GetData(x, groups[g], -1), Grid.GetData(y, groups[g], -1));
                        if (c != 0)
                            return c;
                    }
                    return x.CompareTo(y);
                });
                // Builds the group tree over the whole sorted range, starting at level 0, shown,
                // with an empty parent key.
                AddGroups(order, 0, order.Count - 1, 0, true, string.Empty);
            }
            else
            {
                foreach (int i in order)
                    Rows.AppendRow(new DataRowRef(i));
            }
            // Clamps the current row after the row count shrinks; with no rows it becomes 0.
            if (CurrentRow >= Rows.Count)
                CurrentRow = Math.Max(0, Rows.Count - 1);
            ResetTopBottomRow();
            // Layout is only flagged here; UpdateGroupList and ClearGroupList follow with
            // RecalcLayout.
            LayoutPending = true;
        }

        /// <summary>
        /// Null and DBNull sort before any value and equal each other. When Comparer.Default throws
        /// ArgumentException, as for two values of unlike types, the ordinal comparison of their
        /// text decides.
        /// </summary>
        private static int Compare(Comparer cmp, object a, object b)
        {
            bool na = a == null || a == DBNull.Value, nb = b == null || b == DBNull.Value;
            if (na || nb)
                return na == nb ? 0 : na ? -1 : 1;
            try
            {
                return cmp.Compare(a, b);
            }
            catch (ArgumentException)
            {
                return string.CompareOrdinal(a.ToString(), b.ToString());
            }
        }

        /// <summary>
        /// Splits the sorted range [first, last] into runs of equal value in this level's column.
        /// Each run gets a GroupRow, followed by either its nested groups or its data rows. With
        /// one grouped column holding A, A, B, the rows are group A, rows 0 and 1, group B, row 2.
        /// </summary>
        private void AddGroups(List<int> order, int first, int last, int level, bool shown, string parentKey)
        {
            C1DataColumn col = Grid.GroupedColumns[level];
            int start = first;
            while (start <= last)
            {
                object value = Grid.GetData(order[start], col, -1);
                int end = start;
                // The run ends before the first row whose value differs. This relies on the range
                // being already sorted by this column.
                while (end + 1 <= last && Compare(Comparer.Default, Grid.GetData(order[end + 1], col, -1), value) == 0)
                    end++;
                string text = col.FormatValue(value);
                string key = parentKey + "\u0001" + text;
                // start and end here are positions in the sorted order list, not view row indexes.
                GroupRow gr = new GroupRow(start, end, text, level, RowTypeEnum.ExpandedGroupRow);
                // A group opens unless its key was recorded as collapsed.
                gr.IsExpanded = !collapsed.ContainsKey(key);
                gr.Lookup["key"] = key;
                Rows.AppendRow(gr);
                SetShown(gr, shown);
                // Children show only when this group is both shown and open, so one closed
                // ancestor hides everything below it.
                bool childShown = shown && gr.IsExpanded;
                if (level + 1 < Grid.GroupedColumns.Count)
                    AddGroups(order, start, end, level + 1, childShown, key);
                else
                {
                    for (int i = start; i <= end; i++)
                    {
                        DataRowRef row = new DataRowRef(order[i]);
                        Rows.AppendRow(row);
                        SetShown(row, childShown);
                    }
                }
                start = end + 1;
            }
        }

        /// <summary>
        /// Rows is set to null around the Visible assignment and restored afterwards, so the
        /// assignment sees a row without its child list.
        /// </summary>
        private static void SetShown(ViewRow row, bool shown)
        {
            ViewRowList list = row.Rows;
            row.Rows = null;
            row.Visible = shown;
            row.Rows = list;
        }

        /// <summary>The text a group row shows for its grouped value.</summary>
        internal string getGroupedData(int row, C1DisplayColumn col)
        {
            // Non-group rows get empty text.
            if (!(Rows[row] is GroupRow gr))
                return string.Empty;
            // The result reads as caption, colon, grouped text and the group row's Count in
            // brackets, for example "Region: East (12)". A null column leaves the caption empty.
            return string.Format("{0}: {1} ({2})", col?.DataColumn.Caption, gr.GroupedText, gr.Count);
        }

        /// <summary>The style of a group row's cell.</summary>
        internal Style ah(GroupRow row, int rowIndex, C1DisplayColumn col, bool header, object unused)
        {
            // Works on a clone so the shared GroupStyle is never changed. The caller disposes the
            // returned style.
            Style s = GroupStyle.Clone2();
            if (col != null)
                s.ApplyFrom(header ? col.GroupHeaderStyle : col.GroupFooterStyle, true);
            return s;
        }

        /// <summary>
        /// Records the new state under the group's key so a rebuild keeps it, then recomputes
        /// visibility for every row. Indexes that are out of range or not on a group row are
        /// ignored.
        /// </summary>
        internal override void ExpandGroupRow(int row, bool expand)
        {
            if (row < 0 || row >= Rows.Count || !(Rows[row] is GroupRow gr))
                return;
            string key = (string)gr.Lookup["key"];
            if (expand)
                collapsed.Remove(key);
            else
                collapsed[key] = true;
            gr.IsExpanded = expand;
            RefreshVisibility();
            // A current row below this group that is now hidden moves up to the group row itself.
            if (CurrentRow > row && !Rows[CurrentRow].Visible)
                CurrentRow = row;
            RecalcLayout(false);
            InvalidateGrid();
        }

        /// <summary>A row shows when every group above it is open.</summary>
        private void RefreshVisibility()
        {
            bool[] open = new bool[Grid.GroupedColumns.Count + 1];
            for (int i = 0; i < Rows.Count; i++)
            {
                int depth = Rows[i] is GroupRow g ? g.Depth : Grid.GroupedColumns.Count;
                bool shown = true;
                for (int d = 0; d < depth; d++)
                    shown &= open[d];
                SetShown(Rows[i], shown);
                if (Rows[i] is GroupRow group)
                    open[group.Depth] = group.IsExpanded;
            }
        }

        internal override void CollapseGroupRow(int row) => ExpandGroupRow(row, false);

        internal override void UpdateGroupList(C1DisplayColumnCollection groupList)
        {
            // Rebuilds from the grid's current grouped columns and then lays the view out again.
            RebuildRows(DataRowCount);
            RecalcLayout(false);
        }

        internal override void ClearGroupList()
        {
            // Collapsed keys are dropped, so the next grouping starts with every group open.
            collapsed.Clear();
            RebuildRows(DataRowCount);
            RecalcLayout(false);
        }

        /// <summary>A dragged header dropped on the group area: groups by its column.</summary>
        internal void DropOnGroupArea()
        {
            int col = DragColumn;
            DoSelection();
            ResetCursor();
            // Grouping happens only when the dragged index names an existing display column.
            if (col >= 0 && col < ColumnCount)
                Grid.SetGrouped(DisplayColumns[col].DataColumn, true);
        }

        internal override void PaintCell(PaintEventArgs pe, int row, int col)
        {
            // Group rows get no per-cell painting; PaintRows draws each one afterwards as a single
            // band across the row.
            if (Rows[row] is GroupRow)
                return;
            base.PaintCell(pe, row, col);
        }

        internal override void PaintRows(PaintEventArgs pe)
        {
            base.PaintRows(pe);
            int top = GetTopRowIndex();
            if (top < 0)
                return;
            // Clips to the union of the frozen and scrollable data areas, so the bands stay inside
            // them.
            pe.Graphics.SetClip(FrozenDataRect.IsEmpty ? ScrollableBounds : Rectangle.Union(FrozenDataRect, ScrollableBounds));
            for (int row = top; row <= GetBottomRowIndex() && row < Rows.Count; row++)
            {
                if (!(Rows[row] is GroupRow gr) || !gr.Visible)
                    continue;
                // The band spans from the left of the frozen area, or of the scrollable area when
                // nothing is frozen, to the right edge of the scrollable area.
                Rectangle r = new Rectangle(FrozenDataRect.IsEmpty ? ScrollableBounds.Left : FrozenDataRect.Left, GetRowTop(row), ScrollableBounds.Right - (FrozenDataRect.IsEmpty ? ScrollableBounds.Left : FrozenDataRect.Left), GetRowPixelHeight(row));
                C1DisplayColumn dc = DisplayColumns[Grid.GroupedColumns[gr.Level]];
                using (Style s = ah(gr, row, dc, true, null))
                {
                    s.DrawCell(pe.Graphics, r, string.Empty, false, false);
                    // The expand icon is indented by bjw.Width for each group level, and the group
                    // text starts 2 pixels after it.
                    Rectangle icon = new Rectangle(r.X + gr.Level * bjw.Width, r.Y, bjw.Width, r.Height);
                    DrawExpandIcon(pe.Graphics, s, icon, gr.IsExpanded);
                    Rectangle text = new Rectangle(icon.Right + 2, r.Y, r.Right - icon.Right - 2, r.Height);
                    s.DrawTextClipped(pe.Graphics, text, getGroupedData(row, dc));
                }
                GridLineStyle.DrawBottom(pe.Graphics, new Rectangle(r.X, r.Y, r.Width - 1, r.Height - 1));
                // A dotted rectangle marks the current group row only while the grid is active and
                // this view is the active one.
                if (row == CurrentRow && IsGridActive && Grid.ViewManager.ActiveView == this)
                    using (Pen p = new Pen(SystemColors.WindowText) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dot })
                        pe.Graphics.DrawRectangle(p, r.X, r.Y, r.Width - 1, r.Height - 2);
            }
        }

        internal override void HandleMouseClick(MouseEventArgs e)
        {
            // A click on a group heading makes it current and toggles it open or closed; the click
            // is not passed on to the base class.
            if (TryGetHeadingAtPoint(e.Location, out int row) && Rows[row] is GroupRow gr)
            {
                SetCurrentCell(row, CurrentColumn);
                ExpandGroupRow(row, !gr.IsExpanded);
                return;
            }
            base.HandleMouseClick(e);
        }

        /// <summary>
        /// Group rows are never editable; every other row reports editable here.
        /// </summary>
        internal override bool IsCellEditable(int row, int col) => !(Rows[row] is GroupRow);
    }
}
