/*
 * Base for document handlers that keep a previewed document's page count, rendering options,
 * anchors and outlines as serializable state, and that answer page queries from the live document
 * a derived class exposes through CurrentDocument. Rendering, page settings, hyperlinks and page
 * numbers are read from that live document. Anchors and outlines come from the stored collections,
 * with locations passed through TranslateLocation. LoadOutlines copies a document's outline tree
 * into the handler, ClearLayout later rewrites its link targets, and OnReset empties the stored
 * state.
 */
#pragma warning disable 1591
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Xml.Serialization;
using System.Security.Cryptography;
using C1.FenleVel;
using C1.FenleVel.Serialization;

internal abstract class PreviewDocumentBase : DocumentHandler, ICollectionOwner
{
    /// <summary>
    /// Fractions of the settings' page range that derived handlers set aside at each end when they
    /// split progress. For a range of 0 to 100, the middle band runs from 20 to 80.
    /// </summary>
    internal const double TopInsetRatio = 0.2;
    internal const double BottomInsetRatio = 0.2;

    internal PreviewDocumentBase()
    {
        // The collection gets this handler as its owner. The ICollectionOwner hooks below do
        // nothing, so edits to the outline tree cause no side effects here.
        m_Outlines = new OutlineNodeCollection(this);
    }

    public PreviewDocumentBase(C1MultiDocumentItem item) : base(item)
    {
        m_Outlines = new OutlineNodeCollection(this);
    }

    // document page count
    [XmlAttribute("DocPageCount")]
    protected int m_DocPageCount;

    /// <summary>
    /// Derived Open methods set this when the opened document has no pages but has editable tags or
    /// parameters to ask for.
    /// </summary>
    [XmlAttribute("ParametersExist")]
    protected bool m_ParametersExist;
    /// <summary>
    /// The rendering mode the stored pages were produced with. PagesLoaded compares it with the
    /// owning document's current setting.
    /// </summary>
    [XmlAttribute("UseGdiPlusTextRendering")]
    protected bool m_UseGdiPlusTextRendering;
    [XmlAttribute("EmfType")]
    protected EmfType m_EmfType;

    // Storage of the anchors list
    [XmlElement("Anchors")]
    [C1TypeSerialization(C1TypeSerializationEnum.None)]
    protected C1AnchorInfoCollection m_Anchors = new C1AnchorInfoCollection();

    // document outlines
    [XmlElement("Outlines")]
    [C1CollectionSerialization(false, false)]
    [C1TypeSerialization(C1TypeSerializationEnum.Content)]
    protected OutlineNodeCollection m_Outlines;

    /// <summary>
    /// Every page accessor in this class reads from this document, so a derived class must have it
    /// set before those accessors run.
    /// </summary>
    protected abstract C1PrintDocument CurrentDocument
    {
        get;
    }

    #region Serialization

    /// <summary>
    /// This property and DocResolvedDpi below are placeholders. A value read from the attribute is
    /// dropped by the empty setter, and the ShouldSerialize method returns false so the attribute
    /// is not written.
    /// </summary>
    [XmlAttribute("DocResolvedUnit")]
    private UnitTypeEnum SerializeDocResolvedUnit
    {
        set { }
        get { return UnitTypeEnum.Default; }
    }

    private bool ShouldSerializeDocResolvedUnit()
    {
        return false;
    }

    [XmlAttribute("DocResolvedDpi")]
    private float SerializeDocResolvedDpi
    {
        set { }
        get { return 0F; }
    }

    private bool ShouldSerializeDocResolvedDpi()
    {
        return false;
    }

    #endregion

    /// <summary>
    /// Rebuilds srcOutlines into dstOutlines depth-first, copying the caption and icon. A link
    /// target is copied only when it resolves in doc to a location with a page index of 0 or more.
    /// Children are copied by recursion into the clone's own Children collection.
    /// </summary>
    private void FillOutlines(C1PrintDocument doc, OutlineNodeCollection srcOutlines, OutlineNodeCollection dstOutlines)
    {
        foreach (OutlineNode outline in srcOutlines)
        {
            OutlineNode outlineClone = new OutlineNode();
            outlineClone.Caption = outline.Caption;
            outlineClone.Icon = outline.Icon;
            DocumentLocation docLoc = outline.LinkTarget.GetDocumentLocation(-1, doc);
            if (docLoc != null && docLoc.PageIndex >= 0)
                outlineClone.LinkTarget = new C1LinkTargetDocumentLocation(docLoc);
            dstOutlines.Add(outlineClone);
            if (outline.HasChildren)
                FillOutlines(doc, outline.Children, outlineClone.Children);
        }
    }

    protected void LoadOutlines(C1PrintDocument doc)
    {
        // A document without outlines leaves the previously loaded outline tree in place instead
        // of clearing it.
        if (doc.Outlines.Count <= 0)
            return;

        m_Outlines.Clear();
        FillOutlines(doc, doc.Outlines, m_Outlines);
    }

    protected override int DocumentPageCount
    {
        get { return m_DocPageCount; }
    }

    protected override bool PagesLoaded
    {
        get
        {
            // With no pages this reports true. With pages it is true only when the owning document
            // sets a text rendering mode that differs from the one stored, and false when the
            // owning document leaves that mode unset.
            if (DocumentPageCount <= 0)
                return true;
            bool? useGdiPlusTextRendering = this.Document.UseGdiPlusTextRendering;
            if (useGdiPlusTextRendering.HasValue)
                return m_UseGdiPlusTextRendering != useGdiPlusTextRendering.Value;
            return false;
        }
    }

    public override void OnReset()
    {
        base.OnReset();
        m_DocPageCount = 0;
        m_Anchors.Clear();
        m_Outlines.Clear();
    }

    public override Metafile PageAsMetafile(int index, PageDrawParams drawParams)
    {
        return this.CurrentDocument.Pages[index].AsMetafile(this.CurrentDocument.CreationGraphics, drawParams);
    }

    // Returns document page number (1-based) of the page with specified index
    public override int GetPageNo(int index)
    {
        // GetPageNo(C1Page) returns int.MinValue to mean no handler-specific number, and then the
        // page's own PageNo is used. For example, if a derived handler is not idle, page 3 reports
        // its PageNo of 3.
        C1Page p = this.CurrentDocument.Pages[index];
        int pageNo = GetPageNo(p);
        if (pageNo != int.MinValue)
            return pageNo;
        return p.PageNo;
    }

    // Returns resolved page.
    public override ResolvedPage GetResolvedPage(int index)
    {
        return this.CurrentDocument.Pages[index].ResolvedPage;
    }

    // Returns collection of hyperlinks. Returns null if there are no hyperlinks.
    // Argument should be 0-based.
    // All rectangles are in pixel units
    public override C1HyperlinkInfoCollection GetHyperlinks(int pageIndex, float dpiX, float dpiY)
    {
        C1HyperlinkInfoCollection hyps = this.CurrentDocument.Pages[pageIndex].GetHyperlinks();
        if (hyps == null || hyps.Count == 0)
            return null;
        // prepare hyperlinks collection
        foreach (C1HyperlinkInfo hyp in hyps)
        {
            // A link target that holds a location object of a type other than DocumentLocation is
            // replaced with a DocumentLocation built from it, so such targets end up with that
            // concrete type.
            if (hyp.LinkTarget is C1LinkTargetDocumentLocation &&
                ((C1LinkTargetDocumentLocation)hyp.LinkTarget).DocumentLocation != null &&
                !(((C1LinkTargetDocumentLocation)hyp.LinkTarget).DocumentLocation is DocumentLocation))
            {
                DocumentLocation newDocLoc = new DocumentLocation(((C1LinkTargetDocumentLocation)hyp.LinkTarget).DocumentLocation);
                ((C1LinkTargetDocumentLocation)hyp.LinkTarget).DocumentLocation = newDocLoc;
            }
            foreach (C1HyperlinkInfo.Area area in hyp.Areas)
            {
                // Each area's page index is offset by the item's first page index, so with
                // FirstPageIndex 10 an area on page 2 becomes 12. The region is then converted by
                // FromRU to pixels at dpiX and dpiY.
                area.PageIndex = area.PageIndex + Item.FirstPageIndex;
                this.CurrentDocument.FromRU(area.Region, UnitTypeEnum.Pixel, dpiX, dpiY);
            }
        }
        return hyps;
    }

    // Returns C1AnchorInfo for the specified anchor name or null if
    // document has no such anchor defined.
    public override C1AnchorInfo FindAnchor(string name)
    {
        C1AnchorInfo anchor = m_Anchors.FindByName(name);
        if (anchor == null)
            return null;
        // The stored anchor is not changed. The caller gets a new C1AnchorInfo whose location has
        // passed through TranslateLocation.
        return new C1AnchorInfo(anchor.Anchor, TranslateLocation(anchor.DocumentLocation));
    }

    public override PageSettings GetPageSettings(int index, PrinterSettings printerSettings)
    {
        // The index is not used, so every page gets the settings of the document's page layout.
        return this.CurrentDocument.PageLayout.PageSettings.ToPageSettings(this.CurrentDocument, printerSettings);
    }

    /// <summary>
    /// Walks the stored outline tree and replaces each DocumentLocation link target with its
    /// TranslateLocation result. Targets of other kinds stay as they are.
    /// </summary>
    private void ResolveOutlines(OutlineNodeCollection outlines)
    {
        foreach (OutlineNode outline in outlines)
        {
            C1LinkTargetDocumentLocation lt = outline.LinkTarget as C1LinkTargetDocumentLocation;
            if (lt != null)
            {
                DocumentLocation docLoc = lt.DocumentLocation as DocumentLocation;
                if (docLoc != null)
                    outline.LinkTarget = new C1LinkTargetDocumentLocation(TranslateLocation(docLoc));
            }
            if (outline.HasChildren)
                ResolveOutlines(outline.Children);
        }
    }

    public override void ClearLayout()
    {
        ResolveOutlines(m_Outlines);
    }

    public override int GetPageNo(C1Page page)
    {
        // The int.MinValue marker makes GetPageNo(int) fall back to the page's PageNo unless a
        // derived handler returns a real number.
        return int.MinValue;
    }

    public override int GetPageIndex(C1Page page)
    {
        return int.MinValue;
    }

    public override EmfType? EmfType
    {
        // Unlike the document-level setting, this always has a value, taken from the stored field.
        get { return m_EmfType; }
    }

    public override bool? UseGdiPlusTextRendering
    {
        get { return m_UseGdiPlusTextRendering; }
    }

    #region ICollectionOwner Members

    public override OutlineNodeCollection Outlines
    {
        get { return m_Outlines; }
    }

    /// <summary>
    /// Notifications from the owned outlines collection are accepted and ignored.
    /// </summary>
    void ICollectionOwner.OnClear(object collection)
    {
    }

    void ICollectionOwner.OnClearComplete(object collection)
    {
    }

    void ICollectionOwner.OnInsert(object collection, int index, object value)
    {
    }

    void ICollectionOwner.OnInsertComplete(object collection, int index, object value)
    {
    }

    void ICollectionOwner.OnRemove(object collection, int index, object value)
    {
    }

    void ICollectionOwner.OnRemoveComplete(object collection, int index, object value)
    {
    }

    void ICollectionOwner.OnSet(object collection, int index, object oldValue, object newValue)
    {
    }

    void ICollectionOwner.OnSetComplete(object collection, int index, object oldValue, object newValue)
    {
    }

    #endregion
}
