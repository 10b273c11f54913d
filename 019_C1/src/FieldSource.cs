using System.Collections.Generic;

/// <summary>
/// Items of named fields an expression engine reads: the value of a field of an item, the field names
/// and the number of items.
/// </summary>
internal interface FieldSource
{
    object ReadValue(int index, string fieldName);
    IEnumerable<string> ListFieldNames();
    int CountItems();
}
