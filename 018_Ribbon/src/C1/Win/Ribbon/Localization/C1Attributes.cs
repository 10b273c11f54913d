/*
 * Localizable description and category attributes for ribbon design-time metadata; each
 * constructor forwards its arguments to the matching base attribute with typeof(DesignStrings)
 * fixed as the first base argument.
 */
using System;
using System.ComponentModel;

namespace C1.Win.Ribbon.Localization {
  /// <summary>
  /// Localizable description attribute.
  /// </summary>
  [AttributeUsage(AttributeTargets.All)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class C1DescriptionAttribute : C1.Win.Localization.C1DescriptionAttribute {
    public C1DescriptionAttribute(string key, string description) : base(typeof(DesignStrings), key, description) {
    }
  }

  /// <summary>
  /// Localizable category attribute.
  /// </summary>
  [AttributeUsage(AttributeTargets.All)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class C1CategoryAttribute : C1.Win.Localization.C1CategoryAttribute {
    /// <summary>
    /// Takes a category name alone, with no separate key, and passes only that name on.
    /// </summary>
    public C1CategoryAttribute(string categoryName) : base(typeof(DesignStrings), categoryName) {
    }

    public C1CategoryAttribute(string key, string categoryName) : base(typeof(DesignStrings), key, categoryName) {
    }
  }
}
