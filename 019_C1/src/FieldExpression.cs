/*
 * Expression node for one data field. Evaluate asks the owning engine for the field's value by
 * name. CompareTo orders two nodes by their evaluated values, converting the other value to this
 * one's type when the types differ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C1.CalcEngine.ExpressionEngine;

internal class FieldExpression : IExpression, IComparable<IExpression>
{
  private readonly List<object> args;
  private readonly ExpressionEngine engine;

  internal FieldExpression(ExpressionEngine engine, string fieldName)
  {
    // The token has no value; the field name is kept in args so it can be passed straight to
    // engine.GetValue.
    this.Token = new Token((object) null, TKID.FIELD, TKTYPE.VARIABLE);
    this.args = new List<object>() { (object) fieldName };
    this.engine = engine;
  }

  public Token Token { get; }

  /// <summary>
  /// A field has no child expressions; a new empty list is returned on every read.
  /// </summary>
  public List<IExpression> Expressions => new List<IExpression>();

  public IExpressionEngine Engine => (IExpressionEngine) this.engine;

  public int CompareTo(IExpression other)
  {
    IComparable comparable1 = this.Evaluate() as IComparable;
    IComparable comparable2 = other.Evaluate() as IComparable;
    // Null results sort after values: null versus 3 returns 1, 3 versus null returns -1, and two
    // nulls compare equal.
    if (comparable1 == null && comparable2 == null)
      return 0;
    if (comparable2 == null)
      return -1;
    if (comparable1 == null)
      return 1;
    if (comparable1.GetType() != comparable2.GetType())
    {
      // For 5 against "7", the "7" is converted to int 7 and -1 is returned. If the conversion
      // throws, a Type error is recorded at position 0 and -1 is returned.
      try
      {
        comparable2 = Convert.ChangeType((object) comparable2, comparable1.GetType()) as IComparable;
      }
      catch
      {
        this.engine.AddError(0, 0, C1.CalcEngine.ErrorType.Type);
        return -1;
      }
    }
    return comparable1.CompareTo((object) comparable2);
  }

  public object Evaluate()
  {
    // With no data source nothing is read and no error is recorded.
    if (this.engine.DataSource == null)
      return (object) null;
    if (this.args.FirstOrDefault<object>() != null)
      return this.engine.GetValue((IEnumerable<object>) this.args);
    this.ReportNameErrors();
    return (object) null;
  }

  private void ReportNameErrors()
  {
    string str1 = this.args.FirstOrDefault<object>()?.ToString();
    if (str1 == null)
    {
      this.engine.AddError(0, 0, C1.CalcEngine.ErrorType.Name);
      return;
    }
    int startIndex = 0;
    string expression = this.engine.Expression;
    while ((startIndex = expression.IndexOf(str1, startIndex)) != -1)
    {
      bool flag1 = true;
      bool flag2 = true;
      if (startIndex > 0)
        flag1 = char.IsLetter(expression, startIndex - 1);
      int num = startIndex + str1.Length;
      int length = expression.Length;
      if (num + 1 < length)
        flag2 = char.IsLetter(expression, num);
      if (flag1 & flag2)
      {
        string str2 = str1;
        this.engine.AddError(startIndex, str2.Length, C1.CalcEngine.ErrorType.Name);
      }
      ++startIndex;
    }
  }

  public IExpression Optimize() => (IExpression) this;
}
