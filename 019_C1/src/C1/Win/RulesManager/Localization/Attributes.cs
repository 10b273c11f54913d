/*
 * Attribute subclasses that attach designer descriptions and categories to the DesignStrings
 * resource type. Each constructor forwards its key and fallback text to the shared localization
 * base, with that type added as the first argument.
 */
using System;

namespace C1.Win.RulesManager.Localization
{
  [AttributeUsage(AttributeTargets.All)]
  internal class C1DescriptionAttribute : C1.Win.Localization.C1DescriptionAttribute
  {
    public C1DescriptionAttribute(string key, string description)
      : base(typeof (DesignStrings), key, description)
    {
    }
  }

  [AttributeUsage(AttributeTargets.All)]
  internal class C1CategoryAttribute : C1.Win.Localization.C1CategoryAttribute
  {
    public C1CategoryAttribute(string categoryName)
      : base(typeof (DesignStrings), categoryName)
    {
    }

    public C1CategoryAttribute(string key, string categoryName)
      : base(typeof (DesignStrings), key, categoryName)
    {
    }
  }
}
