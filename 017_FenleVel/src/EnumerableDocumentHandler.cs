/*
 * Shows any sequence of images as preview pages, each non-null item becoming a simple page when
 * LoadPages walks the sequence once. The handler is not printable and ignores margins and
 * rebuilds. Its page settings are made on first use from the pane's printer settings. Hyperlinks
 * and anchors are read only from metafile items. Visited-document storage writes each image as a
 * flag, length and bytes record that VisitedDocumentStorageImages reads back.
 */
using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Imaging;

using C1.FenleVel;
using C1.Win.FenleVel;

internal class EnumerableDocumentHandler : DocumentHandlerBase
{
	private IEnumerable _documentObject;
	private PageSettings _pageSettings;

	#region Constructor

	public EnumerableDocumentHandler(FenleVelPane preview, IEnumerable enumerable)
		: base(preview)
	{
		_documentObject = enumerable;
	}
	#endregion

	#region Overridden members
	public override object Document
	{
		get { return _documentObject; }
	}
	public override PageSettings DefaultPageSettings
	{
		get
		{
			// Created on first read, from the pane's printer settings when there are any, and kept
			// for later reads.
			if (_pageSettings == null)
			{
				if (pane.PrinterSettings != null)
					_pageSettings = new PageSettings(pane.PrinterSettings);
				else
					_pageSettings = new PageSettings();
			}
			return _pageSettings;
		}
		set
		{
			_pageSettings = value;
		}
	}
	public override bool IsPrintable
	{
		get { return false; }
	}
	public override void LoadPages()
	{
		double count = 0;
		double total;
		// A sequence without a count uses 1000 as the expected total. Math.Max below keeps the
		// fraction at most 1, so with 1500 items progress reaches 1 at item 1000 and stays there.
		if (_documentObject is ICollection)
			total = ((ICollection)_documentObject).Count;
		else
			total = 1000;
		// foreach casts every element to Image, so elements must be images or null.
		foreach (Image image in _documentObject)
		{
			if (image != null)
				pane.Pages.Add(new PreviewPageSimple(image));
			count++;
			pane.OnLongOperation(count / Math.Max(total, count), false);
		}
	}
	public override bool IsReadyToLayout
	{
		get { return false; }
	}
	public override void Rebuild()
	{
	}
	public override bool SetMargin(MarginIndexEnum marginId, float marginValue)
	{
		return false;
	}
	public override void GetPageLayout(int index, out SizeF displayRectSize, out RectangleF pageRect, out float extraHP, out float extraFP)
	{
		Image image = null;
		// Only an IList can be indexed; for other sequences LayoutPage is given a null image.
		if (_documentObject is IList)
                image = ((IList)_documentObject)[index] as Image;
		C1.FenleVel.PrintingUtil.LayoutPage(image, null, UnitTypeEnum.Document, pane.DpiX, pane.DpiY, out displayRectSize, out pageRect);
		extraHP = extraFP = 0;
	}
	public override C1HyperlinkInfoCollection GetHyperlinks(int pageIndex)
	{
            int i = 0;
		Metafile mf = null;
            // A plain IEnumerable has no indexer, so the sequence is walked up to pageIndex.
            foreach (object obj in (IEnumerable)_documentObject)
            {
                if (i == pageIndex)
                {
                    mf = obj as Metafile;
                    break;
                }
                ++i;
            }

		if (mf == null)
			return null;
		C1HyperlinkInfoCollection hlc = new C1HyperlinkInfoCollection();
		new MetafileHyperlinksHelper().GetHyperlinksAndAnchors(mf, pageIndex, hlc, null, pane.DpiX, pane.DpiY);
		if (hlc.Count <= 0)
			return null;
		return hlc;
	}
	public override C1AnchorInfo FindAnchor(string anchorName)
	{
		// Every item advances pageIndex, and the first anchor with a matching name is returned.
		int pageIndex = 0;
		C1AnchorInfoCollection aic = new C1AnchorInfoCollection();
		foreach (object obj in (IEnumerable)_documentObject)
		{
			Metafile mf = obj as Metafile;
			if (mf != null)
			{
				aic.Clear();
				new MetafileHyperlinksHelper().GetHyperlinksAndAnchors(mf, pageIndex, null, aic, pane.DpiX, pane.DpiY);
				foreach (C1AnchorInfo aiter in aic)
				{
					if (aiter.Anchor.Name == anchorName)
						return aiter;
				}
			}
			pageIndex++;
		}
		return null;
	}
	protected override Type GetStorageType()
	{
		return typeof(VisitedDocumentStorageImages);
	}

	protected override void WriteContent(Stream stream)
	{
		foreach (Image image in (IEnumerable)_documentObject)
		{
			if (image == null)
				continue;
			MemoryStream ms = GraphicsUtils.SaveImageToStream(image, image.RawFormat);
			if (ms != null)
			{
				byte[] arr = ms.ToArray();
				// 1-bytes is it metafile or not, 4 bytes is length, byte[] is the image itself
				// first: is metafile?
				if (image is Metafile)
					Utils.WriteInt(stream, 1);
				else
					Utils.WriteInt(stream, 0);

				// length
				Utils.WriteInt(stream, arr.Length);
				// the image itself
				stream.Write(arr, 0, arr.Length);
			}
		}
	}

	#endregion
}
