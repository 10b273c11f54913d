using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using C1.DataCollection;
using C1.DataFilter;

namespace C1.Win.DataFilter
{
    /// <summary>
    /// A node of the filter editor's tree: a condition or a group of nodes.
    /// </summary>
    internal abstract class FilterNode : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void Set<T>(ref T field, T value, string name)
        {
            if (Equals(field, value))
                return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// The data collection's filter for this node (null when it has no complete condition).
        /// </summary>
        public abstract FilterExpression GetFilterExpression();
    }

    /// <summary>
    /// Nodes combined with And or Or.
    /// </summary>
    internal class FilterGroup : FilterNode
    {
        private FilterCombination _combination;

        public FilterGroup()
        {
        }

        public FilterGroup(CombinationExpression expression)
        {
            _combination = expression.FilterCombination;
        }

        public FilterCombination FilterCombination { get => _combination; set => Set(ref _combination, value, nameof(FilterCombination)); }

        public Collection<FilterNode> Filters { get; } = new Collection<FilterNode>();

        public override FilterExpression GetFilterExpression()
        {
            var parts = Filters.Select(f => f.GetFilterExpression()).Where(e => e != null).ToList();
            return parts.Count == 0 ? null : new FilterCombinationExpression(FilterCombination, parts);
        }
    }

    /// <summary>
    /// One condition: a property, an operation and a value.
    /// </summary>
    internal class FilterCondition : FilterNode
    {
        private string _propertyName;
        private FilterOperation _operation;
        private object _value;

        public FilterCondition()
        {
        }

        public FilterCondition(OperationExpression expression)
        {
            _propertyName = expression.PropertyName;
            _operation = expression.FilterOperation;
            _value = expression.Value;
        }

        public string PropertyName { get => _propertyName; set => Set(ref _propertyName, value, nameof(PropertyName)); }
        public FilterOperation Operation { get => _operation; set => Set(ref _operation, value, nameof(Operation)); }
        public object Value { get => _value; set => Set(ref _value, value, nameof(Value)); }

        public Expression GetExpression() => new OperationExpression(PropertyName, Operation, Value);

        public override FilterExpression GetFilterExpression() =>
            string.IsNullOrEmpty(PropertyName) ? null : GetExpression().ToFilterExpression();
    }

    /// <summary>
    /// A property of the data items as the filter editor lists it: its display name and its path
    /// ("Address.City" for a nested one).
    /// </summary>
    internal class PropertyItem
    {
        public PropertyItem(PropertyInfo property, string name)
            : this(property, name, property.Name, null)
        {
        }

        public PropertyItem(PropertyInfo property, string name, string path, PropertyItem parent)
        {
            Property = property;
            Name = name;
            PropertyName = path;
            Parent = parent;
        }

        public PropertyInfo Property { get; }
        public string Name { get; }
        public string PropertyName { get; }
        public PropertyItem Parent { get; }
        public List<PropertyItem> NestedProperties { get; set; }
    }
}
