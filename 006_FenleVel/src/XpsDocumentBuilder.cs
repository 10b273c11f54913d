using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Packaging;
using System.Windows.Xps.Packaging;
using System.Xml;

internal class XpsDocumentBuilder : IDisposable
{
	public XpsDocumentBuilder()
	{
		mspan = new MemoryStream();
		// OpenOrCreate on an empty MemoryStream creates a new package, and its contents live only
		// as long as this builder does.
		mpackage = Package.Open(mspan, FileMode.OpenOrCreate);
		mdoc = new XpsDocument(mpackage);
	}

	public XpsDocumentBuilder(string fileName)
	{
		mfileName = fileName;
		mpackage = System.IO.Packaging.Package.Open(mfileName);
		mdoc = new XpsDocument(mpackage);
	}

	public void Dispose()
	{
		Dispose(true);
	}

	protected virtual void Dispose(bool fDisposing)
	{
		if (fDisposing)
		{
			// Dispose managed code
			CloseDocument();
			// The package is closed before its PackageStore registration is removed. Both fields
			// are nulled so that a second Dispose call does nothing.
			if (mpackage != null)
			{
				mpackage.Close();
				mpackage = null;
			}
			if (mRegisteredUri != null)
			{
				PackageStore.RemovePackage(mRegisteredUri);
				mRegisteredUri = null;
			}
		}
	}

	public XpsDocument Document
	{
		get
		{
			return mdoc;
		}
	}

	public XpsDocument ReadableDocument
	{
		get
		{
			// Reading finishes writing first, so pages cannot be added after this property is
			// accessed.
			CloseDocument();
			if (mdoc == null)
			{
				if (mpackage == null)
				{
					mpackage = Package.Open(mfileName, FileMode.Open);
				}
				// Each readable document gets a distinct pack URI from a static counter, so that
				// several builders can register in the static PackageStore at the same time.
				// Dispose removes the registration.
				mRegisteredUri = new Uri(
					string.Format("http://preview.example/in.memory.document{0}", mCounter++),
					UriKind.Absolute
				);
				PackageStore.AddPackage(mRegisteredUri, mpackage);
				mdoc = new XpsDocument(mpackage, CompressionOption.Maximum, mRegisteredUri.ToString());
			}
			return mdoc;
		}
	}

	public IXpsFixedDocumentSequenceWriter FixedDocumentSequenceWriter
	{
		get
		{
			return msequence;
		}
	}

	public IXpsFixedDocumentWriter FixedDocumentWriter
	{
		get
		{
			return mdocument;
		}
	}

	public IXpsFixedPageWriter FixedPageWriter
	{
		get
		{
			return mpage;
		}
	}

	public XmlWriter PageXmlWriter
	{
		get { return mpage.XmlWriter; }
	}

	public void CloseDocument()
	{
		// CloseDocument runs only once. After it runs, mdoc is null, so the Begin and Add methods
		// can no longer be used.
		if (!mFinished)
		{
			mdoc.Close();
			mdoc = null;
			mpackage.Flush();
			// A file-backed package is closed here so that ReadableDocument can reopen it by name.
			// An in-memory package stays open, because closing it would lose the data.
			if (!string.IsNullOrEmpty(mfileName))
			{
				mpackage.Close();
				mpackage = null;
			}
			mFinished = true;
		}
	}

	public IXpsFixedDocumentSequenceWriter BeginDocumentSequence()
	{
		msequence = mdoc.AddFixedDocumentSequence();
		return msequence;
	}

	public void EndDocumentSequence()
	{
		msequence.Commit();
		msequence = null;
	}

	public IXpsFixedDocumentWriter BeginDocument()
	{
		mdocument = msequence.AddFixedDocument();
		return mdocument;
	}

	public void EndDocument()
	{
		// The outline must be written before the fixed document is committed, because the
		// structure part is added through the document writer.
		WriteDocumentStructure();
		mdocument.Commit();
		mdocument = null;
	}

	public IXpsFixedPageWriter BeginPage()
	{
		mpage = mdocument.AddFixedPage();
		return mpage;
	}

	public void EndPage()
	{
		mpage.Commit();
		mpage = null;
	}

	public XpsImage AddImageWithLength(XpsImageType imageType, byte[] data, int length)
	{
		XpsImage xpsImage = mpage.AddImage(imageType);
		// Only the first length bytes of data are written, so a larger, reused buffer can be
		// passed in.
		xpsImage.GetStream().Write(data, 0, length);
		xpsImage.Commit();
		return xpsImage;
	}

	public XpsImage AddImage(XpsImageType imageType, byte[] data)
	{
		return AddImageWithLength(imageType, data, data.Length);
	}

	public void RegisterImageResource(XpsImage image)
	{
		mpage.AddResource(typeof(XpsImage), image.Uri);
	}

	public XpsFont AddFontWithLength(bool obfuscate, bool restrictedLicense, byte[] data, int length)
	{
		XpsFont font = mpage.AddFont(obfuscate, restrictedLicense);
		// The first 32 bytes go through the key and the remaining length - 32 bytes are written
		// unchanged, so the part keeps the same size as the input.
		if (obfuscate)
		{
			// From the fontUri calculate the key that we will use to obfuscate the first 32 bytes of the font.
			byte[] firstBytes = GetEncryptionKey(font, data, length);
			// Copy the obfuscated 32 bytes of the font to the part stream
			font.GetStream().Write(firstBytes, 0, firstBytes.Length);
			// Copy the rest of the font to the part stream
			font.GetStream().Write(data, firstBytes.Length, length - firstBytes.Length);
		}
		else
		{
			font.GetStream().Write(data, 0, length);
		}
		font.Commit();
		return font;
	}

	public XpsFont AddFont(bool obfuscate, bool restrictedLicense, byte[] data)
	{
		return AddFontWithLength(obfuscate, restrictedLicense, data, data.Length);
	}

	public void RegisterFontResource(XpsFont font)
	{
		mpage.AddResource(typeof(XpsFont), font.Uri);
	}

	public void BeginFixedPage(double width, double height)
	{
		XmlWriter w = mpage.XmlWriter;

		w.WriteStartElement("FixedPage");
		w.WriteAttributeString("Width", As(width));
		w.WriteAttributeString("Height", As(height));
		// This is the XPS fixed-page namespace. Without it, readers will not recognise the
		// FixedPage element.
		w.WriteAttributeString("xmlns", "http://schemas.microsoft.com/xps/2005/06");
		w.WriteAttributeString("xml", "lang", null, "en-US");
	}

	public void EndFixedPage()
	{
		mpage.XmlWriter.WriteEndElement();
	}

	private static string As(double d)
	{
		return XpsNumberFormat.Format(d);
	}

	private byte[] GetEncryptionKey(XpsFont font, byte[] fontBuffer, int fontBufferSize)
	{
		// A font shorter than 32 bytes yields null here, and the caller then fails when it reads
		// firstBytes.Length.
		if (32 > fontBufferSize)
		{
			return null;
		}

		string fontUri = font.Uri.ToString();
		// The GUID is the file name of the font part, which runs between the last '/' and the last
		// '.'. If the part name has no GUID there, the Guid constructor throws a FormatException.
		int i = fontUri.LastIndexOf('/') + 1;
		int count = fontUri.LastIndexOf('.') - i;
		// get rid of the .odttf in the resource name and get a Guid from the string
		fontUri = fontUri.Substring(i, count);
		Guid guid = new Guid(fontUri);

		// Get the 16 bytes for our encryption key string (representing a guid in binary form).
		string key = guid.ToString("N");
		byte[] encryptKey = new byte[16];
		for (int j = 0; j < encryptKey.Length; j++)
		{
			// Each of the 16 key bytes is parsed from two hex digits of the 32-character "N" form
			// of the GUID, in string order.
			encryptKey[j] = Convert.ToByte(key.Substring(j * 2, 2), 16);
		}

		// At this point we should have an aray of 16 bytes and can xor them with 
		// the first 32 bytes in the fontBuffer.
		byte[] retVal = new byte[32];
		for (int j = 0; j < 32; j++)
		{
			// indices follow the reverse order of the Guid, for example: the ninth byte should be encrypted by the key byte №8
			int currentIndex = encryptKey.Length - (j % encryptKey.Length) - 1;
			// Each of the 32 output bytes is the font byte XORed with a key byte taken from the
			// end of the 16-byte key backwards. For example, j = 0 uses key byte 15, j = 8 uses
			// byte 7, and j = 16 wraps around to byte 15 again.
			retVal[j] = (byte)(fontBuffer[j] ^ encryptKey[currentIndex]);
		}

		return retVal;
	}

	public void AddOutlineEntry(int level, string description, int pageIndex)
	{
		if (mOutlineEntries == null)
		{
			mOutlineEntries = new List<OutlineEntry>();
		}

		// Entries are kept in the order they are added and are written in that order when
		// EndDocument runs.
		mOutlineEntries.Add(new PageOutlineEntry(level, description, pageIndex));
	}

	private void WriteDocumentStructure()
	{
		if (mOutlineEntries == null || mOutlineEntries.Count == 0)
		{
			return;
		}

		if (mDocumentStructure == null)
		{
			mDocumentStructure = FixedDocumentWriter.AddDocumentStructure();
		}

		XmlTextWriter xmlWriter = new XmlTextWriter(mDocumentStructure.GetStream(), null);
		xmlWriter.WriteStartElement("DocumentStructure", "http://schemas.microsoft.com/xps/2005/06/documentstructure");
		xmlWriter.WriteStartElement("DocumentStructure.Outline");
		xmlWriter.WriteStartElement("DocumentOutline");
		// write language attribute so that the screenreaders know how to read our documents.
		xmlWriter.WriteAttributeString("xml", "lang", null, "en-US");

		foreach (OutlineEntry outline in mOutlineEntries)
		{
			// Write each outline entry - start a new element
			xmlWriter.WriteStartElement("OutlineEntry");
			// We would like to use WriteAttributeString in possibly both cases below
			xmlWriter.WriteAttributeString("OutlineLevel", outline.Level.ToString());
			xmlWriter.WriteAttributeString("Description", outline.Description);
			// It its outline to a page, set the OutlineTarget attribute
			if (outline is PageOutlineEntry)
			{
				// Construct the relative URI of the fixed page (relative to the DocumentStructure)
				Uri fixedDocumentSequenceUri = mDocumentStructure.RelativeUri(FixedDocumentSequenceWriter.Uri);
				// We need to compose an URI as follows: {FDS URL}#{1-based page index}
				string targetPath = string.Format("{0}#{1}", fixedDocumentSequenceUri, ((PageOutlineEntry)outline).PageIndex + 1);
				// And write it as the target
				xmlWriter.WriteAttributeString("OutlineTarget", targetPath);
			}
			// close the element
			xmlWriter.WriteEndElement();
		}

		// close remaining elements
		xmlWriter.WriteEndElement();
		xmlWriter.WriteEndElement();
		xmlWriter.WriteEndElement();
		xmlWriter.Flush();
		// do not forget to commit as well
		mDocumentStructure.Commit();
		mDocumentStructure = null;
		mOutlineEntries = null;
	}

	private IXpsFixedPageWriter mpage;
	private bool mFinished;
	private List<OutlineEntry> mOutlineEntries;
	private IXpsFixedDocumentWriter mdocument;
	private XpsDocument mdoc;
	private Package mpackage;
	private Stream mspan;
	private IXpsFixedDocumentSequenceWriter msequence;
	private XpsStructure mDocumentStructure;
	private System.Uri mRegisteredUri;
	private static int mCounter;

	private string mfileName = string.Empty;

	private abstract class OutlineEntry
	{
		public OutlineEntry(int level, string description)
		{
			Level = level;
			Description = description;
		}
		public int Level;
		public string Description;
	}

	private class PageOutlineEntry : OutlineEntry
	{
		public PageOutlineEntry(int level, string description, int pageIndex)
			: base(level, description)
		{
			PageIndex = pageIndex;
		}
		public int PageIndex;
	}
}

internal class PlacedImage
{
	public PlacedImage(XpsImage image, XpsImageType imageType, SizeF size, float hres, float vres)
	{
		mImage = image;
		mImageType = imageType;
		mSize = size;
		mHorzRes = hres;
		mVertRes = vres;
	}

	public XpsImage Image
	{
		get { return mImage; }
	}
	public XpsImageType ImageType
	{
		get { return mImageType; }
	}
	public SizeF Size
	{
		get { return mSize; }
	}
	public float ResolutionX
	{
		get { return mHorzRes; }
	}
	public float ResolutionY
	{
		get { return mVertRes; }
	}

	public RectangleF GetBounds()
	{
		return new RectangleF(
			0,
			0,
			Size.Width * 96f / ResolutionX,
			Size.Height * 96f / ResolutionY
		);
	}

	private XpsImage mImage;
	private XpsImageType mImageType;
	private SizeF mSize;
	private float mHorzRes, mVertRes;
}
