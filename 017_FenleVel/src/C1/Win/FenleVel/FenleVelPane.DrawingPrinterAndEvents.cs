using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using C1.FenleVel;
using C1.Util.Win;
using C1.Win.Design;

namespace C1.Win.FenleVel
{
	#region PreviewPane

	/// <summary>
	/// The FenleVelPane class represents the control showing the preview of the associated document.
	/// </summary>
	public partial class FenleVelPane : Panel, INotifyPropertyChanged, ISupportInitialize, ICollectionOwner, C1.Win.Themes.Shared.IC1ThemeControl
	{

		#region Internal panel members
		internal FenleVelTextSearchPanel TextSearchPanel
		{
			get { return textSearchPanel; }
			set { textSearchPanel = value; }
		}
		#endregion

		#region Page drawing funcs/members

		/// <summary>
		/// Returns false and draws nothing when the slot lies outside the clip. The state is saved
		/// so the clip and transforms set for this page never reach the next one.
		/// </summary>
		bool TryRenderPage(Graphics graph, PageSlot drawingInfo)
		{
			if (!drawingInfo.pageBounds.IntersectsWith(graph.ClipBounds))
			{
				return false;
			}
			GraphicsState state = graph.Save();
			try
			{
				graph.SetClip(drawingInfo.pageBounds, CombineMode.Intersect);
				graph.TranslateTransform(drawingInfo.pageBounds.Location.X, drawingInfo.pageBounds.Location.Y);
				// This fill comes before the page origin shift, so in printing layout the whole
				// slot turns WhiteSmoke, including any space around the page.
				if (PrintingLayout)
				{
					graph.FillRegion(Brushes.WhiteSmoke, graph.Clip);
				}
				graph.TranslateTransform(drawingInfo.pageOrigin.X, drawingInfo.pageOrigin.Y);
				// Scaling happens only in printing layout; otherwise pageSize is drawn without
				// extra scaling.
				if (PrintingLayout)
				{
					graph.ScaleTransform((float)drawingInfo.zoomScale, (float)drawingInfo.zoomScale);
				}
				if (!PagesFillColor.IsEmpty)
				{
					using (var brush = new SolidBrush(PagesFillColor))
					{
						graph.FillRectangle(brush, 0, 0, drawingInfo.pageSize.Width, drawingInfo.pageSize.Height);
					}
				}
				// A slot can exist for an index not yet in Pages, and it then gets only the fill
				// and outline.
				if (drawingInfo.pageIndex < Pages.Count)
				{
					graph.DrawImage(Pages[drawingInfo.pageIndex].GetImage(false), 0, 0, drawingInfo.pageSize.Width, drawingInfo.pageSize.Height);
				}
				if (!PagesFitPaper && ShowPageOutline)
				{
					RectangleF pb = new RectangleF(PointF.Empty, drawingInfo.pageSize);
					// The inset is divided by ZoomFactor so it stays the same on screen as zoom
					// changes. At ZoomFactor 2 each side moves in by 1 unit.
					pb.Inflate((float)(-2 / ZoomFactor), (float)(-2 / ZoomFactor));
					graph.DrawRectangles(guidePen, new RectangleF[] { pb });
				}
				DrawPageSelection(graph, drawingInfo);
			}
			finally
			{
				graph.Restore(state);
			}
			return true;
		}

		/// <summary>
		/// Paints only the non-printable margins, which are the page slot minus the printable
		/// rectangle. This happens only in printing layout with ShowPrintableArea on.
		/// </summary>
		void FillNonPrintableArea(Graphics graph, PageSlot drawingInfo)
		{
			if (!ShowPrintableArea || !PrintingLayout)
			{
				return;
			}

			// find base page layout
			using (Region region = new Region(drawingInfo.pageBounds))
			{
				RectangleF margins;

				// With AutoPaperSource the printable area comes from the printer paper matching
				// this page's size, and the rotated size is tried when AutoRotate is set.
				// Otherwise the default paper's area is used, rotated when the page orientation
				// differs from it.
				if (PrintOptions.AutoPaperSource)
				{
					bool foundp;
					// try same paper orientation
					margins = FindPaperRect(drawingInfo.pageSize, out foundp);
					if (!foundp && PrintOptions.AutoRotate)
					{
						// try if we get exact match on rotated paper
						SizeF rotatedSize = DrawingUtil.RotateSize(drawingInfo.pageSize);
						margins = FindPaperRect(rotatedSize, out foundp);
						if (foundp)
						{
							// margins from exact match are unrotated so rotate them back to match current page size
							PrintingUtil.RotatePaper(PrintingUtil.PaperRotationAngle(PrintingUtil.LandscapeAngle(GetPrinterSettings(false))),
								ref rotatedSize, ref margins);
						}
					}
				}
				else
				{
					margins = pageRectangleF;

					// check if auto rotation should rotate printable rectangle
					if (PrintOptions.AutoRotate && PrintingUtil.ShouldRotate(pageSizeF, drawingInfo.pageSize))
					{
						// rotate default paper size and margins so that it matches actual landscape setting
						SizeF rotated = pageSizeF;
						PrintingUtil.RotatePaper(PrintingUtil.PaperRotationAngle(PrintingUtil.LandscapeAngle(GetPrinterSettings(false))),
							ref rotated, ref margins);
					}
				}
				// translate region to page coordinates
				margins.Offset(drawingInfo.pageBounds.Location.X - drawingInfo.contentOrigin.X + drawingInfo.pageOrigin.X,
					drawingInfo.pageBounds.Location.Y - drawingInfo.contentOrigin.Y + drawingInfo.pageOrigin.Y);
				// exclude from background
				region.Exclude(margins);
				// paint area marker inside visible page border
				graph.FillRegion(marginFillBrush, region);
			}
		}

		// draw border around page to simulate a shadow
		void DrawPageBorder(Graphics graph, RectangleF drawphRect)
		{
			if (CompatibilityOptions.LegacyPageBorder)
			{
				// The legacy look is a thin frame plus a 3-wide line down the right edge and along
				// the bottom, shifted by 1 / ZoomFactor to form a hard shadow.
				graph.DrawRectangle(borderPen, Rectangle.Round(drawphRect));
				PointF[] shadow = new PointF[3];
				float shadowWidth = (float)(1 / ZoomFactor);
				shadow[0] = new PointF(drawphRect.Right + shadowWidth, drawphRect.Top + shadowWidth);
				shadow[1] = new PointF(shadow[0].X, drawphRect.Bottom + shadowWidth);
				shadow[2] = new PointF(drawphRect.X + shadowWidth, shadow[1].Y);
				graph.DrawLines(pageEdgePen, shadow);
			}
			else
			{
				// The shadow outline reaches blurRadius beyond each page edge, with rounded
				// corners. For example, CornerRadius 6 at ZoomFactor 2 gives 3 units.
				float blurRadius = (float)(CornerRadius / ZoomFactor);

				using (GraphicsPath shadow = new GraphicsPath())
				{
					// upper-right corner
					shadow.AddLine(new PointF(drawphRect.Left, drawphRect.Top - blurRadius),
						new PointF(drawphRect.Right, drawphRect.Top - blurRadius));
					shadow.AddArc(new RectangleF(drawphRect.Right - blurRadius,
						drawphRect.Top - blurRadius, blurRadius * 2, blurRadius * 2), 270, 90);
					// lower-right corner
					shadow.AddLine(new PointF(drawphRect.Right + blurRadius, drawphRect.Top),
						new PointF(drawphRect.Right + blurRadius, drawphRect.Bottom));
					shadow.AddArc(new RectangleF(drawphRect.Right - blurRadius,
						drawphRect.Bottom - blurRadius, blurRadius * 2, blurRadius * 2), 0, 90);
					// bottom left corner
					shadow.AddLine(new PointF(drawphRect.Right, drawphRect.Bottom + blurRadius),
						new PointF(drawphRect.Left, drawphRect.Bottom + blurRadius));
					shadow.AddArc(new RectangleF(drawphRect.Left - blurRadius,
						drawphRect.Bottom - blurRadius, blurRadius * 2, blurRadius * 2), 90, 90);
					// upper-left corner
					shadow.AddLine(new PointF(drawphRect.Left - blurRadius, drawphRect.Bottom),
						new PointF(drawphRect.Left - blurRadius, drawphRect.Top));
					shadow.AddArc(new RectangleF(drawphRect.Left - blurRadius,
						drawphRect.Top - blurRadius, blurRadius * 2, blurRadius * 2), 180, 90);

					shadow.CloseFigure();

					// The blend focus 0.09 / ZoomFactor is clamped to 1 because a focus must lie
					// between 0 and 1. At ZoomFactor 0.5 it is 0.18, and at any ZoomFactor below
					// 0.09 it is 1.
					using (PathGradientBrush myPath = new PathGradientBrush(shadow))
					{
						// Placing the centre 60% across and 80% down pulls the darkest part toward
						// the lower right, so the shadow shows mostly along the right and bottom
						// edges.
						myPath.CenterPoint = new PointF(
							drawphRect.Left + (drawphRect.Width * 0.6f),
							drawphRect.Top + (drawphRect.Height * 0.8f));
						// set dark shadow at the position of the path's center point
						myPath.CenterColor = Color.Black;
						// set path boundaries for blur effect
						myPath.SurroundColors = new Color[] { Color.Transparent };
						// set how fast color changes position from inside to outside
						myPath.SetBlendTriangularShape(Math.Min((float)(0.09 / ZoomFactor), 1f), 1f);

						// Added only after the brush is built, so the gradient follows just the
						// rounded outline. With the path's default alternate fill mode, the page
						// rectangle becomes a hole, so the shadow is painted around the page and
						// never under it.
						shadow.AddRectangle(drawphRect);

						graph.FillPath(myPath, shadow);
					}

					// add thin black border since the rest is drawn in WhiteSmoke
					using (Pen blackPen = new Pen(Color.Black, (float)(1 / ZoomFactor)))
					{
						graph.DrawRectangle(blackPen,
							Rectangle.Round(drawphRect));
					}
				}
			}
		}

		/// <summary>
		/// The Graphics clip is not carried over to the HDC it hands out, so it is turned into a
		/// GDI region and selected into the DC first. The rect goes straight to GDI without the
		/// world transform, so it is in device pixels. Inverting the same rectangle twice restores
		/// the original pixels.
		/// </summary>
		void InvertRectangleOnDevice(Graphics graph, Rectangle rect)
		{
			// attempt to clone clipping to preserve it
			Region saveClip = graph.Clip;
			IntPtr hRegion = IntPtr.Zero;
			// An empty clip selects no region, which leaves the DC unclipped.
			if (!saveClip.IsEmpty(graph))
			{
				hRegion = saveClip.GetHrgn(graph);
			}

			IntPtr hdc = graph.GetHdc();
			if (hRegion != IntPtr.Zero)
			{
				Win32.SelectClipRgn(hdc, hRegion);
			}

			try
			{
				Win32.RECT winrect = new Win32.RECT();
				winrect.CopyFrom(rect);
				Win32.InvertRect(hdc, ref winrect);
			}
			finally
			{
				// The DC is released before the region is deleted. The region handle and the
				// Region copy from graph.Clip are owned here and freed in every case.
				graph.ReleaseHdc(hdc);
				if (hRegion != IntPtr.Zero)
				{
					Win32.DeleteObject(hRegion);
				}
				saveClip.Dispose();
			}
		}
		#endregion

		#region Misc

		/// <summary>
		/// Pens are created once and reused. Resetting each transform before scaling keeps repeated
		/// calls from compounding the 1 / ZoomFactor factor. Call this again whenever ZoomFactor
		/// changes so widths and dashes keep their on-screen size; at ZoomFactor 2 a 1-wide pen
		/// becomes 0.5.
		/// </summary>
		void UpdatePens()
		{
			if (borderPen == null)
			{
				borderPen = new Pen(Color.Black, 1);
			}
			borderPen.ResetTransform();
			borderPen.ScaleTransform((float)(1 / ZoomFactor), (float)(1 / ZoomFactor));

			if (pageEdgePen == null)
			{
				pageEdgePen = new Pen(Color.Black, 3);
			}
			pageEdgePen.ResetTransform();
			pageEdgePen.ScaleTransform((float)(1 / ZoomFactor), (float)(1 / ZoomFactor));

			if (guidePen == null)
			{
				guidePen = new Pen(Color.Violet, 1);
			}
			guidePen.ResetTransform();
			guidePen.ScaleTransform((float)(1 / ZoomFactor), (float)(1 / ZoomFactor));
			guidePen.DashPattern = new float[] { (float)(8 / ZoomFactor), (float)(5 / ZoomFactor) };
		}

		#endregion

		#region Events

		/// <summary>
		/// Raises the <see cref="FenleVelPane.PreviewAction"/> event.
		/// </summary>
		/// <param name="actionHandler">The current preview action.</param>
		/// <param name="handled">A value indicating whether the current user action should be interpreted by the Preview as it normally does or not.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual void OnDocumentAction(ActionHandlerBase actionHandler, ref bool handled)
		{
			// With no subscribers, handled keeps the value the caller passed in.
			if (documentAction != null)
			{
				DocumentActionEventArgs re = new DocumentActionEventArgs(actionHandler);
				documentAction(this, re);
				handled = re.Handled;
			}
		}

		/// <summary>
		/// Raises the <see cref="FenleVelPane.FormsUserAction"/> event.
		/// </summary>
		/// <param name="ro">Source RenderBase object.</param>
		/// <param name="userAction">UserContent value.</param>
		/// <param name="inputAction">Associated InputAction.</param>
		/// <param name="handled">Specifies whether the user action needs to be handled.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal virtual void OnFormsUserAction(RenderInputBase ro, UserActionEnum userAction, InputAction inputAction, out bool handled)
		{
			// handled is false whenever no handler is attached.
			handled = false;
			if (formsUserAction != null)
			{
				FormsUserActionEventArgs re = new FormsUserActionEventArgs(ro, userAction, inputAction);
				formsUserAction(this, re);
				handled = re.Handled;
			}
		}

		#endregion

		#region Public API

		/// <summary>
		/// Process keystrokes for accessibility support
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Tab, Shift+Tab and Return go to the document first, and reach standard dialog-key
			// handling only if the document declines them.
			if (currentDocument != null)
			{
				switch (keyData)
				{
					case Keys.Tab:
						if (currentDocument.TryInvalidate(true)) { return true; }
						break;
					case Keys.Shift | Keys.Tab:
						if (currentDocument.TryInvalidate(false)) { return true; }
						break;
					case Keys.Return:
						if (currentDocument.TryProcessKey(ref keyData)) { return true; }
						break;
				}
			}
			return base.ProcessDialogKey(keyData);
		}

		internal Rectangle ClientBounds
		{
			get { return base.ClientRectangle; }
		}

		/// <summary>
		/// Sets focus to certain element of the preview surface in response to user or
		/// application action.
		/// </summary>
		/// <param name="inputFragment">Element of the preview.</param>
		public void SetFocus(RenderInputFragment inputFragment)
		{
			// Only a DocumentPreviewSource accepts focus requests; for any other document the call
			// does nothing.
			if (currentDocument is DocumentPreviewSource)
			{
				((DocumentPreviewSource)currentDocument).FocusInputFragment(inputFragment);
			}
		}

		/// <summary>
		/// Occurs when the user interacts with the preview surface in accessibility mode.
		/// </summary>
		/// <remarks>
		/// <para>When the FenleVelPane is in accessibility mode (CompatibilityOptions.AccessibleMode is set to True)
		/// the user can use keyboard to interact with the document displayed on the preview. When the document consists
		/// of multiple pages, the pages are displayed one below another with a bit of space in-between. The space in-between
		/// the pages is made in order to be able to show a focus rectangle around the edge of the current page to indicate
		/// the active object.
		/// </para>
		/// <para>The active object can be of either of the following types</para>
		/// <para>
		/// <list type="bullet">
		/// <item>Table, Image, Chart or other non-textual object</item>
		/// <item>Cell in a table</item>
		/// <item>Text paragraph</item>
		/// <item>Edit box (for example, textbox can be made editable by applying "InputName" property to the RenderText object</item>
		/// </list>
		/// </para>
		/// </remarks>
		public event FormsUserActionEventHandler FormsUserAction
		{
			add { formsUserAction += value; }
			remove { formsUserAction -= value; }
		}

		/// <summary>
		/// Occurs when the user interacts with preview document actions.
		/// </summary>
		/// <remarks>
		/// <para>Preview document actions can be defined in various ways. For example, using action
		/// links when working with documents generated by <see cref="C1ReportDocument"/> or
		/// by modifying the C1PrintDocument's post-processing collection of RenderObjects once the target
		/// document is rendered.
		/// </para>
		/// <para>Doc actions surface a rectangular region on the document page which is considered "clickable"
		/// and shows the "hand" cursor when the user moves the mouse over the region. Clicking in this case
		/// would initiate certain pre-determined action with optional parameters.</para>
		/// </remarks>
		public event DocumentActionEventHandler PreviewAction
		{
			add { documentAction += value; }
			remove { documentAction -= value; }
		}

		#endregion

		#region PrintDocument

		/// <summary>
		/// Builds a document for the printer in source, then overlays colour, orientation, margins,
		/// paper source, resolution and paper size from PageSettings. The printer and its mode are
		/// copied (Mono has no DEVNAMES/DEVMODE handles).
		/// </summary>
		PrintDocument CreatePrintDocument(PrinterSettings source)
		{
			// defaults
			PrintDocument pdoc = new PrintDocument();
			pdoc.PrinterSettings = (PrinterSettings)source.Clone();
			PageSettings settings = PageSettings;
			pdoc.DefaultPageSettings.Color = settings.Color;
			pdoc.DefaultPageSettings.Landscape = settings.Landscape;
			// Margins are in hundredths of an inch.
			pdoc.DefaultPageSettings.Margins.Left = settings.Margins.Left;
			pdoc.DefaultPageSettings.Margins.Right = settings.Margins.Right;
			pdoc.DefaultPageSettings.Margins.Top = settings.Margins.Top;
			pdoc.DefaultPageSettings.Margins.Bottom = settings.Margins.Bottom;
			// find paper source of same type otherwise insert new one
			PaperSource ps = null;
			// Custom sources all share Kind Custom, so they are told apart by RawKind. Other kinds
			// take the printer's first source of that kind.
			if (settings.PaperSource.Kind == PaperSourceKind.Custom)
			{
				foreach (PaperSource src in pdoc.PrinterSettings.PaperSources)
				{
					if (src.Kind == PaperSourceKind.Custom && src.RawKind == settings.PaperSource.RawKind)
					{
						ps = src;
						break;
					}
				}
			}
			else
			{
				foreach (PaperSource src in pdoc.PrinterSettings.PaperSources)
				{
					if (src.Kind == settings.PaperSource.Kind)
					{
						ps = src;
						break;
					}
				}
			}
			// When the printer lists no matching source, a new one is built from the name and raw
			// kind so the requested bin is still passed on.
			if (ps == null)
			{
				ps = new PaperSource();
				ps.SourceName = settings.PaperSource.SourceName;
				ps.RawKind = settings.PaperSource.RawKind;
			}
			pdoc.DefaultPageSettings.PaperSource = ps;
			// find printer resolution of same kind
			if (settings.PrinterResolution != null && settings.PrinterResolution.Kind == PrinterResolutionKind.Custom)
			{
				// A custom resolution is copied with its X and Y as given.
				PrinterResolution pr = new PrinterResolution();
				pr.Kind = settings.PrinterResolution.Kind;
				pr.X = settings.PrinterResolution.X;
				pr.Y = settings.PrinterResolution.Y;
				pdoc.DefaultPageSettings.PrinterResolution = pr;
			}
			else
			{
				// Otherwise the printer's first resolution of the same kind is used, and if none
				// matches, the resolution from the DEVMODE stays.
				foreach (PrinterResolution pr in pdoc.PrinterSettings.PrinterResolutions)
				{
					if (pr.Kind == settings.PrinterResolution.Kind)
					{
						pdoc.DefaultPageSettings.PrinterResolution = pr;
						break;
					}
				}
			}
			// check paper size - may have been set manually or by preview
			if (settings.PaperSize.Kind != PaperKind.Custom)
			{
				// Custom paper sizes stay as the DEVMODE gave them. A standard size is set only
				// when the printer lists that kind and the document does not already use it.
				foreach (PaperSize siz in pdoc.PrinterSettings.PaperSizes)
				{
					if (siz.Kind == settings.PaperSize.Kind && pdoc.DefaultPageSettings.PaperSize.Kind != settings.PaperSize.Kind)
					{
						pdoc.DefaultPageSettings.PaperSize = settings.PaperSize;
						break;
					}
				}
			}
			return pdoc;
		}

		#endregion

		#region Some PrinterSettings related functions

		RectangleF FindPaperRect(SizeF pageSize, out bool found)
		{
			// Paper sizes are in hundredths of an inch, so the screen page size is converted
			// first. At 96 DPI an 816 x 1056 page becomes 850 x 1100, which is 8.5 x 11 in.
			SizeF zoomedPage = DrawingUtil.ZoomSize(pageSize, 100f / DpiX, 100f / DpiY);

			// The cache is keyed by the converted size and holds only matches, so a size with no
			// matching paper rescans the printer's sizes on every call.
			if (paperRectCache.Contains(zoomedPage))
			{
				found = true;
				return (RectangleF)paperRectCache[zoomedPage];
			}
			else
			{
				PrinterSettings ps = GetPrinterSettings(false);
				if (ps != null && ps.IsValid)
				{
					foreach (PaperSize actual in ps.PaperSizes)
					{
						SizeF printerZoomedPage = new SizeF(actual.Width, actual.Height);
						if (Utils.SamePaperSizes(zoomedPage, printerZoomedPage))
						{
							// The paper of one copy of the default page settings is swapped in
							// only to read PrintableArea for this size, then put back.
							PageSettings paperSettings = ps.DefaultPageSettings;
							PaperSize origSize = paperSettings.PaperSize;
							paperSettings.PaperSize = actual;
							// PrintableArea is in hundredths of an inch, and multiplying by DPI /
							// 100 brings it back to screen pixels.
							RectangleF result = DrawingUtil.ZoomRect(paperSettings.PrintableArea, DpiX / 100f, DpiY / 100f);
							paperSettings.PaperSize = origSize;
							paperRectCache[zoomedPage] = result;
							found = true;
							return result;
						}
					}
				}
				// With no match the whole page counts as printable, so no margin gets painted.
				found = false;
				return new RectangleF(PointF.Empty, pageSize);
			}
		}

		/// <summary>
		/// With AutoPaperSource the page keeps its own size; otherwise the default paper size is
		/// used. With AutoRotate either one is turned to match the page's orientation.
		/// </summary>
		SizeF GetPageSizeForPaper(SizeF currentPage)
		{
			SizeF result = PrintOptions.AutoPaperSource ? currentPage : pageSizeF;
			// check if auto rotation should rotate printable rectangle
			if (PrintOptions.AutoRotate && PrintingUtil.ShouldRotate(currentPage, result))
			{
				// rotate default paper size so that it matches actual landscape setting
				result = DrawingUtil.RotateSize(result);
			}

			return result;
		}

		/// <summary>
		/// Creates default-printer settings lazily. DoNotActivate never creates them and can return
		/// null, SaveAndReset always creates them, and KeepActive does so only when activate is
		/// true. Every call in this file passes false, so under KeepActive the result stays null
		/// until something else activates it.
		/// </summary>
		PrinterSettings GetPrinterSettings(bool activate)
		{
			if (printerSettings == null)
			{
				switch (SettingsMode)
				{
					case PaneContext.DoNotActivate:
						break;
					case PaneContext.SaveAndReset:
						ApplyPrinterSettings(new PrinterSettings());
						break;
					case PaneContext.KeepActive:
						if (activate)
						{
							ApplyPrinterSettings(new PrinterSettings());
						}
						break;
				}
			}
			return printerSettings;
		}

		/// <summary>
		/// Stores the settings and derives pageSizeF and pageRectangleF in screen pixels. A null or
		/// invalid printer falls back to the default C1PageSettings, with the whole page printable.
		/// </summary>
		void ApplyPrinterSettings(PrinterSettings settings)
		{
			using (LayoutSection l = new LayoutSection(this, HistorySavedActionsEnum.PrinterSettings))
			{
				printerSettings = settings;
				if (printerSettings != null && printerSettings.IsValid)
				{
					// Printer values are in hundredths of an inch. At 96 DPI the factor is 0.96,
					// so an 850-wide page becomes 816 pixels.
					float hDpI = DpiX / 100f;
					float vDpI = DpiY / 100f;

					pageSizeF = new SizeF(
						(printerSettings.DefaultPageSettings.Bounds.Width * hDpI),
						(printerSettings.DefaultPageSettings.Bounds.Height * vDpI));
					pageRectangleF = DrawingUtil.ZoomRect(printerSettings.DefaultPageSettings.PrintableArea, hDpI, vDpI);

					// check if printer setting says landscape then rotate margins
					if (printerSettings.DefaultPageSettings.Landscape)
					{
						// rotate default paper size and margins so that it matches actual landscape setting
						SizeF rotated = DrawingUtil.RotateSize(pageSizeF);
						// Only pageRectangleF is kept from this rotation; rotated is just its
						// input.
						PrintingUtil.RotatePaper(PrintingUtil.PaperRotationAngle(printerSettings.LandscapeAngle), ref rotated, ref pageRectangleF);
					}
				}
				else
				{
					C1PageSettings pageSettings = C1PageSettings.CreateDefaultPageSettings();
					pageSizeF = new SizeF(
						(float)pageSettings.Width.ConvertUnit(UnitTypeEnum.Document, DpiX),
						(float)pageSettings.Height.ConvertUnit(UnitTypeEnum.Document, DpiY));
					pageRectangleF = new RectangleF(PointF.Empty, pageSizeF);
				}
			}
		}

		#region Public Events

		/// <summary>
		/// Occurs from within the QueryPageSettings event handler of the print manager used to change page settings.
		/// </summary>
		[C1Description("FenleVelPane.QueryPageSettings", "Fired from within the QueryPageSettings event handler of the C1PrintManager used to change page settings.")]
		[C1Category("Preview")]
		public event PrintQueryPageSettingsEventHandler QueryPageSettings
		{
			add { QueryPageSettingsSubscribers += value; }
			remove { QueryPageSettingsSubscribers -= value; }
		}

		/// <summary>
		/// Occurs from within the PrintPage event handler of the print manager used to print the document.
		/// </summary>
		[C1Description("FenleVelPane.AdjustPrintPage", "Fired from within the PrintPage event handler of the C1PrintManager used to print the document.")]
		[C1Category("Preview")]
		public event AdjustPrintPageEventHandler AdjustPrintPage
		{
			add { AdjustPrintPageSubscribers += value; }
			remove { AdjustPrintPageSubscribers -= value; }
		}

		/// <summary>
		/// Occurs whenever the user clicks one of the predefined preview toolbar buttons.
		/// </summary>
		[C1Description("FenleVelPane.UserAction", "Occurs whenever the user clicks one of the predefined preview toolbar buttons such as print or file open.")]
		[C1Category("Preview")]
		public event UserActionEventHandler UserAction
		{
			add { UserActionSubscribers += value; }
			remove { UserActionSubscribers -= value; }
		}

		internal void RaiseUserAction(UserActionEventArgs e)
		{
			if (UserActionSubscribers != null)
			{
				UserActionSubscribers(this, e);
			}
		}

		/// <summary>
		/// Occurs immediately before a print dialog is shown by the preview in response to user action.
		/// </summary>
		[C1Description("FenleVelPane.PreviewPrint", "Occurs immediately before a print dialog is shown by the preview in response to user action.")]
		[C1Category("Preview")]
		public event PreviewPrintEventHandler PreviewPrint
		{
			add { PreviewPrintSubscribers += value; }
			remove { PreviewPrintSubscribers -= value; }
		}

		/// <summary>
		/// Raises the PreviewPrint event.
		/// </summary>
		/// <param name="e">Instance of PreviewPrintEventArgs that contains the event data.</param>
		protected virtual void OnPreviewPrint(PreviewPrintEventArgs e)
		{
			if (PreviewPrintSubscribers != null)
			{
				PreviewPrintSubscribers(this, e);
			}
		}
		#endregion

		#endregion

		#region INotifyPropertyChanged
		/// <summary>
		/// Occurs when any common (not inherited from parent) property of a control is changed by programmatic means.
		/// </summary>
		[C1Description("FenleVelPane.PropertyChanged", "Occurs when a property of the preview pane that is not inherited from the base class changes.")]
		[C1Category("PropertyChanged")]
		public event PropertyChangedEventHandler PropertyChanged
		{
			add { PropertyChangedSubscribers += value; }
			remove { PropertyChangedSubscribers -= value; }
		}
		#endregion

		#region Notifications
		/// <summary>
		/// Occurs during long operations such as loading or printing.
		/// </summary>
		[C1Description("FenleVelPane.LongOperation", "Occurs periodically when a long operation is in progress.")]
		[C1Category("Preview")]
		public event LongOperationEventHandler LongOperation
		{
			add { LongOperationSubscribers += value; }
			remove { LongOperationSubscribers -= value; }
		}

		/// <summary>
		/// Occurs when an external exception is thrown.
		/// </summary>
		[C1Description("FenleVelPane.Error", "Occurs when an external exception is thrown (e.g. while printing).")]
		[C1Category("Preview")]
		public event ErrorEventHandler Error
		{
			add { ErrorSubscribers += value; }
			remove { ErrorSubscribers -= value; }
		}

		/// <summary>
		/// Raises the PropertyChanged event. Override this method instead of handling PropertyChanged at the derived control level.
		/// </summary>
		/// <param name="propertyName">Name of property that changes.</param>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (!IsDisposed)
			{
				// The handler is copied to a local so an unsubscribe between the null check and
				// the call cannot leave it null. Nothing is raised once the control is disposed.
				PropertyChangedEventHandler eh = PropertyChangedSubscribers;
				if (eh != null)
				{
					eh(this, new PropertyChangedEventArgs(propertyName));
				}
			}
		}

		/// <summary>
		/// Raises the LongOperation event. Override this method instead of handling LongOperation at the derived control level.
		/// </summary>
		/// <param name="e">Instance of LongOperationEventArgs that contains the event data.</param>
		protected virtual void OnLongOperation(LongOperationEventArgs e)
		{
			if (!IsDisposed && LongOperationSubscribers != null)
			{
				LongOperationSubscribers(this, e);
			}
		}

		private void HandleLongOperation(object sender, LongOperationEventArgs e)
		{
			OnLongOperation(e);
		}

		/// <summary>
		/// With no Error handlers the exception is rethrown, whereas ReportException shows a
		/// message instead.
		/// </summary>
		private void HandleError(object sender, ErrorEventArgs e)
		{
			if (ErrorSubscribers != null)
			{
				ErrorSubscribers(this, e);
			}
			else
			{
				throw e.GetException();
			}
		}

		/// <summary>
		/// The print manager's sender is passed on unchanged rather than this pane, and
		/// AdjustPrintPage does the same.
		/// </summary>
		private void HandleQueryPageSettings(object sender, QueryPageSettingsEventArgs e)
		{
			if (QueryPageSettingsSubscribers != null)
			{
				QueryPageSettingsSubscribers(sender, e);
			}
		}

		private void HandleAdjustPrintPage(object sender, AdjustPrintPageEventArgs e)
		{
			if (AdjustPrintPageSubscribers != null)
			{
				AdjustPrintPageSubscribers(sender, e);
			}
		}

		/// <summary>
		/// Returns true if operation is to be cancelled.
		/// </summary>
		/// <param name="complete">Number from 0 to 1.</param>
		/// <param name="canCancel">Whether user cancellation should be possible before finishing the operation.</param>
		/// <returns>Indicates whether the user requested cancel the current operation.</returns>
		public bool OnLongOperation(double complete, bool canCancel)
		{
			// Returns Cancel as the handlers left it. With no handler, or on a disposed control,
			// nothing can set it.
			LongOperationEventArgs e = new LongOperationEventArgs(complete, canCancel);
			OnLongOperation(e);
			return e.Cancel;
		}

		internal void ReportException(Exception ex)
		{
			if (ErrorSubscribers != null)
			{
				ErrorSubscribers(this, new ErrorEventArgs(ex));
			}
			else
			{
				ShowMessage.Show(ex);
			}
		}

		/// <summary>
		/// Show an error message to the user when an exception occurs. 
		/// This method for display message when the message handler is not attached.
		/// </summary>
		/// <param name="ex">Exception that causes the error</param>
		public void ShowErrorMessage(Exception ex)
		{
			ShowMessage.Show(ex);
		}
		#endregion

		#region Display DPI
		// get display's logical DPI
		/// <summary>
		/// Gets a value indicating the horizontal resolution, in dots per inch, of the display.
		/// </summary>
		[Browsable(false)]
		public float DpiX
		{
			// This is the screen's logical DPI, the factor between the printer's hundredths of an
			// inch and preview pixels.
			get { return GraphicsUtils.ScreenDpiX; }
		}

		/// <summary>
		/// Gets a value indicating the vertical resolution, in dots per inch, of the display.
		/// </summary>
		[Browsable(false)]
		public float DpiY
		{
			get { return GraphicsUtils.ScreenDpiY; }
		}
		#endregion
	}
	#endregion
}
