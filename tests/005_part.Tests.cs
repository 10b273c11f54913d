using System.Drawing;
using System.Linq;
using C1.Pdf;
using Xunit;

public class HtmlTokenizerTests
{
    [Fact]
    public void SplitsMarkupIntoTagsAttributesTextAndComments()
    {
        var t = new HtmlTokenizer("<A HREF='x' title=\"a b\" id=7 hidden>Hi &amp;  bye</a><!--c--><img src=p.png/><br/>");
        Assert.True(t.ReadNextToken());
        Assert.Equal("a", t.TagName);
        Assert.Equal("x", t.Attributes["href"]);
        Assert.Equal("a b", t.Attributes["TITLE"]);
        Assert.Equal("7", t.Attributes["id"]);
        Assert.True(t.Attributes.ContainsKey("hidden"));
        Assert.Null(t.Attributes["hidden"]);
        t.ReadNextToken();
        Assert.Equal("", t.TagName);
        Assert.Equal("Hi & bye", t.GetText(false));
        t.ReadNextToken();
        Assert.Equal("/a", t.TagName);
        t.ReadNextToken();
        Assert.Equal("!--", t.TagName);
        Assert.Equal("c", t.Text);
        t.ReadNextToken();
        Assert.Equal("img", t.TagName);
        Assert.Equal("p.png", t.Attributes["src"]);
        t.ReadNextToken();
        Assert.Equal("br", t.TagName);
        Assert.False(t.ReadNextToken());
        Assert.True(t.IsAtEnd());
    }

    [Fact]
    public void InnerHtmlIsReadRawOrWithTheTagRebuilt()
    {
        var t = new HtmlTokenizer("<svg width=4><rect/></SVG>tail");
        t.ReadNextToken();
        Assert.Equal("<svg width=\"4\"><rect/></svg>", t.ReadInnerHtml(false));
        t.ReadNextToken();
        Assert.Equal("tail", t.Text);

        t = new HtmlTokenizer("<b>x<i>y</i></b>");
        t.ReadNextToken();
        Assert.Equal("x<i>y</i>", t.ReadInnerHtml());
        Assert.Equal("", new HtmlTokenizer("<b>open").ReadUntil("</b>"));
    }

    [Fact]
    public void TextCollapsesWhitespaceOrExpandsTabsWhenPreformatted()
    {
        var t = new HtmlTokenizer(" a \r\n\t b&nbsp;&lt;");
        t.ReadNextToken();
        Assert.Equal(" a b\u00a0<", t.GetText(false));

        t = new HtmlTokenizer("ab\tc\n\td&amp;");
        t.ReadNextToken();
        Assert.Equal("ab      c\n        d&", t.GetText(true));
    }

    [Fact]
    public void SkipWhitespaceReportsABreakOnlyForOrdinarySpace()
    {
        var t = new HtmlTokenizer("\u00a0\u00a0x \ty");
        Assert.False(t.SkipWhitespace());
        t.ReadNextToken();
        Assert.Equal("x \ty", t.Text);
        Assert.True(new HtmlTokenizer(" \n<b>").SkipWhitespace());
    }

    [Fact]
    public void UnclosedTagAtTheEndIsText()
    {
        var t = new HtmlTokenizer("x <b");
        t.ReadNextToken();
        Assert.Equal("x ", t.Text);
        Assert.True(t.ReadNextToken());
        Assert.Equal("", t.TagName);
        Assert.Equal("<b", t.Text);
        Assert.False(t.ReadNextToken());
    }

    [Fact]
    public void QuoteOfTheOtherKindInsideAValueDoesNotHideTheTagEnd()
    {
        var t = new HtmlTokenizer("<a title=\"it's\" alt='6\"'>x");
        t.ReadNextToken();
        Assert.Equal("it's", t.Attributes["title"]);
        Assert.Equal("6\"", t.Attributes["alt"]);
        t.ReadNextToken();
        Assert.Equal("x", t.Text);
        t = new HtmlTokenizer("<a href=\"docs/\" title='a/'>");
        t.ReadNextToken();
        Assert.Equal("docs/", t.Attributes["href"]);
        Assert.Equal("a/", t.Attributes["title"]);
    }
}

public class FontElementTests
{
    [Fact]
    public void SubWithASizeShrinksOneStepAndLowersTheBaseline()
    {
        var root = new ResourceSet(StyleFactory.CreateDefault(null));
        root.Render(new ElementState("<sub size=5>2</sub>"));
        var run = (TableCellSet.InlineChunk)root.Children[0];
        Assert.Equal(10f, run.Style.FontSize);
        Assert.Equal(-4f, run.Offset);
    }
}

public class TableElementTests
{
    static ResourceSet Render(string html)
    {
        var root = new ResourceSet(StyleFactory.CreateDefault(null));
        root.Render(new ElementState(html));
        return root;
    }

    static string Text(BlockContainer block) => string.Concat(block.Children.OfType<TableCellSet.InlineChunk>().Select(w => w.Text));

    [Fact]
    public void BuildsCaptionRowsCellsSpansSpacingBordersAndWidths()
    {
        var root = Render("<table border=1 cellspacing=4 cellpadding=3>\n<caption>T</caption>\n" +
            "<tr><td rowspan=2>A</td><td>B</td></tr>\n<tr><td>C</td></tr></table>");
        Assert.Equal("T", Text((BlockBox)root.Children[0]));
        var grid = ((TableElement)root.Children[1]).RowGroup;
        Assert.Equal(2, grid.Children.Count);
        Assert.Equal(2, grid.Columns.Count);
        Assert.Equal("A", Text(grid[0, 0].Cell));
        Assert.Equal(2, ((TableCell)grid[0, 0].Cell).RowSpan);
        Assert.Equal("B", Text(grid[0, 1].Cell));
        Assert.Null(grid[1, 0].Cell);
        Assert.Equal("C", Text(grid[1, 1].Cell));
        Assert.Equal(4f, grid.CellSpacing);
        var cell = grid[1, 1].Cell.Style;
        Assert.Equal(new[] { 0.75f, 0.75f, 0.75f, 0.75f }, new[] { cell.Border.Left, cell.Border.Top, cell.Border.Right, cell.Border.Bottom });
        Assert.Equal(3f, cell.Padding.Left);
        Assert.All(grid.Columns, column => Assert.True(column.Width > 0));
    }

    [Fact]
    public void ColspanMovesTheNextCellAndSplitsTheMeasuredWidth()
    {
        var grid = ((TableElement)Render("<table><tr><td colspan=2>WWWW</td><td>x</td></tr></table>").Children[0]).RowGroup;
        var wide = grid[0, 0].Cell;
        Assert.Equal(2, grid[0, 0].ColumnSpan);
        Assert.Equal("x", Text(grid[0, 2].Cell));
        var chunk = (TableCellSet.InlineChunk)wide.Children[0];
        Assert.Equal((float)(int)(chunk.Measure(wide).Width / 2), grid.Columns[0].Width);
        Assert.Equal(0f, grid.Columns[1].Width);
    }

    [Fact]
    public void ImageWidthSetsTheColumnWidthUnsplit()
    {
        var grid = ((TableElement)Render("<table><tr><td colspan=2><img width=120 hspace=5></td></tr></table>").Children[0]).RowGroup;
        Assert.Equal(130f, grid.Columns[0].Width);
    }

    [Fact]
    public void HeaderCellMakesItsOwnRowAndIsBoldAndCentred()
    {
        var table = (TableElement)Render("<table><th>H</th><td>D</td></table>").Children[0];
        var grid = table.RowGroup;
        Assert.Single(grid.Children);
        Assert.True(grid[0, 0].Cell.Style.Bold);
        Assert.Equal(HorizontalAlignment.Center, grid[0, 0].Cell.Style.HorizontalAlignment);
        Assert.False(grid[0, 1].Cell.Style.Bold);
        Assert.Equal(HorizontalAlignment.Left, grid[0, 1].Cell.Style.HorizontalAlignment);
        Assert.Equal(2f, grid.CellSpacing);
    }

    [Fact]
    public void CellAttributesSetWrappingAndVerticalAlignment()
    {
        var grid = ((TableElement)Render("<table><tr><td nowrap valign=top>a</td><td valign=bottom>b</td><td>c</td></tr></table>").Children[0]).RowGroup;
        Assert.False(grid[0, 0].Cell.Style.Wrap);
        Assert.Equal(VerticalAlignment.Top, grid[0, 0].Cell.Style.VerticalAlignment);
        Assert.True(grid[0, 1].Cell.Style.Wrap);
        Assert.Equal(VerticalAlignment.Bottom, grid[0, 1].Cell.Style.VerticalAlignment);
        Assert.Equal(VerticalAlignment.Center, grid[0, 2].Cell.Style.VerticalAlignment);
    }

    [Fact]
    public void CollapsedBordersKeepOnlyInnerLeftAndTopBorders()
    {
        var table = (TableElement)Render("<table border=1 style='border-collapse:collapse'>" +
            "<tr><td>a</td><td>b</td></tr><tr><td>c</td><td>d</td></tr></table>").Children[0];
        var grid = table.RowGroup;
        Assert.Equal(0f, grid.CellSpacing);
        float[] Sides(int r, int c) { var t = grid[r, c].Cell.Style.Border; return new[] { t.Left, t.Top, t.Right, t.Bottom }; }
        Assert.Equal(new[] { 0f, 0f, 0f, 0f }, Sides(0, 0));
        Assert.Equal(new[] { 0.75f, 0f, 0f, 0f }, Sides(0, 1));
        Assert.Equal(new[] { 0f, 0.75f, 0f, 0f }, Sides(1, 0));
        Assert.Equal(new[] { 0.75f, 0.75f, 0f, 0f }, Sides(1, 1));
    }

    [Fact]
    public void CollapsedBordersSkipCoveredAndMissingSlots()
    {
        var grid = ((TableElement)Render("<table border=1 style='border-collapse:collapse'>" +
            "<tr><td rowspan=2>a</td><td>b</td><td>c</td></tr><tr><td>d</td></tr></table>").Children[0]).RowGroup;
        Assert.Null(grid[1, 0].Cell);
        Assert.Null(grid[1, 2].Cell);
        Assert.Equal(0.75f, grid[1, 1].Cell.Style.Border.Top);
    }

    [Fact]
    public void InheritedLayoutModeComesFromTheEnclosingTable()
    {
        var outer = (TableElement)Render("<table style='border-collapse:collapse'><tr><td>" +
            "<table style='border-collapse:inherit'><tr><td>x</td></tr></table></td></tr></table>").Children[0];
        var inner = (TableElement)outer.RowGroup[0, 0].Cell.Children.OfType<TableElement>().Single();
        // compared by name: another part declares a LayoutMode of its own
        Assert.Equal("Collapse", inner.LayoutMode.ToString());
        var alone = (TableElement)Render("<table style='border-collapse:inherit'></table>").Children[0];
        Assert.Equal("Separate", alone.LayoutMode.ToString());
    }

    [Fact]
    public void BottomCaptionGoesAfterTheTable()
    {
        var root = Render("<table><caption align=bottom>C</caption><tr><td>x</td></tr></table>");
        Assert.IsType<TableElement>(root.Children[0]);
        Assert.Equal("C", Text((BlockBox)root.Children[1]));
    }

    [Fact]
    public void BackgroundsAndSizeGoToRowGroupAndCells()
    {
        var table = (TableElement)Render("<table bgcolor=red width=300><tr bgcolor=#00ff00><td>a</td></tr></table>").Children[0];
        var grid = table.RowGroup;
        Assert.Equal(Color.Red.ToArgb(), table.BackColor.ToArgb());
        Assert.Equal(Color.Red.ToArgb(), grid.BackColor.ToArgb());
        Assert.Equal(Color.Lime.ToArgb(), grid[0, 0].Cell.BackColor.ToArgb());
        Assert.Equal(300f, grid.Width);
        Assert.Equal(-1f, table.Width);
    }

    [Fact]
    public void StrayEndTagEndsTheTableAndIsLeftToTheEnclosingBlock()
    {
        var root = Render("<table><tr><td>a</td></div><tr><td>b</td></tr></table>after");
        var grid = ((TableElement)root.Children[0]).RowGroup;
        Assert.Single(grid.Children);
        Assert.Equal("after", ((TableCellSet.InlineChunk)root.Children.Last()).Text);

        // the end tags of column groups and head, body and foot sections do not end the table
        root = Render("<table><colgroup><col></colgroup><thead><tr><th>H</th></tr></thead>" +
            "<tbody><tr><td>a</td></tr><tr><td>b</td></tr></tbody><tfoot><tr><td>f</td></tr></tfoot></table>after");
        grid = ((TableElement)root.Children[0]).RowGroup;
        Assert.Equal(4, grid.Children.Count);
        Assert.Equal(new[] { "H", "a", "b", "f" }, Enumerable.Range(0, 4).Select(r => Text(grid[r, 0].Cell)));
        Assert.Equal("after", ((TableCellSet.InlineChunk)root.Children.Last()).Text);
    }
}

public class GraphicsStateTests
{
    [Fact]
    public void WritesStateObjectAndResourceDictionary()
    {
        var doc = new C1PdfDocumentBase();
        var state = new GraphicsState { Blending = BlendMode.Multiply, FillOpacity = 25 };
        var states = new GraphicsStateCollection(doc) { state };
        state.WriteObject(doc);
        states.WriteResources();
        Assert.Equal("% Graphics state\r\n1 0 obj\r\n<<\r\n/Type /ExtGState\r\n/BM /Multiply\r\n/ca 0.75\r\n>>\r\nendobj\r\n" +
            "/ExtGState <</GS0 1 0 R>>\r\n", doc.ToString());
    }

    static string Written(GraphicsState state, int conformance = 0)
    {
        var doc = new C1PdfDocumentBase { ConformanceLevel = conformance };
        state.WriteObject(doc);
        return doc.ToString();
    }

    [Fact]
    public void DefaultStateWritesFullAlphas()
    {
        var text = Written(new GraphicsState());
        Assert.Contains("/BM /Normal\r\n/ca 1.00\r\n/CA 1.00\r\n", text);
    }

    [Fact]
    public void OnlyNonZeroTransparencyIsWrittenAndItIsClamped()
    {
        var text = Written(new GraphicsState { StrokeOpacity = 150 });
        Assert.Contains("/CA 0.00", text);
        Assert.DoesNotContain("/ca", text);
    }

    [Fact]
    public void ConformanceLevelWritesBothAlphas()
    {
        var text = Written(new GraphicsState { Blending = BlendMode.Screen }, 1);
        Assert.Contains("/BM /Screen\r\n/ca 1.00\r\n/CA 1.00\r\n", text);
    }

    [Fact]
    public void EqualStatesShareANameAndInactiveStatesAreLeftOut()
    {
        var doc = new C1PdfDocumentBase();
        var states = new GraphicsStateCollection(doc)
        {
            new GraphicsState { FillOpacity = 50 },
            new GraphicsState { FillOpacity = 50 },
            new GraphicsState { StrokeOpacity = 10, IsActive = false }
        };
        foreach (var state in states)
            state.WriteObject(doc);
        int last;
        Assert.Equal("/GS0 1 0 R/GS0 2 0 R", states.GetStateReferences(out last));
        Assert.Equal(2, last);
    }

    [Fact]
    public void EmptyCollectionWritesNoResources()
    {
        var doc = new C1PdfDocumentBase();
        new GraphicsStateCollection(doc).WriteResources();
        Assert.Equal("", doc.ToString());
    }
}
