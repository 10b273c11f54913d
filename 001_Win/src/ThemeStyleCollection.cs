using System.Collections.ObjectModel;
using C1.Framework;

/// <summary>
/// Collection of styles ( for normal theme )
/// </summary>
internal class ThemeStyleCollection : KeyedCollection<string, C1.Framework.Style>
{
    // sets an item by index
    internal void ReplaceAt(int index, C1.Framework.Style item)
    {
        // Replaces in place, so the order is kept. The key comes from the new item's Name.
        SetItem(index, item);
    }

    // impl key
    protected override string GetKeyForItem(C1.Framework.Style item)
    {
        // Keys are read when an item is added. Renaming a style afterwards leaves it stored under
        // its old key.
        return item.Name;
    }
}
