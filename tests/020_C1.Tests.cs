using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using C1.Schedule;
using C1.Schedule.Printing;
using C1.Win.Schedule;
using C1.Win.Schedule.UI;
using Xunit;

namespace Part020
{
    // The controls' constructors ask for a licence first, which tests never get. The tests start each
    // control's constructor (field initializers, base control); where the licence code refuses and the
    // constructor stops at the check, they do the rest of the constructor the way it runs once the
    // check passes (after a first refusal the licence code itself may let later constructions run).
    static class Build
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        internal static void Set(object o, string field, object value) => o.GetType().GetField(field, All).SetValue(o, value);
        internal static object Get(object o, string field) => o.GetType().GetField(field, All).GetValue(o);
        internal static object Call(object o, string method, params object[] args) => o.GetType().GetMethod(method, All).Invoke(o, args);
        static T On<T>(object o, string method) where T : class => (T)(object)Delegate.CreateDelegate(typeof(T), o, method);

        static T Begin<T>(out bool stopped)
        {
            var c = (T)FormatterServices.GetUninitializedObject(typeof(T));
            try
            {
                typeof(T).GetConstructor(Type.EmptyTypes).Invoke(c, null);
                stopped = false;
            }
            catch (TargetInvocationException e) when (e.InnerException is LicenseException)
            {
                stopped = true;
            }
            return c;
        }

        internal static C1Schedule Schedule()
        {
            C1Schedule s = Begin<C1Schedule>(out bool stopped);
            if (!stopped)
                return s;
            s.Size = new Size(640, 480);
            Set(s, "_printInfo", new PrintInfo(s));
            Set(s, "_settingsShowContextMenu", true);
            Set(s, "_settingsShowReminderForm", true);
            Call(s, "SetVisualStyle", VisualStyle.System);
            Call(s, "InitializeComponent");
            C1ScheduleStorage ss = s.DataStorage;
            ss.Days.BoldedDatesChanged += On<EventHandler>(s, "CalendarInfoBoldedDatesChanged");
            Set(s, "_settingsAppointments", ss.AppointmentStorage.Appointments);
            Set(s, "_settingsSelectedAppointments", new AppointmentList(ss.AppointmentStorage.Appointments));
            Set(s, "_settingsReminders", ss.Reminders);
            s.selectedDates = new List<DateTime>();
            foreach (string menu in new[] { "_timeAsDropDown", "_labelDropDown" })
                Set(s, menu, new ToolStripDropDownMenu());
            s.ContextMenuStrip = new ContextMenuStrip();
            Set(s, "_defaultContextMenu", s.ContextMenuStrip);
            DateTime today = DateTime.Today;
            Set(s, "_settingsCurrentDate", today);
            Set(s, "_settingsLastTime", today.AddDays(1));
            Set(s, "_settingsSelectedInterval", new TimeInterval(today, today.AddDays(1)));
            s.CalendarInfo.SelectedDaysChanged += On<EventHandler>(s, "OnCalendarInfoSelectedDaysChanged");
            s.CalendarInfo.PropertyChanged += On<PropertyChangedEventHandler>(s, "CalendarInfoPropertyChanged");
            var all = new ScheduleGroupItemCollection();
            var visible = new ScheduleGroupItemCollection();
            Set(s, "_groupItemsCollection", all);
            var empty = (ScheduleGroupItem)Activator.CreateInstance(typeof(ScheduleGroupItem), All, null, new object[] { s, null }, null);
            all.Add(empty);
            visible.Add(empty);
            Set(s, "_visibleGroupItemsCollection", visible);
            Set(s, "_suspendedBaseFont", s.Font);
            visible.CollectionChanged += On<System.Collections.Specialized.NotifyCollectionChangedEventHandler>(s, "VisibleGroupItemsCollectionChanged");
            ss.ResourceStorage.Resources.CollectionChanged += On<System.Collections.Specialized.NotifyCollectionChangedEventHandler>(s, "ResourceCollectionChanged");
            ss.CategoryStorage.Categories.CollectionChanged += On<System.Collections.Specialized.NotifyCollectionChangedEventHandler>(s, "CategoryCollectionChanged");
            return s;
        }

        internal static C1Calendar Calendar()
        {
            C1Calendar c = Begin<C1Calendar>(out bool stopped);
            if (stopped)
                Call(c, "Initialize");
            return c;
        }

        // A schedule on a form, its handle made (which ends its initialization and builds the view).
        internal static C1Schedule Shown(out Form form)
        {
            C1Schedule s = Schedule();
            form = new Form { Size = new Size(800, 600) };
            s.Dock = DockStyle.Fill;
            form.Controls.Add(s);
            form.Show();
            Application.DoEvents();
            return s;
        }
    }

    public class ScheduleJobTests : IDisposable
    {
        readonly Form form;
        readonly C1Schedule schedule;
        readonly AppointmentCollection apps;
        readonly DateTime monday = new DateTime(2026, 12, 14);

        public ScheduleJobTests()
        {
            schedule = Build.Shown(out form);
            apps = schedule.DataStorage.AppointmentStorage.Appointments;
            schedule.GoToDate(monday);
        }

        public void Dispose() => form.Dispose();

        Appointment Add(DateTime start, double hours, string subject)
        {
            var a = new Appointment(start, TimeSpan.FromHours(hours)) { Subject = subject };
            apps.Add(a);
            return a;
        }

        static IEnumerable<C1.Framework.Element> Flatten(C1.Framework.Element e)
        {
            yield return e;
            foreach (C1.Framework.Element c in e.Children)
                if (c != null)
                    foreach (var d in Flatten(c)) yield return d;
        }

        [Fact]
        public void ViewsShowTheAppointmentsAndBrowseMovesTheDates()
        {
            Add(monday.AddHours(10), 1, "Meeting");
            foreach (ScheduleViewEnum view in Enum.GetValues(typeof(ScheduleViewEnum)))
            {
                schedule.ViewType = view;
                Application.DoEvents();
                Assert.Equal(view, schedule.ViewType);
                Assert.Contains(Flatten(schedule.View.Element).OfType<AppointmentElement>(), e => e.BoundAppointment.Subject == "Meeting");
            }
            schedule.ViewType = ScheduleViewEnum.DayView;
            schedule.GoToDate(monday.AddDays(2));
            Assert.Equal(new[] { monday.AddDays(2) }, schedule.SelectedDates);
            schedule.View.ScrollBy(1);
            Assert.Equal(new[] { monday.AddDays(3) }, schedule.SelectedDates);
            schedule.RaiseSelectionChanged(new SelectionChangedEventArgs(new[] { monday, monday, monday.AddDays(1) }));
            Assert.Equal(new[] { monday, monday.AddDays(1) }, schedule.SelectedDates);
            // in the month view a click on a Wednesday sets the anchor; shift-clicks on the Friday after and then
            // on the Tuesday a week before select from the anchor to the clicked day
            schedule.ViewType = ScheduleViewEnum.MonthView;
            Application.DoEvents();
            var month = (WeekSectionBase)Panel.Columns[0];
            MouseEventArgs At(DateTime day)
            {
                Point p = Enumerable.Range(0, schedule.View.Height / 4).SelectMany(y => Enumerable.Range(0, schedule.View.Width / 4).Select(x => new Point(x * 4, y * 4)))
                    .First(q => Panel.GetDateAt(Panel.ToContentPoint(q)) == day);
                return new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0);
            }
            month.OnMouseDown(At(monday.AddDays(9)));
            WithShift(() => month.OnMouseDown(At(monday.AddDays(11))));
            Assert.Equal((monday.AddDays(9), monday.AddDays(12)), (schedule.SelectedInterval.Start, schedule.SelectedInterval.End));
            WithShift(() => month.OnMouseDown(At(monday.AddDays(1))));
            Assert.Equal((monday.AddDays(1), monday.AddDays(10)), (schedule.SelectedInterval.Start, schedule.SelectedInterval.End));
            Assert.Equal(monday.AddDays(9), schedule.CurrentDate);
            // with weekends hidden in a Monday-first month, the last week's Saturday has no header,
            // rather than that week's Monday
            schedule.CalendarInfo.WeekStart = DayOfWeek.Monday;
            schedule.ShowWeekends = false;
            Application.DoEvents();
            DateTime last = schedule.CalendarInfo.LastDate;
            DateTime saturday = last.AddDays(5 - ((int)last.DayOfWeek + 6) % 7);
            Assert.Null(Build.Call(Panel.Columns[0], "GetHeader", saturday));
        }

        // Holds Shift down for Control.ModifierKeys (Mono's X11 keyboard state) while the action runs.
        static void WithShift(System.Action action)
        {
            Type x11 = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11");
            object keyboard = x11.GetField("Keyboard", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            var keys = (byte[])keyboard.GetType().GetField("key_state_table", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(keyboard);
            keys[(int)Keys.ShiftKey] = 0x80;
            try { action(); }
            finally { keys[(int)Keys.ShiftKey] = 0; }
        }
    
        AppointmentPanelBase Panel => (AppointmentPanelBase)schedule.View.Element;
        AppointmentElement ElementOf(Appointment a) => Flatten(schedule.View.Element).OfType<AppointmentElement>().First(e => e.BoundAppointment == a);

        [Fact]
        public void AppointmentIsSelectedMovedByKeysAndDeleted()
        {
            Appointment a = Add(monday.AddHours(10), 1, "Meeting");
            var changed = new List<Appointment>();
            var deleted = new List<Appointment>();
            int selections = 0;
            schedule.AppointmentChanged += (s, e) => changed.Add(e.Appointment);
            schedule.AppointmentDeleted += (s, e) => deleted.Add(e.Appointment);
            schedule.SelectedAppointmentsChanged += (s, e) => selections++;
            Panel.SelectItem(ElementOf(a), true);
            Assert.Same(a, schedule.SelectedAppointments.Single());
            Assert.Equal(1, selections);
            Panel.HandleKeyDown(ElementOf(a), new KeyEventArgs(Keys.Down));
            Assert.Equal(monday.AddHours(10.5), a.Start);
            Assert.Equal(new[] { a }, changed);
            Panel.HandleKeyDown(ElementOf(a), new KeyEventArgs(Keys.Delete));
            Assert.Equal(new[] { a }, deleted);
            Assert.DoesNotContain(a, apps);
            // in the week view Down moves an all-day event a day on, as Up moves it a day back
            schedule.ViewType = ScheduleViewEnum.WeekView;
            Application.DoEvents();
            Appointment allDay = Add(monday.AddDays(1), 24, "Conference");
            allDay.AllDayEvent = true;
            Panel.HandleKeyDown(ElementOf(allDay), new KeyEventArgs(Keys.Down));
            Assert.Equal(monday.AddDays(2), allDay.Start);
        }

        [Fact]
        public void InPlaceEditBoxOpensOverItsAppointment()
        {
            Appointment a = Add(monday.AddHours(10), 1, "Meeting");
            // F2 in the week view opens the edit box over the appointment
            schedule.ViewType = ScheduleViewEnum.WeekView;
            Application.DoEvents();
            Panel.SelectItem(ElementOf(a), true);
            ElementOf(a).OnKeyDown(new KeyEventArgs(Keys.F2));
            for (int i = 0; i < 40 && !schedule.View.Controls.OfType<TextBox>().Any(t => t.Visible); i++)
            {
                System.Threading.Thread.Sleep(50);      // the editor starts after a double-click time
                Application.DoEvents();
            }
            var box = schedule.View.Controls.OfType<TextBox>().Single(t => t.Visible);
            var hit = schedule.View.HitTest(new Point(box.Left + box.Width / 2, box.Top + box.Height / 2));
            Assert.True(hit == ElementOf(a) || hit?.IsChildOf(ElementOf(a)) == true);
        }

        [Fact]
        public void AClickOnTheSubjectSelectsTheAppointment()
        {
            Appointment a = Add(monday.AddHours(10), 1, "Meeting");
            schedule.ViewType = ScheduleViewEnum.WeekView;
            Application.DoEvents();
            var view = schedule.View;
            Point p = Enumerable.Range(0, view.Height / 4).SelectMany(y => Enumerable.Range(0, view.Width / 4).Select(x => new Point(x * 4, y * 4)))
                .First(q => view.HitTest(q)?.Parent is C1.Framework.Html.HtmlElement h && h.IsChildOf(ElementOf(a)));
            var e = new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0);
            Build.Call(view, "OnMouseDown", e);
            Build.Call(view, "OnMouseUp", e);
            Assert.Same(a, schedule.SelectedAppointments.Single());
        }

        [Fact]
        public void InPlaceEditingFollowsEditOptionsAndBeforeAppointmentEdit()
        {
            Appointment a = Add(monday.AddHours(10), 1, "Meeting");
            Assert.True(schedule.ConfirmInplaceEdit(a));
            schedule.BeforeAppointmentEdit += (s, e) => e.Cancel = e.Appointment.Subject == "Locked";
            a.Subject = "Locked";
            Assert.False(schedule.ConfirmInplaceEdit(a));
            a.Subject = "Open";
            schedule.EditOptions = EditOptions.All & ~EditOptions.AllowInplaceEdit;
            Assert.False(schedule.ConfirmInplaceEdit(a));
        }

        void ClickMenu(string name)
        {
            var item = new ToolStripMenuItem(name) { Name = name };
            schedule.ContextMenuStrip.Items.Add(item);
            Build.Call(schedule, "OnMenuItemClick", schedule.ContextMenuStrip, new ToolStripItemClickedEventArgs(item));
        }

        [Fact]
        public void ContextMenuCommandsAndAppointmentMenu()
        {
            ClickMenu("Next7Days");
            Assert.Equal(Enumerable.Range(0, 7).Select(i => DateTime.Today.AddDays(i)), schedule.SelectedDates);
            ClickMenu("15");
            Assert.Equal(TimeSpan.FromMinutes(15), schedule.CalendarInfo.TimeScale);

            Appointment a = Add(monday.AddHours(10), 1, "Meeting");
            schedule.SelectAppointment(a, false);
            schedule.PrintInfo.IsPrintingEnabled = false;
            Build.Call(schedule, "BuildAppointmentMenu", a);
            string[] names = schedule.ContextMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Name).ToArray();
            foreach (string name in new[] { "Open", "SaveAs", "ShowTimeAs", "Label", "Categories", "Contacts", "Resources", "Remove" })
                Assert.Contains(name, names);
            // a press on no item of the Label or Show Time As drop-down does nothing; one on an item sets it
            var labels = (ToolStripDropDownMenu)Build.Get(schedule, "_labelDropDown");
            (C1.Schedule.Label label, Status status) = (a.Label, a.BusyStatus);
            Build.Call(schedule, "OnLabelDropDownMenuSelect", labels, new MouseEventArgs(MouseButtons.Left, 1, -5, -5, 0));
            Build.Call(schedule, "OnTimeAsDropDownMenuSelect", Build.Get(schedule, "_timeAsDropDown"), new MouseEventArgs(MouseButtons.Left, 1, -5, -5, 0));
            Assert.Equal((label, status), (a.Label, a.BusyStatus));
            labels.Show(schedule, Point.Empty);
            Rectangle business = labels.Items[2].Bounds;
            Build.Call(schedule, "OnLabelDropDownMenuSelect", labels, new MouseEventArgs(MouseButtons.Left, 1, business.X + 5, business.Y + 5, 0));
            Assert.Same(labels.Items[2].Tag, a.Label);
            ToolStripItem remove = schedule.ContextMenuStrip.Items["Remove"];
            Build.Call(schedule, "OnAppointmentMenuItemClick", a, remove);
            Assert.DoesNotContain(a, apps);
        }

        [Fact]
        public void DeletingOneOccurrenceRemovesOnlyItsElement()
        {
            schedule.ViewType = ScheduleViewEnum.WeekView;
            var daily = new Appointment(monday.AddHours(8), TimeSpan.FromHours(0.25)) { Subject = "Stand-up" };
            RecurrencePattern p = daily.GetRecurrencePattern();
            p.RecurrenceType = RecurrenceTypeEnum.Daily;
            p.Occurrences = 5;
            apps.Add(daily);
            Appointment tuesday = apps.GetOccurrences(daily, monday, monday.AddDays(7))[1];
            tuesday.Delete();
            var shown = Flatten(schedule.View.Element).OfType<AppointmentElement>().Select(e => e.BoundAppointment).ToList();
            Assert.Equal(4, shown.Count(x => x.Subject == "Stand-up"));
            Assert.DoesNotContain(tuesday, shown);
        }

        [Fact]
        public void ScrolledDayViewsAndTimeLineKeepTheirPositionThroughLayout()
        {
            foreach (ScheduleViewEnum view in new[] { ScheduleViewEnum.WeekView, ScheduleViewEnum.TimeLineView })
            {
                schedule.ViewType = view;
                Application.DoEvents();
                var days = (ScrollableDayView)schedule.View.Element;
                days.ScrollOffset = -100;
                days.SetDirty();
                schedule.View.Invalidate();
                schedule.View.Update();
                Assert.Equal(-100, days.ScrollOffset);
            }
        }

        [Fact]
        public void AppointmentIsDrawnInItsLabelColour()
        {
            Appointment a = Add(monday.AddHours(2), 1, "Meeting");
            C1.Schedule.Label important = schedule.DataStorage.LabelStorage.Labels[1];
            a.Label = important;
            schedule.ViewType = ScheduleViewEnum.WeekView;
            Application.DoEvents();
            Rectangle r = schedule.View.GetBounds(ElementOf(a));
            using (var shot = new Bitmap(schedule.View.Width, schedule.View.Height))
            {
                schedule.View.DrawToBitmap(shot, new Rectangle(Point.Empty, shot.Size));
                Assert.Equal(important.Color.ToArgb(), shot.GetPixel(r.X + r.Width / 2, r.Bottom - 6).ToArgb());
                // the "Show time as" strip at its left edge from the first view on
                Assert.Equal(a.BusyStatus.Color.ToArgb(), shot.GetPixel(r.X + 3, r.Y + r.Height / 2).ToArgb());
            }
        }

        ScrollableDayView Scrolled(ScheduleViewEnum view, int offset)
        {
            schedule.ViewType = view;
            Application.DoEvents();
            var days = (ScrollableDayView)schedule.View.Element;
            days.ScrollOffset = offset;
            schedule.View.Invalidate();
            schedule.View.Update();
            return days;
        }

        [Fact]
        public void DayViewStaysWhereItIsWhenItReloadsAndReachesTheEndOfTheDay()
        {
            // the whole day selected shows in the all-day row: the view opens at its top and a reload
            // does not scroll to the day's last slot
            ScrollableDayView days = Scrolled(ScheduleViewEnum.WeekView, 0);
            Assert.Equal(0, days.ScrollOffset);
            days.ScrollOffset = -100;
            days.ReloadAppointments(true);
            schedule.View.Update();
            Assert.Equal(-100, days.ScrollOffset);
            // scrolled to the end, the last slot shows whole at the bottom
            Scrolled(ScheduleViewEnum.WeekView, -10000);
            var bottom = new Point(schedule.View.ClientSize.Width / 2, schedule.View.ClientSize.Height - 15);
            C1.Framework.Element hit = schedule.View.HitTest(bottom);
            while (!(hit is TimeRangePanel)) hit = hit.Parent;
            Assert.Equal(new TimeSpan(23, 30, 0), ((TimeRangePanel)hit).Start.TimeOfDay);
        }

        [Fact]
        public void PointInTheViewGivesTheSlotUnderItScrolledOrNot()
        {
            foreach (ScheduleViewEnum view in new[] { ScheduleViewEnum.WeekView, ScheduleViewEnum.TimeLineView })
                foreach (int offset in new[] { 0, -200 })
                {
                    ScrollableDayView days = Scrolled(view, offset);
                    int checkedSlots = 0;
                    foreach (TimeRangePanel slot in Flatten(days).OfType<TimeRangePanel>())
                    {
                        Rectangle r = schedule.View.GetBounds(slot);
                        var c = new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
                        C1.Framework.Element hit = schedule.View.HitTest(c);
                        if (hit == null || (hit != slot && !hit.IsChildOf(slot)))
                            continue;       // hidden or under a header
                        Assert.Equal(slot.Start, Panel.GetDateAt(Panel.ToContentPoint(c)));
                        checkedSlots++;
                    }
                    Assert.True(checkedSlots > 5);
                }
        }

        [Fact]
        public void TimeLineBarEndingWithinItsSlotStaysNarrowScrolledPast()
        {
            Appointment a = Add(monday.AddHours(1.5), 0.6, "Call");
            Scrolled(ScheduleViewEnum.TimeLineView, -600);
            Assert.True(ElementOf(a).Width < 100);
        }

        [Fact]
        public void DialogsHoldEveryRowAndButton()
        {
            Appointment a = Add(monday.AddHours(9), 1, "Meeting");
            var question = new C1.Win.Schedule.Forms.QRemoveForm(schedule, "\"Stand-up\" is a recurring appointment. Do you want to delete the whole series?");
            foreach (Form dialog in new Form[] { question, new C1.Win.Schedule.Forms.AppointmentForm(schedule, a) })
                using (dialog)
                {
                    dialog.Show();
                    Application.DoEvents();
                    var buttons = (Control)Build.Get(dialog, "Buttons");
                    foreach (Control c in ((Control)Build.Get(dialog, "Table")).Controls)
                        Assert.True(c.Bottom <= buttons.Top, c.Text);
                    foreach (Control b in buttons.Controls)
                        Assert.True(b.Left >= 0 && b.Right <= buttons.Width && b.Bottom <= buttons.Height, b.Text);
                }
        }

        [Fact]
        public void DroppedCalendarFileIsImportedAndDraggedAppointmentIsReadBack()
        {
            Appointment a = Add(monday.AddHours(9), 2, "Review");
            IDataObject data = schedule.CreateDataObject(a);
            Appointment copy = schedule.ReadAppointmentFromData(new DataObject("UnicodeText", data.GetData("UnicodeText")));
            Assert.Equal(("Review", a.Start, a.End, a.Id), (copy.Subject, copy.Start, copy.End, copy.Id));

            string file = Path.Combine(Path.GetTempPath(), "020drop.ics");
            var other = new C1ScheduleStorage();
            other.AppointmentStorage.Appointments.Add(new Appointment(monday.AddHours(14), TimeSpan.FromHours(1)) { Subject = "Dropped" });
            other.Export(file, FileFormatEnum.iCal);
            var drop = new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { file }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
            schedule.OnDragDropInternal(drop);
            Assert.Contains(apps, x => x.Subject == "Dropped" && x.Start == monday.AddHours(14));
            File.Delete(file);

            C1Calendar calendar = Build.Calendar();
            var left = new Panel { Dock = DockStyle.Left, Width = 230 };
            calendar.Dock = DockStyle.Fill;
            left.Controls.Add(calendar);
            form.Controls.Add(left);
            calendar.Schedule = schedule;
            Application.DoEvents();
            DayElement friday = ((MonthStripPanel)Build.Get(calendar, "_calendarElement")).GetHitInfo(monday.AddDays(4));
            Rectangle day = calendar.GetBounds(friday);
            Point at = calendar.PointToScreen(new Point(day.X + day.Width / 2, day.Y + day.Height / 2));
            var onDay = new DragEventArgs(schedule.CreateDataObject(a), 0, at.X, at.Y, DragDropEffects.Move, DragDropEffects.Move);
            Build.Call(calendar, "OnDragDrop", onDay);
            Assert.Equal(monday.AddDays(4).AddHours(9), a.Start);
        }

        [Fact]
        public void ExportedAppointmentsImportIntoAnotherScheduleUnchanged()
        {
            var work = new Category("Work");
            schedule.DataStorage.CategoryStorage.Categories.Add(work);
            Appointment a = Add(monday.AddHours(9), 1.5, "Plan; review, sum\\up");
            a.Categories.Add(work);
            a.Body = "line 1\nline 2";
            a.ReminderSet = true;
            Appointment daily = Add(monday.AddHours(8), 0.25, "Stand-up");
            RecurrencePattern p = daily.GetRecurrencePattern();
            p.RecurrenceType = RecurrenceTypeEnum.Daily;
            p.Occurrences = 5;
            apps.GetOccurrences(daily, monday, monday.AddDays(7))[2].Delete();
            foreach (FileFormatEnum format in new[] { FileFormatEnum.Xml, FileFormatEnum.iCal })
            {
                string file = Path.Combine(Path.GetTempPath(), "020roundtrip." + format);
                schedule.DataStorage.Export(file, format);
                C1Schedule target = Build.Schedule();
                target.DataStorage.Import(file, format);
                AppointmentCollection read = target.DataStorage.AppointmentStorage.Appointments;
                Appointment b = read[a.Id];
                Assert.Equal((a.Subject, a.Start, a.End, a.Body, a.ReminderSet), (b.Subject, b.Start, b.End, b.Body, b.ReminderSet));
                Assert.Equal("Work", b.Categories.Single().Text);
                Assert.Same(target.DataStorage.CategoryStorage.Categories.Single(), b.Categories.Single());
                Assert.Equal(4, read.GetOccurrences(read[daily.Id], monday, monday.AddDays(7)).Count);
                File.Delete(file);
            }
        }

        [Fact]
        public void GroupingByResourceShowsOnePageOfGroupsAndNavigates()
        {
            foreach (string name in new[] { "Room A", "Room B", "Projector" })
                schedule.DataStorage.ResourceStorage.Resources.Add(new Resource(name));
            Appointment a = Add(monday.AddHours(10), 1, "In B");
            a.Resources.Add(schedule.DataStorage.ResourceStorage.Resources[1]);
            schedule.GroupBy = "Resource";
            Assert.True(schedule.IsGrouped);
            Assert.Equal(new[] { "Room A", "Room B" }, schedule.VisibleGroupItems.Select(g => g.Name));
            var columns = Panel.Columns;
            Assert.Equal(2, columns.Count);
            Assert.Empty(columns[0][a]);
            Assert.NotEmpty(columns[1][a]);
            schedule.NavigateToScheduleGroup(1);
            Assert.Equal(new[] { "Room B", "Projector" }, schedule.VisibleGroupItems.Select(g => g.Name));
            Assert.Throws<NotSupportedException>(() => schedule.GroupBy = "Location");
        }

        [Fact]
        public void DueReminderShowsTheReminderForm()
        {
            Appointment a = Add(DateTime.Now.AddMinutes(15).AddMilliseconds(300), 1, "Call");
            var fired = new List<Reminder>();
            schedule.ReminderFire += (s, e) => fired.Add(e.Reminder);
            a.ReminderSet = true;
            for (int i = 0; i < 40 && fired.Count == 0; i++)
            {
                System.Threading.Thread.Sleep(100);
                Application.DoEvents();
            }
            Assert.Same(a, fired.Single().Appointment);
            var form = (Form)Build.Get(schedule, "_reminderForm");
            Assert.Contains(fired[0], (List<Reminder>)Build.Get(form, "_reminders"));
            Assert.True(form.Visible);
            fired[0].Dismiss();
            Assert.False(a.ReminderSet);
        }

        [Fact]
        public void LinkedCalendarFollowsTheScheduleAndDrivesIt()
        {
            Appointment a = Add(monday.AddDays(1).AddHours(10), 1, "Tuesday");
            C1Calendar calendar = Build.Calendar();
            form.Controls.Add(calendar);
            calendar.Schedule = schedule;
            Assert.Contains(monday.AddDays(1), calendar.BoldedDates);
            schedule.GoToDate(monday.AddDays(3));
            Assert.Equal(new[] { monday.AddDays(3) }, calendar.SelectedDates);
            calendar.SelectedDates = new[] { monday, monday.AddDays(1) };
            Build.Call(calendar, "CheckDatesRange");
            Assert.Equal(new[] { monday, monday.AddDays(1) }, schedule.SelectedDates);
            // the wheel (plain mouse arguments under Mono) turns the calendar a month on
            var strip = (MonthStripPanel)Build.Get(calendar, "_calendarElement");
            DateTime month = strip.DisplayMonth;
            Build.Call(calendar, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 5, 5, -120));
            Assert.Equal(month.AddMonths(1), strip.DisplayMonth);
        }

        [Fact]
        public void ThemeChangeReachesTheViewAndGroupPalettes()
        {
            ScheduleTheme theme = ScheduleTheme.GetTheme(VisualStyle.Default).Clone();
            schedule.Theme = theme;
            Assert.Same(theme, schedule.View.Theme);
            Assert.Equal(VisualStyle.Custom, schedule.GetVisualStyle());
            Color second = theme.Palettes[1].KeyColor;
            theme.CurrentPalette = second;
            Assert.Equal(second, schedule.GroupItems[0].PaletteColor);
            // a copy that GetTheme hands out carries the registered theme's name; disposing it keeps that theme
            CalendarTheme registered = CalendarTheme.Default.Clone();
            CalendarTheme.GetTheme(registered.Name).Dispose();
            Assert.Same(registered, CalendarTheme.Themes[registered.Name]);
        }

        [Fact]
        public void PrintStyleTakesTheDaysAppointmentsLeavingOutPrivateOnes()
        {
            Add(monday.AddHours(9), 1, "Public");
            Add(monday.AddHours(11), 1, "Secret").Private = true;
            Add(monday.AddDays(2).AddHours(9), 1, "Later");
            PrintStyleCollection styles = schedule.PrintInfo.PrintStyles;
            Assert.Equal(new[] { "Daily", "Week", "Month", "Details", "Memo" }, styles.Select(x => x.StyleName));
            PrintStyle daily = styles["Daily"];
            daily.Load(apps, null, monday, monday.AddDays(1), true, schedule.CalendarInfo, false, null, "", schedule.AppointmentComparison);
            Assert.Equal(new[] { "Public" }, daily.Appointments[monday].Appointments.Select(x => x.Subject));
            Assert.False(daily.Appointments[monday.AddDays(1)].HasAppointments);
            var days = new DateAppointmentsCollection(monday.AddHours(15), monday.AddDays(2).AddHours(10), apps);
            Assert.Equal(new[] { "Later" }, days[monday.AddDays(2)].Appointments.Select(x => x.Subject));
        }

        [Fact]
        public void PrintDocumentOfAStyleHoldsTheDaysAppointmentsOnceEachGeneration()
        {
            Add(monday.AddHours(9), 1, "Standup").Location = "Room 1";
            PrintInfo info = schedule.PrintInfo;
            info.LoadStyle(info.PrintStyles["Daily"]);
            var body = ((C1.FenleVel.C1PrintDocument)info.PrintDocumentHelper.C1PrintDocument).Body;
            for (int i = 0; i < 2; i++)
            {
                Assert.True(info.PrintDocumentHelper.Generate());
                string[] texts = body.Children.Cast<C1.FenleVel.RenderText>().Select(t => t.Text).ToArray();
                Assert.StartsWith("Daily Style", texts[0]);
                Assert.Single(texts, t => t.Contains("Standup (Room 1)"));
            }
            Add(monday.AddDays(3).AddHours(9), 1, "Review");
            info.ApplyStyleRange(info.PrintStyles["Daily"], monday.AddDays(3), monday.AddDays(3));
            Assert.True(info.PrintDocumentHelper.Generate());
            Assert.Contains(body.Children.Cast<C1.FenleVel.RenderText>(), t => t.Text.Contains("Review"));
        }
    }
}
