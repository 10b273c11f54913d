// Stand-in for the grid library's cell styles (C1.Win.FlexGrid.CellStyle, CellStyleCollection):
// each style holds the values set on it and falls back to its parent style for the rest.
using System.Drawing;
using System.Drawing.Printing;

namespace C1.Win.FlexGrid
{
    public class CellStyle
    {
        readonly C1FlexGridBase _grid;
        readonly CellStyle _parent;
        internal Color? _back, _fore, _searchBack;
        internal Font _font;
        internal Margins _margins;
        internal bool? _wordWrap;
        internal StringTrimming? _trimming;
        internal TextAlignEnum? _textAlign;
        internal ImageAlignEnum? _imageAlign;

        internal CellStyle(C1FlexGridBase grid, CellStyle parent)
        {
            _grid = grid;
            _parent = parent;
            Border = new CellBorder(this, parent?.Border);
        }

        public Color BackColor { get => _back ?? _parent?.BackColor ?? SystemColors.Window; set { _back = value; Changed(); } }
        public Color ForeColor { get => _fore ?? _parent?.ForeColor ?? SystemColors.WindowText; set { _fore = value; Changed(); } }
        /// <summary>Background behind the part of a cell's text that matches the grid's search text.</summary>
        public Color SearchBackColor { get => _searchBack ?? _parent?.SearchBackColor ?? Color.Yellow; set { _searchBack = value; Changed(); } }
        public Font Font { get => _font ?? _parent?.Font ?? _grid.Font; set { _font = value; Changed(); } }
        public Margins Margins { get => _margins ?? _parent?.Margins ?? new Margins(2, 2, 1, 1); set { _margins = value; Changed(); } }
        public bool WordWrap { get => _wordWrap ?? _parent?.WordWrap ?? false; set { _wordWrap = value; Changed(); } }
        public StringTrimming Trimming { get => _trimming ?? _parent?.Trimming ?? StringTrimming.None; set { _trimming = value; Changed(); } }
        public TextAlignEnum TextAlign { get => _textAlign ?? _parent?.TextAlign ?? TextAlignEnum.GeneralCenter; set { _textAlign = value; Changed(); } }
        public ImageAlignEnum ImageAlign { get => _imageAlign ?? _parent?.ImageAlign ?? ImageAlignEnum.LeftCenter; set { _imageAlign = value; Changed(); } }
        public CellBorder Border { get; }

        /// <summary>Copies every value set on the given style into this one.</summary>
        public void MergeWith(CellStyle style)
        {
            if (style == null)
                return;
            _back = style._back ?? _back;
            _fore = style._fore ?? _fore;
            _searchBack = style._searchBack ?? _searchBack;
            _font = style._font ?? _font;
            _margins = style._margins ?? _margins;
            _wordWrap = style._wordWrap ?? _wordWrap;
            _trimming = style._trimming ?? _trimming;
            _textAlign = style._textAlign ?? _textAlign;
            _imageAlign = style._imageAlign ?? _imageAlign;
            Border._width = style.Border._width ?? Border._width;
            Border._color = style.Border._color ?? Border._color;
            Changed();
        }

        internal void Changed()
        {
            _grid.Invalidate();
        }
    }

    /// <summary>The lines drawn at the right and bottom of each cell.</summary>
    public class CellBorder
    {
        readonly CellStyle _owner;
        readonly CellBorder _parent;
        internal int? _width;
        internal Color? _color;

        internal CellBorder(CellStyle owner, CellBorder parent)
        {
            _owner = owner;
            _parent = parent;
        }

        public int Width { get => _width ?? _parent?.Width ?? 1; set { _width = value; _owner.Changed(); } }
        public Color Color { get => _color ?? _parent?.Color ?? SystemColors.ControlLight; set { _color = value; _owner.Changed(); } }
    }

    /// <summary>The grid's built-in styles; every style but Normal falls back to Normal (headers to Fixed).</summary>
    public class CellStyleCollection
    {
        internal CellStyleCollection(C1FlexGridBase grid)
        {
            Normal = new CellStyle(grid, null);
            Alternate = new CellStyle(grid, Normal);
            Fixed = new CellStyle(grid, Normal) { _back = SystemColors.Control, _fore = SystemColors.ControlText };
            Fixed.Border._color = SystemColors.ControlDark;
            Highlight = new CellStyle(grid, Normal) { _back = SystemColors.Highlight, _fore = SystemColors.HighlightText };
            Focus = new CellStyle(grid, Normal);
            Search = new CellStyle(grid, Normal);
            SelectedColumnHeader = new CellStyle(grid, Fixed);
            SelectedRowHeader = new CellStyle(grid, Fixed);
            Hover = new CellStyle(grid, Normal);
            EmptyArea = new CellStyle(grid, Normal) { _back = SystemColors.AppWorkspace };
        }

        public CellStyle Normal { get; }
        public CellStyle Alternate { get; }
        public CellStyle Fixed { get; }
        public CellStyle Highlight { get; }
        public CellStyle Focus { get; }
        public CellStyle Search { get; }
        public CellStyle SelectedColumnHeader { get; }
        public CellStyle SelectedRowHeader { get; }
        public CellStyle Hover { get; }
        public CellStyle EmptyArea { get; }
    }
}
