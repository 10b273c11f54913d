// Stand-in for the C1.Schedule data engine's item types (used by 020): the objects an appointment
// refers to (categories, contacts, resources, labels, busy statuses), their brushes, the observable
// collections and storages that hold them, and the event arguments of the engine.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;

namespace C1.Schedule
{
    /// <summary>
    /// Models the objects an appointment points to as BaseObject subclasses whose Text never holds
    /// null and whose brush is built on first use and dropped whenever Color is set. C1Brush
    /// reports style None for an empty or fully transparent colour and paints an empty colour as
    /// transparent. LabelCollection and StatusCollection fill themselves with default entries when
    /// constructed. RefreshDefaults adds back only the defaults that are missing, matched by
    /// case-insensitive text for labels and by status type for statuses, so entries a user added or
    /// edited are kept.
    /// </summary>
    public enum C1BrushStyleEnum { None, Solid }
    public enum StatusTypeEnum { Free, Tentative, Busy, OutOfOffice, Custom }
    public enum RecurrenceStateEnum { NotRecurring, Master, Occurrence, Exception, Removed }
    public enum RecurrenceTypeEnum { Daily, Weekly, Monthly, Yearly }
    public enum FileFormatEnum { Xml, iCal, vCal }
    public enum ActionTypeEnum { Default, Application }

    /// <summary>A colour brush of a label or status.</summary>
    public class C1Brush
    {
        Brush _brush;
        public C1Brush(Color color) { BackColor = color; }
        public Color BackColor { get; }
        public C1BrushStyleEnum Style => BackColor.IsEmpty || BackColor.A == 0 ? C1BrushStyleEnum.None : C1BrushStyleEnum.Solid;
        public Brush Brush => _brush ?? (_brush = new SolidBrush(BackColor.IsEmpty ? Color.Transparent : BackColor));
    }

    /// <summary>Base of the objects an appointment refers to: a named, coloured item with an id.</summary>
    public class BaseObject
    {
        string _text = "";
        Color _color;
        C1Brush _brush;
        public BaseObject() { }
        public BaseObject(string text, Color color) { _text = text ?? ""; _color = color; }
        public string Text { get => _text; set => _text = value ?? ""; }
        public string MenuCaption { get; set; }
        public Color Color { get => _color; set { _color = value; _brush = null; } }
        public C1Brush Brush => _brush ?? (_brush = new C1Brush(_color));
        public override string ToString() => _text;
    }

    public class Category : BaseObject { public Category() { } public Category(string text) : base(text, Color.Empty) { } }
    public class Contact : BaseObject { public Contact() { } public Contact(string text) : base(text, Color.Empty) { } }
    public class Resource : BaseObject { public Resource() { } public Resource(string text) : base(text, Color.Empty) { } }
    public class Label : BaseObject { public Label() { } public Label(string text, Color color) : base(text, color) { } }
    public class Status : BaseObject
    {
        public Status() { }
        public Status(StatusTypeEnum type, string text, Color color) : base(text, color) { StatusType = type; }
        public StatusTypeEnum StatusType { get; set; }
    }

    /// <summary>What an appointment's custom action starts.</summary>
    public class Action
    {
        public ActionTypeEnum Type { get; set; }
        public string Command { get; set; }
        public string Parameters { get; set; }
    }

    public class BaseCollectionEventArgs<T> : EventArgs
    {
        public BaseCollectionEventArgs(T item) { Item = item; }
        public T Item { get; }
    }

    /// <summary>Observable collection of engine objects; ItemChanged tells that an item was changed in place.</summary>
    public class C1ObservableCollection<T> : ObservableCollection<T>
    {
        public event EventHandler<BaseCollectionEventArgs<T>> ItemChanged;
        /// <summary>Puts back the default items (those a collection starts with).</summary>
        public virtual void RefreshDefaults() { }
        internal T Find(string text)
        {
            foreach (T item in this)
                if (item is BaseObject o && string.Equals(o.Text, text, StringComparison.OrdinalIgnoreCase))
                    return item;
            return default(T);
        }
    }

    public class LabelCollection : C1ObservableCollection<Label>
    {
        static readonly object[] Defaults = { "None", Color.White, "Important", Color.FromArgb(231, 141, 141), "Business", Color.FromArgb(141, 177, 231),
            "Personal", Color.FromArgb(196, 231, 141), "Vacation", Color.FromArgb(220, 220, 220), "Travel Required", Color.FromArgb(141, 231, 219),
            "Birthday", Color.FromArgb(231, 219, 141), "Phone Call", Color.FromArgb(243, 200, 153) };
        public LabelCollection() { RefreshDefaults(); }
        public override void RefreshDefaults()
        {
            for (int i = 0; i < Defaults.Length; i += 2)
                if (Find((string)Defaults[i]) == null)
                    Add(new Label((string)Defaults[i], (Color)Defaults[i + 1]));
        }
    }

    public class StatusCollection : C1ObservableCollection<Status>
    {
        public StatusCollection() { RefreshDefaults(); }
        public Status this[StatusTypeEnum type]
        {
            get
            {
                foreach (Status s in this)
                    if (s.StatusType == type) return s;
                return null;
            }
        }
        public override void RefreshDefaults()
        {
            if (this[StatusTypeEnum.Free] == null) Add(new Status(StatusTypeEnum.Free, "Free", Color.White));
            if (this[StatusTypeEnum.Tentative] == null) Add(new Status(StatusTypeEnum.Tentative, "Tentative", Color.FromArgb(128, 160, 220)));
            if (this[StatusTypeEnum.Busy] == null) Add(new Status(StatusTypeEnum.Busy, "Busy", Color.FromArgb(0, 64, 192)));
            if (this[StatusTypeEnum.OutOfOffice] == null) Add(new Status(StatusTypeEnum.OutOfOffice, "Out of Office", Color.FromArgb(128, 0, 128)));
        }
    }

    /// <summary>Base of the storages; BeginInit and EndInit bracket a load and change nothing here.</summary>
    public class BaseStorage : ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class CategoryStorage : BaseStorage { public C1ObservableCollection<Category> Categories { get; } = new C1ObservableCollection<Category>(); }
    public class ContactStorage : BaseStorage { public C1ObservableCollection<Contact> Contacts { get; } = new C1ObservableCollection<Contact>(); }
    public class ResourceStorage : BaseStorage { public C1ObservableCollection<Resource> Resources { get; } = new C1ObservableCollection<Resource>(); }
    public class LabelStorage : BaseStorage { public LabelCollection Labels { get; } = new LabelCollection(); }
    public class StatusStorage : BaseStorage { public StatusCollection Statuses { get; } = new StatusCollection(); }

    public class AppointmentStorage : BaseStorage
    {
        internal AppointmentStorage(C1ScheduleStorage owner) { Appointments = new AppointmentCollection(owner); }
        public AppointmentCollection Appointments { get; }
    }

    public class AppointmentEventArgs : EventArgs
    {
        public AppointmentEventArgs(Appointment appointment) { Appointment = appointment; }
        public Appointment Appointment { get; }
    }

    public class CancelAppointmentEventArgs : CancelEventArgs
    {
        public CancelAppointmentEventArgs(Appointment appointment) { Appointment = appointment; }
        public Appointment Appointment { get; }
    }

    public delegate void CancelAppointmentEventHandler(object sender, CancelAppointmentEventArgs e);

    public class ReminderEventArgs : EventArgs
    {
        public ReminderEventArgs(Reminder reminder) { Reminder = reminder; }
        public Reminder Reminder { get; }
    }

    public class CancelReminderEventArgs : CancelEventArgs
    {
        public CancelReminderEventArgs(Reminder reminder) { Reminder = reminder; }
        public Reminder Reminder { get; }
    }

    public delegate void CancelReminderEventHandler(object sender, CancelReminderEventArgs e);

    /// <summary>A list of appointments (selections, query results).</summary>
    public class AppointmentList : Collection<Appointment>
    {
        public AppointmentList() { }
        public AppointmentList(AppointmentCollection owner) { Owner = owner; }
        public AppointmentCollection Owner { get; }
        public void Sort(Comparison<Appointment> comparison) => ((List<Appointment>)Items).Sort(comparison);
    }
}
