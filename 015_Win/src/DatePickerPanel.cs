/*
 * Edits a date in a single-line text box that is split into fields built from a .NET date format
 * string, with a drop-down calendar button beside it. SetFormat turns the format into an ordered
 * list of DateSegment objects that all share one CalendarState holding the working year, month,
 * day and the empty and modified flags. UpdateText rebuilds the text by letting each segment
 * append itself, which records each segment's offset so the current field can be selected. Key,
 * wheel and mouse handlers choose a current segment, pass typed characters to it and apply its
 * pending value back to the shared state. The committed value lives in _prevValue and _dateAsNull:
 * UpdateValue copies the working state into them, RestoreValue copies them back, and EndEditing
 * and OnValidating raise the validation events around that step.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.InputPanel;

internal class DatePickerPanel : InputElementBase {
	private DockPanel _dockPanel;
	private EditorElement _textBoxElem;
	private RowPanel _dropDownElem;
	private System.Windows.Forms.HorizontalAlignment _textBoxAlign = System.Windows.Forms.HorizontalAlignment.Left;
	/// <summary>
	/// Working, uncommitted value shared by every segment in _parts.
	/// </summary>
	private CalendarState _helper;
	/// <summary>
	/// Set to a non-Unknown mode only while UpdateText writes the text box. This lets
	/// OnTextBoxTextChanged tell its own writes apart from outside edits, so it is reset to Unknown
	/// right after each write.
	/// </summary>
	private DateTimeTextChangeMode _updateInProgress;
	/// <summary>
	/// Segment being edited, or null. _currentIndex is its position in _parts and is -1 when there
	/// is none.
	/// </summary>
	private DateSegment _currentPart;
	private string _formatStr = string.Empty;
	/// <summary>
	/// Last committed date with the time part dropped. RestoreValue reloads the working state from
	/// it when an edit is cancelled.
	/// </summary>
	private DateTime _prevValue = DateTime.Now.Date;
	/// <summary>
	/// Segments in the order of the format string. SetFormat rebuilds the list.
	/// </summary>
	private System.Collections.Generic.List<DateSegment> _parts = new System.Collections.Generic.List<DateSegment>();
	private int _currentIndex = -1;
	// The last typed key finished its field by itself and went on to the next.
	private bool _partFinished;
	/// <summary>
	/// Only stored and returned here.
	/// </summary>
	private bool _allowDropDown = true;

	internal DatePickerPanel(InputDatePicker inputComp) : base(inputComp) {
		_helper = new CalendarState();
	}

	/// <summary>
	/// Constructs sub-elements used to draw the inner parts of the component.
	/// </summary>
	protected override void Initialize() {
		base.Initialize();

		// The editor box is a dock panel: the drop-down button holder is docked on the right and
		// the text box fills the rest.
		_dockPanel = new BoxContainer(this);
		_textBoxElem = new EditorElement(this);
		_dropDownElem = new RowPanel();

		Children.Add(_dockPanel);
		_dockPanel.AddChild(inside_elem, DockStyle.Right);
		_dockPanel.AddChild(_textBoxElem, DockStyle.Fill);
		inside_elem.Children.Add(_dropDownElem);

		TextBox tb = _textBoxElem.TextBox;
		tb.MaxLength = 250;
		tb.Multiline = false;
		tb.AcceptsReturn = false;
		tb.AcceptsTab = false;
		tb.TabStop = false;

		// Each text box event goes to a handler below. Most handlers raise the component's own
		// event first and then do the date editing.
		tb.Click += new EventHandler(this.OnTextBoxClick);
		tb.DoubleClick += new EventHandler(this.OnTextBoxDoubleClick);

		tb.KeyDown += new KeyEventHandler(this.OnTextBoxKeyDown);
		tb.KeyPress += new KeyPressEventHandler(this.OnTextBoxKeyPress);
		tb.KeyUp += new KeyEventHandler(this.OnTextBoxKeyUp);

		tb.GotFocus += new EventHandler(this.OnTextBoxGotFocus);
		tb.LostFocus += new EventHandler(OnTextBoxLostFocus);
		tb.TextChanged += new EventHandler(this.OnTextBoxTextChanged);

		tb.MouseDown += new MouseEventHandler(this.OnTextBoxMouseDown);
		tb.MouseMove += new MouseEventHandler(this.OnTextBoxMouseMove);
		tb.MouseUp += new MouseEventHandler(this.OnTextBoxMouseUp);
	}

	protected override Control HostedControl {
		get { return _textBoxElem.TextBox; }
	}

	/// <summary>
	/// Gets or sets the current value. The setter drops the time part; the getter adds the time of a linked time picker.
	/// </summary>
	internal DateTime SelectedDateTime {
		get {
			// Apply(false) writes the segment's typed digits into the working state but keeps it
			// in typing mode, so the getter sees what is on screen while editing goes on. An empty
			// state yields DateTime.MinValue plus the linked time.
			if (_currentPart != null) {
				_currentPart.Apply(false);
			}

			// Get value with the time part:
			return _helper.GetDateTime().Add(ValueTime);
		}
		set {
			// A half-typed field is discarded rather than applied, because the assigned value
			// replaces it. RestoreValue then reloads the state and rewrites the text with
			// ValueUpdated.
			ClearCurrentPart(false);
			_dateAsNull = false;

			// Don't take in consideration the time part of the DateTime parameter:
			_prevValue = value.Date;
			RestoreValue();
		}
	}

	internal DateTime SelectedDate {
		get {
			// ClearCurrentPart(true) commits the field being typed. Unlike SelectedDateTime, an
			// empty state reports today rather than DateTime.MinValue.
			ClearCurrentPart(true);
			return (!_helper.IsEmpty) ? _helper.GetDateTime() : DateTime.Now.Date;
		}
		set {
			// Assignments are ignored while read-only. The change only marks the working state as
			// modified; it reaches _prevValue later through UpdateValue.
			if (ReadOnly) {
				return;
			}

			// When the state is empty, an assigned value always takes effect, even if it equals
			// the stale parts.
			if (_helper.IsEmpty || value != _helper.GetDateTime()) {
				_helper.SetDateParts(value);
				_helper.IsEmpty = false;
				_helper.IsModified = true;
				UpdateText(DateTimeTextChangeMode.ValueUpdated);
			}
		}
	}

	internal DateTime BaseDate {
		// The committed date, not the one being edited.
		get { return _prevValue; }
	}

	internal bool HasDate {
		// Returns true when there is no date. While editing, focused or with the drop-down pressed
		// it reads the working state; otherwise it reads the committed flag.
		get {
			if (IsInEditMode || IsEditorFocused || pressed) {
				return _helper.IsEmpty;
			}
			return _dateAsNull;
		}
		set {
			ClearCurrentPart(false);
			// Going from no date to a date starts from today instead of the stale committed value.
			if (_dateAsNull && value == false) {
				_prevValue = DateTime.Now.Date;
			}
			_dateAsNull = value;
			RestoreValue();
		}
	}

	internal string FormatString {
		get { return _formatStr; }
		set {
			// Null becomes empty, which SetFormat treats like "d", the culture's short date
			// pattern.
			if (value == null) {
				value = string.Empty;
			}
			if (value != _formatStr) {
				_formatStr = value;
				// While the component is initializing the new pattern is only stored.
				// RefreshFormat calls SetFormat to parse it.
				if (!InputComponent.IsInitializing) {
					SetFormat();
				}
				DatePicker.FinishDataBinding();
			}
		}
	}

	internal System.Windows.Forms.HorizontalAlignment TextAlignment {
		get { return _textBoxAlign; }
		set {
			// The alignment is only read in ApplyStyle, so a change needs the theme to be applied
			// again.
			if (_textBoxAlign != value) {
				_textBoxAlign = value;
				ReapplyTheme();
			}
		}
	}

	internal bool AllowDropDown {
		get { return _allowDropDown; }
		set { _allowDropDown = value; }
	}

	internal DateTimeFormatInfo FormatInfo {
		get { return _helper.DateFormat; }
	}

	internal TextBox EditTextBox {
		get { return _textBoxElem.TextBox; }
	}

	internal bool ReadOnly {
		get { return _textBoxElem.ReadOnly; }
		set {
			// The drop-down button is disabled as well, so the calendar cannot change a read-only
			// value.
			inside_elem.Enabled = !value;
			_textBoxElem.ReadOnly = value;
		}
	}

	internal string Watermark {
		get { return _textBoxElem.TextValue; }
		set { _textBoxElem.TextValue = value; }
	}

	internal InitialSelection InitialSelectionMode {
		get { return _textBoxElem.InitialSelection; }
		set { _textBoxElem.InitialSelection = value; }
	}

	internal override int ElementHeight {
		// -1 means the height is sized automatically; ElementWidth below uses the same rule.
		get { return (_dockPanel.AutoHeight) ? -1 : _dockPanel.Height; }
		set { _dockPanel.Height = value; }
	}

	internal override int ElementWidth {
		get { return (_dockPanel.AutoWidth) ? -1 : _dockPanel.Width; }
		set { _dockPanel.Width = value; }
	}

	internal override Element RootElement {
		get { return _dockPanel; }
	}

	internal override bool IsContainer {
		get { return false; }
	}

	internal override ElementLayout CreateLayout() {
		return new PopupLayout(this);
	}

	internal override DropDownWindow CreateRenderer() {
		return new PopupController(this);
	}

	/// <summary>
	/// Returns true when it styled an element with a known name, and false so other style names are
	/// left to the caller.
	/// </summary>
	protected override bool UpdateStyle(DynamicStyle style, Element element) {
		InputStyle inputStyle = ((StyleContext)style.Owner).InputStyle;
		StyleColorSet colorSet = inputStyle.ColorSet;
		ElementController ddBox = inside_elem;

		// Proceed with specific styling depending on element's name:
		switch (style.Name) {
			case "BoxElement":
				style.Border = new Thickness(1, 1, 1, 1);
				if (IsEnabled) {
					// The box uses the hot border while hovered, focused or with the drop-down
					// open. Both branches use the same background.
					if (_dockPanel.IsHot || IsEditorFocused || pressed) {
						style.BorderBrush = colorSet.GetBrush(StyleColor.BoxHotBorder);
						style.BackBrushProvider = colorSet.GetBrushProvider(StyleColor.BoxBackground);
					} else {
						style.BorderBrush = colorSet.GetBrush(StyleColor.BoxBorder);
						style.BackBrushProvider = colorSet.GetBrushProvider(StyleColor.BoxBackground);
					}
				} else {
					style.BorderBrush = colorSet.GetBrush(StyleColor.BoxDisabledBorder);
					style.BackBrushProvider = colorSet.GetBrushProvider(StyleColor.BoxDisabledBackground);
				}
				break;

			case "ComboTextBox":
				if (IsEnabled) {
					style.ForeColor = InputComponent.StyleResolver.ConvertForeColor(colorSet[StyleColor.BoxText]);
					style.BackBrushProvider = colorSet.GetBrushProvider(StyleColor.BoxBackground);
				} else {
					style.ForeColor = colorSet[StyleColor.BoxDisabledText];
					style.BackBrushProvider = colorSet.GetBrushProvider(StyleColor.BoxDisabledBackground);
				}
				break;

			case "DatePickerDropDown":
				// Pressed wins over hot. In the hot state the button also gets a border on a
				// single side, in the hot border color.
				if (pressed) {
					style.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(StyleBrush.ButtonPressed);
				} else if (ddBox.IsHot) {
					style.Border = new Thickness(1, 0, 0, 0);
					style.BorderBrush = colorSet.GetBrush(StyleColor.BoxHotBorder);
					style.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(StyleBrush.ButtonHot);
				}
				break;

			case "DropDownArrow":
				// Glyph color priority: pressed, then disabled, then hot, else normal.
				style.BackImage = inputStyle.GlyphSet.GetColored(StyleGlyph.CalendarDropDown, colorSet[
					pressed ? StyleColor.ButtonGlyphPressed :
					(ddBox.IsEnabled ? (ddBox.IsHot ? StyleColor.ButtonGlyphHot : StyleColor.ButtonGlyphNormal) : StyleColor.ButtonGlyphDisabled)
				], false);
				break;

			default:
				return false;
		}
		return true;
	}

	internal override void ApplyStyle(StyleContext context) {
		EnsureInnerObjectCreated();

		InputStyle inputStyle = context.InputStyle;
		StyleResolver resolver = InputComponent.StyleResolver;

		base.Style = resolver.CreateElementStyle(this, context[XCoreStyles.TopAlignedContents]);
		_dockPanel.Style = context[XCoreStyles.BoxElement];

		Style textBoxStyle = resolver.CreateStyle(context[XElementStyles.ComboTextBox], true);

		// Left and Right map directly; Center is used for any other value.
		switch (_textBoxAlign) {
			case System.Windows.Forms.HorizontalAlignment.Left:
				textBoxStyle.HorizontalAlignment = Alignment.Left;
				break;
			case System.Windows.Forms.HorizontalAlignment.Right:
				textBoxStyle.HorizontalAlignment = Alignment.Right;
				break;
			default:
				textBoxStyle.HorizontalAlignment = Alignment.Center;
				break;
		}

		_textBoxElem.Style = textBoxStyle;

		inside_elem.Style = context[XElementStyles.DatePickerDropDown];
		_dropDownElem.Style = context[XCoreStyles.DropDownArrow];

		// The button size is the glyph size grown by the arrow style's own spacing.
		Size size = inputStyle.GlyphSet.GetSize(StyleGlyph.CalendarDropDown);
		_dropDownElem.Size = _dropDownElem.Style.Inflate(context.ConvertToSize(size));
	}

	internal override void Refresh() {
		base.Invalidate();
	}

	protected override void OnStateChanged(ElementFlags flags) {
		base.OnStateChanged(flags);

		// The null check skips the work until Initialize has built the elements. The XOR is true
		// when the Enabled property and the Enabled bit in flags disagree.
		if (_textBoxElem != null) {
			if (Enabled ^ ((flags & ElementFlags.Enabled) == ElementFlags.Enabled)) {
				base.Invalidate();
			}
		}
	}

	public override void OnValidating(CancelEventArgs e) {
		// The field being typed is committed first, so the check below sees the latest digits.
		ClearCurrentPart(true);
		Validated = true;

		// The base validation runs only when there is an unsaved change or an earlier validation
		// is still pending.
		if (_helper.IsModified || base.ValidationPending) {
			base.ValidationPending = false;
			base.OnValidating(e);

			// A cancelled validation re-arms ValidationPending and leaves the working value
			// unsaved, so the next attempt validates again.
			if (e.Cancel) {
				base.ValidationPending = true;
				Validated = false;
				return;
			}

			if (_helper.IsModified) {
				UpdateValue();
			}
		}
	}

	/// <summary>
	/// Overriden to handle navigation keys and the return and escape keys.
	/// </summary>
	/// <param name="keyData"></param>
	/// <returns></returns>
	public override bool IsInputKey(Keys keyData) {
		// Navigation and Delete keys go to the editor only while it is editable.
		if (!ReadOnly) {
			switch (keyData) {
				case Keys.Up:
				case Keys.Down:
				case Keys.Left:
				case Keys.Right:
				case Keys.Home:
				case Keys.End:
				case Keys.Delete:
					return true;
			}
		}
		// Enter and Escape are claimed only while there is an unsaved change; otherwise the base
		// class decides.
		if (IsEditorFocused && _helper.IsModified) {
			if (keyData == Keys.Enter || keyData == Keys.Escape) {
				return true;
			}
		}
		return base.IsInputKey(keyData);
	}

	internal override void BeginEdit() {
		// Commits the typed field before the calendar shows the picker's date.
		ClearCurrentPart(true);
		Layout.Calendar.ShowPickerDate(true);
		base.BeginEdit();
	}

	internal override void FocusTextBox() {
		base.FocusTextBox();
		Layout.Calendar.Focus();
		Refresh();
	}

	internal override void ResetEdit() {
		base.ResetEdit();
		_textBoxElem.ApplyInitialSelection();
		Refresh();
	}

	public override void OnGotFocus(EventArgs e) {
		base.OnGotFocus(e);

		// Focus events are not raised while the menu behavior has DontExecute set or the host
		// panel suppresses focus events. Focus is moved into the text box in every case.
		if (_menuBehavior == null || !_menuBehavior.DontExecute) {
			C1InputPanel P = HostControl as C1InputPanel;
			if (P == null || !P.SuppressFocusEvents) {
				InputComponent.RaiseGotFocus();
			}
		}
		this._textBoxElem.TextBox.Focus();
	}

	public override void OnLostFocus(EventArgs e) {
		if (_menuBehavior == null || !_menuBehavior.DontExecute) {
			InputComponent.RaiseLostFocus();
		}
		base.RaiseLostFocus(e);
	}

	/// <summary>
	/// Overriden to handle mouse scroll events.
	/// </summary>
	/// <param name="e">A <see cref="System.Windows.Forms.MouseEventArgs"/> instance.</param>
	/// <returns></returns>
	internal override bool HandleMouseWheel(MouseEventArgs e) {
		// Wheel down acts like the Down key and wheel up like Up. A zero delta is left unhandled.
		if (e.Delta < 0) {
			return DecreasePart();
		}
		if (e.Delta > 0) {
			return IncreasePart();
		}
		return false;
	}

	internal override void RefreshFormat() {
		SetFormat();
	}

	internal void CommitEdit() {
		pressed = false;
		ClearCurrentPart(true);

		// The drop-down closes only when there was nothing to save or validation was not
		// cancelled.
		bool endE = true;
		if (_helper.IsModified) {
			endE = EndEditing(true);
		}
		if (endE) {
			DatePicker.CloseDropDown();
		}
	}

	internal void RevertEdit() {
		pressed = false;
		ClearCurrentPart(false);
		// Restores the committed value. EndEditing(false) still raises Validating and Validated,
		// without storing, when a validation is pending.
		if (_helper.IsModified) {
			CancelValue();
			if (base.ValidationPending) {
				EndEditing(false);
			}
		}
	}

	private PopupLayout Layout {
		get { return (PopupLayout)_inputBehavior; }
	}

	private InputDatePicker DatePicker {
		get { return (InputDatePicker)InputComponent; }
	}

	/// <summary>
	/// Gets the time of day of a time picker bound to the same data member.
	/// </summary>
	/// <returns></returns>
	private TimeSpan ValueTime {
		// Finds the data source and member this component binds through BoundValue or Value. It
		// then looks for a time picker in the same panel whose BoundValue binding uses the same
		// source object, compared by reference, and the same member. The first match that holds a
		// value supplies the time. If there is no binding, no panel or no match, the result is
		// TimeSpan.Zero.
		get {
			object dataSource = null;
			string memberName = null;
			foreach (Binding db in InputComponent.DataBindings) {
				if (db.IsBinding) {
					if (db.PropertyName == "BoundValue" || db.PropertyName == "Value") {
						dataSource = db.DataSource;
						BindingMemberInfo bmi = db.BindingMemberInfo;
						memberName = bmi.BindingMember;
						if (dataSource != null && memberName != null) {
							break;
						}
					}
				}
			}
			if (dataSource != null && memberName != null) {
				C1InputPanel panel = InputComponent.InputPanel;
				if (panel != null) {
					for (int i = 0; i < panel.Items.Count; i++) {
						InputTimePicker c = panel.Items[i] as InputTimePicker;
						if (c != null) {
							bool found = false;
							foreach (Binding db in c.DataBindings) {
								if (db.PropertyName == "BoundValue" && db.IsBinding) {
									object a = db.DataSource;
									BindingMemberInfo bmi = db.BindingMemberInfo;
									string b = bmi.BindingMember;
									if (a == dataSource && b == memberName) {
										found = true;
										break;
									}
								}
							}
							if (found && !c.ValueIsNull) {
								return c.PickerElement.TimeOfDay;
							}
						}
					}
				}
			}
			return TimeSpan.Zero;
		}
	}

	private bool UpdatePartValue() {
		// Fills an empty, editable state with today and returns true only then. Callers use the
		// result to skip the step, so the first arrow press just shows today. The time of
		// DateTime.Now is stored in dateValue but dropped by GetDateTime.
		bool flag = false;
		if (_helper.IsEmpty && !ReadOnly) {
			_helper.SetDateParts(DateTime.Now);
			_helper.IsEmpty = false;
			_helper.IsModified = true;
			flag = true;
		}
		return flag;
	}

	private void RestoreValue() {
		_helper.SetDate(_prevValue, _dateAsNull);
		UpdateText(DateTimeTextChangeMode.ValueUpdated);
	}

	private void UpdateText(DateTimeTextChangeMode mode) {
		// An empty state always shows empty text, whatever the segments hold.
		if (_helper.IsEmpty) {
			_updateInProgress = mode;
			_textBoxElem.Text = string.Empty;
			_updateInProgress = DateTimeTextChangeMode.Unknown;
			return;
		}

		// The segments append in order and record their start and length. For example, "d/M" with
		// separator "/", day 5 and month 3 gives "5/3", and the month segment starts at 2 with
		// length 1.
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < _parts.Count; i++) {
			_parts[i].AppendTo(sb);
		}
		_updateInProgress = mode;
		_textBoxElem.Text = sb.ToString();
		_updateInProgress = DateTimeTextChangeMode.Unknown;
		// Reselects the current field using the offsets that were just recorded, or puts the caret
		// at 0.
		if (_currentPart != null) {
			EditTextBox.Select(_currentPart.segmentStart, _currentPart.segmentLength);
		} else {
			EditTextBox.Select(0, 0);
		}
	}

	private bool IncreasePart() {
		bool handled = false;

		if (!ReadOnly) {
			// A true result means the value was just filled, so no step is taken. Without a
			// current field the first editable one is chosen. The key counts as handled whenever
			// the editor is editable, even if no field is editable.
			bool updated = UpdatePartValue();
			if (_currentPart == null) {
				TogglePart();
			}
			if (!updated) {
				if (_currentPart != null) {
					_currentPart.Increment();
				}
			}
			UpdateText(DateTimeTextChangeMode.ValueUpdated);
			handled = true;
		}
		return handled;
	}

	private bool DecreasePart() {
		bool handled = false;

		if (!ReadOnly) {
			// Mirror of IncreasePart, stepping down.
			bool updated = UpdatePartValue();
			if (_currentPart == null) {
				TogglePart();
			}
			if (!updated) {
				if (_currentPart != null) {
					_currentPart.Decrement();
				}
			}
			UpdateText(DateTimeTextChangeMode.ValueUpdated);
			handled = true;
		}
		return handled;
	}

	/// <summary>
	/// up=true applies the typed value through Leave(true) and Apply(true); false drops it.
	/// _partFinished is reset in either case.
	/// </summary>
	private void ClearCurrentPart(bool up) {
		_partFinished = false;
		if (_currentPart != null) {
			_currentPart.Leave(up);
			_currentPart = null;
		}
	}

	/// <summary>
	/// Enters the first editable segment, or clears the selection if there is none. It does not
	/// call Leave on the previous segment, so its callers clear or lack one first.
	/// </summary>
	private void TogglePart() {
		for (int i = 0; i < _parts.Count; i++) {
			_currentPart = _parts[i];
			if (_currentPart.IsEditable) {
				_currentIndex = i;
				_currentPart.Enter();
				return;
			}
		}
		_currentIndex = -1;
		_currentPart = null;
	}

	/// <summary>
	/// Same as TogglePart but starts from the last editable segment.
	/// </summary>
	private void ReverseTogglePart() {
		for (int i = _parts.Count - 1; i >= 0; i--) {
			_currentPart = _parts[i];
			if (_currentPart.IsEditable) {
				_currentIndex = i;
				_currentPart.Enter();
				return;
			}
		}
		_currentIndex = -1;
		_currentPart = null;
	}

	/// <summary>
	/// Applies the current field before moving on. Past the last editable field, loop=true wraps to
	/// the first. loop=false re-enters the last one, so completing the final field by typing keeps
	/// it selected.
	/// </summary>
	private void ActivateNextTogglePart(bool loop) {
		if (_currentPart == null) {
			TogglePart();
			return;
		}
		for (int i = _currentIndex + 1; i < _parts.Count; i++) {
			if (_parts[i].IsEditable) {
				ClearCurrentPart(true);
				_currentPart = _parts[i];
				_currentIndex = i;
				_currentPart.Enter();
				return;
			}
		}
		ClearCurrentPart(true);
		if (loop) {
			TogglePart();
		} else {
			ReverseTogglePart();
		}
	}

	/// <summary>
	/// Mirror of ActivateNextTogglePart, moving backwards. Without wrapping it stays on the first
	/// editable field.
	/// </summary>
	private void ActivatePreviousTogglePart(bool loop) {
		if (_currentPart == null) {
			ReverseTogglePart();
			return;
		}
		for (int i = _currentIndex - 1; i >= 0; i--) {
			if (_parts[i].IsEditable) {
				ClearCurrentPart(true);
				_currentPart = _parts[i];
				_currentIndex = i;
				_currentPart.Enter();
				return;
			}
		}
		ClearCurrentPart(true);
		if (loop) {
			ReverseTogglePart();
		} else {
			TogglePart();
		}
	}

	/// <summary>
	/// Displays the caret at the clicked part.
	/// </summary>
	/// <param name="selStart">TextBox's selection start index.</param>
	private void ActivatePartFromMouse(int selStart) {
		// Picks the first editable segment whose end offset is at or past the caret. For example,
		// in "5/3" a caret at 1 picks the day, and a caret at 2, right after the separator, skips
		// the separator and picks the month. A caret past every editable field changes nothing. In
		// both cases the text is rewritten so the current field is selected again.
		int index = 0;
		for (int i = 0; i < _parts.Count; i++) {
			DateSegment p = _parts[i];
			index += p.segmentLength;
			if (selStart <= index && p.IsEditable) {
				if (p != _currentPart) {
					ClearCurrentPart(true);
					_currentPart = p;
					_currentIndex = i;
					_currentPart.Enter();
				}
				break;
			}
		}
		UpdateText(DateTimeTextChangeMode.TextUpdated);
	}

	private void SyncDropDown() {
		// Only while the drop-down is open: the calendar is refreshed to show the edited date.
		if (pressed) {
			Layout.Calendar.ShowPickerDate(true);
			_menuBehavior.Invalidate();
		}
	}

	private bool EndEditing(bool update) {
		// Returns false and leaves the value unsaved when a handler cancels Validating. With
		// update=false nothing is stored, but Validated is still raised.
		Validated = true;
		CancelEventArgs e2 = new CancelEventArgs(false);
		InputComponent.RaiseValidating(e2);

		if (e2.Cancel) {
			Validated = false;
			return false;
		}
		if (update) {
			UpdateValue();
			_textBoxElem.ApplyInitialSelection();
		}

		InputComponent.RaiseValidated(EventArgs.Empty);

		return true;
	}

	private void UpdateValue() {
		// The commit point. An empty state stores DateTime.MinValue with _dateAsNull set.
		_dateAsNull = _helper.IsEmpty;
		_prevValue = _helper.GetDateTime();
		_helper.IsModified = false;
		UpdateText(DateTimeTextChangeMode.TextUpdated);
		InputComponent.RaiseEditCommitted();
	}

	private void CancelValue() {
		RestoreValue();
		InputComponent.RaiseEditCanceled();
		_textBoxElem.ApplyInitialSelection();
	}

	private void SetFormat() {
		// Each call reloads a copy of the current culture's formats, so culture changes take
		// effect on the next format refresh.
		_helper.SetCulture(CultureInfo.CurrentCulture);
		DatePicker.CompleteFormatting();

		string fs = _formatStr;
		_helper.HasDayField = false;
		_helper.HasYearField = false;
		// Single-letter standard formats map to culture patterns: empty or "d" is short date, "D"
		// long date, "m"/"M" month-day, "y"/"Y" year-month. Any other string is parsed as a custom
		// pattern.
		if (fs.Length == 0 || fs == "d") {
			fs = _helper.DateFormat.ShortDatePattern;
		} else if (fs == "D") {
			fs = _helper.DateFormat.LongDatePattern;
		} else if (fs == "m" || fs == "M") {
			fs = _helper.DateFormat.MonthDayPattern;
		} else if (fs == "y" || fs == "Y") {
			fs = _helper.DateFormat.YearMonthPattern;
		}

		StringBuilder sb = new StringBuilder(fs);
		StringBuilder sbIn = new StringBuilder(30);
		_parts.Clear();
		while (sb.Length > 0) {
			// A '%' before a single field letter is dropped so that letter is read as a field on
			// its own, as in "%d".
			if (sb[0] == '%' && sb.Length > 1) {
				if (sb[1] == 'd' || sb[1] == 'D' || sb[1] == 'm' || sb[1] == 'M' || sb[1] == 'y' || sb[1] == 'Y') {
					sb.Remove(0, 1);
				}
			}

			DateSegment part;
			int next = 1;
			switch (sb[0]) {
				// One 'd' is an unpadded day, "dd" a padded day, "ddd" an abbreviated day name,
				// and four or more a full day name. All consecutive d's are consumed.
				case 'd':
					while (next < sb.Length && sb[next] == 'd') {
						next++;
					}
					if (next < 3) {
						part = new DaySegment(2 == next);
					} else {
						part = new DayNameSegment(next == 3);
					}
					break;
				case 'M':
					// At most four M's are consumed. "M" is numeric, "MM" padded, "MMM" an
					// abbreviated name and "MMMM" a full name.
					while (next < sb.Length && next < 4 && sb[next] == 'M') {
						next++;
					}
					if (next < 3) {
						part = new MonthSegment(true, next > 1, false);
					} else {
						part = new MonthSegment(false, false, next == 3);
					}
					// The flags only see day and year segments that come before the month. For
					// example, "d/M/yyyy" sets HasDayField only, and "M/d/yyyy" sets neither.
					for (int i = 0; i < _parts.Count; i++) {
						if (_parts[i] is DaySegment) {
							_helper.HasDayField = true;
						}
						if (_parts[i] is YearSegment) {
							_helper.HasYearField = true;
						}
					}
					break;
				case 'y':
					// "y" shows the last two digits unpadded, "yy" shows them padded, and four y's
					// give a four-digit year. Three y's are treated like two.
					while (next < sb.Length && next < 4 && sb[next] == 'y') {
						next++;
					}
					if (next == 3) {
						next = 2;
					}
					if (next < 4) {
						part = new YearSegment(false, next > 1);
					} else {
						part = new YearSegment(true, false);
					}
					break;
				case '/':
					// A placeholder for the culture's date separator.
					part = new DateSeparatorSegment();
					break;
				default:
					// A literal runs up to the next field letter, '/' or '%', but always takes its
					// first character. A backslash escapes the next character, and text in single
					// or double quotes is copied without the quotes; an unclosed quote runs to the
					// end. For example, "d 'de' MMMM" yields day, literal " de ", month name.
					sbIn.Length = 0;
					next = 0;
					while (next < sb.Length) {
						char ch = sb[next];
						if (next > 0 && (ch == 'd' || ch == 'M' || ch == 'y' || ch == '/' || ch == '%')) {
							break;
						}
						next++;
						if (ch == '\\' && next < sb.Length) {
							sbIn.Append(sb[next]);
							next++;
						} else if (ch == '"') {
							while (next < sb.Length && sb[next] != '"') {
								sbIn.Append(sb[next]);
								next++;
							}
							if (next < sb.Length) {
								next++;
							}
						} else if (ch == '\'') {
							while (next < sb.Length && sb[next] != '\'') {
								sbIn.Append(sb[next]);
								next++;
							}
							if (next < sb.Length) {
								next++;
							}
						} else {
							sbIn.Append(ch);
						}
					}
					part = new LiteralSegment(sbIn.ToString());
					break;
			}
			// Every segment shares the one CalendarState.
			part.owner = this._helper;
			_parts.Add(part);

			// next is at least 1 on every path, so the loop always consumes input and ends.
			sb.Remove(0, next);
		}
		// The old current segment belonged to the discarded list.
		_currentIndex = -1;
		_currentPart = null;
		UpdateText(DateTimeTextChangeMode.TextUpdated);
	}

	private void OnTextBoxClick(object sender, EventArgs e) {
		InputComponent.RaiseClick(true);
	}

	private void OnTextBoxDoubleClick(object sender, EventArgs e) {
		InputComponent.RaiseDoubleClick(true);
	}

	private void OnTextBoxTextChanged(object sender, EventArgs e) {
		InputComponent.RaiseTextChanged();
		// Unknown means the text did not come from UpdateText, for example text set from outside.
		if (_updateInProgress == DateTimeTextChangeMode.Unknown) {
			DateTime parsed;
			string text = EditTextBox.Text;
			if (text.Length == 0) {
				// When the editor is not focused, empty text clears the committed value. When it
				// is focused, only the working state is marked empty and modified.
				if (!IsEditorFocused) {
					HasDate = true;
					return;
				}
				ClearCurrentPart(false);
				_helper.IsEmpty = true;
				_helper.IsModified = true;
				DatePicker.RaiseValueChanged();
				return;
			}
			// Parsed text with the culture's formats is committed directly when the editor is not
			// focused, with the time dropped by the setter. Otherwise it only updates the working
			// state.
			if (DateTime.TryParse(text, FormatInfo, DateTimeStyles.NoCurrentDateDefault, out parsed)) {
				if (!IsEditorFocused) {
					SelectedDateTime = parsed;
					return;
				}
				ClearCurrentPart(false);
				_helper.SetDate(parsed, false);
				_helper.IsModified = true;
				DatePicker.RaiseValueChanged();
				_textBoxElem.ApplyInitialSelection();
				return;
			}
			// Text that does not parse is replaced with the text built from the current state.
			UpdateText(DateTimeTextChangeMode.TextUpdated);
			return;
		}
		// A ValueUpdated write also syncs the open calendar and raises ValueChanged; a TextUpdated
		// write raises only TextChanged.
		if (_updateInProgress == DateTimeTextChangeMode.ValueUpdated) {
			SyncDropDown();
			DatePicker.RaiseValueChanged();
		}
	}

	private void OnTextBoxKeyDown(object sender, KeyEventArgs e) {
		InputComponent.RaiseKeyDown(e);
		// A KeyDown handler on the component can set Handled to skip the built-in key behavior.
		if (e.Handled) {
			return;
		}
		switch (e.KeyData) {
			case Keys.Enter:
				// Enter commits the typed field and, if anything changed, validates and stores it.
				ClearCurrentPart(true);
				if (_helper.IsModified) {
					EndEditing(true);
				}
				e.Handled = true;
				break;
			case Keys.Escape:
				// Escape drops the typed field and restores the committed value.
				ClearCurrentPart(false);
				if (_helper.IsModified) {
					CancelValue();
					if (base.ValidationPending) {
						EndEditing(false);
					}
				}
				e.Handled = true;
				break;
			case Keys.Up:
				IncreasePart();
				e.Handled = true;
				break;
			case Keys.Down:
				DecreasePart();
				e.Handled = true;
				break;
			case Keys.Left:
				if (!ReadOnly) {
					// Left and Right wrap around the editable fields.
					ActivatePreviousTogglePart(true);
					UpdateText(DateTimeTextChangeMode.ValueUpdated);
					e.Handled = true;
				}
				break;
			case Keys.Right:
				if (!ReadOnly) {
					ActivateNextTogglePart(true);
					UpdateText(DateTimeTextChangeMode.ValueUpdated);
					e.Handled = true;
				}
				break;
			case Keys.Home:
				if (!ReadOnly) {
					// Home and End first fill an empty value with today, then select the first or
					// the last editable field.
					ClearCurrentPart(true);
					UpdatePartValue();
					TogglePart();
					UpdateText(DateTimeTextChangeMode.ValueUpdated);
					e.Handled = true;
				}
				break;
			case Keys.End:
				if (!ReadOnly) {
					ClearCurrentPart(true);
					UpdatePartValue();
					ReverseTogglePart();
					UpdateText(DateTimeTextChangeMode.ValueUpdated);
					e.Handled = true;
				}
				break;
			case Keys.Delete:
				// Only deleting the whole text from offset 0 clears the date. Any other Delete is
				// swallowed, so partial deletes do nothing.
				if (!ReadOnly && EditTextBox.SelectionStart == 0) {
					int length = EditTextBox.Text.Length;
					if (length > 0 && EditTextBox.SelectionLength == length) {
						ClearCurrentPart(false);
						_helper.IsEmpty = true;
						_helper.IsModified = true;
						UpdateText(DateTimeTextChangeMode.ValueUpdated);
					}
				}
				e.Handled = true;
				break;
			case Keys.Control | Keys.A:
				// Commits the typed field, then applies the configured initial selection instead
				// of the text box's own select-all.
				ClearCurrentPart(true);
				_textBoxElem.ApplyInitialSelection();
				e.Handled = true;
				break;
			case Keys.F4:
			case Keys.Alt | Keys.Down:
				if (!ReadOnly) {
					// F4 and Alt+Down open the calendar by clicking the drop-down button.
					inside_elem.PerformClick();
					e.Handled = true;
				}
				break;
		}
	}

	private void OnTextBoxKeyPress(object sender, KeyPressEventArgs e) {
		InputComponent.RaiseKeyPress(e);
		if (e.Handled) {
			return;
		}
		int keyChar = e.KeyChar;
		// ASCII 1 (Ctrl+A), 13 (Enter) and 27 (Escape) are swallowed here; KeyDown does their
		// work. ASCII 3 (Ctrl+C) is left to the text box below.
		switch (keyChar) {
			case 1:
			case 13:
			case 27:
				e.Handled = true;
				return;
		}
		if (keyChar != 3 && !ReadOnly) {
			// In an empty editor, control characters do nothing. A printable character first fills
			// in today and then goes to the first editable field.
			if (!_helper.IsEmpty || !char.IsControl(e.KeyChar)) {
				UpdatePartValue();
				if (_currentPart == null) {
					TogglePart();
				}
				if (_currentPart != null) {
					KeyResult result = _currentPart.HandleKey(e);
					// Read before the reset, so the separator check below knows whether the
					// previous key already moved on.
					bool finished = _partFinished;
					_partFinished = false;
					if (result == KeyResult.ValueAccepted) {
						_helper.IsModified = true;
						e.Handled = true;
					} else if (result == KeyResult.FinishedEditing) {
						// The field ended itself, so the editor moves on without wrapping, and the
						// flag makes a separator typed next count as consumed.
						_helper.IsModified = true;
						ActivateNextTogglePart(false);
						_partFinished = true;
						e.Handled = true;
					} else {
						// Control characters the field did not take are left to the text box,
						// except backspace (ASCII 8), which is swallowed.
						if (char.IsControl(e.KeyChar)) {
							if (keyChar == 8) {
								e.Handled = true;
							}
							return;
						}
						// A typed separator character moves to the next field, so "5/" after a day
						// jumps to the month; right after a field that finished by itself it ends
						// nothing more, so "06/20" gives June 20.
						if (_currentIndex + 1 < _parts.Count && _parts[_currentIndex + 1].Accepts(e.KeyChar)) {
							if (!finished) {
								ActivateNextTogglePart(false);
							}
							e.Handled = true;
						}
					}
				}
				// Runs after every key the editor processed, so the text and the selected field
				// always match the state.
				UpdateText(DateTimeTextChangeMode.ValueUpdated);
			}
		}
	}

	private void OnTextBoxKeyUp(object sender, KeyEventArgs e) {
		InputComponent.RaiseKeyUp(e);
	}

	private void OnTextBoxGotFocus(object sender, EventArgs e) {
		// Nothing happens while focus is suppressed or redirected.
		if (SuppressEditorFocus || (_menuBehavior != null && _menuBehavior.DontExecute)) {
			return;
		}
		if (!base.focusMoving && base.IsFocusRedirected()) {
			return;
		}
		if (!IsEditorFocused) {
			base.IsEditorFocused = true;
			Refresh();
		}
		// When focus comes from a mouse press inside the box, the selection is applied at MouseUp,
		// because the press would move the caret. Keyboard focus applies the initial selection at
		// once.
		if (base.IgnoreActiveOnce || pressed) {
			SelectAllOnMouseUp = false;
			return;
		}
		if (!InputUtil.IsMouseDownInControl(EditTextBox)) {
			_textBoxElem.ApplyInitialSelection();
			return;
		}
		SelectAllOnMouseUp = true;
	}

	private void OnTextBoxLostFocus(object sender, EventArgs e) {
		if (base.focusMoving || (_menuBehavior != null && _menuBehavior.DontExecute)) {
			return;
		}
		// The typed field is committed on focus loss unless keepsField is set.
		if (!base.keepsField) {
			ClearCurrentPart(true);
		}
		EditTextBox.Select(0, 0);
		if (IsEditorFocused) {
			base.IsEditorFocused = false;
			Refresh();
		}
	}

	private void OnTextBoxMouseDown(object sender, MouseEventArgs e) {
		RaisePanelMouseDown(e, EditTextBox);
		base._focusStillRequested = false;

		if (e.Button == MouseButtons.Left) {
			base._leftMouseDown = true;
			if (!SelectAllOnMouseUp) {
				// A double click commits the field, fills an empty value with today, applies the
				// initial selection and asks MouseUp to apply it again.
				if (e.Clicks > 1) {
					ClearCurrentPart(true);
					if (UpdatePartValue()) {
						UpdateText(DateTimeTextChangeMode.ValueUpdated);
					}
					_textBoxElem.ApplyInitialSelection();
					base._focusStillRequested = true;
					return;
				}
				if (!_helper.IsEmpty) {
					// A single click makes the field at the caret current.
					ActivatePartFromMouse(EditTextBox.SelectionStart);
				}
			}
		}
	}

	private void OnTextBoxMouseMove(object sender, MouseEventArgs e) {
		RaisePanelMouseMove(e, EditTextBox);
	}

	private void OnTextBoxMouseUp(object sender, MouseEventArgs e) {
		RaisePanelMouseUp(e, EditTextBox);
		if (base._leftMouseDown && e.Button == MouseButtons.Left) {
			base._leftMouseDown = false;
			// Otherwise the current field is selected again, so a drag inside the box still ends
			// with the whole field selected.
			if (SelectAllOnMouseUp || base._focusStillRequested) {
				_textBoxElem.ApplyInitialSelection();
				base._focusStillRequested = false;
			} else if (!_helper.IsEmpty) {
				UpdateText(DateTimeTextChangeMode.TextUpdated);
			}
		}
		SelectAllOnMouseUp = false;
	}

	/// <summary>
	/// Holds the working value as year, month and day of the culture's calendar, so segments can
	/// change one part at a time. dateValue is the last consistent date and serves as the fallback
	/// when the parts stop forming a valid date.
	/// </summary>
	private class CalendarState {
		private TextInfo _textInfo;
		private DateTimeFormatInfo _dateFormat;
		internal DateTime dateValue;
		internal int year;
		internal int month;
		internal int day;
		internal DayOfWeek dayOfWeek;
		internal bool HasDayField;
		internal bool HasYearField;
		internal bool IsEmpty;
		internal bool IsModified;

		internal CalendarState() {
			this.SetCulture(CultureInfo.CurrentCulture);
			// Starts empty at DateTime.MinValue.
			this.SetDate(DateTime.MinValue, true);
		}

		internal TextInfo CultureTextInfo {
			get { return _textInfo; }
		}

		internal DateTimeFormatInfo DateFormat {
			get { return _dateFormat; }
		}

		internal Calendar Calendar {
			get { return _dateFormat.Calendar; }
		}

		internal void SetCulture(CultureInfo culture) {
			_textInfo = culture.TextInfo;
			_dateFormat = (DateTimeFormatInfo)culture.DateTimeFormat.Clone();
		}

		internal void SetDate(DateTime date, bool empty) {
			this.SetDateParts(date);
			IsEmpty = empty;
			IsModified = false;
		}

		internal void SetDateParts(DateTime date) {
			Calendar calendar = this.Calendar;
			// Clamps to the calendar's supported range before splitting the date into parts;
			// dayOfWeek is refreshed from the same date.
			if (date < calendar.MinSupportedDateTime) {
				date = calendar.MinSupportedDateTime;
			} else if (date > calendar.MaxSupportedDateTime) {
				date = calendar.MaxSupportedDateTime;
			}
			dateValue = date;
			year = calendar.GetYear(date);
			month = calendar.GetMonth(date);
			day = calendar.GetDayOfMonth(date);
			dayOfWeek = calendar.GetDayOfWeek(date);
		}

		internal DateTime GetDateTime() {
			if (!IsEmpty) {
				// The time is always midnight. Calendar.ToDateTime throws
				// ArgumentOutOfRangeException when the parts do not form a date, and
				// DateSegment.Apply catches it.
				return this.Calendar.ToDateTime(year, month, day, 0, 0, 0, 0, 0);
			}
			return DateTime.MinValue;
		}

		internal bool CharsEqual(char a, char b) {
			// Compares characters case-insensitively by upper-casing them with the culture.
			return a == b || _textInfo.ToUpper(a) == _textInfo.ToUpper(b);
		}
	}

	/// <summary>
	/// Base class for one piece of the formatted text. The flags are packed into a BitVector32 with
	/// one power-of-two mask each. Only the day, month and year segments set IsEditable, so
	/// navigation skips literals, separators and day names. AppendTo must run in order on one
	/// builder, because the recorded segmentStart and segmentLength drive selection and mouse
	/// hit-testing.
	/// </summary>
	private abstract class DateSegment {
		internal CalendarState owner;
		internal int segmentStart;
		internal int segmentLength;
		private BitVector32 _flags;
		private const int EditableFlag = 1;
		private const int EditingFlag = 2;
		private const int TypedFlag = 4;
		private const int ZeroEnteredFlag = 8;
		private const int AbbreviatedFlag = 16;
		private const int ZeroPadFlag = 32;
		private const int NumericFlag = 64;
		private const int TypingNameFlag = 128;
		private const int FourDigitsFlag = 256;

		internal abstract void AppendTo(StringBuilder text);

		internal bool IsEditable {
			get { return _flags[EditableFlag]; }
			set { _flags[EditableFlag] = value; }
		}

		internal bool IsEditing {
			get { return _flags[EditingFlag]; }
			set { _flags[EditingFlag] = value; }
		}

		internal bool IsTyped {
			get { return _flags[TypedFlag]; }
			set { _flags[TypedFlag] = value; }
		}

		internal bool IsZeroEntered {
			get { return _flags[ZeroEnteredFlag]; }
			set { _flags[ZeroEnteredFlag] = value; }
		}

		internal bool UseAbbreviated {
			get { return _flags[AbbreviatedFlag]; }
			set { _flags[AbbreviatedFlag] = value; }
		}

		internal bool ZeroPad {
			get { return _flags[ZeroPadFlag]; }
			set { _flags[ZeroPadFlag] = value; }
		}

		internal bool IsNumeric {
			get { return _flags[NumericFlag]; }
			set { _flags[NumericFlag] = value; }
		}

		internal bool IsTypingName {
			get { return _flags[TypingNameFlag]; }
			set { _flags[TypingNameFlag] = value; }
		}

		internal bool UseFourDigits {
			get { return _flags[FourDigitsFlag]; }
			set { _flags[FourDigitsFlag] = value; }
		}

		internal virtual void Enter() {
			IsEditing = true;
			IsTyped = false;
			IsZeroEntered = false;
		}

		internal virtual void Leave(bool apply) {
			if (apply) {
				this.Apply(true);
			}
			IsEditing = false;
			IsTyped = false;
			IsZeroEntered = false;
		}

		internal void Reset() {
			IsEditing = false;
			IsTyped = false;
			IsZeroEntered = false;
		}

		/// <summary>
		/// Subclasses write their pending part into owner before calling this. The parts are then
		/// re-read from a round-tripped date. If they are invalid, for example day 31 in month 4 of
		/// a Gregorian calendar, the last valid dateValue is restored and the edit is dropped.
		/// </summary>
		internal virtual void Apply(bool leaving) {
			if (leaving) {
				IsTyped = false;
			}
			DateTime date;
			try {
				date = owner.GetDateTime();
			} catch (ArgumentOutOfRangeException) {
				date = owner.dateValue;
			}
			owner.SetDateParts(date);
			IsZeroEntered = false;
		}

		internal virtual void Increment() {
		}

		internal virtual void Decrement() {
		}

		internal virtual KeyResult HandleKey(KeyPressEventArgs e) {
			// By default segments refuse all typing and match no separator key.
			return KeyResult.InvalidKey;
		}

		internal virtual bool Accepts(char ch) {
			return false;
		}
	}

	private class LiteralSegment : DateSegment {
		private string _text;

		internal LiteralSegment(string text) {
			_text = text;
		}

		internal override void AppendTo(StringBuilder text) {
			segmentStart = text.Length;
			text.Append(_text);
			segmentLength = text.Length - segmentStart;
		}

		internal override bool Accepts(char ch) {
			// Matches the literal's first character or, when it starts with whitespace, its first
			// non-space character. For example, " de " accepts 'd' or 'D'.
			if (string.IsNullOrEmpty(_text)) {
				return false;
			}
			if (owner.CharsEqual(ch, _text[0])) {
				return true;
			}
			if (char.IsWhiteSpace(_text, 0)) {
				int i = 1;
				int length = _text.Length;
				while (i < length && char.IsWhiteSpace(_text, i)) {
					i++;
				}
				if (i < length && owner.CharsEqual(ch, _text[i])) {
					return true;
				}
			}
			return false;
		}
	}

	private class DateSeparatorSegment : DateSegment {
		internal override void AppendTo(StringBuilder text) {
			segmentStart = text.Length;
			// The culture separator can be longer than one character; Accepts only compares its
			// first character.
			text.Append(owner.DateFormat.DateSeparator);
			segmentLength = text.Length - segmentStart;
		}

		internal override bool Accepts(char ch) {
			string separator = owner.DateFormat.DateSeparator;
			return !string.IsNullOrEmpty(separator) && owner.CharsEqual(ch, separator[0]);
		}
	}

	/// <summary>
	/// Not editable. The name follows owner.dayOfWeek, which is refreshed whenever an Apply
	/// succeeds.
	/// </summary>
	private class DayNameSegment : DateSegment {
		internal DayNameSegment(bool abbreviated) {
			UseAbbreviated = abbreviated;
		}

		internal override void AppendTo(StringBuilder text) {
			segmentStart = text.Length;
			text.Append(GetName());
			segmentLength = text.Length - segmentStart;
		}

		internal override bool Accepts(char ch) {
			string name = GetName();
			return !string.IsNullOrEmpty(name) && owner.CharsEqual(ch, name[0]);
		}

		private string GetName() {
			if (!UseAbbreviated) {
				return owner.DateFormat.GetDayName(owner.dayOfWeek);
			}
			return owner.DateFormat.GetAbbreviatedDayName(owner.dayOfWeek);
		}
	}

	private class DaySegment : DateSegment {
		/// <summary>
		/// _day is the value shown while editing. _maxDay is the largest day any candidate month
		/// can have, and it decides when a digit ends the field.
		/// </summary>
		private int _day;
		private int _maxDay;

		internal DaySegment(bool zeroPad) {
			ZeroPad = zeroPad;
			IsEditable = true;
		}

		internal override void AppendTo(StringBuilder text) {
			segmentStart = text.Length;
			if (!IsEditing) {
				_day = owner.day;
			}
			// Once typed, the day is shown unpadded so the entered digits stay visible.
			if (!IsTyped && ZeroPad && _day < 10) {
				text.Append('0');
			}
			text.Append(_day);
			segmentLength = text.Length - segmentStart;
		}

		internal override void Enter() {
			base.Enter();
			_day = owner.day;
			Calendar calendar = owner.Calendar;
			_maxDay = 1;
			// Without HasDayField, only the current month is measured over this year and the next
			// three; with it, every month is measured. HasYearField limits the scan to the current
			// year. For example, for month 2 with neither flag, _maxDay is 29 when one of the four
			// years is a leap year.
			for (int year = owner.year; year - owner.year < 4; year++) {
				int days;
				if (!owner.HasDayField) {
					days = calendar.GetDaysInMonth(year, owner.month, 0);
					if (_maxDay < days) {
						_maxDay = days;
					}
				} else {
					int months = calendar.GetMonthsInYear(year, 0);
					for (int month = 1; month <= months; month++) {
						days = calendar.GetDaysInMonth(year, month, 0);
						if (_maxDay < days) {
							_maxDay = days;
						}
					}
				}
				if (owner.HasYearField) {
					break;
				}
			}
		}

		internal override void Apply(bool leaving) {
			// Nothing is applied until a digit or step was entered. The value is read back
			// afterwards, so an invalid day shows the restored fallback.
			if (IsTyped) {
				owner.day = _day;
				base.Apply(leaving);
				_day = owner.day;
			}
		}

		internal override void Increment() {
			// Wraps within the current month: the last day steps to 1.
			_day++;
			if (_day > owner.Calendar.GetDaysInMonth(owner.year, owner.month, 0)) {
				_day = 1;
			}
			IsTyped = true;
			owner.IsModified = true;
			this.Apply(true);
		}

		internal override void Decrement() {
			_day--;
			int days = owner.Calendar.GetDaysInMonth(owner.year, owner.month, 0);
			// Day 1 steps to the last day, and a day past the month's end is clamped to it.
			if (_day == 0 || _day > days) {
				_day = days;
			}
			IsTyped = true;
			owner.IsModified = true;
			this.Apply(true);
		}

		internal override KeyResult HandleKey(KeyPressEventArgs e) {
			if (e.KeyChar >= '0' && e.KeyChar <= '9') {
				int digit = e.KeyChar - '0';
				// While typed, a new digit extends the number: 1 then 5 gives 15.
				int value = _day * 10 + digit;
				Calendar calendar = owner.Calendar;
				int daysInMonth = calendar.GetDaysInMonth(owner.year, owner.month, 0);
				bool accepted = false;
				if (IsTyped) {
					if (value <= daysInMonth) {
						_day = value;
						accepted = true;
					} else {
						// A value too large for the current month moves owner to another month of
						// the same year (only with HasDayField) or to one of the next three years
						// (only without HasYearField). For example, month 2 with 28 days and
						// HasDayField: typing 3 then 0 gives 30, and month 1 becomes current.
						int year = owner.year;
						int months;
						if (owner.HasDayField) {
							months = calendar.GetMonthsInYear(year, 0);
							for (int month = 1; month <= months; month++) {
								if (value <= calendar.GetDaysInMonth(year, month, 0)) {
									owner.month = month;
									_day = value;
									accepted = true;
									break;
								}
							}
						}
						if (!owner.HasYearField) {
							while (!accepted && year - owner.year < 3) {
								year++;
								if (!owner.HasDayField) {
									if (value <= calendar.GetDaysInMonth(year, owner.month, 0)) {
										owner.year = year;
										_day = value;
										accepted = true;
									}
								} else {
									months = calendar.GetMonthsInYear(year, 0);
									for (int month = 1; month <= months; month++) {
										if (value <= calendar.GetDaysInMonth(year, month, 0)) {
											owner.month = month;
											owner.year = year;
											_day = value;
											accepted = true;
											break;
										}
									}
								}
							}
						}
					}
				}
				// Otherwise the digit starts a new day. A leading 0 is only remembered, and the
				// digit after it ends the field.
				if (!accepted) {
					if (digit > 0 && digit <= daysInMonth) {
						_day = digit;
					} else {
						if (digit == 0) {
							IsZeroEntered = true;
							return KeyResult.ValueAccepted;
						}
						return KeyResult.InvalidKey;
					}
				}
				IsTyped = true;
				// The field ends when no second digit could fit. With _maxDay 31, typing 4 ends at
				// once (40 > 31), and 3 waits for a second digit.
				if (IsZeroEntered || _day * 10 > _maxDay) {
					IsZeroEntered = false;
					return KeyResult.FinishedEditing;
				}
			} else if (e.KeyChar == 8 && IsTyped) {
				// Backspace first clears a lone zero. It drops the last digit of a day above 10
				// (15 gives 1) and otherwise restores owner's day.
				if (IsZeroEntered) {
					IsZeroEntered = false;
					IsTyped = false;
					return KeyResult.ValueAccepted;
				}
				if (_day > 10) {
					_day /= 10;
				} else {
					_day = owner.day;
					IsTyped = false;
				}
			} else {
				return KeyResult.InvalidKey;
			}
			return KeyResult.ValueAccepted;
		}
	}

	private class MonthSegment : DateSegment {
		private string _typed;
		private string[] _names;
		private int _month;
		/// <summary>
		/// Day and year captured at Enter, so a month change that passed through a shorter month
		/// can put back the original day.
		/// </summary>
		private int _day;
		private int _year;

		internal MonthSegment(bool numeric, bool zeroPad, bool abbreviated) {
			IsNumeric = numeric;
			ZeroPad = zeroPad;
			UseAbbreviated = abbreviated;
			IsEditable = true;
		}

		internal override void AppendTo(StringBuilder text) {
			segmentStart = text.Length;
			if (!IsEditing) {
				_month = owner.month;
			}
			if (!IsTyped && IsNumeric && ZeroPad && _month < 10) {
				text.Append('0');
			}
			if (IsNumeric) {
				text.Append(_month);
			} else {
				text.Append(UseAbbreviated ? owner.DateFormat.GetAbbreviatedMonthName(_month) : owner.DateFormat.GetMonthName(_month));
			}
			segmentLength = text.Length - segmentStart;
		}

		internal override void Enter() {
			base.Enter();
			_month = owner.month;
			_day = owner.day;
			_year = owner.year;
			IsTypingName = false;
			if (!IsNumeric) {
				// Names are upper-cased with the culture so typed prefixes match
				// case-insensitively.
				_names = UseAbbreviated ? owner.DateFormat.AbbreviatedMonthNames : owner.DateFormat.MonthNames;
				TextInfo textInfo = owner.CultureTextInfo;
				for (int i = 0; i < _names.Length; i++) {
					_names[i] = textInfo.ToUpper(_names[i]);
				}
			}
		}

		internal override void Apply(bool leaving) {
			if (IsTyped) {
				owner.month = _month;
				owner.year = _year;
				int days = owner.Calendar.GetDaysInMonth(owner.year, _month, 0);
				// If the day does not fit the new month, then with a day field before the month
				// and no year field, the year moves forward to one of the next three where it
				// fits; otherwise the day is clamped. For example, day 31 stepped to month 2
				// becomes 28, and stepping on to month 3 puts 31 back from the snapshot.
				if (owner.day > days) {
					bool found = false;
					if (owner.HasDayField && !owner.HasYearField) {
						for (int year = owner.year + 1; year - owner.year < 4; year++) {
							days = owner.Calendar.GetDaysInMonth(year, _month, 0);
							if (owner.day <= days) {
								owner.year = year;
								found = true;
							}
						}
					}
					if (!found) {
						owner.day = days;
					}
				} else if (_day <= days) {
					owner.day = _day;
				}
				base.Apply(leaving);
				_month = owner.month;
				IsTypingName = false;
			}
		}

		internal override void Increment() {
			_month++;
			// Wraps over the number of months in the current year.
			if (_month > owner.Calendar.GetMonthsInYear(owner.year, 0)) {
				_month = 1;
			}
			IsTyped = true;
			owner.IsModified = true;
			this.Apply(true);
		}

		internal override void Decrement() {
			_month--;
			if (_month == 0) {
				_month = owner.Calendar.GetMonthsInYear(owner.year, 0);
			}
			IsTyped = true;
			owner.IsModified = true;
			this.Apply(true);
		}

		internal override KeyResult HandleKey(KeyPressEventArgs e) {
			if (e.KeyChar >= '0' && e.KeyChar <= '9') {
				IsTypingName = false;
				int digit = e.KeyChar - '0';
				// Digits work like the day field. The field ends when _month * 10 exceeds the
				// month count: with 12 months, typing 2 ends at once, and 1 waits for 0, 1 or 2.
				int value = _month * 10 + digit;
				int months = owner.Calendar.GetMonthsInYear(owner.year, 0);
				if (IsTyped && value <= months) {
					_month = value;
				} else if (digit >= 1 && digit <= months) {
					_month = digit;
				} else {
					if (digit == 0) {
						IsZeroEntered = true;
						return KeyResult.ValueAccepted;
					}
					return KeyResult.InvalidKey;
				}
				IsTyped = true;
				if (IsZeroEntered || _month * 10 > months) {
					IsZeroEntered = false;
					return KeyResult.FinishedEditing;
				}
			} else {
				if (!IsNumeric && char.IsLetter(e.KeyChar)) {
					if (!IsTypingName) {
						IsTypingName = true;
						_typed = "";
					}
					// Letters build an upper-cased prefix. A unique match ends the field, several
					// matches keep typing open, and no match resets the prefix. Only the first
					// `months` names are searched, which leaves out the empty entry .NET name
					// arrays carry for 12-month calendars.
					_typed += owner.CultureTextInfo.ToUpper(e.KeyChar);
					int months = owner.Calendar.GetMonthsInYear(owner.year, 0);
					int match = 0;
					for (int i = 0; i < months; i++) {
						if (_names[i].StartsWith(_typed)) {
							if (match == 0) {
								match = i + 1;
							} else {
								match = -1;
								break;
							}
						}
					}
					if (match > 0) {
						_month = match;
						IsTypingName = false;
						IsTyped = true;
						return KeyResult.FinishedEditing;
					}
					if (match == 0) {
						IsTypingName = false;
					}
					return KeyResult.ValueAccepted;
				}
				if (e.KeyChar == 8) {
					// Backspace abandons a typed name prefix, or else undoes digits like the day
					// field does.
					if (IsTypingName) {
						IsTypingName = false;
					} else if (IsTyped) {
						if (IsZeroEntered) {
							IsZeroEntered = false;
							IsTyped = false;
							return KeyResult.ValueAccepted;
						}
						if (_month > 10) {
							_month /= 10;
						} else {
							_month = owner.month;
							IsTyped = false;
						}
					} else {
						return KeyResult.InvalidKey;
					}
				} else {
					return KeyResult.InvalidKey;
				}
			}
			return KeyResult.ValueAccepted;
		}
	}

	private class YearSegment : DateSegment {
		private int _day;
		private int _month;
		/// <summary>
		/// Digits shown while editing. owner.year changes only through ParseYear in Apply,
		/// Increment and Decrement.
		/// </summary>
		private string _text;

		internal YearSegment(bool fourDigits, bool zeroPad) {
			UseFourDigits = fourDigits;
			ZeroPad = zeroPad;
			IsEditable = true;
		}

		private void FormatYear() {
			// A four-digit field shows the full year padded to four digits; otherwise the last two
			// digits are shown, padded when ZeroPad is set. For example, year 2005 shows "05"
			// padded and "5" unpadded.
			if (UseFourDigits) {
				_text = owner.year.ToString("d4", CultureInfo.InvariantCulture);
				return;
			}
			if (ZeroPad) {
				_text = (owner.year % 100).ToString("d2", CultureInfo.InvariantCulture);
				return;
			}
			_text = (owner.year % 100).ToString(CultureInfo.InvariantCulture);
		}

		private void ParseYear() {
			if (IsTyped) {
				int year = int.Parse(_text, CultureInfo.InvariantCulture);
				int length = _text.Length;
				// Short entries go through the calendar's two-digit-year rule, and 2000 is used if
				// that throws. Three typed digits with a value above 99 are ignored. A four-digit
				// field keeps values of 300 and up as typed, and "0099" stays year 99. A result of
				// 0 is ignored.
				if (!UseFourDigits || year < 300) {
					if (year < 0 || year > 99 && length < 4) {
						return;
					}
					if (length < 4) {
						try {
							year = owner.Calendar.ToFourDigitYear(year);
						} catch {
							year = 2000;
						}
					}
				}
				if (year > 0) {
					owner.year = year;
				}
			}
		}

		private void AdjustDate() {
			try {
				// After a year change, the month and day are clamped to fit and the values
				// captured at Enter are put back when they fit again. For example, day 29 of month
				// 2 becomes 28 in a non-leap year. An ArgumentException leaves the parts for
				// Apply's fallback.
				int months = owner.Calendar.GetMonthsInYear(owner.year, 0);
				if (owner.month > months) {
					owner.month = months;
				} else if (_month <= months) {
					owner.month = _month;
				}
				int days = owner.Calendar.GetDaysInMonth(owner.year, owner.month, 0);
				if (owner.day > days) {
					owner.day = days;
				} else if (_day <= days) {
					owner.day = _day;
				}
			} catch (ArgumentException) {
			}
		}

		internal override void AppendTo(StringBuilder text) {
			segmentStart = text.Length;
			if (!IsEditing) {
				FormatYear();
			}
			text.Append(_text);
			segmentLength = text.Length - segmentStart;
		}

		internal override void Enter() {
			base.Enter();
			_day = owner.day;
			_month = owner.month;
			FormatYear();
		}

		internal override void Apply(bool leaving) {
			if (IsTyped) {
				ParseYear();
				AdjustDate();
				base.Apply(leaving);
				if (leaving) {
					FormatYear();
				}
			}
		}

		internal override void Increment() {
			// Parses any pending digits first. The step stops at 9998 going up and at 2 going
			// down. base.Apply(true) clears IsTyped, so the reformatted text counts as untyped.
			ParseYear();
			if (owner.year < 9998) {
				owner.year++;
				owner.IsModified = true;
			}
			AdjustDate();
			base.Apply(true);
			FormatYear();
		}

		internal override void Decrement() {
			ParseYear();
			if (owner.year > 2) {
				owner.year--;
				owner.IsModified = true;
			}
			AdjustDate();
			base.Apply(true);
			FormatYear();
		}

		internal override KeyResult HandleKey(KeyPressEventArgs e) {
			if (e.KeyChar >= '0' && e.KeyChar <= '9') {
				// Digits are appended until the field holds 2 or 4 of them, and that digit ends
				// the field. A digit typed into a full or untyped field starts over. For example,
				// a four-digit field finishes on the fourth of "1", "9", "8", "7".
				if (IsTyped && (UseFourDigits && _text.Length < 4 || !UseFourDigits && _text.Length < 2)) {
					_text += e.KeyChar;
				} else {
					_text = e.KeyChar.ToString(CultureInfo.InvariantCulture);
				}
				IsTyped = true;
				if (UseFourDigits && _text.Length == 4 || !UseFourDigits && _text.Length == 2) {
					return KeyResult.FinishedEditing;
				}
			} else if (e.KeyChar == 8 && IsTyped) {
				// Backspace drops the last digit; dropping the only digit shows the stored year
				// again.
				if (_text.Length > 1) {
					_text = _text.Substring(0, _text.Length - 1);
				} else {
					IsTyped = false;
					FormatYear();
				}
			} else {
				return KeyResult.InvalidKey;
			}
			return KeyResult.ValueAccepted;
		}
	}
}
