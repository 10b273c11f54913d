using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using C1.Win.Localization;

namespace C1.Win.Input.Pickers.Localization
{
  /// <summary>
  /// Central source of localized texts for the input controls; each property returns the translated
  /// string when one exists and otherwise the English default passed alongside it.
  /// </summary>
  public static class Strings
  {
    /// <summary>
    /// Held here so it can be replaced at run time; the getters below go through StringsManager
    /// rather than reading this field.
    /// </summary>
    private static ResourceManager s_ResourceManager;
    public static ResourceManager ResourceManager
		{
			get { return Strings.s_ResourceManager; }
			set { Strings.s_ResourceManager = value; }
		}

		/// <summary>
		/// Overrides the current thread's CurrentUICulture property for all
		/// resource lookups using this strongly typed resource class.
		/// </summary>
		public static CultureInfo UICulture
		{
			// Always follows the calling thread's CurrentUICulture, so a change of culture on that
			// thread changes which translations are returned by later lookups.
			get { return CultureInfo.CurrentUICulture; }
		}

    /// <summary>
    /// Short texts shown by the controls, such as the Yes/No and On/Off pairs and the placeholder
    /// name used for an empty value.
    /// </summary>
    public static class MiscStrings
    {

      /// <summary>
      /// Empty
      /// </summary>
      public static string StrEmptyPlaceholderName
      {
        get {
					// MethodInfo.GetCurrentMethod() passes this getter's own method, so the lookup
					// key comes from the property name; renaming a property changes its key and
					// drops any existing translation for it.
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Empty");
			  }
      }

      /// <summary>
      /// Yes
      /// </summary>
      public static string StrFormatYesNo_Yes
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Yes");
			  }
      }

      /// <summary>
      /// No
      /// </summary>
      public static string StrFormatYesNo_No
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "No");
			  }
      }

      /// <summary>
      /// On
      /// </summary>
      public static string StrFormatOnOff_On
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "On");
			  }
      }

      /// <summary>
      /// Off
      /// </summary>
      public static string StrFormatOnOff_Off
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Off");
			  }
      }

      /// <summary>
      /// Builds a key of the form "MiscStrings.{baseName}.{index}" for indexed texts, e.g. baseName
      /// "Day" and index 3 give "MiscStrings.Day.3"; defaultValue is returned when no custom string
      /// is found under that key.
      /// </summary>
      public static string GetString(string baseName, int index, string defaultValue)
      {
        // baseName must not be null; the assert fires only in debug builds, and a release build
        // would format null as an empty segment, e.g. "MiscStrings..3".
        Debug.Assert(baseName != null);
        string name = string.Format("{0}.{1}.{2}", typeof (MiscStrings).Name, baseName, index);
        return StringsManager.GetCustomString(typeof (MiscStrings), name, defaultValue);
      }
		}

    /// <summary>
    /// Messages reported when entered text or values fail validation or parsing.
    /// </summary>
    public static class Errors
    {

      /// <summary>
      /// String not found in the ExactList.
      /// </summary>
      public static string ExactListError
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "String not found in the ExactList.");
			  }
      }

      /// <summary>
      /// Wildcard Error
      /// </summary>
      public static string WildcardError
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Wildcard Error");
			  }
      }

      /// <summary>
      /// String does not match the specified Regular expression.
      /// </summary>
      public static string RegularExpressionError
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "String does not match the specified Regular expression.");
			  }
      }

      /// <summary>
      /// String rejected by validation before parsing.
      /// </summary>
      public static string PreValidationError
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "String rejected by validation before parsing.");
			  }
      }

      /// <summary>
      /// Null value is not allowed for this field.
      /// </summary>
      public static string DbNullNotAllowed
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Null value is not allowed for this field.");
			  }
      }

      /// <summary>
      /// The value is out of range or does not belong to the list of possible values.
      /// </summary>
      public static string ValuesIntervalsError
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "The value is out of range or does not belong to the list of possible values.");
			  }
      }

      /// <summary>
      /// Entered value rejected by validation after parsing.
      /// </summary>
      public static string PostValidationError
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Entered value rejected by validation after parsing.");
			  }
      }

      /// <summary>
      /// The value is not allowed, excluded from range.
      /// </summary>
      public static string ForbiddenValue
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "The value is not allowed, excluded from range.");
			  }
      }

      /// <summary>
      /// The entered string cannot be parsed.
      /// </summary>
      public static string ParsingError
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "The entered string cannot be parsed.");
			  }
      }
		}

    /// <summary>
    /// Texts for exceptions thrown by the controls; several contain {0}, {1} and {2} placeholders
    /// that callers fill with string.Format, so translations must keep the same placeholders.
    /// </summary>
    public static class ExceptionMessages
    {

      /// <summary>
      /// The specified value was not found in the Items collection.
      /// </summary>
      public static string ValueNotFoundInItems
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "The specified value was not found in the Items collection.");
			  }
      }

      /// <summary>
      /// The MaxLength property value cannot be less than 0.
      /// </summary>
      public static string MaxLengthCantBeLess0
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "The MaxLength property value cannot be less than 0.");
			  }
      }

      /// <summary>
      /// Value of '{0}' is not valid for 'MaxDropDownItems'.
      /// 'MaxDropDownItems' should be between 0 and 100.
      /// </summary>
      public static string WrongMaxDropDownItems
      {
        get {
					// The 0 to 100 range stated in this message must stay in step with whatever
					// check raises it.
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Value of '{0}' is not valid for 'MaxDropDownItems'. 'MaxDropDownItems' should be between 0 and 100.");
			  }
      }

      /// <summary>
      /// Changing the item is not possible if the ItemsDataSource property is set.
      /// </summary>
      public static string CantChangeComboboxItem
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Changing the item is not possible if the ItemsDataSource property is set.");
			  }
      }

      /// <summary>
      /// Changing the item collection is not possible
      /// if the ItemsDataSource property is set.
      /// </summary>
      public static string CantChangeComboboxItemsCollection
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Changing the item collection is not possible if the ItemsDataSource property is set.");
			  }
      }

      /// <summary>
      /// Nothing (null) cannot be converted to any type.
      /// </summary>
      public static string TryToConvertNull
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Nothing (null) cannot be converted to any type.");
			  }
      }

      /// <summary>
      /// TypeConverter not found for the type "{0}".
      /// </summary>
      public static string NoTypeConverter
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "TypeConverter not found for the type \"{0}\".");
			  }
      }

      /// <summary>
      /// Parsing error: Value "{0}" cannot be converted
      /// to the destination type {1}
      /// using format "{2}".
      /// </summary>
      public static string ParsingFormatTypeError
      {
        get {
					// The embedded "\n" breaks the message into three lines when it is shown.
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Parsing error: Value \"{0}\" cannot be converted\nto the destination type {1}\nusing format \"{2}\".");
			  }
      }

      /// <summary>
      /// PromptChar must be a printable character.
      /// </summary>
      public static string NonPrintablePromptChar
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "PromptChar must be a printable character.");
			  }
      }

      /// <summary>
      /// The content "{0}" is too long for the mask: "{1}".
      /// </summary>
      public static string LongContentError
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "The content \"{0}\" is too long for the mask: \"{1}\".");
			  }
      }

      /// <summary>
      /// Formats 'r' and 'R' are used with Single and Double types only.
      /// </summary>
      public static string InvalidRFormat
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Formats 'r' and 'R' are used with Single and Double types only.");
			  }
      }

      /// <summary>
      /// Hexadecimal formats apply to integer numbers only.
      /// </summary>
      public static string InvalidXFormat
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Hexadecimal formats apply to integer numbers only.");
			  }
      }

      /// <summary>
      /// Increment is DbNull.
      /// </summary>
      public static string DBNullArg
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Increment is DbNull.");
			  }
      }

      /// <summary>
      /// Error occurred: {0}
      /// </summary>
      public static string ValidationError
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Error occurred: {0}");
			  }
      }

      /// <summary>
      /// There are duplicate placeholders in the collection.
      /// </summary>
      public static string DuplicatePlaceholder
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "There are duplicate placeholders in the collection.");
			  }
      }

      /// <summary>
      /// Placeholders with empty PlaceHolder char are not allowed.
      /// </summary>
      public static string EmptyPlaceholder
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Placeholders with empty PlaceHolder char are not allowed.");
			  }
      }

      /// <summary>
      /// The placeholder '{0}' is reserved as a special character.
      /// </summary>
      public static string ReservedPlaceholder
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "The placeholder '{0}' is reserved as a special character.");
			  }
      }

      /// <summary>
      /// Placeholders with empty LookupChars are not allowed.
      /// </summary>
      public static string LookupCharsWanted
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Placeholders with empty LookupChars are not allowed.");
			  }
      }

      /// <summary>
      /// Item separator cannot be an empty string.
      /// </summary>
      public static string EmptyItemSeparator
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Item separator cannot be an empty string.");
			  }
      }

      /// <summary>
      /// Validation Error
      /// </summary>
      public static string ValidatonErrorCaption
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Validation Error");
			  }
      }

      /// <summary>
      /// Data Type Conversion Error
      /// </summary>
      public static string ValueOnErrorCaption
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Data Type Conversion Error");
			  }
      }

      /// <summary>
      /// Unable to convert ValueOnError to the destination type.
      /// ErrorInfo.ValueOnError will be set to DbNull.
      /// </summary>
      public static string ValueOnErrorSetToDbNull
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Unable to convert ValueOnError to the destination type.\nErrorInfo.ValueOnError will be set to DbNull.");
			  }
      }

      /// <summary>
      /// "{0}" does not conform to the mask: "{1}".
      /// </summary>
      public static string EditMaskError
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "\"{0}\" does not conform to the mask: \"{1}\".");
			  }
      }
		}

    /// <summary>
    /// Labels used by the color picker.
    /// </summary>
    public static class ColorPicker
    {

      /// <summary>
      /// Empty Color Name
      /// </summary>
      public static string EmptyColor
      {
        get {
					// The property is named EmptyColor, but the text shown for it is "Auto".
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Auto");
			  }
      }

      /// <summary>
      /// Apply
      /// </summary>
      public static string Apply
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Apply");
			  }
      }

      public static string Red
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Red:");
			  }
      }

      public static string Green
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Green:");
			  }
      }

      public static string Blue
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Blue:");
			  }
      }

      /// <summary>
      /// Alpha Channel of the Color
      /// </summary>
      public static string Alpha
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Alpha:");
			  }
      }

      public static string PreviewControlInitial
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Initial");
			  }
      }

      public static string PreviewControlCurrent
      {
        get {
					return StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Current");
			  }
      }
		}
	}
}
