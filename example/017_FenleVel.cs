using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using C1.FenleVel;
using C1.Win.FenleVel;

namespace Example
{
    partial class MainForm
    {
        // Part 017: a print preview control showing a standard PrintDocument that prints five pages
        // of text; "Multi-document" shows part 006's multi-document (two documents, an outline, a
        // link to an anchor) instead, "Print document" goes back, "2 x 2 pages" switches the rows x
        // columns layout on and off (2 x 2 or 1 x 1 pages), and "Preview dialog" opens the preview
        // dialog on the print document.
        static Control Part017()
        {
            var preview = new C1PrintPreviewControl();
            PrintDocument printDocument = MakeTextPrintDocument();
            preview.Document = printDocument;

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            var toPrint = new Button { Text = "Print document", AutoSize = true };
            toPrint.Click += (s, e) => preview.Document = printDocument;
            var toMulti = new Button { Text = "Multi-document", AutoSize = true };
            toMulti.Click += (s, e) => preview.Document = MakeMultiDocument();
            var grid = new CheckBox { Text = "2 x 2 pages", AutoSize = true, Appearance = Appearance.Button };
            grid.CheckedChanged += (s, e) =>
            {
                int n = grid.Checked ? 2 : 1;
                preview.PreviewPane.Continuous = false;
                preview.PreviewPane.Rows = n;
                preview.PreviewPane.Cols = n;
            };
            var dialog = new Button { Text = "Preview dialog", AutoSize = true };
            dialog.Click += (s, e) =>
            {
                using (var d = new C1PrintPreviewDialog())
                {
                    d.Document = MakeTextPrintDocument();
                    d.ShowDialog();
                }
            };
            buttons.Controls.AddRange(new Control[] { toPrint, toMulti, grid, dialog });

            var panel = new Panel();
            preview.Dock = DockStyle.Fill;
            panel.Controls.Add(preview);
            panel.Controls.Add(buttons);
            return panel;
        }

        // Five pages: a heading and numbered lines of text on each.
        static PrintDocument MakeTextPrintDocument()
        {
            var doc = new PrintDocument { DocumentName = "Five pages" };
            int page = 0;
            doc.BeginPrint += (s, e) => page = 0;
            doc.PrintPage += (s, e) =>
            {
                page++;
                var r = e.MarginBounds;
                using (var title = new Font("Arial", 20, FontStyle.Bold))
                using (var body = new Font("Arial", 11))
                {
                    e.Graphics.DrawString("Chapter " + page, title, Brushes.Black, r.Left, r.Top);
                    for (int i = 1; i <= 30; i++)
                        e.Graphics.DrawString("Page " + page + ", line " + i + ": the quick brown fox jumps over the lazy dog.",
                            body, Brushes.Black, r.Left, r.Top + 50 + i * 22);
                }
                e.HasMorePages = page < 5;
            };
            return doc;
        }

        // Two generated documents in one multi-document; the first has an outline entry (to its
        // first line) and a link to an anchor in the second.
        static C1MultiDocument MakeMultiDocument()
        {
            var first = new C1PrintDocument();
            var link = new RenderText("Go to the anchor in part two");
            link.Hyperlink = new C1Hyperlink(new C1LinkTargetAnchor("two")) { StatusText = "Jump to part two" };
            var start = new RenderText("Part one");
            start.Anchors.Add(new C1Anchor("one"));
            first.Body.Children.Add(start);
            first.Body.Children.Add(link);
            first.Outlines.Add(new OutlineNode { Caption = "Part one", LinkTarget = new C1LinkTargetAnchor("one") });
            var second = new C1PrintDocument();
            var target = new RenderText("Part two (anchor)");
            target.Anchors.Add(new C1Anchor("two"));
            second.Body.Children.Add(target);
            for (int i = 1; i <= 80; i++)
                second.Body.Children.Add(new RenderText("Line " + i + " of part two."));
            first.Generate();
            second.Generate();
            var md = new C1MultiDocument();
            md.Items.Add(first);
            md.Items.Add(second);
            md.Generate();
            return md;
        }
    }
}
