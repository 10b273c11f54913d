using System;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using C1.FenleVel;
using C1.FenleVel.Serialization;
using C1.Win;

/// <summary>
/// Class implementing the <see cref="C1MultiDocument"/> serialization format.
/// </summary>
internal class MultiDocumentSerializer : Serializer
{
    /// <summary>
    /// Deserializes the <paramref name="doc"/> <see cref="C1MultiDocument"/> 
    /// from the specified <paramref name="stream"/> stream.
    /// </summary>
    /// <param name="stream">The stream with serialized <see cref="C1MultiDocument"/>.</param>
    /// <param name="doc">The multi document object to deserialize.</param>
    public void LoadFromStream(Stream stream, C1MultiDocument doc)
    {
        // The multi-document container is always read and written in the C1dx format, whatever the
        // format of the documents it holds.
        Deserialize(stream, doc, C1DocumentFormatEnum.C1dx);
    }

    /// <summary>
    /// Deserializes the <paramref name="doc"/> <see cref="C1MultiDocument"/>
    /// from the specified <paramref name="fileName"/> file.
    /// </summary>
    /// <param name="fileName">The file name to deserialize from.</param>
    /// <param name="doc">The multi document object to deserialize.</param>
    public void LoadFromFile(string fileName, C1MultiDocument doc)
    {
        Deserialize(fileName, doc, C1DocumentFormatEnum.C1dx);
    }

    /// <summary>
    /// Serializes the specified <see cref="C1MultiDocument"/> to the specified <paramref name="stream"/> stream.
    /// </summary>
    /// <param name="stream">The stream with serialized object.</param>
    /// <param name="doc">The multi document object for serialization.</param>
    public void SaveToStream(Stream stream, C1MultiDocument doc)
    {
        Serialize(stream, doc, C1DocumentFormatEnum.C1dx);
    }

    /// <summary>
    /// Serializes the specified <see cref="C1MultiDocument"/> to the specified <paramref name="fileName"/> file.
    /// </summary>
    /// <param name="fileName">The file name to serialize to.</param>
    /// <param name="doc">The multi document object for serialization.</param>
    public void SaveToFile(string fileName, C1MultiDocument doc)
    {
        Serialize(fileName, doc, C1DocumentFormatEnum.C1dx);
    }
}

namespace C1.FenleVel
{
    #region C1MultiDocumentItem

    /// <summary>
    /// Represents the item of the <see cref="C1MultiDocument"/> class.
    /// </summary>
    [C1ClassSerialization(true)]
    public class C1MultiDocumentItem : IOwnedCollectionItem, IDisposable
    {
        /// <summary>
        /// This matches the DefaultValue attribute on _nestedOutlinesMode, so the default is left
        /// out of the serialized output.
        /// </summary>
        private const NestedOutlinesMode nestedOutlinesModeDefault = NestedOutlinesMode.AddChildren;

        #region Member variables
        [C1ParentReference]
        private C1MultiDocumentItemCollection _owner;
        [XmlElement("DocHandler")]
        private DocumentHandler _docHandler;
        [XmlAttribute("FirstPageIndex")]
        [DefaultValue(-1)]
        private int _firstPageIndex;
        [XmlAttribute("PageCount")]
        [DefaultValue(-1)]
        private int _pageCount;
        [XmlAttribute("OutlineNode")]
        [C1Reference]
        private OutlineNode _outlineNode;
        [XmlAttribute("NestedOutlinesMode")]
        [DefaultValue(NestedOutlinesMode.AddChildren)]
        private NestedOutlinesMode _nestedOutlinesMode;
        [XmlAttribute("PageNumberingChange")]
        private PageNumberingChange _pageNumberingChange;

        #endregion

        #region Construction / Finalization

        /// <summary>
        /// Initializes a new instance of the <see cref="C1MultiDocumentItem"/> class.
        /// </summary>
        public C1MultiDocumentItem()
        {

            // A value of -1 means the page range has not been computed yet. It matches
            // DefaultValue(-1), so an item whose range is unset writes no FirstPageIndex or
            // PageCount attribute.
            _firstPageIndex = -1;
            _pageCount = -1;
        }

        /// <summary>
        /// Removes all resources associated with the specified <see cref="C1MultiDocumentItem"/>.
        /// </summary>
        ~C1MultiDocumentItem()
        {
            // The finalizer closes the handler, which disposes its storage and deletes any
            // temporary file on disk.
            Dispose();
        }

        /// <summary>
        /// Releases all resources used by the <see cref="C1MultiDocumentItem"/>.
        /// </summary>
        public void Dispose()
        {
            FreeDocHandler();
        }

        private void FreeDocHandler()
        {
            if (_docHandler != null)
            {
                _docHandler.Close();
                _docHandler = null;
            }

        }
        #endregion

        #region Implementation
        /// <summary>
        /// Walks the items in collection order up to this one. Each item's PageNumberingChange is
        /// applied before the equality check, so a restart on this item counts too. Example: the
        /// first item has 3 pages and no change, and this is the second item with no change. Then
        /// pageIdx 2 gives 1 + 3 + 2 = 6.
        /// </summary>
        internal int GetPageNumberOffset(int pageIdx)
        {
            int firstPageNumber = 1;
            foreach (C1MultiDocumentItem item in Owner)
            {
                if (item.PageNumberingChange != null)
                    firstPageNumber = item.PageNumberingChange.GetPageNo(firstPageNumber);

                if (item == this)
                    break;

                firstPageNumber += item.PageCount;
            }

            return firstPageNumber + pageIdx;
        }

        /// <summary>
        /// Returns the last page number of the numbering run that contains this item. After this
        /// item is found, counting goes on through the following items until one restarts
        /// numbering. Example: two items of 3 and 4 pages with no changes, asked for the first
        /// item: 1 + 3 + 4 = 8, then 8 - 1 = 7.
        /// </summary>
        internal int GetLastPageNumber()
        {
            int lastPageNumber = 1;
            bool isThisDocFound = false;
            for (int i = 0; i < Owner.Count; i++)
            {
                C1MultiDocumentItem item = Owner[i];
                if (item.PageNumberingChange != null)
                {
                    // A later item restarts its own numbering, so the current run
                    // ends here.
                    if (isThisDocFound)
                        break;

                    lastPageNumber = item.PageNumberingChange.GetPageNo(lastPageNumber);
                }

                lastPageNumber += item.PageCount;

                isThisDocFound = isThisDocFound || item == this;
            }

            // The counter holds the next free number, so subtracting one gives the last number
            // used.
            return lastPageNumber - 1;
        }

        /// <summary>
        /// Clears the cached range and tells the handler through OnReset. ResetPages does the same
        /// but calls OnReload instead.
        /// </summary>
        internal void ResetPageRange()
        {
            _firstPageIndex = -1;
            _pageCount = -1;
            if (_docHandler != null)
            {
                _docHandler.OnReset();
            }
        }

        internal void SwitchStorage()
        {
            // The caller must make sure a handler exists; this method does not check for null.
            _docHandler.OnStorageSwitch();
        }

        internal bool IsValid()
        {
            // An item without a document counts as valid.
            return _docHandler == null || _docHandler.Validate();
        }

        internal void Load()
        {
            if (_docHandler != null)
            {
                _docHandler.Load();
            }
        }

        internal void Unload()
        {
            if (_docHandler != null)
            {
                _docHandler.Unload();
            }
        }

        internal void Refresh()
        {
            if (_docHandler != null) _docHandler.Refresh();
        }

        internal void Lock()
        {
            if (_docHandler != null) _docHandler.Lock();
        }

        internal void Unlock()
        {
            if (_docHandler != null) _docHandler.Unlock();
        }

        internal void ResetPages()
        {
            _firstPageIndex = -1;
            _pageCount = -1;
            if (_docHandler != null)
            {
                _docHandler.OnReload();
            }
        }

        internal Metafile GetPageMetafile(int pageIndex, PageDrawParams param)
        {
            if (_docHandler == null) return null;
            return _docHandler.PageAsMetafile(pageIndex, param);
        }

        internal int GetPageNumber(int pageIndex)
        {
            // Without a handler, the number comes from the item's position in the combined
            // document and is 1-based. Example: FirstPageIndex 10 and pageIndex 0 give 11.
            if (_docHandler == null) return FirstPageIndex + pageIndex + 1;
            return _docHandler.GetPageNo(pageIndex);
        }

        internal ResolvedPage GetResolvedPage(int pageIndex)
        {
            if (_docHandler == null)
                return null;
            return _docHandler.GetResolvedPage(pageIndex);
        }

        internal PageSettings GetPageSettings(int pageIndex, PrinterSettings printerSettings)
        {
            if (_docHandler == null)
                return null;
            return _docHandler.GetPageSettings(pageIndex, printerSettings);
        }

        internal C1HyperlinkInfoCollection GetHyperlinks(int pageIndex, float dpiX, float dpiY)
        {
            if (_docHandler == null)
            {
                return null;
            }
            return _docHandler.GetHyperlinks(pageIndex, dpiX, dpiY);
        }

        internal C1AnchorInfo FindAnchor(string name)
        {
            if (_docHandler == null)
            {
                return null;
            }
            return _docHandler.FindAnchor(name);
        }

        internal void ClearLayout()
        {
            if (_docHandler != null)
            {
                _docHandler.ClearLayout();
            }
        }

        /// <summary>
        /// This only drops the reference. The handler is not closed here, so its storage is not
        /// disposed by this call.
        /// </summary>
        internal void ClearDocumentHandler()
        {
            _docHandler = null;
        }

        #endregion

        #region Public
        /// <summary>
        /// Gets the internal storage of the <see cref="C1MultiDocumentItem"/>.
        /// </summary>
        /// <remarks>For internal use only.</remarks>
        internal DocumentHandler Handler
        {
            get { return _docHandler; }
        }

        /// <summary>
        /// Gets a value indicating whether the document of the <see cref="C1MultiDocumentItem"/> is locked.
        /// </summary>
        /// <remarks>For internal use only.</remarks>
        internal bool IsLocked
        {
            get { return _docHandler != null && _docHandler.IsLocked; }
        }

        #region Property Outlines

        /// <summary>
        /// Gets the collection of outlines for the associated document.
        /// </summary>
        public OutlineNodeCollection Outlines
        {
            get
            {
                if (_docHandler != null)
                    return _docHandler.Outlines;

                return null;
            }
        }
        #endregion
        #endregion
        #region IDisposable Members

        /// <summary>
        /// Does the same work as Dispose.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (_docHandler != null)
            {
                _docHandler.Close();
                _docHandler = null;
            }
        }

        #endregion

        /// <summary>
        /// Associates a document with the <see cref="C1MultiDocumentItem"/>.
        /// </summary>
        /// <param name="document">The document to associate.</param>
        public void SetDocument(object document)
        {
            // The container is marked dirty before any change, and that includes clearing the
            // document.
            if (MultiDocument != null) MultiDocument.IsDirty = true;

            if (document == null)
            {
                // Passing null frees the handler, so the item becomes empty and GetDocument
                // returns null.
                FreeDocHandler();

            }
            else if (document is C1PrintDocument)
            {
                // The old handler is freed first, so its storage and temporary file are released
                // before the replacement is opened.
                FreeDocHandler();

                // The handler reads the owner's MultiDocument for its storage settings, so the
                // item should already be in a collection.
                _docHandler = new ReflowableDocumentItem(this);
                _docHandler.Open((C1PrintDocument)document, DoubleRange.UnitRange);
            }
            else
            {
                // Only C1PrintDocument is accepted; any other type throws.
                throw new Exception(string.Format(Localization.Strings.C1MultiDocument.UnknownDocument, document.GetType().Name));
            }
        }

        /// <summary>
        /// Gets an associated document.
        /// </summary>
        /// <returns>The associated document, or null if no document is associated.</returns>
        public object GetDocument()
        {
            if (_docHandler == null) return null;
            return _docHandler.GetDocument(DoubleRange.UnitRange);
        }

        #region Extended properties

        /// <summary>
        /// Gets emf type for associated C1PrintDocument.
        /// </summary>
        public EmfType? EmfType
        {
            get
            {
                if (_docHandler != null) return _docHandler.EmfType;
                return null;
            }
        }

        /// <summary>
        /// Gets what rendering engine to use when drawing the C1PrintDocument's text.
        /// </summary>
        public bool? UseGdiPlusTextRendering
        {
            get
            {
                if (_docHandler != null) return _docHandler.UseGdiPlusTextRendering;
                return null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether hyperlinks should be outputted in blue and underlined.
        /// </summary>
        public bool? ColorizeHyperlinks
        {
            get
            {
                if (_docHandler != null) return _docHandler.ColorizeHyperlinks;
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets the <see cref="C1PrintDocument"/> outline node this item associated with.
        /// </summary>
        /// <remarks>
        /// Contains the outline node the associated <see cref="C1PrintDocument"/> will be added to.
        /// </remarks>
        public OutlineNode OutlineNode
        {
            get { return _outlineNode; }
            set { _outlineNode = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to add children of the document's root outline node to parent outline node or not.
        /// </summary>
        public NestedOutlinesMode NestedOutlinesMode
        {
            get { return _nestedOutlinesMode; }
            set { _nestedOutlinesMode = value; }
        }

        /// <summary>
        /// Gets the owner of this item.
        /// </summary>
        public C1MultiDocument MultiDocument
        {
            get { return _owner == null ? null : _owner.MultiDocument; }
        }

        /// <summary>
        /// Gets the owner collection for this item.
        /// </summary>
        public C1MultiDocumentItemCollection Owner
        {
            get { return _owner; }
        }

        /// <summary>
        /// Gets the index of the item in the collection.
        /// </summary>
        public int Index
        {
            get { return _owner == null ? -1 : _owner.IndexOf(this); }
        }

        /// <summary>
        /// Gets the start page index of document in the C1MultiDocument.
        /// </summary>
        public int FirstPageIndex
        {
            get { return _firstPageIndex; }
            internal set { _firstPageIndex = value; }
        }

        /// <summary>
        /// Gets last page index of document in the C1MultiDocument.
        /// </summary>
        public int LastPageIndex
        {
            // Example: FirstPageIndex 5 and PageCount 3 give 7. While both fields are still -1,
            // the result is -3.
            get { return _firstPageIndex + PageCount - 1; }
        }

        /// <summary>
        /// Gets the total number of pages in the item.
        /// </summary>
        public int PageCount
        {
            get { return _pageCount; }
            internal set
            {
                // The container's total is adjusted by the difference. The first assignment after
                // a reset (-1) adds the whole value. Example: going from 10 to 12 adds 2. The item
                // must have a MultiDocument here.
                int offset = _pageCount < 0 ? value : value - _pageCount;
                _pageCount = value;
                MultiDocument.PageCount += offset;
            }
        }
        /// <summary>
        /// Gets the first file name used for disk storage.
        /// </summary>
        [Obsolete("Use FileNames instead.")]
        public string StorageFileName
        {
            get
            {
                if (_docHandler == null)
                    return null;
                // Returns null when the handler reports no file names.
                if (FileNames != null && FileNames.Length > 0)
                    return FileNames[0];
                return null;
            }
        }

        /// <summary>
        /// Gets the file names used for disk storage.
        /// </summary>
        public string[] FileNames
        {
            get
            {
                if (_docHandler != null)
                    return _docHandler.FileNames;
                return null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="C1MultiDocumentItem"/> is empty.
        /// </summary>
        public bool IsEmpty
        {
            get { return _docHandler == null || _docHandler.IsEmpty; }
        }

        /// <summary>
        /// Gets or sets page numbering change.
        /// </summary>
        /// <remarks>
        /// The PageNumberingChange property instructs <see cref="C1MultiDocument"/> to reset document's page numbering
        /// to the specified value.
        /// </remarks>
        public PageNumberingChange PageNumberingChange
        {
            get { return _pageNumberingChange; }
            set { _pageNumberingChange = value; }
        }

        #region Explicit interface implementation
        object IOwnedCollectionItem.Owner
        {
            get { return _owner; }
            // Any owner that is not a C1MultiDocumentItemCollection throws InvalidCastException.
            set { _owner = (C1MultiDocumentItemCollection)value; }
        }
        #endregion //Explicit interface implementation
    }

    #endregion

    #region C1MultiDocumentItemCollection

    /// <summary>
    /// Collection of the <see cref="C1MultiDocumentItem"/> items.
    /// </summary>
    [C1ClassSerialization(true)]
    public class C1MultiDocumentItemCollection : OwnedCollection
    {
        #region Construction
        internal C1MultiDocumentItemCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the collection with the specified owner.
        /// </summary>
        /// <param name="owner">The owner for specified collection.</param>
        internal C1MultiDocumentItemCollection(ICollectionOwner owner)
            : base(owner)
        {
        }
        #endregion

        #region Overrides
        protected internal override Type GetItemType()
        {
            return typeof(C1MultiDocumentItem);
        }

        /// <summary>
        /// Gets the owner of the collection.
        /// </summary>
        public C1MultiDocument MultiDocument
        {
            get { return Owner as C1MultiDocument; }
        }
        #endregion

        #region Public members
        /// <summary>
        /// Gets an item at a specified index.
        /// </summary>
        /// <param name="index">The item index.</param>
        public new C1MultiDocumentItem this[int index]
        {
            get { return (C1MultiDocumentItem)base.GetByIndex(index); }
            set { base.SetByIndex(index, value); }
        }

        /// <summary>
        /// Removes all items from the collection.
        /// </summary>
        public new void Clear()
        {
            // Each item is disposed before the list is cleared, so its storage and temporary files
            // are released.
            foreach (C1MultiDocumentItem item in this)
                item.Dispose();
            base.Clear();
        }

        /// <summary>
        /// Retrieves a <see cref="C1MultiDocumentItem"/> with associated <see cref="OutlineNode"/>.
        /// </summary>
        /// <param name="outlineNode">An <see cref="OutlineNode"/> to look for.</param>
        /// <returns>The item found, or <c>null</c> if nothing found.</returns>
        public C1MultiDocumentItem FindByOutlineNode(OutlineNode outlineNode)
        {
            foreach (C1MultiDocumentItem item in this)
                if (item.OutlineNode == outlineNode)
                    return item;
            return null;
        }

        /// <summary>
        /// Creates a <see cref="C1MultiDocumentItem"/> and adds it to the end of the collection.
        /// </summary>
        /// <param name="document">The <see cref="C1PrintDocument"/> to associate with this item.</param>
        /// <returns>The <see cref="C1MultiDocumentItem"/> added to the collection.</returns>
        public C1MultiDocumentItem Add(C1PrintDocument document)
        {
            C1MultiDocumentItem item = new C1MultiDocumentItem();
            // The item is added before SetDocument so that its owner chain is in place.
            // SetDocument then marks the container dirty and the handler can read the storage
            // settings.
            Add(item);
            item.SetDocument(document);
            return item;
        }

        /// <summary>
        /// Adds the specified item to the end of the collection.
        /// </summary>
        /// <param name="item">The item to be added to the end of the collection.</param>
        /// <returns>The zero-based index of the added object.</returns>
        public int Add(C1MultiDocumentItem item)
        {
            return base.AddInt(item);
        }

        /// <summary>
        /// Creates a <see cref="C1MultiDocumentItem"/> and inserts it into the collection at the specified index.
        /// </summary>
        /// <param name="index">The location in the collection where you want to add the item.</param>
        /// <param name="document">The <see cref="C1PrintDocument"/> to associate with this item.</param>
        /// <returns>The <see cref="C1MultiDocumentItem"/> added to the collection.</returns>
        public C1MultiDocumentItem Insert(int index, C1PrintDocument document)
        {
            C1MultiDocumentItem item = new C1MultiDocumentItem();
            // The item is inserted before SetDocument for the same reason as in Add.
            Insert(index, item);
            item.SetDocument(document);
            return item;
        }

        /// <summary>
        /// Inserts into the collection the specified <see cref="C1MultiDocumentItem"/> at the specified index.
        /// </summary>
        /// <param name="index">The location in the collection where you want to add the item.</param>
        /// <param name="item">The item to add to the collection.</param>
        public void Insert(int index, C1MultiDocumentItem item)
        {
            base.InsertInt(index, item);
        }

        /// <summary>
        /// Removes the specified item from the collection.
        /// </summary>
        /// <param name="item">The item to remove from the collection.</param>
        public void Remove(C1MultiDocumentItem item)
        {
            base.RemoveInt(item);
        }

        #endregion
    }
    #endregion
}
