// Stand-in for C1.DataCollection.BindingList: a data collection over a binding-list view (a DataView, a
// BindingSource) that filters by writing the filter expression as the view's Filter text (DataView
// row-filter syntax), so every control bound to the view follows it. Written from the parts' callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace C1.DataCollection.BindingList
{
    public class C1BindingListDataCollection : IDataCollection<object>
    {
        readonly IBindingListView _list;
        FilterExpression _filter;
        event EventHandler FilterChanged;

        public C1BindingListDataCollection(IBindingListView list)
        {
            _list = list;
        }

        public int Count => _list.Count;
        public object this[int index] => _list[index];
        public IEnumerator<object> GetEnumerator() => _list.Cast<object>().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public FilterExpression GetFilterExpression() => _filter;

        public bool CanFilter(FilterExpression expression) => expression != null && _list.SupportsFiltering;

        public Task FilterAsync(FilterExpression expression)
        {
            _list.Filter = expression == null ? null : ToFilterText(expression);
            _filter = expression;
            FilterChanged?.Invoke(this, EventArgs.Empty);
            return Task.FromResult(0);
        }

        public Task RemoveFilterAsync()
        {
            _list.RemoveFilter();
            _filter = null;
            FilterChanged?.Invoke(this, EventArgs.Empty);
            return Task.FromResult(0);
        }

        public Type GetItemType() => ListBindingHelper.GetListItemType(_list);

        public void AttachFilterChanged(EventHandler handler) => FilterChanged += handler;

        public void DetachFilterChanged(EventHandler handler) => FilterChanged -= handler;

        /// <summary>The expression in DataView row-filter syntax.</summary>
        internal static string ToFilterText(FilterExpression expression)
        {
            if (expression is FilterCombinationExpression c)
            {
                if (c.Expressions.Count == 0) return c.FilterCombination == FilterCombination.And ? "1 = 1" : "1 = 0";
                return string.Join(c.FilterCombination == FilterCombination.And ? " AND " : " OR ", c.Expressions.Select(e => "(" + ToFilterText(e) + ")"));
            }
            var o = (FilterOperationExpression)expression;
            string col = "[" + o.PropertyPath.Replace("]", "\\]") + "]";
            object v = o.Value is DBNull ? null : o.Value;
            string text = Convert.ToString(v, CultureInfo.InvariantCulture)?.Replace("'", "''") ?? "";
            string like = string.Concat(text.Select(ch => "*%[]".IndexOf(ch) >= 0 ? "[" + ch + "]" : ch.ToString()));
            switch (o.FilterOperation)
            {
                case FilterOperation.Equal: return v == null ? col + " IS NULL" : col + " = " + Literal(v);
                case FilterOperation.NotEqual: return v == null ? col + " IS NOT NULL" : "(" + col + " <> " + Literal(v) + " OR " + col + " IS NULL)";
                case FilterOperation.GreaterThan: return col + " > " + Literal(v);
                case FilterOperation.GreaterThanOrEqual: return col + " >= " + Literal(v);
                case FilterOperation.LessThan: return col + " < " + Literal(v);
                case FilterOperation.LessThanOrEqual: return col + " <= " + Literal(v);
                case FilterOperation.EqualText: return "CONVERT(" + col + ", 'System.String') = '" + text + "'";
                case FilterOperation.NotEqualText: return "CONVERT(" + col + ", 'System.String') <> '" + text + "'";
                case FilterOperation.Contains: return "CONVERT(" + col + ", 'System.String') LIKE '*" + like + "*'";
                case FilterOperation.StartsWith: return "CONVERT(" + col + ", 'System.String') LIKE '" + like + "*'";
                case FilterOperation.EndsWith: return "CONVERT(" + col + ", 'System.String') LIKE '*" + like + "'";
                default:
                    var items = FilterOperationExpression.Items(v).ToList();
                    return items.Count == 0 ? "1 = 0" : col + " IN (" + string.Join(", ", items.Select(Literal)) + ")";
            }
        }

        static string Literal(object v)
        {
            switch (v)
            {
                case null: return "NULL";
                case string s: return "'" + s.Replace("'", "''") + "'";
                case DateTime d: return "#" + d.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "#";
                case bool b: return b ? "true" : "false";
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return "'" + v.ToString().Replace("'", "''") + "'";
            }
        }
    }
}
