/*
 * Holds the schedule's interface texts as named groups of key and default-text pairs, plus one
 * standalone message. Every lookup builds a key of the form "Group.Key" and passes it to
 * StringsManager.GetString, together with the built-in text as the fallback and an optional
 * culture. Both attribute classes pass the same typeof(Strings) owner that these lookups use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using C1.Win.Localization;

namespace C1.Win.Schedule.Localization
{
    /// <summary>
    /// The texts of the schedule's user interface, in groups; a text is looked up by key, and the
    /// default English text is used unless the host supplies resources for it.
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// Each constructor call lists the texts as alternating key, text pairs. A text containing
        /// {0} is a format pattern that takes one argument.
        /// </summary>
        public static readonly StringGroup MiscStrings = new StringGroup("MiscStrings",
            "Export", "Export", "Import", "Import", "ImportError", "The file can't be imported.",
            "MoreAppointments", "Click to see more appointments",
            "OpenSeries", "\"{0}\" is a recurring appointment. Do you want to open the whole series?",
            "RemoveSeries", "\"{0}\" is a recurring appointment. Do you want to delete the whole series?",
            "PrintdocInitializationFailed", "The assembly {0} can't be loaded.");

        public static readonly StringGroup ContextMenu = new StringGroup("ContextMenu",
            "NewAppointment", "New Appointment", "NewEvent", "New All Day Event",
            "NewRecurringAppointment", "New Recurring Appointment", "NewRecurringEvent", "New Recurring Event",
            "TimeScale", "{0} Minutes", "GoToThisDate", "Go to This Day", "Today", "Today", "GoToDate", "Go to Date...",
            "Next7Days", "Next 7 Days", "BackgroundColor", "Background Color...", "Print", "Print...",
            "PrintPreview", "Print Preview...", "Import", "Import...", "Export", "Export...", "Open", "Open",
            "SaveAs", "Save As...", "ShowTimeAs", "Show Time As", "Label", "Label", "Categories", "Categories...",
            "Contacts", "Contacts...", "Resources", "Resources...", "Remove", "Delete");

        public static readonly StringGroup TimeSpanStrings = new StringGroup("TimeSpanStrings",
            "OneDay", "1 Day", "NHours", "{0} Hours");

        public static readonly StringGroup PrintingStrings = new StringGroup("PrintingStrings",
            "Printing", "Printing...", "PrintPreview", "Print Preview",
            "Daily Style", "Daily Style", "Weekly Style", "Weekly Style", "Monthly Style", "Monthly Style",
            "Details Style", "Details Style", "Memo Style", "Memo Style");

        public static readonly StringGroup AppointmentFormStrings = new StringGroup("AppointmentFormStrings",
            "SaveAppointment", "Save Appointment As");

        public static readonly StringGroup NavigationElements = new StringGroup("NavigationElements",
            "Previous", "Previous Appointment", "Next", "Next Appointment");

        /// <summary>
        /// The nested classes make the resource key mirror the path, so ValueLessThan1 is looked up
        /// as "C1Schedule.Exceptions.ValueLessThan1".
        /// </summary>
        public static class C1Schedule
        {
            public static class Exceptions
            {
                /// <summary>
                /// The text is looked up again on every read, and a null culture is passed because
                /// no culture is chosen here.
                /// </summary>
                public static string ValueLessThan1 => StringsManager.GetString(typeof(Strings), "C1Schedule.Exceptions.ValueLessThan1", "The value can't be less than 1.", null);
            }
        }
    }

    /// <summary>A group of texts: key and default text pairs.</summary>
    public class StringGroup
    {
        /// <summary>
        /// This is the prefix of every resource key the group builds, such as "ContextMenu" in
        /// "ContextMenu.Print".
        /// </summary>
        readonly string _name;
        readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

        /// <summary>
        /// The arguments must come in pairs. With an odd count, the last read of i + 1 runs past
        /// the end of the array and throws, and a repeated key makes Dictionary.Add throw.
        /// </summary>
        internal StringGroup(string name, params string[] keysAndTexts)
        {
            _name = name;
            for (int i = 0; i < keysAndTexts.Length; i += 2)
                _texts.Add(keysAndTexts[i], keysAndTexts[i + 1]);
        }

        /// <summary>
        /// The method asks StringsManager for "name.key" and falls back to the group's own text, or
        /// to the key itself when the group has none. For example, ContextMenu.Item("Print", c)
        /// looks up "ContextMenu.Print" with "Print..." as the default.
        /// </summary>
        public string Item(string key, CultureInfo culture) =>
            StringsManager.GetString(typeof(Strings), _name + "." + key, _texts.TryGetValue(key, out string text) ? text : key, culture);

        /// <summary>
        /// IndexerName gives the indexer the member name "Text" instead of the default "Item",
        /// which the Item method above already uses.
        /// </summary>
        [IndexerName("Text")]
        public string this[string key, CultureInfo culture] => Item(key, culture);

        /// <summary>The text of the key, or the key itself when the group has no such text.</summary>
        public string TryFindValue(string key, CultureInfo culture) => key != null && _texts.ContainsKey(key) ? Item(key, culture) : key;
    }

    [AttributeUsage(AttributeTargets.All)]
    internal class C1DescriptionAttribute : C1.Win.Localization.C1DescriptionAttribute
    {
        /// <summary>
        /// The attribute passes typeof(Strings) to the base class, the same owner type the group
        /// lookups pass to StringsManager.
        /// </summary>
        public C1DescriptionAttribute(string key, string description) : base(typeof(Strings), key, description) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    internal class C1CategoryAttribute : C1.Win.Localization.C1CategoryAttribute
    {
        public C1CategoryAttribute(string categoryName) : base(typeof(Strings), categoryName) { }
    }
}
