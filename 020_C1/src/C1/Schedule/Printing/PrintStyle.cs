using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Printing;
using System.Globalization;
using System.Text;

namespace C1.Schedule.Printing
{
    /// <summary>
    /// A way of printing the schedule (daily, weekly, monthly, details, memo): the days and
    /// appointments it takes into the print document, and its page settings.
    /// </summary>
    public class PrintStyle
    {
        internal CalendarInfo _calendarInfo;
        PrintDocumentWrapper _document;

        public PrintStyle(string styleName, string description)
        {
            StyleName = styleName;
            Description = DisplayName = description;
        }

        /// <summary>The key of the style in the collection.</summary>
        public string StyleName { get; }
        public string Description { get; }
        public string DisplayName { get; set; }
        public bool HidePrivateAppointments { get; set; }
        public bool IsLoaded { get; internal set; }
        public PageSettings CurrentPageSettings { get; set; }
        public DateTime StartDate { get; private set; }
        public DateTime EndDate { get; private set; }

        /// <summary>The days and their appointments of the last document built with the style.</summary>
        public DateAppointmentsCollection Appointments { get; private set; }

        /// <summary>Prepares the print document for this style.</summary>
        public bool Load(PrintDocumentWrapper document)
        {
            _document = document;
            document.Clear();
            IsLoaded = document.C1PrintDocument != null;
            return IsLoaded;
        }

        public void SetBounds(DateTime start, DateTime end)
        {
            StartDate = start.Date;
            EndDate = end.Date;
        }

        /// <summary>
        /// Takes the appointments to print: the given ones for the memo style, else those of the
        /// days; private ones and those of other groups are left out when asked, and they are sorted.
        /// </summary>
        public void Load(AppointmentCollection appointments, List<Appointment> selected, DateTime start, DateTime end, bool hidePrivate,
            CalendarInfo info, bool selectedCalendar, BaseObject owner, string groupBy, Comparison<Appointment> comparison)
        {
            var list = new List<Appointment>(StyleName == "Memo" && selected != null && selected.Count > 0
                ? (IEnumerable<Appointment>)selected : appointments.GetOccurrences(start, end.AddDays(1)));
            list.RemoveAll(a => (hidePrivate && a.Private) || (selectedCalendar && !a.IsGroupMember(owner, groupBy)));
            if (comparison != null) list.Sort(comparison);
            Appointments = new DateAppointmentsCollection(start, end, list, info, StyleName != "Memo", true);
            if (_document != null)
            {
                _document.AddDocumentTag("StartDate", start);
                _document.AddDocumentTag("EndDate", end);
                _document.AddDocumentTag("Appointments", Appointments);
                _document.SetBodyTexts(GetTexts(list, start, end, info));
            }
        }

        /// <summary>
        /// The text blocks of the document: a heading, then per day its date and a line per
        /// appointment, or for the memo style one block per appointment with its details. The
        /// styles' document templates are not in this project, so the content is plain text.
        /// </summary>
        List<string> GetTexts(List<Appointment> list, DateTime start, DateTime end, CalendarInfo info)
        {
            CultureInfo culture = info != null ? info.CultureInfo : CultureInfo.CurrentCulture;
            var texts = new List<string> { Description + "\n" + start.ToString("D", culture) + " - " + end.ToString("D", culture) + "\n" };
            if (StyleName == "Memo")
            {
                foreach (Appointment app in list)
                {
                    var sb = new StringBuilder(app.Subject).Append("\n")
                        .Append(app.Start.ToString("g", culture)).Append(" - ").Append(app.End.ToString("g", culture));
                    if (app.Location.Length > 0)
                        sb.Append("\n").Append(app.Location);
                    if (app.Body.Length > 0)
                        sb.Append("\n\n").Append(app.Body);
                    texts.Add(sb.Append("\n").ToString());
                }
                return texts;
            }
            foreach (DateAppointments day in Appointments)
            {
                var sb = new StringBuilder(day.Date.ToString("D", culture));
                foreach (Appointment app in day.Appointments)
                {
                    // Times only for an appointment within the day, else dates and times.
                    string format = app.Start.Date == app.End.Date ? "t" : "g";
                    sb.Append("\n").Append(app.Start.ToString(format, culture)).Append(" - ")
                        .Append(app.End.ToString(format, culture)).Append("  ").Append(app.Subject);
                    if (app.Location.Length > 0)
                        sb.Append(" (").Append(app.Location).Append(")");
                }
                texts.Add(sb.Append("\n").ToString());
            }
            return texts;
        }
    }

    /// <summary>The print styles of a schedule, by key.</summary>
    public class PrintStyleCollection : KeyedCollection<string, PrintStyle>
    {
        protected override string GetKeyForItem(PrintStyle item) => item.StyleName;

        /// <summary>Adds the styles every schedule has.</summary>
        public void LoadDefaults()
        {
            Clear();
            Add(new PrintStyle("Daily", "Daily Style"));
            Add(new PrintStyle("Week", "Weekly Style"));
            Add(new PrintStyle("Month", "Monthly Style"));
            Add(new PrintStyle("Details", "Details Style"));
            Add(new PrintStyle("Memo", "Memo Style"));
        }
    }

    /// <summary>A tag (named value) of a print document.</summary>
    public class TagInfo
    {
        public TagInfo(object c1Tag)
        {
            Name = (string)c1Tag.GetType().GetProperty("Name").GetValue(c1Tag, null);
            Value = c1Tag.GetType().GetProperty("Value").GetValue(c1Tag, null);
        }

        public string Name { get; }
        public object Value { get; private set; }
        public Type Type => Value == null ? typeof(object) : Value.GetType();

        /// <summary>Takes the value of another tag of the same name, when it has one.</summary>
        public void Merge(TagInfo other)
        {
            if (other.Value != null) Value = other.Value;
        }
    }
}
