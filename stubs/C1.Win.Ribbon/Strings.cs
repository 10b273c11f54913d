// Stand-in for the ribbon's localized strings (C1.Win.Ribbon.Localization.Strings and DesignStrings):
// each text is looked up through the localization manager by its accessor, with the English default.
// Only the texts the part's files ask for.
using System.Reflection;
using System.Resources;
using C1.Win.Localization;

namespace C1.Win.Ribbon.Localization
{
    /// <summary>Texts shown at run time.</summary>
    public static class Strings
    {
        public static ResourceManager ResourceManager { get; set; }

        public static class MiscStrings
        {
            public static string GalleryItem => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Gallery Item");
            public static string Label => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Label");
            public static string Menu => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Menu");
            public static string MenuItemsCE => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Menu Items Collection Editor");
            public static string ListItemItemsCE => StringsManager.GetString(MethodBase.GetCurrentMethod(), "List Item Items Collection Editor");
            public static string FilterAll => StringsManager.GetString(MethodBase.GetCurrentMethod(), "All");
        }

        public static class WindowButtons
        {
            public static string MinimizeWindow => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Minimize");
            public static string RestoreWindow => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Restore Down");
            public static string Close => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Close");
        }
    }

    /// <summary>Texts of the designer attributes (looked up by their keys).</summary>
    public static class DesignStrings
    {
        public static ResourceManager ResourceManager { get; set; }
    }
}
