/// <summary>
/// What a token does. The lexer registers the operator kinds; the engine makes the others while
/// reading: EndOfInput, ListSeparator, MemberAccess ('.') and CallResult (call applied to the
/// result of an expression).
/// </summary>
internal enum OperatorKind
{
    Add,
    Subtract,
    Multiply,
    Divide,
    Modulus,
    Concat,
    Equal,
    NotEqual,
    GreaterThan,
    LessThan,
    GreaterOrEqual,
    LessOrEqual,
    And,
    Or,
    Not,
    OpenParen,
    CloseParen,
    Operand,
    CallResult,
    EndOfInput,
    ListSeparator,
    MemberAccess,
}

/// <summary>
/// Precedence group of a token: Logical binds loosest, then Comparison, Additive and
/// Multiplicative; Group holds parentheses, separators and end of input; Constant and Field are
/// operands.
/// </summary>
internal enum OperatorGroup
{
    Logical,
    Comparison,
    Additive,
    Multiplicative,
    Group,
    Constant,
    Field,
}

/// <summary>
/// A token read from the expression text: its kind, its group and its value (number, string,
/// date, name, or the operator's key).
/// </summary>
internal class ParsedToken
{
    internal OperatorKind Kind;
    internal OperatorGroup Group;
    internal object Value;

    public ParsedToken(object value, OperatorKind kind, OperatorGroup group)
    {
        this.Value = value;
        this.Kind = kind;
        this.Group = group;
    }
}
