/*
 * Hosts a scheduling control: a title header docked on top of a schedule grid, both bound to one
 * storage object that holds appointments, reminders, categories, contacts, owners, resources,
 * labels and statuses. Storage and calendar events come in through private handlers, which refresh
 * the grid and title and then re-raise public events. Internal Raise and Confirm methods let the
 * views ask whether an edit, drop, delete or menu may go ahead; the answer combines handler
 * cancellation with the EditOptions flags. The current date, focus end, selected interval,
 * selected dates, selected appointments, group items and the updating and processing flags all
 * live here and are read by the views. BeginInit must precede EndInit, and appointment and
 * reminder events are subscribed only on the first EndInit. Grouping by category, contact, owner
 * or resource builds group items from storage and pages a window of them into the visible list.
 */
namespace C1.Win.Schedule
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;
    using C1.Framework;
    using C1.Util.Licensing;
    using C1.Win.Schedule.Forms;
    using C1.Win.Schedule.Localization;
    using C1.Win.Schedule.UI;
    using C1.Schedule;
    using C1.Schedule.Printing;
    using C1.Win.Themes.Shared;

    /// <summary>
    /// Besides being a user control, the class implements ISite so the storage created in
    /// InitializeComponent can be sited on it. The ISite and IServiceProvider members return fixed
    /// answers: the component is this control, the name is always null and no services are offered.
    /// ISupportInitialize lets designer code bracket property loading, and the theme interface
    /// entry point is ThemeChanged near the end of the class.
    /// </summary>
    [LicenseProvider(typeof(LicenseProvider))]
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(C1Schedule), "C1Schedule.png")]
    [C1Description("C1Schedule", "Represents a fully-functional Outlook-style schedule.")]
    [Docking(DockingBehavior.Ask)]
    [Designer("C1.Win.Schedule.Design.C1ScheduleDesigner")]
    public class C1Schedule : UserControl, ISite, IServiceProvider, ISupportInitialize, IC1ThemeControl
    {
        #region ** fields

        /// <summary>
        /// When false, RefreshAppointments(Appointment) does not raise SelectedAppointmentsChanged.
        /// RemoveAppointment and RemoveSelectedAppointments clear it around deletion, so listeners
        /// get one event after the whole removal instead of one per deleted appointment; both set
        /// it back to true afterwards.
        /// </summary>
        private bool _settingsUiVisible = true;
        private bool _settingsShowTitle = true;
        /// <summary>
        /// Set by ThemeChanged when an external theme supplies detailed schedule styling rather
        /// than naming a visual style. While it is true ShouldSerializeTheme returns false, so the
        /// designer does not write out a Theme object that came from the external theme.
        /// </summary>
        private bool _vsThemingOn;
        private bool _settingsLargeButtons;

        /// <summary>
        /// The main schedule grid, docked to fill the control below the title. Many public layout
        /// properties read and write straight through to it, and the internal View property returns
        /// this same object, so it must exist before any of those properties are touched;
        /// InitializeComponent creates it in the constructor.
        /// </summary>
        private global::ScheduleView _gridControl;
        private global::CalendarHeaderView _titleControl;
        /// <summary>
        /// These four sizes default to -1, the value named in their DefaultValue attributes. Their
        /// setters store the value and refresh the view only when it actually changes and
        /// initialization has finished.
        /// </summary>
        private int _settingsAppointmentHeight = -1;
        private int _settingsMinAppointmentWidth = -1;
        private int _settingsMinSlotWidth = -1;
        private int _settingsMinDaySlotWidth = -1;

        /// <summary>
        /// Font in effect before the most recent font change. OnFontChanged passes the old and new
        /// sizes to the theme so it can scale its base font, then stores the new font here for the
        /// next change.
        /// </summary>
        private Font _suspendedBaseFont;

        private C1.Win.Schedule.UI.VisualStyle _uiVisualStyle;
        private ScheduleTheme _scheduleTheme;
        private bool _settingsShowWorkTimeOnly;
        private WeekTabFormat _weekTabFormat;
        private ReminderForm _reminderForm;
        private AppointmentCollection _settingsAppointments;
        private ReminderCollection _settingsReminders;
        /// <summary>
        /// Distinct selected days in ascending order, maintained by RaiseSelectionChanged.
        /// SelectedDates returns a copy as an array, so callers cannot change this list through it.
        /// </summary>
        internal List<DateTime> selectedDates;
        /// <summary>
        /// The current date and the last time are the two ends of the user's time selection and can
        /// come in either order; SelectedDatesChanged orders them and writes the result into
        /// _settingsSelectedInterval.
        /// </summary>
        private DateTime _settingsCurrentDate;
        private DateTime _settingsLastTime;
        /// <summary>
        /// Set by BeginUpdate and BeginInit. While true, storage and calendar change handlers skip
        /// view refreshes, RefreshData does nothing and the selected-interval and bolded-dates
        /// events are not raised; EndUpdate clears it and performs one full refresh.
        /// </summary>
        internal bool updating;
        /// <summary>
        /// Starts true, is cleared by BeginInit and set again by the first EndInit. While false,
        /// navigation, refreshes, selection events and reminder form creation are skipped so
        /// designer-serialized properties can be applied without side effects.
        /// </summary>
        private bool _processingAllowed = true;
        /// <summary>
        /// The Show Time As and Label submenus share these two drop-downs, which are cleared and
        /// refilled each time an appointment menu is built. Their Closing handler keeps them open
        /// on an item click so the MouseClick handler can still read which item was clicked.
        /// </summary>
        private ToolStripDropDownMenu _timeAsDropDown;
        private ToolStripDropDownMenu _labelDropDown;
        private bool _settingsShowContextMenu;
        private bool _settingsShowReminderForm;
        private bool _settingsShowAppointmentStatus = true;
        /// <summary>
        /// The menu created in the constructor. ClearMenu empties it completely, whereas any other
        /// assigned menu loses only the items named in _menuItemKeys, so a user's own items
        /// survive.
        /// </summary>
        private ContextMenuStrip _defaultContextMenu;
        /// <summary>
        /// Private delegate behind the internal BoldedDatesChanged event; OnBoldedDatesChanged
        /// checks it for null and invokes it.
        /// </summary>
        private event EventHandler _boldedDatesChanged;
        private AppointmentList _settingsSelectedAppointments;
        private TimeInterval _settingsSelectedInterval;
        private C1.Schedule.Printing.PrintInfo _printInfo;
        /// <summary>
        /// Holds the result of the license request. It is static, so the request in the constructor
        /// runs while it is still null and is then skipped by later instances.
        /// </summary>
        private static object _key;

        /// <summary>
        /// Names of every item this control can add to a context menu. ClearMenu removes exactly
        /// these from a user-supplied menu. The numeric names are time scales in minutes that
        /// OnMenuItemClick parses; for example "30" sets a 30-minute scale and "1440" switches the
        /// timeline to days.
        /// </summary>
        private static readonly string[] _menuItemKeys = new string[] { "NewRecurringAppointment", "NewRecurringEvent", "NewAppointment", "NewEvent", "1440", "120", "60", "30", "20", "15", "10", "6", "5", "GoToThisDate", "Today", "Next7Days", "GoToDate", "BackgroundColor", "Import", "Export", "Open", "SaveAs", "ShowTimeAs", "Label", "Remove", "Categories", "Contacts", "Resources", "Print", "PrintPreview" };
        /// <summary>
        /// The only values GroupBy accepts; the empty string turns grouping off. The check in
        /// GroupBy uses List.Contains, so it is case-sensitive.
        /// </summary>
        private static List<string> _groupByValues = new List<string>() { "Category", "Contact", "Owner", "Resource", string.Empty };

        /// <summary>
        /// The flags are stored on the view, not in this class. ConfirmAppointmentShow,
        /// ConfirmAppointmentDelete, ConfirmInplaceEdit, ConfirmAppointmentSave and
        /// InvokeOnAppointmentBeforeCreate all test them, so a cleared flag vetoes the action even
        /// when no handler cancels.
        /// </summary>
        [DefaultValue(C1.Win.Schedule.EditOptions.All)]
        [C1Category("Behavior")]
        [C1Description("EditOptions", "Determines which actions are allowed to the end-user.")]
        [Editor("C1.Win.Design.FlagEditor", typeof(UITypeEditor))]
        public EditOptions EditOptions
        {
            get { return this.View.Options; }
            set { this.View.Options = value; }
        }

        #endregion

        #region ** Events

        #region BoldedDatesChanged

        /// <summary>
        /// The internal event only forwards subscriptions to the private delegate field so that
        /// OnBoldedDatesChanged can test and invoke that field directly.
        /// </summary>
        internal event EventHandler BoldedDatesChanged
        {
            add { _boldedDatesChanged += value; }
            remove { _boldedDatesChanged -= value; }
        }

        private void OnBoldedDatesChanged()
        {
            // Raised with null event args, and only when initialization is finished and no update
            // is in progress.
            if (_processingAllowed && !updating && _boldedDatesChanged != null)
                _boldedDatesChanged(this, null);
        }

        #endregion BoldedDatesChanged

        #region ** UI Events

        #region BeforeViewChange

        [C1Description("BeforeViewChange", "Fired before the view type is changed.")]
        [C1Category("UI")]
        public event EventHandler<BeforeViewChangeEventArgs> BeforeViewChange;

        internal void RaiseBeforeViewChange(BeforeViewChangeEventArgs args)
        {
            if (this.BeforeViewChange != null)
                this.BeforeViewChange(this, args);
        }

        #endregion

        #region BeforeAppointmentTooltipShow

        [C1Description("BeforeAppointmentTooltipShow", "Fired before the appointment tooltip is shown.")]
        [C1Category("UI")]
        public event EventHandler<BeforeAppointmentTooltipShowEventArgs> BeforeAppointmentTooltipShow;

        internal void RaiseBeforeAppointmentTooltipShow(BeforeAppointmentTooltipShowEventArgs args)
        {
            if (this.BeforeAppointmentTooltipShow != null)
                this.BeforeAppointmentTooltipShow(this, args);
        }

        #endregion

        #region BeforeAppointmentFormat

        [C1Description("BeforeAppointmentFormat", "Fired before the appointment content is formatted.")]
        [C1Category("UI")]
        public event EventHandler<BeforeAppointmentFormatEventArgs> BeforeAppointmentFormat;

        /// <summary>
        /// Handlers are skipped for an appointment whose IsEdit is true, so only appointments that
        /// are not being edited in place reach BeforeAppointmentFormat.
        /// </summary>
        internal void RaiseBeforeAppointmentFormat(BeforeAppointmentFormatEventArgs args)
        {
            if (!args.Appointment.IsEdit && this.BeforeAppointmentFormat != null)
                this.BeforeAppointmentFormat(this, args);
        }

        #endregion

        #region BeforeTimeFormat

        [C1Description("BeforeTimeFormat", "Fired before the time interval is formatted.")]
        [C1Category("UI")]
        public event EventHandler<BeforeTimeFormatEventArgs> BeforeTimeFormat;

        internal void RaiseBeforeTimeFormat(BeforeTimeFormatEventArgs args)
        {
            if (this.BeforeTimeFormat != null)
                this.BeforeTimeFormat(this, args);
        }

        #endregion

        #region BeforeGroupHeaderFormat

        [C1Description("BeforeGroupHeaderFormat", "Fired before the group header is formatted.")]
        [C1Category("UI")]
        public event EventHandler<BeforeGroupHeaderFormatEventArgs> BeforeGroupHeaderFormat;

        internal void RaiseBeforeGroupHeaderFormat(BeforeGroupHeaderFormatEventArgs args)
        {
            if (this.BeforeGroupHeaderFormat != null)
                this.BeforeGroupHeaderFormat(this, args);
        }

        #endregion

        #region AppointmentLinkClicked

        [C1Description("AppointmentLinkClicked", "Fired when user clicks hyperlink within the appointment element.")]
        [C1Category("UI")]
        public event EventHandler<AppointmentLinkClickedEventArgs> AppointmentLinkClicked;

        internal void RaiseAppointmentLinkClicked(AppointmentLinkClickedEventArgs args)
        {
            if (this.AppointmentLinkClicked != null)
                this.AppointmentLinkClicked(this, args);
        }

        #endregion

        #region BeforeContextMenuShow

        [C1Description("BeforeContextMenuShow", "Fired before the context menu is shown.")]
        [C1Category("UI")]
        public event EventHandler<BeforeContextMenuShowEventArgs> BeforeContextMenuShow;

        internal void RaiseBeforeContextMenuShow(BeforeContextMenuShowEventArgs args)
        {
            if (this.BeforeContextMenuShow != null)
                this.BeforeContextMenuShow(this, args);
        }

        #endregion

        #region SelectionChanged

        [C1Description("SelectionChanged", "Fired when the range of visible days is changed.")]
        [C1Category("Selection")]
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        /// <summary>
        /// Merges the view's new day selection into selectedDates and raises SelectionChanged only
        /// when the stored set actually changes. The title is refreshed on every call, whether or
        /// not the event fires.
        /// </summary>
        internal void RaiseSelectionChanged(SelectionChangedEventArgs args)
        {
            bool refresh = false;
            // A null or empty selection clears the list; the event fires only if days were
            // selected before.
            if (args.Selection == null || args.Selection.Length == 0)
            {
                refresh = (this.selectedDates.Count > 0);
                this.selectedDates.Clear();
            }
            else
            {
                // When the new count differs from the stored count, the list is rebuilt from a
                // sorted copy and any day equal to its predecessor is skipped. For example days 3,
                // 1, 3 sort to 1, 3, 3 and are stored as 1, 3.
                List<DateTime> newSel = new List<DateTime>(args.Selection);
                newSel.Sort();

                if (this.selectedDates.Count != newSel.Count)
                {
                    refresh = true;
                    this.selectedDates.Clear();
                    this.selectedDates.Add(newSel[0]);
                    for (int i = 1; i < newSel.Count; i++)
                        if (newSel[i - 1] != newSel[i])
                            this.selectedDates.Add(newSel[i]);
                }
                else
                {
                    // With equal counts, the stored list is sorted and compared slot by slot with
                    // the date part of each new entry; differing slots are overwritten and mark a
                    // change.
                    this.selectedDates.Sort();

                    for (int i = this.selectedDates.Count - 1; i >= 0; i--)
                        if (this.selectedDates[i] != newSel[i].Date)
                        {
                            this.selectedDates[i] = newSel[i].Date;
                            refresh = true;
                        }
                }
            }

            if (refresh && this.SelectionChanged != null)
                this.SelectionChanged(this, args);

            // The title is repainted even when no event fires.
            this._titleControl.Refresh();
        }

        #endregion

        #region SelectedIntervalChanged

        [C1Description("SelectedIntervalChanged", "Fired when selected time interval is changed.")]
        [C1Category("Selection")]
        public event EventHandler<SelectedIntervalChangedEventArgs> SelectedIntervalChanged;

        internal void RaiseSelectedIntervalChanged(SelectedIntervalChangedEventArgs args)
        {
            if (this.SelectedIntervalChanged != null)
                this.SelectedIntervalChanged(this, args);
        }

        #endregion

        #region SelectedAppointmentsChanged

        [C1Description("SelectedAppointmentsChanged", "Fired when the list of selected appointments is changed.")]
        [C1Category("Selection")]
        public event EventHandler<SelectedAppointmentsChangedEventArgs> SelectedAppointmentsChanged;

        internal void RaiseSelectedAppointmentsChanged(SelectedAppointmentsChangedEventArgs args)
        {
            if (this.SelectedAppointmentsChanged != null)
                this.SelectedAppointmentsChanged(this, args);
        }

        #endregion

        #region SelectedDaysChanged

        [C1Description("SelectedDaysChanged", "Fired when the range of available days is changed.")]
        [C1Category("Selection")]
        public event EventHandler SelectedDaysChanged;

        /// <summary>
        /// Keeps CurrentDate inside the calendar's FirstDate to LastTime range while preserving its
        /// time of day. For example a current date at 10:30 beyond LastTime becomes LastDate at
        /// 10:30.
        /// </summary>
        private void OnCalendarInfoSelectedDaysChanged(object sender, EventArgs e)
        {
            if (CurrentDate > CalendarInfo.LastTime)
            {
                CurrentDate = CalendarInfo.LastDate.Add(CurrentDate.TimeOfDay);
            }
            else if (CurrentDate < CalendarInfo.FirstDate)
            {
                CurrentDate = CalendarInfo.FirstDate.Add(CurrentDate.TimeOfDay);
            }
            // Outside an update, reloads appointment data, gathers locations, redoes the layout
            // and reapplies the current view type, all before SelectedDaysChanged is raised with
            // null args.
            if (!updating)
            {
                this._settingsAppointments.RefreshData(true);
                this.RefreshLocations();
                _gridControl.RefreshLayout(true);
                _gridControl.ChangeView(null, _gridControl.ViewType, true);
            }
            if (this.SelectedDaysChanged != null)
            {
                this.SelectedDaysChanged(this, null);
            }
        }

        #endregion

        #region Reminder events

        #region BeforeReminderShow

        [C1Description("BeforeReminderShow", "Fired before the Reminder dialog box is displayed.")]
        [C1Category("UI")]
        public event CancelReminderEventHandler BeforeReminderShow;

        /// <summary>
        /// Reminder events can arrive on another thread. Invoke marshals the call to the UI thread
        /// and waits for it, so any Cancel a handler sets is already on the event args when control
        /// returns to the caller.
        /// </summary>
        private void OnReminderBeforeShow(object sender, CancelReminderEventArgs e)
        {
            if (this.InvokeRequired)
            {
                base.Invoke(new CancelReminderEventHandler(
                    this.OnReminderBeforeShow), new object[] { sender, e });
                return;
            }
            if (BeforeReminderShow != null)
            {
                BeforeReminderShow(sender, e);
            }
        }
        #endregion

        #endregion

        #endregion

        #region ** Appointment UI Events

        #region BeforeAppointmentShow

        [C1Description("BeforeAppointmentShow", "Fired before the Appointment dialog box is displayed.")]
        [C1Category("UI")]
        public event CancelAppointmentEventHandler BeforeAppointmentShow;

        /// <summary>
        /// True only when no handler cancels and AllowAppointmentEdit is set. Handlers run even
        /// when the flag is off; ConfirmInplaceEdit and ConfirmAppointmentSave instead test their
        /// flag first and skip handlers.
        /// </summary>
        internal bool ConfirmAppointmentShow(object sender, Appointment a)
        {
            CancelAppointmentEventArgs e = new CancelAppointmentEventArgs(a);
            if (this.BeforeAppointmentShow != null)
                this.BeforeAppointmentShow(sender, e);
            return !e.Cancel && (this.EditOptions & C1.Win.Schedule.EditOptions.AllowAppointmentEdit) != 0;
        }
        #endregion

        #region BeforeAppointmentCreate

        [C1Description("BeforeAppointmentCreate", "Fired before the new Appointment object is created.")]
        [C1Category("UI")]
        public event CancelAppointmentEventHandler BeforeAppointmentCreate;

        /// <summary>
        /// Same pattern for creation: BeforeAppointmentCreate runs, then both its Cancel and the
        /// AllowAppointmentCreate flag decide the result.
        /// </summary>
        private bool InvokeOnAppointmentBeforeCreate(Appointment a)
        {
            CancelAppointmentEventArgs e = new CancelAppointmentEventArgs(a);
            if (this.BeforeAppointmentCreate != null)
                this.BeforeAppointmentCreate(this, e);
            return !e.Cancel && (this.EditOptions & C1.Win.Schedule.EditOptions.AllowAppointmentCreate) != 0;
        }

        #endregion

        #region BeforeAppointmentDelete

        [C1Description("BeforeAppointmentDelete", "Fired before Appointment is deleted.")]
        [C1Category("UI")]
        public event CancelAppointmentEventHandler BeforeAppointmentDelete;

        /// <summary>
        /// Same pattern for deletion, using AllowAppointmentDelete; sender is passed through to
        /// handlers unchanged.
        /// </summary>
        internal bool ConfirmAppointmentDelete(object sender, Appointment a)
        {
            CancelAppointmentEventArgs e = new CancelAppointmentEventArgs(a);
            if (this.BeforeAppointmentDelete != null)
                this.BeforeAppointmentDelete(sender, e);
            return !e.Cancel && (this.EditOptions & C1.Win.Schedule.EditOptions.AllowAppointmentDelete) != 0;
        }

        #endregion

        #region BeforeAppointmentDrop

        [C1Description("BeforeAppointmentDrop", "Fired before Appointment is dropped.")]
        [C1Category("UI")]
        public event CancelAppointmentEventHandler BeforeAppointmentDrop;

        /// <summary>
        /// For a drop of the control's own data in a grouped view where the owner may change, the
        /// appointment is detached from the first group item it belongs to and assigned to the
        /// owner under the drop point, before handlers run. BeforeAppointmentDrop therefore sees
        /// the new owner. If the drop is not cancelled in a grouped view, the target group item
        /// becomes selected.
        /// </summary>
        internal void HandleAppointmentDrop(object sender, CancelAppointmentEventArgs e, C1.Schedule.BaseObject owner, bool foreignData, bool canModifyOwner)
        {
            if (IsGrouped && canModifyOwner && !foreignData)
            {
                Appointment newApp = e.Appointment;
                // Only the first group item the appointment belongs to is changed; break stops the
                // loop after it.
                foreach (ScheduleGroupItem item in GroupItems)
                {
                    if (newApp.IsGroupMember(item.Owner, GroupBy))
                    {
                        newApp.SetOwner(null, item.Owner, GroupBy);
                        break;
                    }
                }
                // The call above passes the found group owner as the second argument, while this
                // one passes the drop owner as the first argument. InitAppointment uses the same
                // first-argument form to assign a new appointment to the selected group.
                newApp.SetOwner(owner, null, GroupBy);
            }

            if (this.BeforeAppointmentDrop != null)
                this.BeforeAppointmentDrop(sender, e);
            // GroupItems is indexed by the owner object here; setting IsSelected on that item
            // selects the group the appointment landed in.
            if (IsGrouped && !foreignData && !e.Cancel)
                GroupItems[owner].IsSelected = true;
        }

        #endregion

        #region BeforeAppointmentResize

        [C1Description("BeforeAppointmentResize", "Fired before Appointment is resized by end-user.")]
        [C1Category("UI")]
        public event CancelAppointmentEventHandler BeforeAppointmentResize;

        internal void RaiseBeforeAppointmentResize(object sender, CancelAppointmentEventArgs e)
        {
            if (this.BeforeAppointmentResize != null)
                this.BeforeAppointmentResize(sender, e);
        }

        #endregion

        #region BeforeAppointmentEdit

        [C1Description("BeforeAppointmentEdit", "Fired before Appointment is edited in-place.")]
        [C1Category("UI")]
        public event CancelAppointmentEventHandler BeforeAppointmentEdit;

        /// <summary>
        /// The flag is tested before handlers, so without AllowInplaceEdit BeforeAppointmentEdit is
        /// never raised.
        /// </summary>
        internal bool ConfirmInplaceEdit(Appointment a)
        {
            if ((this.EditOptions & C1.Win.Schedule.EditOptions.AllowInplaceEdit) == 0)
                return false;

            CancelAppointmentEventArgs e = new CancelAppointmentEventArgs(a);
            if (this.BeforeAppointmentEdit != null)
                this.BeforeAppointmentEdit(this, e);

            return !e.Cancel;
        }

        #endregion

        #region AppointmentsLoaded

        [C1Description("AppointmentsLoaded", "Fired when AppointmentCollection has been loaded.")]
        [C1Category("Data")]
        public event EventHandler AppointmentsLoaded;

        /// <summary>
        /// Wired to the storage's AppointmentsLoaded in InitializeComponent. It re-raises with this
        /// control as sender and null args, whatever sender and args arrived.
        /// </summary>
        internal void RaiseAppointmentsLoaded(object sender, EventArgs e)
        {
            if (this.AppointmentsLoaded != null)
                this.AppointmentsLoaded(this, null);
        }
        #endregion

        #region BeforeExport

        [C1Description("BeforeExport", "Fired before performing export operation.")]
        [C1Category("Data")]
        public event EventHandler<ExchangeEventArgs> BeforeExport;

        internal void RaiseBeforeExport(object sender, ExchangeEventArgs e)
        {
            if (this.BeforeExport != null)
                this.BeforeExport(this, e);
        }

        #endregion

        #region BeforeAppointmentSave

        [C1Description("BeforeAppointmentSave", "Fired before Appointment is saved by end-user.")]
        [C1Category("UI")]
        public event CancelAppointmentEventHandler BeforeAppointmentSave;

        /// <summary>
        /// Like ConfirmInplaceEdit, the flag check comes first, so without AllowAppointmentEdit
        /// BeforeAppointmentSave is never raised.
        /// </summary>
        internal bool ConfirmAppointmentSave(Appointment a)
        {
            if ((this.EditOptions & C1.Win.Schedule.EditOptions.AllowAppointmentEdit) == 0)
                return false;

            CancelAppointmentEventArgs e = new CancelAppointmentEventArgs(a);
            if (this.BeforeAppointmentSave != null)
                this.BeforeAppointmentSave(this, e);

            return !e.Cancel;
        }

        #endregion

        #region AppointmentRecurrenceStateChanged

        [C1Description("AppointmentRecurrenceStateChanged", "Fired when Appointment.RecurrenceState is changed.")]
        [C1Category("Appointment")]
        public event EventHandler<AppointmentEventArgs> AppointmentRecurrenceStateChanged;

        /// <summary>
        /// Outside an update, removes affected entries from the selection, lets the grid reactivate
        /// the appointment and, when the appointment is no longer recurring, shows it directly. The
        /// public event is raised either way.
        /// </summary>
        private void OnAppointmentRecurrenceStateChanged(object sender, AppointmentEventArgs e)
        {
            if (!this.updating)
            {
                Appointment a = e.Appointment;
                RefreshAppointments(a);
                this._gridControl.ActivateAppointment(a);
                if (!a.IsRecurring)
                    this._gridControl.ShowAppointment(a);
            }
            if (this.AppointmentRecurrenceStateChanged != null)
                this.AppointmentRecurrenceStateChanged(sender, e);
        }

        /// <summary>
        /// For a recurring master, removes every selected occurrence whose ParentRecurrence is that
        /// master, walking backward so RemoveAt does not skip entries. Otherwise it removes the
        /// appointment itself and counts that as a change even if it was not selected. The event is
        /// raised only when _settingsUiVisible is true.
        /// </summary>
        private void RefreshAppointments(Appointment a)
        {
            bool changed = false;
            if (a.IsRecurring)
            {
                for (int i = this._settingsSelectedAppointments.Count - 1; i >= 0; i--)
                {
                    if (this._settingsSelectedAppointments[i].ParentRecurrence == a)
                    {
                        changed = true;
                        this._settingsSelectedAppointments.RemoveAt(i);
                    }
                }
            }
            else
            {
                changed = true;
                this._settingsSelectedAppointments.Remove(a);
            }

            if (changed && _settingsUiVisible)
                RaiseSelectedAppointmentsChanged(new SelectedAppointmentsChangedEventArgs(this._settingsSelectedAppointments));
        }

        #endregion

        #region AppointmentCustomAction

        [C1Category("Appointment")]
        [C1Description("AppointmentCustomAction", "Fired when a custom action of an Appointment executes.")]
        public event CancelAppointmentEventHandler AppointmentCustomAction;

        /// <summary>
        /// BeginInvoke queues the call on the UI thread and returns at once, so when marshalling is
        /// needed the original caller continues before handlers run and does not see their Cancel.
        /// </summary>
        private void OnAppointmentCustomAction(object sender, CancelAppointmentEventArgs e)
        {
            if (this.InvokeRequired)
            {
                base.BeginInvoke(new CancelAppointmentEventHandler(
                    this.OnAppointmentCustomAction), new object[] { sender, e });
                return;
            }
            if (this.AppointmentCustomAction != null) this.AppointmentCustomAction(sender, e);
            // A handler can set Cancel to stop the default behaviour, which starts the appointment
            // action's Command as a process. An empty or null command does nothing.
            if (e.Cancel) return;

            C1.Schedule.Action action = e.Appointment.Action;
            string command = action.Command;
            if (string.IsNullOrEmpty(command)) return;
            ProcessStartInfo startInfo = new ProcessStartInfo(command);
            // Parameters become process arguments only for Application-type actions; other action
            // types start the command alone.
            if (action.Type == ActionTypeEnum.Application && !string.IsNullOrEmpty(action.Parameters))
                startInfo.Arguments = action.Parameters;
            // Any exception while starting the process is caught and ignored.
            try
            {
                Process.Start(startInfo);
            }
            catch
            {
            }
        }

        #endregion

        #region AppointmentAdded

        [C1Description("AppointmentAdded", "Fired when Appointment is added.")]
        [C1Category("Appointment")]
        public event EventHandler<AppointmentEventArgs> AppointmentAdded;

        /// <summary>
        /// Expands the new appointment into its occurrences between FirstDate and LastTime so every
        /// visible occurrence of a recurring appointment is shown, and records each occurrence's
        /// location for the Locations list.
        /// </summary>
        private void OnAppointmentAdded(object sender, AppointmentEventArgs e)
        {
            if (!this.updating)
            {
                foreach (Appointment occurence in this._settingsAppointments.GetOccurrences(e.Appointment,
                    CalendarInfo.FirstDate, CalendarInfo.LastTime))
                {
                    AddLocation(occurence.Location);
                    this._gridControl.ShowAppointment(occurence);
                }
            }
            if (this.AppointmentAdded != null)
                this.AppointmentAdded(sender, e);
        }


        #endregion

        #region AppointmentDeleted

        [C1Description("AppointmentDeleted", "Fired when Appointment is removed.")]
        [C1Category("Appointment")]
        public event EventHandler<AppointmentEventArgs> AppointmentDeleted;

        /// <summary>
        /// Outside an update, removes the deleted appointment (or its occurrences) from the
        /// selection and lets the grid reactivate it, then raises the public event.
        /// </summary>
        private void OnAppointmentDeleted(object sender, AppointmentEventArgs e)
        {
            if (!this.updating)
            {
                this.RefreshAppointments(e.Appointment);
                this._gridControl.ActivateAppointment(e.Appointment);
            }
            if (this.AppointmentDeleted != null)
                this.AppointmentDeleted(sender, e);
        }

        #endregion

        #region AppointmentChanged

        [C1Description("AppointmentChanged", "Fired when Appointment is changed.")]
        [C1Category("Appointment")]
        public event EventHandler<AppointmentEventArgs> AppointmentChanged;

        private void OnAppointmentChanged(object sender, AppointmentEventArgs e)
        {
            if (!this.updating)
            {
                this.UpdateAppointment(sender, e);
            }

            if (this.AppointmentChanged != null) this.AppointmentChanged(sender, e);
        }

        /// <summary>
        /// A recurring appointment is redrawn by clearing its selected occurrences, reactivating
        /// the master and showing each occurrence in the calendar range again. A plain appointment
        /// just has its location recorded and is refreshed in place. OnDragDropInternal also calls
        /// this directly to restore an existing appointment after a cancelled drop.
        /// </summary>
        internal void UpdateAppointment(object sender, AppointmentEventArgs e)
        {
            if (e.Appointment.IsRecurring)
            {
                this.RefreshAppointments(e.Appointment);
                this._gridControl.ActivateAppointment(e.Appointment);
                foreach (Appointment occurrence in this._settingsAppointments.GetOccurrences(e.Appointment,
                    CalendarInfo.FirstDate, CalendarInfo.LastTime))
                {
                    AddLocation(occurrence.Location);
                    this._gridControl.ShowAppointment(occurrence);
                }
            }
            else
            {
                AddLocation(e.Appointment.Location);
                this._gridControl.RefreshAppointment(e.Appointment);
            }
        }
        #endregion

        #endregion ** Appointment UI Events

        #region ** Reminder Service Events

        #region ReminderAdd

        [C1Description("ReminderAdd", "Fired after Reminder is added.")]
        [C1Category("Reminder")]
        public event EventHandler<ReminderEventArgs> ReminderAdd;

        /// <summary>
        /// The reminder add, change, snooze and remove handlers all follow one pattern: marshal to
        /// the UI thread synchronously, then raise the matching public event with the original
        /// sender.
        /// </summary>
        private void OnReminderAdded(object sender, ReminderEventArgs e)
        {
            if (this.InvokeRequired)
            {
                base.Invoke(new EventHandler<ReminderEventArgs>(
                    this.OnReminderAdded), new object[] { sender, e });
                return;
            }

            if (ReminderAdd != null)
            {
                ReminderAdd(sender, e);
            }
        }
        #endregion

        #region ReminderChange

        [C1Description("ReminderChange", "Fired after Reminder has been modified.")]
        [C1Category("Reminder")]
        public event EventHandler<ReminderEventArgs> ReminderChange;

        private void OnReminderChanged(object sender, ReminderEventArgs e)
        {
            if (this.InvokeRequired)
            {
                base.Invoke(new EventHandler<ReminderEventArgs>(
                    this.OnReminderChanged), new object[] { sender, e });
                return;
            }

            if (ReminderChange != null)
            {
                ReminderChange(sender, e);
            }
        }

        #endregion

        #region ReminderFire

        [C1Description("ReminderFire", "Fired before the Reminder is executed.")]
        [C1Category("Reminder")]
        public event EventHandler<ReminderEventArgs> ReminderFire;

        /// <summary>
        /// On the UI thread, BeforeReminderShow may cancel first. If it does not, the reminder is
        /// marked active, ReminderFire is raised, and the reminder is passed to the reminder form
        /// when ShowReminderForm is on and a form exists. A cancelled reminder is neither activated
        /// nor raised.
        /// </summary>
        private void OnReminderFire(object sender, ReminderEventArgs e)
        {
            if (this.InvokeRequired)
            {
                base.Invoke(new EventHandler<ReminderEventArgs>(
                    this.OnReminderFire), new object[] { sender, e });
                return;
            }
            CancelReminderEventArgs ce = new CancelReminderEventArgs(e.Reminder);
            OnReminderBeforeShow(this, ce);
            if (ce.Cancel)
            {
                return;
            }
            e.Reminder.IsActive = true;
            if (ReminderFire != null)
            {
                ReminderFire(sender, e);
            }
            if (_settingsShowReminderForm)
            {
                if (_reminderForm != null)
                    _reminderForm.ReminderFire(e.Reminder);
            }
        }
        #endregion

        #region ReminderSnooze

        [C1Description("ReminderSnooze", "Fired when Reminder is dismissed using the Snooze button.")]
        [C1Category("Reminder")]
        public event EventHandler<ReminderEventArgs> ReminderSnooze;

        private void OnReminderSnooze(object sender, ReminderEventArgs e)
        {
            if (this.InvokeRequired)
            {
                base.Invoke(new EventHandler<ReminderEventArgs>(
                    this.OnReminderSnooze), new object[] { sender, e });
                return;
            }

            if (ReminderSnooze != null)
            {
                ReminderSnooze(sender, e);
            }
        }
        #endregion

        #region ReminderRemove

        [C1Description("ReminderRemove", "Fired when Reminder has been removed.")]
        [C1Category("Reminder")]
        public event EventHandler<ReminderEventArgs> ReminderRemove;

        private void OnReminderRemoved(object sender, ReminderEventArgs e)
        {
            if (this.InvokeRequired)
            {
                base.Invoke(new EventHandler<ReminderEventArgs>(
                    this.OnReminderRemoved), new object[] { sender, e });
                return;
            }

            if (ReminderRemove != null)
            {
                ReminderRemove(sender, e);
            }
        }
        #endregion

        #endregion

        #region ** Printing Events

        #region BeforeOptionsFormShow

        [C1Description("Printing.BeforeOptionsFormShow", "Fired before showing print options form.")]
        [C1Category("Printing")]
        public event EventHandler<CancelEventArgs> BeforeOptionsFormShow;

        internal void RaiseBeforeOptionsFormShow(object sender, CancelEventArgs e)
        {
            if (this.BeforeOptionsFormShow != null)
                this.BeforeOptionsFormShow(sender, e);
        }

        #endregion

        #region BeforePrint

        [C1Description("Printing.BeforePrint", "Fired before printing.")]
        [C1Category("Printing")]
        public event EventHandler<CancelEventArgs> BeforePrint;

        internal void RaiseBeforePrint(object sender, CancelEventArgs e)
        {
            if (this.BeforePrint != null)
                this.BeforePrint(sender, e);
        }

        #endregion

        #region BeforePrintPreview

        [C1Description("Printing.BeforePrintPreview", "Fired before showing print preview.")]
        [C1Category("Printing")]
        public event EventHandler<CancelEventArgs> BeforePrintPreview;

        internal void RaiseBeforePrintPreview(object sender, CancelEventArgs e)
        {
            if (this.BeforePrintPreview != null)
                this.BeforePrintPreview(sender, e);
        }

        #endregion

        #region PrintDocumentStarting

        [C1Description("Printing.PrintDocumentStarting", "Fired when the print document building is started.")]
        [C1Category("Printing")]
        public event EventHandler PrintDocumentStarting;

        internal void RaisePrintDocumentStarting(object sender, EventArgs e)
        {
            if (this.PrintDocumentStarting != null)
                this.PrintDocumentStarting(sender, e);
        }

        #endregion

        #endregion ** Printing Events

        #endregion

        #region ** private

        private bool _settingsShowAllDayArea = true;
        private bool _settingsShowWeekends = true;
        private List<string> _locations = new List<string>();

        /// <summary>
        /// Custom data format under which drag data carries the Appointment object itself, next to
        /// its iCal text and plain subject.
        /// </summary>
        private const string _clipboardFormatName = "c1sched_appointment";
        /// <summary>
        /// The storage object, created in InitializeComponent. CalendarInfo, DataStorage and
        /// BoldedDates read through it, so it must exist before any of them are used.
        /// </summary>
        private C1ScheduleStorage _ss;
        /// <summary>
        /// Set by the first EndInit. OnHandleCreated calls EndInit itself when designer code did
        /// not, and later EndInit calls skip the event subscriptions that this flag guards.
        /// </summary>
        private bool _properlyInitialized = false;
        /// <summary>
        /// Created in InitializeComponent; Dispose runs its cleanup only when this container
        /// exists, and disposes it last.
        /// </summary>
        private IContainer _modelContainer;

        private bool _useCursor;
        /// <summary>
        /// Backing value for GroupBy; the empty string means no grouping.
        /// </summary>
        private string groupName = "";
        /// <summary>
        /// Maximum number of group items shown at once. NavigateGroupPage and RefreshAppointments
        /// fill pages up to this count.
        /// </summary>
        private int _settingsGroupPageSize = 2;
        private bool _settingsShowEmptyGroupItem;
        private bool _settingsShowGroupNavigation = true;
        /// <summary>
        /// Holds the defaults applied to new appointments (reminder settings) and the default file
        /// format used by Import and Export.
        /// </summary>
        private C1ScheduleSettings _settings = new C1ScheduleSettings();
        private string _settingsEmptyGroupName;
        /// <summary>
        /// The full group item list always keeps the item created in the constructor at index 0,
        /// whose owner is null; the visible collection is the current page taken from it.
        /// </summary>
        private ScheduleGroupItemCollection _groupItemsCollection;
        private ScheduleGroupItemCollection _visibleGroupItemsCollection;
        /// <summary>
        /// Re-entrancy guards: _suppressGroups is set during a full data refresh, _showingGroups
        /// while RefreshAppointments rebuilds items, and _navigatingGroups while NavigateGroupPage
        /// builds a page. Each stops VisibleGroupItemsCollectionChanged from refreshing the view
        /// part-way through.
        /// </summary>
        bool _suppressGroups;
        bool _showingGroups;
        bool _navigatingGroups;
        ScheduleGroupItem _selectedGroupItem;
        /// <summary>
        /// Comparison used to sort appointments; created on first read of AppointmentComparison
        /// when none has been set.
        /// </summary>
        private Comparison<Appointment> _appointmentComparisonHandler;

        #endregion ** private

        #region ** methods

        /// <summary>
        /// Initializes a new instance of the <see cref="C1Schedule"></see> class.
        /// </summary>
        public C1Schedule()
        {
            // The license is requested while _key is still null, under a lock on the type, and the
            // result is kept in the static field.
            if (_key == null)
            {
                lock (typeof(C1Schedule))
                {
                    _key = ProviderInfo.RequestLicense(typeof(C1Schedule), this);
                }
            }
            base.Size = new Size(300, 300);
            base.BorderStyle = BorderStyle.FixedSingle;
            // PrintInfo is given this control and is built before the theme and child controls.
            _printInfo = new C1.Schedule.Printing.PrintInfo(this);
            _settingsShowContextMenu = true;
            _settingsShowReminderForm = true;
            this._uiVisualStyle = C1.Win.Schedule.UI.VisualStyle.System;
            // SetVisualStyle runs before InitializeComponent. Refresh tests _gridControl for null,
            // so this early call only loads the theme and sets a back color from it.
            this.SetVisualStyle(_uiVisualStyle);
            // InitializeComponent creates the storage and both views, so every line below that
            // reads _ss, DataStorage, CalendarInfo or View must come after it.
            this.InitializeComponent();
            this._settingsShowWorkTimeOnly = false;
            this._ss.Days.BoldedDatesChanged += new EventHandler(this.CalendarInfoBoldedDatesChanged);
            this._settingsAppointments = this._ss.AppointmentStorage.Appointments;
            // The selection list is bound to the storage's appointment collection.
            this._settingsSelectedAppointments = new AppointmentList(this._settingsAppointments);
            this._settingsReminders = this._ss.Reminders;
            this.selectedDates = new List<DateTime>();

            this._timeAsDropDown = new ToolStripDropDownMenu();
            this._timeAsDropDown.Closing += new ToolStripDropDownClosingEventHandler(this.OnMenuClosing);
            this._timeAsDropDown.MouseClick += new MouseEventHandler(this.OnTimeAsDropDownMenuSelect);
            this._labelDropDown = new ToolStripDropDownMenu();
            this._labelDropDown.Closing += new ToolStripDropDownClosingEventHandler(this.OnMenuClosing);
            this._labelDropDown.MouseClick += new MouseEventHandler(this.OnLabelDropDownMenuSelect);

            // Assigning through the overridden ContextMenuStrip setter attaches OnMenuOpening and
            // OnMenuItemClick. The menu starts with one separator; OnMenuOpening clears and
            // rebuilds its items before each showing.
            this._defaultContextMenu = this.ContextMenuStrip = new ContextMenuStrip();
            this.ContextMenuStrip.Items.Add(new ToolStripSeparator());

            // The initial selection covers today: CurrentDate at midnight, the focus end at the
            // next midnight, and SelectedInterval spanning both.
            DateTime today = DateTime.Today;

            this._settingsCurrentDate = today;
            this._settingsLastTime = today.AddDays(1);
            this._settingsSelectedInterval = new TimeInterval(today, this._settingsLastTime);

            this.CalendarInfo.SelectedDaysChanged += this.OnCalendarInfoSelectedDaysChanged;
            CalendarInfo.PropertyChanged += this.CalendarInfoPropertyChanged;
            DataStorage.SystemTimeChanged += this.DataStorageSystemTimeChanged;
            // Index 0 of the group collection is an item with a null owner. The same instance
            // starts the visible collection, so the visible list is not empty before any grouping.
            this._groupItemsCollection = new ScheduleGroupItemCollection();
            ScheduleGroupItem defaultItem = new ScheduleGroupItem(this, null);
            this._groupItemsCollection.Add(defaultItem);
            this._visibleGroupItemsCollection = new ScheduleGroupItemCollection();
            this._visibleGroupItemsCollection.Add(defaultItem);
            // Remembers the starting font so the first OnFontChanged can scale theme fonts from
            // its size.
            this._suspendedBaseFont = this.Font;
            this._visibleGroupItemsCollection.CollectionChanged += new NotifyCollectionChangedEventHandler(VisibleGroupItemsCollectionChanged);
            // Changes in these storage collections rebuild the group items when grouping uses that
            // collection. Dispose detaches these handlers again.
            DataStorage.ContactStorage.Contacts.CollectionChanged += new NotifyCollectionChangedEventHandler(ContactsCollectionChanged);
            DataStorage.OwnerStorage.Contacts.CollectionChanged += new NotifyCollectionChangedEventHandler(OwnerCollectionChanged);
            DataStorage.CategoryStorage.Categories.CollectionChanged += new NotifyCollectionChangedEventHandler(CategoryCollectionChanged);
            DataStorage.ResourceStorage.Resources.CollectionChanged += new NotifyCollectionChangedEventHandler(ResourceCollectionChanged);
        }

        /// <summary>
        /// A system time change can arrive off the UI thread; the handler marshals synchronously
        /// and then redoes the grid layout.
        /// </summary>
        private void DataStorageSystemTimeChanged(object sender, EventArgs e)
        {
            if (base.InvokeRequired)
            {
                base.Invoke(new EventHandler(this.DataStorageSystemTimeChanged), new object[] { sender, e });
                return;
            }
            _gridControl.RefreshLayout(true);
        }

        private void CalendarInfoBoldedDatesChanged(object sender, EventArgs e)
        {
            OnBoldedDatesChanged();
        }

        #region ** C1Schedule settings properties

        /// <summary>
        /// Does not call base.Refresh. It first replaces a Transparent back color with a theme
        /// color, then repaints the grid and title only when processing is allowed, no update is
        /// running and the grid exists. The grid is null during the constructor's early
        /// SetVisualStyle call.
        /// </summary>
        public override void Refresh()
        {
            this.CheckBackColorTransparent();
            if (this._processingAllowed && !this.updating && _gridControl != null)
            {
                this._gridControl.Refresh();
                this._titleControl.Refresh();
            }
        }

        #region Theming

        /// <summary>
        /// BackColor is set to Transparent so the Refresh after the change replaces it with the new
        /// theme's month-view header color through CheckBackColorTransparent.
        /// </summary>
        private void theme_ThemeChanging(object sender, PropertyChangedEventArgs e)
        {
            this.BackColor = Color.Transparent;
        }

        /// <summary>
        /// A locked theme is replaced by the theme for the Custom style. Afterwards the stored
        /// style follows whatever VisualStyle the current theme reports, and the control is
        /// repainted.
        /// </summary>
        private void theme_ThemeChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_scheduleTheme.Locked) SetVisualStyle(C1.Win.Schedule.UI.VisualStyle.Custom);

            if (CurrentVisualStyle != _scheduleTheme.VisualStyle)
            {
                this._uiVisualStyle = _scheduleTheme.VisualStyle;
            }

            this.Refresh();
        }

        /// <summary>
        /// Gets or sets the <see cref="Theme"/> object determining the 
        /// control appearance.
        /// </summary>
        [C1Category("Appearance")]
        [ParenthesizePropertyName(true), RefreshProperties(RefreshProperties.All)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [C1Description("Theme", "The Theme object determining the control appearance.")]
        public ScheduleTheme Theme
        {
            get { return _scheduleTheme; }
            // Unhooks the old theme's handlers and marks BackColor Transparent before swapping. A
            // new theme is hooked up and its VisualStyle becomes the current style; assigning null
            // falls back to the System style through ResetVisualStyle.
            set
            {
                if (_scheduleTheme != value)
                {
                    _scheduleTheme.ThemeChanged -= theme_ThemeChanged;
                    _scheduleTheme.ThemeChanging -= theme_ThemeChanging;
                    BackColor = Color.Transparent;
                    if (value != null)
                    {
                        _scheduleTheme = value;
                        _uiVisualStyle = _scheduleTheme.VisualStyle;
                        _scheduleTheme.ThemeChanged += theme_ThemeChanged;
                        _scheduleTheme.ThemeChanging += theme_ThemeChanging;
                        Refresh();
                    }
                    else ResetVisualStyle();
                }
            }
        }

        /// <summary>
        /// Returns a value indicating whether to serialize the value of the Theme property.
        /// </summary>
        protected internal bool ShouldSerializeTheme()
        {
            // Only a theme in the Default style that was not produced by ThemeChanged is
            // serialized by the designer; other styles are not written out.
            return CurrentVisualStyle == C1.Win.Schedule.UI.VisualStyle.Default && !_vsThemingOn;
        }

        /// <summary>
        /// Setting a different style rebuilds the theme through SetVisualStyle and then stores the
        /// style the resulting theme reports, which can differ from the one requested. Any
        /// non-Default value also resets the themed scrollbars, clears stored scrollbar element
        /// styles and applies pending layout.
        /// </summary>
        internal C1.Win.Schedule.UI.VisualStyle CurrentVisualStyle
        {
            get { return _uiVisualStyle; }
            set
            {
                if (_uiVisualStyle != value)
                {
                    this.SetVisualStyle(value);
                    // Stops here if the control has been disposed by the time the new style is
                    // set.
                    if (IsDisposed)
                        return;
                    _uiVisualStyle = _scheduleTheme.VisualStyle;
                }
                if (value != C1.Win.Schedule.UI.VisualStyle.Default)
                {
                    if (this._gridControl.ThemeScrollBars != null)
                    {
                        this._gridControl.ThemeScrollBars.ResetScrollBarsStyle();
                    }
                    this._gridControl.ScrollBarStyleSet.ClearScrollBarElementStyles();
                    this._gridControl.ApplyPendingLayout();
                }
            }
        }

        /// <exclude/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public C1.Win.Schedule.UI.VisualStyle GetVisualStyle()
        {
            return _uiVisualStyle;
        }

        /// <exclude/>
        public void ResetVisualStyle()
        {
            _uiVisualStyle = C1.Win.Schedule.UI.VisualStyle.System;
            this.SetVisualStyle(_uiVisualStyle);
        }

        /// <exclude/>
        public void ResetTheme()
        {
            this.ResetVisualStyle();
        }

        /// <summary>
        /// Unhooks the current theme and marks BackColor Transparent. The Default style clones the
        /// current theme and assigns it through the Theme setter; every other style takes the theme
        /// GetTheme returns for that style. Handlers are added to the resulting theme and the
        /// control is repainted.
        /// </summary>
        private void SetVisualStyle(C1.Win.Schedule.UI.VisualStyle uiVisualStyle)
        {
            this.BackColor = Color.Transparent;
            ScheduleTheme theme = _scheduleTheme;
            if (theme != null)
            {
                theme.ThemeChanged -= this.theme_ThemeChanged;
                theme.ThemeChanging -= this.theme_ThemeChanging;
            }

            if (uiVisualStyle == C1.Win.Schedule.UI.VisualStyle.Default)
            {
                Theme = _scheduleTheme.Clone();
            }
            else _scheduleTheme = global::C1.Win.Schedule.UI.ScheduleTheme.GetTheme(uiVisualStyle);
            _scheduleTheme.ThemeChanged += this.theme_ThemeChanged;
            _scheduleTheme.ThemeChanging += this.theme_ThemeChanging;
            this.Refresh();
        }
        #endregion Theming

        #region Layout

        /// <summary>
        /// Determines whether control and embedded dialogs should use large icons and buttons.
        /// </summary>
        [C1Category("Layout")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(false)]
        [C1Description("LargeButtons", "Determines whether control and embedded dialogs should use large icons and buttons.")]
        public bool LargeButtons
        {
            get { return _settingsLargeButtons; }
            set { _settingsLargeButtons = value; }
        }

        /// <summary>
        /// Determines appointment height in Month, TimeLine and Office 2003 Week View modes.
        /// </summary>
        [C1Category("Layout")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(-1)]
        [C1Description("AppointmentHeight", "Determines appointment height in Month, TimeLine and Office 2003 Week View modes.")]
        public int AppointmentHeight
        {
            // The change is stored at once, but the view refreshes only after initialization;
            // during BeginInit to EndInit the value is simply kept.
            get { return _settingsAppointmentHeight; }
            set
            {
                if (_settingsAppointmentHeight != value)
                {
                    _settingsAppointmentHeight = value;
                    if (this._processingAllowed)
                        this.View.Refresh();
                }
            }
        }

        /// <summary>
        /// Determines the minimal width of appointments in TimeLine view.
        /// </summary>
        [C1Category("Layout")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(-1)]
        [C1Description("MinAppointmentWidth", "Determines the minimal width of appointments in TimeLine view.")]
        public int MinAppointmentWidth
        {
            get { return _settingsMinAppointmentWidth; }
            set
            {
                if (_settingsMinAppointmentWidth != value)
                {
                    _settingsMinAppointmentWidth = value;
                    // Refreshes only when the current view is the TimeLine view and initialization
                    // has finished; the other two minimum widths below follow the same rule.
                    if (this._processingAllowed && _gridControl.ViewType == ScheduleViewEnum.TimeLineView)
                        this.View.Refresh();
                }
            }
        }

        /// <summary>
        /// Determines the minimal width of slots in TimeLine view.
        /// </summary>
        [C1Category("Layout")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(-1)]
        [C1Description("MinSlotWidth", "Determines the minimal width of slots in TimeLine view.")]
        public int MinSlotWidth
        {
            get { return _settingsMinSlotWidth; }
            set
            {
                if (_settingsMinSlotWidth != value)
                {
                    _settingsMinSlotWidth = value;
                    if (this._processingAllowed && _gridControl.ViewType == ScheduleViewEnum.TimeLineView)
                        this.View.Refresh();
                }
            }
        }

        /// <summary>
        /// Determines the minimal width of day slots in TimeLine view when <see cref="TimeLineStyle"/> is <see cref="C1.Win.Schedule.TimeLineStyleEnum.Days"/>.
        /// </summary>
        [C1Category("Layout")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(-1)]
        [C1Description("MinDaySlotWidth", "Determines the minimal width of day slots in TimeLine view when TimeLineStyle is TimeLineStyleEnum.Days.")]
        public int MinDaySlotWidth
        {
            get { return _settingsMinDaySlotWidth; }
            set
            {
                if (_settingsMinDaySlotWidth != value)
                {
                    _settingsMinDaySlotWidth = value;
                    if (this._processingAllowed && _gridControl.ViewType == ScheduleViewEnum.TimeLineView)
                        this.View.Refresh();
                }
            }
        }

        /// <summary>
        /// Determines Week View style.
        /// </summary>
        [C1Category("Layout")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(WeekViewStyleEnum.Office2007)]
        [C1Description("WeekViewStyle", "Determines Week View style.")]
        public WeekViewStyleEnum WeekViewStyle
        {
            // WeekViewStyle, TimeLineStyle and ViewType are stored on the grid, not in this class,
            // so they read and write the grid directly.
            get { return _gridControl.WeekStyle; }
            set { _gridControl.WeekStyle = value; }
        }

        /// <summary>
        /// Determines Time Line style.
        /// </summary>
        [C1Category("Layout")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(TimeLineStyleEnum.Hours)]
        [C1Description("TimeLineStyle", "Determines Time Line style.")]
        public TimeLineStyleEnum TimeLineStyle
        {
            get { return _gridControl.TimeLineStyle; }
            set { _gridControl.TimeLineStyle = value; }
        }

        /// <summary>
        /// Determines whether control shows the title panel.
        /// </summary>
        [C1Category("Layout")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(true)]
        [C1Description("ShowTitle", "Determines whether control shows the title panel.")]
        public bool ShowTitle
        {
            get { return _settingsShowTitle; }
            set
            {
                if (_settingsShowTitle != value)
                {
                    _settingsShowTitle = value;
                    // Hiding the title control lets the fill-docked grid take its space.
                    _titleControl.Visible = value;
                    _titleControl.Refresh();
                }
            }
        }

        /// <summary>
        /// Determines currently displayed view.
        /// </summary>
        [C1Category("Layout")]
        [DefaultValue(ScheduleViewEnum.DayView)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [C1Description("ViewType", "Determines currently displayed view.")]
        public ScheduleViewEnum ViewType
        {
            get { return _gridControl.ViewType; }
            set { _gridControl.ViewType = value; }
        }

        /// <summary>
        /// Determines whether the control shows only working hours in Day and TimeLine views.
        /// </summary>
        [C1Category("Layout")]
        [DefaultValue(false)]
        [C1Description("ShowWorkTimeOnly", "Determines whether the control shows only working hours in Day and TimeLine views.")]
        public bool ShowWorkTimeOnly
        {
            // The value is stored and pushed to the view on every set, even when it does not
            // change; ShowAllDayArea, ShowWeekends and WeekTabFormat work the same way.
            get { return this._settingsShowWorkTimeOnly; }
            set
            {
                this._settingsShowWorkTimeOnly = value;
                this.View.WorkTimeOnly = value;
            }
        }

        /// <summary>
        /// Determines whether the control shows All-Day area in a Day View.
        /// </summary>
        [C1Category("Layout")]
        [DefaultValue(true)]
        [C1Description("ShowAllDayArea", "Determines whether the control shows All-Day area in a Day View.")]
        public bool ShowAllDayArea
        {
            get { return this._settingsShowAllDayArea; }
            set
            {
                this._settingsShowAllDayArea = value;
                this.View.ShowAllDayArea = value;
            }
        }

        /// <summary>
        /// Determines whether the control shows weekends in a Month View.
        /// </summary>
        [C1Category("Layout")]
        [DefaultValue(true)]
        [C1Description("ShowWeekends", "Determines whether the control shows weekends in a Month View.")]
        public bool ShowWeekends
        {
            get { return this._settingsShowWeekends; }
            set
            {
                this._settingsShowWeekends = value;
                this.View.ShowWeekends = value;
            }
        }

        /// <summary>
        /// Determines the content of week tabs in the month view mode.
        /// </summary>
        [C1Category("Layout")]
        [DefaultValue(typeof(WeekTabFormat), "Floating")]
        [C1Description("WeekTabFormat", "Determines the content of week tabs in the month view mode.")]
        public WeekTabFormat WeekTabFormat
        {
            get { return _weekTabFormat; }
            set
            {
                _weekTabFormat = value;
                View.WeekTabLabels = value;
            }
        }
        #endregion

        #region Behavior

        /// <summary>
        /// Determines whether the control shows context menu.
        /// </summary>
        [C1Category("Behavior")]
        [DefaultValue(true)]
        [C1Description("ShowContextMenu", "Determines whether the control shows context menu.")]
        public bool ShowContextMenu
        {
            // Turning the menu off empties it at once. OnMenuOpening also cancels while it is off,
            // so items are not rebuilt until it is turned on again.
            get { return _settingsShowContextMenu; }
            set
            {
                if (_settingsShowContextMenu != value)
                {
                    _settingsShowContextMenu = value;
                    if (!value)
                        this.ClearMenu();
                }
            }
        }

        /// <exclude/>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override ContextMenuStrip ContextMenuStrip
        {
            // Null is never stored: the current menu's handlers are detached and a new empty strip
            // takes its place. That strip is not _defaultContextMenu, so ClearMenu later treats it
            // like a user menu. Any non-null menu gets OnMenuOpening and OnMenuItemClick attached.
            get { return base.ContextMenuStrip; }
            set
            {
                if (value == null)
                {
                    base.ContextMenuStrip.Opening -= new CancelEventHandler(this.OnMenuOpening);
                    base.ContextMenuStrip.ItemClicked -= new ToolStripItemClickedEventHandler(this.OnMenuItemClick);
                    value = new ContextMenuStrip();
                }
                base.ContextMenuStrip = value;
                if (base.ContextMenuStrip != null)
                {
                    base.ContextMenuStrip.Opening += new CancelEventHandler(this.OnMenuOpening);
                    base.ContextMenuStrip.ItemClicked += new ToolStripItemClickedEventHandler(this.OnMenuItemClick);
                }
            }
        }

        /// <summary>
        /// Determines whether the control shows appointment tooltips.
        /// </summary>
        [DefaultValue(true)]
        [C1Category("Behavior")]
        [C1Description("ShowAppointmentToolTip", "Determines whether the control shows appointment tooltips.")]
        public bool ShowAppointmentToolTip
        {
            get { return this.View.ShowToolTips; }
            set { this.View.ShowToolTips = value; }
        }

        /// <summary>
        /// Determines whether the control shows appointment status in Day, WorkingWeek, Week and TimeLine views.
        /// </summary>
        [DefaultValue(true)]
        [C1Category("Behavior")]
        [C1Description("ShowAppointmentStatus", "Determines whether the control shows appointment status in Day, WorkingWeek, Week and TimeLine views.")]
        public bool ShowAppointmentStatus
        {
            get { return _settingsShowAppointmentStatus; }
            set { _settingsShowAppointmentStatus = value; }
        }

        /// <summary>
        /// Determines whether the control shows the reminder form.
        /// </summary>
        [DefaultValue(true)]
        [C1Category("Behavior")]
        [C1Description("ShowReminderForm", "Determines whether the control shows the reminder form.")]
        public bool ShowReminderForm
        {
            // Turning the form on creates a new reminder form once processing is allowed; turning
            // it off closes, disposes and forgets the form. Setting true while already true shows
            // an existing, undisposed form again if it still holds reminders.
            get { return _settingsShowReminderForm; }
            set
            {
                if (_settingsShowReminderForm != value)
                {
                    _settingsShowReminderForm = value;
                    if (value && _processingAllowed)
                    {
                        this.InitializeReminderForm();
                    }
                    if (!value && _reminderForm != null)
                    {
                        _reminderForm.Close();
                        _reminderForm.Dispose();
                        _reminderForm = null;
                    }
                }
                else if (value && _reminderForm != null)
                {
                    if (!_reminderForm.IsDisposed && _reminderForm._reminders.Count > 0)
                        _reminderForm.Show();
                }
            }
        }
        #endregion

        #region Data

        /// <summary>
        /// Gets the <see cref="C1.Schedule.CalendarInfo"/> object.
        /// </summary>
        [C1Category("Behavior")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [C1Description("CalendarInfo", "The CalendarInfo object.")]
        public C1.Schedule.CalendarInfo CalendarInfo
        {
            // CalendarInfo, DataStorage and BoldedDates all read from the storage object created
            // in InitializeComponent.
            get { return this._ss.Info; }
        }

        /// <summary>
        /// Gets the <see cref="C1ScheduleStorage"/> object.
        /// </summary>
        [C1Category("Data")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [C1Description("DataStorage", "The C1ScheduleStorage object.")]
        public C1ScheduleStorage DataStorage
        {
            get { return this._ss; }
        }

        /// <summary>
        /// Gets the collection of bolded (highlighted) days.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DateList BoldedDates
        {
            get { return this._ss.Days.BoldedDates; }
        }

        /// <summary>
        /// Gets the list of appointment locations.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<string> Locations
        {
            // The list only grows: AddLocation appends new distinct locations and nothing here
            // removes them.
            get { return this._locations; }
        }

        /// <summary>
        /// Gets the list of currently selected dates.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DateTime[] SelectedDates
        {
            // Returns a new array on every read, so changes to it do not affect the selection.
            get { return this.selectedDates.ToArray(); }
        }

        /// <summary>
        /// Gets or sets the currently selected date.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [C1Description("CurrentDate", "The currently selected date.")]
        public DateTime CurrentDate
        {
            // Readable by anyone but set only internally; a real change recomputes
            // SelectedInterval through SelectedDatesChanged.
            get { return this._settingsCurrentDate; }
            internal set
            {
                if (this._settingsCurrentDate != value)
                {
                    this._settingsCurrentDate = value;
                    this.SelectedDatesChanged();
                }
            }
        }

        /// <summary>
        /// The second end of the user's selection, which may lie before CurrentDate; a real change
        /// recomputes SelectedInterval.
        /// </summary>
        internal DateTime FocusEnd
        {
            get { return this._settingsLastTime; }
            set
            {
                if (this._settingsLastTime != value)
                {
                    this._settingsLastTime = value;
                    this.SelectedDatesChanged();
                }
            }
        }

        /// <summary>
        /// Builds SelectedInterval from the two selection ends. If the focus end is after
        /// CurrentDate, the ends are used as they are. Otherwise they are swapped and the later end
        /// is pushed forward so the interval is not empty.
        /// </summary>
        private void SelectedDatesChanged()
        {
            DateTime t1, t2;
            if (this._settingsLastTime > this._settingsCurrentDate)
            {
                t1 = this._settingsCurrentDate;
                t2 = this._settingsLastTime;
            }
            else
            {
                t1 = this._settingsLastTime;
                t2 = this._settingsCurrentDate;
                // With no view yet, the swapped ends are kept without widening.
                if (!this.View.HasNoView)
                {
                    // A whole day is added in a view without scrolling, or when both ends are
                    // midnights on different days; otherwise one TimeScale slot is added. For
                    // example, with a 30-minute scale, CurrentDate 10:00 and focus end 9:00 in a
                    // scrolling view, the interval is 9:00 to 10:30. Equal midnights take the
                    // TimeScale branch because t2 != t1 fails.
                    if (!this.View.HasScrollableView || (t1.Date == t1 && t2.Date == t2 && t2 != t1))
                        t2 = t2.AddDays(1);
                    else
                        t2 = t2.Add(this.CalendarInfo.TimeScale);
                }
            }
            // The interval object is changed in place, so any code holding SelectedInterval sees
            // the new values. The event fires only on a real change, after initialization and
            // outside updates.
            if (this._settingsSelectedInterval.Start != t1 ||
                this._settingsSelectedInterval.End != t2)
            {
                this._settingsSelectedInterval.Start = t1;
                this._settingsSelectedInterval.End = t2;
                if (this._processingAllowed && !updating)
                    RaiseSelectedIntervalChanged(new SelectedIntervalChangedEventArgs(this._settingsSelectedInterval));
            }
        }

        /// <summary>
        /// Clamps the requested range to the calendar. A start before FirstDate moves to FirstDate,
        /// or else an end after LastTime moves to LastTime; only one side is clamped per call. If
        /// clamping leaves the end before the start, the other end is rebuilt one slot away in
        /// scrolling views, or one day away otherwise. Both fields are written directly and
        /// SelectedDatesChanged runs once.
        /// </summary>
        internal void SetSelectedRange(DateTime start, DateTime end)
        {
            if (start < this.CalendarInfo.FirstDate)
            {
                start = this.CalendarInfo.FirstDate;
                if (end < start)
                    end = View.HasScrollableView ? start.Add(this.CalendarInfo.TimeScale) : start.AddDays(1);
            }
            else if (end > this.CalendarInfo.LastTime)
            {
                end = this.CalendarInfo.LastTime;
                if (end < start)
                    start = View.HasScrollableView ? end.Add(this.CalendarInfo.TimeScale.Negate()) : this.CalendarInfo.LastDate;
            }

            this._settingsCurrentDate = start;
            this._settingsLastTime = end;
            this.SelectedDatesChanged();
        }


        /// <summary>
        /// Gets the currently selected time interval.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [C1Description("SelectedInterval", "The currently selected time interval.")]
        public TimeInterval SelectedInterval
        {
            get { return this._settingsSelectedInterval; }
        }

        /// <summary>
        /// Gets the list of currently selected appointments.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [C1Description("SelectedAppointments", "The list of currently selected appointments.")]
        public AppointmentList SelectedAppointments
        {
            get { return this._settingsSelectedAppointments; }
        }
        #endregion

        /// <summary>
        /// Determines whether the control accepts dropped data.
        /// </summary>
        [C1Description("AllowDrop", "Determines whether the control accepts dropped data.")]
        [C1Category("Behavior")]
        public override bool AllowDrop
        {
            get { return base.AllowDrop; }
            set { this.View.AllowDrop = base.AllowDrop = value; }
        }

        #endregion

        #region ** Printing

        /// <summary>
        /// Gets a reference to the <see cref="C1.Schedule.Printing.PrintInfo"/> object.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [C1Description("Printing.PrintInfo", "Information related to printing the schedule.")]
        [C1Category("Printing")]
        public C1.Schedule.Printing.PrintInfo PrintInfo
        {
            get { return _printInfo; }
        }
        #endregion

        #region ** Public interface
        /// <summary>
        /// Internal shortcut to the grid; it is the same object as _gridControl.
        /// </summary>
        internal global::ScheduleView View { get { return this._gridControl; } }

        /// <summary>
        /// location is in screen coordinates. When no date is found under it, the current date is
        /// returned instead.
        /// </summary>
        public DateTime GetDateTimeAtPoint(Point location)
        {
            DateTime res = this.GetDateAtClient(location);
            if (res != DateTime.MinValue)
                return res;

            return this.CurrentDate;
        }

        /// <summary>
        /// Converts the screen point to this control's client space to test it against the view
        /// bounds, then to view coordinates, subtracts the view's vertical scroll position and asks
        /// the view for the date. DateTime.MinValue means the point is outside the view.
        /// </summary>
        internal DateTime GetDateAtClient(Point location)
        {
            Point pt = base.PointToClient(location);
            if (this.View.Bounds.IntersectsWith(new Rectangle(pt, new Size(1, 1))))
            {
                pt = this.View.PointToClient(location);
                pt.Y -= this.View.ScrollPosition.Y;
                return this.View.GetDateAt(pt);
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// location is in screen coordinates. GetTopVisualElementAtPoint resolves nested elements
        /// to their appointment element, so a point over any part of an appointment returns that
        /// appointment.
        /// </summary>
        public Appointment GetAppointmentAtPoint(Point location)
        {
            Element el = this.GetTopVisualElementAtPoint(location);
            if (el is global::AppointmentElement)
                return ((global::AppointmentElement)el).BoundAppointment;
            return null;
        }

        /// <summary>
        /// Ignored until initialization finishes. A date after LastTime goes to LastDate, one
        /// before FirstDate goes to FirstDate, and any other date loses its time of day before the
        /// grid moves there and the title repaints.
        /// </summary>
        public void GoToDate(DateTime date)
        {
            if (!this._processingAllowed)
                return;
            if (date > CalendarInfo.LastTime)
                date = CalendarInfo.LastDate;
            else if (date < CalendarInfo.FirstDate)
                date = CalendarInfo.FirstDate;
            else
                date = date.Date;

            this._gridControl.GoToDate(date);

            this._titleControl.Refresh();
        }

        /// <summary>
        /// Forwards straight to the grid's ScrollToTime.
        /// </summary>
        public void EnsureVisibleTime(TimeSpan time)
        {
            this._gridControl.ScrollToTime(time);
        }

        public void ShowDates(DateTime[] dates)
        {
            this.ShowDates(dates, null);
        }

        /// <summary>
        /// Forwards the dates and optional view to the grid's ChangeView; ignored until
        /// initialization finishes.
        /// </summary>
        public void ShowDates(DateTime[] dates, ScheduleViewEnum? view)
        {
            if (!this._processingAllowed) return;
            this._gridControl.ChangeView(dates, view, true);
        }

        /// <summary>
        /// Asks for a file, picks the format from its extension, lets BeforeExport change the data
        /// or cancel, and then exports either a list of appointments or the whole storage. When
        /// parameter is an Appointment, its file name becomes the suggested name.
        /// </summary>
        public void Export(object parameter, string dialogTitle)
        {
            using (SaveFileDialog fd = new SaveFileDialog())
            {
                fd.DereferenceLinks = true;
                fd.Title = dialogTitle;
                fd.RestoreDirectory = true;
                fd.FileName = "C1Schedule";
                Appointment appFile = (parameter as Appointment);
                if (appFile != null)
                    fd.FileName = appFile.GetFileName();
                fd.AddExtension = true;
                fd.Filter = "Xml (*.xml)|*.xml|iCal (*.ics)|*.ics";
                // FilterIndex is 1-based: 1 selects Xml and 2 selects iCal, preselected from
                // Settings.DefaultFileFormat.
                if (Settings.DefaultFileFormat == FileFormatEnum.iCal)
                    fd.FilterIndex = 2;
                else
                    fd.FilterIndex = 1;
                fd.SupportMultiDottedExtensions = true;

                if (fd.ShowDialog() != DialogResult.OK)
                    return;

                FileFormatEnum fileFormat = FileFormatEnum.Xml;
                string extension = Path.GetExtension(fd.FileName).ToLower();
                string file = fd.FileName;
                // Known extensions decide the format; .dat maps to vCal even though the filter
                // list does not offer it.
                switch (extension)
                {
                    case ".xml":
                        fileFormat = FileFormatEnum.Xml;
                        break;
                    case ".ics":
                        fileFormat = FileFormatEnum.iCal;
                        break;
                    case ".dat":
                        fileFormat = FileFormatEnum.vCal;
                        break;
                    // Any other extension falls back to the chosen filter and appends its
                    // extension. For example "plan.txt" saved with the iCal filter becomes
                    // "plan.txt.ics".
                    default:
                        switch (fd.FilterIndex)
                        {
                            case 0x01:
                                fileFormat = FileFormatEnum.Xml;
                                if (!file.EndsWith(".xml"))
                                    file = file + ".xml";
                                break;
                            case 0x02:
                                fileFormat = FileFormatEnum.iCal;
                                if (!file.EndsWith(".ics"))
                                    file = file + ".ics";
                                break;
                            case 0x03:
                                fileFormat = FileFormatEnum.vCal;
                                if (!file.EndsWith(".dat"))
                                    file = file + ".dat";
                                break;
                        }
                        break;
                }
                ExchangeEventArgs e = new ExchangeEventArgs(parameter, fileFormat);
                this.RaiseBeforeExport(this, e);

                if (e.Cancel) return;
                // Handlers may replace Data. A single Appointment is wrapped in a one-item list,
                // any IList<Appointment> exports only those appointments, and anything else,
                // including null, exports the whole storage.
                appFile = e.Data as Appointment;
                if (appFile != null)
                {
                    List<Appointment> mem = new List<Appointment>();
                    mem.Add(appFile);
                    e.Data = mem;
                }
                IList<Appointment> mems = e.Data as IList<Appointment>;
                if (mems != null)
                    this._ss.Export(file, mems, fileFormat);
                else
                    this._ss.Export(file, fileFormat);
            }
        }

        /// <summary>
        /// Shows an open dialog preset to the default file format, then imports the chosen file.
        /// </summary>
        public void Import(string dialogTitle)
        {
            using (OpenFileDialog fd = new OpenFileDialog())
            {
                fd.RestoreDirectory = true;
                fd.DereferenceLinks = true;
                fd.Title = dialogTitle;
                fd.Filter = "Xml (*.xml)|*.xml|iCal (*.ics)|*.ics|All Files (*.*)|*.*";

                if (Settings.DefaultFileFormat == FileFormatEnum.iCal)
                    fd.FilterIndex = 2;
                else
                    fd.FilterIndex = 1;

                if (fd.ShowDialog() != DialogResult.OK)
                    return;

                string extension = Path.GetExtension(fd.FileName).ToLower();
                FileFormatEnum fileFormat = FileFormatEnum.Xml;
                // The format is Xml for every extension except .ics and .dat, including files
                // chosen through All Files.
                switch (extension)
                {
                    case ".xml":
                        fileFormat = FileFormatEnum.Xml;
                        break;
                    case ".ics":
                        fileFormat = FileFormatEnum.iCal;
                        break;
                    case ".dat":
                        fileFormat = FileFormatEnum.vCal;
                        break;
                }
                // BeginUpdate suppresses per-appointment refreshes while the storage loads. The
                // finally block always runs EndUpdate, which performs one full refresh even after
                // a failed import. Errors are written to the trace and reported in a localized
                // warning box.
                try
                {
                    this.BeginUpdate();
                    this._ss.Import(fd.FileName, fileFormat);
                }
                catch (Exception exc)
                {
                    Trace.WriteLine(exc.ToString());
                    MessageBox.Show(Strings.MiscStrings.Item("ImportError", this.CalendarInfo.CultureInfo), Application.ProductName,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                finally
                {
                    this.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Without in-place editing it falls back to the dialog path. Otherwise the new appointment
        /// must pass BeforeAppointmentCreate; it is then added to the collection and selected
        /// before the view starts editing it.
        /// </summary>
        internal void CreateInplaceAppointment(bool allDayEvent)
        {
            if ((this.EditOptions & C1.Win.Schedule.EditOptions.AllowInplaceEdit) == 0)
            {
                this.CreateAppointmentInternal(allDayEvent, false);
                return;
            }
            Appointment app = new Appointment();
            this.InitAppointment(app, allDayEvent);
            if (this.InvokeOnAppointmentBeforeCreate(app))
            {
                this._settingsAppointments.Add(app);
                SelectAppointment(app, false);
                this.View.EditAppointment(app);
            }
        }

        /// <summary>
        /// Fills a new appointment from the selected interval, the selected group and the reminder
        /// defaults.
        /// </summary>
        private void InitAppointment(Appointment app, bool allDayEvent)
        {
            app.Start = this._settingsSelectedInterval.Start;
            app.End = this._settingsSelectedInterval.End;
            if (allDayEvent)
            {
                app.AllDayEvent = true;
            }
            else if (!View.HasNoView && !View.HasScrollableView)
            {
                if (app.Duration.TotalDays <= 1)
                {
                    app.Start = app.Start.Date.Add(this.CalendarInfo.StartDayTime);
                    app.Duration = this.CalendarInfo.TimeScale;
                }
            }

            // ParentCollection is set but the appointment is not added here; callers decide
            // whether and when it joins the collection.
            app.ParentCollection = this._settingsAppointments;
            if (SelectedGroupItem != null)
            {
                app.SetOwner(SelectedGroupItem.Owner, null, GroupBy);
            }

            app.ReminderSet = _settings.SetReminder;
            app.ReminderTimeBeforeStart = _settings.ReminderTimeBeforeStart;
        }

        public void CreateAppointment()
        {
            CreateAppointmentInternal(false, false);
        }

        public void CreateAllDayEvent()
        {
            CreateAppointmentInternal(true, false);
        }

        public void CreateReccuringAllDayEvent()
        {
            CreateAppointmentInternal(true, true);
        }

        public void CreateReccuringAppointment()
        {
            CreateAppointmentInternal(false, true);
        }

        /// <summary>
        /// Requires both create approval and show approval, then hands the appointment to a new
        /// AppointmentForm shown without blocking the caller.
        /// </summary>
        private void CreateAppointmentInternal(bool allDayEvent, bool recurrence)
        {
            Appointment app = new Appointment();
            this.InitAppointment(app, allDayEvent);
            if (this.InvokeOnAppointmentBeforeCreate(app) &&
                this.ConfirmAppointmentShow(this, app))
            {
                new AppointmentForm(this, app, recurrence, true).Show();
            }
        }

        /// <summary>
        /// Scans all open forms for an AppointmentForm whose initial appointment is this one. True
        /// means an existing editor was brought forward, so callers do not open another.
        /// </summary>
        internal bool BringOpenFormToFront(Appointment a)
        {
            foreach (Form form in Application.OpenForms)
            {
                if (form is AppointmentForm && ((AppointmentForm)form)._initialAppointment == a)
                {
                    form.BringToFront();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// An occurrence or exception is edited through its master, so the series form opens on the
        /// parent. An already open form for it is reused.
        /// </summary>
        public void EditRecurrence(Appointment appointment)
        {
            if (appointment.RecurrenceState == RecurrenceStateEnum.Occurrence ||
                appointment.RecurrenceState == RecurrenceStateEnum.Exception)
            {
                appointment = appointment.ParentRecurrence;
            }

            if (this.BringOpenFormToFront(appointment))
                return;


            if (!this.ConfirmAppointmentShow(this, appointment))
                return;

            Control form = new AppointmentForm(this, appointment, true);
            form.Show();
            form.BringToFront();
        }

        /// <summary>
        /// Reuses an open editor for the appointment, then asks for show approval before opening a
        /// new form.
        /// </summary>
        public void EditAppointment(Appointment app)
        {
            if (BringOpenFormToFront(app))
                return;

            if (!this.ConfirmAppointmentShow(this, app))
                return;

            if (app.RecurrenceState == RecurrenceStateEnum.Occurrence
                || app.RecurrenceState == RecurrenceStateEnum.Exception)
            {
                // Subjects longer than 10 characters are cut to 7 plus "...", so the prompt shows
                // at most 10 characters. For example "Quarterly review" becomes "Quarter...".
                string subj = app.Subject.Length > 10 ? app.Subject.Substring(0, 7) + "..." : app.Subject;
                QEditForm qr = new QEditForm(this, string.Format(Strings.MiscStrings.Item("OpenSeries", this.CalendarInfo.CultureInfo), subj));
                // OK with All edits the whole series, reusing an open series form if there is one;
                // OK without All edits just this occurrence; any other result cancels.
                if (qr.ShowDialog() == DialogResult.OK)
                {
                    if (qr.All)
                    {
                        app = app.ParentRecurrence;
                        if (BringOpenFormToFront(app))
                            return;
                    }
                }
                else return;
            }

            Control form = new AppointmentForm(this, app);
            form.Show();
            form.BringToFront();
        }

        /// <summary>
        /// Suppresses per-item selection events during removal, then raises one
        /// SelectedAppointmentsChanged with the current selection.
        /// </summary>
        public void RemoveAppointment(Appointment app)
        {
            this._settingsUiVisible = false;
            this.RemoveAppointmentInternal(app);
            this.RaiseSelectedAppointmentsChanged(new SelectedAppointmentsChangedEventArgs(this._settingsSelectedAppointments));
            this._settingsUiVisible = true;
        }

        /// <summary>
        /// Deletion is vetoed by handlers or by a missing AllowAppointmentDelete flag. For an
        /// occurrence or exception the user chooses between the occurrence and the series. Open
        /// editors for the target or its parent are closed before Delete.
        /// </summary>
        internal void RemoveAppointmentInternal(Appointment a)
        {
            if (!this.ConfirmAppointmentDelete(this, a))
                return;

            if (a.RecurrenceState == RecurrenceStateEnum.Occurrence
                || a.RecurrenceState == RecurrenceStateEnum.Exception)
            {
                string subj = a.Subject.Length > 10 ? a.Subject.Substring(0, 7) + "..." : a.Subject;
                QRemoveForm qr = new QRemoveForm(this, string.Format(Strings.MiscStrings.Item("RemoveSeries", this.CalendarInfo.CultureInfo), subj));
                if (qr.ShowDialog() == DialogResult.OK)
                {
                    if (qr.All)
                        a = a.ParentRecurrence;
                }
                else return;
            }

            this.CloseBlockingForms(a);
            a.Delete();
        }

        /// <summary>
        /// Walks backward because closing a form removes it from Application.OpenForms. Only forms
        /// whose Schedule is this control are considered.
        /// </summary>
        private void CloseBlockingForms(Appointment a)
        {
            for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
            {
                AppointmentForm reminder = Application.OpenForms[i] as AppointmentForm;
                if (reminder != null && reminder.Schedule == this)
                {
                    Appointment includedApp = reminder._initialAppointment;
                    if (includedApp != null)
                    {
                        if (includedApp == a || includedApp == a.ParentRecurrence)
                        {
                            reminder.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks backward because each deletion can shrink the selection through
        /// OnAppointmentDeleted. The final event carries null instead of the list.
        /// </summary>
        internal void RemoveSelectedAppointments()
        {
            this._settingsUiVisible = false;
            for (int i = this._settingsSelectedAppointments.Count - 1; i >= 0; i--)
                this.RemoveAppointmentInternal(this._settingsSelectedAppointments[i]);
            this.RaiseSelectedAppointmentsChanged(new SelectedAppointmentsChangedEventArgs(null));
            this._settingsUiVisible = true;
        }

        public void SelectAppointment(Appointment appointment, bool extendSelection)
        {
            this.UpdateSelection(appointment, true, extendSelection);
        }

        /// <summary>
        /// Moves the selection to a neighbouring appointment in the selected group. The search
        /// window starts as the selected days. With backward true, the window starts at the current
        /// appointment (or the interval start), and the entry after the current one in sort order
        /// is taken. With backward false, the window ends at the current appointment's end (or one
        /// slot after the interval start), and the entry before it is taken.
        /// </summary>
        internal void SelectAdjacentAppointment(bool backward)
        {
            Appointment currentApp = this.SelectedAppointments.Count > 0 ? this.SelectedAppointments[0] : null;
            DateTime start = this.SelectedDates[0];
            DateTime end = this.SelectedDates[this.SelectedDates.Length - 1].AddDays(1);
            if (backward)
            {
                start = currentApp == null ?
                    this._settingsSelectedInterval.Start : currentApp.Start;
            }
            else
            {
                end = currentApp == null ?
                      this._settingsSelectedInterval.Start.Add(this.CalendarInfo.TimeScale) : currentApp.End;
            }
            Appointment newApp = null;
            // When no group is selected, the first visible group becomes selected so occurrences
            // can be filtered by its owner.
            if (_selectedGroupItem == null)
                SelectedGroupItem = VisibleGroupItems[0];

            AppointmentList occurences = this._settingsAppointments.GetOccurrences(
               _selectedGroupItem.Owner, this.groupName, start, end, true);

            if (occurences.Count > 0)
            {
                //exclude overlapped appointments
                if (View.HasScrollableView)
                {
                    // In scrolling views, appointments that start outside the window are dropped
                    // even if they overlap it.
                    for (int i = occurences.Count - 1; i >= 0; i--)
                    {
                        if (occurences[i].Start < start || occurences[i].Start > end)
                            occurences.RemoveAt(i);
                    }
                }
                if (occurences.Count == 0) return;
                // Sorted by AppointmentComparison, so a caller-supplied comparison also changes
                // which appointment counts as adjacent.
                occurences.Sort(AppointmentComparison);

                // With nothing selected, backward takes the first sorted entry and forward the
                // last.
                if (currentApp == null)
                {
                    newApp = backward ? occurences[0] : occurences[occurences.Count - 1];
                }
                else if (occurences.Count > 1)
                {
                    if (backward)
                    {
                        for (int i = 0; i < occurences.Count; i++)
                        {
                            if (occurences[i] == currentApp && i < occurences.Count - 1)
                            {
                                newApp = occurences[i + 1];
                                break;
                            }
                        }
                    }
                    else
                    {
                        for (int i = occurences.Count - 1; i >= 0; i--)
                        {
                            if (occurences[i] == currentApp && i > 0)
                            {
                                newApp = occurences[i - 1];
                                break;
                            }
                        }
                    }
                }
            }
            // A neighbour that is found replaces the selection. Otherwise the current appointment,
            // if any, is passed to MoveAppointmentTo with a null target.
            if (newApp != null)
            {
                this._gridControl.DeleteAppointments();
                this._gridControl.UpdateAppointment(newApp);
                this.UpdateSelection(newApp, true, false);
                return;
            }
            if (currentApp != null)
                _gridControl.MoveAppointmentTo(null, currentApp);
        }

        /// <summary>
        /// Keeps SelectedAppointments in step with the view. Extending adds the appointment if
        /// absent; replacing clears and adds it, which counts as a change unless it was already the
        /// only selected one; deselecting removes it if present. ClearSelection runs first and
        /// BeginEdit afterwards on every call.
        /// </summary>
        internal void UpdateSelection(Appointment a, bool select, bool addToSelection)
        {
            this.View.ClearSelection();
            bool changed = false;
            if (select)
            {
                if (addToSelection)
                {
                    //multiselect
                    if (!this._settingsSelectedAppointments.Contains(a))
                    {
                        changed = true;
                        this._settingsSelectedAppointments.Add(a);
                    }
                }
                else
                {
                    if (!this._settingsSelectedAppointments.Contains(a))
                        changed = true;
                    else if (this._settingsSelectedAppointments.Count > 1)
                        changed = true;
                    //clear existing selection
                    this._settingsSelectedAppointments.Clear();
                    this._settingsSelectedAppointments.Add(a);
                }
            }
            else
            {
                if (this._settingsSelectedAppointments.Contains(a))
                {
                    changed = true;
                    this._settingsSelectedAppointments.Remove(a);
                }
            }

            this.View.BeginEdit();
            
            if (changed)
                RaiseSelectedAppointmentsChanged(new SelectedAppointmentsChangedEventArgs(this._settingsSelectedAppointments));
        }

        /// <summary>
        /// Not counted: nested BeginUpdate calls do not stack, and the first EndUpdate ends the
        /// update.
        /// </summary>
        public void BeginUpdate()
        {
            this.updating = true;
        }

        /// <summary>
        /// Clears the flag and performs a full RefreshData: group items are rebuilt, data reloaded,
        /// locations gathered and layout redone.
        /// </summary>
        public void EndUpdate()
        {
            this.updating = false;
            this.RefreshData(true);
        }
        #endregion

        #region ** Initialization

        /// <summary>
        /// Completes initialization when no designer code called EndInit, creates the reminder form
        /// if enabled, then runs the base handling.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            if (!_properlyInitialized)
                ((ISupportInitialize)this).EndInit();

            if (ShowReminderForm)
                this.InitializeReminderForm();

            base.OnHandleCreated(e);
        }

        /// <summary>
        /// Redeclared to give designers a FixedSingle default that matches what the constructor
        /// sets.
        /// </summary>
        [DefaultValue(BorderStyle.FixedSingle)]
        [C1Category("Appearance")]
        [C1Description("BorderStyle", "Gets or sets the type of border around the control.")]
        public new BorderStyle BorderStyle
        {
            get { return base.BorderStyle; }
            set
            {
                base.BorderStyle = value;
            }
        }

        /// <summary>
        /// Pushes the cursor into the view and the title. _useCursor records whether a non-null
        /// cursor was set, so ApplyCursor passes it only to child controls when one was set
        /// explicitly.
        /// </summary>
        public override Cursor Cursor
        {
            get { return base.Cursor; }
            set
            {
                if (base.Cursor != value)
                {
                    this._useCursor = value != null;
                    base.Cursor = value;
                    this.View.Cursor = value;
                    this._titleControl.Cursor = value;
                }
            }
        }

        internal void ApplyCursor(Control child)
        {
            if (this._useCursor)
            {
                child.Cursor = this.Cursor;
            }
        }

        /// <summary>
        /// Scales the theme's base font by the old and new sizes before remembering the new font;
        /// for example a change from 8.25 to 11 points passes 8.25 and 11. Then the base handling
        /// runs and the control repaints.
        /// </summary>
        protected override void OnFontChanged(EventArgs e)
        {
            if (this._suspendedBaseFont != null && base.Font != null)
            {
                this.Theme.ScaleBaseFont(this._suspendedBaseFont.Size, base.Font.Size);
            }
            this._suspendedBaseFont = base.Font;
            base.OnFontChanged(e);
            this.Refresh();
        }

        /// <summary>
        /// Hidden from designers because the theme drives it: a Transparent value is replaced with
        /// a theme color on every Refresh.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Color BackColor
        {
            get { return base.BackColor; }
            set { base.BackColor = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Image BackgroundImage
        {
            get { return base.BackgroundImage; }
            set { base.BackgroundImage = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override ImageLayout BackgroundImageLayout
        {
            get { return base.BackgroundImageLayout; }
            set { base.BackgroundImageLayout = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Font Font
        {
            get { return base.Font; }
            set { base.Font = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set { base.ForeColor = value; }
        }


        /// <summary>
        /// These ISite members let the control act as the site of its storage, which
        /// InitializeComponent sets. Container and DesignMode forward this control's own values.
        /// </summary>
        [Browsable(false)]
        IComponent ISite.Component
        {
            get { return this; }
        }

        IContainer ISite.Container
        {
            get { return this.Container; }
        }

        bool ISite.DesignMode
        {
            get { return this.DesignMode; }
        }

        /// <summary>
        /// Exposes the protected DesignMode to internal callers such as Dispose.
        /// </summary>
        internal bool IsDesignMode
        {
            get { return this.DesignMode; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        String ISite.Name { get { return null; } set { } }

        /// <summary>
        /// No services are ever provided to the sited storage.
        /// </summary>
        object IServiceProvider.GetService(Type serviceType)
        {
            return null;
        }

        #endregion

        #region ** Context menu

        /// <summary>
        /// A user menu loses only the named items and then any trailing separators. For example
        /// user items [Copy, separator, Today, Print] become [Copy]. The default menu is cleared
        /// entirely.
        /// </summary>
        private void ClearMenu()
        {
            if (this._defaultContextMenu != this.ContextMenuStrip)
            {
                ToolStripItemCollection items = this.ContextMenuStrip.Items;
                foreach (string key in _menuItemKeys)
                    items.RemoveByKey(key);
                while (items.Count > 0 && items[items.Count - 1] is ToolStripSeparator)
                    items.RemoveAt(items.Count - 1);
            }
            else
            {
                this.ContextMenuStrip.Items.Clear();
            }
        }

        /// <summary>
        /// Opens only when the grid has focus and an element lies under the mouse. Right-clicking
        /// an unselected appointment first selects it alone.
        /// </summary>
        private void OnMenuOpening(object sender, CancelEventArgs e)
        {
            if (!this._gridControl.Focused)
            {
                e.Cancel = true;
                return;
            }
            Element element = this.GetTopVisualElementAtPoint(Control.MousePosition);
            if (element == null)
            {
                e.Cancel = true;
                return;
            }
            Appointment app = element is global::AppointmentElement ? ((global::AppointmentElement)element).BoundAppointment : null;
            if (app != null && !this._settingsSelectedAppointments.Contains(app))
                SelectAppointment(app, false);

            BeforeContextMenuShowEventArgs args = new BeforeContextMenuShowEventArgs(app);
            // Empty space is mapped to a SelectionType by element kind. Other elements, including
            // group headers, start with Cancel set, but handlers may clear it to show the menu
            // anyway.
            if (app == null)
            {
                if (element is global::TimeRangePanel)
                    args.SelectionType = SelectionType.TimeInterval;
                else if (element is global::TimeRulerPanel)
                    args.SelectionType = SelectionType.TimeRuler;
                else if (element is global::DateCellElement)
                    args.SelectionType = SelectionType.DayTitle;
                else
                {
                    args.Cancel = true;
                    if (element is ScheduleGroupTabPanel)
                        args.SelectionType = SelectionType.GroupHeader;
                }
            }
            this.RaiseBeforeContextMenuShow(args);
            if (!this._settingsShowContextMenu || args.Cancel)
            {
                e.Cancel = true;
                return;
            }

            // Tag is reset so OnMenuItemClick does not treat this as an appointment menu;
            // BuildAppointmentMenu sets it again when needed.
            this.ContextMenuStrip.Tag = null;
            this.ClearMenu();
            // A separator divides the user's remaining items from the items added here.
            if (this._defaultContextMenu != this.ContextMenuStrip && this.ContextMenuStrip.Items.Count > 0)
                this.ContextMenuStrip.Items.Add(new ToolStripSeparator());

            if (app != null)
            {
                this.BuildAppointmentMenu(app);
                return;
            }

            CultureInfo culture = this.CalendarInfo.CultureInfo;
            if ((this.EditOptions & C1.Win.Schedule.EditOptions.AllowAppointmentCreate) != 0)
            {
                this.AddMenuItem(Strings.ContextMenu.Item("NewAppointment", culture), "NewAppointment", Utils.GetImage("newApp.png"));
                this.AddMenuItem(Strings.ContextMenu.Item("NewEvent", culture), "NewEvent", null);
                this.ContextMenuStrip.Items.Add(new ToolStripSeparator());
                this.AddMenuItem(Strings.ContextMenu.Item("NewRecurringAppointment", culture), "NewRecurringAppointment", Utils.GetImage("cycling.png"));
                this.AddMenuItem(Strings.ContextMenu.Item("NewRecurringEvent", culture), "NewRecurringEvent", null);
                this.ContextMenuStrip.Items.Add(new ToolStripSeparator());
            }

            // The time ruler menu offers one entry per time scale, named by its minutes; the
            // one-day entry appears only on the timeline ruler.
            if (element is global::TimeRulerPanel)
            {
                if (element is TimelineRulerPanel)
                    this.AddMenuItem(string.Format(Strings.TimeSpanStrings.Item("OneDay", culture), 1440), "1440", null);
                this.AddMenuItem(string.Format(Strings.TimeSpanStrings.Item("NHours", culture), 2), "120", null);
                this.AddMenuItem(string.Format(Strings.ContextMenu.Item("TimeScale", culture), 60), "60", null);
                this.AddMenuItem(string.Format(Strings.ContextMenu.Item("TimeScale", culture), 30), "30", null);
                this.AddMenuItem(string.Format(Strings.ContextMenu.Item("TimeScale", culture), 20), "20", null);
                this.AddMenuItem(string.Format(Strings.ContextMenu.Item("TimeScale", culture), 15), "15", null);
                this.AddMenuItem(string.Format(Strings.ContextMenu.Item("TimeScale", culture), 10), "10", null);
                this.AddMenuItem(string.Format(Strings.ContextMenu.Item("TimeScale", culture), 6), "6", null);
                this.AddMenuItem(string.Format(Strings.ContextMenu.Item("TimeScale", culture), 5), "5", null);

                // The current scale gets a check image; in the TimeLine view with Days style the
                // 1440-minute entry is marked instead. A scale not in the list, such as 45
                // minutes, leaves nothing marked.
                int scale = (int)this.CalendarInfo.TimeScale.TotalMinutes;
                if (this.ViewType == ScheduleViewEnum.TimeLineView && this.TimeLineStyle == TimeLineStyleEnum.Days)
                    scale = 1440;
                ToolStripItem[] found = this.ContextMenuStrip.Items.Find(scale.ToString(), false);
                if (found.Length != 0)
                    found[0].Image = Utils.GetImage("v.png");
            }
            else
            {
                // GoToThisDate appears only in non-scrolling views over a day cell, and carries
                // that cell's date in Tag.
                if (!this._gridControl.HasScrollableView)
                {
                    if (element is global::AppointmentGroupCell || element is global::DateCellElement)
                    {
                        DateTime date = element is global::AppointmentGroupCell ? ((global::TimeRangePanel)element).Start : ((global::DateCellElement)element).Date;
                        this.AddMenuItem(Strings.ContextMenu.Item("GoToThisDate", culture), "GoToThisDate", Utils.GetImage("dayview.png"), date);
                    }
                }
                this.AddMenuItem(Strings.ContextMenu.Item("Today", culture), "Today", Utils.GetImage("today.png"));
                this.AddMenuItem(Strings.ContextMenu.Item("GoToDate", culture), "GoToDate", null);
                this.AddMenuItem(Strings.ContextMenu.Item("Next7Days", culture), "Next7Days", Utils.GetImage("NextSevenDays.png"));
                this.ContextMenuStrip.Items.Add(new ToolStripSeparator());
                this.AddMenuItem(Strings.ContextMenu.Item("BackgroundColor", culture), "BackgroundColor", Utils.GetImage("color.png"));
            }
            this.ContextMenuStrip.Items.Add(new ToolStripSeparator());
            // Print appears only when printing is enabled, and PrintPreview only when preview is
            // also enabled.
            if (this._printInfo.IsPrintingEnabled)
            {
                this.AddMenuItem(Strings.ContextMenu.Item("Print", culture), "Print", Utils.GetImage("print.png"));
                if (this._printInfo.IsPreviewEnabled)
                    this.AddMenuItem(Strings.ContextMenu.Item("PrintPreview", culture), "PrintPreview", Utils.GetImage("Preview.png"));
                this.ContextMenuStrip.Items.Add(new ToolStripSeparator());
            }
            this.AddMenuItem(Strings.ContextMenu.Item("Import", culture), "Import", null);
            this.AddMenuItem(Strings.ContextMenu.Item("Export", culture), "Export", null);
        }

        /// <summary>
        /// The item's Name is the key used by _menuItemKeys, OnMenuItemClick and Items.Find; tag
        /// carries extra data such as a date.
        /// </summary>
        private void AddMenuItem(string text, string name, Image image, object tag)
        {
            ToolStripItem item;
            if (image != null)
                item = new ToolStripMenuItem(text, image);
            else
                item = new ToolStripMenuItem(text);
            item.Name = name;
            item.Tag = tag;
            this.ContextMenuStrip.Items.Add(item);
        }

        private void AddMenuItem(string text, string name, Image image)
        {
            this.AddMenuItem(text, name, image, null);
        }

        /// <summary>
        /// Clicks on items that own a filled drop-down are ignored so the submenu handles them.
        /// When the clicked item's menu carries an Appointment in Tag, the click goes to
        /// OnAppointmentMenuItemClick; otherwise the item's Name picks the action.
        /// </summary>
        private void OnMenuItemClick(object sender, ToolStripItemClickedEventArgs e)
        {
            ToolStripItem item = e.ClickedItem;
            if (item is ToolStripMenuItem && ((ToolStripMenuItem)item).DropDown != null && ((ToolStripMenuItem)item).DropDown.Items.Count > 0)
                return;

            this.ContextMenuStrip.Close();
            if (item.Owner.Tag != null && item.Owner.Tag is Appointment)
            {
                this.OnAppointmentMenuItemClick((Appointment)item.Owner.Tag, item);
                return;
            }

            switch (item.Name)
            {
                case "NewAppointment":
                    CreateAppointment();
                    return;
                case "NewEvent":
                    CreateAllDayEvent();
                    return;
                case "NewRecurringAppointment":
                    CreateReccuringAppointment();
                    return;
                case "NewRecurringEvent":
                    CreateReccuringAllDayEvent();
                    return;
                case "GoToThisDate":
                    if (item.Tag != null)
                    {
                        ShowDates(new DateTime[] { (DateTime)item.Tag });
                        return;
                    }
                    ShowDates(new DateTime[] { this._settingsCurrentDate });
                    return;
                case "Today":
                    GoToDate(DateTime.Today.Date);
                    return;
                case "Next7Days":
                    // Next 7 Days starts today; a TimeLine view stays a TimeLine, and every other
                    // view switches to the Day view.
                    List<DateTime> dates = new List<DateTime>();
                    for (int i = 0; i < 7; i++)
                        dates.Add(DateTime.Today.AddDays(i));
                    ShowDates(dates.ToArray(), this.ViewType == ScheduleViewEnum.TimeLineView ? ScheduleViewEnum.TimeLineView : ScheduleViewEnum.DayView);
                    return;
                case "GoToDate":
                    // The dialog is limited to the calendar's date range. On OK its view type is
                    // applied before going to its date.
                    C1.Win.Schedule.Forms.GoToDate form = new C1.Win.Schedule.Forms.GoToDate(this, this.CalendarInfo.DateFormatString, this._settingsCurrentDate);
                    form.ViewType = this.ViewType;
                    form.MinDate = this.CalendarInfo.FirstDate;
                    form.MaxDate = this.CalendarInfo.LastDate;
                    if (form.ShowDialog(this) != DialogResult.OK)
                        return;
                    this.ViewType = form.ViewType;
                    GoToDate(form.Date);
                    return;
                case "Print":
                    this._printInfo.Print();
                    return;
                case "PrintPreview":
                    this._printInfo.Preview();
                    return;
                case "BackgroundColor":
                    new PaletteForm(this).ShowDialog(this);
                    return;
                case "Import":
                    Import(Strings.MiscStrings.Item("Import", this.CalendarInfo.CultureInfo));
                    return;
                case "Export":
                    Export(null, Strings.MiscStrings.Item("Export", this.CalendarInfo.CultureInfo));
                    return;
            }

            // Any other numeric name is a time scale in minutes. 1440 switches the timeline to
            // Days style instead of changing TimeScale; other values set TimeScale and put a
            // TimeLine view back into Hours style before the layout refresh.
            int minutes = -1;
            if (int.TryParse(item.Name, out minutes))
            {
                if (minutes == 1440)
                {
                    this.TimeLineStyle = TimeLineStyleEnum.Days;
                    return;
                }
                this.CalendarInfo.TimeScale = TimeSpan.FromMinutes(minutes);
                if (this.ViewType == ScheduleViewEnum.TimeLineView)
                    this.TimeLineStyle = TimeLineStyleEnum.Hours;
                this.View.RefreshLayout(false);
            }
        }

        /// <summary>
        /// Tag carries the appointment to the click handler. The status, label, category, contact
        /// and resource entries require edit rights and exactly one selected appointment.
        /// </summary>
        private void BuildAppointmentMenu(Appointment app)
        {
            this.ContextMenuStrip.Tag = app;
            CultureInfo culture = this.CalendarInfo.CultureInfo;
            if ((this.EditOptions & C1.Win.Schedule.EditOptions.AllowAppointmentEdit) != 0)
                this.AddMenuItem(Strings.ContextMenu.Item("Open", culture), "Open", Utils.GetImage("Open.png"));
            this.AddMenuItem(Strings.ContextMenu.Item("SaveAs", culture), "SaveAs", Utils.GetImage("save.png"));

            if ((this.EditOptions & C1.Win.Schedule.EditOptions.AllowAppointmentEdit) != 0 && this._settingsSelectedAppointments.Count == 1)
            {
                this.ContextMenuStrip.Items.Add(new ToolStripSeparator());

                ToolStripMenuItem timeAsItem = new ToolStripMenuItem(Strings.ContextMenu.Item("ShowTimeAs", culture));
                timeAsItem.Name = "ShowTimeAs";
                timeAsItem.DropDown = this._timeAsDropDown;
                timeAsItem.DropDown.Tag = app;
                // The shared drop-downs are cleared and refilled. Their Tag holds the target
                // appointment for the MouseClick handlers.
                timeAsItem.DropDown.Items.Clear();
                foreach (C1.Schedule.Status status in this._ss.StatusStorage.Statuses)
                {
                    ToolStripItem statusItem = timeAsItem.DropDown.Items.Add(status.Text);
                    statusItem.Tag = status;
                    if (app.BusyStatus == status)
                        statusItem.Image = Utils.GetImage("v.png");
                }
                this.ContextMenuStrip.Items.Add(timeAsItem);

                ToolStripMenuItem labelItem = new ToolStripMenuItem(Strings.ContextMenu.Item("Label", culture));
                labelItem.Name = "Label";
                labelItem.DropDown = this._labelDropDown;
                labelItem.DropDown.Tag = app;
                labelItem.DropDown.Items.Clear();
                foreach (C1.Schedule.Label label in this._ss.LabelStorage.Labels)
                {
                    // Each label gets a new 18 by 18 swatch, filled with the label's brush and
                    // outlined over 0 to 17.
                    Bitmap bitmap = new Bitmap(18, 18);
                    using (Graphics g = Graphics.FromImage(bitmap))
                    {
                        g.FillRectangle(((C1Brush)label.Brush).Brush, 0, 0, 17, 17);
                        g.DrawRectangle(SystemPens.Highlight, 0, 0, 17, 17);
                    }
                    ToolStripItem item = labelItem.DropDown.Items.Add(label.Text, bitmap);
                    item.Tag = label;
                    // The entry for the appointment's current label is selected.
                    if (app.Label == label)
                        item.Select();
                }
                this.ContextMenuStrip.Items.Add(labelItem);
                this.ContextMenuStrip.Items.Add(new ToolStripSeparator());

                this.AddMenuItem(Strings.ContextMenu.Item("Categories", culture), "Categories", null);
                this.AddMenuItem(Strings.ContextMenu.Item("Contacts", culture), "Contacts", null);
                this.AddMenuItem(Strings.ContextMenu.Item("Resources", culture), "Resources", null);
            }
            if ((this.EditOptions & C1.Win.Schedule.EditOptions.AllowAppointmentDelete) != 0)
            {
                this.ContextMenuStrip.Items.Add(new ToolStripSeparator());
                this.AddMenuItem(Strings.ContextMenu.Item("Remove", culture), "Remove", Utils.GetImage("delete.png"));
            }
            if (this._printInfo.IsPrintingEnabled)
            {
                this.ContextMenuStrip.Items.Add(new ToolStripSeparator());
                this.AddMenuItem(Strings.ContextMenu.Item("Print", culture), "Print", Utils.GetImage("print.png"));
                if (this._printInfo.IsPreviewEnabled)
                    this.AddMenuItem(Strings.ContextMenu.Item("PrintPreview", culture), "PrintPreview", Utils.GetImage("Preview.png"));
            }
        }

        /// <summary>
        /// Cancels closing on an item click so the MouseClick handler still gets the item; that
        /// handler closes both menus itself.
        /// </summary>
        private void OnMenuClosing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked)
                e.Cancel = true;
        }

        /// <summary>
        /// Hit-tests the click point on the drop-down. Only a left click on an item applies the
        /// label, taken from the item's Tag, to the appointment in the drop-down's Tag set by
        /// BuildAppointmentMenu.
        /// </summary>
        private void OnLabelDropDownMenuSelect(object sender, MouseEventArgs e)
        {
            ToolStripItem item = this._labelDropDown.GetItemAt(e.Location);
            if (e.Button == MouseButtons.Left && item != null)
            {
                this._labelDropDown.Close();
                this.ContextMenuStrip.Close();
                ((Appointment)item.Owner.Tag).Label = (C1.Schedule.Label)item.Tag;
            }
        }

        /// <summary>
        /// Same pattern as the label drop-down, assigning the clicked status as the appointment's
        /// BusyStatus.
        /// </summary>
        private void OnTimeAsDropDownMenuSelect(object sender, MouseEventArgs e)
        {
            ToolStripItem item = this._timeAsDropDown.GetItemAt(e.Location);
            if (e.Button == MouseButtons.Left && item != null)
            {
                this._timeAsDropDown.Close();
                this.ContextMenuStrip.Close();
                ((Appointment)item.Owner.Tag).BusyStatus = (C1.Schedule.Status)item.Tag;
            }
        }

        /// <summary>
        /// Open edits every selected appointment, not just the clicked one, and Remove deletes the
        /// whole selection; SaveAs, Categories, Contacts and Resources act on the clicked
        /// appointment.
        /// </summary>
        private void OnAppointmentMenuItemClick(Appointment app, ToolStripItem item)
        {
            switch (item.Name)
            {
                case "Open":
                    for (int i = this._settingsSelectedAppointments.Count - 1; i >= 0; i--)
                        EditAppointment(this._settingsSelectedAppointments[i]);
                    return;
                case "Print":
                    this._printInfo.Print();
                    return;
                case "PrintPreview":
                    this._printInfo.Preview();
                    return;
                case "SaveAs":
                    Export(app, Strings.AppointmentFormStrings.Item("SaveAppointment", this.CalendarInfo.CultureInfo));
                    return;
                case "Remove":
                    this.RemoveSelectedAppointments();
                    return;
                case "Categories":
                    EditApplicationCategories(app);
                    return;
                case "Contacts":
                    EditApplicationContacts(app);
                    return;
                case "Resources":
                    EditApplicationResources(app);
                    return;
            }
        }

        /// <summary>
        /// Wraps the dialog in BeginEdit and EndEdit and marks the appointment dirty only on OK.
        /// The dialog receives the appointment's Resources list; the contacts and categories
        /// editors below follow the same pattern with Links and Categories.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void EditApplicationResources(Appointment app)
        {
            app.BeginEdit();
            if (new ResourceListForm(this, app.Resources).ShowDialog() == DialogResult.OK)
                app.SetDirty();
            app.EndEdit();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void EditApplicationContacts(Appointment app)
        {
            app.BeginEdit();
            if (new ContactListForm(this, app.Links).ShowDialog() == DialogResult.OK)
                app.SetDirty();
            app.EndEdit();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void EditApplicationCategories(Appointment app)
        {
            app.BeginEdit();
            if (new CategoryListForm(this, app.Categories).ShowDialog() == DialogResult.OK)
                app.SetDirty();
            app.EndEdit();
        }

        #endregion

        #region ** Drag and drop

        /// <summary>
        /// True for a day cell or any element nested in one; OnDragDropInternal uses it to make
        /// drops all-day.
        /// </summary>
        private bool IsDayCellAt(Point location)
        {
            Element element = this.GetTopVisualElementAtPoint(location);
            if (element != null)
            {
                if (element is global::AppointmentGroupCell || element is global::DateCellElement)
                    return true;
                Element parent = element.GetParentOfType(typeof(global::AppointmentGroupCell));
                if (parent == null)
                    parent = element.GetParentOfType(typeof(global::DateCellElement));
                return parent != null;
            }
            return false;
        }

        internal void OnDragDropInternal(DragEventArgs e)
        {
            IDataObject data = e.Data;
            // Only Copy or Move of an accepted format is handled; anything else sets the effect to
            // None.
            if ((e.Effect != DragDropEffects.Copy && e.Effect != DragDropEffects.Move) || !this.CanAcceptData(data))
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            // Each dropped file is imported by extension: .ics as iCal, .dat as vCal, anything
            // else as Xml. Import errors are traced and reported per file, and the remaining files
            // continue.
            if (data.GetDataPresent(DataFormats.FileDrop))
            {
                foreach (string file in (string[])data.GetData(DataFormats.FileDrop))
                {
                    string extension = Path.GetExtension(file).ToLower();
                    FileFormatEnum fileFormat = FileFormatEnum.Xml;
                    switch (extension)
                    {
                        case ".ics":
                            fileFormat = FileFormatEnum.iCal;
                            break;
                        case ".dat":
                            // On a runtime whose major version is 9 or higher, a .dat file ends
                            // the drop with None, skipping the remaining files and the base
                            // notification.
                            if (Environment.Version.Major >= 9)
                            {
                                e.Effect = DragDropEffects.None;
                                return;
                            }
                            fileFormat = FileFormatEnum.vCal;
                            break;
                    }
                    try
                    {
                        this._ss.Import(file, fileFormat);
                    }
                    catch (Exception exc)
                    {
                        Trace.WriteLine(exc.ToString());
                        MessageBox.Show(Strings.MiscStrings.Item("ImportError", this.CalendarInfo.CultureInfo), Application.ProductName,
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                base.OnDragDrop(e);
                return;
            }

            string text = "";
            // An Appointment in the custom format, or non-recurring iCal text, is used first;
            // otherwise plain text becomes the body of a new appointment.
            Appointment app = this.ReadAppointmentFromData(data);
            if (app == null && data.GetDataPresent("Text"))
                text = (string)data.GetData("Text");

            Point location = new Point(e.X, e.Y);
            DateTime date = this.GetDateAtClient(location);
            if (date == DateTime.MinValue)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            // A drop on a time slot lasts one TimeScale; a drop on a day cell lasts one day and is
            // marked all-day.
            TimeSpan duration = this.CalendarInfo.TimeScale;
            bool allDay = false;
            if (this.IsDayCellAt(location))
            {
                duration = TimeSpan.FromDays(1);
                allDay = true;
            }

            bool isNew = true;
            if (app == null)
            {
                app = new Appointment(date, duration);
                app.ReminderSet = _settings.SetReminder;
                app.ReminderTimeBeforeStart = _settings.ReminderTimeBeforeStart;
                app.Body = text;
                app.AllDayEvent = allDay;
            }
            else
            {
                // Looking the appointment up by Id decides whether the drop moves an existing
                // appointment, whose stored instance is then edited, or adds a new one. An
                // occurrence whose parent is in this collection also counts as existing.
                Appointment existing = this._settingsAppointments[app.Id];
                isNew = existing == null;
                if (!isNew)
                    app = existing;
                if (app.ParentRecurrence != null && this._settingsAppointments.Contains(app.ParentRecurrence))
                    isNew = false;
                app.BeginEdit();
                // Scrolling views take the drop time directly and switch between timed and all-day
                // with the new duration. Other views add the original time of day to the dropped
                // date, so an appointment at 14:00 keeps 14:00.
                if (!this.View.HasNoView && this.View.HasScrollableView)
                {
                    if (app.AllDayEvent != allDay)
                    {
                        app.Duration = duration;
                        app.AllDayEvent = allDay;
                    }
                    app.Start = date;
                }
                else
                {
                    app.Start = date.Add(app.Start.TimeOfDay);
                }
            }

            // The group owner under the drop point is looked up. The appointment joins this
            // collection before handlers run, so they see it as part of this schedule.
            C1.Schedule.BaseObject owner = this._gridControl.GetObjectAt(location);
            AppointmentCollection oldCollection = app.ParentCollection;
            if (app.ParentCollection != null)
                app.InvalidateProperties();
            app.ParentCollection = this._settingsAppointments;

            CancelAppointmentEventArgs args = new CancelAppointmentEventArgs(app);
            this.HandleAppointmentDrop(this, args, owner, false, true);
            // Cancel restores the old collection, discards the edits and redraws an existing
            // appointment.
            if (args.Cancel)
            {
                app.ParentCollection = oldCollection;
                app.CancelEdit();
                if (!isNew)
                    this.UpdateAppointment(this, new AppointmentEventArgs(app));
                e.Effect = DragDropEffects.None;
                return;
            }

            // A new appointment is removed from any other collection it came from before being
            // added here.
            if (isNew)
            {
                if (oldCollection != null)
                    oldCollection.Remove(app);
                app.EndEdit();
                this._settingsAppointments.Add(app);
            }
            else
            {
                app.EndEdit();
                this.View.SelectAppointment(app);
            }

            // The base OnDragDrop receives a new data object describing the final appointment, so
            // DragDrop handlers see its iCal text, subject and object.
            e = new DragEventArgs(this.CreateDataObject(app, text), e.KeyState, e.X, e.Y, e.AllowedEffect, e.Effect);
            base.OnDragDrop(e);
        }

        internal bool CanAcceptData(IDataObject data)
        {
            // Accepts Unicode text, dropped files, plain text or the custom appointment format.
            if (data.GetDataPresent("UnicodeText") || data.GetDataPresent(DataFormats.FileDrop) || data.GetDataPresent("Text") || data.GetDataPresent(_clipboardFormatName))
                return true;
            return false;
        }

        /// <summary>
        /// Tries the custom object format first, then parses UnicodeText as iCal and takes the
        /// first appointment only if it is not recurring. Exceptions in either step are swallowed,
        /// and the result is null.
        /// </summary>
        internal Appointment ReadAppointmentFromData(IDataObject data)
        {
            Appointment app = null;
            if (data.GetDataPresent(_clipboardFormatName))
            {
                try
                {
                    app = data.GetData(_clipboardFormatName) as Appointment;
                }
                catch
                {
                }
            }
            if (app == null && data.GetDataPresent("UnicodeText"))
            {
                string text = (string)data.GetData("UnicodeText");
                using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(text)))
                {
                    try
                    {
                        IList<Appointment> list = this.DataStorage.ReadAppointments(stream, FileFormatEnum.iCal);
                        if (list != null && list.Count > 0)
                        {
                            app = list[0];
                            if (app.RecurrenceState != RecurrenceStateEnum.NotRecurring)
                                app = null;
                            else
                                app.ParentCollection = this._settingsAppointments;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            return app;
        }

        /// <summary>
        /// Exports the appointment as iCal into memory. GetBuffer is sliced to Length because the
        /// buffer can be larger than the bytes written. Text holds the subject, or the given text
        /// when the subject is empty.
        /// </summary>
        internal IDataObject CreateDataObject(Appointment app, string text = "")
        {
            using (MemoryStream stream = new MemoryStream())
            {
                this.DataStorage.Export(stream, new List<Appointment>() { app }, FileFormatEnum.iCal);
                string iCalText = Encoding.UTF8.GetString(stream.GetBuffer(), 0, (int)stream.Length);
                DataObject dataObject = new DataObject();
                dataObject.SetData("UnicodeText", iCalText);
                dataObject.SetData("Text", string.IsNullOrEmpty(app.Subject) ? text : app.Subject);
                dataObject.SetData(_clipboardFormatName, app);
                return dataObject;
            }
        }

        internal void OnDragOverInternal(Control control, DragEventArgs e)
        {
            base.OnDragOver(e);
        }

        #endregion

        #region ** Data event handlers

        /// <summary>
        /// Not created in design mode; OnHandleCreated and ShowReminderForm call this.
        /// </summary>
        private void InitializeReminderForm()
        {
            if (!this.DesignMode)
            {
                _reminderForm = new ReminderForm(this);
                _reminderForm.Initialize();
            }
        }

        /// <summary>
        /// These thin handlers are what EndInit subscribes and Dispose unsubscribes; each forwards
        /// to the On method that marshals to the UI thread and raises the public event.
        /// </summary>
        private void ReminderServiceReminderSnooze(object sender, ReminderEventArgs e)
        {
            this.OnReminderSnooze(sender, e);
        }

        private void ReminderServiceReminderRemove(object sender, ReminderEventArgs e)
        {
            this.OnReminderRemoved(sender, e);
        }

        private void ReminderServiceReminderFire(object sender, ReminderEventArgs e)
        {
            this.OnReminderFire(sender, e);
        }

        private void ReminderServiceReminderChange(object sender, ReminderEventArgs e)
        {
            this.OnReminderChanged(sender, e);
        }

        private void ReminderServiceReminderAdd(object sender, ReminderEventArgs e)
        {
            this.OnReminderAdded(sender, e);
        }

        /// <summary>
        /// Appointment collection handlers, subscribed in EndInit, forward to the On methods that
        /// refresh the view and raise the public events.
        /// </summary>
        private void AppointmentsCollectionAppointmentRemoved(object sender, AppointmentEventArgs e)
        {
            this.OnAppointmentDeleted(sender, e);
        }

        private void AppointmentsCollectionAppointmentRecurrenceStateChanged(object sender, AppointmentEventArgs e)
        {
            this.OnAppointmentRecurrenceStateChanged(sender, e);
        }

        private void AppointmentsCollectionAppointmentCustomAction(object sender, CancelAppointmentEventArgs e)
        {
            this.OnAppointmentCustomAction(sender, e);
        }

        private void AppointmentsCollectionAppointmentChanged(object sender, AppointmentEventArgs e)
        {
            this.OnAppointmentChanged(sender, e);
        }

        private void AppointmentsCollectionAppointmentAdded(object sender, AppointmentEventArgs e)
        {
            this.OnAppointmentAdded(sender, e);
        }

        /// <summary>
        /// Redraws every appointment that uses the changed label, scanning the whole collection.
        /// </summary>
        private void LabelCollectionLabelChanged(object sender, BaseCollectionEventArgs<C1.Schedule.Label> e)
        {
            foreach (Appointment app in this._settingsAppointments)
            {
                if (app.Label == e.Item)
                    this._gridControl.RefreshAppointment(app);
            }
        }

        /// <summary>
        /// A culture change refreshes the default categories, labels and statuses, and then also
        /// reloads data through the final branch. TimeScale and TimeInterval changes reload data
        /// only in scrolling views. FirstDate and LastDate trigger nothing here, and any other
        /// property reloads data.
        /// </summary>
        private void CalendarInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CultureInfo")
            {
                this._ss.CategoryStorage.Categories.RefreshDefaults();
                this._ss.LabelStorage.Labels.RefreshDefaults();
                this._ss.StatusStorage.Statuses.RefreshDefaults();
            }
            if (e.PropertyName == "TimeScale" || e.PropertyName == "TimeInterval")
            {
                if (this.View.HasScrollableView)
                    this.RefreshData(false);
            }
            else if (e.PropertyName != "FirstDate" && e.PropertyName != "LastDate")
            {
                this.RefreshData(false);
            }
        }

        /// <summary>
        /// Does nothing during updates. A full refresh rebuilds group items with _suppressGroups
        /// set, so the visible-items change handler does not refresh the view part-way through;
        /// appointment data, locations and layout follow.
        /// </summary>
        private void RefreshData(bool full)
        {
            if (!updating)
            {
                if (full)
                {
                    _suppressGroups = true;
                    this.RefreshAppointments();
                    _suppressGroups = false;
                }
                this._settingsAppointments.RefreshData(full);
                this.RefreshLocations();
                this._gridControl.RefreshLayout(true);
            }
        }

        /// <summary>
        /// Only adds: a location no appointment uses any more stays in the list.
        /// </summary>
        private void RefreshLocations()
        {
            foreach (Appointment app in this._settingsAppointments)
            {
                this.AddLocation(app.Location);
            }
        }

        /// <summary>
        /// Ignores null, empty and duplicate entries; the duplicate test is case-sensitive, so
        /// "Room A" and "room a" are both kept.
        /// </summary>
        internal void AddLocation(string location)
        {
            if (!string.IsNullOrEmpty(location) && !this._locations.Contains(location))
                this._locations.Add(location);
        }

        #endregion

        #region ** View event forwarding

        /// <summary>
        /// Re-raises the grid's and title's input events as this control's own; mouse positions are
        /// translated into this control's client coordinates.
        /// </summary>
        private void AttachViewEvents(XView view)
        {
            view.MouseHover += new EventHandler(this.OnViewMouseHover);
            view.MouseEnter += new EventHandler(this.OnViewMouseEnter);
            view.Click += new EventHandler(this.OnViewClick);
            view.DoubleClick += new EventHandler(this.OnViewDoubleClick);
            view.KeyDown += new KeyEventHandler(this.OnViewKeyDown);
            view.KeyPress += new KeyPressEventHandler(this.OnViewKeyPress);
            view.KeyUp += new KeyEventHandler(this.OnViewKeyUp);
            view.MouseWheel += new MouseEventHandler(this.OnViewMouseWheel);
            view.MouseMove += new MouseEventHandler(this.OnViewMouseMove);
            view.MouseDown += new MouseEventHandler(this.OnViewMouseDown);
            view.MouseUp += new MouseEventHandler(this.OnViewMouseUp);
            view.MouseClick += new MouseEventHandler(this.OnViewMouseClick);
            view.MouseDoubleClick += new MouseEventHandler(this.OnViewMouseDoubleClick);
        }

        private void OnViewMouseDoubleClick(object sender, MouseEventArgs e)
        {
            base.OnMouseDoubleClick(this.TranslateMouseArgs(sender, e));
        }

        private void OnViewMouseClick(object sender, MouseEventArgs e)
        {
            base.OnMouseClick(this.TranslateMouseArgs(sender, e));
        }

        private void OnViewMouseUp(object sender, MouseEventArgs e)
        {
            base.OnMouseUp(this.TranslateMouseArgs(sender, e));
        }

        private void OnViewMouseDown(object sender, MouseEventArgs e)
        {
            base.OnMouseDown(this.TranslateMouseArgs(sender, e));
        }

        private void OnViewMouseMove(object sender, MouseEventArgs e)
        {
            base.OnMouseMove(this.TranslateMouseArgs(sender, e));
        }

        /// <summary>
        /// A wheel over the time ruler is also passed to that element before the control's own
        /// wheel handling.
        /// </summary>
        internal void OnViewMouseWheel(object sender, MouseEventArgs e)
        {
            Element element = this.GetTopVisualElementAtPoint(e.Location);
            if (element is global::TimeRulerPanel)
                element.OnMouseWheel(e);
            base.OnMouseWheel(this.TranslateMouseArgs(sender, e));
        }

        /// <summary>
        /// Maps a point from the child's client space to screen and then to this control's client
        /// space. For example, a click at (5, 5) in a grid docked below a 30-pixel title becomes
        /// (5, 35).
        /// </summary>
        private MouseEventArgs TranslateMouseArgs(object sender, MouseEventArgs e)
        {
            if (sender is Control)
            {
                Point pt = base.PointToClient(((Control)sender).PointToScreen(e.Location));
                return new MouseEventArgs(e.Button, e.Clicks, pt.X, pt.Y, e.Delta);
            }
            return e;
        }

        private void OnViewKeyUp(object sender, KeyEventArgs e)
        {
            base.OnKeyUp(e);
        }

        private void OnViewKeyPress(object sender, KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
        }

        private void OnViewKeyDown(object sender, KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Click and double-click args are translated only when they carry mouse data; plain
        /// EventArgs pass through unchanged.
        /// </summary>
        private void OnViewDoubleClick(object sender, EventArgs e)
        {
            if (e is MouseEventArgs)
            {
                base.OnDoubleClick(this.TranslateMouseArgs(sender, (MouseEventArgs)e));
                return;
            }
            base.OnDoubleClick(e);
        }

        private void OnViewClick(object sender, EventArgs e)
        {
            if (e is MouseEventArgs)
            {
                base.OnClick(this.TranslateMouseArgs(sender, (MouseEventArgs)e));
                return;
            }
            base.OnClick(e);
        }

        private void OnViewMouseEnter(object sender, EventArgs e)
        {
            base.OnMouseEnter(e);
        }

        private void OnViewMouseHover(object sender, EventArgs e)
        {
            base.OnMouseHover(e);
        }

        /// <summary>
        /// Hit-tests a screen point on the grid. Any element inside an appointment resolves to that
        /// appointment element, so menus and lookups treat the whole appointment as one target.
        /// </summary>
        private Element GetTopVisualElementAtPoint(Point location)
        {
            Element element = this._gridControl.HitTest(this._gridControl.PointToClient(location));
            if (element != null)
            {
                global::AppointmentElement appElement = element as global::AppointmentElement ?? (global::AppointmentElement)element.GetParentOfType(typeof(global::AppointmentElement));
                if (appElement != null)
                    return appElement;
            }
            return element;
        }

        #endregion

        #region ** Scrolling

        /// <summary>
        /// Scrolling state is read from and written to the grid directly.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Point ScrollPosition
        {
            get { return this._gridControl.ScrollOffset; }
            set { this._gridControl.ScrollOffset = value; }
        }

        [Browsable(false)]
        public Size ScrollSize
        {
            get { return this._gridControl.ContentSize; }
        }

        [Browsable(false)]
        public Rectangle ScrollableRectangle
        {
            get { return this._gridControl.ScrollableArea; }
        }

        /// <summary>
        /// True once processing is allowed, meaning initialization has finished.
        /// </summary>
        internal bool IsReady
        {
            get { return this._processingAllowed; }
        }

        #endregion

        #region ** Dispose and component initialization

        /// <summary>
        /// Cleanup runs only when disposing and when InitializeComponent has created the container.
        /// It detaches every storage, calendar, theme and menu handler, closes the reminder form
        /// and this schedule's appointment editors, disposes the storage outside design mode,
        /// disposes the print helpers and detaches all group items.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _modelContainer != null)
            {
                DataStorage.ContactStorage.Contacts.CollectionChanged -= new NotifyCollectionChangedEventHandler(ContactsCollectionChanged);
                DataStorage.OwnerStorage.Contacts.CollectionChanged -= new NotifyCollectionChangedEventHandler(OwnerCollectionChanged);
                DataStorage.CategoryStorage.Categories.CollectionChanged -= new NotifyCollectionChangedEventHandler(CategoryCollectionChanged);
                DataStorage.ResourceStorage.Resources.CollectionChanged -= new NotifyCollectionChangedEventHandler(ResourceCollectionChanged);
                this._visibleGroupItemsCollection.CollectionChanged -= new NotifyCollectionChangedEventHandler(VisibleGroupItemsCollectionChanged);
                if (_reminderForm != null)
                {
                    _reminderForm.Close();
                    _reminderForm.Dispose();
                    _reminderForm = null;
                }
                // Walks backward because closing forms removes them from Application.OpenForms.
                for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
                {
                    AppointmentForm form = Application.OpenForms[i] as AppointmentForm;
                    if (form != null && form.Schedule == this)
                        form.Close();
                }
                if (base.ContextMenuStrip != null)
                {
                    base.ContextMenuStrip.Opening -= new CancelEventHandler(this.OnMenuOpening);
                    base.ContextMenuStrip.ItemClicked -= new ToolStripItemClickedEventHandler(this.OnMenuItemClick);
                    base.ContextMenuStrip = null;
                }
                if (_scheduleTheme != null)
                {
                    _scheduleTheme.ThemeChanged -= this.theme_ThemeChanged;
                    _scheduleTheme.ThemeChanging -= this.theme_ThemeChanging;
                }
                CalendarInfo.SelectedDaysChanged -= this.OnCalendarInfoSelectedDaysChanged;
                CalendarInfo.PropertyChanged -= this.CalendarInfoPropertyChanged;
                this._ss.LabelStorage.Labels.ItemChanged -= this.LabelCollectionLabelChanged;
                this._ss.AppointmentStorage.Appointments.AppointmentAdded -= this.AppointmentsCollectionAppointmentAdded;
                this._ss.AppointmentStorage.Appointments.AppointmentChanged -= this.AppointmentsCollectionAppointmentChanged;
                this._ss.AppointmentStorage.Appointments.AppointmentCustomAction -= this.AppointmentsCollectionAppointmentCustomAction;
                this._ss.AppointmentStorage.Appointments.AppointmentRecurrenceStateChanged -= this.AppointmentsCollectionAppointmentRecurrenceStateChanged;
                this._ss.AppointmentStorage.Appointments.AppointmentRemoved -= this.AppointmentsCollectionAppointmentRemoved;
                this._ss.Reminders.ReminderAdd -= this.ReminderServiceReminderAdd;
                this._ss.Reminders.ReminderChange -= this.ReminderServiceReminderChange;
                this._ss.Reminders.ReminderFire -= this.ReminderServiceReminderFire;
                this._ss.Reminders.ReminderRemove -= this.ReminderServiceReminderRemove;
                this._ss.Reminders.ReminderSnooze -= this.ReminderServiceReminderSnooze;
                // In design mode the storage is left undisposed.
                if (!IsDesignMode)
                    this._ss.Dispose();
                this._printInfo.PreviewHelper.Dispose();
                this._printInfo.PrintDocumentHelper.Dispose();
                this._visibleGroupItemsCollection.Clear();
                foreach (ScheduleGroupItem item in this._groupItemsCollection)
                    item.Detach();
                this._groupItemsCollection.Clear();
                _scheduleTheme = null;
                _modelContainer.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the storage sited on this control, then a 30-pixel title docked on top and the
        /// grid filling the rest; input from both is forwarded through AttachViewEvents. The title
        /// is added after the fill-docked grid, so WinForms docks it first and the grid takes the
        /// remaining space.
        /// </summary>
        private void InitializeComponent()
        {
            this._modelContainer = new System.ComponentModel.Container();
            this._ss = new C1ScheduleStorage();
            this._ss.Site = this;
            this._ss.AppointmentsLoaded += new EventHandler(this.RaiseAppointmentsLoaded);
            base.SuspendLayout();

            this._titleControl = new global::CalendarHeaderView();
            this._titleControl.Location = new Point(0, 0);
            this._titleControl.Size = new Size(300, 30);
            this._titleControl.BorderStyle = BorderStyle.None;
            this._titleControl.Dock = DockStyle.Top;
            this._titleControl.Scheduler = this;

            this._gridControl = new global::ScheduleView();
            this._gridControl.BorderStyle = BorderStyle.None;
            this._gridControl.Schedule = this;
            this._gridControl.Location = new Point(0, 30);
            this._gridControl.Size = new Size(300, 600);
            this._gridControl.Dock = DockStyle.Fill;

            base.Controls.Add(this._gridControl);
            base.Controls.Add(this._titleControl);
            this.AttachViewEvents(this._gridControl);
            this.AttachViewEvents(this._titleControl);

            base.Size = new Size(640, 480);
            base.Name = "C1Schedule";
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Turns processing off, puts every storage into initialization and starts an update, so
        /// serialized properties are applied without refreshes or events.
        /// </summary>
        void ISupportInitialize.BeginInit()
        {
            _processingAllowed = false;
            ((ISupportInitialize)this.DataStorage.AppointmentStorage).BeginInit();
            ((ISupportInitialize)this.DataStorage.CategoryStorage).BeginInit();
            ((ISupportInitialize)this.DataStorage.ContactStorage).BeginInit();
            ((ISupportInitialize)this.DataStorage.LabelStorage).BeginInit();
            ((ISupportInitialize)this.DataStorage.OwnerStorage).BeginInit();
            ((ISupportInitialize)this.DataStorage.ResourceStorage).BeginInit();
            ((ISupportInitialize)this.DataStorage.StatusStorage).BeginInit();
            this.BeginUpdate();
        }

        /// <summary>
        /// Ends initialization of every storage first, so their data is complete before groups and
        /// views are rebuilt.
        /// </summary>
        void ISupportInitialize.EndInit()
        {
            ((ISupportInitialize)this.DataStorage.AppointmentStorage).EndInit();
            ((ISupportInitialize)this.DataStorage.CategoryStorage).EndInit();
            ((ISupportInitialize)this.DataStorage.ContactStorage).EndInit();
            ((ISupportInitialize)this.DataStorage.LabelStorage).EndInit();
            ((ISupportInitialize)this.DataStorage.OwnerStorage).EndInit();
            ((ISupportInitialize)this.DataStorage.ResourceStorage).EndInit();
            ((ISupportInitialize)this.DataStorage.StatusStorage).EndInit();

            this.CheckBackColorTransparent();


            // On the first call only: enables processing, localizes the print style names and
            // subscribes appointment, reminder and label events, so later calls cannot subscribe
            // twice.
            if (!_properlyInitialized)
            {
                _processingAllowed = true;
                _properlyInitialized = true;

                foreach (PrintStyle printStyle in PrintInfo.PrintStyles)
                {
                    printStyle.DisplayName = Strings.PrintingStrings.TryFindValue(printStyle.Description, this.CalendarInfo.CultureInfo);
                }

                this._settingsAppointments.AppointmentAdded += this.AppointmentsCollectionAppointmentAdded;
                this._settingsAppointments.AppointmentChanged += this.AppointmentsCollectionAppointmentChanged;
                this._settingsAppointments.AppointmentCustomAction += this.AppointmentsCollectionAppointmentCustomAction;
                this._settingsAppointments.AppointmentRecurrenceStateChanged += this.AppointmentsCollectionAppointmentRecurrenceStateChanged;
                this._settingsAppointments.AppointmentRemoved += this.AppointmentsCollectionAppointmentRemoved;
                this._settingsReminders.ReminderAdd += this.ReminderServiceReminderAdd;
                this._settingsReminders.ReminderChange += this.ReminderServiceReminderChange;
                this._settingsReminders.ReminderFire += this.ReminderServiceReminderFire;
                this._settingsReminders.ReminderRemove += this.ReminderServiceReminderRemove;
                this._settingsReminders.ReminderSnooze += this.ReminderServiceReminderSnooze;
                this._ss.LabelStorage.Labels.ItemChanged += this.LabelCollectionLabelChanged;
            }
            // Clears updating directly instead of calling EndUpdate, then rebuilds groups, data
            // and locations, clamps CurrentDate into the calendar range keeping its time of day,
            // applies the view type and repaints the title.
            this.updating = false;
            this.RefreshAppointments();
            this._settingsAppointments.RefreshData(true);
            this.RefreshLocations();

            if (CurrentDate > CalendarInfo.LastTime)
                CurrentDate = CalendarInfo.LastDate.Add(CurrentDate.TimeOfDay);
            else if (CurrentDate < CalendarInfo.FirstDate)
                CurrentDate = CalendarInfo.FirstDate.Add(CurrentDate.TimeOfDay);
            this._gridControl.ChangeView(null, ViewType, false);

            this._titleControl.Refresh();
        }

        /// <summary>
        /// Transparent is the value theme changes leave behind; it is replaced by the theme's
        /// month-view grid header back color.
        /// </summary>
        private void CheckBackColorTransparent()
        {
            if (BackColor == Color.Transparent)
                BackColor = _scheduleTheme.MonthViewGridHeader.BackColor;
        }

        #endregion

        #region ** Theme support

        /// <summary>
        /// Applies an external theme object. Null returns to the System style; a theme that names a
        /// visual style other than Default applies that style. Otherwise a Custom theme is filled
        /// from the theme's keyed values under one BeginUpdate and EndUpdate.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ThemeChanged(object newTheme)
        {
            _vsThemingOn = false;
            _gridControl.ScrollBarStyleSet.ClearScrollBarElementStyles();
            BackColor = Color.Transparent;

            if (newTheme == null)
            {
                if (this._gridControl.ThemeScrollBars != null)
                {
                    this._gridControl.ThemeScrollBars.ResetScrollBarsStyle();
                }
                this._gridControl.ApplyPendingLayout();
                this.ApplyVisualStyle(C1.Win.Schedule.UI.VisualStyle.System);
                return;
            }

            var key = new global::ThemeReader(newTheme);

            // The visual style key is read with Custom as the fallback; only Default continues to
            // the detailed styling below.
            if (key.HasValue("C1Schedule\\C1Schedule\\VisualStyle"))
            {
                C1.Win.Schedule.UI.VisualStyle visualStyle = key.GetEnum("C1Schedule\\C1Schedule\\VisualStyle", C1.Win.Schedule.UI.VisualStyle.Custom);
                if (visualStyle != C1.Win.Schedule.UI.VisualStyle.Default)
                {
                    this.ApplyVisualStyle(visualStyle);
                    return;
                }
            }

            _vsThemingOn = true;
            BeginUpdate();

            CurrentVisualStyle = C1.Win.Schedule.UI.VisualStyle.Default;
            CurrentVisualStyle = C1.Win.Schedule.UI.VisualStyle.Custom;
            ScheduleTheme theme = Theme;
            // The resulting theme is renamed Custom and its settings are overwritten key by key
            // below; a missing key gets the default passed to each getter.
            theme.Name = "Custom";

            // Without a BaseFont key the control's font is reset to its ambient value and used as
            // the theme base font.
            if (key.HasValue("C1Schedule\\C1Schedule\\Common\\BaseFont"))
                theme.BaseFont = key.GetFont("C1Schedule\\C1Schedule\\Common\\BaseFont");
            else
            {
                ResetFont();
                theme.BaseFont = Font;
            }

            theme.PaletteType = key.GetEnum("C1Schedule\\C1Schedule\\Palette\\PaletteType", C1.Win.Schedule.UI.PaletteType.Office2010);

            theme.ToolTipBackgroundGradient = key.GetEnum(
                "C1Schedule\\C1Schedule\\Common\\ToolTipBackgroundGradient", C1.Win.SuperTooltip.BackgroundGradient.VerticalStandard);

            theme.ToolTipRoundedCorners = key.GetBool("C1Schedule\\C1Schedule\\Common\\ToolTipRoundedCorners", false);


            // BackColor is read without a fallback; a later Refresh replaces a Transparent value
            // with the theme's header color.
            BackColor = key.GetColor("C1Schedule\\C1Schedule\\Common\\BackColor");

            global::ThemeStyleLoader.LoadStyle(key, theme.Common, "C1Schedule\\C1Schedule\\Common\\Common\\");

            theme.HighlightDayStatus = key.GetBool("C1Schedule\\C1Schedule\\Common\\HighlightDayStatus", true);
            if (key.HasValue("C1Schedule\\C1Schedule\\Common\\Office2007GroupTabs"))
            {
                bool val = key.GetBool("C1Schedule\\C1Schedule\\Common\\Office2007GroupTabs", true);
                theme.GroupTabStyle = val ? GroupTabStyle.Office2007 : GroupTabStyle.Standard;
            }

            // The GroupTabStyle key is read second, so it overrides the Office2007GroupTabs
            // boolean when both are present.
            if (key.HasValue("C1Schedule\\C1Schedule\\Common\\GroupTabStyle"))
            {
                theme.GroupTabStyle = key.GetEnum("C1Schedule\\C1Schedule\\Common\\GroupTabStyle", GroupTabStyle.Office2007);
            }

            theme.TitleImage = key.GetImage("C1Schedule\\C1Schedule\\Title\\TitleImage", null);
            theme.TitleText = key.GetString("C1Schedule\\C1Schedule\\Title\\TitleText", string.Empty);

            theme.ShowBrowseButtons = key.GetBool("C1Schedule\\C1Schedule\\Title\\ShowBrowseButtons", true);

            global::ThemeStyleLoader.LoadStyle(key, theme.Header, "C1Schedule\\C1Schedule\\Title\\Header\\");
            global::ThemeStyleLoader.LoadStyle(key, theme.Title, "C1Schedule\\C1Schedule\\Title\\Title\\");
            global::ThemeStyleLoader.LoadStyle(key, theme.Info, "C1Schedule\\C1Schedule\\Title\\Info\\");

            theme.ImagePrevious = key.GetImage("C1Schedule\\C1Schedule\\NavButtons\\ImagePrevious", null);
            theme.ImageNext = key.GetImage("C1Schedule\\C1Schedule\\NavButtons\\ImageNext", null);

            // The symbol keys hold text converted to a single char; when the conversion yields no
            // char, the theme's symbol is left unchanged.
            char? val2 = Utils.GetCharFromString(key.GetString("C1Schedule\\C1Schedule\\NavButtons\\SymbolPrevious", string.Empty));
            if (val2.HasValue)
                theme.SymbolPrevious = val2.Value;
            val2 = Utils.GetCharFromString(key.GetString("C1Schedule\\C1Schedule\\NavButtons\\SymbolNext", string.Empty));
            if (val2.HasValue)
                theme.SymbolNext = val2.Value;

            theme.RoundBrowseButtons = key.GetBool("C1Schedule\\C1Schedule\\NavButtons\\RoundBrowseButtons", false);

            global::ThemeStyleLoader.LoadStyle(key, theme.Button, "C1Schedule\\C1Schedule\\NavButtons\\Button\\");
            global::ThemeStyleLoader.LoadHotStyle(key, theme.Button, "C1Schedule\\C1Schedule\\NavButtons\\Button\\Hot\\");


            theme.AppointmentCornerRadius = key.GetInt("C1Schedule\\C1Schedule\\Appointment\\AppointmentCornerRadius", 0);
            global::ThemeStyleLoader.LoadStyle(key, theme.Appointment, "C1Schedule\\C1Schedule\\Appointment\\Appointment\\");
            global::ThemeStyleLoader.LoadHotStyle(key, theme.Appointment, "C1Schedule\\C1Schedule\\Appointment\\Appointment\\Hot\\");


            theme.ShowNavigationPanels = key.GetBool("C1Schedule\\C1Schedule\\NavigationPanels\\ShowNavigationPanels", true);
            global::ThemeStyleLoader.LoadStyle(key, theme.NavigationPane, "C1Schedule\\C1Schedule\\NavigationPanels\\NavigationPane\\");
            global::ThemeStyleLoader.LoadHotStyle(key, theme.NavigationPane, "C1Schedule\\C1Schedule\\NavigationPanels\\NavigationPane\\Hot\\");

            theme.ShowTodayBorder = key.GetBool("C1Schedule\\C1Schedule\\CurrentDate\\ShowTodayBorder", true);
            global::ThemeStyleLoader.LoadStyle(key, theme.Today, "C1Schedule\\C1Schedule\\CurrentDate\\Today\\");
            global::ThemeStyleLoader.LoadHotStyle(key, theme.Today, "C1Schedule\\C1Schedule\\CurrentDate\\Today\\Hot\\");

            if (key.HasValue("C1Schedule\\C1Schedule\\TimeRuler\\TimeRulerMinutesFont"))
                theme.TimeRulerMinutesFont = key.GetFont("C1Schedule\\C1Schedule\\TimeRuler\\TimeRulerMinutesFont");

            if (key.HasValue("C1Schedule\\C1Schedule\\TimeRuler\\TimeRulerFormat2"))
                theme.TimeRulerFormat2 = key.GetString("C1Schedule\\C1Schedule\\TimeRuler\\TimeRulerFormat2");
            theme.ShowMinuteLine = key.GetBool("C1Schedule\\C1Schedule\\TimeRuler\\ShowMinuteLine", false);

            global::ThemeStyleLoader.LoadStyle(key, theme.CurrentTime, "C1Schedule\\C1Schedule\\DayView\\CurrentTime\\");
            global::ThemeStyleLoader.LoadStyle(key, theme.DayViewHeader, "C1Schedule\\C1Schedule\\DayView\\DayViewHeader\\");
            global::ThemeStyleLoader.LoadStyle(key, theme.DayViewHeaderSelected, "C1Schedule\\C1Schedule\\DayView\\DayViewHeaderSelected\\");
            global::ThemeStyleLoader.LoadStyle(key, theme.DayViewDayName, "C1Schedule\\C1Schedule\\DayView\\DayViewDayName\\");
            global::ThemeStyleLoader.LoadHotStyle(key, theme.DayViewDayName, "C1Schedule\\C1Schedule\\DayView\\DayViewDayName\\Hot\\");
            global::ThemeStyleLoader.LoadStyle(key, theme.TimeRuler, "C1Schedule\\C1Schedule\\DayView\\TimeRuler\\");
            global::ThemeStyleLoader.LoadStyle(key, theme.WorkHour, "C1Schedule\\C1Schedule\\DayView\\WorkHour\\");
            global::ThemeStyleLoader.LoadStyle(key, theme.FreeHour, "C1Schedule\\C1Schedule\\DayView\\FreeHour\\");
            theme.ShowEndTimeWeekView = key.GetBool("C1Schedule\\C1Schedule\\WeekView\\ShowEndTimeWeekView", true);
            global::ThemeStyleLoader.LoadStyle(key, theme.WeekDayHeader, "C1Schedule\\C1Schedule\\WeekView\\WeekDayHeader\\");
            global::ThemeStyleLoader.LoadHotStyle(key, theme.WeekDayHeader, "C1Schedule\\C1Schedule\\WeekView\\WeekDayHeader\\Hot\\");

            theme.ShowWeekTabs = key.GetBool("C1Schedule\\C1Schedule\\MonthView\\ShowWeekTabs", true);

            if (key.HasValue("C1Schedule\\C1Schedule\\MonthView\\WeekTabStyle"))
                theme.WeekTabStyle = key.GetEnum("C1Schedule\\C1Schedule\\MonthView\\WeekTabStyle", WeekTabStyle.Office2007);

            theme.ShowTimeMonthView = key.GetBool("C1Schedule\\C1Schedule\\MonthView\\ShowTimeMonthView", true);
            theme.ShowEndTimeMonthView = key.GetBool("C1Schedule\\C1Schedule\\MonthView\\ShowEndTimeMonthView", true);

            global::ThemeStyleLoader.LoadStyle(key, theme.MonthDayHeader, "C1Schedule\\C1Schedule\\MonthView\\MonthDayHeader\\");
            global::ThemeStyleLoader.LoadHotStyle(key, theme.MonthDayHeader, "C1Schedule\\C1Schedule\\MonthView\\MonthDayHeader\\Hot\\");
            global::ThemeStyleLoader.LoadStyle(key, theme.WeekTab, "C1Schedule\\C1Schedule\\MonthView\\WeekTab\\");
            global::ThemeStyleLoader.LoadHotStyle(key, theme.WeekTab, "C1Schedule\\C1Schedule\\MonthView\\WeekTab\\Hot\\");
            global::ThemeStyleLoader.LoadStyle(key, theme.MonthViewGridHeader, "C1Schedule\\C1Schedule\\MonthView\\MonthViewGridHeader\\");

            global::ThemeStyleLoader.LoadStyle(key, theme.TimeLine, "C1Schedule\\C1Schedule\\TimeLineView\\TimeLine\\");
            global::ThemeStyleLoader.LoadStyle(key, theme.CurrentTimeVertical, "C1Schedule\\C1Schedule\\TimeLineView\\CurrentTimeVertical\\");
            global::ThemeStyleLoader.LoadStyle(key, theme.TimeLineRuler, "C1Schedule\\C1Schedule\\TimeLineView\\TimeLineRuler\\");


            // Palette colors fall back to Color.Empty when their key is missing.
            theme.Palette.AlternateMonth = key.GetColor("C1Schedule\\C1Schedule\\Palette\\AlternateMonth", Color.Empty);
            theme.Palette.Border = key.GetColor("C1Schedule\\C1Schedule\\Palette\\Border", Color.Empty);
            theme.Palette.FreeHour = key.GetColor("C1Schedule\\C1Schedule\\Palette\\FreeHour", Color.Empty);
            theme.Palette.FreeHourBorder = key.GetColor("C1Schedule\\C1Schedule\\Palette\\FreeHourBorder", Color.Empty);
            theme.Palette.FreeHourLightBorder = key.GetColor("C1Schedule\\C1Schedule\\Palette\\FreeHourLightBorder", Color.Empty);
            theme.Palette.WorkHour = key.GetColor("C1Schedule\\C1Schedule\\Palette\\WorkHour", Color.Empty);
            theme.Palette.WorkHourBorder = key.GetColor("C1Schedule\\C1Schedule\\Palette\\WorkHourBorder", Color.Empty);
            theme.Palette.WorkHourLightBorder = key.GetColor("C1Schedule\\C1Schedule\\Palette\\WorkHourLightBorder", Color.Empty);
            theme.Palette.DayHeaderBorder = key.GetColor("C1Schedule\\C1Schedule\\Palette\\DayHeaderBorder", Color.Empty);
            theme.Palette.DayHeaderBackground = key.GetColor("C1Schedule\\C1Schedule\\Palette\\DayHeaderBackground", Color.Empty);
            theme.Palette.DayHeaderBackground2 = key.GetColor("C1Schedule\\C1Schedule\\Palette\\DayHeaderBackground2", Color.Empty);
            theme.Palette.SelectedSlot = key.GetColor("C1Schedule\\C1Schedule\\Palette\\SelectedSlot", Color.Empty);
            theme.Palette.MonthGridBorder = key.GetColor("C1Schedule\\C1Schedule\\Palette\\MonthGridBorder", Color.Empty);
            theme.Palette.MonthGridText = key.GetColor("C1Schedule\\C1Schedule\\Palette\\MonthGridText", Color.Empty);
            theme.Palette.SelectedDay = key.GetColor("C1Schedule\\C1Schedule\\Palette\\SelectedDay", Color.Empty);

            // Accent and today colors exist only on a palette of the PaletteOffice2016 type.
            if (theme.Palette is global::C1.Win.Schedule.UI.PaletteOffice2016)
            {
                ((global::C1.Win.Schedule.UI.PaletteOffice2016)theme.Palette).AccentColor = key.GetColor("C1Schedule\\C1Schedule\\Palette\\AccentColor", Color.Empty);
                ((global::C1.Win.Schedule.UI.PaletteOffice2016)theme.Palette).TodayColor = key.GetColor("C1Schedule\\C1Schedule\\Palette\\TodayColor", Color.Empty);
            }

            // Palettes is cleared before UpdatePalette applies the new colors.
            theme.Palettes.Clear();
            theme.UpdatePalette();


            // Scrollbars are styled from the external theme's BaseThemeProperties ScrollBars keys,
            // and the grid then applies pending layout.
            if (this._gridControl.ThemeScrollBars != null)
            {
                this._gridControl.ThemeScrollBars.ApplyScrollBarsStyle(newTheme, "BaseThemeProperties\\ScrollBars");
            }
            _gridControl.ScrollBarStyleSet.StoreScrollBarElementStyles(newTheme, "BaseThemeProperties\\ScrollBars");
            _gridControl.ApplyPendingLayout();


            // Ends the update begun above, triggering one full refresh with the new theme.
            this.EndUpdate();
        }

        /// <summary>
        /// Applies a named style inside an update and resets the palette color to the default
        /// alternate-month color: on the theme when no group is selected, on the selected group
        /// item otherwise.
        /// </summary>
        private void ApplyVisualStyle(C1.Win.Schedule.UI.VisualStyle visualStyle)
        {
            BeginUpdate();
            CurrentVisualStyle = visualStyle;
            Theme.Palettes.Clear();
            Color color = C1.Win.Schedule.UI.Palettes.Default.AlternateMonth;
            if (SelectedGroupItem == null)
                Theme.CurrentPalette = color;
            else
                SelectedGroupItem.PaletteColor = color;
            EndUpdate();
        }

        #endregion

        #region Grouping

        /// <summary>
        /// Set by RefreshAppointments: true whenever GroupBy is not empty.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public bool IsGrouped { get; private set; }

        #region SelectedGroupItem
        [Browsable(false)]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]        
        public ScheduleGroupItem SelectedGroupItem
        {
            get { return _selectedGroupItem; }
            // A new group cancels any in-place edit and, after initialization and outside updates,
            // raises SelectedIntervalChanged again for the same interval. Clearing the selection
            // to null raises nothing.
            internal set
            {
                if (_selectedGroupItem != value)
                {
                    _selectedGroupItem = value;
                    this._gridControl.CancelEdit();
                    if (this._processingAllowed && !updating && value != null && this._settingsSelectedInterval != null)
                        RaiseSelectedIntervalChanged(new SelectedIntervalChangedEventArgs(this._settingsSelectedInterval));
                }
            }
        }
        #endregion

        #region GroupPageSize
        [C1Category("Behavior")]
        [C1Description("C1Schedule.GroupPageSize", "Determines the maximum number of GroupItems displayed in UI.")]
        public int GroupPageSize
        {
            // Each set re-pages from the current first visible item when grouped. A value of zero
            // or less leaves only the fallback item at index 0 on the page.
            get { return _settingsGroupPageSize; }
            set
            {
                this._settingsGroupPageSize = value;
                this.NavigateGroupPage(0, null);
            }
        }
        #endregion

        #region GroupBy
        [DefaultValue("")]
        [C1Category("Behavior")]
        [C1Description("C1Schedule.GroupBy", "Gets or sets the type of grouping.")]
        public string GroupBy
        {
            get { return this.groupName; }
            // Anything outside _groupByValues throws NotSupportedException; the check is
            // case-sensitive, so "category" fails. A real change rebuilds the group items.
            set
            {
                if (!_groupByValues.Contains(value))
                    throw new NotSupportedException("In the current version supported grouping by Resource, Contact, Category or Owner only.");
                if (this.groupName != value)
                {
                    this.groupName = value;
                    this.RefreshAppointments();
                }
            }
        }
        #endregion

        #region ShowEmptyGroupItem
        [DefaultValue(false)]
        [C1Category("Behavior")]
        [C1Description("C1Schedule.ShowEmptyGroupItem", "Determines whether to show an empty group item.")]
        public bool ShowEmptyGroupItem
        {
            // Controls IsChecked of the no-owner item at index 0; the change takes effect through
            // the group rebuild.
            get { return this._settingsShowEmptyGroupItem; }
            set
            {
                if (this._settingsShowEmptyGroupItem != value)
                {
                    this._settingsShowEmptyGroupItem = value;
                    this.RefreshAppointments();
                }
            }
        }
        #endregion

        #region ShowGroupNavigation
        [DefaultValue(true)]
        [C1Category("Layout")]
        [C1Description("C1Schedule.ShowGroupNavigation", "Determines whether to show group navigation buttons.")]
        public bool ShowGroupNavigation
        {
            get { return this._settingsShowGroupNavigation; }
            set
            {
                if (_settingsShowGroupNavigation != value)
                {
                    _settingsShowGroupNavigation = value;
                    this._titleControl.Refresh();
                }
            }
        }
        #endregion

        #region EmptyGroupName

        [C1Category("Appearance")]
        [C1Description("C1Schedule.EmptyGroupName", "Gets or sets the default value for the SchedulerGroupItem.Name property.")]
        [DefaultValue("Calendar")]
        public string EmptyGroupName
        {
            // Null or empty is replaced by "Calendar" on first read and stored, so setting null or
            // empty names item 0 "Calendar".
            get
            {
                if (string.IsNullOrEmpty(_settingsEmptyGroupName))
                {
                    _settingsEmptyGroupName = "Calendar";
                }
                return _settingsEmptyGroupName;
            }
            // Renames item 0 and rebuilds groups only if that item is visible while grouping is
            // on.
            set
            {
                if (_settingsEmptyGroupName != value)
                {
                    _settingsEmptyGroupName = value;
                    ScheduleGroupItem item = this._groupItemsCollection[0];
                    item.DisplayName = EmptyGroupName;
                    if (this._visibleGroupItemsCollection.Contains(item) && IsGrouped)
                    {
                        this.RefreshAppointments();
                    }
                }
            }
        }
        #endregion

        #region GroupItems
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ScheduleGroupItemCollection GroupItems
        {
            get { return _groupItemsCollection; }
        }
        #endregion

        #region VisibleGroupItems
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ScheduleGroupItemCollection VisibleGroupItems
        {
            get { return _visibleGroupItemsCollection; }
        }
        #endregion
        
        /// <summary>
        /// Shifts the visible page by increment positions in GroupItems; no effect when not
        /// grouped.
        /// </summary>
        public void NavigateToScheduleGroup(int increment)
        {
            NavigateGroupPage(increment, null);
        }

        #region private, actual methods & events

        /// <summary>
        /// Refreshes grid and title only when no rebuild, navigation, update or full data refresh
        /// is running and something is visible. RefreshAppointments and NavigateGroupPage call this
        /// with null args after they finish, so each rebuild ends with one refresh.
        /// </summary>
        void VisibleGroupItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!_suppressGroups && !_showingGroups && !_navigatingGroups &&
                !updating && this._visibleGroupItemsCollection.Count > 0)
            {
                this._gridControl.Refresh();
                this.RefreshView();
            }
        }

        /// <summary>
        /// Each storage collection change rebuilds groups only when grouping uses that collection.
        /// </summary>
        void CategoryCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (groupName == "Category")
                RefreshAppointments();
        }

        void ContactsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (groupName == "Contact")
                RefreshAppointments();
        }

        void OwnerCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (groupName == "Owner")
                RefreshAppointments();
        }

        void ResourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (groupName == "Resource")
                RefreshAppointments();
        }

        /// <summary>
        /// Builds the visible page of checked group items. The start index is the first visible
        /// item plus increment, or 0 when absolute is true and the last index when it is false,
        /// clamped to the collection. Items are taken forward until GroupPageSize is reached.
        /// </summary>
        internal void NavigateGroupPage(int increment, bool? absolute)
        {
            if (string.IsNullOrEmpty(GroupBy) || _navigatingGroups) return;
            _navigatingGroups = true;
            int oldIndex = 0;
            int maxIndex = this._groupItemsCollection.Count - 1;
            if (this._visibleGroupItemsCollection.Count > 0)
            {
                oldIndex = this._groupItemsCollection.IndexOf(this._visibleGroupItemsCollection[0]);
            }
            if (absolute != null)
            {
                oldIndex = (((bool)absolute) == true ? 0 : maxIndex);
            }
            else
            {
                oldIndex += increment;
            }

            oldIndex = Math.Max(0, oldIndex);
            oldIndex = Math.Min(oldIndex, maxIndex);

            this._visibleGroupItemsCollection.Clear();
            int skip = oldIndex;
            if (increment < 0)
            {
                // When moving backward, the start first steps back to the nearest checked item.
                while (skip > 0 && !_groupItemsCollection[skip].IsChecked)
                    skip--;
            }

            while (skip <= maxIndex && _visibleGroupItemsCollection.Count < GroupPageSize)
            {
                ScheduleGroupItem item = _groupItemsCollection[skip];
                if (item.IsChecked)
                    this._visibleGroupItemsCollection.Add(item);
                skip++;
            }

            // If the end is reached before the page is full, checked items before the start are
            // prepended. For example, with items 0 to 4 all checked, page size 2, [3, 4] visible
            // and increment +1, the start is 4, item 4 is added and item 3 is prepended, leaving
            // [3, 4].
            if (this._visibleGroupItemsCollection.Count < GroupPageSize)
            {
                if (skip >= 0)
                {
                    skip = oldIndex - 1;
                    for (; skip >= 0 && _visibleGroupItemsCollection.Count < GroupPageSize; skip--)
                    {
                        ScheduleGroupItem item = _groupItemsCollection[skip];
                        if (item.IsChecked)
                            this._visibleGroupItemsCollection.Insert(0, item);
                    }
                }
            }

            // If nothing is checked, the no-owner item at index 0 is shown so the page is never
            // empty.
            if (this._visibleGroupItemsCollection.Count == 0)
            {
                this._visibleGroupItemsCollection.Add(this._groupItemsCollection[0]);
            }

            // A selected group that moved off the page is deselected and cleared.
            if (SelectedGroupItem != null && !this._visibleGroupItemsCollection.Contains(SelectedGroupItem))
            {
                SelectedGroupItem.IsSelected = false;
                SelectedGroupItem = null;
            }
            // The guard is cleared before the final call so the change handler can refresh.
            _navigatingGroups = false;
            VisibleGroupItemsCollectionChanged(null, null);
        }

        /// <summary>
        /// Rebuilds group items from storage. Every item except index 0 is detached and removed,
        /// and item 0's IsChecked follows ShowEmptyGroupItem. One item is added per category,
        /// contact, owner or resource depending on GroupBy, and the first page is filled with
        /// checked items in order. Re-entrant calls during a rebuild return at once.
        /// </summary>
        private void RefreshAppointments()
        {
            if (_showingGroups)
                return;
            _showingGroups = true;

            IsGrouped = !string.IsNullOrEmpty(GroupBy);
            this._groupItemsCollection[0].IsChecked = this.ShowEmptyGroupItem;
            for (int i = _groupItemsCollection.Count - 1; i >= 1; i--)
            {
                _groupItemsCollection[i].Detach();
                this._groupItemsCollection.RemoveAt(i);
            }

            this._visibleGroupItemsCollection.Clear();
            // Without grouping only item 0 is visible.
            if (string.IsNullOrEmpty(GroupBy))
            {
                this._visibleGroupItemsCollection.Add(this._groupItemsCollection[0]);
            }
            else
            {
                string groupby = GroupBy;
                if (groupby == "Category")
                {
                    foreach (Category category in this.DataStorage.CategoryStorage.Categories)
                    {
                        ScheduleGroupItem item = new ScheduleGroupItem(this, category);
                        this._groupItemsCollection.Add(item);
                    }
                }
                if (groupby == "Contact")
                {
                    foreach (Contact contact in this.DataStorage.ContactStorage.Contacts)
                    {
                        ScheduleGroupItem item = new ScheduleGroupItem(this, contact);
                        this._groupItemsCollection.Add(item);
                    }
                }
                if (groupby == "Owner")
                {
                    foreach (Contact owner in this.DataStorage.OwnerStorage.Contacts)
                    {
                        ScheduleGroupItem item = new ScheduleGroupItem(this, owner);
                        this._groupItemsCollection.Add(item);
                    }
                }
                if (groupby == "Resource")
                {
                    foreach (Resource resource in this.DataStorage.ResourceStorage.Resources)
                    {
                        ScheduleGroupItem item = new ScheduleGroupItem(this, resource);
                        this._groupItemsCollection.Add(item);
                    }
                }
                for (int i = 0; i < this._groupItemsCollection.Count && this._visibleGroupItemsCollection.Count < this.GroupPageSize; i++)
                {
                    ScheduleGroupItem item = _groupItemsCollection[i];
                    if (item.IsChecked)
                        this._visibleGroupItemsCollection.Add(item);
                }
                // If no item is checked, item 0 is shown so the view always has one group.
                if (this._visibleGroupItemsCollection.Count == 0)
                {
                    this._visibleGroupItemsCollection.Add(this._groupItemsCollection[0]);
                }
            }

            if (SelectedGroupItem != null && !this._visibleGroupItemsCollection.Contains(SelectedGroupItem))
            {
                SelectedGroupItem.IsSelected = false;
                SelectedGroupItem = null;
            }
            _showingGroups = false;

            VisibleGroupItemsCollectionChanged(null, null);
        }

        /// <summary>
        /// Repaints only the title, which shows the group tabs and navigation.
        /// </summary>
        internal void RefreshView()
        {
            this._titleControl.Refresh();
        }

        #endregion
        #endregion

        #region Properties

        /// <summary>
        /// Gets the <see cref="C1ScheduleSettings"/> object.
        /// </summary>
        [C1Category("Behavior")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [C1Description("C1ScheduleSettings", "The C1ScheduleSettings object.")]
        public C1ScheduleSettings Settings
        {
            get { return this._settings; }
        }
        #endregion

        #endregion ** methods

        #region ** properties

        /// <summary>
        /// Specifies Comparison to appointments in SelectedAppointments collection.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Comparison<Appointment> AppointmentComparison
        {
            // Defaults lazily to Compare. Setting null returns to the default on the next read.
            get
            {
                if (this._appointmentComparisonHandler == null)
                    this._appointmentComparisonHandler = new Comparison<Appointment>(this.Compare);
                return this._appointmentComparisonHandler;
            }

            set
            {
                this._appointmentComparisonHandler = value;
            }
        }

        /// <summary>
        /// Compares appointments in SelectedAppointments collection.
        /// </summary>
        public int Compare(Appointment x, Appointment y)
        {
            // Orders by start, then by subject ignoring case in the calendar's culture, then by
            // hash code as a last tie-breaker. For example, two 9:00 appointments titled "beta"
            // and "Alpha" sort with Alpha first.
            int comp = x.Start.CompareTo(y.Start);
            if (comp == 0)
                comp = String.Compare(x.Subject, y.Subject, true, this.CalendarInfo.CultureInfo);
            if (comp == 0)
                comp = x.GetHashCode().CompareTo(y.GetHashCode());
            return comp;
        }

        #endregion * properties
    }
}
