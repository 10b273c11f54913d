/*
 * Builds the date cells, week tabs, navigation buttons and arrow links of a month-style schedule
 * view, plus the DateRangeView base class that lays out week columns of whole-day slots.
 * DayCellPanel stacks DateCellElement headers over AppointmentGroupCell content and takes its
 * styles and sizes from the owning WeekSectionBase. Clicking a cell, week tab or more-appointments
 * button calls Schedule.ShowDates, and clicking a date link calls GoToDate. DateRangeView rebuilds
 * the visible day list when the start date changes. After a height resize it remembers the start
 * date and restores it or re-aligns scrolling in a callback posted from layout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.Schedule.Localization;
using C1.Schedule;
using C1.Win.Schedule;

// Single date element.
internal class DateCellElement : ValueElement
{
	// fields

	// date this element represents.
	protected DateTime CellDate;
	// style to use when not selected.
	Style _normalStyle;
	// style to use when selected.
	Style _todayStyle;
	// culture info for formatting.
	System.Globalization.CultureInfo _ci;
	// true if the element is used in header.
	bool _isHeader;
	// format used by header element.
	string _headerFormat;

	// current format
	bool _format = true;


	/// <summary>
	/// Defaults to a non-header cell, so the constructor chain always sets UseTrimmedPattern to
	/// true and the header format is only used if that property is later set to false.
	/// </summary>
	internal DateCellElement(
		Style normalStyle, 
		Style todayStyle,
		DateTime date,
		System.Globalization.CultureInfo ci,
		string headerFormat = "%d")
		: this(normalStyle, todayStyle, date, ci, false, headerFormat)
	{
	}
	/// <summary>
	/// The base value is first formatted with the style's own format, then replaced when
	/// UseTrimmedPattern is assigned below.
	/// </summary>
	internal DateCellElement(
		Style normalStyle, 
		Style todayStyle,
		DateTime date,
		System.Globalization.CultureInfo ci,
		bool isHeader,
		string headerFormat)
		: base(normalStyle, date.ToString(normalStyle.Format,ci))
	{
		this._headerFormat = headerFormat;
		// init fields
		this.CellDate = date;
		this._normalStyle = normalStyle;
		this._todayStyle = todayStyle;
		this._ci = ci;
		this._isHeader = isHeader;
		// A header cell uses the trimmed pattern only on the first of a month; on every other day
		// it shows the date in the header format, "%d" by default, which prints the day number
		// alone.
		if (isHeader)
		{
			UseTrimmedPattern = CellDate.Day == 1;
		}
		else
		{
			UseTrimmedPattern = true;
		}
		// make clickable.
		this.Focusable = true;
		this.HitTestable = true;
		this.ShowFocusRectangle = false;
	}
	// properties

	// Date this element represents.
	public DateTime Date
	{
		get { return CellDate; }
	}
	// if true then the selected style is used.
	public bool IsSelected
	{
		// Selection is tracked by which of the two styles is current, so assigning either style
		// from elsewhere also changes what this property reports.
		get { return this.Style == _todayStyle; }
		set
		{
			if (value)
				this.Style = _todayStyle;
			else
				this.Style = _normalStyle;
		}
	}
	/// <summary>
	/// Setting this property recomputes Value immediately: true formats the date with a pattern
	/// derived from the style format, false uses the header format.
	/// </summary>
	public bool UseTrimmedPattern
	{
		get { return _format; }
		set 
		{
			_format = value;
			if (value)
			{
				string datePattern = Utils.ParseDateFormatIntoDatePattern(this.Style.Format, _ci);
				datePattern = datePattern.Trim();
				if (_isHeader)
				{
					// For header cells, all year parts are removed except on January 1. For
					// example, a pattern "M/d/yyyy" with separator "/" becomes "M/d/", and the
					// trailing separator is then cut to give "M/d".
					if (this.CellDate.Day != 1 || this.CellDate.Month != 1)
					{
						string dateSep = _ci.DateTimeFormat.DateSeparator;
						datePattern = datePattern.Replace("y", "").Trim();
						datePattern = datePattern.Replace("Y", "").Trim();
						// Only one leading and one trailing comma or separator is removed,
						// whichever is left over once the year is dropped.
						if (datePattern.EndsWith(",") || datePattern.EndsWith(dateSep))
						{
							datePattern = datePattern.Remove(datePattern.Length - 1, 1).Trim();
						}
						if (datePattern.StartsWith(",") || datePattern.StartsWith(dateSep))
						{
							datePattern = datePattern.Remove(0, 1).Trim();
						}
					}
				}
				this.Value = CellDate.Date.ToString(datePattern, _ci);
			}
			else
				this.Value = CellDate.Date.ToString(_headerFormat, _ci);
		}
	}

	/// <summary>
	/// Selects day when click on any date.
	/// </summary>
	/// <param name="a"></param>
	public override void OnClick(EventArgs a)
	{
		// the schedule associated with this element.
		var schedule = ((ScheduleView)this.HostControl).Schedule;
		// select this date.
		schedule.ShowDates(new DateTime[] { CellDate });
		// call base class.
		base.OnClick(a);
	}
}

// DockPanel showing a date header and below it the day content.
internal class DayCellPanel : DockPanel
{
	// Fields
	WeekSectionBase _datePanel;
	/// <summary>
	/// When true the panel shows two consecutive days, each with its own header and content,
	/// stacked in one cell.
	/// </summary>
	bool _miniView;
	CultureInfo _ci;

	/// <summary>
	/// Header cells are built with showYear false, so their DateCellElement is not treated as a
	/// header and always uses the trimmed pattern with the year kept.
	/// </summary>
	internal static DayCellPanel CreateHeader(
		WeekSectionBase owner, 
		DateTime firstDate, 
		bool miniView,
		System.Globalization.CultureInfo ci)
	{
		return new DayCellPanel(
			owner,
			firstDate,
			miniView,
			false,
			null,
			null,
			false,
			ci,
			"");
	}
	
	/// <summary>
	/// Styled cells pass showYear true, which makes the DateCellElement a header: the year is
	/// hidden except on January 1, and only the first of the month uses the trimmed pattern.
	/// </summary>
	internal static DayCellPanel CreateStyled(
		WeekSectionBase owner, 
		DateTime firstDate, 
		bool dayAndDate,
		Style normalDateStyle,
		Style normalDayStyle,
		System.Globalization.CultureInfo ci,
		string dayDateFormat
		)
	{
		return new DayCellPanel(
			owner,
			firstDate,
			false,
			dayAndDate,
			normalDateStyle,
			normalDayStyle,
			true, 
			ci,
			dayDateFormat);
	}
	
	// panel showing date and below it day.
	private DayCellPanel(
		WeekSectionBase owner, 
		DateTime firstDate, 
		bool miniView,
		bool dayAndDate,
		Style normalDateStyle,
		Style normalDayStyle,
		bool showYear,
		System.Globalization.CultureInfo ci,
		string dayDateFormat) 
	{
		// init members
		_datePanel = owner;
		_miniView = miniView;
		_ci = ci;
		// With dayAndDate the caller's styles are used for one header and one filling content
		// panel, and the mini-view layout is skipped.
		if (dayAndDate)
		{
			// add header panel
			this.AddChild(
				CreateHeaderPanel(firstDate, normalDateStyle, _datePanel.AlternateStyle, showYear, dayDateFormat),
				DockStyle.Top );
			// add content
			this.AddChild(
				CreateContentPanel(firstDate, normalDayStyle, _datePanel.SelectedStyle),
				DockStyle.Fill);
			return;
		}
		// add header panel
		this.AddChild(
			CreateHeaderPanel(firstDate, _datePanel.DayStyle, _datePanel.AlternateStyle, showYear, dayDateFormat),
			DockStyle.Top );
		// In the mini view the children are header, content, next day's header and next day's
		// content; LayoutChildren depends on this order by index.
		if (_miniView)
		{
			this.AddChild(
				CreateContentPanel(firstDate, _datePanel.BaseStyle, _datePanel.SelectedStyle),
				DockStyle.Top);
			firstDate = firstDate.AddDays(1);
			this.AddChild(
				CreateHeaderPanel(firstDate, _datePanel.DayStyle, _datePanel.AlternateStyle, showYear, dayDateFormat),
				DockStyle.Top );
		}
		this.AddChild(
			CreateContentPanel(firstDate, _datePanel.BaseStyle, _datePanel.SelectedStyle),
			DockStyle.Fill);
	}


	// create a panel with header: day name
	private DateCellElement CreateHeaderPanel(DateTime firstDate, Style normalStyle, Style todayStyle, bool showYear, string dayDateFormat)
	{
		DateCellElement de;
		// Today's header swaps in the owner's today and resolved styles in place of the given
		// styles.
		if (firstDate.Date == DateTime.Today)
		{
			de = new DateCellElement(_datePanel.TodayCellStyle, _datePanel.ResolvedStyle, firstDate, _ci, showYear, dayDateFormat);
		}
		else
		{
			de = new DateCellElement(normalStyle, todayStyle, firstDate, _ci, showYear, dayDateFormat);
		}

		return de;
	}


	// create a panel with content
	private AppointmentGroupCell CreateContentPanel(DateTime firstDate, Style normalStyle, Style todayStyle)
	{
		// Today's content uses the owner's border and highlight styles; other days use the styles
		// passed in.
		if (firstDate.Date == DateTime.Today)
		{
			return AppointmentGroupCell.Create(
				_datePanel.ScheduleView,
				_datePanel.GroupItem,
				_datePanel.TodayBorderStyle,
				_datePanel.HighlightStyle,
				firstDate,
				_datePanel.HighlightDays,
				true);
		}
		return AppointmentGroupCell.Create(
			_datePanel.ScheduleView,
			_datePanel.GroupItem,
			normalStyle,
			todayStyle,
			firstDate,
			_datePanel.HighlightDays,
			true);
	}

	protected override void LayoutChildren(Graphics g)
	{
		// Layout is skipped for cells the host view reports as not visible.
		if (!((ScheduleView)this.HostControl).IsElementVisible(this))
		{
			return;
		}

		// invalidate children
		foreach (Element vectorChild in this.Children)
			vectorChild.SetDirty();

		Rectangle bounds = this.ContentBounds;
		Rectangle childBounds = bounds;
		// header height
		childBounds.Height = _datePanel.ScheduleView.groupHeight;
		Children[0].SetBounds(g, childBounds);
		bounds.Y += childBounds.Height;
		bounds.Height -= childBounds.Height;

		if (_miniView)
		{
			childBounds = bounds;
			// In the mini view each half of contentHeight holds one day. For example, with
			// contentHeight 200 and groupHeight 20 the first content gets 200/2 - 20 = 80, the
			// second header 20, and the last content all remaining height.
			childBounds.Height = _datePanel.ScheduleView.contentHeight / 2 - _datePanel.ScheduleView.groupHeight;
			Children[1].SetBounds(g, childBounds);
			bounds.Y += childBounds.Height;
			bounds.Height -= childBounds.Height;

			childBounds = bounds;
			childBounds.Height = _datePanel.ScheduleView.groupHeight;
			Children[2].SetBounds(g, childBounds);
			bounds.Y += childBounds.Height;
			bounds.Height -= childBounds.Height;
		}

		// adjust size of inner content panel.
		Children[Children.Count - 1].SetBounds(g, bounds);
	}
}

// A tab that shows the week range or week number.
internal class WeekTabPanel : DockPanel
{
	// fields
	private AppointmentPanelBase _owner;
	// first date of the week.
	DateTime _date;
	// text to show with date.
	string _date_text;
	/// <summary>
	/// Short text: the week number, or a compact date range, used when the full text does not fit.
	/// </summary>
	string _date_text_short;
	// element showing the text.
	NoWrapValueElement _dateElement;
	bool _office2016;


	internal WeekTabPanel(Style style, MonthGroup monthView, DateTime date, Style textStyle)
	{
		_owner = monthView.ScheduleView;
		// With the Office2016 week tab style the text fills the whole tab instead of sitting in a
		// strip at the right edge below the header row.
		_office2016 = _owner.Schedule.Theme.WeekTabStyle == WeekTabStyle.Office2016;
		this.RightToLeft = _owner.RightToLeft;
		WeekTabFormat format = ((MonthView)_owner).WeekTabStyle;
		this.Style = style;
		CultureInfo ci = _owner.Schedule.CalendarInfo.CultureInfo;
		// compute text
		DateTimeFormatInfo dateInfo = ci.DateTimeFormat;
		// store date
		_date = date;

		System.DateTime lastWeekday = _date.AddDays(6);
		string dts = dateInfo.DateSeparator;
		if (format == WeekTabFormat.WeekNumber)
		{
			_date_text_short = _owner.Schedule.CalendarInfo.GetWeekOfYear(_date).ToString();
		}
		else
		{
			// The compact range comes from the culture's short date pattern with the year and
			// leading zeros on the day removed, and with one stray comma or separator trimmed from
			// each end.
			string pattern = dateInfo.ShortDatePattern;
			pattern = pattern.Replace("y", "").Trim();
			pattern = pattern.Replace("Y", "").Trim();
			pattern = pattern.Replace("dd", "d").Trim();
			if (pattern.EndsWith(",") || pattern.EndsWith(dts))
			{
				pattern = pattern.Remove(pattern.Length - 1, 1).Trim();
			}
			if (pattern.StartsWith(",") || pattern.StartsWith(dts))
			{
				pattern = pattern.Remove(0, 1).Trim();
			}
			_date_text_short = FormatRange(_date, lastWeekday, pattern, ci);
		}

		if (format == WeekTabFormat.Full)
		{
			string monthDayPattern = dateInfo.MonthDayPattern.Trim();
			monthDayPattern = monthDayPattern.Replace("MMMM", "MMM").Trim();
			monthDayPattern = monthDayPattern.Replace("dd", "d").Trim();
			_date_text = FormatRange(_date, lastWeekday, monthDayPattern, ci);
			// If the long month-day text contains a letter of category OtherLetter, the long form
			// is dropped and the compact text is shown instead.
			foreach (char ch in _date_text)
			{
				if (char.GetUnicodeCategory(ch) == UnicodeCategory.OtherLetter)
				{
					_date_text = _date_text_short;
					break;
				}
			}
		}
		else
		{
			_date_text = _date_text_short;
		}

		// Range text is drawn rotated, upward or downward depending on right-to-left, while a week
		// number stays horizontal.
		TextDirection direction = format == WeekTabFormat.WeekNumber
			? TextDirection.Normal
			: (this.RightToLeft ? TextDirection.Down : TextDirection.Up);

		// create element with the text
		this._dateElement = new NoWrapValueElement(textStyle, _date_text, direction);
		this._dateElement.HitTestable = true;
		// add content
		this.AddChild(this._dateElement, _office2016 ? DockStyle.Fill : DockStyle.Right);
		// make clickable.
		this.Focusable = true;
		this.HitTestable = true;
		this.ShowFocusRectangle = false;
	}

	// formats a date range using the given pattern.
	private static string FormatRange(DateTime start, DateTime end, string pattern, CultureInfo ci)
	{
		string result = "";
		// Different months print both full dates. Within one month the shared part appears once,
		// on the side where M comes before d. For example, pattern "M/d" gives "3/2 - 8", and
		// "d.M" gives "2 - 8.3".
		if (end.Month != start.Month)
		{
			result = start.ToString(pattern, ci) + " - " + end.ToString(pattern, ci);
		}
		else if (pattern.IndexOf("M") < pattern.IndexOf("d", StringComparison.OrdinalIgnoreCase))
		{
			result = start.ToString(pattern, ci) + " - " + end.Day.ToString(ci);
		}
		else
		{
			result = start.Day.ToString(ci) + " - " + end.ToString(pattern, ci);
		}
		return result;
	}

	#region Layout related members

	protected override void LayoutChildren(Graphics g)
	{
		// will just ignore if not visible.
		if (!_owner.View.IsElementVisible(this))
		{
			return;
		}
		_dateElement.SetDirty();

		Rectangle bounds = this.ContentBounds;
		if (!_office2016)
		{
			bounds.Y += _owner.groupHeight;
			bounds.Height -= _owner.groupHeight;
		}
		if (!this.RightToLeft)
		{
			// The text strip is groupHeight wide and sits at the right edge, or at the left when
			// right-to-left.
			bounds.X += bounds.Width - _owner.groupHeight;
		}
		bounds.Width = _owner.groupHeight;

		// Because the text is rotated, its measured width is compared with the strip height. Text
		// that does not fit falls back to the short form. The check is skipped when both forms are
		// equal or the strip is empty.
		if (_date_text != _date_text_short && bounds.Height > 0 && bounds.Width > 0)
		{
			string dateText = _date_text;
			if (System.Windows.Forms.TextRenderer.MeasureText(g, dateText, this._dateElement.Style.Font, bounds.Size, TextFormatFlags.SingleLine | TextFormatFlags.LeftAndRightPadding).Width > bounds.Height)
				dateText = _date_text_short;
			_dateElement.Value = dateText;
		}
		_dateElement.SetBounds(g, bounds);
	}

	#endregion

	/// <summary>
	/// Shows the whole week on click.
	/// </summary>
	/// <param name="e"></param>
	public override void OnClick(EventArgs e)
	{
		// A left click shows the seven days starting at the tab's first date.
		if (((MouseEventArgs) e).Button == MouseButtons.Left)
		{
			DateTime[] dates = new DateTime[]
			{
				this._date, 
				this._date.AddDays(1),
				this._date.AddDays(2),
				this._date.AddDays(3),
				this._date.AddDays(4),
				this._date.AddDays(5),
				this._date.AddDays(6)
			};
			_owner.Schedule.ShowDates(dates);
		}
		base.OnClick (e);
	}
}

// Element to show more appointments
internal class MoreAppointmentsButton : ButtonElement, IToolTipElement
{
	/// <summary>
	/// A single style shared by every button, created once by the static constructor.
	/// </summary>
	static Style ss;
	AppointmentPanelBase _cv;
	static MoreAppointmentsButton()
	{
		ss = new Style();
		ss.Padding = ss.Margins = new Thickness(0);
		ss.Font = new Font("Webdings", 12);
		ss.Cursor = Cursors.Hand;
		ss.ForeBrush = new SolidBrush(Color.FromArgb(128, 106, 106, 106));
		ss.HorizontalAlignment = ss.VerticalAlignment = Alignment.Center;
	}
	internal MoreAppointmentsButton(AppointmentPanelBase cv)
	{
		_cv = cv;
		char c = '6';
		var te=new TextElement(c.ToString());
		te.Style = ss;
		Children.Add(te); 
		Height = 14;
		Width = 14;
		this.HitTestable = true;
	}

	public override void OnClick(EventArgs a)
	{
		// Shows the start date of the enclosing appointment cell; nothing is shown if the button
		// is not inside one.
		var tc = GetParentOfType(typeof(AppointmentGroupCell)) as AppointmentGroupCell;
		if (tc != null)
		{
			_cv.Schedule.ShowDates(new DateTime[] { tc.Start });
		}
		base.OnClick(a);
	}


	public string ToolTipText
	{
		get
		{
			// The tooltip text is looked up in the localized strings for the schedule's culture.
			return Strings.MiscStrings["MoreAppointments", ((ScheduleView)HostControl).Schedule.CalendarInfo.CultureInfo];
		}
	}
}


// Element drawing an arrow with a bar.
internal class ArrowElement : ValueElement
{
	/// <summary>
	/// True draws the bar at the left edge with the chevron pointing left; false mirrors it to the
	/// right edge.
	/// </summary>
	bool _next;
	internal ArrowElement(Style style, bool next) : base(style, " ")
	{
		_next = next;
	}
	public override void RenderContent(Graphics g, Rectangle bounds)
	{
		bounds = Style.Deflate(bounds);
		if (bounds.Width > 0 && bounds.Height > 0)
		{
			var rs = RenderStyle;

			// A transparent fore color falls back to a black pen.
			using var p = (rs.ForeColor == Color.Transparent ? new Pen(Color.Black, 1) : new Pen(rs.ForeColor, 1));
			int size = bounds.Width - 5, half = (bounds.Height - 2) / 2;
			// Both values become the smaller one. For example, bounds 15 wide and 20 high give
			// size 10 and half 9, so both become 9, and offset 20/2 - 9 = 1 centers the chevron
			// vertically.
			if (half > size) half = size; else size = half;

			int offset = bounds.Height / 2 - half;
			if (_next)
			{
				g.DrawLine(p, bounds.Left + 2, bounds.Top, bounds.Left + 2, bounds.Bottom);
				Point pt = new Point(bounds.Left + 5, bounds.Top + half + offset);
				g.DrawLine(p,
					bounds.Left + 5 + size, bounds.Top + offset,
					pt.X, pt.Y);
				g.DrawLine(p,
					pt.X, pt.Y,
					bounds.Left + 5 + size, bounds.Top + offset + 2 * half);
			}
			else
			{
				g.DrawLine(p, bounds.Right - 2, bounds.Top, bounds.Right - 2, bounds.Bottom);
				Point pt = new Point(bounds.Right - 5, bounds.Top + half + offset);
				g.DrawLine(p,
					bounds.Right - 5 - size, bounds.Top + offset,
					pt.X, pt.Y);
				g.DrawLine(p,
					pt.X, pt.Y,
					bounds.Right - 5 - size, bounds.Top + offset + 2 * half);
			}
		}
	}
}

// Panel linking to another date.
internal class DateLinkPanel : DockPanel
{
	// panel showing an arrow and a text.
	internal DateLinkPanel(
		Style style,
		string text,
		bool isPast,
		TextDirection direction,
		DateTime date)
	{
		// The creation date is kept separately so the Date setter can enable the link only once
		// the date moves away from it.
		this.date = _today = date;

		this.Style = style.Clone();
		this.Style.Disabled = this.Style.Clone();
		// Disabled background colors are darkened copies of the normal ones; disabled text is
		// adjusted by the text rule of AdjustSomeMore.
		this.Style.Disabled.BackColor = GetColor(this.Style.BackColor, false);
		this.Style.Disabled.BackColor2 = GetColor(this.Style.BackColor2, false);

		Style textStyle = new Style();
		textStyle.ForeColor = style.ForeColor == Color.Transparent ? Color.Black : style.ForeColor;
		textStyle.VerticalAlignment = Alignment.Center;
		textStyle.HorizontalAlignment = Alignment.Center;
		if (style.Hot != null)
		{
			textStyle.Hot = textStyle.Clone();
			if (style.Hot.ForeColor != Color.Transparent)
				textStyle.Hot.ForeColor = style.Hot.ForeColor;
		}
		textStyle.Disabled = textStyle.Clone();
		textStyle.Disabled.ForeColor = GetColor(textStyle.ForeColor, true);
		Style arrowStyle = textStyle.Clone();
		arrowStyle.Padding = new Thickness(2);

		// add separator
		this.AddChild(new TextElement(""), DockStyle.Top);
		// Past links draw their arrow pointing left.
		this.collapse = new ArrowElement(arrowStyle, isPast);
		this.AddChild(collapse, DockStyle.Top);
		this.AddChild(new TextElement(""), DockStyle.Bottom);
		// add text
		this.DateElement = new NoWrapValueElement(textStyle, text, direction);
		this.AddChild(this.DateElement, DockStyle.Fill);
		this.Children[0].Height = this.Children[3].Height = 7;
		// make clickable
		this.Focusable = true;
		this.HitTestable = true;
		this.ShowFocusRectangle = false;
		// The link starts disabled and stays so until Date is set to a value different from the
		// creation date.
		Enabled = false;
	}

	/// <summary>
	/// For text, dark channels are lightened and bright ones darkened: 50 becomes 130, 100 becomes
	/// 130, 200 becomes 180. For backgrounds, each channel drops by 16 with a floor of 0, so 10
	/// becomes 0.
	/// </summary>
	static int AdjustSomeMore(int colorValue, bool onText)
	{
		if (onText)
		{
			if (colorValue < 60)
				colorValue += 80;
			else if (colorValue < 180)
				colorValue += 30;
			else
				colorValue -= 20;
		}
		else
		{
			colorValue = Math.Max(0, colorValue - 16);
		}
		return colorValue;
	}

	static Color GetColor(Color color, bool text)
	{
		int r = AdjustSomeMore(color.R, text), g = AdjustSomeMore(color.G, text), b = AdjustSomeMore(color.B, text);
		return Color.FromArgb(color.A, r, g, b);
	}
   
	/// <summary>
	/// Passes the panel's hot state to the arrow and the text so the whole link highlights
	/// together.
	/// </summary>
	protected override void OnStateChanged(Element.ElementFlags oldStates)
	{
		if (DateElement != null)
			collapse.IsHot = DateElement.IsHot = IsHot;
		base.OnStateChanged(oldStates);
	}

	// fields

	// date this panel was created with.
	DateTime _today;
	// date this panel represents.
	DateTime date;

	// element that shows the text.
	private Element DateElement;
	private Element collapse;

	/// <summary>
	/// Goes to the date on click.
	/// </summary>
	/// <param name="e"></param>
	public override void OnClick(EventArgs e)
	{
		// call base class.
		base.OnClick(e);
		if (((MouseEventArgs)e).Button == MouseButtons.Left)
		{
			((ScheduleView)HostControl).Schedule.GoToDate(this.date);
		}
	}

	// Current display date
	internal DateTime Date
	{
		set
		{
			this.date = value;
			// The panel, its arrow and its text are enabled together only when the date differs
			// from the creation date.
			collapse.Enabled = DateElement.Enabled = Enabled = date != _today;
		}
		get { return date; }
	}
}
internal class LeftRoundedDateLinkPanel : DateLinkPanel 
{
	internal LeftRoundedDateLinkPanel(Style style, string text, TextDirection direction, DateTime date) : base(
		style,
		text,
		true,
		direction,
		date)
	{
		Style cs = this.Style.Disabled;
		Style cs1 = this.Style;
		// Rounds the corners on one side of the normal, disabled and hot styles, with the other
		// side left square.
		Corners c = new Corners(0, 6, 0, 6);
		cs1.Corners = c;
		cs.Corners = c;
		if (this.Style.Hot != null)
			this.Style.Hot.Corners = new Corners(0, 6, 0, 6);
	}
}
internal class RightRoundedDateLinkPanel : DateLinkPanel 
{
	internal RightRoundedDateLinkPanel(Style style, string text, TextDirection direction, DateTime date) : base(
		style,
		text,
		false,
		direction,
		date)
	{
		Style cs = this.Style.Disabled;
		Style cs1 = this.Style;
		// Mirrors the left-rounded panel, rounding the opposite corners.
		Corners c = new Corners(6, 0, 6, 0);
		cs1.Corners = c;
		cs.Corners = c;
		if (this.Style.Hot != null)
			this.Style.Hot.Corners = new Corners(6, 0, 6, 0);
	}
}
internal abstract class DateRangeView : AppointmentPanelBase
{
	/// <summary>
	/// Start date remembered when the view height changes; LayoutChildren restores it from a posted
	/// callback.
	/// </summary>
	DateTime? _movedFrom;
	/// <summary>
	/// Pending posted callback; while it is set, no further callback is posted.
	/// </summary>
	IAsyncResult _invoke;

	protected abstract void ApplyDate(DateTime px, bool select);

	internal DateRangeView(ScheduleView a, DayCollection b)
		: base(a, b)
	{
		this.HitTestable = true;
	}

	internal override TimeSpan SlotDuration
	{
		get { return TimeSpan.FromDays(1); }
	}

	internal int GetDayIndex(DateTime value)
	{
		// The vertical position of the date in the first column, used as the scroll offset for
		// that day.
		return ((WeekSectionBase)this.Columns[0]).GetDateTop(value);
	}
	// Current display date has changed
	internal override void NavigateTo(DateTime newDate, bool select)
	{
		// While a resize restore is pending, the target date is replaced so the posted callback
		// applies this date rather than the older start date.
		if (_movedFrom.HasValue)
		{
			_movedFrom = newDate;
		}
		// Selection is passed to ApplyDate only for MonthView; other day-range views apply the
		// date without selecting it.
		ApplyDate(newDate, select && (this is MonthView));
		// With select the range is that single whole day. Otherwise the current selection is moved
		// into the visible range by NavigateDays.
		if (select)
		{
			DateTime idate = newDate.Date;
			this.Schedule.SetSelectedRange(idate, idate.AddDays(1));
		}
		else
			this.NavigateDays(DateCount - 1);

		// Only the first column whose group item is selected gets its selection range updated.
		foreach (WeekSectionBase dp in Columns)
		{
			if (dp.GroupItem.IsSelected)
			{
				dp.SelectRange(Schedule.CurrentDate, Schedule.FocusEnd);
				break;
			}
		}
		SetDirty();
	}

	/// <summary>
	/// Moves the appointment by the distance dragged across cells. For example, last accepted start
	/// Mar 3 10:00, drag started on Mar 3, cell now Mar 5, gives a new start of Mar 5 10:00.
	/// </summary>
	protected override bool TryReassign(AppointmentElement grip, Point screen, DateTime cell)
	{
		bool result = base.TryReassign(grip, screen, cell); 
		var ap = grip.BoundAppointment;
		var oldStart = ap.Start;
		var startValue = ap.DragStartValue;
		if (startValue == DateTime.MinValue)
			startValue = grip.ViewStart;

		ap.Start = ap.LastAcceptedStart.Add(cell.Subtract(startValue));

		return result || ap.Start != oldStart;
	}
	internal override void BuildItems()
	{
		// After the loop this holds the first visible date of the last column; it is applied only
		// if it is set and differs from StartDate.
		DateTime used = DateTime.MinValue;
		foreach (GroupPanelBase dp in Columns)
		{
			used = ((WeekSectionBase)dp).GetFirstVisibleDate();
		}
		if (used != DateTime.MinValue && used != StartDate)
		{
			this.ApplyDate(used, false);
		}
	}

	protected void NavigateDays(int shift)
	{
		DateTime id = Schedule.CurrentDate;
		DateTime next9 = Schedule.FocusEnd;

		// A current date outside StartDate..StartDate+shift is moved to the same offset from the
		// week start inside the visible range. A focus end with a time of day keeps that time on
		// the new day; a midnight end becomes the following midnight.
		if (id.Date < StartDate || id.Date > StartDate.AddDays(shift))
		{
			int addDays = (int)id.Subtract(days.GetFirstWeekDay(id)).TotalDays;
			id = StartDate.AddDays(addDays).Add(id.TimeOfDay);

			next9 = (next9.TimeOfDay.Ticks!=0)?(StartDate.AddDays(addDays).Add(next9.TimeOfDay)):(StartDate.AddDays(addDays+1));
		}
		Schedule.SetSelectedRange(id, next9);
	}

	protected internal override void OnStartDateChanged()
	{
		// Rebuilds the list of DateCount consecutive days from StartDate before the columns
		// rebuild their cells, which read this list.
		visibleDates = new List<DateTime>(this.DateCount);
		DateTime sd = StartDate;
		for (int i = 0; i < DateCount; i++)
		{
			visibleDates.Add(sd);
			sd = sd.AddDays(1);
		}
		visibleDates.Sort();
		foreach (GroupPanelBase dp in Columns)
		{
			((WeekSectionBase)dp).RebuildCells();
		}

		// Appointments are reloaded only when at least one column exists.
		if (Columns.Count > 0)
		{
			base.ReloadAppointments(false);
		}
	}

	#region Layout related

	// measure and arrange children
	protected override void LayoutChildren(Graphics g)
	{
		Rectangle bounds = ContentBounds;
		// relative location for children
		Point childLoc = bounds.Location;
		Size size = Size.Empty;

		// column separator width
		int colSepWidth = GroupTabSize;
		foreach (Element vectorChild in this.Children)
		{
			// Auto-sized children are measured before the columns are arranged.
			if (vectorChild.AutoSize)
			{
				vectorChild.SetFlags(ElementFlags.DesiredSizeValid, true);
				vectorChild.Layout(g);
			}
		}

		if (Theme.GroupTabStyle == GroupTabStyle.Office2016)
			childLoc.Offset(4, 0);

		// arrange columns - offset children.
		foreach (GroupPanelBase dp in Columns)
		{
			dp.Location = childLoc;
			// Columns with zero width keep their place and do not advance the next column, so they
			// take no separator.
			if (dp.Width > 0)
			{
				// offset from left
				childLoc.Offset(dp.Width + colSepWidth, 0);
			}
			// keep column height
			if (dp.Height > size.Height)
				size.Height = dp.Height;
		}
		size.Width = childLoc.X - bounds.X;
		// Removes the separator added after the last column.
		size.Width -= colSepWidth;
		SizeToContent(g, false, size);

		foreach (GroupPanelBase dp in Columns)
		{
			dp.RefreshLayout();
		}
		foreach (GroupPanelBase dp in Columns)
		{
			if (dp.IsDirty)
				dp.Layout(g);
		}

		foreach (Element vectorChild in this.Children)
		{
			if (vectorChild.IsDirty)
				vectorChild.Layout(g);
		}

		// Posts one callback after the resize. It re-applies the remembered date if the start date
		// changed during layout, or else only realigns the scroll; in both cases it clears the
		// pending state.
		if (_movedFrom.HasValue && _invoke == null)
		{
			_invoke = this.View.BeginInvoke(new System.Action(() => {
				if (_movedFrom.HasValue && _movedFrom.Value != this.StartDate)
				{
					ApplyDate(_movedFrom.Value, false);
					_movedFrom = null;
					_invoke = null;
				}
				else
				{
					RefreshColumns();
					_movedFrom = null;
					_invoke = null;
				}
			}));
		}
	}

	protected void RefreshColumns()
	{
		// Scrolls so that the start date's row is at the top, and only sets the position when it
		// differs.
		int sh = -GetDayIndex(StartDate);
		if (View.ScrollPosition.Y != sh)
			View.ScrollPosition = new Point(0, sh);
		foreach (GroupPanelBase dp in Columns)
		{
			dp.LayoutNavigationButtons();
		}
	}

	public override Point GetScrollOrigin()
	{
		if (Columns.Count == 0)
		{
			return new Point(0, 0);
		}
		// The scroll origin sits below all rows above the header row of the first column; their
		// heights are summed.
		WeekSectionBase occ = (WeekSectionBase)Columns[0];
		int d = 0;
		for (int i = 0; i < occ.HeaderRowIndex; i++)
			d += occ.Rows[i].Height;
		return new Point(0, d);
	}
	#endregion

	// remembers the start date when the view height changes
	internal override void OnViewResized(Size a, Size b)
	{
		// Only height changes are recorded, and only once, while the schedule is ready and not
		// being disposed.
		if (Schedule.IsReady && !Schedule.Disposing && !_movedFrom.HasValue && a.Height != b.Height)
			_movedFrom = StartDate;
		base.OnViewResized(a, b);
	}
}
