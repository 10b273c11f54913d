/*
 * Shows a print-preview dialog whose form type is found in an assembly at run time. The form is
 * created with Activator and its Document property is set by reflection. The assembly and form
 * type sit in static fields shared by every instance. Loading tries one assembly and then a
 * fallback; after a failure the error is shown once and loading is not tried again. Preview
 * applies a localized caption and shows the form modally.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;
using C1.Win.Schedule.Localization;
using static C1.Win.Schedule.Localization.Strings;

namespace C1.Schedule.Printing
{
	/// <summary>
    /// Represents a wrapper around preview form object.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class PreviewWrapper : IDisposable
	{
		/// <summary>
		/// Static, so a form type found or adopted by one wrapper serves every later wrapper.
		/// </summary>
		private static Assembly _previewAssembly;
		private static Type _previewFormType;
		/// <summary>
		/// Set when Init fails; after that InitPreviewAssembly returns false without retrying or
		/// showing the message again.
		/// </summary>
		private static bool _errorMessageDisplayed;

		private Form _form;
		private PrintInfo _info;
		private string _caption = "Print Preview";

		internal PreviewWrapper(PrintInfo info)
		{
			this._info = info;
		}

		private bool InitPreviewAssembly()
		{
            // Init runs until it succeeds or fails once: success leaves _previewAssembly non-null,
            // and failure sets the flag.
            if (!_errorMessageDisplayed && _previewAssembly == null)
                _errorMessageDisplayed = !Init();
			return _previewAssembly != null;
		}

		private bool Init()
		{
			if (_previewAssembly != null)
				return true;

			String asmName = "C1.Win.RibbonPreview.8";
			try
			{
#pragma warning disable
                // If FindAssembly returns null, the GetType call on it throws and control moves to
                // the fallback in the catch block.
                _previewAssembly = PrintDocumentWrapper.FindAssembly(asmName, null);
				_previewFormType = _previewAssembly.GetType("C1.Win.RibbonPreview.C1RibbonPreviewDialog");
#pragma warning restore
			}
			catch
			{
				// The fallback assembly and its dialog type are tried only after the first lookup
				// has thrown.
				asmName = "C1.Win.PrintPreview.8";
				try
				{
#pragma warning disable
                    _previewAssembly = PrintDocumentWrapper.FindAssembly(asmName, null);
					_previewFormType = _previewAssembly.GetType("C1.Win.FenleVel.C1PrintPreviewDialog");
#pragma warning restore
				}
				catch
				{
					// The message is formatted with asmName, which by now holds the fallback name,
					// the last one tried.
					MessageBox.Show(string.Format(MiscStrings.Item("PrintdocInitializationFailed", _info.Scheduler.CalendarInfo.CultureInfo),
						asmName), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					_previewAssembly = null;
				}
			}
			if (_previewAssembly == null)
				return false;
			return true;
		}

		/// <summary>
		/// Gets or sets the caption of the preview window.
		/// </summary>
		[DefaultValue("Print Preview")]
		[C1Description("Printing.PreviewFormCaption", "Gets or sets the caption of the preview window.")]
		public string Caption
		{
			get { return _caption; }
			set { _caption = value; }
		}

		/// <summary>
		/// C1.Win.RibbonPreview.C1RibbonPreviewDialog form, used for previewing.
		/// </summary>
		[DefaultValue(null)]
		[C1Description("Printing.C1PrintPreviewDialog", "C1.Win.RibbonPreview.C1RibbonPreviewDialog form, used for previewing.")]
		public Form C1PrintPreviewDialog
		{
			get
			{
                // In design mode, or with no scheduler, nothing is loaded and only a form given
                // through the setter is returned.
                if (_info.Scheduler == null || _info.Scheduler.IsDesignMode)
					return _form;
                if (InitPreviewAssembly() && _form == null) 
					_form = Activator.CreateInstance(_previewFormType) as Form;
                return _form;
            }
            set
            {
                _form = value;
                // A form supplied before any load makes its own type and assembly the static ones,
                // so InitPreviewAssembly later finds an assembly and skips loading.
                if (_form != null && _previewFormType == null)
                {
                    _previewFormType = _form.GetType();
                    _previewAssembly = _previewFormType.Assembly;
                }
			}
		}

		/// <summary>
		/// Invokes the preview dialog.
		/// </summary>
		public void Preview(Object printDocument)
		{
            if (!InitPreviewAssembly())
                return;

            if (_previewFormType != null)
			{
				// Reading C1PrintPreviewDialog creates _form on first use, so _form is set inside
				// this block.
				if (printDocument != null && C1PrintPreviewDialog != null)
				{
					_form.GetType().GetProperty("Document").SetValue(_form, printDocument, null);
					String caption = this.Caption;
					// Only the default caption is swapped for the localized text; a caption the
					// caller set is kept as is.
					if (caption == "Print Preview")
						caption = PrintingStrings.Item("PrintPreview", _info.Scheduler.CalendarInfo.CultureInfo);
					_form.Text = caption;
					_form.ShowIcon = false;
					_form.ShowDialog();
				}
			}
		}

		/// <summary>
		/// Invokes the preview dialog.
		/// </summary> 
		/// <remarks>
		/// See: <see cref="C1.Schedule.Printing.PrintDocumentWrapper.Generate"/>.
		/// </remarks>
		public void Preview(PrintDocumentWrapper printDocument, ref System.Drawing.Printing.PageSettings pageSettings)
		{
			printDocument.Generate();
			Preview(printDocument.C1PrintDocument);
            // This runs after the modal dialog has closed, so the caller gets the document's page
            // settings as they stand then.
            pageSettings = printDocument.GetPageSettings();
		}

        /// <summary>
        /// Invokes the preview dialog.
        /// </summary>
        /// <remarks>
        /// See: <see cref="C1.Schedule.Printing.PrintDocumentWrapper.Generate"/>.
        /// </remarks>
        public void Preview(PrintDocumentWrapper printDocument)
        {
            printDocument.Generate();
            Preview(printDocument.C1PrintDocument);
        }

		/// <summary>
		/// Disposes the object.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if (disposing && _form != null)
			{
				// Close on a form shown with ShowDialog hides it without disposing it, which is
				// why Dispose still runs when the form is not yet disposed.
				_form.Close();
				if (!_form.IsDisposed)
					_form.Dispose();
				_form = null;
			}
		}
	}
}
