/*
 * Public input panel components, each a thin wrapper over an element. CreateElement builds the
 * element, and a private Element property casts XInputElement back to that type, so most
 * properties simply forward to it. Elements call the internal On and Raise methods, which raise
 * the public events and then the base's value-changed or edit-committed notices. BoundValue
 * converts between a data-bound value and the component's own value, treating null and DBNull as
 * empty. Editors with their own ReadOnly flag combine it with the panel's in
 * OnPanelReadOnlyChanged.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace C1.Win.InputPanel
{
    /// <summary>A push button; with CheckOnClick it stays pressed until clicked again.</summary>
    public class InputButton : InputComponent
    {
        /// <summary>
        /// Element relies on XInputElement being the type built here; an override that builds
        /// another type would make that cast throw.
        /// </summary>
        internal override XInputElement CreateElement() { return new InputButtonElement(this); }

        InputButtonElement Element { get { return (InputButtonElement)XInputElement; } }

        public override string Text
        {
            get { return Element.Text; }
            set { Element.Text = value ?? string.Empty; }
        }

        /// <summary>Gets or sets the result a click gives the form the panel is on.</summary>
        [DefaultValue(DialogResult.None)]
        public DialogResult DialogResult { get; set; }

        /// <summary>Gets or sets whether a click toggles the pressed state.</summary>
        [DefaultValue(false)]
        public bool CheckOnClick
        {
            get { return Element.Toggled; }
            set { Element.Toggled = value; }
        }

        /// <summary>Gets or sets whether the button is pressed (with CheckOnClick).</summary>
        [DefaultValue(false)]
        public bool Pressed
        {
            get { return Element.Selected; }
            set { Element.Selected = value; }
        }

        public event EventHandler PressedChanged;

        /// <summary>
        /// Handlers of PressedChanged run before the edit is reported as committed.
        /// </summary>
        internal void OnPressedChanged()
        {
            PressedChanged?.Invoke(this, EventArgs.Empty);
            RaiseEditCommitted();
        }
    }

    /// <summary>A button that shows a drop-down menu of its items.</summary>
    public class InputMenu : InputComponent
    {
        InputComponentCollection _items;

        internal override XInputElement CreateElement() { return new MenuItemElement(this); }

        MenuItemElement Element { get { return (MenuItemElement)XInputElement; } }

        /// <summary>Gets the items of the drop-down.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public InputComponentCollection Items
        {
            // The collection is made on first use through the virtual CreateItems, so a subclass
            // gets its own collection type.
            get { return _items ?? (_items = CreateItems()); }
        }

        internal virtual InputComponentCollection CreateItems() { return new InputComponentCollection(null, this); }

        public override string Text
        {
            get { return Element.Text; }
            set { Element.Text = value ?? string.Empty; }
        }

        /// <summary>Gets or sets whether a click on an item leaves the drop-down open.</summary>
        [DefaultValue(false)]
        public bool NoHideOnItemClick { get; set; }

        /// <summary>Gets or sets whether the drop-down shows a grip to resize it.</summary>
        [DefaultValue(false)]
        public bool GripHandleVisible
        {
            get { return Element.AllowResizeDropDown; }
            set { Element.AllowResizeDropDown = value; }
        }

        /// <summary>Gets or sets how many items the drop-down shows before it scrolls.</summary>
        [DefaultValue(8)]
        public int MaxDropDownItems { get; set; } = 8;

        public event EventHandler DropDownClosed;

        /// <summary>
        /// InputRadioButton.Refresh reads these items when a button's Owner is this menu.
        /// </summary>
        internal override IEnumerable DropDownItems { get { return Items; } }

        internal override void OnItemClick(InputComponent item)
        {
            // Closes the drop-down after any item click unless NoHideOnItemClick is set.
            if (!NoHideOnItemClick) Element.CloseDropDown(true);
        }

        /// <summary>
        /// The element calls this when its drop-down closes; the component only forwards the event.
        /// </summary>
        internal void OnDropDownClosed()
        {
            DropDownClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>A button with a main part that clicks and a part that drops down its items.</summary>
    public class InputSplitButton : InputMenu
    {
        /// <summary>
        /// Differs from InputMenu only in the element it builds.
        /// </summary>
        internal override XInputElement CreateElement() { return new SplitButtonElement(this); }
    }

    /// <summary>A check box with two or three states.</summary>
    public class InputCheckBox : InputComponent
    {
        internal override XInputElement CreateElement() { return new CheckBoxElement(this); }

        CheckBoxElement Element { get { return (CheckBoxElement)XInputElement; } }

        public override string Text
        {
            // The text is the label beside the box.
            get { return Element.LabelText; }
            set { Element.LabelText = value ?? string.Empty; }
        }

        [DefaultValue(false)]
        public bool Checked
        {
            get { return Element.Checked; }
            set { Element.Checked = value; }
        }

        [DefaultValue(CheckState.Unchecked)]
        public CheckState CheckState
        {
            get { return Element.CheckedState; }
            set { Element.CheckedState = value; }
        }

        [DefaultValue(false)]
        public bool ThreeState
        {
            get { return Element.ThreeState; }
            set { Element.ThreeState = value; }
        }

        /// <summary>Gets or sets on which side of the text the box is (Center: above it).</summary>
        [DefaultValue(HorizontalAlignment.Left)]
        public HorizontalAlignment CheckAlign
        {
            get { return Element.CheckAlignment; }
            set { Element.CheckAlignment = value; }
        }

        public event EventHandler CheckedChanged;

        public override object BoundValue
        {
            get { return Checked; }
            // Anything but a boolean true unchecks the box, including null, DBNull and the string
            // true.
            set { Checked = value is bool b && b; }
        }

        /// <summary>The check state changed (by code or by the user).</summary>
        internal void OnCheckRadioEvent(EventArgs e)
        {
            // Called for every state change. The event's arguments are passed on unchanged, then
            // the base's parameterless RaiseValueChanged runs, not the one-argument overload
            // below.
            CheckedChanged?.Invoke(this, e);
            RaiseValueChanged();
        }

        /// <summary>The user changed the state: Click and ChangeCommitted.</summary>
        internal void RaiseValueChanged(bool user)
        {
            // Click is reported before the edit is committed.
            RaiseClick(user);
            RaiseEditCommitted();
        }
    }

    /// <summary>A radio button: checking it clears the others of its group (same GroupName in the
    /// same panel or menu).</summary>
    public class InputRadioButton : InputComponent
    {
        /// <summary>
        /// Rebuilt by each Refresh, and it always includes this button.
        /// </summary>
        readonly System.Collections.Generic.List<InputRadioButton> _group = new System.Collections.Generic.List<InputRadioButton>();
        /// <summary>
        /// The state CheckedChanged was last raised for. It starts false, so a first check raises
        /// the event and a button that starts unchecked raises none.
        /// </summary>
        bool _previousChecked;

        internal override XInputElement CreateElement() { return new RadioButtonElement(this); }

        RadioButtonElement Element { get { return (RadioButtonElement)XInputElement; } }

        public override string Text
        {
            get { return Element.Text; }
            set { Element.Text = value ?? string.Empty; }
        }

        [DefaultValue(false)]
        public bool Checked
        {
            get { return Element.IsChecked; }
            set { Element.IsChecked = value; }
        }

        /// <summary>Gets or sets the name of the group (empty: the unnamed group).</summary>
        [DefaultValue("")]
        public string GroupName
        {
            get { return Element.GroupKey; }
            set { Element.GroupKey = value; }
        }

        [DefaultValue(true)]
        public bool AutoCheck
        {
            get { return Element.AutoCheck; }
            set { Element.AutoCheck = value; }
        }

        [DefaultValue(HorizontalAlignment.Left)]
        public HorizontalAlignment CheckAlign
        {
            get { return Element.CheckAlign; }
            set { Element.CheckAlign = value; }
        }

        /// <summary>
        /// Raised through SavePreviousChecked, once per real change of Checked.
        /// </summary>
        public event EventHandler CheckedChanged;

        public override object BoundValue
        {
            get { return Checked; }
            set { Checked = value is bool b && b; }
        }

        /// <summary>The radio buttons of the group, in panel order (after Refresh).</summary>
        internal System.Collections.Generic.List<InputRadioButton> Items { get { return _group; } }

        /// <summary>Index in Items of the checked button (-1: none).</summary>
        internal int CheckedElementIndex { get; private set; } = -1;

        /// <summary>Collects the group from the panel or menu the button is in.</summary>
        internal void Refresh()
        {
            _group.Clear();
            // A button inside a menu looks only among that menu's items; otherwise it looks among
            // the panel's. With neither, it is alone in its group.
            IEnumerable all = Owner != null ? Owner.DropDownItems : (IEnumerable)InputPanel?.Items;
            if (all != null)
                foreach (object o in all)
                    if (o is InputRadioButton r && r.GroupName == GroupName) _group.Add(r);
            // The button is added even when it is in no collection yet, so the group is never
            // empty.
            if (!_group.Contains(this)) _group.Add(this);
            CheckedElementIndex = -1;
            // This button wins when it is checked; otherwise the first checked button counts. For
            // example, in group A, B, C with only B checked, A gets index 1.
            if (Checked) CheckedElementIndex = _group.IndexOf(this);
            else
                for (int i = 0; i < _group.Count; i++)
                    if (_group[i].Checked) { CheckedElementIndex = i; break; }
        }

        /// <summary>Remembers the state, so that CheckedChanged is raised once per change.</summary>
        internal void SavePreviousChecked()
        {
            // Comparing with the saved state turns repeated calls into one event per real change:
            // two calls after a check raise CheckedChanged once.
            if (_previousChecked != Checked)
            {
                _previousChecked = Checked;
                CheckedChanged?.Invoke(this, EventArgs.Empty);
                RaiseValueChanged();
            }
        }

        internal void RefreshAppearance()
        {
            Element.Invalidate();
        }

        /// <summary>The user checked the button: Click and ChangeCommitted.</summary>
        internal void RaiseCheckedChanged(bool user)
        {
            // This call may raise CheckedChanged and the value change first, so those reach
            // handlers before Click.
            SavePreviousChecked();
            RaiseClick(user);
            RaiseEditCommitted();
        }
    }

    /// <summary>A line across the panel (or between menu items).</summary>
    public class InputSeparator : InputComponent
    {
        internal override XInputElement CreateElement() { return new SeparatorElement(this); }
    }

    /// <summary>A text label.</summary>
    public class InputLabel : InputComponent
    {
        internal override XInputElement CreateElement() { return new LabelElement(this); }

        LabelElement Element { get { return (LabelElement)XInputElement; } }

        public override string Text
        {
            get { return Element.Text; }
            set { Element.Text = value ?? string.Empty; }
        }

        /// <summary>Gets or sets where the text is placed in the label.</summary>
        [DefaultValue(InputContentAlignment.MiddleLeft)]
        public InputContentAlignment HorizontalAlign
        {
            get { return Element.ContentAlignment; }
            set { Element.ContentAlignment = value; }
        }
    }

    /// <summary>A header that starts a group of components: the components after it are indented.</summary>
    public class InputGroupHeader : InputComponent
    {
        internal override XInputElement CreateElement() { return new GroupHeaderElement(this); }

        public override string Text
        {
            get { return ((GroupHeaderElement)XInputElement).Text; }
            set { ((GroupHeaderElement)XInputElement).Text = value ?? string.Empty; }
        }
    }

    /// <summary>Buttons that move the panel's data source to the first, previous, next or last record,
    /// with the position shown between them.</summary>
    public class InputDataNavigator : InputComponent
    {
        internal override XInputElement CreateElement() { return new DataNavigatorElement(this); }
    }

    /// <summary>A progress bar.</summary>
    public class InputProgressBar : InputComponent
    {
        public InputProgressBar()
        {
            // Runs after the base constructor and uses the element, so the element must exist by
            // then; 18 becomes the default height.
            Element.ElementHeight = 18;
        }

        internal override XInputElement CreateElement() { return new ProgressBarItemElement(this); }

        ProgressBarItemElement Element { get { return (ProgressBarItemElement)XInputElement; } }

        [DefaultValue(0)]
        public int Value { get { return Element.Value; } set { Element.Value = value; } }

        [DefaultValue(0)]
        public int Minimum { get { return Element.Minimum; } set { Element.Minimum = value; } }

        [DefaultValue(100)]
        public int Maximum { get { return Element.Maximum; } set { Element.Maximum = value; } }

        public override object BoundValue
        {
            get { return Value; }
            // Null or DBNull gives Minimum. Anything else goes through Convert.ToInt32 with the
            // invariant culture, so 42.6 gives 43 and the string 7 gives 7, while text that isn't
            // a number throws.
            set { Value = value == null || value is DBNull ? Minimum : Convert.ToInt32(value, CultureInfo.InvariantCulture); }
        }

        internal void OnValueChanged()
        {
            RaiseValueChanged();
        }
    }

    /// <summary>A one-line (or multiline) text editor.</summary>
    public class InputTextBox : InputComponent
    {
        /// <summary>
        /// The component's own flag; the element's effective ReadOnly also depends on the panel.
        /// </summary>
        bool _readOnly;

        internal override XInputElement CreateElement() { return new TextBoxInputElement(this); }

        TextBoxInputElement Element { get { return (TextBoxInputElement)XInputElement; } }

        public override string Text
        {
            get { return Element.EditorTextBox.Text; }
            // Writes through the element's SetText rather than setting the text box's Text
            // directly.
            set { Element.SetText(value ?? string.Empty); }
        }

        /// <summary>Gets the text box the component edits in.</summary>
        [Browsable(false)]
        public TextBox TextBox { get { return Element.EditorTextBox; } }

        [DefaultValue(false)]
        public bool Multiline
        {
            get { return TextBox.Multiline; }
            // Unlike the other TextBox settings, changing Multiline also marks the element dirty.
            set { TextBox.Multiline = value; Element.SetDirty(); }
        }

        [DefaultValue(false)]
        public bool AcceptsReturn { get { return TextBox.AcceptsReturn; } set { TextBox.AcceptsReturn = value; } }

        [DefaultValue(true)]
        public bool WordWrap { get { return TextBox.WordWrap; } set { TextBox.WordWrap = value; } }

        [DefaultValue(32767)]
        public int MaxLength { get { return TextBox.MaxLength; } set { TextBox.MaxLength = value; } }

        [DefaultValue(false)]
        public bool ReadOnly
        {
            get { return _readOnly; }
            // The effective state is recomputed at once, re-reading the panel's flag as well.
            set { _readOnly = value; OnPanelReadOnlyChanged(); }
        }

        /// <summary>Gets or sets where the text box sits in the component's height.</summary>
        [DefaultValue(InputContentAlignment.TopLeft)]
        public InputContentAlignment VerticalAlign { get; set; } = InputContentAlignment.TopLeft;

        [DefaultValue(HorizontalAlignment.Left)]
        public HorizontalAlignment TextAlign
        {
            get { return Element.TextAlignment; }
            set { Element.TextAlignment = value; }
        }

        internal override void OnPanelReadOnlyChanged()
        {
            // Read-only when either the component or the panel is, so clearing the component's
            // flag still leaves it read-only under a read-only panel.
            Element.ReadOnly = _readOnly || (InputPanel != null && InputPanel.ReadOnly);
        }
    }

    /// <summary>A text editor whose input follows a mask.</summary>
    public class InputMaskedTextBox : InputComponent
    {
        internal override XInputElement CreateElement() { return new MaskedTextBoxElement(this); }

        MaskedTextBoxElement Element { get { return (MaskedTextBoxElement)XInputElement; } }

        public override string Text
        {
            get { return Element.Editor.Text; }
            set { Element.SetText(value ?? string.Empty); }
        }

        [DefaultValue("")]
        public string Mask
        {
            get { return Element.Editor.Mask; }
            set { Element.Editor.Mask = value ?? string.Empty; }
        }

        public event EventHandler MaskChanged;
        public event EventHandler IsOverwriteModeChanged;
        public event MaskInputRejectedEventHandler MaskInputRejected;
        public event TypeValidationEventHandler TypeValidationCompleted;

        internal void RaiseMaskChanged(EventArgs e) { MaskChanged?.Invoke(this, e); }
        internal void RaiseIsOverwriteModeChanged(EventArgs e) { IsOverwriteModeChanged?.Invoke(this, e); }
        internal void RaiseMaskInputRejected(MaskInputRejectedEventArgs e) { MaskInputRejected?.Invoke(this, e); }
        internal void RaiseTypeValidationCompleted(TypeValidationEventArgs e) { TypeValidationCompleted?.Invoke(this, e); }

        internal override void OnPanelReadOnlyChanged()
        {
            // This editor has no flag of its own, so it follows the panel alone.
            Element.ReadOnly = InputPanel != null && InputPanel.ReadOnly;
        }
    }

    /// <summary>A number editor with a display format, a range and spin buttons.</summary>
    public class InputNumericBox : InputComponent
    {
        /// <summary>
        /// Records which ready format last set Format; any direct change to Format makes it Custom.
        /// </summary>
        InputNumberFormat _standardFormat = InputNumberFormat.Custom;

        public InputNumericBox()
        {
            // Builds the element's number format once, at construction.
            Element.RefreshFormat();
        }

        internal override XInputElement CreateElement() { return new NumericBoxEditor(this); }

        NumericBoxEditor Element { get { return (NumericBoxEditor)XInputElement; } }

        [DefaultValue(typeof(decimal), "0")]
        public decimal Value { get { return Element.Value; } set { Element.Value = value; } }

        [DefaultValue(true)]
        public bool ValueIsNull { get { return Element.IsNull; } set { Element.IsNull = value; } }

        [DefaultValue(typeof(decimal), "0")]
        public decimal Minimum { get { return Element.Minimum; } set { Element.Minimum = value; } }

        [DefaultValue(typeof(decimal), "100")]
        public decimal Maximum { get { return Element.Maximum; } set { Element.Maximum = value; } }

        [DefaultValue(typeof(decimal), "1")]
        public decimal Increment { get { return Element.Increment; } set { Element.Increment = value; } }

        /// <summary>Gets or sets the fraction digits shown (-1: the format's).</summary>
        [DefaultValue(-1)]
        public int DecimalPlaces { get { return Element.DecimalPlaces; } set { Element.DecimalPlaces = value; } }

        /// <summary>Gets or sets a .NET numeric format ("N2", "C", "#,##0.00" ...).</summary>
        [DefaultValue("")]
        public string Format
        {
            get { return Element.FormatString; }
            set { Element.FormatString = value; _standardFormat = InputNumberFormat.Custom; }
        }

        /// <summary>Gets or sets one of the ready formats (sets Format).</summary>
        [DefaultValue(InputNumberFormat.Custom)]
        public InputNumberFormat StandardFormat
        {
            get { return _standardFormat; }
            set
            {
                string f;
                // IntegerSigned, DoubleSigned, Currency and Percent map to D, G, C and P; any
                // other value keeps the current Format.
                switch (value)
                {
                    case InputNumberFormat.IntegerSigned: f = "D"; break;
                    case InputNumberFormat.DoubleSigned: f = "G"; break;
                    case InputNumberFormat.Currency: f = "C"; break;
                    case InputNumberFormat.Percent: f = "P"; break;
                    default: f = Format; break;
                }
                Format = f;
                // Must come after the Format assignment, because the Format setter resets the
                // field to Custom.
                _standardFormat = value;
            }
        }

        /// <summary>
        /// Forwarded as given, with no null-to-empty step as the other editors have.
        /// </summary>
        public override string Text { get { return Element.Text; } set { Element.Text = value; } }

        [DefaultValue(true)]
        public bool ShowUpDownButtons { get { return Element.SpinVisible; } set { Element.SpinVisible = value; } }

        [DefaultValue(false)]
        public bool ReadOnly
        {
            get { return _readOnly; }
            set { _readOnly = value; OnPanelReadOnlyChanged(); }
        }
        bool _readOnly;

        public event EventHandler<SpinButtonClickEventArgs> SpinButtonClick;
        public event EventHandler<PrepareNumberFormatEventArgs> PrepareNumberFormat;

        public override object BoundValue
        {
            // The null state reads as DBNull for data binding, not as Value.
            get { return ValueIsNull ? (object)DBNull.Value : Value; }
            set
            {
                // Other values go through Convert.ToDecimal with the current culture, so under
                // en-US the string 1,234.5 gives 1234.5; text that isn't a number throws.
                if (value == null || value is DBNull) ValueIsNull = true;
                else Value = Convert.ToDecimal(value, CultureInfo.CurrentCulture);
            }
        }

        internal void RaiseOnSpinButtonClick(SpinButtonClickEventArgs e)
        {
            SpinButtonClick?.Invoke(this, e);
        }

        /// <summary>The number format was rebuilt: handlers may adjust it.</summary>
        internal void CompleteFormatting()
        {
            // Handlers receive the element's NumberFormatInfo.
            PrepareNumberFormat?.Invoke(this, new PrepareNumberFormatEventArgs(Element.NumberFormatInfo));
        }

        internal override void OnPanelReadOnlyChanged()
        {
            Element.ReadOnly = _readOnly || (InputPanel != null && InputPanel.ReadOnly);
        }
    }

    /// <summary>A date editor edited field by field, with a calendar drop-down.</summary>
    public class InputDatePicker : InputComponent
    {
        InputDateFormat _standardFormat = InputDateFormat.ShortDate;

        public InputDatePicker()
        {
            PickerElement.RefreshFormat();
        }

        internal override XInputElement CreateElement() { return new DatePickerPanel(this); }

        internal DatePickerPanel PickerElement { get { return (DatePickerPanel)XInputElement; } }

        /// <summary>Gets or sets the date (with the time of a time picker bound to the same field).</summary>
        public DateTime Value
        {
            get { return PickerElement.SelectedDateTime; }
            set { PickerElement.SelectedDateTime = value; }
        }

        [DefaultValue(false)]
        public bool ValueIsNull { get { return PickerElement.HasDate; } set { PickerElement.HasDate = value; } }

        /// <summary>Gets or sets a .NET date format ("d", "D", "yyyy-MM-dd" ...).</summary>
        [DefaultValue("")]
        public string Format
        {
            get { return PickerElement.FormatString; }
            set { PickerElement.FormatString = value; _standardFormat = InputDateFormat.Custom; }
        }

        [DefaultValue(InputDateFormat.ShortDate)]
        public InputDateFormat StandardFormat
        {
            get { return _standardFormat; }
            set
            {
                // LongDate and ShortDate map to D and d; other values keep the current Format. The
                // field is set afterwards, because the Format setter marks it Custom.
                Format = value == InputDateFormat.LongDate ? "D" : value == InputDateFormat.ShortDate ? "d" : Format;
                _standardFormat = value;
            }
        }

        [DefaultValue(false)]
        public bool ReadOnly
        {
            get { return _readOnly; }
            set { _readOnly = value; OnPanelReadOnlyChanged(); }
        }
        bool _readOnly;

        public event EventHandler<PrepareDateTimeFormatEventArgs> PrepareDateTimeFormat;

        public override object BoundValue
        {
            // The null state reads as DBNull.
            get { return ValueIsNull ? (object)DBNull.Value : Value; }
            set
            {
                // Only a DateTime sets a date; null, DBNull and a date string all set the null
                // state.
                if (value is DateTime d) Value = d;
                else ValueIsNull = true;
            }
        }

        internal void CompleteFormatting()
        {
            PrepareDateTimeFormat?.Invoke(this, new PrepareDateTimeFormatEventArgs(PickerElement.FormatInfo));
        }

        internal void CloseDropDown()
        {
            // Passes true to the element's CloseDropDown, as InputMenu does after an item click.
            PickerElement.CloseDropDown(true);
        }

        internal override void OnPanelReadOnlyChanged()
        {
            PickerElement.ReadOnly = _readOnly || (InputPanel != null && InputPanel.ReadOnly);
        }
    }

    /// <summary>A time editor edited field by field, with spin buttons.</summary>
    public class InputTimePicker : InputComponent
    {
        InputTimeFormat _standardFormat = InputTimeFormat.ShortTime;

        public InputTimePicker()
        {
            PickerElement.RefreshFormat();
        }

        internal override XInputElement CreateElement() { return new TimePickerElement(this); }

        internal TimePickerElement PickerElement { get { return (TimePickerElement)XInputElement; } }

        /// <summary>Gets or sets the time of day.</summary>
        public TimeSpan Value
        {
            get { return PickerElement.TimeOfDay; }
            // The span is added to 1 January of year 1, so 13:30 gives that day at 13:30. A span
            // of one day and two hours lands on 2 January at 02:00, whose time of day reads back
            // as 02:00.
            set { PickerElement.Time = new DateTime(1, 1, 1).Add(value); }
        }

        [DefaultValue(false)]
        public bool ValueIsNull { get { return PickerElement.IsNullValue; } set { PickerElement.IsNullValue = value; } }

        /// <summary>Gets or sets a .NET time format ("t", "T", "HH:mm" ...).</summary>
        [DefaultValue("")]
        public string Format
        {
            get { return PickerElement.Format; }
            set { PickerElement.Format = value; _standardFormat = InputTimeFormat.Custom; }
        }

        [DefaultValue(InputTimeFormat.ShortTime)]
        public InputTimeFormat StandardFormat
        {
            get { return _standardFormat; }
            set
            {
                // ShortTime, LongTime and ShortHourAndMinute map to t, T and HH:mm; other values
                // leave Format as it is. The field is set after the switch, because the Format
                // setter marks it Custom.
                switch (value)
                {
                    case InputTimeFormat.ShortTime: Format = "t"; break;
                    case InputTimeFormat.LongTime: Format = "T"; break;
                    case InputTimeFormat.ShortHourAndMinute: Format = "HH:mm"; break;
                }
                _standardFormat = value;
            }
        }

        [DefaultValue(true)]
        public bool ShowUpDownButtons { get { return PickerElement.SpinVisible; } set { PickerElement.SpinVisible = value; } }

        [DefaultValue(false)]
        public bool ReadOnly
        {
            get { return _readOnly; }
            set { _readOnly = value; OnPanelReadOnlyChanged(); }
        }
        bool _readOnly;

        public event EventHandler<SpinButtonClickEventArgs> SpinButtonClick;
        public event EventHandler<PrepareDateTimeFormatEventArgs> PrepareDateTimeFormat;

        public override object BoundValue
        {
            // Reads back the element's full DateTime, not a TimeSpan.
            get { return ValueIsNull ? (object)DBNull.Value : PickerElement.Time; }
            set
            {
                // A DateTime is stored whole and a TimeSpan goes through Value; anything else,
                // null and DBNull included, sets the null state.
                if (value is DateTime d) PickerElement.Time = d;
                else if (value is TimeSpan t) Value = t;
                else ValueIsNull = true;
            }
        }

        internal void OnSpinButtonClick(SpinButtonClickEventArgs e)
        {
            SpinButtonClick?.Invoke(this, e);
        }

        internal void CompleteFormatting()
        {
            PrepareDateTimeFormat?.Invoke(this, new PrepareDateTimeFormatEventArgs(PickerElement.DateTimeFormat));
        }

        internal override void OnPanelReadOnlyChanged()
        {
            PickerElement.ReadOnly = _readOnly || (InputPanel != null && InputPanel.ReadOnly);
        }
    }

    /// <summary>A box whose value is chosen from a drop-down list of options.</summary>
    public class InputComboBox : InputMenu
    {
        /// <summary>
        /// -1 means no option is chosen.
        /// </summary>
        int _selectedIndex = -1;

        internal override XInputElement CreateElement() { return new XInputComboBox(this); }

        internal XInputComboBox ComboElement { get { return (XInputComboBox)XInputElement; } }

        internal override InputComponentCollection CreateItems() { return new InputComboBoxItemCollection(this); }

        /// <summary>Gets the options of the drop-down.</summary>
        public new InputComboBoxItemCollection Items { get { return (InputComboBoxItemCollection)base.Items; } }

        [DefaultValue(InputComboBoxStyle.DropDown)]
        public InputComboBoxStyle DropDownStyle { get; set; }

        /// <summary>Gets or sets the index of the chosen option (-1: none).</summary>
        [DefaultValue(-1)]
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                // Accepts -1 through Items.Count - 1; with three options, 3 throws.
                if (value < -1 || value >= Items.Count) throw new ArgumentOutOfRangeException(nameof(value));
                // Setting the same index again raises nothing.
                if (value == _selectedIndex) return;
                _selectedIndex = value;
                // The text shows the chosen option's text, or is cleared for -1, before any
                // handler runs.
                ComboElement.Text = value < 0 ? string.Empty : Items[value].Text;
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
                RaiseValueChanged();
            }
        }

        /// <summary>
        /// Raised only when the index actually changes, whether by code, binding or an item click.
        /// </summary>
        public event EventHandler SelectedIndexChanged;

        public override object BoundValue
        {
            get { return Text; }
            set
            {
                // Null and DBNull search for empty text; other values become strings in the
                // current culture.
                string s = value == null || value is DBNull ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture);
                int i = 0;
                while (i < Items.Count && Items[i].Text != s) i++;
                SelectedIndex = i < Items.Count ? i : -1;
            }
        }

        internal override void OnItemClick(InputComponent item)
        {
            // Commits only when the click changes the selection, then lets InputMenu close the
            // drop-down unless NoHideOnItemClick is set.
            int i = Items.IndexOf(item);
            if (i >= 0 && i != SelectedIndex)
            {
                SelectedIndex = i;
                RaiseEditCommitted();
            }
            base.OnItemClick(item);
        }
    }

    /// <summary>The options of a combo box.</summary>
    public class InputComboBoxItemCollection : InputComponentCollection
    {
        /// <summary>
        /// The constructor is internal; a combo box creates this collection through CreateItems.
        /// </summary>
        internal InputComboBoxItemCollection(InputComboBox owner) : base(null, owner)
        {
        }
    }

    /// <summary>An option of a combo box.</summary>
    public class InputOption : InputComponent
    {
        public InputOption()
        {
        }

        public InputOption(string text)
        {
            // The Text setter stores null as empty text.
            Text = text;
        }

        internal override XInputElement CreateElement() { return new ComboOptionElement(this); }

        public override string Text
        {
            get { return ((ComboOptionElement)XInputElement).DisplayText; }
            set { ((ComboOptionElement)XInputElement).DisplayText = value ?? string.Empty; }
        }
    }
}
