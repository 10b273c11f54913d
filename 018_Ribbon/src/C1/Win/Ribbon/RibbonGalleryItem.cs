using System;
using System.Drawing;
using C1.Framework;
using C1.Util.Win;
using System.Windows.Forms;
using System.Windows.Automation.Provider;
using C1.Win.Ribbon.Localization;
using System.ComponentModel;
using System.Xml;

namespace C1.Win.Ribbon
{
	/// <summary>
	/// Represents an item in a <see cref="RibbonGallery"/>.
	/// </summary>
	[DefaultEvent("Click")]
	public class RibbonGalleryItem : RibbonIconItem, ISelectionItemProvider, IScrollItemProvider,IInvokeProvider
		{
				/// <summary>
		/// Initializes a new instance of the RibbonGalleryItem class.
		/// </summary>
		public RibbonGalleryItem() : this(string.Empty, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the RibbonGalleryItem class.
		/// </summary>
		/// <param name="text">The text of the RibbonGalleryItem.</param>
		public RibbonGalleryItem(string text) : this(text, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the RibbonGalleryItem class.
		/// </summary>
		/// <param name="text">The text of the RibbonGalleryItem.</param>
		/// <param name="largeImage">The image of the RibbonGalleryItem.</param>
		public RibbonGalleryItem(string text, Image largeImage)
			: base(null, largeImage)
		{
			this.Text = text;
		}

		/// <summary>
		/// The visual element must exist before CreateSharedItem, which wraps XGalleryItem.
		/// </summary>
		internal override void CreateXRibbonElement()
		{			
			XRibbonElement = new XRibbonGalleryItem(this);
		}

		internal override void CreateSharedItem()
		{
			SharedItem = new GalleryItemState(XGalleryItem);
		}

		#region Serialization

		/// <summary>
		/// Initializes a RibbonGalleryItem that has been newly created and sited (added) to the specified collection.
		/// </summary>
		/// <param name="collection">The collection object to which this item belongs.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void InitializeNew(RibbonItemCollection collection)
		{
			// Gives an item created in the designer a default caption; the collection argument is
			// not used.
			this.Text = Strings.MiscStrings.GalleryItem;
		}

		internal override RibbonItemTypeCode GetItemTypeCode()
		{
			return RibbonItemTypeCode.GalleryItem;
		}

		internal override string GetItemText()
		{
			return this.Text;
		}

		/// <summary>
		/// Loads the RibbonGalleryItem from the specified XML node.
        /// For use in code only.
		/// </summary>
		/// <param name="node">An XmlNode that represents the object to be reconstituted.</param>
        /// <param name="rsh">object that represents the ribbon deserialization engine.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Load(XmlNode node, ISupportDeserialization rsh)
		{
			base.Load(node);

			this.Text = XmlUtil.Read(node, "text", string.Empty);
			this.GroupName = XmlUtil.Read(node, "groupName", string.Empty);

			string s = XmlUtil.Read(node, "galleryItemTextImageRelation", string.Empty);
			// An empty or absent attribute means ImageAboveText, matching what Save omits; a
			// non-empty value that is not an enum name makes Enum.Parse throw.
			if (s.Length > 0)
				this.GalleryItemTextImageRelation = (GalleryItemTextImageRelation)Enum.Parse(typeof(GalleryItemTextImageRelation), s);
			else
				this.GalleryItemTextImageRelation = GalleryItemTextImageRelation.ImageAboveText;

			// An explicit verticalLayout of false overrides the relation just read, forcing
			// ImageBeforeText; a missing attribute defaults to true and leaves it unchanged.
			if (!XmlUtil.Read(node, "verticalLayout", true))
				this.GalleryItemTextImageRelation = GalleryItemTextImageRelation.ImageBeforeText;

			AfterLoad(node);
		}

		/// <summary>
		/// Saves the RibbonGalleryItem to the specified writer.
        /// For use in code only.
		/// </summary>
		/// <param name="writer">An XmlWriter that indicates where to save the object.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Save(XmlWriter writer)
		{
			// The element name, the BeforeSave/AfterSave bracketing and the attribute order must
			// stay in step with Load.
			writer.WriteStartElement("galleryItem");

			this.BeforeSave(writer);

			XmlUtil.Write(writer, "text", this.Text, string.Empty);
			XmlUtil.Write(writer, "groupName", this.GroupName, string.Empty);

			// ImageAboveText is the default and is not written, so Load must map an absent
			// attribute back to it.
			if (this.GalleryItemTextImageRelation != GalleryItemTextImageRelation.ImageAboveText)
				writer.WriteAttributeString("galleryItemTextImageRelation", this.GalleryItemTextImageRelation.ToString());

			this.AfterSave(writer);
			writer.WriteEndElement();
		}

		#endregion

		/// <summary>
		/// Throws if the owner is something other than a RibbonGallery; null when unowned.
		/// </summary>
		internal RibbonGallery OwnerGallery
		{
			get
			{
				return (RibbonGallery)this.ItemOwner;
			}
		}

		#region Public Properties

		/// <summary>
		/// Gets or sets a value indicating where to draw the text and image of the item.
		/// Gets or sets a value representing the position of text and image relative to each other.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("RibbonGalleryItem.ImageTextRelation", "Specifies the position of text and image relative to each other.")]
		[DefaultValue(GalleryItemTextImageRelation.ImageAboveText)]
		public GalleryItemTextImageRelation GalleryItemTextImageRelation
		{
			get { return this.ItemShared.TextImageRelation; }
			set { this.ItemShared.TextImageRelation = value; }
		}

		/// <summary>
		/// Gets a value indicating whether the item is selected in the Gallery.
		/// Sets a value indicating whether the item is selected in the Gallery.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Selected
		{
			get
			{
				var gallery = (RibbonGallery)ItemOwner;
				// An item not yet added to a gallery has no owner and always reports false.
				if (gallery != null)
				{
					int index = gallery.Items.IndexOfRef(this);
					if ((index >= 0) && (gallery.SelectedIndex == index))
					{
						return true;
					}
				}
				return false;
			}
			set
			{
				var gallery = (RibbonGallery)ItemOwner;
				if (gallery != null)
				{
					if (value)
					{
						// IndexOfRef matches by reference; if the item is not in Items the index
						// is -1, which clears the selection.
						gallery.SelectedIndex = gallery.Items.IndexOfRef(this);
					}
					else
					{
						// Clearing only when this item is the selected one, so setting false on an
						// unselected item leaves another item's selection intact.
						if (Selected)
							gallery.SelectedIndex = -1;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the text displayed on the gallery item.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("RibbonGalleryItem.Text", "Gets or sets the text associated with the gallery Item.")]
		[DefaultValue("")]
		[Localizable(true)]
		public string Text
		{
			get { return this.ItemShared.Text; }
			set { this.ItemShared.Text = value; }
		}

		/// <summary>
		/// Gets or sets the group and name of item displayed on the gallery item.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("RibbonGalleryItem.GroupName", "The group name associated with the gallery Item.")]
		[DefaultValue("")]
		[Localizable(true)]
		public string GroupName
		{
			get { return this.ItemShared.GroupName; }
			set { this.ItemShared.GroupName = value; }
		}

		#endregion

		#region Events

		/// <summary>
		/// Occurs when the item is clicked.
		/// </summary>
		[C1Category("Action")]
		[C1Description("RibbonGalleryItem.Click", "Occurs when the item is clicked.")]
		public event EventHandler Click
		{
			add { this.ItemShared.Click += value; }
			remove
			{
				// Removal tolerates a missing shared state, so unsubscribing after teardown does
				// not throw; adding does not.
				if (this.ItemShared != null)
					this.ItemShared.Click -= value;
			}
		}

		/// <summary>
		/// Raises the <see cref="Click"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected virtual void OnClick(EventArgs e)
		{
			// Handlers are stored on the shared state, not on this object, so every view of the
			// item raises the same list.
			EventHandler handler = ItemShared.Click;
			if (handler != null)
				handler(this, e);
		}

		internal void PerformClick()
		{
            // The item can be disposed by the SelectedIndex change, so disposal is checked again
            // before raising Click.
            if (!IsDisposed)
            {
                // Mouse capture is released before selection changes and handlers run, so a
                // handler that opens UI does not lose input to a held capture.
                Win32.ReleaseCapture();

                var gallery = (RibbonGallery)ItemOwner;
                if (gallery != null)
                    gallery.SelectedIndex = gallery.Items.IndexOfRef(this);
            }
            // Click and the event command run only if the item survived the selection change
            // above.
            if (!IsDisposed)
            {
                OnClick(EventArgs.Empty);
                PerformEventCommand(RibbonEventType.Click);
            }
		}

		/// <summary>
		/// Occurs when the context menu should be displayed.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("RibbonGalleryItem.ShowContextMenu", "Occurs when the context menu should be displayed.")]
		public event MouseEventHandler ShowContextMenu
		{
			add { this.ItemShared.ShowContextMenu += value; }
			remove { 
				if (this.ItemShared != null)
					this.ItemShared.ShowContextMenu -= value; 
			}
		}

		/// <summary>
		/// Raises the <see cref="ShowContextMenu"/> event.
		/// </summary>
		/// <param name="e">A <see cref="MouseEventArgs"/> that contains the event data.</param>
		protected virtual void OnShowContextMenu(MouseEventArgs e)
		{
			MouseEventHandler handler = ItemShared.ShowContextMenu;
			if (handler != null)
				handler(this, e);
		}

		internal void RaiseShowContextMenu(MouseEventArgs e)
		{
            if (!IsDisposed)
            {
                OnShowContextMenu(e);
			}
        }

		#endregion

        /// <summary>
		/// For the GalleryItem object this value is ignored, since items always have both image and text. 
		/// For use in code only.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override TextImageRelation TextImageRelation
		{
			// Always Automatic and the setter discards values; placement comes from
			// GalleryItemTextImageRelation instead.
			get { return TextImageRelation.Automatic; }
			set { }
		}

		/// <summary>
		/// For the GalleryItem object this value is ignored. Use the <seealso cref="RibbonGallery.MinSize"/> and <seealso cref="RibbonGallery.MaxSize"/> instead.
		/// For use in code only.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override SupportedGroupSizing SupportedGroupSizing
		{
			// Sizing is controlled by the gallery, so the setter is a no-op and Any is always
			// reported.
			get { return SupportedGroupSizing.Any; }
			set { }
		}
		
		/// <summary>
		/// For the GalleryItem object this value is ignored.
		/// For use in code only.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override bool ShowInSimplified
		{
			// Gallery items never show in the simplified layout; assignments are discarded.
			get { return false; }
			set { }
		}

		internal XRibbonGalleryItem XGalleryItem
		{
			get { return (XRibbonGalleryItem)XRibbonElement; }
		}

		GalleryItemState ItemShared
		{
			get { return (GalleryItemState)SharedItem; }
		}

		#region ISelectionItemProvider

		bool ISelectionItemProvider.IsSelected
		{
			get { return Selected; }
		}

		IRawElementProviderSimple ISelectionItemProvider.SelectionContainer
		{
			get { return RibbonAutomationContainer.FindItem(OwnerGallery, this.OwnerGallery); }
		}

		void ISelectionItemProvider.Select()
		{
			// Unlike Selected, this uses IndexOf and assumes an owner; with no owning gallery it
			// throws.
			OwnerGallery.SelectedIndex = OwnerGallery.Items.IndexOf(this);
		}

		/// <summary>
		/// Galleries allow a single selection, so UI Automation multi-select requests are refused.
		/// </summary>
		void ISelectionItemProvider.AddToSelection()
		{
			throw new InvalidOperationException();
		}

		void ISelectionItemProvider.RemoveFromSelection()
		{
			throw new InvalidOperationException();
		}

		#endregion

		#region IScrollItemProvider
		void IScrollItemProvider.ScrollIntoView()
		{
			// Assumes the visual element sits inside a ScrollablePanel; otherwise GetParent yields
			// nothing to scroll.
			this.XGalleryItem.GetParent<ScrollablePanel>().ScrollIntoView(this.XGalleryItem);
		}
		#endregion IScrollItemProvider

		#region IInvokeProvider
		/// <summary>
		/// UI Automation Invoke follows the same path as a mouse click: select, then raise Click.
		/// </summary>
		void IInvokeProvider.Invoke()
		{
			this.PerformClick();
		}
		#endregion IInvokeProvider
	}
}
