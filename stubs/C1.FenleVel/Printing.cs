// Stand-in for the print-document engine (C1.FenleVel): printing (the print manager, its options
// and page range, page placement on paper, a progress window) and drawing helpers.
// Compiled into C1.PrintDocument.8 (see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using C1.Win;

namespace C1.FenleVel
{
    public enum PageScalingEnum
    {
        /// <summary>Pages print at their size.</summary>
        None,
        /// <summary>Pages are scaled to fill the printable area.</summary>
        FitToPrintableArea,
    }

    public class C1PrintOptions : INotifyPropertyChanged
    {
        bool _autoRotate = true;
        bool _autoPaperSource;
        PageScalingEnum _pageScaling;

        public event PropertyChangedEventHandler PropertyChanged;

        void Changed(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>Turns a page whose orientation differs from the paper's.</summary>
        public bool AutoRotate
        {
            get { return _autoRotate; }
            set { if (_autoRotate != value) { _autoRotate = value; Changed("AutoRotate"); } }
        }

        /// <summary>Picks for each page the printer's paper of its size.</summary>
        public bool AutoPaperSource
        {
            get { return _autoPaperSource; }
            set { if (_autoPaperSource != value) { _autoPaperSource = value; Changed("AutoPaperSource"); } }
        }

        public PageScalingEnum PageScaling
        {
            get { return _pageScaling; }
            set { if (_pageScaling != value) { _pageScaling = value; Changed("PageScaling"); } }
        }
    }

    /// <summary>The pages to print, as 0-based indexes.</summary>
    public class OutputRange
    {
        readonly int[] _pageIndexes;

        /// <summary>All <paramref name="pageCount"/> pages.</summary>
        public OutputRange(int pageCount)
        {
            _pageIndexes = new int[Math.Max(0, pageCount)];
            for (int i = 0; i < _pageIndexes.Length; i++)
                _pageIndexes[i] = i;
        }

        /// <summary>Pages with the numbers <paramref name="fromPage"/> to <paramref name="toPage"/> (1-based).</summary>
        public OutputRange(int fromPage, int toPage)
        {
            _pageIndexes = new int[Math.Max(0, toPage - fromPage + 1)];
            for (int i = 0; i < _pageIndexes.Length; i++)
                _pageIndexes[i] = fromPage - 1 + i;
        }

        /// <summary>The pages with these numbers (1-based).</summary>
        public OutputRange(int[] pageNumbers)
        {
            _pageIndexes = Array.ConvertAll(pageNumbers ?? new int[0], n => n - 1);
        }

        public int[] PageIndexes { get { return (int[])_pageIndexes.Clone(); } }
    }

    public class AdjustPrintPageEventArgs : EventArgs
    {
        internal AdjustPrintPageEventArgs(int pageIndex, RectangleF bounds)
        {
            PageIndex = pageIndex;
            Bounds = bounds;
        }

        /// <summary>Index of the page being printed.</summary>
        public int PageIndex { get; private set; }

        /// <summary>Where on the paper the page is drawn, in hundredths of an inch; handlers may move it.</summary>
        public RectangleF Bounds { get; set; }
    }

    public delegate void AdjustPrintPageEventHandler(object sender, AdjustPrintPageEventArgs e);

    public delegate void PrintQueryPageSettingsEventHandler(object sender, QueryPageSettingsEventArgs e);

    /// <summary>
    /// Prints a document (a print document, a multi-document or a list of page images) through a
    /// System.Drawing print document, page by page.
    /// </summary>
    public class C1PrintManager
    {
        public C1PrintManager()
        {
            PrintOptions = new C1PrintOptions();
        }

        public object Document { get; set; }

        /// <summary>Pages to print; all when null.</summary>
        public OutputRange Range { get; set; }

        public C1PrintOptions PrintOptions { get; set; }

        public event LongOperationEventHandler LongOperation;
        public event ErrorEventHandler Error;
        public event AdjustPrintPageEventHandler AdjustPrintPage;
        public event PrintQueryPageSettingsEventHandler QueryPageSettings;

        /// <summary>Whether the manager prints the object itself rather than its page images.</summary>
        public static bool IsSupportedDocument(object document)
        {
            return document is C1PrintDocument || document is C1MultiDocument;
        }

        int PageCount
        {
            get
            {
                if (Document is C1PrintDocument) return ((C1PrintDocument)Document).Pages.Count;
                if (Document is C1MultiDocument) return ((C1MultiDocument)Document).PageCount;
                if (Document is ICollection) return ((ICollection)Document).Count;
                return 0;
            }
        }

        /// <summary>The page drawn at the printer's resolution.</summary>
        Image GetPageImage(int index, float dpi)
        {
            if (Document is C1PrintDocument) return ((C1PrintDocument)Document).Pages[index].AsImage(dpi);
            if (Document is C1MultiDocument) return ((C1MultiDocument)Document).GetPageImage(index, dpi);
            int i = 0;
            foreach (object o in (IEnumerable)Document)
                if (i++ == index)
                    return (Image)((Image)o).Clone();
            return null;
        }

        /// <summary>Prints the range; false when there was nothing to print or a handler cancelled.</summary>
        public bool Print(PrinterSettings printerSettings, PageSettings pageSettings)
        {
            int[] pages = (Range ?? new OutputRange(PageCount)).PageIndexes;
            pages = Array.FindAll(pages, p => p >= 0 && p < PageCount);
            if (pages.Length == 0)
                return false;
            int next = 0;
            bool cancelled = false;
            using (PrintDocument pd = new PrintDocument())
            {
                pd.PrintController = new StandardPrintController();
                if (printerSettings != null)
                    pd.PrinterSettings = printerSettings;
                if (pageSettings != null)
                    pd.DefaultPageSettings = (PageSettings)pageSettings.Clone();
                pd.QueryPageSettings += (s, e) =>
                {
                    if (QueryPageSettings != null)
                        QueryPageSettings(this, e);
                };
                pd.PrintPage += (s, e) =>
                {
                    int index = pages[next];
                    RectangleF area = PrintOptions.PageScaling == PageScalingEnum.None
                        ? (RectangleF)e.PageBounds : (RectangleF)e.MarginBounds;
                    using (Image img = GetPageImage(index, e.Graphics.DpiX))
                    {
                        // An image without a resolution has a pixel per hundredth of an inch.
                        float dpiX = img.HorizontalResolution > 0 ? img.HorizontalResolution : 100, dpiY = img.VerticalResolution > 0 ? img.VerticalResolution : 100;
                        SizeF size = new SizeF(img.Width * 100f / dpiX, img.Height * 100f / dpiY);
                        double scale = PrintOptions.PageScaling == PageScalingEnum.None ? 1
                            : Math.Min(area.Width / size.Width, area.Height / size.Height);
                        AdjustPrintPageEventArgs a = new AdjustPrintPageEventArgs(index,
                            new RectangleF(area.Location, DrawingUtil.ZoomSize(size, scale)));
                        if (AdjustPrintPage != null)
                            AdjustPrintPage(this, a);
                        e.Graphics.PageUnit = GraphicsUnit.Display;
                        e.Graphics.DrawImage(img, a.Bounds);
                    }
                    next++;
                    e.HasMorePages = next < pages.Length;
                    if (LongOperation != null)
                    {
                        LongOperationEventArgs lo = new LongOperationEventArgs((double)next / pages.Length, true);
                        LongOperation(this, lo);
                        if (lo.Cancel)
                        {
                            cancelled = true;
                            e.Cancel = true;
                        }
                    }
                };
                try
                {
                    pd.Print();
                }
                catch (Exception ex)
                {
                    if (Error == null)
                        throw;
                    Error(this, new ErrorEventArgs(ex));
                    return false;
                }
            }
            return !cancelled;
        }
    }

    /// <summary>Renders a System.Drawing print document into page images.</summary>
    public static class C1PrintController
    {
        public static ArrayList MakePageImageList(PrintDocument document)
        {
            if (!document.PrinterSettings.IsValid)
                return MakePageImageListWithoutPrinter(document);
            PrintController old = document.PrintController;
            PageImageController preview = new PageImageController();
            document.PrintController = preview;
            try
            {
                document.Print();
            }
            finally
            {
                document.PrintController = old;
            }
            return preview.Images;
        }

        // Draws each page on a white bitmap of its paper, turned for Landscape (Mono's preview
        // controller gives landscape pages portrait bitmaps).
        sealed class PageImageController : PrintController
        {
            internal readonly ArrayList Images = new ArrayList();
            Graphics _graphics;

            public override Graphics OnStartPage(PrintDocument document, PrintPageEventArgs e)
            {
                PaperSize paper = e.PageSettings.PaperSize;
                bool turn = e.PageSettings.Landscape;
                Bitmap b = new Bitmap(turn ? paper.Height : paper.Width, turn ? paper.Width : paper.Height);
                b.SetResolution(100, 100);
                Images.Add(b);
                _graphics = Graphics.FromImage(b);
                _graphics.Clear(Color.White);
                _graphics.PageUnit = GraphicsUnit.Display;
                return _graphics;
            }

            public override void OnEndPage(PrintDocument document, PrintPageEventArgs e)
            {
                _graphics.Dispose();
            }
        }

        // Without a printer the runtime's page settings can't be read (Mono throws
        // InvalidPrinterException), so the document's print events are raised here on letter-size
        // bitmaps (8.5 x 11 in, 1 in margins, 100 dpi).
        static ArrayList MakePageImageListWithoutPrinter(PrintDocument document)
        {
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            Action<string, object> raise = (name, args) => typeof(PrintDocument).GetMethod(name, flags).Invoke(document, new object[] { args });
            Rectangle page = new Rectangle(0, 0, 850, 1100);
            Rectangle margins = Rectangle.FromLTRB(100, 100, 750, 1000);
            ArrayList images = new ArrayList();
            raise("OnBeginPrint", new PrintEventArgs());
            try
            {
                PrintPageEventArgs e;
                do
                {
                    Bitmap b = new Bitmap(page.Width, page.Height);
                    b.SetResolution(100, 100);
                    using (Graphics g = Graphics.FromImage(b))
                    {
                        g.Clear(Color.White);
                        g.PageUnit = GraphicsUnit.Display;
                        e = new PrintPageEventArgs(g, margins, page, document.DefaultPageSettings);
                        raise("OnPrintPage", e);
                    }
                    if (e.Cancel)
                        b.Dispose();
                    else
                        images.Add(b);
                }
                while (e.HasMorePages && !e.Cancel);
            }
            finally
            {
                raise("OnEndPrint", new PrintEventArgs());
            }
            return images;
        }
    }

    /// <summary>Places document pages on paper.</summary>
    public static class PrintingUtil
    {
        /// <summary>Paper size and body bounds of a laid-out page in <paramref name="unit"/>.</summary>
        public static void LayoutPage(ResolvedPage page, UnitTypeEnum unit, float dpiX, float dpiY, out SizeF paperSize, out RectangleF bodyBounds)
        {
            C1PrintDocument doc = page.Document;
            paperSize = new SizeF((float)doc.FromRU(page.FullWidth, unit, dpiX), (float)doc.FromRU(page.FullHeight, unit, dpiY));
            bodyBounds = doc.FromRU(page.Body.Bounds, unit, dpiX, dpiY).ToRectangleF();
        }

        /// <summary>Paper size and margin bounds of a page image under <paramref name="pageSettings"/> (the image's own size without them, or without a printer to read them from).</summary>
        public static void LayoutPage(Image image, PageSettings pageSettings, UnitTypeEnum unit, float dpiX, float dpiY, out SizeF paperSize, out RectangleF bodyBounds)
        {
            if (pageSettings == null || !pageSettings.PrinterSettings.IsValid)
            {
                paperSize = new SizeF(
                    (float)Utils.ConvertUnits(image.Width, UnitTypeEnum.Pixel, unit, image.HorizontalResolution, dpiX),
                    (float)Utils.ConvertUnits(image.Height, UnitTypeEnum.Pixel, unit, image.VerticalResolution, dpiY));
                bodyBounds = new RectangleF(PointF.Empty, paperSize);
                return;
            }
            // The paper (Bounds are the margin bounds under Mono), turned for Landscape; the side
            // too long for the page image's aspect is shortened, so the image is not distorted.
            PaperSize ps = pageSettings.PaperSize;
            SizeF b = pageSettings.Landscape ? new SizeF(ps.Height, ps.Width) : new SizeF(ps.Width, ps.Height);
            float aspect = (float)image.Width / image.Height;
            if (b.Width > b.Height * aspect)
                b.Width = b.Height * aspect;
            else
                b.Height = b.Width / aspect;
            Margins m = pageSettings.Margins;
            Func<double, float, float> cx = (v, dpi) => (float)Utils.ConvertUnits(v, UnitTypeEnum.HundredthsOfAnInch, unit, 100, dpi);
            paperSize = new SizeF(cx(b.Width, dpiX), cx(b.Height, dpiY));
            bodyBounds = RectangleF.FromLTRB(cx(m.Left, dpiX), cx(m.Top, dpiY), cx(b.Width - m.Right, dpiX), cx(b.Height - m.Bottom, dpiY));
        }

        /// <summary>Whether page and paper have different orientations.</summary>
        public static bool ShouldRotate(SizeF pageSize, SizeF paperSize)
        {
            return (pageSize.Width > pageSize.Height) != (paperSize.Width > paperSize.Height);
        }

        /// <summary>The printer's landscape angle (90 when it cannot be asked).</summary>
        public static int LandscapeAngle(PrinterSettings printerSettings)
        {
            try
            {
                return printerSettings == null ? 90 : printerSettings.LandscapeAngle;
            }
            catch (Exception)
            {
                return 90;
            }
        }

        /// <summary>The turn that puts a portrait page on landscape paper: 90 or 270 degrees.</summary>
        public static int PaperRotationAngle(int landscapeAngle)
        {
            return landscapeAngle == 270 ? 270 : 90;
        }

        /// <summary>Turns the paper and a rectangle on it by the angle (clockwise).</summary>
        public static void RotatePaper(int angle, ref SizeF paperSize, ref RectangleF rect)
        {
            if (angle == 270)
                rect = new RectangleF(rect.Y, paperSize.Width - rect.Right, rect.Height, rect.Width);
            else
                rect = new RectangleF(paperSize.Height - rect.Bottom, rect.X, rect.Height, rect.Width);
            paperSize = new SizeF(paperSize.Height, paperSize.Width);
        }

        /// <summary>
        /// Where (upper left), at what scale and whether turned a page goes on the paper's
        /// printable area.
        /// </summary>
        public static void LayoutPrintPage(SizeF pageSize, RectangleF pageRect, int landscapeAngle, SizeF paperSize, RectangleF printableArea,
            C1PrintOptions options, out PointF ul, out double scale, out bool rotate)
        {
            rotate = options.AutoRotate && ShouldRotate(pageSize, paperSize);
            SizeF size = rotate ? DrawingUtil.RotateSize(pageSize) : pageSize;
            scale = options.PageScaling == PageScalingEnum.None || size.Width <= 0 || size.Height <= 0 ? 1
                : Math.Min(printableArea.Width / size.Width, printableArea.Height / size.Height);
            ul = options.PageScaling == PageScalingEnum.None ? PointF.Empty : printableArea.Location;
        }

        /// <summary>Gives the page settings the printer's paper of the same size, when it has one.</summary>
        public static void AdjustPaperSize(PageSettings pageSettings, PrinterSettings printerSettings)
        {
            if (pageSettings == null || printerSettings == null)
                return;
            PaperSize wanted = pageSettings.PaperSize;
            try
            {
                foreach (PaperSize p in printerSettings.PaperSizes)
                    if (Math.Abs(p.Width - wanted.Width) <= 1 && Math.Abs(p.Height - wanted.Height) <= 1)
                    {
                        pageSettings.PaperSize = p;
                        return;
                    }
            }
            catch (InvalidPrinterException)
            {
            }
        }
    }

    /// <summary>Rectangle and size arithmetic.</summary>
    public static class DrawingUtil
    {
        public static RectangleF ZoomRect(RectangleF r, double zoom)
        {
            return ZoomRect(r, zoom, zoom);
        }

        public static RectangleF ZoomRect(RectangleF r, double zoomX, double zoomY)
        {
            return new RectangleF((float)(r.X * zoomX), (float)(r.Y * zoomY), (float)(r.Width * zoomX), (float)(r.Height * zoomY));
        }

        public static Rectangle ZoomRect(Rectangle r, double zoom)
        {
            return Rectangle.Round(ZoomRect((RectangleF)r, zoom, zoom));
        }

        public static SizeF ZoomSize(SizeF s, double zoom)
        {
            return ZoomSize(s, zoom, zoom);
        }

        public static SizeF ZoomSize(SizeF s, double zoomX, double zoomY)
        {
            return new SizeF((float)(s.Width * zoomX), (float)(s.Height * zoomY));
        }

        public static SizeF RotateSize(SizeF s)
        {
            return new SizeF(s.Height, s.Width);
        }

        /// <summary>The rectangle spanned by two corners, in any order.</summary>
        public static Rectangle RectFromCorners(Point a, Point b)
        {
            return Rectangle.FromLTRB(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
        }

        /// <summary>A rectangle of <paramref name="size"/> centred in <paramref name="bounds"/>.</summary>
        public static RectangleF CenterRect(SizeF size, RectangleF bounds)
        {
            return new RectangleF(bounds.X + (bounds.Width - size.Width) / 2, bounds.Y + (bounds.Height - size.Height) / 2, size.Width, size.Height);
        }

        public static Rectangle CenterRect(Size size, Rectangle bounds)
        {
            return new Rectangle(bounds.X + (bounds.Width - size.Width) / 2, bounds.Y + (bounds.Height - size.Height) / 2, size.Width, size.Height);
        }
    }

    /// <summary>Information a metafile's header gives.</summary>
    public struct MetafileInfo
    {
        /// <summary>Resolution of the device the metafile was recorded against.</summary>
        public PointF ReferenceGraphicsDpi;
    }

    /// <summary>A graphics object and what it draws on, released together.</summary>
    public sealed class GraphicsHolder : IDisposable
    {
        readonly Bitmap _bitmap;

        GraphicsHolder(Bitmap bitmap)
        {
            _bitmap = bitmap;
            Graphics = Graphics.FromImage(bitmap);
        }

        /// <summary>A graphics on a 1x1 bitmap, for measuring.</summary>
        public static GraphicsHolder FromBitmap()
        {
            return new GraphicsHolder(new Bitmap(1, 1));
        }

        public Graphics Graphics { get; private set; }

        public void Dispose()
        {
            Graphics.Dispose();
            _bitmap.Dispose();
        }
    }

    public static partial class GraphicsUtils
    {
        public static MemoryStream SaveImageToStream(Image image, ImageFormat format)
        {
            MemoryStream ms = new MemoryStream();
            if (format == null || format.Guid == ImageFormat.MemoryBmp.Guid)
                format = ImageFormat.Png;
            image.Save(ms, format);
            ms.Position = 0;
            return ms;
        }

        public static Metafile ReadMetafileFromMemory(byte[] data)
        {
            return new Metafile(new MemoryStream(data));
        }

        public static void GetMetafileInfo(Metafile metafile, out MetafileInfo info)
        {
            MetafileHeader h = metafile.GetMetafileHeader();
            info.ReferenceGraphicsDpi = new PointF(h.DpiX, h.DpiY);
        }

        /// <summary>The metafile as an EMF (it is returned itself when it is one).</summary>
        public static Metafile ConvertToEmf(Image image, Graphics referenceGraphics)
        {
            Metafile mf = image as Metafile;
            if (mf != null && mf.GetMetafileHeader().IsEmfOrEmfPlus())
                return mf;
            using (GraphicsHolder h = referenceGraphics == null ? GraphicsHolder.FromBitmap() : null)
            {
                Graphics g = referenceGraphics ?? h.Graphics;
                IntPtr hdc = g.GetHdc();
                Metafile emf;
                try
                {
                    emf = new Metafile(hdc, new RectangleF(0, 0, image.Width, image.Height), MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);
                }
                finally
                {
                    g.ReleaseHdc(hdc);
                }
                using (Graphics eg = Graphics.FromImage(emf))
                    eg.DrawImage(image, 0, 0, image.Width, image.Height);
                return emf;
            }
        }

        /// <summary>Whether two images have the same size and pixels (<paramref name="exact"/>: also the same pixel format).</summary>
        public static bool IsImagesContentEqual(Image a, Image b, bool exact)
        {
            if (a == null || b == null)
                return a == b;
            if (a.Size != b.Size || (exact && a.PixelFormat != b.PixelFormat))
                return false;
            using (Bitmap ba = new Bitmap(a))
            using (Bitmap bb = new Bitmap(b))
                for (int y = 0; y < ba.Height; y++)
                    for (int x = 0; x < ba.Width; x++)
                        if (ba.GetPixel(x, y) != bb.GetPixel(x, y))
                            return false;
            return true;
        }

        public static bool IsImageEqualToolStripItemImage(Image image, ToolStripItem item)
        {
            return IsImagesContentEqual(image, item.Image, false);
        }
    }
}

namespace C1.FenleVel.Forms
{
    /// <summary>Prints with a small window showing the progress and a Cancel button.</summary>
    public class ProgressForm : Form
    {
        readonly ProgressBar _bar = new ProgressBar { Dock = DockStyle.Top, Maximum = 100 };
        bool _cancel;

        ProgressForm()
        {
            Text = "Printing";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(300, 60);
            Button cancel = new Button { Text = "Cancel", Dock = DockStyle.Bottom };
            cancel.Click += (s, e) => _cancel = true;
            Controls.Add(cancel);
            Controls.Add(_bar);
        }

        public static bool DoPrint(C1PrintManager printManager, PrinterSettings printerSettings, PageSettings pageSettings)
        {
            using (ProgressForm form = new ProgressForm())
            {
                LongOperationEventHandler progress = (s, e) =>
                {
                    form._bar.Value = Math.Max(0, Math.Min(100, (int)(e.Complete * 100)));
                    Application.DoEvents();
                    if (e.CanCancel && form._cancel)
                        e.Cancel = true;
                };
                form.Show();
                printManager.LongOperation += progress;
                try
                {
                    return printManager.Print(printerSettings, pageSettings);
                }
                finally
                {
                    printManager.LongOperation -= progress;
                    form.Close();
                }
            }
        }
    }
}
