/*
 * Abstract internal document base that passes its C1PrintDocument to PrintDocumentCore's
 * constructor.
 */
using System.Drawing.Imaging;

using DS.Documents.Imaging;

internal abstract class PrintDocumentBase : PrintDocumentCore
{
    public PrintDocumentBase(C1.FenleVel.C1PrintDocument doc): base(doc)
    {

    }
}
