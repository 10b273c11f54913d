// The rest of the grid's view (the part holds one piece of the partial class View): its state,
// styles, columns and rows. Written from what View.cs, the split layouts and the coordinator call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.TrueDBGrid.Util;

namespace C1.Win.TrueDBGrid.BaseGrid
{
    internal interface IEditHost
    {
        void ComboClosed();
        void ShowTooltip();
        bool IsEditorModified();
    }

    internal interface IGridHost
    {
    }

    public partial class View
    {
        #region Construction

        internal View()
        {
            Rows = new ViewRowList(this);
            DisplayColumns = new C1DisplayColumnCollection(this);
            VerticalBar = new ViewScrollBar(this, ScrollOrientation.VerticalScroll);
            HorizontalBar = new ViewScrollBar(this, ScrollOrientation.HorizontalScroll);
        }

        internal View(Frame frame) : this()
        {
            Grid = (C1TrueDBGrid)frame;
            CreateStyles(null);
        }

        /// <summary>A new view like the source (a new split): same styles, settings and columns.</summary>
        internal View(View source) : this()
        {
            Grid = source.Grid;
            CreateStyles(source);
            ColumnHeaders = source.ColumnHeaders;
            footerVisible = source.footerVisible;
            filterBarVisible = source.filterBarVisible;
            HeaderDividerVisible = source.HeaderDividerVisible;
            HeaderDividerHeight = source.HeaderDividerHeight;
            LastEditRow = source.LastEditRow;
            VerticalSplitGroup = source.VerticalSplitGroup;
            Marquee = source.Marquee;
            AllowRowSizing = source.AllowRowSizing;
            ClientArea = source.ClientArea;
            SizeMode = source.SizeMode;
            SizeWidth = source.SizeWidth;
            foreach (C1DisplayColumn c in source.DisplayColumns)
                DisplayColumns.Add(new C1DisplayColumn(this, c));
            Rows = new ViewRowList(this, source.Rows);
            CurrentRow = source.CurrentRow;
            CurrentColumn = source.CurrentColumn;
            TopOffset = source.TopOffset;
            LayoutPending = true;
        }

        /// <summary>Takes the grid's settings and columns; called once the view is in the grid.</summary>
        internal void InitializeView()
        {
            ColumnHeaders = Grid.ColumnHeaders;
            footerVisible = Grid.ColumnFooters;
            filterBarVisible = Grid.FilterBar;
            HeaderDividerVisible = Grid.RecordSelectors;
            Marquee = Grid.MarqueeStyle;
            AllowRowSizing = Grid.AllowRowSizing;
            OnColumnsReset(Grid.Columns);
            RebuildRows(DataRowCount);
            LayoutPending = true;
        }

        private void CreateStyles(View source)
        {
            RowStyle = Style.CreateChild(null, source?.RowStyle ?? Grid.Style);
            HeadingStyle = Style.CreateChild(null, source?.HeadingStyle ?? Grid.HeadingStyle);
            FooterStyle = Style.CreateChild(null, source?.FooterStyle ?? Grid.FooterStyle);
            EditorStyle = Style.CreateChild(null, source?.EditorStyle ?? Grid.EditorStyle);
            RecordSelectorStyle = Style.CreateChild(null, source?.RecordSelectorStyle ?? Grid.RecordSelectorStyle);
            ColumnSelectorStyle = Style.CreateChild(null, source?.ColumnSelectorStyle ?? Grid.HeadingStyle);
            HeadingHotStyle = Style.CreateChild(null, source?.HeadingHotStyle ?? Grid.HeadingStyle);
            RowStyle.Changed += OnStyleChanged;
            HeadingStyle.Changed += OnStyleChangedRefresh;
            FooterStyle.Changed += OnStyleChangedRefresh;
            RecordSelectorStyle.Changed += OnStyleChangedInvalidate;
            HeadingHotStyle.Changed += OnHeaderDividerStyleChanged;
            CaptionHeight = Grid.CaptionHeight;
            RowHeight = Grid.CaptionHeight;
            FooterHeight = Grid.CaptionHeight;
            HeaderDividerHeight = 16;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        public virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                HideEditors();
                VerticalBar.Dispose();
                HorizontalBar.Dispose();
            }
        }

        #endregion

        #region Owner and styles

        internal C1TrueDBGrid Grid;

        /// <summary>The cell style of the split (parent of its columns' styles).</summary>
        internal Style RowStyle;
        internal Style HeadingStyle;
        internal Style FooterStyle;
        internal Style EditorStyle;
        internal Style RecordSelectorStyle;
        /// <summary>Parent styles of the columns' column-selector and hot-header styles.</summary>
        internal Style ColumnSelectorStyle, HeadingHotStyle;

        #endregion

        #region Columns and rows

        public C1DisplayColumnCollection DisplayColumns { get; internal set; }
        internal ViewRowList Rows;
        internal int[] ColumnIndexes;

        /// <summary>Makes a display column for a data column (NewDisplayColumn), and appends it (CreateDisplayColumn).</summary>
        internal C1DisplayColumn NewDisplayColumn(C1DataColumn c) => new C1DisplayColumn(this, c) { unbound = false };

        internal C1DisplayColumn CreateDisplayColumn(C1DataColumn c)
        {
            C1DisplayColumn dc = NewDisplayColumn(c);
            DisplayColumns.Add(dc);
            return dc;
        }

        /// <summary>Number of rows the view is built for: the bound rows and the add-new row.</summary>
        internal int DataRowCount => (Grid?.GetRowCount() ?? 0) + (HasAddNewRow ? 1 : 0);

        /// <summary>Replaces the display columns with one per data column (OnColumnsReset).</summary>
        internal virtual void RebuildColumns(C1DataColumnCollection columns)
        {
            foreach (C1DisplayColumn dc in DisplayColumns)
                dc.Dispose();
            DisplayColumns.Clear();
            if (columns != null)
                foreach (C1DataColumn c in columns)
                    if (c.Level == 0)
                        AddCol(c);
            ScrollLeft = 0;
            CurrentColumn = 0;
            CachedLeftColumn = CachedRightColumn = -1;
            AddBandColumns();
        }

        /// <summary>Adds the display columns of child levels (hierarchical views).</summary>
        internal virtual void AddBandColumns()
        {
        }

        internal void OnColumnsReset(C1DataColumnCollection columns)
        {
            initializeColumnLines(columns);
        }

        /// <summary>Builds the columns, then lets multiple-line layouts assign lines.</summary>
        internal virtual void initializeColumnLines(C1DataColumnCollection cols)
        {
            RebuildColumns(cols);
            RecalcLayout(false);
        }

        protected internal virtual void AddCol(C1DataColumn c)
        {
            CreateDisplayColumn(c);
        }

        internal void RemoveCol(C1DataColumn c)
        {
            C1DisplayColumn dc = DisplayColumns[c];
            if (dc == null)
                return;
            DisplayColumns.RemoveAt(DisplayColumns.IndexOf(dc));
            dc.Dispose();
            RecalcLayout(false);
        }

        internal void RemoveColumn(int index)
        {
            if (index < 0 || index >= DisplayColumns.Count)
                return;
            C1DisplayColumn dc = DisplayColumns[index];
            DisplayColumns.RemoveAt(index);
            dc.Dispose();
            if (CurrentColumn >= DisplayColumns.Count)
                CurrentColumn = Math.Max(0, DisplayColumns.Count - 1);
            RecalcLayout(false);
        }

        internal void InsertColumn(int index, C1DataColumn c)
        {
            C1DisplayColumn dc = new C1DisplayColumn(this, c) { unbound = false };
            DisplayColumns.Insert(Math.Min(Math.Max(index, 0), DisplayColumns.Count), dc);
            RecalcLayout(false);
        }

        /// <summary>Makes room before a column is inserted (the current column keeps its column).</summary>
        internal void PrepareColumnInsert(int index)
        {
            if (CurrentColumn >= index)
                CurrentColumn++;
        }

        /// <summary>Adds the display column of a new data column (if it has none).</summary>
        internal void CreateColumns(C1DataColumn c)
        {
            if (DisplayColumns[c] == null)
                AddCol(c);
            RecalcLayout(false);
        }

        internal void OnColumnVisibilityChanged(C1DataColumn c, bool value)
        {
            C1DisplayColumn dc = DisplayColumns[c];
            if (dc != null)
                dc.Visible = value;
        }

        /// <summary>Re-lays out after a display column changed (hierarchical views open its level).</summary>
        internal virtual void OnDisplayColumnChanged(int col)
        {
            RecalcLayout(false);
            InvalidateGrid();
        }

        internal void displayCollectionClearedComplete(C1DisplayColumnCollection columns)
        {
            CurrentColumn = 0;
            ScrollLeft = 0;
            RecalcLayout(false);
        }

        /// <summary>Rebuilds the row list for the given number of rows.</summary>
        internal virtual void RebuildRows(int num)
        {
            Rows.Clear();
            for (int i = 0; i < num; i++)
                Rows.AppendRow(new ViewRow());
            if (CurrentRow >= num)
                CurrentRow = Math.Max(0, num - 1);
            int pos = Grid?.Row ?? -1;
            if (pos >= 0 && pos < num && !IsEditing)
                CurrentRow = GetRowIndexByValue(pos);
            ResetTopBottomRow();
            LayoutPending = true;
        }

        protected internal virtual void AddRow(int row)
        {
            Rows.InsertRow(Math.Min(row, Rows.Count), new ViewRow());
            RecalcLayout(false);
            InvalidateGrid();
        }

        internal void MoveRow(int index, int count)
        {
            RebuildRows(DataRowCount);
            InvalidateGrid();
        }

        internal void OnRowHeightChanged(int row)
        {
            RecalcLayout(false);
            InvalidateGrid();
        }

        internal void OnRowSizeChanged(int row) => OnRowHeightChanged(row);

        protected internal virtual void RowVisibilityChanged(ViewRow viewRow)
        {
            ResetTopBottomRow();
            ComputeRowSizes();
            InvalidateClientRect();
        }

        /// <summary>The data row (index in the bound list) a view row shows (-1: none, as for a group row).</summary>
        internal virtual int GetDataRow(int row) => row;

        /// <summary>The view row found at a position of the row search (rows map one to one).</summary>
        internal int MapRowIndex(int row) => row;

        /// <summary>The view row that shows a data row.</summary>
        internal virtual int GetRowIndexByValue(int dataRow) => dataRow < RowCount ? dataRow : -1;

        /// <summary>Number of rows the view lays out at most (hierarchical: every band row).</summary>
        internal virtual int GetLargestCount() => RowCount;

        #endregion

        #region State

        internal int CurrentRow;
        internal int CurrentColumn;
        internal int LevelValue;
        internal Rectangle ClientArea;
        internal Rectangle ScrollableBounds;
        /// <summary>The column header band (the caption column of inverted and form views).</summary>
        internal Rectangle SplitBounds;
        internal Rectangle FooterRect;
        internal Rectangle filterRect;
        /// <summary>The frozen part of the data area and of the header band.</summary>
        internal Rectangle FrozenDataRect, FrozenHeaderRect;
        /// <summary>Data area of the fixed fields of the form view.</summary>
        internal Rectangle singleColDataRect, singleColTrueDataRect;
        internal int TopOffset;
        internal int ScrollLeft;
        internal int FrozenOffset;
        /// <summary>Total extent of the scrolling columns and of the rows.</summary>
        internal int ColumnAxisExtent, RowAxisExtent;
        internal int CachedTopRow = -1, CachedBottomRow = -1, CachedLeftColumn = -1, CachedRightColumn = -1;
        /// <summary>Cached last column of the split.</summary>
        internal int CachedLastColumn = -1;
        internal int MaxRowWidth;
        internal int SubRows;
        internal int RowHeight;
        internal int CaptionHeight;
        internal int FooterHeight;
        internal bool LayoutPending = true;
        internal bool SuppressBoundsChange;
        internal bool IsInactive;
        internal bool ViewFlag;
        internal bool fixedCol;
        internal bool NavigationHandled;
        /// <summary>Set while a hierarchical view rebuilds its columns or adds band columns.</summary>
        internal bool RebuildingColumns, AddingBandColumns;
        /// <summary>Set when the cell background is painted elsewhere.</summary>
        internal bool CellBackgroundPainted;
        /// <summary>Rows are shown flat (bands off); the last move reset the row (arh).</summary>
        internal bool FlatRows, arh;
        internal Border3DSide borderSide;
        internal Border3DStyle borderStyle = Border3DStyle.Flat;
        internal bool allowHorizontalSplit = true;
        internal bool allowVerticalSplit = true;
        /// <summary>The horizontal split group (splits in one row scroll their rows together).</summary>
        internal int LastEditRow;
        /// <summary>The vertical split group (splits in one column scroll their columns together).</summary>
        internal int VerticalSplitGroup;
        internal SizeModeEnum SizeMode = SizeModeEnum.Scalable;
        internal int SizeWidth = 1;
        internal string Label = string.Empty;
        internal bool IsFocusable = true;
        internal EditState EditState;
        internal int PendingColumn = -1;
        internal int PendingRow = -1;
        internal int DragColumn = -1;
        internal int DropColumn = -1;
        internal Point m_mouseDownPoint;
        internal Point LastMouseClient;
        internal DateTime LastClickTime;
        internal DateTime LastTypeAheadTime;
        internal string TypeAheadBuffer = string.Empty;
        internal Point ButtonCell;
        internal ButtonState HeaderButtonState = ButtonState.Normal;
        internal bool AllowKeyEdit = true;
        internal bool MarqueeVisible;
        internal MarqueeEnum Marquee = MarqueeEnum.DottedCellBorder;
        internal RowSizingEnum AllowRowSizing = RowSizingEnum.AllRows;
        internal RowSizingEnum _rowSizing => AllowRowSizing;
        internal bool footerVisible;
        /// <summary>The filter bar setting (FilterBar's backing field).</summary>
        internal bool filterBarVisible;
        internal bool HeaderDividerVisible = true;
        internal int HeaderDividerHeight = 16;
        internal bool ColumnHeaders = true;
        internal bool FilterActive;
        /// <summary>Context of the column dividers (the view itself).</summary>
        internal object DividerContext => this;
        internal object hvSpace => this;
        internal ViewScrollBar VerticalBar, HorizontalBar;
        internal ViewScrollBar VScrollBar => VerticalBar;

        public string SplitMarker { get; set; } = string.Empty;

        /// <summary>The split's record selectors.</summary>
        internal bool RecordSelectors
        {
            get => HeaderDividerVisible;
            set { HeaderDividerVisible = value; RecalcLayout(false); InvalidateGrid(); }
        }

        internal bool ShowFooters => footerVisible;

        /// <summary>Whether the filter bar shows.</summary>
        public virtual bool FilterBar
        {
            get => filterBarVisible;
            set { filterBarVisible = value; RecalcLayout(false); InvalidateGrid(); }
        }

        internal bool filterBarAvailable => FilterBar;
        internal bool edittingFilters => FilterBar;

        internal bool ShowExpandIcons => true;
        internal Size bjw => new Size(12, Math.Max(12, ScrollOffset - 2));

        internal RightToLeft RightToLeftMode => Grid.RightToLeft;

        /// <summary>Width of the record selectors a layout asks for (-1: none of its own).</summary>
        internal virtual int RecordSelectorWidth => EffectiveHeaderDividerHeight;

        /// <summary>Whether the columns may be selected by their headers and rows by their selectors.</summary>
        internal bool AllowColumnSelection => Grid.AllowColSelect;
        internal bool AllowRowSelection => Grid.AllowRowSelect;

        /// <summary>Hint window shown while a record is resized.</summary>
        internal ResizeHintWindow ResizeHint = new ResizeHintWindow();

        /// <summary>The last frozen column (-1 when none).</summary>
        internal int LastFrozenColumn
        {
            get
            {
                int last = -1;
                for (int i = 0; i < DisplayColumns.Count && DisplayColumns[i].frozenFlag; i++)
                    last = i;
                return last;
            }
        }

        /// <summary>Whether the view freezes the column besides its own setting (no split-level freezing).</summary>
        internal bool IsFrozenByView(C1DisplayColumn col) => false;

        internal C1.Win.TrueDBGrid.SelectedRowCollection SelectedRows => Grid.SelectedRows;
        internal SelectedColumnCollection SelectedCols => Grid.SelectedCols;

        #endregion
    }
}
