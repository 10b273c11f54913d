// Stand-in for the print-document engine (C1.FenleVel): the document. Its body of render objects
// is laid out into pages (text wrapped with System.Drawing, tables cut by rows; a page header and
// footer on every page), and a page is
// drawn into a metafile (carrying its links as metafile comments) or an image. Also page settings,
// document info, tags and the document's events. Compiled into C1.PrintDocument.8 (see README).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Xml.Serialization;
using C1.FenleVel.Scripting;
using C1.FenleVel.Serialization;
using C1.Win;

namespace C1.FenleVel
{
    public enum C1DocumentFormatEnum
    {
        C1d,
        C1dx,
        C1db,
    }

    /// <summary>How <see cref="C1PrintDocument.Generate(RefreshModeEnum)"/> treats a document that has pages.</summary>
    public enum RefreshModeEnum
    {
        /// <summary>Keep the pages a generated document has.</summary>
        None,
        /// <summary>Lay the document out again.</summary>
        All,
    }

    public enum BusyStateEnum
    {
        None,
        Layout,
        Printing,
    }

    /// <summary>Look of the input controls of a document.</summary>
    public enum FormsStyleEnum
    {
        Acrobat,
    }

    public delegate void PageEventHandler(object sender, PageEventArgs e);

    public delegate void PagesEventHandler(C1MultiDocument sender, PagesEventArgs e);

    public delegate void PagesAddedHandler(object sender, PagesEventArgs e);

    /// <summary>
    /// A document: a body of render objects, laid out into pages by <see cref="Generate()"/>.
    /// </summary>
    public class C1PrintDocument : Component
    {
        [XmlElement("Body"), C1TypeSerialization(C1TypeSerializationEnum.Content)] RenderArea _body;
        [XmlElement("PageLayout"), C1TypeSerialization(C1TypeSerializationEnum.Content)] PageLayout _pageLayout = new PageLayout();
        [XmlElement("DocumentInfo"), C1TypeSerialization(C1TypeSerializationEnum.Content)] DocumentInfo _documentInfo = new DocumentInfo();
        [XmlElement("Outlines"), C1TypeSerialization(C1TypeSerializationEnum.Content)] OutlineNodeCollection _outlines = new OutlineNodeCollection();
        [XmlElement("Tags"), C1TypeSerialization(C1TypeSerializationEnum.Content)] TagCollection _tags = new TagCollection();
        [XmlElement("EmbeddedFonts"), C1TypeSerialization(C1TypeSerializationEnum.Content)] EmbeddedFontCollection _embeddedFonts = new EmbeddedFontCollection();
        [XmlAttribute("Reflowable"), DefaultValue(true)] bool _reflowable = true;
        [XmlAttribute("EmfType"), DefaultValue(EmfType.EmfPlusDual)] EmfType _emfType = EmfType.EmfPlusDual;
        [XmlAttribute("UseGdiPlusTextRendering"), DefaultValue(false)] bool _useGdiPlusTextRendering;
        [XmlAttribute("ShowTagsInputDialog"), DefaultValue(false)] bool _showTagsInputDialog;
        [XmlAttribute("ClipPage"), DefaultValue(false)] bool _clipPage;

        readonly List<C1Page> _pageList = new List<C1Page>();
        readonly C1PageCollection _pages;
        readonly Dictionary _dictionary = new Dictionary();
        readonly ScriptingOptions _scriptingOptions = new ScriptingOptions();
        BusyStateEnum _busyState;
        bool _isGenerating;
        int _disableUserReflow;

        /// <summary>Configuration shared with the other documents of a multi-document (fonts built so far).</summary>
        internal Dictionary<string, Font> m_configCache = new Dictionary<string, Font>();
        /// <summary>The multi-document item handler this document was read back by, which may renumber its pages.</summary>
        internal DocumentHandler OwnerHandler { get; set; }
        /// <summary>Set while the document is read back: it was generated when it was written.</summary>
        bool _wasGenerated;

        public C1PrintDocument()
        {
            _pages = new C1PageCollection(_pageList);
            _body = new RenderArea();
            DoEvents = true;
        }

        /// <summary>Creates a document the way the preview does, passing its creation key; the key is kept nowhere.</summary>
        public C1PrintDocument(string key) : this()
        {
        }

        #region Content and settings

        public RenderArea Body { get { return _body; } }

        public C1PageCollection Pages { get { return _pages; } }

        public PageLayout PageLayout
        {
            get { return _pageLayout; }
            set { _pageLayout = value ?? new PageLayout(); }
        }

        public DocumentInfo DocumentInfo { get { return _documentInfo; } }

        /// <summary>The brackets of a tag name in the document's texts (not serialized).</summary>
        public string TagOpenParen { get; set; } = "[";
        public string TagCloseParen { get; set; } = "]";

        public OutlineNodeCollection Outlines { get { return _outlines; } }

        public TagCollection Tags { get { return _tags; } }

        public EmbeddedFontCollection EmbeddedFonts { get { return _embeddedFonts; } }

        public Dictionary Dictionary { get { return _dictionary; } }

        public ScriptingOptions ScriptingOptions { get { return _scriptingOptions; } }

        /// <summary>Whether the pages may be laid out again (after a page settings change, for example).</summary>
        public bool Reflowable
        {
            get { return _reflowable; }
            set { _reflowable = value; }
        }

        public bool DisableUserReflow
        {
            get { return _disableUserReflow > 0; }
            set { _disableUserReflow = value ? 1 : 0; }
        }

        /// <summary>Whether a handler lays the document out on <see cref="DocumentStarting"/>.</summary>
        public bool HasGenerateDocumentHandler
        {
            get { return DocumentStarting != null; }
        }

        public EmfType EmfType
        {
            get { return _emfType; }
            set { _emfType = value; }
        }

        public bool UseGdiPlusTextRendering
        {
            get { return _useGdiPlusTextRendering; }
            set { _useGdiPlusTextRendering = value; }
        }

        public bool ShowTagsInputDialog
        {
            get { return _showTagsInputDialog; }
            set { _showTagsInputDialog = value; }
        }

        /// <summary>Whether the preview clips page content to the page body.</summary>
        public bool ClipPage
        {
            get { return _clipPage; }
            set { _clipPage = value; }
        }

        /// <summary>Whether events are raised while the document generates.</summary>
        public bool DoEvents { get; set; }

        public FormsStyleEnum FormsStyle
        {
            get { return _formsStyle; }
            set
            {
                if (_formsStyle == value)
                    return;
                _formsStyle = value;
                if (FormsStyleChanged != null)
                    FormsStyleChanged(this, EventArgs.Empty);
            }
        }
        FormsStyleEnum _formsStyle;

        public FormsKeyActionEnterEnum FormsKeyActionEnter { get; set; }

        public FormsKeyActionTabEnum FormsKeyActionTab { get; set; }

        /// <summary>The button Enter presses in the document's input forms.</summary>
        public RenderInputButton AcceptButton { get; set; }

        /// <summary>The unit page geometry is resolved in.</summary>
        public UnitTypeEnum ResolvedUnit { get { return UnitTypeEnum.Point; } }

        /// <summary>The resolution text is measured at.</summary>
        public float CreationDpi { get { return 72f; } }

        /// <summary>A graphics the document measures and records pages on: one pixel per point.</summary>
        public Graphics CreationGraphics
        {
            get
            {
                if (_creationGraphics == null)
                {
                    _creationBitmap = new Bitmap(1, 1);
                    _creationBitmap.SetResolution(CreationDpi, CreationDpi);
                    _creationGraphics = Graphics.FromImage(_creationBitmap);
                    _creationGraphics.PageUnit = GraphicsUnit.Pixel;
                }
                return _creationGraphics;
            }
        }
        Bitmap _creationBitmap;
        Graphics _creationGraphics;

        public BusyStateEnum BusyState { get { return _busyState; } }

        public bool IsGenerating { get { return _isGenerating; } }

        #endregion

        #region Events

        public event EventHandler DocumentStarting;
        public event EventHandler DocumentEnded;
        public event EventHandler BusyStateChanged;
        public event EventHandler PagesClear;
        public event EventHandler FormsStyleChanged;
        public event PageEventHandler PageAdded;
#pragma warning disable 67 // Generation clears the pages and adds them anew: no page is changed or deleted one by one.
        public event PageEventHandler PageChanged;
        public event PageEventHandler PageDeleted;
#pragma warning restore 67
        public event LongOperationEventHandler LongOperation;

        void SetBusyState(BusyStateEnum state)
        {
            if (_busyState == state)
                return;
            _busyState = state;
            if (DoEvents && BusyStateChanged != null)
                BusyStateChanged(this, EventArgs.Empty);
        }

        /// <summary>Reports progress; true when a handler asked to cancel.</summary>
        internal bool OnLongOperation(double complete, bool canCancel)
        {
            if (LongOperation == null)
                return false;
            LongOperationEventArgs e = new LongOperationEventArgs(complete, canCancel);
            LongOperation(this, e);
            return canCancel && e.Cancel;
        }

        internal void OnPageAdded(C1Page page)
        {
            if (DoEvents && PageAdded != null)
                PageAdded(this, new PageEventArgs(page));
        }

        #endregion

        #region Generation

        /// <summary>Lays the body out into pages; false when a handler cancelled it.</summary>
        public bool Generate()
        {
            if (DocumentStarting != null)
                DocumentStarting(this, EventArgs.Empty);
            _isGenerating = true;
            SetBusyState(BusyStateEnum.Layout);
            bool completed = true;
            try
            {
                ClearPages();
                completed = Layout();
            }
            finally
            {
                _isGenerating = false;
                SetBusyState(BusyStateEnum.None);
            }
            if (DocumentEnded != null)
                DocumentEnded(this, EventArgs.Empty);
            return completed;
        }

        public bool Generate(RefreshModeEnum refreshMode)
        {
            if (refreshMode == RefreshModeEnum.None && _pageList.Count > 0)
                return true;
            return Generate();
        }

        /// <summary>Lays the document out again, as after a change of its page settings.</summary>
        public void Reflow()
        {
            Generate();
        }

        /// <summary>Removes the content, the pages, the outlines and the tags.</summary>
        public void Clear()
        {
            ClearPages();
            _body.Children.Clear();
            _outlines.Clear();
            _tags.Clear();
        }

        void ClearPages()
        {
            if (_pageList.Count == 0)
                return;
            _pageList.Clear();
            if (DoEvents && PagesClear != null)
                PagesClear(this, EventArgs.Empty);
        }

        bool Layout()
        {
            C1PageSettings ps = _pageLayout.PageSettings;
            double width = ps.PaperWidth, height = ps.PaperHeight;
            RectangleD body = new RectangleD(ps.LeftMargin.ConvertUnit(UnitTypeEnum.Point, CreationDpi),
                ps.TopMargin.ConvertUnit(UnitTypeEnum.Point, CreationDpi), 0, 0);
            body.Width = Math.Max(36, width - body.X - ps.RightMargin.ConvertUnit(UnitTypeEnum.Point, CreationDpi));
            body.Height = Math.Max(36, height - body.Y - ps.BottomMargin.ConvertUnit(UnitTypeEnum.Point, CreationDpi));
            // The page header and footer take their heights off the body of every page.
            RenderObject[] bars = { _pageLayout.PageHeader, _pageLayout.PageFooter };
            double[] heights = new double[2];
            for (int i = 0; i < 2; i++)
                if (bars[i] != null)
                {
                    bars[i].ClearLayout(this);
                    LayoutContext measure = new LayoutContext(this, new C1Page(this, 0, width, height, body), 0);
                    bars[i].Layout(measure, 0, body.Width);
                    heights[i] = measure.Y;
                }
            body.Y += heights[0];
            body.Height = Math.Max(36, body.Height - heights[0] - heights[1]);

            _body.ClearLayout(this);
            LayoutContext ctx = new LayoutContext(this, width, height, body);
            ctx.NewPage();
            bool completed = true;
            try
            {
                _body.Layout(ctx, 0, body.Width);
            }
            catch (OperationCanceledException)
            {
                completed = false;
            }
            ctx.Finish();
            // Laid out once the pages are counted, they show each page's number and count.
            foreach (C1Page page in _pageList)
                for (int i = 0; i < 2; i++)
                    if (bars[i] != null)
                        bars[i].Layout(new LayoutContext(this, page, i == 0 ? -heights[0] : body.Height), 0, body.Width);
            MakeFragments(_body, null);
            OnLongOperation(1, false);
            return completed;
        }

        /// <summary>Adds a page made by layout and tells the handlers; a cancelled progress report stops layout.</summary>
        internal void AddPage(C1Page page)
        {
            _pageList.Add(page);
            OnPageAdded(page);
            double complete = _body.HasChildren ? Math.Min(0.99, _pageList.Count / (_pageList.Count + 1.0)) : 0.99;
            if (OnLongOperation(complete, true))
                throw new OperationCanceledException();
        }

        void MakeFragments(RenderObject ro, RenderObject parent)
        {
            for (int i = 0; i < ro._extents.Count; i++)
            {
                C1Page page = ro._extents[i].Key;
                double[] ext = ro._extents[i].Value;
                RenderFragment f = ro.CreateFragment(page);
                f._renderObject = ro;
                f._pageArea = page.ResolvedPage.Body;
                f._isFirst = i == 0;
                RectangleD abs = new RectangleD(ro._x, ext[0], ro._width, ext[1] - ext[0]);
                RenderFragment pf = parent == null ? null : parent._fragments.Find(p => p.Page == page);
                if (pf == null)
                {
                    f._bounds = abs;
                    f.m_documentOffsetX = page.ResolvedPage.Body.Bounds.X;
                    f.m_documentOffsetY = page.ResolvedPage.Body.Bounds.Y;
                }
                else
                {
                    f._parent = pf;
                    RectangleD pAbs = pf._bounds;
                    for (RenderFragment q = pf._parent; q != null; q = q._parent)
                        pAbs.Offset(q._bounds.X, q._bounds.Y);
                    f._bounds = new RectangleD(abs.X - pAbs.X, abs.Y - pAbs.Y, abs.Width, abs.Height);
                }
                ro._fragments.Add(f);
                page._fragments.Add(f);
                RenderTableFragment tf = f as RenderTableFragment;
                if (tf != null)
                    ((RenderTable)ro).FillFragment(tf);
            }
            if (ro.HasChildren)
                foreach (RenderObject child in ro.Children)
                    MakeFragments(child, ro);
        }

        #endregion

        #region Anchors, units, tags

        /// <summary>Where the anchor of that name lies, or null.</summary>
        public C1AnchorInfo FindAnchor(string name)
        {
            return FindAnchor(_body, name);
        }

        C1AnchorInfo FindAnchor(RenderObject ro, string name)
        {
            if (ro.HasAnchors && ro.HasFragments)
                foreach (C1Anchor a in ro.Anchors)
                    if (a.Name == name)
                    {
                        RenderFragment f = ro._fragments[0];
                        RectangleD r = f.BoundsOnPage;
                        return new C1AnchorInfo(a, f.Page, new RectangleD(r.X, r.Y, r.Width, 0));
                    }
            if (ro.HasChildren)
                foreach (RenderObject child in ro.Children)
                {
                    C1AnchorInfo info = FindAnchor(child, name);
                    if (info != null)
                        return info;
                }
            return null;
        }

        /// <summary>The first or last input control on a page.</summary>
        public RenderInputFragment FindInputFragment(int pageIndex, bool first)
        {
            if (pageIndex < 0 || pageIndex >= _pageList.Count)
                return null;
            IList<RenderInputFragment> list = _pageList[pageIndex].GetInputFragments(false);
            return list.Count == 0 ? null : list[first ? 0 : list.Count - 1];
        }

        /// <summary>A length in the resolved unit converted to <paramref name="unit"/>.</summary>
        public double FromRU(double value, UnitTypeEnum unit, float dpi)
        {
            return Utils.ConvertUnits(value, ResolvedUnit, unit, CreationDpi, dpi);
        }

        public PointD FromRU(PointD p, UnitTypeEnum unit, float dpiX, float dpiY)
        {
            return new PointD(FromRU(p.X, unit, dpiX), FromRU(p.Y, unit, dpiY));
        }

        public RectangleD FromRU(RectangleD r, UnitTypeEnum unit, float dpiX, float dpiY)
        {
            return new RectangleD(FromRU(r.X, unit, dpiX), FromRU(r.Y, unit, dpiY), FromRU(r.Width, unit, dpiX), FromRU(r.Height, unit, dpiY));
        }

        /// <summary>Converts a region in the resolved unit to <paramref name="unit"/>, in place.</summary>
        public void FromRU(Region region, UnitTypeEnum unit, float dpiX, float dpiY)
        {
            using (System.Drawing.Drawing2D.Matrix m = new System.Drawing.Drawing2D.Matrix(
                (float)FromRU(1, unit, dpiX), 0, 0, (float)FromRU(1, unit, dpiY), 0, 0))
                region.Transform(m);
        }

        /// <summary>A length in <paramref name="unit"/> converted to the resolved unit.</summary>
        public double ToRU(double value, UnitTypeEnum unit, float dpi)
        {
            return Utils.ConvertUnits(value, unit, ResolvedUnit, dpi, CreationDpi);
        }

        /// <summary>The tags' values by name.</summary>
        public Dictionary<string, object> GetTags()
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            foreach (Tag t in _tags)
                d[t.Name] = t.Value;
            return d;
        }

        public void SetTags(Dictionary<string, object> tags)
        {
            foreach (KeyValuePair<string, object> p in tags)
            {
                Tag t = _tags[p.Key];
                if (t != null)
                    t.Value = p.Value;
            }
        }

        /// <summary>Whether a tag asks the user for its value.</summary>
        public bool HasEditableTags()
        {
            foreach (Tag t in _tags)
                if (t.InputParams != null)
                    return true;
            return false;
        }

        #endregion

        #region Files, printing

        public void Save(string fileName)
        {
            Save(fileName, SerializerBase.GetFormatFromFileName(fileName));
        }

        public void Save(string fileName, C1DocumentFormatEnum format)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                Save(fs, format);
        }

        public void Save(Stream stream)
        {
            Save(stream, C1DocumentFormatEnum.C1d);
        }

        public void Save(Stream stream, C1DocumentFormatEnum format)
        {
            CreateSerializer(format, (LongOperationEventHandler)null).Serialize(stream, this, format);
        }

        public void Load(string fileName)
        {
            Load(fileName, SerializerBase.GetFormatFromFileName(fileName));
        }

        public void Load(string fileName, C1DocumentFormatEnum format)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                Load(fs, format);
        }

        public void Load(Stream stream)
        {
            Load(stream, C1DocumentFormatEnum.C1d);
        }

        public void Load(Stream stream, C1DocumentFormatEnum format)
        {
            Clear();
            CreateSerializer(format, (LongOperationEventHandler)null).Deserialize(stream, this, format);
        }

        /// <summary>Prints the pages, generating the document first if it has none.</summary>
        public void Print(PrinterSettings printerSettings)
        {
            Print(printerSettings, null, false);
        }

        public void Print(PrinterSettings printerSettings, bool showProgress)
        {
            Print(printerSettings, null, showProgress);
        }

        public void Print(PrinterSettings printerSettings, PageSettings defaultPageSettings, bool showProgress)
        {
            if (_pageList.Count == 0)
                Generate();
            C1PrintManager pm = new C1PrintManager();
            pm.Document = this;
            pm.Print(printerSettings ?? new PrinterSettings(), defaultPageSettings);
        }

        #endregion

        #region Serialization

        /// <summary>A serializer of documents of this type; <paramref name="args"/> hold the type it reads back.</summary>
        public static SerializerBase CreateSerializer(C1DocumentFormatEnum format, object[] args)
        {
            Type rootType = args != null && args.Length > 0 && args[0] is Type ? (Type)args[0] : typeof(C1PrintDocument);
            return new Serializer(rootType);
        }

        public SerializerBase CreateSerializer(C1DocumentFormatEnum format, LongOperationEventHandler longOperation)
        {
            Serializer s = new Serializer(GetType());
            if (longOperation != null)
                s.LongOperation += longOperation;
            return s;
        }

        [XmlAttribute("Generated"), DefaultValue(false)]
        bool SerializeGenerated
        {
            get { return _pageList.Count > 0; }
            set { _wasGenerated = value; }
        }

        /// <summary>A document read back lays out its pages again, without events.</summary>
        internal void AfterLoad()
        {
            if (!_wasGenerated)
                return;
            _wasGenerated = false;
            bool doEvents = DoEvents;
            DoEvents = false;
            try
            {
                Layout();
            }
            finally
            {
                DoEvents = doEvents;
            }
        }

        #endregion

        /// <summary>Gathers the styles of a document's objects, each once.</summary>
        internal class StyleCollector
        {
            readonly List<Style> _styles = new List<Style>();

            public IList<Style> Styles { get { return _styles; } }

            public void Add(Style style)
            {
                if (!_styles.Contains(style))
                    _styles.Add(style);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _creationGraphics != null)
            {
                _creationGraphics.Dispose();
                _creationBitmap.Dispose();
                _creationGraphics = null;
            }
            base.Dispose(disposing);
        }
    }

    #region Pages

    public class C1PageCollection : ReadOnlyCollection<C1Page>
    {
        internal C1PageCollection(IList<C1Page> pages) : base(pages)
        {
        }
    }

    /// <summary>Parameters of drawing a page into a metafile.</summary>
    public class PageDrawParams
    {
    }

    /// <summary>A page of a generated document with what is drawn on it.</summary>
    public class C1Page
    {
        internal readonly List<PageItem> Items = new List<PageItem>();
        internal readonly List<RenderFragment> _fragments = new List<RenderFragment>();

        internal C1Page(C1PrintDocument document, int index, double width, double height, RectangleD body)
        {
            Document = document;
            Index = index;
            ResolvedPage = new ResolvedPage(this, width, height, body);
        }

        public C1PrintDocument Document { get; private set; }

        public int Index { get; private set; }

        /// <summary>Column of the page in the page arrangement.</summary>
        public int X { get { return 0; } }

        /// <summary>Row of the page in the page arrangement.</summary>
        public int Y { get { return Index; } }

        public ResolvedPage ResolvedPage { get; private set; }

        /// <summary>The page number shown: that of the multi-document the page is in, else its own.</summary>
        public int PageNo
        {
            get
            {
                if (Document.OwnerHandler != null)
                {
                    int n = Document.OwnerHandler.GetPageNo(this);
                    if (n != int.MinValue)
                        return n;
                }
                return Index + 1;
            }
        }

        /// <summary>The page count shown: the last page number of the multi-document run the page is in, else its document's.</summary>
        public int DocumentPageCount
        {
            get
            {
                if (Document.OwnerHandler != null)
                {
                    int n = Document.OwnerHandler.GetPageIndex(this);
                    if (n != int.MinValue)
                        return n;
                }
                return Document.Pages.Count;
            }
        }

        internal DocumentLocation GetLocation()
        {
            return new DocumentLocation(PageNo, Index, new RectangleD(0, 0, ResolvedPage.FullWidth, ResolvedPage.FullHeight),
                Document.ResolvedUnit, Document.CreationDpi);
        }

        /// <summary>The hyperlinks of the page, areas in the resolved unit; null when there are none.</summary>
        public C1HyperlinkInfoCollection GetHyperlinks()
        {
            C1HyperlinkInfoCollection result = null;
            foreach (RenderFragment f in _fragments)
            {
                C1Hyperlink h = f.RenderObject.Hyperlink;
                if (h == null)
                    continue;
                if (result == null)
                    result = new C1HyperlinkInfoCollection();
                C1HyperlinkInfo info = new C1HyperlinkInfo(h, h.LinkTarget);
                info.Areas.Add(new C1HyperlinkInfo.Area(Index, f.BoundsOnPage));
                result.Add(info);
            }
            return result;
        }

        /// <summary>The input controls on the page, in layout order.</summary>
        public IList<RenderInputFragment> GetInputFragments(bool visibleOnly)
        {
            List<RenderInputFragment> list = new List<RenderInputFragment>();
            foreach (RenderFragment f in _fragments)
                if (f is RenderInputFragment)
                    list.Add((RenderInputFragment)f);
            return list;
        }

        /// <summary>Draws the page on <paramref name="g"/>, whose world unit must be the point, from the page's top left.</summary>
        public void Draw(Graphics g)
        {
            System.Drawing.Drawing2D.GraphicsState state = g.Save();
            g.TranslateTransform((float)ResolvedPage.Body.Bounds.X, (float)ResolvedPage.Body.Bounds.Y);
            foreach (PageItem item in Items)
                item.Draw(g);
            g.Restore(state);
        }

        /// <summary>
        /// The page as a metafile (in points) recorded against <paramref name="referenceGraphics"/>,
        /// with comments for its anchors, hyperlinks and outline entries.
        /// </summary>
        public Metafile AsMetafile(Graphics referenceGraphics, PageDrawParams drawParams)
        {
            Metafile mf;
            IntPtr hdc = referenceGraphics.GetHdc();
            try
            {
                mf = new Metafile(hdc, new RectangleF(0, 0, (float)ResolvedPage.FullWidth, (float)ResolvedPage.FullHeight),
                    MetafileFrameUnit.Point, Document.EmfType);
            }
            finally
            {
                referenceGraphics.ReleaseHdc(hdc);
            }
            using (Graphics g = Graphics.FromImage(mf))
            {
                g.PageUnit = GraphicsUnit.Point;
                g.FillRectangle(Brushes.White, 0, 0, (float)ResolvedPage.FullWidth, (float)ResolvedPage.FullHeight);
                Draw(g);
                WriteLinkComments(g, g.DpiX / 72f, g.DpiY / 72f);
            }
            return mf;
        }

        /// <summary>The page drawn into a white bitmap at <paramref name="dpi"/>.</summary>
        public Bitmap AsImage(float dpi)
        {
            Bitmap b = new Bitmap(Math.Max(1, (int)Math.Round(ResolvedPage.FullWidth * dpi / 72)),
                Math.Max(1, (int)Math.Round(ResolvedPage.FullHeight * dpi / 72)));
            b.SetResolution(dpi, dpi);
            using (Graphics g = Graphics.FromImage(b))
            {
                g.Clear(Color.White);
                g.PageUnit = GraphicsUnit.Pixel;
                g.ScaleTransform(dpi / 72f, dpi / 72f);
                Draw(g);
            }
            return b;
        }

        void WriteLinkComments(Graphics g, float sx, float sy)
        {
            try
            {
                foreach (RenderFragment f in _fragments)
                {
                    Rectangle r = ToPixels(f.BoundsOnPage, sx, sy);
                    if (f._isFirst && f.RenderObject.HasAnchors)
                        foreach (C1Anchor a in f.RenderObject.Anchors)
                            g.AddMetafileComment(EmfParsingUtils.MakeComment(EmfCommentType.AnchorBegin, r, a.Name));
                    C1Hyperlink h = f.RenderObject.Hyperlink;
                    if (h == null)
                        continue;
                    if (h.LinkTarget is C1LinkTargetAnchor)
                        g.AddMetafileComment(EmfParsingUtils.MakeComment(EmfCommentType.BeginInternalHyperlink, r, ((C1LinkTargetAnchor)h.LinkTarget).AnchorName));
                    else if (h.LinkTarget is C1LinkTargetFile)
                    {
                        g.AddMetafileComment(EmfParsingUtils.MakeComment(EmfCommentType.BeginURI, r, ((C1LinkTargetFile)h.LinkTarget).FileName));
                        g.AddMetafileComment(EmfParsingUtils.MakeComment(EmfCommentType.EndHyperlink, Rectangle.Empty, string.Empty));
                    }
                }
                WriteOutlineComments(g, Document.Outlines, 1, sx, sy);
            }
            catch (NotImplementedException)
            {
                // The platform's GDI+ records no metafile comments (Mono): the page keeps its drawing only.
            }
        }

        void WriteOutlineComments(Graphics g, OutlineNodeCollection nodes, int level, float sx, float sy)
        {
            foreach (OutlineNode node in nodes)
            {
                DocumentLocation loc = node.LinkTarget == null ? null : node.LinkTarget.GetDocumentLocation(-1, Document);
                if (loc != null && loc.PageIndex == Index)
                    g.AddMetafileComment(EmfParsingUtils.MakeComment(EmfCommentType.OutlineEntry, ToPixels(loc.Bounds, sx, sy),
                        level.ToString(System.Globalization.CultureInfo.InvariantCulture) + "|" + node.Caption));
                if (node.HasChildren)
                    WriteOutlineComments(g, node.Children, level + 1, sx, sy);
            }
        }

        static Rectangle ToPixels(RectangleD r, float sx, float sy)
        {
            return new Rectangle((int)Math.Round(r.X * sx), (int)Math.Round(r.Y * sy),
                (int)Math.Round(r.Width * sx), (int)Math.Round(r.Height * sy));
        }
    }

    /// <summary>Something drawn on a page, in points.</summary>
    internal abstract class PageItem
    {
        public abstract void Draw(Graphics g);
    }

    internal class PageText : PageItem
    {
        readonly string _text;
        readonly Font _font;
        readonly Color _color, _back;
        readonly RectangleF _bounds;

        public PageText(string text, Font font, Color color, Color back, RectangleF bounds)
        {
            _text = text;
            _font = font;
            _color = color;
            _back = back;
            _bounds = bounds;
        }

        public override void Draw(Graphics g)
        {
            if (!_back.IsEmpty)
                using (Brush b = new SolidBrush(_back))
                    g.FillRectangle(b, _bounds);
            using (Brush b = new SolidBrush(_color))
                g.DrawString(_text, _font, b, _bounds.Location, StringFormat.GenericTypographic);
        }
    }

    /// <summary>A table cell or a button: a box (framed unless Framed is off) with lines of text.</summary>
    internal class PageCell : PageItem
    {
        readonly IList<string> _lines;
        readonly Font _font;
        readonly Color _color, _back;
        RectangleF _bounds;
        readonly float _padding, _lineHeight;

        public PageCell(IList<string> lines, Font font, float lineHeight, Color color, Color back, RectangleF bounds, float padding)
        {
            _lines = lines;
            _font = font;
            _lineHeight = lineHeight;
            _color = color;
            _back = back;
            _bounds = bounds;
            _padding = padding;
        }

        /// <summary>Ends the cell at <paramref name="bottom"/> (a page break in the rows it spans) and gives the cell going on from there: its frame and back (and its content where Copied), at <paramref name="top"/> over <paramref name="height"/>.</summary>
        internal PageCell Split(float bottom, float top, float height)
        {
            PageCell rest = Copied ? (PageCell)MemberwiseClone() : new PageCell(new string[0], _font, _lineHeight, _color, _back, _bounds, _padding) { Framed = Framed };
            rest._bounds = new RectangleF(_bounds.X, top, _bounds.Width, height);
            _bounds.Height = bottom - _bounds.Y;
            return rest;
        }

        /// <summary>Whether the parts Split gives show the cell's content again, each placed in its part as in the first.</summary>
        public bool Copied;

        /// <summary>An image drawn at the top of the cell, above the text lines or at their left (ImageLeft).</summary>
        public Image Image;
        public bool ImageLeft;

        /// <summary>Where the text lines sit across the cell: their left off its left (an image at their left there) and their width (0: on to its right edge), and how far below its top (or the image above them).</summary>
        public float TextLeft, TextWidth, TextTop;

        /// <summary>Where an image not at the left of the text sits across the cell, and down it when the cell shows no text.</summary>
        public StringAlignment ImageAlignHorz, ImageAlignVert;

        /// <summary>Where the text lines, and each further text, sit down the room below their top (as in TableCell.TextAlignVert).</summary>
        public StringAlignment TextAlignVert;

        /// <summary>Further texts, each at its own place (as in TableCell.Texts), and whether the cell is framed.</summary>
        public List<(string Text, double Left, double Width, double Top, StringAlignment Alignment, Font Font, Color Color)> Texts = new List<(string, double, double, double, StringAlignment, Font, Color)>();
        public bool Framed = true;

        /// <summary>Where the text lines sit across the cell (near, centered or far); they are cut at its edges.</summary>
        public StringAlignment Alignment;

        /// <summary>The size of an image in page units (points), at 96 dpi where it has no resolution (Mono's new bitmaps).</summary>
        public static SizeF ImageSize(Image image) => new SizeF(image.Width * 72f / (image.HorizontalResolution > 0 ? image.HorizontalResolution : 96),
            image.Height * 72f / (image.VerticalResolution > 0 ? image.VerticalResolution : 96));

        public override void Draw(Graphics g)
        {
            if (!_back.IsEmpty)
                using (Brush b = new SolidBrush(_back))
                    g.FillRectangle(b, _bounds);
            if (Framed)
                using (Pen p = new Pen(Color.Gray, 0.5f))
                    g.DrawRectangle(p, _bounds.X, _bounds.Y, _bounds.Width, _bounds.Height);
            SizeF image = Image == null ? SizeF.Empty : ImageSize(Image);
            // An alignment's room share: none near, half centered, all far.
            if (Image != null)
                g.DrawImage(Image, _bounds.X + _padding + (ImageLeft ? TextLeft : (int)ImageAlignHorz * (_bounds.Width - 2 * _padding - image.Width) / 2),
                    _bounds.Y + _padding + (ImageLeft || string.Concat(_lines).Length > 0 ? 0 : (int)ImageAlignVert * (_bounds.Height - 2 * _padding - image.Height) / 2), image.Width, image.Height);
            float left = TextLeft + (ImageLeft ? image.Width : 0), top = TextTop + (ImageLeft ? 0 : image.Height);
            float width = (TextWidth > 0 ? TextWidth : _bounds.Width - TextLeft) - (ImageLeft ? image.Width : 0);
            top += (int)TextAlignVert * (_bounds.Height - 2 * _padding - top - _lines.Count * _lineHeight) / 2;
            System.Drawing.Drawing2D.GraphicsState state = g.Save();
            g.IntersectClip(_bounds);
            using (SolidBrush b = new SolidBrush(_color))
            using (StringFormat format = new StringFormat(StringFormat.GenericTypographic) { Alignment = Alignment, FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip })
            {
                for (int i = 0; i < _lines.Count; i++)
                    g.DrawString(_lines[i], _font, b, new RectangleF(_bounds.X + _padding + left, _bounds.Y + _padding + top + i * _lineHeight,
                        width - 2 * _padding, _lineHeight), format);
                foreach (var t in Texts)
                {
                    b.Color = t.Color;
                    format.Alignment = t.Alignment;
                    // Each line on its own, as the cell's lines, so that each is aligned across.
                    string[] lines = t.Text.Split('\n');
                    float lineHeight = t.Font.GetHeight(72), textTop = (float)t.Top + (int)TextAlignVert * (_bounds.Height - 2 * _padding - (float)t.Top - lines.Length * lineHeight) / 2;
                    for (int i = 0; i < lines.Length; i++)
                        g.DrawString(lines[i], t.Font, b, new RectangleF(_bounds.X + _padding + (float)t.Left, _bounds.Y + _padding + textTop + i * lineHeight,
                            (float)(t.Width > 0 ? t.Width : _bounds.Width - t.Left) - 2 * _padding, lineHeight), format);
                }
            }
            g.Restore(state);
        }
    }

    /// <summary>State of one layout run: the page being filled and the position on it.</summary>
    internal class LayoutContext
    {
        readonly C1PrintDocument _doc;
        readonly double _width, _height;
        readonly RectangleD _body;
        readonly List<RenderObject> _open = new List<RenderObject>();
        readonly List<double> _openTop = new List<double>();
        readonly bool _pageTags;

        public LayoutContext(C1PrintDocument doc, double width, double height, RectangleD body)
        {
            _doc = doc;
            _width = width;
            _height = height;
            _body = body;
        }

        /// <summary>Lays out on <paramref name="page"/> from <paramref name="y"/> on, without page breaks, with its page tags: a page header or footer.</summary>
        public LayoutContext(C1PrintDocument doc, C1Page page, double y) : this(doc, 0, 0, new RectangleD(0, 0, 0, double.MaxValue))
        {
            Page = page;
            Y = y;
            _pageTags = true;
        }

        public Graphics Graphics { get { return _doc.CreationGraphics; } }
        public C1Page Page { get; private set; }
        public double Y { get; private set; }
        public double BodyHeight { get { return _body.Height; } }

        public void NewPage()
        {
            if (Page != null)
            {
                for (int i = 0; i < _open.Count; i++)
                {
                    Record(_open[i], _openTop[i], Y);
                    _openTop[i] = 0;
                }
                _doc.AddPage(Page);
            }
            Page = new C1Page(_doc, _doc.Pages.Count, _width, _height, _body);
            Y = 0;
        }

        /// <summary>Starts a new page when <paramref name="height"/> does not fit below the position.</summary>
        public void Reserve(double height)
        {
            if (Y > 0 && Y + height > _body.Height)
                NewPage();
        }

        public void Advance(double height)
        {
            Y += height;
        }

        public void Open(RenderObject ro)
        {
            _open.Add(ro);
            _openTop.Add(Y);
        }

        public void Close(RenderObject ro)
        {
            int i = _open.LastIndexOf(ro);
            Record(ro, _openTop[i], Y);
            _open.RemoveAt(i);
            _openTop.RemoveAt(i);
        }

        void Record(RenderObject ro, double top, double bottom)
        {
            ro._extents.Add(new KeyValuePair<C1Page, double[]>(Page, new[] { top, bottom }));
        }

        public void Finish()
        {
            _doc.AddPage(Page);
        }

        /// <summary>
        /// The font to lay out and draw with, sized in world units (points): built from the
        /// document's embedded font data where there is a match.
        /// </summary>
        public Font GetFont(Font font)
        {
            string key = font.Name + "|" + font.SizeInPoints + "|" + (int)font.Style;
            Font f;
            if (!_doc.m_configCache.TryGetValue(key, out f))
            {
                f = EmbeddedFontCollection.CreateFont(_doc.EmbeddedFonts, font.Name, font.SizeInPoints, font.Style, GraphicsUnit.World);
                _doc.m_configCache[key] = f;
            }
            return f;
        }

        /// <summary>Replaces "[name]" (in the document's tag brackets) with the value of the document's tag of that name, and in a page header or footer the page tags "[PageNo]" and "[PageCount]" with the page's number and count.</summary>
        public string ExpandTags(string text)
        {
            string open = _doc.TagOpenParen, close = _doc.TagCloseParen;
            if (text.IndexOf(open, StringComparison.Ordinal) < 0)
                return text;
            foreach (Tag t in _doc.Tags)
                text = text.Replace(open + t.Name + close, Convert.ToString(t.Value, System.Globalization.CultureInfo.CurrentCulture));
            if (_pageTags)
                text = text.Replace(open + "PageNo" + close, Page.PageNo.ToString()).Replace(open + "PageCount" + close, Page.DocumentPageCount.ToString());
            return text;
        }

        /// <summary>Splits text into lines no wider than <paramref name="width"/>, breaking at spaces and line breaks.</summary>
        public List<string> Wrap(string text, Font font, double width)
        {
            List<string> lines = new List<string>();
            foreach (string paragraph in text.Replace("\r\n", "\n").Split('\n'))
            {
                string line = string.Empty;
                foreach (string word in paragraph.Split(' '))
                {
                    string candidate = line.Length == 0 ? word : line + " " + word;
                    if (line.Length > 0 && Graphics.MeasureString(candidate, font, PointF.Empty, StringFormat.GenericTypographic).Width > width)
                    {
                        lines.Add(line);
                        line = word;
                    }
                    else
                        line = candidate;
                }
                lines.Add(line);
            }
            return lines;
        }
    }

    #endregion

    #region Page settings, info, tags

    public class PageLayout
    {
        [XmlElement("PageSettings"), C1TypeSerialization(C1TypeSerializationEnum.Content)] C1PageSettings _pageSettings = new C1PageSettings();

        /// <summary>What is laid out at the top and at the bottom of every page, in the body's width (not serialized).</summary>
        public RenderObject PageHeader { get; set; }
        public RenderObject PageFooter { get; set; }

        public C1PageSettings PageSettings
        {
            get { return _pageSettings; }
            set { _pageSettings = value ?? new C1PageSettings(); }
        }
    }

    /// <summary>Paper size, orientation and margins of a document's pages.</summary>
    public class C1PageSettings
    {
        [XmlElement("Width")] Unit _width = new Unit(850, UnitTypeEnum.HundredthsOfAnInch);
        [XmlElement("Height")] Unit _height = new Unit(1100, UnitTypeEnum.HundredthsOfAnInch);
        [XmlAttribute("Landscape"), DefaultValue(false)] bool _landscape;
        [XmlElement("LeftMargin")] Unit _left = new Unit(100, UnitTypeEnum.HundredthsOfAnInch);
        [XmlElement("TopMargin")] Unit _top = new Unit(100, UnitTypeEnum.HundredthsOfAnInch);
        [XmlElement("RightMargin")] Unit _right = new Unit(100, UnitTypeEnum.HundredthsOfAnInch);
        [XmlElement("BottomMargin")] Unit _bottom = new Unit(100, UnitTypeEnum.HundredthsOfAnInch);

        /// <summary>Letter paper, portrait, one-inch margins.</summary>
        public C1PageSettings()
        {
        }

        public C1PageSettings(PageSettings pageSettings) : this()
        {
            AssignFrom(pageSettings);
        }

        public static C1PageSettings CreateDefaultPageSettings()
        {
            return new C1PageSettings();
        }

        /// <summary>Paper width, portrait.</summary>
        public Unit Width { get { return _width; } set { _width = value; } }
        /// <summary>Paper height, portrait.</summary>
        public Unit Height { get { return _height; } set { _height = value; } }
        public bool Landscape { get { return _landscape; } set { _landscape = value; } }
        public Unit LeftMargin { get { return _left; } set { _left = value; } }
        public Unit TopMargin { get { return _top; } set { _top = value; } }
        public Unit RightMargin { get { return _right; } set { _right = value; } }
        public Unit BottomMargin { get { return _bottom; } set { _bottom = value; } }

        /// <summary>Width of the page as laid out (landscape turns the paper), in points.</summary>
        internal double PaperWidth
        {
            get { return (_landscape ? _height : _width).ConvertUnit(UnitTypeEnum.Point, 72); }
        }

        internal double PaperHeight
        {
            get { return (_landscape ? _width : _height).ConvertUnit(UnitTypeEnum.Point, 72); }
        }

        /// <summary>Takes paper, orientation and margins; without a printer to ask them of, the settings stay.</summary>
        public void AssignFrom(PageSettings ps)
        {
            if (ps == null)
                return;
            try
            {
                AssignFrom(ps.PaperSize, ps.Margins, ps.Landscape);
            }
            catch (InvalidPrinterException)
            {
            }
        }

        /// <summary>Takes the paper (its portrait size), the margins and the orientation.</summary>
        public void AssignFrom(PaperSize paper, Margins m, bool landscape)
        {
            _width = new Unit(paper.Width, UnitTypeEnum.HundredthsOfAnInch);
            _height = new Unit(paper.Height, UnitTypeEnum.HundredthsOfAnInch);
            _landscape = landscape;
            _left = new Unit(m.Left, UnitTypeEnum.HundredthsOfAnInch);
            _top = new Unit(m.Top, UnitTypeEnum.HundredthsOfAnInch);
            _right = new Unit(m.Right, UnitTypeEnum.HundredthsOfAnInch);
            _bottom = new Unit(m.Bottom, UnitTypeEnum.HundredthsOfAnInch);
        }

        public void AssignFrom(C1PageSettings source)
        {
            _width = source._width;
            _height = source._height;
            _landscape = source._landscape;
            _left = source._left;
            _top = source._top;
            _right = source._right;
            _bottom = source._bottom;
        }

        public PageSettings ToPageSettings(C1PrintDocument document)
        {
            return ToPageSettings(document, null);
        }

        public PageSettings ToPageSettings(C1PrintDocument document, PrinterSettings printerSettings)
        {
            PageSettings ps = printerSettings == null ? new PageSettings() : new PageSettings(printerSettings);
            ps.PaperSize = new PaperSize("Custom", Hundredths(_width), Hundredths(_height));
            ps.Landscape = _landscape;
            ps.Margins = new Margins(Hundredths(_left), Hundredths(_right), Hundredths(_top), Hundredths(_bottom));
            return ps;
        }

        static int Hundredths(Unit u)
        {
            return (int)Math.Round(u.ConvertUnit(UnitTypeEnum.HundredthsOfAnInch, 72));
        }

        /// <summary>Whether the two settings give the same page (to a hundredth of an inch).</summary>
        public bool Compare(C1PageSettings other)
        {
            return other != null && _landscape == other._landscape
                && Hundredths(_width) == Hundredths(other._width) && Hundredths(_height) == Hundredths(other._height)
                && Hundredths(_left) == Hundredths(other._left) && Hundredths(_top) == Hundredths(other._top)
                && Hundredths(_right) == Hundredths(other._right) && Hundredths(_bottom) == Hundredths(other._bottom);
        }
    }

    public class DocumentInfo
    {
        [XmlAttribute("Title")] string _title = string.Empty;

        public string Title
        {
            get { return _title; }
            set { _title = value ?? string.Empty; }
        }
    }

    /// <summary>A named value that "[name]" in the document's text is replaced with.</summary>
    public class Tag
    {
        [XmlAttribute("Name")] string _name;
        [XmlAttribute("Value")] string _value;
        object _objectValue;

        internal Tag()
        {
        }

        public Tag(string name, object value)
        {
            _name = name;
            Value = value;
        }

        public string Name { get { return _name; } }

        public object Value
        {
            get { return _objectValue ?? _value; }
            set
            {
                _objectValue = value;
                _value = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>How the tags dialog asks for the value; null when it does not.</summary>
        public TagInputParams InputParams { get; set; }
    }

    public class TagCollection : Collection<Tag>
    {
        /// <summary>The tag of that name, or null.</summary>
        public Tag this[string name]
        {
            get
            {
                foreach (Tag t in this)
                    if (t.Name == name)
                        return t;
                return null;
            }
        }
    }

    /// <summary>How a tag's value is asked for.</summary>
    public abstract class TagInputParams
    {
    }

    public class TagStringInputParams : TagInputParams
    {
    }

    public class TagDateTimeInputParams : TagInputParams
    {
    }

    public class TagBoolInputParams : TagInputParams
    {
    }

    public class TagNumericInputParams : TagInputParams
    {
    }

    public class TagListInputParams : TagInputParams
    {
    }

    /// <summary>A choice of a list tag.</summary>
    public class TagListInputParamsItem
    {
    }

    #endregion
}

namespace C1.FenleVel.Scripting
{
    /// <summary>What an expression in the document is evaluated against.</summary>
    public interface IScriptContext
    {
        C1PrintDocument Document { get; }
        C1Page Page { get; }
        C1.FenleVel.DataBinding.C1DataBinding GetActiveDataBinding();
        C1Hyperlink Hyperlink { get; }
        C1LinkTarget LinkTarget { get; }
    }

    public class ScriptingOptions
    {
        readonly System.Collections.Specialized.StringCollection _externalAssemblies = new System.Collections.Specialized.StringCollection();

        /// <summary>Assemblies the document's scripts may use.</summary>
        public System.Collections.Specialized.StringCollection ExternalAssemblies { get { return _externalAssemblies; } }
    }
}
