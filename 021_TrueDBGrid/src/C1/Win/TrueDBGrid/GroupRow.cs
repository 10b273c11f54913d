/*
 * Describes a group header or group footer row that covers an inclusive range of underlying rows
 * at a given grouping depth. An expanded flag decides which type it reports, and Clone copies it
 * through the copy constructor.
 */
using System.Collections;
using System.ComponentModel;
using C1.Win.TrueDBGrid.BaseGrid;

namespace C1.Win.TrueDBGrid
{
	public class GroupRow : ViewRow
	{
		// Fields...
		private bool m_IsGroupRowExpanded;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ViewRowList m_rows;
		internal RowTypeEnum Kind;

		internal string GroupValue = string.Empty;
		internal int FirstRow = -1;
		internal int LastRow = -1;
		internal int Depth = -1;
		internal Hashtable Items = new Hashtable();
		internal Hashtable Lookup = new Hashtable();

		// Constructor
		internal GroupRow(int startIndex, int endIndex, string strText, int groupLevel, RowTypeEnum rowType)
		{
			this.FirstRow = startIndex;
			this.LastRow = endIndex;
			this.GroupValue = strText;
			this.Depth = groupLevel;
			this.Kind = rowType;
		}

		internal bool IsExpanded
		{
			get
			{
				return m_IsGroupRowExpanded;
			}
			set
			{
				m_IsGroupRowExpanded = value;
			}
		}

		// copy constructor
		internal GroupRow(GroupRow gr) : base(gr)
		{
			this.FirstRow = gr.FirstRow;
			this.LastRow = gr.LastRow;
			this.GroupValue = gr.GroupValue;
			this.Depth = gr.Depth;
			this.Kind = gr.Kind;
			// The child row list is copied into a new ViewRowList; Items and Lookup are not
			// copied.
			this.m_rows = new ViewRowList(null, gr.m_rows);
			this.m_IsGroupRowExpanded = gr.IsExpanded;
		}

		// Clone Method

		internal override ViewRow Clone()
		{
			// Returns a new GroupRow rather than a plain ViewRow, so the group fields and expanded
			// state carry over to the copy.
			return new GroupRow(this);
		}


		// Properties...
		public override RowTypeEnum RowType
		{
			get
			{
				// Any kind other than FooterRow is reported from the expanded flag alone, so the
				// stored Kind only matters for footers.
				if (Kind != RowTypeEnum.FooterRow)
				{
					if (IsExpanded)
					{
						return RowTypeEnum.ExpandedGroupRow;
					}
					else
					{
						return RowTypeEnum.CollapsedGroupRow;
					}
				}
				else
				{
					return Kind;
				}
			}
		}

		public string GroupedText
		{
			get
			{
				return GroupValue;
			}
		}

		public int Level
		{
			get
			{
				return Depth;
			}
		}

		public int StartIndex
		{
			get
			{
				return FirstRow;
			}
		}

		public int EndIndex
		{
			get
			{
				return LastRow;
			}
		}

		public int Count
		{
			get
			{
				// Both ends are inclusive: StartIndex 3 and EndIndex 7 give 5 rows, and equal ends
				// give 1.
				return (LastRow - FirstRow + 1);
			}
		}
	}
}
