// Stand-in for the print-document engine (C1.FenleVel): the render objects a document is made of
// (text, areas, tables, an alphabetical index, input buttons) and the fragments layout cuts them
// into, one per page an object lands on. Compiled into C1.PrintDocument.8 (see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Xml.Serialization;
using C1.FenleVel.DataBinding;
using C1.FenleVel.Scripting;
using C1.FenleVel.Serialization;

namespace C1.FenleVel
{
    #region Render objects

    /// <summary>
    /// A block of document content. Layout stacks a block's children from top to bottom and cuts
    /// the block into one fragment per page it lands on.
    /// </summary>
    public class RenderObject : IStyleOwner, ICollectionOwner
    {
        [XmlElement("Style"), C1TypeSerialization(C1TypeSerializationEnum.None)] Style _style;
        bool ShouldSerializeStyle() { return _style != null && _style.ShouldSerialize(); }
        [XmlElement("Anchors")] C1AnchorCollection _anchors;
        [XmlElement("Hyperlink")] C1Hyperlink _hyperlink;
        [XmlElement("Children")] RenderObjectCollection _children;
        [C1ParentReference] RenderObject _parent;

        internal C1PrintDocument _document;
        internal readonly List<RenderFragment> _fragments = new List<RenderFragment>();
        /// <summary>Per page, the top and bottom of the block in body coordinates (set by layout).</summary>
        internal readonly List<KeyValuePair<C1Page, double[]>> _extents = new List<KeyValuePair<C1Page, double[]>>();
        internal double _x, _width;

        public RenderObject()
        {
        }

        public Style Style
        {
            get
            {
                if (_style == null)
                    _style = Style.Construct(this);
                return _style;
            }
        }

        public RenderObject Parent { get { return _parent; } }

        public C1PrintDocument Document
        {
            get { return _document ?? (_parent != null ? _parent.Document : null); }
        }

        /// <summary>The anchors links can jump to; they resolve to the top of the block.</summary>
        public C1AnchorCollection Anchors
        {
            get
            {
                if (_anchors == null)
                    _anchors = new C1AnchorCollection();
                return _anchors;
            }
        }

        public C1AnchorCollection GetAnchors()
        {
            return _anchors;
        }

        public bool HasAnchors
        {
            get { return _anchors != null && _anchors.Count > 0; }
        }

        /// <summary>Copies made of the block by layout; this engine makes none.</summary>
        public RenderObjectCollection Copies
        {
            get { return null; }
        }

        public bool HasFragments
        {
            get { return _fragments.Count > 0; }
        }

        public IList<RenderFragment> Fragments
        {
            get { return _fragments.AsReadOnly(); }
        }

        public C1Hyperlink Hyperlink
        {
            get { return _hyperlink; }
            set { _hyperlink = value; }
        }

        public bool HasChildren
        {
            get { return _children != null && _children.Count > 0; }
        }

        public RenderObjectCollection Children
        {
            get
            {
                if (_children == null)
                    _children = new RenderObjectCollection(this);
                return _children;
            }
        }

        #region Layout

        internal void ClearLayout(C1PrintDocument document)
        {
            _document = document;
            _fragments.Clear();
            _extents.Clear();
            if (_parent != null)
                Style.AmbientParent = _parent.Style;
            if (_children != null)
                foreach (RenderObject child in _children)
                {
                    child._parent = this;
                    child.ClearLayout(document);
                }
        }

        /// <summary>Places the block at the current position, breaking pages as needed.</summary>
        internal void Layout(LayoutContext ctx, double x, double width)
        {
            _x = x;
            _width = width;
            ctx.Open(this);
            LayoutContent(ctx, x, width);
            ctx.Close(this);
        }

        internal virtual void LayoutContent(LayoutContext ctx, double x, double width)
        {
            if (_children != null)
                foreach (RenderObject child in _children)
                    child.Layout(ctx, x, width);
        }

        internal virtual RenderFragment CreateFragment(C1Page page)
        {
            return new RenderFragment();
        }

        #endregion

        #region IStyleOwner

        object IStyleOwner.GetProp(int propId, IScriptContext sctx) { return null; }
        object IStyleOwner.GetAmbientPropValue(int propId, IScriptContext sctx) { return null; }
        object IStyleOwner.GetNonAmbientPropValue(int propId, IScriptContext sctx) { return null; }
        bool IStyleOwner.HasStyle { get { return _style != null; } }
        Style IStyleOwner.Style { get { return Style; } }
        IStyleOwner IStyleOwner.AmbientParent { get { return _parent; } }
        Dictionary IStyleOwner.Dictionary { get { return Document != null ? Document.Dictionary : null; } }
        EmbeddedFontCollection IStyleOwner.EmbeddedFonts { get { return Document != null ? Document.EmbeddedFonts : null; } }

        #endregion

        #region ICollectionOwner (children)

        void ICollectionOwner.OnClear(object collection) { }
        void ICollectionOwner.OnClearComplete(object collection) { }
        void ICollectionOwner.OnInsert(object collection, int index, object value) { }
        void ICollectionOwner.OnInsertComplete(object collection, int index, object value) { ((RenderObject)value)._parent = this; }
        void ICollectionOwner.OnRemove(object collection, int index, object value) { }
        void ICollectionOwner.OnRemoveComplete(object collection, int index, object value) { ((RenderObject)value)._parent = null; }
        void ICollectionOwner.OnSet(object collection, int index, object oldValue, object newValue) { }
        void ICollectionOwner.OnSetComplete(object collection, int index, object oldValue, object newValue)
        {
            ((RenderObject)oldValue)._parent = null;
            ((RenderObject)newValue)._parent = this;
        }

        #endregion
    }

    public class RenderObjectCollection : OwnedCollection
    {
        internal RenderObjectCollection()
        {
        }

        internal RenderObjectCollection(RenderObject owner) : base(owner)
        {
        }

        protected internal override Type GetItemType()
        {
            return typeof(RenderObject);
        }

        public RenderObject this[int index]
        {
            get { return (RenderObject)GetByIndex(index); }
        }

        public int Add(RenderObject renderObject)
        {
            return AddInt(renderObject);
        }
    }

    /// <summary>A container: its children are stacked from top to bottom.</summary>
    public class RenderArea : RenderObject
    {
    }

    /// <summary>Text wrapped at word boundaries to the width it is given.</summary>
    public class RenderText : RenderObject
    {
        [XmlAttribute("Text")] string _text = string.Empty;

        public RenderText()
        {
        }

        public RenderText(string text)
        {
            _text = text ?? string.Empty;
        }

        public string Text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; }
        }

        internal override void LayoutContent(LayoutContext ctx, double x, double width)
        {
            Font font = ctx.GetFont(Style.Font);
            double lineHeight = font.GetHeight(ctx.Graphics);
            foreach (string line in ctx.Wrap(ctx.ExpandTags(_text), font, width))
            {
                ctx.Reserve(lineHeight);
                ctx.Page.Items.Add(new PageText(line, font, Style.TextColor, Style.BackColor,
                    new RectangleF((float)x, (float)ctx.Y, (float)width, (float)lineHeight)));
                ctx.Advance(lineHeight);
            }
            base.LayoutContent(ctx, x, width);
        }
    }

    #endregion

    #region Fragments and pages areas

    /// <summary>The part of a render object that lies on one page.</summary>
    public class RenderFragment
    {
        internal RenderObject _renderObject;
        internal RectangleD _bounds;
        internal RenderFragment _parent;
        internal PageArea _pageArea;
        internal bool _isFirst;
        /// <summary>Offset of a top-level fragment's coordinates on the page (the body origin).</summary>
        internal double m_documentOffsetX;
        internal double m_documentOffsetY;

        /// <summary>Bounds relative to the parent fragment, or to the page body for a top-level one.</summary>
        public RectangleD Bounds { get { return _bounds; } }

        public RenderFragment Parent { get { return _parent; } }

        public RenderObject RenderObject { get { return _renderObject; } }

        public PageArea PageArea { get { return _pageArea; } }

        public C1Page Page { get { return _pageArea.Page; } }

        public ResolvedPage ResolvedPage { get { return _pageArea.Page.ResolvedPage; } }

        /// <summary>Bounds in page coordinates.</summary>
        public RectangleD BoundsOnPage
        {
            get
            {
                RectangleD r = _bounds;
                for (RenderFragment f = this; f != null; f = f._parent)
                {
                    if (f != this)
                        r.Offset(f._bounds.X, f._bounds.Y);
                    r.Offset(f.m_documentOffsetX, f.m_documentOffsetY);
                }
                return r;
            }
        }

        /// <summary>The anchor's name when the anchor is on this fragment (the first of its object).</summary>
        public string GetBookmarkName(C1Anchor anchor)
        {
            return _isFirst && _renderObject.HasAnchors && _renderObject.Anchors.Contains(anchor) ? anchor.Name : null;
        }

        /// <summary>The anchor's place relative to this fragment: its top edge.</summary>
        public void GetAnchorRect(C1Anchor anchor, ref RectangleD rect, ref bool valid)
        {
            valid = GetBookmarkName(anchor) != null;
            if (valid)
                rect = new RectangleD(0, 0, _bounds.Width, 0);
        }
    }

    /// <summary>The header, body or footer area of a page.</summary>
    public class PageArea
    {
        internal PageArea(C1Page page, RectangleD bounds)
        {
            Page = page;
            Bounds = bounds;
        }

        public C1Page Page { get; private set; }

        /// <summary>Bounds on the page, in the document's resolved unit.</summary>
        public RectangleD Bounds { get; private set; }
    }

    /// <summary>The page geometry layout worked with.</summary>
    public class ResolvedPage
    {
        internal ResolvedPage(C1Page page, double width, double height, RectangleD body)
        {
            Document = page.Document;
            FullWidth = width;
            FullHeight = height;
            Header = new PageArea(page, new RectangleD(body.X, body.Y, body.Width, 0));
            Body = new PageArea(page, body);
            Footer = new PageArea(page, new RectangleD(body.X, body.Bottom, body.Width, 0));
        }

        public C1PrintDocument Document { get; private set; }
        public double FullWidth { get; private set; }
        public double FullHeight { get; private set; }
        public PageArea Header { get; private set; }
        public PageArea Body { get; private set; }
        public PageArea Footer { get; private set; }
    }

    #endregion

    #region Tables

    public enum SplitBehaviorEnum
    {
        Never,
        SplitIfNeeded,
        SplitIfLarge,
        SplitNewPage,
    }

    public enum GroupPageBreakBehavior
    {
        None,
    }

    [Flags]
    public enum TableHeaderEnum
    {
        None = 0,
        Page = 1,
        Column = 2,
    }

    [Flags]
    public enum TableFooterEnum
    {
        None = 0,
        Page = 1,
        Column = 2,
    }

    /// <summary>An object whose split across pages can be kept to its own bounds.</summary>
    public interface ISplitBehaviorObject
    {
        RenderObject RenderObject { get; }
        RectangleD GetPageBounds(RenderFragment renderFragment);
    }

    /// <summary>The rows or the columns of a table: their count, with insertion and removal.</summary>
    public class TableVectorCollection
    {
        [C1ParentReference] RenderTable _owner;
        [XmlAttribute("Count")] int _count;
        internal bool _isRows;

        internal TableVectorCollection()
        {
        }

        internal TableVectorCollection(RenderTable owner, bool isRows)
        {
            _owner = owner;
            _isRows = isRows;
        }

        public RenderTable Owner { get { return _owner; } }

        /// <summary>The widths of the columns in points, by index; a column with none (or 0) shares what the others leave (not serialized).</summary>
        public List<double> Widths { get; } = new List<double>();

        /// <summary>The heights of the rows in points, by index; a row with none (or 0) is as high as its cells need (not serialized).</summary>
        public List<double> Heights { get; } = new List<double>();

        public int Count
        {
            get { return _count; }
            set { if (value > _count) _count = value; else if (value < _count) RemoveRange(value, _count - value); }
        }

        TableVectorGroupCollection Groups
        {
            get { return _isRows ? _owner.RowGroups : _owner.ColGroups; }
        }

        /// <summary>Inserts empty vectors; cells and groups after them move along.</summary>
        public void Insert(int index, int count)
        {
            if (index < 0 || index > _count || count <= 0)
                throw new ArgumentOutOfRangeException("index");
            _count += count;
            foreach (TableCell cell in _owner._cells)
                if ((_isRows ? cell._row : cell._col) >= index)
                {
                    if (_isRows) cell._row += count; else cell._col += count;
                }
            Groups.ApplyInsertion(index, count);
        }

        /// <summary>Removes vectors with their cells; groups are cut or moved to match.</summary>
        public void RemoveRange(int index, int count)
        {
            if (index < 0 || count <= 0 || index + count > _count)
                throw new ArgumentOutOfRangeException("index");
            _count -= count;
            _owner._cells.RemoveAll(c => (_isRows ? c._row : c._col) >= index && (_isRows ? c._row : c._col) < index + count);
            foreach (TableCell cell in _owner._cells)
                if ((_isRows ? cell._row : cell._col) >= index + count)
                {
                    if (_isRows) cell._row -= count; else cell._col -= count;
                }
            Groups.ApplyRemoval(index, count);
        }
    }

    public class TableCell
    {
        [XmlAttribute("Row")] internal int _row;
        [XmlAttribute("Col")] internal int _col;
        [XmlAttribute("Text")] string _text = string.Empty;

        internal TableCell()
        {
        }

        public int Row { get { return _row; } }
        public int Col { get { return _col; } }

        public string Text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; }
        }

        /// <summary>An image drawn at the top of the cell, above its text or at its left (not serialized).</summary>
        public Image Image { get; set; }

        /// <summary>Whether the image sits at the left of the text, the text beside it (not serialized).</summary>
        public bool ImageLeft { get; set; }

        /// <summary>The font of the text, or null for the table's style, and whether its lines wrap at the cell's width (not serialized).</summary>
        public Font Font { get; set; }
        public bool WordWrap { get; set; } = true;

        /// <summary>The colour of the text and of the cell's back, or Empty for the table's style (not serialized).</summary>
        public Color TextColor { get; set; }
        public Color BackColor { get; set; }

        /// <summary>Where the text sits across the cell: its left off the cell's and its width, in points; a width of 0 goes on to the cell's right edge; an image at the left of the text sits at that left (not serialized).</summary>
        public double TextLeft { get; set; }
        public double TextWidth { get; set; }

        /// <summary>How far the text sits below the cell's top (or its image above it), in points (not serialized).</summary>
        public double TextTop { get; set; }

        /// <summary>Where an image not at the left of the text sits across the cell, and down it when the cell shows no text: near, centered or far (not serialized).</summary>
        public StringAlignment ImageAlignHorz { get; set; }
        public StringAlignment ImageAlignVert { get; set; }

        /// <summary>Where the text lines, and each further text, sit down the room below their top in a cell higher than they are: near, centered or far (not serialized).</summary>
        public StringAlignment TextAlignVert { get; set; }

        /// <summary>Further texts of the cell, each at its own left, width (0: on to the cell's right edge) and top in points, its lines one under another, with its own alignment, font (null: the cell's) and colour (Empty: the cell's) (not serialized).</summary>
        public List<(string Text, double Left, double Width, double Top, StringAlignment Alignment, Font Font, Color Color)> Texts { get; } = new List<(string, double, double, double, StringAlignment, Font, Color)>();

        /// <summary>Where the text lines sit across the cell: near, centered or far (not serialized).</summary>
        public StringAlignment Alignment { get; set; }

        /// <summary>The number of columns the cell covers, from its own rightwards, and of rows, from its own downwards (not serialized).</summary>
        public int SpanCols { get; set; } = 1;
        public int SpanRows { get; set; } = 1;

        /// <summary>Whether a page break in the rows the cell spans leaves them to go on over the page, the cell showing its content again in each part (not serialized).</summary>
        public bool VertSplitCopy { get; set; }
    }

    /// <summary>Cells by row and column; asking for a cell past the end grows the table.</summary>
    public class TableCellCollection
    {
        readonly RenderTable _table;

        internal TableCellCollection(RenderTable table)
        {
            _table = table;
        }

        public TableCell this[int row, int col]
        {
            get
            {
                TableCell cell = _table.FindCell(row, col);
                if (cell == null)
                {
                    cell = new TableCell { _row = row, _col = col };
                    _table._cells.Add(cell);
                    _table.Rows.Count = Math.Max(_table.Rows.Count, row + 1);
                    _table.Cols.Count = Math.Max(_table.Cols.Count, col + 1);
                }
                return cell;
            }
        }
    }

    /// <summary>
    /// A grid of text cells (each may hold an image above or left of its text, and further texts at their own places, and span columns and rows), framed unless GridLines is off, in columns of their given widths (the others share what is left). Rows
    /// are kept whole and flow across pages; the rows of the page-header group are repeated at the
    /// top of every page the table continues on, and a group that must not split starts a new page
    /// when it does not fit.
    /// </summary>
    public class RenderTable : RenderObject, IBindingHost
    {
        [XmlElement("Rows"), C1TypeSerialization(C1TypeSerializationEnum.Content)] TableVectorCollection _rows;
        [XmlElement("Cols"), C1TypeSerialization(C1TypeSerializationEnum.Content)] TableVectorCollection _cols;
        [XmlElement("RowGroups"), C1TypeSerialization(C1TypeSerializationEnum.Content)] TableVectorGroupCollection _rowGroups;
        [XmlElement("ColGroups"), C1TypeSerialization(C1TypeSerializationEnum.Content)] TableVectorGroupCollection _colGroups;
        [XmlElement("Cells")] internal List<TableCell> _cells = new List<TableCell>();
        const double CellPadding = 2;

        public RenderTable()
        {
            _rows = new TableVectorCollection(this, true);
            _cols = new TableVectorCollection(this, false);
            _rowGroups = new TableVectorGroupCollection(_rows);
            _colGroups = new TableVectorGroupCollection(_cols);
        }

        public TableVectorCollection Rows { get { return _rows; } }
        public TableVectorCollection Cols { get { return _cols; } }
        public TableVectorGroupCollection RowGroups { get { return _rowGroups; } }
        public TableVectorGroupCollection ColGroups { get { return _colGroups; } }
        public TableCellCollection Cells { get { return new TableCellCollection(this); } }

        /// <summary>Whether the cells are framed (not serialized).</summary>
        public bool GridLines { get; set; } = true;

        internal TableCell FindCell(int row, int col)
        {
            foreach (TableCell c in _cells)
                if (c._row == row && c._col == col)
                    return c;
            return null;
        }

        /// <summary>The style a cell is drawn with: its row and column groups' styles over the table's.</summary>
        internal Style GetCellStyle(int row, int col)
        {
            Style s = (_rowGroups.GetCellStyleProperty(row, col, null) ?? _rowGroups.GetStyleProperty(row, col, null)
                ?? _colGroups.GetCellStyleProperty(col, row, null) ?? _colGroups.GetStyleProperty(col, row, null)) as Style;
            return s == null ? Style : s.Over(Style);
        }

        internal override RenderFragment CreateFragment(C1Page page)
        {
            return new RenderTableFragment();
        }

        /// <summary>The widths of the columns and the heights of the rows as laid out, in points.</summary>
        double[] _colWidths = new double[0], _rowHeights = new double[0];

        /// <summary>The columns the cell at <paramref name="col"/> covers (1 past the table's end).</summary>
        int Span(int row, int col)
        {
            TableCell cell = FindCell(row, col);
            return Math.Max(1, Math.Min(cell == null ? 1 : cell.SpanCols, _colWidths.Length - col));
        }

        /// <summary>The width a cell's text lines wrap at in <paramref name="width"/> (the cell's columns): its text's, less the padding and an image at its left (none when it does not wrap).</summary>
        double TextWidth(TableCell cell, double width)
        {
            return cell != null && !cell.WordWrap ? double.MaxValue : (cell != null && cell.TextWidth > 0 ? cell.TextWidth : width - (cell == null ? 0 : cell.TextLeft)) - 2 * CellPadding
                - (cell != null && cell.Image != null && cell.ImageLeft ? PageCell.ImageSize(cell.Image).Width : 0);
        }

        /// <summary>The width of <paramref name="count"/> columns from <paramref name="col"/>.</summary>
        double ColumnsWidth(int col, int count)
        {
            double w = 0;
            for (int c = col; c < col + count; c++)
                w += _colWidths[c];
            return w;
        }

        /// <summary>The height of <paramref name="count"/> rows from <paramref name="row"/> (up to the table's end).</summary>
        double RowsHeight(int row, int count)
        {
            double h = 0;
            for (int r = row; r < Math.Min(row + count, _rowHeights.Length); r++)
                h += _rowHeights[r];
            return h;
        }

        /// <summary>The most rows a cell of <paramref name="row"/> spans that keeps them together.</summary>
        int SpanDown(int row)
        {
            int n = 1;
            foreach (TableCell c in _cells)
                if (c._row == row && !c.VertSplitCopy)
                    n = Math.Max(n, c.SpanRows);
            return n;
        }

        /// <summary>Whether a cell of a row above spans down over the cell at <paramref name="row"/>, <paramref name="col"/>.</summary>
        bool Covered(int row, int col)
        {
            return _cells.Exists(c => c._row < row && row < c._row + c.SpanRows && c._col <= col && col < c._col + Span(c._row, c._col));
        }

        internal override void LayoutContent(LayoutContext ctx, double x, double width)
        {
            int nCols = Math.Max(1, _cols.Count), free = 0;
            double given = 0;
            _colWidths = new double[nCols];
            for (int c = 0; c < nCols; c++)
            {
                _colWidths[c] = c < _cols.Widths.Count ? _cols.Widths[c] : 0;
                given += _colWidths[c];
                if (_colWidths[c] <= 0)
                    free++;
            }
            for (int c = 0; c < nCols; c++)
                if (_colWidths[c] <= 0)
                    _colWidths[c] = (given < width ? width - given : width) / free;
            double[] heights = _rowHeights = new double[_rows.Count];
            for (int r = 0; r < heights.Length; r++)
            {
                double h = 0;
                for (int c = 0; c < _cols.Count; c += Span(r, c))
                {
                    TableCell cell = FindCell(r, c);
                    Font font = ctx.GetFont(cell?.Font ?? GetCellStyle(r, c).Font);
                    int lines = cell == null ? 1 : cell.Image != null && cell.Text.Length == 0 ? 0 : ctx.Wrap(ctx.ExpandTags(cell.Text), font, TextWidth(cell, ColumnsWidth(c, Span(r, c)))).Count;
                    double text = (cell == null ? 0 : cell.TextTop) + lines * font.GetHeight(ctx.Graphics), image = cell?.Image == null ? 0 : PageCell.ImageSize(cell.Image).Height;
                    h = Math.Max(h, cell != null && cell.ImageLeft ? Math.Max(text, image) : text + image);
                    if (cell != null)
                        foreach (var t in cell.Texts)
                            h = Math.Max(h, t.Top + t.Text.Split('\n').Length * (t.Font == null ? font : ctx.GetFont(t.Font)).GetHeight(ctx.Graphics));
                }
                heights[r] = r < _rows.Heights.Count && _rows.Heights[r] > 0 ? _rows.Heights[r] : h + 2 * CellPadding;
            }

            TableVectorGroup header = _rowGroups.GetPageHeader(), footer = _rowGroups.GetPageFooter();
            double headerHeight = header == null ? 0 : RowsHeight(header.Position, header.Count), footerHeight = footer == null ? 0 : RowsHeight(footer.Position, footer.Count);
            _tablePages.Clear();
            // Columns that do not fit across the body go on in further bands, each band's rows on pages of their own.
            for (int first = 0, last; first < nCols; first = last)
            {
                double used = _colWidths[first], top = 0;
                for (last = first + 1; last < nCols && used + _colWidths[last] <= width + 0.5; last++)
                    used += _colWidths[last];
                if (first > 0 && ctx.Y > 0)
                    ctx.NewPage();
                _spans.Clear();
                for (int r = 0; r < heights.Length; r++)
                {
                    // A page the rows go on from ends with the footer rows, and the next begins with the header rows:
                    // a keep-together group, and the rows a cell spans down (but one that shows its content in each part), go onto one page where they fit in the room those leave.
                    bool headed = header != null && r > header.LastPosition, footed = footer != null && r < footer.Position;
                    double room = ctx.BodyHeight - (headed ? headerHeight : 0) - (footed ? footerHeight : 0), need = heights[r];
                    TableVectorGroup keep = FindUnsplittableGroupAt(r);
                    if (keep != null && RowsHeight(keep.Position, keep.Count) <= room)
                        need = Math.Max(need, RowsHeight(keep.Position, keep.Count));
                    if (RowsHeight(r, SpanDown(r)) <= room)
                        need = Math.Max(need, RowsHeight(r, SpanDown(r)));
                    if (ctx.Y > top && ctx.Y + need + (footed ? footerHeight : 0) > ctx.BodyHeight)
                    {
                        double end = ctx.Y;
                        if (footed)
                            for (int f = footer.Position; f <= footer.LastPosition && f < heights.Length; f++)
                                PlaceRow(ctx, f, heights[f], x, first, last, false);
                        ctx.NewPage();
                        if (headed)
                            for (int h = header.Position; h <= header.LastPosition && h < heights.Length; h++)
                                PlaceRow(ctx, h, heights[h], x, first, last, false);
                        top = ctx.Y;
                        // A cell spanning down over the break is cut there and goes on (its frame and back, and its content where it copies it) over its rows here.
                        _spans.RemoveAll(s => s.Value <= r);
                        for (int i = 0; i < _spans.Count; i++)
                        {
                            PageCell rest = _spans[i].Key.Split((float)end, (float)ctx.Y, (float)RowsHeight(r, _spans[i].Value - r));
                            ctx.Page.Items.Add(rest);
                            _spans[i] = new KeyValuePair<PageCell, int>(rest, _spans[i].Value);
                        }
                    }
                    PlaceRow(ctx, r, heights[r], x, first, last, true);
                }
            }
        }

        /// <summary>The cells placed that span down, each with the row below its last.</summary>
        readonly List<KeyValuePair<PageCell, int>> _spans = new List<KeyValuePair<PageCell, int>>();

        TableVectorGroup FindUnsplittableGroupAt(int row)
        {
            foreach (TableVectorGroup g in _rowGroups)
                if (g.Position == row && g.SplitBehavior == SplitBehaviorEnum.Never)
                    return g;
            return null;
        }

        /// <summary>Rows placed on each page (row, height, top, band of columns first..last-1), for the fragments.</summary>
        internal readonly List<KeyValuePair<C1Page, List<double[]>>> _tablePages = new List<KeyValuePair<C1Page, List<double[]>>>();

        /// <summary>Places the cells of a row that lie in the columns first..last-1 (a cell spanning past them is cut to them), each over the rows it spans, but those a cell above spans over.</summary>
        void PlaceRow(LayoutContext ctx, int row, double height, double x, int first, int last, bool own)
        {
            for (int c = 0; c < last; c += Span(row, c))
            {
                int from = Math.Max(c, first), to = Math.Min(c + Span(row, c), last);
                if (to <= from || Covered(row, c))
                    continue;
                Style style = GetCellStyle(row, c);
                TableCell cell = FindCell(row, c) ?? new TableCell();
                Font font = ctx.GetFont(cell.Font ?? style.Font);
                double colWidth = ColumnsWidth(from, to - from);
                RectangleF rc = new RectangleF((float)(x + ColumnsWidth(first, from - first)), (float)ctx.Y, (float)colWidth, (float)RowsHeight(row, cell.SpanRows));
                Color color = cell.TextColor.IsEmpty ? style.TextColor : cell.TextColor;
                PageCell item;
                ctx.Page.Items.Add(item = new PageCell(ctx.Wrap(ctx.ExpandTags(cell.Text), font, TextWidth(cell, colWidth)),
                    font, font.GetHeight(ctx.Graphics), color, cell.BackColor.IsEmpty ? style.BackColor : cell.BackColor, rc, (float)CellPadding) { Image = cell.Image, Alignment = cell.Alignment,
                    ImageLeft = cell.ImageLeft, TextLeft = (float)cell.TextLeft, TextWidth = (float)cell.TextWidth, TextTop = (float)cell.TextTop,
                    TextAlignVert = cell.TextAlignVert,
                    ImageAlignHorz = cell.ImageAlignHorz, ImageAlignVert = cell.ImageAlignVert, Framed = GridLines,
                    Copied = cell.VertSplitCopy, Texts = cell.Texts.ConvertAll(t => (ctx.ExpandTags(t.Text), t.Left, t.Width, t.Top, t.Alignment, (t.Font == null ? font : ctx.GetFont(t.Font)), t.Color.IsEmpty ? color : t.Color)) });
                if (own && cell.SpanRows > 1)
                    _spans.Add(new KeyValuePair<PageCell, int>(item, row + cell.SpanRows));
            }
            if (own)
            {
                if (_tablePages.Count == 0 || _tablePages[_tablePages.Count - 1].Key != ctx.Page)
                    _tablePages.Add(new KeyValuePair<C1Page, List<double[]>>(ctx.Page, new List<double[]>()));
                _tablePages[_tablePages.Count - 1].Value.Add(new double[] { row, height, ctx.Y, first, last });
            }
            ctx.Advance(height);
        }

        /// <summary>
        /// The fragment holding vector <paramref name="pos"/>, the offset of that vector in it and
        /// the size of <paramref name="count"/> vectors from it; false when it was not laid out.
        /// </summary>
        internal bool _GetRowBounds(int pos, int count, ref RenderTableFragment frag, ref double lPos, ref double lSize)
        {
            foreach (RenderFragment f in _fragments)
            {
                RenderTableFragment tf = (RenderTableFragment)f;
                int iFrom, iTo;
                RenderTableFragment.FindVectors(tf._vectorsRow, pos, pos + count - 1, out iFrom, out iTo);
                if (iFrom > iTo || tf._vectorsRow.Length == 0 || tf._vectorsRow[iFrom] != pos)
                    continue;
                frag = tf;
                lPos = 0;
                for (int i = 0; i < iFrom; i++)
                    lPos += tf._vectorsRowHt[i];
                lSize = 0;
                for (int i = iFrom; i <= iTo; i++)
                    lSize += tf._vectorsRowHt[i];
                return true;
            }
            return false;
        }

        internal bool _GetColumnBounds(int pos, int count, ref RenderTableFragment frag, ref double lPos, ref double lSize)
        {
            if (_fragments.Count == 0 || pos < 0 || pos >= _cols.Count)
                return false;
            RenderTableFragment tf = (RenderTableFragment)_fragments[0];
            frag = tf;
            lPos = 0;
            lSize = 0;
            for (int i = 0; i < tf._vectorsCol.Length; i++)
            {
                if (tf._vectorsCol[i] < pos)
                    lPos += tf._vectorsColWd[i];
                else if (tf._vectorsCol[i] < pos + count)
                    lSize += tf._vectorsColWd[i];
            }
            return true;
        }

        internal void FillFragment(RenderTableFragment f)
        {
            List<double[]> rows = null;
            foreach (var p in _tablePages)
                if (p.Key == f.Page)
                    rows = p.Value;
            rows = rows ?? new List<double[]>();
            f._vectorsRow = rows.ConvertAll(r => (int)r[0]).ToArray();
            f._vectorsRowHt = rows.ConvertAll(r => r[1]).ToArray();
            // Repeated header rows sit above the table's own rows on the page.
            f._offsetOnPageY = rows.Count > 0 ? rows[0][2] - (f.BoundsOnPage.Y - f.Page.ResolvedPage.Body.Bounds.Y) : 0;
            // The page's band of columns.
            int first = rows.Count > 0 ? (int)rows[0][3] : 0, last = Math.Min(rows.Count > 0 ? (int)rows[0][4] : _cols.Count, _cols.Count);
            f._vectorsCol = new int[Math.Max(0, last - first)];
            f._vectorsColWd = new double[f._vectorsCol.Length];
            for (int c = first; c < last; c++)
            {
                f._vectorsCol[c - first] = c;
                f._vectorsColWd[c - first] = _colWidths[c];
            }
            f._widthon_ = f.Bounds.Width;
            f._heighton_ = f.Bounds.Height;
        }

        #region IBindingHost

        C1PrintDocument IBindingHost.GetRenderingDocument()
        {
            return Document;
        }

        C1DataBinding IBindingHost.GetEffectiveDataBindingContainer(C1DataBinding current)
        {
            return null;
        }

        IDocumentLocation IBindingHost.GetLocationProvider()
        {
            return null;
        }

        #endregion
    }

    public class RenderTableFragment : RenderFragment
    {
        internal int[] _vectorsRow = new int[0];
        internal double[] _vectorsRowHt = new double[0];
        internal int[] _vectorsCol = new int[0];
        internal double[] _vectorsColWd = new double[0];
        internal double _widthon_;
        internal double _heighton_;
        internal double _offsetOnPageX;
        internal double _offsetOnPageY;

        public new RenderTable RenderObject { get { return (RenderTable)_renderObject; } }

        /// <summary>
        /// The first and last index in the ascending <paramref name="vectors"/> whose vector lies
        /// in from..to; <paramref name="iFrom"/> passes <paramref name="iTo"/> when none does.
        /// </summary>
        internal static void FindVectors(int[] vectors, int from, int to, out int iFrom, out int iTo)
        {
            iFrom = 0;
            while (iFrom < vectors.Length && vectors[iFrom] < from)
                iFrom++;
            iTo = vectors.Length - 1;
            while (iTo >= 0 && vectors[iTo] > to)
                iTo--;
        }
    }

    #endregion

    #region Index

    public class IndexEntry : IOwnedCollectionItem
    {
        [XmlAttribute("Text")] string _text = string.Empty;
        [XmlAttribute("Level")] int _level;
        object _owner;

        internal IndexEntry()
        {
        }

        public IndexEntry(string text, int level)
        {
            _text = text ?? string.Empty;
            _level = level;
        }

        public string Text { get { return _text; } }
        public int Level { get { return _level; } }

        /// <summary>The index holding the entry.</summary>
        public RenderIndex Index
        {
            get
            {
                IndexEntryCollection c = _owner as IndexEntryCollection;
                return c == null ? null : c.Owner as RenderIndex;
            }
        }

        object IOwnedCollectionItem.Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }
    }

    /// <summary>An alphabetical index: its entries sorted by text, each drawn in its level's style.</summary>
    public class RenderIndex : RenderObject
    {
        [XmlElement("Entries"), C1TypeSerialization(C1TypeSerializationEnum.Content)] IndexEntryCollection _entries;
        [XmlElement("LevelStyles"), C1TypeSerialization(C1TypeSerializationEnum.Content)] IndexEntryStyles _levelStyles;
        bool _sorted;
        const double LevelIndent = 12;

        public RenderIndex()
        {
            _entries = new IndexEntryCollection(this);
            _levelStyles = new IndexEntryStyles(this);
        }

        public IndexEntryCollection Entries { get { return _entries; } }
        public IndexEntryStyles LevelStyles { get { return _levelStyles; } }

        /// <summary>An entry was put into an index: that index sorts its entries again before layout.</summary>
        internal static void OnEntryAdded(IndexEntry entry)
        {
            RenderIndex index = entry.Index;
            if (index != null)
                index._sorted = false;
        }

        internal IList<IndexEntry> SortedEntries
        {
            get
            {
                List<IndexEntry> list = new List<IndexEntry>();
                foreach (IndexEntry e in _entries)
                    list.Add(e);
                list.Sort((p, q) => string.Compare(p.Text, q.Text, StringComparison.CurrentCultureIgnoreCase));
                _sorted = true;
                return list;
            }
        }

        internal override void LayoutContent(LayoutContext ctx, double x, double width)
        {
            foreach (IndexEntry e in SortedEntries)
            {
                Style style = _levelStyles[e.Level];
                Font font = ctx.GetFont(style.Font);
                double indent = e.Level * LevelIndent;
                foreach (string line in ctx.Wrap(e.Text, font, width - indent))
                {
                    double h = font.GetHeight(ctx.Graphics);
                    ctx.Reserve(h);
                    ctx.Page.Items.Add(new PageText(line, font, style.TextColor, style.BackColor,
                        new RectangleF((float)(x + indent), (float)ctx.Y, (float)(width - indent), (float)h)));
                    ctx.Advance(h);
                }
            }
            base.LayoutContent(ctx, x, width);
        }
    }

    #endregion

    #region Input forms

    public enum UserActionEnum
    {
        None,
        MouseClick,
        MouseEnter,
        MouseLeave,
        GotFocus,
        LostFocus,
        ValueChanged,
    }

    /// <summary>What a document does when the user acts on one of its input controls.</summary>
    public abstract class ActionHandlerBase
    {
    }

    public class InputAction
    {
        public InputAction(UserActionEnum userAction, ActionHandlerBase actionHandler)
        {
            UserAction = userAction;
            ActionHandler = actionHandler;
        }

        public UserActionEnum UserAction { get; private set; }
        public ActionHandlerBase ActionHandler { get; private set; }
    }

    /// <summary>A control of an input form placed in the document.</summary>
    public abstract class RenderInputBase : RenderObject
    {
        readonly List<InputAction> _inputActions = new List<InputAction>();

        public IList<InputAction> InputActions { get { return _inputActions; } }

        public bool HasInputActions { get { return _inputActions.Count > 0; } }

        internal override RenderFragment CreateFragment(C1Page page)
        {
            return new RenderInputFragment();
        }
    }

    /// <summary>A push button with a caption.</summary>
    public class RenderInputButton : RenderInputBase
    {
        [XmlAttribute("Text")] string _text = string.Empty;

        public RenderInputButton()
        {
        }

        public RenderInputButton(string text)
        {
            _text = text ?? string.Empty;
        }

        public string Text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; }
        }

        internal override void LayoutContent(LayoutContext ctx, double x, double width)
        {
            Font font = ctx.GetFont(Style.Font);
            SizeF size = ctx.Graphics.MeasureString(_text, font);
            double h = font.GetHeight(ctx.Graphics) + 8;
            ctx.Reserve(h);
            ctx.Page.Items.Add(new PageCell(new[] { _text }, font, (float)(h - 8), Style.TextColor, SystemColors.Control,
                new RectangleF((float)x, (float)ctx.Y, Math.Min((float)width, size.Width + 16), (float)h), 4));
            ctx.Advance(h);
        }
    }

    public class RenderInputFragment : RenderFragment
    {
        public C1PrintDocument Document { get { return Page.Document; } }

        public int PageIndex { get { return Page.Index; } }

        /// <summary>The control's bounds on the page.</summary>
        public RectangleD InnerBoundsOnPage { get { return BoundsOnPage; } }

        /// <summary>The button Enter presses while this control has focus: the document's.</summary>
        public RenderInputButton AcceptButton { get { return Document.AcceptButton; } }
    }

    public enum FormsKeyActionEnterEnum
    {
        None,
        Tab,
        Click,
    }

    public enum FormsKeyActionTabEnum
    {
        Page,
        Fragment,
        Form,
        Document,
        CycleDocument,
        Application,
    }

    #endregion
}
