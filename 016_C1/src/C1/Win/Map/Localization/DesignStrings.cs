/*
 * Supplies localized design-time text for the map, plus attribute subclasses that tie category and
 * description lookups to DesignStrings. Each string property passes its own getter's MethodInfo
 * and its English text to StringsManager.GetString on every read, so nothing is stored here
 * between reads. AutoDoubleConverter both displays and parses AutoString through this class.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Resources;

namespace C1.Win.Map.Localization
{
    /// <summary>
    /// Exposes C1Localizer attributes for internal use.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    internal class C1DescriptionAttribute : C1.Win.Localization.C1DescriptionAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="C1DescriptionAttribute"/> class.
        /// </summary>
        /// <param name="key">Resource name in type.Name.PropertyName format.</param>
        /// <param name="description">Description text in English.</param>
        public C1DescriptionAttribute(string key, string description)
            : base(typeof(DesignStrings), key, description)
        {
        }
    }

    /// <summary>
    /// Ties a property-grid category to DesignStrings. The one-argument form passes only the
    /// category name; the two-argument form also passes a lookup key.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    internal class C1CategoryAttribute : C1.Win.Localization.C1CategoryAttribute
    {
        public C1CategoryAttribute(string categoryName)
            : base(typeof(DesignStrings), categoryName)
        {
        }
        public C1CategoryAttribute(string key, string categoryName)
            : base(typeof(DesignStrings), key, categoryName)
        {
        }
    }

    /// <summary>
    /// Localized design-time strings.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class DesignStrings
    {
        /// <summary>
        /// Set from outside through ResourceManager and null until assigned; none of the string
        /// getters below read it.
        /// </summary>
        private static System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static System.Resources.ResourceManager ResourceManager
        {
            get { return resourceMan; }
            set { resourceMan = value; }
        }
        
        /// <summary>
        /// Overrides the current thread's CurrentUICulture property for all
        /// resource lookups using this strongly typed resource class.
        /// </summary>
        public static System.Globalization.CultureInfo UICulture
        {
            // There is no setter, so this always reports the calling thread's CurrentUICulture.
            get { return System.Globalization.CultureInfo.CurrentUICulture; }
        }

        public static string AboutMap{
            get {
                // Here GetCurrentMethod returns the get_AboutMap accessor, so the lookup is tied
                // to the property itself; renaming a property changes what it identifies.
                return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "About C1Map");
            }
        }

        public static string ResetToDefaultStyle{
            get {
                return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Reset to Default Style");
            }
        }

        public static string LoadVectorFile{
            get {
                return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Load Vectors...");
            }
        }

        public static string VectorFileFilter{
            get {
                // Any translation must keep the file-dialog filter layout of description|pattern
                // pairs with ';' between patterns, or assigning it to a dialog Filter throws.
                return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Shape files (*.shp)|*.shp|Kml files (*.kml, *.kmz)|*.kml;*.kmz");
            }
        }

        public static string AutoString{
            get {
                // Both AutoDoubleConverter.ConvertTo and ConvertFrom read this afresh, so the
                // shown and the parsed text agree only while the lookup returns the same value for
                // both.
                return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "(Auto)");
            }
        }

        public static string Error{
            get{
                return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "Error");
            }
        }
    }
}
