// Stand-in for DS.Documents.Imaging.PrintDocumentCore (document imaging library): the print
// document base that a renderer builds on; it holds the document it prints.
using System.Drawing.Printing;

namespace DS.Documents.Imaging
{
    public abstract class PrintDocumentCore : PrintDocument
    {
        protected PrintDocumentCore(object document)
        {
            Document = document;
        }

        /// <summary>The document this print document renders.</summary>
        public object Document { get; private set; }
    }
}
