/*
 * Shows schedule appointments as elements laid out over a set of group columns, and lets the user
 * edit them with mouse and keyboard. Appointments for the visible dates are cut into segments that
 * end at EndBoundary or at GetSegmentEnd, and each segment goes to every column whose owner the
 * appointment belongs to. Each created element is also kept in one flat list, which the two
 * indexers search by series id or by exact instance. Pointer positions become dates through hit
 * testing, and handlers then change Start, End or owner and commit or cancel through the
 * schedule's drop handling. Derived panels supply the dates, item building and navigation, and may
 * override slot length, clamping, segmenting and moves.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Collections.Generic;
using C1.Win.Schedule;
using System.Drawing.Imaging;
using C1.Framework;
using C1.Schedule;
using C1.Win.Schedule.UI;


internal abstract class AppointmentPanelBase : BasePanel
{
	private DateTime _date;
	private ScheduleView _dataView;
	private C1Schedule _schedule;
	protected CalendarInfo calendarInfo;
	protected bool layoutSuspended;
	protected List<AppointmentElement> elements = new List<AppointmentElement>();
	protected Appointment editingAppointment;
	internal DayCollection days;
	internal List<DateTime> visibleDates;
	/// <summary>
	/// Stays at -1 until a positive schedule setting is copied in or EnsureItemHeight measures it;
	/// any value of zero or less makes EnsureItemHeight measure again.
	/// </summary>
	internal int appointmentHeight = -1;
	internal int groupHeight;
	internal int contentHeight;
	/// <summary>
	/// Taken from the schedule once in the constructor and read by the selection helpers below.
	/// </summary>
	internal AppointmentList selectedAppointments;
	/// <summary>
	/// Set by StartEdit's newApp flag; it is what separates IsDragging from IsEditingNonDrag for
	/// the appointment being edited.
	/// </summary>
	private bool _activeMoveAppointment;
	private List<GroupPanelBase> _headers = new List<GroupPanelBase>();
	/// <summary>
	/// Together with _lastKey, this lets HandleKeyDown drop a repeat of the same key that arrives
	/// within 50 ms of the previous one.
	/// </summary>
	DateTime _lastKeyTime;
	Keys _lastKey;

	internal abstract void BuildItems();
	internal abstract void SetDates(DateTime[] dates);
	internal abstract void NavigateTo(DateTime date, bool force);

	internal AppointmentPanelBase(ScheduleView dataView, DayCollection days)
	{
		_dataView = dataView;
		_dataView.ScrollBars = ScrollBars.Vertical;
		_schedule = dataView.Schedule;
		selectedAppointments = _schedule.SelectedAppointments;
		calendarInfo = dataView.CalendarInformation;
		this.days = days;
		// A zero or negative schedule setting leaves the -1 marker, so the height is measured from
		// text later.
		if (_schedule.AppointmentHeight > 0)
			appointmentHeight = _schedule.AppointmentHeight;
		Style = new Style();
		Style.BackColor = _schedule.BackColor;
		RightToLeft = RightToLeft = View.RightToLeft == System.Windows.Forms.RightToLeft.Yes;
		ShowFocusRectangle = false;
	}

	/// <summary>
	/// ResizeEnd treats a value of exactly one day as daily slots and moves a resized end by whole
	/// days.
	/// </summary>
	internal virtual TimeSpan SlotDuration => calendarInfo.TimeScale;

	internal virtual void OnAppointmentLoaded(Appointment appointment)
	{ }

	#region Child Elements

	internal void SelectDate(Nullable<DateTime> date)
	{
		// With no date given, the last selected date of the first selected column is used; if no
		// column is selected, nothing scrolls.
		if (!date.HasValue)
		{
			foreach (GroupPanelBase column in _headers)
			{
				if (column.GroupItem.IsSelected)
				{
					date = column.GetLastSelectedDate();
					break;
				}
			}
		}
		// Scrolling is done through the first column only, so at least one column must exist.
		if (date.HasValue)
			_headers[0].ScrollToDate(date.Value);
	}

	internal void SetTimeOffset(System.TimeSpan interval)
	{
		// Like SelectDate, this acts through the first column and needs at least one column.
		_headers[0].SetTimeOffset(interval);
	}
	#endregion

	#region Properties
	/// <summary>
	/// Columns of the panel.
	/// </summary>
	internal List<GroupPanelBase> Columns
	{
		get
		{
			return _headers;
		}
		private set
		{
			_headers = value;
		}
	}

	/// <summary>
	/// Gets the "parent" view.
	/// </summary>
	internal ScheduleView View
	{
		get
		{
			return _dataView;
		}
	}

	/// <summary>
	/// <see cref="C1Schedule"/> control.
	/// </summary>
	internal C1Schedule Schedule
	{
		get
		{
			return _schedule;
		}
	}

	/// <summary>
	/// Gets the current visual style controlling how the Schedule looks.
	/// Setting it reloads the appointments.
	/// </summary>
	internal ScheduleTheme Theme
	{
		get { return _dataView.Theme; }
		// The assigned value is not stored here; the getter always reads the view's theme, and
		// setting only rebuilds the appointment elements.
		set
		{
			ReloadAppointments(false);
		}
	}

	/// <summary>
	/// Gets or sets the start date of the panel.
	/// </summary>
	internal DateTime StartDate
	{
		get
		{
			return _date;
		}
		set
		{
			_date = value;
			OnStartDateChanged();
			// The selection is refreshed only when this panel is the view's current one.
			if (_dataView.IsCurrentView(this))
				_dataView.RefreshSelection();
		}
	}
	/// <summary>
	/// Gets the last displayed date of the panel.
	/// </summary>
	internal DateTime LastVisibleDate
	{
		get
		{
			// An empty date list falls back to StartDate, so the end boundary still has a base.
			if (visibleDates.Count == 0)
				return StartDate;
			return visibleDates[visibleDates.Count - 1];
		}
	}

	/// <summary>
	/// Exclusive end of the visible range: midnight after the last visible date. For example, if
	/// Friday is the last visible date, appointments are clipped at Saturday 00:00.
	/// </summary>
	protected virtual DateTime EndBoundary => LastVisibleDate.AddDays(1);

	internal virtual int DateCount
	{
		get
		{
			if (visibleDates == null)
				return 0;
			return visibleDates.Count;
		}
	}

	protected int GroupTabSize
	{
		get
		{
			// The tab size is 0 when the schedule is not grouped, 4 for group tab styles other
			// than Office2016, and 12 for Office2016.
			if (!_schedule.IsGrouped)
				return 0;
			if(Theme.GroupTabStyle != GroupTabStyle.Office2016)
				return 4;
			return 12;
		}
	}
	#endregion

	#region Public Methods

	/// <summary>
	/// Removes all appointment elements.
	/// </summary>
	internal void Clear()
	{
		// Only the flat list is emptied here; each column then drops its own cells and items.
		elements.Clear();
		foreach (GroupPanelBase column in _headers)
		{
			column.ClearCells(true);
			column.ClearItems();
		}
	}

	/// <summary>
	/// Updates the rows of all columns.
	/// </summary>
	internal void RefreshColumns()
	{
		foreach (GroupPanelBase column in _headers)
			column.RefreshContent();
	}

	/// <summary>
	/// Gets the first column found at the specified point, or <c>null</c> if no columns found.
	/// </summary>
	/// <param name="clientPoint"></param>
	/// <returns></returns>
	internal GroupPanelBase ColumnAt(Point clientPoint)
	{
		// Bounds are taken relative to this panel, so the point must be in panel coordinates; when
		// columns overlap, the earliest in the list wins.
		foreach (GroupPanelBase column in _headers)
		{
			Rectangle bounds = column.GetBounds(this);
			if (bounds.Contains(clientPoint))
				return column;
		}
		return null;
	}

	/// <summary>
	/// Gets the date and time of the unit at the specified point.
	/// </summary>
	/// <param name="clientPoint"></param>
	/// <returns></returns>
	internal DateTime GetDateAt(Point clientPoint)
	{
		// A time range panel gives its start, a date cell gives its date, and the time ruler
		// computes a time from the point. DateTime.MinValue means nothing usable was hit, and
		// every caller here checks for it.
		Element element = FindElementAt(clientPoint);
		if (element != null)
		{
			if (element is TimeRangePanel)
				return ((TimeRangePanel)element).Start;
			if (element is DateCellElement)
				return ((DateCellElement)element).Date;
			if (element is TimeRulerPanel)
				return ((TimeRulerPanel)element).GetDateAt(clientPoint);
		}
		return DateTime.MinValue;
	}

	internal void UpdateColumns()
	{
		foreach (GroupPanelBase column in _headers)
			column.RefreshSelection();
	}

	internal void RefreshSelectedAppointments()
	{
		// Elements are rebuilt on reload, so the selected look is applied again to every element
		// of every selected appointment and each one is marked for repaint.
		foreach (Appointment app in selectedAppointments)
		{
			foreach (AppointmentElement element in this[app])
			{
				element.SetSelected(true);
				element.SetDirty();
			}
		}
	}

	internal void ActivateItem(Appointment app)
	{
		// Only the first selected column is considered. If it has no element for the appointment,
		// the loop stops and nothing is clicked; otherwise its first element in sorted order gets
		// the simulated click.
		foreach (GroupPanelBase column in _headers)
		{
			if (!column.GroupItem.IsSelected)
				continue;
			List<AppointmentElement> list = column[app];
			if (list.Count <= 0)
				break;
			list[0].SimulateClick();
			return;
		}
	}

	internal void DeselectAll()
	{
		// This only changes how the elements look; the selected-appointment list itself is left
		// unchanged.
		for (int i = selectedAppointments.Count - 1; i >= 0; i--)
		{
			foreach (AppointmentElement element in this[selectedAppointments[i]])
			{
				element.SetSelected(false);
				element.SetDirty();
			}
		}
	}

	internal void SelectItem(AppointmentElement element, bool select)
	{
		bool extend = false;
		// The test is for Shift alone. With Shift held, a deselect request is ignored and a select
		// request extends the current selection.
		if (Control.ModifierKeys == Keys.Shift)
		{
			if (!select)
				return;
			extend = true;
		}
		// A right click on an appointment that is already selected keeps the current selection as
		// it is.
		if (Control.MouseButtons == System.Windows.Forms.MouseButtons.Right && select && selectedAppointments.Contains(element.BoundAppointment))
			return;
		_schedule.UpdateSelection(element.BoundAppointment, select, extend);
	}

	/// <summary>
	/// Checks appointment's keyboard focus.
	/// </summary>
	/// <param name="element"></param>
	/// <returns></returns>
	internal bool HasFocusWithin(AppointmentElement element)
	{
		Element currentFocusedElement = _dataView.FocusedElement;
		// Focus on any element of the same appointment counts, including a child of that element,
		// because one appointment may be drawn as several segments.
		foreach (AppointmentElement el in this[element.BoundAppointment])
		{
			if (currentFocusedElement != null &&
				(currentFocusedElement == el || currentFocusedElement.IsChildOf(el)))
				return true;
		}
		return false;
	}


	/// <summary>
	/// Removes graphical representation of the specified appointment
	/// </summary>
	/// <param name="appointment"></param>
	internal void RemoveAppointment(Appointment appointment)
	{
		// A single occurrence, exception or removed occurrence shares its id with the rest of its
		// series, so only the elements bound to this exact instance are removed. For any other
		// appointment every element with the id is removed.
		List<AppointmentElement> elements = this[appointment.Id];
		if (appointment.RecurrenceState == RecurrenceStateEnum.Exception || appointment.RecurrenceState == RecurrenceStateEnum.Occurrence || appointment.RecurrenceState == RecurrenceStateEnum.Removed)
		{
			foreach (AppointmentElement element in elements)
			{
				if (element.BoundAppointment == appointment)
					RemoveItem(element);
			}
		}
		else
		{
			foreach (AppointmentElement element in elements)
				RemoveItem(element);
		}
	}

	internal void AddAppointment(Appointment app)
	{
		// Passing no column lets AddOccurrences offer the segments to every column; ownership is
		// checked per column.
		AddOccurrences(app, app.Start, null);
	}

	internal void DropItem(AppointmentElement element, Point screenLocation)
	{
		// GetDateAt and ColumnAt both hit test in this panel's coordinates with the same point.
		DateTime newTime = GetDateAt(screenLocation);
		if (newTime != DateTime.MinValue)
		{
			BaseObject prevObj = null;
			GroupPanelBase canvas = ColumnAt(screenLocation);
			// The owner of the column under the point is captured before TryReassign changes the
			// owner, and is handed to the drop handler.
			if (canvas != null)
				prevObj = canvas.OwnerObject;
			TryReassign(element, screenLocation, newTime);
			CommitEdit(element.BoundAppointment, prevObj);
		}
	}

	internal void ReassignItem(AppointmentElement element, Point screenLocation)
	{
		DateTime newTime = GetDateAt(screenLocation);
		// Elements are rebuilt only when TryReassign reports a change of column.
		if (newTime != DateTime.MinValue && TryReassign(element, screenLocation, newTime))
			RefreshAppointmentItems(element.BoundAppointment);
	}

	internal void RefreshAppointmentItems(Appointment app)
	{
		DateTime appStart = app.Start;
		DateTime appEnd = app.End;

		// An appointment is dropped from view if it is a removed occurrence, starts at or after
		// EndBoundary, or ends at or before the first visible date. A zero-length appointment
		// exactly at the first visible date is kept, because its end equals its start.
		if (app.RecurrenceState == RecurrenceStateEnum.Removed ||
			appStart >= this.EndBoundary || appEnd <= visibleDates[0] && appEnd != appStart)
		{
			RemoveAppointment(app);
			return;
		}

		bool needSelect = false;

		List<AppointmentElement> list;
		// The first time an exception is shown, elements of plain occurrences in the same series
		// that start on the same day are removed. If one of them was selected, the exception is
		// selected at the end.
		if (app.RecurrenceState == RecurrenceStateEnum.Exception && this[app].Count == 0)
		{
			for (int i = elements.Count - 1; i >= 0; --i)
			{
				AppointmentElement e = elements[i];
				if (e == null || e.BoundAppointment.ParentRecurrence != app.ParentRecurrence ||
					e.BoundAppointment.RecurrenceState != RecurrenceStateEnum.Occurrence)
					continue;
				if (e.BoundAppointment.Start.Date == app.Start.Date)
				{
					needSelect = e.IsSelected;
					RemoveItem(e);
				}
			}
		}

		// Clip the range to the visible dates so that segments never start before the first date
		// or run past EndBoundary.
		appStart = ClampStart(app, appStart);

		if (appEnd > EndBoundary)
			appEnd = EndBoundary;

		// Each column reuses the elements it already has, one segment per element in order.
		// Surplus elements are removed, and any uncovered tail of the range is added as new
		// segments.
		foreach (GroupPanelBase column in _headers)
		{
			DateTime currStart = appStart;

			list = column[app];
			if (list.Count > 0)
			{
				if (app.IsGroupMember(column.OwnerObject, _schedule.GroupBy))
				{
					for (int i = 0; i < list.Count; i++)
					{
						AppointmentElement element = list[i];

						// GetSegmentEnd is given the unclipped end, so each derived panel decides
						// how far one segment reaches.
						DateTime newStart = GetSegmentEnd(app, currStart, app.End);
						element.ViewStart = currStart;
						element.ViewEnd = newStart;
						// An element is removed if it starts after the clipped end, or exactly at
						// it, unless the appointment is zero-length at that instant.
						if (element.ViewStart > appEnd || element.ViewStart == appEnd && app.Start != appEnd)
							column.RemoveAppointmentItem(element);
						else
							column.UpdateAppointmentItem(element);

						currStart = newStart;
					}

					if (currStart < appEnd)
						AddOccurrences(app, currStart, column);
				}
				else
				{
					// The column no longer owns the appointment, for example after a change of
					// owner, so all of its elements there go.
					for (int i = 0; i < list.Count; i++)
					{
						column.RemoveAppointmentItem(list[i]);
					}
				}
			}
			else
			{
				// A column that owns the appointment but has no elements yet gets a fresh set of
				// segments.
				if (app.IsGroupMember(column.OwnerObject, _schedule.GroupBy))
					AddOccurrences(app, currStart, column);
			}
		}

		if (needSelect) // select exception if it was selected.
		{
			list = this[app];
			if (list.Count > 0)
				SelectItem(list[0], true);
		}
	}

	/// <summary>
	/// Matches every element whose appointment has this id, so all occurrences of a series are
	/// included. A new sorted list is returned, so callers can change the flat list while they loop
	/// over it.
	/// </summary>
	internal List<AppointmentElement> this [Guid id]
	{
		get
		{
			List<AppointmentElement> result = new List<AppointmentElement>();

			for (int i = elements.Count - 1; i >= 0; --i)
			{
				AppointmentElement elem = elements[i];
				if (elem != null)
				{
					if (elem.BoundAppointment.Id.Equals(id))
						result.Add(elem);
				}
			}

			result.Sort(AppointmentElement.CompareElements);
			return result;
		}
	}

	/// <summary>
	/// Unlike the id indexer, this matches by reference, so it finds only the elements of this
	/// exact appointment instance.
	/// </summary>
	internal List<AppointmentElement> this [Appointment app]
	{
		get
		{
			List<AppointmentElement> result = new List<AppointmentElement>();

			for (int i = elements.Count - 1; i >= 0; --i)
			{
				AppointmentElement elem = elements[i];
				if (elem != null && elem.BoundAppointment == app)
					result.Add(elem);
			}

			result.Sort(AppointmentElement.CompareElements);
			return result;
		}
	}

	internal void StartEdit(Appointment app, bool newApp)
	{
		// Only one appointment is edited at a time; starting a new edit replaces the previous one
		// without ending its drag.
		editingAppointment = app;
		_activeMoveAppointment = newApp;
		foreach (AppointmentElement el in this[app])
		{
			el.IsDragging = true;
		}
	}

	/// <summary>
	/// Ends dragging of the elements of specified <paramref name="appointment"/>.
	/// </summary>
	/// <param name="appointment"></param>
	internal void ReleaseItems(Appointment appointment)
	{
		List<AppointmentElement> elements = this[appointment.Id];
		// For an occurrence or exception, only the first element bound to that exact instance ends
		// its drag. Other appointments end the drag on every element with the id.
		if (appointment.RecurrenceState == RecurrenceStateEnum.Exception || appointment.RecurrenceState == RecurrenceStateEnum.Occurrence)
		{
			foreach (AppointmentElement element in elements)
			{
				if (element.BoundAppointment == appointment)
				{
					element.EndDrag();
					return;
				}
			}
		}
		else
		{
			foreach (AppointmentElement element in elements)
				element.EndDrag();
		}
	}

	internal void EndEdit2()
	{
		if (editingAppointment != null)
		{
			// Ends the drag on every element of the appointment recorded by StartEdit and then
			// forgets it, so later IsEditing checks return false.
			foreach (AppointmentElement el in this[this.editingAppointment])
			{
				el.EndDrag();
			}
			editingAppointment = null;
		}
	}

	internal bool IsEditing(Appointment app)
	{
		return editingAppointment == app;
	}

	internal bool IsDragging(Appointment app)
	{
		return editingAppointment == app && _activeMoveAppointment;
	}

	internal bool IsEditingNonDrag(Appointment app)
	{
		return editingAppointment == app && !_activeMoveAppointment;
	}

	internal int GetIndexAt(int scrollablePosition)
	{
		// Delegates to the first column, which must exist.
		return _headers[0].GetRowTop(scrollablePosition);
	}

	internal Point ToContentPoint(Point pos)
	{
		// Points at or below the scroll origin are shifted by the view's vertical scroll position;
		// points above it are left as they are.
		if (pos.Y >= this.GetScrollOrigin().Y)
			pos = new Point(pos.X, pos.Y - View.ScrollPosition.Y);
		return pos;
	}

	/// <summary>
	/// Checks if user has moved mouse from the view and drag-n-drop data if so.
	/// </summary>
	/// <param name="args"></param>
	/// <param name="element"></param>
	/// <returns></returns>
	internal bool TryStartDrag(MouseEventArgs args, AppointmentElement element)
	{
		Rectangle rect = View.ClientRectangle;
		// There are four outcomes. Inside the view over a date target, it returns true. Inside the
		// view elsewhere, or outside the view but within the schedule, it shows the No cursor and
		// returns false. Beyond the schedule, it hands over to an outside drag.
		if (args.X < (rect.Right)
			&& args.X >= (rect.Left)
			&& args.Y < (rect.Bottom)
			&& args.Y >= (rect.Y))
		{
			if (FindElementAt(ToContentPoint(args.Location)) != null)
				return true;
		}
		else
		{
			// if user outside the ScheduleView, check if he dragging data outside the control or inside
			Rectangle viewBounds = Schedule.Parent.RectangleToScreen(Schedule.Bounds);
			Point screenPoint = View.PointToScreen(args.Location);
			if (screenPoint.X <= viewBounds.Right && screenPoint.X >= viewBounds.X
				&& screenPoint.Y <= viewBounds.Bottom && screenPoint.Y >= viewBounds.Y)
			{
				// still inside the control
				View.Cursor = Cursors.No;
				return false;
			}
			else
			{
				// The appointment is packed as a data object. The internal drag is cancelled
				// before the system drag-and-drop starts, so the element does not keep moving
				// inside the panel.
				IDataObject iCalData = Schedule.CreateDataObject(element.BoundAppointment, "");
				element.CancelDrag();
				View.DoDragDrop(iCalData, DragDropEffects.Move);
				return false;
			}
		}
		View.Cursor = Cursors.No;
		return false;
	}

	/// <summary>
	/// Check whether the column at the point groups the appointment of the element.
	/// </summary>
	/// <param name="pos"></param>
	/// <param name="element"></param>
	/// <returns></returns>
	internal bool IsInSameGroup(Point pos, AppointmentElement element)
	{
		GroupPanelBase col = ColumnAt(pos);
		// Returns false when no column is at the point.
		if (col != null && element.BoundAppointment.IsGroupMember(col.OwnerObject, Schedule.GroupBy))
			return true;
		return false;
	}
	#endregion

	#region Protected And Internal Methods

	/// <summary>
	/// Commits or cancels the editing of the appointment.
	/// </summary>
	/// <param name="appointment"></param>
	protected void CommitEdit(Appointment appointment, BaseObject ownerObj)
	{
		var args = new CancelAppointmentEventArgs(appointment);
		// The drop handler may set Cancel. A cancel restores the values from before the edit and
		// tells the schedule to update the appointment; otherwise the edit is accepted.
		Schedule.HandleAppointmentDrop(this, args, ownerObj, false, false);
		if (args.Cancel)
		{
			appointment.CancelEdit();
			Schedule.UpdateAppointment(this, new AppointmentEventArgs(appointment));
			return;
		}

		appointment.EndEdit();
	}

	public override void Layout(Graphics g)
	{
		// Work is done only when the panel is dirty. Children are laid out before they are
		// aligned, and the flag is cleared last.
		if (IsDirty)
		{
			LayoutChildren(g);
			AlignChildren(g);
			SetDirty(false);
		}
	}

	public override void OnDoubleClick(EventArgs e)
	{
		Schedule.CreateAppointment();
		base.OnDoubleClick(e);
	}

	internal virtual void OnViewResized(Size oldSize, Size newSize)
	{
		SetDirty();
	}

	/// <summary>
	/// Reloads the appointments of the displayed dates.
	/// </summary>
	/// <param name="corrigateTimeScale">
	/// Indicates whether <see cref="CalendarInfo.TimeScale"/> property should be corrigated.
	/// </param>
	internal virtual void ReloadAppointments(bool corrigateTimeScale)
	{
		// Column layout is held back while every element is rebuilt, and it is applied once in
		// EndLayout.
		BeginLayout();
		Style.BackColor = _schedule.BackColor;

		Clear();

		// Sorting is needed because the first and last entries are used as the range bounds; the
		// list must not be empty.
		visibleDates.Sort();
		AppointmentCollection appointments = _schedule.DataStorage.AppointmentStorage.Appointments;
		DateTime first = visibleDates[0];
		DateTime last = LastVisibleDate;
		// The upper bound is midnight after the last date, so appointments on the whole last day
		// are included.
		foreach (Appointment app in appointments.GetOccurrences(first, last.AddDays(1)))
		{
			AddAppointment(app);
		}

		EndLayout();
		// The elements are new objects, so the selected look must be applied again.
		RefreshSelectedAppointments();
	}

	/// <summary>
	/// Handles editing, deleting and moving of an appointment from the keyboard.
	/// </summary>
	/// <param name="e"></param>
	internal void HandleKeyDown(AppointmentElement element, KeyEventArgs e)
	{
		Appointment app = element.BoundAppointment;
		switch (e.KeyCode)
		{
			// Enter and Delete act at once and are not subject to the repeat filter below.
			case Keys.Enter:
				Schedule.EditAppointment(app);
				return;
			case Keys.Delete:
				Schedule.RemoveSelectedAppointments();
				return;
		}
		if (_lastKey == e.KeyCode)
		{
			if ((DateTime.UtcNow - _lastKeyTime).TotalMilliseconds < 50) //prevent flood
				return;
		}
		_lastKey = e.KeyCode;
		_lastKeyTime = DateTime.UtcNow;

		// Only arrow keys go further. Other keys just update the repeat timing.
		if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down || e.KeyCode == Keys.Left || e.KeyCode == Keys.Right)
		{
			BaseObject owner = null;
			GroupPanelBase col = element.GetParentOfType(typeof(GroupPanelBase)) as GroupPanelBase;
			// With keyboard dragging off, focus moves to the time slot under the element and the
			// column treats the arrow as normal navigation.
			if (!_dataView.CanKeyboardDrag)
			{
				if (col != null)
				{
					FocusItem(element, null);
					col.OnKeyDown(e);
				}
				return;
			}
			if (col != null)
				owner = col.OwnerObject;
			app.BeginEdit();
			switch (e.KeyCode)
			{
				case Keys.Up:
					MoveUp(app);
					break;
				case Keys.Down:
					MoveDown(app);
					break;
				case Keys.Left:
					// In right-to-left layout, the Left and Right arrows are swapped so that Left
					// still points toward later dates on screen.
					if (RightToLeft)
						MoveForward(app);
					else
						MoveBack(app);
					break;
				case Keys.Right:
					if (RightToLeft)
						MoveBack(app);
					else
						MoveForward(app);
					break;
			}
			// The move helpers change Start only when the target is valid, so an unchanged start
			// means nothing moved and the edit is cancelled.
			if (app.LastAcceptedStart != app.Start) // I.e. if appointment WAS shifted
			{
				CommitEdit(app, owner);
				return;
			}
			app.CancelEdit();
		}
	}

	internal void FocusItem(AppointmentElement element, Appointment app)
	{
		GroupPanelBase col;
		// With no element given, the first selected element of the appointment is used; if there
		// is none, nothing happens.
		if (element == null && app != null)
		{
			foreach (AppointmentElement el in elements)
			{
				if (el.BoundAppointment == app && el.IsSelected)
				{
					element = el;
					break;
				}
			}
		}
		if (element == null)
			return;
		col = element.GetParentOfType(typeof(GroupPanelBase)) as GroupPanelBase;
		if (col != null)
		{
			// The appointment is deselected and view focus is cleared, so focus passes from the
			// appointment to the time slot beneath it.
			_schedule.UpdateSelection(element.BoundAppointment, false, false);
			_dataView.Focus((Element)null);
			Point location = element.GetBounds(this).Location;
			// A point 5 pixels inside the element's top-left corner is used to hit the slot the
			// element sits on rather than its border.
			location = new Point(location.X + 5, location.Y + 5);
			TimeRangePanel slot = col.GetElementAt(location) as TimeRangePanel;
			if (slot != null)
			{
				_schedule.SetSelectedRange(slot.Start, slot.End);
				slot.Focus();
			}
		}
	}

	/// <summary>
	/// Vertical moves do nothing in the base panel. Horizontal moves shift by one day only when the
	/// new date is visible; for example, moving back from the first visible date leaves Start
	/// unchanged.
	/// </summary>
	protected virtual void MoveUp(Appointment app) { }
	protected virtual void MoveDown(Appointment app) { }
	protected virtual void MoveBack(Appointment app)
	{
		DateTime newStart = app.Start.AddDays(-1);
		if (visibleDates.Contains(newStart.Date)) app.Start = newStart;
	}
	protected virtual void MoveForward(Appointment app)
	{
		DateTime newStart = app.Start.AddDays(1);
		if (visibleDates.Contains(newStart.Date)) app.Start = newStart;
	}


	/// <summary>
	/// Applies Start time property to Appointment  when pick up using mouse
	/// </summary>
	/// <param name="app"></param>
	/// <param name="pos"></param>
	internal void ResizeStart(Appointment app, Point pos)
	{
		if (!_dataView.CanDrag)
			return;

		DateTime time = GetDateAt(pos);

		// The end is fixed and the duration is computed from it. For example, an end of 12:00 with
		// the pointer at 10:30 gives a start of 10:30 and a duration of 1:30.
		if (time != DateTime.MinValue && time < app.End && time != app.Start)
		{
			TimeSpan duration = app.End - time;
			// Outside an edit, the change is committed at once; inside a drag edit, the caller
			// commits or cancels it later.
			if (!app.IsEdit)
			{
				app.BeginEdit();
				app.Start = time;
				app.Duration = duration;
				app.EndEdit();
			}
			else
			{
				app.Start = time;
				app.Duration = duration;
			}
			app.AllDayEvent = app.SatisfyAllDayEventConditions();
		}
	}

	/// <summary>
	/// Applies End time property to Appointment  when pick up using mouse.
	/// </summary>
	/// <param name="app"></param>
	/// <param name="pos"></param>
	internal void ResizeEnd(Appointment app, Point pos)
	{
		if (!_dataView.CanDrag)
			return;

		DateTime time = GetDateAt(pos);
		// The date at the pointer is the start of a unit, so the new end is moved past that unit.
		// It moves one whole day for daily slots, or for all-day or 24-hour-plus appointments
		// dropped at midnight in DayView, and one time-scale step otherwise. Example: a 30-minute
		// scale with the pointer on 10:00 gives an end of 10:30.
		if (SlotDuration.TotalDays == 1 ||
			(this is DayView && ((app.AllDayEvent || app.Duration.TotalHours >= 24) && time.TimeOfDay.Ticks == 0)))
		{
			time = time.AddDays(1);
		}
		else
		{
			time = time.Add(calendarInfo.TimeScale);
		}
		// The new end must stay after the start and differ from the current end; otherwise the
		// appointment is left alone.
		if (time != DateTime.MinValue && time > app.Start && time != app.End)
		{
			app.End = time;
			app.AllDayEvent = app.SatisfyAllDayEventConditions();
		}
	}

	/// <summary>
	/// Gets the height of the appointment element.
	/// </summary>
	/// <returns></returns>
	internal virtual int GetRowHeight(MouseEventArgs e)
	{
		// The base panel ignores the mouse arguments and returns one fixed height.
		return contentHeight;
	}

	internal virtual int GetScrollableHeight()
	{
		return _dataView.ScrollableRectangle.Height;
	}

	internal virtual void ShiftDate(int delta)
	{
		DateTime newDate;
		switch (_dataView.ViewType)
		{
			case ScheduleViewEnum.DayView:
			case ScheduleViewEnum.TimeLineView:
				// Day and timeline views move by the number of selected days; for example, with 3
				// days selected, a delta of -1 goes back 3 days. Week views move 7 days per step
				// from the current date, and other views stay where they are.
				newDate = Schedule.SelectedDates[0].AddDays(delta * Schedule.SelectedDates.Length);
				break;
			case ScheduleViewEnum.WorkWeekView:
			case ScheduleViewEnum.WeekView:
				newDate = Schedule.CurrentDate.AddDays(delta * 7);
				break;
			default:
				newDate = Schedule.CurrentDate;
				break;
		}
		// The target is clamped to the calendar's range; the upper check compares only the date
		// part.
		if (newDate < calendarInfo.FirstDate)
		{
			newDate = calendarInfo.FirstDate;
		}
		else if (newDate.Date > calendarInfo.LastDate)
		{
			newDate = calendarInfo.LastDate;
		}
		NavigateTo(newDate, false);
	}

	protected internal virtual void OnStartDateChanged()
	{ }

	protected virtual bool TryReassign(AppointmentElement element, Point clientPoint, DateTime time)
	{
		Appointment appointment = element.BoundAppointment;
		var col = element.GetParentOfType(typeof(GroupPanelBase)) as GroupPanelBase;
		BaseObject prevObj = null;
		// Without a column, the previous owner is read from the appointment according to GroupBy:
		// the owner, the first link, the first category, or else the first resource.
		if (col == null && !String.IsNullOrEmpty(_schedule.GroupBy))
		{
			// set default owner to recognize whether it is changed
			switch (_schedule.GroupBy)
			{
				case ("Owner"):
					prevObj = appointment.Owner;
					break;
				case ("Contact"):
					if (appointment.Links.Count > 0)
						prevObj = appointment.Links[0];
					break;
				case ("Category"):
					if (appointment.Categories.Count > 0)
						prevObj = appointment.Categories[0];
					break;
				default:
					if (appointment.Resources.Count > 0)
						prevObj = appointment.Resources[0];
					break;
			}
		}
		if (col != null)
			prevObj = col.OwnerObject;

		GroupPanelBase newCol = ColumnAt(clientPoint);
		// The owner changes only when the point is over a different column.
		if (newCol != col && newCol != null)
			appointment.SetOwner(newCol.OwnerObject, prevObj, Schedule.GroupBy);

		// Perform moving appointment between columns
		if (col != newCol && newCol != null)
		{
			// The appointment's old elements in the target column are removed;
			// RefreshAppointmentItems builds them again.
			foreach (AppointmentElement el in (newCol)[appointment])
				newCol.RemoveAppointmentItem(el);
		}
		// This returns true whenever the columns differ, including when no column is under the
		// point.
		return col != newCol;
	}

	protected virtual DateTime ClampStart(Appointment app, DateTime date)
	{
		// Starts before the first visible date are moved up to that date, so no segment begins off
		// screen.
		if (date < visibleDates[0])
			date = visibleDates[0];
		return date;
	}

	protected virtual DateTime GetSegmentEnd(Appointment appointment, DateTime occStart, DateTime occEnd)
	{
		// In the base panel one segment runs to the end of the occurrence, clipped at EndBoundary;
		// derived panels may split it into shorter segments.
		DateTime end = EndBoundary;
		if (occEnd > end)
			return end;
		return occEnd;
	}

	private void AddOccurrences(Appointment app, DateTime start, GroupPanelBase column)
	{
		start = ClampStart(app, start);
		DateTime end = app.End;
		if (end > EndBoundary)
			end = EndBoundary;

		// An end before the start means no part of the appointment is visible, so only the
		// navigation buttons of the columns are updated.
		if (end < start)
		{
			foreach (GroupPanelBase element in _headers)
				element.UpdateNavigationButtons();
			return;
		}

		// A zero-length appointment still gets one pass when its end equals its start.
		while (end > start || (app.Duration.TotalMinutes == 0 && end == start))
		{
			DateTime newStart = GetSegmentEnd(app, start, app.End);
			if (column != null)
				AddOccurrence(column, app, start, newStart);
			else
			{
				foreach (GroupPanelBase element in _headers)
					AddOccurrence(element, app, start, newStart);
			}
			// A segment that does not advance is stepped forward by one minute so the loop ends.
			// For example, a zero-length appointment at 9:00 gets a 9:00–9:00 element, then start
			// becomes 9:01 and the loop stops.
			start = (newStart == start) ? start.AddMinutes(1) : newStart;
		}
	}

	private void AddOccurrence(GroupPanelBase col, Appointment app, DateTime newStart, DateTime newEnd)
	{
		if (app.IsGroupMember(col.OwnerObject, _schedule.GroupBy))
		{
			// Only elements the column actually creates are added to the flat list that the
			// indexers search.
			AppointmentElement el = col.CreateAppointmentItem(app, newStart, newEnd);
			if (el != null) elements.Add(el);
		}
	}

	/// <summary>
	/// Removes all children and values.
	/// </summary>
	protected void ResetLayout()
	{
		// The heights go back to the schedule's setting; a non-positive value is measured again by
		// EnsureItemHeight.
		appointmentHeight = Schedule.AppointmentHeight;
		contentHeight = 0;
		groupHeight = 0;
		Clear();
		Columns.Clear();
		for (int i = Children.Count - 1; i >= 0; --i)
		{
			// Scroll bar children are kept; every other child is removed.
			if (!(Children[i] is ScrollBarElement))
				Children.RemoveAt(i);
		}
	}

	#region Hit Test
	private Element FindElementAt(Point clientPoint)
	{
		// The time ruler is found by this panel's own hit test. For anything else, each column is
		// asked in turn, and only range panels and date cells count as a date target.
		Element hit = HitTest(clientPoint);
		if (hit is TimeRulerPanel)
			return hit;

		foreach (GroupPanelBase headers in this._headers)
		{
			hit = headers.GetElementAt(clientPoint);
			if ((hit is TimeRangePanel || hit is DateCellElement))
				return hit;
		}

		return null;
	}
	#endregion

	/// <summary>
	/// Sets the height of the first row of every column and measures the appointment height.
	/// </summary>
	/// <param name="g"></param>
	protected void LayoutRows(Graphics g)
	{
		int height = 0;
		// When grouped, the first row of every column is set to the tallest group header so that
		// headers line up; otherwise it is set to 0.
		if (Schedule.IsGrouped)
		{
			foreach (var column in Columns)
			{
				int h = column.MeasureGroupHeader(g).Height;
				if (h > height)
					height = h;
			}
		}
		foreach (var column in Columns)
		{
			column.Rows[0].Height = height;
		}

		EnsureItemHeight(g);
	}

	protected void EnsureItemHeight(Graphics g)
	{
		// Calculating a element height
		if (appointmentHeight <= 0)
		{
			// The height is taken from a short sample text measured in the appointment style, plus
			// 5 pixels.
			Size defAppSize = new TextElement(Theme.Appointment).Measure(g, "12D");
			appointmentHeight = defAppSize.Height + 5;
		}
	}

	#endregion

	#region Formatting

	/// <summary>
	/// Suspends the layout of the columns.
	/// </summary>
	protected void BeginLayout()
	{
		layoutSuspended = true;
	}

	/// <summary>
	/// Resumes and applies the layout of the columns.
	/// </summary>
	/// <returns></returns>
	protected void EndLayout()
	{
		// Clears the flag and refreshes each column's layout once.
		layoutSuspended = false;
		UpdateColumnLayout();
	}

	internal bool IsLayoutSuspended => layoutSuspended;

	private void UpdateColumnLayout()
	{
		foreach (GroupPanelBase column in _headers)
			column.RefreshLayout();
	}
	#endregion

	/// <summary>
	/// Move up date range if it is not visible.
	/// </summary>
	protected void AlignStartDate()
	{
		// The date is first kept at or after the calendar's first date, then snapped to the first
		// week day of the day collection.
		if (_date < calendarInfo.FirstDate)
			_date = calendarInfo.FirstDate;
		_date = days.GetFirstWeekDay(_date);
	}

	/// <summary>
	/// Removes appointment element from the columns, then updates their layout.
	/// </summary>
	/// <param name="element"></param>
	protected void RemoveItem(AppointmentElement element)
	{
		// The drag is ended first. Every column is then asked to remove the element, since this
		// method does not know which column holds it, and all column layouts are refreshed.
		element.EndDrag();
		foreach (GroupPanelBase column in _headers)
			column.RemoveAppointmentItem(element);
		UpdateColumnLayout();
	}

	/// <summary>
	/// Removes appointment element from the element list.
	/// </summary>
	/// <param name="element"></param>
	internal void UnregisterItem(AppointmentElement element)
	{
		// Only the flat list is changed here; the columns are not touched.
		if (elements.Contains(element))
			elements.Remove(element);
	}
}
