/// <summary>Marks the elements that make up the expression editor's panel.</summary>
internal interface IExpressionPanel
{
}
