/*
 * Adapts DataSourceEngine to the expression editor's IEngine and IExpressionLexer interfaces. The
 * editor's item list is built on demand from the engine's own items plus the rule engine's field
 * names. Errors and item types are translated between the two libraries' types. The editor is
 * handed a one-row DataTable, while the engine's DataSource is taken from the rule engine's Tag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using C1.CalcEngine;
using C1.ExpressionEditor.Engine;

internal class ExpressionEngineAdapter : DataSourceEngine, C1.ExpressionEditor.Engine.IEngine, IExpressionLexer
{
  private IRuleEngine ruleEngine;
  private DataTable dataTable;
  /// <summary>
  /// Null until LoadItems runs; IExpressionLexer.GetExpressionItems then serves the same list until
  /// LoadItems is called again.
  /// </summary>
  private List<C1.ExpressionEditor.Engine.ExpressionItem> items;
  public ExpressionEngineAdapter(IRuleEngine ruleEngine) => this.ruleEngine = ruleEngine;

  /// <summary>
  /// Created on first read with no columns and one empty row, then reused.
  /// </summary>
  private DataTable SingleRowTable
  {
    get
    {
      if (this.dataTable == null)
      {
        this.dataTable = new DataTable();
        this.dataTable.Rows.Add(this.dataTable.NewRow());
      }
      return this.dataTable;
    }
  }

  /// <summary>
  /// Rebuilds the list from scratch, so calling it again drops earlier items and picks up the
  /// current field names.
  /// </summary>
  public void LoadItems()
  {
    this.items = new List<C1.ExpressionEditor.Engine.ExpressionItem>();
    foreach (C1.CalcEngine.ExpressionItem getExpressionItem in this.GetExpressionItems())
      this.items.Add(this.ToEditorItem(getExpressionItem));
    IEnumerable<string> fieldNames = this.ruleEngine.FieldNames;
    // With no field names the method returns here, so DataSource is left as it was.
    if (fieldNames == null)
      return;
    // Each field name serves as the name, syntax and description of its item.
    foreach (string name in fieldNames)
      this.items.Add(new C1.ExpressionEditor.Engine.ExpressionItem(name, name, name, C1.ExpressionEditor.Engine.ItemType.Field));
    // Assigned last, after the field items exist; the base setter ignores values that are neither
    // null nor a FieldSource.
    this.DataSource = this.ruleEngine.Tag;
  }

  object C1.ExpressionEditor.Engine.IEngine.DataSource
  {
    get => this.SingleRowTable;
    // Assignments from the editor are ignored; the editor always reads back SingleRowTable.
    set
    {
    }
  }

  object C1.ExpressionEditor.Engine.IEngine.ItemContext
  {
    get => (object) this.CurrentIndex;
    // Convert.ToInt32 turns null into 0 and throws for values it cannot convert, such as "abc".
    set => this.CurrentIndex = Convert.ToInt32(value);
  }

  List<C1.ExpressionEditor.Engine.ErrorInfo> C1.ExpressionEditor.Engine.IEngine.GetErrors()
  {
    List<C1.ExpressionEditor.Engine.ErrorInfo> errorInfoList = new List<C1.ExpressionEditor.Engine.ErrorInfo>();
    // Position and length are kept, and every error is reported as ErrorType.Error whatever the
    // engine's error type was.
    foreach (C1.CalcEngine.ErrorInfo error in this.GetErrors())
      errorInfoList.Add((C1.ExpressionEditor.Engine.ErrorInfo) new ScriptErrorInfo(error.Position, error.Length, C1.ExpressionEditor.Engine.ErrorType.Error));
    return errorInfoList;
  }

  List<C1.ExpressionEditor.Engine.ExpressionItem> IExpressionLexer.GetExpressionItems()
  {
    if (this.items == null)
      this.LoadItems();
    return this.items;
  }

  /// <summary>
  /// Converts each argument item to the engine's item type, then registers the function on the base
  /// engine with the same parameter bounds.
  /// </summary>
  void IExpressionLexer.AddFunction(List<C1.ExpressionEditor.Engine.ExpressionItem> argTypes, Func<List<object>, object> func, int paramMin, int paramMax)
  {
    List<C1.CalcEngine.ExpressionItem> argTypes1 = new List<C1.CalcEngine.ExpressionItem>();
    foreach (C1.ExpressionEditor.Engine.ExpressionItem argType in argTypes)
      argTypes1.Add(this.ToEngineItem(argType));
    this.AddFunction(argTypes1, func, paramMin, paramMax);
  }

  /// <summary>
  /// Maps item types member for member by name; any value without a case becomes Unknown.
  /// </summary>
  private C1.ExpressionEditor.Engine.ExpressionItem ToEditorItem(C1.CalcEngine.ExpressionItem item)
  {
    C1.ExpressionEditor.Engine.ItemType itemType;
    switch (item.ItemType)
    {
      case C1.CalcEngine.ItemType.BuiltInFunction:
        itemType = C1.ExpressionEditor.Engine.ItemType.BuiltInFunction;
        break;
      case C1.CalcEngine.ItemType.DataType:
        itemType = C1.ExpressionEditor.Engine.ItemType.DataType;
        break;
      case C1.CalcEngine.ItemType.DataValue:
        itemType = C1.ExpressionEditor.Engine.ItemType.DataValue;
        break;
      case C1.CalcEngine.ItemType.Delimiter:
        itemType = C1.ExpressionEditor.Engine.ItemType.Delimiter;
        break;
      case C1.CalcEngine.ItemType.Field:
        itemType = C1.ExpressionEditor.Engine.ItemType.Field;
        break;
      case C1.CalcEngine.ItemType.Operator:
        itemType = C1.ExpressionEditor.Engine.ItemType.Operator;
        break;
      case C1.CalcEngine.ItemType.Parameter:
        itemType = C1.ExpressionEditor.Engine.ItemType.Parameter;
        break;
      case C1.CalcEngine.ItemType.PrimitiveType:
        itemType = C1.ExpressionEditor.Engine.ItemType.PrimitiveType;
        break;
      case C1.CalcEngine.ItemType.TableName:
        itemType = C1.ExpressionEditor.Engine.ItemType.TableName;
        break;
      default:
        itemType = C1.ExpressionEditor.Engine.ItemType.Unknown;
        break;
    }
    return new C1.ExpressionEditor.Engine.ExpressionItem(item.Name, item.Syntax, item.Description, itemType);
  }

  /// <summary>
  /// Inverse of ToEditorItem, with the same name-for-name mapping and Unknown fallback.
  /// </summary>
  private C1.CalcEngine.ExpressionItem ToEngineItem(C1.ExpressionEditor.Engine.ExpressionItem item)
  {
    C1.CalcEngine.ItemType itemType;
    switch (item.ItemType)
    {
      case C1.ExpressionEditor.Engine.ItemType.BuiltInFunction:
        itemType = C1.CalcEngine.ItemType.BuiltInFunction;
        break;
      case C1.ExpressionEditor.Engine.ItemType.DataType:
        itemType = C1.CalcEngine.ItemType.DataType;
        break;
      case C1.ExpressionEditor.Engine.ItemType.DataValue:
        itemType = C1.CalcEngine.ItemType.DataValue;
        break;
      case C1.ExpressionEditor.Engine.ItemType.Delimiter:
        itemType = C1.CalcEngine.ItemType.Delimiter;
        break;
      case C1.ExpressionEditor.Engine.ItemType.Field:
        itemType = C1.CalcEngine.ItemType.Field;
        break;
      case C1.ExpressionEditor.Engine.ItemType.Operator:
        itemType = C1.CalcEngine.ItemType.Operator;
        break;
      case C1.ExpressionEditor.Engine.ItemType.Parameter:
        itemType = C1.CalcEngine.ItemType.Parameter;
        break;
      case C1.ExpressionEditor.Engine.ItemType.PrimitiveType:
        itemType = C1.CalcEngine.ItemType.PrimitiveType;
        break;
      case C1.ExpressionEditor.Engine.ItemType.TableName:
        itemType = C1.CalcEngine.ItemType.TableName;
        break;
      default:
        itemType = C1.CalcEngine.ItemType.Unknown;
        break;
    }
    return new C1.CalcEngine.ExpressionItem(item.Name, item.Syntax, item.Description, itemType);
  }
}
