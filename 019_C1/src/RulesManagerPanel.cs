/*
 * A column panel that lists the rules of an IRuleEngine, lets the user add or edit a rule in a
 * full rule editor, and reverts or removes that rule on cancel. The constructor stacks a header,
 * the rule list, a hidden editor and an add button, and wires their events. Clicking a rule or the
 * add button calls EditFullRule, which swaps the list for the editor; OK leads to EndEditFullRule
 * and Cancel to CancelEditFullRule, and both bring the list back. _targetRule and _initialRule
 * carry the edited rule and its snapshot between these calls. Show rebuilds the view, guarded by a
 * BeginUpdate/EndUpdate counter, and every option change runs through options_PropertyChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using C1.Framework;
using C1.Win.RulesManager;
using C1.Win.RulesManager.Localization;
using C1.Win.RulesManager.Styles;
using C1.Win.Themes;

internal class RulesManagerPanel : StyledColumnPanel, ITooltipRulesHost, IStyledControl, IDisposable, IUpdatable
{
    /// <summary>
    /// Nesting depth of BeginUpdate calls. Show does nothing while it is nonzero, and Show raises
    /// it itself during its own work, so a Show reached from inside a rebuild returns early.
    /// </summary>
    private int _beginUpdateCount;

    private IViewOptions _options;

    private IRuleEngine _rules;
    private RulesHeaderElement _header;
    private RulesPanel _repeater;
    private AddRuleButton _ruleEditorProxy;

    /// <summary>
    /// Clone of the edited rule, taken when editing starts. Null means the rule being edited is a
    /// new one.
    /// </summary>
    private IRule _initialRule;
    private RuleEditorElement _fullRuleEditor;
    /// <summary>
    /// The rule open in the full editor, or null when the editor is closed. Show derives the
    /// editor's visibility from this field.
    /// </summary>
    private IRule _targetRule;

    private EventHandler<BeforeTooltipShowEventArgs> _beforeTooltipShow;

    public RulesManagerPanel(IRuleEngine rules)
    {
        this._rules = rules;

        this._header = new RulesHeaderElement();
        this._repeater = new RulesPanel(rules);
        this._fullRuleEditor = new RuleEditorElement(rules) { Visible = false };
        _ruleEditorProxy = new AddRuleButton() { Name = "AddRule" }; ;

        // hook up events when one performs edit/remove a rule
        this._repeater.ItemClicked += repeater_EditFullRule;
        _fullRuleEditor.RuleControl.CancelButtonClick += fullRuleEditor_Cancel;
        _fullRuleEditor.RuleControl.OkClicked += fullRuleEditor_EndEdit;
        _ruleEditorProxy.Click += ruleEditorProxy_Click;

        Children.Add(this._header);
        Children.Add(this._repeater);
        Children.Add(_fullRuleEditor);
        Children.Add(_ruleEditorProxy);

        // Assigning Options runs options_PropertyChanged once, which applies the options to the
        // children and calls Show. It has to come after all the children exist.
        Options = new ViewOptions();
    }

    #region Private Methods
    /// <summary>
    /// Reacts to every option change the same way, whichever property changed: it reapplies all
    /// options and then rebuilds. The add button is shown only when both the condition and the add
    /// button are enabled in the options.
    /// </summary>
    void options_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        _fullRuleEditor.ApplyViewOptions(Options);
        _header.Visible = Options.IsHeaderVisible;
        _repeater.EnabledButtonVisible = Options.IsRuleCheckBoxVisible;

        CalculateMoveButtonsState();
        _ruleEditorProxy.Visible = Options.IsConditionVisible && Options.IsAddButtonVisible;

        Show();
    }
    private void rules_ListChanged(object sender, ListChangedEventArgs e)
    {
        Show();
    }
    #endregion

    #region Private Events
    private void repeater_EditFullRule(object sender, RuleEventArgs e)
    {
        EditFullRule(e.Rule);
    }
    private void ruleEditorProxy_Click(object sender, EventArgs e)
    {
        EditFullRule(null);
    }
    private void fullRuleEditor_EndEdit(object sender, EventArgs e)
    {
        EndEditFullRule(this._targetRule);
    }
    private void fullRuleEditor_Cancel(object sender, EventArgs e)
    {
        CancelEditFullRule();
    }

    /// <summary>
    /// Adds the rule only if the engine does not already hold it. A new rule was already added when
    /// editing began, so it is not listed twice.
    /// </summary>
    private void EndEditFullRule(IRule rule)
    {
        _fullRuleEditor.Visible = false;
        this._repeater.Show();

        if (rule != null && !this._rules.Rules.Contains(rule))
            this._rules.Rules.Add(rule);

        this._targetRule = null;
        this._initialRule = null;
    }

    /// <summary>
    /// Does nothing when the options allow no rule types. A null rule means add: a default rule is
    /// created and put into the engine at once, so the editor works on a live rule. An existing
    /// rule is cloned first so that Cancel can restore it.
    /// </summary>
    private void EditFullRule(IRule rule)
    {
        if (Options.AllowedRules != RuleTypes.None)
        {
            // NULL indicates a new rule
            if (rule == null)
            {
                this._targetRule = rule = CreateDefaultRule();
                this._initialRule = null;
                // add the rule so it can update within
                this._rules.Rules.Add(_targetRule);
            }
            else
            {
                this._targetRule = rule;
                this._initialRule = (IRule)rule.Clone();
            }

            this._repeater.Visible = false;
            _fullRuleEditor.Show(rule, Options);

            // If the editor's type selector shows a different type from the rule's own, the rule
            // is saved from the editor right away.
            if (RuleTypeExtensions.GetRuleType(rule) != _fullRuleEditor.RuleTypeSelector.Type)
                _fullRuleEditor.Save(rule);
        }
    }

    /// <summary>
    /// Closes the editor and shows the list first. An edited rule then gets its snapshot's settings
    /// copied back onto the same object, which keeps its identity in the engine. A new rule, which
    /// has no snapshot, is removed from the engine instead.
    /// </summary>
    private void CancelEditFullRule()
    {
        _fullRuleEditor.Visible = false;
        this._repeater.Show();

        if (this._targetRule != null)
        {
            IRule rule = this._targetRule;
            this._targetRule = null;

            // an edited rule gets its original settings back
            if (this._initialRule != null)
            {
                // AppliesTo is cleared and refilled rather than replaced, so the rule keeps its
                // own collection object.
                rule.AppliesTo.Clear();
                rule.AppliesTo.AddRange(this._initialRule.AppliesTo);
                rule.Style = this._initialRule.Style;
                rule.Expression = this._initialRule.Expression;
                rule.Name = this._initialRule.Name;
                rule.StopIfTrue = this._initialRule.StopIfTrue;
                rule.Enabled = this._initialRule.Enabled;
                this._initialRule = null;
                return;
            }

            // a new rule is removed again
            if (this._rules.Rules.Contains(rule))
                this._rules.Rules.Remove(rule);
        }
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// The move and delete buttons need both the matching option and an engine rule list that
    /// allows removal.
    /// </summary>
    private void CalculateMoveButtonsState()
    {
        bool allowRemove = this._rules.Rules.AllowRemove;
        this._repeater.MoveButtonsVisible = Options.CanChangePriority && allowRemove;
        this._repeater.DeleteVisible = Options.IsRemoveButtonVisible && allowRemove;
    }

    /// <summary>
    /// A new rule is a Rule with an empty ItemStyle and default values for everything else.
    /// </summary>
    private IRule CreateDefaultRule()
    {
        return new Rule()
        {
            Style = new ItemStyle() { }
        };
    }
    #endregion

    // Layout should logically be handled by the child so that it can decide for itself.
    // This limits noise where the assumption is that the parent element must size out the
    // child to the size of the work area. Any children that should break out of this should
    // simply calculate Width differently.
    protected override void LayoutChildren(System.Drawing.Graphics g)
    {
        foreach(object item in this.Children)
        {
            ((Element)item).Width = this.Width;
        }
        base.LayoutChildren(g);
    }
    protected override void OnRightToLeftChanged()
    {
        base.OnRightToLeftChanged();
        ApplyStyles(this.CurrentStyles);
    }
    public override void ApplyStyles(RulesManagerStyles styles)
    {
        base.ApplyStyles(styles);

        // The base styles are still applied for null input; only the host-level styling below is
        // skipped.
        if (null == styles)
            return;

        XView view = this.HostControl as XView;
        if (null != view)
        {
            // Host styling happens only when the panel sits in an XView whose parent is a
            // C1RulesManager. The common style then sets the view's colors, padding and margins,
            // and the corner style is stored on the manager before ApplyCornerStyle is called.
            C1RulesManager rulesManager = base.HostControl.Parent as C1RulesManager;
            if (null != rulesManager)
            {
                CommonStyle common = styles.Common;
                view.BackColor = common.EmptyBackColor;
                view.BorderColor = common.BorderColor;
                view.Padding = (Padding)common.Padding;
                view.Margin = (Padding)common.Margins;
                rulesManager._cornerStyle = common.Corners;
                rulesManager.ApplyCornerStyle();
            }
        }
    }

    #region Public Methods and Properties
    public IViewOptions Options
    {
        get
        {
            return this._options;
        }
        set
        {
            // Assigning the current instance again does nothing. Null is replaced by a fresh
            // ViewOptions, so Options is never null after the setter runs. The handler moves from
            // the old object to the new one and runs once right away so the new options take
            // effect.
            if (this._options != value)
            {
                if (this._options != null)
                    this._options.PropertyChanged -= options_PropertyChanged;

                this._options = value ?? new ViewOptions();
                this._options.PropertyChanged += options_PropertyChanged;
                this.options_PropertyChanged(this._options, new PropertyChangedEventArgs("Options"));
            }
        }
    }

    internal RulesPanel RuleList
    {
        get
        {
            return this._repeater;
        }
    }

    internal StyledButton AddButton
    {
        get
        {
            return this._ruleEditorProxy;
        }
    }

    /// <summary>
    /// Returns early while updating. The counter is raised around the rebuild, so any Show
    /// triggered during it is skipped.
    /// </summary>
    public void Show()
    {
        if (IsUpdating)
            return;

        this._beginUpdateCount++;
        CalculateMoveButtonsState();
        this._repeater.Rebuild();

        // The editor is visible exactly when a rule is being edited, and it is refreshed with that
        // rule, which may be null.
        this._fullRuleEditor.Visible = this._targetRule != null;
        _fullRuleEditor.RefreshRule(this._targetRule);

        this._beginUpdateCount--;
    }

    /// <summary>
    /// Returns a new list on each call: the rule elements, then the editor's visible elements, then
    /// the add button.
    /// </summary>
    public List<Element> GetElements()
    {
        List<Element> items = new List<Element>();
        items.AddRange(this._repeater.GetRuleElements());
        items.AddRange(this._fullRuleEditor.GetVisibleElements());
        items.Add(_ruleEditorProxy);
        return items;
    }

    public void Hide()
    {
        this._fullRuleEditor.RefreshSolid();
    }

    /// <summary>
    /// The panel's accessibility children in a fixed order: the list, the editor and the add
    /// button. RulesPanelAccessibleObject indexes into this list.
    /// </summary>
    public ArrayList GetItems()
    {
        return new ArrayList { this._repeater, _fullRuleEditor, _ruleEditorProxy };
    }


    public event EventHandler<BeforeTooltipShowEventArgs> TooltipShowing
    {
        add { _beforeTooltipShow += value; }
        remove { _beforeTooltipShow -= value; }
    }

    /// <summary>
    /// Raised only when there is at least one subscriber.
    /// </summary>
    public void RaiseTooltipShowing(BeforeTooltipShowEventArgs args)
    {
        if (_beforeTooltipShow != null)
            _beforeTooltipShow(this, args);
    }
    #endregion

    #region Insulation
    /// <summary>
    /// Decrements the counter; once it is zero or below, it is clamped to zero and the view is
    /// rebuilt. An EndUpdate without a matching BeginUpdate therefore still rebuilds: the count
    /// goes from 0 to -1, is reset to 0, and Show runs.
    /// </summary>
    public void EndUpdate()
    {
        if (--_beginUpdateCount <= 0)
        {
            _beginUpdateCount = 0;
            Show();
        }
    }
    public void BeginUpdate()
    {
        _beginUpdateCount++;
    }
    public bool IsUpdating
    {
        get { return _beginUpdateCount != 0; }
    }
    #endregion

    #region Dispose
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    /// <summary>
    /// Detaches the handlers attached by the constructor and the Options setter, releases the rule
    /// list and disposes the editor.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (_options != null)
                _options.PropertyChanged -= options_PropertyChanged;

            if (_ruleEditorProxy != null)
                _ruleEditorProxy.Click -= ruleEditorProxy_Click;

            if (_repeater != null)
            {
                _repeater.ItemClicked -= repeater_EditFullRule;
                _repeater.Release();
            }

            if (_fullRuleEditor != null)
            {
                if (_fullRuleEditor.RuleControl != null)
                {
                    _fullRuleEditor.RuleControl.OkClicked -= fullRuleEditor_EndEdit;
                    _fullRuleEditor.RuleControl.CancelButtonClick -= fullRuleEditor_Cancel;
                }
                _fullRuleEditor.Dispose();
            }
        }
    }
    #endregion

    #region IStyledControl
    C1.Framework.Style IStyledControl.Style
    {
        get
        {
            return Style;
        }
    }

    bool IStyledControl.Enabled
    {
        get
        {
            return Enabled;
        }
        set
        {
            Enabled = value;
        }
    }

    bool IStyledControl.Visible
    {
        get
        {
            return Visible;
        }
        set
        {
            Visible = value;
        }
    }
    #endregion

    /// <summary>
    /// The panel's add button: read-only mode with the localized AddRule caption. It is styled from
    /// the theme's add-rule button style, or gets no style when no styles are given.
    /// </summary>
    private class AddRuleButton : StyledButton
    {
        public AddRuleButton()
            : base(EditorMode.ReadOnly, Strings.AddRule)
        {
        }

        protected override BaseC1FrameworkStyle CreateThemeStyle(RulesManagerStyles styles)
        {
            return styles?.Buttons.AddRuleButton;
        }
    }
}
