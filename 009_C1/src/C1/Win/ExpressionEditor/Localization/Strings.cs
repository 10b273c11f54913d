using System.ComponentModel;
using System.Reflection;
using System.Resources;
using System.Text;

namespace C1.Win.ExpressionEditor.Localization
{
    /// <summary>
    /// Strings from Editor assembly.
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// Static and shared process-wide; null until assigned.
        /// </summary>
        static ResourceManager s_ResourceManager;
        /// <summary>
        /// Gets or sets resource manager that overrides the default resource manager of the control it localizes.
        /// </summary>
        public static ResourceManager ResourceManager
        {
            get
            {
                return s_ResourceManager;
            }
            set
            {
                s_ResourceManager = value;
            }
        }

        /// <summary>
        /// UICulture of the recently constructed localized C1 control. This culture determines control localized resources getting.
        /// </summary>
        public static System.Globalization.CultureInfo UICulture
        {
            get
            {
                // Read anew on every access, unlike DesignStrings.UICulture, which keeps its first
                // value.
                return System.Globalization.CultureInfo.CurrentUICulture;
            }
        }

        /// <summary>
        /// Specifies the name of the error messages.
        /// </summary>
        public static class Errors
        {

            /// <summary>
            /// Looks up a localized string similar to The specified dataMember does not exist within the data source..
            /// </summary>
            public static string DataMemberNotExist
            {
                get
                {
                    // Each getter passes its own accessor and the English text, as in
                    // DesignStrings.
                    return C1.Win.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "The specified dataMember does not exist within the data source.");
                }
            }

            /// <summary>
            /// Looks up a localized string similar to Can not set data source to the engine..
            /// </summary>
            public static string CantSetDataSource
            {
                get
                {
                    return C1.Win.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Can not set data source to the engine.");
                }
            }

            /// <summary>
            /// Looks up a localized string similar to Can not found expression editor for &apos;{0}&apos; column in the collection..
            /// </summary>
            public static string EditorNotFound
            {
                get
                {
                    // {0} takes the column name; the caller must supply it with string.Format.
                    return C1.Win.Localization.StringsManager.GetString(MethodBase.GetCurrentMethod(), "Can not found expression editor for '{0}' column in the collection.");
                }
            }
        }
    }
}
