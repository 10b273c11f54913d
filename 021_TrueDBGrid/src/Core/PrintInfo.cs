// The grid's print settings and print entry points, the progress dialog and the owner-draw page
// area the print renderer uses (missing from the part; written from what GridPrintRenderer calls).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using C1.FenleVelClient;

namespace C1.Win.TrueDBGrid
{
    /// <summary>How the grid prints: page settings, headers and footers, row heights, wrapping, breaks.</summary>
    public class PrintInfo
    {
        public enum FillEmptyEnum { None, ExtendAll, ExtendLast }
        public enum GridLinesEnum { None, All }
        public enum MeasurementDeviceEnum { Screen, Printer }
        public enum PageBreaksEnum { ClipInArea, FitIntoArea, NoBreaks, OnSplit }
        public enum RowHeightEnum { LikeGrid, StretchToFit, StretchToMax }
        public enum WrapTextEnum { NoWrap, LikeColumn, Wrap }

        private readonly C1TrueDBGrid grid;
        private C1PrintProgress progress;

        internal PrintInfo(C1TrueDBGrid grid)
        {
            this.grid = grid;
            PageHeaderStyle = Style.CreateChild(null, grid.Style);
            PageFooterStyle = Style.CreateChild(null, grid.Style);
        }

        public PageSettings PageSettings { get; set; } = new PageSettings();

        /// <summary>The page margins, or the default ones when no printer can report them.</summary>
        internal Margins Margins
        {
            get
            {
                try
                {
                    return PageSettings.Margins;
                }
                catch (InvalidPrinterException)
                {
                    return new Margins();
                }
            }
        }
        public string PageHeader { get; set; } = string.Empty;
        public string PageFooter { get; set; } = string.Empty;

        public int PageHeaderHeight { get; set; }
        public int PageFooterHeight { get; set; }
        public Style PageHeaderStyle { get; }
        public Style PageFooterStyle { get; }
        public bool OwnerDrawPageHeader { get; set; }
        public bool OwnerDrawPageFooter { get; set; }
        public FillEmptyEnum FillAreaWidth { get; set; }
        public GridLinesEnum GridLines { get; set; } = GridLinesEnum.All;
        public int MaxRowHeight { get; set; }
        public MeasurementDeviceEnum MeasurementDevice { get; set; }
        public string MeasurementPrinterName { get; set; }
        public PageBreaksEnum PageBreak { get; set; } = PageBreaksEnum.ClipInArea;
        public bool PrintCheckbox { get; set; } = true;
        public bool RepeatColumnFooters { get; set; }
        public bool RepeatColumnHeaders { get; set; } = true;
        public bool RepeatGridHeader { get; set; }
        public bool RepeatSplitHeaders { get; set; }
        public bool RowCanSplit { get; set; }
        public bool ShowSelection { get; set; }
        public bool UseGridColors { get; set; }
        public RowHeightEnum VarRowHeight { get; set; }
        public WrapTextEnum WrapText { get; set; }
        public bool PrintHorizontalSplits { get; set; }
        public bool OneFormPerPage { get; set; }

        /// <summary>Reports progress text to the open progress dialog.</summary>
        internal void ReportProgress(string text)
        {
            if (progress != null)
                progress.Status = text;
        }

        /// <summary>Builds the print document of the grid.</summary>
        internal C1PrintDocument CreateDocument(C1PrintProgress dialog)
        {
            progress = dialog;
            try
            {
                using (GridPrintRenderer renderer = new GridPrintRenderer(grid))
                    return renderer.CreatePrintDocument(dialog);
            }
            finally
            {
                progress = null;
            }
        }

        /// <summary>The grid's printout laid out into pages by the print document of part 006, its page header and footer on every page.</summary>
        internal C1.FenleVel.C1PrintDocument CreatePages(C1PrintProgress dialog)
        {
            C1.FenleVel.C1PrintDocument pages = new C1.FenleVel.C1PrintDocument();
            C1PrintDocument document = CreateDocument(dialog);
            C1.FenleVelClient.C1PageSettings paper = document.PageLayout.PageSettings;
            pages.PageLayout.PageSettings.AssignFrom(paper.PaperSize, paper.Margins, paper.Landscape);
            pages.TagOpenParen = document.TagOpenParen;
            pages.TagCloseParen = document.TagCloseParen;
            foreach (C1.FenleVel.RenderTable t in Tables(document))
                pages.Body.Children.Add(t);
            pages.PageLayout.PageHeader = PageArea(document, document.PageLayout.PageHeader);
            pages.PageLayout.PageFooter = PageArea(document, document.PageLayout.PageFooter);
            pages.Generate();
            return pages;
        }

        /// <summary>A page header or footer as a table without grid lines (null when it shows nothing and is given no height), taken from the document's body in its stead:
        /// of the area's height where it is given, its texts placed down it as they are aligned.</summary>
        private static C1.FenleVel.RenderTable PageArea(C1PrintDocument document, RenderObject area)
        {
            document.Clear();
            if (area != null)
                document.Body.Children.Add(area);
            C1.FenleVel.RenderTable table = Tables(document).FirstOrDefault();
            if (table != null)
            {
                table.GridLines = false;
                table.Rows.Heights.Add(document.Heights().First());
            }
            return table;
        }

        /// <summary>The document's body objects as tables of part 006, with their rows that repeat at the top and at the foot of each page.</summary>
        private static IEnumerable<C1.FenleVel.RenderTable> Tables(C1PrintDocument document)
        {
            IEnumerator<Image[][]> images = document.Images().GetEnumerator();
            IEnumerator<StringAlignment[][]> aligns = document.Alignments().GetEnumerator();
            IEnumerator<StringAlignment[][]> alignsVert = document.AlignmentsVert().GetEnumerator();
            IEnumerator<int[][]> spans = document.Spans().GetEnumerator();
            IEnumerator<int[][]> rowSpans = document.RowSpans().GetEnumerator();
            IEnumerator<double[]> widths = document.Widths().GetEnumerator();
            IEnumerator<Font[][]> fonts = document.Fonts().GetEnumerator();
            IEnumerator<Color[][]> colors = document.TextColors().GetEnumerator();
            IEnumerator<Color[][]> backColors = document.BackColors().GetEnumerator();
            IEnumerator<bool[][]> wraps = document.Wraps().GetEnumerator();
            IEnumerator<bool[][]> lefts = document.ImagesLeft().GetEnumerator();
            IEnumerator<double[][][]> places = document.Places().GetEnumerator();
            IEnumerator<ImageAlign[][]> imageAligns = document.ImageAligns().GetEnumerator();
            IEnumerator<(string, double, double, double, StringAlignment, Font, Color)[][][]> texts = document.Texts().GetEnumerator();
            IEnumerator<int[]> headers = document.HeaderRows().GetEnumerator();
            IEnumerator<int[]> footers = document.FooterRows().GetEnumerator();
            IEnumerator<bool[][]> copies = document.VertSplitCopies().GetEnumerator();
            foreach (string[][] table in document.Tables())
            {
                images.MoveNext();
                aligns.MoveNext();
                alignsVert.MoveNext();
                spans.MoveNext();
                rowSpans.MoveNext();
                widths.MoveNext();
                fonts.MoveNext();
                colors.MoveNext();
                backColors.MoveNext();
                wraps.MoveNext();
                lefts.MoveNext();
                places.MoveNext();
                imageAligns.MoveNext();
                texts.MoveNext();
                headers.MoveNext();
                footers.MoveNext();
                copies.MoveNext();
                C1.FenleVel.RenderTable t = new C1.FenleVel.RenderTable();
                t.Cols.Widths.AddRange(widths.Current);
                for (int r = 0; r < table.Length; r++)
                    for (int c = 0; c < table[r].Length; c++)
                    {
                        t.Cells[r, c].Text = table[r][c];
                        t.Cells[r, c].Image = images.Current[r][c];
                        t.Cells[r, c].Alignment = aligns.Current[r][c];
                        t.Cells[r, c].TextAlignVert = alignsVert.Current[r][c];
                        t.Cells[r, c].SpanCols = spans.Current[r][c];
                        t.Cells[r, c].SpanRows = rowSpans.Current[r][c];
                        t.Cells[r, c].VertSplitCopy = copies.Current[r][c];
                        t.Cells[r, c].Font = fonts.Current[r][c];
                        t.Cells[r, c].TextColor = colors.Current[r][c];
                        t.Cells[r, c].BackColor = backColors.Current[r][c];
                        t.Cells[r, c].WordWrap = wraps.Current[r][c];
                        t.Cells[r, c].ImageLeft = lefts.Current[r][c];
                        t.Cells[r, c].TextLeft = places.Current[r][c][0];
                        t.Cells[r, c].TextWidth = places.Current[r][c][1];
                        t.Cells[r, c].TextTop = places.Current[r][c][2];
                        // Left, center and right (top, center, bottom) in the order of near, center and far.
                        t.Cells[r, c].ImageAlignHorz = (StringAlignment)imageAligns.Current[r][c].AlignHorz;
                        t.Cells[r, c].ImageAlignVert = (StringAlignment)imageAligns.Current[r][c].AlignVert;
                        t.Cells[r, c].Texts.AddRange(texts.Current[r][c]);
                    }
                if (headers.Current != null)
                    t.RowGroups[headers.Current[0], headers.Current[1]].PageHeader = true;
                if (footers.Current != null)
                    t.RowGroups[footers.Current[0], footers.Current[1]].PageFooter = true;
                yield return t;
            }
        }

        /// <summary>Shows the pages of the grid's printout.</summary>
        public void PrintPreview()
        {
            C1.FenleVel.C1PrintDocument document;
            using (C1PrintProgress dialog = new C1PrintProgress())
            {
                dialog.Show(grid.FindForm());
                document = CreatePages(dialog);
            }
            using (Form preview = new Form { Text = grid.Caption, Width = 700, Height = 800, StartPosition = FormStartPosition.CenterParent })
            {
                FlowLayoutPanel pages = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, BackColor = SystemColors.AppWorkspace };
                foreach (C1.FenleVel.C1Page page in document.Pages)
                    pages.Controls.Add(new PictureBox { Image = page.AsImage(72), SizeMode = PictureBoxSizeMode.AutoSize, Margin = new Padding(8) });
                preview.Controls.Add(pages);
                preview.ShowDialog(grid.FindForm());
            }
        }

        /// <summary>Prints the grid on the default printer.</summary>
        public void PrintData()
        {
            CreatePages(null).Print(new PrinterSettings());
        }
    }

    /// <summary>The dialog that shows the progress of building the print document.</summary>
    public class C1PrintProgress : Form
    {
        private readonly Label status = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };

        public C1PrintProgress()
        {
            Text = "Printing";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new Size(260, 60);
            Controls.Add(status);
        }

        internal string Status
        {
            get => status.Text;
            set
            {
                status.Text = value;
                status.Update();
            }
        }
    }

    /// <summary>The page header or footer area an OwnerDrawPageHeader/Footer handler fills.</summary>
    public class C1OwnerDrawPrint
    {
        private readonly C1PrintDocument document;
        private readonly RenderArea area = new RenderArea();

        internal C1OwnerDrawPrint(C1PrintDocument document)
        {
            this.document = document;
        }

        /// <summary>Sets the area's height in inches.</summary>
        internal void SetHeight(float inches) => area.Height = new Unit(inches * 100, UnitTypeEnum.InHs);

        /// <summary>Opens the area for the handler.</summary>
        internal void Open() => area.Children.Clear();

        /// <summary>Closes the area after the handler.</summary>
        internal void Close()
        {
        }

        /// <summary>The filled area.</summary>
        internal RenderObject GetArea() => area;

        /// <summary>Adds a text at a position of the area (inches).</summary>
        public void RenderDirectText(float x, float y, string text, float width, Font font, Color color)
        {
            RenderText t = new RenderText(document) { Text = text, X = new Unit(x * 100, UnitTypeEnum.InHs), Y = new Unit(y * 100, UnitTypeEnum.InHs), Width = new Unit(width * 100, UnitTypeEnum.InHs) };
            t.Style.Font = font;
            t.Style.TextColor = color;
            area.Children.Add(t);
        }
    }

    /// <summary>Creates the expression editor of a column (in the expression editor library, when it is there).</summary>
    internal class ExpressionEditorFactory
    {
        internal static readonly ExpressionEditorFactory Instance = new ExpressionEditorFactory();

        private static Type EditorType => Type.GetType("C1.Win.ExpressionEditor.ExpressionEditorForm, C1.Win.ExpressionEditor.8", false);

        internal bool CanCreate => EditorType != null;

        internal void Show(IWin32Window owner, C1DataColumn col)
        {
            Type t = EditorType;
            if (t == null)
                return;
            using (Form form = (Form)Activator.CreateInstance(t))
            {
                form.Text = col.Caption;
                form.ShowDialog(owner);
            }
        }
    }
}

/// <summary>A small hint shown next to a record while it is resized.</summary>
internal class ResizeHintWindow
{
    private readonly ToolTip tip = new ToolTip();
    internal C1.Win.TrueDBGrid.BaseGrid.View Owner;

    /// <summary>Shows the hint at the point of the grid.</summary>
    internal void Show(Point location)
    {
        if (Owner?.Grid != null)
            tip.Show("\u2194", Owner.Grid, location, 800);
    }
}

/// <summary>Unit conversions and color comparison of the print renderer.</summary>
internal static class PrintConversions
{
    private static double PerInch(UnitTypeEnum unit, float dpi)
    {
        switch (unit)
        {
            case UnitTypeEnum.InHs: return 100;
            case UnitTypeEnum.Point: return 72;
            case UnitTypeEnum.Pixel: return dpi > 0 ? dpi : 96;
            case UnitTypeEnum.Mm: return 25.4;
            case UnitTypeEnum.Inch: return 1;
            default: return 300;
        }
    }

    /// <summary>Converts a length between units (dpi for pixels; 0 means 96).</summary>
    internal static double ConvertLength(double value, UnitTypeEnum from, UnitTypeEnum to, float dpiFrom, float dpiTo)
    {
        return value / PerInch(from, dpiFrom) * PerInch(to, dpiTo);
    }

    /// <summary>Whether two colors are the same.</summary>
    internal static bool SameColor(Color a, Color b) => a.ToArgb() == b.ToArgb();
}

/// <summary>Number test of the print renderer's alignment rule.</summary>
internal static class NumberText
{
    /// <summary>Whether the text is a number.</summary>
    internal static bool IsNumber(object value)
    {
        return value != null && double.TryParse(value.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture, out _);
    }
}
