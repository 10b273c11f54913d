using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.Calendar;

/// <summary>
/// The drop-down of a date editor: its calendar, showing SelectedDate; picking a day sets SelectedDate
/// and closes it, and the editor takes the date when it closes.
/// </summary>
internal class CalendarPopup : ToolStripDropDown
{
    private C1CalendarView calendar;
    private ToolStripControlHost host;
    private DateTime selectedDate;

    public CalendarPopup(DateEditorBase owner)
    {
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
                    selectedDate = calendar.SelectedDate;
                    Close();
                };
                host = new ToolStripControlHost(calendar) { Margin = Padding.Empty, Padding = Padding.Empty, AutoSize = false };
                Items.Add(host);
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
                calendar.SelectedDate = value;
        }
    }

    protected override void OnOpening(CancelEventArgs e)
    {
        // the calendar's settings are in place now: the drop-down takes its size
        if (calendar != null)
            host.Size = calendar.Size = calendar.GetPreferredSize(Size.Empty);
        base.OnOpening(e);
    }
}
