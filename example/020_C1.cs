/*
 * Builds a scheduling demo. The schedule's data storage is filled with three resources, three
 * categories, two contacts and appointments timed from the first day of the current week. The
 * schedule is then laid out beside a calendar linked to it. A local Add function captures the week
 * start and the appointment collection, so every appointment is placed and stored the same way and
 * is returned for further changes. The grouping combo and the theme toggle act only through their
 * event handlers, which run when the user changes them after the part is built.
 */
using System;
using System.Windows.Forms;
using C1.Schedule;
using C1.Win.Schedule;
using C1.Win.Schedule.UI;

namespace Example
{
    partial class MainForm
    {
        // Part 020: a schedule with appointments over this week, a few resources, categories and
        // contacts, and a calendar linked to it (appointments may be dropped on its days); a combo
        // groups the schedule by a GroupBy value; "Default theme" switches both from the System theme
        static Control Part020()
        {
            var schedule = new C1Schedule { Dock = DockStyle.Fill };     // shown in the week view
            var calendar = new C1Calendar { Dock = DockStyle.Fill };
            C1ScheduleStorage data = schedule.DataStorage;
            var rooms = new[] { new Resource("Room A"), new Resource("Room B"), new Resource("Projector") };
            var kinds = new[] { new Category("Work"), new Category("Travel"), new Category("Family") };
            foreach (Resource r in rooms) data.ResourceStorage.Resources.Add(r);
            foreach (Category c in kinds) data.CategoryStorage.Categories.Add(c);
            data.ContactStorage.Contacts.Add(new Contact("Ann"));
            data.ContactStorage.Contacts.Add(new Contact("Bob"));

            // Day offsets passed to Add count from this date. With a Monday week start, Add(1, 9,
            // ...) gives Tuesday at 09:00.
            DateTime week = data.Info.GetFirstWeekDay(DateTime.Today);
            AppointmentCollection apps = data.AppointmentStorage.Appointments;
            // The start is the week start plus day days plus hour hours, and the duration is hours
            // long. For example, Add(4, 11, 1.5, ...) starts on day 4 at 11:00 and lasts 90
            // minutes. The room's text also becomes the Location.
            Appointment Add(int day, double hour, double hours, string subject, Resource room, Category kind)
            {
                var a = new Appointment(week.AddDays(day).AddHours(hour), TimeSpan.FromHours(hours)) { Subject = subject, Location = room.Text };
                a.Resources.Add(room);
                a.Categories.Add(kind);
                apps.Add(a);
                return a;
            }
            Add(1, 9, 1, "Team meeting", rooms[0], kinds[0]);
            Add(2, 13, 2, "Client visit", rooms[1], kinds[1]);
            // The appointment is already in the collection when AllDayEvent is set, because the
            // flag goes on the returned object.
            Add(3, 0, 24, "Conference", rooms[2], kinds[1]).AllDayEvent = true;
            Add(4, 11, 1.5, "Lunch with Ann", rooms[1], kinds[2]);
            Add(5, 15, 1, "Review", rooms[2], kinds[0]);
            // The stand-up lasts 0.25 hours (15 minutes) from 08:30 on day 1. Daily with five
            // occurrences, it repeats on days 1 through 5.
            RecurrencePattern standUp = Add(1, 8.5, 0.25, "Stand-up", rooms[0], kinds[0]).GetRecurrencePattern();
            standUp.RecurrenceType = RecurrenceTypeEnum.Daily;
            standUp.Occurrences = 5;
            Appointment call = Add(0, 0, 0.5, "Phone call (reminder)", rooms[0], kinds[0]);
            // The week-based start that Add gave it is replaced by a time 15 minutes 20 seconds
            // from now. The reminder therefore belongs to an appointment that starts shortly after
            // the part is built, whatever day that is.
            call.Start = DateTime.Now.AddMinutes(15).AddSeconds(20);
            call.ReminderSet = true;

            schedule.ViewType = ScheduleViewEnum.WeekView;
            calendar.Schedule = schedule;
            var panel = new Panel();
            panel.Controls.Add(schedule);
            panel.Controls.Add(new Splitter { Dock = DockStyle.Left });
            var left = new Panel { Dock = DockStyle.Left, Width = 230 };
            var theme = new CheckBox { Text = "Default theme", Appearance = Appearance.Button, Dock = DockStyle.Bottom };
            theme.CheckedChanged += (s, e) =>
            {
                // This handler runs only when the box is toggled. Until the first click, both
                // controls keep the themes they were created with.
                schedule.Theme = ScheduleTheme.GetTheme(theme.Checked ? VisualStyle.Default : VisualStyle.System);
                calendar.Theme = theme.Checked ? CalendarTheme.Default : CalendarTheme.System;
            };
            // appointments may be dropped on the calendar's days; the combo groups the schedule
            schedule.AllowDrop = calendar.AllowDrop = true;
            var groupBy = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Bottom };
            groupBy.Items.AddRange(new object[] { "No grouping", "Category", "Contact", "Owner", "Resource" });
            // This is set before the handler is attached, so it does not fire and GroupBy keeps
            // its initial value.
            groupBy.SelectedIndex = 0;
            // Index 0 maps to an empty string. Every other item's text is used directly, so
            // picking "Resource" sets GroupBy to "Resource".
            groupBy.SelectedIndexChanged += (s, e) => schedule.GroupBy = groupBy.SelectedIndex == 0 ? "" : (string)groupBy.SelectedItem;
            left.Controls.Add(calendar);
            left.Controls.Add(groupBy);
            left.Controls.Add(theme);
            // WinForms docks controls from the end of the Controls collection. Added last, this
            // panel docks first at the far left, the splitter sits against it, and the Fill
            // schedule takes what remains. The same rule puts theme below groupBy at the bottom of
            // left.
            panel.Controls.Add(left);
            return panel;
        }
    }
}
