/// <summary>
/// What a token does. The lexer registers the operator kinds; the engine makes the others while
/// reading: u (end of input), v (list separator), w (member access '.'), r (call applied to the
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
    r,
    u,
    v,
    w,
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
/// A token read from the expression text: a is its kind, b its group, c its value (number, string,
/// date, name, or the operator's key).
/// </summary>
internal class ParsedToken
{
    internal OperatorKind a;
    internal OperatorGroup b;
    internal object c;

    public ParsedToken(object value, OperatorKind kind, OperatorGroup group)
    {
        this.c = value;
        this.a = kind;
        this.b = group;
    }
}
