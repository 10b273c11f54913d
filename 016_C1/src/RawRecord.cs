using System.Collections.Generic;

/// <summary>
/// One row of a dBASE (.dbf) attribute table: its values by field name and the table's fields.
/// </summary>
internal class RawRecord
{
    private readonly Dictionary<string, object> values = new Dictionary<string, object>();

    public RawRecord(IList<RawField> fields)
    {
        Fields = fields;
    }

    public IList<RawField> Fields { get; }

    /// <summary>A name the row has no value for reads as null.</summary>
    public object this[string name]
    {
        get { return values.TryGetValue(name, out var value) ? value : null; }
        set { values[name] = value; }
    }
}

/// <summary>A column of a dBASE table.</summary>
internal class RawField
{
    public RawField(string name, RawFieldType type)
    {
        Name = name;
        Type = type;
    }

    public string Name { get; }
    public RawFieldType Type { get; }
}

/// <summary>The storage types of dBASE columns.</summary>
internal enum RawFieldType
{
    ft_String,
    ft_Integer,
    ft_Real,
    ft_Integer64,
    ft_Date,
    ft_Double,
    ft_Float,
    ft_Boolean,
    ft_Time,
    ft_DateTime
}
