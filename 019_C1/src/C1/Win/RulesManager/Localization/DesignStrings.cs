/*
 * Holds the designer-facing strings. Each property passes its own getter and an English fallback
 * to StringsManager. The settable ResourceManager and the lazily captured UICulture expose the
 * lookup context.
 */
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using C1.Win.Localization;

namespace C1.Win.RulesManager.Localization
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  public static class DesignStrings
  {
    private static ResourceManager _rm;
    /// <summary>
    /// Stays null until UICulture is first read. From then on the culture of that moment is kept,
    /// so later changes to CultureInfo.CurrentUICulture are not seen here.
    /// </summary>
    private static CultureInfo _ci;

    public static ResourceManager ResourceManager
    {
      get => DesignStrings._rm;
      set => DesignStrings._rm = value;
    }

    public static CultureInfo UICulture
    {
      get
      {
        if (DesignStrings._ci == null)
          DesignStrings._ci = CultureInfo.CurrentUICulture;
        return DesignStrings._ci;
      }
    }

    public static string StrAboutVerbCaption
    {
      // The fallback has a {0} placeholder, so callers format it with one argument: with the
      // fallback text, string.Format(StrAboutVerbCaption, "X") gives "About X".
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "About {0}");
    }

    public static string Behavior
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Behavior");
    }

    public static string Appearance
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Appearance");
    }

    public static string Information
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Information");
    }

    public static string EditRules
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Edit Rules");
    }

    public static string RemoveRules
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Remove Rules");
    }
  }
}
