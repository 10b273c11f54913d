using System;

namespace C1.Win.FlexViewer
{
	/// <summary>
	/// Represents errors that occur during FlexViewer and related classes execution.
	/// </summary>
	internal class FlexViewerException : System.Exception
	{
		/// <summary>
		/// Constructs new <see cref="FlexViewerException"/> instance.
		/// </summary>
		/// <param name="text">The message string.</param>
		public FlexViewerException(string text)
			: base(text)
		{
		}
	}
}
