/*
 * Holds one region of a metafile page: its bounds, kind, link text, source record index and cell
 * offsets. It defines the ordering that MetafileLayout uses both for sorting and for binary search
 * by point, and it splits its bounds into columns.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using C1.Util.Win;
using C1.FenleVel;

	#region MetafileRegion
	/// <summary>
	/// Contains required metafile hyperlink information.
	/// </summary>
	internal class MetafileRegion : IComparable
	{
		#region ctor
		public MetafileRegion( int commentRecIndex, MetafileLayout.RegionKind type, Rectangle rect, string hyperlinkCommentText, int[] cellWidths)
		{
			
			_commentRecordIndex = commentRecIndex;
			_type = type;
			_rect = rect;
			_hyperlinkCommentText = hyperlinkCommentText;
			_cellWidths = cellWidths;
		}
		#endregion ctor
		
		#region public interface: Hit test routines

		public void SetOrder( int index )
		{
			this._index = index;
		}

		public int SourceIndex
		{
			get
			{
				return _commentRecordIndex;
			}
		}

		public int OrderIndex
		{
			get
			{
				return _index;
			}
		}

		public MetafileLayout.RegionKind Kind
		{
			get
			{
				return _type;
			}
		}

		public Rectangle Bounds
		{
			get
			{
				return _rect;
			}
		}

		public string LinkName
		{
			get { return _hyperlinkCommentText; }
		}

		//
		// Methods
		//

		public Rectangle GetColumn(int cellIndex)
		{
			// _cellWidths holds cumulative offsets from Bounds.X, so column i spans w[i]..w[i+1].
			// With {0,30,80}, column 1 starts at X+30 and is 50 wide.
			return new Rectangle( 	Bounds.X + _cellWidths[cellIndex],
									Bounds.Y,
									_cellWidths[cellIndex + 1] - _cellWidths[cellIndex],
									Bounds.Height);
		}
		public Rectangle GetColumnSpan(int cellIndex, int numCells)
		{
			return new Rectangle( 	Bounds.X + _cellWidths[cellIndex],
									Bounds.Y,
									_cellWidths[cellIndex + numCells] - _cellWidths[cellIndex],
									Bounds.Height);
		}
		public int FindColumn( Point p )
		{
			if( _rect.Contains(p) )
			{
				// n offsets define n-1 columns. A region with offsets {0}, such as the page-end
				// entry, has none and always gives -1.
				for( int i = 0; i < _cellWidths.Length - 1; i++ )
				{
					if( GetColumn(i).Contains(p) )
						return i;
				}
			}
			return -1;
		}

		#endregion

		#region private stuff
		
		private int _index = -1; // zero-based index
		private int _commentRecordIndex = -1;
		private MetafileLayout.RegionKind _type = MetafileLayout.RegionKind.None;
		private Rectangle _rect = Rectangle.Empty;
		private string _hyperlinkCommentText = null;
		private int[] _cellWidths;
		#endregion ~private stuff
		
		int IComparable.CompareTo(object obj)
		{
			if( obj is MetafileRegion )
				return CompareTo( (MetafileRegion)obj );
			
			if (obj is Point)
				return CompareTo ((Point)obj);

			// Only regions and points can be compared; any other type throws.
			throw new ArgumentException();
		}

		private int CompareTo( MetafileRegion b )
		{
			MetafileRegion a = this;
		
			// Equal bounds are the only case that returns 0. Regions on the same row order by X,
			// and ties count as less.
			if( a.Bounds == b.Bounds ) return 0;
			
			if( MetafileLayout.SameRow(a.Bounds, b.Bounds) )
			{
				if( a.Bounds.X > b.Bounds.X ) return 1;
				else return -1;
			}
			
			if( a.Bounds.Y < b.Bounds.Y || (a.Bounds.Y == b.Bounds.Y && a.Bounds.X <= b.Bounds.X) )	return -1;
			else return +1;
		}

		private int CompareTo( Point p )
		{
			if( this.Bounds.Contains(p) )	return 0;	// Matching
			// Returns -1 (region before the point) when the region is wholly above the point, or
			// on its line and wholly to its left. This matches the row-then-left-to-right sort
			// order.
			if( this.Bounds.Bottom <= p.Y || (this.Bounds.Top <= p.Y && this.Bounds.Right <= p.X) )	return -1;
			return 1;
		}
	}
	#endregion MetafileRegion
