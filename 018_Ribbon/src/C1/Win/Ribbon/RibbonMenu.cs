using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Automation;
using System.Windows.Automation.Provider;

#region Localization
using C1.Win.Ribbon.Localization;
#endregion

using C1.Framework;
using C1.Win.Accessibility;

namespace C1.Win.Ribbon
{
	/// <summary>
	/// Represents a <see cref="RibbonMenu"/> of commands.
	/// </summary>
    public class RibbonMenu : RibbonDropDownBase, IRibbonMenuHost, IExpandCollapseProvider
    {
		/// <summary>
        /// Initializes a new instance of the <see cref="RibbonMenu"></see> class.
		/// </summary>
		public RibbonMenu()
        {		
		}

		#region RibbonItem members
		internal override void CreateXRibbonElement()
		{
			// XRibbonMenu casts XRibbonElement to this type, so the two must match.
			XRibbonElement = new XRibbonMenu(this);
		}

		internal override void CreateSharedItem()
		{
			// All menu properties are read from this SharedMenu through SharedMenuItem.
			SharedItem = new SharedMenu(XRibbonMenu);
		}

		/// <include file='CIRibbonItem.xml' path='CIRibbonItem/InitializeNew/*'/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void InitializeNew(RibbonItemCollection collection)
		{
			// The drop-down is set up before the default localized text is assigned.
			InitDropDown(collection);
			Text = Strings.MiscStrings.Menu;
		}

		internal override RibbonItemTypeCode GetItemTypeCode()
		{
			return RibbonItemTypeCode.Menu;
		}
		
		internal override String GetEditorCaption(ItemListType listType)
		{
			switch (listType)
			{
				case ItemListType.Items:
					return Strings.MiscStrings.MenuItemsCE;
			}
			return null;
		}

		internal override String GetDisplayText()
		{
			return Text;
		}
		#endregion

		#region Serialization
		/// <summary>
		/// Attributes only. The child items are loaded by the base container.
		/// </summary>
		internal override void LoadAttributes(XmlNode node)
		{
			Text = XmlUtil.Read(node, "text", String.Empty);
			KeyTip = XmlUtil.Read(node, "keyTip", string.Empty);

			string s = XmlUtil.Read(node, "dropDownAlign", string.Empty);
			// A missing or empty attribute means Default. Enum.Parse throws on a name that is not
			// a DropDownAlignment member.
			if (s.Length > 0)
				DropDownAlign = (DropDownAlignment)Enum.Parse(typeof(DropDownAlignment), s);
			else
				DropDownAlign = DropDownAlignment.Default;
			// Missing numeric and boolean attributes fall back to 0 and false, the same defaults
			// Save omits.
			LargeItemDropDownWidth = XmlUtil.Read(node, "largeItemDropDownWidth", 0);
            MaxDropDownItems = XmlUtil.Read(node, "maxDropDownItems", 0);
            GripHandleVisible = XmlUtil.Read(node, "gripHandleVisible", false);
		}

        /// <summary>
        /// <para>This member overrides <see cref="RibbonItemContainer.Save"/>.</para>
        /// </summary>
        /// <param name="writer">An <see cref="XmlWriter"/> object.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Save(XmlWriter writer)
		{
			// The menu writes its own element. The base Save then writes the attributes and
			// children inside it.
			writer.WriteStartElement("menu");
			base.Save(writer);
			writer.WriteEndElement();
		}

		internal override void SaveAttributes(XmlWriter writer)
		{
			XmlUtil.Write(writer, "text", Text, string.Empty);
			XmlUtil.Write(writer, "keyTip", KeyTip, string.Empty);
			// Default alignment is not written, and Load restores it when the attribute is absent.
			if (DropDownAlign != DropDownAlignment.Default)
				writer.WriteAttributeString("dropDownAlign", DropDownAlign.ToString());
			XmlUtil.Write(writer, "largeItemDropDownWidth", LargeItemDropDownWidth, 0);
			XmlUtil.Write(writer, "maxDropDownItems", MaxDropDownItems, 0);
            XmlUtil.Write(writer, "gripHandleVisible", GripHandleVisible, false);
		}
		#endregion

		#region Public
        /// <summary>
        /// Gets or sets a value indicating if this <see cref="RibbonMenu"/> is shown when ribbon is simplified in the drop-down part of the More button.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("RibbonItem.ShowInMore", "Gets or sets a value indicating if this RibbonItem can be shown in drop down part of the More button when ribbon is simplified.")]
        [DefaultValue(true)]
        public bool ShowInMore
        {
            get
            {
                return SharedMenuItem.ShowInMore;
            }
            set
            {
                SharedMenuItem.ShowInMore = value;
            }
        }

        /// <summary>
        /// Indicates whether you can add this <see cref="RibbonMenu"/> to the <see cref="QuickAccessToolBar"/>.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public override bool CanBeAddedToQat
        {
            get
            {
                return base.CanBeAddedToQat;
            }
            set
            {
                base.CanBeAddedToQat = value;
            }
        }

		/// <summary>
		/// Gets or sets the text associated with the menu.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("RibbonMenu.Text", "Gets or sets the text associated with the menu.")]
		[DefaultValue("")]
		[Localizable(true)]
		public string Text
		{
			get
			{
				return SharedMenuItem.Text;
			}
			set
			{
				SharedMenuItem.Text = value;
			}
		}

        /// <summary>
        /// Gets a value that specifies whether the <see cref="Text"/> property should be persisted.
        /// </summary>
        protected virtual bool ShouldSerializeText()
        {
            // Text is persisted only when it is non-empty.
            return !string.IsNullOrEmpty(Text);
        }

        /// <summary>
        /// Resets the <see cref="Text"/> property to its default value.
        /// </summary>
        protected virtual void ResetText()
        {
            // Reset restores the empty text that ShouldSerializeText treats as the default.
            Text = string.Empty;
        }

		/// <summary>
		/// Gets or sets the KeyTip providing keyboard access to a <see cref="RibbonMenu"/>.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("RibbonMenu.KeyTip", "Gets or sets the KeyTip providing keyboard access to a RibbonMenu.")]
		[DefaultValue("")]
		[Localizable(true)]
		public string KeyTip
		{
			get
			{
				// The cast to SharedItemBase selects the key-tip member defined on that base type.
				return ((SharedItemBase)SharedMenuItem).KeyTip;
			}
			set
			{
				((SharedItemBase)SharedMenuItem).KeyTip = value;
			}
		}

		/// <summary>
		/// Gets or sets the alignment of the drop-down portion relative to this component.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("RibbonDropDownBase.DropDownAlign", "Alignment of the drop-down portion relative to this component.")]
		[DefaultValue(DropDownAlignment.Default)]
		[Localizable(true)]
		public DropDownAlignment DropDownAlign
		{
			get
			{
				return SharedMenuItem.DropDownAlign;
			}
			set
			{
				SharedMenuItem.DropDownAlign = value;
			}
		}

		/// <summary>
		/// Gets or sets a value specifying the width of the drop down with large items.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("RibbonMenu.LargeItemDropDownWidth", "Specifies the width of a drop-down menu with large items if the value is greater than 100. Large items (buttons and menus) show the Description text.")]
		[DefaultValue(0)]
		public int LargeItemDropDownWidth
		{
			get
			{
				return SharedMenuItem.LargeItemDropDownWidth;
			}
			set
			{
				SharedMenuItem.LargeItemDropDownWidth = value;
			}
		}

        /// <summary>
        /// Gets or sets the size of the drop down items.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("RibbonMenu.PreferredItemSize", "Specifies the size of the drop down items.")]
        [DefaultValue(ItemSize.Auto)]
        public ItemSize PreferredItemSize
        {
            get
            {
                return SharedMenuItem.PreferredItemSize;
            }
            set
            {
                SharedMenuItem.PreferredItemSize = value;
            }
        }

		/// <summary>
		/// Gets or sets the maximum number of items to display in the drop-down list.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("RibbonMenu.MaxDropDownItems", "Gets or sets the maximum number of items to display in the drop-down list.")]
		[DefaultValue(0)]
		public int MaxDropDownItems
		{
			get
			{
				return SharedMenuItem.MaxDropDownItems;
			}
			set
			{
				SharedMenuItem.MaxDropDownItems = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the drop-down can be resized.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("RibbonMenu.GripHandleVisible", "Gets or sets a value indicating whether the drop-down can be resized.")]
		[DefaultValue(false)]
		public bool GripHandleVisible
		{
			get
			{
				return SharedMenuItem.GripHandleVisible;
			}
			set
			{
				SharedMenuItem.GripHandleVisible = value;
			}
		}

        /// <summary>
        /// Gets or sets a value indicating whether menu items arrow is shown.
        /// </summary>
        /// <remarks>
        /// This property applies only to menu items and has not any effect if used in <see cref="RibbonApplicationMenu"/>.
        /// </remarks>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
        public bool ArrowVisible
        {
            get
            {
                return SharedMenuItem.ArrowVisible;
            }
            set
            {
                SharedMenuItem.ArrowVisible = value;
            }
        }

        /// <summary>
        /// Gets the <see cref="XRibbonMenu"/> associated with a <see cref="RibbonMenu"/>.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
        public XRibbonMenu XRibbonMenu
        {
            get
            {
                // This cast relies on CreateXRibbonElement having created an XRibbonMenu.
                return (XRibbonMenu)XRibbonElement;
            }
        }
		#endregion

		#region Tools

		internal SharedMenu SharedMenuItem
        {
            get
            {
                return (SharedMenu)SharedItem;
            }
        }

		#endregion

        #region ExpandCollapseProvider Members

        ExpandCollapseState IExpandCollapseProvider.ExpandCollapseState
        {
            get 
            {
                // A closed drop-down is reported as Collapsed.
                if (DroppedDown)
                {
                    // While open, the state is PartiallyExpanded only when MaxDropDownItems shows
                    // fewer rows than the row list has items.
                    if (MaxDropDownItems > 0 && ((ArrayList)base.XDropDown.RowList.GetItemList(ItemListType.Items)).Count > MaxDropDownItems)
                        return ExpandCollapseState.PartiallyExpanded;
                    return ExpandCollapseState.Expanded;
                }
                return ExpandCollapseState.Collapsed;
            }
        }

        void IExpandCollapseProvider.Collapse()
        {
            // Automation Collapse and Expand simply set DroppedDown.
            DroppedDown = false;
        }

        void IExpandCollapseProvider.Expand()
        {
            DroppedDown = true;
        }

        #endregion
    }
}
