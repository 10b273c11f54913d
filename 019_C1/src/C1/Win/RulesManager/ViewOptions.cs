using System.ComponentModel;
using C1.Win.RulesManager.Localization;
using C1.Win.RulesManager.Model;

namespace C1.Win.RulesManager
{
  /// <summary>
  /// Gets or sets which buttons, checkboxes, and sections appear on the toolbar or the rule editor.
  /// </summary>
  public class ViewOptions : BaseNotifyPropertyChanged, IViewOptions
  {
    /// <summary>
    /// Every option starts permissive: all rule types allowed and every button, check box and
    /// section shown, matching the DefaultValue attributes so the designer serializes only changes.
    /// </summary>
    private RuleTypes _allowedRules = RuleTypes.All;
    private bool _allowEditingName = true;
    private bool _allowChangingPriority = true;
    private bool _isAddButtonVisible = true;
    private bool _isRemoveButtonVisible = true;
    private bool _isRuleNameVisible = true;
    private bool _isExpressionButtonVisible = true;
    private bool _isHeaderVisible = true;
    private bool _isRangeSelectorVisible = true;
    private bool _isConditionVisible = true;
    private bool _isFontStyleVisible = true;
    private bool _isTextAlignVisible = true;
    private bool _isTextColorVisible = true;
    private bool _isBackColorVisible = true;
    private bool _isBorderColorVisible = true;
    private bool _isHistogramVisible = true;
    private bool _isIconsButtonVisible = true;
    private bool _isRuleCheckBoxVisible = true;
    private bool _isStopIfTrueVisible = true;
    /// <summary>
    /// Left at the enum's zero value; the DefaultValue attribute on PopupPlacement assumes that
    /// value is PopupPlacement.Default, so reordering the enum would make the designer misjudge
    /// what to serialize.
    /// </summary>
    private PopupPlacement _popupPlacement;

    /// <summary>
    /// Gets or sets a value indicating which rule types are supported by the <see cref="C1RulesManager"/> control.
    /// </summary>
    [C1Description("ViewOptions.AllowedRules", "A value indicating which rule types are supported by the C1RulesManager control.")]
    [DefaultValue(RuleTypes.All)]
    public RuleTypes AllowedRules
    {
      get { return _allowedRules; }
      // SetProperty from the base class is the single path for every setter here, so bound views
      // are notified through one mechanism whenever an option changes.
      set { SetProperty(ref _allowedRules, value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the end user can edit the rule name using the user interface.
    /// </summary>
    [C1Description("ViewOptions.AllowEditingName", "A value indicating whether the end user can edit the rule name using the user interface.")]
    [DefaultValue(true)]
    public bool CanEditName
    {
      // The public name CanEditName differs from the field and description key AllowEditingName;
      // renaming either side breaks the link between them only by convention, not by compiler
      // check.
      get { return _allowEditingName; }
      set { SetProperty(ref _allowEditingName, value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the Enable/Disable check box is visible in the rule item.
    /// </summary>
    [C1Description("ViewOptions.IsRuleCheckBoxVisible", "A value indicating whether the Enable/Disable check box is visible in the rule item.")]
    [DefaultValue(true)]
    public bool IsRuleCheckBoxVisible
    {
      get { return _isRuleCheckBoxVisible; }
      set { SetProperty(ref _isRuleCheckBoxVisible, value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the StopIfTrue check box is visible in the rule editor.
    /// </summary>
    [C1Description("ViewOptions.IsStopIfTrueVisible", "A value indicating whether the StopIfTrue check box is visible in the rule editor.")]
    [DefaultValue(true)]
    public bool IsStopIfTrueVisible
    {
      get { return _isStopIfTrueVisible; }
      set { SetProperty(ref _isStopIfTrueVisible, value); }
    }

    /// <summary>
    /// Gets a value indicating whether the end user can change the priority of a rule using the user interface.
    /// </summary>
    [C1Description("ViewOptions.AllowChangePriority", "A value indicating whether the end user can change the priority of a rule using the user interface.")]
    [DefaultValue(true)]
    public bool CanChangePriority
    {
      // Same naming split as CanEditName: the property is CanChangePriority while the field and
      // description key use AllowChangingPriority.
      get { return _allowChangingPriority; }
      set { SetProperty(ref _allowChangingPriority, value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the rule name is visible in the rule editor.
    /// </summary>
    [C1Description("ViewOptions.IsRuleNameVisible", "A value indicating whether the rule name is visible in the rule editor.")]
    [DefaultValue(true)]
    public bool IsRuleNameVisible
    {
      get { return _isRuleNameVisible; }
      set { SetProperty(ref _isRuleNameVisible, value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the add new rule button is enabled and visible.
    /// </summary>
    [C1Description("ViewOptions.IsAddButtonVisible", "A value indicating whether the add new rule button is enabled and visible.")]
    [DefaultValue(true)]
    public bool IsAddButtonVisible
    {
      // The description says enabled and visible, so hiding this button is also how the add action
      // is removed from the toolbar.
      get { return _isAddButtonVisible; }
      set { SetProperty(ref _isAddButtonVisible, value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the remove rule button is enabled and visible.
    /// </summary>
    [C1Description("ViewOptions.IsRemoveButtonVisible", "A value indicating whether the remove rule button is enabled and visible.")]
    [DefaultValue(true)]
    public bool IsRemoveButtonVisible
    {
      get { return _isRemoveButtonVisible; }
      set { SetProperty(ref _isRemoveButtonVisible, value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the expression dialog button is enabled.
    /// </summary>
    [C1Description("ViewOptions.IsExpressionButtonVisible", "A value indicating whether the expression dialog button is enabled.")]
    [DefaultValue(true)]
    public bool IsExpressionButtonVisible
    {
      // Despite the Visible suffix, the description speaks only of enabling the expression dialog
      // button.
      get { return _isExpressionButtonVisible; }
      set { SetProperty(ref _isExpressionButtonVisible, value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to show the <see cref="C1RulesManager"/> header.
    /// </summary>
    [C1Description("ViewOptions.IsHeaderVisible", "A value indicating whether to show the C1RulesManager header.")]
    [DefaultValue(true)]
    public bool IsHeaderVisible
    {
      get { return _isHeaderVisible; }
      set { SetProperty(ref _isHeaderVisible, value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to show the <see cref="C1RulesManager"/> range selector element.
    /// </summary>
    [C1Description("ViewOptions.IsRangeSelectorVisible", "A value indicating whether to show the C1RulesManager range selector element.")]
    [DefaultValue(true)]
    public bool IsRangeSelectorVisible
    {
      get { return _isRangeSelectorVisible; }
      set { SetProperty(ref _isRangeSelectorVisible, value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to show the <see cref="C1RulesManager"/> formatting condition element.
    /// </summary>
    [C1Description("ViewOptions.IsConditionVisible", "A value indicating whether to show the C1RulesManager formatting condition element.")]
    [DefaultValue(true)]
    public bool IsConditionVisible
    {
      get { return _isConditionVisible; }
      set { SetProperty(ref _isConditionVisible, value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to show or hide the font style buttons (Bold, Italic) in the format section.
    /// </summary>
    [C1Description("ViewOptions.IsFontStyleVisible", "A value indicating whether to display font style buttons on the format toolbar.")]
    [DefaultValue(true)]
    public bool IsFontStyleVisible
    {
      // The description key differs in wording from the summary (format toolbar versus format
      // section); both describe the same set of buttons.
      get { return _isFontStyleVisible; }
      set { SetProperty(ref _isFontStyleVisible, value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to show or hide the text align button in the format section.
    /// </summary>
    [C1Description("ViewOptions.IsTextAlignVisible", "A value indicating whether to display text alignment button on the format toolbar.")]
    [DefaultValue(true)]
    public bool IsTextAlignVisible
    {
      get { return _isTextAlignVisible; }
      set { SetProperty(ref _isTextAlignVisible, value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to show or hide the text color button in the format section.
    /// </summary>
    [C1Description("ViewOptions.IsTextColorVisible", "A value indicating whether to display text color button on the format toolbar.")]
    [DefaultValue(true)]
    public bool IsTextColorVisible
    {
      get { return _isTextColorVisible; }
      set { SetProperty(ref _isTextColorVisible, value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to show or hide the back color button in the format section.
    /// </summary>
    [C1Description("ViewOptions.IsBackColorVisible", "A value indicating whether to display background color button on the format toolbar.")]
    [DefaultValue(true)]
    public bool IsBackColorVisible
    {
      get { return _isBackColorVisible; }
      set { SetProperty(ref _isBackColorVisible, value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to show or hide the border color button in the format section.
    /// </summary>
    [C1Description("ViewOptions.IsBorderColorVisible", "A value indicating whether to display border color button on the format toolbar.")]
    [DefaultValue(true)]
    public bool IsBorderColorVisible
    {
      get { return _isBorderColorVisible; }
      set { SetProperty(ref _isBorderColorVisible, value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to show or hide the histogram buttons in the format section.
    /// </summary>
    [C1Description("ViewOptions.IsHistogramVisible", "A value indicating whether to display histogram buttons on the format toolbar.")]
    [DefaultValue(true)]
    public bool IsHistogramVisible
    {
      get { return _isHistogramVisible; }
      set { SetProperty(ref _isHistogramVisible, value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to show or hide the icons button in the format section.
    /// </summary>
    [C1Description("ViewOptions.IsIconsButtonVisible", "A value indicating whether to display icons button on the format toolbar.")]
    [DefaultValue(true)]
    public bool IsIconsButtonVisible
    {
      get { return _isIconsButtonVisible; }
      set { SetProperty(ref _isIconsButtonVisible, value); }
    }

    /// <summary>
    /// Determines the placement of the pop-up list.
    /// </summary>
    [C1Description("ViewOptions.PopupPlacement", "Determines the placement of the pop-up list.")]
    [DefaultValue(PopupPlacement.Default)]
    public PopupPlacement PopupPlacement
    {
      get { return _popupPlacement; }
      set { SetProperty(ref _popupPlacement, value); }
    }
  }
}
