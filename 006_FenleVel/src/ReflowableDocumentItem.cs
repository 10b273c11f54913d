/*
 * Handles one item of a multi-document whose content is a C1PrintDocument kept serialized in
 * Storage. Open writes the document to Storage and records its page count, numbering, rendering
 * options, anchors and outlines; for a document with no pages it records only whether tags must be
 * asked for. ValidateDocument reads those tags from a deserialized copy. LoadPages deserializes
 * again, applies the tags, regenerates the document and calls Open to store the result. While the
 * handler is locked, m_doc holds the copy that the page accessors read; otherwise each step
 * disposes its copy when done.
 */
#pragma warning disable 1591
using System;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using C1.Win;
using C1.FenleVel;
using C1.FenleVel.Serialization;

internal class ReflowableDocumentItem : PreviewDocumentBase
{
    internal ReflowableDocumentItem() { }

    public ReflowableDocumentItem(C1MultiDocumentItem item) : base(item) { }

    // true if document has non-default page numbering
    [XmlAttribute("DocPageNumberingChanged")]
    private bool _docPageNumberingChanged = false;
    /// <summary>
    /// The Reflowable flag of the last opened document. When it is false, PagesLoaded reports
    /// false.
    /// </summary>
    [XmlAttribute("Reflowable")]
    private bool _reflowable = true;

    /// <summary>
    /// The progress band that doc_LongOperation maps completion into. LoadPages sets it to the
    /// middle of the settings' page range.
    /// </summary>
    private DoubleRange _storageForResolveTasks;
    private C1PrintDocument m_doc;
    /// <summary>
    /// Tag values that ValidateDocument reads and LoadPages applies before generation. OnReload
    /// clears them.
    /// </summary>
    private Dictionary<string, object> _tags;

    protected bool IsPageNumberingChanged()
    {
        return _docPageNumberingChanged;
    }

    // Determines various numbers for each page
    private bool DisplayedPagesNumbersAreDifferent(C1PrintDocument doc)
    {
        // Returns true when any page's number differs from its 1-based position, or when its
        // recorded page total differs from the document's page count. Pages numbered 1, 2, 3 with
        // total 3 give false, while a first page numbered 5 gives true.
        int pageNo = 1;
        for (int pageIndex = 0; pageIndex < doc.Pages.Count; pageIndex++)
        {
            if (doc.Pages[pageIndex].PageNo != pageNo ||
                doc.Pages[pageIndex].DocumentPageCount != doc.Pages.Count)
                return true;
            pageNo++;
        }
        return false;
    }

    private void doc_LongOperation(object sender, LongOperationEventArgs e)
    {
        // The event's completion is mapped into the middle progress band. A Cancel request from
        // the owning document is passed back only for operations that allow cancelling.
        double progressValue = _storageForResolveTasks.Interpolate(e.Complete);
        Document.OnLongOperation(progressValue, e.CanCancel);
        if (e.CanCancel && Document.Cancel)
            e.Cancel = true;
    }

    private void doc_PageAdded(object sender, PageEventArgs e)
    {
        // Each generated page is announced at its index offset by the item's first page index.
        Document.ReportNewPages(Item.FirstPageIndex + e.Page.Index, 1);
    }

    private int PubPageNo(int index)
    {
        // A page numbering change defined on the item takes precedence. Without one, a document
        // with its own numbering yields int.MinValue so that callers keep the document's numbers,
        // and the item's value is used only for default numbering.
        if (Item.PageNumberingChange != null)
            return Item.GetPageNumberOffset(index);
        if (_docPageNumberingChanged)
            return int.MinValue;
        return Item.GetPageNumberOffset(index);
    }

    private int PubPageCount()
    {
        // Uses the same precedence as PubPageNo, applied to the item's last page number.
        if (Item.PageNumberingChange != null)
            return Item.GetLastPageNumber();
        if (_docPageNumberingChanged)
            return int.MinValue;
        return Item.GetLastPageNumber();
    }

    protected override void OnFirstLock()
    {
        // While locked, one deserialized document stays alive for page access. A new one is read
        // only if none is held yet.
        if (m_doc == null)
            m_doc = GetDocument(DoubleRange.NaNRange) as C1PrintDocument;
    }

    protected override void OnLastUnlock()
    {
        // During validating, loading and unloading, those methods manage and dispose m_doc
        // themselves, so it is kept here.
        if (State == HandlerState.Validating || State == HandlerState.Loading || State == HandlerState.Unloading)
            return;
        if (m_doc != null)
        {
            m_doc.Dispose();
            m_doc = null;
        }
    }

    public override void OnReload()
    {
        base.OnReload();
        // Dropping the tags means LoadPages generates without old tag values unless
        // ValidateDocument reads new ones.
        _tags = null;
    }

    protected override bool ValidateDocument()
    {
        // With no parameters there is nothing to ask for and no document is loaded. Otherwise
        // success means the deserialized document yields a tag set, which is kept in _tags. The
        // copy is disposed in every case.
        if (!m_ParametersExist)
        {
            return true;
        }
        else
        {
            m_doc = GetDocument(Settings.PageRange) as C1PrintDocument;
        }

        try
        {
            if (m_doc == null)
                return false;
            _tags = m_doc.GetTags();
            return _tags != null;
        }
        finally
        {
            if (m_doc != null)
            {
                m_doc.Dispose();
                m_doc = null;
            }
        }

    }

    protected override void LoadPages()
    {
        // The page range is split for progress: the first 20% covers deserializing, the middle 60%
        // covers generation and the last 20% covers storing through Open. For a range of 0 to 1
        // that gives 0 to 0.2, 0.2 to 0.8 and 0.8 to 1.
        _storageForResolveTasks = new DoubleRange(Settings.PageRange.Min + Settings.PageRange.Length * TopInsetRatio, Settings.PageRange.Max - Settings.PageRange.Length * BottomInsetRatio);

        m_doc = GetDocument(new DoubleRange(Settings.PageRange.Min, _storageForResolveTasks.Min)) as C1PrintDocument;
        try
        {
            if (m_doc != null)
            {
                // Only reflowable documents are regenerated. For others Open is not called, so
                // m_DocPageCount keeps its earlier value.
                if (m_doc.Reflowable)
                {
                    Document.OnItemLoaded(Item, m_doc);
                    if (Document.UseGdiPlusTextRendering.HasValue)
                        m_doc.UseGdiPlusTextRendering = Document.UseGdiPlusTextRendering.Value;
                    if (Document.EmfType.HasValue)
                        m_doc.EmfType = Document.EmfType.Value;
                    m_doc.LongOperation += new LongOperationEventHandler(doc_LongOperation);
                    m_doc.PageAdded += new PageEventHandler(doc_PageAdded);
                    // ShowTagsInputDialog is turned off for Generate. That setting and both event
                    // handlers are restored in finally, even if generation throws.
                    bool showTagsInputDialog = m_doc.ShowTagsInputDialog;
                    try
                    {
                        if (_tags != null)
                            m_doc.SetTags(_tags);
                        m_doc.ShowTagsInputDialog = false;
                        m_doc.Generate();
                    }
                    finally
                    {
                        m_doc.LongOperation -= new LongOperationEventHandler(doc_LongOperation);
                        m_doc.PageAdded -= new PageEventHandler(doc_PageAdded);
                        m_doc.ShowTagsInputDialog = showTagsInputDialog;
                    }
                    // Open re-serializes the regenerated document into Storage and refreshes
                    // counts, anchors and outlines, using the last progress band.
                    Open(m_doc, new DoubleRange(_storageForResolveTasks.Max, Settings.PageRange.Max));
                }

                Item.PageCount = m_DocPageCount;
            }
        }
        finally
        {
            // A locked handler keeps the regenerated m_doc as CurrentDocument; otherwise the
            // document is disposed.
            if (m_doc != null && !IsLocked)
            {
                m_doc.Dispose();
                m_doc = null;
            }
        }
    }

    protected override void UnloadPages()
    {

    }

    #region features

    protected override C1PrintDocument CurrentDocument
    {
        get { return m_doc; }
    }

    protected override bool PagesLoaded
    {
        get
        {
            return _reflowable && base.PagesLoaded;
        }
    }

    #endregion

    #region backward-public

    public override int GetPageNo(C1Page page)
    {
        // Outside the idle state no number is given, so GetPageNo(int) falls back to the page's
        // own PageNo.
        if (State != HandlerState.Idle)
            return int.MinValue;
        return PubPageNo(page.Index);

    }

    public override int GetPageIndex(C1Page page)
    {
        if (State != HandlerState.Idle)
            return int.MinValue;

        // Returns the item-level last page number, or int.MinValue under the same rules as
        // PubPageNo.
        return PubPageCount();
    }
    #endregion

    public override void OnReset()
    {
        base.OnReset();

        _docPageNumberingChanged = false;
    }

    public override void Open(object src, DoubleRange pageParams)
    {
        C1PrintDocument doc = (C1PrintDocument)src;

        // CaptureStream runs in finally, so Storage takes the stream even when serialization
        // throws.
        Stream tmp = Storage.OpenWrite();
        try
        {
            SerializeDocument(doc, tmp, pageParams);

        }
        finally
        {
            Storage.CaptureStream(tmp);
        }

        m_DocPageCount = doc.Pages.Count;
        _reflowable = doc.Reflowable;

        // A document with pages clears the parameters flag and records its numbering, rendering
        // options, anchors and outlines. An empty document instead records whether tags must be
        // entered and drops stale anchors and outlines.
        if (m_DocPageCount > 0)
        {
            m_ParametersExist = false;

            _docPageNumberingChanged = DisplayedPagesNumbersAreDifferent(doc);

            m_EmfType = doc.EmfType;
            m_UseGdiPlusTextRendering = doc.UseGdiPlusTextRendering;

            CollectDocumentAnchors(doc, m_Anchors);

            LoadOutlines(doc);
        }
        else
        {
            m_ParametersExist = doc.ShowTagsInputDialog && doc.HasEditableTags();

            _docPageNumberingChanged = false;
            m_Anchors.Clear();
            m_Outlines.Clear();
        }
    }

    public override object GetDocument(DoubleRange pageParams)
    {
        Stream mem = Storage.OpenRead();
        // An empty Storage yields null. Otherwise the read stream is released after deserializing,
        // even if deserializing throws.
        if (mem == null)
            return null;

        try
        {
            C1PrintDocument resolvedDoc = DeserializeDocument(mem, pageParams);

            return resolvedDoc;
        }
        finally
        {
            Storage.ReleaseStream(mem);
        }
    }

    public override Metafile PageAsMetafile(int index, PageDrawParams drawParams)
    {
        return m_doc.Pages[index].AsMetafile(m_doc.CreationGraphics, drawParams);
    }

    public override DocumentLocation TranslateLocation(DocumentLocation docLocation)
    {
        // The page number comes from the item's numbering and falls back to the location's own
        // number. The index is shifted by FirstPageIndex, so with FirstPageIndex 4, page index 0
        // becomes 4.
        int documentPageNo = PubPageNo(docLocation.PageIndex);
        if (documentPageNo == int.MinValue)
            documentPageNo = docLocation.PageNo;

        return new DocumentLocation(documentPageNo, docLocation.PageIndex + Item.FirstPageIndex, docLocation.Bounds, docLocation.Units, docLocation.Dpi);
    }

}
