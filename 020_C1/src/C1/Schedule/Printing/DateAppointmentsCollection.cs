using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace C1.Schedule.Printing
{
    /// <summary>
    /// Represents a single day, containing a collection of appointments occurring
    /// on the day.
    /// </summary>
    public class DateAppointments
    {
        private DateTime _date;
		private List<Appointment> _appointments;
		private Status _busyStatus;

		/// <summary>
		/// Initializes a new instance of the <see cref="DateAppointments"/> class.
		/// </summary>
        /// <param name="date">Date for the collection object to represent.</param>
        public DateAppointments(DateTime date)
        {
            _date = date;
		}

		/// <summary>
		/// Defines the date.
		/// </summary>
		public DateTime Date
		{
			get { return _date; }
		}

		/// <summary>
		/// Receives the info about has or not the received collection any items.
		/// </summary>
		public bool HasAppointments
		{
			get
			{
				if (_appointments != null && _appointments.Count > 0)
					return true;
				return false;
			}
		}

		/// <summary>
		/// Defines the date appointments collection's status.
		/// </summary>
		public Status BusyStatus
		{
			get { return _busyStatus; }
		}

		/// <summary>
		/// Get a collection of appointments for this date.
		/// </summary>
		public List<Appointment> Appointments
		{
            get 
            {
                if (_appointments == null) 
                    _appointments = new List<Appointment>(); 
                return _appointments; 
            }
		}

		/// <summary>
		/// Add one appointment to the schedule.
		/// </summary>
		/// <param name="appointment"><see cref="Appointment"/> object representing the appointment to add.</param>
        public void AddAppointment(Appointment appointment)   
		{
			bool appointmentTaken = false;

            DateTime start = appointment.Start;
			DateTime end = appointment.End;

			// A zero-length appointment gets 1 ms so it still overlaps the day it sits on.
			if (end == start)                     
				end = end.AddMilliseconds(1);           
			
			// The appointment is taken when it starts before the next midnight and ends inside or
			// after this day. An end of exactly midnight at the start of this day does not count,
			// so an appointment ending at 00:00 is not listed on the following day.
			if (start < _date.AddDays(1)) 
				if ((end.TimeOfDay == TimeSpan.Zero && end > _date) || (end.TimeOfDay > TimeSpan.Zero && end >= _date))
				{
                    Appointments.Add(appointment);                    
					appointmentTaken = true;
				}
			// BusyStatus is set by the first non-free all-day or multi-day appointment in the
			// list. It is only re-evaluated when an appointment is added here.
			if (appointmentTaken)
				foreach (Appointment app in Appointments)
                    if (app.BusyStatus != null && app.BusyStatus.StatusType != StatusTypeEnum.Free &&
                       (app.AllDayEvent || app.Duration.TotalDays > 1))
					{
						_busyStatus = app.BusyStatus;
						return;
					}
		}
	}

    /// <summary>
    /// Represents a collection of <see cref="DateAppointments"/> objects.
    /// </summary>
    public class DateAppointmentsCollection : KeyedCollection<DateTime, DateAppointments>
    {
		private DateAppointmentsCollection()
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="DateAppointmentsCollection"/> class.
		/// </summary>
		/// <param name="start">The start date.</param>
        /// <param name="end">The end date.</param>
		/// <param name="appointmentCollection">The <see cref="AppointmentCollection"/> object.</param>
		public DateAppointmentsCollection(DateTime start, DateTime end, AppointmentCollection appointmentCollection)
            : this(start, end, appointmentCollection, null, true, true, true)   
        { 
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="DateAppointmentsCollection"/> class.
		/// </summary>
		/// <param name="start">The start date.</param>
        /// <param name="end">The end date.</param>
		/// <param name="appointmentCollection">The <see cref="AppointmentCollection"/> object.</param>
		/// <param name="includeEmptyDays"><b>True</b> to include empty dates, <b>false</b> to take into account only those
		/// dates without appointments.
		/// </param>
		/// <param name="includePrivateAppointments">True to include private appointments.</param>
		public DateAppointmentsCollection(DateTime start, DateTime end, AppointmentCollection appointmentCollection,
			bool includeEmptyDays, bool includePrivateAppointments)
            : this(start, end, appointmentCollection, null, includeEmptyDays, true, includePrivateAppointments)   
        { 
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="DateAppointmentsCollection"/> class.
		/// </summary>
		/// <param name="start">The start date.</param>
		/// <param name="end">The end date.</param>
		/// <param name="appointmentCollection">The <see cref="AppointmentCollection"/> object.</param>
		/// <param name="calendarInfo">The calendar information according to which the collection 
		/// will be generated.</param>
		/// <param name="includeEmptyDays"><b>True</b> to include empty dates, <b>false</b> to take into account only those
		/// dates without appointments.
		/// </param>
        /// <param name="includeWeekends"><b>True</b> to include weekends, <b>false</b> to remove them from the collection.
        /// </param>
        public DateAppointmentsCollection(DateTime start, DateTime end, AppointmentCollection appointmentCollection,
            CalendarInfo calendarInfo, bool includeEmptyDays, bool includeWeekends, bool includePrivateAppointments)
        {
            // The end is pushed one day later so occurrences on the whole end day are fetched.
            AppointmentList appList = appointmentCollection.GetOccurrences(start, end.AddDays(1));

            if (!includePrivateAppointments)
            {
                // This walks backwards so RemoveAt does not shift entries still to be visited.
                for (int i = appList.Count - 1; i >= 0; i--)
                    if (appList[i].Private)
                        appList.RemoveAt(i);
            }

			Init(start, end, appList, calendarInfo, includeEmptyDays, includeWeekends);
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="DateAppointmentsCollection"/> class.
		/// </summary>
		/// <param name="start">The start date.</param>
		/// <param name="end">The end date.</param>
		/// <param name="appointments">The <see cref="AppointmentCollection"/> object.</param>
		/// <param name="includeEmptyDays"><b>True</b> to include empty dates, <b>false</b> to take into account only those
		/// dates without appointments.
		/// </param>
		public DateAppointmentsCollection(DateTime start, DateTime end, IList<Appointment> appointments,
			bool includeEmptyDays)
            : this(start, end, appointments, null, includeEmptyDays, true)   
        { 
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="DateAppointmentsCollection"/> class.
		/// </summary>
		/// <param name="start">The start date.</param>
		/// <param name="end">The end date.</param>
		/// <param name="appointments">The <see cref="AppointmentCollection"/> object.</param>
		/// <param name="calendarInfo">The calendar information according to which the collection
		/// will be generated.</param>
		/// <param name="includeEmptyDays"><b>True</b> to include empty dates, <b>false</b> to take into account only those
		/// dates without appointments.
		/// </param>
        /// <param name="includeWeekends"><b>True</b> to include weekends, <b>false</b> to remove them from the collection.
        /// </param>
        public DateAppointmentsCollection(DateTime start, DateTime end, IList<Appointment> appointments,
            CalendarInfo calendarInfo, bool includeEmptyDays, bool includeWeekends)
        {
            Init(start, end, appointments, calendarInfo, includeEmptyDays, includeWeekends);
        }

		private void Init(DateTime start, DateTime end, IList<Appointment> appointments,
			CalendarInfo calendarInfo, bool includeEmptyDays, bool includeWeekends)
		{
			// Order matters: days must exist before appointments are distributed, and empty-day
			// filtering needs the distribution done.
			FillWithDates(start, end);
			if (appointments != null)
			{
				foreach (Appointment app in appointments)
					DistributeAppointment(app);
			}
			ProcessResult(calendarInfo, includeEmptyDays, includeWeekends);
		}

		/// <summary>
		/// Gets the collection items between the start and end dates.
		/// </summary>
		public DateAppointmentsCollection this[DateTime start, DateTime end]
		{
			get
			{
				if (end < start)
				{
					DateTime varDateTime = start;
					start = end;
					end = varDateTime;
				}

				start = start.Date;
				DateAppointmentsCollection result = new DateAppointmentsCollection();
				// Only start is truncated to midnight. With end 10:00 on the last day, that day is
				// still included.
				while (start <= end)
				{
					if (Contains(start))
						result.Add(this[start]);
					start = start.AddDays(1);
				}
				return result;
			}
		}

		/// <summary>
		/// Get collection of appointments by the start and end dates.
		/// </summary>
		/// <param name="start">The start date.</param>
		/// <param name="end">The end date.</param>
        /// <param name="includeAll">If <b>True</b>, all appointments intersecting specified interval are added;
        /// if <b>False</b> only appointments which starts in the specified interval are added.</param>
        /// <returns>Generic list of <see cref="Appointment"/> objects.</returns>
		public List<Appointment> GetIntervalAppointments(DateTime start, DateTime end, bool includeAll)
        {
            if (end < start)
            {
                DateTime varDateTime = start;
                start = end;
                end = varDateTime;
            }

            DateTime result = start.Date;
            List<Appointment> resultList = new List<Appointment>();

            while (result <= end)
            {
                // A multi-day appointment sits in several days, so the Contains check keeps it in
                // the result once.
                if (Contains(result))
                    foreach (Appointment item in this[result].Appointments)
                        if (!resultList.Contains(item))
                            if (includeAll && item.End >= start && item.Start < end || !includeAll && item.Start >= start && item.Start < end)
                                resultList.Add(item);                            
                result = result.AddDays(1);
            }

            return resultList;
        }

        /// <inheritdoc/>
        protected override DateTime GetKeyForItem(DateAppointments item)
        {
            return item.Date;
        }

        private void FillWithDates(DateTime start, DateTime end)
        {
            if (end < start)
			{
				DateTime varDateTime = start;
				start = end;
				end = varDateTime;
			}

            while (start.Date <= end)
            {
				// Keys are whole dates, because GetKeyForItem returns Date and lookups elsewhere
				// use midnight values.
				DateAppointments da = new DateAppointments(start.Date);
				Add(da);
				start = start.AddDays(1);
			}
		}

		private void ProcessResult(CalendarInfo calendarInfo, bool includeEmptyDays, bool includeWeekends)
		{
			if (!includeEmptyDays)
				for (int i = Count - 1; i >= 0; i--)
					if (!this[i].HasAppointments)
						RemoveAt(i);

			// Weekend removal needs calendarInfo. With null, every day is kept whatever
			// includeWeekends says.
			if (!includeWeekends && calendarInfo != null)
				for (int i = Count - 1; i >= 0; i--)
					if (!calendarInfo.WorkDays.Contains(this[i].Date.DayOfWeek))
						RemoveAt(i);
		}

		private void DistributeAppointment(Appointment appointment)
		{
			// The start is truncated to the day and each day before the end receives the
			// appointment. From 10:00 Mon to 00:00 Wed, that is Mon and Tue only. Days outside the
			// filled range are skipped.
			DateTime start = appointment.Start.Date;
			DateTime end = appointment.End;
			if (end == start)
				end = end.AddMilliseconds(1);
			for (; start < end; start = start.AddDays(1))
				if (Contains(start))
					this[start].AddAppointment(appointment);
		}
	}
}
