/*
 * Edits the condition of a solid rule: a drop-down picks the condition type, and either a single
 * expression editor or a start/end range editor holds its values. Choosing a type shows the
 * matching editor and raises PropertyChanged("Condition"); ending an edit in a visible editor does
 * the same. LoadFromRule parses a rule's expression into the type and value texts through a
 * FilterFormatter, and SaveToRule builds the expression back from them. Both methods wrap their
 * work in BeginUpdate and EndUpdate. The update counter they share suppresses notifications while
 * it is above zero, so values written by LoadFromRule do not raise PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using C1.Framework;
using C1.Win.RulesManager;
using C1.Win.RulesManager.Localization;
using Strings = C1.Win.RulesManager.Localization.Strings;
using Style = C1.Framework.Style;
using System.Windows.Forms;
using System.Collections;

internal class SolidRuleConditionEditor : StyledColumnPanel, IVisibilityHost, IRuleTypePanel, IUpdatable, INotifyPropertyChanged, IAccessibleItem, IDisposable
{
    private LabelElement _lblCondition;
    private DropDownSplitButton<ConditionType> _cmbCondition;
    private ExpressionEditorElement _ctlSelectorText;
    private RangeConditionElement _ctlSelectorValue;
    private FilterFormatter _formatterExFormulaParser;

    private const int ChildSpacing = 4;

    private AccessibleObject _accessibleObject;
    /// <summary>
    /// Nesting depth of BeginUpdate calls; ButtonResources is true whenever it is not zero.
    /// </summary>
    private int updateCount;

    public SolidRuleConditionEditor(IRuleHolder holder)
    {
        // The same formatter parses rule expressions in LoadFromRule and builds them in
        // SaveToRule, with ColumnName set to "CurrentValue".
        _formatterExFormulaParser = new FilterFormatter
        {
            ColumnName = "CurrentValue"
        };

        // initialize selector
        _lblCondition = new LabelElement(Strings.FormattingCondition);

        // initialize formatting condition
        _cmbCondition = new DropDownSplitButton<ConditionType>
        {
            Name = "Condition"
        };

        // initialize 
        _ctlSelectorText = new ExpressionEditorElement(holder)
        {
            Visible = false
        };
        // Both value editors start hidden; cmbCondition_ItemChanged decides which one, if either,
        // is shown.
        _ctlSelectorValue = new RangeConditionElement(holder)
        {
            Visible = false
        };

        // fill formatting condition
        _cmbCondition.AddItems(new[]
        {
            new KeyValuePair<ConditionType, string>(ConditionType.IsNotNull, Strings.ExpressionType.HasData),
            new KeyValuePair<ConditionType, string>(ConditionType.IsNull,  Strings.ExpressionType.NoData),
            new KeyValuePair<ConditionType, string>(ConditionType.Contains, Strings.ExpressionType.TextContains),
            new KeyValuePair<ConditionType, string>(ConditionType.NotContains, Strings.ExpressionType.TextNotContains),
            new KeyValuePair<ConditionType, string>(ConditionType.StartsWith, Strings.ExpressionType.TextStartsWith),
            new KeyValuePair<ConditionType, string>(ConditionType.EndsWith, Strings.ExpressionType.TextEndsWith),
            new KeyValuePair<ConditionType, string>(ConditionType.Delimiter, "-"),
            new KeyValuePair<ConditionType, string>(ConditionType.GreaterThan2, Strings.ExpressionType.GreaterThan),
            new KeyValuePair<ConditionType, string>(ConditionType.GreaterThanOrEqual2, Strings.ExpressionType.GreaterThanOrEqual),
            new KeyValuePair<ConditionType, string>(ConditionType.LessThan2, Strings.ExpressionType.LessThan),
            new KeyValuePair<ConditionType, string>(ConditionType.LessThanOrEqual2, Strings.ExpressionType.LessThanOrEqual),
            new KeyValuePair<ConditionType, string>(ConditionType.Equal2, Strings.ExpressionType.Equal),
            new KeyValuePair<ConditionType, string>(ConditionType.NotEqual2, Strings.ExpressionType.NotEqual),
            new KeyValuePair<ConditionType, string>(ConditionType.Between, Strings.ExpressionType.InRange),
            new KeyValuePair<ConditionType, string>(ConditionType.NotBetween, Strings.ExpressionType.NotInRange),
            new KeyValuePair<ConditionType, string>(ConditionType.Delimiter, "-"),
            new KeyValuePair<ConditionType, string>(ConditionType.None2, Strings.ExpressionType.Formula)});

        // add handlers
        _ctlSelectorText.EndEdit += OnValueChanged;
        // The text editor and both range editors report finished edits through OnValueChanged;
        // Dispose detaches these handlers.
        _ctlSelectorValue.StartEditor.EndEdit += OnValueChanged;
        _ctlSelectorValue.EndEditor.EndEdit += OnValueChanged;
        _cmbCondition.ValueChanged += cmbCondition_ItemChanged;

        // initialize styles
        Style = new Style
        {
            ChildSpacing = DrawingHelpers.DpiScaling.CreateScaledSquareSize(ChildSpacing)
        };

        // add rule selector
        Children.Add(_lblCondition);
        // Child order sets the column order: label, drop-down, then the two editors, of which at
        // most one is visible after a condition is chosen.
        Children.Add(_cmbCondition);
        Children.Add(_ctlSelectorText);
        Children.Add(_ctlSelectorValue);
    }

    /// <summary>
    /// Collects the visible, enabled value controls in this order: drop-down, text editor, then
    /// whatever editors the range element reports as visible. The label is never included.
    /// </summary>
    public List<C1.Framework.Element> ResetWidths()
    {
        var items = new List<C1.Framework.Element>();

        if (_cmbCondition.IsVisible && _cmbCondition.IsEnabled)
        {
            items.Add(_cmbCondition);
        }

        if (_ctlSelectorText.IsVisible && _ctlSelectorText.IsEnabled)
        {
            items.Add(_ctlSelectorText);
        }

        items.AddRange(_ctlSelectorValue.GetVisibleEditors());
        
        return items;
    }

    public void ResetValues()
    {
        _ctlSelectorText.ApplyEngine();
        _ctlSelectorValue.RefreshEngines();
    }

    private bool IsRangeSelector
    {
        get { return (this._cmbCondition.Value == ConditionType.Between || this._cmbCondition.Value == ConditionType.NotBetween); }
    }

    private void cmbCondition_ItemChanged(object sender, EventArgs e)
    {
        // Example: choosing Between hides the text editor and shows the range editor, while
        // choosing Contains or any other unlisted type, such as None2, shows only the text editor.
        switch (_cmbCondition.Value)
        {
            case ConditionType.Delimiter:
            case ConditionType.IsNull:
            case ConditionType.IsNotNull:
                _ctlSelectorText.Visible = false;
                _ctlSelectorValue.Visible = false;
                break;
            case ConditionType.Between:
            case ConditionType.NotBetween:
                _ctlSelectorText.Visible = false;
                _ctlSelectorValue.Visible = true;
                break;
            default:
                _ctlSelectorText.Visible = true;
                _ctlSelectorValue.Visible = false;
                break;
        }

        // Visibility is updated even during an update, but RaisePropertyChanged stays silent while
        // the counter is above zero or the panel is hidden.
        RaisePropertyChanged();
    }

    public void LoadFromRule(IRule rule)
    {
        // Skipped when the panel is hidden or an update is already under way, so a nested load
        // cannot start.
        if (this.IsVisible && !ButtonResources)
        {
            BeginUpdate();

            if (rule == null)
            {
                // With no rule, the condition is reset to IsNotNull and all three value texts are
                // emptied.
                _cmbCondition.Value = ConditionType.IsNotNull;
                _ctlSelectorValue.StartEditor.Text = string.Empty;
                _ctlSelectorValue.EndEditor.Text = string.Empty;
                _ctlSelectorText.Text = string.Empty;
            }
            else
            {
                ConditionType condition;
                string valueText1, valueText2;

                // Parse splits the expression into a condition type and up to two value texts; the
                // second text is only used for range types.
                _formatterExFormulaParser.Parse(rule.Expression, out condition, out valueText1, out valueText2);
                _cmbCondition.Value = condition;

                // Each Text is written only when it differs, so an unchanged value is not assigned
                // again; the editor not used for this type keeps its old text.
                if (IsRangeSelector)
                {
                    if (_ctlSelectorValue.StartEditor.Text != valueText1)
                    {
                        _ctlSelectorValue.StartEditor.Text = valueText1;
                    }

                    if (_ctlSelectorValue.EndEditor.Text != valueText2)
                    {
                        _ctlSelectorValue.EndEditor.Text = valueText2;
                    }
                }
                else
                {
                    if (_ctlSelectorText.Text != valueText1)
                    {
                        _ctlSelectorText.Text = valueText1;
                    }
                }
            }

            EndUpdate();
        }
    }

    public void SaveToRule(IRule rule)
    {
        // Does nothing for a null rule, for a hidden panel, or while an update is in progress.
        if (this.IsVisible && !ButtonResources && rule != null)
        {
            BeginUpdate();

            // The first value comes from StartEditor for range conditions and from the text
            // editor otherwise. The second value is always read from EndEditor, even when the
            // condition is not a range.
            var valueText1 = (IsRangeSelector) ? _ctlSelectorValue.StartEditor.Text : _ctlSelectorText.Text;
            // Example: for Between with start 1 and end 10, the formatter receives Between, "1"
            // and "10".
            rule.Expression = _formatterExFormulaParser.ToExpression(this._cmbCondition.Value, valueText1, _ctlSelectorValue.EndEditor.Text);

            EndUpdate();
        }
    }

    public void ApplyViewOptions(IViewOptions options)
    {
        if (options != null)
        {
            // Example: an AllowedRules value that holds Solid and another flag masks to Solid, so
            // the panel shows if IsConditionVisible is true; without the Solid flag, it is hidden
            // whatever IsConditionVisible says.
            this.Visible = options.IsConditionVisible && (options.AllowedRules & RuleTypes.Solid) == RuleTypes.Solid;
            // One option drives, through a chained assignment, both the range element's pickers
            // and the expression editor's surface.
            _ctlSelectorValue.PickersVisible = _ctlSelectorText.EditorSurface.Visible = options.IsExpressionButtonVisible;
            _cmbCondition.ImageFactory = options.PopupPlacement;
        }
    }

    public string GetDisplayText()
    {
        // Single-value types put the text editor's value into a localized pattern, and range types
        // use the start and end texts. None2, or any unlisted type including Delimiter, gives the
        // custom formula text.
        switch (_cmbCondition.Value)
        {
            case ConditionType.Equal2:
                return string.Format(Strings.EqualTo, _ctlSelectorText.Text);
            case ConditionType.NotEqual2:
                return string.Format(Strings.NotEqualTo, _ctlSelectorText.Text);
            case ConditionType.GreaterThan2:
                return string.Format(Strings.GreaterThan, _ctlSelectorText.Text);
            case ConditionType.GreaterThanOrEqual2:
                return string.Format(Strings.GreaterThanOrEqualTo, _ctlSelectorText.Text);
            case ConditionType.LessThan2:
                return string.Format(Strings.LessThan, _ctlSelectorText.Text);
            case ConditionType.LessThanOrEqual2:
                return string.Format(Strings.LessThanOrEqualTo, _ctlSelectorText.Text);
            case ConditionType.IsNotNull:
                return Strings.ExpressionType.HasData;
            case ConditionType.IsNull:
                return Strings.ExpressionType.NoData;
            case ConditionType.Between:
                return string.Format(Strings.Between, _ctlSelectorValue.StartEditor.Text, _ctlSelectorValue.EndEditor.Text);
            case ConditionType.NotBetween:
                return string.Format(Strings.NotInRangeFromTo, _ctlSelectorValue.StartEditor.Text, _ctlSelectorValue.EndEditor.Text);
            case ConditionType.Contains:
                return string.Format(Strings.TextContains, _ctlSelectorText.Text);
            case ConditionType.NotContains:
                return string.Format(Strings.TextNotContains, _ctlSelectorText.Text);
            case ConditionType.EndsWith:
                return string.Format(Strings.TextEndsWith, _ctlSelectorText.Text);
            case ConditionType.StartsWith:
                return string.Format(Strings.TextStartsWith, _ctlSelectorText.Text);
            case ConditionType.None2:
            default:
                return string.Format(Strings.CustomFormula, _ctlSelectorText.Text);
        }
    }

    public bool ButtonResources
    {
        get { return updateCount != 0; }
    }

    public void BeginUpdate()
    {
        updateCount++;
    }

    public void EndUpdate()
    {
        updateCount--;
        // Clamped so that an extra EndUpdate cannot leave the count negative. Example: two
        // BeginUpdate calls give 2, and two EndUpdate calls bring it back to 0, which makes
        // ButtonResources false. A third EndUpdate would give -1, which is reset to 0.
        if (updateCount <= 0)
        {
            updateCount = 0;
        }
    }

    protected void OnValueChanged(object sender, EventArgs e)
    {
        if (!ButtonResources && this.IsVisible)
        {
            // Only a visible Element sender counts, so an edit that ends in a hidden editor does
            // not raise PropertyChanged.
            var element = sender as C1.Framework.Element;
            if (element != null && element.IsVisible)
            {
                RaisePropertyChanged();
            }
        }
    }

    /// <summary>
    /// Raises the property changed event.
    /// </summary>
    protected void RaisePropertyChanged()
    {
        if (!ButtonResources && this.IsVisible)
        {
            // The property name is always "Condition", whichever part of the condition changed.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Condition"));
        }
    }

    // event declared on INotifyPropertyChanged interface
    public event PropertyChangedEventHandler PropertyChanged;

    #region Com
    C1.Framework.Element IAccessibleItem.OwnerElement
    {
        get
        {
            return this;
        }
    }
    string IAccessibleItem.Description
    {
        get
        {
            return string.Empty;
        }
    }
    void IAccessibleItem.Select()
    {
    }
    AccessibleRole IAccessibleItem.Role
    {
        get
        {
            return AccessibleRole.Pane;
        }
    }
    ArrayList IAccessibleItem.Children
    {
        get
        {
            // A new list is built on each call, holding the drop-down and both editors whatever
            // their visibility, but not the label.
            return new ArrayList
                       { 
                           _cmbCondition,
                           _ctlSelectorText,
                           _ctlSelectorValue
                       };
        }
    }

    AccessibleObject IAccessibleItem.Accessible
    {
        get
        {
            // Created on first request and reused afterwards.
            if (this._accessibleObject == null)
                this._accessibleObject = new TextBoxAccessibleObject(this);
            return _accessibleObject;
        }
    }

    string IAccessibleItem.Name
    {
        get
        {
            return ("SolidRuleCondition");
        }
    }
    string IAccessibleItem.Value
    {
        get
        {
            return string.Empty;
        }
        set
        {
        }
    }

    AccessibleStates IAccessibleItem.States
    {
        get
        {
            System.Windows.Forms.AccessibleStates state = System.Windows.Forms.AccessibleStates.None;
            // Reported as unavailable when the panel is disabled or hidden; otherwise no state
            // flags are set.
            if (!IsEnabled || !this.IsVisible)
                state |= AccessibleStates.Unavailable;
            return state;
        }
    }
    void IAccessibleItem.Activate()
    {
    }
    #endregion

    #region IDisposable

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        // Each child's handlers are detached before that child is disposed, and the range editors
        // are checked for null before they are unhooked.
        if (disposing)
        {
            if (_cmbCondition != null)
            {
                _cmbCondition.ValueChanged -= cmbCondition_ItemChanged;
                _cmbCondition.Dispose();
            }

            if (_ctlSelectorText != null)
            {
                _ctlSelectorText.EndEdit -= OnValueChanged;
                _ctlSelectorText.Dispose();
            }

            if (_ctlSelectorValue != null)
            {
                if (_ctlSelectorValue.StartEditor != null)
                {
                    _ctlSelectorValue.StartEditor.EndEdit -= OnValueChanged;
                }

                if (_ctlSelectorValue.EndEditor != null)
                {
                    _ctlSelectorValue.EndEditor.EndEdit -= OnValueChanged;
                }

                _ctlSelectorValue.Dispose();
            }
        }
    }

    #endregion

    bool IVisibilityHost.Visible
    {
        get { return this.Visible; }
        set
        {
            base.Visible = value;
        }
    }
}
