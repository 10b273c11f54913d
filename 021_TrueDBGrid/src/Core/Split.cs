// A split of the grid (the normal layout; the other layouts derive from it), the view's rows and
// display column collections, and the scroll bar a view places (missing from the part).
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.TrueDBGrid.BaseGrid;
using View = C1.Win.TrueDBGrid.BaseGrid.View;

namespace C1.Win.TrueDBGrid
{
    /// <summary>One split of the grid: a view of the data with its own columns, styles and scrolling.</summary>
    public class Split : View
    {
        internal Split()
        {
        }

        internal Split(Frame frame) : base(frame)
        {
        }

        internal Split(View view) : base(view)
        {
        }

        /// <summary>A range of merged cells.</summary>
        internal struct CellRange
        {
            internal int r1, c1, r2, c2;

            internal CellRange(int r1, int c1, int r2, int c2)
            {
                this.r1 = r1;
                this.c1 = c1;
                this.r2 = r2;
                this.c2 = c2;
            }
        }

        public C1DisplayColumnCollection DisplayCols => DisplayColumns;

        public string Caption
        {
            get => SplitMarker;
            set { SplitMarker = value ?? string.Empty; RecalcLayout(false); InvalidateGrid(); }
        }

        public Style Style => RowStyle;

        /// <summary>Style of the split's caption.</summary>
        public Style CaptionStyle => captionStyle ?? (captionStyle = Style.CreateChild(null, Grid.CaptionStyle));
        private Style captionStyle;

        /// <summary>Whether a child grid of the split is open (ah), and whether the split shows child grid buttons (dk); the grid has no child grids.</summary>
        internal bool ah => false;
        internal bool dk() => false;

        /// <summary>Whether the split shows its columns (exported and printed).</summary>
        public bool AllowColumnDisplay { get; set; } = true;

        /// <summary>Number of rows the split holds (export writes rows below it).</summary>
        internal int Frozen => RowCount;

        /// <summary>Whether a cell passes the split's row filter (filtered rows are not in the view).</summary>
        internal bool RowFilterTest(int row, int col) => row >= 0 && row < RowCount && col >= 0 && col < ColumnCount && DisplayColumns[col].Visible;

        public int SplitSize
        {
            get => SizeWidth;
            set { SizeWidth = value; Grid.PerformLayout(); }
        }
    }

    /// <summary>The display columns of a split.</summary>
    public class C1DisplayColumnCollection : CollectionBase
    {
        private readonly View owner;

        internal C1DisplayColumnCollection(View owner)
        {
            this.owner = owner;
        }

        public C1DisplayColumn this[int index] => index >= 0 && index < InnerList.Count ? (C1DisplayColumn)InnerList[index] : null;

        public C1DisplayColumn this[C1DataColumn column]
        {
            get
            {
                foreach (C1DisplayColumn c in InnerList)
                    if (c.DataColumn == column)
                        return c;
                return null;
            }
        }

        public C1DisplayColumn this[string name]
        {
            get
            {
                foreach (C1DisplayColumn c in InnerList)
                    if (c.DataColumn != null && (c.DataColumn.DataField == name || c.DataColumn.Caption == name))
                        return c;
                return null;
            }
        }

        public int IndexOf(C1DisplayColumn column) => InnerList.IndexOf(column);

        public int IndexOf(C1DataColumn column) => InnerList.IndexOf(this[column]);

        internal void Insert(int index, C1DisplayColumn column) => InnerList.Insert(index, column);

        /// <summary>Adds a column.</summary>
        internal int Add(C1DisplayColumn column)
        {
            column.gridView = owner;
            return InnerList.Add(column);
        }
    }
}

namespace C1.Win.TrueDBGrid.BaseGrid
{
    /// <summary>A row of a view: its height, width (records side by side), offset and visibility.</summary>
    public class ViewRow
    {
        private bool visible = true;

        public ViewRow()
        {
        }

        internal ViewRow(ViewRow source)
        {
            visible = source.visible;
            Height = source.Height;
            Width = source.Width;
            Selected = source.Selected;
        }

        internal ViewRowList Rows;

        /// <summary>Own height and width (-1: the view's default).</summary>
        internal int Height = -1;
        internal int Width = -1;
        /// <summary>Offset of the row along the row axis.</summary>
        internal int Offset;
        /// <summary>Whether the row is selected.</summary>
        internal bool Selected;

        public bool Visible
        {
            get => visible;
            set
            {
                if (visible == value)
                    return;
                visible = value;
                Rows?.RaiseRowVisibilityChanged(this);
            }
        }

        public virtual RowTypeEnum RowType => RowTypeEnum.DataRow;

        internal virtual ViewRow Clone() => CloneViewRow();

        internal virtual ViewRow CloneViewRow() => new ViewRow(this);
    }

    /// <summary>A scroll bar the view places on the grid: range, page, value and visibility.</summary>
    internal class ViewScrollBar : IDisposable
    {
        private readonly View view;
        private readonly ScrollBar bar;

        internal ViewScrollBar(View view, ScrollOrientation orientation)
        {
            this.view = view;
            bar = orientation == ScrollOrientation.VerticalScroll ? (ScrollBar)new VScrollBar() : new HScrollBar();
            bar.Visible = false;
            bar.TabStop = false;
            bar.Scroll += (s, e) =>
            {
                if (orientation == ScrollOrientation.VerticalScroll)
                    view.HandleVerticalScroll(e);
                else
                    view.HandleHorizontalScroll(e);
                view.Update();
            };
        }

        /// <summary>The scroll bar control.</summary>
        internal ScrollBar Bar => bar;

        /// <summary>Whether the bar takes space in the layout.</summary>
        internal bool LayoutVisible;

        /// <summary>Location and length of the bar.</summary>
        internal Point Location
        {
            get => bar.Location;
            set => bar.Location = value;
        }

        internal int Length
        {
            get => bar is VScrollBar ? bar.Height : bar.Width;
            set
            {
                value = Math.Max(0, value);
                if (bar is VScrollBar)
                    bar.Height = value;
                else
                    bar.Width = value;
            }
        }

        /// <summary>Maximum (read back as the largest value a scroll reaches), minimum, large change and small change.</summary>
        internal int Maximum
        {
            get => Math.Max(bar.Minimum, bar.Maximum - bar.LargeChange + 1);
            set => bar.Maximum = Math.Max(value, bar.Minimum);
        }

        internal int Minimum
        {
            get => bar.Minimum;
            set => bar.Minimum = value;
        }

        internal int LargeChange
        {
            get => bar.LargeChange;
            set => bar.LargeChange = Math.Max(1, value);
        }

        internal int SmallChange
        {
            get => bar.SmallChange;
            set => bar.SmallChange = Math.Max(1, value);
        }

        internal int Value
        {
            get => bar.Value;
            set => bar.Value = Math.Max(bar.Minimum, Math.Min(value, bar.Maximum));
        }

        /// <summary>Whether the bar is shown: during a layout pass, what the pass has decided so far (LayoutVisible).</summary>
        internal bool Visible
        {
            get => LayoutVisible;
            set
            {
                if (bar.IsDisposed)
                    return;
                if (value && bar.Parent == null && view.Grid != null)
                    view.Grid.Controls.Add(bar);
                bar.Visible = value;
            }
        }

        internal int Width => bar is VScrollBar ? SystemInformation.VerticalScrollBarWidth : bar.Width;
        internal int Height => bar is HScrollBar ? SystemInformation.HorizontalScrollBarHeight : bar.Height;

        public void Dispose()
        {
            bar.Parent?.Controls.Remove(bar);
            bar.Dispose();
        }
    }
}
