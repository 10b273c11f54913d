/*
 * Expression engine whose field identifiers read from a FieldSource. The DataSource setter stores
 * the source and reparses, and ParseIdentifier turns unknown identifiers into FieldExpression
 * nodes. Those nodes call back into GetValue, which reads the named field at CurrentIndex.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using C1.CalcEngine.VBAEngine;
using C1.CalcEngine.ExpressionEngine;

internal class DataSourceEngine : ExpressionEngine, C1.CalcEngine.IEngine
{
  private FieldSource source;

  public DataSourceEngine() => new VBASemanticDictionary().Load(this.Syntax);

  public override object DataSource
  {
    get => (object) this.source;
    set
    {
      // Assigning the same source again skips re-registering and reparsing. Values that are
      // neither null nor a FieldSource are ignored without error.
      if ((object) this.source == value)
        return;
      if (value == null || value is FieldSource)
      {
        this.source = value as FieldSource;
        this.Syntax.RegisterFields();
        if (string.IsNullOrEmpty(this.Expression))
          return;
        this.Parse();
      }
    }
  }

  public override int CurrentIndex { get; set; }

  public override IEnumerable<string> GetFieldNames() => this.source?.ListFieldNames();

  public override int GetItemsCount(IExpression boundToExpression) => this.source.CountItems();

  /// <summary>
  /// Uses only the first argument, cast to string, as the field name; FieldExpression passes a
  /// one-element list holding it.
  /// </summary>
  public override object GetValue(IEnumerable<object> args) => this.source.ReadValue(this.CurrentIndex, ((IEnumerable) args).Cast<string>().First<string>());

  protected override IExpression ParseIdentifier(string id)
  {
    IExpression expression = base.ParseIdentifier(id);
    if (expression == null)
    {
      // Reached only when the base parser returns null. A field node is built only when a source
      // is set and Syntax maps the id to a non-empty field name.
      string fieldName = this.Syntax.GetFieldName(id);
      if (this.DataSource != null && !string.IsNullOrEmpty(fieldName))
        return (IExpression) new FieldExpression(this, fieldName);
    }
    return expression;
  }
}
