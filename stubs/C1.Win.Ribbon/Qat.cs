// Stand-in for the ribbon's quick access toolbar (C1.Win.Ribbon.RibbonQat): the items put on it,
// which stay in their groups (the stand-in ribbon does not draw the toolbar).
namespace C1.Win.Ribbon
{
    public class RibbonQat
    {
        public RibbonQatItemCollection Items { get; } = new RibbonQatItemCollection();
    }

    /// <summary>References to ribbon items; adding one does not move it out of its group.</summary>
    public class RibbonQatItemCollection : RibbonItemCollectionBase
    {
        public int Add(RibbonItem item)
        {
            List.Add(item);
            return List.Count - 1;
        }

        public void RemoveAt(int index) => List.RemoveAt(index);
    }
}
