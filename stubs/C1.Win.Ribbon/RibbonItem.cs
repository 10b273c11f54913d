// Stand-in for the ribbon's item model (C1.Win.Ribbon.RibbonItem, RibbonIconItem, the item collections
// and the shared item state): an item is a component with a visual element (XRibbonElement) and a
// shared state the element shows; collections keep items, put their elements into the owner's element
// list and check what the owner accepts; items save to and load from the ribbon's XML layout.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using C1.Framework;
using C1.Win;

namespace C1.Win.Ribbon
{
    /// <summary>The base of the items a ribbon shows.</summary>
    [ToolboxItem(false), DesignTimeVisible(false)]
    public abstract class RibbonItem : Component, IRibbonItem
    {
        string _toolTip = string.Empty, _description = string.Empty;
        SupportedGroupSizing _sizing = SupportedGroupSizing.Any;
        bool _simplified = true, _qat = true, _visible = true;

        /// <summary>Creates the element, then the shared state over it, then the item lists.</summary>
        protected RibbonItem()
        {
            CreateXRibbonElement();
            CreateSharedItem();
            InitializeItems();
        }

        internal virtual void CreateXRibbonElement() => XRibbonElement = new XRibbonElement(this);
        internal virtual void CreateSharedItem() => SharedItem = new SharedItem(XRibbonElement);
        internal virtual void InitializeItems() { }
        internal virtual void ReleaseItems() { }

        internal XRibbonElement XRibbonElement { get; set; }
        internal SharedItemBase SharedItem { get; set; }

        /// <summary>The item, group or menu whose collection holds this item.</summary>
        internal IRibbonItem ItemOwner { get; set; }

        internal bool IsDisposed { get; private set; }

        public IRibbonControl RibbonControl => ItemOwner?.RibbonControl;

        /// <summary>The ribbon the item is shown in (null outside a ribbon).</summary>
        [Browsable(false)]
        public C1Ribbon Ribbon => RibbonControl as C1Ribbon;

        RibbonItemTypeCode IRibbonItem.TypeCode => GetItemTypeCode();
        internal abstract RibbonItemTypeCode GetItemTypeCode();

        [DefaultValue("")]
        public string Name { get; set; } = string.Empty;

        [DefaultValue(null)]
        public object Tag { get; set; }

        [DefaultValue("")]
        public string ToolTip
        {
            get => _toolTip;
            set => XRibbonElement.ToolTipText = _toolTip = value ?? string.Empty;
        }

        [DefaultValue(true)]
        public bool Enabled
        {
            get => XRibbonElement.Enabled;
            set => XRibbonElement.Enabled = value;
        }

        /// <summary>The item's own visibility (a gallery's filter hides the element only).</summary>
        [DefaultValue(true)]
        public bool Visible
        {
            get => _visible;
            set => XRibbonElement.Visible = _visible = value;
        }

        public virtual string Description { get => _description; set => _description = value ?? string.Empty; }
        public virtual SupportedGroupSizing SupportedGroupSizing { get => _sizing; set => _sizing = value; }
        public virtual bool ShowInSimplified { get => _simplified; set => _simplified = value; }
        public virtual bool CanBeAddedToQat { get => _qat; set => _qat = value; }

        // ------------------------------------------------------------ item lists
        public virtual RibbonItemCollectionBase GetItems(ItemListType listType) => null;
        internal virtual ElementList GetElements(ItemListType listType) => null;
        internal virtual Type[] GetEditorNewItemTypes(ItemListType listType) => null;
        internal virtual bool IsValidItem(IRibbonItem item, ItemListType listType) => false;
        internal virtual void CopyItemsFrom(RibbonItem source) { }
        internal virtual string GetEditorCaption(ItemListType listType) => null;
        internal virtual string GetDisplayText() => Name;
        internal virtual string GetItemText() => GetDisplayText();
        public virtual string GetCollectionEditorDisplayText() => GetDisplayText();

        /// <summary>Sets up an item the designer has just added to a collection.</summary>
        public virtual void InitializeNew(RibbonItemCollection collection) { }

        /// <summary>Empties the item's collections on the design surface (items with collections override).</summary>
        public virtual void ClearCollectionsOnDesignSurface(IRibbonClientDesigner cd) { }

        // ------------------------------------------------------------ events
        /// <summary>Runs the item's event command: tells the ribbon about the event.</summary>
        internal void PerformEventCommand(RibbonEventType type) => RaiseRibbonEvent(type);

        internal void RaiseRibbonEvent(RibbonEventType type) => Ribbon?.OnRibbonEvent(new RibbonEventArgs(this, type));

        // ------------------------------------------------------------ XML
        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        /// <summary>The XML element name of an item type (its type code in camel case; labels are "labelControl").</summary>
        internal static string ElementName(RibbonItemTypeCode code)
        {
            if (code == RibbonItemTypeCode.Label) return "labelControl";
            string s = code.ToString();
            return char.ToLowerInvariant(s[0]) + s.Substring(1);
        }

        internal static void Register(RibbonItemTypeCode code, Type type) => s_types[ElementName(code)] = type;

        static RibbonItem()
        {
            Register(RibbonItemTypeCode.Button, typeof(RibbonButton));
            Register(RibbonItemTypeCode.ToggleButton, typeof(RibbonToggleButton));
            Register(RibbonItemTypeCode.CheckBox, typeof(RibbonCheckBox));
            Register(RibbonItemTypeCode.RadioButton, typeof(RibbonRadioButton));
            Register(RibbonItemTypeCode.Separator, typeof(RibbonSeparator));
            Register(RibbonItemTypeCode.Label, typeof(RibbonLabel));
            Register(RibbonItemTypeCode.Menu, typeof(RibbonMenu));
            Register(RibbonItemTypeCode.Gallery, typeof(RibbonGallery));
            Register(RibbonItemTypeCode.GalleryItem, typeof(RibbonGalleryItem));
            Register(RibbonItemTypeCode.ListItem, typeof(RibbonListItem));
            Register(RibbonItemTypeCode.SplitButton, typeof(RibbonSplitButton));
            Register(RibbonItemTypeCode.TextBox, typeof(RibbonTextBox));
        }

        /// <summary>A new item of the kind the XML element names.</summary>
        public static RibbonItem Create(XmlNode node, ISupportDeserialization rc)
        {
            if (!s_types.TryGetValue(node.Name, out Type type))
                throw new XmlException("Unknown ribbon item element: " + node.Name);
            return (RibbonItem)Activator.CreateInstance(type);
        }

        /// <summary>Reads the item's attributes and its children.</summary>
        public virtual void Load(XmlNode node, ISupportDeserialization rsh) => LoadCommon(node);

        /// <summary>Writes the item as one XML element.</summary>
        public virtual void Save(XmlWriter writer)
        {
            writer.WriteStartElement(ElementName(GetItemTypeCode()));
            SaveCommon(writer);
            ExtraSaving(writer);
            writer.WriteEndElement();
        }

        /// <summary>Reads the attributes every item has (absent ones take their defaults).</summary>
        internal void LoadCommon(XmlNode node)
        {
            Name = XmlUtil.Read(node, "name", string.Empty);
            ToolTip = XmlUtil.Read(node, "toolTip", string.Empty);
            Enabled = XmlUtil.Read(node, "enabled", true);
            Visible = XmlUtil.Read(node, "visible", true);
        }

        /// <summary>Writes the attributes every item has (defaults are left out).</summary>
        internal void SaveCommon(XmlWriter writer)
        {
            XmlUtil.Write(writer, "name", Name, string.Empty);
            XmlUtil.Write(writer, "toolTip", ToolTip, string.Empty);
            XmlUtil.Write(writer, "enabled", Enabled, true);
            XmlUtil.Write(writer, "visible", Visible, true);
        }

        /// <summary>Writes the attributes of the item's own kind after the common ones (icon items: their layout).</summary>
        internal virtual void ExtraSaving(XmlWriter writer) { }

        /// <summary>Opens an item's element: its common attributes.</summary>
        internal void BeforeSave(XmlWriter writer) => SaveCommon(writer);

        /// <summary>Closes an item's element: the attributes of its kind.</summary>
        internal void AfterSave(XmlWriter writer) => ExtraSaving(writer);

        /// <summary>Reads back what BeforeSave wrote.</summary>
        internal void AfterLoad(XmlNode node) => LoadCommon(node);

        /// <summary>A copy of the item (and its items) made through its XML.</summary>
        internal RibbonItem CloneEmbeddedRibbonItem()
        {
            var sb = new System.Text.StringBuilder();
            using (var w = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
                Save(w);
            var doc = new XmlDocument();
            doc.LoadXml(sb.ToString());
            var copy = Create(doc.DocumentElement, NoReader.Instance);
            copy.Load(doc.DocumentElement, NoReader.Instance);
            return copy;
        }

        sealed class NoReader : ISupportDeserialization
        {
            internal static readonly NoReader Instance = new NoReader();
            public void RaiseItemDeserialized(ItemDeserializedEventArgs e) { }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !IsDisposed)
            {
                IsDisposed = true;
                ReleaseItems();
                (GetOwnerCollection() as RibbonItemCollection)?.RemoveDirect(this);
                XRibbonElement?.Dispose();
            }
            base.Dispose(disposing);
        }

        RibbonItemCollectionBase GetOwnerCollection()
        {
            if (ItemOwner is RibbonItem ri)
            {
                foreach (ItemListType t in Enum.GetValues(typeof(ItemListType)))
                    if (ri.GetItems(t) is RibbonItemCollection c && c.IndexOfRef(this) >= 0) return c;
            }
            else if (ItemOwner is RibbonGroup g && g.Items.IndexOfRef(this) >= 0)
                return g.Items;
            return null;
        }
    }

    /// <summary>An item showing a small and a large image with its text.</summary>
    public abstract class RibbonIconItem : RibbonItem
    {
        Image _small, _large;
        TextImageRelation _relation = TextImageRelation.Automatic;
        bool _flip;

        protected RibbonIconItem(Image smallImage, Image largeImage)
        {
            _small = smallImage;
            _large = largeImage;
            XRibbonElement.UpdateContent();
        }

        [DefaultValue(null)]
        public Image SmallImage
        {
            get => _small;
            set { _small = value; XRibbonElement.UpdateContent(); }
        }

        [DefaultValue(null)]
        public virtual Image LargeImage
        {
            get => _large;
            set { _large = value; XRibbonElement.UpdateContent(); }
        }

        [DefaultValue(TextImageRelation.Automatic)]
        public virtual TextImageRelation TextImageRelation
        {
            get => _relation;
            set { _relation = value; XRibbonElement.UpdateContent(); }
        }

        /// <summary>Mirrors the images in right-to-left layout.</summary>
        [DefaultValue(false)]
        public bool FlipImageRtl { get; set; }

        /// <summary>Reads the attributes of an icon item (its layout).</summary>
        internal void Load(XmlNode node)
        {
            string s = XmlUtil.Read(node, "textImageRelation", string.Empty);
            TextImageRelation = s.Length > 0 ? (TextImageRelation)Enum.Parse(typeof(TextImageRelation), s) : TextImageRelation.Automatic;
            FlipImageRtl = XmlUtil.Read(node, "flipImageRtl", false);
        }

        internal override void ExtraSaving(XmlWriter writer)
        {
            if (TextImageRelation != TextImageRelation.Automatic)
                writer.WriteAttributeString("textImageRelation", TextImageRelation.ToString());
            XmlUtil.Write(writer, "flipImageRtl", FlipImageRtl, false);
        }

        public override void Load(XmlNode node, ISupportDeserialization rsh)
        {
            LoadCommon(node);
            Load(node);
        }
    }

    /// <summary>The base of the ribbon's item collections: an ordered list of items.</summary>
    public abstract class RibbonItemCollectionBase : IEnumerable
    {
        internal readonly List<RibbonItem> List = new List<RibbonItem>();

        public int Count => List.Count;
        public RibbonItem this[int index] => List[index];
        public IEnumerator GetEnumerator() => List.GetEnumerator();
        public bool Contains(RibbonItem item) => List.Contains(item);
        public int IndexOf(RibbonItem item) => List.IndexOf(item);

        /// <summary>The index of exactly this object (not of an equal one); -1 when absent.</summary>
        public int IndexOfRef(RibbonItem item)
        {
            for (int i = 0; i < List.Count; i++)
                if (ReferenceEquals(List[i], item)) return i;
            return -1;
        }
    }

    /// <summary>The items of an owner (item, group or menu) in one of its lists. Adding an item makes the
    /// owner its ItemOwner and puts the item's element into the owner's element list.</summary>
    public class RibbonItemCollection : RibbonItemCollectionBase
    {
        readonly IRibbonItem _owner;
        readonly ItemListType _type;

        public RibbonItemCollection(IRibbonItem owner, ItemListType listType)
        {
            _owner = owner;
            _type = listType;
        }

        /// <summary>Raised after items were added or removed.</summary>
        internal event EventHandler Changed;

        ElementList Elements => _owner is RibbonItem ri ? ri.GetElements(_type) : (_owner as RibbonGroup)?.GetElements(_type);

        bool Accepts(RibbonItem item) => _owner is RibbonItem ri ? ri.IsValidItem(item, _type) : _owner is RibbonGroup g ? g.IsValidItem(item) : true;

        /// <summary>Adds an item the owner accepts (ArgumentException otherwise).</summary>
        public int Add(RibbonItem item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            if (!Accepts(item)) throw new ArgumentException(item.GetType().Name + " can't be added here.");
            return AddDirect(item);
        }

        public void AddRange(RibbonItem[] items)
        {
            foreach (var i in items) Add(i);
        }

        /// <summary>Adds without asking the owner (copies of items it already held).</summary>
        internal int AddDirect(RibbonItem item)
        {
            Insert(List.Count, item);
            return List.Count - 1;
        }

        public void Insert(int index, RibbonItem item)
        {
            item.ItemOwner = _owner;
            List.Insert(index, item);
            var el = Elements;
            if (el != null && item.XRibbonElement != null)
            {
                int at = index < List.Count - 1 ? el.IndexOf(List[index + 1].XRibbonElement) : -1;
                if (at >= 0) el.Insert(at, item.XRibbonElement); else el.Add(item.XRibbonElement);
            }
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public void Remove(RibbonItem item)
        {
            int i = IndexOfRef(item);
            if (i >= 0) RemoveAt(i);
        }

        public void RemoveAt(int index)
        {
            RemoveDirect(List[index]);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        internal void RemoveDirect(RibbonItem item)
        {
            int i = IndexOfRef(item);
            if (i < 0) return;
            List.RemoveAt(i);
            Elements?.Remove(item.XRibbonElement);
            item.ItemOwner = null;
        }

        public void Clear()
        {
            while (List.Count > 0) RemoveDirect(List[List.Count - 1]);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Removes and disposes every item, then tells the owner.</summary>
        public void ClearAndDisposeItems()
        {
            ClearAndDisposeItemsDirect();
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Removes and disposes every item without telling the owner (the owner is going away or reloading).</summary>
        internal void ClearAndDisposeItemsDirect()
        {
            foreach (var item in List.ToArray())
            {
                RemoveDirect(item);
                item.Dispose();
            }
        }
    }

    /// <summary>The state an item and the copies of it share; the element shows it.</summary>
    internal class SharedItemBase
    {
        internal SharedItemBase(XRibbonElement element) { Element = element; }

        internal XRibbonElement Element { get; }

        /// <summary>The keys (upper case) that reach the item while key tips are shown.</summary>
        public string KeyTip
        {
            get => Element.KeyTip;
            set => Element.KeyTip = value ?? string.Empty;
        }
    }

    internal class SharedItem : SharedItemBase
    {
        internal SharedItem(XRibbonElement element) : base(element) { }
    }

    internal class SharedLabel : SharedItemBase
    {
        internal SharedLabel(ScrollAnchor element) : base(element) { }

        public string Text { get => Element.Text; set => Element.Text = value; }

        public int MinTextWidth { get => ((ScrollAnchor)Element).MinTextWidth; set => ((ScrollAnchor)Element).MinTextWidth = value; }
        public int MaxTextWidth { get => ((ScrollAnchor)Element).MaxTextWidth; set => ((ScrollAnchor)Element).MaxTextWidth = value; }
    }

    internal class SharedMenu : SharedItemBase
    {
        internal SharedMenu(XRibbonMenu element) : base(element) { }

        public string Text { get => Element.Text; set => Element.Text = value; }
        public DropDownAlignment DropDownAlign { get; set; }
        public int LargeItemDropDownWidth { get; set; }
        public ItemSize PreferredItemSize { get; set; }
        public int MaxDropDownItems { get; set; }
        public bool GripHandleVisible { get; set; }
        public bool ShowInMore { get; set; } = true;

        public bool ArrowVisible
        {
            get => ((XRibbonDropDownBase)Element).ArrowVisible;
            set => ((XRibbonDropDownBase)Element).ArrowVisible = value;
        }
    }

    internal class GalleryItemState : SharedItemBase
    {
        internal GalleryItemState(XRibbonGalleryItem element) : base(element) { }

        public string Text { get => Element.Text; set => Element.Text = value; }
        public string GroupName { get; set; } = string.Empty;

        public GalleryItemTextImageRelation TextImageRelation
        {
            get => ((XRibbonGalleryItem)Element).Relation;
            set => ((XRibbonGalleryItem)Element).Relation = value;
        }

        /// <summary>The Click handlers of the item (one list for every view of it).</summary>
        public EventHandler Click;
        public MouseEventHandler ShowContextMenu;
    }
}
