using System.Windows.Forms;

namespace C1.Win.DataFilter
{
    /// <summary>
    /// Filters on a true/false property: a three-state check box (indeterminate keeps every item).
    /// </summary>
    public class BoolFilter : C1.DataFilter.BoolFilterBase
    {
        public BoolFilter(string propertyName) : base(propertyName) { }
    }

    /// <summary>
    /// Filters on a numeric property: the items between the lower and the upper value.
    /// </summary>
    public class RangeFilter : C1.DataFilter.RangeFilterBase
    {
        public RangeFilter(string propertyName) : base(propertyName) { }
    }

    /// <summary>
    /// Filters on a date property: the items between the lower and the upper date.
    /// </summary>
    public class DateRangeFilter : C1.DataFilter.DateRangeFilterBase
    {
        public DateRangeFilter(string propertyName) : base(propertyName) { }
    }

    /// <summary>
    /// Filters on the distinct values of a property: the items whose value is checked.
    /// </summary>
    public class ChecklistFilter : C1.DataFilter.ChecklistFilterBase
    {
        public ChecklistFilter(string propertyName) : base(propertyName) { }

        /// <summary>
        /// How many values show before "Show all" is clicked.
        /// </summary>
        public int MaxVisibleItems { get; set; } = 5;
    }

    /// <summary>
    /// Filters on the day picked in a calendar.
    /// </summary>
    public class CalendarFilter : C1.DataFilter.CalendarFilterBase
    {
        public CalendarFilter(string propertyName) : base(propertyName) { }
    }

    /// <summary>
    /// A filter with its own editing control: derive, set Control and give the expression.
    /// </summary>
    public abstract class CustomFilter : C1.DataFilter.Filter
    {
        protected CustomFilter(string propertyName) : base(propertyName) { }

        public Control Control { get; protected set; }
    }
}
