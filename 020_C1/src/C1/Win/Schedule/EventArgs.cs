using System;
using System.Collections.Generic;
using C1.Schedule;
using System.ComponentModel;
using System.Drawing;

namespace C1.Win.Schedule
{
    /// <summary>
    /// Provides data for the SelectionChanged event.
    /// </summary>
    public class SelectionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Handlers get this same array, so writing into it changes what other handlers of the same
        /// event see.
        /// </summary>
        DateTime[] _selection;

        internal SelectionChangedEventArgs(IList<DateTime> values)
        {
            // The values are copied into a new array, so later changes to the source list do not
            // show up in Selection.
            _selection = new DateTime[values.Count];
            for (int index = 0; index < values.Count; index++)
            {
                _selection[index] = values[index];
            }
        }

        internal SelectionChangedEventArgs(DateTime start, DateTime end)
        {
            // The span is inclusive of both ends, so start and end on the same calendar day give
            // one entry and 1 to 3 March give three. Only whole days count: end 10:00 after a
            // start of 11:00 the previous day gives 0 days, so one entry. If end is earlier than
            // start by a day or more, the length goes to zero or below and array creation throws.
            _selection = new DateTime[((TimeSpan)(end - start)).Days + 1];
            for (int index = 0; index < _selection.Length; index++)
            {
                // Each entry keeps the time of day of start, so a start of 09:30 yields 09:30 on
                // every following day.
                _selection[index] = start.AddDays(index);
            }
        }

        /// <summary>
        /// Gets the newly selected dates.
        /// </summary>
        public DateTime[] Selection
        {
            get
            {
                return _selection;
            }
        }
    }

    /// <summary>
    /// Represents time interval by start and end time.
    /// </summary>
    public class TimeInterval
    {
        DateTime _start;
        DateTime _end;

        /// <summary>
        /// Initializes a new instance of the TimeInterval class.
        /// </summary>
        /// <param name="start">Interval's beginning.</param>
        /// <param name="end">Interval's end</param>
        public TimeInterval(DateTime start, DateTime end)
        {
            _start = start;
            _end = end;
        }

        /// <summary>
        /// The beginning of the TimeInterval.
        /// </summary>
        public DateTime Start
        {
            get { return _start; }
            set { _start = value; }
        }

        /// <summary>
        /// The end of the TimeInterval.
        /// </summary>
        public DateTime End
        {
            get { return _end; }
            set { _end = value; }
        }

        /// <summary>
        /// Returns whether the specified date is contained by the TimeInterval.
        /// <para>
        /// <b>Note: </b> The <b>Start</b> values included to TimeInterval, but <b>End</b> values is not.
        /// </para>
        /// </summary>
        /// <param name="date">A date to check whether it is contained in the TimeInterval.</param>
        public bool Contains(DateTime date)
        {
            // Half-open interval: a date equal to End is outside, so adjacent intervals sharing a
            // boundary never both contain it. When End is not after Start, nothing is contained.
            return date >= _start && date < _end;
        }
    }

    /// <summary>
    /// Provides data for the SelectedIntervalChanged event.
    /// </summary>
    public class SelectedIntervalChangedEventArgs : EventArgs
    {
        TimeInterval _interval;

        internal SelectedIntervalChangedEventArgs(TimeInterval interval)
        {
            _interval = interval;
        }

        /// <summary>
        /// Gets a selected time interval.
        /// </summary>
        public TimeInterval Interval
        {
            get
            {
                return _interval;
            }
        }
    }

    /// <summary>
    /// Provides data for the BeforeViewChange event.
    /// </summary>
    public class BeforeViewChangeEventArgs : CancelEventArgs
    {
        ScheduleViewEnum _viewType;
        DateTime[] _dates;

        internal BeforeViewChangeEventArgs()
        {
        }

        /// <summary>
        /// The array is stored as passed, so the caller and the handlers share it.
        /// </summary>
        internal BeforeViewChangeEventArgs(ScheduleViewEnum viewType, DateTime[] dates)
        {
            _viewType = viewType;
            _dates = dates;
        }

        internal BeforeViewChangeEventArgs(ScheduleViewEnum viewType, DateTime dates)
        {
            _viewType = viewType;
            // A single date is wrapped so Dates is always an array for this overload. The
            // parameterless constructor leaves it null.
            _dates = new DateTime[] { dates };
        }

        /// <summary>
        /// Gets or sets the type of the selected view.
        /// </summary>
        public ScheduleViewEnum ViewType
        {
            get
            {
                return _viewType;
            }
            set
            {
                _viewType = value;
            }
        }

        /// <summary>
        /// Gets or sets the dates which should be displayed.
        /// </summary>
        public DateTime[] Dates
        {
            get
            {
                return _dates;
            }
            set
            {
                _dates = value;
            }
        }
    }

    /// <summary>
    /// Provides data for the BeforeContextMenuShow event.
    /// </summary>
    public class BeforeContextMenuShowEventArgs : CancelEventArgs
    {
        internal BeforeContextMenuShowEventArgs(Appointment appointment)
        {
            Appointment = appointment;
            // A null appointment means the menu was opened over a time period rather than over an
            // appointment.
            SelectionType = appointment == null ? SelectionType.Period : SelectionType.Appointment;
        }

        /// <summary>
        /// Gets the Appointment in which context menu is about to be shown.
        /// </summary>
        public Appointment Appointment
        {
            get;
            internal set;
        }

        /// <summary>
        /// Gets the SelectionType is used to indentify Schedule area in which context menu is about to be shown.
        /// </summary>
        public SelectionType SelectionType
        {
            get;
            internal set;
        }
    }

    /// <summary>
    /// Provides data for the BeforeAppointmentTooltipShow event.
    /// </summary>
    public class BeforeAppointmentTooltipShowEventArgs : CancelAppointmentEventArgs
    {
        /// <summary>
        /// The base class stores the appointment; the text passed here replaces the default empty
        /// string.
        /// </summary>
        internal BeforeAppointmentTooltipShowEventArgs(Appointment appointment, string text)
            : base(appointment)
        {
            _text = text;
        }

        string _text = "";

        /// <summary>
        /// Gets or sets the text in the Appointment tooltip.
        /// </summary>
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }
    }

    /// <summary>
    /// Provides data for the BeforeDayTooltipShow event.
    /// </summary>
    public class BeforeDayTooltipShowEventArgs : CancelEventArgs
    {
        string _text = string.Empty;
        DateTime _day;

        internal BeforeDayTooltipShowEventArgs(DateTime day)
        {
            _day = day;
        }

        /// <summary>
        /// Gets or sets the text in the day header tooltip.
        /// </summary>
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        /// <summary>
        /// Gets the day to which tooltip is related.
        /// </summary>
        public DateTime Day
        {
            get { return _day; }
        }
    }

    /// <summary>
    /// Provides data for the BeforeDayFormat event.
    /// </summary>
    public class BeforeDayFormatEventArgs : EventArgs
    {
        /// <summary>
        /// The style is passed through as given, so edits made by a handler to it apply to the day
        /// being painted.
        /// </summary>
        internal BeforeDayFormatEventArgs(DateTime date, Framework.Style style)
        {
            Date = date;
            Style = style;
        }

        /// <summary>
        /// Gets the date of the day.
        /// <para>
        /// This value is equal to <see cref="P:C1.Win.Schedule.DayColumn.Date" /> when event is fired when paint <see cref="T:C1.Win.Schedule.C1Schedule" /> in <see cref="T:C1.ScheduleCore.ScheduleViewEnum" />.<b>DayView</b>, <see cref="T:C1.ScheduleCore.ScheduleViewEnum" />.<b>WorkWeekView</b> or <see cref="T:C1.ScheduleCore.ScheduleViewEnum" />.<b>WeekView</b>.
        /// </para>
        /// This value is equal to <see cref="P:C1.Win.Schedule.MonthView.StartDate" /> when event is fired when paint <see cref="T:C1.Win.Schedule.MonthView" /> in <see cref="T:C1.ScheduleCore.ScheduleViewEnum" />.<b>MonthView</b>.
        /// </summary>
        public DateTime Date
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the style of the day. All changes will affect to the day.
        /// </summary>
        public Framework.Style Style
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Provides data for the BeforeAppointmentFormat event.
    /// </summary>
    public class BeforeAppointmentFormatEventArgs : AppointmentEventArgs
    {
        /// <summary>
        /// Gets or sets the text which will be displayed in the Appointment's body element.
        /// </summary>
        public string Text { get; set; } = "";

        /// <summary>
        /// UIElementDate is fixed at construction and has no setter, unlike Text, Icons and the
        /// colours.
        /// </summary>
        internal BeforeAppointmentFormatEventArgs(Appointment appointment, string text, AppointmentIcons icons, DateTime date)
            : base(appointment)
        {
            Text = text;
            Icons = icons;
            UIElementDate = date;
        }

        /// <summary>
        /// Gets or sets the icons which will be displayed in the Appointment's body element.
        /// </summary>
        public AppointmentIcons Icons
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the icon which will be displayed additionally 
        /// to standart appointment icons in the Appointment's body element.
        /// </summary>
        public System.Drawing.Image CustomIcon
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the date of the day where appointment is located.
        /// </summary>
        /// <remarks>
        /// In most cases, it works like the <see cref="P:Appointment.Start" /> property. 
        /// But in the case of the multiday long appointment, 
        /// it returns still the day of the date when appointment is formatted for drawing while the <see cref="P:Appointment.Start" /> property - 
        /// the first day of this long appointment.
        /// </remarks>
        public DateTime UIElementDate { get; }

        /// <summary>
        /// Gets or sets a color that represents the background color of the appointment.
        /// </summary>
        public Color BackColor { get; set; } = Color.Empty;

        /// <summary>
        /// Gets or sets a color that represents the second background color of the appointment.
        /// </summary>
        public Color BackColor2 { get; set; } = Color.Empty;

        /// <summary>
        /// Gets or sets a color that represents the fore color of the appointment.
        /// </summary>
        public Color ForeColor { get; set; }
    }

    /// <summary>
    /// Provides data for the BeforeTimeFormat event.
    /// </summary>
    public class BeforeTimeFormatEventArgs : EventArgs
    {
        DateTime _start;
        TimeSpan _duration;
        bool _workTime;
        /// <summary>
        /// Empty by default, so the slot keeps its normal colour unless a handler sets one.
        /// </summary>
        Color _background = Color.Empty;
        ScheduleGroupItem _group;

        /// <summary>
        /// Group may be null only if callers pass null; nothing here checks it.
        /// </summary>
        internal BeforeTimeFormatEventArgs(ScheduleGroupItem group, DateTime start, TimeSpan duration, bool workTime)
        {
            _start = start;
            _duration = duration;
            _workTime = workTime;
            _group = group;
        }

        /// <summary>
        /// Gets the group for which the time is formatted.
        /// </summary>
        public ScheduleGroupItem Group
        {
            get { return _group; }
        }

        /// <summary>
        /// Gets the start time of the unit.
        /// </summary>
        /// <remarks>
        /// The unit is an area which can contains appointments.
        /// It has different representations for Schedule Views.
        /// <para>
        /// In <see cref="T:C1.Schedule.TimeUnit" />.<b>Month</b>, 1 unit = 1 day.
        /// </para>
        /// <para>
        /// In other Views, 1 unit = 1 time slot. Size of a time slot can be set with C1Schedule.TimeScale property.
        /// </para>
        /// </remarks>
        public DateTime Start
        {
            get { return _start; }
        }

        /// <summary>
        /// Gets durarion of the unit.
        /// </summary>
        /// <remarks>
        /// The unit is an area which can contains appointments.
        /// It has different representations for Schedule Views.
        /// <para>
        /// In <see cref="T:C1.Schedule.TimeUnit" />.<b>Month</b>, 1 unit = 1 day.
        /// </para>
        /// <para>
        /// In other Views, 1 unit = 1 time slot. Size of a time slot can be set with C1Schedule.TimeScale property.
        /// </para>
        /// </remarks>
        public TimeSpan Duration
        {
            get { return _duration; }
        }

        /// <summary>
        /// Gets or sets whether the specified unit is work time or non-work time.
        /// </summary>
        public bool WorkTime
        {
            get { return _workTime; }
            set { _workTime = value; }
        }

        /// <summary>
        /// Gets or sets the time interval's background color.
        /// </summary>
        public Color Background
        {
            get { return _background; }
            set { _background = value; }
        }
    }

    /// <summary>
    /// Provides data for the AppointmentLinkClicked event.
    /// </summary>
    public class AppointmentLinkClickedEventArgs : AppointmentEventArgs
    {
        System.Windows.Forms.MouseButtons _button;
        string _href;
        string _target;

        /// <summary>
        /// Initializes a new instance of the AppointmentLinkClickedEventArgs class.
        /// </summary>
        /// <param name="button">Identifies which mouse button was pressed</param>
        /// <param name="href">The destination,HREF,of the hyperlink link</param>
        /// <param name="target">A target window, where the HREF link should be loaded.</param>
        internal AppointmentLinkClickedEventArgs(Appointment appointment, System.Windows.Forms.MouseButtons button, string href, string target)
            : base(appointment)
        {
            _button = button;
            _href = href;
            _target = target;
        }

        /// <summary>
        /// Gets which mouse button was clicked.
        /// </summary>
        public System.Windows.Forms.MouseButtons Button
        {
            get
            {
                return _button;
            }
        }

        /// <summary>
        /// Gets The destination,HREF,of the hyperlink.
        /// </summary>
        public string HRef
        {
            get
            {
                return _href;
            }
        }

        /// <summary>
        /// Gets a target window, where the HREF link should be loaded.
        /// </summary>
        public string Target
        {
            get
            {
                return _target;
            }
        }
    }

    /// <summary>
    /// Provides data for the SelectionChangedEvent event.
    /// </summary>
    public class SelectedAppointmentsChangedEventArgs : EventArgs
    {
        AppointmentList _appointments;

        internal SelectedAppointmentsChangedEventArgs(AppointmentList appointments)
        {
            _appointments = appointments;
        }

        /// <summary>
        /// Gets the newly selected Appointments.
        /// </summary>
        public AppointmentList Appointments
        {
            get
            {
                return _appointments;
            }
        }
    }

    /// <summary>
    /// Provides data for the BeforeGroupHeaderFormat event.
    /// </summary>
    public class BeforeGroupHeaderFormatEventArgs : EventArgs
    {
        internal BeforeGroupHeaderFormatEventArgs(ScheduleGroupItem group, Framework.Style style, GroupTabStyle gstyle)
        {
            GroupTabStyle = gstyle;
            Group = group;
            // Names without spaces get a non-breaking space on each side, so a single-word header
            // is padded in the HTML view. Names with a space are used as they are. A null
            // DisplayName throws here.
            if (!group.DisplayName.Contains(" "))
            {
                Html = "&nbsp;" + group.DisplayName + "&nbsp;";
            }
            else
            {
                Html = group.DisplayName;
            }
            Style = style;
        }

        /// <summary>
        /// Gets the group of the Group Header element.
        /// </summary>
        public ScheduleGroupItem Group { get; private set; }

        /// <summary>
        /// Gets or sets HTML string to be displayed in the Group Header element.
        /// </summary>
        public string Html { get; set; }

        /// <summary>
        /// Gets or sets whether the Group Header must be displayed with the triangle shape instead of a rectangle.
        /// </summary>
        [Obsolete("This property is obsolete, use GroupTabStyle property instead.")]
        public bool TriangleTab { get; set; }

        /// <summary>
        /// Gets or sets whether the Group Header tab must be displayed with the triangle shape instead of a rectangle. 
        /// </summary>
        public GroupTabStyle GroupTabStyle { get; set; }

        /// <summary>
        /// Gets or sets a current style of the Group Header element.
        /// </summary>
        public Framework.Style Style { get; set; }
    }

    /// <summary>
    /// Provides data for the XXXExport/XXXImport event.
    /// </summary>
    public class ExchangeEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Data has a public setter, so a handler can swap the object being imported or exported.
        /// Format stays as constructed.
        /// </summary>
        internal ExchangeEventArgs(object data, FileFormatEnum format)
        {
            Data = data;
            Format = format;
        }

        /// <summary>
        /// Gets the Exchanged object.
        /// </summary>
        public object Data { get; set; }

        /// <summary>
        /// Gets the format of the exchange.
        /// </summary>
        public FileFormatEnum Format { get; private set; }
    }
}
