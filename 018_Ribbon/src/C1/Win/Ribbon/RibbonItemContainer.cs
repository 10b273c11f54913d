using System;
using System.Xml;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using C1.Util.Win;
using C1.Framework;
using C1.Win.Ribbon.Localization;
using C1.Win.Accessibility;

namespace C1.Win.Ribbon
{
	/// <summary>
	/// Represents a <see cref="RibbonItem"/> having child items.
	/// </summary>
	public abstract class RibbonItemContainer : RibbonItem, ISupportUiaContainer
	{
		/// <summary>
		/// Child items of the container. It is created by InitializeItems and emptied by
		/// ReleaseItems, so members that use it assume it is non-null.
		/// </summary>
		internal RibbonItemCollection itemCollection; 

		/// <summary>
		/// Create a new instance of a <see cref="RibbonItemContainer"/> class.
		/// </summary>
		public RibbonItemContainer()
		{
		}


		/// <summary>
		/// The container uses the plain shared item type. Derived items that need richer shared
		/// state override this.
		/// </summary>
		internal override void CreateSharedItem()
		{
			// The shared item wraps the element that was created earlier, so the element must
			// exist before this runs.
			SharedItem = new SharedItem(XRibbonElement);
		}

		/// <summary>
		/// Every container lists its children under ItemListType.Items. GetItems and the designer
		/// depend on that key.
		/// </summary>
		internal override void InitializeItems()
		{
			itemCollection = new RibbonItemCollection(this, ItemListType.Items);
		}

		internal override void ReleaseItems()
		{
			// The Direct variant is used on release, so the children are disposed without going
			// through the normal add/remove path.
			itemCollection.ClearAndDisposeItemsDirect();
		}

        /// <summary>
        /// <para>This member overrides <see cref="RibbonItem.ClearCollectionsOnDesignSurface"/>.</para>
        /// </summary>
        /// <param name="cd">Reference to the current designer.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void ClearCollectionsOnDesignSurface(IRibbonClientDesigner cd)
        {
            // Descendants are cleared first, depth-first, so nested collections are emptied before
            // their owner disposes them.
            foreach (RibbonItem item in this.itemCollection)
            {
                item.ClearCollectionsOnDesignSurface(cd);
            }

            // The descriptor is looked up by the literal name "Items". Renaming the Items property
            // would make this return null and break the change notifications.
            PropertyDescriptor pd = TypeDescriptor.GetProperties(this).Find("Items", false);
            // Changing and Changed bracket the clear so the designer can record it for undo and
            // mark the surface as modified.
            cd.Changing(this, pd);

            itemCollection.ClearAndDisposeItemsDirect();

            cd.Changed(this, pd);
        }

		/// <summary>
		/// The argument is cast to RibbonItemContainer, so the source item must also be a
		/// container.
		/// </summary>
		internal override void CopyItemsFrom(RibbonItem source)
		{
			foreach (RibbonItem i in ((RibbonItemContainer)source).Items)
			{
				// A child whose embedded clone comes back null is skipped, so the copy can hold
				// fewer items than the source.
				RibbonItem clone = i.CloneEmbeddedRibbonItem();
				if (clone != null)
					itemCollection.AddDirect(clone);
			}
		}


#region IClonable Members
		/// <summary>
        /// <para>This member overrides <see cref="RibbonItem.GetItems"/>.</para>
        /// </summary>
        /// <param name="listType">A collection type.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override RibbonItemCollectionBase GetItems(ItemListType listType)
		{
			// Only ItemListType.Items is supported. Any other list type returns null, and callers
			// must handle that.
			switch (listType)
			{
				case ItemListType.Items:
					return itemCollection;
			}
			return null;
		}

		internal override C1.Framework.ElementList GetElements(ItemListType listType)
		{
			switch (listType)
			{
				case ItemListType.Items:
					// The UI children of the element correspond to the Items collection.
					return XRibbonElement.Children;
			}
			return null;
		}

		internal override Type[] GetEditorNewItemTypes(ItemListType listType)
		{
			switch (listType)
			{
				case ItemListType.Items:
					// These are the types the designer collection editor offers for new children.
					// The set is close to IsValidItem but not the same: IsValidItem also accepts
					// ToggleGroup.
					return new Type[] {
						typeof(RibbonButton),
						typeof(RibbonCheckBox),
						typeof(RibbonRadioButton),
						typeof(RibbonColorPicker),
						typeof(RibbonComboBox),
						typeof(RibbonDatePicker),
						typeof(RibbonFontComboBox),
						typeof(RibbonGallery),
						typeof(RibbonLabel),
						typeof(RibbonMenu),
						typeof(RibbonNumericBox),
                        typeof(RibbonProgressBar),
						typeof(RibbonSeparator),
						typeof(RibbonSplitButton),
						typeof(RibbonTextBox),
						typeof(RibbonTimePicker),
						typeof(RibbonToggleButton),
						typeof(RibbonTrackBar),
						typeof(RibbonControlHost)
					};
			}
			return null;
		}

		internal override bool IsValidItem(IRibbonItem item, ItemListType listType)
		{
			if (listType == ItemListType.Items)
			{
				// Validity depends only on the item's TypeCode, not its runtime type. Any code not
				// listed here is refused.
				switch (item.TypeCode)
				{
					case RibbonItemTypeCode.Button:
					case RibbonItemTypeCode.CheckBox:
					case RibbonItemTypeCode.ColorPicker:
					case RibbonItemTypeCode.ComboBox:
					case RibbonItemTypeCode.ControlHost:
					case RibbonItemTypeCode.DatePicker:
					case RibbonItemTypeCode.FontComboBox:
					case RibbonItemTypeCode.Gallery:
					case RibbonItemTypeCode.Label:
					case RibbonItemTypeCode.Menu:
					case RibbonItemTypeCode.NumericBox:
                    case RibbonItemTypeCode.ProgressBar:
					case RibbonItemTypeCode.RadioButton:
					case RibbonItemTypeCode.Separator:
					case RibbonItemTypeCode.SplitButton:
					case RibbonItemTypeCode.TextBox:
					case RibbonItemTypeCode.TimePicker:
					case RibbonItemTypeCode.ToggleButton:
					case RibbonItemTypeCode.ToggleGroup:
					case RibbonItemTypeCode.TrackBar:
						return true;
				}
			}
			// Any list type other than Items rejects every item.
			return false;
		}
		#endregion

		#region Serialization
        /// <summary>
        /// <para>This member overrides <see cref="RibbonItem.Load"/>.</para>
        /// </summary>
        /// <param name="node">An <see cref="XmlNode"/> containing tag information.</param>
        /// <param name="rc">Reference to <see cref="ISupportDeserialization"/> object.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Load(XmlNode node, ISupportDeserialization rc)
		{
			// Common attributes are read first, then subclass attributes, and only then are the
			// children rebuilt.
			LoadCommon(node);

			LoadExtraAttributes(node);

			// Existing children are disposed before loading, so loading into a populated container
			// replaces its items instead of appending to them.
			itemCollection.ClearAndDisposeItems();
			
			// Only element nodes become items. Text, comment and whitespace nodes are ignored.
			foreach (XmlNode n in node.ChildNodes)
			{
				if (n.NodeType == XmlNodeType.Element)
				{
					RibbonItem item = RibbonItem.Create(n, rc);
					// The item is added to the collection before its own Load runs, so it already
					// has its owner while it deserializes.
					itemCollection.Add(item);
					item.Load(n, rc);
					// The event fires once per direct child after it has fully loaded.
					// Grandchildren raise their own events inside item.Load.
					rc.RaiseItemDeserialized(new ItemDeserializedEventArgs(item));
				}
			}
		}


		/// <summary>
		/// This is a hook for subclasses to read their own attributes. It runs after LoadCommon and
		/// before the children are loaded.
		/// </summary>
		internal virtual void LoadExtraAttributes(XmlNode node)
		{
		}

        /// <summary>
        /// <para>This member overrides <see cref="RibbonItem.Save"/>.</para>
        /// </summary>
        /// <param name="writer">An <see cref="XmlWriter"/> object.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Save(XmlWriter writer)
		{
			// Attributes must all be written before any child element, because XmlWriter cannot
			// add attributes once element content has started.
			SaveCommon(writer);

			// This is a hook for subclass attributes. It must write attributes only, since the
			// children follow.
			SaveExtraAttributes(writer);

			// The start and end element tags are not written here. A subclass such as RibbonMenu
			// wraps this call in its own element.
			foreach (RibbonItem item in this.itemCollection)
			{
				item.Save(writer);
			}
		}
	
		internal virtual void SaveExtraAttributes(XmlWriter writer)
		{
		}
		#endregion

#region Public properties

        /// <summary>
        /// Gets the collection of child items of this <see cref="RibbonItemContainer"/>.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("RibbonItemContainer.Items", "Gets the collection of child items of this RibbonItemContainer.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public RibbonItemCollection Items
        {
            get { return itemCollection; }
        }

        /// <summary>
        /// Gets a value that specifies whether the <see cref="Items"/> property should be persisted.
        /// </summary>
        protected bool ShouldSerializeItems()
        {
            // An empty collection is not persisted by the designer serializer.
            return itemCollection.Count > 0;
        }

		/// <summary>
		/// Gets or sets a description for this <see cref='RibbonItem'/>.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
		public override string Description
		{
			// The description always reads as empty, and assignments are silently ignored.
			get { return string.Empty; }
			set { /* do nothings */ }
		}

		/// <summary>
		/// Gets or sets the sizing mode of the <see cref="RibbonItemContainer"/> when contained within a <see cref="RibbonGroup"/>.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
		public override SupportedGroupSizing SupportedGroupSizing
		{
			// This is fixed at Any. The setter discards the value, so the property is not
			// persisted.
			get { return SupportedGroupSizing.Any; }
			set { /* do nothings */ }
		}

        /// <summary>
        /// Gets or sets a value indicating if this <see cref="RibbonItemContainer"/> is shown only when the ribbon isn't simplified 
        /// and is not moved to the drop-down part of the More button when ribbon is simplified.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
        public override bool ShowInSimplified
        {
            // This always reads false, and the setter has no effect.
            get { return false; }
            set { /* do nothings */ }
        }
		#endregion

		#region ISupportUiaContainer Members

		IEnumerable<UiaItem> ISupportUiaContainer.GetInnerItems(UiaItemContainer parent)
		{
			return GetInnerItemsCore(parent);
		}

		/// <summary>This method is for internal use only.</summary>
		/// <param name="parent">A parent <see cref="UiaItem"/> object.</param>
		/// <returns>A <see cref="System.Collections.Generic.IEnumerable{UiaItem}"/> object.</returns>
		internal virtual IEnumerable<UiaItem> GetInnerItemsCore(UiaItemContainer parent)
		{
			// Subclasses can override GetInnerItemsCore to expose a different automation child
			// set.
			return RibbonAutomationContainer.CreateItemsFromCollection(parent, Items, null);
		}

		#endregion
	}
}
