// Stand-in for the C1.FenleVelClient print-document object model (the maker's print engine, outside
// the parts): the members part 021's grid print renderer calls. It holds the document the renderer
// builds (body tables, cells, texts, images, styles, page settings) and hands its tables on as cell
// texts, images (at the left of the text or above it, placed by their alignment), text alignments and places
// (left padding included), an area's further texts at their own places, fonts, colours, wrapping, column and
// row spans, column widths, page-header and page-footer rows, and its paper and margins (021 lays them out into pages with part 006's print
// document, the page header and footer too); it is no layout engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace C1.FenleVelClient
{
    public enum UnitTypeEnum { Document, InHs, Pixel, Point, Inch, Mm }
    public enum AlignHorzEnum { Left, Center, Right, Justify }
    public enum AlignVertEnum { Top, Center, Bottom }
    public enum ImageAlignHorzEnum { Left, Center, Right }
    public enum ImageAlignVertEnum { Top, Center, Bottom }
    public enum SplitBehaviorEnum { Never, SplitIfNeeded }
    public enum VisibilityEnum { Visible, Collapse }
    public enum MeasurementDeviceEnum { Screen, Printer }
    public enum CellSplitBehaviorEnum { Split, Copy }
    public enum DimensionEnum { Width, Height }
    public enum PageBreakBehaviorEnum { Auto, PreferredBreak, MustBreak }
    public enum ReferenceEnum { Self, Parent }
    public enum StackingRulesEnum { BlockTopToBottom, BlockLeftToRight }
    public enum StretchTableEnum { None, AllVectors, LastVectorOnPage }
    public enum WrapEnum { Wrap, NoWrap }

    /// <summary>A length: a number with a unit, or an expression such as "100%parent" or "auto".</summary>
    public struct Unit
    {
        public static readonly Unit Auto = new Unit("auto");

        public Unit(string expression) : this()
        {
            Expression = expression;
        }

        public Unit(double value, UnitTypeEnum units) : this()
        {
            Value = value;
            Units = units;
        }

        public Unit(double percent, ReferenceEnum reference, DimensionEnum dimension) : this()
        {
            Value = percent;
            Expression = percent.ToString(CultureInfo.InvariantCulture) + "%";
        }

        public double Value { get; }
        public UnitTypeEnum Units { get; }
        public string Expression { get; }
        public bool IsAuto => Expression == "auto";

        public static explicit operator Unit(int value) => new Unit(value, UnitTypeEnum.Document);
        public static explicit operator Unit(string expression) => new Unit(expression);

        public override string ToString() => Expression ?? Value.ToString(CultureInfo.InvariantCulture);

        /// <summary>The length in points (0 for auto): a percent is of <paramref name="whole"/> points, a document unit ("doc") 1/300 inch.</summary>
        internal double Points(double whole)
        {
            if (Expression == null)
                return Value * 72 / (Units == UnitTypeEnum.InHs ? 100 : Units == UnitTypeEnum.Pixel ? 96 : Units == UnitTypeEnum.Point ? 72
                    : Units == UnitTypeEnum.Inch ? 1 : Units == UnitTypeEnum.Mm ? 25.4 : 300);
            Match m = Regex.Match(Expression, @"^([0-9.]+)(%|doc)");
            return m.Success ? double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) * (m.Groups[2].Value == "%" ? whole / 100 : 72.0 / 300) : 0;
        }
    }

    /// <summary>A line width and color (Empty draws nothing).</summary>
    public class LineDef
    {
        public static readonly LineDef Default = new LineDef("1pt", Color.Black);
        public static readonly LineDef Empty = new LineDef("0pt", Color.Empty);

        public LineDef(string width, Color color)
        {
            Width = width;
            Color = color;
        }

        public LineDef(Unit width, Color color) : this(width.ToString(), color)
        {
        }

        public string Width { get; }
        public Color Color { get; }
    }

    public class Sides<T>
    {
        public T Left, Top, Right, Bottom;
        public T All { set { Left = Top = Right = Bottom = value; } }
    }

    /// <summary>How an image is placed in its area.</summary>
    public struct ImageAlign
    {
        public ImageAlignHorzEnum AlignHorz;
        public ImageAlignVertEnum AlignVert;
        public bool BestFit;
        public bool KeepAspectRatio;
        public bool StretchHorz;
        public bool StretchVert;
        public bool TileHorz;
        public bool TileVert;
    }

    /// <summary>Appearance of a render object; a value not set is read from the parent style.</summary>
    public class Style
    {
        private readonly Hashtable values = new Hashtable();
        internal Style Parent;

        private object Get(string key) => values.ContainsKey(key) ? values[key] : Parent?.Get(key);
        private void Set(string key, object value) => values[key] = value;
        /// <summary>The value this style sets itself, or null.</summary>
        internal object Own(string key) => values[key];

        public Color BackColor { get => (Color)(Get("BackColor") ?? Color.Empty); set => Set("BackColor", value); }
        public Color TextColor { get => (Color)(Get("TextColor") ?? Color.Black); set => Set("TextColor", value); }
        public Font Font { get => (Font)(Get("Font") ?? SystemFonts.DefaultFont); set => Set("Font", value); }
        public Image BackgroundImage { get => (Image)Get("BackgroundImage"); set => Set("BackgroundImage", value); }
        public AlignHorzEnum TextAlignHorz { get => (AlignHorzEnum)(Get("TextAlignHorz") ?? AlignHorzEnum.Left); set => Set("TextAlignHorz", value); }
        public AlignVertEnum TextAlignVert { get => (AlignVertEnum)(Get("TextAlignVert") ?? AlignVertEnum.Top); set => Set("TextAlignVert", value); }
        public bool WordWrap { get => (bool)(Get("WordWrap") ?? true); set => Set("WordWrap", value); }
        public ImageAlign ImageAlign { get; set; }
        public ImageAlign BackgroundImageAlign;
        public Sides<LineDef> Borders { get; } = new Sides<LineDef>();
        public Sides<LineDef> GridLines { get; } = new Sides<LineDef>();
        public Sides<Unit> Padding { get; } = new Sides<Unit>();

        /// <summary>The value of a style property (27 font, 29 text color, 47 back color) as the owner sees it.</summary>
        public static object GetPropValue(Style style, IStyleOwner owner, int propId, object defaultValue)
        {
            string key = propId == 27 ? "Font" : propId == 29 ? "TextColor" : propId == 47 ? "BackColor" : null;
            if (key == null)
                return defaultValue;
            object v = style.Get(key);
            if (v == null && owner != null && owner.HasStyle)
                v = owner.Style.Get(key);
            if (v != null)
                return v;
            return key == "BackColor" ? Color.Empty : key == "TextColor" ? (object)Color.Black : SystemFonts.DefaultFont;
        }
    }

    public interface IStyleOwner
    {
        bool HasStyle { get; }
        Style Style { get; }
    }

    /// <summary>Base of everything placed in the document.</summary>
    public class RenderObject : IStyleOwner
    {
        public Style Style { get; } = new Style();
        public bool HasStyle => true;
        /// <summary>Left, top, width and height.</summary>
        public Unit X, Y, Width, Height;
        /// <summary>How the object splits sideways across pages (when wider than the page).</summary>
        public SplitBehaviorEnum SplitHorzBehavior;
        /// <summary>Visibility.</summary>
        public VisibilityEnum Visibility;
        public string Name { get; set; }

        /// <summary>The text the object shows when printed as a plain page.</summary>
        internal virtual string PlainText => string.Empty;
        /// <summary>The image the object shows when printed as a plain page in a document (its dictionary images), or null.</summary>
        internal virtual Image PlainImage(C1PrintDocument document) => null;
        /// <summary>How the object's text is aligned across it when printed as a plain page.</summary>
        internal virtual StringAlignment PlainAlign => Style.TextAlignHorz == AlignHorzEnum.Right ? StringAlignment.Far
            : Style.TextAlignHorz == AlignHorzEnum.Center ? StringAlignment.Center : StringAlignment.Near;
        /// <summary>How the object's text is aligned down it when printed as a plain page.</summary>
        internal virtual StringAlignment PlainAlignVert => Style.TextAlignVert == AlignVertEnum.Bottom ? StringAlignment.Far
            : Style.TextAlignVert == AlignVertEnum.Center ? StringAlignment.Center : StringAlignment.Near;
        /// <summary>Whether the object shows its image at the left of its text rather than above it.</summary>
        internal virtual bool PlainImageLeft(C1PrintDocument document) => false;
        /// <summary>The left (after the left padding), the width and the top of the object's text in points where given in units (0: none given).</summary>
        internal virtual double[] PlainPlace => new[] { X.Points(0) + Indent, Width.Points(0) > 0 ? Width.Points(0) - Indent : 0, Y.Points(0) };
        /// <summary>The left padding in points.</summary>
        internal double Indent => Style.Padding.Left.Points(0);
        /// <summary>The objects that show the object's texts, in order.</summary>
        internal virtual IEnumerable<RenderObject> PlainTexts => PlainText.Length > 0 ? new[] { this } : new RenderObject[0];
        /// <summary>How the object's image is aligned in its place.</summary>
        internal virtual ImageAlign PlainImageAlign(C1PrintDocument document) => Style.ImageAlign;
        /// <summary>The styles the object's text takes its font and wrapping from, nearest first.</summary>
        internal virtual IEnumerable<Style> PlainStyles => new[] { Style };
    }

    public class RenderObjectCollection : List<RenderObject>
    {
    }

    public class RenderArea : RenderObject
    {
        public RenderArea()
        {
        }

        public RenderArea(C1PrintDocument document)
        {
        }

        /// <summary>Child objects.</summary>
        public RenderObjectCollection Children { get; } = new RenderObjectCollection();
        /// <summary>How the children stack.</summary>
        public StackingRulesEnum Stacking;

        /// <summary>The first text; the others are the area's further texts (PlainTexts), each at its own place.</summary>
        internal override string PlainText => Children.Find(o => o.PlainText.Length > 0)?.PlainText ?? string.Empty;
        internal override IEnumerable<RenderObject> PlainTexts => Children.SelectMany(o => o.PlainTexts);
        internal override ImageAlign PlainImageAlign(C1PrintDocument document) => Children.Find(o => o.PlainImage(document) != null)?.PlainImageAlign(document) ?? default(ImageAlign);

        internal override Image PlainImage(C1PrintDocument document) => Children.Select(o => o.PlainImage(document)).FirstOrDefault(i => i != null);
        internal override StringAlignment PlainAlign => Children.Find(o => o.PlainText.Length > 0)?.PlainAlign ?? StringAlignment.Near;
        internal override StringAlignment PlainAlignVert => Children.Find(o => o.PlainText.Length > 0)?.PlainAlignVert ?? StringAlignment.Near;
        /// <summary>The first text's place, moved on by the area's left padding and, left to right, by that of the children before it (an indented group glyph).</summary>
        internal override double[] PlainPlace
        {
            get
            {
                int text = Children.FindIndex(o => o.PlainText.Length > 0);
                if (text < 0)
                    return base.PlainPlace;
                double[] place = Children[text].PlainPlace;
                place[0] += Indent + (Stacking == StackingRulesEnum.BlockLeftToRight ? Children.Take(text).Sum(o => o.Indent) : 0);
                return place;
            }
        }
        internal override IEnumerable<Style> PlainStyles => (Children.Find(o => o.PlainText.Length > 0)?.PlainStyles ?? new Style[0]).Concat(base.PlainStyles);

        /// <summary>The image is at the left of the text when the children go left to right, image first, or the text is placed at the right of the next child, the image.</summary>
        internal override bool PlainImageLeft(C1PrintDocument document)
        {
            int image = Children.FindIndex(o => o.PlainImage(document) != null), text = Children.FindIndex(o => o.PlainText.Length > 0);
            return image >= 0 && text >= 0 && (image == text ? Children[text].PlainImageLeft(document)
                : Stacking == StackingRulesEnum.BlockLeftToRight ? image < text : image == text + 1 && Children[text].X.Expression == "next.right");
        }
    }

    public class RenderText : RenderObject
    {
        public RenderText(C1PrintDocument document)
        {
        }

        public string Text { get; set; } = string.Empty;
        internal override string PlainText => Visibility == VisibilityEnum.Collapse ? string.Empty : Text ?? string.Empty;
    }

    public class RenderImage : RenderObject
    {
        private readonly C1PrintDocument document;

        public RenderImage()
        {
        }

        public RenderImage(C1PrintDocument document)
        {
            this.document = document;
        }

        /// <summary>The image, and the name of a dictionary image to use instead (of the document printing it, when made with none).</summary>
        public Image Image;
        public string ImageName;
        internal override Image PlainImage(C1PrintDocument document) => Visibility == VisibilityEnum.Collapse ? null : ImageName == null ? Image : (this.document ?? document).Dictionary.FindImage(ImageName);
    }

    public class TableVector : IStyleOwner
    {
        public Style Style { get; } = new Style();
        public bool HasStyle => true;
        public Unit Width { get; set; } = Unit.Auto;
        public Unit Height { get; set; } = Unit.Auto;
        public PageBreakBehaviorEnum PageBreakBehavior { get; set; }
        public SplitBehaviorEnum SplitBehavior { get; set; }
    }

    public class TableVectorCollection
    {
        private readonly List<TableVector> items = new List<TableVector>();

        public TableVector this[int index]
        {
            get
            {
                while (items.Count <= index)
                    items.Add(new TableVector());
                return items[index];
            }
        }

        public int Count
        {
            get => items.Count;
            set
            {
                if (value < items.Count)
                    items.RemoveRange(value, items.Count - value);
                while (items.Count < value)
                    items.Add(new TableVector());
            }
        }

        public void Delete(int index, int count) => items.RemoveRange(index, Math.Min(count, items.Count - index));
    }

    public class TableVectorGroup
    {
        public bool PageHeader { get; set; }
        public bool PageFooter { get; set; }
    }

    public class TableVectorGroupCollection
    {
        private readonly Dictionary<long, TableVectorGroup> groups = new Dictionary<long, TableVectorGroup>();

        public TableVectorGroup this[int start, int count]
        {
            get
            {
                long key = ((long)start << 32) | (uint)count;
                if (!groups.TryGetValue(key, out TableVectorGroup g))
                    groups[key] = g = new TableVectorGroup();
                return g;
            }
        }

        /// <summary>The first row and the count of the page-header group (null: none).</summary>
        internal int[] PageHeader => groups.Where(g => g.Value.PageHeader).Select(g => new[] { (int)(g.Key >> 32), (int)g.Key }).FirstOrDefault();

        /// <summary>The first row and the count of the page-footer group (null: none).</summary>
        internal int[] PageFooter => groups.Where(g => g.Value.PageFooter).Select(g => new[] { (int)(g.Key >> 32), (int)g.Key }).FirstOrDefault();
    }

    public class TableCell : IStyleOwner
    {
        internal TableCell(int row, int col)
        {
            Row = row;
            Col = col;
        }

        public Style Style { get; } = new Style();
        public Style CellStyle { get; } = new Style();
        public bool HasStyle => true;
        public int Row { get; }
        public int Col { get; }
        public int SpanCols { get; set; } = 1;
        public CellSplitBehaviorEnum HorzSplitBehavior { get; set; }
        public CellSplitBehaviorEnum VertSplitBehavior { get; set; }
        public int SpanRows { get; set; } = 1;
        public int LastRow => Row + SpanRows - 1;
        public RenderObject RenderObject { get; set; }
    }

    public class TableCellCollection
    {
        private readonly RenderTable table;
        private readonly Dictionary<long, TableCell> cells = new Dictionary<long, TableCell>();

        internal TableCellCollection(RenderTable table)
        {
            this.table = table;
        }

        public TableCell this[int row, int col]
        {
            get
            {
                long key = ((long)row << 32) | (uint)col;
                if (!cells.TryGetValue(key, out TableCell c))
                {
                    cells[key] = c = new TableCell(row, col);
                    _ = table.Rows[row];
                    _ = table.Cols[col];
                }
                return c;
            }
        }

        internal TableCell Find(int row, int col)
        {
            cells.TryGetValue(((long)row << 32) | (uint)col, out TableCell c);
            return c;
        }
    }

    public class RenderTable : RenderObject
    {
        public RenderTable(C1PrintDocument document)
        {
            Cells = new TableCellCollection(this);
        }

        public TableCellCollection Cells { get; }
        public TableVectorCollection Rows { get; } = new TableVectorCollection();
        public TableVectorCollection Cols { get; } = new TableVectorCollection();
        public TableVectorGroupCollection RowGroups { get; } = new TableVectorGroupCollection();
        public Style CellStyle { get; } = new Style();
        public StretchTableEnum StretchColumns { get; set; }
        /// <summary>Whether the table breaks before it when it does not fit (bm), and how it splits down across pages.</summary>
        public bool bm;
        public SplitBehaviorEnum SplitVertBehavior;

        /// <summary>The table's rows as lines of what <paramref name="content"/> takes from the cells' objects (texts, images).</summary>
        internal IEnumerable<T[]> Lines<T>(Func<RenderObject, T> content, T empty)
        {
            for (int r = 0; r < Rows.Count; r++)
            {
                T[] line = new T[Cols.Count];
                for (int c = 0; c < Cols.Count; c++)
                {
                    RenderObject o = Cells.Find(r, c)?.RenderObject;
                    line[c] = o == null ? empty : content(o);
                }
                yield return line;
            }
        }
    }

    public class DictionaryImage
    {
        public DictionaryImage(string name, Image image)
        {
            Name = name;
            Image = image;
        }

        public string Name { get; }
        public Image Image { get; }
    }

    public class DocumentDictionary
    {
        private readonly List<DictionaryImage> items = new List<DictionaryImage>();

        /// <summary>Adds an item.</summary>
        public void Add(DictionaryImage item) => items.Add(item);

        /// <summary>Index of the named item, or -1.</summary>
        public int IndexOf(string name) => items.FindIndex(i => i.Name == name);

        /// <summary>The named item's image, or null.</summary>
        internal Image FindImage(string name) => items.Find(i => i.Name == name)?.Image;
    }

    public class C1PageSettings
    {
        public Unit LeftMargin { get; set; } = new Unit(100, UnitTypeEnum.InHs);
        public Unit TopMargin { get; set; } = new Unit(100, UnitTypeEnum.InHs);
        public Unit RightMargin { get; set; } = new Unit(100, UnitTypeEnum.InHs);
        public Unit BottomMargin { get; set; } = new Unit(100, UnitTypeEnum.InHs);
        public Unit Width { get; set; } = new Unit(850, UnitTypeEnum.InHs);
        public Unit Height { get; set; } = new Unit(1100, UnitTypeEnum.InHs);
        public bool Landscape { get; set; }
        public PaperKind PaperKind { get; set; } = PaperKind.Letter;
        public bool UsePrinterPaperSize { get; set; }

        public void AssignFrom(PageSettings settings)
        {
            Landscape = settings.Landscape;
            PaperKind = settings.PaperSize.Kind;
            Width = new Unit(settings.PaperSize.Width, UnitTypeEnum.InHs);
            Height = new Unit(settings.PaperSize.Height, UnitTypeEnum.InHs);
            LeftMargin = new Unit(settings.Margins.Left, UnitTypeEnum.InHs);
            TopMargin = new Unit(settings.Margins.Top, UnitTypeEnum.InHs);
            RightMargin = new Unit(settings.Margins.Right, UnitTypeEnum.InHs);
            BottomMargin = new Unit(settings.Margins.Bottom, UnitTypeEnum.InHs);
        }

        /// <summary>The paper (portrait) and the margins, in hundredths of an inch.</summary>
        public PaperSize PaperSize => new PaperSize(PaperKind.ToString(), Hundredths(Width), Hundredths(Height));
        public Margins Margins => new Margins(Hundredths(LeftMargin), Hundredths(RightMargin), Hundredths(TopMargin), Hundredths(BottomMargin));
        private static int Hundredths(Unit u) => (int)Math.Round(u.Points(0) * 100 / 72);

        public static bool IsPaperKindKnown(PaperKind kind) => kind != PaperKind.Custom && Enum.IsDefined(typeof(PaperKind), kind);
    }

    /// <summary>The page layout: page settings, page header and page footer.</summary>
    public class PageLayout
    {
        public C1PageSettings PageSettings { get; set; } = new C1PageSettings();
        public RenderObject PageHeader, PageFooter;
    }

    public class C1PrintDocument : IStyleOwner
    {
        public bool HasStyle => true;
        private RenderArea body = new RenderArea();

        public C1PrintDocument()
        {
            Body = new BodyObjects(this);
        }

        public class BodyObjects
        {
            private readonly C1PrintDocument owner;

            internal BodyObjects(C1PrintDocument owner)
            {
                this.owner = owner;
            }

            /// <summary>The objects of the body.</summary>
            public RenderObjectCollection Children => owner.body.Children;
        }

        public BodyObjects Body { get; }
        public UnitTypeEnum DefaultUnit { get; set; } = UnitTypeEnum.Document;
        public DocumentDictionary Dictionary { get; } = new DocumentDictionary();
        public Style Style { get; } = new Style();
        public string TagOpenParen { get; set; } = "[";
        public string TagCloseParen { get; set; } = "]";
        /// <summary>The measurement device, its printer name and the page layout.</summary>
        public MeasurementDeviceEnum MeasurementDevice;
        public string MeasurementPrinterName;
        public PageLayout PageLayout { get; } = new PageLayout();

        /// <summary>Clears the document's content.</summary>
        public void Clear() => body = new RenderArea();

        /// <summary>The body's objects as tables of cell texts (a text object is a one-cell table).</summary>
        public IEnumerable<string[][]> Tables() => Tables(o => o.PlainText, string.Empty);

        /// <summary>The images of the cells of Tables(), null where a cell shows none.</summary>
        public IEnumerable<Image[][]> Images() => Tables(o => o.PlainImage(this), null);

        /// <summary>The text alignments of the cells of Tables().</summary>
        public IEnumerable<StringAlignment[][]> Alignments() => Tables(o => o.PlainAlign, StringAlignment.Near);

        /// <summary>The text alignments down the cells of Tables().</summary>
        public IEnumerable<StringAlignment[][]> AlignmentsVert() => Tables(o => o.PlainAlignVert, StringAlignment.Near);

        /// <summary>Whether the image of each cell of Tables() sits at the left of its text (else above it).</summary>
        public IEnumerable<bool[][]> ImagesLeft() => Tables(o => o.PlainImageLeft(this), false);

        /// <summary>The left, the width and the top in points of the text of each cell of Tables() where its object gives them (0: none given).</summary>
        public IEnumerable<double[][][]> Places() => Tables(o => o.PlainPlace, new double[3]);

        /// <summary>How the image of each cell of Tables() is aligned.</summary>
        public IEnumerable<ImageAlign[][]> ImageAligns() => Tables(o => o.PlainImageAlign(this), default(ImageAlign));

        /// <summary>The further texts of each cell of Tables() (an area's texts after the first), each with its left, width and top in points, alignment, own font (null: the cell's) and own colour (Empty: the cell's).</summary>
        public IEnumerable<(string, double, double, double, StringAlignment, Font, Color)[][][]> Texts() => Tables(o => o.PlainTexts.Skip(1)
            .Select(t => (t.PlainText, t.PlainPlace[0], t.PlainPlace[1], t.PlainPlace[2], t.PlainAlign, (Font)t.Style.Own("Font"), (Color)(t.Style.Own("TextColor") ?? Color.Empty))).ToArray(),
            new (string, double, double, double, StringAlignment, Font, Color)[0]);

        /// <summary>The font of each cell of Tables(), and whether its text wraps.</summary>
        public IEnumerable<Font[][]> Fonts() => Styled("Font", Style.Font);
        public IEnumerable<bool[][]> Wraps() => Styled("WordWrap", Style.WordWrap);

        /// <summary>The text colour of each cell of Tables(), and its back colour (the areas holding its text before it: the outermost box that sets one fills the cell).</summary>
        public IEnumerable<Color[][]> TextColors() => Styled("TextColor", Style.TextColor);
        public IEnumerable<Color[][]> BackColors() => Styled("BackColor", Style.BackColor, true);

        /// <summary>A style value of each cell of Tables(): the first set by its text object and the areas holding it (innermost first, outermost first when <paramref name="outerFirst"/>), its cell, column, row, table, else <paramref name="value"/>.</summary>
        private IEnumerable<T[][]> Styled<T>(string key, T value, bool outerFirst = false)
        {
            T First(IEnumerable<Style> styles) => (T)(styles.Select(s => s?.Own(key)).FirstOrDefault(v => v != null) ?? value);
            IEnumerable<Style> Styles(RenderObject o) => o == null ? new Style[0] : outerFirst ? o.PlainStyles.Reverse() : o.PlainStyles;
            return Printed.Select(o => !(o is RenderTable t) ? new[] { new[] { First(Styles(o)) } }
                : Enumerable.Range(0, t.Rows.Count).Select(r => Enumerable.Range(0, t.Cols.Count).Select(c => First(Styles(t.Cells.Find(r, c)?.RenderObject)
                    .Concat(new[] { t.Cells.Find(r, c)?.Style, t.Cols[c].Style, t.Rows[r].Style, t.Style }))).ToArray()).ToArray());
        }

        /// <summary>The number of columns each cell of Tables() spans, and of rows.</summary>
        public IEnumerable<int[][]> Spans() => Spans(c => c.SpanCols, 1);
        public IEnumerable<int[][]> RowSpans() => Spans(c => c.SpanRows, 1);

        /// <summary>Whether each cell of Tables() shows its content again in each part of its span a page break makes (VertSplitBehavior Copy).</summary>
        public IEnumerable<bool[][]> VertSplitCopies() => Spans(c => c.VertSplitBehavior == CellSplitBehaviorEnum.Copy, false);
        private IEnumerable<T[][]> Spans<T>(Func<TableCell, T> span, T none) => Printed.Select(o => !(o is RenderTable t) ? new[] { new[] { none } }
            : Enumerable.Range(0, t.Rows.Count).Select(r => Enumerable.Range(0, t.Cols.Count).Select(c => t.Cells.Find(r, c) is TableCell cell ? span(cell) : none).ToArray()).ToArray());

        /// <summary>The column widths of Tables() in points, 0 where none is given (a percent is of the page body's width).</summary>
        public IEnumerable<double[]> Widths()
        {
            C1PageSettings ps = PageLayout.PageSettings;
            double whole = (ps.Landscape ? ps.Height : ps.Width).Points(0) - ps.LeftMargin.Points(0) - ps.RightMargin.Points(0);
            return Printed.Select(o => !(o is RenderTable t) ? new double[1] : Enumerable.Range(0, t.Cols.Count).Select(c => t.Cols[c].Width.Points(whole)).ToArray());
        }

        /// <summary>The first row and the count of each table's rows of Tables() that print at the top of every page it goes on to (null: none).</summary>
        public IEnumerable<int[]> HeaderRows() => Printed.Select(o => (o as RenderTable)?.RowGroups.PageHeader);

        /// <summary>The first row and the count of each table's rows of Tables() that print at the foot of every page it goes on from (null: none).</summary>
        public IEnumerable<int[]> FooterRows() => Printed.Select(o => (o as RenderTable)?.RowGroups.PageFooter);

        /// <summary>The height in points each object of Tables() is given (0: none given).</summary>
        public IEnumerable<double> Heights() => Printed.Select(o => o.Height.Points(0));

        /// <summary>The body's objects that print: tables, and other objects that show a text or an image or are given a height.</summary>
        private IEnumerable<RenderObject> Printed => body.Children.Where(o => o is RenderTable || o.PlainText.Length > 0 || o.PlainImage(this) != null || o.Height.Points(0) > 0);

        private IEnumerable<T[][]> Tables<T>(Func<RenderObject, T> content, T empty)
        {
            foreach (RenderObject o in Printed)
            {
                if (o is RenderTable table)
                    yield return new List<T[]>(table.Lines(content, empty)).ToArray();
                else
                    yield return new[] { new[] { content(o) } };
            }
        }

        /// <summary>The body's tables as lines of cell texts, in order.</summary>
        public IEnumerable<string[]> Lines()
        {
            foreach (string[][] table in Tables())
                foreach (string[] line in table)
                    yield return line;
        }
    }
}
