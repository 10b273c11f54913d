// Stand-in for the maker's shared localization helpers (C1.Util.Localization): looks a string up in
// the ResourceManager that a part's strings class (Strings, DesignStrings ...) exposes, and falls back
// to the default text its caller passes. Parts import this namespace; C1.Win.Localization's
// StringsManager and attributes use the lookup.
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace C1.Util.Localization
{
    internal static class StringResources
    {
        /// <summary>
        /// The text stored under key in the ResourceManager of the strings class (its outermost
        /// declaring class), in the given culture or else the class's UICulture; the default text when
        /// the class has no ResourceManager, the key isn't there, or skipResources is set.
        /// </summary>
        public static string Lookup(Type stringsType, string key, string defaultValue, CultureInfo culture, bool skipResources)
        {
            if (skipResources || stringsType == null || key == null)
                return defaultValue;
            Type root = Root(stringsType);
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;
            if (!(root.GetProperty("ResourceManager", flags)?.GetValue(null, null) is ResourceManager rm))
                return defaultValue;
            culture = culture ?? root.GetProperty("UICulture", flags)?.GetValue(null, null) as CultureInfo ?? CultureInfo.CurrentUICulture;
            try
            {
                return rm.GetString(key, culture) ?? defaultValue;
            }
            catch (MissingManifestResourceException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// The outermost class that declares the type.
        /// </summary>
        public static Type Root(Type type)
        {
            while (type.DeclaringType != null)
                type = type.DeclaringType;
            return type;
        }

        /// <summary>
        /// The key of a strings accessor: its nested class path below the outermost class and its
        /// name, e.g. "Action.EditPages" for DesignStrings.Action.EditPages.
        /// </summary>
        public static string KeyOf(MethodBase accessor)
        {
            string name = accessor.Name.StartsWith("get_", StringComparison.Ordinal) ? accessor.Name.Substring(4) : accessor.Name;
            for (Type type = accessor.DeclaringType; type != null && type.DeclaringType != null; type = type.DeclaringType)
                name = type.Name + "." + name;
            return name;
        }
    }
}
