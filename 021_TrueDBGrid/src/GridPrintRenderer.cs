/*
 * Turns the current view of a TrueDBGrid into a C1PrintDocument whose body is one RenderTable, or
 * into a nested table when the grid is the child of another grid. The constructor measures the
 * printable page in document units. CreatePrintDocument then collects the printed columns into
 * _columnsOrder, sizes the table columns and allocates a row-span matrix. It then dispatches on
 * Grid.DataView to a builder that writes caption, header, data and footer rows at the shared row
 * cursor _row. When a total-page tag or merged or child-level columns appear, the grid is walked
 * twice: the first pass, with _columns false, only loads texts and marks repeated merged values,
 * and the second pass writes the cells. Every cell goes through CreateCellRenderObject, which
 * turns a grid style and a text into text, image or combined render objects and rewrites
 * page-number escapes into the document's own tags.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using C1.FenleVelClient;
using C1.Win.TrueDBGrid;

/// <summary>
/// Builds a print document (or a nested table) from the current view of a grid.
/// </summary>
internal class GridPrintRenderer : System.IDisposable
{
    #region Private fields
    /// <summary>
    /// The grid being printed. Every view, split, style and cell value is read from it while rows
    /// are built.
    /// </summary>
    internal C1.Win.TrueDBGrid.C1TrueDBGrid Grid;
    /// <summary>
    /// Print settings. The public constructor takes them from Grid.PrintInfo, and BuildChildTable
    /// overwrites their PageBreak with FitIntoArea.
    /// </summary>
    internal C1.Win.TrueDBGrid.PrintInfo ReportInfo;

    /// <summary>
    /// Target document. CreatePrintDocument creates it on first use and clears it on later calls.
    /// BuildChildTable instead adopts the parent renderer's document, so a child table shares the
    /// parent's image dictionary and tag delimiters.
    /// </summary>
    private C1.FenleVelClient.C1PrintDocument _outputDocument;
    /// <summary>
    /// Last table cell filled. Builders assign it just before creating the cell's render object,
    /// and the page header and footer builders pass it as the parent of their text objects.
    /// </summary>
    private C1.FenleVelClient.TableCell _currentCell;

    /// <summary>
    /// Index of the next table row to fill. Each caption, header, data, child-grid and footer step
    /// writes at _row and then increments it, so the order of those calls decides the row layout.
    /// InitForEachPage puts it back to 0.
    /// </summary>
    private int _row;
    /// <summary>
    /// Backing value of Progress: the index of the last row handed to the progress setter.
    /// </summary>
    private int _processed;

    /// <summary>
    /// Set while a multiple-lines view is printed. PrepareCellParams then resolves spanned-page
    /// tags to 1 and leaves the total-page tags for the document to fill.
    /// </summary>
    private bool _multiline;
    /// <summary>
    /// These three flags tell EmptyTablePrintLevelPositioning which header rows were written before
    /// the data, so it can decide which of them repeat on every page.
    /// </summary>
    private bool _splitCaptionPrinted;
    private bool _captionPrinted;
    /// <summary>
    /// Starts true. PreparePassColumnHeaderProcessing sets it again after it writes the header row.
    /// </summary>
    private bool _columnHeadersPrinted = true;
    /// <summary>
    /// Number of rows to print. For GroupBy and Hierarchical views it counts view rows, so group
    /// and child rows are included; otherwise it is the grid's row count. It sizes the span matrix
    /// and bounds every row loop.
    /// </summary>
    private int _dataRowsCount;
    /// <summary>
    /// True when the first split of a Normal view reports a child-grid column. Column 0 then prints
    /// an expander image, and the column width of that split adds to the total width.
    /// </summary>
    private bool _hasChildColumn;
    /// <summary>
    /// Whether the row just printed has its child grid open. PrintChildGrid reads it at the start
    /// of the next row, which places the child table right below its parent row.
    /// </summary>
    private bool _childExpanded;
    /// <summary>
    /// Printable page size in document units, after margins. The constructor sets it, and it is
    /// used for percent widths and for clamping row heights.
    /// </summary>
    private int _pageHeight;
    private int _pageWidth;
    /// <summary>
    /// Row-height mode: -1 for LikeGrid (no clamping and no explicit row height), 0 for
    /// StretchToFit (rows grow to the measured text), a positive value for StretchToMax (rows grow,
    /// but not beyond this height).
    /// </summary>
    private int _dataRowHeight;

    /// <summary>
    /// Page header and footer heights in document units. InitForEachData zeroes them and
    /// CreatePrintDocument fills them afterwards, so a child table built by BuildChildTable keeps
    /// them at 0.
    /// </summary>
    private int _headerHeight;
    private int _footerHeight;

    /// <summary>
    /// Printed columns in print order. Entries are structs, so every change is made on a copy and
    /// then written back by index.
    /// </summary>
    private List<ColumnLayout> _columnsOrder;

    /// <summary>
    /// Checkbox images drawn once in InitTogglers. CheckDictionaryImage adds them to the document
    /// dictionary only when a cell first needs them.
    /// </summary>
    private Image _checkedImage;
    private Image _uncheckedImage;
    /// <summary>
    /// Expander images taken from the grid's glyphs and used under GroupOpenedImageTag and
    /// GroupClosedImageTag.
    /// </summary>
    private Image _groupClosedImage;
    private Image _groupOpenedImage;

    /// <summary>
    /// Text layout used for measuring. InitForEachData rebuilds it on every build and adds NoWrap
    /// when the print settings ask for no wrapping.
    /// </summary>
    private StringFormat _format;

    /// <summary>
    /// Progress dialog passed to CreatePrintDocument and kept for the run.
    /// </summary>
    private C1PrintProgress _progressDlg;
    /// <summary>
    /// Screen graphics created from the desktop handle. It supplies the DPI and the surface for
    /// text measuring, and Dispose releases it.
    /// </summary>
    private Graphics _grf;

    /// <summary>
    /// Reset to 0 by InitForEachPage; PrepareInvertedView increments it after it has emitted its
    /// table.
    /// </summary>
    private int _dataConsumed;
    /// <summary>
    /// Current page number. 1-based.
    /// </summary>
    private int _pageNumber = 1;
    /// <summary>
    /// Total count of pages.
    /// </summary>
    private int _pageCount;
    /// <summary>
    /// Current page number for spanned columns. 1-based.
    /// </summary>
    private int _spannedPageNumber = 1;
    /// <summary>
    /// Total count of pages for spanned columns.
    /// </summary>
    private int _spannedPageCount;
    /// <summary>
    /// Deepest child level among merged or child-level columns, written by HasGroupedColumns.
    /// </summary>
    private int _maxLevel;
    /// <summary>
    /// m_dpi is the screen's horizontal DPI and drives every pixel conversion. m_dpiY holds the
    /// printer's vertical resolution when the printer settings are valid, and m_dpi otherwise.
    /// </summary>
    private int m_dpiY;
    private int m_dpi;

    /// <summary>
    /// Left, center and right parts of the page header.
    /// </summary>
    private string[] splittedPageHead;
    /// <summary>
    /// Left, center and right parts of the page footer.
    /// </summary>
    private string[] splittedPageFoot;

    /// <summary>
    /// Separator between the parts of a header or footer.
    /// </summary>
    private const string TildaTag = "\\t";
    /// <summary>
    /// String, which means a "page number" tag
    /// </summary>
    private const string PageNumberTag = "\\p";
    /// <summary>
    /// String, which means a "total page count" tag
    /// </summary>
    private const string PageCountTag = "\\P";
    /// <summary>
    /// String, which means a "page number" tag for "spanned pages"
    /// </summary>
    private const string PageNumberSpannedTag = "\\s";
    /// <summary>
    /// String, which means a "total page count" tag for "spanned pages"
    /// </summary>
    private const string PageCountSpannedTag = "\\S";
    /// <summary>
    /// String, which means a "page number" tag for "all pages"
    /// </summary>
    private const string PageNumberTotalTag = "\\g";
    /// <summary>
    /// String, which means a "total page count" tag for "all pages"
    /// </summary>
    private const string PageCountTotalTag = "\\G";
    /// <summary>
    /// Tag about parent page width.
    /// </summary>
    private const string DocumentWidthTag = "%parent.width";
    /// <summary>
    /// Tag about parent page top offset.
    /// </summary>
    private const string ParentTopTag = "0%parent.top";
    /// <summary>
    /// Empty tag.
    /// </summary>
    private const string EmptyField = "";
    /// <summary>
    /// Unit suffix of document measures.
    /// </summary>
    private const string DocumentUnitTag = "doc";

    /// <summary>
    /// Dictionary names of the expander images. CheckDictionaryImage registers the matching bitmap
    /// under each name.
    /// </summary>
    private const string GroupOpenedImageTag = ".GroupOpened.";
    private const string GroupClosedImageTag = ".GroupClosed.";
    /// <summary>
    /// Indicator for unchecked checkbox tag.
    /// </summary>
    private const string UncheckedImageTag = ".Unchecked.";
    /// <summary>
    /// Indicator for checked checkbox tag.
    /// </summary>
    private const string CheckedImageTag = ".Checked.";

    /// <summary>
    /// Prefix of texts which still contain page number tags.
    /// </summary>
    private const string PageTagIdentifier = "#p$";

    /// <summary>
    /// Property ids passed to Style.GetPropValue. They read the fore color, back color and font
    /// that a parent resolves, so a cell only overrides values that differ.
    /// </summary>
    private const int ForeColorPropId = 29;
    private const int BackColorPropId = 47;
    private const int FontPropId = 27;

    /// <summary>
    /// Array of cells which were formated
    /// </summary>
    private System.Array _cellsProcessingData;

    private const int CellLineWidth = 8;
    private const int ColumnHeight = 11;
    /// <summary>
    /// When true, PrintGroupRow takes the expander glyph out of the standalone expander image and
    /// passes it to the group text object instead.
    /// </summary>
    private bool _groupTextHidden;
    /// <summary>
    /// Pass count and current pass number. Progress messages add a pass suffix when more than one
    /// pass runs.
    /// </summary>
    private int _passCount;
    private int _passNumber;

    /// <summary>
    /// False only during the first of two passes. In that pass no cells are written, but texts are
    /// loaded and repeated merged values are marked with RowSpan 0. Every pass ends by setting it
    /// back to true.
    /// </summary>
    private bool _columns = true;
    /// <summary>
    /// Copies _columns at the start of a build.
    /// </summary>
    private bool _childOpened = true;
    /// <summary>
    /// Scale applied to column widths: page width divided by total width for FitIntoArea, otherwise
    /// 1.
    /// </summary>
    private double _fillRatio = 1d;

    #endregion

    #region Construction
    /// <summary>
    /// Uses the grid's own PrintInfo as the print settings.
    /// </summary>
    public GridPrintRenderer(C1.Win.TrueDBGrid.C1TrueDBGrid grid)
        : this(grid, grid.PrintInfo)
    {
    }

    private GridPrintRenderer(C1.Win.TrueDBGrid.C1TrueDBGrid grid, C1.Win.TrueDBGrid.PrintInfo pi)
    {
        // Screen graphics used as the DPI source and measuring surface for the renderer's
        // lifetime.
        _grf = Graphics.FromHwnd(IntPtr.Zero);

        this.Grid = grid;
        this.ReportInfo = pi;

        m_dpi = (int)_grf.DpiX;
        // The vertical resolution comes from the printer only when its settings are valid;
        // otherwise it falls back to the screen DPI.
        if (Grid.PrintInfo.PageSettings.PrinterSettings.IsValid)
        {
            m_dpiY = Grid.PrintInfo.PageSettings.PrinterResolution.Y;
        }
        else
        {
            m_dpiY = m_dpi;
        }

        // Toggle images and the split header and footer texts are prepared once here, so later
        // changes to PageHeader or PageFooter are not seen by this instance.
        InitTogglers();
        PrepareTags();

        try
        {
            // calculate printing area width and height
            int paperWidth, paperHeight;

            // Paper size is read from the page settings only when some installed printer is valid.
            // Otherwise 850 by 1100 hundredths of an inch (8.5 by 11 inches) is used.
            if (IsAvailablePrinters())
            {
                paperWidth = ConvertFromInchPixels(ReportInfo.PageSettings.PaperSize.Width);
                paperHeight = ConvertFromInchPixels(ReportInfo.PageSettings.PaperSize.Height);
            }
            else
            {
                paperWidth = ConvertFromInchPixels(850);
                paperHeight = ConvertFromInchPixels(1100);
            }

            // PaperSize is given in portrait orientation, so landscape swaps the two extents
            // before the margins are removed.
            if (ReportInfo.PageSettings.Landscape)
            {
                // invert width and height
                int nTemp = paperWidth;
                paperWidth = paperHeight;
                paperHeight = nTemp;
            }

            // Margins are in hundredths of an inch, like the paper size, so left plus right and
            // top plus bottom are converted together and subtracted.
            paperWidth -= ConvertFromInchPixels(ReportInfo.PageSettings.Margins.Left +
                ReportInfo.PageSettings.Margins.Right);
            paperHeight -= ConvertFromInchPixels(ReportInfo.PageSettings.Margins.Top +
                ReportInfo.PageSettings.Margins.Bottom);
            _pageWidth = paperWidth;
            _pageHeight = paperHeight;
        }
        catch
        {
            // Any failure above falls back to A4 (827 by 1169 hundredths) minus
            // ReportInfo.Margins, with the margins subtracted before the conversion.
            System.Drawing.Printing.PaperSize paperSize = GetPaperSize();
            _pageWidth = ConvertFromInchPixels(paperSize.Width
                - ReportInfo.Margins.Left - ReportInfo.Margins.Right);
            _pageHeight = ConvertFromInchPixels(paperSize.Height
                - ReportInfo.Margins.Top - ReportInfo.Margins.Bottom);
        }
    }

    /// <summary>
    /// The finalizer releases the screen graphics through Dispose.
    /// </summary>
    ~GridPrintRenderer()
    {
        Dispose();
    }

    #endregion

    #region Implement IDisposable

    public void Dispose()
    {
        // Only _grf is released. Repeated calls do nothing because the field is set to null after
        // disposal.
        if (_grf != null)
        {
            _grf.Dispose();
            _grf = null;
        }
    }

    #endregion

    #region Public methods

    public void ResetLayout()
    {
        // Reloads the column list, text format, row count and row-height mode without building a
        // document.
        InitForEachData();
    }

    /// <summary>
    /// Builds the print document.
    /// </summary>
    /// <param name="progress">Progress dialog.</param>
    /// <param name="splitBound">Max count of columns.</param>
    /// <param name="rowBound">Max count of rows.</param>
    /// <returns>Print document.</returns>
    public C1.FenleVelClient.C1PrintDocument CreatePrintDocument(C1.Win.TrueDBGrid.C1PrintProgress progress, int splitBound = int.MaxValue, int rowBound = int.MaxValue)
    {
        _progressDlg = progress;

        // Resets per-build state. It zeroes the header and footer heights, so the two assignments
        // below must come after it.
        InitForEachData();

        this._headerHeight = ConvertFromInchPixels(ReportInfo.PageHeaderHeight);
        this._footerHeight = ConvertFromInchPixels(ReportInfo.PageFooterHeight);
        this._multiline = false;
        // Two passes are needed when a total-page tag or merged or child-level columns appear. The
        // first pass then runs with _columns false, and _childOpened copies that choice.
        _columns = !NeedsTwoPasses();
        _childOpened = _columns;

        // Builders read their layout from ViewManager.ActiveView, so the first split is made
        // active before anything is measured.
        Grid.ViewManager.SetActiveView(Grid.Splits[0]);
        // The document is created once, with its measurement device and tag delimiters. A second
        // call clears and reuses it and keeps those settings.
        if (_outputDocument == null)
        {
            _outputDocument = new C1.FenleVelClient.C1PrintDocument();

            if (ReportInfo.MeasurementDevice == C1.Win.TrueDBGrid.PrintInfo.MeasurementDeviceEnum.Printer)
            {
                _outputDocument.MeasurementDevice = C1.FenleVelClient.MeasurementDeviceEnum.Printer;
            }
            else
            {
                _outputDocument.MeasurementDevice = C1.FenleVelClient.MeasurementDeviceEnum.Screen;
            }

            _outputDocument.MeasurementPrinterName = ReportInfo.MeasurementPrinterName;
            // Delimiters of the document's tags. ReplacePageTokens builds the page-number tags
            // from them, e.g. @@@[PageNo]@@@.
            _outputDocument.TagOpenParen = "@@@[";
            _outputDocument.TagCloseParen = "]@@@";
        }
        else
            _outputDocument.Clear();

        // Fresh page settings on each build, filled from the grid's printer page settings or from
        // a hand-made A4 fallback.
        _outputDocument.PageLayout.PageSettings = new C1.FenleVelClient.C1PageSettings();
        SetupPageSettings(_outputDocument.PageLayout.PageSettings, ReportInfo.PageSettings);
        // The table is created and its columns sized before any row is written, because the span
        // matrix needs the final column count.
        RenderTable _mainTable = InitNewTable();
        _mainTable.bm = false;
        EvaluateGridDataViewRows(_mainTable);
        DoIterateandInitRows();

        // With two passes, pass 1 runs with _columns false. Each pass ends by setting _columns to
        // true, so pass 2 writes the cells.
        int numGridPasses = (_columns) ? 1 : 2;
        SetPassesCount(numGridPasses);

        for (int gridPass = 1; gridPass <= numGridPasses; gridPass++)
        {
            SetPassNumber(gridPass);

            if (_columns)
            {
                // Only a writing pass resets the row cursor and page counters. It also turns the
                // zero marks of the first pass into row spans over the whole row range.
                InitForEachPage();

                DoCountOwnedRows(0, _dataRowsCount - 1);

                _outputDocument.DefaultUnit = C1.FenleVelClient.UnitTypeEnum.Document;

                // Header and footer are built in a writing pass, so their tags see that pass's
                // page counters. Each is skipped when its text is empty and owner draw is off.
                if (ReportInfo.PageHeader != "" || ReportInfo.OwnerDrawPageHeader)
                    _outputDocument.PageLayout.PageHeader = CreateHeaderCell();

                if (ReportInfo.PageFooter != "" || ReportInfo.OwnerDrawPageFooter)
                    _outputDocument.PageLayout.PageFooter = CreateFooterCell();
            }

            // Multiple-lines views lay out their own columns in PreparePassMultilineProcessing.
            // The other views use the columns computed by EvaluateGridDataViewRows.
            switch (Grid.DataView)
            {
                case DataViewEnum.Normal:
                case DataViewEnum.Inverted:
                case DataViewEnum.Form:
                case DataViewEnum.GroupBy:
                case DataViewEnum.Hierarchical:
                    BuildDataRows(_mainTable);
                    break;
                case DataViewEnum.MultipleLines:
                case DataViewEnum.MultipleLinesFixed:
                    _multiline = true;
                    PreparePassMultilineProcessing(_mainTable);
                    break;
                default:
                    break;
            }

            // Keeps the page number reached, so a later pass can print it as the total.
            _pageCount = _pageNumber;
            _columns = true;
        }

        // Export formats with limits pass splitBound and rowBound. The table is cut down to those
        // limits, and one warning names whether rows, columns or both were dropped.
        if (_mainTable.Cols.Count > splitBound || _mainTable.Rows.Count > rowBound)
        {
            string exportMessage = "";
            if (_mainTable.Cols.Count > splitBound && _mainTable.Rows.Count > rowBound)
            {
                exportMessage =
                    "The document contains more rows and columns than supported in the selected format. \n\nAdditional rows and columns were not saved.";
            }
            else if (_mainTable.Cols.Count > splitBound)
            {
                exportMessage =
                    "The document contains more columns than supported in the selected format. \n\nAdditional columns were not saved.";
            }
            else if (_mainTable.Rows.Count > rowBound)
            {
                exportMessage =
                    "The document contains more rows than supported in the selected format. \n\nAdditional rows were not saved.";
            }

            // For example, 300 columns with splitBound 256 delete 44 columns starting at index
            // 256.
            if (_mainTable.Cols.Count > splitBound)
            {
                // remove extras from the table
                _mainTable.Cols.Delete(splitBound, _mainTable.Cols.Count - splitBound);
            }

            if (_mainTable.Rows.Count > rowBound)
            {
                // remove extras from the table
                _mainTable.Rows.Delete(rowBound, _mainTable.Rows.Count - rowBound);
            }

            System.Windows.Forms.MessageBox.Show(this.Grid, exportMessage, "Warning",
                System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
        }

        // The finished table is added to the document body only after trimming.
        _outputDocument.Body.Children.Add(_mainTable);

        return _outputDocument;
    }

    /// <summary>
    /// Replaces page number escapes in a text by the tags of the print document.
    /// </summary>
    /// <param name="p_d_document">Current C1PrintDocument.</param>
    /// <param name="p_s_text">Text with page number escapes.</param>
    /// <returns>String which can be used as a C1PrintDocument text.</returns>
    public static string ReplacePageTokens(C1.FenleVelClient.C1PrintDocument p_d_document, string p_s_text)
    {
        // Each escape becomes a document tag between the delimiters: \p PageNo, \P PageCount, \s
        // PageX, \S PageXCount, \g PageY, \G PageYCount. A doubled backslash keeps an escape
        // literal, so \\p prints as \p.
        string tagOpenParen = p_d_document.TagOpenParen;
        string tagCloseParen = p_d_document.TagCloseParen;
        p_s_text = ReplaceTag(p_s_text, PageNumberTag,
            string.Format("{0}PageNo{1}", tagOpenParen, tagCloseParen), true);
        p_s_text = ReplaceTag(p_s_text, PageCountTag,
            string.Format("{0}PageCount{1}", tagOpenParen, tagCloseParen), true);
        p_s_text = ReplaceTag(p_s_text, PageNumberSpannedTag,
            string.Format("{0}PageX{1}", tagOpenParen, tagCloseParen), true);
        p_s_text = ReplaceTag(p_s_text, PageCountSpannedTag,
            string.Format("{0}PageXCount{1}", tagOpenParen, tagCloseParen), true);
        p_s_text = ReplaceTag(p_s_text, PageNumberTotalTag,
            string.Format("{0}PageY{1}", tagOpenParen, tagCloseParen), true);
        p_s_text = ReplaceTag(p_s_text, PageCountTotalTag,
            string.Format("{0}PageYCount{1}", tagOpenParen, tagCloseParen), true);
        return p_s_text;
    }

    /// <summary>
    /// Replaces all occurences of a tag which are not escaped.
    /// </summary>
    /// <param name="p_s_Text">Text which contains tags to search.</param>
    /// <param name="p_s_search">Tag to search.</param>
    /// <param name="p_s_replace">Tag which should replace old one.</param>
    /// <param name="p_b_clearEsc">Clear escape characters.</param>
    /// <returns>String with replacement of all tag occurences.</returns>
    private static string ReplaceTag(string p_s_Text, string p_s_search, string p_s_replace, bool p_b_clearEsc = false)
    {
        // The placeholder grows by one @ sign at a time until it no longer occurs in the text, so
        // hidden escapes cannot collide with real content.
        string service = "@noreplace";
        string escaped = "\\" + p_s_search;

        while (p_s_Text.Contains(service))
        {
            service = "@" + service;
        }

        // Three steps: hide the escaped tags behind the placeholder, replace the real tags, then
        // restore. With search \p, A\\pB\pC becomes A@noreplaceB\pC, then A@noreplaceB[tag]C, then
        // A\pB[tag]C when clearing escapes or A\\pB[tag]C when not. Replace is ordinal, so \p and
        // \P are different tags.
        string s_result = p_s_Text.Replace(escaped, service);
        s_result = s_result.Replace(p_s_search, p_s_replace);
        if (p_b_clearEsc)
            s_result = s_result.Replace(service, p_s_search);
        else
            s_result = s_result.Replace(service, escaped);

        return s_result;
    }

    /// <summary>
    /// Splits header or footer text into its left, center and right parts.
    /// </summary>
    /// <param name="p_s_Text">Header or footer text.</param>
    /// <returns>Array of three strings separated in the text by tabulation tags.</returns>
    internal static string[] SplitHeaderFooter(string p_s_Text)
    {
        string[] retValue = { "", "", "" };
        string service = "@noreplace";
        // The escaped separator is two backslashes followed by t. It is hidden first so that it
        // never counts as a split point.
        string escaped = "\\\\t";

        while (p_s_Text.Contains(service))
        {
            service = "@" + service;
        }

        p_s_Text = p_s_Text.Replace(escaped, service);

        // Example: L\tC\tR gives L, C and R. A\tB gives A as left and B as center. Text without a
        // separator is all left. Everything after the second separator, further separators
        // included, goes to the right part.
        int first = p_s_Text.IndexOf(TildaTag);
        if (first >= 0)
        {
            if (first > 0)
                retValue[(int)OptionKind.Left] = p_s_Text.Substring(0, first);
            p_s_Text = p_s_Text.Substring(first + TildaTag.Length);
            first = p_s_Text.IndexOf(TildaTag);
            if (first >= 0)
            {
                if (first > 0)
                    retValue[(int)OptionKind.Center] = p_s_Text.Substring(0, first);
                retValue[(int)OptionKind.Right] = p_s_Text.Substring(first + TildaTag.Length);
            }
            else
                retValue[(int)OptionKind.Center] = p_s_Text;
        }
        else
            retValue[(int)OptionKind.Left] = p_s_Text;

        // Hidden escapes are put back in their escaped form, so later ReplaceTag calls still treat
        // them as escaped.
        for (int idx = 0; idx < retValue.Length; idx++)
        {
            retValue[idx] = retValue[idx].Replace(service, escaped);
        }

        return retValue;
    }

    /// <summary>
    /// Group rows keep their text beside the expander image.
    /// </summary>
    internal bool GroupTextHidden
    {
        get { return _groupTextHidden; }
        set { _groupTextHidden = value; }
    }

    /// <summary>
    /// Print progress; reported every 200 rows.
    /// </summary>
    private int Progress
    {
        get { return _processed; }
        set
        {
            _processed = value;
            // Reports only when the index is a multiple of 200. Index 200 is shown as row 201 of
            // DataRowsCount, with a pass suffix when more than one pass runs.
            if (ReportInfo != null && _processed % 200 == 0)
            {
                string pass = "";
                if (_passCount > 1)
                {
                    pass = " " + string.Format(C1.Win.TrueDBGrid.Localization.Strings.Pass, _passNumber, _passCount);
                }
                ReportInfo.ReportProgress(string.Format(C1.Win.TrueDBGrid.Localization.Strings.ProcessingRowOf, Progress + 1, DataRowsCount) + pass);
            }
        }
    }

    /// <summary>
    /// Sets the count of passes over the grid.
    /// </summary>
    /// <param name="p_i_count">Count of passes.</param>
    private void SetPassesCount(int p_i_count)
    {
        _passCount = p_i_count;
    }

    /// <summary>
    /// Sets the number of the current pass over the grid.
    /// </summary>
    /// <param name="p_i_number">Number of the current pass.</param>
    private void SetPassNumber(int p_i_number)
    {
        _passNumber = p_i_number;
    }

    private int DataRowsCount
    {
        get { return _dataRowsCount; }
    }

    /// <summary>
    /// Checks whether any installed printer is available.
    /// </summary>
    /// <returns>True if a valid printer was found.</returns>
    private bool IsAvailablePrinters()
    {
        // Returns on the first installed printer whose settings are valid. With no printer
        // installed the loop does not run and the result is false.
        foreach (string spn in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
        {
            System.Drawing.Printing.PrinterSettings ps = new System.Drawing.Printing.PrinterSettings();
            ps.PrinterName = spn;

            if (ps.IsValid)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Set settings for PageSetup.
    /// </summary>
    /// <param name="setups">C1PrintDocument page settings.</param>
    /// <param name="settings">Page settings from print info.</param>
    private void SetupPageSettings(C1.FenleVelClient.C1PageSettings setups, System.Drawing.Printing.PageSettings settings)
    {
        // With a usable printer the print document takes the page settings as they are. Otherwise
        // A4 is laid out by hand below.
        if (settings != null && settings.PrinterSettings.IsValid && IsAvailablePrinters())
        {
            setups.AssignFrom(settings);
            return;
        }

        setups.UsePrinterPaperSize = false;

        System.Drawing.Printing.PaperSize papSize = GetPaperSize();
        System.Drawing.Printing.Margins margins;
        bool landscape;
        // Reading Margins or Landscape can throw InvalidPrinterException when no printer backs the
        // settings. Each value falls back on its own, to default margins or to portrait.
        if (settings != null)
        {
            try
            {
                margins = settings.Margins;
            }
            catch (System.Drawing.Printing.InvalidPrinterException)
            {
                margins = new System.Drawing.Printing.Margins();
            }

            try
            {
                landscape = settings.Landscape;
            }
            catch (System.Drawing.Printing.InvalidPrinterException)
            {
                landscape = false;
            }
        }
        else
        {
            margins = new System.Drawing.Printing.Margins();
            landscape = false;
        }

        // Custom or unknown paper kinds get an explicit width and height in hundredths of an inch.
        // Landscape swaps the two values instead of setting the Landscape flag.
        if (papSize.Kind == System.Drawing.Printing.PaperKind.Custom || !C1.FenleVelClient.C1PageSettings.IsPaperKindKnown(papSize.Kind))
        {
            setups.PaperKind = System.Drawing.Printing.PaperKind.Custom;
            setups.LeftMargin = new Unit(margins.Left, UnitTypeEnum.InHs);
            setups.TopMargin = new Unit(margins.Top, UnitTypeEnum.InHs);
            setups.RightMargin = new Unit(margins.Right, UnitTypeEnum.InHs);
            setups.BottomMargin = new Unit(margins.Bottom, UnitTypeEnum.InHs);

            if (landscape)
            {
                setups.Height = new Unit(papSize.Width, UnitTypeEnum.InHs);
                setups.Width = new Unit(papSize.Height, UnitTypeEnum.InHs);
            }
            else
            {
                setups.Width = new Unit(papSize.Width, UnitTypeEnum.InHs);
                setups.Height = new Unit(papSize.Height, UnitTypeEnum.InHs);
            }
            return;
        }
        // Known paper kinds use the Landscape flag and the paper kind. The margins are converted
        // into whatever unit the width reports.
        setups.Landscape = landscape;
        setups.PaperKind = papSize.Kind;

        UnitTypeEnum units = setups.Width.Units;
        setups.LeftMargin = new Unit(global::PrintConversions.ConvertLength(margins.Left, UnitTypeEnum.InHs, units, 0f, 0f), units);
        setups.TopMargin = new Unit(global::PrintConversions.ConvertLength(margins.Top, UnitTypeEnum.InHs, units, 0f, 0f), units);
        setups.RightMargin = new Unit(global::PrintConversions.ConvertLength(margins.Right, UnitTypeEnum.InHs, units, 0f, 0f), units);
        setups.BottomMargin = new Unit(global::PrintConversions.ConvertLength(margins.Bottom, UnitTypeEnum.InHs, units, 0f, 0f), units);
    }

    /// <summary>
    /// A4 paper size in hundredths of an inch.
    /// </summary>
    private System.Drawing.Printing.PaperSize GetPaperSize()
    {
        // 21.0 cm / 2.54 × 100 rounds to 827, and 29.7 cm rounds to 1169 hundredths of an inch.
        return new System.Drawing.Printing.PaperSize("A4",
            (int)Math.Round(21.0 / 2.54 * 100.0), (int)Math.Round(29.7 / 2.54 * 100.0));
    }

    #endregion

    #region Private methods

    private void InitForEachData()
    {
        // Called at the start of every build and by ResetLayout, so the column list and the text
        // format are rebuilt each time.
        if (_columnsOrder == null)
            _columnsOrder = new List<ColumnLayout>();
        else
            _columnsOrder.Clear();

        _format = new StringFormat();
        _format.Alignment = StringAlignment.Near;
        _format.LineAlignment = StringAlignment.Near;
        if (ReportInfo.WrapText == C1.Win.TrueDBGrid.PrintInfo.WrapTextEnum.NoWrap)
        {
            _format.FormatFlags |= StringFormatFlags.NoWrap;
        }

        // count of printed rows (the hierarchical and group-by views print their view rows: child and group rows too)
        _dataRowsCount = Grid.DataView == DataViewEnum.Hierarchical || Grid.DataView == DataViewEnum.GroupBy ? Grid.Splits[0].Rows.Count : Grid.GetRowCount();
        // Gives StretchToMax a default of 30 hundredths when MaxRowHeight is 0, before that cap is
        // converted below.
        AdjustRowHeightStyle();
        InitForEachPage();

        // LikeGrid keeps the grid's row heights and leaves the table rows without an explicit
        // height.
        switch (ReportInfo.VarRowHeight)
        {
            case C1.Win.TrueDBGrid.PrintInfo.RowHeightEnum.LikeGrid:
                _dataRowHeight = -1;
                break;
            case C1.Win.TrueDBGrid.PrintInfo.RowHeightEnum.StretchToMax:
                _dataRowHeight = ConvertFromInchPixels(ReportInfo.MaxRowHeight);
                break;
            case C1.Win.TrueDBGrid.PrintInfo.RowHeightEnum.StretchToFit:
                _dataRowHeight = 0;
                break;
            default:
                break;
        }

        // Zeroed here. CreatePrintDocument sets them after this call; BuildChildTable does not.
        _headerHeight = 0;
        _footerHeight = 0;
    }

    private void InitForEachPage()
    {
        // Resets the row cursor and page counters before a writing pass.
        _dataConsumed = 0;
        _pageNumber = 1;
        _spannedPageNumber = 1;
        _row = 0;
    }

    private Font GetFont(Font f)
    {
        // A font in points is used as it is. Any other unit is rebuilt from its family name and
        // its size in points, so the print document and the measuring code see the same size. Null
        // stays null.
        if (f != null)
        {
            if (f.Unit == GraphicsUnit.Point)
                return f;
            else
                return new Font(f.FontFamily.Name, f.SizeInPoints, GraphicsUnit.Point);
        }
        else
            return null;
    }

    private bool IsPrintVertSplitsSeparately()
    {
        // && binds tighter than ||. The result is true for both multiple-lines views, or for
        // Normal, GroupBy and Hierarchical when page breaks are off and column footers are not
        // repeated.
        return ReportInfo.PageBreak == PrintInfo.PageBreaksEnum.NoBreaks &&
            (Grid.DataView == DataViewEnum.Normal || Grid.DataView == DataViewEnum.GroupBy || Grid.DataView == DataViewEnum.Hierarchical) &&
            !ReportInfo.RepeatColumnFooters ||
            Grid.DataView == DataViewEnum.MultipleLines || Grid.DataView == DataViewEnum.MultipleLinesFixed;
    }
    #endregion

    #region Create header/footer cells and tables related to page header/footer
    void PrepareTags()
    {
        // determine which ranges, if any, to print header and footer text for
        splittedPageHead = SplitHeaderFooter(ReportInfo.PageHeader);
        splittedPageFoot = SplitHeaderFooter(ReportInfo.PageFooter);
    }

    private void InitTogglers()
    {
        // Both checkbox bitmaps are 13 by 13 and drawn flat with ControlPaint; only their checked
        // state differs.
        Rectangle rcCheckbox = new Rectangle(0, 0, 13, 13);

        _checkedImage = new Bitmap(13, 13);
        using (Graphics g = Graphics.FromImage(_checkedImage))
        {
            System.Windows.Forms.ControlPaint.DrawCheckBox(g, rcCheckbox, System.Windows.Forms.ButtonState.Flat | System.Windows.Forms.ButtonState.Checked);
        }

        _uncheckedImage = new Bitmap(13, 13);
        using (Graphics g = Graphics.FromImage(_uncheckedImage))
        {
            System.Windows.Forms.ControlPaint.DrawCheckBox(g, rcCheckbox, System.Windows.Forms.ButtonState.Flat | System.Windows.Forms.ButtonState.Normal);
        }

        // The opened image comes from the Collapsed glyph and the closed image from the Expanded
        // glyph.
        _groupOpenedImage = (Bitmap)Grid.Glyphs[C1.Win.TrueDBGrid.GlyphType.Collapsed];
        _groupClosedImage = (Bitmap)Grid.Glyphs[C1.Win.TrueDBGrid.GlyphType.Expanded];
    }

    void CheckDictionaryImage(string p_tagName)
    {
        // Adds the bitmap for a known tag once per document. A name already present, or an unknown
        // tag, changes nothing. _outputDocument must be set before this is called.
        if (_outputDocument.Dictionary.IndexOf(p_tagName) == -1)
        {
            if (p_tagName == CheckedImageTag)
            {
                _outputDocument.Dictionary.Add(new DictionaryImage(CheckedImageTag, _checkedImage));
            }
            else if (p_tagName == UncheckedImageTag)
            {
                _outputDocument.Dictionary.Add(new DictionaryImage(UncheckedImageTag, _uncheckedImage));
            }
            else if (p_tagName == GroupOpenedImageTag)
            {
                _outputDocument.Dictionary.Add(new DictionaryImage(GroupOpenedImageTag, _groupOpenedImage));
            }
            else if (p_tagName == GroupClosedImageTag)
            {
                _outputDocument.Dictionary.Add(new DictionaryImage(GroupClosedImageTag, _groupClosedImage));
            }
        }
    }

    /// <summary>
    /// Create main table, sets table styles
    /// </summary>
    private RenderTable InitNewTable()
    {
        RenderTable newTable = new RenderTable(_outputDocument);
        switch (Grid.DataView)
        {
            case DataViewEnum.Normal:
            case DataViewEnum.GroupBy:
            case DataViewEnum.Hierarchical:
                // Without page breaks the table is fixed to the parent's width. Otherwise its
                // width follows its columns and it may split across pages: ExtendAll stretches
                // every column and ExtendLast stretches the last column on each page to fill the
                // leftover width.
                if (ReportInfo.PageBreak == PrintInfo.PageBreaksEnum.NoBreaks)
                {
                    // table should fit within page
                    newTable.Width = new Unit("100%parent");
                }
                else
                {
                    // allow table to span pages
                    newTable.Width = (Unit)"auto";
                    newTable.SplitHorzBehavior = C1.FenleVelClient.SplitBehaviorEnum.SplitIfNeeded;

                    if (ReportInfo.FillAreaWidth == C1.Win.TrueDBGrid.PrintInfo.FillEmptyEnum.ExtendAll)
                    {
                        newTable.StretchColumns = StretchTableEnum.AllVectors;
                    }
                    else if (ReportInfo.FillAreaWidth == C1.Win.TrueDBGrid.PrintInfo.FillEmptyEnum.ExtendLast)
                    {
                        newTable.StretchColumns = StretchTableEnum.LastVectorOnPage;
                    }
                }
                break;

            // These views always fit the page width.
            case DataViewEnum.Form:
            case DataViewEnum.MultipleLines:
            case DataViewEnum.MultipleLinesFixed:
                // table should fit within page
                newTable.Width = new Unit("100%parent");
                break;

            // Inverted tables grow one column per record, so they may split horizontally.
            case DataViewEnum.Inverted:
                // allow table to span pages
                newTable.Width = (Unit)"auto";
                newTable.SplitHorzBehavior = C1.FenleVelClient.SplitBehaviorEnum.SplitIfNeeded;
                break;

            default:
                break;
        }

        // The grid font is not applied to inverted tables; the cell styles set the fonts there.
        if (Grid.DataView != DataViewEnum.Inverted)
        {
            newTable.Style.Font = GetFont(Grid.Style.Font);
        }

        newTable.Style.GridLines.All = ReportInfo.GridLines == C1.Win.TrueDBGrid.PrintInfo.GridLinesEnum.None ? LineDef.Empty : LineDef.Default;

        // Default cell padding. PrepareSubTagSettingsCell overrides the sides whose grid padding
        // is non-zero.
        newTable.CellStyle.Padding.All = (Unit)"5doc";

        switch (ReportInfo.WrapText)
        {
            case C1.Win.TrueDBGrid.PrintInfo.WrapTextEnum.NoWrap:
                newTable.Style.WordWrap = false;
                break;
            case C1.Win.TrueDBGrid.PrintInfo.WrapTextEnum.Wrap:
                newTable.Style.WordWrap = true;
                break;
            case C1.Win.TrueDBGrid.PrintInfo.WrapTextEnum.LikeColumn:
                // will set individually for cell
                break;
        }

        newTable.Style.TextAlignHorz = C1.FenleVelClient.AlignHorzEnum.Left;
        newTable.Style.TextAlignVert = C1.FenleVelClient.AlignVertEnum.Top;

        // Without UseGridColors the table keeps the document's default colors.
        if (ReportInfo.UseGridColors)
        {
            newTable.Style.TextColor = Grid.Style.ForeColor;
            newTable.Style.BackColor = Grid.Style.BackColor;
        }

        return newTable;
    }

    private void AdjustRowHeightStyle()
    {
        // A zero cap under StretchToMax becomes 30 hundredths of an inch and is written back into
        // ReportInfo.
        if (ReportInfo.VarRowHeight == C1.Win.TrueDBGrid.PrintInfo.RowHeightEnum.StretchToMax
            && ReportInfo.MaxRowHeight == 0)
        {
            ReportInfo.MaxRowHeight = 30;
        }
    }

    private int GetHeaderFooterHeight()
    {
        // Space on a page that data rows cannot use: the page header and footer, plus the fixed
        // rows each view prints, converted from grid pixels. Views without a case add nothing
        // beyond the header and footer.
        int height = _headerHeight + _footerHeight;

        switch (Grid.DataView)
        {
            case DataViewEnum.Normal:
                height += ConvertToDocumentPixels(Grid.CaptionHeight + Grid.ViewManager.ActiveView.RowHeight + Grid.ViewManager.ActiveView.CaptionHeight + Grid.ViewManager.ActiveView.FooterHeight);
                break;

            case DataViewEnum.Inverted:
                GridSplitView ivView = (GridSplitView)Grid.ViewManager.ActiveView;
                height += ConvertToDocumentPixels(Grid.CaptionHeight + ivView.GetRowBounds(0).Height);
                break;

            case DataViewEnum.Form:
                ColumnHeaderLayout fView = (ColumnHeaderLayout)Grid.ViewManager.ActiveView;
                height += ConvertToDocumentPixels(Grid.CaptionHeight + fView.GetRowBounds(0).Height);
                break;

            case DataViewEnum.MultipleLines:
                height += ConvertToDocumentPixels(Grid.CaptionHeight);
                break;

            case DataViewEnum.GroupBy:
                GroupByView gbv = (GroupByView)Grid.ViewManager.ActiveView;
                // GroupBy also counts the group-by area, whose height comes from gbv.ap_.
                height += ConvertToDocumentPixels(Grid.CaptionHeight + Grid.ViewManager.ActiveView.RowHeight + Grid.ViewManager.ActiveView.CaptionHeight + gbv.ap_.Height);
                break;

            default:
                break;
        }

        return height;
    }

    /// <summary>
    /// Measures the height of a text.
    /// </summary>
    /// <param name="text">Text</param>
    /// <param name="font">Font of the text</param>
    /// <param name="width">Width of the text area</param>
    /// <returns>Height of the text</returns>
    private int MeasureTextHeight(string text, Font font, int width)
    {
        // The width arrives in document units and is converted to pixels for MeasureString on the
        // screen graphics. The result is in pixels with 2 added, so callers convert it back.
        SizeF size = new SizeF(this.ConvertFromDocPixels(width), 0);
        return (int)_grf.MeasureString(text, font, size, _format).Height + 2;
    }

    /// <summary>
    /// Measures the width of a text.
    /// </summary>
    /// <param name="text">Text</param>
    /// <param name="font">Font of the text</param>
    /// <param name="width">Width of the text area</param>
    /// <returns>Width of the text</returns>
    private int MeasureTextWidth(string text, Font font, int width)
    {
        // Adds half the font size in points to the measured width as slack.
        SizeF size = new SizeF(this.ConvertFromDocPixels(width), 0);
        return (int)(_grf.MeasureString(text, font, size, _format).Width + font.SizeInPoints / 2.0f);
    }

    internal void ApplyValueItemPresentation(C1.Win.TrueDBGrid.C1DisplayColumn col, ref string text, ref C1.Win.TrueDBGrid.Style style)
    {
        C1.Win.TrueDBGrid.PresentationEnum p = col.DataColumn.ValueItems.Presentation;
        object realValue = null;
        // With Translate on, a matching value item supplies its DisplayValue, which may be a
        // string or an Image. Without a match the raw text stays.
        if (col.DataColumn.ValueItems.Translate)
        {
            C1.Win.TrueDBGrid.ValueItem vi = col.DataColumn.ValueItems.TranslateValue(text);
            if (vi != null)
            {
                realValue = vi.DisplayValue;
            }
            else
            {
                realValue = text;
            }
        }
        else
        {
            realValue = text;
        }

        // Checkbox columns become a dictionary image tag when PrintCheckbox is set, or 1 or 0
        // otherwise. The lower-cased text is handed to ValueItems.n, and when that returns false
        // the unchecked form is used.
        if (p == C1.Win.TrueDBGrid.PresentationEnum.CheckBox)
        {
            if (realValue is string)
            {
                text = ((string)realValue).ToLower();
            }
            else
            {
                text = text.ToLower();
            }
            if (!C1.Win.TrueDBGrid.ValueItems.n(text))
            {
                text = ReportInfo.PrintCheckbox ? UncheckedImageTag : "0";
                return;
            }
            text = ReportInfo.PrintCheckbox ? CheckedImageTag : "1";
            return;
        }

        // Radio-button columns keep their raw text; the row builders later draw them through
        // OwnerDrawRadiobutton.
        if (p != C1.Win.TrueDBGrid.PresentationEnum.RadioButton)
        {
            // An image value becomes the style's foreground image. Without AnnotatePicture the
            // text is cleared and the picture prints alone.
            if (realValue is Image)
            {
                style.ForegroundImage = (Image)realValue;
                if (!col.DataColumn.ValueItems.AnnotatePicture)
                {
                    text = "";
                    style.ForeGroundPicturePosition = C1.Win.TrueDBGrid.ForeGroundPicturePositionEnum.PictureOnly;
                }
            }
            else if (realValue is string)
            {
                text = (string)realValue;
            }
        }
    }

    /// <summary>
    /// Gets the position of the first column of the next vertical split.
    /// </summary>
    /// <param name="pos">Position in the current split</param>
    /// <returns>Position of the first column of the next split</returns>
    private int GetNextSplitRowPosition(int pos)
    {
        // Returns -1 for an empty list. Otherwise it scans from pos while VerticalSplit stays the
        // same: with values 0,0,1,1,1, pos 0 gives 2 and pos 2 gives 5, the count. pos must be a
        // valid index.
        if (_columnsOrder.Count == 0)
            return -1;

        int i = pos;
        for (int splitIndex = _columnsOrder[i].VerticalSplit; i < _columnsOrder.Count && splitIndex == _columnsOrder[i].VerticalSplit; i++)
        {
        }

        return i;
    }

    /// <summary>
    /// Replaces the page tags of a header or footer text which can be evaluated now
    /// and marks the text for the final replacement.
    /// </summary>
    /// <param name="str">Header or footer text</param>
    private string PrepareCellParams(string str)
    {
        // Empty text is returned without the marker, so it prints as empty.
        if (str.Length == 0)
            return str;

        string ret_str = str;

        // In the multiple-lines view the spanned tags become 1, and the total tags are rewritten
        // to \p and \P for the document to fill.
        if (_multiline)
        {
            ret_str = ReplaceTag(ret_str, PageNumberSpannedTag, "1", false);
            ret_str = ReplaceTag(ret_str, PageCountSpannedTag, "1", false);
            ret_str = ReplaceTag(ret_str, PageNumberTotalTag, PageNumberTag, false);
            ret_str = ReplaceTag(ret_str, PageCountTotalTag, PageCountTag, false);
        }
        else
        {
            // Otherwise this renderer's counters are written in now: Page \g of \G with
            // _pageNumber 3 and _pageCount 5 becomes Page 3 of 5. Escapes are kept (clearEsc is
            // false), so the final ReplacePageTokens can still print them as literal text.
            ret_str = ReplaceTag(ret_str, PageNumberSpannedTag, _spannedPageNumber.ToString(), false);
            ret_str = ReplaceTag(ret_str, PageCountSpannedTag, _spannedPageCount.ToString(), false);
            ret_str = ReplaceTag(ret_str, PageNumberTotalTag, _pageNumber.ToString(), false);
            ret_str = ReplaceTag(ret_str, PageCountTotalTag, _pageCount.ToString(), false);
        }

        // The #p$ prefix tells CreateCellRenderObject to run ReplacePageTokens and strip these
        // three characters.
        return PageTagIdentifier + ret_str;
    }

    /// <summary>
    /// Set cell style border parameters for table cell.
    /// </summary>
    /// <param name="pCell">Cell which is the future target of formatting.</param>
    /// <param name="style">Cell style which should be applied as an original.</param>
    private void PrepareCellBorderStyle(C1.FenleVelClient.IStyleOwner pCell, C1.Win.TrueDBGrid.Style style)
    {
        // No grid lines means no borders at all, whatever the style says.
        if (ReportInfo.GridLines == C1.Win.TrueDBGrid.PrintInfo.GridLinesEnum.None)
        {
            pCell.Style.Borders.All = LineDef.Empty;
            return;
        }

        Color borderColor = Color.Black;
        // Borders are copied only when some side is thicker than 1 pixel. Then all sides are
        // cleared and each thick side is set, so 1-pixel sides print no border. Without a thick
        // side the table's grid lines stay.
        if (style.Borders.Top > 1 || style.Borders.Right > 1 ||
                style.Borders.Bottom > 1 || style.Borders.Left > 1)
        {
            // Black unless the style sets a border color.
            if (!style.Borders.Color.IsEmpty)
                borderColor = style.Borders.Color;

            string widthVal;
            // An invariant dot separator and the "f" format (two decimals) build the unit string,
            // so 1.5 points becomes 1.50pt on any culture.
            NumberFormatInfo number = new NumberFormatInfo();
            number.NumberDecimalSeparator = ".";
            pCell.Style.Borders.All = LineDef.Empty;
            if (style.Borders.Top > 1)
            {
                double width = global::PrintConversions.ConvertLength(style.Borders.Top, UnitTypeEnum.Pixel, UnitTypeEnum.Point, m_dpi, 0f);
                widthVal = width.ToString("f", number) + "pt";
                pCell.Style.Borders.Top = new LineDef((Unit)widthVal, borderColor);
            }
            if (style.Borders.Right > 1)
            {
                double width = global::PrintConversions.ConvertLength(style.Borders.Right, UnitTypeEnum.Pixel, UnitTypeEnum.Point, m_dpi, 0f);
                widthVal = width.ToString("f", number) + "pt";
                pCell.Style.Borders.Right = new LineDef((Unit)widthVal, borderColor);
            }
            if (style.Borders.Bottom > 1)
            {
                double width = global::PrintConversions.ConvertLength(style.Borders.Bottom, UnitTypeEnum.Pixel, UnitTypeEnum.Point, m_dpi, 0f);
                widthVal = width.ToString("f", number) + "pt";
                pCell.Style.Borders.Bottom = new LineDef((Unit)widthVal, borderColor);
            }
            if (style.Borders.Left > 1)
            {
                widthVal = global::PrintConversions.ConvertLength(style.Borders.Left, UnitTypeEnum.Pixel, UnitTypeEnum.Point, m_dpi, 0f).ToString("f", number) + "pt";
                pCell.Style.Borders.Left = new LineDef((Unit)widthVal, borderColor);
            }
        }
    }

    /// <summary>
    /// Checks whether the grid must be processed twice: once to count the pages, once to print.
    /// </summary>
    /// <returns>True if two passes are needed.</returns>
    private bool NeedsTwoPasses()
    {
        // Only Normal, Hierarchical and GroupBy can need a second pass.
        bool result = (Grid.DataView == DataViewEnum.Normal || Grid.DataView == DataViewEnum.Hierarchical ||
                Grid.DataView == DataViewEnum.GroupBy);

        if (result)
        {
            // A \G tag in the page header or footer needs the total page count. Merged or
            // child-level columns need the first pass to mark repeated values.
            result = (ReportInfo.PageHeader != "" && (ReportInfo.PageHeader.IndexOf("\\G") >= 0)) ||
                    (ReportInfo.PageFooter != "" && (ReportInfo.PageFooter.IndexOf("\\G") >= 0));

            // || short-circuits, so HasGroupedColumns, and its _maxLevel update, runs only when no
            // \G tag was found.
            result = result || HasGroupedColumns();
        }

        return result;
    }

    /// <summary>
    /// Checks for merged columns or columns of child levels.
    /// </summary>
    /// <returns>True if such columns are visible.</returns>
    private bool HasGroupedColumns()
    {
        int length = 1;
        _maxLevel = 0;
        bool found = false;

        // All vertical splits are scanned when horizontal splits print; otherwise only split 0 is
        // scanned.
        if (Grid.PrintInfo.PrintHorizontalSplits)
        {
            length = Grid.Splits.NumberVerticalSplits;
        }

        for (int splitIndex = 0; splitIndex < length; splitIndex++)
        {
            for (int displCol = 0; displCol < Grid.Splits[splitIndex].DisplayColumns.Count; displCol++)
            {
                if (Grid.Splits[splitIndex].DisplayColumns[displCol].Visible)
                {
                    // A visible column counts when it merges or belongs to a child level. The
                    // deepest such level is kept.
                    if (Grid.Splits[splitIndex].DisplayColumns[displCol].Merge != C1.Win.TrueDBGrid.MergeEnum.None ||
                        Grid.Splits[splitIndex].DisplayColumns[displCol].DataColumn.Level > 0)
                    {
                        found = true;
                        if (_maxLevel < Grid.Splits[splitIndex].DisplayColumns[displCol].DataColumn.Level)
                            _maxLevel = Grid.Splits[splitIndex].DisplayColumns[displCol].DataColumn.Level;
                    }
                }
            }
        }

        return found;
    }

    private void PrepareSubTagSettingsCell(C1.FenleVelClient.IStyleOwner p_fa_cell,
            C1.Win.TrueDBGrid.Style cstyle, C1.FenleVelClient.IStyleOwner p_fa_parent,
            C1.FenleVelClient.Style p_fa_pStyle)
    {
        // Each property is set on the cell only when it differs from what the parent resolves, so
        // identical values stay inherited.
        if (ReportInfo.UseGridColors)
        {
            Color parentColor = (Color)C1.FenleVelClient.Style.GetPropValue(p_fa_pStyle, p_fa_parent, ForeColorPropId, null);
            Color cellColor = cstyle.ForeColor;
            if (!global::PrintConversions.SameColor(parentColor, cellColor))
                p_fa_cell.Style.TextColor = cellColor;
            Color parentBackColor = (Color)C1.FenleVelClient.Style.GetPropValue(p_fa_pStyle, p_fa_parent, BackColorPropId, null);
            cellColor = cstyle.BackColor;
            if (!global::PrintConversions.SameColor(parentBackColor, cellColor))
                p_fa_cell.Style.BackColor = cellColor;
        }
        Font font = GetFont(cstyle.Font);
        if (font != null)
        {
            Font pFont = (Font)C1.FenleVelClient.Style.GetPropValue(p_fa_pStyle, p_fa_parent, FontPropId, null);
            // A parent without a font also gets the cell font set.
            if (pFont == null || !pFont.Equals(font))
                p_fa_cell.Style.Font = font;
        }
        // Background picture modes map to image alignment: Center keeps the size and centers it,
        // Stretch fills without keeping the aspect ratio, Tile repeats from the top left, and Fill
        // fits best with the aspect ratio kept.
        if (cstyle.BackgroundImage != null)
        {
            p_fa_cell.Style.BackgroundImage = cstyle.BackgroundImage;

            switch (cstyle.BackgroundPictureDrawMode)
            {
                case BackgroundPictureDrawModeEnum.Center:
                    p_fa_cell.Style.BackgroundImageAlign.AlignHorz = C1.FenleVelClient.ImageAlignHorzEnum.Center;
                    p_fa_cell.Style.BackgroundImageAlign.AlignVert = C1.FenleVelClient.ImageAlignVertEnum.Center;
                    p_fa_cell.Style.BackgroundImageAlign.BestFit = false;
                    p_fa_cell.Style.BackgroundImageAlign.KeepAspectRatio = true;
                    p_fa_cell.Style.BackgroundImageAlign.StretchHorz = false;
                    p_fa_cell.Style.BackgroundImageAlign.StretchVert = false;
                    p_fa_cell.Style.BackgroundImageAlign.TileHorz = false;
                    p_fa_cell.Style.BackgroundImageAlign.TileVert = false;
                    break;
                case BackgroundPictureDrawModeEnum.Stretch:
                    p_fa_cell.Style.BackgroundImageAlign.AlignHorz = C1.FenleVelClient.ImageAlignHorzEnum.Left;
                    p_fa_cell.Style.BackgroundImageAlign.AlignVert = C1.FenleVelClient.ImageAlignVertEnum.Top;
                    p_fa_cell.Style.BackgroundImageAlign.BestFit = false;
                    p_fa_cell.Style.BackgroundImageAlign.KeepAspectRatio = false;
                    p_fa_cell.Style.BackgroundImageAlign.StretchHorz = true;
                    p_fa_cell.Style.BackgroundImageAlign.StretchVert = true;
                    p_fa_cell.Style.BackgroundImageAlign.TileHorz = false;
                    p_fa_cell.Style.BackgroundImageAlign.TileVert = false;
                    break;

                case BackgroundPictureDrawModeEnum.Tile:
                    p_fa_cell.Style.BackgroundImageAlign.AlignHorz = C1.FenleVelClient.ImageAlignHorzEnum.Left;
                    p_fa_cell.Style.BackgroundImageAlign.AlignVert = C1.FenleVelClient.ImageAlignVertEnum.Top;
                    p_fa_cell.Style.BackgroundImageAlign.BestFit = false;
                    p_fa_cell.Style.BackgroundImageAlign.KeepAspectRatio = true;
                    p_fa_cell.Style.BackgroundImageAlign.StretchHorz = false;
                    p_fa_cell.Style.BackgroundImageAlign.StretchVert = false;
                    p_fa_cell.Style.BackgroundImageAlign.TileHorz = true;
                    p_fa_cell.Style.BackgroundImageAlign.TileVert = true;
                    break;

                case BackgroundPictureDrawModeEnum.Fill:
                    p_fa_cell.Style.BackgroundImageAlign.AlignHorz = C1.FenleVelClient.ImageAlignHorzEnum.Center;
                    p_fa_cell.Style.BackgroundImageAlign.AlignVert = C1.FenleVelClient.ImageAlignVertEnum.Center;
                    p_fa_cell.Style.BackgroundImageAlign.BestFit = true;
                    p_fa_cell.Style.BackgroundImageAlign.KeepAspectRatio = true;
                    p_fa_cell.Style.BackgroundImageAlign.StretchHorz = true;
                    p_fa_cell.Style.BackgroundImageAlign.StretchVert = true;
                    p_fa_cell.Style.BackgroundImageAlign.TileHorz = false;
                    p_fa_cell.Style.BackgroundImageAlign.TileVert = false;
                    break;

                default:
                    break;
            }
        }
        // Borders come after colors and fonts, so "no grid lines" still clears them.
        PrepareCellBorderStyle(p_fa_cell, cstyle);
        System.Drawing.Printing.Margins pad = cstyle.Padding;
        // Only non-zero padding sides are written. Table cells take padding on CellStyle and other
        // owners on Style; zero sides keep the padding they inherit.
        if (pad.Left != 0 || pad.Right != 0 || pad.Top != 0 || pad.Bottom != 0)
        {
            C1.FenleVelClient.Style mainStyle = p_fa_cell is TableCell ? ((TableCell)p_fa_cell).CellStyle : p_fa_cell.Style;
            if (pad.Left != 0)
                mainStyle.Padding.Left = ConvertToDocument(pad.Left);
            if (pad.Right != 0)
                mainStyle.Padding.Right = ConvertToDocument(pad.Right);
            if (pad.Top != 0)
                mainStyle.Padding.Top = ConvertToDocument(pad.Top);
            if (pad.Bottom != 0)
                mainStyle.Padding.Bottom = ConvertToDocument(pad.Bottom);
        }
    }

    /// <summary>
    /// Convert pixels to document measure
    /// </summary>
    /// <param name="p_si_pixels">Pixels to convert</param>
    /// <returns>Converted value</returns>
    private C1.FenleVelClient.Unit ConvertToDocument(int p_si_pixels)
    {
        // Pixels at screen DPI m_dpi to document units, kept fractional.
        return new C1.FenleVelClient.Unit(global::PrintConversions.ConvertLength(p_si_pixels,
            UnitTypeEnum.Pixel, UnitTypeEnum.Document, m_dpi, 0f), UnitTypeEnum.Document);
    }

    /// <summary>
    /// Convert pixels to document measurement
    /// </summary>
    /// <param name="p_si_pixels">Px to convert</param>
    /// <returns>Converted value</returns>
    private int ConvertToDocumentPixels(int p_si_pixels)
    {
        // The same conversion, rounded to an int.
        return (int)Math.Round(
            global::PrintConversions.ConvertLength(p_si_pixels, UnitTypeEnum.Pixel, UnitTypeEnum.Document, m_dpi, 0f));
    }

    private int ConvertFromInchPixels(int size)
    {
        // Hundredths of an inch to document units, rounded. No DPI is involved.
        return (int)Math.Round(
            global::PrintConversions.ConvertLength(size, UnitTypeEnum.InHs, UnitTypeEnum.Document, 0f, 0f));
    }

    /// <summary>
    /// Convert document units into pixels
    /// </summary>
    /// <param name="p_si_pixels">Document units to convert</param>
    /// <returns>Converted value</returns>
    private int ConvertFromDocPixels(int p_si_pixels)
    {
        // Document units back to screen pixels at m_dpi. Used for measuring widths and for the
        // sizes of owner-drawn images.
        return (int)Math.Round(
            global::PrintConversions.ConvertLength(p_si_pixels, UnitTypeEnum.Document, UnitTypeEnum.Pixel, 0f, m_dpi));
    }

    /// <summary>
    /// Create and process cells with images as a cell content.
    /// If cell has images and text, it is split into several render objects.
    /// </summary>
    /// <param name="p_fa_obstyle">Style with image/text.</param>
    /// <param name="p_fa_data">Text for rendering.</param>
    /// <param name="p_d_colWidth">Parent column width in percent.</param>
    /// <param name="p_d_parent">Parent cell.</param>
    /// <param name="p_fa_newTag">Dictionary tag for image.</param>
    /// <returns>Prepared rendered object.</returns>
    private C1.FenleVelClient.RenderObject CreateCellRenderObject(C1.Win.TrueDBGrid.Style p_fa_obstyle,
            string p_fa_data, double p_d_colWidth, C1.FenleVelClient.IStyleOwner p_d_parent, string p_fa_newTag)
    {
        Image image = null;
        C1.Win.TrueDBGrid.ForeGroundPicturePositionEnum picLoc;
        // Checkbox tags force picture-only output and use the tag itself as the dictionary image
        // name, replacing any tag passed in. Other values use the style's foreground image and
        // picture position.
        if (p_fa_data == CheckedImageTag || p_fa_data == UncheckedImageTag)
        {
            p_fa_newTag = p_fa_data;
            picLoc = C1.Win.TrueDBGrid.ForeGroundPicturePositionEnum.PictureOnly;
        }
        else
        {
            image = p_fa_obstyle.ForegroundImage;
            picLoc = p_fa_obstyle.ForeGroundPicturePosition;
        }
        RenderText renderText = new RenderText(_outputDocument);
        // Text marked by PrepareCellParams gets its remaining page escapes turned into document
        // tags, and then the #p$ prefix is removed. Text of exactly three characters is left as it
        // is.
        if (p_fa_data.Length > 3 && p_fa_data.Substring(0, 3) == PageTagIdentifier)
        {
            p_fa_data = ReplacePageTokens(_outputDocument, p_fa_data);
            p_fa_data = p_fa_data.Substring(3);
        }
        renderText.Text = p_fa_data;
        // Text never splits horizontally across pages.
        renderText.SplitHorzBehavior = C1.FenleVelClient.SplitBehaviorEnum.Never;

        // Image alignment follows the same choices as the text alignment below.
        ImageAlign align = default(ImageAlign);
        align.BestFit = false;
        align.KeepAspectRatio = true;

        C1.Win.TrueDBGrid.AlignHorzEnum horzAlign = p_fa_obstyle.HorizontalAlignment;
        // General alignment is decided per value: NumberText.IsNumber returning true gives Far, otherwise Near.
        if (horzAlign == C1.Win.TrueDBGrid.AlignHorzEnum.General)
        {
            horzAlign = NumberText.IsNumber(p_fa_data) ? C1.Win.TrueDBGrid.AlignHorzEnum.Far : C1.Win.TrueDBGrid.AlignHorzEnum.Near;
        }
        // Near sets no text alignment, so the text inherits the table's Left.
        switch (horzAlign)
        {
            case C1.Win.TrueDBGrid.AlignHorzEnum.Far:
                horzAlign = C1.Win.TrueDBGrid.AlignHorzEnum.Far;
                renderText.Style.TextAlignHorz = C1.FenleVelClient.AlignHorzEnum.Right;
                align.AlignHorz = C1.FenleVelClient.ImageAlignHorzEnum.Right;
                break;
            case C1.Win.TrueDBGrid.AlignHorzEnum.Center:
                horzAlign = C1.Win.TrueDBGrid.AlignHorzEnum.Center;
                renderText.Style.TextAlignHorz = C1.FenleVelClient.AlignHorzEnum.Center;
                align.AlignHorz = C1.FenleVelClient.ImageAlignHorzEnum.Center;
                break;
            default:
                horzAlign = C1.Win.TrueDBGrid.AlignHorzEnum.Near;
                align.AlignHorz = C1.FenleVelClient.ImageAlignHorzEnum.Left;
                break;
        }

        // Top likewise leaves the text alignment to the table.
        switch (p_fa_obstyle.VerticalAlignment)
        {
            case C1.Win.TrueDBGrid.AlignVertEnum.Bottom:
                renderText.Style.TextAlignVert = C1.FenleVelClient.AlignVertEnum.Bottom;
                align.AlignVert = C1.FenleVelClient.ImageAlignVertEnum.Bottom;
                break;
            case C1.Win.TrueDBGrid.AlignVertEnum.Center:
                renderText.Style.TextAlignVert = C1.FenleVelClient.AlignVertEnum.Center;
                align.AlignVert = C1.FenleVelClient.ImageAlignVertEnum.Center;
                break;
            default:
                align.AlignVert = C1.FenleVelClient.ImageAlignVertEnum.Top;
                break;
        }

        // Only LikeColumn lets each cell follow its column's wrap setting; the other modes were
        // set on the table.
        if (ReportInfo.WrapText == C1.Win.TrueDBGrid.PrintInfo.WrapTextEnum.LikeColumn)
        {
            renderText.Style.WordWrap = p_fa_obstyle.Wrap != TextWrapping.NoWrap;
        }

        // With no image and no tag the result is the text alone, styled against its parent:
        // against the document when there is no parent, on the cell itself when the parent is a
        // TableCell, and otherwise on the text, which also gets a percent width of the parent.
        if (image == null && string.IsNullOrEmpty(p_fa_newTag))
        {
            if (p_d_parent == null)
            {
                PrepareSubTagSettingsCell(renderText, p_fa_obstyle, _outputDocument, _outputDocument.Style);
            }
            else if (p_d_parent is TableCell)
                PrepareSubTagSettingsCell(p_d_parent, p_fa_obstyle, p_d_parent, p_d_parent.HasStyle ? p_d_parent.Style : null);
            else
            {
                if (p_d_colWidth > 0)
                    renderText.Width = (Unit)string.Format(CultureInfo.InvariantCulture, "{0}{1}", p_d_colWidth, DocumentWidthTag);
                PrepareSubTagSettingsCell(renderText, p_fa_obstyle, p_d_parent, p_d_parent.HasStyle ? p_d_parent.Style : null);
            }

            return renderText;
        }
        // Otherwise the text and the image go into one area. A tag means the image is taken from
        // the document dictionary, and is registered there if missing.
        RenderImage renderImage = new RenderImage(_outputDocument);
        if (string.IsNullOrEmpty(p_fa_newTag))
        {
            renderImage.Image = image;
        }
        else
        {
            CheckDictionaryImage(p_fa_newTag);
            renderImage.ImageName = p_fa_newTag;
        }
        renderImage.Style.ImageAlign = align;

        RenderArea area = new RenderArea();
        if (p_d_parent == null)
        {
            PrepareSubTagSettingsCell(area, p_fa_obstyle, _outputDocument, _outputDocument.Style);
        }
        else if (p_d_parent is TableCell)
            PrepareSubTagSettingsCell(p_d_parent, p_fa_obstyle, p_d_parent, p_d_parent.HasStyle ? p_d_parent.Style : null);
        else
        {
            if (p_d_colWidth > 0)
                area.Width = (Unit)string.Format(CultureInfo.InvariantCulture, "{0}{1}", p_d_colWidth, DocumentWidthTag);
            PrepareSubTagSettingsCell(area, p_fa_obstyle, p_d_parent, p_d_parent.HasStyle ? p_d_parent.Style : null);
        }
        // Child order matters: the text comes first and the image second, so the layout
        // expressions below call the image "next" and the text "prev".
        area.Children.Add(renderText);
        area.Children.Add(renderImage);

        // picture beside the text follows the text alignment
        if (picLoc == C1.Win.TrueDBGrid.ForeGroundPicturePositionEnum.LeftOfText && horzAlign != C1.Win.TrueDBGrid.AlignHorzEnum.Far)
            picLoc = C1.Win.TrueDBGrid.ForeGroundPicturePositionEnum.Near;
        else if (picLoc == C1.Win.TrueDBGrid.ForeGroundPicturePositionEnum.RightOfText && horzAlign == C1.Win.TrueDBGrid.AlignHorzEnum.Far)
            picLoc = C1.Win.TrueDBGrid.ForeGroundPicturePositionEnum.Far;

        // Near puts the image at 0 and the text to its right with the remaining width. Far puts
        // the text at 0 and the image flush right. LeftOfText right-aligns the text and puts the
        // image just left of it. RightOfText puts the image just after the text.
        switch (picLoc)
        {
            case C1.Win.TrueDBGrid.ForeGroundPicturePositionEnum.Near:
                renderText.X = (Unit)"next.right";
                renderText.Y = (Unit)0;
                renderText.Width = (Unit)"parent.width-next.width";
                renderImage.X = (Unit)0;
                renderImage.Y = (Unit)0;
                renderImage.Width = Unit.Auto;
                break;
            case C1.Win.TrueDBGrid.ForeGroundPicturePositionEnum.Far:
                renderText.X = (Unit)0;
                renderText.Y = (Unit)0;
                renderText.Width = (Unit)"parent.width-next.width";
                renderImage.X = (Unit)"parent.right-width";
                renderImage.Y = (Unit)0;
                renderImage.Width = Unit.Auto;
                break;
            case C1.Win.TrueDBGrid.ForeGroundPicturePositionEnum.LeftOfText:
                renderText.X = (Unit)"parent.right-width";
                renderText.Y = (Unit)0;
                renderText.Width = Unit.Auto;
                renderImage.X = (Unit)"prev.left-width";
                renderImage.Y = (Unit)0;
                renderImage.Width = Unit.Auto;
                break;
            case C1.Win.TrueDBGrid.ForeGroundPicturePositionEnum.RightOfText:
                renderText.Width = Unit.Auto;
                renderImage.X = (Unit)"prev.right";
                renderImage.Y = (Unit)0;
                renderImage.Width = Unit.Auto;
                break;
            // TopOfText moves the text below the image. BottomOfText keeps the area's default
            // placement and stretches the image to the full width.
            case C1.Win.TrueDBGrid.ForeGroundPicturePositionEnum.TopOfText:
                renderText.X = (Unit)0;
                renderText.Y = (Unit)"next.bottom";
                renderImage.Width = (Unit)"100%";
                break;
            case C1.Win.TrueDBGrid.ForeGroundPicturePositionEnum.BottomOfText:
                renderImage.Width = (Unit)"100%";
                break;
            // PictureOnly collapses the text and TextOnly collapses the image; both objects stay
            // in the area.
            case C1.Win.TrueDBGrid.ForeGroundPicturePositionEnum.PictureOnly:
                renderText.Visibility = C1.FenleVelClient.VisibilityEnum.Collapse;
                renderImage.Width = (Unit)"100%";
                break;
            case C1.Win.TrueDBGrid.ForeGroundPicturePositionEnum.TextOnly:
                renderImage.Visibility = C1.FenleVelClient.VisibilityEnum.Collapse;
                break;
            default:
                break;
        }

        return area;
    }

    /// <summary>
    /// Prints the grid caption.
    /// </summary>
    private void PreparePassCaptionProcessing(RenderTable p_c1_currentTable)
    {
        // Skipped for a blank caption and during the first of two passes. Otherwise one caption
        // row is written at _row.
        if (Grid.Caption.Trim() != "" && _columns)
        {
            C1.Win.TrueDBGrid.Style hdrStyle = Grid.CaptionStyle;

            p_c1_currentTable.Rows[_row].Height = new Unit(ConvertToDocumentPixels(Grid.CaptionHeight), UnitTypeEnum.Document);

            p_c1_currentTable.Cells[_row, 0].RenderObject = CreateCellRenderObject(hdrStyle, Grid.Caption, 100, null, EmptyField);
            // The caption spans every printed column: all of _columnsOrder, both form columns, the
            // selector plus one column per record in the inverted view, or all table columns for
            // multiple lines. Copy repeats the cell in each horizontal part of a split table.
            switch (Grid.DataView)
            {
                case DataViewEnum.Normal:
                case DataViewEnum.GroupBy:
                case DataViewEnum.Hierarchical:
                    p_c1_currentTable.Cells[_row, 0].SpanCols = _columnsOrder.Count;
                    p_c1_currentTable.Cells[_row, 0].HorzSplitBehavior = CellSplitBehaviorEnum.Copy;
                    break;
                case DataViewEnum.Form:
                    p_c1_currentTable.Cells[_row, 0].SpanCols = 2;
                    break;
                case DataViewEnum.Inverted:
                    p_c1_currentTable.Cells[_row, 0].SpanCols = _dataRowsCount + 1;
                    p_c1_currentTable.Cells[_row, 0].HorzSplitBehavior = CellSplitBehaviorEnum.Copy;
                    break;
                case DataViewEnum.MultipleLines:
                case DataViewEnum.MultipleLinesFixed:
                    p_c1_currentTable.Cells[_row, 0].SpanCols = p_c1_currentTable.Cols.Count;
                    break;
                default:
                    break;
            }

            _captionPrinted = true;
            _row++;
        }
    }

    /// <summary>
    /// Prints the split captions.
    /// </summary>
    private void PreparePassSplitHeaderProcessing(RenderTable p_stt_pTable)
    {
        // Runs only when the active view's SplitMarker is not blank and cells are being written.
        if (Grid.ViewManager.ActiveView.SplitMarker.Trim() != "" && _columns)
        {
            p_stt_pTable.Rows[_row].Height = new Unit(ConvertToDocumentPixels(Grid.ViewManager.ActiveView.RowHeight), UnitTypeEnum.Document);

            int posIdx = 0;

            // Consecutive columns of the same split share one caption cell. With SplitIndex values
            // 0,0,1, the first cell starts at column 0 and spans 2, and the second starts at
            // column 2 and spans 1. The caption width is the sum of their WidthPercent.
            while (posIdx < _columnsOrder.Count)
            {
                int splitIdx = _columnsOrder[posIdx].SplitIndex;
                C1.Win.TrueDBGrid.Style splitStyle = Grid.Splits[splitIdx].CaptionStyle;
                string captionText = Grid.Splits[splitIdx].Caption;

                double width = 0;
                int count = 0;
                while (posIdx < _columnsOrder.Count &&
                        splitIdx == _columnsOrder[posIdx].SplitIndex)
                {
                    width += _columnsOrder[posIdx].WidthPercent;
                    posIdx++;
                    count++;
                }
                _currentCell = p_stt_pTable.Cells[_row, posIdx - count];
                _currentCell.RenderObject = CreateCellRenderObject(splitStyle,
                    captionText, width, _currentCell, EmptyField);
                _currentCell.SpanCols = count;
            }
            _splitCaptionPrinted = true;
            _row++;
        }
    }

    /// <summary>
    /// Prints the column headers.
    /// </summary>
    private void PreparePassColumnHeaderProcessing(RenderTable p_stt_pTable)
    {
        if (Grid.ColumnHeaders)
        {
            // GetMaxHeadingHeight runs on every pass and loads each column's caption and heading
            // style into _columnsOrder. The data rows overwrite them later.
            int headerHeight = ConvertToDocumentPixels(Grid.ViewManager.ActiveView.CaptionHeight);
            int curRowHeight = ConvertToDocumentPixels(GetMaxHeadingHeight());

            // Unless rows are LikeGrid, the header row grows to the tallest measured caption.
            if (_dataRowHeight >= 0 && headerHeight < curRowHeight)
            {
                headerHeight = curRowHeight;
            }
            if (_columns)
            {
                p_stt_pTable.Rows[_row].Height = new Unit(headerHeight, UnitTypeEnum.Document);
                for (int posIdx = 0; posIdx < _columnsOrder.Count; posIdx++)
                {
                    ColumnLayout column = _columnsOrder[posIdx];
                    _currentCell = p_stt_pTable.Cells[_row, posIdx];
                    // A column without HeaderDivider loses its right line, except for the last
                    // column.
                    if (!Grid.Splits[column.SplitIndex].DisplayColumns[column.ColumnIndex].HeaderDivider &&
                            posIdx != _columnsOrder.Count - 1)
                    {
                        _currentCell.Style.GridLines.Right = LineDef.Empty;
                    }
                    _currentCell.RenderObject = CreateCellRenderObject(column.Style,
                        column.Text, column.WidthPercent, _currentCell, EmptyField);
                }
                _columnHeadersPrinted = true;
                _row++;
            }
        }
    }

    /// <summary>
    /// Prints the column footers.
    /// </summary>
    /// <param name="p_fa_table">Table to render</param>
    private void PrepareColumnFooters(RenderTable p_fa_table)
    {
        if (!_columns)
            return;

        if (Grid.ColumnFooters)
        {
            p_fa_table.Rows[_row].Height = new Unit(ConvertToDocumentPixels(Grid.ViewManager.ActiveView.FooterHeight), UnitTypeEnum.Document);

            for (int posIdx = 0; posIdx < _columnsOrder.Count; posIdx++)
            {
                ColumnLayout column = _columnsOrder[posIdx];
                C1.Win.TrueDBGrid.C1DisplayColumn dispCol = Grid.Splits[column.SplitIndex].DisplayColumns[column.ColumnIndex];
                C1.Win.TrueDBGrid.C1DataColumn dataCol = Grid.Splits[column.SplitIndex].DisplayColumns[column.ColumnIndex].DataColumn;

                C1.Win.TrueDBGrid.Style footerStyle = dispCol.FooterStyle;

                // The text comes from dataCol.bu when it is set, otherwise from FooterText.
                string colFooter = dataCol.bu != null ? dataCol.bu.ToString() : dataCol.FooterText;

                _currentCell = p_fa_table.Cells[_row, posIdx];

                if (!dispCol.FooterDivider && posIdx != _columnsOrder.Count - 1)
                {
                    _currentCell.Style.GridLines.Right = LineDef.Empty;
                }

                _currentCell.RenderObject = CreateCellRenderObject(footerStyle, colFooter, column.WidthPercent, _currentCell, EmptyField);
            }

            // Marks this single row as a page-footer group, so it repeats at the bottom of each
            // page.
            if (ReportInfo.RepeatColumnFooters)
            {
                p_fa_table.RowGroups[_row, 1].PageFooter = true;
            }

            _row++;
        }
    }

    /// <summary>
    /// Makes a white background transparent.
    /// </summary>
    private void AdjustColor(C1.FenleVelClient.Style _style)
    {
        // In the three-part header and footer every part sits at the origin over the full width. A
        // white back color is therefore made transparent, so the parts beneath stay visible.
        if (_style.BackColor.ToArgb() == Color.White.ToArgb())
            _style.BackColor = Color.Transparent;
    }

    /// <summary>
    /// Creates the page header.
    /// </summary>
    /// <returns>Render object of the page header</returns>
    private RenderObject CreateHeaderCell()
    {
        // Owner draw: the height is converted from hundredths to inches, the grid's
        // OwnerDrawPageHeader handler draws into the open surface, and the resulting area replaces
        // all header text.
        if (ReportInfo.OwnerDrawPageHeader)
        {
            C1.Win.TrueDBGrid.C1OwnerDrawPrint p = new C1.Win.TrueDBGrid.C1OwnerDrawPrint(_outputDocument);
            p.SetHeight(ReportInfo.PageHeaderHeight / 100f);
            p.Open();
            OwnerDrawPageEventArgs args = new OwnerDrawPageEventArgs(p);
            Grid.OnOwnerDrawPageHeader(args);
            p.Close();
            return p.GetArea();
        }

        RenderArea hdrCell = new RenderArea(_outputDocument);
        hdrCell.Name = "pageHeader";
        hdrCell.Height = new C1.FenleVelClient.Unit(_headerHeight, UnitTypeEnum.Document);

        C1.Win.TrueDBGrid.Style style = ReportInfo.PageHeaderStyle;

        // Header text is centered vertically in every layout.
        style.VerticalAlignment = C1.Win.TrueDBGrid.AlignVertEnum.Center;

        // The layout depends on which parts are non-empty. Left only keeps the style's alignment
        // if it is Near, Center or Far, and uses Near otherwise. Center only is centered. Right
        // only is right-aligned. Any other mix prints all three parts on top of each other with
        // Near, Center and Far alignment.
        if (splittedPageHead[(int)OptionKind.Center] == "" && splittedPageHead[(int)OptionKind.Right] == "")
        {
            RenderObject ro;
            C1.Win.TrueDBGrid.AlignHorzEnum alignment = style.HorizontalAlignment;
            if (alignment != C1.Win.TrueDBGrid.AlignHorzEnum.Near && alignment != C1.Win.TrueDBGrid.AlignHorzEnum.Center &&
                alignment != C1.Win.TrueDBGrid.AlignHorzEnum.Far)
            {
                style.HorizontalAlignment = C1.Win.TrueDBGrid.AlignHorzEnum.Near;
            }
            // Each part goes through PrepareCellParams, so its page tags are resolved or marked
            // before the render object is built.
            ro = CreateCellRenderObject(style, PrepareCellParams(splittedPageHead[(int)OptionKind.Left]), 100, _currentCell, EmptyField);
            ro.Height = (Unit)"100%parent";
            hdrCell.Children.Add(ro);
        }
        else if (splittedPageHead[(int)OptionKind.Left] == "" && splittedPageHead[(int)OptionKind.Right] == "")
        {
            style.HorizontalAlignment = C1.Win.TrueDBGrid.AlignHorzEnum.Center;
            RenderObject ro = CreateCellRenderObject(style, PrepareCellParams(splittedPageHead[(int)OptionKind.Center]), 100, _currentCell, EmptyField);
            ro.Height = (Unit)"100%parent";
            hdrCell.Children.Add(ro);
        }
        else if (splittedPageHead[(int)OptionKind.Left] == "" && splittedPageHead[(int)OptionKind.Center] == "")
        {
            style.HorizontalAlignment = C1.Win.TrueDBGrid.AlignHorzEnum.Far;
            RenderObject ro = CreateCellRenderObject(style, PrepareCellParams(splittedPageHead[(int)OptionKind.Right]), 100, _currentCell, EmptyField);
            ro.Height = (Unit)"100%parent";
            hdrCell.Children.Add(ro);
        }
        else
        {
            style.HorizontalAlignment = C1.Win.TrueDBGrid.AlignHorzEnum.Near;
            RenderObject ro = CreateCellRenderObject(style, PrepareCellParams(splittedPageHead[(int)OptionKind.Left]), 100, _currentCell, EmptyField);
            ro.X = (Unit)0;
            ro.Y = (Unit)0;
            ro.Height = (Unit)"100%parent";
            AdjustColor(ro.Style);
            hdrCell.Children.Add(ro);

            style.HorizontalAlignment = C1.Win.TrueDBGrid.AlignHorzEnum.Center;
            RenderObject ro1 = CreateCellRenderObject(style, PrepareCellParams(splittedPageHead[(int)OptionKind.Center]), 100, _currentCell, EmptyField);
            ro1.X = (Unit)0;
            ro1.Y = (Unit)0;
            ro1.Height = (Unit)"100%parent";
            AdjustColor(ro1.Style);
            hdrCell.Children.Add(ro1);

            style.HorizontalAlignment = C1.Win.TrueDBGrid.AlignHorzEnum.Far;
            RenderObject ro2 = CreateCellRenderObject(style, PrepareCellParams(splittedPageHead[(int)OptionKind.Right]), 100, _currentCell, EmptyField);
            ro2.X = (Unit)0;
            ro2.Y = (Unit)0;
            ro2.Height = (Unit)"100%parent";
            AdjustColor(ro2.Style);
            hdrCell.Children.Add(ro2);
        }

        return hdrCell;
    }

    /// <summary>
    /// Creates the page footer.
    /// </summary>
    /// <returns>Render object of the page footer</returns>
    private RenderObject CreateFooterCell()
    {
        // Same as the page header, but with the footer height, the footer style and the
        // OwnerDrawPageFooter event.
        if (ReportInfo.OwnerDrawPageFooter)
        {
            C1.Win.TrueDBGrid.C1OwnerDrawPrint p = new C1.Win.TrueDBGrid.C1OwnerDrawPrint(_outputDocument);
            p.SetHeight(ReportInfo.PageFooterHeight / 100f);
            p.Open();
            OwnerDrawPageEventArgs args = new OwnerDrawPageEventArgs(p);
            Grid.OnOwnerDrawPageFooter(args);
            p.Close();
            return p.GetArea();
        }

        RenderArea footCell = new RenderArea(_outputDocument);
        footCell.Name = "pageFooter";
        footCell.Height = new C1.FenleVelClient.Unit(_footerHeight, UnitTypeEnum.Document);

        C1.Win.TrueDBGrid.Style style = ReportInfo.PageFooterStyle;

        style.VerticalAlignment = C1.Win.TrueDBGrid.AlignVertEnum.Center;

        if (splittedPageFoot[(int)OptionKind.Center] == "" && splittedPageFoot[(int)OptionKind.Right] == "")
        {
            RenderObject ro;
            C1.Win.TrueDBGrid.AlignHorzEnum alignment = style.HorizontalAlignment;
            if (alignment != C1.Win.TrueDBGrid.AlignHorzEnum.Near && alignment != C1.Win.TrueDBGrid.AlignHorzEnum.Center &&
                alignment != C1.Win.TrueDBGrid.AlignHorzEnum.Far)
            {
                style.HorizontalAlignment = C1.Win.TrueDBGrid.AlignHorzEnum.Near;
            }
            ro = CreateCellRenderObject(style, PrepareCellParams(splittedPageFoot[(int)OptionKind.Left]), 100, _currentCell, EmptyField);
            ro.Height = (Unit)"100%parent";
            footCell.Children.Add(ro);
        }
        else if (splittedPageFoot[(int)OptionKind.Left] == "" && splittedPageFoot[(int)OptionKind.Right] == "")
        {
            style.HorizontalAlignment = C1.Win.TrueDBGrid.AlignHorzEnum.Center;
            RenderObject ro = CreateCellRenderObject(style, PrepareCellParams(splittedPageFoot[(int)OptionKind.Center]), 100, _currentCell, EmptyField);
            ro.Height = (Unit)"100%parent";
            footCell.Children.Add(ro);
        }
        else if (splittedPageFoot[(int)OptionKind.Left] == "" && splittedPageFoot[(int)OptionKind.Center] == "")
        {
            style.HorizontalAlignment = C1.Win.TrueDBGrid.AlignHorzEnum.Far;
            RenderObject ro = CreateCellRenderObject(style, PrepareCellParams(splittedPageFoot[(int)OptionKind.Right]), 100, _currentCell, EmptyField);
            ro.Height = (Unit)"100%parent";
            footCell.Children.Add(ro);
        }
        else
        {
            // The mixed layout also sets left-to-right stacking, but every part still gets X and Y
            // of 0.
            footCell.Stacking = StackingRulesEnum.BlockLeftToRight;
            style.HorizontalAlignment = C1.Win.TrueDBGrid.AlignHorzEnum.Near;
            RenderObject ro = CreateCellRenderObject(style, PrepareCellParams(splittedPageFoot[(int)OptionKind.Left]), 100, _currentCell, EmptyField);
            ro.X = (Unit)0;
            ro.Y = (Unit)0;
            ro.Height = (Unit)"100%parent";
            AdjustColor(ro.Style);
            footCell.Children.Add(ro);

            style.HorizontalAlignment = C1.Win.TrueDBGrid.AlignHorzEnum.Center;
            RenderObject ro1 = CreateCellRenderObject(style, PrepareCellParams(splittedPageFoot[(int)OptionKind.Center]), 100, _currentCell, EmptyField);
            ro1.X = (Unit)0;
            ro1.Y = (Unit)0;
            ro1.Height = (Unit)"100%parent";
            AdjustColor(ro1.Style);
            footCell.Children.Add(ro1);

            style.HorizontalAlignment = C1.Win.TrueDBGrid.AlignHorzEnum.Far;
            RenderObject ro2 = CreateCellRenderObject(style, PrepareCellParams(splittedPageFoot[(int)OptionKind.Right]), 100, _currentCell, EmptyField);
            ro2.X = (Unit)0;
            ro2.Y = (Unit)0;
            ro2.Height = (Unit)"100%parent";
            AdjustColor(ro2.Style);
            footCell.Children.Add(ro2);
        }

        return footCell;
    }

    /// <summary>
    /// Marks the printed header rows which are repeated on each page.
    /// </summary>
    private void EmptyTablePrintLevelPositioning(RenderTable _c1_table)
    {
        // Rows 0 to _row-1 are the header rows just written. Those not meant to repeat are cut
        // either from the start (the caption, and the split caption after a skipped caption) or
        // from the count.
        int hdrOffs = 0;
        int endPos = _row;
        if (_captionPrinted && !ReportInfo.RepeatGridHeader)
        {
            hdrOffs++;
            endPos--;
        }
        if (_splitCaptionPrinted && !ReportInfo.RepeatSplitHeaders)
        {
            if (hdrOffs > 0)
            {
                hdrOffs++;
                endPos--;
            }
            else if (_columnHeadersPrinted && !ReportInfo.RepeatColumnHeaders)
            {
                endPos--;
            }
        }
        if (_columnHeadersPrinted && !ReportInfo.RepeatColumnHeaders)
        {
            endPos--;
        }
        // RowGroups[start, count] marks the remaining rows as the repeated page header. With
        // caption, split caption and column headers all printed and all repeated, rows 0 to 2
        // repeat; with RepeatGridHeader off, rows 1 and 2 repeat.
        if (endPos > 0)
            _c1_table.RowGroups[hdrOffs, endPos].PageHeader = true;
    }

    /// <summary>
    /// Prepare columns for the multiple lines view. Determine columns number and widths.
    /// </summary>
    /// <param name="_table">Table to render</param>
    private void PreparePassMultilineProcessing(RenderTable _table)
    {
        // Builds the table columns from the column edges of every line. Here SplitIndex holds each
        // column's line (its SubLine).
        int colCnt = Grid.ViewManager.ActiveView.ColumnCount;
        Split split = (Split)Grid.ViewManager.ActiveView;
        _columnsOrder.Clear();
        int cnt = 0;
        int prevLine = -1;
        int maxcnt = 0;
        for (int i = 0; i < colCnt; i++)
        {
            if (split.DisplayColumns[i].Visible)
            {
                C1DisplayColumn gridCol = split.DisplayColumns[i];
                ColumnLayout column = default(ColumnLayout);
                column.SplitIndex = gridCol.SubLine; // line number
                column.ColumnIndex = i; // column number
                column.Width = split.GetHeaderCellRect(i).Width; // column width

                // A new line restarts the running width after recording the widest line so far.
                if (prevLine < gridCol.SubLine)
                {
                    if (maxcnt < cnt)
                    {
                        maxcnt = cnt;
                    }
                    cnt = 0;
                }
                // Running right edge within the line, with each width rounded down to 10 document
                // units: widths 123 and 257 give edges 120 and 370.
                cnt += ConvertToDocumentPixels(column.Width) / 10 * 10; // width in document units, rounded down
                column.Extent = cnt;
                _columnsOrder.Add(column);
                prevLine = gridCol.SubLine;
            }
        }

        if (maxcnt < cnt)
        {
            maxcnt = cnt;
        }

        // kf maps the widest line to the page width.
        double kf = _pageWidth * 1.0 / maxcnt;

        // The last column of every line is stretched to the widest line's edge, so every line ends
        // at the same right edge.
        for (int i = 0; i < _columnsOrder.Count; i++)
        {
            ColumnLayout column = _columnsOrder[i];
            if ((i < _columnsOrder.Count - 1 && column.SplitIndex < _columnsOrder[i + 1].SplitIndex) || i == _columnsOrder.Count - 1)
            {
                column.Extent = maxcnt;
                _columnsOrder[i] = column;
            }
        }

        IComparer<ColumnLayout> comp = new ByPositionComparer();
        _columnsOrder.Sort(comp);

        // page columns are the distinct column edges
        List<int> arr = new List<int>();
        for (int i = 0; i < _columnsOrder.Count; i++)
        {
            if (arr.IndexOf(_columnsOrder[i].Extent) < 0)
            {
                arr.Add(_columnsOrder[i].Extent);
            }
        }

        _table.Cols.Count = arr.Count;
        int diff = 0;
        double curSize = 0;
        double whole = 0;
        for (int i = 0; i < arr.Count; i++)
        {
            // Each table column is the gap to the previous edge as a percent of the widest line,
            // rounded to 2 places: 120 gives 32.43 and 80 gives 21.62. The last column takes 100
            // minus the sum (45.95) to absorb the rounding.
            curSize = Math.Round((arr[i] - diff) * 100.0 * kf / _pageWidth, 2);
            if (i == arr.Count - 1)
                _table.Cols[i].Width = new Unit(100 - whole, ReferenceEnum.Self, DimensionEnum.Width);
            else
                _table.Cols[i].Width = new Unit(curSize, ReferenceEnum.Self, DimensionEnum.Width);
            diff = arr[i];
            whole += curSize;
        }

        comp = new ByColumnIndexComparer();
        _columnsOrder.Sort(comp);

        // count of merged cells of each column
        diff = -1;
        int curLine = -1;
        for (int i = 0; i < _columnsOrder.Count; i++)
        {
            ColumnLayout col = _columnsOrder[i];

            // Each line restarts edge matching from the first table column.
            if (curLine < col.SplitIndex)
            {
                diff = -1;
            }
            curLine = col.SplitIndex;

            for (int j = diff + 1; j < arr.Count; j++)
            {
                if (col.Extent == arr[j])
                {
                    col.SpanCols = j - diff;
                    diff = j;
                    break;
                }
            }
            _columnsOrder[i] = col;
        }

        // curLine now holds the last line index, so curLine + 1 lines are printed for the headers
        // and for each record.
        PreparePassCaptionProcessing(_table);
        PrepareMultiColPageCaptionLine(_table, curLine + 1, split);
        EmptyTablePrintLevelPositioning(_table);

        for (int i = 0; i < _dataRowsCount; i++)
        {
            PreparePassCellProcess(_table, curLine + 1, split, i);
            Progress = i;
        }
    }

    /// <summary>
    /// Prints the column headers of the multiple lines view, one table row per line.
    /// </summary>
    /// <param name="p_c1_table">Table to render.</param>
    /// <param name="p_i_splitCount">Count of lines.</param>
    /// <param name="p_s_split">Split object.</param>
    private void PrepareMultiColPageCaptionLine(RenderTable p_c1_table, int p_i_splitCount, Split p_s_split)
    {
        // Returns without adding rows when the split hides its column headers.
        if (!p_s_split.ColumnHeaders)
            return;

        int prevSplitNum = 0;
        int prevLine = 0;
        int cellInd = 0;
        int curHeight = 0;
        for (int lineInd = 0; lineInd < p_i_splitCount; lineInd++)
        {
            for (int curSplitInd = prevSplitNum; curSplitInd < _columnsOrder.Count; curSplitInd++)
            {
                ColumnLayout curCol = _columnsOrder[curSplitInd];
                // The first column of a higher line closes the current table row, using the height
                // of the last header placed in it, and restarts the cell index. The next outer
                // iteration continues from that column.
                if (prevLine < curCol.SplitIndex)
                {
                    // set last line height
                    p_c1_table.Rows[_row].Height = new Unit(curHeight, UnitTypeEnum.Document);
                    _row++;

                    prevLine = curCol.SplitIndex;
                    prevSplitNum = curSplitInd;
                    cellInd = 0;

                    break; // start of the next line
                }

                curHeight = ConvertToDocumentPixels(p_s_split.GetHeaderCellRect(curCol.ColumnIndex).Height);

                C1.Win.TrueDBGrid.Style headStyle = p_s_split.DisplayColumns[curCol.ColumnIndex].HeadingStyle;
                string data = p_s_split.DisplayColumns[curCol.ColumnIndex].DataColumn.Caption;
                _currentCell = p_c1_table.Cells[_row, cellInd];
                _currentCell.RenderObject = CreateCellRenderObject(headStyle, data,
                        100, _currentCell, EmptyField);
                _currentCell.SpanCols = curCol.SpanCols;
                // Cells advance by their SpanCols, so each line covers all table columns.
                cellInd += curCol.SpanCols;
            }
        }
        // set last line height
        p_c1_table.Rows[_row].Height = new Unit(curHeight, UnitTypeEnum.Document);
        _row++;
    }

    /// <summary>
    /// Prints one data row of the multiple lines view.
    /// </summary>
    /// <param name="p_c1_table">Table to render</param>
    /// <param name="p_i_splitCount">Count of lines.</param>
    /// <param name="p_s_split">Split object.</param>
    /// <param name="p_i_row">Current row number</param>
    private void PreparePassCellProcess(RenderTable p_c1_table, int p_i_splitCount, Split p_s_split, int p_i_row)
    {
        int prevSplitNum = 0;
        int prevLine = 0;
        int posIdx = 0;
        int curHeight = 0;

        for (int lineIdx = 0; lineIdx < p_i_splitCount; lineIdx++)
        {
            for (int curPos = prevSplitNum; curPos < _columnsOrder.Count; curPos++)
            {
                ColumnLayout curCol = _columnsOrder[curPos];
                // Same row-per-line walk as the headers. One record takes as many table rows as
                // there are lines, and each row is as tall as its last cell's bounds.
                if (prevLine < curCol.SplitIndex)
                {
                    prevSplitNum = curPos;
                    prevLine = curCol.SplitIndex;
                    posIdx = 0;
                    p_c1_table.Rows[_row].Height = new Unit(curHeight, UnitTypeEnum.Document);
                    _row++;
                    break;
                }

                C1.Win.TrueDBGrid.C1DisplayColumn displayColumn = p_s_split.DisplayColumns[curCol.ColumnIndex];
                // Selection highlighting is dropped unless ShowSelection is set.
                C1.Win.TrueDBGrid.Style cellStyle = p_s_split.GetCellStyle(p_i_row, displayColumn, !ReportInfo.ShowSelection, false);
                string value = p_s_split.GetData(p_i_row, displayColumn, -1).ToString();

                ApplyValueItemPresentation(displayColumn, ref value, ref cellStyle);

                curHeight = ConvertToDocumentPixels(p_s_split.GetCellBounds2(p_i_row, curCol.ColumnIndex).Height);

                _currentCell = p_c1_table.Cells[_row, posIdx];

                _currentCell.RenderObject = CreateCellRenderObject(cellStyle, value, 100, _currentCell, EmptyField);
                _currentCell.SpanCols = curCol.SpanCols;
                posIdx += curCol.SpanCols;
            }
        }
        p_c1_table.Rows[_row].Height = new Unit(curHeight, UnitTypeEnum.Document);
        _row++;
    }

    /// <summary>
    /// Prints the form view: a caption row per record followed by a row per visible column.
    /// </summary>
    /// <param name="p_c1_FormsTable">table to render</param>
    private void PrepareFormsView(RenderTable p_c1_FormsTable)
    {
        // Runs only when the active view is a ColumnHeaderLayout.
        ColumnHeaderLayout view = Grid.ViewManager.ActiveView as ColumnHeaderLayout;
        if (view == null)
            return;

        p_c1_FormsTable.Cols.Count = 2;
        PreparePassCaptionProcessing(p_c1_FormsTable);
        EmptyTablePrintLevelPositioning(p_c1_FormsTable);

        C1.Win.TrueDBGrid.Style cellStyle = view.HeadingStyle;
        // Column 0 holds the labels and is styled once from the view's heading style. The columns
        // split the parent width 30 to 70.
        PrepareSubTagSettingsCell(p_c1_FormsTable.Cols[0], cellStyle, p_c1_FormsTable, p_c1_FormsTable.Style);
        p_c1_FormsTable.Cols[0].Width = (Unit)"30%parent.width";
        p_c1_FormsTable.Cols[1].Width = (Unit)"70%parent.width";
        for (int idx = 0; idx < _dataRowsCount; idx++)
        {
            p_c1_FormsTable.Rows[_row].Height = new Unit(ConvertToDocumentPixels(
                view.GetRowBounds(0).Height), UnitTypeEnum.Document);

            // With OneFormPerPage, each record after the first starts on a new page.
            if (idx > 0 && Grid.PrintInfo.OneFormPerPage)
            {
                p_c1_FormsTable.Rows[_row].PageBreakBehavior = PageBreakBehaviorEnum.MustBreak;
            }

            // A cloned heading style shows the current-row picture for the current record and the
            // standard picture for the others. The clone is disposed once its render object is
            // built.
            using (C1.Win.TrueDBGrid.Style col_lbl = view.HeadingStyle.Clone2())
            {
                if (idx == view.CurrentRow)
                {
                    col_lbl.ForegroundImage = Grid.PictureCurrentRow;
                }
                else
                {
                    col_lbl.ForegroundImage = Grid.PictureStandardRow;
                }
                _currentCell = p_c1_FormsTable.Cells[_row, 0];
                _currentCell.SpanCols = 2;
                _currentCell.RenderObject = CreateCellRenderObject(col_lbl, "", 100, _currentCell, EmptyField);
            }
            _row++;

            // Each visible column adds one row: its caption in column 0 and its value for this
            // record in column 1.
            int count = view.DisplayColumns.Count;
            for (int j = 0; j < count; j++)
            {
                if (!view.DisplayColumns[j].Visible)
                    continue;

                p_c1_FormsTable.Rows[_row].Height = new Unit(ConvertToDocumentPixels(
                    view.GetCellBounds2(0, j).Height), UnitTypeEnum.Document);

                string data = view.DisplayColumns[j].DataColumn.Caption;
                cellStyle = view.DisplayColumns[j].HeadingStyle;

                _currentCell = p_c1_FormsTable.Cells[_row, 0];
                _currentCell.RenderObject = CreateCellRenderObject(cellStyle, data, 100, _currentCell, EmptyField);

                C1DisplayColumn dispVal = view.DisplayColumns[j];
                cellStyle = view.GetCellStyle(idx, dispVal, !ReportInfo.ShowSelection, false);
                data = view.GetData(idx, dispVal, -1).ToString();

                ApplyValueItemPresentation(dispVal, ref data, ref cellStyle);

                _currentCell = p_c1_FormsTable.Cells[_row, 1];
                _currentCell.RenderObject = CreateCellRenderObject(cellStyle, data, 100, _currentCell, EmptyField);

                _row++;
            }

            Progress = idx;
        }
    }

    /// <summary>
    /// Prints the inverted view: columns become rows.
    /// </summary>
    /// <param name="p_c1_pTable">Table to render</param>
    private void PrepareInvertedView(RenderTable p_c1_pTable)
    {
        GridSplitView view = Grid.ViewManager.ActiveView as GridSplitView;
        if (view == null)
            return;

        PreparePassCaptionProcessing(p_c1_pTable);

        // The first row holds the selectors: column 0 gets the header-row picture, and column j+1
        // is record j, sized from the view's column width.
        p_c1_pTable.Rows[_row].Height = new Unit(
            ConvertToDocumentPixels(view.GetRowBounds(0).Height), UnitTypeEnum.Document);

        int selectorWidth = ConvertToDocumentPixels(view.GetHeaderBounds(0).Width);
        p_c1_pTable.Cols[0].Width = new Unit(selectorWidth, UnitTypeEnum.Document);
        _currentCell = p_c1_pTable.Cells[_row, 0];
        using (C1.Win.TrueDBGrid.Style selectorStyle = view.RecordSelectorStyle.Clone2())
        {
            selectorStyle.ForegroundImage = Grid.PictureHeaderRow;
            selectorStyle.HorizontalAlignment = C1.Win.TrueDBGrid.AlignHorzEnum.Center;
            selectorStyle.ForeGroundPicturePosition = C1.Win.TrueDBGrid.ForeGroundPicturePositionEnum.BottomOfText;
            _currentCell.RenderObject = CreateCellRenderObject(selectorStyle, "", 100, _currentCell, EmptyField);
        }

        for (int j = 0; j < _dataRowsCount; j++)
        {
            int columnWidth = ConvertToDocumentPixels(view.GetColumnWidth(j));
            p_c1_pTable.Cols[j + 1].Width = new Unit(columnWidth, UnitTypeEnum.Document);
            _currentCell = p_c1_pTable.Cells[_row, j + 1];
            using (C1.Win.TrueDBGrid.Style selectorStyle = view.RecordSelectorStyle.Clone2())
            {
                if (j == view.CurrentRow)
                {
                    selectorStyle.ForegroundImage = Grid.PictureCurrentRow;
                }
                else
                {
                    selectorStyle.ForegroundImage = Grid.PictureStandardRow;
                }
                _currentCell.RenderObject = CreateCellRenderObject(selectorStyle, "", 100, _currentCell, EmptyField);
            }
        }
        _row++;

        // Then each visible field becomes a row: its caption in column 0 and the records' values
        // in columns 1 to _dataRowsCount.
        for (int i = 0; i < view.DisplayColumns.Count; i++)
        {
            if (!view.DisplayColumns[i].Visible)
                continue;

            p_c1_pTable.Rows[_row].Height = new Unit(
                ConvertToDocumentPixels(view.GetHeaderBounds(i).Height), UnitTypeEnum.Document);

            string data = view.DisplayColumns[i].DataColumn.Caption;

            C1.Win.TrueDBGrid.Style cellStyle = view.DisplayColumns[i].HeadingStyle;

            _currentCell = p_c1_pTable.Cells[_row, 0];
            _currentCell.RenderObject = CreateCellRenderObject(cellStyle, data, 100, _currentCell, EmptyField);

            for (int j = 0; j < _dataRowsCount; j++)
            {
                C1DisplayColumn dispVal = view.DisplayColumns[i];
                cellStyle = view.GetCellStyle(j, dispVal, !ReportInfo.ShowSelection, false);
                data = view.GetData(j, dispVal, -1).ToString();

                ApplyValueItemPresentation(dispVal, ref data, ref cellStyle);

                _currentCell = p_c1_pTable.Cells[_row, j + 1];
                if (ReportInfo.GridLines == C1.Win.TrueDBGrid.PrintInfo.GridLinesEnum.None)
                    _currentCell.Style.GridLines.All = LineDef.Empty;

                _currentCell.RenderObject = CreateCellRenderObject(cellStyle, data,
                        100, _currentCell, EmptyField);
            }
            _row++;
        }

        _dataConsumed++; // processed one data row
        _pageNumber++; // processed one view page
        _spannedPageNumber = 1;
    }

    /// <summary>
    /// Prints the grouping view. Group rows are merged, data rows are not.
    /// </summary>
    /// <param name="p_stt_Table">Table to render</param>
    private void PrintGroupedRows(RenderTable p_stt_Table)
    {
        // Both expander images are registered up front, because group rows refer to them by name.
        CheckDictionaryImage(GroupClosedImageTag);
        CheckDictionaryImage(GroupOpenedImageTag);

        GroupByView groupView = Grid.ViewManager.ActiveView as C1.Win.TrueDBGrid.GroupByView;
        if (groupView == null)
            return;

        // Header rows come in this order: grid caption, group-by area, split captions, column
        // headers. The rows written so far are then marked as repeated headers.
        PreparePassCaptionProcessing(p_stt_Table);
        PreparePassGroupByCaptionProcess(p_stt_Table);
        PreparePassSplitHeaderProcessing(p_stt_Table);
        PreparePassColumnHeaderProcessing(p_stt_Table);
        EmptyTablePrintLevelPositioning(p_stt_Table);

        for (int rowIdx = 0; rowIdx < groupView.Rows.Count; rowIdx++)
        {
            C1.Win.TrueDBGrid.BaseGrid.ViewRow viewRow = groupView.Rows[rowIdx];
            // The rows of a collapsed group stay in Rows, hidden; only the rows the view shows print.
            if (!viewRow.Visible)
                continue;

            // Group rows keep the grid's height. Data rows also load their cell texts in
            // GetRowHeight and, unless LikeGrid, grow to fit and are capped by _dataRowHeight when
            // it is positive.
            int rowHeight = ConvertToDocumentPixels(groupView.GetRowPixelHeight(rowIdx));
            if (!(viewRow is GroupRow))
            {
                int k = GetRowHeight(rowIdx);
                if (_dataRowHeight >= 0)
                {
                    if (rowHeight < k)
                        rowHeight = k;
                    if (_dataRowHeight > 0 && rowHeight > _dataRowHeight)
                    {
                        rowHeight = _dataRowHeight;
                    }
                }
            }

            if (_columns)
            {
                if (ReportInfo.RowCanSplit)
                {
                    p_stt_Table.Rows[_row].SplitBehavior = C1.FenleVelClient.SplitBehaviorEnum.SplitIfNeeded;
                }
                if (ReportInfo.VarRowHeight != C1.Win.TrueDBGrid.PrintInfo.RowHeightEnum.LikeGrid)
                {
                    p_stt_Table.Rows[_row].Height = new Unit(rowHeight, UnitTypeEnum.Document);
                }
                if (viewRow is GroupRow)
                {
                    PrintGroupRow(p_stt_Table, (GroupRow)viewRow, groupView, rowIdx, rowHeight);
                }
                else
                {
                    for (int colIdx = 0; colIdx < _columnsOrder.Count; colIdx++)
                    {
                        ColumnLayout column = _columnsOrder[colIdx];
                        // The span matrix is indexed by view row, which matches _dataRowsCount
                        // counting view rows in this view. RowSpan 0 means a cell of an earlier
                        // row covers this one.
                        CellSpanInfo span = (CellSpanInfo)_cellsProcessingData.GetValue(rowIdx, colIdx);
                        if (span.RowSpan != 0)
                        {
                            string captext = column.Text;
                            C1.Win.TrueDBGrid.C1DisplayColumn displayColumn = Grid.Splits[column.SplitIndex].DisplayColumns[column.ColumnIndex];
                            C1.Win.TrueDBGrid.PresentationEnum presentation = displayColumn.DataColumn.ValueItems.Presentation;

                            C1.Win.TrueDBGrid.Style colStyle = column.Style;

                            // Owner-drawn and radio-button cells print as a metafile image when
                            // one is produced, and their text is cleared.
                            if (displayColumn.OwnerDraw)
                            {
                                Image img = OwnerDrawCell(ConvertFromDocPixels(column.Extent), ConvertFromDocPixels(rowHeight),
                                    0, rowIdx, colIdx, captext, colStyle, displayColumn);
                                if (img != null)
                                {
                                    colStyle.ForegroundImage = img;
                                    captext = "";
                                }
                            }
                            else if (presentation == C1.Win.TrueDBGrid.PresentationEnum.RadioButton)
                            {
                                captext = displayColumn.DataColumn.ValueItems.getValue(captext);
                                Image img = OwnerDrawRadiobutton(ConvertFromDocPixels(column.Extent), ConvertFromDocPixels(rowHeight),
                                            captext, colStyle, displayColumn);
                                if (img != null)
                                {
                                    colStyle.ForegroundImage = img;
                                    captext = "";
                                }
                            }

                            _currentCell = p_stt_Table.Cells[_row, colIdx];
                            PrepareCellLineRule(column, _currentCell, false);
                            _currentCell.RenderObject = CreateCellRenderObject(colStyle, captext, column.WidthPercent, _currentCell, column.ImageTag);
                            if (span.RowSpan > 1)
                                p_stt_Table.Cells[_row, colIdx].SpanRows = span.RowSpan;
                        }
                    }
                }
            }
            // _row advances even in the first pass, where nothing is written; the writing pass
            // resets it.
            _row++;
            Progress = rowIdx;
        }

        PrepareColumnFooters(p_stt_Table);
    }

    /// <summary>
    /// Prints a group row: group text merged over plain columns, aggregates in their own cells.
    /// </summary>
    private void PrintGroupRow(RenderTable p_fa_Table, GroupRow p_fa_Row, GroupByView p_fa_grid, int p_ss_rowIndex, int p_si_height)
    {
        p_fa_Table.Rows[_row].Height = new C1.FenleVelClient.Unit(p_si_height, C1.FenleVelClient.UnitTypeEnum.Document);

        GroupByView grBy = p_fa_grid;
        // The grouped column of this row's level supplies the group text.
        C1.Win.TrueDBGrid.C1DataColumn grdGrBy = Grid.GroupedColumns[p_fa_Row.Level];
        C1.Win.TrueDBGrid.C1DisplayColumn dispGrBy = p_fa_grid.DisplayColumns[grdGrBy];
        string grData = p_fa_grid.getGroupedData(p_ss_rowIndex, dispGrBy);
        C1.Win.TrueDBGrid.Style srcStyle = null;
        C1.Win.TrueDBGrid.Style curStyle = null;

        int prevLine = -1;
        int lastMergedColumn = -1;
        bool wasAgg = false;

        for (int posIdx = 0; posIdx < _columnsOrder.Count; posIdx++)
        {
            RenderArea mainCell = null;
            RenderObject childCell = null;

            ColumnLayout curCol = this._columnsOrder[posIdx];
            // prevLine starts at -1, so the first column, and the first column of each later
            // split, opens a new area: the expander image, if the row can expand or collapse, then
            // the group text. This also sets lastMergedColumn before any plain column reads it.
            if (prevLine < curCol.SplitIndex)
            {
                mainCell = new RenderArea();
                mainCell.Stacking = StackingRulesEnum.BlockLeftToRight;

                string capStart = string.Empty;
                // group expander sign
                if (p_fa_Row.RowType == C1.Win.TrueDBGrid.RowTypeEnum.ExpandedGroupRow ||
                    p_fa_Row.RowType == C1.Win.TrueDBGrid.RowTypeEnum.CollapsedGroupRow)
                {
                    C1.FenleVelClient.RenderImage expCol = new C1.FenleVelClient.RenderImage();
                    capStart = p_fa_Row.RowType == C1.Win.TrueDBGrid.RowTypeEnum.ExpandedGroupRow ?
                        GroupOpenedImageTag : GroupClosedImageTag;
                    // With GroupTextHidden the standalone image gets no name, and the expander tag
                    // is passed to the group text object instead.
                    expCol.ImageName = GroupTextHidden ? string.Empty : capStart;
                    if (p_fa_Row.Level > 0)
                    {
                        // Nested levels are indented by Level times the width of p_fa_grid.bjw.
                        expCol.Style.Padding.Left = this.ConvertToDocument(p_fa_Row.Level * p_fa_grid.bjw.Width);
                    }
                    mainCell.Children.Add(expCol);
                }
                grBy = Grid.Splits[curCol.SplitIndex] as GroupByView;
                srcStyle = grBy.ah(p_fa_Row, p_ss_rowIndex, dispGrBy, true, null);
                // curStyle is a new Style built from srcStyle; it takes the aggregate alignment
                // changes.
                curStyle = new C1.Win.TrueDBGrid.Style(srcStyle);
                childCell = CreateCellRenderObject(srcStyle, grData, 0, mainCell, GroupTextHidden ? capStart : string.Empty);
                lastMergedColumn = posIdx;
                wasAgg = false;
            }

            prevLine = curCol.SplitIndex;
            C1.Win.TrueDBGrid.C1DisplayColumn gridCol = grBy.DisplayColumns[curCol.ColumnIndex];
            // aggregated columns
            if (gridCol.DataColumn.Aggregate != C1.Win.TrueDBGrid.AggregateEnum.None)
            {
                string val = grBy.GetData(p_ss_rowIndex, gridCol, -1).ToString();
                // Numeric aggregates align right, others align left.
                curStyle.HorizontalAlignment = NumberText.IsNumber(val) ? C1.Win.TrueDBGrid.AlignHorzEnum.Far : C1.Win.TrueDBGrid.AlignHorzEnum.Near;
                C1.FenleVelClient.IStyleOwner targetCell = null;
                // At the start of a split the aggregate is built into the area; elsewhere it gets
                // its own table cell.
                if (mainCell != null)
                {
                    targetCell = mainCell;
                }
                else
                {
                    targetCell = p_fa_Table.Cells[_row, posIdx];
                }

                PrepareCellLineRule(curCol, targetCell, true);

                childCell = CreateCellRenderObject(curStyle, val, curCol.WidthPercent, targetCell, curCol.ImageTag);
                wasAgg = true;
            }
            else
            {
                // A plain column joins the merged group cell. Its span grows while no aggregate
                // has appeared since the cell opened; after an aggregate, only the merged cell's
                // right line is removed. With plain, plain, aggregate, plain: span 2, an aggregate
                // cell, then the first cell's right line is cleared.
                if (lastMergedColumn != -1 && posIdx > lastMergedColumn)
                {
                    if (!wasAgg)
                    {
                        p_fa_Table.Cells[_row, lastMergedColumn].SpanCols += 1;
                    }
                    else
                    {
                        p_fa_Table.Cells[_row, lastMergedColumn].Style.GridLines.Right = LineDef.Empty;
                    }
                }
                PrepareCellLineRule(curCol, p_fa_Table.Cells[_row, lastMergedColumn], true);
            }

            // The area fills the split's first cell, and its last child takes the width left
            // beside the expander. Other columns get their own object, which is null for merged
            // plain columns.
            if (mainCell != null)
            {
                if (childCell != null)
                {
                    mainCell.Children.Add(childCell);
                    childCell.Width = (Unit)"parent.width-prev.width";
                }

                p_fa_Table.Cells[_row, posIdx].RenderObject = mainCell;
            }
            else
            {
                p_fa_Table.Cells[_row, posIdx].RenderObject = childCell;
            }
        }
    }

    /// <summary>
    /// Prints the group-by area with its markers.
    /// </summary>
    private void PreparePassGroupByCaptionProcess(RenderTable p_fa_pTable)
    {
        // Printed only when the group-by area is visible, on the first page or with
        // RepeatGridHeader, and only while cells are being written.
        if (!Grid.GroupByAreaVisible)
            return;

        if (_pageNumber == 1 || ReportInfo.RepeatGridHeader)
        {
            if (_columns)
            {
                // The scroll-bar width serves as the gap unit between markers.
                int spacing = ConvertToDocumentPixels(System.Windows.Forms.SystemInformation.VerticalScrollBarWidth);
                ColumnLayout curCol = _columnsOrder[0];

                int splitIdx = curCol.SplitIndex;

                GroupByView groupByView = Grid.Splits[splitIdx] as GroupByView;

                RenderArea area = new RenderArea(_outputDocument);
                area.Stacking = StackingRulesEnum.BlockLeftToRight;
                area.Name = "GroupByArea";

                p_fa_pTable.Rows[_row].Height = new Unit(ConvertToDocumentPixels(groupByView.ap_.Height), UnitTypeEnum.Document);
                area.Style.BackColor = groupByView.GroupStyle.BackColor;
                p_fa_pTable.Cells[_row, 0].RenderObject = area;
                p_fa_pTable.Cells[_row, 0].SpanCols = _columnsOrder.Count;

                int regionStart = 0;
                splitIdx = _columnsOrder[0].SplitIndex;
                groupByView = Grid.Splits[splitIdx] as GroupByView;

                // With nothing grouped, the area shows GroupByCaption.
                if (Grid.GroupedColumns.Count == 0)
                {
                    RenderObject markerCaption = CreateCellRenderObject(groupByView.GroupStyle, Grid.GroupByCaption, 100, area, EmptyField);
                    markerCaption.SplitHorzBehavior = C1.FenleVelClient.SplitBehaviorEnum.SplitIfNeeded;
                    markerCaption.Style.TextAlignHorz = C1.FenleVelClient.AlignHorzEnum.Left;
                    area.Children.Add(markerCaption);
                }
                else
                {
                    // Markers form a staircase: each one starts half a marker lower than the one
                    // before. From the second marker on, an L-shaped connector (left and bottom
                    // borders) links it to the previous marker.
                    int top = ConvertToDocumentPixels(6);
                    int height = 0; // height of the previous marker
                    int regionEnd = 0; // right edge of the previous connector
                    Point last = Point.Empty;
                    for (int markerIdx = 0; markerIdx < Grid.GroupedColumns.Count; markerIdx++)
                    {
                        // connectors are needed only between markers
                        if (height != 0)
                        {
                            // With a marker height of 20, regionHeight = 20 - 21/4 = 15, so the
                            // connector is 15 - 10 = 5 high and 2 × spacing wide. It starts at the
                            // previous marker's bottom, spacing units left of that marker's right
                            // edge.
                            int regionHeight = height - (height + 1) / 4;
                            RenderText region = new RenderText(_outputDocument);

                            Rectangle rcRegion = new Rectangle(last.X, last.Y, spacing * 2, regionHeight - height / 2);
                            region.Height = new Unit(rcRegion.Height, UnitTypeEnum.Document);
                            region.Width = new Unit(rcRegion.Width, UnitTypeEnum.Document);
                            region.X = new Unit(rcRegion.Left, UnitTypeEnum.Document);
                            region.Y = new Unit(rcRegion.Top, UnitTypeEnum.Document);

                            region.Text = "";
                            region.Style.Borders.All = LineDef.Empty;
                            region.Style.Borders.Bottom = LineDef.Default;
                            region.Style.Borders.Left = LineDef.Default;
                            area.Children.Add(region);
                            regionEnd = rcRegion.X + rcRegion.Width;
                        }

                        C1.Win.TrueDBGrid.C1DataColumn itemColumn = Grid.GroupedColumns[markerIdx];
                        C1.Win.TrueDBGrid.C1DisplayColumn itemDisplayCol = groupByView.DisplayColumns[itemColumn];
                        RenderObject markerCaption = CreateCellRenderObject(itemDisplayCol.HeadingStyle, itemDisplayCol.DataColumn.Caption, 0, area, null);

                        Rectangle markerBounds = Grid.GetGroupMarkerBounds(markerIdx);
                        Rectangle rcMarkerItem = new Rectangle(ConvertToDocumentPixels(markerBounds.X), ConvertToDocumentPixels(markerBounds.Y),
                                                            ConvertToDocumentPixels(markerBounds.Width), ConvertToDocumentPixels(markerBounds.Height));

                        // The first marker sits at spacing, since markerIdx is 0 there. Each later
                        // marker starts at the connector's right edge, which is spacing units
                        // right of the previous marker.
                        if (regionEnd == 0)
                        {
                            rcMarkerItem.X = regionStart + spacing + markerIdx * (rcMarkerItem.Width + spacing);
                        }
                        else
                        {
                            rcMarkerItem.X = regionEnd;
                        }
                        height = rcMarkerItem.Height;
                        markerCaption.Height = new Unit(rcMarkerItem.Height, UnitTypeEnum.Document);
                        markerCaption.Width = new Unit(rcMarkerItem.Width, UnitTypeEnum.Document);
                        markerCaption.X = new Unit(rcMarkerItem.Left, UnitTypeEnum.Document);
                        markerCaption.Y = new Unit(top, UnitTypeEnum.Document);

                        last.X = rcMarkerItem.Right - spacing;
                        last.Y = top + height;

                        // each next marker is shifted down by half of its height
                        top += height / 2;

                        area.Children.Add(markerCaption);
                    }
                }
                _row++;
            }
        }
    }

    private void BuildDataRows(RenderTable table)
    {
        // Dispatch for the views whose columns come from EvaluateGridDataViewRows. The
        // multiple-lines views are routed to PreparePassMultilineProcessing by the callers
        // instead.
        switch (Grid.DataView)
        {
            case DataViewEnum.Normal:
                PrepareDataRows(table);
                break;
            case DataViewEnum.Hierarchical:
                PrepareDetailRows(table);
                break;
            case DataViewEnum.GroupBy:
                PrintGroupedRows(table);
                break;
            case DataViewEnum.Form:
                PrepareFormsView(table);
                break;
            case DataViewEnum.Inverted:
                PrepareInvertedView(table);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Applies the grid lines of the grid to a cell.
    /// </summary>
    private void PrepareCellLineRule(ColumnLayout column, C1.FenleVelClient.IStyleOwner cell, bool keepLeftLine = false)
    {
        // A column whose left neighbor has no divider loses its left line. Group rows pass
        // keepLeftLine to keep it.
        if (!column.HasLeftDivider && !keepLeftLine)
        {
            cell.Style.GridLines.Left = LineDef.Empty;
        }
        // Without row dividers the top line is removed, and the bottom line too when the cell's
        // LastRow differs from its Row.
        if (Grid.RowDivider.Style == LineStyleEnum.None)
        {
            cell.Style.GridLines.Top = LineDef.Empty;
            if (cell is TableCell)
            {
                TableCell tableCell = (TableCell)cell;
                if (tableCell.Row != tableCell.LastRow)
                {
                    cell.Style.GridLines.Bottom = LineDef.Empty;
                }
            }
        }
        // No grid lines overrides everything above.
        if (ReportInfo.GridLines == C1.Win.TrueDBGrid.PrintInfo.GridLinesEnum.None)
        {
            cell.Style.GridLines.All = LineDef.Empty;
        }
    }

    /// <summary>
    /// Prints the expanded child grid into a row spanning all columns.
    /// </summary>
    private void PrintChildGrid(RenderTable _fa_Table)
    {
        if (!_childExpanded)
            return;

        // A separate renderer for Grid.ChildGrid builds its table into this document, sharing the
        // dictionary and tags, and is disposed right after.
        using (GridPrintRenderer childTablePrint = new GridPrintRenderer(Grid.ChildGrid))
        {
            _fa_Table.Cells[_row, 0].RenderObject = childTablePrint.BuildChildTable(_outputDocument);
        }
        // The child row spans all columns, sizes to its content and may split across pages.
        _fa_Table.Cells[_row, 0].SpanCols = _columnsOrder.Count;
        _fa_Table.Rows[_row].Height = C1.FenleVelClient.Unit.Auto;
        _fa_Table.Rows[_row].SplitBehavior = C1.FenleVelClient.SplitBehaviorEnum.SplitIfNeeded;

        _row++;
    }

    /// <summary>
    /// Iterate rows of the normal view to fill cells with display data.
    /// </summary>
    /// <param name="p_fa_Table">Table to render</param>
    private void PrepareDataRows(RenderTable p_fa_Table)
    {
        C1.Win.TrueDBGrid.BaseGrid.View view = Grid.ViewManager.ActiveView;

        PreparePassCaptionProcessing(p_fa_Table);
        PreparePassSplitHeaderProcessing(p_fa_Table);
        PreparePassColumnHeaderProcessing(p_fa_Table);
        EmptyTablePrintLevelPositioning(p_fa_Table);

        int prevRowsSize = 0;

        for (int rowIdx = 0; rowIdx < _dataRowsCount; rowIdx++)
        {
            // Called before each row, so a child grid opened on the previous row lands right below
            // it. The call after the loop covers the last row.
            PrintChildGrid(p_fa_Table);

            // Example: grid height 40 and measured height 90. StretchToFit (0) gives 90, a cap of
            // 60 gives 60, and LikeGrid (-1) keeps 40 and sets no row height.
            int prefRowHeight = ConvertToDocumentPixels(view.GetRowPixelHeight(rowIdx));
            // GetRowHeight also loads this row's texts, styles and image tags into _columnsOrder,
            // which the cells below read, so it must run before them.
            int minRowHeight = GetRowHeight(rowIdx);

            // determine actual row height
            if (_dataRowHeight >= 0)
            {
                if (prefRowHeight < minRowHeight)
                    prefRowHeight = minRowHeight;

                if (_dataRowHeight > 0 && prefRowHeight > _dataRowHeight)
                {
                    prefRowHeight = _dataRowHeight;
                }
            }

            if (_columns)
            {
                if (ReportInfo.RowCanSplit)
                {
                    p_fa_Table.Rows[_row].SplitBehavior = C1.FenleVelClient.SplitBehaviorEnum.SplitIfNeeded;
                }

                if (ReportInfo.VarRowHeight != C1.Win.TrueDBGrid.PrintInfo.RowHeightEnum.LikeGrid)
                {
                    p_fa_Table.Rows[_row].Height = new Unit(prefRowHeight, UnitTypeEnum.Document);
                }

                for (int colIdx = 0; colIdx < _columnsOrder.Count; colIdx++)
                {
                    ColumnLayout curCol = _columnsOrder[colIdx];
                    CellSpanInfo span = (CellSpanInfo)_cellsProcessingData.GetValue(rowIdx, colIdx);
                    if (span.RowSpan != 0)
                    {
                        C1.Win.TrueDBGrid.C1DisplayColumn displayColumn = Grid.Splits[curCol.SplitIndex].DisplayColumns[curCol.ColumnIndex];
                        C1.Win.TrueDBGrid.PresentationEnum presentation = displayColumn.DataColumn.ValueItems.Presentation;

                        C1.Win.TrueDBGrid.Style colStyle = curCol.Style;

                        string toPrint = curCol.ImageTag;

                        // In column 0 of a grid with a child column, the expander shows as opened
                        // only for the current row, and only when Grid.Splits[0].ah is true.
                        if (colIdx == 0 && _hasChildColumn)
                        {
                            _childExpanded = Grid.Splits[0].ah && rowIdx == view.CurrentRow;

                            if (_childExpanded)
                            {
                                toPrint = GroupOpenedImageTag;
                            }
                            else
                            {
                                toPrint = GroupClosedImageTag;
                            }

                            _currentCell = p_fa_Table.Cells[_row, 0];

                            PrepareCellLineRule(curCol, _currentCell, false);

                            _currentCell.RenderObject = CreateCellRenderObject(colStyle, curCol.Text, curCol.WidthPercent, _currentCell, toPrint);
                        }
                        else
                        {
                            string cellValue = curCol.HasData ? curCol.Text : "";

                            if (displayColumn.OwnerDraw)
                            {
                                Image img = OwnerDrawCell(ConvertFromDocPixels(curCol.Extent), ConvertFromDocPixels(prefRowHeight),
                                    0, rowIdx, colIdx, cellValue, colStyle, displayColumn);
                                if (img != null)
                                {
                                    colStyle.ForegroundImage = img;
                                    cellValue = "";
                                }
                            }
                            else if (presentation == C1.Win.TrueDBGrid.PresentationEnum.RadioButton)
                            {
                                cellValue = displayColumn.DataColumn.ValueItems.getValue(cellValue);
                                Image img = OwnerDrawRadiobutton(ConvertFromDocPixels(curCol.Extent), ConvertFromDocPixels(prefRowHeight),
                                            cellValue, colStyle, displayColumn);
                                if (img != null)
                                {
                                    colStyle.ForegroundImage = img;
                                    cellValue = "";
                                }
                            }

                            _currentCell = p_fa_Table.Cells[_row, colIdx];
                            PrepareCellLineRule(curCol, _currentCell, false);

                            _currentCell.RenderObject = CreateCellRenderObject(colStyle, cellValue, curCol.WidthPercent, _currentCell, toPrint);
                        }
                        // VertSplitBehavior Copy repeats a row-spanning cell's content in each
                        // part when the merged cell breaks across pages.
                        if (span.RowSpan > 1)
                        {
                            p_fa_Table.Cells[_row, colIdx].SpanRows = span.RowSpan;
                            p_fa_Table.Cells[_row, colIdx].VertSplitBehavior = CellSplitBehaviorEnum.Copy;
                        }
                    }
                }
            }
            prevRowsSize += prefRowHeight;
            Progress = rowIdx;
            _row++;
        }

        PrintChildGrid(p_fa_Table);
        PrepareColumnFooters(p_fa_Table);
    }

    /// <summary>
    /// Prints the hierarchical view. It is the same as the normal view, but hidden bands print no data.
    /// </summary>
    /// <param name="p_fa_Table">Table to render</param>
    private void PrepareDetailRows(RenderTable p_fa_Table)
    {
        HierarchyView hierarchicalView = Grid.ViewManager.ActiveView as HierarchyView;
        if (hierarchicalView == null)
            return;

        PreparePassCaptionProcessing(p_fa_Table);
        PreparePassSplitHeaderProcessing(p_fa_Table);
        PreparePassColumnHeaderProcessing(p_fa_Table);
        EmptyTablePrintLevelPositioning(p_fa_Table);

        int prevRowsSize = 0;

        // Loops over all view rows, like GroupBy. Row heights follow the same rules as
        // PrepareDataRows.
        for (int rowIdx = 0; rowIdx < hierarchicalView.Rows.Count; rowIdx++)
        {
            int prefRowHeight = ConvertToDocumentPixels(hierarchicalView.GetRowPixelHeight(rowIdx));
            int minRowHeight = GetRowHeight(rowIdx);

            // determine actual row height
            if (_dataRowHeight >= 0)
            {
                if (prefRowHeight < minRowHeight)
                    prefRowHeight = minRowHeight;

                if (_dataRowHeight > 0 && prefRowHeight > _dataRowHeight)
                {
                    prefRowHeight = _dataRowHeight;
                }
            }

            if (_columns)
            {
                if (ReportInfo.RowCanSplit)
                {
                    p_fa_Table.Rows[_row].SplitBehavior = C1.FenleVelClient.SplitBehaviorEnum.SplitIfNeeded;
                }

                if (ReportInfo.VarRowHeight != C1.Win.TrueDBGrid.PrintInfo.RowHeightEnum.LikeGrid)
                {
                    p_fa_Table.Rows[_row].Height = new Unit(prefRowHeight, UnitTypeEnum.Document);
                }

                for (int colIdx = 0; colIdx < _columnsOrder.Count; colIdx++)
                {
                    ColumnLayout curCol = _columnsOrder[colIdx];
                    CellSpanInfo span = (CellSpanInfo)_cellsProcessingData.GetValue(rowIdx, colIdx);
                    if (span.RowSpan != 0)
                    {
                        // Cells of a hidden band keep their place and style but print no text.
                        bool skipData = hierarchicalView.IsBandHidden(rowIdx, colIdx);

                        string cellValue = curCol.HasData ? curCol.Text : "";
                        if (skipData)
                        {
                            cellValue = "";
                        }
                        C1.Win.TrueDBGrid.C1DisplayColumn displayColumn = Grid.Splits[curCol.SplitIndex].DisplayColumns[curCol.ColumnIndex];
                        C1.Win.TrueDBGrid.PresentationEnum presentation = displayColumn.DataColumn.ValueItems.Presentation;

                        C1.Win.TrueDBGrid.Style colStyle = curCol.Style;

                        if (displayColumn.OwnerDraw)
                        {
                            Image img = OwnerDrawCell(ConvertFromDocPixels(curCol.Extent), ConvertFromDocPixels(prefRowHeight),
                                0, rowIdx, colIdx, cellValue, colStyle, displayColumn);
                            if (img != null)
                            {
                                colStyle.ForegroundImage = img;
                                cellValue = "";
                            }
                        }
                        else if (presentation == C1.Win.TrueDBGrid.PresentationEnum.RadioButton)
                        {
                            cellValue = displayColumn.DataColumn.ValueItems.getValue(cellValue);
                            Image img = OwnerDrawRadiobutton(ConvertFromDocPixels(curCol.Extent), ConvertFromDocPixels(prefRowHeight),
                                        cellValue, colStyle, displayColumn);
                            if (img != null)
                            {
                                colStyle.ForegroundImage = img;
                                cellValue = "";
                            }
                        }

                        _currentCell = p_fa_Table.Cells[_row, colIdx];
                        PrepareCellLineRule(curCol, _currentCell, false);
                        _currentCell.RenderObject = CreateCellRenderObject(colStyle, cellValue, curCol.WidthPercent, _currentCell, curCol.ImageTag);

                        if (span.RowSpan > 1)
                        {
                            p_fa_Table.Cells[_row, colIdx].SpanRows = span.RowSpan;
                        }
                    }
                }
            }
            prevRowsSize += prefRowHeight;
            Progress = rowIdx;
            _row++;
        }

        PrepareColumnFooters(p_fa_Table);
    }

    private Image OwnerDrawCell(int width, int height, int matrixRow, int matrixColumn, int rowIndex, string text,
            C1.Win.TrueDBGrid.Style style, C1.Win.TrueDBGrid.C1DisplayColumn displayColumn)
    {
        // Returns null unless the column is owner-drawn.
        if (!displayColumn.OwnerDraw)
            return null;

        Graphics grf = Graphics.FromHwnd(IntPtr.Zero);
        RectangleF imageSize = new RectangleF(0, 0, width, height);
        IntPtr hdc = grf.GetHdc();
        try
        {
            MemoryStream ms = new MemoryStream();
            // An EMF+ metafile of the given pixel size is recorded into a memory stream against
            // the screen DC, and the grid's print handler draws into it.
            Metafile metafile = new Metafile(ms, hdc, imageSize,
                MetafileFrameUnit.Pixel, EmfType.EmfPlusOnly);
            Graphics g = Graphics.FromImage(metafile);

            C1.Win.TrueDBGrid.OwnerDrawCellEventArgs ev = new C1.Win.TrueDBGrid.OwnerDrawCellEventArgs(g, new Rectangle(0, 0, width, height),
                matrixRow, matrixColumn, rowIndex, text, style, displayColumn);
            Grid.OnOwnerDrawCellPrint(ev);

            // The drawing graphics and the metafile are closed so the stream holds the complete
            // record. The image is then loaded back from the start of the stream.
            g.Dispose();
            metafile.Dispose();
            ms.Flush();
            ms.Seek(0, SeekOrigin.Begin);
            Metafile img = new Metafile(ms);
            ms.Close();
            // The image is used only if the handler set Handled; any exception gives null. The
            // screen DC is released and its graphics disposed in every case.
            if (ev.Handled)
                return img;
        }
        catch
        {
            return null;
        }
        finally
        {
            grf.ReleaseHdc(hdc);
            grf.Dispose();
        }

        return null;
    }

    private Image OwnerDrawRadiobutton(int width, int height, string text,
            C1.Win.TrueDBGrid.Style style, C1.Win.TrueDBGrid.C1DisplayColumn displayColumn)
    {
        Graphics grf = Graphics.FromHwnd(IntPtr.Zero);

        IntPtr hdc = grf.GetHdc();
        try
        {
            // Records an EMF metafile against the screen DC and hands the graphics, text, bounds
            // and style to ValueItems.k. The metafile is returned, or null on any exception.
            Metafile metafile = new Metafile(hdc, new Rectangle(0, 0, width, height),
                MetafileFrameUnit.Pixel, EmfType.EmfOnly);

            using (Graphics g = Graphics.FromImage(metafile))
            {
                displayColumn.DataColumn.ValueItems.k(g, text, new Rectangle(0, 0, width, height), style, false);
            }

            return metafile;
        }
        catch
        {
            return null;
        }
        finally
        {
            grf.ReleaseHdc(hdc);
            grf.Dispose();
        }
    }

    /// <summary>
    /// Collects the printed columns and sets the table column widths.
    /// </summary>
    /// <param name="_outputTable">Table to render</param>
    private void EvaluateGridDataViewRows(RenderTable _outputTable)
    {
        int offset;
        // A leading offset counts toward the total width but gets no column of its own: the
        // child-column width in the Normal view, the value of kv() in GroupBy, and none in
        // Hierarchical. Other views return here and keep the list left by InitForEachData.
        if (Grid.DataView == DataViewEnum.Normal)
        {
            _hasChildColumn = Grid.Splits[0].dk();
            if (_hasChildColumn)
            {
                offset = ConvertToDocumentPixels(Grid.ViewManager.ActiveView.bjw.Width);
            }
            else
            {
                offset = 0;
            }
        }
        else if (Grid.DataView == DataViewEnum.GroupBy)
        {
            offset = ((GroupByView)Grid.ViewManager.ActiveView).kv();
        }
        else if (Grid.DataView == DataViewEnum.Hierarchical)
        {
            offset = 0;
        }
        else
        {
            return;
        }

        if (_columnsOrder == null)
        {
            _columnsOrder = new List<ColumnLayout>();
        }
        else
        {
            _columnsOrder.Clear();
        }

        bool oneSinglePage = (Grid.PrintInfo.PageBreak == PrintInfo.PageBreaksEnum.FitIntoArea);

        int actualWidth = offset;

        double fill = 0;
        int splitNumber = 0;
        int splitCount = 1;
        if (Grid.PrintInfo.PrintHorizontalSplits)
        {
            splitCount = Grid.Splits.NumberVerticalSplits;
        }

        // Every visible column of the scanned splits becomes one entry, with SpanCols 1 and no
        // image tag.
        for (int splitIndex = 0; splitIndex < splitCount; splitIndex++)
        {
            for (int colIndex = 0; colIndex < Grid.Splits[splitIndex].DisplayColumns.Count; colIndex++)
            {
                if (Grid.Splits[splitIndex].DisplayColumns[colIndex].Visible)
                {
                    ColumnLayout column = default(ColumnLayout);
                    column.SplitIndex = splitIndex;
                    column.ColumnIndex = colIndex;
                    column.Width = Grid.Splits[splitIndex].DisplayColumns[colIndex].Width;
                    column.Merged = Grid.Splits[splitIndex].DisplayColumns[colIndex].Merge != MergeEnum.None;
                    column.VerticalSplit = splitNumber;
                    column.SpanCols = 1;
                    column.ImageTag = "";
                    _columnsOrder.Add(column);
                    actualWidth += ConvertToDocumentPixels(column.Width);
                }
            }
        }

        _spannedPageCount = splitNumber + 1;

        // FitIntoArea scales every column by page width over total width. A page of 1000, two
        // 400-unit columns and no offset give a ratio of 1.25, extents of 500 and a WidthPercent
        // of 50 each.
        if (oneSinglePage)
        {
            _fillRatio = _pageWidth * 1.0 / actualWidth;
        }
        else
        {
            _fillRatio = 1;
        }

        fill = 0;

        int oldSplitIx = -1;
        for (int cIdx = 0; cIdx < _columnsOrder.Count; cIdx++)
        {
            ColumnLayout column = _columnsOrder[cIdx];
            column.Extent = (int)(ConvertToDocumentPixels(column.Width) * _fillRatio);
            column.WidthPercent = Math.Round(ConvertToDocumentPixels(column.Width) * _fillRatio * 100.0 / _pageWidth, 2);
            column.LeftPercent = fill;
            fill += column.WidthPercent;

            // FitIntoArea gives the rounding leftover to the last column, so the percents sum to
            // 100.
            if (oneSinglePage && cIdx == _columnsOrder.Count - 1)
                column.WidthPercent += 100.0 - fill;

            // Auto-width tables take absolute widths such as 500doc; fixed-width tables take
            // percents of their own width.
            if (_outputTable.Width.IsAuto)
            {
                _outputTable.Cols[cIdx].Width = (Unit)(column.Extent.ToString() + DocumentUnitTag);
            }
            else
            {
                _outputTable.Cols[cIdx].Width = new Unit(column.WidthPercent, ReferenceEnum.Self, DimensionEnum.Width);
            }

            // OnSplit prefers a page break before the first column of each split.
            if (oldSplitIx != column.SplitIndex && ReportInfo.PageBreak == PrintInfo.PageBreaksEnum.OnSplit)
            {
                _outputTable.Cols[cIdx].PageBreakBehavior = PageBreakBehaviorEnum.PreferredBreak;
            }
            oldSplitIx = column.SplitIndex;
            // Write-back is needed because ColumnLayout is a struct.
            _columnsOrder[cIdx] = column;
        }
    }

    private void DoIterateandInitRows()
    {
        // One CellSpanInfo per printed row and column, each with RowSpan 1 (the cell stands alone)
        // until GetRowHeight marks repeated values with 0.
        _cellsProcessingData = System.Array.CreateInstance(typeof(CellSpanInfo), _dataRowsCount, _columnsOrder.Count);
        for (int i = 0; i < _dataRowsCount; i++)
        {
            for (int j = 0; j < _columnsOrder.Count; j++)
            {
                _cellsProcessingData.SetValue(new CellSpanInfo(1, 0), i, j);
            }
        }
    }

    /// <summary>
    /// Loads the cell texts and styles of a row and measures its height.
    /// </summary>
    private int GetRowHeight(int rowNumber)
    {
        int retVal = 0;

        // In Hierarchical views the row counts as an expander row unless a merged column repeats
        // its value. Other views clear the flag for every column.
        bool isExpanderRow = true;
        HierarchyView hierarchy = null;
        if (Grid.DataView == DataViewEnum.Hierarchical)
        {
            hierarchy = (HierarchyView)Grid.ViewManager.ActiveView;
        }

        for (int i = 0; i < _columnsOrder.Count; i++)
        {
            ColumnLayout column = _columnsOrder[i];
            C1.Win.TrueDBGrid.C1DisplayColumn currentColumn = Grid.Splits[column.SplitIndex].DisplayColumns[column.ColumnIndex];
            column.Style = Grid.Splits[column.SplitIndex].GetCellStyle(rowNumber, currentColumn, !ReportInfo.ShowSelection, false);
            column.Style.Font = GetFont(column.Style.Font);

            // previousText is what the column held before: the previous row's text, or the heading
            // caption loaded by GetMaxHeadingHeight before the first row.
            string previousText = column.Text;
            column.Text = Grid.Splits[column.SplitIndex].GetData(rowNumber, currentColumn, -1).ToString();

            if (Grid.DataView == DataViewEnum.Hierarchical)
            {
                bool collapsed = false;
                bool canExpand = hierarchy.CanExpandRow(rowNumber, i, out collapsed);

                // In this view, level-0 columns are always treated as merged.
                column.Merged = column.Merged || currentColumn.DataColumn.Level == 0;

                bool topLevel = hierarchy.IsTopLevelRow(rowNumber);

                // Only column 0 of an expandable top-level row gets an expander image, opened or
                // closed according to its collapsed state.
                if (i == 0 && canExpand && topLevel)
                {
                    column.Style.ForeGroundPicturePosition = ForeGroundPicturePositionEnum.Near;
                    column.ImageTag = collapsed ? GroupClosedImageTag : GroupOpenedImageTag;
                    isExpanderRow = true;
                }
                else
                    column.ImageTag = "";

                // A repeated value in a merged column drops its image and stops the row from
                // counting as an expander row.
                if (column.Merged && previousText == column.Text && (!topLevel || currentColumn.Merge != MergeEnum.None))
                {
                    column.ImageTag = "";
                    isExpanderRow = false;
                }
            }
            else
            {
                isExpanderRow = false;
            }

            // The first column of a split always has a left divider; other columns follow the
            // previous column's divider style.
            if (column.ColumnIndex == 0)
            {
                column.HasLeftDivider = true;
            }
            else
            {
                column.HasLeftDivider = Grid.Splits[column.SplitIndex].DisplayColumns[column.ColumnIndex - 1].ColumnDivider.Style != LineStyleEnum.None;
            }

            ApplyValueItemPresentation(currentColumn, ref column.Text, ref column.Style);

            // In the first pass a repeated merged value gets RowSpan 0, so DoCountOwnedRows later
            // folds it into the row above. Writing passes only mark the column as having data.
            if (column.Merged && previousText == column.Text && !_columns && !isExpanderRow)
            {
                CellSpanInfo span = (CellSpanInfo)_cellsProcessingData.GetValue(rowNumber, i);
                span.RowSpan = 0;
                _cellsProcessingData.SetValue(span, rowNumber, i);
            }
            else
            {
                column.HasData = true;
            }

            _columnsOrder[i] = column;
            // Text is measured at the column's share of the page width, and the tallest column
            // sets the row height.
            int width = (int)(_pageWidth * column.WidthPercent / 100.0);
            int height = ConvertToDocumentPixels(MeasureTextHeight(column.Text, column.Style.Font, width));
            if (height > retVal)
            {
                retVal = height;
            }
        }

        // Clamp example: page 1000, header and footer 200, measured 900 gives 799, and with the
        // final +1 the row is 800, one unit below the free space.
        if (retVal >= _pageHeight - GetHeaderFooterHeight())
        {
            retVal = _pageHeight - GetHeaderFooterHeight() - 1;
        }
        return retVal + 1;
    }

    private int GetMaxHeadingHeight()
    {
        int retVal = 0;

        for (int i = 0; i < _columnsOrder.Count; i++)
        {
            ColumnLayout column = _columnsOrder[i];
            C1.Win.TrueDBGrid.C1DisplayColumn currentColumn = Grid.Splits[column.SplitIndex].DisplayColumns[column.ColumnIndex];
            // Loads heading styles and captions into _columnsOrder as a side effect. Returns
            // pixels plus 1, which the caller converts.
            column.Style = Grid.Splits[column.SplitIndex].GetHeadingStyle(currentColumn);
            column.Style.Font = GetFont(column.Style.Font);

            column.Text = Grid.Splits[column.SplitIndex].DisplayColumns[column.ColumnIndex].DataColumn.Caption;
            _columnsOrder[i] = column;

            int width = (int)(_pageWidth * column.WidthPercent / 100.0);

            int tmpRetVal = MeasureTextHeight(column.Text, column.Style.Font, width);
            if (tmpRetVal > retVal)
            {
                retVal = tmpRetVal;
            }
        }

        return retVal + 1;
    }

    /// <summary>
    /// Adds the count of following merged rows to the first row of each merge.
    /// </summary>
    private void DoCountOwnedRows(int pos1, int pos2)
    {
        for (int i = 0; i < _columnsOrder.Count; i++)
        {
            int count = 0;

            // Walks bottom-up, counting covered rows (RowSpan 0) and adding the count to the next
            // standalone row above. Column spans 1,0,0,1,0 become 3,0,0,2,0. Values above 1 count
            // as covered, so it must run only once on fresh 1/0 marks.
            for (int j = pos2; j >= pos1; j--)
            {
                CellSpanInfo span = (CellSpanInfo)_cellsProcessingData.GetValue(j, i);
                if (span.RowSpan == 1)
                {
                    span.RowSpan += count;
                    _cellsProcessingData.SetValue(span, j, i);
                    count = 0;
                }
                else
                {
                    count++;
                }
            }
        }
    }

    private void DoFillForEachOwnedRow(int pos)
    {
        // Resets every cell of one row to a standalone RowSpan of 1.
        for (int i = 0; i < _columnsOrder.Count; i++)
        {
            CellSpanInfo span = (CellSpanInfo)_cellsProcessingData.GetValue(pos, i);
            span.RowSpan = 1;
            _cellsProcessingData.SetValue(span, pos, i);
        }
    }

    /// <summary>
    /// Builds the table of a child grid inside the document of the parent grid.
    /// </summary>
    /// <param name="document">Document of the parent grid</param>
    /// <returns>Table with the child grid</returns>
    private C1.FenleVelClient.RenderTable BuildChildTable(C1.FenleVelClient.C1PrintDocument document)
    {
        _outputDocument = document;
        InitForEachData();
        // Same pass logic as CreatePrintDocument, but with no page header, footer or size limits;
        // the header and footer heights stay 0 from InitForEachData.
        this._columns = !NeedsTwoPasses();
        this._childOpened = _columns;
        Grid.ViewManager.SetActiveView(Grid.Splits[0]);
        RenderTable _outputTable = InitNewTable();
        _outputTable.SplitVertBehavior = C1.FenleVelClient.SplitBehaviorEnum.SplitIfNeeded;
        // Forces FitIntoArea on ReportInfo before the columns are sized.
        ReportInfo.PageBreak = PrintInfo.PageBreaksEnum.FitIntoArea;
        EvaluateGridDataViewRows(_outputTable);
        DoIterateandInitRows();
        // The width becomes auto only after the columns were sized, so EvaluateGridDataViewRows
        // saw the width InitNewTable chose.
        _outputTable.Width = (Unit)"auto";
        // The child caption is blanked for the build so that no caption row prints, and it is
        // restored at the end.
        string caption = Grid.Caption;
        Grid.Caption = "";
        int passes = this._columns ? 1 : 2;
        for (int pass = 1; pass <= passes; pass++)
        {
            if (this._columns)
            {
                this.InitForEachPage();
                DoCountOwnedRows(0, _dataRowsCount - 1);
            }
            switch (Grid.DataView)
            {
                case DataViewEnum.Normal:
                case DataViewEnum.Inverted:
                case DataViewEnum.Form:
                case DataViewEnum.GroupBy:
                case DataViewEnum.Hierarchical:
                    this.BuildDataRows(_outputTable);
                    break;
                case DataViewEnum.MultipleLines:
                case DataViewEnum.MultipleLinesFixed:
                    this._multiline = true;
                    this.PreparePassMultilineProcessing(_outputTable);
                    break;
            }
            this._pageCount = this._pageNumber;
            this._columns = true;
        }
        Grid.Caption = caption;
        return _outputTable;
    }
    #endregion

    /// <summary>
    /// Sorts columns by their right edge.
    /// </summary>
    private class ByPositionComparer : System.Collections.Generic.IComparer<ColumnLayout>
    {
        int System.Collections.Generic.IComparer<ColumnLayout>.Compare(ColumnLayout a, ColumnLayout b)
        {
            // Ascending by Extent. List.Sort is unstable, so columns with equal edges keep no
            // defined order.
            return a.Extent - b.Extent;
        }
    }

    /// <summary>
    /// Sorts columns by their index in the grid.
    /// </summary>
    private class ByColumnIndexComparer : System.Collections.Generic.IComparer<ColumnLayout>
    {
        int System.Collections.Generic.IComparer<ColumnLayout>.Compare(ColumnLayout a, ColumnLayout b)
        {
            // Ascending by grid column index; this restores grid order after the sort by edge.
            return a.ColumnIndex - b.ColumnIndex;
        }
    }

    /// <summary>
    /// Row span information of a cell.
    /// </summary>
    private struct CellSpanInfo
    {
        /// <summary>
        /// 1 means the cell starts here and stands alone, 0 means a cell above covers it, and a
        /// value above 1 (after DoCountOwnedRows) is the number of rows the cell spans.
        /// </summary>
        public int RowSpan;
        public int Reserved;
        public CellSpanInfo(int rowSpan, int reserved)
        {
            this.RowSpan = rowSpan;
            this.Reserved = reserved;
        }
    }

    private enum OptionKind
    {
        /// <summary>
        /// Indexes of the left, center and right parts in the split header and footer arrays.
        /// </summary>
        Left = 0,
        Center = 1,
        Right = 2
    }

    private enum ItemKind
    {
        blsplit = 0,
        blwdth = 1,
        blOWav = 2,
        font = 3,
        backClr = 4,
        forClr = 5,
        minHeight = 6,
        align = 7,
        format = 8,
        padding = 9
    }

    /// <summary>
    /// Layout information of a printed column.
    /// </summary>
    private struct ColumnLayout
    {
        /// <summary>
        /// Split number (line number in the multiple lines view)
        /// </summary>
        public int SplitIndex;
        /// <summary>
        /// Position of the grid column
        /// </summary>
        public int ColumnIndex;
        /// <summary>
        /// Width of the grid column
        /// </summary>
        public int Width;
        /// <summary>
        /// Percent of the page width
        /// </summary>
        public double WidthPercent;
        /// <summary>
        /// Left edge, in percent of the page width
        /// </summary>
        public double LeftPercent;
        /// <summary>
        /// Width (right edge in the multiple lines view), in document units
        /// </summary>
        public int Extent;
        /// <summary>
        /// Number of the vertical split
        /// </summary>
        public int VerticalSplit;
        /// <summary>
        /// Cell or header text
        /// </summary>
        public string Text;
        /// <summary>
        /// Cell or header style
        /// </summary>
        public C1.Win.TrueDBGrid.Style Style;
        /// <summary>
        /// Dictionary tag of the cell image
        /// </summary>
        public string ImageTag;
        /// <summary>
        /// Column cells are merged
        /// </summary>
        public bool Merged;
        /// <summary>
        /// Cell prints its data
        /// </summary>
        public bool HasData;
        /// <summary>
        /// Column has a divider line at the left
        /// </summary>
        public bool HasLeftDivider;
        /// <summary>
        /// Count of horizontally merged cells
        /// </summary>
        public int SpanCols;
    }
}
