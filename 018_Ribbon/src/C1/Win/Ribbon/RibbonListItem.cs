using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Globalization;

#region Localization
using System.Resources;
using C1.Win.Ribbon.Localization;
#endregion

using C1.Framework;
using C1.Util.Win;
using C1.Win.Accessibility;
using C1.Win.Accessibility.Items;

namespace C1.Win.Ribbon
{
	/// <summary>
	/// Represents a list item holding Ribbon items.
	/// </summary>
	public class RibbonListItem : RibbonItem, ISupportUiaContainer, ISelectionItemProvider, IUiaButton, IInvokeProvider
	{
		/// <summary>
		/// Child items of the list entry. It is set by InitializeItems and released by
		/// ReleaseItems.
		/// </summary>
		private RibbonItemCollection _items;
		#region Construction
		/// <summary>
        /// Create a new instance of <see cref="RibbonListItem"/> class.
		/// </summary>
		public RibbonListItem()
		{
        }

        /// <summary>
        /// Create a new instance of <see cref="RibbonListItem"/> class with the specified <see cref="RibbonItem"/> object.
        /// </summary>
        /// <param name="item">A <see cref="RibbonItem"/> object.</param>
        public RibbonListItem(RibbonItem item)
        {
            // This constructor adds the given item straight into the collection created by
            // InitializeItems.
            this._items.Add(item);
        }
		#endregion

        #region RibbonItem overrides
        internal override void CreateXRibbonElement()
        {
            // The list entry's element type is XRibbonListItem. ListElement casts to it.
            XRibbonElement = new XRibbonListItem(this);
        }

		internal override void CreateSharedItem()
		{
			SharedItem =  new SharedItem(XRibbonElement);
		}

        internal override void InitializeItems()
        {
            // The only list type this item has is Items.
            _items = new RibbonItemCollection(this, ItemListType.Items);
        }

		internal override void ReleaseItems()
		{
			// Direct clearing is used here, the same as in RibbonItemContainer.ReleaseItems.
			_items.ClearAndDisposeItemsDirect();
		}

        /// <summary>
        /// <para>This member overrides <see cref="RibbonItem.ClearCollectionsOnDesignSurface"/>.</para>
        /// </summary>
        /// <param name="cd">Reference to the current designer.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void ClearCollectionsOnDesignSurface(IRibbonClientDesigner cd)
        {
            // Nested collections are cleared before this item's own list, depth-first.
            foreach (RibbonItem item in this._items)
            {
                item.ClearCollectionsOnDesignSurface(cd);
            }

            // The descriptor is found by the name "Items", so renaming the property breaks the
            // designer notifications.
            PropertyDescriptor pd = TypeDescriptor.GetProperties(this).Find("Items", false);
            cd.Changing(this, pd);
            
            // Changing and Changed wrap the clear so the designer records it as a single change.
            _items.ClearAndDisposeItemsDirect();
            
            cd.Changed(this, pd);
        }

        /// <summary>
        /// <para>This member overrides <see cref="RibbonItem.GetCollectionEditorDisplayText"/>.</para>
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override String GetCollectionEditorDisplayText()
        {
            // The editor caption comes from the first child only. It is used when that child is a
            // button or a label.
            if (this._items.Count > 0)
            {
                RibbonItem item = this._items[0];
                if (item is RibbonButton)
                {
                    return ((RibbonButton)item).Text;
                }
                else if (item is RibbonLabel)
                {
                    return ((RibbonLabel)item).Text;
                }
            }
            // For an empty list, or when the first child is not a button or label, this returns
            // null.
            return null;
        }

		internal override RibbonItemTypeCode GetItemTypeCode()
		{
			return RibbonItemTypeCode.ListItem;
		}
        #endregion

        #region IClonable Members
        /// <summary>
        /// <para>This member overrides <see cref="RibbonItem.GetItems"/>.</para>
        /// </summary>
        /// <param name="listType">A collection type.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override RibbonItemCollectionBase GetItems(ItemListType listType)
        {
            switch (listType)
            {
                case ItemListType.Items:
                    return this._items;
            }
            // Any list type other than Items gives null.
            return null;
        }

        internal override C1.Framework.ElementList GetElements(ItemListType listType)
        {
            switch (listType)
            {
                case ItemListType.Items:
                    return XRibbonElement.Children;
            }
            return null;
        }

        internal override Type[] GetEditorNewItemTypes(ItemListType listType)
        {
            switch (listType)
            {
                case ItemListType.Items:
                    // The designer offers only these four child types. IsValidItem accepts the
                    // same four codes.
                    return new Type[] 
                        {
						typeof(RibbonButton), 
						typeof(RibbonLabel), 
						typeof(RibbonSeparator),
						typeof(RibbonToggleButton),
                        };
            }
            return null;
        }

        internal override bool IsValidItem(IRibbonItem item, ItemListType listType)
        {
            if (listType == ItemListType.Items)
            {
                // Only buttons, labels, separators and toggle buttons may sit in a list entry.
                // Everything else is rejected.
                switch (item.TypeCode)
                {
                    case RibbonItemTypeCode.Button:
                    case RibbonItemTypeCode.Label:
                    case RibbonItemTypeCode.Separator:
                    case RibbonItemTypeCode.ToggleButton:
                        return true;
                }
            }
            return false;
        }
        #endregion

		#region Editors
		internal override String GetEditorCaption(ItemListType listType)
		{
			switch (listType)
			{
				case ItemListType.Items:
					return Strings.MiscStrings.ListItemItemsCE;
			}
			return null;
		}
		#endregion

        #region Serialization
        /// <summary>
        /// <para>This member overrides <see cref="RibbonItem.Load"/>.</para>
        /// </summary>
        /// <param name="node">An <see cref="XmlNode"/> containing tag information.</param>
        /// <param name="rc">Reference to <see cref="ISupportDeserialization"/> object.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [SuppressMessage("Microsoft.Maintainability", "CA1502")]
        public override void Load(XmlNode node, ISupportDeserialization rc)
        {
            LoadCommon(node);
            // A missing "selectable" attribute means true, which matches DefaultValue and the Save
            // default.
            AllowSelection = XmlUtil.Read(node, "selectable", true);
            // KeyTip goes through its setter, so loaded values are upper-cased.
            KeyTip = XmlUtil.Read(node, "keyTip", string.Empty);

            // Existing children are disposed first, so loading replaces the list instead of
            // appending to it.
            this._items.ClearAndDisposeItems();
            foreach (XmlNode n in node.ChildNodes)
            {
                // Non-element nodes are ignored. Each element creates exactly one child.
                if (n.NodeType == XmlNodeType.Element)
                {
                    RibbonItem item = RibbonItem.Create(n, rc);
                    // The child is attached before its own Load runs, so it loads with its owner
                    // already set.
                    this._items.Add(item);
                    item.Load(n, rc);
                    // The deserialized event is raised once per direct child, after that child has
                    // loaded.
                    rc.RaiseItemDeserialized(new ItemDeserializedEventArgs(item));
                }
            }
        }

        /// <summary>
        /// <para>This member overrides <see cref="RibbonItem.Save"/>.</para>
        /// </summary>
        /// <param name="writer">An <see cref="XmlWriter"/> object.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Save(XmlWriter writer)
        {
            // Attributes are written first, then the children. XmlWriter requires attributes
            // before child content.
            writer.WriteStartElement("listItem");
            SaveCommon(writer);
            // This is written only when false, since true is the default on both sides.
            XmlUtil.Write(writer, "selectable", AllowSelection, true);
            XmlUtil.Write(writer, "keyTip", KeyTip, string.Empty);
            foreach (RibbonItem item in this._items)
            {
                item.Save(writer);
            }
            writer.WriteEndElement();
        }
#endregion

        #region Public
        /// <summary>
        /// Gets or sets a value indicating whether this item can be selected.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("RibbonListItem.AllowSelection", "Gets or sets a value indicating whether this item can be selected.")]
        [DefaultValue(true)]
        public bool AllowSelection
        {
            get
            {
                // Selectability is stored as the element's hit-testability. A non-selectable entry
                // does not respond to the mouse.
                return XRibbonElement.HitTestable;
            }
            set
            {
                XRibbonElement.HitTestable = value;
            }
        }

        /// <summary>
        /// Gets or sets the KeyTip providing keyboard access to a <see cref="RibbonListItem"/>.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("RibbonListItem.KeyTip", "Gets or sets the KeyTip providing keyboard access to a RibbonListItem.")]
        [DefaultValue("")]
        [Localizable(true)]
        public string KeyTip
        {
            get
            {
                return ListElement.KeyTip;
            }
            set
            {
                // The key tip is stored upper-cased in the current culture, and null becomes
                // empty. For example, "fo" is stored as "FO".
                ListElement.KeyTip = (value != null) ? value.ToUpper(CultureInfo.CurrentCulture) : string.Empty;
            }
        }

		/// <summary>
		/// Gets the collection of Ribbon items in this list item.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("RibbonListItem.Items", "Gets the collection of Ribbon items in this list item.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public RibbonItemCollection Items
		{
			get { return _items; }
		}

        /// <summary>
        /// Gets a value that specifies whether the <see cref="Items"/> property should be persisted.
        /// </summary>
        protected bool ShouldSerializeItems()
        {
            return this._items.Count > 0;
        }

        /// <summary>
        /// Gets or sets a description for this <see cref='RibbonItem'/>.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
        public override string Description
        {
            // The description always reads as empty, and assignments are ignored.
            get { return string.Empty; }
            set { /* do nothings */ }
        }

        /// <summary>
        /// Gets or sets the sizing mode of the <see cref="RibbonListItem"/> when contained within a <see cref="RibbonGroup"/>.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
        public override SupportedGroupSizing SupportedGroupSizing
        {
            // This always reads Any, and the setter does nothing.
            get { return SupportedGroupSizing.Any; }
            set { /* do nothings */ }
        }

        /// <summary>
        /// Gets or sets a value indicating if this <see cref="RibbonListItem"/> is shown only when the ribbon isn't simplified 
        /// and is not moved to the drop-down part of the More button when ribbon is simplified.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
        public override bool ShowInSimplified
        {
            // This always reads false, and assignments are dropped.
            get { return false; }
            set { /* do nothings */ }
        }
        #endregion

        #region Events

        /// <summary>
        /// Occurs when the list item is clicked.
        /// </summary>
        [C1Category("Action")]
        [C1Description("RibbonListItem.Click", "Occurs when the list item is clicked.")]
        public event System.EventHandler Click;

        /// <summary>
        /// Raises the <see cref="Click"/> event
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> value that contains the event data.</param>
        protected virtual void OnClick(EventArgs e)
        {
            // Handlers are read from the field and invoked directly.
            if (Click != null)
                Click(this, e);
        }
        #endregion

		#region XRibbon Events
		internal void PerformClick()
		{
            // A click on a disposed item is ignored, so no events are raised.
            if (!IsDisposed)
            {
                // Mouse capture is released before the handlers run, so any UI a handler opens
                // receives input normally.
                Win32.ReleaseCapture();
                OnClick(EventArgs.Empty);
                // The public Click event fires first, then the ribbon-level Click notification.
                RaiseRibbonEvent(RibbonEventType.Click);
            }
		}
		#endregion

        #region Tools

        internal XRibbonListItem ListElement
        {
            get
            {
                return (XRibbonListItem)XRibbonElement;
            }
        }

        private RibbonApplicationMenu _appMenu
        {
            get
            {
                // This assumes the entry's owner is a RibbonApplicationMenu. The cast throws for
                // any other owner.
                return (RibbonApplicationMenu)ItemOwner;
            }
        }

        private GalleryPopup RowList
        {
            get
            {
                // This assumes the menu's drop-down is an XRibbonDropDownBase whose RowList is a
                // GalleryPopup.
                return (GalleryPopup)((XRibbonDropDownBase)_appMenu.DropDown).RowList;
            }
        }
        #endregion

        #region ISelectionItemProvider Members

        bool ISelectionItemProvider.IsSelected
        {
            get 
            {
                // "Selected" means this entry is the row list's pressed item, compared by
                // reference.
                return RowList.PressedListItem == (object)ListElement;
            }
        }

        IRawElementProviderSimple ISelectionItemProvider.SelectionContainer
        {
            get
            {
                return RibbonAutomationContainer.FindItem(_appMenu, RowList.Selection);
            }
        }

        void ISelectionItemProvider.AddToSelection()
        {
            // Only single selection is supported, so adding to the selection always throws.
            throw new InvalidOperationException();
        }

        void ISelectionItemProvider.RemoveFromSelection()
        {
            // Removing from the selection always throws, because a selection cannot be emptied
            // through automation.
            throw new InvalidOperationException();
        }

        void ISelectionItemProvider.Select()
        {
            // Selecting marks this entry as the pressed item, which replaces any previous one.
            RowList.PressedListItem = ListElement;
        }

        #endregion

        #region IUiaButton Members

        string IUiaButton.AcceleratorKey
        {
            // Automation reports the key tip as the accelerator key.
            get { return KeyTip; }
        }

        #endregion

        #region ISupportUiaContainer Members

        IEnumerable<UiaItem> ISupportUiaContainer.GetInnerItems(UiaItemContainer parent)
        {
            return RibbonAutomationContainer.CreateItemsFromCollection(parent, Items, null);
        }

        #endregion

        #region IInvokeProvider Members

        void IInvokeProvider.Invoke()
        {
            // Automation Invoke takes the same path as a user click, including the disposed check.
            PerformClick();
        }

        #endregion
    }
}
