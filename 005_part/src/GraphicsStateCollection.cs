/*
 * Holds a document's graphics states and writes the /ExtGState entry of a resource dictionary.
 * Each active state is named GS plus its position in the collection and points to its object
 * number.
 */
using System.Collections.ObjectModel;
using System.Text;
using C1.Pdf;

internal class GraphicsStateCollection : Collection<GraphicsState>
{
    internal C1PdfDocumentBase Document;
    internal GraphicsStateCollection(C1PdfDocumentBase document)
    {
        Document = document;
    }

    internal void WriteResources()
    {
        if (Count > 0)
        {
            Document.Write("/ExtGState <<");
            int objectNumber;
            Document.Write(GetStateReferences(out objectNumber));
            Document.Write(">>\r\n");
        }
    }

    /// <summary>
    /// objectNumber ends as the last active state's ObjectNumber, or -1 when no state is active. A
    /// state not yet written by WriteObject is referenced with its default number, 0.
    /// </summary>
    internal string GetStateReferences(out int objectNumber)
    {
        objectNumber = -1;
        StringBuilder builder = new StringBuilder();
        foreach (GraphicsState state in this)
        {
            if (state.IsActive)
            {
                objectNumber = state.ObjectNumber;
                // Names use the index among all states, inactive ones included, so skipped states
                // leave gaps such as GS0, GS2.
                builder.AppendFormat("/GS{0} {1} 0 R", IndexOf(state), objectNumber);
            }
        }
        return builder.ToString();
    }
}
