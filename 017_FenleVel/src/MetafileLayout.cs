/*
 * Builds an ordered list of regions for one metafile page and answers hit tests and coordinate
 * conversions on it. The constructor reads the reference DPI and converts the page to EMF. It then
 * walks every record, tracking text alignment and fonts by handle and passing text-output records
 * to Process_EXTTEXTOUTW. Finally it sorts the list, numbers each entry, and appends a page-end
 * entry. Hit tests rely on that sort order and on the point comparison in MetafileRegion.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Drawing.Imaging;

using C1.Util.Win;
using C1.FenleVel;

	/// <summary>
	/// Contains hyperlinks extracted from EMF and provides methods to query them.
	/// </summary>
	internal partial class MetafileLayout
	{
		private ArrayList _list = new ArrayList();
		private Hashtable _fontHandlesTable = new Hashtable();

		private uint _textAlign;

		public MetafileLayout( Metafile mf, float refGraphicsScaleX, float refGraphicsScaleY)
		{
			if( mf != null )
			{
				// get reference graphics sizes 
				try 
				{
					MetafileInfo mi;
					// If reading the metafile information throws, the DPI falls back to the
					// metafile's own resolution.
					GraphicsUtils.GetMetafileInfo(mf, out mi);
					_refGraphicsDpiX = mi.ReferenceGraphicsDpi.X;
					_refGraphicsDpiY = mi.ReferenceGraphicsDpi.Y;
				}
				catch 
				{
					_refGraphicsDpiX = mf.HorizontalResolution;
					_refGraphicsDpiY = mf.VerticalResolution;
				}
				
				// enumerate metafile
				_hdc = Win32.GetDC( IntPtr.Zero );
				try
				{
					// The records must be in EMF form because the callback decodes them as EMF
					// structures.
					Metafile mfNew = GraphicsUtils.ConvertToEmf(mf, null);
					try
					{
						using(GraphicsHolder dcHolder = GraphicsHolder.FromBitmap() )
						{
							_gRefDpiX = dcHolder.Graphics.DpiX;
							_gRefDpiY = dcHolder.Graphics.DpiY;
							// A metafile made at real screen resolution maps one to one. Otherwise
							// the converted EMF resolution is divided by the caller's scale; for
							// example, 192 / 2 gives 96.
							if( GraphicsUtils.IsScreenRealResolution(mf.HorizontalResolution, mf.VerticalResolution) )
							{
								_scaleX = _scaleY = 1;
							} 
							else 
							{
								_scaleX = mfNew.HorizontalResolution / refGraphicsScaleX;
								_scaleY = mfNew.VerticalResolution / refGraphicsScaleY;
							}

							// During enumeration this holds the index of the record being
							// processed. It is -1 outside enumeration.
							_curRecIndex = 0;
							dcHolder.Graphics.EnumerateMetafile(mfNew, 
								Point.Empty, 
								new Graphics.EnumerateMetafileProc(this.EnumHyperlinksCB),
								IntPtr.Zero);
							_curRecIndex = -1;
						}
					}
					finally
					{
						// ConvertToEmf may return the input itself, so only a new copy is disposed
						// and the caller's metafile stays usable.
						if( mfNew != mf )
							mfNew.Dispose();
					}
				
				}
				finally
				{
					// The screen DC is held for the whole enumeration and released even if
					// enumeration throws.
					Win32.ReleaseDC( IntPtr.Zero, _hdc );
				}
				// Sorting uses MetafileRegion's ordering (row by row, then left to right). Each
				// region's OrderIndex then equals its position in the list.
				_list.Sort();
				int index = 0;
				// update zero-based indexes
				foreach( MetafileRegion hi in _list )
					hi.SetOrder( index++ );
			}
			// This page-end entry is added after sorting so it is always last. Its zero-size
			// rectangle contains no point, and its Kind of All matches any nonzero filter. A
			// forward hit-test scan therefore ends on it instead of running off the list.
			_list.Add( new MetafileRegion( -1, RegionKind.All, 
				new Rectangle( int.MaxValue, int.MaxValue, 0, 0), string.Empty, new int[]{0} ) );
			((MetafileRegion)_list[_list.Count - 1]).SetOrder( _list.Count - 1 );
		}

		private void ClearFonts()
		{
			_fontHandlesTable.Clear();
			_curFont = null;
		}

		private unsafe void Process_SETTEXTALIGN( IntPtr recData, int recDataSize)
		{
			Win32.EMRSETTEXTALIGN* rec = (Win32.EMRSETTEXTALIGN*)recData.ToPointer();
			_textAlign = rec->iMode;
		}
 
		private unsafe void Process_EXTCREATEFONTINDIRECTW(IntPtr recData, int recDataSize)
		{
			Win32.EMREXTCREATEFONTINDIRECT_UNMANAGED* rec = (Win32.EMREXTCREATEFONTINDIRECT_UNMANAGED*)recData.ToPointer();
			// If a handle already has a font, the first one is kept until a delete record frees
			// that handle.
			if( !_fontHandlesTable.ContainsKey(rec->ihFont) )
				_fontHandlesTable.Add( rec->ihFont, rec->elfw.elfLogFont );
		}

		private unsafe void Process_SELECTOBJECT(IntPtr recData, int recDataSize)
		{
			Win32.EMRSELECTOBJECT* rec = (Win32.EMRSELECTOBJECT*)recData.ToPointer();
			// Handles with the high bit set are ignored. Only handles recorded from font-creation
			// records can become the current font.
			if( (rec->ihObject & 0x80000000u) == 0 && _fontHandlesTable.ContainsKey(rec->ihObject) )
			{
				_curFont = (Win32.LOGFONT_UNMANAGED)_fontHandlesTable[rec->ihObject]; 
			}
		}

		private unsafe void Process_DELETEOBJECT(IntPtr recData, int recDataSize)
		{
			Win32.EMRDELETEOBJECT* rec = (Win32.EMRDELETEOBJECT*)recData.ToPointer();
			if( _fontHandlesTable.ContainsKey(rec->ihObject) )
				_fontHandlesTable.Remove( rec->ihObject );
		}

		private unsafe bool EnumHyperlinksCB(EmfPlusRecordType recordType, int flags, int recordDataSize, IntPtr recordData, PlayRecordCallback playRecordCallback)
		{
			if( recordType == EmfPlusRecordType.EmfSetTextAlign )
				Process_SETTEXTALIGN( recordData, recordDataSize );
			else if( recordType == EmfPlusRecordType.EmfExtCreateFontIndirect )
				Process_EXTCREATEFONTINDIRECTW( recordData, recordDataSize );
			else if( recordType == EmfPlusRecordType.EmfSelectObject )
				Process_SELECTOBJECT( recordData, recordDataSize );
			else if( recordType == EmfPlusRecordType.EmfDeleteObject )
				Process_DELETEOBJECT( recordData, recordDataSize );
			else if( recordType == EmfPlusRecordType.EmfExtTextOutW )
				Process_EXTTEXTOUTW( recordData, recordDataSize );

			// Every record advances the index, including ignored ones. Returning true keeps the
			// enumeration going to the last record.
			++_curRecIndex;
			return true  ;
		}
		
		/// <summary>
		/// Overlap test on half-open intervals, with the ends swapped first if reversed. Touching
		/// intervals do not count: [0,10) and [10,20) fail all four tests.
		/// </summary>
		private static bool IsOverlapped( int l1, int r1, int l2, int r2)
		{
			if( r1 < l1 ) Utils.Swap( ref l1, ref r1);
			if( r2 < l2 ) Utils.Swap( ref l2, ref r2);
		
			if( l1 <= l2 && l2 < r1 ) return true;
			if( l1 < r2 && r2 <= r1 ) return true;
			
			if( l2 <= l1 && l1 < r2 ) return true;
			if( l2 < r1 && r1 <= r2 ) return true;
			
			return false;
		}

		public MetafileRegion HitTest( Point p)
		{
			return HitTestFiltered(p, RegionKind.Primary);
		}
		public MetafileRegion HitTestFiltered( Point p, RegionKind flags)
		{
			// ArrayList.BinarySearch calls each region's CompareTo(Point). A hit gives the
			// containing region; a miss gives the complement of the insertion point.
			int i = _list.BinarySearch(p);
			if( i < 0 )
			{
				i = ~i;
				#region Optimization: limited backward search
				// Steps back from the insertion point to find a region that contains the point. It
				// gives up after passing two places where the left edge drops relative to the next
				// region, which marks row starts in the sorted list.
				for(int cBacklook = 2, ii = i - 1; ii >= 0 && cBacklook > 0; ii--)
				{
					MetafileRegion hi = (MetafileRegion)_list[ii];
					if( hi.Bounds.Contains(p) )
					{
						i = ii;
						break;
					}

					if( (ii + 1 < _list.Count) && (hi.Bounds.Left > ((MetafileRegion)_list[ii + 1]).Bounds.Left) )
						cBacklook--;
				}
				#endregion
			}
			// Returns the first region from i onward whose kind matches the filter, without
			// checking that it contains the point. Callers such as GetLinkAt check Bounds
			// themselves.
			for(int ii=i;ii<_list.Count;ii++)
			{
				MetafileRegion hi = (MetafileRegion)_list[ii];
				if( (hi.Kind & flags) != 0)
					return hi;
			}
			return null;
		}

		public MetafileRegion GetRegion( int index )
		{
			return GetRegionFiltered(index, RegionKind.Primary);
		}

		public MetafileRegion GetRegionFiltered( int index, RegionKind flags)
		{
			// An index outside the list makes the ArrayList indexer throw.
			return _list[index] as MetafileRegion;
		}
		
		public string GetLinkAt( Metafile mf, Point p )
		{
			MetafileRegion h = HitTestFiltered(p, RegionKind.Primary);
			if( h == null || !h.Bounds.Contains(p) ) return string.Empty;

			return h.LinkName;
		}

		public Point ToScreenPoint( PointF p)
		{
			// Rounds to the nearest pixel after scaling; with scale 2, (10.4, 3.6) becomes (21,
			// 7).
			if( _scaleX == 1 && _scaleY == 1) return Point.Round(p);
			return new Point( (int)Math.Round( p.X * _scaleX ), (int)Math.Round( p.Y * _scaleY ) );
		}

		public Point ToScreenPoint( Point p)
		{
			return ToScreenPoint( new PointF(p.X, p.Y) );
		}
		
		public Point ToMetafilePoint( Point p)
		{
			if( _scaleX == 1 && _scaleY == 1) return p;
			return new Point( (int)Math.Round( p.X / _scaleX ), (int)Math.Round( p.Y / _scaleY ) );
		}

		public Rectangle ToMetafileRect( Rectangle r)
		{
			if(_scaleX == 1 && _scaleY == 1 ) return r;
			return new Rectangle( 	(int)Math.Round( r.X / _scaleX ), 
									(int)Math.Round( r.Y / _scaleY ), 
									(int)Math.Round( r.Width / _scaleX ), 
									(int)Math.Round( r.Height / _scaleY ) );
		}

		public static bool IsPageEnd( MetafileRegion region )
		{
			// Only the page-end entry added by the constructor has source index -1.
			return region != null && region.SourceIndex == -1;
		}

		public static bool SameRow( Rectangle a, Rectangle b )
		{
			// Each rectangle loses 15% of its height at top and bottom before the overlap test. A
			// rect at top 0 and another at top 15, both 20 high, become 3..17 and 18..32, so they
			// are not in the same row.
			int top1 = (int)Math.Round( a.Top + a.Height * 0.15 );
			int bottom1 = (int)Math.Round( a.Bottom - a.Height * 0.15 );
			int top2 = (int)Math.Round( b.Top + b.Height * 0.15 );
			int bottom2 = (int)Math.Round( b.Bottom - b.Height * 0.15 );
			return IsOverlapped( top1, bottom1, top2, bottom2 );
		}

		private float _refGraphicsDpiX = 0;
		private float _refGraphicsDpiY = 0;

		private float _gRefDpiX = 0;
		private float _gRefDpiY = 0;

		private float _scaleX = 0;
		private float _scaleY = 0;

		private int _curRecIndex = -1;

		private IntPtr _hdc;

		private object _curFont;

		public int RegionCount
		{
			get
			{
				return _list.Count;
			}
		}

		[Flags]
		public enum RegionKind
		{
			None = 0,
			/// <summary>
			/// All sets every bit, so it matches any nonzero filter in HitTestFiltered.
			/// </summary>
			All = -1,
			Primary = 1,
			Secondary = 2,
		}
	}
