/*
 * Lays column bands out as a header grid over a C1FlexGrid and keeps the grid in step with the
 * band collection. Each band becomes a node: BandNode.Create picks a LeafCell, a MultiRowLayout or
 * a ParentBand, and a ParentBand measures its children recursively while it is being constructed.
 * BandLayout places the top-level nodes side by side and activates them to a common height. The
 * view then shifts the layout so its columns line up with the grid's columns. C1FlexGridBandedView
 * rebuilds the layout whenever bands or their properties change and applies it in UpdateGrid;
 * ResetGrid undoes the shift and restores the grid's state before the grid is swapped.
 */
using C1.Win.FlexGrid.Localization;
using C1.Win.FlexGrid.MultiRow;
using C1.Win.FlexGrid.View;
using C1.Win.FlexGrid.Util.BaseControls;
using C1.Win.FlexGrid;
using C1.Win;
/// <summary>
/// Node for a band that has children. BandNode.Create picks it when neither maxSpan nor the band's
/// ColSpan is positive. Its own header rows sit on top, and its children are laid out side by side
/// beneath them.
/// </summary>
internal class ParentBand : BandNode, IRowGroup
{
    /// <summary>
    /// Created on first access through Children, which CountRows fills from inside the BandNode
    /// constructor.
    /// </summary>
    private System.Collections.Generic.IList<IBandNode> children;
    public ParentBand(IBandedGrid host, IRowGroup parent, IBand band, int maxSpan) : base(host, parent, band, maxSpan)
    {
    }

    public System.Collections.Generic.IList<IBandNode> Children
    {
        get
        {
            if (this.children == null)
            {
                this.children = new System.Collections.Generic.List<IBandNode>();
            }

            return this.children;
        }
    }

    /// <summary>
    /// Measures the subtree: each child is created, placed and added, and this node's Level,
    /// ColSpan and total height follow from them. It returns the tallest child's TotalRowSpan plus
    /// this header's RowSpan, so children of heights 2 and 3 under a one-row header give 4.
    /// </summary>
    protected override int CountRows()
    {
        int rows = 0;
        // colSpan is the width limit from ColumnSpan. Each child gets what remains, colSpan minus
        // the width used so far, as its maxSpan; ColumnSpan treats a remainder of zero or less as
        // no limit.
        int colSpan = this.ColumnSpan;
        // Row is still 0 here, so children start right below this header's RowSpan rows. Later
        // shifts of this node carry them along.
        int dRow = this.Row + this.RowSpan;
        int dCol = this.Column;
        CollectionExtensions.ForEach<IBand>(this.Band.Children, band =>
        {
            IBandNode item = BandNode.Create(this.Host, this, band, colSpan - this.ColSpan);
            // Children sit below this band's header rows and to the right of earlier siblings.
            // ColSpan is the width used so far and is read before it grows. With two one-column
            // leaves, the first goes at Column + 0 and the second at Column + 1.
            item.Shift(dRow, dCol + this.ColSpan);
            this.Children.Add(item);

            // Level takes the deepest child's Level; it is not increased for this node itself.
            this.Level = System.Math.Max(this.Level, item.Level);
            rows = System.Math.Max(rows, item.TotalRowSpan);
            this.ColSpan += item.ColSpan;
        });

        // A node whose children add no width still occupies one column.
        this.ColSpan = System.Math.Max(1, this.ColSpan);

        return rows + this.RowSpan;
    }

    /// <summary>
    /// Moves this node and its whole subtree by the same offsets, so the relative placement set in
    /// CountRows is kept.
    /// </summary>
    public override void Shift(int rowOffset, int colOffset)
    {
        int dRow = rowOffset;
        int dCol = colOffset;
        base.Shift(dRow, dCol);

        CollectionExtensions.ForEach<IBandNode>(this.Children, item =>
        {
            item.Shift(dRow, dCol);
        });
    }

    /// <summary>
    /// Base Activate throws if rowCount is below TotalRowSpan, then stores it. The rows under this
    /// header go to the children; with no child nodes, the header itself takes all rowCount rows.
    /// </summary>
    public override void Activate(int rowCount)
    {
        base.Activate(rowCount);
        if (this.Children.Count > 0)
        {
            this.SetChildHeights(rowCount - this.RowSpan);
        }
        else
        {
            this.RowSpan = rowCount;
        }
    }

    /// <summary>
    /// Activates each child with the rows left below this header. TotalRowSpan was the tallest
    /// child plus RowSpan, and Activate accepted rowCount, so rows is at least every child's
    /// TotalRowSpan and the children's own checks pass. With zero rows nothing is activated.
    /// </summary>
    protected virtual void SetChildHeights(int rows)
    {
        int rowCount = rows;
        if (rowCount > 0)
        {
            bool isAllColumns = true;
            CollectionExtensions.ForEach<IBandNode>(this.Children, item =>
            {
                isAllColumns &= item is LeafCell;
                item.Activate(rowCount);
            });

            // When every child is a LeafCell, this header is stretched down to HeaderRowCount,
            // counted from its own Row.
            if (isAllColumns && this.Row < this.Host.HeaderRowCount - 1)
            {
                this.RowSpan = this.Host.HeaderRowCount - this.Row;
            }
        }
    }

    public override IBand FindBandAt(int row, int col)
    {
        // A match needs col within [Column, Column + ColSpan) and row at or below this band's
        // top.
        if (col < this.Column || col >= this.Column + this.ColSpan || row < this.Row)
        {
            return null;
        }
        else if (row < this.Row + this.RowSpan)
        {
            return this.Band;
        }
        else
        {
            return this.FindChildBand(row, col);
        }
    }

    /// <summary>
    /// Asks the children in order and returns the first hit, or null if the cell falls where no
    /// child reports a band.
    /// </summary>
    protected virtual IBand FindChildBand(int row, int col)
    {
        foreach (var item in this.Children)
        {
            IBand result = item.FindBandAt(row, col);
            if (result != null)
            {
                return result;
            }
        }

        return null;
    }

    /// <summary>
    /// Depth-first search: this node's band first, then each child subtree in order; null when the
    /// band is not in this subtree.
    /// </summary>
    public override IBandNode FindInfo(IBand band)
    {
        IBandNode result = base.FindInfo(band);
        if (result == null)
        {
            foreach (var item in this.Children)
            {
                result = item.FindInfo(band);
                if (result != null)
                {
                    break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Lists this node as a header, then adds its children's headers in child order when rows
    /// remain below it.
    /// </summary>
    public override System.Collections.Generic.IList<IMultiRowFieldInfo> GetHeaders()
    {
        System.Collections.Generic.IList<IMultiRowFieldInfo> baseList = base.GetHeaders();
        System.Collections.Generic.List<IMultiRowFieldInfo> headers = new System.Collections.Generic.List<IMultiRowFieldInfo>();

        if (baseList != null && baseList.Count > 0)
        {
            headers.AddRange(baseList);
        }

        // Child headers are added only when this header ends above HeaderRowCount; if it reaches
        // the bottom, there are no rows left for them.
        if (this.Row + this.RowSpan < this.Host.HeaderRowCount)
        {
            CollectionExtensions.ForEach<IBandNode>(this.Children, Item =>
            {
                System.Collections.Generic.IList<IMultiRowFieldInfo> items = Item.GetHeaders();
                if (items != null && items.Count > 0)
                {
                    headers.AddRange(items);
                }
            });
        }

        return headers;
    }

    /// <summary>
    /// A ParentBand is not itself a data field; only the fields of its children are collected, in
    /// child order.
    /// </summary>
    public override System.Collections.Generic.IList<IMultiRowFieldInfo> GetFields()
    {
        System.Collections.Generic.List<IMultiRowFieldInfo> result = new System.Collections.Generic.List<IMultiRowFieldInfo>();
        CollectionExtensions.ForEach<IBandNode>(this.Children, Item =>
        {
            System.Collections.Generic.IList<IMultiRowFieldInfo> items = Item.GetFields();
            if (items != null && items.Count > 0)
            {
                result.AddRange(items);
            }
        });

        return result;
    }

    /// <summary>
    /// Disposes every child node before the base detaches this node's own band handlers.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Free other state (managed objects).           
            CollectionExtensions.ForEach<IBandNode>(this.Children, item =>
            {
                item.Dispose();
            });

            this.Children.Clear();
        }

        base.Dispose(disposing);
    }
}
/// <summary>
/// Holds the top-level band nodes, their combined size, and the offset they have been shifted by in
/// grid coordinates. SetBands rebuilds it, and the view then shifts it into place.
/// </summary>
internal class BandLayout : System.Collections.ObjectModel.ObservableCollection<IBandNode>, IBandLayout
{
    private IBandedGrid host;
    private int maxLevel;

    public BandLayout(IBandedGrid host)
    {
        this.host = host;
    }

    /// <summary>
    /// Sum of the row offsets of all Shift calls since the last SetBands, which sets it back to 0.
    /// </summary>
    public int OffsetRow
    {
        get;
        private set;
    } // RowOffset

    /// <summary>
    /// Sum of the column offsets of all Shift calls since the last SetBands. FindBand and the view
    /// use it to find where the band columns start and end.
    /// </summary>
    public int OffsetColumn
    {
        get;
        private set;
    } // ColOffset

    /// <summary>
    /// Height of the tallest top-level band, at least 1; every top-level node is activated to this
    /// height.
    /// </summary>
    public int RowCount
    {
        get;
        private set;
    }

    /// <summary>
    /// Total width of all top-level bands in columns.
    /// </summary>
    public int ColumnCount
    {
        get;
        private set;
    }

    /// <summary>
    /// Example: RowCount 4 and a deepest Level of 1 give 3 header rows.
    /// </summary>
    public int HeaderRowCount
    {
        // Computed as RowCount minus the largest Level among the bands of the last SetBands call.
        get { return this.RowCount - this.maxLevel; }
    }

    /// <summary>
    /// Rebuilds all nodes from the bands: existing nodes are disposed, offsets go back to 0, and
    /// each band is measured and placed left to right. Nodes are activated only after all of them
    /// are measured, because ParentBand reads HeaderRowCount during activation. Example: bands of
    /// widths 2 and 3 start at columns 0 and 2, giving ColumnCount 5.
    /// </summary>
    public void SetBands(IBandCollection bands)
    {
        this.Clear();

        this.OffsetRow = 0;
        this.OffsetColumn = 0;
        // RowCount starts at 1, so an empty band collection still reports one row and a
        // HeaderRowCount of 1.
        this.RowCount = 1;
        this.ColumnCount = 0;
        this.maxLevel = 0;

        CollectionExtensions.ForEach<IBand>(bands, band =>
        {
            // A null parent marks a top-level node, and maxSpan 0 leaves its width unlimited in
            // ColumnSpan.
            IBandNode item = BandNode.Create(this.host, null, band, 0);
            // Top-level bands are placed side by side. ColumnCount holds the total width so far and
            // becomes the next band's starting column.
            item.Shift(0, this.ColumnCount);
            this.Add(item);

            this.ColumnCount += item.ColSpan;
            this.maxLevel = System.Math.Max(this.maxLevel, item.Level);
            this.RowCount = System.Math.Max(this.RowCount, item.TotalRowSpan);
        });

        CollectionExtensions.ForEach<IBandNode>(this, info =>
        {
            info.Activate(this.RowCount);
        });
    }

    /// <summary>
    /// Moves every node and records the offsets, so a later Shift with negated values returns the
    /// nodes to where SetBands left them.
    /// </summary>
    public void Shift(int rowOffset, int colOffset)
    {
        int dRow = rowOffset;
        int dCol = colOffset;
        this.OffsetRow += dRow;
        this.OffsetColumn += dCol;
        CollectionExtensions.ForEach<IBandNode>(this, item =>
        {
            item.Shift(dRow, dCol);
        });
    }

    /// <summary>
    /// Returns the band covering a grid cell by testing top-level nodes left to right. It returns
    /// null for a negative row.
    /// </summary>
    public IBand FindBand(int row, int col)
    {
        // Rejects cells outside the banded column range [OffsetColumn, OffsetColumn + ColumnCount)
        // before walking the nodes.
        if (row < 0 || col < this.OffsetColumn || col >= this.OffsetColumn + this.ColumnCount)
        {
            return null;
        }
        else
        {
            foreach (var item in this)
            {
                IBand result = item.FindBandAt(row, col);
                if (result != null)
                {
                    return result;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// The first top-level node whose subtree contains the band wins.
    /// </summary>
    public IBandNode FindInfo(IBand band)
    {
        foreach (var item in this)
        {
            IBandNode result = item.FindInfo(band);
            if (result != null)
            {
                return result;
            }
        }

        return null;
    }

    /// <summary>
    /// Headers of all top-level nodes, in left-to-right order of those nodes.
    /// </summary>
    public System.Collections.Generic.IList<IMultiRowFieldInfo> GetHeaderFields()
    {
        System.Collections.Generic.List<IMultiRowFieldInfo> headers = new System.Collections.Generic.List<IMultiRowFieldInfo>();
        CollectionExtensions.ForEach<IBandNode>(this.Items, item =>
        {
            System.Collections.Generic.IList<IMultiRowFieldInfo> items = item.GetHeaders();
            if (items != null && items.Count > 0)
            {
                headers.AddRange(items);
            }
        });

        return headers;
    }

    /// <summary>
    /// Data fields of all top-level nodes, in the same order.
    /// </summary>
    public System.Collections.Generic.IList<IMultiRowFieldInfo> GetDataFields()
    {
        System.Collections.Generic.List<IMultiRowFieldInfo> fields = new System.Collections.Generic.List<IMultiRowFieldInfo>();
        CollectionExtensions.ForEach<IBandNode>(this.Items, item =>
        {
            System.Collections.Generic.IList<IMultiRowFieldInfo> items = item.GetFields();
            if (items != null && items.Count > 0)
            {
                fields.AddRange(items);
            }
        });

        return fields;
    }

    /// <summary>
    /// Removed or reset nodes are disposed so they stop listening to their bands.
    /// </summary>
    protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
            case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                CollectionExtensions.ForEachObject<IBandNode>(e.OldItems, item =>
                {
                    item.Dispose();
                });
                break;
        }

        base.OnCollectionChanged(e);
    }

    /// <summary>
    /// Disposes each node before removing it. It is declared with new, so only a call made through
    /// a BandLayout reference runs it; SetBands and Dispose call it that way.
    /// </summary>
    public new void Clear()
    {
        CollectionExtensions.ForEach<IBandNode>(this.Items, item =>
        {
            item.Dispose();
        });

        base.Clear();
    }


    public void Dispose()
    {
        this.Dispose(true);
        System.GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Clearing disposes every node, which detaches its band handlers.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            this.Clear();
        }
    }
}
/// <summary>
/// Base of every band node: it holds the band, its parent and host, its cell position and spans,
/// and forwards band changes to the host. The position starts at row 0, column 0 and changes only
/// through Shift.
/// </summary>
internal abstract class BandNode : IBandNode, IMultiRowFieldInfo
{
    #region ** fields
    /// <summary>
    /// Width limit passed in by the parent; zero or less means no limit.
    /// </summary>
    private int maxSpan;
    private readonly IBandedGrid host;
    private readonly IBand band;
    private readonly IRowGroup parent;
    #endregion

    #region ** constructor
    /// <summary>
    /// TotalRowSpan is measured by the derived CountRows while this constructor runs, before any
    /// derived constructor body. CountRows therefore cannot rely on fields that a derived
    /// constructor body sets. Handlers are attached last, so every node must be disposed to release
    /// them.
    /// </summary>
    public BandNode(IBandedGrid host, IRowGroup parent, IBand band, int maxSpan)
    {
        this.parent = parent;
        this.host = host;
        this.maxSpan = maxSpan;
        this.band = band;

        this.Row = 0;
        this.Column = 0;
        // A band with a RowSpan of zero or less still takes one header row.
        this.RowSpan = System.Math.Max(1, this.Band.RowSpan);
        // ColSpan starts at 0 and is set by CountRows.
        this.ColSpan = 0;
        this.TotalRowSpan = this.CountRows();

        this.AttachHandlers();
    }
    #endregion

    #region ** object model
    /// <summary>
    /// Picks the node type: null for a null band, LeafCell for a band without children, and
    /// MultiRowLayout when the parent passes a positive width limit or the band sets its own
    /// ColSpan; otherwise ParentBand. Example: a top-level band with two children and ColSpan 0
    /// becomes a ParentBand.
    /// </summary>
    public static IBandNode Create(IBandedGrid host, IRowGroup parent, IBand band, int maxSpan)
    {
        if (band == null)
        {
            return null;
        }

        if (band.Children.Count == 0)
        {
            return new LeafCell(host, parent, band, maxSpan);
        }
        else if (maxSpan > 0 || band.ColSpan > 0)
        {
            return new MultiRowLayout(host, parent, band, maxSpan);
        }
        else
        {
            return new ParentBand(host, parent, band, maxSpan);
        }
    }

    public IBandedGrid Host
    {
        get
        {
            return this.host;
        }
    }

    /// <summary>
    /// Effective width limit: the band's ColSpan when no maxSpan is set, otherwise the smaller of
    /// the two. Example: maxSpan 3 and band ColSpan 5 give 3, while maxSpan 0 gives 5.
    /// </summary>
    protected int ColumnSpan
    {
        get
        {
            if (this.maxSpan <= 0)
            {
                return this.Band.ColSpan;
            }
            else
            {
                return System.Math.Min(this.maxSpan, this.Band.ColSpan);
            }
        }
    }
    #endregion

    #region ** implementation (methods)
    /// <summary>
    /// Subscribes to the band's property changes and to its child collection. DetachHandlers
    /// removes the same two handlers when the node is disposed.
    /// </summary>
    private void AttachHandlers()
    {
        this.Band.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.OnBandPropertyChanged);
        this.Band.Children.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.OnChildrenChanged);
    }

    private void DetachHandlers()
    {
        this.Band.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.OnBandPropertyChanged);
        this.Band.Children.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.OnChildrenChanged);
    }

    /// <summary>
    /// Caption, visibility and image changes are applied to the grid in place. Any other property
    /// may change the layout, so the host rebuilds everything.
    /// </summary>
    private void OnBandPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case "Caption":
                this.Host.OnCaptionChanged(this);
                break;
            case "IsCollapsed":
            case "Visible":
                this.Host.OnVisibleChanged(this);
                break;
            case "Image":
                this.Host.OnImageChanged(this);
                break;
            default:
                this.Host.Reset();
                break;
        }
    }

    /// <summary>
    /// Adding or removing child bands changes the layout, so the host rebuilds it.
    /// </summary>
    private void OnChildrenChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        this.Host.Reset();
    }
    #endregion

    #region ** IBandInfo
    public IBand Band
    {
        get
        {
            return this.band;
        }
    }

    public IRowGroup Parent
    {
        get
        {
            return this.parent;
        }
    }

    /// <summary>
    /// Top row in grid coordinates; only Shift changes it after construction.
    /// </summary>
    public int Row
    {
        get;
        private set;
    }

    public int Column
    {
        get;
        private set;
    }

    /// <summary>
    /// Number of rows that this node's own header occupies.
    /// </summary>
    public int RowSpan
    {
        get;
        protected set;
    } // HeaderRowSpan

    public int ColSpan
    {
        get;
        protected set;
    } // HeaderColSpan

    /// <summary>
    /// Full height of the node together with its descendants; it is measured in the constructor and
    /// raised by Activate.
    /// </summary>
    public int TotalRowSpan
    {
        get;
        private set;
    }

    /// <summary>
    /// Starts at 1, and ParentBand raises it to its deepest child's Level. BandLayout subtracts the
    /// deepest Level from RowCount to get HeaderRowCount.
    /// </summary>
    public virtual int Level
    {
        get;
        protected set;
    } = 1; // DeepLevel

    /// <summary>
    /// Visible only when this band and every ancestor band are visible, checked recursively through
    /// Parent.
    /// </summary>
    public bool IsVisible
    {
        get
        {
            return this.Band.Visible && (this.Parent == null || this.Parent.IsVisible);
        }
    }

    /// <summary>
    /// Called once from the constructor; its result becomes TotalRowSpan.
    /// </summary>
    protected abstract int CountRows(); // CalculateTotalRowSpan

    /// <summary>
    /// Offsets add up, so each shift is relative to all earlier ones.
    /// </summary>
    public virtual void Shift(int rowOffset, int colOffset) // OffsetCell
    {
        this.Row += rowOffset;
        this.Column += colOffset;
    }

    /// <summary>
    /// Stretches the node to rowCount rows. A value below the measured TotalRowSpan throws
    /// InvalidOperationException, since the node would not fit.
    /// </summary>
    public virtual void Activate(int rowCount)
    {
        if (rowCount < this.TotalRowSpan)
        {
            throw new System.InvalidOperationException();
        }

        this.TotalRowSpan = rowCount;
    }

    /// <summary>
    /// Nodes without cells of their own match nothing by default.
    /// </summary>
    public virtual IBand FindBandAt(int row, int col) // FindCell
    {
        return null;
    }

    /// <summary>
    /// Compares with object.Equals, so a null band never matches a node.
    /// </summary>
    public virtual IBandNode FindInfo(IBand band) // FindBand
    {
        if (object.Equals(this.Band, band))
        {
            return this;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Returns a one-element array; callers only read it or copy it with AddRange.
    /// </summary>
    public virtual System.Collections.Generic.IList<IMultiRowFieldInfo> GetHeaders() // GetHeaders
    {
        return new IMultiRowFieldInfo[] { this };
    }

    public virtual System.Collections.Generic.IList<IMultiRowFieldInfo> GetFields() // GetFields
    {
        return new IMultiRowFieldInfo[] { this };
    }
    #endregion

    #region ** IMultiRowFieldInfo (the cells this node covers, ColSpan columns wide)
    string IMultiRowFieldInfo.Name => this.Band.Name;
    string IMultiRowFieldInfo.Caption => this.Band.Caption;
    /// <summary>
    /// Bounds are inclusive: Row 1 with RowSpan 2 gives rows 1 to 2.
    /// </summary>
    int IMultiRowFieldInfo.FirstRow => this.Row;
    int IMultiRowFieldInfo.LastRow => this.Row + this.RowSpan - 1;
    /// <summary>
    /// Column 3 with ColSpan 2 gives columns 3 to 4.
    /// </summary>
    int IMultiRowFieldInfo.FirstCol => this.Column;
    int IMultiRowFieldInfo.LastCol => this.Column + this.ColSpan - 1;
    #endregion

    #region ** IDisposable
    public void Dispose()
    {
        this.Dispose(true);
        // Suppress finalization.                           
        System.GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Detaching lets the band outlive this node without keeping a reference to it.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Free other state (managed objects).          
            this.DetachHandlers();
        }
    }
    #endregion
}
namespace C1.Win.FlexGrid
{
    [System.ComponentModel.Designer("C1.Win.FlexGrid.BandedView.Design.C1FlexGridBandedViewDesigner")]
    [System.ComponentModel.ToolboxItem(true)]
    [System.Drawing.ToolboxBitmapAttribute(typeof(C1FlexGridBandedView), "C1FlexGridBandedView.png")]
    [C1.Win.FlexGrid.Localization.C1Description("C1FlexGridBandedView", "Extends C1FlexGrid by providing the ability to create column bands at runtime and design time.")]
    public partial class C1FlexGridBandedView : C1.Win.FlexGrid.View.C1FlexGridMultiRowViewBase, global::IBandedGrid, global::IBandContainer
    {
        /// <summary>
        /// True only inside ResetGrid. It makes Headers and DataFields report EmptyFields and makes
        /// OffsetLayout shift backwards.
        /// </summary>
        private bool resetting;
        private bool designTime;
        /// <summary>
        /// Set to this in the constructor; the IBandedGrid members are explicit, so calls go
        /// through this field.
        /// </summary>
        private global::IBandedGrid host;
        /// <summary>
        /// Grid state captured when a grid is attached; ResetGrid restores it.
        /// </summary>
        private global::IBandInitializer initialState;
        private global::IBandAttachable behavior;
        private global::IBandLayout layout;
        private BandsColumnsRelation bandsColumnsRelation;
        private IBandCollection bands;
        /// <summary>
        /// Filled in UpdateGrid. They hold the node objects themselves, so the bounds they report
        /// follow the layout's current shift.
        /// </summary>
        private System.Collections.ObjectModel.ReadOnlyCollection<C1.Win.FlexGrid.MultiRow.IMultiRowFieldInfo> headers, dataFields;

        public C1FlexGridBandedView() : this(false)
        {
        }

        private bool showBandHeaders = true;

        /// <summary>
        /// Changes to the top-level bands collection trigger a full rebuild through Reset.
        /// </summary>
        internal C1FlexGridBandedView(bool designTime)
        {
            C1.Util.Licensing.ProviderInfo.RequestLicense(typeof(C1FlexGridBandedView), this);
            this.designTime = designTime;
            this.host = this;

            this.behavior = new global::BandGridBehavior(this);

            this.bands = new BandCollection();
            this.bands.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.OnBandsCollectionChanged);

            this.layout = new global::BandLayout(this);
        }

        protected override bool UseScrollWindow
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// While resetting, an empty list replaces the band headers, so readers see a grid without
        /// bands.
        /// </summary>
        protected override System.Collections.ObjectModel.ReadOnlyCollection<C1.Win.FlexGrid.MultiRow.IMultiRowFieldInfo> Headers
        {
            get
            {
                if (!this.resetting)
                {
                    return this.headers;
                }
                else
                {
                    return EmptyFields;
                }
            }
        }

        protected override System.Collections.ObjectModel.ReadOnlyCollection<C1.Win.FlexGrid.MultiRow.IMultiRowFieldInfo> DataFields
        {
            get
            {
                if (!this.resetting)
                {
                    return this.dataFields;
                }
                else
                {
                    return EmptyFields;
                }
            }
        }

        /// <summary>
        /// Restores the outgoing grid before the base class switches grids.
        /// </summary>
        protected override void OnFlexGridChanging(System.EventArgs e)
        {
            this.ResetGrid();

            base.OnFlexGridChanging(e);
        }

        /// <summary>
        /// Captures the new grid's state before any bands are applied, so ResetGrid can restore it
        /// later. The behavior is attached only after the base has handled the change.
        /// </summary>
        protected override void OnFlexGridChanged(System.EventArgs e)
        {
            C1.Win.FlexGrid.C1FlexGrid flexGrid = this.FlexGrid;

            this.initialState = (flexGrid != null) ? new global::FlexGridState(flexGrid) : null;

            if (flexGrid != null)
            {
                flexGrid.SetColumnPickerView(new global::ColumnPickerView(this));
            }

            base.OnFlexGridChanged(e);

            this.behavior.Attach(flexGrid);
        }

        /// <summary>
        /// Applies the layout to the grid: default state, shift, field lists, base update, then
        /// visibility of band columns and header rows. It is skipped while updating or when there
        /// is no grid. Each call adds one more shift; SetBands sets the offsets back to 0, and
        /// ResetGrid subtracts one shift.
        /// </summary>
        protected override void UpdateGrid()
        {
            if (this.IsUpdating)
            {
                return;
            }

            C1.Win.FlexGrid.C1FlexGrid flexGrid = this.FlexGrid;
            if (flexGrid == null)
            {
                return;
            }

            flexGrid.BeginUpdate();

            global::FlexGridState.Default.Initialize(flexGrid);

            this.OffsetLayout();

            // The lists are taken after OffsetLayout, so the nodes in them already sit at grid
            // positions.
            this.headers = new System.Collections.ObjectModel.ReadOnlyCollection<C1.Win.FlexGrid.MultiRow.IMultiRowFieldInfo>(this.layout.GetHeaderFields());
            this.dataFields = new System.Collections.ObjectModel.ReadOnlyCollection<C1.Win.FlexGrid.MultiRow.IMultiRowFieldInfo>(this.layout.GetDataFields());

            base.UpdateGrid();

            // Reapplies each top-level node's visibility and collapse state now that the grid has
            // been rebuilt.
            global::CollectionExtensions.ForEach<global::IBandNode>(this.layout, host.OnVisibleChanged);

            this.HideColumnsAfterBands();
            this.host.SetHeaderRowsVisible(this.showBandHeaders);
            flexGrid.EndUpdate();
        }

        /// <summary>
        /// When the outer update ends, the layout is rebuilt from the bands first, so the base
        /// end-of-update work sees current nodes.
        /// </summary>
        protected override void OnEndUpdate()
        {
            this.layout.SetBands(this.bands);
            base.OnEndUpdate();
        }

        /// <summary>
        /// Takes the bands off the grid. While resetting is true, the base update sees no band
        /// fields, and the layout is shifted back by the current column or fixed-column count. The
        /// captured grid state is restored, and header rows are shown again before resetting is
        /// cleared.
        /// </summary>
        private void ResetGrid()
        {
            C1.Win.FlexGrid.C1FlexGrid flexGrid = this.FlexGrid;

            if (flexGrid == null)
            {
                return;
            }

            this.behavior.Detach(flexGrid);

            flexGrid.BeginUpdate();

            this.resetting = true;
            base.UpdateGrid();
            this.OffsetLayout();

            this.initialState?.Initialize(flexGrid); 

            this.host.SetHeaderRowsVisible(true);
            this.resetting = false;
            flexGrid.EndUpdate();
        }

        /// <summary>
        /// Bands start after all existing columns for ColumnsBeforeBands, otherwise right after the
        /// fixed columns. Example: with 1 fixed column they start at column 1; with
        /// ColumnsBeforeBands and 6 columns, at column 6. Inside ResetGrid the sign is -1 and moves
        /// them back.
        /// </summary>
        private void OffsetLayout()
        {
            int sign = (this.resetting ? (-1) : 1);

            if (this.BandsColumnsRelation == C1.Win.FlexGrid.BandsColumnsRelation.ColumnsBeforeBands)
            {
                this.layout.Shift(0, sign * this.FlexGrid.Cols.Count);
            }
            else
            {
                this.layout.Shift(0, sign * this.FlexGrid.Cols.Fixed);
            }
        }

        /// <summary>
        /// Hides every grid column past the last band column when the relation is Bands, or when it
        /// is Default and HideUnbandedColumns is set. Example: OffsetColumn 1 and ColumnCount 4
        /// hide columns 5 onward. Nothing is hidden when the layout is empty.
        /// </summary>
        private void HideColumnsAfterBands()
        {
            if (this.layout.Count == 0)
            {
                return;
            }

            C1.Win.FlexGrid.C1FlexGrid flexGrid = this.FlexGrid;

            if (this.BandsColumnsRelation == C1.Win.FlexGrid.BandsColumnsRelation.Bands || (this.BandsColumnsRelation == C1.Win.FlexGrid.BandsColumnsRelation.Default && host.HideUnbandedColumns))
            {
                for (int cols = flexGrid.Cols.Count, col = this.layout.OffsetColumn + this.layout.ColumnCount; col < cols; col++)
                {
                    flexGrid.Cols[col].Visible = false;
                }
            }
        }
        /// <summary>
        /// Any change to the top-level band collection rebuilds both the layout and the grid.
        /// </summary>
        private void OnBandsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.host.Reset();
        }

        internal new void ShowAboutBox()
        {
            C1.Util.Licensing.ProviderInfo.ShowAboutBox(this);
        }
    }
}
namespace C1.Win.FlexGrid
{
    public partial class C1FlexGridBandedView : C1.Win.FlexGrid.View.C1FlexGridMultiRowViewBase, global::IBandedGrid, global::IBandContainer
    {
        #region ** properties
        [C1.Win.FlexGrid.Localization.C1Category("Appearance")]
        [C1.Win.FlexGrid.Localization.C1Description("ShowBandHeaders", "Indicates whether the band headers should be displayed.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool ShowBandHeaders
        {
            get
            {
                return this.showBandHeaders;
            }
            set
            {
                if (this.showBandHeaders != value)
                {
                    this.showBandHeaders = value;
                    // Applied at once to the header rows. While updating, SetHeaderRowsVisible
                    // does nothing, and UpdateGrid applies the value later.
                    this.host.SetHeaderRowsVisible(this.showBandHeaders);
                    this.FlexGrid?.Invalidate();
                }
            }
        }

        [C1.Win.FlexGrid.Localization.C1Category("Behavior")]
        [C1.Win.FlexGrid.Localization.C1Description("Bands", "Gets the collection of column bands.")]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
        [System.ComponentModel.Editor("C1.Win.FlexGrid.BandedView.Design.FlexGridBandsEditor", typeof(System.Drawing.Design.UITypeEditor))]
        public IBandCollection Bands
        {
            get
            {
                return this.bands;
            }
        }

        /// <summary>
        /// The designer serializes Bands only when at least one band exists.
        /// </summary>
        internal bool ShouldSerializeBands()
        {
            return this.bands.Count != 0;
        }

        /// <summary>
        /// Clearing raises CollectionChanged, which rebuilds through Reset.
        /// </summary>
        protected virtual void ResetBands()
        {
            this.bands.Clear();
        }

        /// <summary>
        /// Changing the relation moves the bands relative to the columns, so the whole layout is
        /// rebuilt.
        /// </summary>
        [C1.Win.FlexGrid.Localization.C1Category("Appearance")]
        [C1.Win.FlexGrid.Localization.C1Description("BandsColumnsRelation", "Indicates how columns and bands will be located in the grid header.")]
        [System.ComponentModel.DefaultValue(C1.Win.FlexGrid.BandsColumnsRelation.Default)]
        public BandsColumnsRelation BandsColumnsRelation
        {
            get
            {
                return this.bandsColumnsRelation;
            }
            set
            {
                if (this.bandsColumnsRelation != value)
                {
                    this.bandsColumnsRelation = value;
                    this.host.Reset();
                }
            }
        }

        /// <summary>
        /// The value is not stored here; it reads and sets whether the behavior is attached.
        /// </summary>
        [C1.Win.FlexGrid.Localization.C1Category("Behavior")]
        [C1.Win.FlexGrid.Localization.C1Description("C1FlexGridBandedView.ColumnContextMenuEnabled", "Specifies whether column context menu should be updated with Band features when the user performs right mouse click on the column header.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool ColumnContextMenuEnabled
        {
            get
            {
                return this.behavior.IsAttached;
            }
            set
            {
                this.behavior.IsAttached = value;
            }
        }
        #endregion

        #region ** methods
        /// <summary>
        /// Maps a grid cell to a band using the layout's current shifted positions.
        /// </summary>
        public IBand FindBand(int row, int col)
        {
            return this.layout.FindBand(row, col);
        }

        /// <summary>
        /// The point's X is the column and Y the row of the band's top-left cell; null when the
        /// band is not in the layout.
        /// </summary>
        public System.Nullable<System.Drawing.Point> FindBandPos(IBand band)
        {
            global::IBandNode b = this.layout.FindInfo(band);
            if (b != null)
            {
                return new System.Drawing.Point(b.Column, b.Row);
            }

            return null;
        }

        /// <summary>
        /// Null when the band is not laid out or is a top-level band, whose node has no parent.
        /// </summary>
        public IBand GetParentBand(IBand band)
        {
            return this.layout.FindInfo(band)?.Parent?.Band;
        }

        /// <summary>
        /// Rebuilds the layout and places it at the given offsets. SetBands zeroes the offsets
        /// first, so any shift applied by UpdateGrid is replaced by these.
        /// </summary>
        public void RefreshBandsInfo(int offsetRow = 0, int offsetCol = 0)
        {
            this.layout.SetBands(this.Bands);
            this.layout.Shift(offsetRow, offsetCol);
        }

        /// <summary>
        /// Returns new header and data lists after the rebuild; the view's own headers and
        /// dataFields are left unchanged.
        /// </summary>
        public (System.Collections.Generic.IList<IMultiRowFieldInfo>, System.Collections.Generic.IList<IMultiRowFieldInfo>) GetHeaderAndFields(int offsetRow = 0, int offsetCol = 0)
        {
            this.RefreshBandsInfo(offsetRow, offsetCol);

            return (this.layout.GetHeaderFields(), this.layout.GetDataFields());
        }
        #endregion
    } // C1FlexGridBandedView
}
namespace C1.Win.FlexGrid
{
    public partial class C1FlexGridBandedView : C1.Win.FlexGrid.View.C1FlexGridMultiRowViewBase, global::IBandedGrid, global::IBandContainer, System.ComponentModel.ISupportInitialize
    {
        #region ** fields
        private bool hideUnbandedColumns;
        #endregion

        #region ** ISupportInitialize methods
        /// <summary>
        /// Designer initialization runs as one update, so the layout is rebuilt once, in
        /// OnEndUpdate.
        /// </summary>
        void System.ComponentModel.ISupportInitialize.BeginInit()
        {
            this.BeginUpdate();
        }

        void System.ComponentModel.ISupportInitialize.EndInit()
        {
            this.EndUpdate();
        }

        /// <summary>
        /// Nodes are disposed first so they stop listening to their bands. The bands handler is
        /// removed before Clear, so clearing does not trigger Reset.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.layout.Dispose();

                this.bands.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.OnBandsCollectionChanged);
                this.bands.Clear();

                this.behavior.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion
    } // C1FlexGridBandedView
} // C1.Win.FlexGrid
namespace C1.Win.FlexGrid
{
    public partial class C1FlexGridBandedView : C1.Win.FlexGrid.View.C1FlexGridMultiRowViewBase, global::IBandedGrid, global::IBandContainer
    {
        #region ** static fields
        /// <summary>
        /// Shared empty list returned by Headers and DataFields while resetting.
        /// </summary>
        private static System.Collections.ObjectModel.ReadOnlyCollection<C1.Win.FlexGrid.MultiRow.IMultiRowFieldInfo> EmptyFields = new System.Collections.ObjectModel.ReadOnlyCollection<C1.Win.FlexGrid.MultiRow.IMultiRowFieldInfo>(new System.Collections.Generic.List<C1.Win.FlexGrid.MultiRow.IMultiRowFieldInfo>());
        #endregion

        /// <summary>
        /// True when the view was built for the designer or the component reports DesignMode.
        /// </summary>
        bool global::IBandedGrid.IsDesignTime
        {
            get
            {
                return this.designTime || this.DesignMode;
            }
        }

        bool global::IBandedGrid.HideUnbandedColumns
        {
            get
            {
                return this.hideUnbandedColumns;
            }
            set
            {
                this.hideUnbandedColumns = value;
            }
        }

        int global::IBandedGrid.HeaderRowCount
        {
            get
            {
                return this.layout.HeaderRowCount;
            }
        }

        bool global::IBandedGrid.BandHeadersShown => this.showBandHeaders;

        bool global::IBandedGrid.HasBandHeaders => this.layout.HeaderRowCount > 0;

        bool global::IBandedGrid.BandsOutsideColumns { get; set; }

        /// <summary>
        /// First grid column after the bands; for example, OffsetColumn 1 plus ColumnCount 4 gives
        /// 5.
        /// </summary>
        int global::IBandedGrid.TotalColCount // TotalColCount
        {
            get
            {
                return this.layout.OffsetColumn + this.layout.ColumnCount;
            }
        }

        global::IBandLayout global::IBandedGrid.Layout // BandsInfo
        {
            get
            {
                return this.layout; 
            }
        }

        /// <summary>
        /// Does nothing while updating or without a grid; UpdateGrid applies the setting once the
        /// update ends.
        /// </summary>
        void global::IBandedGrid.SetHeaderRowsVisible(bool visible)
        {
            if (this.IsUpdating || this.FlexGrid == null)
            {
                return;
            }

            // The band header rows are the first HeaderRowCount rows of the grid.
            for (int row = 0; row < this.layout.HeaderRowCount; row++)
            {
                this.FlexGrid.Rows[row].Visible = visible;
            }
        }

        /// <summary>
        /// Like the other change handlers below, this does nothing while updating, and UpdateGrid
        /// redraws afterwards.
        /// </summary>
        void global::IBandedGrid.OnCaptionChanged(global::IBandNode node)
        {
            if (!this.IsUpdating)
            {
                global::BandGridExtensions.FillSpanText(this.FlexGrid, node);
            }
        }

        void global::IBandedGrid.OnVisibleChanged(global::IBandNode node) // RowColVisibleChanged
        {
            if (!this.IsUpdating)
            {
                global::BandGridExtensions.SetSpanColumnsVisible(this.FlexGrid, node);
                global::BandGridExtensions.ToggleSpanCollapse(this.FlexGrid, node);
            }
        }

        void global::IBandedGrid.OnImageChanged(global::IBandNode node) // ImagePropertyChanged
        {
            if (!this.IsUpdating)
            {
                global::BandGridExtensions.InvalidateSpan(this.FlexGrid, node);
            }
        }

        /// <summary>
        /// Rebuilds the nodes and reapplies them to the grid. During an update it does nothing, and
        /// OnEndUpdate rebuilds the layout instead.
        /// </summary>
        void global::IBandedGrid.Reset() // reset
        {
            if (!this.IsUpdating)
            {
                this.layout.SetBands(this.bands);
                this.UpdateGrid();
            }
        }
    }
}
