// Stand-in for the filter model library C1.DataFilter: filters on one property of the data items (a
// check list of the distinct values with their counts, a numeric range, a date range, a boolean, a
// day), loaded from the items and giving the expression that keeps the matching items. A filter raises
// PropertyChanged("Expression") when its condition changes. Written from the parts' callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using C1.DataCollection;

namespace C1.DataFilter
{
    public abstract class Filter : INotifyPropertyChanged
    {
        string _headerText, _toolTip;
        bool _showHeader = true, _expanded = true;

        protected Filter(string propertyName)
        {
            PropertyName = propertyName;
            _headerText = propertyName;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The property of the data items this filter tests.</summary>
        public string PropertyName { get; }

        public string HeaderText { get => _headerText; set => Set(ref _headerText, value, nameof(HeaderText)); }
        public bool ShowHeader { get => _showHeader; set => Set(ref _showHeader, value, nameof(ShowHeader)); }
        public bool Expanded { get => _expanded; set => Set(ref _expanded, value, nameof(Expanded)); }
        public string ToolTip { get => _toolTip; set => Set(ref _toolTip, value, nameof(ToolTip)); }

        /// <summary>The condition items must meet (null: the filter keeps every item).</summary>
        public abstract Expression GetExpression();

        /// <summary>Takes the values the filter offers from the data items.</summary>
        public virtual void Load(IEnumerable items) { }

        /// <summary>Clears the condition (the filter keeps every item); with notify, raises the change.</summary>
        public void Reset(bool notify)
        {
            OnReset();
            if (notify) OnExpressionChanged();
        }

        protected abstract void OnReset();

        protected void OnExpressionChanged() => OnPropertyChanged("Expression");

        protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        protected void Set<T>(ref T field, T value, string name)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            OnPropertyChanged(name);
        }

        /// <summary>The filtered property's values of the items (nulls left out).</summary>
        protected IEnumerable<object> Values(IEnumerable items) =>
            items.Cast<object>().Select(i => FilterOperationExpression.GetValue(i, PropertyName)).Where(v => v != null);

        protected OperationExpression Condition(FilterOperation op, object value) => new OperationExpression(PropertyName, op, value);

        protected Expression Between(FilterOperation low, object lower, FilterOperation high, object upper) =>
            new CombinationExpression(FilterCombination.And, new[] { Condition(low, lower), Condition(high, upper) });
    }

    /// <summary>One value of a check-list filter, its text and what the summary shows for it (its count).</summary>
    public class ChecklistItem : INotifyPropertyChanged
    {
        string _displayValue;
        bool _selected = true;

        public ChecklistItem(object value, string displayValue, object itemInfo)
        {
            Value = value;
            _displayValue = displayValue;
            ItemInfo = itemInfo;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public object Value { get; }
        public object ItemInfo { get; }

        public string DisplayValue
        {
            get => _displayValue;
            set { if (_displayValue != value) { _displayValue = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisplayValue))); } }
        }

        public bool Selected
        {
            get => _selected;
            set => SetSelected(value, true);
        }

        /// <summary>Selects or clears the item; with notify, raises PropertyChanged("Selected").</summary>
        public void SetSelected(bool selected, bool notify)
        {
            if (_selected == selected) return;
            _selected = selected;
            if (notify) PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Selected)));
        }
    }

    /// <summary>The text shown beside a check-list item: its count of data items.</summary>
    public class FilterSummary
    {
        public virtual string GetText(object itemInfo) => itemInfo == null ? "" : string.Format(CultureInfo.CurrentCulture, "({0})", itemInfo);
    }

    /// <summary>Keeps the items whose value is one of the selected values (all selected: no filter).</summary>
    public abstract class ChecklistFilterBase : Filter
    {
        bool _resetting;

        protected ChecklistFilterBase(string propertyName) : base(propertyName) { }

        public ObservableCollection<ChecklistItem> Items { get; } = new ObservableCollection<ChecklistItem>();

        public FilterSummary FilterSummary { get; set; } = new FilterSummary();

        public override void Load(IEnumerable items)
        {
            foreach (var i in Items) i.PropertyChanged -= OnItemChanged;
            Items.Clear();
            foreach (var g in Values(items).GroupBy(v => v).OrderBy(g => g.Key))
            {
                var item = new ChecklistItem(g.Key, Convert.ToString(g.Key, CultureInfo.CurrentCulture), g.Count());
                item.PropertyChanged += OnItemChanged;
                Items.Add(item);
            }
        }

        void OnItemChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ChecklistItem.Selected) && !_resetting) OnExpressionChanged();
        }

        public override Expression GetExpression() => Items.All(i => i.Selected) ? null
            : Condition(FilterOperation.IsOneOf, Items.Where(i => i.Selected).Select(i => i.Value).ToArray());

        protected override void OnReset()
        {
            _resetting = true;
            try { foreach (var i in Items) i.Selected = true; }
            finally { _resetting = false; }
        }
    }

    /// <summary>Keeps the items whose value lies between LowerValue and UpperValue (the whole range: no filter).</summary>
    public abstract class RangeFilterBase<T> : Filter where T : IComparable<T>
    {
        T _lower, _upper;

        protected RangeFilterBase(string propertyName) : base(propertyName) { }

        public T Minimum { get; set; }
        public T Maximum { get; set; }

        public T LowerValue { get => _lower; set { if (!EqualityComparer<T>.Default.Equals(_lower, value)) { _lower = value; OnExpressionChanged(); } } }
        public T UpperValue { get => _upper; set { if (!EqualityComparer<T>.Default.Equals(_upper, value)) { _upper = value; OnExpressionChanged(); } } }

        /// <summary>Takes the range of the values (<paramref name="none"/> when there are none) and clears the condition.</summary>
        protected void SetRange(List<T> values, T none)
        {
            Minimum = values.Count > 0 ? values.Min() : none;
            Maximum = values.Count > 0 ? values.Max() : none;
            OnReset();
        }

        public override Expression GetExpression() => LowerValue.CompareTo(Minimum) <= 0 && UpperValue.CompareTo(Maximum) >= 0 ? null
            : Between(FilterOperation.GreaterThanOrEqual, LowerValue, FilterOperation.LessThanOrEqual, UpperValue);

        protected override void OnReset()
        {
            _lower = Minimum;
            _upper = Maximum;
        }
    }

    /// <summary>Keeps the items whose number lies between LowerValue and UpperValue.</summary>
    public abstract class RangeFilterBase : RangeFilterBase<double>
    {
        protected RangeFilterBase(string propertyName) : base(propertyName) { }

        /// <summary>The step of the spin editors.</summary>
        public double Increment { get; set; } = 1;

        public override void Load(IEnumerable items) => SetRange(Values(items).Select(v => Convert.ToDouble(v, CultureInfo.InvariantCulture)).ToList(), 0);
    }

    /// <summary>Keeps the items whose date lies between LowerValue and UpperValue.</summary>
    public abstract class DateRangeFilterBase : RangeFilterBase<DateTime>
    {
        protected DateRangeFilterBase(string propertyName) : base(propertyName) { }

        public CalendarSettings CalendarSettings { get; set; } = new CalendarSettings();

        public override void Load(IEnumerable items) => SetRange(Values(items).OfType<DateTime>().ToList(), DateTime.Today);
    }

    /// <summary>Keeps the items whose flag equals Checked (null: no filter).</summary>
    public abstract class BoolFilterBase : Filter
    {
        bool? _checked;

        protected BoolFilterBase(string propertyName) : base(propertyName) { }

        public bool? Checked { get => _checked; set { if (_checked != value) { _checked = value; OnExpressionChanged(); } } }

        public override Expression GetExpression() => Checked.HasValue ? Condition(FilterOperation.Equal, Checked.Value) : null;

        protected override void OnReset() => _checked = null;
    }

    /// <summary>Keeps the items whose date falls on the selected day (null: no filter).</summary>
    public abstract class CalendarFilterBase : Filter
    {
        DateTime? _date;

        protected CalendarFilterBase(string propertyName) : base(propertyName) { }

        public CalendarSettings CalendarSettings { get; set; } = new CalendarSettings();

        public DateTime? SelectedDate { get => _date; set { if (_date != value) { _date = value; OnExpressionChanged(); } } }

        public override Expression GetExpression() => SelectedDate.HasValue
            ? Between(FilterOperation.GreaterThanOrEqual, SelectedDate.Value.Date, FilterOperation.LessThan, SelectedDate.Value.Date.AddDays(1)) : null;

        protected override void OnReset() => _date = null;
    }
}
