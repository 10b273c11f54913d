/*
 * Provides a time-of-day editor: a single-line text box and a pair of up/down spin buttons inside
 * a bordered box, where the user edits the time one field at a time. BuildFields parses a format
 * pattern into a list of field objects (hour, minute, second, AM/PM, separator, literal) that all
 * share one TimeState; UpdateText renders them in order to produce the text and select the active
 * field. Keys, spin clicks and the mouse wheel reach the active field through IncrementField,
 * DecrementField and HandleKey, which write into the shared state and mark it modified. Edits
 * become the committed value only through SaveEditedDateTime, reached from Enter or validation,
 * while Escape reloads the state from the committed value. _deferredTextChangeMode tells the
 * TextChanged handler whether a text change came from UpdateText or from elsewhere.
 */
using System;

using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using C1.Framework;
using C1.Win.InputPanel;
#pragma warning disable 0108

/// <summary>
/// Keeps the committed value in _dateTimeValue and _dateAsNull, and the uncommitted edit in _time;
/// the public properties read whichever of the two applies to the current focus and edit state.
/// </summary>
internal class TimePickerElement : XInputElement
{
	#region Private Fields

	/// <summary>
	/// Outer bordered container (created as a BoxContainer); it docks the spin panel on the right
	/// and the editor in the remaining space, and it is the RootElement whose size ElementWidth and
	/// ElementHeight report.
	/// </summary>
	private DockPanel _spinPanel;
	private EditorElement _textBoxElement;
	/// <summary>
	/// Holds the two stacked spin buttons; its Visible flag is what SpinVisible exposes and what
	/// ApplyStyle and LayoutChildren test before touching the spin parts.
	/// </summary>
	private DockPanel _panel;
	private SpinButton _spinUpButton;
	private SpinButton _spinDownButton;
	/// <summary>
	/// Rows that carry the arrow images inside each spin button; ApplyStyle sizes them from the
	/// glyph size.
	/// </summary>
	private RowPanel _spinUpGlyph, _spinDownGlyph;
	private HorizontalAlignment _hAlignment;

	#endregion

	#region Public Methods

	/// <summary>
	/// The edit state starts out null because the TimeState constructor sets it so; the committed
	/// value starts at InputUtil.TimeAsDateTime.
	/// </summary>
	internal TimePickerElement(InputTimePicker inputTimePicker)
		: base(inputTimePicker)
	{
		_dateTimeValue = InputUtil.TimeAsDateTime;
		_time = new TimeState();
	}

	#endregion

	#region Protected Methods

	/// <summary>
	/// Builds the element tree and wires the text box events; the spin fields used by the
	/// properties below are created only here.
	/// </summary>
	protected override void Initialize()
	{
		base.Initialize();

		_spinPanel = new BoxContainer(this);
		_textBoxElement = new EditorElement(this);

		_panel = new DockPanel();

		_spinUpButton = new SpinButton();
		_spinUpButton.Click += new EventHandler(OnSpinUpButtonClick);
		// Default auto-repeat timing for a held button; SpinDelay and SpinInterval replace it on
		// both buttons at once.
		_spinUpButton.Delay = 500;
		_spinUpButton.Interval = 150;

		_spinDownButton = new SpinButton();
		_spinDownButton.Click += new EventHandler(OnSpinDownButtonClick);
		_spinDownButton.Delay = 500;
		_spinDownButton.Interval = 150;

		_spinUpGlyph = new RowPanel();
		_spinDownGlyph = new RowPanel();

		// Up is docked top and down bottom; their heights are set in LayoutChildren from the box
		// height.
		_panel.AddChild(_spinUpButton, DockStyle.Top);
		_panel.AddChild(_spinDownButton, DockStyle.Bottom);

		_spinUpButton.Children.Add(_spinUpGlyph);
		_spinDownButton.Children.Add(_spinDownGlyph);

		_spinPanel.AddChild(_panel, DockStyle.Right);
		_spinPanel.AddChild(_textBoxElement, DockStyle.Fill);

		Children.Add(_spinPanel);
		// The text box is made single line and left out of the tab order, and every keyboard and
		// mouse event is routed to the handlers below so that the text is only changed field by
		// field.
		TextBox tb = _textBoxElement.TextBox;
		tb.AcceptsTab = false;
		tb.TabStop = false;
		tb.AcceptsReturn = false;
		tb.Multiline = false;
		tb.Click += new EventHandler(OnTextBoxClick);
		tb.DoubleClick += new EventHandler(OnTextBoxDoubleClick);
		tb.TextChanged += new EventHandler(OnTextBoxTextChanged);
		tb.GotFocus += new EventHandler(OnTextBoxGotFocus);
		tb.LostFocus += new EventHandler(OnTextBoxLostFocus);
		tb.KeyDown += new KeyEventHandler(OnTextBoxKeyDown);
		tb.KeyUp += new KeyEventHandler(OnTextBoxKeyUp);
		tb.KeyPress += new KeyPressEventHandler(OnTextBoxKeyPress);
		tb.MouseDown += new MouseEventHandler(OnTextBoxMouseDown);
		tb.MouseMove += new MouseEventHandler(OnTextBoxMouseMove);
		tb.MouseUp += new MouseEventHandler(OnTextBoxMouseUp);
	}

	protected override Control HostedControl
	{
		get
		{
			return _textBoxElement.TextBox;
		}
	}

	#endregion

	#region Properties

	/// <summary>
	/// Getter: the date part comes from BoundDate (a matching date picker, the bound data, or
	/// 1/1/1) and the time part from the edit state, so a bound date D plus an edited 14:30 yields
	/// D at 14:30.
	/// </summary>
	internal DateTime Time
	{
		get
		{
			return BoundDate.Add(TimeOfDay);
		}
		set
		{
			// Drops any open field without committing its typed digits, then stores only the time
			// of day on 1/1/1 and reloads the edit state, discarding unsaved edits.
			FinishBoxAccess(false);
			DateTime baseDate = new DateTime(1, 1, 1, 0, 0, 0, 0);
			value = baseDate.Add(value.TimeOfDay);
			_dateAsNull = false;
			_dateTimeValue = value;
			UpdateTimeState();
		}
	}

	/// <summary>
	/// Commits the active field with resetInput false, so typed digits reach the state while the
	/// field keeps its HasInput flag and can go on taking digits.
	/// </summary>
	internal TimeSpan TimeOfDay
	{
		get
		{
			if (_currentBox != null)
				_currentBox.Commit(false);
			return _time.GetTime().TimeOfDay;
		}
	}

	internal bool IsNullValue
	{
		// Outside editing this reports the committed null flag; while editing or focused it
		// reports the edit state, so text that was cleared but not yet committed already reads as
		// null.
		get
		{
			if (!IsInEditMode && !IsEditorFocused)
				return _dateAsNull;
			return _time.isNull;
		}
		set
		{
			FinishBoxAccess(false);
			// Moving from null to non-null resets the committed value to InputUtil.TimeAsDateTime
			// instead of bringing back the earlier time.
			if (_dateAsNull && !value)
				_dateTimeValue = InputUtil.TimeAsDateTime;
			_dateAsNull = value;
			UpdateTimeState();
		}
	}

	internal string Format
	{
		get { return _editPattern; }
		// Null is stored as empty, which BuildFields treats as the culture's short time pattern.
		// Fields are rebuilt only outside component initialization, but FinishDataBinding runs on
		// every real change.
		set
		{
			if (value == null)
				value = string.Empty;
			if (value != _editPattern)
			{
				_editPattern = value;
				if (!InputComponent.IsInitializing)
					BuildFields();
				InputTimePicker.FinishDataBinding();
			}
		}
	}

	internal bool SpinVisible
	{
		get { return _panel.Visible; }
		// ApplyStyle styles the spin parts only while the panel is visible, so the theme is
		// reapplied whenever visibility flips.
		set
		{
			if (_panel.Visible != value)
			{
				_panel.Visible = value;
				ReapplyTheme();
			}
		}
	}

	internal int SpinDelay
	{
		// The getter reads the up button only; the setter keeps both buttons equal.
		get { return _spinUpButton.Delay; }
		set
		{
			_spinUpButton.Delay = value;
			_spinDownButton.Delay = value;
		}
	}

	internal int SpinInterval
	{
		get { return _spinUpButton.Interval; }
		set
		{
			_spinUpButton.Interval = value;
			_spinDownButton.Interval = value;
		}
	}

	internal HorizontalAlignment TextAlignment
	{
		get { return _hAlignment; }
		set
		{
			if (_hAlignment != value)
			{
				_hAlignment = value;
				ReapplyTheme();
			}
		}
	}

	internal DateTimeFormatInfo DateTimeFormat
	{
		get { return _time.DateTimeFormat; }
	}

	internal TextBox TextBox
	{
		get { return _textBoxElement.TextBox; }
	}

	internal bool ReadOnly
	{
		get { return _textBoxElement.ReadOnly; }
		// Disabling the spin panel blocks button clicks; the key handlers check ReadOnly on their
		// own.
		set
		{
			_panel.Enabled = !value;
			_textBoxElement.ReadOnly = value;
		}
	}

	internal string TextValue
	{
		get { return _textBoxElement.TextValue; }
		set { _textBoxElement.TextValue = value; }
	}

	internal InitialSelection InitialSelection
	{
		get { return _textBoxElement.InitialSelection; }
		set { _textBoxElement.InitialSelection = value; }
	}

	internal override int ElementHeight
	{
		// Returns -1 while the box sizes itself automatically, and the fixed height otherwise.
		get
		{
			if (!_spinPanel.AutoHeight)
				return _spinPanel.Height;
			return -1;
		}
		set { _spinPanel.Height = value; }
	}

	internal override int ElementWidth
	{
		get
		{
			if (!_spinPanel.AutoWidth)
				return _spinPanel.Width;
			return -1;
		}
		set { _spinPanel.Width = value; }
	}

	internal override Element RootElement
	{
		get { return _spinPanel; }
	}

	#endregion

	#region Styles and layout

	/// <summary>
	/// Resolves the dynamic styles this element owns by name and returns true for them; any other
	/// name returns false and is left unchanged. For the box border the order of precedence is
	/// disabled, then hot or focused, then normal.
	/// </summary>
	protected override bool UpdateStyle(DynamicStyle ds, Element element)
	{
		InputStyle inputStyle = ((StyleContext)ds.Owner).InputStyle;
		StyleColorSet colorSet = inputStyle.ColorSet;

		switch (ds.Name)
		{
			case "BoxElement":
				ds.Border = new Thickness(1, 1, 1, 1);
				if (!IsEnabled)
				{
					ds.BorderBrush = colorSet.GetBrush(StyleColor.BoxDisabledBorder);
					ds.BackBrushProvider = colorSet.GetBrushProvider(StyleColor.BoxDisabledBackground);
				}
				else if (_spinPanel.IsHot || IsEditorFocused)
				{
					ds.BorderBrush = colorSet.GetBrush(StyleColor.BoxHotBorder);
					ds.BackBrushProvider = colorSet.GetBrushProvider(StyleColor.BoxBackground);
				}
				else
				{
					ds.BorderBrush = colorSet.GetBrush(StyleColor.BoxBorder);
					ds.BackBrushProvider = colorSet.GetBrushProvider(StyleColor.BoxBackground);
				}
				return true;
			case "UpDownTextBox":
				if (!IsEnabled)
				{
					ds.ForeColor = colorSet[StyleColor.BoxDisabledText];
					ds.BackBrushProvider = colorSet.GetBrushProvider(StyleColor.BoxDisabledBackground);
				}
				else
				{
					// Enabled text color passes through the resolver's ConvertForeColor; the
					// disabled color is used as it is.
					ds.ForeColor = InputComponent.StyleResolver.ConvertForeColor(colorSet[StyleColor.BoxText]);
					ds.BackBrushProvider = colorSet.GetBrushProvider(StyleColor.BoxBackground);
				}
				return true;
			case "SpinPanel":
				// Only an enabled panel under the mouse gets a back brush; in every other case the
				// style keeps its own background.
				if (_panel.IsEnabled)
				{
					if (_panel.IsHot)
					{
						ds.BackBrushProvider = colorSet.GetBrushProvider(StyleColor.BoxHotBorder);
					}
				}
				return true;
			case "SpinUpButton":
				// Button background precedence: disabled, then pressed, then hot, then the normal
				// box background.
				if (!_spinUpButton.IsEnabled)
					ds.BackBrushProvider = colorSet.GetBrushProvider(StyleColor.BoxDisabledBackground);
				else if (_spinUpButton.IsPressed)
					ds.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(StyleBrush.ButtonPressed);
				else if (_spinUpButton.IsHot)
					ds.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(StyleBrush.ButtonHot);
				else
					ds.BackBrushProvider = colorSet.GetBrushProvider(StyleColor.BoxBackground);
				return true;
			case "SpinDownButton":
				if (!_spinDownButton.IsEnabled)
					ds.BackBrushProvider = colorSet.GetBrushProvider(StyleColor.BoxDisabledBackground);
				else if (_spinDownButton.IsPressed)
					ds.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(StyleBrush.ButtonPressed);
				else if (_spinDownButton.IsHot)
					ds.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(StyleBrush.ButtonHot);
				else
					ds.BackBrushProvider = colorSet.GetBrushProvider(StyleColor.BoxBackground);
				return true;
			case "SpinUpArrow":
				// The arrow glyph is recolored with the same precedence as its button, so it
				// tracks press and hover state.
				ds.BackImage = inputStyle.GlyphSet.GetColored(StyleGlyph.SmallArrowUp,
					colorSet[_spinUpButton.IsEnabled ? (_spinUpButton.IsPressed ? StyleColor.ButtonPressedText :
					(_spinUpButton.IsHot ? StyleColor.ButtonHotText : StyleColor.ButtonText)) : StyleColor.ButtonDisabledText], false);
				return true;
			case "SpinDownArrow":
				ds.BackImage = inputStyle.GlyphSet.GetColored(StyleGlyph.SmallArrowDown,
					colorSet[_spinDownButton.IsEnabled ? (_spinDownButton.IsPressed ? StyleColor.ButtonPressedText :
					(_spinDownButton.IsHot ? StyleColor.ButtonHotText : StyleColor.ButtonText)) : StyleColor.ButtonDisabledText], false);
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// EnsureInnerObjectCreated runs first so the child elements exist before their styles are
	/// assigned.
	/// </summary>
	internal override void ApplyStyle(StyleContext ds)
	{
		EnsureInnerObjectCreated();
		InputStyle inputStyle = ds.InputStyle;

		StyleResolver themeManager = InputComponent.StyleResolver;
		Style = themeManager.CreateElementStyle(this, ds[XCoreStyles.TopAlignedContents]);
		_spinPanel.Style = ds[XCoreStyles.BoxElement];

		if (_panel.Visible)
		{
			_panel.Style = ds[XElementStyles.SpinPanel];
			_spinUpButton.Width = -1;
			_spinUpButton.Style = ds[XElementStyles.SpinUpButton];
			_spinDownButton.Width = -1;
			_spinDownButton.Style = ds[XElementStyles.SpinDownButton];
			_spinUpGlyph.Style = ds[XElementStyles.SpinUpArrow];
			// Glyph row size is the arrow image size, converted by the style context and then
			// grown by the row style's Inflate.
			_spinUpGlyph.Size = _spinUpGlyph.Style.Inflate(ds.ConvertToSize(inputStyle.GlyphSet.GetSize(StyleGlyph.SmallArrowUp)));
			_spinDownGlyph.Style = ds[XElementStyles.SpinDownArrow];
			_spinDownGlyph.Size = _spinDownGlyph.Style.Inflate(ds.ConvertToSize(inputStyle.GlyphSet.GetSize(StyleGlyph.SmallArrowDown)));
		}

		Style textBoxStyle = themeManager.CreateStyle(ds[XElementStyles.UpDownTextBox], true);

		// Maps the text box alignment onto near-aligned style values; any other value leaves the
		// style's alignment as resolved.
		switch (TextAlignment)
		{
			case HorizontalAlignment.Left:
				textBoxStyle.HorizontalAlignment = Alignment.NearLeft;
				break;
			case HorizontalAlignment.Center:
				textBoxStyle.HorizontalAlignment = Alignment.NearHCenter;
				break;
			case HorizontalAlignment.Right:
				textBoxStyle.HorizontalAlignment = Alignment.NearRight;
				break;
		}
		_textBoxElement.Style = textBoxStyle;
	}

	/// <summary>
	/// Lays out the children, then fits the spin panel to the inner height of the box and splits it
	/// between the buttons.
	/// </summary>
	protected override void LayoutChildren(Graphics g)
	{
		if (_panel.Visible)
		{
			_spinUpButton.SetFlags(ElementFlags.Flag4, true);
			_spinDownButton.SetFlags(ElementFlags.Flag4, true);
			_panel.SetFlags(ElementFlags.Flag4, true);
		}

		// Base layout has to run first so that _spinPanel.Height holds its laid-out value before
		// the buttons are sized from it.
		base.LayoutChildren(g);

		if (_panel.Visible)
		{
			int height = _spinPanel.Height;
			height = _spinPanel.Style.DeflateHeight(height);
			_panel.Height = height;

			// The up button gets the odd pixel: a deflated height of 22 becomes 21, giving 11 for
			// up and 10 for down.
			height = _panel.Style.DeflateHeight(height) - 1;
			_spinUpButton.Height = height - (height >> 1);
			_spinDownButton.Height = height >> 1;
		}
	}

	internal override void Refresh()
	{
		Invalidate();
	}

	/// <summary>
	/// Repaints only when the incoming enabled bit differs from Enabled, and only once Initialize
	/// has created the editor.
	/// </summary>
	protected override void OnStateChanged(ElementFlags flags)
	{
		if (_textBoxElement != null && Enabled != ((flags & ElementFlags.IsEnabled) == ElementFlags.IsEnabled))
			Invalidate();
	}

	#endregion

	#region Overrides

	/// <summary>
	/// Closes the active field with commit, then runs the base validation only when there are
	/// unsaved edits or an earlier validation was canceled.
	/// </summary>
	public override void OnValidating(CancelEventArgs e)
	{
		FinishBoxAccess(true);
		Validated = true;
		if (_time.isModified || ValidationPending)
		{
			ValidationPending = false;
			base.OnValidating(e);
			// A cancel keeps the edits and sets ValidationPending so that the next attempt runs
			// validation again, even with nothing modified.
			if (e.Cancel)
			{
				ValidationPending = true;
				Validated = false;
				return;
			}
			if (_time.isModified)
			{
				SaveEditedDateTime();
			}
		}
	}

	/// <summary>
	/// When the element is editable, arrows, Delete, Home and End are claimed as input keys so they
	/// reach OnTextBoxKeyDown. Enter and Escape are claimed only while the editor is focused with
	/// unsaved edits; otherwise the base class decides.
	/// </summary>
	public override bool IsInputKey(Keys keyData)
	{
		if (!ReadOnly)
		{
			switch (keyData)
			{
				case Keys.Up:
				case Keys.Down:
				case Keys.Right:
				case Keys.Left:
				case Keys.Delete:
				case Keys.Home:
				case Keys.End:
					return true;
			}
		}
		if (IsEditorFocused && _time.isModified)
		{
			if (keyData == Keys.Enter || keyData == Keys.Escape)
				return true;
		}
		return base.IsInputKey(keyData);
	}

	/// <summary>
	/// Raises the component's GotFocus unless the host panel suppresses focus events, then moves
	/// focus into the inner text box where editing happens.
	/// </summary>
	public override void OnGotFocus(EventArgs e)
	{
		base.OnGotFocus(e);
		C1InputPanel panel = HostControl as C1InputPanel;
		if (panel == null || !panel.SuppressFocusEvents)
			InputComponent.RaiseGotFocus();
		_textBoxElement.TextBox.Focus();
	}

	public override void OnLostFocus(EventArgs e)
	{
		RaiseLostFocus(e);
		InputComponent.RaiseLostFocus();
	}

	/// <summary>
	/// A negative delta decrements and a positive one increments the active field; a zero delta
	/// does nothing and returns false.
	/// </summary>
	internal override bool HandleMouseWheel(MouseEventArgs e)
	{
		if (e.Delta < 0)
			return DecrementField();
		else if (e.Delta > 0)
			return IncrementField();
		return false;
	}

	internal override void RefreshFormat()
	{
		BuildFields();
	}

	#endregion

	#region Methods

	private InputTimePicker InputTimePicker
	{
		get { return (InputTimePicker)InputComponent; }
	}

	/// <summary>
	/// Raises SpinButtonClick with +1 so a handler can take over by setting Handled; the field is
	/// stepped only when that is not done and EnterValueChangedMode(false) returns true.
	/// </summary>
	internal void SpinUp()
	{
		SpinButtonClickEventArgs e = new SpinButtonClickEventArgs(1);
		InputTimePicker.OnSpinButtonClick(e);
		if (!e.Handled)
		{
			if (EnterValueChangedMode(false))
				IncrementField();
		}
	}

	internal void SpinDown()
	{
		SpinButtonClickEventArgs e = new SpinButtonClickEventArgs(-1);
		InputTimePicker.OnSpinButtonClick(e);
		if (!e.Handled)
		{
			if (EnterValueChangedMode(false))
				DecrementField();
		}
	}

	/// <summary>
	/// When the edit state is null, BeginTimeChange fills it with the current time and that counts
	/// as the whole step, so the first Up only shows the current time and a second Up raises the
	/// hour. Otherwise the first selectable field is opened if none is active and stepped. Returns
	/// true whenever the element is not read-only, even when no field was selectable.
	/// </summary>
	private bool IncrementField()
	{
		bool spinned = false;
		if (!ReadOnly)
		{
			bool timeValueChanged = BeginTimeChange();
			if (_currentBox == null)
				BeginBoxAccess();
			if (!timeValueChanged && _currentBox != null)
				_currentBox.Increment();

			// ValueUpdated makes the resulting TextChanged raise ValueChanged.
			UpdateText(DateTimeTextChangeMode.ValueUpdated);
			spinned = true;
		}
		return spinned;
	}

	private bool DecrementField()
	{
		bool spinned = false;
		if (!ReadOnly)
		{
			bool timeValueChanged = BeginTimeChange();
			if (_currentBox == null)
				BeginBoxAccess();
			if (!timeValueChanged && _currentBox != null)
				_currentBox.Decrement();

			UpdateText(DateTimeTextChangeMode.ValueUpdated);
			spinned = true;
		}
		return spinned;
	}

	/// <summary>
	/// Finds the component's active binding on BoundValue, then looks in the same panel for a date
	/// picker bound to the same source and member (through BoundValue or Value). A matching picker
	/// supplies the date, or today when it is null. Without a match, the binding manager's current
	/// item supplies its date if it is a DateTime; in every other case the result is 1/1/1.
	/// </summary>
	private DateTime BoundDate
	{
		get
		{
			object dataSource = null;
			string dataMember = null;

			foreach (Binding dataBinding in InputComponent.DataBindings)
			{
				if (dataBinding.PropertyName == "BoundValue" && dataBinding.IsBinding)
				{
					dataSource = dataBinding.DataSource;
					dataMember = dataBinding.BindingMemberInfo.BindingMember;
					break;
				}
			}
			if (dataSource != null && dataMember != null)
			{
				C1InputPanel panel = InputComponent.InputPanel;
				if (panel != null)
				{
					for (int i = 0; i < panel.Items.Count; ++i)
					{
						InputDatePicker item = panel.Items[i] as InputDatePicker;
						if (item != null)
						{
							bool flag = false;
							foreach (Binding dataBinding2 in item.DataBindings)
							{
								if (dataBinding2.IsBinding)
								{
									if (dataBinding2.PropertyName == "BoundValue" || dataBinding2.PropertyName == "Value")
									{
										object dataSource2 = dataBinding2.DataSource;
										string dataMember2 = dataBinding2.BindingMemberInfo.BindingMember;
										if (dataSource2 == dataSource && dataMember2 == dataMember)
										{
											flag = true;
											break;
										}
									}
								}
							}
							if (flag)
							{
								if (item.ValueIsNull)
									return DateTime.Now.Date;
								return item.PickerElement.SelectedDate;
							}
						}
					}
					// This lookup is reached only when no matching date picker was found in the
					// panel.
					BindingManagerBase baseOfBinding = panel.BindingContext[dataSource, dataMember];
					if (baseOfBinding != null && (baseOfBinding.Current is DateTime))
						return ((DateTime)baseOfBinding.Current).Date;
				}
			}
			return new DateTime(1, 1, 1, 0, 0, 0, 0);
		}
	}

	#endregion

	#region DateTime editing

	/// <summary>
	/// Fills a null edit state with the current time and marks it modified; returns true only when
	/// it did so, which lets callers skip their own step.
	/// </summary>
	private bool BeginTimeChange()
	{
		bool isValueChanged = false;
		if (_time.isNull && !ReadOnly)
		{
			_time.SetTime(DateTime.Now);
			_time.isNull = false;
			_time.isModified = true;
			isValueChanged = true;
		}
		return isValueChanged;
	}

	/// <summary>
	/// Copies the edit state into the committed value and null flag, clears the modified flag,
	/// re-renders with TextUpdated so that no second ValueChanged is raised, then raises
	/// EditCommitted.
	/// </summary>
	private void SaveEditedDateTime()
	{
		_dateAsNull = _time.isNull;
		_dateTimeValue = _time.GetTime();
		_time.isModified = false;
		UpdateText(DateTimeTextChangeMode.TextUpdated);
		InputComponent.RaiseEditCommitted();
	}

	/// <summary>
	/// Reloads the edit state from the committed value, which also clears isModified through
	/// SetValue, then raises EditCanceled and restores the initial selection.
	/// </summary>
	private void CancelEditedDateTime()
	{
		UpdateTimeState();
		InputComponent.RaiseEditCanceled();
		_textBoxElement.ApplyInitialSelection();
	}

	private void UpdateTimeState()
	{
		_time.SetValue(_dateTimeValue, _dateAsNull);
		UpdateText(DateTimeTextChangeMode.ValueUpdated);
	}

	#endregion

	#region Widget management

	/// <summary>
	/// Sets _deferredTextChangeMode around the text assignment so the TextChanged handler, which
	/// runs during the assignment, knows the change came from here; it goes back to Unknown so any
	/// other change is read as free text.
	/// </summary>
	private void UpdateText(DateTimeTextChangeMode mode)
	{
		if (_time.isNull)
		{
			_deferredTextChangeMode = mode;
			_textBoxElement.Text = string.Empty;
			_deferredTextChangeMode = DateTimeTextChangeMode.Unknown;
		}
		else
		{
			StringBuilder sb = new StringBuilder();

			for (int i = 0; i < _maskItems.Count; ++i)
			{
				// Each AppendTo records its field's start and length in the built string, and the
				// selection below relies on those values.
				_maskItems[i].AppendTo(sb);
			}
			_deferredTextChangeMode = mode;
			_textBoxElement.Text = sb.ToString();
			_deferredTextChangeMode = DateTimeTextChangeMode.Unknown;

			// Selects the active field's text, or puts the caret at the start when no field is
			// active. A null state leaves the selection alone.
			if (_currentBox != null)
				TextBox.Select(_currentBox.start, _currentBox.length);
			else
				TextBox.Select(0, 0);
		}
	}

	/// <summary>
	/// Rebuilds the field list from the edit pattern with a fresh copy of the current culture.
	/// Empty or "t" means the culture's short time pattern and "T" its long time pattern; any other
	/// value is parsed as a custom pattern.
	/// </summary>
	private void BuildFields()
	{
		_time.SetCulture(CultureInfo.CurrentCulture);
		InputTimePicker.CompleteFormatting();
		string shortTimeExpression = _editPattern;
		if (shortTimeExpression.Length == 0 || shortTimeExpression == "t")
			shortTimeExpression = _time.DateTimeFormat.ShortTimePattern;
		else if (shortTimeExpression == "T")
			shortTimeExpression = _time.DateTimeFormat.LongTimePattern;

		_maskItems.Clear();

		StringBuilder buffer = new StringBuilder(shortTimeExpression);
		StringBuilder literal = new StringBuilder(30);
		TimeField item;
		int remaining = buffer.Length;

		while (remaining > 0)
		{
			// Only a '%' in front of t or T is dropped here; any other '%' falls through to the
			// literal branch.
			if (buffer[0] == '%' && remaining > 1)
			{
				if (buffer[1] == 't' || buffer[1] == 'T')
				{
					buffer.Remove(0, 1);
					remaining--;
				}
			}

			// A run of one letter becomes a single field, and its length sets the form: "hh" is a
			// padded 12-hour field, "H" an unpadded 24-hour field, "tt" the full designator and
			// "t" its first letter.
			int patternLength = 1;

			switch (buffer[0])
			{
				case 'h':
					while (patternLength < remaining && buffer[patternLength] == 'h')
					{
						patternLength++;
					}
					item = new HourField(false, patternLength > 1);
					break;
				case 'H':
					while (patternLength < remaining && buffer[patternLength] == 'H')
					{
						patternLength++;
					}
					item = new HourField(true, patternLength > 1);
					break;
				case 'm':
					while (patternLength < remaining && buffer[patternLength] == 'm')
					{
						patternLength++;
					}
					item = new MinuteField(patternLength > 1);
					break;
				case 's':
					while (patternLength < remaining && buffer[patternLength] == 's')
					{
						patternLength++;
					}
					item = new SecondField(patternLength > 1);
					break;
				case 't':
					while (patternLength < remaining && buffer[patternLength] == 't')
					{
						patternLength++;
					}
					item = new AmPmField(patternLength == 1);
					break;
				// ':' stands for the culture's time separator, which is looked up at render time.
				case ':':
					item = new SeparatorField();
					break;
				// Collects literal text up to the next pattern character; the first character
				// never stops the scan. A backslash escapes the next character and quoted runs are
				// copied without their quotes, so "HH' h'mm" yields a 24-hour field, the literal "
				// h" and a minute field. An unclosed quote runs to the end of the pattern.
				default:
					literal.Length = 0;
					patternLength = 0;
					while (patternLength < remaining)
					{
						char ch = buffer[patternLength];

						// See if we've hit a pattern character.
						if (patternLength > 0 &&
							(ch == 'h' || ch == 'H' || ch == 'm' || ch == 's' ||
							ch == 't' || ch == ':' || ch == '%'))
						{
							break;
						}

						patternLength++;

						if (ch == '\\' && patternLength < remaining)
						{
							literal.Append(buffer[patternLength]);
							patternLength++;
						}
						else if (ch == '"')
						{
							while (patternLength < remaining && buffer[patternLength] != '"')
							{
								literal.Append(buffer[patternLength]);
								patternLength++;
							}
							if (patternLength < remaining)
							{
								patternLength++; // skip over the '"'
							}
						}
						else if (ch == '\'')
						{
							while (patternLength < remaining && buffer[patternLength] != '\'')
							{
								literal.Append(buffer[patternLength]);
								patternLength++;
							}
							if (patternLength < remaining)
							{
								patternLength++; // skip over the '\''
							}
						}
						else
						{
							literal.Append(ch);
						}
					}
					item = new LiteralField(literal.ToString());
					break;
			}

			// Give every item a pointer to the time.

			item.state = _time;

			// Add the new item to our list of formatting items.

			_maskItems.Add(item);

			buffer.Remove(0, patternLength);
			remaining -= patternLength;
		}
		// No field is active after a rebuild; TextUpdated keeps this re-render from raising
		// ValueChanged.
		_currentIndex = -1;
		_currentBox = null;
		UpdateText(DateTimeTextChangeMode.TextUpdated);
	}

	/// <summary>
	/// With validate true, the field's typed value is written into the state; with false, it is
	/// discarded. Either way the field is left inactive.
	/// </summary>
	private void FinishBoxAccess(bool validate)
	{
		if (_currentBox != null)
		{
			_currentBox.Close(validate);
			_currentBox = null;
		}
	}

	/// <summary>
	/// Activates the first selectable field. Literal and separator fields never set IsSelectable,
	/// so only hour, minute, second and AM/PM fields qualify; when there is none, both the field
	/// and index are cleared.
	/// </summary>
	private void BeginBoxAccess()
	{
		// Set current item to the first item which is selectable.
		for (int i = 0; i < _maskItems.Count; ++i)
		{
			_currentBox = _maskItems[i];

			if (_currentBox.IsSelectable)
			{
				_currentIndex = i;
				_currentBox.Activate();
				return;
			}
		}
		_currentIndex = -1;
		_currentBox = null;
	}

	/// <summary>
	/// Same as BeginBoxAccess but searches from the last field backward.
	/// </summary>
	private void BeginBoxAccessBackward()
	{
		for (int i = _maskItems.Count - 1; i >= 0; --i)
		{
			_currentBox = _maskItems[i];

			if (_currentBox.IsSelectable)
			{
				_currentIndex = i;
				_currentBox.Activate();
				return;
			}
		}
		_currentIndex = -1;
		_currentBox = null;
	}

	/// <summary>
	/// Commits the active field and moves to the next selectable one. Past the end, wrap returns to
	/// the first field, while no-wrap reopens the last one; arrow keys use wrap, and completed
	/// typing uses no-wrap so finishing the last field keeps it active.
	/// </summary>
	private void RollForward(bool wrap)
	{
		if (_currentBox == null)
		{
			BeginBoxAccess();
		}
		else
		{
			for (int i = _currentIndex + 1; i < _maskItems.Count; ++i)
			{
				if (_maskItems[i].IsSelectable)
				{
					FinishBoxAccess(true);
					_currentBox = _maskItems[i];
					_currentIndex = i;
					_currentBox.Activate();
					return;
				}
			}

			FinishBoxAccess(true);

			if (wrap)
				BeginBoxAccess();
			else
				BeginBoxAccessBackward();
		}
	}

	/// <summary>
	/// Mirror image of RollForward: past the start, wrap goes to the last field and no-wrap reopens
	/// the first.
	/// </summary>
	private void RollBackward(bool wrap)
	{
		if (_currentBox == null)
		{
			BeginBoxAccessBackward();
		}
		else
		{
			for (int i = _currentIndex - 1; i >= 0; --i)
			{
				if (_maskItems[i].IsSelectable)
				{
					FinishBoxAccess(true);
					_currentBox = _maskItems[i];
					_currentIndex = i;
					_currentBox.Activate();
					return;
				}
			}

			FinishBoxAccess(true);

			if (wrap)
				BeginBoxAccessBackward();
			else
				BeginBoxAccess();
		}
	}

	/// <summary>
	/// Maps a caret position to the first selectable field whose end, counted with the lengths from
	/// the last rendering, is at or past it. With "10:45 AM" the ends are 2, 3, 5, 6 and 8, so
	/// caret 4 selects the minutes and caret 2 the hour. A position past every field changes
	/// nothing; the text is re-rendered in all cases so the selection covers the field.
	/// </summary>
	private void ActivateBoxAtIndex(int index)
	{
		int charPos = 0;
		for (int i = 0; i < _maskItems.Count; ++i)
		{
			TimeField item = _maskItems[i];
			charPos += item.length;
			if (index <= charPos && item.IsSelectable)
			{
				if (item != _currentBox)
				{
					FinishBoxAccess(true);
					_currentBox = item;
					_currentIndex = i;
					_currentBox.Activate();
				}
				break;
			}
		}
		UpdateText(DateTimeTextChangeMode.TextUpdated);
	}

	/// <summary>
	/// Raises Validating; a cancel leaves Validated false and skips both saving and the Validated
	/// event. With commit true the edits are saved and the initial selection is restored before
	/// Validated is raised.
	/// </summary>
	private void ValidateValue(bool commit)
	{
		Validated = true;
		CancelEventArgs e = new CancelEventArgs(false);
		InputComponent.RaiseValidating(e);
		if (e.Cancel)
		{
			Validated = false;
			return;
		}
		if (commit)
		{
			SaveEditedDateTime();
			_textBoxElement.ApplyInitialSelection();
		}
		InputComponent.RaiseValidated(EventArgs.Empty);
	}

	#endregion

	#region Private Event handling

	private void OnSpinUpButtonClick(object sender, EventArgs e)
	{
		SpinUp();
	}

	private void OnSpinDownButtonClick(object sender, EventArgs e)
	{
		SpinDown();
	}

	private void OnTextBoxClick(object sender, EventArgs e)
	{
		InputComponent.RaiseClick(true);
	}

	private void OnTextBoxDoubleClick(object sender, EventArgs e)
	{
		InputComponent.RaiseDoubleClick(true);
	}

	/// <summary>
	/// TextChanged is always forwarded. In Unknown mode the text did not come from UpdateText, so
	/// it is interpreted: empty text means null, and text that parses with the culture format
	/// becomes the time, with NoCurrentDateDefault giving the 1/1/1 date. When unfocused the change
	/// is committed through IsNullValue or Time, whose re-render with ValueUpdated re-enters this
	/// handler and raises ValueChanged; when focused only the edit state changes. Unparseable text
	/// is replaced by a re-render of the state.
	/// </summary>
	private void OnTextBoxTextChanged(object sender, EventArgs e)
	{
		InputComponent.RaiseTextChanged();

		if (_deferredTextChangeMode == DateTimeTextChangeMode.Unknown)
		{
			DateTime date;
			string dateText = TextBox.Text;
			if (dateText.Length == 0)
			{
				if (!IsEditorFocused)
					IsNullValue = true;
				else
				{
					FinishBoxAccess(false);
					_time.isNull = true;
					_time.isModified = true;
					InputTimePicker.RaiseValueChanged();
				}
				return;
			}
			if (DateTime.TryParse(dateText, DateTimeFormat, DateTimeStyles.NoCurrentDateDefault,
				out date))
			{
				if (!IsEditorFocused)
					Time = date;
				else
				{
					FinishBoxAccess(false);
					_time.SetValue(date, false);
					_time.isModified = true;
					InputTimePicker.RaiseValueChanged();
					_textBoxElement.ApplyInitialSelection();
				}
			}
			else
				UpdateText(DateTimeTextChangeMode.TextUpdated);
		}
		else if (_deferredTextChangeMode == DateTimeTextChangeMode.ValueUpdated)
		{
			InputTimePicker.RaiseValueChanged();
		}
	}

	/// <summary>
	/// Component KeyDown handlers run first and can consume the key. Enter commits the field and,
	/// if edited, validates and saves; Escape drops the field, restores the committed value and,
	/// when an earlier validation was canceled, validates again without saving.
	/// </summary>
	private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
	{
		InputComponent.RaiseKeyDown(e);
		if (e.Handled)
			return;

		Keys key = e.KeyData;
		switch (key)
		{
			case Keys.Enter:
				FinishBoxAccess(true);
				if (_time.isModified)
					ValidateValue(true);
				e.Handled = true;
				break;
			case Keys.Escape:
				FinishBoxAccess(false);
				if (_time.isModified)
				{
					CancelEditedDateTime();
					if (ValidationPending)
						ValidateValue(false);
				}
				e.Handled = true;
				break;
			case Keys.Control | Keys.A:
				FinishBoxAccess(true);
				_textBoxElement.ApplyInitialSelection();
				e.Handled = true;
				break;
			// Up and Down are always marked handled; IncrementField and DecrementField themselves
			// do nothing when the element is read-only.
			case Keys.Up:
				IncrementField();
				e.Handled = true;
				break;
			case Keys.Down:
				DecrementField();
				e.Handled = true;
				break;
			case Keys.Left:
				// When read-only, Left, Right, Home and End stay unhandled, so the text box moves
				// the caret as usual.
				if (ReadOnly)
					return;
				RollBackward(true);
				UpdateText(DateTimeTextChangeMode.ValueUpdated);
				e.Handled = true;
				break;
			case Keys.Right:
				if (ReadOnly)
					return;
				RollForward(true);
				UpdateText(DateTimeTextChangeMode.ValueUpdated);
				e.Handled = true;
				break;
			case Keys.Home:
				if (ReadOnly)
					return;
				FinishBoxAccess(true);
				// Home and End fill a null state with the current time before opening the first or
				// last field.
				BeginTimeChange();
				BeginBoxAccess();
				UpdateText(DateTimeTextChangeMode.ValueUpdated);
				e.Handled = true;
				break;
			case Keys.End:
				if (ReadOnly)
					return;
				FinishBoxAccess(true);
				BeginTimeChange();
				BeginBoxAccessBackward();
				UpdateText(DateTimeTextChangeMode.ValueUpdated);
				e.Handled = true;
				break;
			// Delete clears the value only when the whole text is selected from the start. Any
			// other Delete is consumed, so partial deletions never reach the text box.
			case Keys.Delete:
				{
					if (!ReadOnly && TextBox.SelectionStart == 0)
					{
						int length = TextBox.Text.Length;
						if (length > 0 && TextBox.SelectionLength == length)
						{
							FinishBoxAccess(false);
							_time.isNull = true;
							_time.isModified = true;
							UpdateText(DateTimeTextChangeMode.ValueUpdated);
						}
					}
					e.Handled = true;
					break;
				}
		}
	}

	/// <summary>
	/// Ctrl+A, Enter and Escape characters are consumed because KeyDown has already acted on them.
	/// Ctrl+C (3) and every key in read-only mode pass through to the text box, and so do control
	/// characters while the state is null.
	/// </summary>
	private void OnTextBoxKeyPress(object sender, KeyPressEventArgs e)
	{
		InputComponent.RaiseKeyPress(e);
		if (e.Handled)
			return;

		int keyCode = e.KeyChar;
		switch (keyCode)
		{
			case 0x0001: // select all
			case 0x000D: // carriage return, enter
			case 0x001B: // escape
				e.Handled = true;
				return;
		}

		if (keyCode == 3 || ReadOnly)
			return;

		if (_time.isNull && char.IsControl(e.KeyChar))
			return;

		BeginTimeChange();

		if (_currentBox == null)
			BeginBoxAccess();

		if (_currentBox != null)
		{
			// ValueAccepted keeps the field active, while FinishedEditing moves to the next field
			// without wrapping.
			KeyResult result = _currentBox.HandleKey(e);
			if (result == KeyResult.ValueAccepted)
			{
				_time.isModified = true;
				e.Handled = true;
			}
			else if (result == KeyResult.FinishedEditing)
			{
				_time.isModified = true;
				RollForward(false);
				e.Handled = true;
			}
			else
			{
				// For a rejected key, Backspace is consumed and other control characters pass
				// through. A printable character that matches the next field's leading character
				// (a separator or literal) moves on past it.
				if (char.IsControl(e.KeyChar))
				{
					if (keyCode == 8)  // Back key has been pressed, so make the key press as handled true.
						e.Handled = true;
					return;
				}

				if (_currentIndex + 1 < _maskItems.Count && _maskItems[_currentIndex + 1].MatchesChar(e.KeyChar))
				{
					RollForward(false);
					e.Handled = true;
				}
			}
		}
		// An unhandled printable key reaches the text box after this render; the TextChanged that
		// follows takes the Unknown branch, which either parses the new text or renders the state
		// again.
		UpdateText(DateTimeTextChangeMode.ValueUpdated);
	}

	private void OnTextBoxKeyUp(object sender, KeyEventArgs e)
	{
		InputComponent.RaiseKeyUp(e);
	}

	/// <summary>
	/// Marks the editor focused and repaints for the hot border. When focus arrives through
	/// IgnoreActiveOnce or a mouse press inside the text box, the initial selection is put off
	/// until mouse up so that the click does not undo it; otherwise it is applied now.
	/// </summary>
	private void OnTextBoxGotFocus(object sender, EventArgs e)
	{
		if (SuppressEditorFocus || IsFocusRedirected())
			return;

		if (!IsEditorFocused)
		{
			IsEditorFocused = true;
			Refresh();
		}

		if (IgnoreActiveOnce)
		{
			SelectAllOnMouseUp = true;
			return;
		}
		if (!InputUtil.IsMouseDownInControl(TextBox))
		{
			_textBoxElement.ApplyInitialSelection();
			return;
		}
		SelectAllOnMouseUp = true;
	}

	/// <summary>
	/// Commits the active field's input into the edit state, but leaves the value unsaved until
	/// validation or Enter.
	/// </summary>
	private void OnTextBoxLostFocus(object sender, EventArgs e)
	{
		FinishBoxAccess(true);
		TextBox.Select(0, 0);
		if (IsEditorFocused)
		{
			IsEditorFocused = false;
			Refresh();
		}
	}

	/// <summary>
	/// A double click commits the field, fills a null state with the current time, selects as at
	/// focus and sets _focusStillRequested so that mouse up selects again. A single click activates
	/// the field at the text box's SelectionStart, except while the state is null or a focus click
	/// is pending.
	/// </summary>
	private void OnTextBoxMouseDown(object sender, MouseEventArgs e)
	{
		RaisePanelMouseDown(e, TextBox);

		_focusStillRequested = false;
		if (e.Button == MouseButtons.Left)
		{
			_leftMouseDown = true;
			if (!SelectAllOnMouseUp)
			{
				if (e.Clicks > 1)
				{
					FinishBoxAccess(true);
					if (BeginTimeChange())
						UpdateText(DateTimeTextChangeMode.ValueUpdated);
					_textBoxElement.ApplyInitialSelection();
					_focusStillRequested = true;
					return;
				}
				else
				{
					if (!_time.isNull)
						ActivateBoxAtIndex(TextBox.SelectionStart);
				}
			}
		}
	}

	private void OnTextBoxMouseMove(object sender, MouseEventArgs e)
	{
		RaisePanelMouseMove(e, TextBox);
	}

	/// <summary>
	/// After a focusing click or a double click, the initial selection is reapplied; after an
	/// ordinary click, a re-render replaces the text box's own selection with the active field.
	/// SelectAllOnMouseUp is cleared on every mouse up.
	/// </summary>
	private void OnTextBoxMouseUp(object sender, MouseEventArgs e)
	{
		RaisePanelMouseUp(e, TextBox);

		if (_leftMouseDown && e.Button == MouseButtons.Left)
		{
			_leftMouseDown = false;
			if (SelectAllOnMouseUp || _focusStillRequested)
			{
				_textBoxElement.ApplyInitialSelection();
				_focusStillRequested = false;
			}
			else if (!_time.isNull)
			{
				UpdateText(DateTimeTextChangeMode.TextUpdated);
			}
		}
		SelectAllOnMouseUp = false;
	}

	#endregion

	#region Inner classes

	// State information for the edited time
	private class TimeState
	{
		/// <summary>
		/// Each instance keeps its own clone of the culture's format info.
		/// </summary>
		private TextInfo _textInfo;
		private DateTimeFormatInfo _dateTimeFormat;

		/// <summary>
		/// Last time passed to SetTime; Commit falls back to it when the hour, minute and second do
		/// not form a valid time.
		/// </summary>
		internal DateTime baseValue;
		internal int hour;
		internal int minute;
		internal int second;
		internal bool isNull;
		internal bool isModified;

		/// <summary>
		/// Starts as a null value at DateTime.MinValue, not modified.
		/// </summary>
		internal TimeState()
		{
			SetCulture(CultureInfo.CurrentCulture);
			SetValue(DateTime.MinValue, true);
		}

		internal TextInfo TextInfo
		{
			get { return _textInfo; }
		}

		internal DateTimeFormatInfo DateTimeFormat
		{
			get { return _dateTimeFormat; }
		}

		internal void SetCulture(CultureInfo cultureInfo)
		{
			_textInfo = cultureInfo.TextInfo;
			_dateTimeFormat = (DateTimeFormatInfo)cultureInfo.DateTimeFormat.Clone();
		}

		internal void SetValue(DateTime time, bool isNullValue)
		{
			SetTime(time);
			isNull = isNullValue;
			isModified = false;
		}

		internal void SetTime(DateTime time)
		{
			hour = time.Hour;
			minute = time.Minute;
			second = time.Second;
			baseValue = time;
		}

		/// <summary>
		/// Builds the time on 1/1/1; out-of-range components make the DateTime constructor throw
		/// ArgumentOutOfRangeException, which Commit catches. A null state returns MinValue.
		/// </summary>
		internal DateTime GetTime()
		{
			if (!isNull)
				return new DateTime(1, 1, 1, hour, minute, second, 0);
			return DateTime.MinValue;
		}

		/// <summary>
		/// Compares by the culture's upper-casing, so 'p' matches a designator starting with 'P'.
		/// </summary>
		internal bool CharsEqual(char c1, char c2)
		{
			return c1 == c2 || TextInfo.ToUpper(c1) == TextInfo.ToUpper(c2);
		}
	}

	// A single part of the displayed time
	private abstract class TimeField
	{
		/// <summary>
		/// Set by BuildFields after construction; start and length are rewritten on every AppendTo
		/// and drive selection and hit-testing.
		/// </summary>
		internal TimeState state;
		internal int start;
		internal int length;
		/// <summary>
		/// Every mask below is a distinct single bit, so all the flags share one BitVector32.
		/// </summary>
		private BitVector32 _flags;

		private const int FlagSelectable = 0x0001;
		private const int FlagModified = 0x0002;
		private const int FlagHasInput = 0x0004;
		private const int FlagPendingDigit = 0x0008;
		private const int Flag24Hour = 0x0010;
		private const int FlagPadded = 0x0020;
		private const int FlagPm = 0x0040;
		private const int FlagSingleLetter = 0x0080;

		internal abstract void AppendTo(StringBuilder sb);

		internal bool IsSelectable
		{
			get { return _flags[FlagSelectable]; }
			set { _flags[FlagSelectable] = value; }
		}
		internal bool IsModified
		{
			get { return _flags[FlagModified]; }
			set { _flags[FlagModified] = value; }
		}
		internal bool HasInput
		{
			get { return _flags[FlagHasInput]; }
			set { _flags[FlagHasInput] = value; }
		}
		internal bool HasPendingDigit
		{
			get { return _flags[FlagPendingDigit]; }
			set { _flags[FlagPendingDigit] = value; }
		}
		internal bool Is24Hour
		{
			get { return _flags[Flag24Hour]; }
			set { _flags[Flag24Hour] = value; }
		}
		internal bool IsPadded
		{
			get { return _flags[FlagPadded]; }
			set { _flags[FlagPadded] = value; }
		}
		internal bool IsPm
		{
			get { return _flags[FlagPm]; }
			set { _flags[FlagPm] = value; }
		}
		internal bool UseSingleLetter
		{
			get { return _flags[FlagSingleLetter]; }
			set { _flags[FlagSingleLetter] = value; }
		}

		/// <summary>
		/// With IsModified set, AppendTo shows the field's private value instead of re-reading the
		/// state, so typed digits stay visible until they are committed.
		/// </summary>
		internal virtual void Activate()
		{
			IsModified = true;
			HasInput = false;
			HasPendingDigit = false;
		}

		internal void Close(bool validate)
		{
			if (validate)
				Commit(true);
			IsModified = false;
			HasInput = false;
			HasPendingDigit = false;
		}

		/// <summary>
		/// Subclasses write their value into the state and then call this; passing the state
		/// through GetTime and SetTime rolls an invalid combination back to baseValue.
		/// </summary>
		internal virtual void Commit(bool resetInput)
		{
			if (resetInput)
				HasInput = false;
			DateTime time;
			try
			{
				time = state.GetTime();
			}
			catch (ArgumentOutOfRangeException)
			{
				time = state.baseValue;
			}
			state.SetTime(time);
			HasPendingDigit = false;
		}

		/// <summary>
		/// The default step and key handling do nothing or reject, which suits the non-selectable
		/// literal and separator fields.
		/// </summary>
		internal virtual void Increment()
		{
		}

		internal virtual void Decrement()
		{
		}

		internal virtual KeyResult HandleKey(KeyPressEventArgs e)
		{
			return KeyResult.InvalidKey;
		}

		internal virtual bool MatchesChar(char c)
		{
			return false;
		}

		protected TimeField()
		{
		}
	}

	private class LiteralField : TimeField
	{
		private string _literalString;

		internal LiteralField(string literalString)
		{
			_literalString = literalString;
		}

		internal override void AppendTo(StringBuilder sb)
		{
			start = sb.Length;
			sb.Append(_literalString);
			length = sb.Length - start;
		}

		/// <summary>
		/// Matches the first character, or, when the literal begins with whitespace, its first
		/// non-space character; with " h", a space, 'h' and 'H' all match.
		/// </summary>
		internal override bool MatchesChar(char c)
		{
			if (string.IsNullOrEmpty(_literalString))
				return false;
			if (state.CharsEqual(c, _literalString[0]))
				return true;
			if (char.IsWhiteSpace(_literalString, 0))
			{
				// Check for more than one space.
				int index = 1, count = _literalString.Length;
				while (index < count && char.IsWhiteSpace(_literalString, index))
					++index;
				if (index < count && state.CharsEqual(c, _literalString[index]))
					return true;
			}
			return false;
		}
	}

	private class SeparatorField : TimeField
	{
		internal override void AppendTo(StringBuilder sb)
		{
			start = sb.Length;
			// The separator comes from the culture at each render, not from the pattern.
			sb.Append(state.DateTimeFormat.TimeSeparator);
			length = sb.Length - start;
		}

		internal override bool MatchesChar(char c)
		{
			string separator = state.DateTimeFormat.TimeSeparator;
			if (!string.IsNullOrEmpty(separator))
			{
				return state.CharsEqual(c, separator[0]);
			}
			return false;
		}
	}

	private class HourField : TimeField
	{
		private int _hour;
		private int _displayHour;

		internal HourField(bool is24Hour, bool pad)
		{
			Is24Hour = is24Hour;
			IsPadded = pad;
			IsSelectable = true;
		}

		/// <summary>
		/// In 12-hour form, 0 shows as 12 AM, 12 as 12 PM and 13 as 1 PM; IsPm is tracked only in
		/// that form.
		/// </summary>
		private void UpdateDisplayHour()
		{
			if (Is24Hour)
			{
				_displayHour = _hour;
				return;
			}
			if (_hour < 12)
			{
				IsPm = false;
				_displayHour = _hour;
			}
			else
			{
				IsPm = true;
				_displayHour = _hour - 12;
			}
			if (_displayHour == 0)
			{
				_displayHour = 12;
			}
		}

		internal override void AppendTo(StringBuilder sb)
		{
			start = sb.Length;
			if (!IsModified)
			{
				_hour = state.hour;
				UpdateDisplayHour();
			}
			// The leading zero is left off while digits are being typed, so a single typed 1 shows
			// as "1" rather than "01".
			if (!HasInput && IsPadded && _displayHour < 10)
				sb.Append('0');
			sb.Append(_displayHour);
			length = sb.Length - start;
		}

		internal override void Activate()
		{
			base.Activate();
			_hour = state.hour;
			UpdateDisplayHour();
		}

		/// <summary>
		/// Writes only when there is typed input, then reads back so that a rejected value reverts.
		/// </summary>
		internal override void Commit(bool resetInput)
		{
			if (HasInput)
			{
				state.hour = _hour;
				base.Commit(resetInput);
				_hour = state.hour;
				UpdateDisplayHour();
			}
		}

		/// <summary>
		/// Steps through all 24 hours even in 12-hour display, so stepping from 11 to 12 also flips
		/// AM to PM.
		/// </summary>
		internal override void Increment()
		{
			if (_hour < 23)
				_hour++;
			else
				_hour = 0;
			HasInput = true;
			state.isModified = true;
			Commit(true);
		}

		internal override void Decrement()
		{
			if (_hour > 0)
				_hour--;
			else
				_hour = 23;
			HasInput = true;
			state.isModified = true;
			Commit(true);
		}

		/// <summary>
		/// Digits build up the hour: in 24-hour form, '1' then '5' gives 15 and finishes because no
		/// third digit fits. A first '0' leaves the field waiting for one more digit, so '0' then
		/// '9' gives 9 and finishes. Any first digit above 2 finishes at once.
		/// </summary>
		internal override KeyResult HandleKey(KeyPressEventArgs e)
		{
			KeyResult result = KeyResult.ValueAccepted;
			bool typed = false;
			bool validKey = true;

			if (e.KeyChar >= '0' && e.KeyChar <= '9')
			{
				int digit = e.KeyChar - '0';

				// In 12-hour form a PM hour is reduced before the digit is added and raised by 12
				// again below, so typing '1' over 14 gives 13, shown as 1 PM.
				if (!Is24Hour && _hour > 12)
					_hour -= 12;

				int newValue = _hour * 10 + digit;
				bool pendingDigit = HasPendingDigit;

				// Start typing from the beginning if nothing was typed yet.
				if (HasInput && newValue < 24)
					_hour = newValue;
				else
				{
					_hour = digit;

					// Treat initial 0 as if we have not seen the time yet.
					if (digit == 0)
					{
						pendingDigit = false;
						HasPendingDigit = true;
					}
				}

				HasInput = true;

				// If no further digit can give a valid hour, finish the item.
				if (pendingDigit || _hour > 2)
				{
					HasPendingDigit = false;
					result = KeyResult.FinishedEditing;
				}

				typed = true;
			}
			else if (e.KeyChar == 8/*VK_BACK*/ && HasInput)
			{
				HasPendingDigit = false;
				if (!Is24Hour)
					_hour = _displayHour;
				if (_hour > 10)
				{
					_hour /= 10;
					typed = true;
				}
				else
				{
					HasInput = false;
					_hour = state.hour;
				}
			}
			else
			{
				// Any other key is rejected and the displayed hour is left as it was.
				validKey = false;
				result = KeyResult.InvalidKey;
			}

			// Keep PM while typing in a 12-hour format.
			if (typed && !Is24Hour && IsPm && _hour < 12)
				_hour += 12;

			if (validKey)
				UpdateDisplayHour();

			return result;
		}
	}

	private class MinuteField : TimeField
	{
		private int _minute;

		internal MinuteField(bool pad)
		{
			IsPadded = pad;
			IsSelectable = true;
		}

		internal override void AppendTo(StringBuilder sb)
		{
			start = sb.Length;
			if (!IsModified)
				_minute = state.minute;
			if (!HasInput && IsPadded && _minute < 10)
				sb.Append('0');
			sb.Append(_minute);
			length = sb.Length - start;
		}

		internal override void Activate()
		{
			base.Activate();
			_minute = state.minute;
		}

		internal override void Commit(bool resetInput)
		{
			if (HasInput)
			{
				state.minute = _minute;
				base.Commit(resetInput);
				_minute = state.minute;
			}
		}

		internal override void Increment()
		{
			if (_minute < 59)
				_minute++;
			else
				_minute = 0;
			HasInput = true;
			state.isModified = true;
			Commit(true);
		}

		internal override void Decrement()
		{
			if (_minute > 0)
				_minute--;
			else
				_minute = 59;
			HasInput = true;
			state.isModified = true;
			Commit(true);
		}

		/// <summary>
		/// Same digit scheme as the hour, bounded by 60: '3' then '7' gives 37. A first digit above
		/// 5 finishes at once because no two-digit minute starts with it.
		/// </summary>
		internal override KeyResult HandleKey(KeyPressEventArgs e)
		{
			KeyResult result = KeyResult.ValueAccepted;
			if (e.KeyChar >= '0' && e.KeyChar <= '9')
			{
				int digit = e.KeyChar - '0';
				int newValue = _minute * 10 + digit;
				bool pendingDigit = HasPendingDigit;

				// Start typing from the beginning if nothing was typed yet.
				if (HasInput && newValue < 60)
					_minute = newValue;
				else
				{
					_minute = digit;

					if (digit == 0)
					{
						pendingDigit = false;
						HasPendingDigit = true;
					}
				}

				HasInput = true;

				// If no further digit can give a valid minute, finish the item.
				if (pendingDigit || _minute > 5)
				{
					HasPendingDigit = false;
					result = KeyResult.FinishedEditing;
				}
			}
			else if (e.KeyChar == 8/*VK_BACK*/ && HasInput)
			{
				HasPendingDigit = false;
				if (_minute > 10)
					_minute /= 10;
				else
				{
					HasInput = false;
					_minute = state.minute;
				}
			}
			else
			{
				result = KeyResult.InvalidKey;
			}

			return result;
		}
	}

	private class SecondField : TimeField
	{
		private int _second;

		internal SecondField(bool pad)
		{
			IsPadded = pad;
			IsSelectable = true;
		}

		internal override void AppendTo(StringBuilder sb)
		{
			start = sb.Length;
			if (!IsModified)
				_second = state.second;
			if (!HasInput && IsPadded && _second < 10)
				sb.Append('0');
			sb.Append(_second);
			length = sb.Length - start;
		}

		internal override void Activate()
		{
			base.Activate();
			_second = state.second;
		}

		internal override void Commit(bool resetInput)
		{
			if (HasInput)
			{
				state.second = _second;
				base.Commit(resetInput);
				_second = state.second;
			}
		}

		internal override void Increment()
		{
			if (_second < 59)
				_second++;
			else
				_second = 0;
			HasInput = true;
			state.isModified = true;
			Commit(true);
		}

		internal override void Decrement()
		{
			if (_second > 0)
				_second--;
			else
				_second = 59;
			HasInput = true;
			state.isModified = true;
			Commit(true);
		}

		/// <summary>
		/// Same digit, backspace and finishing rules as the minute field, applied to seconds.
		/// </summary>
		internal override KeyResult HandleKey(KeyPressEventArgs e)
		{
			KeyResult result = KeyResult.ValueAccepted;
			if (e.KeyChar >= '0' && e.KeyChar <= '9')
			{
				int digit = e.KeyChar - '0';
				int newValue = _second * 10 + digit;
				bool pendingDigit = HasPendingDigit;

				// Start typing from the beginning if nothing was typed yet.
				if (HasInput && newValue < 60)
					_second = newValue;
				else
				{
					_second = digit;

					if (digit == 0)
					{
						pendingDigit = false;
						HasPendingDigit = true;
					}
				}

				HasInput = true;

				// If no further digit can give a valid second, finish the item.
				if (pendingDigit || _second > 5)
				{
					HasPendingDigit = false;
					result = KeyResult.FinishedEditing;
				}
			}
			else if (e.KeyChar == 8/*VK_BACK*/ && HasInput)
			{
				HasPendingDigit = false;
				if (_second > 10)
					_second /= 10;
				else
				{
					HasInput = false;
					_second = state.second;
				}
			}
			else
			{
				result = KeyResult.InvalidKey;
			}

			return result;
		}
	}

	private class AmPmField : TimeField
	{
		private int _hour;

		internal AmPmField(bool onlyOne)
		{
			UseSingleLetter = onlyOne;
			IsSelectable = true;
		}

		/// <summary>
		/// Appends nothing when the culture has no AM designator; the single-letter form uses only
		/// the first character.
		/// </summary>
		internal override void AppendTo(StringBuilder sb)
		{
			start = sb.Length;
			if (!IsModified)
				_hour = state.hour;

			// Get AM/PM strings.
			DateTimeFormatInfo dtfi = state.DateTimeFormat;
			if (!string.IsNullOrEmpty(dtfi.AMDesignator))
			{
				string s = _hour < 12 ? dtfi.AMDesignator : dtfi.PMDesignator;
				if (UseSingleLetter)
					sb.Append(s[0]);
				else
					sb.Append(s);
			}
			length = sb.Length - start;
		}

		internal override void Activate()
		{
			base.Activate();
			_hour = state.hour;
		}

		internal override void Commit(bool resetInput)
		{
			if (HasInput)
			{
				state.hour = _hour;
				base.Commit(resetInput);
				_hour = state.hour;
			}
		}

		/// <summary>
		/// Increment and Decrement both toggle between AM and PM by moving the hour 12 either way.
		/// </summary>
		internal override void Increment()
		{
			_hour += _hour < 12 ? 12 : -12;
			HasInput = true;
			state.isModified = true;
			Commit(true);
		}

		internal override void Decrement()
		{
			_hour += _hour < 12 ? 12 : -12;
			HasInput = true;
			state.isModified = true;
			Commit(true);
		}

		/// <summary>
		/// Takes the first letter of each designator, falling back to 'A' and 'P' when the AM
		/// designator is empty; a match sets the half of the day and finishes the field.
		/// </summary>
		internal override KeyResult HandleKey(KeyPressEventArgs e)
		{
			char am = 'A';
			char pm = 'P';

			DateTimeFormatInfo dtfi = state.DateTimeFormat;
			if (!string.IsNullOrEmpty(dtfi.AMDesignator))
			{
				am = dtfi.AMDesignator[0];
				pm = dtfi.PMDesignator[0];
			}
			KeyResult result = KeyResult.InvalidKey;
			if (state.CharsEqual(e.KeyChar, am))
			{
				if (_hour >= 12)
					_hour -= 12;
				HasInput = true;
				result = KeyResult.FinishedEditing;
			}
			else if (state.CharsEqual(e.KeyChar, pm))
			{
				if (_hour < 12)
					_hour += 12;
				HasInput = true;
				result = KeyResult.FinishedEditing;
			}
			else if (e.KeyChar == 8/*VK_BACK*/ && HasInput)
			{
				HasInput = false;
				_hour = state.hour;
				result = KeyResult.ValueAccepted;
			}
			return result;
		}
	}
	#endregion

	#region Fields
	/// <summary>
	/// Committed value; Time and SaveEditedDateTime store it on 1/1/1.
	/// </summary>
	private DateTime _dateTimeValue;	// current value.
	private TimeState _time;
	/// <summary>
	/// Unknown except while UpdateText assigns the text.
	/// </summary>
	private DateTimeTextChangeMode _deferredTextChangeMode;
	/// <summary>
	/// Active field, or null when none is active; _currentIndex holds its position in _maskItems.
	/// </summary>
	private TimeField _currentBox;
	private string _editPattern = string.Empty;	// pattern used to display the time.
	private List<TimeField> _maskItems = new List<TimeField>();
	private int _currentIndex = -1;			// index of the current field
	#endregion
}
