/*
 * An abstract base that ties a C1MultiDocumentItem to the serialized bytes of its document and to
 * the owning C1MultiDocument. The nested DocumentStorage class keeps those bytes either in memory
 * or in a temporary file. Subclasses supply page, outline, anchor and hyperlink access through the
 * abstract members. The base class runs Validate, Load and Unload around the subclass hooks,
 * setting HandlerState as it goes, and counts nested Lock calls so the first and last ones reach
 * the subclass. DeserializeDocument and SerializeDocument always use the C1db format and pass
 * progress to the multi document, scaled into a given range.
 */
using System;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Xml.Serialization;
using C1.FenleVel;
using C1.FenleVel.Serialization;
using C1.Win;

[C1ClassSerialization(true)]
internal abstract class DocumentHandler : IDisposable
{
    #region Member variables
    /// <summary>
    /// Filled in with the static _id counter in GetFile, so counter value 1 gives "doc1.tmp".
    /// </summary>
    private const string tmpFileNameFormat = "doc{0}.tmp";
    internal const C1DocumentFormatEnum DefaultFormat = C1DocumentFormatEnum.C1db;

    [C1ParentReference]
    private C1MultiDocumentItem _owner;

    /// <summary>
    /// Created in the constructor and set to null by Close, so the members that use storage depend
    /// on Close not having been called yet.
    /// </summary>
    private DocumentStorage _strm;
    /// <summary>
    /// Written only by Validate, Load and Unload; subclasses read it through State.
    /// </summary>
    private HandlerState _mode;
    /// <summary>
    /// Depth of nested Lock calls; IsLocked is true while it is above zero.
    /// </summary>
    private int _longOper;
    #endregion

    #region Construction / Finalization / Free
    internal DocumentHandler()
    {
        _strm = new DocumentStorage(this);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DocumentHandler"/> class.
    /// </summary>
    /// <param name="owner">The owner for specified <see cref="DocumentHandler"/>.</param>
    public DocumentHandler(C1MultiDocumentItem owner)
        : this()
    {
        _owner = owner;
    }

    #endregion

    #region Serialization properties/methods
    /// <summary>
    /// Used only by the serializer. The getter wraps the current bytes and file path, and the
    /// setter writes an incoming blob into storage.
    /// </summary>
    [XmlElement("DocumentData")]
    [C1OpenXmlSerialization(true, "documents")]
    [C1OpenXmlOnlySerializable]
    [C1TypeSerialization(C1TypeSerializationEnum.None)]
    private ReportDataBlob SerializeDocumentData
    {
        get { return new ReportDataBlob(_strm.Contents, _strm.FilePath); }
        set { _strm.WriteData(value); }
    }
    /// <summary>
    /// The data element is written only when storage holds bytes or an existing file.
    /// </summary>
    private bool ShouldSerializeDocumentData()
    {
        return !_strm.IsEmpty;
    }
    #endregion

    #region Abstract
    protected abstract int DocumentPageCount { get; }
    protected abstract bool PagesLoaded { get; }

    protected abstract void OnFirstLock();
    protected abstract void OnLastUnlock();
    protected abstract bool ValidateDocument();
    protected abstract void LoadPages();
    protected abstract void UnloadPages();

    public abstract void Open(object doc, DoubleRange range);
    public abstract object GetDocument(DoubleRange range);
    public abstract Metafile PageAsMetafile(int pageIndex, PageDrawParams param);
    public abstract int GetPageNo(int pageIndex);
    public abstract int GetPageNo(C1Page page);
    public abstract int GetPageIndex(C1Page page);
    public abstract ResolvedPage GetResolvedPage(int pageIndex);
    public abstract PageSettings GetPageSettings(int pageIndex, PrinterSettings printerSettings);
    public abstract C1HyperlinkInfoCollection GetHyperlinks(int pageIndex, float dpiX, float dpiY);
    public abstract C1AnchorInfo FindAnchor(string name);
    public abstract void ClearLayout();
    public abstract OutlineNodeCollection Outlines { get; }
    #endregion

    /// <summary>
    /// Read from the multi document on every call, so a change to its StorageType takes effect at
    /// the next OpenWrite or SwitchStorage.
    /// </summary>
    private StorageLocation GetStorageLocation()
    {
        return new StorageLocation(Document.StorageType, Document.StoragePath);
    }

    /// <summary>
    /// The sender is taken to be the serializer, and its ProgressRange maps the step's completion
    /// onto the overall progress of the multi document.
    /// </summary>
    private void OnLongOperation(object sender, LongOperationEventArgs e)
    {
        SerializerBase s = sender as SerializerBase;
        Document.OnLongOperation(s.ProgressRange.Interpolate(e.Complete), false);
    }

    protected C1PrintDocument DeserializeDocument(System.IO.Stream stream, DoubleRange range)
    {
        SerializerBase s = C1PrintDocument.CreateSerializer(C1DocumentFormatEnum.C1db, new object[] { typeof(C1PrintDocument), "c1v01xKnEi8asw4ZZxo/Ei8Sbw540wovDtMKYxJ0=" });
        // With a NaN range, no progress handler is attached and deserialization reports nothing.
        if (!range.HasNaN)
        {
            s.ProgressRange = range;
            s.LongOperation += new LongOperationEventHandler(OnLongOperation);
        }

        C1PrintDocument doc = (C1PrintDocument)s.Deserialize(stream, null, C1DocumentFormatEnum.C1db);
        // The restored document shares the multi document's config cache, has events turned off,
        // and records this handler as its owner.
        doc.m_configCache = Document.ConfigCache;
        doc.DoEvents = false;
        doc.OwnerHandler = this;

        return doc;
    }

    protected void SerializeDocument(C1PrintDocument doc, Stream stream, DoubleRange range)
    {
        // As in DeserializeDocument, a NaN range means no progress handler is passed.
        SerializerBase s = doc.CreateSerializer(C1DocumentFormatEnum.C1db, range.HasNaN ? null : new LongOperationEventHandler(OnLongOperation));
        s.ProgressRange = range;
        s.Serialize(stream, doc, C1DocumentFormatEnum.C1db);
    }

    /// <summary>
    /// For each anchor, the fragments that carry a bookmark name and a valid anchor rectangle are
    /// used. The rectangle is offset by the bounds and document offset of the fragment and of every
    /// parent fragment, which moves it from fragment-local coordinates to page coordinates.
    /// </summary>
    private void ParseRenderObjects(RenderObject renderObj, C1AnchorInfoCollection anchorInfos)
    {
        C1AnchorCollection anchors = renderObj.GetAnchors();
        if (anchors == null) return;

        foreach (C1Anchor anchor in anchors)
        {
            // A render object without fragments ends the whole method, so none of its remaining
            // anchors are recorded.
            if (!renderObj.HasFragments)
            {
                return;
            }

            foreach (RenderFragment f in renderObj.Fragments)
            {
                if (string.IsNullOrEmpty(f.GetBookmarkName(anchor))) continue;

                RectangleD rcAnchor = RectangleD.Empty;
                bool valid = false;
                f.GetAnchorRect(anchor, ref rcAnchor, ref valid);

                if (!valid) continue;

                RenderFragment currFrag = f;
                do
                {
                    rcAnchor.Offset(currFrag.Bounds.Left + currFrag.m_documentOffsetX, currFrag.Bounds.Top + currFrag.m_documentOffsetY);
                    currFrag = currFrag.Parent;
                } while (currFrag != null);

                anchorInfos.Add(new C1AnchorInfo(anchor, f.PageArea.Page, rcAnchor));
            }
        }
    }

    private void ParseRORecursive(RenderObjectCollection roCollection, C1AnchorInfoCollection anchorInfos)
    {
        foreach (RenderObject child in roCollection)
        {
            if (child.HasAnchors)
            {
                // An object that has Copies is searched through each copy instead of through
                // itself.
                if (child.Copies == null)
                {
                    ParseRenderObjects(child, anchorInfos);
                }
                else
                {
                    foreach (RenderObject obj in child.Copies)
                    {
                        ParseRenderObjects(obj, anchorInfos);
                    }
                }
            }
            // Children are visited whether or not their parent has anchors.
            if (child.HasChildren) ParseRORecursive(child.Children, anchorInfos);
        }
    }

    protected void CollectDocumentAnchors(C1PrintDocument doc, C1AnchorInfoCollection anchorInfos)
    {
        // When the body has no children, this returns before Clear, so anchorInfos keeps whatever
        // it held before.
        if (!doc.Body.HasChildren) return;

        anchorInfos.Clear();
        ParseRORecursive(doc.Body.Children, anchorInfos);
    }

    protected virtual void OnRefresh()
    {
    }

    protected DocumentStorage Storage
    {
        get { return _strm; }
    }

    protected HandlerState State
    {
        get { return _mode; }
    }

    /// <summary>
    /// Disposing storage deletes its temporary file. Because of the null check, a second call does
    /// nothing.
    /// </summary>
    public void Close()
    {
        if (_strm != null)
        {
            _strm.Dispose();

            _strm = null;
        }
    }

    public virtual void OnReset()
    {
    }

    public virtual void OnReload()
    {
    }

    public virtual void OnStorageSwitch()
    {
        _strm.SwitchStorage();
    }

    /// <summary>
    /// The state becomes Validated even when ValidateDocument throws.
    /// </summary>
    public bool Validate()
    {
        _mode = HandlerState.Validating;
        try
        {
            return ValidateDocument();
        }
        finally
        {
            _mode = HandlerState.Validated;
        }
    }

    public void Load()
    {
        _mode = HandlerState.Loading;
        try
        {
            // When the subclass reports that its pages are not loaded, only the page count is
            // published, progress is set to the end of the layout's page range, and a change event
            // is fired for the item's pages. LoadPages runs only in the other case.
            if (!PagesLoaded)
            {
                // The item's PageCount setter adds the difference to the multi document's total.
                // Going from the unset -1 to 5 adds 5; going from 5 to 7 adds 2.
                Item.PageCount = DocumentPageCount;

                Document.OnLongOperation(Settings.PageRange.Max, true);
                Document.FireDocumentChanged(Item.FirstPageIndex, DocumentPageCount);
                return;
            }

            LoadPages();
        }
        finally
        {
            _mode = HandlerState.Loaded;
        }
    }

    public void Unload()
    {
        // Mirrors Load: UnloadPages runs only when pages are loaded, and the state returns to Idle
        // even on failure.
        _mode = HandlerState.Unloading;
        try
        {
            if (!PagesLoaded)
            {
                Document.OnLongOperation(Settings.PageRange.Max, true);
                return;
            }

            UnloadPages();
        }
        finally
        {
            _mode = HandlerState.Idle;
        }
    }

    public void Refresh()
    {
        OnRefresh();
    }

    /// <summary>
    /// OnFirstLock runs only when the count goes from 0 to 1, and OnLastUnlock only when Unlock
    /// brings it from 1 to 0. Nested Lock and Unlock pairs between those points only change the
    /// count.
    /// </summary>
    public void Lock()
    {
        if (_longOper == 0)
        {
            OnFirstLock();
        }
        ++_longOper;
    }

    public void Unlock()
    {
        if (_longOper == 1)
        {
            OnLastUnlock();
        }
        --_longOper;
    }

    /// <summary>
    /// Turns an item-relative page into a whole-document page. With FirstPageIndex 10 and relative
    /// index 2, the result has page index 12 and page number 13.
    /// </summary>
    public virtual DocumentLocation TranslateLocation(DocumentLocation relativeLocation)
    {
        return new DocumentLocation(relativeLocation.PageIndex + Item.FirstPageIndex + 1, relativeLocation.PageIndex + Item.FirstPageIndex,
                                    relativeLocation.Bounds,
                                    relativeLocation.Units,
                                    relativeLocation.Dpi);
    }

    /// <summary>
    /// The base returns null for this and the next two properties, which the item passes on as "not
    /// known" unless a subclass overrides them.
    /// </summary>
    public virtual EmfType? EmfType
    {
        get { return null; }
    }

    public virtual bool? UseGdiPlusTextRendering
    {
        get { return null; }
    }

    public virtual bool? ColorizeHyperlinks
    {
        get { return null; }
    }

    public bool IsLocked
    {
        get { return _longOper > 0; }
    }

    public ItemLayout Settings
    {
        get { return Document.Layout; }
    }

    public C1MultiDocument Document
    {
        get { return _owner.MultiDocument; }
    }

    public C1MultiDocumentItem Item
    {
        get { return _owner; }
    }

    /// <summary>
    /// Always returns a one-element array, even when no file has been assigned and the element is
    /// null.
    /// </summary>
    public virtual string[] FileNames
    {
        get { return new string[] { _strm.FilePath }; }
    }

    public virtual bool IsEmpty
    {
        get { return _strm.IsEmpty; }
    }

    /// <summary>
    /// Stored on the item, so setting it also updates the multi document's total as described in
    /// Load.
    /// </summary>
    public int PageCount
    {
        get { return _owner.PageCount; }
        set { _owner.PageCount = value; }
    }

    #region Explicit implementation of IDisposable interface
    void IDisposable.Dispose()
    {
        Close();
    }
    #endregion

    #region Protected classes/structures
    /// <summary>
    /// Only Type is read by the shown storage code.
    /// </summary>
    protected struct StorageLocation
    {
        public StorageType Type;
        public string Path;

        public StorageLocation(StorageType storageType, string storagePath)
        {
            Type = storageType;
            Path = storagePath;
        }
    }

    /// <summary>
    /// Keeps the document bytes in _data when storage is in memory, or in the file named by _fName
    /// when it is on disk. SwitchStorage moves them from one to the other.
    /// </summary>
    protected class DocumentStorage : IDisposable
    {
        private DocumentHandler _owner;
        private byte[] _data;
        private string _fName;

        public DocumentStorage(DocumentHandler owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Makes sure the temporary file is deleted even when Dispose is never called.
        /// </summary>
        ~DocumentStorage()
        {
            Dispose();
        }

        string GetFile()
        {
            // The base folder is the system temp folder. A rooted StoragePath replaces it, and a
            // relative one is placed under it.
            string path = System.IO.Path.GetTempPath();
            string d = MultiDocument.StoragePath;
            if (d != null)
            {
                if (System.IO.Path.IsPathRooted(d))
                    path = d;
                else
                    path = System.IO.Path.Combine(path, d);
            }

            string file;
            // The lock guards the static counter shared by every instance. Names that already
            // exist on disk are skipped.
            lock (typeof(DocumentStorage))
            {
                do
                {
                    file = System.IO.Path.Combine(path, string.Format(tmpFileNameFormat, _id++));
                } while (File.Exists(file));
            }
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            return file;
        }

        /// <summary>
        /// Drops the bytes and deletes the file, ignoring any delete error. _fName is left as it
        /// is, so HasFile becomes false once the file is gone.
        /// </summary>
        public void Dispose()
        {
            _data = null;
            if (!string.IsNullOrEmpty(_fName) && File.Exists(_fName))
            {
                try
                {
                    File.Delete(_fName);
                }
                catch
                {
                }
            }
        }

        public void SwitchStorage()
        {
            string fName;
            StorageType st = _owner.GetStorageLocation().Type;
            switch (st)
            {
                // Does nothing when the bytes are already in memory or there is no file; otherwise
                // it reads the file into memory and deletes it.
                case StorageType.Memory:
                    if (_data != null) return;
                    if (string.IsNullOrEmpty(_fName) || !File.Exists(_fName)) return;
                    using (FileStream fs = new FileStream(_fName, FileMode.Open))
                    {
                        _data = new byte[fs.Length];
                        fs.Read(_data, 0, _data.Length);
                    }
                    File.Delete(_fName);
                    _fName = null;
                    break;
                // Bytes in memory are written to a new temporary file. An existing file is moved
                // to a fresh name, which places it under the current StoragePath.
                case StorageType.Disk:
                    if (_data != null)
                    {
                        _fName = GetFile();
                        using (FileStream fs = new FileStream(_fName, FileMode.Create))
                        {
                            fs.Write(_data, 0, _data.Length);
                        }
                        _data = null;
                    }
                    else if (!string.IsNullOrEmpty(_fName) && File.Exists(_fName))
                    {
                        fName = GetFile();
                        File.Move(_fName, fName);
                        _fName = fName;
                    }
                    break;
            }
        }

        public void WriteData(ReportDataBlob value)
        {
            // A null or empty blob leaves the current contents unchanged.
            if (value == null) return;
            if (value.Data == null || value.Data.Length <= 0) return;

            Stream st = OpenWrite();
            try
            {
                Utils.CopyStream(value.Data, st);
            }
            finally
            {
                // Runs in finally so the stream is always closed, and a memory stream's bytes are
                // kept even if the copy fails partway.
                CaptureStream(st);
            }
        }

        public Stream OpenRead()
        {
            // Bytes in memory take precedence over the file; null is returned when storage is
            // empty.
            if (HasContents)
                return new MemoryStream(_data);
            if (HasFile)
                return new FileStream(_fName, FileMode.Open, FileAccess.Read, FileShare.Read);
            return null;
        }

        public void ReleaseStream(Stream stream)
        {
            if (stream == null) return;
            stream.Dispose();
        }

        public Stream OpenWrite()
        {
            StorageType st = _owner.GetStorageLocation().Type;
            switch (st)
            {
                case StorageType.Memory:
                    // Bytes written to this stream are kept only once it is passed to
                    // CaptureStream.
                    return new MemoryStream();
                case StorageType.Disk:
                    // An existing file name is reused, and FileMode.Create truncates the file.
                    if (string.IsNullOrEmpty(_fName))
                        _fName = GetFile();
                    return new FileStream(_fName, FileMode.Create);
            }
            return null;
        }

        public void CaptureStream(Stream stream)
        {
            if (stream == null) return;
            // Only a MemoryStream's bytes are copied into _data; a file stream already holds its
            // data in _fName and is just closed.
            MemoryStream s = stream as MemoryStream;
            if (s != null)
                _data = s.ToArray();
            stream.Dispose();
        }
        #region Properties
        public C1MultiDocument MultiDocument
        {
            get { return _owner.Document; }
        }

        public byte[] Contents
        {
            get { return _data; }
        }

        public string FilePath
        {
            get { return _fName; }
        }

        public bool HasContents
        {
            get { return (_data != null && _data.Length > 0); }
        }
        public bool HasFile
        {
            get { return !string.IsNullOrEmpty(_fName) && File.Exists(_fName); }
        }
        public bool IsEmpty
        {
            get { return !HasContents && !HasFile; }
        }
        #endregion
        #region Counter of temporary files
        /// <summary>
        /// Shared by all instances and advanced only inside the lock in GetFile.
        /// </summary>
        private static int _id = 1;
        #endregion
    }
    #endregion

    #region Protected enums
    /// <summary>
    /// Validating and Validated are set by Validate, Loading and Loaded by Load, and Unloading and
    /// Idle by Unload.
    /// </summary>
    protected enum HandlerState
    {
        Idle,
        Loading,
        Loaded,
        Unloading,
        Validating,
        Validated
    }
    #endregion
}
