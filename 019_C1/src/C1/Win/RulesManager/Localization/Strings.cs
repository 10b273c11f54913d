/*
 * Supplies the rules manager's runtime UI text. Each property passes the MethodBase of its own
 * getter plus an English default to StringsManager.GetString, so the property's declared name and
 * declaring class go with every lookup. Nested classes group texts for expression kinds, gradient
 * point kinds and button tooltips. Because GetCurrentMethod reports the nested class as the
 * declaring type, properties with the same name, such as TextContains in Strings and in
 * Strings.ExpressionType, yield distinct method objects. Defaults with {0} or {1} are composite
 * format strings that callers fill in with string.Format.
 */
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using C1.Win.Localization;

namespace C1.Win.RulesManager.Localization
{
  public static class Strings
  {
    /// <summary>
    /// Not initialized here; it is null until something assigns ResourceManager.
    /// </summary>
    private static ResourceManager s_ResourceManager;

    /// <summary>
    /// Public setter, so the resource set for these texts can be replaced at run time; no getter in
    /// this class reads the field itself.
    /// </summary>
    public static ResourceManager ResourceManager
    {
      get => Strings.s_ResourceManager;
      set => Strings.s_ResourceManager = value;
    }

    /// <summary>
    /// Unlike DesignStrings.UICulture, nothing is cached: every read returns the current thread's
    /// UI culture, so a culture switch is seen at once.
    /// </summary>
    public static CultureInfo UICulture => CultureInfo.CurrentUICulture;

    /// <summary>
    /// The default text differs from the property name. Renaming the property changes the
    /// MethodBase passed, even though the default stays the same.
    /// </summary>
    public static string Rules
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Conditional formatting rules");
    }

    public static string AddRule
    {
      // The leading plus sign is part of the default text itself, not something added by callers.
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "+ Add rule");
    }

    public static string AppliesTo
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Applies to range");
    }

    public static string FormattingRules
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Formatting rules");
    }

    /// <summary>
    /// The block-bodied getter behaves like the expression-bodied ones; GetCurrentMethod still
    /// returns get_FormattingCondition.
    /// </summary>
    public static string FormattingCondition
    {
      get
      {
        return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Formatting condition");
      }
    }

    public static string Cancel
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Cancel");
    }

    public static string Apply
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Apply");
    }

    public static string Format
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Format");
    }

    /// <summary>
    /// Though written as an expression-bodied property, it still has a getter named get_No, and
    /// that getter is what GetCurrentMethod returns here.
    /// </summary>
    public static string No => StringsManager.GetString(MethodBase.GetCurrentMethod(), "No");

    public static string Other
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Other");
    }

    public static string AddRange
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Add new range");
    }

    public static string SolidColor
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Solid color");
    }

    public static string Gradient
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Gradient");
    }

    public static string MinPoint
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Min. Point");
    }

    public static string MaxPoint
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Max. Point");
    }

    public static string CenterPoint
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Center Point");
    }

    public static string RuleName
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Rule name");
    }

    /// <summary>
    /// The four text templates each take one argument, the operand: with the default text,
    /// string.Format(Strings.TextContains, "abc") gives "Text contains abc".
    /// </summary>
    public static string TextContains
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Text contains {0}");
    }

    public static string TextNotContains
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Text doesn't contains {0}");
    }

    public static string TextStartsWith
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Text starts with {0}");
    }

    public static string TextEndsWith
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Text ends with {0}");
    }

    /// <summary>
    /// The comparison templates also take one operand; formatted with 10, GreaterThan gives
    /// "Greater than 10".
    /// </summary>
    public static string GreaterThan
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Greater than {0}");
    }

    public static string GreaterThanOrEqualTo
    {
      get
      {
        return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Greater than or equal to {0}");
      }
    }

    public static string LessThan
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Less than {0}");
    }

    public static string LessThanOrEqualTo
    {
      get
      {
        return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Less than or equal to {0}");
      }
    }

    public static string EqualTo
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Equal to {0}");
    }

    public static string NotEqualTo
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Not equal to {0}");
    }

    /// <summary>
    /// Two placeholders, lower bound first: string.Format(Between, 1, 5) gives "Between 1 and 5",
    /// and swapping the arguments swaps the numbers in the text.
    /// </summary>
    public static string Between
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Between {0} and {1}");
    }

    /// <summary>
    /// Same argument order as Between: {0} is the start and {1} the end of the range.
    /// </summary>
    public static string NotInRangeFromTo
    {
      get
      {
        return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Is not in Range from {0} to {1}");
      }
    }

    /// <summary>
    /// {0} receives the formula text, placed after the colon and space.
    /// </summary>
    public static string CustomFormula
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Custom Formula: {0}");
    }

    /// <summary>
    /// Directional, Shapes, Indicators and Ratings are plain labels with no placeholders.
    /// </summary>
    public static string Directional
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Directional");
    }

    public static string Shapes
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Shapes");
    }

    public static string Indicators
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Indicators");
    }

    public static string Ratings
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Ratings");
    }

    /// <summary>
    /// Caption text with no placeholders; it is returned as is.
    /// </summary>
    public static string ExpressionEditorForm
    {
      get
      {
        return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Expression editor");
      }
    }

    public static string StopIfTrue
    {
      get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Stop if true");
    }

    /// <summary>
    /// Labels for condition kinds. Unlike the outer templates, none of these has a placeholder;
    /// several end with an ellipsis where the outer text has an operand slot.
    /// </summary>
    public static class ExpressionType
    {
      public static string HasData
      {
        // HasData and NoData take no operand, so their labels carry neither an ellipsis nor a
        // placeholder.
        get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Contains Data");
      }

      public static string NoData
      {
        get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Doesn't contains Data");
      }

      public static string TextContains
      {
        get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Text contains...");
      }

      public static string TextNotContains
      {
        get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Text doesn't contains...");
      }

      public static string TextStartsWith
      {
        get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Text starts with...");
      }

      public static string TextEndsWith
      {
        get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Text ends with...");
      }

      /// <summary>
      /// TextExact has no matching template among the outer Text properties.
      /// </summary>
      public static string TextExact
      {
        get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Exact text");
      }

      public static string GreaterThan
      {
        get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Greater than...");
      }

      /// <summary>
      /// Among the comparison labels only GreaterThan and LessThan end with an ellipsis; the
      /// OrEqual, Equal and NotEqual labels do not.
      /// </summary>
      public static string GreaterThanOrEqual
      {
        get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Greater than or equal");
      }

      public static string LessThan
      {
        get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Less than...");
      }

      public static string LessThanOrEqual
      {
        get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Less than or equal");
      }

      public static string Equal
      {
        get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Equal");
      }

      public static string NotEqual
      {
        get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Not equal");
      }

      /// <summary>
      /// Unlike the outer NotInRangeFromTo, these range labels carry no {0}/{1} bounds.
      /// </summary>
      public static string InRange
      {
        get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Is in Range");
      }

      public static string NotInRange
      {
        get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Is not in Range");
      }

      /// <summary>
      /// Bare label; the outer CustomFormula adds a {0} slot after a colon.
      /// </summary>
      public static string Formula
      {
        get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Custom Formula");
      }
    }

    /// <summary>
    /// Labels for gradient point kinds. They sit in their own class, so their MethodBase names
    /// GradientPointType as the declaring type.
    /// </summary>
    public static class GradientPointType
    {
      public static string MinValue
      {
        get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Min. Value");
      }

      public static string MaxValue
      {
        get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Max. Value");
      }

      /// <summary>
      /// Numeric and Percent are plain labels; no value is formatted into them.
      /// </summary>
      public static string Numeric
      {
        get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Numeric");
      }

      public static string Percent
      {
        get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Percent");
      }

      public static string NotSelected
      {
        get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Not Selected");
      }
    }

    /// <summary>
    /// Tooltip texts, one per button. Most getters here are block-bodied and the last three are
    /// expression-bodied, with no difference in result.
    /// </summary>
    public static class ToolTip
    {
      public static string AlignmentButton
      {
        get
        {
          return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Text alignment");
        }
      }

      /// <summary>
      /// The four font style tooltips are single words and take no arguments.
      /// </summary>
      public static string BoldFontStyleButton
      {
        get
        {
          return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Bold");
        }
      }

      public static string ItalicFontStyleButton
      {
        get
        {
          return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Italic");
        }
      }

      public static string UnderlineFontStyleButton
      {
        get
        {
          return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Underline");
        }
      }

      public static string StrikeoutFontStyleButton
      {
        get
        {
          return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Strikeout");
        }
      }

      public static string ForeColorButton
      {
        get
        {
          return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Foreground color");
        }
      }

      public static string BackColorButton
      {
        get
        {
          return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Background color");
        }
      }

      public static string BorderColorButton
      {
        get
        {
          return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Border color");
        }
      }

      /// <summary>
      /// HistogramButton and GradientHistogramButton are separate properties, so each has its own
      /// MethodBase and default.
      /// </summary>
      public static string HistogramButton
      {
        get
        {
          return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Histogram");
        }
      }

      public static string GradientHistogramButton
      {
        get
        {
          return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Gradient histogram");
        }
      }

      public static string IconsButton
      {
        get
        {
          return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Icons");
        }
      }

      /// <summary>
      /// The min, mid and max point tooltips share wording apart from the point name, but each is
      /// its own property with its own getter.
      /// </summary>
      public static string MinPointButton
      {
        get
        {
          return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Color at min. point");
        }
      }

      public static string MidPointButton
      {
        get
        {
          return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Color at mid. point");
        }
      }

      public static string MaxPointButton
      {
        get
        {
          return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Color at max. point");
        }
      }

      /// <summary>
      /// The slash is literal text; this default is not a format string.
      /// </summary>
      public static string EnabledDisabledButton
      {
        get
        {
          return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Enabled/Disabled");
        }
      }

      public static string ExpressionButton
      {
        get
        {
          return StringsManager.GetString(MethodBase.GetCurrentMethod(), "Edit expression");
        }
      }

      public static string DeleteButton
      {
        get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Delete");
      }

      public static string UpButton
      {
        get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Increase priority");
      }

      public static string DownButton
      {
        get => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Lower priority");
      }
    }
  }
}
