/*
 * Keeps, for one IFormattableView, a list of rule snapshots in the same order as the manager's
 * rules, each paired with the numeric min and max found in the cells that rule applies to. The
 * constructor connects a C1CalcEngine to a FormattableViewFieldSource and caches the view's last
 * item index and field names. GetValueRange and UpdateValueRange read cell values through the
 * view, parse them with Culture and fold them into a ValueRange. The edit methods change the list
 * and, when updateView is true, call Clear, which asks the view to redraw. GetRuleAt gives the
 * style merge a rule's range by index.
 */
using System;
using System.Globalization;
using System.Linq;
using C1.CalcEngine;
using C1.Win.CoditionalFormatting;
using C1.Win.RulesManager;

/// <summary>
/// Exposes properties for determining the view of rule collection.
/// </summary>
internal class FormattableViewSource : IRuleSheet
{
    private int _itemCount;
    private System.Collections.Generic.IEnumerable<string> _fieldName;
    private System.Collections.Generic.IList<IRuleMatcher> _ruleModels;
    private const string CURRENT = "CurrentValue";

    public FormattableViewSource(IFormattableView view)
    {
        _ruleModels = new System.Collections.Generic.List<IRuleMatcher>();
        if (view != null)
        {
            FormattableView = view;
            FieldSource engine = new FormattableViewFieldSource(view) { VirtualFieldName = CURRENT };
            CalcEngine = new C1CalcEngine(new DataSourceEngine()) { DataSource = engine };
            // _itemCount holds the last valid item index, not the count. A view with 10 items
            // stores 9, and an empty view stores -1, which makes every item loop in
            // UpdateValueRange run zero times.
            _itemCount = view.GetItemCount() - 1;
            _fieldName = view.GetFieldNames();
        }
    }

    private System.Globalization.CultureInfo _cultureInfo = System.Globalization.CultureInfo.CurrentCulture;
    public CultureInfo Culture
    {
        get { return _cultureInfo; }
        set { _cultureInfo = value;}
    }

    private IFormattableView _view;
    public IFormattableView FormattableView
    {
        get { return _view; }
        private set { _view = value; }
    }

    private C1CalcEngine _calc;
    public C1CalcEngine CalcEngine
    {
        get { return _calc; }
        private set { _calc = value; }
    }

    public void InsertRule(int index, IRule rule, bool updateView = true)
    {
        if (index >= 0 && index <= _ruleModels.Count)
        {
            // Insert accepts an index equal to Count so a rule can be appended. The value range is
            // computed here, from the view's current data, and stored with the snapshot.
            _ruleModels.Insert(index, new RuleSnapshot(rule, GetValueRange(rule)));
            if (updateView)
            {
                Clear();
            }
        }
    }

    public void RemoveAt(int index, bool updateView = true)
    {
        if (index >= 0 && index < _ruleModels.Count)
        {
            _ruleModels.RemoveAt(index);
            if (updateView)
            {
                Clear();
            }
        }
    }

    public void MoveRule(int oldIndex, int newIndex, bool updateView = true)
    {
        if (oldIndex >= 0 && oldIndex < _ruleModels.Count &&
            newIndex >= 0 && newIndex < _ruleModels.Count)
        {
            IRuleMatcher old = _ruleModels[oldIndex];
            _ruleModels.RemoveAt(oldIndex);
            _ruleModels.Insert(newIndex, old);

            if (updateView)
            {
                Clear();
            }
        }
    }

    public void ReplaceRule(int index, IRule rule, bool updateView = true)
    {
        if (index >= 0 && index < _ruleModels.Count)
        {
            // When the snapshot still matches the rule's expression, AppliesTo text and gradient
            // presence, the old snapshot and its value range are kept. Otherwise the range is
            // computed again.
            if (!_ruleModels[index].Matches(rule))
            {
                _ruleModels[index] = new RuleSnapshot(rule, GetValueRange(rule));
            }

            if (updateView)
            {
                Clear();
            }
        }
    }

    public void AddRules(System.Collections.Generic.IEnumerable<IRule> rules, bool updateView = true)
    {
        // The whole list is replaced, so its order becomes the order of the given rules. A null
        // argument leaves it empty.
        _ruleModels.Clear();
        if (rules != null)
        {
            foreach (IRule rule in rules)
            {
                _ruleModels.Add(new RuleSnapshot(rule, GetValueRange(rule)));
            }
        }

        if (updateView)
        {
            Clear();
        }
    }

    public void Clear()
    {
        if (FormattableView != null)
        {
            FormattableView.UpdateView();
        }
    }

    public void RemoveRules(System.Collections.Generic.IEnumerable<IRule> rules,bool updateView = true)
    {
        // Item count and field names are read again, and the calc engine gets a new field source,
        // before the rebuild, so the ranges reflect data that changed in the view.
        if (FormattableView != null)
        {
            FieldSource engine = new FormattableViewFieldSource(FormattableView) { VirtualFieldName = CURRENT };
            CalcEngine.DataSource = engine;
            _itemCount = FormattableView.GetItemCount() - 1;
            _fieldName = FormattableView.GetFieldNames();
        }
        AddRules(rules, updateView);
    }

    public ValueRange GetRuleAt(int index)
    {
        if (index >= 0 && index < _ruleModels.Count)
        {
            return _ruleModels[index].Evaluator;
        }

        // An index out of range gives Empty, the 0 to 0 range.
        return ValueRange.Empty;
    }

    #region Private methods
    private ValueRange GetValueRange(IRule rule)
    {
        // transparent stays true until the first number is parsed. If no cell holds a number, the
        // result stays Empty.
        bool transparent = true;
        ValueRange range = ValueRange.Empty;
        if (FormattableView != null && rule?.AppliesTo != null)
        {
            if (rule.AppliesTo.Count == 0)
            {
                // An empty AppliesTo covers every field of every item.
                UpdateValueRange(_fieldName, 0, _itemCount, ref range, ref transparent);
            }
            else
            {
                foreach (IItemRange r in rule.AppliesTo)
                {
                    ItemRange itemRange = r as ItemRange;
                    if (itemRange != null)
                    {
                        // The range is clamped to existing items. With _itemCount 9, FirstItem 5
                        // and LastItem 20, items 5 to 9 are read. A LastItem below the start reads
                        // nothing.
                        int start = Math.Max(0, Math.Min(itemRange.FirstItem, _itemCount));
                        int end = Math.Min(itemRange.LastItem, _itemCount);
                        UpdateValueRange(_fieldName, start, end, ref range, ref transparent);
                    }
                    else
                    {
                        FieldRange fieldRange = r as FieldRange;
                        if (fieldRange != null)
                        {
                            UpdateValueRange(fieldRange.Fields, 0, _itemCount, ref range, ref transparent);
                        }
                        else
                        {
                            // Range kinds other than these three add nothing to the range.
                            CustomItemRange customItemRange = r as CustomItemRange;
                            if (customItemRange != null)
                            {
                                int start = Math.Max(0, Math.Min(customItemRange.FirstItem, _itemCount));
                                int end = Math.Min(customItemRange.LastItem, _itemCount);
                                UpdateValueRange(customItemRange.Fields, start, end, ref range, ref transparent);
                            }
                        }
                    }
                }
            }
        }

        return range;
    }

    private void UpdateValueRange(System.Collections.Generic.IEnumerable<string> collection, int itemStart, int itemEnd, ref ValueRange range, ref bool transparent)
    {
        if (collection == null)
        {
            return;
        }

        for (int i = itemStart; i <= itemEnd; ++i)
        {
            foreach (string f in collection)
            {
                bool found = false;
                // Fields the view did not report are skipped, so their values are never requested.
                foreach (string fieldName in _fieldName)
                {
                    if (fieldName == f)
                    {
                        found = true;
                        break;
                    }
                }
                if (found)
                {
                    string currentValue = FormattableView.GetValue(i, f)?.ToString();
                    float val;
                    // Null values, and text that does not parse as a float under Culture, leave
                    // the range unchanged.
                    if (currentValue != null && float.TryParse(currentValue, System.Globalization.NumberStyles.Float, this.Culture, out val))
                    {
                        // The first number sets both ends. For example, the values 4, 9 and 2 give
                        // Min 2 and Max 9.
                        if (transparent)
                        {
                            transparent = false;
                            range.Min = val;
                            range.Max = val;
                        }
                        else
                        {
                            range.Min = Math.Min(range.Min, val);
                            range.Max = Math.Max(range.Max, val);
                        }
                    }
                }
            }
        }
    }
    #endregion
}
