// Stand-in for the C1.Schedule data engine's appointments (used by 020): Appointment with edit
// transactions (BeginEdit/EndEdit/CancelEdit), owners by group (category, contact, owner, resource),
// simple recurrence (daily/weekly/monthly/yearly every N, count or end date; changed occurrences
// become exceptions, deleted ones are removed), and AppointmentCollection, which holds them, raises
// their events and finds the appointments and occurrences of a time range.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace C1.Schedule
{
    /// <summary>How a recurring appointment repeats; a change makes its occurrences anew.</summary>
    public class RecurrencePattern
    {
        RecurrenceTypeEnum _type = RecurrenceTypeEnum.Weekly;
        int _interval = 1, _count;
        DateTime _end = DateTime.MaxValue;

        internal RecurrencePattern(Appointment owner) { Owner = owner; }
        internal Appointment Owner { get; }

        public RecurrenceTypeEnum RecurrenceType { get => _type; set { _type = value; Owner.RecurrencePatternChanged(); } }
        public int Interval { get => _interval; set { _interval = Math.Max(1, value); Owner.RecurrencePatternChanged(); } }
        /// <summary>Number of occurrences; 0 when the pattern ends by date or never.</summary>
        public int Occurrences { get => _count; set { _count = Math.Max(0, value); Owner.RecurrencePatternChanged(); } }
        public DateTime PatternEndDate { get => _end; set { _end = value; Owner.RecurrencePatternChanged(); } }

        internal DateTime Advance(DateTime start, int index)
        {
            int n = index * Interval;
            switch (RecurrenceType)
            {
                case RecurrenceTypeEnum.Weekly: return start.AddDays(7 * n);
                case RecurrenceTypeEnum.Monthly: return start.AddMonths(n);
                case RecurrenceTypeEnum.Yearly: return start.AddYears(n);
                default: return start.AddDays(n);
            }
        }

        internal bool Ends(int index, DateTime start) => (Occurrences > 0 && index >= Occurrences) || start.Date > PatternEndDate.Date;
    }

    [Serializable]
    public class Appointment
    {
        string _subject = "", _location = "", _body = "";
        DateTime _start, _end;
        bool _allDay, _private, _reminderSet;
        TimeSpan _reminderTime = TimeSpan.FromMinutes(15);
        Status _status;
        Label _label;
        Contact _owner;
        List<Category> _categories = new List<Category>();
        List<Contact> _links = new List<Contact>();
        List<Resource> _resources = new List<Resource>();
        Action _action;
        RecurrencePattern _pattern;
        [NonSerialized] Dictionary<int, Appointment> _occurrences;
        [NonSerialized] Appointment _parent;
        [NonSerialized] AppointmentCollection _collection;
        [NonSerialized] Appointment _snapshot;
        RecurrenceStateEnum _state;
        int _index;
        bool _dirty, _invalidated;

        public Appointment() : this(DateTime.Today.AddHours(DateTime.Now.Hour), TimeSpan.FromMinutes(30)) { }

        public Appointment(DateTime start, TimeSpan duration)
        {
            _start = start;
            _end = start + duration;
        }

        public Appointment(DateTime start, DateTime end) : this(start, end - start) { }

        public Guid Id { get; internal set; } = Guid.NewGuid();
        public string Subject { get => _subject; set => Set(ref _subject, value ?? ""); }
        public string Location { get => _location; set => Set(ref _location, value ?? ""); }
        public string Body { get => _body; set => Set(ref _body, value ?? ""); }
        public bool Private { get => _private; set => Set(ref _private, value); }
        public Label Label { get => _label; set => Set(ref _label, value); }
        public Contact Owner { get => _owner; set => Set(ref _owner, value); }
        public List<Category> Categories => _categories;
        public List<Contact> Links => _links;
        public List<Resource> Resources => _resources;
        public Action Action => _action ?? (_action = new Action());

        /// <summary>Busy status; the storage's "Busy" status until one is set.</summary>
        public Status BusyStatus
        {
            get => _status ?? ParentCollection?.Storage.StatusStorage.Statuses[StatusTypeEnum.Busy];
            set => Set(ref _status, value);
        }

        public DateTime Start
        {
            get => _start;
            set
            {
                if (_start == value) return;
                _end = value + (_end - _start);
                _start = value;
                Changed();
            }
        }

        public DateTime End
        {
            get => _end;
            set => Set(ref _end, value < _start ? _start : value);
        }

        public TimeSpan Duration
        {
            get => _end - _start;
            set => End = _start + value;
        }

        /// <summary>The last day the appointment covers (an end at midnight belongs to the day before).</summary>
        public DateTime EndDate => _end > _start && _end.TimeOfDay == TimeSpan.Zero ? _end.Date.AddDays(-1) : _end.Date;

        public bool AllDayEvent
        {
            get => _allDay;
            set
            {
                if (_allDay == value) return;
                _allDay = value;
                if (value)
                {
                    DateTime end = _end.TimeOfDay == TimeSpan.Zero ? _end : _end.Date.AddDays(1);
                    _start = _start.Date;
                    _end = end > _start ? end : _start.AddDays(1);
                }
                Changed();
            }
        }

        public bool IsAllDayOrMultiDay => _allDay || Duration.TotalDays >= 1;

        /// <summary>True while the appointment still covers whole days only.</summary>
        public bool SatisfyAllDayEventConditions() => _allDay && _start.TimeOfDay == TimeSpan.Zero && _end.TimeOfDay == TimeSpan.Zero && _end > _start;

        public bool ReminderSet { get => _reminderSet; set => Set(ref _reminderSet, value); }
        public TimeSpan ReminderTimeBeforeStart { get => _reminderTime; set => Set(ref _reminderTime, value); }

        public DateTime DragStartValue { get; set; } = DateTime.MinValue;

        #region edit transaction
        public bool IsEdit => _snapshot != null;
        public DateTime LastAcceptedStart => _snapshot != null ? _snapshot._start : _start;
        public TimeSpan LastAcceptedDuration => _snapshot != null ? _snapshot.Duration : Duration;

        public void BeginEdit()
        {
            if (_snapshot != null) return;
            _snapshot = (Appointment)MemberwiseClone();
            _snapshot._categories = new List<Category>(_categories);
            _snapshot._links = new List<Contact>(_links);
            _snapshot._resources = new List<Resource>(_resources);
            _dirty = false;
        }

        public void EndEdit()
        {
            if (_snapshot == null) return;
            _snapshot = null;
            if (_dirty) Commit();
        }

        public void CancelEdit()
        {
            Appointment s = _snapshot;
            if (s == null) return;
            _snapshot = null;
            _dirty = false;
            _subject = s._subject; _location = s._location; _body = s._body; _start = s._start; _end = s._end;
            _allDay = s._allDay; _private = s._private; _reminderSet = s._reminderSet; _reminderTime = s._reminderTime;
            _status = s._status; _label = s._label; _owner = s._owner;
            _categories.Clear(); _categories.AddRange(s._categories);
            _links.Clear(); _links.AddRange(s._links);
            _resources.Clear(); _resources.AddRange(s._resources);
        }

        /// <summary>Tells that a list (categories, contacts, resources) was changed in place.</summary>
        public void SetDirty() => Changed();

        void Set<T>(ref T field, T value)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            Changed();
        }

        void Changed()
        {
            if (_snapshot != null) _dirty = true;
            else Commit();
        }

        void Commit()
        {
            _dirty = false;
            if (_state == RecurrenceStateEnum.Occurrence) _state = RecurrenceStateEnum.Exception;
            if (_pattern != null) ClearOccurrences();
            Stored?.OnChanged(this);
        }
        #endregion

        #region recurrence
        public bool IsRecurring => _state == RecurrenceStateEnum.Master;
        public RecurrenceStateEnum RecurrenceState => _state;
        public Appointment ParentRecurrence => _parent;
        Appointment Root => _parent ?? this;
        /// <summary>The collection that holds the appointment (or its series), if any.</summary>
        AppointmentCollection Stored => Root._collection != null && Root._collection.Contains(Root) ? Root._collection : null;

        /// <summary>Gets the recurrence pattern, making the appointment recurring when it is not yet.</summary>
        public RecurrencePattern GetRecurrencePattern()
        {
            if (_pattern == null && _state == RecurrenceStateEnum.NotRecurring)
            {
                _pattern = new RecurrencePattern(this);
                _state = RecurrenceStateEnum.Master;
                Stored?.OnRecurrenceStateChanged(this);
            }
            return _pattern;
        }

        /// <summary>Tells that the pattern was changed: occurrences are made again.</summary>
        public void RecurrencePatternChanged()
        {
            _occurrences = null;
            Changed();
        }

        void ClearOccurrences()
        {
            if (_occurrences == null) return;
            var keep = new Dictionary<int, Appointment>();
            foreach (var kv in _occurrences)
                if (kv.Value._state != RecurrenceStateEnum.Occurrence) keep.Add(kv.Key, kv.Value);
            _occurrences = keep;
        }

        internal IEnumerable<Appointment> Occurrences(DateTime start, DateTime end)
        {
            if (_pattern == null)
            {
                if (Overlaps(start, end)) yield return this;
                yield break;
            }
            if (_occurrences == null) _occurrences = new Dictionary<int, Appointment>();
            TimeSpan duration = Duration;
            for (int i = 0; ; i++)
            {
                DateTime s = _pattern.Advance(_start, i);
                if (s >= end || _pattern.Ends(i, s)) break;
                if (s + duration < start && !_occurrences.ContainsKey(i)) continue;
                if (!_occurrences.TryGetValue(i, out Appointment occ))
                    _occurrences[i] = occ = MakeOccurrence(i, s);
                if (occ._state != RecurrenceStateEnum.Removed && occ.Overlaps(start, end)) yield return occ;
            }
        }

        Appointment MakeOccurrence(int index, DateTime start)
        {
            var occ = (Appointment)MemberwiseClone();
            occ._categories = new List<Category>(_categories);
            occ._links = new List<Contact>(_links);
            occ._resources = new List<Resource>(_resources);
            occ._pattern = null;
            occ._occurrences = null;
            occ._snapshot = null;
            occ._parent = this;
            occ._state = RecurrenceStateEnum.Occurrence;
            occ._index = index;
            occ._end = start + Duration;
            occ._start = start;
            return occ;
        }

        internal RecurrencePattern Pattern => _pattern;
        internal int OccurrenceIndex => _index;

        /// <summary>Changed (exception) and removed occurrences, for export.</summary>
        internal IEnumerable<Appointment> ChangedOccurrences()
        {
            if (_occurrences != null)
                foreach (Appointment o in _occurrences.Values)
                    if (o._state != RecurrenceStateEnum.Occurrence) yield return o;
        }

        /// <summary>Puts an imported exception (or, with null, a removed occurrence) at <paramref name="index"/>.</summary>
        internal void SetOccurrence(int index, Appointment exception)
        {
            if (_occurrences == null) _occurrences = new Dictionary<int, Appointment>();
            Appointment o = exception ?? MakeOccurrence(index, _pattern.Advance(_start, index));
            o._parent = this;
            o.Id = Id;
            o._index = index;
            o._state = exception == null ? RecurrenceStateEnum.Removed : RecurrenceStateEnum.Exception;
            _occurrences[index] = o;
        }

        /// <summary>The index of the occurrence that starts on <paramref name="start"/>'s day, or -1.</summary>
        internal int IndexOf(DateTime start)
        {
            for (int i = 0; ; i++)
            {
                DateTime s = _pattern.Advance(_start, i);
                if (s.Date == start.Date) return i;
                if (s.Date > start.Date || _pattern.Ends(i, s)) return -1;
            }
        }

        internal bool Overlaps(DateTime start, DateTime end) => _start < end && (_end > start || (_end == _start && _start >= start));
        #endregion

        #region collection and owners
        public AppointmentCollection ParentCollection
        {
            get => _parent != null ? _parent._collection : _collection;
            set
            {
                _collection = value;
                if (_invalidated && value != null) Rebind(value.Storage);
            }
        }

        /// <summary>Marks storage objects (label, status, categories...) to be found again by name in the next collection.</summary>
        public void InvalidateProperties() => _invalidated = true;

        internal void Rebind(C1ScheduleStorage s)
        {
            _invalidated = false;
            if (_label != null) _label = s.LabelStorage.Labels.Find(_label.Text);
            if (_status != null) _status = s.StatusStorage.Statuses[_status.StatusType];
            if (_owner != null) _owner = s.OwnerStorage.Contacts.Find(_owner.Text) ?? _owner;
            Remap(_categories, s.CategoryStorage.Categories);
            Remap(_links, s.ContactStorage.Contacts);
            Remap(_resources, s.ResourceStorage.Resources);
        }

        static void Remap<T>(List<T> list, C1ObservableCollection<T> storage) where T : BaseObject
        {
            for (int i = 0; i < list.Count; i++)
            {
                T found = storage.Find(list[i].Text);
                if (found == null) storage.Add(list[i]);
                else list[i] = found;
            }
        }

        /// <summary>Whether the appointment belongs to the group of <paramref name="owner"/> (null: the group of appointments without one).</summary>
        public bool IsGroupMember(BaseObject owner, string groupBy)
        {
            IList list = GroupList(groupBy);
            if (list != null)
                return owner == null ? list.Count == 0 : list.Contains(owner);
            if (groupBy == "Owner")
                return _owner == owner;
            return true;
        }

        /// <summary>Moves the appointment from the group of <paramref name="oldOwner"/> to that of <paramref name="newOwner"/>.</summary>
        public void SetOwner(BaseObject newOwner, BaseObject oldOwner, string groupBy)
        {
            IList list = GroupList(groupBy);
            if (list != null)
            {
                if (oldOwner != null) list.Remove(oldOwner);
                if (newOwner != null && !list.Contains(newOwner)) list.Add(newOwner);
                Changed();
            }
            else if (groupBy == "Owner" && (newOwner != null || _owner == oldOwner))
                Owner = newOwner as Contact;
        }

        IList GroupList(string groupBy)
        {
            switch (groupBy)
            {
                case "Category": return _categories;
                case "Contact": return _links;
                case "Resource": return _resources;
                default: return null;
            }
        }

        /// <summary>Removes the appointment (an occurrence is removed from its series).</summary>
        public void Delete()
        {
            if (_parent != null)
            {
                _state = RecurrenceStateEnum.Removed;
                Stored?.OnChanged(this);
            }
            else
                _collection?.Remove(this);
        }

        /// <summary>A file name made from the subject.</summary>
        public string GetFileName()
        {
            string name = _subject.Trim();
            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            return name.Length == 0 ? "Appointment" : name;
        }
        #endregion
    }

    /// <summary>The appointments of a storage.</summary>
    public class AppointmentCollection : IEnumerable<Appointment>
    {
        readonly List<Appointment> _list = new List<Appointment>();

        internal AppointmentCollection(C1ScheduleStorage storage) { Storage = storage; }
        internal C1ScheduleStorage Storage { get; }

        public event EventHandler<AppointmentEventArgs> AppointmentAdded;
        public event EventHandler<AppointmentEventArgs> AppointmentChanged;
        public event EventHandler<AppointmentEventArgs> AppointmentRemoved;
        public event EventHandler<AppointmentEventArgs> AppointmentRecurrenceStateChanged;
        public event CancelAppointmentEventHandler AppointmentCustomAction;

        public CalendarInfo CalendarInfo => Storage.Info;

        public Appointment this[Guid id]
        {
            get
            {
                foreach (Appointment a in _list)
                    if (a.Id == id) return a;
                return null;
            }
        }

        public bool Contains(Appointment a) => _list.Contains(a);

        public void Add(Appointment a)
        {
            if (_list.Contains(a)) return;
            a.ParentCollection = this;
            _list.Add(a);
            Storage.OnAppointmentsChanged(a);
            AppointmentAdded?.Invoke(this, new AppointmentEventArgs(a));
        }

        public bool Remove(Appointment a)
        {
            if (!_list.Remove(a)) return false;
            Storage.OnAppointmentsChanged(a);
            AppointmentRemoved?.Invoke(this, new AppointmentEventArgs(a));
            return true;
        }

        internal void OnChanged(Appointment a)
        {
            Storage.OnAppointmentsChanged(a);
            AppointmentChanged?.Invoke(this, new AppointmentEventArgs(a));
        }

        internal void OnRecurrenceStateChanged(Appointment a)
        {
            Storage.OnAppointmentsChanged(a);
            AppointmentRecurrenceStateChanged?.Invoke(this, new AppointmentEventArgs(a));
        }

        /// <summary>Appointments and occurrences that overlap [start, end).</summary>
        public AppointmentList GetOccurrences(DateTime start, DateTime end)
        {
            var res = new AppointmentList(this);
            foreach (Appointment a in _list)
                foreach (Appointment o in a.Occurrences(start, end))
                    res.Add(o);
            return res;
        }

        public AppointmentList GetOccurrences(Appointment appointment, DateTime start, DateTime end)
        {
            var res = new AppointmentList(this);
            foreach (Appointment o in appointment.Occurrences(start, end))
                res.Add(o);
            return res;
        }

        /// <summary>Appointments of one group in [start, end); <paramref name="includeMultiDay"/> false leaves out all-day and multi-day ones.</summary>
        public AppointmentList GetOccurrences(BaseObject owner, string groupBy, DateTime start, DateTime end, bool includeMultiDay)
        {
            var res = new AppointmentList(this);
            foreach (Appointment o in GetOccurrences(start, end))
                if (o.IsGroupMember(owner, groupBy) && (includeMultiDay || !o.IsAllDayOrMultiDay))
                    res.Add(o);
            return res;
        }

        /// <summary>Brings derived data (days, bolded dates, reminders) up to date.</summary>
        public void RefreshData(bool full) => Storage.OnAppointmentsChanged(null);

        public IEnumerator<Appointment> GetEnumerator() => _list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _list.GetEnumerator();
    }
}
