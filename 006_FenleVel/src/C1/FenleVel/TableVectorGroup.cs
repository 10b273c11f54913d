using System;
using System.Xml.Serialization;
using System.ComponentModel;
using C1.FenleVel;
using C1.FenleVel.DataBinding;
using System.Drawing;
using C1.FenleVel.Serialization;
using C1.FenleVel.NativeSerialization;
using C1.FenleVel.Scripting;

namespace C1.FenleVel
{
	// CLR class serialization for both XML- and NativeXml serializers.
	[C1ClassSerialization(true)]	
	/// <summary>
	/// Encapsulates a group of vectors profiling the <see cref="RenderTable"/>
	/// object. You cannot create instances of this class directly, as it is
	/// a constituent class. Use the <see cref="T:C1.FenleVel.TableVectorGroupCollection"/>
	/// and its indexing operator for creating your own vector groups.	
	/// </summary>
	public class TableVectorGroup
		: IComparable, IStyleOwner, IDocumentLocation, IC1NativeSerializable, IBindingHost, IScriptContext, ISplitBehaviorObject
	{
		/// <summary>
		/// These bits share _flags, which is saved as the Flags attribute and the NS tag 3 value.
		/// Changing a value breaks loading of saved documents.
		/// </summary>
		internal const int SplitBehaviorFlag		= 0x0001;
		internal const int PageHeaderFlag			= 0x0002;
		internal const int PageFooterFlag			= 0x0004;
		internal const int ColumnHeaderFlag			= 0x0008;
		internal const int ColumnFooterFlag			= 0x0010;

		/// <summary>
		/// Only the split bit is on by default, so a new group is not a header or footer. The
		/// default values of _flags and of SerializeFlags must stay equal, or default groups get
		/// written out.
		/// </summary>
		internal const int BaseFlags				= SplitBehaviorFlag;

		internal const SplitBehaviorEnum DefaultSplitBehavior = SplitBehaviorEnum.SplitIfNeeded;

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal const int DefaultSerializeFlags	= SplitBehaviorFlag;

		[C1ParentReference] private TableVectorGroupCollection _owner;
		[XmlAttribute("StartNumber")] int _position;
		[XmlAttribute("Count")] int _count;
		[XmlAttribute("MinVectorsBefore"), DefaultValue(0)] int _minVectorsBefore;
		[XmlAttribute("MinVectorsAfter"), DefaultValue(0)] int _minVectorsAfter;
		[XmlElement("Style"), C1ReferenceDest, C1TypeSerialization(C1TypeSerializationEnum.None)] Style _style;
		[XmlElement("CellStyle"), C1ReferenceDest, C1TypeSerialization(C1TypeSerializationEnum.None)] Style _cellStyle;
		[XmlAttribute("SplitBehavior"), DefaultValue(DefaultSplitBehavior)]
		SplitBehaviorEnum _splitBehavior = DefaultSplitBehavior;
		[XmlElement("DataBinding"), C1TypeSerialization(C1TypeSerializationEnum.None), C1ReferenceDest] C1DataBinding _dataBinding;
		[XmlElement("SpanVectors"), C1TypeSerialization(C1TypeSerializationEnum.None)] int[] _spanVectors;
		[XmlAttribute("PageBreak"), DefaultValue(GroupPageBreakBehavior.None)] GroupPageBreakBehavior _pageBreakBehavior;
		
		const GroupPageBreakBehavior PageBreakBehaviorDefaultValue = GroupPageBreakBehavior.None;

		// Flags stored in SerializeFlags property; not accessible from outside:
		int _flags = BaseFlags;

		[XmlAttribute("Flags"), DefaultValue(DefaultSerializeFlags)]
		private int SerializeFlags
		{
			get { return _flags; }
			set
			{
				int mask = BaseFlags;
				// Only a stored split bit that differs from the default of on is treated as an
				// older record. A value with the bit clear maps to Never, so XML whose Flags
				// attribute is 0 loads as non-splitting.
				if ((value & SplitBehaviorFlag) != (mask & SplitBehaviorFlag))
				{
					// VectorGroup coming from an old version:
					if ((value & SplitBehaviorFlag) == 0)
						_splitBehavior = SplitBehaviorEnum.Never;
					else
						_splitBehavior = DefaultSplitBehavior;
				}
				// Bit 0x0001 is always forced on, so a stored Flags value without it is never
				// written back; the split setting now lives in SplitBehavior, and the bit only
				// tells an older record apart.
				_flags = value | SplitBehaviorFlag;
			}
		}

		//---------------------------------------------------------------------------
		#region NativeSerialization
		// NativeSerialization tags:
		const int NSTag_StartNumber			= 1;
		const int NSTag_Count				= 2;
		const int NSTag_Flags				= 3;
		const int NSTag_MinVectorsBefore	= 4;
		const int NSTag_MinVectorsAfter		= 5;
		const int NSTag_SplitBehavior		= 6;
		const int NSTag_Style				= 7;
		const int NSTag_CellStyle			= 8;
		const int NSTag_DataBinding			= 9;
		const int NSTag_SpanVectors			= 10;
		const int NSTag_PageBreakBehavior	= 11;

		internal virtual void NS_Serialize(NativeSerializationWriter stream)
		{
			// Fields equal to the given default are skipped. NS_Deserialize then leaves the
			// field-initializer value, so each default here must match that field's initial value.
			stream.Write(NSTag_StartNumber, _position, 0);
			stream.WriteRequired(NSTag_Count, _count);
			// BaseFlags is the default here, in step with the _flags initializer, so a group with
			// no header or footer flags writes nothing for this tag.
			stream.Write(NSTag_Flags, _flags, BaseFlags);
			stream.Write(NSTag_MinVectorsBefore, _minVectorsBefore, 0);
			stream.Write(NSTag_MinVectorsAfter, _minVectorsAfter, 0);
			stream.WriteEnum(NSTag_SplitBehavior, (int)_splitBehavior, (int)DefaultSplitBehavior);
			stream.WriteBranch(NSTag_Style, _style);
			stream.WriteBranch(NSTag_CellStyle, _cellStyle);
			stream.WriteBranch(NSTag_DataBinding, _dataBinding, /*canBeNull:*/ true, /*isCompound:*/ false);
			stream.WriteArrayOfValues(NSTag_SpanVectors, _spanVectors);
			stream.WriteEnum(NSTag_PageBreakBehavior, (int)_pageBreakBehavior, (int)PageBreakBehaviorDefaultValue);
		}

		internal virtual void NS_Deserialize(NativeSerializationReader stream)
		{
			// The owner comes from the reader context because it is not itself serialized, and
			// Table and the header checks dereference it.
			_owner = (TableVectorGroupCollection)stream.Owner;
			while (stream.CanReadMore())
				NS_DeserializeProp(stream);
		}

		internal virtual void NS_DeserializeProp(NativeSerializationReader stream)
		{
			// Unknown tags fall through without action, so data from a newer format with extra
			// tags still loads.
			switch (stream.Tag)
			{
				case NSTag_StartNumber:
					_position = stream.ReadInt32();
					break;
				case NSTag_Count:
					_count = stream.ReadInt32();
					break;
				case NSTag_Flags:
					// This path goes through the SerializeFlags setter, so a cleared split bit
					// is migrated into _splitBehavior as on the XML path.
					SerializeFlags = stream.ReadInt32();
					break;
				case NSTag_MinVectorsBefore:
					_minVectorsBefore = stream.ReadInt32();
					break;
				case NSTag_MinVectorsAfter:
					_minVectorsAfter = stream.ReadInt32();
					break;
				case NSTag_SplitBehavior:
					_splitBehavior = (SplitBehaviorEnum)stream.ReadEnum();
					break;
				case NSTag_Style:
					// The current value is passed so that a reference already seen in the stream
					// resolves to the shared Style instance.
					_style = stream.GetRef(_style);
					break;
				case NSTag_CellStyle:
					_cellStyle = stream.GetRef(_cellStyle);
					break;
				case NSTag_DataBinding:
					_dataBinding = (C1DataBinding)stream.GetRefTyped(_dataBinding, null, typeof(C1DataBinding));
					break;
				case NSTag_SpanVectors:
					_spanVectors = (int[])stream.ReadArrayOfValues();
					break;
				case NSTag_PageBreakBehavior:
					_pageBreakBehavior = (GroupPageBreakBehavior)stream.ReadEnum();
					break;
			}
		}
		#endregion


		/// <summary>
		/// Used by deserialization, which sets _owner afterwards; until then Table and the header
		/// setters would fail on a null owner.
		/// </summary>
		internal TableVectorGroup() { }
		internal TableVectorGroup(TableVectorGroupCollection owner, int pos, int count)
		{
			_owner = owner;
			_position = pos;
			_count = count;
		}

		internal void SetCount(int count)
		{
			_count = count;
		}


		/// <summary>
		/// A null style means "not yet created" and is skipped, so reading Style or CellStyle here
		/// would needlessly allocate.
		/// </summary>
		internal void RegisterStyles(C1PrintDocument.StyleCollector refs)
		{
			if (_style != null)
				refs.Add(_style);
			if (_cellStyle != null)
				refs.Add(_cellStyle);
		}



		#region Internal API

		internal bool HasOwnStyle { get { return _style != null;} }
		internal bool HasOwnCellStyle { get { return _cellStyle != null; } }
		/// <summary>
		/// These setters change position and count without touching the owner's position map.
		/// Callers must rebuild it afterwards, as ApplyRemoval and ApplyInsertion do.
		/// </summary>
		internal int InternalPosition { get{ return _position; } set { _position = value; } }
		internal int InternalCount { get { return _count; } set { _count = value; } }
		#endregion


		#region Public API

		/// <summary>
		/// Assigns a new value to the TableVectorGroup by copying the values from the
		/// specified source.
		/// </summary>
		/// <param name="source">TableVectorGroup object that is the source of values.</param>
		public void AssignFrom(TableVectorGroup source)
		{
			// Header and footer flags are copied without the single-owner checks of the PageHeader
			// and related setters. Position, count, data binding, span vectors and page-break
			// behavior are not copied.
			_flags = source._flags;
			_minVectorsAfter = source._minVectorsAfter;
			_minVectorsBefore = source._minVectorsBefore;
			_splitBehavior = source._splitBehavior;
			// Reading Style on the target creates its style if it is absent before the source
			// values are copied in.
			if (source._style != null)
				Style.AssignNonInheritedFrom(source.Style);
			else
				_style = null;
			if (source._cellStyle != null)
				CellStyle.AssignNonInheritedFrom(source.CellStyle);
			else
				_cellStyle = null;
		}


		/// <summary>
		/// The <see cref="T:C1.FenleVel.TableVectorGroupCollection"/> object by which
		/// the <see cref="T:C1.FenleVel.TableVectorGroup"/> is owned.
		/// </summary>
		public TableVectorGroupCollection Owner { get { return _owner; } }

		/// <summary>
		/// The <A>RenderTable</A> instance associated to this TableVectorGroup.
		/// </summary>
		public RenderTable Table { get { return _owner.Table; } }
		

		/// <summary>
		/// The beginning position of a vector group.
		/// </summary>
		public int Position { get { return _position; } }

		/// <summary>
		/// The number of vectors in a group.
		/// </summary>
		public int Count { get { return _count; } }
		
		/// <summary>
		/// The last position of a vector in a group.
		/// </summary>
		public int LastPosition { get { return _position + _count - 1; } }

		/// <summary>
		/// Specifies the allowed splitting behavior of a vector group.
		/// </summary>
		public SplitBehaviorEnum SplitBehavior
		{
			get { return _splitBehavior; }
			set { _splitBehavior = value; }
		}
		
		/// <summary>
		/// Specify to allow a vector group to be splitted if the table width/height
		/// exceeds the page width/height.
		/// </summary>
		[Obsolete("Use SplitBehavior instead")]
		public bool CanSplit
		{
			get
			{
				// Any split mode other than Never reads as true. Setting true always maps to
				// SplitIfNeeded, so SplitIfLarge or SplitNewPage is lost on a round trip through
				// this property.
				return _splitBehavior == SplitBehaviorEnum.SplitIfLarge ||
					_splitBehavior == SplitBehaviorEnum.SplitIfNeeded ||
					_splitBehavior == SplitBehaviorEnum.SplitNewPage;
			}
			set
			{
				_splitBehavior = value ?
					SplitBehaviorEnum.SplitIfNeeded : SplitBehaviorEnum.Never;
			}
		}

		/// <summary>
		/// Specifies whether this group is treated as a table page header.
		/// </summary>
		public bool PageHeader
		{
			get { return Utils.HasFlag(_flags, PageHeaderFlag); }
			set
			{
				// Re-setting the current value returns early, so the group that already holds the
				// header does not hit the "already defined" error on itself.
				if (PageHeader == value)
					return;
				// Only one group per collection may be the page header. Clear the old one before
				// setting a new one.
				if (value && _owner.GetPageHeader() != null)
					throw new Exception(C1.FenleVel.Localization.Strings.TableVectorGroup.Errors.PageHeaderDefinedAlready);
				Utils.SetFlag(ref _flags, PageHeaderFlag, value);
			}
		}

		/// <summary>
		/// Specifies whether this group is treated as a table page footer.
		/// </summary>
		public bool PageFooter
		{
			get { return Utils.HasFlag(_flags, PageFooterFlag); }
			set
			{
				if (PageFooter == value)
					return;
				if (value && _owner.GetPageFooter() != null)
					throw new Exception(C1.FenleVel.Localization.Strings.TableVectorGroup.Errors.PageFooterDefinedAlready);
				Utils.SetFlag(ref _flags, PageFooterFlag, value);
			}
		}


		/// <summary>
		/// Specifies whether this group is treated as a table column header.
		/// </summary>
		public bool ColumnHeader
		{
			get { return Utils.HasFlag(_flags, ColumnHeaderFlag); }
			set
			{
				if (ColumnHeader == value)
					return;
				if (value && _owner.GetColumnHeader() != null)
					throw new Exception(C1.FenleVel.Localization.Strings.TableVectorGroup.Errors.ColumnHeaderDefinedAlready);
				Utils.SetFlag(ref _flags, ColumnHeaderFlag, value);
			}
		}

		/// <summary>
		/// Specifies whether this group is treated as a table column footer.
		/// </summary>
		public bool ColumnFooter
		{
			get { return Utils.HasFlag(_flags, ColumnFooterFlag); }
			set
			{
				if (ColumnFooter == value)
					return;
				if (value && _owner.GetColumnFooter() != null)
					throw new Exception(C1.FenleVel.Localization.Strings.TableVectorGroup.Errors.ColumnFooterDefinedAlready);
				Utils.SetFlag(ref _flags, ColumnFooterFlag, value);
			}
		}


		/// <summary>
		/// Gets or sets flags specifying whether this group (collection of vectors) is 
		/// treated as a table header (<see cref="TableHeaderEnum.Page"/>) and/or as a column header
		/// (<see cref="TableHeaderEnum.Column"/>).
		/// </summary>
		public TableHeaderEnum Header
		{
			get
			{
				TableHeaderEnum f = TableHeaderEnum.None;
				if (PageHeader)
					f |= TableHeaderEnum.Page;
				if (ColumnHeader)
					f |= TableHeaderEnum.Column;
				return f;
			}

			set
			{
				// PageHeader is set before ColumnHeader, so if the column check throws, the page
				// flag has already changed.
				PageHeader = (value & TableHeaderEnum.Page) != 0;
				ColumnHeader = (value & TableHeaderEnum.Column) != 0;
			}
		}


		/// <summary>
		/// Gets or sets flags specifying whether this group (collection of vectors) is 
		/// treated as a table footer (<see cref="TableFooterEnum.Page"/>) and/or as a column footer
		/// (<see cref="TableFooterEnum.Column"/>).
		/// </summary>
		public TableFooterEnum Footer
		{
			get
			{
				TableFooterEnum f = TableFooterEnum.None;
				if (PageFooter)
					f |= TableFooterEnum.Page;
				if (ColumnFooter)
					f |= TableFooterEnum.Column;
				return f;
			}

			set
			{
				PageFooter = (value & TableFooterEnum.Page) != 0;
				ColumnFooter = (value & TableFooterEnum.Column) != 0;
			}
		}


		/// <summary>
		/// The minimum number of vectors in a table which must be printed after that
		/// table has been splitted.
		/// </summary>
		public int MinVectorsBefore
		{
			get { return _minVectorsBefore; }
			set { _minVectorsBefore = value; }
		}

		/// <summary>
		/// The minimum number of vectors in a table which must be printed before
		/// the table is splitted.
		/// </summary>
		public int MinVectorsAfter
		{
			get { return _minVectorsAfter; }
			set { _minVectorsAfter = value; }
		}


		/// <summary>
		/// Provides access to the style object used by this group of vectors.
		/// </summary>
		public Style Style
		{
			get
			{
				// Created on first read, so reading Style on a group that had none makes
				// HasOwnStyle true from then on.
				if (_style == null)
					_style = Style.Construct(this);
				return _style;
			}
		}

		/// <summary>
		/// Provides access to the style object used for cells which are present at least
		/// in one vector from this group. If there are several TableVectorGroup objects
		/// containing the vector, styles from the first group are used. If the first group
		/// doesn't define a cell style in its CellStyle member, the second group is asked, etc.
		/// </summary>
		public Style CellStyle
		{
			get
			{
				if (_cellStyle == null)
					_cellStyle = Style.Construct(this);
				return _cellStyle;
			}
		}

		/// <summary>Determine whether style needs to be serialized.</summary>
		protected bool ShouldSerializeStyle() { return _style != null && _style.ShouldSerialize(); }
		/// <summary>Determine whether style needs to be serialized.</summary>
		protected bool ShouldSerializeCellStyle() { return _cellStyle != null && _cellStyle.ShouldSerialize(); }
		#endregion


		#region Obsolete API

		/// <summary>
		/// Obsolete. Use 'Position' instead.
		/// </summary>
		[Obsolete("Use Position instead."), EditorBrowsable(EditorBrowsableState.Never)]
		public int StartNumber { get { return _position; } }
		
		/// <summary>
		/// Obsolete. Use 'LastPosition' instead.
		/// </summary>
		[Obsolete("Use LastPosition instead."), EditorBrowsable(EditorBrowsableState.Never)]
		public int LastNumber { get { return LastPosition; } }
		#endregion


		#region IComparable
		int IComparable.CompareTo(object obj)
		{
			// This compares either with another group or with a boxed Point whose X is the
			// position and Y is the count; FindObjectIndex relies on the Point form.
			Point pos;
			TableVectorGroup vg = obj as TableVectorGroup;
			if (vg != null)
				pos = new Point(vg._position, vg._count);
			else
				pos = (Point)obj;

			// Groups sort by position ascending. At equal position the larger count comes first,
			// for example (2,5) before (2,3), so wider groups precede narrower ones.
			int d = _position - pos.X;
			if (d == 0)
				return pos.Y - _count;
			return d;
		}
		#endregion

		#region IStyleOwner implementation
		object IStyleOwner.GetProp(int propId, IScriptContext sctx) { return null; }
		object IStyleOwner.GetAmbientPropValue(int propId, IScriptContext sctx) { return null; }
		object IStyleOwner.GetNonAmbientPropValue(int propId, IScriptContext sctx) { return null; }
		bool IStyleOwner.HasStyle { get { return HasOwnStyle; } }
		Style IStyleOwner.Style { get { return Style; } }
		IStyleOwner IStyleOwner.AmbientParent { get { return this.Table; } }
		C1.FenleVel.Dictionary IStyleOwner.Dictionary { get { return ((IStyleOwner)this.Table).Dictionary; } }
		EmbeddedFontCollection IStyleOwner.EmbeddedFonts { get { return ((IStyleOwner)this.Table).EmbeddedFonts; } }
		#endregion

		#region IC1NativeSerializable Members

		void IC1NativeSerializable.Serialize(NativeSerializationWriter stream)
		{
			NS_Serialize(stream);
		}

		void IC1NativeSerializable.Deserialize(NativeSerializationReader stream)
		{
			NS_Deserialize(stream);
		}
		#endregion

		#region internal data binding

		C1Page GetPreviewPage()
		{
			// Which collection owns the group decides whether its vectors are columns or rows. A
			// group in neither collection has no page.
			if (Owner == Table.ColGroups)
			{
				RenderTableFragment f = null;
				double lPos = 0, lSize = 0;
				if (!Table._GetColumnBounds(this.Position, this.Count, ref f, ref lPos, ref lSize))
					return null;
				return f.Page;
			}
			if (Owner == Table.RowGroups)
			{
				RenderTableFragment f = null;
				double lPos = 0, lSize = 0;
				if (!Table._GetRowBounds(this.Position, this.Count, ref f, ref lPos, ref lSize))
					return null;
				return f.Page;
			}
			return null;
		}

		internal TableVectorGroup GetPreviousGroup()
		{
			// This walks backwards to the nearest earlier group whose range fully encloses this
			// one. Because sorting puts wider groups first at equal position, that is the closest
			// enclosing parent.
			int oldIndex = _owner.IndexOf(this) - 1;
			for ( ; oldIndex >= 0; oldIndex--)
			{
				if (_owner[oldIndex].Position <= Position && _owner[oldIndex].LastPosition >= LastPosition)
					break;
			}
			if (oldIndex < 0)
				return null;
			return _owner[oldIndex];
		}

		internal C1DataBinding FindDataBinding()
		{
			// The search starts with this group and then climbs to enclosing groups, returning the
			// first one whose binding mode includes List.
			for (TableVectorGroup current = this; current != null; current = current.GetPreviousGroup())
				if ((current.DataBindingMode & DataBindingModeEnum.List) != 0)
					return current.DataBinding;
			return null;
		}

		internal GroupPageBreakBehavior PageBreak
		{
			get { return _pageBreakBehavior; }
			set { _pageBreakBehavior = value; }
		}
		#endregion

		#region Public properties for data binding

		/// <summary>
		/// Provides access to the <see cref="C1DataBinding"/> object which contains
		/// data binding information related to this group.
		/// </summary>
		public C1DataBinding DataBinding
		{
			get
			{
				if (_dataBinding == null)
					_dataBinding = new C1DataBinding(this);
				return _dataBinding;
			}
		}

		/// <summary>
		/// When displaying grouped rows (columns), specifies width (height) in points of spanned headers and footers
		/// that are associated with these groups.
		/// </summary>
		public int[] SpanVectors
		{
			get { return _spanVectors; }
			set { _spanVectors = value; }
		}

		/// <summary>
		/// Specifies whether data bindings are established starting from this group.
		/// </summary>
		public bool DataBindingDefined
		{
			get { return DataBindingMode != DataBindingModeEnum.None; }
		}

		/// <summary>
		/// Provides access to the data binding mode set for this group.
		/// </summary>
		public DataBindingModeEnum DataBindingMode
		{
			get
			{
				// Reads _dataBinding directly so that asking for the mode does not create a
				// binding object.
				if (_dataBinding != null)
					return _dataBinding.Mode;
				return DataBindingModeEnum.None;
			}
		}
		#endregion

		#region IDocumentLocation Members

		int IDocumentLocation.PageIndex
		{
			get
			{
				C1Page P = GetPreviewPage();
				if (P != null)
					return P.Index;
				return -1;
			}
		}

		int IDocumentLocation.PageNo
		{
			get
			{
				C1Page P = GetPreviewPage();
				if (P != null)
					return P.PageNo;
				return -1;
			}
		}

		RectangleD IDocumentLocation.Location
		{
			get
			{
				RectangleD r;

				RenderTableFragment frag = null;
				if (Owner == Table.ColGroups)
				{
					double lPos = 0, lSize = 0;
					// The fragment returned by _GetColumnBounds or _GetRowBounds gives the other
					// dimension. lPos is relative to the fragment, so both offsets are applied
					// afterwards.
					if (!Table._GetColumnBounds(this.Position, this.Count, ref frag, ref lPos, ref lSize))
						return RectangleD.Empty;
					r = new RectangleD(lPos, 0, lSize, frag._heighton_);
				}
				else if (Owner == Table.RowGroups)
				{
					double lPos = 0, lSize = 0;
					if (!Table._GetRowBounds(this.Position, this.Count, ref frag, ref lPos, ref lSize))
						return RectangleD.Empty;					
					r = new RectangleD(0, lPos, frag._widthon_, lSize);
				}
				else
					return RectangleD.Empty;
				// First this moves from fragment-local space to the fragment's own offset, then to
				// the fragment's bounds on the page.
				r.Offset(frag._offsetOnPageX, frag._offsetOnPageY);
				r.Offset(frag.BoundsOnPage.TopLeft);
				return r;
			}
		}

		UnitTypeEnum IDocumentLocation.LocationUnit
		{
			get	{ return this.Table.Document.ResolvedUnit; }
		}

		float IDocumentLocation.LocationDpi
		{
			get	{ return Table.Document.CreationDpi; }
		}
		#endregion

		#region IBindingHost
		C1PrintDocument IBindingHost.GetRenderingDocument()
		{
			return this.Table.Document;
		}

		C1DataBinding IBindingHost.GetEffectiveDataBindingContainer(C1DataBinding current)
		{
			// Starts at the parent rather than this group, so a group's own binding never contains
			// itself. With no enclosing bound group, the table decides.
			for (TableVectorGroup group = GetPreviousGroup(); group != null; group = group.GetPreviousGroup())
				if (group.DataBindingMode != DataBindingModeEnum.None)
					return group.DataBinding;
			return ((IBindingHost)Owner.Table).GetEffectiveDataBindingContainer(current);
		}

		IDocumentLocation IBindingHost.GetLocationProvider()
		{
			return this;
		}
		#endregion

		#region IScriptContext implementation
		C1PrintDocument IScriptContext.Document { get { return this.Table.Document; } }
		C1Page IScriptContext.Page { get { return null; } }
		C1DataBinding IScriptContext.GetActiveDataBinding() { return FindDataBinding(); }
		C1Hyperlink IScriptContext.Hyperlink { get { return null; } }
		C1LinkTarget IScriptContext.LinkTarget { get { return null; } }
		#endregion

		#region ISplitBehaviorObject implementation
		RenderObject ISplitBehaviorObject.RenderObject { get { return this.Table; } }
		RectangleD ISplitBehaviorObject.GetPageBounds(RenderFragment renderFragment)
		{
			// Assumes the fragment is a RenderTableFragment; any other type makes tableFragment
			// null and the next line throws.
			RenderTableFragment tableFragment = renderFragment as RenderTableFragment;
			RenderTable table = tableFragment.RenderObject;
			RectangleD rv = renderFragment.BoundsOnPage;
			if (this.Owner == table.RowGroups)
			{
				int iFrom, iTo;
				C1.FenleVel.RenderTableFragment.FindVectors(tableFragment._vectorsRow, this.Position, LastPosition, out iFrom, out iTo);
				rv.Height = 0;
				// Heights of vectors before iFrom move the top edge down. Heights from iFrom to
				// iTo make up the group's own extent within this fragment.
				for (int i = 0; i < iFrom; i++)
					rv.Y += tableFragment._vectorsRowHt[i];
				for (int i = iFrom; i <= iTo; ++i)
					rv.Height += tableFragment._vectorsRowHt[i];
			}
			else
			{
				int iFrom, iTo;
				C1.FenleVel.RenderTableFragment.FindVectors(tableFragment._vectorsCol, this.Position, LastPosition, out iFrom, out iTo);
				rv.Width = 0;
				for (int i = 0; i < iFrom; i++)
					rv.X += tableFragment._vectorsColWd[i];
				for (int i = iFrom; i <= iTo; ++i)
					rv.Width += tableFragment._vectorsColWd[i];
			}
			return rv;
		}
		#endregion
	}
}
