using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using C1.Win.FlexGrid;
using C1.Win.Input.MultiColumnCombo;
using Xunit;

// Part 012: the combo's jobs on the classes C1MultiColumnCombo builds behind its licence check: the
// drop-down grid view (GridDropDownView), its theme (MultiColumnComboThemeProvider) and its own
// licence engine. The combo itself asks for a licence in its constructor, which tests never get.
namespace Part012
{
    // The drop-down view with the mouse and keyboard input a user gives it.
    class View : GridDropDownView
    {
        public View(IMultiColumnComboControl owner) : base(owner)
        {
            Size = new Size(400, 200);
        }

        public void Click(int row, int col)
        {
            Rectangle r = GetCellRect(row, col);
            OnMouseClick(new MouseEventArgs(MouseButtons.Left, 1, r.X + 2, r.Y + 2, 0));
        }

        public void Key(Keys key) => OnKeyDown(new KeyEventArgs(key));

        // A press as the mouse gives it, x pixels into the cell: button down, click, button up.
        public void Press(int row, int col, int x)
        {
            Rectangle r = GetCellRect(row, col);
            var e = new MouseEventArgs(MouseButtons.Left, 1, r.X + x, r.Y + 2, 0);
            OnMouseDown(e);
            OnMouseClick(e);
            OnMouseUp(e);
        }
    }

    // The view's owner as far as the view uses it: the drop-down state.
    class Owner : IMultiColumnComboControl
    {
        public bool DroppedDown { get; set; } = true;

        static Exception No => new NotSupportedException();
        public bool RowTracking { get; set; }
        public bool ShowColumnHeaders { get; set; }
        public int HeaderHeight { get; set; }
        public int DefaultColumnWidth { get; set; }
        public bool ExtendLastColumn { get; set; }
        public int ItemHeight { get; set; }
        public int ItemsCount => throw No;
        public DisplayColumnCollection Columns => throw No;
        public IDropDownView CustomView { get; set; }
        public DropDownView DropDownView { get; set; }
        public IList<GroupDescription> GroupDescriptions { get; set; }
        public event EventHandler DropDownViewChanged { add { } remove { } }
        public void ScrollToCell(int columnIndex, int rowIndex) => throw No;
        public string Text { get; set; }
        public string SelectedText { get; set; }
        public int SelectionLength { get; set; }
        public int SelectionStart { get; set; }
        public int MaxLength { get; set; }
        public bool ReadOnly { get; set; }
        public System.Windows.Forms.HorizontalAlignment TextAlign { get; set; }
        public System.Windows.Forms.VisualStyles.VerticalAlignment VerticalAlign { get; set; }
        public string Placeholder { get; set; }
        public event EventHandler TextAlignChanged { add { } remove { } }
        public event EventHandler ReadOnlyChanged { add { } remove { } }
        public event EventHandler VerticalAlignChanged { add { } remove { } }
        public void SelectAll() => throw No;
        public void Select(int start, int length) => throw No;
        public int DropDownHeight { get; set; }
        public int MaxDropDownItems { get; set; }
        public int DropDownWidth { get; set; }
        public void PreProcessMessage(ref Message m) => throw No;
        public void ProcessMouseMessage(ref Message m) => throw No;
        public void ProcessKeyMessage(ref Message m) => throw No;
        public bool AllowSorting { get; set; }
        public event EventHandler Sorted { add { } remove { } }
        public void Sort(int columnIndex, SortDirection direction) => throw No;
        public void Sort(string columnName, SortDirection direction) => throw No;
        public bool AutoFiltering { get; set; }
        public bool AllowSearching { get; set; }
        public int FindString(string text, int startIndex = 0, int columnIndex = -1, bool caseSensitive = false, bool fullMatch = false) => throw No;
        public int FindString(string text, int startIndex = 0, string columnName = "", bool caseSensitive = false, bool fullMatch = false) => throw No;
        public string AddItemSeparator { get; set; }
        public void AddItem(string newItem) => throw No;
        public void InsertItem(string newItem, int rowIndex) => throw No;
        public void SetItemData(int rowIndex, int columnIndex, string data) => throw No;
        public void RemoveItem(int rowIndex) => throw No;
        public void ClearItems() => throw No;
        public void AddColumnHeaders(string headers) => throw No;
    }

    public class MultiColumnComboTests
    {
        static DataTable Fruit()
        {
            var table = new DataTable();
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("Name");
            table.Columns.Add("Kind");
            table.Rows.Add(1, "Apple", "Fruit");
            table.Rows.Add(2, "Banana", "Fruit");
            table.Rows.Add(3, "Carrot", "Vegetable");
            return table;
        }

        // As C1MultiColumnCombo.CreateDropDownView joins a new view: the combo's columns, then the data.
        static View Bound(Owner owner = null, DisplayColumnCollection columns = null)
        {
            IDropDownView view = new View(owner ?? new Owner());
            view.AddItemSeparator = ",";
            view.Columns = columns ?? new DisplayColumnCollection();
            view.DataSource = Fruit();
            return (View)view;
        }

        static View Unbound(string separator = ",")
        {
            IDropDownView view = new View(new Owner());
            view.AddItemSeparator = separator;
            view.Columns = new DisplayColumnCollection();
            return (View)view;
        }

        [Fact]
        public void DropDown_ListsTheBoundRowsAsDisplayColumns_ClickOnARowSelectsItsItemAndCloses()
        {
            var owner = new Owner();
            var columns = new DisplayColumnCollection();
            IDropDownView view = Bound(owner, columns);
            int changes = 0;
            view.SelectionChanged += (s, e) => changes++;

            Assert.Equal(new[] { "Id", "Name", "Kind" }, columns.Select(c => c.Name));
            ((View)view).Click(2, 2);

            Assert.Equal(1, view.SelectedIndex);
            Assert.Equal(2, view.GetValue(view.SelectedIndex, view.GetColumnIndex("Id")));
            Assert.Equal("Banana", view.GetValue(view.SelectedIndex, view.GetColumnIndex("Name")));
            Assert.Equal(1, changes);
            Assert.False(owner.DroppedDown);
        }

        [Fact]
        public void Search_FilteredListKeepsMatchingRows_DownSelectsTheFirstOfThem()
        {
            IDropDownView view = Bound();
            view.ApplySearch("an", false, true);

            ((View)view).Key(Keys.Down);

            Assert.Equal(1, view.SelectedIndex);
        }

        [Fact]
        public void Sort_ByColumnNameReordersTheItems_SortedOnlyWhenTheOrderChanges()
        {
            IDropDownView view = Bound();
            int sorted = 0;
            view.Sorted += (s, e) => sorted++;

            view.Sort("Name", SortDirection.Descending);
            view.Sort("Name", SortDirection.Descending);

            Assert.Equal("Carrot", view.GetValue(0, view.GetColumnIndex("Name")));
            Assert.Equal(1, sorted);
        }

        [Fact]
        public void Grouping_PutsAGroupRowBeforeEachKind_SelectionStepsOverIt_ClickOnItKeepsTheListOpen()
        {
            var owner = new Owner();
            IDropDownView view = Bound(owner);
            view.GroupDescriptions = new List<GroupDescription> { new GroupDescription("Kind", ListSortDirection.Ascending, true) };

            Assert.Equal(5, view.ItemsCount);
            Assert.Equal("Vegetable", view.GetValue(3, view.GetColumnIndex("Kind")));
            Assert.Equal("Carrot", view.GetValue(4, view.GetColumnIndex("Name")));

            view.SelectedIndex = 0;
            Assert.Equal(1, view.SelectedIndex);
            view.SelectedIndex = 3;
            Assert.Equal(4, view.SelectedIndex);
            view.SelectedIndex = 3;
            Assert.Equal(2, view.SelectedIndex);

            ((View)view).Click(1, 1);
            Assert.True(owner.DroppedDown);
            Assert.Equal(2, view.SelectedIndex);
        }

        static View Grouped(Owner owner = null)
        {
            IDropDownView view = Bound(owner);
            view.GroupDescriptions = new List<GroupDescription> { new GroupDescription("Kind", ListSortDirection.Ascending, true) };
            return (View)view;
        }

        [Fact]
        public void Grouping_UpAndDownInTheListStepOverGroupRowsAndReachEveryItem()
        {
            View view = Grouped();
            view.SelectedIndex = 2;

            view.Key(Keys.Down);
            Assert.Equal(4, view.SelectedIndex);
            view.Key(Keys.Up);
            Assert.Equal(2, view.SelectedIndex);
            view.Key(Keys.Up);
            view.Key(Keys.Up);
            Assert.Equal(1, view.SelectedIndex);
        }

        [Fact]
        public void Grouping_APressOnAGroupRowNeitherPicksNorCloses_ItsGlyphStillCollapsesTheGroup()
        {
            var owner = new Owner();
            View view = Grouped(owner);
            view.Height = view.Rows.DefaultSize * 4;
            view.SelectedIndex = 2;
            view.ShowCell(view.Rows.Count - 1, 1);

            view.Press(4, 1, 60);
            view.Press(4, 1, 4);
            Assert.Equal(0, view.GetCellRect(5, 1).Height);

            Assert.True(owner.DroppedDown);
            Assert.Equal(2, view.SelectedIndex);
        }

        [Fact]
        public void Unbound_HeadersNameTheColumns_ItemsAreAddedInsertedAndRemoved()
        {
            IDropDownView view = Unbound();
            view.AddColumnHeaders("Code,Desc");
            view.AddItem("A,First");
            view.AddItem("B,Second");
            view.InsertItem("Z,Zero", 0);
            view.RemoveItem(1);

            Assert.Equal(2, view.ItemsCount);
            Assert.Equal("Zero", view.GetValue(0, view.GetColumnIndex("Desc")));
            Assert.Equal("Second", view.GetValue(1, view.GetColumnIndex("Desc")));

            // An item with more or fewer fields than there are columns: the columns grow to its
            // field count, never past it.
            var grid = (View)view;
            view.AddItem("C,Third,Extra");
            Assert.Equal(3, grid.Cols.Count - grid.Cols.Fixed);
            view.AddItem("D");
            Assert.Equal(3, grid.Cols.Count - grid.Cols.Fixed);
            Assert.Equal("Extra", view.GetValue(2, 2));
        }

        [Fact]
        public void Styles_ViewStylesReachTheGridCells_UnsetValuesComeFromTheParentStyle()
        {
            var styles = (MultiColumnComboStyles)new MultiColumnComboThemeProvider().CurrentTheme;
            styles.DropDownView.Normal.BackColor = Color.Honeydew;
            styles.DropDownView.Highlight.ForeColor = Color.Navy;
            var view = Bound();

            ((IDropDownView)view).ApplyStyle(styles);

            Assert.Equal(Color.Honeydew, view.Styles.Normal.BackColor);
            Assert.Equal(Color.Honeydew, view.Styles.Alternate.BackColor);
            Assert.Equal(Color.Navy, view.Styles.Hover.ForeColor);
            Assert.Equal(styles.DropDown.BackColor, view.Styles.EmptyArea.BackColor);
        }

        [Fact]
        public void Styles_ChangedHighlightIsSerialized()
        {
            var styles = new DropDownViewStyles();
            MethodInfo shouldSerialize = typeof(DropDownViewStyles).GetMethod("ShouldSerializeHighlight", BindingFlags.Instance | BindingFlags.NonPublic);
            bool before = (bool)shouldSerialize.Invoke(styles, null);

            styles.Highlight.BackColor = Color.Gold;

            Assert.True((bool)shouldSerialize.Invoke(styles, null) && !before);
        }

        [Fact]
        public void FindString_ExactOrPrefix_CaseInsensitive_WrapsFromTheStartRow()
        {
            IDropDownView view = Bound();
            int name = view.GetColumnIndex("Name");

            Assert.Equal(-1, view.FindString("ban", 0, name, false, true, true));
            Assert.Equal(1, view.FindString("ban", 0, name, false, false, true));
            Assert.Equal(0, view.FindString("APPLE", 2, name, false, true, true));
            Assert.Equal(-1, view.FindString("APPLE", 2, name, false, true, false));
        }

        [Fact]
        public void SelectedIndex_PastTheLastItemIsIgnored_NegativeClears()
        {
            IDropDownView view = Bound();
            view.SelectedIndex = 2;

            view.SelectedIndex = 3;
            Assert.Equal(2, view.SelectedIndex);

            view.SelectedIndex = -1;
            Assert.False(view.HasSelection);
        }

        [Fact]
        public void Select_ByValueOfAColumn_UnknownValueClearsTheSelection()
        {
            IDropDownView view = Bound();

            view.Select(3, "Id");
            Assert.Equal(2, view.SelectedIndex);

            view.Select(9, "Id");
            Assert.Equal(-1, view.SelectedIndex);
        }

        [Fact]
        public void DisplayColumns_ChangesReachTheGridColumns()
        {
            var columns = new DisplayColumnCollection();
            var view = Bound(columns: columns);

            columns["Name"].Caption = "Fruit";
            columns.Add(new DisplayColumn { Name = "Note" });

            Assert.Equal("Fruit", view.Cols[view.Cols.IndexOf("Name")].Caption);
            Assert.Equal(3, ((IDropDownView)view).GetColumnIndex("Note"));

            var old = columns["Note"];
            columns[columns.IndexOf(old)] = new DisplayColumn { Name = "Note" };
            var changed = new List<DisplayColumn>();
            columns.ColumnChanged += (s, e) => changed.Add(e.Column);
            old.Caption = "Old";
            columns["Note"].Caption = "Remark";
            Assert.Equal(new[] { columns["Note"] }, changed);

            // Without a collection the view keeps only its fixed column; a new binding shows the
            // grid's own columns.
            ((IDropDownView)view).Columns = null;
            Assert.Equal(view.Cols.Fixed, view.Cols.Count);
            ((IDropDownView)view).DataSource = Fruit();
            Assert.Equal(view.Cols.Fixed + 3, view.Cols.Count);
        }

        [Fact]
        public void ScrollToCell_BringsTheItemRowIntoView()
        {
            IDropDownView view = Unbound();
            for (int i = 0; i < 30; i++)
                view.AddItem("item " + i);

            view.ScrollToCell(0, 29);

            var grid = (View)view;
            Assert.True(grid.GetCellRect(grid.Rows.Fixed + 29, 1).Bottom <= grid.ClientSize.Height - SystemInformation.HorizontalScrollBarHeight);
        }

        [Fact]
        public void AddItem_SeparatorKeepsEmptyCells()
        {
            IDropDownView view = Unbound(";");
            view.AddItem("a;;c");

            Assert.Equal("", view.GetValue(0, 1));
            Assert.Equal("c", view.GetValue(0, 2));
        }

        [Fact]
        public void Licence_RunTimeLicenseOfTheProductIsNoLicense()
        {
            var license = LicenseManager.ResolveRunTimeLicense(new WinFormsProduct());

            Assert.Equal(GrapeCity.Common.ActivationState.NoLicense, license.State);
            Assert.False(license.IsLicensed);
        }
    }
}
