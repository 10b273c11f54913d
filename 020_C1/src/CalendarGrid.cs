/*
 * Draws one month of a calendar strip as an 8×8 grid: row 0 is a header with previous/next spin
 * buttons and month and year pickers, row 1 holds day names, and rows 2–7 hold up to six weeks,
 * with week labels in column 0 and days in columns 1–7. BuildLayout rebuilds everything from the
 * owning MonthStripPanel's theme, culture and flags. The setters and the ApplyStyle and
 * DisplayMonth members call it when something changes. The header controls write the new month
 * back to owner.DisplayMonth. GetDayStyle layers the theme's day styles and then lets the
 * calendar's BeforeDayFormat handlers change the result.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using C1.Framework;
using C1.Schedule;
using C1.Win.Schedule;
using C1.Win.Schedule.UI;

internal class CalendarGrid : GridPanel
{
	internal MonthStripPanel owner;
	private DateTime _date;
	private SpinButton _prevButton;
	private SpinButton _nextButton;
	private bool _showPreviousMonthButton;
	private bool _showNextMonthButton;
	private CalendarPanel _monthBox;
	private CalendarPanel _yearBox;
	private Style _dayHeaderStyle;
	private bool _showLeadingDays;
	private bool _showTrailingDays;
	private DateTime _weekStart;

	/// <summary>
	/// Shared by every grid; loaded once from an embedded resource and applied to the week-label
	/// column through _dayHeaderStyle.
	/// </summary>
	static Cursor _cursor;
	static CalendarGrid()
	{
		using (System.IO.Stream s = C1.Framework.ResourceLoader.GetStream(typeof(CalendarGrid).Assembly, "right.cur"))
		{
			_cursor = new Cursor(s);
		}
	}

	/// <summary>
	/// Base size 8×8 gives a header row, a day-name row and six week rows, by a week column plus
	/// seven day columns.
	/// </summary>
	internal CalendarGrid(MonthStripPanel cal, DateTime date)
		: base(8, 8)
	{
		UniformColumnWidths = true;

		owner = cal;
		RightToLeft = ((Element)cal).RightToLeft && cal.AllowRightToLeft;

		Style = new Style();
		Style.HorizontalAlignment = Alignment.Center;

		// Only the first of the month is kept, so the grid's month comparisons ignore the day part
		// of the date passed in.
		_date = new DateTime(date.Year, date.Month, 1);
		_showLeadingDays = _showTrailingDays = _showPreviousMonthButton = _showNextMonthButton = true;
		Focusable = false;

		_prevButton = new SpinButton(owner.Theme.Button, -1);
		_nextButton = new SpinButton(owner.Theme.Button, +1);
		_prevButton.Incremented += PrevNextClick;
		_nextButton.Incremented += PrevNextClick;
		// The month picker steps one month at a time and the year picker twelve; BuildLayout may
		// set the year picker back to one-month steps.
		_monthBox = new CalendarPanel(cal, _date, 1);
		_yearBox = new CalendarPanel(cal, new DateTime(_date.Year, 1, 1), 12);
		_monthBox.CurrentDateChanged += MonthTextChanged;
		_yearBox.CurrentDateChanged += YearTextChanged;
		ApplyStyle();
	}

	/// <summary>
	/// An increment of zero jumps to today and selects it; otherwise the owner's month moves by the
	/// increment, negated under right-to-left so the buttons follow the mirrored layout.
	/// </summary>
	private void PrevNextClick(object sender, IncrementEventArgs e)
	{
		if (e.Increment == 0)
		{
			owner.SelectedDate = DateTime.Today;
			owner.DisplayMonth = DateTime.Today;
		}
		else
		{
			owner.DisplayMonth = owner.DisplayMonth.AddMonths(((Element)owner).RightToLeft ? -e.Increment : e.Increment);
		}
	}

	/// <summary>
	/// Keeps the offset between this grid's month and the owner's display month. Example: this grid
	/// shows March 2024 and the owner January 2024, so the offset is 2; picking 2026 gives March
	/// 2026, and subtracting 2 moves the owner to January 2026.
	/// </summary>
	private void YearTextChanged(object sender, EventArgs e)
	{
		const int NOM = 12;
		var totalMonthsDiff = NOM * (DisplayMonth.Year - owner.DisplayMonth.Year) + DisplayMonth.Month - owner.DisplayMonth.Month;
		// With one-month steps the picker's date already carries the month; otherwise only its
		// year is used, combined with this grid's month.
		if (_yearBox.MonthsPerStep == 1)
		{
			owner.DisplayMonth = _yearBox.CurrentDate.AddMonths(-totalMonthsDiff);
		}
		else
		{
			owner.DisplayMonth = new DateTime(_yearBox.CurrentDate.Year, DisplayMonth.Month, 1).AddMonths(-totalMonthsDiff);
		}
	}

	/// <summary>
	/// Same offset rule as the year picker: if this grid is two months after the owner and May is
	/// picked, the owner moves to March.
	/// </summary>
	private void MonthTextChanged(object sender, EventArgs e)
	{
		var totalMonthsDiff = 12 * (DisplayMonth.Year - owner.DisplayMonth.Year) + DisplayMonth.Month - owner.DisplayMonth.Month;
		owner.DisplayMonth = _monthBox.CurrentDate.AddMonths(-totalMonthsDiff);
	}


	internal void ApplyStyle()
	{
		Style = owner.Theme.Common.Clone();
		Style.Border = new Thickness(0);
		Style.BackColor = Color.Transparent;
		Style.GradientMode = GradientMode.None;
		Style.BackImage = null;

		BuildLayout();
	}

	internal DateTime DisplayMonth
	{
		get { return _date; }
		set
		{
			// Normalizes to the first of the month; a new day in the same month does not trigger a
			// rebuild.
			DateTime date = new DateTime(value.Year, value.Month, 1);
			if (_date != date)
			{
				_date = date;
				BuildLayout();
			}
		}
	}

	internal bool HeaderVisible
	{
		get { return Rows[0].Visible; }
		set { Rows[0].Visible = value; }
	}

	internal bool PreviousVisible
	{
		get { return _showPreviousMonthButton; }
		// When shown, the button's look is refreshed from the current theme: the image is used if
		// the theme has one, otherwise the symbol text, with the other one cleared.
		set
		{
			if (_showPreviousMonthButton != value)
			{
				_showPreviousMonthButton = value;
			}
			if (value)
			{
				_prevButton.Style = owner.Theme.Button;
				if (owner.Theme.ImagePrevious != null)
				{
					_prevButton.Image = owner.Theme.ImagePrevious;
					_prevButton.Text = string.Empty;
				}
				else
				{
					_prevButton.Image = null;
					_prevButton.Text = owner.Theme.SymbolPrevious.ToString();
				}
			}
			_prevButton.Visible = value;
		}
	}

	internal bool NextVisible
	{
		get { return _showNextMonthButton; }
		set
		{
			if (_showNextMonthButton != value)
			{
				_showNextMonthButton = value;
			}
			if (value)
			{
				_nextButton.Style = owner.Theme.Button;
				if (owner.Theme.ImageNext != null)
				{
					_nextButton.Image = owner.Theme.ImageNext;
					_nextButton.Text = string.Empty;
				}
				else
				{
					_nextButton.Image = null;
					_nextButton.Text = owner.Theme.SymbolNext.ToString();
				}
			}
			_nextButton.Visible = value;

		}
	}

	internal bool ShowLeadingDays
	{
		get { return _showLeadingDays; }
		set
		{
			if (_showLeadingDays != value)
			{
				_showLeadingDays = value;
				BuildLayout();
			}
		}
	}

	internal bool ShowTrailingDays
	{
		get { return _showTrailingDays; }
		set
		{
			if (_showTrailingDays != value)
			{
				_showTrailingDays = value;
				BuildLayout();
			}
		}
	}


	internal DateTime GridStart
	{
		get { return _weekStart; }
	}

	internal DateTime GridEnd
	{
		// Six full weeks: 42 days from GridStart, so the last covered day is start plus 41.
		// GridStart is only valid after GetFirstVisibleCellDate has run.
		get { return _weekStart.AddDays(6 * 7 - 1); }
	}

	// builds the complete style for a day cell
	internal Style GetDayStyle(DayElement cell)
	{
		// Trailing days start from DayTrail, with only the selected background and bold font laid
		// on. In-month days start from the weekend style, which the selected-and-bold, selected or
		// bold style replaces. Today either replaces the whole style or only adds its border and
		// padding. Days with no match get the plain Day style.
		CalendarTheme t = owner.Theme;
		DateTime dt = cell.Date.Date;
		bool isSel = owner.selectedDates.Contains(dt);
		bool isToday = (dt == DateTime.Today);
		bool isBold = owner.highlightedDates.Contains(dt);
		bool isWeekend = !owner.Info.IsWorkingDay(dt);
		bool isTrail = dt.Month != DisplayMonth.Month;
		Style ds = null;

		if (isTrail)
		{
			ds = t.DayTrail.Clone();
			if (isSel && t.DaySelected != null)
			{
				ds.BackBrush = t.DaySelected.BackBrush;
				if (ds.Hot != null)
				{
					ds.Hot.BackBrush = (t.DaySelected.Hot != null ? t.DaySelected.Hot.BackBrush : ds.Hot.BackBrush);
				}
			}
			if (isBold && t.DayBold != null)
			{
				ds.Font = t.DayBold.Font;
				if (ds.Hot != null)
				{
					ds.Hot.Font = (t.DayBold.Hot != null ? t.DayBold.Hot.Font : ds.Hot.Font);
				}
			}
		}
		else
		{
			if (isWeekend && t.DayWeekend != null)
			{
				ds = t.DayWeekend.Clone();
			}
			if (isSel && isBold && t.DaySelectedBold != null)
			{
				ds = t.DaySelectedBold.Clone();
			}
			else if (isSel)
			{
				ds = t.DaySelected.Clone();
			}
			else if (isBold)
			{
				ds = t.DayBold.Clone();
			}
		}

		if (isToday && t.DayToday != null)
		{
			// If DayToday has no border to overlay, or no other style applies, today's style wins
			// outright, with only the bold font kept.
			if (ds == null || t.DayToday.Border.IsEmpty)
			{
				// replace with today's look
				ds = t.DayToday.Clone();
				if (isBold && t.DayBold != null)
				{
					ds.Font = t.DayBold.Font;
					if (ds.Hot != null)
					{
						ds.Hot.Font = (t.DayBold.Hot != null ? t.DayBold.Hot.Font : ds.Hot.Font);
					}
				}
			}
			else
			{
				// update style with today's look
				ds = ds.Clone();
				ds.Border = t.DayToday.Border;
				ds.BorderBrush = t.DayToday.BorderBrush;
				ds.Padding = t.DayToday.Padding;
				if (ds.Hot != null)
				{
					ds.Hot.BackBrush = (t.DayToday.Hot != null ? t.DayToday.Hot.BackBrush : ds.Hot.BackBrush);
					ds.Hot.Border = (t.DayToday.Hot != null ? t.DayToday.Hot.Border : t.DayToday.Border);
					ds.Hot.BorderBrush = (t.DayToday.Hot != null ? t.DayToday.Hot.BorderBrush : t.DayToday.BorderBrush);
					ds.Hot.Padding = (t.DayToday.Hot != null ? t.DayToday.Hot.Padding : t.DayToday.Padding);
				}
			}
		}

		if (ds == null)
		{
			ds = t.Day.Clone();
		}

		// Handlers may swap the style, so the style read back from the event args is returned
		// rather than ds.
		BeforeDayFormatEventArgs e = new BeforeDayFormatEventArgs(dt, ds);
		owner.Calendar.RaiseBeforeDayFormat(e);
		return e.Style;
	}

	/// <summary>
	/// Re-dates existing day cells in place. Setting DayElement.Date also restyles the cell. The
	/// date advances even past empty cells, so each column keeps its weekday.
	/// </summary>
	internal void UpdateDayDates()
	{
		_monthBox.CurrentDate = DisplayMonth;
		_yearBox.CurrentDate = new DateTime(DisplayMonth.Year, 1, 1);
		DateTime date = GetFirstVisibleCellDate();
		for (int i = 2; i < Rows.Count; i++)
		{
			int col = 1;
			for (int j = 0; j < 7; j++)
			{
				DayElement cell = this[i, col].Element as DayElement;
				if (cell != null)
				{
					cell.Date = date;
				}
				col++;
				date = date.AddDays(1);
			}
		}
	}

	internal DayElement FindDay(DateTime date)
	{
		for (int i = 2; i < Rows.Count; i++)
		{
			// Column 0 holds week labels; the cast gives null there, so only day cells match.
			// Returns null when the date is not shown.
			for (int j = 0; j < 8; j++)
			{
				DayElement cell = this[i, j].Element as DayElement;
				if (cell != null && cell.Date == date)
				{
					return cell;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Walks back from the 1st to the culture's week start. When the month begins exactly on that
	/// day and leading days are shown, a whole earlier week is added. Example: with Sunday weeks,
	/// September 2024 begins on Sunday, so the grid starts on 25 August.
	/// </summary>
	private DateTime GetFirstVisibleCellDate()
	{
		DateTime first = new DateTime(_date.Year, _date.Month, 1);
		while (first.DayOfWeek != owner.Info.WeekStart)
		{
			first = first.AddDays(-1);
		}
		if (ShowLeadingDays && first == _date)
		{
			first = first.AddDays(-7);
		}
		// Side effect that GridStart depends on; BuildLayout reads GridStart only after this has
		// run.
		_weekStart = first;
		return first;
	}

	internal void BuildLayout()
	{
		// The shared header controls are detached first so they can be added again to the new
		// header panel built below.
		_prevButton.SetParent(null);
		_nextButton.SetParent(null);
		_monthBox.SetParent(null);
		_yearBox.SetParent(null);

		_prevButton.Style = _nextButton.Style = owner.Theme.Button;
		if (owner.Theme.ImagePrevious != null)
		{
			_prevButton.Image = owner.Theme.ImagePrevious;
		}
		else
		{
			_prevButton.Text = owner.Theme.SymbolPrevious.ToString();
		}
		if (owner.Theme.ImageNext != null)
		{
			_nextButton.Image = owner.Theme.ImageNext;
		}
		else
		{
			_nextButton.Text = owner.Theme.SymbolNext.ToString();
		}

		Style headerStyle = new Style
		{
			Padding = owner.Theme.Header.Padding,
			HorizontalAlignment = owner.Theme.Header.HorizontalAlignment,
			VerticalAlignment = owner.Theme.Header.VerticalAlignment
		};

		// header panel
		int cellHeight = -1;
		using (Graphics g = owner.Calendar.CreateGraphics())
		{
			// The header height comes from the size of the text "MM" in the button style plus its
			// padding, border and margins, so both buttons match the text row.
			var sz = new TextElement(_prevButton.Style).Measure(g, "MM");
			cellHeight = sz.Height + _prevButton.Style.Padding.Height;
			cellHeight = cellHeight + _prevButton.Style.Border.Height + _prevButton.Style.Margins.Height;

			_prevButton.Height = _nextButton.Height = cellHeight;
		}

		DockPanel head = new DockPanel(owner.Theme.Header.Clone());
		head.Style.Padding = new Thickness(0);
		this[0, 0].Element = head;
		this[0, 0].ColSpan = Columns.Count;
		head.AddChild(_prevButton, ((Element)owner).RightToLeft ? DockStyle.Right : DockStyle.Left);
		head.AddChild(_nextButton, ((Element)owner).RightToLeft ? DockStyle.Left : DockStyle.Right);

		// Updates are batched so the pickers apply date, step, columns, culture and format
		// together.
		_monthBox.BeginUpdate();
		_yearBox.BeginUpdate();
		_monthBox.CurrentDate = DisplayMonth;
		var monthUpDown = _yearBox;
		monthUpDown.CurrentDate = new DateTime(DisplayMonth.Year, 1, 1);
		_yearBox.MonthsPerStep = 12;
		_yearBox.ColumnCount = _monthBox.ColumnCount = owner.Calendar.DropDownMonthCount;
		_monthBox.Culture = _yearBox.Culture = owner.Info.CultureInfo;

		string header = owner.Theme.Header.Format;
		RowPanel center = new RowPanel();
		center.Style = headerStyle;
		center.Style.ChildSpacing = new System.Drawing.Size(6, 0);
		// The header format is split at the first month or year letter. For example, "MMMM yyyy"
		// gives the month picker "MMMM" and the year picker "yyyy". A year-first format with no
		// month letter keeps only the year picker and switches it to one-month steps.
		if (header.StartsWith("M"))
		{
			// month goes first: split the format into the month part and the year part,
			// trimming the separators between them
			center.Children.Add(_monthBox);
			if (header.Contains("y") || header.Contains("Y"))
			{
				_monthBox.Format = header.Substring(0, header.IndexOf("y", StringComparison.OrdinalIgnoreCase)).Trim();
				_yearBox.Format = header.Substring(header.IndexOf("y", StringComparison.OrdinalIgnoreCase)).Trim();
				center.Children.Add(_yearBox);
			}
			else
			{
				_monthBox.Format = header;
			}
		}
		else
		{
			center.Children.Add(_yearBox);
			if (header.Contains("M"))
			{
				_yearBox.Format = header.Substring(0, header.IndexOf("M")).Trim();
				_monthBox.Format = header.Substring(header.IndexOf("M")).Trim();
				center.Children.Add(_monthBox);
			}
			else
			{
				_yearBox.MonthsPerStep = 1;
				_yearBox.Format = header;
			}
		}
		_monthBox.EndUpdate();
		_yearBox.EndUpdate();

		head.AddChild(center, DockStyle.Fill);
		_prevButton.Visible = _showPreviousMonthButton;
		_nextButton.Visible = _showNextMonthButton;

		// day names header
		_dayHeaderStyle = owner.Theme.DayHeader.Clone();
		_dayHeaderStyle.VerticalAlignment = Alignment.Top;
		_dayHeaderStyle.Border = new Thickness(0, 0, 1, 0);
		_dayHeaderStyle.Cursor = _cursor;

		// The week-label font is shrunk: sizes up to 9 become 6, larger ones lose 3, so 12pt
		// becomes 9pt.
		var _f = _dayHeaderStyle.Font ?? System.Drawing.SystemFonts.DefaultFont;
		var _h = _f.Size;
		_h = _h <= 9 ? 6 : _h - 3;
		_dayHeaderStyle.Font = new Font(_f.Name, _h, _f.Style);
		_dayHeaderStyle.Format = "d";
		DateTime first = GetFirstVisibleCellDate();
		int col = 1;
		// Day names start at the first visible date, so column 1 always matches the culture's
		// first weekday.
		for (int k = 0; k < 7; k++)
		{
			SetDayName(first, owner.Info.CultureInfo, owner.Theme.DayHeader.Format, col);
			col++;
			first = first.AddDays(1);
		}

		// days panels
		var dtOnVis = GridStart;
		// endDate is the first of the next month. If trailing days are shown and that leaves fewer
		// than 42 days from GridStart, one more week is added. Example: with Sunday weeks,
		// February 2026 starts on 25 January, which is 35 days before 1 March, so the grid runs
		// until 8 March and fills six rows.
		var endDate = DisplayMonth.AddMonths(1);

		if (ShowTrailingDays)
		{
			// Adjust endDate to ensure all weeks are shown
			if ((endDate.Subtract(dtOnVis)).TotalDays < (6 * 7)) { endDate = endDate.AddDays(7); }
		}

		for (int i = 2; i < Rows.Count; i++)
		{
			// create week element
			if (dtOnVis.Date >= endDate)
			{
				// strip any extra period parts
				for (int j = 0; j < 8; j++)
				{
					this[i, j].Element = null;
				}
				break;
			}
			WeekLabel weekHeader;
			// With ShowAdjacentDays the label shows the week-of-year number; otherwise it is blank
			// but still carries the cursor and the week's date for selection.
			if (owner.ShowAdjacentDays)
			{
				weekHeader = new WeekLabel(_dayHeaderStyle, owner.Info.GetWeekOfYear(dtOnVis), dtOnVis);
			}
			else
			{
				weekHeader = new WeekLabel(_dayHeaderStyle, dtOnVis);
			}
			this[i, 0].Element = weekHeader;

			// create day elements
			col = 1;
			for (int j = 0; j < 7; col++, dtOnVis = dtOnVis.AddDays(1), j++)
			{
				// Hidden leading or trailing days leave empty cells; the end test uses the last
				// minute of the month, so every day of the month passes.
				if (!ShowLeadingDays && dtOnVis.Date < DisplayMonth
					|| ((!ShowTrailingDays && (dtOnVis.Date > DisplayMonth.AddMonths(1).AddMinutes(-1)))))
				{
					this[i, col].Element = null;
				}
				else
				{
					DayElement cell = new DayElement(dtOnVis);
					cell.Style = GetDayStyle(cell);
					this[i, col].Element = cell;
				}
			}
		}
		// Syncs the pickers and assigns each day cell its date through the DayElement.Date setter.
		UpdateDayDates();
	}


	private void SetDayName(DateTime date, CultureInfo cci, string format, int col)
	{
		// "dddd" gives full names and "ddd" abbreviated names; any other format gives the shortest
		// names.
		string text;
		if ("dddd".Equals(format))
		{
			text = cci.DateTimeFormat.GetDayName(date.DayOfWeek);
		}
		else if ("ddd".Equals(format))
		{
			text = cci.DateTimeFormat.GetAbbreviatedDayName(date.DayOfWeek);
		}
		else
		{
			text = cci.DateTimeFormat.GetShortestDayName(date.DayOfWeek);
		}
		TextElement tew = new TextElement(owner.Theme.DayHeader, text);
		this[1, col].Element = tew;
	}

	public override void Layout(Graphics g)
	{
		// adjust the week column to the font size
		var sz = TextRenderer.MeasureText(g, "22", _dayHeaderStyle.Font);
		// The week column is sized for two digits in the shrunk label font when week numbers show;
		// otherwise it shrinks to 1 so it takes almost no space.
		Columns[0].Width = owner.ShowAdjacentDays ?
				(sz.Width + _dayHeaderStyle.Border.Width + _dayHeaderStyle.Padding.Width) : 1;
		base.Layout(g);
	}
}
