/*
 * Two collections serve RenderIndex: one holds IndexEntry items, the other holds the Style objects
 * used to draw them. The entry collection passes each entry that is inserted or set by index to
 * RenderIndex.OnEntryAdded, after the base class has done its own handling. The style collection
 * grows on demand, so reading any non-negative index yields a style.
 */
using System;
namespace C1.FenleVel
{
	/// <summary>
	/// IndexEntries used by RenderIndex.
	/// </summary>	
	public class IndexEntryCollection : OwnedCollection
	{
		#region Constructors
		internal IndexEntryCollection(){}

		internal IndexEntryCollection(ICollectionOwner owner) : base(owner){}
		#endregion Constructors

		#region Properties and Indexers

        protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			base.OnSetComplete (index, oldValue, newValue);
			// Only the new value is passed on; the replaced entry is not reported here.
			RenderIndex.OnEntryAdded((IndexEntry)newValue);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete (index, value);
			RenderIndex.OnEntryAdded((IndexEntry)value);
        }

        /// <include file='docs/IndexEntryCollection.xml' path="doc/GetItemType/*"/> 	
		protected internal override System.Type GetItemType()
		{
			return typeof (IndexEntry);
		}

		/// <include file='docs/IndexEntryCollection.xml' path="doc/AddInt1/*"/>
		public int Add(IndexEntry item)
		{
			return AddInt(item);
		}

		/// <include file='docs/IndexEntryCollection.xml' path="doc/RemoveInt1/*"/>
		public void Remove(IndexEntry item)
		{
			RemoveInt(item);	
		}

		/// <include file='docs/IndexEntryCollection.xml' path="doc/InsertInt1/*"/>
		public void Insert (int index, IndexEntry item)
		{
			InsertInt(index,item);
		}

		/// <include file='docs/IndexEntryCollection.xml' path="doc/IndexEntryCollectionIndex/*"/>
		public IndexEntry this[int index] 
		{
			get
			{	
				return (IndexEntry)GetByIndex(index);
			}
			set
			{
				SetByIndex(index, value);
			}
		}
		#endregion Properties and Indexers

	}

	/// <summary>
	/// Contains Style Objects that are used to render IndexEntries in the RenderIndex.
	/// </summary>
	public class IndexEntryStyles : OwnedCollection
	{
		#region Constructors
		internal IndexEntryStyles() { }

		internal IndexEntryStyles(ICollectionOwner owner) : base(owner) {}
		#endregion Constructors

		#region Properties and Indexers
		/// <summary>
		/// Unlike the indexer below, this does not create missing styles.
		/// </summary>
		internal Style GetStyle(int index)
		{
			return (Style)GetByIndex(index);
		}

		/// <summary>
		/// Hides the base Owner with a RenderIndex-typed one; the cast throws if the owner is some
		/// other type.
		/// </summary>
		new public RenderIndex Owner
		{
			get
			{
				return (RenderIndex)base.Owner;
			}
		}

		/// <include file='docs/IndexEntryStyles.xml' path="doc/Index/*"/>
		public Style this[int index] 
		{
			get
			{
				// Reading past the end fills the gap. With Count 2 and index 4, three styles are
				// added at 2, 3 and 4, each inheriting ambiently from the owner's Style.
				while(index >= Count)
				{
					Style style = Style.Construct(Owner);
					style.AmbientParent = Owner.Style;
					AddInt (style);
				}
				return (Style)InnerList[index];
			}
		}
		#endregion Properties and Indexers
	}
}
