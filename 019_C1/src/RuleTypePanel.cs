/*
 * Presents two tab-like buttons for choosing between a solid-color rule and a gradient rule. The
 * Type setter reduces any value to Solid or Gradient, ignores None, updates which button is
 * pressed, and raises TypeChanged. The event is not raised during an update or while the panel is
 * hidden. UpdateFromRule reads whether the rule's style has a gradient, and ApplyToRule writes the
 * choice back by clearing the gradient or creating one. Both run inside BeginUpdate and EndUpdate,
 * so syncing with a rule never raises TypeChanged. ApplyViewOptions decides which buttons exist
 * and whether the panel is shown.
 */
using C1.Win.Themes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.RulesManager;
using C1.Win.RulesManager.Styles;

using C1.Win.RulesManager.Localization;

/// <summary>
/// Панель выбора типа правила: сплошной цвет или градиент
/// </summary>
internal class RuleTypePanel : StyledRowPanel, IRuleTypePanel, IUpdatable, IDisposable
{
	/// <summary>
	/// True only when view options allow both solid and gradient. When false, the panel still syncs
	/// with rules even while hidden.
	/// </summary>
	private bool _added;
	private RuleTypeButton _rbSolid;
	private RuleTypeButton _rbGradient;

	private RuleTypes _ruleType;

	/// <summary>
	/// Nesting depth of BeginUpdate calls. Zero means the panel is not updating.
	/// </summary>
	private int _updateCounter;

	public event EventHandler TypeChanged;

	public RuleTypePanel()
	{
		// Starts as Solid, matching the solid button that is created pressed.
		_ruleType = RuleTypes.Solid;
		EqualizeWidths = true;
		_rbSolid = new RuleTypeButton(Strings.SolidColor)
		{
			IsPressed = true,
			Name = "SolidRule"
		};
		_rbSolid.Click += Radio_Click;
		Children.Add(_rbSolid);

		_rbGradient = new RuleTypeButton(Strings.Gradient)
		{
			Name = "GradientRule"
		};
		_rbGradient.Click += Radio_Click;
		Children.Add(_rbGradient);
	}
	/// <summary>
	/// текущий тип в панели
	/// </summary>
	public RuleTypes Type
	{
		get { return _ruleType; }
		set
		{
			if (value == RuleTypes.None)
				return;

			// Any value other than Gradient, such as All, becomes Solid.
			var valueResult = value == RuleTypes.Gradient ? RuleTypes.Gradient : RuleTypes.Solid;
			if (_ruleType != valueResult)
			{
				_ruleType = valueResult;

				_rbGradient.IsPressed = _ruleType == RuleTypes.Gradient;
				_rbSolid.IsPressed = _ruleType == RuleTypes.Solid;
				// Both pressed states change together before the event, so handlers see a
				// consistent pair.
				RaiseChanged();
			}
		}
	}

	/// <summary>
	/// кнопка для типа
	/// </summary>
	public StyledButton GetButton(RuleTypes types)
	{
		switch (types)
		{
			case RuleTypes.Solid:
			// All maps to the solid button. Any value not listed gives null.
			case RuleTypes.All:
				return _rbSolid;

			case RuleTypes.Gradient:
				return _rbGradient;
		}
		return null;
	}

	/// <summary>
	/// Only buttons that are both visible and enabled are included, with solid first.
	/// </summary>
	public List<Element> GetVisibleButtons()
	{
		List<Element> buttons = new List<Element>();
		if (_rbSolid.IsVisible && _rbSolid.IsEnabled)
		{
			buttons.Add(_rbSolid);
		}
		if (_rbGradient.IsVisible && _rbGradient.IsEnabled)
		{
			buttons.Add(_rbGradient);
		}

		return buttons;
	}

	private void Radio_Click(object sender, EventArgs e)
	{
		if (sender == _rbSolid)
		{
			Type = RuleTypes.Solid;
		}
		else if (sender == _rbGradient)
		{
			Type = RuleTypes.Gradient;
		}
	}

	private void RaiseChanged()
	{
		// No event is raised inside Begin/EndUpdate, so UpdateFromRule and ApplyToRule never raise
		// TypeChanged.
		if (!IsUpdating && IsVisible)
		{
			TypeChanged?.Invoke(this, EventArgs.Empty);
		}
	}

	private bool IsSetupInternally
	{
		// For example, if both types are allowed but IsConditionVisible hides the panel, this is
		// false and the rule is neither read nor written.
		get { return (IsVisible || !_added) && !IsUpdating; }
	}
	protected override bool IsChildIncluded(Element e)
	{
		return true;
	}
	#region Apply value

	public void ApplyViewOptions(IViewOptions viewOptions)
	{
		if (viewOptions != null)
		{
			// Each button is shown only when its bit is set in AllowedRules.
			_rbSolid.Visible = (viewOptions.AllowedRules & RuleTypes.Solid) == RuleTypes.Solid;
			_rbGradient.Visible = (viewOptions.AllowedRules & RuleTypes.Gradient) == RuleTypes.Gradient;
			_added = _rbSolid.Visible && _rbGradient.Visible;
			Visible = _added && viewOptions.IsConditionVisible;
		}
	}

	public void UpdateFromRule(IRule rule)
	{
		if (IsSetupInternally)
		{
			BeginUpdate();

			bool empty = true;
			if (rule?.Style != null)
			{
				// A rule counts as solid when it has no gradient. A rule
				// with no style also counts as solid.
				empty = rule.Style.Gradient == null;
			}

			// A rule without a gradient picks Solid when the solid button is shown. Otherwise the
			// gradient button is used if it is shown.
			if (empty && _rbSolid.Visible)
			{
				Type = RuleTypes.Solid;
			}
			else if (_rbGradient.Visible)
			{
				Type = RuleTypes.Gradient;
			}
			else
			{
				// The setter ignores None, so the current type stays unchanged.
				Type = RuleTypes.None;
			}

			EndUpdate();
		}
	}

	public void ApplyToRule(IRule rule)
	{
		if (IsSetupInternally && rule?.Style != null)
		{
			BeginUpdate();

			// Choosing Gradient keeps any existing gradient settings and only creates new ones
			// when there are none.
			if (Type == RuleTypes.Solid)
			{
				rule.Style.Gradient = null;
			}
			else if (Type == RuleTypes.Gradient && rule.Style.Gradient == null)
			{
				rule.Style.Gradient = new GradientSettings();
			}

			EndUpdate();
		}
	}
	#endregion
	public bool IsUpdating
	{
		get
		{
			return _updateCounter != 0;
		}
	}

	public void BeginUpdate()
	{
		_updateCounter++;
	}

	public void EndUpdate()
	{
		// The counter is clamped at zero. An extra EndUpdate at 0 decrements to -1 and is reset to
		// 0.
		_updateCounter = Math.Max(--_updateCounter, 0);
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			// Detaches the click handler attached to each button in the constructor.
			if (_rbSolid != null)
				_rbSolid.Click -= Radio_Click;
			if (_rbGradient != null)
				_rbGradient.Click -= Radio_Click;
		}
	}

	/// <summary>
	/// Кнопка, разделяющая типы создания правил 
	/// </summary>
	private class RuleTypeButton : StyledButton
	{
		/// <summary>
		/// Opened in locked editor mode and styled from the TabButton style of the Buttons section.
		/// </summary>
		public RuleTypeButton(string text)
			: base(EditorMode.Locked, text)
		{
		}

		protected override BaseC1FrameworkStyle CreateThemeStyle(RulesManagerStyles rulesManagerStyles)
		{
			return rulesManagerStyles?.Buttons.TabButton;
		}
	}
}
