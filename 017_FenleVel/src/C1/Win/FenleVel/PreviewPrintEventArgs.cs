/*
 * Wraps the print dialog for the preview's Print event as cancelable event data. A handler can set
 * Cancel to stop printing, or change the dialog before it is shown.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Imaging;
using PrintPreviewControlBase = System.Windows.Forms.Control;
using System.Drawing.Printing;
using C1.FenleVel;

namespace C1.Win.FenleVel
{
	#region PreviewPrintEventArgs
	/// <summary>
	/// <para>Provides data for the C1PrintPreviewControl.Print event.</para>
	/// </summary>
	public class PreviewPrintEventArgs : CancelEventArgs
	{
		private PrintDialog		_dialog;
		
        /// <summary>
		/// <para>Initializes a new instance of the PreviewPrintEventArgs class.</para>
		/// </summary>
		/// <param name="printDialog">
		/// <para>PrintDialog instance, which will be shown while printing.</para>
		/// </param>
		public PreviewPrintEventArgs(PrintDialog printDialog)
		{
			// The reference is stored as given, with no null check, and the read-only property
			// hands back that same object.
			_dialog = printDialog;
		}
		
		/// <summary>
		/// <para>System.Windows.Forms.PrintDialog object used to show to the user while printing.</para>
		/// </summary>
		public PrintDialog PrintDialog
		{
			get { return _dialog; }
		}
	}
	#endregion PreviewPrintEventArgs
}
