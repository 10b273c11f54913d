// Stand-in for the C1.Schedule data engine's storage (used by 020): C1ScheduleStorage holds the
// appointments, categories, contacts, owners, resources, labels and statuses, the calendar settings
// (CalendarInfo), the day index with its bolded dates (DayCollection) and the reminders, which a
// timer fires when due; it imports and exports appointments (Exchange.cs).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;

namespace C1.Schedule
{
    public partial class C1ScheduleStorage : Component
    {
        /// <summary>
        /// Ties calendar settings, appointments, a day index and reminders into one storage.
        /// Setting FirstDate or LastDate to a different day raises SelectedDaysChanged, which the
        /// constructor routes to OnAppointmentsChanged(null), so every appointment's reminder is
        /// rechecked and the bolded dates are rebuilt; for a single appointment, its recurrence
        /// master is rechecked when it has one. DayCollection.Refresh gathers each occurrence's
        /// days, clipped to FirstDate through LastTime, into a sorted set and raises
        /// BoldedDatesChanged only when that set differs from the current list.
        /// ReminderCollection.Update adds or removes a reminder according to ReminderSet and
        /// whether the appointment is still in its collection, and moves an inactive one only when
        /// its due time changed. After the first reminder is added, a one-second WinForms timer
        /// fires due, unfired reminders while iterating a copy, so handlers may change the list.
        /// Dispose unhooks the system time event and disposes the timer.
        /// </summary>
        public C1ScheduleStorage()
        {
            Info = new CalendarInfo();
            AppointmentStorage = new AppointmentStorage(this);
            Days = new DayCollection(this);
            Reminders = new ReminderCollection();
            Info.SelectedDaysChanged += (s, e) => OnAppointmentsChanged(null);
            Microsoft.Win32.SystemEvents.TimeChanged += OnTimeChanged;
        }

        public CalendarInfo Info { get; }
        public AppointmentStorage AppointmentStorage { get; }
        public CategoryStorage CategoryStorage { get; } = new CategoryStorage();
        public ContactStorage ContactStorage { get; } = new ContactStorage();
        public ContactStorage OwnerStorage { get; } = new ContactStorage();
        public ResourceStorage ResourceStorage { get; } = new ResourceStorage();
        public LabelStorage LabelStorage { get; } = new LabelStorage();
        public StatusStorage StatusStorage { get; } = new StatusStorage();
        public DayCollection Days { get; }
        public ReminderCollection Reminders { get; }

        public event EventHandler AppointmentsLoaded;
        public event EventHandler SystemTimeChanged;

        void OnTimeChanged(object sender, EventArgs e) => SystemTimeChanged?.Invoke(this, e);

        internal void OnAppointmentsChanged(Appointment a)
        {
            if (a == null)
                foreach (Appointment app in AppointmentStorage.Appointments) Reminders.Update(app);
            else
                Reminders.Update(a.ParentRecurrence ?? a);
            Days.Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Microsoft.Win32.SystemEvents.TimeChanged -= OnTimeChanged;
                Reminders.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>Calendar settings: culture, range of days, work days and hours, time scale.</summary>
    public class CalendarInfo : INotifyPropertyChanged
    {
        CultureInfo _culture = CultureInfo.CurrentCulture;
        DateTime _first = new DateTime(DateTime.Today.Year - 1, 1, 1), _last = new DateTime(DateTime.Today.Year + 1, 12, 31);
        TimeSpan _scale = TimeSpan.FromMinutes(30), _startDay = TimeSpan.FromHours(9), _endDay = TimeSpan.FromHours(18);
        DayOfWeek _weekStart = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler SelectedDaysChanged;

        public static CultureInfo Culture => CultureInfo.CurrentCulture;

        public CultureInfo CultureInfo { get => _culture; set => Set(ref _culture, value ?? CultureInfo.CurrentCulture, "CultureInfo"); }
        public TimeSpan TimeScale { get => _scale; set => Set(ref _scale, value, "TimeScale"); }
        public TimeSpan StartDayTime { get => _startDay; set => Set(ref _startDay, value, "TimeInterval"); }
        public TimeSpan EndDayTime { get => _endDay; set => Set(ref _endDay, value, "TimeInterval"); }
        public DayOfWeek WeekStart { get => _weekStart; set => Set(ref _weekStart, value, "WeekStart"); }
        public List<DayOfWeek> WorkDays { get; } = new List<DayOfWeek> { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday };
        public bool NoWorkingDays => WorkDays.Count == 0;

        public DateTime FirstDate
        {
            get => _first;
            set { if (Set(ref _first, value.Date, "FirstDate")) SelectedDaysChanged?.Invoke(this, EventArgs.Empty); }
        }

        public DateTime LastDate
        {
            get => _last;
            set { if (Set(ref _last, value.Date, "LastDate")) SelectedDaysChanged?.Invoke(this, EventArgs.Empty); }
        }

        /// <summary>The end of the last day.</summary>
        public DateTime LastTime => _last.AddDays(1);
        public string DateFormatString => _culture.DateTimeFormat.ShortDatePattern;
        public string TimeFormatString => _culture.DateTimeFormat.ShortTimePattern;

        public bool IsWorkingDay(DateTime date) => WorkDays.Contains(date.DayOfWeek);
        public bool IsWorkingInterval(DateTime start, DateTime end) =>
            start.TimeOfDay >= _startDay && end <= start.Date + _endDay;
        public int GetWeekOfYear(DateTime date) =>
            _culture.Calendar.GetWeekOfYear(date, _culture.DateTimeFormat.CalendarWeekRule, _weekStart);
        public DateTime GetFirstWeekDay(DateTime date) => date.Date.AddDays(-(((int)date.DayOfWeek - (int)_weekStart + 7) % 7));

        bool Set<T>(ref T field, T value, string name)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            return true;
        }
    }

    /// <summary>Sorted dates.</summary>
    public class DateList
    {
        public List<DateTime> Items { get; } = new List<DateTime>();

        /// <summary>The first date after <paramref name="date"/>, or DateTime.MaxValue.</summary>
        public DateTime GetNextDate(DateTime date)
        {
            foreach (DateTime d in Items)
                if (d > date.Date) return d;
            return DateTime.MaxValue;
        }

        /// <summary>The last date before <paramref name="date"/>, or DateTime.MinValue.</summary>
        public DateTime GetPreviousDate(DateTime date)
        {
            for (int i = Items.Count - 1; i >= 0; i--)
                if (Items[i] < date.Date) return Items[i];
            return DateTime.MinValue;
        }
    }

    /// <summary>One day and the appointments on it.</summary>
    public class Day
    {
        internal Day(DateTime date, AppointmentList appointments) { Date = date; Appointments = appointments; }
        public DateTime Date { get; }
        public AppointmentList Appointments { get; }
    }

    /// <summary>The days of the calendar range; the days with appointments are bolded.</summary>
    public class DayCollection
    {
        readonly C1ScheduleStorage _storage;
        internal DayCollection(C1ScheduleStorage storage) { _storage = storage; }

        public DateList BoldedDates { get; } = new DateList();
        public event EventHandler BoldedDatesChanged;

        public int Count => (int)(_storage.Info.LastTime - _storage.Info.FirstDate).TotalDays;
        public Day this[DateTime date] => new Day(date.Date, _storage.AppointmentStorage.Appointments.GetOccurrences(date.Date, date.Date.AddDays(1)));
        public DateTime GetFirstWeekDay(DateTime date) => _storage.Info.GetFirstWeekDay(date);
        public DateTime GetLastWeekDay(DateTime date) => GetFirstWeekDay(date).AddDays(6);

        internal void Refresh()
        {
            CalendarInfo info = _storage.Info;
            var dates = new SortedSet<DateTime>();
            foreach (Appointment a in _storage.AppointmentStorage.Appointments.GetOccurrences(info.FirstDate, info.LastTime))
                for (DateTime d = a.Start.Date; d <= a.EndDate && d < info.LastTime; d = d.AddDays(1))
                    if (d >= info.FirstDate) dates.Add(d);
            List<DateTime> items = BoldedDates.Items;
            if (items.Count == dates.Count && dates.SetEquals(items)) return;
            items.Clear();
            items.AddRange(dates);
            BoldedDatesChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>The reminder of an appointment.</summary>
    public class Reminder
    {
        internal Reminder(ReminderCollection owner, Appointment appointment) { Owner = owner; Appointment = appointment; Reset(); }
        internal ReminderCollection Owner { get; }
        public Appointment Appointment { get; }
        /// <summary>When the reminder is due next.</summary>
        public DateTime NextReminderDate { get; internal set; }
        /// <summary>Whether it has fired and waits in the reminder form.</summary>
        public bool IsActive { get; set; }
        internal bool Fired { get; set; }
        internal DateTime Due => Appointment.Start - Appointment.ReminderTimeBeforeStart;
        DateTime _setFor;

        internal bool Reset()
        {
            if (_setFor == Due) return false;
            NextReminderDate = _setFor = Due;
            Fired = false;
            return true;
        }

        /// <summary>Fires the reminder again after <paramref name="time"/>.</summary>
        public void Snooze(TimeSpan time)
        {
            NextReminderDate = DateTime.Now + time;
            Fired = IsActive = false;
            Owner.OnSnooze(this);
        }

        /// <summary>Turns the appointment's reminder off.</summary>
        public void Dismiss()
        {
            IsActive = false;
            Appointment.ReminderSet = false;
            Owner.Update(Appointment);
        }
    }

    /// <summary>The reminders of a storage; a timer fires each one when it is due.</summary>
    public class ReminderCollection : ReadOnlyCollection<Reminder>, IDisposable
    {
        readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer { Interval = 1000 };

        internal ReminderCollection() : base(new List<Reminder>())
        {
            _timer.Tick += (s, e) => CheckDue();
        }

        public event EventHandler<ReminderEventArgs> ReminderAdd;
        public event EventHandler<ReminderEventArgs> ReminderChange;
        public event EventHandler<ReminderEventArgs> ReminderRemove;
        public event EventHandler<ReminderEventArgs> ReminderFire;
        public event EventHandler<ReminderEventArgs> ReminderSnooze;

        internal void Raise(EventHandler<ReminderEventArgs> handler, Reminder r) => handler?.Invoke(this, new ReminderEventArgs(r));
        internal void OnSnooze(Reminder r) => Raise(ReminderSnooze, r);

        public Reminder Find(Appointment a)
        {
            foreach (Reminder r in Items)
                if (r.Appointment == a) return r;
            return null;
        }

        internal void Update(Appointment a)
        {
            Reminder r = Find(a);
            bool wanted = a.ReminderSet && a.ParentCollection != null && a.ParentCollection.Contains(a);
            if (r == null && wanted)
            {
                r = new Reminder(this, a);
                Items.Add(r);
                _timer.Enabled = true;
                Raise(ReminderAdd, r);
            }
            else if (r != null && !wanted)
            {
                Items.Remove(r);
                Raise(ReminderRemove, r);
            }
            else if (r != null && !r.IsActive && r.Reset())
                Raise(ReminderChange, r);
        }

        void CheckDue()
        {
            DateTime now = DateTime.Now;
            foreach (Reminder r in new List<Reminder>(Items))
                if (!r.Fired && r.NextReminderDate <= now)
                {
                    r.Fired = true;
                    Raise(ReminderFire, r);
                }
        }

        public void Dispose() => _timer.Dispose();
    }
}
