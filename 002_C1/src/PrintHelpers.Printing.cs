/*
 * Printing helpers for Windows Forms. CreatePrintDocument builds a PrintDocument from cloned
 * printer settings and copies page settings onto it, matching paper source, resolution and paper
 * size against what the printer reports. ShowPageSetup adjusts a PageSetupDialog's paper size and
 * margins before showing it. UsesMetricMeasurement and GetLocaleString read the user's locale
 * through a Win32 wrapper to decide whether the margins need converting.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Printing;
using System.Windows.Forms;

internal static partial class PrintHelpers
{
    internal static PrintDocument CreatePrintDocument(PageSettings pageSettings, PrinterSettings printerSettings)
    {
        PrintDocument doc = new PrintDocument();
        // The printer and its mode are copied (Mono has no DEVNAMES/DEVMODE handles).
        doc.PrinterSettings = (PrinterSettings)printerSettings.Clone();

        doc.DefaultPageSettings.Color = pageSettings.Color;
        doc.DefaultPageSettings.Landscape = pageSettings.Landscape;
        doc.DefaultPageSettings.Margins.Left = pageSettings.Margins.Left;
        doc.DefaultPageSettings.Margins.Right = pageSettings.Margins.Right;
        doc.DefaultPageSettings.Margins.Top = pageSettings.Margins.Top;
        doc.DefaultPageSettings.Margins.Bottom = pageSettings.Margins.Bottom;
        PaperSource srcFound = null;
        // Custom sources share one Kind, so they are told apart by RawKind; other sources match on
        // Kind alone. In both cases the first match wins.
        if (pageSettings.PaperSource.Kind == PaperSourceKind.Custom)
        {
            foreach (PaperSource src in doc.PrinterSettings.PaperSources)
            {
                if (src.Kind == PaperSourceKind.Custom && src.RawKind == pageSettings.PaperSource.RawKind)
                {
                    srcFound = src;
                    break;
                }
            }
        }
        else
        {
            foreach (PaperSource src in doc.PrinterSettings.PaperSources)
            {
                if (src.Kind == pageSettings.PaperSource.Kind)
                {
                    srcFound = src;
                    break;
                }
            }
        }
        if (srcFound == null)
        {
            // there can be a printer model, which does not have printer source returned in the PrinterSettings.PaperSources.
            srcFound = new PaperSource();
            srcFound.SourceName = pageSettings.PaperSource.SourceName;
            srcFound.RawKind = pageSettings.PaperSource.RawKind;
        }
        doc.DefaultPageSettings.PaperSource = srcFound;
        // A custom resolution is rebuilt from its Kind, X and Y. Any other kind is looked up among
        // the printer's resolutions, and if it is missing the document keeps its default.
        if (pageSettings.PrinterResolution != null && pageSettings.PrinterResolution.Kind == PrinterResolutionKind.Custom)
        {
            // Copy the information from the constant-valued property into the
            // property that can change
            PrinterResolution pr = new PrinterResolution();
            pr.Kind = pageSettings.PrinterResolution.Kind;
            pr.X = pageSettings.PrinterResolution.X;
            pr.Y = pageSettings.PrinterResolution.Y;
            // and set it back to the document.
            doc.DefaultPageSettings.PrinterResolution = pr;
        }
        else
        {
            foreach (PrinterResolution p in doc.PrinterSettings.PrinterResolutions)
            {
                if (p.Kind == pageSettings.PrinterResolution.Kind)
                {
                    doc.DefaultPageSettings.PrinterResolution = p;
                    break;
                }
            }
        }
        // The paper size is replaced only when the printer lists the requested kind and the
        // document's default differs. The value assigned is the caller's PaperSize, not the
        // printer's entry.
        foreach (PaperSize ps in doc.PrinterSettings.PaperSizes)
        {
            if (ps.Kind == pageSettings.PaperSize.Kind && doc.DefaultPageSettings.PaperSize.Kind != pageSettings.PaperSize.Kind)
            {
                doc.DefaultPageSettings.PaperSize = pageSettings.PaperSize;
                break;
            }
        }
        return doc;
    }

    internal static DialogResult ShowPageSetup(PageSetupDialog dlg, Form owner)
    {
        System.Drawing.Printing.PaperSize currentPaperSize = dlg.PageSettings.PaperSize;
        // A custom paper size whose width and height equal a standard size of the printer is
        // replaced by the first such standard entry before the dialog opens.
        if (currentPaperSize.Kind == PaperKind.Custom)
        {
            foreach (PaperSize p in dlg.PrinterSettings.PaperSizes)
            {
                if ((p.Kind != PaperKind.Custom) && (currentPaperSize.Width == p.Width) && (currentPaperSize.Height == p.Height))
                {
                    dlg.PageSettings.PaperSize = p;
                    break;
                }
            }
        }

        // Windows' dialog reads the margins in tenths of a millimetre in a metric region; Mono's
        // reads hundredths of an inch and converts them itself.
        if (UsesMetricMeasurement() && Type.GetType("Mono.Runtime") == null)
        {
            // Margins are changed in place on the dialog's PageSettings. Example: a 1-inch margin
            // stored as 100 becomes 254.
            Margins margins = dlg.PageSettings.Margins;

            // convert from inches to mm
            margins.Left = (int)Math.Round(margins.Left / 100.0f * 254.0f);
            margins.Top = (int)Math.Round(margins.Top / 100.0f * 254.0f);
            margins.Right = (int)Math.Round(margins.Right / 100.0f * 254.0f);
            margins.Bottom = (int)Math.Round(margins.Bottom / 100.0f * 254.0f);
        }

        DialogResult result = dlg.ShowDialog(owner);

        return (result);
    }

    internal static bool UsesMetricMeasurement()
    {
        // The measurement setting is "0" for metric and "1" for U.S. units, so only the first
        // character is checked.
        return (GetLocaleString((uint)(0x400 /*User Default*/), (uint)(0xd /*LOCALE_IMEASURE*/))[0] == '0');
    }

    internal static unsafe string GetLocaleString(uint lcid, uint lcinfo)
    {
        // A first call with no buffer gets the required length. The second call fills a buffer of
        // that length, pinned with fixed so native code can write into it.
        int cchData = C1.Util.Win.Win32.GetLocaleInfoUnsafe(lcid, lcinfo, null, 0);

        if (cchData > 0)
        {
            char[] buffData = new char[cchData];

            fixed (char* buffCast = buffData)
            {
                cchData = C1.Util.Win.Win32.GetLocaleInfoUnsafe(lcid, lcinfo, buffCast, cchData);
            }

            if (cchData > 0)
            {
                string result = new string(buffData);
                // Trailing null characters, including the terminator counted in the length, are
                // removed. A failed call or an empty result gives an empty string.
                result = result.TrimEnd('\0');

                if (result.Length <= 0)
                {
                    return (string.Empty);
                }

                return (result);
            }
        }
        return (string.Empty);
    }
}
