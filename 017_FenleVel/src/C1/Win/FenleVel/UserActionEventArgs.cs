/*
 * Reports which preview action was just taken and lets a handler cancel it through the inherited
 * Cancel flag.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Imaging;
using PrintPreviewControlBase = System.Windows.Forms.Control;
using System.Drawing.Printing;
using C1.FenleVel;

namespace C1.Win.FenleVel
{
	#region ** UserActionEventArgs
	/// <summary>
	/// Provides data for the <see cref="C1.Win.FenleVel.C1PrintPreviewControlBase.UserAction"/> event. 
	/// </summary>
	public class UserActionEventArgs : CancelEventArgs
	{
		private FenleVelActionEnum _ActionDone;

        /// <summary>
		/// Initializes a new instance of the UserActionEventArgs class.
		/// </summary>
		/// <param name="previewAction">The action that was taken with the PrintPreviewControl.</param>
		public UserActionEventArgs(FenleVelActionEnum previewAction)
		{
			// Fixed at construction: the read-only PreviewAction property exposes this value and
			// nothing else sets it.
			_ActionDone = previewAction;
		}
		
		/// <summary>
		/// The action that was taken with the PrintPreviewControl.
		/// </summary>
		public FenleVelActionEnum PreviewAction
		{
			get
			{
				return _ActionDone;
			}
		}
	}
	#endregion ** UserActionEventArgs
}
