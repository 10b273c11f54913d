/*
 * Exposes a RawRecord through the IGeoGeometryRecordData interface. The indexer passes name
 * lookups straight to the record. Fields builds GeoRecordField descriptors, converting each raw
 * field type with GetType. With no record, both members return null.
 */
using C1.FlexMap;
using System.Collections.Generic;
using System.Linq;

internal class GeoGeometryRecordDataAdapter : IGeoGeometryRecordData
{
    /// <summary>
    /// May be null, so both members check it before use.
    /// </summary>
    private readonly RawRecord record;

    public GeoGeometryRecordDataAdapter(RawRecord record)
    {
        this.record = record;
    }

    public object this[string name]
    {
        get
        {
            if (record != null) {
                return record[name];
            }
            return null!;
        }
    }

    public IList<IGeoGeometryRecordField> Fields {
        get
        {
            if (record != null) {
                // A new list is built on every read, so changing the returned list leaves
                // record.Fields untouched.
                return record.Fields.Select(f => {
                    return (IGeoGeometryRecordField)new GeoRecordField(f.Name, GetType(f.Type));
                }).ToList();
            }
            return null!;
        }
    }

    /// <summary>
    /// ft_Date and ft_DateTime both map to DateTime, ft_Real maps to Decimal, and ft_Time is
    /// reported as String. Any unlisted value falls through to String.
    /// </summary>
    private GeoGeometryRecordFieldType GetType(RawFieldType ft) {
        switch (ft) {
            case RawFieldType.ft_Integer:
                return GeoGeometryRecordFieldType.Integer;
            case RawFieldType.ft_Real:
                return GeoGeometryRecordFieldType.Decimal;
            case RawFieldType.ft_Integer64:
                return GeoGeometryRecordFieldType.Long;
            case RawFieldType.ft_Date:
                return GeoGeometryRecordFieldType.DateTime;
            case RawFieldType.ft_Double:
                return GeoGeometryRecordFieldType.Double;
            case RawFieldType.ft_Float:
                return GeoGeometryRecordFieldType.Float;
            case RawFieldType.ft_Boolean:
                return GeoGeometryRecordFieldType.Boolean;
            case RawFieldType.ft_Time:
                return GeoGeometryRecordFieldType.String;
            case RawFieldType.ft_DateTime:
                return GeoGeometryRecordFieldType.DateTime;
            case RawFieldType.ft_String:
                return GeoGeometryRecordFieldType.String;
            default:
                return GeoGeometryRecordFieldType.String;
        }
    }
}
