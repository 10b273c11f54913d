/*
 * Keeps a column of RuleItem rows in step with the owner's rule list. Rebuild works only when
 * Rules is not null and the panel is visible. It rebinds the rows that already exist, creates and
 * wires any extra rows it needs, and releases rows left over when the list shrinks. An empty list
 * clears the table. The three visibility flags are pushed into every row when they change and
 * again on each rebuild. The panel tracks the hovered row so that only that row shows its action
 * bar, and it forwards row clicks as ItemClicked with the clicked rule.
 */
using C1.Framework;
using C1.Win.RulesManager;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

/// <summary>
/// Таблица правил
/// </summary>
internal class RulesPanel : StyledColumnPanel, IAccessibleItem
{
	private AccessibleObject _accessibleObject;
	private bool _isEnableButton = true;
	private bool _isMoveButtons = true;

	private bool _isDeleteButtons = true;

	/// <summary>
	/// The row whose action bar is currently shown, or null.
	/// </summary>
	private RuleItem _selectedRuleButton;

	private IRuleEngine _owner;

	public event EventHandler<RuleEventArgs> ItemClicked;

	private void RulesTable_Click(object sender, EventArgs e)
	{
		if (ItemClicked != null)
		{
			if (sender is RuleItem)
			{
				// Raised only for RuleItem senders and only when someone is subscribed.
				ItemClicked(sender, new RuleEventArgs((sender as RuleItem).Rule));
			}
		}
	}

	public RulesPanel(IRuleEngine owner)
	{
		_owner = owner;
		Rebuild();
	}

	public bool EnabledButtonVisible
	{
		get { return _isEnableButton; }
		set
		{
			SetProperty(ref _isEnableButton, value);
		}
	}
	public bool MoveButtonsVisible
	{
		get { return _isMoveButtons; }
		set
		{
			SetProperty(ref _isMoveButtons, value);
		}
	}
	public bool DeleteVisible
	{
		get { return _isDeleteButtons; }
		set
		{
			SetProperty(ref _isDeleteButtons, value);
		}
	}

	public void Show()
	{
		//определить видимость кнопок не через конструктор, а именно тут
		Visible = true;
		// Visible is set first because Rebuild does nothing while IsVisible is false.
		Rebuild();
	}

	/// <summary>
	/// Инициализация строк таблицы
	/// </summary>
	public void Rebuild()
	{
		if (_owner.Rules != null && IsVisible)
		{
			// Hides any open action bar, since rows may now be bound to different rules.
			_selectedRuleButton?.SetActionsVisible(false);
			_selectedRuleButton = null;

			int rulesCount = _owner.Rules.Count<IRule>();

			if (rulesCount == 0)
			{
				DestroyTable();
				return;
			}

			int childCount = Children.Count;
			
			// For example, 5 rules and 3 rows rebind 3 rows and create 2. 2 rules and 4 rows
			// rebind 2 rows and release rows 3 and 2.
			int count = Math.Min(rulesCount, childCount);
			for (int i = 0; i < count; i++)
			{
				RuleItem rb = this.Children[i] as RuleItem;
				InitRuleButtonsProperties(rb);
				rb.Bind(_owner.Rules[i]);
			}

			if (rulesCount > childCount)
			{
				for (int i = count; i < rulesCount; i++)
				{
					RuleItem resultRow = new RuleItem(_owner);
					InitRuleButtonsProperties(resultRow);
					resultRow.Bind(_owner.Rules[i]);
					// New rows get the current styles here, because they are added after styling
					// has already run.
					resultRow.ApplyStyles(CurrentStyles);
					// Only rows created here are wired to the panel's handlers, and those handlers
					// are removed again in ReleaseRuleButtons.
					SubscribeRuleButtonsEvents(resultRow);
					Children.Add(resultRow);
				}
			}
			else if (rulesCount < childCount)
			{
				// Extra rows are removed from the end so the lower indices stay valid during
				// removal.
				for (int i = childCount - 1; i >= count; i--)
				{
					ReleaseRuleButtons(Children[i] as RuleItem);
					Children.RemoveAt(i);
				}
			}
		}
	}

	public List<Element> GetRuleElements()
	{
		List<Element> toFocus = new List<Element>();

		foreach (Element element in Children)
		{
			RuleItem resultRow = element as RuleItem;
			if (resultRow != null)
			{
				toFocus.Add(resultRow);
			}
		}

		return toFocus;
	}

	private void DestroyTable()
	{
		// Every row is released and its handlers are detached before the children are cleared.
		foreach (object child in Children)
		{
			ReleaseRuleButtons(child as RuleItem);
		}
		Children.Clear();
	}

	private void ReleaseRuleButtons(RuleItem item)
	{
		if (item == null)
			return;
		UnsubscribeRuleButtonsEvents(item);
		item.Release();
	}

	private void InitRuleButtonsProperties(RuleItem item)
	{
		if (item == null)
			return;
		item.IsEnabledButtonVisible = EnabledButtonVisible;
		item.AreMoveButtonsVisible = MoveButtonsVisible;
		item.IsDeleteVisible = DeleteVisible;
	}

	private void SubscribeRuleButtonsEvents(RuleItem item)
	{
		if (item == null)
			return;
		item.Clicked += RulesTable_Click;
		item.MouseEnter += RuleButtons_MouseEnter;
		item.MouseLeave += RuleButtons_MouseLeave;
	}

	private void UnsubscribeRuleButtonsEvents(RuleItem item)
	{
		if (item == null)
			return;
		item.Clicked -= RulesTable_Click;
		item.MouseEnter -= RuleButtons_MouseEnter;
		item.MouseLeave -= RuleButtons_MouseLeave;
	}

	private void SetProperty<T>(ref T field, T value)
	{
		// When the value changes, all three flags are pushed into every row again.
		if (!object.Equals(field, value))
		{
			field = value;
			foreach (object child in Children)
			{
				RuleItem item = child as RuleItem;
				if (item != null)
				{
					InitRuleButtonsProperties(item);
				}
			}
		}
	}

	private void RuleButtons_MouseEnter(object sender, EventArgs e)
	{
		// Entering a new row hides the previous row's action bar and shows the new row's bar.
		if (_selectedRuleButton != sender)
		{
			_selectedRuleButton?.SetActionsVisible(false);
			_selectedRuleButton = (RuleItem)sender;
			_selectedRuleButton.SetActionsVisible(true);
		}
	}

	private void RuleButtons_MouseLeave(object sender, EventArgs e)
	{
		if (_selectedRuleButton != null)
		{
			// The row's bounds are turned into screen coordinates and compared with the cursor.
			// The action bar stays visible while the cursor is still inside that rectangle.
			XView view = HostControl as XView;
			Rectangle bounds = view.GetBounds(_selectedRuleButton);
			bounds = view.RectangleToScreen(bounds);
			if (!bounds.Contains(Control.MousePosition))
			{
				_selectedRuleButton.SetActionsVisible(false);
				_selectedRuleButton = null;
			}
		}
	}
	#region
	Element IAccessibleItem.OwnerElement => this;

	string IAccessibleItem.Description => string.Empty;

	void IAccessibleItem.Select()
	{
	}

	AccessibleRole IAccessibleItem.Role => AccessibleRole.List;

	ArrayList IAccessibleItem.Children
	{
		get
		{
			// Lists only the children that implement IAccessibleItem, which are the rule rows.
			ArrayList resultCol = new ArrayList();

			foreach (object child in Children)
			{
				if (child is IAccessibleItem)
				{
					resultCol.Add(child);
				}
			}

			return resultCol;
		}
	}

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

	string IAccessibleItem.Name => "Rules";

	string IAccessibleItem.Value
	{
		get { return string.Empty; }
		set { return; }
	}

	AccessibleStates IAccessibleItem.States
	{
		get
		{
			AccessibleStates states = AccessibleStates.None;

			if (!IsEnabled || !IsVisible)
			{
				states |= AccessibleStates.Unavailable;
			}
			return states;
		}
	}

	void IAccessibleItem.Activate()
	{
	}

	public void Release()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			// Disposal releases every row through DestroyTable.
			DestroyTable();
		}
	}
	#endregion
}
