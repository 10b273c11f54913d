// Stand-in for the maker's document engine (C1.Win.Document): units, parameters, link targets,
// outlines, page settings, print options and the event arguments of a document source. See
// Source.cs for the source that lays its text out into pages.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;

namespace C1.Win.Document
{
    /// <summary>Document and Dip units are 96 per inch.</summary>
    public enum UnitTypeEnum { Document, Inch, Dip }

    public struct Unit
    {
        public Unit(double value, UnitTypeEnum units)
        {
            Value = value;
            Units = units;
        }

        public double Value { get; set; }
        public UnitTypeEnum Units { get; set; }

        private static double PerInch(UnitTypeEnum u) => u == UnitTypeEnum.Inch ? 1.0 : 96.0;

        public static double Convert(double value, UnitTypeEnum from, UnitTypeEnum to) => value / PerInch(from) * PerInch(to);
    }

    public enum ParameterType { Boolean, Date, DateTime, Float, Integer, String, Time }

    public class LabeledValue
    {
        public LabeledValue(object value, string label)
        {
            Value = value;
            Label = label;
        }

        public object Value { get; }
        public string Label { get; }
    }

    public class LabeledValues : List<LabeledValue> { }

    /// <summary>A report parameter; its value is substituted for {Name} in the text on generation.</summary>
    public class Parameter
    {
        private object value;

        public Parameter(string name, ParameterType dataType)
        {
            Name = name;
            DataType = dataType;
        }

        internal C1DocumentSource Owner { get; set; }
        public string Name { get; }
        public string Prompt { get; set; }
        public ParameterType DataType { get; set; }
        public bool Nullable { get; set; }
        public bool Hidden { get; set; }
        public bool MultiValue { get; set; }
        public bool AllowBlank { get; set; }
        public int MaxLength { get; set; }
        public LabeledValues AllowedValues { get; set; }

        /// <summary>A new value makes the owning source dirty.</summary>
        public object Value
        {
            get => value;
            set
            {
                this.value = value;
                if (Owner != null)
                    Owner.Dirty = true;
            }
        }
    }

    public class ParameterCollection : List<Parameter>
    {
        private readonly C1DocumentSource owner;

        internal ParameterCollection(C1DocumentSource owner)
        {
            this.owner = owner;
        }

        public new void Add(Parameter p)
        {
            p.Owner = owner;
            base.Add(p);
        }

        public bool ContainsVisibleParameters() => Exists(p => !p.Hidden);
    }

    public class ParameterError
    {
        public ParameterError(Parameter parameter, string message)
        {
            Parameter = parameter;
            ErrorMessage = message;
        }

        public Parameter Parameter { get; }
        public string ErrorMessage { get; }
    }

    public abstract class C1LinkTargetBase
    {
        /// <summary>A custom action run by the source instead of a jump (see ExecuteAction).</summary>
        public object DocumentAction { get; set; }
    }

    /// <summary>A jump to a bookmark in the document.</summary>
    public class C1LinkTarget : C1LinkTargetBase
    {
        public C1LinkTarget(string bookmark)
        {
            Bookmark = bookmark;
        }

        public string Bookmark { get; }
    }

    /// <summary>A jump to the top of a page (0-based).</summary>
    public class C1LinkTargetPage : C1LinkTargetBase
    {
        public C1LinkTargetPage(int pageIndex)
        {
            PageIndex = pageIndex;
        }

        public int PageIndex { get; }
    }

    /// <summary>A file or address opened by the shell.</summary>
    public class C1LinkTargetFile : C1LinkTargetBase
    {
        public C1LinkTargetFile(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }

        public void Open()
        {
            System.Diagnostics.Process.Start(FileName)?.Dispose();
        }
    }

    public class C1Hyperlink
    {
        public C1Hyperlink(C1LinkTargetBase linkTarget, string statusText)
        {
            LinkTarget = linkTarget;
            StatusText = statusText;
        }

        public C1LinkTargetBase LinkTarget { get; }
        public string StatusText { get; }
    }

    public class C1BookmarkPosition
    {
        public C1BookmarkPosition(int pageIndex, Interop.Rect pageBounds)
        {
            PageIndex = pageIndex;
            PageBounds = pageBounds;
        }

        public int PageIndex { get; }

        /// <summary>In the document's measurement units.</summary>
        public Interop.Rect PageBounds { get; }
    }

    public class OutlineNode
    {
        public OutlineNode(string caption, C1LinkTargetBase linkTarget)
        {
            Caption = caption;
            LinkTarget = linkTarget;
        }

        public string Caption { get; }
        public C1LinkTargetBase LinkTarget { get; }
        public List<OutlineNode> Children { get; } = new List<OutlineNode>();
        public bool HasChildren => Children.Count > 0;
    }

    public class C1Document
    {
        public List<OutlineNode> Outlines { get; } = new List<OutlineNode>();
        public UnitTypeEnum MeasurementUnits => UnitTypeEnum.Document;
    }

    /// <summary>Page size and margins in inches; Width and Height are the page as laid out (landscape swapped),
    /// Margin is the left margin.</summary>
    public class C1PageSettings
    {
        public Unit Width { get; set; } = new Unit(8.5, UnitTypeEnum.Inch);
        public Unit Height { get; set; } = new Unit(11, UnitTypeEnum.Inch);
        public bool Landscape { get; set; }
        public double Margin { get; set; } = 0.75;
        public double TopMargin { get; set; } = 0.75;
        public double RightMargin { get; set; } = 0.75;
        public double BottomMargin { get; set; } = 0.75;

        public C1PageSettings Clone() => (C1PageSettings)MemberwiseClone();

        public PageSettings ToPageSettings(PrinterSettings printer)
        {
            double w = Landscape ? Height.Value : Width.Value, h = Landscape ? Width.Value : Height.Value;
            int H(double inches) => (int)Math.Round(inches * 100);
            return new PageSettings(printer)
            {
                PaperSize = new PaperSize("Custom", (int)Math.Round(w * 100), (int)Math.Round(h * 100)),
                Landscape = Landscape,
                Margins = new Margins(H(Margin), H(RightMargin), H(TopMargin), H(BottomMargin))
            };
        }

        public void AssignFrom(PageSettings settings)
        {
            double w = settings.PaperSize.Width / 100.0, h = settings.PaperSize.Height / 100.0;
            Landscape = settings.Landscape;
            Width = new Unit(Landscape ? h : w, UnitTypeEnum.Inch);
            Height = new Unit(Landscape ? w : h, UnitTypeEnum.Inch);
            Margin = settings.Margins.Left / 100.0;
            TopMargin = settings.Margins.Top / 100.0;
            RightMargin = settings.Margins.Right / 100.0;
            BottomMargin = settings.Margins.Bottom / 100.0;
        }
    }

    public class OutputRange
    {
        public OutputRange(int fromPage, int toPage)
        {
            FromPage = fromPage;
            ToPage = toPage;
        }

        public int FromPage { get; }
        public int ToPage { get; }
    }

    public class C1PrintOptions
    {
        public OutputRange OutputRange { get; set; }
        public string PrintJobName { get; set; }
        public bool IsTurnOver { get; set; }
        public int PageScaling { get; set; }
        public bool OmitPrintDialog { get; set; }
        public double ImagesScaleFactor { get; set; } = 1;
        public PrinterSettings PrinterSettings { get; set; }
        public PageSettings PageSettings { get; set; }
    }

    public class DocumentFeatures
    {
        internal DocumentFeatures() { }
        public bool SupportsPaginated => true;
        public bool SupportsNonPaginated => true;
        public bool SupportsTextSearchInPaginatedMode => true;
        public bool SupportsTextSelectionInPaginatedMode => true;
    }

    public enum C1DocumentSourceBusyState { NotBusy, Generating }

    public class PagesLoadedEventArgs : EventArgs
    {
        public PagesLoadedEventArgs(int startIndex, int count)
        {
            StartIndex = startIndex;
            Count = count;
        }

        public int StartIndex { get; }
        public int Count { get; }
    }

    public class ExecuteActionCompletedEventArgs : AsyncCompletedEventArgs
    {
        public ExecuteActionCompletedEventArgs(Exception error) : base(error, false, null) { }
    }

    public class ExportCompletedEventArgs : AsyncCompletedEventArgs
    {
        public ExportCompletedEventArgs(Exception error) : base(error, false, null) { }
    }

    public class FindActionCompletedEventArgs : AsyncCompletedEventArgs
    {
        public FindActionCompletedEventArgs(C1FoundPosition position, Exception error, bool cancelled) : base(error, cancelled, null)
        {
            Position = position;
        }

        public C1FoundPosition Position { get; }
    }
}

namespace C1.Win.Document.Util
{
    public static class Utils
    {
        /// <summary>Same paper within a hundredth of an inch, in either orientation.</summary>
        public static bool SamePaperSizes(Interop.Size a, Interop.Size b) =>
            Math.Abs(a.Width - b.Width) <= 1 && Math.Abs(a.Height - b.Height) <= 1 ||
            Math.Abs(a.Width - b.Height) <= 1 && Math.Abs(a.Height - b.Width) <= 1;
    }
}
