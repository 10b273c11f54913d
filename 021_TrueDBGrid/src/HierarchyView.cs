/*
 * Displays a data source as a hierarchical grid split in which each visual line is a HierarchyRow,
 * whose eight-slot key array names the top-level record and the child position at each deeper
 * level; its Depth is the deepest nonzero slot. Toggling a relation column's expand icon
 * (SetBandExpanded) inserts or deletes the child lines that follow an owner line, and subscribes
 * to or drops the child IBindingList's ListChanged events, which OnChildListChanged routes back
 * into band rebuilds. A cell whose column level is shallower than a line's depth belongs to an
 * owner line above it. GetBandRange and GetSpanRange find that owner and the span, and painting,
 * bounds, hit tests and keyboard moves all use them. Filtering opens and closes bands for a while,
 * clears and restores per-level child filters, and replays expansion states recorded per level
 * under a hash of each line's values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using C1.Win.TrueDBGrid;
using C1.Win.TrueDBGrid.BaseGrid;
using View = C1.Win.TrueDBGrid.BaseGrid.View;

/// <summary>
/// Split subclass whose Rows hold HierarchyRow instances; most members fall back to null, false or
/// base behaviour when a line is not a HierarchyRow.
/// </summary>
internal class HierarchyView : Split
{
	internal HierarchyView()
	{
	}

	internal HierarchyView(C1TrueDBGrid grid) : base(grid)
	{
	}

	/// <summary>
	/// Copy constructor. Rows are rebuilt from the source's row list, then each child-list
	/// subscription of the source is attached to the line at the same position in the new list, so
	/// the mapping relies on both lists keeping the same order. An entry whose line index is out of
	/// range, or whose line is not a HierarchyRow, is dropped. The same IBindingList object then
	/// notifies both views.
	/// </summary>
	internal HierarchyView(View source) : base(source)
	{
		HierarchyView view = source as HierarchyView;
		bool flag = view != null;
		if (flag)
		{
			this.Rows = new ViewRowList(this, view.Rows);
			foreach (IBindingList list in view.ChildViews.Keys)
			{
				ChildViewRef childRef = (ChildViewRef)view.ChildViews[list];
				int index = childRef.Row.IndexInList;
				bool flag2 = index >= 0 && index < this.Rows.Count;
				if (flag2)
				{
					HierarchyRow row = this.Rows[index] as HierarchyRow;
					bool flag3 = row != null;
					if (flag3)
					{
						ChildViewRef newRef = new ChildViewRef(row, childRef.Level);
						this.ChildViews.Add(list, newRef);
						bool supportsChangeNotification = list.SupportsChangeNotification;
						if (supportsChangeNotification)
						{
							// Only lists that raise change events are hooked; other bands change
							// only through explicit rebuilds.
							list.ListChanged += new ListChangedEventHandler(this.OnChildListChanged);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Child list handlers are detached first so no bound list keeps calling OnChildListChanged on
	/// a disposed view.
	/// </summary>
	public override void Dispose(bool disposing)
	{
		this.ClearChildViews();
		base.Dispose(disposing);
	}

	/// <summary>
	/// Replaces every display column with one fresh, visible column per data column, with
	/// RebuildingColumns raised while this runs. A null collection leaves the split with no display
	/// columns.
	/// </summary>
	internal override void RebuildColumns(C1DataColumnCollection columns)
	{
		this.RebuildingColumns = true;
		foreach (object obj in this.DisplayColumns)
		{
			C1DisplayColumn displayColumn = (C1DisplayColumn)obj;
			displayColumn.Dispose();
		}
		this.DisplayColumns.Clear();
		bool flag = columns != null;
		if (flag)
		{
			for (int i = 0; i < columns.Count; i++)
			{
				C1DataColumn dataColumn = columns[i];
				C1DisplayColumn newColumn = this.NewDisplayColumn(dataColumn);
				newColumn.Visible = true;
				this.DisplayColumns.Add(newColumn);
			}
		}
		// Horizontal scroll and the cached right and last columns are reset (-1 forces a
		// recompute), because old indexes may point past the new column list.
		this.ScrollLeft = 0;
		this.CachedLastColumn = (this.CachedRightColumn = -1);
		this.CurrentColumn = 0;
		this.RebuildingColumns = false;
	}

	/// <summary>
	/// Appends a display column for each child-level data column (Level not 0). It reuses the
	/// grid's saved display column stored under DataField followed by the level, e.g. field "Qty"
	/// at level 2 gives key "Qty2". Relation flags are recomputed afterwards because the appended
	/// columns can become the first visible column of their level.
	/// </summary>
	internal override void AddBandColumns()
	{
		this.AddingBandColumns = true;
		for (int i = 0; i < this.Grid.Columns.Count; i++)
		{
			C1DataColumn dataColumn = this.Grid.Columns[i];
			bool flag = dataColumn.Level != 0;
			if (flag)
			{
				C1DisplayColumn displayColumn = null;
				bool flag2 = this.Grid.SavedDisplayColumns != null;
				if (flag2)
				{
					string key = dataColumn.DataField + dataColumn.Level.ToString();
					displayColumn = (this.Grid.SavedDisplayColumns[key] as C1DisplayColumn);
				}
				bool flag3 = displayColumn == null;
				if (flag3)
				{
					displayColumn = this.NewDisplayColumn(dataColumn);
				}
				this.DisplayColumns.Add(displayColumn);
				displayColumn.Visible = true;
			}
		}
		this.AddingBandColumns = false;
		this.UpdateRelationFlags();
	}

	/// <summary>
	/// Recreates num top-level lines: line i gets key[0] = i and all deeper keys 0, so each has
	/// Depth 0 and no open band. When num is zero or negative the existing list is only cleared.
	/// Scroll position and current row return to the top.
	/// </summary>
	internal override void RebuildRows(int num)
	{
		bool flag = this.Rows != null;
		if (flag)
		{
			this.Rows.Clear();
		}
		bool flag2 = num > 0;
		if (flag2)
		{
			this.Rows = new ViewRowList(this);
			for (int i = 0; i < num; i++)
			{
				HierarchyRow row = new HierarchyRow(i);
				this.Rows.AppendRow(row);
			}
		}
		this.TopOffset = 0;
		this.ResetTopBottomRow();
		this.CurrentRow = 0;
		this.UpdateRelationFlags();
	}

	internal override bool HasAddNewRow
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// Inserts a new top-level line whose key[0] is the insertion index, then relayouts and
	/// repaints; keys of the lines after it are not changed here.
	/// </summary>
	protected internal override void AddRow(int row)
	{
		HierarchyRow hierarchyRow = new HierarchyRow(row);
		this.Rows.InsertRow(row, hierarchyRow);
		this.RecalcLayout(false);
		this.InvalidateGrid();
	}

	/// <summary>
	/// Insert, move and delete in a child list all rebuild the whole band, because the number of
	/// child lines shown under the owner changes.
	/// </summary>
	internal virtual void OnChildRowInserted(ChildViewRef child, int index)
	{
		this.RefreshChildRow(child);
	}

	internal virtual void OnChildRowMoved(ChildViewRef child, int oldIndex, int newIndex)
	{
		this.RefreshChildRow(child);
	}

	internal virtual void OnChildRowDeleted(ChildViewRef child, int index)
	{
		this.RefreshChildRow(child);
	}

	internal virtual void OnChildRowChanged(ChildViewRef child, int index)
	{
		int rowIndex = this.GetChildRowIndex(child);
		bool flag = rowIndex >= 0;
		if (flag)
		{
			this.RefreshRow(rowIndex + index);
		}
	}

	/// <summary>
	/// Rebuilds an open band in place. child.Level is the child level, so the relation column one
	/// level up is looked up, and SetBandExpanded runs with rebuild true. That deletes and
	/// reinserts the child lines without raising expand events. An owner line no longer in the list
	/// is ignored.
	/// </summary>
	internal virtual void RefreshChildRow(ChildViewRef child)
	{
		int rowIndex = this.GetChildRowIndex(child);
		bool flag = rowIndex >= 0;
		if (flag)
		{
			int col = this.FindDisplayColumnForLevel(child.Level - 1);
			this.SetBandExpanded(rowIndex, col, true);
			this.RefreshLayout();
		}
	}

	/// <summary>
	/// -1 when the line is not in this split's list.
	/// </summary>
	private int GetChildRowIndex(ChildViewRef child)
	{
		return this.Rows.IndexOfRow(child.Row);
	}

	/// <summary>
	/// Marks at most one column per level as the relation column: in display order, the first
	/// column that is visible, has nonzero width and has a level below 8. E.g. visible columns at
	/// levels 0, 0, 1, 1 flag columns 0 and 2. Only relation columns draw the expand icon and
	/// accept expand clicks.
	/// </summary>
	protected virtual void UpdateRelationFlags()
	{
		BitArray levels = new BitArray(8, false);
		for (int i = 0; i < this.ColumnCount; i++)
		{
			C1DisplayColumn displayColumn = this.DisplayColumns[i];
			C1DataColumn dataColumn = displayColumn.m_dataCol;
			dataColumn.Relation = false;
			int level = dataColumn.Level;
			bool flag = displayColumn.Visible && displayColumn.Width != 0 && level < 8 && !levels[level];
			if (flag)
			{
				dataColumn.Relation = true;
				levels[level] = true;
			}
		}
	}

	internal override bool IsSortingDisabled()
	{
		return false;
	}

	/// <summary>
	/// Recomputes line heights, then scrolls to the top when all lines fit in the scrollable area;
	/// otherwise the current TopOffset is applied again against the new heights. Scroll bars, the
	/// cached top and bottom lines and the screen follow, so callers use this after any change in
	/// line count or expansion.
	/// </summary>
	internal void RefreshLayout()
	{
		this.ComputeRowSizes();
		bool flag = this.RowAxisExtent < this.ScrollableBounds.Height;
		if (flag)
		{
			this.SetTopOffset(0);
		}
		else
		{
			this.SetTopOffset(this.TopOffset);
		}
		this.LayoutScrollBars();
		this.ResetTopBottomRow();
		this.InvalidateGrid();
	}

	/// <summary>
	/// isScrolling is held while base scroll handling runs, so that TryCommitScroll, if called
	/// during it, keeps child subscriptions.
	/// </summary>
	internal override void HandleScroll(ScrollEventArgs e)
	{
		this.isScrolling = true;
		base.HandleScroll(e);
		this.isScrolling = false;
	}

	internal override void HandleScrollWheel(ScrollEventArgs e)
	{
		this.isScrolling = true;
		base.HandleScrollWheel(e);
		this.isScrolling = false;
	}

	/// <summary>
	/// Outside a scroll, committing drops every child list subscription; the result is always true.
	/// </summary>
	internal override bool TryCommitScroll()
	{
		bool flag = !this.isScrolling;
		if (flag)
		{
			this.ClearChildViews();
		}
		return true;
	}

	/// <summary>
	/// The sender is the child IBindingList, which is the key in ChildViews. Notifications from
	/// lists not in the table are written to the console and otherwise ignored.
	/// </summary>
	private void OnChildListChanged(object sender, ListChangedEventArgs e)
	{
		bool flag = !this.ChildViews.ContainsKey(sender);
		if (flag)
		{
			Console.WriteLine("No such child view.");
		}
		else
		{
			ChildViewRef child = (ChildViewRef)this.ChildViews[sender];
			// Change types not listed, such as PropertyDescriptor changes, cause no action; a
			// Reset rebuilds the band.
			switch (e.ListChangedType)
			{
			case ListChangedType.ItemAdded:
				this.OnChildRowInserted(child, e.NewIndex);
				break;
			case ListChangedType.ItemChanged:
				this.OnChildRowChanged(child, e.NewIndex);
				break;
			case ListChangedType.ItemDeleted:
				this.OnChildRowDeleted(child, e.NewIndex);
				break;
			case ListChangedType.ItemMoved:
				// A move with a negative OldIndex is handled as an insertion at NewIndex.
				bool flag2 = e.OldIndex < 0;
				if (flag2)
				{
					this.OnChildRowInserted(child, e.NewIndex);
				}
				else
				{
					this.OnChildRowMoved(child, e.OldIndex, e.NewIndex);
				}
				break;
			case ListChangedType.Reset:
				this.RefreshChildRow(child);
				break;
			}
		}
	}

	/// <summary>
	/// Looks up the child list for the line's keys at the given level and registers it. A null list
	/// is ignored, and a list already in ChildViews is skipped, so this method does not attach its
	/// handler twice.
	/// </summary>
	internal void SubscribeChildView(HierarchyRow row, int level)
	{
		row.FormatKey(level);
		IBindingList list = this.Grid.GetChildBindingList(row.KeyValues, level, true);
		bool flag = list != null && !this.ChildViews.ContainsKey(list);
		if (flag)
		{
			ChildViewRef child = new ChildViewRef(row, level);
			this.ChildViews.Add(list, child);
			bool supportsChangeNotification = list.SupportsChangeNotification;
			if (supportsChangeNotification)
			{
				list.ListChanged += new ListChangedEventHandler(this.OnChildListChanged);
			}
		}
	}

	/// <summary>
	/// Inverse of SubscribeChildView: the same keys and level find the list, whose handler is
	/// detached before the entry is removed. Lists not in the table are left alone.
	/// </summary>
	internal void UnsubscribeChildView(HierarchyRow row, int level)
	{
		row.FormatKey(level);
		IBindingList list = this.Grid.GetChildBindingList(row.KeyValues, level, false);
		bool flag = this.ChildViews.ContainsKey(list);
		if (flag)
		{
			bool supportsChangeNotification = list.SupportsChangeNotification;
			if (supportsChangeNotification)
			{
				list.ListChanged -= new ListChangedEventHandler(this.OnChildListChanged);
			}
			this.ChildViews.Remove(list);
		}
	}

	/// <summary>
	/// Detaches every handler, then empties the table; a null table is tolerated.
	/// </summary>
	internal void ClearChildViews()
	{
		bool flag = this.ChildViews == null;
		if (!flag)
		{
			foreach (IBindingList list in this.ChildViews.Keys)
			{
				bool supportsChangeNotification = list.SupportsChangeNotification;
				if (supportsChangeNotification)
				{
					list.ListChanged -= new ListChangedEventHandler(this.OnChildListChanged);
				}
			}
			this.ChildViews.Clear();
		}
	}

	/// <summary>
	/// Toggles the band at (num, col) and commits the cell; when select is true it also makes that
	/// cell current and relayouts. The same toggle is then repeated on every other split that
	/// shares LastEditRow. isSyncing stays set on this split meanwhile, so when another split
	/// repeats its loop and reaches this one, the call returns at once instead of toggling back.
	/// suppressClick makes the next click check report no click, and blank-line hiding is reapplied
	/// to the changed line set.
	/// </summary>
	internal virtual void ToggleRowExpansion(int num, int col, bool select = true)
	{
		bool syncing = this.isSyncing;
		if (!syncing)
		{
			this.SetBandExpanded(num, col, false);
			this.ReleaseCurrentCell();
			this.UpdateCell();
			if (select)
			{
				bool flag2 = this.FlatRows;
				if (flag2)
				{
					this.EnsureCurrentRowVisible();
				}
				this.SetCurrentCell(num, col, true);
				this.RefreshLayout();
			}
			this.isSyncing = true;
			foreach (HierarchyView view in this.Grid.Splits)
			{
				bool flag3 = (object)view != this && view.LastEditRow == this.LastEditRow;
				if (flag3)
				{
					view.ToggleRowExpansion(num, col, select);
				}
			}
			this.isSyncing = false;
			this.suppressClick = true;
			this.ApplyVisibilityFilter();
		}
	}

	/// <summary>
	/// Opens or closes the child band of relation column col for a line; num, the child level, is
	/// the column's level plus one. With rebuild false this is a user toggle: the cancellable
	/// Expand or Collapse event is raised, the open flag is flipped, Expanded or Collapsed follows,
	/// and the new state is recorded under the line's hash. With rebuild true no events fire and an
	/// open band is refreshed to the current child count.
	/// </summary>
	internal void SetBandExpanded(int row, int col, bool rebuild)
	{
		HierarchyRow hierarchyRow = this.Rows[row] as HierarchyRow;
		bool flag = hierarchyRow != null;
		if (flag)
		{
			int num = this.DisplayColumns[col].m_dataCol.Level + 1;
			bool flag2 = hierarchyRow.IsExpanded(num);
			if (!rebuild)
			{
				BandEventArgs bandArgs = new BandEventArgs(this.GetBandLevel(col));
				if (flag2)
				{
					this.Grid.OnCollapse(bandArgs);
				}
				else
				{
					this.Grid.OnExpand(bandArgs);
				}
				bool cancel = bandArgs.Cancel;
				if (cancel)
				{
					return;
				}
				hierarchyRow.SetExpandState(num, !flag2, false);
				BandChangedEventArgs changedArgs = new BandChangedEventArgs(this.GetBandLevel(col));
				if (flag2)
				{
					this.Grid.OnCollapsed(changedArgs);
				}
				else
				{
					this.Grid.OnExpanded(changedArgs);
				}
				this.SetExpansionState(num, this.GetRowHash(row), !flag2);
			}
			// The owner's own key array is kept here, because hierarchyRow is reassigned below and
			// the owner keys are still needed for comparing and copying.
			int[] keyValues = hierarchyRow.KeyValues;
			int childCount = this.Grid.GetChildRowCount(keyValues, num);
			// With no children a toggle stops here after the flag flip. A rebuild marks the level
			// closed and goes on to remove any lines still shown.
			bool flag3 = childCount <= 0;
			if (flag3)
			{
				bool flag4 = !rebuild;
				if (flag4)
				{
					return;
				}
				hierarchyRow.SetExpandState(num, false, this.FlatRows);
			}
			// A rebuild of a closed band has nothing to do.
			bool flag5 = rebuild && !flag2;
			if (!flag5)
			{
				// Removes the lines of the open band. Following lines are deleted while they share
				// the owner's key at level num-1 and are not top-level, and any deeper open bands
				// inside them are unsubscribed first. base.DeleteBandAt is used, not this class's
				// override, and i steps back because the list shifts up. A toggle stops after the
				// removal; a rebuild falls through to reinsert.
				if (flag2)
				{
					bool flag6 = !rebuild;
					if (flag6)
					{
						this.UnsubscribeChildView(hierarchyRow, num);
					}
					for (int i = row + 1; i < this.RowCount; i++)
					{
						hierarchyRow = (this.Rows[i] as HierarchyRow);
						bool flag7 = hierarchyRow != null;
						if (flag7)
						{
							bool flag8 = hierarchyRow.KeyValues[num - 1] != keyValues[num - 1] || hierarchyRow.Depth == 0;
							if (flag8)
							{
								break;
							}
							for (int j = hierarchyRow.Depth; j >= num; j--)
							{
								bool flag9 = hierarchyRow.IsExpanded(j);
								if (flag9)
								{
									this.UnsubscribeChildView(hierarchyRow, j);
								}
							}
							base.DeleteBandAt(i);
							i--;
						}
					}
					bool flag10 = !rebuild;
					if (flag10)
					{
						return;
					}
				}
				// Only a user expansion subscribes; a rebuild keeps the existing subscription.
				bool flag11 = !rebuild;
				if (flag11)
				{
					this.SubscribeChildView(hierarchyRow, num);
				}
				for (int k = 1; k < childCount; k++)
				{
					hierarchyRow = new HierarchyRow();
					for (int l = 0; l < num; l++)
					{
						hierarchyRow.KeyValues[l] = keyValues[l];
					}
					hierarchyRow.KeyValues[num] = k;
					this.Rows.InsertRow(row + k, hierarchyRow);
				}
			}
		}
	}

	/// <summary>
	/// In this class no cell counts as an expandable cell, so GetCellBounds keeps the band span.
	/// </summary>
	internal virtual bool CanExpandCell(int row, int col)
	{
		return false;
	}

	internal virtual bool IsTopLevelRow(int row)
	{
		HierarchyRow hierarchyRow = this.Rows[row] as HierarchyRow;
		return hierarchyRow != null && hierarchyRow.Depth == 0;
	}

	/// <summary>
	/// A line paints only columns at its own depth or deeper; shallower columns belong to the owner
	/// above. E.g. a line of depth 1 skips level-0 columns.
	/// </summary>
	internal virtual bool IsCellVisibleInRow(int row, int col)
	{
		HierarchyRow hierarchyRow = this.Rows[row] as HierarchyRow;
		C1DisplayColumn displayColumn = this.DisplayColumns[col];
		return hierarchyRow != null && displayColumn.m_dataCol.Level >= hierarchyRow.Depth;
	}

	internal virtual bool GetBandRange(int row, int col, out int rootRow, out int span)
	{
		rootRow = row;
		span = 0;
		bool flag = row >= this.Rows.Count;
		bool result;
		if (flag)
		{
			result = true;
		}
		else
		{
			HierarchyRow hierarchyRow = this.Rows[row] as HierarchyRow;
			int level = this.DisplayColumns[col].m_dataCol.Level;
			bool flag2 = false;
			bool flag3 = hierarchyRow != null;
			if (flag3)
			{
				bool flag4 = level >= hierarchyRow.Depth;
				if (flag4)
				{
					flag2 = true;
				}
				else
				{
					do
					{
						rootRow--;
						hierarchyRow = (HierarchyRow)this.Rows[rootRow];
					}
					while (level < hierarchyRow.Depth);
				}
				do
				{
					row++;
					bool flag5 = row >= this.RowCount;
					if (flag5)
					{
						break;
					}
					hierarchyRow = (HierarchyRow)this.Rows[row];
				}
				while (level < hierarchyRow.Depth);
				span = row - rootRow - 1;
				bool flag6 = span < 0;
				if (flag6)
				{
					span = 0;
				}
			}
			result = flag2;
		}
		return result;
	}

	/// <summary>
	/// key[0], the top-level record a line belongs to; 0 for lines that are not HierarchyRow.
	/// </summary>
	internal int GetRowGroupKey(int row)
	{
		HierarchyRow hierarchyRow = this.Rows[row] as HierarchyRow;
		bool flag = hierarchyRow != null;
		int result;
		if (flag)
		{
			result = hierarchyRow.KeyValues[0];
		}
		else
		{
			result = 0;
		}
		return result;
	}

	internal bool GetSpanRange(int row, int col, out int rootRow, out int span)
	{
		int num = this.GetBottomRowIndex();
		bool flag = this.GetBandRange(row, col, out rootRow, out span);
		bool flag2 = !flag && row == this.GetTopRowIndex();
		if (flag2)
		{
			flag = true;
			span -= row - rootRow;
			rootRow = row;
		}
		bool flag3 = row + span > num;
		if (flag3)
		{
			span = num - row + 1;
		}
		bool flag4 = num > row + span;
		if (flag4)
		{
			num = row + span;
		}
		for (int i = row + 1; i <= num; i++)
		{
			bool visible = this.Rows[i].Visible;
			if (!visible)
			{
				span--;
			}
		}
		return flag;
	}

	/// <summary>
	/// Relation flag as set by UpdateRelationFlags.
	/// </summary>
	internal virtual bool IsRelationColumn(int col)
	{
		return this.DisplayColumns[col].m_dataCol.Relation;
	}

	internal virtual bool CanExpandRow(int row, int col)
	{
		bool flag;
		return this.CanExpandRow(row, col, out flag);
	}

	/// <summary>
	/// Reports whether the cell shows an expand icon. The column must be a relation column, the
	/// next level must not exceed the grid's deepest child level, and the band's owner line must
	/// have at least one child there. collapsed tells whether that next level is closed, and stays
	/// true whenever the result is false. The owner from GetBandRange is used, so any line of a
	/// spanned cell answers for its owner.
	/// </summary>
	internal virtual bool CanExpandRow(int row, int col, out bool collapsed)
	{
		collapsed = true;
		C1DisplayColumn displayColumn = this.DisplayColumns[col];
		bool flag = !this.IsRelationColumn(col);
		bool result;
		if (flag)
		{
			result = false;
		}
		else
		{
			int num;
			int num2;
			this.GetBandRange(row, col, out num2, out num);
			HierarchyRow hierarchyRow = this.Rows[num2] as HierarchyRow;
			int level = displayColumn.m_dataCol.Level;
			int num3 = level + 1;
			bool flag2 = num3 > this.Grid.GetMaxChildLevel();
			if (flag2)
			{
				result = false;
			}
			else
			{
				// A child count lookup that throws counts as no children, so the cell shows no
				// icon instead of failing during paint or hit tests.
				try
				{
					num = this.Grid.GetChildRowCount(hierarchyRow.KeyValues, num3);
				}
				catch
				{
					num = 0;
				}
				bool flag3 = num > 0;
				if (flag3)
				{
					collapsed = !hierarchyRow.IsExpanded(num3);
					result = true;
				}
				else
				{
					result = false;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// A band cell is blank when its column is deeper than the line and that level is not open on
	/// the line. E.g. a top-level line with level 1 closed hides its level-1 columns.
	/// </summary>
	internal virtual bool IsBandHidden(int row, int col)
	{
		C1DisplayColumn displayColumn = this.DisplayColumns[col];
		HierarchyRow hierarchyRow = this.Rows[row] as HierarchyRow;
		bool flag = hierarchyRow != null;
		if (flag)
		{
			int level = displayColumn.m_dataCol.Level;
			bool flag2 = level > hierarchyRow.Depth && !hierarchyRow.IsExpanded(level);
			if (flag2)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Reads row as a top-level index: returns the first line at or after that position whose
	/// key[0] equals it, else the line at that position.
	/// </summary>
	internal HierarchyRow FindBandRow(int row)
	{
		for (int i = row; i < this.RowCount; i++)
		{
			HierarchyRow hierarchyRow = this.Rows[i] as HierarchyRow;
			bool flag = hierarchyRow != null && hierarchyRow.KeyValues[0] == row;
			if (flag)
			{
				return hierarchyRow;
			}
		}
		return this.Rows[row] as HierarchyRow;
	}

	/// <summary>
	/// Deletes a line and every line after it that shares its key at its own depth, then renumbers.
	/// Later lines at that depth or deeper get that key lowered by one, so sibling positions stay
	/// contiguous, and the scan ends at the first shallower line. E.g. removing top-level 2 deletes
	/// all lines with key[0] 2 and shifts 3 and 4 to 2 and 3. base.DeleteBandAt does each removal
	/// so this class's override is not re-entered, and every view is refreshed afterwards.
	/// </summary>
	internal virtual void RemoveBandRows(HierarchyRow row)
	{
		int depth = row.Depth;
		int num = row.KeyValues[depth];
		int num2 = this.Rows.IndexOfRow(row);
		for (int i = num2; i < this.RowCount; i++)
		{
			row = (this.Rows[i] as HierarchyRow);
			bool flag = row != null;
			if (flag)
			{
				bool flag2 = num == row.KeyValues[depth];
				if (flag2)
				{
					base.DeleteBandAt(i);
					i--;
				}
				else
				{
					bool flag3 = row.Depth < depth;
					if (flag3)
					{
						break;
					}
					row.KeyValues[depth]--;
				}
			}
		}
		this.Grid.RefreshViews();
	}

	/// <summary>
	/// The index passed is read as a top-level index through FindBandRow.
	/// </summary>
	internal override void DeleteBandAt(int row)
	{
		HierarchyRow hierarchyRow = this.FindBandRow(row);
		this.RemoveBandRows(hierarchyRow);
	}

	/// <summary>
	/// Acts only when exactly one line is selected. The level deleted is the line's depth, or the
	/// level of the selected columns when any are selected. If the first and last selected columns
	/// have different levels, nothing is deleted. The grid removes the record addressed by the
	/// line's keys at that level.
	/// </summary>
	protected internal override void DeleteRows()
	{
		bool flag = this.Grid.SelectedRows.Count != 1;
		if (!flag)
		{
			HierarchyRow hierarchyRow = this.Rows[this.Grid.SelectedRows[0]] as HierarchyRow;
			bool flag2 = hierarchyRow != null;
			if (flag2)
			{
				int depth = hierarchyRow.Depth;
				int count = this.Grid.SelectedCols.Count;
				bool flag3 = count > 0;
				if (flag3)
				{
					depth = this.Grid.SelectedCols[0].Level;
					bool flag4 = depth != this.Grid.SelectedCols[count - 1].Level;
					if (flag4)
					{
						return;
					}
				}
				int num = this.Grid.SelectedRows[0];
				HierarchyRow selectedRow = this.Rows[num] as HierarchyRow;
				bool flag5 = selectedRow != null;
				if (flag5)
				{
					this.Grid.DeleteRowAt(selectedRow.KeyValues, depth);
				}
			}
		}
	}

	/// <summary>
	/// A merge never extends into a blank band cell, and for a child-level column only lines under
	/// the same parent key at the level above may merge. E.g. a level-2 column does not merge lines
	/// whose key[1] differ. Remaining cases are decided by base on the text.
	/// </summary>
	protected internal override bool shouldMerge(string text, int rowId, int colIndex, int r)
	{
		bool flag = this.IsBandHidden(rowId + r, colIndex);
		bool result;
		if (flag)
		{
			result = false;
		}
		else
		{
			int num = this.DisplayColumns[colIndex].m_dataCol.Level;
			bool flag2 = num > 0;
			if (flag2)
			{
				num--;
				bool flag3 = ((HierarchyRow)this.Rows[rowId]).KeyValues[num] != ((HierarchyRow)this.Rows[rowId + r]).KeyValues[num];
				if (flag3)
				{
					result = false;
					return result;
				}
			}
			result = base.shouldMerge(text, rowId, colIndex, r);
		}
		return result;
	}

	/// <summary>
	/// Bounds start at the owner line's rectangle, then grow by the height plus grid line width of
	/// each span line after row, stopping at the last line. A height of -1 counts as ScrollOffset.
	/// </summary>
	public override Rectangle GetCellBounds(int row, int col)
	{
		int span;
		int rootRow;
		this.GetSpanRange(row, col, out rootRow, out span);
		Rectangle rect = base.GetCellBounds(rootRow, col);
		bool flag = this.CanExpandCell(row, col);
		if (flag)
		{
			span = 0;
		}
		for (int i = 1; i <= span; i++)
		{
			bool flag2 = row + i >= this.RowCount;
			if (flag2)
			{
				break;
			}
			int num2 = this.Rows[row + i].Height;
			bool flag3 = num2 == -1;
			if (flag3)
			{
				num2 = this.ScrollOffset;
			}
			rect.Height += num2 + this.GridLineStyle.Width;
		}
		return rect;
	}

	/// <summary>
	/// In hierarchical mode, when the current cell shows an expand icon, its editor rectangle is
	/// moved right and narrowed by the width of bjw so the editor does not cover the icon.
	/// </summary>
	internal override Rectangle GetCellRectangle(Style style)
	{
		Rectangle result = base.GetCellRectangle(style);
		bool flag = this.FlatRows;
		if (!flag)
		{
			bool flag2 = this.ShowExpandIcons && this.CanExpandRow(this.CurrentRow, this.CurrentColumn);
			if (flag2)
			{
				int width = this.bjw.Width;
				result = new Rectangle(result.Left + width, result.Top, result.Width - width, result.Height);
			}
		}
		return result;
	}

	/// <summary>
	/// Scrolls to the first line at or after row whose key[0] equals row; negative values do
	/// nothing.
	/// </summary>
	internal override void SelectBandRow(int row, bool select = false)
	{
		bool flag = row < 0;
		if (!flag)
		{
			int num = row;
			while (num < this.RowCount)
			{
				HierarchyRow hierarchyRow = this.Rows[num] as HierarchyRow;
				bool flag2 = hierarchyRow != null && hierarchyRow.KeyValues[0] == row;
				if (flag2)
				{
					this.ScrollToRow(num, false);
					break;
				}
				num++;
			}
		}
	}

	/// <summary>
	/// In hierarchical mode a pending edit must close before the current cell moves, and a target
	/// inside a spanned cell is redirected to its owner line. A line change first asks the grid to
	/// make the keyed record current at the column's level, inside a hierarchy update that is ended
	/// only if this call began it. If the grid refuses, the old line is kept and no RowColChange is
	/// raised. Any change clears the pending edit, repaints, and raises RowColChange with the
	/// previous line and column; the line is passed as 0 when arh is set.
	/// </summary>
	internal override void SetCurrentCell(int row, int col, bool select = true)
	{
		bool flag = this.FlatRows;
		if (flag)
		{
			base.SetCurrentCell(row, col, true);
		}
		else
		{
			bool flag2 = !this.ExitEdit();
			if (!flag2)
			{
				int rootRow;
				int span;
				bool flag3 = !this.GetSpanRange(row, col, out rootRow, out span);
				if (flag3)
				{
					row = rootRow;
				}
				int num = this.CurrentRow;
				int num2 = this.CurrentColumn;
				bool flag4 = false;
				bool flag5 = this.CurrentColumn != col && this.CanSelectColumn(col);
				if (flag5)
				{
					flag4 = true;
					int num3 = this.CurrentColumn;
					this.CurrentColumn = col;
					this.InvalidateColumn(col);
					this.InvalidateColumn(num3);
				}
				bool flag6 = row != this.CurrentRow && this.CanSelectColumn(col);
				if (flag6)
				{
					flag4 = true;
					bool atLastRow = this.IsPastLastRow(row);
					int level = this.DisplayColumns[col].m_dataCol.Level;
					HierarchyRow hierarchyRow = this.Rows[row] as HierarchyRow;
					bool flag7 = hierarchyRow != null;
					if (flag7)
					{
						bool wasUpdating = this.Grid.IsHierarchyUpdating;
						this.Grid.BeginHierarchyUpdate();
						try
						{
							bool flag8 = !this.Grid.MakeRowCurrent(hierarchyRow.KeyValues, level);
							if (flag8)
							{
								this.CurrentRow = num;
								return;
							}
						}
						finally
						{
							if (!wasUpdating)
							{
								this.Grid.EndHierarchyUpdate();
							}
						}
					}
					this.CurrentRow = row;
					if (atLastRow)
					{
						this.CurrentRow = this.RowCount - 1;
					}
				}
				bool flag9 = flag4;
				if (flag9)
				{
					this.Grid.PendingEditSpec = null;
					this.InvalidateCellMove(num, this.CurrentRow, num2, this.CurrentColumn);
					RowColChangeEventArgs changeArgs = new RowColChangeEventArgs(this.arh ? 0 : num, num2);
					this.Grid.OnRowColChange(changeArgs);
				}
			}
		}
	}

	/// <summary>
	/// Hierarchical mode refuses a commit on an empty split or on a blank band cell.
	/// </summary>
	internal override bool CanCommitRow()
	{
		bool arg = this.FlatRows;
		bool result;
		if (arg)
		{
			result = true;
		}
		else
		{
			bool flag = this.Rows.Count == 0;
			if (flag)
			{
				result = false;
			}
			else
			{
				bool flag2 = this.IsBandHidden(this.CurrentRow, this.CurrentColumn);
				if (flag2)
				{
					result = false;
				}
				else
				{
					result = base.CanCommitRow();
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Values are fetched through the line's key path, not by line index.
	/// </summary>
	internal override object GetCellValue(int row, C1DisplayColumn col)
	{
		HierarchyRow hierarchyRow = this.Rows[row] as HierarchyRow;
		bool flag = hierarchyRow != null;
		object result;
		if (flag)
		{
			result = this.Grid.GetData(hierarchyRow.KeyValues, col.m_dataCol, -1);
		}
		else
		{
			result = null;
		}
		return result;
	}

	/// <summary>
	/// A line past the end yields an empty string rather than null, so callers that call ToString
	/// on the result, such as PaintCell and GetRowHash, still get text.
	/// </summary>
	public override object GetData(int row, C1DisplayColumn col, int visibleRow = -1)
	{
		bool flag = row >= this.Rows.Count;
		object result;
		if (flag)
		{
			result = string.Empty;
		}
		else
		{
			HierarchyRow hierarchyRow = this.Rows[row] as HierarchyRow;
			bool flag2 = hierarchyRow != null;
			if (flag2)
			{
				result = base.GetData(row, hierarchyRow.KeyValues, col);
			}
			else
			{
				result = null;
			}
		}
		return result;
	}

	/// <summary>
	/// Same as GetData, but takes a data column and resolves its display column.
	/// </summary>
	internal object GetDataForColumn(int row, C1DataColumn col)
	{
		HierarchyRow hierarchyRow = this.Rows[row] as HierarchyRow;
		bool flag = hierarchyRow != null;
		object result;
		if (flag)
		{
			result = base.GetData(row, hierarchyRow.KeyValues, this.DisplayColumns[col]);
		}
		else
		{
			result = null;
		}
		return result;
	}

	/// <summary>
	/// A successful write to a column whose RelationState is Parent rebuilds the child band one
	/// level down through RefreshChildRow.
	/// </summary>
	internal override bool SetCellValue(int row, C1DisplayColumn col, object value)
	{
		HierarchyRow hierarchyRow = this.Rows[row] as HierarchyRow;
		bool flag = hierarchyRow != null;
		bool result;
		if (flag)
		{
			bool flag2 = base.SetCellValueByKeys(hierarchyRow.KeyValues, col, value);
			bool flag3 = flag2 && col.m_dataCol.RelationState == RelationState.Parent;
			if (flag3)
			{
				this.RefreshChildRow(new ChildViewRef(hierarchyRow, col.m_dataCol.Level + 1));
			}
			result = flag2;
		}
		else
		{
			result = false;
		}
		return result;
	}

	internal override int ColumnCount
	{
		get
		{
			bool flag = this.DisplayColumns == null;
			int result;
			if (flag)
			{
				result = 0;
			}
			else
			{
				result = this.DisplayColumns.Count;
			}
			return result;
		}
	}

	/// <summary>
	/// Requires Rows to be set.
	/// </summary>
	internal override int RowCount
	{
		get
		{
			return this.Rows.Count;
		}
	}

	/// <summary>
	/// In hierarchical mode the edit is recorded as a ColumnEditSpec for the edit column. The old
	/// text comes from the editor's t and the new text from the editor value, which falls back to t
	/// when empty. With commit true the grid first begins an edit at the line's keys, and the
	/// pending edit is committed for the current line; with false it only stays pending.
	/// </summary>
	internal override void CommitEditorValue(bool commit = true)
	{
		bool flag = !this.FlatRows && this.IsEditing && this.Rows.Count > this.CurrentRow;
		if (flag)
		{
			HierarchyRow hierarchyRow = this.Rows[this.CurrentRow] as HierarchyRow;
			bool flag2 = hierarchyRow != null;
			if (flag2)
			{
				C1DataColumn m_dataCol = this.DisplayColumns[this.EditCell.X].m_dataCol;
				if (commit)
				{
					this.Grid.BeginEditAt(hierarchyRow.KeyValues, m_dataCol);
				}
				string t = this.CellEditor.t;
				string text = this.CellEditor.C1EditorGetValue().ToString();
				bool flag4 = text.Length < 1;
				if (flag4)
				{
					text = t;
				}
				this.Grid.PendingEditSpec = new ColumnEditSpec(m_dataCol, t, text);
				if (commit)
				{
					this.CommitPendingEdit(this.CurrentRow);
				}
			}
		}
		else
		{
			base.CommitEditorValue(commit);
		}
	}

	/// <summary>
	/// A click on the expand icon toggles the band instead of being passed on. The icon box is the
	/// top-left of the cell's bounds, as wide as bjw and as tall as bjw plus one grid line. A click
	/// on the top line of a band whose owner is scrolled off first scrolls the owner to the top, so
	/// the toggle targets the owner.
	/// </summary>
	internal override void HandleMouseClick(MouseEventArgs e)
	{
		int row = -1;
		int num;
		Point location = new Point(e.X, e.Y);
		this.LastMouseClient = location;
		bool flag = this.TryGetColumnAtX(location, out num) && base.TryGetHeadingAtPoint(location, out row) && this.ShowExpandIcons && this.CanExpandRow(row, num);
		if (flag)
		{
			Rectangle iconRect = this.GetCellBounds(row, num);
			iconRect.Width = this.bjw.Width;
			iconRect.Height = this.bjw.Height + this.GridLineStyle.Width;
			bool flag3 = iconRect.Contains(location);
			if (flag3)
			{
				int rootRow = row;
				int span;
				bool flag4 = row == this.GetTopRowIndex() && !this.GetBandRange(row, num, out rootRow, out span);
				if (flag4)
				{
					row = rootRow;
					this.SetTopRow(row);
				}
				this.ToggleRowExpansion(row, num, true);
				return;
			}
		}
		base.HandleMouseClick(e);
	}

	/// <summary>
	/// One-shot: the first check after ToggleRowExpansion clears suppressClick and returns false
	/// without asking base.
	/// </summary>
	internal override bool HandleClickSuppression(Point point)
	{
		bool flag = !this.suppressClick;
		bool result;
		if (flag)
		{
			result = base.HandleClickSuppression(point);
		}
		else
		{
			this.suppressClick = false;
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Blank band cells are filled with the grid's background. Other cells get their style
	/// background unless it is already painted. Expandable cells also get an expand icon in the
	/// top-left, with the content rectangle moved right by the icon width. Content comes from owner
	/// drawing or the default drawing. A handled owner draw returns after drawing the borders, so
	/// the marquee step is skipped. Otherwise the marquee is flagged on the current line when not
	/// editing: on every cell with a dotted row border, else only on the current column.
	/// </summary>
	internal override void PaintCell(PaintEventArgs paintArgs, int row, int col)
	{
		C1DisplayColumn displayColumn = this.DisplayColumns[col];
		bool flag = displayColumn != null && displayColumn.Visible;
		if (flag)
		{
			Rectangle cellRect = this.GetCellBounds(row, col);
			bool flag2 = !paintArgs.ClipRectangle.IntersectsWith(cellRect);
			if (!flag2)
			{
				bool flag3 = this.IsBandHidden(row, col);
				if (flag3)
				{
					using (SolidBrush brush = new SolidBrush(this.Grid.BackColor))
					{
						paintArgs.Graphics.FillRectangle(brush, cellRect);
					}
				}
				else
				{
					Rectangle rect = cellRect;
					bool hasError = this.HasColError(row, displayColumn.DataColumn);
					string text = this.GetData(row, displayColumn, -1).ToString();
					Rectangle rect2 = this.GetCellRect(row, col);
					Style cellStyle = this.GetCellStyle(row, col, text, false);
					bool collapsed = true;
					bool flag5 = !this.CellBackgroundPainted;
					if (flag5)
					{
						using (SolidBrush backBrush = new SolidBrush(cellStyle.BackColor))
						{
							paintArgs.Graphics.FillRectangle(backBrush, cellRect);
						}
					}
					bool flag6 = this.ShowExpandIcons && this.CanExpandRow(row, col, out collapsed);
					if (flag6)
					{
						rect.Y += this.GridLineStyle.Width;
						rect.Width = this.bjw.Width;
						rect.Height = this.bjw.Height;
						this.DrawExpandIcon(paintArgs.Graphics, cellStyle, rect, !collapsed);
						rect2.X += this.bjw.Width;
						rect2.Width -= this.bjw.Width;
					}
					bool ownerDraw = displayColumn.OwnerDraw;
					if (ownerDraw)
					{
						int splitIndex = this.Grid.Splits.IndexOf(this);
						OwnerDrawCellEventArgs ownerArgs = new OwnerDrawCellEventArgs(paintArgs.Graphics, rect2, splitIndex, row, col, text, cellStyle, displayColumn);
						this.Grid.OnOwnerDrawCell(ownerArgs);
						bool handled = ownerArgs.Handled;
						if (handled)
						{
							this.DrawCell(paintArgs, cellRect, displayColumn);
							return;
						}
					}
					this.DrawCellContent(paintArgs.Graphics, cellStyle, rect2, row, col, text, hasError);
				}
				this.DrawCell(paintArgs, cellRect, displayColumn);
				bool flag7 = !this.IsEditing && row == this.CurrentRow;
				if (flag7)
				{
					bool flag8 = this.Marquee == MarqueeEnum.DottedRowBorder || col == this.CurrentColumn;
					if (flag8)
					{
						this.MarqueeVisible = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Paints frozen columns clipped to the frozen area, then scrollable columns clipped to the
	/// scrollable bounds. The top visible line paints every column, so a band cell whose owner is
	/// scrolled off still shows. Other lines paint only columns at their depth or deeper. Hidden
	/// lines and columns with custom state are skipped, and a cell that throws is skipped so the
	/// rest still paint.
	/// </summary>
	internal override void PaintRows(PaintEventArgs paintArgs)
	{
		int firstColumn = this.GetFirstVisibleColumn(false);
		bool flag = firstColumn < 0 || this.Rows.Count == 0;
		if (!flag)
		{
			this.ClipDataRect(paintArgs);
			for (int i = this.GetTopRowIndex(); i <= this.GetBottomRowIndex(); i++)
			{
				bool visible = this.Rows[i].Visible;
				if (visible)
				{
					bool flag2 = base.LastFrozenColumn > -1;
					if (flag2)
					{
						paintArgs.Graphics.SetClip(this.FrozenDataRect);
						for (int j = 0; j <= base.LastFrozenColumn; j++)
						{
							bool flag3 = i <= this.GetTopRowIndex() || this.IsCellVisibleInRow(i, j);
							if (flag3)
							{
								bool hasCustomState = this.DisplayColumns[j].HasCustomState;
								if (!hasCustomState)
								{
									try
									{
										this.PaintCell(paintArgs, i, j);
									}
									catch
									{
									}
								}
							}
						}
					}
					paintArgs.Graphics.SetClip(this.ScrollableBounds);
					for (int k = firstColumn; k <= this.FindLastVisibleColumn(false); k++)
					{
						bool flag4 = i <= this.GetTopRowIndex() || this.IsCellVisibleInRow(i, k);
						if (flag4)
						{
							bool hasCustomState2 = this.DisplayColumns[k].HasCustomState;
							if (!hasCustomState2)
							{
								try
								{
									this.PaintCell(paintArgs, i, k);
								}
								catch
								{
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// -1 marks the cache empty. The top line is the first visible line whose pixel range contains
	/// the top edge of the scrollable area, or 0 when none does.
	/// </summary>
	internal override int GetTopRowIndex()
	{
		bool flag = this.CachedTopRow != -1;
		int result;
		if (flag)
		{
			result = this.CachedTopRow;
		}
		else
		{
			this.CachedTopRow = 0;
			for (int i = 0; i < this.RowCount; i++)
			{
				bool visible = this.Rows[i].Visible;
				if (visible)
				{
					int num = this.GetRowTop(i);
					bool flag2 = this.ScrollableBounds.Top >= num && this.ScrollableBounds.Top < num + this.GetRowPixelHeight(i);
					if (flag2)
					{
						this.CachedTopRow = i;
						break;
					}
				}
			}
			result = this.CachedTopRow;
		}
		return result;
	}

	/// <summary>
	/// Scans from the top line and keeps the last visible line seen, stopping at the first one that
	/// reaches the bottom edge. If none reaches it, the last visible line is kept.
	/// </summary>
	internal override int GetBottomRowIndex()
	{
		bool flag = this.CachedBottomRow != -1;
		int result;
		if (flag)
		{
			result = this.CachedBottomRow;
		}
		else
		{
			this.CachedBottomRow = this.GetTopRowIndex();
			for (int i = this.CachedBottomRow; i < this.RowCount; i++)
			{
				bool visible = this.Rows[i].Visible;
				if (visible)
				{
					this.CachedBottomRow = i;
					int num = this.GetRowTop(i);
					bool flag2 = num <= this.ScrollableBounds.Bottom && num + this.GetRowPixelHeight(i) >= this.ScrollableBounds.Bottom;
					if (flag2)
					{
						this.CachedBottomRow = i;
						break;
					}
				}
			}
			result = this.CachedBottomRow;
		}
		return result;
	}

	/// <summary>
	/// Runs only when IsKeyAllowed(Keys.Up) is false. Steps up past hidden lines, and moves and
	/// scrolls only when it lands on a visible line.
	/// </summary>
	internal override void MoveUp()
	{
		bool flag = this.IsKeyAllowed(Keys.Up);
		if (!flag)
		{
			int num = this.CurrentRow;
			bool flag2 = num > 0;
			if (flag2)
			{
				do
				{
					num--;
				}
				while (num > 0 && !this.Rows[num].Visible);
				bool flag4 = num >= 0 && this.Rows[num].Visible;
				if (flag4)
				{
					this.SetCurrentCell(num, this.CurrentColumn);
					this.ScrollToRow(num, false);
				}
			}
		}
	}

	internal override void MoveDown()
	{
		bool flag = this.IsKeyAllowed(Keys.Down);
		if (!flag)
		{
			bool flag2 = this.CurrentRow >= this.RowCount - 1;
			if (!flag2)
			{
				int num = this.CurrentRow;
				int rootRow;
				int num2;
				bool flag3 = this.GetBandRange(num, this.CurrentColumn, out rootRow, out num2);
				if (flag3)
				{
					num += num2;
				}
				else
				{
					num = rootRow + num2;
				}
				do
				{
					num++;
				}
				while (num < this.RowCount && !this.Rows[num].Visible);
				bool flag4 = num < this.RowCount && this.Rows[num].Visible;
				if (flag4)
				{
					this.SetCurrentCell(num, this.CurrentColumn);
					this.ScrollToRow(num, false);
				}
			}
		}
	}

	/// <summary>
	/// When base leaves the current line unchanged, MoveDown is called twice.
	/// </summary>
	internal override void AdvanceRow()
	{
		int num = this.CurrentRow;
		base.AdvanceRow();
		bool flag = num == this.CurrentRow;
		if (flag)
		{
			this.MoveDown();
			this.MoveDown();
		}
	}

	/// <summary>
	/// Column visibility or width may have changed, so each level's relation column is recomputed.
	/// </summary>
	internal override void RefreshRelations()
	{
		base.RefreshRelations();
		this.UpdateRelationFlags();
	}

	internal override void RefreshBands()
	{
		base.RefreshBands();
		this.UpdateRelationFlags();
	}

	internal override void HandleRowMouseUp(object sender, MouseEventArgs e)
	{
		base.HandleRowMouseUp(sender, e);
		this.UpdateRelationFlags();
		this.RefreshLayout();
	}

	/// <summary>
	/// Deepest child level reported by the grid.
	/// </summary>
	internal int MaxLevel
	{
		get
		{
			return this.Grid.GetMaxChildLevel();
		}
	}

	/// <summary>
	/// Records whether a level is open for the line with the given hash, creating the level's
	/// dictionary on first use. Calls made while IsFiltering is set are ignored, so the opening and
	/// closing done during filtering, and the replay in ApplyFilterStates, leave recorded states
	/// unchanged.
	/// </summary>
	private void SetExpansionState(int level, string rowKey, bool expanded)
	{
		bool flag = this.IsFiltering;
		if (!flag)
		{
			Dictionary<string, bool> value = null;
			bool flag2 = !this.expansionStates.ContainsKey(level);
			if (flag2)
			{
				value = new Dictionary<string, bool>();
				this.expansionStates.Add(level, value);
			}
			else
			{
				value = this.expansionStates[level];
			}
			bool flag3 = value.ContainsKey(rowKey);
			if (flag3)
			{
				value[rowKey] = expanded;
			}
			else
			{
				value.Add(rowKey, expanded);
			}
		}
	}

	/// <summary>
	/// Builds an identity for a line from its content. The text of every display column is
	/// concatenated (null values add nothing), hashed with MD5 over UTF-8, and written as 32
	/// uppercase hex digits. The key survives lines moving during filtering, but lines with
	/// identical values share one key.
	/// </summary>
	private string GetRowHash(int row)
	{
		string text = string.Empty;
		bool flag = this.DisplayColumns.Count > 0;
		if (flag)
		{
			for (int i = 0; i < this.DisplayColumns.Count; i++)
			{
				object value = this.GetData(row, this.DisplayColumns[i], -1);
				text += value?.ToString();
			}
		}
		string result;
		using (MD5 md = MD5.Create())
		{
			byte[] array = md.ComputeHash(Encoding.UTF8.GetBytes(text));
			text = string.Empty;
			foreach (byte b in array)
			{
				text += b.ToString("X2");
			}
			result = text;
		}
		return result;
	}

	/// <summary>
	/// For each child level 1 to MaxLevel: when a is false, a non-empty filter expression for the
	/// level is stored, then the child filter is removed from every line at that level so all child
	/// lines become reachable.
	/// </summary>
	internal void SaveColumnValues(bool a = false)
	{
		this.savedColumnValues.Clear();
		for (int i = 1; i <= this.MaxLevel; i++)
		{
			bool flag = !a;
			if (flag)
			{
				string text = base.LevelFilterExpression(i);
				bool flag2 = text != "";
				if (flag2)
				{
					ColumnValue columnValue = new ColumnValue(i, text);
					bool flag3 = columnValue.IsValid();
					if (flag3)
					{
						this.savedColumnValues.Add(columnValue);
					}
				}
			}
			for (int j = 0; j < this.RowCount; j++)
			{
				HierarchyRow hierarchyRow = this.Rows[j] as HierarchyRow;
				bool flag4 = hierarchyRow != null;
				if (flag4)
				{
					this.Grid.SetChildFilter(hierarchyRow.KeyValues, i, "");
				}
			}
		}
	}

	/// <summary>
	/// Reapplies to every line the first saved expression for each child level; levels with none
	/// stay unfiltered. The saved list is then emptied, so each save is used by one restore.
	/// </summary>
	internal void RestoreColumnValues()
	{
		for (int i = 1; i <= this.MaxLevel; i++)
		{
			string text = "";
			foreach (ColumnValue columnValue in this.savedColumnValues)
			{
				bool flag = columnValue.ColumnIndex == i;
				if (flag)
				{
					text = columnValue.Text;
					break;
				}
			}
			bool flag2 = text != "";
			if (flag2)
			{
				for (int j = 0; j < this.RowCount; j++)
				{
					HierarchyRow hierarchyRow = this.Rows[j] as HierarchyRow;
					bool flag3 = hierarchyRow != null;
					if (flag3)
					{
						this.Grid.SetChildFilter(hierarchyRow.KeyValues, i, text);
					}
				}
			}
		}
		this.savedColumnValues.Clear();
	}

	/// <summary>
	/// Brings open and closed bands back in line with the recorded states. For each line and child
	/// level it finds the relation column one level up. When that cell can expand and is drawn on
	/// the line, the line's hash is looked up, and a missing hash is recorded as closed. The band
	/// is toggled when the recorded value equals collapsed: recorded open but closed now, or
	/// recorded closed but open now. A toggle sets the change flag that keeps the outer loop
	/// running. After a band closes, the remaining levels of that line are skipped.
	/// </summary>
	internal void ApplyFilterStates()
	{
		bool flag = true;
		int num = 0;
		while (flag)
		{
			flag = false;
			while (num < this.RowCount)
			{
				bool flag2 = true;
				for (int i = 1; i <= this.MaxLevel; i++)
				{
					int columnIndex = this.FindDisplayColumnForLevel(i - 1);
					bool flag3 = this.CanExpandRow(num, columnIndex, out flag2) && this.IsCellVisibleInRow(num, columnIndex);
					if (flag3)
					{
						bool flag4 = false;
						bool flag5 = this.expansionStates.ContainsKey(i);
						if (flag5)
						{
							Dictionary<string, bool> dictionary = this.expansionStates[i];
							string key = this.GetRowHash(num);
							bool flag6 = !dictionary.ContainsKey(key);
							if (flag6)
							{
								dictionary.Add(key, flag4);
							}
							bool flag7 = dictionary[key] == flag2 && !flag4;
							if (flag7)
							{
								this.SetBandExpanded(num, columnIndex, false);
								this.EditCell2(num, columnIndex);
								flag = true;
								bool flag8 = !flag2;
								if (flag8)
								{
									break;
								}
							}
						}
					}
				}
				num++;
			}
		}
	}

	/// <summary>
	/// Records each line's open state at every level 0 to MaxLevel under its hash, and sets
	/// SnapshotTaken so the filter list builders capture only once. Those callers run this before
	/// setting IsFiltering, since SetExpansionState ignores calls while filtering.
	/// </summary>
	internal void CaptureExpansionStates()
	{
		for (int i = 0; i < this.RowCount; i++)
		{
			HierarchyRow hierarchyRow = this.Rows[i] as HierarchyRow;
			bool flag = hierarchyRow != null;
			if (flag)
			{
				for (int j = 0; j <= this.MaxLevel; j++)
				{
					bool expanded = hierarchyRow.IsExpanded(j);
					this.SetExpansionState(j, this.GetRowHash(i), expanded);
				}
			}
		}
		this.SnapshotTaken = true;
	}

	/// <summary>
	/// Makes every line visible, then hides lines whose text is empty in any column that has a
	/// filter expression and no blank value. E.g. with a filter on column 2 that has no blank
	/// value, a line whose column-2 text is empty is hidden.
	/// </summary>
	internal void ApplyVisibilityFilter()
	{
		int x = this.RowCount;
		for (int i = 0; i < x; i++)
		{
			this.Rows[i].Visible = true;
		}
		for (int j = 0; j < this.DisplayColumns.Count; j++)
		{
			bool flag = !string.IsNullOrEmpty(this.DisplayColumns[j].GetFilterExpression()) && !this.DisplayColumns[j].m_dataCol.HasBlankValue;
			if (flag)
			{
				for (int k = 0; k < this.RowCount; k++)
				{
					bool flag2 = string.IsNullOrEmpty(this.GetData(k, this.DisplayColumns[j], -1).ToString());
					if (flag2)
					{
						this.Rows[k].Visible = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Refilters with notifications off and the vertical scroll bar disabled meanwhile.
	/// CollapseAllLevel toggles each expandable band that is still closed, at levels 0 to
	/// MaxLevel-1, so the child lines exist. Child filters are then cleared and reapplied line by
	/// line, recorded expansion states are replayed, and empty filtered lines are hidden. The
	/// current line returns to 0 if it fell past the end.
	/// </summary>
	internal override void ReapplyFilters(bool reset = false, bool notify = false)
	{
		base.ReapplyFilters(reset, false);
		bool flag = this.VScrollBar != null && this.VScrollBar.Bar.Created;
		if (flag)
		{
			this.VScrollBar.Bar.Enabled = false;
		}
		this.IsFiltering = true;
		for (int i = 0; i < this.MaxLevel; i++)
		{
			this.CollapseAllLevel(i);
		}
		this.SaveColumnValues(false);
		this.RestoreColumnValues();
		this.ApplyFilterStates();
		this.ApplyVisibilityFilter();
		bool flag2 = this.VScrollBar != null && this.VScrollBar.Bar.Created;
		if (flag2)
		{
			this.VScrollBar.Bar.Enabled = true;
		}
		this.IsFiltering = false;
		bool flag3 = this.CurrentRow >= this.Rows.Count;
		if (flag3)
		{
			this.CurrentRow = 0;
		}
		this.RefreshLayout();
	}

	/// <summary>
	/// ExpandAllLevel toggles every line whose band at the column's level is open, so those bands
	/// close before base handles the column change.
	/// </summary>
	internal override void OnDisplayColumnChanged(int col)
	{
		C1DataColumn dataColumn = this.DisplayColumns[col].m_dataCol;
		this.ExpandAllLevel(dataColumn.Level);
		base.OnDisplayColumnChanged(col);
	}

	internal override void AddOrRemoveRow(bool add)
	{
	}

	/// <summary>
	/// Level of a visible relation column, or -1 otherwise; passed to the band events.
	/// </summary>
	internal int GetBandLevel(int colIndex)
	{
		C1DisplayColumn displayColumn = this.DisplayColumns[colIndex];
		bool flag = displayColumn.Visible && this.IsRelationColumn(colIndex);
		int result;
		if (flag)
		{
			result = displayColumn.m_dataCol.Level;
		}
		else
		{
			result = -1;
		}
		return result;
	}

	/// <summary>
	/// First relation column at the given level, or -1 when the level has none.
	/// </summary>
	internal int FindDisplayColumnForLevel(int level)
	{
		for (int i = 0; i < this.ColumnCount; i++)
		{
			C1DisplayColumn displayColumn = this.DisplayColumns[i];
			bool flag = this.IsRelationColumn(i) && level == displayColumn.m_dataCol.Level;
			if (flag)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// True when the current line has an open band at that level's relation column.
	/// </summary>
	internal bool CanExpandLevel(int level)
	{
		bool flag;
		int row = this.CurrentRow;
		int num = this.FindDisplayColumnForLevel(level);
		return num >= 0 && this.CanExpandRow(row, num, out flag) && !flag;
	}

	/// <summary>
	/// From row to the end, toggles every line whose next level is open, which closes those bands.
	/// RowCount is re-read each step because closing removes lines. Returns false when the level
	/// has no relation column or the split is empty.
	/// </summary>
	internal bool ExpandLevelRows(int level, int row)
	{
		int num = this.FindDisplayColumnForLevel(level);
		bool flag = num < 0 || this.RowCount == 0;
		bool result;
		if (flag)
		{
			result = false;
		}
		else
		{
			while (row < this.RowCount)
			{
				HierarchyRow hierarchyRow = this.Rows[row] as HierarchyRow;
				bool flag3 = hierarchyRow != null && hierarchyRow.IsExpanded(level + 1);
				if (flag3)
				{
					this.ToggleRowExpansion(row, num, false);
				}
				row++;
			}
			this.RefreshLayout();
			result = true;
		}
		return result;
	}

	internal bool ExpandAllLevel(int level)
	{
		return this.ExpandLevelRows(level, 0);
	}

	/// <summary>
	/// From row to the end, toggles every line that can expand and is closed, which opens its band.
	/// The inserted child lines are visited next, but CanExpandRow resolves them to their already
	/// open owner, so they are not toggled again.
	/// </summary>
	internal bool CollapseLevelRows(int level, int row)
	{
		int num = this.FindDisplayColumnForLevel(level);
		bool flag = num < 0 || this.RowCount == 0;
		bool result;
		if (flag)
		{
			result = false;
		}
		else
		{
			bool flag2;
			while (row < this.RowCount)
			{
				bool flag3 = this.CanExpandRow(row, num, out flag2);
				if (flag3)
				{
					flag3 = flag2;
					if (flag3)
					{
						this.ToggleRowExpansion(row, num, false);
					}
				}
				row++;
			}
			this.RefreshLayout();
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Opens and selects one line's band at the given level, only when it can expand and is closed.
	/// </summary>
	public override void ExpandHierarchicalRow(int level, int row)
	{
		int num = this.FindDisplayColumnForLevel(level);
		bool flag = num < 0 || this.RowCount == 0;
		if (!flag)
		{
			bool flag2;
			bool flag3 = this.CanExpandRow(row, num, out flag2);
			if (flag3)
			{
				flag3 = flag2;
				if (flag3)
				{
					this.ToggleRowExpansion(row, num, true);
				}
			}
		}
	}

	/// <summary>
	/// Closes and selects one line's band, only when its next level is open.
	/// </summary>
	public override void CollapseHierarchicalRow(int level, int row)
	{
		int num = this.FindDisplayColumnForLevel(level);
		bool flag = num < 0 || this.RowCount == 0;
		if (!flag)
		{
			HierarchyRow hierarchyRow = this.Rows[row] as HierarchyRow;
			bool flag2 = hierarchyRow != null && hierarchyRow.IsExpanded(level + 1);
			if (flag2)
			{
				this.ToggleRowExpansion(row, num, true);
			}
		}
	}

	internal bool CollapseAllLevel(int level)
	{
		return this.CollapseLevelRows(level, 0);
	}

	/// <summary>
	/// A column's cell is read-only on lines whose key at the next level is nonzero, since those
	/// lines continue an owner's band. E.g. a level-0 column on a line with keys [3,2,…] is not
	/// editable. Blank band cells are read-only too. The key check is skipped at the deepest child
	/// level.
	/// </summary>
	internal override bool IsCellEditable(int row, int col)
	{
		C1DisplayColumn displayColumn = this.DisplayColumns[col];
		HierarchyRow hierarchyRow = (HierarchyRow)this.Rows[row];
		int level = displayColumn.m_dataCol.Level;
		bool flag = level < this.Grid.GetMaxChildLevel() && hierarchyRow.KeyValues[level + 1] != 0;
		bool result;
		if (flag)
		{
			result = false;
		}
		else
		{
			bool flag2 = this.IsBandHidden(row, col);
			if (flag2)
			{
				result = false;
			}
			else
			{
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Top-level lines use the base check; child lines ask the grid by key path and depth.
	/// </summary>
	protected internal override bool HasRowError(int rowId)
	{
		HierarchyRow hierarchyRow = (HierarchyRow)this.Rows[rowId];
		bool flag = hierarchyRow.Depth == 0;
		bool result;
		if (flag)
		{
			result = base.HasRowError(rowId);
		}
		else
		{
			result = this.Grid.RowHasError(hierarchyRow.KeyValues, hierarchyRow.Depth);
		}
		return result;
	}

	/// <summary>
	/// Only a level-0 column on a top-level line uses base; all other cells ask the grid by key
	/// path.
	/// </summary>
	protected internal override bool HasColError(int rowId, C1DataColumn c)
	{
		HierarchyRow hierarchyRow = (HierarchyRow)this.Rows[rowId];
		bool flag = hierarchyRow.Depth == 0 && c.Level == 0;
		bool result;
		if (flag)
		{
			result = base.HasColError(rowId, c);
		}
		else
		{
			result = this.Grid.CellHasError(hierarchyRow.KeyValues, c);
		}
		return result;
	}

	/// <summary>
	/// Larger of the top-level and child-level row counts.
	/// </summary>
	internal override int GetLargestCount()
	{
		bool flag = this.Grid.GetChildLevelRowCount() <= this.Grid.GetRowCount();
		int result;
		if (flag)
		{
			result = this.Grid.GetRowCount();
		}
		else
		{
			result = this.Grid.GetChildLevelRowCount();
		}
		return result;
	}

	/// <summary>
	/// Gathers filter drop-down values for a column. A single-select filter bar reads values
	/// directly. Otherwise layout is suspended and the list position saved, and the finally block
	/// restores both and clears BuildingFilterValues even if collecting throws. Child-level columns
	/// go to BuildChildFilterLists. For level-0 columns, every level's filter is saved and cleared,
	/// and values are collected over unfiltered data with the level-0 bands toggled around the
	/// read. The filters are then put back, visible values collected, and expansion states and
	/// blank-line hiding replayed.
	/// </summary>
	internal override void BuildFilterLists(C1DataColumn column, SortedList<object, string> values, SortedList<object, string> visibleValues)
	{
		bool flag = !column.FilterMultiSelect && ((C1TrueDBGrid)this.Grid).FilterBar;
		if (flag)
		{
			column.HasBlankValue = (column.HasBlankVisibleValue = this.CollectFilterValues(values, column, true, false));
		}
		else
		{
			int num = 0;
			this.Grid.SuspendGridLayout();
			try
			{
				this.Grid.SuspendLayout();
				bool flag2 = this.Grid.ListPosition != null;
				if (flag2)
				{
					num = this.Grid.ListPosition.Position;
				}
				this.Grid.BuildingFilterValues = true;
				bool flag3 = column.Level > 0;
				if (flag3)
				{
					this.BuildChildFilterLists(column, values, visibleValues);
				}
				else
				{
					HierarchyView view = this;
					bool flag4 = !view.SnapshotTaken;
					if (flag4)
					{
						view.CaptureExpansionStates();
					}
					bool flag5 = this.VScrollBar != null && this.VScrollBar.Bar.Created;
					if (flag5)
					{
						this.VScrollBar.Bar.Enabled = false;
					}
					view.IsFiltering = true;
					// Index 0 holds the top-level filter, cleared through SetFilter; higher
					// indexes hold child filters, cleared on each line.
					string[] array = new string[view.MaxLevel + 1];
					for (int i = 0; i <= view.MaxLevel; i++)
					{
						string text = base.LevelFilterExpression(i);
						array[i] = text;
						bool flag6 = text != "";
						if (flag6)
						{
							bool flag7 = i == 0;
							if (flag7)
							{
								this.Grid.SetFilter("");
							}
							else
							{
								for (int j = 0; j < this.RowCount; j++)
								{
									HierarchyRow hierarchyRow = this.Rows[j] as HierarchyRow;
									bool flag8 = hierarchyRow != null;
									if (flag8)
									{
										this.Grid.SetChildFilter(hierarchyRow.KeyValues, i, "");
									}
								}
							}
						}
					}
					view.ExpandAllLevel(0);
					column.HasBlankValue = this.CollectFilterValues(values, column, false, false);
					view.CollapseAllLevel(0);
					// Filters are put back before the second collection, so visibleValues reflects
					// the filtered data.
					for (int k = 0; k <= view.MaxLevel; k++)
					{
						bool flag9 = array[k] != "";
						if (flag9)
						{
							bool flag10 = k == 0;
							if (flag10)
							{
								this.Grid.SetFilter(array[k]);
							}
							else
							{
								for (int l = 0; l < this.RowCount; l++)
								{
									HierarchyRow row = this.Rows[l] as HierarchyRow;
									bool flag11 = row != null;
									if (flag11)
									{
										this.Grid.SetChildFilter(row.KeyValues, k, array[k]);
									}
								}
							}
						}
					}
					column.HasBlankVisibleValue = this.CollectFilterValues(visibleValues, column, false, true);
					view.ApplyFilterStates();
					view.ApplyVisibilityFilter();
					view.IsFiltering = false;
					bool flag12 = this.VScrollBar != null && this.VScrollBar.Bar.Created;
					if (flag12)
					{
						this.VScrollBar.Bar.Enabled = true;
					}
					view.RefreshLayout();
				}
			}
			finally
			{
				this.Grid.ResumeLayout();
				bool flag13 = this.Grid.ListPosition != null;
				if (flag13)
				{
					this.Grid.ListPosition.Position = num;
				}
				this.Grid.BuildingFilterValues = false;
				this.Grid.ResumeGridLayout();
			}
		}
	}

	/// <summary>
	/// Builds both lists for a child-level column. Expansion states are captured once, child
	/// filters saved and cleared, and every closed band opened level by level so each child line
	/// exists. Each distinct non-empty display text is added with its value, skipping duplicates by
	/// value or by text; empty text sets HasBlankValue. After the filters are restored, a second
	/// pass with every line made visible fills the visible list and HasBlankVisibleValue. Expansion
	/// states and blank-line hiding are then replayed.
	/// </summary>
	internal void BuildChildFilterLists(C1DataColumn pColumn, SortedList<object, string> pValues, SortedList<object, string> pVisibleValues)
	{
		bool flag = this.VScrollBar != null && this.VScrollBar.Bar.Created;
		if (flag)
		{
			this.VScrollBar.Bar.Enabled = false;
		}
		HierarchyView view = this;
		pColumn.HasBlankValue = false;
		pColumn.HasBlankVisibleValue = false;
		bool flag2 = view != null;
		if (flag2)
		{
			bool flag3 = !view.SnapshotTaken;
			if (flag3)
			{
				view.CaptureExpansionStates();
			}
			view.IsFiltering = true;
			view.SaveColumnValues(false);
			for (int i = 0; i < view.MaxLevel; i++)
			{
				view.CollapseAllLevel(i);
			}
			int x = view.RowCount;
			for (int j = 0; j < x; j++)
			{
				string text = this.Grid.GetDisplayData(j, pColumn, -1).ToString();
				bool flag4 = text != "";
				if (flag4)
				{
					object data = this.Grid.GetData(j, pColumn, -1);
					bool flag5 = !pValues.ContainsKey(data) && !pValues.ContainsValue(text);
					if (flag5)
					{
						pValues.Add(data, text);
					}
				}
				else
				{
					pColumn.HasBlankValue = true;
				}
			}
			view.RestoreColumnValues();
			x = view.RowCount;
			for (int k = 0; k < x; k++)
			{
				view.Rows[k].Visible = true;
				string text2 = this.Grid.GetDisplayData(k, pColumn, -1).ToString();
				bool flag6 = text2 != "";
				if (flag6)
				{
					object data2 = this.Grid.GetData(k, pColumn, -1);
					bool flag7 = !pVisibleValues.ContainsKey(data2) && !pVisibleValues.ContainsValue(text2);
					if (flag7)
					{
						pVisibleValues.Add(data2, text2);
					}
				}
				else
				{
					pColumn.HasBlankVisibleValue = true;
				}
			}
			view.ApplyFilterStates();
			view.ApplyVisibilityFilter();
			view.IsFiltering = false;
			view.RefreshLayout();
		}
		bool flag8 = this.VScrollBar != null && this.VScrollBar.Bar.Created;
		if (flag8)
		{
			this.VScrollBar.Bar.Enabled = true;
		}
	}

	/// <summary>
	/// Same collection as BuildChildFilterLists, but of display texts only, deduplicated by text.
	/// Returns true when some line had empty text, which also sets HasEmptyValue. No separate
	/// visible list is built.
	/// </summary>
	internal bool CollectChildFilterValues(C1DataColumn pColumn, List<string> pValues)
	{
		bool result = false;
		bool flag = this.VScrollBar != null && this.VScrollBar.Bar.Created;
		if (flag)
		{
			this.VScrollBar.Bar.Enabled = false;
		}
		HierarchyView view = this;
		bool flag2 = view != null;
		if (flag2)
		{
			bool flag3 = !view.SnapshotTaken;
			if (flag3)
			{
				view.CaptureExpansionStates();
			}
			view.IsFiltering = true;
			view.SaveColumnValues(false);
			for (int i = 0; i < view.MaxLevel; i++)
			{
				view.CollapseAllLevel(i);
			}
			int x = view.RowCount;
			pColumn.HasEmptyValue = false;
			pColumn.HasNullValue = false;
			for (int j = 0; j < x; j++)
			{
				string text = this.Grid.GetDisplayData(j, pColumn, -1).ToString();
				bool flag4 = text != "";
				if (flag4)
				{
					bool flag5 = !pValues.Contains(text);
					if (flag5)
					{
						pValues.Add(text);
					}
				}
				else
				{
					result = true;
					bool flag6 = text == string.Empty;
					if (flag6)
					{
						pColumn.HasEmptyValue = true;
					}
					else
					{
						pColumn.HasNullValue = true;
					}
				}
			}
			view.RestoreColumnValues();
			view.ApplyFilterStates();
			view.ApplyVisibilityFilter();
			view.IsFiltering = false;
			view.RefreshLayout();
		}
		bool flag7 = this.VScrollBar != null && this.VScrollBar.Bar.Created;
		if (flag7)
		{
			this.VScrollBar.Bar.Enabled = true;
		}
		return result;
	}

	/// <summary>
	/// Text-only counterpart of BuildFilterLists, with the same save, clear, collect and restore
	/// steps; returns whether a blank value was found.
	/// </summary>
	internal override bool LoadFilterValues(C1DataColumn pColumn, List<string> pValues)
	{
		bool result = false;
		bool flag = !pColumn.FilterMultiSelect && ((C1TrueDBGrid)this.Grid).FilterBar;
		if (flag)
		{
			result = this.CollectFilterTexts(pValues, pColumn);
		}
		else
		{
			int num = 0;
			this.Grid.SuspendGridLayout();
			try
			{
				this.Grid.SuspendLayout();
				bool flag2 = this.Grid.ListPosition != null;
				if (flag2)
				{
					num = this.Grid.ListPosition.Position;
				}
				this.Grid.BuildingFilterValues = true;
				bool flag3 = pColumn.Level > 0;
				if (flag3)
				{
					result = this.CollectChildFilterValues(pColumn, pValues);
				}
				else
				{
					HierarchyView view = this;
					bool flag4 = !view.SnapshotTaken;
					if (flag4)
					{
						view.CaptureExpansionStates();
					}
					bool flag5 = this.VScrollBar != null && this.VScrollBar.Bar.Created;
					if (flag5)
					{
						this.VScrollBar.Bar.Enabled = false;
					}
					view.IsFiltering = true;
					string[] array = new string[view.MaxLevel + 1];
					for (int i = 0; i <= view.MaxLevel; i++)
					{
						string text = base.LevelFilterExpression(i);
						array[i] = text;
						bool flag6 = text != "";
						if (flag6)
						{
							bool flag7 = i == 0;
							if (flag7)
							{
								this.Grid.SetFilter("");
							}
							else
							{
								for (int j = 0; j < this.RowCount; j++)
								{
									HierarchyRow hierarchyRow = this.Rows[j] as HierarchyRow;
									bool flag8 = hierarchyRow != null;
									if (flag8)
									{
										this.Grid.SetChildFilter(hierarchyRow.KeyValues, i, "");
									}
								}
							}
						}
					}
					view.ExpandAllLevel(0);
					result = this.CollectFilterTexts(pValues, pColumn);
					view.CollapseAllLevel(0);
					for (int k = 0; k <= view.MaxLevel; k++)
					{
						bool flag9 = array[k] != "";
						if (flag9)
						{
							bool flag10 = k == 0;
							if (flag10)
							{
								this.Grid.SetFilter(array[k]);
							}
							else
							{
								for (int l = 0; l < this.RowCount; l++)
								{
									HierarchyRow row = this.Rows[l] as HierarchyRow;
									bool flag11 = row != null;
									if (flag11)
									{
										this.Grid.SetChildFilter(row.KeyValues, k, array[k]);
									}
								}
							}
						}
					}
					view.ApplyFilterStates();
					view.ApplyVisibilityFilter();
					view.IsFiltering = false;
					bool flag12 = this.VScrollBar != null && this.VScrollBar.Bar.Created;
					if (flag12)
					{
						this.VScrollBar.Bar.Enabled = true;
					}
					view.RefreshLayout();
				}
			}
			finally
			{
				this.Grid.ResumeLayout();
				bool flag13 = this.Grid.ListPosition != null;
				if (flag13)
				{
					this.Grid.ListPosition.Position = num;
				}
				this.Grid.BuildingFilterValues = false;
				this.Grid.ResumeGridLayout();
			}
		}
		return result;
	}

	/// <summary>
	/// Set while this split repeats a toggle on the other splits, so their repeats back into this
	/// split return at once.
	/// </summary>
	private bool isSyncing = false;

	/// <summary>
	/// Set by ToggleRowExpansion and consumed by HandleClickSuppression.
	/// </summary>
	private bool suppressClick = false;

	/// <summary>
	/// True once CaptureExpansionStates has run, so the filter list builders skip capturing again.
	/// </summary>
	internal bool SnapshotTaken = false;

	/// <summary>
	/// While true, SetExpansionState records nothing.
	/// </summary>
	internal bool IsFiltering = false;

	/// <summary>
	/// True only while HandleScroll or HandleScrollWheel runs.
	/// </summary>
	private bool isScrolling = false;

	/// <summary>
	/// Maps each subscribed child IBindingList to the owner line and the child level it fills.
	/// </summary>
	internal Hashtable ChildViews = new Hashtable();

	/// <summary>
	/// Filter expressions per child level, filled by SaveColumnValues and emptied by
	/// RestoreColumnValues.
	/// </summary>
	private List<ColumnValue> savedColumnValues = new List<ColumnValue>();

	/// <summary>
	/// Level, then line hash, then whether that level was open.
	/// </summary>
	private Dictionary<int, Dictionary<string, bool>> expansionStates = new Dictionary<int, Dictionary<string, bool>>();

	/// <summary>
	/// A view line addressed by key path: keys[0] is the top-level record and keys[L] the child
	/// position at level L. Child 0 of a band is shown on the owner line, so only positions 1 and
	/// up get lines of their own.
	/// </summary>
	internal class HierarchyRow : ViewRow
	{
		internal HierarchyRow()
		{
		}

		/// <summary>
		/// Top-level line for record row, with Depth 0.
		/// </summary>
		internal HierarchyRow(int row)
		{
			this.keys[0] = row;
		}

		/// <summary>
		/// The arrays are cloned so the copy and the source can change keys and expansion
		/// independently.
		/// </summary>
		internal HierarchyRow(HierarchyRow source) : base(source)
		{
			this.keys = (int[])source.keys.Clone();
			this.expanded = (BitArray)source.expanded.Clone();
			this.expandStates = (BitArray)source.expandStates.Clone();
		}

		internal override ViewRow CloneViewRow()
		{
			return new HierarchyRow(this);
		}

		/// <summary>
		/// -1 when the line is not in a list.
		/// </summary>
		internal int IndexInList
		{
			get
			{
				bool flag = this.Rows != null;
				int result;
				if (flag)
				{
					result = this.Rows.IndexOfRow(this);
				}
				else
				{
					result = -1;
				}
				return result;
			}
		}

		/// <summary>
		/// Opening sets just that level. Closing clears it and every deeper level up to 7, so no
		/// inner band stays marked open under a closed one.
		/// </summary>
		internal void SetExpanded(int level, bool show)
		{
			bool flag = show;
			if (flag)
			{
				this.expanded[level] = true;
			}
			else
			{
				for (int i = level; i < 8; i++)
				{
					this.expanded[i] = false;
				}
			}
		}

		/// <summary>
		/// Also stores a separate per-level flag read by IsExpandable; SetBandExpanded passes
		/// FlatRows when it marks a childless level closed.
		/// </summary>
		internal void SetExpandState(int level, bool show, bool state)
		{
			this.SetExpanded(level, show);
			this.expandStates[level] = state;
		}

		internal bool IsExpanded(int level)
		{
			return this.expanded[level];
		}

		internal bool IsExpandable(int level)
		{
			return this.expandStates[level];
		}

		internal bool IsTopLevel()
		{
			return this.Depth == 0;
		}

		/// <summary>
		/// Sum of keys 0 to col, e.g. keys [3,2,1] with col 1 give 5.
		/// </summary>
		internal int SumKeyParts(int col)
		{
			int num = 0;
			for (int i = 0; i <= col; i++)
			{
				num += this.keys[i];
			}
			return num;
		}

		/// <summary>
		/// Deepest level with a nonzero key, checked from 7 down to 1. E.g. [4,0,2,0,…] has depth 2
		/// and [4,0,…] depth 0. Key 0 is never checked, so every top-level line has depth 0.
		/// </summary>
		internal int Depth
		{
			get
			{
				for (int i = 7; i > 0; i--)
				{
					bool flag = this.keys[i] != 0;
					if (flag)
					{
						return i;
					}
				}
				return 0;
			}
		}

		/// <summary>
		/// Returns the line's own array, so writes through it change the line; SetBandExpanded
		/// relies on this when filling a new line's keys.
		/// </summary>
		internal int[] KeyValues
		{
			get
			{
				return this.keys;
			}
			set
			{
				this.keys = value;
			}
		}

		internal string FormatKey(int level)
		{
			return Frame.cv(this.keys, level);
		}

		private int[] keys = new int[8];

		private BitArray expanded = new BitArray(8, false);

		private BitArray expandStates = new BitArray(8, false);
	}

	/// <summary>
	/// Ties a subscribed child list to its owner line and the child level it lists.
	/// </summary>
	internal struct ChildViewRef
	{
		internal ChildViewRef(HierarchyView.HierarchyRow row, int level)
		{
			this.Row = row;
			this.Level = level;
		}

		internal HierarchyView.HierarchyRow Row;

		internal int Level;
	}

	/// <summary>
	/// One saved filter: the child level in ColumnIndex and its expression in Text.
	/// </summary>
	private class ColumnValue
	{
		/// <summary>
		/// Valid for a non-negative level with non-empty text.
		/// </summary>
		internal bool IsValid()
		{
			return this.ColumnIndex >= 0 & this.Text != "";
		}

		internal ColumnValue(int columnIndex, string text)
		{
			this.ColumnIndex = columnIndex;
			this.Text = text;
		}

		internal int ColumnIndex = -1;

		internal string Text = "";
	}
}
