// Stand-in for the maker's localization library (C1.Win.Localization): the string manager that the
// parts' strings classes call and the description/category attributes that the parts' own
// C1Description/C1Category attributes derive from. Each gives back the text stored in the strings
// class's ResourceManager when a host has set one, else the default text its caller passes.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using C1.Util.Localization;

namespace C1.Win.Localization
{
    public static class StringsManager
    {
        /// <summary>
        /// When set, the strings classes' ResourceManagers are skipped and the default texts given
        /// back.
        /// </summary>
        public static bool SkipUserResources { get; set; }

        /// <summary>
        /// The text of a strings accessor (the calling property getter), else defaultValue.
        /// </summary>
        public static string GetString(MethodBase accessor, string defaultValue)
        {
            return StringResources.Lookup(accessor.DeclaringType, StringResources.KeyOf(accessor), defaultValue, null, SkipUserResources);
        }

        /// <summary>
        /// The text stored under key for the strings class, in the culture, else defaultValue.
        /// </summary>
        public static string GetString(Type stringsType, string key, string defaultValue, CultureInfo culture)
        {
            return StringResources.Lookup(stringsType, key, defaultValue, culture, SkipUserResources);
        }

        /// <summary>
        /// The text stored under the full key name for the strings class, else defaultValue.
        /// </summary>
        public static string GetCustomString(Type stringsType, string name, string defaultValue)
        {
            return StringResources.Lookup(stringsType, name, defaultValue, null, SkipUserResources);
        }

        /// <summary>
        /// Sets the Text of the control (key: prefix) and of each named control inside it
        /// (key: prefix.Name) that the strings class has a text for.
        /// </summary>
        public static void LocalizeControl(Type stringsType, Control control, string prefix)
        {
            string text = StringResources.Lookup(stringsType, prefix, null, null, SkipUserResources);
            if (text != null)
                control.Text = text;
            foreach (Control child in control.Controls)
            {
                if (!string.IsNullOrEmpty(child.Name))
                    LocalizeControl(stringsType, child, prefix + "." + child.Name);
            }
        }
    }

    /// <summary>
    /// A description looked up by key in a strings class.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class C1DescriptionAttribute : DescriptionAttribute
    {
        private readonly Type _stringsType;
        private readonly string _key;
        private bool _localized;

        public C1DescriptionAttribute(Type stringsType, string key, string description)
            : base(description)
        {
            _stringsType = stringsType;
            _key = key;
        }

        public override string Description
        {
            get
            {
                if (!_localized)
                {
                    DescriptionValue = StringsManager.GetString(_stringsType, _key, DescriptionValue, null);
                    _localized = true;
                }
                return DescriptionValue;
            }
        }
    }

    /// <summary>
    /// A category looked up in a strings class, by its name or by an explicit key.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class C1CategoryAttribute : CategoryAttribute
    {
        private readonly Type _stringsType;
        private readonly string _key;

        public C1CategoryAttribute(Type stringsType, string categoryName)
            : this(stringsType, categoryName, categoryName)
        {
        }

        public C1CategoryAttribute(Type stringsType, string key, string categoryName)
            : base(categoryName)
        {
            _stringsType = stringsType;
            _key = key;
        }

        protected override string GetLocalizedString(string value)
        {
            return StringsManager.GetString(_stringsType, _key, base.GetLocalizedString(value) ?? value, null);
        }
    }
}
