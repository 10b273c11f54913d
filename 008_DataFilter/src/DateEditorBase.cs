/*
 * Provides a date editor built from a text box that fills the panel and a drop-down button docked
 * on the right, with a popup calendar that is created the first time it opens. SelectedDate is the
 * shared state. Setting it pushes the date into the text box and raises ValueChanged, ShowCalendar
 * copies it into the popup, and OnCalendarClosed reads the popup's date back. Subclasses supply
 * the calendar settings, the allowed date range and a hook that runs before the calendar is shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.DataFilter;
using C1.Framework;
using C1.Win.Calendar;
using C1.Win.DataFilter;
using C1.Win.Themes;

internal abstract class DateEditorBase : DockPanel
{
	private DateTime selectedDate;
	private DropDownButton dropDownButton;
	private bool isDropDownOpen;
	private CalendarPopup calendarPopup;
	private long closedTicks;
	private readonly DateTimeTextBox editor;

	public DateEditorBase(string text = "")
	{
		Style = new Style();
		editor = new DateTimeTextBox(this)
		{
			Style = new Style()
			{
				WordWrap = false
			}
		};

		Editor.SetText(text);

		dropDownButton = new DropDownButton(this)
		{
			Style = new Style(this)
			{
				Name = "DropDownButton",
				BackImageAlignment = ImageAlignment.Center,
				BackImageScaling = ImageScaling.None
			}
		};
		ButtonWidth = DpiScaler.Scale(15);
		AddChild(dropDownButton, DockStyle.Right);
		AddChild(editor, DockStyle.Fill);

		calendarPopup = new CalendarPopup(this);
		// selectedDate still holds default(DateTime) here, so that is the value the editor gets. A
		// later assignment of default(DateTime) to SelectedDate raises no ValueChanged, because
		// the setter compares first.
		SetEditorDate(SelectedDate);
	}
	public void Dispose()
	{
		// The guard lets Dispose be called more than once without disposing the popup twice.
		if (!calendarPopup.IsDisposed)
		{
			calendarPopup.Dispose();
		}
	}

	public DateTimeTextBox Editor
	{
		get
		{
			return editor;
		}
	}

	public int ButtonWidth
	{
		get
		{
			return dropDownButton.Width;
		}

		set
		{
			dropDownButton.Width = value;
		}
	}

	public DateTime SelectedDate
	{
		get
		{
			return selectedDate;
		}

		set
		{
			if (selectedDate != value)
			{
				selectedDate = value;
				SetEditorDate(value);
				OnValueChanged();
			}
		}
	}

	public bool IsDropDownOpen
	{
		get
		{
			return isDropDownOpen;
		}

		set
		{
			if (isDropDownOpen != value)
			{
				isDropDownOpen = value;
				// The calendar is built only on the first open, but the settings are reapplied on
				// every open, so settings that change between openings take effect.
				if (value)
				{
					if (calendarPopup.Calendar == null)
					{
						calendarPopup.Calendar = CreateCalendar();
					}
					ApplyCalendarSettings();
					ShowCalendar();
				}
				else
				{
					calendarPopup.Close();
				}
			}
		}
	}

	public bool HasFocus
	{
		get
		{
			return Editor.Control.Focused;
		}
	}

	private void ApplyCalendarSettings()
	{
		var calendar = calendarPopup.Calendar;
		var settings = GetCalendarSettings();

		calendar.FirstDayOfWeek = settings.FirstDayOfWeek;
		calendar.Calendar = settings.Calendar;
		calendar.CurrentCulture = settings.CurrentCulture;
		calendar.CalendarWeekRule = settings.CalendarWeekRule;
		calendar.ShowToday = settings.ShowToday;
		calendar.ShowArrowButtons = settings.ShowArrowButtons;
		calendar.ShowWeekNumbers = settings.ShowWeekNumbers;
		calendar.VerticalOrientationLayout = settings.VerticalOrientationLayout;
	}

	public void SetEditorDate(DateTime date)
	{
		Editor.Value = date;
	}

	private void ShowCalendar()
	{
		var calendar = calendarPopup.Calendar;
		calendar.MaxDate = GetMaxDate();
		calendar.MinDate = GetMinDate();
		calendarPopup.SelectedDate = SelectedDate;

		// This requires the host control to be an XView. In right-to-left layout the anchor moves
		// to the bottom-right corner and the popup opens BelowLeft. For example, bounds
		// (10,20,100,24) give (10,44) normally and (110,44) in right-to-left.
		Rectangle bounds = ((XView)HostControl).GetBounds(this);

		bool rightToLeft = RightToLeft;
		ToolStripDropDownDirection direction = rightToLeft ? ToolStripDropDownDirection.BelowLeft : ToolStripDropDownDirection.BelowRight;
		Point location = bounds.Location;
		if (rightToLeft)
		{
			location.X = bounds.Right;
		}
		location.Y += bounds.Height;

		OnBeforeShowCalendar();
		calendar.GetPreferredSize(System.Drawing.Size.Empty);
		calendarPopup.Show(HostControl, location, direction);
	}

	public void ToggleDropDown()
	{
		if (IsDropDownOpen)
		{
			IsDropDownOpen = false;
		}
		else
		{
			// prevent hidden popup reopening
			if ((DateTime.UtcNow.Ticks - closedTicks) > 2000000)
			{
				IsDropDownOpen = true;
			}
		}
	}
	public void OnCalendarClosed()
	{
		SelectedDate = calendarPopup.SelectedDate;
		// The setter only updates the editor when the date changes. This explicit call rewrites
		// the editor even when the user picked the same date.
		SetEditorDate(SelectedDate);
		IsDropDownOpen = false;
		closedTicks = DateTime.UtcNow.Ticks;
	}

	private C1CalendarView CreateCalendar()
	{
		var calendar = new C1CalendarView();
		calendar.AutoSize = true;
		calendar.MaxSelectionCount = 1;
		calendar.ShowWeekNumbers = false;
		// Runs before the new calendar is stored in calendarPopup.Calendar, and again in ShowCalendar. On
		// the first open it therefore runs twice, the first time with calendarPopup.Calendar still null.
		OnBeforeShowCalendar();
		return calendar;
	}

	public virtual void ApplyStyle(BaseStyle style)
	{
	}

	public void ApplyTheme(BaseThemeProvider themeProvider)
	{
		var calendar = calendarPopup?.Calendar;
		if (calendar != null)
		{
			((Control)calendar).Font = Editor.GetFont();
			calendar.ThemeChanged(themeProvider.InnerTheme);
		}
	}

	#region value support

	public event EventHandler ValueChanged;

	protected void OnValueChanged()
	{
		ValueChanged?.Invoke(this, EventArgs.Empty);
	}

	#endregion

	#region abstracts

	/// <summary>
	/// GetMinDate and GetMaxDate are read on every open, and the settings are applied before the
	/// range and the date.
	/// </summary>
	protected abstract CalendarSettings GetCalendarSettings();
	protected abstract DateTime GetMinDate();
	protected abstract DateTime GetMaxDate();
	protected abstract void OnBeforeShowCalendar();

	#endregion
}
