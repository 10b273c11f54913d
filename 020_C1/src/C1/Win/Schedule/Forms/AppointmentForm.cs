/*
 * Builds two schedule dialogs. AppointmentForm fills rows from an appointment and shows recurrence
 * rows only when recurrence is requested or already set. On Save it checks the times, copies the
 * controls back inside BeginEdit, asks the schedule to confirm, then either ends or cancels the
 * edit, and adds a new appointment to its collection. ReminderForm keeps due reminders in a list
 * mirrored by a ListBox. Initialize fills it at start and ReminderFire adds to it later. It hides
 * rather than closes when it is emptied or when the user closes it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using C1.Schedule;

namespace C1.Win.Schedule.Forms
{
    /// <summary>Edits an appointment: subject, place, times, status, label, reminder, recurrence, text and lists.</summary>
    internal class AppointmentForm : DialogBase
    {
        /// <summary>
        /// The form reads from this object and Save writes back to the same one; the Delete and
        /// list buttons also act on it directly.
        /// </summary>
        internal readonly Appointment _initialAppointment;
        readonly bool _isNew;
        readonly TextBox _subject, _location, _body;
        readonly DateTimePicker _start, _end;
        readonly CheckBox _allDay, _reminder;
        /// <summary>
        /// _interval and _count, like _recurrence, stay null when no recurrence rows are built.
        /// </summary>
        readonly NumericUpDown _reminderMinutes, _interval, _count;
        readonly ComboBox _status, _label, _recurrence;

        /// <summary>
        /// The shorter overloads default to no recurrence rows and an existing appointment.
        /// </summary>
        internal AppointmentForm(C1Schedule schedule, Appointment app) : this(schedule, app, false, false) { }
        internal AppointmentForm(C1Schedule schedule, Appointment app, bool recurrence) : this(schedule, app, recurrence, false) { }

        /// <summary>
        /// Passing false skips DialogBase's OK and Cancel buttons, because the form adds its own
        /// Save and Cancel below.
        /// </summary>
        internal AppointmentForm(C1Schedule schedule, Appointment app, bool recurrence, bool isNew) : base("Appointment", false)
        {
            Schedule = schedule;
            _initialAppointment = app;
            _isNew = isNew;
            RightToLeft = schedule.RightToLeft;
            // Joins the calendar's date and time formats with a space, so both pickers show and
            // edit the date and the time.
            string format = schedule.CalendarInfo.DateFormatString + " " + schedule.CalendarInfo.TimeFormatString;
            _subject = Row("Subject:", new TextBox { Text = app.Subject });
            _location = Row("Location:", new TextBox { Text = app.Location });
            _start = Row("Start time:", new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = format, Value = app.Start });
            _end = Row("End time:", new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = format, Value = app.End });
            _allDay = Row("", new CheckBox { Text = "All day event", Checked = app.AllDayEvent });
            _status = Row("Show time as:", Combo(schedule.DataStorage.StatusStorage.Statuses, app.BusyStatus));
            _label = Row("Label:", Combo(schedule.DataStorage.LabelStorage.Labels, app.Label));
            _reminder = Row("", new CheckBox { Text = "Reminder (minutes before start):", AutoSize = true, Checked = app.ReminderSet });
            // 10080 minutes is seven days. Math.Min clamps a longer reminder so that assigning
            // Value stays within Maximum, since NumericUpDown throws outside its range.
            _reminderMinutes = Row("", new NumericUpDown { Maximum = 10080, Value = (decimal)Math.Min(10080, app.ReminderTimeBeforeStart.TotalMinutes) });
            // Without this branch _recurrence stays null, and Save uses that to skip the pattern.
            if (recurrence || app.IsRecurring)
            {
                // With no pattern yet, the defaults below are Weekly, every 1, and 10 occurrences.
                RecurrencePattern p = app.IsRecurring ? app.GetRecurrencePattern() : null;
                _recurrence = Row("Recurs:", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
                foreach (RecurrenceTypeEnum t in Enum.GetValues(typeof(RecurrenceTypeEnum)))
                    _recurrence.Items.Add(t);
                _recurrence.SelectedItem = p == null ? RecurrenceTypeEnum.Weekly : p.RecurrenceType;
                _interval = Row("Every:", new NumericUpDown { Minimum = 1, Maximum = 99, Value = p == null ? 1 : p.Interval });
                _count = Row("Occurrences (0: no end):", new NumericUpDown { Maximum = 999, Value = p == null ? 10 : p.Occurrences });
            }
            _body = Row("Notes:", new TextBox { Multiline = true, Height = 80, Text = app.Body, ScrollBars = ScrollBars.Vertical });

            // The button's result is None, so clicking it doesn't close the form by itself; Save
            // closes it only after validation and confirmation pass.
            AcceptButton = AddButton("Save && Close", DialogResult.None);
            ((Button)AcceptButton).Click += (s, e) => Save();
            CancelButton = AddButton("Cancel", DialogResult.Cancel);
            ((Button)CancelButton).Click += (s, e) => Close();
            // Delete is offered only for an existing appointment. It closes the form first, then
            // removes the appointment from the schedule.
            if (!isNew)
                AddButton("Delete", DialogResult.None).Click += (s, e) => { Close(); Schedule.RemoveAppointment(_initialAppointment); };
            // These three edit the appointment's lists straight away, outside Save's BeginEdit, so
            // Cancel doesn't undo them.
            AddButton("Resources...", DialogResult.None).Click += (s, e) => Schedule.EditApplicationResources(_initialAppointment);
            AddButton("Contacts...", DialogResult.None).Click += (s, e) => Schedule.EditApplicationContacts(_initialAppointment);
            AddButton("Categories...", DialogResult.None).Click += (s, e) => Schedule.EditApplicationCategories(_initialAppointment);
        }

        /// <summary>The schedule that opened the form.</summary>
        internal C1Schedule Schedule { get; }

        /// <summary>
        /// Fills a drop-down list and selects the given item by equality with the added items.
        /// </summary>
        static ComboBox Combo<T>(IEnumerable<T> items, T selected)
        {
            var c = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            foreach (T item in items) c.Items.Add(item);
            c.SelectedItem = selected;
            return c;
        }

        void Save()
        {
            Appointment app = _initialAppointment;
            // Checked before BeginEdit, so invalid times leave the appointment untouched and the
            // form open.
            if (_end.Value < _start.Value)
            {
                MessageBox.Show(this, "The end time can't be before the start time.", Text);
                return;
            }
            app.BeginEdit();
            app.Subject = _subject.Text;
            app.Location = _location.Text;
            app.Body = _body.Text;
            app.Start = _start.Value;
            app.End = _end.Value;
            app.AllDayEvent = _allDay.Checked;
            // With nothing selected, the "as" cast stores null.
            app.BusyStatus = _status.SelectedItem as Status;
            app.Label = _label.SelectedItem as C1.Schedule.Label;
            app.ReminderSet = _reminder.Checked;
            // The control's decimal minutes go through double to build the TimeSpan, for example
            // 15 gives 15 minutes.
            app.ReminderTimeBeforeStart = TimeSpan.FromMinutes((double)_reminderMinutes.Value);
            if (_recurrence != null)
            {
                // Changes the existing pattern in place; RecurrencePatternChanged then tells the
                // appointment that its pattern changed.
                RecurrencePattern p = app.GetRecurrencePattern();
                p.RecurrenceType = (RecurrenceTypeEnum)_recurrence.SelectedItem;
                p.Interval = (int)_interval.Value;
                p.Occurrences = (int)_count.Value;
                app.RecurrencePatternChanged();
            }
            // A refusal rolls back every change made since BeginEdit and leaves the form open for
            // more edits.
            if (!Schedule.ConfirmAppointmentSave(app))
            {
                app.CancelEdit();
                return;
            }
            app.EndEdit();
            // A new appointment joins its collection only after its edit is committed.
            if (_isNew) app.ParentCollection.Add(app);
            Close();
        }
    }

    /// <summary>Lists the reminders that are due; each may be dismissed or snoozed.</summary>
    internal class ReminderForm : DialogBase
    {
        /// <summary>
        /// Mirrors _list.Items one for one; Add and Remove always change both.
        /// </summary>
        internal readonly List<Reminder> _reminders = new List<Reminder>();
        readonly C1Schedule _schedule;
        readonly ListBox _list = new ListBox { Height = 120, Width = 320, FormattingEnabled = true };
        readonly ComboBox _snooze = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };

        internal ReminderForm(C1Schedule schedule) : base("Reminders", false)
        {
            _schedule = schedule;
            // Kept above other windows, and centred on the screen because it may appear with no
            // parent.
            TopMost = true;
            StartPosition = FormStartPosition.CenterScreen;
            Table.Controls.Add(_list, 0, 0);
            Table.SetColumnSpan(_list, 2);
            Row("Click Snooze to be reminded again in:", _snooze);
            // Each choice is a TimeSpan; SelectedIndex 0 makes sure Snooze always has one to cast.
            foreach (int m in new[] { 5, 10, 15, 30, 60 })
                _snooze.Items.Add(TimeSpan.FromMinutes(m));
            _snooze.SelectedIndex = 0;
            // Snooze and Dismiss act on the selected reminder only, while Dismiss All acts on
            // every reminder.
            AddButton("Snooze", DialogResult.None).Click += (s, e) => Remove(r => r.Snooze((TimeSpan)_snooze.SelectedItem), false);
            AddButton("Dismiss", DialogResult.None).Click += (s, e) => Remove(r => r.Dismiss(), false);
            AddButton("Dismiss All", DialogResult.None).Click += (s, e) => Remove(r => r.Dismiss(), true);
            AddButton("Open Item", DialogResult.None).Click += (s, e) =>
            {
                // Does nothing when no reminder is selected.
                if (_list.SelectedItem is Reminder r) _schedule.EditAppointment(r.Appointment);
            };
            _list.Format += (s, e) =>
            {
                Appointment a = ((Reminder)e.ListItem).Appointment;
                // Shows the subject, two spaces, then the start in parentheses, in the culture's
                // short date and time.
                e.Value = a.Subject + "  (" + a.Start.ToString("g", _schedule.CalendarInfo.CultureInfo) + ")";
            };
            FormClosing += (s, e) =>
            {
                // Only a close by the user is turned into Hide, so the form and its reminders
                // survive. Closes for other reasons go ahead.
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    Hide();
                }
            };
        }

        /// <summary>Takes the reminders that already fired.</summary>
        internal void Initialize()
        {
            // Picks up the reminders that are already active and shows the form only if there is
            // at least one.
            foreach (Reminder r in _schedule.DataStorage.Reminders)
                if (r.IsActive) Add(r);
            if (_reminders.Count > 0) Show();
        }

        /// <summary>Shows a reminder that fired.</summary>
        internal void ReminderFire(Reminder reminder)
        {
            Add(reminder);
            // Activate follows Show so that an already visible form is brought to the front.
            Show();
            Activate();
        }

        void Add(Reminder r)
        {
            // A reminder that fires again while it is still listed is ignored.
            if (_reminders.Contains(r)) return;
            _reminders.Add(r);
            _list.Items.Add(r);
            _list.SelectedItem = r;
        }

        void Remove(System.Action<Reminder> action, bool all)
        {
            // Dismiss All iterates over a copy because the loop removes from _reminders. Otherwise
            // the selected reminder is the only item, and it may be null.
            foreach (Reminder r in all ? new List<Reminder>(_reminders) : new List<Reminder> { _list.SelectedItem as Reminder })
            {
                if (r == null) continue;
                action(r);
                _reminders.Remove(r);
                _list.Items.Remove(r);
            }
            // Hides the form once the list is empty; otherwise it selects the first reminder so
            // the buttons have a target.
            if (_reminders.Count == 0) Hide();
            else _list.SelectedIndex = 0;
        }
    }
}
