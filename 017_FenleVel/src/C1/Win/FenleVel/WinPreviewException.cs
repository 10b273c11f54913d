using System;

namespace C1.Win.FenleVel
{
	/// <summary>
	/// WinPreview exception class.
	/// </summary>
    internal class WinPreviewException : Exception
    {
		/// <summary>
		/// Initializes a new instance of the WinPreviewException class.
		/// </summary>
		/// <param name="text">Message text (error description).</param>
		public WinPreviewException(string text)
			: base(text)
		{
		}
    }
}
