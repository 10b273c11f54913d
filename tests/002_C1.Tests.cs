/*
 * Drives the FlexViewer pane in a real WinForms form, along with some of its inner classes on
 * their own. Build skips the licensed constructor, runs the pieces that constructor would run,
 * hosts the pane in a shown form and pumps messages. Helpers reach private fields and protected
 * handlers by reflection. Mouse turns a point given in page units on the first page into client
 * coordinates before calling a handler, so clicks go through the pane's own input code. Searches
 * and status changes finish later, so tests poll with Pump, and each pane test disposes its form
 * through Close. The last tests check the layout grid, scroll bar, zoom limits and theme brushes
 * without a pane.
 */
extern alias flexviewer;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using C1.Util.DX;
using C1.Util.DX.Direct2D;
using C1.Win.Document;
using flexviewer::C1.Win.DxToolkit;
using flexviewer::C1.Win.FlexViewer;
using Xunit;
using CommandIds = flexviewer::CommandIds;
using FillerItem = flexviewer::FillerItem;
using GridLayoutEngine = flexviewer::GridLayoutEngine;
using LayoutItem = flexviewer::LayoutItem;
using MouseActions = flexviewer::MouseActions;
using MouseArgs = flexviewer::MouseArgs;
using MultilineTextEditor = flexviewer::MultilineTextEditor;
using OutlineController = flexviewer::OutlineController;
using OutlineNodeItem = flexviewer::OutlineNodeItem;
using PageRenderer = flexviewer::PageRenderer;
using PanelStateBase = flexviewer::PanelStateBase;
using TextSelectionTool = flexviewer::TextSelectionTool;
using ThumbnailList = flexviewer::ThumbnailList;
using TwoColorLinearThemeBrush = flexviewer::TwoColorLinearThemeBrush;
using VerticalLayout = flexviewer::VerticalLayout;

public class FlexViewerTests
{
    /// <summary>
    /// Instance members of any visibility, so private fields such as outlineItems and protected
    /// handlers such as OnMouseDown can be reached.
    /// </summary>
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

    // Chapters of one-line paragraphs (three pages), a link in chapter 1 to chapter 3, a parameter in the title.
    static C1DocumentSource Document()
    {
        // Bookmarks c1 to c3 mark the chapter headings, the link targets c3, and the title's
        // {Author} is filled from the Author parameter, giving "Guide by Ann".
        var doc = new C1DocumentSource { DocumentName = "Guide" };
        doc.Parameters.Add(new Parameter("Author", ParameterType.String) { Value = "Ann" });
        doc.Paragraphs.Add(new DocumentParagraph("Guide by {Author}", 0));
        for (int c = 1; c <= 3; c++)
        {
            doc.Paragraphs.Add(new DocumentParagraph("Chapter " + c, 0) { Bookmark = "c" + c });
            if (c == 1)
                doc.Paragraphs.Add(new DocumentParagraph("Go to chapter three") { Hyperlink = new C1Hyperlink(new C1LinkTarget("c3"), "To chapter 3") });
            doc.Paragraphs.Add(new DocumentParagraph("Section " + c + ".1", 1));
            // Twenty-five body lines per chapter spread the document over several pages.
            for (int k = 0; k < 25; k++)
                doc.Paragraphs.Add(new DocumentParagraph("river stone forest meadow valley ridge lantern willow " + k));
        }
        return doc;
    }

    // The licensed constructor refuses in the test host (design host, no licence): the tests start
    // behind it, with what it builds (the render host, then the pane's state and views).
    static C1FlexViewerPane Build(C1DocumentSource doc)
    {
        // Creates the pane without running any constructor. It then runs DxControl's parameterless
        // constructor on that object and then InitializePane, in that order, so the base control
        // exists before the pane builds its state and views.
        var pane = (C1FlexViewerPane)FormatterServices.GetUninitializedObject(typeof(C1FlexViewerPane));
        typeof(DxControl).GetConstructor(Type.EmptyTypes).Invoke(pane, null);
        Call(pane, "InitializePane");
        pane.Dock = DockStyle.Fill;
        // The document is set before the form is shown; Pump then lets queued messages run before
        // EnsureLayout forces the layout at the form's size.
        var form = new Form { ClientSize = new Size(900, 700) };
        form.Controls.Add(pane);
        pane.DocumentSource = doc;
        form.Show();
        Pump(() => true);
        pane.EnsureLayout();
        return pane;
    }

    /// <summary>
    /// Picks the overload from the runtime types of the arguments, so a null argument fails already
    /// in GetType.
    /// </summary>
    static object Call(object o, string name, params object[] args) =>
        o.GetType().GetMethod(name, Any, null, Array.ConvertAll(args, a => a.GetType()), null).Invoke(o, args);

    /// <summary>
    /// Reads a field declared on C1FlexViewerPane whatever object is passed; a wrong name makes
    /// GetField return null, which ends in a NullReferenceException.
    /// </summary>
    static T F<T>(object o, string name) => (T)typeof(C1FlexViewerPane).GetField(name, Any).GetValue(o);

    /// <summary>
    /// Runs the message loop up to 300 times with 10 ms sleeps (about 3 s) and checks done only
    /// from the fourth pass; e.g. Pump(() =&gt; true) returns after four DoEvents calls. On timeout
    /// it just returns, so the assertion that follows reports the failure.
    /// </summary>
    static void Pump(Func<bool> done)
    {
        for (int i = 0; i < 300; i++)
        {
            Application.DoEvents();
            if (i > 2 && done())
                return;
            Thread.Sleep(10);
        }
    }

    /// <summary>
    /// Disposing the form disposes the pane and every other control on it.
    /// </summary>
    static void Close(Control c) => c.FindForm().Dispose();

    // A mouse event at a point of the first page (page units), through the host's event handling.
    static void Mouse(C1FlexViewerPane pane, string handler, MouseButtons button, int clicks, float pageX, float pageY)
    {
        // Page units are scaled by the renderer's Scale and offset by the page's bounds in the
        // pane; e.g. a page at left 20 with Scale 1.5 turns pageX 80 into client x 20 + 120 = 140.
        // The protected Control handler is invoked by name, so the pane's overrides run.
        var renderer = F<List<OutlineItem>>(pane, "outlineItems")[0].Renderer;
        Assert.True(pane.TryGetItemBounds(renderer, false, out RectF r));
        var e = new MouseEventArgs(button, clicks, (int)(r.Left + pageX * renderer.Scale), (int)(r.Top + pageY * renderer.Scale), 0);
        typeof(Control).GetMethod(handler, Any).Invoke(pane, new object[] { e });
    }

    static void Click(C1FlexViewerPane pane, MouseButtons button, int clicks, float x, float y)
    {
        // The move comes first, as with real input, so hover handling has run for the point before
        // the button goes down and up.
        Mouse(pane, "OnMouseMove", MouseButtons.None, 0, x, y);
        Mouse(pane, "OnMouseDown", button, clicks, x, y);
        Mouse(pane, "OnMouseUp", button, clicks, x, y);
    }

    // The first point of the first page where the document has a link.
    static PointF LinkPoint(C1FlexViewerPane pane)
    {
        // Scans down the line x = 80 from y = 72 in steps of 2 page units for the first hit
        // carrying a hyperlink, and throws if none lies above y = 400.
        var page = F<List<OutlineItem>>(pane, "outlineItems")[0];
        for (float y = 72; y < 400; y += 2)
            if (page.HitTest(80, y)?.Hyperlink != null)
                return new PointF(80, y);
        throw new InvalidOperationException("no link");
    }

    /// <summary>
    /// ThemeChanged reads a theme through HasValue and GetColor; a path not in Colors reports no
    /// value.
    /// </summary>
    class Theme
    {
        public Dictionary<string, Color> Colors = new Dictionary<string, Color>();
        public bool HasValue(string path) => Colors.ContainsKey(path);
        public Color GetColor(string path) => Colors[path];
    }

    [Fact]
    public void ZoomModesLayoutsAndRotationChangeHowThePagesAreShown()
    {
        var pane = Build(Document());
        // Page width mode is expected to make the renderer 20 units, scaled by the zoom, wider
        // than the scroll controller.
        var view = F<FillerItem>(pane, "pageRenderer");
        var tool = F<TextSelectionTool>(pane, "scrollController");
        pane.ZoomMode = FlexViewerZoomMode.PageWidth;
        pane.EnsureLayout();
        Assert.Equal(view.RectWidth, tool.RectWidth + 20 * pane.ZoomFactor, 0);
        pane.ZoomMode = FlexViewerZoomMode.ActualSize;
        pane.EnsureLayout();
        Assert.Equal(1f, pane.ZoomFactor);
        // Zooming in by hand leaves the fit mode for Custom.
        Assert.True(pane.DoZoomIn());
        Assert.Equal(FlexViewerZoomMode.Custom, pane.ZoomMode);
        pane.Continuous = false;
        pane.PageColumns = 2;
        pane.EnsureLayout();
        // Without continuous scrolling, two columns put up to two pages in a set, so the count
        // rounds up; e.g. 3 pages give (3 - 1) / 2 + 1 = 2 sets, and the first set shows two
        // items.
        Assert.Equal((pane.PageCount - 1) / 2 + 1, pane.PageSetCount);
        Assert.Equal(2, tool.Items.Count);
        pane.RotateView = FlexViewerRotateView.Rotation90Clockwise;
        // After a 90-degree rotation the page's renderer is expected to be 1056 wide and 816 high.
        var renderer = (PageRenderer)((PanelStateBase)tool.Items[0]).Content;
        Assert.Equal(1056f, renderer.Width);
        Assert.Equal(816f, renderer.Height);
        Close(pane);
    }

    [Fact]
    public void OutlineNodesLinksAndHistoryMoveBetweenPages()
    {
        var doc = Document();
        var pane = Build(doc);
        // Page of the chapter 3 bookmark, found through the document; both the outline node and
        // the link must land there.
        int chapter3 = doc.GetLinkTargetPosition(new C1LinkTarget("c3")).PageIndex;
        pane.NavigateToOutlineNode(doc.Document.Outlines[3]);
        Assert.Equal(chapter3, pane.PageIndex);
        // Navigating to the node records history, so Backward returns to page 0 and then offers
        // Forward; following the link afterwards starts a new path, which drops that forward
        // entry.
        Assert.True(pane.HasBackwardHistory);
        pane.NavigateBackward();
        Assert.Equal(0, pane.PageIndex);
        Assert.True(pane.HasForwardHistory);
        var link = LinkPoint(pane);
        Click(pane, MouseButtons.Left, 1, link.X, link.Y);
        Assert.Equal(chapter3, pane.PageIndex);
        Assert.False(pane.HasForwardHistory);
        Close(pane);
    }

    [Fact]
    public void SearchFindsTheMatchesInTurnAndSelectionGivesTheText()
    {
        var pane = Build(Document());
        // In select mode a click at the title and then a double click at the same point select the
        // word under it, the title's first word.
        pane.SelectMouseMode = true;
        Click(pane, MouseButtons.Left, 1, 80, 82);
        Mouse(pane, "OnMouseDown", MouseButtons.Left, 2, 80, 82);
        Assert.Equal("Guide", pane.GetSelectionAsText());
        pane.SelectAll();
        // The selected text has the parameter already applied and CRLF between paragraphs.
        Assert.StartsWith("Guide by Ann\r\nChapter 1", pane.GetSelectionAsText());
        // Search runs asynchronously, so the test polls until a found position appears, and again
        // until SearchNext moves it; the next match must be on the same page or a later one.
        pane.SearchText("willow 3", true, false, false);
        var search = pane.TextSearchManager;
        Pump(() => search.ActiveFoundPosition != null);
        Assert.True(pane.SearchStarted);
        var first = search.ActiveFoundPosition;
        pane.SearchNext();
        Pump(() => search.ActiveFoundPosition != first);
        Assert.True(search.ActiveFoundPosition.GetPage().PageIndex >= first.GetPage().PageIndex);
        Close(pane);
    }

    [Fact]
    public void OutlineThumbnailAndParameterPanelsShowAndApplyTheirContent()
    {
        var pane = Build(Document());
        pane.ShowOutlines = true;
        Assert.True(pane.OutlinePanelVisible);
        // The seven outline entries are the title, three chapters and three sections; thumbnails
        // get one item per page.
        Assert.Equal(7, F<OutlineController>(pane, "highlightManager").Items.Count);
        pane.ShowThumbnails = true;
        Assert.True(pane.ThumbViewActive);
        Assert.Equal(pane.PageCount, F<ThumbnailList>(pane, "thumbScroller").Items.Count);
        pane.ShowThumbnails = false;
        pane.ShowParameters = true;
        Assert.True(pane.ParamPanelVisible);
        // Bob is typed into the first editor's private input box; after TryApplyParameters the
        // regenerated title reads "Guide by Bob".
        var editor = F<List<ParameterEditor>>(pane, "parameterEditors")[0];
        ((C1.Win.InputPanel.InputTextBox)editor.GetType().GetField("input", Any).GetValue(editor)).Text = "Bob";
        Call(pane, "TryApplyParameters");
        pane.SelectAll();
        Assert.StartsWith("Guide by Bob", pane.GetSelectionAsText());
        Close(pane);
    }

    [Fact]
    public void ThemesEventsAndOutputFollowThePaneState()
    {
        var pane = Build(Document());
        var theme = new Theme();
        theme.Colors[@"C1FlexViewer\Preview\PageAreaBackColor"] = Color.FromArgb(40, 40, 40);
        // A theme colour sets both PageAreaBackColor and the page renderer's background;
        // ThemeChanged(null) is then expected to leave a value that is not serialized.
        pane.ThemeChanged(theme);
        Assert.Equal(Color.FromArgb(40, 40, 40), pane.PageAreaBackColor);
        Assert.Equal(Color.FromArgb(40, 40, 40), F<FillerItem>(pane, "pageRenderer").BackgroundColor.ToColor());
        pane.ThemeChanged(null);
        Assert.False(pane.ShouldSerializePageAreaBackColor());
        var events = new List<string>();
        // Setting Cancel stops the link from navigating, so the page stays at 0 after the click;
        // the right click raises ContextMenuPopup with FromKeyboard false.
        pane.HyperlinkClicked += (s, e) => { events.Add("link " + e.Hyperlink.StatusText); e.Cancel = true; };
        pane.ContextMenuPopup += (s, e) => events.Add("menu " + e.FromKeyboard);
        var link = LinkPoint(pane);
        Click(pane, MouseButtons.Left, 1, link.X, link.Y);
        Click(pane, MouseButtons.Right, 1, link.X, link.Y);
        Assert.Equal(new[] { "link To chapter 3", "menu False" }, events);
        Assert.Equal(0, pane.PageIndex);
        // With no document, Print is expected to give false and XPS export to report Unknown.
        var empty = Build(null);
        Assert.False(empty.Print());
        Assert.Equal(FlexViewerXpsType.Unknown, empty.ExportToXps(new MemoryStream()));
        Close(pane);
        Close(empty);
    }

    [Fact]
    public void RibbonElementsChangeTheirButtonsAndResetToTheDefaults()
    {
        var pane = Build(Document());
        var form = pane.FindForm();
        // ContextMenuElements entries drive the viewer's ribbon buttons. A Text that is set is
        // serialized until ResetText restores the default. Visible and Enabled are copied to the
        // button. ShowInQat adds the button to the Qat items and, when turned off, leaves it in
        // the first tab's second group.
        var viewer = new C1FlexViewer(pane) { Dock = DockStyle.Fill };
        form.Controls.Add(viewer);
        var zoomIn = viewer.ContextMenuElements.ZoomIn;
        zoomIn.Text = "Bigger";
        Assert.Equal("Bigger", viewer._btnZoomIn.Text);
        Assert.True(zoomIn.ShouldSerializeText());
        zoomIn.ResetText();
        Assert.Equal("Zoom In", viewer._btnZoomIn.Text);
        zoomIn.Visible = false;
        Assert.False(viewer._btnZoomIn.Visible);
        zoomIn.ShowInQat = true;
        Assert.True(viewer._aalToolBar.Qat.Items.Contains(viewer._btnZoomIn));
        zoomIn.ShowInQat = false;
        Assert.False(zoomIn.ShowInQat);
        Assert.Contains(viewer._btnZoomIn, viewer._aalToolBar.Tabs[0].Groups[1].Items.Cast<object>());
        // Copy starts disabled because nothing is selected; SelectAll enables the button, and
        // setting Enabled false on the element then overrides that.
        Assert.False(viewer.ContextMenuElements.CopyText.Enabled);
        pane.SelectAll();
        Assert.True(viewer._btnCopyText.Enabled);
        viewer.ContextMenuElements.CopyText.Enabled = false;
        Assert.False(viewer._btnCopyText.Enabled);
        var label = new C1.Win.Ribbon.RibbonLabel("Zoom");
        new LabelActionElement(viewer, label, FlexViewerAction.ZoomIn).Text = "Zoom level";
        Assert.Equal("Zoom level", label.Text);
        Close(pane);
    }

    [Fact]
    public void CtrlCCopiesTheSelection()
    {
        var pane = Build(Document());
        F<TextSelectionTool>(pane, "scrollController").TryActivate();
        // The command id is the Keys value for Ctrl+C cast to CommandIds; it is refused while
        // nothing is selected, and once text is selected it puts that text on the clipboard.
        var ctrlC = (CommandIds)(int)(Keys.Control | Keys.C);
        Assert.False(pane.ExecuteCommand(ctrlC));
        pane.SelectAll();
        Assert.True(pane.ExecuteCommand(ctrlC));
        Assert.Equal(pane.GetSelectionAsText(), Clipboard.GetText());
        Close(pane);
    }

    [Fact]
    public void PageSetupGivesTheMarginsBackWhenNothingIsChanged()
    {
        // Mono's page settings need an installed printer (README: a PDF printer with CUPS).
        if (PrinterSettings.InstalledPrinters.Count == 0)
            return;
        // The German culture is set before the pane is built and put back after the dialog.
        // Margins are in hundredths of an inch, so a top margin of 500 leaves less room per page
        // and the page count grows.
        var culture = Thread.CurrentThread.CurrentCulture;
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        var pane = Build(Document());
        int left = pane.PageSettings.Margins.Left, pages = pane.PageCount;
        var settings = pane.PageSettings;
        settings.Margins.Top = 500;
        pane.PageSettings = settings;
        Pump(() => pane.PageCount > pages);
        Assert.True(pane.PageCount > pages);
        // PageSetup shows a modal dialog, so a timer ticks on the UI thread after 300 ms and
        // clicks the accept button of the last opened form, which is that dialog.
        var ok = new System.Windows.Forms.Timer { Interval = 300 };
        ok.Tick += (s, e) => { ok.Stop(); Application.OpenForms[Application.OpenForms.Count - 1].AcceptButton.PerformClick(); };
        ok.Start();
        Assert.True(pane.PageSetup());
        Thread.CurrentThread.CurrentCulture = culture;
        // Mono's dialog shows whole millimetres: 0.75 in is 19 mm, read back as 0.74 in; 5 in is 127 mm.
        Assert.InRange(pane.PageSettings.Margins.Left, left - 1, left);
        Assert.Equal(500, pane.PageSettings.Margins.Top);
        Close(pane);
    }

    [Fact]
    public void GridSharesWhatFixedTracksLeaveByStarWeights()
    {
        // Sizes of 50 are fixed and negative sizes are star weights. The 450 less 50 leaves 400,
        // shared 1:3 as 100 and 300, and the third track starts at 50 + 100 = 150.
        var grid = new GridLayoutEngine();
        var items = new[] { new LayoutItem { Height = 10 }, new LayoutItem { Height = 10 }, new LayoutItem { Height = 10 } };
        for (int i = 0; i < 3; i++)
            grid.SetCell(items[i], 0, i);
        grid.SetRowSize(0, 50f);
        grid.SetRowSize(1, -1f);
        grid.SetRowSize(2, -3f);
        float w = 450f, h = 0f;
        grid.ScaleSize(ref w, ref h, 1f);
        Assert.Equal(new[] { 50f, 100f, 300f }, Array.ConvertAll(items, i => i.RectWidth));
        Assert.Equal(150f, items[2].RectLeft);
    }

    [Fact]
    public void FacingPagesStartWithTheFirstPageAloneThenShowPairs()
    {
        var pane = Build(Document());
        pane.Continuous = false;
        pane.FacingPages = true;
        // The first page stands alone, then pages pair up, giving PageCount / 2 + 1 sets; e.g. 3
        // pages give the sets {1} and {2, 3}, so set 0 holds one item and set 1 holds two.
        Assert.Equal(pane.PageCount / 2 + 1, pane.PageSetCount);
        Assert.Single(F<TextSelectionTool>(pane, "scrollController").Items);
        pane.PageSetIndex = 1;
        Assert.Equal(2, F<TextSelectionTool>(pane, "scrollController").Items.Count);
        Close(pane);
    }

    [Fact]
    public void OutlineKeysSkipCollapsedEntries()
    {
        var pane = Build(Document());
        pane.ShowOutlines = true;
        var outline = F<OutlineController>(pane, "highlightManager");
        // With the outline active, keys walk its list in document order (0 title, 1 chapter 1, 2
        // its section, 3 chapter 2); Space collapses chapter 1, so the next key skips the hidden
        // section and lands on 3.
        outline.TryActivate();
        Assert.True(pane.ExecuteCommand(CommandIds.ListFirstItem));
        Assert.True(pane.ExecuteCommand(CommandIds.ListNextItem));
        Assert.True(pane.ExecuteCommand(CommandIds.ButtonSpace));
        Assert.False(((OutlineNodeItem)outline.Items[1]).IsExpanded);
        Assert.True(pane.ExecuteCommand(CommandIds.ListNextItem));
        Assert.Equal(3, outline.SelectedIndex);
        Close(pane);
    }

    [Fact]
    public void FloatParametersAreReadAsDoubles()
    {
        // An integer given to a Float parameter comes back as a double. ParseParameterValue
        // returns through its out parameter, which reflection writes into the second slot of the
        // args array; under the German UI culture both 1.5 and the grouped 1.000,5 are expected to
        // parse.
        var editor = new MultilineTextEditor { ParameterModel = new Parameter("x", ParameterType.Float) };
        Assert.IsType<double>(editor.NormalizeValue(2));
        var ui = Thread.CurrentThread.CurrentUICulture;
        Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
        var pointLine = new object[] { "1.5", null };
        var groupedLine = new object[] { "1.000,5", null };
        try
        {
            typeof(MultilineTextEditor).GetMethod("ParseParameterValue", Any).Invoke(editor, pointLine);
            typeof(MultilineTextEditor).GetMethod("ParseParameterValue", Any).Invoke(editor, groupedLine);
        }
        finally
        {
            // Restored in finally so a failed parse cannot leave the German culture on the thread
            // for later tests.
            Thread.CurrentThread.CurrentUICulture = ui;
        }
        Assert.Equal(1.5, pointLine[1]);
        Assert.Equal(1000.5, groupedLine[1]);
    }

    [Fact]
    public void ScrollBarPagesOnTheTrackAndTellsTheNewValue()
    {
        // A track 200 high for values up to 1000 with a page of 100. A mouse down at y 150, below
        // the thumb at the top, pages forward by LargeChange to 100. The largest value is Maximum
        // - LargeChange, so 950 is held at 900.
        var bar = new VerticalLayout { Maximum = 1000, LargeChange = 100, Bounds = new RectF(0, 0, 16, 200) };
        float value = -1;
        bar.ScrollChanged += (s, e) => value = e.NewValue;
        bar.AccumulateOffset(new MouseArgs(MouseActions.MouseDown, 8, 150, 8, 150, true, false, true, 0));
        Assert.Equal(100f, value);
        bar.Value = 950;
        Assert.Equal(900f, bar.Value);
    }

    [Fact]
    public void ZoomStaysWithinItsLimits()
    {
        // ZoomTo clamps 5 to the maximum of 2 and still reports true; ZoomIn at the maximum
        // reports false, and a direct set below the minimum is raised to 0.5.
        var view = new FillerItem { MinZoomFactor = 0.5f, MaxZoomFactor = 2f };
        Assert.True(view.ZoomTo(5f));
        Assert.Equal(2f, view.ZoomFactor);
        Assert.False(view.ZoomIn(true));
        view.ZoomFactor = 0.1f;
        Assert.Equal(0.5f, view.ZoomFactor);
    }

    [Fact]
    public void ThemeBrushesRoundTripThroughTheirText()
    {
        // The properties named IsAngleScaled and Angle hold colours here. Serialize then TryParse
        // must give an equal brush, and text whose colour word is no colour is refused. A
        // multi-colour brush with no colours set still creates a brush.
        var brush = new TwoColorLinearThemeBrush { IsAngleScaled = Color.Red, Angle = Color.FromArgb(10, 20, 30) };
        Assert.True(flexviewer::ThemeBrush.TryParse(brush.Serialize(), out flexviewer::ThemeBrush copy));
        Assert.Equal(brush, copy);
        Assert.False(flexviewer::ThemeBrush.TryParse("ThemeSolidBrush nocolor", out copy));
        using (var unset = new flexviewer::MultiColorLinearThemeBrush().CreateBrush(new Rectangle(0, 0, 10, 10)))
            Assert.NotNull(unset);
    }

    [Fact]
    public void SearchWithoutMatchesSaysSo()
    {
        var pane = Build(Document());
        // With no match the search ends by itself: the status text becomes the NoMatchesFound
        // string, polled for because the search runs in the background, and SearchStarted is
        // false.
        pane.SearchText("absent", false, false, false);
        Pump(() => pane.StatusText == pane.MiscStrings.NoMatchesFound);
        Assert.Equal(pane.MiscStrings.NoMatchesFound, pane.StatusText);
        Assert.False(pane.SearchStarted);
        Close(pane);
    }

    [Fact]
    public void MissingParameterValuesShowTheParametersInsteadOfPages()
    {
        var doc = Document();
        // Without a value for Author the pane is expected to show no pages and to open the
        // parameter panel.
        doc.Parameters[0].Value = null;
        var pane = Build(doc);
        Assert.False(pane.HasPages);
        Assert.True(pane.HasParameters);
        Assert.True(pane.ParamPanelVisible);
        Close(pane);
    }

    /// <summary>
    /// Records each fragment a page draw asks about and returns no highlights, so the test gets
    /// real fragments to ask the pane about.
    /// </summary>
    class Fragments : IC1HighlightingManager
    {
        public List<RenderFragment> Seen = new List<RenderFragment>();
        public IList<C1FragmentHighlight> GetFragmentHighlight(RenderFragment fragment)
        {
            Seen.Add(fragment);
            return null;
        }
    }

    [Fact]
    public void SelectionIsHighlightedWithoutASearchManager()
    {
        var doc = Document();
        var pane = Build(doc);
        var seen = new Fragments();
        // Drawing page 0 into a small bitmap passes its fragments to seen; after SelectAll the
        // pane is asked about the first one.
        using (var bmp = new System.Drawing.Bitmap(10, 10))
        using (var g = Graphics.FromImage(bmp))
            doc.GetPage(0).Draw(new C1DXGraphics(new DeviceContext(g), null, null, null, null), new C1.Win.Interop.Point(), null, seen, DrawAttrs.Default);
        pane.SelectAll();
        // The private searchManager is cleared only for the call, so the selection highlight must
        // come from the pane itself; it is put back before asserting so Close runs on the pane as
        // built.
        var field = typeof(C1FlexViewerPane).GetField("searchManager", Any);
        var search = field.GetValue(pane);
        field.SetValue(pane, null);
        var highlights = ((IC1HighlightingManager)pane).GetFragmentHighlight(seen.Seen[0]);
        field.SetValue(pane, search);
        Assert.Single(highlights);
        Close(pane);
    }
}
