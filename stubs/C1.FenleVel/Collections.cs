// Stand-in for the print-document engine (C1.FenleVel): owned collections (items know their
// collection, the owner hears of every change) and the sorted list. Compiled into C1.PrintDocument.8.
using System;
using System.Collections;

namespace C1.FenleVel
{
    /// <summary>Told of every change to a collection it owns.</summary>
    public interface ICollectionOwner
    {
        void OnClear(object collection);
        void OnClearComplete(object collection);
        void OnInsert(object collection, int index, object value);
        void OnInsertComplete(object collection, int index, object value);
        void OnRemove(object collection, int index, object value);
        void OnRemoveComplete(object collection, int index, object value);
        void OnSet(object collection, int index, object oldValue, object newValue);
        void OnSetComplete(object collection, int index, object oldValue, object newValue);
    }

    /// <summary>An item that knows the collection holding it.</summary>
    public interface IOwnedCollectionItem
    {
        object Owner { get; set; }
    }

    /// <summary>
    /// A list of one item type whose changes are passed on to its owner; items that are
    /// <see cref="IOwnedCollectionItem"/> get the collection as their owner while they are in it.
    /// </summary>
    public abstract class OwnedCollection : CollectionBase
    {
        private ICollectionOwner _owner;

        protected OwnedCollection()
        {
        }

        protected OwnedCollection(ICollectionOwner owner)
        {
            _owner = owner;
        }

        /// <summary>The type every item must have.</summary>
        protected internal virtual Type GetItemType()
        {
            return typeof(object);
        }

        public ICollectionOwner Owner
        {
            get { return _owner; }
        }

        public int IndexOf(object item)
        {
            return InnerList.IndexOf(item);
        }

        protected object GetByIndex(int index)
        {
            return InnerList[index];
        }

        protected void SetByIndex(int index, object value)
        {
            List[index] = value;
        }

        protected int AddInt(object value)
        {
            return List.Add(value);
        }

        protected void InsertInt(int index, object value)
        {
            List.Insert(index, value);
        }

        protected void RemoveInt(object value)
        {
            List.Remove(value);
        }

        protected override void OnValidate(object value)
        {
            base.OnValidate(value);
            if (!GetItemType().IsInstanceOfType(value))
                throw new ArgumentException(string.Format("{0} expected.", GetItemType().Name));
        }

        private void SetItemOwner(object item, object owner)
        {
            IOwnedCollectionItem ownedItem = item as IOwnedCollectionItem;
            if (ownedItem != null)
                ownedItem.Owner = owner;
        }

        protected override void OnClear()
        {
            if (_owner != null) _owner.OnClear(this);
        }

        protected override void OnClearComplete()
        {
            // CollectionBase has already emptied the list; the owner of each item is not reset here.
            if (_owner != null) _owner.OnClearComplete(this);
        }

        protected override void OnInsert(int index, object value)
        {
            if (_owner != null) _owner.OnInsert(this, index, value);
        }

        protected override void OnInsertComplete(int index, object value)
        {
            SetItemOwner(value, this);
            if (_owner != null) _owner.OnInsertComplete(this, index, value);
        }

        protected override void OnRemove(int index, object value)
        {
            if (_owner != null) _owner.OnRemove(this, index, value);
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            SetItemOwner(value, null);
            if (_owner != null) _owner.OnRemoveComplete(this, index, value);
        }

        protected override void OnSet(int index, object oldValue, object newValue)
        {
            if (_owner != null) _owner.OnSet(this, index, oldValue, newValue);
        }

        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            SetItemOwner(oldValue, null);
            SetItemOwner(newValue, this);
            if (_owner != null) _owner.OnSetComplete(this, index, oldValue, newValue);
        }

        /// <summary>Appends an item as it is read back, with no owner notification.</summary>
        internal void AddLoaded(object value)
        {
            SetItemOwner(value, this);
            InnerList.Add(value);
        }
    }
}

namespace C1.FenleVel.Util
{
    /// <summary>
    /// A list kept in the order of its items' <see cref="IComparable"/>, searched by halving.
    /// </summary>
    public class FastList : IEnumerable
    {
        private readonly ArrayList _list = new ArrayList();

        protected ArrayList InnerList
        {
            get { return _list; }
        }

        public int Count
        {
            get { return _list.Count; }
        }

        public object this[int index]
        {
            get { return _list[index]; }
        }

        /// <summary>Inserts the item at its sorted place and returns that index.</summary>
        public int Add(object item)
        {
            int index;
            FindObjectIndex(item, out index);
            _list.Insert(index, item);
            return index;
        }

        public void Clear()
        {
            _list.Clear();
        }

        public int IndexOf(object item)
        {
            return _list.IndexOf(item);
        }

        /// <summary>
        /// Looks for an item comparing equal to <paramref name="key"/>; on a miss,
        /// <paramref name="index"/> is where such an item would be inserted.
        /// </summary>
        public bool FindObjectIndex(object key, out int index)
        {
            int lo = 0, hi = _list.Count - 1;
            while (lo <= hi)
            {
                int mid = (lo + hi) / 2;
                int c = ((IComparable)_list[mid]).CompareTo(key);
                if (c == 0)
                {
                    index = mid;
                    return true;
                }
                if (c < 0)
                    lo = mid + 1;
                else
                    hi = mid - 1;
            }
            index = lo;
            return false;
        }

        /// <summary>Appends an item as it is read back; the reader sorts nothing.</summary>
        internal void AddLoaded(object item)
        {
            _list.Add(item);
        }

        public IEnumerator GetEnumerator()
        {
            return _list.GetEnumerator();
        }
    }
}
