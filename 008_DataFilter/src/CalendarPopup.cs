using System;
using System.Windows.Forms;
using C1.Win.Calendar;

/// <summary>
/// The drop-down of a date editor: its calendar, showing SelectedDate; picking a day sets SelectedDate
/// and closes it, and the editor takes the date when it closes.
/// </summary>
internal class CalendarPopup : ToolStripDropDown
{
    private readonly DateEditorBase owner;
    private C1CalendarView calendar;
    private DateTime selectedDate;

    public CalendarPopup(DateEditorBase owner)
    {
        this.owner = owner;
        AutoClose = true;
        Margin = Padding.Empty;
        Padding = Padding.Empty;
        Closed += (s, e) => owner.OnCalendarClosed();
    }

    public C1CalendarView Calendar
    {
        get
        {
            return calendar;
        }
        set
        {
            calendar = value;
            Items.Clear();
            if (calendar != null)
            {
                calendar.DateSelected += (s, e) =>
                {
                    selectedDate = e.Start;
                    Close();
                };
                Items.Add(new ToolStripControlHost(calendar) { Margin = Padding.Empty, Padding = Padding.Empty });
            }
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
            selectedDate = value;
            if (calendar != null)
                calendar.SetDate(value < calendar.MinDate ? calendar.MinDate : value > calendar.MaxDate ? calendar.MaxDate : value);
        }
    }
}
