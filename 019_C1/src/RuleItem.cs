/*
 * Shows one rule as a row with an enable toggle, a format preview, the rule's name and applies-to
 * text, and an action bar with delete, move-up and move-down buttons. Bind fills these children
 * from an IRule and reads the owner's rule list to decide which move buttons are enabled. The
 * toggle writes Rule.Enabled, and the three buttons call Remove, IncreasePriority or
 * DecreasePriority on the owner's rules. Mouse handlers set the hot state and raise MouseEnter and
 * MouseLeave, which a container can use to call SetActionsVisible. Release detaches the child
 * handlers wired in the constructor.
 */
using C1.Win.Themes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.RulesManager;
using C1.Win.RulesManager.Styles;
using C1.Win.RulesManager.Localization;

/// <summary>
/// Строка для отображения правила и кнопок манипуляции с правилом
/// </summary>
internal class RuleItem : StyledRowPanel, IStyledControl, IAccessibleItem
{
	/// <summary>
	/// Created on the first read of IAccessibleItem.Accessible and reused after that.
	/// </summary>
	private AccessibleObject _accessibleObject;

	private CheckBoxToggle _fbEnable;
	private FormatPreviewElement _fbPreview;
	private StyledColumnPanel _textPanel;
	private TextElement _fbRuleName;
	private TextElement _fbDetails;
	private RuleActionBar _btnPanel;

	private IRuleEngine _owner;
	private IRule _rule;

	/// <summary>
	/// These flags start true. Each setter writes the child element only when the value changes,
	/// and Bind applies all of them again.
	/// </summary>
	private bool _deleteButtonVisible = true;
	private bool _moveButtonsVisible = true;
	private bool _enableButtonVisible = true;

	public event EventHandler Clicked;

	public event EventHandler MouseLeave;

	public event EventHandler MouseEnter;

	/// <summary>
	/// The owner-only constructor builds the children first, so Bind can fill them.
	/// </summary>
	public RuleItem(IRule rule, IRuleEngine owner)
		: this(owner)
	{
		Bind(rule);
	}

	public RuleItem(IRuleEngine owner)
	{
		_owner = owner;
		HitTestable = true;
		EqualizeWidths = true;

		Style = new Style
		{
			ChildSpacing = DrawingHelpers.DpiScaling.CreateScaledSquareSize(4),
			VerticalAlignment = Alignment.Center
		};
		// The hot, pressed and hot-pressed states each get their own object from Style.Clone().
		// ApplyStyles later gives all four the same border.
		Style.Hot = Style.Clone();
		Style.Pressed = Style.Clone();
		Style.HotPressed = Style.Clone();

		//чекбокс вкл/выкл
		_fbEnable = new CheckBoxToggle
		{
			Name = "IsEnabled",
			IsPressed = true,
			ToolTipText = Strings.ToolTip.EnabledDisabledButton
		};

		_fbPreview = new FormatPreviewElement();

		//Имя правила
		_fbRuleName = new NameLabel(null);

		//описание правила
		_fbDetails = new AppliesToLabel(null);

		//кнопки операции
		_btnPanel = new RuleActionBar
		{
			Visible = false
		};

		_textPanel = new StyledColumnPanel();
		_textPanel.Children.Add(_fbRuleName);
		_textPanel.Children.Add(_fbDetails);

		_fbEnable.Click += EnableCheckbox_Click;
		_btnPanel.DeleteButton.Clicked += DeleteButton_OnClick;
		_btnPanel.MoveUpButton.Clicked += MoveUp_OnClick;
		_btnPanel.MoveDownButton.Clicked += MoveDown_OnClick;

		Children.Add(_fbEnable);
		Children.Add(_fbPreview);
		Children.Add(_textPanel);
		Children.Add(_btnPanel);
	}

	public IRule Rule
	{
		get
		{
			return _rule;
		}
		private set
		{
			_rule = value;
		}
	}

	/// <summary>
	/// видимость чекбокса вкл/выкл, по умолчанию true
	/// </summary>
	public bool IsEnabledButtonVisible
	{
		get { return _enableButtonVisible; }
		set
		{
			if (_enableButtonVisible != value)
				_enableButtonVisible = _fbEnable.Visible = value;
		}
	}
	/// <summary>
	/// видимость кнопок вверх-вниз
	/// </summary>
	public bool AreMoveButtonsVisible
	{
		get { return _moveButtonsVisible; }
		set
		{
			if (_moveButtonsVisible != value)
				_moveButtonsVisible = _btnPanel.MoveDownButton.Visible = _btnPanel.MoveUpButton.Visible = value;
		}
	}
	/// <summary>
	/// видимость кнопки удаления
	/// </summary>
	public bool IsDeleteVisible
	{
		get { return _deleteButtonVisible; }
		set
		{
			if (_deleteButtonVisible != value)
				_deleteButtonVisible = _btnPanel.DeleteButton.Visible = value;
		}
	}

	/// <summary>
	/// Инициализация правила для отображения
	/// </summary>
	/// <param name="rule"></param>
	public void Bind(IRule rule)
	{
		Rule = rule;
		// The preview clears itself for a null rule; the toggle state is applied only when a rule
		// is given.
		_fbPreview.ApplyRule(Rule);

		// The stored visibility flags are applied again on every bind, so a row that is rebound to
		// another rule keeps its container's settings.
		_fbEnable.Visible = IsEnabledButtonVisible;
		if (Rule != null)
			_fbEnable.SetChecked(Rule.Enabled);
		_btnPanel.DeleteButton.Visible = IsDeleteVisible;
		_btnPanel.MoveDownButton.Visible = _btnPanel.MoveUpButton.Visible = AreMoveButtonsVisible;

		if (rule != null)
		{
			_fbRuleName.Text = Rule.Name;
			_fbDetails.Text = Rule.AppliesTo?.ToString();
			// The rule's position in the owner's list sets which move buttons are enabled. With
			// three rules, index 0 disables Up and index 2 disables Down. A single rule disables
			// both.
			int currentIndex = _owner.Rules.IndexOf(Rule);
			_btnPanel.MoveUpButton.Enabled = currentIndex == 0 ? false : true;
			_btnPanel.MoveDownButton.Enabled = currentIndex == _owner.Rules.Count - 1 ? false : true;
		}
		else
		{
			// With no rule, the texts are cleared and both move buttons are disabled.
			_fbRuleName.Text = "";
			_fbDetails.Text = "";
			_btnPanel.MoveUpButton.Enabled = false;
			_btnPanel.MoveDownButton.Enabled = false;
		}
	}

	/// <summary>
	/// Shows or hides the whole action bar. The visibility flags still decide which of its buttons
	/// are shown.
	/// </summary>
	public void SetActionsVisible(bool value)
	{
		_btnPanel.Visible = value;
	}

	#region Style

	public override void ApplyStyles(RulesManagerStyles styles)
	{
		base.ApplyStyles(styles);
		_btnPanel.ApplyStyles(styles);
		//сдвиг текста
		int move = DrawingHelpers.DpiScaling.ScaleInt(1);

		// With no left margin, the left border is reduced by one scaled pixel. For example, a
		// border of 1 at 100% scaling gives 0. The top border becomes 0 when there is no top
		// margin, and the bottom border is kept as it is.
		int left = Style.Margins.Left > 0 ? Style.Border.Left : Style.Border.Left - move;
		int right = Style.Margins.Right > 0 ? Style.Border.Right : Style.Border.Right - move;
		int top = Style.Margins.Top > 0 ? Style.Border.Top : 0;
		int bottom = Style.Border.Bottom;

		// The same thickness goes to the normal, hot, pressed and hot-pressed styles, so the
		// border is the same in every state.
		Style.Border =
			Style.Hot.Border =
			Style.Pressed.Border =
			Style.HotPressed.Border = new Thickness(left, top, right, bottom);
	}

	protected override BaseC1FrameworkStyle CreateThemeStyle(RulesManagerStyles rulesManagerStyles)
	{
		// The row's theme style is the Rules section of the styles. Null styles give null.
		return rulesManagerStyles?.Rules;
	}

	protected override bool IsChildIncluded(Element e)
	{
		// Only the text column counts as an included child. The toggle, preview and action bar do
		// not.
		return e == _textPanel;
	}

	#endregion Style

	#region Button_Handlers

	private class NameLabel : TitleElement
	{
		public NameLabel(string text)
			: base(text, 1)
		{
		}

		/// <summary>
		/// Removes padding and margins after the base styling, so the name sits tightly above the
		/// applies-to text.
		/// </summary>
		public override void ApplyStyles(RulesManagerStyles styles)
		{
			base.ApplyStyles(styles);
			Style.Padding = 0;
			Style.Margins = 0;
		}

		protected override Font GetStyleFont(RulesManagerStyles rulesManagerStyles)
		{
			// The name uses the Rules section's Font, and the applies-to label uses Font2.
			return rulesManagerStyles?.Rules.Font;
		}
	}

	private class AppliesToLabel : LabelElement
	{
		public AppliesToLabel(string text)
			: base(text)
		{
		}

		public override void ApplyStyles(RulesManagerStyles styles)
		{
			base.ApplyStyles(styles);
			Style.Padding = 0;
			Style.Margins = 0;
		}

		protected override Font GetStyleFont(RulesManagerStyles rulesManagerStyles)
		{
			return rulesManagerStyles?.Rules.Font2;
		}
	}

	public override void OnClick(EventArgs e)
	{
		// The row only raises Clicked. RulesPanel turns this into ItemClicked carrying the bound
		// rule.
		Clicked?.Invoke(this, e);
	}

	private void EnableCheckbox_Click(object sender, EventArgs e)
	{
		// Copies the toggle's pressed state into the bound rule.
		Rule.Enabled = _fbEnable.IsPressed;
	}

	private void DeleteButton_OnClick(object sender, EventArgs e)
	{
		// These handlers change only the owner's rule list. The row does not rebind itself, so its
		// texts and move-button states change only when Bind runs again.
		_owner.Rules.Remove(Rule);
	}

	private void MoveUp_OnClick(object sender, EventArgs e)
	{
		_owner.Rules.IncreasePriority(Rule);
	}

	private void MoveDown_OnClick(object sender, EventArgs e)
	{
		_owner.Rules.DecreasePriority(Rule);
	}
	#endregion

	#region Mouse_Handlers
	public override void OnMouseEnter(EventArgs e)
	{
		// The hot state is applied before the event is raised, so listeners see the row already
		// highlighted.
		ElementExtensions.ApplyHotState(this);
		MouseEnter?.Invoke(this, e);
	}

	public override void OnMouseLeave(EventArgs e)
	{
		ElementExtensions.ClearHotState(this);
		MouseLeave?.Invoke(this, e);
	}

	public override void OnMouseDown(MouseEventArgs e)
	{
		ElementExtensions.PressElement(this, e);
	}

	public override void OnMouseUp(MouseEventArgs e)
	{
		ElementExtensions.ReleaseElement(this, e);
	}
	#endregion

	#region IAccessibleItem
	Element IAccessibleItem.OwnerElement => this;

	string IAccessibleItem.Description => "Click";

	void IAccessibleItem.Select()
	{
	}

	AccessibleRole IAccessibleItem.Role => AccessibleRole.ListItem;

	/// <summary>
	/// A new list is built on each read. It holds the toggle and the three action buttons, but not
	/// the preview or the text column.
	/// </summary>
	ArrayList IAccessibleItem.Children => new ArrayList()
	{
		_fbEnable, _btnPanel.DeleteButton, _btnPanel.MoveUpButton, _btnPanel.MoveDownButton
	};

	AccessibleObject IAccessibleItem.Accessible
	{
		get
		{
			if (_accessibleObject == null)
			{
				_accessibleObject = new TextBoxAccessibleObject(this);
			}

			return _accessibleObject;
		}
	}

	string IAccessibleItem.Name => "Rule";

	string IAccessibleItem.Value
	{
		get { return string.Empty; }
		set { return; }
	}

	/// <summary>
	/// Combines Unavailable, Pressed, Focusable and Focused from the row's current flags.
	/// </summary>
	AccessibleStates IAccessibleItem.States
	{
		get
		{
			AccessibleStates states = AccessibleStates.None;

			if (!IsEnabled || !IsVisible)
			{
				states |= AccessibleStates.Unavailable;
			}
			if (IsPressed)
			{
				states |= AccessibleStates.Pressed;
			}
			if (IsFocusable)
			{
				states |= AccessibleStates.Focusable;
			}
			if (Focused)
			{
				states |= AccessibleStates.Focused;
			}
			return states;
		}
	}

	void IAccessibleItem.Activate()
	{
		// Activation follows the same path as a mouse click, but only when the row is visible and
		// enabled.
		if (IsVisible && IsEnabled)
		{
			OnClick(EventArgs.Empty);
		}
	}

	public void Release()
	{
		// Dispose(true) detaches the four child handlers subscribed in the constructor. RulesPanel
		// calls this before dropping a row.
		Dispose(true);
		GC.SuppressFinalize(this);
	}
	protected virtual void Dispose(bool disposing)
	{
		if (disposing && _btnPanel != null)
		{
			// Each child is null-checked separately before its handler is removed.
			if (_fbEnable != null)
				_fbEnable.Click -= EnableCheckbox_Click;
			if (_btnPanel.DeleteButton != null)
				_btnPanel.DeleteButton.Clicked -= DeleteButton_OnClick;
			if (_btnPanel.MoveUpButton != null)
				_btnPanel.MoveUpButton.Clicked -= MoveUp_OnClick;
			if (_btnPanel.MoveDownButton != null)
				_btnPanel.MoveDownButton.Clicked -= MoveDown_OnClick;
		}
	}
	#endregion

	#region IStyledControl
	/// <summary>
	/// These members forward the IStyledControl members to the element's own Style, Enabled and
	/// Visible.
	/// </summary>
	Style IStyledControl.Style => Style;

	bool IStyledControl.Enabled
	{
		get { return Enabled; }
		set { Enabled = value; }
	}

	bool IStyledControl.Visible
	{
		get { return Visible; }
		set { Visible = value; }
	}
	#endregion
}
