/// <summary>
/// Owned item collection that notifies its owner about replaced and removed items.
/// </summary>
internal class OwnerNotifyingCollection : OwnedItemCollection
{
    /// <summary>
    /// Notifies the owner alongside the base collection's reparenting and layout requests.
    /// </summary>
    internal OwnerNotifyingCollection(LayoutContainer owner) : base(owner)
    {
    }

    /// <summary>
    /// The owner is notified only after the base call has reparented the new item and requested
    /// layout.
    /// </summary>
    protected override void SetItem(int index, LayoutItem item)
    {
        base.SetItem(index, item);
        Owner.OnItemsChanged();
    }

    protected override void RemoveItem(int index)
    {
        // Runs before the removal, so the owner still sees the item in the collection; a disposing
        // removal is reported as that item's disposal instead of a general change.
        if (IsDisposingOnRemove)
            Owner.OnItemDisposing(Items[index]);
        else
            Owner.OnItemsChanged();
        base.RemoveItem(index);
    }

    protected override void ClearItems()
    {
        // Same rule as RemoveItem, for every item at once, before any is cleared.
        if (IsDisposingOnRemove)
            Owner.OnAllItemsDisposing();
        else
            Owner.OnItemsChanged();
        base.ClearItems();
    }
}
