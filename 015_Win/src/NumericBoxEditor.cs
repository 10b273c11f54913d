/*
 * A numeric input element that keeps its decimal value in a value model and the digits being
 * edited in an edit state (integer, fraction and exponent strings plus sign flags). It renders
 * those digits through the positive or negative format into a hosted text box, and it handles each
 * keystroke itself instead of letting the text box edit freely. UpdateDisplay builds the visible
 * text together with a parallel edit mask of per-character codes. The cursor helpers use that mask
 * to convert between the text box caret and a (section, offset) pair, and each editing method
 * changes the edit state, reparses the model and calls FinishEdit to redraw and raise events once.
 * Spin buttons, the mouse wheel and the Up/Down keys step the value by Increment, clamped to
 * Minimum and Maximum. Enter validates and commits, Escape restores the snapshot taken on focus or
 * commit, and ApplyNumberFormatInfo must run after any format property changes so the formats and
 * masks match.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.InputPanel;

/// <summary>
/// Owns the visual tree (text box plus spin buttons) and all editing state; InputNumericBox is the
/// component it raises events through.
/// </summary>
internal class NumericBoxEditor : XInputElement
{
	// Codes of the edit mask

	const char CharInteger = '1'; // integer digit

	const char CharFraction = '2'; // fraction digit

	const char CharExponentSign = '3'; // exponent sign

	const char CharExponent = '4'; // exponent digit

	const char CharDecimal = '5'; // decimal separator

	/// <summary>
	/// UpdateDisplay writes one of these codes for every displayed character, so editMask always
	/// has the same length as the text; group separators, signs, currency symbols and other pattern
	/// text all get CharLiteral.
	/// </summary>
	const char CharLiteral = '0'; // literal text

	// Visual elements

	private EditorElement textBoxElement;

	private DockPanel updnPanel;

	private DockPanel spinPanel;

	private SpinButton spinUpButton;

	private SpinButton spinDownButton;

	private RowPanel spinUpArrow;

	private RowPanel spinDownArrow;

	// Fields
	private HorizontalAlignment textAlign;
	/// <summary>
	/// The range defaults to 0..100; the Minimum and Maximum setters keep minimum &lt;= maximum.
	/// </summary>
	private decimal minimum;
	private NumberFormatInfo numberFormatInfo;
	private SignedFormat positiveFormat;
	private SignedFormat negativeFormat;
	/// <summary>
	/// Source of Value and IsNull; FormatTo writes its digits into editState, and ParseFrom reads
	/// edited digits back into it.
	/// </summary>
	private ValueModel valueModel;
	/// <summary>
	/// Digit strings and sign flags currently being edited; they stay in step with valueModel
	/// through FormatTo and ParseFrom.
	/// </summary>
	private EditState editState;
	/// <summary>
	/// Either positiveFormat or negativeFormat, chosen by the sign of the value; its Pattern drives
	/// UpdateDisplay.
	/// </summary>
	private SignedFormat currentFormat;
	private string errorMessage;
	/// <summary>
	/// Logical caret section; None means no position is known yet, and SelectCursorPosition then
	/// places the caret at the end of the last section shown.
	/// </summary>
	private CursorSection cursorSection;
	/// <summary>
	/// Digit count within cursorSection: integer and exponent offsets count digits to the right of
	/// the caret, and fraction offsets count digits to the left of it.
	/// </summary>
	private int cursorOffset;
	/// <summary>
	/// Snapshot restored by CancelEdit; taken when Value is set, on commit, and on focus gain when
	/// no edit is in progress.
	/// </summary>
	private decimal saveValue;
	private bool wasNull;
	/// <summary>
	/// Set when KeyDown sees Keys.Decimal, which already began the fraction; while it is set,
	/// ProcessKeyPressChar ignores the separator character from the KeyPress that follows. Every
	/// KeyDown clears it first.
	/// </summary>
	private bool decimalKeyPressed;
	private decimal maximum = (decimal) 100.0;
	private decimal increment = (decimal) 1.0;
	private string displayFormat = "";
	/// <summary>
	/// -1 means not set; the setter clamps to the range -1..29.
	/// </summary>
	private int decimalPlaces = -1;
	private string currencySymbol = "";
	/// <summary>
	/// -1 keeps the culture's pattern; ApplyNumberFormatInfo copies only non-negative values.
	/// </summary>
	private int positivePattern = -1;
	private int negativePattern = -1;
	private string editMask = "";

	internal NumericBoxEditor(InputNumericBox panelItem)
		: base(panelItem)
	{
		// A clone is taken because the culture's NumberFormat can be read-only, and
		// ApplyNumberFormatInfo writes into this copy.
		numberFormatInfo = (NumberFormatInfo) CultureInfo.CurrentCulture.NumberFormat.Clone();
		positiveFormat = new SignedFormat(this, false);
		negativeFormat = new SignedFormat(this, true);
		// New editors start in the positive format, matching ClearEditState.
		currentFormat = positiveFormat;
		editState = new EditState();
		valueModel = new ValueModel();
		// Used by CheckValue as a composite format, with {0} the value, {1} the minimum and {2}
		// the maximum.
		errorMessage = ResourceStrings.RangeError;
	}

	/// <summary>
	/// Builds a BoxContainer that holds the spin panel docked right and the text box filling the
	/// rest; each spin button contains an arrow row that ApplyStyle later sizes from the arrow
	/// glyphs.
	/// </summary>
	protected override void Initialize()
	{
		base.Initialize();

		// control for updown panel
		textBoxElement = new EditorElement(this);
		spinPanel = new DockPanel();
		spinUpButton = new SpinButton();
		spinDownButton = new SpinButton();
		spinUpArrow = new RowPanel();
		spinDownArrow = new RowPanel();

		spinPanel.AddChild(spinUpButton, DockStyle.Top);
		spinPanel.AddChild(spinDownButton, DockStyle.Bottom);
		spinUpButton.Children.Add(spinUpArrow);
		spinDownButton.Children.Add(spinDownArrow);

		updnPanel = new BoxContainer(this);
		updnPanel.AddChild(spinPanel, DockStyle.Right);
		updnPanel.AddChild(textBoxElement, DockStyle.Fill);

		Children.Add(updnPanel);

		// Initialize control
		var textBox = textBoxElement.TextBox;
		// Keeps the text box single-line and out of the tab order, so focus and the Enter/Tab keys
		// are handled at element level.
		textBox.MaxLength = 250;
		textBox.AcceptsTab = false;
		textBox.TabStop = false;
		textBox.AcceptsReturn = false;
		textBox.Multiline = false;

		// Every text box event is routed here, so typed characters reach ProcessKeyPressChar
		// rather than the native edit.
		textBox.Click += new EventHandler(OnTextBoxClick);
		textBox.DoubleClick += new EventHandler(OnTextBoxDoubleClick);
		textBox.TextChanged += new EventHandler(OnTextBoxTextChanged);
		textBox.GotFocus += new EventHandler(OnTextBoxGotFocus);
		textBox.LostFocus += new EventHandler(OnTextBoxLostFocus);
		textBox.KeyDown += new KeyEventHandler(OnTextBoxKeyDown);
		textBox.KeyUp += new KeyEventHandler(OnTextBoxKeyUp);
		textBox.KeyPress += new KeyPressEventHandler(OnTextBoxKeyPress);
		textBox.MouseDown += new MouseEventHandler(OnTextBoxMouseDown);
		textBox.MouseMove += new MouseEventHandler(OnTextBoxMouseMove);
		textBox.MouseUp += new MouseEventHandler(OnTextBoxMouseUp);

		// Both buttons start with the same Delay and Interval, and SpinDelay and SpinInterval keep
		// them equal; the value read back always comes from the up button.
		spinUpButton.Delay = 500;
		spinUpButton.Interval = 150;
		spinUpButton.Click += new EventHandler(OnSpinUpButtonClick);
		spinDownButton.Delay = 500;
		spinDownButton.Interval = 150;
		spinDownButton.Click += new EventHandler(OnSpinDownButtonClick);
	}

	protected override Control HostedControl
	{
		get { return textBoxElement.TextBox; }
	}

	/// <summary>
	/// The setter records the snapshot and clears the editing flag, then reformats only when the
	/// box is null or the value differs; an equal value therefore raises no ValueChanged. markDirty
	/// is false, so a value set in code is not treated as a user edit.
	/// </summary>
	internal decimal Value
	{
		get { return valueModel.GetValue(); }
		set
		{
			saveValue = value;
			wasNull = false;
			IsEditingText = false;
			if (IsNull || value != Value)
			{
				SetEditValue(value, false, false);
			}
		}
	}

	/// <summary>
	/// Setting true stores zero as the snapshot and shows an empty box. Setting false goes through
	/// Value with saveValue, so the last saved value reappears, or zero if null was set here.
	/// </summary>
	internal bool IsNull
	{
		get { return valueModel.IsNull; }
		set
		{
			if (value != IsNull)
			{
				if (value)
				{
					saveValue = decimal.Zero;
					wasNull = true;
					SetEditValue(decimal.Zero, true, false);
					return;
				}
				Value = saveValue;
			}
		}
	}

	/// <summary>
	/// A minimum above the maximum moves the maximum with it, and a current value below the new
	/// minimum is clamped and marked as edited. Example: with range 0..100 and value 5, Minimum =
	/// 150 first sets Maximum to 150, where the check minimum &gt; 150 is false, so there is no
	/// recursion; the value then becomes 150.
	/// </summary>
	internal decimal Minimum
	{
		get { return minimum; }
		set
		{
			if (minimum != value)
			{
				// The field is assigned before Maximum is called, so the Maximum setter sees the
				// new minimum and does not call back into this setter.
				minimum = value;
				if (maximum < value)
				{
					Maximum = value;
				}
				if (!IsNull && Value < value)
				{
					SetEditValue(value, false, true);
				}
			}
		}
	}

	/// <summary>
	/// Mirrors Minimum: a maximum below the minimum drags the minimum down, and a value above it is
	/// clamped to it and marked as edited.
	/// </summary>
	internal decimal Maximum
	{
		get { return maximum; }
		set
		{
			if (maximum != value)
			{
				maximum = value;
				if (minimum > value)
				{
					Minimum = value;
				}
				if (!IsNull && Value > value)
				{
					SetEditValue(value, false, true);
				}
			}
		}
	}

	internal decimal Increment
	{
		get { return increment; }
		set { increment = value; }
	}

	/// <summary>
	/// The setter clears the edit state and replays each character through ProcessKeyPressChar as
	/// if it were typed, so characters the key logic ignores are dropped. Example in an en-US
	/// culture: "1,234.5" gives integer "1234" (the comma is ignored), '.' starts the fraction,
	/// then "5". Notifications are inhibited during the replay, and FinishEdit raises TextChanged
	/// and ValueChanged once at the end.
	/// </summary>
	internal string Text
	{
		get { return this.TextBox.Text; }
		set
		{
			if (value == null)
			{
				value = "";
			}
			string oldText = Text;

			if (value != oldText)
			{
				bool tmpIsNull = IsNull;
				decimal tmpValue = Value;

				if (currentFormat.IsEditing)
				{
					ApplyNumberFormatInfo();
				}
				// The replay must treat the separator character as a fraction start, so a leftover
				// flag from a previous KeyDown is cleared.
				decimalKeyPressed = false;
				ClearEditState();

				InhibitNotify = true;
				for (int nI = 0; nI < value.Length; nI++)
				{
					this.ProcessKeyPressChar(value[nI]);
				}
				InhibitNotify = false;
				// Null-to-value, value-to-null, or a different non-null value all count as a value
				// change.
				bool valuesChanged = (tmpIsNull != IsNull || !tmpIsNull && tmpValue != Value);
				FinishEdit(oldText, value.Length == 0, true, valuesChanged);
			}
		}
	}

	/// <summary>
	/// Format setters skip rebuilding while the component is initializing, and RefreshFormat
	/// applies it later; FinishDataBinding runs on every change either way.
	/// </summary>
	internal string FormatString
	{
		get { return this.displayFormat; }
		set
		{
			if (value == null)
			{
				value = "";
			}
			if (this.displayFormat != value)
			{
				this.displayFormat = value;
				if (!InputComponent.IsInitializing)
				{
					ApplyNumberFormatInfo();
				}
				NumericBox.FinishDataBinding();
			}
		}
	}

	/// <summary>
	/// Negative values mean "not set" (-1), and values above 29 are capped at 29.
	/// </summary>
	internal int DecimalPlaces
	{
		get { return this.decimalPlaces; }
		set
		{
			if (value < 0)
			{
				value = -1;
			}
			if (value > 29)
				value = 29;
			if (this.decimalPlaces != value)
			{
				this.decimalPlaces = value;
				if (!InputComponent.IsInitializing)
				{
					ApplyNumberFormatInfo();
				}
				NumericBox.FinishDataBinding();
			}
		}
	}

	internal string CurrencySymbol
	{
		get { return this.currencySymbol; }
		set
		{
			if (value == null)
			{
				value = "";
			}
			if (this.currencySymbol != value)
			{
				this.currencySymbol = value;
				if (!InputComponent.IsInitializing)
				{
					ApplyNumberFormatInfo();
				}
				NumericBox.FinishDataBinding();
			}
		}
	}

	/// <summary>
	/// Any value is stored, but ApplyNumberFormatInfo copies only 0..3 into the culture copy.
	/// </summary>
	internal int PositivePattern
	{
		get { return this.positivePattern; }
		set
		{
			if (value < 0)
				value = -1;
			if (this.positivePattern != value)
			{
				this.positivePattern = value;

				if (!InputComponent.IsInitializing)
				{
					ApplyNumberFormatInfo();
				}
				NumericBox.FinishDataBinding();
			}
		}
	}

	internal int NegativePattern
	{
		get { return this.negativePattern; }
		set
		{
			if (value < 0)
				value = -1;
			if (this.negativePattern != value)
			{
				this.negativePattern = value;

				if (!InputComponent.IsInitializing)
				{
					ApplyNumberFormatInfo();
				}

				NumericBox.FinishDataBinding();
			}
		}
	}

	/// <summary>
	/// Only resets the fields; it neither rebuilds the formats nor calls FinishDataBinding.
	/// </summary>
	internal void ResetPatterns()
	{
		this.positivePattern = -1;
		this.negativePattern = -1;
	}

	/// <summary>
	/// ReapplyTheme leads back to ApplyStyle, which maps this value onto the text style alignment.
	/// </summary>
	internal HorizontalAlignment TextAlignment
	{
		get { return textAlign; }
		set
		{
			if (textAlign != value)
			{
				textAlign = value;
				ReapplyTheme();
			}
		}
	}

	/// <summary>
	/// Hiding the panel also makes ApplyStyle and LayoutChildren skip all spin button styling and
	/// sizing.
	/// </summary>
	internal bool SpinVisible
	{
		get { return this.spinPanel.Visible; }
		set
		{
			if (this.spinPanel.Visible != value)
			{
				this.spinPanel.Visible = value;
				ReapplyTheme();
			}
		}
	}

	internal int SpinDelay
	{
		get { return this.spinUpButton.Delay; }
		set
		{
			this.spinUpButton.Delay = value;
			this.spinDownButton.Delay = value;
		}
	}
	internal int SpinInterval
	{
		get { return this.spinUpButton.Interval; }
		set
		{
			this.spinUpButton.Interval = value;
			this.spinDownButton.Interval = value;
		}
	}

	internal string RangeErrorFormat
	{
		get { return this.errorMessage; }
		set { this.errorMessage = value; }
	}

	internal NumberFormatInfo NumberFormatInfo
	{
		get { return this.numberFormatInfo; }
	}

	internal TextBox TextBox
	{
		get { return this.textBoxElement.TextBox; }
	}

	/// <summary>
	/// Disabling the spin panel blocks clicks, and TryChangeValue separately refuses changes when
	/// read-only, which covers wheel and Up/Down keys.
	/// </summary>
	internal bool ReadOnly
	{
		get
		{
			return textBoxElement.ReadOnly;
		}
		set
		{
			spinPanel.Enabled = !value;
			textBoxElement.ReadOnly = value;
		}
	}

	internal string EditorValue
	{
		get { return textBoxElement.TextValue; }
		set { textBoxElement.TextValue = value; }
	}

	internal InitialSelection SelectionOnEnter
	{
		get { return textBoxElement.InitialSelection; }
		set { textBoxElement.InitialSelection = value; }
	}

	/// <summary>
	/// -1 reports automatic sizing; any other value is the fixed height of the box container.
	/// </summary>
	internal override int ElementHeight
	{
		get { return !updnPanel.AutoHeight ? updnPanel.Height : -1; }
		set { updnPanel.Height = value; }
	}

	internal override int ElementWidth
	{
		get { return !updnPanel.AutoWidth ? updnPanel.Width : -1; }
		set { updnPanel.Width = value; }
	}

	internal override Element RootElement
	{
		get { return updnPanel; }
	}

	/// <summary>
	/// Returns true for the style names it handles. Each button uses the precedence disabled,
	/// pressed, hot, normal, and the box border uses the hot color while hovered or while the
	/// editor has focus.
	/// </summary>
	protected override bool UpdateStyle(DynamicStyle dynamicStyle, Element association)
	{
		var inputStyle = ((StyleContext)dynamicStyle.Owner).InputStyle;
		var palette = inputStyle.ColorSet;

		switch (dynamicStyle.Name)
		{
			case "BoxElement":
				dynamicStyle.Border = new Thickness(1, 1, 1, 1);
				if (!this.IsEnabled)
				{
					dynamicStyle.BorderBrush = palette.GetBrush(StyleColor.BoxDisabledBorder);
					dynamicStyle.BackBrushProvider = palette.GetBrushProvider(StyleColor.BoxDisabledBackground);
				}
				else if (updnPanel.IsHot || IsEditorFocused)
				{
					dynamicStyle.BorderBrush = palette.GetBrush(StyleColor.BoxHotBorder);
					dynamicStyle.BackBrushProvider = palette.GetBrushProvider(StyleColor.BoxBackground);
				}
				else
				{
					dynamicStyle.BorderBrush = palette.GetBrush(StyleColor.BoxBorder);
					dynamicStyle.BackBrushProvider = palette.GetBrushProvider(StyleColor.BoxBackground);
				}
				return true;
			case "UpDownTextBox":
				if (!this.IsEnabled)
				{
					dynamicStyle.ForeColor = palette[StyleColor.BoxDisabledText];
					dynamicStyle.BackBrushProvider = palette.GetBrushProvider(StyleColor.BoxDisabledBackground);
				}
				else
				{
					dynamicStyle.ForeColor = InputComponent.StyleResolver.ConvertForeColor(palette[StyleColor.BoxText]);
					dynamicStyle.BackBrushProvider = palette.GetBrushProvider(StyleColor.BoxBackground);
				}
				return true;
			case "SpinPanel":
				if (spinPanel.IsEnabled && spinPanel.IsHot)
				{
					dynamicStyle.BackBrushProvider = palette.GetBrushProvider(StyleColor.BoxHotBorder);
				}
				return true;
			case "SpinUpButton":
				if (!spinUpButton.IsEnabled)
				{
					dynamicStyle.BackBrushProvider = palette.GetBrushProvider(StyleColor.BoxDisabledBackground);
				}
				else if (spinUpButton.IsPressed)
				{
					dynamicStyle.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(StyleBrush.ButtonPressed);
				}
				else if (spinUpButton.IsHot)
				{
					dynamicStyle.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(StyleBrush.ButtonHot);
				}
				else
				{
					dynamicStyle.BackBrushProvider = palette.GetBrushProvider(StyleColor.BoxBackground);
				}
				return true;
			case "SpinDownButton":
				if (!spinDownButton.IsEnabled)
				{
					dynamicStyle.BackBrushProvider = palette.GetBrushProvider(StyleColor.BoxDisabledBackground);
				}
				else if (spinDownButton.IsPressed)
				{
					dynamicStyle.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(StyleBrush.ButtonPressed);
				}
				else if (spinDownButton.IsHot)
				{
					dynamicStyle.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(StyleBrush.ButtonHot);
				}
				else
				{
					dynamicStyle.BackBrushProvider = palette.GetBrushProvider(StyleColor.BoxBackground);
				}
				return true;
			case "SpinUpArrow":
				dynamicStyle.BackImage = inputStyle.GlyphSet.GetColored(
					StyleGlyph.SmallArrowUp,
					palette[
						!spinUpButton.IsEnabled ? StyleColor.BoxDisabledText
						: spinUpButton.IsPressed ? StyleColor.BoxButtonPressedArrow
						: spinUpButton.IsHot ? StyleColor.BoxButtonHotArrow
						: StyleColor.BoxButtonArrow],
					false);
				return true;
			case "SpinDownArrow":
				dynamicStyle.BackImage = inputStyle.GlyphSet.GetColored(
					StyleGlyph.SmallArrowDown,
					palette[
						!spinDownButton.IsEnabled ? StyleColor.BoxDisabledText
						: spinDownButton.IsPressed ? StyleColor.BoxButtonPressedArrow
						: spinDownButton.IsHot ? StyleColor.BoxButtonHotArrow
						: StyleColor.BoxButtonArrow],
					false);
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Spin styles and arrow sizes are set only while the spin panel is visible; each arrow row is
	/// the arrow glyph size inflated by its style's padding.
	/// </summary>
	internal override void ApplyStyle(StyleContext styles)
	{
		base.EnsureInnerObjectCreated();
		InputStyle inputStyle = styles.InputStyle;
		StyleResolver manager = InputComponent.StyleResolver;

		Style = manager.CreateElementStyle(this, styles[XCoreStyles.TopAlignedContents]);

		updnPanel.Style = styles[XCoreStyles.BoxElement];
		if (spinPanel.Visible)
		{
			spinPanel.Style = styles[XElementStyles.SpinPanel];

			spinUpButton.Width = -1;
			spinUpButton.Style = styles[XElementStyles.SpinUpButton];
			spinDownButton.Width = -1;
			spinDownButton.Style = styles[XElementStyles.SpinDownButton];

			spinUpArrow.Style = styles[XElementStyles.SpinUpArrow];
			spinUpArrow.Size = spinUpArrow.Style.Inflate(
				styles.ConvertToSize(inputStyle.GlyphSet.GetSize(StyleGlyph.SmallArrowUp)));

			spinDownArrow.Style = styles[XElementStyles.SpinDownArrow];
			spinDownArrow.Size = spinDownArrow.Style.Inflate(
				styles.ConvertToSize(inputStyle.GlyphSet.GetSize(StyleGlyph.SmallArrowDown)));
		}

		var textStyle = manager.CreateStyle(styles[XElementStyles.UpDownTextBox], true);

		// Maps the WinForms alignment onto the element Alignment; Left is Near and Right is Far.
		switch (TextAlignment)
		{
			case HorizontalAlignment.Center:
				textStyle.HorizontalAlignment = Alignment.Center;
				break;
			case HorizontalAlignment.Right:
				textStyle.HorizontalAlignment = Alignment.Far;
				break;
			case HorizontalAlignment.Left:
				textStyle.HorizontalAlignment = Alignment.Near;
				break;
		}
		textBoxElement.Style = textStyle;
	}

	/// <summary>
	/// Runs layout twice when spinning is visible: the first pass gives the box container its
	/// height, then the buttons are sized from it and the second pass lays out the arrows inside
	/// the new button heights.
	/// </summary>
	protected override void LayoutChildren(Graphics g)
	{
		if (spinPanel.Visible)
		{
			spinUpButton.SetFlags(Element.ElementFlags.Height, true);
			spinDownButton.SetFlags(Element.ElementFlags.Height, true);
			spinPanel.SetFlags(Element.ElementFlags.Height, true);
		}

		base.LayoutChildren(g);

		if (spinPanel.Visible)
		{
			int totalHeight = this.updnPanel.Height;
			totalHeight = updnPanel.Style.DeflateHeight(totalHeight);
			spinPanel.Height = totalHeight;

			// One pixel is taken off and the rest is split, with any odd pixel going to the up
			// button. Example: an inner height of 22 gives 21, so the up button is 21 - 10 = 11
			// and the down button is 10.
			totalHeight = spinPanel.Style.DeflateHeight(totalHeight) - 1;
			spinUpButton.Height = totalHeight - (totalHeight >> 1);
			spinDownButton.Height = totalHeight >> 1;

			// Call LayoutChildren again to show arrow up/down images.
			base.LayoutChildren(g);
		}
	}

	internal override void Refresh()
	{
		base.Invalidate();
	}

	/// <summary>
	/// Spins one step per wheel event regardless of the size of Delta; a zero delta returns false.
	/// Unlike SpinUp/SpinDown, this raises no SpinButtonClick event.
	/// </summary>
	internal override bool HandleMouseWheel(MouseEventArgs e)
	{
		if (e.Delta < 0)
		{
			return RaiseSpinDown();
		}
		return e.Delta > 0 && RaiseSpinUp();
	}

	protected override void OnStateChanged(Element.ElementFlags changes)
	{
		if (textBoxElement != null &&
			Enabled != (((int)changes & (int)Element.ElementFlags.Enabled) == (int)Element.ElementFlags.Enabled))
		{
			this.Invalidate();
		}
	}

	/// <summary>
	/// Base Validated is set first and left true when nothing changed, so an unchanged box
	/// validates without range checks.
	/// </summary>
	public override void OnValidating(System.ComponentModel.CancelEventArgs e)
	{
		base.Validated = true;
		// Checking happens only when something changed. A failed check cancels validation and
		// keeps ValidationPending set, so the next attempt checks again.
		if (IsEditingText || ValidationPending)
		{
			if (!this.CheckValue())
			{
				e.Cancel = true;
			}

			ValidationPending = false;
			base.OnValidating(e);

			if (e.Cancel)
			{
				ValidationPending = true;
				base.Validated = false;
				return;
			}
			if (IsEditingText)
			{
				this.CommitEdit();
			}
		}
	}

	/// <summary>
	/// While an edit is in progress, Enter and Escape are claimed as input keys so OnTextBoxKeyDown
	/// receives them for commit and cancel.
	/// </summary>
	public override bool IsInputKey(Keys keyData)
	{
		if (IsEditingText)
		{
			if (keyData == Keys.Enter || keyData == Keys.Escape)
				return true;
		}

		return base.IsInputKey(keyData);
	}

	/// <summary>
	/// Focus landing on the element is passed on to the inner text box; the component's GotFocus is
	/// skipped when the host panel suppresses focus events.
	/// </summary>
	public override void OnGotFocus(System.EventArgs e)
	{
		base.OnGotFocus(e);

		var inputPanel = HostControl as C1InputPanel;
		if (inputPanel == null || !inputPanel.SuppressFocusEvents)
			InputComponent.RaiseGotFocus();

		this.textBoxElement.TextBox.Focus();
	}

	public override void OnLostFocus(System.EventArgs e)
	{
		RaiseLostFocus(e);
		// Raise the Deactivated event
		InputComponent.RaiseLostFocus();
	}

	internal override void RefreshFormat()
	{
		ApplyNumberFormatInfo();
	}

	/// <summary>
	/// The component is always an InputNumericBox, because the constructor accepts only that type.
	/// </summary>
	private InputNumericBox NumericBox
	{
		get { return (InputNumericBox)InputComponent; }
	}

	#region Internal Methods
	/// <summary>
	/// SpinButtonClick is raised with +1 first; a handler that sets Handled stops the step, and
	/// EnterValueChangedMode must also return true before the value changes.
	/// </summary>
	internal void SpinUp()
	{
		// Fires the SpinButtonClick event
		SpinButtonClickEventArgs args = new SpinButtonClickEventArgs(1);
		NumericBox.RaiseOnSpinButtonClick(args);

		if (!args.Handled && EnterValueChangedMode(false))
		{
			RaiseSpinUp();
		}
	}

	/// <summary>
	/// Same as SpinUp with -1 passed to the event.
	/// </summary>
	internal void SpinDown()
	{
		// Fires the SpinButtonClick event
		SpinButtonClickEventArgs args = new SpinButtonClickEventArgs(-1);
		NumericBox.RaiseOnSpinButtonClick(args);

		if (!args.Handled && EnterValueChangedMode(false))
		{
			RaiseSpinDown();
		}
	}
	#endregion

	#region Private Methods
	/// <summary>
	/// Overflow saturates at the decimal limit in the direction of the increment, and
	/// TryChangeValue then clamps to the range. With a negative increment, spinning up lowers the
	/// value.
	/// </summary>
	private bool RaiseSpinUp()
	{
		decimal newValue;
		try
		{
			// compute new value
			newValue = Value + increment;
		}
		catch (System.OverflowException)
		{
			if (increment > decimal.Zero)
			{
				newValue = decimal.MaxValue;
			}
			else
			{
				newValue = decimal.MinValue;
			}
		}
		return TryChangeValue(newValue);
	}

	/// <summary>
	/// Mirrors RaiseSpinUp: subtracting a positive increment saturates at decimal.MinValue.
	/// </summary>
	private bool RaiseSpinDown()
	{
		decimal newValue;
		try
		{
			// compute new value
			newValue = Value - increment;
		}
		catch (System.OverflowException)
		{
			if (increment > decimal.Zero)
			{
				newValue = decimal.MinValue;
			}
			else
			{
				newValue = decimal.MaxValue;
			}
		}

		return TryChangeValue(newValue);
	}

	/// <summary>
	/// Formats the value with the format matching its sign. If the model reports zero for a
	/// negative input, the value is formatted again with the positive format so no sign shows
	/// before zero. ValueChanged is always raised, and markDirty sets IsEditingText so that later
	/// validation checks and commits.
	/// </summary>
	private void SetEditValue(decimal value, bool setNull, bool markDirty)
	{
		ResetErrorMessage();
		if (setNull)
		{
			ClearEditState();
		}
		else
		{
			cursorOffset = 0;
			cursorSection = CursorSection.None;
			currentFormat = value < decimal.Zero ? negativeFormat : positiveFormat;
			valueModel.SetValue(value);
			valueModel.FormatTo(currentFormat, editState);
			if (valueModel.IsZero && value < decimal.Zero)
			{
				currentFormat = positiveFormat;
				valueModel.FormatTo(currentFormat, editState);
			}
		}
		IsEditingText = markDirty;
		UpdateDisplay();
		if (IsEditorFocused)
		{
			textBoxElement.ApplyInitialSelection();
		}
		NumericBox.RaiseValueChanged();
	}

	/// <summary>
	/// Clamps to the minimum and then to the maximum, which keeps the result in range because min
	/// &lt;= max. Example: range 0..100, value 95, increment 10 gives 105, which becomes 100.
	/// Returns true even when the value is unchanged and false only when read-only.
	/// </summary>
	private bool TryChangeValue(decimal newValue)
	{
		if (!ReadOnly)
		{
			if (newValue < minimum)
			{
				newValue = minimum;
			}

			if (newValue > maximum)
			{
				newValue = maximum;
			}

			if (IsNull || Value != newValue)
			{
				SetEditValue(newValue, false, true);
			}

			return true;
		}
		return false;
	}

	private void ResetErrorMessage()
	{
		if (HasError)
		{
			ErrorText = string.Empty;
		}
	}

	/// <summary>
	/// A null box always passes. An out-of-range value sets ErrorText from RangeErrorFormat and
	/// HasError.
	/// </summary>
	private bool CheckValue()
	{
		ResetErrorMessage();
		bool isValid = true;

		if (!IsNull)
		{
			decimal value = Value;
			if (value < this.minimum || value > this.maximum)
			{
				ErrorText = string.Format(CultureInfo.CurrentCulture, errorMessage, value, minimum, maximum);
				HasError = true;
				isValid = false;
			}
		}
		return isValid;
	}

	/// <summary>
	/// Makes the current value the new snapshot, then reformats from the model so the text shows
	/// the committed number in normal form with the caret reset.
	/// </summary>
	private void CommitEdit()
	{
		IsEditingText = false;
		wasNull = IsNull;
		saveValue = Value;
		if (!wasNull)
		{
			valueModel.SetValue(saveValue);
		}
		valueModel.FormatTo(currentFormat, editState);
		cursorOffset = 0;
		cursorSection = CursorSection.None;
		UpdateDisplay();
		InputComponent.RaiseEditCommitted();
	}

	/// <summary>
	/// Raises EditCanceled in every case and then reapplies the initial selection.
	/// </summary>
	private void CancelEdit()
	{
		ResetErrorMessage();
		// A value that differs from the saved one is restored through SetEditValue, which raises
		// ValidationPending. When the values match, only the display is reset.
		if (wasNull != IsNull || !wasNull && saveValue != Value)
		{
			if (wasNull)
			{
				SetEditValue(decimal.Zero, true, false);
			}
			else
			{
				SetEditValue(saveValue, false, false);
			}
		}
		else
		{
			IsEditingText = false;
			valueModel.FormatTo(currentFormat, editState);
			cursorOffset = 0;
			cursorSection = CursorSection.None;
			UpdateDisplay();
		}
		InputComponent.RaiseEditCanceled();
		textBoxElement.ApplyInitialSelection();
	}

	/// <summary>
	/// Starts from a fresh clone of the current culture each time, so clearing an override restores
	/// the culture's setting. A pattern is copied only into properties whose range contains it: for
	/// example, negative pattern 5 goes to currency and percent but not to the number negative
	/// pattern, which takes only 0..4. The format string is then split into positive and negative
	/// masks for the two SignedFormats, and the model is redrawn.
	/// </summary>
	private void ApplyNumberFormatInfo()
	{
		numberFormatInfo = (NumberFormatInfo) CultureInfo.CurrentCulture.NumberFormat.Clone();
		if (currencySymbol.Length > 0)
		{
			numberFormatInfo.CurrencySymbol = currencySymbol;
		}

		int nPattern = positivePattern;
		if (nPattern >= 0)
		{
			if (nPattern <= 3)
				numberFormatInfo.CurrencyPositivePattern = nPattern;
			if (nPattern <= 3)
				numberFormatInfo.PercentPositivePattern = nPattern;
		}

		nPattern = negativePattern;
		if (nPattern >= 0)
		{
			if (nPattern <= 15)
				numberFormatInfo.CurrencyNegativePattern = nPattern;
			if (nPattern <= 4)
				numberFormatInfo.NumberNegativePattern = nPattern;
			if (nPattern <= 11)
				numberFormatInfo.PercentNegativePattern = nPattern;
		}
		NumericBox.CompleteFormatting();
		// parse new mask
		int maskLength = this.displayFormat.Length;
		bool isSimpleMask = false;
		string positiveMask;
		string negativeMask;
		bool isCurrentPattern;
		if (maskLength == 0)
		{
			isSimpleMask = true;
		}
		else
		{
			char fz = this.displayFormat[0];
			// A mask is simple when it is a standard specifier letter optionally followed by one
			// or two digits, such as "N", "C2" or "E10"; "N123" or "#,##0" go to section parsing.
			if (fz == 'g' || fz == 'G' ||
				fz == 'c' || fz == 'C' ||
				fz == 'd' || fz == 'D' ||
				fz == 'e' || fz == 'E' ||
				fz == 'f' || fz == 'F' ||
				fz == 'n' || fz == 'N' ||
				fz == 'p' || fz == 'P' ||
				fz == 'x' || fz == 'X')
			{
				isSimpleMask = maskLength == 1 ||
					this.displayFormat[1] >= '0' && this.displayFormat[1] <= '9' &&
					(maskLength == 2 ||
					 this.displayFormat[2] >= '0' && this.displayFormat[2] <= '9' && maskLength == 3);
			}
		}

		negativeMask = "";
		isCurrentPattern = false;
		if (isSimpleMask)
		{
			positiveMask = this.displayFormat;
			negativeMask = this.displayFormat;
		}
		else
		{
			// Finds the first two section separators, skipping characters escaped by a backslash
			// or inside single or double quotes. Example: "#,##0;(#,##0);'-'" gives positive
			// "#,##0" and negative "(#,##0)", and the third section is ignored.
			int semicolon1 = -1;
			int semicolon2 = -1;
			bool inSingleQuote = false;
			bool inDoubleQuote = false;
			bool inSlash = false;
			for (int nI = 0; nI < maskLength; nI++)
			{
				char ch = this.displayFormat[nI];
				if (inSlash)
				{
					inSlash = false;
				}
				else if (ch == '\\')
				{
					inSlash = true;
				}
				else if (inSingleQuote)
				{
					if (ch == '\'')
					{
						inSingleQuote = false;
					}
				}
				else if (inDoubleQuote)
				{
					if (ch == '\"')
					{
						inDoubleQuote = false;
					}
				}
				else if (ch == '\'')
				{
					inSingleQuote = true;
				}
				else if (ch == '\"')
				{
					inDoubleQuote = true;
				}
				else if (ch == ';')
				{
					if (semicolon1 == -1)
					{
						semicolon1 = nI;
					}
					else
					{
						semicolon2 = nI;
						break;
					}
				}
			}

			if (semicolon2 == -1)
			{
				// there is no 2nd semicolon
				if (semicolon1 == -1)
				{
					// there are not any semicolons
					positiveMask = this.displayFormat;
				}
				else
				{
					// there is 1 semicolon
					positiveMask = this.displayFormat.Substring(0, semicolon1);
					negativeMask = this.displayFormat.Substring(semicolon1 + 1);
				}
			}
			else
			{
				// there are 2 semicolons
				positiveMask = this.displayFormat.Substring(0, semicolon1);
				negativeMask = this.displayFormat.Substring(semicolon1 + 1, semicolon2 - semicolon1 - 1);
			}
			// With no negative section, or an empty one as in "0.00;", the negative format reuses
			// the positive mask and gets isCurrentPattern set.
			if (negativeMask.Length == 0)
			{
				negativeMask = positiveMask;
				isCurrentPattern = true;
			}
		}

		positiveFormat.InitData(numberFormatInfo, positiveMask, isSimpleMask, false);
		negativeFormat.InitData(numberFormatInfo, negativeMask, isSimpleMask, isCurrentPattern);

		// Set initial control state
		valueModel.FormatTo(currentFormat, editState);
		cursorOffset = 0;
		cursorSection = CursorSection.None;
		this.UpdateDisplay();
	}

	// To update display from internal data
	private void UpdateDisplay()
	{
		// A null box shows nothing, or only the negative sign when '-' was typed into it, with a
		// literal mask over that sign.
		string text;
		if (IsNull)
		{
			if (editState.IsNegative)
			{
				text = numberFormatInfo.NegativeSign;
				editMask = new string(CharLiteral, text.Length);
			}
			else
			{
				editMask = text = string.Empty;
			}
		}
		else
		{
			int patternLength = currentFormat.Pattern.Length;
			StringBuilder builder = new StringBuilder(patternLength);
			StringBuilder builder2 = new StringBuilder(patternLength);
			int indexInteger = -1;
			int indexFraction = -1;
			int indexExponent = -1;
			bool exponentFirst = false;
			for (int nI = 0; nI < patternLength; nI++)
			{
				char ch = currentFormat.Pattern[nI];
				if (ch == '\u0001')
				{
					if (editState.Integer.Length > 0)
					{
						indexInteger = builder.Length;
					}
				}
				else if (ch == '\u0002')
				{
					if (editState.Fraction.Length > 0 ||
						cursorSection == CursorSection.Fraction)
					{
						indexFraction = builder.Length;
					}
				}
				else if (ch == '\u0003')
				{
					if (editState.Exponent.Length > 0
						|| cursorSection == CursorSection.Exponent)
					{
						indexExponent = builder.Length;
						if (indexInteger < 0 && indexFraction < 0)
						{
							exponentFirst = true;
						}
					}
				}
				else
				{
					builder.Append(ch);
					builder2.Append(CharLiteral);
				}
			}
			// Group separators are inserted from the right; the last group size repeats, and a
			// zero size stops grouping. Example: "1234567" with sizes [3] becomes "1234,567" and
			// then "1,234,567"; with [3,2] it becomes "12,34,567".
			if (indexInteger >= 0)
			{
				StringBuilder integerBuilder = new StringBuilder(editState.Integer);
				int fmatLength = integerBuilder.Length;
				StringBuilder integerMaskBuilder = new StringBuilder(fmatLength);
				integerMaskBuilder.Append(CharInteger, fmatLength);
				int[] groupSizes = currentFormat.GroupSizes;
				if (groupSizes.Length != 0)
				{
					int nJ = 0;
					while (groupSizes[nJ] > 0)
					{
						fmatLength -= groupSizes[nJ];
						if (fmatLength <= 0)
							break;
						integerBuilder.Insert(fmatLength, currentFormat.GroupSeparator);
						integerMaskBuilder.Insert(fmatLength, new string(CharLiteral, currentFormat.GroupSeparator.Length));
						if (nJ != groupSizes.Length - 1)
							nJ++;
					}
				}
				builder.Insert(indexInteger, integerBuilder.ToString());
				builder2.Insert(indexInteger, integerMaskBuilder.ToString());
				// Insertion points were recorded before any digits were inserted, so later points
				// shift by the inserted length. An exponent point recorded before any integer or
				// fraction point (exponentFirst) lies in front of them and does not shift.
				if (indexFraction >= 0)
				{
					indexFraction += integerBuilder.Length;
				}
				if (indexExponent >= 0 && !exponentFirst)
				{
					indexExponent += integerBuilder.Length;
				}
			}
			if (indexFraction >= 0)
			{
				string text2 = currentFormat.DecimalSeparator + editState.Fraction;
				string text3 = new string(CharDecimal, currentFormat.DecimalSeparator.Length)
					+ new string(CharFraction, editState.Fraction.Length);
				builder.Insert(indexFraction, text2);
				builder2.Insert(indexFraction, text3);
				if (indexExponent >= 0 && !exponentFirst)
				{
					indexExponent += text2.Length;
				}
			}
			if (indexExponent >= 0)
			{
				string text4 = editState.IsExponentNegative ? currentFormat.NegativeSign : currentFormat.PositiveSign;
				builder.Insert(indexExponent, text4 + editState.Exponent);
				builder2.Insert(indexExponent, new string(CharExponentSign, text4.Length) + new string(CharExponent, editState.Exponent.Length));
			}
			editMask = builder2.ToString();
			text = builder.ToString();
		}
		// IsSettingText marks the change as internal so OnTextBoxTextChanged does not react; the
		// previous flag is restored to allow nesting. TextChanged is left to FinishEdit while
		// notifications are inhibited.
		if (Text != text)
		{
			bool tmpIgnore = IsSettingText;
			IsSettingText = true;
			TextBox.Text = text;
			IsSettingText = tmpIgnore;
			if (!InhibitNotify)
			{
				NumericBox.RaiseTextChanged();
			}
		}
	}

	/// <summary>
	/// The cancel flag arrives preset from CheckValue, and Validating handlers may change it. A
	/// cancelled validation leaves Validated false and skips both the commit and the Validated
	/// event.
	/// </summary>
	private void ValidateAndCommit(bool commit, bool cancel)
	{
		Validated = true;
		var e = new CancelEventArgs(cancel);
		InputComponent.RaiseValidating(e);
		if (e.Cancel)
		{
			Validated = false;
			return;
		}
		if (commit)
		{
			CommitEdit();
			textBoxElement.ApplyInitialSelection();
		}
		InputComponent.RaiseValidated(System.EventArgs.Empty);
	}

	/// <summary>
	/// Converts the caret into (section, offset) using the mask. Example: for "1,234.56" the mask
	/// is "10111522". A caret at 3 lies in the integer part with two digits ("34") to its right, so
	/// the offset is 2. A caret at 7 lies in the fraction with one digit ("5") to its left, so the
	/// offset is 1.
	/// </summary>
	private void SyncCursorFromSelection()
	{
		cursorSection = CursorSection.None;
		cursorOffset = 0;
		if (IsNull)
		{
			return;
		}
		int position = TextBox.SelectionStart;
		if (position > 0)
		{
			// A caret just after an exponent sign or exponent digit belongs to the exponent, and
			// the offset counts the exponent digits to its right.
			if (editMask[position - 1] == CharExponentSign || editMask[position - 1] == CharExponent)
			{
				cursorSection = CursorSection.Exponent;
				for (; position < editMask.Length; position++)
				{
					char ch = editMask[position];
					if (ch == CharExponent)
					{
						cursorOffset++;
					}
					else if (ch != CharExponentSign)
					{
						break;
					}
				}
				return;
			}
		}
		int index = editMask.IndexOf(CharDecimal);
		if (index >= 0 && index < position)
		{
			cursorSection = CursorSection.Fraction;
			index++;
			for (; index < position; index++)
			{
				if (editMask[index] == CharFraction)
				{
					cursorOffset++;
				}
			}
			return;
		}
		cursorSection = CursorSection.Integer;
		if (index < 0)
		{
			index = editMask.Length;
		}
		index--;
		for (; index >= position; index--)
		{
			if (editMask[index] == CharInteger)
			{
				cursorOffset++;
			}
		}
	}

	/// <summary>
	/// The inverse of SyncCursorFromSelection. A section with nothing shown falls back to the one
	/// before it: exponent, then fraction, then integer. An offset of 29 in the fraction means
	/// "past every digit". Example: integer offset 2 in "1,234.56" scans left from index 4 and
	/// selects 3, just before "34".
	/// </summary>
	private void SelectCursorPosition()
	{
		if (IsNull)
		{
			TextBox.Select(editMask.Length, 0);
			return;
		}
		if (cursorSection == CursorSection.None)
		{
			cursorSection = CursorSection.Exponent;
			cursorOffset = 0;
		}
		int index;
		if (cursorSection == CursorSection.Exponent)
		{
			index = editMask.LastIndexOf(CharExponent);
			if (index < 0)
			{
				index = editMask.LastIndexOf(CharExponentSign);
			}
			if (index >= 0)
			{
				for (; cursorOffset > 0 && index >= 0 && editMask[index] == CharExponent; index--)
				{
					cursorOffset--;
				}
				TextBox.Select(index + 1, 0);
				return;
			}
			cursorSection = CursorSection.Fraction;
			cursorOffset = 29;
		}
		if (cursorSection == CursorSection.Fraction)
		{
			index = editMask.IndexOf(CharFraction);
			if (index >= 0)
			{
				int lastDigit = index;
				// Steps right over fraction digits; running off the mask end places the caret just
				// after the last fraction digit, so an offset of 29 in "1.25" selects 4.
				while (cursorOffset > 0)
				{
					index++;
					if (index == editMask.Length)
					{
						index = lastDigit + 1;
						break;
					}
					if (editMask[index] == CharFraction)
					{
						cursorOffset--;
						lastDigit = index;
					}
				}
				TextBox.Select(index, 0);
				return;
			}
			index = editMask.LastIndexOf(CharDecimal);
			if (index >= 0)
			{
				TextBox.Select(index + 1, 0);
				return;
			}
			cursorSection = CursorSection.Integer;
			cursorOffset = 0;
		}
		// With no integer digits shown, the caret goes after any leading literals such as a
		// currency symbol or sign.
		index = editMask.LastIndexOf(CharInteger);
		if (index < 0)
		{
			index = 0;
			while (index < editMask.Length && editMask[index] == CharLiteral)
			{
				index++;
			}
			TextBox.Select(index, 0);
			return;
		}
		if (cursorOffset == 0)
		{
			TextBox.Select(index + 1, 0);
			return;
		}
		int target = index;
		for (; index >= 0; index--)
		{
			if (editMask[index] == CharInteger)
			{
				target = index;
				cursorOffset--;
				if (cursorOffset == 0)
				{
					break;
				}
			}
		}
		TextBox.Select(target, 0);
	}

	/// <summary>
	/// During a replay loop (InhibitNotify set) this only redraws. Otherwise it redraws with
	/// notifications held back, then raises TextChanged once by comparing with oldText (null forces
	/// it) and raises ValueChanged if the value changed. A value change also marks the box as being
	/// edited.
	/// </summary>
	private void FinishEdit(string oldText, bool refresh, bool reselect, bool valuesChanged)
	{
		if (valuesChanged)
		{
			IsEditingText = true;
		}
		if (InhibitNotify)
		{
			if (refresh)
			{
				UpdateDisplay();
				SelectCursorPosition();
			}
		}
		else
		{
			if (refresh)
			{
				InhibitNotify = true;
				UpdateDisplay();
				InhibitNotify = false;
				SelectCursorPosition();
			}
			if (reselect && IsEditorFocused)
			{
				textBoxElement.ApplyInitialSelection();
			}
			if (oldText == null || oldText != Text)
			{
				NumericBox.RaiseTextChanged();
			}
			if (valuesChanged)
			{
				NumericBox.RaiseValueChanged();
			}
		}
	}

	/// <summary>
	/// Copies only the selected part of the displayed text, and nothing while the box is null. Any
	/// exception from the clipboard is caught, so a failed copy does nothing.
	/// </summary>
	internal void CopyToClipboard()
	{
		if (!IsNull)
		{
			int textLength = TextBox.SelectionLength;
			if (textLength > 0)
			{
				int textStart = TextBox.SelectionStart;
				string filterData = this.Text.Substring(textStart, textLength);
				if (filterData.Length > 0)
				{
					try
					{
						Clipboard.SetDataObject(filterData, true);
					}
					catch (System.Exception)
					{
					}
				}
			}
		}
	}

	/// <summary>
	/// Unicode text is preferred over plain text. The selection is removed first, then the
	/// characters are replayed at the caret like typed keys, so digits are inserted where the caret
	/// is rather than replacing the whole value.
	/// </summary>
	internal void PasteFromClipboard()
	{
		IDataObject data = Clipboard.GetDataObject();
		if (data != null)
		{
			string text = null;
			if (data.GetDataPresent(DataFormats.UnicodeText))
			{
				text = (string)data.GetData(DataFormats.UnicodeText);
			}
			else if (data.GetDataPresent(DataFormats.Text))
			{
				text = (string)data.GetData(DataFormats.Text);
			}
			if (text != null)
			{
				DeleteSelection();
				string oldText = Text;
				bool isNull0 = IsNull;
				decimal value0 = Value;
				decimalKeyPressed = false;
				InhibitNotify = true;
				for (int nI = 0; nI < text.Length; nI++)
				{
					this.ProcessKeyPressChar(text[nI]);
				}
				InhibitNotify = false;
				bool valuesChanged = (isNull0 != IsNull || !isNull0 && value0 != Value);
				FinishEdit(oldText, false, false, valuesChanged);
			}
		}
	}

	/// <summary>
	/// Selecting the whole text clears the box to null; a partial selection removes only the digits
	/// inside it.
	/// </summary>
	internal void DeleteSelection()
	{
		int textLength = TextBox.SelectionLength;
		if (textLength > 0 && !ClearIfAllSelected(textLength))
		{
			SyncCursorFromSelection();
			RemoveRange(TextBox.SelectionStart, textLength);
		}
	}

	/// <summary>
	/// Walks the mask right to left, so each digit counter falls to the index of that mask digit in
	/// its string. Example: integer "1234" shown as "1,234" with range 2..4 ("23") removes index 2
	/// and then index 1, leaving "14" with integer offset 1, so the caret sits before "4". Returns
	/// true for any non-empty range, which stops Delete and Backspace from also removing a single
	/// character.
	/// </summary>
	private bool RemoveRange(int startIndex, int length)
	{
		if (length == 0)
			return false;

		int endIndex = startIndex + length;
		string oldText = Text;
		StringBuilder builder = new StringBuilder(editState.Integer);
		StringBuilder builder2 = new StringBuilder(editState.Fraction);
		StringBuilder builder3 = new StringBuilder(editState.Exponent);
		int fmatLength = builder.Length;
		int fmat2Length = builder2.Length;
		int fmat3Length = builder3.Length;

		bool integerFound = false;
		bool exponentFound = false;
		bool valuesChanged = false;

		for (int i = editMask.Length - 1; i >= 0; i--)
		{
			if (editMask[i] == CharInteger)
			{
				fmatLength--;
				if (i >= startIndex && i < endIndex)
				{
					builder.Remove(fmatLength, 1);
					valuesChanged = true;
					if (!integerFound)
					{
						cursorSection = CursorSection.Integer;
						cursorOffset = builder.Length - fmatLength;
						integerFound = true;
					}
				}
			}
			else if (editMask[i] == CharFraction)
			{
				fmat2Length--;
				if (i >= startIndex && i < endIndex)
				{
					builder2.Remove(fmat2Length, 1);
					valuesChanged = true;
					// Each removed fraction digit overwrites the offset, so the leftmost removed
					// digit sets the caret.
					cursorSection = CursorSection.Fraction;
					cursorOffset = fmat2Length;
				}
			}
			else if (editMask[i] == CharExponent)
			{
				fmat3Length--;
				if (i >= startIndex && i < endIndex)
				{
					builder3.Remove(fmat3Length, 1);
					valuesChanged = true;
					if (!exponentFound)
					{
						cursorSection = CursorSection.Exponent;
						cursorOffset = builder3.Length - fmat3Length;
						exponentFound = true;
					}
				}
			}
		}

		editState.Integer = builder.ToString();
		editState.Fraction = builder2.ToString();
		editState.Exponent = builder3.ToString();
		valueModel.ParseFrom(editState, true);
		// When the removed range held the decimal separator and no fraction digits remain, the
		// caret moves back to the end of the integer part; the exponent case below does the same
		// with the fraction or integer part.
		if (builder2.Length == 0 && cursorSection == CursorSection.Fraction &&
			editMask.IndexOf(CharDecimal, startIndex, length) >= 0)
		{
			cursorSection = CursorSection.Integer;
			cursorOffset = 0;
		}
		if (builder3.Length == 0 && cursorSection == CursorSection.Exponent &&
			editMask.IndexOf(CharExponentSign, startIndex, length) >= 0)
		{
			if (builder2.Length > 0)
			{
				cursorSection = CursorSection.Fraction;
				cursorOffset = 29;
			}
			else
			{
				cursorSection = CursorSection.Integer;
				cursorOffset = 0;
			}
		}

		// If the range covered a leading or trailing minus sign, the sign is cleared and
		// ClearNegativeSign raises the events; otherwise FinishEdit runs here.
		if (!IndexOfMinus(startIndex, endIndex, false, valuesChanged) &&
			!LastIndexOfMinus(startIndex, endIndex, false, valuesChanged))
		{
			FinishEdit(oldText, true, false, valuesChanged);
		}
		return true;
	}

	private void ClearEditState()
	{
		cursorOffset = 0;
		cursorSection = CursorSection.None;
		currentFormat = positiveFormat;
		editState.Reset(currentFormat, false);
		valueModel.Clear();
	}

	/// <summary>
	/// The mask length equals the text length, so this is true only when every character is
	/// selected.
	/// </summary>
	private bool ClearIfAllSelected(int length)
	{
		if (length > 0 && length == editMask.Length)
		{
			bool nullBefore = IsNull;
			ClearEditState();
			FinishEdit(null, true, false, !nullBefore);
			return true;
		}
		return false;
	}

	/// <summary>
	/// True for an empty range, since the loop then never runs.
	/// </summary>
	private bool IsLiteralRange(int startIndex, int endIndex)
	{
		bool isLiteral = true;
		for (int nI = startIndex; nI < endIndex; nI++)
		{
			if (editMask[nI] != CharLiteral)
			{
				isLiteral = false;
				break;
			}
		}
		return isLiteral;
	}

	/// <summary>
	/// Finds a leading minus preceded only by literals. With endIndex &gt;= 0 it is cleared when it
	/// lies inside the range. With a caret (endIndex &lt; 0), Delete clears it when only literals
	/// lie between caret and sign, and Backspace does the same looking left. Example: text "-5",
	/// mask "01", Backspace at 1 clears the sign.
	/// </summary>
	private bool IndexOfMinus(int startIndex, int endIndex, bool forward, bool valuesChanged)
	{
		if (currentFormat.HasLeadingMinus)
		{
			int minusIndex = Text.IndexOf(numberFormatInfo.NegativeSign);
			if (minusIndex >= 0 && IsLiteralRange(0, minusIndex + 1))
			{
				if (endIndex < 0 && (forward && minusIndex >= startIndex && IsLiteralRange(startIndex, minusIndex + 1)
					|| !forward && minusIndex < startIndex && IsLiteralRange(minusIndex, startIndex))
					|| endIndex >= 0 && minusIndex >= startIndex && minusIndex < endIndex)
				{
					return ClearNegativeSign(valuesChanged);
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Same as IndexOfMinus for a trailing minus that is followed only by literals.
	/// </summary>
	private bool LastIndexOfMinus(int startIndex, int endIndex, bool forward, bool valuesChanged)
	{
		if (currentFormat.HasTrailingMinus)
		{
			int minusIndex = Text.LastIndexOf(numberFormatInfo.NegativeSign);
			if (minusIndex >= 0 && IsLiteralRange(minusIndex, editMask.Length))
			{
				if (endIndex < 0 && (forward && minusIndex >= startIndex && IsLiteralRange(startIndex, minusIndex + 1)
					|| !forward && minusIndex < startIndex && IsLiteralRange(minusIndex, startIndex))
					|| endIndex >= 0 && minusIndex >= startIndex && minusIndex < endIndex)
				{
					return ClearNegativeSign(valuesChanged);
				}
			}
		}
		return false;
	}

	/// <summary>
	/// With toggle (F9) the sign flips; otherwise it is set to the requested sign only when it
	/// differs. A null box changes only the edit state's flag, so "-" can show alone. With the
	/// caret in the exponent, the exponent sign changes, and the value is reparsed only when
	/// exponent digits exist.
	/// </summary>
	private void ToggleSign(bool toggle, bool negative)
	{
		string oldText = Text;
		SyncCursorFromSelection();
		bool valuesChanged = false;
		if (IsNull)
		{
			if (toggle || editState.IsNegative ^ negative)
			{
				editState.IsNegative = !editState.IsNegative;
				if (editState.IsNegative)
				{
					currentFormat = negativeFormat;
				}
				else
				{
					currentFormat = positiveFormat;
				}
			}
		}
		else if (cursorSection != CursorSection.Exponent)
		{
			// The format follows the sign only when Negate succeeds; otherwise nothing changes and
			// FinishEdit reports no value change.
			if ((toggle || valueModel.IsNegative ^ negative) && valueModel.Negate())
			{
				if (valueModel.IsNegative)
				{
					currentFormat = negativeFormat;
				}
				else
				{
					currentFormat = positiveFormat;
				}
				valueModel.FormatTo(currentFormat, editState);
				valuesChanged = true;
			}
		}
		else if (toggle || editState.IsExponentNegative ^ negative)
		{
			editState.IsExponentNegative = !editState.IsExponentNegative;
			if (editState.Exponent.Length > 0)
			{
				valueModel.ParseFrom(editState, false);
				valuesChanged = true;
			}
		}
		FinishEdit(oldText, true, false, valuesChanged);
	}

	/// <summary>
	/// Returns false when there is no sign to clear, which lets callers go on to their normal
	/// deletion.
	/// </summary>
	private bool ClearNegativeSign(bool valuesChanged)
	{
		if (IsNull && editState.IsNegative)
		{
			currentFormat = positiveFormat;
			editState.IsNegative = false;
			FinishEdit(null, true, false, valuesChanged);
			return true;
		}
		if (valueModel.IsNegative && valueModel.Negate())
		{
			currentFormat = positiveFormat;
			editState.IsNegative = false;
			FinishEdit(null, true, false, true);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Typing the separator from the integer part discards any fraction digits and puts the caret
	/// at the start of the fraction. Example: "12.34" with the caret in "12" becomes "12." with an
	/// empty fraction. From the fraction or exponent it returns false and the key does nothing.
	/// </summary>
	private bool BeginFraction()
	{
		SyncCursorFromSelection();
		if (cursorSection == CursorSection.None || cursorSection == CursorSection.Integer)
		{
			DeleteSelection();
			string oldText = Text;
			bool valuesChanged = false;
			cursorSection = CursorSection.Fraction;
			cursorOffset = 0;
			if (IsNull || editState.Fraction.Length > 0)
			{
				editState.Fraction = string.Empty;
				valueModel.ParseFrom(editState, false);
				valuesChanged = true;
			}
			FinishEdit(oldText, true, false, valuesChanged);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Works only for a non-null value in a format that allows an exponent; existing exponent
	/// digits are discarded and the caret goes to the start of the exponent.
	/// </summary>
	private bool BeginExponent()
	{
		if (!IsNull && currentFormat.AllowsExponent)
		{
			DeleteSelection();
			string oldText = Text;
			bool valuesChanged = false;
			cursorSection = CursorSection.Exponent;
			cursorOffset = 0;
			if (editState.Exponent.Length > 0)
			{
				editState.Exponent = string.Empty;
				valueModel.ParseFrom(editState, false);
				valuesChanged = true;
			}
			FinishEdit(oldText, true, false, valuesChanged);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Moves the caret to the previous stop, skipping literal characters. Stops directly in front
	/// of a decimal separator or exponent sign that follows a literal or another separator
	/// character are passed over, and the loop repeats until a usable stop or position 0 is
	/// reached.
	/// </summary>
	private void CursorToPrior()
	{
		int nI = TextBox.SelectionStart;
		int nJ;
		while (true)
		{
			nJ = 0;
			for (int nK = nI - 1; nK >= 0; nK--)
			{
				if (editMask[nK] != CharLiteral)
				{
					nJ = nK + 1;
					if (nJ != nI)
					{
						break;
					}
					nJ--;
					break;
				}
			}
			nI = nJ;
			if (nJ <= 0)
			{
				break;
			}
			if (editMask[nJ] == CharDecimal)
			{
				// decimal separator char
				if (editMask[nJ - 1] == CharLiteral || editMask[nJ - 1] == CharDecimal)
					continue;
			}
			if (editMask[nJ] != CharExponentSign || editMask[nJ - 1] != CharLiteral && editMask[nJ - 1] != CharExponentSign)
				break;
		}
		TextBox.Select(nJ, 0);
	}

	/// <summary>
	/// Mirror of CursorToPrior moving right, ending at most at the text end.
	/// </summary>
	private void CursorToNext()
	{
		int nI = TextBox.SelectionStart;
		int nJ;
		while (true)
		{
			nJ = editMask.Length;
			for (int nK = nI; nK < nJ; nK++)
			{
				if (editMask[nK] != CharLiteral)
				{
					if (nK == nI)
					{
						nJ = nK + 1;
						break;
					}
					nJ = nK;
					break;
				}
			}
			nI = nJ;
			if (nJ >= editMask.Length)
			{
				break;
			}
			if (editMask[nJ] == CharDecimal)
			{
				// decimal separator char
				if (editMask[nJ - 1] == CharLiteral || editMask[nJ - 1] == CharDecimal)
					continue;
			}
			if (editMask[nJ] != CharExponentSign || editMask[nJ - 1] != CharLiteral && editMask[nJ - 1] != CharExponentSign)
				break;
		}
		TextBox.Select(nJ, 0);
	}

	/// <summary>
	/// Delete removes the digit to the right of the caret. Example: integer "1234" with offset 2
	/// (caret before "34") removes index 2, giving "124" with offset 1, so the caret stays before
	/// "4". In the fraction, offset indexes the digit to the right directly.
	/// </summary>
	private void DeleteChar()
	{
		int length = TextBox.SelectionLength;
		if (ClearIfAllSelected(length))
		{
			return;
		}
		int start = TextBox.SelectionStart;
		SyncCursorFromSelection();
		if (RemoveRange(start, length) || IndexOfMinus(start, -1, true, false) || LastIndexOfMinus(start, -1, true, false))
		{
			return;
		}
		string oldText = Text;
		bool valuesChanged = true;
		string text;
		if (cursorSection == CursorSection.Integer && cursorOffset > 0)
		{
			text = editState.Integer;
			editState.Integer = text.Remove(text.Length - cursorOffset, 1);
			cursorOffset--;
		}
		else
		{
			text = editState.Fraction;
			if (cursorSection == CursorSection.Fraction && cursorOffset < text.Length)
			{
				editState.Fraction = text.Remove(cursorOffset, 1);
			}
			else if (cursorSection == CursorSection.Exponent && cursorOffset > 0)
			{
				text = editState.Exponent;
				editState.Exponent = text.Remove(text.Length - cursorOffset, 1);
				cursorOffset--;
			}
			else
			{
				valuesChanged = false;
			}
		}
		if (valuesChanged)
		{
			valueModel.ParseFrom(editState, true);
		}
		FinishEdit(oldText, true, false, valuesChanged);
	}

	/// <summary>
	/// Hex letters count as digits only in a hex format. '+' and '-' set the sign instead of
	/// toggling it, the first character of the decimal separator starts the fraction, 'e' or 'E'
	/// starts the exponent, and backspace deletes. Every other character is ignored.
	/// </summary>
	private void ProcessKeyPressChar(char ch)
	{
		if (ch >= '0' && ch <= '9' || currentFormat.IsHex && (ch >= 'A' && ch <= 'F' || ch >= 'a' && ch <= 'f'))
		{
			InsertDigit(ch);
			return;
		}
		if (ch == '+' || ch == '-')
		{
			DeleteSelection();
			ToggleSign(false, ch == '-');
			return;
		}
		if (!decimalKeyPressed && currentFormat.AllowsFraction && currentFormat.DecimalSeparator.Length > 0 &&
			ch == currentFormat.DecimalSeparator[0])
		{
			BeginFraction();
			return;
		}
		if (ch == 'e' || ch == 'E')
		{
			BeginExponent();
			return;
		}
		if (ch == '\b')
		{
			DeleteCharBefore();
		}
	}

	/// <summary>
	/// Integer digits are inserted at Length - offset, which keeps the offset since the digits to
	/// the right are unchanged; fraction insertion advances the offset. Example: "12" with offset 0
	/// plus '3' gives "123". A None section appends to the integer. A digit is dropped when the
	/// integer or fraction is at its maximum length or the exponent already has two digits.
	/// </summary>
	private void InsertDigit(char digit)
	{
		DeleteSelection();
		SyncCursorFromSelection();
		bool inserted = true;
		string text = editState.Integer;
		if ((cursorSection == CursorSection.Integer || cursorSection == CursorSection.None) &&
			text.Length < currentFormat.MaxIntegerDigits)
		{
			editState.Integer = text.Insert(text.Length - cursorOffset, new string(digit, 1));
		}
		else
		{
			text = editState.Fraction;
			if (cursorSection == CursorSection.Fraction && text.Length < currentFormat.MaxFractionDigits)
			{
				editState.Fraction = text.Insert(cursorOffset, new string(digit, 1));
				cursorOffset++;
			}
			else
			{
				text = editState.Exponent;
				if (cursorSection == CursorSection.Exponent && text.Length < 2)
				{
					editState.Exponent = text.Insert(text.Length - cursorOffset, new string(digit, 1));
				}
				else
				{
					inserted = false;
				}
			}
		}
		if (inserted)
		{
			valueModel.ParseFrom(editState, false);
			FinishEdit(null, true, false, true);
		}
	}

	/// <summary>
	/// Backspace at the start of an empty fraction or exponent only moves the caret into the
	/// previous section, which hides that separator. Otherwise the digit to the left is removed.
	/// Example: integer "1234" with offset 2 removes index 1, giving "134" with the caret still
	/// before "34".
	/// </summary>
	private void DeleteCharBefore()
	{
		int length = TextBox.SelectionLength;
		if (ClearIfAllSelected(length))
		{
			return;
		}
		int start = TextBox.SelectionStart;
		SyncCursorFromSelection();
		if (RemoveRange(start, length) || IndexOfMinus(start, -1, false, false) || LastIndexOfMinus(start, -1, false, false))
		{
			return;
		}
		string oldText = Text;
		bool valuesChanged = false;
		if (cursorSection == CursorSection.Fraction && editState.Fraction.Length == 0)
		{
			cursorSection = CursorSection.Integer;
			cursorOffset = 0;
		}
		else if (cursorSection == CursorSection.Exponent && editState.Exponent.Length == 0)
		{
			if (editState.Fraction.Length > 0)
			{
				cursorSection = CursorSection.Fraction;
				cursorOffset = 29;
			}
			else
			{
				cursorSection = CursorSection.Integer;
				cursorOffset = 0;
			}
		}
		else
		{
			string text = editState.Integer;
			if (cursorSection == CursorSection.Integer && cursorOffset < text.Length)
			{
				editState.Integer = text.Remove(text.Length - cursorOffset - 1, 1);
				valuesChanged = true;
			}
			else if (cursorSection == CursorSection.Fraction && cursorOffset > 0)
			{
				cursorOffset--;
				editState.Fraction = editState.Fraction.Remove(cursorOffset, 1);
				valuesChanged = true;
			}
			else
			{
				text = editState.Exponent;
				if (cursorSection == CursorSection.Exponent && cursorOffset < text.Length)
				{
					editState.Exponent = text.Remove(text.Length - cursorOffset - 1, 1);
					valuesChanged = true;
				}
			}
		}
		if (valuesChanged)
		{
			valueModel.ParseFrom(editState, true);
		}
		FinishEdit(oldText, true, false, valuesChanged);
	}
	#endregion

	#region Element Events
	private void OnSpinUpButtonClick(object sender, EventArgs e)
	{
		this.SpinUp();
	}

	private void OnSpinDownButtonClick(object sender, EventArgs e)
	{
		this.SpinDown();
	}

	private void OnTextBoxClick(object sender, System.EventArgs e)
	{
		InputComponent.RaiseClick(true);
	}

	private void OnTextBoxDoubleClick(object sender, System.EventArgs e)
	{
		InputComponent.RaiseDoubleClick(true);
	}

	/// <summary>
	/// Any text change not made by UpdateDisplay is undone by redrawing from the model, except that
	/// an emptied box becomes null.
	/// </summary>
	private void OnTextBoxTextChanged(object sender, System.EventArgs e)
	{
		if (!IsSettingText)
		{
			if (this.Text.Length == 0)
			{
				this.IsNull = true;
				return;
			}
			UpdateDisplay();
		}
	}

	/// <summary>
	/// KeyDown handlers can set Handled to skip all built-in keys. Enter validates with cancel
	/// preset when the value is out of range, then commits. Escape restores the snapshot, and when
	/// that restore leaves a validation pending, it raises the validation events without
	/// committing.
	/// </summary>
	private void OnTextBoxKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
	{
		InputComponent.RaiseKeyDown(e);

		if (e.Handled)
		{
			return;
		}
		decimalKeyPressed = false;
		switch (e.KeyData)
		{
			case Keys.Enter:
				if (IsEditingText)
				{
					ValidateAndCommit(true, !CheckValue());
				}
				e.Handled = true;
				break;
			case Keys.Escape:
				if (IsEditingText)
				{
					CancelEdit();
					if (ValidationPending)
					{
						ValidateAndCommit(false, false);
					}
				}
				e.Handled = true;
				break;
			case Keys.Control | Keys.A:
				textBoxElement.ApplyInitialSelection();
				e.Handled = true;
				break;
			case Keys.F9:
				if (ReadOnly)
					return;
				ToggleSign(true, false);
				e.Handled = true;
				break;
			case Keys.Left:
				if (ReadOnly)
					return;
				CursorToPrior();
				e.Handled = true;
				break;
			case Keys.Right:
				if (ReadOnly)
					return;
				CursorToNext();
				e.Handled = true;
				break;
			case Keys.Delete:
				if (ReadOnly)
					return;
				DeleteChar();
				e.Handled = true;
				break;
			// The X key also starts the exponent; the 'x' KeyPress that follows is ignored by
			// ProcessKeyPressChar.
			case Keys.X:
				if (ReadOnly || !BeginExponent())
					return;
				e.Handled = true;
				break;
			case Keys.Decimal:
				decimalKeyPressed = true;
				if (ReadOnly || !currentFormat.AllowsFraction || !BeginFraction())
					return;
				e.Handled = true;
				break;
			// Up and Down skip the ReadOnly check here because TryChangeValue refuses changes when
			// read-only.
			case Keys.Up:
				RaiseSpinUp();
				e.Handled = true;
				break;
			case Keys.Down:
				RaiseSpinDown();
				e.Handled = true;
				break;
		}
	}

	/// <summary>
	/// Control characters 3, 22 and 24 (Ctrl+C, Ctrl+V, Ctrl+X) are left unhandled so the text box
	/// still sees them. Every other character is marked handled, so the text box never inserts
	/// typed characters itself; a read-only box swallows them.
	/// </summary>
	private void OnTextBoxKeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
	{
		InputComponent.RaiseKeyPress(e);

		if (e.Handled)
		{
			return;
		}

		int charCode = (int)e.KeyChar;
		switch (charCode)
		{
			case 3:
			case 22:
			case 24:
				break;
			default:
				if (!ReadOnly)
				{
					this.ProcessKeyPressChar(e.KeyChar);
				}
				e.Handled = true;
				break;
		}
	}

	private void OnTextBoxKeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
	{
		InputComponent.RaiseKeyUp(e);
	}

	/// <summary>
	/// The snapshot used by Escape is taken only when no edit is in progress, so refocusing
	/// mid-edit keeps the old baseline. When focus comes from a mouse press inside the text box,
	/// the initial selection is deferred to mouse up so the click does not replace it.
	/// </summary>
	private void OnTextBoxGotFocus(object sender, System.EventArgs e)
	{
		if (SuppressEditorFocus || IsFocusRedirected())
			return;

		if (!IsEditorFocused)
		{
			IsEditorFocused = true;
			if (!IsEditingText)
			{
				wasNull = IsNull;
				saveValue = Value;
			}
			Refresh();
		}
		if (IgnoreActiveOnce)
		{
			SelectAllOnMouseUp = false;
			return;
		}
		if (!InputUtil.IsMouseDownInControl(textBoxElement.TextBox))
		{
			textBoxElement.ApplyInitialSelection();
			return;
		}
		SelectAllOnMouseUp = true;
	}

	private void OnTextBoxLostFocus(object sender, System.EventArgs e)
	{
		// The selection collapses to the start on focus loss so no highlight remains.
		textBoxElement.TextBox.Select(0, 0);

		if (IsEditorFocused)
		{
			IsEditorFocused = false;
			Refresh();
		}
	}

	private void OnTextBoxMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
	{
		RaisePanelMouseDown(e, TextBox);
	}

	private void OnTextBoxMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
	{
		RaisePanelMouseMove(e, TextBox);
	}

	private void OnTextBoxMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
	{
		RaisePanelMouseUp(e, TextBox);
		// Applies the selection deferred by OnTextBoxGotFocus only on a left-button release; the
		// flag is always cleared afterwards.
		if (e.Button == MouseButtons.Left && SelectAllOnMouseUp)
		{
			textBoxElement.ApplyInitialSelection();
		}
		SelectAllOnMouseUp = false;
	}
	#endregion

	/// <summary>
	/// Sections of the number the logical caret can be in, used with cursorOffset.
	/// </summary>
	private enum CursorSection
	{
		None = 0,
		Integer = 1,
		Fraction = 2,
		Exponent = 3,
	}
}
