// Stand-in for the print-document engine's export (C1.FenleVel.Export): the registered export
// formats (the engine's own file formats) with their exporters, page numbering for export, and
// the export of text picked from page metafiles to HTML. Compiled into C1.PrintDocument.8.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using C1.Win;

namespace C1.FenleVel.Export
{
    /// <summary>A format documents can be exported to.</summary>
    public abstract class ExportProvider
    {
        /// <summary>Key that identifies the format.</summary>
        public abstract string FormatKey { get; }
        public abstract string FormatName { get; }
        /// <summary>File extension, without the dot.</summary>
        public abstract string DefaultExtension { get; }
        /// <summary>Place in lists of formats; negative keeps the format out of them.</summary>
        public virtual int PreferredOrdinal { get { return 0; } }
        public virtual bool CanShowOptions { get { return false; } }
        /// <summary>Type of the form that edits the exporter's options, or null.</summary>
        public virtual Type DefaultOptionsFormClass { get { return null; } }
        public virtual bool PreviewOutputFileByDefault { get { return false; } }
        public abstract bool CanExportObject(object document);
        public abstract Exporter NewExporter();
    }

    /// <summary>Exports one document with one provider.</summary>
    public abstract class Exporter
    {
        protected Exporter(ExportProvider provider)
        {
            ExportProvider = provider;
        }

        public ExportProvider ExportProvider { get; private set; }
        public object Document { get; set; }
        public string OptionsFormClassName { get; set; }
        public bool ShowOptions { get; set; }
        /// <summary>Whether the written file is opened afterwards.</summary>
        public bool Preview { get; set; }

        public event LongOperationEventHandler LongOperation;

        protected void OnLongOperation(object sender, LongOperationEventArgs e)
        {
            if (LongOperation != null)
                LongOperation(this, e);
        }

        public void Export(string fileName)
        {
            if (!ExportProvider.CanExportObject(Document))
                throw new InvalidOperationException(ExportProvider.FormatName + ": the document cannot be exported to this format.");
            Write(fileName);
            if (Preview)
                System.Diagnostics.Process.Start(fileName);
        }

        protected abstract void Write(string fileName);
    }

    /// <summary>The engine's own file formats: a print document as .c1d, .c1dx or .c1db, a multi-document as .c1mdx.</summary>
    internal class NativeExportProvider : ExportProvider
    {
        readonly string _key, _name, _extension;
        readonly int _ordinal;

        internal NativeExportProvider(string key, string name, string extension, int ordinal)
        {
            _key = key;
            _name = name;
            _extension = extension;
            _ordinal = ordinal;
        }

        public override string FormatKey { get { return _key; } }
        public override string FormatName { get { return _name; } }
        public override string DefaultExtension { get { return _extension; } }
        public override int PreferredOrdinal { get { return _ordinal; } }

        bool IsMulti { get { return _extension == "c1mdx"; } }

        public override bool CanExportObject(object document)
        {
            return IsMulti ? document is C1MultiDocument : document is C1PrintDocument;
        }

        public override Exporter NewExporter()
        {
            return new NativeExporter(this);
        }

        class NativeExporter : Exporter
        {
            public NativeExporter(NativeExportProvider provider) : base(provider)
            {
            }

            protected override void Write(string fileName)
            {
                if (Document is C1MultiDocument)
                {
                    ((C1MultiDocument)Document).Save(fileName);
                    return;
                }
                C1PrintDocument doc = (C1PrintDocument)Document;
                SerializerBase s = doc.CreateSerializer(C1DocumentFormatEnum.C1d, new LongOperationEventHandler(OnLongOperation));
                C1DocumentFormatEnum format = (C1DocumentFormatEnum)Enum.Parse(typeof(C1DocumentFormatEnum), ExportProvider.FormatKey);
                s.Serialize(fileName, doc, format);
            }
        }
    }

    public class ExportProviders : ReadOnlyCollection<ExportProvider>
    {
        static readonly ExportProviders _registered = new ExportProviders(new List<ExportProvider>
        {
            new NativeExportProvider("C1d", "C1 Document", "c1d", 0),
            new NativeExportProvider("C1dx", "C1 Open XML Document", "c1dx", 1),
            new NativeExportProvider("C1db", "C1 Binary Document", "c1db", 2),
            new NativeExportProvider("C1mdx", "C1 Multi-Document", "c1mdx", 3),
        });

        ExportProviders(IList<ExportProvider> list) : base(list)
        {
        }

        public static ExportProviders RegisteredProviders { get { return _registered; } }

        public ExportProvider FindExportProviderByFormatKey(string formatKey)
        {
            foreach (ExportProvider p in this)
                if (string.Equals(p.FormatKey, formatKey, StringComparison.OrdinalIgnoreCase))
                    return p;
            return null;
        }
    }

    public static class ExportUtil
    {
        /// <summary>The number shown on the page with that index.</summary>
        public static int PageIndexToPageNumber(int pageIndex, object document)
        {
            C1PrintDocument doc = document as C1PrintDocument;
            if (doc != null && pageIndex >= 0 && pageIndex < doc.Pages.Count)
                return doc.Pages[pageIndex].PageNo;
            C1MultiDocument md = document as C1MultiDocument;
            if (md != null && pageIndex >= 0 && pageIndex < md.PageCount)
            {
                int n;
                ResolvedPage rp;
                md.GetPageInfo(pageIndex, out n, out rp);
                return n;
            }
            return pageIndex + 1;
        }
    }

    /// <summary>Characters <see cref="Start"/> to <see cref="End"/> (inclusive) of a metafile's text record.</summary>
    public class EmfTextFragment
    {
        public EmfTextFragment(int sourceIndex, int start, int end)
        {
            SourceIndex = sourceIndex;
            Start = start;
            End = end;
        }

        /// <summary>Index of the text record among the metafile's records.</summary>
        public int SourceIndex { get; private set; }
        public int Start { get; private set; }
        public int End { get; private set; }
    }

    /// <summary>A page metafile and the text fragments picked from it.</summary>
    public class EmfTextPage
    {
        public EmfTextPage(Metafile metafile, IList<EmfTextFragment> fragments)
        {
            Metafile = metafile;
            Fragments = fragments ?? new List<EmfTextFragment>();
        }

        public Metafile Metafile { get; private set; }
        public IList<EmfTextFragment> Fragments { get; private set; }
    }

    /// <summary>Writes the text of metafile fragments, page after page.</summary>
    public abstract class EmfTextExporterBase
    {
        readonly IEnumerable<EmfTextPage> _pages;

        protected EmfTextExporterBase(IEnumerable<EmfTextPage> pages)
        {
            _pages = pages;
        }

        public void Export(Stream stream)
        {
            List<List<string>> pages = new List<List<string>>();
            foreach (EmfTextPage page in _pages)
            {
                Dictionary<int, string> records = ReadTextRecords(page.Metafile);
                List<string> lines = new List<string>();
                foreach (EmfTextFragment f in page.Fragments)
                {
                    string text;
                    if (records.TryGetValue(f.SourceIndex, out text) && f.Start < text.Length)
                        lines.Add(text.Substring(f.Start, Math.Min(text.Length - 1, f.End) - f.Start + 1));
                }
                pages.Add(lines);
            }
            Write(stream, pages);
        }

        protected abstract void Write(Stream stream, IList<List<string>> pages);

        /// <summary>The text of each EMR_EXTTEXTOUTW record by record index (needs the platform's metafile enumeration).</summary>
        static Dictionary<int, string> ReadTextRecords(Metafile metafile)
        {
            Dictionary<int, string> records = new Dictionary<int, string>();
            if (metafile == null)
                return records;
            int index = 0;
            using (Bitmap b = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(b))
                g.EnumerateMetafile(metafile, Point.Empty, (type, flags, size, data, callback) =>
                {
                    // Record data starts after the 8-byte record header; offString counts from the header.
                    if (type == EmfPlusRecordType.EmfExtTextOutW && data != IntPtr.Zero && size >= 44)
                    {
                        int nChars = Marshal.ReadInt32(data, 36);
                        int offString = Marshal.ReadInt32(data, 40) - 8;
                        if (nChars > 0 && offString >= 0 && offString + 2 * nChars <= size)
                        {
                            byte[] bytes = new byte[2 * nChars];
                            Marshal.Copy(data + offString, bytes, 0, bytes.Length);
                            records[index] = Encoding.Unicode.GetString(bytes);
                        }
                    }
                    index++;
                    return true;
                });
            return records;
        }
    }

    /// <summary>Writes the fragments as an HTML document, one paragraph per fragment (UTF-8).</summary>
    public class EmfTextToHtmlExporter : EmfTextExporterBase
    {
        public EmfTextToHtmlExporter(IEnumerable<EmfTextPage> pages) : base(pages)
        {
        }

        protected override void Write(Stream stream, IList<List<string>> pages)
        {
            StringBuilder sb = new StringBuilder("<html><body>");
            foreach (List<string> page in pages)
                foreach (string line in page)
                    sb.Append("<p>").Append(System.Net.WebUtility.HtmlEncode(line)).Append("</p>");
            sb.Append("</body></html>");
            byte[] bytes = Encoding.UTF8.GetBytes(sb.ToString());
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
