using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using C1.Win.TrueDBGrid;
using Xunit;
using View = C1.Win.TrueDBGrid.BaseGrid.View;

[Collection("TrueDBGrid")]
public class TrueDBGridTests : IDisposable
{
    private readonly Form form = new Form { Width = 900, Height = 500 };
    private readonly DataSet data = new DataSet();
    private readonly DataTable orders;
    private C1TrueDBGrid grid;

    public TrueDBGridTests()
    {
        orders = data.Tables.Add("Orders");
        orders.Columns.Add("ID", typeof(int));
        orders.Columns.Add("Customer", typeof(string));
        orders.Columns.Add("Date", typeof(DateTime));
        orders.Columns.Add("Amount", typeof(decimal));
        orders.Columns.Add("Status", typeof(int));
        orders.Columns.Add("Phone", typeof(string));
        DataTable items = data.Tables.Add("Items");
        items.Columns.Add("OrderID", typeof(int));
        items.Columns.Add("Product", typeof(string));
        string[] names = { "Alfreds", "Ana", "Bolido", "Bon app'", "Cactus", "Centro" };
        for (int i = 0; i < names.Length; i++)
        {
            orders.Rows.Add(1 + i, names[i], new DateTime(2024, 1, 1).AddDays(i), 10m * (i + 1), i % 3, "(555) 100-000" + i);
            for (int k = 0; k <= i % 3; k++)
                items.Rows.Add(1 + i, "P" + k);
        }
        data.Relations.Add("Items", orders.Columns["ID"], items.Columns["OrderID"]);
    }

    public void Dispose() => form.Dispose();

    private C1TrueDBGrid Show(DataViewEnum view = DataViewEnum.Normal)
    {
        grid = new C1TrueDBGrid { Dock = DockStyle.Fill, DataView = view, AllowAddNew = false };
        form.Controls.Add(grid);
        grid.SetDataBinding(data, "Orders", false);
        form.Show();
        Application.DoEvents();
        return grid;
    }

    private View V => grid.Splits[0];

    private static void Key(View v, Keys key) => v.ProcessKeyDown(new KeyEventArgs(key));

    private static void Type(View v, string text)
    {
        foreach (char c in text)
            v.OnKeyPress(new KeyPressEventArgs(c));
    }

    private Color PixelAt(Point p)
    {
        using (Bitmap b = new Bitmap(grid.Width, grid.Height))
        using (Graphics g = Graphics.FromImage(b))
        {
            V.OnPaint(new PaintEventArgs(g, grid.ClientRectangle));
            return b.GetPixel(p.X, p.Y);
        }
    }

    private Point Center(Rectangle r) => new Point(r.X + r.Width / 2, r.Y + r.Height / 2);

    private static void Mouse(Point p, Action<MouseEventArgs> action) => action(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));

    // Job 1: rows, headers, record selectors and column styles paint; width and visibility relayout.
    [Fact]
    public void GridShowsRowsHeadersSelectorsAndColumnStyles_WidthAndVisibilityRelayout()
    {
        Show();
        Assert.Equal(orders.Columns.Count, V.DisplayColumns.Count);
        Assert.Equal(orders.Rows.Count, V.RowCount);
        Rectangle header = V.GetHeaderBounds(1), cell = V.GetCellBounds2(0, 1), selector = V.GetRowBounds(0);
        Assert.True(header.Bottom <= cell.Top && selector.Right <= cell.Left);
        Assert.Equal("Alfreds", V.GetData(0, V.DisplayColumns["Customer"]));

        V.DisplayColumns["Customer"].Style.BackColor = Color.Yellow;
        Assert.Equal(Color.Yellow.ToArgb(), PixelAt(new Point(cell.X + 2, cell.Bottom - 3)).ToArgb());

        int dateLeft = V.GetHeaderBounds(2).Left;
        V.DisplayColumns["Customer"].Width += 40;
        Assert.Equal(dateLeft + 40, V.GetHeaderBounds(2).Left);
        V.DisplayColumns["Customer"].Visible = false;
        Assert.DoesNotContain(1, V.VisibleColumns());
        Assert.Equal(V.GetHeaderBounds(0).Right, V.GetHeaderBounds(2).Left);
    }

    // Job 2: arrows, Page, Home, End and Tab move; typing edits, Enter commits, Escape cancels; Ctrl+C / Ctrl+V.
    [Fact]
    public void KeyboardNavigatesEditsAndUsesTheClipboard()
    {
        Show();
        V.CurrentColumn = 1;
        Key(V, Keys.Down);
        Key(V, Keys.Down);
        Key(V, Keys.Down);
        Assert.Equal(3, grid.Row);
        Key(V, Keys.End);
        Assert.Equal(V.ColumnCount - 1, V.CurrentColumn);
        Key(V, Keys.Home);
        Assert.Equal(0, V.CurrentColumn);
        V.OnKeyPress(new KeyPressEventArgs('\t'));
        Assert.Equal(1, V.CurrentColumn);
        Key(V, Keys.PageDown);
        Assert.Equal(orders.Rows.Count - 1, V.CurrentRow);

        Type(V, "abc");
        Assert.True(V.IsEditing);
        V.OnKeyPress(new KeyPressEventArgs('\r'));
        Assert.Equal("abc", orders.Rows[5]["Customer"]);

        Key(V, Keys.Up);
        Key(V, Keys.F2);
        V.CellEditor.Text = "zzz";
        V.HandleEditorKey(new KeyEventArgs(Keys.Escape));
        Assert.False(V.IsEditing);
        Assert.Equal("Cactus", orders.Rows[4]["Customer"]);

        V.OnKeyPress(new KeyPressEventArgs('\u0003'));
        Key(V, Keys.Up);
        V.OnKeyPress(new KeyPressEventArgs('\u0016'));
        V.OnKeyPress(new KeyPressEventArgs('\r'));
        Assert.Equal("Cactus", orders.Rows[3]["Customer"]);
    }

    // Job 2: the masked editor keeps its mask, the date column edits with the date picker, the combo writes the value.
    [Fact]
    public void MaskedDateAndComboEditorsWriteTheirValues()
    {
        Show();
        grid.Columns["Phone"].EditMask = "(999) 000-0000";
        V.SetCurrentCell(0, 5);
        Assert.True(V.BeginEdit('\0', false, true));
        V.CellEditor.Text = "7778889999";
        Assert.Equal("(777) 888-9999", V.CellEditor.Text);
        Assert.True(V.ExitEdit());
        Assert.Equal("(777) 888-9999", orders.Rows[0]["Phone"]);

        V.SetCurrentCell(0, 2);
        V.BeginEdit('\0', false, true);
        Assert.Contains(grid.Controls.OfType<C1InputDate>(), d => d.Visible);
        V.CancelEdit();

        ValueItems status = grid.Columns["Status"].ValueItems;
        status.Translate = true;
        status.Presentation = PresentationEnum.ComboBox;
        status.Values.Add(new ValueItem(0, "Open"));
        status.Values.Add(new ValueItem(2, "Closed"));
        V.SetCurrentCell(0, 4);
        Key(V, Keys.F4);
        Assert.True(V.DropDownOpen);
        grid.DropDownControl.FindExact("Closed", true);
        grid.DropDownControl.Visible = false;
        ((C1.Win.TrueDBGrid.BaseGrid.IEditHost)V).ComboClosed();
        Assert.Equal("Closed", V.CellEditor.Text);
        Assert.True(V.ExitEdit());
        Assert.Equal(2, orders.Rows[0]["Status"]);
    }

    // Job 3: record selectors select rows, header edges resize, header drags move columns, splits resize by their divider.
    [Fact]
    public void MouseSelectsRowsResizesAndMovesColumnsAndMovesSplitDividers()
    {
        Show();
        Point selector = Center(V.GetRowBounds(2));
        Assert.Equal(PointAtEnum.AtRowSelect, V.HitTest(selector.X, selector.Y));
        Mouse(selector, e => V.ViewMouseDown(e));
        Assert.Equal(new[] { 2 }, grid.SelectedRows.Cast<int>());
        Assert.Equal(2, V.CurrentRow);

        Rectangle header = V.GetHeaderBounds(1);
        int width = V.DisplayColumns[1].Width;
        Point edge = new Point(header.Right, header.Top + 3);
        V.UpdateResizeCursor(edge);
        Assert.Equal(PointAtEnum.AtColumnSize, V.HitTest(edge.X, edge.Y));
        Mouse(edge, e => V.ViewMouseDown(e));
        Mouse(new Point(edge.X + 30, edge.Y), e => { V.m_mouseDownPoint = e.Location; V.HandleMouseUp(e); });
        Assert.Equal(width + 30, V.DisplayColumns[1].Width);

        grid.ResetCursor();
        Point from = Center(V.GetHeaderBounds(3));
        Assert.Equal(PointAtEnum.AtColumnHeader, V.HitTest(from.X, from.Y));
        Mouse(from, e => V.ViewMouseDown(e));
        Point to = new Point(V.GetHeaderBounds(1).Left + 2, from.Y);
        V.EditState = EditState.MovingColumn;
        V.UpdateDropTarget(to);
        Mouse(to, e => V.HandleMouseUp(e));
        Assert.Equal("Amount", V.DisplayColumns[1].DataColumn.Caption);

        grid.InsertVerticalSplit(1);
        // A bound column, made anew or copied into the new split, saves the index of its data column.
        var dcIdx = typeof(C1DisplayColumn).GetProperty("DCIdx", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        Assert.Equal(3, dcIdx.GetValue(new C1DisplayColumn(V, grid.Columns[3])));
        Assert.All(grid.Splits.Cast<View>(), s => Assert.Equal(3, dcIdx.GetValue(s.DisplayColumns["Amount"])));
        int total = grid.Splits[0].ClientRect.Width + grid.Splits[1].ClientRect.Width;
        Point divider = new Point(grid.Splits[0].ClientRect.Right + 1, 100);
        MouseEvents(divider, new Point(divider.X - 100, divider.Y));
        Assert.Equal(divider.X - 100, grid.Splits[0].ClientRect.Right);
        Assert.Equal(total, grid.Splits[0].ClientRect.Width + grid.Splits[1].ClientRect.Width);
    }

    private void MouseEvents(Point down, Point up)
    {
        typeof(Control).GetMethod("OnMouseDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Left, 1, down.X, down.Y, 0) });
        typeof(Control).GetMethod("OnMouseMove", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Left, 1, up.X, up.Y, 0) });
        typeof(Control).GetMethod("OnMouseUp", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Left, 1, up.X, up.Y, 0) });
    }

    // Job 4: form and inverted views put records side by side, the hierarchy opens child rows, multiple lines wrap, GroupBy groups.
    [Fact]
    public void ViewsLayOutRecordsBandsLinesAndGroups()
    {
        Show(DataViewEnum.Inverted);
        Assert.True(V.GetCellBounds2(1, 0).Left > V.GetCellBounds2(0, 0).Left);
        Assert.True(V.GetCellBounds2(0, 1).Top > V.GetCellBounds2(0, 0).Top);
        form.Controls.Clear();

        Show(DataViewEnum.Hierarchical);
        HierarchyView h = (HierarchyView)V;
        Assert.False(h.CanExpandRow(2, 1));
        Assert.True(h.CanExpandRow(2, 0));
        h.ToggleRowExpansion(2, 0);
        Assert.Equal(orders.Rows.Count + 2, V.RowCount);
        Assert.Equal("P2", V.GetData(4, V.DisplayColumns[grid.Columns["Product"]]));
        Assert.True(h.SetCellValue(2, V.DisplayColumns["Customer"], "Bolido SA"));   // a parent row's own value
        Assert.Equal("Bolido SA", orders.Rows[2]["Customer"]);
        Assert.Equal(orders.Rows.Count + 2, V.RowCount);
        form.Controls.Clear();

        Show(DataViewEnum.MultipleLinesFixed);
        V.DisplayColumns["Amount"].SubLine = 1;
        V.RecalcLayout(false);
        Assert.True(V.GetCellBounds2(0, 3).Top > V.GetCellBounds2(0, 1).Top);
        form.Controls.Clear();

        Show(DataViewEnum.GroupBy);
        grid.SetGrouped(grid.Columns["Status"], true);
        GroupRow[] groups = V.Rows.Cast<object>().OfType<GroupRow>().ToArray();
        Assert.Equal(3, groups.Length);
        Assert.Equal(new[] { 2, 2, 2 }, groups.Select(g => g.Count));
        V.CollapseGroupRow(0);
        Assert.False(V.Rows[1].Visible);
    }

    // Job 5: the filter bar text and the filter check list keep only matching rows.
    [Fact]
    public void FilterBarAndFilterCheckListFilterTheRows()
    {
        Show();
        grid.FilterBar = true;
        grid.Columns["Customer"].FilterText = "bo";
        Assert.Equal(2, V.RowCount);

        grid.Columns["Customer"].FilterText = "";
        CompositeFilter filter = new CompositeFilter();
        ColumnFilterEditor editor = (ColumnFilterEditor)filter.CreateEditor();
        editor.Initialize(filter, V.DisplayColumns["Customer"], orders.Rows.Cast<DataRow>().Select(r => r["Customer"]).ToList(), v => v.ToString());
        editor.List.SetChecked(0, false);
        editor.List.SetChecked(1, false);
        editor.ApplyChanges();
        grid.Columns["Customer"].FilterConditionSource = filter;
        grid.ApplyFilters();
        Assert.Equal(4, V.RowCount);
        Assert.Equal("Bolido", V.GetData(0, V.DisplayColumns["Customer"]));
    }

    // Job 5: export writes a caption line and one delimited line per row.
    [Fact]
    public void ExportWritesCaptionsAndOneLinePerRow()
    {
        Show();
        string path = Path.GetTempFileName();
        try
        {
            grid.ExportToDelimitedFile(path, RowSelectorEnum.AllRows, ";", "", "", true);
            string[] lines = File.ReadAllLines(path);
            Assert.Equal(orders.Rows.Count + 1, lines.Length);
            Assert.Equal("ID;Customer;Date;Amount;Status;Phone", lines[0]);
            Assert.StartsWith("1;Alfreds;", lines[1]);
        }
        finally
        {
            File.Delete(path);
        }
    }

    // Job 5: the print renderer builds a document of the grid's rows (owner-drawn cells record metafiles); its page
    // header and footer go to the pages in their parts, page tags in the pages' brackets; texts and cells keep their colours;
    // the column header row tops every page the table goes on to, unless RepeatColumnHeaders is off, and the column footer row
    // ends every page the table goes on from when RepeatColumnFooters is on.
    [Fact]
    public void PrintDocumentHoldsTheGridRows()
    {
        Show();
        V.DisplayColumns["Customer"].OwnerDraw = true;
        grid.OwnerDrawCellPrint += (s, e) => e.Handled = false;
        string[][] lines = grid.PrintInfo.CreateDocument(null).Lines().ToArray();
        Assert.Contains(lines, l => l.Contains("Customer"));
        Assert.Contains(lines, l => l.Contains("Alfreds"));
        Assert.NotEmpty(grid.PrintInfo.CreatePages(null).Pages);
        grid.PrintInfo.PageHeader = @"Orders\t\tPage \p of \P";
        grid.PrintInfo.PageFooter = @"\tSigned";
        C1.FenleVel.C1PrintDocument pages = grid.PrintInfo.CreatePages(null);
        C1.FenleVel.TableCell header = ((C1.FenleVel.RenderTable)pages.PageLayout.PageHeader).Cells[0, 0], footer = ((C1.FenleVel.RenderTable)pages.PageLayout.PageFooter).Cells[0, 0];
        string Tag(string name) => pages.TagOpenParen + name + pages.TagCloseParen;
        Assert.Equal(("Orders", "Page " + Tag("PageNo") + " of " + Tag("PageCount"), StringAlignment.Far, StringAlignment.Center), (header.Text, header.Texts[0].Text, header.Texts[0].Alignment, header.TextAlignVert));
        Assert.Equal(("Signed", StringAlignment.Center), (footer.Text, footer.Alignment));
        grid.PrintInfo.UseGridColors = true;
        grid.PrintInfo.PageHeaderStyle.ForeColor = Color.Red;
        V.DisplayColumns["Amount"].Style.BackColor = Color.Yellow;
        grid.PrintInfo.OwnerDrawPageFooter = true;
        grid.OwnerDrawPageFooter += (s, e) => { e.OwnerDrawPrint.RenderDirectText(0, 0, "A", 1, grid.Font, Color.Blue); e.OwnerDrawPrint.RenderDirectText(2, 0, "B", 1, grid.Font, Color.Green); };
        pages = grid.PrintInfo.CreatePages(null);
        header = ((C1.FenleVel.RenderTable)pages.PageLayout.PageHeader).Cells[0, 0];
        footer = ((C1.FenleVel.RenderTable)pages.PageLayout.PageFooter).Cells[0, 0];
        Assert.Equal(new[] { Color.Red, Color.Red, Color.Blue, Color.Green }.Select(c => c.ToArgb()),
            new[] { header.TextColor, header.Texts[0].Color, footer.TextColor, footer.Texts[0].Color }.Select(c => c.ToArgb()));
        C1.FenleVel.RenderTable body = pages.Body.Children.OfType<C1.FenleVel.RenderTable>().First();
        Assert.Equal(Color.Yellow.ToArgb(), body.Cells[Enumerable.Range(0, body.Rows.Count).First(r => body.Cells[r, 1].Text == "Alfreds"), 3].BackColor.ToArgb());
        // A header part's second line takes room below its first, each line aligned (here both end at the right); a header of a given
        // height (1 inch) takes that height, owner-drawn too when the handler draws nothing.
        double BodyTop() => grid.PrintInfo.CreatePages(null).Pages[0].ResolvedPage.Body.Bounds.Y;
        double oneLine = BodyTop();
        grid.PrintInfo.PageHeader = "Orders\\t\\tPage \\p\nof \\P";
        Assert.True(BodyTop() > oneLine);
        using (Bitmap page = grid.PrintInfo.CreatePages(null).Pages[0].AsImage(72))
        {
            // The rightmost ink of each pixel row above the body in the page's right half: the upper line's rows, then the lower's.
            int[] ends = Enumerable.Range(0, (int)BodyTop()).Select(y => Enumerable.Range(page.Width / 2, page.Width / 2).LastOrDefault(x => page.GetPixel(x, y).GetBrightness() < 0.8f)).Where(x => x > 0).ToArray();
            Assert.InRange(ends.Take(ends.Length / 2).Max() - ends.Skip(ends.Length / 2).Max(), -1, 1);
        }
        grid.PrintInfo.PageHeaderHeight = 100;
        double inch = BodyTop();
        grid.PrintInfo.PageHeader = "";
        Assert.Equal(72, inch - BodyTop(), 3);
        grid.PrintInfo.OwnerDrawPageHeader = true;
        Assert.Equal(inch, BodyTop(), 3);
        // Check box cells print their check box images where the column's alignment puts them (column 4 is Status, a number: far).
        grid.Columns["Status"].ValueItems.Presentation = PresentationEnum.CheckBox;
        Assert.Contains(grid.PrintInfo.CreatePages(null).Body.Children.OfType<C1.FenleVel.RenderTable>(),
            t => Enumerable.Range(0, t.Rows.Count).Any(r => t.Cells[r, 4].Image != null && t.Cells[r, 4].ImageAlignHorz == StringAlignment.Far));
        Assert.Equal("ID", body.Cells[body.RowGroups.GetPageHeader().Position, 0].Text);
        grid.PrintInfo.RepeatColumnHeaders = false;
        grid.ColumnFooters = true;
        body = grid.PrintInfo.CreatePages(null).Body.Children.OfType<C1.FenleVel.RenderTable>().First();
        Assert.Null(body.RowGroups.GetPageHeader() ?? body.RowGroups.GetPageFooter());
        grid.PrintInfo.RepeatColumnFooters = true;
        body = grid.PrintInfo.CreatePages(null).Body.Children.OfType<C1.FenleVel.RenderTable>().First();
        Assert.Equal(body.Rows.Count - 1, body.RowGroups.GetPageFooter().Position);
    }

    // The hierarchical view prints its child rows beside the expanded order's cells, which span them (texts centred down them, once);
    // a merged column's cell spans its rows, its content in each page's part; the group-by view
    // its group rows, but not those of a collapsed group;
    // a second grouped column's marker prints at its own place, right of and below the first, and its group rows indented.
    [Fact]
    public void PrintDocumentHoldsChildRowsAndGroupRows()
    {
        Show(DataViewEnum.Hierarchical);
        ((HierarchyView)V).ToggleRowExpansion(2, 0);
        Assert.Contains(grid.PrintInfo.CreateDocument(null).Lines(), l => l.Contains("P2"));
        C1.FenleVel.RenderTable printed = grid.PrintInfo.CreatePages(null).Body.Children.OfType<C1.FenleVel.RenderTable>().First();
        C1.FenleVel.TableCell bolido = printed.Cells[Enumerable.Range(0, printed.Rows.Count).First(r => printed.Cells[r, 1].Text == "Bolido"), 1];
        Assert.Equal((3, StringAlignment.Center, false), (bolido.SpanRows, bolido.TextAlignVert, bolido.VertSplitCopy));
        form.Controls.Clear();

        // A merged column's cell spans its equal values; it shows them again in each part a page break makes.
        orders.Rows[1]["Customer"] = "Alfreds";
        Show();
        V.DisplayColumns["Customer"].Merge = MergeEnum.Free;
        printed = grid.PrintInfo.CreatePages(null).Body.Children.OfType<C1.FenleVel.RenderTable>().First();
        C1.FenleVel.TableCell alfreds = printed.Cells[Enumerable.Range(0, printed.Rows.Count).First(r => printed.Cells[r, 1].Text == "Alfreds"), 1];
        Assert.Equal((2, true), (alfreds.SpanRows, alfreds.VertSplitCopy));
        form.Controls.Clear();

        Show(DataViewEnum.GroupBy);
        grid.SetGrouped(grid.Columns["Status"], true);
        Assert.Contains(grid.PrintInfo.CreateDocument(null).Lines(), l => l.Contains("Centro"));
        V.CollapseGroupRow(6); // status 2: Bolido, Centro
        Assert.DoesNotContain(grid.PrintInfo.CreateDocument(null).Lines(), l => l.Contains("Centro"));
        Assert.Contains(grid.PrintInfo.CreateDocument(null).Lines(), l => l.Contains("Cactus"));
        grid.SetGrouped(grid.Columns["Customer"], true);
        C1.FenleVel.RenderTable table = grid.PrintInfo.CreatePages(null).Body.Children.OfType<C1.FenleVel.RenderTable>().First();
        C1.FenleVel.TableCell First(string text) => Enumerable.Range(0, table.Rows.Count).Select(r => table.Cells[r, 0]).First(c => c.Text.StartsWith(text));
        var marker = First("Status").Texts.Single();
        Assert.True(marker.Text == "Customer" && marker.Left > First("Status").TextLeft && marker.Top > First("Status").TextTop);
        Assert.True(First("Customer:").TextLeft > First("Status:").TextLeft);
    }

    // A printed order shows the glyph the screen draws for it (an open band the collapse glyph, a closed one the expand
    // glyph, at the left of its ID); an order without items prints none. Printed cells keep their alignment (numbers and
    // dates far, text near) and the grid's font.
    [Fact]
    public void PrintedOrdersShowTheScreenGlyphs_CellsKeepTheirAlignment()
    {
        orders.Rows.Add(7, "Empty", new DateTime(2024, 2, 1), 1m, 0, "");
        Show(DataViewEnum.Hierarchical);
        ((HierarchyView)V).ToggleRowExpansion(2, 0);
        C1.FenleVelClient.C1PrintDocument document = grid.PrintInfo.CreateDocument(null);
        string[][] lines = document.Lines().ToArray();
        Image[] glyphs = document.Images().SelectMany(t => t).Select(l => l[0]).ToArray();
        Image Printed(string id) => glyphs[Array.FindIndex(lines, l => l[0] == id)];
        bool Plus(Image glyph) => ((Bitmap)glyph).GetPixel(5, 4).GetBrightness() < 0.5f;
        bool Screen(bool expanded)
        {
            using (Bitmap b = new Bitmap(12, 12))
            {
                using (Graphics g = Graphics.FromImage(b))
                    V.DrawExpandIcon(g, null, new Rectangle(0, 0, 12, 12), expanded);
                return Plus(b);
            }
        }
        Assert.False(Plus(Printed("3")));
        Assert.Equal(Screen(true), Plus(Printed("3")));
        Assert.True(Plus(Printed("1")));
        Assert.Equal(Screen(false), Plus(Printed("1")));
        Assert.Null(Printed("7"));
        C1.FenleVel.RenderTable first = grid.PrintInfo.CreatePages(null).Body.Children.OfType<C1.FenleVel.RenderTable>().First();
        Assert.Contains(Enumerable.Range(0, first.Rows.Count), r => first.Cells[r, 0].Text == "3" && first.Cells[r, 0].ImageLeft);
        form.Controls.Clear();

        Show();
        grid.Style.Font = new Font(FontFamily.GenericSerif, 11f);
        C1.FenleVel.RenderTable table = grid.PrintInfo.CreatePages(null).Body.Children.OfType<C1.FenleVel.RenderTable>().First();
        int row = Enumerable.Range(0, table.Rows.Count).First(r => table.Cells[r, 1].Text == "Alfreds");
        Assert.Equal(new[] { StringAlignment.Far, StringAlignment.Near, StringAlignment.Far, StringAlignment.Far },
            Enumerable.Range(0, 4).Select(c => table.Cells[row, c].Alignment).ToArray());
        Assert.Equal(new object[] { grid.Style.Font.Name, grid.Style.Font.SizeInPoints }, new object[] { table.Cells[row, 1].Font.Name, table.Cells[row, 1].Font.SizeInPoints });
    }

    [Fact]
    public void StyleInheritsFromItsParentUntilItSetsItsOwn_BuiltInStylesKeepTheirNames()
    {
        Show();
        Style child = grid.Styles.Add("Child");
        grid.Style.ForeColor = Color.Green;
        Assert.Equal(Color.Green.ToArgb(), child.ForeColor.ToArgb());
        child.ForeColor = Color.Red;
        grid.Style.ForeColor = Color.Blue;
        Assert.Equal(Color.Red.ToArgb(), child.ForeColor.ToArgb());
        child.Reset();
        Assert.Equal(Color.Blue.ToArgb(), child.ForeColor.ToArgb());
        Assert.Throws<ArgumentException>(() => grid.Style.Name = "Other");
        Assert.Throws<ArgumentException>(() => child.Name = "Heading");
    }

    [Fact]
    public void CellConditionsApplyByFlagAndByRegex_AndAreCleared()
    {
        Show();
        C1DisplayColumn col = V.DisplayColumns["Customer"];
        Style a = new Style { BackColor = Color.Yellow };
        Style current = new Style { ForeColor = Color.Red };
        col.AddRegexCellStyle(CellStyleFlag.AllCells, a, "^A");
        col.AddCellStyle(CellStyleFlag.CurrentCell, current);
        V.SetCurrentCell(1, 1);
        using (Style s = V.GetCellStyle(1, 1, "Ana", false))
            Assert.Equal(new[] { Color.Yellow.ToArgb(), Color.Red.ToArgb() }, new[] { s.BackColor.ToArgb(), s.ForeColor.ToArgb() });
        using (Style s = V.GetCellStyle(2, 1, "Bolido", false))
            Assert.NotEqual(Color.Yellow.ToArgb(), s.BackColor.ToArgb());
        col.ClearRegexCellStyle(CellStyleFlag.AllCells);
        col.ClearCellStyle(CellStyleFlag.CurrentCell);
        using (Style s = V.GetCellStyle(1, 1, "Ana", false))
            Assert.NotEqual(Color.Yellow.ToArgb(), s.BackColor.ToArgb());
    }

    [Fact]
    public void FilterExpressionQuotesValuesAndEscapesWildcards()
    {
        Show();
        grid.Columns["Customer"].FilterText = "app'";
        Assert.Equal("([Customer] LIKE '*app''*')", V.LevelFilterExpression(0));
        grid.Columns["Customer"].FilterText = "*";
        Assert.Equal("([Customer] LIKE '*[*]*')", V.LevelFilterExpression(0));
        grid.Columns["Customer"].FilterText = "";
        grid.Columns["Amount"].FilterText = "30";
        Assert.Equal("([Amount] = 30)", V.LevelFilterExpression(0));
        Assert.Equal(1, V.RowCount);
    }

    [Fact]
    public void ExportOfSelectedRowsWrapsEachCellInTheGivenMarks()
    {
        Show();
        grid.SelectedRows.Add(4);
        grid.SelectedRows.Add(1);
        foreach (C1DisplayColumn c in V.DisplayColumns)
            c.Visible = c.DataColumn.Caption == "Customer" || c.DataColumn.Caption == "ID";
        string path = Path.GetTempFileName();
        try
        {
            grid.ExportToDelimitedFile(path, RowSelectorEnum.SelectedRows, ",", "\"", "\"");
            Assert.Equal(new[] { "\"5\",\"Cactus\"", "\"2\",\"Ana\"" }, File.ReadAllLines(path));
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void RefusedValueKeepsTheEditOpen()
    {
        Show();
        grid.Error += (s, e) => e.Handled = true;
        V.SetCurrentCell(0, 3);
        Type(V, "x");
        Assert.False(V.ExitEdit());
        Assert.True(V.IsEditing);
        Assert.Equal(10m, orders.Rows[0]["Amount"]);
    }

    [Fact]
    public void MaskedEditorFinishesOnArrowsAndLinesWithoutWin32()
    {
        Show();
        GridMaskEditor editor = new GridMaskEditor();
        grid.Controls.Add(editor);
        editor.C1EditorInitialize("12", new Hashtable { ["EditMask"] = "000-000" });
        editor.C1EditorUpdateBounds(new Rectangle(0, 0, 100, 20));
        editor.Visible = true;
        Assert.False(editor.C1EditorValueIsValid());
        editor.SelectionStart = 0;
        Assert.True(editor.C1EditorKeyDownFinishEdit(new KeyEventArgs(Keys.Left)));
        Assert.True(editor.C1EditorKeyDownFinishEdit(new KeyEventArgs(Keys.Down)));
        Assert.Equal("120-000", editor.C1EditorFormat("120000", "000-000"));
    }

    // Inverted and form views: a click selects the cell drawn under it and leaves it where it is.
    [Theory]
    [InlineData(DataViewEnum.Inverted)]
    [InlineData(DataViewEnum.Form)]
    public void ClickInInvertedAndFormViewsSelectsTheCellUnderIt(DataViewEnum view)
    {
        Show(view);
        int row = view == DataViewEnum.Form ? 0 : 2;
        Point p = new Point(V.GetCellBounds2(row, 3).Right - 10, Center(V.GetCellBounds2(row, 3)).Y);
        Mouse(p, e => V.ViewMouseDown(e));
        Assert.Equal(new[] { row, 3 }, new[] { V.CurrentRow, V.CurrentColumn });
        Assert.True(V.GetCellBounds2(row, 3).Contains(p));
    }

    // Inverted and form views: the horizontal scroll bar lies along the bottom, and a relayout leaves the records where they are.
    [Theory]
    [InlineData(DataViewEnum.Inverted)]
    [InlineData(DataViewEnum.Form)]
    public void InvertedAndFormViewsPutTheirScrollBarAtTheBottom_RelayoutKeepsTheRecords(DataViewEnum view)
    {
        form.Width = 400;
        Show(view);
        Rectangle cell = V.GetCellBounds2(0, 0);
        V.RecalcLayout(false);
        Assert.Equal(cell, V.GetCellBounds2(0, 0));
        Assert.True(V.HorizontalBar.Bar.Visible);
        Assert.Equal(V.ClientRect.Bottom, V.HorizontalBar.Bar.Bottom);
    }

    // The row stays in its edit, which the filter would hide, until the current row leaves it.
    [Fact]
    public void ValuesTypedInTheAddNewRowUnderAFilterGoIntoOneNewRow()
    {
        Show();
        grid.AllowAddNew = true;
        grid.Columns["Customer"].FilterText = "bo";
        V.SetCurrentCell(V.RowCount - 1, 0);
        Type(V, "99");
        Assert.True(V.ExitEdit());
        V.SetCurrentCell(V.CurrentRow, 1);
        Type(V, "Bozo");
        Assert.True(V.ExitEdit());
        V.SetCurrentCell(0, 0);
        Assert.Equal(new object[] { 1, 2, 3, 4, 5, 6, 99 }, orders.Rows.Cast<DataRow>().Select(r => r["ID"]));
        Assert.Equal("Bozo", orders.Rows[6]["Customer"]);
    }

    // The date editor takes typed digits and Up in its selected field, a separator goes on to the next field; its calendar's days fit their cells.
    [Fact]
    public void DateEditorTakesTypedDigitsAndUp_CalendarDaysFitTheirCells()
    {
        Show();
        V.SetCurrentCell(0, 2);
        Type(V, "02");
        C1InputDate date = grid.Controls.OfType<C1InputDate>().Single();
        typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .Invoke(date, new object[] { new KeyEventArgs(Keys.Up) });
        Assert.True(V.ExitEdit());
        Assert.Equal(new DateTime(2024, 3, 1), orders.Rows[0]["Date"]);
        V.SetCurrentCell(1, 2);
        Type(V, "03/01/2025");
        Assert.True(V.ExitEdit());
        Assert.Equal(new DateTime(2025, 3, 1), orders.Rows[1]["Date"]);
        using (Graphics g = date.CreateGraphics())
            Assert.True(g.MeasureString("30", date.CalendarFont).Height <= date.CalendarFont.Height);
    }

    // Alt+Down in a date cell opens the calendar as F4 does: the date and the current row stay.
    [Fact]
    public void AltDownInADateCellOpensTheCalendar()
    {
        Show();
        V.SetCurrentCell(0, 2);
        Assert.True(V.BeginEdit('\0', false, true));
        C1InputDate date = grid.Controls.OfType<C1InputDate>().Single();
        bool dropped = false;
        date.DropDown += (s, e) => dropped = true;
        typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .Invoke(date, new object[] { new KeyEventArgs(Keys.Alt | Keys.Down) });
        Assert.True(dropped);
        Assert.True(V.IsEditing);
        Assert.Equal(0, V.CurrentRow);
        Assert.Equal(new DateTime(2024, 1, 1), date.Value);
    }

    [Fact]
    public void DesignerResetKeepsAColumnVisible()
    {
        Show();
        System.ComponentModel.PropertyDescriptor visible = System.ComponentModel.TypeDescriptor.GetProperties(typeof(C1DisplayColumn))["Visible"];
        C1DisplayColumn col = V.DisplayColumns["Customer"];
        Assert.False(visible.ShouldSerializeValue(col));
        visible.ResetValue(col);
        Assert.True(col.Visible);
    }
}

[CollectionDefinition("TrueDBGrid", DisableParallelization = true)]
public class TrueDBGridCollection
{
}
