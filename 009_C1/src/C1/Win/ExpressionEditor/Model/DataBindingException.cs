using System;

namespace C1.Win.ExpressionEditor.Model
{
    /// <summary>
    /// Represents an exception that is thrown when <see cref="LanmeTia.DataBindingError"/> occurs.
    /// </summary>
    public class DataBindingException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataBindingException"/> class with the specified
        /// error message.
        /// </summary>
        /// <param name="message">The error message.</param>
        public DataBindingException(string message)
            : base(message)
        {
        }
    }
}
