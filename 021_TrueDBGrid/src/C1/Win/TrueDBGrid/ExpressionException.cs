using System;

namespace C1.Win.TrueDBGrid
{
	/// <summary>
	/// The exception that is thrown when the business object expression encounters an error.
	/// </summary>
	public class ExpressionException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ExpressionException"/> with a specified error message.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public ExpressionException(string message) : base(message)
		{
		}
	}
}
