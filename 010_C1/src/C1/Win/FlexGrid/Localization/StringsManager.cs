/*
 * Supplies localized UI text for the banded FlexGrid view: designer attributes that bind their
 * descriptions and categories to DesignStrings, plus two static string tables, DesignStrings for
 * design-time dialogs and Strings for the runtime context menu and error messages. Every string
 * property is a getter that calls the shared C1.Win.Localization.StringsManager.GetString with two
 * arguments: the getter's own method, obtained through reflection on each read, and an English
 * default text. Nothing here caches the results, so each read repeats the lookup.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Reflection;

namespace C1.Win.FlexGrid.Localization
{
    /// <summary>
    /// Description attribute that passes typeof(DesignStrings) ahead of the key and description, so
    /// callers supply only those two values.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal class C1DescriptionAttribute : global::C1.Win.Localization.C1DescriptionAttribute
    {
        public C1DescriptionAttribute(string key, string description):
            base(typeof(DesignStrings), key, description)
        {
        }
    }

    /// <summary>
    /// Category attribute with a name-only overload and a key-plus-name overload, and both pass
    /// typeof(DesignStrings) to the base.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal class C1CategoryAttribute : global::C1.Win.Localization.C1CategoryAttribute
    {
        public C1CategoryAttribute(string categoryName) :
            base(typeof(DesignStrings), categoryName)
        {
        }

        public C1CategoryAttribute(string key, string categoryName) :
            base(typeof(DesignStrings), key, categoryName)
        {
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class DesignStrings
    {
        /// <summary>
        /// Starts null, and the getters in this class never read it because they call the shared
        /// GetString instead.
        /// </summary>
        static ResourceManager _resources;

        public static ResourceManager ResourceManager
        {
            get { return _resources; }
            set { _resources = value; }
        }

        /// <summary>
        /// Read fresh on each access, so it follows the current thread's UI culture rather than a
        /// value fixed at startup.
        /// </summary>
        public static CultureInfo UICulture
        {
            get { return CultureInfo.CurrentUICulture; }
        }

        public static string AboutFlexGridBandedView
        {
            // MethodInfo.GetCurrentMethod() yields this property's own getter, here
            // get_AboutFlexGridBandedView. A new string therefore needs its own property written
            // the same way, because a shared helper would pass the helper's method instead.
            get { return global::C1.Win.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "About C1FlexGridBandedView"); }
        }

        public static string EditBands
        {
            get { return global::C1.Win.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Edit Bands"); }
        }

        public static string AddBand
        {
            get { return global::C1.Win.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Add Band"); }
        }

        public static string AddChildBand
        {
            get { return global::C1.Win.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Add Child Band"); }
        }

        public static string AddParentBand
        {
            get { return global::C1.Win.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Add Parent Band"); }
        }

        public static string RemoveBand
        {
            get { return global::C1.Win.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Remove Band"); }
        }

        public static string BandSettings
        {
            get { return global::C1.Win.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Band settings"); }
        }

        public static string Fiels
        {
            get { return global::C1.Win.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Fiels"); }
        }

        public static string OK
        {
            get { return global::C1.Win.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "OK"); }
        }

        public static string Cancel
        {
            get { return global::C1.Win.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Cancel"); }
        }
    }

    /// <summary>
    /// Runtime counterpart of DesignStrings with the same ResourceManager and UICulture pattern,
    /// and its strings are grouped into the nested ContextMenu and Errors classes.
    /// </summary>
    public static class Strings
    {
        private static ResourceManager _resources;

        public static ResourceManager ResourceManager
        {
            get { return _resources; }
            set { _resources = value; }
        }

        public static CultureInfo UICulture
        {
            get { return CultureInfo.CurrentUICulture; }
        }

        public static class ContextMenu
        {
            public static string ShowColumns
            {
                get { return global::C1.Win.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Show All Columns"); }
            }

            public static string ShowBandHeaders
            {
                get { return global::C1.Win.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Show Band Headers"); }
            }

            public static string HideBand
            {
                // The default text holds a {0} placeholder, so the result must go through
                // string.Format with one argument before it is shown.
                get { return global::C1.Win.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Hide Band ({0})"); }
            }

            public static string ShowBandColumns
            {
                get { return global::C1.Win.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Show Band Columns"); }
            }

            public static string HideBandHeaders
            {
                get { return global::C1.Win.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Hide Band Headers"); }
            }
        }

        public static class Errors
        {
            public static string EmptyPropertyName
            {
                get { return global::C1.Win.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Property name can't be empty"); }
            }
        }
    }
}
