// Stand-in for the print-document engine (C1.FenleVel): the multi-document, which holds print
// documents as items (stored in memory or in temporary files by the items' handlers) and shows
// them as one run of pages. Compiled into C1.PrintDocument.8 (see README).
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;
using C1.FenleVel.Serialization;
using C1.Win;

namespace C1.FenleVel
{
    public enum StorageType
    {
        Memory,
        Disk,
    }

    /// <summary>Where the outline entries of an item's document go.</summary>
    public enum NestedOutlinesMode
    {
        /// <summary>Under the item's outline node (at the top level when it has none).</summary>
        AddChildren,
        /// <summary>Nowhere: only the item's outline node is shown.</summary>
        None,
    }

    /// <summary>Restarts page numbering at an item: its first page gets <see cref="PageNo"/>.</summary>
    [TypeConverter(typeof(PageNumberingChange.Converter))]
    public class PageNumberingChange
    {
        public PageNumberingChange(int pageNo)
        {
            PageNo = pageNo;
        }

        public int PageNo { get; private set; }

        /// <summary>The number the item's first page gets when numbering would have reached <paramref name="pageNo"/>.</summary>
        public int GetPageNo(int pageNo)
        {
            return PageNo;
        }

        internal class Converter : TypeConverter
        {
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
            }

            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
            }

            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                string s = value as string;
                return s != null ? new PageNumberingChange(int.Parse(s, CultureInfo.InvariantCulture)) : base.ConvertFrom(context, culture, value);
            }

            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                PageNumberingChange p = value as PageNumberingChange;
                return destinationType == typeof(string) && p != null
                    ? p.PageNo.ToString(CultureInfo.InvariantCulture) : base.ConvertTo(context, culture, value, destinationType);
            }
        }
    }

    /// <summary>
    /// Print documents shown as one document: the pages of each item follow those of the item
    /// before, and page numbers run on across items.
    /// </summary>
    public class C1MultiDocument : Component, ICollectionOwner
    {
        [XmlAttribute("StorageType"), DefaultValue(StorageType.Memory)] StorageType _storageType;
        [XmlAttribute("StoragePath")] string _storagePath;
        [XmlAttribute("PageCount"), DefaultValue(0)] int _pageCount;
        [XmlElement("Items"), C1TypeSerialization(C1TypeSerializationEnum.Content)] C1MultiDocumentItemCollection _items;

        readonly System.Collections.Generic.Dictionary<string, Font> _configCache = new System.Collections.Generic.Dictionary<string, Font>();
        BusyStateEnum _busyState;
        bool _cancel;
        bool _laidOut;

        public C1MultiDocument()
        {
            _items = new C1MultiDocumentItemCollection(this);
        }

        /// <summary>Creates a multi-document the way the preview does, passing its creation key; the key is kept nowhere.</summary>
        public C1MultiDocument(string key) : this()
        {
        }

        public C1MultiDocumentItemCollection Items { get { return _items; } }

        /// <summary>Where the items keep their documents; changing it moves the stored documents.</summary>
        public StorageType StorageType
        {
            get { return _storageType; }
            set
            {
                if (_storageType == value)
                    return;
                _storageType = value;
                foreach (C1MultiDocumentItem item in _items)
                    if (item.Handler != null)
                        item.SwitchStorage();
            }
        }

        /// <summary>Folder of the temporary files (under the system temporary folder when relative); null for that folder.</summary>
        public string StoragePath
        {
            get { return _storagePath; }
            set { _storagePath = value; }
        }

        /// <summary>Number of pages of all items.</summary>
        public int PageCount
        {
            get { return _pageCount; }
            internal set { _pageCount = value; }
        }

        /// <summary>When set, items lay out their documents with (true) or without GDI+ text rendering.</summary>
        public bool? UseGdiPlusTextRendering { get; set; }

        /// <summary>When set, the metafile type items draw their pages with.</summary>
        public EmfType? EmfType { get; set; }

        public BusyStateEnum BusyState { get { return _busyState; } }

        internal bool IsDirty { get; set; }

        /// <summary>Set when a progress handler cancelled the current operation.</summary>
        internal bool Cancel { get { return _cancel; } }

        internal System.Collections.Generic.Dictionary<string, Font> ConfigCache { get { return _configCache; } }

        /// <summary>The item being loaded and its share of the progress.</summary>
        internal ItemLayout Layout { get; private set; }

        #region Events

        public event EventHandler BusyStateChanged;
        public event EventHandler DocumentEnded;
        public event EventHandler PagesClear;
        public event PagesEventHandler PagesAdded;
        public event PagesEventHandler PagesChanged;
        public event LongOperationEventHandler LongOperation;
        public event EventHandler<MultiDocumentItemEventArgs> Added;
        public event EventHandler<MultiDocumentItemEventArgs> Removing;
        public event EventHandler<MultiDocumentItemLoadedEventArgs> ItemLoaded;

        internal void OnLongOperation(double complete, bool canCancel)
        {
            if (LongOperation == null)
                return;
            LongOperationEventArgs e = new LongOperationEventArgs(complete, canCancel);
            LongOperation(this, e);
            if (canCancel && e.Cancel)
                _cancel = true;
        }

        internal void ReportNewPages(int firstPageIndex, int pageCount)
        {
            if (PagesAdded != null && pageCount > 0)
                PagesAdded(this, new PagesEventArgs(firstPageIndex, pageCount));
        }

        /// <summary>An item's pages are in place without being laid out again.</summary>
        internal void FireDocumentChanged(int firstPageIndex, int pageCount)
        {
            ReportNewPages(firstPageIndex, pageCount);
        }

        internal void OnItemLoaded(C1MultiDocumentItem item, object document)
        {
            if (ItemLoaded != null)
                ItemLoaded(this, new MultiDocumentItemLoadedEventArgs(item, document));
        }

        void SetBusyState(BusyStateEnum state)
        {
            _busyState = state;
            if (BusyStateChanged != null)
                BusyStateChanged(this, EventArgs.Empty);
        }

        #endregion

        #region Generation and pages

        /// <summary>
        /// Lays the items out one after the other: each item's pages get the indexes after the
        /// previous item's; a second pass lets each item know the numbering of the whole run.
        /// </summary>
        public void Generate()
        {
            SetBusyState(BusyStateEnum.Layout);
            _cancel = false;
            try
            {
                if (PagesClear != null)
                    PagesClear(this, EventArgs.Empty);
                _pageCount = 0;
                foreach (C1MultiDocumentItem item in _items)
                {
                    if (_laidOut)
                        item.ResetPageRange();
                    else
                        item.ResetPages();
                }
                int n = _items.Count;
                for (int i = 0; i < n && !_cancel; i++)
                {
                    C1MultiDocumentItem item = _items[i];
                    item.FirstPageIndex = _pageCount;
                    Layout = new ItemLayout { Document = item, PageRange = new DoubleRange((double)i / n, (double)(i + 1) / n) };
                    if (item.IsEmpty || !item.IsValid())
                        continue;
                    item.Load();
                }
                for (int i = 0; i < n; i++)
                {
                    Layout = new ItemLayout { Document = _items[i], PageRange = new DoubleRange((double)(i + 1) / n, (double)(i + 1) / n) };
                    if (!_items[i].IsEmpty)
                        _items[i].Unload();
                }
                // Pages added while their item loaded carry the item's own numbers (the run's
                // numbering is known once the items are idle), so they are reported changed now.
                if (PagesChanged != null && _pageCount > 0)
                    PagesChanged(this, new PagesEventArgs(0, _pageCount));
                foreach (C1MultiDocumentItem item in _items)
                    item.ClearLayout();
                _laidOut = true;
                Layout = null;
            }
            finally
            {
                SetBusyState(BusyStateEnum.None);
            }
            if (DocumentEnded != null)
                DocumentEnded(this, EventArgs.Empty);
        }

        /// <summary>The item whose pages include <paramref name="pageIndex"/>, and the page's index in it.</summary>
        C1MultiDocumentItem FindItem(int pageIndex, out int localIndex)
        {
            foreach (C1MultiDocumentItem item in _items)
                if (item.PageCount > 0 && pageIndex >= item.FirstPageIndex && pageIndex <= item.LastPageIndex)
                {
                    localIndex = pageIndex - item.FirstPageIndex;
                    return item;
                }
            throw new ArgumentOutOfRangeException("pageIndex");
        }

        /// <summary>The number shown on a page and its geometry.</summary>
        public void GetPageInfo(int pageIndex, out int pageNumber, out ResolvedPage resolvedPage)
        {
            int local;
            C1MultiDocumentItem item = FindItem(pageIndex, out local);
            item.Lock();
            try
            {
                pageNumber = item.GetPageNumber(local);
                resolvedPage = item.GetResolvedPage(local);
            }
            finally
            {
                item.Unlock();
            }
        }

        /// <summary>A page drawn into a metafile.</summary>
        public Metafile GetPageMetafile(int pageIndex, PageDrawParams drawParams)
        {
            int local;
            C1MultiDocumentItem item = FindItem(pageIndex, out local);
            item.Lock();
            try
            {
                return item.GetPageMetafile(local, drawParams);
            }
            finally
            {
                item.Unlock();
            }
        }

        /// <summary>A page drawn into a bitmap at <paramref name="dpi"/>.</summary>
        public Bitmap GetPageImage(int pageIndex, float dpi)
        {
            int local;
            C1MultiDocumentItem item = FindItem(pageIndex, out local);
            item.Lock();
            try
            {
                ResolvedPage page = item.GetResolvedPage(local);
                return page == null ? null : page.Body.Page.AsImage(dpi);
            }
            finally
            {
                item.Unlock();
            }
        }

        /// <summary>The hyperlinks of a page, areas in pixels at the given resolution; null when there are none.</summary>
        public C1HyperlinkInfoCollection GetPageHyperlinks(int pageIndex, float dpiX, float dpiY)
        {
            int local;
            C1MultiDocumentItem item = FindItem(pageIndex, out local);
            item.Lock();
            try
            {
                return item.GetHyperlinks(local, dpiX, dpiY);
            }
            finally
            {
                item.Unlock();
            }
        }

        /// <summary>The anchor of that name in the first item that has one, located in this document's pages.</summary>
        public C1AnchorInfo FindAnchor(string name)
        {
            foreach (C1MultiDocumentItem item in _items)
            {
                C1AnchorInfo info = item.FindAnchor(name);
                if (info != null)
                    return info;
            }
            return null;
        }

        /// <summary>
        /// The outline of the whole document: each item's outline node, with the outline entries
        /// of its document under it (at the top level for an item without a node).
        /// </summary>
        public OutlineNodeCollection MakeOutlines()
        {
            OutlineNodeCollection outlines = new OutlineNodeCollection();
            foreach (C1MultiDocumentItem item in _items)
            {
                OutlineNodeCollection target = outlines;
                if (item.OutlineNode != null)
                {
                    outlines.Add(item.OutlineNode);
                    target = item.OutlineNode.Children;
                    target.Clear();
                }
                if (item.NestedOutlinesMode == NestedOutlinesMode.AddChildren && item.Outlines != null)
                    foreach (OutlineNode node in item.Outlines)
                        target.Add(node);
            }
            return outlines;
        }

        #endregion

        #region Files

        public void Save(string fileName)
        {
            new MultiDocumentSerializer().SaveToFile(fileName, this);
        }

        public void Save(Stream stream)
        {
            new MultiDocumentSerializer().SaveToStream(stream, this);
        }

        public void Load(string fileName)
        {
            _items.Clear();
            new MultiDocumentSerializer().LoadFromFile(fileName, this);
            _laidOut = _pageCount > 0;
        }

        public void Load(Stream stream)
        {
            _items.Clear();
            new MultiDocumentSerializer().LoadFromStream(stream, this);
            _laidOut = _pageCount > 0;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _items.Clear();
            base.Dispose(disposing);
        }

        #region ICollectionOwner (items)

        void ICollectionOwner.OnClear(object collection) { IsDirty = true; }
        void ICollectionOwner.OnClearComplete(object collection) { _pageCount = 0; }
        void ICollectionOwner.OnInsert(object collection, int index, object value) { IsDirty = true; }
        void ICollectionOwner.OnInsertComplete(object collection, int index, object value)
        {
            if (Added != null)
                Added(this, new MultiDocumentItemEventArgs((C1MultiDocumentItem)value));
        }
        void ICollectionOwner.OnRemove(object collection, int index, object value)
        {
            IsDirty = true;
            if (Removing != null)
                Removing(this, new MultiDocumentItemEventArgs((C1MultiDocumentItem)value));
        }
        void ICollectionOwner.OnRemoveComplete(object collection, int index, object value) { }
        void ICollectionOwner.OnSet(object collection, int index, object oldValue, object newValue) { IsDirty = true; }
        void ICollectionOwner.OnSetComplete(object collection, int index, object oldValue, object newValue) { }

        #endregion
    }
}
