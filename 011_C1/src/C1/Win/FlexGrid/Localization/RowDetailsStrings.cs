using System.Globalization;
using System.Resources;

namespace C1.Win.FlexGrid.Localization
{
    /// <summary>
    /// Provides UI strings for the FlexGrid RowDetails.
    /// </summary>
    public static class RowDetailsStrings
    {
        /// <summary>
        /// Gets or sets the culture-specific resource manager.
        /// </summary>
        /// <remarks>
        /// Change it when setting a custom culture, localized resources, or a resource built from new strings.
        /// </remarks>
        public static ResourceManager ResourceManager
        {
            get 
            {
                // May be null until assigned; nothing here creates a default manager.
                return RowDetailsStrings._rm;
            }
            set
            {
                RowDetailsStrings._rm = value;
            }
        }

        /// <summary>
        /// Gets or sets the culture for which the resources should be localized.
        /// </summary>
        public static CultureInfo UICulture
        {
            get
            {
                // Taken from CurrentUICulture on first read and kept. Later changes to the UI
                // culture are not picked up.
                if (RowDetailsStrings._ci == null)
                {
                    RowDetailsStrings._ci = CultureInfo.CurrentUICulture;
                }

                return RowDetailsStrings._ci;
            }
        }

        private static ResourceManager _rm;

        private static CultureInfo _ci;
   }
}
