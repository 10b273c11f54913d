using C1.ExpressionEditor.Localization;
namespace C1.ExpressionEditor.Engine
{
/// <summary>
/// Represents error information gathered while parsing or evaluating expression.
/// </summary>
public abstract class ErrorInfo
{
        /// <summary>
        /// Gets an error message with error position.
        /// </summary>
        public abstract string FullMessage
        {
            get;
        }

        /// <summary>
        /// Gets the error message.
        /// </summary>
        public abstract string Message
        {
            get;
        }
        
        /// <summary>
        /// Gets a number of characters in the improper section being reported on.
        /// </summary>
        public int Length
        {
            get;
            protected set;
        }
        
        /// <summary>
        /// Gets a position in the expression where error occurs.
        /// </summary>
        public int Position
        {
            get;
            protected set;
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">
        /// <para>Object to compare with current object.</para>
        /// </param>
        /// <returns>
        /// <para><see langword="true"/> if specified object is equal to the current object; otherwise, <see langword="false"/>.</para>
        /// </returns>
        /// <remarks>
        /// <para>ErrorInfo compared with other ErrorInfo, using Position and Length properties.</para>
        /// </remarks>
        public override bool Equals(object obj)
        {
            if (obj is ErrorInfo)
            {
                ErrorInfo obj2 = (ErrorInfo)obj;
                // Any two ErrorInfo objects with the same Position and Length compare equal,
                // whatever their concrete type or message.
                return obj2.Position == Position && obj2.Length == Length;
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
}

public class ScriptErrorInfo : ErrorInfo
{
        /// <summary>
        /// Initializes a new instance of the ScriptErrorInfo class.
        /// </summary>
        /// <param name="position">Error position in expression</param>
        /// <param name="type">Error type</param>
        /// <param name="length">Number of characters in the improper section being reported on</param>
        public ScriptErrorInfo(int position, int length, ErrorType type)
        {
            Position = position;
            Type = type;
            Length = length;
        }

        /// <summary>
        /// Gets an error type
        /// </summary>
        public ErrorType Type { get; private set; }

        /// <summary>
        /// Gets an error message with error position
        /// </summary>
        public override string FullMessage
        {
            get
            {
                // Formats the Message template with the position first and the localized error
                // text second.
                return string.Format(RuntimeStrings.Errors.Message, Position, RuntimeStrings.Errors.GetErrorByName(Type.ToString()));
            }
        }

        /// <summary>
        /// Gets an error message
        /// </summary>
        public override string Message
        {
            get
            {
                return RuntimeStrings.Errors.GetErrorByName(Type.ToString());
            }
        }
        
        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">
        /// <para>Object to compare with current object.</para>
        /// </param>
        /// <returns>
        /// <para><see langword="true"/> if specified object is equal to the current object; otherwise, <see langword="false"/>.</para>
        /// </returns>
        /// <remarks>
        /// <para>ErrorInfo compared with other ScriptErrorInfo, using Type, Position and Length properties.</para>
        /// </remarks>
        public override bool Equals(object obj)
        {
            if (obj is ScriptErrorInfo)
            {
                // Two script errors are equal only when Type, Position and Length all match.
                return ((ScriptErrorInfo)obj).Type == Type && base.Equals(obj);
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
}}
