/*
 * Builds one option row of a combo drop-down: an OptionButton holding a row panel, which holds a
 * text element. The button handles mouse input and copies its pressed and hot flags onto the
 * ComboOptionElement. UpdateStyle picks the row background from the button's flags and the text
 * colour from the element's own flags. Activating the button runs the element's OnClick, which
 * raises the option's Click.
 */
using System;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.InputPanel;

internal class ComboOptionElement : XInputElement
{
	internal ComboOptionElement(InputOption owner) :
		base(owner)
	{
	}
	protected override void Initialize()
	{
		base.Initialize();
		base.Focusable = false;

		_optionElement = new OptionButton(this);

		this._rowPanel = new RowPanel();
		this._txtElem = new TextElement();
		this._txtElem.Text = string.Empty;

		_optionElement.Children.Add(this._rowPanel);
		this._rowPanel.Children.Add(this._txtElem);

		this.Children.Add(_optionElement);
	}

	internal string DisplayText
	{
		get { return this._txtElem.Text; }
		set { this._txtElem.Text = value; }
	}

	/// <summary>
	/// Returns null when the option's owner is not an InputComboBox.
	/// </summary>
	internal XInputComboBox ComboState
	{
		get
		{
			InputComboBox comboBox = InputComponent.Owner as InputComboBox;
			if (comboBox == null)
			{
				return null;
			}

			return comboBox.ComboElement;
		}
	}

	protected override bool UpdateStyle(C1.Framework.DynamicStyle style,
		C1.Framework.Element el)
	{
		C1.Win.InputPanel.InputStyle currentStyle = ((StyleContext)style.Owner).InputStyle;
		C1.Win.InputPanel.StyleColorSet colorSet = currentStyle.ColorSet;

		switch (style.Name)
		{
			case "OptionElement":
			{
				// Only the pressed state (the option the keys highlight) and the hot state change the
				// background; otherwise the base style is kept.
				if (_optionElement.IsPressed)
				{
					style.BackBrushProvider = currentStyle.BrushSet.GetBrushProvider(C1.Win.InputPanel.StyleBrush.MenuPressed);
				}
				else if (_optionElement.IsHot)
				{
					style.BackBrushProvider = currentStyle.BrushSet.GetBrushProvider(C1.Win.InputPanel.StyleBrush.MenuHot);
				}

				break;
			}

			case "OptionText":
			{
				// The text colour reads this element's own flags, which
				// OptionButton.OnStateChanged copies from the button; the disabled colour is used
				// without ConvertForeColor.
				if (this.IsEnabled)
				{
					if (this.IsPressed)
					{
						style.ForeColor = InputComponent.StyleResolver.ConvertForeColor(colorSet[C1.Win.InputPanel.StyleColor.MenuPressedText]);
					}
					else if (this.IsHot)
					{
						style.ForeColor = InputComponent.StyleResolver.ConvertForeColor(colorSet[C1.Win.InputPanel.StyleColor.MenuHotText]);
					}
					else
					{
						style.ForeColor = InputComponent.StyleResolver.ConvertForeColor(colorSet[C1.Win.InputPanel.StyleColor.MenuText]);
					}
				}
				else
				{
					style.ForeColor = colorSet[C1.Win.InputPanel.StyleColor.MenuDisabledText];
				}

				break;
			}

			default:
				return false;
		}

		return true;
	}

	internal override void ApplyStyle(StyleContext styleSet)
	{
		this.EnsureInnerObjectCreated();

		StyleResolver inputEnv = InputComponent.StyleResolver;

		this.Style = styleSet[C1.Win.InputPanel.XCoreStyles.DropDownItem];
		_optionElement.Style = styleSet[C1.Win.InputPanel.XElementStyles.OptionElement];
		_rowPanel.Style = styleSet[C1.Win.InputPanel.XCoreStyles.TextCell];
		_txtElem.Style = inputEnv.CreateStyle(styleSet[C1.Win.InputPanel.XElementStyles.OptionText], false);
	}

	/// <summary>
	/// The base click runs only when the combo is not read-only, but the option's Click is raised
	/// in both cases.
	/// </summary>
	internal override void OnClick()
	{
		if (!this.ComboState.ReadOnly)
		{
			base.OnClick();
		}

		this.OptionInternal.RaiseClick(true);
	}

	private C1.Win.InputPanel.InputOption OptionInternal
	{
		get { return (C1.Win.InputPanel.InputOption)InputComponent; }
	}

	internal void SetHighlight(bool state)
	{
		// The highlight is the pressed state, apart from the hot state of the option under the
		// mouse. Preview key handling is suppressed while the pressed flag changes, and the
		// previous flag is restored afterwards.
		bool oldFlag = false;
		if (this.pkContainer != null)
		{
			oldFlag = this.pkContainer._ignorePreviewKeyDown;
			this.pkContainer._ignorePreviewKeyDown = true;
		}

		_optionElement.IsPressed = state;

		if (this.pkContainer != null)
		{
			this.pkContainer._ignorePreviewKeyDown = oldFlag;
		}
	}

	private C1.Framework.RowPanel _rowPanel;
	private C1.Framework.TextElement _txtElem;
	private OptionButton _optionElement;
}

internal class OptionButton : InteractiveElement
{
	private ComboOptionElement _owner;

	internal OptionButton(ComboOptionElement owner) : base(owner.InputComponent)
	{
		_owner = owner;
	}

	internal ComboOptionElement Owner
	{
		get
		{
			return _owner;
		}
	}

	protected override void Activate()
	{
		// Activation is ignored unless CanInteract allows it.
		if (CanInteract())
		{
			_owner.OnClick();
		}
	}

	public override void OnMouseUp(MouseEventArgs e)
	{
		// Only the left button activates; pressed is cleared after activation, so the highlight
		// drops once the click is handled.
		if (e.Button == MouseButtons.Left)
		{
			Activate();
			this.IsPressed = false;
		}
	}

	public override void OnMouseEnter(EventArgs e)
	{
		XInputComboBox comboBox = _owner.ComboState;
		if (comboBox != null)
		{
			// DateTime ticks are 100 ns, so 1500000 ticks is 0.15 s; hover is ignored for that
			// long after LastDropDownTicks, which must also come from DateTime.UtcNow for the
			// difference to hold.
			if ((DateTime.UtcNow.Ticks - comboBox.LastDropDownTicks) < 1500000)
			{
				return;
			}
		}

		base.OnMouseEnter(e);
	}

	protected override void OnStateChanged(ElementFlags oldState)
	{
		base.OnStateChanged(oldState);

		if (this.Owner != null)
		{
			// Only flags that actually changed are copied to the owner: a pressed change updates
			// its visual state, and a hot change refreshes it.
			if ((this.IsPressed ^ ((oldState & ElementFlags.IsPressed) == ElementFlags.IsPressed)) == true)
			{
				this.Owner.IsPressed = this.IsPressed;
				this.Owner.UpdateVisualState();
			}

			if ((this.IsHot ^ ((oldState & ElementFlags.IsHot) == ElementFlags.IsHot)) == true)
			{
				this.Owner.IsHot = this.IsHot;
				this.Owner.Refresh();
			}
		}
	}
}
