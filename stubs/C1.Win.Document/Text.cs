// Stand-in for the maker's document engine (C1.Win.Document): laid-out pages of text lines, text
// positions and ranges, hit testing, highlighted drawing through a DX graphics wrapper, text search
// (on a worker thread, as the real search manager runs) and printing of the pages with
// System.Drawing.Printing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Text;
using System.Threading;
using C1.Util.DX;
using C1.Util.DX.Direct2D;

namespace C1.Win.Document
{
    /// <summary>A piece of drawn content that can carry highlights (here: a text line).</summary>
    public abstract class RenderFragment { }

    public class DrawAttrs
    {
        public static readonly DrawAttrs Default = new DrawAttrs();
    }

    public class C1HighlightAttrs
    {
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
    }

    public class C1FragmentHighlight
    {
        public C1FragmentHighlight(C1DocumentRange range, C1HighlightAttrs attrs)
        {
            Range = range;
            Attrs = attrs;
        }

        public C1DocumentRange Range { get; }
        public C1HighlightAttrs Attrs { get; }
    }

    public interface IC1HighlightingManager
    {
        IList<C1FragmentHighlight> GetFragmentHighlight(RenderFragment fragment);
    }

    /// <summary>Drawing contexts and factories a page is drawn with.</summary>
    public class C1DXGraphics : IDisposable
    {
        public C1DXGraphics(DeviceContext context, DeviceContext renderTarget, RectF bounds, Factory factory, global::C1.Util.DX.DirectWrite.Factory writeFactory)
        {
            Context = context ?? renderTarget;
        }

        public C1DXGraphics(DeviceContext context, Factory factory, C1.Util.DX.WIC.ImagingFactory imagingFactory, Device device, global::C1.Util.DX.DirectWrite.Factory writeFactory)
        {
            Context = context;
        }

        public DeviceContext Context { get; private set; }
        public bool Printing { get; set; }

        public void InitContext(DeviceContext context) => Context = context;
        public void CleanUpContext() => Context = null;
        public void Dispose() => Context = null;
    }

    /// <summary>One line of text on a page: its words' places and each character's left edge.</summary>
    internal class C1TextLine : RenderFragment
    {
        internal readonly C1Page Page;
        internal readonly int Index, Offset;
        internal readonly string Text;
        internal readonly Font Font;
        internal readonly float X, Y, Height;
        internal readonly float[] CharX;
        internal readonly C1Hyperlink Hyperlink;

        internal C1TextLine(C1Page page, int index, int offset, string text, Font font, float x, float y, float height, C1Hyperlink link)
        {
            Page = page;
            Index = index;
            Offset = offset;
            Text = text;
            Font = font;
            X = x;
            Y = y;
            Height = height;
            Hyperlink = link;
            CharX = new float[text.Length + 1];
            for (int i = 1; i <= text.Length; i++)
            {
                int start = text.LastIndexOf(' ', i - 1) + 1;
                CharX[i] = start == i ? DocumentLayout.Measure(text.Substring(0, i), font)
                    : CharX[start] + DocumentLayout.Measure(text.Substring(start, i - start), font);
            }
        }

        internal float Width => CharX[Text.Length];

        internal C1DocumentTextPosition At(int ch) => new C1DocumentTextPosition(this, Math.Max(0, Math.Min(Text.Length, ch)));

        /// <summary>The character boundary nearest to x (page units).</summary>
        internal int CharAt(double x)
        {
            int best = 0;
            for (int i = 1; i < CharX.Length; i++)
                if (Math.Abs(X + CharX[i] - x) < Math.Abs(X + CharX[best] - x))
                    best = i;
            return best;
        }

        internal C1DocumentRange WordAt(int ch)
        {
            int s = Math.Min(ch, Text.Length), e = s;
            while (s > 0 && char.IsLetterOrDigit(Text[s - 1]))
                s--;
            while (e < Text.Length && char.IsLetterOrDigit(Text[e]))
                e++;
            return s == e ? null : new C1DocumentRange(At(s), At(e));
        }
    }

    public class C1Page
    {
        internal readonly C1DocumentSource Source;
        internal readonly List<C1TextLine> Lines = new List<C1TextLine>();

        internal C1Page(C1DocumentSource source, int index, float width, float height)
        {
            Source = source;
            PageIndex = index;
            Y = index;
            FullWidth = width;
            FullHeight = height;
        }

        public int PageIndex { get; }
        /// <summary>Column and row of the page in a wide layout (one column here).</summary>
        public int X { get; }
        public int Y { get; }
        public double FullWidth { get; }
        public double FullHeight { get; internal set; }
        public C1Document Document => Source.Document;

        internal C1DocumentTextPosition FirstPosition() => Lines.Count == 0 ? null : Lines[0].At(0);
        internal C1DocumentTextPosition LastPosition() => Lines.Count == 0 ? null : Lines[Lines.Count - 1].At(int.MaxValue);

        /// <summary>What is at the point (page units): the nearest text position, and the link over text.</summary>
        public HitTestInfo HitTest(double x, double y)
        {
            C1TextLine best = null;
            double dist = double.MaxValue;
            foreach (var line in Lines)
            {
                double d = y < line.Y ? line.Y - y : y > line.Y + line.Height ? y - line.Y - line.Height : 0;
                if (d < dist)
                {
                    dist = d;
                    best = line;
                }
            }
            if (best == null)
                return new HitTestInfo(this, null, false, null);
            bool inside = dist == 0 && x >= best.X && x <= best.X + best.Width;
            return new HitTestInfo(this, best.At(best.CharAt(x)), inside, inside ? best.Hyperlink : null);
        }

        /// <summary>Draws the lines that meet the clip (page units) at the origin, highlights below the text.</summary>
        public void Draw(C1DXGraphics graphics, Interop.Point origin, Interop.Rect? clip, IC1HighlightingManager highlighting, DrawAttrs attrs)
        {
            Graphics g = graphics.Context.Graphics;
            float ox = (float)origin.X, oy = (float)origin.Y;
            using (var format = new StringFormat(StringFormat.GenericTypographic) { FormatFlags = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap })
            {
                foreach (var line in Lines)
                {
                    if (clip.HasValue && (line.Y > clip.Value.Bottom || line.Y + line.Height < clip.Value.Y))
                        continue;
                    var highlights = highlighting?.GetFragmentHighlight(line);
                    if (highlights != null)
                    {
                        foreach (var h in highlights)
                        {
                            var r = h.Range?.GetFragmentRange(line);
                            if (r == null || h.Attrs.BackColor.A == 0)
                                continue;
                            using (var b = new SolidBrush(h.Attrs.BackColor))
                                g.FillRectangle(b, ox + line.X + line.CharX[r.Start.Char], oy + line.Y, line.CharX[r.End.Char] - line.CharX[r.Start.Char], line.Height);
                        }
                    }
                    float ty = oy + line.Y + (line.Height - line.Font.GetHeight()) / 2f;
                    using (var b = new SolidBrush(line.Hyperlink != null ? Color.Blue : Color.Black))
                    {
                        int start = 0;
                        foreach (string word in line.Text.Split(' '))
                        {
                            if (word.Length > 0)
                                g.DrawString(word, line.Font, b, ox + line.X + line.CharX[start], ty, format);
                            start += word.Length + 1;
                        }
                        if (line.Hyperlink != null)
                            using (var pen = new Pen(Color.Blue))
                                g.DrawLine(pen, ox + line.X, ty + line.Font.GetHeight(), ox + line.X + line.Width, ty + line.Font.GetHeight());
                    }
                }
            }
        }
    }

    public class C1PageCoords
    {
        internal C1PageCoords(Interop.Point min, Interop.Point max)
        {
            Min = min;
            Max = max;
        }

        public Interop.Point Min { get; }
        public Interop.Point Max { get; }
        public RectangleF GetBounds() => RectangleF.FromLTRB((float)Min.X, (float)Min.Y, (float)Max.X, (float)Max.Y);
    }

    /// <summary>A place between two characters of a line.</summary>
    public class C1DocumentTextPosition
    {
        internal readonly C1TextLine Line;
        internal readonly int Char;

        internal C1DocumentTextPosition(C1TextLine line, int ch)
        {
            Line = line;
            Char = ch;
        }

        internal int Offset => Line.Offset + Char;
        public C1Page Page => Line.Page;

        /// <summary>The box of the character after the position (page units).</summary>
        public C1PageCoords PageCoords => new C1PageCoords(new Interop.Point(Line.X + Line.CharX[Char], Line.Y),
            new Interop.Point(Line.X + Line.CharX[Math.Min(Char + 1, Line.Text.Length)], Line.Y + Line.Height));
    }

    /// <summary>The text between two positions.</summary>
    public class C1DocumentRange
    {
        internal C1DocumentRange(C1DocumentTextPosition start, C1DocumentTextPosition end)
        {
            Start = start;
            End = end;
        }

        internal C1DocumentTextPosition Start { get; }
        internal C1DocumentTextPosition End { get; }

        internal static C1DocumentRange Create(C1DocumentTextPosition a, C1DocumentTextPosition b)
        {
            if (a == null || b == null)
                return null;
            return a.Offset <= b.Offset ? new C1DocumentRange(a, b) : new C1DocumentRange(b, a);
        }

        public void GetPositions(out C1DocumentTextPosition start, out C1DocumentTextPosition end)
        {
            start = Start;
            end = End;
        }

        /// <summary>The part of the range on the fragment (a line), or null.</summary>
        public C1DocumentRange GetFragmentRange(RenderFragment fragment)
        {
            var line = fragment as C1TextLine;
            if (line == null)
                return null;
            int s = Math.Max(Start.Offset, line.Offset), e = Math.Min(End.Offset, line.Offset + line.Text.Length);
            return s >= e ? null : new C1DocumentRange(line.At(s - line.Offset), line.At(e - line.Offset));
        }

        /// <summary>The text, lines separated by line breaks.</summary>
        public string GetText()
        {
            var sb = new StringBuilder();
            bool first = true;
            var pages = Start.Page.Source.Pages;
            for (int p = Start.Page.PageIndex; p <= End.Page.PageIndex && p < pages.Count; p++)
            {
                foreach (var line in pages[p].Lines)
                {
                    if (line.Offset + line.Text.Length < Start.Offset || line.Offset > End.Offset)
                        continue;
                    int s = Math.Max(0, Start.Offset - line.Offset), e = Math.Min(line.Text.Length, End.Offset - line.Offset);
                    if (!first)
                        sb.Append("\r\n");
                    first = false;
                    sb.Append(line.Text, s, Math.Max(0, e - s));
                }
            }
            return sb.ToString();
        }
    }

    public class HitTestInfo
    {
        private readonly C1Page page;

        internal HitTestInfo(C1Page page, C1DocumentTextPosition position, bool insideText, C1Hyperlink link)
        {
            this.page = page;
            TextPosition = position;
            IsInsideText = insideText;
            Hyperlink = link;
        }

        public C1DocumentTextPosition TextPosition { get; }
        public bool IsInsideText { get; }
        public C1Hyperlink Hyperlink { get; }
        public string ToolTip => Hyperlink?.StatusText;

        /// <summary>Same link on the same page, or (without a link) the same line.</summary>
        public bool IsSameArea(HitTestInfo other) => other != null && other.page == page && other.Hyperlink == Hyperlink
            && (Hyperlink != null || other.TextPosition?.Line == TextPosition?.Line);
    }

    public enum SearchScope { AllPages, AllColumnPages, CurrentPage }

    public class C1FindTextParams
    {
        public C1FindTextParams(string text, bool wholeWord, bool matchCase)
        {
            Text = text;
            WholeWord = wholeWord;
            MatchCase = matchCase;
        }

        public string Text { get; }
        public bool WholeWord { get; }
        public bool MatchCase { get; }
    }

    public class C1FoundPosition
    {
        internal C1FoundPosition(C1DocumentRange range)
        {
            Range = range;
        }

        internal C1DocumentRange Range { get; }
        public C1Page GetPage() => Range.Start.Page;
        public C1DocumentTextPosition GetStart() => Range.Start;
        public C1DocumentTextPosition GetEnd() => Range.End;
    }

    /// <summary>
    /// Finds the text in the pages of the scope on a worker thread and reports the match asked for
    /// (first from a page, next or previous, wrapping round) through FindActionCompleted.
    /// </summary>
    public class C1TextSearchManager : IDisposable
    {
        private readonly C1DocumentSource source;
        private List<C1FoundPosition> found = new List<C1FoundPosition>();
        private volatile bool searching;

        public C1TextSearchManager(C1DocumentSource source)
        {
            this.source = source;
        }

        public event EventHandler<FindActionCompletedEventArgs> FindActionCompleted;

        public C1FoundPosition ActiveFoundPosition { get; set; }
        public bool IsSearching() => searching;
        public bool HasFoundPositions() => found.Count > 0;

        public void Reset()
        {
            found = new List<C1FoundPosition>();
            ActiveFoundPosition = null;
        }

        private void Run(Func<C1FoundPosition> find)
        {
            searching = true;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                C1FoundPosition result = null;
                Exception error = null;
                try { result = find(); }
                catch (Exception ex) { error = ex; }
                searching = false;
                FindActionCompleted?.Invoke(this, new FindActionCompletedEventArgs(result, error, false));
            });
        }

        public void FindStartAsync(int pageIndex, SearchScope scope, C1FindTextParams parameters, bool reserved)
        {
            Run(() =>
            {
                var list = new List<C1FoundPosition>();
                var pages = source.Pages;
                for (int p = 0; p < pages.Count; p++)
                    if (scope != SearchScope.CurrentPage || p == pageIndex)
                        foreach (var line in pages[p].Lines)
                            Find(line, parameters, list);
                found = list;
                return list.Find(f => f.GetPage().PageIndex >= pageIndex) ?? (list.Count > 0 ? list[0] : null);
            });
        }

        public void FindNextAsync(C1FoundPosition from, bool reserved) => Run(() => Step(from, 1));

        public void FindPreviousAsync(C1FoundPosition from, bool reserved) => Run(() => Step(from, -1));

        private C1FoundPosition Step(C1FoundPosition from, int direction)
        {
            var list = found;
            if (list.Count == 0)
                return null;
            int i = list.IndexOf(from);
            if (i < 0)
                return direction > 0 ? list[0] : list[list.Count - 1];
            return list[(i + direction + list.Count) % list.Count];
        }

        private static void Find(C1TextLine line, C1FindTextParams p, List<C1FoundPosition> list)
        {
            var cmp = p.MatchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            for (int i = line.Text.IndexOf(p.Text, cmp); i >= 0; i = line.Text.IndexOf(p.Text, i + 1, cmp))
            {
                int e = i + p.Text.Length;
                if (p.WholeWord && (i > 0 && char.IsLetterOrDigit(line.Text[i - 1]) || e < line.Text.Length && char.IsLetterOrDigit(line.Text[e])))
                    continue;
                list.Add(new C1FoundPosition(new C1DocumentRange(line.At(i), line.At(e))));
            }
        }

        /// <summary>Adds the matches on the fragment: the active one with the current attributes.</summary>
        public void GetFragmentHighligh(IList<C1FragmentHighlight> highlights, RenderFragment fragment, C1HighlightAttrs normal, C1HighlightAttrs current)
        {
            foreach (var f in found)
            {
                var r = f.Range.GetFragmentRange(fragment);
                if (r != null)
                    highlights.Add(new C1FragmentHighlight(r, f == ActiveFoundPosition ? current : normal));
            }
        }

        public void Dispose() => Reset();
    }

    /// <summary>Prints the pages of the range on the printer of the options.</summary>
    public abstract class C1PrintManager
    {
        public C1DocumentSource DocumentSource { get; set; }
        public C1PrintOptions Options { get; set; }

        public virtual void Print()
        {
            var o = Options ?? new C1PrintOptions();
            int page = (o.OutputRange?.FromPage ?? 1) - 1, last = (o.OutputRange?.ToPage ?? DocumentSource.PageCount) - 1;
            using (var doc = new PrintDocument())
            {
                if (o.PrinterSettings != null)
                    doc.PrinterSettings = o.PrinterSettings;
                if (o.PageSettings != null)
                    doc.DefaultPageSettings = o.PageSettings;
                doc.DocumentName = o.PrintJobName ?? DocumentSource.DocumentName ?? string.Empty;
                doc.PrintPage += (s, e) =>
                {
                    // Page units (1/96 in) to points, which the printer's graphics scale on any platform.
                    e.Graphics.PageUnit = GraphicsUnit.Point;
                    using (var dc = new DeviceContext(e.Graphics) { Transform = Matrix3x2.Scale(72f / 96f) })
                        DocumentSource.GetPage(page).Draw(new C1DXGraphics(dc, null, null, null, null) { Printing = true }, new Interop.Point(), null, null, DrawAttrs.Default);
                    e.HasMorePages = ++page <= last;
                };
                doc.Print();
            }
        }
    }

    public class C1DXPrintManager : C1PrintManager { }

    public class C1MetafilePrintManager : C1PrintManager { }
}
