/// <summary>
/// Links an owning IRuleEngine to an expression engine and lexer; ShowEditor returns edited text
/// through ref.
/// </summary>
internal interface IRuleHolder
{
    IRuleEngine Owner { get; }
    bool IsRightToLeft { get; set; }
    void Reload();
    C1.ExpressionEditor.Engine.IEngine Engine { get; }
    C1.ExpressionEditor.Engine.IExpressionLexer Lexer { get; }
    System.Windows.Forms.DialogResult ShowEditor(ref string expr);
}
