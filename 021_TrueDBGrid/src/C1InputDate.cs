using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using System.Collections.Generic;

[EditorBrowsable(EditorBrowsableState.Never)]
internal class C1InputDate : DateTimePicker {
	internal int MOUSE_DOWN_POSX = -1;
	internal int MOUSE_DOWN_POSY = -1;
	internal DateTime _dateInitialized;
	internal bool _isOnAddNewRow;
	DateTime dtCurrentValue;
	internal static Dictionary<string, string> equivalences;
	
	internal C1InputDate():base() {
		MOUSE_DOWN_POSY=MOUSE_DOWN_POSX = -1;
		System.Globalization.DateTimeFormatInfo dtf = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat;
		// The table is built once and shared by every instance, so it keeps the patterns of the
		// culture current at the first construction.
		if (equivalences == null)
			equivalences = new Dictionary<string, string>
					   {
						   { "Short Date", dtf.ShortDatePattern },
						   {"d", dtf.ShortDatePattern},
						   {"Long Date", dtf.LongDatePattern },
						   {"D", dtf.LongDatePattern },
						   {"Short Time", dtf.ShortTimePattern },
						   {"t", dtf.ShortTimePattern },
						   {"Long Time", dtf.LongTimePattern },
						   {"T", dtf.LongTimePattern },
						   {"General Date", dtf.LongDatePattern + " " + dtf.ShortTimePattern },
						   {"f", dtf.LongDatePattern + " " + dtf.ShortTimePattern },
						   {"F", dtf.FullDateTimePattern },
						   {"g", dtf.ShortDatePattern + " " + dtf.ShortTimePattern },
						   {"G", dtf.ShortDatePattern + " " + dtf.LongTimePattern },
						   {"M", dtf.MonthDayPattern },
						   {"R", dtf.RFC1123Pattern },
						   {"s", dtf.SortableDateTimePattern },
						   {"u", dtf.UniversalSortableDateTimePattern },
						   {"U", dtf.FullDateTimePattern}
					   };
	}

	public void C1EditorInitialize (object value, System.Collections.IDictionary atts)
	{
		// options
		ShowUpDown = false;
		ShowCheckBox = false;
		this.CalendarTitleBackColor = (Color)CellEditor.Get(atts,"HighLightBackColor",CalendarTitleBackColor);
		this.CalendarTitleForeColor = (Color)CellEditor.Get(atts,"HighLightForeColor",CalendarTitleForeColor);
		this.Font = (Font)CellEditor.Get(atts,"Font",Parent.Font);
		this.CalendarMonthBackground = (Color)CellEditor.Get(atts,"BackColor",Parent.BackColor);
		this.CalendarForeColor = (Color)CellEditor.Get(atts,"ForeColor",Parent.ForeColor);
		this.CalendarFont = FitCalendarFont(this.Font);
		this.CalendarTrailingForeColor = this.CalendarForeColor;

		// A null database value is treated like the add-new row, so closing the dropdown without a
		// change still reports a text change.
		_isOnAddNewRow=(bool)CellEditor.Get(atts,"OnAddNewRow",false)
			|| value == DBNull.Value;

		// set format. 
		// Support .NET & DataDynamics extended formats.
		Format = DateTimePickerFormat.Short;
		string format=(string)CellEditor.Get(atts,"Format",null);

		if(format!=null) 
		{
			// Names such as "Short Date" and single-letter .NET specifiers become culture
			// patterns, and any other string is used as the custom format directly.
			if(equivalences.ContainsKey(format)) format=equivalences[format];
			
			Format=DateTimePickerFormat.Custom;
			CustomFormat=format;

			if(IsTimeFormat(format))    
				ShowUpDown=true;	//setting value can only be done after loading control, 
									// so the ShowUpDown will be set after the control's load
		}
		_dateInitialized = DateTime.MinValue;
		
		// set value
		if(value is DateTime)
		{
			DateTime val=(DateTime)value;
			// DateTimePicker rejects values outside MinDate..MaxDate, so out-of-range values are
			// clamped rather than raising an error.
			if(val<MinDate) val = MinDate;		// need to bound the value
			if(val>MaxDate) val = MaxDate;		// need to bound the value
			this.Value=val;						
			this._dateInitialized=this.Value;	// record value to check in close the date dropdown
		}			
		else
			this.Value=DateTime.Today;
		// Mono's picker starts with no field selected, and typed digits and Up/Down change only a
		// selected field: Left then Right selects one (the native picker selects its first itself).
		OnKeyDown(new KeyEventArgs(Keys.Left));
		OnKeyDown(new KeyEventArgs(Keys.Right));
	}

	/// <summary>Types a character into the selected field.</summary>
	internal void TypeChar(char c) { OnKeyPress(new KeyPressEventArgs(c)); }

	/// <summary>A typed date or time separator goes on to the next field, as the native picker does
	/// (Mono's stays in its field, so "03/01/2024" would leave only the last number in the month).</summary>
	protected override void OnKeyPress(KeyPressEventArgs e)
	{
		DateTimeFormatInfo dtf = CultureInfo.CurrentCulture.DateTimeFormat;
		if (dtf.DateSeparator.IndexOf(e.KeyChar) >= 0 || dtf.TimeSeparator.IndexOf(e.KeyChar) >= 0)
		{
			OnKeyDown(new KeyEventArgs(Keys.Right));
			e.Handled = true;
			return;
		}
		base.OnKeyPress(e);
	}

	/// <summary>Alt+Down opens the calendar as F4 does, as the native picker does (Mono's takes it as
	/// Down and turns the selected field back, and the grid would then move down a row).</summary>
	protected override void OnKeyDown(KeyEventArgs e)
	{
		if (e.KeyCode == Keys.Down && e.Alt)
		{
			KeyEventArgs f4 = new KeyEventArgs(Keys.F4);
			base.OnKeyDown(f4);
			e.Handled = f4.Handled;
			return;
		}
		base.OnKeyDown(e);
	}

	/// <summary>
	/// Mono's calendar draws each day in a cell as tall as its font's Height and drops a line that
	/// does not fit, and libgdiplus measures some fonts (DejaVu Sans) a pixel taller than that: the
	/// calendar takes the nearest smaller size whose line fits (the font itself where it fits).
	/// </summary>
	private Font FitCalendarFont(Font font)
	{
		using (Graphics g = CreateGraphics())
			for (Font f = font; f.Size > font.Size / 2; f = new Font(font.FontFamily, f.Size - 0.25f, font.Style, font.Unit))
				if (g.MeasureString("30", f).Height <= f.Height)
					return f;
		return font;
	}

	#region C1 Property Editor
	public object C1EditorGetValue()
	{
		// A null result is possible only when the checkbox is shown and unchecked.
		return (this.ShowCheckBox && !this.Checked)? null:this.Value;
	}
	public bool C1EditorValueIsValid() { return true; }
	public void C1EditorUpdateBounds(Rectangle rc) 
	{
		if(rc.Width>0 && rc.Height>0)
		{
			// The rectangle grows by 2 on each side, so a 100x20 cell becomes a 104x24 editor at
			// x-2, y-2.
			rc.Inflate(2,2);
			if(this.Bounds==rc) return;
			if(rc.Width>0 && rc.Height>0)
				try{
					this.Bounds=rc;
					return;
				}catch{
				}
		}
		// A bad or empty rectangle parks the editor far off-screen at 10x10 rather than hiding it.
		this.Bounds=new Rectangle(-32000,-32000,10,10);
		
	}
	public bool C1EditorKeyDownFinishEdit(KeyEventArgs e) {  return CheckKey(this ,e);	}
	public string C1EditorFormat(object value, string mask) { return value.ToString(); }
	#endregion

	#region Static Helpers
	static internal string GetFormat(string format)
	{
		if(equivalences!=null && equivalences.ContainsKey(format))
			return equivalences[format].ToString();
		return format;
	}
	static internal bool IsTimeFormat(string format)
	{
		// Any date part (d, M, y) makes it a date format even when time parts are present, so "g"
		// is not a time format.
		if(format.IndexOf('d')>-1  ||format.IndexOf('M')>-1  ||format.IndexOf('y')>-1) 
			return false;
		if(format.IndexOf('s')>-1  ||format.IndexOf('m')>-1  || format.IndexOf('H')>-1  ||
		   format.IndexOf('h')>-1  ||format.IndexOf('f')>-1  ||format.IndexOf('F')>-1)
			return true;
		
		return false;
	}
	static internal bool CheckKey(DateTimePicker dp, KeyEventArgs ke)
	{
		switch(ke.KeyCode)
		{
			case Keys.Tab:
			case Keys.Return:
				// The paired toggle leaves ShowUpDown as it was and only forces a redraw.
				dp.ShowUpDown = !dp.ShowUpDown;	// this is a trick to refresh UI
				dp.ShowUpDown = !dp.ShowUpDown;	// this is a trick to refresh UI
				return true;

			case Keys.Escape:
				// Escape is marked handled, and both it and Tab/Return end the edit.
				ke.Handled = true;
				return true;
		}
		return false;
	}
	#endregion

	#region Events Handling
	/// <summary>
	/// Every key is treated as an input key, so Tab, Return and Escape reach CheckKey instead of
	/// moving focus.
	/// </summary>
	protected override bool IsInputKey(Keys keyData) { return (true); }	// override to let all keys pass throw
	protected override void OnDropDown(EventArgs eventargs)
	{
		dtCurrentValue = Value;
		base.OnDropDown(eventargs);
	}
	protected override void OnCloseUp(EventArgs eventargs)
	{
		// On the add-new row an unchanged pick still raises TextChanged, so choosing the shown
		// date counts as an edit.
		if (_isOnAddNewRow && dtCurrentValue == Value)
		{
			OnTextChanged(EventArgs.Empty);
		}
		base.OnCloseUp(eventargs);
	}
	#endregion		
}	// C1InputDate
