/*
 * Presents an IEngine and an IExpressionLexer through one object. The properties and the
 * evaluation and error methods pass straight to the engine, while item lists and function
 * registration go to the lexer. The copy constructor reuses the same engine and lexer instances,
 * so its property assignments write the engine's own values back to it, and the copy shares every
 * setting and result with the source.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using C1.ExpressionEditor.Engine;
internal class EngineAdapter
{
public EngineAdapter(IEngine engine, IExpressionLexer lexer)
{
this.engine = engine;
this.lexer = lexer;
}
IEngine engine;
IExpressionLexer lexer;
internal EngineAdapter(EngineAdapter other)
{
engine = other.engine;
lexer = other.lexer;
this.Expression = other.Expression;
this.ItemContext = other.ItemContext;
this.DataSource = other.DataSource;
}
public string Expression
{
get
{
return engine.Expression;
}
set
{
engine.Expression = value;
}
}
public object ItemContext
{
get
{
return engine.ItemContext;
}
set
{
engine.ItemContext = value;
}
}
public bool IsValid
{
get
{
return engine.IsValid;
}
}
public object DataSource
{
get
{
return engine.DataSource;
}
set
{
engine.DataSource = value;
}
}
public CultureInfo Culture
{
get
{
return engine.CultureInfo;
}
set
{
engine.CultureInfo = value;
}
}
public List<ExpressionItem> GetExpressionItems()
{
return lexer.GetExpressionItems();
}
public List<ErrorInfo> GetErrors()
{
return engine.GetErrors();
}
public object Evaluate()
{
return engine.Evaluate();
}
public bool TryEvaluate(out object result)
{
return engine.TryEvaluate(out result);
}
public void AddAlias(string alias, string name)
{
engine.AddAlias(alias, name);
}
/// <summary>
/// The function is called with the evaluated arguments. minArgs and maxArgs are passed on to the
/// lexer with it.
/// </summary>
public void AddFunction(List<ExpressionItem> items, Func<List<object>, object> function, int minArgs, int maxArgs)
{
lexer.AddFunction(items, function, minArgs, maxArgs);
}
}
