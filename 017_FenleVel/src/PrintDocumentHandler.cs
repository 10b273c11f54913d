/*
 * Shows a PrintDocument in the preview pane by rendering every page to an image and filling the
 * pane's page list. Changes to page settings or margins render the whole document again.
 * Hyperlinks and anchors are read from pages that are metafiles. WriteContent stores the rendered
 * pages as a stream of tagged, length-prefixed images.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.IO;

using C1.FenleVel;
using C1.Util.Win;
using C1.Win.FenleVel;

using DCHolder = C1.FenleVel.GraphicsHolder;

	/// <summary>
	/// Handles a System.Drawing.Printing.PrintDocument shown in the preview pane.
	/// </summary>
    internal class PrintDocumentHandler : DocumentHandlerBase
    {
		private PrintDocument _doc;

		/// <summary>
		/// Initializes a new instance of the PrintDocumentHandler class.
		/// </summary>
		public PrintDocumentHandler(FenleVelPane preview, PrintDocument doc)
			: base(preview)
		{
			_doc = doc;
		}

		protected override void Release()
		{
			base.Release();
		}

		public override object Document
		{
			get { return _doc; }
		}

		public override PageSettings DefaultPageSettings
		{
			get
			{
				if( _doc == null || _doc.DefaultPageSettings == null )
					return null;
				
				// A clone is returned, so editing the result does not change the document. The
				// setter also uses it as the old value to compare against.
				return (PageSettings)_doc.DefaultPageSettings.Clone();
			}
			set
			{
				if( _doc == null )
					throw new WinPreviewException( Strings.DocumentHandler.CannotAssignPageSettings );

				PageSettings oldVal = this.DefaultPageSettings;
				_doc.DefaultPageSettings = value;
				// Pages are rendered again only when the new settings differ from the previous
				// clone.
				if( HasPageSettingsChanged( oldVal ) )
					Rerender();
			}
		}

		public override bool IsPrintable
		{
			get { return _doc != null; }
		}

		public override void LoadPages()
		{
			Rerender();
		}

		public override bool IsReadyToLayout
		{
			get {return true;}
		}

		public override void Rebuild()
		{
			Rerender();
		}

		public override void GetPageLayout( int index, out SizeF originalPageSizeF,
			out RectangleF originalPageRectF, out float pageShiftInUnitsX, out float pageShiftInUnitsY )
		{
			PrintingUtil.LayoutPage( pane.Pages[index].GetImage( false ),
				this.DefaultPageSettings, UnitTypeEnum.Document, pane.DpiX, pane.DpiY,
				out originalPageSizeF, out originalPageRectF );

			// The page images are laid out with no shift.
			pageShiftInUnitsX = pageShiftInUnitsY = 0;
		}

		public override bool SetMargin( MarginIndexEnum index, float marginValue )
		{
			if( _doc != null )
			{
				PageSettings _pageSettings = _doc.DefaultPageSettings;

				switch( index )
				{
				case MarginIndexEnum.Left:
					// Margins are converted from document units to display units and rounded to
					// int. Left and right use the horizontal DPI; top and bottom use the vertical
					// DPI.
					_doc.DefaultPageSettings.Margins.Left = (int) Math.Round( Utils.ConvertUnits(marginValue, UnitTypeEnum.Document,
						UnitTypeEnum.Display, pane.DpiX, 0 ) );
					break;
				case MarginIndexEnum.Right:
					_doc.DefaultPageSettings.Margins.Right = (int) Math.Round( Utils.ConvertUnits(marginValue, UnitTypeEnum.Document,
						UnitTypeEnum.Display, pane.DpiX, 0 ) );
					break;
				case MarginIndexEnum.Top:
					_doc.DefaultPageSettings.Margins.Top = (int) Math.Round( Utils.ConvertUnits(marginValue, UnitTypeEnum.Document,
						UnitTypeEnum.Display, pane.DpiY, 0 ) );
					break;
				case MarginIndexEnum.Bottom:
					_doc.DefaultPageSettings.Margins.Bottom = (int) Math.Round( Utils.ConvertUnits(marginValue, UnitTypeEnum.Document,
						UnitTypeEnum.Display, pane.DpiY, 0 ) );
					break;
				case MarginIndexEnum.Vertical:
					// Vertical changes no margin but still renders again and returns true.
					break;
				}
				Rerender();
				return true;
			}
			return false;
		}

		private void Rerender()
		{
			using( new RenderingScope(this) )
			{
				// Refresh is suspended after the clear and resumed after all pages are added, so
				// the additions refresh once.
				pane.Pages.Clear();
				pane.Pages.SuspendRefresh( true );

				ArrayList list = C1PrintController.MakePageImageList( _doc );
				int i = 0;
				foreach(Image img in list)
				{
					// Null images produce no page, but the progress count still advances.
					if( img != null )
						pane.Pages.Add( new PreviewPageSimple( img ) );
					// Progress runs from 0 to (n-1)/n; for 4 images it reports 0, 0.25, 0.5 and
					// 0.75.
					pane.OnLongOperation( (double)i/(double)(Math.Max(list.Count, i)) , false );
					i++;
				}

				pane.Pages.ResumeRefresh();
			}
		}

		public override C1.FenleVel.C1HyperlinkInfoCollection GetHyperlinks(int pageIndex )
		{
			// Returns null, never an empty collection, when the index is past the last page, the
			// page is not a metafile, or no links are found.
			if( pane.Pages.Count <= pageIndex ) 	return null;

			Metafile mf = pane.Pages[pageIndex].GetImage( false ) as Metafile;
			if( mf == null ) return null;

			C1HyperlinkInfoCollection hyperlinks = new C1HyperlinkInfoCollection();
			new MetafileHyperlinksHelper().GetHyperlinksAndAnchors(mf, 
				pageIndex, hyperlinks, null, pane.DpiX, pane.DpiY);

			if( hyperlinks.Count <= 0 )	return null;
			return hyperlinks;
		}

		public override C1.FenleVel.C1AnchorInfo FindAnchor( string name)
		{
			C1AnchorInfoCollection anchors = new C1AnchorInfoCollection();
			
			for( int i = 0; i < pane.Pages.Count; i++ )
			{
				Metafile mf = pane.Pages[i].GetImage( false ) as Metafile;
				if( mf == null ) continue;				

				// One collection is reused and cleared for each page. The first anchor whose name
				// matches exactly, in page order, is returned.
				anchors.Clear();
				new MetafileHyperlinksHelper().GetHyperlinksAndAnchors(mf, 
					i, null, anchors, pane.DpiX, pane.DpiY);

				foreach( C1AnchorInfo anchor in anchors )
					if( anchor.Anchor.Name == name )
						return anchor;
			}
			return null;
		}

		protected override System.Type GetStorageType()
		{
			return typeof( VisitedDocumentStorageImages );
		}

		protected override void WriteContent( Stream stream )
		{
			// The document is rendered again here rather than reusing the pane's pages. Each image
			// is written as an int type tag, an int length, then its bytes.
			ArrayList images = C1PrintController.MakePageImageList( _doc );
			foreach( Image img in images )
			{
				MemoryStream ms = GraphicsUtils.SaveImageToStream( img, img.RawFormat );
				// An image that cannot be saved writes nothing, not even a tag, but is still
				// disposed.
				if( ms != null )
				{
					byte[] buff = ms.ToArray();
					if( img is Metafile ) Utils.WriteInt( stream, (int)VisitedDocumentStorageImages.ImageSerializationType.Metafile );
					else Utils.WriteInt( stream, (int)VisitedDocumentStorageImages.ImageSerializationType.Bitmap );
					Utils.WriteInt( stream, (int)buff.Length );
					stream.Write( buff, 0, buff.Length ); 
				}
				img.Dispose();
			}
		}
    }
