using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using C1.FenleVel;

namespace C1.Win.FenleVel
{
	/// <summary>
	/// VisitedDocumentStorageC1Doc stores C1PrintDocument object
	/// while visiting.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class VisitedDocumentStorageC1Doc : VisitedDocumentStorage
	{
		/// <summary>
		/// Delegate implementation to make
		/// C1PrintDocument object from the given stream.
		/// </summary>
		/// <param name="stream">Stream to create document from.</param>
		protected override object CreateDocument(Stream stream)
		{
			C1PrintDocument document = FenleVelPane.ReadPrintDocument(stream);
			document.Load(stream);
			return document;
		}
	}

    /// <summary>
    /// VisitedDocumentStorageMultiDoc stores C1MultiDocument object
    /// while visiting.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class VisitedDocumentStorageMultiDoc : VisitedDocumentStorage
    {
        /// <summary>
        /// Delegate implementation to make
        /// C1MultiDocument object from the given stream.
        /// </summary>
        /// <param name="stream">Stream to create document from.</param>
        protected override object CreateDocument(Stream stream)
        {
            C1MultiDocument document = FenleVelPane.CreateMultiDocument();
            document.Load(stream);
            return document;
        }
    }


	/// <summary>
	/// VisitedDocumentStorageImages stores Image[] while visiting.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class VisitedDocumentStorageImages : VisitedDocumentStorage
	{
		/// <summary>
		/// Delegate implementation to make
		/// document from the given stream.
		/// </summary>
		/// <param name="stream">Stream to create document from.</param>
		protected override object CreateDocument(Stream stream)
		{
			ArrayList al = new ArrayList();
			// Reads records until the end of the stream, in the format WriteContent produces. The
			// stream must be seekable for Length. Records whose image decodes to null are dropped,
			// which shifts page indexes.
			while (stream.Position < stream.Length)
			{
				// first: is metafile?
				int ismwfdata = Utils.ReadInt(stream);
				Image img;

				// bytes
				int length = Utils.ReadInt(stream);
				byte[] arr = new byte[length];
				stream.Read(arr, 0, arr.Length);
				if (ismwfdata == 1)
				{
					img = GraphicsUtils.ReadMetafileFromMemory(arr);
				}
				else
				{
					// the stream must stay open for the lifetime of the image
					MemoryStream ms = new MemoryStream(arr);
					img = Image.FromStream(ms);
				}
				if (img != null)
					al.Add(img);
			}
			return al;
		}
	}
}
