using System;
using System.Collections;
using System.Collections.Generic;
using C1.FenleVel;
using System.Drawing;
using C1.FenleVel.Serialization;
using C1.FenleVel.Scripting;

namespace C1.FenleVel
{
	// CLR class serialization for both XML- and NativeXml serializers.
	[C1ClassSerialization(true)]	
	/// <summary>
	/// A collection class used to store TableVectorGroup objects.
	/// </summary>
	public class TableVectorGroupCollection : C1.FenleVel.Util.FastList, IC1SerializableObject
	{
		#region Workarounds
		// Sorted lists are not sorted during deserialization, so one cannot rely on
		// built-in indexOf routines. Vector groups are thus looked up by position
		// with the map below.
		class PositionMap : Dictionary<int, List<TableVectorGroup>>
		{
			public List<TableVectorGroup> FindGroups(int key)
			{
				List<TableVectorGroup> L;
				if (!this.TryGetValue(key, out L))
					return null;
				return L;
			}

			public List<TableVectorGroup> GetOrCreateGroups(int key)
			{
				List<TableVectorGroup> L;
				if (this.TryGetValue(key, out L))
					return L;

				L = new List<TableVectorGroup>();
				this.Add(key, L);
				return L;
			}

			public void InsertGroup(TableVectorGroup group)
			{
				// A group of Count n is listed under each of its n positions.
				for (int i = 0; i < group.Count; ++i)
				{
					List<TableVectorGroup> L = GetOrCreateGroups(group.Position + i);
					int j = 0;
					// Inserts after existing groups of equal Count, so among equal sizes the
					// earlier-inserted group stays first.
					for ( ; j < L.Count && L[j].Count <= group.Count; ++j)
						;
					L.Insert(j, group);
				}
			}
		}
		#endregion


		TableVectorCollection _vg;

		/// <summary>
		/// Fast reference to groups indexed by vector position.
		/// </summary>
		PositionMap _map = new PositionMap();

		internal TableVectorGroupCollection() { }
		internal TableVectorGroupCollection(TableVectorCollection vectors)
		{
			_vg = vectors;
		}

		internal void RebuildPositionMap()
		{
			_map.Clear();
			// The walk is in reverse list order, so among equal-count groups at a position the
			// later list entry ends up first, because inserts go after equals.
			for (int i = InnerList.Count - 1; i >= 0; --i)
				_map.InsertGroup(this[i]);
		}


		internal void ApplyRemoval(int position, int count)
		{
			// Here last is the first position after the removed range; for example position 4 and
			// count 3 remove 4 to 6, and last is 7.
			int last = position + count;
			for (int i = 0; i < InnerList.Count; ++i)
			{
				TableVectorGroup vg = this[i];
				if (vg.Position < position) //Left from removed vectors
				{
					if (vg.LastPosition >= position) //Overlaped group
					{
						// A group that ends inside the removed range is cut at position. One that
						// spans past it loses exactly count vectors; for example a group at 2 with
						// Count 8 and a removal of 4 to 6 gives Count 5.
						if (vg.LastPosition < last)
							vg.SetCount(position - vg.Position);
						else
							vg.InternalCount -= count;
					}
				}
				else if (vg.Position >= last) //Right from removed vectors
					vg.InternalPosition -= count;
				else //Vector in the middle
				{
					// A group starting inside the range keeps only its part after it, moved to
					// position; for example a group at 5 to 9 with 4 to 6 removed becomes position
					// 4, Count 3.
					if (vg.LastPosition >= last)
					{
						int lastPosition = vg.LastPosition;
						vg.InternalPosition = position;
						vg.InternalCount = lastPosition - last + 1;
					}
					else
						InnerList.RemoveAt(i--);
				}
			}
			//need to refresh sorting
			RebuildPositionMap();
		}

		internal void ApplyInsertion(int position, int count)
		{
			int last = position;
			foreach (TableVectorGroup vg in InnerList)
			{
				// A group that straddles the insertion point grows by count. Groups starting at or
				// after it shift right, and groups ending before it are left alone.
				if (vg.LastPosition >= last) //Right from inserted vectors
				{
					if (vg.Position < last)
						vg.InternalCount += count;
					else
						vg.InternalPosition += count;
				}
			}
			//need to refresh sorting
			RebuildPositionMap();
		}

		internal object GetStyleProperty(int IdxRow, int IdxCol, IScriptContext sctx)
		{
			// The first group in the list that has its own style and yields a value wins; map
			// order makes that the narrowest covering group.
			List<TableVectorGroup> L = _map.FindGroups(IdxRow);
			if (L == null)
				return null;

			foreach (TableVectorGroup grp in L)
			{
				if (!grp.HasOwnStyle)
					continue;
				object sc = grp.Style.GetStyles(IdxCol, sctx);
				if (sc != null)
					return sc; //First group which contains row also contains style information.
			}
			return null;
		}


		internal object GetCellStyleProperty(int IdxCol, int IdxRow, IScriptContext sctx)
		{
			List<TableVectorGroup> L = _map.FindGroups(IdxCol);
			if (L == null)
				return null;

			foreach (TableVectorGroup grp in L)
			{
				if (!grp.HasOwnCellStyle)
					continue;
				object sc = grp.CellStyle.GetStyles(IdxRow, sctx);
				if (sc != null)
					return sc; //first group wins
			}
			return null;
		}
		#region Public API

		#region IList overrides
		/// <summary>
		/// The number of TableVectorGroup objects that make up the collection.
		/// </summary>
		internal int GroupCount { get { return InnerList.Count; } }

		/// <summary>
		/// Provides access to TableVectorGroup objects by position in the collection.
		/// </summary>
		internal new TableVectorGroup this[int index]
		{
			get { return (TableVectorGroup)InnerList[index]; }
		}

		/// <summary>
		/// Assigns a new value to the TableVectorGroupCollection by copying the values from the
		/// specified source.
		/// </summary>
		/// <param name="source">TableVectorGroupCollection object that is the source of values.</param>
		public void AssignFrom(TableVectorGroupCollection source)
		{
			// The source groups are assumed to be in sorted order already, because they are
			// appended without sorting. The position map is rebuilt afterwards.
			Clear();
			foreach (TableVectorGroup srcGroup in source)
			{
				TableVectorGroup destGroup = new TableVectorGroup(this, srcGroup.Position, srcGroup.Count);
				destGroup.AssignFrom(srcGroup);
				InnerList.Add(destGroup);
			}
			RebuildPositionMap();
		}
		#endregion


		/// <summary>
		/// Retrieve the vector group responsible for describing the table page header.
		/// </summary>
		/// <returns>Table vector group object defined as a page header.</returns>
		public TableVectorGroup GetPageHeader()
		{
			foreach (TableVectorGroup vg in InnerList)
				if (vg.PageHeader)
					return vg;
			return null;
		}

		/// <summary>
		/// Retrieve the vector group responsible for describing the table page footer.
		/// </summary>
		/// <returns>Table vector group object defined as a page footer.</returns>
		public TableVectorGroup GetPageFooter()
		{
			foreach (TableVectorGroup vg in InnerList)
				if (vg.PageFooter)
					return vg;
			return null;
		}
		
		
		/// <summary>
		/// Retrieve the vector group responsible for describing the table column header.
		/// </summary>
		/// <returns>Table vector group object defined as a column header.</returns>
		public TableVectorGroup GetColumnHeader()
		{
			foreach (TableVectorGroup vg in InnerList)
				if (vg.ColumnHeader)
					return vg;
			return null;
		}

		/// <summary>
		/// Retrieve the vector group responsible for describing the table column footer.
		/// </summary>
		/// <returns>Table vector group object defined as a column footer.</returns>
		public TableVectorGroup GetColumnFooter()
		{
			foreach (TableVectorGroup vg in InnerList)
				if (vg.ColumnFooter)
					return vg;
			return null;
		}

		/// <summary>
		/// Retrieves an index past the last defined vector in vector groups.
		/// </summary>
		public int GetBound()
		{
			// Starting at -1 makes an empty collection return 0; otherwise the result is the
			// maximum LastPosition + 1.
			int b = -1;
			foreach (TableVectorGroup vg in InnerList)
				b = Math.Max(b, vg.LastPosition);
			++b;
			return b;
		}

		/// <summary>
		/// Finds a vector group for given (position, count) pair.
		/// </summary>
		/// <param name="position">Position of a vector group begining.</param>
		/// <param name="count">Number of vector groups.</param>
		/// <returns>TableVectorGroup object associated with given (position, count) pair
		/// or null if no match is found.</returns>
		public TableVectorGroup FindGroup(int position, int count)
		{
			Point p = new Point(position, count);
			int index;
			if (FindObjectIndex(p, out index))
				return (TableVectorGroup)InnerList[index];
			return null;
		}

		/// <summary>
		/// Finds a list of vector groups containing a given position.
		/// </summary>
		/// <param name="position">Position of a vector group begining.</param>
		/// <returns>List of TableVectorGroup objects containing given position. Return is null
		/// in case no match is found.</returns>
		public ArrayList FindGroupsAtPos(int position)
		{
			// An empty collection returns null, but a non-empty one with no match returns an empty
			// list.
			if (InnerList.Count == 0)
				return null;
			ArrayList res = new ArrayList();
			foreach (TableVectorGroup vg in InnerList)
			{
				if ((vg.Position <= position)
					&& (vg.LastPosition >= position))
					res.Add(vg);
			}
			return res;
		}


		/// <summary>
		/// Associated Table object.
		/// </summary>
		public RenderTable Table { get { return _vg.Owner; } }

		/// <summary>
		/// Creates a new vector group or retrieves an existing group for the given (position, count)
		/// pair.
		/// </summary>
		public TableVectorGroup this[int position, int count]
		{
			get
			{
				// A zero or negative count is rejected, since such a group would cover no vectors.
				if (count <= 0)
					throw new ArgumentException();
				int index;
				if (FindObjectIndex(new Point(position, count), out index))
					return this[index];
				TableVectorGroup vg = new TableVectorGroup(this, position, count );
				// On a miss, index is the sorted insert point, so the list stays in CompareTo
				// order and the map gets the new group as well.
				InnerList.Insert(index, vg);
				_map.InsertGroup(vg);
				return vg;
			}
		}
		#endregion


		#region IC1SerializableObject Members
		void IC1SerializableObject.SetParent(object parent)
		{
		}
		void IC1SerializableObject.AfterDeserialization(SerializerBase serializer)
		{
			// The map is rebuilt once loading is done, because the list is not sorted or indexed
			// while it is deserialized.
			RebuildPositionMap();
		}

		string IC1SerializableObject.Text { get { return null;} set{;} }
		#endregion

		#region Internal Data Binding

		internal C1.FenleVel.DataBinding.C1DataBinding FindBindingForSource(int idx, C1.FenleVel.DataBinding.C1DataBinding currentDB)
		{
			// Scans from the end, so at equal coverage later groups in sort order, which are
			// narrower at the same start, take precedence.
			for (int i = InnerList.Count - 1; i >= 0; i--)
			{
				TableVectorGroup group = this[i];
				if (group.Position <= idx && group.LastPosition >= idx)
				{
					if (group.DataBindingMode != DataBindingModeEnum.None 
						&& group.DataBinding.DataSource == currentDB.DataSource
						&& group.DataBinding.Grouping.Defined
						)
						return group.DataBinding;
				}
			}
			return null;
		}

		internal C1.FenleVel.DataBinding.C1DataBinding FindBinding(int idx)
		{
			for (int i = InnerList.Count - 1; i >= 0; i--)
			{
				TableVectorGroup group = this[i];
				if (group.Position <= idx && group.LastPosition >= idx && group.DataBindingMode != DataBindingModeEnum.None)
					return group.DataBinding;
			}
			return null;
		}

		internal TableVectorGroup AddGroup(int startNumber, int count)
		{
			TableVectorGroup vg = new TableVectorGroup(this, startNumber, count);
			// Unlike the indexer, this goes through Add without the sorted-index insert or a map
			// update.
			Add(vg);
			return vg;
		}
		#endregion

		#region Public properties for data binding

		/// <summary>
		/// Determines whether data binding mode is defined for any of the vector groups
		/// contained in the collection.
		/// </summary>
		public bool DataBindingDefined
		{
			get { return DataBindingMode != DataBindingModeEnum.None; }
		}

		/// <summary>
		/// Determines the mode in which the data binding works for the vector groups
		/// contained in the collection.
		/// </summary>
		public DataBindingModeEnum DataBindingMode
		{
			get
			{
				bool hasList = false;
				foreach (TableVectorGroup group in this)
				{
					switch (group.DataBindingMode)
					{
						case DataBindingModeEnum.List:
							hasList = true;
							break;
						case DataBindingModeEnum.Internal:
						default:
							break;
					}
				}
				if (!hasList)
					return DataBindingModeEnum.None;
				return DataBindingModeEnum.List;
			}
		}
		#endregion
	}
}
