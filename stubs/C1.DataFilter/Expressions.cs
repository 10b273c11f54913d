// Stand-in for the filter model library C1.DataFilter: its filter expressions (a condition on a property,
// conditions combined with And/Or), which the data collection's FilterExpression tree is made from, and
// the small types its controls share (AutoWidthMode, BeforeTooltipShowEventArgs, CalendarSettings).
// Written from the parts' callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using C1.DataCollection;

namespace C1.DataFilter
{
    public abstract class Expression
    {
        /// <summary>The data collection's filter for this expression.</summary>
        public abstract FilterExpression ToFilterExpression();
    }

    public class OperationExpression : Expression
    {
        public OperationExpression(string propertyName, FilterOperation operation, object value)
        {
            PropertyName = propertyName;
            FilterOperation = operation;
            Value = value;
        }

        public string PropertyName { get; }
        public FilterOperation FilterOperation { get; }
        public object Value { get; }

        public override FilterExpression ToFilterExpression() => new FilterOperationExpression(PropertyName, FilterOperation, Value);
    }

    public class CombinationExpression : Expression
    {
        public CombinationExpression(FilterCombination combination, IEnumerable<Expression> expressions)
        {
            FilterCombination = combination;
            Expressions = expressions.ToList();
        }

        public FilterCombination FilterCombination { get; }
        public List<Expression> Expressions { get; }

        public override FilterExpression ToFilterExpression() =>
            new FilterCombinationExpression(FilterCombination, Expressions.Select(e => e.ToFilterExpression()));
    }

    /// <summary>How a filter control's width follows its content.</summary>
    public enum AutoWidthMode { None, Grow }

    /// <summary>Raised before a filter's (or one of its values') tooltip shows; the tooltip can be changed or cancelled.</summary>
    public class BeforeTooltipShowEventArgs : CancelEventArgs
    {
        public BeforeTooltipShowEventArgs(object filter, object value)
        {
            Filter = filter;
            Value = value;
            ToolTip = Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        public object Filter { get; }
        public object Value { get; }
        public string ToolTip { get; set; }
    }

    /// <summary>How a calendar shows its month.</summary>
    public class CalendarSettings
    {
        public DayOfWeek FirstDayOfWeek { get; set; } = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
        public Calendar Calendar { get; set; } = CultureInfo.CurrentCulture.Calendar;
        public CultureInfo CurrentCulture { get; set; } = CultureInfo.CurrentCulture;
        public CalendarWeekRule CalendarWeekRule { get; set; } = CultureInfo.CurrentCulture.DateTimeFormat.CalendarWeekRule;
        public bool ShowToday { get; set; } = true;
        public bool ShowArrowButtons { get; set; } = true;
        public bool ShowWeekNumbers { get; set; }
        public bool VerticalOrientationLayout { get; set; }
    }
}
