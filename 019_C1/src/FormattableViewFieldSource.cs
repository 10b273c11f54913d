/*
 * Field source over an IFormattableView that adds one virtual field. Reads of the virtual name are
 * served from the target field, and the virtual name is appended to the view's field list.
 */
using System.Collections.Generic;
using C1.Win.CoditionalFormatting;

internal class FormattableViewFieldSource : FieldSource
{
  private IFormattableView view;
  private string targetFieldName;
  private string virtualFieldName;

  public string TargetFieldName
  {
    get => this.targetFieldName;
    set => this.targetFieldName = value;
  }

  public string VirtualFieldName
  {
    get => this.virtualFieldName;
    set => this.virtualFieldName = value;
  }

  public FormattableViewFieldSource(IFormattableView view) => this.view = view;

  public object ReadValue(int index, string fieldName) => !(fieldName == this.VirtualFieldName) ? this.view.GetValue(index, fieldName) : this.view.GetValue(index, this.TargetFieldName);

  public IEnumerable<string> ListFieldNames()
  {
    IEnumerable<string> fieldNames = this.view.GetFieldNames();
    // Copies the view's names into a new list, so the append leaves the view's collection
    // untouched. A null result becomes an empty list, and the virtual name is added even if it is
    // null.
    List<string> stringList = fieldNames != null ? new List<string>(fieldNames) : new List<string>();
    stringList.Add(this.VirtualFieldName);
    return (IEnumerable<string>) stringList;
  }

  public int CountItems() => this.view.GetItemCount();
}
