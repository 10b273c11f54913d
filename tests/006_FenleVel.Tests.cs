/*
 * Tests for the C1.FenleVel print-document library. The first group joins generated
 * C1PrintDocuments into a C1MultiDocument and checks page indexes, page numbering, anchors,
 * outlines, memory or disk storage, save and load, and hyperlinks. Other groups cover
 * EmbeddedFontCollection lookup and BuildFont parsing, and TableVectorGroup positions as table
 * rows are inserted and removed. The last groups test a SerializerBase subclass for formats, type
 * aliases and progress, and feed hand-made metafile records to MetafileHyperlinksHelper through
 * reflection. MakeDocument controls the page count so that page indexes can be predicted exactly.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using C1.FenleVel;
using Xunit;

public class FenleVelTests
{
    // A document of `pages` pages: a table whose rows are each taller than half a page (rows are
    // kept whole), then a line of text on the last page carrying the anchor.
    static C1PrintDocument MakeDocument(int pages, string anchor = null)
    {
        var doc = new C1PrintDocument();
        // A 2-inch page with 0.25-inch margins leaves 1.5 inches for content.
        doc.PageLayout.PageSettings.Height = new Unit(2, UnitTypeEnum.Inch);
        doc.PageLayout.PageSettings.TopMargin = new Unit(0.25, UnitTypeEnum.Inch);
        doc.PageLayout.PageSettings.BottomMargin = new Unit(0.25, UnitTypeEnum.Inch);
        var table = new RenderTable();
        for (int i = 0; i < pages; i++)
            table.Cells[i, 0].Text = "page " + (i + 1) + string.Join("\n", new string[7]);
        doc.Body.Children.Add(table);
        var last = new RenderText("end");
        if (anchor != null)
            last.Anchors.Add(new C1Anchor(anchor));
        doc.Body.Children.Add(last);
        doc.Generate();
        return doc;
    }

    static string TempFolder()
    {
        // A new GUID in the folder name keeps each test's storage apart from other tests.
        return Path.Combine(Path.GetTempPath(), "c1pd-tests-" + Guid.NewGuid().ToString("N"));
    }

    #region Job 1: multi-document

    [Fact]
    public void MultiDocumentItemsRunOnInPageIndexesNumbersAndAnchors_StoredInTempFiles()
    {
        var d1 = MakeDocument(3);
        // d2 carries an anchor on its last page and an outline entry that points to that anchor.
        var d2 = MakeDocument(4, "end");
        d2.Outlines.Add(new OutlineNode { Caption = "End", LinkTarget = new C1LinkTargetAnchor("end") });
        Assert.Equal(3, d1.Pages.Count);
        Assert.Equal(4, d2.Pages.Count);

        string folder = TempFolder();
        var md = new C1MultiDocument { StorageType = StorageType.Disk, StoragePath = folder };
        md.Items.Add(d1);
        md.Items.Add(d2);
        md.Generate();

        // The items run on: 3 + 4 = 7 pages. The second item covers indexes 3 through 6.
        Assert.Equal(7, md.PageCount);
        Assert.Equal(3, md.Items[1].FirstPageIndex);
        Assert.Equal(6, md.Items[1].LastPageIndex);
        var numbers = new List<int>();
        for (int i = 0; i < md.PageCount; i++)
        {
            int n;
            ResolvedPage page;
            md.GetPageInfo(i, out n, out page);
            numbers.Add(n);
        }
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7 }, numbers);

        // With Disk storage, each item's document is kept in a file inside StoragePath.
        string file = md.Items[1].FileNames[0];
        Assert.Equal(folder, Path.GetDirectoryName(file));
        Assert.True(File.Exists(file));

        C1AnchorInfo anchor = md.FindAnchor("end");
        // The anchor is on d2's fourth page (index 3), which becomes multi-document index 3 + 3 =
        // 6 and page number 7.
        Assert.Equal(6, anchor.DocumentLocation.PageIndex);
        Assert.Equal(7, anchor.DocumentLocation.PageNo);
        // MakeOutlines turns the anchor target into a document location at the shifted index.
        var target = (C1LinkTargetDocumentLocation)md.MakeOutlines()[0].LinkTarget;
        Assert.Equal(6, target.DocumentLocation.PageIndex);

        md.Items.Clear();
        // Clearing the items deletes their temporary files but leaves the folder, so the test
        // removes the folder itself.
        Assert.False(File.Exists(file));
        Directory.Delete(folder, true);
    }

    [Fact]
    public void PageNumberingChangeRestartsNumbersAtItsItem()
    {
        var md = new C1MultiDocument();
        md.Items.Add(MakeDocument(2));
        // PageNumberingChange(1) restarts numbering at the second item: 1, 2, then 1, 2, 3.
        md.Items.Add(MakeDocument(3)).PageNumberingChange = new PageNumberingChange(1);
        md.Generate();

        var numbers = new List<int>();
        for (int i = 0; i < md.PageCount; i++)
        {
            int n;
            ResolvedPage page;
            md.GetPageInfo(i, out n, out page);
            numbers.Add(n);
        }
        Assert.Equal(new[] { 1, 2, 1, 2, 3 }, numbers);
        Assert.Equal(2, md.Items[0].GetLastPageNumber());
        Assert.Equal(3, md.Items[1].GetLastPageNumber());

        // A restart two items further on also ends the first item's run.
        var three = new C1MultiDocument();
        three.Items.Add(MakeDocument(2));
        three.Items.Add(MakeDocument(1));
        three.Items.Add(MakeDocument(3)).PageNumberingChange = new PageNumberingChange(10);
        three.Generate();
        // GetLastPageNumber gives the last number of the numbering run the item belongs to. Items
        // 0 and 1 share a run numbered 1 to 3, so item 0 reports 3 rather than its own 2.
        Assert.Equal(3, three.Items[0].GetLastPageNumber());
    }

    [Fact]
    public void SwitchingStorageMovesStoredDocumentsBetweenMemoryAndTempFile()
    {
        string folder = TempFolder();
        var md = new C1MultiDocument { StoragePath = folder };
        C1MultiDocumentItem item = md.Items.Add(MakeDocument(2));
        // Memory storage is the default, so no file name is set.
        Assert.Null(item.FileNames[0]);

        // Switching to Disk writes the stored document to a file at once.
        md.StorageType = StorageType.Disk;
        string file = item.FileNames[0];
        Assert.True(File.Exists(file));

        // Switching back to Memory deletes the file and keeps the document, which still has its 2
        // pages.
        md.StorageType = StorageType.Memory;
        Assert.Null(item.FileNames[0]);
        Assert.False(File.Exists(file));
        Assert.Equal(2, ((C1PrintDocument)item.GetDocument()).Pages.Count);
        Directory.Delete(folder, true);
    }

    [Fact]
    public void SavedMultiDocumentLoadsItsStoredDocumentsBack()
    {
        var md = new C1MultiDocument();
        md.Items.Add(MakeDocument(2));
        md.Items.Add(MakeDocument(3, "a"));
        md.Generate();
        var ms = new MemoryStream();
        md.Save(ms);

        // Save leaves the stream at its end, so the stream is rewound before Load.
        ms.Position = 0;
        var loaded = new C1MultiDocument();
        loaded.Load(ms);
        Assert.Equal(2, loaded.Items.Count);
        // Page indexes are restored from the stream before Generate runs again.
        Assert.Equal(2, loaded.Items[1].FirstPageIndex);
        // Pages added while their item loads carry its own numbers; a watcher (the preview) is
        // told of them again with the run's numbers once generation ends.
        var numbers = new List<int>();
        loaded.PagesChanged += (s, e) =>
        {
            for (int i = e.FirstPageIndex; i < e.FirstPageIndex + e.PageCount; i++)
            {
                int n;
                ResolvedPage page;
                loaded.GetPageInfo(i, out n, out page);
                numbers.Add(n);
            }
        };
        loaded.Generate();
        Assert.Equal(5, loaded.PageCount);
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, numbers);
        // The anchor is on the last page of the second item: 2 + 2 = index 4.
        Assert.Equal(4, loaded.FindAnchor("a").DocumentLocation.PageIndex);
    }

    // The links of an item's page move to the multi-document's page indexes and keep their
    // hyperlink, whose status text the preview shows.
    [Fact]
    public void MultiDocumentPageLinksKeepTheirHyperlink()
    {
        var doc = new C1PrintDocument();
        var link = new RenderText("link");
        link.Hyperlink = new C1Hyperlink(new C1LinkTargetAnchor("end")) { StatusText = "Go to the end" };
        doc.Body.Children.Add(link);
        doc.Generate();
        var md = new C1MultiDocument();
        md.Items.Add(MakeDocument(2));
        md.Items.Add(doc);
        md.Generate();

        C1HyperlinkInfo info = md.GetPageHyperlinks(2, 96, 96)[0];
        // Page index 2 is the first page of the second item, because the first item has 2 pages.
        // The link area is re-indexed to 2.
        Assert.Equal(2, info.Areas[0].PageIndex);
        Assert.Equal("Go to the end", info.StatusText);
    }

    [Fact]
    public void OnlyPrintDocumentsCanBeItems()
    {
        var md = new C1MultiDocument();
        var item = new C1MultiDocumentItem();
        md.Items.Add(item);
        // Only print documents can be items: a string is rejected with a plain Exception, and the
        // item stays empty.
        Assert.Throws<Exception>(() => item.SetDocument("text"));
        Assert.True(item.IsEmpty);
    }

    #endregion

    #region Job 2: embedded fonts

    [Fact]
    public void EmbeddedFontsAreFoundByNameCharsetAndStyle_BuildFontParsesText()
    {
        var fonts = new EmbeddedFontCollection();
        using (var regular = new Font(FontFamily.GenericSansSerif, 10))
        {
            fonts.Add(regular);
            // FindFont matches the name, the GDI charset and the style.
            EmbeddedFont found = fonts.FindFont(regular.Name, regular.GdiCharSet, FontStyle.Regular);
            Assert.Same(fonts[0], found);
            // Even with charset int.MinValue and a different style, FindBestMatch returns the only
            // font of that name.
            Assert.Same(found, fonts.FindBestMatch(regular.Name, int.MinValue, FontStyle.Bold | FontStyle.Italic));
            Assert.Null(fonts.FindFont("No such font", regular.GdiCharSet, FontStyle.Regular));
            // Adding the same font a second time throws.
            Assert.Throws<Exception>(() => fonts.Add(regular));
            fonts.Remove(found);
            Assert.Equal(-1, fonts.IndexOf(found));
        }

        // BuildFont parses "family, size, style=..." text, and a "pt" size gives a Point unit.
        using (Font f = fonts.BuildFont("Arial, 10pt, style=Bold", null, null))
        {
            Assert.Equal(10f, f.Size);
            Assert.Equal(GraphicsUnit.Point, f.Unit);
            Assert.True(f.Bold);
        }
    }

    [Fact]
    public void BuildFontMapsUnitSuffixes_UnknownSuffixThrows_BlankTextGivesNoFont()
    {
        var fonts = new EmbeddedFontCollection();
        using (Font px = fonts.BuildFont("Arial, 12px", null, null))
        using (Font inch = fonts.BuildFont("Arial, 0.5in", null, null))
        using (Font mm = fonts.BuildFont("Arial, 4mm", null, null))
        {
            // Each unit suffix selects its GraphicsUnit and leaves the number as the size.
            Assert.Equal(new object[] { GraphicsUnit.Pixel, 12f }, new object[] { px.Unit, px.Size });
            Assert.Equal(new object[] { GraphicsUnit.Inch, 0.5f }, new object[] { inch.Unit, inch.Size });
            Assert.Equal(new object[] { GraphicsUnit.Millimeter, 4f }, new object[] { mm.Unit, mm.Size });
        }
        // "cm" is not an accepted suffix. Blank text gives no font rather than an error.
        Assert.Throws<Exception>(() => fonts.BuildFont("Arial, 10cm", null, null));
        Assert.Null(fonts.BuildFont("   ", null, null));
    }

    #endregion

    #region Job 3: table vector groups

    [Fact]
    public void TableGroupsFollowInsertedAndRemovedRows_LookupsByPosition()
    {
        var table = new RenderTable();
        // Setting a cell in row 9 makes the table 10 rows long. The indexer [position, count]
        // creates a group or returns the existing one.
        table.Cells[9, 0].Text = "last";
        TableVectorGroup header = table.RowGroups[0, 1];
        TableVectorGroup body = table.RowGroups[2, 3];
        header.PageHeader = true;

        // The header covers only row 0, so inserting two rows at 1 leaves it at 0 and moves the
        // body from 2 to 4.
        table.Rows.Insert(1, 2);
        Assert.Equal(0, header.Position);
        Assert.Equal(4, body.Position);
        Assert.Same(body, table.RowGroups.FindGroup(4, 3));
        // The body now covers rows 4 to 6, so row 5 finds only the body, and the bound is 4 + 3 =
        // 7.
        Assert.Equal(new object[] { body }, table.RowGroups.FindGroupsAtPos(5).ToArray());
        Assert.Equal(7, table.RowGroups.GetBound());

        // Removing row 5, which lies inside the body, shrinks the body to 2 rows and the table to
        // 10 + 2 - 1 = 11 rows.
        table.Rows.RemoveRange(5, 1);
        Assert.Equal(4, body.Position);
        Assert.Equal(2, body.Count);
        Assert.Same(header, table.RowGroups.GetPageHeader());
        Assert.Same(body, table.RowGroups[4, 2]);
        Assert.Equal(11, table.Rows.Count);
    }

    [Fact]
    public void OnlyOneGroupMayBeThePageHeaderOrTheColumnFooter()
    {
        var table = new RenderTable();
        TableVectorGroup first = table.RowGroups[0, 1];
        TableVectorGroup second = table.RowGroups[1, 1];
        first.PageHeader = true;
        // Setting the flag again on the group that already holds it is allowed; giving it to a
        // second group throws.
        first.PageHeader = true;
        Assert.Throws<Exception>(() => second.PageHeader = true);
        first.ColumnFooter = true;
        // Footer = Column is the same role as ColumnFooter, so it conflicts too.
        Assert.Throws<Exception>(() => second.Footer = TableFooterEnum.Column);

        first.PageHeader = false;
        // Once the first group gives up the role, Header = Page can make the second group the page
        // header.
        second.Header = TableHeaderEnum.Page;
        Assert.Same(second, table.RowGroups.GetPageHeader());
        // A group of zero rows is rejected with ArgumentException.
        Assert.Throws<ArgumentException>(() => table.RowGroups[3, 0]);
    }

    [Fact]
    public void RemovalCutsShrinksMovesOrDropsGroups()
    {
        var table = new RenderTable();
        // Setting a cell in row 19 gives the table 20 rows.
        table.Cells[19, 0].Text = "x";
        TableVectorGroup endsInside = table.RowGroups[1, 4];   // 1..4
        TableVectorGroup spans = table.RowGroups[2, 8];        // 2..9
        TableVectorGroup inside = table.RowGroups[4, 2];       // 4..5
        TableVectorGroup startsInside = table.RowGroups[5, 5]; // 5..9
        TableVectorGroup after = table.RowGroups[10, 2];

        // Removing rows 4 to 6: 1..4 loses row 4 and becomes 1..3; 2..9 loses three rows and
        // becomes 2..6. 4..5 is removed entirely; 5..9 keeps 7..9, which shift to 4..6. 10..11
        // moves up to 7..8.
        table.Rows.RemoveRange(4, 3); // rows 4..6

        Assert.Equal(new[] { 1, 3 }, new[] { endsInside.Position, endsInside.Count });
        Assert.Equal(new[] { 2, 5 }, new[] { spans.Position, spans.Count });
        Assert.Equal(new[] { 4, 3 }, new[] { startsInside.Position, startsInside.Count });
        Assert.Equal(new[] { 7, 2 }, new[] { after.Position, after.Count });
        Assert.Null(table.RowGroups.FindGroup(4, 2));
        Assert.DoesNotContain(inside, table.RowGroups.FindGroupsAtPos(4).ToArray());
    }

    [Fact]
    public void GroupIsLocatedOnThePageItsRowsWereLaidOutOn()
    {
        var doc = MakeDocument(3);
        var table = (RenderTable)doc.Body.Children[0];
        // Each row of MakeDocument fills a page of its own, so row 2 is laid out on page index 2,
        // page number 3.
        IDocumentLocation group = table.RowGroups[2, 1];
        var fragment = (RenderTableFragment)table.Fragments[2];

        Assert.Equal(2, group.PageIndex);
        Assert.Equal(3, group.PageNo);
        Assert.Equal(fragment.BoundsOnPage.Y, group.Location.Y);
        // The group's top comes from the fragment's position on the page, and its height from the
        // fragment's first row height.
        Assert.Equal(fragment._vectorsRowHt[0], group.Location.Height);
        // A group of a table that was never laid out reports page index -1.
        Assert.Equal(-1, ((IDocumentLocation)new RenderTable().RowGroups[0, 1]).PageIndex);
    }

    #endregion

    #region Job 4: serializer base

    /// <summary>
    /// Serializer stub: serializing calls CheckSerializeProgress once for each of the Objects and
    /// writes Format, a colon and the object. Deserializing returns Format, a colon and the stream
    /// text, so the format used in each direction can be seen in the result.
    /// </summary>
    class TextSerializer : SerializerBase
    {
        public string Written;
        public int Objects;
        protected override void InternalSerialize(Stream stream, object o)
        {
            for (int i = 0; i < Objects; i++)
                CheckSerializeProgress(i);
            byte[] b = Encoding.UTF8.GetBytes(Written = Format + ":" + o);
            stream.Write(b, 0, b.Length);
        }

        protected override object InternalDeserialize(Stream stream, object o, Type type)
        {
            return Format + ":" + new StreamReader(stream).ReadToEnd();
        }
    }

    [Fact]
    public void SerializerWritesAndReadsStringsStreamsAndFilesInTheFormatGiven_WithProgress()
    {
        var s = new TextSerializer { Objects = 50 };
        var progress = new List<double>();
        s.LongOperation += (o, e) => progress.Add(e.Complete);
        Assert.Equal("C1dx:x", s.SerializeToString("x", C1DocumentFormatEnum.C1dx));
        // With no ProgressMax set, the 50 progress checks end with a reported fraction of 0.5.
        Assert.Equal(0.5, progress[progress.Count - 1]);

        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".C1DB");
        // The .C1DB extension selects C1db whatever its case, as the written prefix shows.
        s.Serialize(file, "y");
        Assert.Equal("C1db:y", s.Written);
        // Reading back adds the format prefix a second time to the text already written.
        Assert.Equal("C1db:C1db:y", s.Deserialize(file, typeof(string)));
        File.Delete(file);
        Assert.Equal("C1d:C1d:z", s.DeserializeFromString("C1d:z", typeof(string)));

        // IsTypeAliasValid only checks; the alias counts as taken only after RegisterTypeAlias.
        // After that, id 3 rejects another type.
        Assert.True(s.IsTypeAliasValid(typeof(Font), "font", 3));
        s.RegisterTypeAlias(typeof(Font), "font", 3);
        Assert.False(s.IsTypeAliasValid(typeof(Brush), "brush", 3));
    }

    [Fact]
    public void FormatComesFromTheFileExtensionWhateverItsCase_ElseC1d()
    {
        Assert.Equal(C1DocumentFormatEnum.C1dx, SerializerBase.GetFormatFromFileName("a.c1dx"));
        Assert.Equal(C1DocumentFormatEnum.C1db, SerializerBase.GetFormatFromFileName("a.C1DB"));
        Assert.Equal(C1DocumentFormatEnum.C1d, SerializerBase.GetFormatFromFileName("a.txt"));
        Assert.Equal(C1DocumentFormatEnum.C1d, SerializerBase.GetFormatFromFileName(""));
    }

    [Fact]
    public void TypeAliasRegistryRejectsReusedAliasIdOrTypeButAllowsRepeatedIdZero()
    {
        var s = new TextSerializer();
        s.RegisterTypeAlias(typeof(Font), "font", 0);
        // Id 0 may be registered more than once.
        s.RegisterTypeAlias(typeof(Pen), "pen", 0);
        s.RegisterTypeAlias(typeof(Brush), "brush", 7);
        // A reused alias name, id or type each throw. The same id 7 is refused for a new type, but
        // id 8 is still free.
        Assert.Throws<Exception>(() => s.RegisterTypeAlias(typeof(Image), "font", 8));
        Assert.Throws<Exception>(() => s.RegisterTypeAlias(typeof(Image), "image", 7));
        Assert.Throws<Exception>(() => s.RegisterTypeAlias(typeof(Font), "other", 9));
        Assert.True(s.IsTypeAliasValid(typeof(Image), "image", 8));
    }

    [Fact]
    public void ProgressWithKnownTotalIsCountOverTotal_LimitedToListedTypes()
    {
        // Every progress check passes an int, so each check matches ProgressTypes. Only four
        // reports come out, each a count over ProgressMax 4, ending at 1.0, even though ten checks
        // are made.
        var s = new TextSerializer { Objects = 10, ProgressMax = 4, ProgressTypes = new[] { typeof(int) } };
        var progress = new List<double>();
        s.LongOperation += (o, e) => progress.Add(e.Complete);
        s.SerializeToString("x", C1DocumentFormatEnum.C1d);
        Assert.Equal(new[] { 0.25, 0.5, 0.75, 1.0 }, progress);

        progress.Clear();
        // With only string listed, the int checks no longer count, and nothing is reported.
        s.ProgressTypes = new[] { typeof(string) };
        s.SerializeToString("x", C1DocumentFormatEnum.C1d);
        Assert.Empty(progress);
    }

    #endregion

    #region Job 5: metafile hyperlinks

    // Mono has no Graphics.EnumerateMetafile, so the records a page metafile would hand over are
    // fed to the helper's record callback directly.
    static bool Feed(MetafileHyperlinksHelper helper, EmfPlusRecordType type, byte[] data)
    {
        // The record data is copied to unmanaged memory because the callback takes a pointer. The
        // memory is freed in finally even if the invoke throws.
        IntPtr p = Marshal.AllocHGlobal(data.Length);
        try
        {
            Marshal.Copy(data, 0, p, data.Length);
            // Calls the private instance callback with the record type, 0, the data length, the
            // data pointer and null, and returns its result.
            return (bool)typeof(MetafileHyperlinksHelper).GetMethod("EnumerateMetafileProc", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(helper, new object[] { type, 0, data.Length, p, null });
        }
        finally
        {
            Marshal.FreeHGlobal(p);
        }
    }

    /// <summary>
    /// Sets a private field of the helper by reflection, so a test can give it collections, a page
    /// index and scales without a real page.
    /// </summary>
    static void Set(MetafileHyperlinksHelper helper, string field, object value)
    {
        typeof(MetafileHyperlinksHelper).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(helper, value);
    }

    /// <summary>
    /// Builds a 76-byte text record with Left, Top, Right and Bottom written as four 32-bit
    /// integers at offsets 0, 4, 8 and 12. The other bytes stay zero.
    /// </summary>
    static byte[] TextRecord(Rectangle bounds)
    {
        var data = new byte[76];
        BitConverter.GetBytes(bounds.Left).CopyTo(data, 0);
        BitConverter.GetBytes(bounds.Top).CopyTo(data, 4);
        BitConverter.GetBytes(bounds.Right).CopyTo(data, 8);
        BitConverter.GetBytes(bounds.Bottom).CopyTo(data, 12);
        return data;
    }

    [Fact]
    public void MetafileCommentsGiveHyperlinksAnchorsAndOutlineEntriesOfThePage()
    {
        var helper = new MetafileHyperlinksHelper();
        var links = new C1HyperlinkInfoCollection();
        var anchors = new C1AnchorInfoCollection();
        var outlines = new List<EmfOutlineHeader>();
        Set(helper, "_hyperlinks", links);
        Set(helper, "_anchors", anchors);
        Set(helper, "_outlines", outlines);
        Set(helper, "_pageIndex", 2);
        // A scale of 1 keeps record coordinates unchanged in the link areas.
        Set(helper, "_emfPlusScaleX", 1f);
        Set(helper, "_emfPlusScaleY", 1f);

        // A link whose bounds come from the text drawn after it, then its end.
        Feed(helper, EmfPlusRecordType.Comment, EmfParsingUtils.MakeComment(EmfCommentType.BeginURI, Rectangle.Empty, "http://example.org/"));
        Feed(helper, EmfPlusRecordType.EmfExtTextOutW, TextRecord(new Rectangle(10, 20, 100, 15)));
        // A link is not added until its end comment arrives.
        Assert.Empty(links);
        Feed(helper, EmfPlusRecordType.Comment, EmfParsingUtils.MakeComment(EmfCommentType.EndHyperlink, Rectangle.Empty, ""));
        // An anchor with its own bounds and an outline entry.
        Feed(helper, EmfPlusRecordType.Comment, EmfParsingUtils.MakeComment(EmfCommentType.AnchorBegin, new Rectangle(5, 60, 50, 10), "top"));
        // The number before the first "|" becomes the level, and the rest of the text, "Part|one",
        // is kept whole.
        Feed(helper, EmfPlusRecordType.Comment, EmfParsingUtils.MakeComment(EmfCommentType.OutlineEntry, new Rectangle(5, 60, 50, 10), "2|Part|one"));

        C1HyperlinkInfo link = Assert.Single(links);
        Assert.Equal("http://example.org/", ((C1LinkTargetFile)link.LinkTarget).FileName);
        C1HyperlinkInfo.Area area = Assert.Single(link.Areas);
        Assert.Equal(2, area.PageIndex);
        // The link area is the drawn text's bounds, x 10 to 110 and y 20 to 35, so (50, 30) lies
        // inside it.
        Assert.True(area.Region.IsVisible(50, 30));
        C1AnchorInfo anchor = Assert.Single(anchors);
        Assert.Equal("top", anchor.Anchor.Name);
        // The anchor point is the top-left corner of its bounds.
        Assert.Equal(new PointD(5, 60), anchor.Point);
        EmfOutlineHeader entry = Assert.Single(outlines);
        Assert.Equal(new object[] { 2, 2, "Part|one" }, new object[] { entry.PageIdx, entry.Level, entry.Text });
    }

    [Fact]
    public void InternalLinkWithoutBoundsTakesTheNextTextsBoundsAndEndsThere()
    {
        var helper = new MetafileHyperlinksHelper();
        var links = new C1HyperlinkInfoCollection();
        Set(helper, "_hyperlinks", links);
        // A scale of 2 doubles every coordinate: text at (10, 10, 20, 5) gives an area of (20, 20,
        // 40, 10).
        Set(helper, "_emfPlusScaleX", 2f);
        Set(helper, "_emfPlusScaleY", 2f);

        Feed(helper, EmfPlusRecordType.Comment, EmfParsingUtils.MakeComment(EmfCommentType.BeginInternalHyperlink, Rectangle.Empty, "chapter"));
        Feed(helper, EmfPlusRecordType.EmfExtTextOutW, TextRecord(new Rectangle(10, 10, 20, 5)));
        // The internal link ended after the first text, so this text adds no second area.
        Feed(helper, EmfPlusRecordType.EmfExtTextOutW, TextRecord(new Rectangle(100, 100, 20, 5)));

        C1HyperlinkInfo link = Assert.Single(links);
        Assert.Equal("chapter", ((C1LinkTargetAnchor)link.LinkTarget).AnchorName);
        using (var b = new Bitmap(1, 1))
        using (Graphics g = Graphics.FromImage(b))
            Assert.Equal(new RectangleF(20, 20, 40, 10), Assert.Single(link.Areas).Region.GetBounds(g));
    }

    #endregion
}
