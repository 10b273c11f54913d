// The grid control: binds to a data source through a CurrencyManager, builds its data columns, hosts
// the splits of the chosen data view and raises the grid's events (missing from the part; written from
// what the views, columns, printing and export call).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using C1.Win.TrueDBGrid.BaseGrid;
using C1.Win.TrueDBGrid.Util;
using View = C1.Win.TrueDBGrid.BaseGrid.View;

namespace C1.Win.TrueDBGrid
{
    /// <summary>
    /// Grid control that owns the binding to a CurrencyManager, the data columns built from the
    /// bound list's properties, the built-in styles and the splits of the current data view. It
    /// routes mouse, key and paint input to the split coordinator, apart from divider drags and
    /// group-area clicks, which it handles itself.
    /// </summary>
    public class C1TrueDBGrid : Frame
    {
        /// <summary>
        /// Kept with dataMember. The pair is handed to BindingContext in BindList, so changing
        /// either one goes through SetDataBinding and rebinds everything.
        /// </summary>
        private object dataSource;
        private string dataMember = string.Empty;
        /// <summary>
        /// Null while unbound. Many members test it and fall back to a default: Row gives -1,
        /// GetRowCount gives 0, and SetFilter, SortBy and AddNewRec do nothing.
        /// </summary>
        private CurrencyManager cm;
        private readonly C1DataColumnCollection columns;
        /// <summary>
        /// Replaced by every CreateViews call, so keep no reference to it across a DataView change.
        /// </summary>
        private ViewSplitCoordinator viewManager;
        private DataViewEnum dataView = DataViewEnum.Normal;
        private string caption = string.Empty;
        /// <summary>
        /// Starts from MeasureStyleHeight of the Normal style. RowHeight, fixedRowHeight and
        /// SubRowHeight all read and write this one value.
        /// </summary>
        private int rowHeight;
        /// <summary>
        /// Set while the grid itself changes the list (binding, adding, deleting, filtering,
        /// sorting). OnListChanged and OnPositionChanged return at once while it is set, so the
        /// grid does not react to notifications it caused and rebuilds the rows itself afterwards.
        /// </summary>
        private bool updatingBinding;
        private readonly Style normalStyle, headingStyle, footerStyle, captionStyle, selectedStyle, highlightStyle,
            recordSelectorStyle, editorStyle, filterBarStyle, groupStyle, evenRowStyle, oddRowStyle, inactiveStyle;

        /// <summary>The current list position is kept here while the view rebuilds.</summary>
        internal readonly ListPosition ListPosition;
        /// <summary>The properties of each relation level's items: index 0 the top list, 1 the child list.</summary>
        private readonly List<PropertyDescriptorCollection> levelProperties = new List<PropertyDescriptorCollection>();
        /// <summary>
        /// Properties of the top list whose type is a list, kept as relations rather than columns.
        /// ChildList reads entry level-1, and BuildColumns makes child columns only from the first
        /// entry.
        /// </summary>
        private readonly List<PropertyDescriptor> relations = new List<PropertyDescriptor>();

        /// <summary>
        /// The order matters: the style chain is built before its heights are measured, and
        /// CreateViews runs last, after styles, row heights, glyphs and print info exist.
        /// </summary>
        public C1TrueDBGrid()
        {
            columns = new C1DataColumnCollection(this);
            ListPosition = new ListPosition(this);
            Font = Control.DefaultFont;
            // Each built-in style takes a parent. Heading derives from Normal, and Footer,
            // Caption, RecordSelector and Group derive from Heading, so a change to Normal or
            // Heading reaches all of their descendants that do not override it.
            normalStyle = Styles.AddBuiltIn("Normal", null);
            normalStyle.BackColor = SystemColors.Window;
            normalStyle.ForeColor = SystemColors.WindowText;
            normalStyle.Font = Font;
            headingStyle = Styles.AddBuiltIn("Heading", normalStyle);
            headingStyle.BackColor = SystemColors.Control;
            headingStyle.ForeColor = SystemColors.ControlText;
            // Gives the heading family a raised one-pixel border on all four sides.
            headingStyle.Borders.BorderType = C1.Win.TrueDBGrid.Styles.BorderTypeEnum.Raised;
            headingStyle.Borders.Right = headingStyle.Borders.Bottom = 1;
            headingStyle.Borders.Left = headingStyle.Borders.Top = 1;
            footerStyle = Styles.AddBuiltIn("Footer", headingStyle);
            captionStyle = Styles.AddBuiltIn("Caption", headingStyle);
            captionStyle.HorizontalAlignment = AlignHorzEnum.Center;
            selectedStyle = Styles.AddBuiltIn("Selected", normalStyle);
            selectedStyle.BackColor = SystemColors.Highlight;
            selectedStyle.ForeColor = SystemColors.HighlightText;
            highlightStyle = Styles.AddBuiltIn("HighlightRow", normalStyle);
            highlightStyle.BackColor = SystemColors.Highlight;
            highlightStyle.ForeColor = SystemColors.HighlightText;
            recordSelectorStyle = Styles.AddBuiltIn("RecordSelector", headingStyle);
            // Flags the record selector style's element with "RowSelector" set to true.
            recordSelectorStyle.GetElement().setBool("RowSelector", true);
            editorStyle = Styles.AddBuiltIn("Editor", normalStyle);
            filterBarStyle = Styles.AddBuiltIn("FilterBar", normalStyle);
            filterBarStyle.BackColor = SystemColors.Info;
            groupStyle = Styles.AddBuiltIn("Group", headingStyle);
            evenRowStyle = Styles.AddBuiltIn("EvenRow", normalStyle);
            oddRowStyle = Styles.AddBuiltIn("OddRow", normalStyle);
            // Only the odd rows get a tint, and only when AlternatingRows is on. Even rows keep
            // Normal's colours.
            oddRowStyle.BackColor = Color.FromArgb(240, 244, 250);
            inactiveStyle = Styles.AddBuiltIn("Inactive", normalStyle);
            // Worked example: a font 13 pixels high with no padding and no borders measures
            // 13+0+0+0+0+2 = 15. The caption height then becomes 17.
            rowHeight = MeasureStyleHeight(normalStyle);
            ViewRowHeight = rowHeight;
            CaptionHeight = rowHeight + 2;
            Glyphs = new GridGlyphs(this);
            GridGlyphImages.Load(Glyphs);
            PrintInfo = new PrintInfo(this);
            CreateViews();
        }

        #region Styles

        /// <summary>
        /// These accessors return the live built-in style objects, so setting a property on, for
        /// example, HeadingStyle changes how every heading is drawn.
        /// </summary>
        public Style Style => normalStyle;
        public Style HeadingStyle => headingStyle;
        public Style FooterStyle => footerStyle;
        public Style CaptionStyle => captionStyle;
        public Style SelectedStyle => selectedStyle;
        public Style HighLightRowStyle => highlightStyle;
        public Style RecordSelectorStyle => recordSelectorStyle;
        public Style EditorStyle => editorStyle;
        public Style FilterBarStyle => filterBarStyle;
        public Style GroupStyle => groupStyle;
        public Style EvenRowStyle => evenRowStyle;
        public Style OddRowStyle => oddRowStyle;
        public Style InactiveStyle => inactiveStyle;

        /// <summary>Whether odd and even rows take the OddRow and EvenRow styles.</summary>
        public bool AlternatingRows { get; set; }

        /// <summary>Height of one text line in the style plus its padding and borders.</summary>
        internal int MeasureStyleHeight(Style style)
        {
            System.Drawing.Printing.Margins p = style.Padding;
            // Padding is read through a Margins value. Worked example: font height 16, padding 2
            // on top and 2 on bottom, border 1 on top and 1 on bottom gives 16+2+2+1+1+2 = 24
            // pixels.
            return style.Font.Height + p.Top + p.Bottom + style.Borders.Top + style.Borders.Bottom + 2;
        }

        #endregion

        #region Views

        internal ViewSplitCoordinator ViewManager => viewManager;
        /// <summary>
        /// Lets the Frame base class reach the same coordinator that the grid uses.
        /// </summary>
        internal override ViewSplitCoordinator ViewManagerBase => viewManager;

        /// <summary>The split class that presents each data view.</summary>
        private Split NewView()
        {
            // Maps the data view to a split class. Normal, and any value not listed, falls back to
            // the plain Split.
            switch (dataView)
            {
                case DataViewEnum.Inverted: return new GridSplitView(this);
                case DataViewEnum.Form: return new ColumnHeaderLayout(this);
                case DataViewEnum.Hierarchical: return new HierarchyView(this);
                case DataViewEnum.MultipleLines: return new SubRowSplit(this);
                case DataViewEnum.MultipleLinesFixed: return new MultiLineSplit(this);
                case DataViewEnum.GroupBy: return new GroupByView(this);
                default: return new Split(this);
            }
        }

        private void CreateViews()
        {
            SuspendLayout();
            // The splits are copied out first because Reset empties the collection, and disposing
            // them while enumerating it would not work.
            List<View> old = new List<View>();
            foreach (View v in Splits)
                old.Add(v);
            Splits.Reset();
            foreach (View v in old)
                v.Dispose();
            // The new split is created before the coordinator and initialized after it, so
            // InitializeView runs with viewManager already pointing at the new coordinator.
            Split view = NewView();
            viewManager = new ViewSplitCoordinator(view, this);
            view.InitializeView();
            // Layout stays suspended during the swap. ResumeLayout(false) skips the pending
            // layout, and the explicit PerformLayout then sizes the new split once against the
            // current bounds.
            ResumeLayout(false);
            PerformLayout();
            Invalidate();
        }

        internal override View CreateView(View source)
        {
            Split view;
            // Creates a split of the same class as the source, constructed from the source. A
            // source of any other class becomes a plain Split.
            switch (source)
            {
                case ColumnHeaderLayout _: view = new ColumnHeaderLayout(source); break;
                case GridSplitView _: view = new GridSplitView(source); break;
                case HierarchyView _: view = new HierarchyView(source); break;
                case SubRowSplit _: view = new SubRowSplit(source); break;
                case MultiLineSplit _: view = new MultiLineSplit(source); break;
                case GroupByView _: view = new GroupByView(source); break;
                default: view = new Split(source); break;
            }
            return view;
        }

        /// <summary>Adds a view made by a split to the frame (its columns are made from the grid's).</summary>
        internal void RegisterView(View view)
        {
            // Only ties the view to this grid; it does not add anything to Splits.
            view.Grid = this;
        }

        /// <summary>Adds a split column (vertical split) before the index; the splits share the width.</summary>
        public void InsertVerticalSplit(int index)
        {
            // The index is clamped to 0 through NumberVerticalSplits. With two split columns, 7
            // becomes 2 (append at the end) and -1 becomes 0 (insert at the front).
            viewManager.InsertSplitColumn(Math.Max(0, Math.Min(index, Splits.NumberVerticalSplits)));
            foreach (View v in Splits)
                v.SizeWidth = 1;
            viewManager.FitSplitWidths();
            RelayoutSplits();
        }

        /// <summary>Adds a split row (horizontal split) before the index; the splits share the height.</summary>
        public void InsertHorizontalSplit(int index)
        {
            viewManager.InsertSplitRow(Math.Max(0, Math.Min(index, Splits.NumberHorizontalSplits)));
            Rectangle bounds = ViewBounds;
            // Integer division. Worked example: view height 400, divider height 4 and 3 split rows
            // give (400 - 4*2)/3 = 130 pixels each, and FitSplitHeights then fits them to the
            // space.
            int height = (bounds.Height - SplitDividerSize.Height * (Splits.NumberHorizontalSplits - 1)) / Splits.NumberHorizontalSplits;
            for (int i = 0; i < Splits.NumberHorizontalSplits; i++)
                viewManager.SetSplitHeight(i, height);
            viewManager.FitSplitHeights();
            RelayoutSplits();
        }

        public void RemoveVerticalSplit(int index)
        {
            // Ignored when only one split column is left or the index is out of range, so the last
            // column can never be removed this way.
            if (Splits.NumberVerticalSplits > 1 && index >= 0 && index < Splits.NumberVerticalSplits)
            {
                viewManager.RemoveSplitColumn(index);
                viewManager.FitSplitWidths();
                RelayoutSplits();
            }
        }

        public void RemoveHorizontalSplit(int index)
        {
            // The same guard as for vertical splits: the last split row stays, and a bad index
            // does nothing.
            if (Splits.NumberHorizontalSplits > 1 && index >= 0 && index < Splits.NumberHorizontalSplits)
            {
                viewManager.RemoveSplitRow(index);
                viewManager.FitSplitHeights();
                RelayoutSplits();
            }
        }

        private void RelayoutSplits()
        {
            foreach (View v in Splits)
                v.RecalcLayout(false);
            // Records the bounds used here, so the next OnLayout scales the splits from the
            // current size rather than an older one.
            lastViewBounds = ViewBounds;
            Invalidate();
        }

        #region Split dividers

        /// <summary>
        /// Drag state of a split divider. An index of -1 means no drag is in progress; otherwise it
        /// is the gap after split column or row dividerIndex. dividerPos is the last mouse
        /// coordinate along the drag axis.
        /// </summary>
        private int dividerIndex = -1;
        private bool dividerVertical;
        private int dividerPos;

        /// <summary>The divider between splits at the point: the gap after split column (vertical) or row.</summary>
        private bool TryGetDivider(Point p, out int index, out bool vertical)
        {
            // The out values are reset first, so every false return leaves index -1 and vertical
            // false.
            index = -1;
            vertical = false;
            // A divider needs at least two splits and a point inside the view area that lies in no
            // split, so only the gaps between splits qualify.
            if (Splits.Count < 2 || !ViewBounds.Contains(p) || viewManager.GetViewAt(p) != null)
                return false;
            // Vertical gaps are tested along split row 0 and horizontal gaps along split column 0.
            // A point with X at or past the right edge of column j and before the left edge of
            // column j+1 gives index j.
            for (int j = 0; j + 1 < Splits.NumberVerticalSplits; j++)
            {
                Rectangle a = Splits[0, j].ClientRect, b = Splits[0, j + 1].ClientRect;
                if (p.X >= a.Right && p.X < b.Left)
                {
                    index = j;
                    vertical = true;
                    return true;
                }
            }
            for (int i = 0; i + 1 < Splits.NumberHorizontalSplits; i++)
            {
                Rectangle a = Splits[i, 0].ClientRect, b = Splits[i + 1, 0].ClientRect;
                if (p.Y >= a.Bottom && p.Y < b.Top)
                {
                    index = i;
                    return true;
                }
            }
            return false;
        }

        /// <summary>Moves a divider: the splits on both sides share their space anew.</summary>
        private void MoveDivider(int index, bool vertical, int pos)
        {
            if (vertical)
            {
                Rectangle a = Splits[0, index].ClientRect, b = Splits[0, index + 1].ClientRect;
                int total = a.Width + b.Width;
                // The new left width is the drop position measured from the left split, clamped to
                // the pair's combined width. Example: splits of 200 and 200 pixels starting at x
                // 0, dropped at x 250, become 250 and 150; a drop at x -10 gives 0 and 400.
                int left = Math.Max(0, Math.Min(total, pos - a.Left));
                viewManager.SetSplitWidth(index, left);
                viewManager.SetSplitWidth(index + 1, total - left);
                for (int j = 0; j < Splits.NumberVerticalSplits; j++)
                    viewManager.SetSplitSize(j, Splits[0, j].ClientRect.Width, SizeModeEnum.Scalable);
                viewManager.LayoutSplits(ViewBounds);
            }
            else
            {
                Rectangle a = Splits[index, 0].ClientRect, b = Splits[index + 1, 0].ClientRect;
                int total = a.Height + b.Height;
                // The same arithmetic along Y: the top height is the drop position minus the upper
                // split's top, clamped to the combined height of the two rows.
                int top = Math.Max(0, Math.Min(total, pos - a.Top));
                viewManager.SetSplitHeight(index, top);
                viewManager.SetSplitHeight(index + 1, total - top);
                viewManager.LayoutSplits(ViewBounds);
            }
            RelayoutSplits();
        }

        #endregion

        public DataViewEnum DataView
        {
            get => dataView;
            set
            {
                // Assigning the current value does nothing. Any other value disposes every split
                // and starts over with a single split of the new view class.
                if (dataView == value)
                    return;
                dataView = value;
                CreateViews();
            }
        }

        public new SplitCollection Splits => base.Splits;

        /// <summary>The group-by area above the splits (GroupBy view).</summary>
        internal Rectangle GroupByArea
        {
            get
            {
                // Empty unless the GroupBy view is active and GroupByAreaVisible is on. When it is
                // empty, ViewBounds and paint ignore it and mouse clicks in that area reach the
                // splits.
                if (dataView != DataViewEnum.GroupBy || !GroupByAreaVisible)
                    return Rectangle.Empty;
                Rectangle r = ClientRectangle;
                r.Y += CaptionRectHeight;
                // Placed just under the caption band and 12 pixels taller than a caption. Example:
                // a CaptionHeight of 17 gives a group area 29 pixels high.
                r.Height = CaptionHeight + 12;
                return r;
            }
        }

        /// <summary>
        /// The caption band takes space only when the caption text is not empty.
        /// </summary>
        private int CaptionRectHeight => caption.Length > 0 ? CaptionHeight : 0;

        internal override Rectangle ViewBounds
        {
            get
            {
                Rectangle r = ClientRectangle;
                // Worked example: client area 300 by 200, a caption of 17 and a group area of 29
                // give view bounds starting at Y 46 with a height of 154.
                int top = CaptionRectHeight + GroupByArea.Height;
                r.Y += top;
                r.Height -= top;
                return r;
            }
        }

        /// <summary>Recomputes each split's layout before a hit test or paint.</summary>
        internal void BeginFrameUpdate()
        {
            // Only splits marked LayoutPending are recomputed, so calling this before every hit
            // test or paint costs little when nothing has changed.
            foreach (View v in Splits)
                if (v.LayoutPending)
                    v.RecalcLayout(false);
        }

        internal void UpdateView()
        {
            // Pending layouts are finished before Update forces a synchronous paint, so the paint
            // uses current geometry.
            BeginFrameUpdate();
            Update();
        }

        internal bool IsFrameVisible() => Visible && IsHandleCreated;
        internal bool IsActive => ContainsFocus;

        /// <summary>
        /// The view bounds at the last layout. OnLayout passes them to the coordinator together
        /// with the new bounds, so the splits can be scaled from the old size to the new one.
        /// </summary>
        private Rectangle lastViewBounds;

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            // Layout is skipped until a handle exists. OnHandleCreated calls PerformLayout to make
            // up for any layouts skipped before that.
            if (viewManager == null || Splits.Count == 0 || !IsHandleCreated)
                return;
            Rectangle bounds = ViewBounds;
            // A single split simply takes the whole view area. With several splits the coordinator
            // shares out the new bounds, and then every split recomputes.
            if (Splits.Count == 1)
            {
                Splits[0].ClientRect = bounds;
                Splits[0].RecalcLayout(false);
            }
            else
            {
                viewManager.RelayoutSplits(lastViewBounds, bounds);
                foreach (View v in Splits)
                    v.RecalcLayout(false);
            }
            lastViewBounds = bounds;
            Invalidate();
        }

        #endregion

        #region Data binding

        [AttributeProvider(typeof(IListSource))]
        public object DataSource
        {
            get => dataSource;
            // Each setter keeps the other half of the binding and rebinds at once, so setting
            // DataSource and then DataMember binds twice.
            set => SetDataBinding(value, dataMember, false);
        }

        public string DataMember
        {
            get => dataMember;
            set => SetDataBinding(dataSource, value, false);
        }

        public void SetDataBinding(object source, string member, bool holdFields)
        {
            dataSource = source;
            // A null member becomes the empty string, which binds to the source's own list.
            dataMember = member ?? string.Empty;
            Bind();
        }

        protected override void OnBindingContextChanged(EventArgs e)
        {
            // The CurrencyManager comes from BindingContext, so a new context means fetching a new
            // manager and rebuilding the columns.
            base.OnBindingContextChanged(e);
            Bind();
        }

        internal override void Rebind() => Bind();

        private void Bind()
        {
            // Guards against re-entry: a Bind that arrives while one is running is dropped. The
            // flag is cleared in finally even when BindList throws, but layout and repaint run
            // only when it succeeds.
            if (updatingBinding)
                return;
            updatingBinding = true;
            try
            {
                BindList();
            }
            finally
            {
                updatingBinding = false;
            }
            PerformLayout();
            Invalidate();
        }

        private void BindList()
        {
            // Handlers are detached from the old manager so that it no longer drives this grid
            // after a rebind.
            if (cm != null)
            {
                cm.ListChanged -= OnListChanged;
                cm.PositionChanged -= OnPositionChanged;
                cm = null;
            }
            // Columns, levels, relations and the selection are cleared even when the new source is
            // null, so an unbound grid has no columns and no rows.
            columns.Clear();
            levelProperties.Clear();
            relations.Clear();
            SelectedRows.Clear();
            if (dataSource != null && BindingContext != null)
            {
                // BindingContext hands out one manager per source and member pair. The cast
                // expects the pair to name a list.
                cm = (CurrencyManager)BindingContext[dataSource, dataMember];
                cm.ListChanged += OnListChanged;
                cm.PositionChanged += OnPositionChanged;
                BuildColumns();
            }
            // Every split learns of the new column set and rebuilds its rows, including the case
            // where the grid is now unbound.
            foreach (View v in Splits)
            {
                v.OnColumnsReset(columns);
                v.RebuildRows(v.DataRowCount);
            }
        }

        /// <summary>The data columns: the top list's fields, then (Hierarchical) one child level's.</summary>
        private void BuildColumns()
        {
            // The top list's properties are stored as level 0. A property whose type is IList or
            // IListSource becomes a relation instead of a level-0 column.
            PropertyDescriptorCollection props = cm.GetItemProperties();
            levelProperties.Add(props);
            foreach (PropertyDescriptor pd in props)
            {
                if (typeof(IList).IsAssignableFrom(pd.PropertyType) || typeof(IListSource).IsAssignableFrom(pd.PropertyType))
                {
                    relations.Add(pd);
                    continue;
                }
                columns.Add(new C1DataColumn(pd, 0));
            }
            // A child level is built only for a list that implements ITypedList, using the first
            // relation as the list accessor. It becomes level 1, and list-typed child properties
            // are skipped, so no deeper level is built.
            if (relations.Count > 0 && cm.List is ITypedList typed)
            {
                PropertyDescriptorCollection child = typed.GetItemProperties(new[] { relations[0] });
                levelProperties.Add(child);
                foreach (PropertyDescriptor pd in child)
                {
                    if (typeof(IList).IsAssignableFrom(pd.PropertyType))
                        continue;
                    C1DataColumn c = new C1DataColumn(pd, 1);
                    columns.Add(c);
                }
                // Once child columns exist, every column is marked Parent or Child from its level.
                // Without a child level, RelationState is left untouched.
                foreach (C1DataColumn c in columns)
                    c.RelationState = c.Level == 0 ? RelationState.Parent : RelationState.Child;
            }
        }

        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            if (updatingBinding)
                return;
            // A change to the list's schema can add or remove fields, so the whole binding and
            // every column is rebuilt.
            if (e.ListChangedType == ListChangedType.PropertyDescriptorAdded || e.ListChangedType == ListChangedType.PropertyDescriptorDeleted ||
                e.ListChangedType == ListChangedType.PropertyDescriptorChanged)
            {
                Bind();
                return;
            }
            if (e.ListChangedType == ListChangedType.ItemChanged)
            {
                // A changed item only needs its rows refreshed. A negative NewIndex skips the
                // refresh but still repaints.
                if (viewManager != null && e.NewIndex >= 0)
                    viewManager.RefreshRowsAt(e.NewIndex);
                Invalidate();
                return;
            }
            // Any other change (add, delete, move, reset) can shift row indexes, so the selection,
            // which stores list indexes, is dropped and every split rebuilds its rows.
            SelectedRows.Clear();
            foreach (View v in Splits)
                v.RebuildRows(v.DataRowCount);
            PerformLayout();
            Invalidate();
        }

        private void OnPositionChanged(object sender, EventArgs e)
        {
            if (updatingBinding || cm == null || viewManager?.ActiveView == null)
                return;
            View v = viewManager.ActiveView;
            // The list position is mapped to the active view's row index. An unmapped position
            // (-1), or the row already current, causes no navigation, which avoids a loop with the
            // grid's own position changes.
            int row = v.GetRowIndexByValue(cm.Position);
            if (row >= 0 && row != v.CurrentRow)
                viewManager.NavigateColumn(row, true, false);
        }

        internal CurrencyManager CurrencyManager => cm;
        internal IList List => cm?.List;

        /// <summary>Number of rows in the top list.</summary>
        internal int GetRowCount() => cm == null ? 0 : cm.Count;

        /// <summary>Rows of the first child level.</summary>
        internal int GetChildLevelRowCount()
        {
            // Adds up the first-level child counts of every top row. Example: three top rows with
            // 2, 0 and 5 children give 7.
            int n = 0;
            for (int i = 0; i < GetRowCount(); i++)
                n += GetChildRowCount(new[] { i, 0, 0, 0, 0, 0, 0, 0 }, 1);
            return n;
        }

        public C1DataColumnCollection Columns => columns;

        /// <summary>
        /// Returns null for an out-of-range index instead of throwing.
        /// </summary>
        internal C1DataColumn GetDataColumn(int index) => index >= 0 && index < columns.Count ? columns[index] : null;

        /// <summary>The item of a hierarchical row at the given level, or null.</summary>
        private object ItemAt(int[] keys, int level)
        {
            // Walks the hierarchy: keys[0] indexes the top list, then keys[l] indexes the child
            // list at level l. Example: keys {2,1,...} at level 1 give item 1 of the child list of
            // top item 2. Any missing list or out-of-range key gives null.
            IList list = List;
            if (list == null || keys[0] < 0 || keys[0] >= list.Count)
                return null;
            object item = list[keys[0]];
            for (int l = 1; l <= level; l++)
            {
                IList child = ChildList(item, l);
                if (child == null || keys[l] < 0 || keys[l] >= child.Count)
                    return null;
                item = child[keys[l]];
            }
            return item;
        }

        private IList ChildList(object item, int level)
        {
            // Level l uses relations[l-1]. An IListSource value is unwrapped through GetList, and
            // anything else that is not a list gives null.
            if (item == null || level - 1 >= relations.Count)
                return null;
            object value = relations[level - 1].GetValue(item);
            return value as IList ?? (value as IListSource)?.GetList();
        }

        private static object ReadValue(C1DataColumn col, object item)
        {
            // A missing item or an unbound column reads as null.
            if (item == null || col.BoundProperty == null)
                return null;
            return col.BoundProperty.GetValue(item);
        }

        /// <summary>The value of a column in a top-level row (a child column: in the row's first child).</summary>
        internal object GetData(int row, C1DataColumn col, int visibleRow)
        {
            // Only keys[0] is set and the rest stay 0, so for a child column ItemAt reads child 0,
            // the row's first child.
            int[] keys = new int[8];
            keys[0] = row;
            return GetData(keys, col, visibleRow);
        }

        internal object GetData(int[] keys, C1DataColumn col, int visibleRow)
        {
            if (col == null)
                return null;
            // An unbound column gets its value from UnboundColumnFetch handlers, which receive the
            // top row index and the column's index. Without a handler, the value is whatever the
            // new event args already hold.
            if (col.BoundProperty == null)
            {
                UnboundColumnFetchEventArgs e = new UnboundColumnFetchEventArgs(keys[0], columns.IndexOf(col), col);
                UnboundColumnFetch?.Invoke(this, e);
                return e.Value;
            }
            // A bound column reads from the item at the column's own level, so parent and child
            // columns share the same keys.
            return ReadValue(col, ItemAt(keys, col.Level));
        }

        /// <summary>The text a column shows for a row: formatted, value items applied, FormatText raised.</summary>
        internal object GetDisplayData(int row, C1DataColumn col, int visibleRow)
        {
            // Formats first, then lets FormatText handlers replace the text. The result is always
            // the string, even though it is typed object.
            string text = col.FormatValue(GetData(row, col, visibleRow));
            if (FormatText != null)
            {
                FormatTextEventArgs e = new FormatTextEventArgs(columns.IndexOf(col), row, text, col);
                FormatText(this, e);
                text = e.Value;
            }
            return text;
        }

        /// <summary>Writes a value into a column of a hierarchical row; false when it cannot be converted.</summary>
        internal bool SetData(int[] keys, C1DataColumn col, object value)
        {
            // Writing is refused, with no error raised, when the row does not exist, the column is
            // unbound or its property is read-only.
            object item = ItemAt(keys, col.Level);
            if (item == null || col.BoundProperty == null || col.BoundProperty.IsReadOnly)
                return false;
            object converted;
            // With translation on, display text is first mapped back to its stored value through
            // the value items.
            if (col.ValueItems.Translate && value is string display)
                value = col.ValueItems.getValue(display);
            // Null, or an empty string for a column that does not hold strings, becomes DBNull.
            // Example: clearing an int cell stores DBNull in a DataRowView, or null in a plain
            // object.
            if (value == null || (value is string s && s.Length == 0 && col.DataType != typeof(string)))
                converted = DBNull.Value;
            else if (col.DataType.IsInstanceOfType(value))
                converted = value;
            else
            {
                try
                {
                    // Converted with the current culture. Example: "3,5" becomes 3.5 for a double
                    // column in a culture whose decimal separator is a comma. Format, cast and
                    // overflow failures set LastEditRefused and raise Error; other exceptions
                    // propagate to the caller.
                    converted = Convert.ChangeType(value, col.DataType, CultureInfo.CurrentCulture);
                }
                catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
                {
                    LastEditRefused = true;
                    RaiseError(new ErrorEventArgs(ex));
                    return false;
                }
            }
            // Only DataRowView items keep DBNull; any other object receives null.
            if (converted == DBNull.Value && !(item is DataRowView))
                converted = null;
            IEditableObject edit = item as IEditableObject;
            // The write is wrapped in BeginEdit and EndEdit so editable items commit it.
            edit?.BeginEdit();
            col.BoundProperty.SetValue(item, converted);
            // a row added through the add-new row stays in its edit (a filter would hide it) until it is left
            if (!(item is DataRowView added && added.IsNew))
                edit?.EndEdit();
            Invalidate();
            return true;
        }

        internal bool SetData(int row, C1DataColumn col, object value)
        {
            int[] keys = new int[8];
            keys[0] = row;
            return SetData(keys, col, value);
        }

        /// <summary>Set when the last edit's value could not be written.</summary>
        internal bool LastEditRefused;

        /// <summary>The edit a view has just finished (column, text, value).</summary>
        internal ColumnEditSpec PendingEditSpec;

        /// <summary>Writes the pending edit of the column into the current row.</summary>
        internal void ApplyEditSpec(C1DataColumn col)
        {
            // The pending spec is consumed before the column test, so a spec made for a different
            // column is dropped, not kept for later.
            ColumnEditSpec spec = PendingEditSpec;
            PendingEditSpec = null;
            if (spec == null || spec.Column != col)
                return;
            View v = viewManager.ActiveView;
            // The target row is the active view's current row mapped to its data row. Without a
            // view it falls back to the list position in Row.
            int row = v == null ? Row : v.GetDataRow(v.CurrentRow);
            // On the add-new row, a record is added first and the value is written at the list
            // position of that new record. If the add fails, nothing is written.
            if (v != null && v.IsAddNewRow(v.CurrentRow))
            {
                if (!AddNewRec())
                    return;
                row = cm.Position;
            }
            // Keys stored by BeginEditAt win over the flat row and are cleared afterwards, so they
            // apply to one write only.
            if (editKeys != null)
                SetData(editKeys, col, spec.FormatText);
            else
                SetData(row, col, spec.FormatText);
            editKeys = null;
            AfterColUpdate?.Invoke(this, new ColEventArgs(columns.IndexOf(col), null));
        }

        private int[] editKeys;

        /// <summary>Starts an edit at a hierarchical row (the next ApplyEditSpec writes there).</summary>
        internal void BeginEditAt(int[] keys, C1DataColumn col)
        {
            // Cloned so that later changes to the caller's array do not move the edit target.
            editKeys = (int[])keys.Clone();
        }

        /// <summary>Adds a row for the add-new row, left pending (a filter would hide it) until the current
        /// row leaves it; false when the list refuses.</summary>
        internal bool AddNewRec()
        {
            // Needs a bound list and AllowAddNew. The guard stops the ListChanged raised by AddNew
            // from rebuilding the rows halfway through; the rebuild happens here once the add is
            // done.
            if (cm == null || !AllowAddNew)
                return false;
            try
            {
                updatingBinding = true;
                cm.AddNew();
            }
            catch (Exception ex)
            {
                // A list that refuses the add reports through Error and returns false, so
                // ApplyEditSpec then writes nothing.
                RaiseError(new ErrorEventArgs(ex));
                return false;
            }
            finally
            {
                updatingBinding = false;
            }
            foreach (View v in Splits)
                v.RebuildRows(v.DataRowCount);
            PerformLayout();
            return true;
        }

        /// <summary>Escape outside an edit: cancels the pending changes of the current row.</summary>
        internal void HandleEscape(C1DataColumn col)
        {
            // Drops the uncommitted changes of the current list item through the currency manager.
            cm?.CancelCurrentEdit();
            Invalidate();
        }

        /// <summary>Deletes the selected rows (or the current row) when AllowDelete is on.</summary>
        internal void DeleteSelectedRows()
        {
            if (cm == null || !AllowDelete)
                return;
            List<int> rows = new List<int>();
            foreach (int r in SelectedRows)
                rows.Add(r);
            // With no selection, the current row is deleted, if it is valid.
            if (rows.Count == 0 && Row >= 0 && Row < cm.Count)
                rows.Add(Row);
            // Rows are sorted and then removed from the highest index down, so earlier removals
            // never shift the indexes still waiting. Example: a selection of {5,2,9} removes 9,
            // then 5, then 2.
            rows.Sort();
            updatingBinding = true;
            try
            {
                for (int i = rows.Count - 1; i >= 0; i--)
                    cm.RemoveAt(rows[i]);
            }
            finally
            {
                updatingBinding = false;
            }
            SelectedRows.Clear();
            foreach (View v in Splits)
                v.RebuildRows(v.DataRowCount);
            PerformLayout();
            Invalidate();
        }

        /// <summary>The current row of the bound list.</summary>
        public int Row
        {
            // Reads -1 while unbound. The setter ignores out-of-range values, moves the list
            // position, then moves the active view to the matching row.
            get => cm == null ? -1 : cm.Position;
            set
            {
                if (cm != null && value >= 0 && value < cm.Count)
                {
                    cm.Position = value;
                    View v = viewManager?.ActiveView;
                    if (v != null)
                        viewManager.NavigateColumn(v.GetRowIndexByValue(value), true, false);
                }
            }
        }

        /// <summary>The current column of the active split.</summary>
        public int Col
        {
            // Reads -1 without an active view. The setter keeps the current row and changes only
            // the column.
            get => viewManager?.ActiveView?.CurrentColumn ?? -1;
            set
            {
                View v = viewManager?.ActiveView;
                if (v != null)
                    v.SetCurrentCell(v.CurrentRow, value);
            }
        }

        /// <summary>Rows in the grid (data rows of the top list).</summary>
        public int RowCount => GetRowCount();

        #endregion

        #region Hierarchy

        /// <summary>Deepest child level of the data.</summary>
        internal int GetMaxChildLevel() => relations.Count > 0 && levelProperties.Count > 1 ? 1 : 0;

        /// <summary>Number of child rows at the given level under the row's keys.</summary>
        internal int GetChildRowCount(int[] keys, int level)
        {
            // The parent item is looked up at level-1 from the keys. A missing parent or child
            // list counts as 0 rows.
            IList child = ChildList(ItemAt(keys, level - 1), level);
            return child?.Count ?? 0;
        }

        /// <summary>The child list at a level (as a binding list for change notification).</summary>
        internal IBindingList GetChildBindingList(int[] keys, int level, bool subscribe)
        {
            // Returns null when the child list does not implement IBindingList.
            return ChildList(ItemAt(keys, level - 1), level) as IBindingList;
        }

        /// <summary>Makes the row's top-level item current; false when the list refuses.</summary>
        internal bool MakeRowCurrent(int[] keys, int level)
        {
            // Only the top-level position moves; deeper keys are not checked. A list that throws
            // while moving is reported through Error and gives false.
            if (cm == null || keys[0] < 0 || keys[0] >= cm.Count)
                return false;
            try
            {
                cm.Position = keys[0];
                return true;
            }
            catch (Exception ex)
            {
                RaiseError(new ErrorEventArgs(ex));
                return false;
            }
        }

        /// <summary>Deletes the hierarchical row at the depth.</summary>
        internal void DeleteRowAt(int[] keys, int depth)
        {
            // At depth 0 the row is removed through the currency manager, and the resulting
            // ListChanged drives the rebuild. Deeper rows are removed from the child list under
            // their parent's keys, followed by a refresh.
            if (!AllowDelete)
                return;
            if (depth == 0)
            {
                cm.RemoveAt(keys[0]);
                return;
            }
            IList child = ChildList(ItemAt(keys, depth - 1), depth);
            if (child != null && keys[depth] < child.Count)
                child.RemoveAt(keys[depth]);
            RefreshViews();
        }

        /// <summary>Rebuilds the views after rows of a band were removed.</summary>
        internal void RefreshViews()
        {
            foreach (View v in Splits)
                v.RefreshLayout();
            Invalidate();
        }

        /// <summary>Sets the filter of the top list (SetFilter) or of a row's child list (SetChildFilter).</summary>
        internal void SetFilter(string filter)
        {
            // Applied only to lists that support filtering; any other list is left unfiltered
            // without an error. The guard stops the list's reset notification from rebuilding
            // here, and ApplyFilters rebuilds afterwards.
            if (cm?.List is IBindingListView lv && lv.SupportsFiltering)
            {
                updatingBinding = true;
                try
                {
                    lv.Filter = filter;
                }
                finally
                {
                    updatingBinding = false;
                }
            }
        }

        internal void SetChildFilter(int[] keys, int level, string filter)
        {
            // Filters only the child list under the given parent, and only when it supports
            // filtering.
            if (ChildList(ItemAt(keys, level - 1), level) is IBindingListView lv && lv.SupportsFiltering)
                lv.Filter = filter;
        }

        /// <summary>Whether the row (RowHasError) or a column of it (CellHasError) carries an error.</summary>
        internal bool RowHasError(int[] keys, int depth) => ItemAt(keys, depth) is DataRowView r && r.Row.HasErrors;

        internal bool CellHasError(int[] keys, C1DataColumn col)
        {
            // True only for a DataRowView item whose table has a column named by DataField that
            // carries non-empty error text. Any other item type never reports a cell error.
            return ItemAt(keys, col.Level) is DataRowView r && col.BoundProperty != null && r.Row.Table.Columns.Contains(col.DataField) &&
                r.Row.GetColumnError(col.DataField).Length > 0;
        }

        /// <summary>Update block of the hierarchy (BeginHierarchyUpdate begins, EndHierarchyUpdate ends; IsHierarchyUpdating tells whether one is open).</summary>
        internal bool IsHierarchyUpdating;
        /// <summary>
        /// A plain flag, not a counter: one End clears it however many Begins came before.
        /// </summary>
        internal void BeginHierarchyUpdate() => IsHierarchyUpdating = true;
        internal void EndHierarchyUpdate() => IsHierarchyUpdating = false;

        /// <summary>Set while filter value lists are being built.</summary>
        internal bool BuildingFilterValues;
        /// <summary>
        /// Resume does not lay out at once, so the caller decides when layout runs.
        /// </summary>
        internal void SuspendGridLayout() => SuspendLayout();
        internal void ResumeGridLayout() => ResumeLayout(false);

        /// <summary>Saved display columns of child levels, keyed by field name and level.</summary>
        internal Hashtable SavedDisplayColumns;

        public GridLines RowDivider { get; } = new GridLines();

        /// <summary>Lines between the sub-lines of a multiple-line row.</summary>
        internal GridLines gridLines = new GridLines { Style = LineStyleEnum.None };
        internal GridLines GridLines => gridLines;

        internal GridLines GetGridLines() => RowDivider;

        #endregion

        #region Filtering and sorting

        /// <summary>Applies the filter bar texts and filter lists of the columns to the bound list.</summary>
        internal void ApplyFilters()
        {
            // Does nothing while unbound or while AllowFilter is off. Filter handlers see the
            // built condition before it is applied to the list.
            if (cm == null || !AllowFilter)
                return;
            FilterExpressionBuilder builder = new FilterExpressionBuilder(this);
            builder.AddAll();
            string condition = builder.ToString();
            FilterEventArgs args = new FilterEventArgs(condition);
            Filter?.Invoke(this, args);
            SetFilter(condition);
            SelectedRows.Clear();
            // Each split reapplies its filters after the list filter changes.
            foreach (View v in Splits)
                v.ReapplyFilters(false, true);
            PerformLayout();
            Invalidate();
        }

        /// <summary>Whether a header click may sort.</summary>
        internal bool CanSort() => AllowSort && cm?.List is IBindingList bl && bl.SupportsSorting;

        /// <summary>Sorts the bound list by the column, toggling the direction.</summary>
        internal void SortBy(C1DataColumn col)
        {
            if (!CanSort() || col.BoundProperty == null)
                return;
            // Toggles: Ascending becomes Descending, and None or Descending becomes Ascending.
            // Every other column is reset to None, so only one column shows a sort direction.
            SortDirEnum dir = col.SortDirection == SortDirEnum.Ascending ? SortDirEnum.Descending : SortDirEnum.Ascending;
            foreach (C1DataColumn c in columns)
                c.SortDirection = SortDirEnum.None;
            col.SortDirection = dir;
            updatingBinding = true;
            try
            {
                ((IBindingList)cm.List).ApplySort(col.BoundProperty, dir == SortDirEnum.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending);
            }
            finally
            {
                updatingBinding = false;
            }
            SelectedRows.Clear();
            foreach (View v in Splits)
                v.RebuildRows(v.DataRowCount);
            PerformLayout();
            Invalidate();
        }

        #endregion

        #region Grouping

        /// <summary>The columns the GroupBy view groups on, outermost first.</summary>
        internal readonly C1DataColumnCollectionBase GroupedColumns = new C1DataColumnCollectionBase();

        public bool GroupByAreaVisible { get; set; } = true;
        public string GroupByCaption { get; set; } = "Drag a column header here to group by that column";

        /// <summary>Bounds of the group-by area's marker for the grouped column at the index.</summary>
        internal Rectangle GetGroupMarkerBounds(int index)
        {
            // Markers run left to right from 6 pixels inside the area, each as wide as its caption
            // plus 12 with 8 pixels between them, and each one 4 pixels lower than the one before.
            // Example: captions measuring 40 and 60 give widths 52 and 72, starting at x+6 and
            // x+66. An index with no marker gives Empty.
            Rectangle area = GroupByArea;
            int x = area.X + 6;
            using (Graphics g = CreateGraphics())
            {
                for (int i = 0; i < GroupedColumns.Count; i++)
                {
                    int w = (int)g.MeasureString(GroupedColumns[i].Caption, groupStyle.Font).Width + 12;
                    Rectangle r = new Rectangle(x, area.Y + 6 + i * 4, w, CaptionHeight - 2);
                    if (i == index)
                        return r;
                    x += w + 8;
                }
            }
            return Rectangle.Empty;
        }

        /// <summary>Groups the GroupBy view by a column (or removes it from the grouping).</summary>
        internal void SetGrouped(C1DataColumn col, bool grouped)
        {
            // Grouping a column that is already grouped adds no duplicate, and ungrouping an
            // absent column does nothing. The sort is set and the rows are rebuilt in either case.
            if (grouped && !GroupedColumns.Contains(col))
                GroupedColumns.Add(col);
            else if (!grouped)
                GroupedColumns.Remove(col);
            viewManager.SetColumnSort(col, grouped);
            foreach (View v in Splits)
                v.RebuildRows(v.DataRowCount);
            PerformLayout();
            Invalidate();
        }

        #endregion

        #region Selection

        public SelectedRowCollection SelectedRows { get; } = new SelectedRowCollection();
        public SelectedColumnCollection SelectedCols { get; } = new SelectedColumnCollection();

        /// <summary>Cell selection made by accessibility clients.</summary>
        internal CellSelection Selected => new CellSelection(this);


        #endregion

        #region Settings

        public string Caption
        {
            get => caption;
            // Null becomes empty. Layout runs because showing or hiding the caption changes
            // ViewBounds.
            set { caption = value ?? string.Empty; PerformLayout(); Invalidate(); }
        }

        public int CaptionHeight { get; set; }

        /// <summary>Height of a data row in pixels.</summary>
        public int RowHeight
        {
            get => rowHeight;
            set
            {
                // Zero, negative or unchanged heights are ignored. A new height is pushed into
                // every display column of every split.
                if (value <= 0 || rowHeight == value)
                    return;
                rowHeight = value;
                foreach (View v in Splits)
                    foreach (C1DisplayColumn c in v.DisplayColumns)
                        c.size.Height = value;
                PerformLayout();
                Invalidate();
            }
        }

        internal int HorizontalScrollOffset
        {
            get => rowHeight;
            set => RowHeight = value;
        }

        /// <summary>Height of one line of a multiple-line row (fixed lines: fixedRowHeight; wrapped: SubRowHeight).</summary>
        internal int fixedRowHeight
        {
            // fixedRowHeight and SubRowHeight share rowHeight with RowHeight, and setting either
            // one applies RowHeight's rules, including the push to every split.
            get => rowHeight;
            set => RowHeight = value;
        }

        internal int SubRowHeight
        {
            get => rowHeight;
            set => RowHeight = value;
        }

        /// <summary>Number of sub-rows the wrapped multiple-line view made.</summary>
        internal int SubRowCount { get; set; }

        /// <summary>Lines per record in the fixed multiple-line view.</summary>
        public int RowSplit { get; set; } = 2;

        /// <summary>Row height, record width and caption width of the inverted and form views (0: automatic).</summary>
        internal int ViewRowHeight { get; set; }
        internal int ViewColumnWidth { get; set; }
        internal int ViewCaptionWidth { get; set; }

        /// <summary>Default width of new columns (0: 100 pixels).</summary>
        internal int DefColWidth { get; set; }

        /// <summary>
        /// Grid-level copies of the per-split settings, so the getters answer without asking a
        /// split.
        /// </summary>
        private bool columnHeaders = true, columnFooters, recordSelectors = true, filterBar;

        /// <summary>Applies a grid setting to every split and lays them out again.</summary>
        private void ForSplits(Action<View> apply)
        {
            // Each split is marked LayoutPending, so its layout is recomputed before the next
            // paint or hit test, and only one PerformLayout runs for all the splits.
            foreach (View v in Splits)
            {
                apply(v);
                v.LayoutPending = true;
            }
            PerformLayout();
            Invalidate();
        }

        public bool ColumnHeaders
        {
            get => columnHeaders;
            // The value is stored in the grid and pushed into every split that exists now.
            set { columnHeaders = value; ForSplits(v => v.ColumnHeaders = value); }
        }

        public bool ColumnFooters
        {
            get => columnFooters;
            set { columnFooters = value; ForSplits(v => v.footerVisible = value); }
        }

        public bool RecordSelectors
        {
            get => recordSelectors;
            set { recordSelectors = value; ForSplits(v => v.HeaderDividerVisible = value); }
        }

        public bool FilterBar
        {
            get => filterBar;
            set { filterBar = value; ForSplits(v => v.filterBarVisible = value); }
        }
        public bool AllowFilter { get; set; } = true;
        public bool AllowSort { get; set; } = true;
        public bool AllowUpdate { get; set; } = true;
        /// <summary>
        /// Off by default; ShowAddNewRow and AddNewRec both require it.
        /// </summary>
        public bool AllowAddNew { get; set; }
        public bool AllowDelete { get; set; }
        public bool AllowColMove { get; set; } = true;
        public bool AllowColSelect { get; set; } = true;
        public bool AllowRowSelect { get; set; } = true;
        public bool ExtendRightColumn { get; set; }
        private RowSizingEnum allowRowSizing = RowSizingEnum.AllRows;
        private MarqueeEnum marqueeStyle = MarqueeEnum.DottedCellBorder;

        public RowSizingEnum AllowRowSizing
        {
            get => allowRowSizing;
            set { allowRowSizing = value; ForSplits(v => v.AllowRowSizing = value); }
        }

        public MarqueeEnum MarqueeStyle
        {
            get => marqueeStyle;
            set { marqueeStyle = value; ForSplits(v => v.Marquee = value); }
        }
        public DirectionAfterEnterEnum DirectionAfterEnter { get; set; } = DirectionAfterEnterEnum.MoveDown;
        internal DirectionAfterEnterEnum DirectionAfterEnterValue => DirectionAfterEnter;
        internal FlatModeEnum FlatModeValue => FlatMode;
        public bool ScrollTrack { get; set; } = true;
        public int TypeAheadTimeout { get; set; } = 1000;

        /// <summary>Whether the add-new row shows at the bottom.</summary>
        internal bool ShowAddNewRow => AllowAddNew && AllowUpdate && cm != null && !(cm.List is Array) && dataView != DataViewEnum.Hierarchical;
        /// <summary>
        /// The add-new row needs AllowAddNew and AllowUpdate, a bound list that is not an array,
        /// and a view other than Hierarchical.
        /// </summary>
        internal override bool AddNewRowVisible => ShowAddNewRow;

        public GridGlyphs Glyphs { get; }
        public PrintInfo PrintInfo { get; }

        /// <summary>The grid that prints the child rows of a hierarchical grid (none here).</summary>
        internal C1TrueDBGrid ChildGrid => null;

        /// <summary>
        /// These read the current images from the glyph set each time, so replacing a glyph changes
        /// what is drawn next.
        /// </summary>
        internal Image PictureCurrentRow => Glyphs[GlyphType.CurrentRow];
        internal Image PictureHeaderRow => Glyphs[GlyphType.HeaderRow];
        internal Image PictureStandardRow => Glyphs[GlyphType.StandardRow];

        /// <summary>The drop-down that edits combo cells (none unless set).</summary>
        internal C1TrueDBDropdown DropDownControl { get; set; } = new C1TrueDBDropdown();

        internal bool IsUpdating;
        internal bool DataUnbound;
        internal bool SuppressBeforeColEdit;
        internal bool m_serializing;

        /// <summary>The control whose layout places the scroll bars (the grid itself).</summary>
        internal Control ScrollBarManager => this;

        /// <summary>
        /// Delegates the check to the factory's CanCreate.
        /// </summary>
        internal bool IsFeatureEnabled(ExpressionEditorFactory factory) => factory.CanCreate;

        internal void OpenExpressionEditorForm(C1DataColumn col) => ExpressionEditorFactory.Instance.Show(this, col);

        internal void SetCursor(Cursor cursor) => Cursor = cursor;
        internal void ResetCursor() => Cursor = Cursors.Default;

        #endregion

        #region Events

        public event ColResizeEventHandler ColResize;
        public event ColEventHandler ButtonClick;
        public event BeforeColEditEventHandler BeforeColEdit;
        public event ColEventHandler ColEdit;
        public event ColEventHandler AfterColUpdate;
        public event ColEventHandler ColEditCancelled;
        public event ColEventHandler ComboSelect;
        public event ComboEventHandler ComboSelected;
        public event ColMoveEventHandler ColMove;
        public event OwnerDrawCellEventHandler OwnerDrawCell;
        public event OwnerDrawCellEventHandler OwnerDrawCellPrint;
        public event OwnerDrawPageEventHandler OwnerDrawPageHeader;
        public event OwnerDrawPageEventHandler OwnerDrawPageFooter;
        public event RowColChangeEventHandler RowColChange;
        public event UnboundColumnFetchEventHandler UnboundColumnFetch;
        public event FormatTextEventHandler FormatText;
        public event FetchCellStyleEventHandler FetchCellStyle;
        public event FetchRowStyleEventHandler FetchRowStyle;
        public event FilterEventHandler Filter;
        public event ErrorEventHandler Error;
        public event BandEventHandler Collapse;
        public event BandEventHandler Expand;
        public event BandChangedEventHandler Collapsed;
        public event BandChangedEventHandler Expanded;
        public event CancelEventHandler RowResize;
        public event CancelEventHandler FirstRowAdding;

        /// <summary>
        /// These wrappers let splits raise the grid's events; with no subscriber each call does
        /// nothing.
        /// </summary>
        internal void OnColResize(ColResizeEventArgs e) => ColResize?.Invoke(this, e);
        internal void OnOwnerDrawCell(OwnerDrawCellEventArgs e) => OwnerDrawCell?.Invoke(this, e);
        internal void OnOwnerDrawCellPrint(OwnerDrawCellEventArgs e) => OwnerDrawCellPrint?.Invoke(this, e);
        internal void OnOwnerDrawPageHeader(OwnerDrawPageEventArgs e) => OwnerDrawPageHeader?.Invoke(this, e);
        internal void OnOwnerDrawPageFooter(OwnerDrawPageEventArgs e) => OwnerDrawPageFooter?.Invoke(this, e);
        internal void OnRowColChange(RowColChangeEventArgs e) => RowColChange?.Invoke(this, e);
        internal void OnRowResize(CancelEventArgs e) => RowResize?.Invoke(this, e);
        internal void OnCollapse(BandEventArgs e) => Collapse?.Invoke(this, e);
        internal void OnExpand(BandEventArgs e) => Expand?.Invoke(this, e);
        internal void OnCollapsed(BandChangedEventArgs e) => Collapsed?.Invoke(this, e);
        internal void OnExpanded(BandChangedEventArgs e) => Expanded?.Invoke(this, e);
        internal void OnColMove(ColMoveEventArgs e) => ColMove?.Invoke(this, e);
        internal void OnResizeEnding(CancelEventArgs e) => RowResize?.Invoke(this, e);
        internal void OnFirstRowAdding(CancelEventArgs e) => FirstRowAdding?.Invoke(this, e);
        internal void RaiseButtonClick(ColEventArgs e) => ButtonClick?.Invoke(this, e);
        internal void RaiseColEditCancelled(ColEventArgs e) => ColEditCancelled?.Invoke(this, e);
        internal void RaiseColEdit(ColEventArgs e) => ColEdit?.Invoke(this, e);
        internal void RaiseComboSelect(ColEventArgs e) => ComboSelect?.Invoke(this, e);
        internal void RaiseComboSelected(ComboEventArgs e) => ComboSelected?.Invoke(this, e);

        internal void RaiseBeforeColEdit(BeforeColEditEventArgs e)
        {
            // While SuppressBeforeColEdit is set, BeforeColEdit handlers are not called, so they
            // cannot cancel the edit.
            if (!SuppressBeforeColEdit)
                BeforeColEdit?.Invoke(this, e);
        }

        public event FetchFilterStyleEventHandler FetchFilterStyle;
        internal void RaiseFetchFilterStyle(FetchFilterStyleEventArgs e) => FetchFilterStyle?.Invoke(this, e);
        internal void RaiseFetchCellStyle(FetchCellStyleEventArgs e) => FetchCellStyle?.Invoke(this, e);
        internal void RaiseFetchRowStyle(FetchRowStyleEventArgs e) => FetchRowStyle?.Invoke(this, e);
        internal bool HasFetchRowStyle => FetchRowStyle != null;

        /// <summary>Reports an error to the Error event; unhandled errors are shown to the user.</summary>
        internal void RaiseError(ErrorEventArgs e)
        {
            // The message box appears only when no Error handler is attached. With a handler
            // attached nothing is shown, whether or not the handler marks the error handled.
            Error?.Invoke(this, e);
            if (!e.Handled && !e.Continue && Error == null)
                MessageBox.Show(this, e.Exception.Message, Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        #endregion

        #region Control overrides

        protected override void OnPaint(PaintEventArgs e)
        {
            // Layout is finished first. Then come the background, the caption band at the top, the
            // group area, and the splits painted last on top.
            base.OnPaint(e);
            BeginFrameUpdate();
            using (SolidBrush b = new SolidBrush(BackColor))
                e.Graphics.FillRectangle(b, ClientRectangle);
            if (caption.Length > 0)
                captionStyle.DrawCell(e.Graphics, new Rectangle(0, 0, Width, CaptionHeight), caption, false, false);
            if (!GroupByArea.IsEmpty)
                PaintGroupArea(e.Graphics);
            viewManager?.ForwardPaint(e);
        }

        private void PaintGroupArea(Graphics g)
        {
            // The area is filled with the dark control colour. With nothing grouped it shows the
            // GroupByCaption prompt; otherwise it draws markers at GetGroupMarkerBounds, the same
            // bounds OnMouseDown tests.
            Rectangle area = GroupByArea;
            using (SolidBrush b = new SolidBrush(SystemColors.ControlDark))
                g.FillRectangle(b, area);
            if (GroupedColumns.Count == 0)
            {
                using (SolidBrush t = new SolidBrush(SystemColors.ControlLightLight))
                    g.DrawString(GroupByCaption, Font, t, area.X + 6, area.Y + 6);
                return;
            }
            for (int i = 0; i < GroupedColumns.Count; i++)
                groupStyle.DrawCell(g, GetGroupMarkerBounds(i), GroupedColumns[i].Caption, false, false);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Takes focus on any click so that key input reaches the grid.
            if (!Focused)
                Focus();
            // A left press on a divider starts a drag and is not passed on to the splits.
            if (e.Button == MouseButtons.Left && TryGetDivider(e.Location, out dividerIndex, out dividerVertical))
            {
                dividerPos = dividerVertical ? e.X : e.Y;
                return;
            }
            // Clicks in the group area never reach the splits. A click on a marker removes that
            // column from the grouping.
            if (!GroupByArea.IsEmpty && GroupByArea.Contains(e.Location))
            {
                for (int i = 0; i < GroupedColumns.Count; i++)
                    if (this.GetGroupMarkerBounds(i).Contains(e.Location))
                    {
                        SetGrouped(GroupedColumns[i], false);
                        return;
                    }
                return;
            }
            viewManager?.ForwardMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // During a drag only the position is recorded; the splits are resized once, on mouse
            // up.
            if (dividerIndex >= 0)
            {
                dividerPos = dividerVertical ? e.X : e.Y;
                return;
            }
            // With no button down, hovering over a divider shows a split cursor. The cursor is
            // reset only if it is a split cursor, so cursors set by the splits are kept.
            if (e.Button == MouseButtons.None && viewManager != null && TryGetDivider(e.Location, out _, out bool vertical))
            {
                Cursor = vertical ? Cursors.VSplit : Cursors.HSplit;
                return;
            }
            if (Cursor == Cursors.VSplit || Cursor == Cursors.HSplit)
                Cursor = Cursors.Default;
            viewManager?.ForwardMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (dividerIndex >= 0)
            {
                // The drag state is cleared before MoveDivider runs, so a drag never outlives its
                // mouse up.
                int index = dividerIndex;
                dividerIndex = -1;
                MoveDivider(index, dividerVertical, dividerPos);
                return;
            }
            View v = viewManager?.ActiveView;
            // A column dragged from a GroupBy view and dropped on the group area is grouped by
            // that view instead of being moved.
            if (v != null && v.EditState == EditState.MovingColumn && !GroupByArea.IsEmpty && GroupByArea.Contains(e.Location) && v is GroupByView gv)
            {
                gv.DropOnGroupArea();
                return;
            }
            viewManager?.ForwardMouseUp(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            viewManager?.ForwardMouseWheel(e);
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            // Double-click and hover carry no coordinates, so the current mouse position is
            // converted to client coordinates.
            viewManager?.ForwardDoubleClickAt(PointToClient(MousePosition));
        }

        protected override void OnMouseHover(EventArgs e)
        {
            base.OnMouseHover(e);
            viewManager?.ForwardMouseHover(PointToClient(MousePosition));
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // These keys are claimed as input so that they reach OnKeyDown for grid navigation
            // instead of moving focus or triggering dialog buttons.
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                case Keys.Home:
                case Keys.End:
                case Keys.PageUp:
                case Keys.PageDown:
                case Keys.Tab:
                case Keys.Enter:
                case Keys.Escape:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Forwarded only when no KeyDown subscriber has handled the key, and the same for
            // KeyPress. KeyUp is forwarded whatever subscribers did.
            if (!e.Handled && viewManager?.ActiveView != null)
                viewManager.ForwardKeyDown(e);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (!e.Handled && viewManager?.ActiveView != null)
                viewManager.ForwardKeyPress(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (viewManager?.ActiveView != null)
                viewManager.ForwardKeyUp(e);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Catches up on the layouts that OnLayout skipped while no handle existed.
            PerformLayout();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // Repaints whenever focus is gained or lost, so drawing that depends on focus is
            // refreshed.
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        /// <summary>
        /// Gives accessibility clients a GridAccessible object for this grid.
        /// </summary>
        protected override AccessibleObject CreateAccessibilityInstance() => new GridAccessible(this);

        /// <summary>Writes rows to a delimited text file, optionally with a line of column captions.</summary>
        public void ExportToDelimitedFile(string path, RowSelectorEnum rows, string delimiter = " ", string prefix = "", string suffix = "", bool includeColumnHeaders = false)
        {
            // If the file cannot be opened an IOException is thrown with the path as its message,
            // and nothing is written.
            TextGridExporter exporter = new TextGridExporter(path);
            if (!exporter.OpenForExport())
                throw new System.IO.IOException(path);
            exporter.ExportGrid(this, rows, delimiter, prefix, suffix, includeColumnHeaders);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Splits and glyph images are released only on an explicit Dispose, not from the
                // finalizer.
                foreach (View v in Splits)
                    v.Dispose();
                Glyphs.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }

    /// <summary>The bound list's position, saved and restored around view rebuilds.</summary>
    internal class ListPosition
    {
        private readonly C1TrueDBGrid grid;

        internal ListPosition(C1TrueDBGrid grid)
        {
            this.grid = grid;
        }

        internal int Position
        {
            // Reads -1 while the grid is unbound. The setter ignores positions outside the list
            // instead of throwing.
            get => grid.CurrencyManager?.Position ?? -1;
            set
            {
                if (grid.CurrencyManager != null && value >= 0 && value < grid.CurrencyManager.Count)
                    grid.CurrencyManager.Position = value;
            }
        }
    }

    /// <summary>A list of data columns (grouped or selected columns).</summary>
    public class C1DataColumnCollectionBase : CollectionBase
    {
        /// <summary>
        /// Thin typed wrappers over InnerList. Add allows duplicates, so callers such as SetGrouped
        /// check Contains first, and Remove of an absent column does nothing.
        /// </summary>
        public C1DataColumn this[int index] => (C1DataColumn)InnerList[index];
        public int Add(C1DataColumn col) => InnerList.Add(col);
        public void Remove(C1DataColumn col) => InnerList.Remove(col);
        public bool Contains(C1DataColumn col) => InnerList.Contains(col);
        public int IndexOf(C1DataColumn col) => InnerList.IndexOf(col);
    }

    public class SelectedColumnCollection : C1DataColumnCollectionBase
    {
    }

    /// <summary>The selected rows (indexes of the bound list).</summary>
    public class SelectedRowCollection : CollectionBase
    {
        public int this[int index] => (int)InnerList[index];

        public int Add(int row)
        {
            // Adding a row that is already selected returns its existing index rather than storing
            // it twice. Example: adding 4 to {4} returns 0.
            int i = InnerList.IndexOf(row);
            return i >= 0 ? i : InnerList.Add(row);
        }

        public void Remove(int row) => InnerList.Remove(row);
        public bool Contains(int row) => InnerList.Contains(row);
    }

    /// <summary>Adds cells chosen by accessibility clients to the row selection.</summary>
    internal class CellSelection
    {
        private readonly C1TrueDBGrid grid;

        internal CellSelection(C1TrueDBGrid grid)
        {
            this.grid = grid;
        }

        internal bool Add(View view, int row, int col)
        {
            // A view row outside the view leaves the selection unchanged and gives false.
            // Otherwise the view row is mapped to its data row before it is stored.
            if (row < 0 || row >= view.RowCount)
                return false;
            grid.SelectedRows.Add(view.GetDataRow(row));
            view.InvalidateRow(row);
            return true;
        }
    }

    public delegate void ColResizeEventHandler(object sender, ColResizeEventArgs e);
    public delegate void ColEventHandler(object sender, ColEventArgs e);
    public delegate void ComboEventHandler(object sender, ComboEventArgs e);
    public delegate void BeforeColEditEventHandler(object sender, BeforeColEditEventArgs e);
    public delegate void ColMoveEventHandler(object sender, ColMoveEventArgs e);
    public delegate void OwnerDrawCellEventHandler(object sender, OwnerDrawCellEventArgs e);
    public delegate void OwnerDrawPageEventHandler(object sender, OwnerDrawPageEventArgs e);
    public delegate void RowColChangeEventHandler(object sender, RowColChangeEventArgs e);
    public delegate void UnboundColumnFetchEventHandler(object sender, UnboundColumnFetchEventArgs e);
    public delegate void FormatTextEventHandler(object sender, FormatTextEventArgs e);
    public delegate void FetchCellStyleEventHandler(object sender, FetchCellStyleEventArgs e);
    public delegate void FetchRowStyleEventHandler(object sender, FetchRowStyleEventArgs e);
    public delegate void FetchFilterStyleEventHandler(object sender, FetchFilterStyleEventArgs e);
    public delegate void FilterEventHandler(object sender, FilterEventArgs e);
    public delegate void ErrorEventHandler(object sender, ErrorEventArgs e);
    public delegate void BandEventHandler(object sender, BandEventArgs e);
    public delegate void BandChangedEventHandler(object sender, BandChangedEventArgs e);
    public delegate void CancelEventHandler(object sender, CancelEventArgs e);

    /// <summary>Event data that a handler can cancel.</summary>
    public class CancelEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    /// <summary>Data of the BeforeColEdit event: the column and the key that starts the edit.</summary>
    public class BeforeColEditEventArgs : CancelEventArgs
    {
        /// <summary>
        /// The constructor is internal, so only the grid's own code creates these arguments;
        /// handlers read them and may set Cancel.
        /// </summary>
        internal BeforeColEditEventArgs(int colIndex, char keyChar, C1DisplayColumn column)
        {
            ColIndex = colIndex;
            KeyChar = keyChar;
            Column = column;
        }

        public int ColIndex { get; }
        public char KeyChar { get; }
        public C1DisplayColumn Column { get; }
    }
}
