// Stand-in for the C1.DataCollection library the data filter builds on: a data collection over a list
// (IDataCollection<T>) that filters its items by a filter expression tree (conditions on item
// properties combined with And/Or), the filter operations, C1FilterDataCollection<T> (an in-memory
// filtered view of any enumerable, bindable to grids) and AsDataCollection for binding-list views and
// data tables (see BindingList/). Written from the parts' callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using C1.DataCollection.BindingList;

namespace C1.DataCollection
{
    public enum FilterOperation
    {
        Equal, NotEqual, GreaterThan, GreaterThanOrEqual, LessThan, LessThanOrEqual,
        EqualText, NotEqualText, Contains, StartsWith, EndsWith, IsOneOf
    }

    public enum FilterCombination { And, Or }

    /// <summary>A filter condition tree evaluated against items.</summary>
    public abstract class FilterExpression
    {
        public abstract bool Matches(object item);
    }

    /// <summary>One condition: the value of the item's property (a dotted path) compared by an operation.</summary>
    public class FilterOperationExpression : FilterExpression
    {
        public FilterOperationExpression(string propertyPath, FilterOperation operation, object value)
        {
            PropertyPath = propertyPath;
            FilterOperation = operation;
            Value = value;
        }

        public string PropertyPath { get; }
        public FilterOperation FilterOperation { get; }
        public object Value { get; }

        public override bool Matches(object item) => Evaluate(GetValue(item, PropertyPath), FilterOperation, Value);

        /// <summary>The value at a dotted property path of an item (null when a step is missing).</summary>
        public static object GetValue(object item, string path)
        {
            foreach (var name in (path ?? "").Split('.'))
            {
                if (item == null) return null;
                var pd = TypeDescriptor.GetProperties(item)[name];
                if (pd == null) return null;
                item = pd.GetValue(item);
            }
            return item is DBNull ? null : item;
        }

        static bool Evaluate(object v, FilterOperation op, object value)
        {
            if (value is DBNull) value = null;
            switch (op)
            {
                case FilterOperation.Equal: return Compare(v, value) == 0;
                case FilterOperation.NotEqual: return Compare(v, value) != 0;
                case FilterOperation.GreaterThan: return v != null && value != null && Compare(v, value) > 0;
                case FilterOperation.GreaterThanOrEqual: return v != null && value != null && Compare(v, value) >= 0;
                case FilterOperation.LessThan: return v != null && value != null && Compare(v, value) < 0;
                case FilterOperation.LessThanOrEqual: return v != null && value != null && Compare(v, value) <= 0;
                case FilterOperation.IsOneOf: return Items(value).Any(x => Compare(v, x) == 0 || string.Equals(Text(v), Text(x), StringComparison.CurrentCultureIgnoreCase));
            }
            string s = Text(v), t = Text(value);
            switch (op)
            {
                case FilterOperation.EqualText: return string.Equals(s, t, StringComparison.CurrentCultureIgnoreCase);
                case FilterOperation.NotEqualText: return !string.Equals(s, t, StringComparison.CurrentCultureIgnoreCase);
                case FilterOperation.Contains: return s.IndexOf(t, StringComparison.CurrentCultureIgnoreCase) >= 0;
                case FilterOperation.StartsWith: return s.StartsWith(t, StringComparison.CurrentCultureIgnoreCase);
                default: return s.EndsWith(t, StringComparison.CurrentCultureIgnoreCase);
            }
        }

        static string Text(object v) => Convert.ToString(v, CultureInfo.CurrentCulture) ?? "";

        /// <summary>The values of an IsOneOf condition: a list, or a comma-separated text.</summary>
        internal static IEnumerable<object> Items(object value)
        {
            if (value is string s) return s.Split(',').Select(x => (object)x.Trim());
            if (value is IEnumerable e) return e.Cast<object>();
            return value == null ? Enumerable.Empty<object>() : new[] { value };
        }

        /// <summary>Compares two values, numbers as numbers whatever their types, others after converting
        /// the second to the first's type.</summary>
        internal static int Compare(object a, object b)
        {
            if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
            if (IsNumber(a) && IsNumber(b)) return Convert.ToDecimal(a).CompareTo(Convert.ToDecimal(b));
            if (a.GetType() != b.GetType())
            {
                try { b = Convert.ChangeType(b, a.GetType(), CultureInfo.CurrentCulture); }
                catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException)
                {
                    return string.Compare(Text(a), Text(b), StringComparison.CurrentCultureIgnoreCase);
                }
            }
            return a is IComparable c ? c.CompareTo(b) : (Equals(a, b) ? 0 : 1);
        }

        static bool IsNumber(object o)
        {
            switch (Type.GetTypeCode(o.GetType()))
            {
                case TypeCode.SByte: case TypeCode.Byte: case TypeCode.Int16: case TypeCode.UInt16: case TypeCode.Int32:
                case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64: case TypeCode.Single: case TypeCode.Double:
                case TypeCode.Decimal: return true;
            }
            return false;
        }
    }

    /// <summary>Conditions combined with And or Or (an empty And matches everything).</summary>
    public class FilterCombinationExpression : FilterExpression
    {
        public FilterCombinationExpression(FilterCombination combination, IEnumerable<FilterExpression> expressions)
        {
            FilterCombination = combination;
            Expressions = expressions.ToList();
        }

        public FilterCombination FilterCombination { get; }
        public IList<FilterExpression> Expressions { get; }

        public override bool Matches(object item) => FilterCombination == FilterCombination.And
            ? Expressions.All(e => e.Matches(item)) : Expressions.Any(e => e.Matches(item));
    }

    /// <summary>A list of items that can be filtered.</summary>
    public interface IDataCollection<out T> : IReadOnlyList<T>
    {
        FilterExpression GetFilterExpression();
        bool CanFilter(FilterExpression expression);
        Task FilterAsync(FilterExpression expression);
        Task RemoveFilterAsync();
        Type GetItemType();
        void AttachFilterChanged(EventHandler handler);
        void DetachFilterChanged(EventHandler handler);
    }

    /// <summary>The items of a source enumerable that pass the filter, as a binding list (grids bound to it
    /// follow the filter).</summary>
    public class C1FilterDataCollection<T> : System.ComponentModel.BindingList<T>, IDataCollection<T>
    {
        readonly List<T> _source;
        FilterExpression _filter;
        event EventHandler FilterChanged;

        public C1FilterDataCollection(IEnumerable source)
        {
            _source = source.Cast<T>().ToList();
            Refill();
        }

        public FilterExpression GetFilterExpression() => _filter;

        public bool CanFilter(FilterExpression expression) => expression != null;

        public Task FilterAsync(FilterExpression expression)
        {
            _filter = expression;
            Refill();
            return Task.FromResult(0);
        }

        public Task RemoveFilterAsync() => FilterAsync(null);

        public Type GetItemType() => typeof(T) != typeof(object) ? typeof(T) : _source.FirstOrDefault(x => x != null)?.GetType() ?? typeof(object);

        public void AttachFilterChanged(EventHandler handler) => FilterChanged += handler;

        public void DetachFilterChanged(EventHandler handler) => FilterChanged -= handler;

        void Refill()
        {
            bool raise = RaiseListChangedEvents;
            RaiseListChangedEvents = false;
            ClearItems();
            foreach (var item in _source)
                if (_filter == null || _filter.Matches(item)) Add(item);
            RaiseListChangedEvents = raise;
            ResetBindings();
            FilterChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public static class DataCollectionExtensions
    {
        /// <summary>A data collection filtering the view through its Filter text.</summary>
        public static IDataCollection<object> AsDataCollection(this IBindingListView list) => new C1BindingListDataCollection(list);

        public static IDataCollection<object> AsDataCollection(this DataTable table) => new C1BindingListDataCollection(table.DefaultView);
    }
}
