// Stand-in for the grid library's (C1.Win.FlexGrid) enums, event arguments, delegates and small
// helper types that parts 001, 010, 011 and 012 use with C1FlexGrid. Only the members they call.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.FlexGrid
{
    public enum AllowDraggingEnum { None, Columns }
    public enum AllowPinning { None }
    public enum AllowSortingEnum { None, SingleColumn }
    /// <summary>Any value other than None merges adjacent fixed cells holding the same text.</summary>
    public enum AllowMergingEnum { None }
    public enum DrawModeEnum { Normal, OwnerDraw }
    public enum SelectionModeEnum { Default, Row }
    public enum HoverMode { None, Row }
    [Flags] public enum ScrollFlags { None = 0, AlwaysVisible = 1 }
    [Flags] public enum SortFlags { None = 0, Ascending = 1, Descending = 2 }
    [Flags] public enum EditFlags { None = 0 }
    public enum IconsStyle { Default }
    public enum AggregateEnum { None }
    public enum AllowFiltering { Default }
    public enum TextAlignEnum { LeftTop, LeftCenter, LeftBottom, CenterTop, CenterCenter, CenterBottom, RightTop, RightCenter, RightBottom, GeneralTop, GeneralCenter, GeneralBottom }
    public enum ImageAlignEnum { LeftTop, LeftCenter, LeftBottom, CenterTop, CenterCenter, CenterBottom, RightTop, RightCenter, RightBottom }
    /// <summary>Area under a point. The grid reports Cell for scrollable cells; Data is kept for callers that test it.</summary>
    public enum HitTestTypeEnum { None, Cell, ColumnHeader, RowHeader, ColumnResize, RowResize, ParentColumnResize, ParentRowResize, SizingDblClickColumnResize, Data }

    /// <summary>Groups (or, with group false, only sorts) the rows by the values of one column.</summary>
    public class GroupDescription
    {
        public GroupDescription(string propertyName, ListSortDirection sortDirection, bool group)
        {
            PropertyName = propertyName;
            SortDirection = sortDirection;
            Group = group;
        }

        public string PropertyName { get; }
        public ListSortDirection SortDirection { get; }
        public bool Group { get; }
    }

    /// <summary>A block of cells from (r1, c1) to (r2, c2).</summary>
    public struct CellRange
    {
        internal C1FlexGridBase _grid;
        internal int r1, c1, r2, c2;

        internal CellRange(C1FlexGridBase grid, int row1, int col1, int row2, int col2)
        {
            _grid = grid; r1 = row1; c1 = col1; r2 = row2; c2 = col2;
        }

        public int TopRow => Math.Min(r1, r2);
        public int BottomRow => Math.Max(r1, r2);
        public int LeftCol => Math.Min(c1, c2);
        public int RightCol => Math.Max(c1, c2);

        public bool IsValid => _grid != null && TopRow >= 0 && LeftCol >= 0
            && BottomRow < _grid.Rows.Count && RightCol < _grid.Cols.Count;

        internal bool Contains(int row, int col) => IsValid && row >= TopRow && row <= BottomRow && col >= LeftCol && col <= RightCol;
    }

    /// <summary>Row, column and area under a point of the grid.</summary>
    public class HitTestInfo
    {
        internal HitTestInfo(HitTestTypeEnum type, int row, int column, Point point)
        {
            Type = type; Row = row; Column = column; Point = point;
        }

        public HitTestTypeEnum Type { get; }
        public int Row { get; }
        public int Column { get; }
        public Point Point { get; }
    }

    /// <summary>Field lookups by position and by name that grid tools use.</summary>
    public interface IFlexDataGrid
    {
        string GetFieldNameByPos(int row, int col);
        string GetFieldCaption(string propertyName);
    }

    /// <summary>A control the grid shows in the detail area under a row; the grid calls these methods.</summary>
    public interface IC1FlexGridRowDetail
    {
        void Setup(C1FlexGrid parentGrid, int rowIndex);
        void UpdateSize(C1FlexGrid parentGrid, int rowIndex, Size proposedSize);
        void Removing(C1FlexGrid parentGrid, int rowIndex);
    }

    public delegate void BeforeMouseDownEventHandler(object sender, BeforeMouseDownEventArgs e);
    public delegate void DragRowColEventHandler(object sender, DragRowColEventArgs e);
    public delegate void SortColEventHandler(object sender, SortColEventArgs e);
    public delegate void RangeEventHandler(object sender, RangeEventArgs e);
    public delegate void OwnerDrawCellEventHandler(object sender, OwnerDrawCellEventArgs e);

    public class BeforeMouseDownEventArgs : CancelEventArgs
    {
        public BeforeMouseDownEventArgs(MouseButtons button, int x, int y)
        {
            Button = button; X = x; Y = y;
        }

        public MouseButtons Button { get; }
        public int X { get; }
        public int Y { get; }
    }

    /// <summary>Column Col, taken from header row Row, is being dragged to position Position.</summary>
    public class DragRowColEventArgs : CancelEventArgs
    {
        public DragRowColEventArgs(int row, int col, int position)
        {
            Row = row; Col = col; Position = position;
        }

        public int Row { get; }
        public int Col { get; }
        public int Position { get; }
    }

    public class SortColEventArgs : CancelEventArgs
    {
        public SortColEventArgs(int col, SortFlags order)
        {
            Col = col; Order = order;
        }

        public int Col { get; }
        public SortFlags Order { get; }
    }

    public class RangeEventArgs : EventArgs
    {
        public RangeEventArgs(CellRange oldRange, CellRange newRange)
        {
            OldRange = oldRange; NewRange = newRange;
        }

        public CellRange OldRange { get; }
        public CellRange NewRange { get; }
    }

    /// <summary>Menu about to open over the header of column Col; items added to ContextMenuStrip are shown.</summary>
    public class ColumnContextMenuOpeningEventArgs : CancelEventArgs
    {
        public ColumnContextMenuOpeningEventArgs(int col, ContextMenuStrip contextMenuStrip)
        {
            Col = col; ContextMenuStrip = contextMenuStrip;
        }

        public int Col { get; }
        public ContextMenuStrip ContextMenuStrip { get; }
    }

    public class GridErrorEventArgs : EventArgs
    {
        public GridErrorEventArgs(int row, int col, Exception exception, bool handled)
        {
            Row = row; Col = col; Exception = exception; Handled = handled;
        }

        public int Row { get; }
        public int Col { get; }
        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    /// <summary>A cell about to be painted; set Handled after painting it yourself (DrawCell paints the default look).</summary>
    public class OwnerDrawCellEventArgs : EventArgs
    {
        readonly C1FlexGridBase _grid;

        internal OwnerDrawCellEventArgs(C1FlexGridBase grid, Graphics graphics, int row, int col, Rectangle bounds, CellStyle style, string text)
        {
            _grid = grid; Graphics = graphics; Row = row; Col = col; Bounds = bounds; Style = style; Text = text;
        }

        public Graphics Graphics { get; }
        public int Row { get; }
        public int Col { get; }
        public Rectangle Bounds { get; }
        public CellStyle Style { get; set; }
        internal string Text { get; set; }
        public Image Image { get; set; }
        public bool Handled { get; set; }

        public void DrawCell()
        {
            _grid.PaintCell(Graphics, Bounds, Style, Text, Image);
        }
    }

    /// <summary>The grid draws its own scroll bars (child controls), so these report their state.</summary>
    public class ThemeScrollBarsInfo
    {
        readonly C1FlexGridBase _grid;

        internal ThemeScrollBarsInfo(C1FlexGridBase grid)
        {
            _grid = grid;
        }

        public bool Use => true;
        public bool HorizontalScrollBarIsVisible => _grid.HorizontalScrollBarShown;
        public int HorizontalScrollBarHeight => SystemInformation.HorizontalScrollBarHeight;
    }

    public class ColumnPickerInfo
    {
        public ColumnPicker.ColumnPickerSearchMode SearchMode { get; set; }
    }
}

namespace C1.Win.FlexGrid.ColumnPicker
{
    public enum ColumnPickerSearchMode { None, Highlight }

    /// <summary>A view the grid can show to pick visible columns (set with C1FlexGrid.SetColumnPickerView).</summary>
    public interface IColumnPickerView
    {
        /// <summary>Size the grid gives the view's window.</summary>
        System.Drawing.Size ViewDefaultSize { get; }
        /// <summary>Builds the view's content before the grid shows it (theme: the grid's theme, or null).</summary>
        void Initialize(object theme);
        /// <summary>Drops what Initialize built, once the grid has closed the view.</summary>
        void ReleaseResources();
    }

    /// <summary>An entry of a column picker list; Visible tells whether the entry is listed.</summary>
    public class ColumnPickerItemBase
    {
        public bool Visible { get; set; } = true;
    }

    public class ColumnPickerItem : ColumnPickerItemBase
    {
        public ColumnPickerItem(Column column)
        {
            Column = column;
        }

        public Column Column { get; }
    }
}

namespace C1.Win.FlexGrid.Util.BaseControls
{
    public enum BorderStyleEnum { None, FixedSingle }
}
