using System;
using System.Collections.Generic;
using C1.ExpressionEditor.Engine;
using System.ComponentModel;
internal class EditorModel
{
public event PropertyChangedEventHandler PropertyChangedEvent;
protected void RaisePropertyChanged(string propertyName)
{
PropertyChangedEvent?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
public event EventHandler AliasAddedEvent;
protected void RaiseAliasAdded()
{
AliasAddedEvent?.Invoke(this, EventArgs.Empty);
}
public event EventHandler EngineChangedEvent;
protected void RaiseEngineChanged(EventArgs e)
{
EngineChangedEvent?.Invoke(this, e);
}
public event EventHandler FunctionAddedEvent;
protected void RaiseFunctionAdded()
{
FunctionAddedEvent?.Invoke(this, EventArgs.Empty);
}
EngineAdapter adapter;
public EditorModel()
{
ExpressionEngine engine = new ExpressionEngine();
// The lexer is built over the same engine instance, so the function items it reports match what
// that engine evaluates.
ExpressionLexer lexer = new ExpressionLexer(engine);
adapter = new EngineAdapter(engine, lexer);
}
public bool IsValid
{
get
{
return adapter.IsValid;
}
}
public string Expression
{
get
{
return adapter.Expression;
}
set
{
// The change event fires only when the value really differs. For the object properties this is a
// reference comparison.
if (adapter.Expression != value)
{
adapter.Expression = value;
this.RaisePropertyChanged("Expression");
}
}
}
public object ItemContext
{
get
{
return adapter.ItemContext;
}
set
{
// Reference comparison: an equal but distinct object still counts as a change.
if (adapter.ItemContext != value)
{
adapter.ItemContext = value;
this.RaisePropertyChanged("ItemContext");
}
}
}
public object DataSource
{
get
{
return adapter.DataSource;
}
set
{
if (adapter.DataSource != value)
{
adapter.DataSource = value;
this.RaisePropertyChanged("DataSource");
}
}
}
public List<ExpressionItem> GetExpressionItems()
{
return adapter.GetExpressionItems();
}
public List<ErrorInfo> GetErrors()
{
return adapter.GetErrors();
}
public object Evaluate()
{
return adapter.Evaluate();
}
public bool TryEvaluate(out object result)
{
return adapter.TryEvaluate(out result);
}
public void AddAlias(string alias, string name)
{
adapter.AddAlias(alias, name);
// Raised after the engine accepts the alias, so an exception from AddAlias suppresses the event.
this.RaiseAliasAdded();
}
public void AddFunction(ExpressionItem item, Func<List<object>, object> function, int minArgs, int maxArgs)
{
// A single item is wrapped in a one-element list so that both entry points share one registration
// path and raise one event.
this.AddFunctions(new List<ExpressionItem>(1)
{
item
}
, function, minArgs, maxArgs);
}
public void AddFunctions(List<ExpressionItem> items, Func<List<object>, object> function, int minArgs, int maxArgs)
{
adapter.AddFunction(items, function, minArgs, maxArgs);
this.RaiseFunctionAdded();
}
public void SetEngine(IEngine engine, IExpressionLexer lexer)
{
// The initializer reads Expression, ItemContext and DataSource from the old adapter, so it has to
// run before the field is reassigned. Otherwise those values would be lost on the engine switch.
EngineAdapter newAdapter = new EngineAdapter(engine, lexer)
{Expression = this.Expression, ItemContext = this.ItemContext, DataSource = this.DataSource};
adapter = newAdapter;
// Raised only after the new adapter is in place, so handlers already see the new engine.
this.RaiseEngineChanged(EventArgs.Empty);
}
public void SetEngineFrom(EditorModel other)
{
// The new adapter takes the other model's engine and lexer objects themselves, so both models then
// share them and a change made through one shows through the other. The initializer reads this
// model's values before the field is replaced, so it overwrites the copied expression, context and
// data source with this model's own.
EngineAdapter newAdapter = new EngineAdapter(other.Adapter)
{Expression = this.Expression, ItemContext = this.ItemContext, DataSource = this.DataSource};
adapter = newAdapter;
this.RaiseEngineChanged(EventArgs.Empty);
}
public void ResetEngine()
{
ExpressionEngine engine = new ExpressionEngine();
ExpressionLexer lexer = new ExpressionLexer(engine);
this.SetEngine(engine, lexer);
}
internal EngineAdapter Adapter
{
get
{
return adapter;
}
}
}
