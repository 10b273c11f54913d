// Stand-in for the ribbon's quick access toolbar (C1.Win.Ribbon.RibbonQat): copies of the items put on
// it (the items stay in their groups); an item is found on it by itself or by its copy. The stand-in
// ribbon does not draw the toolbar.
using System.Collections.Generic;

namespace C1.Win.Ribbon
{
    public class RibbonQat
    {
        public RibbonQatItemCollection Items { get; } = new RibbonQatItemCollection();
    }

    public class RibbonQatItemCollection : RibbonItemCollectionBase
    {
        readonly List<RibbonItem> _sources = new List<RibbonItem>();

        /// <summary>Puts a copy of the item on the toolbar.</summary>
        public int Add(RibbonItem item)
        {
            List.Add(item.CloneEmbeddedRibbonItem());
            _sources.Add(item);
            return List.Count - 1;
        }

        public new int IndexOf(RibbonItem item)
        {
            int i = _sources.IndexOf(item);
            return i >= 0 ? i : List.IndexOf(item);
        }

        public new bool Contains(RibbonItem item) => IndexOf(item) >= 0;

        /// <summary>Takes the copy off the toolbar (the caller disposes it).</summary>
        public void RemoveAt(int index)
        {
            List.RemoveAt(index);
            _sources.RemoveAt(index);
        }
    }
}
