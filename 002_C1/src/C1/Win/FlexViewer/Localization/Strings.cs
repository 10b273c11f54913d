/*
 * Supplies localizable texts for the viewer. Each property getter passes its own method, as
 * MethodBase.GetCurrentMethod reports it, together with an English default to StringsManager, and
 * returns what comes back. Nothing is cached here, so every read goes through the lookup again.
 * The two attributes resolve design-time descriptions and categories against DesignStrings, while
 * Parameter and Misc group the texts of the parameter panel and of status messages.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using C1.Win.Localization;

namespace C1.Win.FlexViewer.Localization
{
    /// <summary>A property description looked up by key in DesignStrings.</summary>
    [AttributeUsage(AttributeTargets.All)]
    internal class C1DescriptionAttribute : C1.Win.Localization.C1DescriptionAttribute
    {
        /// <summary>
        /// The key and the fallback description are passed on together with the DesignStrings type.
        /// </summary>
        public C1DescriptionAttribute(string key, string description) : base(typeof(DesignStrings), key, description) { }
    }

    /// <summary>A property category looked up by its name in DesignStrings.</summary>
    [AttributeUsage(AttributeTargets.All)]
    internal class C1CategoryAttribute : C1.Win.Localization.C1CategoryAttribute
    {
        /// <summary>
        /// The category name itself is handed on with the DesignStrings type.
        /// </summary>
        public C1CategoryAttribute(string category) : base(typeof(DesignStrings), category) { }
    }

    /// <summary>Design-time strings.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class DesignStrings
    {
        /// <summary>
        /// Inside a getter GetCurrentMethod reports the get accessor, so each property is looked up
        /// by its own accessor.
        /// </summary>
        public static string None => StringsManager.GetString(MethodBase.GetCurrentMethod(), "(none)");
        public static string Unknown => StringsManager.GetString(MethodBase.GetCurrentMethod(), "(unknown)");
    }
}

namespace C1.Win.FlexViewer.Localization.Strings
{
    /// <summary>Parameter panel texts.</summary>
    public static class Parameter
    {
        public static string AllLabel => StringsManager.GetString(MethodBase.GetCurrentMethod(), "(All)");
        public static string ApplyParameters => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Apply");
        public static string FalseLabel => StringsManager.GetString(MethodBase.GetCurrentMethod(), "False");
        /// <summary>
        /// Two placeholders, {0} for the entered text and {1} for the type name: abc and Int32 give
        /// 'abc' is not a valid value of type Int32.
        /// </summary>
        public static string InvalidValueFmt => StringsManager.GetString(MethodBase.GetCurrentMethod(), "'{0}' is not a valid value of type {1}.");
        public static string NoneLabel => StringsManager.GetString(MethodBase.GetCurrentMethod(), "(None)");
        public static string NullLabel => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Null");
        public static string ParametersHeader => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Parameters");
        public static string SelectAllLabel => StringsManager.GetString(MethodBase.GetCurrentMethod(), "(Select All)");
        public static string SelectValue => StringsManager.GetString(MethodBase.GetCurrentMethod(), "<Select a value>");
        public static string TrueLabel => StringsManager.GetString(MethodBase.GetCurrentMethod(), "True");
        public static string ValueNotSpecified => StringsManager.GetString(MethodBase.GetCurrentMethod(), "A value is required.");
    }

    /// <summary>Status and message texts.</summary>
    public static class Misc
    {
        /// <summary>
        /// One placeholder, the error text: Disk full gives Error: Disk full.
        /// </summary>
        public static string ErrorFmt => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Error: {0}");
        public static string ErrorMessageTitle => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Error");
        public static string NoMatchesFound => StringsManager.GetString(MethodBase.GetCurrentMethod(), "No matches found.");
        /// <summary>
        /// The default holds only its placeholder, so string.Format with it yields the argument's
        /// text unchanged.
        /// </summary>
        public static string PrintJobNameFmt => StringsManager.GetString(MethodBase.GetCurrentMethod(), "{0}");
        public static string RequiresWindows7PlatformUpdate => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Showing documents requires the Windows 7 Platform Update (Direct2D 1.1).");
        public static string Searching => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Searching...");
        public static string XpsExportRequiresDirect2D11 => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Exporting to XPS requires Direct2D 1.1 and the Windows print document package API.");
    }
}
