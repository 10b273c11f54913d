/*
 * Holds the built-in expression functions. Each one receives the list of argument values and
 * returns a boxed result. The functions lean on Values for null tests, text conversion, arithmetic
 * and comparison, and every conversion uses the invariant culture, so results do not change with
 * the user's locale. Arguments are read by index without a count check, so a call with too few
 * arguments throws ArgumentOutOfRangeException. Null handling differs by group: math, date and
 * aggregate functions give null or skip nulls, while text functions treat a null as empty text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

// The built-in functions the lexer registers with the engine (see ExpressionLexer.Initialize for
// their names and argument counts). Each takes the evaluated arguments.

/// <summary>Math functions. A null argument gives null.</summary>
internal static class MathFunction
{
    /// <summary>
    /// One shared generator. Rand and RandBetween lock on it because Random is not safe for
    /// concurrent calls.
    /// </summary>
    private static readonly Random random = new Random();
    private static readonly CultureInfo culture = CultureInfo.InvariantCulture;

    /// <summary>
    /// True if any argument is null or DBNull.
    /// </summary>
    private static bool HasNull(List<object> args)
    {
        return args.Exists(Values.IsNull);
    }

    private static double D(object value)
    {
        return Convert.ToDouble(value, culture);
    }

    /// <summary>
    /// Reads only the first argument and always returns a boxed double.
    /// </summary>
    private static object Apply(List<object> args, Func<double, double> function)
    {
        return HasNull(args) ? null : (object)function(D(args[0]));
    }

    /// <summary>
    /// Keeps decimal, int and long results in their own type; any other value, such as a short or a
    /// numeric string, comes back as a double. Math.Abs(int.MinValue) throws OverflowException.
    /// </summary>
    public static object Abs(List<object> args)
    {
        if (HasNull(args)) return null;
        object value = args[0];
        if (value is decimal) return Math.Abs((decimal)value);
        if (value is int) return Math.Abs((int)value);
        if (value is long) return Math.Abs((long)value);
        return Math.Abs(D(value));
    }

    public static object Acos(List<object> args) { return Apply(args, Math.Acos); }
    public static object Asin(List<object> args) { return Apply(args, Math.Asin); }
    public static object Atan(List<object> args) { return Apply(args, Math.Atan); }
    public static object Cos(List<object> args) { return Apply(args, Math.Cos); }
    public static object Cosh(List<object> args) { return Apply(args, Math.Cosh); }
    public static object Exp(List<object> args) { return Apply(args, Math.Exp); }
    public static object Log10(List<object> args) { return Apply(args, Math.Log10); }
    public static object Sin(List<object> args) { return Apply(args, Math.Sin); }
    public static object Sinh(List<object> args) { return Apply(args, Math.Sinh); }
    public static object Sqrt(List<object> args) { return Apply(args, Math.Sqrt); }
    public static object Tan(List<object> args) { return Apply(args, Math.Tan); }
    public static object Tanh(List<object> args) { return Apply(args, Math.Tanh); }

    public static object Atan2(List<object> args)
    {
        return HasNull(args) ? null : (object)Math.Atan2(D(args[0]), D(args[1]));
    }

    public static object Ceiling(List<object> args)
    {
        if (HasNull(args)) return null;
        // Decimal input stays decimal, so no precision is lost. The cast to object lets the two
        // branches of different types form one expression.
        return args[0] is decimal ? Math.Ceiling((decimal)args[0]) : (object)Math.Ceiling(D(args[0]));
    }

    public static object Floor(List<object> args)
    {
        if (HasNull(args)) return null;
        return args[0] is decimal ? Math.Floor((decimal)args[0]) : (object)Math.Floor(D(args[0]));
    }

    /// <summary>Log(number) is the natural logarithm, Log(number, base) the logarithm to base.</summary>
    public static object Log(List<object> args)
    {
        if (HasNull(args)) return null;
        // Math.Log(value, base) is used. For example, Log(8, 2) gives 3.
        return args.Count > 1 ? Math.Log(D(args[0]), D(args[1])) : Math.Log(D(args[0]));
    }

    public static object Pow(List<object> args)
    {
        return HasNull(args) ? null : (object)Math.Pow(D(args[0]), D(args[1]));
    }

    public static object Rand(List<object> args)
    {
        lock (random)
        {
            return random.NextDouble();
        }
    }

    /// <summary>A random whole number from min to max, both included.</summary>
    public static object RandBetween(List<object> args)
    {
        if (HasNull(args)) return null;
        int min = Convert.ToInt32(args[0], culture);
        int max = Convert.ToInt32(args[1], culture);
        lock (random)
        {
            // Random.Next excludes its upper bound, hence max + 1. For example, 1 and 6 give 1
            // through 6. If min is greater than max, Random.Next throws
            // ArgumentOutOfRangeException.
            return random.Next(min, max + 1);
        }
    }

    /// <summary>Rounds half away from zero to the given number of decimal places.</summary>
    public static object Round(List<object> args)
    {
        if (HasNull(args)) return null;
        int digits = Convert.ToInt32(args[1], culture);
        // With AwayFromZero, 2.5 rounds to 3 and -2.5 to -3, not to the even neighbour. Digits
        // must be 0 to 28 for decimal and 0 to 15 for double, or Math.Round throws.
        if (args[0] is decimal) return Math.Round((decimal)args[0], digits, MidpointRounding.AwayFromZero);
        return Math.Round(D(args[0]), digits, MidpointRounding.AwayFromZero);
    }

    public static object Sign(List<object> args)
    {
        if (HasNull(args)) return null;
        // Returns an int of -1, 0 or 1. Math.Sign throws ArithmeticException for a NaN double.
        return args[0] is decimal ? Math.Sign((decimal)args[0]) : Math.Sign(D(args[0]));
    }
}

/// <summary>
/// Text functions. Mid and InStr count characters from 1 (InStr gives 0 when the text is not
/// found); Insert and Remove count from 0. A null text counts as empty.
/// </summary>
internal static class TextFunction
{
    private static readonly CultureInfo culture = CultureInfo.InvariantCulture;

    /// <summary>
    /// Null or DBNull becomes the empty string, which is how a null text counts as empty.
    /// </summary>
    private static string S(object value)
    {
        return Values.ToText(value, culture);
    }

    private static int I(object value)
    {
        // Convert.ToInt32 rounds a fractional double to the nearest even integer (2.5 gives 2),
        // and turns null into 0.
        return Convert.ToInt32(value, culture);
    }

    public static object Asc(List<object> args)
    {
        string text = S(args[0]);
        // The UTF-16 code of the first character; empty text gives 0.
        return text.Length == 0 ? 0 : (int)text[0];
    }

    public static object Chr(List<object> args)
    {
        // The integer is cast to a 16-bit char, so values outside 0 to 65535 wrap around.
        return ((char)I(args[0])).ToString();
    }

    public static object Concat(List<object> args)
    {
        StringBuilder text = new StringBuilder();
        foreach (object arg in args)
        {
            // Null arguments add nothing to the result.
            text.Append(S(arg));
        }
        return text.ToString();
    }

    public static object Contains(List<object> args)
    {
        // Ordinal and case-sensitive. Empty search text is always found, so it gives true.
        return S(args[0]).IndexOf(S(args[1]), StringComparison.Ordinal) >= 0;
    }

    public static object EndsWith(List<object> args)
    {
        return S(args[0]).EndsWith(S(args[1]), StringComparison.Ordinal);
    }

    public static object StartsWith(List<object> args)
    {
        return S(args[0]).StartsWith(S(args[1]), StringComparison.Ordinal);
    }

    /// <summary>InStr(text, value[, start]): 1-based position of value at or after start, else 0.</summary>
    public static object InStr(List<object> args)
    {
        string text = S(args[0]);
        int start = args.Count > 2 ? I(args[2]) : 1;
        // A start one past the end is still allowed. For "abc", start 4 searches from index 3,
        // where only empty search text is found (giving 4). Any start outside that range gives 0.
        if (start < 1 || start > text.Length + 1)
        {
            return 0;
        }
        // IndexOf returns -1 when there is no match, so adding 1 gives 0. For example,
        // InStr("banana", "an", 3) searches from index 2, finds 3 and returns 4.
        return text.IndexOf(S(args[1]), start - 1, StringComparison.Ordinal) + 1;
    }

    public static object Insert(List<object> args)
    {
        // The 0-based position must lie within the text, or String.Insert throws
        // ArgumentOutOfRangeException.
        return S(args[0]).Insert(I(args[1]), S(args[2]));
    }

    public static object LCase(List<object> args)
    {
        // Invariant-culture casing, so the result does not depend on the user's locale.
        return S(args[0]).ToLower(culture);
    }

    public static object UCase(List<object> args)
    {
        return S(args[0]).ToUpper(culture);
    }

    public static object Len(List<object> args)
    {
        return S(args[0]).Length;
    }

    /// <summary>LSet(text, length[, char]): text left-aligned in length characters.</summary>
    public static object LSet(List<object> args)
    {
        string text = S(args[0]);
        int length = I(args[1]);
        // Longer text is cut to its first length characters. For example, LSet("abcdef", 3) gives
        // "abc" and LSet("ab", 4, "*") gives "ab**". A negative length makes Substring throw.
        return text.Length >= length ? text.Substring(0, length) : text.PadRight(length, PadChar(args));
    }

    /// <summary>RSet(text, length[, char]): text right-aligned in length characters.</summary>
    public static object RSet(List<object> args)
    {
        string text = S(args[0]);
        int length = I(args[1]);
        // Truncation also keeps the leftmost characters: RSet("abcdef", 3) gives "abc", while
        // RSet("ab", 4) gives "  ab".
        return text.Length >= length ? text.Substring(0, length) : text.PadLeft(length, PadChar(args));
    }

    private static char PadChar(List<object> args)
    {
        string pad = args.Count > 2 ? S(args[2]) : string.Empty;
        // Only the first character of the pad text is used; a missing or empty pad gives a space.
        return pad.Length > 0 ? pad[0] : ' ';
    }

    /// <summary>Mid(text, start[, length]): the part of text from the 1-based start.</summary>
    public static object Mid(List<object> args)
    {
        string text = S(args[0]);
        // A start below 1 is treated as 1, then made 0-based. For example, Mid("hello", 2, 3)
        // gives start 1 and length min(3, 4) = 3, so "ell".
        int start = Math.Max(I(args[1]), 1) - 1;
        if (start >= text.Length)
        {
            return string.Empty;
        }
        int length = args.Count > 2 ? Math.Min(I(args[2]), text.Length - start) : text.Length - start;
        // A negative length is clamped to 0, giving empty text rather than an exception.
        return text.Substring(start, Math.Max(length, 0));
    }

    public static object Remove(List<object> args)
    {
        string text = S(args[0]);
        // With two arguments, everything from the 0-based index onward is removed; with three,
        // only that many characters.
        return args.Count > 2 ? text.Remove(I(args[1]), I(args[2])) : text.Remove(I(args[1]));
    }

    public static object Replace(List<object> args)
    {
        // String.Replace throws ArgumentException when the search text is empty.
        return S(args[0]).Replace(S(args[1]), S(args[2]));
    }

    public static object StrReverse(List<object> args)
    {
        // Reverses the text one UTF-16 character at a time.
        char[] chars = S(args[0]).ToCharArray();
        Array.Reverse(chars);
        return new string(chars);
    }

    public static object Trim(List<object> args)
    {
        return S(args[0]).Trim();
    }
}

/// <summary>Logical functions.</summary>
internal static class LogicalFunction
{
    /// <summary>Iif(condition, resultTrue, resultFalse).</summary>
    public static object Iif(List<object> args)
    {
        // Both results are evaluated before the call, so Iif only picks between them. A null or
        // DBNull condition picks the false result.
        return Values.ToBoolean(args[0], CultureInfo.InvariantCulture) ? args[1] : args[2];
    }

    public static object IsNull(List<object> args)
    {
        // DBNull counts as null as well as null.
        return Values.IsNull(args[0]);
    }
}

/// <summary>
/// Date functions. DateDiff*(date1, date2) give the whole units from date1 to date2 (DateDiffDay
/// counts the day boundaries passed).
/// </summary>
internal static class DateTimeFunction
{
    private static readonly CultureInfo culture = CultureInfo.InvariantCulture;

    private static DateTime T(object value)
    {
        // Text is parsed with invariant-culture date formats.
        return Convert.ToDateTime(value, culture);
    }

    private static double D(object value)
    {
        return Convert.ToDouble(value, culture);
    }

    /// <summary>
    /// Subtracts the first date from the second, so an earlier second date gives a negative count.
    /// The long cast truncates toward zero: 10:00 to 12:59 is 2.98 hours, giving 2.
    /// </summary>
    private static object Diff(List<object> args, Func<TimeSpan, double> units)
    {
        if (args.Exists(Values.IsNull)) return null;
        return (long)units(T(args[1]) - T(args[0]));
    }

    /// <summary>
    /// The amount is passed unconverted so each caller picks its own numeric conversion.
    /// </summary>
    private static object Add(List<object> args, Func<DateTime, object, DateTime> add)
    {
        if (args.Exists(Values.IsNull)) return null;
        return add(T(args[0]), args[1]);
    }

    private static object Part(List<object> args, Func<DateTime, object> part)
    {
        // Only the first argument is checked for null.
        return Values.IsNull(args[0]) ? null : part(T(args[0]));
    }

    /// <summary>
    /// Local time, as is Today; UtcNow gives universal time.
    /// </summary>
    public static object Now(List<object> args) { return DateTime.Now; }
    public static object Today(List<object> args) { return DateTime.Today; }
    public static object UtcNow(List<object> args) { return DateTime.UtcNow; }

    /// <summary>
    /// Fractional amounts are allowed; AddDays(d, 1.5) adds 36 hours.
    /// </summary>
    public static object AddDays(List<object> args) { return Add(args, (d, n) => d.AddDays(D(n))); }
    public static object AddHours(List<object> args) { return Add(args, (d, n) => d.AddHours(D(n))); }
    public static object AddMilliSeconds(List<object> args) { return Add(args, (d, n) => d.AddMilliseconds(D(n))); }
    public static object AddMinutes(List<object> args) { return Add(args, (d, n) => d.AddMinutes(D(n))); }
    /// <summary>
    /// Months and years must be whole numbers; Convert.ToInt32 rounds 1.5 to 2. AddMonths clamps
    /// the day to the end of the target month.
    /// </summary>
    public static object AddMonths(List<object> args) { return Add(args, (d, n) => d.AddMonths(Convert.ToInt32(n, culture))); }
    public static object AddSeconds(List<object> args) { return Add(args, (d, n) => d.AddSeconds(D(n))); }
    public static object AddTicks(List<object> args) { return Add(args, (d, n) => d.AddTicks(Convert.ToInt64(n, culture))); }
    public static object AddYears(List<object> args) { return Add(args, (d, n) => d.AddYears(Convert.ToInt32(n, culture))); }

    /// <summary>AddTimeSpan(date, timespan): a TimeSpan, or a number of days.</summary>
    public static object AddTimeSpan(List<object> args)
    {
        // A plain number is taken as days, so 0.5 adds 12 hours.
        return Add(args, (d, n) => d.Add(n is TimeSpan ? (TimeSpan)n : TimeSpan.FromDays(D(n))));
    }

    public static object DateDiffDay(List<object> args)
    {
        if (args.Exists(Values.IsNull)) return null;
        // Times are dropped before subtracting, so 23:59 to 00:01 the next day counts as 1 day.
        return (long)(T(args[1]).Date - T(args[0]).Date).TotalDays;
    }

    public static object DateDiffHour(List<object> args) { return Diff(args, s => s.TotalHours); }
    public static object DateDiffMilliSecond(List<object> args) { return Diff(args, s => s.TotalMilliseconds); }
    public static object DateDiffMinute(List<object> args) { return Diff(args, s => s.TotalMinutes); }
    public static object DateDiffSecond(List<object> args) { return Diff(args, s => s.TotalSeconds); }
    /// <summary>
    /// Ticks is already a whole count, so nothing is truncated.
    /// </summary>
    public static object DateDiffTick(List<object> args) { return Diff(args, s => s.Ticks); }

    public static object GetDate(List<object> args) { return Part(args, d => d.Date); }
    public static object GetDay(List<object> args) { return Part(args, d => d.Day); }
    /// <summary>
    /// Sunday is 0 and Saturday is 6.
    /// </summary>
    public static object GetDayOfWeek(List<object> args) { return Part(args, d => (int)d.DayOfWeek); }
    public static object GetDayOfYear(List<object> args) { return Part(args, d => d.DayOfYear); }
    public static object GetHour(List<object> args) { return Part(args, d => d.Hour); }
    public static object GetMilliSecond(List<object> args) { return Part(args, d => d.Millisecond); }
    public static object GetMinute(List<object> args) { return Part(args, d => d.Minute); }
    public static object GetMonth(List<object> args) { return Part(args, d => d.Month); }
    public static object GetSecond(List<object> args) { return Part(args, d => d.Second); }
    public static object GetTimeOfDay(List<object> args) { return Part(args, d => d.TimeOfDay); }
    public static object GetYear(List<object> args) { return Part(args, d => d.Year); }
}

/// <summary>
/// Aggregates over their arguments; an argument that is a list (any IEnumerable but a string)
/// counts as its items. Null values are skipped, except by First and Last.
/// </summary>
internal static class AggregateFunction
{
    private static readonly CultureInfo culture = CultureInfo.InvariantCulture;

    /// <summary>
    /// Flattens only one level: a list found inside a list is kept as a single item. Strings stay
    /// whole values even though they are enumerable.
    /// </summary>
    private static List<object> Items(List<object> args, bool skipNull)
    {
        List<object> items = new List<object>();
        foreach (object arg in args)
        {
            IEnumerable list = arg as IEnumerable;
            if (list != null && !(arg is string))
            {
                foreach (object item in list)
                {
                    items.Add(item);
                }
            }
            else
            {
                items.Add(arg);
            }
        }
        if (skipNull)
        {
            // Runs after flattening, so nulls inside lists are dropped too.
            items.RemoveAll(Values.IsNull);
        }
        return items;
    }

    public static object Sum(List<object> args)
    {
        // Starts as an int 0. Values.Arithmetic widens the sum to long, decimal or double as items
        // require. Non-numeric items go through ToNumber, so "2.5" adds 2.5 and other text throws
        // FormatException. With no items the sum is 0.
        object sum = 0;
        foreach (object item in Items(args, true))
        {
            sum = Values.Arithmetic(OperatorKind.Add, sum, Values.ToNumber(item, culture), culture);
        }
        return sum;
    }

    public static object Average(List<object> args)
    {
        int count = Items(args, true).Count;
        // Sum is divided by the non-null count; Divide never stays integral. For example,
        // Average(1, 2, null, 3) gives 6 / 3 = 2.0 as a double. Decimal items give a decimal
        // result.
        return count == 0 ? null : Values.Arithmetic(OperatorKind.Divide, Sum(args), count, culture);
    }

    public static object Count(List<object> args)
    {
        return Items(args, true).Count;
    }

    public static object First(List<object> args)
    {
        List<object> items = Items(args, false);
        // Nulls are kept here, so a leading null is returned even if later items have values.
        return items.Count == 0 ? null : items[0];
    }

    public static object Last(List<object> args)
    {
        List<object> items = Items(args, false);
        return items.Count == 0 ? null : items[items.Count - 1];
    }

    public static object Max(List<object> args)
    {
        return Extreme(args, 1);
    }

    public static object Min(List<object> args)
    {
        return Extreme(args, -1);
    }

    /// <summary>
    /// sign is 1 for Max and -1 for Min; an item replaces best only when its comparison times sign
    /// is positive, so ties keep the earliest item. For example, Max(3, 7, 5): 7 beats 3, then 5
    /// compares -1 against 7 and is skipped.
    /// </summary>
    private static object Extreme(List<object> args, int sign)
    {
        object best = null;
        foreach (object item in Items(args, true))
        {
            if (best == null)
            {
                best = item;
                continue;
            }
            int? result = Values.Compare(item, best, culture);
            if (result == null)
            {
                // Values that Values.Compare cannot order, such as a date against unparsable text,
                // stop the aggregate.
                throw new InvalidOperationException(C1.ExpressionEditor.Localization.RuntimeStrings.Errors.ComparisonError);
            }
            if (result.Value * sign > 0)
            {
                best = item;
            }
        }
        return best;
    }
}

/// <summary>Conversions, with the invariant culture's formats.</summary>
internal static class ConvertFunction
{
    private static readonly CultureInfo culture = CultureInfo.InvariantCulture;

    /// <summary>
    /// Names are matched case-insensitively. CType checks this table first, then falls back to
    /// runtime type lookup.
    /// </summary>
    private static readonly Dictionary<string, Type> typeNames = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
    {
        { "bool", typeof(bool) }, { "boolean", typeof(bool) }, { "byte", typeof(byte) }, { "sbyte", typeof(sbyte) },
        { "char", typeof(char) }, { "date", typeof(DateTime) }, { "datetime", typeof(DateTime) },
        { "decimal", typeof(decimal) }, { "double", typeof(double) }, { "single", typeof(float) }, { "float", typeof(float) },
        { "short", typeof(short) }, { "int16", typeof(short) }, { "integer", typeof(int) }, { "int", typeof(int) },
        { "int32", typeof(int) }, { "long", typeof(long) }, { "int64", typeof(long) }, { "object", typeof(object) },
        { "string", typeof(string) }, { "ushort", typeof(ushort) }, { "uint16", typeof(ushort) }, { "uinteger", typeof(uint) },
        { "uint", typeof(uint) }, { "uint32", typeof(uint) }, { "ulong", typeof(ulong) }, { "uint64", typeof(ulong) },
        { "timespan", typeof(TimeSpan) },
    };

    /// <summary>
    /// Convert.ToBoolean and the numeric conversions turn null into false or 0. Strings must parse
    /// under invariant-culture rules or FormatException is thrown.
    /// </summary>
    public static object CBool(List<object> args) { return Convert.ToBoolean(args[0], culture); }
    public static object CByte(List<object> args) { return Convert.ToByte(args[0], culture); }
    public static object CDate(List<object> args) { return Convert.ToDateTime(args[0], culture); }
    public static object CDbl(List<object> args) { return Convert.ToDouble(args[0], culture); }
    public static object CDec(List<object> args) { return Convert.ToDecimal(args[0], culture); }
    /// <summary>
    /// Fractional doubles round to the nearest even integer: 2.5 gives 2 and 3.5 gives 4.
    /// Out-of-range values throw OverflowException.
    /// </summary>
    public static object CInt(List<object> args) { return Convert.ToInt32(args[0], culture); }
    public static object CLng(List<object> args) { return Convert.ToInt64(args[0], culture); }
    public static object CObj(List<object> args) { return args[0]; }
    public static object CSByte(List<object> args) { return Convert.ToSByte(args[0], culture); }
    public static object CShort(List<object> args) { return Convert.ToInt16(args[0], culture); }
    public static object CSng(List<object> args) { return Convert.ToSingle(args[0], culture); }
    /// <summary>
    /// Null or DBNull gives the empty string.
    /// </summary>
    public static object CStr(List<object> args) { return Values.ToText(args[0], culture); }
    public static object CUInt(List<object> args) { return Convert.ToUInt32(args[0], culture); }
    public static object CULong(List<object> args) { return Convert.ToUInt64(args[0], culture); }
    public static object CUShort(List<object> args) { return Convert.ToUInt16(args[0], culture); }

    /// <summary>CChar(text): the first character of the text.</summary>
    public static object CChar(List<object> args)
    {
        string text = args[0] as string;
        // Empty text falls through to Convert.ToChar, which throws FormatException. A number is
        // taken as a character code.
        return text != null && text.Length > 0 ? text[0] : Convert.ToChar(args[0], culture);
    }

    /// <summary>CType(value, "type"): a type name such as Integer, Double, System.DateTime.</summary>
    public static object CType(List<object> args)
    {
        string name = Values.ToText(args[1], culture).Trim();
        Type type;
        if (!typeNames.TryGetValue(name, out type))
        {
            // Case-insensitive lookup that returns null instead of throwing. Retrying with the
            // "System." prefix lets a short name such as Guid resolve. Names that are not
            // assembly-qualified only resolve in the calling assembly and the core library.
            type = Type.GetType(name, false, true) ?? Type.GetType("System." + name, false, true);
        }
        if (type == null)
        {
            throw new InvalidCastException(name);
        }
        // TimeSpan does not implement IConvertible, so text is parsed directly instead of going
        // through Convert.ChangeType.
        if (type == typeof(TimeSpan) && args[0] is string)
        {
            return TimeSpan.Parse((string)args[0], culture);
        }
        return Values.ChangeType(args[0], type, culture);
    }
}
