/*
 * Implements a check box inside an input panel as a small element tree: an inner CheckBoxState
 * element holds a dock panel, with the check glyph in an image cell and the label in a text cell.
 * ApplyStyle sizes the glyph and docks it left, right or top according to CheckAlignment.
 * UpdateStyle picks the border, brush and glyph from the checked, enabled, pressed and hot state.
 * A mouse release over the box, Space key down then up, or a mnemonic reaches the inner element,
 * whose Activate advances the value and raises value-changed on the owning InputCheckBox. Pressed
 * and hot changes on the inner element are copied back to this element, which then repaints.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.InputPanel;

internal class CheckBoxElement : XInputElement
{
	/// <summary>
	/// Inner interactive element that owns the check value and the pressed and hot state.
	/// RootElement returns it, so it is the top child of this element's tree.
	/// </summary>
	private CheckBoxState _oCheckRadio;

	private DockPanel _oDockPanel;

	private RowPanel _oImageCell;
	private RowPanel _oTextCell;

	private Element _oCheckImage;
	private TextElement _oTextElement;

	/// <summary>
	/// Defaults to Left, the enum's zero value, so the glyph starts docked on the left of the
	/// label.
	/// </summary>
	private HorizontalAlignment _eAlignment;

	/// <summary>
	/// Read only by CheckBoxState.Activate, to choose between a two-state toggle and a three-state
	/// cycle. Setting it does not change the current value.
	/// </summary>
	private bool _bThreeState;

	// CONSTRUCTOR

	internal CheckBoxElement(InputCheckBox component) : base(component)
	{ }

	// METHODS

	#region XInputElement

	/// <summary>
	/// Take care of initialization stuff.
	/// This method must be overridden by anyone that provides a custom constructor. 
	/// </summary>
	protected override void Initialize()
	{
		base.Initialize();

		ResponsibleForStyleRefresh = true;

		_oCheckRadio = new CheckBoxState(this);

		// INITIALIZE CHILD ELEMENTS

		_oDockPanel = new DockPanel();

		_oImageCell = new RowPanel();
		_oCheckImage = new Element();

		_oTextCell = new RowPanel();
		_oTextElement = new InputTextElement(this);

		// ARRANGE ELEMENTS

		_oImageCell.Children.Add(_oCheckImage);
		_oTextCell.Children.Add(_oTextElement);

		// Fill gives the text cell whatever space the image cell leaves. ApplyStyle may later
		// re-dock the image cell to the right or top.
		_oDockPanel.AddChild(_oImageCell, DockStyle.Left);
		_oDockPanel.AddChild(_oTextCell, DockStyle.Fill);

		_oCheckRadio.Children.Add(_oDockPanel);
		Children.Add(_oCheckRadio);

		// SET CONSTANTS

		_oTextElement.Text = string.Empty;
	}

	#endregion

	// PROPERTIES

	internal InputCheckBox OwnerCheckBox
	{
		get { return (InputCheckBox)InputComponent; }
	}

	internal bool ReadOnly
	{
		get
		{
			C1InputPanel panel = InputComponent.InputPanel;
			// With no host panel the element is never read-only.
			return (panel == null ? false : panel.ReadOnly);
		}
	}

	internal bool ThreeState
	{
		get { return _bThreeState; }
		set { _bThreeState = value; }
	}

	/// <summary>
	/// Only CheckState.Checked reads as true, so Indeterminate reads as false. Setting false stores
	/// Unchecked.
	/// </summary>
	internal bool Checked
	{
		get { return this._oCheckRadio.Checked; }
		set { this._oCheckRadio.Checked = value; }
	}

	internal CheckState CheckedState
	{
		get { return this._oCheckRadio.CheckedState; }
		set { this._oCheckRadio.CheckedState = value; }
	}

	internal String LabelText
	{
		get { return this._oTextElement.Text; }
		set { this._oTextElement.Text = value; }
	}

	internal Element CheckImage
	{
		get { return this._oCheckImage; }
	}

	internal HorizontalAlignment CheckAlignment
	{
		get { return this._eAlignment; }
		set
		{
			if (value != this._eAlignment)
			{
				this._eAlignment = value;

				// The theme is reapplied only on a real change, so setting the same alignment
				// again costs nothing.
				this.ReapplyTheme();
			}
		}
	}

	#region Element

	internal override int ElementHeight
	{
		// -1 signals auto-sizing. Otherwise the inner element's explicit height is reported, and
		// the setter writes to the inner element too.
		get { return (this._oCheckRadio.AutoHeight ? -1 : this._oCheckRadio.Height); }
		set { this._oCheckRadio.Height = value; }
	}

	internal override int ElementWidth
	{
		get { return (this._oCheckRadio.AutoWidth ? -1 : this._oCheckRadio.Width); }
		set { this._oCheckRadio.Width = value; }
	}

	#endregion

	#region XInputElement

	/// <summary>
	/// Layout aligns on the check glyph rather than on the whole element.
	/// </summary>
	internal override Element LayoutElement
	{
		get { return this._oCheckImage; }
	}

	internal override Element RootElement
	{
		get { return this._oCheckRadio; }
	}

	#endregion

	// METHODS

	#region Element

	/// <summary>
	/// Updates the specified dynamic style based on the component state.
	/// This gets called automatically by UpdateStyle when an element uses a dynamic style.
	/// </summary>
	protected override bool UpdateStyle(DynamicStyle ds, Element target)
	{
		InputStyle eis = ((StyleContext)ds.Owner).InputStyle;

		StyleColorSet colorSet = eis.ColorSet;

		string sElement = ds.Name;

		// Only the CheckImage and NormalText dynamic styles are handled here. Returning false for
		// any other name leaves that style untouched.
		if (sElement == "CheckImage" == false && sElement == "NormalText" == false)
			return false;

		StyleBrush eBrush;
		StyleColor eColor;

		switch (sElement)
		{
			case "CheckImage":
				eBrush = StyleBrush.CheckBoxChecked;
				eColor = StyleColor.CheckMark;

				// The branches test disabled, then pressed, then hot. A disabled box that is also
				// pressed therefore gets the disabled colors.
				ds.Border = new Thickness(1);
				if (this._oCheckRadio.CheckedState != CheckState.Unchecked)
				{
					// STATUS : CHECKED

					if (this._oCheckRadio.IsEnabled == false)
					{
						ds.BorderBrush = colorSet.GetBrush(StyleColor.CheckBoxCheckedDisabledBorder);
						eBrush = StyleBrush.CheckBoxCheckedDisabled;
						eColor = StyleColor.CheckMarkDisabled;
					}
					else if (this._oCheckRadio.IsPressed)
					{
						ds.BorderBrush = colorSet.GetBrush(StyleColor.CheckBoxCheckedPressedBorder);
						eBrush = StyleBrush.CheckBoxCheckedPressed;
						eColor = StyleColor.CheckMarkPressed;
					}
					else if (this._oCheckRadio.IsHot)
					{
						ds.BorderBrush = colorSet.GetBrush(StyleColor.CheckBoxCheckedHotBorder);
						eBrush = StyleBrush.CheckBoxCheckedHot;
						eColor = StyleColor.CheckMarkHot;
					}
					else
					{
						ds.BorderBrush = colorSet.GetBrush(StyleColor.CheckBoxCheckedBorder);
						eBrush = StyleBrush.CheckBoxChecked;
						eColor = StyleColor.CheckMark;
					}
				}
				else
				{
					// STATUS : UNCHECKED

					if (this._oCheckRadio.IsEnabled == false)
					{
						// In the unchecked branches eColor stays at CheckMark, because no glyph is
						// drawn for Unchecked.
						ds.BorderBrush = colorSet.GetBrush(StyleColor.CheckBoxDisabledBorder);
						eBrush = StyleBrush.CheckBoxDisabled;
					}
					else if (this._oCheckRadio.IsPressed)
					{
						ds.BorderBrush = colorSet.GetBrush(StyleColor.CheckBoxPressedBorder);
						eBrush = StyleBrush.CheckBoxPressed;
					}
					else if (this._oCheckRadio.IsHot)
					{
						ds.BorderBrush = colorSet.GetBrush(StyleColor.CheckBoxHotBorder);
						eBrush = StyleBrush.CheckBoxHot;
					}
					else
					{
						ds.BorderBrush = colorSet.GetBrush(StyleColor.CheckBoxBorder);
						eBrush = StyleBrush.CheckBox;
					}
				}

				// Checked draws the check glyph and Indeterminate draws the indeterminate glyph.
				// Both are tinted with the mark color chosen above.
				switch (this._oCheckRadio.CheckedState)
				{
					case CheckState.Checked:
						ds.BackImage = eis.GlyphSet.GetColored(StyleGlyph.CheckMark, colorSet[eColor], false);
						break;
					case CheckState.Indeterminate:
						ds.BackImage = eis.GlyphSet.GetColored(StyleGlyph.IndeterminateMark, colorSet[eColor], false);
						break;
				}

				ds.BackBrushProvider = eis.BrushSet.GetBrushProvider(eBrush);

				return true;
			case "NormalText":
				// Disabled text uses the fixed DisabledText color. Otherwise the theme's Text
				// color passes through the component's ConvertForeColor.
				if (this.IsEnabled == false)
					ds.ForeColor = eis.ColorSet[StyleColor.DisabledText];
				else
					ds.ForeColor = InputComponent.StyleResolver.ConvertForeColor(colorSet[StyleColor.Text]);

				return true;
		}

		return false;
	}

	/// <summary>
	/// This method applies the specified style to the overall control. 
	/// </summary>
	internal override void ApplyStyle(StyleContext style)
	{
		// Inner objects must exist before their styles are assigned below.
		this.EnsureInnerObjectCreated();

		InputStyle tis = style.InputStyle;

		StyleResolver cs = InputComponent.StyleResolver;

		// SET MAIN STYLE

		base.Style = cs.CreateElementStyle(this, style[XElementStyles.CheckRadio]);

		// SET CHILD ELEMENT STYLES

		this._oCheckRadio.Style = style[XCoreStyles.SpreadContents];
		this._oDockPanel.Style = style[XCoreStyles.SpreadContents];

		this._oImageCell.Style = style[XCoreStyles.ImageCell];
		Style eStyle = style[XElementStyles.CheckImage];
		this._oCheckImage.Style = eStyle;
		// The glyph box is the themed CheckBoxSize plus the style's margins. For example, if
		// ToUnit yields 13 and the margins total 4 horizontally, the width is 17.
		this._oCheckImage.Width = style.ToUnit(tis.ConstSet[StyleConst.CheckBoxSize]) + eStyle.Margins.Width;
		this._oCheckImage.Height = style.ToUnit(tis.ConstSet[StyleConst.CheckBoxSize]) + eStyle.Margins.Height;

		C1InputPanel panel = InputComponent.InputPanel;

		// The panel's child spacing becomes the gap between glyph and label: its width for side
		// docking, its height for top docking.
		Size sizeSpacing = style.ConvertToSize(panel.ChildSpacing);

		switch (this._eAlignment)
		{
			case HorizontalAlignment.Left:
				// Padding is set on the clone rather than on the style returned by the indexer.
				// The label's left padding keeps it clear of a left-docked glyph.
				this._oTextCell.Style = style[XElementStyles.CheckRadioLeft].Clone();
				this._oTextCell.Style.Padding = new Thickness(sizeSpacing.Width, 0, 0, 0);

				// Dock is changed only when it differs, so reapplying the same alignment does not
				// re-dock.
				if (this._oDockPanel.GetDock(this._oImageCell) != DockStyle.Left)
					this._oDockPanel.SetDock(this._oImageCell, DockStyle.Left);
				break;
			case HorizontalAlignment.Right:
				this._oTextCell.Style = style[XElementStyles.CheckRadioRight].Clone();
				this._oTextCell.Style.Padding = new Thickness(0, 0, sizeSpacing.Width, 0);

				if (this._oDockPanel.GetDock(this._oImageCell) != DockStyle.Right)
					this._oDockPanel.SetDock(this._oImageCell, DockStyle.Right);
				break;
			// Center puts the glyph above the label, padded from it by the spacing height.
			case HorizontalAlignment.Center:
				this._oTextCell.Style = style[XElementStyles.CheckRadioTop].Clone();
				this._oTextCell.Style.Padding = new Thickness(0, sizeSpacing.Height, 0, 0);

				if (this._oDockPanel.GetDock(this._oImageCell) != DockStyle.Top)
					this._oDockPanel.SetDock(this._oImageCell, DockStyle.Top);
				break;
		}

		this._oTextElement.Style = cs.CreateStyle(style[XCoreStyles.NormalText], false);
	}

	#endregion

	#region Control

	/// <summary>
	/// Draws the focus marker of this element onto the C1InputPanel. 
	/// </summary>
	internal override void DrawFocusCue(Graphics g, C1InputPanel panel)
	{
		InputStyle is_ = panel.InputStyle;

		// SET COLORS

		Color colBorder = is_.ColorSet[StyleColor.Text];
		Color colBackground = is_.BrushSet.GetBrushProvider(StyleBrush.Panel).GetBrushColor();

		// DRAW FOCUS BORDER

		// Only when explicitly instructed to do so :

		if (panel.InputStyle.FlagSet[StyleFlag.FocusedBorder])
		{
			Rectangle r = panel.GetBounds(this);

			// With an empty label the text cell's width is removed, so the border wraps only the
			// glyph.
			if (String.IsNullOrEmpty(_oTextElement.Text))
				r.Width = r.Width - panel.GetBounds(_oTextCell).Width;

			// Widened by one pixel on each side before a 2-pixel border is drawn.
			r.Inflate(1, 0);

			DrawFocusBorder(g, panel, r, 2);
		}
		else
		{
			// Standard focus marker :

			Rectangle rFocus = panel.GetBounds(_oTextElement);

			// The standard dotted focus rectangle sits around the label, 2 pixels wider on each
			// side and 1 pixel taller.
			rFocus.Inflate(2, 0);
			rFocus.Height = rFocus.Height + 1;

			ControlPaint.DrawFocusRectangle(g, rFocus, colBorder, colBackground);
		}
	}

	/// <summary>
	/// Overridden. 
	/// </summary>
	public override void OnGotFocus(EventArgs e)
	{
		// Focus keeps the box hot. OnMouseLeave does not clear hot while this element is focused.
		this._oCheckRadio.IsHot = true;

		base.OnGotFocus(e);

		// The component's GotFocus is skipped only when a C1InputPanel host suppresses focus
		// events. With no such host it is raised.
		if ((base.HostControl as C1InputPanel)?.SuppressFocusEvents != true)
			InputComponent.RaiseGotFocus();
	}

	/// <summary>
	/// Overridden. 
	/// </summary>
	public override void OnLostFocus(EventArgs e)
	{
		this._oCheckRadio.IsHot = false;

		C1InputPanel panel = InputComponent.InputPanel;
		if (panel != null)
		{
			Rectangle rInvalidate = panel.GetBounds(_oTextElement);

			// This area covers the rectangle DrawFocusCue draws. The focus rectangle grows 2
			// pixels per side and 1 pixel taller. Here the area also grows 1 pixel up and 2 pixels
			// down, so the old dotted cue is fully repainted.
			rInvalidate.Inflate(2, 1);
			rInvalidate.Height = rInvalidate.Height + 1;

			panel.Invalidate(rInvalidate);
		}

		RaiseLostFocus(e);

		InputComponent.RaiseLostFocus();
	}

	/// <summary>
	/// Overridden. 
	/// </summary>
	public override bool IsInputKey(Keys keyData)
	{
		// Escape, with or without Shift, counts as an input key only during a press, so OnKeyUp
		// can cancel that press.
		if ((keyData == Keys.Escape || keyData == (Keys.Escape | Keys.Shift)) && this._oCheckRadio.IsPressed)
			return true;
		else
			return base.IsInputKey(keyData);
	}

	/// <summary>
	/// Overridden. 
	/// </summary>
	public override void OnKeyDown(KeyEventArgs e)
	{
		// Component KeyDown handlers run first. If they set Handled, Space does not press the box.
		InputComponent.RaiseKeyDown(e);

		// CHECK STATUS

		if (e.Handled == false)
		{
			if (e.KeyCode == Keys.Space)
			{
				// Space alone or Shift+Space starts a press. Space with Ctrl or Alt is ignored.
				if (e.Modifiers == Keys.None || e.Modifiers == Keys.Shift)
				{
					// OFFER INPUT

					this._oCheckRadio.IsPressed = true;

					e.Handled = true;
				}
			}
		}
	}

	/// <summary>
	/// Overridden. 
	/// </summary>
	public override void OnKeyUp(KeyEventArgs e)
	{
		InputComponent.RaiseKeyUp(e);

		// CHECK STATUS

		if (e.Handled == false)
		{
			// Key up acts only after a press started by Space. Space releases the box and clicks
			// it; Escape releases it without changing the value.
			if (this._oCheckRadio.IsPressed)
			{
				if (e.Modifiers == Keys.None || e.Modifiers == Keys.Shift)
				{
					// TAKE INPUT

					switch (e.KeyCode)
					{
						case Keys.Space:
							this._oCheckRadio.IsPressed = false;
							this._oCheckRadio.PerformClick();

							e.Handled = true;
							break;
						case Keys.Escape:
							this._oCheckRadio.IsPressed = false;

							e.Handled = true;
							break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Overridden. 
	/// </summary>
	public override void OnKeyPress(KeyPressEventArgs e)
	{
		InputComponent.RaiseKeyPress(e);
	}

	/// <summary>
	/// Connects the input panel with Control.ProcessMnemonic. 
	/// </summary>
	internal override bool IsMnemonicMatch(char charCode)
	{
		// Matches only when visible, enabled, and the label marks charCode as its mnemonic with
		// '&'.
		return base.IsVisible && IsEnabled && Control.IsMnemonic(charCode, this.LabelText);
	}

	#endregion

	#region XInputElement

	/// <summary>
	/// Handles mnemonic characters explicitly because this element contains a text element which is displayed.
	/// </summary>
	internal override bool ProcessMnemonic(char charCode)
	{
		// SET VALUE

		HandleClick(true);

		// OFFER INPUT

		this._oCheckRadio.PerformClick();

		// REPORT SUCCESS

		return true;
	}

	#endregion

	// NESTED TYPES

	/// <summary>
	/// Interactive element that holds a check value with either 2 or 3 states. 
	/// </summary>
	private class CheckBoxState : InteractiveElement
	{
		/// <summary>
		/// Starts as Unchecked, the enum's zero value.
		/// </summary>
		private CheckState _eState;
		/// <summary>
		/// True from a left-button down on this element until its release. IsPressed follows
		/// whether the pointer is still over the element.
		/// </summary>
		private bool _bPressed;
		private CheckBoxElement _owner;

		// CONSTRUCTOR

		internal CheckBoxState(CheckBoxElement owner) : base(owner.InputComponent)
		{
			_owner = owner;
		}

		// PROPERTIES

		internal Boolean Checked
		{
			get { return (this._eState == CheckState.Checked); }
			set { this.CheckedState = (value ? CheckState.Checked : CheckState.Unchecked); }
		}

		internal CheckState CheckedState
		{
			get { return this._eState; }
			set
			{
				// Assigning the current value does nothing and raises nothing. While the component
				// is initializing the value is only stored.
				if (value != this._eState)
				{
					this._eState = value;

					if (((IInputComponent)_owner.InputComponent).Initializing == false)
					{
						// Hot is cleared before the owner is notified. It is restored if the owner
						// is focused or the pointer is over the box; otherwise just the glyph is
						// invalidated.
						base.IsHot = false;

						_owner.OwnerCheckBox.OnCheckRadioEvent(EventArgs.Empty);

						if (_owner.Focused || InputUtil.IsElementHot(this))
							base.IsHot = true;
						else
							UpdateState();
					}
				}
			}
		}

		// METHODS

		protected override void Activate()
		{
			// A toggle needs an interactive, non-read-only element. If RequireFocus is set, it
			// also needs focus.
			if (base.CanInteract() && !_owner.ReadOnly)
			{
				if (!_owner.RequireFocus || _owner.Focused)
				{
					if (_owner.ThreeState == false)
					{
						// SWITCH ONLY BETWEEN "UNCHECKED" AND "CHECKED"

						this.Checked = (this.Checked == false);
					}
					else
					{
						// SWITCH STATE FORWARD, IN A CIRCULAR LIST

						switch (this.CheckedState)
						{
							// The three-state cycle runs Checked, Indeterminate, Unchecked, then
							// back to Checked. From Unchecked both modes go to Checked.
							case CheckState.Checked: this.CheckedState = CheckState.Indeterminate; break;
							case CheckState.Indeterminate: this.CheckedState = CheckState.Unchecked; break;
							case CheckState.Unchecked: this.CheckedState = CheckState.Checked; break;
						}
					}

					// REPORT SUCCESS

					_owner.OwnerCheckBox.RaiseValueChanged(true);
				}
			}
		}

		protected override void OnStateChanged(ElementFlags prevStates)
		{
			base.OnStateChanged(prevStates);

			if (this._owner != null)
			{
				// Each flag is compared with its bit in prevStates, so only a real change is
				// mirrored. A pressed change reapplies the theme so UpdateStyle can pick pressed
				// brushes.
				if (base.IsPressed != ((prevStates & ElementFlags.IsPressed) == ElementFlags.IsPressed))
				{
					_owner.IsPressed = base.IsPressed;

					this._owner.ReapplyTheme();
				}

				// A hot change only needs a repaint.
				if (base.IsHot != ((prevStates & ElementFlags.IsHot) == ElementFlags.IsHot))
				{
					_owner.IsHot = base.IsHot;

					this._owner.Invalidate();
				}

				this.UpdateState();
			}
		}

		public override void OnMouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && base.CanInteract())
			{
				_bPressed = true;
				base.IsPressed = true;
			}
		}

		public override void OnMouseMove(MouseEventArgs e)
		{
			if (_bPressed)
			{
				// While the button is held, pressed tracks whether the pointer is back over the
				// box. Dragging off shows the box released.
				base.IsPressed = InputUtil.IsElementHot(this);
			}
		}

		public override void OnMouseUp(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && _bPressed)
			{
				_bPressed = false;

				// Releasing outside the box clears the press without toggling.
				if (InputUtil.IsElementHot(this))
				{
					_owner.HandleClick(true);
					this.Activate();
				}

				base.IsPressed = false;
			}
		}

		public override void OnMouseLeave(EventArgs e)
		{
			if (_owner.Focused == false)
				base.IsHot = false;
		}

		private void UpdateState()
		{
			// Repaints only the glyph, where the state is drawn.
			if (_owner.CheckImage != null)
				_owner.CheckImage.Invalidate();
		}
	}

}
