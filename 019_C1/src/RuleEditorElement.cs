/*
 * Lays out the whole editor for one rule as a vertical column: type buttons, a name box with a
 * toggle button, the applies-to range, a stop-if-true check box, the solid or gradient condition
 * editor, a format preview with its toolbar, and confirm buttons. Show binds a rule and view
 * options, and UpdateView copies the rule's state into the controls. Change handlers write back
 * into the held rule inside BeginUpdate/EndUpdate. The outermost EndUpdate calls RefreshRule,
 * which reloads the view from the rule. Unless the name is being edited by hand, the rule name
 * follows the active condition editor's display text.
 */
using C1.Framework;
using C1.Win.RulesManager;
using C1.Win.RulesManager.Localization;
using C1.Win.RulesManager.Styles;
using C1.Win.Themes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

/// <summary>
/// The RuleEditorElement represent a editor for change rule properties.
/// </summary>
internal class RuleEditorElement : StyledColumnPanel, IRuleTypePanel, IUpdatable, IAccessibleItem, IDisposable
{
	private AccessibleObject accessibleObject;

	private IRule rule;

	private IRuleEngine engine;

	private ValidatingTextBox nameBox;

	private ExpressionPickerButton editNameButton;

	private CheckBoxRow stopIfTrueRow;

	private TitleElement rangeLabel;

	private TitleElement conditionsLabel;

	private LabelElement formatLabel;

	private FormatPreviewElement preview;

	private FormatToolbar formatToolbar;

	/// <summary>
	/// Nesting depth of updates. Any non-zero value makes IsUpdating true, and every change handler
	/// checks it before writing to the rule.
	/// </summary>
	private int updateCount;

	/// <summary>
	/// When false, the name is derived from the condition editor. When true, the user owns the name
	/// text.
	/// </summary>
	private bool isNameEditable;

	private IViewOptions viewOptions;

	/// <summary>
	/// The order in which children are added is their top-to-bottom order. The gradient editor
	/// starts hidden.
	/// </summary>
	public RuleEditorElement(IRuleEngine ruleEngine)
	{
		engine = ruleEngine;
		base.Style = new Style();
		RuleTypeSelector = new RuleTypePanel();
		RuleNameLabel = new TitleElement(Strings.RuleName, 1);
		nameBox = new ValidatingTextBox
		{
			Enabled = false,
			Name = "RuleName"
		};
		// The picker button becomes the name box's editor surface, and clicking it toggles
		// IsNameEditable.
		nameBox.EditorSurface = editNameButton = new ExpressionPickerButton(IconExtensions.ToSquarePathIcon(IconCatalog.Instance.RangeCaption, 16))
		{
			Name = "EditNameButton",
			ToolTipText = Strings.ToolTip.EnabledDisabledButton
		};
		rangeLabel = new TitleElement(Strings.AppliesTo, 1);
		RangeBox = new ValidatingTextBox
		{
			Name = "SelectionRange"
		};
		// Starts pressed, but UpdateView overwrites this with the rule's StopIfTrue.
		stopIfTrueRow = new CheckBoxRow(Strings.StopIfTrue)
		{
			IsPressed = true
		};
		conditionsLabel = new TitleElement(Strings.FormattingRules, 1);
		SolidEditor = new SolidRuleConditionEditor(engine.Store);
		GradientEditor = new GradientRuleCondition
		{
			Visible = false
		};
		formatLabel = new LabelElement(Strings.Format);
		preview = new FormatPreviewElement();
		formatToolbar = new FormatToolbar();
		RuleControl = new ConfirmButtons();
		RuleTypeSelector.TypeChanged += OnRuleTypeChanged;
		nameBox.EndEdit += OnNameChanged;
		editNameButton.Click += OnEditNameClick;
		RangeBox.EndEdit += OnRangeChanged;
		stopIfTrueRow.CheckBox.Click += OnStopIfTrueClick;
		SolidEditor.PropertyChanged += OnSolidChanged;
		GradientEditor.PropertyChanged += OnGradientChanged;
		formatToolbar.PropertyChanged += OnFormatChanged;
		StyledColumnPanel formatColumn = new StyledColumnPanel();
		((ArrayList)formatColumn.Children).Add(preview);
		((ArrayList)formatColumn.Children).Add(formatToolbar);
		((ArrayList)base.Children).Add(RuleTypeSelector);
		((ArrayList)base.Children).Add(RuleNameLabel);
		((ArrayList)base.Children).Add(nameBox);
		((ArrayList)base.Children).Add(rangeLabel);
		((ArrayList)base.Children).Add(RangeBox);
		((ArrayList)base.Children).Add(stopIfTrueRow);
		((ArrayList)base.Children).Add(conditionsLabel);
		((ArrayList)base.Children).Add(SolidEditor);
		((ArrayList)base.Children).Add(GradientEditor);
		((ArrayList)base.Children).Add(formatLabel);
		((ArrayList)base.Children).Add(formatColumn);
		((ArrayList)base.Children).Add(RuleControl);
	}

	public bool IsNameEditable
	{
		get
		{
			return isNameEditable;
		}
		set
		{
			// Acts only on a real change. The box ends up enabled only if both the flag and
			// viewOptions.CanEditName are true. For example, with CanEditName false, setting true
			// stores the flag but leaves the box disabled.
			if (isNameEditable != value)
			{
				nameBox.Enabled = (isNameEditable = value);
				if (viewOptions != null)
				{
					nameBox.Enabled = nameBox.Enabled & viewOptions.CanEditName;
				}
			}
		}
	}

	public ConfirmButtons RuleControl
	{
		get;
		private set;
	}

	internal TitleElement RuleNameLabel
	{
		get;
		private set;
	}

	internal RuleTypePanel RuleTypeSelector
	{
		get;
		private set;
	}

	internal SolidRuleConditionEditor SolidEditor
	{
		get;
		private set;
	}

	internal GradientRuleCondition GradientEditor
	{
		get;
		private set;
	}

	internal ValidatingTextBox RangeBox
	{
		get;
		private set;
	}

	/// <summary>
	/// Made visible first because UpdateView returns early while the editor is hidden. Name editing
	/// is reset before the update so UpdateView can recompute it from the rule.
	/// </summary>
	public void Show(IRule rule, IViewOptions viewOptions)
	{
		base.Visible = true;
		IsNameEditable = false;
		ApplyViewOptions(viewOptions);
		UpdateView(rule, forceUpdate: true);
	}

	/// <summary>
	/// Collects the visible, enabled parts in top-to-bottom order, expanding composite parts
	/// through their own methods.
	/// </summary>
	public List<Element> GetVisibleElements()
	{
		List<Element> list = new List<Element>();
		if (((Element)RuleTypeSelector).IsVisible && ((Element)RuleTypeSelector).IsEnabled)
		{
			list.AddRange(RuleTypeSelector.GetVisibleButtons());
		}
		if (((Element)nameBox).IsVisible && ((Element)nameBox).IsEnabled)
		{
			list.Add(nameBox);
		}
		if (((Element)RangeBox).IsVisible && ((Element)RangeBox).IsEnabled)
		{
			list.Add(RangeBox);
		}
		if (((Element)SolidEditor).IsVisible && ((Element)SolidEditor).IsEnabled)
		{
			list.AddRange(SolidEditor.ResetWidths());
		}
		if (((Element)GradientEditor).IsVisible && ((Element)GradientEditor).IsEnabled)
		{
			list.AddRange(GradientEditor.ResetWidths());
		}
		if (((Element)formatToolbar).IsVisible && ((Element)formatToolbar).IsEnabled)
		{
			list.AddRange(formatToolbar.ResetHeights());
		}
		if (((Element)RuleControl).IsVisible && ((Element)RuleControl).IsEnabled)
		{
			list.AddRange(RuleControl.ResetHeights());
		}
		return list;
	}

	public void RefreshSolid()
	{
		SolidEditor.ResetValues();
	}

	/// <summary>
	/// The rule is stored even when the method returns early, so handlers and Save still act on it
	/// later.
	/// </summary>
	private void UpdateView(IRule rule, bool forceUpdate = false)
	{
		this.rule = rule;
		if (!base.IsVisible || IsUpdating)
		{
			return;
		}
		// The counter is raised directly, not through BeginUpdate, so the matching decrement at
		// the end does not call RefreshRule again.
		updateCount++;
		RuleTypeSelector.UpdateFromRule(this.rule);
		// The range text is rewritten only when forced, or when the box is visible and currently
		// valid. This lets an invalid entry that the user is still correcting survive ordinary
		// refreshes.
		if (forceUpdate || (((Element)RangeBox).IsVisible && RangeBox.IsValid))
		{
			RangeBox.Text = rule?.AppliesTo != null ? rule.AppliesTo.ToString() : "";
			RangeBox.IsValid = true;
		}
		stopIfTrueRow.CheckBox.SetChecked(this.rule.StopIfTrue);
		SolidEditor.ApplyViewOptions(viewOptions);
		((Element)SolidEditor).Visible &= RuleTypeSelector.Type == RuleTypes.Solid;
		SolidEditor.LoadFromRule(this.rule);
		GradientEditor.ApplyViewOptions(viewOptions);
		((Element)GradientEditor).Visible &= RuleTypeSelector.Type == RuleTypes.Gradient;
		GradientEditor.LoadFromRule(this.rule);
		formatToolbar.RuleType = RuleTypeSelector.Type;
		formatToolbar.LoadFromRule(this.rule);
		preview.ApplyRule(this.rule);
		if (((Element)nameBox).Visible)
		{
			// Once the rule's name differs from the default text, the name becomes editable; this
			// line never turns it off. For example, a rule named by hand stays editable across
			// refreshes.
			IsNameEditable |= this.rule.Name != GetDefaultName();
			nameBox.Text = this.rule.Name;
		}
		updateCount--;
	}

	/// <summary>
	/// Solid and Gradient return their editor's display text; any other type returns an empty
	/// string.
	/// </summary>
	private string GetDefaultName()
	{
		switch (RuleTypeSelector.Type)
		{
		case RuleTypes.Solid:
			return SolidEditor.GetDisplayText();
		case RuleTypes.Gradient:
			return GradientEditor.GetDisplayText();
		default:
			return string.Empty;
		}
	}

	private void OnRuleTypeChanged(object sender, EventArgs e)
	{
		if (IsUpdating || rule == null)
		{
			return;
		}
		BeginUpdate();
		// Any type other than Solid counts as gradient here.
		IVisibilityHost previous = RuleTypeSelector.Type != RuleTypes.Solid ? SolidEditor : GradientEditor;
		IVisibilityHost current = RuleTypeSelector.Type != RuleTypes.Solid ? GradientEditor : SolidEditor;
		previous.Visible = false;
		current.Visible = true;
		// Loading and then saving pushes the newly shown editor's condition into the rule.
		current.LoadFromRule(rule);
		current.SaveToRule(rule);
		if (!IsNameEditable && ((Element)nameBox).Visible)
		{
			rule.Name = current.GetDisplayText();
		}
		formatToolbar.RuleType = RuleTypeSelector.Type;
		formatToolbar.LoadFromRule(rule);
		formatToolbar.SaveToRule(rule);
		// The outermost EndUpdate reloads the whole view from the changed rule.
		EndUpdate();
	}

	/// <summary>
	/// Turning editing off resets the rule name to the default text for the current type.
	/// </summary>
	private void OnEditNameClick(object sender, EventArgs e)
	{
		if (IsUpdating || rule == null)
		{
			return;
		}
		IsNameEditable = !IsNameEditable;
		if (!IsNameEditable)
		{
			rule.Name = GetDefaultName();
		}
	}

	private void OnNameChanged(object sender, EventArgs e)
	{
		if (!IsUpdating && ((Element)nameBox).Visible && IsNameEditable && rule != null)
		{
			rule.Name = nameBox.Text;
		}
	}

	/// <summary>
	/// Runs only when the text really differs from the rule's range. SetRange's result marks
	/// validity. When the text is invalid, the unforced refresh from EndUpdate leaves it in place
	/// because IsValid is false.
	/// </summary>
	private void OnRangeChanged(object sender, EventArgs e)
	{
		if (!IsUpdating && ((Element)RangeBox).Visible && rule != null && rule.AppliesTo != null && rule.AppliesTo.ToString() != RangeBox.Text)
		{
			BeginUpdate();
			RangeBox.IsValid = rule.AppliesTo.SetRange(RangeBox.Text);
			EndUpdate();
		}
	}

	private void OnStopIfTrueClick(object sender, EventArgs e)
	{
		if (!IsUpdating && ((Element)stopIfTrueRow).Visible && rule != null)
		{
			// The rule takes the check box's pressed state after the click.
			rule.StopIfTrue = ((Element)stopIfTrueRow.CheckBox).IsPressed;
		}
	}

	/// <summary>
	/// Writes the toolbar format into the held rule, and EndUpdate then refreshes the view.
	/// </summary>
	private void OnFormatChanged(object sender, EventArgs e)
	{
		if (!IsUpdating && ((Element)formatToolbar).Visible)
		{
			BeginUpdate();
			formatToolbar.SaveToRule(rule);
			EndUpdate();
		}
	}

	private void OnSolidChanged(object sender, EventArgs e)
	{
		if (!IsUpdating && ((Element)SolidEditor).Visible && rule != null)
		{
			BeginUpdate();
			// While the name is derived, the box and the rule name are both set to the new display
			// text before the condition is saved.
			if (!IsNameEditable && ((Element)nameBox).Visible)
			{
				rule.Name = (nameBox.Text = SolidEditor.GetDisplayText());
			}
			SolidEditor.SaveToRule(rule);
			EndUpdate();
		}
	}

	private void OnGradientChanged(object sender, EventArgs e)
	{
		if (!IsUpdating && ((Element)GradientEditor).Visible && rule != null)
		{
			BeginUpdate();
			if (!IsNameEditable && ((Element)nameBox).Visible)
			{
				rule.Name = (nameBox.Text = GradientEditor.GetDisplayText());
			}
			GradientEditor.SaveToRule(rule);
			EndUpdate();
		}
	}

	public void RefreshRule(IRule rule)
	{
		UpdateView(rule, forceUpdate: false);
	}

	/// <summary>
	/// The type is applied first, then the range, then both condition editors and the format
	/// toolbar, whichever of them is visible.
	/// </summary>
	public void Save(IRule rule)
	{
		if (base.IsVisible && !IsUpdating && this.rule != null)
		{
			BeginUpdate();
			RuleTypeSelector.ApplyToRule(this.rule);
			// Saves use the rule held by the editor, and the name box text is written last when the
			// name is shown and editable.
			if (this.rule.AppliesTo != null)
			{
				RangeBox.IsValid = this.rule.AppliesTo.SetRange(RangeBox.Text);
			}
			SolidEditor.SaveToRule(this.rule);
			GradientEditor.SaveToRule(this.rule);
			formatToolbar.SaveToRule(this.rule);
			if (((Element)nameBox).Visible && IsNameEditable && (viewOptions == null || viewOptions.CanEditName))
			{
				this.rule.Name = nameBox.Text;
			}
			EndUpdate();
		}
	}

	/// <summary>
	/// With null options, the current visibility is kept. AllowedRules of 0 hides the whole editor
	/// and the conditions label.
	/// </summary>
	public void ApplyViewOptions(IViewOptions viewOptions)
	{
		this.viewOptions = viewOptions;
		if (this.viewOptions == null)
		{
			return;
		}
		base.Visible &= viewOptions.AllowedRules != 0;
		RuleTypeSelector.ApplyViewOptions(viewOptions);
		((Element)rangeLabel).Visible = viewOptions.IsRangeSelectorVisible;
		((Element)RangeBox).Visible = viewOptions.IsRangeSelectorVisible;
		((Element)stopIfTrueRow).Visible = viewOptions.IsStopIfTrueVisible;
		((Element)conditionsLabel).Visible = viewOptions.IsConditionVisible && viewOptions.AllowedRules != 0;
		SolidEditor.ApplyViewOptions(viewOptions);
		((Element)SolidEditor).Visible &= RuleTypeSelector.Type == RuleTypes.Solid;
		GradientEditor.ApplyViewOptions(viewOptions);
		((Element)GradientEditor).Visible &= RuleTypeSelector.Type == RuleTypes.Gradient;
		formatToolbar.ApplyViewOptions(viewOptions);
		((Element)RuleNameLabel).Visible = viewOptions.IsRuleNameVisible;
		((Element)nameBox).Visible = viewOptions.IsRuleNameVisible;
		((Element)editNameButton).Visible = viewOptions.CanEditName;
		// Without CanEditName, the name box is disabled whatever IsNameEditable holds.
		if (!viewOptions.CanEditName)
		{
			((Element)nameBox).Enabled = false;
		}
	}

	public bool IsUpdating => updateCount != 0;

	public void BeginUpdate()
	{
		updateCount++;
	}

	/// <summary>
	/// An unbalanced call is clamped back to 0. Reaching 0 triggers an unforced refresh.
	/// </summary>
	public void EndUpdate()
	{
		int count = --updateCount;
		if (count <= 0)
		{
			updateCount = 0;
			RefreshRule(rule);
		}
	}

	/// <summary>
	/// A bottom border, scaled for DPI, separates this editor. The preview's top margin matches the
	/// text box top margin.
	/// </summary>
	public override void ApplyStyles(RulesManagerStyles styles)
	{
		base.ApplyStyles(styles);
		if (styles != null)
		{
			base.Style.Margins = 0;
			base.Style.Border = new Thickness(0, 0, 0, DrawingHelpers.DpiScaling.ScaleInt(styles.Common.Line));
			base.Style.BorderColor = styles.Common.LineColor;
			((Element)preview).Style.Margins = new Thickness(0, DrawingHelpers.DpiScaling.ScaleInt(styles.TextBoxes.Margins.Top), 0, 0);
		}
	}

	protected override BaseC1FrameworkStyle CreateThemeStyle(RulesManagerStyles styles)
	{
		return styles?.Common;
	}

	Element IAccessibleItem.OwnerElement => this;

	string IAccessibleItem.Description => string.Empty;

	void IAccessibleItem.Select()
	{
	}

	AccessibleRole IAccessibleItem.Role => AccessibleRole.Pane;

	/// <summary>
	/// Builds a new list each read: accessible type buttons, then the fixed controls, then
	/// accessible confirm buttons.
	/// </summary>
	ArrayList IAccessibleItem.Children
	{
		get
		{
			ArrayList arrayList = new ArrayList();
			foreach (object child in (ArrayList)((Element)RuleTypeSelector).Children)
			{
				if (child is IAccessibleItem)
				{
					arrayList.Add(child);
				}
			}
			arrayList.Add(stopIfTrueRow.CheckBox);
			arrayList.Add(nameBox);
			arrayList.Add(editNameButton);
			arrayList.Add(RangeBox);
			arrayList.Add(SolidEditor);
			arrayList.Add(GradientEditor);
			arrayList.Add(formatToolbar);
			foreach (object child2 in (ArrayList)((Element)RuleControl).Children)
			{
				if (child2 is IAccessibleItem)
				{
					arrayList.Add(child2);
				}
			}
			return arrayList;
		}
	}

	AccessibleObject IAccessibleItem.Accessible
	{
		get
		{
			if (accessibleObject == null)
			{
				accessibleObject = new TextBoxAccessibleObject(this);
			}
			return accessibleObject;
		}
	}

	string IAccessibleItem.Name => "RuleEditor";

	string IAccessibleItem.Value
	{
		get
		{
			// Reports the rule name, or an empty string when there is no rule or no name.
			return rule?.Name ?? string.Empty;
		}
		set
		{
		}
	}

	AccessibleStates IAccessibleItem.States
	{
		get
		{
			AccessibleStates result = AccessibleStates.None;
			if (!IsEnabled || !base.IsVisible)
			{
				result |= AccessibleStates.Unavailable;
			}
			return result;
		}
	}

	void IAccessibleItem.Activate()
	{
	}

	public void Dispose()
	{
		Dispose(disposing: true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Handlers are unhooked before disposal. The name and range boxes unhook EndEdit only while
	/// their TextBox exists.
	/// </summary>
	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (RuleTypeSelector != null)
			{
				RuleTypeSelector.TypeChanged -= OnRuleTypeChanged;
				RuleTypeSelector.Dispose();
			}
			if (editNameButton != null)
			{
				editNameButton.Click -= OnEditNameClick;
			}
			if (nameBox != null)
			{
				if (nameBox.TextBox != null)
				{
					nameBox.EndEdit -= OnNameChanged;
				}
				nameBox.Dispose();
			}
			if (RangeBox != null)
			{
				if (RangeBox.TextBox != null)
				{
					RangeBox.EndEdit -= OnRangeChanged;
				}
				RangeBox.Dispose();
			}
			if (stopIfTrueRow?.CheckBox != null)
			{
				stopIfTrueRow.CheckBox.Click -= OnStopIfTrueClick;
			}
			if (SolidEditor != null)
			{
				SolidEditor.PropertyChanged -= OnSolidChanged;
				SolidEditor.Dispose();
			}
			if (GradientEditor != null)
			{
				GradientEditor.PropertyChanged -= OnGradientChanged;
				GradientEditor.Dispose();
			}
			if (formatToolbar != null)
			{
				formatToolbar.PropertyChanged -= OnFormatChanged;
				formatToolbar.Dispose();
			}
		}
	}
}
