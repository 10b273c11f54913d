using System;
using System.Collections.Generic;

/// <summary>
/// Collection of layout items owned by a layout container.
/// </summary>
internal class OwnedItemCollection : System.Collections.ObjectModel.Collection<LayoutItem>
{
    private LayoutContainer owner;
    /// <summary>
    /// True only during a disposing clear or removal; RemoveItem and ClearItems read it to decide
    /// on disposal.
    /// </summary>
    private bool silentClear;

    internal OwnedItemCollection(LayoutContainer owner)
    {
        this.owner = owner;
    }

    internal LayoutContainer Owner
    {
        get { return owner; }
    }

    internal IList<LayoutItem> ItemList
    {
        get { return Items; }
    }

    /// <summary>
    /// Allows to know if the current removal disposes the removed items.
    /// </summary>
    internal bool IsDisposingOnRemove
    {
        get { return silentClear; }
    }

    /// <summary>
    /// Clears the collection, optionally disposing the removed items.
    /// </summary>
    /// <param name="silent">Whether to dispose the removed items or not.</param>
    public void ClearAndMaybeDispose(bool silent)
    {
        if (silent)
        {
            silentClear = true;
            // The finally resets the flag even if Clear throws, so later removals do not dispose
            // items.
            try { Clear(); }
            finally { silentClear = false; }
        }
        else
        { Clear(); }
    }

    /// <summary>
    /// Removes an item, optionally disposing it.
    /// </summary>
    /// <param name="index">The index to remove at.</param>
    /// <param name="silent">Whether to dispose the removed item or not.</param>
    public void RemoveAtAndMaybeDispose(int index, bool silent)
    {
        if (silent)
        {
            silentClear = true;
            try { RemoveAt(index); }
            finally { silentClear = false; }
        }
        else
        {
            RemoveAt(index);
        }
    }

    /// <summary>
    /// Inserts an item to in the collection.
    /// </summary>
    /// <param name="index">The index to insert at.</param>
    /// <param name="item">The item to insert.</param>
    protected override void InsertItem(int index, LayoutItem item)
    {
        if (item == null)
        {
            throw new ArgumentNullException("element");
        }

        base.InsertItem(index, item);
        item.SetParent(owner);
        owner.RequestLayout();
    }

    /// <summary>
    /// Sets the item to given index.
    /// </summary>
    /// <param name="index">The index to set at.</param>
    /// <param name="item">The item to set.</param>
    protected override void SetItem(int index, LayoutItem item)
    {
        if (item == null)
        {
            throw new ArgumentNullException("element");
        }

        // The replaced item is detached before the new one takes its slot.
        Items[index].SetParent(null);

        base.SetItem(index, item);
        item.SetParent(owner);
        owner.RequestLayout();
    }

    protected override void RemoveItem(int index)
    {
        // The item is captured before removal because Items[index] no longer refers to it
        // afterwards.
        LayoutItem item = Items[index];
        base.RemoveItem(index);
        item.SetParent(null);
        if (silentClear)
        {
            item.Dispose();
        }
        owner.RequestLayout();
    }

    protected override void ClearItems()
    {
        int count = Items.Count;
        // An empty clear skips the layout request.
        if (count > 0)
        {
            // The copy keeps the items reachable after the underlying list is cleared, so each can
            // be detached and disposed.
            LayoutItem[] items = new LayoutItem[count];
            Items.CopyTo(items, 0);
            base.ClearItems();
            for (int i = 0; i < count; i++)
            {
                LayoutItem item = items[i];
                item.SetParent(null);
                if (silentClear)
                {
                    item.Dispose();
                }
            }
            owner.RequestLayout();
        }
    }
}
