// Stand-in for the print-document engine (C1.FenleVel): anchors, hyperlinks and their targets,
// document locations and outlines, and the page-metafile comments that carry them.
// Compiled into C1.PrintDocument.8 (see README).
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Serialization;

namespace C1.FenleVel
{
    /// <summary>A place in a document: page, bounds on the page and the unit of the bounds.</summary>
    public interface IDocumentLocation
    {
        int PageIndex { get; }
        int PageNo { get; }
        RectangleD Location { get; }
        UnitTypeEnum LocationUnit { get; }
        float LocationDpi { get; }
    }

    public class DocumentLocation : IDocumentLocation
    {
        [XmlAttribute("PageNo")] int _pageNo;
        [XmlAttribute("PageIndex")] int _pageIndex;
        [XmlElement("Bounds")] RectangleD _bounds;
        [XmlAttribute("Units")] UnitTypeEnum _units;
        [XmlAttribute("Dpi")] float _dpi;

        internal DocumentLocation()
        {
        }

        public DocumentLocation(int pageNo, int pageIndex, RectangleD bounds, UnitTypeEnum units, float dpi)
        {
            _pageNo = pageNo;
            _pageIndex = pageIndex;
            _bounds = bounds;
            _units = units;
            _dpi = dpi;
        }

        public DocumentLocation(IDocumentLocation location)
            : this(location.PageNo, location.PageIndex, location.Location, location.LocationUnit, location.LocationDpi)
        {
        }

        public int PageNo { get { return _pageNo; } }
        public int PageIndex { get { return _pageIndex; } }
        public RectangleD Bounds { get { return _bounds; } }
        public UnitTypeEnum Units { get { return _units; } }
        public float Dpi { get { return _dpi; } }

        RectangleD IDocumentLocation.Location { get { return _bounds; } }
        UnitTypeEnum IDocumentLocation.LocationUnit { get { return _units; } }
        float IDocumentLocation.LocationDpi { get { return _dpi; } }
    }

    #region Link targets

    /// <summary>Where a hyperlink or an outline entry leads.</summary>
    public abstract class C1LinkTarget
    {
        protected C1LinkTarget()
        {
        }

        /// <summary>
        /// The location the target points at in <paramref name="document"/> (a print document or
        /// a multi-document), seen from the page with index <paramref name="pageIndex"/> (-1 when
        /// there is none); null when it is not a place in that document.
        /// </summary>
        public virtual DocumentLocation GetDocumentLocation(int pageIndex, object document)
        {
            return null;
        }
    }

    public class C1LinkTargetAnchor : C1LinkTarget
    {
        [XmlAttribute("AnchorName")] string _anchorName;

        internal C1LinkTargetAnchor()
        {
        }

        public C1LinkTargetAnchor(string anchorName)
        {
            _anchorName = anchorName;
        }

        public string AnchorName { get { return _anchorName; } }

        public override DocumentLocation GetDocumentLocation(int pageIndex, object document)
        {
            C1AnchorInfo info = document is C1PrintDocument ? ((C1PrintDocument)document).FindAnchor(_anchorName)
                : document is C1MultiDocument ? ((C1MultiDocument)document).FindAnchor(_anchorName) : null;
            return info == null ? null : info.DocumentLocation;
        }
    }

    public class C1LinkTargetExternalAnchor : C1LinkTarget
    {
        [XmlAttribute("DocumentFileName")] string _fileName;
        [XmlAttribute("AnchorName")] string _anchorName;

        internal C1LinkTargetExternalAnchor()
        {
        }

        public C1LinkTargetExternalAnchor(string documentFileName, string anchorName)
        {
            _fileName = documentFileName ?? string.Empty;
            _anchorName = anchorName;
        }

        public string DocumentFileName { get { return _fileName; } }
        public string AnchorName { get { return _anchorName; } }
    }

    /// <summary>A file or address opened by the shell.</summary>
    public class C1LinkTargetFile : C1LinkTarget
    {
        [XmlAttribute("FileName")] string _fileName;
        [XmlAttribute("Command")] string _command = "open";
        [XmlAttribute("Parameters")] string _parameters = string.Empty;
        [XmlAttribute("Directory")] string _directory = string.Empty;

        internal C1LinkTargetFile()
        {
        }

        public C1LinkTargetFile(string fileName)
        {
            _fileName = fileName;
        }

        public string FileName { get { return _fileName; } }
        public string Command { get { return _command; } }
        public string Parameters { get { return _parameters; } }
        public string Directory { get { return _directory; } }
    }

    /// <summary>A target the application handles itself.</summary>
    public class C1LinkTargetUser : C1LinkTarget
    {
    }

    public enum PageJumpTypeEnum
    {
        SpecificPage,
        FirstPage,
        LastPage,
        NextPage,
        PreviousPage,
        RelativePage,
    }

    public class C1LinkTargetPage : C1LinkTarget
    {
        [XmlAttribute("PageJumpType")] PageJumpTypeEnum _jumpType;
        [XmlAttribute("PageNo")] int _pageNo;

        internal C1LinkTargetPage()
        {
        }

        public C1LinkTargetPage(PageJumpTypeEnum pageJumpType, int pageNo)
        {
            _jumpType = pageJumpType;
            _pageNo = pageNo;
        }

        public PageJumpTypeEnum PageJumpType { get { return _jumpType; } }

        /// <summary>The page number for SpecificPage, the page offset for RelativePage.</summary>
        public int PageNo { get { return _pageNo; } }

        public override DocumentLocation GetDocumentLocation(int pageIndex, object document)
        {
            C1PrintDocument doc = document as C1PrintDocument;
            C1MultiDocument md = document as C1MultiDocument;
            if (doc == null && md == null)
                return null;
            int count = doc != null ? doc.Pages.Count : md.PageCount;
            int target;
            switch (_jumpType)
            {
                case PageJumpTypeEnum.FirstPage: target = 0; break;
                case PageJumpTypeEnum.LastPage: target = count - 1; break;
                case PageJumpTypeEnum.NextPage: target = pageIndex + 1; break;
                case PageJumpTypeEnum.PreviousPage: target = pageIndex - 1; break;
                case PageJumpTypeEnum.RelativePage: target = pageIndex + _pageNo; break;
                default: target = _pageNo - 1; break;
            }
            if (target < 0 || target >= count)
                return null;
            if (doc != null)
                return doc.Pages[target].GetLocation();
            int pageNo;
            ResolvedPage page;
            md.GetPageInfo(target, out pageNo, out page);
            return new DocumentLocation(pageNo, target, new RectangleD(0, 0, page.FullWidth, page.FullHeight),
                page.Document.ResolvedUnit, page.Document.CreationDpi);
        }
    }

    public class C1LinkTargetDocumentLocation : C1LinkTarget
    {
        [XmlElement("DocumentLocation")] IDocumentLocation _location;

        internal C1LinkTargetDocumentLocation()
        {
        }

        public C1LinkTargetDocumentLocation(IDocumentLocation documentLocation)
        {
            _location = documentLocation;
        }

        public IDocumentLocation DocumentLocation
        {
            get { return _location; }
            set { _location = value; }
        }

        public override DocumentLocation GetDocumentLocation(int pageIndex, object document)
        {
            return _location == null ? null : (_location as DocumentLocation ?? new DocumentLocation(_location));
        }
    }

    #endregion

    #region Anchors

    /// <summary>A named place in a render object that links can jump to.</summary>
    public class C1Anchor
    {
        [XmlAttribute("Name")] string _name;

        internal C1Anchor()
        {
        }

        public C1Anchor(string name)
        {
            _name = name;
        }

        public string Name { get { return _name; } }
    }

    public class C1AnchorCollection : Collection<C1Anchor>
    {
    }

    /// <summary>An anchor with the place it was resolved to.</summary>
    public class C1AnchorInfo
    {
        [XmlElement("Anchor")] C1Anchor _anchor;
        [XmlElement("Location")] DocumentLocation _location;

        internal C1AnchorInfo()
        {
        }

        public C1AnchorInfo(C1Anchor anchor, DocumentLocation location)
        {
            _anchor = anchor;
            _location = location;
        }

        public C1AnchorInfo(C1Anchor anchor, C1Page page, RectangleD bounds)
            : this(anchor, new DocumentLocation(page.PageNo, page.Index, bounds, page.Document.ResolvedUnit, page.Document.CreationDpi))
        {
        }

        /// <summary>An anchor read off a page image: a point in pixels at screen resolution.</summary>
        public C1AnchorInfo(C1Anchor anchor, int pageIndex, PointD point)
            : this(anchor, new DocumentLocation(pageIndex + 1, pageIndex, new RectangleD(point, SizeD.Empty), UnitTypeEnum.Pixel, GraphicsUtils.ScreenDpiX))
        {
        }

        public C1Anchor Anchor { get { return _anchor; } }
        public DocumentLocation DocumentLocation { get { return _location; } }
        public int PageIndex { get { return _location.PageIndex; } }
        public PointD Point { get { return _location.Bounds.TopLeft; } }
    }

    public class C1AnchorInfoCollection : Collection<C1AnchorInfo>
    {
        public C1AnchorInfo FindByName(string name)
        {
            foreach (C1AnchorInfo info in this)
                if (info.Anchor != null && info.Anchor.Name == name)
                    return info;
            return null;
        }
    }

    #endregion

    #region Hyperlinks

    [Flags]
    public enum C1HyperlinkStateEnum
    {
        None = 0,
        MouseHover = 1,
        MouseDown = 2,
        Visited = 4,
    }

    public class C1Hyperlink
    {
        [XmlElement("LinkTarget")] C1LinkTarget _linkTarget;
        [XmlAttribute("StatusText")] string _statusText = string.Empty;

        internal C1Hyperlink()
        {
        }

        public C1Hyperlink(C1LinkTarget linkTarget)
        {
            _linkTarget = linkTarget;
        }

        public C1LinkTarget LinkTarget { get { return _linkTarget; } }

        public string StatusText
        {
            get { return _statusText; }
            set { _statusText = value ?? string.Empty; }
        }
    }

    /// <summary>A hyperlink with the page areas it covers.</summary>
    public class C1HyperlinkInfo
    {
        /// <summary>One clickable area; the region is in the unit it was last converted to.</summary>
        public class Area
        {
            int _pageIndex;
            Region _region;

            public Area(int pageIndex, Rectangle bounds)
            {
                _pageIndex = pageIndex;
                _region = new Region(bounds);
            }

            internal Area(int pageIndex, RectangleD bounds)
            {
                _pageIndex = pageIndex;
                _region = new Region(bounds.ToRectangleF());
            }

            public int PageIndex
            {
                get { return _pageIndex; }
                set { _pageIndex = value; }
            }

            public Region Region { get { return _region; } }
        }

        public class AreaCollection : Collection<Area>
        {
        }

        C1Hyperlink _hyperlink;
        C1LinkTarget _linkTarget;
        readonly AreaCollection _areas = new AreaCollection();

        public C1HyperlinkInfo(C1Hyperlink hyperlink, C1LinkTarget linkTarget)
        {
            _hyperlink = hyperlink;
            _linkTarget = linkTarget;
        }

        public C1Hyperlink Hyperlink
        {
            get { return _hyperlink; }
            set { _hyperlink = value; }
        }

        public C1LinkTarget LinkTarget { get { return _linkTarget; } }

        public AreaCollection Areas { get { return _areas; } }

        public C1HyperlinkStateEnum State { get; set; }

        /// <summary>The status-bar text of the hyperlink.</summary>
        public string StatusText { get { return _hyperlink == null ? null : _hyperlink.StatusText; } }
    }

    public class C1HyperlinkInfoCollection : Collection<C1HyperlinkInfo>
    {
        /// <summary>The first hyperlink with an area on the page that contains the point.</summary>
        public C1HyperlinkInfo FindHyperlink(int pageIndex, PointD point)
        {
            foreach (C1HyperlinkInfo info in this)
                foreach (C1HyperlinkInfo.Area area in info.Areas)
                    if (area.PageIndex == pageIndex && area.Region.IsVisible((float)point.X, (float)point.Y))
                        return info;
            return null;
        }
    }

    #endregion

    #region Outlines

    public class OutlineNode
    {
        [XmlAttribute("Caption")] string _caption = string.Empty;
        [XmlElement("LinkTarget")] C1LinkTarget _linkTarget = new C1LinkTargetUser();
        [XmlElement("Children")] OutlineNodeCollection _children;
        Image _icon;

        public OutlineNode()
        {
        }

        public string Caption
        {
            get { return _caption; }
            set { _caption = value; }
        }

        public Image Icon
        {
            get { return _icon; }
            set { _icon = value; }
        }

        public C1LinkTarget LinkTarget
        {
            get { return _linkTarget; }
            set { _linkTarget = value; }
        }

        public bool HasChildren
        {
            get { return _children != null && _children.Count > 0; }
        }

        public OutlineNodeCollection Children
        {
            get
            {
                if (_children == null)
                    _children = new OutlineNodeCollection();
                return _children;
            }
        }
    }

    public class OutlineNodeCollection : OwnedCollection
    {
        internal OutlineNodeCollection()
        {
        }

        public OutlineNodeCollection(ICollectionOwner owner) : base(owner)
        {
        }

        protected internal override Type GetItemType()
        {
            return typeof(OutlineNode);
        }

        public OutlineNode this[int index]
        {
            get { return (OutlineNode)GetByIndex(index); }
        }

        public int Add(OutlineNode node)
        {
            return AddInt(node);
        }
    }

    /// <summary>An outline entry read off a page image.</summary>
    public class EmfOutlineHeader
    {
        public EmfOutlineHeader(int pageIdx, int level, string text, Rectangle bounds)
        {
            PageIdx = pageIdx;
            Level = level;
            Text = text;
            Bounds = bounds;
        }

        public int PageIdx { get; set; }
        public int Level { get; private set; }
        public string Text { get; private set; }
        public Rectangle Bounds { get; private set; }
    }

    #endregion

    #region Page metafile comments

    public enum EmfCommentType
    {
        AnchorBegin,
        BeginInternalHyperlink,
        BeginURI,
        EndHyperlink,
        OutlineEntry,
    }

    /// <summary>
    /// The comments a page metafile carries for its links: "C1PD" then the bounds "x,y,w,h;" in
    /// metafile pixels (all zero when the next drawing gives them), then an 8-character kind tag
    /// and its text (UTF-8).
    /// </summary>
    public static class EmfParsingUtils
    {
        const string Signature = "C1PD";
        static readonly string[] Tags = { "#ANCHOR:", "#LINKTO:", "#URIREF:", "#ENDLNK:", "#OUTLIN:" };

        internal static byte[] MakeComment(EmfCommentType type, Rectangle bounds, string text)
        {
            return Encoding.UTF8.GetBytes(string.Format(CultureInfo.InvariantCulture, "{0}{1},{2},{3},{4};{5}{6}",
                Signature, bounds.X, bounds.Y, bounds.Width, bounds.Height, Tags[(int)type], text));
        }

        /// <summary>
        /// Reads one of these comments from an EMF+ comment record or a GDI comment record (whose
        /// data starts with its byte count); false for any other record.
        /// </summary>
        public static bool GetCommentTypeAndTextAndRect(IntPtr data, int dataSize, EmfPlusRecordType recordType,
            out EmfCommentType type, out string text, out Rectangle rect)
        {
            type = EmfCommentType.EndHyperlink;
            text = null;
            rect = Rectangle.Empty;
            if (data == IntPtr.Zero || dataSize <= 0)
                return false;
            byte[] bytes = new byte[dataSize];
            Marshal.Copy(data, bytes, 0, dataSize);
            int start = 0;
            if (recordType == EmfPlusRecordType.EmfGdiComment && dataSize >= 4)
            {
                start = 4;
                dataSize = Math.Min(dataSize - 4, BitConverter.ToInt32(bytes, 0));
            }
            string s = Encoding.UTF8.GetString(bytes, start, Math.Max(0, dataSize)).TrimEnd('\0');
            if (!s.StartsWith(Signature, StringComparison.Ordinal))
                return false;
            int semi = s.IndexOf(';');
            if (semi < 0)
                return false;
            string[] nums = s.Substring(Signature.Length, semi - Signature.Length).Split(',');
            if (nums.Length != 4)
                return false;
            int[] v = new int[4];
            for (int i = 0; i < 4; i++)
                if (!int.TryParse(nums[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out v[i]))
                    return false;
            text = s.Substring(semi + 1);
            int kind = text.Length >= 8 ? Array.IndexOf(Tags, text.Substring(0, 8)) : -1;
            if (kind < 0)
                return false;
            type = (EmfCommentType)kind;
            rect = new Rectangle(v[0], v[1], v[2], v[3]);
            return true;
        }

        public static C1Anchor AnchorInfoFromString(string text)
        {
            string name = Payload(text);
            return string.IsNullOrEmpty(name) ? null : new C1Anchor(name);
        }

        public static C1Hyperlink HyperlinkInfoFromString(string text)
        {
            string name = Payload(text);
            return string.IsNullOrEmpty(name) ? null : new C1Hyperlink(new C1LinkTargetAnchor(name));
        }

        public static C1Hyperlink HyperlinkInfoFromUri(string text)
        {
            string uri = Payload(text);
            return string.IsNullOrEmpty(uri) ? null : new C1Hyperlink(new C1LinkTargetFile(uri));
        }

        /// <summary>
        /// Bounds of a drawing record that starts with its bounding rectangle (polygons, lines,
        /// curves and ANSI text); false for other records.
        /// </summary>
        public static bool GetRectFromRecord(EmfPlusRecordType recordType, IntPtr data, ref Rectangle rect)
        {
            switch (recordType)
            {
                case EmfPlusRecordType.EmfPolyBezier:
                case EmfPlusRecordType.EmfPolygon:
                case EmfPlusRecordType.EmfPolyline:
                case EmfPlusRecordType.EmfPolyBezierTo:
                case EmfPlusRecordType.EmfPolyLineTo:
                case EmfPlusRecordType.EmfPolyPolyline:
                case EmfPlusRecordType.EmfPolyPolygon:
                case EmfPlusRecordType.EmfPolyBezier16:
                case EmfPlusRecordType.EmfPolygon16:
                case EmfPlusRecordType.EmfPolyline16:
                case EmfPlusRecordType.EmfPolyBezierTo16:
                case EmfPlusRecordType.EmfPolylineTo16:
                case EmfPlusRecordType.EmfPolyPolyline16:
                case EmfPlusRecordType.EmfPolyPolygon16:
                case EmfPlusRecordType.EmfExtTextOutA:
                    if (data == IntPtr.Zero)
                        return false;
                    rect = Rectangle.FromLTRB(Marshal.ReadInt32(data, 0), Marshal.ReadInt32(data, 4),
                        Marshal.ReadInt32(data, 8), Marshal.ReadInt32(data, 12));
                    return true;
            }
            return false;
        }

        static string Payload(string text)
        {
            return text == null || text.Length < 8 ? null : text.Substring(8);
        }
    }

    #endregion
}
