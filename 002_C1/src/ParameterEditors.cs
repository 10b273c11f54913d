using System;
using System.Windows.Forms;
using System.Globalization;
using System.Collections.Generic;

using C1.Win.Document;
using System.Text;
using C1.Win.InputPanel;
using C1.Win.FlexViewer;

/// <summary>
/// Multi-value editor: one parameter value per line, typed by the parameter's DataType and stored
/// as an object array.
/// </summary>
internal class MultilineTextEditor:ParameterEditor
{
	private C1.Win.InputPanel.InputTextBox input;

	// create controls
	internal override void AddComponents(C1.Win.InputPanel.InputComponentCollection inputComponents)
	{
		this.input = new C1.Win.InputPanel.InputTextBox();
		this.input.Multiline = true;
		this.input.AcceptsReturn = true;
		this.input.WordWrap = false;
		this.input.TextBox.ScrollBars = ScrollBars.Vertical;
		this.input.VerticalAlign = C1.Win.InputPanel.InputContentAlignment.TopLeft;
		this.input.ChangeCommitted += (sender,e) => OnValueChanged();
		inputComponents.Add(this.input);
		this.OnRefreshed();
	}

	// adjust heights of components
	internal override void OnRefreshed()
	{
		// Height fits four text lines plus 9 pixels of border; the line height is rounded up, so
		// 15.2 px gives 16*4+9 = 73.
		this.input.Height = ((int)(this.Panel.Font.GetHeight(ScreenMetrics.ScaleFactor * 96f) + 0.99f)) * 4 + 9;
	}

	// adjust sizes of controls
	internal override void ApplyWidth(int width)
	{
		this.input.Width = width;
	}

	// get parameter value to display it within the control
	internal override void RefreshOptions()
	{
		bool valueIsSet = false;
		object val = NormalizeValue(Definition.Value);

		if (val != null) 
		{
			object[] arr = val as object[];
			// A single value is wrapped so scalars and arrays share the same formatting loop.
			if (arr == null) arr = new object[]{ val };
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < arr.Length; i++)
			{
				string s = FormatParameterValue(arr[i]);
				// Null and DBNull entries are skipped instead of producing blank lines.
				if (s != null) 
				{
					if (sb.Length > 0) { sb.Append(Environment.NewLine); }
					sb.Append(s);
				}
			}
			this.input.Text = sb.ToString();
			valueIsSet = true;
		}
		// Runs when the normalized value is null, so no text from an earlier value stays visible.
		if (!valueIsSet) this.input.Text = string.Empty;
	}

	// parameter value is chenged by editing the control
	internal override void ReadControlValue()
	{
		if (string.IsNullOrEmpty(this.input.Text))
			Definition.Value = null;
		else
		{
			List<object> values = new List<object>();
			// Blank lines parse to null and are dropped, so the stored array may be shorter than
			// the line count and is empty for whitespace-free blank text.
			foreach (string s in this.input.TextBox.Lines)
			{
				object value;
				ParseParameterValue(s, out value);
				if (value != null) values.Add(value);
			}
			Definition.Value = values.ToArray();
		}
	}

	// returns true if the 'value' contains something
	internal override bool HasValue()
	{
		return !string.IsNullOrEmpty(this.input.Text);
	}

	// checks user input values
	internal override bool Validate(ref string err)
	{
		// Returning true with err set marks the input as incomplete rather than invalid; only a
		// parse failure returns false.
		if (!Definition.Nullable && string.IsNullOrEmpty(this.input.Text))
		{
			// incomplete
			err = Pane.ParameterStrings.ValueNotSpecified;
			return true;
		}

		object value;
		// Any one line that fails to parse rejects the whole input, and err holds that line's
		// message.
		foreach (string s in this.input.TextBox.Lines)
		{
			err = ParseParameterValue(s, out value);
			if (err != null) { return false; }
		}
		// completed
		return true;
	}

	// set focus to the control
	internal override void FocusEditor()
	{
		this.input.Focus();
	}

	private string FormatParameterValue(object val)
	{
		if (val == null || val is System.DBNull) return null;
		if (val is string) return (string)val;

		// Uses the UI culture so formatting matches ParseParameterValue, which parses with the
		// same culture.
		CultureInfo ci = CultureInfo.CurrentUICulture;

		if (val is Int32) return ((Int32)val).ToString(ci);
		if (val is Double) return ((Double)val).ToString(ci);
		if (val is Int64) return ((Int64)val).ToString(ci);
		if (val is Decimal) return ((Decimal)val).ToString(ci);
		if (val is Single) return ((Single)val).ToString(ci);
		if (val is SByte) return ((SByte)val).ToString(ci);
		if (val is Byte) return ((Byte)val).ToString(ci);
		if (val is Int16) return ((Int16)val).ToString(ci);
		if (val is UInt16) return ((UInt16)val).ToString(ci);
		if (val is UInt32) return ((UInt32)val).ToString(ci);
		if (val is UInt64) return ((UInt64)val).ToString(ci);
		// The "G" pattern round-trips through DateTime.TryParse with the same culture.
		if (val is DateTime) return ((DateTime)val).ToString("G", ci); // general (string) format
		// Booleans show the same labels that ParseParameterValue accepts back, compared
		// case-insensitively.
		if (val is Boolean) return ((bool)val) ? Pane.ParameterStrings.TrueLabel : Pane.ParameterStrings.FalseLabel;

		return val.ToString();
	}

	private string ParseParameterValue(string value, out object parsed)
	{
		parsed = null;

		// An empty line is not an error and yields no value.
		if (string.IsNullOrEmpty(value)) return null;
		ParameterType type = this.ParameterModel.DataType;

		switch (type) {
			case ParameterType.Boolean:
				if (string.Compare(value, Pane.ParameterStrings.TrueLabel, true) == 0) { parsed = true; return null; }
				if (string.Compare(value, Pane.ParameterStrings.FalseLabel, true) == 0) { parsed = false; return null; }
				break;

			case ParameterType.DateTime:
			case ParameterType.Date:
			case ParameterType.Time:
				DateTime dt;
				if (DateTime.TryParse(value, CultureInfo.CurrentUICulture, DateTimeStyles.None, out dt)) { parsed = dt; return null; }
				break;

			case ParameterType.Float:
				double d;
				if (ParseDouble(value, out d)) { parsed = d; return null; }
				break;

			case ParameterType.Integer:
				int i;
				if (int.TryParse(value, out i)) { parsed = i; return null; }
				break;

			case ParameterType.String:
				parsed = value; // any string is valid here
				return null;
		}
		
		// Reached for any unparsable text and for data types without a case above.
		return String.Format(Pane.ParameterStrings.InvalidValueFmt, value, this.ParameterModel.DataType);
	}

	bool ParseDouble(string s, out double result)
	{
		// The UI culture is tried first without group separators, so a point is not taken for one;
		// invariant culture is the fallback, so "1.5" is still accepted where the UI culture uses a
		// comma separator. Grouped UI culture text such as "1.000,5" is tried last.
		if (double.TryParse(s, NumberStyles.Any & ~NumberStyles.AllowThousands, CultureInfo.CurrentUICulture, out result)) return true;
		return double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out result)
			|| double.TryParse(s, NumberStyles.Any, CultureInfo.CurrentUICulture, out result);
	}
}

/// <summary>
/// Yes/no editor made of two radio buttons that share the parameter name as their group.
/// </summary>
internal class BooleanRadioEditor:ParameterEditor
{
	private C1.Win.InputPanel.InputRadioButton btnT;
	private C1.Win.InputPanel.InputRadioButton btnF;

	internal override bool SupportsNull { get { return true; } }

	// create controls
	internal override void AddComponents(C1.Win.InputPanel.InputComponentCollection inputComponents)
	{
		this.btnT = new C1.Win.InputPanel.InputRadioButton();
		this.btnT.Text = Pane.ParameterStrings.TrueLabel;
		// No break after the true button keeps both choices on one row.
		this.btnT.Break = BreakType.None;
		this.btnT.GroupName = Definition.Name;
		this.btnT.Click += (sender, e) => OnValueChanged();
		inputComponents.Add(this.btnT);
		this.btnF = new C1.Win.InputPanel.InputRadioButton();
		this.btnF.Text = Pane.ParameterStrings.FalseLabel;
		this.btnF.GroupName = Definition.Name;
		this.btnF.Click += (sender, e) => OnValueChanged();
		inputComponents.Add(this.btnF);
		base.ShowSeparator = true;
	}

	// adjust sizes of controls
	internal override void ApplyWidth(int width)
	{
	}

	// get parameter value to display it within the control
	internal override void RefreshOptions()
	{
		bool valueIsSet = false;
		if (!ValueCleared && Definition.Value is bool){
			if (((bool)Definition.Value)) this.btnT.Checked = true; else this.btnF.Checked = true;
			valueIsSet = true;
		}
		if (!valueIsSet)
		{
			// With no boolean value, false is shown and committed unless the user cleared the
			// value, so the parameter never stays unset by default.
			this.btnF.Checked = true;
			if (!ValueCleared) CommitControlValue();
		}
	}

	// parameter value is chenged by editing the control
	internal override void ReadControlValue()
	{
		// If neither button is checked, the stored value is left unchanged.
		if (this.btnT.Checked) Definition.Value = true; else if (this.btnF.Checked) Definition.Value = false;
	}

	// returns true if the 'value' contains something
	internal override bool HasValue()
	{
		// One button is always checked after RefreshOptions, so there is always a value.
		return true;
	}

	// checks user input values
	internal override bool Validate(ref string err)
	{
		return true;
	}

	// disables the 'value' GUI
	internal override void SetControlEnabled(bool enable)
	{
		this.btnT.Enabled = enable;
		this.btnF.Enabled = enable;
	}

	// set focus to the control
	internal override void FocusEditor()
	{
		if (this.btnT.Checked) this.btnT.Focus(); else if (this.btnF.Checked) this.btnF.Focus();
	}
}

/// <summary>
/// Date-only editor; the time of day of the incoming value is kept aside and added back on read.
/// </summary>
internal class DateEditor:ParameterEditor
{
	private C1.Win.InputPanel.InputDatePicker date;
	private TimeSpan chooseTime;

	// create controls
	internal override void AddComponents(C1.Win.InputPanel.InputComponentCollection inputComponents)
	{
		this.date = new C1.Win.InputPanel.InputDatePicker();
		this.date.StandardFormat = InputDateFormat.ShortDate;
		this.date.ChangeCommitted += (sender, e) => OnValueChanged();
		inputComponents.Add(this.date);
	}

	// adjust sizes of controls
	internal override void ApplyWidth(int width)
	{
		this.date.Width = width;
	}

	// get parameter value to display it within the control
	internal override void RefreshOptions()
	{
		bool valueIsSet = false;
		if (Definition.Value is System.DateTime) {
			DateTime val = (DateTime)Definition.Value;
			this.date.Value = val.Date;
			// Without this, reading the control back would drop the original time part.
			chooseTime = val.TimeOfDay;
			valueIsSet = true;
		}	
		if (!valueIsSet)
		{
			this.date.ValueIsNull = true;
			// A zero TimeSpan means a newly picked date is stored at midnight.
			chooseTime = new TimeSpan();
		}
	}

	// parameter value is chenged by editing the control
	internal override void ReadControlValue()
	{
		if (!this.date.ValueIsNull) 
		{
			Definition.Value = this.date.Value.Date.Add(chooseTime);
		}
		else
			Definition.Value = null;
	}

	// returns true if the 'value' contains something
	internal override bool HasValue()
	{
		return !this.date.ValueIsNull;
	}

	// checks user input values
	internal override bool Validate(ref string err)
	{
		// A missing required value sets err but returns true, marking the input incomplete rather
		// than invalid.
		if (!Definition.Nullable && this.date.ValueIsNull) err = Pane.ParameterStrings.ValueNotSpecified;
		return true;
	}

	// set focus to the control
	internal override void FocusEditor()
	{
		this.date.Focus();
	}
}

internal class DateTimeEditor:ParameterEditor
{
	private const int DateEditorMinWidth = 100;
	private const int TimeEditorWidth = 96;

	private C1.Win.InputPanel.InputDatePicker date;
	private C1.Win.InputPanel.InputTimePicker time;

	// create controls
	internal override void AddComponents(C1.Win.InputPanel.InputComponentCollection inputComponents)
	{
		this.date = new C1.Win.InputPanel.InputDatePicker();
		this.date.StandardFormat = InputDateFormat.ShortDate;
		this.date.ChangeCommitted += (sender, e) => OnValueChanged();
		this.date.Break = BreakType.None;
		inputComponents.Add(this.date);
		this.time = new C1.Win.InputPanel.InputTimePicker();
		this.time.StandardFormat = InputTimeFormat.ShortHourAndMinute;
		this.time.ChangeCommitted += (sender, e) => OnValueChanged();
		inputComponents.Add(this.time);
	}

	// adjust sizes of controls
	internal override void ApplyWidth(int width)
	{
		// The date picker takes the width left after the spacing and the fixed-width time picker,
		// but never less than 100; with width 300 and spacing 4 that gives 300-4-96 = 200.
		this.date.Width = Math.Max(DateEditorMinWidth, width - base.Panel.ChildSpacing.Width - TimeEditorWidth);
		this.time.Width = TimeEditorWidth;
	}

	// get parameter value to display it within the control
	internal override void RefreshOptions()
	{
		bool valueIsSet = false;
		if (Definition.Value is System.DateTime) {
			DateTime val = (DateTime)Definition.Value;
			this.date.Value = val.Date;
			this.time.Value = val.TimeOfDay;
			valueIsSet = true;
		}
		if (!valueIsSet)
		{
			this.date.ValueIsNull = true;
			this.time.ValueIsNull = true;
		}
	}

	// parameter value is changed by editing the control
	internal override void ReadControlValue()
	{
		if (!this.date.ValueIsNull) 
		{
			DateTime value = this.date.Value.Date;
			// A date without a time is stored at midnight; a time without a date stores null.
			if (!this.time.ValueIsNull)
				value = value.Add(this.time.Value);
			
			Definition.Value = value;
		}
		else
			Definition.Value = null;
	}

	// returns true if the 'value' contains something
	internal override bool HasValue()
	{
		return !this.date.ValueIsNull;
	}

	// checks user input values
	internal override bool Validate(ref string err)
	{
		if (!Definition.Nullable && this.date.ValueIsNull) err = Pane.ParameterStrings.ValueNotSpecified;
		return true;
	}

	// set focus to the control
	internal override void FocusEditor()
	{
		this.date.Focus();
	}
}

/// <summary>
/// The stored value is always a double, whatever numeric type it arrived as.
/// </summary>
internal class DoubleEditor:ParameterEditor
{
	private C1.Win.InputPanel.InputNumericBox number;

	// create controls
	internal override void AddComponents(C1.Win.InputPanel.InputComponentCollection inputComponents)
	{
		this.number = new C1.Win.InputPanel.InputNumericBox();
		this.number.StandardFormat = InputNumberFormat.DoubleSigned;
		// The box takes the full decimal range, so any double in that range can be shown.
		this.number.Minimum = Decimal.MinValue;
		this.number.Maximum = Decimal.MaxValue;
		this.number.ChangeCommitted += (sender, e) => OnValueChanged();
		inputComponents.Add(this.number);
	}

	// adjust sizes of controls
	internal override void ApplyWidth(int width)
	{
		this.number.Width = width;
	}

	// get parameter value to display it within the control
	internal override void RefreshOptions()
	{
		bool valueIsSet = true;
		if (Definition.Value is double)
			this.number.Value = System.Convert.ToDecimal((double)Definition.Value);
		else if (Definition.Value is float) 
			this.number.Value = System.Convert.ToDecimal((float)Definition.Value);
		else if (Definition.Value is decimal) 
			this.number.Value = (decimal)Definition.Value;
		else if (Definition.Value is int) 
			this.number.Value = (int)Definition.Value;
		else if (Definition.Value is long) 
			this.number.Value = (long)Definition.Value;
		else
			valueIsSet = false;

		if (!valueIsSet)
		{
			this.number.ValueIsNull = true;
		}
	}

	// parameter value is changed by editing the control
	internal override void ReadControlValue()
	{
		if (!this.number.ValueIsNull) 
			Definition.Value = System.Convert.ToDouble(this.number.Value);
		else
			Definition.Value = null;
	}

	// returns true if the 'value' contains something
	internal override bool HasValue()
	{
		return !this.number.ValueIsNull;
	}

	// checks user input values
	internal override bool Validate(ref string err)
	{
		if (!Definition.Nullable && this.number.ValueIsNull) err = Pane.ParameterStrings.ValueNotSpecified;
		return true;
	}

	// set focus to the control
	internal override void FocusEditor()
	{
		this.number.Focus();
	}
}

/// <summary>
/// The stored value is always an Int32.
/// </summary>
internal class IntegerEditor:ParameterEditor
{
	private C1.Win.InputPanel.InputNumericBox number;

	// create controls
	internal override void AddComponents(C1.Win.InputPanel.InputComponentCollection inputComponents)
	{
		this.number = new C1.Win.InputPanel.InputNumericBox();
		this.number.StandardFormat = InputNumberFormat.IntegerSigned;
		// Limiting the box to the Int32 range keeps Convert.ToInt32 in ReadControlValue from
		// overflowing.
		this.number.Minimum = Int32.MinValue;
		this.number.Maximum = Int32.MaxValue;
		this.number.ChangeCommitted += (sender, e) => OnValueChanged();
		inputComponents.Add(this.number);
	}

	// adjust sizes of controls
	internal override void ApplyWidth(int width)
	{
		this.number.Width = width;
	}

	// get parameter value to display it within the control
	internal override void RefreshOptions()
	{
		bool valueIsSet = true;
		if (Definition.Value is int)
			this.number.Value = (int)Definition.Value;
		else if (Definition.Value is long) 
			this.number.Value = (long)Definition.Value;
		else if (Definition.Value is uint) 
			this.number.Value = (uint)Definition.Value;
		else if (Definition.Value is ulong) 
			this.number.Value = (ulong)Definition.Value;
		else if (Definition.Value is short) 
			this.number.Value = (short)Definition.Value;
		else if (Definition.Value is ushort) 
			this.number.Value = (ushort)Definition.Value;
		else if (Definition.Value is byte) 
			this.number.Value = (byte)Definition.Value;
		else if (Definition.Value is sbyte) 
			this.number.Value = (sbyte)Definition.Value;
		else
			valueIsSet = false;

		if (!valueIsSet)
		{
			this.number.ValueIsNull = true;
		}
	}

	// parameter value is changed by editing the control
	internal override void ReadControlValue()
	{
		if (!this.number.ValueIsNull) 
			Definition.Value = System.Convert.ToInt32(this.number.Value);
		else
			Definition.Value = null;
	}

	// returns true if the 'value' contains something
	internal override bool HasValue()
	{
		return !this.number.ValueIsNull;
	}

	// checks user input values
	internal override bool Validate(ref string err)
	{
		if (!Definition.Nullable && this.number.ValueIsNull) err = Pane.ParameterStrings.ValueNotSpecified;
		return true;
	}

	// set focus to the control
	internal override void FocusEditor()
	{
		this.number.Focus();
	}
}

/// <summary>
/// When AllowBlank is set, an empty string is a valid value distinct from null.
/// </summary>
internal class TextEditor:ParameterEditor
{
	private C1.Win.InputPanel.InputTextBox input;

	internal override bool SupportsNull { get { return Definition.AllowBlank; } }

	// create controls
	internal override void AddComponents(C1.Win.InputPanel.InputComponentCollection inputComponents)
	{
		this.input = new C1.Win.InputPanel.InputTextBox();
		int maxLength = ParameterModel.MaxLength;
		// A MaxLength of zero or less means no model limit; 32767 is used instead.
		if (maxLength <= 0) maxLength = 32767;
		this.input.MaxLength = maxLength;
		this.input.ChangeCommitted += (sender, e) => OnValueChanged();
		inputComponents.Add(this.input);
	}

	// adjust sizes of controls
	internal override void ApplyWidth(int width)
	{
		this.input.Width = width;
	}

	// get parameter value to display it within the control
	internal override void RefreshOptions()
	{
		bool valueIsSet = false;
		// A cleared value is shown as empty only when blanks are allowed; otherwise the stored
		// string is still shown.
		if (!Definition.AllowBlank || !ValueCleared)
		{
			if (Definition.Value is string)
			{
				this.input.Text = (string)Definition.Value;
				valueIsSet = true;
			}
		}
		if (!valueIsSet)
		{
			this.input.Text = string.Empty;
			// With blanks allowed and nothing cleared, the empty string is committed so the
			// parameter holds "" rather than null.
			if (Definition.AllowBlank && !ValueCleared) CommitControlValue();
		}
	}

	// parameter value is chenged by editing the control
	internal override void ReadControlValue()
	{
		string s = this.input.Text;
		// Empty text becomes null unless blanks are allowed, in which case "" is stored.
		Definition.Value = Definition.AllowBlank || !String.IsNullOrEmpty(s) ? s : null;
	}

	// returns true if the 'value' contains something
	internal override bool HasValue()
	{
		return Definition.AllowBlank || !string.IsNullOrEmpty(this.input.Text);
	}

	// checks user input values
	internal override bool Validate(ref string err)
	{
		if (!Definition.AllowBlank && !Definition.Nullable && string.IsNullOrEmpty(this.input.Text))
		{
			// incomplete
			err = Pane.ParameterStrings.ValueNotSpecified;
		}
		return true;
	}

	// disables the 'value' GUI
	internal override void SetControlEnabled(bool enable)
	{
		this.input.Enabled = enable;
	}

	// set focus to the control
	internal override void FocusEditor()
	{
		this.input.Focus();
	}
}

/// <summary>
/// Time-only editor; the date part of the incoming value is kept and combined with the picked time.
/// </summary>
internal class TimeEditor:ParameterEditor
{
	private C1.Win.InputPanel.InputTimePicker time;
	private DateTime day;

	// create controls
	internal override void AddComponents(C1.Win.InputPanel.InputComponentCollection inputComponents)
	{
		this.time = new C1.Win.InputPanel.InputTimePicker();
		this.time.StandardFormat = InputTimeFormat.ShortHourAndMinute;
		this.time.ChangeCommitted += (sender, e) => OnValueChanged();
		inputComponents.Add(this.time);
	}

	// adjust sizes of controls
	internal override void ApplyWidth(int width)
	{
		this.time.Width = width;
	}

	// get parameter value to display it within the control
	internal override void RefreshOptions()
	{
		bool valueIsSet = false;
		if (Definition.Value is System.DateTime){
			day = (System.DateTime)Definition.Value;
			this.time.Value = day.TimeOfDay;
			valueIsSet = true;
		}
		if (!valueIsSet)
		{
			this.time.ValueIsNull = true;
			// With no incoming value, a newly picked time is stored on today's date.
			day = DateTime.Today;
		}
	}

	// parameter value is chenged by editing the control
	internal override void ReadControlValue()
	{
		if (!this.time.ValueIsNull) 
		{
			Definition.Value = day.Date.Add(this.time.Value);
		}
		else
			Definition.Value = null;
	}

	// returns true if the 'value' contains something
	internal override bool HasValue()
	{
		return !this.time.ValueIsNull;
	}

	// checks user input values
	internal override bool Validate(ref string err)
	{
		if (!Definition.Nullable && this.time.ValueIsNull) err = Pane.ParameterStrings.ValueNotSpecified;
		return true;
	}

	// set focus to the control
	internal override void FocusEditor()
	{
		this.time.Focus();
	}
}
