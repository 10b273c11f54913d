// Stand-in for the C1.Schedule data engine's import and export (used by 020): writes and reads
// appointments (with their categories, contacts, resources, label, status, reminder, recurrence,
// exceptions and removed occurrences) as XML or as iCalendar text (vCal is written as iCalendar
// with version 1.0).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace C1.Schedule
{
    public partial class C1ScheduleStorage
    {
        const string IsoFormat = "yyyy-MM-ddTHH:mm:ss", ICalFormat = "yyyyMMddTHHmmss", ICalDate = "yyyyMMdd";

        public void Export(string path, FileFormatEnum format) =>
            Export(path, new List<Appointment>(AppointmentStorage.Appointments), format);

        public void Export(string path, IList<Appointment> appointments, FileFormatEnum format)
        {
            using (Stream s = File.Create(path))
                Export(s, appointments, format);
        }

        public void Export(Stream stream, IList<Appointment> appointments, FileFormatEnum format)
        {
            if (format == FileFormatEnum.Xml) WriteXml(stream, appointments);
            else WriteICal(stream, appointments, format == FileFormatEnum.vCal ? "1.0" : "2.0");
        }

        /// <summary>Adds the appointments of a file; one with the id of an existing appointment replaces it.</summary>
        public void Import(string path, FileFormatEnum format)
        {
            IList<Appointment> list;
            using (Stream s = File.OpenRead(path))
                list = ReadAppointments(s, format);
            AppointmentCollection apps = AppointmentStorage.Appointments;
            foreach (Appointment a in list)
            {
                Appointment old = apps[a.Id];
                if (old != null) apps.Remove(old);
                a.ParentCollection = apps;
                apps.Add(a);
            }
            AppointmentsLoaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Reads appointments without adding them; their storage objects are found by name once they get a collection.</summary>
        public IList<Appointment> ReadAppointments(Stream stream, FileFormatEnum format)
        {
            List<Appointment> list = format == FileFormatEnum.Xml ? ReadXml(stream) : ReadICal(stream);
            var res = new AppointmentList();
            foreach (Appointment a in list)
            {
                a.InvalidateProperties();
                res.Add(a);
            }
            return res;
        }

        #region XML
        static void WriteXml(Stream stream, IList<Appointment> appointments)
        {
            using (XmlWriter w = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, CloseOutput = false }))
            {
                w.WriteStartElement("Appointments");
                foreach (Appointment a in appointments)
                {
                    w.WriteStartElement("Appointment");
                    WriteXmlFields(w, a);
                    RecurrencePattern p = a.Pattern;
                    if (p != null)
                    {
                        w.WriteStartElement("Recurrence");
                        w.WriteAttributeString("Type", p.RecurrenceType.ToString());
                        w.WriteAttributeString("Interval", p.Interval.ToString(CultureInfo.InvariantCulture));
                        w.WriteAttributeString("Occurrences", p.Occurrences.ToString(CultureInfo.InvariantCulture));
                        if (p.PatternEndDate != DateTime.MaxValue)
                            w.WriteAttributeString("End", p.PatternEndDate.ToString(IsoFormat, CultureInfo.InvariantCulture));
                        w.WriteEndElement();
                        foreach (Appointment o in a.ChangedOccurrences())
                        {
                            w.WriteStartElement(o.RecurrenceState == RecurrenceStateEnum.Removed ? "Removed" : "Exception");
                            w.WriteAttributeString("Index", o.OccurrenceIndex.ToString(CultureInfo.InvariantCulture));
                            if (o.RecurrenceState == RecurrenceStateEnum.Exception)
                                WriteXmlFields(w, o);
                            w.WriteEndElement();
                        }
                    }
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
        }

        static void WriteXmlFields(XmlWriter w, Appointment a)
        {
            w.WriteAttributeString("Id", a.Id.ToString());
            w.WriteAttributeString("Subject", a.Subject);
            w.WriteAttributeString("Location", a.Location);
            w.WriteAttributeString("Start", a.Start.ToString(IsoFormat, CultureInfo.InvariantCulture));
            w.WriteAttributeString("End", a.End.ToString(IsoFormat, CultureInfo.InvariantCulture));
            w.WriteAttributeString("AllDay", a.AllDayEvent ? "1" : "0");
            w.WriteAttributeString("Private", a.Private ? "1" : "0");
            w.WriteAttributeString("Reminder", a.ReminderSet ? ((int)a.ReminderTimeBeforeStart.TotalMinutes).ToString(CultureInfo.InvariantCulture) : "");
            if (a.Label != null) w.WriteAttributeString("Label", a.Label.Text);
            if (a.BusyStatus != null) w.WriteAttributeString("Status", a.BusyStatus.StatusType.ToString());
            if (a.Owner != null) w.WriteAttributeString("Owner", a.Owner.Text);
            w.WriteElementString("Body", a.Body);
            foreach (Category c in a.Categories) w.WriteElementString("Category", c.Text);
            foreach (Contact c in a.Links) w.WriteElementString("Contact", c.Text);
            foreach (Resource r in a.Resources) w.WriteElementString("Resource", r.Text);
        }

        static List<Appointment> ReadXml(Stream stream)
        {
            var doc = new XmlDocument();
            doc.Load(stream);
            var list = new List<Appointment>();
            foreach (XmlElement e in doc.DocumentElement.SelectNodes("Appointment"))
            {
                Appointment a = ReadXmlFields(e);
                XmlElement r = e["Recurrence"];
                if (r != null)
                {
                    RecurrencePattern p = a.GetRecurrencePattern();
                    p.RecurrenceType = (RecurrenceTypeEnum)Enum.Parse(typeof(RecurrenceTypeEnum), r.GetAttribute("Type"));
                    p.Interval = int.Parse(r.GetAttribute("Interval"), CultureInfo.InvariantCulture);
                    p.Occurrences = int.Parse(r.GetAttribute("Occurrences"), CultureInfo.InvariantCulture);
                    if (r.HasAttribute("End")) p.PatternEndDate = ParseIso(r.GetAttribute("End"));
                    foreach (XmlElement o in e.SelectNodes("Exception|Removed"))
                        a.SetOccurrence(int.Parse(o.GetAttribute("Index"), CultureInfo.InvariantCulture), o.Name == "Removed" ? null : ReadXmlFields(o));
                }
                list.Add(a);
            }
            return list;
        }

        static Appointment ReadXmlFields(XmlElement e)
        {
            var a = new Appointment(ParseIso(e.GetAttribute("Start")), ParseIso(e.GetAttribute("End")))
            {
                Id = new Guid(e.GetAttribute("Id")),
                Subject = e.GetAttribute("Subject"),
                Location = e.GetAttribute("Location"),
                Body = e["Body"]?.InnerText,
                Private = e.GetAttribute("Private") == "1",
            };
            a.AllDayEvent = e.GetAttribute("AllDay") == "1";
            string reminder = e.GetAttribute("Reminder");
            if (reminder.Length > 0)
            {
                a.ReminderSet = true;
                a.ReminderTimeBeforeStart = TimeSpan.FromMinutes(int.Parse(reminder, CultureInfo.InvariantCulture));
            }
            if (e.HasAttribute("Label")) a.Label = new Label(e.GetAttribute("Label"), System.Drawing.Color.Empty);
            if (e.HasAttribute("Status")) a.BusyStatus = new Status((StatusTypeEnum)Enum.Parse(typeof(StatusTypeEnum), e.GetAttribute("Status")), "", System.Drawing.Color.Empty);
            if (e.HasAttribute("Owner")) a.Owner = new Contact(e.GetAttribute("Owner"));
            foreach (XmlElement c in e.SelectNodes("Category")) a.Categories.Add(new Category(c.InnerText));
            foreach (XmlElement c in e.SelectNodes("Contact")) a.Links.Add(new Contact(c.InnerText));
            foreach (XmlElement c in e.SelectNodes("Resource")) a.Resources.Add(new Resource(c.InnerText));
            return a;
        }

        static DateTime ParseIso(string s) => DateTime.ParseExact(s, IsoFormat, CultureInfo.InvariantCulture);
        #endregion

        #region iCalendar
        static void WriteICal(Stream stream, IList<Appointment> appointments, string version)
        {
            var sb = new StringBuilder();
            sb.Append("BEGIN:VCALENDAR\r\nVERSION:").Append(version).Append("\r\nPRODID:-//C1Schedule//EN\r\n");
            foreach (Appointment a in appointments)
            {
                WriteEvent(sb, a, null);
                if (a.Pattern == null) continue;
                foreach (Appointment o in a.ChangedOccurrences())
                    if (o.RecurrenceState == RecurrenceStateEnum.Exception)
                        WriteEvent(sb, o, a);
            }
            sb.Append("END:VCALENDAR\r\n");
            byte[] bytes = Encoding.UTF8.GetBytes(sb.ToString());
            stream.Write(bytes, 0, bytes.Length);
        }

        static void WriteEvent(StringBuilder sb, Appointment a, Appointment master)
        {
            sb.Append("BEGIN:VEVENT\r\nUID:").Append(a.Id).Append("\r\n");
            if (master != null)
                sb.Append("RECURRENCE-ID:").Append(Format(master.Pattern.Advance(master.Start, a.OccurrenceIndex), false)).Append("\r\n");
            string value = a.AllDayEvent ? ";VALUE=DATE:" : ":";
            sb.Append("DTSTART").Append(value).Append(Format(a.Start, a.AllDayEvent)).Append("\r\n");
            sb.Append("DTEND").Append(value).Append(Format(a.End, a.AllDayEvent)).Append("\r\n");
            Line(sb, "SUMMARY", Escape(a.Subject));
            Line(sb, "LOCATION", Escape(a.Location));
            Line(sb, "DESCRIPTION", Escape(a.Body));
            if (a.Private) sb.Append("CLASS:PRIVATE\r\n");
            Line(sb, "CATEGORIES", Join(a.Categories));
            Line(sb, "RESOURCES", Join(a.Resources));
            foreach (Contact c in a.Links) Line(sb, "CONTACT", Escape(c.Text));
            if (a.Owner != null) Line(sb, "X-OWNER", Escape(a.Owner.Text));
            if (a.Label != null) Line(sb, "X-LABEL", Escape(a.Label.Text));
            if (a.BusyStatus != null) Line(sb, "X-BUSYSTATUS", a.BusyStatus.StatusType.ToString());
            RecurrencePattern p = master == null ? a.Pattern : null;
            if (p != null)
            {
                sb.Append("RRULE:FREQ=").Append(p.RecurrenceType.ToString().ToUpperInvariant()).Append(";INTERVAL=").Append(p.Interval);
                if (p.Occurrences > 0) sb.Append(";COUNT=").Append(p.Occurrences);
                else if (p.PatternEndDate != DateTime.MaxValue) sb.Append(";UNTIL=").Append(Format(p.PatternEndDate, true));
                sb.Append("\r\n");
                foreach (Appointment o in a.ChangedOccurrences())
                    if (o.RecurrenceState == RecurrenceStateEnum.Removed)
                        sb.Append("EXDATE:").Append(Format(p.Advance(a.Start, o.OccurrenceIndex), false)).Append("\r\n");
            }
            if (a.ReminderSet)
                sb.Append("BEGIN:VALARM\r\nACTION:DISPLAY\r\nTRIGGER:-PT").Append((int)a.ReminderTimeBeforeStart.TotalMinutes).Append("M\r\nEND:VALARM\r\n");
            sb.Append("END:VEVENT\r\n");
        }

        static void Line(StringBuilder sb, string name, string value)
        {
            if (!string.IsNullOrEmpty(value)) sb.Append(name).Append(':').Append(value).Append("\r\n");
        }

        static string Join<T>(List<T> items) where T : BaseObject
        {
            var parts = new List<string>();
            foreach (T i in items) parts.Add(Escape(i.Text));
            return string.Join(",", parts);
        }

        static string Format(DateTime d, bool date) => d.ToString(date ? ICalDate : ICalFormat, CultureInfo.InvariantCulture);

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace(";", "\\;").Replace(",", "\\,").Replace("\r\n", "\\n").Replace("\n", "\\n");

        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 'n' || c == 'N' ? '\n' : c);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        /// <summary>Splits a list value at commas that are not escaped.</summary>
        static List<string> SplitList(string s)
        {
            var res = new List<string>();
            int start = 0;
            for (int i = 0; i <= s.Length; i++)
                if (i == s.Length || (s[i] == ',' && (i == 0 || s[i - 1] != '\\')))
                {
                    if (i > start) res.Add(Unescape(s.Substring(start, i - start)));
                    start = i + 1;
                }
            return res;
        }

        static DateTime ParseICal(string s)
        {
            s = s.TrimEnd('Z');
            return DateTime.ParseExact(s, s.Length == 8 ? ICalDate : ICalFormat, CultureInfo.InvariantCulture);
        }

        static List<Appointment> ReadICal(Stream stream)
        {
            var lines = new List<string>();
            using (var r = new StreamReader(stream, Encoding.UTF8, true, 1024, true))
                for (string l; (l = r.ReadLine()) != null;)
                {
                    if ((l.StartsWith(" ") || l.StartsWith("\t")) && lines.Count > 0) lines[lines.Count - 1] += l.Substring(1);
                    else if (l.Length > 0) lines.Add(l);
                }

            var list = new List<Appointment>();
            var exceptions = new List<KeyValuePair<DateTime, Appointment>>();
            var exdates = new Dictionary<Appointment, List<DateTime>>();
            Appointment a = null;
            DateTime? recurrenceId = null;
            bool alarm = false;
            foreach (string line in lines)
            {
                int colon = line.IndexOf(':');
                if (colon < 0) continue;
                string head = line.Substring(0, colon), value = line.Substring(colon + 1);
                string name = head.Split(';')[0].ToUpperInvariant();
                if (name == "BEGIN" && value == "VEVENT") { a = new Appointment(DateTime.MinValue, TimeSpan.Zero); recurrenceId = null; }
                else if (name == "BEGIN" && value == "VALARM") alarm = true;
                else if (name == "END" && value == "VALARM") alarm = false;
                else if (a == null) continue;
                else if (name == "END" && value == "VEVENT")
                {
                    if (recurrenceId.HasValue) exceptions.Add(new KeyValuePair<DateTime, Appointment>(recurrenceId.Value, a));
                    else list.Add(a);
                    a = null;
                }
                else if (alarm)
                {
                    if (name == "TRIGGER")
                    {
                        a.ReminderSet = true;
                        a.ReminderTimeBeforeStart = -System.Xml.XmlConvert.ToTimeSpan(value);
                    }
                }
                else
                    switch (name)
                    {
                        case "UID": Guid id; if (Guid.TryParse(value, out id)) a.Id = id; break;
                        case "RECURRENCE-ID": recurrenceId = ParseICal(value); break;
                        case "DTSTART":
                            a.End = ParseICal(value) + a.Duration;
                            a.Start = ParseICal(value);
                            if (head.Contains("VALUE=DATE")) a.AllDayEvent = true;
                            break;
                        case "DTEND": a.End = ParseICal(value); break;
                        case "SUMMARY": a.Subject = Unescape(value); break;
                        case "LOCATION": a.Location = Unescape(value); break;
                        case "DESCRIPTION": a.Body = Unescape(value); break;
                        case "CLASS": a.Private = value == "PRIVATE"; break;
                        case "CATEGORIES": foreach (string s in SplitList(value)) a.Categories.Add(new Category(s)); break;
                        case "RESOURCES": foreach (string s in SplitList(value)) a.Resources.Add(new Resource(s)); break;
                        case "CONTACT": a.Links.Add(new Contact(Unescape(value))); break;
                        case "X-OWNER": a.Owner = new Contact(Unescape(value)); break;
                        case "X-LABEL": a.Label = new Label(Unescape(value), System.Drawing.Color.Empty); break;
                        case "X-BUSYSTATUS":
                            StatusTypeEnum st;
                            if (Enum.TryParse(value, true, out st)) a.BusyStatus = new Status(st, "", System.Drawing.Color.Empty);
                            break;
                        case "EXDATE":
                            if (!exdates.ContainsKey(a)) exdates[a] = new List<DateTime>();
                            foreach (string s in value.Split(',')) exdates[a].Add(ParseICal(s));
                            break;
                        case "RRULE":
                            RecurrencePattern p = a.GetRecurrencePattern();
                            foreach (string part in value.Split(';'))
                            {
                                string[] kv = part.Split('=');
                                if (kv.Length != 2) continue;
                                if (kv[0] == "FREQ") p.RecurrenceType = (RecurrenceTypeEnum)Enum.Parse(typeof(RecurrenceTypeEnum), kv[1], true);
                                else if (kv[0] == "INTERVAL") p.Interval = int.Parse(kv[1], CultureInfo.InvariantCulture);
                                else if (kv[0] == "COUNT") p.Occurrences = int.Parse(kv[1], CultureInfo.InvariantCulture);
                                else if (kv[0] == "UNTIL") p.PatternEndDate = ParseICal(kv[1]).Date;
                            }
                            break;
                    }
            }
            foreach (Appointment master in list)
            {
                if (master.Pattern == null) continue;
                if (exdates.TryGetValue(master, out List<DateTime> removed))
                    foreach (DateTime d in removed)
                    {
                        int i = master.IndexOf(d);
                        if (i >= 0) master.SetOccurrence(i, null);
                    }
                foreach (var ex in exceptions)
                    if (ex.Value.Id == master.Id)
                    {
                        int i = master.IndexOf(ex.Key);
                        if (i >= 0) master.SetOccurrence(i, ex.Value);
                    }
            }
            return list;
        }
        #endregion
    }
}
