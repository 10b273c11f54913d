using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using C1.Win.FlexGrid;
using C1.Win.FlexGrid.MultiRow;
using Xunit;

namespace Part010
{
    // The grid with the mouse input a user gives it.
    class Grid : C1FlexGrid
    {
        public void Click(Point p)
        {
            var e = new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0);
            OnMouseDown(e);
            OnMouseUp(e);
            OnMouseClick(e);
        }

        public void Drag(Point from, Point to)
        {
            OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0));
            OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, to.X, to.Y, 0));
            OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, to.X, to.Y, 0));
        }
    }

    // Joins the part's classes to a grid as C1FlexGridBandedView does (the view's constructor asks for a
    // licence, which tests never get): the band layout shifted past the fixed columns, its levels as the
    // grid's header rows (captions merged), band changes passed to BandGridExtensions.
    sealed class Host : IBandedGrid
    {
        int updates;
        bool shown = true;

        public Host(C1FlexGrid grid, params IBand[] bands)
        {
            FlexGrid = grid;
            Layout = new BandLayout(this);
            foreach (IBand band in bands)
                Bands.Add(band);
            Bands.CollectionChanged += (s, e) => Reset();
            Reset();
        }

        public C1FlexGrid FlexGrid { get; set; }
        public IBandLayout Layout { get; }
        public IBandCollection Bands { get; } = new BandCollection();
        public bool ShowBandHeaders { get => shown; set => SetHeaderRowsVisible(shown = value); }
        public bool ColumnContextMenuEnabled { get; set; }
        public BandsColumnsRelation BandsColumnsRelation { get; set; }
        public IBand FindBand(int row, int col) => Layout.FindBand(row, col);
        public Point? FindBandPos(IBand band) => throw new NotSupportedException();
        public void RefreshBandsInfo(int row = 0, int col = 0) => throw new NotSupportedException();
        public (IList<IMultiRowFieldInfo>, IList<IMultiRowFieldInfo>) GetHeaderAndFields(int row, int col) => throw new NotSupportedException();
        public IBand GetParentBand(IBand band) => Layout.FindInfo(band)?.Parent?.Band;
        public void BeginUpdate() => updates++;
        public void EndUpdate() { if (--updates == 0) Reset(); }
        public void SetHeaderRowsVisible(bool visible) { for (int r = 0; r < Layout.HeaderRowCount; r++) FlexGrid.Rows[r].Visible = visible; }
        public bool IsDesignTime => false;
        public bool HideUnbandedColumns { get; set; }
        public int HeaderRowCount => Layout.HeaderRowCount;
        public int TotalColCount => Layout.OffsetColumn + Layout.ColumnCount;
        public bool BandHeadersShown => shown;
        public bool HasBandHeaders => Layout.HeaderRowCount > 0;
        public bool BandsOutsideColumns { get; set; }
        public void OnCaptionChanged(IBandNode node) => FlexGrid.FillSpanText(node);
        public void OnVisibleChanged(IBandNode node) { FlexGrid.SetSpanColumnsVisible(node); FlexGrid.ToggleSpanCollapse(node); }
        public void OnImageChanged(IBandNode node) => FlexGrid.InvalidateSpan(node);

        public void Reset()
        {
            if (updates > 0)
                return;
            FlexGridState.Default.Initialize(FlexGrid);
            Layout.SetBands(Bands);
            Layout.Shift(0, FlexGrid.Cols.Fixed);
            FlexGrid.Rows.Fixed = Layout.RowCount;
            foreach (IBandNode node in Layout)
            {
                OnCaptionChanged(node);
                OnVisibleChanged(node);
            }
        }
    }

    // A drop on the cell under Drop (the handler reads the mouse position there).
    sealed class DropAt : ColumnDragHandler
    {
        readonly C1FlexGrid grid;
        public Point Drop;
        public DropAt(IBandedGrid host) : base(host) { grid = host.FlexGrid; }
        protected override HitTestInfo CollectionHelpers() => grid.HitTest(Drop);
    }

    public class BandedViewTests
    {
        // The start's tab: a grid bound to a table, bands Name (FirstName, LastName) and Address (City, Country).
        static (Grid grid, Host host) Banded()
        {
            var table = new DataTable();
            foreach (string name in new[] { "FirstName", "LastName", "City", "Country" })
                table.Columns.Add(name);
            table.Rows.Add("Anna", "Berg", "Oslo", "Norway");
            table.Rows.Add("Eva", "Frost", "Lund", "Sweden");
            var grid = new Grid { DataSource = table, Size = new Size(700, 300) };
            var host = new Host(grid,
                new Band("Name", "Name", new Band("FirstName"), new Band("LastName")),
                new Band("Address", "Address", new Band("City"), new Band("Country")));
            return (grid, host);
        }

        static Point Inside(C1FlexGrid grid, int row, int col, int dx = 3, int dy = 3)
        {
            Rectangle r = grid.GetCellRect(row, col);
            return new Point(dx >= 0 ? r.Left + dx : r.Right + dx, r.Top + dy);
        }

        static string Field(IMultiRowFieldInfo f) => $"{f.Caption} {f.FirstRow}-{f.LastRow} {f.FirstCol}-{f.LastCol}";

        [Fact]
        public void BandsLayHeaderRowsOverTheColumnsTheyHold()
        {
            var (grid, host) = Banded();
            Assert.Equal(new[] { "Name 0-0 1-2", "Address 0-0 3-4" }, host.Layout.GetHeaderFields().Select(Field));
            Assert.Equal(new[] { "FirstName 1-1 1-1", "LastName 1-1 2-2", "City 1-1 3-3", "Country 1-1 4-4" }, host.Layout.GetDataFields().Select(Field));
            Assert.Equal(2, grid.Rows.Fixed);
            Assert.Equal("Name", host.FindBand(0, 2).Name);
            Assert.Equal("City", host.FindBand(1, 3).Name);
            Assert.Null(host.FindBand(0, 5));
        }

        [Fact]
        public void CollapseGlyphClickHidesTheBandsOtherColumnsAndShowsThemAgain()
        {
            var (grid, host) = Banded();
            host.Bands["Name"].CollapseTo = "FirstName";
            new BandGridBehavior(host).Attach(grid);

            // the left edge of LastName under the merged Name header, away from the glyph
            grid.Click(new Point(Inside(grid, 1, 2).X, Inside(grid, 0, 1).Y));
            Assert.False(host.Bands["Name"].IsCollapsed);

            grid.Click(Inside(grid, 0, 1));
            Assert.True(host.Bands["Name"].IsCollapsed);
            Assert.False(grid.Cols["LastName"].Visible);
            Assert.True(grid.Cols["FirstName"].Visible);
            Assert.Equal(SortFlags.None, grid.Cols["FirstName"].Sort);

            grid.Click(Inside(grid, 0, 1));
            Assert.True(grid.Cols["LastName"].Visible);
        }

        [Fact]
        public void ArrowInTheFirstShownHeaderRowShowsAndHidesTheBandHeaderRows()
        {
            var (grid, host) = Banded();
            new BandGridBehavior(host).Attach(grid);
            host.ShowBandHeaders = false;
            Assert.False(grid.Rows[0].Visible);

            grid.Click(Inside(grid, 1, 4, -12, 7));
            Assert.True(grid.Rows[0].Visible);
            Assert.Equal(SortFlags.None, grid.Cols[4].Sort);

            grid.Click(Inside(grid, 0, 4, -12, 7));
            Assert.False(grid.Rows[0].Visible);
        }

        [Fact]
        public void DraggingABandHeaderPastAnotherOrRightOfAllReordersTheBands()
        {
            var (grid, host) = Banded();
            var args = new DragRowColEventArgs(0, 1, 4);
            new DropAt(host) { Drop = Inside(grid, 0, 4) }.OnDragEnd(args);

            Assert.True(args.Cancel);
            Assert.Equal(new[] { "Address", "Name" }, host.Bands.Select(b => b.Name));
            Assert.Equal("Name", host.FindBand(0, 3).Name);
            Assert.Equal("LastName", host.FindBand(1, 4).Name);

            // dropped right of the last band: last
            new DropAt(host) { Drop = new Point(grid.GetCellRect(0, 4).Right + 20, 5) }.OnDragEnd(new DragRowColEventArgs(0, 1, 4));
            Assert.Equal(new[] { "Name", "Address" }, host.Bands.Select(b => b.Name));
        }

        [Fact]
        public void ABandDroppedOnAHeaderGoesBeforeOrAfterItsColumnByTheHalfItIsDroppedOn()
        {
            var grid = new Grid { Size = new Size(700, 300) };
            grid.Cols.Count = 7;
            for (int c = 1; c <= 6; c++)
                grid.Cols[c].Name = "c" + c;
            var host = new Host(grid, new Band("A", "A", new Band("c1"), new Band("c2")), new Band("B", "B", new Band("c3"), new Band("c4")), new Band("c5"), new Band("c6"));
            Point drop = Point.Empty;
            grid.BeforeDragColumn += (s, e) => new DropAt(host) { Drop = drop }.OnDragEnd(e);

            // leftward onto the right half of A's last column: after A, before B, not into A
            drop = Inside(grid, 0, 2, -6);
            grid.Drag(Inside(grid, 0, 6), drop);
            Assert.Equal(new[] { "A", "c6", "B", "c5" }, host.Bands.Select(b => b.Name));
            Assert.Equal(new[] { "c1", "c2" }, host.Bands["A"].Children.Select(b => b.Name));

            // rightward onto the left half of c5: before it
            drop = Inside(grid, 0, 6);
            grid.Drag(Inside(grid, 0, 1), drop);
            Assert.Equal(new[] { "c6", "B", "A", "c5" }, host.Bands.Select(b => b.Name));
        }

        [Fact]
        public void ADropOnAColumnsOwnEdgeInsideItsBandChangesNothingAndABandDropsAlikeWhereverGrabbed()
        {
            var (grid, host) = Banded();
            Point drop = Point.Empty;
            grid.BeforeDragColumn += (s, e) => new DropAt(host) { Drop = drop }.OnDragEnd(e);

            drop = Inside(grid, 1, 2);
            grid.Drag(Inside(grid, 1, 1), drop);
            Assert.Equal(new[] { "FirstName", "LastName" }, host.Bands["Name"].Children.Select(b => b.Name));

            // Name grabbed over LastName onto the left half of City: into Address before City
            drop = Inside(grid, 1, 3);
            grid.Drag(Inside(grid, 0, 2), drop);
            Assert.Equal(new[] { "Name", "City", "Country" }, host.Bands["Address"].Children.Select(b => b.Name));

            // City onto LastName's right half, its own edge under the nested Name: into Name
            drop = Inside(grid, 2, 2, -6);
            grid.Drag(Inside(grid, 1, 3), drop);
            Assert.Equal(new[] { "FirstName", "LastName", "City" }, host.Bands["Address"].Children["Name"].Children.Select(b => b.Name));

            // Name, nested, dragged out past the grid's left border: first of the top bands again
            drop = new Point(-5, 25);
            grid.Drag(Inside(grid, 1, 1), drop);
            Assert.Equal(new[] { "Name", "Address" }, host.Bands.Select(b => b.Name));

            // City onto Country's left half, its own edge across the band boundary: into Address
            drop = Inside(grid, 1, 4);
            grid.Drag(Inside(grid, 1, 3), drop);
            Assert.Equal(new[] { "Country", "City" }, host.Bands["Address"].Children.Select(b => b.Name));
        }

        [Fact]
        public void HeaderMenuItemsToggleBandHeadersAndShowAllColumnsAndBands()
        {
            var (grid, host) = Banded();
            var menu = new BandContextMenu(host);
            menu.OnColumnContextMenuOpening(new ColumnContextMenuOpeningEventArgs(3, new ContextMenuStrip()));
            Assert.Equal(5, menu.MenuItems.Length);
            Assert.Equal("Hide Band Headers", menu.MenuItems[2].Text);
            menu.OnColumnContextMenuOpening(new ColumnContextMenuOpeningEventArgs(0, new ContextMenuStrip()));
            menu.MenuItems[3].PerformClick();

            menu.MenuItems[2].PerformClick();
            Assert.False(host.ShowBandHeaders);
            Assert.False(grid.Rows[0].Visible);

            host.Bands["Address"].Visible = false;
            grid.Cols["FirstName"].Visible = false;
            Assert.False(grid.Cols["City"].Visible);
            menu.MenuItems[0].PerformClick();
            Assert.True(host.Bands["Address"].Visible);
            Assert.True(new[] { "FirstName", "City", "Country" }.All(c => grid.Cols[c].Visible));
        }

        [Fact]
        public void UncheckingAPickerItemHidesItsBandsColumn()
        {
            var (grid, host) = Banded();
            IBand country = host.Bands["Address"].Children["Country"];
            var item = new ColumnRef(grid.Cols["Country"], country.Caption, country);

            item.Visible = false;
            Assert.False(country.Visible);
            Assert.False(grid.Cols["Country"].Visible);
            Assert.True(grid.Cols["City"].Visible);
        }

        [Fact]
        public void BandModelKeepsItsTreeAndRaisesItsChanges()
        {
            var bands = new BandCollection();
            var actions = new List<NotifyCollectionChangedAction>();
            bands.CollectionChanged += (s, e) => actions.Add(e.Action);
            IBand name = bands.Add("Name");
            var changed = new List<string>();
            name.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            name.Children.AddRange("FirstName", "LastName");
            name.Caption = "Full name";
            name.Caption = "Full name";
            bands.Add("City");
            bands.Remove(bands["City"]);

            Assert.Equal("Add Add Remove", string.Join(" ", actions));
            Assert.Equal(new[] { "Children", "Children", "Caption" }, changed);
            Assert.Equal("LastName", name.Children["LastName"].Caption);

            var copy = (IBand)name.Clone();
            Assert.Equal("Full name", copy.Caption);
            Assert.Equal(new[] { "FirstName", "LastName" }, copy.Children.Select(b => b.Name));
            Assert.NotSame(name.Children[0], copy.Children[0]);
        }
    }

    public class BandRuleTests
    {
        static C1FlexGrid Grid(int columns)
        {
            var grid = new C1FlexGrid();
            grid.Cols.Count = columns + 1;
            for (int c = 1; c <= columns; c++)
                grid.Cols[c].Name = "c" + c;
            return grid;
        }

        [Fact]
        public void MultiRowBandStretchedToADeeperNeighbourFindsItsColumnsInTheLowerRows()
        {
            // a and b in one row of two columns beside a band two levels deep: a and b reach down to its bottom row
            var multi = new Band("M", "M", new Band("c1"), new Band("c2")) { ColSpan = 2 };
            var deep = new Band("D", "D", new Band("X", "X", new Band("c3"), new Band("c4")));
            var host = new Host(Grid(4), multi, deep);

            Assert.Equal("c1", host.FindBand(2, 1).Name);
            Assert.Equal("c2", host.FindBand(2, 2).Name);
            Assert.Equal("c3", host.FindBand(2, 3).Name);
            Assert.True(host.BandsOutsideColumns);

            // a field two rows tall in the first column leaves the slot beside its lower half empty: no band there
            host = new Host(Grid(4), new Band("N", "N", new Band("c1") { RowSpan = 2 }, new Band("c2"), new Band("c3"), new Band("c4")) { ColSpan = 2 });
            Assert.Equal("c1", host.FindBand(2, 1).Name);
            Assert.Null(host.FindBand(2, 2));

            // a field two rows tall in the second column: the next fields go beside its lower half, then below
            host = new Host(Grid(4), new Band("T", "T", new Band("c1"), new Band("c2") { RowSpan = 2 }, new Band("c3"), new Band("c4")) { ColSpan = 2 });
            Assert.Equal("c3", host.FindBand(2, 1).Name);
            Assert.Equal("c2", host.FindBand(2, 2).Name);
            Assert.Equal("c4", host.FindBand(3, 1).Name);

            // a multi-row band inside another band lays its fields out below both headers
            host = new Host(Grid(2), new Band("P", "P", new Band("M", "M", new Band("c1"), new Band("c2")) { ColSpan = 2 }));
            Assert.Equal("M", host.FindBand(1, 1).Name);
            Assert.Equal("c2", host.FindBand(2, 2).Name);

            // a slot left empty under a two-column field stays empty in the rows a deeper neighbour adds
            host = new Host(Grid(4), new Band("W", "W", new Band("c1") { ColSpan = 2 }, new Band("c2") { RowSpan = 2 }, new Band("c3")) { ColSpan = 3 },
                new Band("E", "E", new Band("Y", "Y", new Band("Z", "Z", new Band("c4")))));
            Assert.Equal("c3", host.FindBand(3, 1).Name);
            Assert.Null(host.FindBand(3, 2));
        }

        [Fact]
        public void BandHeaderRowCountFollowsTheCurrentBandsOnly()
        {
            var host = new Host(Grid(2), new Band("M", "M", new Band("c1"), new Band("c2")) { ColSpan = 1 });
            host.Bands.Clear();
            host.Bands.Add(new Band("N", "N", new Band("c1"), new Band("c2")));
            Assert.Equal(1, host.HeaderRowCount);
        }

        [Fact]
        public void TheOnlyChildOfABandIsNotDraggedOutOfIt()
        {
            var host = new Host(Grid(2), new Band("N", "N", new Band("c1")), new Band("c2"));
            var args = new DragRowColEventArgs(1, 1, 2);
            new DropAt(host) { Drop = host.FlexGrid.GetCellRect(1, 2).Location + new Size(3, 3) }.OnDragEnd(args);

            Assert.True(args.Cancel);
            Assert.Equal("c1", host.Bands["N"].Children.Single().Name);
        }
    }

    public class ThemeTests
    {
        // A theme without a value at any path.
        class EmptyTheme
        {
            public bool HasValue(string path) => false;
        }

        [Fact]
        public void BlendsMissingFromTheThemeFallBackToTheDefault()
        {
            var reader = new ThemeReader(new EmptyTheme());
            var blend = new Blend();
            var colors = new ColorBlend();
            Assert.Same(blend, reader.GetBlend("Any\\Blend", blend));
            Assert.Same(colors, reader.GetColorBlend("Any\\ColorBlend", colors));
        }

        [Fact]
        public void EveryRegisteredBrushReadsBackWhatItWrites()
        {
            string[] texts =
            {
                "ThemeSolidBrush #FF102030",
                "ThemeTwoColorLinearBrush True 90 Red Blue 0,1;0,1",
                "ThemeMultiColorLinearBrush False 45 Red@0|#80FFFFFF@0.5|Blue@1",
                "ThemeTwoColorRadialBrush White Black \"\"",
                "ThemeMultiColorRadialBrush Red@0|Blue@1",
            };
            foreach (string text in texts)
            {
                Assert.True(ThemeBrush.TryParse(text, out ThemeBrush brush), text);
                Assert.Equal(text, brush.Serialize());
                Assert.True(ThemeBrush.TryParse(brush.Serialize(), out ThemeBrush again));
                Assert.Equal(brush, again);
                using (Brush gdi = brush.CreateBrush(new Rectangle(0, 0, 10, 10)))
                    Assert.NotNull(gdi);
            }
            Assert.False(ThemeBrush.TryParse("ThemeSolidBrush NoSuchColour", out _));
        }
    }
}
