namespace C1.ExpressionEditor.Engine
{
    /// <summary>
    /// Kinds of expression errors. Each name is also the name of its message in
    /// RuntimeStrings.Errors (looked up by name); <see cref="Error"/> is the general error of
    /// engines plugged in through IEngine.
    /// </summary>
    public enum ErrorType
    {
        Error,
        CanNotFindFinalBracket,
        CanNotFindFinalDateDelimiter,
        IncorrectDateFormat,
        CanNotFindFinalQuote,
        CanNotFindFinalSquareBracket,
        ExpressionExpected,
        FieldOrVariableDidNotFound,
        IdentifierExpected,
        SyntaxError,
        TooFewParameters,
        TooManyParameters,
        UnbalancedParenthesis,
        UnexpectedError,
        UnexpectedIdentifier,
        ComparisonError,
    }
}
