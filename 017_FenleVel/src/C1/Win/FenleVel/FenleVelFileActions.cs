using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using C1.FenleVel;
using C1.FenleVel.Export;

namespace C1.Win.FenleVel
{
    /// <summary>
    /// File input/output actions provider for the <see cref="FenleVelPane"/> control.
    /// </summary>
    /// <remarks>
    /// The <see cref="FenleVelFileActions"/> class encapsulates methods for opening files and saving 
    /// the document in the preview pane using the export providers registered by application. The methods 
    /// for output of the preview document to various file formats are handled in separated libraries.
    /// <para>
    /// Typically, this class is used by the main preview form.
    /// </para>
    /// </remarks>
    public class FenleVelFileActions
    {
        private object _document;
        private ExportOptions _exportOptions;
        private LongOperationEventHandler _longOperationHandler;

        /// <summary>
        /// Occurs when an export operation takes a long time since the previous event.
        /// </summary>
        public event LongOperationEventHandler LongOperation
        {
            add { _longOperationHandler += value; }
            remove { _longOperationHandler -= value; }
        }

        /// <summary>
        /// Constructs an instance of the <see cref="FenleVelFileActions"/>.
        /// </summary>
        public FenleVelFileActions()
        {
        }

        /// <summary>
        /// Constructs an instance of the <see cref="FenleVelFileActions"/> and assigns specified
        /// input document and options.
        /// </summary>
        public FenleVelFileActions(object document, ExportOptions exportOptions)
        {
            _exportOptions = exportOptions;
            _document = document;
        }

        /// <summary>
        /// Gets or sets current document.
        /// </summary>
        /// <value>
        /// A document currently associated with the <see cref="FenleVelFileActions"/> instance.
        /// Typically, this is the same document assigned to the preview pane.
        /// </value>
        public object Document
        {
            get { return _document; }
            set { _document = value; }
        }

        /// <summary>
        /// Gets or sets the export options.
        /// </summary>
        public ExportOptions ExportOptions
        {
            get { return _exportOptions; }
            set { _exportOptions = value; }
        }

        /// <summary>
        /// Gets a value determining whether the current document can be saved to file. 
        /// </summary>
        public bool CanSaveFile
        {
            get { return (_document is C1PrintDocument || _document is C1MultiDocument); }
        }

        #region File operations

        /// <summary>
        /// Opens a specified document for preview.
        /// </summary>
        /// <param name="fileName">A name of the document to open.</param>
        /// <param name="showErrorMessage">Specifies whether to show error message if the document cannot be opened.</param>
        /// <remarks>
        /// This method will try to open the file with one of the available document readers, according 
        /// to the file extension as well as to the content of file. If the method succeeds, the <see cref="Document"/>
        /// property the will be updated.
        /// </remarks>
        /// <returns>The opened document, or null if the operation was canceled or failed.</returns>
        public object FileOpen(string fileName, bool showErrorMessage)
        {
            // Shows the open dialog when no name is given or the path is not an existing file; a
            // directory path opens the dialog in that directory, and any other path opens it in
            // that path's parent directory.
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                OpenFileDialog ofd = new OpenFileDialog();
                if (!string.IsNullOrEmpty(fileName))
                {
                    if (Directory.Exists(fileName))
                    {
                        ofd.InitialDirectory = fileName;
                    }
                    else
                    {
                        ofd.InitialDirectory = Path.GetDirectoryName(fileName);
                    }
                }
                ofd.Filter = Strings.PreviewFileActions.C1dFileFilter;
                // Cancelling returns null without touching Document and without raising an error,
                // whatever showErrorMessage is.
                if (ofd.ShowDialog() != DialogResult.OK)
                    return null;
                fileName = ofd.FileName;
            }
            object result = null;
            Exception excToThrow = null;
            Exception thrownExc;
            bool noTryFileLoad = false;

            // Open the file by .c1mdx extension and guess file format:
            if (Path.GetExtension(fileName).ToLowerInvariant() == Strings.Global.DotC1mdx)
            {
                result = TryMultiDocFileOpen(fileName, out excToThrow);
                // Keeps the multi-document reader from running a second time below after the
                // print-document attempt also fails.
                noTryFileLoad = true;
            }
            if (result == null)
            {
                result = TryFileOpen(fileName, out thrownExc);
                if (excToThrow == null)
                    excToThrow = thrownExc;
            }

            // Try the multidocument format if the extension did not indicate it:
            if (result == null && !noTryFileLoad)
            {
                result = TryMultiDocFileOpen(fileName, out thrownExc);
                if (excToThrow == null)
                    excToThrow = thrownExc;
            }

            // Assign to Document and return if succeeded:
            if (result != null)
            {
                _document = result;
                return result;
            }
            else
            {
                // Otherwise display error message or throw the exception:
                if (showErrorMessage)
                {
                    ShowMessage.Show(excToThrow);
                    return null;
                }
                else
                {
                    throw excToThrow;
                }
            }
        }

        /// <summary>
        /// Never throws: any load failure is returned through error together with a null result.
        /// </summary>
        private static C1MultiDocument TryMultiDocFileOpen(string fileName, out Exception error)
        {
            try
            {
                error = null;
                C1MultiDocument h = FenleVelPane.CreateMultiDocument();
                h.Load(fileName);
                return h;
            }
            catch (Exception exc)
            {
                error = exc;
                return null;
            }
        }
        
        /// <summary>
        /// Tries to load with automatic format detection first, then forces C1d and then C1dx. Only
        /// the first exception is reported, and if both forced formats fail the error from the
        /// automatic load is kept in error while the result is null.
        /// </summary>
        private static C1PrintDocument TryFileOpen(string fileName, out Exception error)
        {
            C1PrintDocument pd = FenleVelPane.CreateDefaultPrintDocument();
            try
            {
                error = null;
                pd.Load(fileName);
                return pd;
            }
            catch (Exception e1)
            {
                error = e1;
                try
                {
                    // Retry with an explicitly specified document format:
                    pd.Load(fileName, C1DocumentFormatEnum.C1d);

                    error = null;
                    return pd;
                }
                catch
                {
                    try
                    {      
                        pd.Load(fileName, C1DocumentFormatEnum.C1dx);

                        error = null;
                        return pd;
                    }
                    catch { return null; }
                }
            }
        }

        /// <summary>
        /// Opens specified document for preview.
        /// </summary>
        /// <param name="fileName">A name of the document to open.</param>
        /// <remarks>
        /// Equivalent to calling <see cref="FileOpen(string, bool)"/> with default <b>showErrorMessage</b> parameter value.
        /// </remarks>
        /// <returns>The opened document, or <see langword="null"/> if the operation was canceled or failed.</returns>
        public object FileOpen(string fileName)
        {
            return FileOpen(fileName, true);
        }

        /// <summary>
        /// Opens a document for preview.
        /// </summary>
        /// <remarks>
        /// Equivalent to calling <see cref="FileOpen(string)"/> with <b>fileName</b> parameter set to 
        /// <see langword="null"/>
        /// </remarks>
        /// <returns>The opened document, or <see langword="null"/> if the operation was canceled or failed.</returns>
        public object FileOpen()
        {
            return FileOpen(null);
        }
#endregion

        #region Save file

        /// <summary>
        /// Saves the current document to specified file.
        /// </summary>
        /// <param name="fileName">A name of the file to save the document to.</param>
        /// <param name="exportProvider">
        /// A document output provider to be used to save the document. Set to <see langword="null"/> in 
        /// order to determine the export provider by the <b>fileName</b> extension.
        /// </param>
        /// <param name="showErrorMessage">
        /// Specifies whether to show error message if the eport operation fails.
        /// </param>
        /// <remarks>
        /// If the <b>exportProvider</b> is <see langword="null"/>, the method will create a list of supported 
        /// document formats available to the current <see cref="Document"/> in sorted according to the 
        /// sort order defined for the <see cref="ExportProviders.RegisteredProviders"/>. Subsequently, it opens a
        /// file dialog box so user can select a file name for each option and, optionally, a document format. 
        /// The dialog filter for appropriate format selection is built according to the format definition 
        /// in the exporter's <see cref="ExportProvider.FormatName"/> and <see cref="ExportProvider.DefaultExtension"/> properties.
        /// </remarks>
        /// <returns>True if the document has been saved; false otherwise.</returns>
        public bool FileSave(string fileName, ExportProvider exportProvider, bool showErrorMessage)
        {
            ExportProviders registeredProviders = ExportProviders.RegisteredProviders;

            // Only providers with a non-negative PreferredOrdinal that can export the current
            // document, and that are not disabled in ExportOptions, are offered; a provider
            // without its own options entry counts as enabled.
            List<ExportProvider> exportProviders = new List<ExportProvider>();
            for (int i = 0; i < registeredProviders.Count; i++)
            {
                ExportProvider p = registeredProviders[i];
                if (p.PreferredOrdinal >= 0 && p.CanExportObject(_document))
                {
                    ExporterOptions eo = _exportOptions == null ? null : _exportOptions[p.GetType()];
                    if (_exportOptions == null || eo == null || eo.Enabled)
                        exportProviders.Add(p);
                }
            }
            ExportProvider defaultProvider = _exportOptions == null ? null : _exportOptions.DefaultProvider;
            // The default provider always sorts first; the others follow by PreferredOrdinal.
            // Because List.Sort is not stable, providers with equal ordinals may come out in any
            // order.
            exportProviders.Sort(delegate(ExportProvider a, ExportProvider b)
            {
                return (object)a == (object)b
                    ? 0
                    : (object)a == (object)defaultProvider
                    ? -1
                    : (object)b == (object)defaultProvider
                    ? 1
                    : Comparer<int>.Default.Compare(a.PreferredOrdinal, b.PreferredOrdinal);
            });
    
            // Picks the first provider in sorted order whose DefaultExtension matches,
            // case-insensitively; for example "Report.PDF" gives "pdf", which matches a provider
            // whose DefaultExtension is "pdf" (the dialog filter below writes it after "*.").
            if (exportProvider == null && !string.IsNullOrEmpty(fileName))
            {
                string ext = Path.GetExtension(fileName).TrimStart('.').ToLower();
                foreach (ExportProvider p in exportProviders)
                {
                    if (p.DefaultExtension.ToLower() == ext)
                    {
                        exportProvider = p;
                        break;
                    }
                }
            }

            // With no usable name or no matching provider, the user chooses both the name and the
            // format in the dialog.
            if (string.IsNullOrEmpty(fileName) || exportProvider == null)
            {
                StringBuilder sb = new StringBuilder();
                foreach (ExportProvider p in exportProviders)
                {
                    // Each provider contributes one "Name (*.ext)|*.ext" pair, and the trailing
                    // bar is trimmed so the filter string stays valid; the filter's position
                    // matches the list index.
                    sb.AppendFormat("{0} (*.{1})|*.{1}|", p.FormatName, p.DefaultExtension);
                }
                string filter = sb.ToString().TrimEnd('|');
                
                using (SaveFileDialog sfd = new SaveFileDialog())
                {
                    if (fileName != null) sfd.FileName = fileName;
                    // FilterIndex is 1-based, hence the +1; if exportProvider came from the caller
                    // and is not in the list, IndexOf gives -1 and the index becomes 0.
                    if (exportProvider != null) sfd.FilterIndex = exportProviders.IndexOf(exportProvider) + 1;
                    sfd.Filter = filter;
                    if (sfd.ShowDialog() != DialogResult.OK)
                        return false;
                    fileName = sfd.FileName;
                    // Maps the chosen 1-based filter entry back to the provider at the same
                    // position in the sorted list.
                    exportProvider = exportProviders[sfd.FilterIndex - 1];
                }
            }

            // Save the document to the file using specified exporter:
            try
            {
                Exporter exporter = exportProvider.NewExporter();

                exporter.Document = Document;
                // Forwards the exporter's progress events through LongOperation with this object
                // as the sender.
                exporter.LongOperation += new LongOperationEventHandler(ExporterLongOperation);
                if (_exportOptions != null)
                {
                    // Per-provider options are looked up by the provider's runtime type, the same
                    // key used when building the list above.
                    ExporterOptions eo = _exportOptions[exporter.ExportProvider.GetType()];
                    if (eo != null)
                    {
                        exporter.OptionsFormClassName = eo.OptionsDialogClassName;
                        exporter.ShowOptions = eo.ShowOptions;
                        exporter.Preview = eo.Preview;
                    }
                }
                
                exporter.Export(fileName);

                return true;
            }
            catch (Exception exc)
            {
                if (showErrorMessage)
                {
                    ShowMessage.Show(exc);
                    return false;
                }
                else
                {
                    // The bare throw rethrows the exception with its original stack trace.
                    throw;
                }
            }
        }

        /// <summary>
        /// Saves the current document to specified file using document output provider.
        /// </summary>
        /// <remarks>
        /// Equivalent to calling <see cref="FileSave(string, C1.FenleVel.Export.ExportProvider, bool)"/> with 
        /// <b>showErrorMessage</b> parameter set to <see langword="true"/> value.
        /// </remarks>
        public bool FileSave(string fileName, ExportProvider exportProvider)
        {
            return FileSave(fileName, exportProvider, true);
        }

        /// <summary>
        /// Saves the current document to file.
        /// </summary>
        /// <remarks>
        /// Equivalent to calling <see cref="FileSave(string, C1.FenleVel.Export.ExportProvider)"/> with 
        /// <b>fileName</b> and <b>exportProvider</b> parameters set to <see langword="null"/>.
        /// </remarks>
        /// <returns>True if the document has been saved; false otherwise.</returns>
        public bool FileSave()
        {
            return FileSave(null, null);
        }
        
        #endregion

        #region Print

        /// <summary>
        /// Prints the preview output to the printer given in Document.PrinterSettings. (Obsolete)
        /// </summary>
        [Obsolete("Use FenleVelPane.Print() instead.", true)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool Print()
        {
            return false;
        }

        #endregion

        /// <summary>
        /// Does nothing when nobody subscribed to LongOperation.
        /// </summary>
        private void ExporterLongOperation(object sender, LongOperationEventArgs e)
        {
            if (_longOperationHandler != null) _longOperationHandler(this, e);
        }
    }
}
