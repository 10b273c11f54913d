// The grid's data columns, their collection and value items (missing from the part; written from
// what the views, printing and export call).
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using C1.Win.TrueDBGrid.BaseGrid;

namespace C1.Win.TrueDBGrid
{
    /// <summary>A field of the bound data: caption, type, format, filter and value items.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class C1DataColumn
    {
        internal C1TrueDBGrid grid;
        private string caption = string.Empty;
        private string filterText = string.Empty;

        /// <summary>The bound property (null for an unbound column).</summary>
        internal PropertyDescriptor BoundProperty;
        /// <summary>Settings a data source gives the column's display (button, alignment, visibility, width).</summary>
        internal DataColumnSettings SourceSettings = new DataColumnSettings();
        /// <summary>Expression editing settings of the column.</summary>
        internal ExpressionSettings ExpressionSettings = new ExpressionSettings();
        /// <summary>Whether the filter value lists held blank values (all rows / visible rows).</summary>
        internal bool HasBlankValue, HasBlankVisibleValue;
        /// <summary>Whether the filter values held a null or an empty string.</summary>
        internal bool HasNullValue, HasEmptyValue;
        /// <summary>The computed footer value; when set it is shown instead of FooterText.</summary>
        internal object bu;
        /// <summary>The value list filter (check list) and the condition filter of the column.</summary>
        internal FilterBase FilterSource, FilterConditionSource;
        internal bool Relation;
        internal bool IsComboUpdating;
        internal string ComboFilterValue = string.Empty;

        public C1DataColumn()
        {
        }

        public C1DataColumn(string caption, Type dataType)
        {
            this.caption = caption;
            DataType = dataType;
        }

        internal C1DataColumn(PropertyDescriptor descriptor, int level)
        {
            BoundProperty = descriptor;
            DataField = descriptor.Name;
            caption = descriptor.DisplayName;
            Level = level;
            Type type = descriptor.PropertyType;
            DataType = Nullable.GetUnderlyingType(type) ?? type;
        }

        public string Caption
        {
            get => caption;
            set { caption = value; grid?.Invalidate(); }
        }

        public string DataField { get; set; } = string.Empty;
        public Type DataType { get; set; } = typeof(string);
        public string NumberFormat { get; set; } = string.Empty;
        public string EditMask { get; set; } = string.Empty;
        public string FooterText { get; set; } = string.Empty;
        public int Level { get; internal set; }
        public ValueItems ValueItems { get; } = new ValueItems();
        public GroupInfo GroupInfo { get; } = new GroupInfo();
        public AggregateEnum Aggregate { get; set; }
        public AllowFiltering AllowFiltering { get; set; }
        public bool FilterMultiSelect { get; set; }
        public bool FilterDropdown { get; set; }
        public char FilterSeparator { get; set; } = ',';
        public string FilterSeparatorReplacement { get; set; } = ";";
        public bool ComboEditable { get; set; }
        public bool ComboNullAsEmpty { get; set; }
        public SortDirEnum SortDirection { get; set; }
        internal RelationState RelationState { get; set; }

        /// <summary>The grid the column belongs to (offered by the dropdown designer).</summary>
        internal Frame XpDropdown => grid;

        /// <summary>Filter text of the filter bar; setting it filters the grid's rows.</summary>
        public string FilterText
        {
            get => filterText;
            set
            {
                value = value ?? string.Empty;
                if (filterText == value)
                    return;
                filterText = value;
                grid?.ApplyFilters();
            }
        }

        /// <summary>The text of a value as the column shows it: value items, number format, null text.</summary>
        internal string FormatValue(object value)
        {
            if (value == null || value == DBNull.Value)
                return string.Empty;
            if (ValueItems.Translate)
            {
                ValueItem item = ValueItems.TranslateValue(Convert.ToString(value, CultureInfo.CurrentCulture));
                if (item != null && item.DisplayValue != null && !(item.DisplayValue is Image))
                    return item.DisplayValue.ToString();
            }
            if (!string.IsNullOrEmpty(NumberFormat) && value is IFormattable f)
                return f.ToString(NumberFormat, CultureInfo.CurrentCulture);
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        public override string ToString() => caption;
    }

    /// <summary>Display settings a data source gives a column.</summary>
    internal class DataColumnSettings
    {
        /// <summary>Show a cell button.</summary>
        internal bool Button;
        /// <summary>Visibility is given, and its value.</summary>
        internal bool HasVisible, Visible = true;
        /// <summary>Alignment is given, its value, and the alignment saved before it.</summary>
        internal bool HasAlignment;
        internal AlignHorzEnum Alignment, SavedAlignment;
        /// <summary>Width is given as a count of characters, and the count.</summary>
        internal bool HasCharWidth;
        internal int CharWidth;
    }

    /// <summary>Expression editing settings of a data column.</summary>
    internal class ExpressionSettings
    {
        internal object ExpressionEditors;
        internal void SetExpressionEditors(object factory) => ExpressionEditors = factory;
    }

    /// <summary>Grouping settings of a column (GroupBy view).</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class GroupInfo
    {
        /// <summary>Whether a grouped column stays visible among the data columns.</summary>
        public bool ColumnVisible { get; set; } = true;
    }

    /// <summary>The data columns of a grid.</summary>
    public class C1DataColumnCollection : CollectionBase
    {
        private readonly C1TrueDBGrid grid;

        internal C1DataColumnCollection(C1TrueDBGrid grid)
        {
            this.grid = grid;
        }

        public C1DataColumn this[int index] => (C1DataColumn)InnerList[index];

        public C1DataColumn this[string name]
        {
            get
            {
                foreach (C1DataColumn c in InnerList)
                    if (string.Equals(c.DataField, name, StringComparison.OrdinalIgnoreCase) || c.Caption == name)
                        return c;
                return null;
            }
        }

        public int Add(C1DataColumn column)
        {
            column.grid = grid;
            return InnerList.Add(column);
        }

        public int IndexOf(C1DataColumn column) => InnerList.IndexOf(column);
    }

    /// <summary>Translation of stored values to display values, and how a cell presents them.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ValueItems
    {
        public PresentationEnum Presentation { get; set; }
        public bool Translate { get; set; }
        public bool AnnotatePicture { get; set; }
        public ValueItemCollection Values { get; } = new ValueItemCollection();

        /// <summary>The item whose stored value has the given text, or null.</summary>
        public ValueItem TranslateValue(string value)
        {
            foreach (ValueItem item in Values)
                if (Convert.ToString(item.Value, CultureInfo.CurrentCulture) == value)
                    return item;
            return null;
        }

        /// <summary>The stored value's text for a display text (the text itself when none matches).</summary>
        internal string getValue(string display)
        {
            foreach (ValueItem item in Values)
                if (Convert.ToString(item.DisplayValue, CultureInfo.CurrentCulture) == display)
                    return Convert.ToString(item.Value, CultureInfo.CurrentCulture);
            return display;
        }

        /// <summary>Whether a check box text stands for checked.</summary>
        internal static bool n(string text)
        {
            text = (text ?? "").Trim().ToLowerInvariant();
            return text == "true" || text == "1" || text == "-1" || text == "yes" || text == "on";
        }

        /// <summary>Draws the items as radio buttons in r, the one with the given value checked.</summary>
        internal void k(Graphics g, string value, Rectangle r, Style style, bool focused)
        {
            if (Values.Count == 0)
                return;
            int h = r.Height / Values.Count;
            for (int i = 0; i < Values.Count; i++)
            {
                ValueItem item = Values[i];
                Rectangle box = new Rectangle(r.X + 2, r.Y + i * h + (h - 12) / 2, 12, 12);
                bool on = Convert.ToString(item.Value, CultureInfo.CurrentCulture) == value;
                System.Windows.Forms.ControlPaint.DrawRadioButton(g, box, on ? System.Windows.Forms.ButtonState.Checked : System.Windows.Forms.ButtonState.Normal);
                style.DrawTextClipped(g, new Rectangle(box.Right + 2, r.Y + i * h, r.Width - 16, h), Convert.ToString(item.DisplayValue, CultureInfo.CurrentCulture));
            }
        }
    }

    /// <summary>A stored value and the value shown for it.</summary>
    public class ValueItem
    {
        public ValueItem()
        {
        }

        public ValueItem(object value, object displayValue)
        {
            Value = value;
            DisplayValue = displayValue;
        }

        public object Value { get; set; }
        public object DisplayValue { get; set; }
    }

    public class ValueItemCollection : CollectionBase
    {
        public ValueItem this[int index] => (ValueItem)InnerList[index];
        public int Add(ValueItem item) => InnerList.Add(item);
    }
}
