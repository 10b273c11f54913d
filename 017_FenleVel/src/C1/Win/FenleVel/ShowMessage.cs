using System;
using System.Windows.Forms;
using Strings = C1.Win.FenleVel.Strings;

namespace C1.Win.FenleVel
{
	/// <summary>
	/// Provides a message box for common critical errors.
	/// The functions of this class are similar to Microsoft Message Box.
	/// </summary>
	/// <remarks>
	/// This class provides mechanism to display a message box with information
	/// about a critical error.
	/// </remarks>
	internal class ShowMessage
	{
		/// <summary>
		/// Types of messages which may be displayed via <see cref="ShowMessage.Show(Level,string)"/> method.
		/// The kind of message will be referenced in the message caption.
		/// </summary>
		public enum Level
		{
			/// <summary>
			/// Informational message for customer, e.g. about illegal operations.
			/// </summary>
			Message,
			/// <summary>
			/// Warning message to hint at approaching danger.
			/// </summary>
			Warning,
			/// <summary>
			/// Widely spread message about error, these kind of messages may be
			/// switched off later.
			/// </summary>
			Error
		}

		/// <summary>
		/// Prepares a message from the exception object and displays it in a message box
		/// within the <b>Application Error</b> caption.
		/// </summary>
		/// <param name="e">An exception object that contains all necessary information
		/// about the raised exception.</param>
		public static void Show(System.Exception e)
		{
			string msg;
			// Includes the inner exception message only one level deep; deeper inner exceptions
			// are not shown.
			if (e.InnerException != null)
			{
				msg = string.Format(Strings.ShowMessage.ExceptionInnerExceptionFmt, e.Message, e.InnerException.Message);
			}
			else
			{
				msg = string.Format(Strings.ShowMessage.ExceptionFmt, e.Message);
			}
			MessageBox.Show(msg, Strings.ShowMessage.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Displays a given message in a message box.
		/// The caption of the message box depends on the message level
		/// the message has been created with.
		/// </summary>
		/// <param name="level">One of the <see cref="Level"/> enumerations.</param>
		/// <param name="text">A text of the message to display.</param>
		public static void Show(Level level, string text)
		{
			string caption;
			// The default branch covers enum values outside the declared three, such as a cast
			// integer, and shows the critical caption with an error icon.
			MessageBoxIcon msgIcon = MessageBoxIcon.Error;
			switch(level)
			{
				case Level.Message:
					caption = Strings.ShowMessage.MessageCaption;
					msgIcon = MessageBoxIcon.Information;
					break;
				case Level.Warning:
					caption = Strings.ShowMessage.WarningCaption;
					msgIcon = MessageBoxIcon.Warning;
					break;
				case Level.Error:
					caption = Strings.ShowMessage.ErrorCaption;
					msgIcon = MessageBoxIcon.Error;
					break;
				default:
					caption = Strings.ShowMessage.CriticalCaption;
					msgIcon = MessageBoxIcon.Error;
					break;
			}
			MessageBox.Show(text, caption, MessageBoxButtons.OK, msgIcon);
		}
	}
}
