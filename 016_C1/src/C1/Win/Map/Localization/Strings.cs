/*
 * Holds localized error and validation messages for the map library. Each message is a static
 * property that hands its own getter's MethodInfo and its English text to StringsManager.GetString
 * on every read. ResourceManager and UICulture sit beside the messages but are not used by them.
 */
using System.Reflection;
using System.Resources;

namespace C1.Win.Map.Localization
{
    /// <summary>
    /// Constants for C1Map library
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// Null until something assigns ResourceManager.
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
            // Returns the thread's CurrentUICulture; there is no setter, so this cannot change
            // that culture.
            get { return System.Globalization.CultureInfo.CurrentUICulture; }
        }

        public static string ValidAfterRender{
            get {
                // GetCurrentMethod yields this getter, get_ValidAfterRender, which names the entry
                // being looked up; every message below follows the same pattern.
                return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "This method is valid only after the map is rendered.");
            }
        }

        public static string ValidCornerRadius{
            get {
                return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "The corner radius should not be negative.");
            }
        }

        public static string MaxZoomSmallerThanMinZoom{
            get {
                return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "The maximum zoom cannot be smaller than minimum zoom.");
            }
        }

        public static string MinZoomGreaterThanMaxZoom{
            get {
                return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "The minimum zoom cannot be greater than maximum zoom.");
            }
        }

        public static string ValidZoomRange{
            get {
                // This is a composite format text, so translations must keep the {0} and {1}
                // placeholders that a formatting call fills.
                return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "The valid zoom range is from {0} to {1}.");
            }
        }

        public static string ValidZoomSize{
            get {
                return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "ZoomSize should be positive.");
            }
        }

        public static string TimeoutShouldBePositive{
            get {
                return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "The timeout value should be positive.");
            }
        }

        public static string ValidPinPointRange{
            get {
                // The range is written into the text, which takes no format arguments.
                return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodInfo.GetCurrentMethod(), "The valid pin point is from (0,0) to (1,1).");
            }
        }
    }
}
