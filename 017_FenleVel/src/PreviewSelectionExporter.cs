/*
 * Exports the current preview selection page by page, either as metafile images paired with their
 * selected text fragments or as plain text lines. Pages run from the selection's FirstPage for
 * RangeCount pages, and each page's text comes from the selection itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Text;
using C1.FenleVel;
using C1.FenleVel.Export;
using C1.Win.FenleVel;

internal class PreviewSelectionExporter
{
    private PreviewSelection selection;
    public PreviewSelection Selection
    {
        get
        {
            return selection;
        }
        private set
        {
            selection = value;
        }
    }

    public PreviewSelectionExporter(PreviewSelection selection)
    {
        this.Selection = selection;
    }

    /// <summary>
    /// Yields one EMF page with its fragments for each selected page. An EMF made by conversion is
    /// disposed when the caller asks for the next item, so each page must be used before iterating
    /// on.
    /// </summary>
    public IEnumerable<EmfTextPage> GetEmfPages()
    {
        int firstPage = this.Selection.FirstPage;
        int pageCount = this.Selection.RangeCount;
        for (int pageIndex = firstPage; pageIndex < firstPage + pageCount; pageIndex++)
        {
            Metafile image = this.Selection.Pane.Pages[pageIndex].GetImage(false) as Metafile;
            Metafile emf = GraphicsUtils.ConvertToEmf(image, null);
            List<EmfTextFragment> fragments = this.Selection.GetFragments(pageIndex);
            yield return new EmfTextPage(emf, fragments);
            if (!ReferenceEquals(emf, image))
            {
                emf.Dispose();
            }
        }
    }

    public IEnumerable<string> GetLines()
    {
        int firstPage = this.Selection.FirstPage;
        int pageCount = this.Selection.RangeCount;
        for (int pageIndex = firstPage; pageIndex < firstPage + pageCount; pageIndex++)
        {
            List<string> lines = this.Selection.GetPageLines(pageIndex);
            foreach (string line in lines)
            {
                yield return line;
            }
        }
    }

    /// <summary>
    /// Joins all lines with Environment.NewLine and drops the trailing one, so an empty selection
    /// gives an empty string.
    /// </summary>
    public string GetText()
    {
        StringBuilder text = new StringBuilder();
        foreach (string line in this.GetLines())
        {
            text.Append(line);
            text.Append(Environment.NewLine);
        }
        if (text.Length > 0)
        {
            text.Remove(text.Length - Environment.NewLine.Length, Environment.NewLine.Length);
        }
        return text.ToString();
    }
}
