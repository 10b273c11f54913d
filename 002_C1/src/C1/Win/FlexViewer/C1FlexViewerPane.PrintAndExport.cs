namespace C1.Win.FlexViewer;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using C1.Util.DX;
using C1.Util.DX.Direct2D;
using C1.Util.DX.DXGI;
using C1.Util.DX.Storage;
using C1.Util.Win;
using C1.Win.Document;
using C1.Win.Document.Util;
using C1.Win.InputPanel;
using C1.Win.FlexViewer.Localization;

public partial class C1FlexViewerPane
{
	#region Paginated Mode

	private void ResetParameterEditors()
	{
		parameterEditorWidth = 0;
		parameterEditors.Clear();
		inputPanel.Items.Clear(true);
		headerGroup = null;
		applyButton = null;
	}

	private void BuildParameterEditors()
	{
		ResetParameterEditors();
		var items = inputPanel.Items;

		// parameters header
		headerGroup = new InputGroupHeader();
		headerGroup.BackColor = ParamHeaderBackColor;
		headerGroup.ForeColor = ParamHeaderForeColor;
		headerGroup.Padding = new Padding(0, 0, 0, 4);
		headerGroup.Text = ParameterStrings.ParametersHeader;
		items.Add(headerGroup);

		// parameter editors
		foreach (var p in currentSource.Parameters)
		{
			// Hidden parameters, and types that have no editor, get no input. Multi-value and
			// allowed-value checks take priority over the data type.
			if (!p.Hidden)
			{
				ParameterEditor pec = null;
				if (p.MultiValue)
				{
					if (p.AllowedValues != null)
					{
						pec = new MenuParameterEditor();
					}
					else
					{
						pec = new MultilineTextEditor();
					}
				}
				else if (p.AllowedValues != null)
				{
					pec = new ComboBoxParameterEditor();
				}
				else
				{
					switch (p.DataType)
					{
						case ParameterType.Boolean: pec = new BooleanRadioEditor(); break;
						case ParameterType.Date: pec = new DateEditor(); break;
						case ParameterType.DateTime: pec = new DateTimeEditor(); break;
						case ParameterType.Float: pec = new DoubleEditor(); break;
						case ParameterType.Integer: pec = new IntegerEditor(); break;
						case ParameterType.String: pec = new TextEditor(); break;
						case ParameterType.Time: pec = new TimeEditor(); break;
					}
				}
				if (pec != null)
				{
					pec.ParameterModel = p;
					pec.OwnerPane = this;
					// Spacing is the editor's index among the visible editors. ValidateEditors
					// uses it to identify a single editor.
					pec.Spacing = parameterEditors.Count;
					parameterEditors.Add(pec);
					pec.BuildComponents(items);
					pec.RefreshFromParameter();
				}
			}
		}
		if (parameterEditors.Count > 0)
		{
			// Only the last editor shows a separator, which divides it from the apply button.
			parameterEditors[parameterEditors.Count - 1].ShowSeparator = true;
		}

		// apply button
		applyButton = new InputButton();
		applyButton.Text = ParameterStrings.ApplyParameters;
		applyButton.Padding = new Padding(0, 4, 0, 8);
		applyButton.Click += (sender, e) =>
		{
			TryApplyParameters();
		};
		items.Add(applyButton);
	}

	/// <summary>
	/// With a null editor, every editor is committed and the first error is focused. With a given
	/// editor, only the errors belonging to that editor, matched by Spacing, are shown. Returns
	/// false whenever the source reports any errors. Any exception is swallowed, re-enables the
	/// panel and returns false.
	/// </summary>
	internal bool ValidateEditors(ParameterEditor editor)
	{
		bool allCommitted = true;
		bool hasError = false;
		try
		{
			if (editor != null)
			{
				hasError = editor.HasError;
			}
			else
			{
				foreach (var parameterEditor in parameterEditors)
				{
					if (!parameterEditor.TryCommit())
					{
						allCommitted = false;
					}
					if (parameterEditor.HasError && !hasError)
					{
						hasError = true;
						parameterEditor.FocusOrScroll();
					}
				}
			}

			if (allCommitted)
			{
				var panel = this.inputPanel;
				// The panel is disabled while the source validates and then refocused afterwards.
				// This keeps the user's focus position unchanged.
				var focused = panel.FocusedComponent;
				panel.Enabled = false;
				var validationErrors = currentSource.ValidateParameters();
				panel.Enabled = true;
				if (focused != null)
				{
					focused.Focus();
				}
				if (validationErrors != null && validationErrors.Count > 0)
				{
					foreach (var input in validationErrors)
					{
						ParameterEditor matchingEditor = null;
						foreach (var candidate in parameterEditors)
						{
							if (candidate.ParameterModel == input.Parameter)
							{
								matchingEditor = candidate;
								break;
							}
						}
						if (matchingEditor != null)
						{
							if (editor == null)
							{
								if (!matchingEditor.HasError)
								{
									matchingEditor.ShowError(input.ErrorMessage);
								}
								if (!hasError)
								{
									hasError = true;
									matchingEditor.FocusOrScroll();
								}
							}
							else if (matchingEditor.Spacing == editor.Spacing)
							{
								if (matchingEditor.HasError)
								{
									break;
								}
								matchingEditor.ShowError(input.ErrorMessage);
								break;
							}
						}
					}
					// Any error from the source fails validation, even when it matches no visible
					// editor.
					hasError = true;
				}
				panel.BeginUpdate();
				foreach (var parameterEditor in parameterEditors)
				{
					parameterEditor.RefreshFromParameter();
				}
				panel.EndUpdate();
			}
		}
		catch
		{
			this.inputPanel.Enabled = true;
			hasError = true;
		}
		return !hasError;
	}

	private void TryApplyParameters()
	{
		// Parameters are applied only when the source is idle and every editor is valid. Focus
		// then goes back to the pane.
		if (!currentSource.IsBusy && ValidateEditors(null))
		{
			GenerateDocument();
			base.Focus();
		}
	}

	#endregion Paginated Mode

	#region Public Properties

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string PrintJobName
	{
		get => printJobName;
		set => printJobName = value;
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public PageSettings PageSettings
	{
		get
		{
			if (!hasPages)
			{
				return printerSettings.DefaultPageSettings;
			}

			var pagination = currentSource.PageSettings;
			var settings = pagination.ToPageSettings(printerSettings);

			// search suitable paper size
			if (settings.PaperSize.Kind == PaperKind.Custom)
			{
				// first - try to find exact match
				var ps = settings.PaperSize;
				var size = new Size(ps.Width, ps.Height);
				var foundSame = false;
				foreach (PaperSize item in printerSettings.PaperSizes)
				{
					if (Utils.SamePaperSizes((C1.Win.Interop.Size)new SizeF(item.Width, item.Height), (C1.Win.Interop.Size)size))
					{
						settings.PaperSize = item;
						foundSame = true;
						break;
					}
				}
				// second - try to find best match
				if (!foundSame)
				{
					double width = pagination.Width.Value;
					double height = pagination.Height.Value;
					bool landscape = pagination.Landscape;
					// change orientation
					if ((landscape && (width < height)) || (!landscape && (width > height)))
					{
						settings.Landscape = !landscape;
						var paperWidth = settings.PaperSize.Width;
						settings.PaperSize.Width = settings.PaperSize.Height;
						settings.PaperSize.Height = paperWidth;
					}
				}
			}
			return settings;
		}
		set
		{
			// Changes are ignored while there are no pages or while a render is in progress.
			// Otherwise they are stored on the source and the document is regenerated.
			if (HasPages && !IsGenerating)
			{
				var pagination = currentSource.PageSettings;
				pagination.AssignFrom(value);
				currentSource.PageSettings = pagination;
				OnPropertyChanged("PageSettings");
				GenerateDocument();
			}
		}
	}

	#endregion Public Properties

	#region Public Operations

	/// <summary>
	/// Shows a standard Page Setup dialog allowing a user to specify page settings.
	/// </summary>
	/// <remarks>
	/// C1FlexViewer UI contains a 'Page Setup' button on the Print tab of the ribbon. 
	/// The Page Setup operation can also be invoked by calling this method.
	/// You can programmatically call this method from your own UI or code as needed. 
	/// </remarks>
	/// <returns>True if a user clicked 'OK' and False otherwise.</returns>
	public bool PageSetup()
	{
		if (!hasPages || !Paginated || IsGenerating)
		{
			return false;
		}
		using (var document = PrintHelpers.CreatePrintDocument(PageSettings, printerSettings))
		{
			using (var psDlg = new PageSetupDialog())
			{
				psDlg.Document = document;
				bool result = PrintHelpers.ShowPageSetup(psDlg, FindForm()) == DialogResult.OK;
				if (result)
				{
					PageSettings = document.DefaultPageSettings;
				}
				return result;
			}
		}
	}

	/// <summary>
	/// Prints selected range of pages of the associated document. 
	/// </summary>
	/// <remarks>
	/// C1FlexViewer UI contains a 'Print' button on the Print tab of the ribbon. 
	/// The Print operation can also be invoked by calling this method.
	/// You can programmatically call this method from your own UI or code as needed. 
	/// </remarks>
	/// <returns>True if the document has been printed and False otherwise (if a user clicked 'Cancel').</returns>
	public bool Print()
	{
		// check state before print
		if (!hasPages || !Paginated || IsGenerating)
		{
			return false;
		}

		// select printer
		PrinterSettings settings = printerSettings;
		settings.MinimumPage = 1;
		// shownPageCount holds the page count here and is used as the upper bound of the range.
		settings.MaximumPage = shownPageCount;
		settings.FromPage = settings.MinimumPage;
		settings.ToPage = settings.MaximumPage;
		settings.PrintRange = PrintRange.AllPages;
		int fromPage = currentPageIndex + 1;
		int toPage = fromPage;
		using (var document = new PrintDocument())
		{
			document.PrinterSettings = settings;
			document.DefaultPageSettings = PageSettings;

			using (PrintDialog printDialog = new PrintDialog())
			{
				printDialog.AllowSomePages = true;
				printDialog.AllowPrintToFile = false;
				printDialog.AllowCurrentPage = true;
				printDialog.UseEXDialog = !Win32.IsWin11();
				printDialog.Document = document;
				if (printDialog.ShowDialog() != DialogResult.OK)
				{
					return false;
				}

				settings = document.PrinterSettings;
			}
		}
		// CurrentPage keeps the range set from currentPageIndex before the dialog. The result is
		// then clamped to the valid pages, and an empty range aborts the print.
		var pr = settings.PrintRange;
		if (pr == PrintRange.AllPages)
		{
			fromPage = 1;
			toPage = shownPageCount;
		}
		else if (pr != PrintRange.CurrentPage)
		{
			fromPage = settings.FromPage;
			toPage = settings.ToPage;
		}
		if (fromPage < 1)
		{
			fromPage = 1;
		}
		if (toPage > shownPageCount)
		{
			toPage = shownPageCount;
		}
		if (fromPage > toPage)
		{
			return false;
		}

		// create print options
		var options = new C1PrintOptions()
		{
			OutputRange = new OutputRange(fromPage, toPage),
			PrintJobName = GetPrintJobName(),
			IsTurnOver = currentSource.DefaultPrintOptions.IsTurnOver,
			PageScaling = currentSource.DefaultPrintOptions.PageScaling,
			OmitPrintDialog = currentSource.DefaultPrintOptions.OmitPrintDialog,
			ImagesScaleFactor = currentSource.DefaultPrintOptions.ImagesScaleFactor,
			PrinterSettings = settings,
			PageSettings = currentSource.PageSettings?.ToPageSettings(settings)
		};

		// SSRS sources are printed through metafiles, and all other sources through Direct2D.
		var printing = this.SsrsMode
			? new C1MetafilePrintManager() { DocumentSource = this.currentSource, Options = options }
			as C1PrintManager
			: new C1DXPrintManager() { DocumentSource = this.currentSource, Options = options }
			as C1PrintManager;

		bool success = true;
		isPrinting = true;
		try
		{
			printing.Print();
		}
		catch (Exception ex)
		{
			OnOperationError(new OperationErrorEventArgs(this, ex, FlexViewerErrorOperation.Print));
			success = false;
		}
		isPrinting = false;
		return success;
	}

	private string GetPrintJobName()
	{
		string text = printJobName;
		// A job name the user has not set falls back to the formatted document name, or to
		// "C1FlexViewer" if that is also empty.
		if (string.IsNullOrEmpty(text))
		{
			text = currentSource.DocumentName;
			if (string.IsNullOrEmpty(text))
			{
				text = "C1FlexViewer";
			}
			text = string.Format(MiscStrings.PrintJobNameFmt, text);
		}
		return text;
	}

	/// <summary>
	/// Exports the document to XPS or OpenXps format.
	/// If the file exists, it is overwritten. 
	/// </summary>
	/// <param name="filePath">A path for exported document.</param>
	/// <returns>True if document has been exported and False otherwise (e.g. the document does not have pages).</returns>
	public bool ExportToXps(string filePath)
	{
		// create file
		FileStream stream = new FileStream(filePath, FileMode.Create);
		// FileMode.Create truncates any existing file, so writing starts at offset zero.
		stream.Seek(0, System.IO.SeekOrigin.Begin);
		bool exported = false;
		try
		{
			exported = ExportToXps(stream) != FlexViewerXpsType.Unknown;
		}
		finally
		{
			stream.Dispose();
		}
		return exported;
	}

	/// <summary>
	/// Exports the document to XPS or OpenXps format.
	/// Exported file contains at least one page. 
	/// </summary>
	/// <param name="stream">Stream used to write the XPS data to.</param>
	/// <returns>The format of the exported document, or Unknown if the document has not been exported (e.g. the document does not have pages).</returns>
	public FlexViewerXpsType ExportToXps(Stream stream)
	{
		// check state before export
		if (!hasPages || !Paginated || IsGenerating || SsrsMode)
		{
			return FlexViewerXpsType.Unknown;
		}
		DirectRenderHost host = this;

		// check D2D version
		if (!isD2D11Available)
		{
			if (!IsDisposed)
			{
				MessageBox.Show(Localization.Strings.Misc.XpsExportRequiresDirect2D11, MiscStrings.ErrorMessageTitle,
					MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			return FlexViewerXpsType.Unknown;
		}

		// create device dependent resources
		if (host.isDeviceLost)
		{
			DiscardDeviceResources();
		}
		if (dxGraphics == null)
		{
			CreateDeviceResources();
		}

		// create com stream
		comStreamProxy = new ComStreamProxy(stream);

		bool success = false;
		try
		{
			// create print writer
			if (CreatePrintTarget(host, true))
			{
				// create device context
				using (DeviceContext context = DeviceContext.Create(host.GraphicsDevice, DeviceContextOptions.None))
				{
					// render each page into separated command list
					for (int i = 0; i < shownPageCount; i++)
					{
						using (var list = CommandList.Create(context))
						{
							// create the command list and setup it as a target
							context.SetTarget(list);

							// render the page content
							context.BeginDraw();
							RenderPage(context, i);
							// Cleared before each EndDraw so that a failed draw on any page ends
							// the loop and the export reports Unknown.
							success = false;

							// finalize the command list render
							if (context.EndDraw(true))
							{
								list.Close();

								// use the command list as XPS page
								printControl.AddPage(list, new C1.Util.DX.Size2F(pageWidth, pageHeight));
								success = true;
							}
						}

						// check the last end draw
						if (!success)
						{
							// A failed EndDraw means the device was lost. Setting this flag makes
							// the next export discard and recreate the device resources.
							host.isDeviceLost = true;
							break;
						}
					}
				}

				// finalize print options
				DisposePrintResources(ref success);
			}
		}
		finally
		{
			// The COM proxy wraps the caller's stream and is disposed in every case. The stream
			// itself stays open and belongs to the caller.
			DXUtil.Dispose(ref comStreamProxy);
		}

		// the document has been exported
		if (!success)
		{
			return FlexViewerXpsType.Unknown;
		}
		return xpsType;
	}

	#endregion Public Operations

	#region Public 'Export/Print' Implementation

	private bool PrintUsingMetafile()
	{
		// select printer
		PrinterSettings settings = printerSettings;
		settings.MinimumPage = 1;
		settings.MaximumPage = shownPageCount;
		settings.FromPage = settings.MinimumPage;
		settings.ToPage = settings.MaximumPage;
		settings.PrintRange = PrintRange.AllPages;
		using (var document = new PrintDocument())
		{
			document.PrinterSettings = settings;
			document.DefaultPageSettings = PageSettings;

			using (PrintDialog printDialog = new PrintDialog())
			{
				printDialog.AllowSomePages = true;
				printDialog.AllowPrintToFile = false;
				printDialog.UseEXDialog = true;
				printDialog.Document = document;
				if (printDialog.ShowDialog() != DialogResult.OK)
				{
					return false;
				}
			}
		}

		// print
		var options = new C1PrintOptions()
		{
			PrintJobName = GetPrintJobName(),
			PrinterSettings = settings
		};
		var printing = new C1MetafilePrintManager()
		{
			DocumentSource = this.currentSource,
			Options = options
		};
		bool success = true;
		try
		{
			printing.Print();
		}
		catch (Exception ex)
		{
			OnOperationError(new OperationErrorEventArgs(this, ex, FlexViewerErrorOperation.Print));
			success = false;
		}
		return success;
	}

	private bool CreatePrintTarget(DirectRenderHost host, bool toXps)
	{
		// select printer
		PrinterSettings printer = printerSettings;
		PageSettings settings;
		if (toXps)
		{
			// select the built-in XPS printer
			string winSpoolerName = "Microsoft XPS Document Writer";
			PrinterSettings.StringCollection printers = PrinterSettings.InstalledPrinters;
			bool found = false;
			for (int i = 0; i < printers.Count; i++)
			{
				if (printers[i] == winSpoolerName)
				{
					found = true;
					break;
				}
			}
			// If no printer has the exact name, the first printer whose name contains "XPS" is
			// used.
			if (!found)
			{
				for (int i = 0; i < printers.Count; i++)
				{
					if (printers[i].ToUpper().Contains("XPS"))
					{
						// XPS Document Writer - Microsoft, other - any
						if (!found || !winSpoolerName.Contains("Microsoft"))
						{
							winSpoolerName = printers[i];
						}
						found = true;
					}
				}
			}
			printer = (PrinterSettings)printerSettings.Clone();
			printer.PrinterName = winSpoolerName;
			settings = PageSettings;
		}
		else
		{
			// select printer and page format
			printer.MinimumPage = 1;
			printer.MaximumPage = shownPageCount;
			printer.FromPage = printer.MinimumPage;
			printer.ToPage = printer.MaximumPage;
			printer.PrintRange = PrintRange.AllPages;
			settings = null;
			using (PrintDocument doc = new PrintDocument())
			{
				doc.PrinterSettings = printer;
				doc.DefaultPageSettings = PageSettings;
				using (PrintDialog dlg = new PrintDialog())
				{
					dlg.AllowSomePages = true;
					dlg.AllowPrintToFile = false;
					dlg.AllowCurrentPage = true;
					dlg.UseEXDialog = true;
					dlg.Document = doc;
					if (dlg.ShowDialog() != DialogResult.OK)
					{
						return false;
					}
					printer = doc.PrinterSettings;
					settings = doc.DefaultPageSettings;
				}
			}
		}

		// get raster resolution from the printer
		IntPtr hDevMode = printer.GetHdevmode();
		PaperSize sPaperSize = settings.PaperSize;
		// A custom paper size is replaced by the printer's matching stock size. The change is
		// written back into the DEVMODE so the print ticket carries it.
		if (sPaperSize.Kind == PaperKind.Custom)
		{
			// search suitable paper size
			var customSize = new Size(sPaperSize.Width, sPaperSize.Height);
			foreach (PaperSize item in printer.PaperSizes)
			{
				if (Utils.SamePaperSizes((C1.Win.Interop.Size)new SizeF(item.Width, item.Height), (C1.Win.Interop.Size)customSize))
				{
					sPaperSize = item;
					settings.PaperSize = item;
					settings.CopyToHdevmode(hDevMode);
					printer.SetHdevmode(hDevMode);
					break;
				}
			}
		}
		// Paper sizes are in hundredths of an inch, and 0.96 turns them into 96-DPI
		// device-independent pixels. For example, a 850 x 1100 letter sheet gives 816 x 1056.
		pageWidth = sPaperSize.Width * 0.96f;
		pageHeight = sPaperSize.Height * 0.96f;
		// The paper size is stored in portrait form, so the page extent is swapped for landscape.
		if (settings.Landscape)
		{
			float temp = pageWidth;
			pageWidth = pageHeight;
			pageHeight = temp;
		}
		// The DEVMODE has to stay locked while the ticket is built. Its size is the public part
		// plus the driver-private bytes. The handle is freed here once the ticket stream exists.
		IntPtr ptr = Win32.GlobalLock(hDevMode);
		Win32.DEVMODE obj = (Win32.DEVMODE)Marshal.PtrToStructure(
			ptr, typeof(Win32.DEVMODE));
		comStream = CreatePrintTicketStream(printer.PrinterName, ptr, obj.dmSize + obj.dmDriverExtra);
		Win32.GlobalUnlock(hDevMode);
		Win32.GlobalFree(hDevMode);

		// create print target
		var targetFactory = PrintDocumentPackageTargetFactory.Create();
		IntPtr ppByteStreamDepot = IntPtr.Zero;
		if (toXps)
		{
			// Only XPS export passes the caller's stream as the byte-stream depot. With a zero
			// pointer the job goes to the real printer spooler.
			ppByteStreamDepot = ComStreamShadow.ToIntPtr(comStreamProxy);
		}
		packageTarget = targetFactory.CreateDocumentPackageTargetForPrintJob(
			printer.PrinterName, GetPrintJobName(), ppByteStreamDepot, comStream);
		targetFactory.Dispose();
		// If creation fails, the ticket stream is released here, because DisposePrintResources is
		// never reached on this path.
		if (packageTarget == null)
		{
			comStream.Dispose();
			comStream = null;
			return false;
		}
		// The package format is taken from the first target type reported and is cached. Once set,
		// it is not detected again on later exports.
		if (toXps && xpsType == FlexViewerXpsType.Unknown)
		{
			var types = packageTarget.GetPackageTargetTypes();
			if (types.Length > 0)
			{
				if (types[0] == openXpsGuid)
				{
					xpsType = FlexViewerXpsType.OpenXps;
				}
				else if (types[0] == xpsDocumentGuid)
				{
					xpsType = FlexViewerXpsType.Xps;
				}
			}
		}

		// specify the printer raster resolution
		int raw = DefaultRasterDpi;
		if (((obj.dmFields & 0x400) != 0) && (obj.dmPrintQuality > 0)) // DM_PRINTQUALITY
		{
			raw = obj.dmPrintQuality;
		}
		else if ((obj.dmFields & 0x2000) != 0) // DM_YRESOLUTION
		{
			raw = obj.dmYResolution;
		}

		// create print control
		PrintControlProperties props = new PrintControlProperties()
		{
			FontSubset = PrintFontSubsetMode.Default,
			RasterDPI = raw,
			ColorSpace = ColorSpace.Srgb
		};
		printControl = PrintControl.Create(host.GraphicsDevice, host.ImagingFactory, packageTarget.NativePointer, props);
		// On failure both earlier resources are released, leaving every print field null for the
		// next attempt.
		if (printControl == null)
		{
			packageTarget.Dispose();
			packageTarget = null;
			comStream.Dispose();
			comStream = null;
			return false;
		}
		return true;
	}

	private ComStream CreatePrintTicketStream(string printerName, IntPtr devMode, int devModeSize)
	{
		// create COM stream
		ComStream result = null;
		IntPtr streamPtr = IntPtr.Zero;
		HResult hr = (HResult)Win32.CreateStreamOnHGlobal(IntPtr.Zero, true, ref streamPtr);
		hr.CheckError();
		if (streamPtr != IntPtr.Zero)
		{
			result = new ComStream(streamPtr);
		}

		// open print provider
		IntPtr provider = IntPtr.Zero;
		hr = (HResult)Win32.PTOpenProvider(printerName, 1, ref provider);
		hr.CheckError();

		// convert DevMode to PrintTicket
		hr = (HResult)Win32.PTConvertDevModeToPrintTicket(provider,
			devModeSize, devMode, 2, streamPtr);
		// On a failed conversion the stream is released before CheckError raises, so nothing is
		// left behind.
		if (hr.Code < 0)
		{
			result.Dispose();
			result = null;
		}
		hr.CheckError();

		// close print provider
		Win32.PTCloseProvider(provider);
		return result;
	}

	private void RenderPage(DeviceContext context, int pageIndex)
	{
		var page = this.currentSource.GetPage(pageIndex);

		var units = page.Document.MeasurementUnits;

		// get the page size in inches
		var fullWidth = (float)Unit.Convert(page.FullWidth, units, UnitTypeEnum.Inch);
		var fullHeight = (float)Unit.Convert(page.FullHeight, units, UnitTypeEnum.Inch);

		// calculate factors for fitting page in printable area
		float pageAreaWidth = pageWidth;
		float pageAreaHeight = pageHeight;
		// m11 starts as the page aspect ratio and is then reused as the scale factor. The page is
		// fitted to whichever dimension limits it and centred along the other one. The x and y
		// offsets are divided by the scale because the transform is applied before drawing. For
		// example, an 8.5x11 in page on an 816x1056 area gives a scale of 96 with no offset.
		float m11 = fullWidth / fullHeight;
		float x = 0f;
		float y = 0f;
		if (pageAreaWidth / pageAreaHeight > m11)
		{
			pageAreaWidth = m11 * pageAreaHeight;
			m11 = pageHeight / fullHeight;
			x = (pageWidth - pageAreaWidth) / (m11 * 2.0f);
		}
		else
		{
			pageAreaHeight = pageAreaWidth / m11;
			m11 = pageWidth / fullWidth;
			y = (pageHeight - pageAreaHeight) / (m11 * 2.0f);
		}

		// set transform matrix to fit page in printable area
		context.Transform = Matrix3x2.Scale(m11);

		// draw the C1 page to the printer context
		isPrinting = true;
		dxGraphics.Printing = true;
		dxGraphics.InitContext(context);
		page.Draw(dxGraphics, new C1.Win.Interop.Point(x, y), null, this, DrawAttrs.Default);
		dxGraphics.CleanUpContext();
		dxGraphics.Printing = false;
		isPrinting = false;

		// reset transform matrix to identity
		context.Transform = Matrix3x2.Identity;
	}

	private void DisposePrintResources(ref bool success)
	{
		// finalize print control
		if (success)
		{
			try
			{
				printControl.Close();
			}
			catch (Exception ex)
			{
				OnOperationError(new OperationErrorEventArgs(this, ex, FlexViewerErrorOperation.Print));
				success = false;
			}
		}
		printControl.Dispose();
		printControl = null;
		comStream.Dispose();
		comStream = null;
		packageTarget.Dispose();
		packageTarget = null;
	}
	#endregion

	#region IC1ThemeControl implemenation

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void ThemeChanged(object theme)
	{
		inputPanel.ThemeChanged(theme);

		var scroll = (ScrollBarControl.ScrollBarStyle)this.ItemStyles.GetOrCreate("DxScrollBar", () => new ScrollBarControl.ScrollBarStyle());
		// A null theme restores the pane's own defaults and the scroll bar defaults.
		if (theme == null)
		{
			ResetThemeDefaults();

			scroll.ReloadDefaults();
			return;
		}

		var reader = new ThemeValueReader(theme);
		ApplySettings(reader);

		scroll.ApplyStyleSource(reader);
	}

    #endregion

	#region Theme Defaults

	private void ResetThemeDefaults()
	{
		// Calls BeginUpdate and EndUpdate around the resets, and EndUpdate still runs if a reset throws.
		paneExtension.BeginUpdate();
		try
		{
			LoadingPageFont = null;
			ThumbPageNumFont = null;
			OutlineFont = null;
			ResetBackColor();
			ResetSplitterColor();
			ResetPageAreaBackColor();
			ResetPageFillColor();
			ResetLoadingPageForeColor();
			ResetFindMatchHighlightColor();
			ResetActiveFindMatchHighlightColor();
			ResetSelectionHighlightColor();
			ResetTouchGripBackColor();
			ResetTouchGripBorderColor();
			ResetOutlineAreaBackColor();
			ResetOutlineLineColor();
			ResetOutlineBackColorNormal();
			ResetOutlineBackColorHot();
			ResetOutlineBackColorHotSelected();
			ResetOutlineBackColorSelected();
			ResetOutlineForeColorNormal();
			ResetOutlineForeColorHot();
			ResetOutlineForeColorHotSelected();
			ResetOutlineForeColorSelected();
			ResetOutlineButtonForeColorNormal();
			ResetOutlineButtonBackColorNormal();
			ResetOutlineButtonBorderColorNormal();
			ResetOutlineButtonForeColorHot();
			ResetOutlineButtonBackColorHot();
			ResetOutlineButtonBorderColorHot();
			ResetOutlineButtonForeColorPressed();
			ResetOutlineButtonBackColorPressed();
			ResetOutlineButtonBorderColorPressed();
			ResetParamHeaderBackColor();
			ResetParamHeaderForeColor();
			ResetParamErrorForeColor();
			ResetThumbAreaBackColor();
			ResetThumbBackColorHot();
			ResetThumbBackColorSelected();
			ResetThumbBackColorPressed();
			ResetThumbPageNumBackColor();
			ResetThumbPageNumForeColor();
			ResetThumbPageAreaBackColor();
		}
		finally
		{
			paneExtension.EndUpdate();
		}
	}

	#endregion
}
