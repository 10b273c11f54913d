/*
 * Routes designer description and category attributes to the DesignStrings class and exposes
 * design-time and run-time text as static properties. Each string property passes its own getter,
 * found by reflection, and a default English text to StringsManager.GetString. Both classes also
 * hold a settable ResourceManager and a UICulture. The ResourceManager stays null until a caller
 * assigns it.
 */
using System.Reflection;
using System.Resources;
using System.Globalization;

namespace C1.Win.Input.MultiSelect.Localization
{
    /// <summary>
    /// C1DescriptionAttribute base class.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.All)]
    internal class C1DescriptionAttribute : C1.Win.Localization.C1DescriptionAttribute
    {
        /// <summary>
        /// Attribute constructor.
        /// </summary>
        /// <param name="key">The string id for Description property.</param>
        /// <param name="description">The actual Description property value.</param>
        public C1DescriptionAttribute(string key, string description)
            : base(typeof(DesignStrings), key, description)
        {
        }
    }

    /// <summary>
    /// C1CategoryAttribute base class.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.All)]
    internal class C1CategoryAttribute : C1.Win.Localization.C1CategoryAttribute
    {
        /// <summary>
        /// Passes only the category name, with no separate string key, so the base attribute gets
        /// the name alone as its input.
        /// </summary>
        public C1CategoryAttribute(string categoryName)
            : base(typeof(DesignStrings), categoryName)
        {
        }

        /// <summary>
        /// Attribute constructor.
        /// </summary>
        /// <param name="key">The string id for the category.</param>
        /// <param name="categoryName">The category name.</param>
        public C1CategoryAttribute(string key, string categoryName)
            : base(typeof(DesignStrings), key, categoryName)
        {
        }
    }


    /// <summary>
    /// This class is reserved for internal use.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public static class DesignStrings
    {
        /// <summary>
        /// Backing fields for the two static properties below; they are shared by every caller in
        /// the process.
        /// </summary>
        static ResourceManager _rm;
        static CultureInfo _ci;

        public static ResourceManager ResourceManager
        {
            get { return _rm; }
            set { _rm = value; }
        }

        public static CultureInfo UICulture
        {
            // The culture is read once, on first access, and then cached, so a later change to
            // CultureInfo.CurrentUICulture is not seen here; Strings.UICulture, by contrast, reads
            // it fresh on every call.
            get { return _ci ?? (_ci = CultureInfo.CurrentUICulture); }
        }

        #region String Properties
        public static string EditItems
        {
            get
            {
                // Inside this getter, GetCurrentMethod returns the get_EditItems accessor, so the
                // lookup is tied to the property itself; the literal text is the default passed
                // alongside it.
                return C1.Win.Localization.StringsManager.GetString(
                    MethodBase.GetCurrentMethod(),
                    "Edit items");
            }
        }
        public static string EditTags
        {
            get
            {
                return C1.Win.Localization.StringsManager.GetString(
                    MethodBase.GetCurrentMethod(),
                    "Edit tags");
            }
        }
        #endregion
    }

    /// <summary>
    /// This class is reserved for internal use.
    /// </summary>
    public static class Strings
    {
        static ResourceManager s_ResourceManager;

        public static ResourceManager ResourceManager
        {
            get { return s_ResourceManager; }
            set { s_ResourceManager = value; }
        }

        public static CultureInfo UICulture
        {
            // No caching here: every read returns the current thread's UI culture.
            get { return CultureInfo.CurrentUICulture; }
        }

        #region String Properties
        /// <summary>
        /// Same pattern as in DesignStrings; the default text is what the property carries if no
        /// localized entry is supplied.
        /// </summary>
        public static string SeparatorMustBeNotEmptyString
        {
            get
            {
                return C1.Win.Localization.StringsManager.GetString(
                    MethodBase.GetCurrentMethod(),
                    "Separator must be not empty string.");
            }
        }
        #endregion
    }
}
