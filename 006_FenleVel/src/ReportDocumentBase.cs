/*
 * Handles a report item using two stores. DocumentContext holds the serialized report session,
 * written and read by the abstract WriteReportSession and ReadReportSession, while Storage holds
 * the generated C1PrintDocument. Open saves the session and, if the session is generated, also its
 * document, page count, anchors and outlines; otherwise it records whether parameters need
 * entering. ValidateDocument reads the session back into the session field, LoadPages generates it
 * into Storage, and UnloadPages regenerates it with the item's last page number, stores the result
 * and drops the session. While the handler is locked, generatedDocument is the document that the
 * base page accessors read.
 */
#pragma warning disable 1591
using System;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Xml.Serialization;
using C1.Win;
using C1.FenleVel;
using C1.FenleVel.Serialization;

internal abstract class ReportDocumentBase : PreviewDocumentBase
{
    /// <summary>
    /// Holds the serialized report session, separate from Storage, which holds the generated pages.
    /// </summary>
    protected DocumentStorage DocumentContext;
    /// <summary>
    /// The progress band that CachedReportInfo_LongOperation maps completion into. Each stage sets
    /// it before subscribing.
    /// </summary>
    private DoubleRange _storageForResolveTasks;
    /// <summary>
    /// The session that ValidateDocument reads. LoadPages and UnloadPages use it, and UnloadPages
    /// or OnRefresh close and clear it.
    /// </summary>
    protected ReportSession session;
    /// <summary>
    /// The document held while locked, or borrowed from the session during loading. It is served as
    /// CurrentDocument.
    /// </summary>
    protected C1PrintDocument generatedDocument;

    protected abstract ReportDataBlob CreateReportData(byte[] contents, string filePath);
    protected abstract void ApplyReportSettings(ReportSession session);
    protected abstract ReportSession ReadReportSession(Stream input);
    protected abstract void WriteReportSession(ReportSession session, Stream output);

    internal ReportDocumentBase()
    {
        DocumentContext = new DocumentStorage(this);
    }

    public ReportDocumentBase(C1MultiDocumentItem item) : base(item)
    {
        DocumentContext = new DocumentStorage(this);
    }

    /// <summary>
    /// When written, this element is built from the stored contents and file path. When read, its
    /// value is written into DocumentContext. ShouldSerializeReportData skips the element while
    /// DocumentContext is empty.
    /// </summary>
    [XmlElement("ReportData")]
    [C1OpenXmlSerialization(true, "reports")]
    [C1OpenXmlOnlySerializable]
    [C1TypeSerialization(C1TypeSerializationEnum.None)]
    private ReportDataBlob SerializeReportData
    {
        get
        {
            return CreateReportData(
                DocumentContext.Contents,
                DocumentContext.FilePath);
        }
        set
        {
            DocumentContext.WriteData(value);
        }
    }

    private bool ShouldSerializeReportData()
    {
        return !DocumentContext.IsEmpty;
    }

    private ReportSession ActivateCachedReportInfo()
    {
        // Each call reads a new session from DocumentContext and sets this handler as its
        // document's owner. The stream is released even if reading throws.
        Stream mem = DocumentContext.OpenRead();
        try
        {
            ReportSession info = ReadReportSession(mem);
            info.Document.OwnerHandler = this;
            return info;
        }
        finally
        {
            DocumentContext.ReleaseStream(mem);
        }
    }

    private C1PrintDocument Create(DoubleRange pageParams)
    {
        // Deserializes the generated document from Storage, or returns null when nothing is
        // stored.
        Stream mem = Storage.OpenRead();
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

    private void Serialize(ReportSession cachedReport)
    {
        // CaptureStream in finally hands the stream to DocumentContext even when writing fails.
        Stream mem = DocumentContext.OpenWrite();
        try
        {
            WriteReportSession(cachedReport, mem);
        }
        finally
        {
            DocumentContext.CaptureStream(mem);
        }
    }

    private void StoreDocument(C1PrintDocument doc, DoubleRange pageParams)
    {
        Stream mem = Storage.OpenWrite();
        try
        {
            SerializeDocument(doc, mem, pageParams);
        }
        finally
        {
            Storage.CaptureStream(mem);
        }
    }

    private void CachedReportInfo_LongOperation(object sender, LongOperationEventArgs e)
    {
        // Maps completion into the current progress band and passes a Cancel request back only
        // when the operation allows cancelling.
        double progressValue = _storageForResolveTasks.Interpolate(e.Complete);
        Document.OnLongOperation(progressValue, e.CanCancel);
        if (e.CanCancel && Document.Cancel)
            e.Cancel = true;
    }

    private void CachedReportInfo_PageLoaded(object sender, PagesEventArgs e)
    {
        // Reports a batch of new pages at their indices offset by the item's first page index.
        Document.ReportNewPages(Item.FirstPageIndex + e.FirstPageIndex, e.PageCount);
    }

    protected override bool ValidateDocument()
    {
        session = ActivateCachedReportInfo();
        if (session == null)
            return false;

        // Hands an existing generated document to the session; when none exists,
        // the session keeps its own document.
        if (generatedDocument != null)
            session.Document = generatedDocument;

        // Validation progress covers the whole page range. An exception from Validate counts as
        // failure, and the handler is detached in finally either way.
        _storageForResolveTasks = Settings.PageRange;

        session.LongOperation += new LongOperationEventHandler(CachedReportInfo_LongOperation);

        try
        {
            return session.Validate();
        }
        catch
        {
            return false;
        }
        finally
        {
            session.LongOperation -= new LongOperationEventHandler(CachedReportInfo_LongOperation);
        }
    }

    protected override void LoadPages()
    {
        // Needs the session that ValidateDocument set. The page number offset is taken for the
        // item's first page. Generation uses the range from Min to 80% of the length, so for 0 to
        // 100 it uses 0 to 80 and leaves 80 to 100 for StoreDocument.
        ApplyReportSettings(session);
        session.LongOperation += new LongOperationEventHandler(CachedReportInfo_LongOperation);
        session.PagesAdded += new PagesAddedHandler(CachedReportInfo_PageLoaded);
        session.PageNumberOffset = Item.GetPageNumberOffset(0);
        Document.OnItemLoaded(Item, session);
        _storageForResolveTasks = new DoubleRange(Settings.PageRange.Min, Settings.PageRange.Max - Settings.PageRange.Length * BottomInsetRatio);
        try
        {
            session.Generate();
        }
        catch
        {
        }
        finally
        {
            session.LongOperation -= new LongOperationEventHandler(CachedReportInfo_LongOperation);
            session.PagesAdded -= new PagesAddedHandler(CachedReportInfo_PageLoaded);
            // This runs whether Generate finishes or throws, so the page count and stored pages
            // reflect whatever was generated. The document is then detached from the session.
            Item.PageCount = session.Document.Pages.Count;
            StoreDocument(session.Document, new DoubleRange(_storageForResolveTasks.Max, Settings.PageRange.Max));
            session.Document = null;
        }
    }

    protected override void UnloadPages()
    {
        // The held document is reused, or deserialized when none is held, and then regenerated
        // with the item's last page number. Progress again uses the lower 80% of the range, for
        // example 0 to 80 of 0 to 100.
        _storageForResolveTasks = new DoubleRange(Settings.PageRange.Min, Settings.PageRange.Max - Settings.PageRange.Length * BottomInsetRatio);
        if (generatedDocument == null)
            generatedDocument = Create(DoubleRange.NaNRange);
        session.Document = generatedDocument;
        ApplyReportSettings(session);
        session.LastPageNumber = Item.GetLastPageNumber();
        session.LongOperation += new LongOperationEventHandler(CachedReportInfo_LongOperation);
        try
        {
            session.Regenerate();
        }
        catch
        {
        }
        finally
        {
            session.LongOperation -= new LongOperationEventHandler(CachedReportInfo_LongOperation);
            // The page count, anchors and outlines are taken from the regenerated document, which
            // is stored again. The session is then closed and dropped, and generatedDocument is
            // disposed unless a lock still needs it.
            m_DocPageCount = session.Document.Pages.Count;
            CollectDocumentAnchors(session.Document, m_Anchors);
            LoadOutlines(session.Document);
            StoreDocument(session.Document, new DoubleRange(_storageForResolveTasks.Max, Settings.PageRange.Max));
            session.Close();
            session.Clear();
            session = null;
            if (!IsLocked && generatedDocument != null)
            {
                generatedDocument.Dispose();
                generatedDocument = null;
            }
        }
    }

    protected override void OnRefresh()
    {
        // Discards the session and, when not locked, the held document, so the next
        // ValidateDocument reads a new session.
        if (session != null)
        {
            session.Close();
            session.Clear();
            session = null;
            if (!IsLocked && generatedDocument != null)
            {
                generatedDocument.Dispose();
                generatedDocument = null;
            }
        }
    }

    protected override void OnFirstLock()
    {
        // While loading or unloading with PagesLoaded true, the lock shares the session's live
        // document instead of deserializing another copy. In other cases a copy is read from
        // Storage.
        if (this.PagesLoaded)
        {
            if (State == HandlerState.Loading || State == HandlerState.Unloading)
            {
                generatedDocument = session.Document;
                return;
            }
        }

        generatedDocument = Create(DoubleRange.NaNRange);
    }

    protected override void OnLastUnlock()
    {
        // In those same states the document belongs to the load or unload in progress, so it is
        // not disposed here.
        if (this.PagesLoaded)
        {
            if (State == HandlerState.Loading || State == HandlerState.Unloading)
                return;
        }
        if (generatedDocument != null)
        {
            generatedDocument.Dispose();
            generatedDocument = null;
        }

    }

    public override void Open(object src, DoubleRange pageParams)
    {
        // The session is always written to DocumentContext. A generated session also stores its
        // document, using pageParams as the progress band, and records the page count, anchors and
        // outlines. An ungenerated session records only whether it has editable parameters and
        // clears the rest.
        ReportSession reportSession = (ReportSession)src;
        Serialize(reportSession);
        if (reportSession.IsGenerated)
        {
            m_ParametersExist = false;
            StoreDocument(reportSession.Document, pageParams);
            m_DocPageCount = reportSession.Document.Pages.Count;
            CollectDocumentAnchors(reportSession.Document, m_Anchors);
            LoadOutlines(reportSession.Document);
        }
        else
        {
            m_ParametersExist = reportSession.HasEditableParameters();
            m_DocPageCount = 0;
            m_Anchors.Clear();
            m_Outlines.Clear();
        }
    }

    public override object GetDocument(DoubleRange pageParams)
    {
        // Returns a ReportSession rather than a document: a new session from DocumentContext with
        // the stored document attached when Storage has one, or null when no session could be
        // read.
        ReportSession reportSession = ActivateCachedReportInfo();
        if (reportSession == null)
            return null;

        C1PrintDocument resolvedDoc = Create(pageParams);
        if (resolvedDoc != null)
            reportSession.Document = resolvedDoc;
        return reportSession;
    }

    protected override C1PrintDocument CurrentDocument
    {
        // The base page accessors read this field, so they need OnFirstLock or UnloadPages to have
        // set it.
        get { return generatedDocument; }
    }
}
