using System;
using System.Globalization;
using System.Resources;
using C1.Win.Localization;

namespace C1.Win.DataFilter.Localization
{
    /// <summary>
    /// A description looked up by key in the data filter's strings.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class C1DescriptionAttribute : C1.Win.Localization.C1DescriptionAttribute
    {
        public C1DescriptionAttribute(string key, string description)
            : base(typeof(RtStrings.RuntimeStrings), key, description)
        {
        }
    }

    namespace RtStrings
    {
        /// <summary>
        /// The texts the controls show, from ResourceManager when one is set, else the English defaults.
        /// </summary>
        public static class RuntimeStrings
        {
            public static ResourceManager ResourceManager { get; set; }

            /// <summary>
            /// The text stored under the name (the name itself when there is none).
            /// </summary>
            public static string GetString(string name) => Get(name, name);

            public static string Equal => Get("Equal.Text", "Equals");
            public static string NotEqual => Get("NotEqual.Text", "Does not equal");
            public static string GreaterThan => Get("GreaterThan.Text", "Is greater than");
            public static string GreaterThanOrEqual => Get("GreaterThanOrEqual.Text", "Is greater than or equal to");
            public static string LessThan => Get("LessThan.Text", "Is less than");
            public static string LessThanOrEqual => Get("LessThanOrEqual.Text", "Is less than or equal to");
            public static string EqualText => Get("EqualText.Text", "Is");
            public static string NotEqualText => Get("NotEqualText.Text", "Is not");
            public static string StartsWith => Get("StartsWith.Text", "Begins with");
            public static string EndsWith => Get("EndsWith.Text", "Ends with");
            public static string IsOneOf => Get("IsOneOf.Text", "Is one of");

            static string Get(string key, string text) => StringsManager.GetString(typeof(RuntimeStrings), key, text, CultureInfo.CurrentUICulture);
        }
    }
}
