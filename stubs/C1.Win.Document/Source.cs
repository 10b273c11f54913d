// Stand-in for the maker's document source (C1.Win.Document.C1DocumentSource). Its content is a
// list of paragraphs (text, an optional outline level, bookmark and hyperlink); Generate puts the
// parameter values in place of {Name}, lays the words out into lines and pages of PageSettings'
// size (or one long page when not paginated), builds the outline tree from the headings and
// raises the busy, page-count, pages-loaded and progress events as it goes.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Threading;

namespace C1.Win.Document
{
    public class DocumentParagraph
    {
        public DocumentParagraph(string text, int outlineLevel = -1)
        {
            Text = text;
            OutlineLevel = outlineLevel;
        }

        public string Text { get; set; }
        /// <summary>0 and up: a heading with an outline entry at that level; -1: body text.</summary>
        public int OutlineLevel { get; set; }
        public string Bookmark { get; set; }
        public C1Hyperlink Hyperlink { get; set; }
    }

    public class C1DocumentSource : Component
    {
        private List<C1Page> pages = new List<C1Page>();
        private C1PageSettings pageSettings = new C1PageSettings();
        private bool paginated = true;
        private object context;
        private readonly Dictionary<string, C1BookmarkPosition> bookmarks = new Dictionary<string, C1BookmarkPosition>();

        public C1DocumentSource()
        {
            Parameters = new ParameterCollection(this);
        }

        public List<DocumentParagraph> Paragraphs { get; } = new List<DocumentParagraph>();
        public ParameterCollection Parameters { get; }
        public string DocumentName { get; set; }
        public C1PrintOptions DefaultPrintOptions { get; } = new C1PrintOptions();
        public DocumentFeatures Features { get; } = new DocumentFeatures();
        public C1Document Document { get; private set; } = new C1Document();
        public bool Dirty { get; set; } = true;
        public bool IsDisposed { get; private set; }
        public C1DocumentSourceBusyState BusyState { get; private set; }
        public bool IsBusy => BusyState != C1DocumentSourceBusyState.NotBusy;
        public int PageCount => pages.Count;

        public bool Paginated
        {
            get => paginated;
            set
            {
                if (paginated != value)
                {
                    paginated = value;
                    Dirty = true;
                }
            }
        }

        /// <summary>A copy; assigning one makes the document dirty.</summary>
        public C1PageSettings PageSettings
        {
            get => pageSettings.Clone();
            set
            {
                pageSettings = value.Clone();
                Dirty = true;
            }
        }

        public event EventHandler PageCountChanged;
        public event EventHandler<PagesLoadedEventArgs> PagesLoaded;
        public event EventHandler BusyStateChanged;
        public event LongOperationEventHandler LongOperation;
        public event AsyncCompletedEventHandler GenerateCompleted;
        public event EventHandler<ExecuteActionCompletedEventArgs> ExecuteActionCompleted;
        public event EventHandler<ExportCompletedEventArgs> ExportCompleted;

        public C1Page GetPage(int index) => pages[index];

        internal List<C1Page> Pages => pages;

        /// <summary>Missing, blank and unlisted values of parameters that need one.</summary>
        public List<ParameterError> ValidateParameters()
        {
            var errors = new List<ParameterError>();
            foreach (var p in Parameters)
            {
                if (p.Value == null)
                {
                    if (!p.Nullable)
                        errors.Add(new ParameterError(p, "A value for '" + (p.Prompt ?? p.Name) + "' is required."));
                }
                else if (p.DataType == ParameterType.String && !p.AllowBlank && p.Value is string s && s.Length == 0)
                    errors.Add(new ParameterError(p, "'" + (p.Prompt ?? p.Name) + "' cannot be blank."));
                else if (p.AllowedValues != null && !p.MultiValue && !p.AllowedValues.Exists(v => Equals(v.Value, p.Value)))
                    errors.Add(new ParameterError(p, "'" + p.Value + "' is not an allowed value."));
            }
            return errors;
        }

        public object GetContext() => context;

        public void SetContext(object value)
        {
            context = value;
            Dirty = true;
        }

        /// <summary>Lays the document out again, on this thread.</summary>
        public void Generate()
        {
            if (IsBusy)
                throw new InvalidOperationException("The document is being generated.");
            var errors = ValidateParameters();
            if (errors.Count > 0)
                throw new InvalidOperationException(errors[0].ErrorMessage);
            SetBusy(C1DocumentSourceBusyState.Generating);
            try
            {
                if (pages.Count > 0)
                {
                    pages = new List<C1Page>();
                    PageCountChanged?.Invoke(this, EventArgs.Empty);
                }
                bookmarks.Clear();
                var laidOut = new DocumentLayout(this, pageSettings, paginated).Run(Paragraphs, bookmarks, out C1Document document);
                Document = document;
                for (int i = 0; i < laidOut.Count; i++)
                {
                    var progress = new LongOperationEventArgs((i + 1) / (double)laidOut.Count, true);
                    LongOperation?.Invoke(this, progress);
                    if (progress.Cancel)
                        break;
                    pages.Add(laidOut[i]);
                    PageCountChanged?.Invoke(this, EventArgs.Empty);
                }
                PagesLoaded?.Invoke(this, new PagesLoadedEventArgs(0, pages.Count));
                Dirty = false;
            }
            finally
            {
                SetBusy(C1DocumentSourceBusyState.NotBusy);
            }
        }

        /// <summary>Generates on a worker thread; the events come from that thread.</summary>
        public void GenerateAsync()
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                Exception error = null;
                try { Generate(); }
                catch (Exception ex) { error = ex; }
                GenerateCompleted?.Invoke(this, new AsyncCompletedEventArgs(error, false, null));
            });
        }

        private void SetBusy(C1DocumentSourceBusyState state)
        {
            BusyState = state;
            BusyStateChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Where a link leads: a bookmark's paragraph or the top of a page; null when unknown.</summary>
        public C1BookmarkPosition GetLinkTargetPosition(C1LinkTargetBase target)
        {
            if (target is C1LinkTargetPage page && page.PageIndex >= 0 && page.PageIndex < pages.Count)
                return new C1BookmarkPosition(page.PageIndex, new Interop.Rect(0, 0, pages[page.PageIndex].FullWidth, 1));
            if (target is C1LinkTarget link && link.Bookmark != null && bookmarks.TryGetValue(link.Bookmark, out C1BookmarkPosition pos))
                return pos;
            return null;
        }

        /// <summary>Runs a link's action: an action that is itself a link target is followed.</summary>
        public C1BookmarkPosition ExecuteAction(object action)
        {
            var target = action as C1LinkTargetBase;
            if (target == null)
                throw new NotSupportedException("This document has no actions of type " + action.GetType().Name + ".");
            return GetLinkTargetPosition(target);
        }

        public C1DocumentRange GetWholeDocumentRange(C1DXGraphics graphics) =>
            pages.Count == 0 ? null : C1DocumentRange.Create(pages[0].FirstPosition(), pages[pages.Count - 1].LastPosition());

        public C1DocumentRange GetPageDocumentRange(C1Page page, C1DXGraphics graphics) =>
            C1DocumentRange.Create(page.FirstPosition(), page.LastPosition());

        public C1DocumentRange GetWordDocumentRange(C1DocumentTextPosition position, C1DXGraphics graphics) => position?.Line.WordAt(position.Char);

        public C1DocumentRange GetDocumentRange(C1DocumentTextPosition a, C1DocumentTextPosition b, C1DXGraphics graphics) => C1DocumentRange.Create(a, b);

        protected override void Dispose(bool disposing)
        {
            IsDisposed = true;
            base.Dispose(disposing);
        }

        internal string Substitute(string text)
        {
            foreach (var p in Parameters)
            {
                string value = p.Value is object[] arr ? string.Join(", ", arr)
                    : p.DataType == ParameterType.Date && p.Value is DateTime d ? d.ToShortDateString() : Convert.ToString(p.Value, CultureInfo.CurrentCulture);
                text = text.Replace("{" + p.Name + "}", value);
            }
            return text;
        }
    }

    /// <summary>Words into lines, lines into pages.</summary>
    internal class DocumentLayout
    {
        private static readonly Graphics measure = Graphics.FromImage(new System.Drawing.Bitmap(1, 1));
        private static readonly Dictionary<string, float> widths = new Dictionary<string, float>();
        private readonly C1DocumentSource source;
        private readonly float width, height, left, top, right, bottom;
        private readonly bool paginated;
        private readonly List<C1Page> pages = new List<C1Page>();
        private C1Page page;
        private float y;
        private int offset;

        internal DocumentLayout(C1DocumentSource source, C1PageSettings settings, bool paginated)
        {
            this.source = source;
            width = (float)Unit.Convert(settings.Width.Value, UnitTypeEnum.Inch, UnitTypeEnum.Document);
            height = (float)Unit.Convert(settings.Height.Value, UnitTypeEnum.Inch, UnitTypeEnum.Document);
            float Doc(double inches) => (float)Unit.Convert(inches, UnitTypeEnum.Inch, UnitTypeEnum.Document);
            (left, top, right, bottom) = (Doc(settings.Margin), Doc(settings.TopMargin), Doc(settings.RightMargin), Doc(settings.BottomMargin));
            this.paginated = paginated;
        }

        internal static Font FontFor(int outlineLevel) => outlineLevel < 0
            ? new Font(FontFamily.GenericSansSerif, 14.67f, FontStyle.Regular, GraphicsUnit.Pixel)
            : new Font(FontFamily.GenericSansSerif, outlineLevel == 0 ? 24f : outlineLevel == 1 ? 18.67f : 16f, FontStyle.Bold, GraphicsUnit.Pixel);

        /// <summary>Width of a piece of text in the font (typographic, trailing spaces counted).</summary>
        internal static float Measure(string text, Font font)
        {
            string key = font.Size + (font.Bold ? "b" : "") + "|" + text;
            lock (widths)
            {
                if (!widths.TryGetValue(key, out float w))
                {
                    using (var f = new StringFormat(StringFormat.GenericTypographic) { FormatFlags = StringFormatFlags.MeasureTrailingSpaces })
                        w = measure.MeasureString(text, font, new PointF(), f).Width;
                    widths[key] = w;
                }
                return w;
            }
        }

        private void NewPage()
        {
            page = new C1Page(source, pages.Count, width, paginated ? height : 0f);
            pages.Add(page);
            y = top;
        }

        internal List<C1Page> Run(List<DocumentParagraph> paragraphs, Dictionary<string, C1BookmarkPosition> bookmarks, out C1Document document)
        {
            document = new C1Document();
            var parents = new List<OutlineNode>();
            NewPage();
            int heading = 0;
            foreach (var para in paragraphs)
            {
                var font = FontFor(para.OutlineLevel);
                float lineHeight = font.GetHeight() * 1.25f;
                string text = source.Substitute(para.Text ?? string.Empty);
                string[] words = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                C1TextLine first = null;
                int i = 0;
                do
                {
                    // As many words as fit the width between the margins, at least one.
                    string line = words.Length == 0 ? string.Empty : words[i++];
                    while (i < words.Length && Measure(line + " " + words[i], font) <= width - left - right)
                        line += " " + words[i++];
                    if (paginated && y + lineHeight > height - bottom && page.Lines.Count > 0)
                        NewPage();
                    var tl = new C1TextLine(page, page.Lines.Count, offset, line, font, left, y, lineHeight, para.Hyperlink);
                    page.Lines.Add(tl);
                    offset += line.Length + 1;
                    y += lineHeight;
                    first = first ?? tl;
                }
                while (i < words.Length);
                y += lineHeight * 0.4f;
                var pos = new C1BookmarkPosition(first.Page.PageIndex, new Interop.Rect(first.X, first.Y, first.Width, first.Height));
                if (para.Bookmark != null)
                    bookmarks[para.Bookmark] = pos;
                if (para.OutlineLevel >= 0)
                {
                    string id = "\u0001outline" + heading++;
                    bookmarks[id] = pos;
                    var node = new OutlineNode(text, new C1LinkTarget(id));
                    int level = Math.Min(para.OutlineLevel, parents.Count);
                    parents.RemoveRange(level, parents.Count - level);
                    (level == 0 ? document.Outlines : parents[level - 1].Children).Add(node);
                    parents.Add(node);
                }
            }
            if (!paginated)
                page.FullHeight = y + bottom;
            return pages;
        }
    }
}
