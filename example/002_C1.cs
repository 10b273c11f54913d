/*
 * Builds a control that hosts a flex viewer over a generated multi-chapter document, with a
 * toolbar above it and a status label below. The document source gets two parameters and a list of
 * paragraphs with outline levels, bookmarks and one internal link; the pane then displays it.
 * Toolbar buttons and toggles write the pane's properties directly. Two PropertyChanged handlers
 * carry the pane's state back into the status label, the page box and the thumbnails toggle. A
 * small dictionary-backed theme class supplies colours by key path.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.Document;
using C1.Win.FlexViewer;

namespace Example
{
    partial class MainForm
    {
        // Part 002: a flex viewer (ribbon of text and zoom actions over the pane) on a document made
        // here (chapters and sections of text: the outline, a link from chapter 1 to chapter 3, and two
        // parameters, the author and the date, shown in the text); the buttons above call the pane's
        // zoom mode, page, layout, search, panel, print, export and theme members and open the ribbon
        // elements in a property grid; the label below shows the pane's status.
        static Control Part002()
        {
            var doc = new C1DocumentSource { DocumentName = "Field guide" };
            doc.Parameters.Add(new Parameter("Author", ParameterType.String) { Prompt = "Author", Value = "Ann Lee" });
            doc.Parameters.Add(new Parameter("Date", ParameterType.Date) { Prompt = "Date", Value = new DateTime(2024, 5, 17) });
            string[] words = ("river stone forest meadow valley ridge lantern harbor orchard willow canyon glacier prairie " +
                "delta lagoon summit marsh thicket grove dune").Split(' ');
            var p = doc.Paragraphs;
            p.Add(new DocumentParagraph("Field guide", 0));
            // The braced names match the parameter names added above, so the text refers to the
            // Author and Date values.
            p.Add(new DocumentParagraph("Written by {Author} on {Date}. This guide walks through four regions."));
            for (int c = 1; c <= 4; c++)
            {
                // The index c * 3 picks words 3, 6, 9 and 12 of the 20 for chapters 1 to 4. The
                // bookmark "chapter" + c gives each chapter a name that links can target.
                p.Add(new DocumentParagraph("Chapter " + c + ": the " + words[c * 3] + " region", 0) { Bookmark = "chapter" + c });
                // Only chapter 1 gets a link, and its target "chapter3" matches the bookmark set
                // on chapter 3.
                if (c == 1)
                    p.Add(new DocumentParagraph("See chapter 3 for the glacier walk.") { Hyperlink = new C1Hyperlink(new C1LinkTarget("chapter3"), "Go to chapter 3") });
                for (int s = 1; s <= 3; s++)
                {
                    p.Add(new DocumentParagraph("Section " + c + "." + s, 1));
                    for (int k = 0; k < 4; k++)
                    {
                        var text = new List<string>();
                        for (int w = 0; w < 40; w++)
                            text.Add(words[(c * 7 + s * 5 + k * 3 + w * w) % words.Length]);
                        p.Add(new DocumentParagraph("The " + string.Join(" ", text) + "."));
                    }
                }
            }

            var viewer = new C1FlexViewer { Dock = DockStyle.Fill };
            var pane = viewer.Pane;
            pane.DocumentSource = doc;
            pane.ShowOutlines = true;

            var status = new Label { Dock = DockStyle.Bottom, Height = 20 };
            // PageIndex is zero-based, so one is added for display. The label only updates when
            // the pane raises PropertyChanged.
            pane.PropertyChanged += (s, e) => status.Text = pane.StatusText + "   page " + (pane.PageIndex + 1) + " of " + pane.PageCount + "   zoom " + pane.ZoomFactor.ToString("0.00");
            var bar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 58 };
            Action<string, Action> button = (text, act) =>
            {
                var b = new Button { Text = text, AutoSize = true };
                b.Click += (s, e) => act();
                bar.Controls.Add(b);
            };
            Func<string, Action<bool>, CheckBox> check = (text, act) =>
            {
                var b = new CheckBox { Text = text, AutoSize = true, Appearance = Appearance.Button };
                b.CheckedChanged += (s, e) => act(b.Checked);
                bar.Controls.Add(b);
                return b;
            };
            var zoom = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 100 };
            zoom.Items.AddRange(new object[] { FlexViewerZoomMode.ActualSize, FlexViewerZoomMode.PageWidth, FlexViewerZoomMode.WholePage });
            // Nothing is selected at first, so the pane keeps its own zoom mode until the user
            // picks an item.
            zoom.SelectedIndexChanged += (s, e) => pane.ZoomMode = (FlexViewerZoomMode)zoom.SelectedItem;
            bar.Controls.Add(zoom);
            // The page number: sets the pane's page and follows it.
            var page = new NumericUpDown { Minimum = 1, Width = 50 };
            // Stays true while the PropertyChanged handler below writes page.Value, so that write
            // does not feed back into pane.PageIndex.
            bool following = false;
            page.ValueChanged += (s, e) => { if (!following) pane.PageIndex = (int)page.Value - 1; };
            bar.Controls.Add(page);
            // Casts to int, adds one and wraps at 4, so the values cycle 0, 1, 2, 3 and then back
            // to 0.
            button("Rotate", () => pane.RotateView = (FlexViewerRotateView)(((int)pane.RotateView + 1) % 4));
            check("Single pages", on => pane.Continuous = !on);
            check("2 x 2 pages", on =>
            {
                pane.PageColumns = on ? 2 : 1;
                pane.PageRows = on ? 2 : 1;
            });
            check("Facing", on => pane.FacingPages = on);
            var find = new TextBox { Text = "glacier", Width = 80 };
            bar.Controls.Add(find);
            button("Find", () => pane.SearchText(find.Text, false, false, false));
            button("Previous", () => pane.SearchPrevious());
            // Kept so the PropertyChanged handler can reflect the pane's ShowThumbnails value.
            var thumbnails = check("Thumbnails", on => pane.ShowThumbnails = on);
            check("Parameters", on => pane.ShowParameters = on);
            button("Print", () => pane.Print());
            button("Page setup", () => pane.PageSetup());
            button("Export XPS", () => pane.ExportToXps(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "guide.xps")));
            // Unchecking passes null rather than a theme object.
            check("Dark theme", on => pane.ThemeChanged(on ? new FlexViewerTheme() : null));
            button("Ribbon elements", () =>
            {
                var grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = viewer.ContextMenuElements };
                var form = new Form { Text = "Ribbon elements", Width = 360, Height = 500 };
                form.Controls.Add(grid);
                form.Show(viewer.FindForm());
            });

            // Runs after the status handler above for every property change.
            pane.PropertyChanged += (s, e) =>
            {
                following = true;
                // Maximum never drops below 1 because Minimum is 1. It is set before Value,
                // because NumericUpDown rejects a Value outside its range. For example, PageCount
                // 0 gives Maximum 1 and Value 1.
                page.Maximum = Math.Max(1, pane.PageCount);
                page.Value = Math.Min(Math.Max(1, pane.PageIndex + 1), page.Maximum);
                following = false;
                // Setting Checked raises CheckedChanged, which writes the same value back to
                // pane.ShowThumbnails.
                thumbnails.Checked = pane.ShowThumbnails;
            };

            var host = new Panel();
            // The viewer is added first and docked last, so its Fill takes only the space left
            // after the bar and the status label are docked.
            host.Controls.Add(viewer);
            host.Controls.Add(bar);
            host.Controls.Add(status);
            return host;
        }

        // A theme: any object answering HasValue/GetColor by key, as the theme library's are.
        class FlexViewerTheme
        {
            /// <summary>
            /// Each key is a backslash-separated path naming a viewer or scrollbar element and one
            /// of its colours.
            /// </summary>
            readonly Dictionary<string, Color> colors = new Dictionary<string, Color>
            {
                { @"C1FlexViewer\Common\BackColor", Color.FromArgb(45, 45, 48) },
                { @"C1FlexViewer\Common\SplitterColor", Color.FromArgb(0, 122, 204) },
                { @"C1FlexViewer\Preview\PageAreaBackColor", Color.FromArgb(30, 30, 30) },
                { @"C1FlexViewer\Outlines\OutlineAreaBackColor", Color.FromArgb(37, 37, 38) },
                { @"C1FlexViewer\Outlines\OutlineForeColorNormal", Color.Gainsboro },
                { @"C1FlexViewer\Outlines\OutlineForeColorHot", Color.White },
                { @"C1FlexViewer\Outlines\OutlineBackColorHot", Color.FromArgb(62, 62, 66) },
                { @"C1FlexViewer\Thumbnails\ThumbAreaBackColor", Color.FromArgb(30, 30, 30) },
                { @"DxScrollBar\TrackColor", Color.FromArgb(62, 62, 66) },
                { @"DxScrollBar\ThumbColor", Color.FromArgb(104, 104, 104) },
            };

            public bool HasValue(string path) => colors.ContainsKey(path);

            /// <summary>
            /// Indexes the dictionary directly, so a key that is not in the table throws
            /// KeyNotFoundException. Callers must check HasValue first.
            /// </summary>
            public Color GetColor(string path) => colors[path];
        }
    }
}
