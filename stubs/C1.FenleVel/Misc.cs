// Stand-in for the print-document engine (C1.FenleVel): small helpers (units, flags, streams,
// types, screen resolution), data binding settings, the report session a report item keeps,
// and the shadow interface. Compiled into C1.PrintDocument.8 (see README).
using System;
using System.Drawing;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using C1.FenleVel.DataBinding;
using C1.Win;

namespace C1.FenleVel
{
    public static class Utils
    {
        public static int Round(double value)
        {
            return (int)Math.Round(value, MidpointRounding.AwayFromZero);
        }

        public static bool HasFlag(int flags, int flag)
        {
            return (flags & flag) != 0;
        }

        public static void SetFlag(ref int flags, int flag, bool value)
        {
            if (value)
                flags |= flag;
            else
                flags &= ~flag;
        }

        /// <summary>Copies the rest of <paramref name="source"/> into <paramref name="destination"/>.</summary>
        public static void CopyStream(Stream source, Stream destination)
        {
            byte[] buffer = new byte[81920];
            int n;
            while ((n = source.Read(buffer, 0, buffer.Length)) > 0)
                destination.Write(buffer, 0, n);
        }

        /// <summary>
        /// Units per inch; pixels and document units (device units) depend on the resolution,
        /// Default is the document's resolved unit (points).
        /// </summary>
        static double PerInch(UnitTypeEnum unit, float dpi)
        {
            switch (unit)
            {
                case UnitTypeEnum.Pixel:
                case UnitTypeEnum.Document:
                    return dpi;
                case UnitTypeEnum.Inch:
                    return 1;
                case UnitTypeEnum.Display:
                case UnitTypeEnum.HundredthsOfAnInch:
                    return 100;
                default:
                    return 72;
            }
        }

        /// <summary>Converts a length; each dpi is that of its unit where the unit depends on one.</summary>
        public static double ConvertUnits(double value, UnitTypeEnum from, UnitTypeEnum to, float fromDpi, float toDpi)
        {
            if (from == to && fromDpi == toDpi)
                return value;
            return value / PerInch(from, fromDpi) * PerInch(to, toDpi);
        }

        public static void Swap<T>(ref T a, ref T b)
        {
            T t = a;
            a = b;
            b = t;
        }

        /// <summary>Writes an int as 4 bytes, low byte first.</summary>
        public static void WriteInt(Stream stream, int value)
        {
            stream.Write(BitConverter.GetBytes(value), 0, 4);
        }

        /// <summary>Reads what <see cref="WriteInt"/> wrote.</summary>
        public static int ReadInt(Stream stream)
        {
            byte[] b = new byte[4];
            if (stream.Read(b, 0, 4) != 4)
                throw new EndOfStreamException();
            return BitConverter.ToInt32(b, 0);
        }

        /// <summary>Whether two paper sizes are the same to within one unit either way.</summary>
        public static bool SamePaperSizes(SizeF a, SizeF b)
        {
            return Math.Abs(a.Width - b.Width) <= 1 && Math.Abs(a.Height - b.Height) <= 1;
        }

        public static bool IsC1PrintDocument(object document)
        {
            return document is C1PrintDocument;
        }

        public static C1PrintDocument AsC1PrintDocument(object document)
        {
            return document as C1PrintDocument;
        }

        /// <summary>A type name read from an XML element name.</summary>
        public static string DecodeTypeName(string name)
        {
            return XmlConvert.DecodeName(name);
        }

        /// <summary>
        /// The type of that name: full name, optionally followed by ",AssemblyName", looked up in
        /// the loaded assemblies; null when there is none.
        /// </summary>
        public static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            Type t = Type.GetType(name.Replace(",", ", "), false);
            if (t != null)
                return t;
            string fullName = name.Split(',')[0].Trim();
            foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                t = asm.GetType(fullName, false);
                if (t != null)
                    return t;
            }
            return null;
        }
    }

    public static partial class GraphicsUtils
    {
        static float _dpiX, _dpiY;

        static void GetScreenDpi()
        {
            if (_dpiX != 0)
                return;
            using (Bitmap b = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(b))
            {
                _dpiX = g.DpiX;
                _dpiY = g.DpiY;
            }
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                _dpiX = g.DpiX;
                _dpiY = g.DpiY;
            }
        }

        public static float ScreenDpiX
        {
            get
            {
                try { GetScreenDpi(); } catch (Exception) { _dpiX = _dpiY = 96; }
                return _dpiX;
            }
        }

        public static float ScreenDpiY
        {
            get
            {
                try { GetScreenDpi(); } catch (Exception) { _dpiX = _dpiY = 96; }
                return _dpiY;
            }
        }

        /// <summary>Whether the resolution is that of the screen.</summary>
        public static bool IsScreenRealResolution(float dpiX, float dpiY)
        {
            return Math.Abs(dpiX - ScreenDpiX) < 0.5f && Math.Abs(dpiY - ScreenDpiY) < 0.5f;
        }
    }

    [Flags]
    public enum DataBindingModeEnum
    {
        None = 0,
        List = 1,
        Internal = 2,
    }

    /// <summary>An object that can hold data-bound content.</summary>
    public interface IBindingHost
    {
        C1PrintDocument GetRenderingDocument();
        C1DataBinding GetEffectiveDataBindingContainer(C1DataBinding current);
        IDocumentLocation GetLocationProvider();
    }

    /// <summary>Interface of a text shadow whose values can be reset to inherited ones.</summary>
    public interface IShadow
    {
        void ResetAll();
        void ResetTransparency();
        bool HasTransparency { get; }
        void ResetSize();
        bool HasSize { get; }
        void ResetDistance();
        bool HasDistance { get; }
        void ResetAngle();
        bool HasAngle { get; }
        void ResetColor();
        bool HasColor { get; }
    }

    /// <summary>
    /// A report with the document it generates: generating lays the document out and reports its
    /// pages as they are added.
    /// </summary>
    public class ReportSession
    {
        public C1PrintDocument Document { get; set; }

        /// <summary>Number the first page gets.</summary>
        public int PageNumberOffset { get; set; }

        /// <summary>Last page number of the run the report's pages are in.</summary>
        public int LastPageNumber { get; set; }

        public bool IsGenerated
        {
            get { return Document != null && Document.Pages.Count > 0; }
        }

        public event LongOperationEventHandler LongOperation;
        public event PagesAddedHandler PagesAdded;

        public bool HasEditableParameters()
        {
            return Document != null && Document.HasEditableTags();
        }

        /// <summary>Whether the report can be generated: it has a document.</summary>
        public bool Validate()
        {
            return Document != null;
        }

        public void Generate()
        {
            PageEventHandler added = (s, e) =>
            {
                if (PagesAdded != null)
                    PagesAdded(this, new PagesEventArgs(e.Page.Index, 1));
            };
            LongOperationEventHandler progress = (s, e) =>
            {
                if (LongOperation != null)
                    LongOperation(this, e);
            };
            Document.PageAdded += added;
            Document.LongOperation += progress;
            try
            {
                Document.Generate();
            }
            finally
            {
                Document.PageAdded -= added;
                Document.LongOperation -= progress;
            }
        }

        public void Regenerate()
        {
            Generate();
        }

        public void Close()
        {
            Document = null;
        }

        public void Clear()
        {
            PageNumberOffset = 0;
            LastPageNumber = 0;
        }
    }
}

namespace C1.FenleVel.DataBinding
{
    /// <summary>Data binding settings of a table group or render object.</summary>
    public class C1DataBinding
    {
        [XmlAttribute("GroupExpression")] string _groupExpression;
        object _owner;

        internal C1DataBinding()
        {
        }

        public C1DataBinding(object owner)
        {
            _owner = owner;
        }

        public object Owner { get { return _owner; } }

        /// <summary>The list the content repeats for; null when unbound.</summary>
        public object DataSource { get; set; }

        public DataBindingModeEnum Mode
        {
            get { return DataSource != null ? DataBindingModeEnum.List : DataBindingModeEnum.None; }
        }

        public Grouping Grouping
        {
            get { return new Grouping(this); }
        }

        internal string GroupExpression
        {
            get { return _groupExpression; }
            set { _groupExpression = value; }
        }
    }

    /// <summary>How bound content is grouped.</summary>
    public class Grouping
    {
        readonly C1DataBinding _binding;

        internal Grouping(C1DataBinding binding)
        {
            _binding = binding;
        }

        /// <summary>The group expression.</summary>
        public string Expression
        {
            get { return _binding.GroupExpression; }
            set { _binding.GroupExpression = value; }
        }

        public bool Defined
        {
            get { return !string.IsNullOrEmpty(_binding.GroupExpression); }
        }
    }
}
