/*
 * Wraps one page of a multi-document for the preview and computes its layout once in the
 * constructor. That layout is the page number, the display size and page rectangle in document
 * units, and the header and footer heights. The values sit in fields exposed read-only, and
 * RefreshImage does nothing, so a page whose layout changes needs a new instance. PageLinkTarget
 * is a link target that names a page index and a rectangle on that page.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using C1.FenleVel;

namespace C1.Win.FenleVel
{
    public class PreviewPageMultiDoc : PreviewPageDocBase
    {
        public PreviewPageMultiDoc(C1.FenleVel.C1MultiDocument doc, int pageIdx,
            System.Drawing.Drawing2D.SmoothingMode smoothingMode, float dpiX, float dpiY)
            : base(doc, pageIdx, smoothingMode)
        {
            ResolvedPage rpage;
            // Looks up the page number and the resolved page, which supplies the layout and the
            // header and footer bounds.
            doc.GetPageInfo(pageIdx, out pageNumber, out rpage);
            C1.FenleVel.PrintingUtil.LayoutPage(rpage, UnitTypeEnum.Document, dpiX, dpiY,
                out size, out rectangle);
            // Header and footer bounds are converted from the resolved document's units to
            // document units with the vertical resolution, as both are heights.
            headerHeight = (float)rpage.Document.FromRU(rpage.Header.Bounds.Height,
                    UnitTypeEnum.Document, dpiY);
            footerHeight = (float)rpage.Document.FromRU(rpage.Footer.Bounds.Height,
                    UnitTypeEnum.Document, dpiY);
        }

        /// <summary>
        /// Metafiles for this page are always built with input controls, while GetImage passes on
        /// whether the caller wants them.
        /// </summary>
        protected override Metafile MakeMetafile(bool renderInputControls)
        {
            return base.MakeMetafile(true);
        }

        public override Image GetImage(bool renderInputControls)
        {
            return base.GetImage(renderInputControls);
        }

        public override void RefreshImage()
        {
        }

        private SizeF size;
        internal SizeF PageSize
        {
            get { return size; }
        }
        private RectangleF rectangle;
        internal RectangleF PageBounds
        {
            get { return rectangle; }
        }
        private float headerHeight;
        internal float HeaderHeight
        {
            get { return headerHeight; }
        }
        private float footerHeight;
        internal float FooterHeight
        {
            get { return footerHeight; }
        }
        private int pageNumber;
        internal int PageNumber
        {
            get { return pageNumber; }
        }
    }
}

internal class PageLinkTarget : C1LinkTarget
{
    private int _pageIndex;
    private RectangleF _rect;

    public PageLinkTarget(int pageIndex, RectangleF dest)
    {
        _pageIndex = pageIndex;
        _rect = dest;
    }

    public int Index
    {
        get { return _pageIndex; }
    }

    public RectangleF Bounds
    {
        get { return _rect; }
    }
}
