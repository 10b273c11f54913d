using System;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using System.Text;

namespace C1.Win.ExpressionEditor.Localization
{
    /// <summary>
    /// Specifies the description for a design object.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    sealed class C1DescriptionAttribute : C1.Win.Localization.C1DescriptionAttribute
    {
        /// <summary>
        /// Resolves the key and description through DesignStrings.
        /// </summary>
        public C1DescriptionAttribute(string key, string description) : base(typeof(DesignStrings), key, description)
        { }
    }

    /// <summary>
    /// Specifies the name of the category in which to group the property or event.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    sealed class C1CategoryAttribute : C1.Win.Localization.C1CategoryAttribute
    {
        /// <summary>
        /// The one-argument form passes only the category name; the two-argument form adds a
        /// separate key.
        /// </summary>
        public C1CategoryAttribute(string categoryName) : base(typeof(DesignStrings), categoryName) { }

        public C1CategoryAttribute(string key, string categoryName) : base(typeof(DesignStrings), key, categoryName) { }
    }


    /// <summary>
    /// Strings from Design assembly.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class DesignStrings
    {
        /// <summary>
        /// Static state shared by every control and designer in the process.
        /// </summary>
        static ResourceManager _rm;
        static System.Globalization.CultureInfo _ci;

        /// <summary>
        /// Gets or sets resource manager that overrides the default resource manager of the control it localizes.
        /// </summary>
        public static ResourceManager ResourceManager
        {
            // Null until assigned. A value set here applies process-wide.
            get { return _rm; }
            set { _rm = value; }
        }

        /// <summary>
        /// Gets or sets the culture that overrides the default culture of the control it localizes.
        /// </summary>
        public static System.Globalization.CultureInfo UICulture
        {
            // The culture is captured on first read and kept. Later changes to CurrentUICulture
            // are not picked up, and there is no setter to replace it.
            get 
            {
                if (_ci == null)
                {
                    _ci = System.Globalization.CultureInfo.CurrentUICulture;
                }
                return _ci; 
            }
        }


        /// <summary>
        /// Looks up a localized string similar to Assembly C1.Win.ExpressionEditor{0} was not found, please, install the nuget package or add the assembly to the project references.
        /// </summary>
        public static string AssemblyNotFound
        {
            get
            {
                // Inside a getter, GetCurrentMethod returns the accessor, here
                // get_AssemblyNotFound. The lookup is handed that accessor with the English text,
                // so renaming the property changes what is passed. {0} must be filled by the
                // caller with string.Format.
                return C1.Win.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Assembly C1.Win.ExpressionEditor{0} was not found, please, install the nuget package or add the assembly to the project references.");
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Gets or sets a value indicating whether to underline errors.
        /// </summary>
        public static string UnderlineErrors
        {
            get
            {
                // Same pattern as above. The English text passed here is mirrored in the summary,
                // so change both together.
                return C1.Win.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Gets or sets a value indicating whether to underline errors.");
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Gets or sets a value indicating whether to highlight syntax.
        /// </summary>
        public static string SyntaxHighlighting
        {
            get
            {
                return C1.Win.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Gets or sets a value indicating whether to highlight syntax.");
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Gets or sets the object used as the data source.
        /// </summary>
        public static string DataSource
        {
            get
            {
                return C1.Win.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Gets or sets the object used as the data source.");
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Gets or sets the specific list in a DataSource object.
        /// </summary>
        public static string DataMember
        {
            get
            {
                return C1.Win.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Gets or sets the specific list in a DataSource object.");
            }
        }

        /// <summary>
        /// Looks up a localized string similar to DataSource.
        /// </summary>
        public static string DataSourceName
        {
            get
            {
                // Display name, kept apart from the longer DataSource description above.
                return C1.Win.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "DataSource");
            }
        }

        /// <summary>
        /// Looks up a localized string similar to DataMember.
        /// </summary>
        public static string DataMemberName
        {
            get
            {
                // Display name, kept apart from the longer DataMember description above.
                return C1.Win.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "DataMember");
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Gets or sets related expression editor control.
        /// </summary>
        public static string ExpressionEditor
        {
            get
            {
                return C1.Win.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Gets or sets related expression editor control.");
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Reset categories.
        /// </summary>
        public static string ResetCategories
        {
            get
            {
                // Caption of the reset button added to the category collection dialog.
                return C1.Win.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Reset categories");
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Choose Data Source.
        /// </summary>
        public static string ChooseDataSource
        {
            get
            {
                return C1.Win.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Choose Data Source");
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Set Data Member.
        /// </summary>
        public static string SetDataMember
        {
            get
            {
                return C1.Win.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Set Data Member");
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Enable Underline Errors.
        /// </summary>
        public static string EnableUnderlineErrors
        {
            get
            {
                return C1.Win.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Enable Underline Errors");
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Enable Syntax Highlighting.
        /// </summary>
        public static string EnableSyntaxHighlighting
        {
            get
            {
                return C1.Win.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Enable Syntax Highlighting");
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Choose LanmeTia.
        /// </summary>
        public static string ChooseExpressionEditor
        {
            get
            {
                return C1.Win.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Choose LanmeTia");
            }
        }

        /// <summary>
        /// Looks up a localized string similar to ExpressionCategories collection editor.
        /// </summary>
        public static string ExpressionItemCategoriesCollectionUITypeEditor
        {
            get
            {
                // Used as the title of the category collection dialog.
                return C1.Win.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "ExpressionCategories collection editor.");
            }
        }

        /// <summary>
        /// Looks up a localized string similar to About {0}.
        /// </summary>
        public static string StrAboutVerbCaption
        {
            get
            {
                // Format text: {0} needs exactly one argument.
                return C1.Win.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "About {0}");
            }
        }


        /// <summary>
        /// Looks up a localized string similar to Data.
        /// </summary>
        public static string Data
        {
            get
            {
                return C1.Win.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Data");
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Appearance.
        /// </summary>
        public static string Appearance
        {
            get
            {
                return C1.Win.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Appearance");
            }
        }

        /// <summary>
        /// Looks up a localized string similar to OK.
        /// </summary>
        public static string OK
        {
            get
            {
                return C1.Win.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "OK");
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Cancel.
        /// </summary>
        public static string Cancel
        {
            get
            {
                return C1.Win.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Cancel");
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Apply.
        /// </summary>
        public static string Apply
        {
            get
            {
                return C1.Win.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Apply");
            }
        }
    }
}
