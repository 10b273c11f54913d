// Column filters of the grid: the filter interface a display column offers, the value and text
// filters the filter check list edits, the editor itself and the builder of the row filter
// expression (missing from the part; written from what C1DisplayColumn and ColumnFilterEditor.cs call).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using C1.Win.TrueDBGrid;

/// <summary>What a filter editor needs to know about a column.</summary>
internal interface IColumnFilter
{
    AllowFiltering FilterPermission { get; set; }
    FilterBase FilterSource { get; set; }
    FilterBase FilterConditionSource { get; }
    bool HasFilterCondition { get; }
    ValueItems ValueItemsList { get; }
    Type FilterDataType { get; }
    int FilterColumnIndex { get; }
    string FilterNumberFormat { get; }
    bool IsFilterButtonVisible { get; }
    /// <summary>Clears the column's filter text.</summary>
    void dd();
}

/// <summary>Base of the filters a column can hold.</summary>
internal abstract class FilterBase
{
}

internal delegate void ItemCheckHandler(object sender, ItemCheckEventArgs e);

/// <summary>Keeps the rows whose value is one of the checked values.</summary>
internal class ValueFilter : FilterBase
{
    private readonly List<object> values = new List<object>();
    private readonly HashSet<object> excluded = new HashSet<object>();

    internal IList<object> Values => values;

    public bool HasFilter => excluded.Count > 0;

    public void ClearFilters() => excluded.Clear();

    public void LoadValues(List<object> list)
    {
        values.Clear();
        values.AddRange(list);
        excluded.RemoveWhere(v => !values.Contains(v));
    }

    internal bool IsChecked(object value) => !excluded.Contains(value);

    internal void SetChecked(object value, bool check)
    {
        if (check)
            excluded.Remove(value);
        else
            excluded.Add(value);
    }

    public bool Matches(object value) => !excluded.Contains(value ?? DBNull.Value);

    /// <summary>The checked values, for an IN list.</summary>
    internal IEnumerable<object> CheckedValues()
    {
        foreach (object v in values)
            if (!excluded.Contains(v))
                yield return v;
    }
}

/// <summary>Keeps the rows whose value text contains the given text (case-insensitive).</summary>
internal class TextFilter : FilterBase
{
    internal string Text = string.Empty;

    public bool HasFilter => Text.Length > 0;

    public void ClearFilters() => Text = string.Empty;

    public bool Matches(object value)
    {
        return !HasFilter || Convert.ToString(value, CultureInfo.CurrentCulture).IndexOf(Text, StringComparison.CurrentCultureIgnoreCase) >= 0;
    }

    /// <summary>The row filter expression of this filter for the named column.</summary>
    public string FormatFilter(string name, Type type, string format)
    {
        if (!HasFilter)
            return string.Empty;
        string column = FilterExpressionBuilder.Column(name);
        if (type != typeof(string))
            column = "Convert(" + column + ", 'System.String')";
        return column + " LIKE '*" + FilterExpressionBuilder.EscapeLike(Text) + "*'";
    }
}

/// <summary>A control that edits a column's filter in the filter drop-down.</summary>
internal abstract class FilterEditor : UserControl
{
    /// <summary>Fills the editor from the filter and the column's values.</summary>
    internal abstract void Initialize(CompositeFilter filter, IColumnFilter column, List<object> values, Func<object, string> format);

    /// <summary>Writes the editor's state back into the filter.</summary>
    internal abstract void ApplyChanges();

    /// <summary>Set when the user closed the editor with Escape (nothing is applied).</summary>
    internal bool Cancelled;

    /// <summary>Enter closes the drop-down and applies, Escape closes it and cancels.</summary>
    protected void OnEditorKey(object sender, KeyEventArgs e)
    {
        if (e.KeyCode != Keys.Enter && e.KeyCode != Keys.Escape)
            return;
        Cancelled = e.KeyCode == Keys.Escape;
        e.Handled = true;
        (Parent as ToolStripDropDown)?.Close();
    }
}

/// <summary>Builds the row filter expression of a grid's column filters.</summary>
internal class FilterExpressionBuilder
{
    private readonly C1TrueDBGrid grid;
    private readonly StringBuilder text = new StringBuilder();

    internal FilterExpressionBuilder(C1TrueDBGrid grid)
    {
        this.grid = grid;
    }

    internal static string Column(string name) => "[" + name.Replace("\\", "\\\\").Replace("]", "\\]") + "]";

    internal static string Quote(string s) => "'" + s.Replace("'", "''") + "'";

    internal static string EscapeLike(string s)
    {
        StringBuilder sb = new StringBuilder();
        foreach (char c in s)
        {
            if (c == '*' || c == '%' || c == '[' || c == ']')
                sb.Append('[').Append(c).Append(']');
            else if (c == '\'')
                sb.Append("''");
            else
                sb.Append(c);
        }
        return sb.ToString();
    }

    /// <summary>A value written as a literal of the expression language.</summary>
    internal static string Literal(object value)
    {
        switch (value)
        {
            case null:
            case DBNull _:
                return "NULL";
            case string s:
                return Quote(s);
            case DateTime d:
                return "#" + d.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "#";
            case bool b:
                return b ? "true" : "false";
            case IFormattable f:
                return f.ToString(null, CultureInfo.InvariantCulture);
            default:
                return Quote(value.ToString());
        }
    }

    private void And(string condition)
    {
        if (string.IsNullOrEmpty(condition))
            return;
        if (text.Length > 0)
            text.Append(" AND ");
        text.Append('(').Append(condition).Append(')');
    }

    /// <summary>Adds the condition of one column's filter text and filter list.</summary>
    internal void AddColumn(C1DisplayColumn col)
    {
        C1DataColumn dc = col.DataColumn;
        string name = Column(dc.DataField);
        if (dc.DataField.Length > 0 && dc.FilterText.Length > 0)
        {
            List<string> parts = new List<string>();
            string[] items = dc.FilterMultiSelect ? dc.FilterText.Split(dc.FilterSeparator) : new[] { dc.FilterText };
            foreach (string raw in items)
            {
                string item = raw.Replace(dc.FilterSeparatorReplacement, dc.FilterSeparator.ToString());
                if (dc.DataType == typeof(string))
                {
                    parts.Add(name + " LIKE '*" + EscapeLike(item) + "*'");
                    continue;
                }
                object value;
                try
                {
                    value = Convert.ChangeType(item, dc.DataType, CultureInfo.CurrentCulture);
                }
                catch (Exception)
                {
                    value = null;
                }
                parts.Add(value == null
                    ? "Convert(" + name + ", 'System.String') LIKE '*" + EscapeLike(item) + "*'"
                    : name + " = " + Literal(value));
            }
            And(string.Join(" OR ", parts.ToArray()));
        }
        if (dc.FilterConditionSource is CompositeFilter filter)
        {
            if (filter.PrimaryActive)
            {
                List<string> values = new List<string>();
                bool nulls = false;
                foreach (object v in filter.PrimaryFilter.CheckedValues())
                {
                    if (v == null || v == DBNull.Value)
                        nulls = true;
                    else
                        values.Add(Literal(v));
                }
                string cond = values.Count > 0 ? name + " IN (" + string.Join(", ", values.ToArray()) + ")" : "false";
                And(nulls ? cond + " OR " + name + " IS NULL" : cond);
            }
            if (filter.SecondaryActive)
                And(filter.FormatFilter(dc.DataField, dc.DataType, dc.NumberFormat));
        }
    }

    /// <summary>Adds every filtered column of the grid's first split.</summary>
    internal void AddAll()
    {
        if (grid.Splits.Count == 0)
            return;
        foreach (C1DisplayColumn col in grid.Splits[0].DisplayColumns)
            if (col.DataColumn != null && col.DataColumn.Level == 0 && col.HasActiveFilter())
                AddColumn(col);
    }

    public override string ToString() => text.ToString();
}

namespace C1.Win.TrueDBGrid
{
    /// <summary>The filter drop-down of a column: a check list of its values and a text filter.</summary>
    internal class ColumnFilterEditor : FilterEditor
    {
        private readonly CheckListBox list = new CheckListBox { Dock = DockStyle.Fill, ShowCheckBoxes = true };
        private readonly TextBox text = new TextBox { Dock = DockStyle.Top };
        private readonly List<object> values = new List<object>();
        private CompositeFilter filter;

        internal ColumnFilterEditor()
        {
            Size = new Size(180, 200);
            Controls.Add(list);
            Controls.Add(text);
            list.KeyDown += OnEditorKey;
            text.KeyDown += OnEditorKey;
        }

        internal CheckListBox List => list;
        internal TextBox FilterTextBox => text;

        internal override void Initialize(CompositeFilter filter, IColumnFilter column, List<object> columnValues, Func<object, string> format)
        {
            this.filter = filter;
            values.Clear();
            values.AddRange(columnValues);
            filter.LoadValues(columnValues);
            Dictionary<string, bool> states = new Dictionary<string, bool>();
            foreach (object v in columnValues)
                states[format(v)] = filter.PrimaryFilter.IsChecked(v);
            list.Items.Clear();
            list.LoadCheckStates(states);
            text.Text = filter.SecondaryFilter.Text;
        }

        internal override void ApplyChanges()
        {
            for (int i = 0; i < values.Count && i < list.Items.Count; i++)
                filter.PrimaryFilter.SetChecked(values[i], list.IsCheckedAt(i));
            filter.SecondaryFilter.Text = text.Text;
        }
    }
}
