// Stand-in for the PDF writer base class of C1.Pdf (C1PdfDocumentBase): writes PDF object and
// dictionary syntax into memory, numbering objects in the order they are begun.
using System.Text;

namespace C1.Pdf
{
    public class C1PdfDocumentBase
    {
        readonly StringBuilder output = new StringBuilder();
        int objectCount;

        /// <summary>0 for plain PDF; any other value asks for a PDF/A conformance level.</summary>
        public int ConformanceLevel { get; set; }

        /// <summary>Starts the next indirect object and returns its number.</summary>
        public int BeginObj(string comment)
        {
            objectCount++;
            output.Append("% ").Append(comment).Append("\r\n");
            output.Append(objectCount).Append(" 0 obj\r\n");
            return objectCount;
        }

        public void BeginDict() => output.Append("<<\r\n");

        public void AddDictEntry(string key, string value) => output.Append('/').Append(key).Append(' ').Append(value).Append("\r\n");

        public void EndDict() => output.Append(">>\r\n");

        public void EndObj() => output.Append("endobj\r\n");

        public void Write(string text) => output.Append(text);

        /// <summary>Everything written so far.</summary>
        public override string ToString() => output.ToString();
    }
}
