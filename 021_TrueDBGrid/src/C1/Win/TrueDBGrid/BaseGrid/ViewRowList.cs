/*
 * Keeps the ordered rows of one View and makes that View reset its top and bottom rows whenever
 * rows are added, inserted, removed or cleared. Each row that enters through the internal add
 * methods gets its Rows back-reference pointed at this list, which is how a row reaches the owner
 * callbacks below. The owner may be null, and then every owner callback is skipped.
 */
using System;
using System.Collections;

namespace C1.Win.TrueDBGrid.BaseGrid
{
  public class ViewRowList : System.Collections.CollectionBase
  {
    private View owner;
    public View Owner
    {
      get
      {
        return this.owner;
      }
    } // End of Owner

    #region Constructors & Destructors
    private void Init(View owner)
    {
      this.owner = owner;
      this.ResetTopBottomRow();
    }

    private void ResetTopBottomRow()
    {
      if (this.owner != null)
        this.owner.ResetTopBottomRow();
    } // End of ResetTopBottomRow

    internal ViewRowList(View owner)
    {
      this.Init(owner);
    } // End of Constructor

    /// <summary>
    /// Builds a list for a new owner from clones of each source row. AppendRow repoints each
    /// clone's Rows at this list, while the source rows keep theirs.
    /// </summary>
    internal ViewRowList(View owner, ViewRowList source)
    {
      this.Init(owner);
      for (int i = 0; i < source.Count; i++)
        this.AppendRow(source[i].Clone());
    }
    #endregion

		internal void RaiseRowVisibilityChanged(ViewRow row)
		{
			if (owner != null)
				owner.RowVisibilityChanged(row);
		}

    internal void RefreshOwnerLayout()
    {
      if (this.owner != null)
      {
        this.owner.RecalcLayout(false);
        this.owner.InvalidateClientRect();
      }
    }

    /// <summary>
    /// CollectionBase calls this after Clear removes all items, so the owner's top and bottom rows
    /// are reset for the now empty list.
    /// </summary>
    protected override void OnClear()
    {
      base.OnClear();
      this.ResetTopBottomRow();
    } // End of OnClear

    /// <summary>
    /// Runs after a removal through the IList path (Remove or RemoveAt), so the owner's top and
    /// bottom rows match the shorter list.
    /// </summary>
    protected override void OnRemove(int index, object value)
    {
      base.OnRemove(index, value);
      this.ResetTopBottomRow();
    } // End of OnRemove

    #region PUBLIC METHODS AND PROPERTIES
    /// <summary>
    /// An index at or beyond Count reads as null, and a write to it is ignored rather than growing
    /// the list.
    /// </summary>
    public new ViewRow this[int index]
    {
      get
      {
        if (index < this.InnerList.Count)
          return (ViewRow)this.InnerList[index];
        return null;
      }
      set
      {
        if (index < this.InnerList.Count)
          this.InnerList[index] = value;
      }
    } // End of this[]

    internal int AppendRow(ViewRow value)
    {
      value.Rows = this;
      this.ResetTopBottomRow();
      return this.InnerList.Add(value);
    } // End of AppendRow

    /// <summary>
    /// Every incoming row is repointed to this list before the range is inserted. Only the
    /// references are inserted, so viewRows still holds the same row objects.
    /// </summary>
    internal void InsertRowList(int index, ViewRowList viewRows)
    {
      for (int i = 0; i < viewRows.Count; i++)
      {
        viewRows[i].Rows = this;
      }
      this.InnerList.InsertRange(index, viewRows.InnerList);
      this.ResetTopBottomRow();
    } // End of InsertRowList

    internal void InsertRow(int index, ViewRow value)
    {
      value.Rows = this;
      this.InnerList.Insert(index, value);
      this.ResetTopBottomRow();
    } // End of InsertRow
    
    internal int IndexOfRow(ViewRow value)
    {
      return this.InnerList.IndexOf(value);
    } // End of IndexOfRow

    /// <summary>
    /// Passes the row's position, found by reference lookup, to the owner. A row not in this list
    /// gives -1.
    /// </summary>
    internal void AutoSizeOwnerRow(ViewRow row)
		{
			if (this.owner != null)
				owner.AutoSizeRow(this.IndexOfRow(row));
		} // End of AutoSizeOwnerRow
 
   #endregion
  } // End of class ViewRowList
} // End of namespace C1.Win.TrueDBGrid.BaseGrid
