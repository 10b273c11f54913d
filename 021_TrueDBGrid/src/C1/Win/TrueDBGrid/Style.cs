/*
 * Wraps a StyleElement, which holds each visual attribute keyed by AttributeFlags and can have a
 * parent element, and exposes those attributes as typed properties whose setters report the change
 * through the Changed event via propertyChanged. Styles can be cloned, derived from one another
 * and merged by building an AttributeFlags mask and passing it to CopyAttributes. Cell conditions
 * are kept as an ArrayList stored under the CellCondition attribute and are searched up the parent
 * chain. For XML serialization, the protected properties record the style name, the parent name
 * and image indices, and Attach later resolves them against a frame. The Draw and Render methods
 * all funnel into DrawCellCore or DrawImageCore, which either paint a themed XP background or
 * delegate to the element's own paint.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using C1.Win.TrueDBGrid.Styles;
using C1.Win.TrueDBGrid.Design;
using C1.Win.TrueDBGrid.Localization;
using System.Xml.Serialization;
using System.Drawing.Design;
using System.Drawing.Printing;

namespace C1.Win.TrueDBGrid
{
	/// <include file='../../Doc/Style.xml' path='Style/Members[@name="class"]/*'/>
    [TypeConverter(typeof(GenericTypeConverter))]
	public class Style : IDisposable
	{
		/// <summary>
		/// Owning grid frame. MergeFrom uses it for style lookup by name, the image index
		/// properties and Attach use it for image lookup, and the drawing code reads its FlatMode
		/// and DrawStyleXp. It stays null when the public parameterless constructor is used.
		/// </summary>
		internal BaseGrid.Frame frame = null;
		/// <summary>
		/// When true, the Name setter throws instead of renaming.
		/// </summary>
		internal bool isBuiltIn = false;
		/// <summary>
		/// Backing store for every attribute. Each property reads and writes through it, and its
		/// parent chain supplies inherited values.
		/// </summary>
		internal StyleElement element;
		internal delegate void StyleChangedHandler(object sender, StyleAttributesEventArgs e);
		/// <summary>
		/// When false, propertyChanged does not raise Changed. Clone2 clears it so edits to a clone
		/// stay silent.
		/// </summary>
		private bool bPropagate = true;
		/// <summary>
		/// Parent name recorded by the serializable parent setter. Attach resolves it to a real
		/// element.
		/// </summary>
		private string strParentName = string.Empty;
		/// <summary>
		/// Name recorded by the SerializedName setter. Attach uses it to fetch the element from the
		/// frame.
		/// </summary>
		internal string serializedName = string.Empty;
		private GridBorders m_borders;
		/// <summary>
		/// Image indices cached by the backimgIdx and foreimgIdx accessors. Attach restores an
		/// image only when its index is greater than 0 and less than frame.Images.Count.
		/// </summary>
		private int m_nBackImgIdx, m_nForeImgIdx;
		private bool alreadyDisposed;
        private bool notificationsEnabled = true;

		/// <include file='../../Doc/Style.xml' path='Style/Members[@name="ctor"]/*'/>
        public Style()
		{
			// Standalone style with no frame. The borders are not subscribed to onBordersChanged
			// here, so border edits on this instance do not reach Changed.
			this.element = new StyleElement();
			this.m_borders = new GridBorders(element);
		}

		/// <summary>
		/// Sets only the frame, leaving element and m_borders null. Clone2 assigns both right after
		/// calling this.
		/// </summary>
		internal Style(BaseGrid.Frame frame)
		{
			this.frame = frame;
		}

		internal Style(BaseGrid.View view)
		{
		}

		/// <summary>
		/// Wraps an existing element. Subscribing to borderChanged makes border edits raise Changed
		/// with the Border flag.
		/// </summary>
		internal Style(StyleElement ci, BaseGrid.Frame frame)
		{
			bPropagate = true;
			strParentName = string.Empty;
			serializedName = string.Empty;
			notificationsEnabled = true;

			this.frame = frame;
			this.element = ci;
			this.m_borders = new GridBorders(ci);
			this.m_borders.borderChanged += new BordersChangedHandler(this.onBordersChanged);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public Style(C1.Win.TrueDBGrid.Style className)
		{
			bPropagate = true;			
			strParentName = string.Empty;
			serializedName = string.Empty;
			notificationsEnabled = true;
            
			this.frame = className.frame;
			StyleElement ci = className.element;
			StyleFactory factory = ci.getFactory();
			// Copies the source element through its factory, passing null as the name and keeping
			// the source's parent, so inherited values resolve the same way.
			this.element = factory.cloneStyle(null, ci, ci.getParent());
			// After the clone, the source's own Border setting is set on the new element
			// explicitly.
			if (ci.HasStyleProperty(AttributeFlags.Border))
			{
				this.element.SetStyleObject(AttributeFlags.Border, ci.GetStyleObject(AttributeFlags.Border));
			}
			this.m_borders = new GridBorders(element);
			this.m_borders.borderChanged += new BordersChangedHandler(this.onBordersChanged);
		}

		/// <internalonly/>
		internal void SetParentName(string name)
		{
			this.strParentName = name;
		}

		/// <internalonly/>
		internal Style Clone2()
		{
			// The cloned element gets its own GridBorders bound to it. With bPropagate false,
			// property setters on the clone never raise Changed.
			Style style = new Style(this.frame);
			style.element = this.element.Clone();
			style.m_borders = m_borders.Clone(style.element);
			style.bPropagate = false;
			return style;
		}

		/// <internalonly/>
		static internal Style CreateChild(string name, Style style)
		{
			// New named style copied from this style's element through its factory, sharing the
			// same frame.
			StyleElement ci = style.element;
			return new Style(ci.getFactory().copyFrom(name, ci), style.frame);
		}

		/// <internalonly/>
		static internal Style CreateFromParent(string name, Style style)
		{
			// Copies from the style's parent element rather than the style itself. Parent must be
			// non-null, or the getFactory call throws.
			return new Style(style.Parent.getFactory().copyFrom(name, style.Parent), style.frame);
		}

		/// <include file='../../Doc/Common.xml' path='Common/Members[@name="Dispose"]/*'/>
		public void Dispose()	
		{
			Dispose(true);
		}

		/// <include file='../../Doc/Common.xml' path='Common/Members[@name="Dispose2"]/*'/>
		public virtual void Dispose(bool disposing)	
		{
			// The flag makes repeated Dispose calls no-ops. Removal with a new delegate works
			// because delegates with the same target and method compare equal.
			if(!alreadyDisposed) 
			{
				if(disposing) 
				{
					element.getFactory().deleteChild(element);
					m_borders.borderChanged -= new BordersChangedHandler(this.onBordersChanged);
				}
				alreadyDisposed = true;
			}
		}

		/// <include file='../../Doc/Common.xml' path='Common/Members[@name="ToString"]/*'/>
		public override string ToString()
		{
			return "";
		}

		/// <internalonly/>
		internal StyleElement GetElement() 
		{
			return this.element;
		}

		internal bool HasAttribute(AttributeFlags flags)
		{
			return element.HasStyleProperty(flags);
		}

		/// <internalonly/>
		internal void CopyAllFrom(Style style) 
		{
			// Copies only the attributes set in the source's own style chain mask.
			CopyAttributes(style, style.GetElement().GetStyleChain());
		}

		/// <summary>
		/// Walks from this element up through its parents and ORs in the chain of every element
		/// that has a parent, so the root element's attributes are left out. Example: A -&gt; B
		/// -&gt; root R gives chain(A) | chain(B).
		/// </summary>
		AttributeFlags _GetPropertyChain()		
		{
			AttributeFlags flags = 0;

			StyleElement ci;
			for (ci = element; ci != null; )	
			{
				StyleElement saveCIParent;

				saveCIParent = ci.getParent();

				if (saveCIParent != null) 
				{
					flags |= ci.GetStyleChain();
				}

				// Go to the next parent
				ci = saveCIParent;
			}

			return flags;
		}

		/// <internalonly/>
		internal void CopyAttributes(Style style, AttributeFlags withFlags)	
		{
			// For each bit in withFlags, copies the source's value onto this element; bits not set
			// leave the attribute untouched. Padding goes through getPadding/setPadding instead of
			// the object accessors. No Changed event is raised here.
			StyleElement ci = style.element;
			
			if ((withFlags & AttributeFlags.BackColor)!=0) element.SetStyleObject(AttributeFlags.BackColor, ci.GetStyleObject(AttributeFlags.BackColor));
			if ((withFlags & AttributeFlags.ForeColor)!=0) element.SetStyleObject(AttributeFlags.ForeColor, ci.GetStyleObject(AttributeFlags.ForeColor));
			if ((withFlags & AttributeFlags.Opaque)!=0) element.SetStyleObject(AttributeFlags.Opaque, ci.GetStyleObject(AttributeFlags.Opaque));
			if ((withFlags & AttributeFlags.Font)!=0) element.SetStyleObject(AttributeFlags.Font, ci.GetStyleObject(AttributeFlags.Font));
			if ((withFlags & AttributeFlags.Trimming)!=0) element.SetStyleObject(AttributeFlags.Trimming, ci.GetStyleObject(AttributeFlags.Trimming));
			if ((withFlags & AttributeFlags.WrapText)!=0) element.SetStyleObject(AttributeFlags.WrapText, ci.GetStyleObject(AttributeFlags.WrapText));
			if ((withFlags & AttributeFlags.Margins)!=0) element.SetStyleObject(AttributeFlags.Margins, ci.GetStyleObject(AttributeFlags.Margins));
			if ((withFlags & AttributeFlags.Padding)!=0) element.setPadding(ci.getPadding());
			if ((withFlags & AttributeFlags.Border)!=0) element.SetStyleObject(AttributeFlags.Border, ci.GetStyleObject(AttributeFlags.Border));
			if ((withFlags & AttributeFlags.AlignHorz)!=0) element.SetStyleObject(AttributeFlags.AlignHorz, ci.GetStyleObject(AttributeFlags.AlignHorz));
			if ((withFlags & AttributeFlags.AlignVert)!=0) element.SetStyleObject(AttributeFlags.AlignVert, ci.GetStyleObject(AttributeFlags.AlignVert));
			if ((withFlags & AttributeFlags.AlignImage)!=0) element.SetStyleObject(AttributeFlags.AlignImage, ci.GetStyleObject(AttributeFlags.AlignImage));
			if ((withFlags & AttributeFlags.Spacing)!=0) element.SetStyleObject(AttributeFlags.Spacing, ci.GetStyleObject(AttributeFlags.Spacing));
			if ((withFlags & AttributeFlags.BackgroundImage)!=0) element.SetStyleObject(AttributeFlags.BackgroundImage, ci.GetStyleObject(AttributeFlags.BackgroundImage));
			if ((withFlags & AttributeFlags.ForegroundImage)!=0) element.SetStyleObject(AttributeFlags.ForegroundImage, ci.GetStyleObject(AttributeFlags.ForegroundImage));
			if ((withFlags & AttributeFlags.ForegroundImagePos)!=0) element.SetStyleObject(AttributeFlags.ForegroundImagePos, ci.GetStyleObject(AttributeFlags.ForegroundImagePos));
			if ((withFlags & AttributeFlags.Locked)!=0) element.SetStyleObject(AttributeFlags.Locked, ci.GetStyleObject(AttributeFlags.Locked));
			if ((withFlags & AttributeFlags.CellCondition) != 0) element.SetStyleObject(AttributeFlags.CellCondition, ci.GetStyleObject(AttributeFlags.CellCondition));
			if ((withFlags & AttributeFlags.Alpha)!=0) element.SetStyleObject(AttributeFlags.Alpha, ci.GetStyleObject(AttributeFlags.Alpha));
			if ((withFlags & AttributeFlags.GammaCorrection)!=0) element.SetStyleObject(AttributeFlags.GammaCorrection, ci.GetStyleObject(AttributeFlags.GammaCorrection));
			if ((withFlags & AttributeFlags.GradientMode)!=0) element.SetStyleObject(AttributeFlags.GradientMode, ci.GetStyleObject(AttributeFlags.GradientMode));
			if ((withFlags & AttributeFlags.BackColor2)!=0) element.SetStyleObject(AttributeFlags.BackColor2, ci.GetStyleObject(AttributeFlags.BackColor2));
			if ((withFlags & AttributeFlags.MarqueeBorderColor)!=0) element.SetStyleObject(AttributeFlags.MarqueeBorderColor, ci.GetStyleObject(AttributeFlags.MarqueeBorderColor));
		}

		/// <internalonly/>
		internal void MergeFrom(Style style, bool bInParent)	
		{
			// The mask starts with the source's own chain. With bInParent, it adds the property
			// chain of the style that frame.Styles holds under the source's name. Otherwise it
			// walks the source's ancestors and adds each non-root element's chain plus that of any
			// frame style with the same name. frame must be non-null in both branches.
			AttributeFlags withFlags = style.GetElement().GetStyleChain();
			StyleElement ci;

			if (bInParent)	
			{
				string strStyleName;

				ci=style.GetElement();
				if(ci!=null)	
				{
					strStyleName=ci.getName();

					if (strStyleName!= null && frame.Styles[strStyleName] != null)
					{
						withFlags |= frame.Styles[strStyleName]._GetPropertyChain();
					}
				}        
			}
			else
			{
				for (ci=style.GetElement(); ci != null; )	
				{
					StyleElement saveCIParent;
					saveCIParent = ci.getParent();
					if (saveCIParent != null)	
					{
						withFlags |= ci.GetStyleChain();

						Style objStyle = frame.Styles[ci.getName()];
						if (objStyle != null)
						{
							withFlags |= objStyle._GetPropertyChain();
						}
					}
					ci = saveCIParent;
				}
			}

			CopyAttributes(style,withFlags);
		}

		/// <internalonly/>
		internal void ApplyFrom(Style style, bool bExcludeOwn)
		{
			// The mask covers the source's own chain plus the chain of every ancestor that has a
			// parent, so values inherited below the root are copied too.
			AttributeFlags withFlags = style.element.GetStyleChain();

			for (StyleElement ci = style.element; ci != null; )
			{
				StyleElement saveCIParent = ci.getParent();
				if (saveCIParent != null)
				{
					withFlags |= ci.GetStyleChain();
				}
				ci = saveCIParent;
			}

			if (bExcludeOwn)
			{
				// Drops bits this element already sets, so its own values survive. Example: the
				// source sets BackColor|Font and this style sets Font, so only BackColor is
				// copied.
				withFlags &= ~element.GetStyleChain();
			}

			CopyAttributes(style, withFlags);
		}

		/// <internalonly/>
		internal Rectangle GetInnerRectangle(Rectangle r) 
		{
			return element.paintInterior(r);
		}

		/// <internalonly/>
		internal Rectangle GetOuterRectangle(Rectangle r)
		{
			return element.paintInterior(r, false);
		}

		internal System.Drawing.ContentAlignment ContentAlignment
		{
			get
			{
				// TopLeft is both the starting value and the result for any vertical value other
				// than Top, Center or Bottom.
				System.Drawing.ContentAlignment calign = System.Drawing.ContentAlignment.TopLeft;

				// Only Center and Far horizontal alignment get their own branch; any other value
				// is treated as left. Example: Far with Bottom gives BottomRight.
				switch(this.HorizontalAlignment)
				{
					case AlignHorzEnum.Center:
						switch(this.VerticalAlignment)
						{
							case AlignVertEnum.Top:
								calign=System.Drawing.ContentAlignment.TopCenter;
								break;
							case AlignVertEnum.Center:
								calign=System.Drawing.ContentAlignment.MiddleCenter;
								break;
							case AlignVertEnum.Bottom:
								calign=System.Drawing.ContentAlignment.BottomCenter;
								break;
						}
						break;
					case AlignHorzEnum.Far:
						switch(this.VerticalAlignment)
						{
							case AlignVertEnum.Top:
								calign=System.Drawing.ContentAlignment.TopRight;
								break;
							case AlignVertEnum.Center:
								calign=System.Drawing.ContentAlignment.MiddleRight;
								break;
							case AlignVertEnum.Bottom:
								calign=System.Drawing.ContentAlignment.BottomRight;
								break;
						}
						break;
					default:
						switch(this.VerticalAlignment)
						{
							case AlignVertEnum.Top:
								calign=System.Drawing.ContentAlignment.TopLeft;
								break;
							case AlignVertEnum.Center:
								calign=System.Drawing.ContentAlignment.MiddleLeft;
								break;
							case AlignVertEnum.Bottom:
								calign=System.Drawing.ContentAlignment.BottomLeft;
								break;
						}
						break;	
				}
				return calign;
			}
		}

		/// <summary>
		/// Raised by propertyChanged with the AttributeFlags of the attribute that changed.
		/// </summary>
		internal event StyleChangedHandler Changed;

		private void propertyChanged(AttributeFlags flags)
		{
			// Every change notification clears NotificationsEnabled. Reset sets it back to true.
			NotificationsEnabled = false;
			
			if(bPropagate && Changed != null)
				Changed(this, new StyleAttributesEventArgs(flags));
		}

		#region Event handlers
		/// <summary>
		/// Forwards edits made through the Borders object as a Border attribute change.
		/// </summary>
		void onBordersChanged(object sender, EventArgs e) 
		{
			propertyChanged(AttributeFlags.Border);
		}

		/// <summary>
		/// Linear search of this element's own condition list only, not its parents'. Returns the
		/// index of the first entry whose GetTypeKey accepts cellCond, or -1 when there is no list
		/// or no match.
		/// </summary>
		private int GetCellConditionIndex(CellConditionBase cellCond)
		{
			ArrayList ccArray = null;
			
			if(element.GetStyleObject(AttributeFlags.CellCondition) != null)
				ccArray = (ArrayList) element.GetStyleObject(AttributeFlags.CellCondition);

			if(ccArray!=null)
			{
				for (int i = 0, count = ccArray.Count; i < count; i++)
				{
					if(((CellConditionBase)ccArray[i]).GetTypeKey(cellCond)) 
						return i;
				}
			}
			return -1; // not found
		}

		/// <summary>
		/// Creates and stores the list on first use. An entry matching by GetTypeKey is replaced in
		/// place, keeping its position. New AllCells conditions go to the front and all others are
		/// appended. findCondition stops at the first match, so list order sets priority.
		/// </summary>
		private void addCondition(CellConditionBase cellCond)
		{
			int index;
			ArrayList cellConditionArray = null;

			if (element.HasStyleProperty(AttributeFlags.CellCondition))
				cellConditionArray = (ArrayList)element.GetStyleObject(AttributeFlags.CellCondition);
			else
			{
				cellConditionArray = new ArrayList();
				element.SetStyleObject(AttributeFlags.CellCondition, cellConditionArray);
			}

			if((index = GetCellConditionIndex(cellCond)) != -1)
			{
				cellConditionArray[index] = cellCond;
			}
			else if(cellCond._type==CellStyleFlag.AllCells)
			{
				cellConditionArray.Insert(0, cellCond);
			}
			else
				cellConditionArray.Add(cellCond);
		}
		#endregion

		/// <summary>
		/// Condition keyed only by its CellStyleFlag.
		/// </summary>
		internal void AddCellCondition(CellStyleFlag condition, Style style)
		{
			CellConditionBase cellCond = new CellConditionBase(condition, style);
			addCondition(cellCond);
		}

		/// <summary>
		/// Condition keyed by flag and value. GetTypeKey decides which existing entry it replaces.
		/// </summary>
		internal void AddValueCondition(CellStyleFlag condition, string value, Style style)
		{
			ValueCellCondition cellCond = new ValueCellCondition(condition, style, value);
			addCondition(cellCond);
		}

		/// <summary>
		/// Scans entries in list order and returns true on the first successful TryMatch. If none
		/// matches, it recurses to ci's parent, and it returns false once the root is passed.
		/// </summary>
		private bool findCondition(out Style style, StyleElement ci, CellStyleFlag condition, string value)
		{
			style = null;
			if (ci.GetStyleObject(AttributeFlags.CellCondition) != null)
			{
				ArrayList ccArray = (ArrayList)element.GetStyleObject(AttributeFlags.CellCondition);
				for (int i = 0, count = ccArray.Count; i < count; i++)
				{
					if (((CellConditionBase)ccArray[i]).TryMatch(out style, condition, value))
						return true;
				}
			}
			return ci.getParent() != null && findCondition(out style, ci.getParent(), condition, value);
		}

		internal bool TryFindCondition(out Style style, CellStyleFlag condition, string value)
		{
			return findCondition(out style, element, condition, value);
		}

		/// <summary>
		/// Removes every entry whose clear mode equals mode and reports whether any was removed.
		/// </summary>
		private bool removeConditions(ConditionClearMode mode)
		{
			ArrayList ccArray = null;
			if (element.GetStyleObject(AttributeFlags.CellCondition) != null)
				ccArray = (ArrayList)element.GetStyleObject(AttributeFlags.CellCondition);

			if (ccArray == null)
				return false;

			bool removed = false;
			int i = ccArray.Count;
			// Iterates backwards so RemoveAt does not shift entries that have not been visited
			// yet.
			while (i-- != 0)
			{
				CellConditionBase cellCond = (CellConditionBase)ccArray[i];
				if (mode == cellCond.GetClearMode())
				{
					ccArray.RemoveAt(i);
					removed = true;
				}
			}

			// An emptied list is cleared from the element, so HasStyleProperty for CellCondition
			// turns false afterwards.
			if (ccArray.Count == 0)
				element.clearStyleObject(AttributeFlags.CellCondition);

			return removed;
		}

		/// <summary>
		/// AllCells removes all Flag-mode entries in one call. Any other flag builds a probe
		/// condition and removes only the first entry GetTypeKey matches.
		/// </summary>
		internal bool RemoveCondition(CellStyleFlag condition)
		{
			if (condition == CellStyleFlag.AllCells)
				return removeConditions(ConditionClearMode.Flag);

			CellConditionBase cellCond = new CellConditionBase(condition, this);
			int index;
			if ((index = GetCellConditionIndex(cellCond)) != -1)
			{
				ArrayList ccArray = null;
				if (element.GetStyleObject(AttributeFlags.CellCondition) != null)
					ccArray = (ArrayList)element.GetStyleObject(AttributeFlags.CellCondition);

				ccArray.RemoveAt(index);
				return true;
			}
			return false;
		}

		/// <summary>
		/// value must be non-null, since its Length is read. Four cases: AllCells with an empty
		/// value removes all Value-mode entries; AllCells with a value removes every value
		/// condition whose Value equals it; a specific flag with an empty value removes every entry
		/// of that flag; a flag with a value removes the first matching entry.
		/// </summary>
		internal bool RemoveValueCondition(CellStyleFlag condition, string value)
		{
			ArrayList ccArray = null;
			if (element.GetStyleObject(AttributeFlags.CellCondition) != null)
				ccArray = (ArrayList)element.GetStyleObject(AttributeFlags.CellCondition);

			if (ccArray == null)
				return false;

			bool removed = false;

			if (condition == CellStyleFlag.AllCells)
			{
				if (value.Length == 0)
					return removeConditions(ConditionClearMode.Value);

				int i = ccArray.Count;
				while (i-- != 0)
				{
					ValueCellCondition valueCond = ccArray[i] as ValueCellCondition;
					// String.CompareTo is culture-sensitive, so equality here follows the current
					// culture rather than an ordinal match. Entries with an empty Value are never
					// removed by this loop.
					if (valueCond != null && valueCond.Value.Length > 0 && value.CompareTo(valueCond.Value) == 0)
					{
						ccArray.RemoveAt(i);
						removed = true;
					}
				}
				return removed;
			}

			if (value.Length == 0)
			{
				int i = ccArray.Count;
				while (i-- != 0)
				{
					if (((CellConditionBase)ccArray[i])._type == condition)
					{
						ccArray.RemoveAt(i);
						removed = true;
					}
				}
				return removed;
			}

			ValueCellCondition cellCond = new ValueCellCondition(condition, this, value);
			int index;
			if ((index = GetCellConditionIndex(cellCond)) != -1)
			{
				ccArray.RemoveAt(index);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Recursive walk: true when this element or any ancestor has its own CellCondition
		/// setting.
		/// </summary>
		private bool hasCondition(StyleElement ci)
		{
			if (ci.HasStyleProperty(AttributeFlags.CellCondition))
				return true;

			if (ci.getParent() == null)
				return false;

			return hasCondition(ci.getParent());
		}

		internal bool HasAnyCondition()
		{
			return hasCondition(element);
		}

		internal bool NotificationsEnabled
		{
			get { return notificationsEnabled; }
			set { notificationsEnabled = value; }
		}

		internal ArrayList CellConditions
		{
			// Returns a shallow copy, so adding or removing entries does not affect the stored
			// list. A null attribute value makes the Clone call throw.
			get { return (ArrayList)((ArrayList)element.GetStyleObject(AttributeFlags.CellCondition)).Clone(); }
			// Stores the given list reference directly, without raising Changed.
			set { element.SetStyleObject(AttributeFlags.CellCondition, value); }
		}

		internal StyleElement Parent
		{
			get { return element.getParent(); }
			set { element.setParent(value); }
		}

		/// <summary>
		/// Clears and notifies only when this element sets BackColor itself. Resetting an unset
		/// attribute raises nothing. The other Reset methods below follow the same pattern.
		/// </summary>
		public void ResetBackColor()
		{
			if (element.HasStyleProperty(AttributeFlags.BackColor))
			{
				element.clearStyleObject(AttributeFlags.BackColor);
				propertyChanged(AttributeFlags.BackColor);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		/// <include file='../../Doc/Style.xml' path='Style/Members[@name="Borders"]/*'/>
		[C1Description("Style.Borders", "Retrieves the GridBorders that this style renders.")]
		public GridBorders Borders 
		{
			get { return m_borders;}
		}

		/// <include file='../../Doc/Style.xml' path='Style/Members[@name="BackColor"]/*'/>
		[
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			C1Description("Style.BackColor", "Sets or retrieves the background color associated with a style.")
		]
		public System.Drawing.Color BackColor
		{
			// Colors are stored as SolidBrush objects. The getter casts, so a brush of any other
			// type stored under BackColor throws InvalidCastException.
			get {return ((System.Drawing.SolidBrush)element.GetStyleObject(AttributeFlags.BackColor)).Color;}
			set 
			{
				// Each set stores a new SolidBrush, and BackBrush returns that object.
				element.SetStyleObject(AttributeFlags.BackColor, new SolidBrush(value));
				propertyChanged(AttributeFlags.BackColor);
			}
		}

		/// <include file='../../Doc/Style.xml' path='Style/Members[@name="BackColor2"]/*'/>
		[
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			C1Description("Style.BackColor2", "Sets or retrieves the background color that represents the ending color of a linear gradient.")
		]
		public System.Drawing.Color BackColor2
		{
			// Same SolidBrush storage as BackColor, used for the second gradient color.
			get {return ((System.Drawing.SolidBrush)element.GetStyleObject(AttributeFlags.BackColor2)).Color;}
			set 
			{
				element.SetStyleObject(AttributeFlags.BackColor2, new SolidBrush(value));
				propertyChanged(AttributeFlags.BackColor2);
			}
		}

		[
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			DefaultValue(false),
			C1Description("Style.GammaCorrection", "Gets or sets a value indicating whether gamma correction is enabled when a linear gradient style is rendered.")
		]
		public bool GammaCorrection
		{
			get {return (bool)element.GetStyleObject(AttributeFlags.GammaCorrection);}
			set
			{
				element.SetStyleObject(AttributeFlags.GammaCorrection, value);
				propertyChanged(AttributeFlags.GammaCorrection);
			}
		}

		[
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			DefaultValue(GradientModeEnum.None),
			C1Description("Style.GradientMode", "Specifies the direction of a linear gradient.")
		]
		public GradientModeEnum GradientMode
		{
			get { return (GradientModeEnum)element.GetStyleObject(AttributeFlags.GradientMode);}
			set
			{
				element.SetStyleObject(AttributeFlags.GradientMode, value);
				propertyChanged(AttributeFlags.GradientMode);
			}
		}

		[
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			DefaultValue(255),
			C1Description("Style.Alpha", "Gets or sets the alpha component when the style is rendered.")
		]
		public int Alpha
		{
			// The stored value is unboxed straight to int, so it must be boxed as int.
			get {return (int)element.GetStyleObject(AttributeFlags.Alpha);}
			set
			{
				// Rejects values outside 0 to 255 inclusive before anything is stored. Example:
				// 256 throws and the old value and notification are unchanged.
				if (value < 0 || value > 255) 
				{
					throw new ArgumentOutOfRangeException(DesignStrings.ValueMustBetweenZeroAnd255);
				}
				element.SetStyleObject(AttributeFlags.Alpha, value);
				propertyChanged(AttributeFlags.Alpha);
			}
		}

		/// <internalonly/>
		internal Brush BackBrush 
		{
			// Returns the stored brush object itself, whatever its type, without the SolidBrush
			// cast that BackColor performs.
			get { return (System.Drawing.Brush) element.GetStyleObject(AttributeFlags.BackColor);}
		}

		public void ResetForeColor()
		{
			if (element.HasStyleProperty(AttributeFlags.ForeColor))
			{
				element.clearStyleObject(AttributeFlags.ForeColor);
				propertyChanged(AttributeFlags.ForeColor);
			}
		}

		/// <include file='../../Doc/Style.xml' path='Style/Members[@name="ForeColor"]/*'/>
		[
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			C1Description("Style.ForeColor", "Sets or retrieves the foreground color associated with a style.")
		]
		public System.Drawing.Color ForeColor
		{
			// Same SolidBrush storage and cast as BackColor.
			get {return ((System.Drawing.SolidBrush)element.GetStyleObject(AttributeFlags.ForeColor)).Color;}
			set 
			{
				element.SetStyleObject(AttributeFlags.ForeColor, new SolidBrush(value));
				propertyChanged(AttributeFlags.ForeColor);
			}
		}

		public void ResetFont()
		{
			if (element.HasStyleProperty(AttributeFlags.Font))
			{
				element.clearStyleObject(AttributeFlags.Font);
				propertyChanged(AttributeFlags.Font);
			}
		}

		[
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			C1Description("Style.Font", "Sets or retrieves the font associated with a style.")
		]
		public System.Drawing.Font Font
        {
			get { return (Font)element.GetStyleObject(AttributeFlags.Font);}
			set
			{
				element.SetStyleObject(AttributeFlags.Font, value);
				propertyChanged(AttributeFlags.Font);
			}
		}

		public void ResetHorizontalAlignment()
		{
			if (element.HasStyleProperty(AttributeFlags.AlignHorz))
			{
				element.clearStyleObject(AttributeFlags.AlignHorz);
				propertyChanged(AttributeFlags.AlignHorz);
			}
		}

		[
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			C1Description("Style.HorizontalAlignment", "Sets or retrieves the horizontal text alignment.")
		]
		public AlignHorzEnum HorizontalAlignment
		{
			get {return (AlignHorzEnum)element.GetStyleObject(AttributeFlags.AlignHorz);}
			set
			{
				element.SetStyleObject(AttributeFlags.AlignHorz, value);
				propertyChanged(AttributeFlags.AlignHorz);
			}
		}

		public void ResetVerticalAlignment()
		{
			if (element.HasStyleProperty(AttributeFlags.AlignVert))
			{
				element.clearStyleObject(AttributeFlags.AlignVert);
				propertyChanged(AttributeFlags.AlignVert);
			}
		}

		[
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			C1Description("Style.VerticalAlignment", "Sets or retrieves the vertical text alignment.")
		]
		public AlignVertEnum VerticalAlignment
		{
			get {return (AlignVertEnum)element.GetStyleObject(AttributeFlags.AlignVert);}
			set
			{
				element.SetStyleObject(AttributeFlags.AlignVert, value);
				propertyChanged(AttributeFlags.AlignVert);
			}
		}

		/// <include file='../../Doc/Style.xml' path='Style/Members[@name="DrawMode"]/*'/>
		public void ResetBackgroundPictureDrawMode()
		{
			if (element.HasStyleProperty(AttributeFlags.AlignImage))
			{
				element.clearStyleObject(AttributeFlags.AlignImage);
				propertyChanged(AttributeFlags.AlignImage);
			}
		}

		/// <include file='../../Doc/Style.xml' path='Style/Members[@name="DrawMode"]/*'/>
		[
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			C1Description("Style.BackgroundPictureDrawMode", "Sets or retrieves the background picture draw mode associated with a style.")
		]
		public BackgroundPictureDrawModeEnum BackgroundPictureDrawMode
		{
            get 
            {
                    // The draw mode is stored under the AlignImage attribute. The casts between
                    // BackgroundPictureDrawModeEnum and AlignImageEnum map by underlying numeric
                    // value.
                    return (BackgroundPictureDrawModeEnum)element.GetStyleObject(AttributeFlags.AlignImage); 
			}
			set
			{
				element.SetStyleObject(AttributeFlags.AlignImage, (AlignImageEnum)value);
				propertyChanged(AttributeFlags.AlignImage);
			}
		}

		/// <summary>
		/// Clears the image through the BackgroundImage setter, which also raises Changed, then
		/// rebinds the frame if there is one.
		/// </summary>
		public void ResetBackgroundImage()
		{
			if (element.HasStyleProperty(AttributeFlags.BackgroundImage))
			{
				this.BackgroundImage = null;
				if (this.frame != null)
					this.frame.Rebind();
			}
		}

		/// <include file='../../Doc/Style.xml' path='Style/Members[@name="BackgroundImage"]/*'/>
		[
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            RefreshProperties(RefreshProperties.All),
			C1Description("Style.BackgroundImage", "Sets or retrieves the background image associated with a style.")
		]
		public System.Drawing.Image BackgroundImage
		{
			get { return (Image)element.GetStyleObject(AttributeFlags.BackgroundImage);}
			set
			{
				// A null value clears the attribute only when set, but the notification below is
				// raised in either case.
				if (value == null)
				{
					if (element.HasStyleProperty(AttributeFlags.BackgroundImage))
						element.clearStyleObject(AttributeFlags.BackgroundImage);
				}
				else
				{
					element.SetStyleObject(AttributeFlags.BackgroundImage, value);
				}
				propertyChanged(AttributeFlags.BackgroundImage);
			}
		}

		/// <include file='../../Doc/Style.xml' path='Style/Members[@name="ForeGroundPicturePosition"]/*'/>
		public void ResetForeGroundPicturePosition()
		{
			if (element.HasStyleProperty(AttributeFlags.ForegroundImagePos))
			{
				element.clearStyleObject(AttributeFlags.ForegroundImagePos);
				propertyChanged(AttributeFlags.ForegroundImagePos);
			}
		}

		/// <include file='../../Doc/Style.xml' path='Style/Members[@name="ForeGroundPicturePosition"]/*'/>
		[
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			C1Description("Style.ForeGroundPicturePosition", "Sets or retrieves the foreground image position associated with a style.")
		]
		public ForeGroundPicturePositionEnum ForeGroundPicturePosition
		{
            get { return (ForeGroundPicturePositionEnum)element.GetStyleObject(AttributeFlags.ForegroundImagePos); }
			set
			{
				element.SetStyleObject(AttributeFlags.ForegroundImagePos, value);
				propertyChanged(AttributeFlags.ForegroundImagePos);
			}
		}

		/// <include file='../../Doc/Style.xml' path='Style/Members[@name="ForegroundImage"]/*'/>
		public void ResetForegroundImage()
		{
			// Clears the image directly, notifies, then rebinds the frame if there is one.
			if (element.HasStyleProperty(AttributeFlags.ForegroundImage))
			{
				element.clearStyleObject(AttributeFlags.ForegroundImage);
				propertyChanged(AttributeFlags.ForegroundImage);

				if (this.frame != null)
					this.frame.Rebind();
			}
		}

		/// <include file='../../Doc/Style.xml' path='Style/Members[@name="ForegroundImage"]/*'/>
		[
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			C1Description("Style.ForegroundImage", "Sets or retrieves the foreground image associated with a style.")
		]
		public System.Drawing.Image ForegroundImage
		{
			get { return (Image)element.GetStyleObject(AttributeFlags.ForegroundImage);}
			set
			{
				// Same null handling as BackgroundImage: clear if set, and notify regardless.
				if (value == null)
				{
					if (element.HasStyleProperty(AttributeFlags.ForegroundImage))
						element.clearStyleObject(AttributeFlags.ForegroundImage);
				}
				else
				{
					element.SetStyleObject(AttributeFlags.ForegroundImage, value);
				}
				propertyChanged(AttributeFlags.ForegroundImage);
			}
		}

		public void ResetLocked()
		{
			if (element.HasStyleProperty(AttributeFlags.Locked))
			{
				element.clearStyleObject(AttributeFlags.Locked);
				propertyChanged(AttributeFlags.Locked);
			}
		}

		[
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			C1Description("Style.Locked", "Sets or retrieves whether data entry is permitted for the associated object.")
		]
		public bool Locked
		{
			// Unboxed to bool, so a Locked attribute holding any other type throws.
			get {return (bool)element.GetStyleObject(AttributeFlags.Locked);}
			set
			{
				element.SetStyleObject(AttributeFlags.Locked, value);
				propertyChanged(AttributeFlags.Locked);
			}
		}

		public void ResetMarqueeBorderColor()
		{
			if (element.HasStyleProperty(AttributeFlags.MarqueeBorderColor))
			{
				element.clearStyleObject(AttributeFlags.MarqueeBorderColor);
				propertyChanged(AttributeFlags.MarqueeBorderColor);
			}
		}

		[
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			C1Description("Style.MarqueeBorderColor", "Sets or retrieves the marquee border color associated with a style.")
		]
		public System.Drawing.Color MarqueeBorderColor
		{
			// Same SolidBrush storage and cast as BackColor.
			get {return ((System.Drawing.SolidBrush)element.GetStyleObject(AttributeFlags.MarqueeBorderColor)).Color;}
			set 
			{
				element.SetStyleObject(AttributeFlags.MarqueeBorderColor, new SolidBrush(value));
				propertyChanged(AttributeFlags.MarqueeBorderColor);
			}
		}

		public void ResetWrapText()
		{
			// Delegates to ResetWrap, since both properties share the WrapText attribute.
			this.ResetWrap();
		}

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Obsolete("Use Wrap property instead.")]
		[C1Description("Style.WrapText", "Sets or retrieves whether text is word-wrapped in the associated object.")]
		public bool WrapText
		{
			get
			{
				// Maps onto Wrap: reads true only for WrapWithOverflow, so any other wrapping mode
				// reads as false. Setting false selects NoWrap.
				return Wrap == TextWrapping.WrapWithOverflow;
			}
			set
			{
				if (value)
					Wrap = TextWrapping.WrapWithOverflow;
				else
					Wrap = TextWrapping.NoWrap;
			}
		}

		[
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			C1Description("Style.Wrap", "Gets or sets a value indicating whether text is wrapped when it does not fit into a layout shape.")
		]
		public TextWrapping Wrap
		{
			// Stored under the WrapText attribute, which the obsolete WrapText property also reads
			// and writes.
			get {return (TextWrapping)element.GetStyleObject(AttributeFlags.WrapText);}
			set
			{
				element.SetStyleObject(AttributeFlags.WrapText, value);
				propertyChanged(AttributeFlags.WrapText);
			}
		}

		public void ResetWrap()
		{
			if (element.HasStyleProperty(AttributeFlags.WrapText))
			{
				element.clearStyleObject(AttributeFlags.WrapText);
                propertyChanged(AttributeFlags.WrapText);
			}
		}

		/// <include file='../../Doc/Style.xml' path='Style/Members[@name="Name"]/*'/>
		[
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			C1Description("Style.Name", "Sets or retrieves the name of the style.")
		]
		public string Name
		{
			get {return element.getName();}
			set {
				// Built-in styles cannot be renamed. Otherwise setName decides validity, and a
				// false result throws. A successful rename raises no Changed event.
				if (isBuiltIn)
					throw new ArgumentException(DesignStrings.CanNotRenamedBuiltInStyle);
				else if (!element.setName(value))
					throw new ArgumentException(DesignStrings.InvalidOrDuplicateName);
			}
		}

		public void ResetTrimming()
		{
			if (element.HasStyleProperty(AttributeFlags.Trimming))
			{
				element.clearStyleObject(AttributeFlags.Trimming);
				propertyChanged(AttributeFlags.Trimming);
			}
		}

		/// <include file='../../Doc/Style.xml' path='Style/Members[@name="Trimming"]/*'/>
		[
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			C1Description("Style.Trimming", "Sets or retrieves how to trim characters from a string that does not completely fit into a layout shape.")
		]
		public System.Drawing.StringTrimming Trimming
		{
			// Unboxed to StringTrimming from the Trimming attribute.
			get {return (StringTrimming)element.GetStyleObject(AttributeFlags.Trimming);}
			set
			{
				element.SetStyleObject(AttributeFlags.Trimming, value);
			}
		}

		/// <summary>
		/// Gets or sets the spacing between cell content and its edges, in pixels.
		/// </summary>
		[
		C1Description("Style.Padding", "Gets or sets the spacing between cell content and its edges, in pixels."),
		Browsable(true),
		RefreshProperties(RefreshProperties.Repaint),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public Margins Padding
		{
			// Padding goes through dedicated accessors rather than GetStyleObject. DrawCellCore
			// subtracts it from the cell rectangle before painting content.
			get { return element.getPadding(); }
			set
			{
				element.setPadding(value);
                propertyChanged(AttributeFlags.Padding);
			}
		}		

		/// <internalonly/>
		public void Reset()
		{
			// Restores the element's attributes through resetControlInfo and turns notifications
			// back on. Changed is then raised with Font as the reported flag.
			element.resetControlInfo();
			this.NotificationsEnabled = true;
			propertyChanged(AttributeFlags.Font);
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
		 XmlAttribute,
		 Browsable(false),
		 EditorBrowsable(EditorBrowsableState.Never)]
		protected string parent
		{
			// Serialized as an XML attribute. The getter reports the live parent's name, or an
			// empty string at the root. The setter only records the name for Attach.
			get 
			{
				if (this.element.getParent() != null)
				{
					return this.element.getParent().getName();
				}
				else 
				{
					return string.Empty;
				}
			}
			set { strParentName = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
		 XmlAttribute,
		 Browsable(false),
		 EditorBrowsable(EditorBrowsableState.Never)]
		protected string SerializedName
		{
			// Written with the element's current name. On reading, the value is only recorded in
			// serializedName until Attach looks the element up.
			get { return element.getName(); }
			set { serializedName = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
		 XmlAttribute,
		 DefaultValue(0),
	     Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		protected int backimgIdx
		{
			get 
			{
				// Recomputed on every read. The result is 0 when this element has no own
				// background image, which DefaultValue(0) leaves out of the output. frame must be
				// non-null when an image is set.
				m_nBackImgIdx = 0;
                if (element.HasStyleProperty(AttributeFlags.BackgroundImage)) 
				{
					Image img = (Image)element.GetStyleObject(AttributeFlags.BackgroundImage);
					m_nBackImgIdx = frame.Images.getImageNameIndex(img);
                }

				return m_nBackImgIdx;
			}
			set {m_nBackImgIdx = value;}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
		 XmlAttribute,
		 DefaultValue(0),
	     Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		protected int foreimgIdx
		{
			get 
			{
				// Same scheme as backimgIdx, applied to the foreground image.
				m_nForeImgIdx = 0;
				if (element.HasStyleProperty(AttributeFlags.ForegroundImage)) 
				{
					Image img = (Image)element.GetStyleObject(AttributeFlags.ForegroundImage);
					m_nForeImgIdx = frame.Images.getImageNameIndex(img);
				}

				return m_nForeImgIdx;
			}
			set {m_nForeImgIdx = value;}
		}

		/// <internalonly/>
		internal void Attach(BaseGrid.Frame frame) {
			// Called after deserialization to bind this instance to a frame. It fetches the
			// element by the recorded name, sets the recorded parent if one was given, then
			// rebuilds and subscribes the borders.
			this.frame = frame;
			this.element = frame.controlInfoData.GetStyle(serializedName);
			if (strParentName.Length > 0) {
				element.setParent(frame.controlInfoData.GetStyle(strParentName), false);
			}
			this.m_borders = new GridBorders(element);
			this.m_borders.borderChanged += new BordersChangedHandler(this.onBordersChanged);

			// Index 0 is never restored, and out-of-range indices are ignored. Example: index 3
			// with only 3 images is skipped. A restored image goes through the property setter and
			// raises Changed.
			if (m_nForeImgIdx>0 && this.frame.Images.Count > m_nForeImgIdx)
				this.ForegroundImage = this.frame.Images[m_nForeImgIdx];

			if (m_nBackImgIdx>0 && this.frame.Images.Count > m_nBackImgIdx)
				this.BackgroundImage = this.frame.Images[m_nBackImgIdx];
		}

		internal int MeasureText(System.Drawing.Graphics g, string s)
		{
			// Width of s for this style, computed by the element.
			return element.measureDisplayStringWidth(g, s, null);
		}

		internal int MeasureWrappedText(System.Drawing.Graphics g, int maximumWidth, string line)
		{
			// The element's measure of line against maximumWidth, in characters.
			return element.displayStringWidthInCharacter(g, maximumWidth, line, null);
		}

		internal void DrawCell(System.Drawing.Graphics g, System.Drawing.Rectangle r, string render_text, bool IsActiveItem, bool IsMouseOverItem) 
		{
			// An all-zero clip rectangle is empty, which DrawCellCore treats as no clipping.
			DrawCellCore(g, r, render_text, IsActiveItem, IsMouseOverItem, new Rectangle(0,0,0,0), DrawCellFlags.All);
		}

		internal void DrawCellWithFlags(System.Drawing.Graphics g, System.Drawing.Rectangle r, string render_text, bool IsActiveItem, bool IsMouseOverItem, DrawCellFlags flags)
		{
			DrawCellCore(g, r, render_text, IsActiveItem, IsMouseOverItem, new Rectangle(0, 0, 0, 0), flags);
		}

		/// <internalonly/>
		internal void DrawCellWithBounds(System.Drawing.Graphics g, System.Drawing.Rectangle r, string render_text, bool IsActiveItem, bool IsMouseOverItem, Rectangle clipRect)
		{
			DrawCellCore(g, r, render_text, IsActiveItem, IsMouseOverItem, clipRect, DrawCellFlags.All);
		}

		/// <internalonly/>
		internal void DrawCellCore(System.Drawing.Graphics g, System.Drawing.Rectangle r, string render_text, bool IsActiveItem, bool IsMouseOverItem, Rectangle clipRect, DrawCellFlags flags)
		{
			// Themed drawing applies only in System flat mode on XP or later, and only with a
			// DrawStyleXp renderer, a solid Control system color background, no background image,
			// no row or column selector, and a flat border with thickness right 1 and bottom 1 in
			// ControlDark. Every other style falls through to the element's own paint below.
			if (frame.FlatMode == FlatModeEnum.System && RenderEnvironment.isXpOrGreater)
			{

				// An active cell is drawn as pressed only while the filter row is hidden.
				IsActiveItem &= !frame.IsFilterRowVisible();
				Brush backColor = (Brush)element.GetStyleObject(AttributeFlags.BackColor);
				Image backImage = (Image)element.GetStyleObject(AttributeFlags.BackgroundImage);
				BorderSettings border = (BorderSettings)element.GetStyleObject(AttributeFlags.Border);

				if (backColor is SolidBrush && backImage == null && frame.DrawStyleXp != null)
				{
					Color c = ((SolidBrush)backColor).Color;
					Margins m = border.GetThickness();
					bool isSimpleBorder = border.Style == BorderTypeEnum.Flat &&
					                      m.Bottom == 1 && m.Left == 0 && m.Right == 1 && m.Top == 0 &&
					                      border.GetColor() == SystemColors.ControlDark;
					bool isSelector = element.getBool("RowSelector") || element.getBool("ColumnSelector");
					if (!isSelector && c.IsSystemColor && c.IsNamedColor && c.Name == "Control" && isSimpleBorder)
					{
						// Hover takes priority over active. Example: a cell that is both hovered
						// and active gets Hot.
						DrawFillMode se = DrawFillMode.Normal;
						if (IsMouseOverItem)
							se = DrawFillMode.Hot;
						else if (IsActiveItem)
							se = DrawFillMode.Pressed;

						//paint with width extended by 2 to paint all right border					
						int borderThickness = Borders.Right == 0 ? 2 : 0;
						// The width is only widened when the style has no right border. It is
						// restored before the content is laid out.
						r.Width += borderThickness;
						if ((flags & DrawCellFlags.Background) != 0)
						{
							if (clipRect.IsEmpty)
							{
								frame.DrawStyleXp.Draw(g, r, se);
							}
							else
							{
								// With a clip rectangle, only its overlap with the widened cell is
								// painted.
								Rectangle clip = Rectangle.Intersect(r, clipRect);
								frame.DrawStyleXp.Draw(g, clip, se);
							}
						}
						r.Width -= borderThickness;

						Margins padding = element.getPadding();
						// Content is painted inside the padding, after the themed background.
						r = StyleFactory.removeMargins(r, padding);
						if ((flags & DrawCellFlags.Content) != 0)
						{
							element.renderer.PaintContentCore(element, g, r, render_text);
						}
						return;
					}
				}
			}


			// Fallback path. With nonzero padding, everything except content is painted over the
			// full rectangle, then content alone in the shrunken one. Example: r (0,0,100,20) with
			// padding L2 R3 T1 B1 gives a content rectangle of (2,1,95,18). With zero padding, a
			// single paint call uses the caller's flags.
			Margins margins = this.element.getPadding();
			if (margins.Left != 0 || margins.Right != 0 || margins.Top != 0 || margins.Bottom != 0)
			{
				this.element.paint(g, r, render_text, flags & (~DrawCellFlags.Content));
				r = new Rectangle(r.X + margins.Left, r.Y + margins.Top, r.Width - (margins.Left + margins.Right), r.Height - (margins.Top + margins.Bottom));
				if ((flags & DrawCellFlags.Content) != 0)
				{
					this.element.paint(g, r, render_text, DrawCellFlags.Content);
				}
			}
			else
			{
				this.element.paint(g, r, render_text, flags);
			}
		}

		/// <internalonly/>
		internal void DrawImage(System.Drawing.Graphics g, System.Drawing.Rectangle r, System.Drawing.Image pic, bool IsActiveItem, bool IsMouseOverItem)
		{
			DrawImageCore(g, r, pic, IsActiveItem, IsMouseOverItem, new Rectangle(0,0,0,0), DrawCellFlags.All);
		}

		/// <internalonly/>
		internal void DrawImageWithFlags(System.Drawing.Graphics g, System.Drawing.Rectangle r, System.Drawing.Image pic, bool IsActiveItem, bool IsMouseOverItem, DrawCellFlags flags)
		{
			DrawImageCore(g, r, pic, IsActiveItem, IsMouseOverItem, new Rectangle(0,0,0,0), flags);
		}

		/// <internalonly/>
		internal void DrawImageCore(System.Drawing.Graphics g, System.Drawing.Rectangle r, System.Drawing.Image pic, bool IsActiveItem, bool IsMouseOverItem, Rectangle clipRect, DrawCellFlags flags)
		{
			if (frame.FlatMode == FlatModeEnum.System && RenderEnvironment.isXpOrGreater)
			{

				// Themed image path: the same background test as DrawCellCore, but without the
				// border, selector and filter-row checks.
				Brush backColor = (Brush)element.GetStyleObject(AttributeFlags.BackColor);
				Image backImage = (Image)element.GetStyleObject(AttributeFlags.BackgroundImage);
				if (backColor is SolidBrush && backImage == null && frame.DrawStyleXp != null)
				{
					Color c = ((SolidBrush)backColor).Color;
					if (c.IsSystemColor && c.IsNamedColor && c.Name == "Control")
					{
						DrawFillMode se = DrawFillMode.Normal;
						if (IsMouseOverItem)
							se = DrawFillMode.Hot;
						else if (IsActiveItem)
							se = DrawFillMode.Pressed;

						//paint with width extended by 2 to paint all right border					
						int borderThickness = Borders.Right == 0 ? 2 : 0;
						r.Width += borderThickness;
						if ((flags & DrawCellFlags.Background) != 0)
						{
							if (clipRect.IsEmpty)
							{
								frame.DrawStyleXp.Draw(g, r, se);
							}
							else
							{
								Rectangle clip = Rectangle.Intersect(r, clipRect);
								frame.DrawStyleXp.Draw(g, clip, se);
							}
						}
						r.Width -= borderThickness;

						Margins padding = element.getPadding();
						r = StyleFactory.removeMargins(r, padding);
						if ((flags & DrawCellFlags.Content) != 0)
						{
							// Passes null text so only the image is drawn as content.
							element.renderer.PaintContentCore(element, g, r, null, pic);
						}
						return;
					}
				}
			}

			// Unlike the text path, the fallback does not subtract padding here and hands the full
			// rectangle to the element.
			this.element.paint(g, r, pic, flags);
		}

		
#region PUBLIC METHODS
		/// <include file='../../Doc/Common.xml' path='Common/Members[@name="Render1"]/*'/>
        public void Render(System.Drawing.Graphics g, System.Drawing.Rectangle r, string s)
        {
            // Public entry point that draws all parts with neither the hover nor the active state.
            Render(g, r, s, DrawCellFlags.All);
        }

		/// <include file='../../Doc/Common.xml' path='Common/Members[@name="Render2"]/*'/>
        public void Render(System.Drawing.Graphics g, System.Drawing.Rectangle r, string s, DrawCellFlags flags)
        {
            DrawTextWithFlags(g, r, s, flags);
        }

		internal void DrawText(System.Drawing.Graphics g, System.Drawing.Rectangle r, string s)
		{
			DrawCellWithFlags(g, r, s, false, false, DrawCellFlags.All);
		}

		internal void DrawTextWithFlags(System.Drawing.Graphics g, System.Drawing.Rectangle r, string s, DrawCellFlags flags)
		{
			DrawCellWithFlags(g, r, s, false, false, flags);
		}

		internal void DrawTextClipped(System.Drawing.Graphics g, System.Drawing.Rectangle r, string s)
		{
			// Returns without painting when the width or height is zero or negative.
			if (r.Height <= 0 || r.Width <= 0)
			{
				return;			
			}
			element.paintDisplayString(g, r, s);
		}

		internal void DrawImageSimple(System.Drawing.Graphics g, System.Drawing.Rectangle r, System.Drawing.Image img)
		{
			DrawImageWithFlags(g, r, img, false, false, DrawCellFlags.All);
		}

		internal void DrawImageOnly(System.Drawing.Graphics g, System.Drawing.Rectangle r, System.Drawing.Image img, DrawCellFlags flags)
		{
			DrawImageWithFlags(g, r, img, false, false, flags);
		}

		internal System.Drawing.SizeF MeasureString(System.Drawing.Graphics g, string s, System.Drawing.SizeF maxSize)
		{
			// Size of s as measured by the element within maxSize.
			return element.measureDisplayString(g, s, maxSize);
		}
#endregion
	}
}
