/*
 * Scans a rendered page's metafile for comment records that mark hyperlinks, anchors and outline
 * entries, and collects them into caller-supplied collections. Both public methods store their
 * targets and the page index in instance fields, compute EMF+ scale factors, then replay the
 * metafile through EnumerateMetafileProc, which runs a small state machine. A Begin comment with a
 * non-empty rectangle is recorded at once. Otherwise it stays pending until a following text or
 * shape record supplies its bounds. Because this state lives in fields, one instance can run only
 * one enumeration at a time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using static C1.Util.Win.Win32;
using Point = System.Drawing.Point;
using System.ComponentModel;

namespace C1.FenleVel
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class MetafileHyperlinksHelper
    {
        /// <summary>
        /// Says which kind of Begin comment is still waiting for bounds, and so how later records
        /// are handled.
        /// </summary>
        internal enum PendingState
        {
            None,
            Hyperlink,
            Anchor,
            Outline
        }

        private Metafile _metafile;
        private PendingState _state = PendingState.None;
        private C1HyperlinkInfo _pendingHyperlink;
        private C1AnchorInfo _pendingAnchor;
        /// <summary>
        /// True when the Begin comment carried its own rectangle, so later text or shape records
        /// must not add more areas.
        /// </summary>
        private bool _textBoundsSet = false;
        private int _pageIndex;
        private C1HyperlinkInfoCollection _hyperlinks;
        private C1AnchorInfoCollection _anchors;
        private List<EmfOutlineHeader> _outlines;
        /// <summary>
        /// Multipliers applied to metafile coordinates before storing them; both are 1 when no
        /// conversion applies.
        /// </summary>
        private float _emfPlusScaleX;
        private float _emfPlusScaleY;

        /// <summary>
        /// Sets the scale to requested DPI over metafile resolution unless
        /// GraphicsUtils.IsScreenRealResolution accepts the metafile's resolutions; for example 192
        /// DPI requested on a 96 DPI metafile gives 2.
        /// </summary>
        private void EmfPlusScaleUpdate(float metafileDpiX, float metafileDpiY)
        {
            if (!GraphicsUtils.IsScreenRealResolution(_metafile.HorizontalResolution, _metafile.VerticalResolution))
            {
                _emfPlusScaleX = metafileDpiX / _metafile.HorizontalResolution;
                _emfPlusScaleY = metafileDpiY / _metafile.VerticalResolution;
            }
            else
                _emfPlusScaleX = _emfPlusScaleY = 1f;
        }


        /// <summary>
        /// Scales each component separately and rounds it, so with scale 2 the rectangle
        /// (10,20,30,5) becomes (20,40,60,10).
        /// </summary>
        private Rectangle RectangleFromEmfPlus(Rectangle rect)
        {
            return new Rectangle(
                Utils.Round(rect.X * _emfPlusScaleX),
                Utils.Round(rect.Y * _emfPlusScaleY),
                Utils.Round(rect.Width * _emfPlusScaleX),
                Utils.Round(rect.Height * _emfPlusScaleY));
        }

        private Point PointFromEmfPlus(Point pt)
        {
            return new Point(
                Utils.Round(pt.X * _emfPlusScaleX),
                Utils.Round(pt.Y * _emfPlusScaleY));
        }

        /// <summary>
        /// Returns true for every record so enumeration always runs to the end, even for records
        /// that fail to parse.
        /// </summary>
        private unsafe bool EnumerateMetafileProc(EmfPlusRecordType recordType, int flags, int dataSize, IntPtr data, PlayRecordCallback callbackData)
        {
            if (recordType == EmfPlusRecordType.EmfGdiComment || recordType == EmfPlusRecordType.Comment)
            {
                EmfCommentType commentType;
                string text;
                Rectangle rect;

                // Records whose comment cannot be read are skipped rather than ending the scan.
                if (!EmfParsingUtils.GetCommentTypeAndTextAndRect(data, dataSize, recordType, out commentType, out text, out rect))
                    return true;

                switch (commentType)
                {
                    case EmfCommentType.AnchorBegin:
                        {
                            // A null anchors collection means anchors were not requested, as in
                            // GetOutlines.
                            if (_anchors == null)
                                break;

                            // This is set before the anchor text is parsed, so an unparsable
                            // anchor still changes the flag.
                            _textBoundsSet = rect != Rectangle.Empty;

                            var anchor = EmfParsingUtils.AnchorInfoFromString(text);

                            if (anchor == null)
                                break;

                            // With a rectangle the anchor is placed at its scaled top-left corner
                            // and added at once; without one it waits for the next ExtTextOutW
                            // record to give the position.
                            if (_textBoundsSet)
                            {
                                _pendingAnchor = new C1AnchorInfo(anchor, _pageIndex, (PointD)PointFromEmfPlus(rect.Location));

                                _anchors.Add(_pendingAnchor);
                                _pendingAnchor = null;
                            }
                            else
                            {
                                _pendingAnchor = new C1AnchorInfo(anchor, _pageIndex, (PointD)PointFromEmfPlus(rect.Location));
                                _state = PendingState.Anchor;
                            }

                            break;
                        }

                    case EmfCommentType.BeginInternalHyperlink:
                        {
                            if (_hyperlinks == null)
                                break;

                            _textBoundsSet = rect != Rectangle.Empty;

                            var hyperlink = EmfParsingUtils.HyperlinkInfoFromString(text);

                            if (hyperlink == null)
                                break;

                            // A hyperlink with a rectangle becomes a single-area link immediately,
                            // with no EndHyperlink needed.
                            if (_textBoundsSet)
                            {
                                _pendingHyperlink = new C1HyperlinkInfo(hyperlink, hyperlink.LinkTarget);
                                _pendingHyperlink.Areas.Add(new C1HyperlinkInfo.Area(_pageIndex, RectangleFromEmfPlus(rect)));
                                _hyperlinks.Add(_pendingHyperlink);
                                _pendingHyperlink = null;
                            }
                            else
                            {
                                _pendingHyperlink = new C1HyperlinkInfo(hyperlink, hyperlink.LinkTarget);
                                _state = PendingState.Hyperlink;
                            }

                            break;
                        }
                    case EmfCommentType.BeginURI:
                        {
                            if (_hyperlinks == null)
                                break;

                            _textBoundsSet = rect != Rectangle.Empty;

                            var hyperlink = EmfParsingUtils.HyperlinkInfoFromUri(text);

                            if (hyperlink == null)
                                break;

                            // URI links start pending even when a rectangle is known, and their
                            // state keeps them open across text records, so they are added only at
                            // EndHyperlink.
                            _pendingHyperlink = new C1HyperlinkInfo(hyperlink, hyperlink.LinkTarget);

                            if (_textBoundsSet)
                                _pendingHyperlink.Areas.Add(new C1HyperlinkInfo.Area(_pageIndex, RectangleFromEmfPlus(rect)));

                            _state = PendingState.Outline;
                            break;
                        }

                    case EmfCommentType.EndHyperlink:
                        {
                            if (_hyperlinks == null)
                                break;

                            if (_pendingHyperlink != null)
                            {
                                // A link that never gained an area is dropped instead of added
                                // with no clickable region.
                                if (_pendingHyperlink.Areas.Count > 0)
                                    _hyperlinks.Add(_pendingHyperlink);
                            } 

                            _state = PendingState.None;
                            _textBoundsSet = false;
                            _pendingHyperlink = null;

                            break;
                        }

                    case EmfCommentType.OutlineEntry:
                        {
                            if (_outlines == null)
                                break;

                            // Skips the first eight characters and splits once on the first bar.
                            // After the skipped prefix, "3|A|B" gives the integer 3 and the title
                            // "A|B". A non-numeric first part makes int.Parse throw.
                            string[] parts = text.Substring(8).Split(new char[] { '|' }, 2);

                            if (parts.Length < 2)
                                break;

                            // The rectangle is stored as read, without the EMF+ scaling applied to
                            // links and anchors.
                            _outlines.Add(new EmfOutlineHeader(
                                _pageIndex,
                                int.Parse(parts[0]),
                                parts[1],
                                rect));

                            break;
                        }
                }
            }
            else if (recordType == EmfPlusRecordType.EmfExtTextOutW)
            {
                if (_state != PendingState.None)
                {
                    // Only the first text record after a bounds-less Begin supplies its position,
                    // because the Hyperlink and Anchor states end right after it.
                    if (!_textBoundsSet)
                    {
                        EMREXTTEXTOUTW* ptr = (EMREXTTEXTOUTW*) data.ToPointer();

                        if (_pendingHyperlink != null)
                            _pendingHyperlink.Areas.Add(new C1HyperlinkInfo.Area(_pageIndex, RectangleFromEmfPlus(ptr->rclBounds.ToRectangle())));
                        else if (_pendingAnchor != null)
                        {
                            // Rebuilds the anchor with the text's top-left point, keeping its
                            // page, units and DPI from the original location.
                            var dl = new DocumentLocation(_pendingAnchor.DocumentLocation.PageNo, _pendingAnchor.DocumentLocation.PageIndex,
                                new RectangleD((PointD)PointFromEmfPlus(new Point(ptr->rclBounds.left, ptr->rclBounds.top)), SizeD.Empty),
                                _pendingAnchor.DocumentLocation.Units, _pendingAnchor.DocumentLocation.Dpi);

                            _pendingAnchor = new C1AnchorInfo(_pendingAnchor.Anchor, dl);
                        }
                    }

                    // Hyperlink and Anchor states close on their first text record, while the
                    // state set for URI links stays open until EndHyperlink.
                    if (_state == PendingState.Hyperlink)
                    {
                        if (_pendingHyperlink.Areas.Count > 0)
                            _hyperlinks.Add(_pendingHyperlink);

                        _state = PendingState.None;
                        _textBoundsSet = false;
                        _pendingHyperlink = null;
                    }
                    else if (_state == PendingState.Anchor)
                    {
                        _anchors.Add(_pendingAnchor);

                        _state = PendingState.None;
                        _textBoundsSet = false;
                        _pendingHyperlink = null;
                        _pendingAnchor = null;
                    }
                }
            }
            else if (_state != PendingState.None && !_textBoundsSet && _pendingHyperlink != null)
            {
                Rectangle rect = Rectangle.Empty;

                if (EmfParsingUtils.GetRectFromRecord(recordType, data, ref rect))
                {
                    _pendingHyperlink.Areas.Add(new C1HyperlinkInfo.Area(_pageIndex, RectangleFromEmfPlus(rect)));

                    if (_state == PendingState.Hyperlink)
                    {
                        _hyperlinks.Add(_pendingHyperlink);

                        _state = PendingState.None;
                        _pendingHyperlink = null;
                    }
                }
            }

            return true;
        }

        public void GetHyperlinksAndAnchors(Metafile metafile, int pageIndex, C1HyperlinkInfoCollection hyperlinks, C1AnchorInfoCollection anchors, float dpiX, float dpiY)
        {
            // The 1x1 bitmap only provides a Graphics object to replay the metafile; nothing
            // visible is drawn.
            using (var dummyBitmap = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(dummyBitmap))
            {
                _hyperlinks = hyperlinks;
                _anchors = anchors;
                _pageIndex = pageIndex;
                _metafile = metafile;

                // Scale must be set before enumeration, since every stored rectangle and point
                // uses it.
                EmfPlusScaleUpdate(dpiX, dpiY);

                g.EnumerateMetafile(_metafile, System.Drawing.Point.Empty, new Graphics.EnumerateMetafileProc(EnumerateMetafileProc));

                // Clearing the fields keeps a pending link or anchor from one page from leaking
                // into the next call.
                _hyperlinks = null;
                _anchors = null;
                _metafile = null;
                _pendingHyperlink = null;
                _pendingAnchor = null;
                _state = PendingState.None;
                _textBoundsSet = false;
            }
        }

        /// <summary>
        /// Leaves the hyperlink and anchor collections null, so only OutlineEntry comments are
        /// collected. The result is an empty array when the page has none.
        /// </summary>
        public EmfOutlineHeader[] GetOutlines(Metafile metafile, int pageIndex, float dpiX, float dpiY)
        {
            List<EmfOutlineHeader> res = new List<EmfOutlineHeader>();

            using (var dummyBitmap = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(dummyBitmap))
            {
                _outlines = res;
                _metafile = metafile;
                _pageIndex = pageIndex;

                EmfPlusScaleUpdate(dpiX, dpiY);

                g.EnumerateMetafile(_metafile, System.Drawing.Point.Empty, new Graphics.EnumerateMetafileProc(EnumerateMetafileProc));

                _outlines = null;
                _metafile = null;
            }
            return res.ToArray();
        }
    }
}
