/*
 * Shows an InputProgressBar as an outer element holding one ProgressBarElement, which stores the
 * range and value and also receives clicks, raising them as the component's Click. The Minimum and
 * Maximum setters move the other bound and Value along with them, and only a real change of Value
 * reaches the owner's OnValueChanged. ApplyStyle assigns the outer, inner and progress styles, and
 * UpdateStyle fills the inner and progress parts with brushes chosen by the enabled state.
 */
using System;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.InputPanel;

internal class ProgressBarItemElement : XInputElement
{
	private C1.Framework.ProgressBarElement _mouseReceiver;
	private int _progressHeight = 10;

	internal ProgressBarItemElement(InputProgressBar owner) :
		base(owner)
	{
	}
	/// <summary>
	/// The element is hit-testable so clicks land on it, and each click raises the owning
	/// component's Click with true.
	/// </summary>
	private class ProgressBarClickElement : C1.Framework.ProgressBarElement
	{
		private ProgressBarItemElement _editor;

		internal ProgressBarClickElement(ProgressBarItemElement editor)
		{
			_editor = editor;
			this.HitTestable = true;
		}

		public override void OnClick(EventArgs e)
		{
			_editor.InputComponent.RaiseClick(true);
		}
	}

	protected override void Initialize()
	{
		base.Initialize();
		base.Focusable = false;
		_mouseReceiver = new ProgressBarClickElement(this);
		// The default range is 0 to 100, starting at 0.
		_mouseReceiver.Maximum = 100;
		_mouseReceiver.Minimum = 0;
		_mouseReceiver.Value = 0;
		this.Children.Add(_mouseReceiver);
	}

	internal int Value
	{
		get { return _mouseReceiver.Value; }
		set
		{
			if (_mouseReceiver.Value == value)
			{
				return;
			}
			// An out-of-range value goes through the InputUtil range checks, labelled with the
			// public property name, before it is stored.
			if (value < _mouseReceiver.Minimum)
			{
				InputUtil.ConstraintGE(value, _mouseReceiver.Minimum,
					"InputProgressBar.Value");
			}
			if (value > _mouseReceiver.Maximum)
			{
				InputUtil.ConstraintLE(value, _mouseReceiver.Maximum,
					"InputProgressBar.Value");
			}
			_mouseReceiver.Value = value;
			this.OwnerInternal.OnValueChanged();
		}
	}

	internal int Minimum
	{
		get { return _mouseReceiver.Minimum; }
		set
		{
			if (_mouseReceiver.Minimum == value)
			{
				return;
			}
			// Example: with a range of 0 to 100 and Value 5, setting Minimum to 150 first raises
			// Maximum to 150, then stores Minimum, then pulls Value up to 150 through the Value
			// setter, which raises OnValueChanged.
			if (_mouseReceiver.Maximum < value)
			{
				this.Maximum = value;
			}
			_mouseReceiver.Minimum = value;
			if (_mouseReceiver.Value < value)
			{
				this.Value = value;
			}
		}
	}

	internal int Maximum
	{
		get { return _mouseReceiver.Maximum; }
		set
		{
			if (_mouseReceiver.Maximum == value)
			{
				return;
			}
			// Mirrors Minimum: lowering Maximum below Minimum drags Minimum down first, and then
			// Value is clamped down to the new Maximum.
			if (_mouseReceiver.Minimum > value)
			{
				this.Minimum = value;
			}
			_mouseReceiver.Maximum = value;
			if (_mouseReceiver.Value > value)
			{
				this.Value = value;
			}
		}
	}

	internal int InnerPadding
	{
		get { return _progressHeight; }
		set { _progressHeight = value; }
	}

	/// <summary>
	/// Returns -1 while the inner bar sizes itself automatically; the setter writes the inner bar's
	/// Height.
	/// </summary>
	internal override int ElementHeight
	{
		get
		{
			if (false == _mouseReceiver.AutoHeight)
			{
				return _mouseReceiver.Height;
			}
			return -1;
		}
		set
		{
			_mouseReceiver.Height = value;
		}
	}

	internal override int ElementWidth
	{
		get
		{
			if (false == _mouseReceiver.AutoWidth)
			{
				return _mouseReceiver.Width;
			}
			return -1;
		}
		set
		{
			_mouseReceiver.Width = value;
		}
	}

	/// <summary>
	/// Layout sizes the inner bar, not this outer element.
	/// </summary>
	internal override Element LayoutElement
	{
		get
		{
			return _mouseReceiver;
		}
	}

	protected override bool UpdateStyle(C1.Framework.DynamicStyle style, C1.Framework.Element el)
	{
		C1.Win.InputPanel.InputStyle currentStyle = ((StyleContext)style.Owner).InputStyle;
		C1.Win.InputPanel.StyleColorSet colorSet = currentStyle.ColorSet;

		switch (style.Name)
		{
			case "ProgressBarInner":
			{
				// Uses a one-pixel border; the disabled state takes the disabled border and box
				// background colours.
				style.Border = new Thickness(1, 1, 1, 1);

				if (!this.IsEnabled)
				{
					style.BorderBrush = colorSet.GetBrush(C1.Win.InputPanel.StyleColor.ProgressBarDisabledBorder);
					style.BackBrushProvider = colorSet.GetBrushProvider(C1.Win.InputPanel.StyleColor.BoxDisabledBackground);
				}
				else
				{
					style.BorderBrush = colorSet.GetBrush(C1.Win.InputPanel.StyleColor.ProgressBarBorder);
					style.BackBrushProvider = colorSet.GetBrushProvider(C1.Win.InputPanel.StyleColor.BoxBackground);
				}

				break;
			}

			case "ProgressBarProgress":
			{
				if (!this.IsEnabled)
				{
					style.BackBrushProvider = currentStyle.BrushSet.GetBrushProvider(C1.Win.InputPanel.StyleBrush.ProgressBarDisabled);
				}
				else
				{
					style.BackBrushProvider = currentStyle.BrushSet.GetBrushProvider(C1.Win.InputPanel.StyleBrush.ProgressBar);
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
		// _mouseReceiver is assigned only in Initialize, so Initialize must have run before the
		// styles below are set.
		this.EnsureInnerObjectCreated();

		StyleResolver inputEnv = InputComponent.StyleResolver;

		this.Style = inputEnv.CreateElementStyle(this, styleSet[C1.Win.InputPanel.XElementStyles.ProgressBarOuter]);
		_mouseReceiver.Style = styleSet[C1.Win.InputPanel.XElementStyles.ProgressBarInner];
		_mouseReceiver.ProgressStyle = styleSet[C1.Win.InputPanel.XElementStyles.ProgressBarProgress];
	}

	protected override void OnStateChanged(ElementFlags oldState)
	{
		// Reapplies the theme only when the enabled state flipped: the XOR compares the current
		// Enabled with "not Disabled" in the old flags. The null check covers state changes that
		// happen before Initialize.
		if (null != _mouseReceiver && this.Enabled ^ ((oldState & ElementFlags.Disabled) != ElementFlags.Disabled))
		{
			this.ReapplyTheme();
		}
	}

	private InputProgressBar OwnerInternal
	{
		get { return (InputProgressBar)InputComponent; }
	}
}
