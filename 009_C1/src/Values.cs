/*
 * Defines how the expression engine treats values: null tests, numeric promotion, arithmetic,
 * comparison and conversion. Arithmetic handles its cases in a fixed order: a null operand, then
 * string joining for Add, then date and time span pairs, then numbers promoted to a common kind.
 * Compare and ChangeType serve the aggregates and CType, and Compare turns every conversion
 * failure into null instead of throwing.
 */
using System;
using System.Globalization;

/// <summary>
/// Value rules of the expression engine: numeric promotion (int, long, decimal, double), date
/// arithmetic, comparison and conversion.
/// </summary>
internal static class Values
{
    /// <summary>
    /// Listed from narrowest to widest; KindOf picks the kind both operands promote to.
    /// </summary>
    private enum NumberKind
    {
        Int,
        Long,
        Decimal,
        Double,
    }

    public static bool IsNull(object value)
    {
        return value == null || value is DBNull;
    }

    public static bool IsNumber(object value)
    {
        // Covers every built-in numeric type, but not char or bool.
        return value is int || value is double || value is decimal || value is long || value is short || value is byte
            || value is float || value is sbyte || value is ushort || value is uint || value is ulong;
    }

    private static bool IsSmallInteger(object value)
    {
        // Types whose values all fit in an int; uint is left out because it can exceed
        // int.MaxValue.
        return value is int || value is short || value is byte || value is sbyte || value is ushort;
    }

    private static NumberKind KindOf(object l, object r)
    {
        // Floating point wins even over decimal, so float plus decimal is computed as double.
        if (l is double || l is float || r is double || r is float)
        {
            return NumberKind.Double;
        }
        if (l is decimal || r is decimal)
        {
            return NumberKind.Decimal;
        }
        // For example, int with short gives Int, while int with uint or long gives Long.
        return IsSmallInteger(l) && IsSmallInteger(r) ? NumberKind.Int : NumberKind.Long;
    }

    /// <summary>A number as it is, any other value converted to a double.</summary>
    public static object ToNumber(object value, CultureInfo culture)
    {
        // Text is parsed with the culture; a bool becomes 1 or 0; a DateTime makes Convert throw
        // InvalidCastException.
        return IsNumber(value) ? value : Convert.ToDouble(value, culture);
    }

    public static bool ToBoolean(object value, CultureInfo culture)
    {
        // Null is false; other values follow Convert.ToBoolean (nonzero numbers are true, text
        // must be "true" or "false").
        return !IsNull(value) && Convert.ToBoolean(value, culture);
    }

    public static string ToText(object value, CultureInfo culture)
    {
        return IsNull(value) ? string.Empty : Convert.ToString(value, culture);
    }

    /// <summary>
    /// +, -, *, / and Mod. Strings added to anything are joined; dates take time spans and give a
    /// time span as their difference; / divides in decimal or double, never in integers.
    /// </summary>
    public static object Arithmetic(OperatorKind op, object l, object r, CultureInfo culture)
    {
        if (IsNull(l) || IsNull(r))
        {
            return null;
        }
        // Checked before dates, so text plus a date joins them as text.
        if (op == OperatorKind.Add && (l is string || r is string))
        {
            return ToText(l, culture) + ToText(r, culture);
        }
        if (l is DateTime || l is TimeSpan || r is DateTime || r is TimeSpan)
        {
            return DateArithmetic(op, l, r);
        }
        l = ToNumber(l, culture);
        r = ToNumber(r, culture);
        NumberKind kind = KindOf(l, r);
        // Integer division is promoted to double, so 7 / 2 gives 3.5; with a decimal operand, 7 /
        // 2m gives 3.5m.
        if (op == OperatorKind.Divide && kind != NumberKind.Decimal)
        {
            kind = NumberKind.Double;
        }
        switch (kind)
        {
            case NumberKind.Double:
                {
                    double a = Convert.ToDouble(l, culture);
                    double b = Convert.ToDouble(r, culture);
                    switch (op)
                    {
                        case OperatorKind.Add: return a + b;
                        case OperatorKind.Subtract: return a - b;
                        case OperatorKind.Multiply: return a * b;
                        // Double division by zero yields infinity or NaN with no exception, while
                        // decimal division by zero throws DivideByZeroException.
                        case OperatorKind.Divide: return a / b;
                        // Every operator other than the four listed falls through to the
                        // remainder.
                        default: return a % b;
                    }
                }
            case NumberKind.Decimal:
                {
                    decimal a = Convert.ToDecimal(l, culture);
                    decimal b = Convert.ToDecimal(r, culture);
                    switch (op)
                    {
                        case OperatorKind.Add: return a + b;
                        case OperatorKind.Subtract: return a - b;
                        case OperatorKind.Multiply: return a * b;
                        case OperatorKind.Divide: return a / b;
                        default: return a % b;
                    }
                }
            default:
                {
                    // A ulong above long.MaxValue makes Convert.ToInt64 throw OverflowException.
                    long a = Convert.ToInt64(l, culture);
                    long b = Convert.ToInt64(r, culture);
                    long result;
                    // checked makes long overflow throw OverflowException instead of wrapping. A
                    // remainder by zero throws DivideByZeroException.
                    checked
                    {
                        switch (op)
                        {
                            case OperatorKind.Add: result = a + b; break;
                            case OperatorKind.Subtract: result = a - b; break;
                            case OperatorKind.Multiply: result = a * b; break;
                            default: result = a % b; break;
                        }
                    }
                    // Two small integers give an int when the result fits; int.MaxValue + 1 comes
                    // back as the long 2147483648.
                    if (kind == NumberKind.Int && result >= int.MinValue && result <= int.MaxValue)
                    {
                        return (int)result;
                    }
                    return result;
                }
        }
    }

    private static object DateArithmetic(OperatorKind op, object l, object r)
    {
        if (op == OperatorKind.Add)
        {
            if (l is DateTime && r is TimeSpan)
            {
                return (DateTime)l + (TimeSpan)r;
            }
            if (l is TimeSpan && r is DateTime)
            {
                return (DateTime)r + (TimeSpan)l;
            }
            if (l is TimeSpan && r is TimeSpan)
            {
                return (TimeSpan)l + (TimeSpan)r;
            }
        }
        else if (op == OperatorKind.Subtract)
        {
            if (l is DateTime && r is DateTime)
            {
                return (DateTime)l - (DateTime)r;
            }
            if (l is DateTime && r is TimeSpan)
            {
                return (DateTime)l - (TimeSpan)r;
            }
            if (l is TimeSpan && r is TimeSpan)
            {
                return (TimeSpan)l - (TimeSpan)r;
            }
        }
        // Any other pairing, such as DateTime + DateTime or a date multiplied, throws with both
        // type names and the operator.
        throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", l.GetType().Name, op, r.GetType().Name));
    }

    /// <summary>
    /// Compares two non-null values: numbers as numbers, strings by the culture's rules, and other
    /// values after converting the right one to the type of the left. Null when they cannot be
    /// compared.
    /// </summary>
    public static int? Compare(object l, object r, CultureInfo culture)
    {
        try
        {
            // If only one side is a number, the other goes through ToNumber. For example, "10"
            // against 9 compares 10.0 with 9 as doubles.
            if (IsNumber(l) || IsNumber(r))
            {
                object a = ToNumber(l, culture);
                object b = ToNumber(r, culture);
                if (KindOf(a, b) == NumberKind.Double)
                {
                    return Convert.ToDouble(a, culture).CompareTo(Convert.ToDouble(b, culture));
                }
                // Decimal holds every long and ulong exactly, so integer comparisons are never
                // rounded.
                return Convert.ToDecimal(a, culture).CompareTo(Convert.ToDecimal(b, culture));
            }
            if (l is string && r is string)
            {
                // Case-sensitive, using the given culture's ordering.
                return string.Compare((string)l, (string)r, false, culture);
            }
            IComparable comparable = l as IComparable;
            if (comparable == null)
            {
                // A value that is not IComparable can only be equal (0) or unordered (null).
                return l.Equals(r) ? 0 : (int?)null;
            }
            // The right value is converted to the left value's type, so a date compared with text
            // parses the text as a date.
            return comparable.CompareTo(ChangeType(r, l.GetType(), culture));
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>Converts a value to the given type; null stays null.</summary>
    public static object ChangeType(object value, Type type, CultureInfo culture)
    {
        // Values that already have the target type are returned unchanged.
        if (IsNull(value) || type.IsInstanceOfType(value))
        {
            return value;
        }
        // A nullable target converts to its underlying type.
        Type underlying = Nullable.GetUnderlyingType(type) ?? type;
        if (underlying.IsEnum)
        {
            // Enum names are matched case-insensitively; numbers become the enum value with that
            // number.
            return value is string ? Enum.Parse(underlying, (string)value, true) : Enum.ToObject(underlying, value);
        }
        return Convert.ChangeType(value, underlying, culture);
    }
}
