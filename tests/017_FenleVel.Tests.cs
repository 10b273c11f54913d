using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using C1.FenleVel;
using C1.Win.FenleVel;
using Xunit;

// Part 017: the preview's jobs on the classes the pane and the preview control build behind their
// licence check (the pane asks for a licence in its constructors, which tests never get): the page
// list, the key map, the history storage, the tool strip wiring, the file actions, the text layout
// of page metafiles and the dialog that part 020 loads by name.
namespace Part017
{
    public class PreviewTests
    {
        static List<PagesChangeEventArgs> Watch(PreviewPages pages, List<string> log)
        {
            var changed = new List<PagesChangeEventArgs>();
            pages.PagesChanging += (s, e) => log.Add("changing " + e.PagesChangeType);
            pages.PagesChanged += (s, e) => { log.Add("changed " + e.PagesChangeType); changed.Add(e); };
            return changed;
        }

        // Job 1: the pane lays out its page list anew once per batch of changes (an append batch
        // extends the grid), and once per single change outside a batch.
        [Fact]
        public void Pages_AnnounceABatchOnceAndSingleChangesWithTheirIndex()
        {
            var pages = new PreviewPages();
            var log = new List<string>();
            var changed = Watch(pages, log);
            pages.BeginUpdate(true);
            for (int i = 0; i < 3; i++)
                pages.Add(new PreviewPageSimple(new Bitmap(10, 10)));
            pages.EndUpdate();
            Assert.Equal(new[] { "changing PageAppended", "changed PageAppended" }, log);
            Assert.Equal(3, pages.Count);

            pages.RemoveAt(1);
            Assert.Equal(PagesChangeTypeEnum.PageDeleted, changed[1].PagesChangeType);
            Assert.Equal(1, changed[1].OldIndex);
            pages.Clear();
            Assert.True(pages.IsEmpty);
            Assert.Equal(PagesChangeTypeEnum.Reset, changed[2].PagesChangeType);
        }

        // Nested batches announce only at the outermost end; a plain batch is a reset.
        [Fact]
        public void Pages_NestedBatchesAnnounceOnlyAtTheOuterEnd()
        {
            var pages = new PreviewPages();
            var log = new List<string>();
            Watch(pages, log);
            pages.BeginUpdate();
            pages.SuspendRefresh(true);
            pages.Add(new PreviewPageSimple(new Bitmap(10, 10)));
            pages.ResumeRefresh();
            Assert.Equal(new[] { "changing Reset" }, log);
            pages.EndUpdate();
            Assert.Equal(new[] { "changing Reset", "changed Reset" }, log);
        }

        // A page of an image list follows the index it is given (the binding list handler renumbers
        // pages after an insert), and copies of the page images are what gets printed.
        [Fact]
        public void Pages_ExternalPageShowsTheListItemAtItsIndex()
        {
            var images = new ArrayList { new Bitmap(10, 20), new Bitmap(30, 40) };
            var page = new PreviewPageExternal(images, 0);
            Assert.Same(images[0], page.GetImage(false));
            page.Index = 1;
            Assert.Same(images[1], page.GetImage(false));
            page.Index = 2;
            Assert.Null(page.GetImage(false));

            var pages = new PreviewPages();
            pages.Add(new PreviewPageExternal(images, 1));
            var copies = pages.ClonePageImages();
            Assert.NotSame(images[1], copies[0]);
            Assert.Equal(new Size(30, 40), ((Image)copies[0]).Size);
        }

        // Job 1 (keyboard): a key runs the action bound to it in the topmost map that handles it.
        [Fact]
        public void Keys_TheTopMapIsAskedFirstAndUnhandledKeysFallThrough()
        {
            var log = new List<string>();
            var bottom = new KeyMap();
            bottom.AddHandler(Keys.PageDown, () => { log.Add("bottom PageDown"); return true; });
            bottom.AddHandler(Keys.Right, () => { log.Add("bottom Right"); return true; });
            var top = new KeyMap();
            top.AddHandler(Keys.Right, () => { log.Add("top Right"); return false; });
            top.AddHandler(Keys.PageDown, () => { log.Add("top PageDown"); return true; });
            var stack = new KeyMapStack();
            stack.Push(bottom);
            stack.Push(top);

            Assert.True(stack.HandleKey(Keys.PageDown));
            Assert.True(stack.HandleKey(Keys.Right));
            Assert.False(stack.HandleKey(Keys.Right | Keys.Shift));
            Assert.Equal(new[] { "top PageDown", "top Right", "bottom Right" }, log);
        }

        // Job 2 (history): a visited image document is stored in the records the image handlers
        // write (metafile flag, length, bytes) and comes back as its list of pages.
        [Fact]
        public void History_VisitedImageDocumentComesBackFromMemory()
        {
            var stream = new MemoryStream();
            foreach (var size in new[] { new Size(12, 7), new Size(5, 9) })
            {
                var ms = new MemoryStream();
                new Bitmap(size.Width, size.Height).Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                Utils.WriteInt(stream, (int)VisitedDocumentStorage.ImageSerializationType.Bitmap);
                Utils.WriteInt(stream, (int)ms.Length);
                stream.Write(ms.ToArray(), 0, (int)ms.Length);
            }
            var storage = new VisitedDocumentStorageImages { MemoryData = stream.ToArray() };
            var pages = (ArrayList)storage.CreateDocument();
            Assert.Equal(2, pages.Count);
            Assert.Equal(new Size(5, 9), ((Image)pages[1]).Size);
        }

        // Dropping a visited document (past the limit) deletes its temporary file.
        [Fact]
        public void History_RemovedVisitedDocumentDropsItsTemporaryFile()
        {
            string file = Path.GetTempFileName();
            var docs = (VisitedDocumentCollection)Activator.CreateInstance(typeof(VisitedDocumentCollection),
                BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { null }, null);
            var doc = new VisitedDocument { DocumentCaption = "Report", UserAction = HistorySavedActionsEnum.DocumentReflow };
            doc.Storage = new VisitedDocumentStorageImages { TempFile = file };
            docs.D_Add(doc);
            Assert.Equal(0, doc.Index);
            Assert.Equal("Report (DocumentReflow)", doc.GetFullDocumentCaption());
            docs.RemoveAt(0);
            Assert.False(File.Exists(file));
            Assert.Equal(-1, doc.Index);
        }

        // The pane as its constructor builds it once the licence check is behind it: the field
        // initializers and the panel run, the refused check throws, then the pane's own state.
        static FenleVelPane Pane()
        {
            var pane = (FenleVelPane)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(FenleVelPane));
            try
            {
                typeof(FenleVelPane).GetConstructor(Type.EmptyTypes).Invoke(pane, null);
                return pane;
            }
            catch (TargetInvocationException e) when (e.InnerException is System.ComponentModel.LicenseException)
            {
            }
            typeof(FenleVelPane).GetMethod("InitializeState", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pane, null);
            return pane;
        }

        // A document opened while opens are not recorded gets its visited document once they are
        // recorded again: only its own history entries move to it, those of earlier documents stay.
        [Fact]
        public void History_LateVisitedDocumentTakesOnlyItsOwnEntries()
        {
            var pane = Pane();
            pane.HistoryOptions.SavedActions |= HistorySavedActionsEnum.DocumentOpen;
            pane.Document = new List<Image> { new Bitmap(20, 30) };
            Assert.Equal(1, pane.VisitedDocuments.Count);
            VisitedDocument first = pane.VisitedDocuments[0];
            Assert.Same(first, pane.ViewHistory[pane.ViewHistory.Count - 1].VisitedDocument);
            int firstEntries = pane.ViewHistory.Count;

            pane.HistoryOptions.SavedActions &= ~HistorySavedActionsEnum.DocumentOpen;
            pane.Document = new List<Image> { new Bitmap(30, 20), new Bitmap(30, 20) };
            Assert.Null(pane.ViewHistory[pane.ViewHistory.Count - 1].VisitedDocument);
            pane.HistoryOptions.SavedActions |= HistorySavedActionsEnum.DocumentOpen;

            Assert.Equal(2, pane.VisitedDocuments.Count);
            VisitedDocument second = pane.VisitedDocuments[1];
            for (int i = 0; i < pane.ViewHistory.Count; i++)
                Assert.Same(i < firstEntries ? first : second, pane.ViewHistory[i].VisitedDocument);

            // With no document there is no open to record later, so going back past the next
            // document keeps it instead of loading an empty visited document.
            pane = Pane();
            pane.Document = null;
            pane.HistoryOptions.SavedActions |= HistorySavedActionsEnum.DocumentOpen;
            Assert.Equal(0, pane.VisitedDocuments.Count);
            pane.Document = new List<Image> { new Bitmap(20, 30) };
            pane.HistoryBack();
            Assert.Equal(0, pane.CurrentHistoryEntryIndex);
            Assert.Equal(1, pane.Pages.Count);
        }

        // Job 3: the tools integrator binds tool strip items by the action their tag names, and
        // hides the items of actions that are not available.
        [Fact]
        public void Toolbars_ItemsAreFoundByTheirTagAndHiddenWhenTheirActionIsOff()
        {
            var strip = new ToolStrip();
            var next = new ToolStripButton { Tag = "FenleVelActionEnum.GoNext" };
            var print = new ToolStripButton { Tag = "FenleVelActionEnum.Print" };
            strip.Items.AddRange(new ToolStripItem[] { next, print, new ToolStripButton { Tag = "other" } });
            var tools = new FenleVelToolsIntegrator();
            tools.AttachToolStrip(strip);

            Assert.Same(next, tools.ToolStripItemByAction(FenleVelActionEnum.GoNext));
            Assert.Same(print, tools.ToolStripItemByAction(FenleVelActionEnum.Print));
            Assert.Null(tools.ToolStripItemByAction(FenleVelActionEnum.ZoomIn));

            tools.AvailablePreviewActions = FenleVelActionFlags.All & ~FenleVelActionFlags.Navigation;
            Assert.False(next.Available);
            Assert.True(print.Available);
        }

        // The page count label keeps its own words: "of 12" is read back as the format "of {0}".
        [Fact]
        public void Toolbars_PageCountTextBecomesAFormat()
        {
            Assert.Equal("of {0}", Util.StringWithNumberToFmt("of 12"));
            Assert.Equal("{0} pages {{total}}", Util.StringWithNumberToFmt("3 pages {total}"));
            Assert.Equal("of {0}", Util.StringWithNumberToFmt("of {0}"));
            Assert.Equal(FenleVelActionEnum.None, FenleVelAction.ActionFromTag("FenleVelActionEnum.Nonsense"));
            Assert.Equal(FenleVelActionFlags.ZoomInTool, FenleVelAction.ActionFlags(FenleVelAction.ActionFromTag("FenleVelActionEnum.ZoomOutTool")));
        }

        // The pane tells margin operations apart by flags: hide/show (a click on the page gap),
        // resize (a drag on a ruler), and among the resizes the left and right ones (a vertical
        // line).
        [Fact]
        public void Margins_CursorOperationsAreToldApartByTheirFlags()
        {
            var hideShow = new[] { CursorOpEnum.HideMarginsAll, CursorOpEnum.HideMarginsHorz, CursorOpEnum.HideMarginsVert,
                CursorOpEnum.ShowMarginsAll, CursorOpEnum.ShowMarginsHorz, CursorOpEnum.ShowMarginsVert };
            var resize = new[] { CursorOpEnum.ResizeMarginLeft, CursorOpEnum.ResizeMarginRight, CursorOpEnum.ResizeMarginTop, CursorOpEnum.ResizeMarginBottom };
            foreach (var op in hideShow)
                Assert.Equal(CursorOpEnum.HideShowMargins, op & (CursorOpEnum.HideShowMargins | CursorOpEnum.ResizeMargins));
            foreach (var op in resize)
                Assert.Equal(CursorOpEnum.ResizeMargins, op & (CursorOpEnum.HideShowMargins | CursorOpEnum.ResizeMargins));
            Assert.Equal(new[] { true, true, false, false }, Array.ConvertAll(resize, op => (op & CursorOpEnum.ResizeMarginVert) != 0));
        }

        // The thumbnails' visible-area frame is drawn by the host's item paint: a new area or a
        // drag repaints the host, and the box follows the drag.
        [Fact]
        public void Thumbnails_FrameChangesRepaintTheHost()
        {
            var host = new Control();
            host.CreateControl();
            int repaints = 0;
            host.Invalidated += (s, e) => repaints++;
            var area = new Rectangle(10, 10, 20, 30);
            var navigator = new ThumbnailNavigator(host);
            navigator.UpdateVisibleArea += (s, e) => e.VisibleArea = area;
            navigator.Pan += (s, e) => area.Offset(e.Offset);

            navigator.Refresh(Point.Empty);
            Assert.NotEqual(0, repaints);
            int afterRefresh = repaints;
            navigator.BeginMouseOp(15, 15);
            Assert.Equal(ThumbnailNavigator.NavigatorOperation.Pan, navigator.OpInProgress);
            navigator.UpdateMouseOp(15, 25, new Rectangle(0, 0, 100, 100), host);
            Assert.True(repaints > afterRefresh);
            Assert.Equal(ThumbnailNavigator.NavigatorOperation.Pan, navigator.HitTest(new Point(15, 45)));
            navigator.EndMouseOp(15, 25, false, host);
            Assert.Equal(ThumbnailNavigator.NavigatorOperation.None, navigator.OpInProgress);

            // Dragging the zoom handle onto the box's own corner keeps the box at its least size.
            area = new Rectangle(40, 40, 24, 24);
            navigator.Refresh(Point.Empty);
            double zoom = 0;
            navigator.Zoom += (s, e) => zoom = e.ZoomQ;
            navigator.BeginMouseOp(63, 63);
            Assert.Equal(ThumbnailNavigator.NavigatorOperation.Zoom, navigator.OpInProgress);
            navigator.UpdateMouseOp(40, 40, new Rectangle(0, 0, 100, 100), host);
            navigator.EndMouseOp(40, 40, false, host);
            Assert.Equal(2.0, zoom);
        }

        // Job 4: a print-engine document saved through the file actions opens again.
        [Fact]
        public void Files_SavedDocumentOpensAgain()
        {
            var doc = new C1PrintDocument();
            for (int i = 0; i < 60; i++)
                doc.Body.Children.Add(new RenderText("Line " + i));
            doc.Generate();
            var actions = new FenleVelFileActions(doc, new ExportOptions());
            Assert.True(actions.CanSaveFile);
            Assert.False(new FenleVelFileActions(new System.Drawing.Printing.PrintDocument(), null).CanSaveFile);

            string file = Path.Combine(Path.GetTempPath(), "p017_" + Guid.NewGuid().ToString("N") + ".c1d");
            try
            {
                Assert.True(actions.FileSave(file, null, false));
                var opened = new FenleVelFileActions().FileOpen(file, false) as C1PrintDocument;
                Assert.NotNull(opened);
                Assert.Equal(doc.Pages.Count, opened.Pages.Count);
            }
            finally
            {
                File.Delete(file);
            }
        }

        // A file that is no document is reported, not opened.
        [Fact]
        public void Files_OpeningAFileThatIsNoDocumentThrows()
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, "not a document");
                Assert.ThrowsAny<Exception>(() => new FenleVelFileActions().FileOpen(file, false));
            }
            finally
            {
                File.Delete(file);
            }
        }

        // Job 5: a text record of a page metafile becomes a text region with its character cells,
        // which selection and search read.
        [Fact]
        public void Text_TextRecordBecomesARegionWithItsCells()
        {
            const string text = "Hello";
            int[] dx = { 7, 6, 3, 3, 8 };
            byte[] data = new byte[72 + 12 + 20];
            Action<int, int> put = (offset, value) => BitConverter.GetBytes(value).CopyTo(data, offset);
            put(0, 100); put(4, 200); put(8, 127); put(12, 215);         // bounds
            put(36, 5);                                                   // character count
            put(40, 72 + 8);                                              // string offset (record start)
            put(64, 84 + 8);                                              // cell widths offset
            System.Text.Encoding.Unicode.GetBytes(text).CopyTo(data, 72);
            for (int i = 0; i < dx.Length; i++)
                put(84 + 4 * i, dx[i]);

            var layout = new MetafileLayout(null, 96, 96);
            GCHandle h = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                typeof(MetafileLayout).GetMethod("Process_EXTTEXTOUTW", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(layout, new object[] { h.AddrOfPinnedObject(), data.Length });
            }
            finally
            {
                h.Free();
            }
            MetafileRegion region = layout.GetRegionFiltered(layout.RegionCount - 1, MetafileLayout.RegionKind.All);
            Assert.Equal(text, region.LinkName);
            Assert.Equal(Rectangle.FromLTRB(100, 200, 127, 215), region.Bounds);
            Assert.Equal(new Rectangle(113, 200, 3, 15), region.GetColumn(2));
            Assert.Equal(1, region.FindColumn(new Point(109, 205)));

            // Find next on a page with the word twice on a row goes on from the current match to
            // the second one instead of finding the first again.
            var row = new MetafileLayout(null, 96, 96);
            var list = (ArrayList)typeof(MetafileLayout).GetField("_list", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(row);
            list.Insert(0, new MetafileRegion(0, MetafileLayout.RegionKind.Primary, Rectangle.FromLTRB(100, 200, 127, 215), text, new[] { 0, 7, 13, 16, 19, 27 }));
            list.Insert(1, new MetafileRegion(1, MetafileLayout.RegionKind.Primary, Rectangle.FromLTRB(140, 200, 167, 215), text, new[] { 0, 7, 13, 16, 19, 27 }));
            for (int i = 0; i < list.Count; i++)
                ((MetafileRegion)list[i]).SetOrder(i);
            foreach (string scale in new[] { "_scaleX", "_scaleY" })
                typeof(MetafileLayout).GetField(scale, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(row, 1f);
            var pane = Pane();
            pane.Document = new List<Image> { new Bitmap(300, 300) };
            typeof(PreviewPageBase).GetField("_layout", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(pane.Pages[0], row);
            var selection = new PreviewSelection(pane);
            Assert.True(selection.FindNext(text, false, true, false, false));
            Assert.Equal(100, selection.GetHighlightRects(0)[0].X);
            Assert.True(selection.FindNext(text, true, true, false, false));
            Assert.Equal(140, selection.GetHighlightRects(0)[0].X);
        }

        // Copy puts the selection on the clipboard as HTML too: the header's offsets frame the
        // document and the fragment.
        [Fact]
        public void Text_ClipboardHtmlOffsetsFrameTheFragment()
        {
            string data = ClipboardFormatter.HtmlToClipboard("<html><body><p>Grüße</p></body></html>");
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(data);
            Func<string, int> offset = name => int.Parse(data.Substring(data.IndexOf(name + ":") + name.Length + 1, 10));
            string fragment = System.Text.Encoding.UTF8.GetString(bytes, offset("StartFragment"), offset("EndFragment") - offset("StartFragment"));
            Assert.Equal("<p>Grüße</p>", fragment);
            Assert.StartsWith("<html>", System.Text.Encoding.UTF8.GetString(bytes, offset("StartHTML"), 6));
            Assert.Equal(bytes.Length, offset("EndHTML"));

            // HTML is on by default, and a reset brings it back.
            var options = new CompatibilityOptions();
            Assert.True(options.ClipboardHtmlSupport);
            Assert.False(options.ShouldSerialize());
            options.ClipboardHtmlSupport = false;
            Assert.True(options.ShouldSerialize());
            options.Reset();
            Assert.True(options.ClipboardHtmlSupport);
        }

        // Job 6: part 020 finds the preview dialog by name in this assembly and sets its Document.
        // (Whether making it is refused depends on the licence code's per-process cache, so on
        // which test asked first: not checked here.)
        [Fact]
        public void Dialog_IsFoundByName()
        {
            Type type = Assembly.Load("C1.Win.PrintPreview.8").GetType("C1.Win.FenleVel.C1PrintPreviewDialog");
            Assert.NotNull(type);
            Assert.True(typeof(Form).IsAssignableFrom(type));
            Assert.True(type.GetProperty("Document").CanWrite);
        }
    }
}
